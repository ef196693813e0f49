/*
 * Implements an HTTP client on top of ClientBase. A verb call such as Get or Post stores the URL
 * through SetUrlCore and runs ExecuteAction, which loops over attempts: it builds credentials,
 * sends the request, and reads the pending exception to decide whether to follow a redirect or
 * answer an authentication challenge. A request takes one of three paths. The HTTP/1.x path writes
 * BuildRequestText output and parses the reply through ReceiveData. The HTTP/2 path hands header
 * lists to an HpackContext and takes results back through ProcessEvent. The platform path drives
 * HttpWebRequest. All three send response headers to ProcessResponseHeader and body bytes to
 * transferredData or U, while currentAction, ResponseState, contentMode and TransferMode carry
 * state between callbacks.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace SqlFunctions {
/// <summary>
/// Sends HTTP requests and raises the events of the IPWorks HTTP component.
/// </summary>
internal sealed class HttpRequest : ClientBase {
#region Private Fields

	/// <summary>
	/// Verb code of the running action: 1 GET, 2 POST, 3 HEAD, 4 reset only, 5 PUT, 6 DELETE. Zero
	/// means idle, and ExecuteActionCore refuses to start a second action while it is nonzero.
	/// </summary>
	private int currentAction = 0;
	/// <summary>
	/// Response progress: 0 waits for a status line, 1 reads headers, 2 reads the body, 3 ends an
	/// HTTP/1.x response and 4 an HTTP/2 one. ReadResponse and SendHttp2Request poll it until it
	/// reaches their end value.
	/// </summary>
	protected internal int ResponseState = 0;
	/// <summary>
	/// How the body length is known: 0 not yet, 1 from Content-Length, 2 chunked and expecting a
	/// size line, 3 inside a chunk, 4 reading trailer lines after the zero-size chunk.
	/// </summary>
	private int contentMode = 0;
	/// <summary>
	/// Destination of received body bytes: 1 keeps them in transferredData, 2 hands them to U, 0
	/// drops them. A failing U write switches it to 0 for the rest of the response.
	/// </summary>
	protected internal int TransferMode = 0;
	/// <summary>
	/// Bytes still owed by the current Content-Length body or by the current chunk; the data branch
	/// of ReceiveData counts it down.
	/// </summary>
	private long remainingLength = 0L;
	/// <summary>
	/// Raw body bytes received in this attempt, counted before decompression; progress events and
	/// transferredDataLimit are measured against it.
	/// </summary>
	private long bytesTransferred = 0L;
	private bool keepAlive = false;
	/// <summary>
	/// While true, BuildRequestText leaves out Connection: close so a multi-leg handshake stays on
	/// one connection. SetAuthScheme sets it for schemes 4 and 5, and any parsed challenge sets it
	/// too.
	/// </summary>
	private bool persistentAuth = false;
	private bool allowCompression = true;
	private bool useChunkedEncoding = false;
	private string url = "";
	private string urlScheme = "";
	private string urlHost = "";
	private string pathAndQuery = "";
	private UrlEncoder urlEncoder = null;
	private bool encodeUrl = false;
	private bool encodeQueryString = true;
	private bool encodeRedirectLocation = false;
	private bool getOn302Redirect = false;
	/// <summary>
	/// Redirect policy read by HandleRedirect: 0 never follows, 1 follows any Location, 2 follows
	/// only when the new URL keeps the current scheme.
	/// </summary>
	private int followRedirects = 0;
	private string redirectLocation = "";
	private string user = "";
	private string password = "";
	private string authorization = "";
	private string accept = "";
	private string from = "";
	private string acceptEncoding = "gzip, deflate";
	private string ifModifiedSince = "";
	private string referer = "";
	private string pragma = "";
	private string otherHeaders = "";
	private string statusLine = "";
	/// <summary>
	/// Requested protocol version; ValidateHttpVersion accepts only 1.0, 1.1 and 2.0.
	/// </summary>
	private string httpVersion = "1.1";
	private string userAgent = "IPWorks HTTP Component - www.vendor.example";
	/// <summary>
	/// Version actually used for the current exchange. BeginRequest copies httpVersion into it, and
	/// SendHttp2Request lowers it to 1.1 when the server does not offer h2.
	/// </summary>
	private string negotiatedHttpVersion = "";
	private bool usePlatformHttpClient = false;
	private bool cancelled = false;
	private bool isAuthResponse = false;
	private bool append = false;
	/// <summary>
	/// Challenge retries made in the current action. Digest answers only while it is 0, and
	/// ShouldSendBody waits for it to pass 0 under Digest. ExecuteAction clears it in a finally
	/// block.
	/// </summary>
	private int authAttempts = 0;
	private string wwwAuthenticate = "";
	private string proxyAuthenticate = "";
	private string authPackage = "NTLM";
	/// <summary>
	/// Token that followed the NTLM or Negotiate package name in the latest challenge; empty means
	/// the handshake is at its first leg.
	/// </summary>
	private string authChallengeData = "";
	/// <summary>
	/// When true, NTLM and Negotiate credentials are built only after a WWW-Authenticate header has
	/// arrived; when false they go out with the first request.
	/// </summary>
	private bool authenticateAfterHeader = true;
	/// <summary>
	/// When true, ShouldSendBody holds the body back (Content-Length: 0) until the chosen auth
	/// handshake has progressed far enough.
	/// </summary>
	private bool postDataAfterNegotiate = true;
	private bool dontClearCookiesOnUrlChange = false;
	private bool proxyAuthenticateAfterHeader = true;
	private DigestAuthenticator digestAuth = new DigestAuthenticator();
	private DigestAuthenticator proxyDigestAuth = new DigestAuthenticator();
	private HpackContext http2Context = null;
	private int urlPort = 80;
	private int defaultPort = 80;
	protected internal string DefaultScheme = "http";
	private byte[] postData = SessionBase.EmptyBytes;
	private string range = "";
	private string contentType = "";
	private string returnedContentType = "";
	private string systemProxyScheme = "";
	private string methodOverride = "";
	private string requestMethod = "";
	/// <summary>
	/// Cap on bytes kept in transferredData; zero or below keeps everything. It applies only when
	/// TransferMode is 1.
	/// </summary>
	private long transferredDataLimit = 0L;
	protected internal byte[] SentHeaderBytes = null;
	/// <summary>
	/// When non-null, collects a copy of uploaded body bytes and of each block passed to
	/// OnDataReceived; GetTransferredRequest reads it back.
	/// </summary>
	protected internal global::ByteBuffer RequestCapture = null;
	private ObjectList cookies = new ObjectList();
	/// <summary>
	/// Raw Cookie header text set through the HttpCookies property. BuildRequestText uses it for
	/// one request in place of the cookie list and then clears it.
	/// </summary>
	private string httpCookies = "";
	private global::ByteBuffer transferredHeaders = new global::ByteBuffer();
	private global::ByteBuffer transferredData = new global::ByteBuffer();
	protected internal FirewallPolicy Proxy = new FirewallPolicy();
	private AGE listener = null;
	/// <summary>
	/// -1 means no limit. AddCookie stops storing new cookies at this count but still raises the
	/// cookie event.
	/// </summary>
	private int maxHttpCookies = -1;
	/// <summary>
	/// -1 means no limit. AddHeader stops storing headers at this count but still raises the header
	/// event.
	/// </summary>
	private int maxHeaders = -1;
	protected internal ObjectList ResponseHeaders = new ObjectList();
	private DeflateDecoder inflater = null;
	/// <summary>
	/// -1 means the response is not compressed; otherwise ModeCodes.V for gzip or ModeCodes.q for
	/// deflate, as picked from Content-Encoding.
	/// </summary>
	private int compressionMode = -1;
	private ByteBuffer decompressedBuffer = null;
	private byte[] inflateBuffer = SessionBase.EmptyBytes;
	private bool gzipHeaderRead = false;
	/// <summary>
	/// Holds the first bytes of a gzip body across reads until Decompress can parse the whole gzip
	/// header.
	/// </summary>
	private global::ByteBuffer gzipHeaderBuffer = new global::ByteBuffer();
	private bool absoluteUri = false;
	/// <summary>
	/// Upper bound on redirects followed in one action; HandleRedirect records error 310 once it is
	/// used up.
	/// </summary>
	private int maxRedirectAttempts = 20;
	/// <summary>
	/// Buffer size for chunked uploads in SendBody; setting ChunkSize also passes it to
	/// http2Context.N().s.
	/// </summary>
	private int chunkSize = 16384;
	protected internal string HttpScheme = "HTTP";
	protected internal string HttpsScheme = "HTTPS";
	private bool allowIdenticalRedirectUrl = false;
	/// <summary>
	/// Set by BuildAuthorization from NtlmAuthenticator.f for Negotiate; ShouldSendBody sends the
	/// body once it is true.
	/// </summary>
	private bool negotiateComplete = false;
	/// <summary>
	/// Comma-separated header names whose values MaskSecureHeaders replaces with asterisks when
	/// SentHeaders is read.
	/// </summary>
	private string secureHeaderFields = "";
	/// <summary>
	/// Lets a Negotiate client answer an NTLM challenge; BuildAuthorization then switches to scheme
	/// 4 for that request.
	/// </summary>
	private bool allowNtlmFallback = false;
	/// <summary>
	/// When false, a server that does not offer h2 makes an HTTP/2 request fail instead of retrying
	/// over HTTP/1.1.
	/// </summary>
	private bool allowHttpFallback = true;
	/// <summary>
	/// Log threshold checked by Log: 1 for info lines, 2 for detail, 3 for debug output that
	/// includes raw headers and bodies.
	/// </summary>
	private int logLevel = 1;
	/// <summary>
	/// Ensures the reflection lookup in SetCertificateCallback runs only once per instance; the
	/// property found (or null) is cached in the next field.
	/// </summary>
	private bool certificateCallbackChecked = false;
	private PropertyInfo certificateCallbackProperty = null;
#endregion

#region Constructors and Destructors
	/// <summary>
	/// Creates a new HttpRequest instance.
	/// </summary>
	public HttpRequest(object owner, object syncRoot) : base(owner, syncRoot) {
		// The owner becomes the event listener only when it is an AGE; with any other owner every
		// On* and Raise* method below silently does nothing.
		if (owner is AGE)
			listener = (AGE)owner;
		// Puts all fields into their default state and builds the URL encoder and HPACK context,
		// which later calls rely on being non-null.
		ResetAll();
	}
#endregion

	/// <summary>
	/// Reset for reuse.
	/// </summary>
	public void ResetAll() {
		// Fields are set back in declaration order first. The URL encoder and HPACK context are
		// rebuilt before ResetProperties runs, because ResetProperties calls http2Context.x() and
		// would throw a NullReferenceException on a null context.
		currentAction = 0;
		ResponseState = 0;
		contentMode = 0;
		TransferMode = 0;
		remainingLength = 0L;
		bytesTransferred = 0L;
		keepAlive = false;
		persistentAuth = false;
		allowCompression = true;
		useChunkedEncoding = false;
		url = "";
		urlScheme = "";
		urlHost = "";
		pathAndQuery = "";
		urlEncoder = null;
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
		from = "";
		acceptEncoding = "gzip, deflate";
		ifModifiedSince = "";
		referer = "";
		pragma = "";
		otherHeaders = "";
		statusLine = "";
		httpVersion = "1.1";
		userAgent = "IPWorks HTTP Component - www.vendor.example";
		usePlatformHttpClient = false;
		cancelled = false;
		isAuthResponse = false;
		append = false;
		authAttempts = 0;
		wwwAuthenticate = "";
		proxyAuthenticate = "";
		authPackage = "NTLM";
		authChallengeData = "";
		authenticateAfterHeader = true;
		postDataAfterNegotiate = true;
		dontClearCookiesOnUrlChange = false;
		proxyAuthenticateAfterHeader = true;
		digestAuth = new DigestAuthenticator();
		proxyDigestAuth = new DigestAuthenticator();
		http2Context = null;
		urlPort = 80;
		defaultPort = 80;
		DefaultScheme = "http";
		postData = SessionBase.EmptyBytes;
		range = "";
		contentType = "";
		returnedContentType = "";
		systemProxyScheme = "";
		methodOverride = "";
		requestMethod = "";
		transferredDataLimit = 0L;
		SentHeaderBytes = null;
		RequestCapture = null;
		cookies = new ObjectList();
		httpCookies = "";
		transferredHeaders = new global::ByteBuffer();
		transferredData = new global::ByteBuffer();
		Proxy = new FirewallPolicy();
		maxHttpCookies = -1;
		maxHeaders = -1;
		ResponseHeaders = new ObjectList();
		inflater = null;
		compressionMode = -1;
		decompressedBuffer = null;
		inflateBuffer = SessionBase.EmptyBytes;
		gzipHeaderRead = false;
		gzipHeaderBuffer = new global::ByteBuffer();
		absoluteUri = false;
		maxRedirectAttempts = 20;
		chunkSize = 16384;
		HttpScheme = "HTTP";
		HttpsScheme = "HTTPS";
		allowIdenticalRedirectUrl = false;
		negotiateComplete = false;
		secureHeaderFields = "";
		// The encoder is shared by every EncodeUriComponent call, which changes its '/' and '='
		// settings before each use.
		urlEncoder = new UrlEncoder(null, SyncRoot);
		urlEncoder.r(3);
		urlEncoder.N('&', true);
		http2Context = new HpackContext(this);
		SetReceiving(false);
		chs = 80;
		// Clears URL, credentials, cookies and decompression state on top of the values above.
		ResetProperties();
		logLevel = 1;
	}

	/// <summary>
	/// Resets the class.
	/// </summary>
	public override void ResetState() {
		ResetAll();
	}

	/// <summary>
	/// Releases the URL encoder and the base resources.
	/// </summary>
	public override void ReleaseResources(bool disposing) {
		// Only the URL encoder is disposed here; all other resources are left to the base class.
		if (urlEncoder != null)
			urlEncoder.Dispose();
		base.ReleaseResources(disposing);
	}

	/// <summary>
	/// Turning keep-alive off while connected calls SignalInterrupt at once instead of waiting for
	/// the next request.
	/// </summary>
	public void SetKeepAlive(bool value) {
		keepAlive = value;
		if (!value && IsConnected())
			SignalInterrupt();
	}

	public bool GetKeepAlive() {
		return keepAlive;
	}

	public void SetAuthenticateAfterHeader(bool value) {
		authenticateAfterHeader = value;
	}

	public void Delete(string address) {
		SetUrl(address);
		ExecuteAction(6);
	}

	/// <summary>
	/// Each verb method stores the URL first, which drops the connection if scheme, host or port
	/// changed, and then runs the action code that ExecuteActionCore maps to that verb.
	/// </summary>
	public void Get(string address) {
		SetUrl(address);
		ExecuteAction(1);
	}

	/// <summary>
	/// The flag is read only by CheckCancelled on the platform path, and SendHttp1Request clears it
	/// before each platform request.
	/// </summary>
	public override void Cancel() {
		cancelled = true;
		base.Cancel();
	}

	public void Post(string address) {
		SetUrl(address);
		ExecuteAction(2);
	}

	public void Put(string address) {
		SetUrl(address);
		ExecuteAction(5);
	}

	/// <summary>
	/// Linear scan using Cookie.Equals; returns -1 when no stored cookie matches.
	/// </summary>
	public int FindCookieIndex(Cookie cookie) {
		for (int i = 0; i < cookies.GetCount(); i++) {
			if (cookie.Equals(cookies.GetAt(i)))
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Rebuilds the list keeping only cookies whose g() returns true; nothing is done when
	/// DontClearCookiesOnUrlChange is set or the list is empty.
	/// </summary>
	public void PurgeExpiredCookies() {
		if (dontClearCookiesOnUrlChange || cookies.GetCount() == 0)
			return;
		ObjectList kept = new ObjectList();
		for (int i = 0; i < cookies.GetCount(); i++) {
			Cookie cookie = (Cookie)cookies.GetItem(i);
			if (cookie.g())
				kept.AddItem(cookie);
		}
		cookies = kept;
	}

	/// <summary>
	/// Loads the system proxy for one scheme into firewallSettings and picks a tunnel code for it.
	/// Going from a detected scheme back to an empty one first calls ResetForNewRequest, which also
	/// wipes URL and credentials.
	/// </summary>
	private void DetectSystemProxy(string scheme) {
		if (systemProxyScheme.Length != 0 && scheme.Length == 0)
			ResetForNewRequest();
		systemProxyScheme = scheme;
		if (firewallSettings == null)
			firewallSettings = new FirewallSettings();
		firewallSettings.B(GetSystemProxyHost(scheme));
		firewallSettings.f(GetSystemProxyPort(scheme));
		// Outside Mono, when a Mac proxy source is available, a per-URL host and port replace the
		// system values, but only if both were found.
		if (SessionBase.IsNotMonoRuntime() && IsMacProxyAvailable()) {
			string macHost = "";
			int macPort = -1;
			GetMacProxyInfo(url, ref macHost, ref macPort);
			if (macHost.Length > 0 && macPort > -1) {
				firewallSettings.B(macHost);
				firewallSettings.f(macPort);
			}
		}
		string proxyHost = firewallSettings.y();
		int proxyPort = firewallSettings.L();
		// A missing host or a zero port disables the tunnel. Otherwise http, https and socks each
		// get their own code, and any other scheme disables it too.
		if (proxyHost.Length == 0 || proxyPort == 0)
			firewallSettings.h(0);
		else if (scheme.Equals("http"))
			firewallSettings.h(7);
		else if (scheme.Equals("https"))
			firewallSettings.h(1);
		else if (scheme.Equals("socks"))
			firewallSettings.h(3);
		else
			firewallSettings.h(0);
	}

	private string GetSystemProxyHost(string scheme) {
		if (!FirewallPolicy.Q(raiseProxyReadErrors))
			return "";
		Tokenizer entries = new Tokenizer(FirewallPolicy.B(raiseProxyReadErrors), ";");
		while (entries.HasMoreTokens()) {
			string entry = entries.NextToken();
			int start = entry.IndexOf("=");
			if (start < 0) {
				start = entry.IndexOf("://");
				if (start >= 0)
					start += 2;
			}
			int colon = entry.LastIndexOf(":");
			if (start < 0 && colon > -1 && !scheme.Equals("socks"))
				return Utf8Encoder.r(entry, 0, colon);
			if (colon > -1 && entry.StartsWith(scheme + "="))
				return Utf8Encoder.r(entry, start + 1, colon);
			if (colon > 0 && entry.StartsWith(scheme + "://"))
				return Utf8Encoder.r(entry, start + 1, colon);
		}
		return "";
	}

	/// <summary>
	/// Port counterpart of GetSystemProxyHost: the digits after the last colon, trimmed and parsed,
	/// so "http=proxy:8080" gives 8080. A non-numeric port makes int.Parse throw FormatException.
	/// </summary>
	private int GetSystemProxyPort(string scheme) {
		if (!FirewallPolicy.Q(raiseProxyReadErrors))
			return 0;
		Tokenizer entries = new Tokenizer(FirewallPolicy.B(raiseProxyReadErrors), ";");
		while (entries.HasMoreTokens()) {
			string entry = entries.NextToken();
			int equals = entry.IndexOf("=");
			int colon = entry.LastIndexOf(":");
			if (colon > -1 && ((equals < 0 && !scheme.Equals("socks")) || entry.StartsWith(scheme + "=")))
				return int.Parse(Utf8Encoder.Fe(entry, colon + 1).Trim());
		}
		return 0;
	}

	/// <summary>
	/// If no tunnel came out of detection for the scheme, the socks entry is tried. For http and
	/// https a detected proxy is moved into Proxy through the same setters as the ProxyServer and
	/// ProxyPort properties, and the tunnel is cleared.
	/// </summary>
	public void ApplyProxy(string scheme) {
		DetectSystemProxy(scheme);
		if (firewallSettings.O() == 0) {
			DetectSystemProxy("socks");
		} else if (scheme.Equals("http") || scheme.Equals("https")) {
			Proxy.p(firewallSettings.y());
			Proxy.J(firewallSettings.L());
			firewallSettings.h(0);
		}
	}

	/// <summary>
	/// Checks the URL, chooses whether the socket goes to the proxy or to the URL host, sets the
	/// protocol version from the scheme, configures a tunnel when the proxy mode asks for one, and
	/// logs the target with masked credentials.
	/// </summary>
	private void ConnectToServer(string method) {
		if (urlHost.Length == 0)
			throw new ExceptionFormatter(152, "No server specified in URL.");
		if (!StringSlicer.t(urlScheme, HttpScheme) && !StringSlicer.t(urlScheme, HttpsScheme))
			throw new ExceptionFormatter(153, "Specified URLScheme (" + urlScheme + ") is invalid.");

		string message = "Sending Request: " + method + " (HTTP " + httpVersion + ") to " + GetUrl();
		string proxyInfo = "";
		// When Proxy.p() holds, hosts that FirewallPolicy.h does not exempt take the system proxy,
		// while exempt hosts clear both the tunnel and the configured proxy server.
		if (Proxy.p()) {
			if (!FirewallPolicy.h(urlHost, urlPort, urlScheme)) {
				ApplyProxy(urlScheme);
			} else {
				if (firewallSettings != null)
					firewallSettings.h(0);
				if (Proxy.K().Length > 0)
					Proxy.p("");
			}
		}
		// The bypass result is pushed into both firewallSettings and Proxy, so every later proxy
		// test in this method also honours it.
		bool bypassProxy = FirewallPolicy.x(GetErrorText(), urlHost, urlPort, urlScheme);
		if (firewallSettings != null)
			firewallSettings.y(!bypassProxy);
		if (Proxy != null)
			Proxy.N(!bypassProxy);

		if (Proxy.K().Length > 0 && Proxy.K(StringSlicer.t(urlScheme, HttpsScheme)) != 3 && !bypassProxy) {
			firewallSettings.h(0);
			SetRemoteHost(Proxy.K());
			SetRemotePort(Proxy.I());
			proxyInfo = " via proxy server '" + Proxy.K() + ":" + Proxy.I() + "' with credentials '" + Proxy.D() + "\\" + MaskPassword(Proxy.h()) + "' (" + Proxy.U() + ")";
		} else {
			SetRemoteHost(urlHost);
			SetRemotePort(urlPort);
		}
		// The user agent is also given to firewallSettings when it is non-empty.
		if (!Utf8Encoder.xP(userAgent))
			firewallSettings.x(userAgent);

		// SetProtocolVersion gets 3 for HttpScheme and 1 for HttpsScheme; the proxy switch below
		// can override this for proxies in mode 1 or 2.
		if (StringSlicer.t(urlScheme, HttpScheme))
			SetProtocolVersion(3);
		else if (StringSlicer.t(urlScheme, HttpsScheme))
			SetProtocolVersion(1);
		else
			throw new ExceptionFormatter(153, "Specified URLScheme is invalid.");

		if (Proxy.K().Length > 0 && !bypassProxy) {
			switch (Proxy.K(StringSlicer.t(urlScheme, HttpsScheme))) {
				case 1:
					SetProtocolVersion(1);
					break;
				case 2:
					SetProtocolVersion(3);
					break;
				// Mode 3 tunnels through the proxy. The proxy auth scheme picks the tunnel code,
				// and only scheme 1 also passes the path and query; host, port, user and password
				// are copied in every case.
				case 3:
					switch (Proxy.A()) {
						case 0:
						case 3:
							firewallSettings.h(1);
							break;
						case 1:
							firewallSettings.h(8);
							firewallSettings.U(GetPathAndQuery());
							break;
						case 4:
							firewallSettings.h(4);
							break;
						case 5:
							firewallSettings.h(5);
							break;
					}
					firewallSettings.B(Proxy.K());
					firewallSettings.f(Proxy.I());
					firewallSettings.V(Proxy.D());
					firewallSettings.K(Proxy.h());
					break;
			}
		}
		// A tunnel that is active and not bypassed replaces the log suffix built for a direct
		// proxy.
		if (firewallSettings.O() != 0 && !bypassProxy)
			proxyInfo = " via proxy server '" + firewallSettings.y() + ":" + firewallSettings.L() + "'";
		LogInfo(message + proxyInfo);
	}

	/// <summary>
	/// Returns the complete header block including the request line; EncodeRequestHeaders turns it
	/// into the bytes that are sent.
	/// </summary>
	public string BuildRequest(string method) {
		return BuildRequestText(method, true);
	}

	/// <summary>
	/// Builds the header text in a fixed order: request line, Host, auth headers, the optional
	/// standard headers, connection and cookie lines, body headers, then otherHeaders and the
	/// closing blank line. It also records the method for the Digest calculations.
	/// </summary>
	public string BuildRequestText(string method, bool includeRequestLine) {
		requestMethod = method;
		// Decides when ":port" may be left out. Port 80 counts as default, unless
		// GetSynchronizeEvents() returns something other than 3, in which case port 443 does.
		bool isDefaultPort = urlPort == 80;
		if (GetSynchronizeEvents() != 3)
			isDefaultPort = urlPort == 443;
		TextBuilder request = new TextBuilder();
		if (includeRequestLine) {
			request.uS(method + " ");
			if (Proxy.K().Length > 0 && Proxy.K(StringSlicer.t(urlScheme, HttpsScheme)) != 3) {
				request.uS(urlScheme + "://" + urlHost);
				if (!isDefaultPort)
					request.uS(":" + urlPort);
			}
			request.uS(absoluteUri ? url : pathAndQuery);
			// The version negotiated for this exchange wins over the requested one, so after an
			// HTTP/2 fallback the line reads HTTP/1.1.
			request.uS(" HTTP/" + (Utf8Encoder.xP(negotiatedHttpVersion) ? httpVersion : negotiatedHttpVersion) + "\r\n");
		}
		// The Host header is skipped when otherHeaders begins with a "host:" line or when
		// absoluteUri puts the full URL in the request line.
		string headerStart = otherHeaders.Length > 4 ? StringSlicer.g(otherHeaders, 0, 5) : "";
		bool hasHostHeader = StringSlicer.t(headerStart, "host:");
		if (!hasHostHeader && !absoluteUri) {
			request.uS("Host: " + urlHost);
			if (!isDefaultPort)
				request.uS(":" + urlPort);
			request.uS("\r\n");
		}
		if (authorization.Length > 0)
			request.uS("Authorization: " + authorization + "\r\n");
		if (Proxy.c().Length > 0)
			request.uS("Proxy-Authorization: " + Proxy.c() + "\r\n");
		if (accept.Length > 0)
			request.uS("Accept: " + accept + "\r\n");
		if (allowCompression && acceptEncoding.Length > 0)
			request.uS("Accept-Encoding: " + acceptEncoding + "\r\n");
		if (from.Length > 0)
			request.uS("From: " + from + "\r\n");
		if (userAgent.Length > 0)
			request.uS("User-Agent: " + userAgent + "\r\n");
		if (ifModifiedSince.Length > 0)
			request.uS("If-Modified-Since: " + ifModifiedSince + "\r\n");
		if (referer.Length > 0)
			request.uS("Referer: " + referer + "\r\n");
		if (pragma.Length > 0)
			request.uS("Pragma: " + pragma + "\r\n");
		// Range and Connection: close are written only for 1.1 and 2.0. For 1.0 the only
		// connection header is Keep-Alive, sent when keepAlive is on.
		if (httpVersion.Equals("1.1") || httpVersion.Equals("2.0")) {
			if (range.Length > 0)
				request.uS("Range: bytes=" + range + "\r\n");
			// The connection is closed after the response unless keep-alive, a persistent auth
			// handshake or a proxy server needs it to stay open.
			if (!(keepAlive || persistentAuth || Proxy.K().Length != 0))
				request.uS("Connection: close\r\n");
		} else if (httpVersion.Equals("1.0") && keepAlive) {
			request.uS("Connection: Keep-Alive\r\n");
		}
		// A one-shot HttpCookies value is used and cleared, so the next request falls back to the
		// stored cookie list. Callers that build the text twice save and restore it.
		if (httpCookies.Length > 0) {
			request.uS("Cookie: ").uS(httpCookies).uS("\r\n");
			httpCookies = "";
		} else if (cookies.GetCount() > 0) {
			request.uS("Cookie: ").uS(GetCookie(0).ToString());
			int count = cookies.GetCount();
			for (int i = 1; i < count; i++)
				request.uS("; ").uS(GetCookie(i).ToString());
			request.uS("\r\n");
		}
		OnHeadersBuilt(request);

		// A body is present when there is post data, an upload stream or file, or the verb is POST
		// or PUT. GET, HEAD and DELETE never get body headers.
		bool hasBody = (postData != null && postData.Length > 0) || chm != null || (chn != null && chn.Length > 0) || currentAction == 2 || currentAction == 5;
		if (hasBody && currentAction != 1 && currentAction != 3 && currentAction != 6) {
			// While the auth handshake holds the body back, an explicit zero length is announced
			// so the server does not wait for data.
			if (!ShouldSendBody()) {
				request.uS("Content-Length: 0\r\n");
			} else {
				if (contentType.Length > 0)
					request.uS("Content-Type: " + contentType + "\r\n");
				if (useChunkedEncoding) {
					request.uS("Transfer-Encoding: chunked\r\n");
				} else {
					// The declared length is the post data plus h(); chunked uploads send
					// Transfer-Encoding instead and need no length.
					long length = postData.Length + h();
					request.uS("Content-Length: " + length + "\r\n");
				}
			}
		}
		// Custom headers come last, after everything generated above and just before the blank
		// line that ends the header block.
		if (otherHeaders.Length > 0)
			request.uS(otherHeaders);
		request.uS("\r\n");
		return request.ToString();
	}

	/// <summary>
	/// Decides whether this attempt carries the body. Digest (1) waits until a challenge has been
	/// answered. NTLM (4) and Negotiate (5) wait until challenge data has arrived, or, for
	/// Negotiate, until the token is marked complete. Every other scheme sends at once.
	/// </summary>
	private bool ShouldSendBody() {
		if (!postDataAfterNegotiate)
			return true;
		if (usePlatformHttpClient)
			return true;
		switch (chq) {
			case 1:
				return authAttempts > 0;
			case 4:
			case 5:
				if (chq == 5 && negotiateComplete)
					return true;
				return authChallengeData != null && authChallengeData.Length > 0;
		}
		return true;
	}

	/// <summary>
	/// Masks the values of the named fields in a header block. With fieldNames "Authorization", the
	/// line "Authorization: Basic xyz" becomes "Authorization: ******". The text is rebuilt only
	/// when something was masked, and any exception returns the input unchanged.
	/// </summary>
	private string MaskSecureHeaders(string headers, string fieldNames) {
		if (Utf8Encoder.xP(fieldNames))
			return headers;
		try {
			string[] names = Utf8Encoder.O(fieldNames, ",", true);
			if (names.Length == 0)
				return headers;
			int lineEnd = headers.IndexOf("\r\n");
			int colon = headers.IndexOf(":");
			string requestLine = "";
			string headerText = headers;
			// The request line is split off only when the first CRLF comes before the first colon,
			// as in "GET /x HTTP/1.1"; a block of bare headers is parsed whole.
			if (lineEnd < colon) {
				requestLine = StringSlicer.g(headers, 0, lineEnd + "\r\n".Length);
				headerText = StringSlicer.c(headers, lineEnd + "\r\n".Length);
			}
			ObjectList fields = new ObjectList();
			HeaderParser.D(fields, headerText);
			bool masked = false;
			for (int i = 0; i < fields.GetCount(); i++) {
				HeaderField2 field = (HeaderField2)fields.GetItem(i);
				foreach (string name in names) {
					if (field.r(name)) {
						field.x("******");
						masked = true;
						break;
					}
				}
			}
			if (!masked)
				return headers;
			TextBuilder result = new TextBuilder();
			result.uS(requestLine);
			for (int i = 0; i < fields.GetCount(); i++) {
				HeaderField2 field = (HeaderField2)fields.GetItem(i);
				result.uS(field.g());
				result.uS(": ");
				result.uS(field.h());
				result.uS("\r\n");
			}
			result.uS("\r\n");
			return result.ToString();
		} catch (Exception) {
			return headers;
		}
	}

	/// <summary>
	/// Builds the flat name, value list for an HTTP/2 request: the four pseudo-headers first, then
	/// the regular headers taken from BuildRequestText without its request line.
	/// </summary>
	private ObjectList BuildHttp2Headers(string method) {
		ObjectList headers = new ObjectList();
		headers.Add(":method");
		headers.Add(method.ToUpper());
		headers.Add(":scheme");
		headers.Add(urlScheme);
		headers.Add(":path");
		headers.Add(absoluteUri ? url : pathAndQuery);
		headers.Add(":authority");
		// Only port 80 is left out of :authority; any other port, 443 included, is appended.
		if (urlPort == 80)
			headers.Add(urlHost);
		else
			headers.Add(urlHost + ":" + urlPort);
		// EncodeRequestHeaders clears httpCookies through BuildRequestText, so the value is
		// restored and the second build below still carries the Cookie header.
		string pendingCookies = httpCookies;
		SentHeaderBytes = EncodeRequestHeaders(method);
		httpCookies = pendingCookies;
		// Lines without a colon, such as the closing blank line, are skipped. Splitting at the
		// first colon keeps values that contain colons intact. Host and Connection are dropped
		// because :authority and the HTTP/2 connection take their place.
		string[] lines = Utf8Encoder.FF(BuildRequestText(method, false), "\r\n");
		foreach (string line in lines) {
			int colon = line.IndexOf(":");
			if (colon < 0)
				continue;
			string name = StringSlicer.g(line, 0, colon).Trim();
			string value = StringSlicer.c(line, colon + 1).Trim();
			if (!StringSlicer.t(name, "Host") && !StringSlicer.t(name, "Connection")) {
				headers.Add(name);
				headers.Add(value);
			}
		}
		string text = "";
		// SentHeaderBytes is overwritten with a "name: value" rendering of the final list, so
		// SentHeaders shows what was actually given to HPACK.
		for (int i = 0; i < headers.GetCount(); i += 2)
			text = text + (string)headers.GetItem(i) + ": " + (string)headers.GetItem(i + 1) + "\r\n";
		SentHeaderBytes = Properties.f(text);
		return headers;
	}

	protected internal byte[] EncodeRequestHeaders(string method) {
		return Properties.f(BuildRequest(method));
	}

	protected internal void OnHeadersBuilt(TextBuilder request) {
	}

	/// <summary>
	/// Runs the request through HttpWebRequest. It copies TLS choices, credentials, headers and
	/// proxy onto the request, streams the body, and then feeds response headers to
	/// ProcessResponseHeader and body blocks to transferredData or U. The asynchronous calls are
	/// polled so Cancel can abort them.
	/// </summary>
	private void SendPlatformRequest(string method, bool sendBody) {
		// A product of zero leaves both HttpWebRequest timeouts at -1, which disables them.
		int timeout = base.I() * TimeoutMilliseconds;
		int protocols = 0;
		int enabled = GetEnabledProtocols();
		// Only protocols that are enabled here and known to the runtime are combined.
		// ServicePointManager.SecurityProtocol is process-wide, so the choice also applies to
		// other HttpWebRequest users in the process; it is left untouched when nothing matches.
		if ((enabled & (int)SecurityProtocolType.Ssl3) == (int)SecurityProtocolType.Ssl3)
			protocols |= (int)SecurityProtocolType.Ssl3;
		if ((enabled & (int)SecurityProtocolType.Tls) == (int)SecurityProtocolType.Tls)
			protocols |= (int)SecurityProtocolType.Tls;
		if (Enum.IsDefined(typeof(SecurityProtocolType), (int)SecurityProtocolType.Tls11) && (enabled & (int)SecurityProtocolType.Tls11) == (int)SecurityProtocolType.Tls11)
			protocols |= (int)SecurityProtocolType.Tls11;
		if (Enum.IsDefined(typeof(SecurityProtocolType), (int)SecurityProtocolType.Tls12) && (enabled & (int)SecurityProtocolType.Tls12) == (int)SecurityProtocolType.Tls12)
			protocols |= (int)SecurityProtocolType.Tls12;
		if (protocols != 0)
			ServicePointManager.SecurityProtocol = (SecurityProtocolType)protocols;

		// The port is always written explicitly, and user info is absent because ParseUrl already
		// split it out of the host.
		string requestUrl = urlScheme + "://" + urlHost + ":" + urlPort + pathAndQuery;
		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(requestUrl));
		request.Method = method;
		bool useAuthorizationHeader = false;
		// Scheme 2 places the prepared Authorization value directly on the request.
		if (chq == 2)
			request.Headers["Authorization"] = authorization;
		// Without a user name, NTLM and Negotiate fall back to the logged-on credentials. A user
		// name gives a NetworkCredential with proxyDomain. Otherwise, for any scheme but 2, the
		// Authorization line built below is copied onto the request.
		if ((user == null || user.Length == 0) && (chq == 4 || chq == 5))
			request.Credentials = CredentialCache.DefaultCredentials;
		else if (user != null && user.Length != 0)
			request.Credentials = new NetworkCredential(user, password, proxyDomain);
		else if (chq != 2)
			useAuthorizationHeader = true;
		// Redirects are left to HttpWebRequest here, so HandleRedirect and its attempt counter do
		// not apply on this path.
		request.AllowAutoRedirect = followRedirects != 0;
		request.SendChunked = useChunkedEncoding;
		request.KeepAlive = keepAlive;
		// PreAuthenticate is the inverse of authenticateAfterHeader.
		request.PreAuthenticate = !authenticateAfterHeader;
		if (allowCompression)
			request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
		request.Timeout = timeout == 0 ? -1 : timeout;
		request.ReadWriteTimeout = timeout == 0 ? -1 : timeout;
		SetCertificateCallback(request);
		if (contentType != null && contentType.Length > 0)
			request.ContentType = contentType;
		// With write buffering off, HttpWebRequest needs ContentLength or SendChunked before the
		// body is written; the Content-Length header copied below and SendChunked above supply it.
		request.AllowWriteStreamBuffering = false;
		// httpCookies is saved around EncodeRequestHeaders so the second BuildRequestText below
		// still includes the one-shot Cookie value.
		string pendingCookies = httpCookies;
		SentHeaderBytes = EncodeRequestHeaders(method);
		httpCookies = pendingCookies;

		ObjectList requestHeaders = new ObjectList();
		// HttpWebRequest rejects restricted headers in its Headers collection. So Accept,
		// Content-Type, Content-Length, If-Modified-Since, Referer and User-Agent go through
		// properties, while Connection, Host, Proxy-Authorization and Transfer-Encoding are left
		// to the request object.
		HeaderParser.D(requestHeaders, BuildRequestText(method, false));
		foreach (HeaderField2 header in requestHeaders) {
			switch (header.g()) {
				case "Authorization":
					if (useAuthorizationHeader)
						request.Headers[header.g()] = header.h();
					break;
				case "Connection":
				case "Host":
				case "Proxy-Authorization":
				case "Transfer-Encoding":
					break;
				case "Accept":
					request.Accept = header.h();
					break;
				case "Content-Type":
					request.ContentType = header.h();
					break;
				case "Content-Length":
					request.ContentLength = long.Parse(header.h());
					break;
				case "If-Modified-Since":
					// DateTime.Parse throws FormatException when the If-Modified-Since text cannot
					// be parsed.
					request.IfModifiedSince = DateTime.Parse(header.h());
					break;
				case "Referer":
					request.Referer = header.h();
					break;
				case "User-Agent":
					request.UserAgent = header.h();
					break;
				default:
					request.Headers[header.g()] = header.h();
					break;
			}
		}

		bool proxySet = false;
		// When firewallSettings.I() holds, the system default proxy is used. Otherwise tunnel
		// codes 1, 4 and 5 map to a WebProxy, with explicit or default credentials, 0 means no
		// tunnel, and any other code throws.
		if (firewallSettings.I()) {
			request.Proxy = WebProxy.GetDefaultProxy();
			proxySet = true;
		} else {
			switch (firewallSettings.O()) {
				case 1:
				case 4:
				case 5:
					request.Proxy = new WebProxy(firewallSettings.y(), firewallSettings.L());
					proxySet = true;
					if (firewallSettings.e() != null && firewallSettings.e().Length > 0)
						request.Proxy.Credentials = new NetworkCredential(firewallSettings.e(), firewallSettings.s());
					else
						request.Proxy.Credentials = CredentialCache.DefaultCredentials;
					break;
				case 0:
					break;
				default:
					throw new ExceptionFormatter(118, "Only HTTP/NTLM/NEGOTIATE firewall tunnels are support with platform client.");
			}
		}
		// The component's own proxy applies only when no tunnel chose a proxy: Proxy.p() selects
		// the system default, and otherwise a non-empty proxy server becomes a WebProxy.
		if (!proxySet) {
			if (Proxy.p()) {
				request.Proxy = WebProxy.GetDefaultProxy();
			} else if (!Utf8Encoder.xP(Proxy.K())) {
				request.Proxy = new WebProxy(Proxy.K(), Proxy.I());
				if (!Utf8Encoder.xP(Proxy.D()))
					request.Proxy.Credentials = new NetworkCredential(Proxy.D(), Proxy.h());
				else
					request.Proxy.Credentials = CredentialCache.DefaultCredentials;
			}
		}

		IAsyncResult asyncResult = null;
		// OnAsyncComplete sets the flag from the callback thread; the loop checks for cancellation
		// and waits until it is set. The same FlagState is reused for the response after its flag
		// is cleared.
		FlagState completion = new FlagState();
		if (sendBody) {
			Stream requestStream = null;
			try {
				asyncResult = request.BeginGetRequestStream(new AsyncCallback(OnAsyncComplete), completion);
				while (!completion.IsSet) {
					CheckCancelled(request);
					WaitRemainingTime();
				}
				requestStream = request.EndGetRequestStream(asyncResult);
				SetConnectionResult(null);
			} catch (WebException ex) {
				ExceptionFormatter error = new ExceptionFormatter(ex, 151, "Cannot get HTTP request stream: " + ExceptionFormatter.L(ex));
				SetConnectionResult(error);
				throw error;
			}
			using (requestStream) {
				Stream uploadStream = (Stream)chm;
				bool closeUpload = closeStreamAfterTransfer;
				string uploadName = "UploadStream";
				if (uploadStream == null && chn != null && chn.Length > 0) {
					try {
						uploadStream = new FileStream(chn, FileMode.Open, FileAccess.Read);
						uploadName = "AttachedFile";
						closeUpload = true;
					} catch (IOException ex) {
						throw new ExceptionFormatter(ex, 151, "Cannot open AttachedFile: " + ExceptionFormatter.L(ex));
					}
				}
				// The upload total is the post data plus the stream length. The start and end
				// upload events fire only when that total is above zero, so they stay paired.
				base.l = 0L;
				chr[0].K = 0L;
				if (postData != null)
					chr[0].K += postData.Length;
				if (uploadStream != null)
					chr[0].K += uploadStream.Length;
				if (chr[0].K > 0L)
					OnStartTransfer(0);
				// Post data is written in 4096-byte slices: 10000 bytes go out as 4096, 4096 and
				// 1808, each followed by a progress event with the running count.
				if (postData != null) {
					try {
						int remaining = postData.Length;
						int offset = 0;
						int count = Math.Min(remaining, 4096);
						while (count > 0) {
							CheckCancelled(request);
							requestStream.Write(postData, offset, count);
							if (RequestCapture != null)
								RequestCapture.K(postData, offset, count);
							base.l += count;
							OnTransfer(0, base.l, postData);
							remaining -= count;
							offset += count;
							count = Math.Min(remaining, 4096);
						}
					} catch (IOException ex) {
						throw new ExceptionFormatter(ex, 151, "Cannot upload data: " + ExceptionFormatter.L(ex));
					}
				}
				if (uploadStream != null) {
					try {
						try {
							int read;
							byte[] buffer = new byte[4096];
							while ((read = uploadStream.Read(buffer, 0, buffer.Length)) > 0) {
								CheckCancelled(request);
								requestStream.Write(buffer, 0, read);
								if (RequestCapture != null)
									RequestCapture.K(buffer, 0, read);
								base.l += read;
								// Stream progress goes through J with the buffer bounds, while
								// post data progress goes through OnTransfer.
								J(0, base.l, buffer, 0, read);
							}
						} catch (IOException ex) {
							throw new ExceptionFormatter(ex, 151, "Cannot upload " + uploadName + ": " + ExceptionFormatter.L(ex));
						}
					} finally {
						// An attached file opened here is always closed; a caller's upload stream
						// is closed only when closeStreamAfterTransfer is set.
						if (closeUpload)
							uploadStream.Close();
					}
				}
				if (chr[0].K > 0L)
					OnEndTransfer(0);
			}
		}

		int statusCode = 0;
		string statusDescription = "";
		completion.IsSet = false;
		HttpWebResponse response = null;
		ExceptionFormatter failure = null;
		try {
			asyncResult = request.BeginGetResponse(new AsyncCallback(OnAsyncComplete), completion);
			while (!completion.IsSet) {
				CheckCancelled(request);
				WaitRemainingTime();
			}
			response = (HttpWebResponse)request.EndGetResponse(asyncResult);
		} catch (WebException ex) {
			// A WebException that carries a response, such as a 401 or 404, is treated as a normal
			// reply, so headers and body are still read and CheckStatus raises the status error
			// afterwards.
			if (ex.Response != null)
				response = (HttpWebResponse)ex.Response;
			else
				failure = new ExceptionFormatter(ex, 151, "Cannot retrieve HTTP response: " + ExceptionFormatter.L(ex));
		} catch (ExceptionFormatter ex) {
			failure = ex;
		} catch (Exception ex) {
			failure = new ExceptionFormatter(ex, 151, "Cannot retrieve HTTP response: " + ExceptionFormatter.L(ex));
		}
		// With no body sent, the connection result is reported here; with a body it was already
		// reported when the request stream was obtained.
		if (!sendBody)
			SetConnectionResult(failure);
		if (failure != null)
			throw failure;

		using (response) {
			statusCode = (int)response.StatusCode;
			statusDescription = response.StatusDescription;
			RaiseStatus(GetHttpVersion(), statusCode, statusDescription);
			statusLine = "HTTP/" + GetHttpVersion() + " " + statusCode + " " + statusDescription;
			requestHeaders.Clear();
			transferredHeaders.K();
			// Each value of a multi-valued header becomes its own line in transferredHeaders and
			// its own ProcessResponseHeader call.
			foreach (string name in response.Headers.Keys) {
				foreach (string value in response.Headers.GetValues(name)) {
					transferredHeaders.N(Utf8Encoder.Fm(name + ": " + value + "\r\n", Properties.f()));
					ProcessResponseHeader(name, value);
				}
			}
			try {
				try {
					using (Stream responseStream = response.GetResponseStream()) {
						base.f();
						transferredData.K();
						// When L() holds, bytes go to U, which is first given the existing local
						// file size if Append is on and 0 otherwise; otherwise they are kept in
						// memory.
						if (L()) {
							TransferMode = 2;
							if (cho != null && cho.Length > 0)
								U(GetLocalFileSize());
						} else {
							TransferMode = 1;
						}
						int read;
						byte[] buffer = new byte[4096];
						OnStartTransfer(1);
						while ((read = responseStream.Read(buffer, 0, buffer.Length)) > 0) {
							CheckCancelled(request);
							bytesTransferred += read;
							if (TransferMode == 1) {
								// The cap is measured against the bytes counted before this read,
								// so it can shrink the kept count to zero or below. Only a positive
								// count is kept.
								int keep = read;
								// With a limit of 100, 90 bytes already kept and a read of 30,
								// bytesTransferred is 120 and keep is min(30, 100 - 90) = 10. The
								// next read gives a negative keep, so nothing more is stored.
								if (transferredDataLimit > 0L)
									keep = (int)Math.Min((long)read, transferredDataLimit - (bytesTransferred - read));
								if (keep > 0)
									transferredData.K(buffer, 0, keep);
								OnTransfer(1, bytesTransferred, Utf8Encoder.D(buffer, 0, read));
							} else if (TransferMode == 2) {
								try {
									U(buffer, 0, read, SessionBase.EmptyBytes);
									OnTransfer(1, bytesTransferred, SessionBase.EmptyBytes);
								} catch (ExceptionFormatter ex) {
									TransferMode = 0;
									RecordException(ex);
									ReportError(ex);
								}
							}
						}
						OnEndTransfer(1);
					}
					OnDisconnected(null);
				} catch (Exception ex) {
					ExceptionFormatter readError = new ExceptionFormatter(ex, 151, "HTTP protocol error. Cannot read reply: " + ExceptionFormatter.L(ex));
					OnDisconnected(readError);
					throw readError;
				}
			} finally {
				// CheckStatus runs after the body has been drained, so a status error is raised
				// with the response body already captured.
				CheckStatus();
			}
		}
	}

	/// <summary>
	/// The callback property is looked up once by reflection; when it exists, each request routes
	/// certificate checks through ValidateServerCertificate.
	/// </summary>
	private void SetCertificateCallback(HttpWebRequest request) {
		if (!certificateCallbackChecked) {
			certificateCallbackChecked = true;
			certificateCallbackProperty = typeof(HttpWebRequest).GetProperty("ServerCertificateValidationCallback");
		}
		if (certificateCallbackProperty != null) {
			certificateCallbackProperty.SetValue(request, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
			RaiseDebugMessage(".NET 4.5 or higher is present on this system. The SSLServerAuthentication event will be fired.");
		} else {
			RaiseDebugMessage(".NET 4.5 or higher is not present on this system. The SSLServerAuthentication event will not be fired.");
		}
	}

	/// <summary>
	/// The initial verdict is true only when the platform found no SslPolicyErrors. It is passed as
	/// a one-element array so the handler reached through ProcessAuthChallenge, called under
	/// SyncRoot, can replace it, and the final value is returned.
	/// </summary>
	private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) {
		bool[] accept = new bool[] { errors == SslPolicyErrors.None };
		lock (SyncRoot) {
			ProcessAuthChallenge(certificate.GetRawCertData(), certificate.Subject, certificate.Issuer, "SslPolicyErrors." + errors.ToString(), accept);
		}
		return accept[0];
	}

	/// <summary>
	/// Aborting the HttpWebRequest makes its pending asynchronous call finish with an error, and
	/// ThrowPendingExceptions then gives the base class a chance to throw.
	/// </summary>
	private void CheckCancelled(HttpWebRequest request) {
		if (cancelled) {
			request.Abort();
			ThrowPendingExceptions();
		}
	}

	private void OnAsyncComplete(IAsyncResult result) {
		FlagState state = result.AsyncState as FlagState;
		state.IsSet = true;
	}

	/// <summary>
	/// Validates the version, records it as negotiated, and clears the last response, which
	/// SendHttp2Request later reads as the ALPN result, before choosing the HTTP/2 or HTTP/1.x
	/// path.
	/// </summary>
	protected internal void BeginRequest(string method, bool sendBody) {
		ValidateHttpVersion(httpVersion);
		LogDetail("HTTP Method: " + method, "Info");
		LogDetail("HTTP Version: " + httpVersion, "Info");
		negotiatedHttpVersion = httpVersion;
		base.SetLastResponse("");
		LogDebug("UsePlatformHTTPClient: " + usePlatformHttpClient, "Info");
		LogDebug("UseInternalSecurityAPI: " + UsesManagedSecurity(), "Info");
		if (httpVersion.Equals("2.0"))
			SendHttp2Request(method, sendBody);
		else
			SendHttp1Request(method, sendBody);
	}

	/// <summary>
	/// Clears per-response state, connects if needed, writes headers and body, and then always
	/// reads the response. The reply is read even after a send failure, so a status the server sent
	/// early is still processed before the failure is rethrown.
	/// </summary>
	protected internal void SendHttp1Request(string method, bool sendBody) {
		chr[1].K = 0L;
		statusLine = "";
		wwwAuthenticate = "";
		proxyAuthenticate = "";
		ResponseHeaders.Clear();
		transferredHeaders.K();
		if (!IsConnected())
			ConnectToServer(method);
		// The override replaces the verb only after ConnectToServer has logged the original one;
		// the headers and the request line use the override.
		if (methodOverride.Length > 0)
			method = methodOverride;

		// The platform path does its own connecting and response handling, so nothing after this
		// block runs for it.
		if (usePlatformHttpClient) {
			cancelled = false;
			SendPlatformRequest(method, sendBody);
			return;
		}

		if (!IsConnected())
			ResetSession();
		SentHeaderBytes = EncodeRequestHeaders(method);
		LogDebug("Sending Headers", "Info");
		if (logLevel >= 3)
			LogDebug(Utf8Encoder.xr(SentHeaderBytes), "RequestHeaders");
		Exception failure = null;
		try {
			try {
				WriteBuffer(SentHeaderBytes, 1);
				if (useChunkedEncoding)
					SetReconnectPending(true);
				long uploadSize = 0L;
				// The upload size stays 0 while ShouldSendBody holds the body back, so no body is
				// written on that attempt.
				if (sendBody && ShouldSendBody())
					uploadSize = h() + postData.Length;
				// A chunked upload from a stream is sent even with a computed size of 0, because
				// its length is not known ahead.
				if (uploadSize > 0L || (useChunkedEncoding && chm != null && sendBody && ShouldSendBody())) {
					LogDetail("Upload Size: " + uploadSize, "Info");
					chr[0].K = uploadSize;
					base.l = 0L;
					if (redirectLocation.Length == 0)
						OnStartTransfer(0);
					if (postData.Length != 0) {
						LogDetail("Preparing PostData", "Info");
						SendBody(new ByteArraySource(postData), "PostData", true);
					}
					if (chm != null) {
						SendBody(chm, "UploadStream", closeStreamAfterTransfer);
						// The stream reference is dropped once closed, so a redirect or auth retry
						// in the action loop does not try to read it again.
						if (closeStreamAfterTransfer)
							chm = null;
					} else if (chn != null && chn.Length > 0) {
						try {
							SendBody(new ChunkReader(chn), "AttachedFile", true);
						} catch (IOException ex) {
							throw new ExceptionFormatter(ex, 151, "Cannot open AttachedFile: " + ExceptionFormatter.L(ex));
						}
					}
					if (useChunkedEncoding) {
						// The zero-size chunk is written once, after all body sources, and ends
						// the chunked body.
						W("0\r\n\r\n", 1);
						LogDetail("Sending Chunk: 0\r\n\r\n", "Info");
					}
					if (redirectLocation.Length == 0)
						OnEndTransfer(0);
				}
				LogDetail("Request Sent", "Info");
			} catch (Exception ex) {
				failure = ex;
			}
		} finally {
			// ReadResponse gets the send failure so it can rethrow it when no status line arrived;
			// SetReconnectPending is cleared afterwards either way.
			ReadResponse(failure);
			SetReconnectPending(false);
		}
		if (failure != null)
			throw new ExceptionFormatter(failure);
	}

	/// <summary>
	/// Sends the request over HTTP/2 when the server offers h2 through ALPN, and otherwise falls
	/// back to SendHttp1Request on the same connection or fails, as the flags and base.z() decide.
	/// </summary>
	protected internal void SendHttp2Request(string method, bool sendBody) {
		ResponseHeaders.Clear();
		transferredHeaders.K();
		if (!IsConnected())
			ConnectToServer(method);
		if (methodOverride.Length > 0)
			method = methodOverride;
		// When the platform TLS lacks ALPN support, the session is forced to the managed
		// implementation for this connect only; the previous setting is restored in finally.
		if (!IsConnected()) {
			bool forceManaged = ForceManaged;
			if (!SslSession.IsAlpnSupported)
				SetForceManaged(true);
			try {
				ResetSession();
			} finally {
				SetForceManaged(forceManaged);
			}
		}

		bool h2Negotiated = false;
		// The last response holds the ALPN list; for "h2,http/1.1" the h2 entry is found and
		// HTTP/2 is used.
		if (GetLastResponse().Length > 0) {
			LogDetail("Received ALPN: " + GetLastResponse(), "Info");
			string[] protocols = Utf8Encoder.FF(GetLastResponse(), ",");
			foreach (string protocol in protocols) {
				if (protocol.Equals("h2")) {
					h2Negotiated = true;
					break;
				}
			}
		}

		// A missing h2 is fatal when AllowHTTPFallback is off, and also when base.z() is false.
		// Otherwise negotiatedHttpVersion becomes 1.1 so BuildRequestText writes an HTTP/1.1
		// request line.
		if (!h2Negotiated) {
			if (!allowHttpFallback)
				throw new ExceptionFormatter(161, "Server does not support HTTP/2 and AllowHTTPFallback is False.");
			if (base.z())
				RaiseDebugMessage("Server does not support ALPN protocol h2. Falling back to HTTP/1.1");
			else
				throw new ExceptionFormatter(161, "Plaintext URLs are not supported over HTTP/2.");
			negotiatedHttpVersion = "1.1";
			SendHttp1Request(method, sendBody);
			return;
		}

		try {
			http2Context.W();
			if (useChunkedEncoding)
				SetReconnectPending(true);
			long uploadSize = 0L;
			if (sendBody && ShouldSendBody())
				uploadSize = h() + postData.Length;
			// The upload size is computed before the headers, because the end-of-stream flag given
			// with the headers must be true exactly when no body follows.
			ObjectList headers = BuildHttp2Headers(method);
			bool hasBody = uploadSize > 0L || (useChunkedEncoding && chm != null);
			http2Context.e(headers, !hasBody);
			if (hasBody) {
				LogDetail("Upload Size: " + uploadSize, "Info");
				chr[0].K = uploadSize;
				base.l = 0L;
				if (redirectLocation.Length == 0)
					OnStartTransfer(0);
				if (postData.Length != 0) {
					LogDetail("Preparing PostData", "Info");
					SendHttp2Body(new ByteArraySource(postData), "PostData", true);
				}
				if (chm != null) {
					SendHttp2Body(chm, "UploadStream", closeStreamAfterTransfer);
					if (closeStreamAfterTransfer)
						chm = null;
				} else if (chn != null && chn.Length > 0) {
					try {
						SendHttp2Body(new ChunkReader(chn), "AttachedFile", true);
					} catch (IOException ex) {
						throw new ExceptionFormatter(ex, 151, "Cannot open AttachedFile: " + ExceptionFormatter.L(ex));
					}
				}
				// An empty block with the final flag set follows the last body block.
				http2Context.g(new byte[0], 0, 0, true);
			}
			LogDetail("Request Sent", "Info");
			SetReceiving(true);
			// ProcessEvent sets ResponseState to 4 when the stream ends; the loop also stops if
			// the connection drops first.
			while (IsConnected() && ResponseState != 4)
				WaitRemainingTime();
		} catch (Exception ex) {
			throw new ExceptionFormatter(ex);
		}
		try {
			http2Context.B();
			CheckStatus();
		} finally {
			// OnEndTransfer(0) fires in finally even when no upload took place.
			OnEndTransfer(0);
		}
	}

	/// <summary>
	/// Copies one body source to the connection. With chunked encoding each block is framed as a
	/// size line from Utf8Encoder.xj, the data, and CRLF, using chunkSize-sized buffers; otherwise
	/// it uses 8192-byte blocks and no framing.
	/// </summary>
	private void SendBody(StreamWrapper source, string name, bool close) {
		try {
			try {
				int read = 0;
				byte[] buffer;
				if (useChunkedEncoding && chunkSize > 0)
					buffer = new byte[chunkSize];
				else
					buffer = new byte[8192];
				LogDetail("Sending Body: ", "Info");
				while ((read = source.ReadBlock(buffer, 0, buffer.Length)) > 0) {
					if (useChunkedEncoding) {
						if (logLevel >= 3)
							LogDebug(Utf8Encoder.xJ(read) + "\r\n", "RequestBody");
						W(Utf8Encoder.xJ(read) + "\r\n", 1);
					}
					if (logLevel >= 3)
						LogDebug(Utf8Encoder.m(buffer, 0, read), "RequestBody");
					ReadBuffered(buffer, 0, read, 2);
					if (useChunkedEncoding) {
						if (logLevel >= 3)
							LogDebug("\r\n", "RequestBody");
						WriteBuffer(SessionBase.CrLfBytes, 1);
					}
				}
			} catch (Exception ex) {
				// Any failure while reading or writing becomes error 151 naming the source, such
				// as PostData or AttachedFile.
				string message = "Cannot upload " + name + ": " + ExceptionFormatter.L(ex);
				throw new ExceptionFormatter(ex, 151, message);
			}
		} finally {
			// Close errors are swallowed so they cannot replace the upload result; only
			// IOException is caught.
			if (close) {
				try {
					source.Close();
				} catch (IOException) {
				}
			}
		}
	}

	/// <summary>
	/// HTTP/2 counterpart of SendBody: reads the source in blocks sized by http2Context.N().s() and
	/// passes each to the context with the final flag false, leaving the final empty block to the
	/// caller.
	/// </summary>
	private void SendHttp2Body(StreamWrapper source, string name, bool close) {
		try {
			try {
				LogDetail("Sending Body: ", "Info");
				int read = 0;
				byte[] buffer = new byte[http2Context.N().s()];
				while ((read = source.ReadBlock(buffer, 0, buffer.Length)) > 0) {
					if (logLevel >= 3)
						LogDebug(Utf8Encoder.xU(Utf8Encoder.y(8, buffer, 0, read, true)), "RequestBody");
					http2Context.g(buffer, 0, read, false);
				}
			} catch (Exception ex) {
				string message = "Cannot upload " + name + ": " + ExceptionFormatter.L(ex);
				throw new ExceptionFormatter(ex, 151, message);
			}
		} finally {
			if (close) {
				try {
					source.Close();
				} catch (IOException) {
				}
			}
		}
	}

	/// <summary>
	/// Returns the second token of a status line, so "HTTP/1.1 404 Not Found" gives "404". Any
	/// failure, including a null or one-token line, becomes error 151 quoting the line when there
	/// is one.
	/// </summary>
	protected internal string ParseStatusCode(string line) {
		try {
			Tokenizer tokens = new Tokenizer(line);
			tokens.NextToken();
			return tokens.NextToken();
		} catch (Exception) {
			string message = "Http protocol error. Cannot parse status line";
			if (line != null)
				message = message + " \"" + line + "\"";
			message += ".";
			throw new ExceptionFormatter(151, message);
		}
	}

	/// <summary>
	/// Returns what follows the code and one separator, so "HTTP/1.1 404 Not Found" gives "Not
	/// Found". A line that cannot be parsed gives an empty string instead of an error.
	/// </summary>
	protected internal string ParseStatusText(string line) {
		try {
			Tokenizer tokens = new Tokenizer(line);
			tokens.NextToken();
			string code = tokens.NextToken();
			return StringSlicer.c(line, line.IndexOf(code) + code.Length + 1);
		} catch (Exception) {
			return "";
		}
	}

	/// <summary>
	/// Drives the HTTP/1.x reply. It reads status lines until one is not interim, waits while
	/// ReceiveData consumes the headers, then waits for the body to finish. HEAD stops once the
	/// body state is reached, since no body follows.
	/// </summary>
	private void ReadResponse(Exception failure) {
		try {
			socketEngine.GZ(true);
			ResponseState = 0;
			CompleteBody(true, 0L);
			// An interim 1xx reply sends ResponseState back to 0 in ReceiveData, so this loop
			// reads the next status line.
			while (IsConnected() && ResponseState == 0) {
				LogDetail("Response Received", "Info");
				statusLine = SendAndWaitForResponse(0, ThrowPendingExceptions());
				try {
					string code = ParseStatusCode(statusLine);
					string text = ParseStatusText(statusLine);
					RaiseStatus(GetHttpVersion(), int.Parse(code.Trim()), text);
					LogDetail("Status Line: " + statusLine, "Info");
				} catch (FormatException) {
					string message = "Http protocol error. Cannot parse response code in \"" + connectionResponse + "\".";
					throw new ExceptionFormatter(151, message);
				}
				statusLine = connectionResponse;
				transferredHeaders.K();
				ResponseHeaders.Clear();
				ResponseState = 1;
				SetReceiving(true);
				while (IsConnected() && ResponseState == 1)
					WaitRemainingTime();
			}
			// A pending error raised while reading is thrown only when the send itself succeeded;
			// otherwise the send failure is reported below.
			if (failure == null && PendingException != null)
				throw PendingException;
			while (IsConnected()) {
				if (ResponseState == 3 || (currentAction == 3 && ResponseState == 2))
					break;
				WaitRemainingTime();
			}
			LogDetail("Transfer Complete", "Info");
			LogInfo("Response: " + statusLine + ", " + bytesTransferred + " Bytes Transferred");
			// A send failure is rethrown only when no status line was received; if the server
			// answered, its status wins through CheckStatus.
			if (failure != null && Utf8Encoder.xP(statusLine))
				throw new ExceptionFormatter(failure);
			CheckStatus();
		} finally {
			SetReceiving(false);
			socketEngine.GZ(false);
		}
		// The download end event is skipped while a redirect is pending, matching the start event,
		// which ReceiveData skips under the same condition.
		if (redirectLocation.Length == 0)
			OnEndTransfer(1);
	}

	/// <summary>
	/// Turns the final status line into exceptions. 2xx and 101 pass. A Range request requires 206.
	/// A 407 becomes error 157, and any other status becomes error 151, for example "HTTP protocol
	/// error. 404 Not Found.".
	/// </summary>
	private void CheckStatus() {
		string code = ParseStatusCode(statusLine);
		if (wwwAuthenticate.Length > 0 && chq == 3)
			throw new ExceptionFormatter(160, "Server requires authentication and AuthScheme was set to authNone.");
		if (proxyAuthenticate.Length > 0 && Proxy.A() == 3)
			throw new ExceptionFormatter(160, "Server requires proxy authentication and proxy AuthScheme was set to authNone.");
		if (range.Length > 0 && !code.Equals("206")) {
			string message = "HTTP protocol error. " + code + " " + ParseStatusText(statusLine);
			throw new ExceptionFormatter(151, message);
		}
		if (!code.StartsWith("2") && !code.Equals("101")) {
			// A 304 or 305 on GET or HEAD clears the redirect location, so HandleRedirect does not
			// follow it.
			if ((currentAction == 1 || currentAction == 3) && (code.Equals("304") || code.Equals("305")))
				redirectLocation = "";
			// A 303, or a 302 when GetOn302Redirect is set, turns the action into a GET and drops
			// the post data and upload stream, so a followed redirect carries no body.
			if (code.Equals("303") || (code.Equals("302") && getOn302Redirect)) {
				currentAction = 1;
				postData = SessionBase.EmptyBytes;
				if (closeStreamAfterTransfer && chm != null) {
					try {
						chm.Close();
					} catch (IOException) {
					}
				}
				chm = null;
			}
			string error = "HTTP protocol error. " + StringSlicer.c(statusLine, statusLine.IndexOf(' ') + 1) + ".";
			if (code.Equals("407"))
				throw new ExceptionFormatter(157, "Proxy error: " + error);
			throw new ExceptionFormatter(151, error);
		}
	}

	/// <summary>
	/// Parses a non-negative length in radix 10 or 16, so "ff" in radix 16 gives 255. Negative or
	/// unparsable values become error 151.
	/// </summary>
	private long ParseLength(string value, int radix) {
		try {
			long result = radix != 10 ? Convert.ToInt64(value, radix) : long.Parse(value);
			if (result >= 0L)
				return result;
		} catch (Exception) {
		}
		string message = "HTTP protocol error. Value " + value + " not valid.";
		throw new ExceptionFormatter(151, message);
	}

	/// <summary>
	/// Marks the connection as needed for a handshake. For NTLM or Negotiate it also splits the
	/// challenge, so "Negotiate abc123" sets authPackage to "Negotiate" and authChallengeData to
	/// "abc123"; a challenge without data clears authChallengeData.
	/// </summary>
	private void ParseAuthChallenge(string challenge) {
		if (challenge.Length == 0)
			return;
		persistentAuth = true;
		string lower = challenge.ToLower();
		if (lower.StartsWith("ntlm") || lower.StartsWith("negotiate")) {
			Tokenizer tokens = new Tokenizer(challenge);
			authPackage = tokens.NextToken();
			if (tokens.HasMoreTokens())
				authChallengeData = tokens.NextToken();
			else
				authChallengeData = "";
		}
	}

	/// <summary>
	/// Every header is stored and raised through AddHeader first; then the lower-cased name,
	/// matched by prefix, decides which response state it updates.
	/// </summary>
	private void ProcessResponseHeader(string name, string value) {
		AddHeader(name, value);
		name = name.ToLower();
		// HTTP/2 has no status line, so one is built from the :status value and the text that
		// HpackContext.t gives for the code, and the status event is raised.
		if (name.Equals(":status")) {
			int code = int.Parse(value.Trim());
			string text = HpackContext.t(code);
			statusLine = "HTTP/" + GetHttpVersion() + " " + value + " " + text;
			RaiseStatus(GetHttpVersion(), code, text);
		} else if (name.StartsWith("location") && followRedirects != 0) {
			try {
				if (ParseStatusCode(statusLine).StartsWith("3"))
					redirectLocation = value;
			} catch (ExceptionFormatter) {
			}
		} else if (name.StartsWith("www-authenticate")) {
			// A challenge is kept only when it matches the configured scheme; scheme 7 accepts any
			// kind. When several headers match, the last one wins. The NTLM fallback applies only
			// to Negotiate and only while no challenge has been kept yet.
			string lower = value.ToLower();
			if ((chq == 7 || chq == 0) && lower.IndexOf("basic") > -1) {
				wwwAuthenticate = value;
				ParseAuthChallenge(wwwAuthenticate);
			} else if ((chq == 7 || chq == 1) && lower.IndexOf("digest") > -1) {
				wwwAuthenticate = value;
				digestAuth.s(wwwAuthenticate);
			} else if ((chq == 7 || chq == 4) && lower.IndexOf("ntlm") > -1) {
				wwwAuthenticate = value;
				ParseAuthChallenge(wwwAuthenticate);
			} else if ((chq == 7 || chq == 5) && lower.IndexOf("negotiate") > -1) {
				wwwAuthenticate = value;
				ParseAuthChallenge(wwwAuthenticate);
			} else if (allowNtlmFallback && chq == 5 && Utf8Encoder.xP(wwwAuthenticate) && lower.IndexOf("ntlm") > -1) {
				wwwAuthenticate = value;
				ParseAuthChallenge(wwwAuthenticate);
			}
		} else if (name.StartsWith("proxy-authenticate")) {
			// Proxy challenges follow the same pattern with the proxy scheme; 6 accepts any kind,
			// and 4 accepts both NTLM and Negotiate.
			int proxyScheme = Proxy.A();
			string lower = value.ToLower();
			if ((proxyScheme == 6 || proxyScheme == 0) && lower.IndexOf("basic") > -1) {
				proxyAuthenticate = value;
				ParseAuthChallenge(proxyAuthenticate);
			} else if ((proxyScheme == 6 || proxyScheme == 1) && lower.IndexOf("digest") > -1) {
				proxyAuthenticate = value;
				proxyDigestAuth.s(proxyAuthenticate);
			} else if ((proxyScheme == 6 || proxyScheme == 4) && (lower.IndexOf("ntlm") > -1 || lower.IndexOf("negotiate") > -1)) {
				proxyAuthenticate = value;
				ParseAuthChallenge(proxyAuthenticate);
			}
		} else if (allowCompression && name.StartsWith("content-encoding")) {
			if (value.IndexOf("gzip") > -1)
				compressionMode = ModeCodes.V;
			else if (value.IndexOf("deflate") > -1)
				compressionMode = ModeCodes.q;
			if (compressionMode != -1) {
				inflater = new DeflateDecoder();
				decompressedBuffer = new ByteBuffer();
				inflateBuffer = new byte[65536];
				gzipHeaderRead = false;
			}
		} else if (name.StartsWith("content-length") && contentMode == 0) {
			try {
				remainingLength = ParseLength(value.Trim(), 10);
				chr[1].K = remainingLength;
				contentMode = 1;
			} catch (ExceptionFormatter ex) {
				// A bad length is reported, the connection is closed through Open(false) with its
				// failure ignored, and the error is recorded so the action ends with it.
				ReportError(ex);
				try {
					Open(false);
				} catch (ExceptionFormatter) {
				}
				RecordException(ex);
			}
		} else if (name.StartsWith("transfer-encoding")) {
			if (Utf8Encoder.FW(value.Trim(), "chunked"))
				contentMode = 2;
		} else if (name.StartsWith("content-type")) {
			// Parameters are cut off, so "text/html; charset=utf-8" is stored as "text/html".
			int end = value.IndexOf(";");
			if (end == -1)
				end = value.Length;
			returnedContentType = StringSlicer.g(value, 0, end);
		} else if (name.StartsWith("set-cookie")) {
			Cookie cookie = Cookie.s(value);
			if (cookie != null)
				AddCookie(cookie);
		}
	}

	/// <summary>
	/// Entry point for incoming data. With HTTP/2 in use everything goes to the HPACK context.
	/// Otherwise lines and blocks from the socket are handled according to ResponseState and
	/// contentMode.
	/// </summary>
	public override void ReceiveData(byte[] data, bool lineMode) {
		if (httpVersion.Equals("2.0") && negotiatedHttpVersion.Equals("2.0")) {
			http2Context.t(data, lineMode);
			return;
		}
		switch (ResponseState) {
			case 1:
				// In header state, a non-empty line is recorded and parsed; the empty line that
				// ends the headers falls through to the code below.
				if (data.Length > 0) {
					transferredHeaders.N(data).D(SessionBase.CrLfBytes);
					string line = Utf8Encoder.xa(data);
					string headerName = HeaderParser.U(line);
					string headerValue = HeaderParser.K(line);
					LogDebug(line, "ResponseHeaders");
					ProcessResponseHeader(headerName, headerValue);
					break;
				}
				bool interim = false;
				try {
					// A missing status line or any 1xx other than 101, such as 100 Continue, is
					// interim: the state returns to 0 so ReadResponse reads the next status line.
					interim = statusLine.Length == 0 || (ParseStatusCode(statusLine).StartsWith("1") && !ParseStatusCode(statusLine).StartsWith("101"));
				} catch (ExceptionFormatter ex) {
					ReportError(ex);
				}
				if (interim) {
					contentMode = 0;
					ResponseState = 0;
					SetReceiving(false);
					break;
				}
				int statusCode = int.Parse(ParseStatusCode(statusLine).Trim());
				isAuthResponse = statusCode == 401 || statusCode == 407;
				// A zero Content-Length, or a 204, 304 or 101 status, ends the response at once
				// and keeps the reader in line mode.
				bool noBody = (contentMode == 1 && remainingLength == 0L) || statusCode == 204 || statusCode == 304 || statusCode == 101;
				if (noBody) {
					ResponseState = 3;
					CompleteBody(true, 0L);
					break;
				}
				ResponseState = 2;
				if (redirectLocation.Length == 0) {
					bool toFile = L();
					// Body bytes go to the local file only for 200, 201 or 206, or for any status
					// when a Range was requested, so error pages land in memory.
					if (statusCode != 200 && statusCode != 201 && statusCode != 206 && range.Length == 0)
						toFile = false;
					if (toFile) {
						TransferMode = 2;
						if (cho.Length != 0) {
							try {
								U(GetLocalFileSize());
							} catch (ExceptionFormatter ex) {
								RecordException(ex);
								ReportError(ex);
							}
						}
					} else {
						TransferMode = 1;
					}
					OnStartTransfer(1);
				}
				// With Content-Length 500 and a larger GetMaxLineLength(), exactly 500 bytes are
				// requested as one block. Longer or unknown lengths are read in max-line-length
				// blocks. Chunked bodies stay in line mode to read the size line.
				if (contentMode != 2) {
					if (contentMode == 1 && remainingLength < GetMaxLineLength())
						CompleteBody(false, remainingLength);
					else
						CompleteBody(false, (long)GetMaxLineLength());
				}
				break;
			case 2:
				// A chunk size line such as "1a;name=v" loses its extension and parses as hex 26.
				// Zero switches to trailer mode; otherwise the reader asks for exactly that many
				// bytes.
				if (contentMode == 2 && lineMode) {
					if (data.Length > 0) {
						try {
							string sizeLine = Utf8Encoder.xa(data).Trim();
							if (logLevel >= 3)
								LogDebug(sizeLine, "ResponseBody");
							int extension = sizeLine.IndexOf(";");
							if (extension > 0)
								sizeLine = StringSlicer.g(sizeLine, 0, extension);
							remainingLength = ParseLength(sizeLine, 16);
							if (remainingLength == 0L) {
								contentMode = 4;
							} else {
								contentMode = 3;
								CompleteBody(false, remainingLength);
							}
						} catch (ExceptionFormatter ex) {
							// An invalid size line calls StartConnection(false, false), with its
							// failure ignored, and records the error.
							try {
								StartConnection(false, false);
							} catch (ExceptionFormatter) {
							}
							RecordException(ex);
						}
					}
				} else if (contentMode == 4) {
					// Trailer lines are stored as headers unless a redirect is pending; the blank
					// line after them ends the response.
					if (data.Length > 0) {
						transferredHeaders.N(data).D(SessionBase.CrLfBytes);
						string line = Utf8Encoder.xa(data);
						string headerName = HeaderParser.U(line);
						string headerValue = HeaderParser.K(line);
						LogDebug("Header: " + line, "ResponseHeaders");
						if (redirectLocation.Length == 0)
							AddHeader(headerName, headerValue);
					} else {
						ResponseState = 3;
					}
				} else if (redirectLocation.Length == 0) {
					// For length-bounded modes the byte count is capped at what is still owed:
					// with 100 remaining and a 150-byte block, 100 are counted and the remaining
					// count reaches 0. The array itself is passed on whole.
					int consumed = data.Length;
					if (contentMode == 3 || contentMode == 1) {
						consumed = (int)Math.Min((long)consumed, remainingLength);
						remainingLength = remainingLength - consumed;
					}
					bool[] moreData = new bool[] { true };
					int rawLength = consumed;
					data = Decompress(data, moreData);
					// A false flag means Decompress is still collecting the gzip header, so
					// nothing is delivered; only the body state advances.
					if (!moreData[0]) {
						AdvanceBodyState();
						break;
					}
					int dataLength = data.Length;
					// The limit is applied to the decompressed size but measured against the raw
					// count. With a limit of 1000, 900 raw bytes so far and 300 decompressed
					// bytes, 100 are kept. The limit does not apply to file output.
					if (TransferMode == 1 && transferredDataLimit > 0L)
						dataLength = Math.Min(dataLength, (int)(transferredDataLimit - bytesTransferred));
					bytesTransferred = bytesTransferred + rawLength;
					if (logLevel >= 3)
						LogDebug(Utf8Encoder.xU(data), "ResponseBody");
					if (TransferMode == 1) {
						if (dataLength > 0)
							transferredData.K(data, 0, dataLength);
						// Bodies of 401 and 407 replies are still stored but raise no transfer
						// events.
						if (!isAuthResponse)
							OnTransfer(1, bytesTransferred, data);
					} else if (TransferMode == 2) {
						try {
							U(data, 0, dataLength, SessionBase.EmptyBytes);
							if (!isAuthResponse)
								OnTransfer(1, bytesTransferred, SessionBase.EmptyBytes);
						} catch (ExceptionFormatter ex) {
							TransferMode = 0;
							RecordException(ex);
							ReportError(ex);
						}
					}
					AdvanceBodyState();
				} else {
					bytesTransferred = bytesTransferred + data.Length;
					if (logLevel >= 3)
						LogDebug(Utf8Encoder.xU(data), "ResponseBody");
					AdvanceBodyState();
				}
				break;
		}
	}

	/// <summary>
	/// Unpacks one block of a compressed body. For gzip it first waits until the whole header has
	/// been collected across calls. It then feeds the data to the inflater and returns everything
	/// it can produce, or returns the input unchanged when no compression is active.
	/// </summary>
	private byte[] Decompress(byte[] data, bool[] moreData) {
		bool canSignal = moreData != null && moreData.Length > 0;
		if (inflater != null) {
			if (compressionMode == ModeCodes.V && !gzipHeaderRead) {
				// Each call appends the new bytes and parses the collected header from the start.
				// Without optional fields the header needs 10 bytes: magic, method, flags, mtime,
				// XFL and OS.
				gzipHeaderBuffer.D(data);
				int pos = 0;
				byte[] header = gzipHeaderBuffer.x();
				if (pos + 3 > header.Length) {
					// When the header is still incomplete, the caller is told through the flag and
					// the input comes back unchanged; with no flag array the input is still
					// returned.
					if (canSignal)
						moreData[0] = false;
					return data;
				}
				if (header[pos++] != 31 || header[pos++] != 139 || header[pos++] != 8)
					throw new ExceptionFormatter(102, "The GZIP header is invalid.");
				if (pos + 7 > header.Length) {
					if (canSignal)
						moreData[0] = false;
					return data;
				}
				int flags = header[pos++];
				// Any of the three reserved flag bits makes the header invalid.
				if ((flags & 0xE0) != 0)
					throw new ExceptionFormatter(102, "The GZIP header is invalid.");
				pos += 4; //MTIME
				pos++; //XFL
				pos++; //OS
				if ((flags & 4) != 0) { //FEXTRA
					if (pos + 2 > header.Length) {
						if (canSignal)
							moreData[0] = false;
						return data;
					}
					int low = header[pos++];
					int high = header[pos++];
					int extraLength = low + (high << 8);
					if (pos + extraLength > header.Length) {
						if (canSignal)
							moreData[0] = false;
						return data;
					}
					pos += extraLength;
				}
				if ((flags & 8) != 0) { //FNAME
					while (pos < header.Length && header[pos++] != 0) {
					}
					if (pos >= header.Length) {
						if (canSignal)
							moreData[0] = false;
						return data;
					}
				}
				if ((flags & 16) != 0) { //FCOMMENT
					while (pos < header.Length && header[pos++] != 0) {
					}
					if (pos >= header.Length) {
						if (canSignal)
							moreData[0] = false;
						return data;
					}
				}
				if ((flags & 2) != 0) { //FHCRC
					if (pos + 2 > header.Length) {
						if (canSignal)
							moreData[0] = false;
						return data;
					}
					pos++;
					pos++;
				}
				// Bytes collected after the header become the first deflate input, and the header
				// buffer is emptied for the next response.
				gzipHeaderRead = true;
				data = Utf8Encoder.D(header, pos, header.Length - pos);
				gzipHeaderBuffer.K();
			}
			// The input is given to inflater.s, and output is drained in inflateBuffer-sized
			// slices into decompressedBuffer while inflater.Q() stays positive; the collected
			// result is returned and the buffer reset.
			inflater.s(data, 0, data.Length);
			int inflated = 0;
			do {
				inflated = inflater.Q(inflateBuffer, 0, inflateBuffer.Length);
				decompressedBuffer.Xo(inflateBuffer, 0, inflated);
			} while (inflater.Q() > 0);
			data = decompressedBuffer.h();
			decompressedBuffer.J();
		}
		return data;
	}

	/// <summary>
	/// Handles HPACK context events: 0 is one header pair, 1 means the headers are complete, 2 is a
	/// body block, and 3 ends the stream and sets ResponseState to 4.
	/// </summary>
	public void ProcessEvent(int eventType, object eventData) {
		if (eventType == 0) {
			string name = (string)((ObjectList)eventData).GetItem(0);
			string value = (string)((ObjectList)eventData).GetItem(1);
			byte[] header = Utf8Encoder.xt(name + ":" + value);
			transferredHeaders.N(header).D(SessionBase.CrLfBytes);
			if (logLevel >= 3)
				LogDebug(Utf8Encoder.xU(header), "ResponseHeaders");
			ProcessResponseHeader(name, value);
		} else if (eventType == 1) {
			LogDetail("Response: " + statusLine, "Info");
			int statusCode = int.Parse(ParseStatusCode(statusLine).Trim());
			isAuthResponse = statusCode == 401 || statusCode == 407;
			// Same no-body and destination rules as the HTTP/1.x header end, but no reader mode
			// changes, since the HTTP/2 context frames the data itself.
			bool noBody = (contentMode == 1 && remainingLength == 0L) || statusCode == 204 || statusCode == 304 || statusCode == 101;
			if (noBody)
				ResponseState = 3;
			if (redirectLocation.Length == 0) {
				bool toFile = L();
				if (statusCode != 200 && statusCode != 206 && range.Length == 0)
					toFile = false;
				if (toFile) {
					TransferMode = 2;
					if (cho.Length != 0) {
						try {
							U(GetLocalFileSize());
						} catch (ExceptionFormatter ex) {
							RecordException(ex);
							ReportError(ex);
						}
					}
				} else {
					TransferMode = 1;
				}
				OnStartTransfer(1);
			}
		} else if (eventType == 2) {
			byte[] body = (byte[])eventData;
			if (redirectLocation.Length == 0) {
				int rawLength = body.Length;
				// No flag array is passed, so an incomplete gzip header returns this block
				// unchanged.
				body = Decompress(body, null);
				int dataLength = body.Length;
				if (TransferMode == 1 && transferredDataLimit > 0L)
					dataLength = Math.Min(dataLength, (int)(transferredDataLimit - bytesTransferred));
				if (logLevel >= 3)
					LogDebug(Utf8Encoder.xU(body), "ResponseBody");
				bytesTransferred += rawLength;
				if (TransferMode == 1) {
					if (dataLength > 0)
						transferredData.K(body, 0, dataLength);
					if (!isAuthResponse)
						OnTransfer(1, bytesTransferred, body);
				} else if (TransferMode == 2) {
					try {
						U(body, 0, dataLength, SessionBase.EmptyBytes);
						if (!isAuthResponse)
							OnTransfer(1, bytesTransferred, SessionBase.EmptyBytes);
					} catch (ExceptionFormatter ex) {
						TransferMode = 0;
						RecordException(ex);
						ReportError(ex);
					}
				}
			} else {
				bytesTransferred += body.Length;
			}
		} else if (eventType == 3) {
			ResponseState = 4;
			LogDetail("Response Received", "Info");
			LogInfo("Response:" + statusLine + ", " + GetTransferredData().Length + " Bytes Transferred");
		}
	}

	/// <summary>
	/// After a data block, advances the length bookkeeping. A finished chunk returns to line mode
	/// for its CRLF and the next size line. A finished Content-Length body ends the response. Short
	/// remainders are requested as exact-size blocks.
	/// </summary>
	private void AdvanceBodyState() {
		switch (contentMode) {
			case 3:
				if (remainingLength == 0L) {
					contentMode = 2;
					CompleteBody(true, 0L);
				} else if (remainingLength < GetMaxLineLength()) {
					CompleteBody(false, remainingLength);
				}
				break;
			case 1:
				if (remainingLength == 0L) {
					ResponseState = 3;
					CompleteBody(true, 0L);
				} else if (remainingLength < GetMaxLineLength()) {
					CompleteBody(false, remainingLength);
				}
				// While a redirect body is discarded, remainingLength is not reduced, so this
				// comparison of the received count with the full length is what ends it.
				if (redirectLocation.Length > 0 && bytesTransferred >= remainingLength)
					ResponseState = 3;
				break;
		}
	}

	/// <summary>
	/// Switches the reader between line mode, ended by CRLF, and fixed-size blocks of the given
	/// length, with receiving paused during the change and restored to its earlier state
	/// afterwards.
	/// </summary>
	protected internal void CompleteBody(bool lineMode, long length) {
		bool receiving = IsReceiving();
		SetReceiving(false);
		SetSingleLineMode(lineMode);
		SetTransferBuffer(lineMode ? SessionBase.CrLfBytes : SessionBase.EmptyBytes);
		socketEngine.GS((int)length);
		SetReceiving(receiving);
	}

	protected internal void ResetForNewRequest() {
		ResetProperties();
	}

	/// <summary>
	/// Returns the existing local file size only when Append is on and the file exists; any failure
	/// counts as 0.
	/// </summary>
	private long GetLocalFileSize() {
		if (!append)
			return 0L;
		try {
			FileHandle file = new FileHandle(cho);
			return file.IsPresent() ? file.GetSize() : 0L;
		} catch (Exception) {
			return 0L;
		}
	}

	/// <summary>
	/// Clears URL parts, request headers, credentials, cookies, digest and HTPACK state for a fresh
	/// request, while keeping settings such as keepAlive, followRedirects and the auth scheme.
	/// persistentAuth is set again from the auth scheme.
	/// </summary>
	private void ResetProperties() {
		urlPort = defaultPort;
		urlScheme = DefaultScheme;
		postData = SessionBase.EmptyBytes;
		url = urlHost = pathAndQuery = contentType = returnedContentType = accept = from = ifModifiedSince = referer = pragma = otherHeaders = statusLine = chn = cho = methodOverride = redirectLocation = range = requestMethod = "";
		digestAuth.f();
		proxyDigestAuth.f();
		persistentAuth = chq == 4 || chq == 5;
		authChallengeData = wwwAuthenticate = proxyAuthenticate = "";
		authAttempts = 0;
		Proxy.y("");
		Proxy.A("");
		Proxy.q = "";
		user = password = authorization = "";
		cookies.Clear();
		ResponseHeaders.Clear();
		http2Context.x();
		ResetDecompression();
	}

	private void ResetDecompression() {
		inflater = null;
		compressionMode = -1;
		decompressedBuffer = null;
		inflateBuffer = SessionBase.EmptyBytes;
		gzipHeaderRead = false;
		gzipHeaderBuffer.K();
	}

	/// <summary>
	/// Resets the per-attempt counters and empties the request capture so each attempt in the
	/// action loop starts from zero.
	/// </summary>
	internal void PrepareForReuse() {
		y();
		remainingLength = 0L;
		bytesTransferred = 0L;
		contentMode = 0;
		TransferMode = 0;
		if (RequestCapture != null)
			RequestCapture.K();
	}

	/// <summary>
	/// Returns true only when the action loop should run again for a redirect. Mode 2 parses the
	/// location into copies, so a relative location, which keeps the current scheme, is followed.
	/// Each follow uses one of redirectsLeft, and running out records error 310.
	/// </summary>
	private bool HandleRedirect(int redirectsLeft) {
		if (redirectLocation.Length != 0) {
			bool follow = false;
			switch (followRedirects) {
				case 1:
					follow = true;
					break;
				case 2:
					string[] schemeRef = new string[] { urlScheme };
					string[] hostRef = new string[] { urlHost };
					int[] portRef = new int[] { urlPort };
					string[] pathRef = new string[] { pathAndQuery };
					string[] userRef = new string[] { user };
					string[] passwordRef = new string[] { password };
					ParseUrl(redirectLocation, schemeRef, hostRef, pathRef, userRef, passwordRef, portRef, true);
					follow = StringSlicer.t(urlScheme, schemeRef[0]);
					break;
				default:
					follow = false;
					break;
			}
			if (follow) {
				if (redirectsLeft > 0) {
					bool[] accept = new bool[] { true };
					// The listener can veto the redirect. On acceptance, the 3xx error from
					// CheckStatus is cleared and the new URL is applied, which can throw for an
					// identical URL.
					RaiseRedirect(redirectLocation, accept);
					if (accept[0]) {
						RecordException(null);
						SetUrlCore(redirectLocation, true);
					}
					return accept[0];
				}
				RecordException(null);
				RecordException(new ExceptionFormatter(310, "There were too many redirects."));
				return false;
			}
		} else {
			string code = "";
			try {
				code = ParseStatusCode(statusLine);
			} catch (Exception) {
			}
			// A 3xx other than 304 or 305 on GET, HEAD or POST with no usable Location replaces
			// the pending error with a missing-header protocol error.
			if (followRedirects != 0 && (currentAction == 1 || currentAction == 3 || currentAction == 2) && code.StartsWith("3") && !code.Equals("304") && !code.Equals("305")) {
				RecordException(null);
				RecordException(new ExceptionFormatter(151, "HTTP protocol error. Expected header 'redirectlocation' was not found."));
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true, meaning retry, when the pending status error can be answered with another
	/// attempt. Digest retries only on the first challenge. NTLM and Negotiate retry while a first
	/// message is still due or the server sent challenge data. Other schemes, Basic included, leave
	/// the error in place.
	/// </summary>
	private bool HandleAuthChallenge(bool[] closeConnection) {
		if (wwwAuthenticate.Length != 0 || proxyAuthenticate.Length != 0) {
			bool isProxy = wwwAuthenticate.Length == 0;
			string challenge = isProxy ? proxyAuthenticate.ToLower() : wwwAuthenticate.ToLower();
			int scheme = isProxy ? Proxy.A() : chq;
			switch (scheme) {
				case 1:
					if (challenge.StartsWith("digest") && authAttempts == 0)
						RecordException(null);
					break;
				case 4:
				case 5:
					if (challenge.StartsWith("ntlm") || challenge.StartsWith("negotiate")) {
						if (isProxy) {
							if (Proxy.q.Length == 0 || authChallengeData.Length != 0)
								RecordException(null);
							HeaderField2 header = HeaderParser.A(ResponseHeaders, "Proxy-Connection");
							// For a proxy handshake, a Proxy-Connection: close reply makes the
							// action loop reconnect before the next leg; for the server the
							// connection is kept.
							closeConnection[0] = header != null && Utf8Encoder.FW(header.h(), "close");
						} else if (authorization.Length == 0 || authChallengeData.Length != 0) {
							RecordException(null);
							closeConnection[0] = false;
						}
					}
					break;
			}
		}
		return PendingException == null;
	}

	/// <summary>
	/// authAttempts is cleared however the action ends, so the next action starts its handshake
	/// from zero.
	/// </summary>
	public void ExecuteAction(int action) {
		try {
			ExecuteActionCore(action);
		} finally {
			authAttempts = 0;
		}
	}

	/// <summary>
	/// Runs one action as a loop of attempts. Each attempt resets response state, builds
	/// credentials, sends the request, and inspects the pending error to decide between a redirect
	/// retry, an auth retry or stopping. It then closes or waits on the connection as needed.
	/// </summary>
	public void ExecuteActionCore(int action) {
		// Action 0 interrupts the current connection and returns without touching currentAction.
		if (action == 0) {
			SignalInterrupt();
			return;
		}
		if (currentAction != 0)
			throw new ExceptionFormatter(143, "Busy performing other action.");
		LogDetail("URL: " + GetUrl(), "Info");
		currentAction = action;
		int redirectsLeft = maxRedirectAttempts;
		try {
			bool retry;
			do {
				retry = false;
				PrepareForReuse();
				ResponseHeaders.Clear();
				ResetDecompression();
				statusLine = "";
				redirectLocation = "";
				returnedContentType = "";
				ResponseState = 0;
				transferredHeaders.K();
				transferredData.K();
				try {
					if (currentAction != 4) {
						BuildAuthorization(true);
						BuildProxyAuthorization();
					}
					// A challenge left over from the previous attempt with no credentials to
					// answer it stops the loop with error 160 instead of sending the same request
					// again.
					if (currentAction != 4 && wwwAuthenticate.Length > 0 && authorization.Length == 0) {
						string message = "Server requires authentication but valid authorization credentials could not be found.";
						RecordException(new ExceptionFormatter(160, message));
					} else if (currentAction != 4 && proxyAuthenticate.Length > 0 && Proxy.q.Length == 0) {
						string message = "Server requires proxy authentication but valid proxy authorization credentials could not be found.";
						RecordException(new ExceptionFormatter(160, message));
					} else {
						switch (currentAction) {
							case 1:
								BeginRequest("GET", false);
								break;
							case 2:
								BeginRequest("POST", true);
								break;
							case 3:
								BeginRequest("HEAD", false);
								break;
							case 4:
								ResetForNewRequest();
								return;
							case 5:
								BeginRequest("PUT", true);
								break;
							case 6:
								BeginRequest("DELETE", false);
								break;
						}
					}
				} catch (ExceptionFormatter ex) {
					RecordException(new ExceptionFormatter(ex));
				}

				// The connection is kept only when keep-alive is on and the server did not answer
				// with Connection: close.
				bool keepConnection = keepAlive;
				if (keepConnection) {
					HeaderField2 connection = HeaderParser.A(ResponseHeaders, "Connection");
					keepConnection = connection == null || !Utf8Encoder.FW(connection.h(), "close");
				}
				bool[] closeConnection = new bool[] { !keepConnection };
				bool authRetry = false;
				if (PendingException != null) {
					int code = PendingException.W();
					if (code == 151 || code == 157 || code == 32000) {
						// Redirects are checked before auth challenges, and only for the three
						// listed error codes; code 201 instead forces the connection closed.
						if (HandleRedirect(redirectsLeft)) {
							redirectsLeft = redirectsLeft - 1;
							authAttempts = 0;
							retry = true;
						} else if (HandleAuthChallenge(closeConnection)) {
							authAttempts = authAttempts + 1;
							retry = true;
							authRetry = true;
						}
					} else if (code == 201) {
						closeConnection[0] = true;
					}
				}
				// When the server is expected to close, the loop waits for that close. An auth
				// retry skips the wait because the handshake needs the open connection. A forced
				// close also waits until IsConnected() and firewallSettings.h() both report false.
				bool waitForClose = !keepConnection && !closeConnection[0] && !authRetry;
				if (closeConnection[0]) {
					StartConnection(false, false);
					waitForClose = true;
				}
				if (waitForClose) {
					while (IsConnected() || (firewallSettings != null && firewallSettings.h()))
						WaitRemainingTime();
				}
			} while (retry);
		} finally {
			// Cleanup runs even on failure so the component is idle again; the pending error is
			// thrown only after this finally block.
			currentAction = 0;
			CaptureOwnerThread();
			redirectLocation = "";
			wwwAuthenticate = "";
			proxyAuthenticate = "";
			ResetDecompression();
			base.f();
		}
		ThrowPendingExceptions();
	}

	public string GetUrl() {
		return url;
	}

	public void SetUrl(string value) {
		SetUrlCore(value, false);
	}

	/// <summary>
	/// Applies a new URL, or a redirect location. It resolves the location against the current URL,
	/// drops the connection when scheme, host or port changes, updates credentials, purges cookies
	/// when a new host or port is set directly, and resets the auth state.
	/// </summary>
	private void SetUrlCore(string newUrl, bool redirect) {
		int[] portRef = new int[1];
		string[] schemeRef = new string[] { "" };
		string[] hostRef = new string[] { "" };
		string[] pathRef = new string[] { "" };
		string[] userRef = new string[] { "" };
		string[] passwordRef = new string[] { "" };
		string previousHost = urlHost;
		int previousPort = urlPort;
		// An empty URL resets every URL part to defaults and leaves the connection and cookies
		// alone.
		if (newUrl.Length == 0) {
			url = "";
			urlScheme = DefaultScheme;
			urlHost = "";
			urlPort = defaultPort;
			pathAndQuery = "";
			user = "";
			password = "";
			return;
		}
		if (redirect) {
			// Redirecting to the very same URL is refused and the connection dropped, unless
			// AllowIdenticalRedirectURL is set.
			if (!allowIdenticalRedirectUrl && newUrl.Equals(url)) {
				StartConnection(false, false);
				string message = "Attempting to redirect to identical URL.  Aborting connection.";
				throw new ExceptionFormatter(151, message);
			}
			// A redirect starts from the current URL parts, so a relative location such as "next"
			// only replaces the last path segment.
			schemeRef[0] = urlScheme;
			hostRef[0] = urlHost;
			portRef[0] = urlPort;
			pathRef[0] = pathAndQuery;
		} else {
			string upper = newUrl.ToUpper();
			if (upper.StartsWith(HttpScheme + ":"))
				defaultPort = 80;
			else if (upper.StartsWith(HttpsScheme + ":"))
				defaultPort = 443;
			portRef[0] = defaultPort;
			schemeRef[0] = DefaultScheme;
		}
		url = newUrl;
		ParseUrl(newUrl, schemeRef, hostRef, pathRef, userRef, passwordRef, portRef, redirect);
		pathAndQuery = pathRef[0];
		// The old scheme, host and port are compared with the new ones before they are assigned.
		if (!(StringSlicer.t(urlScheme, schemeRef[0]) && StringSlicer.t(urlHost, hostRef[0]) && urlPort == portRef[0]))
			StartConnection(false, false);
		digestAuth.f();
		proxyDigestAuth.f();
		urlScheme = schemeRef[0];
		urlHost = hostRef[0];
		urlPort = portRef[0];
		// Credentials in the URL always replace the stored ones. On a redirect outside mode 1 they
		// are replaced even by empty values, which drops them when the location has no user info.
		if ((redirect && followRedirects != 1) || userRef[0].Length > 0 || passwordRef[0].Length > 0) {
			user = userRef[0];
			password = passwordRef[0];
		}
		if (!redirect && !(urlPort == previousPort && StringSlicer.t(urlHost, previousHost)))
			PurgeExpiredCookies();
		BuildAuthorization(false);
		authAttempts = 0;
	}

	private void ParseUrl(string text, string[] scheme, string[] host, string[] path, string[] userName, string[] userPassword, int[] port, bool redirect) {
		string query = "";
		string bracketHost = null;
		int index = text.IndexOf("[");
		if (index > -1) {
			string prefix = StringSlicer.g(text, 0, index).Trim();
			if (prefix.EndsWith("://") || prefix.Length == 0) {
				int end = text.IndexOf("]", index);
				bracketHost = StringSlicer.g(text, index, end + 1);
				text = StringSlicer.g(text, 0, index) + StringSlicer.c(text, end + 1);
			}
		}
		index = text.IndexOf("?");
		if (index > -1) {
			query = StringSlicer.c(text, index + 1);
			text = StringSlicer.g(text, 0, index);
		}
		index = text.IndexOf("://");
		if (index > -1) {
			string parsedScheme = scheme[0] = StringSlicer.g(text, 0, index);
			if (StringSlicer.t(parsedScheme, HttpScheme))
				port[0] = 80;
			else if (StringSlicer.t(parsedScheme, HttpsScheme))
				port[0] = 443;
			text = StringSlicer.c(text, index + 3);
			path[0] = "";
		}
		// A redirect without a scheme is relative. A path starting with '/' replaces the whole
		// path; otherwise "./" is dropped and the text replaces the segment after the last '/', so
		// "/dir/page" plus "next" gives "/dir/next".
		if (index < 0 && redirect) {
			if (text.Length > 0 && text[0] == '/') {
				path[0] = text;
			} else {
				if (text.Length > 1 && text[0] == '.' && text[1] == '/')
					text = StringSlicer.c(text, 2);
				int end = path[0].Length;
				while (end > 0 && path[0][end - 1] != '/')
					end--;
				if (end == 0)
					path[0] = "/" + text;
				else
					path[0] = path[0].Substring(0, end) + text;
			}
		} else {
			index = text.IndexOf("/");
			if (index > -1) {
				path[0] = StringSlicer.c(text, index);
				text = StringSlicer.g(text, 0, index);
			}
			index = text.IndexOf(":");
			// When an '@' follows the first colon, that colon separates user and password, so the
			// port colon is searched for after it.
			if (index > -1 && text.IndexOf("@", index) > -1)
				index = text.IndexOf(":", index + 1);
			if (index > -1) {
				port[0] = int.Parse(StringSlicer.c(text, index + 1).Trim());
				text = StringSlicer.g(text, 0, index);
			}
			host[0] = text;
			index = text.IndexOf("@");
			if (index > -1) {
				host[0] = StringSlicer.c(text, index + 1);
				text = StringSlicer.g(text, 0, index);
				index = text.IndexOf(":");
				if (index > -1) {
					userPassword[0] = StringSlicer.c(text, index + 1);
					text = StringSlicer.g(text, 0, index);
				}
				userName[0] = text;
			}
		}
		if (bracketHost != null) {
			host[0] = bracketHost;
			SetSynchronizeEvents(true);
		}
		// Redirect locations follow EncodeRedirectLocation and direct URLs follow EncodeURL; the
		// query is encoded only when EncodeQueryString is also on. An empty path becomes "/".
		bool encode = redirect ? encodeRedirectLocation : encodeUrl;
		if (path[0].Length == 0)
			path[0] = "/";
		if (encode) {
			if (path[0].Length > 0)
				path[0] = EncodeUriComponent(path[0], false);
			if (query.Length > 0 && encodeQueryString)
				query = EncodeUriComponent(query, true);
		}
		if (query.Length > 0)
			path[0] = path[0] + "?" + query;
	}

	/// <summary>
	/// Sets the shared encoder's handling of '/' and '=' according to whether a path or a query is
	/// being encoded, then runs the value through it and returns the result as a string.
	/// </summary>
	protected internal string EncodeUriComponent(string value, bool isQuery) {
		urlEncoder.N('/', !isQuery);
		urlEncoder.N('=', isQuery);
		urlEncoder.O(Utf8Encoder.xM(value));
		urlEncoder.N();
		return Utf8Encoder.xr(urlEncoder.x());
	}

	public string GetPathAndQuery() {
		return pathAndQuery;
	}

	public byte[] GetPostData() {
		return postData;
	}

	public void SetPostData(byte[] value) {
		postData = Utf8Encoder.r(value);
	}

	public string GetReturnedContentType() {
		return returnedContentType;
	}

	/// <summary>
	/// Turning capture on always starts a new, empty buffer; turning it off discards what was
	/// captured.
	/// </summary>
	public void SetCaptureRequest(bool value) {
		if (value)
			RequestCapture = new global::ByteBuffer();
		else
			RequestCapture = null;
	}

	public string GetTransferredRequest() {
		if (RequestCapture == null)
			return "";
		return Utf8Encoder.xr(RequestCapture.x());
	}

	public bool GetAllowCompression() {
		return allowCompression;
	}

	public void SetAllowCompression(bool value) {
		allowCompression = value;
	}

	public bool GetUseChunkedEncoding() {
		return useChunkedEncoding;
	}

	public void SetUseChunkedEncoding(bool value) {
		useChunkedEncoding = value;
	}

	/// <summary>
	/// The value is rebuilt, without logging, before it is returned, so it reflects the current
	/// scheme, credentials and challenge.
	/// </summary>
	public string GetAuthorization() {
		BuildAuthorization(false);
		return authorization;
	}

	/// <summary>
	/// Keeps only the length of the secret: "secret" becomes "xxxxxx".
	/// </summary>
	private string MaskPassword(string value) {
		TextBuilder masked = new TextBuilder();
		for (int i = 0; i < value.Length; i++)
			masked.uS('x');
		return masked.ToString();
	}

	/// <summary>
	/// Builds the Proxy-Authorization value into Proxy.q, which ExecuteActionCore and
	/// HandleAuthChallenge test for emptiness. Basic needs only a user or password, Digest also
	/// needs a proxy challenge, and NTLM needs a challenge unless ProxyAuthenticateAfterHeader is
	/// off. Other schemes leave Proxy.q untouched.
	/// </summary>
	private void BuildProxyAuthorization() {
		string schemeName = "";
		switch (Proxy.A()) {
			case 0:
				Proxy.q = "";
				if (Proxy.D().Length != 0 || Proxy.h().Length != 0) {
					schemeName = Proxy.U();
					LogDetail("Proxy AuthScheme: " + schemeName, "Info");
					Proxy.q = "Basic " + Utf8Encoder.m(1, Proxy.D() + ":" + Proxy.h());
				}
				break;
			case 1:
				Proxy.q = "";
				if ((Proxy.D().Length != 0 || Proxy.h().Length != 0) && proxyAuthenticate.Length > 0) {
					schemeName = Proxy.U();
					LogDetail("Proxy AuthScheme: " + schemeName, "Info");
					proxyDigestAuth.J(Proxy.D(), Proxy.h());
					proxyDigestAuth.t(requestMethod, GetPathAndQuery(), GetPostData());
					Proxy.q = proxyDigestAuth.y();
				}
				break;
			case 4:
				Proxy.q = "";
				if (!proxyAuthenticateAfterHeader || proxyAuthenticate.Length != 0) {
					schemeName = Proxy.U();
					LogDetail("Proxy AuthScheme: " + schemeName, "Info");
					Proxy.q = authPackage + " " + GenerateAuthToken(authPackage, Proxy.D(), Proxy.h(), urlHost, authChallengeData);
					LogDetail(GetCharset(), "ProxyRequest");
				}
				break;
		}
		if (!Utf8Encoder.xP(schemeName)) {
			LogDetail("Proxy Authorization: " + MaskPassword(Proxy.q), "Info");
			string message = "Authenticating to Proxy: Server '" + Proxy.K() + "' on port " + Proxy.I() + " with AuthScheme " + schemeName + ". User:'" + Proxy.D() + "', Password:'" + MaskPassword(Proxy.h()) + "'";
			LogDetail(message, "Info");
		}
	}

	/// <summary>
	/// Builds the Authorization value for the current scheme. Basic needs a user or password,
	/// Digest needs a challenge, and NTLM and Negotiate need a challenge unless
	/// AuthenticateAfterHeader is off. Schemes such as 2 leave an explicitly set value untouched.
	/// </summary>
	private void BuildAuthorization(bool log) {
		negotiateComplete = false;
		int scheme = chq;
		if (allowNtlmFallback && scheme == 5 && wwwAuthenticate.ToLower().IndexOf("ntlm") > -1)
			scheme = 4;
		switch (scheme) {
			case 0:
				authorization = "";
				if (user.Length != 0 || password.Length != 0) {
					if (log)
						LogDetail("AuthScheme: Basic", "Info");
					authorization = "Basic " + Utf8Encoder.m(1, user + ":" + password);
				}
				break;
			case 1:
				authorization = "";
				if ((user.Length != 0 || password.Length != 0) && wwwAuthenticate.Length > 0) {
					if (log)
						LogDetail("AuthScheme: Digest", "Info");
					digestAuth.J(user, password);
					digestAuth.t(requestMethod, GetPathAndQuery(), GetPostData());
					authorization = digestAuth.y();
				}
				break;
			case 4:
				authorization = "";
				if (!authenticateAfterHeader || wwwAuthenticate.Length > 0) {
					if (log)
						LogDetail("AuthScheme: NTLM", "Info");
					authorization = authPackage + " " + GenerateAuthToken(authPackage, user, password, urlHost, authChallengeData);
					if (log)
						LogDetail(GetCharset(), "Info");
				}
				break;
			case 5:
				authorization = "";
				if (!authenticateAfterHeader || wwwAuthenticate.Length > 0) {
					if (log)
						LogDetail("AuthScheme: Negotiate", "Info");
					// Negotiate uses base.e() as the service name and defaults to "HTTP/" plus the
					// host, so host srv gives "HTTP/srv".
					string servicePrincipal = base.e();
					if (servicePrincipal == null || servicePrincipal.Length == 0)
						servicePrincipal = "HTTP/" + urlHost;
					authorization = GenerateAuthToken("Negotiate", user, password, servicePrincipal, authChallengeData);
					if (log)
						LogDetail(GetCharset(), "Info");
					negotiateComplete = NtlmAuthenticator.f(authorization);
					authorization = "Negotiate " + authorization;
				}
				break;
		}
		if (log)
			LogDetail("Authorization: " + MaskPassword(authorization), "Info");
	}

	/// <summary>
	/// Setting a raw value moves the scheme to 2 unless it already is 2 or 6, so BuildAuthorization
	/// will not overwrite it.
	/// </summary>
	public void SetAuthorization(string value) {
		authorization = Utf8Encoder.x(value);
		if (chq != 2 && chq != 6)
			chq = 2;
	}

	/// <summary>
	/// A real change of scheme discards user, password and the built header; setting the same
	/// scheme keeps them.
	/// </summary>
	public void SetAuthScheme(int value) {
		if (chq != value) {
			chq = value;
			user = password = authorization = "";
		}
		persistentAuth = chq == 4 || chq == 5;
	}

	public string GetUserAgent() {
		return userAgent;
	}

	public void SetUserAgent(string value) {
		userAgent = value != null ? value : "";
	}

	public string GetIfModifiedSince() {
		return ifModifiedSince;
	}

	public void SetIfModifiedSince(string value) {
		ifModifiedSince = value != null ? value : "";
	}

	public string GetOtherHeaders() {
		return otherHeaders;
	}

	public void SetOtherHeaders(string value) {
		otherHeaders = ClientBase.r(value);
	}

	public string GetStatusLine() {
		return statusLine;
	}

	public bool GetUsePlatformClient() {
		return usePlatformHttpClient;
	}

	public void SetUsePlatformClient(bool value) {
		usePlatformHttpClient = value;
	}

	public string GetHttpVersion() {
		return httpVersion;
	}

	/// <summary>
	/// Accepts only the exact strings 1.0, 1.1 and 2.0 and throws error 202 for anything else.
	/// </summary>
	public void ValidateHttpVersion(string version) {
		if (Utf8Encoder.xP(version) || !("1.0".Equals(version) || "1.1".Equals(version) || "2.0".Equals(version)))
			throw new ExceptionFormatter(202, "Invalid HTTP version. Please use a supported HTTP version (1.0, 1.1, 2.0).");
	}

	/// <summary>
	/// The value is stored before it is validated. Version 2.0 also passes the ALPNExtension=h2
	/// setting on, so the TLS handshake offers h2.
	/// </summary>
	public void SetHttpVersion(string value) {
		httpVersion = value != null ? value : "";
		ValidateHttpVersion(value);
		if (httpVersion.Equals("2.0"))
			GetProperty("ALPNExtension=h2");
	}

	public int GetFollowRedirects() {
		return followRedirects;
	}

	public void SetFollowRedirects(int value) {
		followRedirects = value;
	}

	public Cookie GetCookie(int index) {
		EnsureCookie(index);
		return (Cookie)cookies.GetAt(index);
	}

	/// <summary>
	/// Indexes outside the list throw error 156, and a null slot is filled with an empty Cookie
	/// before it is read.
	/// </summary>
	internal void EnsureCookie(int index) {
		if (index < 0 || index >= cookies.GetCount())
			throw new ExceptionFormatter(156, "Invalid cookie index.");
		if (cookies.GetAt(index) == null)
			cookies.SetItem(new Cookie(), index);
	}

	public byte[] GetTransferredData() {
		return transferredData.x();
	}

	public string GetTransferredHeaders() {
		return transferredHeaders.L();
	}

	public int GetLogLevel() {
		return logLevel;
	}

	public void SetLogLevel(int value) {
		logLevel = value;
	}

	/// <summary>
	/// Runs a two-round SPNEGO exchange as SOAP POSTs to the current URL, overwriting postData each
	/// time. It sends the first NTLM token, reads the server's BinaryExchange challenge, and sends
	/// the answer. It then returns the processed encrypted key, the context token's y() value, its
	/// Identifier, its expiry and the response's y() value, joined with ';'.
	/// </summary>
	private string GetSpnegoSecurityData() {
		NtlmAuthenticator authenticator = new NtlmAuthenticator(false, false, false);
		authenticator.U(IsNonBlocking());
		authenticator.J(true);
		MarkupParser parser = new MarkupParser(null, SyncRoot);
		parser.SetBuildTree(true);
		string token = Utf8Encoder.J(authenticator.i("NTLM", user, "", password, "", SessionBase.EmptyBytes, null));
		string messageId = Utf8Encoder.I();
		string contextId = Utf8Encoder.I();
		string firstRequest = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">  <s:Header>    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>    <a:MessageID>urn:uuid:"
			+ messageId
			+ "</a:MessageID>    <a:ReplyTo>      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>    </a:ReplyTo>    <a:To s:mustUnderstand=\"1\">"
			+ GetUrl()
			+ "</a:To>  </s:Header>  <s:Body>    <t:RequestSecurityToken Context=\"uuid-"
			+ contextId
			+ "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>      <t:KeySize>256</t:KeySize>      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">"
			+ token
			+ "</t:BinaryExchange>    </t:RequestSecurityToken>  </s:Body></s:Envelope>";
		SetPostData(Properties.f(firstRequest));
		ExecuteAction(2);
		string firstResponse = Properties.h(GetTransferredData());
		parser.FeedChars(firstResponse);
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponse/BinaryExchange");
		byte[] challenge = Utf8Encoder.Q(parser.GetCurrentNodeValue());
		string answer = Utf8Encoder.J(authenticator.i("NTLM", user, "", password, "", challenge, null));
		messageId = Utf8Encoder.I();
		string secondRequest = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">  <s:Header>    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RSTR/Issue</a:Action>    <a:MessageID>urn:uuid:"
			+ messageId
			+ "</a:MessageID>    <a:ReplyTo>      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>    </a:ReplyTo>    <a:To s:mustUnderstand=\"1\">"
			+ GetUrl()
			+ "</a:To>  </s:Header>  <s:Body>    <t:RequestSecurityTokenResponse Context=\"uuid-"
			+ contextId
			+ "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\"  xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">"
			+ answer
			+ "</t:BinaryExchange>    </t:RequestSecurityTokenResponse>  </s:Body></s:Envelope>";
		SetPostData(Properties.f(secondRequest));
		ExecuteAction(2);
		string secondResponse = Properties.h(GetTransferredData());
		// The parser closes the first document before the second response is fed to it.
		parser.EndDocument();
		parser.FeedChars(secondResponse);
		// The flag given to authenticator.m starts as whether the URL uses HTTPS, in a one-element
		// array.
		bool[] secure = new bool[] { StringSlicer.t(urlScheme, HttpsScheme) };
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedProofToken/EncryptedKey/CipherData/CipherValue");
		byte[] encryptedKey = Utf8Encoder.Q(parser.GetCurrentNodeValue());
		string result = Utf8Encoder.J(authenticator.m(encryptedKey, 0, secure));
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken");
		result = result + ";" + ((TagAttribute)parser.GetCurrentNodes().GetItem(0)).y();
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
		result = result + ";" + parser.GetCurrentNodeValue();
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
		result = result + ";" + parser.GetCurrentNodeValue();
		parser.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
		result = result + ";" + ((TagAttribute)parser.GetCurrentNodes().GetItem(0)).y();
		return result;
	}

	public void LogInfo(string message) {
		LogMessage(message, "Info");
	}

	public void LogMessage(string message, string logType) {
		Log(1, message, logType);
	}

	private void LogDebug(string message, string logType) {
		Log(3, message, logType);
	}

	public void LogDetail(string message, string logType) {
		Log(2, message, logType);
	}

	private void Log(int level, string message, string logType) {
		if (level <= logLevel)
			RaiseLog(level, message, logType);
	}

	protected override void OnFirewallResponse(byte[] data) {
		base.OnFirewallResponse(data);
		try {
			// Formatting or logging errors are swallowed, so logging cannot interrupt the proxy
			// exchange.
			LogMessage(FormatBytes(data), "FirewallResponse");
		} catch (Exception) {
		}
	}

	protected override void OnFirewallRequest(byte[] data) {
		base.OnFirewallRequest(data);
		try {
			LogMessage(FormatBytes(data), "FirewallRequest");
		} catch (Exception) {
		}
	}

	/// <summary>
	/// Printable bytes, CR and LF are copied as characters; every other byte is written as "0x"
	/// followed by Utf8Encoder.Fj of its value.
	/// </summary>
	private string FormatBytes(byte[] data) {
		TextBuilder text = new TextBuilder();
		for (int i = 0; i < data.Length; i++) {
			byte value = data[i];
			if (value >= 32 || value == 13 || value == 10)
				text.uS((char)value);
			else
				text.uS("0x" + Utf8Encoder.Fj(value, 1));
		}
		return text.ToString();
	}

	/// <summary>
	/// Reads or writes a named setting. When config.e() holds, the current value is returned as
	/// text; otherwise the value is applied and an empty string returned. Read-only names match
	/// only on reads, so writing them, like any unknown name, falls through to the base class.
	/// </summary>
	protected internal override string GetPropertyValue(ConnectionConfig config) {
		if (config.Q("UsePlatformHTTPClient")) {
			if (config.e())
				return GetUsePlatformClient().ToString();
			SetUsePlatformClient(config.h());
		} else if (config.Q("HttpVersion")) {
			if (config.e())
				return GetHttpVersion();
			SetHttpVersion(config.g());
		} else if (config.Q("UseChunkedEncoding")) {
			if (config.e())
				return GetUseChunkedEncoding().ToString();
			SetUseChunkedEncoding(config.h());
		} else if (config.Q("IgnoreInvalidChunkHeaders")) {
			return "";
		} else if (config.Q("AllowHTTPCompression")) {
			if (config.e())
				return GetAllowCompression().ToString();
			SetAllowCompression(config.h());
		} else if (config.Q("UserAgent")) {
			if (config.e())
				return GetUserAgent();
			SetUserAgent(config.g());
		} else if (config.Q("Authorization")) {
			if (config.e())
				return GetAuthorization();
			SetAuthorization(config.g());
		} else if (config.Q("TransferredDataLimit") || config.Q("MaxTransferredData")) {
			if (config.e())
				return transferredDataLimit.ToString();
			transferredDataLimit = config.W();
		} else if (config.Q("TransferredData") && config.e()) {
			return Utf8Encoder.xr(GetTransferredData());
		} else if (config.Q("TransferredHeaders") && config.e()) {
			return GetTransferredHeaders();
		} else if (config.Q("StatusLine") && config.e()) {
			return GetStatusLine();
		} else if (config.Q("TransferredRequest")) {
			if (config.e())
				return GetTransferredRequest() ?? "";
			SetCaptureRequest(Utf8Encoder.FW(config.D(), "On"));
		} else if (config.Q("SentHeaders") && config.e()) {
			return SentHeaderBytes == null ? "" : MaskSecureHeaders(Utf8Encoder.xr(SentHeaderBytes), secureHeaderFields);
		} else if (config.Q("SecureHeaderFields")) {
			if (config.e())
				return secureHeaderFields;
			secureHeaderFields = config.D();
		} else if (config.Q("ReturnedContentType") && config.e()) {
			return GetReturnedContentType();
		} else if (config.Q("KeepAlive")) {
			if (config.e())
				return GetKeepAlive().ToString();
			SetKeepAlive(config.h());
		} else if (config.Q("ProxyAuthScheme")) {
			if (config.e())
				return Proxy.A().ToString();
			Proxy.L(config.U());
		} else if (config.Q("ProxyAuthorization")) {
			if (config.e())
				return Proxy.c();
			Proxy.V(config.g());
		} else if (config.Q("ProxyPassword")) {
			if (config.e())
				return Proxy.h();
			Proxy.A(config.g());
		} else if (config.Q("ProxyUser")) {
			if (config.e())
				return Proxy.D();
			Proxy.y(config.g());
		} else if (config.Q("ProxyServer")) {
			if (config.e())
				return Proxy.K();
			Proxy.p(config.g());
		} else if (config.Q("ProxyPort")) {
			if (config.e())
				return Proxy.I().ToString();
			Proxy.J(config.U());
		} else if (config.Q("ProxySSL")) {
			if (config.e())
				return Proxy.m().ToString();
			Proxy.U(config.U());
		} else if (config.Q("IfModifiedSince")) {
			if (config.e())
				return GetIfModifiedSince();
			SetIfModifiedSince(config.D());
		} else if (config.Q("LocalFile")) {
			if (config.e())
				return W();
			base.D(config.D());
		} else if (config.Q("MaxHTTPCookies")) {
			if (config.e())
				return maxHttpCookies.ToString();
			maxHttpCookies = config.U();
		} else if (config.Q("MaxHeaders")) {
			if (config.e())
				return maxHeaders.ToString();
			maxHeaders = config.U();
		} else if (config.Q("AcceptEncoding")) {
			if (config.e())
				return acceptEncoding ?? "";
			acceptEncoding = config.g();
		} else if (config.Q("EncodeURL")) {
			if (config.e())
				return encodeUrl.ToString();
			encodeUrl = config.h();
		} else if (config.Q("EncodeQueryString")) {
			if (config.e())
				return encodeQueryString.ToString();
			encodeQueryString = config.h();
		} else if (config.Q("EncodeRedirectLocation")) {
			if (config.e())
				return encodeRedirectLocation.ToString();
			encodeRedirectLocation = config.h();
		} else if (config.Q("GetOn302Redirect")) {
			if (config.e())
				return getOn302Redirect.ToString();
			getOn302Redirect = config.h();
		} else if (config.Q("AbsoluteURI")) {
			if (config.e())
				return absoluteUri.ToString();
			absoluteUri = config.h();
		} else if (config.Q("AuthenticateAfterHeader")) {
			if (config.e())
				return authenticateAfterHeader.ToString();
			authenticateAfterHeader = config.h();
		} else if (config.Q("Append")) {
			if (config.e())
				return append.ToString();
			append = config.h();
		} else if (config.Q("PostDataAfterNegotiate")) {
			if (config.e())
				return postDataAfterNegotiate.ToString();
			postDataAfterNegotiate = config.h();
		} else if (config.Q("DontClearCookiesOnUrlChange")) {
			if (config.e())
				return dontClearCookiesOnUrlChange.ToString();
			dontClearCookiesOnUrlChange = config.h();
		} else if (config.Q("FollowRedirects")) {
			if (config.e())
				return GetFollowRedirects().ToString();
			SetFollowRedirects(config.U());
		} else if (config.Q("MaxRedirectAttempts")) {
			if (config.e())
				return maxRedirectAttempts.ToString();
			maxRedirectAttempts = config.U();
		} else if (config.Q("HttpCookies")) {
			if (config.e())
				return httpCookies ?? "";
			httpCookies = config.g();
		} else if (config.Q("BytesTransferred") && config.e()) {
			return bytesTransferred.ToString();
		} else if (config.Q("ChunkSize")) {
			if (config.e())
				return chunkSize.ToString();
			// Changing ChunkSize updates both the HTTP/1.x chunk buffer and the HTTP/2 context.
			chunkSize = config.U();
			http2Context.N().s(chunkSize);
		} else if (config.Q("AllowIdenticalRedirectURL")) {
			if (config.e())
				return allowIdenticalRedirectUrl.ToString();
			allowIdenticalRedirectUrl = config.h();
		} else if (config.Q("ProxyAuthenticateAfterHeader")) {
			if (config.e())
				return proxyAuthenticateAfterHeader.ToString();
			proxyAuthenticateAfterHeader = config.h();
		} else if (config.Q("SpnegoSecurityData") && config.e()) {
			return GetSpnegoSecurityData();
		} else if (config.Q("OtherHeaders")) {
			if (config.e())
				return GetOtherHeaders() ?? "";
			SetOtherHeaders(config.g());
		} else if (config.Q("KerberosToken") && !config.e()) {
			// Writing a Kerberos token switches to scheme 2 and sends it as a "Negotiate"
			// Authorization value unchanged.
			SetAuthScheme(2);
			SetAuthorization("Negotiate " + config.D());
		} else if (config.Q("NegotiatedHTTPVersion") && config.e()) {
			return negotiatedHttpVersion;
		} else if (config.Q("LogLevel")) {
			if (config.e())
				return GetLogLevel().ToString();
			SetLogLevel(config.U());
		} else if (config.Q("AllowNTLMFallback")) {
			if (config.e())
				return allowNtlmFallback.ToString();
			// Enabling the fallback also sets AuthenticateAfterHeader to the same value, so
			// credentials wait for the challenge that reveals NTLM.
			allowNtlmFallback = config.h();
			SetAuthenticateAfterHeader(allowNtlmFallback);
		} else if (config.Q("AllowHTTPFallback")) {
			if (config.e())
				return allowHttpFallback.ToString();
			allowHttpFallback = config.h();
		} else {
			return base.GetPropertyValue(config);
		}
		return "";
	}

	public override void OnErrorEvent(int code, string description) {
		if (listener != null)
			listener.J(code, description);
	}

	public override void OnStatus(string version, int code, string text, string extra) {
		if (listener != null)
			listener.U(version, code, text);
	}

	public override void OnWarning(int code, string description) {
		if (listener != null)
			listener.T(code, description);
	}

	public override void OnStartTransfer(int direction) {
		if (listener != null)
			listener.j(direction);
	}

	public override void OnTransfer(int direction, long bytes, byte[] data) {
		// The percentage comes from chr[direction].p, using the byte count for that direction.
		RaiseTransfer(direction, bytes, chr[direction].p(bytes), data);
	}

	public void RaiseTransfer(int direction, long bytes, int percentDone, byte[] data) {
		if (listener != null)
			listener.S(direction, bytes, percentDone, data);
	}

	/// <summary>
	/// Received blocks are also copied into the request capture, when one is active, before the
	/// base handling runs.
	/// </summary>
	public override void OnDataReceived(int direction, byte[] data) {
		if (RequestCapture != null)
			RequestCapture.K(data, 0, data.Length);
		base.OnDataReceived(direction, data);
	}

	public override void OnEndTransfer(int direction) {
		if (listener != null)
			listener.r(direction);
	}

	public override void OnTransferMessage(int code, string message) {
		if (listener != null)
			listener.M(code, message);
	}

	/// <summary>
	/// A header with an empty name goes to the last stored header's V instead of becoming a new
	/// entry. Past maxHeaders new headers are not stored, but the header event is still raised.
	/// </summary>
	public void AddHeader(string name, string value) {
		if (name.Length == 0 && (maxHeaders == -1 || ResponseHeaders.GetCount() <= maxHeaders))
			((HeaderField2)ResponseHeaders.GetLast()).V(value);
		else if (maxHeaders == -1 || ResponseHeaders.GetCount() < maxHeaders)
			ResponseHeaders.AddItem(new HeaderField2(name, value));
		RaiseHeaderEvent(name, value);
	}

	public void RaiseHeaderEvent(string name, string value) {
		// Header and cookie events are suppressed once an error is pending, so listeners do not
		// see headers from a failed response.
		if (listener != null && PendingException == null)
			listener.K(name, value);
	}

	public void RaiseStatus(string version, int code, string text) {
		if (listener != null)
			listener.N(version, code, text);
	}

	public void RaiseLog(int level, string message, string logType) {
		if (listener != null)
			listener.F(level, message, logType);
	}

	/// <summary>
	/// A cookie equal to a stored one replaces it in place. A new one is added only below
	/// maxHttpCookies, and the cookie event fires either way.
	/// </summary>
	public void AddCookie(Cookie cookie) {
		int index = FindCookieIndex(cookie);
		if (index != -1)
			cookies.SetItem(cookie, index);
		else if (maxHttpCookies == -1 || cookies.GetCount() < maxHttpCookies)
			cookies.AddItem(cookie);
		RaiseCookie(cookie.D(), cookie.A(), cookie.f(), cookie.r(), cookie.h(), cookie.m());
	}

	public void RaiseCookie(string name, string value, string expires, string domain, string path, bool secure) {
		if (listener != null && PendingException == null)
			listener.h(name, value, expires, domain, path, secure);
	}

	public void RaiseRedirect(string location, bool[] accept) {
		if (listener != null)
			listener.c(location, accept);
	}
}
}
