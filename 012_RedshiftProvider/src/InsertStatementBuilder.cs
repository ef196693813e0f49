using System.Collections.Generic;

using EvdeFen.Sql;

namespace RedshiftProvider
{
	internal sealed class InsertStatementBuilder : CopyStatementBuilder
	{
		private int rowCount;

		protected internal InsertStatementBuilder(SqlStatement stmt, ItemList<ItemList<object>> modValues, RedshiftConnection2 connection): base (stmt, modValues, connection)
	{

	}

	// Command text placed before the table name
	protected internal override string GetPrefix()
	{
				return "INSERT INTO ";
	}

	// Command text placed after the column list
	protected internal override string GetSuffix()
	{
				return " VALUES ";
	}

	// Write out the entire INSERT statement including the columns and as many
	// value lists as fit into one packet
	protected internal override SqlTextBuilder BuildQuery(ItemList<ItemList<object>> modValues, string tableName, SqlCollection<SqlColumn> columns1, RedshiftConnection2 connection)
	{

			// The base class writes INSERT INTO t ("a","b") VALUES, and the tuples are appended
			// after it.
			SqlTextBuilder first = base.BuildQuery(modValues, tableName, columns1, connection);

			bool valuePresent = false;

			int lastValueSize = 0 ;
			// Consumes modValues from the front. Tuples that do not fit stay in the list for the
			// next statement.
			while (modValues.j() > 0)
			{   // Get the value to insert
				ItemList<object> val1 = modValues.cY(0);

				if (valuePresent)
				{
					first.IT(", (");
				}
				else
				{
					first.IT("(");
				}
				// Quote the value that will be inserted
				ValuesListStep.AppendFormattedValues(connection, first, val1, "'", "''", ',');
				first.IT(")");
				valuePresent = true;
				// Make sure the buffer hasn't exceeded the maximum packet size, if it has
				// trim the buffer back to the last value placed into the builder and break out the loop
				if (lastValueSize > 0 && first.Q() > connection.GetMaxPacketSize()) 
				{
					first.y(lastValueSize);
					break;
				}
				// Counts only accepted tuples, and keeps adding across calls on the same instance.
				rowCount++;

				modValues.RemoveAt(0);   // Remove the value from the List - it has already been added
				lastValueSize = first.Q();
			}

			return first ;
	}

	protected internal override IChainCursor CreateFetchOperation(DataReaderOptions options, bool firstFlag, bool secondFlag)
	{
		// Always fetches in batch mode, whatever options the caller passes.
		return base.CreateFetchOperation(DataReaderOptions.Batch, firstFlag, secondFlag);
	}

	public override int RowCount()
	{
		return rowCount;
	}
	}
}
