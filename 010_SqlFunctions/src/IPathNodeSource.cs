/*
 * Returns the IPathSet, whose P, Q and G values are BigNumbers.
 */
namespace SqlFunctions
{
    internal interface IPathNodeSource
    {
        IPathSet GetParameters();
    }
}
