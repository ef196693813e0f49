/*
 * Builds a date from a year and a day of the year, for MAKEDATE, and returns null for null,
 * non-numeric or out-of-range input.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class MakeDate : ScalarFunctionBase
    {
        public MakeDate() : base("MAKEDATE", 5, 2, 2)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);
            if (IsNullValue(args[0]) || IsNullValue(args[1]))
            {
                return null;
            }

            var year = StringUtil.ToInt(args[0] + "", -1);
            var day = StringUtil.ToInt(args[1] + "", -1);

            if (day < 1 || year < 0 || year > 9999)
            {
                return null;
            }

            // Two-digit years are widened: 5 becomes 2005 and 85 becomes 1985. After the first
            // step such a year is at least 2000, so the second check no longer matches it, and
            // years of 100 or more stay as given.
            if (year < 70)
            {
                year += 2000;
            }

            if (year >= 70 && year <= 99)
            {
                year += 1900;
            }

            var oyMax = new FlexibleDateTime(9999, 12, 31);
            var oy = new FlexibleDateTime(year, 1, 1);

            // Returns null when day - 1 exceeds the value oyMax.DifferenceIn(oy, 0) reports.
            // Otherwise day 32 of 2021 gives February 1.
            if (day - 1 > oyMax.DifferenceIn(oy, 0))
            {
                return null;
            }

            oy.AddDays(day - 1);
            return oy;
        }

    }
}
