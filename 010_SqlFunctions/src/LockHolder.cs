/*
 * Holds one shared static lock object, syncRoot, and no other members.
 */
namespace SqlFunctions {
    internal class LockHolder
    {
        private static object syncRoot = new object();
    }
}
