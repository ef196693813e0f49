/*
 * Records HTTP exchanges as entries in a validation test file, and holds the settings and helpers
 * around them. ValidationOptions.Parse reads any existing test file to pick the line separator and
 * the first free data line, and turns a comma list of check names into flags. ValidationRecorder
 * passes response body chunks into the options' Transport buffer through WriteChunk. RecordSession
 * then stores the request and response headers and the request body on the same options object and
 * calls WriteValidation, which builds one " | "-separated directive line with line ranges plus a
 * data block, and advances NextDataOffset. The remaining types are RequestOptions (a settings
 * holder), ProxyConnection around an HttpSession, a fingerprint and RSA key certificate checker,
 * and a header value filter.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace MongoDbProvider {
  /// <summary>
  /// Shares one ValidationOptions with its caller, and all state it reads and writes lives there.
  /// WriteChunk calls for an exchange therefore have to come before RecordSession, whose
  /// WriteValidation reads the Transport buffer.
  /// </summary>
  internal class ValidationRecorder {
    private ValidationOptions options;
    public ValidationRecorder(ValidationOptions validationOptions) {
      options = validationOptions;
    }
    // Cache the HTTP content into the response buffer
    public void WriteChunk(int status, byte[] buffer, int offset, int length) {
      // Only status 1 is buffered; any other status drops the chunk. A ResolverException from
      // Transport is swallowed, so a failed chunk is lost without stopping the recording.
      if (status == 1) {
        try {
          options.Transport.a(buffer, offset, length);
        } catch (ResolverException) {
        }
      }
    }
    // Cache the HTTP headers and content of the session
    public void RecordSession(HttpSession session, string charset, int status) {
      string sentHeaders;
      string receivedHeaders;
      // Nothing is recorded unless status is 1, the same test WriteChunk uses, so both stay in
      // step for one exchange.
      if (status == 1) {
        sentHeaders = session.Oj("SentHeaders");
        receivedHeaders = session.S();
        // When the test file's separator is not "\r\n", both header strings go through
        // StringUtil.ka with "\r\n" and that separator before being stored. WriteValidation later
        // counts header lines with LineSeparator, so the two have to agree.
        if (!options.LineSeparator.Equals("\r\n")) {
          sentHeaders = StringUtil.ka(sentHeaders, "\r\n", options.LineSeparator);
          receivedHeaders = StringUtil.ka(receivedHeaders, "\r\n", options.LineSeparator);
        }
        // Trimmed so that leading or trailing blank text does not add to the line count
        // WriteValidation computes for each header block.
        options.RequestHeaders = sentHeaders.Trim();
        options.ResponseHeaders = receivedHeaders.Trim();
        try {
          // EncodeRequest chooses between StringUtil.oj on the raw request body and StringUtil.tU
          // with the caller's charset. A ResolverException leaves RequestLines as it was.
          if (options.EncodeRequest) {
            options.RequestLines = StringUtil.oj(session.g());
          } else {
            options.RequestLines = StringUtil.tU(session.g(), charset);
          }
        } catch (ResolverException) {
        }
        // Runs only after RequestHeaders, ResponseHeaders and RequestLines are stored on options,
        // because WriteValidation reads them from there rather than from the session. URL, method
        // and status line come from session.u(), j() and q().
        WriteValidation(session.u(), session.j(), session.q());
      }
    }
    // Write the validation line and the recorded data into the test file
    public void WriteValidation(string url, string httpMethod, string statusLine) {
      // An override of true suppresses the request or response sections. Null and false both let
      // them through, which is what each repeated "(HasValue && !Value) || !HasValue" test
      // expresses.
      System.Nullable<bool> requestOverride = options.RequestOverride;
      System.Nullable<bool> responseOverride = options.ResponseOverride;
      // header gathers the single directive line and data the text blocks it numbers; at the end
      // both go to the test file, header first.
      TextBuffer header = new TextBuffer();
      // start and end track test-file line numbers. Each recorded section adds 2 to start, takes
      // start to start + count - 1 as its range, and moves start to that end. Example:
      // NextDataOffset 1 and request headers of 3 elements give RequestHeaders=3,5; a following
      // request body of 2 gives RequestLines=7,8 and NextData=11. With no section, end stays at
      // NextDataOffset.
      int start = options.NextDataOffset;
      int end = start;
      TextBuffer data = new TextBuffer();
      int count;
      string format;
      string requestText;
      string responseText;
      string[] statusParts;

      // "ValidateHTTPMethod=" is the first possible directive, so it never gets a leading " | ".
      // Later directives add " | " only when header.n() is above zero.
      if (options.CheckHttpMethod) {
        header.lz("ValidateHTTPMethod=").lz(httpMethod.ToUpper());
      }
      if (options.CheckRequestHeaders && ((requestOverride.HasValue && !requestOverride.Value) || !requestOverride.HasValue)) {
        start = start + 2;
        // count is the number of elements StringUtil.tD returns for the stored headers and
        // LineSeparator, and it sets how many file lines the range covers.
        count = StringUtil.tD(options.RequestHeaders, options.LineSeparator).Length;
        if (header.n() > 0)
          header.lz(" | ");
        end = start + count - 1;
        header.lz("RequestHeaders=").lz(start).lz(",").lz(end);
        start = end;
        // Every block in data is followed by LineSeparator twice: once in this chain and once more
        // from AppendLineSeparator.
        data.lz(options.RequestHeaders).lz(options.LineSeparator);
        AppendLineSeparator(options, data);
      }
      // The request body section runs only when checked, non-empty per StringUtil.IsEmpty, and not
      // overridden. Otherwise the else branch records the range -1,-1.
      if (options.CheckRequestLines && !StringUtil.IsEmpty(options.RequestLines) && ((requestOverride.HasValue && !requestOverride.Value) || !requestOverride.HasValue)) {
        start = start + 2;
        count = StringUtil.tD(options.RequestLines, options.LineSeparator).Length;
        if (header.n() > 0)
          header.lz(" | ");
        end = start + count - 1;
        header.lz("RequestLines=").lz(start).lz(",").lz(end);
        start = end;
        // The body format is judged from its first non-blank character: "<" gives XML, "{" or "["
        // gives JSON, and anything else gives TEXT. A body of "  [1,2]" is trimmed first and so
        // reports JSON.
        format = "TEXT";
        requestText = options.RequestLines.Trim();
        if (requestText.StartsWith("<"))
          format = "XML";
        else if (requestText.StartsWith("{") || requestText.StartsWith("["))
          format = "JSON";
        // header already holds RequestLines at this point, so ValidateRequest's " | " needs no
        // check.
        header.lz(" | ").lz("ValidateRequest=").lz(format);
        // EncodeRequest is flagged in the directive line, marking the stored body as the
        // StringUtil.oj form that RecordSession chose.
        if (options.EncodeRequest) {
          if (header.n() > 0)
            header.lz(" | ");
          header.lz("EncodeRequest");
        }
        data.lz(requestText.Trim()).lz(options.LineSeparator);
        AppendLineSeparator(options, data);
      }
      else {
        if (header.n() > 1)
          header.lz(" | ");
        // Writes -1,-1 in place of a range. start and end are left unchanged, so a request body
        // that was not written does not shift the next section's numbering.
        header.lz("RequestLines=-1,-1");
      }
      if (options.CheckStatusCode) {
        // The status code is the element at index 1 of what StringUtil.kv returns for statusLine
        // and " ". With fewer than two elements, no StatusCode directive is written.
        statusParts = StringUtil.kv(statusLine, true, " ");
        if (statusParts.Length >= 2) {
          if (header.n() > 0)
            header.lz(" | ");
          header.lz("StatusCode=").lz(statusParts[1]);
        }
      }
      // Response headers need the check flag, a non-empty stored value and no true
      // ResponseOverride. Numbering follows the same +2 step as the request sections.
      if (options.CheckResponseHeaders && !StringUtil.IsEmpty(options.ResponseHeaders) && ((responseOverride.HasValue && !responseOverride.Value) || !responseOverride.HasValue)) {
        start = start + 2;
        count = StringUtil.tD(options.ResponseHeaders, options.LineSeparator).Length;
        if (header.n() > 0)
          header.lz(" | ");
        end = start + count - 1;
        header.lz("ResponseHeaders=").lz(start).lz(",").lz(end);
        start = end;
        data.lz(options.ResponseHeaders).lz(options.LineSeparator);
        AppendLineSeparator(options, data);
      }
      if (options.CheckResponseLines && ((responseOverride.HasValue && !responseOverride.Value) || !responseOverride.HasValue)) {
        // Starts empty, so a ResolverException in the encoded path leaves it empty, and the branch
        // below then records ResponseLines=-1,-1.
        responseText = "";
        if (options.EncodeResponse) {
          try {
            responseText = StringUtil.oj(options.Transport.u());
          } catch (ResolverException) {
          }
        }
        else
          responseText = StringUtil.Pg(options.Transport.u());
        options.Transport.x();
        // EncodeResponse is written into the directive line even when the response body turns out
        // empty.
        if (options.EncodeResponse) {
          if (header.n() > 0)
            header.lz(" | ");
          header.lz("EncodeResponse");
        }
        // Only a body with non-whitespace content gets a range. end is set from it but start is
        // not moved afterwards, since no later step in this method numbers another section.
        if (!responseText.Trim().Equals("")) {
          start = start + 2;
          // The two StringUtil.ka calls run in this order, first with "\r\n" then with "\n" as the
          // second argument, before the body's element count is taken with LineSeparator.
          responseText = StringUtil.ka(responseText, "\r\n", "\n");
          responseText = StringUtil.ka(responseText, "\n", "\r\n");
          count = StringUtil.tD(responseText, options.LineSeparator).Length;
          if (header.n() > 0)
            header.lz(" | ");
          end = start + count - 1;
          header.lz("ResponseLines=").lz(start).lz(",").lz(end);
          data.lz(responseText.Trim()).lz(options.LineSeparator);
          AppendLineSeparator(options, data);
        }
        else {
          if (header.n() > 0)
            header.lz(" | ");
          header.lz("ResponseLines=-1,-1");
        }
      }
      // IgnoreOrder and CaseInsensitive are bare flags with no value. CaseInsensitive is written
      // from CheckCaseSensitive, which Parse sets from the "caseinsensitive" key.
      if (options.IgnoreOrder) {
        if (header.n() > 0)
          header.lz(" | ");
        header.lz("IgnoreOrder");
      }
      if (options.CheckCaseSensitive) {
        if (header.n() > 0)
          header.lz(" | ");
        header.lz("CaseInsensitive");
      }
      if (options.CheckUrl) {
        if (header.n() > 0)
          header.lz(" | ");
        // "%7C" is the percent-encoded form of "|", the character the directive line uses between
        // entries, and it is passed to StringUtil.ka together with "|" for the URL.
        header.lz("ValidateURL=").lz(StringUtil.ka(url, "|", "%7C"));
      }
      if (header.n() > 0)
        header.lz(" | ");
      // NextData points 3 lines past the last recorded range. Example: end 8 gives NextData=11;
      // with no sections and NextDataOffset 1, end is 1 and NextData=4.
      header.lz("NextData=").lz(end + 3);
      header.lz(options.LineSeparator);

      // The directive line is given to StringUtil.v before the data block, both times with
      // HttpTestFile and true. NextDataOffset advances to end + 3 only when both calls return
      // without a ResolverException, so a failed call leaves the numbering where it was.
      try {
        StringUtil.v(header.ToString(), options.HttpTestFile, true);
        StringUtil.v(data.ToString(), options.HttpTestFile, true);
        options.NextDataOffset = (end + 3);
      } catch (ResolverException) {
      }
    }
    /// <summary>
    /// Adds one more LineSeparator after each block, beyond the one already in each data chain.
    /// </summary>
    private static void AppendLineSeparator(ValidationOptions validationOptions, TextBuffer buffer) {
      buffer.lz(validationOptions.LineSeparator);
    }
  }

  /// <summary>
  /// Visitor node. Accept hands itself to visitor.x and AcceptEmpty hands null to the same method,
  /// so the visitor tells the two cases apart by the argument.
  /// </summary>
  internal class DataNode : VisitableNode , ISessionHandler, IRawStreamWriter{
    protected internal override void Accept(HttpRequestInfo visitor) {
      visitor.x(this);
    }
    protected internal override void AcceptEmpty(HttpRequestInfo visitor) {
      visitor.x(null);
    }
    /// <summary>
    /// position and type are not used. The whole buffer, from offset 0 to its Length, is forwarded
    /// to base.W under the given line, so a null buffer throws on buffer.Length.
    /// </summary>
    public virtual void WriteData(int line, long position, int type, byte[] buffer) {
      base.W(line, buffer, 0, buffer.Length);
    }
  }

  /// <summary>
  /// Same visitor pattern as DataNode, but dispatches through visitor.N with this or null.
  /// </summary>
  internal class ControlNode : VisitableNode, IStreamWriter {
    protected internal override void Accept(HttpRequestInfo visitor) {
      visitor.N(this);
    }
    protected internal override void AcceptEmpty(HttpRequestInfo visitor) {
      visitor.N(null);
    }
  }

  internal class EmptyRecord {
  }

  /// <summary>
  /// Holds request settings as private fields behind Get, Set and Is accessors. Collection getters
  /// return the field itself, so callers that add to GetCookies, GetFormData, GetFilters or
  /// GetExtraHeaders change this object's state directly.
  /// </summary>
  internal class RequestOptions {
    private System.Collections.Generic.IList<string> extraHeaders = new ItemList<string>();
    private ItemList<string> allowedHosts = new ItemList<string>();
    private ItemList<string> blockedHosts = new ItemList<string>();
    private BinaryValue transformer = null;
    private ParameterMap options = new ParameterMap();
    private TypedHashtable<string, string> headers = new TypedHashtable<string, string>();
    private string lineSeparator = null;
    private string targetUrl = null;
    private string hostname = null;
    private string charset = "utf-8";
    private string authDomain = null;
    private string username = null;
    private string password = null;
    private string contentType = "application/x-www-form-urlencoded";
    private string httpVersion = null;
    private string userAgent = null;
    private string cookieJar = null;
    private string cookieHeader = null;
    private string referrer = null;
    private string realm = null;
    private string domainName = null;
    private string proxyUser = null;
    private string authScheme = null;
    private string clientCertificate = null;
    /// <summary>
    /// Comma-separated default list of Kerberos encryption type names, kept as one string.
    /// </summary>
    private string kerberosEncryption = "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5";
    private bool forceKerberos = false;
    private bool useDefaultCredentials = false;
    private string keyFile = null;
    private string credentialsFile = null;
    private string logFile = null;
    private string sessionId = null;
    private string scopeName = null;
    private string urlPattern = null;
    private string searchPath = null;
    private string template = null;
    private string alias = null;
    protected internal string domain = null;
    private string profile = null;
    private string passphrase = null;
    private bool followRedirects = true;
    private bool verifyHostname = true;
    /// <summary>
    /// Defaults are 60 seconds for the timeout, and 100 * 1024 = 102400 and 256 * 1024 = 262144 for
    /// the two size limits.
    /// </summary>
    private int timeoutSeconds = 60;
    private int maxDataSize = 100 * 1024;
    private int maxBufferSize = 256 * 1024;
    private bool tracing = false;
    private bool secure = false;
    private bool useProxy = false;
    private bool useSsl = false;
    private bool compressed = false;
    private string outputFile = null;
    /// <summary>
    /// expectedErrorCode and port start at -1, and targets and statusCodes start as empty arrays,
    /// until a setter assigns them.
    /// </summary>
    private int expectedErrorCode = -1;
    private string authType = null;
    private bool verifyCertificate = false;
    private ValidationOptions validationOptions = null;
    private string proxy = null;
    private ColumnCollection<string> cookies = new ColumnCollection<string>();
    private ColumnCollection<string> formData = new ColumnCollection<string>();
    private ColumnCollection<FilterEntry> filters = new ColumnCollection<FilterEntry>();
    private string[] targets = new string[0];
    private bool autoNegotiate = true;
    private int[] statusCodes = new int[0];
    private string serviceName = null;
    /// <summary>
    /// Stored as a string rather than a bool, with "false" as the default.
    /// </summary>
    private string preserveConnection = "false";
    private int port = -1;
    private string versionTag = null;
    private string traceFile = null;
    private string requestFile = null;
    private string responseFile = null;
    private string authMode = "auto";
    private string sessionName = null;
    private string accept = null;
    private int retryCount = 0;
    private string body = null;
    private string referer = null;
    private string content = null;
    public RequestOptions() {
    }
    public string GetLineSeparator() {
      string result = lineSeparator;
      return result;
    }
    public void SetLineSeparator(string value) {
      lineSeparator = value;
    }
    public BinaryValue GetTransformer() {
      BinaryValue result = transformer;
      return result;
    }
    public string GetHostname() {
      string result = hostname;
      return result;
    }
    public void SetHostname(string value) {
      hostname = value;
    }
    public string GetTargetUrl() {
      string result = targetUrl;
      return result;
    }
    public string GetCharset() {
      string result = charset;
      return result;
    }
    public void SetCharset(string value) {
      charset = value;
    }

    public TypedHashtable<string, string> GetHeaders() {
      TypedHashtable<string, string> result = headers;
      return result;
    }
    public void AddHeader(string name, string value) {
      headers.Replace(name, value);
    }

    public System.Collections.Generic.IList<string> GetExtraHeaders() {
      System.Collections.Generic.IList<string> result = extraHeaders;
      return result;
    }
    public void AddExtraHeader(string value) {
      extraHeaders.Add(value);
    }
    public string GetPassword() {
      string result = password;
      return result;
    }
    public void SetPassword(string value) {
      password = value;
    }
    public string GetUsername() {
      string result = username;
      return result;
    }
    public void SetUsername(string value) {
      username = value;
    }
    public string GetAuthDomain() {
      string result = authDomain;
      return result;
    }
    public string GetContentType() {
      string result = contentType;
      return result;
    }
    public void SetContentType(string value) {
      contentType = value;
    }
    public bool IsTracing() {
      bool result = tracing;
      return result;
    }
    public void SetTracing(bool value) {
      tracing = value;
    }
    public void SetSecure(bool value) {
      secure = value;
    }
    public bool IsSecure() {
      bool result = secure;
      return result;
    }

    public ColumnCollection<string> GetCookies() {
      ColumnCollection<string> result = cookies;
      return result;
    }
    public string GetProxy() {
      string result = proxy;
      return result;
    }
    public ColumnCollection<string> GetFormData() {
      ColumnCollection<string> result = formData;
      return result;
    }
    public string GetAccept() {
      string result = accept;
      return result;
    }
    public void SetAccept(string value) {
      accept = value;
    }
    public int GetRetryCount() {
      int result = retryCount;
      return result;
    }
    public void SetRetryCount(int value) {
      retryCount = value;
    }
    public string GetBody() {
      string result = body;
      return result;
    }
    public void SetBody(string value) {
      body = value;
    }
    public string GetReferer() {
      string result = referer;
      return result;
    }
    public void SetReferer(string value) {
      referer = value;
    }
    public string GetContent() {
      string result = content;
      return result;
    }
    public void SetContent(string value) {
      content = value;
    }
    public ParameterMap GetOptions() {
      ParameterMap result = options;
      return result;
    }
    /// <summary>
    /// Returns null when name is not a key rather than throwing; otherwise the value from options.k
    /// is cast to string.
    /// </summary>
    public string GetOption(string name) {
      string result;
      if (options.ContainsKey(name)) {
        result = (string) options.k(name);
      }
      else {
        result = null;
      }
      return result;
    }
    public void SetOption(string name, string value) {
      options.c(name, value);
    }
    public bool IsFollowRedirects() {
      bool result = followRedirects;
      return result;
    }
    public bool IsUseProxy() {
      bool result = useProxy;
      return result;
    }
    public void SetUseProxy(bool value) {
      useProxy = value;
    }
    public bool IsUseSsl() {
      bool result = useSsl;
      return result;
    }
    public void SetUseSsl(bool value) {
      useSsl = value;
    }
    public string GetAuthType() {
      string result = authType;
      return result;
    }
    public void SetAuthType(string value) {
      authType = value;
    }
    public bool IsVerifyCertificate() {
      bool result = verifyCertificate;
      return result;
    }
    public void SetVerifyCertificate(bool value) {
      verifyCertificate = value;
    }

    public string GetHttpVersion() {
      string result = httpVersion;
      return result;
    }
    /// <summary>
    /// Accepts "1" or "1.0" (both stored as "1.0"), "1.1" and "2.0". Any other non-empty value
    /// throws BsonFormatException and leaves httpVersion unchanged. A value that is empty per
    /// StringUtil.IsEmpty sets "1.1".
    /// </summary>
    public void SetHttpVersion(string value) {
      // Determine HTTP Version to use
      string version;
      if (!StringUtil.IsEmpty (value)) {
        version = value;
        if (version.Equals ("1.0") || version.Equals ("1"))
          httpVersion = "1.0";
        else if (version.Equals ("1.1"))
          httpVersion = "1.1";
        else if (version.Equals ("2.0"))
          httpVersion = "2.0";
        else
          throw new BsonFormatException ("Unknown HTTP Protocol version: " + version);
      }
      else {
        // Default to 1.1
        httpVersion = "1.1";
      }
    }
    public string GetUserAgent() {
      string result = userAgent;
      return result;
    }

    public bool IsCompressed() {
      bool result = compressed;
      return result;
    }
    public void SetCompressed(bool value) {
      compressed = value;
    }
    public string GetCookieJar() {
      string result = cookieJar;
      return result;
    }
    public void SetCookieJar(string value) {
      cookieJar = value;
    }
    public string GetCookieHeader() {
      string result = cookieHeader;
      return result;
    }
    public void SetCookieHeader(string value) {
      cookieHeader = value;
    }
    public string GetReferrer() {
      string result = referrer;
      return result;
    }
    public void SetReferrer(string value) {
      referrer = value;
    }
    public string GetRealm() {
      string result = realm;
      return result;
    }
    public void SetRealm(string value) {
      realm = value;
    }
    public string GetDomainName() {
      string result = domainName;
      return result;
    }
    public void SetDomainName(string value) {
      domainName = value;
    }
    public string GetProxyUser() {
      string result = proxyUser;
      return result;
    }
    public void SetProxyUser(string value) {
      proxyUser = value;
    }
    public string GetAuthScheme() {
      string result = authScheme;
      return result;
    }
    public void SetAuthScheme(string value) {
      authScheme = value;
    }
    public string GetClientCertificate() {
      string result = clientCertificate;
      return result;
    }
    public void SetClientCertificate(string value) {
      clientCertificate = value;
    }
    public string GetKerberosEncryption() {
      string result = kerberosEncryption;
      return result;
    }
    public void SetKerberosEncryption(string value) {
      kerberosEncryption = value;
    }
    public bool IsForceKerberos() {
      bool result = forceKerberos;
      return result;
    }
    public void SetForceKerberos(bool value) {
      forceKerberos = value;
    }
    public bool IsUseDefaultCredentials() {
      bool result = useDefaultCredentials;
      return result;
    }

    public string GetCredentialsFile() {
      string result = credentialsFile;
      return result;
    }
    public string GetKeyFile() {
      string result = keyFile;
      return result;
    }
    public void SetKeyFile(string value) {
      keyFile = value;
    }
    public string GetOutputFile() {
      string result = outputFile;
      return result;
    }
    public void SetOutputFile(string value) {
      outputFile = value;
    }
    public ValidationOptions GetValidationOptions() {
      ValidationOptions result = validationOptions;
      return result;
    }
    public void SetValidationOptions(ValidationOptions value) {
      validationOptions = value;
    }
    public string GetLogFile() {
      string result = logFile;
      return result;
    }
    public void SetLogFile(string value) {
      logFile = value;
    }
    public string GetPreserveConnection() {
      string result = preserveConnection;
      return result;
    }
    public void SetPreserveConnection(string value) {
      preserveConnection = value;
    }
    public string GetRequestFile() {
      string result = requestFile;
      return result;
    }
    public void SetRequestFile(string value) {
      requestFile = value;
    }
    public string GetResponseFile() {
      string result = responseFile;
      return result;
    }
    public string GetSessionName() {
      string result = sessionName;
      return result;
    }
    public void SetSessionName(string value) {
      sessionName = value;
    }
    public string GetTraceFile() {
      string result = traceFile;
      return result;
    }
    public void SetTraceFile(string value) {
      traceFile = value;
    }
    public int GetPort() {
      int result = port;
      return result;
    }
    public void SetPort(int value) {
      port = value;
    }
    public string GetServiceName() {
      string result = serviceName;
      return result;
    }
    public void SetServiceName(string value) {
      serviceName = value;
    }
    public string GetAuthMode() {
      string result = authMode;
      return result;
    }
    public void SetAuthMode(string value) {
      authMode = value;
    }
    public string GetVersionTag() {
      string result = versionTag;
      return result;
    }
    public void SetVersionTag(string value) {
      versionTag = value;
    }
    public string GetSessionId() {
      string result = sessionId;
      return result;
    }
    public bool IsAutoNegotiate() {
      bool result = autoNegotiate;
      return result;
    }
    public void SetAutoNegotiate(bool value) {
      autoNegotiate = value;
    }
    public ColumnCollection<FilterEntry> GetFilters() {
      ColumnCollection<FilterEntry> result = filters;
      return result;
    }
    public string[] GetTargets() {
      string[] result = targets;
      return result;
    }
    public void SetTargets(string[] value) {
      targets = value;
    }
    public int[] GetStatusCodes() {
      int[] result = statusCodes;
      return result;
    }
    public void SetStatusCodes(int[] value) {
      statusCodes = value;
    }
    /// <summary>
    /// Replaces the whole allowedHosts list with the result of StringUtil.Po on
    /// StringUtil.tt(value, true), rather than adding to it.
    /// </summary>
    public void SetAllowedHosts(string value) {
      allowedHosts = StringUtil.Po(StringUtil.tt(value, true));
    }
    public ItemList<string> GetAllowedHosts() {
      ItemList<string> result = allowedHosts;
      return result;
    }
    public ItemList<string> GetBlockedHosts() {
      ItemList<string> result = blockedHosts;
      return result;
    }
    public string GetScopeName() {
      string result = scopeName;
      return result;
    }
    public void SetScopeName(string value) {
      scopeName = value;
    }
    public string GetUrlPattern() {
      string result = urlPattern;
      return result;
    }
    public void SetUrlPattern(string value) {
      urlPattern = value;
    }
    public string GetSearchPath() {
      string result = searchPath;
      return result;
    }
    public void SetSearchPath(string value) {
      searchPath = value;
    }
    public string GetTemplate() {
      string result = template;
      return result;
    }
    public void SetTemplate(string value) {
      template = value;
    }
    public string GetAlias() {
      string result = alias;
      return result;
    }
    public void SetAlias(string value) {
      alias = value;
    }

    public int GetMaxDataSize() {
      int result = maxDataSize;
      return result;
    }
    public int GetMaxBufferSize() {
      int result = maxBufferSize;
      return result;
    }
    public void SetMaxBufferSize(int value) {
      maxBufferSize = value;
    }
    public int GetTimeoutSeconds() {
      int result = timeoutSeconds;
      return result;
    }
    public void SetTimeoutSeconds(int value) {
      timeoutSeconds = value;
    }
    public string GetDomain() {
      string result = domain;
      return result;
    }
    public void SetDomain(string value) {
      domain = value;
    }
    public string GetProfile() {
      string result = profile;
      return result;
    }
    public void SetProfile(string value) {
      profile = value;
    }
    public string GetPassphrase() {
      string result = passphrase;
      return result;
    }
    public void SetPassphrase(string value) {
      passphrase = value;
    }

    public bool IsVerifyHostname() {
      bool result = verifyHostname;
      return result;
    }
    public void SetVerifyHostname(bool value) {
      verifyHostname = value;
    }

    public int GetExpectedErrorCode() {
      int result = expectedErrorCode;
      return result;
    }
    /// <summary>
    /// Takes a string; the stored int comes from StringUtil.eD with 1 as the second argument.
    /// </summary>
    public void SetExpectedErrorCode(string value) {
      expectedErrorCode = StringUtil.eD (value, 1);
    }
  }

  /// <summary>
  /// Filled by Parse and then shared with ValidationRecorder. The Check flags choose which
  /// directives WriteValidation emits, while RequestHeaders, ResponseHeaders, RequestLines,
  /// Transport and NextDataOffset carry state between RecordSession, WriteChunk and
  /// WriteValidation.
  /// </summary>
  internal class ValidationOptions {
    public bool CheckStatusCode = false;
    public bool CheckResponseHeaders = false;
    public bool CheckRequestHeaders = false;
    public bool CheckResponseLines = false;
    public bool CheckRequestLines = false;
    public bool CheckUrl = false;
    public bool CheckHttpMethod = false;
    public bool CheckCaseSensitive = false;
    public bool IgnoreOrder = false;
    public bool EncodeRequest = false;
    public bool EncodeResponse = false;
    /// <summary>
    /// Three-state: only a true value suppresses the request or response sections in
    /// WriteValidation, and null and false behave the same.
    /// </summary>
    public System.Nullable<bool> RequestOverride = null;
    public System.Nullable<bool> ResponseOverride = null;
    public ByteBuffer Transport = new ByteBuffer();
    public string LineSeparator;
    /// <summary>
    /// The test-file line number where the next data block goes. Parse sets it, and WriteValidation
    /// moves it to end + 3 after each successful write.
    /// </summary>
    public int NextDataOffset = 0;
    public string HttpTestFile;
    // The Request String that was sent to the Server
    // HTTP headers, URL, url-parameters and cookies
    public string RequestHeaders;
    // The Request content (POST content) that was sent
    public string RequestLines;
    // The Response String that was received from the Server
    // Response headers and cookies
    public string ResponseHeaders;

    public static ValidationOptions Parse(string testFile, string checks) {
      string fileText = null;
      ValidationOptions result = new ValidationOptions();
      // fileText stays null when exists is false, so the separator and offset below fall back to
      // "\r\n" and 1.
      bool exists = new FileSession(testFile).m();
      if (exists)
        fileText = StringUtil.n(testFile, "utf-8");
      result.LineSeparator = "\r\n";
      if (exists) {
        // "\r\n" wins whenever it appears anywhere. "\n" is chosen only for a file with "\n" and
        // no "\r\n", and a file with neither keeps "\r\n".
        if (!fileText.Contains("\r\n")) {
          if (fileText.Contains("\n"))
            result.LineSeparator = "\n";
        }
      }
      // Number of lines already in the test file
      if (!StringUtil.IsEmpty(fileText)) {
        // Example: a file whose text yields 10 elements from StringUtil.tD with the separator
        // gives NextDataOffset 13. An empty or missing file gives 1.
        int lineCount = StringUtil.tD(fileText, result.LineSeparator).Length;
        result.NextDataOffset = lineCount + 3;
      }
      else
        result.NextDataOffset = 1;
      // Test File that was used
      result.HttpTestFile = testFile;

      // No verification was used
      if (StringUtil.IsEmpty(checks)) {
        // With no checks given, only the request and response bodies are checked, and every other
        // flag keeps its false default.
        result.CheckRequestLines = true;
        result.CheckResponseLines = true;
        return result;
      }

      // Verification parameters
      string[] keys = StringUtil.tD(checks, ",");
      // Each key is tested against the known names with StringUtil.eq; the first match sets one
      // flag and continue skips the rest. Unknown keys set nothing and raise no error, and a
      // repeated key just sets the same flag again.
      for (int index = 0; index < keys.Length; index++) {
        string key = keys[index];

        // StatusCode
        if (StringUtil.eq(key, "statuscode")) {
          result.CheckStatusCode = true;
          continue;
        }

        // Check Request Headers
        if (StringUtil.eq(key, "requestheaders")) {
          result.CheckRequestHeaders = true;
          continue;
        }

        // Check Response Headers
        if (StringUtil.eq(key, "responseheaders")) {
          result.CheckResponseHeaders = true;
          continue;
        }

        // Check on HTTP Request Body
        if (StringUtil.eq(key, "requestlines")) {
          result.CheckRequestLines = true;
          continue;
        }

        // Check on HTTP Response Body
        if (StringUtil.eq(key, "responselines")) {
          result.CheckResponseLines = true;
          continue;
        }

        // Check on HTTP URL
        if (StringUtil.eq(key, "validateurl")) {
          result.CheckUrl = true;
          continue;
        }

        // Check on URL HTTP Type
        if (StringUtil.eq(key, "validatehttpmethod")) {
          result.CheckHttpMethod = true;
          continue;
        }

        // Ignore Response Headers and Data Order
        if (StringUtil.eq(key, "ignoreorder")) {
          result.IgnoreOrder = true;
          continue;
        }

        // Check Request/Response CaseSensitive
        if (StringUtil.eq(key, "caseinsensitive")) {
          result.CheckCaseSensitive = true;
          continue;
        }

        // All text data is encoded before compared
        if (StringUtil.eq(key, "encoderequest")) {
          result.EncodeRequest = true;
          continue;
        }

        // All text data is encoded before compared
        if (StringUtil.eq(key, "encoderesponse")) {
          result.EncodeResponse = true;
          continue;
        }
      }
      return result;
    }
    /// <summary>
    /// Lists the enabled flags in a fixed order, then LineSeparator and HttpTestFile when
    /// non-empty, with AppendSeparator putting "," between entries.
    /// </summary>
    public override string ToString() {
      TextBuffer text = new TextBuffer();
      if (this.CheckStatusCode)
        text.lz("StatusCode");
      if (CheckRequestHeaders) {
        AppendSeparator(text);
        text.lz("RequestHeaders");
      }
      if (CheckResponseHeaders) {
        AppendSeparator(text);
        text.lz("ResponseHeaders");
      }
      if (CheckRequestLines) {
        AppendSeparator(text);
        text.lz("RequestLines");
      }
      if (CheckResponseLines) {
        AppendSeparator(text);
        text.lz("ResponseLines");
      }
      if (CheckUrl) {
        AppendSeparator(text);
        text.lz("ValidateUrl");
      }
      if (this.CheckHttpMethod) {
        AppendSeparator(text);
        text.lz("ValidateHttpMethod");
      }
      if (IgnoreOrder) {
        AppendSeparator(text);
        text.lz("IgnoreOrder");
      }
      if (CheckCaseSensitive) {
        AppendSeparator(text);
        text.lz("CaseSensitive");
      }
      if (this.EncodeRequest) {
        AppendSeparator(text);
        text.lz("EncoderRequest");
      }
      if (EncodeResponse) {
        AppendSeparator(text);
        text.lz("EncoderResponse");
      }
      if (!StringUtil.IsEmpty(LineSeparator)) {
        AppendSeparator(text);
        text.lz("LineSeparator=").lz(LineSeparator);
      }
      if (!StringUtil.IsEmpty(HttpTestFile)) {
        AppendSeparator(text);
        text.lz("HttpTestFile=").lz(HttpTestFile);
      }
      string str = text.ToString();
      return str;
    }

    /// <summary>
    /// The "," goes in only when text.n() is above zero, so the first entry has no leading comma.
    /// </summary>
    private void AppendSeparator(TextBuffer text) {
      if (text.n() > 0)
        text.lz(",");
    }
  }

  /// <summary>
  /// Wraps one HttpSession created with a null argument, tracking target, index, a byte count and
  /// an authenticated flag beside it.
  /// </summary>
  internal class ProxyConnection {
    private string target;
    private long transferredBytes;
    private int connectionIndex;
    private bool authenticated = false;
    private HttpSession session;
    public ProxyConnection(string targetName, int index) {
      target = targetName;
      session = new HttpSession(null);
      connectionIndex = index;
      // Only a non-empty target gets "KeepAlive=True" and "PreserveConnection=true" passed to
      // session.Oj; a null or empty target leaves the session as constructed.
      if (target != null && target.Length > 0) {
        session.Oj("KeepAlive=True");
        session.Oj("PreserveConnection=true");
      }
    }
    public bool IsAuthenticated() {
      bool result = authenticated;
      return result;
    }
    public string GetTarget() {
      string result = target;
      return result;
    }
    public long GetTransferredBytes() {
      long result = transferredBytes;
      return result;
    }
    public bool IsReady() {
      // Both session.c() and session.m() must be true, and m() is not called when c() is false.
      bool result = session.c() && session.m();
      return result;
    }
    public string GetResponseText() {
      string result = session.u();
      return result;
    }
    /// <summary>
    /// ApplyUrl runs first and parses url with System.Uri, so a relative or malformed url throws
    /// UriFormatException before session.OL is reached.
    /// </summary>
    public void Connect(string url) {
      ApplyUrl(url);
      session.OL(url);
    }
    /// <summary>
    /// Returns the same session the handler was given to, so the caller can drive it directly.
    /// ResetTransferredData and Close later call O(null) on this session.
    /// </summary>
    public HttpSession AttachHandler(ISessionHandler handler) {
      session.O(handler);
      HttpSession result = session;
      return result;
    }
    /// <summary>
    /// A negative bytes leaves transferredBytes unchanged, and Reset passes 0. session.O(null) runs
    /// before the header scan.
    /// </summary>
    public void ResetTransferredData(long bytes) {
      if (bytes >= 0)
        transferredBytes = bytes;
      session.O(null);
      session.Oj("ResetTransferredData");
      bool persistentAuth = false;
      // Every header is checked, and a later "Persistent-Auth" overrides an earlier one, so the
      // last such header decides persistentAuth. The scan runs before session.p() and session.f().
      for (int index = 0; index < session.o(); index++) {
        string headerName = session.m(index);

        if (headerName.Equals("Persistent-Auth")) {
          string headerValue = session.t(index);
          persistentAuth = NameEquality.c(headerValue, "true");
        }
      }
      session.p();
      session.f();
      // "PostDataAfterNegotiate=false" is passed only when the last Persistent-Auth value matched
      // "true" per NameEquality.c.
      if (persistentAuth) {
        // Reset the AutoNegotiation for new Exchange
        session.Oj("PostDataAfterNegotiate=false");
      }
    }
    internal void Reset() {
      ResetTransferredData(0);
    }
    internal void MarkAuthenticated() {
      authenticated = true;
    }
    /// <summary>
    /// Calls session.O(null) and session.Q(false), then disposes the session, so this
    /// ProxyConnection must not be used after Close.
    /// </summary>
    internal void Close() {
      session.O(null);
      session.Q(false);
      session.Dispose();
    }
    /// <summary>
    /// Only Host and Scheme of the parsed URI are passed on, through session.OR and session.Ox.
    /// </summary>
    private void ApplyUrl(string url) {
      System.Uri uri = new System.Uri(url);
      session.OR(uri.Host);
      session.Ox(uri.Scheme);
    }
  }

  /// <summary>
  /// Static VerifyCertificate decides whether a server certificate is accepted against a configured
  /// spec and logs the result. The static methods do not use the instance fields.
  /// </summary>
  internal class CertificateValidator {

    // Certificate Manager is responsible to verify SSL Certs
    protected internal RowValues PendingData = new RowValues();
    protected internal ISymbolTable Session = null;
    protected internal byte[] Certificate = null;
    protected internal RowValues CertCache = new RowValues();
    protected internal bool Enabled = true;
    private string storeName = null;
    private string storeType = null;
    private string storePassword = null;
    private string subject = null;
    private string hostName = null;
    private bool validateChain = true;

    /// <summary>
    /// Receives callbacks from CertMatcher, and only AddCertificate keeps anything, storing each
    /// certificate's bytes in the order they arrive. GetCertificates returns null until the first
    /// AddCertificate call.
    /// </summary>
    private sealed class CertCollector : ValidationCallback {
      private ItemList<byte[]> certificates;
      public ItemList<byte[]> GetCertificates() {
        ItemList<byte[]> result = certificates;
        return result;
      }
      public void HandleBinary(byte[] data, string name, string type, string value, int start, int length) {

      }
      public void AddCertificate(byte[] certificate, string subjectName, string issuer, string thumbprint, bool valid) {
        if (this.certificates == null)
          this.certificates = new ItemList<byte[]> ();
        this.certificates.Add(certificate);
      }
      public void HandleStatus(int code, string message) {

      }
      public void HandleString(string text, int start, string value, int length) {

      }
      public void HandleLine(string line) {

      }
      public void HandleMessage(int code, string name, string message) {

      }
    }
    /// <summary>
    /// Writes nothing unless logName is non-empty and LogManager.n returns a logger. Any exception,
    /// including one from StringUtil.oj on serverCert, is swallowed, so logging never changes the
    /// verification result.
    /// </summary>
    public static void LogVerification(string logName, string trustedCert, byte[] serverCert, bool accepted) {
      try {
        // Send Record
        if (!StringUtil.IsEmpty(logName)) {
          LogManager log = LogManager.n(logName);
          if (log != null) {
            string source = "SSL ";
            string category = "Certif";
            // {0} to {4} take trustedCert, the StringUtil.oj form of serverCert, StringUtil.ce of
            // accepted, source and category.
            log.E(4, "[ |Q-Id]\t[{3}|{4}] Certificate verification succeeded! User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}",
              new string[] { trustedCert, StringUtil.oj(serverCert), StringUtil.ce(accepted), source, category }, source, category);
          }
        }
      }
      catch (Exception) {

      }
    }
    /// <summary>
    /// Builds one heading ("Server Certs:" or "Client Certs:"), then one line per certificate with
    /// its zero-based index and StringUtil.oj form, and sends it all as a single text through
    /// log.i. Exceptions are swallowed as in LogVerification.
    /// </summary>
    public static void LogCertificates(string logName, ItemList<byte[]> certificates, bool isServer) {
      try {
        // Send the validated certificates
        if (!StringUtil.IsEmpty(logName)) {
          LogManager log = LogManager.n(logName);
          if (log != null && certificates != null) {
            TextBuffer text = new TextBuffer();
            if (isServer) {
              text.lz("Server Certs:\r\n");
            } else {
              text.lz("Client Certs:\r\n");
            }
            for (int index = 0; index < certificates.MW(); index++) {
              if (isServer) {
                text.lz("Server Cert");
              }
              else {
                text.lz("Client Cert");
              }
              text.lz(StringUtil.th("{0}: [{1}]\r\n", index + "", StringUtil.oj(certificates.sV(index))));
            }
            log.i(5, text.ToString(), "SSL ", "Certif");
          }
        }
      }
      catch (Exception) {

      }
    }
    /// <summary>
    /// Decision order: a null, empty or "trusted" spec (in any case) returns the caller's accepted
    /// value, and "*" returns true. Otherwise the server chain is read and compared with each
    /// fingerprint and then, for an RSA public key spec, with each key. Any exception gives false,
    /// and the server certificate list is logged only on the false path, when it was read.
    /// </summary>
    public static bool VerifyCertificate(string trustedCert, string logName, byte[] serverCert, bool accepted) {
      bool result = false;
      string certSpec = trustedCert;
      ItemList<byte[]> serverCerts = null;
      try {
        if (certSpec == null || certSpec.Length <= 0 || certSpec.ToLower().Equals("trusted")) {
          LogVerification(logName, certSpec, serverCert, accepted);
          return accepted;
        }
        if (certSpec.Equals("*")) {
          LogVerification(logName, certSpec, serverCert, true);
          return true;
        }
        // Read the server certificate chain
        CertCollector collector = new CertCollector();
        CertMatcher matcher = new CertMatcher(collector);
        // matcher gets 9 through O before serverCert is given through F and acs() runs.
        // serverCerts is then read from the collector, so it holds whatever CertMatcher passed to
        // AddCertificate.
        matcher.O(9);
        matcher.F(serverCert);
        matcher.acs();
        serverCerts = collector.GetCertificates();
        string fingerprints = "";
        // Support multiple certificates
        fingerprints = certSpec.Replace(" ", "").Replace(":", "");
        CertMatcher comparer = new CertMatcher();
        string[] entries;
        if (fingerprints.IndexOf(";") > -1) {
          entries = NameEquality.g(fingerprints, ";");
        }
        else {
          entries = new string[] { fingerprints };
        }
        for (int entryIndex = 0; entryIndex < entries.Length; entryIndex++) {
          string entry = entries[entryIndex];
          // comparer is reused for every certificate, with n() called before each P(). An entry
          // matches if NameEquality.c finds it equal to either comparer.u() or comparer.T().
          for (int certIndex = 0; certIndex < serverCerts.MW(); certIndex++) {
            comparer.n();
            comparer.P(serverCerts.sV(certIndex));
            if (NameEquality.c(entry, comparer.u())) {
              LogVerification(logName, certSpec, serverCert, true);
              return true;
            }
            if (NameEquality.c(entry, comparer.T())) {
              LogVerification(logName, certSpec, serverCert, true);
              return true;
            }
          }
        }
        // Check RSA-Format for Public Key
        if (certSpec.StartsWith("-----BEGIN RSA PUBLIC KEY-----")) {
          CertCollector keyCollector = new CertCollector();
          comparer.n();
          comparer.S(keyCollector);
          comparer.O(9);
          comparer.J(certSpec);
          comparer.acs();
          ItemList<byte[]> keys = keyCollector.GetCertificates();
          for (int certIndex = 0; certIndex < serverCerts.MW(); certIndex++) {
            for (int keyIndex = 0; keyIndex < keys.MW(); keyIndex++) {
              if (StringUtil.tz(serverCerts.sV(certIndex), keys.sV(keyIndex))) {
                LogVerification(logName, certSpec, serverCert, true);
                return true;
              }
            }
          }
        }
      }
      catch (Exception) {
        result = false;
      }
      // Reached only when nothing matched or an exception occurred, and result is false on both
      // paths.
      if (serverCerts != null) {
        LogCertificates(logName, serverCerts, true);
      }
      return result;
    }
    protected virtual void Initialize(ISymbolTable table) {

    }
    public CertificateValidator() {
    }
  }

  /// <summary>
  /// Follows a stream of name and value pairs. MarkIfChanged and CheckValue drive a flag that opens
  /// collection and closes it when the baseline key is seen, and Collect sorts values by key into a
  /// rule match and exact, contains and ends-with lists.
  /// </summary>
  internal class HeaderFilter : FilterBase {
    private FilterEntry matchedEntry = null;
    private bool changed = false;
    private string baseline = null;
    private ColumnCollection<string> exactValues = null;
    private ColumnCollection<string> containsValues = null;
    private ColumnCollection<string> endsWithValues = null;
    protected internal ColumnCollection<string> ContainsKeys = null;
    protected internal ColumnCollection<string> ExactKeys = null;
    protected internal ColumnCollection<string> EndsWithKeys = null;
    protected internal ColumnCollection<string> RuleKeys = null;
    protected internal ColumnCollection<FilterEntry> RuleEntries = null;
    protected internal static readonly string DefaultStatusCode = "500";
    public void MarkIfChanged(TextBuffer text) {
      // Sets changed only when it is false and baseline is null or equal to text. Example: with
      // baseline "X", text "X" sets it and text "Y" leaves it false; once true, it stays true
      // here.
      if (!(changed || (baseline != null && !text.ToString().Equals(baseline)))) {
        changed = true;
      }
    }
    /// <summary>
    /// Does nothing while changed is false. A null value is not collected, but a key equal to
    /// baseline still clears changed.
    /// </summary>
    public void CheckValue(TextBuffer name, string value) {
      if (changed) {
        string key = name.ToString();
        if (value != null) {
          this.Collect(key, value);
        }
        if (key.Equals(baseline)) {
          changed = false;
        }
      }
    }
    private void Collect(string key, string value) {
      FilterEntry entry;
      // RuleEntries is read through O at RuleKeys' position of key, so the two collections must
      // stay in the same order. A "CONTAINS" mode (per StringUtil.eq) tests for a substring and
      // any other mode tests for equality; a later match replaces matchedEntry.
      if (RuleKeys != null && RuleKeys.Contains(key)) {
        entry = RuleEntries.O(RuleKeys.IndexOf(key));
        if (StringUtil.eq(entry.N(), "CONTAINS")) {
          if (value.Contains(entry.U())) {
            matchedEntry = entry;
          }
        }
        else {
          // Not Contains
          if (value.Equals(entry.U())) {
            matchedEntry = entry;
          }
        }
      }
      // ExactKeys, ContainsKeys and EndsWithKeys are used without a null check, so they must be
      // set before any non-empty value arrives; empty values are never added. A key present in
      // several lists adds its StringUtil.og form to each.
      if (value.Length > 0 && ExactKeys.Contains(key)) {
        exactValues.Add(StringUtil.og(value));
      }
      if (value.Length > 0 && ContainsKeys.Contains(key)) {
        containsValues.Add(StringUtil.og(value));
      }
      if (value.Length > 0 && EndsWithKeys.Contains(key)) {
        endsWithValues.Add(StringUtil.og(value));
      }
    }
  }
}
