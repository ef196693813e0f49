/*
 * Evaluates arrays of names and values into a string, and reports formatter info.
 */
namespace SqlFunctions
{
    internal interface IPathResolver
    {
        string EvaluateArguments(string[] names, string[] values);
        string GetFormatterInfo();
    }
}
