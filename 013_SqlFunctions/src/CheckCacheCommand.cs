/*
 * Answers a check-cache statement by handing the query's check-cache part to a CacheChecker for
 * this connection and returning its result set.
 */
using EvdeFen.Sql;

#pragma warning disable 109
namespace SqlFunctions {
    internal sealed class CheckCacheCommand : DataStatementBase
    {
        protected internal override IResultSet CreateResultSet()
        {
            CacheChecker checker = new CacheChecker(this.connection);
            IResultSet result = checker.RunCheck(this.query.GetCheckCache());
            return result;
        }
    }
}
