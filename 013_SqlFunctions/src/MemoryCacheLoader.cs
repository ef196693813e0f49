/*
 * Loads a query into the cache. When connection.Lp() is true it returns an empty result set
 * instead. Otherwise it parses the load-memory query text, wraps the statement in a cache
 * statement aimed at the statement's own table and runs it through a CacheQueryHandler.
 */
using EvdeFen.Sql;

#pragma warning disable 109
namespace SqlFunctions {
    internal sealed class MemoryCacheLoader : DataStatementBase
    {
        protected internal override IResultSet CreateResultSet()
        {
            IResultSet result;
            if (this.connection.Lp())
            {
                result = new EmptyResultSet2();
            }
            else
            {
                SqlLoadMemoryQueryStatement loadMemoryQuery = this.query.GetLoadMemoryQuery();
                SqlStatement statement = SqlParser.Parse(loadMemoryQuery.GetQuery()).GetStatement();
                SqlCacheStatement sqlCacheStatement = new SqlCacheStatement(null);
                sqlCacheStatement.SetTable(new SqlTable(statement.GetTableName()));
                sqlCacheStatement.SetCacheStatement(statement);
                // All handler settings are applied before RefreshTable, and Execute runs last with
                // this statement's parameters.
                CacheQueryHandler handler = new CacheQueryHandler();
                handler.SetDataAccess(this.connection.y(false));
                handler.SetConnection(this.connection);
                handler.SetQuery(new SqlParser(sqlCacheStatement));
                handler.SetCommandType(1);
                handler.RefreshTable();
                result = handler.Execute(this.parameters);
            }

            return result;
        }
    }
}
