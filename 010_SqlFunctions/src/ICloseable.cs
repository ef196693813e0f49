/*
 * Closes something, taking a string that gives the reason.
 */
using SqlFunctions;

namespace SqlFunctions
{
    internal interface ICloseable
    {
        void Close(string reason);
    }
}
