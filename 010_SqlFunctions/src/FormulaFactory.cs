/*
 * Builds formulas for the result-set chain in ExecuteSelect. A formula column calling a name in
 * CacheQueryStatement.ServerSideFunctionNames gets a function formula over recursively built
 * argument formulas. Any other formula column gets a placeholder, and constant columns get null.
 */
using System;

namespace SqlFunctions {
    using EvdeFen.Sql;

    internal sealed class FormulaFactory : FormulaBuilder {
        protected internal override IFormula BuildConstantColumn(SqlConstantColumn column) {
            IFormula formula = null;
            return formula;
        }

        protected internal override IFormula BuildFormulaColumn(SqlFormulaColumn column) {
            String name = column.GetColumnName();
            SqlCollection<SqlExpression> parameters = column.GetParameters();
            for (int index = 0; index < CacheQueryStatement.ServerSideFunctionNames.Length; index++) {
                if (StringUtil.sx(CacheQueryStatement.ServerSideFunctionNames[index], name)) {
                    RecordList<IFormula> arguments = new RecordList<IFormula>(parameters.Size());
                    for (int position = 0; position < parameters.Size(); position++) {
                        arguments.Add(Build(parameters.Get(position)));
                    }
                    // JSON_EXTRACT, JSON_COUNT, JSON_SUM, JSON_MIN and JSON_MAX get
                    // CachedFunctionFormula. JSON_AVG and XML_EXTRACT fall through to
                    // FunctionFormula, which is given the list's spelling of the name rather than
                    // the column's.
                    if (StringUtil.sx("JSON_EXTRACT", name) || StringUtil.sx("JSON_COUNT", name) || StringUtil.sx("JSON_SUM", name) || StringUtil.sx("JSON_MIN", name) || StringUtil.sx("JSON_MAX", name)) {
                        return new CachedFunctionFormula(column, name, arguments);
                    }
                    return new FunctionFormula(column, CacheQueryStatement.ServerSideFunctionNames[index], arguments);
                }
            }
            return new FormulaFactory.PlaceholderFormula();
        }

        /// <summary>
        /// Carries no column, name or arguments. Each GetFunction call returns a new
        /// ServerSideFunction instead of resolving one through the context.
        /// </summary>
        internal sealed class PlaceholderFormula : FunctionFormula {
            public PlaceholderFormula() : base(null, null, null) { }

            public override IFunction GetFunction(FormulaEvaluationContext context) {
                IFunction function = new ServerSideFunction("Dummy", 0, 0, 0);
                return function;
            }
        }
    }
}
