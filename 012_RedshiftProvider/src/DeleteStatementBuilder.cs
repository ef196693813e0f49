/*
 * Builds one DELETE FROM table WHERE ("c1","c2") IN ((…),(…)) statement from the pending rows.
 * Each row included is removed from modValues and counted in rowCount. A row that would push the
 * text past the connection's maximum packet size is trimmed off and left in modValues for another
 * statement.
 */
using System.Collections.Generic;

using EvdeFen.Sql;

namespace RedshiftProvider

{
	internal sealed class DeleteStatementBuilder : BatchStatementBase
	{
		private int rowCount;

		protected internal DeleteStatementBuilder(SqlStatement stmt, SqlCollection<SqlColumn> columns1, ItemList<ItemList<object>> modValues, RedshiftConnection2 connection) :  base (stmt, modValues, columns1, connection)
	{

	}

	protected internal override SqlTextBuilder BuildQuery(ItemList<ItemList<object>> modValues, string tableName, SqlCollection<SqlColumn> columns1, RedshiftConnection2 connection)
	{
		SqlTextBuilder first = new SqlTextBuilder();

		first.IT("DELETE FROM ").IT(tableName).IT(" WHERE (");

		bool colName = false;

		// Add each column name to the IN
		foreach (SqlColumn col in columns1)
		{
			if (colName)
			{
				first.IT(",");
			}
			first.IT('"').IT(col.GetColumnName()).IT('"');
			colName = true;
		}

		first.IT(") IN (");

		bool valuePresent = false;

		int lastValueSize = 0 ;

			while (modValues.j() > 0)
			{   // Get the value to delete
				ItemList<object> val1 = modValues.cY(0);

				if (valuePresent)
				{
					first.IT(", (");
				}
				else
				{
					first.IT("(");
				}
				ValuesListStep.AppendFormattedValues(connection, first, val1, "'", "''", ',');
				first.IT(")");
				valuePresent = true;
				// lastValueSize is 0 until the first row is accepted, so the first row is always
				// kept even if it alone exceeds the limit. A later overflowing row is cut back
				// with first.y to the length after the previous row, and stays in modValues.
				if (lastValueSize > 0 && first.Q() > connection.GetMaxPacketSize()) 
				{
					first.y(lastValueSize);
					break;
				}
				rowCount++;

				modValues.RemoveAt(0);   // Remove the value from the List - it has already been added
				lastValueSize = first.Q();
			}
		return first.IT(")");
	}

	public override int RowCount()
	{
		return rowCount;
	}

	public override int GetRowCount(int count)
	{
		// Reports GetRowsAffected only for count 0, and 0 otherwise.
		return count == 0 ? GetRowsAffected() : 0;
	}
	}
}
