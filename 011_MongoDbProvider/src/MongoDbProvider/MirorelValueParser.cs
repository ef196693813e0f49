/*
 * Converts setting strings into int, long and bool values under one rule set. A null input gives
 * the type's default (0 or false), and surrounding whitespace is ignored. Any other text that
 * cannot be read raises a ResolverException tagged "mirorel:StrFormat", with the offending text in
 * square brackets in the message.
 */
using System;
using MongoDbProvider;
namespace MongoDbProvider {
    internal class MirorelValueParser {
        public static int ParseInt(string value) {
            int result;
            if (value == null) {
                result = 0;
                return result;
            }
            // Every exception from int.Parse is swallowed here, including overflow for input such
            // as "3000000000". The caller therefore sees only the ResolverException thrown below,
            // never a FormatException or OverflowException.
            try {
                result = int.Parse(value.Trim());
                return result;
            }
            catch (Exception) {
            }
            throw new ResolverException("mirorel:StrFormat", "Error parsing integer value [" + value + "]");
        }
        public static long ParseLong(string value) {
            long result;
            if (value == null) {
                result = 0L;
                return result;
            }
            // Same pattern as ParseInt, but with the long range, so "3000000000" parses and
            // "9999999999999999999" reaches the ResolverException.
            try {
                result = long.Parse(value.Trim());
                return result;
            }
            catch (Exception) {
            }
            throw new ResolverException("mirorel:StrFormat", "Error parsing long value [" + value + "]");
        }
        public static bool ParseBool(string value) {
            bool result;
            if (value == null) {
                result = false;
                return result;
            }
            value = value.Trim();
            // Words match without regard to case and the digits match exactly, so " YES ", "True"
            // and "1" give true, while "2", "on" or an empty string fall through to the exception.
            if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true")) {
                result = true;
                return result;
            }
            if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false")) {
                result = false;
                return result;
            }
            throw new ResolverException("mirorel:StrFormat", "Error parsing boolean value [" + value + "]");
        }
    }
}
