/*
 * Returns GetMonth of the argument read as a date-time, for MONTH; null input gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class Month : ScalarFunctionBase
    {
        public Month() : base("MONTH", 11, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]))
            {
                return null;
            }

            // A new FlexibleDateTime is the fallback for input that cannot be read as a date-time.
            FlexibleDateTime oy = ScalarFunctionBase.Converter.GetValueAsMIRORELDateTime(args[0], new FlexibleDateTime());
            return oy.GetMonth();
        }
    }
}
