/*
 * Rewrites each visited column by passing it through a fixed chain of expression rewriters and
 * then lets the base SqlModifier continue with the chain's result.
 */
namespace SqlFunctions
{
    internal sealed class ChainedColumnModifier : EvdeFen.Sql.SqlModifier
    {
        private readonly ItemList<IExpressionRewriter> rewriters = new ItemList<IExpressionRewriter>();

        public ChainedColumnModifier() : base()
        {
            // The rewriters run in the order they are added here: NullIf, Coalesce, system
            // variables, then IIF. Each later rewriter sees the output of the earlier ones.
            this.rewriters.Add(new NullIfRewriter());
            this.rewriters.Add(new CoalesceRewriter());
            this.rewriters.Add(new SystemVariableRewriter());
            this.rewriters.Add(new IifRewriter());
        }

        protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column)
        {
            EvdeFen.Sql.SqlColumn result;
            SourceEnumerator<IExpressionRewriter> enumerator;
            IExpressionRewriter rewriter;
            enumerator = this.rewriters.GetTypedEnumerator();
            try 
            {
                while (enumerator.MoveNext())
                {
                    rewriter = enumerator.Current;
                    // CanRewrite is asked of the current column, which may already be an earlier
                    // rewriter's output; the cast assumes a rewriter returns a SqlColumn for a
                    // column input.
                    if (rewriter.CanRewrite(column))
                    {
                        column = (EvdeFen.Sql.SqlColumn)rewriter.Rewrite(column);
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            // The base visit runs on the rewritten column, so the base walk continues from the
            // chain's output rather than from the original column.
            result = base.Visit(column);
            return result;
        }

    }

}
