/*
 * Base for the converters that turn temporal values into tick count strings. Create picks a
 * subclass by type name. SplitParts splits out the seconds and fraction digits, which each
 * subclass then scales with the shared tick constants.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Parsing class.
    /// </summary>
    internal abstract class TemporalValueConverter
    {
        protected internal System.TimeZone LocalTimeZone;

        public abstract string Convert(string p0, ColumnEntry p1);

        /// <summary>
        /// Allocate a parser according to the given type.
        /// </summary>
        /// <param name="b">Snowflake type</param>
        /// <returns> instance of a parser</returns>
        public static TemporalValueConverter Create(string b)
        {
            TemporalValueConverter c;

            if (Utilities.EqualsIgnoreCase(b, "date"))
            {
                c = new DateConverter();
            }
            else if (Utilities.EqualsIgnoreCase(b, "timestamp_ntz") || Utilities.EqualsIgnoreCase(b, "time"))
            {
                c = new NtzTimestampConverter();
            }
            else if (Utilities.EqualsIgnoreCase(b, "timestamp_ltz"))
            {
                c = new LocalTimestampConverter();
            }
            else if (Utilities.EqualsIgnoreCase(b, "timestamp_tz"))
            {
                c = new OffsetTimestampConverter();
            }
            else
            {
                // Any other type name yields null, so callers must handle a missing converter.
                c = null;
            }

            return c;
        }

        /// <summary>
        /// Reused by every SplitParts call, so the returned array is overwritten by the next call
        /// on the same instance.
        /// </summary>
        protected internal long[] Parts = new long[2];

        protected internal TemporalValueConverter()
        {
            LocalTimeZone = System.TimeZone.CurrentTimeZone;
        }

        protected internal long[] SplitParts(string b, string c, int d)
        {
            // The separator is searched in the whole string, while d bounds what is parsed.
            // Without a separator the first d characters are the seconds and the fraction is 0.
            // With one, the digits between it and d are the fraction. For example, "12.5 1500"
            // with d = 4 gives [12, 5].
            int e = b.IndexOf(c);
            int f;
            long[] g;

            if (e < 0)
            {
                this.Parts[0] = Utilities.ParseLongRange(b, 0, d);
                this.Parts[1] = 0L;
            }
            else
            {
                f = e + 1;
                this.Parts[0] = Utilities.ParseLongRange(b, 0, e);
                this.Parts[1] = Utilities.ParseLongRange(b, f, d - f);
            }

            g = this.Parts;

            return g;
        }

        /// <summary>
        /// DateTime ticks at the Unix epoch; added to turn epoch-based values into DateTime ticks.
        /// </summary>
        protected internal static readonly long UnixEpochTicks = 621355968000000000L;
        protected internal static readonly long TicksPerDay = 864000000000L;
        protected internal static readonly long TicksPerMillisecond = 10000L;
        protected internal static readonly long NanosPerSecond = 1000000000L;
        protected internal static readonly long NanosPerTick = 100L;
        protected internal static readonly long MillisecondTicks = 10000L;
        protected internal static readonly long TicksPerHour = 3600000L * MillisecondTicks;
    }
}
