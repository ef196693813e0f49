/*
 * Named property access in which SetPropertyValue returns a string; property names and the
 * connection key name can also be read.
 */
namespace SqlFunctions
{
    internal interface IPathMapper
    {
        string GetPropertyValue(string name);
        string SetPropertyValue(string name, string value);
        string[] GetPropertyNames();
        string GetConnectionKeyName();
    }
}
