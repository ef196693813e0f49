/*
 * Runs a request against the object cache and gathers the rows it produces. Reset resolves the
 * target, which is a named object or a query builder, hands a FeedWriter over a new StatementBatch
 * to the host's context, and then applies the target with the parameters. GetResults then takes
 * that batch's statements.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class DataRequestHandler : RequestHandlerBase
	{

		private StatementBatch batch;

		public DataRequestHandler(ObjectCache client, ISchemaEditor cmd, object query, PropertyMap parameters) : base(client, cmd, query, parameters)
		{
		}

		public override void Reset()
		{

			ObjectInfo q = null;
			if (this.Target is string)
			{
				q = base.Context.ResolveObject((string)base.Target);
			}

			// A new batch is made only in these two cases; otherwise the field keeps whatever an
			// earlier Reset left.
			if (q != null || this.Target is IQueryBuilder)
			{
				batch = new StatementBatch();
				((OperationCall)base.Host).GetContext().yx(new FeedWriter(batch));
			}

			if (this.Target is IQueryBuilder)
			{
				base.Context.ApplyDescriptorWithOptions(base.Host, (IQueryBuilder)base.Target, base.Parameters);
			}
			else if (q != null)
			{
				base.Context.ApplyObjectInfoWithOptions(base.Host, q, base.Parameters);
			}
		}


		public override ItemList<ResultRow> GetResults()
		{
			ItemList<ResultRow> loaded_data = null;
			if (batch != null)
			{
				loaded_data = batch.TakeStatements();
			}

			// Returns an empty list rather than null when no batch exists.
			return loaded_data == null ? new ItemList<ResultRow>() : loaded_data;
		}

	}
}
