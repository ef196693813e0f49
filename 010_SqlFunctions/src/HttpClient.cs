/*
 * Implements an HTTP client on top of ClientBase. It sends GET, POST, HEAD, PUT and DELETE
 * requests over its own socket engine, through HttpWebRequest when usePlatformClient is set, or
 * over an Http2Session when httpVersion is "2.0" and the server agrees to h2. Each verb method
 * stores the URL with ApplyUrl and calls DoAction. Its PerformAction loop computes the
 * Authorization headers, sends the request through SendRequest, and runs the request again when a
 * redirect or an authentication challenge asks for it. Response bytes reach FireData, or
 * OnHttp2Event for HTTP/2. These drive the responseState and transferMode state machines, pass
 * headers to ProcessHeader, and buffer the body or hand it on. PerformAction allows one action at
 * a time: it refuses to start while currentAction is non-zero and sets it back to 0 when its loop
 * ends.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace SqlFunctions {
  internal class HttpClient : ClientBase {
    /// <summary>
    /// Code of the action in progress, as set by the public verbs: 1 GET, 2 POST, 3 HEAD, 4 the
    /// progress step, 5 PUT, 6 DELETE, and 0 when idle. BuildHeaders, CheckResponse, TryRedirect
    /// and ReceiveResponse all branch on it, and CheckResponse switches it to 1 after a 303.
    /// </summary>
    private int currentAction = 0;
    /// <summary>
    /// Receive phase: 0 waits for a status line, 1 reads headers, 2 reads the body, 3 marks an
    /// HTTP/1.x response as complete, and 4 marks an HTTP/2 stream as complete. The ee() wait loops
    /// in ReceiveResponse and SendHttp2Request spin until it reaches the value they need.
    /// </summary>
    protected internal int responseState = 0;
    /// <summary>
    /// Tells how the body length is known. 0 means not yet known, 1 means Content-Length with
    /// remainingLength bytes left, 2 means a chunk-size line is expected, 3 means inside chunk
    /// data, 4 means reading chunked trailer headers, and 5 means reading the two bytes that close
    /// a chunk.
    /// </summary>
    private int transferMode = 0;
    /// <summary>
    /// Destination of body bytes: 1 stores them in transferredData, 2 writes them through a(...)
    /// when a() reported true, and 0 follows a failed write, after which bytes are counted but
    /// neither stored nor written.
    /// </summary>
    protected internal int outputMode = 0;
    /// <summary>
    /// Bytes still expected in the current Content-Length body, the current chunk, or the chunk
    /// terminator. FireData decrements it and ContinueChunk tests it for zero to move to the next
    /// state.
    /// </summary>
    private long remainingLength = 0L;
    /// <summary>
    /// Response body bytes as received, before any decompression, for the current attempt.
    /// ResetSslStage clears it, wA reports it, and the BytesTransferred setting returns it.
    /// </summary>
    private long bytesTransferred = 0L;
    /// <summary>
    /// Byte total that FireRaw increases for raw traffic and the body handlers increase by the
    /// decoded length. GetUploadPosition returns this value.
    /// </summary>
    private long totalBytes = 0L;
    /// <summary>
    /// When false, BuildHeaders asks for Connection: close on 1.1 and 2.0, and PerformAction waits
    /// for the socket to close after each response. Turning it off while connected calls tE() at
    /// once.
    /// </summary>
    private bool keepAlive = false;
    /// <summary>
    /// Set to true by ParseAuthChallenge for any challenge, and by ResetRequest and SetAuthScheme
    /// when czf is 4 or 5. While it is true, BuildHeaders leaves out Connection: close, so a
    /// handshake over several requests can stay on one socket.
    /// </summary>
    private bool persistentAuth = false;

    private bool allowCompression = true;
    private bool useChunked = false;
    private bool useIdns = false;
    private bool preserveConnection = false;
    /// <summary>
    /// When true, the start and end transfer notifications are raised even for requests without a
    /// body and while a redirect is being followed.
    /// </summary>
    private bool alwaysFireStartTransfer = false;
    private bool fireTransferForProxyAuthErrors = false;
    /// <summary>
    /// When false, ComputeAuthorization and ComputeProxyAuthorization return at once and leave
    /// authorization and proxy.J exactly as they were set.
    /// </summary>
    private bool calculateAuthorization = true;
    private string url = "";
    private string urlScheme = "";
    private string urlServer = "";
    private string urlPath = "";
    private FileEngine encoder = null;
    private bool encodeUrl = false;
    private bool encodeQueryString = true;
    private bool encodeRedirectLocation = false;
    private bool getOn302Redirect = false;
    /// <summary>
    /// Redirect policy read by TryRedirect: 0 does not follow, 1 follows any Location, and 2
    /// follows only when the new URL keeps the current scheme. ProcessHeader records Location only
    /// when this is non-zero.
    /// </summary>
    private int followRedirects = 0;
    /// <summary>
    /// Location of the latest 3xx response. While it is non-empty, body bytes are counted but
    /// discarded, start and end notifications are held back, and PerformAction tries TryRedirect
    /// after the response.
    /// </summary>
    private string redirectLocation = "";
    private string user = "";
    private string password = "";
    private string authorization = "";
    private string accept = "";

    /// <summary>
    /// Sent as Accept-Encoding only while allowCompression is true. ProcessHeader then sets up
    /// decoder from the response Content-Encoding, so the data handlers see decompressed bytes.
    /// </summary>
    private string acceptEncoding = "gzip, deflate";

    private string fromHeader = "";
    private string ifModifiedSince = "";
    private string referer = "";
    private string pragma = "";
    private string otherHeaders = "";
    protected internal string statusLine = "";
    private string httpVersion = "1.1";
    private string userAgent = "IPWorks HTTP Component - www.httpcomponent.example";
    private string negotiatedVersion = "";
    private bool usePlatformClient = false;
    private bool interrupted = false;

    /// <summary>
    /// True while the current response is a 401 or 407 and fireTransferForProxyAuthErrors is false.
    /// Body bytes are still stored, but no wA data notification is raised for them.
    /// </summary>
    private bool authChallenged = false;
    private bool append = false;
    /// <summary>
    /// Number of authentication retries in the current action. ShouldRetryAuth allows a Digest
    /// retry only while it is 0, ShouldSendBody uses it for Digest, and DoAction resets it when the
    /// action ends.
    /// </summary>
    private int authAttempts = 0;
    private string wwwAuthenticate = "";
    private string proxyAuthenticate = "";
    /// <summary>
    /// Scheme token taken from the last NTLM or Negotiate challenge, in the server's case. It
    /// prefixes the Authorization value that ComputeAuthorization builds for czf 4.
    /// </summary>
    private string ntlmScheme = "NTLM";
    /// <summary>
    /// Token that follows the scheme name in an NTLM or Negotiate challenge. Empty means no server
    /// token has arrived yet, which is how ShouldSendBody and ShouldRetryAuth tell the first
    /// handshake leg from later ones.
    /// </summary>
    private string authChallengeData = "";
    private bool preAuthenticate = false;
    /// <summary>
    /// When true, ShouldSendBody holds the request body back until the chosen authentication scheme
    /// has reached the step that carries it, and Content-Length: 0 is sent meanwhile.
    /// </summary>
    private bool postDataAfterNegotiate = true;
    private bool keepCookiesOnUrlChange = false;
    private bool proxyPreAuthenticate = false;
    /// <summary>
    /// When true, ApplyUrl keeps the digest state when the URL changes but the server does not.
    /// ComputeAuthorization then builds a Digest header even before a new challenge arrives.
    /// </summary>
    private bool reuseDigest = false;
    private DigestAuth digest = new DigestAuth();
    private DigestAuth proxyDigest = new DigestAuth();
    private Http2Session http2 = null;
    private int urlPort = 80;
    private int defaultPort = 80;
    protected internal string defaultScheme = "http";
    private byte[] postData = CryptoSettingsBase.L;
    private string range = "";
    private string contentType = "";
    private string returnedContentType = "";
    private string lastProxyScheme = "";
    private string httpMethod = "";
    private string requestMethod = "";
    /// <summary>
    /// Maximum number of body bytes kept in transferredData. 0 means no limit, and
    /// SetTransferredDataLimit turns negative values into 0.
    /// </summary>
    private long transferredDataLimit = 0L;
    /// <summary>
    /// Encoded headers of the last request, which the SentHeaders setting returns after
    /// MaskHeaders. For HTTP/2 it holds "name: value" lines of the pseudo-headers and headers.
    /// </summary>
    protected internal byte[] sentHeaders = null;
    /// <summary>
    /// Non-null only while TransferredRequest is enabled. It gathers raw bytes passed to FireRaw
    /// and the body slices written by the platform client.
    /// </summary>
    protected internal ByteBuffer5 requestCapture = null;
    private HeaderList cookies = new HeaderList();
    /// <summary>
    /// One-shot Cookie value set through the HttpCookies setting. BuildHeaders sends it instead of
    /// the cookies list and then clears it, which is why callers that build headers twice save and
    /// restore it.
    /// </summary>
    private string cookieHeader = "";

    private ByteBuffer5 transferredHeaders = new ByteBuffer5();
    private ByteBuffer5 transferredData = new ByteBuffer5();
    /// <summary>
    /// Holds the two bytes read after each chunk's data. ContinueChunk compares them with
    /// CryptoSettingsBase.f before it accepts the next chunk-size line.
    /// </summary>
    private byte[] chunkTerminator = new byte[2];
    protected internal ProxySettings proxy = new ProxySettings();
    private IReportSink sink = null;
    /// <summary>
    /// Limits for cookies and parsed headers, where -1 means unlimited. AddCookie and AddHeader
    /// stop adding entries once the limit is reached.
    /// </summary>
    private int maxCookies = -1;
    private int maxHeaders = -1;
    protected internal HeaderList parsedHeaders = new HeaderList();
    private ContentDecoder decoder = new ContentDecoder();
    private bool absoluteUri = false;
    /// <summary>
    /// Starting budget of redirects for one action. With 20, TryRedirect follows twenty redirects
    /// and reports error 310 on the twenty-first.
    /// </summary>
    private int maxRedirects = 20;
    /// <summary>
    /// Buffer size SendBody uses for chunked uploads. Setting it through ChunkSize also sets the
    /// HTTP/2 maximum frame size.
    /// </summary>
    private int chunkSize = 16384;
    protected internal string httpScheme = "HTTP";
    protected internal string httpsScheme = "HTTPS";
    private bool allowIdenticalRedirect = false;
    private bool negotiateComplete = false;
    /// <summary>
    /// Comma-separated header names whose values MaskHeaders replaces with asterisks when
    /// SentHeaders is read.
    /// </summary>
    private string secureHeaderFields = "";
    private bool allowNtlmFallback = false;
    private bool allowHttpFallback = true;
    private bool useInternalKerberos = false;
    private KerberosLogger kerberos = null;

    /// <summary>
    /// Status codes, matched by substring with Contains. When the status matches, allowHttpFallback
    /// is true and the auth scheme is 5, PerformAction drops a Negotiate authorization and switches
    /// the challenge to NTLM for the next pass.
    /// </summary>
    private string retryErrorCodes = "";
    private int logLevel = 1;
    private int fragmentSize = 0;
    /// <summary>
    /// Cache for the reflection lookup in AttachCertificateCallback, so GetProperty runs at most
    /// once per instance, even when the property is absent.
    /// </summary>
    private bool callbackChecked = false;
    private PropertyInfo callbackProperty = null;

    /// <summary>
    /// The first argument becomes sink only when it implements IReportSink. Every event override in
    /// this class does nothing when sink is null.
    /// </summary>
    public HttpClient(object ab, object ad) : base(ab, ad) {
      if (ab is IReportSink) {
        sink = ((IReportSink)ab);
      }
      Init();
    }
    /// <summary>
    /// Restores the default per-instance settings and builds new header, cookie, buffer, proxy and
    /// Kerberos helpers. Some options, among them alwaysFireStartTransfer, calculateAuthorization,
    /// allowNtlmFallback, allowHttpFallback, useInternalKerberos and retryErrorCodes, are not
    /// assigned here and keep their current values.
    /// </summary>
    public void Init() {
      currentAction = 0;
      responseState = 0;
      transferMode = 0;
      outputMode = 0;
      remainingLength = 0L;
      bytesTransferred = 0L;
      totalBytes = 0L;
      keepAlive = false;
      persistentAuth = false;

      allowCompression = true;
      useChunked = false;
      useIdns = false;
      preserveConnection = false;
      fireTransferForProxyAuthErrors = false;
      url = "";
      urlScheme = "";
      urlServer = "";
      urlPath = "";
      encoder = null;
      encodeUrl = false;
      encodeQueryString = true;
      encodeRedirectLocation = false;
      getOn302Redirect = false;
      followRedirects = 0;
      redirectLocation = "";
      user = "";
      password = "";
      authorization = "";
      accept = "";
      acceptEncoding = "gzip, deflate";
      fromHeader = "";
      ifModifiedSince = "";
      referer = "";
      pragma = "";
      otherHeaders = "";
      statusLine = "";
      httpVersion = "1.1";
      userAgent = "IPWorks HTTP Component - www.httpcomponent.example";
      usePlatformClient = false;
      interrupted = false;

      authChallenged = false;
      append = false;
      authAttempts = 0;
      wwwAuthenticate = "";
      proxyAuthenticate = "";
      ntlmScheme = "NTLM";
      authChallengeData = "";
      preAuthenticate = false;
      postDataAfterNegotiate = true;
      keepCookiesOnUrlChange = false;
      proxyPreAuthenticate = false;
      reuseDigest = false;
      digest = new DigestAuth();
      proxyDigest = new DigestAuth();
      urlPort = 80;
      defaultPort = 80;
      defaultScheme = "http";
      postData = CryptoSettingsBase.L;
      range = "";
      contentType = "";
      returnedContentType = "";
      lastProxyScheme = "";
      httpMethod = "";
      requestMethod = "";
      transferredDataLimit = 0L;
      sentHeaders = null;
      requestCapture = null;
      cookies = new HeaderList();
      cookieHeader = "";

      transferredHeaders = new ByteBuffer5();
      transferredData = new ByteBuffer5();
      proxy = new ProxySettings();
      maxCookies = -1;
      maxHeaders = -1;
      parsedHeaders = new HeaderList();
      decoder.Reset();
      absoluteUri = false;
      maxRedirects = 20;
      chunkSize = 16384;
      // The socket line limit matches the default chunkSize. FireData and ContinueChunk compare
      // remaining lengths with GetMaxLineLength to choose the size of the blocks they read.
      SetMaxLineLength(16384);
      httpScheme = "HTTP";
      httpsScheme = "HTTPS";
      allowIdenticalRedirect = false;
      negotiateComplete = false;
      secureHeaderFields = "";
      encoder = new FileEngine(null, base.V);
      encoder.K(3);
      encoder.x('&', true);
      // The HTTP/2 session is created once and kept by later calls to Init. ResetRequest below
      // calls http2.ResetState, so this must come before it.
      if (http2 == null) {
        http2 = new Http2Session(this);
      }
      SetRecvEnabled(false);
      czg = 80;
      ResetRequest();
      // The Kerberos helper is replaced on each Init. ResetRequest checks it for null, so on the
      // first Init the stored user and password are cleared unconditionally.
      kerberos = new KerberosLogger(sink, base.V, this);
      logLevel = 1;
      fragmentSize = 0;
    }

    public override void Reset() {
      Init();
    }
    /// <summary>
    /// Detaches the helpers this instance owns before the base class disposes the rest; each helper
    /// is checked for null first.
    /// </summary>
    public override void DisposeCore(bool ab) {
      if (encoder != null) {
        encoder.Dispose();
      }
      if (kerberos != null) {
        kerberos.Detach();
      }
      if (http2 != null) {
        http2.Detach();
      }
      base.DisposeCore(ab);
    }

    public override void SetTcpKeepAlive(bool ab) {
      keepAlive = ab;
      if (!ab && IsConnected()) {
        tE();
      }
    }
    public override bool GetTcpKeepAlive() {
      bool ab = keepAlive;
      return ab;
    }


    /// <summary>
    /// The value is sent as "Range: bytes=" plus this text only for HTTP 1.1 and 2.0, and
    /// CheckResponse then accepts only a 206 status.
    /// </summary>
    public void SetRange(string ab) {
      range = ((ab != null) ? ab : "");
    }
    public string GetAuthorizationString() {
      string ab = authorization;
      return ab;
    }
    public void SetAuthorizationString(string ab) {
      authorization = ab;
    }
    public void SetAppend(bool ab) {
      append = ab;
    }
    public long GetUploadPosition() {
      long ab = totalBytes;
      return ab;
    }
    /// <summary>
    /// Each verb method stores the URL through SetUrl and runs DoAction with its action code.
    /// PerformAction maps the code back to the method string, and httpMethod, when set, replaces
    /// that string on the wire.
    /// </summary>
    public virtual void Delete(string ab) {
      SetUrl(ab);
      DoAction(6);
    }
    public virtual void Get(string ab) {
      SetUrl(ab);
      DoAction(1);
    }
    public virtual void Head(string ab) {
      SetUrl(ab);
      DoAction(3);
    }
    /// <summary>
    /// Setting interrupted makes CheckInterrupt abort a running HttpWebRequest at its next poll.
    /// The socket path does not read this flag.
    /// </summary>
    public override void CloseCore() {
      interrupted = true;
      base.CloseCore();
    }
    public virtual void Post(string ab) {
      SetUrl(ab);
      DoAction(2);
    }
    public virtual void Put(string ab) {
      SetUrl(ab);
      DoAction(5);
    }
    /// <summary>
    /// Runs action 4 without changing the URL. PerformAction skips the authorization steps for it
    /// and only calls PathValue, so nothing is sent.
    /// </summary>
    public void GetProgressStep() {
      DoAction(4);
    }
    /// <summary>
    /// Linear search that uses Cookie.Equals and returns the first matching index, or -1. AddCookie
    /// uses it to replace an equal cookie in place.
    /// </summary>
    public int IndexOfCookie(Cookie ab) {
      int ad = 0;
      while (ad < cookies.F()) {
        if (ab.Equals(cookies.x(ad))) {
          return ad;
        }
        ad++;
      }
      return -1;
    }
    /// <summary>
    /// Keeps only the cookies for which p() is true, in their order. Nothing changes when
    /// keepCookiesOnUrlChange is set or the list is empty. ApplyUrl and SetUrlServer call it when
    /// the server or port changes.
    /// </summary>
    public void ChildCount() {
      if (keepCookiesOnUrlChange || cookies.F() == 0) {
      } else {
        HeaderList ab = new HeaderList();
        int ad = 0;
        for (; ad < cookies.F(); ad++) {
          Cookie af = ((Cookie)cookies.K(ad));
          if (af.p()) {
            ab.h(af);
          }
        }
        cookies = ab;
      }
    }

    /// <summary>
    /// Giving an upload stream clears czb, the attached-file path that SendBody and
    /// GetCompressedStream would open. Giving a download stream likewise clears czc.
    /// </summary>
    public virtual void SetUploadStream(IStreamSource ab){this.e(ab); if(ab != null){ czb = "" ; }}
    public virtual void SetDownloadStream(IStreamSource ab){this.q(ab); if(ab != null){ czc = "" ; }}


    /// <summary>
    /// Fills FirewallSettings with the host and port for scheme ab from the system proxy string,
    /// then picks a tunnel code: 0 when the host is empty or the port is 0, 7 for "http", 1 for
    /// "https", 3 for "socks", and 0 for any other scheme.
    /// </summary>
    private void DetectProxy(string ab) {
      // Moving from a scheme lookup to an empty one calls PathValue first, which by default resets
      // the request state.
      if ((lastProxyScheme.Length != 0) && (ab.Length == 0)) {
        PathValue();
      }
      lastProxyScheme = ab;
      if (FirewallSettings == null) {
        FirewallSettings = new ProxyConfig();
      }
      FirewallSettings.T(GetProxyHost(ab));
      FirewallSettings.o(GetProxyPort(ab));
      // When CryptoSettingsBase.S() and FirewallTcpClient.IsCfLibAvailable() both hold, the host
      // and port from GetMacProxy for the current url replace the values above, but only if the
      // host is non-empty and the port is not negative.
      if (CryptoSettingsBase.S()) {
        if (FirewallTcpClient.IsCfLibAvailable()) {
          {
            string ad = "";
            int af = -1;
            FirewallTcpClient.GetMacProxy(url, ref ad, ref af);
            if (((ad.Length > 0) && (af > -1))) {
              FirewallSettings.T(ad);
              FirewallSettings.o(af);
            }
          }
        }
      }
      string aj = FirewallSettings.e();
      int ak = FirewallSettings.a();
      if (((aj.Length == 0) || (ak == 0))) {
        FirewallSettings.e(0);
      }
      else {
        if (ab.Equals("http")) {
          FirewallSettings.e(7);
        }
        else {
          if (ab.Equals("https")) {
            FirewallSettings.e(1);
          }
          else {
            if (ab.Equals("socks")) {
              FirewallSettings.e(3);
            }
            else {
              FirewallSettings.e(0);
            }
          }
        }
      }
    }
    /// <summary>
    /// Scans the ";"-separated system proxy entries and returns the host part for scheme ab, or ""
    /// when proxy reading is not available or no entry matches. The first entry that matches wins.
    /// </summary>
    private string GetProxyHost(string ab) {
      if (!ProxySettings.Lq(RaiseProxyReadErrors)) {
        return "";
      }
      StringTokenizer2 ad = new StringTokenizer2(ProxySettings.La(RaiseProxyReadErrors), ";");
      while (ad.HasMoreTokens()) {
        string af = ad.NextToken();
        int aj = af.IndexOf("=");
        if (aj < 0) {
          aj = af.IndexOf("://");
          if (aj >= 0) {
            aj += 2;
          }
        }
        int ak = af.LastIndexOf(":");
        // An entry with neither "=" nor "://" is a bare "host:port" entry and applies to every
        // scheme except socks.
        if (((aj < 0) && (ak > -1)) && !(ab.Equals("socks"))) {
          return StringHelper.J(af, 0, ak);
        }
        // For "https=gw:3128" with ab "https", aj is 5 and ak is 8, so StringHelper.J is given 6
        // and 8.
        if ((ak > -1) && af.StartsWith(ab + "=")) {
          return StringHelper.J(af, aj + 1, ak);
        }
        if ((ak > 0) && af.StartsWith(ab + "://")) {
          return StringHelper.J(af, aj + 1, ak);
        }
      }
      return "";
    }
    /// <summary>
    /// Returns the port for scheme ab from the same entries GetProxyHost reads, or 0. A bare entry
    /// without "=" matches every scheme but socks, and a "scheme=" entry matches its scheme.
    /// </summary>
    private int GetProxyPort(string ab) {
      if (!ProxySettings.Lq(RaiseProxyReadErrors)) {
        return 0;
      }
      StringTokenizer2 ad = new StringTokenizer2(ProxySettings.La(RaiseProxyReadErrors), ";");
      int af = 0;
      while (ad.HasMoreTokens()) {
        string aj = ad.NextToken();
        int ak = aj.IndexOf("=");
        int am = aj.LastIndexOf(":");
        // Int32.Parse throws FormatException or OverflowException when the text after the last ':'
        // is not a valid number, and this method does not catch it.
        if ((am > -1) && (((ak < 0) && !ab.Equals("socks")) || aj.StartsWith(ab + "="))) {
          return Int32.Parse(StringHelper.Cb(aj, am + 1).Trim());
        }
      }
      return af;
    }
    /// <summary>
    /// Tries the given scheme and, when no tunnel type results, tries socks. For http and https,
    /// the detected host and port move into proxy, and the tunnel is turned off so the request is
    /// sent to that proxy server directly.
    /// </summary>
    public void ConfigureSystemProxy(string ab) {
      DetectProxy(ab);
      if (FirewallSettings.F() == 0) {
        DetectProxy("socks");
      } else {
        if (ab.Equals("http") || ab.Equals("https")) {
          proxy.x(FirewallSettings.e());
          proxy.h(FirewallSettings.a());
          FirewallSettings.e(0);
        }
      }
    }

    public int GetFragmentSize() {
      int ab = fragmentSize;
      return ab;
    }
    /// <summary>
    /// Runs before each new connection. It checks the URL (error 152 without a server, 153 for a
    /// scheme other than the two HTTP schemes), resolves system or configured proxies, chooses the
    /// remote host and port, sets the SSL mode and logs the route with the password masked.
    /// </summary>
    private void PrepareConnection(string ab) {
      if (urlServer.Length == 0) {
        throw new CryptoException(152, "No server specified in URL.");
      }
      if (((!StringHelper.CK(urlScheme, httpScheme) && !StringHelper.CK(urlScheme, httpsScheme)))) {
        throw new CryptoException(153, "Specified URLScheme (" + urlScheme + ") is invalid.");
      }
      string ad = "Sending Request: " + ab + " (HTTP " + httpVersion + ") to " + GetUrl();
      string af = "";
      // With proxy.G() set, ProxySettings.e decides whether this server bypasses the system proxy.
      // If it does, any detected tunnel and proxy server are cleared; otherwise
      // ConfigureSystemProxy fills them in.
      if (proxy.G()) {
        if (ProxySettings.e(urlServer, urlPort, urlScheme)) {
          if (FirewallSettings != null) {
            FirewallSettings.e(0);
          }
          if (proxy.K().Length > 0) {
            proxy.x("");
          }
        }
        else {
          ConfigureSystemProxy(urlScheme);
        }
      }
      // aj is true when the server is on the proxy exception list. Both proxy paths are then
      // disabled and the connection goes straight to the URL server.
      bool aj = ProxySettings.o(GetProxyExceptionsList(), urlServer, urlPort, urlScheme);
      if (FirewallSettings != null) {
        FirewallSettings.U(!aj);
      }
      if (proxy != null) {
        proxy.d(!aj);
      }
      // The socket connects to the proxy server itself unless proxy.q returns 3 for this scheme;
      // in that case the connection goes to the URL server and the proxy is set up as a tunnel
      // further down.
      if ((!aj && (proxy.K().Length > 0) && (proxy.q(StringHelper.CK(urlScheme, httpsScheme)) != 3))) {
        FirewallSettings.e(0);
        SetRemoteHost(proxy.K());
        SetRemotePort(proxy.U());
        af = " via proxy server '" + proxy.K() + ":" + proxy.U() + "' with credentials '" + proxy.M() + "\\" + MaskSecret(proxy.C()) + "' (" + proxy.T() + ")";
      }
      else {
        SetRemoteHost(urlServer);
        SetRemotePort(urlPort);
      }
      if (!StringHelper.nn(userAgent)) {
        FirewallSettings.p(userAgent);
      }
      // The URL scheme sets SSL mode 3 for http and 1 for https. A proxy with a value from proxy.q
      // below may then replace that mode.
      if (StringHelper.CK(urlScheme, httpScheme)) {
        SetSslMode(3);
      }
      else {
        if (StringHelper.CK(urlScheme, httpsScheme)) {
          SetSslMode(1);
        }
        else {
          throw new CryptoException(153, "Specified URLScheme is invalid.");
        }
      }
      // proxy.q 1 forces SSL mode 1, 2 forces mode 3, and 3 sets up a FirewallSettings tunnel. Its
      // type comes from proxy.p(): 0 or 3 give 1, 1 gives 8 together with the URL path, 4 gives 4,
      // and 5 gives 5.
      if ((!aj && (proxy.K().Length > 0))) {
        switch (proxy.q(StringHelper.CK(urlScheme, httpsScheme))) {
          case 1:
            SetSslMode(1);
            break;
          case 2:
            SetSslMode(3);
            break;
          case 3:
            switch (proxy.p()) {
              case 0:
              case 3:
                {
                  FirewallSettings.e(1);
                  break;
                }
              case 1:
                {
                  FirewallSettings.e(8);
                  FirewallSettings.a(GetUrlPath());
                  break;
                }
              case 4:
                {
                  FirewallSettings.e(4);
                  break;
                }
              case 5:
                {
                  FirewallSettings.e(5);
                  break;
                }
            }
            FirewallSettings.T(proxy.K());
            FirewallSettings.o(proxy.U());
            FirewallSettings.K(proxy.M());
            FirewallSettings.y(proxy.C());
            break;
        }
      }
      // When a tunnel is active and the server is not excepted, the log line shows the tunnel host
      // instead of the direct proxy server.
      if ((FirewallSettings.F() != 0) && !aj) {
        af = " via proxy server '" + FirewallSettings.e() + ":" + FirewallSettings.a() + "' with credentials '" + FirewallSettings.J() + "\\" + MaskSecret(FirewallSettings.G()) + "' (" + proxy.T() + ")";
      }

      LogStatus(ad + af);
    }



    public virtual string BuildRequestHeaders(string ab) {
      string ad = this.BuildHeaders(ab, true);
      return ad;
    }
    /// <summary>
    /// Builds the HTTP/1.x request head as one string. ad selects whether the request line is
    /// included; the HTTP/2 and platform paths pass false and take only the header lines. It also
    /// records the method in requestMethod for Digest.
    /// </summary>
    public string BuildHeaders(string ab, bool ad) {
      requestMethod = ab;
      // af marks the default port, which is left out of Host and the absolute URL: 80 when the SSL
      // mode is 3, otherwise 443. An https URL on port 8443 gives "Host: server:8443".
      bool af = (urlPort == 80);
      if (GetSslMode() != 3) {
        af = (urlPort == 443);
      }
      TextBuilder aj = new TextBuilder();
      if (ad) {
        aj.Rk(ab + " ");
        // When a proxy server is used without a tunnel, the request line starts with scheme and
        // server, so the proxy sees an absolute URL. absoluteUri instead puts the whole stored url
        // on the line in place of urlPath.
        if ((proxy.K().Length > 0 && (proxy.q(StringHelper.CK(urlScheme, httpsScheme)) != 3))) {
          aj.Rk(urlScheme + "://" + urlServer);
          if (!af) {
            aj.Rk(":" + urlPort);
          }
        }
        if (absoluteUri) {
          aj.Rk(url);
        }
        else {
          aj.Rk(urlPath);
        }
        // The request line carries negotiatedVersion, or httpVersion when
        // StringHelper.nn(negotiatedVersion) is true.
        aj.Rk(" HTTP/" + ( StringHelper.nn(negotiatedVersion) ? httpVersion : negotiatedVersion ) + "\r\n");
      }
      // If otherHeaders already begins with a Host line, matched on its first five characters
      // through StringHelper.CK, the generated Host header is left out, as it is with absoluteUri.
      string ak = (otherHeaders.Length > 4) ? StringHelper.J(otherHeaders, 0, 5) : "";
      bool am = StringHelper.CK(ak, "host:");
      if (!(am || absoluteUri)) {
        aj.Rk("Host: " + urlServer);
        if (!af) {
          aj.Rk(":" + urlPort);
        }
        aj.Rk("\r\n");
      }
      if (authorization.Length > 0) {
        aj.Rk("Authorization: " + authorization + "\r\n");
      }
      if (proxy.F().Length > 0) {
        aj.Rk("Proxy-Authorization: " + proxy.F() + "\r\n");
      }
      if (accept.Length > 0) {
        aj.Rk("Accept: " + accept + "\r\n");
      }
      if ((allowCompression && (acceptEncoding.Length > 0))) {
        aj.Rk("Accept-Encoding: " + acceptEncoding + "\r\n");
      }


      if (fromHeader.Length > 0) {
        aj.Rk("From: " + fromHeader + "\r\n");
      }
      if (userAgent.Length > 0) {
        aj.Rk("User-Agent: " + userAgent + "\r\n");
      }
      if (ifModifiedSince.Length > 0) {
        aj.Rk("If-Modified-Since: " + ifModifiedSince + "\r\n");
      }
      if (referer.Length > 0) {
        aj.Rk("Referer: " + referer + "\r\n");
      }
      if (pragma.Length > 0) {
        aj.Rk("Pragma: " + pragma + "\r\n");
      }


      // Range is sent only on 1.1 and 2.0. Connection: close is added there unless keepAlive,
      // persistentAuth or a proxy server keeps the connection. On 1.0 only keepAlive adds
      // Keep-Alive.
      if ((httpVersion.Equals("1.1") || httpVersion.Equals("2.0"))) {
        if (range.Length > 0) {
          aj.Rk("Range: bytes=" + range + "\r\n");
        }
        // A proxy server set in proxy also suppresses Connection: close, even when keepAlive is
        // false.
        if (!(keepAlive || persistentAuth || (proxy.K().Length != 0))) {
          aj.Rk("Connection: close\r\n");
        }
      }
      else if (httpVersion.Equals("1.0")) {
        if (keepAlive) {
          aj.Rk("Connection: Keep-Alive\r\n");
        }
      }
      // A pending cookieHeader takes precedence over the stored cookies and is cleared once used.
      // Otherwise every stored cookie is joined with "; " into one Cookie header.
      if (cookieHeader.Length > 0) {
        aj.Rk("Cookie: ").Rk(cookieHeader).Rk("\r\n");
        cookieHeader = "";
      }
      else if (cookies.F() > 0) {
        aj.Rk("Cookie: ").Rk(GetCookie(0).ToString());
        int an = cookies.F();
        for (int ao = 1; (ao < an); ao++) {
          aj.Rk("; ").Rk(GetCookie(ao).ToString());
        }
        aj.Rk("\r\n");
      }
      AppendRequestHeaders(aj);
      // Body headers are never added for GET, HEAD or DELETE. For POST and PUT, noBody is false
      // even with no data, so Content-Length: 0 or the real length is always sent.
      bool noBody = ((postData == null) || (postData.Length <= 0)) && (cza == null) && ((czb == null) || (czb.Length <= 0)) && (currentAction != 2) && (currentAction != 5);
      if (!noBody && (currentAction != 1) && (currentAction != 3) && (currentAction != 6)) {
        if (!ShouldSendBody()) {
          aj.Rk("Content-Length: 0\r\n");
        }
        else {
          if (contentType.Length > 0) {
            aj.Rk("Content-Type: " + contentType + "\r\n");
          }
          if (useChunked) {
            aj.Rk("Transfer-Encoding: chunked\r\n");
          }
          else {
            // Without request compression, Content-Length is postData.Length plus F(). With
            // compression, decoder.IsFinished() set through CompressHTTPRequest, the gzip header
            // and the compressed length are sent instead.
            if (!((decoder.IsFinished()))) {
              aj.Rk("Content-Length: " + (postData.Length + F()) + "\r\n");
            }
            else {
              aj.Rk("Content-encoding: gzip\r\n");
              aj.Rk("Content-Length: " + GetCompressedLength() + "\r\n");
            }
          }
        }
      }
      if (otherHeaders.Length > 0) {
        aj.Rk(otherHeaders);
      }
      aj.Rk("\r\n");
      string at = aj.F();
      return at;
    }
    /// <summary>
    /// Decides whether the body goes with this request. With postDataAfterNegotiate and the socket
    /// client, Digest (czf 1) sends it only after a retry. NTLM and Negotiate (4, 5) send it only
    /// once challenge data exists, or for 5 when negotiateComplete. Any other scheme sends it.
    /// </summary>
    private bool ShouldSendBody() {
      if (!postDataAfterNegotiate) {
        return true;
      }
      if (usePlatformClient) {
        return true;
      }
      switch (czf) {
        case 1:
          return authAttempts > 0;
        case 4:
        case 5:
          {
            if (czf == 5 && negotiateComplete) {
              return true;
            }
            return ((authChallengeData != null) && (authChallengeData.Length > 0));
          }
      }
      return true;
    }

    /// <summary>
    /// Returns the header text with the values of the named fields replaced by six asterisks. The
    /// text is returned unchanged when no field list is set, nothing matches, or parsing throws. A
    /// changed result is rebuilt as "name: value" lines with a final blank line.
    /// </summary>
    private string MaskHeaders(string ab, string ad) {
      if (StringHelper.nn(ad)) {
        return ab;
      }
      try {
        string[] af = StringHelper.K(ad, ",", true);
        if (af.Length == 0) {
          return ab;
        }
        int aj = ab.IndexOf("\r\n");
        int ak = ab.IndexOf(":");
        string am = "";
        string an = ab;
        // If the first CRLF comes before the first ':', the first line is a request or status
        // line. It is kept verbatim as a prefix and only the rest is parsed as header fields.
        if (aj < ak) {
          am = StringHelper.J(ab, 0, aj + "\r\n".Length);
          an = StringHelper.Cb(ab, aj + "\r\n".Length);
        }
        HeaderList ao = new HeaderList();
        HeaderParser.C(ao, an);
        bool at = false;
        for (int bb = 0; (bb < ao.F()); bb++) {
          HeaderField2 bc = (HeaderField2)ao.K(bb);
          for (int bd = 0; (bd < af.Length); bd++) {
            if (bc.M(af[bd])) {
              bc.b("******");
              at = true;
              break;
            }
          }
        }
        if (!at) {
          return ab;
        }
        TextBuilder be = new TextBuilder();
        be.Rk(am);
        for (int bb = 0; (bb < ao.F()); bb++) {
          HeaderField2 bc = (HeaderField2)ao.K(bb);
          be.Rk(bc.J());
          be.Rk(": ");
          be.Rk(bc.a());
          be.Rk("\r\n");
        }
        be.Rk("\r\n");
        return be.F();
      }
      catch (Exception) {
        return ab;
      }
    }

    /// <summary>
    /// Builds the HTTP/2 header list as one flat list of alternating name and value entries,
    /// starting with the four pseudo-headers and followed by the HTTP/1 header lines, which are
    /// split at their first ':' and trimmed.
    /// </summary>
    private HeaderList BuildHttp2Headers(string ab) {
      HeaderList ad = new HeaderList();
      ad.Add(":method");
      ad.Add(ab.ToUpper());
      ad.Add(":scheme");
      ad.Add(urlScheme);
      ad.Add(":path");
      if (absoluteUri) {
        ad.Add(url);
      }
      else {
        ad.Add(urlPath);
      }
      ad.Add(":authority");
      // The port is appended to :authority unless it is 80.
      if (urlPort == 80) {
        ad.Add(urlServer);
      }
      else {
        ad.Add(urlServer + ":" + urlPort);
      }
      // EncodeRequestHeaders runs BuildHeaders, which clears cookieHeader. The value is restored
      // so that the BuildHeaders call below still emits the pending Cookie header.
      string pendingCookies = cookieHeader;
      sentHeaders = EncodeRequestHeaders(ab);
      cookieHeader = pendingCookies;
      string[] af = StringHelper.y(BuildHeaders(ab, false), "\r\n");
      for (int aj = 0; (aj < af.Length); aj++) {
        string ak = af[aj];
        int am = ak.IndexOf(":");
        if (am < 0) {
          continue;
        }
        string an = StringHelper.J(ak, 0, am).Trim();
        string ao = StringHelper.Cb(ak, am + 1).Trim();
        // Ignore host header since it duplicates :authority value, and the connection header,
        // which HTTP/2 does not allow.
        if (!StringHelper.CK(an, "Host") && !StringHelper.CK(an, "Connection")) {
          ad.Add(an);
          ad.Add(ao);
        }
      }
      string at = "";
      for (int aj = 0; (aj < ad.F()); aj += 2) {
        at = at + ((string)ad.K(aj)) + ": " + ((string)ad.K(aj + 1)) + "\r\n";
      }
      // sentHeaders is replaced with the HTTP/2 form, so SentHeaders shows the pseudo-headers that
      // were actually sent.
      sentHeaders = base.B.M(at);
      return ad;
    }
    protected internal byte[] EncodeRequestHeaders(string ab) {
      byte[] ad = base.B.M(BuildRequestHeaders(ab));
      return ad;
    }
    protected internal virtual void AppendRequestHeaders(TextBuilder ab) {
    }
    /// <summary>
    /// Sends the request through HttpWebRequest instead of the socket engine. It maps the computed
    /// headers, credentials, proxy and timeouts onto the request, streams the body when ad is true,
    /// then reads the response headers and body into the same fields and events the socket path
    /// uses.
    /// </summary>
    private void SendPlatformRequest(string ab, bool ad) {
      // The product af is used as milliseconds for both timeouts, and 0 becomes -1, which
      // HttpWebRequest treats as no timeout.
      int af = (v() * ((NetworkComponent)this).f);
      int aj = 0;
      int ak = GetSslEnabledProtocols();
      // Copies each of the bit groups 48, 192, 768 and 3072 that is fully set in
      // GetSslEnabledProtocols. The last two are checked with Enum.IsDefined so that only values
      // this runtime's SecurityProtocolType defines are set.
      if ((ak & 48) == 48) { aj |= 48; }
      if ((ak & 192) == 192) { aj |= 192; }
      if (Enum.IsDefined(typeof(SecurityProtocolType), 768))
      {
        if ((ak & 768) == 768) { aj |= 768; }
      }
      if (Enum.IsDefined(typeof(SecurityProtocolType), 3072))
      {
        if ((ak & 3072) == 3072) { aj |= 3072; }
      }

      if (aj != 0)
      {
        // ServicePointManager.SecurityProtocol is static, so this setting applies to the whole
        // process, not only to this request.
        ServicePointManager.SecurityProtocol = (SecurityProtocolType)aj;
      }

      string am = urlScheme + "://" + urlServer + ":" + urlPort + urlPath;
      HttpWebRequest an = ((HttpWebRequest)WebRequest.Create(new Uri(am)));
      an.Method = ab;
      bool ao = false;
      // With czf 2 the stored Authorization is sent as a header. Without a user, czf 4 or 5 uses
      // the process default credentials, and a user gives a NetworkCredential with Domain. ao is
      // set only when no credential path applies, so the computed Authorization header is copied
      // in the loop below.
      if (czf == 2) {
        an.Headers["Authorization"] = authorization;
      }
      if (((user == null) || (user.Length == 0)) && ((czf == 4) || (czf == 5))) {
        an.Credentials = CredentialCache.DefaultCredentials;
      }
      else if ((user != null) && (user.Length > 0)) {
        an.Credentials = new NetworkCredential(user, password, Domain);
      }
      else {
        if (czf != 2) {
          ao = true;
        }
      }
      an.AllowAutoRedirect = (followRedirects != 0);
      an.SendChunked = useChunked;
      an.KeepAlive = keepAlive;
      an.PreAuthenticate = preAuthenticate;
      if (allowCompression) {
        an.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
      }
      an.Timeout = ((af == 0) ? -1 : af);
      an.ReadWriteTimeout = ((af == 0) ? -1 : af);
      AttachCertificateCallback(an);
      if (((contentType != null) && (contentType.Length > 0))) {
        an.ContentType = contentType;
      }
      an.AllowWriteStreamBuffering = false;
      string pendingCookies = cookieHeader;
      sentHeaders = EncodeRequestHeaders(ab);
      cookieHeader = pendingCookies;
      HeaderList at = new HeaderList();
      HeaderParser.C(at, BuildHeaders(ab, false));
      // HttpWebRequest rejects restricted headers in its Headers collection, so those are mapped
      // to properties or skipped and only the rest go through the indexer. Int64.Parse and
      // DateTime.Parse throw FormatException on malformed values.
      foreach (HeaderField2 bb in at) {
        switch (bb.J()) {
          case "Authorization":
            if (!ao) {
              continue;
            }
            break;
          case "Connection":
          case "Host":
          case "Proxy-Authorization":
          case "Transfer-Encoding":
            continue;
          case "Accept":
            an.Accept = bb.a();
            continue;
          case "Content-Type":
            an.ContentType = bb.a();
            continue;
          case "Content-Length":
            an.ContentLength = Int64.Parse(bb.a());
            continue;
          case "If-Modified-Since":
            an.IfModifiedSince = DateTime.Parse(bb.a());
            continue;
          case "Referer":
            an.Referer = bb.a();
            continue;
          case "User-Agent":
            an.UserAgent = bb.a();
            continue;
        }
        an.Headers[bb.J()] = bb.a();
      }
      bool bc = false;
      // FirewallSettings.q() selects the system default proxy. Tunnel types 1, 4 and 5 become a
      // WebProxy with the tunnel credentials, or the default credentials when no user is set. Type
      // 0 adds nothing, and any other type throws 118.
      if (FirewallSettings.q()) {
        an.Proxy = WebProxy.GetDefaultProxy();
        bc = true;
      }
      else {
        switch (FirewallSettings.F()) {
          case 1:
          case 4:
          case 5:
            {
              an.Proxy = new WebProxy(FirewallSettings.e(), FirewallSettings.a());
              bc = true;
              if (((FirewallSettings.J() != null) && (FirewallSettings.J().Length > 0))) {
                an.Proxy.Credentials = new NetworkCredential(FirewallSettings.J(), FirewallSettings.G());
              }
              else {
                an.Proxy.Credentials = CredentialCache.DefaultCredentials;
              }
              break;
            }
          case 0:
            break;
          default:
            throw new CryptoException(118, "Only HTTP/NTLM/NEGOTIATE firewall tunnels are support with platform client.");
        }
      }
      if (!bc) {
        if (proxy.G()) {
          an.Proxy = WebProxy.GetDefaultProxy();
        }
        else if (!StringHelper.nn(proxy.K())) {
          an.Proxy = new WebProxy(proxy.K(), proxy.U());
          if (!StringHelper.nn(proxy.M())) {
            an.Proxy.Credentials = new NetworkCredential(proxy.M(), proxy.C());
          }
          else {
            an.Proxy.Credentials = CredentialCache.DefaultCredentials;
          }
        }
      }
      IAsyncResult bd = null;
      FlagState be = new FlagState();
      // The request stream is obtained asynchronously. The loop polls be.Enabled, which
      // OnAsyncComplete sets, and calls CheckInterrupt and ee() on each pass, so CloseCore can
      // abort the wait.
      if (ad) {
        Stream bg = null;
        try {
          // Before getting response stream get request stream and write data to stream
          bd = an.BeginGetRequestStream(OnAsyncComplete, be);
          while (!(be.Enabled)) {
            CheckInterrupt(an);
            ee();
          }
          bg = an.EndGetRequestStream(bd);
          FireConnected(null);
        }
        catch (WebException bh) {
          CryptoException bi = new CryptoException(bh, 151, "Cannot get HTTP request stream: " + CryptoException.W(bh));
          FireConnected(bi);
          throw bi;
        }
        using (bg)
        {
          Stream bj = null;
          bool bk = false;
          string bl = "";
          // The body source is the compressed stream, the upload stream, or the attached file
          // opened here. bk records whether this method must close it, which it does for the
          // compressed stream, the opened file, and an upload stream when cxf is true.
          if (decoder.IsFinished()) {
            bj = (Stream)GetCompressedStream();
            bk = true;
            bl = "DeflateStream";
          }
          else {
            bj = (Stream)cza;
            bk = cxf;
            bl = "UploadStream";
            if (((bj == null) && (czb != null) && (czb.Length > 0))) {
              try {
                bj = new FileStream(czb, FileMode.Open, FileAccess.Read);
                bl = "AttachedFile";
                bk = true;
              }
              catch (IOException bm) {
                throw new CryptoException(bm, 151, "Cannot open AttachedFile: " + CryptoException.W(bm));
              }
            }
            // For uncompressed bodies the expected upload size is postData plus the stream length.
            // The start notification is raised only when that total is positive or
            // alwaysFireStartTransfer is set.
            base.H = 0L;
            base.P[0].J = 0L;
            if (postData != null) {
              base.P[0].J += postData.Length;
            }
            if (bj != null) {
              base.P[0].J += bj.Length;
            }
            if ((base.P[0].J > 0L) || alwaysFireStartTransfer) {
              OnTransferEnd(0);
            }
            if (postData != null)
            {
              // postData is written in slices of at most 4096 bytes. Each slice is checked for
              // interruption, copied into requestCapture when enabled, and reported through wA
              // with the running upload count.
              try {
                int bo = postData.Length;
                int bp = 0;
                int br = Math.Min(bo, 4096);
                while (br > 0) {
                  CheckInterrupt(an);
                  bg.Write(postData, bp, br);
                  if (requestCapture != null) {
                    requestCapture.e(postData, bp, br);
                  }
                  base.H += br;
                  wA(0, base.H, postData);

                  bo -= br;
                  bp += br;
                  br = Math.Min(bo, 4096);
                }
              }
              catch (IOException fk) {
                throw new CryptoException(fk, 151, "Cannot upload data: " + CryptoException.W(fk));
              }
            }
          }
          if (bj != null) {
            try {
              int bt;
              byte[] bu = new byte[4096];
              while ((bt = bj.Read(bu, 0, bu.Length)) > 0) {
                CheckInterrupt(an);
                bg.Write(bu, 0, bt);
                if (requestCapture != null) {
                  requestCapture.e(bu, 0, bt);
                }
                base.H += bt;
                o(0, base.H, bu, 0, bt);

              }
            }
            catch (IOException fn) {
              throw new CryptoException(fn, 151, "Cannot upload " + bl + ": " + CryptoException.W(fn));
            }
            finally {
              if (bk) {
                bj.Close();
              }
            }
          }
          if ((base.P[0].J > 0L) || alwaysFireStartTransfer) {
            OnStatusChanged(0);
          }
        }
      }
      else {
        if (alwaysFireStartTransfer) {
          OnTransferEnd(0);
          OnStatusChanged(0);
        }
      }
      int bv = 0;
      string bx = "";
      // The same flag object is reused for the response wait, so it is cleared first.
      be.Enabled = false;
      HttpWebResponse by = null;
      CryptoException bz = null;
      try {
        bd = an.BeginGetResponse(OnAsyncComplete, be);
        while (!(be.Enabled)) {
          CheckInterrupt(an);
          ee();
        }
        by = ((HttpWebResponse)an.EndGetResponse(bd));
      }
      catch (WebException ft) {
        // HttpWebRequest throws WebException for error statuses but still attaches the response.
        // That response is processed like a success, so its headers are parsed and CheckResponse
        // raises the protocol error afterwards.
        if (ft.Response != null) {
          by = (HttpWebResponse)ft.Response;
        }
        else {
          bz = new CryptoException(ft, 151, "Cannot retrieve HTTP response: " + CryptoException.W(ft));
        }
      }
      catch (CryptoException cb) {
        bz = cb;
      }
      catch (Exception fv) {
        bz = new CryptoException(fv, 151, "Cannot retrieve HTTP response: " + CryptoException.W(fv));
      }
      if (!ad)
      {
        FireConnected(bz);
      }
      if (bz != null) {
        throw bz;
      }
      using (HttpWebResponse cz = by) {
        try {
          bv = ((int)by.StatusCode);
          bx = by.StatusDescription;
          FireStatusLine(GetHttpVersion(), bv, bx);
          statusLine = "HTTP/" + GetHttpVersion() + " " + bv + " " + bx;
          at.Clear();
          transferredHeaders.x();
          // Each header value is appended to transferredHeaders and passed to ProcessHeader, so
          // cookies, challenges, content type and decoding are handled as on the socket path.
          foreach (string cd in by.Headers.Keys) {
            string[] db = by.Headers.GetValues(cd);
            for (int df = 0; (df < db.Length); df++) {
              string ce = db[df];
              transferredHeaders.T(StringHelper.Cd(cd + ": " + ce + "\r\n", base.B.F()));
              ProcessHeader(cd, ce);
            }
          }
          try {
            using (Stream ch = by.GetResponseStream()) {
              base.WaitForPendingData();
              transferredData.e();
              // Output goes through a(...) when a() is true, and the append offset from
              // GetLocalFileSize is applied when czc names a file. Otherwise the body is kept in
              // transferredData.
              if (a()) {
                outputMode = 2;
                if ((czc != null) && (czc.Length > 0)) {
                  G(GetLocalFileSize());
                }
              }
              else {
                outputMode = 1;
              }
              int ck;
              byte[] cl = new byte[4096];
              OnTransferEnd(1);
              while ((ck = ch.Read(cl, 0, cl.Length)) > 0) {
                CheckInterrupt(an);
                bytesTransferred += ck;
                totalBytes += ck;
                if (outputMode == 1) {
                  int stored = ck;
                  // The limit caps what is stored, not what is read. With a limit of 10000, 9000
                  // bytes stored and a 4096-byte read, only 1000 bytes are added.
                  if (transferredDataLimit > 0L) {
                    stored = Math.Min(stored, (int)(transferredDataLimit - transferredData.J()));
                  }
                  if (stored > 0) {
                    transferredData.e(cl, 0, stored);
                  }
                  wA(1, bytesTransferred, StringHelper.r(cl, 0, ck));
                }
                else if (outputMode == 2) {
                  try {
                    a(cl, 0, ck, CryptoSettingsBase.L);
                    wA(1, bytesTransferred, CryptoSettingsBase.L);
                  }
                  catch (CryptoException gf) {
                    outputMode = 0;
                    r((Exception)gf);
                    tk(gf);

                  }
                }
              }
              OnStatusChanged(1);

            }
            FireDisconnected(null);
          }
          catch (Exception gn) {
            CryptoException go = new CryptoException(gn, 163, "HTTP protocol error. Cannot read reply: " + CryptoException.W(gn));
            FireDisconnected(go);
            throw go;
          }
        }
        finally {
          // CheckResponse runs even when reading failed. Because it is in finally, an exception it
          // throws replaces one that is already propagating.
          CheckResponse();
        }
      }
    }
    /// <summary>
    /// Sets the certificate validation callback through reflection, so it works on runtimes where
    /// the property exists and otherwise only logs a note. The property lookup is cached in
    /// callbackProperty.
    /// </summary>
    private void AttachCertificateCallback(HttpWebRequest ab) {
      if (!callbackChecked) {
        callbackChecked = true;
        callbackProperty = typeof(HttpWebRequest).GetProperty("ServerCertificateValidationCallback");
      }
      if (callbackProperty != null) {
        callbackProperty.SetValue(ab, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
        Execute(".NET 4.5 or higher is present on this system. The SSLServerAuthentication event will be fired.");
      }
      else {
        Execute(".NET 4.5 or higher is not present on this system. The SSLServerAuthentication event will not be fired.");
      }
    }

    /// <summary>
    /// Accepts by default only when SslPolicyErrors is None. ExecuteWithData receives the raw
    /// certificate, subject, issuer and error text, and may change the decision in ak[0]. The call
    /// holds the lock on base.V.
    /// </summary>
    private bool ValidateServerCertificate(object ab, X509Certificate ad, X509Chain af, SslPolicyErrors aj) {
      bool[] ak = new bool[ ]{aj == SslPolicyErrors.None};
      lock (base.V) {
        ExecuteWithData(ad.GetRawCertData(), ad.Subject, ad.Issuer, "SslPolicyErrors." + aj.ToString(), ak);
      }
      bool am = ak[0];
      return am;
    }

    /// <summary>
    /// Called from every polling loop and between body writes. Once interrupted is set, the request
    /// is aborted before M() is called.
    /// </summary>
    private void CheckInterrupt(HttpWebRequest ab) {
      if (interrupted) {
        ab.Abort();
        ((CryptoSettingsBase)this).M();
      }
    }
    /// <summary>
    /// Runs on the thread that completes the async call. It only sets the flag that the polling
    /// loops read.
    /// </summary>
    private void OnAsyncComplete(IAsyncResult ab) {
      FlagState ad = ab.AsyncState as FlagState;
      ad.Enabled = true;
    }

    /// <summary>
    /// Checks httpVersion (error 202 for unsupported values) and logs it. negotiatedVersion starts
    /// equal to the configured version and is lowered to "1.1" only by the HTTP/2 fallback.
    /// Negotiated info is cleared when no connection is open.
    /// </summary>
    protected internal void SendRequest(string ab, bool ad) {

      ValidateHttpVersion(httpVersion);
      LogVerbose("HTTP Method: " + ab, "Info");
      LogVerbose("HTTP Version: " + httpVersion, "Info");
      negotiatedVersion = httpVersion;
      if ((!IsConnected())) {
        SetNegotiatedInfo("");
      }

      LogDebug("UsePlatformHTTPClient: " + usePlatformClient, "Info");
      LogDebug("UseInternalSecurityAPI: " + ((CryptoSettingsBase)this).e(), "Info");

      if (((httpVersion.Equals("2.0")))) {
        SendHttp2Request(ab, ad);
      }
      else {
        SendHttp1Request(ab, ad);
      }
    }
    /// <summary>
    /// Sends one HTTP/1.x request and reads its response. Per-response state is cleared first, and
    /// PrepareConnection runs only when no connection is open, so a kept-alive connection keeps the
    /// route chosen earlier.
    /// </summary>
    protected internal void SendHttp1Request(string ab, bool ad) {
      base.P[1].J = 0L;
      statusLine = "";
      wwwAuthenticate = "";
      proxyAuthenticate = "";
      parsedHeaders.Clear();
      transferredHeaders.x();
      if ((!IsConnected())) {
        PrepareConnection(ab);
      }
      else {
        LogStatus("Already Connected. Sending Request: " + ab + " (HTTP " + httpVersion + ") to " + GetUrl());
      }
      // httpMethod replaces the verb only after PrepareConnection has logged the original one. The
      // replacement then appears in the request line and in requestMethod.
      if ((httpMethod.Length > 0)) {
        ab = httpMethod;
      }
      if ((usePlatformClient)) {
        interrupted = false;
        SendPlatformRequest(ab, ad);
      }
      else {
        string af;
        if ((!IsConnected())) {
          G();
          LogDebug("Remote Host IP: " + GetRemoteHostIp(), "Info");
        }


        // Headers are built after connecting, so the SSL mode that PrepareConnection set decides
        // which default port BuildHeaders leaves out.
        af = BuildRequestHeaders(ab);
        sentHeaders = base.B.M(af);

        LogDebug("Sending Headers", "Info");
        if (logLevel >= 3) {
          LogDebug(af, "RequestHeaders");
        }

        Exception aj = null;
        try {
          SendRaw(sentHeaders, 1);



          // Chunked uploads set the pause flag for the time the body is being sent; the finally
          // block clears it again.
          if (useChunked) {
            SetPauseFlag(true);
          }

          long ak = 0;
          // ak is the body length to announce and send. It is the compressed length when request
          // compression is on, otherwise F() plus postData.Length, and 0 when ad is false or
          // ShouldSendBody holds the body back.
          if (((ad && ShouldSendBody()))) {
            if (decoder.IsFinished()) {
              ak = GetCompressedLength();
            }
            else {
              ak = (F() + postData.Length);
            }
          }
          // A chunked upload is sent even when ak is 0, as long as the built headers really
          // contain the chunked Transfer-Encoding line. BuildHeaders leaves that line out when
          // ShouldSendBody returned false.
          if ((((ak > 0L) || (useChunked && af.Contains("Transfer-Encoding: chunked"))))) {

            LogVerbose("Upload Size: " + ak, "Info");
            base.P[0].J = ak;
            base.H = 0L;
            // While a redirect is being followed, the start and end notifications are suppressed,
            // unless alwaysFireStartTransfer is set.
            if (((redirectLocation.Length == 0) || alwaysFireStartTransfer)) {
              OnTransferEnd(0);
            }
            if (decoder.IsFinished()) {
              SendBody(GetCompressedStream(), "DeflateStream", true);
            }
            else {
              if ((postData.Length > 0)) {
                LogVerbose("Preparing PostData", "Info");
                SendBody(((IStreamSource)(new ByteArrayStream(postData))), "PostData", true);
              }
              // postData is sent first, then either the upload stream or the attached file. When
              // cxf is set, SendBody has already called ji() on the stream, so the field is
              // cleared to prevent a second send.
              if ((cza != null)) {
                SendBody(cza, "UploadStream", cxf);
                if (cxf) {
                  cza = null;
                }
              }
              else
                if ((czb != null) && (czb.Length > 0)) {
                  try {
                    SendBody((IStreamSource)(Stream)new BufferedReadStream((Stream)((IStreamSource)(new FileInput(czb)))), "AttachedFile", true);
                  }
                  catch (IOException am) {
                    throw new CryptoException(am, 151, "Cannot open AttachedFile: " + CryptoException.W(am));
                  }
                }
            }
            // The last chunk is the literal "0" size line followed by an empty line, which ends a
            // chunked body.
            if (useChunked) {
              n("0\r\n\r\n", 1);
              LogVerbose("Sending Chunk: 0\r\n\r\n", "Info");
            }
            if (((redirectLocation.Length == 0) || alwaysFireStartTransfer)) {
              OnStatusChanged(0);
            }
          }
          else {
            if (alwaysFireStartTransfer) {
              OnTransferEnd(0);
              OnStatusChanged(0);
            }
          }

          LogVerbose("Request Sent", "Info");
        }
        catch (Exception an) {
          aj = an;
        }
        finally {
          // The response is read even after a send failure, with that exception passed in, so a
          // status the server returned early is still parsed. The original failure is rethrown
          // wrapped afterwards.
          ReceiveResponse(aj);
          SetPauseFlag(false);
        }
        if ((aj != null)) {
          throw new CryptoException(aj);
        }
      }
    }

    /// <summary>
    /// Sends one request over HTTP/2. It connects with ALPN and falls back to SendHttp1Request when
    /// the server does not offer h2 and fallback is allowed. Otherwise it streams headers and body
    /// through http2 and waits until OnHttp2Event marks the stream complete (responseState 4).
    /// </summary>
    protected internal void SendHttp2Request(string ab, bool ad) {
      parsedHeaders.Clear();
      transferredHeaders.x();
      if ((!IsConnected())) {
        PrepareConnection(ab);
      }
      else {
        LogStatus("Already Connected. Sending Request: " + ab + " (HTTP " + httpVersion + ") to " + GetUrl());
      }
      if ((httpMethod.Length > 0)) {
        ab = httpMethod;
      }

      if ((!IsConnected())) {
        // Unless ProtocolFlags.j is set, bit 4 of cvt is set only while G() connects, and the
        // finally clears it even when connecting throws. A kept-alive session is reset after a new
        // connection.
        if (!(ProtocolFlags.j)) {
          cvt |= 4;
        }
        try {
          G();
          LogDebug("Remote Host IP: " + GetRemoteHostIp(), "Info");

          if (keepAlive) {
            http2.ResetSession();
          }
        }
        finally {
          cvt &= ~4;
        }
      }

      bool af = false;
      // GetNegotiatedInfo is read as a comma-separated list, and HTTP/2 is used only when one
      // entry is exactly "h2".
      if (((GetNegotiatedInfo().Length > 0))) {
        LogVerbose("Received ALPN: " + GetNegotiatedInfo(), "Info");
        string[] aj = StringHelper.y(GetNegotiatedInfo(), ",");
        for (int ak = 0; (ak < aj.Length); ak++) {
          if (aj[ak] .Equals("h2")) {
            af = true;
            break;
          }
        }
      }
      // Fallback needs allowHttpFallback and an SSL connection. Without it, error 161 is thrown.
      // After the fallback, negotiatedVersion "1.1" makes BuildHeaders and FireData use HTTP/1
      // rules.
      if (!af) {
        if (!allowHttpFallback) {
          throw new CryptoException(161, "Server does not support HTTP/2 and AllowHTTPFallback is False.");
        }
        if (IsSslModeSet()) {
          Execute("Server does not support ALPN protocol h2. Falling back to HTTP/1.1");
        }
        else {
          throw new CryptoException(161, "Plaintext URLs are not supported over HTTP/2.");
        }
        negotiatedVersion = "1.1";
        SendHttp1Request(ab, ad);
      }
      else {

        // HTTP/2 frames are read as raw blocks, so the line-oriented input settings are turned off
        // before the session takes the socket.
        SetKeepOpen(false);
        SetInputBuffer(CryptoSettingsBase.L);
        bool am = false;
        try {
          // The connection preface is sent once per session. Later requests on a kept-alive
          // connection skip it.
          if (!http2.IsPrefaceSent()) {
            http2.SendPreface();
          }




          if (useChunked) {
            SetPauseFlag(true);
          }

          long ak = 0L;
          if (((ad && ShouldSendBody()))) {
            ak = (F() + postData.Length);
          }
          HeaderList an = BuildHttp2Headers(ab);
          // am means a body follows. When it is false, StartStream is told the header frame also
          // ends the stream. A chunked upload with an upload stream counts as having a body even
          // when ak is 0.
          am = ((ak > 0L) || (useChunked && cza != null));
          http2.StartStream(an, am == false);






          if (am)
          {
            LogVerbose("Upload Size: " + ak, "Info");
            base.P[0].J = ak;
            base.H = 0L;
            if (((redirectLocation.Length == 0) || alwaysFireStartTransfer)) {
              OnTransferEnd(0);
            }
            if (postData.Length > 0) {
              LogVerbose("Preparing PostData", "Info");
              SendHttp2Body(((IStreamSource)(new ByteArrayStream(postData))), "PostData", true);
            }
            if (cza != null) {
              SendHttp2Body(cza, "UploadStream", cxf);
              if (cxf) {
                cza = null;
              }
            }
            else
              if ((czb != null) && (czb.Length > 0)) {
                try {
                  SendHttp2Body(((IStreamSource)(Stream)new BufferedReadStream((Stream)((IStreamSource)(new FileInput(czb))))), "AttachedFile", true);
                }
                catch (IOException ao) {
                  throw new CryptoException(ao, 151, "Cannot open AttachedFile: " + CryptoException.W(ao));
                }
              }
            // After the last body piece, this call with no data and true marks the end of the
            // request stream.
            http2.ReceiveData(null, 0, 0, true);



          }
          else {
            if (alwaysFireStartTransfer) {
              OnTransferEnd(0);
            }
          }
          LogVerbose("Request Sent", "Info");



          // From here FireData receives the socket data and hands it to http2, and the loop waits
          // until the stream is complete or the connection drops.
          SetRecvEnabled(true);
          while (IsConnected() && (responseState != 4)) ee();



        }
        catch (Exception bb) {
          // Any failure while sending or waiting resets the HTTP/2 state before the exception is
          // rethrown wrapped, so the next request starts a clean stream.
          http2.ResetState();
          throw new CryptoException(bb);
        }
        try {
          http2.EndStream();




          // Without keepAlive the session is reset after each response, so the next request sends
          // a new preface.
          if (!keepAlive) {
            http2.ResetSession();
          }


          CheckResponse();
        }
        finally {
          if ((am && (redirectLocation.Length == 0)) || alwaysFireStartTransfer) {
            OnStatusChanged(0);
          }
        }
      }
    }
    /// <summary>
    /// Copies an upload source to the socket until wD returns 0. In chunked mode each piece is
    /// framed by a size line from StringHelper.tp and CryptoSettingsBase.f after the data. Failures
    /// become error 151 naming the source ad.
    /// </summary>
    private void SendBody(IStreamSource ab, string ad, bool af) {
      int aj;
      byte[] ak;
      string an;
      try {
        aj = 0;
        ak = null;
        // Chunked uploads read chunkSize bytes at a time when it is positive; everything else uses
        // 8192-byte reads.
        if (((useChunked && (chunkSize > 0)))) {
          ak = new byte[chunkSize];
        }
        else {
          ak = new byte[8192];
        }


        LogVerbose("Sending Body: ", "Info");
        while ((aj = ab.wD(ak, 0, ak.Length)) > 0) {
          if (useChunked) {
            if (logLevel >= 3) {
              LogDebug(StringHelper.tp(aj) + "\r\n", "RequestBody");

            }

            n(StringHelper.tp(aj) + "\r\n", 1);
          }
          if (logLevel >= 3) {
            LogDebug(StringHelper.rE(ak, 0, aj), "RequestBody");
          }
          SendChunked(ak, 0, aj, 2);
          if (useChunked) {
            if (logLevel >= 3) {
              LogDebug("\r\n", "RequestBody");
            }
            SendRaw(CryptoSettingsBase.f, 1);
          }
        }
      }
      catch (Exception am) {
        an = "Cannot upload " + ad + ": " + CryptoException.W(am);
        throw new CryptoException(am, 151, an);
      }
      finally {
        // Only sources this method owns (af true) are closed, and an IOException while closing is
        // ignored so it cannot hide an upload error.
        if ((af)) {
          try {
            ab.ji();
          }
          catch (IOException) {
          }
        }
      }
    }
    /// <summary>
    /// HTTP/2 counterpart of SendBody. Each read piece is handed to http2 without chunk framing,
    /// and failures become error 151 in the same way.
    /// </summary>
    private void SendHttp2Body(IStreamSource ab, string ad, bool af) {
      int aj;
      byte[] ak;
      string an;
      try {

        LogVerbose("Sending Body: ", "Info");
        aj = 0;
        ak = null;

        // The read buffer matches the session's maximum frame size, so each piece fits into one
        // DATA frame.
        ak = new byte[http2.GetMaxFrameSize()];

        while ((aj = ab.wD(ak, 0, ak.Length)) > 0) {
          if (logLevel >= 3) {
            LogDebug(StringHelper.ty(StringHelper.C(8, ak, 0, aj, true)), "RequestBody");
          }
          http2.ReceiveData(ak, 0, aj, false);
        }
      }
      catch (Exception am) {
        an = "Cannot upload " + ad + ": " + CryptoException.W(am);
        throw new CryptoException(am, 151, an);
      }
      finally {
        if ((af)) {
          try {
            ab.ji();
          }
          catch (IOException) {
          }
        }
      }
    }
    /// <summary>
    /// Returns the second token of the status line. An empty or one-token line makes the tokenizer
    /// throw, which is turned into error 163 quoting the line.
    /// </summary>
    protected internal string GetStatusCode(string ab) {
      try {
        StringTokenizer2 ad = new StringTokenizer2(ab);
        ad.NextToken();
        return ad.NextToken();
      }
      catch (Exception) {
        string aj = "Http protocol error. Cannot parse status line";
        if (ab != null) {
          aj = aj + " \"" + ab + "\"";
        }
        aj = aj + ".";
        throw new CryptoException(163, aj);
      }
    }
    /// <summary>
    /// Returns the text after the code. For "HTTP/1.1 404 Not Found", IndexOf("404") is 9, so
    /// StringHelper.Cb gets 9 + 3 + 1 = 13. Any failure returns "" instead of throwing.
    /// </summary>
    protected internal string GetStatusText(string ab) {
      try {
        StringTokenizer2 ad = new StringTokenizer2(ab);
        ad.NextToken();
        string af = ad.NextToken();
        return StringHelper.Cb(ab, ab.IndexOf(af) + af.Length + 1);
      }
      catch (Exception) {
        return "";
      }
    }
    protected internal int GetResponseState() {
      int ab = responseState;
      return ab;
    }
    protected internal int IsOverwrite() {
      int ab = transferMode;
      return ab;
    }
    /// <summary>
    /// Reads the status line and headers of an HTTP/1.x response, then waits until the body is
    /// complete. It handles interim 1xx replies, replies that cannot be parsed, and chunked bodies
    /// cut short. The finally turns receiving off again.
    /// </summary>
    private void ReceiveResponse(Exception ab) {
      try {
        socketEngine.EP(true);
        responseState = 0;
        SetReadMode(true, 0L);
        // The loop repeats while FireData sends the state back to 0, which it does for interim 1xx
        // replies other than 101, so the next status line is read.
        while (IsConnected() && (responseState == 0)) {
          LogVerbose("Response Received", "Info");

          statusLine = n(0, ((FirewallTcpClient)this).GetHttpErrorEncoding());
          try {
            string ad = GetStatusCode(statusLine);
            string af = GetStatusText(statusLine);
            FireStatusLine(GetHttpVersion(), Int32.Parse(ad.Trim()), af);
            LogVerbose("Status Line: " + statusLine, "Info");


          }
          catch (Exception) {
            responseState = 2;
            outputMode = 1;
            SetKeepOpen(false);
            FireData(StringHelper.Cd(statusLine + "\r\n", ((FirewallTcpClient)this).GetHttpErrorEncoding()), false);

            SetInputBuffer(CryptoSettingsBase.L);
            SetRecvEnabled(true);
            while (IsConnected() && (responseState == 2)) ee();
            throw new CryptoException(163, "Http protocol error. Cannot parse response code in \"" + ReadyReply + "\".");
          }
          // statusLine is replaced by ReadyReply before header parsing starts, and FireData reads
          // the status code from it.
          statusLine = ReadyReply;
          transferredHeaders.x();
          parsedHeaders.Clear();
          responseState = 1;
          SetRecvEnabled(true);
          while (IsConnected() && (responseState == 1)) ee();
        }
        // A pending error held in j is raised at once, but only when there was no send error; a
        // send error is handled after the body wait.
        if ((ab == null) && (((CryptoSettingsBase)this).j != null)) {
          throw ((CryptoSettingsBase)this).j;
        }
        while (IsConnected() && ((responseState != 3) && ((currentAction != 3) || (responseState != 2)))) ee();
        // The wait above ends at state 3, at state 2 for HEAD, or on disconnect. A chunked
        // transfer that disconnects mid-body (modes 2 or 3) raises error 164.
        if ((responseState != 3) && ((currentAction != 3) || (responseState != 2)) && ((transferMode == 3) || (transferMode == 2))) {
          throw new CryptoException(164, "Connection was closed before all chunked data was received. Chunked data is incomplete.");
        }
        LogVerbose("Transfer Complete", "Info");
        LogStatus("Response: " + statusLine + ", " + bytesTransferred + " Bytes Transferred");
        // A send error is rethrown here when StringHelper.nn(statusLine) is true; otherwise
        // CheckResponse judges the status that did arrive.
        if ((ab != null) && StringHelper.nn(statusLine)) {
          throw new CryptoException(ab);
        }

        CheckResponse();

      }
      finally {
        SetRecvEnabled(false);
        socketEngine.EP(false);
        int ak = -1;
        try {
          ak = Int32.Parse(GetStatusCode(statusLine).Trim());
        }
        catch (Exception) {
        }
        // For 401 and 407 without a redirect the end notification is raised in the finally. The
        // line after the finally raises it again on normal completion when no redirect is pending.
        if (((ak == 401) || (ak == 407)) && (redirectLocation.Length == 0)) {
          OnStatusChanged(1);
        }
      }
      if ((redirectLocation.Length == 0)) {
        OnStatusChanged(1);
      }
    }
    /// <summary>
    /// Turns an unwanted status into a CryptoException. It raises 160 when a challenge arrived but
    /// the scheme is 3 (the message calls it authNone), 151 when a Range request did not get 206,
    /// 157 for 407, and 151 for other statuses that are not 2xx or 101.
    /// </summary>
    private void CheckResponse() {
      string ab = GetStatusCode(statusLine);
      if (((wwwAuthenticate.Length > 0) && (czf == 3))) {
        throw new CryptoException(160, "Server requires authentication and AuthScheme was set to authNone.");
      }
      if (((proxyAuthenticate.Length > 0) && (proxy.p() == 3))) {
        throw new CryptoException(160, "Server requires proxy authentication and proxy AuthScheme was set to authNone.");
      }




      // With a Range set, any status other than 206, including 200, counts as an error.
      if (((range.Length > 0) && !(ab.Equals("206")))) {
        string ad = "HTTP protocol error. " + ab + " " + GetStatusText(statusLine);
        throw new CryptoException(151, ad);
      }

      if (!ab.StartsWith("2") && !ab.Equals("101"))
      {
        // 304 and 305 on GET or HEAD clear the Location, so TryRedirect does not follow them.
        if ((((currentAction == 1) || (currentAction == 3)) && (ab.Equals("304") || ab.Equals("305"))))
        {
          redirectLocation = "";

        }

        // A 303, or a 302 when getOn302Redirect is set, turns the action into GET and drops the
        // body before the error is thrown. The redirect that PerformAction then follows is sent
        // without a body.
        if ((ab.Equals("303") || (ab.Equals("302") && getOn302Redirect)))
        {
          currentAction = 1;
          postData = CryptoSettingsBase.L;
          if (cxf && (cza != null)) {
            try {
              cza.ji();
            }
            catch (IOException) {
            }
          }
          cza = null;
        }
        string ad = "HTTP protocol error. " + StringHelper.Cb(statusLine, statusLine.IndexOf(' ') + 1) + ".";
        // The 151 and 157 codes are the ones PerformAction catches to try a redirect or an
        // authentication retry.
        if (ab.Equals("407"))
        {
          throw new CryptoException(157, "Proxy error: " + ad);
        }
        throw new CryptoException(151, ad);
      }
    }
    /// <summary>
    /// Parses a non-negative length in base ad, with Int64.Parse for 10 and Convert.ToInt64
    /// otherwise. "1a" in base 16 gives 26, while "ffffffffffffffff" gives -1 and is rejected. A
    /// bad or negative value raises error 151.
    /// </summary>
    private long ParseLength(string ab, int ad) {
      long af;
      try {
        af = ((ad == 10) ? Int64.Parse(ab) : Convert.ToInt64(ab, ad));
        if (af >= 0L) {
          return af;
        }
      }
      catch (Exception) {
      }
      string ak = "HTTP protocol error. Value " + ab + " not valid.";
      throw new CryptoException(151, ak);
    }
    /// <summary>
    /// Any non-empty challenge sets persistentAuth. For NTLM or Negotiate, the first token becomes
    /// ntlmScheme as written and the second becomes authChallengeData, or "" for the initial
    /// challenge. "NTLM abc" gives ntlmScheme "NTLM" and data "abc".
    /// </summary>
    private void ParseAuthChallenge(string ab) {
      if ((ab.Length == 0)) {
        return;
      }
      persistentAuth = true;
      string ad = ab.ToLower();
      if ((ad.StartsWith("ntlm") || ad.StartsWith("negotiate"))) {
        StringTokenizer2 af = new StringTokenizer2(ab);
        ntlmScheme = af.NextToken();
        if ((af.HasMoreTokens())) {
          authChallengeData = af.NextToken();
        }
        else {
          authChallengeData = "";
        }
      }
    }
    /// <summary>
    /// Records every header through AddHeader, then acts on the known names, matched
    /// case-insensitively. For HTTP/2, a ":status" pseudo-header builds the status line from the
    /// code and the text that Http2Stream.M returns for it.
    /// </summary>
    private void ProcessHeader(string ab, string ad) {
      AddHeader(ab, ad);
      ab = ab.ToLower();
      if (ab.Equals(":status"))
      {
        int af = Int32.Parse(ad.Trim());
        string aj = Http2Stream.M(af);
        statusLine = "HTTP/" + GetHttpVersion() + " " + ad + " " + aj;
        FireStatusLine(GetHttpVersion(), af, aj);
      }
      else {
        // Location is kept only while redirects are followed and only when the current status
        // starts with 3. If the status line cannot be parsed, the header is ignored.
        if ((ab.StartsWith("location") && (followRedirects != 0))) {
          try {
            if ((GetStatusCode(statusLine).StartsWith("3"))) {
              redirectLocation = ad;
            }
          }
          catch (CryptoException) {
          }
        }
        else if ((ab.StartsWith("www-authenticate"))) {
          string am = ad.ToLower();
          // Scheme 7 accepts any of the four challenges; otherwise only the challenge that matches
          // czf (0 Basic, 1 Digest, 4 NTLM, 5 Negotiate) is stored. Later matching headers
          // overwrite earlier ones.
          if ((((czf == 7) || (czf == 0)) && (am.IndexOf("basic") > -1))) {
            wwwAuthenticate = ad;
            ParseAuthChallenge(wwwAuthenticate);
          }
          else if ((((czf == 7) || (czf == 1)) && (am.IndexOf("digest") > -1))) {
            wwwAuthenticate = ad;
            digest.J(wwwAuthenticate);
          }
          else if ((((czf == 7) || (czf == 4)) && (am.IndexOf("ntlm") > -1))) {
            wwwAuthenticate = ad;
            ParseAuthChallenge(wwwAuthenticate);
          }
          else if ((((czf == 7) || (czf == 5)) && (am.IndexOf("negotiate") > -1))) {
            wwwAuthenticate = ad;
            ParseAuthChallenge(wwwAuthenticate);
          }
          else if ((((allowNtlmFallback && (czf == 5) && StringHelper.nn(wwwAuthenticate)) && (am.IndexOf("ntlm") > -1)))) {
            wwwAuthenticate = ad;
            if ((authorization.ToLower().StartsWith("negotiate"))) {
              authorization = "";
            }
            ParseAuthChallenge(wwwAuthenticate);
          }

        }
        else if ((ab.StartsWith("proxy-authenticate"))) {
          // Proxy challenges follow proxy.p(): 6 accepts any, 0 accepts Basic, 1 accepts Digest,
          // and 4 accepts NTLM or Negotiate.
          int an = proxy.p();
          string am = ad.ToLower();
          if ((((an == 6) || (an == 0)) && (am.IndexOf("basic") > -1))) {
            proxyAuthenticate = ad;
            ParseAuthChallenge(proxyAuthenticate);
          }
          else if ((((an == 6) || (an == 1)) && (am.IndexOf("digest") > -1))) {
            proxyAuthenticate = ad;
            proxyDigest.J(proxyAuthenticate);
          }
          else if ((((an == 6) || (an == 4)) && ((am.IndexOf("ntlm") > -1) || (am.IndexOf("negotiate") > -1)))) {
            proxyAuthenticate = ad;
            ParseAuthChallenge(proxyAuthenticate);
          }
        }
        else if ((allowCompression && (ab.StartsWith("content-encoding")))) {
          string am = ad.ToLower();
          if ((am.IndexOf("gzip") > -1))
          {
            decoder.Initialize("gzip");
          }
          else if((am.IndexOf("deflate") > -1))
          {
            decoder.Initialize("deflate");
          }
        }
        else if ((ab.StartsWith("content-length") && (transferMode == 0))) {
          try {
            remainingLength = ParseLength(ad.Trim(), 10);
            base.P[1].J = remainingLength;
            transferMode = 1;
          }
          catch (CryptoException bv) {
            CryptoException bw = bv;
            tk(bw);
            try {
              StartConnection(false);
            }
            catch (CryptoException) {
            }
            r((Exception)bw);
          }
        }
        else if ((ab.StartsWith("transfer-encoding"))) {
          if ((StringHelper.CK(ad.Trim(), "chunked")))
          {
            transferMode = 2;
          }
        } else if (ab.StartsWith("content-type")) {
          // Only the media type before the first ';' is kept; "text/html; charset=utf-8" gives
          // "text/html".
          int at = ad.IndexOf(";");
          if (at == -1) {
            at = ad.Length;
          }
          returnedContentType = StringHelper.J(ad, 0, at);
        } else if ((ab.StartsWith("set-cookie"))) {
          Cookie bb = Cookie.r(ad);
          if (bb != null) {
            AddCookie(bb);
          }
        }

      }
    }

    /// <summary>
    /// Socket receive callback for HTTP/1.x responses. It stores and parses header lines while
    /// responseState is 1, then routes body data according to transferMode: chunk-size lines,
    /// trailers, chunk terminators or plain data. It stores or writes the bytes and re-arms the
    /// read size through ContinueChunk.
    /// </summary>
    public override void FireData(byte[] ab, bool ad) {
      // With ReduceMemoryAllocation the buffer may be larger than the data, so only ReadLength
      // bytes are valid.
      int af = (ReduceMemoryAllocation ? ReadLength : ab.Length);
      string aj, ak, am;
      CryptoException an;
      // The HTTP/1 parser runs unless both the configured and the negotiated versions are "2.0",
      // so it also handles a connection that fell back to 1.1.
      if ((!httpVersion.Equals("2.0")) || (!negotiatedVersion.Equals("2.0"))) {
        switch (responseState) {
          case 1:
            if (af > 0) {
              // Each raw header line is appended to transferredHeaders followed by
              // CryptoSettingsBase.f, and then split into name and value for ProcessHeader.
              transferredHeaders.e(ab, 0, af).v(CryptoSettingsBase.f);
              aj = StringHelper.rr(ab, 0, af);
              ak = HeaderParser.M(aj);
              am = HeaderParser.U(aj);
              LogDebug(aj, "ResponseHeaders");
              ProcessHeader(ak, am);
            }
            else {
              try {
                // An empty line ends the header block. An interim 1xx other than 101, or a missing
                // status line, resets the state to 0 so ReceiveResponse reads the next status
                // line.
                if ((statusLine.Length == 0) || (GetStatusCode(statusLine).StartsWith("1") && !GetStatusCode(statusLine).StartsWith("101"))) {
                  transferMode = 0;
                  responseState = 0;
                  SetRecvEnabled(false);
                  return;
                }
              }
              catch (CryptoException bm) {
                an = bm;
                tk(an);
              }
              int ao = Int32.Parse(GetStatusCode(statusLine).Trim());
              // 401 and 407 bodies are still collected, but their data notifications are
              // suppressed unless fireTransferForProxyAuthErrors is set.
              authChallenged = (((ao == 401) || (ao == 407)) && !fireTransferForProxyAuthErrors);
              // Responses without a body finish at once: Content-Length 0, 204, 304 and 101.
              if (((transferMode == 1) && (remainingLength == 0L)) || (ao == 204) || (ao == 304) || (ao == 101)) {
                if ((transferMode == 1) && (remainingLength == 0L) && alwaysFireStartTransfer) {
                  OnTransferEnd(1);
                }
                responseState = 3;
                SetReadMode(true, 0L);
              }
              else {
                responseState = 2;
                if (redirectLocation.Length == 0) {
                  bool at = a();
                  // Output through a(...) is used only for 200, 201, 206 or a Range request. Other
                  // statuses, such as error pages, are kept in transferredData.
                  if (!(ao == 200 || ao == 201 || ao == 206 || (range.Length != 0))) {
                    at = false;
                  }
                  if ((at)) {
                    outputMode = 2;
                    if (czc.Length != 0) {
                      try {
                        G(GetLocalFileSize());
                      }
                      catch (CryptoException bv) {
                        an = bv;
                        r((Exception)an);
                        tk(an);
                      }
                    }
                  }
                  else {
                    outputMode = 1;
                  }
                  OnTransferEnd(1);
                }
                // Content-Length bodies are read in blocks no larger than the line limit:
                // Content-Length 500 reads one 500-byte block, and 100000 reads 16384-byte blocks.
                // Chunked bodies stay in line mode so the size line can be read.
                if (transferMode != 2) {
                  if ((transferMode == 1) && (remainingLength < GetMaxLineLength())) {
                    SetReadMode(false, remainingLength);
                  }
                  else {
                    SetReadMode(false, GetMaxLineLength());
                  }
                }
              }
            }
            break;
          case 2:
            // A chunk-size line: chunk extensions after ';' are dropped and the size is parsed as
            // hexadecimal, so "1a;x=y" gives 26. Size 0 switches to trailers (mode 4), any other
            // size reads exactly that many data bytes (mode 3).
            if (((transferMode == 2) && ad)) {
              if ((af > 0))
              {
                try {
                  string bb = StringHelper.rr(ab, 0, af).Trim();
                  if (logLevel >= 3) {
                    LogDebug(bb, "ResponseBody");
                  }
                  int bc = bb.IndexOf(";");
                  if ((bc > 0)) {
                    bb = StringHelper.J(bb, 0, bc);
                  }
                  remainingLength = ParseLength(bb, 16);
                  if ((remainingLength == 0L)) {
                    transferMode = 4;
                  }
                  else {
                    transferMode = 3;
                    SetReadMode(false, remainingLength);
                  }
                }
                catch (CryptoException bz) {
                  an = bz;
                  try {
                    ConnectCore(false, false);
                  }
                  catch (CryptoException) {
                  }
                  r((Exception)an);
                }
              }
              else {
                an = new CryptoException(164, "Illegal or missing hexadecimal sequence in chunked-encoding.");
                FireError(an.o(), an.n());
                r((Exception)an);
              }
            }
            else if ((transferMode == 4)) {
              if ((af > 0)) {
                transferredHeaders.e(ab, 0, af).v(CryptoSettingsBase.f);
                aj = StringHelper.rr(ab, 0, af);
                ak = HeaderParser.M(aj);
                am = HeaderParser.U(aj);
                LogDebug("Header: " + aj, "ResponseHeaders");
                if ((redirectLocation.Length == 0)) {
                  AddHeader(ak, am);
                }
              }
              else {
                responseState = 3;
              }
            }
            else
              if ((transferMode == 5)) {
                remainingLength -= ((int)Math.Min((long)af, remainingLength));
                if ((af == 1)) {
                  chunkTerminator[1 - (int)remainingLength] = ab[0];
                }
                if ((af > 1)) {
                  chunkTerminator[0] = ab[0];
                  chunkTerminator[1] = ab[1];
                }
                ContinueChunk();
              }
              else {
                // Plain body data. Modes 1 and 3 cap the counted bytes at what is still expected.
                // While a redirect is pending, the block is only counted and logged, and its
                // content is dropped.
                if ((redirectLocation.Length == 0)) {
                  int be = af;
                  if ((transferMode == 3) || (transferMode == 1)) {
                    be = (int)Math.Min((long)be, remainingLength);
                    remainingLength -= be;
                  }
                  int bg = be;
                  if (decoder.GetEncoding() != null)
                  {
                    // When the decoder needs more input, the block produces no output yet.
                    // remainingLength has already been reduced, so ContinueChunk still advances
                    // the length or chunk state.
                    if (!decoder.TryDecode(ab, 0, af)){
                      ContinueChunk();
                      break;
                    }
                    ab = decoder.GetOutputBytes();
                    af = decoder.GetOutputLength();
                    if (!ReduceMemoryAllocation && ab.Length != af) {
                      ab = decoder.GetOutputBuffer();
                    }
                  }

                  // bytesTransferred counts the bytes as they arrived, while totalBytes counts the
                  // decoded output length.
                  bytesTransferred += bg;
                  totalBytes += ab.Length;
                  if (logLevel >= 3) {
                    LogDebug(StringHelper.Cl(ab, af), "ResponseBody");
                  }
                  if ((outputMode == 1)) {
                    be = af;
                    // Only the part below transferredDataLimit is stored. Once the stored bytes
                    // reach the limit the computed size is not positive and nothing more is added,
                    // but notifications continue.
                    if (transferredDataLimit > 0L) {
                      be = Math.Min(be, (int)(transferredDataLimit - transferredData.J()));
                    }
                    if (be > 0) {
                      transferredData.e(ab, 0, be);
                    }
                    if (ReduceMemoryAllocation) {
                      fragmentSize = af;
                    }
                    if ((!authChallenged && (af > 0))) {
                      wA(1, bytesTransferred, ab);
                    }
                  }
                  else if ((outputMode == 2)) {
                    try {
                      a(ab, 0, af, CryptoSettingsBase.L);
                      if ((!authChallenged && (af > 0))) {
                        wA(1, bytesTransferred, CryptoSettingsBase.L);
                      }
                    }
                    catch (CryptoException ci) {
                      an = ci;
                      outputMode = 0;
                      r((Exception)an);
                      tk(an);
                    }
                  }
                }
                else {
                  if ((transferMode == 3) || (transferMode == 1)) {
                    remainingLength -= ((int)Math.Min((long)af, remainingLength));
                  }

                  bytesTransferred += af;
                  totalBytes += af;

                  if (logLevel >= 3) {
                    LogDebug(StringHelper.Cl(ab, af), "ResponseBody");
                  }

                }
                ContinueChunk();
              }
            break;
        }
      }
      else {
        // Over HTTP/2, the received bytes go to http2.SendStreamData instead of the HTTP/1 state
        // machine.
        http2.SendStreamData(ab, af, ad);
      }
      return ;
    }



    /// <summary>
    /// Handles HTTP/2 stream events by code: 0 is one header name and value pair in ad, 1 is the
    /// end of the header block, 2 is a byte array of body data, and 3 is the end of the stream.
    /// Each case mirrors the matching part of FireData.
    /// </summary>
    public void OnHttp2Event(int ab, object ad) {
      string af, aj;
      byte[] ak;
      int am;
      bool an;
      CryptoException ao;
      byte[] at;
      int bb, bc, bd;
      switch (ab) {
        // The header is recorded in transferredHeaders as "name:value" followed by
        // CryptoSettingsBase.f, and then goes through ProcessHeader like HTTP/1 headers.
        case 0:
          af = ((string)((HeaderList)ad).K(0));
          aj = ((string)((HeaderList)ad).K(1));
          ak = StringHelper.tG(af + ":" + aj);
          transferredHeaders.T(ak).v(CryptoSettingsBase.f);
          if (logLevel >= 3) {
            LogDebug(StringHelper.ty(ak), "ResponseHeaders");
          }
          ProcessHeader(af, aj);
          break;
        // Unlike FireData, a response without a body still runs the output selection below. Only
        // 200, 206 or a Range request selects output through a(...) here.
        case 1:
          LogVerbose("Response: " + statusLine, "Info");

          am = int.Parse(GetStatusCode(statusLine).Trim());
          authChallenged = (((am == 401) || (am == 407)) && !fireTransferForProxyAuthErrors);
          if (((transferMode == 1) && (remainingLength == 0L)) || (am == 204) || (am == 304) || (am == 101)) {
            if ((transferMode == 1) && (remainingLength == 0L) && alwaysFireStartTransfer) {
              OnTransferEnd(1);
            }
            responseState = 3;
          }

          if (redirectLocation.Length == 0) {
            an = a();
            if (!((am == 200) || (am == 206) || (range.Length != 0))) {
              an = false;
            }
            if (an) {
              outputMode = 2;
              if (czc.Length != 0) {
                try {
                  G(GetLocalFileSize());
                }
                catch (CryptoException bm) {
                  ao = bm;
                  r((Exception)ao);
                  tk(ao);
                }
              }
            }
            else {
              outputMode = 1;
            }
            OnTransferEnd(1);
          }

          break;
        // Data frames are decompressed when a Content-Encoding was announced. While a redirect is
        // pending, they are only counted.
        case 2:
          at = ((byte[])ad);
          if (redirectLocation.Length == 0) {
            bb = at.Length;
            bc = at.Length;
            if (decoder.GetEncoding() != null) {
              decoder.TryDecode(at, 0, at.Length);
              at = decoder.GetOutputBytes();
              bc = decoder.GetOutputLength();
              if (!ReduceMemoryAllocation && at.Length != bc) {
                at = decoder.GetOutputBuffer();
              }
            }
            if (logLevel >= 3) {
              LogDebug(StringHelper.Cl(at, bc), "ResponseBody");
            }
            bytesTransferred += bb;
            // totalBytes grows by the decoded length when a decoder produced output, otherwise by
            // the received length.
            totalBytes += decoder.GetEncoding() != null && bc > 0 ? bc : bb;

            if (outputMode == 1) {
              bd = bc;
              if (transferredDataLimit > 0L) {
                bd = Math.Min(bd, (int)(transferredDataLimit - transferredData.J()));
              }
              if (bd > 0) {
                transferredData.e(at, 0, bd);
              }
              if (ReduceMemoryAllocation) {
                fragmentSize = bc;
              }
              if (!authChallenged && (bc > 0)) {
                wA(1, bytesTransferred, at);
              }
            }
            else if (outputMode == 2) {
              try {
                a(at, 0, bc, CryptoSettingsBase.L);
                if (!authChallenged && (bc > 0)) {
                  wA(1, bytesTransferred, CryptoSettingsBase.L);
                }
              }
              catch (CryptoException bx) {
                ao = bx;
                outputMode = 0;
                r((Exception)ao);
                tk(ao);
              }
            }
          }
          else {
            bytesTransferred += at.Length;
            totalBytes += at.Length;
          }
          break;
        // State 4 ends the wait loop in SendHttp2Request.
        case 3:
          responseState = 4;
          LogVerbose("Response Received", "Info");
          LogStatus("Response:" + statusLine + ", " + GetTransferredData().Length + " Bytes Transferred");
          break;
      }
    }
    /// <summary>
    /// Runs after each body block and decides what to read next. A finished chunk moves to its
    /// two-byte terminator, a finished Content-Length body completes the response, and a checked
    /// terminator returns to reading the next size line.
    /// </summary>
    private void ContinueChunk() {

      CryptoException ab;
      switch (transferMode) {
        // When data remains, the read size is re-armed only if remainingLength is at least
        // GetMaxLineLength(); smaller remainders keep the size that was set before.
        case 3:

          if ((remainingLength == 0L))
          {
            transferMode = 5;
            remainingLength = 2L;
            chunkTerminator = new byte[2];
            SetReadMode(false, 2L);
          }
          else if ((remainingLength >= GetMaxLineLength()))
          {
            SetReadMode(false, remainingLength);
          }
          break;
        // Once the declared Content-Length has arrived, the response is complete and the reader
        // returns to line mode.
        case 1:

          if ((remainingLength == 0L))
          {
            responseState = 3;
            SetReadMode(true, 0L);
          }
          else
          {
            if ((remainingLength >= GetMaxLineLength()))
            {
              SetReadMode(false, remainingLength);
            }
          }
          break;
        // Terminator bytes other than CryptoSettingsBase.f raise error 164, but parsing still
        // continues with the next chunk-size line.
        case 5:

          if ((remainingLength == 0L))
          {
            if (!ByteBuffer5.I(chunkTerminator, CryptoSettingsBase.f))
            {
              ab = new CryptoException(164, "Malformed encoding found in chunked-encoding.");
              FireError(ab.o(), ab.n());
              r((Exception)ab);
            }
            transferMode = 2;
            SetReadMode(true, 0L);
          }
          else if ((remainingLength >= GetMaxLineLength()))
          {
            SetReadMode(false, remainingLength);
          }
          break;
      }
    }
    /// <summary>
    /// Switches the socket reader between the mode used for status, header and chunk-size lines (ab
    /// true) and reading blocks of ad bytes (ab false). Receiving is paused during the switch and
    /// restored to its previous state afterwards.
    /// </summary>
    protected internal
    void SetReadMode(bool ab, long ad) {
      bool af = GetRecvEnabled();
      SetRecvEnabled(false);
      SetKeepOpen(ab);
      SetInputBuffer(ab ? CryptoSettingsBase.f : CryptoSettingsBase.L);


      socketEngine.Eg((int)ad);
      SetRecvEnabled(af);
    }
    /// <summary>
    /// Overridable hook that DetectProxy and the progress step call; by default it resets the
    /// request.
    /// </summary>
    protected internal virtual void PathValue() {
      ResetRequest();
    }
    /// <summary>
    /// Returns the existing file size as the write offset when append is set. It returns 0 when
    /// append is off, the file is missing, or the check throws.
    /// </summary>
    private long GetLocalFileSize() {
      if ((append)) {
        try {
          FileEntry2 ab = new FileEntry2(czc);
          return ab.Exists() ? ab.Size() : 0L;
        }
        catch (Exception) {
          return 0L;
        }
      }
      else {
        return 0L;
      }
    }
    /// <summary>
    /// Clears everything that belongs to one request: URL, body, headers, credentials, challenges,
    /// cookies and decoder state. With preserveConnection, scheme, server, port and HTTP/2 state
    /// are kept.
    /// </summary>
    private void ResetRequest() {
      if ((!preserveConnection)) {
        urlPort = defaultPort;
        urlScheme = defaultScheme;
        urlServer = "";
      }

      postData = CryptoSettingsBase.L;
      url = urlPath = contentType = returnedContentType = accept = fromHeader = ifModifiedSince = referer = pragma = otherHeaders = statusLine = czb = czc = httpMethod = redirectLocation = range = requestMethod = "";
      digest.d();
      proxyDigest.d();
      // NTLM and Negotiate (czf 4 or 5) start each request with persistentAuth set, so Connection:
      // close is not sent during the handshake.
      persistentAuth = (czf == 4) || (czf == 5);
      authChallengeData = wwwAuthenticate = proxyAuthenticate = "";
      authAttempts = 0;
      proxy.n("");
      proxy.T("");
      proxy.J = "";
      // User and password survive the reset only when kerberos.I() is true and preAuthenticate is
      // set.
      if ((!((kerberos != null) && kerberos.I() && preAuthenticate))) {
        user = password = "";
      }
      authorization = "";
      cookies.Clear();
      parsedHeaders.Clear();
      if ((!preserveConnection)) {
        http2.ResetState();
      }
      decoder.Reset();
    }
    /// <summary>
    /// Compresses postData together with the upload stream or attached file once and caches the
    /// result in decoder until Reset. A source this method opened, or one marked cxf, has ji()
    /// called on it afterwards. Failure raises error 305 through FireError and returns null.
    /// </summary>
    private IStreamSource GetCompressedStream() {
      IStreamSource ab;
      bool ad;
      if ((decoder.GetCompressedOutput() == null)) {
        try {
          ab = cza;
          ad = cxf;
          if ((ab == null && !StringHelper.nn(czb))) {
            ab = (IStreamSource)((Stream)new BufferedReadStream((Stream)((IStreamSource)(new FileInput(czb)))));
            ad = true;
          }
          try {
            decoder.Compress(postData, ab);
          }
          finally {
            if ((ad)) {
              try {
                ab.ji();
              }
              catch (Exception) {
              }
            }
          }
        }
        catch (Exception aj) {
          FireError(305, "Faield to compress the post data: " + CryptoException.W(aj));
          return null;
        }
      }
      return decoder.GetCompressedOutput();
    }
    /// <summary>
    /// Returns the compressed body size as an int from jB(), and 0 when compression failed or
    /// threw.
    /// </summary>
    private int GetCompressedLength() {
      try {
        IStreamSource ab = GetCompressedStream();
        return ((ab == null) ? 0 : ((int)ab.jB()));
      }
      catch (Exception) {
        return 0;
      }
    }
    public virtual
    int GetCurrentAction() {
      int ab = currentAction;
      return ab;
    }
    /// <summary>
    /// Runs at the start of every PerformAction pass, so byte counters and body-length state never
    /// carry over from a redirect or retry, and any captured request bytes are reset.
    /// </summary>
    internal override void ResetSslStage() {
      base.ResetSslStage();
      remainingLength = 0L;
      bytesTransferred = 0L;
      totalBytes = 0L;
      transferMode = 0;
      outputMode = 0;
      if ((requestCapture != null)) {
        requestCapture.e();
      }
    }
    public
    bool IsIdle() {
      bool ab = (currentAction == 0);
      return ab;
    }
    /// <summary>
    /// Called with the remaining redirect budget after a 151, 157 or 32000 error. It decides from
    /// followRedirects whether the stored Location may be followed and lets the FireRedirect
    /// handler veto it. Accepted redirects are applied with ApplyUrl(..., true), and true is
    /// returned to repeat the request.
    /// </summary>
    private bool TryRedirect(int ab) {
      bool ad;
      if (redirectLocation.Length != 0) {
        ad = false;
        // Mode 2 parses the Location into the current URL parts only to compare schemes; the
        // redirect is followed only when the parsed scheme matches urlScheme.
        switch (followRedirects) {
          case 1:
            ad = true;
            break;
          case 2:
            string[] af = new string[ ]{urlScheme};
            string[] aj = new string[ ]{urlServer};
            int[] ak = new int[ ]{urlPort};
            string[] am = new string[ ]{urlPath};
            string[] an = new string[ ]{user};
            string[] ao = new string[ ]{password};
            ParseUrl(redirectLocation, af, aj, am, an, ao, ak, true);
            ad = StringHelper.CK(urlScheme, af[0]);
            break;
          default:
            ad = false;
            break;
        }

        if ((ad)) {
          // A budget of 0 means the limit is used up and error 310 is recorded instead of
          // following.
          if ((ab > 0)) {
            bool[] at = new bool[ ]{true};
            FireRedirect(redirectLocation, at);
            if (at[0]) {
              r((Exception)null);
              ApplyUrl(redirectLocation, true);
              ee();
            }
            return at[0];
          }
          else {
            r((Exception)null);
            r((Exception)new CryptoException(310, "There were too many redirects."));
            return false;
          }
        }
      }
      else {
        // Without a Location, a 3xx other than 304 or 305 on GET, HEAD or POST while following
        // redirects records error 151 for the missing header.
        string bb = "";
        try {
          bb = GetStatusCode(statusLine);
        }
        catch (Exception) {
        }
        if ((followRedirects != 0) && ((currentAction == 1) || (currentAction == 3) || (currentAction == 2)) && bb.StartsWith("3") && !bb.Equals("304") && !bb.Equals("305")) {
          r((Exception)null);
          r((Exception)new CryptoException(151, "HTTP protocol error. Expected header 'redirectlocation' was not found."));
        }
      }
      return false;
    }
    /// <summary>
    /// Decides after a 151, 157 or 32000 error whether the request should be repeated with new
    /// credentials. ab[0] is set to say whether the connection must be closed first. Basic
    /// challenges never lead to a retry here.
    /// </summary>
    private bool ShouldRetryAuth(bool[] ab) {
      bool ad = false;
      if (((wwwAuthenticate.Length == 0) && (proxyAuthenticate.Length == 0)))
      {
        return ad;
      }
      // A server challenge takes precedence; the proxy challenge and proxy.p() are used only when
      // wwwAuthenticate is empty.
      bool af = (wwwAuthenticate.Length == 0);
      string aj = (af) ? proxyAuthenticate.ToLower() : wwwAuthenticate.ToLower();
      int ak = (af) ? proxy.p() : czf;
      switch (ak) {
        // Digest is retried once, on the first attempt, because the first request usually carries
        // no Authorization for the challenge to answer.
        case 1:
          {
            if ((aj.StartsWith("digest") && (authAttempts == 0)))
            {
              r((Exception)null);
              ad = true;
            }
            break;
          }
        case 4:
        case 5:
          {
            if ((aj.StartsWith("ntlm") || aj.StartsWith("negotiate")))
            {
              // For the proxy handshake, a retry happens when no proxy authorization exists yet or
              // new challenge data arrived. The socket is closed first only if the proxy sent
              // Proxy-Connection: close.
              if ((af))
              {
                if ((proxy.J.Length == 0) || (authChallengeData.Length != 0)) {
                  r((Exception)null);
                  ad = true;
                }
                HeaderField2 am = HeaderParser.o(parsedHeaders, "Proxy-Connection");
                ab[0] = (am != null) && StringHelper.CK(am.a(), "close");
              }
              else
              {
                // For the server handshake, the connection is kept (ab[0] false) because the
                // handshake steps must travel on the same socket.
                if ((authorization.Length == 0) || (authChallengeData.Length != 0)) {
                  r((Exception)null);
                  ad = true;
                  ab[0] = false;
                }
              }
            }
            break;
          }
      }
      return ad;
    }

    /// <summary>
    /// authAttempts is reset whichever way the action ends, so the next action starts a fresh
    /// handshake.
    /// </summary>
    public virtual void DoAction(int ab){try{PerformAction(ab);} finally{authAttempts = 0;}}
    /// <summary>
    /// Runs one action to completion. Each pass clears response state, computes authorization,
    /// sends the request and reads the reply. A redirect or authentication retry starts another
    /// pass, and the finally resets the action state.
    /// </summary>
    public void PerformAction(int ab) {
      if (ab == 0)
      {
        tE();
        return ;
      }
      // Code 0 only calls tE(); any other code while an action is running raises error 143.
      if (currentAction != 0) {
        throw new CryptoException(143, "Busy performing other action.");
      }
      LogVerbose("URL: " + GetUrl(), "Info");
      LogDebug("UseFIPSComplaintAPI: " + CryptoSettingsBase.Q, "Info");
      currentAction = ab;
      int ad = maxRedirects;
      bool af = false;
      try {
        // Each pass clears the previous response, including parsed headers, status line, Location
        // and transferred data, so after a redirect or retry only the last response is visible.
        while (true) {
          ResetSslStage();
          parsedHeaders.Clear();
          decoder.Reset();
          statusLine = "";
          redirectLocation = "";
          returnedContentType = "";
          responseState = 0;
          transferredHeaders.x();
          ResetTransferredData();
          try {
            // Action 4 skips authorization. Otherwise a challenge without a matching credential
            // records error 160 instead of sending a request that would fail again.
            if (currentAction != 4) {
              ComputeAuthorization(true);
              ComputeProxyAuthorization();
            }
            if (((currentAction != 4) && (wwwAuthenticate.Length > 0) && (authorization.Length == 0))) {
              string aj = "Server requires authentication but valid authorization credentials could not be found.";
              r((Exception)new CryptoException(160, aj));
            }
            else {
              if (((currentAction != 4) && (proxyAuthenticate.Length > 0) && (proxy.J.Length == 0))) {
                string aj = "Server requires proxy authentication but valid proxy authorization credentials could not be found.";
                r((Exception)new CryptoException(160, aj));
              }
              else {
                switch (currentAction) {
                  case 1:
                    SendRequest("GET", false);
                    break;
                  case 2:
                    SendRequest("POST", true);
                    break;
                  case 3:
                    SendRequest("HEAD", false);
                    break;
                  case 4:
                    PathValue();
                    return;
                  case 5:
                    SendRequest("PUT", true);
                    break;
                  case 6:
                    SendRequest("DELETE", false);
                    break;
                }
              }
            }
          }
          catch (CryptoException ak) {
            r((Exception)new CryptoException(ak));
          }
          // An example: with retryErrorCodes "401,500" a 500 status matches by substring. In
          // Negotiate mode with allowHttpFallback set, the next pass then builds NTLM.
          if ((retryErrorCodes.Length > 0 && retryErrorCodes.Contains(GetStatusCode(statusLine)) && allowHttpFallback && GetAuthScheme() == 5)) {
            if ((authorization.ToLower().StartsWith("negotiate"))) {
              authorization = "";
            }
            wwwAuthenticate = "NTLM";
          }
          // The connection counts as reusable only with keepAlive and no Connection: close in the
          // response.
          bool am = keepAlive;
          if ((am)) {
            HeaderField2 an = HeaderParser.o(parsedHeaders, "Connection");
            am = (an == null) || !StringHelper.CK(an.a(), "close");
          }
          // ao[0] starts as "close after this response" and ShouldRetryAuth may change it. Error
          // 201 forces it to true.
          bool[] ao = new bool[ ]{!am};
          bool at = false;
          bool bb = false;
          // The pending error j decides whether another pass runs. 151, 157 and 32000 try a
          // redirect first and an authentication retry second; a redirect spends one unit of the
          // budget and resets authAttempts.
          if ((((CryptoSettingsBase)this).j != null)) {
            switch (((CryptoSettingsBase)this).j.o()) {
              case 151:
              case 157:
              case 32000:
                {
                  if ((TryRedirect(ad))) {
                    ad--;
                    authAttempts = 0;
                    at = true;
                  }
                  else {
                    if ((ShouldRetryAuth(ao))) {
                      authAttempts++;
                      at = true;
                      bb = true;
                    }
                  }
                  break;
                }
              case 201:
                {
                  ao[0] = true;
                  break;
                }
            }
          }
          // af is true when the connection is not reusable, no close was requested and no
          // authentication retry is due. It is also forced to true when ao[0] requests a close.
          af = !am && !ao[0] && !bb;
          if (ao[0]) {
            ConnectCore(false, false);
            af = true;
          }
          // The wait ends only when the socket is disconnected and FirewallSettings.S() no longer
          // holds.
          if (af) {
            while (IsConnected() || ((FirewallSettings != null) && FirewallSettings.S())) {
              ee();
            }
          }
          if ((at)) {
            continue;
          }
          break;
        }
      }
      finally {
        // State is reset even when an exception escapes, so the instance can take a new action
        // afterwards. M() runs only after normal completion.
        if (af) {
          ((FirewallTcpClient)this).WaitForPendingData();
        }
        currentAction = 0;
        OnConnectionReset();
        redirectLocation = "";
        wwwAuthenticate = "";
        proxyAuthenticate = "";
        decoder.Reset();
        base.WaitForPendingData();
      }
      {
        ((CryptoSettingsBase)this).M();
      }
    }
    public
    virtual
    string GetUrl() {
      string ab = url;
      return ab;
    }
    public
    virtual
    void SetUrl(string ab) {
      ApplyUrl(ab, false);
    }
    /// <summary>
    /// Applies a new URL or a redirect target (ad true). It splits the URL into scheme, server,
    /// port, path and credentials, calls ConnectCore(false, false) when the scheme, server or port
    /// changes, resets digest state, filters cookies and clears challenges when the host changes,
    /// then recomputes Authorization.
    /// </summary>
    private void ApplyUrl(string ab, bool ad) {
      int[] af = new int[1];
      string[] aj = new string[ ]{""};
      string[] ak = new string[ ]{""};
      string[] am = new string[ ]{""};
      string[] an = new string[ ]{""};
      string[] ao = new string[ ]{""};
      string at = urlServer;
      string bd;
      int bb = urlPort;
      // An empty URL restores the default scheme and port and clears server, path and credentials,
      // without touching the connection.
      if ((ab.Length == 0)) {
        url = "";
        urlScheme = defaultScheme;
        urlServer = "";
        urlPort = defaultPort;
        urlPath = "";
        user = "";
        password = "";
      }
      else {
        if ((ad)) {
          // Redirecting to the URL already in use raises error 151 unless allowIdenticalRedirect
          // is set. ConnectCore(false, false) is called first. The current parts are passed to
          // ParseUrl so a relative Location resolves against them.
          if (!allowIdenticalRedirect && ab.Equals(url)) {
            ConnectCore(false, false);
            string bc = "Attempting to redirect to identical URL.  Aborting connection.";
            throw new CryptoException(151, bc);
          }
          aj[0] = urlScheme;
          ak[0] = urlServer;
          af[0] = urlPort;
          am[0] = urlPath;
        }
        else {
          // For a new URL, the default port is chosen from its scheme prefix, compared in upper
          // case: 80 for HTTP and 443 for HTTPS. A URL without either prefix keeps the previous
          // default port.
          bd = ab.ToUpper();
          if (bd.StartsWith(httpScheme + ":")) {
            defaultPort = 80;
          }
          else if(bd.StartsWith(httpsScheme + ":")){
            defaultPort = 443;
          }
          af[0] = defaultPort;
          aj[0] = defaultScheme;
        }
        url = ab;
        ParseUrl(ab, aj, ak, am, an, ao, af, ad);
        urlPath = am[0];
        bool be = false;
        // Any change of scheme, server or port calls ConnectCore(false, false), so the next
        // request opens a new connection.
        if (!StringHelper.CK(urlScheme, aj[0]) || !StringHelper.CK(urlServer, ak[0]) || (urlPort != af[0])) {
          ConnectCore(false, false);
          be = true;
        }
        if ((aj[0].Length > 0)) {
          urlScheme = aj[0];
        }
        if ((ak[0].Length > 0)) {
          AssignServer(ak[0]);
        }
        if ((af[0] != 0)) {
          urlPort = af[0];
        }
        // The server digest is kept only when the server stayed the same and reuseDigest is set;
        // the proxy digest is reset on every URL change.
        if (be || !reuseDigest) {
          digest.d();
        }
        proxyDigest.d();
        urlScheme = aj[0];
        AssignServer(ak[0]);
        urlPort = af[0];
        // Credentials come from the URL when it carries them. On a redirect under any policy other
        // than 1 they are replaced even when the new URL has none, which clears them.
        if ((ad && (followRedirects != 1)) || (an[0].Length > 0) || (ao[0].Length > 0)) {
          user = an[0];
          password = ao[0];
        }
        // Cookies are filtered only for URLs the caller sets, not for redirects, and only when
        // server or port changed. Challenges are cleared in both cases.
        if ((!ad)) {
          if ((((urlPort != bb) || !StringHelper.CK(urlServer, at)))) {
            ChildCount();
          }
        }
        if ((((urlPort != bb) || !StringHelper.CK(urlServer, at)))) {
          authChallengeData = wwwAuthenticate = proxyAuthenticate = "";
        }
        ComputeAuthorization(false);
        authAttempts = 0;
      }
    }
    /// <summary>
    /// Delegates the split to StringHelper.x with the encoding options and the default ports 80 and
    /// 443. The query string is appended to the path, so path "/a" with query "b=1" becomes
    /// "/a?b=1".
    /// </summary>
    private void ParseUrl(string ab, string[] ad, string[] af, string[] aj, string[] ak, string[] am, int[] an, bool ao) {
      bool[] at = new bool[ ]{false};
      string[] bb = new string[ ]{""};
      StringHelper.x(ab, ad, af, aj, bb, ak, am, an, at, ao, encodeQueryString, encodeRedirectLocation, encodeUrl, httpScheme, 80, httpsScheme, 443, ((CryptoSettingsBase)this).K(), encoder);
      if ((at[0])) {
        SetSocketBoolOption(true);
      }
      // When at[0] comes back true, SetSocketBoolOption(true) is called before the query is joined
      // to the path.
      if ((bb[0].Length > 0)) {
        aj[0] = aj[0] + "?" + bb[0];
      }
    }
    public void SetUrlScheme(string ab) {
      urlScheme = StringHelper.n(ab);
    }
    /// <summary>
    /// Changing the server filters cookies through ChildCount; setting the same server leaves them
    /// as they are.
    /// </summary>
    public void SetUrlServer(string ab) {
      string ad = urlServer;
      AssignServer(((ab != null) ? ab : ""));
      if ((!StringHelper.CK(ad, urlServer))) {
        ChildCount();
      }
    }
    /// <summary>
    /// When useIdns is set and StringHelper.nf(ab) is false, the name stored is the one
    /// StringHelper.a returns; otherwise the name is stored as given.
    /// </summary>
    private void AssignServer(string ab) {
      if ((((useIdns && !StringHelper.nf(ab))))) {
        urlServer = StringHelper.a(ab);
      }
      else {
        urlServer = ab;
      }
    }
    public string GetUrlPath() {
      string ab = urlPath;
      return ab;
    }
    public
    ProxySettings GetProxy() {
      ProxySettings ab = proxy;
      return ab;
    }
    public
    void SetProxy(ProxySettings ab) {
      proxy = ab;
    }
    public byte[] GetPostData() {
      byte[] ab = postData;
      return ab;
    }
    public void SetPostData(byte[] ab) {
      postData = StringHelper.J(ab);
    }
    public void SetPostData(byte[] ab, int ad, int af) {
      postData = StringHelper.r(ab, ad, af);
    }
    public
    virtual
    string GetContentType() {
      string ab = contentType;
      return ab;
    }
    public
    virtual
    void SetContentType(string ab) {
      contentType = ((ab != null) ? ab : "");
    }
    public string GetReturnedContentType() {
      string ab = returnedContentType;
      return ab;
    }
    public bool GetTransferredRequestEnabled() {
      bool ab = (requestCapture != null);
      return ab;
    }
    /// <summary>
    /// Enabling creates a new empty buffer each time, and disabling discards what was captured.
    /// </summary>
    public void SetTransferredRequestEnabled(bool ab) {
      if ((ab)) {
        requestCapture = new ByteBuffer5();
      }
      else {
        requestCapture = null;
      }
    }
    public string GetTransferredRequest() {
      if ((requestCapture == null)) {
        return "";
      }
      return StringHelper.tS(requestCapture.K());
    }
    public bool GetAllowCompression() {
      bool ab = allowCompression;
      return ab;
    }
    public void SetAllowCompression(bool ab) {
      allowCompression = ab;
    }
    public bool GetUseChunkedEncoding() {
      bool ab = useChunked;
      return ab;
    }
    public void SetUseChunkedEncoding(bool ab) {
      useChunked = ab;
    }
    /// <summary>
    /// Recomputes the value before returning it, without logging, so it reflects the current
    /// credentials and challenge.
    /// </summary>
    public string GetAuthorization() {
      ComputeAuthorization(false);
      string ab = authorization;
      return ab;
    }
    /// <summary>
    /// Only the secret's length and the character 'x' reach ByteBuffer4, so the logged text never
    /// contains the secret itself.
    /// </summary>
    private string MaskSecret(string ab) {
      ByteBuffer4 ad = new ByteBuffer4();
      ad.p(ab.Length, 'x');
      string af = ad.o();
      return af;
    }
    /// <summary>
    /// Builds proxy.J, the Proxy-Authorization value, from the proxy credentials according to
    /// proxy.p(): 0 Basic, 1 Digest, 4 NTLM, 5 Negotiate. proxy.J is cleared first in each of these
    /// cases, so a scheme that does not apply sends nothing.
    /// </summary>
    private void ComputeProxyAuthorization() {
      if ((!calculateAuthorization)) {
        return ;
      }
      string ab = "";
      switch (proxy.p()) {
        case 0:
          proxy.J = "";
          if ((proxy.M().Length != 0) || (proxy.C().Length != 0)) {
            ab = proxy.T();
            LogVerbose("Proxy AuthScheme: " + ab, "Info");
            proxy.J = "Basic " + StringHelper.K(1, proxy.M() + ":" + proxy.C());
          }
          break;
        case 1:
          proxy.J = "";
          // Proxy Digest needs both credentials and a received challenge; the digest covers
          // requestMethod, the URL path and the post data.
          if (((proxy.M().Length != 0) || (proxy.C().Length != 0)) && (proxyAuthenticate.Length > 0)) {
            ab = proxy.T();
            LogVerbose("Proxy AuthScheme: " + ab, "Info");
            proxyDigest.S(proxy.M(), proxy.C());
            proxyDigest.J(requestMethod, GetUrlPath(), GetPostData());
            proxy.J = proxyDigest.J();
          }
          break;
        case 4:
          proxy.J = "";
          // Proxy NTLM starts without a challenge only when proxyPreAuthenticate is set and no
          // challenge data exists; otherwise it waits for the proxy's challenge.
          if ((proxyPreAuthenticate && authChallengeData.Length == 0) || (proxyAuthenticate.Length != 0)) {
            ab = proxy.T();
            LogVerbose("Proxy AuthScheme: " + ab, "Info");
            proxy.J = ntlmScheme + " " + ComputeAuthHeader(ntlmScheme, proxy.M(), proxy.C(), urlServer, authChallengeData);
            LogVerbose(base.GetNtlmInfo(), "ProxyRequest");
          }
          break;
        case 5:
          proxy.J = "";
          if ((proxyPreAuthenticate || (proxyAuthenticate.Length > 0))) {
            ab = proxy.T();
            LogVerbose("Proxy AuthScheme: " + ab, "Info");
            // The Negotiate target is the configured proxy SPN, or "HTTP/" plus the URL server
            // when StringHelper.nn reports the SPN as not set.
            string ad = proxy.I();
            if ((StringHelper.nn(ad))) {
              ad = "HTTP/" + urlServer;
            }
            proxy.J = "Negotiate " + ComputeAuthHeader("Negotiate", proxy.M(), proxy.C(), ad, authChallengeData);
            LogVerbose(base.GetNtlmInfo(), "ProxyRequest");
          }
          break;
      }
      // Logging happens only when a scheme produced a value, and both the header and the password
      // are masked.
      if ((!StringHelper.nn(ab))) {
        LogVerbose("Proxy Authorization: " + MaskSecret(proxy.J), "Info");
        string af = "Authenticating to Proxy: Server '" + proxy.K() + "' on port " + proxy.U() + " with AuthScheme " + ab + ". User:'" + proxy.M() + "', Password:'" + MaskSecret(proxy.C()) + "'";
        LogVerbose(af, "Info");
      }
    }
    /// <summary>
    /// Builds authorization from user and password according to czf: 0 Basic, 1 Digest, 4 NTLM, 5
    /// Negotiate. Other values, such as 2 set by SetAuthorization, leave the stored value
    /// untouched. ab enables logging and is true only when PerformAction calls it.
    /// </summary>
    private void ComputeAuthorization(bool ab) {
      if ((!calculateAuthorization)) {
        return;
      }
      negotiateComplete = false;
      int ad = czf;
      // With allowNtlmFallback, a Negotiate setup whose last challenge mentions NTLM is computed
      // as NTLM for this request.
      if ((allowNtlmFallback && ad == 5 && wwwAuthenticate.ToLower().IndexOf("ntlm") > -1))
      {
        ad = 4;
      }
      switch (ad) {
        case 0:
          authorization = "";
          if ((user.Length != 0) || (password.Length != 0)) {
            if ((ab)) {
              LogVerbose("AuthScheme: Basic", "Info");
            }
            authorization = "Basic " + StringHelper.K(1, user + ":" + password);
          }
          break;
        // Digest is computed only with credentials and either a challenge or reuseDigest; it
        // covers requestMethod, the URL path and the post data.
        case 1:
          authorization = "";
          if (((user.Length != 0) || (password.Length != 0)) && ((wwwAuthenticate.Length > 0) || reuseDigest)) {
            if ((ab)) {
              LogVerbose("AuthScheme: Digest", "Info");
            }
            digest.S(user, password);
            digest.J(requestMethod, GetUrlPath(), GetPostData());
            authorization = digest.J();
          }
          break;
        case 4:
          authorization = "";
          // NTLM starts without a challenge only when preAuthenticate is set and no challenge data
          // exists; later steps answer authChallengeData.
          if ((preAuthenticate && authChallengeData.Length == 0) || (wwwAuthenticate.Length > 0)) {
            if ((ab)) {
              LogVerbose("AuthScheme: NTLM", "Info");
            }
            authorization = ntlmScheme + " " + ComputeAuthHeader(ntlmScheme, user, password, urlServer, authChallengeData);
            if ((ab)) {
              LogVerbose(base.GetNtlmInfo(), "Info");
            }
          }
          break;
        case 5:
          authorization = "";
          if ((preAuthenticate || (wwwAuthenticate.Length > 0))) {
            if ((ab)) {
              LogVerbose("AuthScheme: Negotiate", "Info");
            }
            // The Kerberos target is GetKerberosSpn(), or "HTTP/" plus the URL server when that is
            // null or empty.
            string af = GetKerberosSpn();
            if ((af == null || af.Length == 0)) {
              af = "HTTP/" + urlServer;
            }
            // The internal Kerberos helper is used when useInternalKerberos is set or when
            // StringHelper.nn(kerberos.S()) is false. The KDC is KerberosKDC when set, otherwise
            // the URL server. Any other case builds the token through ComputeAuthHeader.
            if ((useInternalKerberos || !StringHelper.nn(kerberos.S()))) {
              if ((StringHelper.nn(kerberos.S()) && StringHelper.nn(kerberos.p()))) {
                kerberos.h(password);
              }
              kerberos.a(af);
              kerberos.e(user);
              if ((!StringHelper.nn(KerberosKDC)))
              {
                kerberos.I(KerberosKDC);
              }
              else
              {
                kerberos.I(urlServer);
              }
              kerberos.F(true);
              kerberos.z();
              authorization = StringHelper.tU(kerberos.F());
            }
            else {
              authorization = ComputeAuthHeader("Negotiate", user, password, af, authChallengeData);
              if ((ab)) {
                LogVerbose(base.GetNtlmInfo(), "Info");
              }
            }
            // negotiateComplete is taken from the token before the "Negotiate " prefix is added;
            // ShouldSendBody reads it to release the body.
            negotiateComplete = NtlmAuth.U(authorization);
            authorization = "Negotiate " + authorization;
          }
          break;
      }
      if ((!ab)) {
        return ;
      }
      LogVerbose("Authorization: " + MaskSecret(authorization), "Info");
    }
    public bool GetEncodeUrl() {
      bool ab = encodeUrl;
      return ab;
    }
    public void SetEncodeUrl(bool ab) {
      encodeUrl = ab;
    }

    public virtual string GetUser() {
      string ab = user;
      return ab;
    }
    public virtual void SetUser(string ab) {
      user = StringHelper.n(ab);
    }
    public virtual string GetPassword() {
      string ab = password;
      return ab;
    }
    public virtual void SetPassword(string ab) {
      password = StringHelper.n(ab);
    }
    /// <summary>
    /// Setting an explicit value switches czf to 2 unless it is already 2 or 6, so
    /// ComputeAuthorization no longer overwrites it.
    /// </summary>
    public void SetAuthorization(string ab) {
      authorization = StringHelper.n(ab);
      if ((czf != 2) && (czf != 6)) {
        czf = 2;
      }
    }
    public int GetAuthScheme() {
      int ab = czf;
      return ab;
    }
    /// <summary>
    /// A scheme change clears user, password and authorization, so credentials never carry over to
    /// another scheme.
    /// </summary>
    public void SetAuthScheme(int ab) {
      if (czf != ab) {
        czf = ab;
        user = password = authorization = "";
      }
      persistentAuth = (czf == 4) || (czf == 5);
    }

    public void SetAccept(string ab) {
      accept = ((ab != null) ? ab : "");
    }
    public string GetUserAgent() {
      string ab = userAgent;
      return ab;
    }
    public void SetUserAgent(string ab) {
      userAgent = ((ab != null) ? ab : "");
    }
    public string GetIfModifiedSince() {
      string ab = ifModifiedSince;
      return ab;
    }
    public void SetIfModifiedSince(string ab) {
      ifModifiedSince = ((ab != null) ? ab : "");
    }

    public void SetReferer(string ab) {
      referer = ((ab != null) ? ab : "");
    }
    public virtual string GetOtherHeaders() {
      string ab = otherHeaders;
      return ab;
    }
    public virtual void SetOtherHeaders(string ab) {
      otherHeaders = ClientBase.U(ab);
    }
    public string GetStatusLine() {
      string ab = statusLine;
      return ab;
    }
    public bool GetUsePlatformClient() {
      bool ab = usePlatformClient;
      return ab;
    }
    public void SetUsePlatformClient(bool ab) {
      usePlatformClient = ab;
    }
    public string GetHttpVersion() {
      string ab = httpVersion;
      return ab;
    }
    /// <summary>
    /// Accepts only "1.0", "1.1" and "2.0", and only when StringHelper.nn(ab) is false; anything
    /// else raises error 202.
    /// </summary>
    public void ValidateHttpVersion(string ab) {
      if ((!StringHelper.nn(ab) && ("1.0".Equals(ab) || "1.1".Equals(ab) || "2.0".Equals(ab)))) {
        return ;
      }
      throw new CryptoException(202, "Invalid HTTP version. Please use a supported HTTP version (1.0, 1.1, 2.0).");
    }
    /// <summary>
    /// Choosing "2.0" passes "ALPNExtension=h2" to b(...); SendHttp2Request later looks for "h2" in
    /// the negotiated info.
    /// </summary>
    public void SetHttpVersion(string ab) {
      httpVersion = ((ab != null) ? ab : "");
      ValidateHttpVersion(ab);
      if (((httpVersion.Equals("2.0")))) {
        b("ALPNExtension=h2");
      }
    }
    public int GetFollowRedirects() {
      int ab = followRedirects;
      return ab;
    }
    public void SetFollowRedirects(int ab) {
      followRedirects = ab;
    }
    /// <summary>
    /// Negative limits become 0, which means no limit.
    /// </summary>
    public void SetTransferredDataLimit(long ab) {
      transferredDataLimit = (((ab >= 0L)) ? ab : 0L);
    }
    public HeaderList GetCookies() {
      HeaderList ab = cookies;
      return ab;
    }
    public
    Cookie GetCookie(int ab) {
      EnsureCookie(ab);
      Cookie ad = (Cookie)cookies.x(ab);
      return ad;
    }
    /// <summary>
    /// Indexes outside the cookie list raise error 156. A null slot inside the range is filled with
    /// a new Cookie, so GetCookie never returns null.
    /// </summary>
    internal void EnsureCookie(int ab) {
      if ((ab < 0 || (ab >= cookies.F()))) {
        throw new CryptoException(156, "Invalid cookie index.");
      }
      if ((cookies.x(ab) == null)) {
        cookies.d(new Cookie(), ab);
      }
    }
    public HeaderList GetParsedHeaders() {
      HeaderList ab = parsedHeaders;
      return ab;
    }
    public
    string GetHttpMethod() {
      string ab = httpMethod;
      return ab;
    }
    public
    void SetHttpMethod(string ab) {
      httpMethod = StringHelper.n(ab);
    }
    public byte[] GetTransferredData() {
      byte[] ab = transferredData.K();
      return ab;
    }
    public string GetTransferredHeaders() {
      string ab = transferredHeaders.I();
      return ab;
    }

    public override int tN() {
      int ab = logLevel;
      return ab;
    }
    /// <summary>
    /// Levels of 2 and above also pass LogKerberosPackets=true to the Kerberos helper.
    /// </summary>
    public override void tu(int ab) {
      logLevel = ab;
      if ((logLevel >= 2)) {
        kerberos.b("LogKerberosPackets=true");
      }
      else {
        kerberos.b("LogKerberosPackets=false");
      }
    }
    /// <summary>
    /// The transferred-data buffer is reset by x() with ReduceMemoryAllocation and by e()
    /// otherwise.
    /// </summary>
    protected internal void ResetTransferredData() {
      if ((ReduceMemoryAllocation))
      {
        transferredData.x();
      }
      else
      {
        transferredData.e();
      }
    }
    /// <summary>
    /// Reads a server token response. Element 0/0/0 must be 0, otherwise error 202 is raised. The
    /// inner node at 0/2/0 is parsed again, and its element 2 is returned as bytes.
    /// </summary>
    private byte[] ParseSpnegoResponse(byte[] ab) {
      Asn1Node ad = new Asn1Node(ab);
      ad.an();
      if (ad.tb(0).tb(0).tb(0).aa() != 0) {
        throw new CryptoException(202, "The target dosen't accept the preferred security mechanism.");
      }
      Asn1Node af = ad.tb(0).tb(2).tb(0).aY();
      af.an();
      byte[] aj = af.tb(2).T();
      return aj;
    }
    /// <summary>
    /// Wraps the token ab in nested Asn1Node structures opened with tags 96, 160 and 162, around
    /// the two object identifiers written by ty, and returns the encoded bytes from aP().
    /// </summary>
    private byte[] BuildSpnegoToken(byte[] ab) {
      Asn1Node ad = new Asn1Node();
      ad.to(96);
      ad.ty("1.3.6.1.5.5.2");

      ad.to(160);

      ad.aL();
      ad.to(160);
      ad.aL();

      ad.ty("1.2.840.113554.1.2.2");

      ad.aw();

      ad.aO();
      ad.to(162);
      ad.S(ab);
      ad.aO();
      ad.aw();

      ad.aO();
      ad.aO();



      byte[] af = ad.aP();
      return af;
    }
    /// <summary>
    /// Runs a WS-Trust RequestSecurityToken exchange with a Kerberos token. It posts a SOAP
    /// envelope through a nested POST action, reads the response, and returns the key result,
    /// security context token, identifier, expiry and response element joined by ';'. It overwrites
    /// contentType and postData as a side effect.
    /// </summary>
    private string GetKerberosSecurityData() {
      MetadataEngine ab = new MetadataEngine(null, base.V);
      ab.fn(true);
      // contentType is overwritten with this text and is not restored.
      contentType = " application/soap+xml; charset=utf-8";
      KerberosAuth ad = new KerberosAuth(null, new Object());
      string af = GetKerberosSpn();
      if (StringHelper.nn(af)) {
        af = "HTTP/" + urlServer;
      }
      ad.a(af);
      if ((!StringHelper.nn(KerberosKDC)))
      {
        ad.I(KerberosKDC);
      }
      else
      {
        ad.I(urlServer);
      }
      ad.e(user);
      ad.h(password);
      if ((!StringHelper.nn(kerberos.S()))) {
        ad.x(kerberos.S());
      }
      if ((!StringHelper.nn(kerberos.p()))) {
        ad.W(kerberos.p());
      }
      if ((!StringHelper.nn(kerberos.K()))) {
        ad.sh(kerberos.K());
      }
      if ((kerberos.v() != 0)) {
        ad.ss(kerberos.v());
      }
      if ((!StringHelper.nn(kerberos.y()))) {
        ad.se(kerberos.y());
      }
      if ((!StringHelper.nn(kerberos.b("GSSChecksum")))) {
        ad.b("GSSChecksum=" + kerberos.b("GSSChecksum"));
      }

      ad.b("KerberosEncryptionTypes=" + kerberos.b("KerberosEncryptionTypes"));
      ad.y(kerberos.q());
      ad.C(((KerberosAuth)kerberos).e());
      // The checksum buffer is 24 bytes: StringHelper.K gets 16 at offset 0 and 2|4|8|16|32 = 62
      // at offset 20, each as a four-byte field.
      byte[] aj = new byte[24];
      StringHelper.K(16L, aj, 0, 4);
      int ak = 2;
      int am = 4;
      int an = 8;
      int ao = 16;
      int at = 32;
      StringHelper.K((long)(ak | am | an | ao | at), aj, 20, 4);
      ad.b("GSSChecksum=" + StringHelper.tJ(aj));

      ad.z();
      string bb = StringHelper.tS(StringHelper.J(BuildSpnegoToken(ad.F()), false));
      string bc = StringHelper.r();
      string bd = StringHelper.r();
      string be = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" + "  <s:Header>" + "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>" + "    <a:MessageID>urn:uuid:" + bc + "</a:MessageID>" + "    <a:ReplyTo>" + "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" + "    </a:ReplyTo>" + "    <a:To s:mustUnderstand=\"1\">" + GetUrl() + "</a:To>" + "  </s:Header>" + "  <s:Body>" + "    <t:RequestSecurityToken Context=\"uuid-" + bd + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">" + "      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>" + "      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>" + "      <t:KeySize>256</t:KeySize>" + "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + bb + "</t:BinaryExchange>" + "    </t:RequestSecurityToken>" + "  </s:Body>" + "</s:Envelope>";
      // The nested DoAction(2) runs a full POST on this instance. It must not run while another
      // action is active, or PerformAction raises error 143.
      SetPostData(base.B.M(be));
      DoAction(2);
      string bg = base.B.e(GetTransferredData());

      ab.fK(bg);
      ab.fR("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/BinaryExchange");
      byte[] bh = StringHelper.h(ab.em());

      // The token in BinaryExchange is unwrapped with ParseSpnegoResponse and handed to the
      // Kerberos object before the encrypted key is read.
      ad.b("ParseAPRep=" + StringHelper.tS(StringHelper.J(ParseSpnegoResponse(bh), false)));
      ab.fR("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedProofToken/EncryptedKey/CipherData/CipherValue");
      string bi = ad.b("DecryptIssuedKey=" + ab.em());



      ab.fR("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken");
      // The security context token is taken as the text of the first child returned by eK(), not
      // as the text of the selected node.
      bi = bi + ";" + ((IEntryInfo)ab.eK().K(0)).J();
      ab.fR("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
      bi = bi + ";" + ab.em();
      ab.fR("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
      bi = bi + ";" + ab.em();
      ab.fR("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
      bi = bi + ";" + ((IEntryInfo)ab.eK().K(0)).J();
      string bj = bi;
      return bj;
    }
    /// <summary>
    /// NTLM form of the WS-Trust exchange, in two round trips. The first envelope carries the
    /// initial NTLM message, the server's challenge is read from BinaryExchange, and the second
    /// envelope answers it. The final response is parsed into the same ';'-joined result shape.
    /// </summary>
    private string GetNtlmSecurityData() {
      NtlmAuth ab = new NtlmAuth(false, false, false);
      ab.r(GetUseNtlmV2());
      ab.I(true);
      MetadataEngine ad = new MetadataEngine(null, base.V);
      ad.fn(true);
      // The first message is built with an empty input token, so no server challenge is needed
      // yet.
      string af = StringHelper.U(ab.x("NTLM", user, "", password, "", CryptoSettingsBase.L, (object)null));
      string aj = StringHelper.r();
      string ak = StringHelper.r();
      string am = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" + "  <s:Header>" + "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>" + "    <a:MessageID>urn:uuid:" + aj + "</a:MessageID>" + "    <a:ReplyTo>" + "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" + "    </a:ReplyTo>" + "    <a:To s:mustUnderstand=\"1\">" + GetUrl() + "</a:To>" + "  </s:Header>" + "  <s:Body>" + "    <t:RequestSecurityToken Context=\"uuid-" + ak + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">" + "      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>" + "      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>" + "      <t:KeySize>256</t:KeySize>" + "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + af + "</t:BinaryExchange>" + "    </t:RequestSecurityToken>" + "  </s:Body>" + "</s:Envelope>";
      SetPostData(base.B.M(am));
      DoAction(2);
      string an = base.B.e(GetTransferredData());

      ad.fK(an);
      ad.fR("/Envelope/Body/RequestSecurityTokenResponse/BinaryExchange");
      byte[] ao = StringHelper.h(ad.em());
      // Both envelopes reuse Context ak while the MessageID is regenerated, so the second message
      // refers to the same exchange.
      string at = StringHelper.U(ab.x("NTLM", user, "", password, "", ao, (object)null));
      aj = StringHelper.r();
      string bb = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" + "  <s:Header>" + "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RSTR/Issue</a:Action>" + "    <a:MessageID>urn:uuid:" + aj + "</a:MessageID>" + "    <a:ReplyTo>" + "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" + "    </a:ReplyTo>" + "    <a:To s:mustUnderstand=\"1\">" + GetUrl() + "</a:To>" + "  </s:Header>" + "  <s:Body>" + "    <t:RequestSecurityTokenResponse Context=\"uuid-" + ak + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\"  xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">" + "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + at + "</t:BinaryExchange>" + "    </t:RequestSecurityTokenResponse>" + "  </s:Body>" + "</s:Envelope>";
      SetPostData(base.B.M(bb));
      DoAction(2);
      string bc = base.B.e(GetTransferredData());

      ad.eu();
      ad.fK(bc);
      // The key is read through ab.q with a flag that is true only for the HTTPS scheme.
      bool[] bd = new bool[ ]{StringHelper.CK(urlScheme, httpsScheme)};
      ad.fR("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedProofToken/EncryptedKey/CipherData/CipherValue");
      byte[] be = StringHelper.h(ad.em());
      string bg = StringHelper.U(ab.q(be, 0, bd));
      ad.fR("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken");
      bg = bg + ";" + ((IEntryInfo)ad.eK().K(0)).J();
      ad.fR("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
      bg = bg + ";" + ad.em();
      ad.fR("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
      bg = bg + ";" + ad.em();
      ad.fR("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
      bg = bg + ";" + ((IEntryInfo)ad.eK().K(0)).J();
      string bh = bg;
      return bh;
    }
    public void LogStatus(string ab) {
      LogBasic(ab, "Info");
    }
    public void LogBasic(string ab, string ad) {
      Log(1, ab, ad);
    }
    public void LogDebug(string ab, string ad) {
      Log(3, ab, ad);
    }
    public void LogVerbose(string ab, string ad) {
      Log(2, ab, ad);
    }
    /// <summary>
    /// Levels are 1 basic, 2 verbose and 3 debug, and messages above logLevel are dropped. With
    /// logLevel 2, LogDebug output is skipped.
    /// </summary>
    public void Log(int ab, string ad, string af) {
      if ((ab > logLevel)) {
        return;
      }
      FireLogLine(ab, ad, af);
    }

    /// <summary>
    /// Raw firewall traffic is logged at level 1 and above. Formatting errors are swallowed so
    /// logging cannot break the transfer.
    /// </summary>
    protected internal override void OnDataHook(byte[] ab) {
      base.OnDataHook(ab);
      try {
        if ((logLevel >= 1)) {
          LogBasic(FormatBytes(ab), "FirewallResponse");
        }
      }
      catch (Exception) {
      }
    }
    protected internal override void SendToSocket(byte[] ab) {
      base.SendToSocket(ab);
      try {
        if ((logLevel >= 1)) {
          LogBasic(FormatBytes(ab), "FirewallRequest");
        }
      }
      catch (Exception) {
      }
    }
    /// <summary>
    /// Bytes below 32 other than CR (13) and LF (10) are written as "0x" plus the text of
    /// StringHelper.CJ. Every other byte is cast straight to a char.
    /// </summary>
    private string FormatBytes(byte[] ab) {
      System.Text.StringBuilder ad = new System.Text.StringBuilder();
      for (int af = 0; (af < ab.Length); af++) {
        byte aj = ab[af];
        if (!(aj >= 32 || aj == 13 || aj == 10))
        {
          ad.Append("0x" + StringHelper.CJ(aj, 1));
        }
        else {
          ad.Append((char) aj);
        }
      }
      string ak = ad.ToString();
      return ak;
    }
    /// <summary>
    /// Handles named settings. With no assignment it returns the current value as text; with one it
    /// applies the value and returns "". Keys matched only for reading fall through to the later
    /// branches and finally to the base class when assigned, as do unknown keys.
    /// </summary>
    protected internal override string GetConfigValue(IniSetting ab) {
      if ((ab.KeyMatches("UsePlatformHTTPClient"))) {
        if ((ab.HasNoAssignment())) {
          return GetUsePlatformClient()+ "";
        }
        SetUsePlatformClient(ab.GetBool());
      }
      else if ((ab.KeyMatches("HttpVersion"))) {
        if ((ab.HasNoAssignment())) {
          return GetHttpVersion();
        }
        SetHttpVersion(ab.GetStringValue());
      }
      else if ((ab.KeyMatches("UseChunkedEncoding"))) {
        if ((ab.HasNoAssignment())) {
          return GetUseChunkedEncoding()+ "";
        }
        SetUseChunkedEncoding(ab.GetBool());
      }
      else if ((ab.KeyMatches("IgnoreInvalidChunkHeaders"))) {
        return "";
      }
      else if ((ab.KeyMatches("AllowHTTPCompression"))) {
        if ((ab.HasNoAssignment())) {
          return GetAllowCompression()+ "";
        }
        SetAllowCompression(ab.GetBool());
      }
      else if ((ab.KeyMatches("UserAgent"))) {
        if ((ab.HasNoAssignment())) {
          return GetUserAgent();
        }
        SetUserAgent(ab.GetStringValue());
      }
      else if ((ab.KeyMatches("Authorization"))) {
        if ((ab.HasNoAssignment())) {
          return GetAuthorization();
        }
        SetAuthorization(ab.GetStringValue());
      }
      else if ((ab.KeyMatches("AuthorizationString"))) {
        if ((ab.HasNoAssignment())) {
          return GetAuthorizationString();
        }
        SetAuthorizationString(ab.GetStringValue());
      }
      else if ((ab.KeyMatches("TransferredDataLimit") || ab.KeyMatches("MaxTransferredData"))) {
        if ((ab.HasNoAssignment())) {
          return transferredDataLimit + "";
        }
        transferredDataLimit = ab.GetLong();
      }
      else if ((ab.KeyMatches("TransferredData") && ab.HasNoAssignment())) {
        return StringHelper.tS(GetTransferredData());
      }
      else if ((ab.KeyMatches("ResetTransferredData") && ab.HasNoAssignment())) {
        ResetTransferredData();
      }
      else if ((ab.KeyMatches("TransferredHeaders") && ab.HasNoAssignment())) {
        return GetTransferredHeaders();
      }
      else if ((ab.KeyMatches("StatusLine") && ab.HasNoAssignment())) {
        return GetStatusLine();
      }
      else if ((ab.KeyMatches("TransferredRequest"))) {
        if ((ab.HasNoAssignment())) {
          return GetTransferredRequest() ?? "";
        }
        // Any value other than "On", as compared by StringHelper.CK, disables capture and discards
        // what was captured.
        SetTransferredRequestEnabled(StringHelper.CK(ab.GetValue(), "On"));
      }
      else if ((ab.KeyMatches("SentHeaders") && ab.HasNoAssignment())) {
        // SentHeaders is returned with the fields listed in SecureHeaderFields masked; the stored
        // bytes stay unmasked.
        return (sentHeaders == null) ? "" : MaskHeaders(StringHelper.tS(sentHeaders), secureHeaderFields);
      }

      else if ((ab.KeyMatches("SecureHeaderFields"))) {
        if ((ab.HasNoAssignment())) {
          return secureHeaderFields;
        }
        secureHeaderFields = ab.GetValue();
      }
      else if ((ab.KeyMatches("ReturnedContentType") && ab.HasNoAssignment())) {
        return GetReturnedContentType();
      }
      else if ((ab.KeyMatches("KeepAlive"))) {
        if ((ab.HasNoAssignment())) {
          return GetTcpKeepAlive()+ "";
        }
        SetTcpKeepAlive(ab.GetBool());
      }
      else if ((ab.KeyMatches("ProxyAuthScheme"))) {
        if ((ab.HasNoAssignment())) {
          return proxy.p()+ "";
        }
        proxy.a(ab.GetInt());
      }
      else if ((ab.KeyMatches("ProxyAuthorization"))) {
        if ((ab.HasNoAssignment())) {
          return proxy.F();
        }
        proxy.C(ab.GetStringValue());
      }
      else if ((ab.KeyMatches("ProxyPassword"))) {
        if ((ab.HasNoAssignment())) {
          return proxy.C();
        }
        proxy.T(ab.GetStringValue());
      }
      else if ((ab.KeyMatches("ProxyUser"))) {
        if ((ab.HasNoAssignment())) {
          return proxy.M();
        }
        proxy.n(ab.GetStringValue());
      }
      else if ((ab.KeyMatches("ProxyServer"))) {
        if ((ab.HasNoAssignment())) {
          return proxy.K();
        }
        proxy.x(ab.GetStringValue());
      }
      else if ((ab.KeyMatches("ProxyPort"))) {
        if ((ab.HasNoAssignment())) {
          return proxy.U()+ "";
        }
        proxy.h(ab.GetInt());
      }
      else if ((ab.KeyMatches("ProxySSL"))) {
        if ((ab.HasNoAssignment())) {
          return proxy.n()+ "";
        }
        proxy.S(ab.GetInt());
      }
      else if ((ab.KeyMatches("ProxyKerberosSPN"))) {
        if ((ab.HasNoAssignment())) {
          return proxy.I();
        }
        proxy.I(ab.GetStringValue());
      }

      else if ((ab.KeyMatches("IfModifiedSince"))) {
        if ((ab.HasNoAssignment())) {
          return GetIfModifiedSince();
        }
        SetIfModifiedSince(ab.GetValue());
      }

      else if ((ab.KeyMatches("LocalFile"))) {
        if ((ab.HasNoAssignment())) {
          return W();
        }
        W(ab.GetValue());
      }
      else if ((ab.KeyMatches("MaxHTTPCookies"))) {
        if ((ab.HasNoAssignment())) {
          return maxCookies+ "";
        }
        maxCookies = ab.GetInt();
      }
      else if ((ab.KeyMatches("MaxHeaders"))) {
        if ((ab.HasNoAssignment())) {
          return maxHeaders+ "";
        }
        maxHeaders = ab.GetInt();
      }
      else if ((ab.KeyMatches("AcceptEncoding"))) {
        if ((ab.HasNoAssignment())) {
          return acceptEncoding+ "";
        }
        acceptEncoding = ab.GetStringValue();
      }
      else if ((ab.KeyMatches("EncodeURL"))) {
        if ((ab.HasNoAssignment())) {
          return GetEncodeUrl()+ "";
        }
        SetEncodeUrl(ab.GetBool());
      }
      else if ((ab.KeyMatches("EncodeQueryString"))) {
        if ((ab.HasNoAssignment())) {
          return encodeQueryString+ "";
        }
        encodeQueryString = ab.GetBool();
      }
      else if ((ab.KeyMatches("EncodeRedirectLocation"))) {
        if ((ab.HasNoAssignment())) {
          return encodeRedirectLocation+ "";
        }
        encodeRedirectLocation = ab.GetBool();
      }
      else if ((ab.KeyMatches("GetOn302Redirect"))) {
        if ((ab.HasNoAssignment())) {
          return getOn302Redirect+ "";
        }
        getOn302Redirect = ab.GetBool();
      }
      else if ((ab.KeyMatches("AbsoluteURI"))) {
        if ((ab.HasNoAssignment())) {
          return absoluteUri+ "";
        }
        absoluteUri = ab.GetBool();
      }
      else if ((ab.KeyMatches("AuthenticateAfterHeader"))) {
        // AuthenticateAfterHeader is the inverse of PreAuthenticate and both write the same field.
        if ((ab.HasNoAssignment())) {
          return (!preAuthenticate)+ "";
        }
        preAuthenticate = (!ab.GetBool());
      }
      else if ((ab.KeyMatches("PreAuthenticate"))) {
        if ((ab.HasNoAssignment())) {
          return preAuthenticate+ "";
        }
        preAuthenticate = ab.GetBool();
      }
      else if ((ab.KeyMatches("Append"))) {
        if ((ab.HasNoAssignment())) {
          return append+ "";
        }
        append = ab.GetBool();
      }
      else if ((ab.KeyMatches("PostDataAfterNegotiate"))) {
        if ((ab.HasNoAssignment())) {
          return postDataAfterNegotiate+ "";
        }
        postDataAfterNegotiate = ab.GetBool();
      }
      else if ((ab.KeyMatches("DontClearCookiesOnUrlChange"))) {
        if ((ab.HasNoAssignment())) {
          return keepCookiesOnUrlChange+ "";
        }
        keepCookiesOnUrlChange = ab.GetBool();
      }
      else if ((ab.KeyMatches("FollowRedirects"))) {
        if ((ab.HasNoAssignment())) {
          return GetFollowRedirects()+ "";
        }
        SetFollowRedirects(ab.GetInt());
      }
      else if ((ab.KeyMatches("MaxRedirectAttempts"))) {
        if ((ab.HasNoAssignment())) {
          return maxRedirects+ "";
        }
        maxRedirects = ab.GetInt();
      }
      else if ((ab.KeyMatches("HttpCookies"))) {
        if ((ab.HasNoAssignment())) {
          return cookieHeader+ "";
        }
        cookieHeader = ab.GetStringValue();
      }
      else if ((ab.KeyMatches("BytesTransferred") && ab.HasNoAssignment())) {
        return bytesTransferred + "";
      }
      else if ((ab.KeyMatches("ChunkSize"))) {
        // ChunkSize also sets the HTTP/2 maximum frame size, which SendHttp2Body uses for its
        // buffer.
        if ((ab.HasNoAssignment())) {
          return chunkSize+ "";
        }
        chunkSize = ab.GetInt();
        http2.SetMaxFrameSize(chunkSize);
      }
      else if ((ab.KeyMatches("AllowIdenticalRedirectURL"))) {
        if ((ab.HasNoAssignment())) {
          return allowIdenticalRedirect+ "";
        }
        allowIdenticalRedirect = ab.GetBool();
      }
      else if ((ab.KeyMatches("ProxyAuthenticateAfterHeader"))) {
        if ((ab.HasNoAssignment())) {
          return (!proxyPreAuthenticate)+ "";
        }
        proxyPreAuthenticate = (!ab.GetBool());
      }
      else if ((ab.KeyMatches("SpnegoSecurityData"))) {
        if ((!ab.HasNoAssignment() && StringHelper.CK(ab.GetStringValue(), "kerberos"))) {
          return GetKerberosSecurityData();
        }
        return GetNtlmSecurityData();
      }
      else if ((ab.KeyMatches("OtherHeaders"))) {
        if ((ab.HasNoAssignment())) {
          return GetOtherHeaders()+ "";
        }
        SetOtherHeaders(ab.GetStringValue());
      }
      else if ((ab.KeyMatches("KerberosToken") && !ab.HasNoAssignment())) {
        SetAuthScheme(2);
        SetAuthorization("Negotiate " + ab.GetValue());
      }
      else if ((ab.KeyMatches("NegotiatedHTTPVersion") && ab.HasNoAssignment())) {
        return negotiatedVersion;
      }
      else if ((ab.KeyMatches("LogLevel"))) {
        if ((ab.HasNoAssignment())) {
          return tN()+ "";
        }
        tu(ab.GetInt());
      }
      else if ((ab.KeyMatches("AllowNTLMFallback"))) {
        if ((ab.HasNoAssignment())) {
          return allowNtlmFallback+ "";
        }
        allowNtlmFallback = ab.GetBool();
      }
      else if ((ab.KeyMatches("AllowHTTPFallback"))) {
        if (ab.HasNoAssignment()){
          return allowHttpFallback + "";
        }
        allowHttpFallback = ab.GetBool();
      }
      else if ((ab.KeyMatches("HTTP2HeadersWithoutIndexing"))) {
        if (ab.HasNoAssignment()) {
          return http2.GetAuthority();
        }
        http2.SetAuthority(ab.GetStringValue());
      }
      else if ((ab.KeyMatches("UseInternalKerberos"))) {
        if (ab.HasNoAssignment()) {
          return useInternalKerberos+ "";
        }
        useInternalKerberos = ab.GetBool();
      }
      else if ((ab.KeyMatches("KerberosKeytabFile"))) {
        return kerberos.tO(ab);
      }
      else if ((ab.KeyMatches("KerberosEncryptionTypes"))) {
        return kerberos.tO(ab);
      }
      else if ((ab.KeyMatches("KerberosUseTCP"))) {
        if ((ab.HasNoAssignment())) {
          return kerberos.q() + "";
        }
        kerberos.y(ab.GetBool());
      }
      else if ((ab.KeyMatches("KerberosCredentialsCacheFile"))) {
        if ((ab.HasNoAssignment())) {
          return kerberos.p();
        }
        kerberos.W(ab.GetStringValue());
      }
      else if ((ab.KeyMatches(""))) {
        if ((ab.HasNoAssignment())) {
          return kerberos.K();
        }
        kerberos.sh(ab.GetStringValue());
      }
      else if ((ab.KeyMatches(""))) {
        if ((ab.HasNoAssignment())) {
          return kerberos.v()+ "";
        }
        kerberos.ss(ab.GetInt());
      }
      else if ((ab.KeyMatches("KerberosTGSRealm") || ab.KeyMatches("KerberosServiceRealm"))) {
        if ((ab.HasNoAssignment())) {
          return kerberos.y();
        }
        kerberos.se(ab.GetStringValue());
      }
      else if ((ab.KeyMatches("KerberosKDCPort"))) {
        if ((ab.HasNoAssignment())) {
          return ((KerberosAuth)kerberos).e()+ "";
        }
        kerberos.C(ab.GetInt());
      }
      else if ((ab.KeyMatches("KerberosAutoRefreshToken"))) {
        if ((ab.HasNoAssignment())) {
          return kerberos.I()+ "";
        }
        kerberos.sC(ab.GetBool());
      }
      else if ((ab.KeyMatches("KerberosMaxAuthRetryCount"))) {
        if ((ab.HasNoAssignment())) {
          return kerberos.r()+ "";
        }
        kerberos.sP(ab.GetInt());
      }
      else if ((ab.KeyMatches("KerberosGSSChecksum"))) {
        if ((ab.HasNoAssignment())) {
          return kerberos.b("GSSChecksum");
        }
        kerberos.b("GSSChecksum=" + ab.GetStringValue());
      }
      else if ((ab.KeyMatches("KerberosIncludePAC"))) {
        if ((ab.HasNoAssignment())) {
          return kerberos.b("IncludePAC");
        }
        // Setting IncludePAC also turns on useInternalKerberos and y(true) on the helper.
        useInternalKerberos = true;
        kerberos.y(true);
        kerberos.b("IncludePAC=" + ab.GetBool());
      }

      else if ((ab.KeyMatches("RetryErrorCodes"))) {
        if ((ab.HasNoAssignment())) {
          return retryErrorCodes;
        }
        retryErrorCodes = ab.GetValue();
      }
      else if ((ab.KeyMatches("UseIDNs"))) {
        if ((ab.HasNoAssignment())) {
          return useIdns+ "";
        }
        useIdns = ab.GetBool();
      }
      else if ((ab.KeyMatches("PreserveConnection"))) {
        if ((ab.HasNoAssignment())) {
          return preserveConnection+ "";
        }
        preserveConnection = ab.GetBool();
      }
      else if ((ab.KeyMatches("FireTransferForProxyAuthErrors"))) {
        if ((ab.HasNoAssignment())) {
          return fireTransferForProxyAuthErrors+ "";
        }
        fireTransferForProxyAuthErrors = ab.GetBool();
      }
      else if ((ab.KeyMatches("AlwaysFireStartTransfer"))) {
        if ((ab.HasNoAssignment())) {
          return alwaysFireStartTransfer+ "";
        }
        alwaysFireStartTransfer = ab.GetBool();
      }
      else if ((ab.KeyMatches("UsePlatformDeflate"))) {
        if ((ab.HasNoAssignment())) {
          return decoder.IsRawMode()+ "";
        }
        decoder.SetRawMode(ab.GetBool());
      }
      else if ((ab.KeyMatches("CompressHTTPRequest"))) {
        if ((ab.HasNoAssignment())) {
          return decoder.IsFinished()+ "";
        }
        decoder.SetFinished(ab.GetBool());
      }
      else if ((ab.KeyMatches("CalculateAuthorization"))) {
        if ((ab.HasNoAssignment())) {
          return calculateAuthorization+ "";
        }
        calculateAuthorization = ab.GetBool();
      }
      else if ((ab.KeyMatches("InBufferSize"))) {
        // An assigned buffer size resizes transferredData and is still passed to the base class.
        if ((!ab.HasNoAssignment())) {
          transferredData.r(ab.GetInt());
        }
        return base.GetConfigValue(ab);
      }
      else if ((ab.KeyMatches("HTTP2LocalWindowSize"))) {
        if ((ab.HasNoAssignment())) {
          return http2.GetInitialWindowSize()+ "";
        }
        http2.SetInitialWindowSize(ab.GetInt());
      }
      else if ((ab.KeyMatches("ReuseDigest"))) {
        if ((ab.HasNoAssignment())) {
          return reuseDigest+ "";
        }
        reuseDigest = ab.GetBool();
      }
      else {
        return base.GetConfigValue(ab);
      }

      return "";
    }
    /// <summary>
    /// The event methods below forward to sink and do nothing when it is null.
    /// </summary>
    public override
    void FireConnectError(int ab, string ad) {
      if ((sink != null)) {
        sink.Notify(ab, ad);
      }
    }
    public override
    void FireStatus(string ab, int ad, string af, string aj) {
      if ((sink != null)) {
        sink.Notify(ab, ad, af);
      }
    }
    public override
    void FireDisconnectError(int ab, string ad) {
      if ((sink != null)) {
        sink.Notify2(ab, ad);
      }
    }
    public override
    void OnTransferEnd(int ab) {
      if ((sink != null)) {
        sink.Notify2(ab);
      }
    }
    /// <summary>
    /// Passes the int from base.P[ab].o(ad) to OnDataReceived together with the direction, the byte
    /// count and the data.
    /// </summary>
    public override
    void wA(int ab, long ad, byte[] af) {
      OnDataReceived(ab, ad, ((int)base.P[ab].o(ad)), af);
    }
    public virtual
    void OnDataReceived(int ab, long ad, int af, byte[] aj) {
      if ((sink != null)) {
        sink.Notify(ab, ad, af, aj);
      }
    }
    /// <summary>
    /// Raw bytes are captured when TransferredRequest is enabled, and ab is added to totalBytes
    /// before the base class handles them.
    /// </summary>
    public override
    void FireRaw(int ab, byte[] ad) {
      if ((requestCapture != null)) {
        requestCapture.e(ad, 0, ad.Length);
      }
      totalBytes += ab;
      base.FireRaw(ab, ad);
    }
    public override
    void OnStatusChanged(int ab) {
      if ((sink != null)) {
        sink.Notify(ab);
      }
    }
    public override
    void FireError(int ab, string ad) {
      if ((sink != null)) {
        sink.Notify3(ab, ad);
      }
    }
    /// <summary>
    /// An empty name calls e(ad) on the HeaderField2 that parsedHeaders.l() returns. New headers
    /// stop being stored once maxHeaders is reached, but OnHeader is raised for every header.
    /// </summary>
    public void AddHeader(string ab, string ad) {
      if ((ab.Length == 0) && ((maxHeaders == -1) || (parsedHeaders.F() <= maxHeaders))) {
        ((HeaderField2)parsedHeaders.l()).e(ad);
      } else if ((maxHeaders == -1) || (parsedHeaders.F() < maxHeaders)) {
        parsedHeaders.h(new HeaderField2(ab, ad));
      }
      OnHeader(ab, ad);
    }
    /// <summary>
    /// Header and cookie notifications are suppressed while an error is pending in j.
    /// </summary>
    public virtual
    void OnHeader(string ab, string ad) {
      if ((((sink != null) && ((CryptoSettingsBase)this).j == null))) {
        sink.Notify(ab, ad);
      }
    }
    public virtual
    void FireStatusLine(string ab, int ad, string af) {
      if ((sink != null)) {
        sink.Notify2(ab, ad, af);
      }
    }
    public override
    void FireLogLine(int ab, string ad, string af) {
      if ((sink != null)) {
        sink.Notify(ab, ad, af);
      }
    }
    /// <summary>
    /// An equal cookie is replaced in place. A new one is appended only below maxCookies, yet
    /// FireSetCookie is raised even when the limit dropped it.
    /// </summary>
    public void AddCookie(Cookie ab) {
      int ad = IndexOfCookie(ab);
      if (ad != -1)
      {
        cookies.d(ab, ad);
      }
      else if ((maxCookies == -1) || (cookies.F() < maxCookies))
      {
        cookies.h(ab);
      }
      FireSetCookie(ab.T(), ab.I(), ab.b(), ab.S(), ab.K(), ab.d());
    }
    public virtual void FireSetCookie(string ab, string ad, string af, string aj, string ak, bool am) {
      if ((((sink != null) && ((CryptoSettingsBase)this).j == null))) {
        sink.Notify(ab, ad, af, aj, ak, am);
      }
    }
    public virtual void FireRedirect(string ab, bool[] ad) {
      if ((sink != null)) {
        sink.Notify(ab, ad);
      }
    }
  }

}
