/*
 * Sends HTTP requests built from the connection configuration and routes their responses. Every
 * request method registers this object as the runner's response listener, so received bytes come
 * back through WriteBytes. While a resultReader or rowParser is set, those bytes pass through a
 * UTF-8 TextDecoderWriter and return as characters in WriteChars. Otherwise they accumulate in
 * responseBuffer, which SendRequest and GetText read after the call. Initialize must run first,
 * because the request methods read connectionConfig, sessionProperties and the logging fields it
 * sets. The static helpers build and parse the JSON bodies, column and chunk metadata and session
 * values these requests use.
 */
using System;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
    /// <summary>
    /// Sends requests to the Snowflake REST service and receives their responses.
    /// </summary>
    internal class RestRequestHandler : IRecordWriter, ICharWriter
    {
        /// <summary>
        /// Initializes the handler from the connection configuration.
        /// </summary>
        /// <param name="a">The configuration of the connection.</param>
        protected internal void Initialize(ISchemaEditor a)
        {
            connectionConfig = a;
            sessionProperties = connectionConfig.CreateReadOnlyItem();
            connectionId = connectionConfig.GetMetadataValue("connectionId");
            // Invalid UTF-8 in responses is replaced with "?" only when this metadata value parses
            // strictly as true; otherwise false stands.
            replaceInvalidUtf8 = Utilities.ParseBoolStrict(connectionConfig.GetMetadataValue("ReplaceInvalidUTF8Chars"), false);

            Utilities.CopyItems(a.GetTable(), sessionProperties, false);

            // Logging is set up only when a log file is configured. Otherwise verbosity stays 0
            // and the verbosity >= 3 request logging never runs. Verbosity falls back to 2 when
            // not parsable.
            if (!Utilities.IsNullOrEmpty(sessionProperties.uT("logfile")))
            {
                logFile = sessionProperties.uT("Logfile");
                verbosity = Utilities.ParseIntOrDefault(sessionProperties.uT("Verbosity"), 2);
            }
        }

        /// <summary>
        /// Convert object to JSON-formatted string
        /// </summary>
        /// <param name="a">The object to be converted.</param>
        /// <returns>A JSON-formatted string.</returns>
        public static string SerializeToJson(CountedList a)
        {
            // The list holds alternating keys and values, so an odd count cannot form pairs and is
            // rejected.
            int e = a.GetCount();

            if (e % 2 != 0)
            {
                throw new DetailedException("CoreException", "Invalid input data.");
            }

            TextBuilder l = new TextBuilder();
            l.uS("{");
            int m = 0;
            while (m < a.GetCount())
            {
                string t = (string)a.GetAt(m);
                object v = a.GetAt(m + 1);

                // Each value is written by its type. A nested CountedList recurses into an inner
                // object, a bool becomes true or false, and EmptyResult becomes null. TextHolder
                // text is inserted unquoted as ready-made JSON. Anything else is quoted, and a
                // null reference is written as the quoted text "null".
                if (v is CountedList)
                {
                    l.uS("\"").uS(t).uS("\"").uS(":").uS(SerializeToJson((CountedList)v));
                }
                else if (v is bool)
                {
                    bool aa = (bool)v;
                    l.uS("\"").uS(t).uS("\"").uS(":").uS(aa ? "true" : "false");
                }
                else if (v is EmptyResult)
                {
                    l.uS("\"").uS(t).uS("\"").uS(":").uS("null");
                }
                else if (v is TextHolder)
                {
                    l.uS("\"").uS(t).uS("\"").uS(":").uS(((TextHolder)v).GetText());
                }
                else
                {
                    l.uS("\"").uS(t).uS("\"").uS(":").uS("\"").uS(v == null ? "null" : v.ToString()).uS("\"");
                }

                // m now points at the value just written, and the loop ends once no pair follows
                // it, so no trailing comma appears. With 4 items, pair (0,1) is written, m becomes
                // 1, and since 2 < 4 a comma follows and m becomes 2. After pair (2,3), m is 3 and
                // 4 >= 4 ends the loop. An empty list yields {}.
                m += 1;
                if (m + 1 >= a.GetCount())
                    break;

                l.uS(",");
                m += 1;
            }

            l.uS("}");

            string ab = l.ToString();

            return ab;
        }

        protected internal void ExecuteWithHeaders(string a, QueryContext e, ExecuteCallback l)
        {
            ResultRow m = connectionConfig.CreateReadOnlyItem();
            Utilities.CopyItems(connectionConfig.GetTable(), m, false);

            // Timeout defaults to 60. Only an explicit 0 reaches the platformerrors/Timeout call
            // on m, the row handed to the request.
            int t = Utilities.ParseIntOrDefault(m.uT("Timeout"), 60);
            if (t == 0)
            {
                m.Tn("platformerrors", "Timeout");
            }

            HttpTestRequest v = new HttpTestRequest(m);
            v.SetAuthenticationType("none");
            v.SetUrl(a);

            // Every option name stored in the QueryContext becomes a request header carrying that
            // option's value.
            string[] aa = e.ReadStrings();

            for (int ab = 0; ab < aa.Length; ab++)
            {
                v.AddHeader(aa[ab], e.GetOption(aa[ab]));
            }

            HttpRequestRunner ac = new HttpRequestRunner(v, true);
            ac.SetResponseListener(this);
            // Setting rowParser sends the response bytes from WriteBytes through the decoder to
            // WriteChars and on to this parser, instead of into responseBuffer.
            rowParser = new JsonRowParser(l);

            // The four-argument decoder, given 4096 and "?", is used when replaceInvalidUtf8 is
            // set; the two-argument one otherwise.
            if (replaceInvalidUtf8)
            {
                decoderWriter = new TextDecoderWriter(4096, "utf-8", "?", (ICharWriter)this);
            }
            else
            {
                decoderWriter = new TextDecoderWriter("utf-8", (ICharWriter)this);
            }

            // FilterRule is rethrown unchanged. Every other exception becomes a DetailedException
            // with code CoreException and the original message.
            try
            {
                ac.Get();
                // Flushing after Get pushes characters still held by the decoder to WriteChars
                // before rowParser is cleared.
                decoderWriter.Flush();
            }
            catch (FilterRule ag)
            {
                throw ag;
            }
            catch (System.Exception ad)
            {
                throw new DetailedException("CoreException", Utilities.GetExceptionMessage(ad));
            }
            finally
            {
                // rowParser is cleared in finally, even after a failure, so later responses go
                // back into responseBuffer.
                ac.ResetState();
                rowParser = null;
            }
        }

        /// <summary>
        /// Executes an HTTP post using the specified URL address.
        /// </summary>
        /// <param name="a">HTTP URL address.</param>
        /// <param name="e">The sting to be posted.</param>
        /// <returns>Returns the query results string as the result of the post.</returns>
        protected internal string PostRequest(string a, string e)
        {
            // No token is passed, so the request goes out with Basic authorization.
            string l = SendRequest(a, e, null);

            return l;
        }

        /// <summary>
        /// Executes an HTTP post using the specified URL address.
        /// </summary>
        /// <param name="a">HTTP URL address.</param>
        /// <param name="e">The sting to be posted.</param>
        /// <param name="l">Authentication token.</param>
        /// <returns>Returns the query results string as the result of the post.</returns>
        protected internal string SendRequest(string a, string e, string l)
        {
            // The body is logged only at verbosity 3 or higher, after RedactPasswords masks any
            // PASSWORD value.
            if (verbosity >= 3)
            {
                string m = "[Connection: {0}]\t[Request]\r\n\r\n{1}";
                string t = RedactPasswords(e);

                Logger.Find(logFile)
                  .Log(verbosity, Utilities.FormatWithArgs(m, new string[] { connectionId, t }));
            }

            HttpTestRequest v = new HttpTestRequest(connectionConfig.GetTable());
            v.SetUrl(a);
            v.SetContentType("application/json");
            v.SetAuthorizationHeader("Basic");
            v.SetAccept("application/json");
            v.SetHidingRequest(true);
            // The body set below comes from Compress, which is why this gzip Content-encoding
            // header is added.
            v.AddHeader("Content-encoding", "gzip");
            
            // A non-empty token replaces the Basic authorization set above with a Snowflake Token
            // header.
            if (!Utilities.IsNullOrEmpty(l))
            {
                v.SetAuthorizationHeader("Snowflake Token=\"" + l + "\"");
            }

            HttpRequestRunner aa = new HttpRequestRunner(v, true);
            aa.SetResponseListener(this);
            aa.SetRawBody(Compress(e));

            try
            {
                aa.Post();
            }
            catch (FilterRule ab)
            {
                throw ab;
            }
            catch (System.Exception ac)
            {
                throw new DetailedException("CoreException", Utilities.GetExceptionMessage(ac));
            }
            finally
            {
                aa.ResetState();
            }

            // resultReader and rowParser are null outside the streaming calls, so WriteBytes has
            // collected this response in responseBuffer, which is read here after the runner is
            // reset.
            string ad = this.responseBuffer.TakeTrailingUtf8Char();

            return ad;
        }

        /// <summary>
        /// Performs a Get operation of the HTTP protocol.
        /// </summary>
        /// <param name="a">HTTP URL address.</param>
        protected internal void GetToSink(string a, string e, ResultStreamReader l)
        {
            // The URL is logged at verbosity 3 or higher.
            if (verbosity >= 3)
            {
                string m = "[Connection: {0}]\t[Request] Get [{1}]";

                Logger.Find(logFile)
                  .Log(verbosity, Utilities.FormatWithArgs(m, new string[] { connectionId, a }));
            }

            // With a reader, response text is streamed to it through a fresh decoder. Without one,
            // WriteBytes leaves the bytes in responseBuffer.
            if (l != null)
            {
                resultReader = l;

                if (replaceInvalidUtf8)
                {
                    decoderWriter = new TextDecoderWriter(4096, "utf-8", "?", (ICharWriter)this);
                }
                else
                {
                    decoderWriter = new TextDecoderWriter("utf-8", (ICharWriter)this);
                }
            }

            HttpTestRequest t = new HttpTestRequest(connectionConfig.GetTable());
            t.SetUrl(a);

            // A null token means Basic authorization with a JSON Accept. A token switches to the
            // application/snowflake Accept and a Snowflake Token header.
            if (e == null)
            {
                t.SetAuthorizationHeader("Basic");
                t.SetAccept("application/json");
            }
            else
            {
                t.SetAccept("application/snowflake");
                t.SetAuthorizationHeader("Snowflake Token=\"" + e + "\"");
            }

            HttpRequestRunner v = new HttpRequestRunner(t);
            v.SetResponseListener(this);

            try
            {
                v.Get();
                // Only the streaming case created a decoder for this call, so only it is flushed.
                if (l != null)
                {
                    decoderWriter.Flush();
                }
            }
            catch (FilterRule aa)
            {
                throw aa;
            }
            catch (System.Exception ab)
            {
                throw new DetailedException("CoreException", Utilities.GetExceptionMessage(ab));
            }
            finally
            {
                v.ResetState();
                // resultReader is cleared even on failure, so later responses are not pushed to a
                // finished reader.
                resultReader = null;
            }
        }

        /// <summary>
        /// Performs a Post operation of the HTTP protocol.
        /// </summary>
        /// <param name="a">HTTP URL address.</param>
        /// <param name="e">The string to be posted.</param>
        protected internal void PostToSink(string a, string e, string l, ResultStreamReader m)
        {
            // At verbosity 3 or higher, the posted body e is logged.
            if (verbosity >= 3)
            {
                string t = "[Connection: {0}]\t[Request] Post [{1}]";

                Logger.Find(logFile)
                  .Log(verbosity, Utilities.FormatWithArgs(t, new string[] { connectionId, e }));
            }

            if (m != null)
            {
                resultReader = m;

                if (replaceInvalidUtf8)
                {
                    decoderWriter = new TextDecoderWriter(4096, "utf-8", "?", (ICharWriter)this);
                }
                else
                {
                    decoderWriter = new TextDecoderWriter("utf-8", (ICharWriter)this);
                }
            }

            HttpTestRequest v = new HttpTestRequest(connectionConfig.GetTable());
            v.SetUrl(a);
            v.SetContentType("application/json");
            v.AddHeader("Content-encoding", "gzip");

            // Token handling matches GetToSink: a null token gives Basic with JSON, and a token
            // gives application/snowflake with a Snowflake Token header.
            if (l == null)
            {
                v.SetAuthorizationHeader("Basic");
                v.SetAccept("application/json");
            }
            else
            {
                v.SetAccept("application/snowflake");
                v.SetAuthorizationHeader("Snowflake Token=\"" + l + "\"");
            }

            HttpRequestRunner aa = new HttpRequestRunner(v);
            aa.SetResponseListener(this);
            // The body is sent compressed, matching the gzip Content-encoding header added above.
            aa.SetRawBody(Compress(e));

            try
            {
                aa.Post();
                if (m != null)
                {
                    decoderWriter.Flush();
                }
            }
            catch (FilterRule ab)
            {
                throw ab;
            }
            catch (System.Exception ac)
            {
                throw new DetailedException("CoreException", Utilities.GetExceptionMessage(ac));
            }
            finally
            {
                aa.ResetState();
                resultReader = null;
            }
        }

        /// <summary>
        /// Performs a Get operation of the HTTP protocol and returns the response text.
        /// </summary>
        /// <param name="a">HTTP URL address.</param>
        protected internal string GetText(string a)
        {
            HttpTestRequest e = new HttpTestRequest(connectionConfig.GetTable());
            e.SetUrl(a);
            // Accepts any content type and sets no authorization of its own. The response is
            // returned from responseBuffer as in SendRequest.
            e.SetAccept("*/*");

            HttpRequestRunner l = new HttpRequestRunner(e, false);
            l.SetResponseListener(this);

            try
            {
                l.Get();
            }
            catch (FilterRule m)
            {
                throw m;
            }
            catch (System.Exception t)
            {
                throw new DetailedException("CoreException", Utilities.GetExceptionMessage(t));
            }
            finally
            {
                l.ResetState();
            }

            string v = this.responseBuffer.TakeTrailingUtf8Char();

            return v;
        }

        protected internal void AbortRequest(string a, string e)
        {
            // a is the request id to cancel and e its SQL text; both go in the JSON body, while
            // the URL carries a newly generated GUID as its own requestId.
            TextBuilder l = new TextBuilder();
            string m = sessionProperties.uT("url");

            // The session url must be non-empty for this index. A slash is added when missing, so
            // the abort path joins onto it.
            if (m[m.Length - 1] != '/')
            {
                m += "/";
            }

            l.uS(m).uS("queries/v1/abort-request").uS("?");
            l.uS("requestId=").uS(System.Guid.NewGuid().ToString());

            CountedList t = new CountedList();
            t.Add((object)"sqlText");
            t.Add((object)e);
            t.Add((object)"requestId");
            t.Add((object)a);
            string v = SerializeToJson(t);

            // Sent through SendRequest with the _sessiontoken value, so it carries a Snowflake
            // Token header.
            string aa = SendRequest(l.ToString(), v, sessionProperties.uT("_sessiontoken"));

            JsonNode2 ab = new JsonNode2();
            ab.W(aa);
            ab.d(true);
            ab.H();
            // The success check uses the path /json/success. Unless that text parses strictly as
            // true, the text at /json/message becomes the exception message.
            ab.s("/json/success");

            if (!Utilities.ParseBoolStrict(ab.K(), false))
            {
                ab.s("/json/message");
                throw new DetailedException("CoreException", ab.K());
            }

            // A cancellation is logged at level 2 only when a log file is configured.
            if (!Utilities.IsNullOrEmpty(logFile))
            {
                Logger.Find(logFile)
                  .LogFormat(2, "[Connection: {0}] Query '{1}' has canceled.", new string[] { connectionId, e });
            }
        }

        protected internal static void SaveSession(string a, EvdeFen.Sql.IDataConnection e, ResultRow l, long m)
        {
            // The row FetchResponse returns for a is extended with the login time m and the tokens
            // and validity periods from l, then sent back under a. These underscored key names are
            // the ones IsTokenExpired and AbortRequest read from sessionProperties.
            SessionConnection t = new SessionConnection(e);
            ResultRow v = t.FetchResponse(a);

            v.Tn("_sessionlogintime", string.Concat(m));
            v.Tn("_sessiontoken", l.uT("data.sessionToken"));
            v.Tn("_validityinseconds", l.uT("data.validityInSecondsST"));
            v.Tn("_mastertoken", l.uT("data.masterToken"));
            v.Tn("_mastervalidityinseconds", l.uT("data.validityInSecondsMT"));

            t.SendRequest(a, v);
        }

        public static TransferOptions ParseColumnInfo(ResultRow a)
        {
            TransferOptions e = new TransferOptions();

            // Maps metadata onto TransferOptions as the names stand. name, database, schema and
            // table, with double quotes removed, fill Url, Query, Format and Separator, and type
            // fills Path.
            e.Url = Utilities.ReplaceIfNotEmpty(a.uT("name"), "\"", "");
            e.Query = Utilities.ReplaceIfNotEmpty(a.uT("database"), "\"", "");
            e.Format = Utilities.ReplaceIfNotEmpty(a.uT("schema"), "\"", "");
            e.Separator = Utilities.ReplaceIfNotEmpty(a.uT("table"), "\"", "");
            e.Path = a.uT("type");

            // Each numeric field below is applied only when present and not the literal text null;
            // otherwise the TransferOptions default stays. byteLength fills RowCount, scale
            // ChunkSize, length ChunkIndex, nullable IsCompressed (true when unparsable) and
            // precision Timeout.
            string l = a.uT("byteLength");
            if (!Utilities.IsNullOrEmpty(l) && !Utilities.EqualsIgnoreCase(l, "null"))
            {
                e.RowCount = Utilities.ParseIntOrDefault(a.uT("byteLength"), 0);
            }

            string m = a.uT("scale");
            if (!Utilities.IsNullOrEmpty(m) && !Utilities.EqualsIgnoreCase(m, "null"))
            {
                e.ChunkSize = Utilities.ParseIntOrDefault(a.uT("scale"), 0);
            }

            string t = a.uT("length");
            if (!Utilities.IsNullOrEmpty(t) && !Utilities.EqualsIgnoreCase(t, "null"))
            {
                e.ChunkIndex = Utilities.ParseIntOrDefault(a.uT("length"), 0);
            }

            string v = a.uT("nullable");
            if (!Utilities.IsNullOrEmpty(v) && !Utilities.EqualsIgnoreCase(v, "null"))
            {
                e.IsCompressed = Utilities.ParseBoolStrict(a.uT("nullable"), true);
            }

            string aa = a.uT("precision");
            if (!Utilities.IsNullOrEmpty(aa) && !Utilities.EqualsIgnoreCase(aa, "null"))
            {
                e.Timeout = Utilities.ParseIntOrDefault(a.uT("precision"), 0);
            }

            TransferOptions ab = e;

            return ab;
        }

        public static ChunkInfo ParseChunkInfo(ResultRow a)
        {
            ChunkInfo e, l;

            // A row without a url yields null. Otherwise rowCount fills Size, compressedSize Count
            // and uncompressedSize Offset, each 0 when not parsable.
            if (Utilities.IsNullOrEmpty(a.uT("url")))
            {
                l = null;
            }
            else
            {
                e = new ChunkInfo();
                e.Url = a.uT("url");
                e.Size = Utilities.ParseIntOrDefault(a.uT("rowCount"), 0);
                e.Count = Utilities.ParseIntOrDefault(a.uT("compressedSize"), 0);
                e.Offset = Utilities.ParseIntOrDefault(a.uT("uncompressedSize"), 0);

                l = e;
            }

            return l;
        }

        public static string EncodeToken(string a)
        {
            ProcessorWrapper e = new ProcessorWrapper();

            // The result is always the input with "~" appended. The ProcessorWrapper is configured
            // with a and that string, then flushed, closed and disposed before returning.
            string l = a + "~";

            e.SetLevel(4);
            e.SetOption(0);
            e.SetLabel(a);
            e.SetName(l);
            e.Flush();
            e.Close();
            e.Dispose();

            string m = l;

            return m;
        }

        protected internal CountedList BuildQueryBody(ResultRow a)
        {
            CountedList e = new CountedList();
            CountedList l = new CountedList();
            CountedList m = new CountedList();

            // A non-empty binding is taken as ready-made JSON and skips the per-parameter
            // bindings.
            string t = a.uT("sqltext");
            string v = a.uT("binding");
            string aa = a.uT("stagepath");

            if (Utilities.IsNullOrEmpty(v))
            {
                // ab, from uF on parametertype, bounds the loop, and each index ac becomes binding
                // key ac+1 holding a type/value object. Two parameters yield {"1": {"type": ...,
                // "value": ...}, "2": {...}}. A value spelled null in any case is sent as JSON
                // null.
                int ab = a.uF("parametertype");

                for (int ac = 0; ac < ab; ac++)
                {
                    string ad = a.TX("parametertype", ac);
                    string ae = a.TX("parametervalue", ac);

                    CountedList af = new CountedList();
                    af.Add((object)"type");
                    af.Add((object)ad);

                    if (Utilities.EqualsIgnoreCase(ae, "null"))
                    {
                        af.Add((object)"value");
                        af.Add((object)new EmptyResult());
                    }
                    else
                    {
                        af.Add((object)"value");
                        af.Add((object)ae);
                    }

                    l.Add((object)Utilities.IntToString(ac + 1));
                    l.Add((object)af);
                }

                // With no parameters, query_timeout 0 is added to the parameters object.
                if (ab <= 0)
                {
                    m.Add((object)"query_timeout");
                    m.Add((object)"0");
                }

                if (!Utilities.IsNullOrEmpty(aa))
                {
                    m.Add((object)"NEW_SQL_FORMAT");
                    m.Add((object)"True");
                }

                // An empty binding list is sent as bindings null rather than as an empty object.
                if (l.GetCount() > 0)
                {
                    e.Add((object)"bindings");
                    e.Add((object)l);
                }
                else
                {
                    e.Add((object)"bindings");
                    e.Add((object)new EmptyResult());
                }
            }
            else
            {
                e.Add((object)"bindings");
                // Wrapped in TextHolder so SerializeToJson inserts the binding text unquoted.
                e.Add((object)new TextHolder(v));
            }

            // describeOnly is added as the string true or false, not a bool, so SerializeToJson
            // writes it quoted.
            e.Add((object)"describeOnly");

            if (Utilities.ParseBoolStrict(a.uT("describeonly"), false))
            {
                e.Add((object)"true");
            }
            else
            {
                e.Add((object)"false");
            }

            if (!Utilities.IsNullOrEmpty(aa))
            {
                e.Add((object)"bindStage");
                e.Add((object)aa);
            }

            // parameters is always present, as {} when nothing was added, and describedJobId is
            // always null.
            e.Add((object)"parameters");
            e.Add((object)m);
            e.Add((object)"describedJobId");
            e.Add((object)new EmptyResult());
            e.Add((object)"sqlText");
            e.Add((object)t);
            e.Add((object)"sequenceId");
            e.Add((object)a.uT("sequenceid"));

            CountedList ag = e;

            return ag;
        }

        protected internal bool IsTokenExpired()
        {
            // Times are in milliseconds. A missing login time counts as 0, which makes the token
            // report expired at once.
            long a = Utilities.ParseLongOrDefault(sessionProperties.uT("_sessionlogintime"), 0L);
            int e = Utilities.ParseIntOrDefault(sessionProperties.uT("_validityinseconds"), 3600) * 1000;
            int l = Utilities.ParseIntOrDefault(sessionProperties.uT("_mastervalidityinseconds"), 14440) * 1000;
            // Each deadline falls at 90% of its validity after login. The default 3600 s gives
            // 3,600,000 - 360,000 = 3,240,000 ms, so the session token counts as expired 54
            // minutes after login. The master default of 14440 s gives 12,996,000 ms.
            long m = a + (e - e / 10);
            long t = a + (l - l / 10);
            long v = SystemUtil.GetUnixTimeMilliseconds();

            bool aa;

            // Passing either deadline is enough to report expiry.
            if (v > m || v > t)
            {
                aa = true;
            }
            else
            {
                aa = false;
            }

            return aa;
        }

        protected internal bool IsTemporalType(string a)
        {
            bool e;

            // Returns true only when a is none of the five temporal type names that
            // TemporalValueConverter.Create handles, and false for those five.
            if (!Utilities.EqualsIgnoreCase(a, "date") && !Utilities.EqualsIgnoreCase(a, "timestamp_ntz") && !Utilities.EqualsIgnoreCase(a, "timestamp_ltz") && !Utilities.EqualsIgnoreCase(a, "timestamp_tz") && !Utilities.EqualsIgnoreCase(a, "time"))
            {
                e = true;
            }
            else
            {
                e = false;
            }

            return e;
        }

        /// <summary>
        /// Compressed with gzip.
        /// </summary>
        /// <param name="a">The string to compressed.</param>
        /// <returns>The compresed strings.</returns>
        private byte[] Compress(string a)
        {
            byte[] e;
            ByteBuffer l;
            byte[] m;

            // One ProcessorWrapper is kept across calls; each later call closes it before it is
            // attached to a new buffer.
            if (gzipEncoder == null)
            {
                gzipEncoder = new ProcessorWrapper();
            }
            else
            {
                gzipEncoder.Close();
            }

            // The UTF-8 bytes are written at level 4 through the wrapper into a fresh ByteBuffer
            // and flushed. The buffer's h() result becomes the request body.
            e = Utilities.GetUtf8Bytes(a);
            l = new ByteBuffer();

            gzipEncoder.SetLevel(4);
            gzipEncoder.SetOption(0);
            gzipEncoder.Attach((System.IO.Stream)(StreamWrapper)l);
            gzipEncoder.Write(e, 0, e.Length);
            gzipEncoder.Flush();

            m = l.h();

            return m;
        }

        private string RedactPasswords(string a)
        {
            // Matches a "PASSWORD" key in any case whose quoted value runs to a closing quote
            // followed by a comma or brace, and replaces the pair. For example, {"password":
            // "abc"} becomes {"PASSWORD": "******"}.
            System.Text.RegularExpressions.Regex e = new System.Text.RegularExpressions.Regex(passwordPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            string l = e.Replace(a, passwordReplacement);

            return l;
        }

        /// <summary>
        /// Listener callbacks this handler ignores; only OnHeader, WriteBytes and WriteChars act.
        /// </summary>
        public void OnStatusText(int a, string e)
        {
            // do nothing
        }

        public void OnNamedInt(string a, int e, string l)
        {
            // do nothing
        }

        public void OnIndexedText(int a, string e)
        {
            // do nothing
        }

        public void OnIndex(int a)
        {
            // do nothing
        }

        public void OnIndexedValue(int a, string e)
        {
            // do nothing
        }

        /// <summary>
        /// Occurs when a value of the specified HTTP header has been received.
        /// </summary>
        public void OnHeader(string a, string e)
        {
            // Only the Content-Type header is used, and only while a streaming reader is attached;
            // that reader then receives it through PushText.
            if (Utilities.EqualsIgnoreCase(a, "Content-Type"))
            {
                if (resultReader != null)
                {
                    resultReader.PushText(e);
                }
            }
        }

        public void OnTripleText(int a, string e, string l)
        {
            // do nothing
        }

        public void OnFlagArray(string a, bool[] e)
        {
            // do nothing
        }

        public void OnFileMetadata(byte[] a, string e, string l, string m, bool[] t)
        {
            // do nothing
        }

        public void OnText(string a)
        {
            // do nothing
        }

        public void OnColumnMetadata(string a, string e, string l, string m, string t, bool v)
        {
            // do nothing
        }

        public void OnCode(int a)
        {
            // do nothing
        }

        public void OnNamedTriple(string a, int e, string l)
        {
            // do nothing
        }

        /// <summary>
        /// Occurs when actual data is received.
        /// </summary>
        public void WriteBytes(int a, byte[] e, int l, int m)
        {
            // Only data with a equal to 1 is handled; other values of a are dropped.
            if (a == 1)
            {
                try
                {
                    // During a streaming call the bytes are decoded into characters for
                    // WriteChars. Otherwise they are kept raw in responseBuffer for SendRequest
                    // and GetText.
                    if (resultReader != null || rowParser != null)
                    {
                        decoderWriter.Write(e, l, m);
                    }
                    else
                    {
                        this.responseBuffer.Append(e, l, m);
                    }
                }
                catch (DetailedException t)
                {
                    // Failures are stored in lastError instead of escaping the callback.
                    // Exceptions other than DetailedException are wrapped with code 4500.
                    lastError = t;
                }
                catch (System.Exception v)
                {
                    lastError = new DetailedException("4500", Utilities.GetExceptionMessage(v));
                }
            }
        }

        public void WriteChars(char[] a, int e, int l)
        {
            // When both targets are set, resultReader takes precedence over rowParser.
            if (resultReader != null)
            {
                resultReader.PushChars(a, e, l);
            }
            else if (rowParser != null)
            {
                rowParser.Write(a, e, l);
            }
        }

        static RestRequestHandler()
        {
            passwordReplacement = "\"PASSWORD\": \"******\"";
            passwordPattern = "\"{1}PASSWORD\"{1}\\s*:{1}\\s*\"{1}.+\"{1}(?=\\s*[,}])";
            // Single-entry path lists; the message path is the one AbortRequest reads on failure.
            messagePaths = new string[] { "/json/message" };
            codePaths = new string[] { "/json/code" };
        }

        private bool replaceInvalidUtf8 = false;
        /// <summary>
        /// Collects raw response bytes whenever neither resultReader nor rowParser is set.
        /// </summary>
        protected internal ByteBuffer5 responseBuffer = new ByteBuffer5();
        protected internal DetailedException lastError = null;
        /// <summary>
        /// resultReader and rowParser are set only for the duration of GetToSink/PostToSink and
        /// ExecuteWithHeaders, and are cleared in their finally blocks.
        /// </summary>
        private ResultStreamReader resultReader;
        private TextDecoderWriter decoderWriter;
        private JsonRowParser rowParser;
        private int verbosity;
        protected internal string logFile;
        /// <summary>
        /// Reused by Compress across requests.
        /// </summary>
        protected internal ProcessorWrapper gzipEncoder;
        protected internal ResultRow sessionProperties;
        protected internal ISchemaEditor connectionConfig;
        protected internal string connectionId;
        protected internal static string passwordReplacement;
        protected internal static string passwordPattern;
        public static string[] messagePaths;
        public static string[] codePaths;
    }
}
