/*
 * Declares an internal class with no members or behavior at all.
 */
#pragma warning disable 109
namespace SqlFunctions {
    internal class EmptyHelper2 
    {
    }
}
