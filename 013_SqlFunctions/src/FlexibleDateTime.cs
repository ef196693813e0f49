/*
 * Wraps one System.DateTime in a mutable object that reads loosely formatted date text, formats
 * it, optionally shifts it into a named time zone, and does calendar arithmetic on it. Parsing
 * starts at the static entry points and runs through ParseExactCore, ParseWithFormats or ParseAny.
 * Caller formats and numeric tokens are tried first, then System.DateTime.Parse, then formats that
 * already worked for text of the same length, then numbers read as file times, and last the
 * knownFormats table. Each exact format that succeeds is stored in the shared parseCache, and
 * trailing zone abbreviations are rewritten to numeric offsets before exact parsing. Formatting
 * runs through FormatCore, which finds zones through TimeZoneInfo or through IANA-to-Windows maps
 * that EnsureTimeZoneMaps fills once under a lock.
 */
using System;
using System.Collections;

namespace SqlFunctions {
/// <summary>
/// Holds one DateTime in value plus an integer tag. The static fields are shared by every instance
/// and thread, so the parse cache and the zone maps fill up across all calls.
/// </summary>
public class FlexibleDateTime
{
	/// <summary>
	/// Patterns tried in order by the last stage of ParseAny, each through ParseFormat with the
	/// invariant culture. When two patterns accept the same text, the earlier one decides how it is
	/// read, so reordering can change results. A pattern that succeeds is also stored in parseCache
	/// under the text's length.
	/// </summary>
	protected internal static string[] knownFormats = new String[] {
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
		"yyyy-MM-dd",                   // ISO 8601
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
	/// The wrapped moment. Its Kind (Local, Utc or Unspecified) comes from whichever constructor or
	/// parse built it, and it decides how ToUniversalTime, ToLocalTime and FormatCore treat the
	/// value.
	/// </summary>
	private System.DateTime value;
	/// <summary>
	/// Maps a text length (an int key) to a TypedList&lt;string&gt; of exact formats that have
	/// parsed text of that length. RememberFormat adds to it and ParseAny reads it before the long
	/// knownFormats scan, so one success lets later strings of the same length skip most of the
	/// table.
	/// </summary>
	protected internal static SqlFunctions.PropertyMap parseCache = new PropertyMap();
	/// <summary>
	/// Free integer slot that is read and written only through SetTag and GetTag. Nothing else in
	/// the class looks at it.
	/// </summary>
	private int tag = 0;

	/// <summary>
	/// Used by ToString, and by FormatCore when no format is given and utc is false. The trailing
	/// zzz makes FormatCore convert a Utc value to local time first, so the offset printed is the
	/// local one.
	/// </summary>
	private static string defaultFormat = "yyyy-MM-dd'T'HH:mm:sszzz";

	/// <summary>
	/// FormatCore's default when the format is empty and utc is true. That case goes through the
	/// utc branch, which converts to universal time before formatting.
	/// </summary>
	private static string utcFormat = "yyyy-MM-dd'T'HH:mm:ssZ";

	/// <summary>
	/// IANA and legacy zone names as keys, Windows zone ids as values. EnsureTimeZoneMaps fills it,
	/// and ResolveTimeZoneId reads it when TimeZoneInfo cannot find a name directly.
	/// </summary>
	private static TypedHashtable<string, string> ianaToWindows = new TypedHashtable<string, string>();

	/// <summary>
	/// Lock object for EnsureTimeZoneMaps, so that only one thread fills the three maps.
	/// </summary>
	private static string syncRoot = "";

	/// <summary>
	/// Windows zone id to one representative IANA name. EnsureTimeZoneMaps fills it together with
	/// ianaToWindows.
	/// </summary>
	private static TypedHashtable<string, string> windowsToIana = new TypedHashtable<string, string>();

	/// <summary>
	/// Alternative Windows zone names mapped to the ids that are used as keys in windowsToIana.
	/// EnsureTimeZoneMaps fills it.
	/// </summary>
	private static TypedHashtable<string, string> windowsAliases = new TypedHashtable<string, string>();

	/// <summary>
	/// Starts at the current local time with Kind Local. The static parse entry points use such an
	/// instance only as the receiver for ParseAny and return a different instance.
	/// </summary>
	public FlexibleDateTime()
	{
		value = System.DateTime.Now;
	}

	public FlexibleDateTime(long ticks) : this(ticks, false)
	{
	}

	/// <summary>
	/// isFileTime chooses how ticks is read. It is either a Windows file time (100-nanosecond units
	/// since 1601 UTC, converted to local time with Kind Local) or raw DateTime ticks with Kind
	/// Unspecified. Out-of-range values throw ArgumentOutOfRangeException from System.DateTime.
	/// </summary>
	public FlexibleDateTime(long ticks, bool isFileTime)
	{
		if (isFileTime)
		{
			value = System.DateTime.FromFileTimeUtc(ticks).ToLocalTime();
		}
		else
		{
			value = new System.DateTime(ticks);
		}
	}

	/// <summary>
	/// Runs the two-argument constructor first and then only relabels the Kind with SpecifyKind.
	/// The clock reading is not shifted, so a file time already turned into local time and marked
	/// Utc here keeps its local hour.
	/// </summary>
	public FlexibleDateTime(long ticks, bool isFileTime, bool isLocal) : this(ticks, isFileTime)
	{
		if (isLocal)
		{
			value = System.DateTime.SpecifyKind(value, System.DateTimeKind.Local);
		}
		else
		{
			value = System.DateTime.SpecifyKind(value, System.DateTimeKind.Utc);
		}
	}

	public FlexibleDateTime(System.DateTime dateTime)
	{
		value = dateTime;
	}

	/// <summary>
	/// These int constructors pass straight to System.DateTime. The result has Kind Unspecified,
	/// and an invalid date such as month 13 or February 30 throws ArgumentOutOfRangeException.
	/// </summary>
	public FlexibleDateTime(int year, int month, int day)
	{
		value = new System.DateTime(year, month, day);
	}

	public FlexibleDateTime(int year, int month, int day, int hour, int minute, int second)
	{
		value = new System.DateTime(year, month, day, hour, minute, second);
	}

	public FlexibleDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond)
	{
		value = new System.DateTime(year, month, day, hour, minute, second, millisecond);
	}

	/// <summary>
	/// Shortest entry point: reads the text with the invariant culture and no universal assumption,
	/// going through ParseInvariant and ParseCulture into ParseAny.
	/// </summary>
	public static SqlFunctions.FlexibleDateTime Parse(String text)
	{
		SqlFunctions.FlexibleDateTime result = FlexibleDateTime.ParseInvariant(text, false);
		return result;
	}

	public static SqlFunctions.FlexibleDateTime ParseInvariant(String text, bool assumeUniversal)
	{
		SqlFunctions.FlexibleDateTime result = FlexibleDateTime.ParseCulture(text, assumeUniversal, System.Globalization.CultureInfo.InvariantCulture);
		return result;
	}

	/// <summary>
	/// A fresh instance is created only to call the instance method ParseAny. Its own value, the
	/// current time, is not part of the result.
	/// </summary>
	public static SqlFunctions.FlexibleDateTime ParseCulture(String text, bool assumeUniversal, System.Globalization.CultureInfo culture)
	{
		SqlFunctions.FlexibleDateTime parser = new FlexibleDateTime();
		SqlFunctions.FlexibleDateTime result = parser.ParseAny(text, assumeUniversal, culture);
		return result;
	}

	/// <summary>
	/// Starts the exact-parse chain with assumeUniversal false. The following overloads fill in
	/// strictMode true, the invariant culture, allowFallback true and keepUtc false before
	/// ParseExactCore does the work.
	/// </summary>
	public static SqlFunctions.FlexibleDateTime ParseExact(String text, String formats)
	{
		SqlFunctions.FlexibleDateTime result = FlexibleDateTime.ParseExactStyle(text, formats, false);
		return result;
	}

	public static SqlFunctions.FlexibleDateTime ParseExactStyle(String text, String formats, bool assumeUniversal)
	{
		SqlFunctions.FlexibleDateTime result = FlexibleDateTime.ParseExactStyled(text, formats, assumeUniversal, true, System.Globalization.CultureInfo.InvariantCulture);
		return result;
	}

	public static SqlFunctions.FlexibleDateTime ParseExactStyled(String text, String formats, bool assumeUniversal, bool strictMode, System.Globalization.CultureInfo culture)
	{
		SqlFunctions.FlexibleDateTime result = FlexibleDateTime.ParseExactOptions(text, formats, assumeUniversal, strictMode, true, culture);
		return result;
	}

	/// <summary>
	/// keepUtc is fixed to false here, so UNIX, UNIXMILIS and TICKS results from ParseExactCore
	/// come back converted to local time.
	/// </summary>
	public static SqlFunctions.FlexibleDateTime ParseExactOptions(String text, String formats, bool assumeUniversal, bool strictMode, bool allowFallback, System.Globalization.CultureInfo culture)
	{
		SqlFunctions.FlexibleDateTime result = FlexibleDateTime.ParseExactCore(text, formats, assumeUniversal, strictMode, allowFallback, culture, false);
		return result;
	}

	/// <summary>
	/// formats is a ';'-separated list, tried left to right. Besides ParseExact patterns it accepts
	/// the tokens UNIX, UNIXMILIS, TICKS, FILETICKS and ODATA. If nothing in the list succeeds,
	/// the whole text goes to ParseCulture.
	/// </summary>
	public static SqlFunctions.FlexibleDateTime ParseExactCore(String text, String formats, bool assumeUniversal, bool strictMode, bool allowFallback, System.Globalization.CultureInfo culture, bool keepUtc)
	{
		// The length is taken before NormalizeZoneSuffix trims and rewrites the text, so
		// RememberFormat keys the cache by the caller's original length. A null text throws here.
		int length = text.Length;
		text = FlexibleDateTime.NormalizeZoneSuffix(text);
		SqlFunctions.FlexibleDateTime result = null;
		SqlFunctions.LocalizedError error = null;
		if (!SqlFunctions.Utilities.IsNullOrEmpty(formats))
		{
			// Each ';'-separated entry is one attempt. For "UNIX;yyyy-MM-dd", a numeric string is
			// tried as seconds first, and anything else falls through to the date pattern.
			String[] formatList = SqlFunctions.Utilities.SplitByCharOptions(formats, true, ';');
			int index = 0;
			while (index < formatList.Length)
			{
				// The try covers every token path. An exception from any of them, such as an
				// out-of-range date, only records an error, and the next entry is tried.
				try
				{
					String format = formatList[index];
					// The four numeric tokens share one path. The text must be numeric, and then
					// the value must fall inside the token's own bound; otherwise result stays
					// null and the loop moves on.
					if (format.Equals("UNIX") || format.Equals("UNIXMILIS") || format.Equals("TICKS") || format.Equals("FILETICKS"))
					{
						bool numeric = SqlFunctions.Utilities.IsNumeric(text, true);
						// A leading '-' or '+' makes the first numeric test fail. So when the text
						// has more than one character, the test is repeated on
						// StringSlicer.c(text, 1), while the full text is still what gets parsed
						// below.
						if (!numeric && text.Length > 1 && (text.IndexOf('-') == 0 || text.IndexOf('+') == 0))
						{
							numeric = SqlFunctions.Utilities.IsNumeric(SqlFunctions.StringSlicer.c(text, 1), true);
						}
						if (!numeric)
						{
							error = new SqlFunctions.LocalizedError("Error parsing Date value [" + text + "].");
						}
						else
						{
							// 0.5 serves as the not-parsed marker, so a text that is exactly 0.5
							// is handled the same as one that failed. Any other number is
							// truncated toward zero by the long casts below.
							double number = SqlFunctions.Utilities.ParseDoubleOrDefaultWithCulture(text, 0.5, System.Globalization.CultureInfo.InvariantCulture);
							if (number != 0.5)
							{
								// Only values under 10000000000 count as seconds. For example,
								// 1700000000 passes; 1700000000000 fails this bound, and with a
								// list such as "UNIX;UNIXMILIS" it is then taken by the UNIXMILIS
								// entry, whose bound is 10000000000000. Negative values pass both
								// bounds.
								if (format.Equals("UNIX") && (long) number < 10000000000L)
								{
									result = SqlFunctions.FlexibleDateTime.FromUnixSeconds((long) number, !keepUtc);
								}
								else if (format.Equals("UNIXMILIS") && (long) number < 10000000000000L)
								{
									// The milliseconds are added to midnight January 1, 1970 UTC,
									// and with keepUtc false the result is converted to local
									// time.
									result = SqlFunctions.FlexibleDateTime.FromUnixMilliseconds((long) number, !keepUtc);
								}
								else if (format.Equals("TICKS") && (long) number > 500000000000000000L)
								{
									// TICKS needs a value above 500000000000000000. FromTicks
									// treats the ticks as UTC and converts them to local time
									// unless keepUtc is set.
									result = SqlFunctions.FlexibleDateTime.FromTicks((long) number, !keepUtc);
								}
								else if (format.Equals("FILETICKS") && (long) number > 50000000000000000L && (long) number < 200000000000000000L)
								{
									// FILETICKS needs a value strictly between 50000000000000000
									// and 200000000000000000. It goes through the file-time
									// constructor, which yields local time whatever keepUtc says.
									result = new SqlFunctions.FlexibleDateTime((long) number, true);
								}
								// A number outside its token's bound leaves result null, so
								// nothing is returned and the next entry is tried.
								if (result != null)
								{
									return result;
								}
							}
						}
					}
					else if (format.Equals("ODATA"))
					{
						// ODATA acts only when the text contains "Date(". Otherwise it neither
						// succeeds nor records an error, and the loop goes on.
						if (!SqlFunctions.Utilities.IsNullOrEmpty(text) && text.IndexOf("Date(") > -1)
						{
							return SqlFunctions.FlexibleDateTime.ParseODataDate(text);
						}
					}
					else
					{
						// Ordinary entries go to DateTime.ParseExact, which throws on a mismatch,
						// and that lands in the catch below. With AssumeUniversal, a text lacking
						// an offset is read as UTC and the result is returned in local time.
						if (assumeUniversal)
						{
							result = new SqlFunctions.FlexibleDateTime(System.DateTime.ParseExact(text, format, culture, System.Globalization.DateTimeStyles.AssumeUniversal));
						}
						else
						{
							result = new SqlFunctions.FlexibleDateTime(System.DateTime.ParseExact(text, format, culture));
						}
						if (result != null)
						{
							// The pattern is recorded under the original length, so a later
							// ParseAny call on text of that length finds it in the cache stage.
							FlexibleDateTime.RememberFormat(length, format);
							break;
						}
					}
				}
				catch (System.Exception)
				{
					// The failure is recorded and the loop goes on to the next format.
					error = new SqlFunctions.LocalizedError("Error parsing Date value [" + text + "].");
				}
				index++;
			}
		}
		// A result is returned here when any format matched. When nothing matched, the text is
		// reparsed by ParseCulture, which ignores the format list.
		if (result != null)
		{
			return result;
		}
		// The text handed over is the normalized one. A trailing " GMT" already reads "+00:00" by
		// the time ParseAny sees it, and ParseAny's cache lookup uses this text's length.
		return SqlFunctions.FlexibleDateTime.ParseCulture(text, assumeUniversal, culture);
	}

	/// <summary>
	/// Tries increasingly costly readings and returns the first that succeeds. The order is:
	/// DateTime.Parse with the given culture, the cached formats for this text length, a positive
	/// whole number as a file time, DateTime.Parse after StripParenthetical, and finally every
	/// pattern in knownFormats. Each failure only replaces lastError, so the caller sees a single
	/// LocalizedError when every stage fails.
	/// </summary>
	public SqlFunctions.FlexibleDateTime ParseAny(String text, bool assumeUniversal, System.Globalization.CultureInfo culture)
	{
		// Rejecting null here also keeps text.Length, which the cache lookup below uses, from
		// throwing.
		if (SqlFunctions.Utilities.IsNullOrEmpty(text))
		{
			throw new SqlFunctions.LocalizedError("The date value is null or empty");
		}
		SqlFunctions.FlexibleDateTime result = null;
		System.Exception lastError;
		try
		{
			// The culture decides day and month order in this first attempt, and AssumeUniversal
			// makes text without an offset count as UTC.
			if (assumeUniversal)
			{
				result = new SqlFunctions.FlexibleDateTime(System.DateTime.Parse(text, culture, System.Globalization.DateTimeStyles.AssumeUniversal));
			}
			else
			{
				result = new SqlFunctions.FlexibleDateTime(System.DateTime.Parse(text, culture));
			}
			return result;
		}
		catch (System.Exception ex)
		{
			lastError = ex;
		}
		// Formats are looked up by the raw length of the text, with no trimming. If the lookup
		// yields null, the stage is skipped.
		SqlFunctions.TypedList<string> cachedFormats = (TypedList<string>) FlexibleDateTime.parseCache.GetValue(text.Length);
		if (cachedFormats != null)
		{
			System.Collections.IEnumerator enumerator = cachedFormats.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					String format = (string) enumerator.Current;
					try
					{
						// Each cached format goes through ParseExactFormat, which trims and
						// rewrites zone suffixes first. It adds the format to the cache again only
						// when it is not already listed.
						return ParseExactFormat(text, format, assumeUniversal, false, culture);
					}
					catch (System.Exception ex)
					{
						lastError = ex;
					}
				}
			}
			finally
			{
				// Does what a foreach would do: the enumerator is disposed if it implements
				// IDisposable, even when a return leaves the loop early.
				System.IDisposable disposable = enumerator as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
		try
		{
			long ticks;
			// A numeric string is read as a Windows file time, not as Unix seconds or raw ticks.
			// Zero, negative values and texts for which ParseLongOrDefault returns its default -1
			// skip this stage.
			if (SqlFunctions.Utilities.IsDouble(text))
			{
				ticks = SqlFunctions.Utilities.ParseLongOrDefault(text, -1L);
				if (ticks > 0L)
				{
					return new SqlFunctions.FlexibleDateTime(ticks, true);
				}
			}
		}
		catch (System.Exception ex)
		{
			lastError = ex;
		}
		try
		{
			System.String stripped;
			// StripParenthetical gives the text back unchanged when it holds no '(', so for such
			// text this stage repeats the first attempt.
			stripped = FlexibleDateTime.StripParenthetical(text);
			if (assumeUniversal)
			{
				result = new SqlFunctions.FlexibleDateTime(System.DateTime.Parse(stripped, culture, System.Globalization.DateTimeStyles.AssumeUniversal));
			}
			else
			{
				result = new SqlFunctions.FlexibleDateTime(System.DateTime.Parse(stripped, culture));
			}
			return result;
		}
		catch (System.Exception ex)
		{
			lastError = ex;
		}
		int index = 0;
		// The last stage walks all of knownFormats through ParseFormat, which uses the invariant
		// culture and ignores the culture argument. The first pattern that parses is stored in
		// parseCache, so the next text of the same length meets it in the cache stage.
		while (index < FlexibleDateTime.knownFormats.Length)
		{
			try
			{
				return ParseFormat(text, FlexibleDateTime.knownFormats[index], assumeUniversal, false);
			}
			catch (System.Exception ex)
			{
				lastError = ex;
			}
			index++;
		}
		// Every assignment to result above is followed by a return. Reaching this point means all
		// stages failed, so the error is always thrown.
		if (result == null)
		{
			throw new SqlFunctions.LocalizedError("Error parsing Date value [" + text + "].");
		}
		return result;
	}

	/// <summary>
	/// Exact parse with the invariant culture. A failure surfaces as the FormatException thrown by
	/// DateTime.ParseExact.
	/// </summary>
	public SqlFunctions.FlexibleDateTime ParseFormat(String text, String format, bool assumeUniversal, bool strictMode)
	{
		SqlFunctions.FlexibleDateTime result = ParseExactFormat(text, format, assumeUniversal, strictMode, System.Globalization.CultureInfo.InvariantCulture);
		return result;
	}

	/// <summary>
	/// Exact parse of one pattern that throws instead of falling back. With assumeUniversal, the
	/// invariant culture is used in place of the culture argument. On success, the pattern is
	/// remembered under the length of the text as passed in.
	/// </summary>
	public SqlFunctions.FlexibleDateTime ParseExactFormat(String text, String format, bool assumeUniversal, bool strictMode, System.Globalization.CultureInfo culture)
	{
		int length = text.Length;
		SqlFunctions.FlexibleDateTime parsed = null;
		text = FlexibleDateTime.NormalizeZoneSuffix(text);
		SqlFunctions.FlexibleDateTime result;
		if (assumeUniversal)
		{
			parsed = new SqlFunctions.FlexibleDateTime(System.DateTime.ParseExact(text, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal));
		}
		else
		{
			parsed = new SqlFunctions.FlexibleDateTime(System.DateTime.ParseExact(text, format, culture));
		}
		// Reached only when ParseExact did not throw, so the cache holds only formats that have
		// matched at least once.
		FlexibleDateTime.RememberFormat(length, format);
		result = parsed;
		return result;
	}

	/// <summary>
	/// Adds format to the list stored for length, and creates that list on the first success for
	/// the length. A format already listed is not added twice, so each list grows by at most one
	/// entry per distinct pattern.
	/// </summary>
	private static void RememberFormat(int length, String format)
	{
		SqlFunctions.TypedList<string> formats;
		if (!FlexibleDateTime.parseCache.ContainsKey(length))
		{
			formats = new TypedList<string>();
			formats.Add(format);
			FlexibleDateTime.parseCache.ReplaceValue(length, formats);
		}
		else
		{
			// The stored list is changed in place, so ParseAny sees the new format on its next
			// lookup without the map being written again.
			formats = (TypedList<string>) FlexibleDateTime.parseCache.GetValue(length);
			if (!formats.Contains(format))
			{
				formats.Add(format);
			}
		}
	}

	/// <summary>
	/// Used by ParseAny's fourth stage. When the text has a '(', its index is passed with 0 to
	/// StringSlicer.g; if that result ends with a space, the same call is repeated with its length
	/// less one. Text without '(' comes back as it was.
	/// </summary>
	private static System.String StripParenthetical(System.String text)
	{
		System.String result = text;
		if (text.IndexOf('(') > -1)
		{
			result = SqlFunctions.StringSlicer.g(text, 0, text.IndexOf("("));
			if (result.EndsWith(" "))
			{
				result = SqlFunctions.StringSlicer.g(result, 0, result.Length - 1);
			}
		}
		return result;
	}

	/// <summary>
	/// Array-based counterpart of ParseExactCore on an instance, with the same tokens and bounds.
	/// Patterns go through TryParseExact, so a mismatch gives false instead of an exception. When
	/// nothing matches, the text goes to this instance's ParseAny, and a null array skips straight
	/// to that fallback.
	/// </summary>
	public SqlFunctions.FlexibleDateTime ParseWithFormats(String text, String[] formats, bool assumeUniversal, bool strictMode, bool allowFallback, System.Globalization.CultureInfo culture, bool keepUtc)
	{
		int length = text.Length;
		text = FlexibleDateTime.NormalizeZoneSuffix(text);
		SqlFunctions.FlexibleDateTime result = null;
		SqlFunctions.LocalizedError error = null;
		if (formats != null)
		{
			int index = 0;
			while (index < formats.Length)
			{
				try
				{
					String format = formats[index];
					if (format.Equals("UNIX") || format.Equals("UNIXMILIS") || format.Equals("TICKS") || format.Equals("FILETICKS"))
					{
						bool numeric = SqlFunctions.Utilities.IsNumeric(text, true);
						if (!numeric && text.Length > 1 && (text.IndexOf('-') == 0 || text.IndexOf('+') == 0))
						{
							numeric = SqlFunctions.Utilities.IsNumeric(SqlFunctions.StringSlicer.c(text, 1), true);
						}
						if (!numeric)
						{
							error = new SqlFunctions.LocalizedError("Error parsing Date value [" + text + "].");
						}
						else
						{
							double number = SqlFunctions.Utilities.ParseDoubleOrDefaultWithCulture(text, 0.5, System.Globalization.CultureInfo.InvariantCulture);
							if (number != 0.5)
							{
								if (format.Equals("UNIX") && (long) number < 10000000000L)
								{
									result = SqlFunctions.FlexibleDateTime.FromUnixSeconds((long) number, !keepUtc);
								}
								else if (format.Equals("UNIXMILIS") && (long) number < 10000000000000L)
								{
									result = SqlFunctions.FlexibleDateTime.FromUnixMilliseconds((long) number, !keepUtc);
								}
								else if (format.Equals("TICKS") && (long) number > 500000000000000000L)
								{
									// Unlike ParseExactCore, TICKS here builds the value from raw
									// ticks with Kind Unspecified and no local conversion,
									// whatever keepUtc says.
									result = new SqlFunctions.FlexibleDateTime((long) number, false);
								}
								else if (format.Equals("FILETICKS") && (long) number > 50000000000000000L && (long) number < 200000000000000000L)
								{
									result = new SqlFunctions.FlexibleDateTime((long) number, true);
								}
								if (result != null)
								{
									return result;
								}
							}
						}
					}
					else if (format.Equals("ODATA"))
					{
						if (!SqlFunctions.Utilities.IsNullOrEmpty(text) && text.IndexOf("Date(") > -1)
						{
							return SqlFunctions.FlexibleDateTime.ParseODataDate(text);
						}
					}
					else
					{
						System.DateTime parsedValue;
						bool parsed;
						if (assumeUniversal)
						{
							parsed = System.DateTime.TryParseExact(text, format, culture, System.Globalization.DateTimeStyles.AssumeUniversal, out parsedValue);
						}
						else
						{
							// AssumeLocal reads text without an offset as local time and yields
							// Kind Local. ParseExactCore calls ParseExact with no styles and so
							// returns Kind Unspecified for such text.
							parsed = System.DateTime.TryParseExact(text, format, culture, System.Globalization.DateTimeStyles.AssumeLocal, out parsedValue);
						}
						if (parsed)
						{
							result = new SqlFunctions.FlexibleDateTime(parsedValue);
							if (result != null)
							{
								// Recorded under the length taken before normalization, as in
								// ParseExactCore.
								FlexibleDateTime.RememberFormat(length, format);
								break;
							}
						}
					}
				}
				catch (System.Exception)
				{
					error = new SqlFunctions.LocalizedError("Error parsing the Date value [" + text + "].");
				}
				index++;
			}
		}
		// A result is returned when any format matched, even after an earlier format failed.
		if (result != null)
		{
			return result;
		}
		// The normalized text goes to ParseAny, so a list with no match still gets every loose
		// reading. A total failure throws ParseAny's LocalizedError.
		return ParseAny(text, assumeUniversal, culture);
	}

	/// <summary>
	/// New instance at the current local time, the same as the parameterless constructor.
	/// </summary>
	public static SqlFunctions.FlexibleDateTime Now()
	{
		SqlFunctions.FlexibleDateTime result = new FlexibleDateTime();
		return result;
	}

	/// <summary>
	/// Reads the local clock and converts it, giving a new instance with Kind Utc.
	/// </summary>
	public static SqlFunctions.FlexibleDateTime UtcNow()
	{
		SqlFunctions.FlexibleDateTime result = new SqlFunctions.FlexibleDateTime().ToUniversal();
		return result;
	}

	/// <summary>
	/// Years outside 1..9999 raise LocalizedError before System.DateTime.IsLeapYear can raise its
	/// own exception. FormatCore calls this while working out February's length.
	/// </summary>
	public static bool IsLeapYear(int year)
	{
		if (year < 1 || year > 9999)
		{
			throw new SqlFunctions.LocalizedError("The year is out of range. (0 < year < 9999)");
		}
		bool leap = System.DateTime.IsLeapYear(year);
		return leap;
	}

	/// <summary>
	/// The Add methods replace value on this instance instead of returning a copy, so every holder
	/// of the same object sees the change. Going past year 9999 or before year 1 throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public void AddDays(int days)
	{
		value = value.AddDays(days);
	}

	public void AddHours(int hours)
	{
		value = value.AddHours(hours);
	}

	public void AddMilliseconds(int milliseconds)
	{
		value = value.AddMilliseconds(milliseconds);
	}

	/// <summary>
	/// The long variants accept counts beyond int range; FromUnixMilliseconds uses this one.
	/// </summary>
	public void AddMillisecondsLong(long milliseconds)
	{
		value = value.AddMilliseconds(milliseconds);
	}

	public void AddMinutes(int minutes)
	{
		value = value.AddMinutes(minutes);
	}

	/// <summary>
	/// System.DateTime clamps the day: January 31 plus one month gives February 29 in a leap year
	/// and February 28 otherwise.
	/// </summary>
	public void AddMonths(int months)
	{
		value = value.AddMonths(months);
	}

	public void AddSeconds(int seconds)
	{
		value = value.AddSeconds(seconds);
	}

	public void AddSecondsLong(long seconds)
	{
		value = value.AddSeconds(seconds);
	}

	/// <summary>
	/// By the same clamping, February 29 plus one year lands on February 28.
	/// </summary>
	public void AddYears(int years)
	{
		value = value.AddYears(years);
	}

	/// <summary>
	/// Compares ticks only, as DateTime.CompareTo does, so a Utc value and a Local value with the
	/// same clock reading compare as equal. A null other throws.
	/// </summary>
	public int CompareTo(SqlFunctions.FlexibleDateTime other)
	{
		int comparison = value.CompareTo(other.value);
		return comparison;
	}

	/// <summary>
	/// Same rule as CompareTo: equal ticks mean equal, whatever the Kind.
	/// </summary>
	public bool EqualsValue(SqlFunctions.FlexibleDateTime other)
	{
		bool equal = value.Equals(other.value);
		return equal;
	}

	/// <summary>
	/// interval selects the unit: 0 days, 1 hours, 2 minutes, 3 seconds, 4 milliseconds, 5 weeks, 6
	/// months, 7 quarters, 8 years. Units up to weeks come from the tick span this minus other,
	/// truncated toward zero. Months, quarters and years come from calendar fields and ignore the
	/// time of day.
	/// </summary>
	public long Difference(SqlFunctions.FlexibleDateTime other, int interval)
	{
		System.TimeSpan span = value.Subtract(other.value);
		long result;
		switch (interval)
		{
			case 8:
				// Only the year numbers are subtracted. December 31, 2024 minus January 1, 2024
				// gives 0, and January 1, 2025 minus December 31, 2024 gives 1.
				result = Year() - other.Year();
				break;

			case 7:
				// Example: 2025 Q1 minus 2024 Q4 is 1 - 4 + 1 * 4 = 1.
				result = Quarter() - other.Quarter() + (Year() - other.Year()) * 4;
				break;

			case 6:
				// Example: January 31, 2024 minus December 31, 2023 is 1 - 12 + 1 * 12 = 1.
				// January 1 and January 31 of the same year give 0.
				result = Month() - other.Month() + (Year() - other.Year()) * 12;
				break;

			case 5:
				// Weeks count boundaries crossed, with Sunday as day 0. Example: Monday January 8
				// minus Saturday January 6, 2024 spans 2 days, and Monday (1) comes before
				// Saturday (6), so the result is 2 / 7 + 1 = 1. Fourteen days between two Mondays
				// give 2 with no adjustment.
				if (span.TotalDays > 0 && DayOfWeekNumber() < other.DayOfWeekNumber())
				{
					result = ((long) span.TotalDays) / 7 + 1;
				}
				else if (span.TotalDays < 0 && DayOfWeekNumber() > other.DayOfWeekNumber())
				{
					// Mirror case for a negative span: Saturday January 6 minus Monday January 8
					// gives 0 - 1 = -1.
					result = ((long) span.TotalDays) / 7 - 1;
				}
				else
				{
					result = ((long) span.TotalDays) / 7;
				}
				break;

			case 0:
				// Truncation is toward zero: a span of 1.9 days returns 1, and one of -1.9 days
				// returns -1.
				result = (long) span.TotalDays;
				break;

			case 1:
				result = (long) span.TotalHours;
				break;

			case 2:
				result = (long) span.TotalMinutes;
				break;

			case 3:
				result = (long) span.TotalSeconds;
				break;

			case 4:
				result = (long) span.TotalMilliseconds;
				break;

			default:
				// Values outside 0..8 are rejected.
				throw new SqlFunctions.LocalizedError("An unsupported interval type was specified.");
		}
		return result;
	}

	/// <summary>
	/// Formats with the invariant culture and utc false. An empty format falls back to
	/// defaultFormat in FormatCore.
	/// </summary>
	public System.String Format(System.String format)
	{
		System.String result = FormatInvariant(format, false);
		return result;
	}

	public System.String FormatWithCulture(System.String format, bool utc, System.Globalization.CultureInfo culture)
	{
		System.String result = FormatCore(format, utc, culture, null);
		return result;
	}

	/// <summary>
	/// Turns value into text in one of several ways, picked by format and utc. "file" gives a
	/// file-time number, and "r", "R", "u" or any format with utc set gives universal time. The
	/// UNIX tokens give Unix seconds or milliseconds. Anything else gives a DateTimeOffset
	/// formatted with the culture, optionally moved into the zone named by timeZoneId.
	/// </summary>
	public System.String FormatCore(System.String format, bool utc, System.Globalization.CultureInfo culture, System.String timeZoneId)
	{
		// An empty format is replaced first. With utc true the call then ends in the utc branch
		// with utcFormat; with utc false it reaches the general branch with defaultFormat.
		if (SqlFunctions.Utilities.IsNullOrEmpty(format))
		{
			if (utc)
			{
				format = FlexibleDateTime.utcFormat;
			}
			else
			{
				format = FlexibleDateTime.defaultFormat;
			}
		}
		System.DateTimeOffset moment;
		System.TimeZoneInfo zone;
		System.TimeSpan targetOffset;
		int millisecond;
		int second;
		int minute;
		int hour;
		int day;
		int month;
		int year;
		if (SqlFunctions.Utilities.EqualsIgnoreCase(format, "file"))
		{
			// The value is made universal before ToFileTimeUtc, so an Unspecified value is read as
			// local time.
			return SqlFunctions.Utilities.LongToString(value.ToUniversalTime().ToFileTimeUtc());
		}
		else if (SqlFunctions.Utilities.EqualsIgnoreCase(format, "r") || format.Equals("u") || utc)
		{
			// This branch formats universal time with ToString(format) and no culture argument, so
			// the culture parameter does not apply. "r" matches in either case, but "u" only in
			// lower case.
			return value.ToUniversalTime().ToString(format);
		}
		else if (SqlFunctions.Utilities.EqualsIgnoreCase(format, "UNIX"))
		{
			// Checked after the utc test, so with utc true the text "UNIX" is passed to ToString
			// as a format instead.
			return string.Concat(ToUnixSeconds());
		}
		else if (SqlFunctions.Utilities.EqualsIgnoreCase(format, "UNIXMILIS"))
		{
			return string.Concat(ToUnixMilliseconds());
		}
		else
		{
			// Converting a DateTime to DateTimeOffset takes a zero offset for Kind Utc and the
			// local offset otherwise.
			moment = value;
			// The last character of the pattern steers the conversion, after TrimEnd with an empty
			// array strips white space. A Utc value with a pattern ending in "z" is shown in local
			// time with its local offset. A non-Utc value with a pattern ending in "Z" is shown in
			// universal time. Example: 10:00 Utc on a machine at +02:00 formats as 12:00:00+02:00
			// with defaultFormat.
			if (value.Kind == System.DateTimeKind.Utc && format.TrimEnd(new char[0]).EndsWith("z"))
			{
				moment = value.ToLocalTime();
			}
			else if (value.Kind != System.DateTimeKind.Utc && format.TrimEnd(new char[0]).EndsWith("Z"))
			{
				moment = value.ToUniversalTime();
			}
			// With a zone id, the fields of moment are moved by hand from the source offset to the
			// zone's offset and normalized below. FindTimeZone throws LocalizedError for an
			// unknown id.
			if (!SqlFunctions.Utilities.IsNullOrEmpty(timeZoneId))
			{
				zone = FlexibleDateTime.FindTimeZone(timeZoneId);
				targetOffset = zone.GetUtcOffset(moment);
				System.TimeSpan sourceOffset = System.TimeZoneInfo.Local.GetUtcOffset(moment);
				// A moment with offset zero takes the UTC offset as its source, so its clock
				// fields are shifted from UTC rather than from the local offset.
				if (moment.Offset == System.TimeSpan.Zero)
				{
					sourceOffset = System.TimeZoneInfo.Utc.GetUtcOffset(moment);
				}
				// Each unit is shifted on its own and may leave its range. Example: 23:30 on March
				// 10 at +01:00, moved into a +05:30 zone, gives minute 30 - 0 + 30 = 60 and hour
				// 23 - 1 + 5 = 27. The carries below turn that into 04:00 on March 11.
				millisecond = moment.Millisecond - sourceOffset.Milliseconds + targetOffset.Milliseconds;
				second = moment.Second - sourceOffset.Seconds + targetOffset.Seconds;
				minute = moment.Minute - sourceOffset.Minutes + targetOffset.Minutes;
				hour = moment.Hour - sourceOffset.Hours + targetOffset.Hours;
				day = moment.Day - sourceOffset.Days + targetOffset.Days;
				month = moment.Month;
				year = moment.Year;
				// TimeZoneInfo offsets are whole minutes, so the millisecond and second sums stay
				// in range and these first two carries do not fire.
				if (millisecond >= 1000 || millisecond < 0)
				{
					second += millisecond / 1000;
					millisecond %= 1000;
				}
				// For negative values, 59 is subtracted first so that the division rounds down.
				// Second -5 adds (-5 - 59) / 60 = -1 to minute and becomes (-5 % 60 + 60) % 60 =
				// 55.
				if (second >= 60 || second < 0)
				{
					minute += (second - (second < 0 ? 59 : 0)) / 60;
					second = (second % 60 + 60) % 60;
				}
				// Minutes carry by the same rule: 60 adds one hour and leaves 0, and -15 takes one
				// hour and leaves 45.
				if (minute >= 60 || minute < 0)
				{
					hour += (minute - (minute < 0 ? 59 : 0)) / 60;
					minute = (minute % 60 + 60) % 60;
				}
				// Hours use 23 and 24 in the same pattern: 28 adds one day and leaves hour 4, and
				// -2 takes one day and leaves hour 22.
				if (hour >= 24 || hour < 0)
				{
					day += (hour - (hour < 0 ? 23 : 0)) / 24;
					hour = (hour % 24 + 24) % 24;
				}
				// Days are checked only when they could be out of range, that is below 1 or at 29
				// and above, since every month has at least 28 days.
				if (day >= 29 || day < 1)
				{
					// The condition holds when the day fits its month, for months 1 to 11. If it
					// does not, the date moves to the first of the next month; for example, day 31
					// in April becomes May 1. December is left to the next test.
					if (!((month != 1 || day <= 31) && (month != 2 || day <= (FlexibleDateTime.IsLeapYear(year) ? 29 : 28)) && (month != 3 || day <= 31) && (month != 4 || day <= 30) && (month != 5 || day <= 31) && (month != 6 || day <= 30) && (month != 7 || day <= 31) && (month != 8 || day <= 31) && (month != 9 || day <= 30) && (month != 10 || day <= 31) && (month != 11 || day <= 30)))
					{
						month++;
						day = 1;
					}
					else if (month == 12 && day > 31)
					{
						// December 32 becomes January 1 of the next year.
						month = 1;
						day = 1;
						year++;
					}
					else if (day < 1)
					{
						// Day 0 or less moves into the previous month and becomes its last day.
						// After months 2, 4, 6, 8, 9, 11 and 1 the previous month has 31 days, and
						// after 5, 7, 10 and 12 it has 30. Example: day 0 of May becomes April 30.
						if (month == 2 || month == 4 || month == 6 || month == 8 || month == 9 || month == 11 || month == 1)
						{
							day = 31;
						}
						else if (month == 3)
						{
							// After March the previous month is February, so the day is raised by
							// its length. Day 0 of March 2024 becomes 0 + 29 = February 29.
							day += FlexibleDateTime.IsLeapYear(year) ? 29 : 28;
						}
						else
						{
							day = 30;
						}
						// January steps back to December of the previous year, and every other
						// month steps back by one.
						if (month == 1)
						{
							year--;
							month = 12;
						}
						else
						{
							month--;
						}
					}
				}
				// The normalized fields and the target zone's offset form the new moment, so
				// offset specifiers such as zzz print the zone's offset. An impossible combination
				// still throws from the DateTimeOffset constructor.
				moment = new System.DateTimeOffset(year, month, day, hour, minute, second, millisecond, targetOffset);
			}
			// A null culture formats with the current culture. The public wrappers always pass the
			// invariant one.
			if (culture != null)
			{
				return moment.ToString(format, culture);
			}
			return moment.ToString(format);
		}
	}

	public System.String FormatInvariant(System.String format, bool utc)
	{
		System.String result = FormatWithCulture(format, utc, System.Globalization.CultureInfo.InvariantCulture);
		return result;
	}

	/// <summary>
	/// Uses defaultFormat through Format, so a Utc value prints as local time followed by the local
	/// offset.
	/// </summary>
	public override System.String ToString()
	{
		System.String result = Format(SqlFunctions.FlexibleDateTime.defaultFormat);
		return result;
	}

	/// <summary>
	/// Returns a new instance with Kind Utc and leaves this one unchanged. ToUniversalTime treats
	/// an Unspecified value as local.
	/// </summary>
	public SqlFunctions.FlexibleDateTime ToUniversal()
	{
		System.DateTime universal = value.ToUniversalTime();
		SqlFunctions.FlexibleDateTime result = new FlexibleDateTime(universal);
		return result;
	}

	/// <summary>
	/// New instance with Kind Local. ToLocalTime treats an Unspecified value as UTC.
	/// </summary>
	public SqlFunctions.FlexibleDateTime ToLocal()
	{
		System.DateTime local = value.ToLocalTime();
		SqlFunctions.FlexibleDateTime result = new FlexibleDateTime(local);
		return result;
	}

	/// <summary>
	/// The shift is the local offset at the current moment (not at value) minus the given offset.
	/// With a local offset of +02:00 and arguments 5, 30, 0, the shift is -03:30, so the result is
	/// value three and a half hours earlier, and it keeps value's Kind.
	/// </summary>
	public SqlFunctions.FlexibleDateTime ToOffset(int hours, int minutes, int seconds)
	{
		System.TimeSpan localOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now);
		System.TimeSpan targetOffset = new System.TimeSpan(0, hours, minutes, seconds, 0);
		System.TimeSpan shift = localOffset - targetOffset;
		SqlFunctions.FlexibleDateTime result = new FlexibleDateTime(value.Add(shift));
		return result;
	}

	/// <summary>
	/// Standard format "d" with the invariant culture prints MM/dd/yyyy, for example 01/05/2024.
	/// </summary>
	public System.String FormatShortDate()
	{
		System.String result = Format("d");
		return result;
	}

	public long Ticks()
	{
		long ticks = value.Ticks;
		return ticks;
	}

	public int Year()
	{
		int year = value.Year;
		return year;
	}

	/// <summary>
	/// The ISO week-numbering year is the calendar year of the Thursday in the same
	/// Monday-to-Sunday week. Monday December 30, 2024 moves 4 - 1 = 3 days to Thursday January 2,
	/// 2025, giving 2025. Sunday January 5, 2025 moves 4 - 7 = -3 days to the same Thursday.
	/// </summary>
	public int IsoYear()
	{
		// A copy built from the ticks is moved instead of this instance, because AddDays changes
		// the object it is called on. The copy has Kind Unspecified, which does not affect the
		// year.
		SqlFunctions.FlexibleDateTime thursday = new FlexibleDateTime(Ticks());
		thursday.AddDays(4 - thursday.IsoDayOfWeek());
		int year = thursday.Year();
		return year;
	}

	/// <summary>
	/// Months 1-3 give 1, 4-6 give 2, 7-9 give 3 and 10-12 give 4.
	/// </summary>
	public int Quarter()
	{
		int month = Month();
		int quarter;
		if (month >= 10)
		{
			quarter = 4;
		}
		else if (month >= 7)
		{
			quarter = 3;
		}
		else if (month >= 4)
		{
			quarter = 2;
		}
		else
		{
			quarter = 1;
		}
		return quarter;
	}

	public int Month()
	{
		int month = value.Month;
		return month;
	}

	public int Day()
	{
		int day = value.Day;
		return day;
	}

	/// <summary>
	/// The DayOfWeek enum value, Sunday 0 through Saturday 6. Difference uses this numbering for
	/// weeks.
	/// </summary>
	public int DayOfWeekNumber()
	{
		int dayOfWeek = (System.Int32) value.DayOfWeek;
		return dayOfWeek;
	}

	/// <summary>
	/// ISO numbering, Monday 1 through Sunday 7. Only Sunday changes, from 0 to 7.
	/// </summary>
	public int IsoDayOfWeek()
	{
		int dayOfWeek = DayOfWeekNumber();
		int result;
		if (dayOfWeek == 0)
		{
			dayOfWeek = 7;
		}
		result = dayOfWeek;
		return result;
	}

	/// <summary>
	/// Uses the current culture's calendar with Sunday-started weeks and FirstFullWeek. Days before
	/// the first full week belong to the last week of the previous year, so the result can differ
	/// from IsoWeekOfYear.
	/// </summary>
	public int WeekOfYear()
	{
		int week = System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar.GetWeekOfYear(value, System.Globalization.CalendarWeekRule.FirstFullWeek, System.DayOfWeek.Sunday);
		return week;
	}

	/// <summary>
	/// ISO week from the day of year and the ISO weekday. Example: Wednesday January 10, 2024 gives
	/// (10 - 3 + 10) / 7 = 2.
	/// </summary>
	public int IsoWeekOfYear()
	{
		int week = (DayOfYear() - IsoDayOfWeek() + 10) / 7;
		// Week 0 means the date lies in the last ISO week of the previous year, which is found
		// from December 31 of that year. Friday January 1, 2021 gives (1 - 5 + 10) / 7 = 0, and
		// December 31, 2020, a Thursday and day 366, gives (366 - 4 + 10) / 7 = 53.
		if (week == 0)
		{
			SqlFunctions.FlexibleDateTime lastDayOfPreviousYear = new FlexibleDateTime(Year() - 1, 12, 31, 0, 0, 0);
			return lastDayOfPreviousYear.IsoWeekOfYear();
		}
		else if (week == 53 && IsoYear() != Year())
		{
			// A week 53 belongs to the next year's week 1 when the ISO year differs. Monday
			// December 30, 2024 gives (365 - 1 + 10) / 7 = 53, but IsoYear is 2025, so 1 is
			// returned.
			return 1;
		}
		return week;
	}

	public int DayOfYear()
	{
		int dayOfYear = value.DayOfYear;
		return dayOfYear;
	}

	/// <summary>
	/// Uses the year and month of value, so February 2024 gives 29 and February 2023 gives 28.
	/// </summary>
	public int DaysInMonth()
	{
		int days = System.DateTime.DaysInMonth(value.Year, value.Month);
		return days;
	}

	public int Hour()
	{
		int hour = value.Hour;
		return hour;
	}

	public int Minute()
	{
		int minute = value.Minute;
		return minute;
	}

	public int Second()
	{
		int second = value.Second;
		return second;
	}

	public int Millisecond()
	{
		int millisecond = value.Millisecond;
		return millisecond;
	}

	/// <summary>
	/// DateTime is a value type, so the caller gets a copy and cannot change this instance through
	/// it.
	/// </summary>
	public System.DateTime GetDateTime()
	{
		System.DateTime result = value;
		return result;
	}

	/// <summary>
	/// Only stores the number; GetTag returns it unchanged.
	/// </summary>
	public void SetTag(int newTag)
	{
		tag = newTag;
	}

	public int GetTag()
	{
		int result = tag;
		return result;
	}

	/// <summary>
	/// Trims the text, and when it ends in a space followed by a zone letter or abbreviation,
	/// replaces that suffix with a numeric offset that zzz patterns can read. The suffixes
	/// recognized are the single letters Z, A, M, N and Y, the two letters UT, GMT, and EST, EDT,
	/// CST, CDT, MST, MDT, PST and PDT. Anything else comes back trimmed but otherwise unchanged.
	/// </summary>
	private static System.String NormalizeZoneSuffix(System.String text)
	{
		if (SqlFunctions.Utilities.IsNullOrEmpty(text))
		{
			return text;
		}
		text = text.Trim();
		// Text whose last character is not a letter, such as one already ending in an offset like
		// +02:00, needs no rewrite.
		if (text.Length == 0 || text.Length > 0 && !System.Char.IsLetter(text[text.Length - 1]))
		{
			return text;
		}
		// The tests run on an upper-cased copy, while the cut positions come from LastIndexOf on
		// the text itself.
		char[] upper = text.ToUpperInvariant().ToCharArray();
		int length = upper.Length;
		// A last character that after upper-casing lies outside '@' to 'Z', for example an
		// accented letter, leaves the text unchanged.
		if (length == 0 || length > 0 && (upper[length - 1] < '@' || upper[length - 1] > 'Z'))
		{
			return text;
		}
		// The branch is chosen by where the space is: two from the end means a one-letter zone,
		// three a two-letter one, four a three-letter one. Text such as "10:00 PM" has its space
		// three from the end and is only checked for UT, so it passes through.
		if (length >= 2 && upper[length - 2] == ' ')
		{
			if (upper[length - 1] == 'Z')
			{
				// Substring keeps everything up to and including the space: "2024-01-05 10:00:00
				// Z" becomes "2024-01-05 10:00:00 +00:00".
				text = text.Substring(0, text.LastIndexOf(" Z") + 1) + "+00:00";
			}
			else if (upper[length - 1] == 'A')
			{
				text = text.Substring(0, text.LastIndexOf(" A") + 1) + "-01:00";
			}
			else if (upper[length - 1] == 'M')
			{
				text = text.Substring(0, text.LastIndexOf(" M") + 1) + "-12:00";
			}
			else if (upper[length - 1] == 'N')
			{
				text = text.Substring(0, text.LastIndexOf(" N") + 1) + "+01:00";
			}
			else if (upper[length - 1] == 'Y')
			{
				text = text.Substring(0, text.LastIndexOf(" Y") + 1) + "+12:00";
			}
		}
		else if (length >= 3 && upper[length - 3] == ' ')
		{
			if (upper[length - 1] == 'T' && upper[length - 2] == 'U')
			{
				// Example: "05 Jan 2024 10:00 UT" becomes "05 Jan 2024 10:00 +00:00".
				text = text.Substring(0, text.LastIndexOf(" UT") + 1) + "+00:00";
			}
		}
		else if (length >= 4 && upper[length - 4] == ' ')
		{
			if (upper[length - 1] == 'T')
			{
				if (upper[length - 2] == 'M' && upper[length - 3] == 'G')
				{
					text = text.Substring(0, text.LastIndexOf(" GMT") + 1) + "+00:00";
				}
				else if (upper[length - 2] == 'S' && upper[length - 3] == 'E')
				{
					// Example: "2024-01-05 10:00:00 EST" becomes "2024-01-05 10:00:00 -05:00",
					// which matches the knownFormats entry "yyyy-MM-dd HH:mm:ss zzz".
					text = text.Substring(0, text.LastIndexOf(" EST") + 1) + "-05:00";
				}
				else if (upper[length - 2] == 'D' && upper[length - 3] == 'E')
				{
					text = text.Substring(0, text.LastIndexOf(" EDT") + 1) + "-04:00";
				}
				else if (upper[length - 2] == 'S' && upper[length - 3] == 'C')
				{
					text = text.Substring(0, text.LastIndexOf(" CST") + 1) + "-06:00";
				}
				else if (upper[length - 2] == 'D' && upper[length - 3] == 'C')
				{
					text = text.Substring(0, text.LastIndexOf(" CDT") + 1) + "-05:00";
				}
				else if (upper[length - 2] == 'S' && upper[length - 3] == 'M')
				{
					text = text.Substring(0, text.LastIndexOf(" MST") + 1) + "-07:00";
				}
				else if (upper[length - 2] == 'D' && upper[length - 3] == 'M')
				{
					text = text.Substring(0, text.LastIndexOf(" MDT") + 1) + "-06:00";
				}
				else if (upper[length - 2] == 'S' && upper[length - 3] == 'P')
				{
					text = text.Substring(0, text.LastIndexOf(" PST") + 1) + "-08:00";
				}
				else if (upper[length - 2] == 'D' && upper[length - 3] == 'P')
				{
					text = text.Substring(0, text.LastIndexOf(" PDT") + 1) + "-07:00";
				}
			}
		}
		return text;
	}

	/// <summary>
	/// Seconds are multiplied by 1000, and FromUnixMilliseconds does the epoch arithmetic.
	/// </summary>
	public static SqlFunctions.FlexibleDateTime FromUnixSeconds(long seconds, bool toLocal)
	{
		SqlFunctions.FlexibleDateTime result = FlexibleDateTime.FromUnixMilliseconds(seconds * 1000, toLocal);
		return result;
	}

	/// <summary>
	/// Adds the count to midnight January 1, 1970, marked as UTC, and negative counts give earlier
	/// dates. With toLocal, the result is converted to local time with Kind Local; otherwise it
	/// keeps Kind Utc.
	/// </summary>
	public static SqlFunctions.FlexibleDateTime FromUnixMilliseconds(long milliseconds, bool toLocal)
	{
		SqlFunctions.FlexibleDateTime epoch = new FlexibleDateTime(1970, 1, 1, 0, 0, 0, 0);
		epoch.value = System.DateTime.SpecifyKind(epoch.value, System.DateTimeKind.Utc);
		epoch.AddMillisecondsLong(milliseconds);
		SqlFunctions.FlexibleDateTime result;
		if (toLocal)
		{
			epoch.value = epoch.value.ToLocalTime();
		}
		result = epoch;
		return result;
	}

	/// <summary>
	/// Raw DateTime ticks are taken as UTC and optionally converted to local time. The public ticks
	/// constructor, in contrast, leaves Kind Unspecified.
	/// </summary>
	public static SqlFunctions.FlexibleDateTime FromTicks(long ticks, bool toLocal)
	{
		SqlFunctions.FlexibleDateTime instant = new FlexibleDateTime(ticks, false);
		instant.value = System.DateTime.SpecifyKind(instant.value, System.DateTimeKind.Utc);
		SqlFunctions.FlexibleDateTime result;
		if (toLocal)
		{
			instant.value = instant.value.ToLocalTime();
		}
		result = instant;
		return result;
	}

	/// <summary>
	/// Integer division truncates toward zero, so -1500 milliseconds give -1 second and 1999 give
	/// 1.
	/// </summary>
	public long ToUnixSeconds()
	{
		long seconds = ToUnixMilliseconds() / 1000;
		return seconds;
	}

	/// <summary>
	/// The value is made universal first, so an Unspecified value counts as local time. The cast
	/// drops any fraction of a millisecond.
	/// </summary>
	public long ToUnixMilliseconds()
	{
		System.TimeSpan sinceEpoch = value.ToUniversalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
		long milliseconds = (long) sinceEpoch.TotalMilliseconds;
		return milliseconds;
	}

	/// <summary>
	/// Reads text holding "Date(" followed by a millisecond count from January 1, 1970 and an
	/// optional signed hhmm suffix, which is then added as hours and minutes. Any exception yields
	/// the tick-0 value with Kind Utc instead of throwing.
	/// </summary>
	public static SqlFunctions.FlexibleDateTime ParseODataDate(System.String text)
	{
		try
		{
			System.String content = text;
			int start = text.IndexOf("Date(");
			if (start >= 0)
			{
				// start + 5 is the index just past the five characters of "Date(", and it is
				// passed to StringSlicer.g with the index of the first ')'. Text without "Date("
				// is used whole.
				content = SqlFunctions.StringSlicer.g(text, start + 5, text.IndexOf(")"));
			}
			// A '+' is searched for first. A '-' at index 0 is the sign of a pre-1970 count, not
			// an offset.
			int offsetIndex = content.LastIndexOf("+");
			if (offsetIndex < 0)
			{
				offsetIndex = content.LastIndexOf("-");
				if (offsetIndex == 0)
				{
					offsetIndex = -1;
				}
			}
			// Whatever ParseLongOrDefault cannot read becomes 0, which later gives midnight
			// January 1, 1970 rather than an error.
			long ticks = 0;
			if (offsetIndex > -1)
			{
				ticks = SqlFunctions.Utilities.ParseLongOrDefault(SqlFunctions.StringSlicer.g(content, 0, offsetIndex), 0L);
			}
			else
			{
				ticks = SqlFunctions.Utilities.ParseLongOrDefault(content, 0L);
			}
			// 62135596800000 is the millisecond gap from January 1 of year 1 to January 1, 1970
			// (719162 days of 86400000 ms). Multiplying by 10000 turns milliseconds into
			// 100-nanosecond ticks, so 0 becomes 621355968000000000 ticks, which is midnight
			// January 1, 1970.
			ticks = ticks + 62135596800000;
			ticks = ticks * 10000;
			// isLocal true only relabels the result as Local. The clock reading built from the
			// 1970 count is not moved.
			SqlFunctions.FlexibleDateTime result = new FlexibleDateTime(ticks, false, true);
			if (offsetIndex > -1)
			{
				// The hhmm suffix is split into hours and minutes. For example, "+0530" adds 5
				// hours and 30 minutes.
				int offset = SqlFunctions.Utilities.ParseInt(SqlFunctions.StringSlicer.c(content, offsetIndex));
				// For a negative suffix both parts keep the sign, because C# remainders follow the
				// dividend: "-0530" gives -530, so -5 hours and -30 minutes.
				result.AddHours(offset / 100);
				result.AddMinutes(offset % 100);
			}
			return result;
		}
		catch (System.Exception)
		{
			// The fallback comes from the three-argument constructor: zero ticks, not a file time,
			// Kind Utc.
			return new SqlFunctions.FlexibleDateTime(0, false, false);
		}
	}

	/// <summary>
	/// Looks the id up as given first. Only on TimeZoneNotFoundException is it mapped through
	/// ianaToWindows and looked up again. Other exceptions from FindSystemTimeZoneById, such as one
	/// for an invalid zone definition, pass to the caller.
	/// </summary>
	public static System.TimeZoneInfo FindTimeZone(System.String zoneId)
	{
		System.TimeZoneInfo zone = null;
		try
		{
			zone = System.TimeZoneInfo.FindSystemTimeZoneById(zoneId);
		}
		catch (System.TimeZoneNotFoundException)
		{
			System.String windowsId;
			// ResolveTimeZoneId throws LocalizedError itself when the id has no entry, so in that
			// case that error, not the one below, reaches the caller.
			windowsId = FlexibleDateTime.ResolveTimeZoneId(zoneId);
			try
			{
				zone = System.TimeZoneInfo.FindSystemTimeZoneById(windowsId);
			}
			catch (System.TimeZoneNotFoundException)
			{
				// Reached when the mapped Windows id is not installed on this system either.
				throw new SqlFunctions.LocalizedError("Unable to resolve the timezone \"" + zoneId + "\" to one recognized by the system.");
			}
		}
		return zone;
	}

	/// <summary>
	/// Fills ianaToWindows, windowsToIana and windowsAliases once, using double-checked locking. A
	/// count test outside the lock covers the common case, and the same test inside it stops a
	/// thread that waited from filling the maps again.
	/// </summary>
	private static void EnsureTimeZoneMaps()
	{
		// Fast path, without the lock, once GetCount2 reports 622 for ianaToWindows.
		if (FlexibleDateTime.ianaToWindows.GetCount2() == 622)
		{
			return;
		}
		bool lockTaken = false;
		try
		{
			// The Monitor.Enter overload with a ref flag sets lockTaken only when the lock is
			// really held, and the finally block checks that flag.
			System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
			// Repeated under the lock because another thread may have filled the maps while this
			// one waited.
			if (FlexibleDateTime.ianaToWindows.GetCount2() == 622)
			{
				return;
			}
			// IANA region names, grouped by area, each mapped to a Windows zone id for the second
			// FindSystemTimeZoneById lookup.
			ianaToWindows.SetItem("Africa/Abidjan", "Greenwich Standard Time");
			ianaToWindows.SetItem("Africa/Accra", "Greenwich Standard Time");
			ianaToWindows.SetItem("Africa/Addis_Ababa", "E. Africa Standard Time");
			ianaToWindows.SetItem("Africa/Algiers", "W. Central Africa Standard Time");
			ianaToWindows.SetItem("Africa/Asmara", "E. Africa Standard Time");
			// Old and new spellings of one place appear as separate keys with the same value, as
			// Asmara and Asmera do here, so either spelling resolves.
			ianaToWindows.SetItem("Africa/Asmera", "E. Africa Standard Time");
			ianaToWindows.SetItem("Africa/Bamako", "Greenwich Standard Time");
			ianaToWindows.SetItem("Africa/Bangui", "W. Central Africa Standard Time");
			ianaToWindows.SetItem("Africa/Banjul", "Greenwich Standard Time");
			ianaToWindows.SetItem("Africa/Bissau", "Greenwich Standard Time");
			ianaToWindows.SetItem("Africa/Blantyre", "South Africa Standard Time");
			ianaToWindows.SetItem("Africa/Brazzaville", "W. Central Africa Standard Time");
			ianaToWindows.SetItem("Africa/Bujumbura", "South Africa Standard Time");
			ianaToWindows.SetItem("Africa/Cairo", "Egypt Standard Time");
			ianaToWindows.SetItem("Africa/Casablanca", "Morocco Standard Time");
			ianaToWindows.SetItem("Africa/Ceuta", "Romance Standard Time");
			ianaToWindows.SetItem("Africa/Conakry", "Greenwich Standard Time");
			ianaToWindows.SetItem("Africa/Dakar", "Greenwich Standard Time");
			ianaToWindows.SetItem("Africa/Dar_es_Salaam", "E. Africa Standard Time");
			ianaToWindows.SetItem("Africa/Djibouti", "E. Africa Standard Time");
			ianaToWindows.SetItem("Africa/Douala", "W. Central Africa Standard Time");
			ianaToWindows.SetItem("Africa/El_Aaiun", "Morocco Standard Time");
			ianaToWindows.SetItem("Africa/Freetown", "Greenwich Standard Time");
			ianaToWindows.SetItem("Africa/Gaborone", "South Africa Standard Time");
			ianaToWindows.SetItem("Africa/Harare", "South Africa Standard Time");
			ianaToWindows.SetItem("Africa/Johannesburg", "South Africa Standard Time");
			ianaToWindows.SetItem("Africa/Juba", "E. Africa Standard Time");
			ianaToWindows.SetItem("Africa/Kampala", "E. Africa Standard Time");
			ianaToWindows.SetItem("Africa/Khartoum", "E. Africa Standard Time");
			ianaToWindows.SetItem("Africa/Kigali", "South Africa Standard Time");
			ianaToWindows.SetItem("Africa/Kinshasa", "W. Central Africa Standard Time");
			ianaToWindows.SetItem("Africa/Lagos", "W. Central Africa Standard Time");
			ianaToWindows.SetItem("Africa/Libreville", "W. Central Africa Standard Time");
			ianaToWindows.SetItem("Africa/Lome", "Greenwich Standard Time");
			ianaToWindows.SetItem("Africa/Luanda", "W. Central Africa Standard Time");
			ianaToWindows.SetItem("Africa/Lubumbashi", "South Africa Standard Time");
			ianaToWindows.SetItem("Africa/Lusaka", "South Africa Standard Time");
			ianaToWindows.SetItem("Africa/Malabo", "W. Central Africa Standard Time");
			ianaToWindows.SetItem("Africa/Maputo", "South Africa Standard Time");
			ianaToWindows.SetItem("Africa/Maseru", "South Africa Standard Time");
			ianaToWindows.SetItem("Africa/Mbabane", "South Africa Standard Time");
			ianaToWindows.SetItem("Africa/Mogadishu", "E. Africa Standard Time");
			ianaToWindows.SetItem("Africa/Monrovia", "Greenwich Standard Time");
			ianaToWindows.SetItem("Africa/Nairobi", "E. Africa Standard Time");
			ianaToWindows.SetItem("Africa/Ndjamena", "W. Central Africa Standard Time");
			ianaToWindows.SetItem("Africa/Niamey", "W. Central Africa Standard Time");
			ianaToWindows.SetItem("Africa/Nouakchott", "Greenwich Standard Time");
			ianaToWindows.SetItem("Africa/Ouagadougou", "Greenwich Standard Time");
			ianaToWindows.SetItem("Africa/Porto-Novo", "W. Central Africa Standard Time");
			ianaToWindows.SetItem("Africa/Sao_Tome", "Greenwich Standard Time");
			ianaToWindows.SetItem("Africa/Timbuktu", "Greenwich Standard Time");
			ianaToWindows.SetItem("Africa/Tripoli", "Libya Standard Time");
			ianaToWindows.SetItem("Africa/Tunis", "W. Central Africa Standard Time");
			ianaToWindows.SetItem("Africa/Windhoek", "Namibia Standard Time");
			// The American entries list each Argentina and Indiana subzone separately, along with
			// older short forms such as America/Buenos_Aires.
			ianaToWindows.SetItem("America/Adak", "Aleutian Standard Time");
			ianaToWindows.SetItem("America/Anchorage", "Alaskan Standard Time");
			ianaToWindows.SetItem("America/Anguilla", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Antigua", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Araguaina", "Tocantins Standard Time");
			ianaToWindows.SetItem("America/Argentina/Buenos_Aires", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Argentina/Catamarca", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Argentina/ComodRivadavia", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Argentina/Cordoba", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Argentina/Jujuy", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Argentina/La_Rioja", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Argentina/Mendoza", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Argentina/Rio_Gallegos", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Argentina/Salta", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Argentina/San_Juan", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Argentina/San_Luis", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Argentina/Tucuman", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Argentina/Ushuaia", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Aruba", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Asuncion", "Paraguay Standard Time");
			ianaToWindows.SetItem("America/Atikokan", "SA Eastern Standard Time");
			ianaToWindows.SetItem("America/Atka", "Aleutian Standard Time");
			ianaToWindows.SetItem("America/Bahia", "Bahia Standard Time");
			ianaToWindows.SetItem("America/Bahia_Banderas", "Central Standard Time (Mexico)");
			ianaToWindows.SetItem("America/Barbados", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Belem", "SA Eastern Standard Time");
			ianaToWindows.SetItem("America/Belize", "Central America Standard Time");
			ianaToWindows.SetItem("America/Blanc-Sablon", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Boa_Vista", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Bogota", "SA Pacific Standard Time");
			ianaToWindows.SetItem("America/Boise", "Mountain Standard Time");
			ianaToWindows.SetItem("America/Buenos_Aires", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Cambridge_Bay", "Mountain Standard Time");
			ianaToWindows.SetItem("America/Campo_Grande", "Central Brazilian Standard Time");
			ianaToWindows.SetItem("America/Cancun", "Eastern Standard Time (Mexico)");
			ianaToWindows.SetItem("America/Caracas", "Venezuela Standard Time");
			ianaToWindows.SetItem("America/Catamarca", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Cayenne", "SA Eastern Standard Time");
			ianaToWindows.SetItem("America/Cayman", "SA Pacific Standard Time");
			ianaToWindows.SetItem("America/Chicago", "Central Standard Time");
			ianaToWindows.SetItem("America/Chihuahua", "Mountain Standard Time (Mexico)");
			ianaToWindows.SetItem("America/Coral_Harbour", "SA Pacific Standard Time");
			ianaToWindows.SetItem("America/Cordoba", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Costa_Rica", "Central America Standard Time");
			ianaToWindows.SetItem("America/Creston", "US Mountain Standard Time");
			ianaToWindows.SetItem("America/Cuiaba", "Central Brazilian Standard Time");
			ianaToWindows.SetItem("America/Curacao", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Danmarkshavn", "UTC");
			ianaToWindows.SetItem("America/Dawson", "Pacific Standard Time");
			ianaToWindows.SetItem("America/Dawson_Creek", "US Mountain Standard Time");
			ianaToWindows.SetItem("America/Denver", "Mountain Standard Time");
			ianaToWindows.SetItem("America/Detroit", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Dominica", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Edmonton", "Mountain Standard Time");
			ianaToWindows.SetItem("America/Eirunepe", "SA Pacific Standard Time");
			ianaToWindows.SetItem("America/El_Salvador", "Central America Standard Time");
			ianaToWindows.SetItem("America/Ensenada", "SA Pacific Standard Time");
			ianaToWindows.SetItem("America/Fort_Wayne", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Fort_Nelson", "US Mountain Standard Time");
			ianaToWindows.SetItem("America/Fortaleza", "SA Eastern Standard Time");
			ianaToWindows.SetItem("America/Glace_Bay", "Atlantic Standard Time");
			ianaToWindows.SetItem("America/Godthab", "Greenland Standard Time");
			ianaToWindows.SetItem("America/Goose_Bay", "Atlantic Standard Time");
			ianaToWindows.SetItem("America/Grand_Turk", "Turks And Caicos Standard Time");
			ianaToWindows.SetItem("America/Grenada", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Guadeloupe", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Guatemala", "Central America Standard Time");
			ianaToWindows.SetItem("America/Guayaquil", "SA Pacific Standard Time");
			ianaToWindows.SetItem("America/Guyana", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Halifax", "Atlantic Standard Time");
			ianaToWindows.SetItem("America/Havana", "Cuba Standard Time");
			ianaToWindows.SetItem("America/Hermosillo", "US Mountain Standard Time");
			ianaToWindows.SetItem("America/Indiana/Indianapolis", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Indiana/Knox", "Central Standard Time");
			ianaToWindows.SetItem("America/Indiana/Marengo", "US Eastern Standard Time");
			ianaToWindows.SetItem("America/Indiana/Petersburg", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Indiana/Tell_City", "Central Standard Time");
			ianaToWindows.SetItem("America/Indiana/Vevay", "US Eastern Standard Time");
			ianaToWindows.SetItem("America/Indiana/Vincennes", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Indiana/Winamac", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Indianapolis", "US Eastern Standard Time");
			ianaToWindows.SetItem("America/Inuvik", "Mountain Standard Time");
			ianaToWindows.SetItem("America/Iqaluit", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Jamaica", "SA Pacific Standard Time");
			ianaToWindows.SetItem("America/Jujuy", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Juneau", "Alaskan Standard Time");
			ianaToWindows.SetItem("America/Kentucky/Louisville", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Kentucky/Monticello", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Knox_IN", "Central America Standard Time");
			ianaToWindows.SetItem("America/Kralendijk", "SA Western Standard Time");
			ianaToWindows.SetItem("America/La_Paz", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Lima", "SA Pacific Standard Time");
			ianaToWindows.SetItem("America/Los_Angeles", "Pacific Standard Time");
			ianaToWindows.SetItem("America/Louisville", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Lower_Princes", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Maceio", "SA Eastern Standard Time");
			ianaToWindows.SetItem("America/Managua", "Central America Standard Time");
			ianaToWindows.SetItem("America/Manaus", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Marigot", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Martinique", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Matamoros", "Central Standard Time");
			ianaToWindows.SetItem("America/Mazatlan", "Mountain Standard Time (Mexico)");
			ianaToWindows.SetItem("America/Mendoza", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Menominee", "Central Standard Time");
			ianaToWindows.SetItem("America/Merida", "Central Standard Time (Mexico)");
			ianaToWindows.SetItem("America/Metlakatla", "Alaskan Standard Time");
			ianaToWindows.SetItem("America/Mexico_City", "Central Standard Time (Mexico)");
			ianaToWindows.SetItem("America/Miquelon", "Saint Pierre Standard Time");
			ianaToWindows.SetItem("America/Moncton", "Atlantic Standard Time");
			ianaToWindows.SetItem("America/Monterrey", "Central Standard Time (Mexico)");
			ianaToWindows.SetItem("America/Montevideo", "Montevideo Standard Time");
			ianaToWindows.SetItem("America/Montreal", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Montserrat", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Nassau", "Eastern Standard Time");
			ianaToWindows.SetItem("America/New_York", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Nipigon", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Nome", "Alaskan Standard Time");
			ianaToWindows.SetItem("America/Noronha", "UTC-02");
			ianaToWindows.SetItem("America/North_Dakota/Beulah", "Central Standard Time");
			ianaToWindows.SetItem("America/North_Dakota/Center", "Central Standard Time");
			ianaToWindows.SetItem("America/North_Dakota/New_Salem", "Central Standard Time");
			ianaToWindows.SetItem("America/Ojinaga", "Mountain Standard Time");
			ianaToWindows.SetItem("America/Panama", "SA Pacific Standard Time");
			ianaToWindows.SetItem("America/Pangnirtung", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Paramaribo", "SA Eastern Standard Time");
			ianaToWindows.SetItem("America/Phoenix", "US Mountain Standard Time");
			ianaToWindows.SetItem("America/Port-au-Prince", "Haiti Standard Time");
			ianaToWindows.SetItem("America/Port_of_Spain", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Porto_Acre", "SA Pacific Standard Time");
			ianaToWindows.SetItem("America/Porto_Velho", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Puerto_Rico", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Rainy_River", "Central Standard Time");
			ianaToWindows.SetItem("America/Rankin_Inlet", "Central Standard Time");
			ianaToWindows.SetItem("America/Recife", "SA Eastern Standard Time");
			ianaToWindows.SetItem("America/Regina", "Canada Central Standard Time");
			ianaToWindows.SetItem("America/Resolute", "Central Standard Time");
			ianaToWindows.SetItem("America/Rio_Branco", "SA Pacific Standard Time");
			ianaToWindows.SetItem("America/Rosario", "Argentina Standard Time");
			ianaToWindows.SetItem("America/Santa_Isabel", "Pacific Standard Time (Mexico)");
			ianaToWindows.SetItem("America/Santarem", "SA Eastern Standard Time");
			ianaToWindows.SetItem("America/Santiago", "Pacific SA Standard Time");
			ianaToWindows.SetItem("America/Santo_Domingo", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Sao_Paulo", "E. South America Standard Time");
			ianaToWindows.SetItem("America/Scoresbysund", "Azores Standard Time");
			ianaToWindows.SetItem("America/Shiprock", "US Mountain Standard Time");
			ianaToWindows.SetItem("America/Sitka", "Alaskan Standard Time");
			ianaToWindows.SetItem("America/St_Barthelemy", "SA Western Standard Time");
			ianaToWindows.SetItem("America/St_Johns", "Newfoundland Standard Time");
			ianaToWindows.SetItem("America/St_Kitts", "SA Western Standard Time");
			ianaToWindows.SetItem("America/St_Lucia", "SA Western Standard Time");
			ianaToWindows.SetItem("America/St_Thomas", "SA Western Standard Time");
			ianaToWindows.SetItem("America/St_Vincent", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Swift_Current", "Canada Central Standard Time");
			ianaToWindows.SetItem("America/Tegucigalpa", "Central America Standard Time");
			ianaToWindows.SetItem("America/Thule", "Atlantic Standard Time");
			ianaToWindows.SetItem("America/Thunder_Bay", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Tijuana", "Pacific Standard Time (Mexico)");
			ianaToWindows.SetItem("America/Toronto", "Eastern Standard Time");
			ianaToWindows.SetItem("America/Tortola", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Vancouver", "Pacific Standard Time");
			ianaToWindows.SetItem("America/Virgin", "SA Western Standard Time");
			ianaToWindows.SetItem("America/Whitehorse", "Pacific Standard Time");
			ianaToWindows.SetItem("America/Winnipeg", "Central Standard Time");
			ianaToWindows.SetItem("America/Yakutat", "Alaskan Standard Time");
			ianaToWindows.SetItem("America/Yellowknife", "Mountain Standard Time");
			ianaToWindows.SetItem("Antarctica/Casey", "Central Pacific Standard Time");
			ianaToWindows.SetItem("Antarctica/Davis", "SE Asia Standard Time");
			ianaToWindows.SetItem("Antarctica/DumontDUrville", "West Pacific Standard Time");
			ianaToWindows.SetItem("Antarctica/Macquarie", "Central Pacific Standard Time");
			ianaToWindows.SetItem("Antarctica/Mawson", "West Asia Standard Time");
			ianaToWindows.SetItem("Antarctica/McMurdo", "New Zealand Standard Time");
			ianaToWindows.SetItem("Antarctica/Palmer", "Pacific SA Standard Time");
			ianaToWindows.SetItem("Antarctica/Rothera", "SA Eastern Standard Time");
			ianaToWindows.SetItem("Antarctica/South_Pole", "New Zealand Standard Time");
			ianaToWindows.SetItem("Antarctica/Syowa", "E. Africa Standard Time");
			ianaToWindows.SetItem("Antarctica/Vostok", "Central Asia Standard Time");
			ianaToWindows.SetItem("Arctic/Longyearbyen", "W. Europe Standard Time");
			// The Asian entries include retired names such as Asia/Calcutta, Asia/Saigon and
			// Asia/Katmandu next to the current ones.
			ianaToWindows.SetItem("Asia/Aden", "Arab Standard Time");
			ianaToWindows.SetItem("Asia/Almaty", "Central Asia Standard Time");
			ianaToWindows.SetItem("Asia/Amman", "Jordan Standard Time");
			ianaToWindows.SetItem("Asia/Anadyr", "Russia Time Zone 11");
			ianaToWindows.SetItem("Asia/Aqtau", "West Asia Standard Time");
			ianaToWindows.SetItem("Asia/Aqtobe", "West Asia Standard Time");
			ianaToWindows.SetItem("Asia/Ashgabat", "West Asia Standard Time");
			ianaToWindows.SetItem("Asia/Ashkhabad", "West Asia Standard Time");
			ianaToWindows.SetItem("Asia/Atyrau", "West Asia Standard Time");
			ianaToWindows.SetItem("Asia/Baghdad", "Arabic Standard Time");
			ianaToWindows.SetItem("Asia/Bahrain", "Arab Standard Time");
			ianaToWindows.SetItem("Asia/Baku", "Azerbaijan Standard Time");
			ianaToWindows.SetItem("Asia/Bangkok", "SE Asia Standard Time");
			ianaToWindows.SetItem("Asia/Barnaul", "Altai Standard Time");
			ianaToWindows.SetItem("Asia/Beirut", "Middle East Standard Time");
			ianaToWindows.SetItem("Asia/Bishkek", "Central Asia Standard Time");
			ianaToWindows.SetItem("Asia/Brunei", "Singapore Standard Time");
			ianaToWindows.SetItem("Asia/Calcutta", "India Standard Time");
			ianaToWindows.SetItem("Asia/Chita", "Transbaikal Standard Time");
			ianaToWindows.SetItem("Asia/Choibalsan", "Ulaanbaatar Standard Time");
			ianaToWindows.SetItem("Asia/Chongqing", "Ulaanbaatar Standard Time");
			ianaToWindows.SetItem("Asia/Chungking", "Ulaanbaatar Standard Time");
			ianaToWindows.SetItem("Asia/Colombo", "Sri Lanka Standard Time");
			ianaToWindows.SetItem("Asia/Dacca", "Bangladesh Standard Time");
			ianaToWindows.SetItem("Asia/Damascus", "Syria Standard Time");
			ianaToWindows.SetItem("Asia/Dhaka", "Bangladesh Standard Time");
			ianaToWindows.SetItem("Asia/Dili", "Tokyo Standard Time");
			ianaToWindows.SetItem("Asia/Dubai", "Arabian Standard Time");
			ianaToWindows.SetItem("Asia/Dushanbe", "West Asia Standard Time");
			ianaToWindows.SetItem("Asia/Gaza", "West Bank Standard Time");
			ianaToWindows.SetItem("Asia/Harbin", "China Standard Time");
			ianaToWindows.SetItem("Asia/Hebron", "West Bank Standard Time");
			ianaToWindows.SetItem("Asia/Ho_Chi_Minh", "SE Asia Standard Time");
			ianaToWindows.SetItem("Asia/Hong_Kong", "China Standard Time");
			ianaToWindows.SetItem("Asia/Hovd", "W. Mongolia Standard Time");
			ianaToWindows.SetItem("Asia/Irkutsk", "North Asia East Standard Time");
			ianaToWindows.SetItem("Asia/Istanbul", "SE Asia Standard Time");
			ianaToWindows.SetItem("Asia/Jakarta", "SE Asia Standard Time");
			ianaToWindows.SetItem("Asia/Jayapura", "Tokyo Standard Time");
			ianaToWindows.SetItem("Asia/Jerusalem", "Israel Standard Time");
			ianaToWindows.SetItem("Asia/Kabul", "Afghanistan Standard Time");
			ianaToWindows.SetItem("Asia/Kamchatka", "Russia Time Zone 11");
			ianaToWindows.SetItem("Asia/Karachi", "Pakistan Standard Time");
			ianaToWindows.SetItem("Asia/Kashgar", "China Standard Time");
			ianaToWindows.SetItem("Asia/Kathmandu", "Nepal Standard Time");
			ianaToWindows.SetItem("Asia/Katmandu", "Nepal Standard Time");
			ianaToWindows.SetItem("Asia/Khandyga", "Yakutsk Standard Time");
			ianaToWindows.SetItem("Asia/Kolkata", "India Standard Time");
			ianaToWindows.SetItem("Asia/Krasnoyarsk", "North Asia Standard Time");
			ianaToWindows.SetItem("Asia/Kuala_Lumpur", "Singapore Standard Time");
			ianaToWindows.SetItem("Asia/Kuching", "Singapore Standard Time");
			ianaToWindows.SetItem("Asia/Kuwait", "Arab Standard Time");
			ianaToWindows.SetItem("Asia/Macao", "China Standard Time");
			ianaToWindows.SetItem("Asia/Macau", "China Standard Time");
			ianaToWindows.SetItem("Asia/Magadan", "Magadan Standard Time");
			ianaToWindows.SetItem("Asia/Makassar", "Singapore Standard Time");
			ianaToWindows.SetItem("Asia/Manila", "Singapore Standard Time");
			ianaToWindows.SetItem("Asia/Muscat", "Arabian Standard Time");
			ianaToWindows.SetItem("Asia/Nicosia", "GTB Standard Time");
			ianaToWindows.SetItem("Asia/Novokuznetsk", "North Asia Standard Time");
			ianaToWindows.SetItem("Asia/Novosibirsk", "N. Central Asia Standard Time");
			ianaToWindows.SetItem("Asia/Omsk", "Omsk Standard Time");
			ianaToWindows.SetItem("Asia/Oral", "West Asia Standard Time");
			ianaToWindows.SetItem("Asia/Phnom_Penh", "SE Asia Standard Time");
			ianaToWindows.SetItem("Asia/Pontianak", "SE Asia Standard Time");
			ianaToWindows.SetItem("Asia/Pyongyang", "North Korea Standard Time");
			ianaToWindows.SetItem("Asia/Qatar", "Arab Standard Time");
			ianaToWindows.SetItem("Asia/Qyzylorda", "Central Asia Standard Time");
			ianaToWindows.SetItem("Asia/Rangoon", "Myanmar Standard Time");
			ianaToWindows.SetItem("Asia/Riyadh", "Arab Standard Time");
			ianaToWindows.SetItem("Asia/Saigon", "SE Asia Standard Time");
			ianaToWindows.SetItem("Asia/Sakhalin", "Sakhalin Standard Time");
			ianaToWindows.SetItem("Asia/Samarkand", "West Asia Standard Time");
			ianaToWindows.SetItem("Asia/Seoul", "Korea Standard Time");
			ianaToWindows.SetItem("Asia/Shanghai", "China Standard Time");
			ianaToWindows.SetItem("Asia/Singapore", "Singapore Standard Time");
			ianaToWindows.SetItem("Asia/Srednekolymsk", "Russia Time Zone 10");
			ianaToWindows.SetItem("Asia/Taipei", "Taipei Standard Time");
			ianaToWindows.SetItem("Asia/Tashkent", "West Asia Standard Time");
			ianaToWindows.SetItem("Asia/Tbilisi", "Georgian Standard Time");
			ianaToWindows.SetItem("Asia/Tehran", "Iran Standard Time");
			ianaToWindows.SetItem("Asia/Tel_Aviv", "Israel Standard Time");
			ianaToWindows.SetItem("Asia/Thimbu", "Bangladesh Standard Time");
			ianaToWindows.SetItem("Asia/Thimphu", "Bangladesh Standard Time");
			ianaToWindows.SetItem("Asia/Tokyo", "Tokyo Standard Time");
			ianaToWindows.SetItem("Asia/Tomsk", "Tomsk Standard Time");
			ianaToWindows.SetItem("Asia/Ujung_Pandang", "Singapore Standard Time");
			ianaToWindows.SetItem("Asia/Ulaanbaatar", "Ulaanbaatar Standard Time");
			ianaToWindows.SetItem("Asia/Ulan_Bator", "Ulaanbaatar Standard Time");
			ianaToWindows.SetItem("Asia/Urumqi", "Central Asia Standard Time");
			ianaToWindows.SetItem("Asia/Ust-Nera", "Vladivostok Standard Time");
			ianaToWindows.SetItem("Asia/Vientiane", "SE Asia Standard Time");
			ianaToWindows.SetItem("Asia/Vladivostok", "Vladivostok Standard Time");
			ianaToWindows.SetItem("Asia/Yakutsk", "Yakutsk Standard Time");
			ianaToWindows.SetItem("Asia/Yekaterinburg", "Ekaterinburg Standard Time");
			ianaToWindows.SetItem("Asia/Yerevan", "Caucasus Standard Time");
			ianaToWindows.SetItem("Atlantic/Azores", "Azores Standard Time");
			ianaToWindows.SetItem("Atlantic/Bermuda", "Atlantic Standard Time");
			ianaToWindows.SetItem("Atlantic/Canary", "GMT Standard Time");
			ianaToWindows.SetItem("Atlantic/Cape_Verde", "Cape Verde Standard Time");
			ianaToWindows.SetItem("Atlantic/Faeroe", "GMT Standard Time");
			ianaToWindows.SetItem("Atlantic/Faroe", "GMT Standard Time");
			ianaToWindows.SetItem("Atlantic/Jan_Mayen", "Central Europe Standard Time");
			ianaToWindows.SetItem("Atlantic/Madeira", "GMT Standard Time");
			ianaToWindows.SetItem("Atlantic/Reykjavik", "Greenwich Standard Time");
			ianaToWindows.SetItem("Atlantic/South_Georgia", "UTC-02");
			ianaToWindows.SetItem("Atlantic/St_Helena", "Greenwich Standard Time");
			ianaToWindows.SetItem("Atlantic/Stanley", "SA Eastern Standard Time");
			ianaToWindows.SetItem("Australia/ACT", "E. Australia Standard Time");
			ianaToWindows.SetItem("Australia/Adelaide", "Cen. Australia Standard Time");
			ianaToWindows.SetItem("Australia/Brisbane", "E. Australia Standard Time");
			ianaToWindows.SetItem("Australia/Broken_Hill", "Cen. Australia Standard Time");
			ianaToWindows.SetItem("Australia/Canberra", "E. Australia Standard Time");
			ianaToWindows.SetItem("Australia/Currie", "Tasmania Standard Time");
			ianaToWindows.SetItem("Australia/Darwin", "AUS Central Standard Time");
			ianaToWindows.SetItem("Australia/Eucla", "Aus Central W. Standard Time");
			ianaToWindows.SetItem("Australia/Hobart", "Tasmania Standard Time");
			ianaToWindows.SetItem("Australia/LHI", "Lord Howe Standard Time");
			ianaToWindows.SetItem("Australia/Lindeman", "E. Australia Standard Time");
			ianaToWindows.SetItem("Australia/Lord_Howe", "Lord Howe Standard Time");
			ianaToWindows.SetItem("Australia/Melbourne", "AUS Eastern Standard Time");
			ianaToWindows.SetItem("Australia/NSW", "AUS Eastern Standard Time");
			ianaToWindows.SetItem("Australia/North", "AUS Central Standard Time");
			ianaToWindows.SetItem("Australia/Perth", "W. Australia Standard Time");
			ianaToWindows.SetItem("Australia/Queensland", "AUS Eastern Standard Time");
			ianaToWindows.SetItem("Australia/South", "AUS Central Standard Time");
			ianaToWindows.SetItem("Australia/Sydney", "AUS Eastern Standard Time");
			ianaToWindows.SetItem("Australia/Tasmania", "AUS Eastern Standard Time");
			ianaToWindows.SetItem("Australia/Victoria", "AUS Eastern Standard Time");
			ianaToWindows.SetItem("Australia/West", "W. Australia Standard Time");
			ianaToWindows.SetItem("Australia/Yancowinna", "AUS Central Standard Time");
			ianaToWindows.SetItem("Brazil/Acre", "SA Pacific Standard Time");
			ianaToWindows.SetItem("Brazil/DeNoronha", "UTC-02");
			ianaToWindows.SetItem("Brazil/East", "SA Eastern Standard Time");
			ianaToWindows.SetItem("Brazil/West", "SA Western Standard Time");
			// Keys without a slash from here on are legacy or POSIX-style names such as CET and
			// CST6CDT, and country names such as Cuba and Egypt.
			ianaToWindows.SetItem("CET", "Central Europe Standard Time");
			ianaToWindows.SetItem("CST6CDT", "Central Standard Time");
			ianaToWindows.SetItem("Canada/Atlantic", "Atlantic Standard Time");
			ianaToWindows.SetItem("Canada/Central", "Central Standard Time");
			ianaToWindows.SetItem("Canada/East-Saskatchewan", "Central Standard Time");
			ianaToWindows.SetItem("Canada/Eastern", "Eastern Standard Time");
			ianaToWindows.SetItem("Canada/Mountain", "Mountain Standard Time");
			ianaToWindows.SetItem("Canada/Newfoundland", "Newfoundland Standard Time");
			ianaToWindows.SetItem("Canada/Pacific", "Pacific Standard Time");
			ianaToWindows.SetItem("Canada/Saskatchewan", "Central Standard Time");
			ianaToWindows.SetItem("Canada/Yukon", "Pacific Standard Time");
			ianaToWindows.SetItem("Chile/Continental", "Pacific Standard Time");
			ianaToWindows.SetItem("Chile/EasterIsland", "Pacific Standard Time");
			ianaToWindows.SetItem("Cuba", "Cuba Standard Time");
			ianaToWindows.SetItem("EET", "E. Europe Standard Time");
			ianaToWindows.SetItem("EST5EDT", "Eastern Standard Time");
			ianaToWindows.SetItem("Egypt", "Egypt Standard Time");
			ianaToWindows.SetItem("Eire", "Greenwich Standard Time");
			// In Etc/GMT names the sign is reversed from the usual sense: Etc/GMT+5 lies five
			// hours behind UTC. So Etc/GMT+2 is paired with UTC-02 here, and UTC-02 maps back to
			// Etc/GMT+2 in windowsToIana.
			ianaToWindows.SetItem("Etc/GMT", "UTC");
			ianaToWindows.SetItem("Etc/GMT+0", "Greenwich Standard Time");
			ianaToWindows.SetItem("Etc/GMT+1", "Cape Verde Standard Time");
			ianaToWindows.SetItem("Etc/GMT+10", "Hawaiian Standard Time");
			ianaToWindows.SetItem("Etc/GMT+11", "UTC-11");
			ianaToWindows.SetItem("Etc/GMT+12", "Dateline Standard Time");
			ianaToWindows.SetItem("Etc/GMT+2", "UTC-02");
			ianaToWindows.SetItem("Etc/GMT+3", "SA Eastern Standard Time");
			ianaToWindows.SetItem("Etc/GMT+4", "SA Western Standard Time");
			ianaToWindows.SetItem("Etc/GMT+5", "SA Pacific Standard Time");
			ianaToWindows.SetItem("Etc/GMT+6", "Central America Standard Time");
			ianaToWindows.SetItem("Etc/GMT+7", "US Mountain Standard Time");
			ianaToWindows.SetItem("Etc/GMT+8", "UTC-08");
			ianaToWindows.SetItem("Etc/GMT+9", "UTC-09");
			ianaToWindows.SetItem("Etc/GMT-0", "UTC-09");
			ianaToWindows.SetItem("Etc/GMT-1", "W. Central Africa Standard Time");
			ianaToWindows.SetItem("Etc/GMT-10", "West Pacific Standard Time");
			ianaToWindows.SetItem("Etc/GMT-11", "Central Pacific Standard Time");
			ianaToWindows.SetItem("Etc/GMT-12", "UTC+12");
			ianaToWindows.SetItem("Etc/GMT-13", "Tonga Standard Time");
			ianaToWindows.SetItem("Etc/GMT-14", "Line Islands Standard Time");
			ianaToWindows.SetItem("Etc/GMT-2", "South Africa Standard Time");
			ianaToWindows.SetItem("Etc/GMT-3", "E. Africa Standard Time");
			ianaToWindows.SetItem("Etc/GMT-4", "Arabian Standard Time");
			ianaToWindows.SetItem("Etc/GMT-5", "West Asia Standard Time");
			ianaToWindows.SetItem("Etc/GMT-6", "Central Asia Standard Time");
			ianaToWindows.SetItem("Etc/GMT-7", "SE Asia Standard Time");
			ianaToWindows.SetItem("Etc/GMT-8", "Singapore Standard Time");
			ianaToWindows.SetItem("Etc/GMT-9", "Tokyo Standard Time");
			ianaToWindows.SetItem("Etc/GMT0", "Greenwich Standard Time");
			ianaToWindows.SetItem("Etc/Greenwich", "Greenwich Standard Time");
			ianaToWindows.SetItem("Etc/UCT", "UTC");
			ianaToWindows.SetItem("Etc/Universal", "UTC");
			ianaToWindows.SetItem("Etc/Zulu", "UTC");
			// European city names follow, then GB, GMT and other country and link names.
			ianaToWindows.SetItem("Europe/Amsterdam", "W. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Andorra", "W. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Astrakhan", "Astrakhan Standard Time");
			ianaToWindows.SetItem("Europe/Athens", "GTB Standard Time");
			ianaToWindows.SetItem("Europe/Belfast", "Greenwich Standard Time");
			ianaToWindows.SetItem("Europe/Belgrade", "Central Europe Standard Time");
			ianaToWindows.SetItem("Europe/Berlin", "W. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Bratislava", "Central Europe Standard Time");
			ianaToWindows.SetItem("Europe/Brussels", "Romance Standard Time");
			ianaToWindows.SetItem("Europe/Bucharest", "GTB Standard Time");
			ianaToWindows.SetItem("Europe/Budapest", "Central Europe Standard Time");
			ianaToWindows.SetItem("Europe/Busingen", "W. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Chisinau", "E. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Copenhagen", "Romance Standard Time");
			ianaToWindows.SetItem("Europe/Dublin", "GMT Standard Time");
			ianaToWindows.SetItem("Europe/Gibraltar", "W. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Guernsey", "GMT Standard Time");
			ianaToWindows.SetItem("Europe/Helsinki", "FLE Standard Time");
			ianaToWindows.SetItem("Europe/Isle_of_Man", "GMT Standard Time");
			ianaToWindows.SetItem("Europe/Istanbul", "Turkey Standard Time");
			ianaToWindows.SetItem("Europe/Jersey", "GMT Standard Time");
			ianaToWindows.SetItem("Europe/Kaliningrad", "Kaliningrad Standard Time");
			ianaToWindows.SetItem("Europe/Kiev", "FLE Standard Time");
			ianaToWindows.SetItem("Europe/Kirov", "Russian Standard Time");
			ianaToWindows.SetItem("Europe/Lisbon", "GMT Standard Time");
			ianaToWindows.SetItem("Europe/Ljubljana", "Central Europe Standard Time");
			ianaToWindows.SetItem("Europe/London", "GMT Standard Time");
			ianaToWindows.SetItem("Europe/Luxembourg", "W. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Madrid", "Romance Standard Time");
			ianaToWindows.SetItem("Europe/Malta", "W. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Mariehamn", "FLE Standard Time");
			ianaToWindows.SetItem("Europe/Minsk", "Belarus Standard Time");
			ianaToWindows.SetItem("Europe/Monaco", "W. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Moscow", "Russian Standard Time");
			ianaToWindows.SetItem("Europe/Nicosia", "E. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Oslo", "W. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Paris", "Romance Standard Time");
			ianaToWindows.SetItem("Europe/Podgorica", "Central Europe Standard Time");
			ianaToWindows.SetItem("Europe/Prague", "Central Europe Standard Time");
			ianaToWindows.SetItem("Europe/Riga", "FLE Standard Time");
			ianaToWindows.SetItem("Europe/Rome", "W. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Samara", "Russia Time Zone 3");
			ianaToWindows.SetItem("Europe/San_Marino", "W. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Sarajevo", "Central European Standard Time");
			ianaToWindows.SetItem("Europe/Saratov", "Astrakhan Standard Time");
			ianaToWindows.SetItem("Europe/Simferopol", "Russian Standard Time");
			ianaToWindows.SetItem("Europe/Skopje", "Central European Standard Time");
			ianaToWindows.SetItem("Europe/Sofia", "FLE Standard Time");
			ianaToWindows.SetItem("Europe/Stockholm", "W. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Tallinn", "FLE Standard Time");
			ianaToWindows.SetItem("Europe/Tirane", "Central Europe Standard Time");
			ianaToWindows.SetItem("Europe/Tiraspol", "E. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Ulyanovsk", "Astrakhan Standard Time");
			ianaToWindows.SetItem("Europe/Uzhgorod", "FLE Standard Time");
			ianaToWindows.SetItem("Europe/Vaduz", "W. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Vatican", "W. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Vienna", "W. Europe Standard Time");
			ianaToWindows.SetItem("Europe/Vilnius", "FLE Standard Time");
			ianaToWindows.SetItem("Europe/Volgograd", "Russian Standard Time");
			ianaToWindows.SetItem("Europe/Warsaw", "Central European Standard Time");
			ianaToWindows.SetItem("Europe/Zagreb", "Central European Standard Time");
			ianaToWindows.SetItem("Europe/Zaporozhye", "FLE Standard Time");
			ianaToWindows.SetItem("Europe/Zurich", "W. Europe Standard Time");
			ianaToWindows.SetItem("GB", "Greenwich Standard Time");
			ianaToWindows.SetItem("GB-Eire", "Greenwich Standard Time");
			ianaToWindows.SetItem("GMT", "Greenwich Standard Time");
			ianaToWindows.SetItem("GMT0", "Greenwich Standard Time");
			ianaToWindows.SetItem("Greenwich", "Greenwich Standard Time");
			ianaToWindows.SetItem("Hongkong", "China Standard Time");
			ianaToWindows.SetItem("Iceland", "Greenwich Standard Time");
			ianaToWindows.SetItem("Indian/Antananarivo", "E. Africa Standard Time");
			ianaToWindows.SetItem("Indian/Chagos", "Central Asia Standard Time");
			ianaToWindows.SetItem("Indian/Christmas", "SE Asia Standard Time");
			ianaToWindows.SetItem("Indian/Cocos", "Myanmar Standard Time");
			ianaToWindows.SetItem("Indian/Comoro", "E. Africa Standard Time");
			ianaToWindows.SetItem("Indian/Kerguelen", "West Asia Standard Time");
			ianaToWindows.SetItem("Indian/Mahe", "Mauritius Standard Time");
			ianaToWindows.SetItem("Indian/Maldives", "West Asia Standard Time");
			ianaToWindows.SetItem("Indian/Mauritius", "Mauritius Standard Time");
			ianaToWindows.SetItem("Indian/Mayotte", "E. Africa Standard Time");
			ianaToWindows.SetItem("Indian/Reunion", "Mauritius Standard Time");
			ianaToWindows.SetItem("Iran", "Iran Standard Time");
			ianaToWindows.SetItem("Israel", "Israel Standard Time");
			ianaToWindows.SetItem("Jamaica", "Eastern Standard Time");
			ianaToWindows.SetItem("Japan", "Tokyo Standard Time");
			ianaToWindows.SetItem("Kwajalein", "UTC+12");
			ianaToWindows.SetItem("Libya", "E. Europe Standard Time");
			ianaToWindows.SetItem("MST7MDT", "Mountain Standard Time");
			ianaToWindows.SetItem("Mexico/BajaNorte", "Pacific Standard Time");
			ianaToWindows.SetItem("Mexico/BajaSur", "Mountain Standard Time");
			ianaToWindows.SetItem("Mexico/General", "Central Standard Time (Mexico)");
			ianaToWindows.SetItem("NZ", "New Zealand Standard Time");
			ianaToWindows.SetItem("NZ-CHAT", "Chatham Islands Standard Time");
			ianaToWindows.SetItem("Navajo", "Mountain Standard Time");
			ianaToWindows.SetItem("PRC", "China Standard Time");
			ianaToWindows.SetItem("Pacific/Apia", "Samoa Standard Time");
			ianaToWindows.SetItem("Pacific/Auckland", "New Zealand Standard Time");
			ianaToWindows.SetItem("Pacific/Bougainville", "Bougainville Standard Time");
			ianaToWindows.SetItem("Pacific/Chatham", "Chatham Islands Standard Time");
			ianaToWindows.SetItem("Pacific/Chuuk", "West Pacific Standard Time");
			ianaToWindows.SetItem("Pacific/Easter", "Easter Island Standard Time");
			ianaToWindows.SetItem("Pacific/Efate", "Central Pacific Standard Time");
			ianaToWindows.SetItem("Pacific/Enderbury", "Tonga Standard Time");
			ianaToWindows.SetItem("Pacific/Fakaofo", "Tonga Standard Time");
			ianaToWindows.SetItem("Pacific/Fiji", "Fiji Standard Time");
			ianaToWindows.SetItem("Pacific/Funafuti", "UTC+12");
			ianaToWindows.SetItem("Pacific/Galapagos", "Central America Standard Time");
			ianaToWindows.SetItem("Pacific/Gambier", "UTC-09");
			ianaToWindows.SetItem("Pacific/Guadalcanal", "Central Pacific Standard Time");
			ianaToWindows.SetItem("Pacific/Guam", "West Pacific Standard Time");
			ianaToWindows.SetItem("Pacific/Honolulu", "Hawaiian Standard Time");
			ianaToWindows.SetItem("Pacific/Johnston", "Hawaiian Standard Time");
			ianaToWindows.SetItem("Pacific/Kiritimati", "Line Islands Standard Time");
			ianaToWindows.SetItem("Pacific/Kosrae", "Central Pacific Standard Time");
			ianaToWindows.SetItem("Pacific/Kwajalein", "UTC+12");
			ianaToWindows.SetItem("Pacific/Majuro", "UTC+12");
			ianaToWindows.SetItem("Pacific/Marquesas", "Marquesas Standard Time");
			ianaToWindows.SetItem("Pacific/Midway", "UTC-11");
			ianaToWindows.SetItem("Pacific/Nauru", "UTC+12");
			ianaToWindows.SetItem("Pacific/Niue", "UTC-11");
			ianaToWindows.SetItem("Pacific/Norfolk", "Norfolk Standard Time");
			ianaToWindows.SetItem("Pacific/Noumea", "Central Pacific Standard Time");
			ianaToWindows.SetItem("Pacific/Pago_Pago", "UTC-11");
			ianaToWindows.SetItem("Pacific/Palau", "Tokyo Standard Time");
			ianaToWindows.SetItem("Pacific/Pitcairn", "UTC-08");
			ianaToWindows.SetItem("Pacific/Pohnpei", "Central Pacific Standard Time");
			ianaToWindows.SetItem("Pacific/Ponape", "Central Pacific Standard Time");
			ianaToWindows.SetItem("Pacific/Port_Moresby", "West Pacific Standard Time");
			ianaToWindows.SetItem("Pacific/Rarotonga", "Hawaiian Standard Time");
			ianaToWindows.SetItem("Pacific/Saipan", "West Pacific Standard Time");
			ianaToWindows.SetItem("Pacific/Samoa", "UTC-11");
			ianaToWindows.SetItem("Pacific/Tahiti", "Hawaiian Standard Time");
			ianaToWindows.SetItem("Pacific/Tarawa", "UTC+12");
			ianaToWindows.SetItem("Pacific/Tongatapu", "Tonga Standard Time");
			ianaToWindows.SetItem("Pacific/Truk", "West Pacific Standard Time");
			ianaToWindows.SetItem("Pacific/Wake", "UTC+12");
			ianaToWindows.SetItem("Pacific/Wallis", "UTC+12");
			ianaToWindows.SetItem("Pacific/Yap", "West Pacific Standard Time");
			ianaToWindows.SetItem("PST8PDT", "Pacific Standard Time");
			ianaToWindows.SetItem("Poland", "Central European Standard Time");
			ianaToWindows.SetItem("Portugal", "GMT Standard Time");
			ianaToWindows.SetItem("ROK", "Korea Standard Time");
			ianaToWindows.SetItem("Singapore", "Singapore Standard Time");
			ianaToWindows.SetItem("SystemV/AST4", "Atlantic Standard Time");
			ianaToWindows.SetItem("SystemV/AST4ADT", "Atlantic Standard Time");
			ianaToWindows.SetItem("SystemV/CST6", "Central Standard Time");
			ianaToWindows.SetItem("SystemV/CST6CDT", "Central Standard Time");
			ianaToWindows.SetItem("SystemV/EST5", "Eastern Standard Time");
			ianaToWindows.SetItem("SystemV/EST5EDT", "Eastern Standard Time");
			ianaToWindows.SetItem("SystemV/HST10", "Hawaiian Standard Time");
			ianaToWindows.SetItem("SystemV/MST7", "Mountain Standard Time");
			ianaToWindows.SetItem("SystemV/MST7MDT", "Mountain Standard Time");
			ianaToWindows.SetItem("SystemV/PST8", "Pacific Standard Time");
			ianaToWindows.SetItem("SystemV/PST8PDT", "Pacific Standard Time");
			ianaToWindows.SetItem("SystemV/YST9", "Alaskan Standard Time");
			ianaToWindows.SetItem("SystemV/YST9YDT", "Alaskan Standard Time");
			ianaToWindows.SetItem("Turkey", "Turkey Standard Time");
			ianaToWindows.SetItem("UCT", "UTC");
			ianaToWindows.SetItem("US/Alaska", "Alaskan Standard Time");
			ianaToWindows.SetItem("US/Aleutian", "Aleutian Standard Time");
			ianaToWindows.SetItem("US/Arizona", "Mountain Standard Time");
			ianaToWindows.SetItem("US/Central", "Central Standard Time");
			ianaToWindows.SetItem("US/East-Indiana", "Eastern Standard Time");
			ianaToWindows.SetItem("US/Eastern", "Eastern Standard Time");
			ianaToWindows.SetItem("US/Hawaii", "Hawaiian Standard Time");
			ianaToWindows.SetItem("US/Indiana-Starke", "Central Standard Time");
			ianaToWindows.SetItem("US/Michigan", "Eastern Standard Time");
			ianaToWindows.SetItem("US/Mountain", "Mountain Standard Time");
			ianaToWindows.SetItem("US/Pacific", "Pacific Standard Time");
			ianaToWindows.SetItem("US/Pacific-New", "Pacific Standard Time");
			ianaToWindows.SetItem("US/Samoa", "Samoa Standard Time");
			ianaToWindows.SetItem("UTC", "UTC");
			ianaToWindows.SetItem("Universal", "UTC");
			ianaToWindows.SetItem("W-SU", "Russian Standard Time");
			ianaToWindows.SetItem("WET", "W. Europe Standard Time");
			ianaToWindows.SetItem("Zulu", "UTC");
			// The last block maps short ids such as EST, HST, PST and IST straight to Windows ids,
			// so they resolve through this map when the system itself does not know them.
			ianaToWindows.SetItem("EST", "Eastern Standard Time");
			ianaToWindows.SetItem("HST", "Hawaiian Standard Time");
			ianaToWindows.SetItem("MST", "Mountain Standard Time");
			ianaToWindows.SetItem("ACT", "Central Standard Time");
			ianaToWindows.SetItem("AET", "Eastern Standard Time");
			ianaToWindows.SetItem("AGT", "Argentina Standard Time");
			ianaToWindows.SetItem("ART", "E. Europe Standard Time");
			ianaToWindows.SetItem("AST", "Alaskan Standard Time");
			ianaToWindows.SetItem("BET", "E. South America Standard Time");
			ianaToWindows.SetItem("BST", "Bangladesh Standard Time");
			ianaToWindows.SetItem("CAT", "W. Central Africa Standard Time");
			ianaToWindows.SetItem("CNT", "Newfoundland Standard Time");
			ianaToWindows.SetItem("CST", "Central Standard Time");
			ianaToWindows.SetItem("CTT", "China Standard Time");
			ianaToWindows.SetItem("EAT", "E. Africa Standard Time");
			ianaToWindows.SetItem("ECT", "Central European Standard Time");
			ianaToWindows.SetItem("IET", "Eastern Standard Time");
			ianaToWindows.SetItem("IST", "India Standard Time");
			ianaToWindows.SetItem("JST", "Tokyo Standard Time");
			ianaToWindows.SetItem("MIT", "Samoa Standard Time");
			ianaToWindows.SetItem("NET", "Caucasus Standard Time");
			ianaToWindows.SetItem("NST", "New Zealand Standard Time");
			ianaToWindows.SetItem("PLT", "Pakistan Standard Time");
			ianaToWindows.SetItem("PNT", "Mountain Standard Time");
			ianaToWindows.SetItem("PRT", "Atlantic Standard Time");
			ianaToWindows.SetItem("PST", "Pacific Standard Time");
			ianaToWindows.SetItem("SST", "Central Pacific Standard Time");
			ianaToWindows.SetItem("VST", "SE Asia Standard Time");
			// Reverse direction: each Windows id is paired with one representative IANA name. The
			// keys are spelled like the values in ianaToWindows, including the differing case of
			// AUS and Aus.
			windowsToIana.SetItem("Afghanistan Standard Time", "Asia/Kabul");
			windowsToIana.SetItem("Alaskan Standard Time", "America/Anchorage");
			windowsToIana.SetItem("Aleutian Standard Time", "America/Adak");
			windowsToIana.SetItem("Altai Standard Time", "Asia/Barnaul");
			windowsToIana.SetItem("Arab Standard Time", "Asia/Riyadh");
			windowsToIana.SetItem("Arabian Standard Time", "Asia/Dubai");
			windowsToIana.SetItem("Arabic Standard Time", "Asia/Baghdad");
			windowsToIana.SetItem("Argentina Standard Time", "America/Buenos_Aires");
			windowsToIana.SetItem("Astrakhan Standard Time", "Europe/Astrakhan");
			windowsToIana.SetItem("Atlantic Standard Time", "America/Halifax");
			windowsToIana.SetItem("AUS Central Standard Time", "Australia/Darwin");
			windowsToIana.SetItem("Aus Central W. Standard Time", "Australia/Eucla");
			windowsToIana.SetItem("AUS Eastern Standard Time", "Australia/Sydney");
			windowsToIana.SetItem("Azerbaijan Standard Time", "Asia/Baku");
			windowsToIana.SetItem("Azores Standard Time", "Atlantic/Azores");
			windowsToIana.SetItem("Bahia Standard Time", "America/Bahia");
			windowsToIana.SetItem("Bangladesh Standard Time", "Asia/Dhaka");
			windowsToIana.SetItem("Belarus Standard Time", "Europe/Minsk");
			windowsToIana.SetItem("Bougainville Standard Time", "Pacific/Bougainville");
			windowsToIana.SetItem("Canada Central Standard Time", "America/Regina");
			windowsToIana.SetItem("Cape Verde Standard Time", "Atlantic/Cape_Verde");
			windowsToIana.SetItem("Caucasus Standard Time", "Asia/Yerevan");
			windowsToIana.SetItem("Cen. Australia Standard Time", "Australia/Adelaide");
			windowsToIana.SetItem("Central America Standard Time", "America/Guatemala");
			windowsToIana.SetItem("Central Asia Standard Time", "Asia/Almaty");
			windowsToIana.SetItem("Central Brazilian Standard Time", "America/Cuiaba");
			windowsToIana.SetItem("Central Europe Standard Time", "Europe/Budapest");
			windowsToIana.SetItem("Central European Standard Time", "Europe/Warsaw");
			windowsToIana.SetItem("Central Pacific Standard Time", "Pacific/Guadalcanal");
			windowsToIana.SetItem("Central Standard Time (Mexico)", "America/Mexico_City");
			windowsToIana.SetItem("Central Standard Time", "America/Chicago");
			windowsToIana.SetItem("Chatham Islands Standard Time", "Pacific/Chatham");
			windowsToIana.SetItem("China Standard Time", "Asia/Shanghai");
			windowsToIana.SetItem("Cuba Standard Time", "America/Havana");
			windowsToIana.SetItem("Dateline Standard Time", "Etc/GMT+12");
			windowsToIana.SetItem("E. Africa Standard Time", "Africa/Nairobi");
			windowsToIana.SetItem("E. Australia Standard Time", "Australia/Brisbane");
			windowsToIana.SetItem("E. Europe Standard Time", "Europe/Chisinau");
			windowsToIana.SetItem("E. South America Standard Time", "America/Sao_Paulo");
			windowsToIana.SetItem("Easter Island Standard Time", "Pacific/Easter");
			windowsToIana.SetItem("Eastern Standard Time (Mexico)", "America/Cancun");
			windowsToIana.SetItem("Eastern Standard Time", "America/New_York");
			windowsToIana.SetItem("Egypt Standard Time", "Africa/Cairo");
			windowsToIana.SetItem("Ekaterinburg Standard Time", "Asia/Yekaterinburg");
			windowsToIana.SetItem("Fiji Standard Time", "Pacific/Fiji");
			windowsToIana.SetItem("FLE Standard Time", "Europe/Kiev");
			windowsToIana.SetItem("Georgian Standard Time", "Asia/Tbilisi");
			windowsToIana.SetItem("GMT Standard Time", "Europe/London");
			windowsToIana.SetItem("Greenland Standard Time", "America/Godthab");
			windowsToIana.SetItem("Greenwich Standard Time", "Atlantic/Reykjavik");
			windowsToIana.SetItem("GTB Standard Time", "Europe/Bucharest");
			windowsToIana.SetItem("Haiti Standard Time", "America/Port-au-Prince");
			windowsToIana.SetItem("Hawaiian Standard Time", "Pacific/Honolulu");
			windowsToIana.SetItem("India Standard Time", "Asia/Calcutta");
			windowsToIana.SetItem("Iran Standard Time", "Asia/Tehran");
			windowsToIana.SetItem("Israel Standard Time", "Asia/Jerusalem");
			windowsToIana.SetItem("Jordan Standard Time", "Asia/Amman");
			windowsToIana.SetItem("Kaliningrad Standard Time", "Europe/Kaliningrad");
			windowsToIana.SetItem("Korea Standard Time", "Asia/Seoul");
			windowsToIana.SetItem("Libya Standard Time", "Africa/Tripoli");
			windowsToIana.SetItem("Line Islands Standard Time", "Pacific/Kiritimati");
			windowsToIana.SetItem("Lord Howe Standard Time", "Australia/Lord_Howe");
			windowsToIana.SetItem("Magadan Standard Time", "Asia/Magadan");
			windowsToIana.SetItem("Marquesas Standard Time", "Pacific/Marquesas");
			windowsToIana.SetItem("Mauritius Standard Time", "Indian/Mauritius");
			windowsToIana.SetItem("Middle East Standard Time", "Asia/Beirut");
			windowsToIana.SetItem("Montevideo Standard Time", "America/Montevideo");
			windowsToIana.SetItem("Morocco Standard Time", "Africa/Casablanca");
			windowsToIana.SetItem("Mountain Standard Time (Mexico)", "America/Chihuahua");
			windowsToIana.SetItem("Mountain Standard Time", "America/Denver");
			windowsToIana.SetItem("Myanmar Standard Time", "Asia/Rangoon");
			windowsToIana.SetItem("N. Central Asia Standard Time", "Asia/Novosibirsk");
			windowsToIana.SetItem("Namibia Standard Time", "Africa/Windhoek");
			windowsToIana.SetItem("Nepal Standard Time", "Asia/Katmandu");
			windowsToIana.SetItem("New Zealand Standard Time", "Pacific/Auckland");
			windowsToIana.SetItem("Newfoundland Standard Time", "America/St_Johns");
			windowsToIana.SetItem("Norfolk Standard Time", "Pacific/Norfolk");
			windowsToIana.SetItem("North Asia East Standard Time", "Asia/Irkutsk");
			windowsToIana.SetItem("North Asia Standard Time", "Asia/Krasnoyarsk");
			windowsToIana.SetItem("North Korea Standard Time", "Asia/Pyongyang");
			windowsToIana.SetItem("Omsk Standard Time", "Asia/Omsk");
			windowsToIana.SetItem("Pacific SA Standard Time", "America/Santiago");
			windowsToIana.SetItem("Pacific Standard Time (Mexico)", "America/Tijuana");
			windowsToIana.SetItem("Pacific Standard Time", "America/Los_Angeles");
			windowsToIana.SetItem("Pakistan Standard Time", "Asia/Karachi");
			windowsToIana.SetItem("Paraguay Standard Time", "America/Asuncion");
			windowsToIana.SetItem("Romance Standard Time", "Europe/Paris");
			windowsToIana.SetItem("Russia Time Zone 10", "Asia/Srednekolymsk");
			windowsToIana.SetItem("Russia Time Zone 11", "Asia/Kamchatka");
			windowsToIana.SetItem("Russia Time Zone 3", "Europe/Samara");
			windowsToIana.SetItem("Russian Standard Time", "Europe/Moscow");
			windowsToIana.SetItem("SA Eastern Standard Time", "America/Cayenne");
			windowsToIana.SetItem("SA Pacific Standard Time", "America/Bogota");
			windowsToIana.SetItem("SA Western Standard Time", "America/La_Paz");
			windowsToIana.SetItem("Saint Pierre Standard Time", "America/Miquelon");
			windowsToIana.SetItem("Sakhalin Standard Time", "Asia/Sakhalin");
			windowsToIana.SetItem("Samoa Standard Time", "Pacific/Apia");
			windowsToIana.SetItem("SE Asia Standard Time", "Asia/Bangkok");
			windowsToIana.SetItem("Singapore Standard Time", "Asia/Singapore");
			windowsToIana.SetItem("South Africa Standard Time", "Africa/Johannesburg");
			windowsToIana.SetItem("Sri Lanka Standard Time", "Asia/Colombo");
			windowsToIana.SetItem("Syria Standard Time", "Asia/Damascus");
			windowsToIana.SetItem("Taipei Standard Time", "Asia/Taipei");
			windowsToIana.SetItem("Tasmania Standard Time", "Australia/Hobart");
			windowsToIana.SetItem("Tocantins Standard Time", "America/Araguaina");
			windowsToIana.SetItem("Tokyo Standard Time", "Asia/Tokyo");
			windowsToIana.SetItem("Tomsk Standard Time", "Asia/Tomsk");
			windowsToIana.SetItem("Tonga Standard Time", "Pacific/Tongatapu");
			windowsToIana.SetItem("Transbaikal Standard Time", "Asia/Chita");
			windowsToIana.SetItem("Turkey Standard Time", "Europe/Istanbul");
			windowsToIana.SetItem("Turks And Caicos Standard Time", "America/Grand_Turk");
			windowsToIana.SetItem("Ulaanbaatar Standard Time", "Asia/Ulaanbaatar");
			windowsToIana.SetItem("US Eastern Standard Time", "America/Indianapolis");
			windowsToIana.SetItem("US Mountain Standard Time", "America/Phoenix");
			// The UTC-offset ids pair with Etc/GMT names of the opposite sign, following the
			// reversed Etc convention.
			windowsToIana.SetItem("UTC", "Etc/GMT");
			windowsToIana.SetItem("UTC+12", "Etc/GMT-12");
			windowsToIana.SetItem("UTC-02", "Etc/GMT+2");
			windowsToIana.SetItem("UTC-08", "Etc/GMT+8");
			windowsToIana.SetItem("UTC-09", "Etc/GMT+9");
			windowsToIana.SetItem("UTC-11", "Etc/GMT+11");
			windowsToIana.SetItem("Venezuela Standard Time", "America/Caracas");
			windowsToIana.SetItem("Vladivostok Standard Time", "Asia/Vladivostok");
			windowsToIana.SetItem("W. Australia Standard Time", "Australia/Perth");
			windowsToIana.SetItem("W. Central Africa Standard Time", "Africa/Lagos");
			windowsToIana.SetItem("W. Europe Standard Time", "Europe/Berlin");
			windowsToIana.SetItem("W. Mongolia Standard Time", "Asia/Hovd");
			windowsToIana.SetItem("West Asia Standard Time", "Asia/Tashkent");
			windowsToIana.SetItem("West Bank Standard Time", "Asia/Hebron");
			windowsToIana.SetItem("West Pacific Standard Time", "Pacific/Port_Moresby");
			windowsToIana.SetItem("Yakutsk Standard Time", "Asia/Yakutsk");
			// Alternative spellings of Windows ids, each pointing at the id used as a key in
			// windowsToIana. For example, "Turks and Caicos" with a lower-case "and" points at
			// "Turks And Caicos Standard Time".
			windowsAliases.SetItem("Turks and Caicos Standard Time", "Turks And Caicos Standard Time");
			windowsAliases.SetItem("Cabo Verde Standard Time", "Cape Verde Standard Time");
			windowsAliases.SetItem("Coordinated Universal Time", "UTC");
			windowsAliases.SetItem("West Bank Gaza Standard Time", "West Bank Standard Time");
			windowsAliases.SetItem("Jerusalem Standard Time", "Israel Standard Time");
			windowsAliases.SetItem("Russia TZ 1 Standard Time", "Kaliningrad Standard Time");
			windowsAliases.SetItem("Russia TZ 2 Standard Time", "Russian Standard Time");
			windowsAliases.SetItem("Russia TZ 3 Standard Time", "Russia Time Zone 3");
			windowsAliases.SetItem("Russia TZ 4 Standard Time", "Ekaterinburg Standard Time");
			windowsAliases.SetItem("Russia TZ 6 Standard Time", "North Asia Standard Time");
			windowsAliases.SetItem("Russia TZ 7 Standard Time", "North Asia East Standard Time");
			windowsAliases.SetItem("Russia TZ 8 Standard Time", "Yakutsk Standard Time");
			windowsAliases.SetItem("Russia TZ 9 Standard Time", "Vladivostok Standard Time");
			windowsAliases.SetItem("Russia TZ 10 Standard Time", "Russia Time Zone 10");
			windowsAliases.SetItem("Russia TZ 11 Standard Time", "Russia Time Zone 11");
			windowsAliases.SetItem("Novosibirsk Standard Time", "N. Central Asia Standard Time");
			windowsAliases.SetItem("Malay Peninsula Standard Time", "Singapore Standard Time");
		}
		finally
		{
			// The lock is released only if Enter succeeded. The early return inside the try also
			// passes through here.
			if (lockTaken)
			{
				System.Threading.Monitor.Exit(syncRoot);
			}
		}
	}

	/// <summary>
	/// Maps an IANA or legacy name to a Windows zone id, building the maps on first use. The lookup
	/// is by exact key.
	/// </summary>
	public static System.String ResolveTimeZoneId(System.String zoneId)
	{
		FlexibleDateTime.EnsureTimeZoneMaps();
		if (ianaToWindows.ContainsKey(zoneId))
		{
			return ianaToWindows.GetItem(zoneId);
		}
		// An unknown id ends here with a LocalizedError that names it.
		throw new SqlFunctions.LocalizedError("Unable to resolve the timezone \"" + zoneId + "\" to one recognized by the system.");
	}
}
}
