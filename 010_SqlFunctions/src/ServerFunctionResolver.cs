/*
 * Function resolver whose only computed answer is IsServerSideFunction. It matches the formula
 * column's name against CacheQueryStatement.ServerSideFunctionNames with StringUtil.sx, returning
 * false on the first match and true when nothing matches.
 * CacheQueryStatement.DefaultFunctionResolver holds one shared instance.
 */
using System;

namespace SqlFunctions {
    using EvdeFen.Sql;

    internal sealed class ServerFunctionResolver : IFunctionResolver {
        public IFunction ResolveFunction(SqlFormulaColumn column) {
            IFunction function = null;
            return function;
        }

        public IFunction Lookup(String name, int argumentCount, String category) {
            IFunction function = null;
            return function;
        }

        public void Register(IFunction function) {}

        public bool IsServerSideFunction(SqlTable table, SqlFormulaColumn column) {
            for (int index = 0; index < CacheQueryStatement.ServerSideFunctionNames.Length; index++) {
                if (StringUtil.sx(column.GetColumnName(), CacheQueryStatement.ServerSideFunctionNames[index])) {
                    return false;
                }
            }
            return true;
        }
    }
}
