/*
 * Builds OData-style responses and reads JSON feed items on behalf of a request context.
 * JsonWriter is a small fluent JSON text builder that tracks whether a comma is due before the
 * next token. VariableStore and ErrorLog forward lookups, formatting and log messages to the
 * RequestContext. JsonFeedParser turns the top-level properties of a JSON document into attributes
 * on an item, normalising quoted and "/Date(...)" values and recording which properties were
 * literally null. FeedWriterBase is the shared event-listener base: OnFinish negotiates the
 * protocol version first, and every later namespace, header, date and error-body choice reads the
 * version and versionString fields that this sets. ODataActionFormatter writes one XML element per
 * item into the inherited buffer and pushes it out through FlushBuffer in batches.
 */
using System;
using System.Globalization;

namespace SqlFunctions {
  /// <summary>
  /// Every method returns this so calls can be chained. The only state is hasValue, which is true
  /// right after a value or a closing bracket, so the next WriteSeparator knows to emit a comma.
  /// </summary>
  internal class JsonWriter {
    public JsonWriter BeginObject() {
      // The separator comes first so that an object which follows a sibling value is preceded by a
      // comma.
      this.WriteSeparator();
      buffer.uS('{');
      // Cleared so the first member written inside the new object gets no leading comma.
      hasValue = false;
      JsonWriter result = this;
      return result;
    }

    public JsonWriter EndObject() {
      buffer.uS('}');
      // No separator is written before the brace, so there is never a trailing comma. Setting
      // hasValue makes a sibling written after the object get a comma.
      hasValue = true;
      JsonWriter result = this;
      return result;
    }

    public JsonWriter BeginArray() {
      this.WriteSeparator();
      buffer.uS('[');
      // Same reset as BeginObject: the first array element starts without a comma.
      hasValue = false;
      JsonWriter result = this;
      return result;
    }

    public JsonWriter EndArray() {
      buffer.uS(']');
      hasValue = true;
      JsonWriter result = this;
      return result;
    }

    public JsonWriter WriteValue(string value) {
      JsonWriter result = WriteValue(value, true);
      return result;
    }

    /// <summary>
    /// With quote false the text reaches the buffer unescaped, so it must already be valid JSON,
    /// for example a number or a nested object.
    /// </summary>
    public JsonWriter WriteValue(string value, bool quote) {
      this.WriteSeparator();
      JsonWriter result = this.AppendValue(value, quote);
      return result;
    }

    public JsonWriter WriteProperty(string name, string value) {
      JsonWriter result = this.WriteProperty(name, value, true);
      return result;
    }

    public JsonWriter WriteProperty(string name, string value, bool quote) {
      // WriteName has already emitted any separator, so AppendValue adds none. For
      // WriteProperty("a","1") followed by WriteProperty("b","2"), the first call leaves hasValue
      // true, and the second name is therefore preceded by a comma.
      JsonWriter result = WriteName(name).AppendValue(value, quote);
      return result;
    }

    /// <summary>
    /// hasValue stays false after the name, so the value that follows is not separated from its
    /// colon by a comma.
    /// </summary>
    public JsonWriter WriteName(string name) {
      this.WriteSeparator();
      buffer.uS(Utilities.EscapeJsonQuoted(name));
      buffer.uS(':');
      JsonWriter result = this;
      return result;
    }

    /// <summary>
    /// Writes no separator itself, so it must follow WriteName or WriteSeparator. A null value
    /// becomes the JSON literal null whatever quote says.
    /// </summary>
    public JsonWriter AppendValue(string value, bool quote) {
      JsonWriter result;
      if (value == null) {
        buffer.uS("null");
      } else {
        buffer.uS(quote ? Quote(value) : value);
      }
      hasValue = true;
      result = this;
      return result;
    }

    /// <summary>
    /// The text is neither escaped nor checked, but it counts as a value for comma purposes.
    /// </summary>
    public JsonWriter WriteRaw(string value) {
      this.WriteSeparator();
      buffer.uS(value);
      hasValue = true;
      JsonWriter result = this;
      return result;
    }

    /// <summary>
    /// Calling this twice in a row emits at most one comma, because the first call resets hasValue.
    /// </summary>
    public JsonWriter WriteSeparator() {
      JsonWriter result;
      if (hasValue) {
        buffer.uS(',');
      }
      hasValue = false;
      result = this;
      return result;
    }

    public JsonWriter Clear() {
      // Resetting hasValue together with the buffer means a reused writer does not start with a
      // comma.
      hasValue = false;
      buffer.U(0);
      JsonWriter result = this;
      return result;
    }

    public override string ToString() {
      string text = buffer.ToString();
      return text;
    }

    /// <summary>
    /// An empty string is mapped to the two-character literal "" directly, and only non-empty text
    /// goes through EscapeJsonQuoted.
    /// </summary>
    private static string Quote(string value) {
      string result;
      if (value == null) {
        result = "null";
      } else {
        if (!(value.Length > 0)) {
          result = "\"\"";
        } else {
          result = Utilities.EscapeJsonQuoted(value);
        }
      }
      return result;
    }

    private bool hasValue = false;
    private TextBuilder buffer = new TextBuilder();
  }
}

namespace SqlFunctions {
  /// <summary>
  /// Adapts a RequestContext to IVariableStore. Each method looks something up on the context and
  /// does nothing, or returns an empty result, when the lookup finds nothing.
  /// </summary>
  internal sealed class VariableStore : IVariableStore {
    private RequestContext context = null;

    public VariableStore(RequestContext context) {
      this.context = context;
    }

    public void Reset(string text) {
      // Does nothing when the context has no input source. Otherwise it writes the Utf8Encoder.xM
      // result and flushes at once.
      if (context.GetInputSource() != null) {
        context.GetInputSource().Write(Utf8Encoder.xM(text));
        context.GetInputSource().Flush();
      }
    }

    /// <summary>
    /// Returns null when no item has this name. A found item is wrapped in a new RssItem that is
    /// marked writable.
    /// </summary>
    public ResultRow GetVariable(string name) {
      ResultRow result = null;
      MirorelItem item = context.FindItem(name);
      RssItem row;
      if (item != null) {
        row = new RssItem(item);
        row.SetWritable(true);
        result = row;
      }
      return result;
    }

    public string Format(string name, string[] values, string[] options) {
      string result = "";
      // The result is an empty string, not null, when no handler is registered under the name.
      IAttributeFormatter formatter = context.FindHandler(name);
      if (formatter != null) {
        result = formatter.aX(values, options);
      }
      return result;
    }

    public string Format(string name, ResultRow row, string[] options) {
      string result = "";
      // Same rule as the handler overload: an unknown converter name yields an empty string.
      IFormatter2 formatter = context.FindConverter(name);
      if (formatter != null) {
        result = formatter.Format(row, options);
      }
      return result;
    }

    public string Format(string name, string feed, string[] options) {
      IDisplayFormatter formatter = context.FindProvider(name);
      throw new DetailedException("Not_Implemented", "The formatting for a feed has not yet been implemented in the language service.");
    }

    public void SetVariable(string name, ResultRow row) {
      // The row must be an RssItem, because any other ResultRow makes this cast throw
      // InvalidCastException. Its underlying item is added as a child of the item GetOrCreateItem
      // returns for the name.
      MirorelItem item = ((RssItem)row).GetItem();
      MirorelItem target = context.GetOrCreateItem(name);
      target.AddChild(item);
    }

    public void Resolve(string name, string value, string option) {
      // Passes all three arguments to the context's handler unchanged.
      IResolver resolver = context.GetHandler();
      resolver.XS(name, value, option);
    }
  }
}

namespace SqlFunctions {
  /// <summary>
  /// All three logging methods end in LogMessage, so every message goes through the same context
  /// call with a level string.
  /// </summary>
  internal sealed class ErrorLog : IErrorLog {
    private RequestContext context;

    public ErrorLog(RequestContext context) {
      this.context = context;
    }

    public void LogError(Exception error) {
      // Only the exception's Message is passed on. The type, stack trace and inner exceptions are
      // not part of the logged text.
      LogMessage("error", error.Message);
    }

    public void LogError(string message) {
      LogMessage("error", message);
    }

    public void LogMessage(string level, string message) {
      // A null context.bol.u is replaced by an empty string before the call.
      context.S.s(context.bol.u == null ? "" : context.bol.u, level, message);
    }
  }
}

namespace SqlFunctions {
  internal sealed class JsonFeedParser {
    public JsonFeedParser() {
    }

    /// <summary>
    /// Each child of the node becomes one attribute on item unless it is filtered out. Children
    /// skipped are those that match MetadataKey through StringSlicer.t, those with a positive s()
    /// value, and per-property type annotations.
    /// </summary>
    private void ReadProperties(MirorelItem item, ASo node, MirorelItem nullFlags, bool keepCase) {
      ObjectList children = node.J();
      for (int index = 0; index < children.GetCount(); index++) {
        ASo child = (ASo)children.GetAt(index);
        string name = child.B();
        string value;
        FieldInfo2 field;
        // Lowercasing happens before any name test, so with keepCase false a name such as
        // "@OData.Type" still matches the rules below. ToLower uses the current culture.
        if (!keepCase && !Utilities.IsNullOrEmpty(name)) {
          name = name.ToLower();
        }
        if (StringSlicer.t(name, MetadataKey)) {
          continue;
        }
        if (child.s() > 0) {
          continue;
        }
        // The value is normalised from the raw child.e() text before the name is renamed or
        // checked.
        value = NormalizeValue(child.e());
        // The exact matches must be tested before EndsWith. "@odata.type" itself ends with
        // "@odata.type", so with the order reversed the top-level type annotation would be dropped
        // instead of stored as "odata:type".
        if (name.Equals("@odata.type")) {
          name = "odata:type";
        } else if (name.Equals("@odata.context")) {
          name = "odata:context";
        } else if (name.EndsWith("@odata.type")) {
          continue;
        }
        if (name.Contains("#")) {
          // A name containing '#' is replaced by the H part that ParseItemName returns, and that
          // part is what gets stored and flagged.
          field = MelmeTroUtils.ParseItemName(name);
          name = field.H;
        }
        item.AppendAttr(name, value);
        // Compares the raw child.e() text, not the normalised value. Names holding a colon, such
        // as the renamed odata:type, are never flagged. For a property "age" with raw value null,
        // nullFlags gets "null:age" = "true".
        if (name.IndexOf(":") < 0 && Utilities.EqualsInvariant("null", child.e())) {
          nullFlags.SetAttr("null:" + name, "true");
        }
      }
    }

    /// <summary>
    /// Any failure, whether in the parser or in ReadProperties, is replaced by one
    /// DetailedException and the original exception is not kept. When StringSlicer.t does not match
    /// the root name against "json", nothing is read and no error is raised.
    /// </summary>
    public void Parse(MirorelItem item, string json, MirorelItem nullFlags, bool keepCase) {
      try {
        ASP parser = new ASP(null, new object());
        parser.I(true);
        parser.K(json);
        ASo root = parser.O("/");
        string rootName = root.B();
        if (StringSlicer.t(rootName, "json")) {
          ReadProperties(item, root, nullFlags, keepCase);
        }
      } catch (Exception) {
        throw new DetailedException("mirorel:feed_parser", "MelmeTro feed parser could not parse an item in the feed.");
      }
    }

    /// <summary>
    /// A null input is returned unchanged. Otherwise two independent steps run, removing
    /// surrounding quotes and then converting a "/Date(" form.
    /// </summary>
    private static string NormalizeValue(string raw) {
      string value = raw;
      char first, last;
      int start, end;
      long ticks;
      if (value != null) {
        // Only values of at least two characters that start and end with a double quote are passed
        // to StringSlicer.g with bounds 1 and Length-1. A lone quote character is left alone.
        if (value.Length > 1) {
          first = value[0];
          last = value[value.Length - 1];
          if (first == '"' && last == '"') {
            value = StringSlicer.g(value, 1, value.Length - 1);
          }
        }
        start = value.IndexOf(DateMarker);
        if (start > -1) {
          // end is the first ')' anywhere in the value, and it must lie after the marker for the
          // conversion to happen.
          end = value.IndexOf(')');
          if (end > start) {
            value = StringSlicer.g(value, start + DateMarker.Length, end);
            ticks = EpochTicks;
            try {
              // The number is treated as milliseconds, and 10000 ticks make one millisecond. For
              // "/Date(1000)/", ticks becomes EpochTicks plus 10,000,000, one second after the
              // base. When Utf8Encoder.xC throws, ticks stays at EpochTicks, so an unreadable
              // number yields the base date rather than an error.
              ticks += Utf8Encoder.xC(value) * 10000L;
            } catch (Exception) {
            }
            value = new FlexibleDateTime(ticks).ToString();
          }
        }
      }
      return value;
    }

    private static string MetadataKey = "__metadata";
    private static long EpochTicks = 621355968000000000L;
    private static string DateMarker = "/Date(";
  }
}

namespace SqlFunctions {
  /// <summary>
  /// Subclasses supply OnStart and HandleChange. They write into the shared buffer, and the helpers
  /// here read version, which NegotiateVersion sets.
  /// </summary>
  internal abstract class FeedWriterBase : Mid, IEventListener {
    public abstract void OnStart(RequestContext context);
    public abstract void HandleChange(RequestContext context, MirorelItem item);

    public virtual void OnFinish(RequestContext context) {
      // The version must be settled first, because the headers and the entity lookup below depend
      // on version and versionString.
      NegotiateVersion(context);
      // PeekItem must return a settings item here, since its attributes are read without a null
      // check.
      MirorelItem settings = context.PeekItem();
      ScriptNode2 script;
      string operationName;
      if (!Utilities.IsNullOrEmpty(settings.TryGetAttr("odata:datetimeformat", true))) {
        this.dateTimeFormat = settings.TryGetAttr("odata:datetimeformat", true);
      }
      // The headers item is the one stored under the empty name, and every header write checks
      // that it exists.
      if (context.HasMode(7) && context.GetItem("") != null) {
        context.GetItem("").SetAttr("X-Powered-By", "EvdeFen API Server");
      }
      if (context.GetItem("") != null) {
        context.GetItem("").SetAttr("Content-Type", GetContentType(context));
        context.GetItem("").SetAttr("X-DateTime-Format", this.dateTimeFormat);
        // NegotiateVersion always sets versionString to one of four values. For "3.0" the header
        // becomes DataServiceVersion "3.0;", and only "4.0" produces OData-Version.
        if (!Utilities.IsNullOrEmpty(versionString) && !versionString.Equals("4.0")) {
          context.GetItem("").SetAttr("DataServiceVersion", versionString + ";");
        } else {
          context.GetItem("").SetAttr("OData-Version", versionString + ";");
        }
      }
      title = settings.GetAttribute("odata:title");
      containerName = settings.GetAttribute("odata:container");
      // The entity definition comes from the script on context.bol.g when V() is positive.
      // Otherwise it is looked up through context.bol.q by the "_opname" setting, and entity stays
      // as it was when that setting is missing.
      if (context.bol.g.V() > 0) {
        script = (ScriptNode2)context.bol.g.r();
        if (script != null) {
          entity = script.GetInfo();
        }
      } else {
        operationName = settings.TryGetAttr("_opname", false);
        if (operationName != null) {
          entity = (EntityDefinition)context.bol.q.p((object)operationName);
        }
      }
    }

    /// <summary>
    /// Before writing the error body, the response status is raised to 500 when serverError is set
    /// and to 400 otherwise. This happens only when the current status is below 400, so an error
    /// status set earlier is kept.
    /// </summary>
    public virtual void OnData(RequestContext context, DetailedException error) {
      IDocumentModel document = NullProviderFactory.Create();
      int status;
      if (document != null) {
        try {
          if (document.GetBuffer().a() < 400) {
            status = serverError ? 500 : 400;
            // An "error:statusCode" setting takes priority over the 500/400 choice, and the chosen
            // code stays as the default if the setting cannot be parsed.
            status = Utilities.ParseIntOrDefault(context.PeekItem().GetAttribute("error:statusCode"), status);
            document.GetBuffer().r(status);
          }
        } catch (Exception) {
        }
      }
      OnUnhandledError(context, error);
    }

    /// <summary>
    /// False here, so the base class sends Atom content types and XML error bodies. A subclass
    /// returning true switches both to JSON.
    /// </summary>
    protected internal virtual bool CanWriteEntries() {
      bool result = false;
      return result;
    }

    protected internal virtual string GetContentType(RequestContext context) {
      string contentType = this.CanWriteEntries() ? "application/json;charset=utf-8" : "application/atom+xml;charset=utf-8";
      return contentType;
    }

    protected internal string GetMetadataNamespace() {
      // The cut-off is "3 or below". A negotiated 3.5 is above it and therefore gets the version 4
      // namespaces, even though versionString reads "3.0".
      string result = version <= Version3 ? "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata" : "http://docs.oasis-open.org/odata/ns/metadata";
      return result;
    }

    protected internal string GetDataNamespace() {
      string result = version <= Version3 ? "http://schemas.microsoft.com/ado/2007/08/dataservices" : "http://docs.oasis-open.org/odata/ns/data";
      return result;
    }

    protected internal string GetSchemeNamespace() {
      string result = version <= Version3 ? "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme" : "http://docs.oasis-open.org/odata/ns/scheme";
      return result;
    }

    protected internal string GetImportElementName() {
      string result = version <= Version3 ? "FunctionImport" : "ActionImport";
      return result;
    }

    protected internal string GetDateTimeFormat() {
      string result = this.dateTimeFormat;
      return result;
    }

    /// <summary>
    /// An explicitly set OutputStream takes precedence over the context's stream.
    /// </summary>
    protected internal virtual void FlushBuffer(RequestContext context) {
      try {
        StreamWrapper stream = OutputStream;
        byte[] data = Utf8Encoder.xt(buffer.ToString());
        if (stream == null && context.a != null) {
          stream = context.a;
        }
        if (stream != null) {
          // Empty output skips the write, but the stream is still flushed.
          if (data != null && data.Length > 0) {
            stream.Write(data);
          }
          stream.Flush();
        }
        // buffer.U(0) runs whether or not any stream was found.
        buffer.U(0);
      } catch (Exception error) {
        // Any write or flush failure is rethrown as a DetailedException that carries the
        // ExceptionFormatter.L text of the cause.
        throw new DetailedException("mirorel:ds_response", "Unable to write an ATOM feed to the response stream.The write failed because of the following error." + ExceptionFormatter.L(error));
      }
    }

    /// <summary>
    /// The shape of the error body depends on CanWriteEntries and version. All failures, including
    /// the exception FlushBuffer throws, are swallowed so that error reporting never throws.
    /// </summary>
    protected internal virtual void OnUnhandledError(RequestContext context, DetailedException error) {
      try {
        string code, message;
        if (this.CanWriteEntries()) {
          code = StringEscaper.Escape(error.GetContext());
          message = StringEscaper.Escape(error.GetMessage());
          buffer.uS("{\r\n");
          // Only a version of exactly 3 uses the "odata.error" wrapper, and every other version
          // uses "error".
          if (version == Version3) {
            buffer.uS("\"odata.error\": {\r\n");
          } else {
            buffer.uS("\"error\": {\r\n");
          }
          WriteStringProperty("code", code);
          AppendSeparator();
          // From version 4 the message is a plain string. Below that it is an object with lang and
          // value, for example "message": {"lang": "en-US", "value": "..."}.
          if (version >= Version4) {
            WriteStringProperty("message", message);
          } else {
            buffer.uS("\"message\": {\r\n");
            WriteStringProperty("lang", "en-US");
            AppendSeparator();
            WriteStringProperty("value", message);
            buffer.uS("\r\n}");
          }
          // Two closing braces end the error object and then the outer object.
          buffer.uS("\r\n}");
          buffer.uS("\r\n}");
        } else {
          if (FeatureFlags.V(0)) {
            context.GetItem("").SetAttr("Content-Type", "application/xml");
          }
          buffer.uS("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
          buffer.uS("<error xmlns=\"" + GetMetadataNamespace() + "\">\r\n");
          buffer.uS("<code>").uS(MelmeTroUtils.XmlEscape(error.GetContext())).uS("</code>\r\n");
          buffer.uS("<message");
          // The xml:lang attribute on the message element is written only for version 3 and below.
          if (version <= Version3) {
            buffer.uS(" xml:lang=\"en-US\"");
          }
          buffer.uS(">").uS(MelmeTroUtils.XmlEscape(error.GetMessage())).uS("</message>\r\n");
          buffer.uS("</error>");
        }
        this.FlushBuffer(context);
      } catch (Exception) {
      }
    }

    /// <summary>
    /// The separator is a comma followed by a space. Line breaks between properties depend on the
    /// caller.
    /// </summary>
    protected internal void AppendSeparator(TextBuilder output) {
      output.uS(", ");
    }

    protected internal void AppendSeparator() {
      AppendSeparator(buffer);
    }

    protected internal void WriteStringProperty(string name, string value) {
      this.WriteProperty(name, "string", value);
    }

    protected internal void WriteProperty(string name, string type, string value) {
      this.WriteProperty(name, type, value, buffer);
    }

    /// <summary>
    /// A null name writes nothing at all. The type defaults to "string" and is compared in lower
    /// case, so "Int32" and "int32" behave alike.
    /// </summary>
    protected internal void WriteProperty(string name, string type, string value, TextBuilder output) {
      if (MelmeTroUtils.IsEmpty(type)) {
        type = "string";
      }
      type = Utilities.ToLowerInvariantCulture(type);
      if (name != null) {
        output.uS("\"").uS(name).uS("\": ");
        // An empty value becomes JSON null for every type except string. For example
        // ("age","int","") gives "age": null, while ("name","string","") gives "name": "".
        if ("".Equals(value) && !type.Equals("string")) {
          value = null;
        }
        if (value == null) {
          output.uS("null");
        } else if (type.Equals("datetime") || type.Equals("date")) {
          output.uS("\"").uS(FormatDate(value, type, version, GetDateTimeFormat())).uS("\"");
        } else if (type.Equals("int") || type.Equals("int16") || type.Equals("int32") || type.Equals("int64") || type.Equals("integer") || type.Equals("long")) {
          output.uS(value);
        } else if (type.Equals("bool") || type.Equals("boolean")) {
          // Booleans come from ParseBoolStrict with a default of false, so the output is always
          // the literal true or false.
          value = Utilities.ParseBoolStrict(value, false) ? "true" : "false";
          output.uS(value);
        } else if (type.Equals("decimal")) {
          // Decimals go through EscapeInto without surrounding quotes.
          StringEscaper.EscapeInto(value, output);
        } else if (type.Equals("binary") || type.Equals("base64binary") || type.Equals("hexbinary")) {
          // Binary values are quoted but not escaped.
          output.uS("\"").uS(value).uS("\"");
        } else {
          output.uS("\"");
          StringEscaper.EscapeInto(value, output);
          output.uS("\"");
        }
      }
    }

    /// <summary>
    /// Starts from the current field, which is 4 by default, then applies any
    /// "odata:defaultversion" setting. After that only the first non-empty header is used, in the
    /// order OData-MaxVersion, MaxDataServiceVersion, OData-Version, DataServiceVersion.
    /// </summary>
    public void NegotiateVersion(RequestContext context) {
      MirorelItem headers = context.GetItem("");
      if (!Utilities.IsNullOrEmpty(context.PeekItem().TryGetAttr("odata:defaultversion", true))) {
        version = ParseVersion(context.PeekItem().TryGetAttr("odata:defaultversion", true), Version4);
      }
      if (headers != null) {
        if (!Utilities.IsNullOrEmpty(headers.GetAttribute("OData-MaxVersion"))) {
          version = ParseVersion(headers.GetAttribute("OData-MaxVersion"), version);
        } else if (!Utilities.IsNullOrEmpty(headers.GetAttribute("MaxDataServiceVersion"))) {
          version = ParseVersion(headers.GetAttribute("MaxDataServiceVersion"), version);
        } else if (!Utilities.IsNullOrEmpty(headers.GetAttribute("OData-Version"))) {
          version = ParseVersion(headers.GetAttribute("OData-Version"), version);
        } else if (!Utilities.IsNullOrEmpty(headers.GetAttribute("DataServiceVersion"))) {
          version = ParseVersion(headers.GetAttribute("DataServiceVersion"), version);
        }
      }
      // versionString is rounded down to a whole version. For example 3.5 gives "3.0", 0.5 gives
      // "1.0", and 4.2 gives "4.0".
      if (version >= Version4) {
        versionString = "4.0";
      } else if (version >= Version3) {
        versionString = "3.0";
      } else if (version >= Version2) {
        versionString = "2.0";
      } else {
        versionString = "1.0";
      }
    }

    /// <summary>
    /// A null entity counts as having no wildcard column. Otherwise the result is true when any
    /// column's separator equals "*".
    /// </summary>
    public static bool HasWildcardColumn(EntityDefinition entity) {
      TemplateOptions column;
      if (entity == null) {
        return false;
      }
      for (int index = 0; index < entity.bnr.GetCount(); index++) {
        column = (TemplateOptions)entity.bnr.GetItem(index);
        if (column.separator.Equals("*")) {
          return true;
        }
      }
      return false;
    }

    public static string FormatDate(string value, string type, double version, string format) {
      long milliseconds;
      FlexibleDateTime date;
      string result;
      // Versions 2 and below use the "\/Date(ms)\/" form with escaped slashes. When parsing fails,
      // milliseconds stays 0 and the result is "\/Date(0)\/".
      if (version <= Version2) {
        milliseconds = 0L;
        try {
          date = FlexibleDateTime.Parse(value);
          milliseconds = (date.Ticks() - EpochTicks) / 10000L;
        } catch (Exception) {
        }
        result = "\\/Date(" + milliseconds + ")\\/";
      } else if (version >= Version3) {
        try {
          date = FlexibleDateTime.ParseCulture(value, false, CultureInfo.InvariantCulture);
          result = date.Format(version >= Version4 && type.Equals("date") ? "yyyy-MM-dd" : format);
        } catch (Exception) {
          result = value;
        }
      } else {
        // A version strictly between 2 and 3, such as 2.5, falls through and the value is returned
        // unchanged.
        result = value;
      }
      return result;
    }

    private double ParseVersion(string text, double fallback) {
      double result;
      // All three "NetFx" forms map to 3, whatever number they carry, so "1.0;NetFx" yields 3.
      // Exact strings with a trailing semicolon are matched before the general parse.
      if ("1.0;NetFx".Equals(text) || "2.0;NetFx".Equals(text) || "3.0;NetFx".Equals(text)) {
        result = 3d;
      } else if ("4.0;".Equals(text)) {
        result = 4d;
      } else if ("3.0;".Equals(text)) {
        result = 3d;
      } else if ("2.0;".Equals(text)) {
        result = 2d;
      } else {
        // Any other text, such as "4.0" without a semicolon, is parsed as a number in
        // Utilities.Culture, and the fallback is kept when that fails.
        result = Utilities.ParseDoubleOrDefaultWithCulture(text, fallback, Utilities.Culture);
      }
      return result;
    }

    public StreamWrapper OutputStream = null;
    /// <summary>
    /// Stays at 4 until NegotiateVersion changes it, and the value persists on the instance between
    /// calls.
    /// </summary>
    protected internal double version = Version4;
    protected internal string versionString = "";
    protected internal TextBuilder buffer = new TextBuilder();
    protected internal bool secondaryFlag = false;
    /// <summary>
    /// Selects 500 rather than 400 in OnData.
    /// </summary>
    protected internal bool serverError = false;
    protected internal string containerName = "MelmeTroDB";
    protected internal string title = "";
    protected internal EntityDefinition entity = null;
    /// <summary>
    /// Used for dates at version 3 and above unless the "odata:datetimeformat" setting replaces it
    /// in OnFinish.
    /// </summary>
    private string dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.ffffzzz";
    protected FeedWriterBase() {
    }

    public static double Version1 = 1d;
    public static double Version2 = 2d;
    public static double Version3 = 3d;
    public static double Version4 = 4d;
    protected internal static string EdmString = "Edm.String";
    protected internal static string EdmDateTime = "Edm.DateTime";
    protected internal static string EdmInt32 = "Edm.Int32";
    protected internal static string EdmBoolean = "Edm.Boolean";
    protected internal static string EdmDouble = "Edm.Double";
    protected internal static string EdmDecimal = "Edm.Decimal";
    protected internal static string EdmBinary = "Edm.Binary";
    protected internal static string EdmGuid = "Edm.Guid";
    protected internal static string TypeString = "String";
    protected internal static string TypeDateTimeOffset = "DateTimeOffset";
    protected internal static string TypeDate = "Date";
    protected internal static string TypeInt32 = "Int32";
    protected internal static string TypeBoolean = "Boolean";
    protected internal static string TypeDouble = "Double";
    protected internal static string TypeDecimal = "Decimal";
    protected internal static string TypeBinary = "Binary";
    protected internal static string TypeGuid = "Guid";
    /// <summary>
    /// Each indent level adds two spaces to the one before it.
    /// </summary>
    protected internal static string Indent1 = "  ";
    protected internal static string Indent2 = string.Concat(Indent1, Indent1);
    protected internal static string Indent3 = string.Concat(Indent2, Indent1);
    protected internal static string Indent4 = string.Concat(Indent3, Indent1);
    protected internal static string Indent5 = string.Concat(Indent4, Indent1);
    private static long EpochTicks = 621355968000000000L;
  }
}

namespace SqlFunctions {
  /// <summary>
  /// Writes Atom-namespaced XML whose root element is named by title, with one "element" per item.
  /// Header and entries build up in the buffer and are flushed in batches.
  /// </summary>
  internal sealed class ODataActionFormatter : FeedWriterBase {
    public override void OnStart(RequestContext context) {
      // The root element is closed only when HandleChange has written the header.
      if (this.started) {
        WriteFooter();
      }
      // When the entity is null or declares no columns, the status becomes 204, and SetStatusCode
      // leaves an existing error status alone.
      if (!(entity != null && entity.bnr.GetCount() > 0)) {
        this.SetStatusCode(204);
      }
      this.FlushBuffer(context);
    }

    public override void HandleChange(RequestContext context, MirorelItem item) {
      // The header is written lazily on the first item. With no items, no XML is produced and no
      // footer is written.
      if (!this.started) {
        WriteHeader();
        this.started = true;
      }
      WriteEntry(item);
      count++;
      // The buffer is flushed after 151 items because count reaches 151 before the test passes.
      // The counter then restarts, so flushes come after items 151, 302 and so on.
      if (count > 150) {
        this.FlushBuffer(context);
        count = 0;
      }
    }

    protected internal void WriteHeader() {
      buffer.uS("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
      // The title becomes the root element name as it stands, without escaping. The m prefix is
      // bound to the metadata namespace of the negotiated version.
      buffer.uS("<" + title + " xmlns=\"http://www.w3.org/2005/Atom\" ");
      buffer.uS("xmlns:m=\"" + GetMetadataNamespace() + "\" >\r\n");
    }

    protected internal void WriteEntry(MirorelItem item) {
      string typeName;
      ObjectList names;
      int index;
      string name, value;
      TemplateOptions column;
      // For containerName "Db" and title "Sum", each entry is written as element
      // m:type="Db.SumOutput".
      typeName = "\"" + containerName + "." + title + "Output\"";
      buffer.uS(FeedWriterBase.Indent1 + "<element m:type=" + typeName + ">\r\n");
      // With a wildcard column every attribute of the item is written, except names ending in
      // "@type". Otherwise only the entity's declared columns are written, in their declared
      // order.
      if (FeedWriterBase.HasWildcardColumn(entity)) {
        names = item.ResolveAllValues("*", false);
        for (index = 0; index < names.GetCount(); index++) {
          name = (string)names.GetItem(index);
          if (name.EndsWith("@type")) {
            continue;
          }
          value = item.GetAttribute(name);
          // Values are XML-escaped but element names are not. A missing value becomes an empty
          // element marked m:null="true".
          if (value != null) {
            buffer.uS(FeedWriterBase.Indent2 + "<" + name + ">");
            buffer.uS(MelmeTroUtils.XmlEscape(value));
            buffer.uS("</" + name + ">\r\n");
          } else {
            buffer.uS(FeedWriterBase.Indent2 + "<" + name + " m:null=\"true\"/>\r\n");
          }
        }
      } else {
        for (index = 0; index < entity.bnr.GetCount(); index++) {
          column = (TemplateOptions)entity.bnr.GetItem(index);
          name = column.separator;
          value = item.GetAttribute(name);
          if (value != null) {
            buffer.uS(FeedWriterBase.Indent2 + "<" + name + ">");
            buffer.uS(MelmeTroUtils.XmlEscape(value));
            buffer.uS("</" + name + ">\r\n");
          } else {
            buffer.uS(FeedWriterBase.Indent2 + "<" + name + " m:null=\"true\"/>\r\n");
          }
        }
      }
      buffer.uS(FeedWriterBase.Indent1 + "</element>\r\n");
    }

    protected internal void WriteFooter() {
      buffer.uS("</" + title + ">");
    }

    protected internal void SetStatusCode(int status) {
      IDocumentModel document = NullProviderFactory.Create();
      if (document != null) {
        // The status changes only while the current one is below 400, so an earlier error code is
        // never replaced.
        if (document.GetBuffer().a() < 400) {
          document.GetBuffer().r(status);
        }
      }
    }

    /// <summary>
    /// started records whether the header has been written, and count is the number of entries
    /// since the last batch flush.
    /// </summary>
    protected internal bool started = false;
    protected internal int count = 0;
  }
}
