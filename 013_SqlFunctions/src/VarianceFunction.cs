/*
 * Defines VAR, typed like AVG: code 7 is kept and any other code becomes 8.
 */
namespace SqlFunctions
{
    internal sealed class VarianceFunction
    :
    AverageFunction
    {
        public VarianceFunction()
        :
        base(AggregateFunction.VarName)
        {}
    }
}
