/*
 * Parses configuration strings into int, long and bool. Null becomes 0 or false, and unparsable
 * text becomes a LogException that quotes the input.
 */
using System;

namespace SqlFunctions {
    internal class ValueParser {
	public static int ParseInt(string value) {
	    if (value == null)
		return 0;
	    try {
		return int.Parse(value.Trim());
	    } catch (Exception) {
		throw new LogException("mirorel:StrFormat", "Error parsing integer value [" + value + "]");
	    }
	}
	public static long ParseLong(string value) {
		if (value == null)
			return 0;
		try {
			return long.Parse(value.Trim());
		} catch (Exception) {
			throw new LogException("mirorel:StrFormat", "Error parsing long value [" + value + "]");
		}
	}
	/// <summary>
	/// After trimming, 1, yes and true give true, and 0, no and false give false, with the words in
	/// any case; anything else, such as 2, throws.
	/// </summary>
	public static bool ParseBool(string value) {
	    if (value == null)
		return false;
	    value = value.Trim();
	    if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"))
		return true;
	    if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false"))
		return false;
	    throw new LogException("mirorel:StrFormat", "Error parsing boolean value [" + value + "]");
	}
    }
}
