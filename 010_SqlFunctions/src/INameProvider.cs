/*
 * Returns the property table as a string array.
 */
namespace SqlFunctions
{
    internal interface INameProvider
    {
        string[] GetPropertyTable();
    }
}
