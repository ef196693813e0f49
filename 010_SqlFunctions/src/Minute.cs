/*
 * Returns the minute of a date-time value, for MINUTE; null input gives null.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class Minute : ScalarFunctionBase
    {
        public Minute() : base("MINUTE", 11, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsNullValue(args[0]))
            {
                return null;
            }

            // A new FlexibleDateTime is the fallback when the argument cannot be read as a
            // date-time.
            var time = ScalarFunctionBase.Converter.GetValueAsMIRORELDateTime(args[0], new FlexibleDateTime());
            return time.GetMinute();
        }
    }
}
