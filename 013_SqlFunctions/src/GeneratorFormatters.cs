/*
 * Implements template attribute formatters: each class turns an attribute value plus an optional
 * string argument array into output text through its Evaluate override, and GetHelpXml returns
 * help markup for it. Most classes derive from AttributeFormatterBase; UtcNowFormatter and
 * SnowflakeIdFormatter derive from SystemFormatterBase and ignore the value, and
 * PlaceholderFormatter only inherits from SplitTokenFormatter. ToFileTime, DayOfWeek, ToDate and
 * ToUtc follow one path: take an input format from the arguments, parse with
 * Utilities.ParseConfigValueFormat given FlexibleDateTime.Now(), format the result, and rewrap any
 * failure in a DetailedException named after the type. The only fields are two static digit
 * tables; Evaluate keeps everything else in locals.
 */
using System;
using System.Data.CData.Snowflake;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Xsl;


using SqlFunctions;


namespace SqlFunctions {
  /// <summary>
  /// Builds an SQL expression from the value by joining quoted literal runs with character-code
  /// expressions for tab, newline, carriage return, single quote and semicolon, so none of these
  /// five appear raw inside a literal.
  /// </summary>
  class SqlEscapeFormatter : AttributeFormatterBase, IAttributeFormatter {
    /// <summary>
    /// Returns fixed help markup naming the formatter, its dbtype input and its output; it reads no
    /// state.
    /// </summary>
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | sqlescape()]' desc='Converts the attribute value to an SQL-escaped, single-line string.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='dbtype' desc='The database type to encode. The allowed values are SQL or SQLite. Default is SQL.' default='SQL' values='SQL,SQLite' /><output desc='An SQL-escaped version of the attribute value.'/></mirorel:info>";
    }   // GetHelpXml()
    
/// <summary>
/// Uppercase hex digits indexed by nibble value, used only by EncodeChar for the SQLite x'hh' form;
/// index 10 gives 'A'.
/// </summary>
private static char[] HexDigits = new Char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'
      , 'A', 'B', 'C', 'D', 'E', 'F'};
    
/// <summary>
/// Walks the value once, switching between open literal runs and encoded characters. For "a'b" in
/// SQL mode the steps give 'a, then 'a' + CHAR(39), then 'a' + CHAR(39) + 'b, and the final quote
/// closes it to 'a' + CHAR(39) + 'b'.
/// </summary>
public override string Evaluate(string value, string[] args) {
      // Literal runs are wrapped in single quotes unless the second argument turns this off.
      var quoted = true;
      // 0 selects SQL output, with + and CHAR(n). 1 selects SQLite output, with || and x'hh'. It
      // is kept per call, so calls on a shared instance do not change each other's dialect.
      var dbType = 0;
      if (args != null)
        if (args.Length > 0) {
          // Only "sqlite" in any letter case switches the dialect; "SQL", an empty string or any
          // other text leaves dbType at 0.
          if ((args[0].ToLower().Equals("sqlite"))) {
            dbType = 1;   // sqlite
          }
        }

      if ((args != null)) {
        if ((args.Length) > (1)) {
          // Only "false" in any letter case turns quoting off; any other second argument leaves it
          // on.
          if ((args[1].ToLower().Equals("false"))) {
            quoted = false;
          }
        }
      }     // if (args != null)
      // An empty value yields an empty quoted literal, or nothing when unquoted; without this
      // check the loop would not run and quoted mode would also return an empty string.
      if ((value.Length) == (0)) {
        return (quoted) ? ("''") : ("");
      }

      // Operator written between consecutive pieces, literal runs and encoded characters alike.
      var concatOperator = "";
      switch (dbType) {
        
case (0): {
          concatOperator = "+";
          break;
        }
        
case (1): {
          concatOperator = "||";
          break;
        }
      }
      var result = "";
      // True while a literal run has been opened and not yet closed, so consecutive ordinary
      // characters share one run.
      var inLiteral = false;
      for (int i = 0; (i) < (value.Length); i++) {
        var ch = value[i];
        switch (ch) {
          
// These five characters are never copied into a literal; each becomes its own encoded expression.
case ('\t'):
          
case ('\n'):
          
case ('\r'):
          
case ('\''):
          
case (';'): {
            // Close the open run first; in unquoted mode only a space separates it from the
            // operator.
            if (inLiteral) {
              result += (quoted) ? ("' ") : (" ");
              inLiteral = false;
            }
            
            // The operator goes only between pieces, never before the first one, so a value
            // starting with a newline begins with CHAR(10).
            if ((result.Length) > (0)) {
              result = (result + concatOperator) + (" ");
            }
            
            // Each encoded expression is followed by a space, so "\r\n" gives CHAR(13) + CHAR(10)
            // followed by one space.
            result = (result + EncodeChar(ch, dbType)) + (" ");
            break;
          }
          
default: {
            // A new run opens at the start or right after an encoded character, joined by the
            // operator when something precedes it.
            if (!(inLiteral)) {
              if ((result.Length) > (0)) {
                result = (result + concatOperator) + (" ");
              }
              
              if (quoted) {
                result += ("'");
              }

              inLiteral = true;
            }   // if (!inLiteral)
            
            result = (result + (ch));
            break;
          }
        }     // switch (value[i])
      }     // for (int i = 0; ...
      
// Close the last run; when the value ends with an encoded character no run is open and nothing is
// added.
if ((inLiteral) && (quoted)) {
        result += ("'");
      }

      return result;
    }   // Evaluate(string value, string[] args)
    
/// <summary>
/// Turns one character into an expression of the given dialect. Any other dbType value yields an
/// empty string.
/// </summary>
private string EncodeChar(char ch, int dbType) {
      switch (dbType) {
        
case (0): {
          // The SQL form uses the decimal UTF-16 code, so a single quote becomes CHAR(39) and a
          // tab CHAR(9).
          return (("CHAR(") + ((int) (ch))) + (")");
        }
        
case (1): {
          // The high nibble then the low nibble index HexDigits; a newline, code 10, gives nibbles
          // 0 and 10 and so x'0A', and a single quote, code 39, gives x'27'.
          var code = ((byte) (ch));
          return ((((("x'") + (HexDigits[((code) >> (4)) & (15)]))) + (HexDigits[(code) & (15)]))) + ("'");
        }
        
default: {
          return "";
        }
      }
    }   // EncodeChar(char ch, int dbType)
  }
  
class UrlDecodeFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | urldecode()]' desc='Converts the attribute value to a URL decoded string.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><output desc='The result of URL decoding.'/></mirorel:info>";
    }   // GetHelpXml()
    /// <summary>
    /// Passes the value to Utilities.EncodeUrlComponent and returns its result unchanged.
    /// </summary>
    public override string Evaluate(string value, string[] args) {
      var result = Utilities.EncodeUrlComponent(value);
      return result;
    }   // Evaluate(string value, string[] args)
  }
  
/// <summary>
/// Declares no members; every behavior comes from SplitTokenFormatter.
/// </summary>
class PlaceholderFormatter : SplitTokenFormatter {  }
  
class ToBoolFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | tobool([outputformat])]' desc='Returns the boolean as a string specified by the parameter outputformat.'><input name='outputformat' desc='The output format specifier. <false value>,<true value> . e.g. yes,no<output desc='The boolean value of the attribute formatted as specified.'/></mirorel:info>";
    }   // GetHelpXml()
    /// <summary>
    /// The value is read by Utilities.ParseBoolStrict with false as its second argument, and the
    /// format is split on commas into the false text then the true text. With "no,yes" a true value
    /// gives "yes"; parts after the second are ignored and the chosen part is trimmed.
    /// </summary>
    public override string Evaluate(string value, string[] args) {
      string format = null;
      bool flag;
      string[] parts;
      string result;
      try {
        format = "false,true";
        // The "false,true" default applies when args is missing or empty.
        if ((args != null)) {
          if ((args.Length) > (0)) {
            format = args[0];
          }
          else {
            format = "false,true";
          }
        }

        flag = Utilities.ParseBoolStrict(value, false);
        parts = (format).Split(',');
        // A format with no comma has one part and is rejected; the catch below then rewraps this
        // error.
        if ((parts.Length) < (2)) {
          throw new DetailedException(Utilities.GetTypeName(this), "The outputformat argument of tobool must be a comma separated string of <false value>,<true value>");
        }

        result = (flag) ? (parts[1].Trim()) : (parts[0].Trim());
      }
      catch (Exception ex) {
        throw new DetailedException(Utilities.GetTypeName(this), Utilities.GetExceptionMessage(ex));
      }

      return result;
    }   // Evaluate(string value, string[] args)
  }
  
class TsvEscapeFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | tsvescape()]' desc='Converts the attribute value to a TSV-escaped, single-line string.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='A TSV-escaped version of the attribute value.'/></mirorel:info>";
    }   // GetHelpXml()
    public override string Evaluate(string value, string[] args) {
      // All escaping is done by Utilities.EscapeTsvField; the arguments are not used.
      var result = Utilities.EscapeTsvField(value);
      return result;
    }   // Evaluate(string value, string[] args)
  }
  
class StripHtmlFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Returns the string with any HTML markup removed.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='Returns the original string with any HTML markup removed.'/></mirorel:info>";
    }   // GetHelpXml()
    /// <summary>
    /// Repeatedly removes the span from the first '&lt;' through the first '&gt;' and searches
    /// again. For "a&lt;b&gt;c&lt;/b&gt;" the first pass gives "ac&lt;/b&gt;" and the second gives
    /// "ac".
    /// </summary>
    public override string Evaluate(string value, string[] args) {
      if ((value.Length) == (0)) {
        return value;
      }

      string stripped = value;
      int tagStart = (stripped).IndexOf('<');
      int tagEnd = (stripped).IndexOf('>');
      // Stops when either marker is missing or the first '>' comes before the first '<', so
      // "a>b<c" is returned unchanged.
      while (((tagStart) >= (0)) && ((tagEnd) > (0)) && ((tagEnd) > (tagStart))) {
        stripped = (StringSlicer.Slice(stripped, 0, tagStart)) + (StringSlicer.SliceFrom(stripped, tagEnd + 1));
        tagStart = (stripped).IndexOf('<');
        tagEnd = (stripped).IndexOf('>');
      }
      return stripped;
    }   // Evaluate(string value, string[] args)
  }
  
class ToFileNameFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | tofilename()]' desc='Converts the attribute value to a valid file name. Replaces invalid characters with an underscore (_).'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='A valid file name.'/></mirorel:info>";
    }   // GetHelpXml()
    /// <summary>
    /// Null returns null. A name made only of dots, or empty, becomes the same number of
    /// underscores, so ".." gives "__" and "" gives "". Any other name is cut to 255 characters,
    /// each of the nine listed characters becomes '_', and the whole result is lowercased.
    /// </summary>
    public override string Evaluate(string value, string[] args) {
      string name = value;
      char[] invalidChars = new char[]{'"', ':', '/', '*', '<', '>', '?', '\\', '|'};
      var underscores = "";
      int i;
      var result = "";
      int j;
      var output = "";
      if ((name) == (null)) {
        return null;
      }

      if (!(((name).Replace(".", "")).Equals(""))) {
        // Cutting happens before replacement, so the result never exceeds 255 characters.
        if ((name.Length) > (255)) {
          name = StringSlicer.Slice(name, 0, 255);
        }
        
result = "";
        j = 0;
        for (i = 0; (i) < (name.Length); i++) {
          // The inner loop leaves j equal to the table length only when no invalid character
          // matched.
          for (j = 0; (j) < (invalidChars.Length); j++) {
            if (((name[i]) == (invalidChars[j]))) {
              break;
            }
          }
          if ((j) != (invalidChars.Length)) {
            result += ("_");
          }
          else {
            result = (result + (name[i]));
          }
        }
        // Lowercasing covers the whole name, so "My:File" becomes "my_file".
        output = result.ToLower();
        return output;
      }
      
else {
        underscores = "";
        for (i = 0; (i) < (name.Length); i++) {
          underscores = (underscores + '_');
        }
        output = underscores;
      }       // if name != ""
      return output;
    }   // Evaluate(string value, string[] args)
  }
  
class SubstringFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='index' desc='The zero-based index at which the substring starts.' required='true' /><input name='length' desc='The optional length of characters from the start index. A substring to the end of the string is returned if length is not specified.'/><output desc='The substring.'/></mirorel:info>";
    }   // GetHelpXml()
    /// <summary>
    /// Argument 0 is the start index and argument 1 the optional length. For "abcdef" with 2,3 the
    /// end is Min(6, 2+3) = 5, giving "cde"; with 4,10 the end is capped at 6, giving "ef".
    /// </summary>
    public override string Evaluate(string value, string[] args) {
      if ((args.Length) < (1)) {
        throw new DetailedException(Utilities.GetTypeName(this), "You must set one parameter.");
      }

      if ((Utilities.IsNullOrEmpty(value))) {
        return "";
      }

      // Unparsable start text counts as 0, and a negative start is raised to 0 below.
      var start = Utilities.ParseIntOrDefault(args[0], 0);
      if ((start) < (0)) {
        start = 0;
      }
      
// An empty value, or a start at or past the end, yields "" instead of an out-of-range slice.
if ((start) >= (value.Length)) {
        return "";
      }

      var length = -1;
      if ((args.Length) > (1)) {
        // A missing, unparsable or negative length means the rest of the string; 0 returns "".
        length = Utilities.ParseIntOrDefault(args[1], -1);
      }

      if ((length) == (0)) {
        return "";
      }

      if ((length) < (0)) {
        return StringSlicer.SliceFrom(value, start);
      }

      // From here length holds an end index, capped at the value length so an overlong length
      // stops at the end.
      length = (System.Math.Min(value.Length, start + length));
      return StringSlicer.Slice(value, start, length);
    }   // Evaluate(string value, string[] args)
  }
  
class ToFileTimeFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | tofiletime([inputformat])]' desc='Converts a valid datetime to a valid file time value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The datetime string converted to a valid file-time string.'/></mirorel:info>";
    }   // GetHelpXml()
    /// <summary>
    /// Argument 0, if present, is the input format for Utilities.ParseConfigValueFormat; the parsed
    /// date is then written with the "file" format specifier. Any failure is rewrapped in a
    /// DetailedException carrying this type's name.
    /// </summary>
    public override string Evaluate(string value, string[] args) {
      string inputFormat = null;
      FlexibleDateTime date;
      string result;
      try {
        inputFormat = null;
        if ((args != null) && ((args.Length) > (0))) {
          inputFormat = args[0];
        }
        date = Utilities.ParseConfigValueFormat(value, FlexibleDateTime.Now(), inputFormat);
        result = date.Format("file");
      }
      catch (Exception ex) {
        throw new DetailedException(Utilities.GetTypeName(this), Utilities.GetExceptionMessage(ex));
      }
      return result;
    }   // Evaluate(string value, string[] args)
  }
  
class DayOfWeekFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([inputformat])]' desc='Returns the day of the week as an integer where Monday is 0 and Sunday is 6.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week as an integer.' /></mirorel:info>";
    }   // GetHelpXml()
    
public override string Evaluate(string value, string[] args) {
      string inputFormat = null;
      FlexibleDateTime date;
      int day;
      string result;
      try {
        inputFormat = null;
        if ((args != null) && ((args.Length) > (0))) {
          inputFormat = args[0];
        }
        date = Utilities.ParseConfigValueFormat(value, FlexibleDateTime.Now(), inputFormat);
        // Subtracting one and mapping any negative result to 6 shifts the numbering one place with
        // wraparound: a DayOfWeekNumber of 0 becomes 6 and 1 becomes 0.
        day = (date.DayOfWeekNumber()) - (1);
        if ((day) < (0)) {
          day = 6;
        }
        result = Utilities.IntToString(day);
      }
      catch (Exception ex) {
        throw new DetailedException(Utilities.GetTypeName(this), Utilities.GetExceptionMessage(ex));
      }
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class LettersOnlyFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Returns only the letters in a string.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='A string of letters.'/></mirorel:info>";
    }   // GetHelpXml()
    /// <summary>
    /// Keeps only the ASCII letters A-Z and a-z; digits, spaces and accented letters are dropped,
    /// so "Café 42" gives "Caf".
    /// </summary>
    public override string Evaluate(string value, string[] args) {
      var result = "";
      var chars = (value).ToCharArray();
      for (int i = 0; (i) < (chars.Length); i++) {
        var ch = chars[i];
        if (((((ch) >= ('a')) && ((ch) <= ('z'))) || (((ch) >= ('A')) && ((ch) <= ('Z'))))) {
          result = (result + (ch));
        }
      }
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class ToLowerFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | tolower()]' desc='Returns the string represented by the attribute value with all characters converted to lowercase.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='A lowercase version of the attribute value.'/></mirorel:info>";
    }   // GetHelpXml()
    public override string Evaluate(string value, string[] args) {
      // Case conversion is done by Utilities.ToLowerInvariantCulture; the arguments are not used.
      var result = Utilities.ToLowerInvariantCulture(value);
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class AlphanumericFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Returns only the alphanumeric characters in a string.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='An alphanumeric string.'/></mirorel:info>";
    }   // GetHelpXml()
    /// <summary>
    /// Same ASCII filter as LettersOnlyFormatter with 0-9 added, so "A-1 b_2" gives "A1b2".
    /// </summary>
    public override string Evaluate(string value, string[] args) {
      var result = "";
      var chars = (value).ToCharArray();
      for (int i = 0; (i) < (chars.Length); i++) {
        var ch = chars[i];
        if (((((ch) >= ('a')) && ((ch) <= ('z'))) || (((ch) >= ('A')) && ((ch) <= ('Z'))) || (((ch) >= ('0')) && ((ch) <= ('9'))))) {
          result = (result + (ch));
        }
      }
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class MonthNameFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Returns the name of the month for the numeric value specified by the attribute value.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><output desc='The name of the month.' /></mirorel:info>";
    }   // GetHelpXml()
    /// <summary>
    /// The value is a one-based month number. Unparsable text counts as 1 and so yields "January",
    /// while a number outside 1 to 12 returns the value unchanged, so "13" stays "13".
    /// </summary>
    public override string Evaluate(string value, string[] args) {
      var months = new string[]{"January", "February", "March", "April", "May"
        , "June", "July", "August", "September", "October", "November", "December"};
      var month = Utilities.ParseIntOrDefault(value, 1);
      month--;
      if (((month) < (0)) || ((month) >= (months.Length))) {
        return value;
      }

      return months[month];
    }   // Evaluate(string value, string[] args)
  }
  class UrlEncodeFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | urlencode()]' desc='Converts the attribute value to a URL encoded string.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><output desc='The result of URL encoding.'/></mirorel:info>";
    }   // GetHelpXml()
    public override string Evaluate(string value, string[] args) {
      // Encoding is done by Utilities.EncodeUrlQuotes; the arguments are not used.
      var result = Utilities.EncodeUrlQuotes(value);
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class ToDateFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | todate([outputformat][,inputformat])]' desc='Returns the date specified by the attribute value formatted as specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The current system date formatted as specified.'/></mirorel:info>";
    }   // GetHelpXml()
    
/// <summary>
/// Argument 0 is the output format and argument 1 the input format. With null args both stay null
/// and are passed on as null to the parser and to Format.
/// </summary>
public override string Evaluate(string value, string[] args) {
      string outputFormat = null;
      string inputFormat = null;
      FlexibleDateTime date;
      string result;
      try {
        outputFormat = null;
        inputFormat = null;
        if ((args != null)) {
          if ((args.Length) > (0)) {
            outputFormat = args[0];
          }
          
if ((args.Length) > (1)) {
            inputFormat = args[1];
          }

          // A missing or empty output format takes the input format, so a call with an empty first
          // argument and "yyyyMMdd" second prints in yyyyMMdd.
          if ((Utilities.IsNullOrEmpty(outputFormat))) {
            outputFormat = inputFormat;
          }
        }   // if (args != null)
        
date = Utilities.ParseConfigValueFormat(value, FlexibleDateTime.Now(),inputFormat);
        
result = date.Format(outputFormat);
      }
      catch (Exception ex) {
        throw new DetailedException(Utilities.GetTypeName(this), Utilities.GetExceptionMessage(ex));
      }

      return result;
    }   // Evaluate(string value, string[] args)
  }
  
class UtcNowFormatter : SystemFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this).ToLower() + "([outputformat])]' desc='Returns the current system UTC date and time.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern),  g(general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='Current date and time expressed as (UTCCoordinated Universal Time ).'/></mirorel:info>";
    }   // GetHelpXml()
    public override string Evaluate(string value, string[] args) {
      // The value is ignored; the current time is formatted with the first argument, or null, and
      // with true as FormatInvariant's second argument, the same call ToUtcFormatter makes.
      string result = FlexibleDateTime.Now().FormatInvariant((args != null) && ((args.Length) > (0)) ? args[0] : null, true);
      return result;
    }   // Evaluate(string value, string[] args)
  }
  
class TrimFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Trims leading and trailing white space from an attribute.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='The trimmed string.'/></mirorel:info>";
    }   // GetHelpXml()
    public override string Evaluate(string value, string[] args) {
      // string.Trim removes leading and trailing Unicode white space; the arguments are not used.
      string result = (value).Trim();
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class StartsWithFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | startswith(substring[, iftrue][, iffalse])]' desc='Returns true (or iftrue) if the attribute value starts with the specified parameter, false (or iffalse) otherwise.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='substring' desc='The string expected at the begining.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value starts with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not start with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></mirorel:info>";
    }   // GetHelpXml()
    /// <summary>
    /// Argument 0 is the prefix, and arguments 1 and 2 replace the default "true" and "false"
    /// results. For "abc" with "ab","yes" the result is "yes"; string.StartsWith(string) compares
    /// using the current culture.
    /// </summary>
    public override string Evaluate(string value, string[] args) {
      string ifTrue;
      string ifFalse;
      string result;
      if ((args.Length) < (1)) {
        throw new DetailedException(Utilities.GetTypeName(this), "You must set one parameter.");
      }

      ifTrue = (args != null) && ((args.Length) > (1)) ? args[1] : "true";
      ifFalse = (args != null) && ((args.Length) > (2)) ? args[2] : "false";
      result = ((value).StartsWith(args[0])) ? (ifTrue) : (ifFalse);
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class TrimEndFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Trims trailing white space from an attribute.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='The trimmed string.'/></mirorel:info>";
    }   // GetHelpXml()
    public override string Evaluate(string value, string[] args) {
      // Trailing white space is removed by Utilities.TrimEndWhitespace; the leading side is
      // untouched.
      string result = Utilities.TrimEndWhitespace(value);
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class TrimStartFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Trims leading white space from an attribute.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='The trimmed string.'/></mirorel:info>";
    }   // GetHelpXml()
    public override string Evaluate(string value, string[] args) {
      // Leading white space is removed by Utilities.TrimStartWhitespace; the trailing side is
      // untouched.
      string result = Utilities.TrimStartWhitespace(value);
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class ItalicFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Renders the text represented by the attribute value in italics.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><output desc='The text rendered in italic typeface.' /></mirorel:info>";
    }   // GetHelpXml()
    public override string Evaluate(string value, string[] args) {
      // The value is placed between the tags exactly as received.
      string result = "<i>" + value + "</i>";
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class TruncateFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | truncate(integer_count)]' desc='Truncates the attribute value to the number of characters specified by the parameter.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='count' desc='The number of characters in the resulting string.' required='true' /><output desc='The truncated string.'/></mirorel:info>";
    }   // GetHelpXml()
    /// <summary>
    /// The count comes from argument 0 and is 1 when unparsable. A negative count, or a value no
    /// longer than the count, leaves the value unchanged; "abcdef" with 3 gives "abc".
    /// </summary>
    public override string Evaluate(string value, string[] args) {
      int count;
      string result;
      if ((args.Length) < (1)) {
        throw new DetailedException(Utilities.GetTypeName(this), "You must set one parameter.");
      }

      count = Utilities.ParseIntOrDefault(args[0], 1);
      if (((count) >= (0)) && ((value.Length) > (count))) {
        value = StringSlicer.Slice(value, 0, count);
      }

      result = value;
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class BoldFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Renders the text represented by the attribute value in bold typeface.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><output desc='The text rendered in bold typeface.' /></mirorel:info>";
    }   // GetHelpXml()
    public override string Evaluate(string value, string[] args) {
      // The value is placed between the tags exactly as received.
      string result = "<b>" + value + "</b>";
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class RadixConvertFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      // Both inputs and the output carry empty descriptions in this help markup.
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([outputformat][, inputformat])]' desc='Convert and radix base number to any other radix base number(between 2 and 62).'><input name='inputformat' desc=''/><input name='outputformat' desc=''/><output desc=''/></mirorel:info>";
    }   // GetHelpXml()
    
/// <summary>
/// Digit values 0 to 61, in this order, for both parsing and output. Above radix 36 case matters,
/// so 'A' is 10 and 'a' is 36.
/// </summary>
private static string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
/// <summary>
/// Argument 0 is the target radix and argument 1 the source radix, 10 when absent or unparsable.
/// The value is parsed to a long and written back out, so "ff" with 2,16 becomes 255 and then
/// "11111111". Any failure is rewrapped with this type's name.
/// </summary>
public override string Evaluate(string value, string[] args) {
      if ((args.Length) < (1)) {
        throw new DetailedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
      }

      try {
        var toRadix = Utilities.ParseIntOrDefault(args[0], 0);
        var fromRadix = ((args.Length) > (1)) ? (Utilities.ParseIntOrDefault(args[1], 10)) : (10);
        var number = ParseRadix(value, fromRadix);
        var result = ToRadixString(number, toRadix);
        return result;
      }
      catch (Exception ex) {
        throw new DetailedException(Utilities.GetTypeName(this), Utilities.GetExceptionMessage(ex));
      }
    }   // Evaluate(string value, string[] args)
    
/// <summary>
/// Pushes digits least significant first by repeated remainder and division, then pops them so the
/// most significant comes first; 255 in radix 16 pushes F twice and yields "FF". Zero pushes
/// nothing, which is why an empty builder becomes "0".
/// </summary>
public static string ToRadixString(long number, int radix) {
      long remaining = number;
      ValueStack<string> digits = new ValueStack<string>();
      string result;
      while ((remaining) != (0)) {
        digits.Push(Digits[(int) (remaining % radix)].ToString()
          );
        remaining /= radix;
      }
      
TextBuilder builder = new TextBuilder(0);
      while ((digits.Count()) > (0)) {
        builder.Append(digits.Pop());
      }
      
result = ((builder.Length()) == (0)) ? ("0") : (builder.ToString());
      
return result;
    }   // ToRadixString(long number, int radix)
    
/// <summary>
/// Non-decimal text is read right to left, each digit multiplied by a weight that grows by the
/// radix at each position, so "1A" in radix 16 is 10*1 + 1*16 = 26. Radix 10 goes through
/// Utilities.ParseLongOrDefault instead, so bad decimal text gives 0 rather than an error.
/// </summary>
public static long ParseRadix(string text, int radix) {
      var chars = text.ToCharArray();
      int length = chars.Length;
      long total = 0L;
      long weight;
      int i, digit;
      long result;
      if ((radix) != (10)) {
        weight = 1;
        for (i = length - 1; (i) >= (0); i--) {
          // Up to radix 36 a lowercase letter is read as its uppercase digit, so "ff" in radix 16
          // is 255. A character that is not a digit of the radix, such as a sign, is an error.
          digit = (Digits).IndexOf(((radix) <= (36)) ? (Char.ToUpperInvariant(chars[i])) : (chars[i]));
          // A known digit at or above the radix, such as '9' in radix 8, is rejected the same way
          // as an unknown character.
          if (((digit) < (0)) || ((digit) >= (radix))) {
            throw new FormatException("Invalid digit '" + chars[i] + "' for radix " + radix + ".");
          }
          total += digit * weight;
          weight *= radix;
        }
        
result = total;
      }
      
else {
        result = Utilities.ParseLongOrDefault(text, 0);
      }
      
return result;
    }   // ParseRadix(string text, int radix)
  }
  class ToUtcFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | toutc([outputformat][, inputformat])]' desc='Returns the date specified by the attribute value converted to UTC and formatted as specified by the outputformat parameter if one was provided.'><ns prefix='Date'           name=http://www.formatters.example/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), and file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The date converted to UTC and formatted as specified.'/></mirorel:info>";
    }   // GetHelpXml()
    
/// <summary>
/// Arguments are read as in ToDateFormatter, including reuse of the input format when the output
/// format is empty; the parsed date is written with FormatInvariant and true as its second argument
/// instead of Format.
/// </summary>
public override string Evaluate(string value, string[] args) {
      string inputFormat = null;
      string outputFormat = null;
      FlexibleDateTime date;
      string result;
      try {
        inputFormat = null;
        outputFormat = null;
        if ((args != null)) {
          if ((args.Length) > (0)) {
            outputFormat = args[0];
          }
          
if ((args.Length) > (1)) {
            inputFormat = args[1];
          }

          if ((Utilities.IsNullOrEmpty(outputFormat))) {
            outputFormat = inputFormat;
          }
        }   // if (args != null)
        
date = Utilities.ParseConfigValueFormat(value, FlexibleDateTime.Now(), inputFormat);
        
result = date.FormatInvariant(outputFormat, true);
      }
      catch (Exception ex) {
        throw new DetailedException(Utilities.GetTypeName(this), Utilities.GetExceptionMessage(ex));
      }

      return result;
    }   // Evaluate(string value, string[] args)
  }
  class ToUpperFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | toupper()]' desc='Returns the string represented by the attribute value with all characters converted to uppercase.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><output desc='An uppercase version of the attribute value.'/></mirorel:info>";
    }   // GetHelpXml()
    public override string Evaluate(string value, string[] args) {
      // Case conversion is done by Utilities.ToUpperInvariantCulture; the arguments are not used.
      var result = Utilities.ToUpperInvariantCulture(value);
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class AnchorFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(url)]' desc='Creates a named anchor.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The named anchor.' /></mirorel:info>";
    }   // GetHelpXml()
    /// <summary>
    /// Argument 0 becomes the name attribute and the value the visible text, so "A&amp;B" with
    /// "top" gives &lt;a name="top"&gt;A&amp;amp;B&lt;/a&gt;. Arguments after the first are
    /// ignored.
    /// </summary>
    public override string Evaluate(string value, string[] args) {
      string result;
      if ((args.Length) < (1)) {
        throw new DetailedException(Utilities.GetTypeName(this), "You must set one parameter.");
      }

      // The name and the text are HTML-encoded.
      result = "<a name=\"" + System.Net.WebUtility.HtmlEncode(args[0]) + "\">" + System.Net.WebUtility.HtmlEncode(value) + "</a>";
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class LinkFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(url)]' desc='Creates a link to the resource specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The text represented by the attribute value displayed as a hyperlink.' /></mirorel:info>";
    }   // GetHelpXml()
    /// <summary>
    /// Only argument 0 is used, as the href; further arguments are ignored.
    /// </summary>
    public override string Evaluate(string value, string[] args) {
      string result;
      if ((args.Length) < (1)) {
        throw new DetailedException(Utilities.GetTypeName(this), "You must set one parameter.");
      }

      // The URL and the text are HTML-encoded.
      result = "<a href=\"" + System.Net.WebUtility.HtmlEncode(args[0]) + "\">" + System.Net.WebUtility.HtmlEncode(value) + "</a>";
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class SquareRootFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Returns the square root of the numeric attribute value.'><ns prefix=Math             name=http://www.formatters.example/formatters/math /><output desc='The square root of the attribute value.'/></mirorel:info>";
    }   // GetHelpXml()
    /// <summary>
    /// Unparsable text counts as 0.0, so the result is the square root of zero; a negative number
    /// makes Math.Sqrt return NaN, which is then passed to Utilities.DoubleToString.
    /// </summary>
    public override string Evaluate(string value, string[] args) {
      string result = Utilities.DoubleToString(System.Math.Sqrt(Utilities.ParseDoubleOrDefault(value, 0.0d)));
      return result;
    }   // Evaluate(string value, string[] args)
  }
  class MailToLinkFormatter : AttributeFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(email[, subject])]' desc='Creates a mail-to link to the email address specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='email' desc='The email address of the recipient.' required='true' /><input name='subject' desc='The optional default subject to use for the email.' /><output desc='The text represented by the attribute value displayed as a hyperlink.' /></mirorel:info>";
    }   // GetHelpXml()
    public override string Evaluate(string value, string[] args) {
      string result;
      if ((args.Length) < (1)) {
        throw new DetailedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
      }

      // The address and text are HTML-encoded and a second argument is appended URL-encoded as
      // the subject.
      if ((args.Length) > (1)) {
        // Uri.EscapeDataString percent-encodes the subject, so "Hi there" becomes Hi%20there and a
        // '&' cannot end the subject early.
        result = "<a href=\"mailto:" + System.Net.WebUtility.HtmlEncode(args[0]) + "?subject=" + Uri.EscapeDataString(args[1]) + "\">"
          + System.Net.WebUtility.HtmlEncode(value) + "</a>";
          }
      else {
        result = "<a href=\"mailto:" + System.Net.WebUtility.HtmlEncode(args[0]) + "\">" + System.Net.WebUtility.HtmlEncode(value) + "</a>";
      }

      return result;
    }   // Evaluate(string value, string[] args)
  }
  
class SnowflakeIdFormatter : SystemFormatterBase, IAttributeFormatter {
    public string GetHelpXml() {
      return "<mirorel:info title='[rss:attr | snowflake([dataCenterId][,workerId])]'" + " desc='Get next Snowflake unique Id.'><ns prefix=HTML             name=http://www.formatters.example/formatters/html /><input name='dataCenterId' desc='The Data Center Id.' def='0' /><input name='workerId' desc='The Worker Id.' def='0' /><output desc='The next Snowflake unique Id.'/></mirorel:info>";
    }   // GetHelpXml()
    /// <summary>
    /// The value is ignored. Data center and worker ids start at 0 and keep that value when their
    /// argument is missing or unparsable; both are passed to Utilities.NextSnowflakeId and the
    /// returned long is converted to text.
    /// </summary>
    public override string Evaluate(string value, string[] args) {
      var dataCenterId = 0;
      var workerId = 0;
      // Null args leave both ids at 0.
      if ((args) == (null)) {
      }
      else {
        if (args.Length > 0) {
          dataCenterId = Utilities.ParseIntOrDefault(args[0], dataCenterId);
        }
        
if (args.Length > 1) {
          workerId = Utilities.ParseIntOrDefault(args[1], workerId);
        }
      }       // if (args != null)
      
var result = Utilities.LongToString(Utilities.NextSnowflakeId(dataCenterId, workerId));
      return result;
    }     // Evaluate(string value, string[] args)
  }
}
