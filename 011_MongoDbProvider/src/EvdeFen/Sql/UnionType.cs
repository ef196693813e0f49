/*
 * Set operators that combine two query results; UNION is the default value.
 */
namespace EvdeFen.Sql
{
    public enum UnionType
    {
        UNION,
        UNION_ALL,
        EXCEPT,
        INTERSECT
    }
}
