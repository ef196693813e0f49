/*
 * Defines VARP, typed like AVG: code 7 is kept and any other code becomes 8.
 */
namespace SqlFunctions
{
    internal sealed class VariancePopFunction
    :
    AverageFunction
    {
        public VariancePopFunction()
        :
        base(AggregateFunction.VarPopName)
        {}
    }
}
