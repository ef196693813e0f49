/*
 * Implements TO_DAYS for dates on or after the date held in GregorianStart. The argument is
 * converted to a FlexibleDateTime, and a null result raises an error. Otherwise the Difference
 * from GregorianStart, cast to int, is added to DayOffset. Earlier dates raise an error that names
 * the date.
 */
using System.Data.Common;

namespace SqlFunctions
{
    class ToDaysFunction : ArgumentCheckedFunctionBase
    {
        private static FlexibleDateTime GregorianStart = new FlexibleDateTime(1582, 10, 15, 0, 0, 0);
        private static int DayOffset = 578101;
        public ToDaysFunction()
            : base("TO_DAYS", 11, 1, 1)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            FlexibleDateTime date = ArgumentCheckedFunctionBase.SharedMarker.ToDateValue(args[0], null);
            if (date == null)
                throw ErrorMessages.CreateException("Function", "The parameters can't be null.");
            if (date.Ticks() >= GregorianStart.Ticks())
            {
                return ((int)date.Difference(GregorianStart, 0) + DayOffset);
            }
            throw ErrorMessages.CreateException("Function", "The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.", date.ToString());
        }
    }
}
