using System;

namespace SqlFunctions
{
    /// <summary>
    /// Parsing class for "date" type.
    /// </summary>
    internal sealed class DateConverter : TemporalValueConverter
    {
        /// <summary>
        /// Input is a day count since 1970-01-01. Null gives null, and unparsable text counts as
        /// day 0.
        /// </summary>
        public override string Convert(string b, ColumnEntry c)
        {
            long d, e;
            string f;

            if (b != null)
            {
                // For example "1" gives 864000000000 + 621355968000000000 = 621356832000000000
                // ticks, midnight of 1970-01-02.
                d = Utilities.ParseLongOrDefault(b, 0L) * TicksPerDay + UnixEpochTicks;
                // The local UTC offset in effect on the converted date is subtracted.
                e = (long)System.TimeZoneInfo.Local.GetUtcOffset(new DateTime(d, DateTimeKind.Local)).TotalMilliseconds * MillisecondTicks;
                f = Utilities.LongToString(d - e);
            }
            else
            {
                f = null;
            }

            return f;
        }
    }
}
