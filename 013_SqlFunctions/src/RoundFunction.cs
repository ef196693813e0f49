/*
 * Implements ROUND with an optional digit count and an optional truncate flag. The number's string
 * form gives its count of digits after the dot, a first rounding uses that count, and then the
 * value is either rounded or truncated to the requested digit count. Both helpers work on the
 * absolute value and restore the sign afterwards, so halves move away from zero and truncation
 * moves toward zero.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class RoundFunction : ArgumentCheckedFunctionBase
    {
        public RoundFunction()
            : base("ROUND", 8, 1, 3)
        {
        }
        public override object Evaluate(object[] args)
        {
            ValidateArgs(args);
            if (IsNullValue(args[0]))
                return null;
            string text = ArgumentCheckedFunctionBase.SharedMarker.ToStringValue(args[0], null);
            // The number of digits after the dot in the string form sets a first rounding pass
            // that cleans up binary noise before the requested rounding. Exponent forms skip that pass.
            int expIndex = text.IndexOfAny(new[] { 'E', 'e' });
            int dotIndex = text.IndexOf('.');
            int sourcePrecision = 0;
            // For example, "2.675" gives sourcePrecision 3.
            if (dotIndex > -1) sourcePrecision = (text.Substring(dotIndex + 1)).Length;
            double value = ArgumentCheckedFunctionBase.SharedMarker.ToDouble(args[0], 0.0);
            int targetLength = 0;
            if (args.Length > 1)
                targetLength = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[1], 0);
            bool truncateResult = false;
            if (args.Length > 2)
            {
                int truncate = ArgumentCheckedFunctionBase.SharedMarker.ToInt32(args[2], 0);
                // Any non-zero third argument selects truncation instead of rounding.
                if (truncate != 0) truncateResult = true;
            }
            double result = expIndex > -1 ? value : RoundUsingAwayFromZero(sourcePrecision, value);
            if (truncateResult)
                result = TruncateUsingAwayFromZero(targetLength, result);
            else
                result = RoundUsingAwayFromZero(targetLength, result);
            return result;
        }
        /// <summary>
        /// Positive digits scale up before rounding and back down after; negative digits scale down
        /// and then back up. With -2, 1250 becomes 12.5, rounds to 13, and returns 1300.
        /// </summary>
        private double RoundUsingAwayFromZero(int digits, double value)
        {
            if (digits == 0)
            {
                return RoundUsingAwayFromZero(value);
            }
            else if (digits > 0)
            {
                double factor = Math.Pow(10, digits);
                return RoundUsingAwayFromZero(value * factor) / factor;
            }
            else
            {
                double factor = Math.Pow(10, Math.Abs(digits));
                return RoundUsingAwayFromZero(value / factor) * factor;
            }
        }
        private double RoundUsingAwayFromZero(double value)
        {
            var sign = value < 0 ? -1 : 1;
            value = Math.Abs(value);
            // Adding 0.5 to the absolute value before Floor rounds halves away from zero: -2.5
            // gives 3, then -3.
            double rounded = sign * Math.Floor(value + 0.5);
            return rounded;
        }
        /// <summary>
        /// This uses the same scaling as rounding but with Floor on the absolute value, so 1.789 at
        /// 2 digits gives 1.78 and -1.789 gives -1.78.
        /// </summary>
        private double TruncateUsingAwayFromZero(int digits, double value)
        {
            var sign = value < 0 ? -1 : 1;
            value = Math.Abs(value);
            if (digits == 0)
            {
                return sign * Math.Floor(value);
            }
            else if (digits > 0)
            {
                double factor = Math.Pow(10, digits);
                return sign * Math.Floor(value * factor) / factor;
            }
            else
            {
                double factor = Math.Pow(10, Math.Abs(digits));
                return sign * Math.Floor(value / factor) * factor;
            }
        }
    }
}
