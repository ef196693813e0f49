/*
 * Reports a total byte count as a long.
 */
namespace SqlFunctions
{
    internal interface ISizeProvider
    {
        long GetTotalBytes();
    }
}
