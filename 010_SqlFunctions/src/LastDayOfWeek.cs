/*
 * Returns the date part of the last day of a date's week, for LDWEEK, then moves it seven days per
 * unit of the optional second argument. The date falls back to the current time.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class LastDayOfWeek : ScalarFunctionBase
    {
        public LastDayOfWeek() : base("LDWEEK", 6, 1, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext cntx, object[] args)
        {
            ValidateArgumentCount(args);

            var obj = ScalarFunctionBase.Converter.GetValueAsMIRORELDateTime(args[0], FlexibleDateTime.Now());
            // Adds 6 - GetDayOfWeek() days, so a day-of-week of 0 moves 6 days ahead and a
            // day-of-week of 6 stays put.
            obj.AddDays(7 - (obj.GetDayOfWeek() + 1));

            if (args.Length >= 2)
            {
                obj.AddDays(7 * ScalarFunctionBase.Converter.GetValueAsInt(args[1], 0));
            }

            var tmpOY = new FlexibleDateTime(obj.GetYear(), obj.GetMonth(), obj.GetDay());
            return tmpOY;
        }
    }
}
