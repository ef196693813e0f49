/*
 * Converts between text and typed column values for a SQL data provider. ConvertToType picks a
 * parser from an integer type code, and FormatValue and FormatWithPattern turn values back into
 * text. The static constructor builds a shared Instance with the invariant culture. FromConnection
 * and FromSourceConnection clone that Instance and then apply connection properties and options
 * through the setters, so settings are in place before any conversion runs. Date and time parsing
 * goes through a per-thread cached FlexibleDateTime parser. Parsed values are tagged 0 for
 * date-time, 1 for date-only and 2 for time, and FormatValue uses the tag to pick its pattern.
 */
using System;
using System.Data.SqlTypes;
using System.Globalization;

using EvdeFen;
namespace SqlFunctions {
  partial class DataValueConverter {
    // singleton var
    public static DataValueConverter Instance;

    /// <summary>
    /// Builds a converter configured from a connection: it clones Instance, then applies the GMT
    /// flags, three string patterns with built-in fallbacks, the BooleanAsBit property, UTC date
    /// kind and a fixed timestamp scale of 3.
    /// </summary>
    public static DataValueConverter FromConnection(IDataSession connection) {
      DataValueConverter converter = Instance.Clone();
      // GetBoolOption reads a provider option, while GetBoolProperty reads a connection property
      // and falls back to false on a LogException.
      converter.SetUseGmtForDates(connection.GetBoolOption(EvdeFen.Sql.DbOptions.UseGMTForDates, false));
      converter.SetConvertToGmt(GetBoolProperty(connection, "convertdatetimetogmt", false));
      converter.SetConvertFromGmt(GetBoolProperty(connection, "convertdatetimetogmt", false));
      // The date-time, date and time patterns set below are the ones FormatValue chooses between
      // by the value's tag.
      string format = connection.GetConnectionProperty("DateTimeStringFormat");
      if (StringUtil.Xh(format)) {
        format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
      }
      converter.SetDateTimeFormat(format);
      format = connection.GetConnectionProperty("DateStringFormat");
      if (StringUtil.Xh(format)) {
        format = "yyyy-MM-dd";
      }
      converter.SetDateFormat(format);
      format = connection.GetConnectionProperty("TimeStringFormat");
      if (StringUtil.Xh(format)) {
        format = "HH:mm:ss.fff";
      }
      converter.SetTimeFormat(format);
      // An empty array leaves numericTimeFormat at 0, so ParseTime on this converter never tries
      // the numeric ticks reading.
      converter.SetPreferredDateFormats(new string[0]);
      converter.SetDateKind(DateKind.UTC);
      converter.SetBooleanAsBit(GetBoolProperty(connection, "BooleanAsBit", false));
      converter.SetTimestampScale(3);
      return converter;
    }

    /// <summary>
    /// Builds the converter variant whose preferred formats come from both an option and a
    /// connection property, with LOCAL date kind and with the invalid-value flags, timestamp scale
    /// and empty-date value read from properties. It never sets a time pattern, so timeFormat keeps
    /// its constructor value and time values format with the date-time pattern.
    /// </summary>
    public static DataValueConverter FromSourceConnection(IDataSession connection) {
      DataValueConverter converter = Instance.Clone();
      converter.SetUseGmtForDates(connection.GetBoolOption(EvdeFen.Sql.DbOptions.UseGMTForDates, false));
      converter.SetConvertFromGmt(GetBoolProperty(connection, "convertdatetimetogmt", false));
      // Unlike convertFromGmt, this flag defaults to true when the option is absent; ConvertString
      // later passes it to ConvertToType as useGmt.
      converter.SetConvertToGmt(connection.GetBoolOption(EvdeFen.Sql.DbOptions.ReportsGMTTime, true));
      converter.SetPreferredDateFormats(GetPreferredDateFormats(connection));
      converter.SetDateTimeFormat(connection.GetStringOption(EvdeFen.Sql.DbOptions.SourceDatetimeStringFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
      converter.SetDateFormat("yyyy-MM-dd");
      converter.SetReplaceInvalidDates(GetBoolProperty(connection, "replaceinvaliddateswithnull", false));
      converter.SetReplaceInvalidTypesWithNull(GetBoolProperty(connection, "ReplaceInvalidTypesWithNull", false));
      // With LOCAL date kind, ParseDateTimeValue never forces GMT for short date-only text, even
      // when useGmtForDates is on.
      converter.SetDateKind(DateKind.LOCAL);
      // A value of 0 to 2 makes ParseDateTime drop milliseconds below that scale; 3 or more, or a
      // negative value, keeps them all.
      converter.SetTimestampScale(GetIntProperty(connection, "defaulttimestampscale", 3));
      // ParseEmptyDateValue reads this text with the MMM/dd/yyyy pattern; a failed parse stores
      // -1, which GetEmptyDateTicks later replaces with the Unix epoch ticks.
      converter.SetEmptyDateValue(StringUtil.sR(connection.GetConnectionProperty("EmptyDateValue"), null));
      return converter;
    }

    public static FlexibleDateTime CreateDate(int year, int month, int day) {
      FlexibleDateTime date = new FlexibleDateTime(year, month, day);
      return date;
    }

    /// <summary>
    /// Hours beyond a day are moved into the date part. For 25 hours and 30 minutes, the value is
    /// built at 01:30 on the constructor's base day and AddDays(1) then moves it one day on.
    /// </summary>
    public static FlexibleDateTime CreateTimeSpan(int hours, int minutes, int seconds, int milliseconds) {
      FlexibleDateTime time = new FlexibleDateTime(1970, 1, 1, hours % 24, minutes, seconds, milliseconds);
      time.AddDays(hours / 24);
      return time;
    }

    /// <summary>
    /// Starts out null on every thread and is created on first use in ParseDateTimeValue, so each
    /// thread reuses its own parser object.
    /// </summary>
    [ThreadStatic]
    private static FlexibleDateTime cachedDateTime;
    private bool convertToGmt;
    private bool convertFromGmt;
    private string[] preferredDateFormats;
    private string dateTimeFormat;
    private string dateFormat;
    private string timeFormat;
    private CultureInfo culture;
    private bool replaceInvalidDates;
    private bool replaceInvalidTypesWithNull;
    private bool useGmtForDates;
    private string binaryDataFormat;
    private static CultureInfo  invariantCulture;
    private DateKind dateKind;
    private bool booleanAsBit;
    /// <summary>
    /// -1 marks the value as unset; GetEmptyDateTicks replaces it with the Unix epoch ticks the
    /// first time it is read.
    /// </summary>
    private long emptyDateTicks = -1;
    private bool allowScaleOverflow = false;
    /// <summary>
    /// Built lazily by ParseDecimal, once per converter, and not carried over by Clone.
    /// </summary>
    private decimal[] scaleFactors = null;
    private int timestampScale;
    /// <summary>
    /// 0 means no numeric time reading; 1 and 2 select the two branches of ParseTicksTime. Only
    /// SetPreferredDateFormats and Clone change it.
    /// </summary>
    private int numericTimeFormat;
    /// <summary>
    /// Runs once before the class is first used, so Instance exists and carries the invariant
    /// culture before any factory clones it.
    /// </summary>
    static DataValueConverter() {
      invariantCulture = CultureInfo.InvariantCulture;
      Instance = new DataValueConverter();
      Instance.culture = invariantCulture;
    }

    /// <summary>
    /// Private, so new converters come only from the static constructor and from Clone. Each
    /// construction rereads useGmtForDates and binaryDataFormat from ProviderSetup configuration;
    /// dateFormat and timeFormat stay null until a setter assigns them.
    /// </summary>
    private DataValueConverter() {
      convertToGmt = false;
      convertFromGmt = false;
      preferredDateFormats = new string[0];

      replaceInvalidDates = false;
      useGmtForDates = ProviderSetup.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseGMTForDates, false);
      replaceInvalidTypesWithNull = false;
      dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
      binaryDataFormat = ProviderSetup.OptionBuilder.GetConfigAsString(EvdeFen.Sql.DbOptions.BinaryDataFormat, "BASE64");
      timestampScale = 3;
      dateKind = DateKind.GMT;
      booleanAsBit = false;
      numericTimeFormat = 0;
    }

    /// <summary>
    /// Copies the listed settings onto a freshly constructed converter. dateFormat, timeFormat,
    /// timestampScale, allowScaleOverflow and scaleFactors are not copied and keep their
    /// constructor values, and useGmtForDates is reread from configuration. preferredDateFormats
    /// ends up as the same array object as the source's.
    /// </summary>
    public DataValueConverter Clone() {
      DataValueConverter copy = new DataValueConverter();
      copy.convertToGmt = convertToGmt;
      copy.convertFromGmt = convertFromGmt;
      copy.preferredDateFormats = preferredDateFormats;
      copy.culture = culture;
      copy.replaceInvalidDates = replaceInvalidDates;
      copy.replaceInvalidTypesWithNull = replaceInvalidTypesWithNull;
      copy.dateTimeFormat = dateTimeFormat;
      copy.binaryDataFormat = binaryDataFormat;
      copy.dateKind = dateKind;
      copy.booleanAsBit = booleanAsBit;
      copy.emptyDateTicks = emptyDateTicks;
      copy.numericTimeFormat = numericTimeFormat;
      return copy;
    }

    public void SetUseGmtForDates(bool value) {
      useGmtForDates = value;
    }

    public void SetConvertToGmt(bool value) {
      convertToGmt = value;
    }

    public void SetConvertFromGmt(bool value) {
      convertFromGmt = value;
    }

    public void SetReplaceInvalidDates(bool value) {
      replaceInvalidDates = value;
    }

    public void SetReplaceInvalidTypesWithNull(bool value) {
      replaceInvalidTypesWithNull = value;
    }

    /// <summary>
    /// Stores the list and derives numericTimeFormat from it. The first entry that exactly equals
    /// TIMETICKS or UNIXMILIS decides, so {"x", "UNIXMILIS", "TIMETICKS"} gives 2. A null list is
    /// stored as null and leaves the value at 0.
    /// </summary>
    public void SetPreferredDateFormats(string[] formats) {
      preferredDateFormats = formats;
      numericTimeFormat = 0;
      if (formats != null) {
        for (int index = 0; index < formats.Length; index++) {
          if ("TIMETICKS".Equals(formats[index])) {
            numericTimeFormat = 1;
            break;
          }

          if ("UNIXMILIS".Equals(formats[index])) {
            numericTimeFormat = 2;
            break;
          }
        }
      }
    }

    public void SetDateTimeFormat(string format) {
      dateTimeFormat = format;
    }

    public void SetDateFormat(string format) {
      dateFormat = format;
    }

    public void SetTimeFormat(string format) {
      timeFormat = format;
    }

    public void SetTimestampScale(int scale) {
      timestampScale = scale;
    }

    /// <summary>
    /// Stores ticks rather than the text; text that cannot be parsed stores -1.
    /// </summary>
    public void SetEmptyDateValue(string value) {
      emptyDateTicks = ParseEmptyDateValue(value);
    }

    public void SetDateKind(DateKind kind) {
      dateKind = kind;
    }

    public void SetCulture(CultureInfo value) {
      culture = value;
    }

    public void SetBooleanAsBit(bool value) {
      booleanAsBit = value;
    }

    public CultureInfo GetCulture() {
      CultureInfo result = culture;
      return result;
    }

    /// <summary>
    /// When true, ParseDecimal leaves values with fewer fraction digits than the scale as parsed
    /// and skips the 28-digit limit check.
    /// </summary>
    public void SetAllowScaleOverflow(bool value) {
      allowScaleOverflow = value;
    }

    /// <summary>
    /// Uses convertToGmt as the useGmt flag, which only the type 6 date-time branch reads.
    /// </summary>
    public object ConvertString(string value, int type, int scale) {
      object result = ConvertToType(value, type, scale, convertToGmt);
      return result;
    }

    /// <summary>
    /// Type 16 returns the text unchanged, null included; for any other type, null text gives null.
    /// A failure in any parser lands in the catch below. With replaceInvalidTypesWithNull it yields
    /// null; otherwise a LogException passes through and any other exception is wrapped in a
    /// CoreTypeConverter LogException.
    /// </summary>
    public object ConvertToType(string value, int type, int scale, bool useGmt) {
      object result;
      if (type == 16) {
        return value;
      } else {
        if (value != null) {
          try {
            switch (type) {
              case 10:
                result = ParseShort(value);
                break;

              case 11:
                result = ParseInt(value);
                break;

              case 12:
                result = ParseLong(value);
                break;

              // Without a checked context the cast wraps, so a parsed 200 becomes -56.
              case 14:
                result = ( sbyte ) ParseByte(value);
                break;

              // ParseShort already wraps values above 32767 to negative numbers, and this cast
              // wraps them back, so 65535 survives the round trip.
              case 18:
                result = ( ushort ) ParseShort(value);
                break;

              case 19:
                result = ( uint ) ParseInt(value);
                break;

              case 20:
                result = ( ulong ) ParseLong(value);
                break;

              case 2:
                result = ParseByte(value);
                break;

              case 3:
                result = ParseBool(value);
                break;

              // Date-only values ignore the useGmt argument, and ParseDateTime tags them 1.
              case 5:
                try {
                  result = ParseDateTime(value, false, preferredDateFormats, true);
                } catch (LogException error) {
                  throw new LogException("", ErrorFactory.W("Error parsing date value [{0}].", new object[] {value, error}));
                }
                break;

              // Date-time values use the caller's useGmt flag, are tagged 0 and are moved to UTC
              // when convertFromGmt is set. The null check guards ToUtc, because ParseDateTime
              // returns null for empty text.
              case 6:
                try {
                  result = ParseDateTime(value, useGmt, preferredDateFormats, false);
                  if (convertFromGmt && result != null) {
                    result = (( FlexibleDateTime ) result).ToUtc();
                  }
                } catch (LogException error) {
                  throw new LogException("", ErrorFactory.W("Error parsing date value [{0}].", new object[] {value}), error);
                }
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

              // Empty time text gives null here, whereas the numeric parsers return 0 for empty
              // text.
              case 17:
                result = ParseTime(value);
                break;

              // Text that the Guid constructor rejects throws there, and the catch below then
              // wraps the error or turns it into null.
              case 9:
                result = ParseGuid(value);
                break;

              case 1001:
                result = ParseType(value);
                break;

              case 1:
                result = ParseBinary(value);
                break;

              // Unrecognised type codes are not parsed; replaceInvalidDates decides between null
              // and the original text.
              default:
                if (replaceInvalidDates) {
                  result = null;
                } else {
                  result = value;
                }
                break;
            }
          } catch (System.Exception error) {
            if (replaceInvalidTypesWithNull) {
              return null;
            }
            if (error is LogException) {
              throw;
            }
            throw new LogException("CoreTypeConverter", StringUtil.qD(error), error);
          }
          return result;
        }
        return null;
      }
    }

    /// <summary>
    /// Picks the pattern from the tag set at parse time: tag 1 switches to dateFormat and tag 2 to
    /// timeFormat, each only when the StringUtil.Xh check rejects it. Non-date values, tag 0 and
    /// unset patterns keep dateTimeFormat.
    /// </summary>
    public string FormatValue(object value) {
      string format = dateTimeFormat;
      if (value is FlexibleDateTime) {
        FlexibleDateTime date = ( FlexibleDateTime ) value;
        int tag = date.GetTag();
        if (tag == 1) {
          if (!StringUtil.Xh(dateFormat)) {
            format = dateFormat;
          }
        } else {
          if (tag == 2) {
            if (!StringUtil.Xh(timeFormat)) {
              format = timeFormat;
            }
          }
        }
      }
      string text = FormatWithPattern(value, format);
      return text;
    }

    /// <summary>
    /// Returns null for null and for DBNull. Decimal, float and double use the culture's number
    /// format with the general format. A bool becomes 1 or 0 only with booleanAsBit; otherwise it
    /// falls through to ToString and gives True or False.
    /// </summary>
    public string FormatWithPattern(object value, string format) {
      if (value != null) {
        if (value != DBNull.Value) {
          if (value is decimal) {
            IFormatProvider provider = culture.NumberFormat;
            return (( IFormattable ) value).ToString(null, provider);
          }

          if ((value is float) || (value is double)) {
            IFormatProvider provider = culture.NumberFormat;
            return (( IFormattable ) value).ToString(null, provider);
          }

          if (value is FlexibleDateTime) {
            FlexibleDateTime date = ( FlexibleDateTime ) value;
            // With convertFromGmt, a tag-0 value is shifted to UTC and formatted without the
            // trailing run of z or Z characters, and a fixed +00:00 is appended in their place.
            // For the default pattern ending in fffzzz, the backward scan stops at the f, so
            // zoneStart is the position of the first of the three z characters.
            if (convertFromGmt && ( date.GetTag() == 0 )) {
              FlexibleDateTime utcDate = date.ToUtc();
              int zoneStart = -1;
              for (int index = format.Length - 1; index >= 0; index--) {
                char ch = format[index];
                if (( ch == 'Z' ) || ( ch == 'z' )) {
                  zoneStart = index;
                } else {
                  break;
                }
              }
              // A pattern with no trailing z characters leaves zoneStart at -1, so the whole
              // pattern is used and no suffix is added.
              string pattern = zoneStart > -1 ? StringUtil2.U(format, 0, zoneStart) : format;
              string text = utcDate.FormatCulture(pattern, false, culture);
              if (zoneStart != -1) {
                return text + "+00:00";
              }
              return text;
            }

            return date.FormatCulture(format, false, culture);
          }

          if (value is bool) {
            if (booleanAsBit) {
              return (( bool ) value) ? "1" : "0";
            }
          }

          if (value is byte[]) {
            return StringUtil.nM(( byte[] ) value);
          }

          return value.ToString();
        }
      }
      return null;
    }

    /// <summary>
    /// A LogException thrown while reading the property gives the default value instead.
    /// </summary>
    private static bool GetBoolProperty(EvdeFen.Sql.IDataConnection connection, string name, bool defaultValue) {
      try {
        return StringUtil.su(connection.GetConnectionProperty(name), defaultValue);
      } catch (LogException) {
        return defaultValue;
      }
    }

    /// <summary>
    /// Combines the PreferredDateFormats connection property text with the option list of the same
    /// name in a SqlTextBuilder, property text first and ';' placed between entries, then hands the
    /// text to StringUtil.KJ with ';'. When builder.U() is 0 it returns null instead, and
    /// SetPreferredDateFormats accepts that null.
    /// </summary>
    private static string[] GetPreferredDateFormats(IDataSession connection) {
      string[] configured = connection.GetStringArrayOption(EvdeFen.Sql.DbOptions.PreferredDateFormats, new string[0]);
      string property = connection.GetConnectionProperty("PreferredDateFormats");
      SqlTextBuilder builder = new SqlTextBuilder();
      builder.Ym((property == null) ? "" : property);
      string[] formats = configured;
      for (int index = 0; index < formats.Length; index++) {
        string format = formats[index];
        if ((builder.U() > 0) && ( builder.d(builder.U() - 1) != ';' )) {
          builder.Ym(";");
        }
        builder.Ym(format);
      }
      if (builder.U() == 0) {
        return null;
      }

      return StringUtil.KJ(builder.ToString(), ";");
    }

    private static int GetIntProperty(EvdeFen.Sql.IDataConnection connection, string name, int defaultValue) {
      try {
        return StringUtil.sv(connection.GetConnectionProperty(name), defaultValue);
      } catch (LogException) {
        return defaultValue;
      }
    }

    /// <summary>
    /// Tries, in order, a signed parse, then an unsigned parse whose result wraps (4294967295 gives
    /// -1), then a whole-number double parse (12.0 gives 12). The true and false checks run only
    /// after all three fail. Null or empty text gives 0.
    /// </summary>
    private int ParseInt(string value) {
      if ((value != null) && !value.Equals("")) {
        try {
          if (int.TryParse(value, NumberStyles.Integer, culture, out int number)) {
            return number;
          }

          try {
            uint unsignedNumber = uint.Parse(value, NumberStyles.Integer, culture);
            return ( int ) unsignedNumber;
          } catch (System.Exception) {
            // NumberStyles.Number accepts separators and a decimal point but no exponent. 12.5
            // fails this test, so the unsigned parse's FormatException is rethrown. A whole number
            // such as 99999999999 passes, but Convert.ToInt32 then throws OverflowException into
            // the outer catch.
            if (double.TryParse(value, NumberStyles.Number, culture, out double real) && (( real % 1d ) == 0d)) {
              return System.Convert.ToInt32(real);
            }
            throw;
          }
        } catch (System.Exception error) {
          if (StringUtil.sx(value, "true")) {
            return 1;
          }

          if (StringUtil.sx(value, "false")) {
            return 0;
          }

          // Only a FormatException is turned into the ParseException error; an OverflowException
          // is rethrown as it is, and ConvertToType then wraps it.
          if (error is System.FormatException) {
            throw ErrorFactory.o("ParseException", "Error parsing int value [{0}].", new object[] {value});
          }
          throw;
        }
      } else {
        return 0;
      }
    }

    /// <summary>
    /// Follows the same order as ParseInt but uses TryParse throughout, so 18446744073709551615
    /// wraps to -1 through the unsigned step. Convert.ToInt64 can still throw OverflowException,
    /// for example for a 21-digit whole number that fits neither long nor ulong.
    /// </summary>
    private long ParseLong(string value) {
      if ((value != null) && !value.Equals("")) {
        if (long.TryParse(value, NumberStyles.Integer, culture, out long number)) {
          return number;
        }

        if (ulong.TryParse(value, NumberStyles.Integer, culture, out ulong unsignedNumber)) {
          return ( long ) unsignedNumber;
        }

        if (double.TryParse(value, NumberStyles.Number, culture, out double real) && (( real % 1d ) == 0d)) {
          return System.Convert.ToInt64(real);
        }

        if (StringUtil.sx(value, "true")) {
          return 1L;
        }

        if (StringUtil.sx(value, "false")) {
          return 0L;
        }

        throw ErrorFactory.o("ParseException", "Error parsing long value [{0}].", new object[] {value});
      } else {
        return 0L;
      }
    }

    private bool ParseBool(string value) {
      bool result = StringUtil.su(value, false);
      return result;
    }

    /// <summary>
    /// Trims and parses with NumberStyles.Any, then adjusts to the requested scale when that scale
    /// is positive. For 1.23456 with scale 2, the stored scale of 5 is larger, so Math.Round, which
    /// rounds half to even, gives 1.23. For 1.2 with scale 4, two digits are missing and the value
    /// is multiplied by scaleFactors[2], unless allowScaleOverflow is set.
    /// </summary>
    private decimal ParseDecimal(string value, int scale) {
      if (value != null) {
        value = value.Trim();
      }
      if ((value != null) && !value.Equals("")) {
        // Math.Round on a decimal accepts at most 28 decimals, so the rounding scale is capped at
        // 28.
        int roundScale = System.Math.Min(scale, 28);
        decimal number = new decimal(0);
        if (decimal.TryParse(value, NumberStyles.Any, culture, out number)) {
          if (scale > 0) {
            int currentScale = GetDecimalScale(number);
            if (currentScale > scale) {
              number = System.Math.Round(number, roundScale);
            } else {
              if (currentScale < scale) {
                if (!allowScaleOverflow) {
                  // After this check, missing ranges from 1 to 28, which stays inside the 29-entry
                  // table.
                  if (scale > 28) {
                    throw ErrorFactory.o("Converter", "The scale value should be less than or equals to {0}.", new object[] {28});
                  }
                  if (scaleFactors == null) {
                    scaleFactors = BuildScaleFactors();
                  }
                  int missing = scale - currentScale;
                  number = number * scaleFactors[missing];
                }
              }
            }
          }
        } else {
          throw ErrorFactory.o("ParseException", "Error parsing decimal value [{0}].", new object[] {value});
        }
        return number;
      } else {
        // Null, empty or whitespace-only text gives 0, because the text is trimmed before the
        // emptiness test.
        return new decimal(0);
      }
    }

    /// <summary>
    /// A decimal keeps its scale in bits 16 to 23 of the fourth element returned by
    /// decimal.GetBits. The shift binds tighter than the mask, so 1.230 yields 3.
    /// </summary>
    private int GetDecimalScale(decimal value) {
      int[] bits = decimal.GetBits(value);
      int scale = bits[3] >> 16 & 0x7f;
      return scale;
    }

    /// <summary>
    /// 29 entries, indexed by the number of fraction digits ParseDecimal finds missing.
    /// </summary>
    private decimal[] BuildScaleFactors() {
      decimal[] factors;
      factors = new decimal[] {
          new decimal(1), new decimal(10, 0, 0, false, (byte)1), new decimal(100, 0, 0, false, (byte)2), new decimal(1000, 0, 0, false, (byte)3), new decimal(10000, 0, 0, false, (byte)4), new decimal(100000, 0, 0, false, (byte)5), new decimal(1000000, 0, 0, false, (byte)6), new decimal(10000000, 0, 0, false, (byte)7), new decimal(100000000, 0, 0, false, (byte)8), new decimal(1000000000, 0, 0, false, (byte)9), new decimal(1410065408, 2, 0, false, (byte)10), new decimal(1215752192, 23, 0, false, (byte)11), new decimal(-727379968, 232, 0, false, (byte)12), new decimal(1316134912, 2328, 0, false, (byte)13), new decimal(276447232, 23283, 0, false, (byte)14), new decimal(-1530494976, 232830, 0, false, (byte)15), new decimal(1874919424, 2328306, 0, false, (byte)16), new decimal(1569325056, 23283064, 0, false, (byte)17), new decimal(-1981284352, -1966660860, 0, false, (byte)19), new decimal(1661992960, 1808227885, 5, false, (byte)20), new decimal(-559939584, 902409669, 54, false, (byte)21), new decimal(-1304428544, 434162106, 542, false, (byte)22), new decimal(-159383552, 46653770, 5421, false, (byte)23), new decimal(-1593835520, 466537709, 54210, false, (byte)24), new decimal(1241513984, 370409800, 542101, false, (byte)25), new decimal(-469762048, -590869294, 5421010, false, (byte)26), new decimal(-402653184, -1613725636, 54210108, false, (byte)27), new decimal(268435456, 1042612833, 542101086, false, (byte)28), new decimal(268435456, 1042612833, 542101086, false, (byte)28)};
      return factors;
    }

    /// <summary>
    /// Numeric text is resolved through SchemaDefinitions.GetClrType, any other non-empty text maps
    /// to string, and null or empty text gives null. This TryParse uses the current culture, not
    /// the converter's culture.
    /// </summary>
    private Type ParseType(string value) {
      if ((value != null) && !value.Equals("")) {
        if (int.TryParse(value, out int typeCode)) {
          return SchemaDefinitions.GetClrType(typeCode);
        }

        return typeof(string);
      }
      return null;
    }

    /// <summary>
    /// With a positive scale, the result is rounded to at most 15 digits, the most Math.Round on a
    /// double allows; 3.14159 with scale 2 gives 3.14.
    /// </summary>
    private double ParseDouble(string value, int scale) {
      if ((value != null) && !value.Equals("")) {
        double number = 0d;
        if (!double.TryParse(value, NumberStyles.Any, culture, out number)) {
          throw ErrorFactory.o("ParseException", "Error parsing double value [{0}].", new object[] {value});
        }
        if (scale <= 0) {
          return number;
        }

        return System.Math.Round(number, System.Math.Min(System.Math.Max(0, scale), 15));
      } else {
        return 0d;
      }
    }

    /// <summary>
    /// Rounds the value as a double, capped at 7 digits, then casts the result back to float.
    /// </summary>
    private float ParseFloat(string value, int scale) {
      if ((value != null) && !value.Equals("")) {
        if (!float.TryParse(value, NumberStyles.Any, culture, out float number)) {
          throw ErrorFactory.o("ParseException", "Error parsing float value [{0}].", new object[] {value});
        }
        if (scale <= 0) {
          return number;
        }

        return ( float ) System.Math.Round(( double ) number, System.Math.Min(System.Math.Max(0, scale), 7));
      } else {
        return 0f;
      }
    }

    /// <summary>
    /// Works like ParseInt without the double step, so 1.0 fails. 65535 parses through ushort and
    /// wraps to -1.
    /// </summary>
    private short ParseShort(string value) {
      if ((value != null) && !value.Equals("")) {
        try {
          if (short.TryParse(value, NumberStyles.Integer, culture, out short number)) {
            return number;
          }

          ushort unsignedNumber = ushort.Parse(value, NumberStyles.Integer, culture);
          return ( short ) unsignedNumber;
        } catch (System.Exception error) {
          if (StringUtil.sx(value, "true")) {
            return 1;
          }

          if (StringUtil.sx(value, "false")) {
            return 0;
          }

          if (error is System.FormatException) {
            throw ErrorFactory.o("ParseException", "Error parsing short value [{0}].", new object[] {value, error});
          }
          throw;
        }
      } else {
        return 0;
      }
    }

    /// <summary>
    /// Null or empty text gives 0; any other text goes to StringUtil.E together with the
    /// converter's culture.
    /// </summary>
    private byte ParseByte(string value) {
      if ((value != null) && !value.Equals("")) {
        return StringUtil.E(value, 0, culture);
      }

      return 0;
    }

    /// <summary>
    /// Tags the result 1 for date-only values and 0 otherwise, then trims date-time milliseconds to
    /// timestampScale digits. With timestampScale 1 the divisor is 10 to the power 2, which is 100,
    /// so 456 ms loses 56 and becomes 400.
    /// </summary>
    private FlexibleDateTime ParseDateTime(string value, bool useGmt, string[] formats, bool dateOnly) {
      if ((value != null) && !value.Equals("")) {
        FlexibleDateTime date = ParseDateTimeValue(value.ToString(), useGmt, formats, dateOnly);
        if (dateOnly) {
          date.SetTag(1);
        } else {
          date.SetTag(0);
        }
        if (!dateOnly && ( timestampScale > -1 ) && ( timestampScale < 3 )) {
          int milliseconds = date.GetMillisecond();
          int excess = milliseconds % ( int ) System.Math.Pow(10d, ( double ) ( 3 - timestampScale ));
          date.AddMilliseconds( -excess);
        }
        return date;
      }

      return null;
    }

    /// <summary>
    /// Tries three readings in turn and keeps the first that produces a value. The numeric ticks
    /// reading runs only when numericTimeFormat is set; ParseIso8601 reads clock text and
    /// ParseDuration reads P-style durations. A reading that throws is passed over, and if none
    /// produces a value the method throws. All three readings place the time on the
    /// GetEmptyDateTicks base.
    /// </summary>
    private FlexibleDateTime ParseTime(string value) {
      if ((value != null) && !value.Equals("")) {
        FlexibleDateTime time = null;
        System.Exception lastError = null;
        if (numericTimeFormat != 0) {
          try {
            time = ParseTicksTime(value, GetEmptyDateTicks(), numericTimeFormat);
          } catch (System.Exception error) {
            lastError = error;
          }
        }
        if (time == null) {
          try {
            time = ParseIso8601(value, GetEmptyDateTicks());
          } catch (System.Exception error) {
            lastError = error;
          }
        }
        if (time == null) {
          try {
            time = ParseDuration(value, GetEmptyDateTicks());
          } catch (System.Exception error) {
            lastError = error;
          }
        }
        if (time == null) {
          throw ErrorFactory.o("ParseException", "Error parsing date value [{0}].", new object[] {value});
        }
        time.SetTag(2);
        return time;
      }

      return null;
    }

    /// <summary>
    /// The format comes from the BinaryDataFormat configuration read at construction, with BASE64
    /// as the default. HEXTEXT and any other value both first pass the text through StringUtil.Ka
    /// with ISO-8859-1.
    /// </summary>
    private byte[] ParseBinary(string value) {
      if (value == null) {
        return null;
      }

      if (StringUtil.sx("BASE64", binaryDataFormat)) {
        return StringUtil.nL(value);
      } else {
        if (StringUtil.sx("HEXTEXT", binaryDataFormat)) {
          return StringUtil.nE(StringUtil.Ka(value, "ISO-8859-1"));
        } else {
          return StringUtil.Ka(value, "ISO-8859-1");
        }
      }
    }

    public System.Guid ParseGuid(string value) {
      System.Guid guid = new System.Guid(value);
      return guid;
    }

    /// <summary>
    /// Forces GMT for short text when useGmtForDates is on and dateKind is UTC or GMT: a value of
    /// 10 characters or fewer with no colon, meaning no time part. The format list is tried first
    /// and any exception from it is ignored; ParseAutoDetect runs whenever that attempt gives no
    /// result.
    /// </summary>
    private FlexibleDateTime ParseDateTimeValue(string value, bool useGmt, string[] formats, bool dateOnly) {
      FlexibleDateTime result = null;
      if (cachedDateTime == null) {
        cachedDateTime = new FlexibleDateTime();
      }

      FlexibleDateTime parser = cachedDateTime;
      if (useGmtForDates && (( dateKind == DateKind.UTC ) || ( dateKind == DateKind.GMT )) && (!StringUtil.Xh(value) && ( value.Length <= 10 ) && ( value.IndexOf(':') == -1 ) )) {
        useGmt = true;
      }
      try {
        result = parser.ParseWithFormatArray(value, formats, useGmt, true, true, culture, dateOnly);
      } catch (System.Exception) {}
      if (result == null) {
        result = parser.ParseAutoDetect(value, useGmt, culture);
      }
      return result;
    }

    /// <summary>
    /// Replaces the -1 marker with SqlSchemaHelper.UnixEpochTicks and stores it, so the field holds
    /// a non-negative value from then on.
    /// </summary>
    public long GetEmptyDateTicks() {
      if (emptyDateTicks < 0) {
        emptyDateTicks = SqlSchemaHelper.UnixEpochTicks;
      }
      return emptyDateTicks;
    }

    /// <summary>
    /// A LogException from the exact parse gives -1, the unset marker.
    /// </summary>
    private static long ParseEmptyDateValue(string value) {
      if (!StringUtil.Xh(value)) {
        try {
          FlexibleDateTime date = FlexibleDateTime.ParseExact(value, "MMM/dd/yyyy");
          return date.GetTicks();
        } catch (LogException) {
          return -1;
        }
      }

      return -1;
    }

    /// <summary>
    /// Reads clock-style text of the form days.hh:mm:ss.fff, where days, minutes, seconds and the
    /// fraction are optional, followed by an optional am, pm, Z or numeric offset. Any prefix up to
    /// a T that comes before the first colon is skipped. The method first finds where each field
    /// ends, then cuts the fields out and adds their ticks to baseTicks. Text without a colon
    /// throws, while blank text returns a year-1 midnight value.
    /// </summary>
    public static FlexibleDateTime ParseIso8601(string value, long baseTicks) {
      if (!StringUtil.Xh(value)) {
        int length = value.Length;
        int position = 0;
        int hoursEnd = value.IndexOf(':');
        if (hoursEnd != -1) {
          position = hoursEnd + 1;
          // A dot before the first colon separates days from hours; a dot after the colon belongs
          // to the seconds, so daysEnd is cleared.
          int daysEnd = value.IndexOf('.');
          if (daysEnd > hoursEnd) {
            daysEnd = -1;
          }
          int minutesEnd = value.IndexOf(':', position);
          if (minutesEnd > -1) {
            position = minutesEnd + 1;
          }
          int secondsEnd = -1;
          int fractionEnd = -1;
          // Scans the characters after the last colon: a dot marks where the seconds end, and a
          // space or any other non-digit ends the numeric part.
          while (position < length) {
            char ch = value[position];
            if (ch == '.') {
              secondsEnd = position;
            } else {
              if (ch == ' ') {
                break;
              }

              if (( ch < '0' ) || ( ch > '9' )) {
                break;
              }
            }
            position++;
          }
          // Without a dot, the point where the scan stopped closes the last field read: the
          // minutes when only one colon was seen, the seconds when there were two.
          if (secondsEnd == -1) {
            if (minutesEnd == -1) {
              minutesEnd = position;
            } else {
              secondsEnd = position;
            }
          } else {
            fractionEnd = position;
          }
          while (position < length) {
            if (value[position] != ' ') {
              break;
            }
            position++;
          }
          // After optional spaces, a leading + or - sets the offset sign, and the rest of the text
          // becomes the zone.
          char sign = '+';
          if (position < length) {
            if (value[position] == '-') {
              sign = '-';
              position++;
            } else {
              if (value[position] == '+') {
                position++;
              }
            }
          }
          string zone = null;
          if (position < length) {
            zone = StringUtil2.U(value, position, length);
          }
          position = 0;
          // Field cutting starts at the beginning, or just after a T that appears before the first
          // colon.
          int timeSeparator = value.IndexOf('T');
          if ((timeSeparator > 0) && ( timeSeparator < hoursEnd )) {
            position = timeSeparator + 1;
          }
          string minutesText = null;
          string secondsText = null;
          string millisecondsText = null;
          string daysText = null;
          if (daysEnd > 0) {
            daysText = StringUtil2.U(value, position, daysEnd);
            position = daysEnd + 1;
          }
          string hoursText = StringUtil2.U(value, position, hoursEnd);
          position = hoursEnd + 1;
          if (minutesEnd > 0) {
            minutesText = StringUtil2.U(value, position, minutesEnd);
            position = minutesEnd + 1;
          }
          if (secondsEnd > 0) {
            secondsText = StringUtil2.U(value, position, secondsEnd);
            position = secondsEnd + 1;
          }
          // The fraction is cut or padded to three digits, so .5 reads as 500 ms and .1234 as 123.
          if (fractionEnd > 0) {
            millisecondsText = StringUtil2.U(value, position, fractionEnd);
            char[] digits = new char[3];
            for (int index = 0; index < 3; index++) {
              if (index < millisecondsText.Length) {
                digits[index] = millisecondsText[index];
              } else {
                digits[index] = '0';
              }
            }
            millisecondsText = new string(digits);
          }
          // For 1.02:03:04.5+01:00: hoursEnd is 4, daysEnd 1, minutesEnd 7, secondsEnd 10 and
          // fractionEnd 12, the sign is +, and the zone starts at 13. One day and 2 hours make 26
          // hours, stored as hour 2 plus AddDays(1), with 3 min, 4 s and 500 ms, then an offset of
          // +1:00.
          try {
            int days = daysText == null ? 0 : int.Parse(daysText);
            int hours = int.Parse(hoursText) + ( days * 24 );
            int minutes = minutesText == null ? 0 : int.Parse(minutesText);
            int seconds = secondsText == null ? 0 : int.Parse(secondsText);
            int milliseconds = millisecondsText == null ? 0 : int.Parse(millisecondsText);
            int hourOfDay = hours % 24;

            // Uses 10,000,000 ticks per second and 10,000 per millisecond; the long factors keep
            // the products from overflowing int.
            long ticks = ( hourOfDay * 10000000L * 3600L ) + ( minutes * 10000000L * 60L ) + ( seconds * 10000000L ) + ( milliseconds * 10000L ) + baseTicks;
            FlexibleDateTime time = new FlexibleDateTime(ticks, false);
            time.AddDays(hours / 24);
            if (!StringUtil.Xh(zone)) {
              if (StringUtil.sx("pm", zone)) {
                time.AddHours(12);
              } else {
                if (!StringUtil.sx("am", zone)) {
                  // Z becomes 0000; otherwise colons are removed and the digits are padded on the
                  // right to four, so -08 becomes 0800 and gives an offset of -8 hours. More than
                  // four characters after removing colons is rejected.
                  if (StringUtil.sx("z", zone)) {
                    zone = "0000";
                  }
                  zone = StringUtil.os(zone, ":", "");
                  if (zone.Length > 4) {
                    throw ErrorFactory.o("ParseException", "Error parsing date value [{0}].", new object[] {value});
                  }
                  char[] zoneDigits = new char[4];
                  for (int index = 0; index < 4; index++) {
                    if (index < zone.Length) {
                      zoneDigits[index] = zone[index];
                    } else {
                      zoneDigits[index] = '0';
                    }
                  }
                  zone = new string(zoneDigits);
                  int offsetHours = int.Parse(StringUtil2.U(zone, 0, 2));
                  int offsetMinutes = int.Parse(StringUtil2.U(zone, 2, 4));
                  if (sign == '-') {
                    offsetHours = -offsetHours;
                    offsetMinutes = -offsetMinutes;
                  }
                  time = time.ToOffset(offsetHours, offsetMinutes, 0);
                }
              }
            }
            return time;
          } catch (System.Exception error) {
            throw new LogException("", ErrorFactory.W("Error parsing date value [{0}].", new object[] {value}), error);
          }
        } else {
          throw ErrorFactory.o("ParseException", "Error parsing date value [{0}].", new object[] {value});
        }
      } else {
        return new FlexibleDateTime(1, 1, 1, 0, 0, 0, 0);
      }
    }

    /// <summary>
    /// NumberStyles.None accepts digits only, so a sign, spaces or separators make this return null
    /// and let ParseTime move on. Format 1 adds the number as raw ticks to baseTicks; format 2
    /// reads it as Unix milliseconds.
    /// </summary>
    private static FlexibleDateTime ParseTicksTime(string value, long baseTicks, int format) {
      if (!long.TryParse(value, NumberStyles.None, null, out long number)) {
        return null;
      }

      if (1 == format) {
        number = number + baseTicks;
        return new FlexibleDateTime(number, false);
      } else {
        if (2 == format) {
          return FlexibleDateTime.FromUnixMilliseconds(number, true);
        } else {
          return null;
        }
      }
    }

    /// <summary>
    /// Uses only the hour, minute, second and millisecond slots of ParseDurationParts, so the sign,
    /// years, months and days do not change the result. Hours beyond a day roll into days as in
    /// ParseIso8601: PT26H gives hour 2 plus AddDays(1).
    /// </summary>
    private static FlexibleDateTime ParseDuration(string value, long baseTicks) {
      int[] parts = ParseDurationParts(value);
      int hours = parts[4];
      int minutes = parts[5];
      int seconds = parts[6];
      int milliseconds = parts[7];
      int hourOfDay = hours % 24;

      long ticks = ( hourOfDay * 10000000L * 3600L ) + ( minutes * 10000000L * 60L ) + ( seconds * 10000000L ) + ( milliseconds * 10000L ) + baseTicks;
      FlexibleDateTime time = new FlexibleDateTime(ticks, false);
      time.AddDays(hours / 24);
      return time;
    }

    public static CultureInfo GetCurrentCulture(string name) {
      CultureInfo result = ResolveCulture(name, CultureInfo.CurrentCulture);
      return result;
    }

    public static CultureInfo GetInvariantCulture(string name) {
      CultureInfo result = ResolveCulture(name, CultureInfo.InvariantCulture);
      return result;
    }

    /// <summary>
    /// An empty name returns the given default. A name that passes StringUtil2.J against Current
    /// returns the current culture, and invariant in any letter case returns the invariant culture.
    /// Any other name goes to CultureInfo.GetCultureInfo, which throws CultureNotFoundException for
    /// unknown names.
    /// </summary>
    private static CultureInfo ResolveCulture(string name, CultureInfo defaultCulture) {
      if (!StringUtil.Xh(name)) {
        if (StringUtil2.J(name, "Current")) {
          return CultureInfo.CurrentCulture;
        }

        if (name.ToLowerInvariant().Equals("invariant")) {
          return CultureInfo.InvariantCulture;
        }

        return CultureInfo.GetCultureInfo(name);
      }

      return defaultCulture;
    }

    /// <summary>
    /// Reads ISO 8601 style durations such as -P1Y2M3DT4H5M6.5S into eight slots: negative flag,
    /// years, months, days, hours, minutes, seconds and milliseconds. The text is trimmed and
    /// uppercased and must start with P or -P. Digits are collected up to each unit letter, and M
    /// means months before the T and minutes after it.
    /// </summary>
    private static int[] ParseDurationParts(string value) {
      if (StringUtil.Xh(value)) {
        throw ErrorFactory.o("ParseException", "Error parsing date value [{0}].", new object[] {""});
      }
      string text = value.Trim().ToUpper();
      if ((!text.StartsWith("P")) && ( !text.StartsWith("-P")) ) {
        throw ErrorFactory.o("ParseException", "Error parsing date value [{0}].", new object[] {value});
      }

      int negative = 0;
      int years = 0;
      int months = 0;
      int days = 0;
      int hours = 0;
      int minutes = 0;
      int seconds = 0;
      int milliseconds = 0;
      bool inTime = false;
      SqlTextBuilder buffer = new SqlTextBuilder();
      char[] chars = text.ToCharArray();
      for (int index = 0; index < chars.Length; index++) {
        char ch = chars[index];
        // A minus sign anywhere in the text sets the flag, not only at the start.
        if (ch == '-') {
          negative = 1;
          continue;
        }

        if (ch == 'P') {
          continue;
        }

        if (ch == 'Y') {
          years = int.Parse(buffer.ToString());
          buffer.b(0, buffer.U());
          continue;
        }

        if (( ch == 'M' ) && !inTime) {
          months = int.Parse(buffer.ToString());
          buffer.b(0, buffer.U());
          continue;
        }

        if (ch == 'D') {
          days = int.Parse(buffer.ToString());
          buffer.b(0, buffer.U());
          continue;
        }

        if (ch == 'T') {
          inTime = true;
          continue;
        }

        if (ch == 'H') {
          hours = int.Parse(buffer.ToString());
          buffer.b(0, buffer.U());
          continue;
        }

        if (( ch == 'M' ) && inTime) {
          minutes = int.Parse(buffer.ToString());
          buffer.b(0, buffer.U());
          continue;
        }

        // Seconds may carry a fraction. Milliseconds are 1000 times the fractional part, parsed
        // with the invariant culture and truncated by the int cast, so .2509 yields 250.
        if (ch == 'S') {
          string part = buffer.ToString();
          int dot = part.IndexOf(".");
          if (dot > -1) {
            seconds = int.Parse(StringUtil2.U(part, 0, dot));
            milliseconds = ( int ) ( 1000d * double.Parse("0" + StringUtil2.U(part, dot, part.Length), CultureInfo.InvariantCulture));
          } else {
            seconds = int.Parse(part);
          }
          buffer.b(0, buffer.U());
          continue;
        }

        // Every other character, digits and the dot included, is kept for the next unit letter.
        buffer.Ym(ch);
      }
      int[] parts = {negative, years, months, days, hours, minutes, seconds, milliseconds};
      return parts;
    }
  }

}
