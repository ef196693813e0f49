/*
 * Decides whether an HTTP error response body matches a configured retry rule and builds an error
 * code and message from it. The constructor takes the charset and a JSON or XML reader from the
 * content type and loads three path lists from the settings. ParseResponse decodes the bytes into
 * that reader and runs three passes: rules, then code paths, then message paths. The message
 * builder, seenMessages and errorCode persist across calls on one instance, so repeated parses add
 * to the same text and reuse an earlier code. MapStatusCode stands apart and maps gateway and
 * rate-limit statuses directly.
 */
using System;
namespace SqlFunctions {
    internal class ResponseProcessor {
        private string charset = "utf-8";
        private MetadataAdapter xmlReader = null;
        private LineTextSession jsonReader = null;
        protected internal GrowList<string> primaryUrls;
        private string errorCode = null;
        protected internal GrowList<string> fallbackUrls;
        protected internal GrowList<FilterCondition2> results;
        /// <summary>
        /// Holds texts already appended, across calls as well, so the same message is never added
        /// twice.
        /// </summary>
        internal GrowList<string> seenMessages = new GrowList<string>();
        private bool concatenateText = false;
        /// <summary>
        /// A part beginning with charset is split on = and, only when exactly two pieces result,
        /// the second becomes the charset. The last such part wins, so a part like
        /// charset=iso-8859-1 yields iso-8859-1. The match is case-sensitive, so Charset= leaves
        /// the utf-8 default in place.
        /// </summary>
        public ResponseProcessor(string contentType, HttpRequestSettings settings) {
            if (!StringUtil.IsNullOrEmpty(contentType)) {
                string[] parts = StringUtil.Split(contentType, true, ";");
                string contentCharset = null;
                for (int j = 0; j < parts.Length; j++) {
                    if (parts[j].StartsWith("charset")) {
                        string[] pair = StringUtil.Split(parts[j], true, "=");
                        if (pair.Length == 2) {
                            contentCharset = pair[1];
                        }
                    }
                }
                if (!StringUtil.IsNullOrEmpty(contentCharset)) {
                    charset = contentCharset;
                }
                // JSON is tested first, so a type mentioning both picks the JSON reader. A type
                // mentioning neither leaves both readers null, and ParseResponse then returns
                // null.
                if (contentType.IndexOf("json") > -1) {
                    jsonReader = new LineTextSession();
                    jsonReader.SetFlag(true);
                    jsonReader.Translate("CacheContent=False");
                    jsonReader.Translate("Charset=" + charset);
                } else if (contentType.IndexOf("xml") > -1) {
                    xmlReader = new MetadataAdapter();
                    xmlReader.SetSchemaMode(true);
                    xmlReader.ResolveAlias("CacheContent=False");
                    xmlReader.ResolveAlias("Charset=" + charset);
                }
            }
            ApplySettings(settings);
        }
        public string GetMessage() {
            return message.ToString();
        }
        /// <summary>
        /// Any exception from decoding, loading or matching also yields null, so null covers both
        /// no matching rule and failure.
        /// </summary>
        public FilterCondition2 ParseResponse(byte[] data, int offset, int count) {
            try {
                string text = StringUtil.DecodeBytes(data, offset, count, charset);
                if (jsonReader != null) {
                    jsonReader.SetKey(text);
                } else if (xmlReader != null) {
                    xmlReader.RemoveEntry(text);
                } else {
                    return null;
                }
                return ParseContent();
            } catch (Exception) {
                return null;
            }
        }
        /// <summary>
        /// For example, 503 gives code 503 with Service Unavailable, while any unlisted status such
        /// as 500 gives null.
        /// </summary>
        public FilterCondition2 MapStatusCode(int statusCode) {
            FilterCondition2 result = null;
            if (statusCode == 429) {
                result = new FilterCondition2("429", "Too many requests");
            } else if (statusCode == 502) {
                result = new FilterCondition2("502", "Bad Gateway");
            } else if (statusCode == 503) {
                result = new FilterCondition2("503", "Service Unavailable");
            } else if (statusCode == 504) {
                result = new FilterCondition2("504", "Gateway Timeout");
            } else if (statusCode == 524) {
                result = new FilterCondition2("524", "A Timeout Occurred");
            }
            return result;
        }
        private FilterCondition2 ParseContent() {
            if (jsonReader != null) {
                return ParseJson();
            }
            if (xmlReader != null) {
                return ParseXml();
            }
            return null;
        }
        /// <summary>
        /// The first rule whose path exists and whose trimmed value satisfies it wins. CONTAINS (in
        /// any case) tests for a substring of GetColumn; anything else needs exact, case-sensitive
        /// equality.
        /// </summary>
        private FilterCondition2 ParseJson() {
            FilterCondition2 match = null;
            for (int c = 0; c < results.Size(); c++) {
                FilterCondition2 rule = results.Get(c);
                if (jsonReader.TryMatch(rule.GetValue())) {
                    ((TextSession)jsonReader).SetKey(rule.GetValue());
                    string text = StringUtil.TrimText(jsonReader.GetRaw(), true);
                    if (StringUtil.EqualsIgnoreCase(rule.GetComparison(), "CONTAINS")) {
                        if (text.Contains(rule.GetColumn())) {
                            match = rule;
                            break;
                        }
                    } else if (text.Equals(rule.GetColumn())) {
                        match = rule;
                        break;
                    }
                }
            }
            // A value is ignored when GetLength returns 5. Each code found is put at the front of
            // the message and overwrites errorCode, so codes E1 then E2 give "[E2] [E1] " with
            // errorCode E2.
            for (int c = 0; c < primaryUrls.Size(); c++) {
                string path = primaryUrls.Get(c);
                if (jsonReader.TryMatch(path)) {
                    ((TextSession)jsonReader).SetKey(path);
                    string code = jsonReader.GetLength() == 5 ? null : StringUtil.TrimText(jsonReader.GetRaw(), true);
                    if (!StringUtil.IsNullOrEmpty(code)) {
                        if (message.Length() > 0) {
                            message.Insert(0, "[" + code + "] ");
                        } else {
                            message.Append("[" + code + "] ");
                        }
                        errorCode = code;
                    }
                }
            }
            // An empty value falls back to text found below the path. Each new text gets ". "
            // appended, or only " " if it already ends with a full stop, so Timeout becomes
            // "Timeout. ".
            for (int c = 0; c < this.fallbackUrls.Size(); c++) {
                string path = this.fallbackUrls.Get(c);
                if (jsonReader.TryMatch(path)) {
                    ((TextSession)jsonReader).SetKey(path);
                    string text = StringUtil.TrimText(jsonReader.GetRaw(), true);
                    if (StringUtil.IsNullOrEmpty(text)) {
                        text = concatenateText ? CollectText(jsonReader) : FindFirstText(jsonReader);
                    }
                    if (!StringUtil.IsNullOrEmpty(text) && !seenMessages.Contains(text)) {
                        message.Append(text + (text.EndsWith(".") ? " " : ". "));
                        seenMessages.Add(text);
                    }
                }
            }
            // The code and message passes run even when no rule matched, so message text still
            // builds up while null is returned.
            if (match == null) {
                return null;
            }
            // A code read from the body takes precedence; otherwise the matched rule's source is
            // used. CopyFrom then carries the rule's other fields over.
            string resultCode = errorCode;
            if (StringUtil.IsNullOrEmpty(resultCode)) {
                resultCode = match.GetSource();
            }
            FilterCondition2 result = new FilterCondition2(resultCode, message.ToString());
            result.CopyFrom(match);
            return result;
        }
        /// <summary>
        /// Walks children depth-first by 1-based index, descending where a child has no direct
        /// text, and stops at the first non-empty text. The base path is restored so the caller's
        /// position is unchanged; null results when nothing is found.
        /// </summary>
        private static string FindFirstText(LineTextSession reader) {
            string text = null;
            string basePath = reader.GetKey();
            for (int f = 0; f < reader.GetCount(); f++) {
                ((TextSession)reader).SetKey(basePath + "/[" + (f + 1) + "]");
                if (!StringUtil.IsNullOrEmpty(reader.GetRaw())) {
                    text = reader.GetRaw();
                } else {
                    text = FindFirstText(reader);
                }
                if (!StringUtil.IsNullOrEmpty(text)) {
                    break;
                }
            }
            ((TextSession)reader).SetKey(basePath);
            return text;
        }
        /// <summary>
        /// Uses the same traversal but joins every leaf text, each followed by a space, so leaves a
        /// and b give "a b ".
        /// </summary>
        private static string CollectText(LineTextSession reader) {
            SqlTextBuilder builder = new SqlTextBuilder();
            string basePath = reader.GetKey();
            int count = reader.GetCount();
            for (int j = 0; j < count; j++) {
                ((TextSession)reader).SetKey(basePath + "/[" + (j + 1) + "]");
                if (!StringUtil.IsNullOrEmpty(reader.GetRaw())) {
                    builder.Append(reader.GetRaw()).Append(" ");
                } else {
                    builder.Append(CollectText(reader));
                }
            }
            ((TextSession)reader).SetKey(basePath);
            return builder.ToString();
        }
        /// <summary>
        /// Same three passes as ParseJson, except that values go through Clean rather than TrimText
        /// and paths may name an attribute.
        /// </summary>
        private FilterCondition2 ParseXml() {
            FilterCondition2 match = null;
            for (int c = 0; c < results.Size(); c++) {
                FilterCondition2 rule = results.Get(c);
                if (xmlReader.HasEntry(rule.GetValue())) {
                    xmlReader.SetPattern(rule.GetValue());
                    string text = StringUtil.TrimText(xmlReader.GetIdentifierQuote(), true);
                    if (StringUtil.EqualsIgnoreCase(rule.GetComparison(), "CONTAINS")) {
                        if (text.Contains(rule.GetColumn())) {
                            match = rule;
                            break;
                        }
                    } else if (text.Equals(rule.GetColumn())) {
                        match = rule;
                        break;
                    }
                }
            }
            for (int c = 0; c < primaryUrls.Size(); c++) {
                string path = primaryUrls.Get(c);
                string element = path;
                string attribute = null;
                // A path like error@code splits into element error and attribute code. An @ in
                // last place is not split, so the whole path is used as the element.
                if (path.IndexOf('@') > -1 && path.IndexOf('@') < path.Length - 1) {
                    element = StringUtil2.Substring(path, 0, path.IndexOf('@'));
                    attribute = StringUtil2.SubstringFrom(path, path.IndexOf('@') + 1);
                }
                if (xmlReader.HasEntry(element)) {
                    xmlReader.SetPattern(element);
                    string code = "";
                    if (attribute != null) {
                        code = StringUtil.Clean(xmlReader.ResolveName(attribute));
                    } else {
                        code = StringUtil.Clean(xmlReader.GetIdentifierQuote());
                    }
                    if (!StringUtil.IsNullOrEmpty(code)) {
                        if (message.Length() > 0) {
                            message.Insert(0, "[" + code + "] ");
                        } else {
                            message.Append("[" + code + "] ");
                        }
                        errorCode = code;
                    }
                }
            }
            for (int c = 0; c < this.fallbackUrls.Size(); c++) {
                string path = this.fallbackUrls.Get(c);
                // The @ test lets attribute paths through even though the full path is not itself
                // an entry; the element is then checked separately.
                if (xmlReader.HasEntry(path) || path.IndexOf('@') > -1) {
                    string element = path;
                    string attribute = null;
                    if (path.IndexOf('@') > -1 && path.IndexOf('@') < path.Length - 1) {
                        element = StringUtil2.Substring(path, 0, path.IndexOf('@'));
                        attribute = StringUtil2.SubstringFrom(path, path.IndexOf('@') + 1);
                    }
                    if (xmlReader.HasEntry(element)) {
                        xmlReader.SetPattern(element);
                        string text = "";
                        if (attribute != null) {
                            text = StringUtil.Clean(xmlReader.ResolveName(attribute));
                        } else {
                            text = StringUtil.Clean(xmlReader.GetIdentifierQuote());
                        }
                        if (!StringUtil.IsNullOrEmpty(text) && !seenMessages.Contains(text)) {
                            message.Append(text + (text.EndsWith(".") ? " " : ". "));
                            seenMessages.Add(text);
                        }
                    }
                }
            }
            if (match == null) {
                return null;
            }
            string resultCode = errorCode;
            if (StringUtil.IsNullOrEmpty(resultCode)) {
                resultCode = match.GetSource();
            }
            FilterCondition2 result = new FilterCondition2(resultCode, message.ToString());
            result.CopyFrom(match);
            return result;
        }
        private void ApplySettings(HttpRequestSettings settings) {
            primaryUrls = settings.ErrorCodePaths();
            this.fallbackUrls = settings.ErrorMessagePaths();
            results = settings.ErrorRetryRules();
        }
        /// <summary>
        /// The field initializer runs before the constructor body, so the builder exists before any
        /// parse.
        /// </summary>
        private SqlTextBuilder message = new SqlTextBuilder();
        protected internal static readonly string ServerErrorCode = "500";
    }
}
