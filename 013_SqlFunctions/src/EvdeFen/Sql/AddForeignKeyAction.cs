/*
 * Records the foreign-key columns, the parent table and the parent columns given to the
 * constructor, and returns those same references from its three getters. The base is built as
 * ADD_FOREIGN_KEY with a new, empty SqlColumnDefinition collection and three false flags, so the
 * key itself is held only in these fields.
 */
namespace EvdeFen.Sql
{
    public class AddForeignKeyAction : AlterTableAction
    {
        private readonly SqlTable _pTable;
        private readonly SqlCollection<SqlColumn> _fk;
        private readonly SqlCollection<SqlColumn> _pColumns;

        public AddForeignKeyAction(SqlCollection<SqlColumn> FK, SqlTable pTable, SqlCollection<SqlColumn> pColumns) : base(SqlAlterOptions.ADD_FOREIGN_KEY, new SqlCollection<SqlColumnDefinition>(), false, false, false)
        {
            this._fk = FK;
            this._pTable = pTable;
            this._pColumns = pColumns;
        }

        public SqlCollection<SqlColumn> GetForeignKey()
        {
            SqlCollection<SqlColumn> fk = this._fk;
            return fk;
        }

        public SqlTable GetParentTable()
        {
            SqlTable pTable = this._pTable;
            return pTable;
        }

        public SqlCollection<SqlColumn> GetParentColumns()
        {
            SqlCollection<SqlColumn> pColumns = this._pColumns;
            return pColumns;
        }
    }
}
