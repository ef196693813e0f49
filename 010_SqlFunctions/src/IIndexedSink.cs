/*
 * Raises a notice made of an int code and a message.
 */
namespace SqlFunctions
{
    internal interface IIndexedSink
    {
        void RaiseNotice(int code, string message);
    }
}
