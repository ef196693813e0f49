/*
 * Maps columns and checks error status against a script context.
 */
namespace SqlFunctions
{
    internal interface IScriptRunner
    {
        void MapColumns(IScriptContext context);
        void CheckErrorStatus(IScriptContext context);
    }
}
