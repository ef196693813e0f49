/*
 * Returns today's date without the time of day, moved back seven days, for LAST_WEEK. The date is
 * rebuilt from year, month and day before AddDays is applied.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class LastWeek : ScalarFunctionBase
    {
        public LastWeek() : base("LAST_WEEK", 6, 0, 0)
        {
        }

        public override object Evaluate(FunctionEvaluationContext cntx, object[] args)
        {
            ValidateArgumentCount(args);
            FlexibleDateTime oy = FlexibleDateTime.Now();
            var tmpOY = new FlexibleDateTime(oy.GetYear(), oy.GetMonth(), oy.GetDay());
            tmpOY.AddDays(-7);
            return tmpOY;
        }
    }
}
