/*
 * Declares an empty internal class with no members.
 */
namespace SqlFunctions
{
    internal class EmptyContext
    {
    }
}
