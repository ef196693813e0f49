/*
 * Kinds of ALTER TABLE change, affecting columns, the table name, keys and constraints.
 */
namespace EvdeFen.Sql
{
    public enum SqlAlterOptions
    {
        ADD_COLUMN,
        ALTER_COLUMN,
        DROP_COLUMN,
        RENAME_COLUMN,
        RENAME_TABLE,
        ADD_FOREIGN_KEY,
        DROP_CONSTRAINT,
        ADD_CONSTRAINT
    }
}
