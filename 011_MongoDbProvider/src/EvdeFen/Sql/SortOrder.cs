/*
 * Sort direction for ordering; Asc is zero, so it is the default.
 */
namespace EvdeFen.Sql
{
    public enum SortOrder
    {
        Asc, 
        Desc
    }
}
