/*
 * Builds an ADD_COLUMN AlterTableAction from the definitions; the base receives
 * hasIfNotExistsForColumn before hasColumnKeyword, then a fixed false.
 */
namespace EvdeFen.Sql
{
    public sealed class AddColumnAction : AlterTableAction
    {
        public AddColumnAction(SqlCollection<SqlColumnDefinition> definitions, bool hasColumnKeyword, bool hasIfNotExistsForColumn) : base(SqlAlterOptions.ADD_COLUMN, definitions, hasIfNotExistsForColumn, hasColumnKeyword, false)
        {
        }
    }
}
