/*
 * Statement state: the statement, its parameters and timeout, a translator, parameter lookup by
 * name, the target table, options, schema and visited tables.
 */
using EvdeFen.Sql;
using System.Collections.Generic;

namespace SqlFunctions
{
    internal interface ISqlStatementState
    {
        IDataStatement GetStatement();

        QueryParameterCollection GetParameters();

        int GetTimeout();

        QueryTranslator GetContext();

        QueryParameter FindParameter(string name);

        SqlTable GetTargetTable();

        ColumnResolver GetOptions();

        ExecutionSettings GetSchema();

        /// <summary>
        /// HashSet keeps each SqlTable only once under its equality; the setter takes a whole set.
        /// </summary>
        HashSet<SqlTable> GetVisitedTables();

        void SetVisitedTables(HashSet<SqlTable> tables);
    }
}
