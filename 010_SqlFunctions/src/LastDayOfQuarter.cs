/*
 * Returns the last day of a date's quarter, for LDQUARTER. The date falls back to the current time
 * and is first shifted by the optional second argument counted in quarters of three months.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class LastDayOfQuarter : ScalarFunctionBase
    {
        public LastDayOfQuarter() : base("LDQUARTER", 6, 1, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext cntx, object[] args)
        {
            ValidateArgumentCount(args);
            var oy = ScalarFunctionBase.Converter.GetValueAsMIRORELDateTime(args[0], FlexibleDateTime.Now());

            if (args.Length >= 2)
            {
                var quarters = ScalarFunctionBase.Converter.GetValueAsInt(args[1], 0);
                oy.AddMonths(quarters * 3);
            }

            // Moves to the quarter's last month: month 5 gives (5 - 1) % 3 = 1, so 1 is added to
            // reach June, and month 3 adds 0. The quarter shift above must run first so this lands
            // in the shifted quarter.
            oy.AddMonths(2 - (oy.GetMonth() - 1) % 3);
            var tmpOY = new FlexibleDateTime(oy.GetYear(), oy.GetMonth(), oy.GetDaysInMonth());
            return tmpOY;
        }
    }
}
