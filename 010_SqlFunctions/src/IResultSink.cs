/*
 * Begins with a script context, then receives lists of value-node rows.
 */
namespace SqlFunctions
{
    internal interface IResultSink
    {
        void Begin(IScriptContext context);
        void Write(RecordList<IValueNode> rows);
    }
}
