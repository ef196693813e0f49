/*
 * Rewriter whose result is whatever statement the supplied QueryStatementBuilder holds, ignoring
 * the stored query. A null statement from the builder makes Rewrite return no runner.
 */
using EvdeFen.Sql;
using EvdeFen.Sql.Internal;
using SqlFunctions;
namespace SqlFunctions
{
    sealed class DelegatingQueryRewriter : TableBoundRewriter
    {
        private QueryStatementBuilder builder;
        public DelegatingQueryRewriter(QueryStatementBuilder statementBuilder, SqlQueryStatement qs, IFunctionResolver resolver)
            : base(qs, resolver)
        {
            builder = statementBuilder;
        }

        /// <summary>
        /// SetTable is never called here, so CreateResult passes the base class's initial null
        /// table.
        /// </summary>
        protected override SqlQueryStatement RewriteQuery(SqlQueryStatement qs)
        {
            SqlQueryStatement statement = builder.GetStatement();
            return statement;
        }
    }
}
