/*
 * Defines the COUNT aggregate, passing type code 11 to its base.
 */
namespace SqlFunctions
{
    internal sealed class CountFunction
    :
    AggregateFunction
    {
        public CountFunction()
        :
        base(AggregateFunction.CountName, 11)
        {}
    }
}
