/*
 * Builds a cheaper query from a stored data statement. Rewrite calls the subclass's BuildQuery on
 * that statement. When BuildQuery yields a query, Rewrite turns it into a statement through
 * context.BE with a new SqlParser and passes that to CreateResult with cacheable set to true. A
 * null query from BuildQuery means no rewrite applies, and Rewrite then returns null.
 * ResolveAggregate and IsPushableFunction let subclasses sort select-list expressions through the
 * stored resolver.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal abstract class AggregateRewriterBase
    {
        private EvdeFen.Sql.IFunctionResolver resolver;
        private EvdeFen.Sql.IDataStatement statement;
        protected abstract EvdeFen.Sql.SqlQueryStatement BuildQuery(EvdeFen.Sql.IDataStatement s);
        protected abstract MockQueryExecutor CreateResult(ExecutionContext context, EvdeFen.Sql.IDataStatement s, bool cacheable);

        protected AggregateRewriterBase(EvdeFen.Sql.IDataStatement s, EvdeFen.Sql.IFunctionResolver r)
        {
            resolver = r;
            statement = s;
        }

        /// <summary>
        /// Returns a function only for a formula column that the resolver resolves to a non-null
        /// aggregate. Any other expression, including a plain column, yields null.
        /// </summary>
        protected EvdeFen.Sql.IFunction ResolveAggregate(EvdeFen.Sql.SqlExpression e)
        {
            EvdeFen.Sql.IFunction ret;

            if (!(e is EvdeFen.Sql.SqlFormulaColumn))
            {
                ret = null;
            }
            else
            {
                EvdeFen.Sql.IFunction f = resolver.ResolveFunction((EvdeFen.Sql.SqlFormulaColumn)e);
                if (f == null || !f.IsAggregateFunction())
                {
                    ret = null;
                }
                else
                {
                    ret = f;
                }
            }

            return ret;
        }

        protected bool IsPushableFunction(EvdeFen.Sql.IFunction f)
        {
            // A function passes only if it runs server-side and is not an AggregateFunction
            // instance, so a null function gives false.
            bool ret = (f != null && f.IsServerSideFunction() && !(f is AggregateFunction));
            return ret;
        }

        public MockQueryExecutor Rewrite(ExecutionContext context)
        {
            EvdeFen.Sql.SqlQueryStatement s = this.BuildQuery(statement);
            EvdeFen.Sql.IDataStatement ds;
            MockQueryExecutor ret;

            if (s == null)
            {
                ret = null;
            }
            else
            {
                ds = context.BE(statement, new EvdeFen.Sql.SqlParser(s));
                ret = CreateResult(context, ds, true);
            }

            return ret;
        }
    }
}
