/*
 * Sends one HTTP request per call through a pooled session object, configures that session from an
 * HttpRequestSettings instance, and turns the session's callbacks into status, headers, cookies,
 * log output and exceptions. Each public verb method goes through Execute, which times Send and
 * then always clears the sinks and returns the connection to the pool. Send either hands the body
 * to a RequestValidator or fills in the session from the settings, picks the method and runs it.
 * During the transfer, the internal Notify methods forward each event to whichever sink is set,
 * record status, headers and cookies, and drive the request and response MessageBuffers.
 * CheckResponse and ThrowError then map status codes and error text onto FilterCondition2,
 * InternalError, LogException or MessageException; the per-request state they share is reset at
 * the start of each Send.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
    /// <summary>
    /// Holds state for one request at a time: connection, session, sinks and the status fields are
    /// overwritten by every Send, so one instance must not run two requests at once.
    /// </summary>
    internal class HttpRequestEngine
    {
        /// <summary>
        /// Multipart boundary token; the static boundaryBytes field holds it with two leading
        /// dashes, and it is also written, quoted, into the multipart Content-Type.
        /// </summary>
        private const string Boundary = "####CData.IHttpService.Boundary.CData.IHttpService####";

        /// <summary>
        /// Created only when the settings name an attach file; it receives every data chunk through
        /// HandleData and the headers through LogEnd.
        /// </summary>
        private RequestRecorder recorder;
        /// <summary>
        /// Created only when there is no attach file and PostData is non-empty; when it is set,
        /// Send skips the direct session setup and lets the validator drive the request.
        /// </summary>
        private RequestValidator validator;
        /// <summary>
        /// Set from the request buffer's encoding mode in ConfigureLogging; when true, chunk
        /// redaction and ReplaceLog are skipped because the logged body is hex, not text.
        /// </summary>
        private bool requestIsBinary;
        /// <summary>
        /// Starts false for each logged request and is switched on by LogStart when the response
        /// Content-Type is not a text type.
        /// </summary>
        private bool responseIsBinary;
        /// <summary>
        /// Filled by LogEnd from the response processor and by ThrowError; the validator path in
        /// Send turns a non-empty value into a thrown error.
        /// </summary>
        private string errorMessage;
        private ResponseProcessor responseProcessor;
        /// <summary>
        /// Set when LogStart has written the request line, so the catch block in Send does not log
        /// the same request line a second time with the error.
        /// </summary>
        private bool requestLogged;
        /// <summary>
        /// Kept false after a 301 or 302 so that CheckResponse runs again for the response that
        /// follows the redirect.
        /// </summary>
        private bool responseChecked;
        /// <summary>
        /// Set by Send when the session throws a ClientException, so ReleaseConnection discards the
        /// connection instead of returning it to the pool.
        /// </summary>
        private bool discardConnection;

        /// <summary>
        /// Takes the session-reuse flag from the settings themselves.
        /// </summary>
        public HttpRequestEngine(HttpRequestSettings options) : this(options, options.UseSession())
        {
        }

        private HttpConnection connection = null;
        /// <summary>
        /// Null whenever no pooled connection is held; EnsureSession uses null to decide whether to
        /// acquire and configure a new one.
        /// </summary>
        private DefaultMailSession session = null;
        /// <summary>
        /// Wraps this engine and is handed to the connection when the session is configured, and to
        /// the validator in Send.
        /// </summary>
        private ForwardingCacheWriter cacheWriter = null;
        /// <summary>
        /// At most one of the two sinks is set at a time through the setters; Execute and
        /// ResetState clear both after each request.
        /// </summary>
        private CacheWriterBase primarySink = null;
        private ConnectorBase secondarySink = null;
        /// <summary>
        /// Used to turn requestData, multipart text and query strings into bytes; overwritten from
        /// the settings by ConfigureCharset and EnsureSession.
        /// </summary>
        private string charset = "utf-8";
        /// <summary>
        /// Holds the text body, or a path passed to LoadFile; it is used as the body only when
        /// requestBody is null.
        /// </summary>
        private string requestData = null;
        private byte[] requestBody = null;
        private bool encodeSensitivePostData = false;
        private bool encodeSensitiveAttributes = false;
        /// <summary>
        /// Raw bytes appended after the form parts in BuildUploadBody; empty by default, so the
        /// upload body then holds only the boundary, parts and closing bytes.
        /// </summary>
        private byte[] attachmentData = new byte[0];
        /// <summary>
        /// Form fields shared by BuildPostBody, BuildUploadBody and the query-string branch of
        /// POST.
        /// </summary>
        private IList<MultipartPart> parts = new RecordList<MultipartPart>();
        private RecordList<string> sensitiveUrlParams = null;
        private RecordList<string> sensitiveResponseAttributes = null;
        /// <summary>
        /// Only an explicit true hides the request or response body from the log; null and false
        /// both allow logging.
        /// </summary>
        private bool? hideRequest = null;
        private bool? hideResponse = null;
        private string requestId = null;
        private string connectionId = null;
        /// <summary>
        /// The two buffers exist only when verbosity was at least 3 when ConfigureLogging ran.
        /// </summary>
        private MessageBuffer requestLog = null;
        private MessageBuffer responseLog = null;
        private bool useSession = false;
        private HttpRequestSettings settings = null;
        private string statusText = "";
        private int statusCode = 0;
        /// <summary>
        /// Maps each cookie name to a string, or to a ValueList once the same name has been set
        /// more than once.
        /// </summary>
        private ColumnCollection cookies = new ColumnCollection();
        /// <summary>
        /// Keys are lower-cased header names; a repeated header is stored as one comma-joined
        /// value.
        /// </summary>
        private ColumnCollection responseHeaders = new ColumnCollection();
        /// <summary>
        /// Cleared by NotifyResponse during early 401 challenges; while false, every Notify method
        /// skips the sinks but still updates this engine's own state.
        /// </summary>
        private bool forwardEvents = true;
        /// <summary>
        /// Set by CheckResponse once a ResponseProcessor exists for an error status, enabling body
        /// parsing in HandleData and message pickup in LogEnd.
        /// </summary>
        private bool hasResponseProcessor = false;
        /// <summary>
        /// First error to be thrown at the end of Send; set by CheckResponse or by parsing the
        /// response body.
        /// </summary>
        private FilterCondition2 pendingError = null;
        /// <summary>
        /// Thrown after pendingError when the status matches one of the KeyNotFoundStatusCodes.
        /// </summary>
        private InternalError keyNotFoundError = null;
        /// <summary>
        /// Counts 401 responses in a row; NotifyStatus and NotifyMessage set it back to zero.
        /// </summary>
        private int authAttempts = 0;

        /// <summary>
        /// Builds the forwarding writer and a request id up front; the session itself is acquired
        /// later, when a request is sent.
        /// </summary>
        public HttpRequestEngine(HttpRequestSettings options, bool useSession)
        {
            cacheWriter = new ForwardingCacheWriter(this);
            settings = options;
            this.useSession = useSession;
            // Ids come from a static counter shared by all instances, so two engines never get the
            // same id within one cycle of the counter.
            requestId = NextRequestId();
            // An attach file takes precedence: when it is set, no validator is created even if
            // PostData is also set, and Send uses the direct path.
            if (options.AttachFile() != null)
            {
                recorder = new RequestRecorder(options.AttachFile());
            }
            else if (!StringUtil.IsNullOrEmpty(options.PostData()))
            {
                validator = new RequestValidator(options);
            }
        }

        /// <summary>
        /// The four fixed-verb methods and SendVerb all go through Execute, so each one acquires a
        /// connection, sends, and releases the connection before returning.
        /// </summary>
        public void GetRequest()
        {
            Execute("get");
        }

        public void PostRequest()
        {
            Execute("post");
        }

        public void PutRequest()
        {
            Execute("put");
        }

        public void DeleteRequest()
        {
            Execute("delete");
        }

        /// <summary>
        /// The verb is passed as-is; Send compares it without regard to case, and a verb that
        /// matches no branch there, such as "head", is sent with no method name or body set by
        /// Send.
        /// </summary>
        public void SendVerb(string verb)
        {
            Execute(verb);
        }

        /// <summary>
        /// Drops both sinks and the session reference and hands any held connection back to the
        /// pool, as Execute does after a request.
        /// </summary>
        public void ResetState()
        {
            primarySink = null;
            secondarySink = null;
            session = null;
            ReleaseConnection();
        }

        /// <summary>
        /// Returns the cookie collection filled by AddCookie; the other response headers are kept
        /// in responseHeaders, which this class reads only through GetContentType.
        /// </summary>
        public ColumnCollection GetResponseHeaders()
        {
            return cookies;
        }

        /// <summary>
        /// Looks up the lower-case key, since NotifyHeaderReceived stores every header name in
        /// lower case; returns null when the header is absent or not a string.
        /// </summary>
        public string GetContentType()
        {
            object value = responseHeaders.Get("content-type");
            return value is string ? (string)value : null;
        }

        public int GetStatusCode()
        {
            return statusCode;
        }

        public void LoadFile(string path)
        {
            requestData = path;
            if (!StringUtil.IsNullOrEmpty(path) && path.StartsWith("file://"))
            {
                try
                {
                    try
                    {
                        SetRequestBody(StringUtil.ReadAllBytes(new FileContentStream(StringUtil2.Substring(path, "file://".Length))));
                    }
                    catch (Exception ex)
                    {
                        // Any read failure reaches the caller as a MessageException wrapping the
                        // original exception.
                        throw new MessageException(ex);
                    }
                }
                finally
                {
                    requestData = "";
                }
            }
        }

        /// <summary>
        /// A non-null body takes precedence over requestData in Send, and for PUT, PATCH, DELETE
        /// and POST an empty body makes Send build one from the form parts.
        /// </summary>
        public void SetRequestBody(byte[] body)
        {
            requestBody = body;
        }

        /// <summary>
        /// Setting one sink clears the other, so events go to at most one of them.
        /// </summary>
        public void SetPrimarySink(CacheWriterBase sink)
        {
            primarySink = sink;
            secondarySink = null;
        }

        public void SetSecondarySink(ConnectorBase sink)
        {
            primarySink = null;
            secondarySink = sink;
        }

        /// <summary>
        /// Maps the AuthScheme name onto an integer code through SetTimeout, adds Kerberos settings
        /// for "negotiate" or "kerberos", and then applies SPN, token, ticket cache, keytab, user
        /// and password whatever the scheme was. An unrecognised scheme sets no code here.
        /// </summary>
        private void ConfigureAuthentication(HttpRequestSettings options)
        {
            bool hasSpn = false;
            string user = options.User();
            // Sent as the inverse of IntegratedAuth; for example IntegratedAuth true yields
            // "UseNTLMv2=False", using the capitalised form of bool.ToString.
            session.Resolve("UseNTLMv2=" + !options.IntegratedAuth());
            if (!StringUtil.IsNullOrEmpty(options.AuthScheme()))
            {
                // Names are compared without case: "basic", "digest", "none", "ntlm" and
                // "negotiate"/"kerberos" give codes 0, 1, 3, 4 and 5.
                if (StringUtil.EqualsIgnoreCase(options.AuthScheme(), "basic"))
                {
                    session.SetTimeout(0);
                }
                else if (StringUtil.EqualsIgnoreCase(options.AuthScheme(), "digest"))
                {
                    session.SetTimeout(1);
                }
                else if (StringUtil.EqualsIgnoreCase(options.AuthScheme(), "none"))
                {
                    session.SetTimeout(3);
                }
                else if (StringUtil.EqualsIgnoreCase(options.AuthScheme(), "ntlm"))
                {
                    session.SetTimeout(4);
                }
                else if (StringUtil.EqualsIgnoreCase(options.AuthScheme(), "negotiate") || StringUtil.EqualsIgnoreCase(options.AuthScheme(), "kerberos"))
                {
                    session.SetTimeout(5);
                    // Whether an SPN is configured decides both the realm suffix on the user name
                    // and the diagnostic Kerberos log below.
                    if (!StringUtil.IsNullOrEmpty(options.KerberosSpn()))
                    {
                        hasSpn = true;
                    }
                    if (!StringUtil.IsNullOrEmpty(options.KerberosRealm()))
                    {
                        if (hasSpn && !StringUtil.IsNullOrEmpty(user) && user.IndexOf('@') < 0)
                        {
                            user = user + "@" + options.KerberosRealm();
                        }
                    }
                    if (!StringUtil.IsNullOrEmpty(options.KerberosKdc()))
                    {
                        if (!StringUtil.IsNullOrEmpty(options.LogFile()))
                        {
                            // This log line is written whenever a log file is set, whatever the
                            // verbosity.
                            LogSink.Peek(options.LogFile()).LogWithSource(2, "[ |Q-Id]\t[HTTP|Krbros] KDC for Realm " + options.KerberosRealm() + ": " + options.KerberosKdc(), "HTTP", "Krbros");
                        }
                        // "kdc.example.com:750" splits into two pieces, giving host
                        // "kdc.example.com" and port 750; "kdc.example.com" alone, or a value with
                        // two or more colons such as "a:b:c", keeps the first piece as host and
                        // port 88.
                        string[] kdcParts = StringUtil.Split(options.KerberosKdc(), ":");
                        string kdcHost;
                        int kdcPort = 88;
                        if (kdcParts.Length == 2)
                        {
                            kdcHost = kdcParts[0].Trim();
                            // 88 is passed to ParseInt as its fallback value for the port text.
                            kdcPort = StringUtil.ParseInt(kdcParts[1].Trim(), 88);
                        }
                        else
                        {
                            kdcHost = kdcParts[0].Trim();
                        }
                        session.Resolve("KerberosKDC=" + kdcHost);
                        session.Resolve("KerberosKDCPort=" + kdcPort);
                    }
                    if (!StringUtil.IsNullOrEmpty(options.KerberosServiceRealm()))
                    {
                        session.Resolve("KerberosServiceRealm=" + options.KerberosServiceRealm());
                    }
                    // Same host:port parsing as for KerberosKdc, but the result goes to the TGS
                    // KDC host and port settings.
                    if (!StringUtil.IsNullOrEmpty(options.KerberosServiceKdc()))
                    {
                        if (!StringUtil.IsNullOrEmpty(options.LogFile()))
                        {
                            LogSink.Peek(options.LogFile()).LogWithSource(2, "[ |Q-Id]\t[HTTP|Krbros] KDC for Realm " + options.KerberosServiceRealm() + ": " + options.KerberosServiceKdc(), "HTTP", "Krbros");
                        }
                        string[] kdcParts = StringUtil.Split(options.KerberosServiceKdc(), ":");
                        string kdcHost;
                        int kdcPort = 88;
                        if (kdcParts.Length == 2)
                        {
                            kdcHost = kdcParts[0].Trim();
                            kdcPort = StringUtil.ParseInt(kdcParts[1].Trim(), 88);
                        }
                        else
                        {
                            kdcHost = kdcParts[0].Trim();
                        }
                        session.Resolve("KerberosTGSKDCHost=" + kdcHost);
                        session.Resolve("KerberosTGSKDCPort=" + kdcPort);
                    }
                    if (!StringUtil.IsNullOrEmpty(options.KerberosEncryptionTypes()))
                    {
                        session.Resolve("KerberosEncryptionTypes=" + options.KerberosEncryptionTypes());
                    }
                    if (options.KerberosUseTcp())
                    {
                        session.Resolve("KerberosUseTCP=True");
                    }
                    // The summary is built only when an SPN is set, a log file is configured and
                    // verbosity is at least 2; it reports the user, the credential source, the
                    // service SPN and the encryption types.
                    if (hasSpn && !StringUtil.IsNullOrEmpty(options.LogFile()) && options.Verbosity() >= 2)
                    {
                        SqlTextBuilder log = new SqlTextBuilder();
                        log.Append("[Kerberos Log] ");
                        log.Append("KerberosUser: ").Append(user).Append(", ").Append("Kerberos AuthType: ");
                        bool usedEnvironmentCache = false;
                        string environmentCache = Environment.GetEnvironmentVariable("KRB5CCNAME");
                        // The KRB5CCNAME cache is reported only when that variable names the same
                        // file as KerberosTicketCache, compared without case, and the file exists.
                        if (!StringUtil.IsNullOrEmpty(environmentCache) && StringUtil.EqualsIgnoreCase(environmentCache, options.KerberosTicketCache()))
                        {
                            if (StringUtil.FileExists(environmentCache))
                            {
                                log.Append("Credentials Cache File [").Append(environmentCache).Append("], ");
                                usedEnvironmentCache = true;
                            }
                            else
                            {
                                LogSink.Peek(options.LogFile()).LogWithSource(2, "[ |Q-Id]\t[HTTP|Krbros] The credentials cache file specified by the KRB5CCNAME environment variable does not exist.", "HTTP", "Krbros");
                            }
                        }
                        if (!usedEnvironmentCache)
                        {
                            bool usedTicketCache = false;
                            // Checked only when the environment cache was not used; a missing file
                            // is logged as a separate line rather than raising an error.
                            if (!StringUtil.IsNullOrEmpty(options.KerberosTicketCache()))
                            {
                                if (StringUtil.FileExists(options.KerberosTicketCache()))
                                {
                                    log.Append("Credentials Cache File [").Append(options.KerberosTicketCache()).Append("], ");
                                    usedTicketCache = true;
                                }
                                else
                                {
                                    LogSink.Peek(options.LogFile()).LogWithSource(2, "[ |Q-Id]\t[HTTP|Krbros] The credentials cache file specified by the KerberosTicketCache property does not exist.", "HTTP", "Krbros");
                                }
                            }
                            if (!usedTicketCache && !StringUtil.IsNullOrEmpty(options.KerberosKeytabFile()))
                            {
                                log.Append("Keytab File [").Append(options.KerberosKeytabFile()).Append("], ");
                            }
                            else
                            {
                                log.Append("Password").Append(" ");
                            }
                        }
                        // The service realm, when set, is used for the logged SPN instead of
                        // KerberosRealm.
                        if (!StringUtil.IsNullOrEmpty(options.KerberosServiceRealm()))
                        {
                            log.Append("KerberosServiceSPN: ").Append(options.KerberosSpn() + "@" + options.KerberosServiceRealm()).Append(", ");
                        }
                        else
                        {
                            log.Append("KerberosServiceSPN: ").Append(options.KerberosSpn() + "@" + options.KerberosRealm()).Append(", ");
                        }
                        if (!StringUtil.IsNullOrEmpty(options.KerberosEncryptionTypes()))
                        {
                            log.Append("Kerberos encryption types: " + options.KerberosEncryptionTypes());
                        }
                        LogSink.Peek(options.LogFile()).LogWithSource(2, log.ToString(), "HTTP", "Krbros");
                    }
                    // Builds a 24-byte value holding the two fixed integers shown, each four bytes
                    // wide at offsets 0 and 20, with the remaining bytes zero; its Base64 form, 32
                    // characters without line breaks, is passed as the GSS checksum together with
                    // token refresh and internal Kerberos.
                    if (options.KerberosFlag())
                    {
                        SqlTextBuilder checksum = new SqlTextBuilder();
                        byte[] checksumData = new byte[24];
                        StringUtil.WriteInt(16L, checksumData, 0, 4);
                        StringUtil.WriteInt(62L, checksumData, 20, 4);
                        checksum.Append(StringUtil.GetString(StringUtil.Base64Encode(checksumData, false), "utf-8"));
                        session.Resolve("KerberosGSSChecksum=" + checksum.ToString());
                        session.Resolve("KerberosAutoRefreshToken=true");
                        session.Resolve("useInternalKerberos=true");
                    }
                    // These two settings apply to every "negotiate" or "kerberos" scheme, with or
                    // without the KerberosFlag option.
                    session.Resolve("PreAuthenticate=true");
                    session.Resolve("KerberosMaxAuthRetryCount=3");
                }
            }
            // Applied for any scheme. Text from the first '@' on is dropped when that '@' is not
            // the first character, so "HTTP/web.example.com@REALM" becomes "HTTP/web.example.com";
            // the result is sent in double quotes.
            if (!StringUtil.IsNullOrEmpty(options.KerberosSpn()))
            {
                string spn = options.KerberosSpn();
                if (spn.IndexOf('@') > 0)
                {
                    spn = StringUtil2.Substring(spn, 0, spn.IndexOf('@'));
                }
                session.Resolve("KerberosSPN=\"" + spn + "\"");
            }
            if (!StringUtil.IsNullOrEmpty(options.KerberosToken()))
            {
                session.Resolve("KerberosToken=\"" + options.KerberosToken() + "\"");
            }
            if (!StringUtil.IsNullOrEmpty(options.KerberosTicketCache()))
            {
                session.Resolve("KerberosCredentialsCacheFile=\"" + options.KerberosTicketCache() + "\"");
            }
            if (!StringUtil.IsNullOrEmpty(options.KerberosKeytabFile()))
            {
                session.Resolve("KerberosKeytabFile=\"" + options.KerberosKeytabFile() + "\"");
            }
            // The user may by now carry the realm suffix added above.
            if (!StringUtil.IsNullOrEmpty(user))
            {
                session.SetIdentity(user);
            }
            // The password is passed to the session through SetRemoteFolder.
            if (!StringUtil.IsNullOrEmpty(options.Password()))
            {
                session.SetRemoteFolder(options.Password());
            }
        }

        /// <summary>
        /// Verbosity -1 or lower leaves session logging and the message buffers off; from 3 upward
        /// it creates both buffers and their line prefixes. The sensitive-key lists are copied in
        /// every case because Redact reads them.
        /// </summary>
        private void ConfigureLogging(HttpRequestSettings options)
        {
            sensitiveUrlParams = options.SensitiveUrlParams();
            sensitiveResponseAttributes = options.SensitiveResponseAttributes();
            if (options.Verbosity() > -1)
            {
                connectionId = options.ConnectionId();
                // ToLogLevel maps verbosity 1 or less to 0, 2 to 1, 3 to 2 and anything higher to
                // 3.
                session.Resolve("LogLevel=" + ToLogLevel(options.Verbosity()));
                hideRequest = options.HidingRequest();
                hideResponse = options.HidingResponse();
                if (options.Verbosity() >= 3)
                {
                    requestLog = new MessageBuffer();
                    responseLog = new MessageBuffer();
                    // The first matching test marks the request body as binary (hex logging): a
                    // compressed ContentEncoding, a compressed Content-encoding extra parameter,
                    // or a non-text ContentType or Content-Type extra parameter.
                    if (IsCompressed(options.ContentEncoding()))
                    {
                        requestLog.encodingMode = 1;
                    }
                    else if (IsCompressed(options.GetExtraParam("Content-encoding")))
                    {
                        requestLog.encodingMode = 1;
                    }
                    else if (!options.IsTextContentType(options.ContentType()))
                    {
                        requestLog.encodingMode = 1;
                    }
                    else if (!options.IsTextContentType(options.GetExtraParam("Content-Type")))
                    {
                        requestLog.encodingMode = 1;
                    }
                    requestIsBinary = requestLog.encodingMode != 0;
                    // The response buffer is always new here, so this is false until LogStart
                    // examines the response Content-Type.
                    responseIsBinary = responseLog.encodingMode != 0;
                    // For connectionId "7" and requestId "12" the request prefix becomes
                    // "[7|Q-Id]\t[HTTP|Req: 12] "; with no connection id the bracketed id part is
                    // left out.
                    SqlTextBuilder idPrefix = new SqlTextBuilder();
                    if (!StringUtil.IsNullOrEmpty(connectionId))
                    {
                        idPrefix.Append("[").Append(connectionId).Append("|Q-Id]\t");
                    }
                    string prefix = idPrefix.ToString();
                    SqlTextBuilder requestPrefix = new SqlTextBuilder();
                    requestPrefix.Append(prefix).Append("[HTTP|Req: ").Append(requestId).Append("] ");
                    requestLog.prefix = StringUtil.GetBytes(requestPrefix.ToString());
                    SqlTextBuilder responsePrefix = new SqlTextBuilder();
                    responsePrefix.Append(prefix).Append("[HTTP|Res: ").Append(requestId).Append("] ");
                    responseLog.prefix = StringUtil.GetBytes(responsePrefix.ToString());
                }
            }
        }

        /// <summary>
        /// Passes each custom-header entry to the session as a raw setting, except the two
        /// client-selection flags: UsePlatformHTTPClient=true turns on KeepAlive instead, and
        /// UseInternalSecurityAPI=true is left to ApplyPlatformSettings. A null list is skipped
        /// here.
        /// </summary>
        private void ApplyConfigSettings(HttpRequestSettings options)
        {
            bool usePlatformClient = false;
            if (options.CustomHeaders() != null)
            {
                foreach (string setting in options.CustomHeaders())
                {
                    if (StringUtil.EqualsIgnoreCase(setting, "UsePlatformHTTPClient=true"))
                    {
                        usePlatformClient = true;
                    }
                    else if (!StringUtil.EqualsIgnoreCase(setting, "UseInternalSecurityAPI=true"))
                    {
                        session.Resolve(setting);
                    }
                }
            }
            if (usePlatformClient)
            {
                session.Resolve("KeepAlive=True");
            }
        }

        /// <summary>
        /// Discards the connection after a ClientException and returns it to the pool otherwise;
        /// clearing session makes the next EnsureSession configure a fresh one.
        /// </summary>
        private void ReleaseConnection()
        {
            if (connection != null)
            {
                PoolManager pool = PoolManager.GetInstance();
                if (discardConnection)
                {
                    pool.Discard(connection);
                }
                else
                {
                    pool.Release(connection);
                }
                session = null;
                connection = null;
            }
        }

        /// <summary>
        /// An empty ProxyAuto counts as "false" and other values are lower-cased, so "TRUE"
        /// switches on automatic proxy detection and skips the explicit proxy block even when a
        /// proxy server is given.
        /// </summary>
        private void ConfigureProxy(HttpRequestSettings options)
        {
            string proxyAuto = options.ProxyAuto();
            if (StringUtil.IsNullOrEmpty(proxyAuto))
            {
                proxyAuto = "false";
            }
            else
            {
                proxyAuto = proxyAuto.ToLower();
            }
            if (!StringUtil.IsNullOrEmpty(options.ProxyServer()) && !proxyAuto.Equals("true"))
            {
                // The server and port go in through AddHeader; everything below this point applies
                // only to an explicit proxy.
                session.AddHeader(options.ProxyServer(), options.ProxyPort());
                if (!StringUtil.IsNullOrEmpty(options.ProxyDomain()))
                {
                    // The ProxyDomain value is read as a scheme name and mapped to codes 0 to 5;
                    // an unrecognised name leaves the session's current value.
                    if (StringUtil.EqualsIgnoreCase(options.ProxyDomain(), "basic"))
                    {
                        session.SetAuthType(0);
                    }
                    else if (StringUtil.EqualsIgnoreCase(options.ProxyDomain(), "digest"))
                    {
                        session.SetAuthType(1);
                    }
                    else if (StringUtil.EqualsIgnoreCase(options.ProxyDomain(), "proprietary"))
                    {
                        session.SetAuthType(2);
                    }
                    else if (StringUtil.EqualsIgnoreCase(options.ProxyDomain(), "none"))
                    {
                        session.SetAuthType(3);
                    }
                    else if (StringUtil.EqualsIgnoreCase(options.ProxyDomain(), "ntlm"))
                    {
                        session.SetAuthType(4);
                    }
                    else if (StringUtil.EqualsIgnoreCase(options.ProxyDomain(), "negotiate"))
                    {
                        session.SetAuthType(5);
                    }
                }
                if (!StringUtil.IsNullOrEmpty(options.ProxyUser()))
                {
                    session.SetOptionName(options.ProxyUser());
                }
                if (!StringUtil.IsNullOrEmpty(options.ProxyPassword()))
                {
                    session.SetOptionText(options.ProxyPassword());
                }
                if (!StringUtil.IsNullOrEmpty(options.ProxyAuthToken()))
                {
                    session.Resolve("ProxyAuthorization=" + options.ProxyAuthToken());
                }
                // "auto", "always", "never" and "tunnel" map to 0 to 3; any other ProxySslType,
                // including empty, sets nothing.
                if (StringUtil.EqualsIgnoreCase(options.ProxySslType(), "auto"))
                {
                    session.SetOptionValue(0);
                }
                else if (StringUtil.EqualsIgnoreCase(options.ProxySslType(), "always"))
                {
                    session.SetOptionValue(1);
                }
                else if (StringUtil.EqualsIgnoreCase(options.ProxySslType(), "never"))
                {
                    session.SetOptionValue(2);
                }
                else if (StringUtil.EqualsIgnoreCase(options.ProxySslType(), "tunnel"))
                {
                    session.SetOptionValue(3);
                }
                if (!StringUtil.IsNullOrEmpty(options.ProxyExceptions()))
                {
                    session.Resolve("ProxyExceptionsList=" + options.ProxyExceptions());
                }
            }
            // Automatic detection tells the session not to raise proxy read errors and sets its
            // flag to true.
            if (proxyAuto.Equals("true"))
            {
                session.Resolve("RaiseProxyReadErrors=false");
                session.SetFlag(true);
            }
        }

        /// <summary>
        /// Does nothing unless a firewall server is named; the password is applied only together
        /// with a non-empty user, and FirewallType "none", "tunnel", "socks4" and "socks5" map to 0
        /// to 3.
        /// </summary>
        private void ConfigureFirewall(HttpRequestSettings options)
        {
            if (!StringUtil.IsNullOrEmpty(options.FirewallServer()))
            {
                // Connect is called before the firewall host, port and credentials are set.
                session.Connect();
                session.SetFilter(options.FirewallServer());
                session.SetPriority(options.FirewallPort());
                if (!StringUtil.IsNullOrEmpty(options.FirewallUser()))
                {
                    session.SetCharset(options.FirewallUser());
                    session.SetFolder(options.FirewallPassword());
                }
                if (StringUtil.EqualsIgnoreCase(options.FirewallType(), "none"))
                {
                    session.SetLimit(0);
                }
                else if (StringUtil.EqualsIgnoreCase(options.FirewallType(), "tunnel"))
                {
                    session.SetLimit(1);
                }
                else if (StringUtil.EqualsIgnoreCase(options.FirewallType(), "socks4"))
                {
                    session.SetLimit(2);
                }
                else if (StringUtil.EqualsIgnoreCase(options.FirewallType(), "socks5"))
                {
                    session.SetLimit(3);
                }
            }
        }

        /// <summary>
        /// Lets the validator reset itself if the request changed, then takes the charset from the
        /// settings.
        /// </summary>
        private void ConfigureCharset(HttpRequestSettings options)
        {
            if (validator != null)
            {
                validator.ResetIfRequestChanged();
            }
            charset = options.Charset();
        }

        /// <summary>
        /// Sets the local host, the client certificate and the trusted server certificate. An
        /// invalid client certificate type throws; every failure while loading the server
        /// certificate is only logged at level 4, and only when a log file is set.
        /// </summary>
        private void ConfigureSsl(HttpRequestSettings options)
        {
            if (options.LocalHost() != null)
            {
                session.SetAttachmentName(options.LocalHost());
            }
            if (!StringUtil.IsNullOrEmpty(options.SslClientCert()))
            {
                // ParseCertType returns -1 for a name it does not recognise, which becomes the
                // MessageException below; an empty password becomes "" and an empty subject
                // becomes "*".
                int certType = StringUtil.ParseCertType(options.SslClientCertType());
                string cert = options.SslClientCert();
                string password = StringUtil.IsNullOrEmpty(options.SslClientCertPassword()) ? "" : options.SslClientCertPassword();
                string subject = StringUtil.IsNullOrEmpty(options.SslClientCertSubject()) ? "*" : options.SslClientCertSubject();
                if (certType == -1)
                {
                    throw new MessageException("The SSLClientCertType value '" + options.SslClientCertType() + "' is invalid.");
                }
                session.AddPart(certType, cert, password, subject);
            }
            if (!StringUtil.IsNullOrEmpty(options.SslCert()))
            {
                bool loaded = false;
                // The SslCert value is tried first as a file path and, if that fails or no such
                // file exists, as certificate content read through ReadCertificate.
                if (StringUtil.FileExists(options.SslCert()))
                {
                    try
                    {
                        session.AddTextPart(options.SslCert());
                        loaded = true;
                    }
                    catch (Exception ex)
                    {
                        if (!StringUtil.IsNullOrEmpty(settings.LogFile()))
                        {
                            LogSink.Peek(settings.LogFile()).LogWithSource(4, "[ |Q-Id]\t[SSL |Certif] SSLServerCert File: " + StringUtil.GetErrorMessage(ex), "SSL ", "Certif");
                        }
                    }
                }
                if (!loaded)
                {
                    try
                    {
                        session.AddAttachment(9, StringUtil.ReadCertificate(options.SslCert(), false), "", "*");
                    }
                    catch (Exception ex)
                    {
                        if (!StringUtil.IsNullOrEmpty(settings.LogFile()))
                        {
                            LogSink.Peek(settings.LogFile()).LogWithSource(4, "[ |Q-Id]\t[SSL |Certif] SSLServerCert Encoded: " + StringUtil.GetErrorMessage(ex), "SSL ", "Certif");
                        }
                    }
                }
                // Independently of the two attempts above, the same certificate is also offered as
                // the list of trusted CA certificates.
                try
                {
                    session.Resolve("SSLServerCACerts=" + StringUtil.ReadCertificate(options.SslCert(), false));
                }
                catch (Exception ex)
                {
                    if (!StringUtil.IsNullOrEmpty(settings.LogFile()))
                    {
                        LogSink.Peek(settings.LogFile()).LogWithSource(4, "[ |Q-Id]\t[SSL |Certif] SSLServerCACert: " + StringUtil.GetErrorMessage(ex), "SSL ", "Certif");
                    }
                }
            }
            // Both flags are copied here, so they take effect only once a session has been
            // configured.
            encodeSensitivePostData = options.EncodingSensitivePostData();
            encodeSensitiveAttributes = options.EncodingSensitiveAttributes();
        }

        /// <summary>
        /// The pool key combines URL, pool key, client certificate and subject, so requests that
        /// differ in any of these do not share a connection.
        /// </summary>
        private HttpConnection AcquireConnection(HttpRequestSettings options)
        {
            string poolKey = options.ConnectionPoolKey();
            string clientCert = options.SslClientCert();
            string certSubject = options.SslClientCertSubject();
            string cacheKey = PoolManager.BuildCacheKey(options.Url(), poolKey, clientCert, certSubject);
            // Session reuse needs a pool key; without one a LogException with code "500" is
            // thrown, which InitializeSession rewraps as a MessageException.
            if (useSession && StringUtil.IsNullOrEmpty(poolKey))
            {
                throw new LogException("500", "Unable to retrieve a connection from the pool. The connection pool key is not set.");
            }
            // With session reuse, requests that stream into a secondary sink use a key ending in
            // "-en", so they get connections apart from requests under the same key without that
            // sink.
            if (useSession && secondarySink != null)
            {
                cacheKey += "-en";
            }
            return PoolManager.GetInstance().Acquire(cacheKey, useSession);
        }

        /// <summary>
        /// Base settings written on every acquisition, before the SSL, authentication and logging
        /// settings; the retry count and the 60 set here are replaced later, by Send from
        /// FollowRedirects and by InitializeSession from the configured Timeout.
        /// </summary>
        private void ConfigureDefaults(HttpRequestSettings options)
        {
            session.SetLongValue(0L);
            session.Resolve("FireTransferForProxyAuthErrors=true");
            session.Resolve("SynchronizeEvents=false");
            session.Resolve("InBufferSize=" + options.HttpInBufferSize());
            session.Resolve("SSLIncludeCertChain=True");
            // The version query is in a try block whose catch ignores every exception, so a
            // session that cannot answer it simply skips SeparateHTTPErrors.
            try
            {
                if (StringUtil.EqualsIgnoreCase(session.Resolve("MajorVersion"), "10"))
                {
                    session.Resolve("SeparateHTTPErrors=True");
                }
            }
            catch (Exception)
            {
            }
            if (StringUtil.IsNullOrEmpty(options.UserAgent()))
            {
                session.Resolve("UserAgent=CData Data Provider Engine - www.provider.example - Accepts: gzip");
            }
            else
            {
                session.Resolve("UserAgent=" + options.UserAgent());
            }
            session.Resolve("HTTPVersion=1.1");
            session.SetRetries(1);
            session.SetTimeoutMs(60);
            session.Resolve("AllowNTLMFallback=True");
            // True when a secondary sink is set, otherwise False.
            session.Resolve("ReduceMemoryAllocation=" + (secondarySink != null));
        }

        /// <summary>
        /// Applies only the UsePlatformHTTPClient, UseInternalSecurityAPI and
        /// HTTP2HeadersWithoutIndexing entries from the custom-header list; the rest are applied by
        /// ApplyConfigSettings.
        /// </summary>
        private void ApplyPlatformSettings(HttpRequestSettings options)
        {
            foreach (string setting in options.CustomHeaders())
            {
                if (StringUtil.EqualsIgnoreCase(setting, "UsePlatformHTTPClient=true"))
                {
                    session.Resolve("UsePlatformHTTPClient=true");
                }
                else if (StringUtil.EqualsIgnoreCase(setting, "UseInternalSecurityAPI=true"))
                {
                    session.Resolve("UseInternalSecurityAPI=true");
                }
                else if (StringUtil.StartsWith(setting, "HTTP2HeadersWithoutIndexing=", true))
                {
                    session.Resolve(setting);
                }
            }
        }

        /// <summary>
        /// Acquires a pooled connection and configures its session. Platform, proxy, firewall and
        /// raw custom settings are applied only when the connection is not yet connected, since a
        /// reused one keeps them; defaults, SSL, authentication, logging, charset and timeout are
        /// applied every time. Any failure, including the pool-key LogException, reaches the caller
        /// as a MessageException carrying only the message text.
        /// </summary>
        private void InitializeSession(HttpRequestSettings options)
        {
            try
            {
                connection = AcquireConnection(options);
                // The forwarding writer is what the connection is configured with, which ties its
                // events to this engine.
                session = connection.Configure(cacheWriter);
                if (!connection.IsConnected())
                {
                    ApplyPlatformSettings(options);
                }
                ConfigureDefaults(options);
                ConfigureSsl(options);
                ConfigureAuthentication(options);
                ConfigureLogging(options);
                ConfigureCharset(options);
                // Overrides the 60 written by ConfigureDefaults with the configured Timeout.
                session.SetTimeoutMs(options.Timeout());
                if (!connection.IsConnected())
                {
                    ConfigureProxy(options);
                    ConfigureFirewall(options);
                    ApplyConfigSettings(options);
                }
            }
            catch (Exception ex)
            {
                throw new MessageException(StringUtil.GetErrorMessage(ex));
            }
        }

        /// <summary>
        /// Configures a session only when none is held, so within a request an existing session is
        /// reused as is.
        /// </summary>
        private void EnsureSession()
        {
            if (session == null)
            {
                // The charset and hide flags are read before initialisation and written back after
                // it, so the settings' values apply even when ConfigureLogging skipped the hide
                // flags because logging is off.
                string configuredCharset = settings.Charset();
                bool? hidingRequest = settings.HidingRequest();
                bool? hidingResponse = settings.HidingResponse();
                InitializeSession(settings);
                if (!StringUtil.IsNullOrEmpty(configuredCharset))
                {
                    charset = configuredCharset;
                }
                if (hidingRequest.HasValue)
                {
                    hideRequest = hidingRequest.Value;
                }
                if (hidingResponse.HasValue)
                {
                    hideResponse = hidingResponse.Value;
                }
            }
        }

        /// <summary>
        /// Times one Send and logs the duration at level 2 only when Send returns normally, for
        /// example start 1000 and end 1250 giving "Request completed in 250 ms."; the finally block
        /// clears the sinks and releases the connection whatever happened, so sinks apply to a
        /// single request.
        /// </summary>
        private void Execute(string verb)
        {
            try
            {
                long start = Clock.CurrentTimeMillis();
                // Reset before each request so a ClientException from an earlier request does not
                // cause this connection to be discarded.
                discardConnection = false;
                Send(verb);
                long end = Clock.CurrentTimeMillis();
                if (!StringUtil.IsNullOrEmpty(settings.LogFile()))
                {
                    if (!StringUtil.IsNullOrEmpty(connectionId))
                    {
                        LogSink.Peek(settings.LogFile()).LogWithFields(2, "[{0}|Q-Id]\t[{3}|{4}: {1}] Request completed in {2} ms.", new string[] { connectionId, requestId, (end - start).ToString(), "HTTP", "Res" }, "HTTP", "Res");
                    }
                    else
                    {
                        LogSink.Peek(settings.LogFile()).LogWithFields(2, "[ |Q-Id]\t[{2}|{3}: {0}] Request completed in {1} ms.", new string[] { requestId, (end - start).ToString(), "HTTP", "Res" }, "HTTP", "Res");
                    }
                }
            }
            finally
            {
                primarySink = null;
                secondarySink = null;
                ReleaseConnection();
            }
        }

        /// <summary>
        /// Two paths: with a validator the whole request is delegated to it and only the outcome is
        /// checked; otherwise the session is filled in from the settings, a method and body are
        /// chosen from the verb, the request runs, and the finally block checks the response and
        /// decides which error, if any, to throw.
        /// </summary>
        private void Send(string verb)
        {
            if (validator != null)
            {
                // This path always calls InitializeSession instead of EnsureSession, so it
                // acquires and configures a connection on every call.
                InitializeSession(settings);
                // "upload" is sent as POST with the multipart upload body replacing any earlier
                // requestBody.
                if (StringUtil2.EqualsIgnoreCase(verb, "upload"))
                {
                    verb = "POST";
                    SetRequestBody(BuildUploadBody());
                }
                pendingError = null;
                keyNotFoundError = null;
                requestLogged = false;
                responseChecked = false;
                // The validator gets the byte body when one is set, otherwise the text in
                // requestData.
                object data = requestData;
                if (requestBody != null)
                {
                    data = requestBody;
                }
                validator.ValidateRequest(cacheWriter, verb, data);
                // Errors collected through the callbacks are thrown first, pendingError before
                // keyNotFoundError.
                if (pendingError != null)
                {
                    throw pendingError;
                }
                if (keyNotFoundError != null)
                {
                    throw keyNotFoundError;
                }
                // Status 0, any 2xx and 101 count as success; for example 503 gives 503 / 100 = 5
                // and the message "HTTP protocol error. 503", unless an error message was already
                // set.
                if (StringUtil.IsNullOrEmpty(errorMessage) && !(statusCode <= 0 || statusCode / 100 == 2 || statusCode == 101))
                {
                    errorMessage = "HTTP protocol error. " + statusCode;
                }
                if (!StringUtil.IsNullOrEmpty(errorMessage))
                {
                    ThrowError(new LogException("CoreException", errorMessage));
                }
                return;
            }

            // New collections and cleared flags for this request, so headers, cookies and errors
            // from an earlier request on this engine do not leak into it.
            cookies = new ColumnCollection();
            responseHeaders = new ColumnCollection();
            pendingError = null;
            keyNotFoundError = null;
            requestLogged = false;
            responseChecked = false;
            EnsureSession();
            // SetTarget parses the URL and hands its host and scheme to the session before the
            // full URL is set.
            SetTarget(settings.Url());
            session.SetKeyword(settings.Url());
            session.SetReplyTo(settings.HttpVersion());
            session.SetLongValue(settings.TransferDataLimit());
            if (!StringUtil.IsNullOrEmpty(settings.IfModifiedSince()))
            {
                session.SetBody(settings.IfModifiedSince());
            }
            if (settings.BodyStream() != null)
            {
                session.Upload((Stream)settings.BodyStream());
            }
            // FollowRedirects picks 1 or 0 for SetRetries, replacing the default set in
            // ConfigureDefaults.
            if (settings.FollowRedirects())
            {
                session.SetRetries(1);
            }
            else
            {
                session.SetRetries(0);
            }
            if (!StringUtil.IsNullOrEmpty(settings.AuthenticationType()))
            {
                session.SetUser(settings.AuthenticationType());
            }
            if (!StringUtil.IsNullOrEmpty(settings.Referer()))
            {
                session.SetCommand(settings.Referer());
            }
            if (!StringUtil.IsNullOrEmpty(settings.Body()))
            {
                session.SetHost(settings.Body());
            }
            if (!StringUtil.IsNullOrEmpty(settings.ContentType()))
            {
                session.SetProxy(settings.ContentType());
            }
            // One AddRecipient call per header key, with the value cast to string.
            if (settings.RequestHeaders() != null)
            {
                IValueSource keys = settings.RequestHeaders().Keys();
                while (keys.HasNext())
                {
                    string key = (string)keys.Next();
                    session.AddRecipient(key, (string)settings.RequestHeaders().Get(key));
                }
            }
            // BuildExtraParams ends every entry with "\r\n", and the last two characters are cut
            // off; a single entry "X-A: 1\r\n" is sent as "X-A: 1".
            if (settings.ExtraParams() != null && settings.ExtraParams().Size() > 0)
            {
                string extraParams = BuildExtraParams();
                session.SetSender(StringUtil2.Substring(extraParams, 0, extraParams.Length - 2));
            }
            else
            {
                session.SetSender("");
            }
            // requestBody takes precedence; otherwise requestData is encoded with the current
            // charset.
            byte[] body = requestBody;
            if (body == null)
            {
                body = StringUtil.GetBytes(requestData, charset);
            }
            // PATCH, PUT and DELETE send the upper-cased verb, and when the body is null or empty
            // one is built from the form parts using ContentEncoding, which defaults to "URL".
            if (StringUtil.EqualsIgnoreCase(verb, "patch") || StringUtil.EqualsIgnoreCase(verb, "put") || StringUtil.EqualsIgnoreCase(verb, "delete"))
            {
                session.SetLocalName(verb.ToUpper());
                string encoding = StringUtil.ValueOrDefault(settings.ContentEncoding(), "URL");
                if (body == null || body.Length == 0)
                {
                    body = BuildPostBody(encoding);
                }
                session.SetRawData(body);
            }
            else if (StringUtil.EqualsIgnoreCase(verb, "get"))
            {
                // A local file name, when set, is passed through SetSubjectText before the GET is
                // configured.
                if (!StringUtil.IsNullOrEmpty(settings.LocalFile()))
                {
                    session.SetSubjectText(settings.LocalFile());
                }
                session.SetLocalName("GET");
                session.SetRawData(body);
            }
            else if (StringUtil2.EqualsIgnoreCase(verb, "post"))
            {
                string encoding = StringUtil.ValueOrDefault(settings.ContentEncoding(), "URL");
                if (StringUtil2.EqualsIgnoreCase(encoding, "querystring"))
                {
                    session.SetKeyword(settings.Url() + "?" + BuildQueryString(parts));
                    session.SetLocalName("GET");
                }
                else
                {
                    if (body == null || body.Length == 0)
                    {
                        body = BuildPostBody(encoding);
                    }
                    session.SetLocalName("POST");
                    session.SetRawData(body);
                }
            }
            else if (StringUtil2.EqualsIgnoreCase(verb, "upload"))
            {
                // Always rebuilds the multipart upload body, ignoring any body set earlier.
                body = BuildUploadBody();
                session.SetLocalName("POST");
                session.SetRawData(body);
            }

            // Collects a failure here instead of throwing, so the finally block can run the
            // response check, close the response phase and choose which error to throw.
            Exception failure = null;
            try
            {
                // GET, HEAD and PUT each use their own session call; DELETE without a body uses
                // ApplyRule, DELETE with a body is sent through SetEncoding with the method set
                // explicitly; every other verb, POST and PATCH included, goes through SetEncoding
                // with the method name set above.
                if (StringUtil2.EqualsIgnoreCase(verb, "get"))
                {
                    session.SetTemplate(session.GetOwner());
                }
                else if (StringUtil2.EqualsIgnoreCase(verb, "head"))
                {
                    session.SetSignature(session.GetOwner());
                }
                else if (StringUtil2.EqualsIgnoreCase(verb, "put"))
                {
                    session.SetBoundary(session.GetOwner());
                }
                else if (StringUtil2.EqualsIgnoreCase(verb, "delete"))
                {
                    if (body == null || body.Length == 0)
                    {
                        session.ApplyRule(session.GetOwner());
                    }
                    else
                    {
                        session.SetLocalName("DELETE");
                        session.SetEncoding(session.GetOwner());
                    }
                }
                else
                {
                    session.SetEncoding(session.GetOwner());
                }
            }
            catch (Exception ex)
            {
                // A ClientException marks the connection for discarding, so ReleaseConnection does
                // not put it back in the pool.
                if (ex is ClientException)
                {
                    discardConnection = true;
                }
                // The request line is logged with the error only when LogStart did not already log
                // it for this request.
                if (!requestLogged && !StringUtil.IsNullOrEmpty(settings.LogFile()))
                {
                    string url = RedactUrl(session.GetOwner());
                    if (!StringUtil.IsNullOrEmpty(connectionId))
                    {
                        LogSink.Peek(settings.LogFile()).LogWithFields(2, "[{0}|Q-Id]\t[{5}|{6}: {1}] {2} {3}. Error: {4}", new string[] { connectionId, requestId, session.GetDomain().ToUpper(), url, StringUtil.GetErrorMessage(ex), "HTTP", "Req" }, "HTTP", "Req");
                    }
                    else
                    {
                        LogSink.Peek(settings.LogFile()).LogWithFields(2, "[ |Q-Id]\t[{4}|{5}: {0}] {1} {2}. Error: {3}", new string[] { requestId, session.GetDomain().ToUpper(), url, StringUtil.GetErrorMessage(ex), "HTTP", "Req" }, "HTTP", "Req");
                    }
                }
                failure = ex;
            }
            finally
            {
                // The response check runs even on failure, so an empty status becomes the "Invalid
                // HTTP response!" error carrying the failure's message.
                if (!responseChecked)
                {
                    CheckResponse(failure);
                }
                // On failure the sink and the response log are closed as if the response phase had
                // ended.
                if (failure != null)
                {
                    if (primarySink != null)
                    {
                        primarySink.TouchEntry(1);
                    }
                    else if (secondarySink != null)
                    {
                        secondarySink.TouchEntry(1);
                    }
                    LogEnd(1);
                }
                // Throwing order is pendingError, then keyNotFoundError, then the failure itself
                // through ThrowError.
                if (pendingError != null)
                {
                    throw pendingError;
                }
                if (keyNotFoundError != null)
                {
                    throw keyNotFoundError;
                }
                if (failure != null)
                {
                    ThrowError(failure);
                }
            }
        }

        private void SetTarget(string url)
        {
            Uri uri = new Uri(url);
            session.SetAlias(uri.Host);
            session.SetMailbox(uri.Scheme);
        }

        private string RedactUrl(string url)
        {
            return Redact(0, url, false);
        }

        /// <summary>
        /// Target 0 redacts the sensitive URL parameters and uses session.GetServerName as the
        /// content type; target 1 redacts response attributes against the response Content-Type;
        /// any other target redacts with an empty key list and "". The encode flag is passed
        /// through to RedactSensitive unchanged.
        /// </summary>
        private string Redact(int target, string text, bool encode)
        {
            RecordList<string> keys = new RecordList<string>();
            string contentType = "";
            if (target == 0)
            {
                keys.AddRange(sensitiveUrlParams);
                contentType = session.GetServerName();
            }
            else if (target == 1)
            {
                keys.AddRange(sensitiveResponseAttributes);
                contentType = GetContentType();
            }
            return StringUtil.RedactSensitive(keys, text, contentType, encode);
        }

        /// <summary>
        /// Case-insensitive and per line: each Authorization or Proxy-Authorization header keeps
        /// its name and following spaces or tabs and has its value replaced by four asterisks, so
        /// "Authorization: Bearer abc" becomes "Authorization: ****".
        /// </summary>
        private static string MaskAuthorization(string headers)
        {
            if (string.IsNullOrEmpty(headers))
            {
                return headers;
            }
            return Regex.Replace(headers, @"(?im)^((?:Proxy-)?Authorization:[ \t]*)[^\r\n]*", "$1****");
        }

        /// <summary>
        /// Writes each part as CRLF, a Content-Disposition header, a base64 marker for byte values,
        /// a blank line, the value, CRLF and a boundary line. The caller must write the opening
        /// boundary, since each part ends with a boundary and only the closing bytes are left to
        /// add.
        /// </summary>
        private string BuildMultipartBody(IList<MultipartPart> list)
        {
            SqlTextBuilder builder = new SqlTextBuilder();
            foreach (MultipartPart part in list)
            {
                string header = "Content-Disposition: form-data; name=\"" + part.name + "\"\r\n" + (part.value is byte[] ? "Content-Transfer-Encoding: base64\r\n" : "") + "\r\n";
                builder.Append("\r\n");
                builder.Append(header);
                // Byte values are Base64 text; any other value is appended as it is.
                builder.Append(part.value is byte[] ? StringUtil.ToBase64((byte[])part.value) : part.value);
                builder.Append("\r\n");
                builder.Append(StringUtil.GetString(boundaryBytes, charset));
            }
            return builder.ToString();
        }

        /// <summary>
        /// For "multipartformdata" builds boundary, parts and two closing bytes and sets the
        /// multipart Content-Type; for any other encoding it returns the form parts as a query
        /// string in the current charset.
        /// </summary>
        private byte[] BuildPostBody(string encoding)
        {
            byte[] body;
            if (StringUtil.EqualsIgnoreCase(encoding, "multipartformdata"))
            {
                body = new byte[0];
                // boundaryBytes is 56 bytes long (two dashes plus the 54-character token), so with
                // no parts this body is 58 bytes.
                int length = boundaryBytes.Length;
                // Each block is added by growing the array to the new total and copying the block
                // in at the previous end.
                body = Resize(body, length);
                CopyInto(boundaryBytes, body, 0);
                if (parts != null && parts.Count > 0)
                {
                    byte[] partBytes = StringUtil.GetBytes(BuildMultipartBody(parts), charset);
                    length = body.Length;
                    body = Resize(body, body.Length + partBytes.Length);
                    CopyInto(partBytes, body, length);
                }
                length = body.Length;
                body = Resize(body, length + 2);
                CopyInto(new byte[] { 45, 45 }, body, length);
                session.SetProxy("multipart/form-data; boundary=\"" + Boundary + "\"");
            }
            else
            {
                body = StringUtil.GetBytes(BuildQueryString(parts), charset);
            }
            return body;
        }

        /// <summary>
        /// Same layout as the multipart POST body, except that attachmentData is appended after the
        /// parts with no part header of its own; the Content-Type is set first, on the session.
        /// </summary>
        private byte[] BuildUploadBody()
        {
            session.SetProxy("multipart/form-data; boundary=\"" + Boundary + "\"");
            byte[] body = new byte[0];
            int length = boundaryBytes.Length;
            body = Resize(body, length);
            CopyInto(boundaryBytes, body, 0);
            if (parts != null && parts.Count > 0)
            {
                byte[] partBytes = StringUtil.GetBytes(BuildMultipartBody(parts), charset);
                length = body.Length;
                body = Resize(body, body.Length + partBytes.Length);
                CopyInto(partBytes, body, length);
            }
            if (attachmentData != null && attachmentData.Length > 0)
            {
                length = body.Length;
                body = Resize(body, body.Length + attachmentData.Length);
                CopyInto(attachmentData, body, length);
            }
            length = body.Length;
            body = Resize(body, length + 2);
            CopyInto(new byte[] { 45, 45 }, body, length);
            return body;
        }

        /// <summary>
        /// Writes each extra parameter as "key: value\r\n", with a null or empty value written as
        /// two double quotes; {X-A: 1, X-B: ""} gives "X-A: 1\r\nX-B: \"\"\r\n".
        /// </summary>
        private string BuildExtraParams()
        {
            SqlTextBuilder builder = new SqlTextBuilder();
            IValueSource keys = settings.ExtraParams().KeyIterator();
            while (keys.HasNext())
            {
                string key = (string)keys.Next();
                string value = (string)settings.ExtraParams().Get(key);
                builder.Append(key);
                builder.Append(": ");
                if (StringUtil.IsNullOrEmpty(value))
                {
                    builder.Append("\"\"");
                }
                else
                {
                    builder.Append(value);
                }
                builder.Append("\r\n");
            }
            return builder.ToString();
        }

        /// <summary>
        /// A text buffer (encoding mode 0) is always buffered; a binary buffer honours the flag,
        /// and unbuffered data goes straight to LogRaw.
        /// </summary>
        private void AppendLog(MessageBuffer log, byte[] data, bool buffered)
        {
            if (log.encodingMode == 0)
            {
                buffered = true;
            }
            WriteLog(log, data, 0, data.Length, buffered);
        }

        /// <summary>
        /// Appends to the buffer when the data fits; otherwise flushes what is there, starts a new
        /// buffer of the same size, and then writes unbuffered data raw, copies data that fits the
        /// empty buffer, or logs larger data at once. With count 8000, an 8192 buffer and 500
        /// bytes, the 8000 are flushed and the 500 copied in; 10000 bytes are logged directly.
        /// </summary>
        private void WriteLog(MessageBuffer log, byte[] data, int offset, int length, bool buffered)
        {
            int free = log.buffer.Length - log.count;
            if (free >= length && buffered)
            {
                Clock.ArrayCopy(data, offset, log.buffer, log.count, length);
                log.count += length;
            }
            else
            {
                if (log.count > 0)
                {
                    log.FlushLog(settings.Verbosity(), settings.LogFile());
                }
                log.count = 0;
                log.buffer = new byte[log.buffer.Length];
                if (!buffered)
                {
                    log.LogRaw(settings.Verbosity(), settings.LogFile(), data, offset, length);
                }
                else if (length < log.buffer.Length)
                {
                    Clock.ArrayCopy(data, offset, log.buffer, 0, length);
                    log.count += length;
                }
                else
                {
                    log.LogBytes(settings.Verbosity(), settings.LogFile(), data, offset, length);
                }
            }
        }

        /// <summary>
        /// Phase 0 starts the request and logs method and redacted URL at level 2; any other phase
        /// starts the response and may switch the response buffer to hex. At verbosity 3 or more
        /// the headers are logged too. Afterwards phase 1 runs CheckResponse if needed, so error
        /// parsing is set up before body chunks arrive, and phase 0 marks the request as logged.
        /// </summary>
        private void LogStart(int phase)
        {
            if (!StringUtil.IsNullOrEmpty(settings.LogFile()))
            {
                if (phase == 0)
                {
                    if (requestLog != null)
                    {
                        requestLog.count = 0;
                    }
                    string url = RedactUrl(session.GetOwner());
                    if (!StringUtil.IsNullOrEmpty(connectionId))
                    {
                        LogSink.Peek(settings.LogFile()).LogWithFields(2, "[{0}|Q-Id]\t[{4}|{5}: {1}] {2} {3}", new string[] { connectionId, requestId, session.GetDomain().ToUpper(), url, "HTTP", "Req" }, "HTTP", "Req");
                    }
                    else
                    {
                        LogSink.Peek(settings.LogFile()).LogWithFields(2, "[ |Q-Id]\t[{3}|{4} {0}] {1} {2}", new string[] { requestId, session.GetDomain().ToUpper(), url, "HTTP", "Req" }, "HTTP", "Req");
                    }
                }
                else if (responseLog != null)
                {
                    responseLog.count = 0;
                    // A response whose Content-Type is not text is logged as hex and skipped by
                    // redaction for the rest of this request.
                    if (!settings.IsTextContentType(GetContentType()))
                    {
                        responseLog.encodingMode = 1;
                        responseIsBinary = true;
                    }
                }
                if (settings.Verbosity() >= 3)
                {
                    SqlTextBuilder log = new SqlTextBuilder();
                    if (phase == 0)
                    {
                        if (!StringUtil.IsNullOrEmpty(connectionId))
                        {
                            log.Append("[").Append(connectionId).Append("|Q-Id]\t");
                        }
                        log.Append("[HTTP|Req: ").Append(requestId).Append("] [");
                        // Reports whether the pooled connection was reused or new.
                        if (connection.IsNegotiated())
                        {
                            log.Append("Reused");
                        }
                        else
                        {
                            log.Append("New");
                        }
                        log.Append("]\r\n[HTTP Headers]\r\n");
                        log.Append("HTTP Auth Scheme: ").Append(session.GetPort());
                        log.Append("\r\nUser: ").Append(session.GetState());
                        // Every character of the value logged as the password is replaced by an
                        // asterisk, so "secret" shows as "******" and only its length is visible.
                        log.Append("\r\nPassword: ").Append(StringUtil.RegexReplace(session.GetLastError(), ".", "*")).Append("\r\n");
                        // With scheme code 4 and neither user nor password, the log explains that
                        // cached credentials are used, and a 401 status adds that none were found.
                        if (session.GetPort() == 4 && StringUtil.IsNullOrEmpty(session.GetState()) && StringUtil.IsNullOrEmpty(session.GetLastError()))
                        {
                            log.Append("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
                            if (statusCode == 401)
                            {
                                log.Append("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
                            }
                        }
                        if (session.GetPort() == 5)
                        {
                            log.Append("\r\nKerberos: ").Append(session.Resolve("KerberosLog")).Append("\r\n");
                        }
                        // Sent headers have their Authorization values masked first and their
                        // sensitive URL parameters redacted second.
                        log.Append(RedactUrl(MaskAuthorization(StringUtil.FormatHeaders(session.Resolve("SentHeaders")))));
                        log.Append("\r\n");
                        LogSink.Peek(settings.LogFile()).LogWithSource(settings.Verbosity(), log.ToString(), "HTTP", "Req");
                    }
                    else
                    {
                        if (!StringUtil.IsNullOrEmpty(connectionId))
                        {
                            log.Append("[").Append(connectionId).Append("|Q-Id]\t");
                        }
                        log.Append("[HTTP|Res: ").Append(requestId).Append("]\r\n[HTTP Headers]\r\n");
                        log.Append(session.GetSummary()).Append("\r\n").Append(Redact(1, StringUtil.FormatHeaders(session.GetInfo()), false));
                        LogSink.Peek(settings.LogFile()).LogWithSource(settings.Verbosity(), log.ToString(), "HTTP", "Res");
                    }
                }
            }
            if (phase == 1 && !responseChecked)
            {
                CheckResponse(null);
            }
            else if (phase == 0)
            {
                requestLogged = true;
            }
        }

        /// <summary>
        /// Turns the recorded status into pending errors: an empty status becomes "Invalid HTTP
        /// response!", a status in RetryStatusCodes becomes a FilterCondition2 that replaces it, a
        /// status in KeyNotFoundStatusCodes becomes an InternalError, and 400 or above creates the
        /// response processor that may set pendingError and read the body.
        /// </summary>
        private void CheckResponse(Exception error)
        {
            // After a 301 or 302 the check stays open so the response following the redirect is
            // checked too.
            if (!(statusCode == 301 || statusCode == 302))
            {
                responseChecked = true;
            }
            if (statusCode == 0 && StringUtil.IsNullOrEmpty(statusText))
            {
                string detail = null;
                if (error != null)
                {
                    detail = error.Message;
                }
                // Error text is appended when a failure was given; with no failure the message is
                // just "Invalid HTTP response!".
                pendingError = new FilterCondition2("500", "Invalid HTTP response!" + (detail != null ? " " + detail : ""));
                pendingError.SetOffset(0);
            }
            if (settings.RetryStatusCodes() != null && settings.RetryStatusCodes().Length > 0)
            {
                for (int i = 0; i < settings.RetryStatusCodes().Length; i++)
                {
                    if (statusCode == settings.RetryStatusCodes()[i])
                    {
                        pendingError = new FilterCondition2(statusCode.ToString(), statusText);
                    }
                }
            }
            if (settings.KeyNotFoundStatusCodes() != null && settings.KeyNotFoundStatusCodes().Length > 0)
            {
                for (int i = 0; i < settings.KeyNotFoundStatusCodes().Length; i++)
                {
                    if (statusCode == settings.KeyNotFoundStatusCodes()[i])
                    {
                        // For status 404 with text "Not Found" the message is "404: Not Found".
                        keyNotFoundError = new InternalError(statusCode + ": " + statusText);
                    }
                }
            }
            if (statusCode >= 400)
            {
                try
                {
                    string contentType;
                    // ErrorMessageEncoding, when set, replaces the response Content-Type for
                    // reading the error body.
                    if (!StringUtil.IsNullOrEmpty(settings.ErrorMessageEncoding()))
                    {
                        contentType = settings.ErrorMessageEncoding();
                    }
                    else
                    {
                        contentType = GetContentType();
                    }
                    responseProcessor = new ResponseProcessor(contentType, settings);
                    hasResponseProcessor = true;
                    // A retry or invalid-response error set above is kept; otherwise the processor
                    // maps the status code to an error.
                    if (pendingError == null)
                    {
                        pendingError = responseProcessor.MapStatusCode(statusCode);
                    }
                }
                catch (LogException ex)
                {
                    // A processor failure goes into the response log unbuffered instead of being
                    // thrown.
                    if (!StringUtil.IsNullOrEmpty(settings.LogFile()))
                    {
                        AppendLog(responseLog, FormatException(ex), false);
                    }
                }
            }
        }

        /// <summary>
        /// Ends a phase: the recorder always gets the headers; with a log file, phase 0 flushes the
        /// request body and phase 1 flushes the response body and logs the status line with the
        /// byte count; finally the processor's message, if any, becomes errorMessage.
        /// </summary>
        private void LogEnd(int phase)
        {
            if (recorder != null)
            {
                recorder.CaptureHeaders(session, charset, phase);
            }
            if (!StringUtil.IsNullOrEmpty(settings.LogFile()))
            {
                if (phase == 0)
                {
                    if (settings.Verbosity() >= 3 && requestLog.count > 0)
                    {
                        // The buffered request text is redacted as a whole before flushing, but
                        // only in text mode.
                        if (encodeSensitivePostData && !requestIsBinary)
                        {
                            ReplaceLog(phase, StringUtil.GetString(requestLog.buffer, 0, requestLog.count));
                        }
                        requestLog.FlushLog(settings.Verbosity(), settings.LogFile());
                    }
                }
                else if (phase == 1)
                {
                    if (settings.Verbosity() >= 3)
                    {
                        // With no buffered response body, the status line and raw headers are
                        // logged instead so the response still shows up.
                        if (responseLog.count == 0)
                        {
                            SqlTextBuilder log = new SqlTextBuilder();
                            log.Append("[HTTP|Res: ").Append(requestId).Append("]\r\n[HTTP Headers]\r\n");
                            log.Append(session.GetSummary()).Append("\r\n").Append(session.GetInfo());
                            LogSink.Peek(settings.LogFile()).LogWithSource(settings.Verbosity(), log.ToString(), "HTTP", "Res");
                        }
                        if (responseLog.count > 0)
                        {
                            if (encodeSensitiveAttributes && !responseIsBinary)
                            {
                                ReplaceLog(phase, StringUtil.GetString(responseLog.buffer, 0, responseLog.count));
                            }
                            responseLog.FlushLog(settings.Verbosity(), settings.LogFile());
                        }
                    }
                    if (!StringUtil.IsNullOrEmpty(connectionId))
                    {
                        LogSink.Peek(settings.LogFile()).LogWithFields(2, "[{0}|Q-Id]\t[{4}|{5}: {1}] {2}, {3} Bytes Transferred", new string[] { connectionId, requestId, session.GetSummary(), session.Resolve("BytesTransferred"), "HTTP", "Res" }, "HTTP", "Res");
                    }
                    else
                    {
                        LogSink.Peek(settings.LogFile()).LogWithFields(2, "[{3}|{4} {0}] {1}, {2} Bytes Transferred", new string[] { requestId, session.GetSummary(), session.Resolve("BytesTransferred"), "HTTP", "Res" }, "HTTP", "Res");
                    }
                }
            }
            if (hasResponseProcessor)
            {
                errorMessage = responseProcessor.GetMessage();
            }
        }

        /// <summary>
        /// Redacts the whole buffered text for the phase and rewrites it into a fresh buffer of the
        /// same size; phase 0 redacts URL parameters and phase 1 response attributes, because the
        /// phase is passed as the Redact target. A result larger than the buffer is logged straight
        /// away by WriteLog.
        /// </summary>
        private void ReplaceLog(int phase, string text)
        {
            string redacted = Redact(phase, text, true);
            if (phase == 0)
            {
                requestLog.count = 0;
                requestLog.buffer = new byte[requestLog.buffer.Length];
                try
                {
                    AppendLog(requestLog, StringUtil.GetBytes(redacted), true);
                }
                catch (LogException ex)
                {
                    AppendLog(requestLog, FormatException(ex), false);
                }
            }
            else
            {
                responseLog.count = 0;
                responseLog.buffer = new byte[responseLog.buffer.Length];
                try
                {
                    AppendLog(responseLog, StringUtil.GetBytes(redacted), true);
                }
                catch (LogException ex)
                {
                    AppendLog(responseLog, FormatException(ex), false);
                }
            }
        }

        /// <summary>
        /// Handles one data chunk: empty chunks are ignored, the recorder gets every other one, the
        /// log gets it unless that direction is hidden (redacted per chunk in text mode), and for
        /// an error response the response body is parsed until the first error is found.
        /// </summary>
        private void HandleData(int phase, byte[] data, int offset, int count)
        {
            if (count == 0)
            {
                return;
            }
            if (recorder != null)
            {
                recorder.WriteChunk(phase, data, offset, count);
            }
            if (!StringUtil.IsNullOrEmpty(settings.LogFile()) && settings.Verbosity() >= 3)
            {
                if (phase == 0 && !(hideRequest.HasValue && hideRequest.Value))
                {
                    if (encodeSensitivePostData && !requestIsBinary)
                    {
                        try
                        {
                            // After redaction data is a new array holding only the redacted text,
                            // and count is set to its length.
                            data = StringUtil.GetBytes(Redact(phase, StringUtil.GetString(data, offset, count), true));
                        }
                        catch (LogException ex)
                        {
                            AppendLog(requestLog, FormatException(ex), false);
                        }
                        count = data.Length;
                    }
                    WriteLog(requestLog, data, offset, count, true);
                }
                else if (phase == 1 && !(hideResponse.HasValue && hideResponse.Value))
                {
                    if (encodeSensitiveAttributes && !responseIsBinary)
                    {
                        try
                        {
                            data = StringUtil.GetBytes(Redact(phase, StringUtil.GetString(data, offset, count), true));
                        }
                        catch (LogException ex)
                        {
                            AppendLog(responseLog, FormatException(ex), false);
                        }
                        count = data.Length;
                    }
                    WriteLog(responseLog, data, offset, count, true);
                }
            }
            // Only the first error found in the body is kept, since parsing stops once
            // pendingError is set.
            if (phase == 1 && hasResponseProcessor && pendingError == null)
            {
                pendingError = responseProcessor.ParseResponse(data, offset, count);
            }
        }

        /// <summary>
        /// Logs the redirect target at level 2 and empties the request buffer so the follow-up
        /// request's body is logged on its own.
        /// </summary>
        private void LogRedirect(string location, bool[] accept)
        {
            if (!StringUtil.IsNullOrEmpty(settings.LogFile()) && settings.Verbosity() >= 2)
            {
                LogSink.Peek(settings.LogFile()).LogWithFields(2, "[{0}|Q-Id]\t[{3}|{4}: {1}] Redirecting to {2}", new string[] { connectionId, requestId, location, "HTTP", "Req" }, "HTTP", "Req");
            }
            if (requestLog != null)
            {
                requestLog.count = 0;
            }
        }

        /// <summary>
        /// Formats the exception with connection and request ids as log bytes; if encoding fails an
        /// empty array is returned and nothing is logged.
        /// </summary>
        private byte[] FormatException(LogException ex)
        {
            string message;
            if (!StringUtil.IsNullOrEmpty(connectionId))
            {
                message = StringUtil.Format("[{0}|Q-Id] [HTTP|Req: {1}] Exception: {2}", new string[] { connectionId, requestId, StringUtil.GetErrorMessage(ex) });
            }
            else
            {
                message = StringUtil.Format("[HTTP|Req: {0}] Exception: {1}", new string[] { requestId, StringUtil.GetErrorMessage(ex) });
            }
            byte[] bytes = new byte[0];
            try
            {
                bytes = StringUtil.GetBytes(message);
            }
            catch (LogException)
            {
            }
            return bytes;
        }

        /// <summary>
        /// Picks the message from the response processor, or from the exception when the processor
        /// has none, then throws: with RetryOnCommonError on, known connection-failure texts,
        /// status 504 and the listed ClientException codes become FilterCondition2, the type
        /// CheckResponse uses for retry codes; texts containing a configured platform error do too;
        /// 404 becomes a LogException and everything else a MessageException.
        /// </summary>
        private void ThrowError(Exception error)
        {
            string message = null;
            if (responseProcessor != null)
            {
                message = responseProcessor.GetMessage();
            }
            if (StringUtil.IsNullOrEmpty(message))
            {
                message = StringUtil.GetErrorMessage(error);
            }
            if (settings.RetryOnCommonError())
            {
                if (message.Equals("Action impossible while not connected."))
                {
                    throw new FilterCondition2(statusCode.ToString(), !StringUtil.IsNullOrEmpty(message) ? message : statusText);
                }
                // These are prefix tests, so "Connection Closed by peer" matches the "Connection
                // Closed" case; with no HTTP status the code carried is "0".
                if (message.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond"))
                {
                    throw new FilterCondition2(statusCode.ToString(), !StringUtil.IsNullOrEmpty(message) ? message : statusText);
                }
                if (message.StartsWith("Connection failed: An existing connection was forcibly closed") || message.StartsWith("Connection failed: Connection reset by peer"))
                {
                    throw new FilterCondition2(statusCode.ToString(), !StringUtil.IsNullOrEmpty(message) ? message : statusText);
                }
                if (message.StartsWith("Connection Closed"))
                {
                    throw new FilterCondition2(statusCode.ToString(), !StringUtil.IsNullOrEmpty(message) ? message : statusText);
                }
                if (message.Contains("An established connection was aborted by the software in your host machine"))
                {
                    throw new FilterCondition2(statusCode.ToString(), !StringUtil.IsNullOrEmpty(message) ? message : statusText);
                }
                if (statusCode == 504)
                {
                    throw new FilterCondition2(statusCode.ToString(), !StringUtil.IsNullOrEmpty(message) ? message : statusText);
                }
                if (error is ClientException)
                {
                    ClientException clientError = (ClientException)error;
                    int code = clientError.GetCode();
                    if (code == 276 || code == 163 || code == 10035 || code == 10052 || code == 10054 || code == 10060 || code == 32000)
                    {
                        // The text falls back to the status text unless that is "OK", and then to
                        // the exception's own message.
                        string text = message;
                        if (StringUtil.IsNullOrEmpty(text) && !StringUtil.EqualsIgnoreCase(statusText, "OK"))
                        {
                            text = statusText;
                        }
                        if (StringUtil.IsNullOrEmpty(text))
                        {
                            text = StringUtil.GetErrorMessage(error);
                        }
                        throw new FilterCondition2(statusCode.ToString(), text);
                    }
                }
            }
            // Each configured platform error is a substring test against the chosen message.
            string[] platformErrors = settings.PlatformErrors();
            foreach (string platformError in platformErrors)
            {
                if (message.Contains(platformError))
                {
                    throw new FilterCondition2(statusCode.ToString(), message);
                }
            }
            // Stored so the final message is also available in errorMessage after the exception is
            // thrown.
            errorMessage = message;
            if (statusCode == 404)
            {
                throw new LogException("404", !StringUtil.IsNullOrEmpty(errorMessage) ? errorMessage : message);
            }
            throw new MessageException(!StringUtil.IsNullOrEmpty(errorMessage) ? errorMessage : message);
        }

        /// <summary>
        /// Builds a cookie string in Set-Cookie form, for example value "abc", path "/" and secure
        /// give "abc; path=/; secure". A second cookie with the same name turns the stored string
        /// into a ValueList holding both, and later ones are added to that list.
        /// </summary>
        private void AddCookie(string name, string value, string expires, string domain, string path, bool secure)
        {
            string cookie = value;
            if (!StringUtil.IsNullOrEmpty(expires))
            {
                cookie = cookie + "; expires=" + expires;
            }
            if (!StringUtil.IsNullOrEmpty(domain))
            {
                cookie = cookie + "; domain=" + domain;
            }
            if (!StringUtil.IsNullOrEmpty(path))
            {
                cookie = cookie + "; path=" + path;
            }
            if (secure)
            {
                cookie += "; secure";
            }
            if (cookies.ContainsKey(name))
            {
                if (cookies.Get(name) is ValueList)
                {
                    ((ValueList)cookies.Get(name)).Add(cookie);
                }
                else
                {
                    ValueList values = new ValueList();
                    values.Add((string)cookies.Get(name));
                    values.Add(cookie);
                    cookies.Remove(name);
                    cookies.Put(name, values);
                }
            }
            else
            {
                cookies.Put(name, cookie);
            }
        }

        /// <summary>
        /// Joins the parts as name=value pairs with '&amp;'. Names are not encoded, strings are
        /// URL-encoded and byte values are Base64 without URL encoding, so a=1 and b=bytes 1,2,3
        /// give "a=1&amp;b=AQID". A MessageException during encoding leaves that pair as "name=".
        /// </summary>
        private static string BuildQueryString(IList<MultipartPart> list)
        {
            SqlTextBuilder builder = new SqlTextBuilder();
            foreach (MultipartPart part in list)
            {
                if (builder.Length() > 0)
                {
                    builder.Append("&");
                }
                builder.Append(part.name);
                builder.Append("=");
                try
                {
                    builder.Append(part.value is byte[] ? StringUtil.ToBase64((byte[])part.value) : StringUtil.UrlEncode((string)part.value));
                }
                catch (MessageException)
                {
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns a new array of the given size holding the first min(size, source length) bytes;
        /// growing pads with zeros and shrinking cuts off the end.
        /// </summary>
        private static byte[] Resize(byte[] source, int size)
        {
            byte[] result = new byte[size];
            int count = size < source.Length ? size : source.Length;
            for (int i = 0; i < count; i++)
            {
                result[i] = source[i];
            }
            return result;
        }

        /// <summary>
        /// Copies only as much of the source as fits after the offset; a target of 10 bytes, offset
        /// 8 and a 5-byte source copies 2 bytes.
        /// </summary>
        private static void CopyInto(byte[] source, byte[] target, int offset)
        {
            int count = target.Length - offset;
            count = count < source.Length ? count : source.Length;
            for (int i = 0; i < count; i++)
            {
                target[offset + i] = source[i];
            }
        }

        /// <summary>
        /// Verbosity 1 or below gives 0, 2 gives 1, 3 gives 2 and 4 or more gives 3.
        /// </summary>
        private static int ToLogLevel(int verbosity)
        {
            if (verbosity <= 1)
            {
                return 0;
            }
            if (verbosity == 2)
            {
                return 1;
            }
            if (verbosity == 3)
            {
                return 2;
            }
            return 3;
        }

        /// <summary>
        /// Reverses ToLogLevel for levels 0 to 3: 0 or below gives 1, 1 gives 2, 2 gives 3 and
        /// anything higher gives 4, so verbosity 5 comes back as 4.
        /// </summary>
        private static int ToVerbosity(int level)
        {
            if (level <= 0)
            {
                return 1;
            }
            if (level == 1)
            {
                return 2;
            }
            if (level == 2)
            {
                return 3;
            }
            return 4;
        }

        /// <summary>
        /// Returns the current value and then advances the counter under a lock shared by all
        /// instances; after handing out 32767 the counter resets and the next id is 1, so 0 is
        /// returned only on the very first call.
        /// </summary>
        private static string NextRequestId()
        {
            lock (counterLock)
            {
                int id = requestCounter;
                if (requestCounter >= 32767)
                {
                    requestCounter = 0;
                }
                requestCounter++;
                return id.ToString();
            }
        }

        /// <summary>
        /// Only gzip, compress and deflate count, compared without case; any other value, null
        /// included, counts as not compressed.
        /// </summary>
        private static bool IsCompressed(string encoding)
        {
            return StringUtil.EqualsIgnoreCase(encoding, "gzip") || StringUtil.EqualsIgnoreCase(encoding, "compress") || StringUtil.EqualsIgnoreCase(encoding, "deflate");
        }

        /// <summary>
        /// Forwards the status to the sinks, with the primary sink cast to DownloadContext, then
        /// records code and text and resets the 401 counter.
        /// </summary>
        internal void NotifyStatus(int code, string text)
        {
            if (forwardEvents)
            {
                if (primarySink != null)
                {
                    ((DownloadContext)primarySink).WriteCode(code, text);
                }
                if (secondarySink != null)
                {
                    secondarySink.WriteCode(code, text);
                }
            }
            statusCode = code;
            statusText = text;
            authAttempts = 0;
        }

        internal void NotifyTransfer(string name, int value, string text)
        {
            if (forwardEvents)
            {
                if (primarySink != null)
                {
                    primarySink.WriteTimed(name, value, text);
                }
                if (secondarySink != null)
                {
                    secondarySink.WriteTimed(name, value, text);
                }
            }
        }

        internal void NotifyMessage(int code, string text)
        {
            if (forwardEvents)
            {
                if (primarySink != null)
                {
                    primarySink.WriteKey(code, text);
                }
                if (secondarySink != null)
                {
                    secondarySink.WriteKey(code, text);
                }
            }
            authAttempts = 0;
        }

        /// <summary>
        /// The code and text are recorded as the current status only outside quiet mode; the sinks
        /// get them either way.
        /// </summary>
        internal void NotifyWarning(int code, string text)
        {
            if (forwardEvents)
            {
                if (primarySink != null)
                {
                    primarySink.WriteStatus(code, text);
                }
                if (secondarySink != null)
                {
                    secondarySink.WriteStatus(code, text);
                }
            }
            if (!StringUtil.IsQuietMode())
            {
                statusCode = code;
                statusText = text;
            }
        }

        /// <summary>
        /// Set-Cookie is not stored here because NotifyCookieSet handles it; a repeated header is
        /// comma-joined, so "a" then "b" is stored as "a,b".
        /// </summary>
        internal void NotifyHeaderReceived(string name, string value)
        {
            if (forwardEvents)
            {
                if (primarySink != null)
                {
                    primarySink.WriteText(name, value);
                }
                if (secondarySink != null)
                {
                    secondarySink.WriteText(name, value);
                }
            }
            if (!StringUtil.EqualsIgnoreCase(name, "Set-Cookie"))
            {
                if (responseHeaders.ContainsKey(name.ToLower()))
                {
                    value = responseHeaders.Get(name.ToLower()) + "," + value;
                }
                responseHeaders.Put(name.ToLower(), value);
            }
        }

        /// <summary>
        /// When session.GetCount() returns 1 the redirect is accepted and headers and cookies are
        /// cleared so only the target's response is kept; otherwise the accept flag is left as
        /// received.
        /// </summary>
        internal void NotifyRedirect(string location, bool[] accept)
        {
            if (forwardEvents)
            {
                if (primarySink != null)
                {
                    primarySink.WriteFlags(location, accept);
                }
                if (secondarySink != null)
                {
                    secondarySink.WriteFlags(location, accept);
                }
            }
            if (session.GetCount() == 1)
            {
                accept[0] = true;
                responseHeaders.Clear();
                cookies.Clear();
            }
            LogRedirect(location, accept);
        }

        internal void NotifyCookieSet(string name, string value, string expires, string domain, string path, bool secure)
        {
            if (forwardEvents)
            {
                if (primarySink != null)
                {
                    ((DownloadContext)primarySink).WriteAll(name, value, expires, domain, path, secure);
                }
                if (secondarySink != null)
                {
                    secondarySink.WriteAll(name, value, expires, domain, path, secure);
                }
            }
            AddCookie(name, value, expires, domain, path, secure);
        }

        /// <summary>
        /// For a 401, the sinks are kept silent during the first challenge when the scheme code is
        /// 1 and during the first two when it is 4 or 5; for example under code 4 the third 401 in
        /// a row is the first one forwarded. Any other status switches forwarding back on, and the
        /// status is recorded whether forwarded or not.
        /// </summary>
        internal void NotifyResponse(string version, int code, string text)
        {
            if (code == 401)
            {
                authAttempts++;
                if (session.GetPort() == 1)
                {
                    forwardEvents = authAttempts > 1;
                }
                else if (session.GetPort() == 4 || session.GetPort() == 5)
                {
                    forwardEvents = authAttempts > 2;
                }
                else
                {
                    forwardEvents = true;
                }
            }
            else
            {
                forwardEvents = true;
            }
            if (forwardEvents)
            {
                if (primarySink != null)
                {
                    primarySink.WriteCount(version, code, text);
                }
                if (secondarySink != null)
                {
                    secondarySink.WriteCount(version, code, text);
                }
            }
            statusCode = code;
            statusText = text;
        }

        /// <summary>
        /// Forwards to the sinks and then starts logging for the phase; LogStart also runs the
        /// response check for phase 1.
        /// </summary>
        internal void NotifyRequestStart(int phase)
        {
            if (forwardEvents)
            {
                if (primarySink != null)
                {
                    ((DownloadContext)primarySink).RemoveEntry(phase);
                }
                if (secondarySink != null)
                {
                    secondarySink.RemoveEntry(phase);
                }
            }
            LogStart(phase);
        }

        internal void NotifyRequestEnd(int phase)
        {
            if (forwardEvents)
            {
                if (primarySink != null)
                {
                    primarySink.TouchEntry(phase);
                }
                if (secondarySink != null)
                {
                    secondarySink.TouchEntry(phase);
                }
            }
            LogEnd(phase);
        }

        /// <summary>
        /// For the secondary sink in phase 1 the forwarded length comes from session.GetTotal(),
        /// falling back to bytesTransferred when that is 0 and PostData is set; the same length, or
        /// the full array otherwise, is then passed to HandleData.
        /// </summary>
        internal void NotifyData(int phase, long bytesTransferred, int percentDone, byte[] data)
        {
            int length = data.Length;
            if (forwardEvents)
            {
                if (primarySink != null)
                {
                    ((DownloadContext)primarySink).WriteBlob(phase, bytesTransferred, percentDone, data);
                }
                if (secondarySink != null)
                {
                    if (phase == 1)
                    {
                        length = session.GetTotal();
                        if (length == 0 && !StringUtil.IsNullOrEmpty(settings.PostData()))
                        {
                            length = (int)bytesTransferred;
                        }
                    }
                    secondarySink.WriteData(phase, data, 0, length);
                }
            }
            HandleData(phase, data, 0, length);
        }

        internal void NotifyFlush(string name)
        {
            if (forwardEvents)
            {
                if (primarySink != null)
                {
                    primarySink.DeleteEntry(name);
                }
                if (secondarySink != null)
                {
                    secondarySink.DeleteEntry(name);
                }
            }
        }

        /// <summary>
        /// A certificate not yet accepted is checked against the configured SslCert; if that check
        /// throws, the flag stays unaccepted. An already accepted certificate only has its success
        /// logged. The sinks then see the final decision.
        /// </summary>
        internal void NotifyRequestBody(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            if (!accept[0])
            {
                try
                {
                    accept[0] = CertificateValidator.VerifyCertificate(settings.SslCert(), settings.LogFile(), certEncoded, accept[0]);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                CertificateValidator.LogCertificateSuccess(settings.LogFile(), settings.SslCert(), certEncoded, accept[0]);
            }
            if (forwardEvents)
            {
                if (primarySink != null)
                {
                    ((DownloadContext)primarySink).WriteRecord(certEncoded, certSubject, certIssuer, status, accept);
                }
                if (secondarySink != null)
                {
                    secondarySink.WriteRecord(certEncoded, certSubject, certIssuer, status, accept);
                }
            }
        }

        /// <summary>
        /// Only events whose source is "Kerberos" are logged, and only with a log file; the level
        /// is converted by ToVerbosity, so level 2 is logged at verbosity 3.
        /// </summary>
        internal void NotifyKerberosEvent(int level, string message, string source)
        {
            if (!StringUtil.IsNullOrEmpty(settings.LogFile()) && source != null && StringUtil2.EqualsIgnoreCase(source, "Kerberos"))
            {
                if (!StringUtil.IsNullOrEmpty(connectionId))
                {
                    LogSink.Peek(settings.LogFile()).LogWithFields(ToVerbosity(level), "[{0}|Q-Id]\t[{2}|{3}]{1}", new string[] { connectionId, message, "HTTP", "Krbros" }, "HTTP", "Krbros");
                }
                else
                {
                    LogSink.Peek(settings.LogFile()).LogWithSource(ToVerbosity(level), message, "HTTP", "Krbros");
                }
            }
        }

        /// <summary>
        /// ASCII bytes of two dashes followed by Boundary, 56 bytes, used as the opening delimiter
        /// and after each multipart part.
        /// </summary>
        private static byte[] boundaryBytes = Encoding.ASCII.GetBytes("--" + Boundary);
        private static int requestCounter = 0;
        private static object counterLock = new object();

        /// <summary>
        /// Holds one direction of the body log: a fixed buffer with its fill count, a line prefix
        /// and an encoding mode where 1 means hex and 0 means text.
        /// </summary>
        internal sealed class MessageBuffer
        {
            /// <summary>
            /// Logs prefix plus buffered bytes, as hex in mode 1 and as text otherwise; the count
            /// is not reset here, callers reset it.
            /// </summary>
            public void FlushLog(int verbosity, string logFile)
            {
                SqlTextBuilder text = new SqlTextBuilder();
                text.Append(StringUtil.GetString(this.prefix));
                if (encodingMode == 1)
                {
                    text.Append(ToHex(buffer, 0, count));
                }
                else
                {
                    text.Append(StringUtil.GetString(buffer, 0, count));
                }
                LogSink.Peek(logFile).LogWithSource(verbosity, text.ToString(), "HTTP", "Messag");
            }

            public void LogBytes(int verbosity, string logFile, byte[] data, int offset, int length)
            {
                SqlTextBuilder text = new SqlTextBuilder();
                text.Append(StringUtil.GetString(this.prefix));
                if (encodingMode == 1)
                {
                    text.Append(ToHex(data, offset, length));
                }
                else
                {
                    text.Append(StringUtil.GetString(data, offset, length));
                }
                LogSink.Peek(logFile).LogWithSource(verbosity, text.ToString(), "HTTP", "Messag");
            }

            /// <summary>
            /// Always writes the bytes as text, whatever the encoding mode.
            /// </summary>
            public void LogRaw(int verbosity, string logFile, byte[] data, int offset, int length)
            {
                SqlTextBuilder text = new SqlTextBuilder();
                text.Append(StringUtil.GetString(this.prefix));
                text.Append(StringUtil.GetString(data, offset, length));
                LogSink.Peek(logFile).LogWithSource(verbosity, text.ToString(), "HTTP", "Messag");
            }

            /// <summary>
            /// Starts with CRLF and writes each byte as two upper-case hex digits and a space, 16
            /// per line; bytes 0x0A and 0xFF give "\r\n0A FF ". The loop runs from start up to but
            /// not including end.
            /// </summary>
            private string ToHex(byte[] data, int start, int end)
            {
                SqlTextBuilder text = new SqlTextBuilder("\r\n");
                int column = 0;
                for (int i = start; i < end; i++)
                {
                    if (column >= 16)
                    {
                        text.Append("\r\n");
                        column = 0;
                    }
                    text.Append(data[i].ToString("X02")).Append(" ");
                    column++;
                }
                return text.ToString();
            }

            public int count = 0;
            public byte[] prefix = null;
            /// <summary>
            /// 8192 bytes; WriteLog replaces it with a new array of the same length, so the size
            /// never changes.
            /// </summary>
            public byte[] buffer = new byte[8192];
            public int encodingMode = 0;
        }

        /// <summary>
        /// One form field; a byte[] value is written as Base64 by both the multipart and the
        /// query-string builders, and any other value is treated as a string.
        /// </summary>
        internal sealed class MultipartPart
        {
            public string name;
            public object value;
        }
    }
}
