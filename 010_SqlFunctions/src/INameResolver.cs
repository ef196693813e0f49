/*
 * Authenticate takes a script context and returns a string.
 */
namespace SqlFunctions
{
    internal interface INameResolver
    {
        string Authenticate(IScriptContext context);
    }
}
