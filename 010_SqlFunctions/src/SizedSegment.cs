/*
 * Pairs an unsigned length with a ByteArrayList embedded by value.
 */
using nsoftware.Sys.Internal.Public;

namespace SqlFunctions
{
    internal struct SizedSegment
    {
        public uint Length;

        public ByteArrayList Data;
    }
}
