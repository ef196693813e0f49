/*
 * Implements TRUNC on decimal values, cutting toward zero at an optional digit count that defaults
 * to 0. The first argument becomes a decimal when it is a decimal, string, double, float, long,
 * int or short; any other type raises a function error. Positive digits cut the fractional part,
 * and negative digits zero out low-order integer digits.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class TruncFunction : ArgumentCheckedFunctionBase
    {
        public TruncFunction() : base("TRUNC", 7, 1, 2) { }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return null;
            int digits = 0;
            if (args.Length > 1)
            {
                digits = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[1], 0);
            }
            decimal value;
            if (args[0] is decimal)
            {
                value = (decimal)args[0];
            }
            else if (args[0] is string)
            {
                // An unparsable string leaves value at 0 through TryParse, and the zero check
                // below then returns 0.
                decimal.TryParse((string)args[0], out value);
            }
            else if (args[0] is double)
            {
                value = new decimal((double)args[0]);
            }
            else if (args[0] is float)
            {
                value = new decimal((float)args[0]);
            }
            else if (args[0] is long)
            {
                value = new decimal((long)args[0]);
            }
            else if (args[0] is int)
            {
                value = new decimal((int)args[0]);
            }
            else if (args[0] is short)
            {
                value = new decimal((short)args[0]);
            }
            else
            {
                throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("Invalid date-part string."));
            }
            decimal integerPart;
            decimal fraction;
            int factor;

            if (value == new decimal(0))
            {
                return value;
            }
            if (digits == 0)
            {
                return decimal.Truncate(value);
            }
            integerPart = decimal.Truncate(value);
            fraction = value - integerPart;
            if (digits > 0)
            {
                // For 3.14159 with 2 digits the factor is 100, the fraction 0.14159 becomes 0.14,
                // and the result is 3.14.
                factor = (int)Math.Pow(10, digits);
                fraction = (decimal.Truncate(fraction * factor) / factor);
            }
            else if (digits < 0)
            {
                fraction = new decimal(0);
                // For 1234.5 with -2 the fraction is dropped, and 1234 / 100 = 12.34 truncates to
                // 12, giving 1200.
                factor = (int)Math.Pow(10, -digits);
                integerPart = decimal.Truncate(integerPart / factor) * factor;
            }

            return (integerPart + fraction);
        }
    }
}
