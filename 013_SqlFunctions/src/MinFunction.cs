/*
 * Defines MIN, whose output type and size are copied from the column.
 */
namespace SqlFunctions
{
    internal sealed class MinFunction
    :
    AggregateFunction
    {
        public MinFunction()
        :
        base(AggregateFunction.MinName)
        {}
    }
}
