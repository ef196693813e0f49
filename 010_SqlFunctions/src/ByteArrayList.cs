/*
 * Holds an unsigned count beside a native pointer to an array of sbyte pointers.
 */
namespace SqlFunctions
{
    internal struct ByteArrayList
    {
        public uint Count;

        public unsafe sbyte** Items;
    }
}
