/*
 * Implements SQL scalar functions: INDEXOF, ISDATE, and a JSON family of JSON_EXTRACT, JSON_AVG,
 * JSON_COUNT, JSON_MAX and JSON_MIN. Each class derives from ScalarFunctionBase and overrides
 * Evaluate, which first checks the argument count through ValidateArgumentCount. The JSON
 * functions other than JSON_AVG check whether the first argument is an already-parsed
 * LineTextSession. If it is, they normalize the path into a "$" or "/json" form, walk the session
 * with SetKey, Contains, GetCount and GetRaw, and log errors while returning null. Otherwise
 * JSON_EXTRACT re-parses the JSON text into a JsonNode tree through listener callbacks and walks a
 * translated path cached in a static dictionary, while the aggregates work on the values returned
 * by JsonSum.ExpandPaths.
 */
using System;
using System.Text;
using System.Data.CData.Sql;

namespace SqlFunctions
{
  class IndexOfFunction : ScalarFunctionBase {
    public IndexOfFunction()
      : base("INDEXOF", 11, 2, 3) {
    }

    /// <summary>
    /// Returns null when either the source or the search argument is a SQL null. Otherwise the
    /// string forms of args[0] and of one or two further arguments go to the shared helper r, and
    /// its string result is converted to an int with -1 as the conversion default.
    /// </summary>
    public override object Evaluate(FunctionEvaluationContext context, object[] args) {
      ValidateArgumentCount(args);

      object result;
      // Only args[0] and args[1] are checked here, so a null third argument is still converted by
      // GetValueAsString and passed on.
      if ((IsNullValue(args[0]) || IsNullValue(args[1]))) {
        result = null;
      } else {
        string res;
        if (args.Length == 2) {
          res = r.ws(Converter.GetValueAsString(args[0], null), new string[] { Converter.GetValueAsString(args[1], null) });
        }
        else {
          res = r.ws(Converter.GetValueAsString(args[0], null), new string[] { Converter.GetValueAsString(args[1], null), Converter.GetValueAsString(args[2], null) });
        }
        result = Converter.GetValueAsInt(res, -1);
      }
      return result;
    }
    /// <summary>
    /// Static, so one StringIndexer is shared by every IndexOfFunction instance.
    /// </summary>
    private static StringIndexer r = new StringIndexer();
  }
  class IsDateFunction : ScalarFunctionBase {
    public IsDateFunction() : base("ISDATE", 11, 1, 2) { }
    /// <summary>
    /// Returns 1 when the value parses as a date and 0 otherwise. Any exception from the parse is
    /// swallowed and treated as "not a date".
    /// </summary>
    public override object Evaluate(FunctionEvaluationContext context, object[] args) {
      ValidateArgumentCount(args);

      if (IsNullValue(args[0]))
        return 0;

      string valueString = Converter.GetValueAsString(args[0], null), dateFormatString = "";
      // An empty or null format falls through to FlexibleDateTime.Parse below, so passing an empty
      // second argument behaves like omitting it.
      if (args.Length > 1)
        dateFormatString = Converter.GetValueAsString(args[1], null);
        
      // An empty or null string form is rejected before any parse is attempted.
      if (valueString == null || valueString.Length <= 0)
        return "0";
        
      int result = 0;
      try {
        if (dateFormatString != null && dateFormatString.Length > 0)
          FlexibleDateTime.ParseExact(valueString, dateFormatString);
        else
          FlexibleDateTime.Parse(valueString);

        // Reached only when the parse above did not throw; the parsed value itself is discarded.
        result = 1;
      } 
      catch (Exception) {}
      return result;
    }
  }
  /// <summary>
  /// Implements IListener and IEventHandler so a LineTextSession can call AddToken, AddValue and
  /// SetCurrentValue back while it parses the JSON text. Those callbacks build the tree in
  /// _currRoot and workingNode. That per-call parse state lives in instance fields, which Evaluate
  /// resets before each parse.
  /// </summary>
  class JsonExtractFunction : ScalarFunctionBase, IListener, IEventHandler {
    /// <summary>
    /// Compared with LineTextSession.GetLength() in Extract to choose how the value at a path is
    /// rendered.
    /// </summary>
    private const int ObjectMode = 0;
    private const int ArrayMode = 1;
    private const int StringMode = 2;
    private const int NumberMode = 3;
    private const int BooleanMode = 4;
    private const int NullMode = 5;

    private LineTextSession json;
    private string path;
    /// <summary>
    /// Root of the tree built by AddToken while SetKey parses. It stays null if no token callback
    /// arrives, and Evaluate then returns null.
    /// </summary>
    private JsonNode _currRoot;
    /// <summary>
    /// validVal and pType hold the value and kind last recorded by SetCurrentValue; AddValue
    /// consumes them when it closes an element.
    /// </summary>
    private string validVal = null;
    private int pType = JsonNodeBase<JsonNode>.DefaultValueKind;
    /// <summary>
    /// Node that new children attach to. It moves down on name and "{" tokens and back up when
    /// AddValue closes an element.
    /// </summary>
    private JsonNode workingNode = null;

    public JsonExtractFunction() : base("JSON_EXTRACT", 16, 2, 2) {}

    public override object Evaluate(FunctionEvaluationContext context, object[] args) {
      ValidateArgumentCount(args);
      // Cleared so that a session left from an earlier call on this instance cannot send this call
      // down the session route.
      json = null;

      string[] argStrings = new string[args.Length];
      for (int i = 0; i < args.Length; i++) {
        var obj = args[i];
        // Only the first argument may be a session. When it is, argStrings[0] stays null, so
        // defVal is null on that route.
        if (i == 0 && obj is LineTextSession) 
          json = ((LineTextSession)obj);
        else
          argStrings[i] = Converter.GetValueAsString(obj, null);
      }
      
      if (argStrings.Length < 2) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("You must set at least two parameters.", new object[0]), new object[0]);
      }
      string defVal = argStrings[0];
      path = argStrings[1];
      
      if (json != null) {
        var jsonPath = path;
        // Example: "store.book" contains '.' and becomes "$.store.book"; "store/book" becomes
        // "/Json/store/book". A path with neither character, such as "name", is passed on
        // unchanged.
        if (!jsonPath.StartsWith("$") && !jsonPath.StartsWith("/json")) {
          StringBuilder sb = null;
          if (jsonPath.IndexOf('.') >= 0) {
            sb = new StringBuilder("$");
            if (jsonPath[0] != '.') sb.Append('.');
            sb.Append(jsonPath);
            jsonPath = sb.ToString();
          } else if (jsonPath.IndexOf('/') >= 0) {
            sb = new StringBuilder("/Json");
            if (jsonPath[0] != '/') sb.Append('/');
            sb.Append(jsonPath);
            jsonPath = sb.ToString();
          }
        }
        // Extraction errors are logged through the connection's logger when there is one and
        // reported as null instead of propagating. The finally block drops the session reference
        // once the call ends.
        try {
          return Extract(json, jsonPath);
        } catch(Exception ex) {
          IDataConnection conn = context.GetConnection();
          if(conn != null) {
            ILogger logger = conn.GetLogger();
            if (logger != null)
                logger.Log(3, "[2|Q-Id]\t[FUNC|Errmsg] ", "{0}: {1}", "JSON_EXTRACT", ExceptionFormatter.T(ex));
          }
          return null;
        } finally {
          json = null;
        }
      } else if (defVal == null) {
        return defVal;
      } else if (!_pathDict.ContainsKey(this.path)) {
        lock ("") {
          if (!_pathDict.Contains(this.path)) {
            string jsonPath = this.path;

            //Do the necessary transformations so we can start processing.
            if (jsonPath.StartsWith("$")) {
              jsonPath = this.path.Substring(1);
            } else if (jsonPath.StartsWith("x.")) {
              jsonPath = this.path.Substring(1);
            } else if (jsonPath.StartsWith("/json")) {
              jsonPath = this.path.Substring(5);
            }
                                  
            if (jsonPath.StartsWith("/")) {
              jsonPath = jsonPath.Substring(1);
            }
            // Rewrites dotted and bracket syntax into slash-separated segments. Trace for
            // "$['a'].b": the "$" is stripped; '[' opens a bracket and the quotes are skipped; ']'
            // sees curr is '\'' and appends "a" as its own segment; '.' appends '/'; 'b' is
            // appended, giving "/a/b".
            StringBuilder sb = new StringBuilder("/");
            // While true, characters go into temp instead of sb until the matching ']'.
            bool encounteredFirstArrayChar = false;
            StringBuilder temp = new StringBuilder();
            // Holds the previous character so that ']' can tell a quoted key, which ends in '\'',
            // from an index expression.
            char curr = '/';
            for (int i = 0; i < jsonPath.Length; i++) {
              var c = jsonPath[i];
              if (c == '.') {
                if (encounteredFirstArrayChar) {
                  //continue accumulating inside array.
                  temp.Append(c);
                } else {
                  //ignore '.' if start of array path '$.[0]'
                  if (sb[sb.Length - 1] != '/') sb.Append('/');
                }
              } else if (c == '[') {
                //continue parsing array next iteration;
                encounteredFirstArrayChar = true;
                temp.Clear();
              } else if (encounteredFirstArrayChar && (c == '\'')) { // This case only present to ignore '
                //ignore
              } else if (c == ']') {
                //start parsing array index and close out '/*'.  
                encounteredFirstArrayChar = false;
                // Trace for "a[last()]": 'a' gives "/a"; temp collects "last()"; at ']' curr is
                // ')', so "[last()]" is kept on the segment, giving "/a[last()]". A bracket body
                // that fails every test is appended bare.
                String ret = temp.ToString(); 
                if (curr == '\'') {
                  if (sb[sb.Length - 1] != '/') sb.Append('/');
                  sb.Append(ret);
                } else if (StringUtil.qM(ret) || ret.StartsWith("last()") || ret.StartsWith("@") || ret.Equals("*")) {
                  sb.Append('[').Append(temp).Append(']');
                } else {
                  sb.Append(ret);
                }
              } else {
                if (encounteredFirstArrayChar) {
                  temp.Append(c);
                } else {
                  sb.Append(c);
                }
              }
              curr = c;
            }
            if (sb.ToString().Equals("/")) {
              sb.Clear();
              sb.Append("/*");
            }
            _pathDict.Put(this.path, sb.ToString());
          }
        }
      }

      // Re-parses the JSON text on every call. Bracket events are switched on because AddToken
      // relies on receiving "[" and "{" to mark array and object nodes.
      object result = null;
      // Both are cleared first so that the tree reflects only this call's callbacks; the first
      // AddToken call sees workingNode as null and creates the root.
      _currRoot = null;
      workingNode = null;
      json = new LineTextSession((IListener)this);
      json.SetFlag(false);
      json.Translate("CacheContent=False");
      json.Translate("FireEventsOnBrackets=True");
      json.SetKey(defVal);
      if (_currRoot == null) {
        result = null;
      } else {
        // The cached path is lowercased because AddToken stores element names lowercased, so
        // matching is case-insensitive.
        String[] pathList = StringUtil.oV(_pathDict.GetItem(this.path).ToLower(), true, "/");
        String extractEcho = null;
        try {
          extractEcho = PathHelper(_currRoot, pathList, 0);
        } catch (LogException) {
          return null;
        } finally {
          json = null;
        }
        result = (extractEcho == null) ? null : extractEcho;
      }
      return result;
    }
    /// <summary>
    /// Matches pathList[index] against the children of current by element name or "*". An optional
    /// bracket suffix then picks a child through IndexHelper, and the last segment is rendered by
    /// ReturnStringHelper. When current is an array holding objects, each object is searched at the
    /// same index and the results are joined with commas.
    /// </summary>
    private string PathHelper(JsonNode current, string[] pathList, int index) {
      if (pathList == null || pathList.Length == 0 || (index > pathList.Length)) { return null; }
      String sb = null;
      String currentPath = pathList[index];
      String arrIndex = "";
      if (currentPath.IndexOf('[') >= 0) {
        try {
          // Any exception while splitting off the bracket part is rethrown as LogException with
          // the invalid-index message.
          arrIndex = StringUtil2.U(currentPath, currentPath.IndexOf('[') + 1, currentPath.IndexOf(']')).ToLower().Trim();
          if (arrIndex.StartsWith("last()")) {
            // Spaces are removed, and anything after "last()" must start with '-'. So "last() - 1"
            // is accepted as "last()-1", while "last()+1" is rejected.
            arrIndex = arrIndex.Replace(" ", "");
            if (arrIndex.Length > 6 && arrIndex[6] != '-') { throw new LogException("JSON_EXTRACT", "Invalid index value specified."); }
          }
          currentPath = StringUtil2.U(currentPath,0, currentPath.IndexOf('['));
        } catch (Exception) { throw new LogException("JSON_EXTRACT", "Invalid index value specified."); }
      }
      // At the first segment, "*" applied to an array root, or a bare bracket with no name,
      // indexes current directly instead of first descending to a named child.
      if (index == 0 && (currentPath.Equals("*") && current.GetNodeKind() == JsonNodeBase<JsonNode>.ArrayNodeKind || currentPath.Length == 0 && arrIndex.Length > 0)) {
        current = IndexHelper(current, arrIndex);
        if (pathList.Length == 1) {
          return ReturnStringHelper(current);
        } else {
          String toAdd = PathHelper(current, pathList, index + 1);
          if (toAdd != null) {
            if (sb != null) {
              sb += toAdd;
            } else {
              sb = toAdd;
            }
          }
        }
      } else {
        bool equalsMade = false;
        // equalsMade stops the loop at the first child whose name matches, so only that child is
        // followed. Object children of an array never set it, so all of them are visited.
        for (int i = 0; (!equalsMade && i < current.GetChildren().I()); i++) {
          if (current.GetNodeKind() == JsonNodeBase<JsonNode>.ArrayNodeKind && current.GetChildren().W(i).GetNodeKind() == JsonNodeBase<JsonNode>.ObjectNodeKind) {
            // A comma is added only when sb already has text, so a leading object that yields null
            // adds no separator.
            if (sb != null && sb.Length > 0) {
              sb += ",";
            }
            String toAdd = PathHelper(current.GetChildren().W(i), pathList, index);
            if (toAdd != null) {
              if (sb != null) {
                sb += toAdd;
              } else {
                sb = toAdd;
              }
            }
          } else if (currentPath.Equals(current.GetChildren().W(i).GetElementName()) || currentPath.Equals("*")) {
            equalsMade = true;
            current = current.GetChildren().W(i);
            current = IndexHelper(current, arrIndex);
            if ((index == pathList.Length - 1)) {
              return ReturnStringHelper(current);
            } else {
              String toAdd = PathHelper(current, pathList, index + 1);
              if (toAdd != null) {
                if (sb != null) {
                  sb += toAdd;
                } else {
                  sb = toAdd;
                }
              }
            }
          }
        }
      }
      return sb;
    }
    /// <summary>
    /// Returns current unchanged when StringUtil.Xh accepts the index text or it is "*". For a
    /// last() form, the base is GetChildren().I() minus one, and any offset after "last()-" is
    /// subtracted from it.
    /// </summary>
    private JsonNode IndexHelper(JsonNode current, string arrayIndex) {
      if (StringUtil.Xh(arrayIndex) || arrayIndex.Equals("*")) {
        return current;
      } else {
        int arrIndex = -1;
        if (arrayIndex.StartsWith("last()")) {
          arrIndex = current.GetChildren().I() - 1;
          if (arrayIndex.Length > 6) {
            try {
              arrIndex -= StringUtil.XM(StringUtil2.d(arrayIndex,7));
            } catch (Exception) { throw new LogException("JSON_EXTRACT", "Invalid index value specified."); }
          }
        } else {
          try {
            arrIndex = StringUtil.XM(arrayIndex);
          } catch (Exception) { throw new LogException("JSON_EXTRACT", "Invalid index value specified."); }
        }
        // A negative index, or one at or beyond the child count, is rejected with a LogException,
        // which Evaluate turns into null.
        if (arrIndex < 0 || arrIndex >= current.GetChildren().I()) {
          throw new LogException("JSON_EXTRACT", "Invalid index value specified.");
        }
        return current.GetChild(arrIndex);
      }
    }
    /// <summary>
    /// Leaf nodes yield their text value and object nodes their WriteTo serialization. An array of
    /// leaves, judged by its first child, yields the children's texts joined by commas, such as
    /// "a,b,c". Any other array is serialized whole, an empty array gives "", and any other node
    /// kind gives null.
    /// </summary>
    private string ReturnStringHelper(JsonNode current) {

      string ret = null;
      if (current.GetNodeKind() == JsonNodeBase<JsonNode>.DefaultNodeKind) {
        if (ret == null) { ret = ""; }
        ret += current.GetTextValue();
        return ret;
      } else if (current.GetNodeKind() == JsonNodeBase<JsonNode>.ObjectNodeKind) {
        if (ret == null) { ret = ""; }
        SqlTextBuilder sb = new SqlTextBuilder();
        current.WriteTo("", sb, false);
        ret += sb.ToString();
        return ret;
      } else if (current.GetNodeKind() == JsonNodeBase<JsonNode>.ArrayNodeKind) {
        if (ret == null) { ret = ""; }
        if (current.GetChildren().I() > 0) {
          if (current.GetChild(0).GetNodeKind() == JsonNodeBase<JsonNode>.DefaultNodeKind) {
            foreach (JsonNode q in current.GetChildren()) {
              // The comma test is on ret's length, so an empty first text is not followed by a
              // comma.
              if (ret.Length > 0) {
                ret += ",";
              }
              ret += q.GetTextValue();
            }
          } else {
            SqlTextBuilder sb = new SqlTextBuilder();
            current.WriteTo("", sb, false);
            ret += sb.ToString();
          }
        }
        return ret;
      } else {
        return null;
      }
    }
    /// <summary>
    /// Works on the session route. A path the session does not contain gives null. Otherwise
    /// GetLength() after SetKey picks the mode: arrays become "[v0, v1]" and objects become "{key:
    /// value}" with unquoted keys, each by recursing on child paths, while scalars return GetRaw
    /// text.
    /// </summary>
    private string Extract(LineTextSession json, string path) {
      if (!json.Contains(path)) {
        return null;
      }
      ((TextSession)json).SetKey(path);
      int mode = json.GetLength();
      if (mode == ArrayMode) {
        StringBuilder sb = new StringBuilder();
        sb.Append('[');
        bool first = true;
        int len = json.GetCount();
        for (int i = 0; i < len; i++) {
          if (first) first = false;
          else sb.Append(", ");
          ((TextSession)json).SetKey(path);
          // Each element path is the array path plus "[i]", so "$.a" yields "$.a[0]", "$.a[1]",
          // and so on up to GetCount() minus one.
          string res = Extract(json, path + "[" + i + "]");
          sb.Append(res);
        }
        sb.Append(']');
        return sb.ToString();
      }
      else if (mode == StringMode) {
        return json.GetRaw();
      }
      else if (mode == ObjectMode) {
        StringBuilder sb = new StringBuilder();
        sb.Append('{');
        bool first = true;
        int len = json.GetCount();
        for (int i = 0; i < len; i++) {
          if (first) first = false;
          else sb.Append(", ");
          ((TextSession)json).SetKey(path);
          string key = json.GetItem(i);
          // The child path is built from GetKey() and the key in quoted bracket form, so keys
          // containing dots stay a single step.
          string newpath = json.GetKey() + "['" + key + "']";
          string res = Extract(json, newpath);
          sb.Append(key).Append(": ").Append(res);
        }
        sb.Append('}');
        return sb.ToString();
      }
      else if (mode == NumberMode || mode == BooleanMode || mode == NullMode)
        return json.GetRaw();
      else
        throw new LogException("JSON_EXTRACT", "Unsupported json type");
    }

    /// <summary>
    /// Records the value for the next AddValue. A value wrapped in double quotes loses its quotes
    /// and is marked as a string kind; anything else gets the default kind.
    /// </summary>
    public void SetCurrentValue(string value) {
      if (value[0] == '"' && value[value.Length - 1] == '"') {
        pType = JsonNodeBase<JsonNode>.StringValueKind;
        value = value.Substring(1, value.Length - 2); // ignore quotes
      } else {
        pType = JsonNodeBase<JsonNode>.DefaultValueKind;
      }
      validVal = StringUtil.nn(value);
    }


    /// <summary>
    /// When StringUtil.Xh accepts value, an unnamed leaf carrying the recorded value is added to
    /// the working node. "}" climbs only when the parent is an array, closing an object AddToken
    /// created there, and "]" does nothing. Any other value stores the pending value and kind on
    /// the working node and returns to its parent.
    /// </summary>
    public void AddValue(string value) {
      try {
        if (StringUtil.Xh(value)) {
          workingNode.AddChild(new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, "", validVal, pType));
        } else {
          if (value.Equals("}")) {
            if (workingNode.GetParent() != null && workingNode.GetParent().GetNodeKind() == JsonNodeBase<JsonNode>.ArrayNodeKind) {
              workingNode = workingNode.GetParent();
            }
          } else if (!(value.Equals("}") || value.Equals("]"))) {
            workingNode.SetValueKind(pType);
            workingNode.SetTextValue(validVal);
            workingNode = workingNode.GetParent();
          }
        }
      } catch (LogException) { }
    }

    /// <summary>
    /// The first call creates a root object node named "json", whatever its value is. After that,
    /// "[" marks the working node as an array, and "{" either adds a child object when inside an
    /// array or marks the node as an object. Any other token is an element name, added as a
    /// lowercased child that becomes the working node until AddValue closes it.
    /// </summary>
    public void AddToken(string value) {
      try {
        if (workingNode == null) {
          _currRoot = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind, "json", "");
          workingNode = _currRoot;
        } else {
          if (value.Equals("[")) {
            workingNode.SetNodeKind(JsonNodeBase<JsonNode>.ArrayNodeKind);
          } else if (value.Equals("{")) {
            if (workingNode.GetNodeKind() == JsonNodeBase<JsonNode>.ArrayNodeKind) {
              // nested json object
              JsonNode tempOb = new JsonNode(JsonNodeBase<JsonNode>.ObjectNodeKind);
              tempOb.SetParent(workingNode);
              workingNode.AddChild(tempOb);
              workingNode = tempOb;
            } else {
              workingNode.SetNodeKind(JsonNodeBase<JsonNode>.ObjectNodeKind);
            }
          } else { // string, integer, float 
            JsonNode tempEl = new JsonNode(JsonNodeBase<JsonNode>.DefaultNodeKind, value.ToLower());
            tempEl.SetParent(workingNode);
            workingNode.AddChild(tempEl);
            workingNode = tempEl;
          }
        }
      } catch (LogException) { }
    }

    /// <summary>
    /// The remaining callbacks do nothing; the tree is built only by AddToken, AddValue and
    /// SetCurrentValue.
    /// </summary>
    public void OnIntegerValue(int index, string value) { }
    public void OnKeyName(string property) { }
    public void OnBareValue(string arrayAlias) { }
    public void OnEndContainer() { }
    public void OnStartContainer() { }
    /// <summary>
    /// Keyed by the raw path argument and holding its slash-form translation. It is static and
    /// shared by every instance, and nothing in this class removes entries.
    /// </summary>
    private static TypedHashtable<string, string> _pathDict = new TypedHashtable<string, string>();
  }
  class JsonAvgFunction : ScalarFunctionBase {
    public JsonAvgFunction() : base("JSON_AVG", 8, 1, 2) {}

    /// <summary>
    /// There is no session route here: every argument, a LineTextSession included, is converted to
    /// a string before JsonSum.ExpandPaths.
    /// </summary>
    public override object Evaluate(FunctionEvaluationContext context, object[] args) {
      ValidateArgumentCount(args);
      String[] strArgs = new String[args.Length];
      for (int i = 0; i < args.Length; i++) {
        object o = args[i];
        strArgs[i] = Converter.GetValueAsString(o, null);
      }
      ValueList resultSet = JsonSum.ExpandPaths(strArgs);
      double total = 0;
      int iterCount = 0;
      // Only non-null values count toward the divisor, so three values with one null are divided
      // by 2, not 3. A value that fails conversion raises a "not a numeric" error.
      foreach (object o in resultSet) {
        if (o != null) {
          iterCount++;
          string numString = (string)o;
          try {
            total += StringUtil.sf(numString, 0);
          } catch (Exception) {
            throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The value {0} is not a numeric.", new object[] { numString }), new object[0]);
          }
        }
      }
      // With no non-null values the result is null rather than a division by zero.
      return (iterCount == 0) ? null : (object)(total / iterCount);
    }
  }
  class JsonCountFunction : ScalarFunctionBase {
    public JsonCountFunction() : base("JSON_COUNT", 11, 1, 2) {}

    /// <summary>
    /// On the session route, the path defaults to "$", is normalized, and SizeHelper counts the
    /// matches, with errors logged and turned into null. On the string route, fewer than two
    /// arguments or a null first argument give null; otherwise the non-null values from
    /// JsonSum.ExpandPaths are counted.
    /// </summary>
    public override object Evaluate(FunctionEvaluationContext context, object[] args) {
      LineTextSession json = null;

      ValidateArgumentCount(args);
      string[] argStrings = new string[args.Length];
      for (int i = 0; i < args.Length; i++) {
        var obj = args[i];
        if (i == 0 && obj is LineTextSession) 
          json = (LineTextSession)obj;
        else
          argStrings[i] = Converter.GetValueAsString(obj,null);
      }
      if (json != null) {
        string path = argStrings.Length > 1 ? argStrings[1] : "$";
        path = NormalizePath(path);

        try {
          return SizeHelper(json, path);
        } catch (Exception ex) {
          IDataConnection conn = context.GetConnection();
          if(conn != null) {
            ILogger logger = conn.GetLogger();
            if (logger != null)
                logger.Log(3, "[2|Q-Id]\t[FUNC|Errmsg] ", "{0}: {1}", "JSON_COUNT", ExceptionFormatter.T(ex));
          }
          return null;
        }
      } else if (argStrings.Length < 2) {
          return null;
      } else if (argStrings[0] == null) {
          return null;
      } else {
        ValueList resultSet = JsonSum.ExpandPaths(argStrings);
        int iterCount = 0;
        foreach (object o in resultSet) {
          if (o != null)
            iterCount++;
        }
        return iterCount;
      }
    }

    /// <summary>
    /// Paths not already in "$" or "/json" form get a prefix: "a/b" becomes "/json/a/b", and "a.b"
    /// or ".a" become "$.a.b" or "$.a". A path with neither separator, such as "name", becomes
    /// "$.name".
    /// </summary>
    public static string NormalizePath(string path) {
      if (!path.StartsWith("$") && !path.StartsWith("/json")) {
        StringBuilder sb = null;
        if (path.IndexOf('/') >= 0) {
          sb = new StringBuilder("/json");
          if (path[0] != '/') sb.Append('/');
        } else {
          sb = new StringBuilder("$");
          if (path[0] != '.') sb.Append('.');
        }
        sb.Append(path);
        path = sb.ToString();
      }
      return path;
    }
    /// <summary>
    /// A path without "[x]" counts 1 or 0 depending on Contains. Otherwise the first "[x]" is
    /// replaced by each index from 0 to GetCount() minus one at the path before it, and the
    /// recursion expands any later "[x]". Example: "$.items[x].id" over three items where two have
    /// an id gives 2.
    /// </summary>
    private static int SizeHelper(LineTextSession json, string path) {
      if (!path.Contains("[x]")) {
        return (json.Contains(path)) ? 1 : 0;
      } else {
        var result = 0;
        int end = path.Length;
        int arrIndex = path.IndexOf("[x]");
        string before = path.Substring(0, arrIndex);
        string after = path.Substring(arrIndex + 3, end - (arrIndex + 3));
        ((TextSession)json).SetKey(before);
        int len = json.GetCount();
        for (int i = 0; i < len; i++) {
          var x = new StringBuilder();
          x.Append(before);
          x.Append("[");
          x.Append(i);
          x.Append("]");
          x.Append(after);
          int res = SizeHelper(json, x.ToString());
          result += res;
        }
        return result;
      }
    }
  }
  class JsonMaxFunction : ScalarFunctionBase {
    public JsonMaxFunction() : base("JSON_MAX", 8, 1, 2) {}

    /// <summary>
    /// On the session route, a path with no numeric match gives 0 rather than null, because
    /// AggregateHelper maps null to 0. On the string route, no usable value gives null.
    /// </summary>
    public override object Evaluate(FunctionEvaluationContext context, object[] args) {
      LineTextSession json = null;

      ValidateArgumentCount(args);
      string[] argStrings = new string[args.Length];
      for (int i = 0; i < args.Length; i++) {
        var obj = args[i];
        if (i == 0 && obj is LineTextSession) 
          json = ((LineTextSession)obj);
        else
          argStrings[i] = Converter.GetValueAsString(obj,null);
      }
      if (json != null) {
        string path = argStrings.Length > 1 ? argStrings[1] : "$";
        path = JsonCountFunction.NormalizePath(path);

        try {
          return AggregateHelper(json, path);
        } catch (Exception ex) {
          IDataConnection conn = context.GetConnection();
          if(conn != null) {
            ILogger logger = conn.GetLogger();
            if (logger != null)
                logger.Log(3, "[2|Q-Id]\t[FUNC|Errmsg] ", "{0}: {1}", "JSON_MAX", ExceptionFormatter.T(ex));
          }
          return null;
        }
      } else {
        ValueList resultSet = JsonSum.ExpandPaths(argStrings);
        object ret = null;
        foreach (object o in resultSet) {
          String val = (string) o;
          // Values that StringUtil.Xh accepts are skipped. Any other value that fails
          // GetValueAsDouble raises a "not a numeric" error.
          if (!StringUtil.Xh(val)) {
            double act = -1;
            try {
              act = Converter.GetValueAsDouble(val, 0);
              // The first converted value seeds ret; after that, only a strictly larger value
              // replaces it.
              if (ret == null) {
                ret = act;
              } else if ((act > ((double)ret))) {
                ret = act;
              }
            } catch (Exception) {
              throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The value {0} is not a numeric.", new object[] { val }), new object[0]);
            }
          }
        }
        return ret;
      }
    }
    /// <summary>
    /// Maps a missing result to 0 so the session route always returns a double.
    /// </summary>
    private static double AggregateHelper(LineTextSession json, String path) {
      var ret = AggregateHelper2(json, path);
      return ret == null ? 0 : (double) ret;
    }
    /// <summary>
    /// A single path contributes a number only when it exists and StringUtil.Xw accepts its raw
    /// text; otherwise it gives null. An "[x]" path is expanded as in JsonCountFunction.SizeHelper,
    /// and the largest non-null result is kept, so sub-results 3.0, null and 7.0 give 7.0.
    /// </summary>
    private static Object AggregateHelper2(LineTextSession json, String path) {
      if (!path.Contains("[x]")) {
        if (!json.Contains(path)) {
          return null;
        }
        ((TextSession)json).SetKey(path);
        string value = json.GetRaw();
        return StringUtil.Xw(value) ? (object)StringUtil.sf(json.GetRaw(), 0) : null;
      } else {
        object theMax = null;
        int end = path.Length;
        int arrIndex = path.IndexOf("[x]");
        string before = path.Substring(0, arrIndex);
        string after = path.Substring(arrIndex + 3, end - (arrIndex + 3));
        ((TextSession)json).SetKey(before);
        int len = json.GetCount();
        for (int i = 0; i < len; i++) {
          var x = new StringBuilder();
          x.Append(before);
          x.Append("[");
          x.Append(i);
          x.Append("]");
          x.Append(after);
          var subMax = AggregateHelper2(json, x.ToString());
          if (subMax != null) {
            if (theMax == null) {
              theMax = subMax;
            } else if ((double)subMax > (double)theMax) {
              theMax = subMax;
            }
          }
        }
        return theMax;
      }
    }
  }
  class JsonMinFunction : ScalarFunctionBase {
    public JsonMinFunction() : base("JSON_MIN", 8, 1, 2) {}

    /// <summary>
    /// Mirrors JsonMaxFunction but keeps the smallest value. On the session route no match gives 0,
    /// and on the string route no usable value gives null.
    /// </summary>
    public override object Evaluate(FunctionEvaluationContext context, object[] args) {
      LineTextSession json = null;
      ValidateArgumentCount(args);
      string[] argStrings = new string[args.Length];
      for (int i = 0; i < args.Length; i++) {
        var obj = args[i];
        if (i == 0 && obj is LineTextSession) 
          json = ((LineTextSession)obj);
        else
          argStrings[i] = Converter.GetValueAsString(obj,null);
      }
      if (json != null) {
        string path = argStrings.Length > 1 ? argStrings[1] : "$";
        path = JsonCountFunction.NormalizePath(path);
        try {
          return AggregateHelper(json, path);
        } catch (Exception ex) {
          IDataConnection conn = context.GetConnection();
          if(conn != null) {
            ILogger logger = conn.GetLogger();
            if (logger != null)
                logger.Log(3, "[2|Q-Id]\t[FUNC|Errmsg] ", "{0}: {1}", "JSON_MIN", ExceptionFormatter.T(ex));
          }
          return null;
        }
      } else {
        ValueList resultSet = JsonSum.ExpandPaths(argStrings);
        object ret = null;
        foreach (object o in resultSet) {
          String str = (string) o;
          // Values that StringUtil.Xh accepts are skipped. A value that fails GetValueAsDouble
          // raises a "not a numeric" error, and only a strictly smaller value replaces ret.
          if (!StringUtil.Xh(str)) {
            double act = -1;
            try {
              act = Converter.GetValueAsDouble(str, 0);
              if (ret == null) {
                ret = act;
              } else if ((act < ((double)ret))) {
                ret = act;
              }
            } catch (Exception) {
              throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The value {0} is not a numeric.", new object[] { str }), new object[0]);
            }
          }
        }
        return ret;
      }
    }

    /// <summary>
    /// Maps a missing result to 0 so the session route always returns a double.
    /// </summary>
    private static double AggregateHelper(LineTextSession json, string path) {
      object result = AggregateHelper2(json, path);
      return (result == null) ? 0 : (double) result;
    }

    /// <summary>
    /// Leaf paths contribute only when they exist and StringUtil.Xw accepts the raw text. For "[x]"
    /// paths, nulls are skipped and the smallest result is kept, so sub-results 3.0, null and 7.0
    /// give 3.0.
    /// </summary>
    private static Object AggregateHelper2(LineTextSession json, string path) {
      if (!path.Contains("[x]")) {
        if (!json.Contains(path)) {
          return null;
        }
        ((TextSession)json).SetKey(path);
        string value = json.GetRaw();
        return StringUtil.Xw(value) ? (object)StringUtil.sf(json.GetRaw(), 0) : null;
      } else {
        object theMin = null;
        int end = path.Length;
        int arrIndex = path.IndexOf("[x]");
        string before = path.Substring(0, arrIndex);
        string after = path.Substring(arrIndex + 3, end - (arrIndex + 3));
        ((TextSession)json).SetKey(before);
        int len = json.GetCount();
        for (int i = 0; i < len; i++) {
          var x = new StringBuilder();
          x.Append(before);
          x.Append("[");
          x.Append(i);
          x.Append("]");
          x.Append(after);
          var subMin = AggregateHelper2(json, x.ToString());
          if (subMin != null) {
            if (theMin == null) {
              theMin = subMin;
            } else if ((double)subMin < (double)theMin) {
              theMin = subMin;
            }
          }
        }
        return theMin;
      }
    }
  }
}
