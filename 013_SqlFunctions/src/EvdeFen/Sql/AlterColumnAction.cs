/*
 * An ALTER_COLUMN AlterTableAction that carries the definitions, with all three base flags false.
 */
namespace EvdeFen.Sql
{
    public sealed class AlterColumnAction : AlterTableAction
    {
        public AlterColumnAction(SqlCollection<SqlColumnDefinition> definitions) : base(SqlAlterOptions.ALTER_COLUMN, definitions, false, false, false)
        {
        }
    }
}
