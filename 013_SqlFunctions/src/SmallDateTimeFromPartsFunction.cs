/*
 * Implements SMALLDATETIMEFROMPARTS from five arguments: year, month, day, hour and minute. The
 * parts are converted to ints in that order, and there is no null-argument check before
 * conversion. The converted parts are then passed straight to the FlexibleDateTime constructor,
 * with no range checks made here.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class SmallDateTimeFromPartsFunction : ArgumentCheckedFunctionBase
    {
        public SmallDateTimeFromPartsFunction()
            : base("SMALLDATETIMEFROMPARTS", 6, 5, 5)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            int year;
            try
            {
                year = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[0], 0);
            }
            catch (Exception)
            {
                // Each part has its own try block, so the error names the part that failed to
                // convert; the original exception is not passed on.
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Year is not a valid value."));
            }
            int month;
            try
            {
                month = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[1], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Month is not a valid value."));
            }
            int day;
            try
            {
                day = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[2], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Day is not a valid value."));
            }
            int hour;
            try
            {
                hour = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[3], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Hour is not a valid value."));
            }
            int minute;
            try
            {
                minute = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[4], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Minutes is not a valid value."));
            }
            // Seconds are fixed at 0, so the result has minute precision; values such as month 13
            // are passed on unchanged.
            return new FlexibleDateTime(year, month, day, hour, minute, 0);
        }
    }
}
