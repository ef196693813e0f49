/*
 * Request view exposing path, parts, writer, tokens, root, a secure flag, and named values through
 * HasValue and GetValue.
 */
namespace SqlFunctions
{
    internal interface IPathInfo
    {
        string GetPath();
        IPathParts GetParts();
        IStreamWriter GetWriter();
        IPathTokens GetTokens();
        string GetRoot();
        bool IsSecure();
        bool HasValue(string name);
        string GetValue(string name);
    }
}
