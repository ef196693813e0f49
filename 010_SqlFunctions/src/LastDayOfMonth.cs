/*
 * Returns the last day of the month containing a date, for LDMONTH. The date falls back to the
 * current time, is shifted first by the optional second argument's month count, and the result is
 * rebuilt from year, month and GetDaysInMonth.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class LastDayOfMonth : ScalarFunctionBase
    {
        public LastDayOfMonth() : base("LDMONTH", 6, 1, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext cntx, object[] args)
        {
            ValidateArgumentCount(args);
            var oy = ScalarFunctionBase.Converter.GetValueAsMIRORELDateTime(args[0], FlexibleDateTime.Now());

            if (args.Length >= 2)
            {
                var months = ScalarFunctionBase.Converter.GetValueAsInt(args[1], 0);
                oy.AddMonths(months);
            }

            var tmpOY = new FlexibleDateTime(oy.GetYear(), oy.GetMonth(), oy.GetDaysInMonth());
            return tmpOY;
        }
    }
}
