/*
 * Implements TIMEFROMPARTS, building a time string from hour, minute, second, fraction and
 * precision arguments. Each argument is converted in its own try block, so a failure names the
 * part. Hour, minute, second and precision are then range-checked before the text is put together.
 * The result is a string of the form hour:minute:second with an optional dot and fraction, not a
 * date value.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class TimeFromPartsFunction : ArgumentCheckedFunctionBase
    {
        public TimeFromPartsFunction()
            : base("TIMEFROMPARTS", 16, 5, 5)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            int hour;
            try
            {
                hour = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[0], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Hour is not a valid value."));
            }
            int minute;
            try
            {
                minute = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[1], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Minutes is not a valid value."));
            }
            int second;
            try
            {
                second = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[2], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Seconds is not a valid value."));
            }
            int fraction;
            try
            {
                // The fraction is read as an int and used below only through its decimal digits,
                // not as a scaled part of a second.
                fraction = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[3], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Fraction is not valid."));
            }
            int precision;
            try
            {
                precision = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[4], 0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Precision parameter is not valid."));
            }
            // Hour must be 0 to 23, minute and second 0 to 59, and precision 0 to 7; the fraction
            // value itself is not range-checked.
            if (!(hour >= 0 && hour <= 23))
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Value of hour does not fall into the valid range."));
            }
            if (!(minute >= 0 && minute <= 59))
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Value of minute does not fall into the valid range."));
            }
            if (!(second >= 0 && second <= 59))
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Value of seconds does not fall into the valid range."));
            }
            if (!(precision >= 0 && precision <= 7))
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Value of precision does not fall into the valid range."));
            }
            // Parts are written without zero padding, so 9, 5 and 3 give "9:5:3".
            string result = hour + ":" + minute + ":" + second;
            string fractionText = "" + fraction;
            // The fraction digits are padded on the left or cut to the precision; fraction 5 with
            // precision 3 gives ".005", 12345 with precision 2 gives ".12".
            if (precision > fractionText.Length)
            {
                // Only leading zeros are added, so fraction 50 at precision 4 becomes "0050".
                int padding = precision - fractionText.Length;
                while (padding > 0)
                {
                    fractionText = "0" + fractionText;
                    padding--;
                }
            }
            else
            {
                // Precision 0 drops the fraction entirely, so no dot is appended below.
                if (precision <= 0)
                {
                    fractionText = "";
                }
                else
                {
                    // Cutting keeps the leading digits and drops the rest without rounding: 129 at
                    // precision 2 gives "12".
                    fractionText = fractionText.Substring(0, precision);
                }
            }
            // fractionText is empty only when precision is 0, the one case that leaves the result
            // without a dot.
            if (fractionText.Length > 0)
            {
                result = result + "." + fractionText;
            }
            return result;
        }
    }
}
