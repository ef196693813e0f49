/*
 * Returns the English name of a date's month, for MONTHNAME, using GetMonth as a one-based index
 * into a fixed table.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class MonthName : ScalarFunctionBase
    {
        /// <summary>
        /// Indexes 0 to 11 map to January through December, so GetMonth must return 1 to 12.
        /// </summary>
        private static string[] MonthNames = new string[] {"January", "February", "March", "April", "May", "June", "July", "August",
            "September","October","November","December"};
        public MonthName() : base("MONTHNAME", 16, 1, 1)
        {
        }

        public override object Evaluate(FunctionEvaluationContext context, object[] args)
        {
            // Null, or a value whose string form is empty, gives null before any date conversion.
            if (IsNullValue(args[0]) || ScalarFunctionBase.Converter.GetValueAsString(args[0], null).Length == 0)
            {
                return null;
            }

            FlexibleDateTime oy;
            // A FlexibleDateTime is used directly; anything else is converted with null as the
            // fallback, and a failed conversion returns null.
            if (args[0] is FlexibleDateTime)
            {
                oy = (FlexibleDateTime)args[0];
            } else
            {
                oy = ScalarFunctionBase.Converter.GetValueAsMIRORELDateTime(args[0], null);
                if (oy == null)
                {
                    return null;
                }
            }

            return MonthNames[oy.GetMonth() - 1];
        }
    }
}
