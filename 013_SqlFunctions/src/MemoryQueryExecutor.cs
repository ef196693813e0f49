/*
 * Runs the query's memory-query text as a SELECT against the connection's data access, with
 * command type 1, this statement's parameters and behavior 0.
 */
using EvdeFen.Sql;
#pragma warning disable 109
namespace SqlFunctions {
    internal sealed class MemoryQueryExecutor : DataStatementBase
    {
        protected internal override IResultSet CreateResultSet()
        {
            IDataAccess dataAccess = this.connection.y(false);
            IResultSet result = dataAccess.ExecuteQuery(new SQLQuery(new SqlParser(this.query.GetMemoryQuery().GetQuery(), null, StatementType.SELECT), 1), this.parameters, 0);
            return result;
        }
    }
}
