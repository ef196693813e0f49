/*
 * Evaluates HOUR. When T is true for the first argument the result is null; otherwise that
 * argument is read into a DateTimeValue through GetValueAsMIRORELDateTime and v of it is returned.
 */
using EvdeFen.Sql;
namespace MongoDbProvider
{
    internal class HourFunction : SqlFunctionBase
    {
        public HourFunction() : base("HOUR", 11, 1, 1) { }

        public override object Evaluate(FunctionEvaluationContext context, object[] passedArgs)
        {
            u(passedArgs);

            if (T(passedArgs[0]))
            {
                return null;
            }

            DateTimeValue date = SqlFunctionBase.r.GetValueAsMIRORELDateTime(passedArgs[0], new DateTimeValue());
            return date.v();
        }
    }
}
