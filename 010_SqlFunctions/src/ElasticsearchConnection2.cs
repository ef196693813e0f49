/*
 * Builds Painless scripts that pull date-time parts out of a document field, and runs
 * Elasticsearch requests whose JSON responses are turned into result rows. Each sealed function
 * class wraps an accessor call on the field value in a null check and a source wrapper, and
 * returns an empty script for any language other than "painless". ElasticsearchConnection2 builds
 * the server URL, signs requests with AWS SigV4 when keys are given, and reads the server version.
 * It also acts as the HTTP engine's secondary sink: OnContentType picks the charset, OnJsonData
 * decodes response bytes, and OnCharacters passes the characters to whichever of DocumentWriter,
 * ResultBuffer or SqlReader is set. Errors raised inside these callbacks are kept in Failure and
 * rethrown by the Apply methods of the delete and SQL subclasses once the request ends.
 * SearchHitParser flattens search hits and aggregation buckets into "es:"-prefixed attributes.
 */
using System;
using System.Globalization;

namespace SqlFunctions {
  sealed class NanoSecondFunction : ScriptFunction {
    /// <summary>
    /// Only the "painless" language is supported; any other language yields an empty string rather
    /// than an error, so callers must check for an empty script.
    /// </summary>
    public override string EvaluateScript(string language, string field) { string script; if (language.Equals("painless")) { script = ScriptFunction.WrapSource(ScriptFunction.WrapNullCheck(field, ScriptFunction.GetFieldValue(field) + ".getNano()")); } else { script = ""; } return script; }
    public override int GetLength() { int length = 12; return length; }
    public override ServerSideFunction GetDefinition() { ServerSideFunction definition = new ServerSideFunction("NANOSECOND", GetLength(), 1, 1); return definition; }
  }
  sealed class QuarterFunction : ScriptFunction {
    /// <summary>
    /// The month (1 to 12) is divided by 3.0 and rounded up, so month 5 gives ceil(1.67) = 2 and
    /// month 12 gives 4; the 3.0 keeps the division in floating point so that ceil has a fraction
    /// to round.
    /// </summary>
    public override string EvaluateScript(string language, string field) { string script; if (language.Equals("painless")) { script = ScriptFunction.WrapSource(ScriptFunction.WrapNullCheck(field, "Math.ceil((" + ScriptFunction.GetFieldValue(field) + ".getMonthOfYear()) / 3.0)")); } else { script = ""; } return script; }
    public override int GetLength() { int length = 11; return length; }
    public override ServerSideFunction GetDefinition() { ServerSideFunction definition = new ServerSideFunction("QUARTER", GetLength(), 1, 1); return definition; }
  }
  sealed class SecondFunction2 : ScriptFunction {
    public override string EvaluateScript(string language, string field) { string script; if (language.Equals("painless")) { script = ScriptFunction.WrapSource(ScriptFunction.WrapNullCheck(field, ScriptFunction.GetFieldValue(field) + ".getSecond()")); } else { script = ""; } return script; }
    public override int GetLength() { int length = 11; return length; }
    public override ServerSideFunction GetDefinition() { ServerSideFunction definition = new ServerSideFunction("SECOND", GetLength(), 1, 1); return definition; }
  }
  sealed class TimezoneFunction : ScriptFunction {
    public override string EvaluateScript(string language, string field) { string script; if (language.Equals("painless")) { script = ScriptFunction.WrapSource(ScriptFunction.WrapNullCheck(field, ScriptFunction.GetFieldValue(field) + ".getZone()")); } else { script = ""; } return script; }
    public override int GetLength() { int length = 16; return length; }
    public override ServerSideFunction GetDefinition() { ServerSideFunction definition = new ServerSideFunction("TIMEZONE", GetLength(), 1, 1); return definition; }
  }
  sealed class WeekFunction2 : ScriptFunction {
    public override string EvaluateScript(string language, string field) { string script; if (language.Equals("painless")) { script = ScriptFunction.WrapSource(ScriptFunction.WrapNullCheck(field, ScriptFunction.GetFieldValue(field) + ".getWeekOfWeekyear()")); } else { script = ""; } return script; }
    public override int GetLength() { int length = 11; return length; }
    public override ServerSideFunction GetDefinition() { ServerSideFunction definition = new ServerSideFunction("WEEK", GetLength(), 1, 1); return definition; }
  }
  sealed class YearFunction2 : ScriptFunction {
    public override string EvaluateScript(string language, string field) { string script; if (language.Equals("painless")) { script = ScriptFunction.WrapSource(ScriptFunction.WrapNullCheck(field, ScriptFunction.GetFieldValue(field) + ".getYear()")); } else { script = ""; } return script; }
    public override int GetLength() { int length = 11; return length; }
    public override ServerSideFunction GetDefinition() { ServerSideFunction definition = new ServerSideFunction("YEAR", GetLength(), 1, 1); return definition; }
  }
  /// <summary>
  /// Shared base for Elasticsearch operations that also receives the HTTP response stream through
  /// the ICharSink callbacks and routes it to a JSON reader.
  /// </summary>
  class ElasticsearchConnection2 : ConnectorBase, ICharSink {
    /// <summary>
    /// Receives decoded characters when DocumentWriter is null, and is finished first by
    /// CompleteReading when both readers are set.
    /// </summary>
    protected internal JsonStreamBase ResultBuffer;
    /// <summary>
    /// Reader for SQL responses, used only when neither DocumentWriter nor ResultBuffer is set.
    /// </summary>
    protected internal JsonStreamRow SqlReader;
    protected internal LineTextSession DocumentWriter;
    /// <summary>
    /// Context of the current call, stored by the subclasses' Apply methods before any request is
    /// built.
    /// </summary>
    protected internal IScriptContext Request;

    /// <summary>
    /// Base URL including the optional "urlpathprefix" segment, as used for regular API calls.
    /// </summary>
    public static string GetBaseUrl(IValueNode connection) { return BuildUrl(connection, true); }

    public static string BuildUrl(IValueNode connection, bool usePrefix) {
      string server = StringUtil.ValueOrDefault(connection.GetValue("server"), "");
      if (!server.StartsWith("http:") && !server.StartsWith("https:")) { server = "http://" + server; }
      // Only one trailing slash is removed, so that the ":" and port appended next attach directly
      // to the host.
      if (server.EndsWith("/")) { server = StringUtil2.Substring(server, 0, server.Length - 1); }
      if (usePrefix && !StringUtil.IsEmpty(connection.GetValue("urlpathprefix"))) { return server + ":" + StringUtil.ValueOrDefault(connection.GetValue("port"), "8080") + "/" + connection.GetValue("urlpathprefix") + "/"; } else { return server + ":" + StringUtil.ValueOrDefault(connection.GetValue("port"), "8080") + "/"; }
    }

    /// <summary>
    /// Fills map with pairs taken at the same index from two repeated items, path i mapping to
    /// attribute i; unequal counts throw a LogException before any pair is added.
    /// </summary>
    protected internal void AddParallelPairs(IScriptContext context, ColumnCollection map, string pathName, string attrName) {
      if (context.GetItemCount(pathName) != context.GetItemCount(attrName)) { throw new LogException("Elasticsearch", "You must specify an " + pathName + " for each " + attrName + ", and vice versa."); }
      for (int i = 0; i < context.GetItemCount(pathName); i++) { map.Put(context.GetItemTextAt(pathName, i), context.GetItemTextAt(attrName, i)); }
    }

    /// <summary>
    /// Adds SigV4 authentication only when both access key and secret key are non-empty; otherwise
    /// settings is left untouched and the request goes out unsigned.
    /// </summary>
    public static void SignAwsRequest(HttpRequestSettings settings, IValueNode connection, string url, string method, string body) {
      string accessKey = StringUtil.ValueOrDefault(connection.GetValue("accesskey"), "");
      string secretKey = StringUtil.ValueOrDefault(connection.GetValue("secretkey"), "");
      if (StringUtil.IsEmpty(accessKey) || StringUtil.IsEmpty(secretKey)) { return; }
      // The same timestamp is used both for the x-amz-date header and for signing, so the header
      // matches the signature.
      FlexibleDateTime timestamp = TimestampValue.CreateDefault();
      ColumnCollection headers = new ColumnCollection();
      headers.Put("x-amz-date", timestamp.Format("yyyyMMdd'T'HHmmss'Z'"));
      string region = StringUtil.ValueOrDefault(connection.GetValue("region"), "NORTHERNVIRGINIA");
      string hostRegion = null;
      if (!StringUtil.IsEmpty(url) && region.ToUpper().Equals("NORTHERNVIRGINIA")) {
        string[] parts = StringUtil.Split(url.ToLower(), ".");
        if (parts.Length > 4) { if (parts[2].Equals("es") && parts[3].Equals("amazonaws") && parts[4].StartsWith("com")) { hostRegion = parts[1].ToLower(); } }
      }
      // If converting the region name throws, the exception is swallowed, region keeps its
      // unconverted value, and the host-derived override is skipped as well.
      try { region = SigV4Signer.ToAwsRegionCode(region); if (!StringUtil.IsEmpty(hostRegion) && !hostRegion.Equals(region)) { region = hostRegion; } } catch (Exception) { }
      settings.AuthenticationType(SigV4Signer.BuildAuthorizationHeader("es", accessKey, secretKey, timestamp, region, method, url, body, headers));
      // Every entry in the headers collection, including x-amz-date, is copied into the request as
      // an extra parameter after the authorization header has been built from that collection.
      IValueSource keys = headers.GetKeyEnumerator();
      while (keys.HasNext()) { string key = (string) keys.Next(); settings.SetExtraParam(key, (string) headers.Get(key)); }
    }

    /// <summary>
    /// Requests the server root without the path prefix and reads the version from
    /// "$.version.number"; any failure during the request or parsing returns DefaultVersion (7.0)
    /// instead of throwing.
    /// </summary>
    public static double GetVersion(IValueNode connection) {
      HttpRequestSettings settings = new HttpRequestSettings(connection);
      string url = BuildUrl(connection, false);
      settings.Url(url);
      SignAwsRequest(settings, connection, url, "GET", "");
      HttpRequestEngine engine = new HttpRequestEngine(settings);
      double version;
      try {
        string response = new ChunkHandlerLink().Send(engine, "GET");
        LineTextSession session = new LineTextSession();
        session.SetKey(response);
        ((TextSession) session).SetKey("$.version.number");
        // The raw value keeps its JSON quotes, so they are stripped before parsing.
        string number = StringUtil.Replace(session.GetRaw(), "\"", "");
        version = ParseVersion(number);
      } catch (Exception) { version = DefaultVersion; }
      return version;
    }

    /// <summary>
    /// Keeps only the first separator so the string parses as one number. Example: "7.10.2" becomes
    /// "7." + "102" = "7.102", giving 7.102. A comma is handled the same way only when no dot is
    /// present. Null input throws in IndexOf and drops to the fallback path.
    /// </summary>
    public static double ParseVersion(string version) {
      double result;
      try {
        int pos = version.IndexOf('.') + 1;
        if (pos > 0) { version = StringUtil2.Substring(version, 0, pos) + StringUtil.Replace(StringUtil2.Substring(version, pos), ".", ""); } else { pos = version.IndexOf(',') + 1; if (pos > 0) { version = StringUtil2.Substring(version, 0, pos) + StringUtil.Replace(StringUtil2.Substring(version, pos), ",", ""); } }
        result = StringUtil.ParseDouble(version, DefaultVersion);
      } catch (Exception) {
        // Second attempt with the en-US culture, so that a dot is read as the decimal point
        // whatever the current culture is; if that also throws, DefaultVersion is returned.
        try { result = StringUtil.ParseDouble(version, DefaultVersion, CultureInfo.GetCultureInfo("en-US")); } catch (Exception) { result = DefaultVersion; }
      }
      return result;
    }

    /// <summary>
    /// Maps a data model name, case-insensitively, to 0, 1 or 2; any other name throws a
    /// LogException, and a null model throws when ToUpper is called.
    /// </summary>
    protected internal int ParseDataModel(string model) {
      model = model.ToUpper();
      int result;
      if (model.Equals("DOCUMENT")) { result = 0; } else { if (model.Equals("FLATTENEDDOCUMENTS")) { result = 1; } else { if (model.Equals("RELATIONAL")) { result = 2; } else { throw new LogException("ProviderJSON", "Invalid DataModel Specified: " + model); } } }
      return result;
    }

    /// <summary>
    /// Pushes one schema row per column, in sorted name order; a null columns registry writes
    /// nothing. Only the column "_id" is flagged as a key.
    /// </summary>
    protected internal void WriteColumnMetadata(IScriptContext context, SettingsRegistry columns, TypedHashtable<string, TypedHashtable<string, string>> otherAttributes) {
      if (columns == null) { return; }
      string[] names = new string[columns.GetEntries().GetCount()];
      IValueSource keys = columns.GetEntries().GetKeyList();
      int n = 0;
      while (keys.HasNext()) { names[n] = (string) keys.Next(); n++; }
      names = StringUtil.Sort(names);
      for (int i = 0; i < names.Length; i++) {
        // Clears every field left over from the previous row, so that values such as "other:"
        // attributes do not carry into the next column.
        context.GetResultItem().RemoveField("*");
        context.SetItemValue("ColumnName", names[i]);
        context.SetItemValue("TableName", context.GetItemText("TableName"));
        context.SetItemValue("IsKey", names[i].Equals("_id") ? "true" : "false");
        context.SetItemValue("DataTypeName", columns.GetValue(names[i]));
        context.SetItemValue("Required", "false");
        context.SetItemValue("IsReadOnly", "false");
        context.SetItemValue("Description", "This is a generated column, no description is available.");
        context.SetItemValue("@isschema", "true");
        // Extra attributes for a column are written with an "other:" prefix, for example key
        // "format" becomes field "other:format".
        if (otherAttributes != null && otherAttributes.ContainsKey(names[i])) {
          TypedHashtable<string, string> attributes = otherAttributes.GetItem(names[i]);
          IValueSource attributeKeys = attributes.GetKeyList();
          while (attributeKeys.HasNext()) { string key = (string) attributeKeys.Next(); context.SetItemValue("other:" + key, attributes.GetItem(key)); }
        }
        context.PushResult();
      }
    }

    /// <summary>
    /// These ICharSink callbacks are required by the interface but do nothing for this connection.
    /// </summary>
    public void OnNumericPrimitive(int code, string text) { }
    public void OnNamedValue(string name, int code, string text) { }
    public void OnIntegerValue(int code, string text) { }

    /// <summary>
    /// Acts only on code 1. It finishes ResultBuffer if one is set, and otherwise flushes
    /// SqlReader; DocumentWriter is not touched here. A LogException is stored in Failure so it can
    /// be rethrown after the request.
    /// </summary>
    public void CompleteReading(int code) {
      if (code == 1) { if (ResultBuffer != null) { try { ResultBuffer.FinishStream(); } catch (LogException ex) { Failure = ex; } } else { if (SqlReader != null) { try { SqlReader.FlushRows(); } catch (LogException ex) { Failure = ex; } } } }
    }

    public void OnStringKey(int code, string text) { }

    /// <summary>
    /// Only a Content-type header is used. Any type containing "json" sets responseType to "json";
    /// otherwise the full value is kept for the error message in OnJsonData.
    /// </summary>
    public void OnContentType(string name, string value) {
      try {
        int start; int semicolon; int space; string charset; if (StringUtil.EqualsIgnoreCase("Content-type", name)) {
          // The charset starts 8 characters after "charset=" and ends at the nearer of ";" or " ".
          // Example: "application/json; charset=UTF-8" has neither after it, so the rest is
          // trimmed to "UTF-8" and a decoder for that charset is created.
          if (value.Contains("json")) { responseType = "json"; } else { responseType = value; } start = value.IndexOf("charset="); if (start >= 0) { start += 8; semicolon = value.IndexOf(';', start); space = value.IndexOf(' ', start); if (semicolon > 0 && (space < 0 || semicolon < space)) { charset = StringUtil2.Substring(value, start, semicolon); } else { if (space > 0) { charset = StringUtil2.Substring(value, start, space); } else { charset = StringUtil2.Substring(value, start).Trim(); } } decoder = new ChunkDecoder(charset, this); }
        }
      } catch (Exception) { decoder = null; }
    }

    public void OnBooleanArray(string name, bool[] flags) { }
    public void OnData(byte[] data, string name, string type, string encoding, bool[] flags) { }
    public void OnKey(string key) { }
    public void OnData(string name, string domain, string path, string expires, string value, bool secure) { }
    public void OnNumericPrimitive(int code) { }
    public void OnNamedInteger(string name, int code, string text) { }
    public void OnTypedValue(int code, string name, string value) { }

    /// <summary>
    /// Only code 1 chunks are handled, and only while no failure has been recorded, so the first
    /// error stops all further decoding.
    /// </summary>
    public void OnJsonData(int code, byte[] data, int offset, int length) {
      if (code == 1 && Failure == null) {
        // A non-JSON content type becomes a 500 error naming the type. Without a charset from
        // OnContentType the decoder defaults to utf-8 and is created lazily on the first chunk.
        if (!responseType.Equals("json")) { Failure = NameResolver.CreateError("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[] { responseType }); } else { if (decoder == null) { decoder = new ChunkDecoder("utf-8", this); } try { decoder.Write(data, offset, length); } catch (Exception ex) { Failure = new MessageException(ex); } }
      }
    }

    public void OnCharacters(char[] buffer, int offset, int length) {
      // The three targets are tried in a fixed order: DocumentWriter, then ResultBuffer, then
      // SqlReader. Exceptions are wrapped into Failure rather than thrown back into the decoder.
      try { if (DocumentWriter != null) { DocumentWriter.WriteChars(buffer, offset, length); } else { if (ResultBuffer != null) { ResultBuffer.ProcessBuffer(buffer, offset, length); } else { if (SqlReader != null) { SqlReader.WriteBuffer2(buffer, offset, length); } } } } catch (Exception ex) { Failure = new MessageException(ex); }
    }

    /// <summary>
    /// Failure collects the first callback error for the caller to rethrow. DefaultVersion is the
    /// value GetVersion and ParseVersion fall back to. The path constants address hits in the
    /// response as flattened by the JSON readers.
    /// </summary>
    protected internal double Elapsed = ZeroVersion; private ChunkDecoder decoder = null; protected internal LogException Failure = null; protected internal int Mode = 0; private string responseType = "json"; public static double ZeroVersion = 0.0d; public static double Version2 = 2.0d; public static double Version5 = 5.0d; public static double Version6 = 6.0d; public static double Version6Point5 = 6.5; public static double Version7 = 7.0d; public static double DefaultVersion = Version7; public static string HitsPath = "/json/hits/hits/"; public static string SourcePath = "/json/hits/hits/_source/"; public static string ColumnSuffix = "_c"; public static string IdField = "_id";
  }
  /// <summary>
  /// Sends a DELETE request and streams the JSON response through a JsonStreamIndexed reader, which
  /// pushes rows back via ProcessResponse.
  /// </summary>
  class ElasticsearchDeleteOperation : ElasticsearchConnection2, ITextSource, IScriptVisitor {
    public string GetText() { string text = ""; return text; }

    /// <summary>
    /// The context is stored in Request first because every following read and the reader
    /// constructor depend on it.
    /// </summary>
    public void Apply(IScriptContext context) {
      // URL segments are added only when non-empty, in the order index, type, docid, apicommand.
      // Example: index "logs", docid "42", params a=1 and b=2 give base + "logs/42/?a=1&b=2", with
      // "?" before the first parameter and "&" before the others.
      Request = context; string index = StringUtil.ValueOrDefault(Request.GetItemText("esindex"), "");
      string type = StringUtil.ValueOrDefault(Request.GetItemText("estype"), "");
      string docId = StringUtil.ValueOrDefault(Request.GetItemText("docid"), "");
      // Besides the caller's pairs, fixed mappings route the status, the root-cause type and
      // reason, the scroll id and the hit total into attributes. "/json/error" is always a repeat
      // path. "_count" reads "/json" as one record; otherwise the "repeatelement" items are used,
      // or "/json/hits/hits/" when none are given. The engine state is reset even on exceptions,
      // and a recorded Failure is thrown only after the request completes.
      string apiCommand = StringUtil.ValueOrDefault(Request.GetItemText("apicommand"), ""); HttpRequestSettings settings = new HttpRequestSettings(Request.GetOutputItem()); settings.ContentType("application/json"); SqlTextBuilder url = new SqlTextBuilder(ElasticsearchConnection2.GetBaseUrl(Request.GetOutputItem())); if (!StringUtil.IsEmpty(index)) { url.Append(index).Append("/"); } if (!StringUtil.IsEmpty(type)) { url.Append(type).Append("/"); } if (!StringUtil.IsEmpty(docId)) { url.Append(docId).Append("/"); } if (!StringUtil.IsEmpty(apiCommand)) { url.Append(apiCommand); } if (context.GetItemCount("QueryParamName") != context.GetItemCount("QueryParamValue")) { throw new LogException("ElasticsearchSendData", "You must specify an QueryParamName for each QueryParamValue, and vice versa."); } for (int i = 0; i < context.GetItemCount("QueryParamName"); i++) { if (i == 0) { url.Append("?"); } else { url.Append("&"); } url.Append(context.GetItemTextAt("QueryParamName", i)).Append("=").Append(context.GetItemTextAt("QueryParamValue", i)); } settings.Url(url.ToString()); string requestData = StringUtil.ValueOrDefault(Request.GetItemText("requestdata"), ""); ElasticsearchConnection2.SignAwsRequest(settings, Request.GetOutputItem(), url.ToString(), "DELETE", requestData); if (context.GetItemCount("JSONResponsePath") != context.GetItemCount("JSONResponseAttrName")) { throw new LogException("ElasticsearchReceiveData", "You must specify an JSONResponsePath for each JSONResponseAttrName, and vice versa."); } for (int i = 0; i < context.GetItemCount("JSONResponsePath"); i++) { responseMap.Put(context.GetItemTextAt("JSONResponsePath", i), context.GetItemTextAt("JSONResponseAttrName", i)); } responseMap.Put("/json/status", "ErrorStatus"); responseMap.Put("/json/error/root_cause/type", "internal:ErrorType"); responseMap.Put("/json/error/root_cause/reason", "internal:ErrorReason"); responseMap.Put("/json/_scroll_id", "ScrollId"); responseMap.Put("/json/hits/total", "SearchTotal"); RecordList<string> paths = new RecordList<string>(); paths.Add("/json/error"); if (apiCommand.Equals("_count")) { paths.Add("/json"); } else { if (Request.GetItemCount("repeatelement") == 0) { paths.Add("/json/hits/hits/"); } else { for (int i = 0; i < Request.GetItemCount("repeatelement"); i++) { paths.Add(Request.GetItemTextAt("repeatelement", i)); } } } ResultBuffer = new JsonStreamIndexed(Request); ResultBuffer.SetOutputHandler(this); ResultBuffer.SetNameMap(responseMap); ResultBuffer.InitializePaths(paths); HttpRequestEngine engine = new HttpRequestEngine(settings); engine.SetSecondarySink(this); try { engine.LoadFile(requestData); engine.DeleteRequest(); } finally { engine.ResetState(); } if (Failure != null) { throw Failure; }
    }

    /// <summary>
    /// Rows without "internal:errorstatus" are pushed. An error row is not pushed; instead it
    /// records a Failure built from the status, type and reason, which Apply throws after the
    /// request.
    /// </summary>
    public void ProcessResponse(IScriptContext context) {
      IValueNode item = context.GetResultItem(); if (StringUtil.IsEmpty(item.GetValue("internal:errorstatus"))) { context.PushResult(); } else { Failure = new LogException("ElasticsearchOpsReceiveData", "Elasticsearch Request Failed - " + item.GetValue("internal:errorstatus") + " (" + StringUtil.ValueOrDefault(item.GetValue("internal:errortype"), "") + "): " + StringUtil.ValueOrDefault(item.GetValue("internal:errorreason"), "")); }
    }

    /// <summary>
    /// The response map is filled by Apply and handed to the reader as its name map.
    /// </summary>
    private ColumnCollection responseMap = new ColumnCollection(); protected internal int AttributeIndex = -1; protected internal int PathIndex = -1;
  }

  /// <summary>
  /// Runs SQL queries or cursor continuations against the "_xpack/sql" endpoint and reads the
  /// column and row arrays of the response.
  /// </summary>
  class ElasticsearchSqlOperation : ElasticsearchConnection2, ITextSource, IScriptRunner {
    public string GetText() { string text = ""; return text; }
    /// <summary>
    /// Mode comes from the item named "" and defaults to 1; MapColumns emits schema rows only in
    /// that mode.
    /// </summary>
    public void Apply(IScriptContext context) {
      // A cursor takes precedence over sql_query. With a cursor, the "~"-separated columnlist
      // saved by an earlier call is restored into ColumnList and into the reader's column names,
      // so rows of the next page can be named. Otherwise the body carries the JSON-quoted query
      // and fetch_size; for example, query "SELECT 1" with no pagesize gives fetch_size 10000.
      // Missing both throws before any request is sent. Mismatched response, aggregate or document
      // pairs also throw, through AddParallelPairs.
      Request = context; Mode = StringUtil.ParseInt(Request.GetItemText(""), 1); HttpRequestSettings settings = new HttpRequestSettings(Request.GetOutputItem()); settings.ContentType("application/json"); settings.ErrorMessageEncoding("application/json"); settings.AddErrorCodePath("$.error.root_cause[0].type"); settings.AddErrorMessagePath("$.error.root_cause[0].reason"); SqlReader = new JsonStreamRow(Request); SqlReader.SetRowHandler(this); SqlReader.SetColumnRepeatPath("$.columns"); SqlReader.SetColumnNameElement("$.columns.name"); SqlReader.SetRowPath("$.rows"); SqlTextBuilder url = new SqlTextBuilder(ElasticsearchConnection2.GetBaseUrl(Request.GetOutputItem())); url.Append("_xpack/sql?format=json"); if (context.GetItemCount("QueryParamName") != context.GetItemCount("QueryParamValue")) { throw new LogException("ElasticsearchExecuteSQL", "You must specify an QueryParamName for each QueryParamValue, and vice versa."); } for (int i = 0; i < context.GetItemCount("QueryParamName"); i++) { url.Append("&"); url.Append(context.GetItemTextAt("QueryParamName", i)).Append("=").Append(context.GetItemTextAt("QueryParamValue", i)); } settings.Url(url.ToString()); string body; GrowList<string> columns; if (!StringUtil.IsEmpty(Request.GetItemText("cursor"))) { body = "{ \"cursor\": \"" + Request.GetItemText("cursor") + "\" }"; ColumnList.SetLength(0); ColumnList.Append(StringUtil.ValueOrDefault(Request.GetItemText("columnlist"), "")); string[] names = StringUtil.Split(Request.GetItemText("columnlist"), "~"); if (names != null) { columns = new GrowList<string>(); foreach (string name in names) { columns.Add(name); } SqlReader.SetColumnNames(columns); } } else { if (!StringUtil.IsEmpty(Request.GetItemText("sql_query"))) { body = "{\r\n  \"query\": " + StringUtil.JsonQuote(Request.GetItemText("sql_query"), true) + ",\r\n  \"fetch_size\": " + StringUtil.ParseInt(Request.GetItemText("pagesize"), 10000) + "\r\n}"; } else { throw new LogException("ElasticsearchExecuteSQL", "A SQL query or cursor must be specified."); } } ElasticsearchConnection2.SignAwsRequest(settings, Request.GetOutputItem(), url.ToString(), "POST", body); AddParallelPairs(context, responseMap, "JSONResponsePath", "JSONResponseAttrName"); responseMap.Put("/json/succeeded", "internal:success"); responseMap.Put("/json/cursor", "internal:cursor"); ColumnCollection aggregateMap = new ColumnCollection(); AddParallelPairs(context, aggregateMap, "JSONResponseAggPath", "JSONResponseAggAttrName"); ColumnCollection documentMap = new ColumnCollection(); AddParallelPairs(context, documentMap, "JSONResponseDocPath", "JSONResponseDocAttrName"); SqlReader.SetColumnMap(responseMap); SqlReader.Initialize(); HttpRequestEngine engine = new HttpRequestEngine(settings); engine.SetSecondarySink(this); try { if (!StringUtil.IsEmpty(body)) { engine.LoadFile(body); engine.PostRequest(); } else { engine.GetRequest(); } } finally { engine.ResetState(); } if (Failure != null) { throw Failure; }
    }

    /// <summary>
    /// On error the Failure uses the row's "type" and "reason" fields. On success the row is pushed
    /// with "internal:columnlist", so a later cursor call can restore the column names.
    /// </summary>
    public void CheckErrorStatus(IScriptContext context) { IValueNode item = context.GetResultItem(); if (!StringUtil.IsEmpty(item.GetValue("internal:errorstatus"))) { Failure = new LogException("ElasticsearchOpsReceiveData", "Elasticsearch Request Failed - " + item.GetValue("internal:errorstatus") + " (" + StringUtil.ValueOrDefault(item.GetValue("type"), "") + "): " + StringUtil.ValueOrDefault(item.GetValue("reason"), "")); } else { if (Failure == null) { context.SetItemValue("internal:columnlist", ColumnList.ToString()); context.PushResult(); } }
    }

    /// <summary>
    /// In mode 1 the indexes of the name and type columns are looked up once, on the first row, and
    /// cached for all later rows. The type is read only when its index is above zero; otherwise it
    /// stays "string". Names accumulate in ColumnList joined by "~", for example "a" then "b" gives
    /// "a~b".
    /// </summary>
    public void MapColumns(IScriptContext context) {
      if (Mode == 1) { if (NameColumnIndex < 0) { NameColumnIndex = context.GetResultItem().CountValues("columnname"); } if (TypeColumnIndex < 0) { TypeColumnIndex = context.GetResultItem().CountValues("type"); } if (NameColumnIndex < 0) { throw new LogException("ElasticsearchExecuteSQL", "Unable to identify column name."); } string columnName = context.GetResultItem().GetValueByIndex(NameColumnIndex); string dataType = "string"; if (TypeColumnIndex > 0) { dataType = context.GetResultItem().GetValueByIndex(TypeColumnIndex); if (StringUtil2.EqualsIgnoreCase(dataType, "byte")) { dataType = "tinyint"; } else { if (StringUtil2.EqualsIgnoreCase(dataType, "half_float") || StringUtil2.EqualsIgnoreCase(dataType, "scaled_float")) { dataType = "float"; } else { if (StringUtil2.EqualsIgnoreCase(dataType, "keyword") || StringUtil2.EqualsIgnoreCase(dataType, "text")) { dataType = "string"; } else { if (StringUtil2.EqualsIgnoreCase(dataType, "date")) { dataType = "datetime"; } } } } } if (ColumnList.GetLength() > 0) { ColumnList.Append("~"); } ColumnList.Append(columnName); context.GetResultItem().RemoveField("*"); context.SetItemValue("ColumnName", columnName); context.SetItemValue("TableName", context.GetItemText("TableName")); context.SetItemValue("DataTypeName", dataType); context.SetItemValue("Required", "false"); context.SetItemValue("IsReadOnly", "false"); context.SetItemValue("Description", "This is a generated column, no description is available."); context.SetItemValue("@isschema", "true"); context.PushResult(); }
    }

    /// <summary>
    /// A value of -1 marks an index that has not been resolved yet. ColumnList persists across rows
    /// of one instance, which is what lets CheckErrorStatus publish the full list.
    /// </summary>
    private ColumnCollection responseMap = new ColumnCollection(); internal int NameColumnIndex = -1; internal int TypeColumnIndex = -1; internal SqlTextBuilder ColumnList = new SqlTextBuilder();
  }
  class SearchResponseReader : JsonStreamIndexed {
    /// <summary>
    /// The output state is activated in the constructor, so values are emitted from the first
    /// token.
    /// </summary>
    public SearchResponseReader(IScriptContext context) : base(context) { OutputState.SetActive(true); } private static string TempAttribute = "esparser:esparsertempattr"; private static string[] InternalAttributes = new string[] {"internal:searchtotal", TempAttribute};
  }
  /// <summary>
  /// Flattens search responses: _source fields and the reserved underscore fields of each hit
  /// become "es:" attributes, and aggregation buckets are reported by aggregation name.
  /// </summary>
  class SearchHitParser : JsonStreamFlatten {
    /// <summary>
    /// InBuckets is set while tokens lie inside an aggregation's buckets array; InArray is set when
    /// an empty token arrives just after an opening "[".
    /// </summary>
    internal bool InBuckets = false; internal bool InArray = false;
    public SearchHitParser(IScriptContext context) : base(context) { InitializeReservedFields(); }

    /// <summary>
    /// Only these underscore fields survive in WriteValue; other names that begin with "_" are
    /// dropped.
    /// </summary>
    private void InitializeReservedFields() { ReservedFields.Add("_index"); ReservedFields.Add("_id"); ReservedFields.Add("_score"); ReservedFields.Add("_version"); }

    /// <summary>
    /// HasNameMap is false for a null or empty map, so EmitValue skips the lookups entirely.
    /// </summary>
    public override void SetNameMap(ColumnCollection map) {
      NameMap = RehashEntries(map, UseIndentation);
      HasNameMap = (map != null && map.GetCount() > 0);
    }

    public override void AppendToken(string token) {
      // Once a parse error is stored, every later token is ignored. Inside buckets the token is
      // handled here rather than by the base class: braces and brackets only set the start flags,
      // and any other token becomes a path segment.
      if (ParseError != null) { return; } if (InBuckets) {
        if (token.Equals("{")) { IsObjectStart = true; } else {
          if (token.Equals("[")) {
            IsArrayStart = true;
          } else {
            PushPath("/" + token);
          }
        }
      } else { base.AppendToken(token); } try { if (OutputState.IsActive() && OutputState.GetBasePath().StartsWith("/json/aggregations")) { if (IsObjectStart) { if (PathBuffer.ToString().EndsWith("/buckets")) { OutputState.SetBasePath(PathBuffer.ToString()); } } else { if (token.Equals("buckets")) { InBuckets = true; } } } } catch (Exception ex) { ParseError = ex; }
    }

    /// <summary>
    /// The parser's top entry is checked before the base class handles the token, because the base
    /// call may change the parser position. Bucket mode ends on a "buckets" token only when the
    /// base path no longer contains "buckets".
    /// </summary>
    public override void HandleToken(string token) {
      int depth; if (ParseError != null) { return; } depth = Parser.GetPosition() - 1; InArray = StringUtil.IsEmpty(token) && depth >= 0 && Parser.GetString(depth).Equals("["); base.HandleToken(token); if (OutputState.IsActive() && token.Equals("buckets") && !OutputState.GetBasePath().Contains("buckets")) { InBuckets = false; }
    }

    protected internal override void EmitValue(string value) {
      // A value at RootPath is taken as the page name until the page provider is ready. With an
      // empty path stack the value goes through WriteValue; otherwise only paths present in the
      // name map are added, under their mapped names.
      if (!StringUtil.IsEmpty(RootPath) && !PageProviderReady && RootPath.Equals(PathBuffer.ToString())) { this.PageName = CurrentValue; } if (OutputState.IsActive() && PathStack.IsEmpty()) { WriteValue(PathBuffer.ToString(), CurrentValue); } else {
        if (HasNameMap) {
          string path = PathBuffer.ToString();
          if (NameMap.ContainsKey(path)) {
            OutputState.AddAttribute(path, (string) NameMap.Get(path), CurrentValue);
          }
        }
      }
    }

    /// <summary>
    /// Aggregation example: "/json/aggregations/by_city/buckets/key" ends in "buckets","key" and
    /// becomes "es:by_city"; "/json/aggregations/avg_price/value" becomes "es:avg_price". Other
    /// aggregation leaves are not output.
    /// </summary>
    protected internal override void WriteValue(string path, string value) {
      if (OutputState.GetBasePath().StartsWith("/json/aggregations")) {
        string[] parts = StringUtil.Split(path, true, '/');
        if (parts[parts.Length - 1].Equals("key") || parts[parts.Length - 1].Equals("key_as_string")) {
          if (parts[parts.Length - 2].Equals("buckets")) {
            OutputState.AddAttribute(path, "es:" + parts[parts.Length - 3], value);
          }
        } else {
          if (parts[parts.Length - 1].Equals("value")) {
            OutputState.AddAttribute(path, "es:" + parts[parts.Length - 2], value);
          }
        }
      } else {
        // Hit fields are named relative to the base path; removing 8 characters drops "_source"
        // plus a one-character separator, so "_source/name" becomes "name".
        string name = OutputState.GetRelativePath(path);
        if (name.StartsWith("_source" + OutputState.GetSeparator())) {
          name = StringUtil2.Substring(name, 8);
        } else {
          if (name[0] == '_') {
            if (!ReservedFields.Contains(name)) {
              name = null;
            }
          }
        } if (!StringUtil.IsEmpty(name)) {
          // Each attribute also gets format and xpath metadata; the format is "aggregate" only
          // when the top of the path stack equals this path, and empty otherwise.
          OutputState.AddAttribute(path, "es:" + name, value); if (PathStack.IsEmpty() || !PathStack.Peek().Equals(path)) {
            OutputState.AddAttribute(path + "[meta_valueformat]", "meta:valueformat:" + name, ""); OutputState.AddAttribute(path + "[meta_xpath]", "meta:xpath:" + name, "_source/" + StringUtil2.Substring(path, OutputState.GetBasePath().Length + 1));
          } else {
            OutputState.AddAttribute(path + "[meta_valueformat]", "meta:valueformat:" + name, "aggregate"); OutputState.AddAttribute(path + "[meta_xpath]", "meta:xpath:" + name, "_source/" + StringUtil2.Substring(path, OutputState.GetBasePath().Length + 1));
          }
          // A source-field entry is added only while the path stack is non-empty.
          if (!PathStack.IsEmpty()) {
            OutputState.AddAttribute(path + "[meta_sourcefield]", "meta:sourcefield:" + name, name);
          }
        } } }
    private static string TempAttribute = "esparser:esparsertempattr"; private static string[] InternalAttributes = new string[] {"internal:searchtotal", TempAttribute};
    /// <summary>
    /// Filled by the constructor; WriteValue uses it to decide which underscore names are kept.
    /// </summary>
    private RecordList<string> ReservedFields = new RecordList<string>();
  }
}
