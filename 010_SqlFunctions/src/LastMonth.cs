/*
 * Returns today's date without the time of day, moved back one month, for LAST_MONTH. The date is
 * rebuilt from year, month and day before AddMonths is applied.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class LastMonth : ScalarFunctionBase
    {
        public LastMonth() : base("LAST_MONTH", 6, 0, 0)
        {
        }

        public override object Evaluate(FunctionEvaluationContext cntx, object[] args)
        {
            ValidateArgumentCount(args);
            FlexibleDateTime oy = FlexibleDateTime.Now();
            var tmpOY = new FlexibleDateTime(oy.GetYear(), oy.GetMonth(), oy.GetDay());
            tmpOY.AddMonths(-1);
            return tmpOY;
        }
    }
}
