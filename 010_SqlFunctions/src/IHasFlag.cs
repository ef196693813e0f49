/*
 * Single boolean query that reports whether a flag is set.
 */
namespace SqlFunctions
{
	internal interface IHasFlag
	{
        bool HasFlag();
	}
}
