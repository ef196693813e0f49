/*
 * Parses trimmed strings into int, long and bool values, treats null as 0 or false, and turns any
 * parse failure into a DataConnectionException.
 */
using System; using System.Resources; using System.Reflection; using System.Globalization; using System.Collections.Generic;using System.Collections;
namespace RedshiftProvider
{
  internal class ValueParser { // integer helper
    /// <summary>
    /// An out-of-range value such as "2147483648" fails inside int.Parse and surfaces as the same
    /// DataConnectionException as malformed text.
    /// </summary>
    public static  int      ParseInt (string p)                               { if (p == null) return (0); try { return (int .Parse(p.Trim()));  } catch (System.Exception  ) { throw new DataConnectionException("mirorel:StrFormat", "Error parsing integer value [" + p + "]"); } }
    public static Int64      ParseLong (string p)                               { if (p == null) return (0); try { return (Int64.Parse(p.Trim()));  } catch (System.Exception  ) { throw new DataConnectionException("mirorel:StrFormat", "Error parsing long value [" + p + "]");    } }
    // boolean helper
    public static bool       ParseBool (string p)
    {  if (p == null) return (false);     p = p.Trim();
       // The words are compared case-insensitively but the digits exactly, so " Yes " gives true
       // and "2" falls through to the exception.
       if (      p.Equals("1") ||       p.ToLower().Equals("yes") ||        p.ToLower().Equals("true")) return (true );
       else if ( p.Equals("0") ||       p.ToLower().Equals("no")  ||        p.ToLower().Equals("false"))
                                     return (false);
       throw new DataConnectionException("mirorel:StrFormat", "Error parsing boolean value [" + p + "]");
    }
  }
}
