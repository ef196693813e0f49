/*
 * Notified with an integer state.
 */
namespace SqlFunctions
{
    internal interface IIndexSink
    {
        void OnStateChanged(int state);
    }
}
