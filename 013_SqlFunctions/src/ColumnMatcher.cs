/*
 * Compares columns and tables case-insensitively by matching one side's name against the other
 * side's alias, in either direction. ColumnMatcher first requires the two tables to match through
 * TableMatcher.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class ColumnMatcher : IColumnComparer
	{
		public bool AreColumnsEqual(SqlColumn first, SqlColumn second)
		{
			bool firstMatches, secondMatches, equal;
			bool tablesEqual = tableMatcher.AreEqual(first.GetTable(), second.GetTable());

			if (!tablesEqual) {
				equal = false;
			} else {
				// A name is checked against the other column's alias, so a column named total
				// matches one aliased TOTAL in either order.
				firstMatches = Utilities.EqualsIgnoreCase(first.GetColumnName(), second.GetAlias());
				secondMatches = Utilities.EqualsIgnoreCase(second.GetColumnName(), first.GetAlias());
				equal = firstMatches ? true : secondMatches;
			}

			return equal;
		}

		private TableMatcher tableMatcher = new TableMatcher();
	}

	internal sealed class TableMatcher : ITableComparer
	{
		public bool AreEqual(SqlTable first, SqlTable second)
		{
			bool firstMatches, secondMatches, equal;
			bool bothPresent = (first != null && second != null);

			// A missing table on either side counts as a match.
			if (!bothPresent) {
				equal = true;
			} else {
				firstMatches = Utilities.EqualsIgnoreCase(first.GetName(), second.GetAlias());
				secondMatches = Utilities.EqualsIgnoreCase(second.GetName(), first.GetAlias());
				equal = (firstMatches ? true : secondMatches);
			}

			return equal;
		}
	}
}
