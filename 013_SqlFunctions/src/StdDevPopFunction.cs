/*
 * Defines STDEVP, typed like AVG: code 7 is kept and any other code becomes 8.
 */
namespace SqlFunctions
{
    internal sealed class StdDevPopFunction
    :
    AverageFunction
    {
        public StdDevPopFunction()
        :
        base(AggregateFunction.StdDevPopName)
        {}
    }
}
