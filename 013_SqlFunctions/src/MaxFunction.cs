/*
 * Defines MAX, whose output type and size are copied from the column.
 */
namespace SqlFunctions
{
    internal sealed class MaxFunction
    :
    AggregateFunction
    {
        public MaxFunction()
        :
        base(AggregateFunction.MaxName)
        {}
    }
}
