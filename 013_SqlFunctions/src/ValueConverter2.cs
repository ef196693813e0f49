/*
 * Converts loosely typed values to decimal, double, float, int, long, byte, bool, FlexibleDateTime
 * or string, and each method returns its default for a null value. Strings go through a
 * ValueConverter's ConvertValue or FormatValue. FlexibleDateTime, DateTime and TimeSpan values
 * become their tick counts, and other values fall back to System.Convert. GetConverter supplies
 * the converter given to the constructor when there is one, and ValueConverter.Default otherwise.
 */
using System;
using System.Data.Common;

namespace SqlFunctions
{
    class ValueConverter2 {
        /// <summary>
        /// Optional converter set only by the second constructor; when it is null,
        /// ValueConverter.Default is used.
        /// </summary>
        private ValueConverter converter;
        public ValueConverter2() {
        }
        public ValueConverter2(ValueConverter valueConverter) {
            converter = valueConverter;
        }
        public decimal ToDecimal(object value, decimal defaultValue) {
            if (value == null)
                return defaultValue;
            // The string path unboxes ConvertValue's object result with a direct cast, which
            // succeeds only if a boxed decimal comes back.
            if (value is string)
                return (decimal)GetConverter().ConvertValue(value.ToString(), 7, 0);
            // Date and time values become their tick count, so a date's numeric form is a large
            // tick number, not a day count.
            if (value is FlexibleDateTime)
                return Convert.ToDecimal(((FlexibleDateTime)value).Ticks());
            if (value is DateTime)
                return Convert.ToDecimal(((DateTime)value).Ticks);
            if (value is TimeSpan)
                return Convert.ToDecimal(((TimeSpan)value).Ticks);
            return Convert.ToDecimal(value);
        }
        public double ToDouble(object value, double defaultValue) {
            if (value == null)
                return defaultValue;
            if (value is string)
                return (double)GetConverter().ConvertValue(value.ToString(), 8, 0);
            if (value is FlexibleDateTime)
                return ((FlexibleDateTime)value).Ticks();
            if (value is DateTime)
                return Convert.ToDouble(((DateTime)value).Ticks);
            if (value is TimeSpan)
                return Convert.ToDouble(((TimeSpan)value).Ticks);
            return Convert.ToDouble(value);
        }
        public float ToSingle(object value, float defaultValue) {
            if (value == null)
                return defaultValue;
            if (value is string)
                return (float)GetConverter().ConvertValue(value.ToString(), 15, 0);
            if (value is FlexibleDateTime)
                return ((FlexibleDateTime)value).Ticks();
            if (value is DateTime)
                return Convert.ToSingle(((DateTime)value).Ticks);
            if (value is TimeSpan)
                return Convert.ToSingle(((TimeSpan)value).Ticks);
            return Convert.ToSingle(value);
        }
        public int ToInt32(object value, int defaultValue) {
            if (value == null)
                return defaultValue;
            if (value is string)
                return (int)GetConverter().ConvertValue(value.ToString(), 11, 0);
            // In an unchecked context this cast keeps only the low 32 bits of a tick count beyond
            // int range, whereas Convert.ToInt32 on the paths below throws OverflowException.
            if (value is FlexibleDateTime)
                return (int)((FlexibleDateTime)value).Ticks();
            if (value is DateTime)
                return Convert.ToInt32(((DateTime)value).Ticks);
            if (value is TimeSpan)
                return Convert.ToInt32(((TimeSpan)value).Ticks);
            return Convert.ToInt32(value);
        }
        public long ToInt64Value(object value, long defaultValue) {
            if (value == null)
                return defaultValue;
            if (value is string)
                return (long)GetConverter().ConvertValue(value.ToString(), 12, 0);
            if (value is FlexibleDateTime)
                return ((FlexibleDateTime)value).Ticks();
            if (value is DateTime)
                return Convert.ToInt64(((DateTime)value).Ticks);
            if (value is TimeSpan)
                return Convert.ToInt64(((TimeSpan)value).Ticks);
            return Convert.ToInt64(value);
        }
        public byte ToByte(object value, byte defaultValue) {
            if (value == null)
                return defaultValue;
            if (value is string)
                return (byte)GetConverter().ConvertValue(value.ToString(), 2, 0);
            if (value is FlexibleDateTime)
                return (byte)((FlexibleDateTime)value).Ticks();
            if (value is DateTime)
                return Convert.ToByte(((DateTime)value).Ticks);
            if (value is TimeSpan)
                return Convert.ToByte(((TimeSpan)value).Ticks);
            return Convert.ToByte(value);
        }
        public bool ToBoolean(object value, bool defaultValue) {
            if (value == null)
                return defaultValue;
            if (value is string)
                return (bool)GetConverter().ConvertValue(value.ToString(), 3, 0);
            if (value is FlexibleDateTime)
            {
                long ticks = ((FlexibleDateTime)value).Ticks();
                // Any non-zero tick count gives true; only a FlexibleDateTime at tick 0 gives
                // false.
                return (ticks != 0 ? true : false);
            }
            // Convert.ToBoolean on a long tick count is true for any non-zero value, which matches
            // the FlexibleDateTime case.
            if (value is DateTime)
                return Convert.ToBoolean(((DateTime)value).Ticks);
            if (value is TimeSpan)
                return Convert.ToBoolean(((TimeSpan)value).Ticks);
            return Convert.ToBoolean(value);
        }
        public FlexibleDateTime ToDateValue(object value, FlexibleDateTime defaultValue) {
            if (value == null)
                return defaultValue;
            // Strings are formatted through ToStringValue and then parsed by
            // FlexibleDateTime.Parse; the default applies only to null, not to an unparsable
            // string.
            if (value is string)
                return FlexibleDateTime.Parse(ToStringValue(value, ""));
            if (value is FlexibleDateTime)
                return (FlexibleDateTime)value;
            // Numeric types are read as a tick count through ToInt64Value. Decimal is not in this
            // list, so a decimal reaches the unsupported-type error below.
            if (value is float || value is double || value is int || value is short || value is byte || value is long)
            {
                long ticks = ToInt64Value(value, 0);
                return new FlexibleDateTime(ticks);
            }
            if (value is TimeSpan)
                return new FlexibleDateTime(((TimeSpan)value).Ticks);
            if (value is DateTime)
                return new FlexibleDateTime((DateTime)value);
            throw ErrorMessages.CreateException("Function", ErrorMessages.FormatMessage("It doesn't support to convert the '{0}' to '{1}'.", value.GetType().ToString(), "Date"));
        }
        public string ToStringValue(object value, string defaultValue) {
            // Only null takes the default; every other value, strings included, goes through
            // FormatValue.
            return value != null ? GetConverter().FormatValue(value) : defaultValue;
        }
        /// <summary>
        /// ValueConverter.Default is read on each call; nothing is cached here.
        /// </summary>
        private ValueConverter GetConverter()
        {
            if (converter != null)
            {
                return converter;
            }
            return ValueConverter.Default;
        }
    }
}
