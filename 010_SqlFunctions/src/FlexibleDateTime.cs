/*
 * Wraps one DateTime and adds lenient parsing, formatting in named time zones, in-place arithmetic
 * and calendar queries on top of it. Parsing flows from the Parse* entry points into either
 * ParseAutoDetect, which chains several increasingly loose attempts, or into ParseDelimitedFormats
 * and ParseWithFormatArray, which walk an ordered format list of numeric styles, ODATA text and
 * exact patterns before falling back to auto-detection. Every path first passes the text through
 * NormalizeDateText, which rewrites a trailing zone abbreviation as a numeric offset. Exact
 * patterns that succeed are recorded in the static FormatsByLength cache, keyed by the caller's
 * raw text length and shared by all instances, so later auto-detection of same-length text tries
 * them early. Formatting funnels into FormatWithZoneId, which resolves zone names through
 * FindTimeZone and the tables the static constructor loads once; Add methods change the instance
 * while conversions return new ones.
 */
using System;
using System.Linq;
using System.Globalization;

namespace SqlFunctions
{
    /// <summary>
    /// The DateTimeKind of the wrapped value matters throughout: ToUniversalTime, ToLocalTime and
    /// the z/Z checks in formatting treat Utc, Local and Unspecified values differently, and the
    /// constructors and parsers produce different kinds, so two instances with the same clock
    /// reading can format differently.
    /// </summary>
    public class FlexibleDateTime
    {
        /// <summary>
        /// DateTime is immutable, so every Add method reassigns this field; an instance handed to
        /// several callers therefore changes for all of them. Comparison and equality read only its
        /// ticks, never its Kind.
        /// </summary>
        private DateTime dateValue;

        #region Date Strings

        /// <summary>
        /// Used by ToString and by FormatWithZoneId when no format is given and assumeLocal is
        /// false. It ends in zzz, so FormatWithZoneId first moves a Utc-kind value to local time
        /// and the output ends with the machine offset, such as +01:00.
        /// </summary>
        private static string DefaultDateFormat = "yyyy-MM-dd'T'HH:mm:sszzz";
        /// <summary>
        /// Chosen by FormatWithZoneId when no format is given and assumeLocal is true; that call
        /// then takes the branch that converts the value to UTC before formatting, so the trailing
        /// Z matches the printed clock time.
        /// </summary>
        private static string UtcDateFormat = "yyyy-MM-dd'T'HH:mm:ssZ";

        #endregion

        #region Timezone IDs

        /// <summary>
        /// Maps .NETish timezone keys to Windows timezone names.
        /// </summary>
        /// <remarks>Mapped from http://unicode.org/repos/cldr/trunk/common/supplemental/windowsZones.xml</remarks>
        private static TypedHashtable<string, string> ZoneIdsToWindows = new TypedHashtable<string, string>();
        /// <summary>
        /// Maps Windows timezone names to .NETish timezone keys.
        /// </summary>
        /// <remarks>Mapped from http://unicode.org/repos/cldr/trunk/common/supplemental/windowsZones.xml</remarks>
        private static TypedHashtable<string, string> WindowsToZoneIds = new TypedHashtable<string, string>();
        // These are Windows <-> Windows for completeness.
        private static TypedHashtable<string, string> WindowsZoneAliases = new TypedHashtable<string, string>();

        /// <summary>
        /// Maps timezone abbreviations to their UTC offsets.
        /// </summary>
        private static ColumnCollection ZoneAbbreviationOffsets = new ColumnCollection();
        
        #endregion
        
        /// <summary>
        /// A list of the formats which should be tried to parse a date when
        /// the dates supplied have limited length and no time information.
        /// </summary>
        /// <remarks>Ideally, these should be prioritized by usage, ordered most to least.</remarks>
        protected internal static string[] ParseFormats = new string[] { 
            
            "yyyyMMdd'T'HHmmss",
            "yyyy-MM-dd'T'HH:mm:ss zzzz",
            "yyyy-MM-dd'T'HH:mm:ss zzz",
            "yyyy-MM-dd'T'HH:mm:ss zz",
            "yyyy-MM-dd'T'HH:mm:ss z",
            "yyyy-MM-dd'T'HH:mm:sszzzz",
            "yyyy-MM-dd'T'HH:mm:sszzz",
            "yyyy-MM-dd'T'HH:mm:sszz",
            "yyyy-MM-dd'T'HH:mm:ssz",
            "yyyy-MM-dd'T'HH:mm:ss.fffzzzz",
            "yyyy-MM-dd'T'HH:mm:ss.fffzzz",
            "yyyy-MM-dd'T'HH:mm:ss.fffzz",
            "yyyy-MM-dd'T'HH:mm:ss.fffz",
            "yyyy-MM-dd'T'HH:mm:ss.fff",
            "yyyy-MM-dd'T'HH:mm:ss",

            // focus on formats which contain '-' between date components
            
            "yyyy-MM-dd'T'HHmmss.fffzzzz",
            "yyyy-MM-dd'T'HHmmss.fffzzz",
            "yyyy-MM-dd'T'HHmmss.fffzz",
            "yyyy-MM-dd'T'HHmmss.fffz",
            "yyyy-MM-dd'T'HHmmss.fff",
            "yyyy-MM-dd'T'HH:mmzzzz",
            "yyyy-MM-dd'T'HH:mmzzz",
            "yyyy-MM-dd'T'HH:mmzz",
            "yyyy-MM-dd'T'HH:mmz",
            "yyyy-MM-dd'T'HH:mm",

            "yyyy-MM-dd hh:mm:ss a",

            "MM/dd/yy HH:mm:ss t",
            "MM/dd/yy HH:mm:ss",
            "MM/dd/yy HH:mm",
            "MM/dd/yy",

            "MM/dd/yyyy hh:mm:ss a",
            "MM/dd/yyyy HH:mm:ss t",
            "MM/dd/yyyy HH:mm:ss",
            "MM/dd/yyyy HH:mm",
            "MM/dd/yyyy",

            "MMM dd, yyyy",
            "MMM dd yyyy",
            "MMM dd HH:mm",
            "MMM dd yyyy HH:mma",
            "MMM dd yyyy HH:mm a",

            "yyyy-MM-dd HH:mm:ss zzzz",
            "yyyy-MM-dd HH:mm:ss zzz",
            "yyyy-MM-dd HH:mm:ss zz",
            "yyyy-MM-dd HH:mm:ss z",
            "yyyy-MM-dd HH:mm:sszzzz",
            "yyyy-MM-dd HH:mm:sszzz",
            "yyyy-MM-dd HH:mm:sszz",
            "yyyy-MM-dd HH:mm:ssz",
            "yyyy-MM-dd HH:mm:ss.fffzzzz",
            "yyyy-MM-dd HH:mm:ss.fffzzz",
            "yyyy-MM-dd HH:mm:ss.fffzz",
            "yyyy-MM-dd HH:mm:ss.fffz",
            "yyyy-MM-dd HH:mm:ss.fff",
            "yyyy-MM-dd HH:mm:ss",

            "yyyy-MM-dd HHmmss.fffzzzz",
            "yyyy-MM-dd HHmmss.fffzzz",
            "yyyy-MM-dd HHmmss.fffzz",
            "yyyy-MM-dd HHmmss.fffz",
            "yyyy-MM-dd HHmmss.fff",
            "yyyy-MM-dd HH:mmzzzz",
            "yyyy-MM-dd HH:mmzzz",
            "yyyy-MM-dd HH:mmzz",
            "yyyy-MM-dd HH:mmz",
            "yyyy-MM-dd HH:mm",
            "yyyy-MM-dd",

            "yyyy/MM/dd HH:mm:ss zzz",
            "yyyy/MM/dd HH:mm:sszzz",
            "yyyy/MM/dd HH:mm:ss",
            "yyyy/MM/dd'T'HH:mm:ss zzz",
            "yyyy/MM/dd'T'HH:mm:sszzz",
            "yyyy/MM/dd'T'HH:mm:ss",
            "yyyy/MM/dd",

            "MM-dd-yy HH:mm:ss t",
            "MM-dd-yy HH:mm:ss",
            "MM-dd-yy hh:mmtt",
            "MM-dd-yy HH:mm",
            "MM-dd-yy",

            "MM-dd-yyyy hh:mm:ss a",
            "MM-dd-yyyy HH:mm:ss t",
            "MM-dd-yyyy HH:mm:ss",
            "MM-dd-yyyy HH:mm",
            "MM-dd-yyyy",

            "d-MMM-yy",
            "HH:mm:ss",
            "ddd, dd MMM yyyy HH:mm:ss.fffffff zzzz",
            "ddd, dd MMM yyyy HH:mm:ss.ffffff zzzz",
            "ddd, dd MMM yyyy HH:mm:ss.fffff zzzz",
            "ddd, dd MMM yyyy HH:mm:ss.ffff zzzz",
            "ddd, dd MMM yyyy HH:mm:ss.fff zzzz",
            "ddd, dd MMM yyyy HH:mm:ss.ff zzzz",
            "ddd, dd MMM yyyy HH:mm:ss.f zzzz",
            "ddd, dd MMM yyyy HH:mm:ss.f zzz",
            "ddd, dd MMM yyyy HH:mm:ss.f zz",
            "ddd, dd MMM yyyy HH:mm:ss zzzz",
            "ddd, dd MMM yyyy HH:mm:ss zzz",
            "ddd, dd MMM yyyy HH:mm:ss zz",
            "ddd, dd MMM yy HH:mm:ss.fffffff zzzz",
            "ddd, dd MMM yy HH:mm:ss.ffffff zzzz",
            "ddd, dd MMM yy HH:mm:ss.fffff zzzz",
            "ddd, dd MMM yy HH:mm:ss.ffff zzzz",
            "ddd, dd MMM yy HH:mm:ss.fff zzzz",
            "ddd, dd MMM yy HH:mm:ss.fff zzz",
            "ddd, dd MMM yy HH:mm:ss.fff zz",
            "ddd, dd MMM yy HH:mm:ss.ff zzzz",
            "ddd, dd MMM yy HH:mm:ss.f zzzz",
            "ddd, dd MMM yy HH:mm:ss zzzz",
            "ddd, dd MMM yy HH:mm:ss zzz",
            "ddd, dd MMM yy HH:mm:ss zz",
            "ddd, d MMM yyyy HH:mm:ss.fffffff zzzz",
            "ddd, d MMM yyyy HH:mm:ss.ffffff zzzz",
            "ddd, d MMM yyyy HH:mm:ss.fffff zzzz",
            "ddd, d MMM yyyy HH:mm:ss.ffff zzzz",
            "ddd, d MMM yyyy HH:mm:ss.fff zzzz",
            "ddd, d MMM yyyy HH:mm:ss.fff zzz",
            "ddd, d MMM yyyy HH:mm:ss.fff zz",
            "ddd, d MMM yyyy HH:mm:ss.ff zzzz",
            "ddd, d MMM yyyy HH:mm:ss.f zzzz",
            "ddd, d MMM yyyy HH:mm:ss zzzz",
            "ddd, d MMM yyyy HH:mm:ss zzz",
            "ddd, d MMM yyyy HH:mm:ss zz",
            "ddd, d MMM yy HH:mm:ss.fffffff zzzz",
            "ddd, d MMM yy HH:mm:ss.ffffff zzzz",
            "ddd, d MMM yy HH:mm:ss.fffff zzzz",
            "ddd, d MMM yy HH:mm:ss.ffff zzzz",
            "ddd, d MMM yy HH:mm:ss.fff zzzz",
            "ddd, d MMM yy HH:mm:ss.fff zzz",
            "ddd, d MMM yy HH:mm:ss.fff zz",
            "ddd, d MMM yy HH:mm:ss.ff zzzz",
            "ddd, d MMM yy HH:mm:ss.f zzzz",
            "ddd, d MMM yy HH:mm:ss zzzz",
            "ddd, d MMM yy HH:mm:ss zzz",
            "ddd, d MMM yy HH:mm:ss zz",
            "ddd dd MMM yyyy HH:mm:ss zzzz",
            "ddd dd MMM yyyy HH:mm:ss zzz",
            "ddd dd MMM yyyy HH:mm:ss zz",
            "ddd dd MMM yyyy HH:mm:ss z",
            "ddd dd MMM yyyy HH:mm:ss",
            "ddd, dd MMM yy HH:mm zzzz",
            "ddd, dd MMM yy HH:mm zzz",
            "ddd, dd MMM yy HH:mm zz",
            "ddd, dd MMM yy HH:mm z",
            "ddd, dd MMM yy HH:mm:ss zzzz",
            "ddd, dd MMM yy HH:mm:ss zzz",
            "ddd, dd MMM yy HH:mm:ss zz",
            "ddd, dd MMM yy HH:mm:ss z",
            "ddd, dd MMM yyyy HH:mm:ss zzzz",
            "ddd, dd MMM yyyy HH:mm:ss zzz",
            "ddd, dd MMM yyyy HH:mm:ss zz",
            "ddd, dd MMM yyyy HH:mm:ss z",
            "ddd, dd MMM yy HH:mm:ss zzz",
            "ddd, dd MMM yy HH:mm:ss zz",
            "ddd, dd MMM yy HH:mm:ss z",
            "ddd, dd MMM yy HH:mm:ss",
            "ddd, MMM dd yy HH:mm:ss zzz",
            "ddd, MMM dd yy HH:mm:ss zz",
            "ddd, MMM dd yy HH:mm:ss z",
            "ddd, MMM dd yy HH:mm:ss",
            "dd MMM yy HH:mm:ss zzz",
            "dd MMM yy HH:mm:ss zz",
            "dd MMM yy HH:mm:ss z",
            "dd MMM yy HH:mm zzzz",
            "dd MMM yy HH:mm zzz",
            "dd MMM yy HH:mm zz",
            "dd MMM yy HH:mm z",
            "dd MMM yyyy HH:mm:ss zzzz",
            "dd MMM yyyy HH:mm:ss zzz",
            "dd MMM yyyy HH:mm:ss zz",
            "dd MMM yyyy HH:mm:ss z",
            "dd MMM yyyy HH:mm zzzz",
            "dd MMM yyyy HH:mm zzz",
            "dd MMM yyyy HH:mm zz",
            "dd MMM yyyy HH:mm z",
            "EEE MMM d HH:mm:ss zzz yyyy",
            "dd.MM.yyyy"
        };

        /// <summary>
        /// This is a cache of the formats which have been parsed based on the length of the passed value.
        /// </summary>
        protected internal static ColumnCollection FormatsByLength =  
            new ColumnCollection();

        /// <summary>
        /// Static field initializers run before this body, so the three zone maps, the abbreviation
        /// table and FormatsByLength already exist when LoadTimeZoneMaps fills them. The body runs
        /// once, before the class is first used.
        /// </summary>
        static FlexibleDateTime()
        {
            LoadTimeZoneMaps();
        }

        /// <summary>
        /// Opaque integer set by SetTag and returned by GetTag; no other member reads it. Every
        /// constructor leaves it at 0.
        /// </summary>
        private int tag = 0;

        /// <summary>
        /// Creates an instance with the current date/time.
        /// </summary>
        public FlexibleDateTime()
        {
            // DateTime.Now has Kind Local. ParseWithCulture also creates instances through this
            // constructor, only as receivers for ParseAutoDetect, and their Now value is never
            // used.
            dateValue = System.DateTime.Now;
        }

        /// <summary>
        /// Creates an instance from the passed tick count.
        /// </summary>
        public FlexibleDateTime(long value) : this(value, false)
        {
        }

        /// <summary>
        /// Creates an instance from the passed long value. If assumeLocal is specified, the value is read
        /// as a UTC file time and converted to local time; otherwise it is read as a tick count.
        /// </summary>
        public FlexibleDateTime(long value, bool assumeLocal)
        {
            // When true the number is a file time in 100-nanosecond units read as UTC;
            // FromFileTimeUtc throws ArgumentOutOfRangeException for negative or too-large values,
            // and ToLocalTime leaves a Local-kind result.
            if (assumeLocal)
            {
                dateValue = DateTime.FromFileTimeUtc(value).ToLocalTime();
            }
            else
            {
                // Otherwise the number is raw DateTime ticks with Kind Unspecified, which
                // ToUniversalTime later treats as local time and ToLocalTime treats as UTC.
                dateValue = new DateTime(value);
            }
        }

        /// <summary>
        /// Creates an instance from the passed long value, assuming the value should be interpreted
        /// as local or utc. assumeThen instructs how to treat the value after parsing.
        /// </summary>
        public FlexibleDateTime(long value, bool assumeLocal, bool assumeThen) : this(value, assumeLocal)
        {
            // SpecifyKind only relabels: the clock reading from the chained constructor is kept
            // and nothing is shifted. With assumeLocal true and assumeThen false, a file time
            // already converted to local time ends up labelled Utc with the local reading.
            // FromODataDate relies on this constructor with assumeLocal false.
            if (assumeThen)
            {
                dateValue = DateTime.SpecifyKind(dateValue, System.DateTimeKind.Local);
            }
            else
            {
                dateValue = DateTime.SpecifyKind(dateValue, System.DateTimeKind.Utc);
            }
        }

        /// <summary>
        /// Creates an instance from the passed DateTime value.
        /// </summary>
        public FlexibleDateTime(DateTime value)
        {
            // Stores the value as given, Kind included, with no conversion.
            dateValue = value;
        }

        /// <summary>
        /// DateTime throws ArgumentOutOfRangeException for invalid parts such as month 13 or
        /// February 30; the result has Kind Unspecified and time 00:00.
        /// </summary>
        public FlexibleDateTime(int year, int month, int day)
        {
            dateValue = new DateTime(year, month, day);
        }

        /// <summary>
        /// Same validation as the date-only form; hour must be 0 to 23, minute and second 0 to 59.
        /// Kind is Unspecified.
        /// </summary>
        public FlexibleDateTime(int year, int month, int day, int hour, int minute, int second)
        {
            dateValue = new DateTime(year, month, day, hour, minute, second);
        }

        /// <summary>
        /// Millisecond must be 0 to 999; FromUnixMilliseconds builds its epoch through this
        /// constructor and then relabels it Utc.
        /// </summary>
        public FlexibleDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond)
        {
            dateValue = new DateTime(year, month, day, hour, minute, second, millisecond);
        }

        #region Parse

        /// <summary>
        /// Parses the date value assuming the invariant culture.
        /// </summary>
        /// <param name="value">The date value to parse.</param>
        public static FlexibleDateTime Parse(string value)
        {
            // Invariant culture and assumeLocal false; failures arrive as the MessageException
            // thrown at the end of ParseAutoDetect.
            FlexibleDateTime result = FlexibleDateTime.ParseInvariant(value, false);
            return result;
        }

        /// <summary>
        /// Parses the date value assuming the invariant culture.
        /// </summary>
        /// <param name="value">The date value to parse.</param>
        /// <param name="assumeLocal">Indicates the value should be parsed as a local date if it is missing
        /// time-zone information.</param>
        public static FlexibleDateTime ParseInvariant(string value, bool assumeLocal)
        {
            // Pins InvariantCulture, so month and day names and separators are read in their
            // invariant forms whatever the thread culture is.
            FlexibleDateTime result = FlexibleDateTime.ParseWithCulture(value, assumeLocal, System.Globalization.CultureInfo.InvariantCulture);
            return result;
        }

        /// <summary>
        /// Parses the date value given a specific culture.
        /// </summary>
        /// <param name="value">The date value to parse.</param>
        /// <param name="assumeLocal">Indicates the value should be parsed as a local date if it is missing
        /// time-zone information.</param>
        public static FlexibleDateTime ParseWithCulture(string value, bool assumeLocal, System.Globalization.CultureInfo c)
        {
            // The new instance is only a receiver for the instance method; ParseAutoDetect never
            // writes to its receiver and returns a different instance, so this one's value is
            // discarded.
            FlexibleDateTime result = new FlexibleDateTime();

            return result.ParseAutoDetect(value, assumeLocal, c);
        }

        /// <summary>
        /// Parses the date value given a specific format.
        /// </summary>
        /// <param name="value">The date value to parse.</param>
        public static FlexibleDateTime ParseExact(string value, string format)
        {
            // Defaults are filled in along the chain ParseExactStyled, ParseExactCulture,
            // ParseExactFlags and ParseDelimitedFormats: assumeLocal false, invariant culture,
            // jsonFormat false.
            FlexibleDateTime result = FlexibleDateTime.ParseExactStyled(value, format, false);
            return result;
        }

        /// <summary>
        /// Parses the date value given a specific format.
        /// </summary>
        /// <param name="value">The date value to parse.</param>
        /// <param name="assumeLocal">Indicates the value should be parsed as a local date if it is missing
        /// time-zone information.</param>
        public static FlexibleDateTime ParseExactStyled(string value, string format, bool assumeLocal)
        {
            // Fixes InvariantCulture and passes useCache true.
            FlexibleDateTime result = FlexibleDateTime.ParseExactCulture(value, format, assumeLocal, true, System.Globalization.CultureInfo.InvariantCulture);
            return result;
        }

        /// <summary>
        /// Parses the date value given a specific format.
        /// </summary>
        /// <param name="value">The date value to parse</param>
        /// <param name="format">A specific format to use for parsing</param>
        /// <param name="assumeLocal">Indicates the value should be parsed as a local date if it is missing
        /// time-zone information.</param>
        /// <param name="useCache">Indicates the value should be cached for future attempts to parse.</param>
        public static FlexibleDateTime ParseExactCulture(string value, string format, bool assumeLocal, bool useCache, System.Globalization.CultureInfo c)
        {
            // Adds isCultureInvariant true before delegating.
            FlexibleDateTime dv = FlexibleDateTime.ParseExactFlags(value, format, assumeLocal, useCache, true, c);
            return dv;
        }
        
        /// <summary>
        /// Parses the date value given a specific format.
        /// </summary>
        /// <param name="value">The date value to parse</param>
        /// <param name="format">A specific format to use for parsing</param>
        /// <param name="assumeLocal">Indicates the value should be parsed as a local date if it is missing
        /// time-zone information.</param>
        /// <param name="useCache">Indicates the value should be cached for future attempts to parse.</param>
        /// <param name="isCultureInvariant">Indicates the culture requested should be assumed invariant</param>
        public static FlexibleDateTime ParseExactFlags(string value, string format, bool assumeLocal, bool useCache, bool isCultureInvariant, System.Globalization.CultureInfo c)
        {
            // jsonFormat false here means UNIX, UNIXMILIS and TICKS results are converted to local
            // time before being returned.
            FlexibleDateTime result = FlexibleDateTime.ParseDelimitedFormats(value, format, assumeLocal, useCache, isCultureInvariant, c, false);
            return result;
        }

        /// <summary>
        /// Parses the date value given a specific format.
        /// </summary>
        /// <param name="value">The date value to parse</param>
        /// <param name="format">A specific format to use for parsing</param>
        /// <param name="assumeLocal">Indicates the value should be parsed as a local date if it is missing
        /// time-zone information.</param>
        /// <param name="useCache">Indicates the value should be cached for future attempts to parse.</param>
        /// <param name="isCultureInvariant">Indicates the culture requested should be assumed invariant</param>
        /// <param name="jsonFormat">Indicates the date value is a JSON parseable date.</param>
        public static FlexibleDateTime ParseDelimitedFormats(string value, string format, bool assumeLocal, bool useCache, bool isCultureInvariant, System.Globalization.CultureInfo c, bool jsonFormat)
        {
            // The length is taken before normalization, so the cache key is the length of the
            // caller's text; ParseAutoDetect looks formats up by the same raw length, keeping both
            // sides in step.
            int length = value.Length;
            // The raw text is kept for the final fallback, which normalizes it again on its own.
            string originalValue = value;
            // All attempts below see the normalized text, in which a trailing zone abbreviation
            // has become a numeric offset.
            value = FlexibleDateTime.NormalizeDateText(value);
            FlexibleDateTime parsed = null;
            MessageException exception = null;
            // A null or empty format skips the loop entirely and goes straight to the general
            // parse at the end.
            if (!StringUtil.IsNullOrEmpty(format))
            {
                // Entries are tried left to right and the first that yields a value wins, so the
                // order of the list is a priority order.
                string[] formats = StringUtil.Split(format, true, ';');
                for (int id = 0; id < formats.Length; id++)
                {
                    // Any exception from one entry is caught at the bottom of the loop and the
                    // next entry is tried.
                    try
                    {
                        string fmt = formats[id];
                        // Each entry of the list is tested on its own, so a list such as
                        // "UNIX;ODATA" reaches the numeric styles.
                        if (fmt.Equals("UNIX") || fmt.Equals("UNIXMILIS") || fmt.Equals("TICKS") || fmt.Equals("FILETICKS"))
                        {
                            bool isNumber = StringUtil.IsNumeric(value, true);
                            // When the first check rejects the text and it starts with + or -, the
                            // rest is checked instead, so signed counts such as -86400 still
                            // qualify as numbers.
                            if (!isNumber && value.Length > 1 && (value[0] == '-' || value[0] == '+'))
                            {
                                isNumber = StringUtil.IsNumeric(StringUtil2.Substring(value, 1), true);
                            }
                            // Non-numeric text only skips this entry; later pattern or ODATA
                            // entries in the list can still match it.
                            if (!isNumber)
                            {
                                // we can't do anything, because this is not a number string.
                                exception = new MessageException("Error parsing Date value [" + value + "].");
                                continue;
                            }

                            // 0.5 is passed as the second argument and a result equal to 0.5
                            // leaves parsed null, so such text falls through to the next entry;
                            // the casts below drop any fraction.
                            double v = StringUtil.ParseDouble(value, 0.5, System.Globalization.CultureInfo.InvariantCulture);
                            if (v != 0.5)
                            {
                                // Each numeric style has a magnitude window and a number outside
                                // it leaves parsed null. Example: "1700000000" under UNIXMILIS is
                                // below 10000000000000 and gives 19 days 16:13:20 after the epoch,
                                // while under UNIX it is also below its bound and means seconds,
                                // so whichever style comes first in the list decides the meaning.
                                if (fmt.Equals("UNIX") && (long)v < 10000000000L)
                                {
                                    // !jsonFormat: for non-JSON input the UTC instant is converted
                                    // to local time; for JSON input it keeps Kind Utc. Example:
                                    // 86400 gives 1970-01-02 00:00 UTC before any conversion.
                                    parsed = FlexibleDateTime.FromUnixSeconds((long)v, !jsonFormat);
                                }
                                else if (fmt.Equals("UNIXMILIS") && (long)v < 10000000000000L)
                                {
                                    // Milliseconds since 1970-01-01 UTC; 86400000 gives the same
                                    // instant as 86400 under UNIX.
                                    parsed = FlexibleDateTime.FromUnixMilliseconds((long)v, !jsonFormat);
                                }
                                else if (fmt.Equals("TICKS") && (long)v > 500000000000000000L)
                                {
                                    // Raw DateTime ticks read as a UTC reading; the lower bound
                                    // keeps small numbers, which the other styles would take, out
                                    // of this style.
                                    parsed = FlexibleDateTime.FromTicks((long)v, !jsonFormat);
                                }
                                else if (fmt.Equals("FILETICKS") && (long)v > 50000000000000000L && (long)v < 200000000000000000L)
                                {
                                    // File-time numbers inside the window go through the (long,
                                    // true) constructor, which reads them as UTC and returns local
                                    // time whatever jsonFormat says.
                                    parsed = new FlexibleDateTime((long)v, true);
                                }
                                // A numeric match returns at once; it is not cached, because
                                // CacheFormat is only called for pattern entries.
                                if (parsed != null)
                                    return parsed;
                            }
                        }
                        else if (fmt.Equals("ODATA"))
                        {
                            // ODATA applies only when the text contains "Date(", as in
                            // "/Date(86400000)/"; FromODataDate catches its own errors, so its
                            // result is returned even when its parse failed. Text without "Date("
                            // falls through to the next entry.
                            if (!StringUtil.IsNullOrEmpty(value) && value.IndexOf("Date(") > -1)
                            {
                                FlexibleDateTime rv = FlexibleDateTime.FromODataDate(value, false);
                                return rv;
                            }
                        }
                        else
                        {
                            // assumeLocal selects AssumeUniversal: text with no offset is read as
                            // UTC and, as ParseExact does by default, returned converted to local
                            // time with Kind Local. Without the flag, offset-less text keeps Kind
                            // Unspecified and text with an offset is converted to local time.
                            if (assumeLocal)
                            {
                                parsed = new FlexibleDateTime(System.DateTime.ParseExact(value, fmt, c, System.Globalization.DateTimeStyles.AssumeUniversal));
                            }
                            else
                            {
                                parsed = new FlexibleDateTime(System.DateTime.ParseExact(value, fmt, c));
                            }
                            if (parsed != null)
                            {
                                // The pattern that matched is cached under the raw length, so a
                                // later ParseAutoDetect of text of the same length tries it before
                                // the long ParseFormats scan.
                                FlexibleDateTime.CacheFormat(length, fmt);
                                // break rather than return: control reaches the final return with
                                // parsed set, skipping the fallback.
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        // A FormatException from a mismatching pattern, or an error from a null
                        // entry, only records a message here; the loop keeps trying the remaining
                        // entries.
                        exception = new MessageException("Error parsing Date value [" + value + "].");
                    }
                }
            }

            // Only when no format succeeds does the code fall back to the general parse of the
            // original text.
            if (parsed == null)
            {
                // fall back to the general parse
                FlexibleDateTime rv = FlexibleDateTime.ParseWithCulture(originalValue, assumeLocal, c);
                // The fallback runs on the raw text with the same culture and assumeLocal; if that
                // fails too, ParseAutoDetect's MessageException reaches the caller.
                return rv;
            }

            return parsed;
        }

        /// <summary>
        /// Parses the date value assuming the invariant culture.
        /// </summary>
        /// <param name="value">The date value to parse.</param>
        public FlexibleDateTime ParseAuto(string value)
        {
            // Instance form of Parse: the receiver's own value is neither read nor changed, and a
            // new instance is returned.
            FlexibleDateTime result = this.ParseAutoStyled(value, false);
            return result;
        }

        /// <summary>
        /// Parses the date value assuming the invariant culture.
        /// </summary>
        /// <param name="value">The date value to parse.</param>
        /// <param name="assumeLocal">Indicates the value should be parsed as a local date if it is missing
        /// time-zone information.</param>
        public FlexibleDateTime ParseAutoStyled(string value, bool assumeLocal)
        {
            // Fixes InvariantCulture for the auto-detect chain.
            FlexibleDateTime result = this.ParseAutoDetect(value, assumeLocal, System.Globalization.CultureInfo.InvariantCulture);
            return result;
        }

        /// <summary>
        /// Parses the date value given a specific culture.
        /// </summary>
        /// <param name="value">The date value to parse.</param>
        /// <param name="assumeLocal">Indicates the value should be parsed as a local date if it is missing
        /// time-zone information.</param>
        public FlexibleDateTime ParseAutoDetect(string value, bool assumeLocal, System.Globalization.CultureInfo c)
        {
            string _value;
            int length;
            FlexibleDateTime dv;

            // Null or empty text is rejected before any attempt, so the steps below can read
            // value.Length safely.
            if (StringUtil.IsNullOrEmpty(value))
            {
                throw new MessageException("The date value is null or empty");
            }

            // _value keeps the raw text; the cached-format and ParseFormats retries pass it on,
            // and the method they call normalizes it again.
            _value = value;
            // Raw length is the cache key, matching what CacheFormat was given by every caller.
            length = value.Length;
            // The plain parse, the integer check and the trim retry below all work on the
            // normalized text.
            value = FlexibleDateTime.NormalizeDateText(value);

            dv = null;
            // first try straightforward parse.

            try
            {
                // Step 1: DateTime.Parse, which accepts many common layouts by itself. As in the
                // exact parsers, assumeLocal maps to AssumeUniversal, so offset-less text is
                // treated as UTC and comes back as local time.
                if (assumeLocal)
                {
                    dv = new FlexibleDateTime(System.DateTime.Parse(value, c, System.Globalization.DateTimeStyles.AssumeUniversal));
                }
                else
                {
                    dv = new FlexibleDateTime(System.DateTime.Parse(value, c));
                }
                return dv;
            }
            catch (System.Exception)
            {
                // continue with the cached formats
            }

            // if the date was not fully formed, but we may have worked from
            // a format we have applied before, use a retry of the formats that
            // have worked from the first successful parse that shares the same
            // length of string value

            GrowList<string> parseableFormats = (GrowList<string>)FormatsByLength.GetItem(length);
            // Step 2: formats that earlier succeeded for text of this same raw length, in the
            // order they were first cached. Example: once "yyyy-MM-dd HHmmss.fff" has parsed a
            // 21-character value, later 21-character values try it here before the long
            // ParseFormats scan.
            if (parseableFormats != null)
            {
                foreach (string fmt in parseableFormats)
                {
                    try
                    {
                        // The first cached format that parses wins; any exception just moves on to
                        // the next cached format. The culture c is used only when assumeLocal is
                        // false.
                        return this.ParseWithFormatCulture(_value, fmt, assumeLocal, false, c);
                    }
                    catch (System.Exception)
                    {
                        continue;
                    }
                }
            }

            try
            {
                // Step 3: a plain integer is read as a file time through the (long, true)
                // constructor and converted to local time. Zero and negative results, including
                // the -1 passed as the second argument, are skipped; values too large for a file
                // time throw inside the constructor and are swallowed by the catch below.
                if (StringUtil.IsInteger(value))
                {
                    long ticks = StringUtil.ParseLong(value, -1L);

                    if (ticks > 0)
                    {
                        return new FlexibleDateTime(ticks, true);
                    }
                }
            }
            catch (System.Exception)
            {
                // continue with the trimmed value
            }

            // next try trimming trailing parenthesized text from the date
            string retry = TrimForRetry(value);

            // Step 4: parse again after TrimForRetry has dropped a trailing parenthesized part,
            // such as a zone name written in parentheses after the offset.
            try
            {
                if (assumeLocal)
                {
                    dv = new FlexibleDateTime(System.DateTime.Parse(retry, c, DateTimeStyles.AssumeUniversal));
                }
                else
                {
                    dv = new FlexibleDateTime(System.DateTime.Parse(retry, c));
                }

                return dv;                    
            }
            catch (System.Exception)
            {
                // try additional formats, in order
                for (int j = 0; j < ParseFormats.Length; j++)
                {
                    // Step 5: the fixed ParseFormats list in its declared order, through
                    // ParseWithFormat, which always uses InvariantCulture rather than c. The first
                    // pattern that fits is cached under the raw length and returned; the list
                    // order therefore decides which reading an ambiguous value gets.
                    try
                    {
                        return this.ParseWithFormat(_value, ParseFormats[j], assumeLocal, false);
                    }
                    catch (System.Exception)
                    {
                        continue;
                    }
                }

                // dv is still null here because every earlier assignment to it is followed by a
                // return, so reaching this point always throws MessageException with the raw text
                // in the message.
                if (dv == null)
                {
                    throw new MessageException("Error parsing Date value [" + _value + "].");
                }

                return dv;
            }
        }

        /// <summary>
        /// Parses the date value according to the supplied format and the invariant culture. Will fail if
        /// pattern mismatches explicitly.
        /// </summary>
        /// <param name="value">The date value to parse</param>
        /// <param name="format">A specific format to use for parsing.</param>
        /// <param name="assumeLocal">Indicates the value should be parsed as a local date if it is missing
        /// time-zone information.</param>
        /// <param name="useCache">Indicates the successful format and date length combo should be saved for
        /// reference in the future, and specifically to resolving a future exception from parsing.</param>
        public FlexibleDateTime ParseWithFormat(string value, string format, bool assumeLocal, bool useCache)
        {
            // Fixes InvariantCulture; ParseAutoDetect's final scan of ParseFormats goes through
            // here.
            FlexibleDateTime result = this.ParseWithFormatCulture(value, format, assumeLocal, useCache, System.Globalization.CultureInfo.InvariantCulture);
            return result;
        }

        /// <summary>
        /// Parses the date value according to the supplied format and culture. Will fail if
        /// pattern mismatches explicitly.
        /// </summary>
        /// <param name="value">The date value to parse</param>
        /// <param name="format">A specific format to use for parsing.</param>
        /// <param name="assumeLocal">Indicates the value should be parsed as a local date if it is missing
        /// time-zone information.</param>
        /// <param name="useCache">Indicates the successful format and date length combo should be saved for
        /// reference in the future, and specifically to resolving a future exception from parsing.</param>
        public FlexibleDateTime ParseWithFormatCulture(string value, string format, bool assumeLocal, bool useCache, System.Globalization.CultureInfo c)
        {
            // Length is read before normalization, keeping the cache key in line with
            // ParseAutoDetect's lookup.
            int _length = value.Length;
            FlexibleDateTime result = null;
            value = FlexibleDateTime.NormalizeDateText(value);

            // With assumeLocal the invariant culture and AssumeUniversal are used and c is
            // ignored; otherwise c is used with default styles. A mismatch throws FormatException
            // to the caller and nothing is cached.
            if (assumeLocal)
            {
                result = new FlexibleDateTime(System.DateTime.ParseExact(value, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal));
            }
            else
            {
                result = new FlexibleDateTime(System.DateTime.ParseExact(value, format, c));
            }

            // Reached only after a successful parse, so the cache only ever holds formats that
            // have matched at least once for that length.
            FlexibleDateTime.CacheFormat(_length, format);

            return result;
        }

        /// <summary>
        /// Records in a cache a successful parsing to aid future attempts to recover
        /// from parsing exceptions caused by partial value parsing success.
        /// </summary>
        private static void CacheFormat(int length, string format)
        {
            GrowList<string> formats;
            // The first success for a length creates its list; later formats are appended behind
            // it, so earlier successes are tried first by ParseAutoDetect. A format already in the
            // list is not added again.
            if (!FormatsByLength.ContainsKey(length))
            {
                formats = new GrowList<string>();
                formats.Add(format);
                FormatsByLength.Put(length, formats);
            }
            else
            {
                formats = (GrowList<string>)FormatsByLength.GetItem(length);
                if (!formats.Contains(format))
                {
                    formats.Add(format);
                }
            }
        }

        /// <summary>
        /// Works from an unsuccessful date and trims to obtain a chance at
        /// parsing.
        /// </summary>
        private static string TrimForRetry(string value)
        {
            // Cuts at the first '(' and drops at most one space before it; text without '(' comes
            // back unchanged. Example: "Tue 10:00:00 GMT+0100 (Zone Name)" becomes "Tue 10:00:00
            // GMT+0100".
            string _retryValue = value;

            if (value.IndexOf('(') > -1)
            {
                _retryValue = StringUtil2.Substring(value, 0, value.IndexOf("("));
                // Only one trailing space is removed, so two spaces before '(' leave one behind.
                if (_retryValue.EndsWith(" "))
                {
                    _retryValue = StringUtil2.Substring(_retryValue, 0, _retryValue.Length - 1);
                }
            }

            return _retryValue;
        }

        #region Extended Parse

        /// <summary>
        /// Parses the date value with the supplied formats.
        /// </summary>
        /// <param name="value">The date value to parse.</param>
        /// <param name="format">A specific format to use for parsing.</param>
        /// <param name="assumeLocal">Indicates the value should be parsed as a local date if it is missing
        /// time-zone information.</param>
        /// <param name="useCache">Indicates the value should be cached for future attempts to parse.</param>
        /// <param name="isCultureInvariant">Indicates the culture requested should be assumed invariant</param>
        public FlexibleDateTime ParseWithOptions(string value, string format, bool assumeLocal, bool useCache, bool isCultureInvariant, System.Globalization.CultureInfo c, bool jsonFormat)
        {
            // isODataFormat is passed as false, so numeric styles in the list return local time.
            FlexibleDateTime result = this.ParseWithFormatList(value, format, assumeLocal, useCache, isCultureInvariant, c, jsonFormat, false);
            return result;
        }

        /// <summary>
        /// Parses the date value with the supplied formats.
        /// </summary>
        /// <param name="value">The date value to parse.</param>
        /// <param name="format">A specific format to use for parsing.</param>
        /// <param name="assumeLocal">Indicates the value should be parsed as a local date if it is missing
        /// time-zone information.</param>
        /// <param name="useCache">Indicates the value should be cached for future attempts to parse.</param>
        /// <param name="isCultureInvariant">Indicates the culture requested should be assumed invariant</param>
        public FlexibleDateTime ParseWithFormatList(string value, string format, bool assumeLocal, bool useCache, bool isCultureInvariant, System.Globalization.CultureInfo c, bool jsonFormat, bool isODataFormat)
        {
            FlexibleDateTime result = null;

            // With no format the call behaves exactly like ParseAutoDetect.
            if (!StringUtil.IsNullOrEmpty(format))
            {
                string[] formats = null;

                // jsonFormat keeps the whole string as one pattern, so a ';' inside it is not
                // treated as a separator; otherwise the text is split on ';' into an ordered list.
                if (jsonFormat)
                {
                    formats = new string[] { format };
                }
                else
                {
                    formats = StringUtil.Split(format, true, ';');
                }

                result = this.ParseWithFormatArray(value, formats, assumeLocal, useCache, isCultureInvariant, c, isODataFormat);
            }
            else
            {
                result = this.ParseAutoDetect(value, assumeLocal, c);
            }

            return result;
        }

        /// <summary>
        /// Parses the date value with a specific set of formats to try in order, until one succeeds.
        /// </summary>
        /// <param name="value">The date value to parse.</param>
        /// <param name="format">The prioritized array of formats to test the specified value against.</param>
        /// <param name="assumeLocal">Indicates the value should be parsed as a local date if it is missing
        /// time-zone information.</param>
        /// <param name="useCache">Indicates the value should be cached for future attempts to parse.</param>
        /// <param name="isCultureInvariant">Indicates the culture requested should be assumed invariant</param>
        public FlexibleDateTime ParseWithFormatArray(string value, string[] format, bool assumeLocal, bool useCache, bool isCultureInvariant, System.Globalization.CultureInfo c, bool isODataFormat)
        {
            // Raw length for the cache, raw text for the fallback and normalized text for the
            // attempts, the same split as in ParseDelimitedFormats.
            int length = value.Length;
            string originalValue = value;
            value = FlexibleDateTime.NormalizeDateText(value);
            FlexibleDateTime parsed = null;
            MessageException exception = null;

            // A null array goes straight to auto-detect; an empty array does the same after an
            // empty loop.
            if (format != null)
            {
                // Entries are tried in array order and the first match wins.
                for (int id = 0; id < format.Length; ++id)
                {
                    try
                    {
                        string fmt = format[id];
                        if (fmt.Equals("UNIX") || fmt.Equals("UNIXMILIS") || fmt.Equals("TICKS") || fmt.Equals("FILETICKS"))
                        {
                            bool isNumber = StringUtil.IsNumeric(value, true);
                            // When the first check rejects the text and it begins with a sign, the
                            // remainder is checked, so "-86400" can still be read as a count.
                            if (!isNumber && value.Length > 1 && (value.IndexOf('-') == 0 || (value.IndexOf('+') == 0)))
                            {
                                isNumber = StringUtil.IsNumeric(StringUtil2.Substring(value, 1), true);
                            }

                            // Non-numeric text skips only this entry.
                            if (!isNumber)
                            {
                                exception = new MessageException("Error parsing Date value [" + value + "].");
                                continue;
                            }

                            // Same 0.5 test and magnitude windows as ParseDelimitedFormats, but
                            // local conversion follows isODataFormat instead of jsonFormat.
                            double v = StringUtil.ParseDouble(value, 0.5, System.Globalization.CultureInfo.InvariantCulture);

                            if (v != 0.5)
                            {
                                if (fmt.Equals("UNIX") && (long)v < 10000000000L)
                                {
                                    // Seconds since the epoch; converted to local time unless
                                    // isODataFormat is set.
                                    parsed = FlexibleDateTime.FromUnixSeconds((long)v, !isODataFormat);
                                }
                                else if (fmt.Equals("UNIXMILIS") && (long)v < 10000000000000L)
                                {
                                    parsed = FlexibleDateTime.FromUnixMilliseconds((long)v, !isODataFormat);
                                }
                                else if (fmt.Equals("TICKS") && (long)v > 500000000000000000L)
                                {
                                    parsed = FlexibleDateTime.FromTicks((long)v, !isODataFormat);
                                }
                                else if (fmt.Equals("FILETICKS") && (long)v > 50000000000000000L && ((long)v < 200000000000000000L))
                                {
                                    parsed = new FlexibleDateTime((long)v, true);
                                }

                                if (parsed != null)
                                    return parsed;
                            }

                            // A number outside every window moves on to the next entry without
                            // trying it as a pattern.
                            continue;
                        }
                        else if (fmt.Equals("ODATA"))
                        {
                            // Only text containing "Date(" is handed to FromODataDate, which
                            // returns a local-time value even when its own parse fails.
                            if (!StringUtil.IsNullOrEmpty(value) && value.IndexOf("Date(") > -1)
                            {
                                FlexibleDateTime dv = FlexibleDateTime.FromODataDate(value, false);
                                return dv;
                            }
                        }
                        else
                        {
                            DateTime result;

                            // TryParseExact reports a mismatch without an exception, so a failing
                            // pattern simply continues. assumeLocal gives AssumeUniversal as
                            // elsewhere; otherwise AssumeLocal gives offset-less text Kind Local,
                            // where ParseDelimitedFormats leaves it Unspecified.
                            if (assumeLocal)
                            {
                                if (System.DateTime.TryParseExact(value, fmt, c, System.Globalization.DateTimeStyles.AssumeUniversal, out result) == false)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (System.DateTime.TryParseExact(value, fmt, c, System.Globalization.DateTimeStyles.AssumeLocal, out result) == false)
                                {
                                    continue;
                                }
                            }

                            // Wraps the parsed DateTime with the Kind TryParseExact gave it.
                            parsed = new FlexibleDateTime(result);

                            if (parsed != null)
                            {
                                // Cached under the raw length; break leaves parsed set, so the
                                // fallback below is skipped.
                                FlexibleDateTime.CacheFormat(length, fmt);
                                break;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        // Reached only when an entry throws, such as a null entry or a count that
                        // DateTime cannot represent; the loop continues with the next entry.
                        exception = new MessageException("Error parsing the Date value [" + value + "].");
                    }
                }
            }

            // As in ParseDelimitedFormats, only when no format succeeds does the code fall back to
            // auto-detect.
            if (parsed == null)
            {
                // Fallback on the raw text through the receiver's ParseAutoDetect, which throws
                // MessageException if nothing fits.
                FlexibleDateTime dv = this.ParseAutoDetect(originalValue, assumeLocal, c);
                return dv;
            }

            return parsed;
        }

        #endregion

        #endregion

        #region New Date

        /// <summary>
        /// Get date instance initialized with the current day.
        /// </summary>
        public static FlexibleDateTime Now()
        {
            // Same as the parameterless constructor: DateTime.Now with Kind Local.
            FlexibleDateTime o = new FlexibleDateTime();
            return o;
        }

        /// <summary>
        /// Get date instance initialized with the UTC date.
        /// </summary>
        public static FlexibleDateTime UtcNow()
        {
            // Builds a local Now and converts it through ToUtc, giving a new instance with Kind
            // Utc.
            FlexibleDateTime f = new FlexibleDateTime().ToUtc();
            return f;
        }
        #endregion

        #region Leap Year Calculation

        /// <summary>
        /// Based on the passed year indicates if the year is a leap year
        /// </summary>
        /// <param name="year">The year to test if the current year is a leap year</param>
        public static bool IsLeapYearChecked(int year)
        {
            bool isLeapBool;

            // The range check runs first so an out-of-range year raises MessageException rather
            // than the ArgumentOutOfRangeException DateTime.IsLeapYear would throw. Example: 2000
            // gives true and 1900 false.
            if (year < 1 || year > 9999)
            {
                throw new MessageException("The year is out of range. (0 < year < 9999)");
            }

            isLeapBool = System.DateTime.IsLeapYear(year);

            return isLeapBool;
        }

        #endregion

        #region Add

        /// <summary>
        /// Adds (or subtracts) days to the date value provided by the instance's time component.
        /// </summary>
        public void AddDays(int value)
        {
            // Instances are mutable: each Add method replaces dateValue in place and returns
            // nothing. Results beyond DateTime.MinValue or MaxValue throw
            // ArgumentOutOfRangeException and leave the value unchanged.
            dateValue = dateValue.AddDays((double)value);
        }

        /// <summary>
        /// Adds (or subtracts) hours to the date value provided by the instance's time component.
        /// </summary>
        public void AddHours(int value)
        {
            // Whole hours added to the clock reading; the Kind is kept and no daylight-saving
            // adjustment is made, because DateTime arithmetic works on ticks.
            dateValue = dateValue.AddHours((double)value);
        }

        /// <summary>
        /// Adds (or subtracts) milliseconds to the date value provided by the instance's
        /// time component.
        /// </summary>
        public void AddMilliseconds(int value)
        {
            // The int range limits this to about ±24.8 days (2,147,483,647 ms);
            // AddMillisecondsLong covers larger spans such as Unix millisecond counts.
            dateValue = dateValue.AddMilliseconds((double)value);
        }

        /// <summary>
        /// Adds (or subtracts) milliseconds to the date value provided by the instance's
        /// time component.
        /// </summary>
        public void AddMillisecondsLong(long value)
        {
            // FromUnixMilliseconds uses this to move from the epoch, so negative values give times
            // before 1970.
            dateValue = dateValue.AddMilliseconds((double)value);
        }

        /// <summary>
        /// Adds (or subtracts) minutes to the date value provided by the instance's time component.
        /// </summary>
        public void AddMinutes(int value)
        {
            // Negative values move backwards: -90 from 01:00 gives 23:30 on the previous day.
            dateValue = dateValue.AddMinutes((double)value);
        }

        /// <summary>
        /// Adds (or subtracts) months to the date value provided by the instance's time component.
        /// </summary>
        public void AddMonths(int value)
        {
            // AddMonths clamps to the last valid day: January 31 plus one month gives February 28,
            // or 29 in a leap year.
            dateValue = dateValue.AddMonths(value);
        }

        /// <summary>
        /// Adds (or subtracts) seconds to the date value provided by the instance's time component.
        /// </summary>
        public void AddSeconds(int value)
        {
            // Seconds as an int; AddSecondsLong takes larger counts.
            dateValue = dateValue.AddSeconds((double)value);
        }

        /// <summary>
        /// Adds (or subtracts) seconds to the date value provided by the instance's time component.
        /// </summary>
        public void AddSecondsLong(long value)
        {
            // Long form for spans beyond the int range of seconds, roughly 68 years.
            dateValue = dateValue.AddSeconds((double)value);
        }

        /// <summary>
        /// Adds (or subtracts) years to the date value provided by the instance's time component.
        /// </summary>
        public void AddYears(int value)
        {
            // February 29 plus one year becomes February 28.
            dateValue = dateValue.AddYears(value);
        }

        #endregion

        #region Comparison

        /// <summary>
        /// Compares this instance to another value instance.
        /// </summary>
        public int CompareValues(FlexibleDateTime value)
        {
            int result;
            // DateTime.CompareTo compares ticks only, so a Utc and a Local value with the same
            // clock reading compare as equal although they are different instants. Returns
            // negative, zero or positive; a null argument throws NullReferenceException.
            result = dateValue.CompareTo(value.dateValue);
            return result;
        }

        /// <summary>
        /// Compares this instance to another value instance.
        /// </summary>
        public bool IsEqualTo(FlexibleDateTime value)
        {
            bool equalsBool;
            // Also a tick-only comparison; Kind is ignored.
            equalsBool = dateValue.Equals(value.dateValue);
            return equalsBool;
        }

        /// <summary>
        /// Returns the difference in units specified between this instance and the date value passed as a parameter.
        /// </summary>
        public long DifferenceIn(FlexibleDateTime value, int interval)
        {
            System.TimeSpan dt;
            long diffValue = 0L;

            // dt is this minus value, so a later receiver gives positive results. Codes 6 to 8
            // compare calendar fields and ignore time of day, the other codes use the elapsed
            // span; any unlisted code throws MessageException.
            dt = dateValue.Subtract(value.dateValue);
            switch (interval)
            {
                case 8:
                    // Field difference only: a January 1 receiver against the preceding December
                    // 31 counts as one year though they are a day apart.
                    diffValue = this.GetYear() - value.GetYear();
                    break;
                case 7:
                    // Quarter difference plus four per year. Example: receiver in January (Q1),
                    // value in the preceding November (Q4): (1 − 4) + 4 = 1.
                    diffValue = (this.GetQuarter() - value.GetQuarter()) + ((this.GetYear() - value.GetYear()) * 4);
                    break;
                case 6:
                    // Example: January against the preceding December gives (1 − 12) + 12 = 1,
                    // regardless of the day of month.
                    diffValue = (this.GetMonth() - value.GetMonth()) + ((this.GetYear() - value.GetYear()) * 12);
                    break;
                case 5://DateInterval.Week:
                    // Whole days divided by 7 truncates toward zero; a forward span gets one extra
                    // week when the receiver's weekday number (Sunday 0) is lower than the
                    // value's, which means the span crosses a Sunday. Example: value on Friday,
                    // receiver the next Wednesday, 5 days: 5 / 7 = 0, Wednesday 3 is below Friday
                    // 5, result 1.
                    if (dt.TotalDays > 0 && this.GetDayOfWeek() < value.GetDayOfWeek())
                    {
                        diffValue = ((long)dt.TotalDays / 7) + 1;
                    }
                    else if (dt.TotalDays < 0 && this.GetDayOfWeek() > value.GetDayOfWeek())
                    {
                        // Mirror case for backward spans: receiver on Friday and value the
                        // following Wednesday give −5 days, 0 − 1 = −1.
                        diffValue = ((long)dt.TotalDays / 7) - 1;
                    }
                    else
                    {
                        diffValue = (long)dt.TotalDays / 7;
                    }
                    break;
                case 0://DateInterval.Day:
                    // The cast truncates toward zero: 1.9 days gives 1 and −1.9 gives −1; the
                    // hour, minute, second and millisecond cases behave the same way.
                    diffValue = (long)dt.TotalDays;
                    break;
                case 1://DateInterval.Hour:
                    diffValue = (long)dt.TotalHours;
                    break;
                case 2://DateInterval.Minute:
                    diffValue = (long)dt.TotalMinutes;
                    break;
                case 3://DateInterval.Second:
                    diffValue = (long)dt.TotalSeconds;
                    break;
                case 4://DateInterval.Millisecond:
                    diffValue = (long)dt.TotalMilliseconds;
                    break;
                default:
                    throw new MessageException("An unsupported interval type was specified.");
            }
            return diffValue;

        }

        #endregion

        #region Format

        /// <summary>
        /// Returns a formatted string of the date provided by the instance, based on the provided format string.
        /// </summary>
        public virtual string Format(string format)
        {
            // Invariant culture, assumeLocal false and no zone. It is virtual, and ToString and
            // FormatShortDate call it, so an override changes their output too.
            string fd = this.FormatInvariant(format, false);
            return fd;
        }

        /// <summary>
        /// Passes a null zone, so FormatWithZoneId takes its plain DateTime branch.
        /// </summary>
        public string FormatCulture(string format, bool assumeLocal, System.Globalization.CultureInfo c)
        {
            string fd = this.FormatWithZoneId(format, assumeLocal, c, null);
            return fd;
        }

        /// <summary>
        /// Returns a formatted string of the date provided by the instance, based on the provided format string.
        /// </summary>
        public string FormatWithZoneId(string format, bool assumeLocal, System.Globalization.CultureInfo c, string timezone)
        {
            // An empty format picks a default by assumeLocal before any of the special names below
            // are checked.
            if (StringUtil.IsNullOrEmpty(format))
            {
                if (assumeLocal)
                {
                    format = UtcDateFormat;
                }
                else
                {
                    format = DefaultDateFormat;
                }
            }

            // file, in any case, returns the UTC file time as a number string, ignoring culture
            // and zone.
            if (StringUtil.EqualsIgnoreCase(format, "file"))
            {
                return StringUtil.LongToString(dateValue.ToUniversalTime().ToFileTimeUtc());
            }
            else if (StringUtil.EqualsIgnoreCase(format, "r") || format.Equals("u") || assumeLocal)
            {
                return dateValue.ToUniversalTime().ToString(format);
            }
            else if (StringUtil.EqualsIgnoreCase(format, "UNIX"))
            {
                // Whole seconds since the epoch as text; a value of 1970-01-02 00:00 UTC gives
                // "86400".
                return string.Concat(this.GetUnixSeconds());
            }
            else if (StringUtil.EqualsIgnoreCase(format, "UNIXMILIS"))
            {
                // Milliseconds since the epoch as text; the same value gives "86400000".
                return string.Concat(this.GetUnixMilliseconds());
            }

            // With a zone name, the value is shifted field by field to that zone's offset and
            // printed as a DateTimeOffset.
            if (!StringUtil.IsNullOrEmpty(timezone))
            {
                // The implicit conversion gives a Utc value offset zero and a Local or Unspecified
                // value the machine's offset.
                DateTimeOffset time = dateValue;
                // A trailing z asks for the offset to be printed, so a Utc value is first made
                // local; a trailing Z on a non-Utc value makes it UTC. The check ignores trailing
                // spaces and is case-sensitive.
                if (dateValue.Kind == DateTimeKind.Utc && format.TrimEnd().EndsWith("z"))
                {
                    time = dateValue.ToLocalTime();
                }
                else if (dateValue.Kind != DateTimeKind.Utc && format.TrimEnd().EndsWith("Z"))
                {
                    time = dateValue.ToUniversalTime();
                }

                // FindTimeZone throws MessageException when the name matches no system zone,
                // either directly or through the id map.
                TimeZoneInfo zone = FindTimeZone(timezone);
                // Both offsets are taken at the instant being formatted, so each zone's
                // daylight-saving rules apply for that date.
                TimeSpan offset = zone.GetUtcOffset(time);
                TimeSpan currOffset = TimeZoneInfo.Local.GetUtcOffset(time);

                // A zero offset on time means the value is still UTC after the conversion
                // above, so the source offset is zero.
                if (time.Offset == TimeSpan.Zero)
                {
                    currOffset = TimeZoneInfo.Utc.GetUtcOffset(time);
                }

                // Each field is shifted by removing the source offset's part and adding the
                // target's part; carries are fixed below from milliseconds up to months. Example:
                // 10:45 UTC for a +05:30 zone gives minutes 45 + 30 = 75 and hours 10 + 5 = 15,
                // which the carry steps turn into 16:15.
                int newOffsetMillis = time.Millisecond - currOffset.Milliseconds + offset.Milliseconds;
                int newOffsetSeconds = time.Second - currOffset.Seconds + offset.Seconds;
                int newOffsetMinutes = time.Minute - currOffset.Minutes + offset.Minutes;
                int newOffsetHours = time.Hour - currOffset.Hours + offset.Hours;
                int newOffsetDays = time.Day - currOffset.Days + offset.Days;
                int offsetMonths = time.Month;
                int offsetYears = time.Year;

                // The extra branch is needed because C# division and remainder truncate toward
                // zero: −1 / 1000 is 0 and −1 % 1000 is −1, so the remainder is raised by 1000 and
                // one second is borrowed.
                if (newOffsetMillis >= 1000 || newOffsetMillis < 0)
                {
                    newOffsetSeconds += (newOffsetMillis / 1000);
                    newOffsetMillis %= 1000;
                    if (newOffsetMillis < 0)
                    {
                        newOffsetMillis = 1000 + newOffsetMillis;
                        newOffsetSeconds -= 1;
                    }
                }
                // Same carry pattern for seconds: 75 becomes one extra minute and 15, −5 becomes
                // 55 with one minute borrowed.
                if (newOffsetSeconds >= 60 || newOffsetSeconds < 0)
                {
                    newOffsetMinutes += (newOffsetSeconds / 60);
                    newOffsetSeconds %= 60;
                    if (newOffsetSeconds < 0)
                    {
                        newOffsetSeconds = 60 + newOffsetSeconds;
                        newOffsetMinutes -= 1;
                    }
                }
                // Minute carry; e.g. 75 minutes add one hour and leave 15.
                if (newOffsetMinutes >= 60 || newOffsetMinutes < 0)
                {
                    newOffsetHours += (newOffsetMinutes / 60);
                    newOffsetMinutes %= 60;
                    if (newOffsetMinutes < 0)
                    {
                        newOffsetMinutes = 60 + newOffsetMinutes;
                        newOffsetHours -= 1;
                    }
                }
                // Example: 00:10 on a +01:00 local value formatted for a UTC zone gives hours 0 −
                // 1 + 0 = −1; −1 / 24 is 0 and −1 % 24 is −1, so hours become 23 and one day is
                // borrowed.
                if (newOffsetHours >= 24 || newOffsetHours < 0)
                {
                    newOffsetDays += (newOffsetHours / 24);
                    newOffsetHours %= 24;
                    if (newOffsetHours < 0)
                    {
                        newOffsetHours = 24 + newOffsetHours;
                        newOffsetDays -= 1;
                    }
                }
                // Day overflow and underflow are fixed against real month lengths; days from 2 to
                // 28 are valid in every month and skip the checks. Example: January 31 at 23:30
                // UTC for a +02:00 zone gives hour 25, then day 32, which becomes February 1.
                if (newOffsetDays >= 29 || newOffsetDays < 1)
                {
                    // Months 1 to 11 roll into the next month on day 1; February's limit depends
                    // on IsLeapYearChecked for the value's year.
                    if ((offsetMonths == 1 && newOffsetDays > 31)
                        || (offsetMonths == 2 && newOffsetDays > ((IsLeapYearChecked(offsetYears)) ? 29 : 28))
                        || (offsetMonths == 3 && newOffsetDays > 31)
                        || (offsetMonths == 4 && newOffsetDays > 30)
                        || (offsetMonths == 5 && newOffsetDays > 31)
                        || (offsetMonths == 6 && newOffsetDays > 30)
                        || (offsetMonths == 7 && newOffsetDays > 31)
                        || (offsetMonths == 8 && newOffsetDays > 31)
                        || (offsetMonths == 9 && newOffsetDays > 30)
                        || (offsetMonths == 10 && newOffsetDays > 31)
                        || (offsetMonths == 11 && newOffsetDays > 30))
                    {
                        offsetMonths += 1;
                        newOffsetDays = 1;
                    }
                    else if (offsetMonths == 12 && newOffsetDays > 31)
                    {
                        // December rolls into January of the next year.
                        offsetMonths = 1;
                        newOffsetDays = 1;
                        offsetYears += 1;
                    }
                    else if (newOffsetDays < 1)
                    {
                        // Day 0 or less borrows from the previous month: the listed months follow
                        // a 31-day month (January follows December), so the day becomes 31; March
                        // follows February; the remaining months follow 30-day months.
                        if (offsetMonths == 2
                            || offsetMonths == 4
                            || offsetMonths == 6
                            || offsetMonths == 8
                            || offsetMonths == 9
                            || offsetMonths == 11
                            || offsetMonths == 1)
                        {
                            newOffsetDays = 31;
                        }
                        else
                        {
                            if (offsetMonths == 3)
                            {
                                // Example: March 1 at 00:30 UTC for a −05:00 zone gives day 0,
                                // which becomes 0 + 28, February 28, or 29 in a leap year.
                                newOffsetDays = newOffsetDays + ((IsLeapYearChecked(offsetYears)) ? 29 : 28);
                            }
                            else
                            {
                                newOffsetDays = 30;
                            }
                        }

                        // January borrows from December of the previous year.
                        if (offsetMonths == 1)
                        {
                            offsetYears -= 1;
                            offsetMonths = 12;
                        }
                        else
                        {
                            offsetMonths -= 1;
                        }

                    }
                }

                // The DateTimeOffset constructor checks that the rebuilt parts form a valid date
                // and time and throws ArgumentOutOfRangeException if not; carrying the target
                // offset makes zzz print that zone's offset.
                time = new DateTimeOffset(offsetYears, offsetMonths, newOffsetDays, newOffsetHours, newOffsetMinutes, newOffsetSeconds, newOffsetMillis, offset);

                // A null culture falls back to the one-argument ToString, which uses the current
                // culture.
                if (c != null)
                {
                    return time.ToString(format, c);
                }
                return time.ToString(format);
            }
            else
            {
                // No zone: the same z/Z conversion as above, then plain DateTime formatting; for a
                // Local value zzz prints the machine offset.
                DateTime time = dateValue;
                if (dateValue.Kind == DateTimeKind.Utc && format.TrimEnd().EndsWith("z"))
                {
                    time = dateValue.ToLocalTime();
                }
                else if (dateValue.Kind != DateTimeKind.Utc && format.TrimEnd().EndsWith("Z"))
                {
                    time = dateValue.ToUniversalTime();
                }

                if (c != null)
                {
                    return time.ToString(format, c);
                }
                return time.ToString(format);
            }            
        }

        /// <summary>
        /// Returns a formatted string of the date provided by the instance, based on the provided format string.
        /// </summary>
        public string FormatInvariant(string format, bool assumeLocal)
        {
            // Culture fixed to invariant and no zone; Format reaches FormatWithZoneId through here
            // and FormatCulture.
            string s = this.FormatCulture(format, assumeLocal, System.Globalization.CultureInfo.InvariantCulture);
            return s;
        }

        public override string ToString()
        {
            // Goes through the virtual Format with the ISO-like default; a Local value on a +01:00
            // machine prints as date, T, time and +01:00.
            string s = this.Format(DefaultDateFormat);
            return s;
        }
        #endregion

        #region Miscellaneous

        /// <summary>
        /// Returns another instance with this date value adjusted to UTC.
        /// </summary>
        public virtual FlexibleDateTime ToUtc()
        {
            // A null zone makes ToTimeZone treat the value as local time unless it is already Utc.
            FlexibleDateTime dv = this.ToTimeZone(null);
            return dv;
        }

        /// <summary>
        /// Returns another date instance adjusted to UTC, reading the current value
        /// in the given timezone, or as local time when none is given.
        /// </summary>
        public FlexibleDateTime ToTimeZone(object tz)
        {
            System.DateTime date;
            FlexibleDateTime dv;
            // tz must be a TimeZoneInfo; any other type throws InvalidCastException at the cast
            // below.
            if (tz != null)
            {
                // The Kind is cleared first because ConvertTimeToUtc throws when a Local value is
                // paired with a zone other than the local one, or a Utc value with a non-UTC zone.
                // The clock reading is then taken as a time in tz: 12:00 in a +02:00 zone gives
                // 10:00 with Kind Utc.
                date = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(dateValue, DateTimeKind.Unspecified), (TimeZoneInfo)tz);
            }
            else
            {
                // Utc values come back unchanged; Local and Unspecified ones are shifted by the
                // machine offset.
                date = dateValue.ToUniversalTime();
            }

            // A new instance is returned and the receiver keeps its value.
            dv = new FlexibleDateTime(date);
            return dv;
        }

        /// <summary>
        /// Returns another date instance adjusted to local time, provided the
        /// current instance is adjusted for UTC timezone.
        /// </summary>
        public FlexibleDateTime ToLocal()
        {
            // ToLocalTime treats an Unspecified value as UTC and leaves a Local value unchanged,
            // so only Utc and Unspecified inputs are shifted.
            System.DateTime date = dateValue.ToLocalTime();
            FlexibleDateTime d = new FlexibleDateTime(date);
            FlexibleDateTime dv = d;
            return dv;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns another date instance that adjusts to a specific UTC offset.
        /// </summary>
        public FlexibleDateTime ToOffset(int hour, int minute, int second)
        {
            // The machine offset is taken for the current moment rather than for the stored date.
            System.TimeSpan currentOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now);
            System.TimeSpan targetOffset = new System.TimeSpan(0, hour, minute, second, 0);
            // The stored value is moved by the machine offset minus the target offset. Example:
            // machine at +02:00 and arguments (−5, 0, 0) give 2 − (−5) = 7 hours, added to the
            // value; the Kind is kept.
            System.TimeSpan difference = currentOffset - targetOffset;
            FlexibleDateTime dv = new FlexibleDateTime(dateValue.Add(difference));
            return dv;
        }

        /// <summary>
        /// Returns a formatted date representing the current date value using
        /// the "d" format flag.
        /// </summary>
        public string FormatShortDate()
        {
            // Short date through the virtual Format with the invariant culture, giving the
            // MM/dd/yyyy shape unless Format is overridden.
            string fD = this.Format("d");
            return fD;
        }

        /// <summary>
        /// Returns the number of ticks since the start of the calendar (DateTime.MinValue)
        /// </summary>
        public long GetTicks()
        {
            // Ticks ignore Kind, so a Utc and a Local value with the same reading return the same
            // count.
            long ticks = dateValue.Ticks;
            return ticks;
        }

        /// <summary>
        /// Returns the year of the date value
        /// </summary>
        public int GetYear()
        {
            int year = dateValue.Year;
            return year;
        }

        /// <summary>
        /// Returns the ISO week-numbering year of the date value.
        /// </summary>
        public int GetIsoYear()
        {
            // Copies by ticks so the AddDays below leaves this instance alone; the copy has Kind
            // Unspecified, which the day arithmetic does not use.
            FlexibleDateTime tempDate = new FlexibleDateTime(this.GetTicks());
            // Moves to the Thursday of the same Monday-based week, and that Thursday's year is the
            // ISO year. Example: a Monday on December 30 moves 3 days to Thursday January 2, so
            // the ISO year is the next year.
            tempDate.AddDays(4 - tempDate.GetIsoDayOfWeek());
            int ye = tempDate.GetYear();

            return ye;
        }

        /// <summary>
        /// Returns the quarter represented by the date value.
        /// </summary>
        public int GetQuarter()
        {
            int month = this.GetMonth();
            int rv;

            // Months 10–12 give 4, 7–9 give 3, 4–6 give 2 and 1–3 give 1; August gives 3.
            if (month >= 10)
            {
                rv = 4;
            }
            else if (month >= 7)
            {
                rv = 3;
            }
            else if (month >= 4)
            {
                rv = 2;
            }
            else
            {
                rv = 1;
            }

            return rv;
        }

        /// <summary>
        /// Returns the month of the date value.
        /// </summary>
        public int GetMonth()
        {
            int month = dateValue.Month;
            return month;
        }

        /// <summary>
        /// Returns the day of the date value.
        /// </summary>
        public int GetDay()
        {
            int day = dateValue.Day;
            return day;
        }

        /// <summary>
        /// Returns the day of the week of the date value, with Sunday as 0.
        /// </summary>
        public int GetDayOfWeek()
        {
            // Enum values run Sunday 0 to Saturday 6; the week case of DifferenceIn compares these
            // numbers directly.
            int dow = (int)dateValue.DayOfWeek;
            return dow; 
        }

        /// <summary>
        /// Returns the ISO representation of weekday
        /// </summary>
        public int GetIsoDayOfWeek()
        {
            int iw = this.GetDayOfWeek();
            int rv;
            // Only Sunday changes, to 7, giving Monday 1 through Sunday 7 for the ISO week and
            // year calculations.
            if (iw == 0)
            {
                iw = 7;
            }
            rv = iw;

            return rv;
        }

        /// <summary>
        /// Returns the week of the year, counting full weeks starting on Sunday.
        /// </summary>
        public int GetWeekOfYear()
        {
            // Uses the current culture's calendar, not the invariant one. With FirstFullWeek and
            // Sunday, days before the first Sunday of the year get a week number counted in the
            // previous year; in a year whose January 1 is a Wednesday, January 1 to 4 are such
            // days.
            int iwk = System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(dateValue, CalendarWeekRule.FirstFullWeek, DayOfWeek.Sunday);
            return iwk;
        }

        /// <summary>
        /// Returns the ISO week of the year.
        /// </summary>
        public int GetIsoWeek()
        {
            // Provisional ISO week before the year-boundary cases. Example: a Wednesday January 1
            // is day 1 with weekday 3: (1 − 3 + 10) / 7 = 1.
            int w = (this.GetDayOfYear() - this.GetIsoDayOfWeek() + 10) / 7;
            FlexibleDateTime tempD;
            int rvalue;
            // 0 means the date belongs to the last ISO week of the previous year. Example: a
            // Friday January 1 gives (1 − 5 + 10) / 7 = 0; the preceding December 31 is a
            // Thursday, day 366 in a leap year, giving (366 − 4 + 10) / 7 = 53.
            if (w == 0)
            {
                // last year, recurse 1
                tempD = new FlexibleDateTime(this.GetYear() - 1, 12, 31, 0, 0, 0);
                // December 31 is day 365 or 366, so the recursive call yields at least (365 − 7 +
                // 10) / 7 = 52 and never comes back to this branch.
                rvalue = tempD.GetIsoWeek();
            }
            else if (w == 53)
            {
                // the week belongs to the next ISO year
                if (this.GetIsoYear() != this.GetYear())
                {
                    // A provisional 53 whose ISO year is the next year is week 1. Example: a
                    // Monday December 30 in a leap year is day 365: (365 − 1 + 10) / 7 = 53, but
                    // its Thursday falls in January.
                    rvalue = 1;
                }
                else
                {
                    rvalue = w;
                }
            }
            else
            {
                rvalue = w;
            }
            return rvalue;
        }

        /// <summary>
        /// Returns the numerical day of the year for this day 1-366
        /// </summary>
        public int GetDayOfYear()
        {
            int d = dateValue.DayOfYear;
            return d;
        }

        /// <summary>
        /// Returns the days of the month represented by the date value
        /// </summary>
        public int GetDaysInMonth()
        {
            // Uses the value's own year, so February gives 29 in a leap year.
            int daysInMonth = System.DateTime.DaysInMonth(dateValue.Year, dateValue.Month);
            return daysInMonth;
        }

        /// <summary>
        /// Returns the hour of the date value.
        /// </summary>
        public int GetHour()
        {
            int hour = dateValue.Hour;
            return hour;
        }

        /// <summary>
        /// Returns the minute of the date value
        /// </summary>
        public int GetMinute()
        {
            int minute = dateValue.Minute;
            return minute;
        }

        /// <summary>
        /// Returns the second of the date value.
        /// </summary>
        public int GetSecond()
        {
            int second = dateValue.Second;
            return second;
        }

        /// <summary>
        /// Returns the millisecond of the date value.
        /// </summary>
        public int GetMillisecond()
        {
            int millis = dateValue.Millisecond;
            return millis;
        }


        /// <summary>
        /// Gets the physical date instance.
        /// </summary>
        public System.DateTime ToDateTime()
        {
            // DateTime is a value type, so the caller gets a copy, Kind included; changing it does
            // not affect this instance.
            System.DateTime date = dateValue;
            return date;
        }

        /// <summary>
        /// Sets a user-supplied identifier for the date in question.
        /// </summary>
        public void SetTag(int value)
        {
            tag = value;
        }

        /// <summary>
        /// Gets a user-supplied identifier for the date in question.
        /// </summary>
        public int GetTag()
        {
            int value = tag;
            return value;
        }

        #endregion

        #region Internal

        /// <summary>
        /// Replaces trailing timezone abbreviations with numeric UTC offsets so the value can be parsed.
        /// </summary>
        private static string NormalizeDateText(string strDate)
        {
            // Null and empty come back unchanged; ParseAutoDetect rejects them before calling
            // this, while the format-list parsers do not.
            if (StringUtil.IsNullOrEmpty(strDate))
            {
                return strDate;
            }

            // Surrounding whitespace is always removed, even when nothing else changes.
            strDate = strDate.Trim();

            // Only text ending in a letter can carry an abbreviation; anything else, such as text
            // ending in a digit or ')', returns here trimmed.
            if (strDate.Length == 0 || !char.IsLetter(strDate[strDate.Length - 1]))
            {
                return strDate;
            }

            // The table lookup only runs on text longer than 12 characters; shorter text goes
            // straight to the fixed list below.
            if (strDate.Length > 12)
            {
                // The last four characters are looked up first and then the last three, so both
                // four-letter keys such as AEST and three-letter keys such as PST can match; for a
                // three-letter zone the four-character tail includes the space before it.
                string zone = StringUtil2.Substring(strDate, strDate.Length - 4);
                object offset = ZoneAbbreviationOffsets.GetItem(zone);
                if (offset == null)
                {
                    zone = StringUtil2.Substring(zone, 1);
                    offset = ZoneAbbreviationOffsets.GetItem(zone);
                }
                if (offset != null)
                {
                    // Replace swaps every occurrence of the matched letters in the text, not only
                    // the tail. Example: "Mon 10:00:00 PST" (16 characters) becomes "Mon 10:00:00
                    // -0800".
                    strDate = strDate.Replace(zone, string.Concat(offset));
                }
            }

            // After a replacement the text ends in a digit, so the range test below returns at
            // once; the fixed list only handles text the table step left alone.
            char[] chars = strDate.ToUpperInvariant().ToCharArray();
            int length = chars.Length;

            // The upper-cased last character must lie between '@' and 'Z'; letters outside that
            // range, such as accented ones, end the method here.
            if (length == 0 || chars[length - 1] < '@' || chars[length - 1] > 'Z')
            {
                return strDate;
            }

            char last = chars[length - 1];

            // Single-letter zones need a space right before them; the space is kept and the letter
            // is replaced by a ±hh:mm offset. Example: "10:00:00 Z" (10 characters, so the table
            // step was skipped) becomes "10:00:00 +00:00".
            if (length >= 2 && chars[length - 2] == ' ')
            {
                // military single-letter zones
                if (last == 'Z')
                {
                    strDate = strDate.Substring(0, strDate.LastIndexOf(" Z") + 1) + "+00:00";
                }
                else if (last == 'A')
                {
                    strDate = strDate.Substring(0, strDate.LastIndexOf(" A") + 1) + "-01:00";
                }
                else if (last == 'M')
                {
                    strDate = strDate.Substring(0, strDate.LastIndexOf(" M") + 1) + "-12:00";
                }
                else if (last == 'N')
                {
                    strDate = strDate.Substring(0, strDate.LastIndexOf(" N") + 1) + "+01:00";
                }
                else if (last == 'Y')
                {
                    strDate = strDate.Substring(0, strDate.LastIndexOf(" Y") + 1) + "+12:00";
                }
            }
            else if (length >= 3 && chars[length - 3] == ' ')
            {
                // Two-letter UT after a space also becomes +00:00.
                if (last == 'T' && chars[length - 2] == 'U')
                {
                    strDate = strDate.Substring(0, strDate.LastIndexOf(" UT") + 1) + "+00:00";
                }
            }
            else if (length >= 4 && chars[length - 4] == ' ')
            {
                // Three-letter forms ending in T after a space: the first two letters pick the
                // zone. Example: "01:00:00 EST" is 12 characters, so the table step was skipped,
                // and it becomes "01:00:00 -05:00".
                if (last == 'T')
                {
                    char second = chars[length - 2];
                    char first = chars[length - 3];

                    if (second == 'M' && first == 'G')
                    {
                        strDate = strDate.Substring(0, strDate.LastIndexOf(" GMT") + 1) + "+00:00";
                    }
                    else if (second == 'S' && first == 'E')
                    {
                        strDate = strDate.Substring(0, strDate.LastIndexOf(" EST") + 1) + "-05:00";
                    }
                    else if (second == 'D' && first == 'E')
                    {
                        strDate = strDate.Substring(0, strDate.LastIndexOf(" EDT") + 1) + "-04:00";
                    }
                    else if (second == 'S' && first == 'C')
                    {
                        strDate = strDate.Substring(0, strDate.LastIndexOf(" CST") + 1) + "-06:00";
                    }
                    else if (second == 'D' && first == 'C')
                    {
                        strDate = strDate.Substring(0, strDate.LastIndexOf(" CDT") + 1) + "-05:00";
                    }
                    else if (second == 'S' && first == 'M')
                    {
                        strDate = strDate.Substring(0, strDate.LastIndexOf(" MST") + 1) + "-07:00";
                    }
                    else if (second == 'D' && first == 'M')
                    {
                        strDate = strDate.Substring(0, strDate.LastIndexOf(" MDT") + 1) + "-06:00";
                    }
                    else if (second == 'S' && first == 'P')
                    {
                        strDate = strDate.Substring(0, strDate.LastIndexOf(" PST") + 1) + "-08:00";
                    }
                    else if (second == 'D' && first == 'P')
                    {
                        strDate = strDate.Substring(0, strDate.LastIndexOf(" PDT") + 1) + "-07:00";
                    }
                }
            }

            return strDate;
        }

        /// <summary>
        /// Returns a date instance from a Unix-style epoch time.
        /// </summary>
        public static FlexibleDateTime FromUnixSeconds(long value, bool assumeLocal)
        {
            // Seconds are scaled to milliseconds, so 86400 and 86400000 give the same instant.
            FlexibleDateTime dv = FromUnixMilliseconds(value * 1000, assumeLocal);
            return dv;
        }

        /// <summary>
        /// Returns a date instance from a Unix-style epoch time with milliseconds.
        /// </summary>
        public static FlexibleDateTime FromUnixMilliseconds(long value, bool assumeLocal)
        {
            FlexibleDateTime dv = new FlexibleDateTime(1970, 1, 1, 0, 0, 0, 0);
            // The epoch is labelled Utc before adding, so the later ToLocalTime shifts it by the
            // machine offset instead of treating it as already local.
            dv.dateValue = System.DateTime.SpecifyKind(dv.dateValue, System.DateTimeKind.Utc);

            // Negative counts move before 1970; counts beyond DateTime's range throw
            // ArgumentOutOfRangeException.
            dv.AddMillisecondsLong(value);
            FlexibleDateTime dv2;
            // Without assumeLocal the result keeps Kind Utc.
            if (assumeLocal)
            {
                dv.dateValue = dv.dateValue.ToLocalTime();
            }
            dv2 = dv;
            return dv2;
        }

        public static FlexibleDateTime FromTicks(long value, bool assumeLocal)
        {
            // The ticks are read as a UTC reading: the (long, false) constructor gives Kind
            // Unspecified, which is relabelled Utc without any shift.
            FlexibleDateTime dv = new FlexibleDateTime(value, false);
            dv.dateValue = System.DateTime.SpecifyKind(dv.dateValue, System.DateTimeKind.Utc);
            FlexibleDateTime dv2;
            if (assumeLocal)
            {
                dv.dateValue = dv.dateValue.ToLocalTime();
            }
            dv2 = dv;

            return dv2;
        }

        public long GetUnixSeconds()
        {
            // Integer division truncates toward zero: −1500 ms gives −1, not −2.
            long tm = this.GetUnixMilliseconds() / 1000;
            return tm;
        }

        public long GetUnixMilliseconds()
        {
            // Local and Unspecified values are first converted to UTC with the machine offset;
            // fractions of a millisecond are dropped by the cast below.
            System.TimeSpan span = dateValue.ToUniversalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);

            long x = (long)span.TotalMilliseconds;
            return x;
        }

        public static FlexibleDateTime FromODataDate(string strDate, bool assumeLocal)
        {
            FlexibleDateTime value;

            try
            {
                string content = strDate;

                // Only the text after "Date(" up to the closing parenthesis is read; without
                // "Date(" the whole string is used.
                int pos = strDate.IndexOf("Date(");
                if (pos >= 0)
                {
                    content = StringUtil2.Substring(strDate, pos + 5, strDate.IndexOf(")"));
                }

                bool negative = false;

                // The zone sign is searched from the end, with + taking precedence over −.
                int tzPos = content.LastIndexOf('+');
                if (tzPos < 0)
                {
                    tzPos = content.LastIndexOf('-');
                }
                else
                {
                    // The flag marks that a + was found; below it only decides whether the sign
                    // character is skipped when the offset is read.
                    negative = true;
                }
                long epoch = 0L;
                // A sign at index 0 is the sign of the count itself, not a zone, so "-86400000" is
                // read whole as a negative count.
                if (tzPos > 0)
                {
                    epoch = StringUtil.ParseLong(StringUtil2.Substring(content, 0, tzPos), 0L);
                }
                else
                {
                    epoch = StringUtil.ParseLong(content, 0L);
                }

                epoch += 62135596800000L; // shift the epoch from 1970 to 0001
                epoch *= 10000L; // milliseconds to ticks

                // Example: "/Date(86400000)/" gives (86400000 + 62135596800000) × 10000 ticks,
                // which is 1970-01-02 00:00. assumeLocal only picks the Kind label, Local when
                // true and Utc when false, with no shift.
                value = new FlexibleDateTime(epoch, false, assumeLocal);
                if (tzPos > 0)
                {
                    // The offset text is read as hhmm and split into hours and minutes. For
                    // "+0130" this gives 1 hour and 30 minutes.
                    int tzValue = StringUtil.ParseInt(StringUtil2.Substring(content, negative ? tzPos + 1 : tzPos));
                    // A − sign stays in the text, so "-0130" gives −130, that is −1 hour and −30
                    // minutes; the offset is added to the reading, not subtracted.
                    value.AddHours(tzValue / 100);
                    value.AddMinutes(tzValue % 100);
                }
            }
            catch (System.Exception)
            {
                // Any failure, including a malformed offset, yields tick 0 labelled Utc instead of
                // an exception.
                value = new FlexibleDateTime(0L, false, false);
            }

            // Every path ends in ToLocalTime, so the result has Kind Local: a Utc label is shifted
            // by the machine offset, a Local one is left as is.
            value.dateValue = value.dateValue.ToLocalTime();
            FlexibleDateTime dv = value;
            return dv;
        }

        #endregion
        #region Timezone Support

        /// <summary>
        /// Provided a hopeful .NETish or Windows primitive timezone, manages returning a
        /// valid timezone info instance from .NET.
        /// </summary>
        public static System.TimeZoneInfo FindTimeZone(string timeZone)
        {
            System.TimeZoneInfo rv = null;
            string actualTimeZone;

            try
            {
                // The system lookup by id is tried first; only TimeZoneNotFoundException leads to
                // the map fallback, and other exceptions, such as the one for a null id, pass to
                // the caller.
                rv = System.TimeZoneInfo.FindSystemTimeZoneById(timeZone);
            }
            catch (System.TimeZoneNotFoundException)
            {
                // ResolveWindowsZone throws MessageException itself when the id is not in its map,
                // and that exception is not caught here.
                actualTimeZone = ResolveWindowsZone(timeZone);

                try
                {
                    // Second lookup with the mapped name, e.g. "Asia/Tokyo" retried as "Tokyo
                    // Standard Time".
                    rv = System.TimeZoneInfo.FindSystemTimeZoneById(actualTimeZone);
                }
                catch (System.TimeZoneNotFoundException)
                {
                    throw new MessageException("Unable to resolve the timezone \"" + timeZone + "\" to one recognized by the system.");
                }
            }

            return rv;
        }

        /// <summary>
        /// Private method to load our extensive internal lists of timezone mappings.
        /// </summary>
        private static void LoadTimeZoneMaps()
        {
            #region Tzdbid - Windows

            // http://unicode.org/repos/cldr/trunk/common/supplemental/windowsZones.xml
            ZoneIdsToWindows.Put("Africa/Abidjan", "Greenwich Standard Time");
            // Keys are region-style ids and values are the names FindTimeZone retries with through
            // ResolveWindowsZone; many ids share one name. An entry is consulted only after the
            // system has failed to find the id itself.
            ZoneIdsToWindows.Put("Africa/Accra", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Africa/Addis_Ababa", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Algiers", "W. Central Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Asmara", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Asmera", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Bamako", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Africa/Bangui", "W. Central Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Banjul", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Africa/Bissau", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Africa/Blantyre", "South Africa Standard Time"); 
            ZoneIdsToWindows.Put("Africa/Brazzaville", "W. Central Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Bujumbura", "South Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Cairo", "Egypt Standard Time");
            ZoneIdsToWindows.Put("Africa/Casablanca", "Morocco Standard Time");
            ZoneIdsToWindows.Put("Africa/Ceuta", "Romance Standard Time");
            ZoneIdsToWindows.Put("Africa/Conakry", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Africa/Dakar", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Africa/Dar_es_Salaam", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Djibouti", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Douala", "W. Central Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/El_Aaiun", "Morocco Standard Time");
            ZoneIdsToWindows.Put("Africa/Freetown", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Africa/Gaborone", "South Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Harare", "South Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Johannesburg", "South Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Juba", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Kampala", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Khartoum", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Kigali", "South Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Kinshasa", "W. Central Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Lagos", "W. Central Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Libreville", "W. Central Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Lome", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Africa/Luanda", "W. Central Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Lubumbashi", "South Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Lusaka", "South Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Malabo", "W. Central Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Maputo", "South Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Maseru", "South Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Mbabane", "South Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Mogadishu", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Monrovia", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Africa/Nairobi", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Ndjamena", "W. Central Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Niamey", "W. Central Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Nouakchott", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Africa/Ouagadougou", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Africa/Porto-Novo", "W. Central Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Sao_Tome", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Africa/Timbuktu", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Africa/Tripoli", "Libya Standard Time");
            ZoneIdsToWindows.Put("Africa/Tunis", "W. Central Africa Standard Time");
            ZoneIdsToWindows.Put("Africa/Windhoek", "Namibia Standard Time");
            ZoneIdsToWindows.Put("America/Adak", "Aleutian Standard Time");
            ZoneIdsToWindows.Put("America/Anchorage", "Alaskan Standard Time");
            ZoneIdsToWindows.Put("America/Anguilla", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Antigua", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Araguaina", "Tocantins Standard Time");
            ZoneIdsToWindows.Put("America/Argentina/Buenos_Aires", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Argentina/Catamarca", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Argentina/ComodRivadavia", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Argentina/Cordoba", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Argentina/Jujuy", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Argentina/La_Rioja", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Argentina/Mendoza", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Argentina/Rio_Gallegos", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Argentina/Salta", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Argentina/San_Juan", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Argentina/San_Luis", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Argentina/Tucuman", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Argentina/Ushuaia", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Aruba", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Asuncion", "Paraguay Standard Time");
            ZoneIdsToWindows.Put("America/Atikokan", "SA Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Atka", "Aleutian Standard Time");
            ZoneIdsToWindows.Put("America/Bahia", "Bahia Standard Time");
            ZoneIdsToWindows.Put("America/Bahia_Banderas", "Central Standard Time (Mexico)");
            ZoneIdsToWindows.Put("America/Barbados", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Belem", "SA Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Belize", "Central America Standard Time");
            ZoneIdsToWindows.Put("America/Blanc-Sablon", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Boa_Vista", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Bogota", "SA Pacific Standard Time");
            ZoneIdsToWindows.Put("America/Boise", "Mountain Standard Time");
            ZoneIdsToWindows.Put("America/Buenos_Aires", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Cambridge_Bay", "Mountain Standard Time");
            ZoneIdsToWindows.Put("America/Campo_Grande", "Central Brazilian Standard Time");
            ZoneIdsToWindows.Put("America/Cancun", "Eastern Standard Time (Mexico)");
            ZoneIdsToWindows.Put("America/Caracas", "Venezuela Standard Time");
            ZoneIdsToWindows.Put("America/Catamarca", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Cayenne", "SA Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Cayman", "SA Pacific Standard Time");
            ZoneIdsToWindows.Put("America/Chicago", "Central Standard Time");
            ZoneIdsToWindows.Put("America/Chihuahua", "Mountain Standard Time (Mexico)");
            ZoneIdsToWindows.Put("America/Coral_Harbour", "SA Pacific Standard Time");
            ZoneIdsToWindows.Put("America/Cordoba", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Costa_Rica", "Central America Standard Time");
            ZoneIdsToWindows.Put("America/Creston", "US Mountain Standard Time");
            ZoneIdsToWindows.Put("America/Cuiaba", "Central Brazilian Standard Time");
            ZoneIdsToWindows.Put("America/Curacao", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Danmarkshavn", "UTC");
            ZoneIdsToWindows.Put("America/Dawson", "Pacific Standard Time");
            ZoneIdsToWindows.Put("America/Dawson_Creek", "US Mountain Standard Time");
            ZoneIdsToWindows.Put("America/Denver", "Mountain Standard Time");
            ZoneIdsToWindows.Put("America/Detroit", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Dominica", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Edmonton", "Mountain Standard Time");
            ZoneIdsToWindows.Put("America/Eirunepe", "SA Pacific Standard Time");
            ZoneIdsToWindows.Put("America/El_Salvador", "Central America Standard Time");
            ZoneIdsToWindows.Put("America/Ensenada", "SA Pacific Standard Time");
            ZoneIdsToWindows.Put("America/Fort_Wayne", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Fort_Nelson", "US Mountain Standard Time");
            ZoneIdsToWindows.Put("America/Fortaleza", "SA Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Glace_Bay", "Atlantic Standard Time");
            ZoneIdsToWindows.Put("America/Godthab", "Greenland Standard Time");
            ZoneIdsToWindows.Put("America/Goose_Bay", "Atlantic Standard Time");
            ZoneIdsToWindows.Put("America/Grand_Turk", "Turks And Caicos Standard Time");
            ZoneIdsToWindows.Put("America/Grenada", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Guadeloupe", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Guatemala", "Central America Standard Time");
            ZoneIdsToWindows.Put("America/Guayaquil", "SA Pacific Standard Time");
            ZoneIdsToWindows.Put("America/Guyana", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Halifax", "Atlantic Standard Time");
            ZoneIdsToWindows.Put("America/Havana", "Cuba Standard Time");
            ZoneIdsToWindows.Put("America/Hermosillo", "US Mountain Standard Time");
            ZoneIdsToWindows.Put("America/Indiana/Indianapolis", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Indiana/Knox", "Central Standard Time");
            ZoneIdsToWindows.Put("America/Indiana/Marengo", "US Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Indiana/Petersburg", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Indiana/Tell_City", "Central Standard Time");
            ZoneIdsToWindows.Put("America/Indiana/Vevay", "US Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Indiana/Vincennes", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Indiana/Winamac", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Indianapolis", "US Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Inuvik", "Mountain Standard Time");
            ZoneIdsToWindows.Put("America/Iqaluit", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Jamaica", "SA Pacific Standard Time");
            ZoneIdsToWindows.Put("America/Jujuy", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Juneau", "Alaskan Standard Time");
            ZoneIdsToWindows.Put("America/Kentucky/Louisville", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Kentucky/Monticello", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Knox_IN", "Central America Standard Time");
            ZoneIdsToWindows.Put("America/Kralendijk", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/La_Paz", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Lima", "SA Pacific Standard Time");
            ZoneIdsToWindows.Put("America/Los_Angeles", "Pacific Standard Time");
            ZoneIdsToWindows.Put("America/Louisville", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Lower_Princes", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Maceio", "SA Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Managua", "Central America Standard Time");
            ZoneIdsToWindows.Put("America/Manaus", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Marigot", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Martinique", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Matamoros", "Central Standard Time");
            ZoneIdsToWindows.Put("America/Mazatlan", "Mountain Standard Time (Mexico)");
            ZoneIdsToWindows.Put("America/Mendoza", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Menominee", "Central Standard Time");
            ZoneIdsToWindows.Put("America/Merida", "Central Standard Time (Mexico)");
            ZoneIdsToWindows.Put("America/Metlakatla", "Alaskan Standard Time");
            ZoneIdsToWindows.Put("America/Mexico_City", "Central Standard Time (Mexico)");
            ZoneIdsToWindows.Put("America/Miquelon", "Saint Pierre Standard Time");
            ZoneIdsToWindows.Put("America/Moncton", "Atlantic Standard Time");
            ZoneIdsToWindows.Put("America/Monterrey", "Central Standard Time (Mexico)");
            ZoneIdsToWindows.Put("America/Montevideo", "Montevideo Standard Time");
            ZoneIdsToWindows.Put("America/Montreal", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Montserrat", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Nassau", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/New_York", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Nipigon", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Nome", "Alaskan Standard Time");
            ZoneIdsToWindows.Put("America/Noronha", "UTC-02");
            ZoneIdsToWindows.Put("America/North_Dakota/Beulah", "Central Standard Time");
            ZoneIdsToWindows.Put("America/North_Dakota/Center", "Central Standard Time");
            ZoneIdsToWindows.Put("America/North_Dakota/New_Salem", "Central Standard Time");
            ZoneIdsToWindows.Put("America/Ojinaga", "Mountain Standard Time");
            ZoneIdsToWindows.Put("America/Panama", "SA Pacific Standard Time");
            ZoneIdsToWindows.Put("America/Pangnirtung", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Paramaribo", "SA Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Phoenix", "US Mountain Standard Time");
            ZoneIdsToWindows.Put("America/Port-au-Prince", "Haiti Standard Time");
            ZoneIdsToWindows.Put("America/Port_of_Spain", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Porto_Acre", "SA Pacific Standard Time");
            ZoneIdsToWindows.Put("America/Porto_Velho", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Puerto_Rico", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Rainy_River", "Central Standard Time");
            ZoneIdsToWindows.Put("America/Rankin_Inlet", "Central Standard Time");
            ZoneIdsToWindows.Put("America/Recife", "SA Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Regina", "Canada Central Standard Time");
            ZoneIdsToWindows.Put("America/Resolute", "Central Standard Time");
            ZoneIdsToWindows.Put("America/Rio_Branco", "SA Pacific Standard Time");
            ZoneIdsToWindows.Put("America/Rosario", "Argentina Standard Time");
            ZoneIdsToWindows.Put("America/Santa_Isabel", "Pacific Standard Time (Mexico)");
            ZoneIdsToWindows.Put("America/Santarem", "SA Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Santiago", "Pacific SA Standard Time");
            ZoneIdsToWindows.Put("America/Santo_Domingo", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Sao_Paulo", "E. South America Standard Time");
            ZoneIdsToWindows.Put("America/Scoresbysund", "Azores Standard Time");
            ZoneIdsToWindows.Put("America/Shiprock", "US Mountain Standard Time");
            ZoneIdsToWindows.Put("America/Sitka", "Alaskan Standard Time");
            ZoneIdsToWindows.Put("America/St_Barthelemy", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/St_Johns", "Newfoundland Standard Time");
            ZoneIdsToWindows.Put("America/St_Kitts", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/St_Lucia", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/St_Thomas", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/St_Vincent", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Swift_Current", "Canada Central Standard Time");
            ZoneIdsToWindows.Put("America/Tegucigalpa", "Central America Standard Time");
            ZoneIdsToWindows.Put("America/Thule", "Atlantic Standard Time");
            ZoneIdsToWindows.Put("America/Thunder_Bay", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Tijuana", "Pacific Standard Time (Mexico)");
            ZoneIdsToWindows.Put("America/Toronto", "Eastern Standard Time");
            ZoneIdsToWindows.Put("America/Tortola", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Vancouver", "Pacific Standard Time");
            ZoneIdsToWindows.Put("America/Virgin", "SA Western Standard Time");
            ZoneIdsToWindows.Put("America/Whitehorse", "Pacific Standard Time");
            ZoneIdsToWindows.Put("America/Winnipeg", "Central Standard Time");
            ZoneIdsToWindows.Put("America/Yakutat", "Alaskan Standard Time");
            ZoneIdsToWindows.Put("America/Yellowknife", "Mountain Standard Time");
            ZoneIdsToWindows.Put("Antarctica/Casey", "Central Pacific Standard Time");
            ZoneIdsToWindows.Put("Antarctica/Davis", "SE Asia Standard Time");
            ZoneIdsToWindows.Put("Antarctica/DumontDUrville", "West Pacific Standard Time");
            ZoneIdsToWindows.Put("Antarctica/Macquarie", "Central Pacific Standard Time");
            ZoneIdsToWindows.Put("Antarctica/Mawson", "West Asia Standard Time");
            ZoneIdsToWindows.Put("Antarctica/McMurdo", "New Zealand Standard Time");
            ZoneIdsToWindows.Put("Antarctica/Palmer", "Pacific SA Standard Time");
            ZoneIdsToWindows.Put("Antarctica/Rothera", "SA Eastern Standard Time");
            ZoneIdsToWindows.Put("Antarctica/South_Pole", "New Zealand Standard Time");
            ZoneIdsToWindows.Put("Antarctica/Syowa", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("Antarctica/Vostok", "Central Asia Standard Time");
            ZoneIdsToWindows.Put("Arctic/Longyearbyen", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Asia/Aden", "Arab Standard Time");
            ZoneIdsToWindows.Put("Asia/Almaty", "Central Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Amman", "Jordan Standard Time");
            ZoneIdsToWindows.Put("Asia/Anadyr", "Russia Time Zone 11");
            ZoneIdsToWindows.Put("Asia/Aqtau", "West Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Aqtobe", "West Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Ashgabat", "West Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Ashkhabad", "West Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Atyrau", "West Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Baghdad", "Arabic Standard Time");
            ZoneIdsToWindows.Put("Asia/Bahrain", "Arab Standard Time");
            ZoneIdsToWindows.Put("Asia/Baku", "Azerbaijan Standard Time");
            ZoneIdsToWindows.Put("Asia/Bangkok", "SE Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Barnaul", "Altai Standard Time");
            ZoneIdsToWindows.Put("Asia/Beirut", "Middle East Standard Time");
            ZoneIdsToWindows.Put("Asia/Bishkek", "Central Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Brunei", "Singapore Standard Time");
            ZoneIdsToWindows.Put("Asia/Calcutta", "India Standard Time");
            ZoneIdsToWindows.Put("Asia/Chita", "Transbaikal Standard Time");
            ZoneIdsToWindows.Put("Asia/Choibalsan", "Ulaanbaatar Standard Time");
            ZoneIdsToWindows.Put("Asia/Chongqing", "Ulaanbaatar Standard Time");
            ZoneIdsToWindows.Put("Asia/Chungking", "Ulaanbaatar Standard Time");
            ZoneIdsToWindows.Put("Asia/Colombo", "Sri Lanka Standard Time");
            ZoneIdsToWindows.Put("Asia/Dacca", "Bangladesh Standard Time");
            ZoneIdsToWindows.Put("Asia/Damascus", "Syria Standard Time");
            ZoneIdsToWindows.Put("Asia/Dhaka", "Bangladesh Standard Time");
            ZoneIdsToWindows.Put("Asia/Dili", "Tokyo Standard Time");
            ZoneIdsToWindows.Put("Asia/Dubai", "Arabian Standard Time");
            ZoneIdsToWindows.Put("Asia/Dushanbe", "West Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Gaza", "West Bank Standard Time");
            ZoneIdsToWindows.Put("Asia/Harbin", "China Standard Time");
            ZoneIdsToWindows.Put("Asia/Hebron", "West Bank Standard Time");
            ZoneIdsToWindows.Put("Asia/Ho_Chi_Minh", "SE Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Hong_Kong", "China Standard Time");
            ZoneIdsToWindows.Put("Asia/Hovd", "W. Mongolia Standard Time");
            ZoneIdsToWindows.Put("Asia/Irkutsk", "North Asia East Standard Time");
            ZoneIdsToWindows.Put("Asia/Istanbul", "SE Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Jakarta", "SE Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Jayapura", "Tokyo Standard Time");
            ZoneIdsToWindows.Put("Asia/Jerusalem", "Israel Standard Time");
            ZoneIdsToWindows.Put("Asia/Kabul", "Afghanistan Standard Time");
            ZoneIdsToWindows.Put("Asia/Kamchatka", "Russia Time Zone 11");
            ZoneIdsToWindows.Put("Asia/Karachi", "Pakistan Standard Time");
            ZoneIdsToWindows.Put("Asia/Kashgar", "China Standard Time");
            ZoneIdsToWindows.Put("Asia/Kathmandu", "Nepal Standard Time");
            ZoneIdsToWindows.Put("Asia/Katmandu", "Nepal Standard Time");
            ZoneIdsToWindows.Put("Asia/Khandyga", "Yakutsk Standard Time");
            ZoneIdsToWindows.Put("Asia/Kolkata", "India Standard Time");
            ZoneIdsToWindows.Put("Asia/Krasnoyarsk", "North Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Kuala_Lumpur", "Singapore Standard Time");
            ZoneIdsToWindows.Put("Asia/Kuching", "Singapore Standard Time");
            ZoneIdsToWindows.Put("Asia/Kuwait", "Arab Standard Time");
            ZoneIdsToWindows.Put("Asia/Macao", "China Standard Time");
            ZoneIdsToWindows.Put("Asia/Macau", "China Standard Time");
            ZoneIdsToWindows.Put("Asia/Magadan", "Magadan Standard Time");
            ZoneIdsToWindows.Put("Asia/Makassar", "Singapore Standard Time");
            ZoneIdsToWindows.Put("Asia/Manila", "Singapore Standard Time");
            ZoneIdsToWindows.Put("Asia/Muscat", "Arabian Standard Time");
            ZoneIdsToWindows.Put("Asia/Nicosia", "GTB Standard Time");
            ZoneIdsToWindows.Put("Asia/Novokuznetsk", "North Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Novosibirsk", "N. Central Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Omsk", "Omsk Standard Time");
            ZoneIdsToWindows.Put("Asia/Oral", "West Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Phnom_Penh", "SE Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Pontianak", "SE Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Pyongyang", "North Korea Standard Time");
            ZoneIdsToWindows.Put("Asia/Qatar", "Arab Standard Time");
            ZoneIdsToWindows.Put("Asia/Qyzylorda", "Central Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Rangoon", "Myanmar Standard Time");
            ZoneIdsToWindows.Put("Asia/Riyadh", "Arab Standard Time");
            ZoneIdsToWindows.Put("Asia/Saigon", "SE Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Sakhalin", "Sakhalin Standard Time");
            ZoneIdsToWindows.Put("Asia/Samarkand", "West Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Seoul", "Korea Standard Time");
            ZoneIdsToWindows.Put("Asia/Shanghai", "China Standard Time");
            ZoneIdsToWindows.Put("Asia/Singapore", "Singapore Standard Time");
            ZoneIdsToWindows.Put("Asia/Srednekolymsk", "Russia Time Zone 10");
            ZoneIdsToWindows.Put("Asia/Taipei", "Taipei Standard Time");
            ZoneIdsToWindows.Put("Asia/Tashkent", "West Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Tbilisi", "Georgian Standard Time");
            ZoneIdsToWindows.Put("Asia/Tehran", "Iran Standard Time");
            ZoneIdsToWindows.Put("Asia/Tel_Aviv", "Israel Standard Time");
            ZoneIdsToWindows.Put("Asia/Thimbu", "Bangladesh Standard Time");
            ZoneIdsToWindows.Put("Asia/Thimphu", "Bangladesh Standard Time");
            ZoneIdsToWindows.Put("Asia/Tokyo", "Tokyo Standard Time");
            ZoneIdsToWindows.Put("Asia/Tomsk", "Tomsk Standard Time");
            ZoneIdsToWindows.Put("Asia/Ujung_Pandang", "Singapore Standard Time");
            ZoneIdsToWindows.Put("Asia/Ulaanbaatar", "Ulaanbaatar Standard Time");
            ZoneIdsToWindows.Put("Asia/Ulan_Bator", "Ulaanbaatar Standard Time");
            ZoneIdsToWindows.Put("Asia/Urumqi", "Central Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Ust-Nera", "Vladivostok Standard Time");
            ZoneIdsToWindows.Put("Asia/Vientiane", "SE Asia Standard Time");
            ZoneIdsToWindows.Put("Asia/Vladivostok", "Vladivostok Standard Time");
            ZoneIdsToWindows.Put("Asia/Yakutsk", "Yakutsk Standard Time");
            ZoneIdsToWindows.Put("Asia/Yekaterinburg", "Ekaterinburg Standard Time");
            ZoneIdsToWindows.Put("Asia/Yerevan", "Caucasus Standard Time");
            ZoneIdsToWindows.Put("Atlantic/Azores", "Azores Standard Time");
            ZoneIdsToWindows.Put("Atlantic/Bermuda", "Atlantic Standard Time");
            ZoneIdsToWindows.Put("Atlantic/Canary", "GMT Standard Time");
            ZoneIdsToWindows.Put("Atlantic/Cape_Verde", "Cape Verde Standard Time");
            ZoneIdsToWindows.Put("Atlantic/Faeroe", "GMT Standard Time");
            ZoneIdsToWindows.Put("Atlantic/Faroe", "GMT Standard Time");
            ZoneIdsToWindows.Put("Atlantic/Jan_Mayen", "Central Europe Standard Time");
            ZoneIdsToWindows.Put("Atlantic/Madeira", "GMT Standard Time");
            ZoneIdsToWindows.Put("Atlantic/Reykjavik", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Atlantic/South_Georgia", "UTC-02");
            ZoneIdsToWindows.Put("Atlantic/St_Helena", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Atlantic/Stanley", "SA Eastern Standard Time");
            ZoneIdsToWindows.Put("Australia/ACT", "E. Australia Standard Time");
            ZoneIdsToWindows.Put("Australia/Adelaide", "Cen. Australia Standard Time");
            ZoneIdsToWindows.Put("Australia/Brisbane", "E. Australia Standard Time");
            ZoneIdsToWindows.Put("Australia/Broken_Hill", "Cen. Australia Standard Time");
            ZoneIdsToWindows.Put("Australia/Canberra", "E. Australia Standard Time");
            ZoneIdsToWindows.Put("Australia/Currie", "Tasmania Standard Time");
            ZoneIdsToWindows.Put("Australia/Darwin", "AUS Central Standard Time");
            ZoneIdsToWindows.Put("Australia/Eucla", "Aus Central W. Standard Time");
            ZoneIdsToWindows.Put("Australia/Hobart", "Tasmania Standard Time");
            ZoneIdsToWindows.Put("Australia/LHI", "Lord Howe Standard Time");
            ZoneIdsToWindows.Put("Australia/Lindeman", "E. Australia Standard Time");
            ZoneIdsToWindows.Put("Australia/Lord_Howe", "Lord Howe Standard Time");
            ZoneIdsToWindows.Put("Australia/Melbourne", "AUS Eastern Standard Time");
            ZoneIdsToWindows.Put("Australia/NSW", "AUS Eastern Standard Time");
            ZoneIdsToWindows.Put("Australia/North", "AUS Central Standard Time");
            ZoneIdsToWindows.Put("Australia/Perth", "W. Australia Standard Time");
            ZoneIdsToWindows.Put("Australia/Queensland", "AUS Eastern Standard Time");
            ZoneIdsToWindows.Put("Australia/South", "AUS Central Standard Time");
            ZoneIdsToWindows.Put("Australia/Sydney", "AUS Eastern Standard Time");
            ZoneIdsToWindows.Put("Australia/Tasmania", "AUS Eastern Standard Time");
            ZoneIdsToWindows.Put("Australia/Victoria", "AUS Eastern Standard Time");
            ZoneIdsToWindows.Put("Australia/West", "W. Australia Standard Time");
            ZoneIdsToWindows.Put("Australia/Yancowinna", "AUS Central Standard Time");
            ZoneIdsToWindows.Put("Brazil/Acre", "SA Pacific Standard Time");
            ZoneIdsToWindows.Put("Brazil/DeNoronha", "UTC-02");
            ZoneIdsToWindows.Put("Brazil/East", "SA Eastern Standard Time");
            ZoneIdsToWindows.Put("Brazil/West", "SA Western Standard Time");
            ZoneIdsToWindows.Put("CET", "Central Europe Standard Time");
            ZoneIdsToWindows.Put("CST6CDT", "Central Standard Time");
            ZoneIdsToWindows.Put("Canada/Atlantic", "Atlantic Standard Time");
            ZoneIdsToWindows.Put("Canada/Central", "Central Standard Time");
            ZoneIdsToWindows.Put("Canada/East-Saskatchewan", "Central Standard Time");
            ZoneIdsToWindows.Put("Canada/Eastern", "Eastern Standard Time");
            ZoneIdsToWindows.Put("Canada/Mountain", "Mountain Standard Time");
            ZoneIdsToWindows.Put("Canada/Newfoundland", "Newfoundland Standard Time");
            ZoneIdsToWindows.Put("Canada/Pacific", "Pacific Standard Time");
            ZoneIdsToWindows.Put("Canada/Saskatchewan", "Central Standard Time");
            ZoneIdsToWindows.Put("Canada/Yukon", "Pacific Standard Time");
            ZoneIdsToWindows.Put("Chile/Continental", "Pacific Standard Time");
            ZoneIdsToWindows.Put("Chile/EasterIsland", "Pacific Standard Time");
            ZoneIdsToWindows.Put("Cuba", "Cuba Standard Time");
            ZoneIdsToWindows.Put("EET", "E. Europe Standard Time");
            ZoneIdsToWindows.Put("EST5EDT", "Eastern Standard Time");
            ZoneIdsToWindows.Put("Egypt", "Egypt Standard Time");
            ZoneIdsToWindows.Put("Eire", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT", "UTC");
            ZoneIdsToWindows.Put("Etc/GMT+0", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT+1", "Cape Verde Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT+10", "Hawaiian Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT+11", "UTC-11");
            ZoneIdsToWindows.Put("Etc/GMT+12", "Dateline Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT+2", "UTC-02");
            ZoneIdsToWindows.Put("Etc/GMT+3", "SA Eastern Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT+4", "SA Western Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT+5", "SA Pacific Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT+6", "Central America Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT+7", "US Mountain Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT+8", "UTC-08");
            ZoneIdsToWindows.Put("Etc/GMT+9", "UTC-09");
            ZoneIdsToWindows.Put("Etc/GMT-0", "UTC-09");
            ZoneIdsToWindows.Put("Etc/GMT-1", "W. Central Africa Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT-10", "West Pacific Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT-11", "Central Pacific Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT-12", "UTC+12");
            ZoneIdsToWindows.Put("Etc/GMT-13", "Tonga Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT-14", "Line Islands Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT-2", "South Africa Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT-3", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT-4", "Arabian Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT-5", "West Asia Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT-6", "Central Asia Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT-7", "SE Asia Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT-8", "Singapore Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT-9", "Tokyo Standard Time");
            ZoneIdsToWindows.Put("Etc/GMT0", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Etc/Greenwich", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Etc/UCT", "UTC");
            ZoneIdsToWindows.Put("Etc/Universal", "UTC");
            ZoneIdsToWindows.Put("Etc/Zulu", "UTC");
            ZoneIdsToWindows.Put("Europe/Amsterdam", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Andorra", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Astrakhan", "Astrakhan Standard Time");
            ZoneIdsToWindows.Put("Europe/Athens", "GTB Standard Time");
            ZoneIdsToWindows.Put("Europe/Belfast", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Europe/Belgrade", "Central Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Berlin", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Bratislava", "Central Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Brussels", "Romance Standard Time");
            ZoneIdsToWindows.Put("Europe/Bucharest", "GTB Standard Time");
            ZoneIdsToWindows.Put("Europe/Budapest", "Central Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Busingen", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Chisinau", "E. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Copenhagen", "Romance Standard Time");
            ZoneIdsToWindows.Put("Europe/Dublin", "GMT Standard Time");
            ZoneIdsToWindows.Put("Europe/Gibraltar", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Guernsey", "GMT Standard Time");
            ZoneIdsToWindows.Put("Europe/Helsinki", "FLE Standard Time");
            ZoneIdsToWindows.Put("Europe/Isle_of_Man", "GMT Standard Time");
            ZoneIdsToWindows.Put("Europe/Istanbul", "Turkey Standard Time");
            ZoneIdsToWindows.Put("Europe/Jersey", "GMT Standard Time");
            ZoneIdsToWindows.Put("Europe/Kaliningrad", "Kaliningrad Standard Time");
            ZoneIdsToWindows.Put("Europe/Kiev", "FLE Standard Time");
            ZoneIdsToWindows.Put("Europe/Kirov", "Russian Standard Time");
            ZoneIdsToWindows.Put("Europe/Lisbon", "GMT Standard Time");
            ZoneIdsToWindows.Put("Europe/Ljubljana", "Central Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/London", "GMT Standard Time");
            ZoneIdsToWindows.Put("Europe/Luxembourg", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Madrid", "Romance Standard Time");
            ZoneIdsToWindows.Put("Europe/Malta", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Mariehamn", "FLE Standard Time");
            ZoneIdsToWindows.Put("Europe/Minsk", "Belarus Standard Time");
            ZoneIdsToWindows.Put("Europe/Monaco", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Moscow", "Russian Standard Time");
            ZoneIdsToWindows.Put("Europe/Nicosia", "E. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Oslo", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Paris", "Romance Standard Time");
            ZoneIdsToWindows.Put("Europe/Podgorica", "Central Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Prague", "Central Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Riga", "FLE Standard Time");
            ZoneIdsToWindows.Put("Europe/Rome", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Samara", "Russia Time Zone 3");
            ZoneIdsToWindows.Put("Europe/San_Marino", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Sarajevo", "Central European Standard Time");
            ZoneIdsToWindows.Put("Europe/Saratov", "Astrakhan Standard Time");
            ZoneIdsToWindows.Put("Europe/Simferopol", "Russian Standard Time");
            ZoneIdsToWindows.Put("Europe/Skopje", "Central European Standard Time");
            ZoneIdsToWindows.Put("Europe/Sofia", "FLE Standard Time");
            ZoneIdsToWindows.Put("Europe/Stockholm", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Tallinn", "FLE Standard Time");
            ZoneIdsToWindows.Put("Europe/Tirane", "Central Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Tiraspol", "E. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Ulyanovsk", "Astrakhan Standard Time");
            ZoneIdsToWindows.Put("Europe/Uzhgorod", "FLE Standard Time");
            ZoneIdsToWindows.Put("Europe/Vaduz", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Vatican", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Vienna", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Europe/Vilnius", "FLE Standard Time");
            ZoneIdsToWindows.Put("Europe/Volgograd", "Russian Standard Time");
            ZoneIdsToWindows.Put("Europe/Warsaw", "Central European Standard Time");
            ZoneIdsToWindows.Put("Europe/Zagreb", "Central European Standard Time");
            ZoneIdsToWindows.Put("Europe/Zaporozhye", "FLE Standard Time");
            ZoneIdsToWindows.Put("Europe/Zurich", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("GB", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("GB-Eire", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("GMT", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("GMT0", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Greenwich", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Hongkong", "China Standard Time");
            ZoneIdsToWindows.Put("Iceland", "Greenwich Standard Time");
            ZoneIdsToWindows.Put("Indian/Antananarivo", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("Indian/Chagos", "Central Asia Standard Time");
            ZoneIdsToWindows.Put("Indian/Christmas", "SE Asia Standard Time");
            ZoneIdsToWindows.Put("Indian/Cocos", "Myanmar Standard Time");
            ZoneIdsToWindows.Put("Indian/Comoro", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("Indian/Kerguelen", "West Asia Standard Time");
            ZoneIdsToWindows.Put("Indian/Mahe", "Mauritius Standard Time");
            ZoneIdsToWindows.Put("Indian/Maldives", "West Asia Standard Time");
            ZoneIdsToWindows.Put("Indian/Mauritius", "Mauritius Standard Time");
            ZoneIdsToWindows.Put("Indian/Mayotte", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("Indian/Reunion", "Mauritius Standard Time");
            ZoneIdsToWindows.Put("Iran", "Iran Standard Time");
            ZoneIdsToWindows.Put("Israel", "Israel Standard Time");
            ZoneIdsToWindows.Put("Jamaica", "Eastern Standard Time");
            ZoneIdsToWindows.Put("Japan", "Tokyo Standard Time");
            ZoneIdsToWindows.Put("Kwajalein", "UTC+12");
            ZoneIdsToWindows.Put("Libya", "E. Europe Standard Time");
            ZoneIdsToWindows.Put("MST7MDT", "Mountain Standard Time");
            ZoneIdsToWindows.Put("Mexico/BajaNorte", "Pacific Standard Time");
            ZoneIdsToWindows.Put("Mexico/BajaSur", "Mountain Standard Time");
            ZoneIdsToWindows.Put("Mexico/General", "Central Standard Time (Mexico)");
            ZoneIdsToWindows.Put("NZ", "New Zealand Standard Time");
            ZoneIdsToWindows.Put("NZ-CHAT", "Chatham Islands Standard Time");
            ZoneIdsToWindows.Put("Navajo", "Mountain Standard Time");
            ZoneIdsToWindows.Put("PRC", "China Standard Time");
            ZoneIdsToWindows.Put("Pacific/Apia", "Samoa Standard Time");
            ZoneIdsToWindows.Put("Pacific/Auckland", "New Zealand Standard Time");
            ZoneIdsToWindows.Put("Pacific/Bougainville", "Bougainville Standard Time");
            ZoneIdsToWindows.Put("Pacific/Chatham", "Chatham Islands Standard Time");
            ZoneIdsToWindows.Put("Pacific/Chuuk", "West Pacific Standard Time");
            ZoneIdsToWindows.Put("Pacific/Easter", "Easter Island Standard Time");
            ZoneIdsToWindows.Put("Pacific/Efate", "Central Pacific Standard Time");
            ZoneIdsToWindows.Put("Pacific/Enderbury", "Tonga Standard Time");
            ZoneIdsToWindows.Put("Pacific/Fakaofo", "Tonga Standard Time");
            ZoneIdsToWindows.Put("Pacific/Fiji", "Fiji Standard Time");
            ZoneIdsToWindows.Put("Pacific/Funafuti", "UTC+12");
            ZoneIdsToWindows.Put("Pacific/Galapagos", "Central America Standard Time");
            ZoneIdsToWindows.Put("Pacific/Gambier", "UTC-09");
            ZoneIdsToWindows.Put("Pacific/Guadalcanal", "Central Pacific Standard Time");
            ZoneIdsToWindows.Put("Pacific/Guam", "West Pacific Standard Time");
            ZoneIdsToWindows.Put("Pacific/Honolulu", "Hawaiian Standard Time");
            ZoneIdsToWindows.Put("Pacific/Johnston", "Hawaiian Standard Time");
            ZoneIdsToWindows.Put("Pacific/Kiritimati", "Line Islands Standard Time");
            ZoneIdsToWindows.Put("Pacific/Kosrae", "Central Pacific Standard Time");
            ZoneIdsToWindows.Put("Pacific/Kwajalein", "UTC+12");
            ZoneIdsToWindows.Put("Pacific/Majuro", "UTC+12");
            ZoneIdsToWindows.Put("Pacific/Marquesas", "Marquesas Standard Time");
            ZoneIdsToWindows.Put("Pacific/Midway", "UTC-11");
            ZoneIdsToWindows.Put("Pacific/Nauru", "UTC+12");
            ZoneIdsToWindows.Put("Pacific/Niue", "UTC-11");
            ZoneIdsToWindows.Put("Pacific/Norfolk", "Norfolk Standard Time");
            ZoneIdsToWindows.Put("Pacific/Noumea", "Central Pacific Standard Time");
            ZoneIdsToWindows.Put("Pacific/Pago_Pago", "UTC-11");
            ZoneIdsToWindows.Put("Pacific/Palau", "Tokyo Standard Time");
            ZoneIdsToWindows.Put("Pacific/Pitcairn", "UTC-08");
            ZoneIdsToWindows.Put("Pacific/Pohnpei", "Central Pacific Standard Time");
            ZoneIdsToWindows.Put("Pacific/Ponape", "Central Pacific Standard Time");
            ZoneIdsToWindows.Put("Pacific/Port_Moresby", "West Pacific Standard Time");
            ZoneIdsToWindows.Put("Pacific/Rarotonga", "Hawaiian Standard Time");
            ZoneIdsToWindows.Put("Pacific/Saipan", "West Pacific Standard Time");
            ZoneIdsToWindows.Put("Pacific/Samoa", "UTC-11");
            ZoneIdsToWindows.Put("Pacific/Tahiti", "Hawaiian Standard Time");
            ZoneIdsToWindows.Put("Pacific/Tarawa", "UTC+12");
            ZoneIdsToWindows.Put("Pacific/Tongatapu", "Tonga Standard Time");
            ZoneIdsToWindows.Put("Pacific/Truk", "West Pacific Standard Time");
            ZoneIdsToWindows.Put("Pacific/Wake", "UTC+12");
            ZoneIdsToWindows.Put("Pacific/Wallis", "UTC+12");
            ZoneIdsToWindows.Put("Pacific/Yap", "West Pacific Standard Time");
            ZoneIdsToWindows.Put("PST8PDT", "Pacific Standard Time");
            ZoneIdsToWindows.Put("Poland", "Central European Standard Time");
            ZoneIdsToWindows.Put("Portugal", "GMT Standard Time");
            ZoneIdsToWindows.Put("ROK", "Korea Standard Time");
            ZoneIdsToWindows.Put("Singapore", "Singapore Standard Time");
            ZoneIdsToWindows.Put("SystemV/AST4", "Atlantic Standard Time");
            ZoneIdsToWindows.Put("SystemV/AST4ADT", "Atlantic Standard Time");
            ZoneIdsToWindows.Put("SystemV/CST6", "Central Standard Time");
            ZoneIdsToWindows.Put("SystemV/CST6CDT", "Central Standard Time");
            ZoneIdsToWindows.Put("SystemV/EST5", "Eastern Standard Time");
            ZoneIdsToWindows.Put("SystemV/EST5EDT", "Eastern Standard Time");
            ZoneIdsToWindows.Put("SystemV/HST10", "Hawaiian Standard Time");
            ZoneIdsToWindows.Put("SystemV/MST7", "Mountain Standard Time");
            ZoneIdsToWindows.Put("SystemV/MST7MDT", "Mountain Standard Time");
            ZoneIdsToWindows.Put("SystemV/PST8", "Pacific Standard Time");
            ZoneIdsToWindows.Put("SystemV/PST8PDT", "Pacific Standard Time");
            ZoneIdsToWindows.Put("SystemV/YST9", "Alaskan Standard Time");
            ZoneIdsToWindows.Put("SystemV/YST9YDT", "Alaskan Standard Time");
            ZoneIdsToWindows.Put("Turkey", "Turkey Standard Time");
            ZoneIdsToWindows.Put("UCT", "UTC");
            ZoneIdsToWindows.Put("US/Alaska", "Alaskan Standard Time");
            ZoneIdsToWindows.Put("US/Aleutian", "Aleutian Standard Time");
            ZoneIdsToWindows.Put("US/Arizona", "Mountain Standard Time");
            ZoneIdsToWindows.Put("US/Central", "Central Standard Time");
            ZoneIdsToWindows.Put("US/East-Indiana", "Eastern Standard Time");
            ZoneIdsToWindows.Put("US/Eastern", "Eastern Standard Time");
            ZoneIdsToWindows.Put("US/Hawaii", "Hawaiian Standard Time");
            ZoneIdsToWindows.Put("US/Indiana-Starke", "Central Standard Time");
            ZoneIdsToWindows.Put("US/Michigan", "Eastern Standard Time");
            ZoneIdsToWindows.Put("US/Mountain", "Mountain Standard Time");
            ZoneIdsToWindows.Put("US/Pacific", "Pacific Standard Time");
            ZoneIdsToWindows.Put("US/Pacific-New", "Pacific Standard Time");
            ZoneIdsToWindows.Put("US/Samoa", "Samoa Standard Time");
            ZoneIdsToWindows.Put("UTC", "UTC");
            ZoneIdsToWindows.Put("Universal", "UTC");
            ZoneIdsToWindows.Put("W-SU", "Russian Standard Time");
            ZoneIdsToWindows.Put("WET", "W. Europe Standard Time");
            ZoneIdsToWindows.Put("Zulu", "UTC");
            // Short keys such as EST and PST are looked up the same way, so FindTimeZone("PST")
            // goes through this map when the system has no zone with that id; they are separate
            // from the abbreviation table NormalizeDateText uses.
            ZoneIdsToWindows.Put("EST", "Eastern Standard Time");
            ZoneIdsToWindows.Put("HST", "Hawaiian Standard Time");
            ZoneIdsToWindows.Put("MST", "Mountain Standard Time");
            ZoneIdsToWindows.Put("ACT", "Central Standard Time");
            ZoneIdsToWindows.Put("AET", "Eastern Standard Time");
            ZoneIdsToWindows.Put("AGT", "Argentina Standard Time");
            ZoneIdsToWindows.Put("ART", "E. Europe Standard Time");
            ZoneIdsToWindows.Put("AST", "Alaskan Standard Time");
            ZoneIdsToWindows.Put("BET", "E. South America Standard Time");
            ZoneIdsToWindows.Put("BST", "Bangladesh Standard Time");
            ZoneIdsToWindows.Put("CAT", "W. Central Africa Standard Time");
            ZoneIdsToWindows.Put("CNT", "Newfoundland Standard Time");
            ZoneIdsToWindows.Put("CST", "Central Standard Time");
            ZoneIdsToWindows.Put("CTT", "China Standard Time");
            ZoneIdsToWindows.Put("EAT", "E. Africa Standard Time");
            ZoneIdsToWindows.Put("ECT", "Central European Standard Time");
            ZoneIdsToWindows.Put("IET", "Eastern Standard Time");
            ZoneIdsToWindows.Put("IST", "India Standard Time");
            ZoneIdsToWindows.Put("JST", "Tokyo Standard Time");
            ZoneIdsToWindows.Put("MIT", "Samoa Standard Time");
            ZoneIdsToWindows.Put("NET", "Caucasus Standard Time");
            ZoneIdsToWindows.Put("NST", "New Zealand Standard Time");
            ZoneIdsToWindows.Put("PLT", "Pakistan Standard Time");
            ZoneIdsToWindows.Put("PNT", "Mountain Standard Time");
            ZoneIdsToWindows.Put("PRT", "Atlantic Standard Time");
            ZoneIdsToWindows.Put("PST", "Pacific Standard Time");
            ZoneIdsToWindows.Put("SST", "Central Pacific Standard Time");
            ZoneIdsToWindows.Put("VST", "SE Asia Standard Time");

            // Windows <-> .NETish
            WindowsToZoneIds.Put("Afghanistan Standard Time", "Asia/Kabul");
            // The opposite direction: each Windows-style name points to one region id.
            WindowsToZoneIds.Put("Alaskan Standard Time", "America/Anchorage");
            WindowsToZoneIds.Put("Aleutian Standard Time", "America/Adak");
            WindowsToZoneIds.Put("Altai Standard Time", "Asia/Barnaul");
            WindowsToZoneIds.Put("Arab Standard Time", "Asia/Riyadh");
            WindowsToZoneIds.Put("Arabian Standard Time", "Asia/Dubai");
            WindowsToZoneIds.Put("Arabic Standard Time", "Asia/Baghdad");
            WindowsToZoneIds.Put("Argentina Standard Time", "America/Buenos_Aires");
            WindowsToZoneIds.Put("Astrakhan Standard Time", "Europe/Astrakhan");
            WindowsToZoneIds.Put("Atlantic Standard Time", "America/Halifax");
            WindowsToZoneIds.Put("AUS Central Standard Time", "Australia/Darwin");
            WindowsToZoneIds.Put("Aus Central W. Standard Time", "Australia/Eucla");
            WindowsToZoneIds.Put("AUS Eastern Standard Time", "Australia/Sydney");
            WindowsToZoneIds.Put("Azerbaijan Standard Time", "Asia/Baku");
            WindowsToZoneIds.Put("Azores Standard Time", "Atlantic/Azores");
            WindowsToZoneIds.Put("Bahia Standard Time", "America/Bahia");
            WindowsToZoneIds.Put("Bangladesh Standard Time", "Asia/Dhaka");
            WindowsToZoneIds.Put("Belarus Standard Time", "Europe/Minsk");
            WindowsToZoneIds.Put("Bougainville Standard Time", "Pacific/Bougainville");
            WindowsToZoneIds.Put("Canada Central Standard Time", "America/Regina");
            WindowsToZoneIds.Put("Cape Verde Standard Time", "Atlantic/Cape_Verde");
            WindowsToZoneIds.Put("Caucasus Standard Time", "Asia/Yerevan");
            WindowsToZoneIds.Put("Cen. Australia Standard Time", "Australia/Adelaide");
            WindowsToZoneIds.Put("Central America Standard Time", "America/Guatemala");
            WindowsToZoneIds.Put("Central Asia Standard Time", "Asia/Almaty");
            WindowsToZoneIds.Put("Central Brazilian Standard Time", "America/Cuiaba");
            WindowsToZoneIds.Put("Central Europe Standard Time", "Europe/Budapest");
            WindowsToZoneIds.Put("Central European Standard Time", "Europe/Warsaw");
            WindowsToZoneIds.Put("Central Pacific Standard Time", "Pacific/Guadalcanal");
            WindowsToZoneIds.Put("Central Standard Time (Mexico)", "America/Mexico_City");
            WindowsToZoneIds.Put("Central Standard Time", "America/Chicago");
            WindowsToZoneIds.Put("Chatham Islands Standard Time", "Pacific/Chatham");
            WindowsToZoneIds.Put("China Standard Time", "Asia/Shanghai");
            WindowsToZoneIds.Put("Cuba Standard Time", "America/Havana");
            WindowsToZoneIds.Put("Dateline Standard Time", "Etc/GMT+12");
            WindowsToZoneIds.Put("E. Africa Standard Time", "Africa/Nairobi");
            WindowsToZoneIds.Put("E. Australia Standard Time", "Australia/Brisbane");
            WindowsToZoneIds.Put("E. Europe Standard Time", "Europe/Chisinau");
            WindowsToZoneIds.Put("E. South America Standard Time", "America/Sao_Paulo");
            WindowsToZoneIds.Put("Easter Island Standard Time", "Pacific/Easter");
            WindowsToZoneIds.Put("Eastern Standard Time (Mexico)", "America/Cancun");
            WindowsToZoneIds.Put("Eastern Standard Time", "America/New_York");
            WindowsToZoneIds.Put("Egypt Standard Time", "Africa/Cairo");
            WindowsToZoneIds.Put("Ekaterinburg Standard Time", "Asia/Yekaterinburg");
            WindowsToZoneIds.Put("Fiji Standard Time", "Pacific/Fiji");
            WindowsToZoneIds.Put("FLE Standard Time", "Europe/Kiev");
            WindowsToZoneIds.Put("Georgian Standard Time", "Asia/Tbilisi");
            WindowsToZoneIds.Put("GMT Standard Time", "Europe/London");
            WindowsToZoneIds.Put("Greenland Standard Time", "America/Godthab");
            WindowsToZoneIds.Put("Greenwich Standard Time", "Atlantic/Reykjavik");
            WindowsToZoneIds.Put("GTB Standard Time", "Europe/Bucharest");
            WindowsToZoneIds.Put("Haiti Standard Time", "America/Port-au-Prince");
            WindowsToZoneIds.Put("Hawaiian Standard Time", "Pacific/Honolulu");
            WindowsToZoneIds.Put("India Standard Time", "Asia/Calcutta");
            WindowsToZoneIds.Put("Iran Standard Time", "Asia/Tehran");
            WindowsToZoneIds.Put("Israel Standard Time", "Asia/Jerusalem");
            WindowsToZoneIds.Put("Jordan Standard Time", "Asia/Amman");
            WindowsToZoneIds.Put("Kaliningrad Standard Time", "Europe/Kaliningrad");
            WindowsToZoneIds.Put("Korea Standard Time", "Asia/Seoul");
            WindowsToZoneIds.Put("Libya Standard Time", "Africa/Tripoli");
            WindowsToZoneIds.Put("Line Islands Standard Time", "Pacific/Kiritimati");
            WindowsToZoneIds.Put("Lord Howe Standard Time", "Australia/Lord_Howe");
            WindowsToZoneIds.Put("Magadan Standard Time", "Asia/Magadan");
            WindowsToZoneIds.Put("Marquesas Standard Time", "Pacific/Marquesas");
            WindowsToZoneIds.Put("Mauritius Standard Time", "Indian/Mauritius");
            WindowsToZoneIds.Put("Middle East Standard Time", "Asia/Beirut");
            WindowsToZoneIds.Put("Montevideo Standard Time", "America/Montevideo");
            WindowsToZoneIds.Put("Morocco Standard Time", "Africa/Casablanca");
            WindowsToZoneIds.Put("Mountain Standard Time (Mexico)", "America/Chihuahua");
            WindowsToZoneIds.Put("Mountain Standard Time", "America/Denver");
            WindowsToZoneIds.Put("Myanmar Standard Time", "Asia/Rangoon");
            WindowsToZoneIds.Put("N. Central Asia Standard Time", "Asia/Novosibirsk");
            WindowsToZoneIds.Put("Namibia Standard Time", "Africa/Windhoek");
            WindowsToZoneIds.Put("Nepal Standard Time", "Asia/Katmandu");
            WindowsToZoneIds.Put("New Zealand Standard Time", "Pacific/Auckland");
            WindowsToZoneIds.Put("Newfoundland Standard Time", "America/St_Johns");
            WindowsToZoneIds.Put("Norfolk Standard Time", "Pacific/Norfolk");
            WindowsToZoneIds.Put("North Asia East Standard Time", "Asia/Irkutsk");
            WindowsToZoneIds.Put("North Asia Standard Time", "Asia/Krasnoyarsk");
            WindowsToZoneIds.Put("North Korea Standard Time", "Asia/Pyongyang");
            WindowsToZoneIds.Put("Omsk Standard Time", "Asia/Omsk");
            WindowsToZoneIds.Put("Pacific SA Standard Time", "America/Santiago");
            WindowsToZoneIds.Put("Pacific Standard Time (Mexico)", "America/Tijuana");
            WindowsToZoneIds.Put("Pacific Standard Time", "America/Los_Angeles");
            WindowsToZoneIds.Put("Pakistan Standard Time", "Asia/Karachi");
            WindowsToZoneIds.Put("Paraguay Standard Time", "America/Asuncion");
            WindowsToZoneIds.Put("Romance Standard Time", "Europe/Paris");
            WindowsToZoneIds.Put("Russia Time Zone 10", "Asia/Srednekolymsk");
            WindowsToZoneIds.Put("Russia Time Zone 11", "Asia/Kamchatka");
            WindowsToZoneIds.Put("Russia Time Zone 3", "Europe/Samara");
            WindowsToZoneIds.Put("Russian Standard Time", "Europe/Moscow");
            WindowsToZoneIds.Put("SA Eastern Standard Time", "America/Cayenne");
            WindowsToZoneIds.Put("SA Pacific Standard Time", "America/Bogota");
            WindowsToZoneIds.Put("SA Western Standard Time", "America/La_Paz");
            WindowsToZoneIds.Put("Saint Pierre Standard Time", "America/Miquelon");
            WindowsToZoneIds.Put("Sakhalin Standard Time", "Asia/Sakhalin");
            WindowsToZoneIds.Put("Samoa Standard Time", "Pacific/Apia");
            WindowsToZoneIds.Put("SE Asia Standard Time", "Asia/Bangkok");
            WindowsToZoneIds.Put("Singapore Standard Time", "Asia/Singapore");
            WindowsToZoneIds.Put("South Africa Standard Time", "Africa/Johannesburg");
            WindowsToZoneIds.Put("Sri Lanka Standard Time", "Asia/Colombo");
            WindowsToZoneIds.Put("Syria Standard Time", "Asia/Damascus");
            WindowsToZoneIds.Put("Taipei Standard Time", "Asia/Taipei");
            WindowsToZoneIds.Put("Tasmania Standard Time", "Australia/Hobart");
            WindowsToZoneIds.Put("Tocantins Standard Time", "America/Araguaina");
            WindowsToZoneIds.Put("Tokyo Standard Time", "Asia/Tokyo");
            WindowsToZoneIds.Put("Tomsk Standard Time", "Asia/Tomsk");
            WindowsToZoneIds.Put("Tonga Standard Time", "Pacific/Tongatapu");
            WindowsToZoneIds.Put("Transbaikal Standard Time", "Asia/Chita");
            WindowsToZoneIds.Put("Turkey Standard Time", "Europe/Istanbul");
            WindowsToZoneIds.Put("Turks And Caicos Standard Time", "America/Grand_Turk");
            WindowsToZoneIds.Put("Ulaanbaatar Standard Time", "Asia/Ulaanbaatar");
            WindowsToZoneIds.Put("US Eastern Standard Time", "America/Indianapolis");
            WindowsToZoneIds.Put("US Mountain Standard Time", "America/Phoenix");
            WindowsToZoneIds.Put("UTC", "Etc/GMT");
            WindowsToZoneIds.Put("UTC+12", "Etc/GMT-12");
            WindowsToZoneIds.Put("UTC-02", "Etc/GMT+2");
            WindowsToZoneIds.Put("UTC-08", "Etc/GMT+8");
            WindowsToZoneIds.Put("UTC-09", "Etc/GMT+9");
            WindowsToZoneIds.Put("UTC-11", "Etc/GMT+11");
            WindowsToZoneIds.Put("Venezuela Standard Time", "America/Caracas");
            WindowsToZoneIds.Put("Vladivostok Standard Time", "Asia/Vladivostok");
            WindowsToZoneIds.Put("W. Australia Standard Time", "Australia/Perth");
            WindowsToZoneIds.Put("W. Central Africa Standard Time", "Africa/Lagos");
            WindowsToZoneIds.Put("W. Europe Standard Time", "Europe/Berlin");
            WindowsToZoneIds.Put("W. Mongolia Standard Time", "Asia/Hovd");
            WindowsToZoneIds.Put("West Asia Standard Time", "Asia/Tashkent");
            WindowsToZoneIds.Put("West Bank Standard Time", "Asia/Hebron");
            WindowsToZoneIds.Put("West Pacific Standard Time", "Pacific/Port_Moresby");
            WindowsToZoneIds.Put("Yakutsk Standard Time", "Asia/Yakutsk");

            // Windows <-> Windows
            // newer versions of Windows and of the cldr file use these names for the older ones.
            WindowsZoneAliases.Put("Turks and Caicos Standard Time", "Turks And Caicos Standard Time");
            // Keys are alternative spellings of Windows-style names, and each value is a name that
            // is also a key of the map above.
            WindowsZoneAliases.Put("Cabo Verde Standard Time", "Cape Verde Standard Time");
            WindowsZoneAliases.Put("Coordinated Universal Time", "UTC");
            WindowsZoneAliases.Put("West Bank Gaza Standard Time", "West Bank Standard Time");
            WindowsZoneAliases.Put("Jerusalem Standard Time", "Israel Standard Time");
            WindowsZoneAliases.Put("Russia TZ 1 Standard Time", "Kaliningrad Standard Time");
            WindowsZoneAliases.Put("Russia TZ 2 Standard Time", "Russian Standard Time");
            WindowsZoneAliases.Put("Russia TZ 3 Standard Time", "Russia Time Zone 3");
            WindowsZoneAliases.Put("Russia TZ 4 Standard Time", "Ekaterinburg Standard Time");
            WindowsZoneAliases.Put("Russia TZ 6 Standard Time", "North Asia Standard Time");
            WindowsZoneAliases.Put("Russia TZ 7 Standard Time", "North Asia East Standard Time");
            WindowsZoneAliases.Put("Russia TZ 8 Standard Time", "Yakutsk Standard Time");
            WindowsZoneAliases.Put("Russia TZ 9 Standard Time", "Vladivostok Standard Time");
            WindowsZoneAliases.Put("Russia TZ 10 Standard Time", "Russia Time Zone 10");
            WindowsZoneAliases.Put("Russia TZ 11 Standard Time", "Russia Time Zone 11");
            WindowsZoneAliases.Put("Novosibirsk Standard Time", "N. Central Asia Standard Time");
            WindowsZoneAliases.Put("Malay Peninsula Standard Time", "Singapore Standard Time");

            // timezone abbreviations to UTC offsets
            ZoneAbbreviationOffsets.Put("ACDT", "+1030");
            // Values are signed hhmm strings that NormalizeDateText splices into the text in place
            // of the abbreviation; it looks up only the last four and the last three characters of
            // the text.
            ZoneAbbreviationOffsets.Put("ACST", "+0930");
            ZoneAbbreviationOffsets.Put("ADT", "-0300");
            ZoneAbbreviationOffsets.Put("AEDT", "+1100");
            ZoneAbbreviationOffsets.Put("AEST", "+1000");
            ZoneAbbreviationOffsets.Put("AHDT", "-0900");
            ZoneAbbreviationOffsets.Put("AHST", "-1000");
            ZoneAbbreviationOffsets.Put("AST", "-0400");
            ZoneAbbreviationOffsets.Put("AT", "-0200");
            ZoneAbbreviationOffsets.Put("AWDT", "+0900");
            ZoneAbbreviationOffsets.Put("AWST", "+0800");
            ZoneAbbreviationOffsets.Put("BAT", "+0300");
            ZoneAbbreviationOffsets.Put("BDST", "+0200");
            ZoneAbbreviationOffsets.Put("BET", "-1100");
            ZoneAbbreviationOffsets.Put("BST", "-0300");
            ZoneAbbreviationOffsets.Put("BT", "+0300");
            ZoneAbbreviationOffsets.Put("BZT2", "-0300");
            ZoneAbbreviationOffsets.Put("CADT", "+1030");
            ZoneAbbreviationOffsets.Put("CAST", "+0930");
            ZoneAbbreviationOffsets.Put("CAT", "-1000");
            ZoneAbbreviationOffsets.Put("CCT", "+0800");
            ZoneAbbreviationOffsets.Put("CDT", "-0500");
            ZoneAbbreviationOffsets.Put("CED", "+0200");
            ZoneAbbreviationOffsets.Put("CET", "+0100");
            ZoneAbbreviationOffsets.Put("CEST", "+0200");
            ZoneAbbreviationOffsets.Put("CST", "-0600");
            ZoneAbbreviationOffsets.Put("EAST", "+1000");
            ZoneAbbreviationOffsets.Put("EDT", "-0400");
            ZoneAbbreviationOffsets.Put("EED", "+0300");
            ZoneAbbreviationOffsets.Put("EET", "+0200");
            ZoneAbbreviationOffsets.Put("EEST", "+0300");
            ZoneAbbreviationOffsets.Put("EST", "-0500");
            ZoneAbbreviationOffsets.Put("FST", "+0200");
            ZoneAbbreviationOffsets.Put("FWT", "+0100");
            ZoneAbbreviationOffsets.Put("GMT", "+0000");
            ZoneAbbreviationOffsets.Put("GST", "+1000");
            ZoneAbbreviationOffsets.Put("HDT", "-0900");
            ZoneAbbreviationOffsets.Put("HST", "-1000");
            ZoneAbbreviationOffsets.Put("IDLE", "+1200");
            ZoneAbbreviationOffsets.Put("IDLW", "-1200");
            ZoneAbbreviationOffsets.Put("IST", "+0530");
            ZoneAbbreviationOffsets.Put("IT", "+0330");
            ZoneAbbreviationOffsets.Put("JST", "+0900");
            ZoneAbbreviationOffsets.Put("JT", "+0700");
            ZoneAbbreviationOffsets.Put("MDT", "-0600");
            ZoneAbbreviationOffsets.Put("MED", "+0200");
            ZoneAbbreviationOffsets.Put("MET", "+0100");
            ZoneAbbreviationOffsets.Put("MEST", "+0200");
            ZoneAbbreviationOffsets.Put("MEWT", "+0100");
            ZoneAbbreviationOffsets.Put("MST", "-0700");
            ZoneAbbreviationOffsets.Put("MT", "+0800");
            ZoneAbbreviationOffsets.Put("NDT", "-0230");
            ZoneAbbreviationOffsets.Put("NFT", "-0330");
            ZoneAbbreviationOffsets.Put("NT", "-1100");
            ZoneAbbreviationOffsets.Put("NST", "+0630");
            ZoneAbbreviationOffsets.Put("NZ", "+1100");
            ZoneAbbreviationOffsets.Put("NZST", "+1200");
            ZoneAbbreviationOffsets.Put("NZDT", "+1300");
            ZoneAbbreviationOffsets.Put("NZT", "+1200");
            ZoneAbbreviationOffsets.Put("PDT", "-0700");
            ZoneAbbreviationOffsets.Put("PST", "-0800");
            ZoneAbbreviationOffsets.Put("ROK", "+0900");
            ZoneAbbreviationOffsets.Put("SAD", "+1000");
            ZoneAbbreviationOffsets.Put("SAST", "+0900");
            ZoneAbbreviationOffsets.Put("SAT", "+0900");
            ZoneAbbreviationOffsets.Put("SDT", "+1000");
            ZoneAbbreviationOffsets.Put("SST", "+0200");
            ZoneAbbreviationOffsets.Put("SWT", "+0100");
            ZoneAbbreviationOffsets.Put("USZ3", "+0400");
            ZoneAbbreviationOffsets.Put("USZ4", "+0500");
            ZoneAbbreviationOffsets.Put("USZ5", "+0600");
            ZoneAbbreviationOffsets.Put("USZ6", "+0700");
            // These zero offsets are spliced in with their minus sign, as "-0000".
            ZoneAbbreviationOffsets.Put("UT", "-0000");
            ZoneAbbreviationOffsets.Put("UTC", "-0000");
            ZoneAbbreviationOffsets.Put("UZ10", "+1100");
            ZoneAbbreviationOffsets.Put("WAT", "-0100");
            ZoneAbbreviationOffsets.Put("WET", "-0000");
            ZoneAbbreviationOffsets.Put("WST", "+0800");
            ZoneAbbreviationOffsets.Put("YDT", "-0800");
            ZoneAbbreviationOffsets.Put("YST", "-0900");
            ZoneAbbreviationOffsets.Put("ZP4", "+0400");
            ZoneAbbreviationOffsets.Put("ZP5", "+0500");
            ZoneAbbreviationOffsets.Put("ZP6", "+0600");

            #endregion
        }

        /// <summary>
        /// Provided a .NETish timezone key, returns an associated Windows timezone name; on failure, throws an exception.
        /// </summary>
        public static string ResolveWindowsZone(string timeZone)
        {
            string rv;
            // A missing id raises MessageException naming the id, and FindTimeZone lets it through
            // to its caller.
            if (ZoneIdsToWindows.ContainsKey(timeZone))
            {
                rv = ZoneIdsToWindows.GetItem(timeZone);
            }
            else
            {
                throw new MessageException("Unable to resolve the timezone \"" + timeZone + "\" to one recognized by the system.");
            }
            return rv;
        }
        #endregion

        #region Text

        /// <summary>
        /// Converts a Java-style date format into the equivalent .NET date format, leaving
        /// quoted text untouched.
        /// </summary>
        public static string ConvertFormatSpecifier(string format)
        {

            SqlTextBuilder result;
            int d, p, old;
            bool isString;
            string w;

            // Null or empty is returned as is.
            if (StringUtil.IsNullOrEmpty(format))
            {
                return format;
            }

            result = new SqlTextBuilder();
            // d is the index of the last quote found, p the start of the current slice, and
            // isString is true while the slice is pattern text outside quotes; the text is taken
            // to start outside quotes.
            d = -1;
            p = 0;
            old = 0;
            isString = true;

            do
            {
                // Each pass finds the next quote after d; −1 means none are left, and the last
                // slice then runs to the end of the string.
                d = format.IndexOf("'", d + 1);
                old = d;

                if (isString)
                {
                    if (d == -1)
                    {
                        old = format.Length;
                    }

                    // Slice from the previous boundary up to this quote. After the first pass p
                    // holds a quote index, so each later slice begins at a quote character and the
                    // quotes appear in the result.
                    w = StringUtil2.Substring(format, p, old);

                    // need to transpose Java-style date format into
                    // .NET-style

                    w = w.Replace("S", "f"); // replace milliseconds format

                    // ZZZ is collapsed before single Z is lowered, so both Z and ZZZ end up as z.
                    w = w.Replace("ZZZ", "Z"); // collapse extended offsets
                    w = w.Replace("Z", "z"); // Flip time zone offset

                    // EEEE must be replaced before EEE; in the other order "EEEE" would become
                    // "dddE".
                    w = w.Replace("EEEE", "dddd"); // make days full day names
                    w = w.Replace("EEE", "ddd"); // make days abbreviated day names

                    // Every 'a' becomes 'tt', which gives the full AM/PM marker.
                    w = w.Replace("a", "tt"); // converts the am/pm marker
                    w = w.Replace("G", "g"); // converts the era marker

                    // Example: "EEE MMM d HH:mm:ss Z yyyy" has no quotes, so the whole text is one
                    // pattern slice and becomes "ddd MMM d HH:mm:ss z yyyy"; "SSS" in a pattern
                    // slice would become "fff".
                    result.Append(w);

                    isString = false;
                }
                else
                {
                    // Quoted text is appended unchanged, so literal words inside quotes are not
                    // rewritten.
                    result.Append(StringUtil2.Substring(format, p, old));

                    isString = true;
                }

                // The quote just found becomes the start of the next slice; the loop ends after
                // the pass that found no quote.
                p = d;
            }
            while (d > -1);

            return result.ToString();
        }
        #endregion
    }
}
