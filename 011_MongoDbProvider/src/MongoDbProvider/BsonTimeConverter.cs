/*
 * Converts between milliseconds since 1970-01-01 UTC and text or DateTime values, and builds
 * 64-bit timestamps that hold seconds in the upper 32 bits.
 */
namespace MongoDbProvider {
    using System;
    using System.Globalization;
    using System.Text;

#pragma warning disable 109, 162, 219, 414

    #region Declaration
    internal class BsonTimeConverter {
        /// <summary>
        /// Shared UTF-8 encoding, which BsonReader uses to decode strings.
        /// </summary>
        public static Encoding Utf8 = Encoding.UTF8;
        public static long ParseIsoDate(string text){
            // Ticks are 100 ns, so dividing the difference from the 1970 epoch by 10000 gives
            // milliseconds; "1970-01-01T00:00:01Z" gives 1000.
            long milliseconds = ((DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks) / (long)10000);
            return milliseconds;
        }
        public static long ParseTimestamp(string text){
            // Exactly two parts are required, and any other count throws; parts 5 and 3 give (5 <<
            // 32) + 3 = 21474836483.
            string[] parts = NameEquality.g(text, ",");
            bool invalid = parts.Length != 2;
            if(invalid){
                throw new BsonFormatException("The parameter of timestamp is not valid");
            }
            long seconds = StringUtil.cm(parts[0]);
            long increment = StringUtil.cm(parts[1]);
            long result = ((seconds << 32) + increment);
            return result;
        }
        public static long ToTimestamp(DateTimeValue value){
            long seconds = (value.tH() / (long)1000);
            int increment = 0;
            int high = 0;
            // Seconds above int.MaxValue put int.MaxValue in the upper half and the excess in the
            // lower half: 2147483650 seconds give an upper half of 2147483647 and a lower half of
            // 3.
            bool fits = seconds <= 2147483647L;
            if(!fits){
                high = 2147483647;
                increment = ((int)(seconds - 2147483647L));
            }else {
                high = ((int)(seconds));
            }
            long result = (((long)(high) << 32) + increment);
            return result;
        }
        public static string FormatIso(long milliseconds){
            DateTime date = BsonTimeConverter.ToUtcDateTime(milliseconds);
            // The output is always UTC, with millisecond precision and a literal Z.
            string result = date.ToString("yyyy-MM-ddTHH:mm:ss.fff" + "Z", CultureInfo.InvariantCulture);
            return result;
        }
        public static void WriteIsoDate(TextBuffer buffer, long milliseconds){
            DateTime date = BsonTimeConverter.ToUtcDateTime(milliseconds);
            buffer.lz(date.ToString("yyyy-MM-ddTHH:mm:ss.fff" + "Z", CultureInfo.InvariantCulture));
        }
        private static DateTime ToUtcDateTime(long milliseconds){
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime result = epoch.AddMilliseconds(((double)(milliseconds)));
            return result;
        }
        public static DateTimeValue ToLocalDateTime(long milliseconds){
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime utc = epoch.AddMilliseconds(((double)(milliseconds)));
            // Converted with the machine's local time zone.
            DateTime local = utc.ToLocalTime();
            DateTimeValue result = new DateTimeValue(local);
            return result;
        }
    }
    #endregion
}
