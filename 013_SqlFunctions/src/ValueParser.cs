/*
 * Three static converters, each trimming surrounding whitespace before parsing and wrapping any
 * failure, overflow included, in the same error code with the input text in the message.
 */
namespace SqlFunctions {
    using System;

    /// <summary>
    /// Parses text settings. A null value gives the type's default, and malformed text raises
    /// DetailedException with the mirorel:StrFormat code.
    /// </summary>
    internal class ValueParser
    {
        public static int ParseInt(string value)
        {
            if (value == null)
            {
                return 0;
            }
            try
            {
                // Overflow is caught too. For example, "3000000000" exceeds int range, so the
                // OverflowException becomes a DetailedException.
                return int.Parse(value.Trim());
            }
            catch (Exception)
            {
                throw new DetailedException("mirorel:StrFormat", "Error parsing integer value [" + value + "]");
            }
        }

        public static long ParseLong(string value)
        {
            if (value == null)
            {
                return 0L;
            }
            try
            {
                return long.Parse(value.Trim());
            }
            catch (Exception)
            {
                throw new DetailedException("mirorel:StrFormat", "Error parsing long value [" + value + "]");
            }
        }

        public static bool ParseBool(string value)
        {
            if (value == null)
            {
                return false;
            }
            value = value.Trim();
            // Accepts 1, yes or true, with the words matched in any case. For example, " Yes " is
            // trimmed to "Yes" and returns true, while "2" or "on" reaches the throw below.
            if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"))
            {
                return true;
            }
            if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false"))
            {
                return false;
            }
            throw new DetailedException("mirorel:StrFormat", "Error parsing boolean value [" + value + "]");
        }
    }
}
