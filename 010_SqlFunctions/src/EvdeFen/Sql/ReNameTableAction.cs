/*
 * Represents an ALTER TABLE rename-table step: the base gets RENAME_TABLE and an empty definition
 * list, and the target table is built from a name or passed in.
 */
namespace EvdeFen.Sql
{
	public sealed class ReNameTableAction : AlterTableAction {

		private SqlTable _tableTo;

		public ReNameTableAction(SqlTable tableTo)
			: base(SqlAlterOptions.RENAME_TABLE, new SqlCollection<SqlColumnDefinition>(), false, false, false)
		{
			_tableTo = tableTo;
		}

		public ReNameTableAction(string tableName)
			: base(SqlAlterOptions.RENAME_TABLE, new SqlCollection<SqlColumnDefinition>(), false, false, false)
		{
			_tableTo = new SqlTable(tableName);
		}

		public SqlTable GetNameToTable()
		{
			return _tableTo;
		}

		/// <summary>
		/// Replaces the target table that GetNameToTable returns, despite the Get prefix.
		/// </summary>
		public void GetTableTo(SqlTable tableTo)
		{
			_tableTo = tableTo;
		}
	}
}
