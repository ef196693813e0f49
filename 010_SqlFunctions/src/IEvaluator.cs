/*
 * Prepare takes a script context; Process takes a list of value-node rows.
 */
namespace SqlFunctions
{
    internal interface IEvaluator
    {
        void Prepare(IScriptContext context);
        void Process(RecordList<IValueNode> rows);
    }
}
