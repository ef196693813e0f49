/*
 * Span given by a start index and a length rather than by two ends.
 */
namespace SqlFunctions
{
    internal struct IndexRange
    {
        internal int Start;
        internal int Length;
    }
}
