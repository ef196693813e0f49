/*
 * Supplies original, current and default values of a row item as objects.
 */
namespace SqlFunctions
{
    internal interface IRowValueProvider
    {
        object GetOriginal();

        object GetCurrent();

        object GetDefault();
    }
}
