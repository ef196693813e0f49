/*
 * Lists the comparison operators a predicate can use; NONE is first, so an unset ComparisonType
 * reads NONE.
 */
namespace EvdeFen.Sql
{
    public enum ComparisonType
    {
        NONE,
        EQUAL,
        BIGGER_EQUAL,
        BIGGER,
        SMALLER_EQUAL,
        SMALLER,
        NOT_EQUAL,
        IS_NOT,
        IS,
        FALSE,
        LIKE,
        IN,
        NOT_IN,
        CONTAINS,
        CUSTOM
    }
}
