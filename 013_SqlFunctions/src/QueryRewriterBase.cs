/*
 * Base for query rewriters; it holds the statement and the function resolver. Rewrite runs the
 * subclass's RewriteQuery on that statement and, when a rewritten statement comes back, turns it
 * into a runner through CreateResult. A null from RewriteQuery means the rewrite does not apply
 * and yields a null runner. The helpers let subclasses find aggregate calls and test whether a
 * function is pushable.
 */
using EvdeFen.Sql;
using EvdeFen.Sql.Internal;
using SqlFunctions;
namespace SqlFunctions
{
    abstract class QueryRewriterBase
    {
        public MockableQueryRunner Rewrite(IDataSession session)
        {
            SqlQueryStatement qs = RewriteQuery(statement);
            MockableQueryRunner view;
            if (qs == null)
            {
                view = null;
            }
            else
            {
                view = CreateResult(session, qs);
            }
            return view;
        }
        protected abstract SqlQueryStatement RewriteQuery(SqlQueryStatement qs);
        protected abstract MockableQueryRunner CreateResult(IDataSession session, SqlQueryStatement qs);
        private IFunctionResolver resolver;
        private SqlQueryStatement statement;
        protected QueryRewriterBase(SqlQueryStatement qs, IFunctionResolver functionResolver)
        {
            resolver = functionResolver;
            statement = qs;
        }
        /// <summary>
        /// Returns the resolved function only for formula columns whose function is an aggregate.
        /// Other expressions, unresolved names and non-aggregate functions give null.
        /// </summary>
        protected IFunction FindAggregateFunction(SqlExpression expr)
        {
            IFunction cf, n;
            if (!(expr is SqlFormulaColumn))
            {
                n = null;
            }
            else
            {
                cf = resolver.ResolveFunction((SqlFormulaColumn)expr);
                if (cf == null || !cf.IsAggregateFunction())
                {
                    n = null;
                }
                else
                {
                    n = cf;
                }
            }
            return n;
        }
        /// <summary>
        /// Pushable means resolved, server-side and not an AggregateFunction instance; null is
        /// never pushable.
        /// </summary>
        protected bool IsPushableFunction(IFunction function)
        {
            bool pushable = function != null && function.IsServerSideFunction() && !(function is AggregateFunction);
            return pushable;
        }
    }
}
