/*
 * Constraint kinds a table can declare: unique, primary key, foreign key and check.
 */
namespace EvdeFen.Sql
{
    public enum TableConstraintType
    {
        UNIQUE,
        PRIMARY_KEY,
        FOREIGN_KEY,
        CHECK
    };
}
