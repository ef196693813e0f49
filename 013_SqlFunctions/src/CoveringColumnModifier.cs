/*
 * Walks the select list of a parsed query before it is rebuilt. COUNT_BIG calls become COUNT with
 * the same alias, parameters and OVER clause. Plain columns whose table is listed in tableColumns
 * and that pass its key check are recorded by lowercase alias.
 */
using EvdeFen.Sql;
using System;
using System.IO.Compression;

namespace SqlFunctions {
	sealed class CoveringColumnModifier : SqlModifier {
		public CoveringColumnModifier(SqlQueryStatement select, TypedHashtable<string, ColumnInfoCollection> tableColumns) {
			this.select = select;
			this.tableColumns = tableColumns;
		}

		/// <summary>
		/// Null when no key column was found, so callers test for null.
		/// </summary>
		public TypedHashtable<string, string> GetRenamedColumns() {
			return this.renamedColumns;
		}

		protected override SqlColumn Visit(SqlColumn column) {

			if (this._clause != CLAUSE_TYPE.COLUMNS) {
				return base.Visit(column);
			}

			if (column is SqlFormulaColumn) {
				column = this.ReplaceCountBig((SqlFormulaColumn)column);
				return base.Visit(column);
			}
			if (!((column) is SqlGeneralColumn)) {
				return base.Visit(column);
			}
			SqlTable table = column.GetTable();
			// Unqualified columns are attributed to the select's main table. tableColumns is
			// looked up by that table's lowercase alias.
			if (table == null) {
				table = this.select.GetTable();
			}
			string columnAlias = column.GetAlias().ToLower();
			string tableAlias = table.GetAlias().ToLower();
			if (this.tableColumns.ContainsKey(tableAlias)) {
				ColumnInfoCollection columns = this.tableColumns.GetItem(tableAlias);
				if (columns.c(column.GetColumnName()) && columns.IsKeyByName(column.GetColumnName())) {
					if (this.renamedColumns == null) {
						this.renamedColumns = new TypedHashtable<string, string>();
					}
					// Maps the lowercase alias to itself; the column in the query is left as it
					// is.
					this.renamedColumns.SetItem(columnAlias, columnAlias);
				}
			}
			return base.Visit(column);
		}

		private SqlColumn ReplaceCountBig(SqlFormulaColumn column) {
			if (Utilities.EqualsIgnoreCase("COUNT_BIG", column.GetColumnName())) {
				return new SqlFormulaColumn("COUNT", column.GetAlias(), column.GetParameters(), column.GetOverClause());
			} else {
				return column;
			}
		}

		private SqlQueryStatement select;
		private TypedHashtable<string, string> renamedColumns;
		private TypedHashtable<string, ColumnInfoCollection> tableColumns;
	}
}
