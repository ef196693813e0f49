/*
 * Renames select-list columns of a join so each output name carries its table alias, and records
 * how to map each new name back to table and column.
 */
using EvdeFen.Sql;
using System;
using System.IO.Compression;

namespace SqlFunctions {
	sealed class JoinAliasModifier : SqlModifier {
		public JoinAliasModifier(TypedHashtable<string, string> tableAliases) {
			this.tableAliases = tableAliases;
			this.aliasMap = new TypedHashtable<string, string>();
		}

		public TypedHashtable<string, string> GetAliasMap() {
			return this.aliasMap;
		}

		protected override SqlColumn Visit(SqlColumn column) {

			if (_clause != CLAUSE_TYPE.COLUMNS) {
				return base.Visit(column);
			}

			// Formula columns are returned without visiting their arguments.
			if (!(column is SqlGeneralColumn)) {
				if (column is SqlFormulaColumn) {
					return column;
				} else {
					return base.Visit(column);
				}
			}
			SqlTable table = column.GetTable();
			string tableAlias;
			if (table == null) {
				tableAlias = column.GetTableName();
			} else {
				tableAlias = table.GetAlias();
			}
			// Columns with no table alias, or whose lowercase alias is not in tableAliases, are
			// passed on unchanged.
			if (tableAlias == null) {
				return base.Visit(column);
			}
            string tableKey = tableAlias.ToLower();
			if (!this.tableAliases.ContainsKey(tableKey)) {
				return base.Visit(column);
			}
			// For o.id with alias id, the new alias is oid, and aliasMap maps oid to o.id.
			string newAlias = tableAlias + column.GetAlias();
			this.aliasMap.SetItem(newAlias.ToLower(), tableAlias + "." + column.GetAlias());

			return new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), newAlias);
		}

		private TypedHashtable<string, string> tableAliases;
		private TypedHashtable<string, string> aliasMap;
	}
}
