/*
 * Represents an ALTER TABLE rename-column step: the base gets RENAME_COLUMN and an empty
 * definition list, and the source and target columns are kept for readers.
 */
namespace EvdeFen.Sql
{
	public sealed class ReNameColumnAction : AlterTableAction {

		private readonly SqlColumn _srcCol, _toCol;

		public ReNameColumnAction(SqlColumn col, SqlColumn columnTo)
			: base(SqlAlterOptions.RENAME_COLUMN, new SqlCollection<SqlColumnDefinition>(), false, false, false)
		{
			_srcCol = col;
			_toCol = columnTo;
		}

		public SqlColumn GetSrcColumn()
		{
			return _srcCol;
		}

		public SqlColumn GetNameToColumn()
		{
			return _toCol;
		}
	}
}
