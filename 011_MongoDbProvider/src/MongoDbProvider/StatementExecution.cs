/*
 * Applies a command to a target, which is either a string resolved through Catalog.ResolveObject
 * or an IDescriber. A ResultSink is attached to the command before it is applied, so that Query
 * can return the rows it captured. Query returns an empty list when nothing was captured, or when
 * Execute has not run.
 */
namespace MongoDbProvider
{
	internal sealed class StatementExecution : ExecutionBase
	{
		private ResultSink resultSink;
		public StatementExecution(QueryExecutor b, ISymbolTable c, object d, ParameterMap e) : base(b, c, d, e)
		{
		}
		public override void Execute()
		{
			ObjectLocation pa = null;
			bool flag = this.Target is string;
			if (flag)
			{
				pa = this.Catalog.ResolveObject((string)this.Target);
			}
			// A sink is attached only when there is a resolved object or describer to apply.
			flag = (pa != null || this.Target is IDescriber);
			if (flag)
			{
				this.resultSink = new ResultSink();
				((RequestCore)this.Command).D().nq(new ResultHandler(this.resultSink));
			}
			flag = (this.Target is IDescriber);
			if (flag)
			{
				this.Catalog.ApplyPayloadWithOptions(this.Command, (IDescriber)this.Target, this.Parameters);
			}
			else
			{
				flag = (pa != null);
				if (flag)
				{
					this.Catalog.ApplyWithOptions(this.Command, pa, this.Parameters);
				}
			}
		}
		public override ItemList<ResultRow> Query()
		{
			ItemList<ResultRow> b = null;
			bool flag = this.resultSink != null;
			if (flag)
			{
				b = this.resultSink.F();
			}
			// Callers always get a list, never null.
			flag = (b == null);
			ItemList<ResultRow> result;
			if (flag)
			{
				result = new ItemList<ResultRow>();
			}
			else
			{
				result = b;
			}
			return result;
		}
	}
}
