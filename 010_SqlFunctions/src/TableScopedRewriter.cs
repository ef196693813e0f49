/*
 * Creates its result as a MockQueryExecutor over the context, the derived statement, the base
 * table and the cacheable flag.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal abstract class TableScopedRewriter : AggregateRewriterBase
    {
        /// <summary>
        /// Stays null unless a subclass calls SetBaseTable, and is passed as it is to each result.
        /// </summary>
        private SqlTable baseTable = null;

        protected TableScopedRewriter(EvdeFen.Sql.IDataStatement s, EvdeFen.Sql.IFunctionResolver r) : base(s, r)
        {
        }

        protected void SetBaseTable(EvdeFen.Sql.SqlTable table)
        {
            baseTable = table;
        }

        override protected MockQueryExecutor CreateResult(ExecutionContext context, EvdeFen.Sql.IDataStatement s, bool cacheable)
        {
            MockQueryExecutor ret = new MockQueryExecutor(context, s, this.baseTable, cacheable);
            return ret;
        }
    }
}
