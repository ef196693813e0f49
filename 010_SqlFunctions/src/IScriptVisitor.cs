/*
 * Processes the response held in a script context.
 */
namespace SqlFunctions
{
    internal interface IScriptVisitor
    {
        void ProcessResponse(IScriptContext context);
    }
}
