/*
 * Takes both the query and its cacheability from a QueryStage rather than from the statement.
 * BuildQuery ignores its argument and returns the stage's query. CreateResult replaces the
 * cacheable flag with the stage's CanCache result.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class ExternalQueryRewriter : TableScopedRewriter
    {
        private QueryStage stage;

        public ExternalQueryRewriter(QueryStage queryStage, EvdeFen.Sql.IDataStatement b, EvdeFen.Sql.IFunctionResolver r) : base(b, r)
        {
            this.stage = queryStage;
        }

        override protected SqlQueryStatement BuildQuery(IDataStatement s)
        {
            SqlQueryStatement ret = this.stage.GetQueryStatement();
            return ret;
        }

        override protected MockQueryExecutor CreateResult(ExecutionContext context, EvdeFen.Sql.IDataStatement s, bool cacheable)
        {
            MockQueryExecutor ret = base.CreateResult(context, s, this.stage.CanCache());
            return ret;
        }
    }
}
