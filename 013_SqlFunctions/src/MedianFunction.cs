/*
 * Defines MEDIAN, typed like AVG: code 7 is kept and any other code becomes 8.
 */
namespace SqlFunctions
{
    internal sealed class MedianFunction
    :
    AverageFunction
    {
        public MedianFunction()
        :
        base(AggregateFunction.MedianName)
        {}
    }
}
