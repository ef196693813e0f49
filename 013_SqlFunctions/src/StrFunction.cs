/*
 * Implements STR, formatting a number as text within a total length (default 10) and an optional
 * number of decimals capped at 16. A minus sign takes one place from the length. An integer part
 * too wide for the remaining length returns a row of '*'. The fraction is rounded to the digits
 * that fit and carries into the integer part when it reaches 1.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class StrFunction : ArgumentCheckedFunctionBase
    {
        public StrFunction()
            : base("STR", 0x10, 1, 3)
        {
        }
        public override object Evaluate(object[] args)
        {
            double value = 0.0;
            ValidateArgs(args);
            try
            {
                value = ArgumentCheckedFunctionBase.SharedMarker.ToDouble(args[0], 0.0);
            }
            catch (Exception)
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must provide a number to convert."));
            }
            int length = 10;
            if (args.Length > 1)
            {
                length = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[1], 0);
                if (length < 0)
                {
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must specify a positive number for the length."));
                }
            }
            // A length of exactly 0 returns null rather than an empty string.
            if (length == 0)
                return null;
            int decimals = -1;
            if (args.Length > 2)
            {
                decimals = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[2], 0);
                if (decimals < 0)
                    throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("You must provide a positive number for the decimal parameter."));
                if (decimals > 16)
                    decimals = 16;
            }
            string sign = "";
            if (value < 0)
            {
                sign = "-";
                value = Math.Abs(value);
                --length;
            }
            long integerPart = ToLong(Math.Floor(value));
            string result = "";
            // For 12345 with length 4 this returns "****". For a negative value the stars fill the
            // already reduced length and no sign is written.
            if (ToText(integerPart).Length > length)
            {
                while (length-- > 0)
                {
                    result += "*";
                }
                return result;
            }
            else
            {
                result = ToText(integerPart);
                length -= result.Length;
                // When decimals is 0 or less, including the default -1, or when at most one place
                // remains, only the integer part is returned, because a dot and a digit need two
                // places.
                if (decimals <= 0)
                {
                    return sign + result;
                }
                else if (length <= 1)
                {
                    return sign + result;
                }
                else
                {
                    length--;
                    result += ".";
                    double fraction = value % 1;
                    int digits = Math.Min(length, decimals);
                    fraction = RoundFraction(digits, fraction);
                    // Rounding can reach 1, as 0.996 at 2 digits does; the integer part is then
                    // increased by one and the fraction restarts at 0.
                    if (fraction >= 1)
                    {
                        fraction -= 1;
                        result = ToText(integerPart + 1) + ".";
                    }
                    // Adding 1 before scaling keeps leading zeros: fraction 0.05 at 2 digits gives
                    // 105, and dropping its first character leaves "05".
                    return sign + result + ToText(ToLong(Math.Round((fraction + 1) * Math.Pow(10, digits)))).Substring(1);
                }
            }
        }
        private static long ToLong(double value)
        {
            long result = (long)value;
            return result;
        }
        private static string ToText(long value)
        {
            string result = "" + value;
            return result;
        }
        private static double RoundFraction(int decimals, double fraction)
        {
            double result = Math.Round(fraction, decimals);
            return result;
        }
    }
}
