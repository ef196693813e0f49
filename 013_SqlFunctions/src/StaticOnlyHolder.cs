/*
 * Holds no members; its private constructor blocks creating instances from outside.
 */
namespace SqlFunctions
{
    internal class StaticOnlyHolder
    {
        private StaticOnlyHolder() { }
    }
}
