/*
 * Named evaluator that turns a value node and arguments into a string.
 */
namespace SqlFunctions
{
    internal interface IStringEvaluator
    {
        string Evaluate(IValueNode item, string[] arguments);
        string GetName();
    }
}
