using System.Collections.Generic;

namespace RedshiftProvider
{
	internal sealed class StatementBatch : StoredProcResultSet
	{

		protected internal StatementBatch(ItemList<string> modQueries, RedshiftConnection2 connection) : base (connection, (string)null)
		{
			// Consumes modQueries. Statements that do not fit in one packet stay in the list.
			SetCommandText(BuildQueryString(modQueries, connection));
		}

		// Join the queued statements into one batch that fits into a packet
		private string BuildQueryString(ItemList<string> modQuery, RedshiftConnection2 connection)
		{
			SqlTextBuilder first = new SqlTextBuilder();

			bool valuePresent = false;

			int lastValueSize = 0 ;
			while (modQuery.j() > 0)
			{   // Get the statement to add
				string query = modQuery.cY(0);

				if (valuePresent)
				{
					first.IT(";");
				}

				first.IT(query);
				// The first statement is always taken even if it alone exceeds the packet size.
				// Later ones are joined with ';' while they fit.
				if (valuePresent && first.Q() > connection.GetMaxPacketSize()) 
				{
					// The statement that crossed the limit stays in modQuery for a later batch.
					first.y(lastValueSize);
					break;
				}

				valuePresent = true;
				modQuery.RemoveAt(0);   // Remove the statement from the List - it has already been added
				lastValueSize = first.Q();
			}

			return first.ToString();

		}

		protected internal override void OnRun()
		{
		}

		protected internal override IChainCursor CreateFetchOperation(DataReaderOptions options, bool firstFlag, bool secondFlag)
		{
			// Always fetches in batch mode with the first flag off.
			return base.CreateFetchOperation(DataReaderOptions.Batch, false, secondFlag);
		}

	}
}
