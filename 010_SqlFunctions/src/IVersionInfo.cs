/*
 * Evaluates a script with arguments, reports a length, and returns its ServerSideFunction
 * definition.
 */
namespace SqlFunctions
{
    internal interface IVersionInfo
    {
        string EvaluateScript(string script, string arguments);
        int GetLength();
        ServerSideFunction GetDefinition();
    }
}
