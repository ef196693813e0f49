/*
 * Turns a timestamp_ntz or time value of the form seconds[.fraction] into a tick count string with
 * no time-zone shift. The Unix epoch ticks are added only when the column entry's Name is
 * timestamp_ntz, so other values stay a plain tick count.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Parsing class for "timestamp_ntz" and "time" type.
    /// </summary>
    internal sealed class NtzTimestampConverter : TemporalValueConverter
    {
        public override string Convert(string b, ColumnEntry c)
        {
            long[] d;
            long e;
            string f;

            if (b == null)
            {
                f = null;
            }
            else
            {
                d = this.SplitParts(b, ".", b.Length);
                e = (d[0] * NanosPerSecond + d[1]) / NanosPerTick;

                if (Utilities.EqualsIgnoreCase(c.Name, "timestamp_ntz"))
                {
                    e += TemporalValueConverter.UnixEpochTicks;
                }

                f = Utilities.LongToString(e);
            }

            return f;
        }
    }
}
