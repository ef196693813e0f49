/*
 * Turns a timestamp_ltz value of the form seconds[.fraction] since the Unix epoch into a tick
 * count string. It shifts the value by the local UTC offset of the current moment, minus the
 * daylight-saving delta when the current moment is in daylight time.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Parsing class for "timestamp_ltz" type.
    /// </summary>
    internal sealed class LocalTimestampConverter : TemporalValueConverter
    {
        public override string Convert(string b, ColumnEntry c)
        {
            long[] d;
            long e, f;
            string g;

            if (b == null)
            {
                g = null;
            }
            else
            {
                d = this.SplitParts(b, ".", b.Length);
                // The fraction counts as nanoseconds, so "1.500000000" gives (1,000,000,000 +
                // 500,000,000) / 100 = 15,000,000 ticks.
                e = (d[0] * NanosPerSecond + d[1]) / NanosPerTick;
                f = ((long)System.DateTimeOffset.Now.Offset.TotalMilliseconds * MillisecondTicks);

                if (LocalTimeZone.IsDaylightSavingTime(System.DateTime.Now))
                {
                    f -= LocalTimeZone.GetDaylightChanges(System.DateTime.Now.Year).Delta.Ticks;
                }

                e += f;
                g = Utilities.LongToString(e + TemporalValueConverter.UnixEpochTicks);
            }

            return g;
        }
    }
}
