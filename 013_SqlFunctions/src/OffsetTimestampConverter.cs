/*
 * Turns a timestamp_tz value into a tick count string. The value holds seconds[.fraction] since
 * the Unix epoch, a space and an offset number. A value without a space throws.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Parsing class for "timestamp_tz" type.
    /// </summary>
    internal sealed class OffsetTimestampConverter : TemporalValueConverter
    {
        public override string Convert(string b, ColumnEntry c)
        {
            int d;
            long[] e;
            long f, g, m;
            string n;

            if (b == null)
            {
                n = null;
            }
            else
            {
                d = b.IndexOf(" ");

                if (d < 0)
                {
                    throw new DetailedException("CoreException", Utilities.FormatWithArgs("Failed to convert the value '{0}' to type '{1}'.", new string[] { b, "timestamp_tz" }));
                }

                e = this.SplitParts(b, ".", d);
                f = TemporalValueConverter.UnixEpochTicks + (e[0] * NanosPerSecond + e[1]) / NanosPerTick;
                g = Utilities.ParseLongRange(b, d + 1, b.Length - d - 1);
                // The offset number is minutes biased by 1440. For example, 1500 gives (60 ×
                // 36,000,000,000) / 60 = 36,000,000,000 ticks, one hour, and 1440 adds nothing.
                m = (g - 1440L) * TicksPerHour / 60L;
                n = Utilities.LongToString(f + m);
            }

            return n;
        }
    }
}
