/*
 * Defines STDEV, typed like AVG: code 7 is kept and any other code becomes 8.
 */
namespace SqlFunctions
{
    internal sealed class StdDevFunction
    :
    AverageFunction
    {
        public StdDevFunction()
        :
        base(AggregateFunction.StdDevName)
        {}
    }
}
