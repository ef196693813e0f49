/*
 * Moves to the next result with NextResult and reports IsSPResult for the current one.
 */
namespace EvdeFen.Sql
{
    public interface IMultipleResultSet
    {
        bool NextResult();
        bool IsSPResult();

    }
}
