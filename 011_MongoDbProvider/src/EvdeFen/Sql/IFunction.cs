/*
 * Describes a callable SQL function: its name, return type code and bounds on the number of
 * arguments, whether it is an aggregate or runs server-side, and how it prepares arguments and
 * evaluates.
 */
namespace EvdeFen.Sql
{
    public interface IFunction
    {
        object Evaluate(FunctionEvaluationContext ctx, object[] parameters);

        IFunctionArg Prepare(IFunctionArg[] args);

        string GetName();

        int GetReturnDataType();

        int GetMaxArgs();

        int GetMinArgs();

        bool IsServerSideFunction();

        bool IsAggregateFunction();

    }
}
