/*
 * Walks a parsed SQL query and removes the DISTINCT flag or the GROUP BY list from a select that
 * reads straight from a source table when that table's key columns, read from the metadata, show
 * the rows are already unique. Queries nested in tables, EXISTS conditions and IN subqueries each
 * get a fresh rewriter with the same metadata, and any exception from them is swallowed, so that
 * part stays as it was. KeyColumnComparer picks out the columns whose names match a key column.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions {
internal sealed class DistinctRewriter : ISqlQueryVisitor {
	private IDataMetadata metadata;
	public DistinctRewriter(IDataMetadata metadata) {
		this.metadata = metadata;
	}
	public void Visit(SqlTable table) {
		if (table.IsNestedQueryTable()) {
			SqlQueryStatement query = table.GetQuery();
			try {
				query.Accept(new DistinctRewriter(metadata));
			} catch (Exception) {
			}
		}
		if (table.IsNestedJoinTable()) {
			SqlTable nested = table.GetNestedJoin();
			Visit(nested);
		}
		if (table.HasJoin()) {
			SqlJoin join = table.GetJoin();
			Visit(join.GetTable());
		}
	}
	public void Visit(SqlStatement statement) {
		if (!(statement is SqlSelectStatement)) {
			return;
		}
		SqlSelectStatement select = (SqlSelectStatement)statement;
		// Only a select with DISTINCT or a non-empty GROUP BY is a candidate, and one with
		// aggregate columns is left alone.
		if (!select.IsDistinct() && (0 == select.GetGroupBy().Size())) {
			return;
		}
		if (SqlJoinSimplifier.HasAggregateColumn(select.GetColumns())) {
			return;
		}
		SqlTable table = statement.GetTable();
		if (!table.IsSourceTable()) {
			return;
		}
		// If the metadata lookup throws, columns stays empty, so keyColumns is empty and both key
		// checks below fail on their greater-than-zero test, leaving the query unchanged.
		ColumnInfo[] columns = new ColumnInfo[0];
		try {
			columns = metadata.GetTableMetadata(table.GetCatalog(), table.GetSchema(), table.GetName());
		} catch (Exception) {
		}
		ItemList<ColumnInfo> keyColumns = new ItemList<ColumnInfo>();
		foreach (ColumnInfo column in columns) {
			if (column.GetIsKey()) {
				keyColumns.Add(column);
			}
		}
		ISqlElementComparable<SqlColumn> comparer = new KeyColumnComparer<SqlColumn>(keyColumns);
		SqlCollection<SqlColumn> matched = new SqlCollection<SqlColumn>();
		SqlUtilities.FetchElement<SqlColumn>(statement.GetColumns(), matched, comparer);
		// DISTINCT is dropped when the number of selected key columns equals the key count; with
		// keys id and code both selected, 2 == 2.
		if ((matched.Size() == keyColumns.CountItems()) && (keyColumns.CountItems() > 0)) {
			select.SetDistinct(false);
		}
		// If every GROUP BY entry is either a non-column expression or a column whose alias is
		// also selected, DISTINCT is dropped; the first grouped column not selected ends the loop
		// and leaves count short.
		if (select.IsDistinct() && (select.GetGroupBy().Size() > 0)) {
			int count = 0;
			foreach (SqlExpression expression in select.GetGroupBy()) {
				if (!(expression is SqlColumn)) {
					count++;
					continue;
				}
				bool found = false;
				SqlColumn groupColumn = (SqlColumn)expression;
				foreach (SqlColumn selected in select.GetColumns()) {
					if (Utilities.EqualsIgnoreCase(groupColumn.GetAlias(), selected.GetAlias())) {
						found = true;
						break;
					}
				}
				if (found) {
					count++;
				} else {
					break;
				}
			}
			if (count == select.GetGroupBy().Size()) {
				select.SetDistinct(false);
			}
		}
		SqlCollection<SqlColumn> groupColumns = new SqlCollection<SqlColumn>();
		// Each general-column GROUP BY entry is swapped for the selected column with the same
		// alias, so the comparer tests that selected column's name.
		for (int index = 0; index < select.GetGroupBy().Size(); index++) {
			SqlExpression expression = select.GetGroupBy().Get(index);
			if (expression is SqlGeneralColumn) {
				SqlGeneralColumn general = (SqlGeneralColumn)expression;
				foreach (var selected in statement.GetColumns()) {
					if ((selected is SqlWildcardColumn)) {
						continue;
					}
					if (!(selected is SqlGeneralColumn)) {
						continue;
					}
					if (Utilities.EqualsIgnoreCase(selected.GetAlias(), general.GetAlias())) {
						general = (SqlGeneralColumn)selected;
						break;
					}
				}
				groupColumns.Add(general);
			}
		}
		matched.Clear();
		SqlUtilities.FetchElement<SqlColumn>(groupColumns, matched, comparer);
		// When the grouped columns match every key column, the GROUP BY list is cleared.
		if ((matched.Size() == keyColumns.CountItems()) && (keyColumns.CountItems() > 0)) {
			select.GetGroupBy().Clear();
		}
	}
	public void Visit(SqlColumn column) {
	}
	public void Visit(SqlConditionNode condition) {
		SqlQueryStatement query = null;
		if (condition is SqlConditionExists) {
			SqlConditionExists exists = (SqlConditionExists)condition;
			query = exists.GetSubQuery();
		}
		if (condition is SqlConditionInSelect) {
			SqlConditionInSelect inSelect = (SqlConditionInSelect)condition;
			query = inSelect.GetRightQuery();
		}
		if (query == null) {
			return;
		}
		try {
			query.Accept(new DistinctRewriter(metadata));
		} catch (Exception) {
		}
	}
	internal sealed class KeyColumnComparer<T> : ISqlElementComparable<T> where T : SqlColumn {
		private readonly ItemList<ColumnInfo> keyColumns;
		public KeyColumnComparer(ItemList<ColumnInfo> keyColumns) {
			this.keyColumns = keyColumns;
		}
		/// <summary>
		/// Returns 0 only for a general column whose name matches a key column ignoring case, and
		/// -1 otherwise.
		/// </summary>
		public int CompareTo(T column) {
			if (!(column is SqlGeneralColumn)) {
				return -1;
			}
			ColumnInfo info = FindColumn(column.GetColumnName());
			if (null == info) {
				return -1;
			}
			if (info.GetIsKey()) {
				return 0;
			}
			return -1;
		}
		/// <summary>
		/// Linear case-insensitive scan of the key list; returns null when no key has that name.
		/// </summary>
		private ColumnInfo FindColumn(string name) {
			using (SourceEnumerator<ColumnInfo> enumerator = keyColumns.GetTypedEnumerator()) {
				while (enumerator.MoveNext()) {
					ColumnInfo info = enumerator.Current;
					if (Utilities.EqualsIgnoreCase(name, info.GetColumnName())) {
						return info;
					}
				}
			}
			return null;
		}
	}
}
}
