/*
 * Turns strings into typed values chosen by a numeric type code, and turns values back into
 * strings, using per-instance settings for culture, date and time patterns, GMT/UTC handling,
 * rounding scale and binary encoding. Instances are clones of the static Default (invariant
 * culture) and are configured through setter calls in one of two factory methods: one reads
 * connection properties with fixed fallback patterns, the other also reads provider configuration.
 * ConvertValue hands off to ConvertValueCore, which dispatches to the private Parse helpers. Date
 * text goes through one static parser under a lock, while time text is tried as a clock value and
 * then as a P-prefixed duration. FormatValue picks a pattern from the tag that parsing set on a
 * date value, and FormatWithPattern renders it.
 */
using System;
using System.Globalization;
using System.Threading;
using EvdeFen.Sql;

namespace SqlFunctions;

internal partial class ValueConverter
{
    /// <summary>
    /// Prototype for every configured instance: the static constructor creates it with the
    /// invariant culture, and both factories clone it.
    /// </summary>
    public static ValueConverter Default;

    /// <summary>
    /// One parser for all instances; ParseWithParser holds its monitor while using it, so
    /// concurrent conversions are serialized.
    /// </summary>
    private static FlexibleDateTime sharedParser;

    /// <summary>
    /// Passed by ConvertValue as the assumeGmt flag, which only date-time (type 6) parsing uses.
    /// </summary>
    private bool reportsGmtTime;

    /// <summary>
    /// When set, type 6 results are turned to universal time, and FormatWithPattern renders dates
    /// in universal time with a fixed "+00:00" zone.
    /// </summary>
    private bool convertToUtc;

    /// <summary>
    /// Formats tried first by the shared parser; Clone copies the array reference, so a clone and
    /// its source share the same array.
    /// </summary>
    private string[] preferredDateFormats;

    /// <summary>
    /// Pattern FormatValue uses when a date carries no date-only or time-only tag, or when the
    /// matching specific pattern is empty.
    /// </summary>
    private string dateTimeFormat;

    /// <summary>
    /// Used for values tagged 1 (date-only) when non-empty; Clone does not copy it.
    /// </summary>
    private string dateFormat;

    /// <summary>
    /// Used for values tagged 2 (time-only) when non-empty; Clone does not copy it.
    /// </summary>
    private string timeFormat;

    /// <summary>
    /// Drives all number parsing and formatting and culture-aware date parsing; the constructor
    /// leaves it null, so it reaches clones only through Default or SetCulture.
    /// </summary>
    private CultureInfo culture;

    /// <summary>
    /// Read only in ConvertValueCore's default branch: an unknown type code yields null instead of
    /// the raw string.
    /// </summary>
    private bool replaceInvalidDates;

    /// <summary>
    /// When set, any exception during conversion becomes a null result instead of propagating.
    /// </summary>
    private bool replaceInvalidTypes;

    /// <summary>
    /// Lets ParseWithParser force GMT for short values without a colon, under Standard or Default
    /// date handling only.
    /// </summary>
    private bool useGmtForDates;

    /// <summary>
    /// "BASE64" or "HEXTEXT", compared ignoring case; any other value makes ParseBinary take the
    /// raw ISO-8859-1 bytes.
    /// </summary>
    private string binaryDataFormat;

    private static CultureInfo invariantCulture;

    /// <summary>
    /// Only Standard and Default allow the useGmtForDates override in ParseWithParser; Source
    /// disables it.
    /// </summary>
    private DateHandling dateHandling;

    /// <summary>
    /// When set, FormatWithPattern writes booleans as "1" and "0" rather than their ToString text.
    /// </summary>
    private bool booleanAsBit;

    /// <summary>
    /// Number of fractional-second digits kept for type 6 values; 0 to 2 truncate milliseconds,
    /// while 3 or any out-of-range value leaves them unchanged.
    /// </summary>
    private int timeScale;

    static ValueConverter()
    {
        sharedParser = new FlexibleDateTime();
        invariantCulture = CultureInfo.InvariantCulture;
        // invariantCulture must be assigned before this line, because the culture is copied onto
        // Default right after construction.
        Default = new ValueConverter();
        // The private constructor leaves culture null, so Default gets it here and every later
        // clone inherits it.
        Default.culture = invariantCulture;
    }

    public static ValueConverter CreateDefault(IDataConnection connection)
    {
        ValueConverter converter = Default.Clone();
        converter.SetUseGmtForDates(ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseGMTForDates, defaultValue: false));
        // Both reportsGmtTime and convertToUtc come from the same property, so here they are
        // always equal; a value that fails strict parsing falls back to false.
        converter.SetReportsGmtTime(GetBoolProperty(connection, "convertdatetimetogmt", false));
        converter.SetConvertToUtc(GetBoolProperty(connection, "convertdatetimetogmt", false));
        string format = connection.GetConnectionProperty("DateTimeStringFormat");
        if (Utilities.IsNullOrEmpty(format))
        {
            // The fallback patterns apply when the connection property is null or empty; the
            // date-time pattern ends in zzz, which FormatWithPattern replaces with "+00:00" under
            // UTC conversion.
            format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
        }

        converter.SetDateTimeFormat(format);
        format = connection.GetConnectionProperty("DateStringFormat");
        if (Utilities.IsNullOrEmpty(format))
        {
            format = "yyyy-MM-dd";
        }

        converter.SetDateFormat(format);
        format = connection.GetConnectionProperty("TimeStringFormat");
        if (Utilities.IsNullOrEmpty(format))
        {
            format = "HH:mm:ss.fff";
        }

        converter.SetTimeFormat(format);
        converter.SetPreferredDateFormats(new string[0]);
        converter.SetDateHandling(DateHandling.Standard);
        converter.SetBooleanAsBit(GetBoolProperty(connection, "BooleanAsBit", false));
        // A scale of 3 turns off millisecond truncation in ParseDateValue.
        converter.SetTimeScale(3);
        return converter;
    }

    public static ValueConverter CreateFromConnection(IDataConnection connection)
    {
        ValueConverter converter = Default.Clone();
        converter.SetUseGmtForDates(ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseGMTForDates, defaultValue: false));
        converter.SetConvertToUtc(GetBoolProperty(connection, "convertdatetimetogmt", false));
        // Unlike CreateDefault, GMT reporting here comes from provider configuration with a
        // default of true, separate from the connection's UTC conversion flag.
        converter.SetReportsGmtTime(ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.ReportsGMTTime, defaultValue: true));
        // Can be null when neither the connection nor the configuration supplies any format text.
        converter.SetPreferredDateFormats(GetPreferredDateFormats(connection));
        converter.SetDateTimeFormat(ProviderConfiguration.ConfigReader.GetConfigAsString(EvdeFen.Sql.DbOptions.SourceDatetimeStringFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
        converter.SetReplaceInvalidDates(GetBoolProperty(connection, "replaceinvaliddateswithnull", false));
        converter.SetReplaceInvalidTypes(GetBoolProperty(connection, "ReplaceInvalidTypesWithNull", false));
        // Source handling disables the short-date GMT override in ParseWithParser even when
        // useGmtForDates is on.
        converter.SetDateHandling(DateHandling.Source);
        // A missing or unparsable property leaves the scale at 3, which keeps all milliseconds.
        converter.SetTimeScale(GetIntProperty(connection, "defaulttimestampscale", 3));
        // Sets the base for time-only values; text that does not match MMM/dd/yyyy leaves the base
        // unset, so GetBaseTicks later falls back to the Unix epoch.
        converter.SetEmptyDateValue(Utilities.FirstNonEmpty(connection.GetConnectionProperty("EmptyDateValue"), null));
        return converter;
    }

    public static FlexibleDateTime MakeDate(int year, int month, int day)
    {
        return new FlexibleDateTime(year, month, day);
    }

    /// <summary>
    /// Hours of 24 or more are split: the remainder sets the hour on the epoch day and the quotient
    /// is added as days, so 27 hours becomes 03:00 on the epoch day plus one day.
    /// </summary>
    public static FlexibleDateTime MakeTimeValue(int hours, int minutes, int seconds, int milliseconds)
    {
        FlexibleDateTime time = new FlexibleDateTime(1970, 1, 1, hours % 24, minutes, seconds, milliseconds);
        time.AddDays(hours / 24);
        return time;
    }

    /// <summary>
    /// -1 marks "not set yet"; GetBaseTicks fills it lazily, and Clone copies whatever value it
    /// holds at that moment.
    /// </summary>
    private long baseDateTicks = -1L;

    /// <summary>
    /// Private, so instances come only from the static constructor and Clone; useGmtForDates and
    /// the binary format are read from configuration each time, and culture stays null.
    /// </summary>
    private ValueConverter()
    {
        reportsGmtTime = false;
        convertToUtc = false;
        preferredDateFormats = new string[0];
        replaceInvalidDates = false;
        useGmtForDates = ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseGMTForDates, defaultValue: false);
        replaceInvalidTypes = false;
        dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
        binaryDataFormat = ProviderConfiguration.ConfigReader.GetConfigAsString(EvdeFen.Sql.DbOptions.BinaryDataFormat, "BASE64");
        timeScale = 3;
        dateHandling = DateHandling.Default;
        booleanAsBit = false;
    }

    /// <summary>
    /// Copies most settings but not dateFormat, timeFormat, useGmtForDates or timeScale; those take
    /// the constructor's values, which is why the factories set them again after cloning.
    /// </summary>
    public ValueConverter Clone()
    {
        ValueConverter converter = new ValueConverter();
        converter.reportsGmtTime = reportsGmtTime;
        converter.convertToUtc = convertToUtc;
        converter.preferredDateFormats = preferredDateFormats;
        converter.culture = culture;
        converter.replaceInvalidDates = replaceInvalidDates;
        converter.replaceInvalidTypes = replaceInvalidTypes;
        converter.dateTimeFormat = dateTimeFormat;
        converter.binaryDataFormat = binaryDataFormat;
        converter.dateHandling = dateHandling;
        converter.booleanAsBit = booleanAsBit;
        converter.baseDateTicks = baseDateTicks;
        return converter;
    }

    public void SetUseGmtForDates(bool value)
    {
        useGmtForDates = value;
    }

    public void SetReportsGmtTime(bool value)
    {
        reportsGmtTime = value;
    }

    public void SetConvertToUtc(bool value)
    {
        convertToUtc = value;
    }

    public void SetReplaceInvalidDates(bool value)
    {
        replaceInvalidDates = value;
    }

    public void SetReplaceInvalidTypes(bool value)
    {
        replaceInvalidTypes = value;
    }

    public void SetPreferredDateFormats(string[] formats)
    {
        preferredDateFormats = formats;
    }

    public void SetDateTimeFormat(string format)
    {
        dateTimeFormat = format;
    }

    public void SetDateFormat(string format)
    {
        dateFormat = format;
    }

    public void SetTimeFormat(string format)
    {
        timeFormat = format;
    }

    public void SetTimeScale(int scale)
    {
        timeScale = scale;
    }

    /// <summary>
    /// An empty value, or one that raises a DetailedException when parsed, stores -1, which
    /// GetBaseTicks treats as unset.
    /// </summary>
    public void SetEmptyDateValue(string value)
    {
        baseDateTicks = ParseBaseDateTicks(value);
    }

    public void SetDateHandling(DateHandling handling)
    {
        dateHandling = handling;
    }

    public void SetCulture(CultureInfo value)
    {
        culture = value;
    }

    public void SetBooleanAsBit(bool value)
    {
        booleanAsBit = value;
    }

    public CultureInfo GetCulture()
    {
        return culture;
    }

    /// <summary>
    /// Uses the instance's reportsGmtTime as the assumeGmt flag; callers that need a different flag
    /// for one value call ConvertValueCore directly.
    /// </summary>
    public object ConvertValue(string value, int typeCode, int scale)
    {
        return ConvertValueCore(value, typeCode, scale, reportsGmtTime);
    }

    /// <summary>
    /// Type 16 passes the input through unchanged, even when it is null; for every other code a
    /// null input gives null before any parsing. Any exception from a helper ends in the catch
    /// below, which either nulls the result or rethrows it as a DetailedException.
    /// </summary>
    public object ConvertValueCore(string value, int typeCode, int scale, bool assumeGmt)
    {
        object result;
        if (typeCode == 16)
        {
            result = value;
        }
        else if (value == null)
        {
            result = null;
        }
        else
        {
            try
            {
                switch (typeCode)
                {
                    // The unsigned codes reuse the signed helpers and reinterpret the bits with a
                    // cast; for example code 14 with "-1" gets 255 from ParseByte, and the cast
                    // back to sbyte gives -1.
                    case 14:
                        result = (sbyte)ParseByte(value);
                        break;
                    case 18:
                        result = (ushort)ParseShort(value);
                        break;
                    case 19:
                        result = (uint)ParseInt(value);
                        break;
                    case 20:
                        result = (ulong)ParseLong(value);
                        break;
                    case 2:
                        result = ParseByte(value);
                        break;
                    case 10:
                        result = ParseShort(value);
                        break;
                    case 11:
                        result = ParseInt(value);
                        break;
                    case 12:
                        result = ParseLong(value);
                        break;
                    case 3:
                        result = ParseBool(value);
                        break;
                    case 7:
                        result = ParseDecimal(value, scale);
                        break;
                    case 8:
                        result = ParseDouble(value, scale);
                        break;
                    case 15:
                        result = ParseFloat(value, scale);
                        break;
                    // Date-only parse that never assumes GMT and truncates no milliseconds; the
                    // parsed value is tagged 1 so FormatValue later picks dateFormat.
                    case 5:
                        try
                        {
                            result = ParseDateValue(value, false, preferredDateFormats, true);
                        }
                        catch (DetailedException ex)
                        {
                            // With date literals supported, unparsable text is returned as the raw
                            // string straight from the method, skipping the outer catch.
                            if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsDateLiterals, defaultValue: false))
                            {
                                return value;
                            }

                            throw new DetailedException("", ErrorFactory.Q("Error parsing date value [{0}].", value, ex));
                        }

                        break;
                    case 6:
                        try
                        {
                            FlexibleDateTime dateTime = ParseDateValue(value, assumeGmt, preferredDateFormats, false);
                            // The null check covers empty input, for which ParseDateValue returns
                            // null rather than throwing.
                            result = (convertToUtc && dateTime != null) ? dateTime.ToUniversal() : dateTime;
                        }
                        catch (DetailedException ex)
                        {
                            if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsDateLiterals, defaultValue: false))
                            {
                                return value;
                            }

                            throw new DetailedException("", ErrorFactory.Q("Error parsing date value [{0}].", value), ex);
                        }

                        break;
                    case 17:
                        result = ParseTime(value);
                        break;
                    case 1001:
                        result = ParseType(value);
                        break;
                    case 1:
                        result = ParseBinary(value);
                        break;
                    // Unknown codes return the input string, or null when replaceInvalidDates is
                    // set.
                    default:
                        result = replaceInvalidDates ? null : value;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Also applies to the DetailedException thrown by the date branches, so with this
                // flag set a bad date becomes null as well.
                if (replaceInvalidTypes)
                {
                    result = null;
                }
                else
                {
                    // A DetailedException is rethrown as is; anything else, such as an
                    // OverflowException from a numeric helper, is wrapped in one with its message.
                    if (ex is DetailedException)
                    {
                        throw;
                    }

                    throw new DetailedException("CoreTypeConverter", Utilities.GetExceptionMessage(ex), ex);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Tag 1 (set on date-only parses) selects dateFormat and tag 2 (set on times) selects
    /// timeFormat; an empty specific pattern, or any other tag or value type, keeps dateTimeFormat.
    /// </summary>
    public string FormatValue(object value)
    {
        string format = dateTimeFormat;
        if (value is FlexibleDateTime dateTime)
        {
            int tag = dateTime.GetTag();
            if (tag == 1)
            {
                if (!Utilities.IsNullOrEmpty(dateFormat))
                {
                    format = dateFormat;
                }
            }
            else if (tag == 2 && !Utilities.IsNullOrEmpty(timeFormat))
            {
                format = timeFormat;
            }
        }

        return FormatWithPattern(value, format);
    }

    /// <summary>
    /// Null and DBNull both give null. Decimal, float and double use the general format with the
    /// instance culture's number format, so the decimal separator follows that culture.
    /// </summary>
    public string FormatWithPattern(object value, string format)
    {
        string text;
        if (value == null)
        {
            text = null;
        }
        else if (value == DBNull.Value)
        {
            text = null;
        }
        else if (value is decimal)
        {
            text = ((IFormattable)value).ToString(null, culture.NumberFormat);
        }
        else if (value is float || value is double)
        {
            text = ((IFormattable)value).ToString(null, culture.NumberFormat);
        }
        else if (!(value is FlexibleDateTime dateTime))
        {
            // Non-date values use ToString, except that booleans become "1"/"0" when booleanAsBit
            // is set.
            text = (!(value is bool) || !booleanAsBit) ? value.ToString() : ((bool)value ? "1" : "0");
        }
        else if (!convertToUtc)
        {
            text = dateTime.FormatWithCulture(format, false, culture);
        }
        else
        {
            // In UTC mode, the trailing run of z/Z letters is located so the offset can be written
            // as a fixed "+00:00" rather than formatted.
            FlexibleDateTime universal = dateTime.ToUniversal();
            int zoneIndex = -1;
            // Scans backward and stops at the first non-zone letter; for "...fffzzz", zoneIndex
            // ends at the first of the three z's, while a z earlier in the pattern is never
            // reached.
            for (int i = format.Length - 1; i >= 0; i--)
            {
                char c = format[i];
                if (c == 'Z' || c == 'z')
                {
                    zoneIndex = i;
                    continue;
                }

                break;
            }

            // With no trailing zone letters (zoneIndex -1), the whole pattern is used and nothing
            // is appended.
            string pattern = ((zoneIndex <= -1) ? format : StringSlicer.g(format, 0, zoneIndex));
            string formatted = universal.FormatWithCulture(pattern, false, culture);
            text = ((zoneIndex != -1) ? (formatted + "+00:00") : formatted);
        }

        return text;
    }

    /// <summary>
    /// A DetailedException from strict parsing yields the default, as does whatever ParseBoolStrict
    /// returns for a missing property.
    /// </summary>
    private static bool GetBoolProperty(IDataConnection connection, string name, bool defaultValue)
    {
        try
        {
            return Utilities.ParseBoolStrict(connection.GetConnectionProperty(name), defaultValue);
        }
        catch (DetailedException)
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Merges the PreferredDateFormats connection property (text first; null counts as empty) with
    /// the configured PreferredDateFormats list, putting ';' between entries, and splits the
    /// combined text on ';'.
    /// </summary>
    private static string[] GetPreferredDateFormats(IDataConnection connection)
    {
        string[] configFormats = ProviderConfiguration.ConfigReader.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.PreferredDateFormats, new string[0]);
        string connectionFormats = connection.GetConnectionProperty("PreferredDateFormats");
        TextBuilder builder = new TextBuilder();
        builder.uS((connectionFormats != null) ? connectionFormats : "");
        foreach (string format in configFormats)
        {
            // A ';' is added only when the builder check finds content that does not already end
            // in ';', so a connection value ending with ';' gets no doubled separator.
            if (builder.B() > 0 && builder.B(builder.B() - 1) != ';')
            {
                builder.uS(";");
            }

            builder.uS(format);
        }

        // Returns null instead of an empty array when builder.B() reports 0.
        return (builder.B() != 0) ? Utilities.SplitString(builder.ToString(), ";") : null;
    }

    /// <summary>
    /// Any DetailedException while reading or parsing the property gives the default.
    /// </summary>
    private static int GetIntProperty(IDataConnection connection, string name, int defaultValue)
    {
        try
        {
            return Utilities.ParseIntOrDefault(connection.GetConnectionProperty(name), defaultValue);
        }
        catch (DetailedException)
        {
            return defaultValue;
        }
    }

    /// <exception cref="Exception">ParseException</exception>
    private int ParseInt(string value)
    {
        // Null or "" gives 0. Otherwise it tries int, then uint (reinterpreted, so "4294967295"
        // gives -1), then a double with no fractional part (so "12.0" gives 12), then
        // "true"/"false".
        int result;
        if (value == null || value.Equals(""))
        {
            result = 0;
        }
        else
        {
            try
            {
                if (int.TryParse(value, NumberStyles.Integer, culture, out var parsed))
                {
                    result = parsed;
                }
                else
                {
                    try
                    {
                        // uint.Parse throws instead of returning false, so its exception becomes
                        // the one rethrown below if the double fallback also fails.
                        uint unsigned = uint.Parse(value, NumberStyles.Integer, culture);
                        result = (int)unsigned;
                    }
                    catch (Exception)
                    {
                        // Convert.ToInt32 throws OverflowException for whole numbers outside int's
                        // range, such as "99999999999"; that exception reaches the outer catch and
                        // is rethrown unchanged.
                        if (double.TryParse(value, NumberStyles.Number, culture, out var number) && number % 1.0 == 0.0)
                        {
                            result = Convert.ToInt32(number);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // "true" and "false" (ignoring case) reach this point through the FormatException
                // that the earlier attempts throw.
                if (Utilities.EqualsIgnoreCase(value, "true"))
                {
                    result = 1;
                }
                else if (Utilities.EqualsIgnoreCase(value, "false"))
                {
                    result = 0;
                }
                else
                {
                    // Only format errors become a ParseException; overflow errors propagate as
                    // they are and are wrapped later by ConvertValueCore.
                    if (ex is FormatException)
                    {
                        throw ErrorFactory.O("ParseException", "Error parsing int value [{0}].", value);
                    }

                    throw;
                }
            }
        }

        return result;
    }

    /// <exception cref="Exception">ParseException</exception>
    private long ParseLong(string value)
    {
        // Same order as ParseInt, but using TryParse at every step, so only the final "no match"
        // case throws; "18446744073709551615" takes the ulong step and becomes -1.
        long result;
        if (value == null || value.Equals(""))
        {
            result = 0L;
        }
        else if (long.TryParse(value, NumberStyles.Integer, culture, out var parsed))
        {
            result = parsed;
        }
        else if (ulong.TryParse(value, NumberStyles.Integer, culture, out var unsigned))
        {
            result = (long)unsigned;
        }
        else if (double.TryParse(value, NumberStyles.Number, culture, out var number) && number % 1.0 == 0.0)
        {
            // Convert.ToInt64 can still throw OverflowException for a whole-number double beyond
            // long's range, and this method does not catch it.
            result = Convert.ToInt64(number);
        }
        else if (Utilities.EqualsIgnoreCase(value, "true"))
        {
            result = 1L;
        }
        else if (Utilities.EqualsIgnoreCase(value, "false"))
        {
            result = 0L;
        }
        else
        {
            throw ErrorFactory.O("ParseException", "Error parsing long value [{0}].", value);
        }

        return result;
    }

    private bool ParseBool(string value)
    {
        return Utilities.ParseBoolStrict(value, false);
    }

    /// <exception cref="Exception">ParseException</exception>
    private decimal ParseDecimal(string value, int scale)
    {
        // Unlike the other numeric helpers, this one trims first, so whitespace-only input gives
        // 0.
        if (value != null)
        {
            value = value.Trim();
        }

        if (value == null || value.Equals(""))
        {
            return new decimal(0);
        }

        // Math.Round on decimal accepts at most 28 decimal places, hence the cap.
        int decimals = Math.Min(scale, 28);
        decimal result = new decimal(0);
        // NumberStyles.Any also admits currency symbols, thousands separators, exponents and
        // parentheses in the instance culture.
        if (decimal.TryParse(value, NumberStyles.Any, culture, out result))
        {
            if (scale > 0)
            {
                // Math.Round uses round-half-to-even, so "2.345" with scale 2 gives 2.34; a scale
                // of 0 or less leaves the value unrounded.
                result = Math.Round(result, decimals);
            }
        }
        else
        {
            throw ErrorFactory.O("ParseException", "Error parsing decimal value [{0}].", value);
        }

        return result;
    }

    /// <summary>
    /// Numeric text is read as a type code for SchemaDefinitions.ToClrType; any other non-empty
    /// text maps to string. This int.TryParse uses the current culture, not the instance culture.
    /// </summary>
    private Type ParseType(string value)
    {
        Type result;
        if (value == null || value.Equals(""))
        {
            result = null;
        }
        else if (int.TryParse(value, out var code))
        {
            result = SchemaDefinitions.ToClrType(code);
        }
        else
        {
            result = typeof(string);
        }

        return result;
    }

    /// <exception cref="Exception">ParseException</exception>
    private double ParseDouble(string value, int scale)
    {
        // Null or "" gives 0; unparsable text throws a ParseException.
        double result;
        if (value == null || value.Equals(""))
        {
            result = 0.0;
        }
        else
        {
            double parsed = 0.0;
            if (double.TryParse(value, NumberStyles.Any, culture, out parsed))
            {
                if (scale <= 0)
                {
                    result = parsed;
                }
                else
                {
                    // Math.Round on double takes 0 to 15 digits, so the scale is clamped;
                    // "3.14159" with scale 2 gives 3.14.
                    double rounded = Math.Round(parsed, Math.Min(Math.Max(0, scale), 15));
                    result = rounded;
                }
            }
            else
            {
                throw ErrorFactory.O("ParseException", "Error parsing double value [{0}].", value);
            }
        }

        return result;
    }

    /// <exception cref="Exception">ParseException</exception>
    private float ParseFloat(string value, int scale)
    {
        // Null or "" gives 0; unparsable text throws a ParseException.
        float result;
        if (value == null || value.Equals(""))
        {
            result = 0f;
        }
        else if (float.TryParse(value, NumberStyles.Any, culture, out var parsed))
        {
            if (scale <= 0)
            {
                result = parsed;
            }
            else
            {
                // The float is widened to double for rounding, with digits clamped to 7, then
                // narrowed back, so the result can differ slightly from the decimal text.
                float rounded = (float)Math.Round(parsed, Math.Min(Math.Max(0, scale), 7));
                result = rounded;
            }
        }
        else
        {
            throw ErrorFactory.O("ParseException", "Error parsing float value [{0}].", value);
        }

        return result;
    }

    /// <exception cref="Exception">ParseException</exception>
    private short ParseShort(string value)
    {
        // Tries short, then ushort (reinterpreted, so "65535" gives -1), then "true"/"false";
        // other format errors become a ParseException.
        short result;
        if (value == null || value.Equals(""))
        {
            result = 0;
        }
        else
        {
            try
            {
                if (short.TryParse(value, NumberStyles.Integer, culture, out var parsed))
                {
                    result = parsed;
                }
                else
                {
                    ushort unsigned = ushort.Parse(value, NumberStyles.Integer, culture);
                    result = (short)unsigned;
                }
            }
            catch (Exception ex)
            {
                if (Utilities.EqualsIgnoreCase(value, "true"))
                {
                    result = 1;
                }
                else if (Utilities.EqualsIgnoreCase(value, "false"))
                {
                    result = 0;
                }
                else
                {
                    // Overflow such as "70000" is not a FormatException, so it is rethrown
                    // unchanged.
                    if (ex is FormatException)
                    {
                        throw ErrorFactory.O("ParseException", "Error parsing short value [{0}].", value, ex);
                    }

                    throw;
                }
            }
        }

        return result;
    }

    /// <exception cref="Exception">ParseException</exception>
    private byte ParseByte(string value)
    {
        // Signed parse comes first and is reinterpreted, so "-1" gives 255 and "200" falls through
        // to the unsigned parse; "300" or non-numeric text throws from byte.Parse, uncaught here.
        byte result;
        if (value == null || value.Equals(""))
        {
            result = 0;
        }
        else if (sbyte.TryParse(value, NumberStyles.Integer, culture, out var parsed))
        {
            result = (byte)parsed;
        }
        else
        {
            result = byte.Parse(value, NumberStyles.Integer, culture);
        }

        return result;
    }

    /// <exception cref="Exception">ParseException</exception>
    private FlexibleDateTime ParseDateValue(string value, bool assumeGmt, string[] formats, bool dateOnly)
    {
        // Null or "" gives null. Otherwise the parsed value is tagged 1 when date-only and 0
        // otherwise, so FormatValue can later pick a matching pattern.
        if (value == null || value.Equals(""))
        {
            return null;
        }

        FlexibleDateTime dateTime = ParseWithParser(value.ToString(), assumeGmt, formats, dateOnly);
        if (dateOnly)
        {
            dateTime.SetTag(1);
        }
        else
        {
            dateTime.SetTag(0);
        }

        // Truncation applies only to date-time values and only for scales 0 to 2.
        if (!dateOnly && timeScale > -1 && timeScale < 3)
        {
            int millisecond = dateTime.Millisecond();
            // Drops the digits beyond the scale; for example with scale 1 and 456 ms the excess is
            // 456 % 100 = 56, leaving 400 ms, and scale 0 removes all 456.
            int excess = millisecond % (int)Math.Pow(10.0, 3 - timeScale);
            dateTime.AddMilliseconds(-excess);
        }

        return dateTime;
    }

    /// <exception cref="Exception">ParseException</exception>
    private FlexibleDateTime ParseTime(string value)
    {
        // Null or "" gives null. Failures from both attempts are swallowed, and only the case
        // where neither produced a value raises a ParseException.
        if (value == null || value.Equals(""))
        {
            return null;
        }

        FlexibleDateTime time = null;
        try
        {
            // Clock-style text such as "10:30:15" is tried first, placed on the base day from
            // GetBaseTicks.
            time = ParseDateTime(value, GetBaseTicks());
        }
        catch (Exception)
        {
        }

        if (time == null)
        {
            try
            {
                // Duration text such as "PT1H30M" is the fallback when the clock-style parse
                // throws.
                time = ParseDuration(value, GetBaseTicks());
            }
            catch (Exception)
            {
            }
        }

        if (time == null)
        {
            throw ErrorFactory.O("ParseException", "Error parsing date value [{0}].", value);
        }

        // Tag 2 makes FormatValue choose timeFormat for this value.
        time.SetTag(2);
        return time;
    }

    /// <exception cref="Exception">ParseException</exception>
    private byte[] ParseBinary(string value)
    {
        // Null gives null, but an empty string still goes through the selected decoder.
        byte[] result;
        if (value == null)
        {
            result = null;
        }
        else if (Utilities.EqualsIgnoreCase("BASE64", binaryDataFormat))
        {
            result = Utilities.DecodeBase64ToBytes(value);
        }
        else if (Utilities.EqualsIgnoreCase("HEXTEXT", binaryDataFormat))
        {
            // Hex text is turned into ISO-8859-1 bytes before Utilities.DecodeHexBytes is applied.
            result = Utilities.DecodeHexBytes(Utilities.GetBytesWithEncoding(value, "ISO-8859-1"));
        }
        else
        {
            result = Utilities.GetBytesWithEncoding(value, "ISO-8859-1");
        }

        return result;
    }

    private FlexibleDateTime ParseWithParser(string value, bool assumeGmt, string[] formats, bool dateOnly)
    {
        FlexibleDateTime result = null;
        // For short values with no colon (at most 10 characters, so date-only text), GMT is forced
        // when useGmtForDates is on and handling is Standard or Default.
        if (useGmtForDates && (dateHandling == DateHandling.Standard || dateHandling == DateHandling.Default) && !Utilities.IsNullOrEmpty(value) && !(value.Length > 10) && value.IndexOf(':') == -1)
        {
            assumeGmt = true;
        }

        bool lockTaken = false;
        try
        {
            // The ref overload plus the flag in finally releases the monitor only if it was
            // actually taken, even when parsing throws.
            Monitor.Enter(sharedParser, ref lockTaken);
            try
            {
                // Failures from the format-list attempt are swallowed so the general parse can
                // still run.
                result = sharedParser.ParseWithFormats(value, formats, assumeGmt, true, true, culture, dateOnly);
            }
            catch (Exception)
            {
            }

            if (result == null)
            {
                // Exceptions from this fallback are not caught here; they leave the method after
                // the monitor is released.
                result = sharedParser.ParseAny(value, assumeGmt, culture);
            }
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(sharedParser);
            }
        }

        return result;
    }

    /// <summary>
    /// The first call without a configured base stores the Unix epoch ticks in the instance, so
    /// later calls and later clones reuse it.
    /// </summary>
    private long GetBaseTicks()
    {
        if (baseDateTicks < 0)
        {
            baseDateTicks = SqlMetadataHelper.UnixEpochTicks;
        }

        return baseDateTicks;
    }

    /// <summary>
    /// Accepts only MMM/dd/yyyy text; empty input or a DetailedException from parsing returns -1,
    /// the unset marker.
    /// </summary>
    private static long ParseBaseDateTicks(string value)
    {
        if (Utilities.IsNullOrEmpty(value))
        {
            return -1L;
        }

        try
        {
            FlexibleDateTime date = FlexibleDateTime.ParseExact(value, "MMM/dd/yyyy");
            return date.Ticks();
        }
        catch (DetailedException)
        {
            return -1L;
        }
    }

    /// <exception cref="Exception">ParseException</exception>
    public static FlexibleDateTime ParseDateTime(string value, long baseTicks)
    {
        // When TIMETICKS appears among the configured preferred formats, the value is first read
        // as a tick count (invariant culture) added to baseTicks; an exception there falls through
        // to clock parsing.
        string[] configFormats = ProviderConfiguration.ConfigReader.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.PreferredDateFormats, new string[0]);
        foreach (string format in configFormats)
        {
            if (!Utilities.EqualsIgnoreCase(format, "TIMETICKS"))
            {
                continue;
            }

            try
            {
                double ticks = Utilities.ParseDoubleOrDefaultWithCulture(value, 0.5, CultureInfo.InvariantCulture);
                long totalTicks = (long)ticks + baseTicks;
                return new FlexibleDateTime(totalTicks, false);
            }
            catch (Exception)
            {
            }
        }

        // Empty text gives midnight of year 1, ignoring baseTicks.
        if (Utilities.IsNullOrEmpty(value))
        {
            return new FlexibleDateTime(1, 1, 1, 0, 0, 0, 0);
        }

        int length = value.Length;
        int position = 0;
        // A colon is required; its position ends the hour field, and a second colon, if present,
        // ends the minute field.
        int hourEnd = value.IndexOf(':');
        if (hourEnd == -1)
        {
            throw ErrorFactory.O("ParseException", "Error parsing date value [{0}].", value);
        }

        position = hourEnd + 1;
        int minuteEnd = value.IndexOf(':', position);
        if (minuteEnd > -1)
        {
            position = minuteEnd + 1;
        }

        int secondEnd = -1;
        int fractionEnd = -1;
        // Scans digits and '.' until a space or any other character; for "10:30:15.5 PM" this sets
        // secondEnd 8 at the dot and stops at index 10.
        while (position < length)
        {
            char c = value[position];
            if (c == '.')
            {
                secondEnd = position;
            }
            else
            {
                if (c == ' ')
                {
                    break;
                }

                if (c < '0' || c > '9')
                {
                    break;
                }
            }

            position++;
        }

        // Without a dot, the scan's stop position ends the minute field when only one colon was
        // seen (as in "10:30") and the second field otherwise; with a dot it ends the fraction.
        if (secondEnd == -1)
        {
            if (minuteEnd == -1)
            {
                minuteEnd = position;
            }
            else
            {
                secondEnd = position;
            }
        }
        else
        {
            fractionEnd = position;
        }

        while (position < length && value[position] == ' ')
        {
            position++;
        }

        // A leading '-' or '+' on the zone is consumed here and remembered so the offset can be
        // negated later.
        char sign = '+';
        if (position < length)
        {
            switch (value[position])
            {
                case '-':
                    sign = '-';
                    position++;
                    break;
                case '+':
                    position++;
                    break;
            }
        }

        string zone = ((position >= length) ? null : StringSlicer.g(value, position, length));
        position = 0;
        string hourText = StringSlicer.g(value, position, hourEnd);
        position = hourEnd + 1;
        string minuteText = null;
        if (minuteEnd > 0)
        {
            minuteText = StringSlicer.g(value, position, minuteEnd);
            position = minuteEnd + 1;
        }

        string secondText = null;
        if (secondEnd > 0)
        {
            secondText = StringSlicer.g(value, position, secondEnd);
            position = secondEnd + 1;
        }

        string fractionText = null;
        if (fractionEnd > 0)
        {
            fractionText = StringSlicer.g(value, position, fractionEnd);
            // The fraction is cut or right-padded with '0' to three digits, so ".5" gives 500 ms
            // and ".1234" gives 123 ms.
            char[] digits = new char[3];
            for (int i = 0; i < 3; i++)
            {
                if (i < fractionText.Length)
                {
                    digits[i] = fractionText[i];
                }
                else
                {
                    digits[i] = '0';
                }
            }

            fractionText = new string(digits);
        }

        try
        {
            int hours = int.Parse(hourText);
            int minutes = ((minuteText == null) ? 0 : int.Parse(minuteText));
            int seconds = ((secondText == null) ? 0 : int.Parse(secondText));
            int milliseconds = ((fractionText == null) ? 0 : int.Parse(fractionText));
            int hourOfDay = hours % 24;
            // A tick is 100 ns: 10,000,000 per second and 10,000 per millisecond; only hours
            // modulo 24 go into the tick sum.
            long ticks = hourOfDay * 10000000L * 3600L + minutes * 10000000L * 60L + seconds * 10000000L + milliseconds * 10000L + baseTicks;
            FlexibleDateTime time = new FlexibleDateTime(ticks, false);
            // Hours of 24 or more add whole days, so "26:00" becomes 02:00 on the day after the
            // base.
            time.AddDays(hours / 24);
            if (!Utilities.IsNullOrEmpty(zone))
            {
                // "pm" adds 12 hours and "am" changes nothing; any other trailing text is treated
                // as a numeric UTC offset.
                if (Utilities.EqualsIgnoreCase("pm", zone))
                {
                    time.AddHours(12);
                }
                else if (!Utilities.EqualsIgnoreCase("am", zone))
                {
                    if (Utilities.EqualsIgnoreCase("z", zone))
                    {
                        // "z" means a zero offset.
                        zone = "0000";
                    }

                    zone = Utilities.ReplaceIfNotEmpty(zone, ":", "");
                    // After the ':' replacement call, offsets longer than four characters are
                    // rejected.
                    if (zone.Length > 4)
                    {
                        throw ErrorFactory.O("ParseException", "Error parsing date value [{0}].", value);
                    }

                    // The offset is right-padded with '0' to four digits and read as HHmm, so
                    // "+02" becomes 0200, two hours; "-0530" gives -5 hours and -30 minutes.
                    char[] offsetDigits = new char[4];
                    for (int k = 0; k < 4; k++)
                    {
                        if (k < zone.Length)
                        {
                            offsetDigits[k] = zone[k];
                        }
                        else
                        {
                            offsetDigits[k] = '0';
                        }
                    }

                    zone = new string(offsetDigits);
                    int offsetHours = int.Parse(StringSlicer.g(zone, 0, 2));
                    int offsetMinutes = int.Parse(StringSlicer.g(zone, 2, 4));
                    if (sign == '-')
                    {
                        offsetHours = -offsetHours;
                        offsetMinutes = -offsetMinutes;
                    }

                    time = time.ToOffset(offsetHours, offsetMinutes, 0);
                }
            }

            return time;
        }
        catch (Exception e)
        {
            // Any failure in the numeric part, including the offset-length ParseException above,
            // is wrapped in a DetailedException.
            throw new DetailedException("", ErrorFactory.Q("Error parsing date value [{0}].", value), e);
        }
    }

    /// <exception cref="Exception">ParseException</exception>
    private static FlexibleDateTime ParseDuration(string value, long baseTicks)
    {
        // Only the hour, minute, second and millisecond parts are used; the sign, years, months
        // and days have no effect on the result.
        int[] parts = ParseDurationParts(value);
        int hours = parts[4];
        int minutes = parts[5];
        int seconds = parts[6];
        int milliseconds = parts[7];
        // Same tick arithmetic as ParseDateTime: for "PT26H5M", 2 hours and 5 minutes go into the
        // ticks and one day is added.
        int hourOfDay = hours % 24;
        long ticks = hourOfDay * 10000000L * 3600L + minutes * 10000000L * 60L + seconds * 10000000L + milliseconds * 10000L + baseTicks;
        FlexibleDateTime time = new FlexibleDateTime(ticks, false);
        time.AddDays(hours / 24);
        return time;
    }

    public static CultureInfo GetCultureOrCurrent(string name)
    {
        return ResolveCulture(name, CultureInfo.CurrentCulture);
    }

    public static CultureInfo GetCultureOrInvariant(string name)
    {
        return ResolveCulture(name, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Null or empty names give the fallback, "invariant" in any case gives the invariant culture,
    /// and other names go to CultureInfo.GetCultureInfo, which throws CultureNotFoundException for
    /// unknown names.
    /// </summary>
    private static CultureInfo ResolveCulture(string name, CultureInfo fallback)
    {
        CultureInfo result;
        if (!Utilities.IsNullOrEmpty(name))
        {
            if (StringSlicer.t(name, "Current"))
            {
                result = CultureInfo.CurrentCulture;
            }
            else if (name.ToLowerInvariant().Equals("invariant"))
            {
                result = CultureInfo.InvariantCulture;
            }
            else
            {
                CultureInfo cultureInfo = CultureInfo.GetCultureInfo(name);
                result = cultureInfo;
            }
        }
        else
        {
            result = fallback;
        }

        return result;
    }

    /// <exception cref="Exception">ParseException</exception>
    private static int[] ParseDurationParts(string value)
    {
        // Returns [negative, years, months, days, hours, minutes, seconds, milliseconds]; "PT1.5S"
        // gives seconds 1 and milliseconds 500. The text is trimmed and upper-cased, and must
        // start with "P" or "-P".
        if (Utilities.IsNullOrEmpty(value))
        {
            throw ErrorFactory.O("ParseException", "Error parsing date value [{0}].", "");
        }

        string text = value.Trim().ToUpper();
        if (!text.StartsWith("P") && !text.StartsWith("-P"))
        {
            throw ErrorFactory.O("ParseException", "Error parsing date value [{0}].", value);
        }

        int negative = 0;
        int years = 0;
        int months = 0;
        int days = 0;
        int hours = 0;
        int minutes = 0;
        int seconds = 0;
        int milliseconds = 0;
        bool inTimePart = false;
        TextBuilder digits = new TextBuilder();
        char[] characters = text.ToCharArray();
        foreach (char c in characters)
        {
            switch (c)
            {
                // A '-' anywhere sets the negative flag; 'P' is skipped; each unit letter parses
                // the pending digits and resets the buffer.
                case '-':
                    {
                        negative = 1;
                        continue;
                    }
                case 'P':
                    {
                        continue;
                    }
                case 'Y':
                    years = int.Parse(digits.ToString());
                    digits.t(0, digits.B());
                    continue;
                case 'D':
                    days = int.Parse(digits.ToString());
                    digits.t(0, digits.B());
                    continue;
                // After 'T', a later 'M' means minutes instead of months.
                case 'T':
                    inTimePart = true;
                    continue;
                case 'H':
                    hours = int.Parse(digits.ToString());
                    digits.t(0, digits.B());
                    continue;
                case 'S':
                    {
                        // Fractional seconds are split at the dot; the fraction is scaled by 1000
                        // and truncated to whole milliseconds.
                        string secondsText = digits.ToString();
                        int dotIndex = secondsText.IndexOf(".");
                        if (dotIndex > -1)
                        {
                            seconds = int.Parse(StringSlicer.g(secondsText, 0, dotIndex));
                            milliseconds = (int)(1000.0 * double.Parse("0" + StringSlicer.g(secondsText, dotIndex, secondsText.Length)));
                        }
                        else
                        {
                            seconds = int.Parse(secondsText);
                        }

                        digits.t(0, digits.B());
                        continue;
                    }
            }

            switch (c)
            {
                case 'M':
                    if (inTimePart)
                    {
                        minutes = int.Parse(digits.ToString());
                        digits.t(0, digits.B());
                        continue;
                    }

                    months = int.Parse(digits.ToString());
                    digits.t(0, digits.B());
                    continue;
            }

            // Characters that are not designators, including digits and '.', go to digits.uS.
            digits.uS(c);
        }

        return new int[8] { negative, years, months, days, hours, minutes, seconds, milliseconds };
    }
}
