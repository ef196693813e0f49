/*
 * Runs against a request context and exposes its ScriptElement run info.
 */
namespace SqlFunctions
{
    internal interface IValueHolder
    {
        ScriptElement GetRunInfo();
        void Run(RequestContext context);
    }
}
