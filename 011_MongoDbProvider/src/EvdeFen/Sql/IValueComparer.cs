/*
 * Applies a ComparisonType operator to two untyped values and returns the boolean outcome.
 */
namespace EvdeFen.Sql
{
    public interface IValueComparer
    {
        bool Compare(object left, object right, ComparisonType comparison);
    }
}
