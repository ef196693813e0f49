/*
 * Names the clauses of a SQL query; NONE is first, so it is the default value.
 */
namespace EvdeFen.Sql
{
    public enum CLAUSE_TYPE
    {
        NONE,
        COLUMNS,
        TABLE,
        CRITERIA,
        GROUPBY,
        HAVING,
        ORDERBY,
        NESTED_QUERY 
    }
}
