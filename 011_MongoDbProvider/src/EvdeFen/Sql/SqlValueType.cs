/*
 * Broad type categories of a SQL literal; UNKNOWN is the default value.
 */
namespace EvdeFen.Sql
{
    public enum SqlValueType
    {
        UNKNOWN,
        NULL,
        STRING,
        BOOLEAN,
        NUMBER,
        DATETIME,
        BINARY
    }
}
