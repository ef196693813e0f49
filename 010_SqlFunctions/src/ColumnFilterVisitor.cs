/*
 * Prunes criteria of columns that are not allowed in a filter: each general column in the criteria
 * clause is checked against one table's column list, and comparisons or condition groups that lose
 * a side are rebuilt, collapsed or dropped on the way back up.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class ColumnFilterVisitor : SqlModifier {
		private readonly TypedHashtable<string, ColumnInfoCollection> tables;
		private readonly bool removeInvalid;
		/// <summary>
		/// Every column is checked against this table's name, whatever table the column itself
		/// names.
		/// </summary>
		private readonly SqlTable table;
		
		public ColumnFilterVisitor(TypedHashtable<string, ColumnInfoCollection> tables, SqlTable table, bool removeInvalid) {
			this.tables = tables;
			this.removeInvalid = removeInvalid;
			this.table = table;
		}
		
		override protected SqlColumn Visit(SqlColumn col) {
			if (this._clause == CLAUSE_TYPE.CRITERIA && col is SqlGeneralColumn) {
				string tableName = StringUtil.XT(table.GetName());
			
				if (  tables.ContainsKey(tableName) ) {
					ColumnInfoCollection columns = tables.GetItem(tableName);
					ColumnInfo column = columns.RemoveItem(col.GetColumnName());
					bool isValid = false;
					
					if (column != null) {
						// Only a key column, or one whose IsValidInWhere extra info passes
						// StringUtil.su, counts as valid; a name missing from the list stays
						// invalid.
						if (column.GetIsKey() || StringUtil.su(column.GetExtraInfo("IsValidInWhere"), false)) {
							isValid = true;
						}
					}

					// When the table has no entry in tables, the column is kept as it is.
					if (!isValid && removeInvalid) {
						return null;
					}
				}
			}
			
			return base.Visit(col);
		}
		
		protected override SqlConditionNode Visit(SqlConditionNode node) {
			if (node is SqlCondition) {
				SqlCondition c = (SqlCondition) node;
				
				SqlExpression left = Visit(c.GetLeft());
				SqlExpression right = Visit(c.GetRight());
				
				if (left == c.GetLeft() && right == c.GetRight()) {
					return c;
				} else if (left != null && right != null) {
					return new SqlCondition(left, c.GetLogicOp(), right);
				} else if (left != null) {
					return (SqlConditionNode) left;
				} else if (right != null) {
					return (SqlConditionNode) right;
				} else {
					return null;
				}
			} else if (node is SqlCriteria) {
				SqlCriteria c = (SqlCriteria) node;

				SqlExpression left = Visit(c.GetLeft());
				SqlExpression right = Visit(c.GetRight());
			
				if (left == c.GetLeft() && right == c.GetRight()) {
					return c;
				} else if (left != null && right != null) {
					return new SqlCriteria(left, c.GetOperator(), right);
				} else {
					return null;
				}
			} else {
				return base.Visit(node);
			}
		}
	}
}
