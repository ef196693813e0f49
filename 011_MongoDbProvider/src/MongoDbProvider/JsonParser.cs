/*
 * Parses JSON-like shell text into an ElementNode tree whose root is an object (type 3) or an
 * array (type 4); the text may include ObjectId(...), ISODate(...) and similar calls and /regex/
 * literals. ScanFrom drives a character-by-character state machine in HandleChar that collects raw
 * value text in a buffer. CreateNode turns each finished member or item into a typed node. A '{'
 * or '[' met outside quotes while reading a value is handed to a fresh parser over the same text.
 * The outer parser then moves its position to that child's closing bracket and keeps the child
 * root as the pending value.
 */
using System;
using System.Globalization;

namespace MongoDbProvider
{
  internal sealed class JsonParser
  {
    private string text;
    /// <summary>
    /// Passed unchanged to nested parsers and to CreateNode.
    /// </summary>
    private int mode;
    /// <summary>
    /// State codes: 101 before the root bracket, 201 before a key, 202 inside a key, 302 expecting
    /// a colon, 401 before a value, 402 inside a value, 501 before an array item, 502 inside an
    /// item, 102 finished.
    /// </summary>
    private int state = 0;
    /// <summary>
    /// Open quote character while inside a quoted key or value, '\0' otherwise.
    /// </summary>
    private char quote = '\0';
    /// <summary>
    /// Depth of round brackets outside quotes, so the comma in a call such as BinData(0, "...")
    /// does not split the value.
    /// </summary>
    private int parenDepth = 0;
    /// <summary>
    /// 0 for a normal value, 1 right after the opening '/', 2 inside a regex body until an
    /// unescaped '/'.
    /// </summary>
    private int regexState = 0;
    private bool escaped = false;
    private ElementNode root = null;
    private int position = 0;
    private TextBuffer buffer = new TextBuffer();
    private string key = null;
    /// <summary>
    /// Node returned by a nested parse, used instead of the buffer text when the member or item
    /// ends.
    /// </summary>
    private object nested = null;

    public JsonParser(int d)
    {
      mode = d;
    }

    public ElementNode GetRootNode()
    {
      return root;
    }

    public int GetPosition()
    {
      return position;
    }

    public void ParseText(string d)
    {
      ScanFrom(d, 0);
    }

    public void ScanFrom(string d, int e)
    {
      state = 101;
      text = d;
      int f = d.Length;

      // Stops once the root's closing bracket has been consumed, leaving position one past it;
      // ParseNested relies on this to resume the outer scan.
      for (position = e; position < f; position++)
      {
        if (state == 102) { break; }
        Consume(d[position]);
      }
    }

    protected internal void Consume(char d)
    {
      HandleChar(d);
    }

    private void HandleChar(char d)
    {
      switch (state)
      {
        case 101:
          // Any character other than whitespace, '{' or '[' before the root is skipped.
          if (IsWhitespace(d))
          {
            break;
          }
          if (d == '{')
          {
            state = 201;
            this.StartObject();
          }
          else if (d == '[')
          {
            state = 501;
            this.StartArray();
          }
          break;

        case 501:
          if (IsWhitespace(d))
          {
            break;
          }
          // The first non-blank character is reprocessed as part of the item.
          state = 502;
          this.TakeBuffer();
          goto case 502;

        case 502:
          bool[] isConstructor = new bool[1] { false };
          // A bracket can start a nested object or array only outside quotes.
          object value = (quote == '\0') ? ParseNested(d, isConstructor) : null;
          if (isConstructor[0])
          {
            // The child parser has already consumed the nested text up to its closing bracket, so
            // this character is not buffered.
            this.nested = value;
            break;
          }

          TrackQuoteAndParens(d);

          if (d == ',' && parenDepth == 0 && quote == '\0')
          {
            state = 501;
            this.AddArrayItem(this.nested == null ? this.TakeBuffer() : this.nested);
            this.nested = null;
          }
          else if (d == ']' && parenDepth == 0 && quote == '\0')
          {
            state = 102;
            string rest = this.TakeBuffer();
            // Keeps "[]" and a trailing comma from adding an empty item: for "[1,]" the buffer is
            // empty at ']', so only item "0" exists.
            if (this.nested != null || rest.Trim().Length > 0)
            {
              this.AddArrayItem(this.nested == null ? rest : this.nested);
            }
            this.nested = null;
          }
          else
          {
            AppendChar(d);
          }
          break;

        case 201:
          if (IsWhitespace(d))
          {
            break;
          }
          if (IsQuote(d))
          {
            state = 202;
            quote = d;
            // Discards leftover buffer text so the key starts empty; the opening quote itself is
            // not stored.
            this.TakeBuffer();
            break;
          }
          if (d == '}')
          {
            state = 102;
            break;
          }
          state = 202;
          quote = '\0';
          this.TakeBuffer();
          // Unquoted key: its first character goes straight into key collection.
          goto case 202;

        case 202:
          if (IsQuote(d) && d == quote)
          {
            // A quoted key ends at its matching quote and then still needs a colon after optional
            // whitespace.
            key = this.TakeBuffer();
            state = 302;
            quote = '\0';
            break;
          }
          else if (IsColon(d) && quote == '\0')
          {
            // An unquoted key ends at the colon, which falls through to 302 and moves directly to
            // 401.
            key = this.TakeBuffer();
            state = 302;
          }
          else
          {
            AppendChar(d);
            break;
          }
          goto case 302;

        case 302:
          if (IsWhitespace(d))
          {
            break;
          }
          if (IsColon(d))
          {
            state = 401;
          }
          else
          {
            // Throws BsonFormatException, for example for {"a" 1}, where '1' arrives while a colon
            // is expected.
            Fail("Expects a colon.");
          }
          break;

        case 401:
          if (IsWhitespace(d))
          {
            break;
          }
          if (d == '/')
          {
            // A value starting with '/' is read as a regex literal, so commas, braces and quotes
            // inside it do not end the value.
            regexState = 1;
          }
          state = 402;
          this.TakeBuffer();
          goto case 402;

        case 402:
          // Value
          if (regexState == 0)
          {
            isConstructor = new bool[1] { false };
            value = (quote == '\0') ? ParseNested(d, isConstructor) : null;
            if (isConstructor[0])
            {
              this.nested = value;
            }
            else
            {
              TrackQuoteAndParens(d);

              // A comma at depth 0 outside quotes ends the value: for {a: 1, b: "x"} the buffer
              // "1" becomes member a and the state returns to 201 for b.
              if (d == ',' && parenDepth == 0 && quote == '\0')
              {
                state = 201;
                this.AddMember(key, this.nested == null ? this.TakeBuffer() : this.nested);
                this.nested = null;
              }
              else if (d == '}' && parenDepth == 0 && quote == '\0')
              {
                // The last member is added when the closing brace arrives, even with an empty
                // buffer: for {a:} member a becomes an empty string (type 2), while {a:1,} adds
                // nothing extra because 201 ends on '}'.
                state = 102;
                this.AddMember(key, this.nested == null ? this.TakeBuffer() : this.nested);
                this.nested = null;
              }
              else
              {
                AppendChar(d);
              }
            }
            break;
          }
          // In regex mode every character, including both slashes, is buffered; a backslash
          // toggles escaped, so a '/' ends the body only when it is not escaped.
          AppendChar(d);
          if (regexState == 2)
          {
            if (!escaped && d == '/')
            {
              regexState = 0;
            }
            if (d == '\\')
            {
              escaped = !escaped;
            }
            else
            {
              escaped = false;
            }
          }
          // The opening '/' moves the mode from 1 to 2 only after being buffered, so it is not
          // taken for the closing slash.
          if (regexState == 1)
          {
            regexState = 2;
          }

          break;
      }
    }

    protected internal object ParseNested(char d, bool[] isConstructor)
    {
      if (d == '{' || d == '[')
      {
        this.TakeBuffer();
        JsonParser j = new JsonParser(mode);
        // The child starts at the bracket itself, so its own 101 state sees the '{' or '['.
        j.ScanFrom(text, this.position);
        // The child stops one past its closing bracket; stepping back one lets the outer loop's
        // increment land just after it. For "{a:{b:1},c:2}" the inner '}' is at index 7, the child
        // stops at 8, and position becomes 7.
        this.position = j.GetPosition() - 1;
        isConstructor[0] = true;

        ElementNode ret = j.GetRootNode();

        if (d == '{')
        {
          // The type follows the opening bracket, 3 for an object and 4 for an array; CreateNode
          // later gives the node its member name.
          ret.Type = 3;
        }
        else
        {
          ret.Type = 4;
        }

        return ret;
      }

      isConstructor[0] = false;
      return null;
    }

    private void Fail(string d)
    {
      throw new BsonFormatException("Invalid JSON markup. " + d);
    }

    private void StartObject()
    {
      root = new ElementNode();
      root.Type = 3;
    }

    private void StartArray()
    {
      root = new ElementNode();
      root.Type = 4;
    }

    private void AddArrayItem(object d)
    {
      // Array items are named by position: the first is "0", the next "1", and so on.
      string e = (root.GetChildCount() + "");
      ElementNode f = CreateNode(e, d, mode);
      f.Parent = root;
      root.AddChild(f);
    }

    private static ElementNode CreateNode(string d, object e, int f)
    {
      ElementNode g;

      // A nested node from ParseNested keeps its type and children and only receives the name.
      if (e is ElementNode)
      {
        g = (ElementNode)e;
        g.Name = d;
        return g;
      }

      g = new ElementNode();
      g.Name = d;

      // Text is trimmed here, but the numeric checks below use the untrimmed
      // value.
      string i = ((string)e).Trim();
      // A value wrapped in matching single or double quotes becomes a string (type 2) without its
      // quotes.
      if (JsonParser.ValueHelpers.IsQuoted(i))
      {
        g.Type = 2; ;
        g.Value = JsonParser.ValueHelpers.Unquote(i);
        return g;
      }

      string[] j = new string[2];
      // Text of the form name(args) selects a type by the name; the args arrive trimmed with one
      // layer of quotes removed, so ObjectId("abc") yields the value abc.
      if (JsonParser.ValueHelpers.TrySplitCall(i, j))
      {
        string h = j[0];
        string k = j[1];
        if (h.Equals(JsonParser.ObjectIdKeyword))
        {
//Objectid
          g.Type = 7;
          g.Value = k;
        }
        else if (h.Equals(JsonParser.IsoDateKeyword))
        {
//ISODate
          g.Type = 9;
          // Date and timestamp text is converted by BsonTimeConverter and stored as the string
          // form of the result.
          g.Value = BsonTimeConverter.ParseIsoDate(k) + "";
        }
        else if (h.Equals(JsonParser.TimestampKeyword))
        {
//Timestamp
          g.Type = 17;
          g.Value = BsonTimeConverter.ParseTimestamp(k) + "";
        }
        else if (h.Equals(JsonParser.NumberIntKeyword))
        {
//NumberInt
          g.Type = 16;
          g.Value = k;
        }
        else if (h.Equals(JsonParser.NumberLongKeyword))
        {
//NumberLong
          g.Type = 18;
          g.Value = k;
        }
        else if (h.Equals(JsonParser.BinDataKeyword))
        {
          g.Type = 5;
          // The arguments are split on the comma; the first part must parse as an int or int.Parse
          // throws, and the second part, trimmed and unquoted, becomes the value.
          string[] subitems = NameEquality.Split(k, ",");
          int header = int.Parse(subitems[0]);
          string data = subitems[1].Trim();
          g.Value = JsonParser.ValueHelpers.Unquote(data);

        }
        else
        {
          // Any other name before the brackets is rejected with BsonFormatException.
          throw new BsonFormatException("The function is not defined.'" + h + "'");
        }
        return g;
      }

      // null, true and false are recognised only as exact lowercase words after trimming.
      if (i.Equals(JsonParser.NullKeyword))
      {
        g.Type = 10;
        g.Value = JsonParser.NullKeyword;
        return g;
      }
      else if (i.Equals(JsonParser.TrueKeyword) || i.Equals(JsonParser.FalseKeyword))
      {

        g.Type = 8;
        g.Value = i;
        return g;
      }

      // Number types are tried from narrowest to widest: "42" gives type 16, "3000000000"
      // overflows int and gives type 18, and "1.5" fails both and gives type 1 under the invariant
      // culture. The value stays text in every case.
      bool theParse = false;

      try
      {
        int.Parse((string)e);
        g.Value = ((string)e);
        g.Type = 16;
        theParse = true;

      }
      catch (Exception x)
      {
      }

      try
      {

        if (!theParse)
        {
          long.Parse((string)e);
          g.Value = ((string)e);
          g.Type = 18;
          theParse = true;

        }


      }
      catch (Exception x)
      {
      }

      try
      {
        if (!theParse)
        {
          double.Parse((string)e, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
          g.Type = 1;
          g.Value = ((string)e);
          theParse = true;
        }
      }
      catch (Exception x)
      {
      }

      if (!theParse)
      {
        // Remaining text enclosed in slashes is a regex (type 11) stored without them, so "/ab+c/"
        // gives ab+c; anything else is kept as a plain string.
        if (i.Length >= 2 && i.StartsWith("/") && i.EndsWith("/"))
        {
          g.Type = 11;
          g.Value = i.Substring(1, i.Length - 2);
        }
        else
        {

          g.Type = 2;
          g.Value = ((string)e);

        }
      }

      return g;
    }

    private void AddMember(string d, object e)
    {
      // Members whose key is empty after trimming are dropped together with their value.
      d = (d == null) ? "" : d.Trim();
      if (d.Length > 0)
      {
        ElementNode f = CreateNode(d, e, mode);
        f.Parent = root;
        root.AddChild(f);
      }
    }

    private void AppendChar(char d)
    {
      buffer.Append(d);
    }

    /// <summary>
    /// Returns the collected text and empties the buffer; several states call it only to discard
    /// text.
    /// </summary>
    private string TakeBuffer()
    {
      string d = null;
      if (buffer != null)
      {
        d = buffer.ToString();
      }
      buffer.SetLength(0);
      return d;
    }

    private static bool IsColon(char d)
    {
      bool ret = (d == ':');
      return ret;
    }

    private static bool IsWhitespace(char d)
    {
      bool ret = (d == ' ') || (d == '\t') || (d == '\n') || (d == '\r') || (d == '\f');
      return ret;
    }

    private static bool IsSingleQuote(char d)
    {
      bool ret = (d == '\'');
      return ret;
    }

    private static bool IsDoubleQuote(char d)
    {
      return d == '"';
    }

    /// <summary>
    /// Follows quotes (a backslash escapes the next character inside them) and, outside quotes,
    /// the depth of round brackets.
    /// </summary>
    private void TrackQuoteAndParens(char d)
    {
      if (IsQuote(d) && !escaped)
      {
        if (quote == '\0')
        {
          quote = d;
        }
        else if (quote == d)
        {
          quote = '\0';
        }
      }
      else if (d == '(' && quote == '\0')
      {
        parenDepth++;
      }
      else if (d == ')' && quote == '\0')
      {
        parenDepth--;
      }
      // A backslash inside quotes marks the next character as escaped and a second backslash
      // cancels that, so an escaped quote does not close the string.
      escaped = quote != '\0' && d == '\\' && !escaped;
    }

    private static bool IsQuote(char d)
    {
      return IsSingleQuote(d) || IsDoubleQuote(d);
    }

    public static string ObjectIdKeyword = "ObjectId";
    public static string IsoDateKeyword = "ISODate";
    public static string TimestampKeyword = "Timestamp";
    public static string NumberLongKeyword = "NumberLong";
    public static string NumberIntKeyword = "NumberInt";
    public static string BinDataKeyword = "BinData";
    public static string NullKeyword = "null";
    public static string UndefinedKeyword = "UNDEFINED";
    public static string TrueKeyword = "true";
    public static string FalseKeyword = "false";

    internal static class ValueHelpers
    {
      public static bool IsQuoted(string d)
      {

        bool ret = false;
        if ((d != null && d.Length >= 2))
        {
          char char0 = d[0];
          char last = d[d.Length - 1];
          // Needs at least two characters with the same quote at both ends, so a lone quote
          // character does not count as quoted.
          return (char0 == '\'' || char0 == '"') && char0 == last;

        }
        return ret;
      }

      public static string Unquote(string d)
      {
        string ret;
        if (IsQuoted(d))
        {
          ret = NameEquality.Substring(d, 1, d.Length - 1);
        }
        else
        {
          ret = d;
        }
        return ret;
      }

      public static bool TrySplitCall(string d, string[] e)
      {
        if (d != null)
        {
          int fist = d.IndexOf("(");
          int last = d.LastIndexOf(")");
          // The name before '(' must be at least two characters long, and a ')' must come after
          // the '('; otherwise the text is not treated as a call.
          if (1 < fist && fist < last)
          {
            e[0] = NameEquality.Substring(d, 0, fist).Trim(); ;
            string params0 = NameEquality.Substring(d, fist + 1, last).Trim();
            char first1 = params0[0];
            char last1 = params0[params0.Length - 1];

            if (first1 == last1 && (first1 == '\'' || last1 == '"'))
            {
              params0 = NameEquality.Substring(params0, 1, params0.Length - 1);
            }
            e[1] = params0;

            return true;
          }
        }

        return false;
      }

    }

  }
}
