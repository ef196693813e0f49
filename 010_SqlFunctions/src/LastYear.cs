/*
 * Returns today's date without the time of day, moved back one year, for LAST_YEAR. The date is
 * rebuilt from year, month and day before AddYears is applied.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class LastYear : ScalarFunctionBase
    {
        public LastYear() : base("LAST_YEAR", 6, 0, 0)
        {
        }

        public override object Evaluate(FunctionEvaluationContext cntx, object[] args)
        {
            ValidateArgumentCount(args);
            var oy = FlexibleDateTime.Now();
            var tmpOY = new FlexibleDateTime(oy.GetYear(), oy.GetMonth(), oy.GetDay());
            tmpOY.AddYears(-1);
            return tmpOY;
        }
    }
}
