/*
 * Named string tokens that can be listed, read and set.
 */
namespace SqlFunctions
{
    internal interface IPathTokens
    {
        string[] GetNames();
        string GetValue(string name);
        void SetValue(string name, string value);
    }
}
