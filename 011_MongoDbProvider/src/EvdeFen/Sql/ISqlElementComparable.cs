/*
 * Compares one SQL element with another of the same type, returning an int.
 */
namespace EvdeFen.Sql
{
    public interface ISqlElementComparable<T> where T : ISqlElement
    {
        int CompareTo(T o);
    }
}
