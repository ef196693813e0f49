using EvdeFen.Sql;

namespace RedshiftProvider
{
	internal class CopyStatementBuilder : BatchStatementBase
	{

		/// <summary>
		/// The column list comes from the statement itself.
		/// </summary>
		protected internal CopyStatementBuilder(SqlStatement stmt, ItemList<ItemList<object>> modValues, RedshiftConnection2 connection) : base (stmt, modValues, stmt.GetColumns(), connection)
		{

		}

		// Command text placed before the table name
		protected internal virtual string GetPrefix()
		{
			return "COPY ";
		}

		// Command text placed after the column list
		protected internal virtual string GetSuffix()
		{
			return " FROM STDIN WITH CSV";
		}

		// Write out the command, the table name and the column list
		protected internal override SqlTextBuilder BuildQuery(ItemList<ItemList<object>> modValues, string tableName, SqlCollection<SqlColumn> columns1, RedshiftConnection2 connection)
		{
			SqlTextBuilder first = new SqlTextBuilder();

			// Add the command to the front of the statement
			first.IT(GetPrefix()).IT(tableName).IT(" (");

			bool colAdded = false;

			// Add each column to the column list
			foreach (SqlColumn col in columns1)
			{
				if (colAdded)
				{
					first.IT(",");

				}
				// Names are wrapped in double quotes and separated by commas with no spaces.
				// Columns a and b on table t give COPY t ("a","b") FROM STDIN WITH CSV.
				first.IT('"').IT(col.GetColumnName()).IT('"');
				colAdded = true;
			}

			// Add the closing command text
			first.IT(")").IT(GetSuffix());

			return first;
		}

		public override int GetRowCount(int count)
		{
			// Reports 1 whatever count is passed.
			return 1;
		}

	}
}
