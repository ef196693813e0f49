/**
 * YEAR(timeIntExp)
 * 
 * Returns the year component of timeIntExp as an integer.
 */
namespace SqlFunctions
{
    internal class YearFunction : ArgumentCheckedFunctionBase
    {
        public YearFunction() : base("YEAR", 11, 1, 1)
        {
        }

        /// <summary>
        /// Returns null for a null argument. Otherwise it converts the argument to a
        /// FlexibleDateTime, falling back to a new FlexibleDateTime, and returns its year.
        /// </summary>
        public override object Evaluate(object[] parameters)
        {
            ValidateArgs(parameters);

            if (IsNullValue(parameters[0]))
            {
                return null;
            }

            FlexibleDateTime instance = ValueConverter.ToDateTime(parameters[0], new FlexibleDateTime());

            return instance.Year();
        }
    }
}
