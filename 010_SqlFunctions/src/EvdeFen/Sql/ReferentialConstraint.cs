/*
 * Describes a foreign-key constraint: the base holds the constrained columns, and this class holds
 * the referenced table, fixed at construction, plus referenced columns supplied afterwards.
 */
namespace EvdeFen.Sql
{
	public class ReferentialConstraint : TableConstraint {

		private readonly SqlTable _referenced_table;
		private SqlCollection<SqlColumn> _referenced_columns;

		public ReferentialConstraint (SqlCollection<SqlColumn> column_list, SqlTable referenced_table) 
			: base(TableConstraintType.FOREIGN_KEY, column_list)
		{
			_referenced_table = referenced_table;
		}

		public void SetReferencedColumns(SqlCollection<SqlColumn> referenced_columns) {
			_referenced_columns = referenced_columns;
		}

		/// <summary>
		/// Returns null until SetReferencedColumns is called.
		/// </summary>
		public  SqlCollection<SqlColumn> GetReferencedColumns() {
			return _referenced_columns;
		}

		public SqlTable GetReferencedTable() {
			return _referenced_table;
		}
	}
}
