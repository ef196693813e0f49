/*
 * Defines the COUNT_BIG aggregate, passing type code 12 to its base.
 */
namespace SqlFunctions
{
    internal sealed class CountBigFunction
    :
    AggregateFunction
    {
        public CountBigFunction()
        :
        base(AggregateFunction.CountBigName, 12)
        {}
    }
}
