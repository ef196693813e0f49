/*
 * Returns the calendar quarter of a date, 1 to 4, for QUARTER; null input gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class Quarter : ScalarFunctionBase
    {
        public Quarter() : base("QUARTER", 11, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]))
            {
                return null;
            }

            var time = ScalarFunctionBase.Converter.GetValueAsMIRORELDateTime(args[0], new FlexibleDateTime());
            var month = time.GetMonth();
            // A month of 0 or less is rejected here, and a month above 12 by the final throw; both
            // raise a Function error.
            if (month <= 0)
            {
                throw ErrorMessages.CreateError("Function",
                    ErrorMessages.FormatMessage("Month is not a valid value."));
            }

            // Months 1-3 map to 1, 4-6 to 2, 7-9 to 3 and 10-12 to 4, so month 8 gives 3.
            if (month <= 3)
            {
                return 1;
            }

            if (month <= 6)
            {
                return 2;
            }

            if (month <= 9)
            {
                return 3;
            }

            if (month <= 12)
            {
                return 4;
            }

            throw ErrorMessages.CreateError("Function",
                ErrorMessages.FormatMessage("Month is not a valid value."));
        }
    }
}
