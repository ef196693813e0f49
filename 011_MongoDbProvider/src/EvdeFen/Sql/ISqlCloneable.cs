/*
 * Copies a SQL element; the result is an object, so callers cast it back.
 */
namespace EvdeFen.Sql
{
    public interface ISqlCloneable
    {
        object Clone();
    }
}
