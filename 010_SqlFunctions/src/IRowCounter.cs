/*
 * Reports a single integer count.
 */
namespace SqlFunctions
{
    internal interface IRowCounter
    {
        int GetCount();
    }
}
