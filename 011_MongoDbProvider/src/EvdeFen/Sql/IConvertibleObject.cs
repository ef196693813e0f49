/*
 * Converts a value to the type given by a data type code and scale.
 */
namespace EvdeFen.Sql
{
    public interface IConvertibleObject
    {
        object ConvertTo(int dataType, int scale);
    }
}
