/*
 * Reads a single integer value.
 */
namespace SqlFunctions
{
    internal interface IPathNodeCount
    {
        int ReadValue();
    }
}
