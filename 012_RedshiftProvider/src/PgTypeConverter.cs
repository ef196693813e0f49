/*
 * Turns column values read as strings into typed values, choosing the converter by the requested
 * data type code. Every numeric target and the interval target are computed from interval text,
 * such as "1 year 2 mons 3 days 04:05:06", reduced to a count of seconds. A static table, indexed
 * by code plus ConverterOffset, holds shared converter instances, and ConvertTo looks up one and
 * applies it. ParseIntervalSeconds splits the text into year, month, day and time groups, applies
 * each group's sign, and ParseIntervalPart scales each group by UnitSeconds. The column predicates
 * check both the data type code and the "native type" extra info.
 */
using System;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace RedshiftProvider
{
    internal class PgTypeConverter : pt
    {
        /// <summary>
        /// With an offset of 100, table indexes 0 to 2199 stand for codes -100 to 2099; ConvertTo
        /// also requires an index above 0, so -100 is never looked up.
        /// </summary>
        public static int ConverterTableSize = 2200;
        public static int ConverterOffset = 100;
        /// <summary>
        /// Four optional groups in fixed order: years, months ("mon" or "mons"), days, and a signed
        /// hh:mm:ss; the match is anchored at the start of the text.
        /// </summary>
        private static Regex IntervalPattern = new Regex("^([-,+]?\\d+\\s*year[s]?)?\\s*([-,+]?\\d+\\s*mon[s]?)?\\s*([-,+]?\\d+\\s*day[s]?)?\\s*([+,-]?\\d{2}:\\d{2}:\\d{2})?\\b");
        /// <summary>
        /// Group 1 holds the leading number and group 2 the unit word, which is matched but not
        /// used.
        /// </summary>
        private static Regex UnitPattern = new Regex("^(\\d+)(\\s*\\D+)\\b");
        private static Regex TimePattern = new Regex("^(\\d{2}):(\\d{2}):(\\d{2})\\b");
        /// <summary>
        /// Seconds per unit, in regex group order: 31104000 is 360 × 86400 and 2592000 is 30 ×
        /// 86400, so a year counts as 360 days and a month as 30; then day, hour, minute and
        /// second.
        /// </summary>
        private static int[] UnitSeconds = new int[] { 31104000, 2592000, 86400, 0xe10, 60, 1 };
        private static ValueConverter[] Converters = new ValueConverter[ConverterTableSize];

        /// <summary>
        /// Codes -99, 13 and 17 map to the TimeSpan converter, 16 to pass-through text, 12, 11, 10
        /// and 2 to long, int, short and byte forms of the interval seconds, and 6 to a converter
        /// that ignores its input. Any other code has no entry.
        /// </summary>
        static PgTypeConverter()
        {
            Converters[-99 + ConverterOffset] = ValueConverter.Interval;
            Converters[13 + ConverterOffset] = ValueConverter.Interval;
            Converters[16 + ConverterOffset] = ValueConverter.Text;
            Converters[12 + ConverterOffset] = ValueConverter.Integer;
            Converters[11 + ConverterOffset] = ValueConverter.Int32;
            Converters[10 + ConverterOffset] = ValueConverter.Int16;
            Converters[2 + ConverterOffset] = ValueConverter.Byte;
            Converters[17 + ConverterOffset] = ValueConverter.Interval;
            Converters[6 + ConverterOffset] = ValueConverter.DateTime;
        }

        public static bool IsIntervalColumn(ColumnInfo b)
        {
            // Both the code -99 and the native type "interval" are required; either one alone is
            // not enough.
            bool result = b.GetDataType() == -99 && PgTypeConverter.HasNativeType(b, "interval");
            return result;
        }

        public static bool IsNumericColumn(ColumnInfo b)
        {
            bool result = b.GetDataType() == 7 && PgTypeConverter.HasNativeType(b, "numeric");
            return result;
        }

        public static bool IsByteaColumn(ColumnInfo b)
        {
            bool result = b.GetDataType() == 1 && PgTypeConverter.HasNativeType(b, "bytea");
            return result;
        }

        public static bool IsMoneyColumn(ColumnInfo b)
        {
            bool result = b.GetDataType() == 7 && PgTypeConverter.HasNativeType(b, "money");
            return result;
        }

        private static bool HasNativeType(ColumnInfo b, string e)
        {
            // The match is exact and case-sensitive, and a column with no "native type" info never
            // matches.
            string text = b.GetExtraInfo("native type");
            bool result = text != null && text.Equals(e);
            return result;
        }

        private static long ParseIntervalSeconds(string b)
        {
            Match match = PgTypeConverter.IntervalPattern.Match(b);
            // Unparsable text counts as zero seconds, and groups that did not match add nothing.
            if (!match.Success)
            {
                return 0L;
            }
            long total = 0L;
            GroupCollection groups = match.Groups;
            // The group index (1 to 4) is passed on so that ParseIntervalPart knows which unit
            // applies.
            for (int index = 1; index < groups.Count; index++)
            {
                Group group = groups[index];
                if (group == null || !group.Success)
                {
                    continue;
                }
                string text = group.Value;
                // A leading "-" makes the group negative; for example, "1 day -01:00:00" gives
                // 86400 − 3600 = 82800.
                int sign = 1;
                if (text.StartsWith("+"))
                {
                    text = StringUtil3.N(text, 1);
                }
                else if (text.StartsWith("-"))
                {
                    text = StringUtil3.N(text, 1);
                    sign = -1;
                }
                total += sign * PgTypeConverter.ParseIntervalPart(index, text);
            }
            return total;
        }

        private static int ParseIntervalPart(int b, string e)
        {
            // Groups 1–3 read a leading number with UnitPattern, while group 4 is read as hh:mm:ss
            // with TimePattern.
            Match match = (b < 4) ? PgTypeConverter.UnitPattern.Match(e) : PgTypeConverter.TimePattern.Match(e);
            if (!match.Success)
            {
                return 0;
            }
            // unit indexes UnitSeconds; for the time group, index 3 starts at hours and steps
            // through minutes and seconds.
            int unit = b - 1;
            if (b < 4)
            {
                string value = match.Groups[1].Value;
                // For example, "2 mons" gives 2 × 2592000 = 5184000.
                return int.Parse(value) * PgTypeConverter.UnitSeconds[unit];
            }
            int seconds = 0;
            // For example, "04:05:06" gives 4 × 3600 + 5 × 60 + 6 = 14706.
            for (int part = 1; part < match.Groups.Count; part++)
            {
                string value = match.Groups[part].Value;
                seconds += int.Parse(value) * PgTypeConverter.UnitSeconds[unit];
                unit++;
            }
            return seconds;
        }

        public override string GetDataTypeName(ColumnInfo columnInfo)
        {
            // Only code -99 reports a name: the native type, or "" when that info is missing.
            // Other codes return null.
            bool isOther = columnInfo.GetDataType() == -99;
            string result;
            if (isOther)
            {
                string extraInfo = columnInfo.GetExtraInfo("native type");
                result = ((extraInfo != null) ? extraInfo : "");
            }
            else
            {
                result = null;
            }
            return result;
        }

        public override bool CanConvertTo(ColumnInfo columnInfo, int dataType)
        {
            // The requested dataType is ignored; the answer depends only on whether the column is
            // an interval column.
            bool result = PgTypeConverter.IsIntervalColumn(columnInfo);
            return result;
        }

        public override object ConvertTo(object value, ColumnInfo columnInfo, int dataType)
        {
            bool isNull = value == null;
            object result;
            if (isNull)
            {
                result = null;
            }
            else
            {
                // For example, dataType 11 selects index 111, the int converter, and "1 day"
                // becomes 86400. An unregistered or out-of-range code yields null, and the value
                // must be a string or the cast throws.
                int num = dataType + PgTypeConverter.ConverterOffset;
                ValueConverter converter = (num > 0 && num < PgTypeConverter.Converters.Length) ? PgTypeConverter.Converters[num] : null;
                result = ((converter != null) ? converter.Convert((string)value) : null);
            }
            return result;
        }

        // Nested Types
        private abstract class ValueConverter
        {
            /// <summary>
            /// Shared instances placed in the table by the static constructor; none of them holds
            /// state.
            /// </summary>
            public static PgTypeConverter.StringConverter Text = new PgTypeConverter.StringConverter();
            public static PgTypeConverter.LongConverter Integer = new PgTypeConverter.LongConverter();
            public static PgTypeConverter.IntConverter Int32 = new PgTypeConverter.IntConverter();
            public static PgTypeConverter.ShortConverter Int16 = new PgTypeConverter.ShortConverter();
            public static PgTypeConverter.ByteConverter Byte = new PgTypeConverter.ByteConverter();
            public static PgTypeConverter.TimeSpanConverter Interval = new PgTypeConverter.TimeSpanConverter();
            public static PgTypeConverter.DateTimeDefaultConverter DateTime = new PgTypeConverter.DateTimeDefaultConverter();

            // Constructors
            protected ValueConverter()
            {
            }

            // Instance Methods
            public abstract object Convert(string p0);
        }

        private sealed class StringConverter : ValueConverter
        {
            public override object Convert(string s)
            {
                object result = s;
                return result;
            }
        }

        private class LongConverter : ValueConverter
        {
            /// <summary>
            /// The result is the interval's total seconds, not the number the text spells, and the
            /// subclasses below narrow it.
            /// </summary>
            public override object Convert(string s)
            {
                long num = PgTypeConverter.ParseIntervalSeconds(s);
                return num;
            }
        }

        private sealed class IntConverter : LongConverter
        {
            public override object Convert(string s)
            {
                long num = (long)base.Convert(s);
                // The narrowing is unchecked, so large values wrap: 86400 becomes 20864 as a short
                // and 128 as a byte.
                object result = unchecked((int)num);
                return result;
            }
        }

        private sealed class ShortConverter : LongConverter
        {
            public override object Convert(string s)
            {
                long num = (long)base.Convert(s);
                object result = unchecked((short)num);
                return result;
            }
        }

        private sealed class ByteConverter : LongConverter
        {
            public override object Convert(string s)
            {
                long num = (long)base.Convert(s);
                object result = unchecked((byte)num);
                return result;
            }
        }

        private sealed class TimeSpanConverter : LongConverter
        {
            public override object Convert(string s)
            {
                long num = (long)base.Convert(s);
                // Seconds are multiplied by 10,000,000 ticks, so 90 becomes a TimeSpan of 1 minute
                // 30 seconds.
                object result = new TimeSpan(num * 10000000L);
                return result;
            }
        }

        private sealed class DateTimeDefaultConverter : ValueConverter
        {
            public override object Convert(string s)
            {
                // Returns default(DateTime) whatever the input string is.
                object result = default(System.DateTime);
                return result;
            }
        }
    }
}
