/*
 * Raises a status made of an int code and a message.
 */
namespace SqlFunctions
{
    internal interface IIndexWriter
    {
        void RaiseStatus(int code, string message);
    }
}
