/*
 * Pairs a signed count with a SizedSegment embedded by value.
 */
namespace SqlFunctions
{
    internal struct SizedSegmentRef
    {
        public int Count;

        public SizedSegment Segment;
    }
}
