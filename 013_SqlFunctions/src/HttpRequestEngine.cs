/*
 * Runs HTTP requests on top of the inherited TransferSession socket layer. A verb method sets the
 * URL and calls RunOperation, and ExecuteOperation then loops: it computes credentials, sends one
 * request through ExecuteRequest, and repeats the request for redirects or authentication
 * challenges. ExecuteRequest picks one of three paths: HTTP/1.x written straight to the socket,
 * HTTP/2 through an Http2Session, or the .NET HttpWebRequest client. Response bytes come back
 * through FireDataIn or HandleEvent, which parse headers, track body length in lengthMode and
 * remainingLength, decompress gzip or deflate, and either buffer the body or write it to a file.
 * Meanwhile the sending code polls WaitForTimeout until responsePhase advances. Most fields are
 * shared between these paths and are cleared per request, per loop pass, or by
 * GetFirewallListener.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	internal class HttpRequestEngine : TransferSession
	{
		// *********************************************************************************
		//
		//  Variables
		//
		// *********************************************************************************
		private int operation = 0;
		/// <summary>
		/// Response progress, shared between the data callbacks and the waiting loops: 0 waits for
		/// a status line, 1 reads header lines, 2 reads the body, and 3 marks an HTTP/1.x body as
		/// complete. HandleEvent sets 4 when an HTTP/2 stream ends. ReadResponse and
		/// ExecuteHttp2Request spin on WaitForTimeout until it reaches the value they need.
		/// </summary>
		protected internal int responsePhase = 0;

		/// <summary>
		/// How the body length is tracked: 0 means no length header seen yet, 1 means
		/// Content-Length with remainingLength counting down, 2 means chunked and expecting a size
		/// line, 3 means inside a chunk of remainingLength bytes, and 4 means the zero chunk was
		/// seen and trailer lines are read.
		/// </summary>
		private int lengthMode = 0;
		/// <summary>
		/// Where body bytes go: 1 buffers them in transferredData, 2 writes them to the destination
		/// through WriteData, and 0 (set after a write failure) drops them.
		/// </summary>
		protected internal int bodyReadMode = 0;
		/// <summary>
		/// Bytes still expected in the current Content-Length body or the current chunk.
		/// UpdateContentReadLimit uses it to shrink socket reads so they stop exactly at the
		/// boundary.
		/// </summary>
		private long remainingLength = 0L;
		/// <summary>
		/// Body bytes counted as received. In the socket paths this is the wire count before
		/// decompression, so it can differ from the length of transferredData.
		/// </summary>
		private long bytesTransferred = 0L;

		/// <summary>
		/// When false, HTTP/1.1 and 2.0 requests carry Connection: close, unless an auth handshake
		/// or a ProxySettings proxy is active. ExecuteOperation also waits for the disconnect after
		/// each exchange.
		/// </summary>
		private bool keepAlive = false;
		/// <summary>
		/// True in modes 4 and 5 and after any challenge is parsed. It keeps BuildHeaders from
		/// sending Connection: close, so a multi-leg handshake stays on one socket.
		/// </summary>
		private bool keepConnectionForAuth = false;
		/// <summary>
		/// Gates both the Accept-Encoding request header and decompression of gzip or deflate
		/// Content-Encoding replies.
		/// </summary>
		private bool allowCompression = true;
		/// <summary>
		/// Sends request bodies as chunks of up to chunkSize bytes, each framed by a size line and
		/// a trailing CRLF, and ends them with a zero chunk.
		/// </summary>
		private bool useChunkedEncoding  = false;
		/// <summary>
		/// When true, ResetRequestState keeps scheme, host, port and the HTTP/2 settings, so a
		/// reset does not lose the target.
		/// </summary>
		private bool preserveConnection = false;
		/// <summary>
		/// Forces the upload start and end events even when the request has no body.
		/// </summary>
		private bool alwaysFireStartTransfer = false;
		/// <summary>
		/// When false, body transfer events are suppressed for 401 and 407 responses (see
		/// suppressTransferEvents).
		/// </summary>
		private bool fireTransferForProxyAuthErrors = false;
		/// <summary>
		/// Chooses error code 163 instead of 151 for status-line parse and reply-read failures.
		/// </summary>
		private bool separateHttpErrors = false;
		/// <summary>
		/// When false, CalculateAuthorization and CalculateProxyAuthorization return at once, so
		/// headers set directly are sent unchanged.
		/// </summary>
		private bool computeAuthorization = true;

		/// <summary>
		/// Address exactly as last set, with its query. It is used by the identical-redirect check,
		/// by absoluteUri request lines and in log text.
		/// </summary>
		private string url = "";
		private string scheme = "";
		private string host = "";
		/// <summary>
		/// Request target after URL parsing, including "?query" when present; ParseUrl makes it at
		/// least "/".
		/// </summary>
		private string path = "";
		/// <summary>
		/// Encoder used by EncodeUrlPart. It is created and configured in GetFirewallListener and
		/// disposed in DisposeManaged.
		/// </summary>
		private Base64Codec urlEncoder = null;
		/// <summary>
		/// Encodes path and query of addresses given to SetUrl; encodeRedirectLocation does the
		/// same for redirect targets.
		/// </summary>
		private bool encodeUrl = false;
		/// <summary>
		/// Only matters when encodeUrl or encodeRedirectLocation applies; the query is then encoded
		/// as well as the path.
		/// </summary>
		private bool encodeQueryString = true;
		private bool encodeRedirectLocation = false;
		/// <summary>
		/// When true, a 302 reply is handled like 303: CheckResponseStatus switches the operation
		/// to GET and drops the body.
		/// </summary>
		private bool getOn302Redirect = false;
		/// <summary>
		/// Redirect policy used by HandleRedirect: 0 never follows, 1 always follows, 2 follows
		/// only when the scheme stays the same. Location headers are captured only when it is
		/// nonzero.
		/// </summary>
		private int followRedirects = 0;
		/// <summary>
		/// Location captured from a 3xx reply. While it is non-empty, body bytes are counted but
		/// neither stored nor reported, and end-of-transfer events are skipped.
		/// </summary>
		private string redirectLocation = "";
		private string user = "";
		private string password = "";
		/// <summary>
		/// Value of the Authorization header, computed by CalculateAuthorization or supplied
		/// through SetAuthorization or SetSourcePath; sent only when non-empty.
		/// </summary>
		private string authorization = "";
		private string accept = "";
		private string acceptEncoding = "gzip, deflate";
		private string fromHeader = "";
		private string ifModifiedSince = "";
		private string referer = "";
		private string pragma = "";
		/// <summary>
		/// Raw header text appended verbatim before the terminating blank line. If it begins with
		/// "host:", BuildHeaders omits its own Host header.
		/// </summary>
		private string otherHeaders = "";

		/// <summary>
		/// Status line of the latest reply. ParseStatusCode re-reads it for redirect, retry and
		/// error decisions.
		/// </summary>
		private string statusLine = "";

		/// <summary>
		/// Requested protocol version, one of "1.0", "1.1" or "2.0" as ValidateHttpVersion
		/// enforces.
		/// </summary>
		private string httpVersion = "1.1";

		/// <summary>
		/// Default User-Agent; PrepareConnection also hands it to firewallSettings.SetProxyUrl when
		/// non-empty.
		/// </summary>
		private string userAgent = "Generic HTTP Component - www.httpcomponent.example";
		/// <summary>
		/// Version actually used for the current request. It starts equal to httpVersion and drops
		/// to "1.1" when ALPN does not offer h2, which sends FireDataIn down the HTTP/1 parser.
		/// </summary>
		private string negotiatedHttpVersion = "";
		/// <summary>
		/// Routes HTTP/1.x requests through ExecutePlatformRequest instead of the socket code.
		/// </summary>
		private bool usePlatformClient = false;
		/// <summary>
		/// Set by Interrupt and polled by CheckInterrupted during platform-client waits and copies;
		/// ExecuteHttp1Request clears it before each platform request.
		/// </summary>
		private bool interrupted = false;
		/// <summary>
		/// Computed after each header block: true for 401 or 407 unless
		/// fireTransferForProxyAuthErrors is set, and then body events are not fired.
		/// </summary>
		private bool suppressTransferEvents = false;
		/// <summary>
		/// When true, GetAppendOffset opens the destination file at its current length instead of
		/// at 0.
		/// </summary>
		private bool append = false;
		/// <summary>
		/// Auth retries within one RunOperation. Digest only retries when it is 0, and mode 1 only
		/// sends a body once it is above 0; RunOperation resets it in finally.
		/// </summary>
		private int authAttempts = 0;
		/// <summary>
		/// Last WWW-Authenticate value accepted for the current auth mode. Non-empty means the
		/// server challenged, which drives credential computation and the 160 errors.
		/// </summary>
		private string wwwAuthenticate = "";
		private string proxyAuthenticate = "";
		/// <summary>
		/// Scheme word of the last NTLM or Negotiate challenge (for example "NTLM" or "Negotiate"),
		/// reused as the prefix of the answering header.
		/// </summary>
		private string ntlmScheme = "NTLM";
		/// <summary>
		/// Token that followed the scheme word in the challenge. It is empty on the first leg of a
		/// handshake and is fed to the token generator on later legs.
		/// </summary>
		private string authChallenge = "";
		/// <summary>
		/// When true, NTLM and Negotiate credentials are computed only after a challenge arrives.
		/// The PreAuthenticate setting is its inverse.
		/// </summary>
		private bool authenticateAfterHeader = true;
		/// <summary>
		/// When true, ShouldSendBody holds the request body back until the NTLM, Negotiate or
		/// Digest handshake has progressed, sending Content-Length: 0 meanwhile.
		/// </summary>
		private bool postDataAfterNegotiate = true;
		/// <summary>
		/// When true, UpdateDeadline does not prune cookies on a host or port change.
		/// </summary>
		private bool keepCookiesOnUrlChange = false;
		/// <summary>
		/// Proxy counterpart of authenticateAfterHeader, used by CalculateProxyAuthorization.
		/// </summary>
		private bool proxyAuthenticateAfterHeader = true;
		/// <summary>
		/// Digest state for the server; proxyDigest below is the one for the proxy. Both are reset
		/// on every URL change and request reset.
		/// </summary>
		private DigestClient digest = new DigestClient();
		private DigestClient proxyDigest = new DigestClient();

		/// <summary>
		/// HTTP/2 framing session. It is recreated by GetFirewallListener and must exist before
		/// ResetRequestState runs, since that calls ResetSettings on it.
		/// </summary>
		private Http2Session http2 = null;

		private int port = 80;
		/// <summary>
		/// Port implied by the scheme of the last non-redirect URL (80 or 443). ResetRequestState
		/// and an empty SetUrl restore port from it.
		/// </summary>
		private int defaultPort = 80;
		protected internal string DefaultScheme = "http";
		/// <summary>
		/// Request body bytes. They are sent before any source stream or file, and their length is
		/// part of Content-Length.
		/// </summary>
		private byte[] postData = SynchronizedComponent.EmptyBytes;
		/// <summary>
		/// Byte range for a "Range: bytes=" header on 1.1 and 2.0. When set, any reply other than
		/// 206 fails in CheckResponseStatus.
		/// </summary>
		private string range = "";

		private string contentType = "";
		/// <summary>
		/// Media type from the reply's Content-Type, cut at the first ';', so "text/html;
		/// charset=utf-8" becomes "text/html".
		/// </summary>
		private string returnedContentType = "";
		/// <summary>
		/// Proxy type last passed to ConfigureFirewall. Clearing it after it was set triggers
		/// ResetTransfer.
		/// </summary>
		private string proxyScheme = "";
		/// <summary>
		/// Verb placed on the wire in place of the operation's own verb. Body decisions still
		/// follow the operation.
		/// </summary>
		private string overrideMethod = "";
		/// <summary>
		/// Verb of the request being built, recorded by BuildHeaders and used in the Digest
		/// calculations.
		/// </summary>
		private string currentMethod = "";

		/// <summary>
		/// Upper bound on bytes kept in transferredData; 0 means unbounded. Transfer events still
		/// receive every chunk in full.
		/// </summary>
		private long transferredDataLimit = 0L;
		/// <summary>
		/// Encoded headers of the last request. For HTTP/2 it holds the header list actually sent,
		/// as "name: value" lines.
		/// </summary>
		protected internal byte[] SentRequest = null;
		/// <summary>
		/// When non-null, it collects outgoing bytes through FireDataOutHook and the platform
		/// upload loops. SetRecordRequest creates or drops it.
		/// </summary>
		protected internal ByteBuffer2 RequestRecorder = null;

		/// <summary>
		/// Cookies sent with each request and updated from Set-Cookie replies.
		/// </summary>
		private AttributeList cookies = new AttributeList();
		/// <summary>
		/// One-shot Cookie header text from the HttpCookies setting. BuildHeaders prefers it over
		/// the cookie list and clears it after one use.
		/// </summary>
		private string cookieHeader = "";
		/// <summary>
		/// Raw received header lines, each followed by CRLF, returned by GetTransferredHeaders.
		/// </summary>
		private ByteBuffer2 transferredHeaders = new ByteBuffer2();

		/// <summary>
		/// Buffered response body when bodyReadMode is 1, returned by GetTransferredData.
		/// </summary>
		private ByteBuffer2 transferredData = new ByteBuffer2();

		protected internal ProxyCredential ProxySettings = new ProxyCredential();

		/// <summary>
		/// Owner when it implements IRecordSink. When null, every event method below does nothing.
		/// </summary>
		private IRecordSink sink = null;

		/// <summary>
		/// Limits on stored cookies and response headers; -1 means no limit.
		/// </summary>
		private int maxCookies = -1;
		private int maxHeaders = -1;
		protected internal AttributeList ResponseHeaders = new AttributeList();

		/// <summary>
		/// Created only when a Content-Encoding of gzip or deflate is seen, and cleared by
		/// ResetDecompression.
		/// </summary>
		private GzipDecompressor decompressor = null;
		/// <summary>
		/// Compression chosen from Content-Encoding; -1 means none.
		/// </summary>
		private int compressionType = -1;
		private ByteBuffer2 decompressed = null;
		/// <summary>
		/// 64 KiB scratch buffer that decompressor output is drained into.
		/// </summary>
		private byte[] decompressBuffer = SynchronizedComponent.EmptyBytes;
		private bool gzipHeaderParsed = false;
		/// <summary>
		/// Accumulates the start of a gzip body until its whole header has arrived;
		/// gzipHeaderParsed becomes true after that.
		/// </summary>
		private ByteBuffer2 gzipHeader = new ByteBuffer2();

		/// <summary>
		/// Uses url instead of path in the request line and in :path, and drops the generated Host
		/// header.
		/// </summary>
		private bool absoluteUri = false;
		/// <summary>
		/// Redirects followed per operation before HandleRedirect sets error 310.
		/// </summary>
		private int maxRedirectAttempts = 20;
		/// <summary>
		/// Size of request chunks when chunked encoding is on. The ChunkSize setting also applies
		/// it as the HTTP/2 maximum frame size.
		/// </summary>
		private int chunkSize = 16384;
		/// <summary>
		/// Names the scheme is compared against; PrepareConnection rejects any other scheme with
		/// error 153.
		/// </summary>
		protected internal string HttpScheme = "HTTP";
		protected internal string HttpsScheme = "HTTPS";
		private bool allowIdenticalRedirect = false;
		/// <summary>
		/// Set by CalculateAuthorization in mode 5 from NtlmClient.W. Once true, ShouldSendBody
		/// lets the body go out.
		/// </summary>
		private bool negotiateComplete = false;
		/// <summary>
		/// Comma-separated header names whose values the SentHeaders setting shows as "******".
		/// </summary>
		private string secureHeaderFields = "";
		/// <summary>
		/// Lets mode 5 answer an NTLM challenge with NTLM when no Negotiate challenge was accepted.
		/// </summary>
		private bool allowNtlmFallback = false;

		/// <summary>
		/// Lets an HTTP/2 request fall back to 1.1 over TLS when ALPN lacks h2. It is also required
		/// for the retryErrorCodes handling.
		/// </summary>
		private bool allowHttpFallback = true;
		/// <summary>
		/// Makes mode 5 build its token through the KerberosLogger instead of D().
		/// </summary>
		private bool useInternalKerberos = false;

		private KerberosLogger kerberos = null;

		/// <summary>
		/// Status codes that, on a match, make ExecuteOperation switch the challenge to NTLM. The
		/// test is a substring search of this string.
		/// </summary>
		private string retryErrorCodes = "";

		/// <summary>
		/// Log threshold for LogAt: 1 shows Log and LogInfo, 2 adds LogMessage, 3 adds LogVerbose
		/// with header and body dumps.
		/// </summary>
		private int logLevel = 1;
		/// <summary>
		/// Length of the last buffered body chunk, recorded only when reduceMemoryAllocation is on.
		/// </summary>
		private int lastChunkLength = 0;
		/// <summary>
		/// True once certCallbackProperty has been looked up, so the reflection lookup runs only
		/// once per instance.
		/// </summary>
		private bool certCallbackChecked = false;

		private System.Reflection.PropertyInfo certCallbackProperty = null;

		/// <summary>Creates an instance of HTTP.</summary>
		public HttpRequestEngine(object owner, object context) : base(owner, context) 
		{
			// Events go to the owner only when it implements IRecordSink; otherwise sink stays
			// null.
			if (owner is IRecordSink) {
				this.sink = (IRecordSink)owner;
			}

			// Full state reset. It runs after sink is set because the KerberosLogger it builds
			// receives sink.
			GetFirewallListener();
		}

		// *********************************************************************************
		//
		//  Methods
		//
		// *********************************************************************************
		public void GetFirewallListener() {
			// Returns every setting to its default and rebuilds per-session helpers. Reset calls
			// it too. alwaysFireStartTransfer, separateHttpErrors, computeAuthorization,
			// allowNtlmFallback, allowHttpFallback, useInternalKerberos and retryErrorCodes are
			// not assigned here and keep their values.
			operation = 0;
			responsePhase = 0;

			lengthMode = 0;
			bodyReadMode = 0;
			remainingLength = 0L;
			bytesTransferred = 0L;

			keepAlive = false;
			keepConnectionForAuth = false;
			allowCompression = true;
			useChunkedEncoding = false;
			preserveConnection = false;
			fireTransferForProxyAuthErrors = false;

			url = "";
			scheme = "";
			host = "";
			path = "";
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
			acceptEncoding = "gzip, deflate";
			fromHeader = "";
			ifModifiedSince = "";
			referer = "";
			pragma = "";
			otherHeaders = "";

			statusLine = "";

			httpVersion = "1.1";

			userAgent = "Generic HTTP Component - www.httpcomponent.example";
			usePlatformClient = false;
			interrupted = false;
			suppressTransferEvents = false;
			append = false;
			authAttempts = 0;
			wwwAuthenticate = "";
			proxyAuthenticate = "";
			ntlmScheme = "NTLM";
			authChallenge = "";
			authenticateAfterHeader = true;
			postDataAfterNegotiate = true;
			keepCookiesOnUrlChange = false;
			proxyAuthenticateAfterHeader = true;

			digest = new DigestClient();
			proxyDigest = new DigestClient();

			http2 = null;

			port = 80;
			defaultPort = 80;
			DefaultScheme = "http";
			postData = SynchronizedComponent.EmptyBytes;
			range = "";

			contentType = "";
			returnedContentType = "";
			proxyScheme = "";
			overrideMethod = "";
			currentMethod = "";

			transferredDataLimit = 0L;
			SentRequest = null;
			RequestRecorder = null;

			cookies = new AttributeList();
			cookieHeader = "";
			transferredHeaders = new ByteBuffer2();

			transferredData = new ByteBuffer2();

			ProxySettings = new ProxyCredential();

			maxCookies = -1;
			maxHeaders = -1;
			ResponseHeaders = new AttributeList();

			decompressor = null;
			compressionType = -1;
			decompressed = null;
			decompressBuffer = SynchronizedComponent.EmptyBytes;
			gzipHeaderParsed = false;
			gzipHeader = new ByteBuffer2();

			absoluteUri = false;
			maxRedirectAttempts = 20;
			chunkSize = 16384;
			HttpScheme = "HTTP";
			HttpsScheme = "HTTPS";
			allowIdenticalRedirect = false;
			negotiateComplete = false;
			secureHeaderFields = "";

			// The fresh encoder gets setting 3 and marks '&' true; EncodeUrlPart later toggles '/'
			// and '=' on each call.
			urlEncoder = new Base64Codec(null, ((SynchronizedComponent)this).SyncRoot);
			urlEncoder.e(3);
			urlEncoder.J('&', true);

			// Created before ResetRequestState, which calls http2.ResetSettings because
			// preserveConnection was just set false.
			http2 = new Http2Session(this);
			SetReadEnabled(false);
			idleCode = 80;
			// Clears request fields and credentials and sets port and scheme from defaultPort and
			// DefaultScheme.
			ResetRequestState();

			// Built after sink and SyncRoot are available and given this instance.
			kerberos = new KerberosLogger(this.sink, ((SynchronizedComponent)this).SyncRoot, this);

			logLevel = 1;
			lastChunkLength = 0;
		}

		public override void Reset() {
			GetFirewallListener();
		}

		public override void DisposeManaged(bool disposing) {
			if (urlEncoder != null) {
				urlEncoder.Dispose();
			}

			base.DisposeManaged(disposing);
		}

		/// <summary>
		/// Backs the KeepAlive setting. Turning it off while connected also calls OnInterrupt at
		/// once, so no open connection outlives the change.
		/// </summary>
		public void SetCustomEventQueue(bool value) {
			keepAlive = value;

			if (value == false && IsConnected() == true) {
				OnInterrupt();
			}
		}

		public bool GetKeySize() {
			bool result = keepAlive;
			return result;
		}

		/// <summary>
		/// Stores the byte range for the Range header; null becomes "" so BuildHeaders can test
		/// Length safely.
		/// </summary>
		public void SetRecordFile(string value) {
			range = (value != null ? value : "");

		}

		public string GetMaxCount() {
			string result = authorization;
			return result;
		}

		/// <summary>
		/// Stores a raw Authorization value (AuthorizationString setting). Unlike SetAuthorization
		/// it leaves the auth mode alone, so CalculateAuthorization may still overwrite it.
		/// </summary>
		public void SetSourcePath(string value) {
			authorization = value;
				
		}

		public virtual void Patch(string address) {
			SetUrl(address);
			RunOperation(6);
		}

		/// <summary>
		/// SetUrl may disconnect if scheme, host or port change; operation 1 then sends GET.
		/// </summary>
		public virtual void Get(string address) {
			SetUrl(address);
			RunOperation(1);
		}

		/// <summary>
		/// Operation 3 sends HEAD; ReadResponse treats reaching the body phase as the end for it.
		/// </summary>
		public virtual void Head(string address) {
			SetUrl(address);
			RunOperation(3);
		}

		/// <summary>
		/// The flag matters for the platform client; the base call handles the socket side.
		/// </summary>
		public override void Interrupt() {
			interrupted = true;
			base.Interrupt();
		}

		/// <summary>
		/// Operation 2 sends POST with postData, the source stream or the source file as body.
		/// </summary>
		public virtual void Post(string address) {
			SetUrl(address);
			RunOperation(2);
		}

		/// <summary>
		/// Operation 5, which ExecuteOperation maps to PUT with a body.
		/// </summary>
		public virtual void SetThreadCulture(string address) {
			SetUrl(address);
			RunOperation(5);
		}

		/// <summary>
		/// Operation 4 skips credentials and sending and only resets request state through
		/// ResetTransfer.
		/// </summary>
		public void GetThreadUICulture() {
			RunOperation(4);
		}

		/// <summary>
		/// Linear search with Cookie2.Equals. It returns the first matching index or -1, and
		/// AddCookie uses it to replace a cookie instead of adding a duplicate.
		/// </summary>
		public int IndexOfCookie(Cookie2 cookie) {
			int index = 0;
			while (index < cookies.p()) {
				if (cookie.Equals(cookies.W(index))) {
					return index;
				}

				index++;
			}

			return -1;
		}

		/// <summary>
		/// Runs when the host or port changes. Unless keepCookiesOnUrlChange is set, it rebuilds
		/// the list with only the cookies for which Cookie2.g() is true and swaps it in.
		/// </summary>
		public void UpdateDeadline() {
			if (keepCookiesOnUrlChange == false && cookies.p() != 0) {
				AttributeList kept = new AttributeList();
				int index = 0;
				while (index < cookies.p()) {
					Cookie2 cookie = (Cookie2)cookies.L(index);

					if (cookie.g()) {
						kept.Q(cookie);
					}

					index++;
				}

				cookies = kept;
			}
		}

		/// <summary>
		/// A stream and a file path are not kept together: a non-null stream clears sourcePath.
		/// Passing null leaves the path untouched.
		/// </summary>
		public void SetBodyStream(StreamWrapper2 stream) {
			SetSourceStream(stream);
			if (stream != null) {
				base.sourcePath = "";
			}
		}

		/// <summary>
		/// Fills firewallSettings from the system proxy configuration for one proxy type ("http",
		/// "https" or "socks") and sets its proxy type code, or 0 when no usable proxy is found.
		/// </summary>
		private void ConfigureFirewall(string proxyType) {
			// Going from a configured proxy type to none resets request state through
			// ResetTransfer.
			if (proxyScheme.Length != 0 && proxyType.Length == 0) {
				ResetTransfer();
			}

			proxyScheme = proxyType;
			

			if (firewallSettings == null) {
				firewallSettings = new FirewallSettings();
			}

			firewallSettings.SetHost(GetProxyHostFromSettings(proxyType));
			firewallSettings.SetPort(GetProxyPortFromSettings(proxyType));
			// When both platform checks pass, a per-URL proxy from GetMacProxy replaces the
			// configured one, but only if it returns a host and a port of 0 or more.
			if (SynchronizedComponent.GetKeySize() == true) {
				if (SecureSocketClient.IsCFAvailable() == true) {
					String hostStr = "";
					int hostPort = -1;

					SecureSocketClient.GetMacProxy(url, ref hostStr, ref hostPort);

					if (hostStr.Length > 0 && hostPort > -1) {
						firewallSettings.SetHost(hostStr);
						firewallSettings.SetPort(hostPort);
					} 
				}
			}
			String server = firewallSettings.GetHost();
			int serverPort = firewallSettings.GetPort();
			// Host and port are both required; otherwise proxying is turned off (type 0).
			if (server.Length == 0 || serverPort == 0) {
				firewallSettings.SetProxyType(0);
				return;
			}

			// Known names map to firewall type codes: "http" to 7, "https" to 1, "socks" to 3; any
			// other name gives 0.
			if (proxyType.Equals("http")) {
				firewallSettings.SetProxyType(7);
				return;
			} else if (proxyType.Equals("https")) {
				firewallSettings.SetProxyType(1);
				return;
			} else if (proxyType.Equals("socks")) {
				firewallSettings.SetProxyType(3);
				return;
			}

			firewallSettings.SetProxyType(0);	
		}

		private string GetProxyHostFromSettings(string proxyType) {
			if (ProxyCredential.ReadProxyEnabled(raiseProxyReadErrors) == false) {
				return "";
			}


			Tokenizer2 entries = new Tokenizer2(ProxyCredential.ReadProxyServer(raiseProxyReadErrors), ";");
			while (entries.D()) {
				string entry = entries.c();
				int separator = entry.IndexOf("=");
				if (separator < 0) {
					separator = entry.IndexOf("://");
					if (separator >= 0) {
						separator += 2;
					}
				}

				// The last colon separates host from port, so iL(entry, start, colon) takes the
				// host, with colon as an exclusive end.
				int colon = entry.LastIndexOf(":");
				if (separator < 0 && colon > -1 && proxyType.Equals("socks") == false) {
					return StringUtil.iL(entry, 0, colon);
				} else if (colon > -1 && entry.StartsWith(proxyType + "=")) {
					return StringUtil.iL(entry, separator + 1, colon);
				} else if (colon > 0 && entry.StartsWith(proxyType + "://")) {
					return StringUtil.iL(entry, separator + 1, colon);
				}

			}

			return "";
		}

		/// <summary>
		/// Port counterpart of GetProxyHostFromSettings. It returns the port of the first entry
		/// that is either plain "host:port" (non-socks types only) or starts with "type=". Example:
		/// "http=p:3128" gives 3128 for "http". Int32.Parse throws on a non-numeric port.
		/// </summary>
		private int GetProxyPortFromSettings(string proxyType) {
			if (ProxyCredential.ReadProxyEnabled(raiseProxyReadErrors) == false) {
				return 0;
			}


			Tokenizer2 entries = new Tokenizer2(ProxyCredential.ReadProxyServer(raiseProxyReadErrors), ";");
			while (entries.D()) {
				string entry = entries.c();
				int separator = entry.IndexOf("=");
				int colon = entry.LastIndexOf(":");
				if (colon > -1 && ((separator >= 0 || proxyType.Equals("socks")) == false || entry.StartsWith(proxyType + "=") == true)) {
					return Int32.Parse(StringUtil.MR(entry, colon + 1).Trim());
				}

			}

			return 0;
		}

		/// <summary>
		/// Resolves the system proxy for a scheme and falls back to a socks entry when none is
		/// found. An http or https proxy is moved into ProxySettings, and the firewall type is
		/// cleared so PrepareConnection connects to the proxy itself.
		/// </summary>
		public void ApplyProxyScheme(string proxyType) {
			ConfigureFirewall(proxyType);
			if (firewallSettings.GetProxyType() == 0) {
				ConfigureFirewall("socks");
			} else if (proxyType.Equals("http") || proxyType.Equals("https")) {
				ProxySettings.SetHost(firewallSettings.GetHost());
				ProxySettings.SetChunkSize(firewallSettings.GetPort());
				firewallSettings.SetProxyType(0);
			}
		}

		public int GetRecordFile() {
			int result = lastChunkLength;
			return result;
		}

		/// <summary>
		/// Runs only when no connection is open. It validates host and scheme, decides between
		/// direct, ProxySettings and firewall routing, sets remote host, port and SSL mode, and
		/// logs one summary line.
		/// </summary>
		private void PrepareConnection(string method) {
			if (host.Length == 0) {
				throw new TlsException(152, "No server specified in URL.");
			}

			// The scheme must match HttpScheme or HttpsScheme; anything else is error 153 before
			// any routing work.
			if (StringUtil.MF(scheme, HttpScheme) == false) {
				if (StringUtil.MF(scheme, HttpsScheme) == false) {
					throw new TlsException(153, "Specified URLScheme (" + scheme + ") is invalid.");	
				}
			}

			string requestInfo = "Sending Request: " + method + " (HTTP " + httpVersion + ") to " + GetUrl();
			string proxyInfo = "";
			// System proxy settings apply only when enabled and the host is not on the bypass
			// list; a bypassed host also clears any ProxySettings host.
			if (ProxySettings.IsEnabled() == true) {
				if (ProxyCredential.IsProxyBypassed(host, port, scheme) == false) {
					ApplyProxyScheme(scheme);
				} else {
					if (firewallSettings != null) {
						firewallSettings.SetProxyType(0);
					}

					if (ProxySettings.Host().Length > 0) {
						ProxySettings.SetHost("");
					}
				}

			}

			// A match against the proxy override list disables both firewallSettings and
			// ProxySettings for this request.
			bool bypassed = ProxyCredential.MatchesProxyOverride(((SecureSocketClient)this).GetRecordFile(), host, port, scheme);

			if (firewallSettings != null) {
				firewallSettings.SetEnabled(!bypassed);
			}
			if (ProxySettings != null) {
				ProxySettings.SetCacheable(!bypassed);
			}

			// A ProxySettings proxy whose ResolveScheme is not 3 is connected to directly, and
			// BuildHeaders then writes absolute-form request lines. With 3, the connection goes
			// through the firewall tunnel configured below.
			if (ProxySettings.Host().Length > 0 && ProxySettings.ResolveScheme(StringUtil.MF(scheme, HttpsScheme)) != 3 && bypassed == false) {
				firewallSettings.SetProxyType(0);

				this.SetRemoteHost(ProxySettings.Host());
				SetRemotePort(ProxySettings.ChunkSize());
				// Password characters are replaced by 'x' for the log.
				proxyInfo = " via proxy server '" + ProxySettings.Host() + ":" + ProxySettings.ChunkSize() + "' with credentials '" + ProxySettings.UserName() + "\\" + MaskPassword(ProxySettings.Password()) + "' (" + ProxySettings.SchemeName() + ")";
			} else {
				this.SetRemoteHost(host);
				SetRemotePort(port);
			}

			if (StringUtil.fY(userAgent) == false) {
				firewallSettings.SetProxyUrl(userAgent);
			}

			// Base SSL mode: 3 for the plain scheme and 1 for the secure one. BuildHeaders reads
			// this to pick 80 or 443 as the default port.
			if (StringUtil.MF(scheme, HttpScheme) == true) {
				SetSslMode(3);

			} else if (StringUtil.MF(scheme, HttpsScheme) == true) {
				SetSslMode(1);

			} else {
				throw new TlsException(153, "Specified URLScheme is invalid.");
			}

			// With a proxy, ResolveScheme overrides the mode: 1 forces mode 1, 2 forces mode 3,
			// and 3 turns the proxy into a firewall tunnel whose type comes from SchemeCode. For
			// example, SchemeCode 1 gives type 8 with the request path as bypass list. The proxy's
			// host, port and credentials are copied.
			if (ProxySettings.Host().Length > 0 && bypassed == false) {
				switch (ProxySettings.ResolveScheme(StringUtil.MF(scheme, HttpsScheme))) {
					case 1:
						SetSslMode(1);
						break;
					case 2:
						SetSslMode(3);
						break;
					case 3:
						switch (ProxySettings.SchemeCode()) {
							case 0:
							case 3:
								firewallSettings.SetProxyType(1);
								break;
							case 1:
								firewallSettings.SetProxyType(8);
								firewallSettings.SetBypassList(this.GetPath());
								break;
							case 4:
								firewallSettings.SetProxyType(4);
								break;
							case 5:
								firewallSettings.SetProxyType(5);
								break;
						}

						firewallSettings.SetHost(ProxySettings.Host());
						firewallSettings.SetPort(ProxySettings.ChunkSize());
						firewallSettings.SetUser(ProxySettings.UserName());
						firewallSettings.SetPassword(ProxySettings.Password());
						break;
				}
			}

			// When a firewall tunnel is active, the log describes it instead of the ProxySettings
			// proxy.
			if (firewallSettings.GetProxyType() != 0 && bypassed == false) {
				proxyInfo = " via proxy server '" + firewallSettings.GetHost() + ":" + firewallSettings.GetPort() + "' with credentials '" + firewallSettings.GetUser() + "\\" + MaskPassword(firewallSettings.GetPassword()) + "' (" + ProxySettings.SchemeName() + ")";
			}

			
			LogInfo(requestInfo + proxyInfo);
		}

		public virtual string GetRequestHeaderText(string method) {
			string result = BuildHeaders(method, true);
			return result;
		}

		/// <summary>
		/// Builds the header block for the current request. With includeRequestLine false, it gives
		/// only header lines, which is how the HTTP/2 and platform paths reuse it. Header order is
		/// fixed, otherHeaders comes last, and a blank line ends the block.
		/// </summary>
		public string BuildHeaders(string method, bool includeRequestLine) {
			currentMethod = method;
			// The default port depends on SSL mode: 80 for mode 3, 443 otherwise. For example,
			// https on 8443 yields "Host: h:8443", while https on 443 yields "Host: h".
			bool defaultPortUsed = port == 80;
			if (this.GetSslMode() != 3) {
				defaultPortUsed = port == 443;
			}

			TextBuilder2 headers = new TextBuilder2();
			if (includeRequestLine == true) {
				headers.RY(method + " ");
				if (ProxySettings.Host().Length > 0 && ProxySettings.ResolveScheme(StringUtil.MF(scheme, HttpsScheme)) != 3) {
					headers.RY(scheme + "://" + host);
					if (defaultPortUsed != true) {
						headers.RY(":" + port);
					}

					if (absoluteUri == true) {
						headers.RY(url);
					} else {
						headers.RY(path);
					}

				} else {
					if (absoluteUri == true) {
						headers.RY(url);
					} else {
						headers.RY(path);
					}
				}

				// The negotiated version wins once set, so an HTTP/2 fallback writes HTTP/1.1
				// here.
				headers.RY(" HTTP/" + (StringUtil.fY(negotiatedHttpVersion) == true ? httpVersion : negotiatedHttpVersion) +"\r\n");
			}

			// A caller-supplied Host line at the start of otherHeaders replaces the generated one;
			// absoluteUri also drops it.
			string hostPrefix = otherHeaders.Length > 4 ? StringUtil.iL(otherHeaders, 0, 5) : "";
			bool hostInOtherHeaders = StringUtil.MF(hostPrefix, "host:");
			if (hostInOtherHeaders == false && absoluteUri == false) {
				headers.RY("Host: " + host);
				if (defaultPortUsed != true) {
					headers.RY(":" + port);
				}

				headers.RY("\r\n");
			}

			if (authorization.Length > 0) {
				headers.RY("Authorization: " + authorization + "\r\n");
			}

			if (ProxySettings.Header().Length > 0) {
				headers.RY("Proxy-Authorization: " + ProxySettings.Header() + "\r\n");
			}

			if (accept.Length > 0) {
				headers.RY("Accept: " + accept + "\r\n");
			}

			if (allowCompression == true && acceptEncoding.Length > 0) {
				headers.RY("Accept-Encoding: " + acceptEncoding + "\r\n");
			}

			if (fromHeader.Length > 0) {
				headers.RY("From: " + fromHeader + "\r\n");
			}

			if (userAgent.Length > 0) {
				headers.RY("User-Agent: " + userAgent + "\r\n");
			}

			if (ifModifiedSince.Length > 0) {
				headers.RY("If-Modified-Since: " + ifModifiedSince + "\r\n");
			}

			if (referer.Length > 0) {
				headers.RY("Referer: " + referer + "\r\n");
			}

			if (pragma.Length > 0) {
				headers.RY("Pragma: " + pragma + "\r\n");
			}

			// Range and Connection: close exist only for 1.1 and 2.0; 1.0 instead asks for
			// Keep-Alive when keepAlive is set.
			if (httpVersion.Equals("1.1") == true || httpVersion.Equals("2.0") == true) {
				if (range.Length > 0) {
					headers.RY("Range: bytes=" + range + "\r\n");
				}

				if (keepAlive == false && keepConnectionForAuth == false && ProxySettings.Host().Length == 0) {
					headers.RY("Connection: close\r\n");
				}

			} else if (httpVersion.Equals("1.0") == true) {
				if (keepAlive == true) {
					headers.RY("Connection: Keep-Alive\r\n");
				}
			}

			// The one-shot cookieHeader is used once and then cleared; otherwise the stored
			// cookies are joined with "; " on one Cookie line.
			if (cookieHeader.Length > 0) {
				headers.RY("Cookie: ").RY(cookieHeader).RY("\r\n");
				cookieHeader = "";

			} else if (cookies.p() > 0) {
				headers.RY("Cookie: ").RY(GetCookie(0).ToString());
				int count = cookies.p();
				int index = 1;
				while (index < count) {
					headers.RY("; ").RY(GetCookie(index).ToString());
					index++;
				}

				headers.RY("\r\n");
			}

			// Subclass hook that adds headers after cookies and before the body headers.
			WriteExtraHeaders(headers);

			// Body headers are considered when there is post data, a source stream or a source
			// file, or when the operation is POST (2) or PUT (5).
			if (!((postData == null || postData.Length <= 0) && base.sourceStream == null && (base.sourcePath == null || base.sourcePath.Length <= 0) && operation != 2 && operation != 5)) {
				// GET, HEAD and DELETE (operations 1, 3 and 6) never send body headers.
				if (operation != 1 && operation != 3 && operation != 6) {
					// While the handshake holds the body back, Content-Length: 0 tells the server
					// that no body follows.
					if (this.ShouldSendBody() == false) {
						headers.RY("Content-Length: 0\r\n");
					} else {
						if (contentType.Length > 0) {
							headers.RY("Content-Type: " + contentType + "\r\n");
						}

						if (useChunkedEncoding == true) {
							headers.RY("Transfer-Encoding: chunked\r\n");
						} else {
							// Declared length is postData plus GetCharsetMode();
							// ExecuteHttp1Request adds the same two values for the upload size, so
							// header and body agree.
							long contentLength = postData.Length + GetCharsetMode();
							headers.RY("Content-Length: " + contentLength + "\r\n");
						}

					}
				}
			}

			if (otherHeaders.Length > 0) {
				headers.RY(otherHeaders);
			}

			headers.RY("\r\n");

			string result = headers.s();
			return result;
		}

		/// <summary>
		/// Decides whether the body goes out on this leg. Mode 1 waits for a first retry, modes 4
		/// and 5 wait for a challenge token, and mode 5 also sends once negotiateComplete is set.
		/// Any other mode, the platform client or postDataAfterNegotiate false always send.
		/// Example: mode 5 before any challenge has an empty authChallenge, so it returns false.
		/// </summary>
		private bool ShouldSendBody() {
			bool sendBody;
			if (postDataAfterNegotiate == false) {
				sendBody = true;
			} else if (usePlatformClient == true) {
				sendBody = true;
			} else if (base.Mode == 1) {
				sendBody = authAttempts > 0;
			} else if (base.Mode == 4 || base.Mode == 5) {
				if (base.Mode == 5 && negotiateComplete == true) {
					sendBody = true;
				} else {
					sendBody = authChallenge != null && authChallenge.Length > 0;
				}

			} else {
				sendBody = true;
			}


			return sendBody;
		}

		/// <summary>
		/// Copy of a header block with the values of the named headers replaced by "******", used
		/// for logs and the SentHeaders setting. When nothing matches, or parsing throws, the input
		/// comes back unchanged.
		/// </summary>
		private string MaskSecureHeaders(string text, string fields) {
			if (StringUtil.fY(fields) == true) {
				return text;
			}

			try {
				string[] names = StringUtil.s(fields, ",", true);
				if (names.Length == 0) {
					return text;
				}

				int lineEnd = text.IndexOf("\r\n");
				int colon = text.IndexOf(":");
				string firstLine = "";
				string headerText = text;
				// If the first CRLF comes before the first colon, that first line is a request
				// line: it is kept as is and only the rest is parsed. For "GET /a
				// HTTP/1.1\r\nHost: x", the line ends at 15 and the colon is later.
				if (lineEnd < colon) {
					firstLine = StringUtil.iL(text, 0, lineEnd + "\r\n".Length);
					headerText = StringUtil.MR(text, lineEnd + "\r\n".Length);
				}

				AttributeList headers = new AttributeList();
				HeaderParser.J(headers, headerText);
				bool masked = false;
				int index = 0;
				while (index < headers.p()) {
					MimeHeader header = (MimeHeader)headers.L(index);
					int nameIndex = 0;
					while (nameIndex < names.Length) {
						if (header.HasName(names[nameIndex])) {
							header.SetValue("******");
							masked = true;
							break;
						}

						nameIndex++;
					}

					index++;
				}

				if (masked == false) {
					return text;
				}

				// The block is rebuilt only when a value was masked, so formatting is normalised
				// just in that case.
				TextBuilder2 result = new TextBuilder2();
				result.RY(firstLine);
				index = 0;
				while (index < headers.p()) {
					MimeHeader header = (MimeHeader)headers.L(index);
					result.RY(header.GetName());
					result.RY(": ");
					result.RY(header.GetValue());
					result.RY("\r\n");
					index++;
				}

				result.RY("\r\n");
				return result.s();

			} catch (Exception) {
				return text;
			}
		}

		/// <summary>
		/// Builds the flat name/value list for an HTTP/2 request: the four pseudo-headers first,
		/// then every regular header from BuildHeaders. SentRequest is set to the same list as
		/// text.
		/// </summary>
		private AttributeList BuildHttp2Headers(string method) {
			AttributeList headers = new AttributeList();
			headers.Add((object)":method"); headers.Add((object)method.ToUpper());

			headers.Add((object)":scheme"); headers.Add((object)scheme);

			headers.Add((object)":path");
			if (absoluteUri == true) { headers.Add((object)url); } 
			else { headers.Add((object)path); }

			headers.Add((object)":authority");
			// :authority drops the port only when it is 80.
			if (port == 80) {
				headers.Add((object)host);
			} else {
				headers.Add((object)(host + ":" + port));
			}


			// EncodeRequestHeaders runs BuildHeaders, which clears the one-shot cookieHeader.
			// Restoring it lets the second BuildHeaders call below put the cookie into the HTTP/2
			// list as well.
			string pendingCookies = cookieHeader;
			SentRequest = EncodeRequestHeaders(method);
			cookieHeader = pendingCookies;
			string[] lines = StringUtil.z(BuildHeaders(method, false), "\r\n");
			int index = 0;
			while (index < lines.Length) {
				string line = lines[index];
				int colon = line.IndexOf(":");
				if (colon < 0) {
					index++;
					continue;
				}

				string name = StringUtil.iL(line, 0, colon).Trim();
				string value = StringUtil.MR(line, colon + 1).Trim();
				// Host and Connection are dropped; :authority already carries the host.
				if (StringUtil.MF(name, "Host") || StringUtil.MF(name, "Connection")) {
					index++;
					continue;
				}

				headers.Add((object)name);
				headers.Add((object)value);
				index++;
			}

			// Entries are pairs, so the index advances by 2. The text replaces the HTTP/1 header
			// bytes SentRequest held a moment earlier.
			string text = "";
			index = 0;
			while (index < headers.p()) {
				text = text + (string)headers.L(index) + ": " + (string)headers.L(index + 1) + "\r\n";
				index += 2;
			}

			SentRequest = ((SynchronizedComponent)this).State.e(text);
			return headers;
		}

		protected internal byte[] EncodeRequestHeaders(string method) {
			byte[] result = ((SynchronizedComponent)this).State.e(GetRequestHeaderText(method));
			return result;
		}

		protected internal virtual void WriteExtraHeaders(TextBuilder2 headers) {
		}

		/// <summary>
		/// Sends one request through HttpWebRequest: it copies protocol, credential, proxy and
		/// header settings, uploads the body in 4096-byte blocks, and reads the reply into memory
		/// or the destination file. Waits poll CheckInterrupted and WaitForTimeout until
		/// OnAsyncComplete sets the ToggleFlag.
		/// </summary>
		private void ExecutePlatformRequest(string method, bool sendBody) {

			// Timeout is GetMaxCount() multiplied by TimeoutMilliseconds; 0 maps to -1, which
			// HttpWebRequest treats as no timeout.
			int timeout = ((InteractiveSession)this).GetMaxCount() * ((InteractiveSession)this).TimeoutMilliseconds;
			int protocols = 0;
			int enabledProtocols = GetSslEnabledProtocols();

			// Each SecurityProtocolType mask is copied only if all its bits are enabled.
			// Enum.IsDefined skips values the runtime lacks. ServicePointManager is process-wide,
			// so this affects other requests in the process.
			if ((enabledProtocols & 48) == 48) { protocols |= 48; }
			if ((enabledProtocols & 192) == 192) { protocols |= 192; }
			if (System.Enum.IsDefined(typeof(System.Net.SecurityProtocolType), 768)) {
				if ((enabledProtocols & 768) == 768) { protocols |= 768; }
			}

			if (System.Enum.IsDefined(typeof(System.Net.SecurityProtocolType), 3072)) {
				if ((enabledProtocols & 3072) == 3072) { protocols |= 3072; }
			}

			if (protocols != 0) {
				System.Net.ServicePointManager.SecurityProtocol = (System.Net.SecurityProtocolType)protocols;
			}

			// The target is rebuilt with an explicit port; path already includes any query.
			string requestUrl = scheme + "://" + host + ":" + port + path;


			System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new System.Uri(requestUrl));

			request.Method = method;
			bool sendAuthorizationHeader = false;
			
			// Mode 2 sends the fixed Authorization value as a raw header.
			if (base.Mode == 2) {
				request.Headers["Authorization"] = authorization;
			}

			// Credentials: default Windows credentials for modes 4 and 5 without a user, a
			// NetworkCredential when a user is set, and otherwise the generated Authorization
			// header is copied later.
			if ((user == null || user.Length == 0) && (base.Mode == 4 || base.Mode == 5)) {
				request.Credentials = System.Net.CredentialCache.DefaultCredentials;
			} else if (user != null && user.Length != 0) {
				request.Credentials = new System.Net.NetworkCredential(user, password, localHostOverride);
			} else if (base.Mode != 2) {
				sendAuthorizationHeader = true;
			}

			request.AllowAutoRedirect = (followRedirects != 0 ? true : false);
			request.SendChunked = useChunkedEncoding;		
			request.KeepAlive = keepAlive;		
			// PreAuthenticate is the inverse of authenticateAfterHeader, matching the
			// PreAuthenticate setting.
			request.PreAuthenticate = (authenticateAfterHeader == false ? true : false);
			if (allowCompression == true) {
				request.AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;
			}

			request.Timeout = (timeout == 0 ? -1 : timeout);
			request.ReadWriteTimeout = (timeout == 0 ? -1 : timeout);
			AttachCertificateValidation(request);
			
			if (contentType != null && contentType.Length > 0) {
				request.ContentType = contentType;
			}
		
			// With write buffering off, HttpWebRequest needs ContentLength or SendChunked; both
			// come from the header copy below and useChunkedEncoding.
			request.AllowWriteStreamBuffering = false;
			
			// Same cookie save and restore as in BuildHttp2Headers, so the parsed header list
			// below still contains the one-shot cookie.
			string pendingCookies = cookieHeader;
			SentRequest = EncodeRequestHeaders(method);
			cookieHeader = pendingCookies;

			// Headers are parsed back out of BuildHeaders and mapped to HttpWebRequest properties
			// where the class needs that. Connection, Host, Proxy-Authorization and
			// Transfer-Encoding are left to the platform.
			AttributeList requestHeaders = new AttributeList();
			HeaderParser.J(requestHeaders, BuildHeaders(method, false));
			foreach (MimeHeader header in requestHeaders) {
				switch (header.GetName()) {
					case "Accept":
						request.Accept = header.GetValue();
						break;
					case "Authorization":
						if (sendAuthorizationHeader) {
							request.Headers[header.GetName()] = header.GetValue();
						}
						break;
					case "Connection":
					case "Host":
					case "Proxy-Authorization":
					case "Transfer-Encoding":
						continue;

					case "Content-Type":
						request.ContentType = header.GetValue();
						break;

					case "Content-Length":
						request.ContentLength = Int64.Parse(header.GetValue());
						break;

					case "If-Modified-Since":
						// DateTime.Parse throws on a value it cannot read.
						request.IfModifiedSince = DateTime.Parse(header.GetValue());
						break;

					case "Referer":
						request.Referer = header.GetValue();
						break;

					case "User-Agent":
						request.UserAgent = header.GetValue();
						break;

					default:
						request.Headers[header.GetName()] = header.GetValue();
						break;
				}

			}
			
			// set up proxy
			bool proxySet = false;
			// Proxy choice: auto-detect uses the system default. Firewall types 1, 4 and 5 become
			// a WebProxy with the given credentials or default ones, and any other nonzero type is
			// error 118.
			if (firewallSettings.GetAutoDetect()) {
				request.Proxy = System.Net.WebProxy.GetDefaultProxy();
				proxySet = true;
			} else {
				switch (firewallSettings.GetProxyType()) {
					case 5:
					case 4:
					case 1:
						request.Proxy = new System.Net.WebProxy(firewallSettings.GetHost(), firewallSettings.GetPort());
						proxySet = true;
						if (firewallSettings.GetUser() != null && firewallSettings.GetUser().Length > 0) {
							request.Proxy.Credentials = new System.Net.NetworkCredential(firewallSettings.GetUser(), firewallSettings.GetPassword());
						} else {
							request.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
						}
						break;

					case 0:
						break;
					default:
						throw new TlsException(118, "Only HTTP/NTLM/NEGOTIATE firewall tunnels are support with platform client.");
				}
			}

			// Without a firewall proxy, ProxySettings decides: system default when enabled, or an
			// explicit host and port.
			if (proxySet == false) {
				if (ProxySettings.IsEnabled()) {
					request.Proxy = System.Net.WebProxy.GetDefaultProxy();
				} else if (StringUtil.fY(ProxySettings.Host()) == false) {
					request.Proxy = new System.Net.WebProxy(ProxySettings.Host(), ProxySettings.ChunkSize());
					if (StringUtil.fY(ProxySettings.UserName()) == false) {
						request.Proxy.Credentials = new System.Net.NetworkCredential(ProxySettings.UserName(), ProxySettings.Password());
					} else {
						request.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
					}
				}
			}
		
			// write data
			System.IAsyncResult asyncResult = null;

			// Shared completion flag: OnAsyncComplete sets it and the loops below poll it. It is
			// reset before the second wait.
			ToggleFlag completed = new ToggleFlag();

			if (sendBody) {
				System.IO.Stream requestStream = null;
				
				try {
					asyncResult = request.BeginGetRequestStream(OnAsyncComplete, completed);
		
					while (completed.Enabled == false) {
						CheckInterrupted(request);
						WaitForTimeout();
					}
		
					requestStream = request.EndGetRequestStream(asyncResult);
					Js(null);
				} catch (System.Net.WebException ex) {
					TlsException error = new TlsException(ex, 151, "Cannot get HTTP request stream: " + TlsException.V(ex));
					Js(error);
					throw error;
				}
		
				using (requestStream) {
					System.IO.Stream upload = (System.IO.Stream)base.sourceStream;
					bool closeUpload = base.closeStreamAfterTransfer;
					string uploadName = "UploadStream";

					if (upload == null && base.sourcePath != null && base.sourcePath.Length > 0) {
						try {
							upload = new System.IO.FileStream(base.sourcePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
							uploadName = "AttachedFile";
							closeUpload = true;
						} catch (System.IO.IOException ex) {
							throw new TlsException(ex, 151, "Cannot open AttachedFile: " + TlsException.V(ex));
						}
					}
		
		
					// bytesReceived is reused as the upload counter. chunks[0].W holds the upload
					// total (post data plus stream length) for percentage events.
					bytesReceived = 0L;
					chunks[0].W = 0L;
					if (postData != null) {
						chunks[0].W += postData.Length;
					}
		
					if (upload != null) {
						chunks[0].W += upload.Length;
					}
		
					if (chunks[0].W > 0L || alwaysFireStartTransfer == true) {
						OnProgress(0);
					}
		
					// Post data goes out in blocks of at most 4096 bytes; 10000 bytes are sent as
					// 4096, 4096 and 1808, with a packet event after each.
					if (postData != null) {
						try {
							int remaining = postData.Length;
							int offset = 0;
							int count = Math.Min(remaining, 4096);
							while (count > 0) {
								CheckInterrupted(request);
								requestStream.Write(postData, offset, count);
								if (RequestRecorder != null) {
									RequestRecorder.x(postData, offset, count);
								}
		
								bytesReceived += count;
								OnPacket(0, bytesReceived, postData);
								remaining -= count;
								offset += count;
								count = Math.Min(remaining, 4096);
							}
						} catch (System.IO.IOException ex) {
							throw new TlsException(ex, 151, "Cannot upload data: " + TlsException.V(ex));
						}
					}
		
					// The stream is read to its end in 4096-byte blocks. It is closed afterwards
					// only when it is owned: a file opened here, or a stream with
					// closeStreamAfterTransfer.
					if (upload != null) {
						try {
							int read = 0;
							byte[] buffer = new byte[4096];
							while ((read = upload.Read(buffer, 0, buffer.Length)) > 0) {
								CheckInterrupted(request);
								requestStream.Write(buffer, 0, read);
								if (RequestRecorder != null) {
									RequestRecorder.x(buffer, 0, read);
								}
		
								bytesReceived += read;
								HandlePacket(0, bytesReceived, buffer, 0, read);
							}
						} catch (System.IO.IOException ex) {
							throw new TlsException(ex, 151, "Cannot upload " + uploadName + ": " + TlsException.V(ex));
						} finally {
							if (closeUpload) {
								upload.Close();
							}
						}
					}
		
					if (chunks[0].W > 0L || alwaysFireStartTransfer == true) {
						OnClosed(0);
					}
				}
	    	} else if (alwaysFireStartTransfer == true) {
				OnProgress(0);
				OnClosed(0);
			}

			
			// read reply
			int statusCode = 0;
			string statusText = "";

			// Reused for the response wait after the upload wait has already set it.
			completed.Enabled = false;
			System.Net.HttpWebResponse response = null;
			TlsException failure = null;
			try {
				asyncResult = request.BeginGetResponse(OnAsyncComplete, completed);
				
				while (completed.Enabled == false) {
					CheckInterrupted(request);
					WaitForTimeout();
				}
		
				response = (System.Net.HttpWebResponse)request.EndGetResponse(asyncResult);
			} catch (System.Net.WebException ex) {
				// Error statuses raise WebException while ex.Response still holds the reply, so it
				// is processed like a success. Only a missing response becomes a failure.
				if (ex.Response != null) {
					response = (System.Net.HttpWebResponse)ex.Response;
				} else {
					failure = new TlsException(ex, 151, "Cannot retrieve HTTP response: " + TlsException.V(ex));
				}
			} catch (TlsException ex) {
				failure = ex;
			} catch (Exception ex) {
				failure = new TlsException(ex, 151, "Cannot retrieve HTTP response: " + TlsException.V(ex));
			}

			if (!sendBody) {
				Js(failure);
			}

			if (failure != null) {
				throw failure;
			}

			// The status line is synthesised with the requested httpVersion, since only code and
			// description are taken from the response.
			using (response) {
				statusCode = (int)response.StatusCode;
				statusText = response.StatusDescription;
				OnStatusLine(this.GetHttpVersion(), statusCode, statusText);
				statusLine = "HTTP/" + this.GetHttpVersion() + " " + statusCode + " " + statusText;
				requestHeaders.Clear();
				transferredHeaders.A();
				// Every header value is recorded and processed, so cookies, redirects and
				// challenges work as in the socket path.
				foreach (string name in response.Headers.Keys) {
					string[] values = response.Headers.GetValues(name);
					for (int index = 0; index < values.Length; index++) {
						string value = values[index];
						transferredHeaders.y(StringUtil.MJ(name + ": " + value + "\r\n", ((SynchronizedComponent)this).State.Q()));
						ProcessResponseHeader(name, value);

					}
					
				}
	
				try {
					using (System.IO.Stream responseStream = response.GetResponseStream()) {
						base.GetRecordFile();
						transferredData.U();
						// When GetCharset() is true, the body goes to the destination (opened at
						// the append offset when a path is set); otherwise it is buffered.
						if (GetCharset() == true) {
							bodyReadMode = 2;
							if (destinationPath != null && destinationPath.Length > 0) {
	        					OpenDestination(GetAppendOffset());
							}

						} else {
							bodyReadMode = 1;
						}
				
						int read = 0;
						byte[] buffer = new byte[4096];
						OnProgress(1);
						while ((read = responseStream.Read(buffer, 0, buffer.Length)) > 0) {
							CheckInterrupted(request);
							bytesTransferred += read;
				
							if (bodyReadMode == 1) {
								int stored = read;
								if (transferredDataLimit > 0L) {
									// Stored bytes are capped at transferredDataLimit; the packet
									// event still receives a copy of the whole block.
									stored = Math.Min(stored, (int)(transferredDataLimit - transferredData.h()));
								}
					
								if (stored > 0) {
									transferredData.x(buffer, 0, stored);
								}

								OnPacket(1, bytesTransferred, StringUtil.L(buffer, 0, read));
							} else if (bodyReadMode == 2) {
								try {
									WriteData(buffer, 0, read, SynchronizedComponent.EmptyBytes);
									OnPacket(1, bytesTransferred, SynchronizedComponent.EmptyBytes);
								} catch (TlsException ex) {
									failure = ex;
									bodyReadMode = 0;
									SetError(failure);
									ReportError(failure);
								}

							}

						}

						OnClosed(1);
					}

					Ja(null);
				} catch (Exception ex) {
					failure = new TlsException(ex, separateHttpErrors ? 163 : 151, "HTTP protocol error. Cannot read reply: " + TlsException.V(ex));
					Ja(failure);
					throw failure;
				} finally {
					// Runs even when the body read failed, so non-2xx replies still raise their
					// protocol error.
					CheckResponseStatus();
				}
				
			}

		}

		/// <summary>
		/// Looks up HttpWebRequest.ServerCertificateValidationCallback once by reflection and, if
		/// present, routes certificate checks to ValidateServerCertificate. Without it, no
		/// certificate event is raised.
		/// </summary>
		private void AttachCertificateValidation(System.Net.HttpWebRequest request) {
			if (certCallbackChecked == false) {
				certCallbackChecked = true;
				certCallbackProperty = typeof(System.Net.HttpWebRequest).GetProperty("ServerCertificateValidationCallback");
			}

			if (certCallbackProperty != null) {
				certCallbackProperty.SetValue(request, new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate), null);
				OnTextReceived(".NET 4.5 or higher is present on this system. The SSLServerAuthentication event will be fired.");
			} else {
				OnTextReceived(".NET 4.5 or higher is not present on this system. The SSLServerAuthentication event will not be fired.");
			}
		}

		/// <summary>
		/// Starts with accepted set to whether the platform found no policy errors, then lets the
		/// event handler change it through the array. The lock serialises the event with other work
		/// on SyncRoot.
		/// </summary>
		private bool ValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors) {
			bool[] accepted = new bool[1] {errors == System.Net.Security.SslPolicyErrors.None};
			lock (((SynchronizedComponent)this).SyncRoot) {
				OnDataReceived(certificate.GetRawCertData(), certificate.Subject, certificate.Issuer, "SslPolicyErrors." + errors.ToString(), accepted);
			}

			bool result = accepted[0];
			return result;
		}

		private void CheckInterrupted(System.Net.HttpWebRequest request) {
			if (interrupted == true) {
				// Aborting makes the pending Begin/End call fail, which the callers turn into a
				// TlsException.
				request.Abort();
				((SynchronizedComponent)this).GetOaepParams();
			}
		}

		/// <summary>
		/// Runs on completion of either async call and releases the polling loop.
		/// </summary>
		private void OnAsyncComplete(System.IAsyncResult result) {
			ToggleFlag completed = result.AsyncState as ToggleFlag;
			completed.Enabled = true;
		}

		/// <summary>
		/// Entry point for one request attempt. It validates the version, starts
		/// negotiatedHttpVersion equal to it, clears SSL session info for a fresh connection, and
		/// dispatches to the HTTP/2 or HTTP/1 path.
		/// </summary>
		protected internal void ExecuteRequest(string method, bool sendBody) {
			ValidateHttpVersion(httpVersion);
			LogMessage("HTTP Method: " + method, "Info");
			LogMessage("HTTP Version: " + httpVersion, "Info");
			negotiatedHttpVersion = httpVersion;
				
			if (IsConnected() == false) {
				base.SetSslSessionInfo("");
			}

			LogVerbose("UsePlatformHTTPClient: " + usePlatformClient, "Info");
			LogVerbose("UseInternalSecurityAPI: " + ((SynchronizedComponent)this).HasPendingWork(), "Info");

			if (httpVersion.Equals("2.0")) {
				ExecuteHttp2Request(method, sendBody);
			} else {
				ExecuteHttp1Request(method, sendBody);
			}
		}

		/// <summary>
		/// Sends one HTTP/1.x request over the socket and reads the reply. Headers go first, then
		/// post data, the source stream or the source file, and, for chunked uploads, a zero chunk.
		/// ReadResponse always runs in finally, so a reply is read even after a failed upload.
		/// </summary>
		protected internal void ExecuteHttp1Request(string method, bool sendBody) {
			// Clears the download total that Content-Length later fills for percentage events.
			chunks[1].W = 0L;
			statusLine = "";	
			wwwAuthenticate = "";
			proxyAuthenticate = "";
			ResponseHeaders.Clear();
			transferredHeaders.A();
			Exception failure;
			long uploadSize;
			// Routing is resolved only for a new connection; a kept-alive socket reuses the
			// earlier routing.
			if (IsConnected() == false) {
				PrepareConnection(method);
			}

			if (overrideMethod.Length > 0) {
				method = overrideMethod;
			}

			if (usePlatformClient == true) {
				interrupted = false;
				this.ExecutePlatformRequest(method, sendBody);
				return;
			}

			if (IsConnected() == false) {
				this.GetForceDisconnect();
			}

			// Headers are encoded once here; in log output the Authorization values are masked.
			SentRequest = EncodeRequestHeaders(method);
			LogVerbose("Sending Headers", "Info");
			if (logLevel >= 3) {
				LogVerbose(MaskSecureHeaders(StringUtil.fn(SentRequest), "Authorization,Proxy-Authorization"), "RequestHeaders");
			}

			failure = null;
			try {
				base.s(SentRequest, 1);
				if (useChunkedEncoding == true) {
					// Set for the chunked upload and cleared in finally.
					SetDoNotResolve(true);
				}

				uploadSize = 0L;
				if (sendBody == true && this.ShouldSendBody()) {
					uploadSize = GetCharsetMode() + postData.Length;
				}

				// A body is sent when the combined size is positive, or for chunked uploads even
				// with unknown size.
				if (uploadSize > 0L || (useChunkedEncoding == true && sendBody == true && this.ShouldSendBody())) {
					LogMessage("Upload Size: " + uploadSize, "Info");
					chunks[0].W = uploadSize;
					bytesReceived = 0L;
					if (redirectLocation.Length == 0 || alwaysFireStartTransfer == true) {
						OnProgress(0);
					}

					if (postData.Length > 0) {
						LogMessage("Preparing PostData", "Info");
						SendBody(new ByteArrayStream(postData), "PostData", true);
					}

					if (base.sourceStream != null) {
						SendBody(base.sourceStream, "UploadStream", base.closeStreamAfterTransfer);
						if (base.closeStreamAfterTransfer == true) {
							// An owned stream is closed after the upload and forgotten, so a retry
							// or redirect does not reuse it.
							base.sourceStream = null;
						}
					} else if (base.sourcePath != null && base.sourcePath.Length > 0) {
						try {
							SendBody((StreamWrapper2)new StreamWrapper((System.IO.Stream)(StreamWrapper2)new FileContentStream(base.sourcePath)), "AttachedFile", true);
						} catch (System.IO.IOException ex) {
							throw new TlsException(ex, 151, "Cannot open AttachedFile: " + TlsException.V(ex));
						}
					}


					if (useChunkedEncoding == true) {
						// The zero-size chunk and blank line end a chunked body.
						SendEncodedText("0\r\n\r\n", 1);
						LogMessage("Sending Chunk: 0\r\n\r\n", "Info");
					}

					if (redirectLocation.Length == 0 || alwaysFireStartTransfer == true) {
						OnClosed(0);
					}
				} else if (alwaysFireStartTransfer == true) {
					OnProgress(0);
					OnClosed(0);
				}

				LogMessage("Request Sent", "Info");
			} catch (Exception ex) {
				failure = ex;
			} finally {
				ReadResponse(failure);
				SetDoNotResolve(false);
			}

			if (failure != null) {
				throw new TlsException(failure);
			}
		}

		/// <summary>
		/// Sends one request over HTTP/2. A new connection is opened with ALPN; without h2 it falls
		/// back to HTTP/1.1 over TLS or fails. It writes the preface once, opens a stream with the
		/// header list, sends the body as data frames, and waits for HandleEvent to report stream
		/// end.
		/// </summary>
		protected internal void ExecuteHttp2Request(string method, bool sendBody) {
			ResponseHeaders.Clear();
			transferredHeaders.A();
			bool h2Supported;
			string[] protocols;

			if (IsConnected() == false) {
				PrepareConnection(method);
			}

			if (overrideMethod.Length > 0) {
				method = overrideMethod;
			}

			// Flag 4 is raised in PendingFlags only for the connect when TlsSession2 lacks ALPN
			// support, and cleared in finally.
			if (IsConnected() == false) {
				if (!TlsSession2.SupportsAlpn) {
					PendingFlags |= 4;
				}

				try {
					GetForceDisconnect();
					if (keepAlive) {
						http2.Reset();
					}

				} finally {
					PendingFlags &= ~4;
				}
				
			}

			h2Supported = false;

			// ALPN protocols come back as a comma-separated string; only an exact "h2" entry
			// counts.
			if (UpdateLastActivity().Length > 0) {
				LogMessage("Received ALPN: " + UpdateLastActivity(), "Info");
				protocols = StringUtil.z(UpdateLastActivity(), ",");
				for (int index = 0; index < protocols.Length; index++) {
					if (protocols[index].Equals("h2")) {
						h2Supported = true;
						break;
					}
				}
			}

			// Fallback needs allowHttpFallback and TLS; plain-text URLs have no HTTP/2 path here.
			// Setting negotiatedHttpVersion to "1.1" sends the reply through FireDataIn's HTTP/1
			// parser.
			if (h2Supported == false) {
				if (allowHttpFallback == false) {
					throw new TlsException(161, "Server does not support HTTP/2 and AllowHTTPFallback is False.");
				}

				if (IsSslModeSet() == true) {
					OnTextReceived("Server does not support ALPN protocol h2. Falling back to HTTP/1.1");
				} else {
					throw new TlsException(161, "Plaintext URLs are not supported over HTTP/2.");
				}

				negotiatedHttpVersion = "1.1";
				ExecuteHttp1Request(method, sendBody);
				return;
			}

			((SecureSocketClient)this).SetAbsoluteTimeout(false);
			// No line terminator, so incoming frames are passed on as raw blocks.
			base.SetOutboundData(SynchronizedComponent.EmptyBytes);
			bool hasBody = false;
			try {
				if (http2.IsPrefaceSent() == false) {
					http2.SendPreface();
				}

				if (useChunkedEncoding == true) {
					SetDoNotResolve(true);
				}

				long uploadSize = 0L;
				if (sendBody == true && this.ShouldSendBody()) {
					uploadSize = GetCharsetMode() + postData.Length;
				}

				AttributeList headers = BuildHttp2Headers(method);
				// A stream carries body frames when the size is positive or a chunked upload has a
				// source stream. Otherwise OpenStream gets true and the stream ends with the
				// headers.
				hasBody = uploadSize > 0L || useChunkedEncoding == true && base.sourceStream != null;
				http2.OpenStream(headers, hasBody == false);

				if (hasBody == true) {
					LogMessage("Upload Size: " + uploadSize, "Info");
					chunks[0].W = uploadSize;
					bytesReceived = 0L;
					if (redirectLocation.Length == 0 || alwaysFireStartTransfer == true) {
						OnProgress(0);
					}

					if (postData.Length > 0) {
						LogMessage("Preparing PostData", "Info");
						SendHttp2Body((StreamWrapper2)new ByteArrayStream(postData), "PostData", true);
					}

					if (base.sourceStream != null) {
						SendHttp2Body(base.sourceStream, "UploadStream", base.closeStreamAfterTransfer);
						if (base.closeStreamAfterTransfer == true) {
							base.sourceStream = null;
						}

					} else if (base.sourcePath != null && base.sourcePath.Length > 0) {
						try {
							SendHttp2Body((StreamWrapper2)new StreamWrapper((System.IO.Stream)(StreamWrapper2)new FileContentStream(base.sourcePath)), "AttachedFile", true);
						} catch (System.IO.IOException ex) {
							throw new TlsException(ex, 151, "Cannot open AttachedFile: " + TlsException.V(ex));
						}
					}

					// An empty final call closes the request side of the stream after the last
					// body frame.
					http2.ReceiveData(null, 0, 0, true);
				} else if (alwaysFireStartTransfer == true) {
					OnProgress(0);
				}

				LogMessage("Request Sent", "Info");
				SetReadEnabled(true);
				// Body and headers arrive through HandleEvent; type 3 sets phase 4 and ends this
				// wait.
				while (IsConnected() == true && responsePhase != 4) {
					WaitForTimeout();
				}
			} catch (Exception ex) {
				throw new TlsException(ex);	
			}

			try {
				http2.EndStream();
				if (keepAlive == false) {
					http2.Reset();
				}

				CheckResponseStatus();
			} finally {
				// && binds first: the upload end event fires for a body sent without a redirect,
				// or always with alwaysFireStartTransfer.
				if (hasBody == true && redirectLocation.Length == 0 || alwaysFireStartTransfer == true) {
					OnClosed(0);
				}

			}
		}

		/// <summary>
		/// Copies a body source to the socket. Buffers are chunkSize bytes for chunked uploads and
		/// 8192 otherwise. In chunked mode each block is framed by a StringUtil.fD(read) size line
		/// and a CRLF. Errors become code 151 naming the source, and an owned source is closed in
		/// finally, with close errors ignored.
		/// </summary>
		private void SendBody(StreamWrapper2 source, string sourceName, bool closeSource) {
			int read;
			byte[] buffer;
			string message;
			try {
				read = 0;
				buffer = null;
				if (useChunkedEncoding == true && chunkSize > 0) {
					buffer = new byte[chunkSize];
				} else {
					buffer = new byte[8192];
				}

				LogMessage("Sending Body: ", "Info");
				while ((read = source.ReadChunk(buffer, 0, buffer.Length)) > 0) {
					if (useChunkedEncoding == true) {
						if (logLevel >= 3) {
							LogVerbose(StringUtil.fD(read) + "\r\n", "RequestBody");
						}

						SendEncodedText(StringUtil.fD(read) + "\r\n", 1);
					}

					if (logLevel >= 3) {
						LogVerbose(StringUtil.iO(buffer, 0, read), "RequestBody");
					}

					U(buffer, 0, read, 2);
					if (useChunkedEncoding == true) {
						if (logLevel >= 3) {
							LogVerbose("\r\n", "RequestBody");
						}

						base.s(SynchronizedComponent.CrLf, 1);
					}

				}
			} catch (Exception ex) {
				message = "Cannot upload " + sourceName + ": " + TlsException.V(ex);
				throw new TlsException(ex, 151, message);
			} finally {
				if (closeSource == true) {
					try {
						source.CloseStream();
					} catch (System.IO.IOException) {
					}
				}
			}
		}

		/// <summary>
		/// HTTP/2 counterpart of SendBody: each read fills at most one maximum-size frame and is
		/// passed on as non-final data. The caller ends the stream afterwards.
		/// </summary>
		private void SendHttp2Body(StreamWrapper2 source, string sourceName, bool closeSource) {
			int read;
			byte[] buffer;
			string message;
			try {
				LogMessage("Sending Body: ", "Info");
				read = 0;
				buffer = null;
				buffer = new byte[http2.GetMaxFrameSize()];
				while ((read = source.ReadChunk(buffer, 0, buffer.Length)) > 0) {
					if (logLevel >= 3) {
						LogVerbose(StringUtil.fw(StringUtil.Q(8, buffer, 0, read, true)), "RequestBody");
					}

					http2.ReceiveData(buffer, 0, read, false);
				}
			} catch (Exception ex) {
				message = "Cannot upload " + sourceName + ": " + TlsException.V(ex);
				throw new TlsException(ex, 151, message);
			} finally {
				if (closeSource == true) {
					try {
						source.CloseStream();
					} catch (System.IO.IOException) {
					}
				}
			}
		}

		/// <summary>
		/// Returns the second whitespace token of a status line: "HTTP/1.1 404 Not Found" gives
		/// "404". A line without it raises error 151, or 163 with separateHttpErrors, quoting the
		/// line.
		/// </summary>
		protected internal string ParseStatusCode(string line) {
			try {
				Tokenizer2 tokens = new Tokenizer2(line);
				tokens.c();
				return tokens.c();
			} catch (Exception) {
				string message = "Http protocol error. Cannot parse status line";
				if (line != null) {
					message = message + " \"" + line + "\"";
				}

				message += ".";

				throw new TlsException(separateHttpErrors ? 163 : 151, message);
			}
		}

		/// <summary>
		/// Returns everything after the code and one space: "HTTP/1.1 404 Not Found" gives "Not
		/// Found". Any failure gives "".
		/// </summary>
		protected internal string ParseStatusText(string line) {
			try {
				Tokenizer2 tokens = new Tokenizer2(line);
				tokens.c();
				string code = tokens.c();
				return StringUtil.MR(line, line.IndexOf(code) + code.Length + 1);
			} catch (Exception) {
				return "";
			}
		}

		/// <summary>
		/// Reads the HTTP/1.x reply after a request: status line, header block (repeated past 1xx
		/// interim replies), then waits until FireDataIn marks the body done. It raises a pending
		/// error or the held upload failure, then applies CheckResponseStatus.
		/// </summary>
		private void ReadResponse(Exception failure) {
			try {
				dir.Rn(true);
				// Starts in line mode with no size limit, so the status line and headers arrive as
				// separate lines.
				responsePhase = 0;
				SetContentReadLimit(true, 0L);
				// FireDataIn resets the phase to 0 after a 1xx header block, so this loop reads
				// the next status line.
				while (IsConnected() == true && responsePhase == 0) {
					LogMessage("Response Received", "Info");
					statusLine = L(0, ((SecureSocketClient)this).GetSynchronizeEvents());
					try {
						string code = ParseStatusCode(statusLine);
						string text = ParseStatusText(statusLine);
						OnStatusLine(this.GetHttpVersion(), Int32.Parse(code.Trim()), text);
						LogMessage("Status Line: " + statusLine, "Info");
					} catch (Exception) {
						// A status line that cannot be parsed is treated as the start of the body:
						// the line plus CRLF is fed in as data, the rest is read raw until the
						// body ends, and then the parse error is raised.
						responsePhase = 2;
						bodyReadMode = 1;
						((SecureSocketClient)this).SetAbsoluteTimeout(false);
						FireDataIn(StringUtil.MJ(statusLine + "\r\n", ((SecureSocketClient)this).GetSynchronizeEvents()), false);
						base.SetOutboundData(SynchronizedComponent.EmptyBytes);
						SetReadEnabled(true);
						while (IsConnected() == true && responsePhase == 2) {
							WaitForTimeout();
						}

						throw new TlsException(separateHttpErrors ? 163 : 151, "Http protocol error. Cannot parse response code in \"" + resultText + "\".");
					}

					statusLine = resultText;
					transferredHeaders.A();
					ResponseHeaders.Clear();
					responsePhase = 1;
					SetReadEnabled(true);
					while (IsConnected() == true && responsePhase == 1) {
						WaitForTimeout();
					}

				}

				// A server error recorded during reading is raised only when the upload succeeded;
				// otherwise the upload failure takes precedence below.
				if (failure == null && PendingError != null) {
					throw PendingError;
				}

				// HEAD (operation 3) stops at the body phase because no body follows its headers.
				while (IsConnected() == true) {
					if (responsePhase == 3 || (operation == 3 && responsePhase == 2)) {
						break;
					} else {
						WaitForTimeout();
					}
				}

				LogMessage("Transfer Complete", "Info");
				LogInfo("Response: " + statusLine + ", " + bytesTransferred + " Bytes Transferred");
				// An upload failure is rethrown only when no status line came back; with a reply,
				// the status decides the outcome.
				if (failure != null && StringUtil.fY(statusLine)) {
					throw new TlsException(failure);
				}

				CheckResponseStatus();
			} finally {
				SetReadEnabled(false);
				dir.Rn(false);
				int statusCode = -1;
				try {
					statusCode = Int32.Parse(ParseStatusCode(statusLine).Trim());
				} catch (Exception) {
				}

				// 401 and 407 replies get an end-of-download event here when no redirect is
				// pending.
				if ((statusCode == 401 || statusCode == 407) && redirectLocation.Length == 0) {
					OnClosed(1);
				}

			}

			// Also reached for 401 and 407 when no exception escaped the try block.
			if (redirectLocation.Length == 0) {
				OnClosed(1);
			}
			
		}

		/// <summary>
		/// Turns the reply status into exceptions that ExecuteOperation acts on: 160 for a
		/// challenge the configured mode cannot answer, 151 for a Range request not answered with
		/// 206, and 157 or 151 for other non-2xx statuses except 101. 303, or 302 with
		/// getOn302Redirect, first switches the operation to GET and drops the body.
		/// </summary>
		private void CheckResponseStatus() {
			string code = ParseStatusCode(statusLine);
			if (wwwAuthenticate.Length > 0 && base.Mode == 3) {
				throw new TlsException(160, "Server requires authentication and AuthScheme was set to authNone.");
			}

			if (proxyAuthenticate.Length > 0 && ProxySettings.SchemeCode() == 3) {
				throw new TlsException(160, "Server requires proxy authentication and proxy AuthScheme was set to authNone.");
			}

			if (range.Length > 0 && code.Equals("206") == false) {
				string message = "HTTP protocol error. " + code + " " + ParseStatusText(statusLine);
				throw new TlsException(151, message);
			}

			if (code.StartsWith("2") == false && code.Equals("101") == false) {
				if ((operation == 1 || operation == 3) && (code.Equals("304") || code.Equals("305"))) {
					redirectLocation = "";
				}

				// && binds first: 303 always qualifies, 302 only with getOn302Redirect. Closing
				// and dropping the stream keeps the redirected GET from sending a body.
				if (code.Equals("303") || code.Equals("302") && getOn302Redirect) {
					operation = 1;
					postData = SynchronizedComponent.EmptyBytes;
					if (base.closeStreamAfterTransfer == true && base.sourceStream != null) {
						try {
							base.sourceStream.CloseStream();
						} catch (System.IO.IOException) {
						}
					}

					base.sourceStream = null;
				}

				string message = "HTTP protocol error. " + StringUtil.MR(statusLine, statusLine.IndexOf(' ') + 1) + ".";
				if (code.Equals("407")) {
					throw new TlsException(157, "Proxy error: " + message);
				}

				throw new TlsException(151, message);
			}

		}

		/// <summary>
		/// Parses a non-negative length in base 10 (Content-Length) or 16 (chunk size): "1a3f" in
		/// base 16 gives 6719. A negative or unparsable value is error 151.
		/// </summary>
		private long ParseLength(string text, int radix) {
			long value;
			try {
				value = radix != 10 ? Convert.ToInt64(text, radix) : Int64.Parse(text);
				if (value >= 0L) {
					return value;
				}
			} catch (Exception) {
			}

			string message = "HTTP protocol error. Value " + text + " not valid.";
			throw new TlsException(151, message);
		}

		/// <summary>
		/// Any challenge keeps the connection for the handshake. For NTLM and Negotiate it splits
		/// "Negotiate abc" into ntlmScheme "Negotiate" and authChallenge "abc"; a challenge without
		/// a token leaves authChallenge empty.
		/// </summary>
		private void ParseAuthChallenge(string challenge) {
			if (challenge.Length == 0) {
				return;
			}

			keepConnectionForAuth = true;
			string lower = challenge.ToLower();
			if (lower.StartsWith("ntlm") || lower.StartsWith("negotiate")) {
				Tokenizer2 tokens = new Tokenizer2(challenge);
				ntlmScheme = tokens.c();
				if (tokens.D()) {
					authChallenge = tokens.c();
				} else {
					authChallenge = "";
				}

			}
		}

		/// <summary>
		/// Handles one response header. It always stores it via AddHeader, then acts on the
		/// lowercased name: HTTP/2 status, redirect target, auth challenges, compression, length
		/// and chunking, content type and cookies. A later matching challenge header replaces an
		/// earlier one.
		/// </summary>
		private void ProcessResponseHeader(string name, string value) {
			AddHeader(name, value);
			name = name.ToLower();
			// The HTTP/2 :status pseudo-header builds an HTTP/1-style status line, so later code
			// parses it the same way.
			if (name.Equals(":status")) {
				int code = Int32.Parse(value.Trim());
				string text = StatusCodeText.V(code);
				statusLine = "HTTP/" + this.GetHttpVersion() + " " + value + " " + text;
				OnStatusLine(this.GetHttpVersion(), code, text);
			} else if (name.StartsWith("location") && followRedirects != 0) {
				try {
					if (ParseStatusCode(statusLine).StartsWith("3")) {
						redirectLocation = value;
					}

				} catch (TlsException) {
				}

			} else if (name.StartsWith("www-authenticate")) {
				string lower = value.ToLower();
				// A server challenge is kept only if its scheme matches the auth mode, or mode 7,
				// which takes Basic, Digest, NTLM or Negotiate. Digest challenges go to the digest
				// client instead of ParseAuthChallenge.
				if ((base.Mode == 7 || base.Mode == 0) && lower.IndexOf("basic") > -1) {
					wwwAuthenticate = value;
					ParseAuthChallenge(wwwAuthenticate);
				} else if ((base.Mode == 7 || base.Mode == 1) && lower.IndexOf("digest") > -1) {
					wwwAuthenticate = value;
					digest.e(wwwAuthenticate);
				} else if ((base.Mode == 7 || base.Mode == 4) && lower.IndexOf("ntlm") > -1) {
					wwwAuthenticate = value;
					ParseAuthChallenge(wwwAuthenticate);
				} else if ((base.Mode == 7 || base.Mode == 5) && lower.IndexOf("negotiate") > -1) {
					wwwAuthenticate = value;
					ParseAuthChallenge(wwwAuthenticate);
				} else if (allowNtlmFallback == true && base.Mode == 5 && StringUtil.fY(wwwAuthenticate) == true && lower.IndexOf("ntlm") > -1) {
					wwwAuthenticate = value;
					if (authorization.ToLower().StartsWith("negotiate")) {
						authorization = "";
					}

					ParseAuthChallenge(wwwAuthenticate);
				}

			} else if (name.StartsWith("proxy-authenticate")) {
				int proxyAuthScheme = ProxySettings.SchemeCode();
				string lower = value.ToLower();
				// Proxy challenges follow ProxySettings.SchemeCode the same way, with 6 taking any
				// scheme and 4 taking NTLM or Negotiate.
				if ((proxyAuthScheme == 6 || proxyAuthScheme == 0) && lower.IndexOf("basic") > -1) {
					proxyAuthenticate = value;
					ParseAuthChallenge(proxyAuthenticate);
					return;
				}

				if ((proxyAuthScheme == 6 || proxyAuthScheme == 1) && lower.IndexOf("digest") > -1) {
					proxyAuthenticate = value;
					proxyDigest.e(proxyAuthenticate);
					return;
				}

				if ((proxyAuthScheme == 6 || proxyAuthScheme == 4) && (lower.IndexOf("ntlm") > -1 || lower.IndexOf("negotiate") > -1)) {
					proxyAuthenticate = value;
					ParseAuthChallenge(proxyAuthenticate);
					return;
				}

			} else if (allowCompression && name.StartsWith("content-encoding")) {
				// gzip wins when the header names both, and a matching header sets up a fresh
				// decompressor with a 64 KiB drain buffer.
				if (value.IndexOf("gzip") > -1) {
					compressionType = StatusCodes.v;
				} else if (value.IndexOf("deflate") > -1) {
					compressionType = StatusCodes.u;
				}

				if (compressionType != -1) {
					decompressor = new GzipDecompressor();
					decompressed = new ByteBuffer2();
					decompressBuffer = new byte[65536];
					gzipHeaderParsed = false;
				}

			} else if (name.StartsWith("content-length") && lengthMode == 0) {
				// Only the first Content-Length is used. A bad value is reported, the connection
				// is dropped and the error is stored instead of being thrown.
				try {
					remainingLength = ParseLength(value.Trim(), 10);
					chunks[1].W = remainingLength;
					lengthMode = 1;
				} catch (TlsException ex) {
					ReportError(ex);
					try {
						Connect(false);
					} catch (TlsException) {
					}

					SetError(ex);
				}

			} else if (name.StartsWith("transfer-encoding")) {
				// Chunked transfer takes over from any Content-Length seen.
				if (StringUtil.MF(value.Trim(), "chunked")) {
					lengthMode = 2;
				}

			} else if (name.StartsWith("content-type")) {
				int separator = value.IndexOf(";");
				if (separator == -1) {
					separator = value.Length;
				}

				returnedContentType = StringUtil.iL(value, 0, separator);
			} else if (name.StartsWith("set-cookie")) {
				Cookie2 cookie = Cookie2.B(value);
				if (cookie != null) {
					AddCookie(cookie);
				}

			}
		}

		/// <summary>
		/// Receives socket data from the base class, as whole lines (isLine) in line mode or raw
		/// blocks otherwise. Depending on responsePhase it parses headers, chooses the body
		/// destination and read limit, decodes chunk framing, decompresses, and stores or writes
		/// body bytes. With reduceMemoryAllocation the valid length is dkv rather than data.Length.
		/// </summary>
		public override void FireDataIn(byte[] data, bool isLine) {
			int length = reduceMemoryAllocation ? dkv : data.Length;
			// When HTTP/2 was both requested and negotiated, every byte goes to the frame parser.
			if (httpVersion.Equals("2.0") == true && negotiatedHttpVersion.Equals("2.0") == true) {
				http2.SendStreamData(data, length, isLine);
				return;
			}

			switch (responsePhase) {
				case 1:
					{
						// A non-empty line in the header phase is one header, recorded raw and
						// then processed.
						if (length > 0) {
							transferredHeaders.x(data, 0, length).K(SynchronizedComponent.CrLf);
							string line = StringUtil.ia(data, 0, length);
							string name = HeaderParser.y(line);
							string value = HeaderParser.A(line);
							LogVerbose(line, "ResponseHeaders");
							ProcessResponseHeader(name, value);
							break;
						}

						try {
							// The empty line ends the headers. A 1xx reply other than 101 is
							// interim, so the state returns to phase 0 for the next status line.
							if (statusLine.Length == 0 || (ParseStatusCode(statusLine).StartsWith("1") == true && ParseStatusCode(statusLine).StartsWith("101") == false)) {
								lengthMode = 0;
								responsePhase = 0;
								SetReadEnabled(false);
								return;
							}

						} catch (TlsException ex) {
							ReportError(ex);
						}

						int code = Int32.Parse(ParseStatusCode(statusLine).Trim());
						suppressTransferEvents = (code == 401 || code == 407) && fireTransferForProxyAuthErrors == false;
						// No body follows when Content-Length is 0 or the status is 204, 304 or
						// 101, so the body phase is skipped.
						if (lengthMode == 1 && remainingLength == 0L || (code == 204 || code == 304 || code == 101)) {
							responsePhase = 3;
							SetContentReadLimit(true, 0L);
							break;
						}

						responsePhase = 2;
						if (redirectLocation.Length == 0) {
							bool toFile = GetCharset();
							// The body goes to a file only for 200, 201 or 206, or whenever a
							// Range is set; other replies are buffered.
							if (code != 200 && code != 201 && code != 206 && range.Length == 0) {
								toFile = false;
							}

							if (toFile == true) {
								bodyReadMode = 2;
								if (destinationPath.Length != 0) {
									try {
										OpenDestination(GetAppendOffset());
									} catch (TlsException ex) {
										SetError(ex);
										ReportError(ex);
									}
								}
							} else {
								bodyReadMode = 1;
							}

							OnProgress(1);
						}

						// A known length shorter than the maximum line length is read exactly;
						// otherwise blocks are capped at that maximum. Chunked bodies stay in line
						// mode to read the first size line.
						if (lengthMode != 2) {
							if (lengthMode == 1 && remainingLength < GetMaxLineLength()) {
								SetContentReadLimit(false, remainingLength);
							} else {
								SetContentReadLimit(false, GetMaxLineLength());
							}
						}

						break;
					}

				case 2:
					{
						// In chunked mode, lines are size lines. The empty line after each chunk's
						// data also arrives here with length 0 and is skipped.
						if (lengthMode == 2 && isLine == true) {
							// Read chunk header
							if (length > 0) {
								try {
									string chunkHeader = StringUtil.ia(data, 0, length).Trim();
									if (logLevel >= 3) {
										LogVerbose(chunkHeader, "ResponseBody");
									}

									// Extensions after ';' are ignored: "1f4;name=x" is parsed as
									// 0x1f4 = 500 bytes, and the read limit is set to 500.
									int separator = chunkHeader.IndexOf(";");
									if (separator > 0) {
										chunkHeader = StringUtil.iL(chunkHeader, 0, separator);
									}

									remainingLength = ParseLength(chunkHeader, 16);
									if (remainingLength == 0L) {
										lengthMode = 4;
									} else {
										lengthMode = 3;
										SetContentReadLimit(false, remainingLength);
									}

								} catch (TlsException ex) {
									// A malformed size line drops the connection and stores the
									// error.
									try {
										DoConnect(false, false);
									} catch (TlsException) {
									}

									SetError(ex);
								}

							}
						} else if (lengthMode == 4) {
							// After the zero chunk, non-empty lines are trailers kept as headers
							// without processing, and the empty line ends the body.
							if (length > 0) {
								// Chunk trailer
								transferredHeaders.x(data, 0, length).K(SynchronizedComponent.CrLf);
								string line = StringUtil.ia(data, 0, length);
								string name = HeaderParser.y(line);
								string value = HeaderParser.A(line);
								LogVerbose("Header: " + line, "ResponseHeaders");
								if (redirectLocation.Length == 0) {
									AddHeader(name, value);
								}

							} else {
								// End of chunked transfer
								responsePhase = 3;
							}

						} else {
							if (redirectLocation.Length == 0) {
								// Bytes are counted against remainingLength, which
								// UpdateContentReadLimit checks afterwards.
								int count = length;
								if (lengthMode == 3 || lengthMode == 1) {
									count = (int)Math.Min((long)count, remainingLength);
									remainingLength -= count;
								}

								int consumed = count;
								if (decompressor != null) {
									// A negative result means the gzip header is still incomplete.
									// The bytes wait in gzipHeader, and only the read limit is
									// updated.
									if (Decompress(data, length) < 0) {
										UpdateContentReadLimit();
										break;
									}

									// Decompressed output replaces the input. With
									// reduceMemoryAllocation the oversized buffer is passed with
									// its valid length; otherwise it is trimmed to an exact copy.
									data = decompressed.I();
									length = decompressed.h();
									if (reduceMemoryAllocation == false && data.Length != length) {
										data = decompressed.c();
									}

								}

								// The compressed byte count is added, not the decompressed length.
								bytesTransferred += consumed;

								if (logLevel >= 3) {
									LogVerbose(StringUtil.MI(data, length), "ResponseBody");
								}

								if (bodyReadMode == 1) {
									consumed = length;
									if (transferredDataLimit > 0L) {
										// Stored bytes are capped at transferredDataLimit; the
										// packet event still gets the full decompressed data.
										consumed = Math.Min(consumed, (int)(transferredDataLimit - transferredData.h()));
									}

									if (consumed > 0) {
										transferredData.x(data, 0, consumed);
									}

									if (reduceMemoryAllocation == true) {
										lastChunkLength = length;
									}

									if (!suppressTransferEvents && length > 0) {
										OnPacket(1, bytesTransferred, data);
									}
								} else if (bodyReadMode == 2) {
									try {
										WriteData(data, 0, length, SynchronizedComponent.EmptyBytes);
										if (!suppressTransferEvents && length > 0) {
											OnPacket(1, bytesTransferred, SynchronizedComponent.EmptyBytes);
										}

									} catch (TlsException ex) {
										bodyReadMode = 0;
										SetError(ex);
										ReportError(ex);
									}

								}
							} else {
								// While a redirect is pending, body bytes are only counted and not
								// decompressed, stored or reported.
								if (lengthMode == 3 || lengthMode == 1) {
									remainingLength -= (int)Math.Min((long)length, remainingLength);
								}

								bytesTransferred += length;

								if (logLevel >= 3) {
									LogVerbose(StringUtil.MI(data, length), "ResponseBody");
								}

							}

							UpdateContentReadLimit();
						}

						break;
					}

			}
		}

		/// <summary>
		/// Decompresses one block into decompressed and returns its length. It returns 0 with no
		/// decompressor and -1 when the gzip header needs more bytes. For gzip, the header bytes
		/// are collected across calls, checked and skipped (fixed part, optional extra field, name,
		/// comment and header CRC), and only the bytes after it reach the decompressor.
		/// </summary>
		private int Decompress(byte[] data, int length) {
			if (decompressor == null) {
				return 0;
			}

			if (compressionType == StatusCodes.v && gzipHeaderParsed == false) {
				gzipHeader.A(data, 0, length);
				int position = 0;
				byte[] header = gzipHeader.c();
				// The gzip header starts with three fixed bytes (31, 139, 8); a mismatch is error
				// 102, a short buffer waits for more.
				if (position + 3 > header.Length) {
					return -1;
				}

				if (header[position++] != 31 || header[position++] != 139 || header[position++] != 8) {
					throw new TlsException(102, "The GZIP header is invalid.");
				}

				// Seven more bytes complete the 10-byte fixed part: a flag byte, four time bytes
				// and two single bytes skipped below.
				if (position + 7 > header.Length) {
					return -1;
				}

				int flags = header[position++];
				// Flag bits 224 are reserved and must be zero.
				if ((flags & 224) != 0) {
					throw new TlsException(102, "The GZIP header is invalid.");
				}

				position += 4;
				position++;
				position++;
				// Bit 4 marks an extra field whose length is stored low byte first: bytes 16 and 0
				// give 16 bytes to skip.
				if ((flags & 4) != 0) {
					if (position + 2 > header.Length) {
						return -1;
					}

					int value = header[position++];
					if (value == -1) {
						throw new TlsException(102, "The GZIP header is invalid.");
					}

					byte low = (byte)(value & 255);
					value = header[position++];
					if (value == -1) {
						throw new TlsException(102, "The GZIP header is invalid.");
					}

					byte high = (byte)(value & 255);
					int extraLength = low + (high << 8);
					if (position + extraLength > header.Length) {
						return -1;
					}

					int skipped = 0;
					while (skipped < extraLength) {
						position++;
						skipped++;
					}

				}

				// Bit 8 marks a zero-terminated name and bit 16 a zero-terminated comment. Running
				// out of bytes before the zero waits for more data.
				if ((flags & 8) != 0) {
					do {
						if (position >= header.Length || header[position++] == 0) {
							break;
						}

					} while (true);
					if (position >= header.Length) {
						return -1;
					}

				}

				if ((flags & 16) != 0) {
					do {
						if (position >= header.Length || header[position++] == 0) {
							break;
						}

					} while (true);
					if (position >= header.Length) {
						return -1;
					}

				}

				// Bit 2 marks a two-byte header checksum, which is skipped.
				if ((flags & 2) != 0) {
					if (position + 2 > header.Length) {
						return -1;
					}

					position++;
					position++;
				}

				// From here on, blocks go straight to the decompressor; the held bytes after the
				// header form this call's input.
				gzipHeaderParsed = true;
				data = StringUtil.L(header, position, header.Length - position);
				length = data.Length;
				gzipHeader.U();
			}

			decompressor.D(data, 0, length);
			int produced = 0;
			// Output is cleared per call and drained in decompressBuffer-sized pieces until
			// decompressor.K() reports zero.
			decompressed.A();
			do {
				produced = decompressor.W(decompressBuffer, 0, decompressBuffer.Length);
				decompressed.A(decompressBuffer, 0, produced);
			} while (decompressor.K() > 0);

			return decompressed.h();
		}

		/// <summary>
		/// Event sink for the HTTP/2 stream. Type 0 is a name/value header in an AttributeList, 1
		/// the end of headers, 2 a body block in a byte array, and 3 the stream end. It does for
		/// HTTP/2 what FireDataIn's phases do for HTTP/1.
		/// </summary>
		public void HandleEvent(int eventType, object data) {
			if (eventType == 0) {
				string name = (string)((AttributeList)data).L(0);
				string value = (string)((AttributeList)data).L(1);
				byte[] line = StringUtil.fa(name + ":" + value);
				transferredHeaders.y(line).K(SynchronizedComponent.CrLf);
				if (logLevel >= 3) {
					LogVerbose(StringUtil.fw(line), "ResponseHeaders");
				}

				ProcessResponseHeader(name, value);
			} else if (eventType == 1) {
				LogMessage("Response: " + statusLine, "Info");
				int code = Int32.Parse(ParseStatusCode(statusLine).Trim());
				suppressTransferEvents = (code == 401 || code == 407) && fireTransferForProxyAuthErrors == false;
				// No-body statuses mark the body finished early, as in FireDataIn.
				if (lengthMode == 1 && remainingLength == 0L || (code == 204 || code == 304 || code == 101)) {
					responsePhase = 3;
				}

				if (redirectLocation.Length == 0) {
					bool toFile = GetCharset();
					// Here the body goes to a file only for 200 or 206, or whenever a Range is
					// set.
					if (code != 200 && code != 206 && range.Length == 0) {
						toFile = false;
					}

					if (toFile == true) {
						bodyReadMode = 2;
						if (destinationPath.Length != 0) {
							try {
								OpenDestination(GetAppendOffset());
							} catch (TlsException ex) {
								SetError(ex);
								ReportError(ex);
							}
						}
					} else {
						bodyReadMode = 1;
					}

					OnProgress(1);
				}

			} else if (eventType == 2) {
				byte[] body = (byte[])data;
				if (redirectLocation.Length == 0) {
					int received = body.Length;
					int length = body.Length;
					// The Decompress result is not checked here; decompressed holds whatever this
					// block produced.
					if (decompressor != null) {
						Decompress(body, body.Length);
						body = decompressed.I();
						length = decompressed.h();
						if (reduceMemoryAllocation == false && body.Length != length) {
							body = decompressed.c();
						}

					}

					if (logLevel >= 3) {
						LogVerbose(StringUtil.MI(body, length), "ResponseBody");
					}

					// Counts the received (compressed) length, matching the HTTP/1 path.
					bytesTransferred += received;
					if (bodyReadMode == 1) {
						int count = length;
						if (transferredDataLimit > 0L) {
							count = Math.Min(count, (int)(transferredDataLimit - transferredData.h()));
						}

						if (count > 0) {
							transferredData.x(body, 0, count);
						}

						if (reduceMemoryAllocation == true) {
							lastChunkLength = length;
						}

						if (!suppressTransferEvents && length > 0) {
							OnPacket(1, bytesTransferred, body);
						}

					} else if (bodyReadMode == 2) {
						try {
							WriteData(body, 0, length, SynchronizedComponent.EmptyBytes);
							if (!suppressTransferEvents && length > 0) {
								OnPacket(1, bytesTransferred, SynchronizedComponent.EmptyBytes);
							}

						} catch (TlsException ex) {
							bodyReadMode = 0;
							SetError(ex);
							ReportError(ex);
						}

					}
				} else {
					bytesTransferred += body.Length;
				}

			} else if (eventType == 3) {
				// Phase 4 releases the wait loop in ExecuteHttp2Request.
				responsePhase = 4;
				LogMessage("Response Received", "Info");
				LogInfo("Response:" + statusLine + ", " + GetTransferredData().Length + " Bytes Transferred");
			}
		}

		/// <summary>
		/// After a body block, advances length tracking. A finished chunk returns to chunk-size
		/// line mode, and a finished Content-Length body sets phase 3. Otherwise reads shrink to
		/// the bytes still due, so a read never crosses a boundary.
		/// </summary>
		private void UpdateContentReadLimit() {
			switch (lengthMode) {
				case 3:
					if (remainingLength == 0L) {
						lengthMode = 2;
						SetContentReadLimit(true, 0L);
					} else if (remainingLength < GetMaxLineLength()) {
						SetContentReadLimit(false, remainingLength);
					}

					break;
				case 1:
					if (remainingLength == 0L) {
						responsePhase = 3;
						SetContentReadLimit(true, 0L);
					} else if (remainingLength < GetMaxLineLength()) {
						SetContentReadLimit(false, remainingLength);
					}
					break;
			}
		}

		/// <summary>
		/// Switches the socket between line mode (CRLF terminator) and raw mode with a byte limit.
		/// Reading is paused during the switch so no data arrives under mixed settings, then the
		/// previous read state is restored.
		/// </summary>
		protected internal void SetContentReadLimit(bool lineMode, long limit) {
			bool readEnabled = GetReadEnabled();
			SetReadEnabled(false);
			((SecureSocketClient)this).SetAbsoluteTimeout(lineMode);
			base.SetOutboundData(lineMode == true ? SynchronizedComponent.CrLf : SynchronizedComponent.EmptyBytes);
			dir.RX((int)limit);
			SetReadEnabled(readEnabled);
		}

		protected internal virtual void ResetTransfer() {
			ResetRequestState();
		}

		/// <summary>
		/// Offset where the destination file is opened: its current length when append is set and
		/// the file exists, otherwise 0. Any error while checking the file also gives 0.
		/// </summary>
		private long GetAppendOffset() {
			long offset;
			if (append) {
				try {
					PathHelper file = new PathHelper(destinationPath);
					offset = file.c() ? file.N() : 0L;
				} catch (Exception) {
					offset = 0L;
				}

			} else {
				offset = 0L;
			}


			return offset;
		}
		
		/// <summary>
		/// Clears everything tied to one request: target (unless preserveConnection), body,
		/// headers, paths, challenges, credentials, cookies, response headers and decompression.
		/// keepConnectionForAuth is recomputed from the auth mode, so modes 4 and 5 keep the
		/// connection by default.
		/// </summary>
		private void ResetRequestState() {
			if (preserveConnection == false) {
				port = defaultPort;
				scheme = DefaultScheme;
				host = "";
			}

			postData = SynchronizedComponent.EmptyBytes;
			url = path = contentType = returnedContentType = accept = fromHeader = ifModifiedSince = referer = pragma = otherHeaders = statusLine = base.sourcePath = destinationPath = overrideMethod = redirectLocation = range = currentMethod = "";
			digest.c();
			proxyDigest.c();
			keepConnectionForAuth = base.Mode == 4 || base.Mode == 5;
			authChallenge = wwwAuthenticate = proxyAuthenticate = "";
			authAttempts = 0;
			ProxySettings.SetUserName("");
			ProxySettings.SetPassword("");
			ProxySettings.AuthorizationHeader = "";
			user = password = authorization = "";
			cookies.Clear();
			ResponseHeaders.Clear();
			if (preserveConnection == false) {
				http2.ResetSettings();
			}

			ResetDecompression();
		}

		/// <summary>
		/// Drops decompression state so the next reply starts with none until its own
		/// Content-Encoding is seen.
		/// </summary>
		private void ResetDecompression() {
			decompressor = null;
			compressionType = -1;
			decompressed = null;
			decompressBuffer = SynchronizedComponent.EmptyBytes;
			gzipHeaderParsed = false;
			gzipHeader.U();
		}

		/// <summary>
		/// Clears per-attempt counters and length state and empties the request recording;
		/// ExecuteOperation calls it on every loop pass.
		/// </summary>
		internal void ResetChunkState() {
			base.GetMaxCount();
			remainingLength = 0L;
			bytesTransferred = 0L;
			lengthMode = 0;
			bodyReadMode = 0;
			if (RequestRecorder != null) {
				RequestRecorder.U();
			}

		}

		public bool IsIdle() {
			bool result = operation == 0;
			return result;
		}

		/// <summary>
		/// Decides whether the redirect in redirectLocation is taken, and applies it by setting the
		/// URL. It returns true only when the caller should send again. With no Location, a 3xx
		/// other than 304 or 305 on GET, HEAD or POST records a missing-header error instead.
		/// </summary>
		private bool HandleRedirect(int redirectsLeft) {
			if (redirectLocation.Length != 0) {
				bool follow = false;
				switch (followRedirects) {
					case 1:
						follow = true;
						break;
					case 2:
						// Policy 2 resolves the target against the current URL parts and follows
						// only if the scheme stays the same.
						string[] newScheme = new string[1] {scheme};
						string[] newHost = new string[1] {host};
						int[] newPort = new int[1] {port};
						string[] newPath = new string[1] {path};
						string[] newUser = new string[1] {user};
						string[] newPassword = new string[1] {password};
						ParseUrl(redirectLocation, newScheme, newHost, newPath, newUser, newPassword, newPort, true);
						follow = StringUtil.MF(scheme, newScheme[0]);
						break;
					default:
						follow = false;
						break;
				}

				if (follow) {
					// The redirect event may veto the redirect. Once redirectsLeft reaches 0,
					// error 310 replaces the pending error; with the default of 20, the 21st
					// redirect fails.
					if (redirectsLeft > 0) {	
						bool[] accepted = new bool[1] {true};
						OnRedirect(redirectLocation, accepted);
						if (accepted[0]) {
							SetError(null);
							SetUrlInternal(redirectLocation, true);
							WaitForTimeout();
						}

						return accepted[0];
					} else {
						SetError(null);
						SetError(new TlsException(310, "There were too many redirects."));
						return false;
					}
					
				}

			} else {
				string code = "";
				try {
					code = ParseStatusCode(statusLine);
				} catch (Exception) {
				}

				if (followRedirects != 0 && (operation == 1 || operation == 3 || operation == 2) && (code.StartsWith("3") && !code.Equals("304")) && !code.Equals("305")) {
					SetError(null);
					SetError(new TlsException(151, "HTTP protocol error. Expected header 'redirectlocation' was not found."));
				}

			}

			return false;
		}

		/// <summary>
		/// Decides whether a challenge can be answered by sending again, clearing the pending error
		/// when it can. It returns true only when no error remains. closeConnection receives
		/// whether the socket must be dropped first.
		/// </summary>
		private bool HandleAuthChallenge(bool[] closeConnection) {
			if (wwwAuthenticate.Length != 0 || proxyAuthenticate.Length != 0) {
				// The server challenge takes precedence; the proxy one is handled only when there
				// is no server challenge.
				bool forProxy = wwwAuthenticate.Length == 0;
				string challenge = forProxy ? proxyAuthenticate.ToLower() : wwwAuthenticate.ToLower();
				int authScheme = forProxy ? ProxySettings.SchemeCode() : base.Mode;
				// Basic and fixed-header modes clear nothing here, so a 401 for them ends the
				// operation.
				switch (authScheme) {
					case 7:
					case 0:
					case 2:
					case 6:
						break;
					case 1:
						// Digest retries once: only on the first attempt after a digest challenge.
						if (challenge.StartsWith("digest") && authAttempts == 0) {
							SetError(null);
						}

						break;
					case 4:
					case 5:
						if (challenge.StartsWith("ntlm") || challenge.StartsWith("negotiate")) {
							if (forProxy) {
								// NTLM and Negotiate retry while no header was sent yet or a
								// challenge token is waiting for an answer. A proxy asking for
								// Proxy-Connection: close forces a reconnect, while a server
								// handshake keeps the socket.
								if (ProxySettings.AuthorizationHeader.Length == 0 || authChallenge.Length != 0) {
									SetError(null);
								}

								MimeHeader header = HeaderParser.s(ResponseHeaders, "Proxy-Connection");
								closeConnection[0] = ((header != null) && StringUtil.MF(header.GetValue(), "close"));
							} else {
								if (authorization.Length == 0 || authChallenge.Length != 0) {
									SetError(null);
									closeConnection[0] = false;
								}

							}
						}
						break;
				}

			}

			return PendingError == null;
		}

		/// <summary>
		/// Public entry for every verb. authAttempts is cleared in finally so the next operation
		/// starts its handshake from scratch.
		/// </summary>
		public void RunOperation(int requested) {
			try {
				ExecuteOperation(requested);
			} finally {
				authAttempts = 0;
			}
		}

		/// <summary>
		/// Runs one operation to completion. Each loop pass resets response state, computes
		/// credentials and sends one request. It then follows a redirect or answers a challenge and
		/// loops, or stops. Operation 0 interrupts instead, and a second call while one runs fails
		/// with error 143.
		/// </summary>
		public void ExecuteOperation(int requested) {
			if (requested == 0) {
				OnInterrupt();
				return;
			}

			if (operation != 0) {
				throw new TlsException(143, "Busy performing other action.");
			}

			LogMessage("URL: " + GetUrl(), "Info");
			operation = requested;
			int redirectsLeft = maxRedirectAttempts;
			bool disconnected = false;
			try {
				while (true) {
					// for redirects
					this.ResetChunkState();
					ResponseHeaders.Clear();
					ResetDecompression();
					statusLine = "";
					redirectLocation = "";
					returnedContentType = "";
					responsePhase = 0;
					transferredHeaders.A();
					ResetTransferredData();
					try {
						// Credentials are recomputed before every pass, so a retry answers the
						// challenge from the previous reply.
						if (operation != 4) {
							CalculateAuthorization(true);
							CalculateProxyAuthorization();
						}

						// A challenge that produced no header fails with 160 without sending
						// anything.
						if (operation != 4 && wwwAuthenticate.Length > 0 && authorization.Length == 0) {
							string message = "Server requires authentication but valid authorization credentials could not be found.";
							SetError(new TlsException(160, message));
						} else if (operation != 4 && proxyAuthenticate.Length > 0 && ProxySettings.AuthorizationHeader.Length == 0) {
							string message = "Server requires proxy authentication but valid proxy authorization credentials could not be found.";
							SetError(new TlsException(160, message));
						} else {
							switch (operation) {
								case 1:
									this.ExecuteRequest("GET", false);
									break;
								case 2:
									this.ExecuteRequest("POST", true);
									break;
								case 3:
									this.ExecuteRequest("HEAD", false);
									break;
								case 4:
									this.ResetTransfer();
									return;
								case 5:
									this.ExecuteRequest("PUT", true);
									break;
								case 6:
									this.ExecuteRequest("DELETE", false);
									break;
							}

						}
					} catch (TlsException ex) {
						SetError(new TlsException(ex));
					}

					// A status listed in retryErrorCodes (substring match) switches the challenge
					// to NTLM and drops a pending Negotiate header; it does not start a retry
					// itself.
					if (retryErrorCodes.Length > 0 && retryErrorCodes.Contains(ParseStatusCode(statusLine)) && allowHttpFallback == true && GetAuthScheme() != 5) {
						if (authorization.ToLower().StartsWith("negotiate")) {
							authorization = "";
						}

						wwwAuthenticate = "NTLM";

					}
				
					// The connection counts as kept only if keepAlive is set and the reply did not
					// say Connection: close.
					bool connectionKept = keepAlive;
					if (connectionKept == true) {
						MimeHeader connectionHeader = HeaderParser.s(ResponseHeaders, "Connection");
						connectionKept = (connectionHeader != null) ? !StringUtil.MF(connectionHeader.GetValue(), "close") : true;
					}

					bool[] closeConnection = new bool[1] {!connectionKept};
					bool retry = false;
					bool authRetry = false;

					// Protocol (151), 32000 and proxy (157) errors first try a redirect and then
					// an auth retry. Error 201 forces the connection closed.
					if (PendingError != null) {
						switch (PendingError.A()) {
							case 151:
							case 32000:
							case 157:
								if (HandleRedirect(redirectsLeft)) {
									redirectsLeft--;
									authAttempts = 0;
									retry = true;
								} else if (HandleAuthChallenge(closeConnection)) {
									authAttempts++;
									retry = true;
									authRetry = true;
								}
								break;
							case 201:
								closeConnection[0] = true;
								break;
						}
					}

					disconnected = false;
					// A connection that is not kept is only waited on; an auth retry skips the
					// wait.
					if (!connectionKept && !closeConnection[0] && !authRetry) {
						disconnected = true;
					}

					if (closeConnection[0]) {
						DoConnect(false, false);
						disconnected = true;
					}

					if (disconnected) {
						// Waits until both the socket and any firewall tunnel are fully closed, so
						// a retry starts on a fresh connection.
						while (IsConnected() || (firewallSettings != null && firewallSettings.IsConnected())) {
							WaitForTimeout();
						}

					}

					if (retry) {
						continue;	
					}

					break;

				}
			} finally {
				if (disconnected) {
					((SecureSocketClient)this).ResetTimeout();
				}

				// operation returns to 0 here so IsIdle and the busy check see the end even after
				// an exception.
				operation = 0;
				GetThreadCulture();
				redirectLocation = "";
				wwwAuthenticate = "";
				proxyAuthenticate = "";
				ResetDecompression();
				base.GetRecordFile();
			}

			((SynchronizedComponent)this).GetOaepParams();
		}

		public string GetUrl() {
			string result = url;
			return result;
		}

		public void SetUrl(string address) {
			SetUrlInternal(address, false);
		}

		/// <summary>
		/// Parses an address into scheme, host, port, path and credentials. It drops the connection
		/// when the target changes, prunes cookies and challenges for a new host or port, and
		/// recomputes authorization. For redirects, relative locations resolve against the current
		/// URL, and an identical URL aborts unless allowed.
		/// </summary>
		private void SetUrlInternal(string address, bool isRedirect) {
			int[] newPort = new int[1] {0};
			string[] newScheme = new string[1] {""};
			string[] newHost = new string[1] {""};
			string[] newPath = new string[1] {""};
			string[] newUser = new string[1] {""};
			string[] newPassword = new string[1] {""};
			string previousHost = host;
			int previousPort = port;
			// An empty address resets the target to the defaults and does nothing else.
			if (address.Length == 0) {
				url = "";
				scheme = DefaultScheme;
				host = "";
				port = defaultPort;
				path = "";
				user = "";
				password = "";
			} else {
				if (isRedirect) {
					// Redirecting to the same address aborts and drops the connection, which
					// prevents an endless loop.
					if (allowIdenticalRedirect == false && address.Equals(url)) {
						DoConnect(false, false);
						string message = "Attempting to redirect to identical URL.  Aborting connection.";
						throw new TlsException(151, message);
					}

					// Redirect parsing starts from the current parts, so "d" from "/a/b/c" becomes
					// "/a/b/d".
					newScheme[0] = scheme;
					newHost[0] = host;
					newPort[0] = port;
					newPath[0] = path;
				} else {
					string upper = address.ToUpper();
					if (upper.StartsWith(HttpScheme + ":")) {
						defaultPort = 80;
					} else if (upper.StartsWith(HttpsScheme + ":")) {
						defaultPort = 443;
					}

					newPort[0] = defaultPort;
					newScheme[0] = DefaultScheme;
				}

				url = address;
				ParseUrl(address, newScheme, newHost, newPath, newUser, newPassword, newPort, isRedirect);
				path = newPath[0];
				// Any change of scheme, host or port drops the current connection before the new
				// values are stored.
				if (!StringUtil.MF(scheme, newScheme[0]) || !StringUtil.MF(host, newHost[0]) || port != newPort[0]) {
					DoConnect(false, false);
				}

				if (newScheme[0].Length > 0) {
					scheme = newScheme[0];
				}

				if (newHost[0].Length > 0) {
					host = newHost[0];
				}

				if (newPort[0] != 0) {
					port = newPort[0];
				}

				digest.c();
				proxyDigest.c();
				// The parsed scheme, host and port are assigned here unconditionally, including
				// empty or zero values.
				scheme = newScheme[0];
				host = newHost[0];
				port = newPort[0];
				// Credentials are kept when the new URL carries none and it is either not a
				// redirect or policy 1. Otherwise the URL's own values replace them, even when
				// empty.
				if ((isRedirect == false || followRedirects == 1) && newUser[0].Length <= 0 && newPassword[0].Length <= 0) {
					// Keep credentials in case of additional request.
				} else {
					user = newUser[0];
					password = newPassword[0];
				}

				if (isRedirect == false) {
					if (port != previousPort || !StringUtil.MF(host, previousHost)) {
						UpdateDeadline();
					}

				}

				// Challenges from a different host or port are cleared so they are not answered at
				// the new target.
				if (port != previousPort || !StringUtil.MF(host, previousHost)) {
					authChallenge = wwwAuthenticate = proxyAuthenticate = "";
				}

				CalculateAuthorization(false);
				authAttempts = 0;
			}
		}

		/// <summary>
		/// Splits an address into scheme, host, port, path, user and password through the output
		/// arrays. The arrays start with the caller's defaults and are overwritten only by parts
		/// present in the address. With relative true, an address without "://" is resolved against
		/// the current path.
		/// </summary>
		private void ParseUrl(string address, string[] schemeOut, string[] hostOut, string[] pathOut, string[] userOut, string[] passwordOut, int[] portOut, bool relative) {
			string query = "";
			string bracketHost = null;
			// A bracketed host such as "[::1]" is cut out first so its colons are not taken as a
			// port separator, then put back as the host at the end.
			int index = address.IndexOf("[");
			if (index > -1) {
				string prefix = StringUtil.iL(address, 0, index).Trim();
				if (prefix.EndsWith("://") || prefix.Length == 0) {
					int end = address.IndexOf("]", index);
					bracketHost = StringUtil.iL(address, index, end + 1);
					address = StringUtil.iL(address, 0, index) + StringUtil.MR(address, end + 1);
				}

			}

			// The query is split off early and appended back after any encoding.
			index = address.IndexOf("?");
			if (index > -1) {
				query = StringUtil.MR(address, index + 1);
				address = StringUtil.iL(address, 0, index);
			}

			index = address.IndexOf("://");
			if (index > -1) {
				string urlScheme = (schemeOut[0] = StringUtil.iL(address, 0, index));
				if (StringUtil.MF(urlScheme, HttpScheme)) {
					portOut[0] = 80;
				} else if (StringUtil.MF(urlScheme, HttpsScheme)) {
					portOut[0] = 443;
				}

				address = StringUtil.MR(address, index + 3);
				pathOut[0] = "";
			}

			// Relative resolution: "/x" replaces the path, and "d" or "./d" replaces the last
			// segment, so "/a/b/c" becomes "/a/b/d". A base with no '/' gives "/d".
			if (index < 0 && relative == true) {
				if (address[0] == '/') {
					pathOut[0] = address;
				} else {
					if (address[0] == '.' && address[1] == '/') {
						address = StringUtil.MR(address, 2);
					}

					int baseLength = pathOut[0].Length;
					while (baseLength > 0 && pathOut[0][baseLength - 1] != '/') {
						baseLength--;
					}

					if (baseLength == 0) {
						pathOut[0] = "/" + address;
					} else {
						pathOut[0] = pathOut[0].Substring(0, baseLength) + address;
					}

				}

			} else {
				index = address.IndexOf("/");
				if (index > -1) {
					pathOut[0] = StringUtil.MR(address, index);
					address = StringUtil.iL(address, 0, index);
				}

				// A colon before an '@' separates user and password, so the port colon is searched
				// after it. For "u:p@h:8080" the port is 8080, the host "h", the user "u" and the
				// password "p".
				index = address.IndexOf(":");
				if (index > -1) {
					if (address.IndexOf("@", index) > -1) {
						index = address.IndexOf(":", index + 1);
					}

				}

				if (index > -1) {
					portOut[0] = Int32.Parse(StringUtil.MR(address, index + 1).Trim());
					address = StringUtil.iL(address, 0, index);
				}

				hostOut[0] = address;
				index = address.IndexOf("@");
				if (index > -1) {
					hostOut[0] = StringUtil.MR(address, index + 1);
					address = StringUtil.iL(address, 0, index);
					index = address.IndexOf(":");
					if (index > -1) {
						passwordOut[0] = StringUtil.MR(address, index + 1);
						address = StringUtil.iL(address, 0, index);
					}

					userOut[0] = address;
				}
			}

			if (bracketHost != null) {
				hostOut[0] = bracketHost;
				SetUseHttpPolicy(true);
			}

			// Redirect targets use encodeRedirectLocation; other addresses use encodeUrl.
			bool encode = relative ? encodeRedirectLocation : encodeUrl;
			// An empty path becomes "/", so every request line has a target.
			if (pathOut[0].Length == 0) {
				pathOut[0] = "/";
			}

			if (encode == true) {
				if (pathOut[0].Length > 0) {
					pathOut[0] = EncodeUrlPart(pathOut[0], false);
				}

				if (query.Length > 0) {
					if (encodeQueryString == true) {
						query = EncodeUrlPart(query, true);
					}

				}
			}

			if (query.Length > 0) {
				pathOut[0] = pathOut[0] + "?" + query;
			}
		}

		/// <summary>
		/// Encodes one URL part in the component charset. Paths treat '/' as true and '=' as false,
		/// queries the reverse, and the flags are reset on every call.
		/// </summary>
		protected internal string EncodeUrlPart(string text, bool isQuery) {
			urlEncoder.J('/', !isQuery);
			urlEncoder.J('=', isQuery);
			urlEncoder.K(StringUtil.MJ(text, ((SynchronizedComponent)this).GetCharset()));
			urlEncoder.e();
			string result = StringUtil.fn(urlEncoder.Q());
			return result;
		}

		public void SetScheme(string value) {
			scheme = StringUtil.U(value);
		}

		/// <summary>
		/// A host change prunes cookies through UpdateDeadline.
		/// </summary>
		public void SetHost(string value) {
			string previousHost = host;
			host = (value != null ? value : "");
			if (StringUtil.MF(previousHost, host) == false) {
				UpdateDeadline();
			}

		}

		public string GetPath() {
			string result = path;
			return result;
		}

		public ProxyCredential GetProxySettings() {
			ProxyCredential result = ProxySettings;
			return result;
		}

		public void SetProxySettings(ProxyCredential value) {
			ProxySettings = value;
		}

		public byte[] GetPostData() {
			byte[] result = postData;
			return result;
		}

		public void SetPostData(byte[] value) {
			postData = StringUtil.V(value);

		}

		public string GetContentType() {
			string result = contentType;
			return result;
		}

		public void SetContentType(string value) {
			contentType = (value != null ? value : "");
		}

		public string GetReturnedContentType() {
			string result = returnedContentType;
			return result;
		}

		public bool IsRequestRecording() {
			bool result = RequestRecorder != null;
			return result;
		}

		/// <summary>
		/// Enabling recording always starts a new empty buffer, and disabling it discards what was
		/// recorded.
		/// </summary>
		public void SetRecordRequest(bool value) {
			if (value == true) {
				RequestRecorder = new ByteBuffer2();
			} else {
				RequestRecorder = null;
			}

		}

		public string GetTransferredRequest() {
			string result;
			if (RequestRecorder == null) {
				result = "";
			} else {

				result = StringUtil.fn(RequestRecorder.c());
			}

			return result;
		}

		public bool GetAllowCompression() {
			bool result = allowCompression;
			return result;
		}

		public void SetAllowCompression(bool value) {
			allowCompression = value;
		}

		public bool GetUseChunkedEncoding() {
			bool result = useChunkedEncoding;
			return result;
		}

		public void SetUseChunkedEncoding(bool value) {
			useChunkedEncoding = value;
		}

		/// <summary>
		/// Recomputes the header first, so the result reflects current credentials and challenges.
		/// </summary>
		public string GetAuthorization() {
			CalculateAuthorization(false);
			string result = authorization;
			return result;
		}

		/// <summary>
		/// Masks a secret while keeping its length: "secret" becomes "xxxxxx".
		/// </summary>
		private string MaskPassword(string value) {
			LogBuilder mask = new LogBuilder();
			mask.p(value.Length, 'x');
			string result = mask.J();
			return result;
		}

		/// <summary>
		/// Computes the Proxy-Authorization value for the proxy scheme code. 0 sends Basic whenever
		/// a user or password is set, 1 sends Digest only after a challenge, and 4 and 5 produce
		/// NTLM-style or Negotiate tokens through D(). Codes without a case leave the value
		/// unchanged.
		/// </summary>
		private void CalculateProxyAuthorization() {
			if (!computeAuthorization) {
				return;
			}

			string schemeName = "";
			switch (ProxySettings.SchemeCode()) {
				case 0:
					ProxySettings.AuthorizationHeader = "";
					if (ProxySettings.UserName().Length != 0 || ProxySettings.Password().Length != 0) {
						schemeName = ProxySettings.SchemeName();
						LogMessage("Proxy AuthScheme: " + schemeName, "Info");
						ProxySettings.AuthorizationHeader = "Basic " + StringUtil.O(1, ProxySettings.UserName() + ":" + ProxySettings.Password());
					}

					break;
				case 1:
					ProxySettings.AuthorizationHeader = "";
					if ((ProxySettings.UserName().Length != 0 || ProxySettings.Password().Length != 0) && proxyAuthenticate.Length > 0) {
						schemeName = ProxySettings.SchemeName();
						LogMessage("Proxy AuthScheme: " + schemeName, "Info");
						proxyDigest.W(ProxySettings.UserName(), ProxySettings.Password());
						proxyDigest.J(currentMethod, this.GetPath(), this.GetPostData());
						ProxySettings.AuthorizationHeader = proxyDigest.N();

					}

					break;
				case 4:
					ProxySettings.AuthorizationHeader = "";
					// The NTLM-style proxy token is skipped only while waiting for a first
					// challenge: authenticateAfterHeader or a pending token, with no challenge
					// received yet.
					if (!((proxyAuthenticateAfterHeader == true || authChallenge.Length != 0) && proxyAuthenticate.Length == 0)) {
						schemeName = ProxySettings.SchemeName();
						LogMessage("Proxy AuthScheme: " + schemeName, "Info");
						ProxySettings.AuthorizationHeader = ntlmScheme + " " + D(ntlmScheme, ProxySettings.UserName(), ProxySettings.Password(), host, authChallenge);
						LogMessage(this.IsNonWindowsMono(), "ProxyRequest");
					}

					break;
				case 5:
					ProxySettings.AuthorizationHeader = "";
					if (!(proxyAuthenticateAfterHeader == true && proxyAuthenticate.Length == 0)) {
						schemeName = ProxySettings.SchemeName();
						LogMessage("Proxy AuthScheme: " + schemeName, "Info");
						// The SPN comes from the proxy's Domain value, or defaults to "HTTP/" plus
						// the target host.
						string spn = ProxySettings.Domain();
						if (StringUtil.fY(spn) == true) {
							spn = "HTTP/" + host;
						}

						ProxySettings.AuthorizationHeader = "Negotiate " + D("Negotiate", ProxySettings.UserName(), ProxySettings.Password(), spn, authChallenge);
						LogMessage(this.IsNonWindowsMono(), "ProxyRequest");
					}

					break;
			}

			if (StringUtil.fY(schemeName) == false) {
				LogMessage("Proxy Authorization: " + MaskPassword(ProxySettings.AuthorizationHeader), "Info");
				string message = "Authenticating to Proxy: Server '" + ProxySettings.Host() + "' on port " + ProxySettings.ChunkSize() + " with AuthScheme " + schemeName + ". User:'" + ProxySettings.UserName() + "', Password:'" + MaskPassword(ProxySettings.Password()) + "'";
				LogMessage(message, "Info");

			}

		}

		/// <summary>
		/// Computes the Authorization value for the auth mode. 0 sends Basic when a user or
		/// password is set, 1 sends Digest after a challenge, 4 NTLM and 5 Negotiate through
		/// Kerberos or D(). Modes without a case leave authorization as is, which keeps values set
		/// with SetAuthorization (mode 2).
		/// </summary>
		private void CalculateAuthorization(bool logging) {
			if (!computeAuthorization) {
				return;
			}

			negotiateComplete = false;
			int authScheme = base.Mode;
			// With allowNtlmFallback, a Negotiate mode that received an NTLM challenge computes
			// NTLM instead.
			if (allowNtlmFallback == true && authScheme == 5 && wwwAuthenticate.ToLower().IndexOf("ntlm") > -1) {
				authScheme = 4;
			}

			switch (authScheme) {
				case 0:
					authorization = "";
					if (user.Length != 0 || password.Length != 0) {
						if (logging) {
							LogMessage("AuthScheme: Basic", "Info");
						}

						authorization = "Basic " + StringUtil.O(1, user + ":" + password);
					}

					break;
				case 1:
					authorization = "";
					if ((user.Length != 0 || password.Length != 0) && wwwAuthenticate.Length > 0) {
						if (logging) {
							LogMessage("AuthScheme: Digest", "Info");
						}

						digest.W(user, password);
						digest.J(currentMethod, this.GetPath(), this.GetPostData());
						authorization = digest.N();

					}

					break;
				case 4:
					authorization = "";
					// Without a challenge, the NTLM token is sent only when
					// authenticateAfterHeader is false and no token is pending; otherwise it waits
					// for the server.
					if (!((authenticateAfterHeader == true || authChallenge.Length != 0) && wwwAuthenticate.Length == 0)) {
						if (logging) {
							LogMessage("AuthScheme: NTLM", "Info");
						}

						authorization = ntlmScheme + " " + D(ntlmScheme, user, password, host, authChallenge);
						if (logging) {
							LogMessage(this.IsNonWindowsMono(), "Info");
						}
					}

					break;
				case 5:
					authorization = "";
					if (!(authenticateAfterHeader == true && wwwAuthenticate.Length == 0)) {
						if (logging) {
							LogMessage("AuthScheme: Negotiate", "Info");
						}

						string spn = base.GetKeySize();
						if (spn == null || spn.Length == 0) {
							spn = "HTTP/" + host;
						}

						// Kerberos is used when configured or when kerberos.D() is already
						// non-empty. The KDC defaults to the target host, and the password is
						// handed over only when D() is empty.
						if (useInternalKerberos == true || StringUtil.fY(kerberos.D()) == false) {
							if (StringUtil.fY(kerberos.D())) {
								kerberos.O(password);
							}

							kerberos.y(spn);
							kerberos.f(user);
							if (StringUtil.fY(kerberosKdc) == false) {
								kerberos.V(kerberosKdc);
							} else {
								kerberos.V(host);
							}

							kerberos.h(true);
							kerberos.W();
							authorization = StringUtil.fL(kerberos.J());

						} else {
							authorization = D("Negotiate", user, password, spn, authChallenge);
							if (logging) {
								LogMessage(this.IsNonWindowsMono(), "Info");
							}
						}

						// negotiateComplete follows NtlmClient.W for the raw token, before the
						// "Negotiate " prefix is added.
						negotiateComplete = NtlmClient.W(authorization);
						authorization = "Negotiate " + authorization;
					}

					break;
			}

			if (logging) {
				LogMessage("Authorization: " + MaskPassword(authorization), "Info");
			}

		}

		public string GetUserName() {
			string result = user;
			return result;
		}

		public void SetUserName(string value) {
			user = StringUtil.U(value);
		}

		public string GetPassword() {
			string result = password;
			return result;
		}

		public void SetPassword(string value) {
			password = StringUtil.U(value);
		}

		/// <summary>
		/// A fixed header switches the mode to 2 so CalculateAuthorization leaves it alone; mode 6
		/// is kept as it is.
		/// </summary>
		public void SetAuthorization(string value) {
			authorization = StringUtil.U(value);
			if (base.Mode != 2 && base.Mode != 6) {
				base.Mode = 2;
			}

		}

		public int GetAuthScheme() {
			int result = base.Mode;
			return result;
		}

		/// <summary>
		/// Changing the mode clears user, password and authorization, and keepConnectionForAuth is
		/// recomputed even when the mode is unchanged.
		/// </summary>
		public void SetAuthScheme(int value) {
			if (base.Mode != value) {
				base.Mode = value;
				user = password = authorization = "";
			}

			keepConnectionForAuth = base.Mode == 4 || base.Mode == 5;
		}

		public void SetAccept(string value) {
			accept = (value != null ? value : "");
		}

		public string GetUserAgent() {
			string result = userAgent;
			return result;
		}

		public void SetUserAgent(string value) {
			userAgent = (value != null ? value : "");
		}

		public string GetIfModifiedSince() {
			string result = ifModifiedSince;
			return result;
		}

		public void SetIfModifiedSince(string value) {
			ifModifiedSince = (value != null ? value : "");
		}

		public void SetReferer(string value) {
			referer = (value != null ? value : "");
		}

		public string GetOtherHeaders() {
			string result = otherHeaders;
			return result;
		}

		public void SetOtherHeaders(string value) {
			otherHeaders = TransferSession.ExtractHeader(value);
		}

		public string GetStatusLine() {
			string result = statusLine;
			return result;
		}

		public bool GetUsePlatformClient() {
			bool result = usePlatformClient;
			return result;
		}

		public void SetUsePlatformClient(bool value) {
			usePlatformClient = value;
		}

		public string GetHttpVersion() {
			string result = httpVersion;
			return result;
		}

		/// <summary>
		/// Accepts exactly "1.0", "1.1" or "2.0"; anything else, including empty, is error 202.
		/// </summary>
		public void ValidateHttpVersion(string version) {
			if (!StringUtil.fY(version) && ("1.0".Equals(version) || "1.1".Equals(version) || "2.0".Equals(version))) {
				return;
			}

			throw new TlsException(202, "Invalid HTTP version. Please use a supported HTTP version (1.0, 1.1, 2.0).");
		}

		/// <summary>
		/// Stores the version before validating it. For "2.0" it also asks the TLS layer to offer
		/// h2 through ALPN.
		/// </summary>
		public void SendEventMessage(string version) {
			httpVersion = (version != null ? version : "");
			ValidateHttpVersion(version);
			if (httpVersion.Equals("2.0")) {
				((SynchronizedComponent)this).GetConfig("ALPNExtension=h2");
			}
		}

		public int GetFollowRedirects() {
			int result = followRedirects;
			return result;
		}

		public void SetFollowRedirects(int value) {
			followRedirects = value;
		}

		/// <summary>
		/// Negative limits become 0, which means unbounded.
		/// </summary>
		public void SetTransferredDataLimit(long value) {
			transferredDataLimit = value >= 0L ? value : 0L;
		}

		public AttributeList GetCookies() {
			AttributeList result = cookies;
			return result;
		}

		public Cookie2 GetCookie(int index) {
			EnsureCookie(index);
			Cookie2 result = (Cookie2)cookies.W(index);
			return result;
		}

		/// <summary>
		/// Rejects out-of-range indexes with error 156 and fills an empty slot with a new Cookie2,
		/// so GetCookie never returns null.
		/// </summary>
		internal void EnsureCookie(int index) {
			if (index < 0 || index >= cookies.p()) {
				throw new TlsException(156, "Invalid cookie index.");
			}

			if (cookies.W(index) == null) {
				cookies.f(new Cookie2(), index);
			}
		}

		public AttributeList GetResponseHeaders() {
			AttributeList result = ResponseHeaders;
			return result;
		}

		public string GetOverrideUrl() {
			string result = overrideMethod;
			return result;
		}

		public void SetOverrideUrl(string value) {
			overrideMethod = StringUtil.U(value);
		}

		public byte[] GetTransferredData() {
			byte[] result = transferredData.c();
			return result;
		}

		public string GetTransferredHeaders() {
			string result = transferredHeaders.K();
			return result;
		}

		public int GetLogLevel() {
			int result = logLevel;
			return result;
		}

		/// <summary>
		/// Kerberos packet logging is turned on at level 2 and above and off below it.
		/// </summary>
		public void SetLogLevel(int value) {
			logLevel = value;
			if (logLevel >= 2) {
				((SynchronizedComponent)kerberos).GetConfig("LogKerberosPackets=true");
			} else {
				((SynchronizedComponent)kerberos).GetConfig("LogKerberosPackets=false");
			}

		}

		/// <summary>
		/// Empties the buffered body between loop passes, using A() with reduceMemoryAllocation and
		/// U() otherwise.
		/// </summary>
		protected internal void ResetTransferredData() {
			if (reduceMemoryAllocation == true) {
				transferredData.A();
			} else {
				transferredData.U();
			}
		}

		/// <summary>
		/// Reads a nested ASN.1 reply. The element at 0/0/0 must be 0, otherwise error 202. The
		/// element at 0/2/0 is parsed again and its child 2 is returned as the inner token.
		/// </summary>
		private byte[] ParseSpnegoResponse(byte[] response) {
			Asn1Encoder message = new Asn1Encoder(response);
			message.qn();
			if (message.hW(0).hW(0).hW(0).x() != 0) {
				throw new TlsException(202, "The target dosen't accept the preferred security mechanism.");
			}

			Asn1Encoder token = message.hW(0).hW(2).hW(0).U();
			token.qn();
			byte[] result = token.hW(2).y();
			return result;
		}

		/// <summary>
		/// Wraps a token in nested ASN.1: an outer element tagged 96 holding the first identifier,
		/// then elements tagged 160 listing the second identifier, and the token under tag 162.
		/// qp() returns the encoded bytes.
		/// </summary>
		private byte[] BuildSpnegoToken(byte[] kerberosToken) {
			Asn1Encoder encoder = new Asn1Encoder();
			encoder.hC(96);
			encoder.L("1.3.6.1.5.5.2");
			encoder.hC(160);
			encoder.qU();
			encoder.hC(160);
			encoder.qU();
			encoder.L("1.2.840.113554.1.2.2");
			encoder.qk();
			encoder.qD();
			encoder.hC(162);
			encoder.r(kerberosToken);
			encoder.qD();
			encoder.qk();
			encoder.qD();
			encoder.qD();
			byte[] result = encoder.qp();
			return result;
		}

		/// <summary>
		/// Runs a token exchange over SOAP: it builds a token with SoapBuilder, wraps it with
		/// BuildSpnegoToken, posts an issue request to the current URL and reads the reply. The
		/// result joins the decrypted key, the context token attribute, its identifier, the expiry
		/// and the response attribute with ';'. It overwrites contentType and postData.
		/// </summary>
		private string GetKerberosSecurityData() {
			XmlTokenizer xml = new XmlTokenizer(null, ((SynchronizedComponent)this).SyncRoot);
			xml.SetBuildDom(true);
			contentType = " application/soap+xml; charset=utf-8";
			SoapBuilder soap = new SoapBuilder(null, new object());
			string spn = base.GetKeySize();
			if (StringUtil.fY(spn)) {
				spn = "HTTP/" + host;
			}

			soap.y(spn);
			if (StringUtil.fY(kerberosKdc) == false) {
				soap.V(kerberosKdc);
			} else {
				soap.V(host);
			}
			soap.f(user);
			soap.O(password);
			// 24 checksum bytes: the first four hold 16 and bytes 20 to 23 hold 2|4|8|16|32 = 62,
			// both written by StringUtil.s.
			byte[] checksum = new byte[24];
			StringUtil.s(16L, checksum, 0, 4);
			int flagDelegate = 2;
			int flagMutual = 4;
			int flagReplay = 8;
			int flagSequence = 16;
			int flagConfidential = 32;
			StringUtil.s(flagDelegate | flagMutual | flagReplay | flagSequence | flagConfidential, checksum, 20, 4);
			((SynchronizedComponent)soap).GetConfig("GSSChecksum=" + StringUtil.fT(checksum));
			soap.W();
			string token = StringUtil.fn(StringUtil.I(BuildSpnegoToken(soap.J()), false));
			string messageId = StringUtil.A();
			string contextId = StringUtil.A();
			string envelope = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" + "  <s:Header>" + "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>" + "    <a:MessageID>urn:uuid:" + messageId + "</a:MessageID>" + "    <a:ReplyTo>" + "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" + "    </a:ReplyTo>" + "    <a:To s:mustUnderstand=\"1\">" + this.GetUrl() + "</a:To>" + "  </s:Header>" + "  <s:Body>" + "    <t:RequestSecurityToken Context=\"uuid-" + contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">" + "      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>" + "      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>" + "      <t:KeySize>256</t:KeySize>" + "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + token + "</t:BinaryExchange>" + "    </t:RequestSecurityToken>" + "  </s:Body>" + "</s:Envelope>";
			SetPostData(((SynchronizedComponent)this).State.e(envelope));
			// The exchange is a full POST through RunOperation; the reply is read back from
			// transferredData.
			RunOperation(2);
			string reply = ((SynchronizedComponent)this).State.Q(GetTransferredData());
			xml.AppendString(reply);
			xml.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/BinaryExchange");
			byte[] exchange = StringUtil.B(xml.GetNodeContent());
			((SynchronizedComponent)soap).GetConfig("ParseAPRep=" + StringUtil.fn(StringUtil.I(ParseSpnegoResponse(exchange), false)));
			xml.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedProofToken/EncryptedKey/CipherData/CipherValue");
			string result = ((SynchronizedComponent)soap).GetConfig("DecryptIssuedKey=" + xml.GetNodeContent());
			xml.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken");
			result = result + ";" + ((AttributeNode)xml.GetCurrentAttributes().L(0)).GetValue();
			xml.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
			result = result + ";" + xml.GetNodeContent();
			xml.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
			result = result + ";" + xml.GetNodeContent();
			xml.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
			result = result + ";" + ((AttributeNode)xml.GetCurrentAttributes().L(0)).GetValue();
			return result;
		}

		/// <summary>
		/// NTLM form of the SOAP exchange in three legs: a first message with no challenge is
		/// posted, the challenge is taken from BinaryExchange and answered in a second post, and
		/// the key in the final reply is decrypted with https noted. The result has the same
		/// ';'-joined layout as the Kerberos variant.
		/// </summary>
		private string GetNtlmSecurityData() {
			NtlmClient ntlm = new NtlmClient(false, false, false);
			ntlm.B(((SecureSocketClient)this).GetCharsetMode());
			ntlm.x(true);
			XmlTokenizer xml = new XmlTokenizer(null, ((SynchronizedComponent)this).SyncRoot);
			xml.SetBuildDom(true);
			string negotiateToken = StringUtil.J(ntlm.r("NTLM", user, "", password, "", SynchronizedComponent.EmptyBytes, null));
			string messageId = StringUtil.A();
			string contextId = StringUtil.A();
			string envelope = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" + "  <s:Header>" + "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>" + "    <a:MessageID>urn:uuid:" + messageId + "</a:MessageID>" + "    <a:ReplyTo>" + "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" + "    </a:ReplyTo>" + "    <a:To s:mustUnderstand=\"1\">" + this.GetUrl() + "</a:To>" + "  </s:Header>" + "  <s:Body>" + "    <t:RequestSecurityToken Context=\"uuid-" + contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">" + "      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>" + "      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>" + "      <t:KeySize>256</t:KeySize>" + "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + negotiateToken + "</t:BinaryExchange>" + "    </t:RequestSecurityToken>" + "  </s:Body>" + "</s:Envelope>";
			SetPostData(((SynchronizedComponent)this).State.e(envelope));
			RunOperation(2);
			string reply = ((SynchronizedComponent)this).State.Q(GetTransferredData());
			xml.AppendString(reply);
			xml.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponse/BinaryExchange");
			byte[] challenge = StringUtil.B(xml.GetNodeContent());
			string authenticateToken = StringUtil.J(ntlm.r("NTLM", user, "", password, "", challenge, null));
			messageId = StringUtil.A();
			envelope = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" + "  <s:Header>" + "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RSTR/Issue</a:Action>" + "    <a:MessageID>urn:uuid:" + messageId + "</a:MessageID>" + "    <a:ReplyTo>" + "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" + "    </a:ReplyTo>" + "    <a:To s:mustUnderstand=\"1\">" + this.GetUrl() + "</a:To>" + "  </s:Header>" + "  <s:Body>" + "    <t:RequestSecurityTokenResponse Context=\"uuid-" + contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\"  xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">" + "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" + authenticateToken + "</t:BinaryExchange>" + "    </t:RequestSecurityTokenResponse>" + "  </s:Body>" + "</s:Envelope>";
			SetPostData(((SynchronizedComponent)this).State.e(envelope));
			RunOperation(2);
			string finalReply = ((SynchronizedComponent)this).State.Q(GetTransferredData());
			// The tokenizer is finished before the final reply is parsed, so the earlier reply's
			// nodes do not mix in.
			xml.FinishToken();
			xml.AppendString(finalReply);
			bool[] secure = new bool[1] {StringUtil.MF(scheme, HttpsScheme)};
			xml.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedProofToken/EncryptedKey/CipherData/CipherValue");
			byte[] encryptedKey = StringUtil.B(xml.GetNodeContent());
			string result = StringUtil.J(ntlm.m(encryptedKey, 0, secure));
			xml.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken");
			result = result + ";" + ((AttributeNode)xml.GetCurrentAttributes().L(0)).GetValue();
			xml.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
			result = result + ";" + xml.GetNodeContent();
			xml.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
			result = result + ";" + xml.GetNodeContent();
			xml.ValidateXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
			result = result + ";" + ((AttributeNode)xml.GetCurrentAttributes().L(0)).GetValue();
			return result;
		}

		public void LogInfo(string message) {
			Log(message, "Info");
		}

		public void Log(string message, string type) {
			LogAt(1, message, type);
		}

		private void LogVerbose(string message, string type) {
			LogAt(3, message, type);
		}

		public void LogMessage(string message, string type) {
			LogAt(2, message, type);
		}

		/// <summary>
		/// Drops messages above logLevel. With logLevel 2, Log and LogMessage are shown but
		/// LogVerbose is not.
		/// </summary>
		public void LogAt(int level, string message, string type) {
			if (level > logLevel) {
				return;
			}

			FireProxyStatus(level, message, type);
		}

		/// <summary>
		/// Logs received proxy traffic at level 1. Logging failures are swallowed so they cannot
		/// break the connection.
		/// </summary>
		protected override void OnFirewallResponse(byte[] data) {
			base.OnFirewallResponse(data);
			try {
				if (logLevel >= 1) {
					Log(FormatFirewallData(data), "FirewallResponse");
				}
			} catch (Exception) {
			}

		}

		/// <summary>
		/// Logs sent proxy traffic the same way after the base sends it.
		/// </summary>
		protected override void SendRaw(byte[] data) {
			base.SendRaw(data);
			try {
				if (logLevel >= 1) {
					Log(FormatFirewallData(data), "FirewallRequest");
				}
			} catch (Exception) {
			}

		}

		/// <summary>
		/// Renders bytes as text for logs: control bytes other than CR and LF become "0x" plus
		/// StringUtil.Ma(value, 1), and other bytes are cast straight to char.
		/// </summary>
		private string FormatFirewallData(byte[] data) {
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			int index = 0;
			while (index < data.Length) {
				byte value = data[index];
				if (value < 32 && value != 13 && value != 10) {
					text.Append("0x" + StringUtil.Ma(value, 1));
				} else {
					text.Append((char)value);
				}

				index++;
			}

			string result = text.ToString();
			return result;
		}

		/// <summary>
		/// Named setting access. config.c(name) selects the key, config.Q() true means a read whose
		/// value is returned, and otherwise the value is applied. Unknown keys go to the base
		/// class, and applied settings return "".
		/// </summary>
		protected internal override string ApplyConfig(ConfigReader config) {
			if (config.c("UsePlatformHTTPClient")) {
				if (config.Q()) { return "" + GetUsePlatformClient(); }
				SetUsePlatformClient(config.c());
			} else if (config.c("HttpVersion")) {
				if (config.Q()) { return GetHttpVersion(); }
				SendEventMessage(config.L());
			} else if (config.c("UseChunkedEncoding")) {
				if (config.Q()) { return "" + GetUseChunkedEncoding(); }
				SetUseChunkedEncoding(config.c());
			}

			else if (config.c("IgnoreInvalidChunkHeaders")) {}
			else if (config.c("AllowHTTPCompression")) {
				if (config.Q()) { return "" + GetAllowCompression(); }
				SetAllowCompression(config.c());

			} else if (config.c("UserAgent")) {
				if (config.Q()) { return GetUserAgent(); }
				SetUserAgent(config.L());

			} else if (config.c("Authorization")) {
				if (config.Q()) { return GetAuthorization(); }
				SetAuthorization(config.L());

			} else if (config.c("AuthorizationString")) {
				if (config.Q()) { return GetMaxCount(); }
				SetSourcePath(config.L());

			} else if (config.c("TransferredDataLimit") || config.c("MaxTransferredData")) {
				if (config.Q()) { return "" + transferredDataLimit; }
				transferredDataLimit = config.y();

			} else if (config.c("TransferredData") && config.Q()) { return StringUtil.fn(GetTransferredData()); }
			else if (config.c("ResetTransferredData") && config.Q()) { ResetTransferredData(); }
			else if (config.c("TransferredHeaders") && config.Q()) { return GetTransferredHeaders(); }
			else if (config.c("StatusLine") && config.Q()) { return GetStatusLine(); }

			else if (config.c("TransferredRequest")) {
				if (config.Q()) { return (GetTransferredRequest() == null ? "" : GetTransferredRequest()); }
				SetRecordRequest(StringUtil.MF(config.O(), "On"));

			} else if (config.c("SentHeaders") && config.Q()) { return (SentRequest == null ? "" : MaskSecureHeaders(StringUtil.fn(SentRequest), secureHeaderFields));	}
			else if (config.c("SecureHeaderFields")) {
				if (config.Q()) return secureHeaderFields;
				secureHeaderFields = config.O();

			} else if (config.c("ReturnedContentType") && config.Q()) { return GetReturnedContentType(); }
			else if (config.c("KeepAlive")) {
				if (config.Q()) { return "" + GetKeySize(); }
				SetCustomEventQueue(config.c());

			} else if (config.c("ProxyAuthScheme")) {
				if (config.Q()) { return "" + ProxySettings.SchemeCode(); }
				ProxySettings.SetScheme(config.e());

			} else if (config.c("ProxyAuthorization")) {
				if (config.Q()) { return ProxySettings.Header(); }
				ProxySettings.SetProprietaryHeader(config.L());

			} else if (config.c("ProxyPassword")) {
				if (config.Q()) { return ProxySettings.Password(); }
				ProxySettings.SetPassword(config.L());

			} else if (config.c("ProxyUser")) {
				if (config.Q()) { return ProxySettings.UserName(); }
				ProxySettings.SetUserName(config.L());

			} else if (config.c("ProxyServer")) {
				if (config.Q()) { return ProxySettings.Host(); }
				ProxySettings.SetHost(config.L());

			} else if (config.c("ProxyPort")) {
				if (config.Q()) { return "" + ProxySettings.ChunkSize(); }
				ProxySettings.SetChunkSize(config.e());

			} else if (config.c("ProxySSL")) {
				if (config.Q()) { return "" + ProxySettings.Port(); }
				ProxySettings.SetPort(config.e());

			} else if (config.c("ProxyKerberosSPN")) {
				if (config.Q()) { return ProxySettings.Domain(); }
				ProxySettings.SetDomain(config.L());

			} else if (config.c("IfModifiedSince")) {
				if (config.Q()) { return GetIfModifiedSince(); }
				SetIfModifiedSince(config.O());

			} else if (config.c("LocalFile")) {
				if (config.Q()) { return ResetTimeout(); }
				SetDestinationPath(config.O());

			} else if (config.c("MaxHTTPCookies")) {
				if (config.Q()) { return "" + maxCookies; }
				maxCookies = config.e();

			} else if (config.c("MaxHeaders")) {
				if (config.Q()) { return "" + maxHeaders; }
				maxHeaders = config.e();

			} else if (config.c("AcceptEncoding")) {
				if (config.Q()) { return acceptEncoding == null ? "" : acceptEncoding; }
				acceptEncoding = config.L();

			} else if (config.c("EncodeURL")) {
				if (config.Q()) { return "" + encodeUrl; }
				encodeUrl = config.c();

			} else if (config.c("EncodeQueryString")) {
				if (config.Q()) { return "" + encodeQueryString; }
				encodeQueryString = config.c();

			} else if (config.c("EncodeRedirectLocation")) {
				if (config.Q()) { return "" + encodeRedirectLocation; }
				encodeRedirectLocation = config.c();

			} else if (config.c("GetOn302Redirect")) {
				if (config.Q()) { return "" + getOn302Redirect; }
				getOn302Redirect = config.c();

			} else if (config.c("AbsoluteURI")) {
				if (config.Q()) { return "" + absoluteUri; }
				absoluteUri = config.c();

			} else if (config.c("AuthenticateAfterHeader")) {
				if (config.Q()) { return "" + authenticateAfterHeader; }
				authenticateAfterHeader = config.c();

			} else if (config.c("PreAuthenticate")) {
				// PreAuthenticate reads and writes the inverse of authenticateAfterHeader.
				if (config.Q()) { return "" + !authenticateAfterHeader; }
				authenticateAfterHeader = !config.c();

			} else if (config.c("Append")) {
				if (config.Q()) { return "" + append; }
				append = config.c();

			} else if (config.c("PostDataAfterNegotiate")) {
				if (config.Q()) { return "" + postDataAfterNegotiate; }
				postDataAfterNegotiate = config.c();

			} else if (config.c("DontClearCookiesOnUrlChange")) {
				if (config.Q()) { return "" + keepCookiesOnUrlChange; }
				keepCookiesOnUrlChange = config.c();

			} else if (config.c("FollowRedirects")) {
				if (config.Q()) { return "" + GetFollowRedirects(); }
				SetFollowRedirects(config.e());

			} else if (config.c("MaxRedirectAttempts")) {
				if (config.Q()) { return "" + maxRedirectAttempts; }
				maxRedirectAttempts = config.e();

			} else if (config.c("HttpCookies")) {
				if (config.Q()) { return (cookieHeader == null ? "" : cookieHeader); }
				cookieHeader = config.L();
			} else if (config.c("BytesTransferred") && config.Q()) { return "" + bytesTransferred; }
			else if (config.c("ChunkSize")) {
				// ChunkSize also sets the HTTP/2 maximum frame size, so SendHttp2Body buffers
				// follow it.
				if (config.Q()) { return "" + chunkSize; }
				chunkSize = config.e();
				http2.SetMaxFrameSize(chunkSize);

			} else if (config.c("AllowIdenticalRedirectURL")) {
				if (config.Q()) { return "" + allowIdenticalRedirect; }
				allowIdenticalRedirect = config.c();

			} else if (config.c("ProxyAuthenticateAfterHeader")) {
				if (config.Q()) { return "" + proxyAuthenticateAfterHeader; }
				proxyAuthenticateAfterHeader = config.c();

			} else if (config.c("SpnegoSecurityData")) {
				// Any read, or any set with a value other than "kerberos", runs the NTLM exchange;
				// only a set with "kerberos" runs the Kerberos one. Both send live requests.
				return (config.Q() == false && StringUtil.MF(config.L(), "kerberos") ? GetKerberosSecurityData() : GetNtlmSecurityData());

			} else if (config.c("OtherHeaders")) {
				if (config.Q()) { return (GetOtherHeaders() == null ? "" : GetOtherHeaders()); }
				SetOtherHeaders(config.L());

			} else if (config.c("KerberosToken") && !config.Q()) {
				// A supplied token becomes a fixed "Negotiate" header in mode 2.
				SetAuthScheme(2);
				SetAuthorization("Negotiate " + config.O());

			} else if (config.c("NegotiatedHTTPVersion") && config.Q()) { return negotiatedHttpVersion; }
			else if (config.c("LogLevel")) {
				if (config.Q()) { return "" + GetLogLevel(); }
				SetLogLevel(config.e());

			} else if (config.c("AllowNTLMFallback")) {
				if (config.Q()) { return "" + allowNtlmFallback; }
				allowNtlmFallback = config.c();

			} else if (config.c("AllowHTTPFallback")) {
				if (config.Q()) { return "" + allowHttpFallback; }
				allowHttpFallback = config.c();

			} else if (config.c("HTTP2HeadersWithoutIndexing")) {
				if (config.Q()) { return "" + http2.GetAuthority(); }
				http2.SetAuthority(config.L());

			} else if (config.c("UseInternalKerberos")) {
				if (config.Q()) { return "" + useInternalKerberos; }
				useInternalKerberos = config.c();

			} else if (config.c("KerberosKeytabFile")) { return kerberos.ApplyConfig(config); }
			else if (config.c("KerberosEncryptionTypes")) { return kerberos.ApplyConfig(config); }
			else if (config.c("RetryErrorCodes")) {
				if (config.Q()) { return retryErrorCodes; }
				retryErrorCodes = config.O();

			} else if (config.c("PreserveConnection")) {
				if (config.Q()) { return "" + preserveConnection; }
				preserveConnection = config.c();
			} else if (config.c("FireTransferForProxyAuthErrors")) {
				if (config.Q()) { return "" + fireTransferForProxyAuthErrors; }
				fireTransferForProxyAuthErrors = config.c();

			} else if (config.c("AlwaysFireStartTransfer")) {
				if (config.Q()) { return "" + alwaysFireStartTransfer; }
				alwaysFireStartTransfer = config.c();

			} else if (config.c("SeparateHTTPErrors")) {
				if (config.Q()) { return "" + separateHttpErrors; }
				separateHttpErrors = config.c();

			} else if (config.c("CalculateAuthorization")) {
				if (config.Q()) { return "" + computeAuthorization; }
				computeAuthorization = config.c();

			} else if (config.c("InBufferSize")) {
				// A new size resizes transferredData and is also passed on to the base class.
				if (!config.Q()) {
					transferredData.p(config.e());
				}

				base.ApplyConfig(config);

			} else {
				return base.ApplyConfig(config);
			}

			return "";
		}

		public override void FireConnected(int code, string description) {
	    	if (sink != null) {
	    		sink.X(code, description);
	    	}		
	    }

		public override void FireLog(string message, int level, string type, string extra)  {
			if (sink != null) {
	    		sink.M(message, level, type);
	    	}		
	    }

	    public override void FireDisconnected(int code, string description) {
	    	if (sink != null) {
	    		sink.n(code, description);
	    	}		
	    }

		public override void OnProgress(int direction) {
	    	if (sink != null) {
	    		sink.a(direction);
	    	}		
	    }

		/// <summary>
		/// The percentage comes from the direction's chunk total through
		/// chunks[direction].g(total).
		/// </summary>
		public override void OnPacket(int direction, long total, byte[] data)  {
	        FireTransfer(direction, total, chunks[direction].g(total), data);
	    }

		public virtual void FireTransfer(int direction, long total, int percent, byte[] data) {
	        if (sink != null) {
	    	    sink.X(direction, total, percent, data);
	        }

	    }

	    /// <summary>
	    /// Outgoing bytes are recorded before the base hook runs.
	    /// </summary>
	    public override void FireDataOutHook(int direction, byte[] data) {
	    	if (RequestRecorder != null) {
	    		RequestRecorder.x(data, 0, data.Length);
	    	}

	    	base.FireDataOutHook(direction, data);
	    }

		public override void OnClosed(int direction) {
	    	if (sink != null) {
	    		sink.n(direction);
	    	}		
	    }

	    public override void Report(int code, string description) {
	    	if (sink != null) {
	    		sink.a(code, description);
	    	}		
	    }

		/// <summary>
		/// An empty name is a continuation line and is appended to the last header's value;
		/// otherwise a new header is added while under maxHeaders. The event fires even when the
		/// header is not stored.
		/// </summary>
		public void AddHeader(string name, string value) {
			if (name.Length == 0 && (maxHeaders == -1 || ResponseHeaders.p() <= maxHeaders)) {
				((MimeHeader)ResponseHeaders.y()).AppendValue(value);
	    	} else if (maxHeaders == -1 || ResponseHeaders.p() < maxHeaders) {
				ResponseHeaders.Q(new MimeHeader(name, value));
	    	}

			OnHeaderAdded(name, value);
		}

	    /// <summary>
	    /// Header events are suppressed while an error is pending.
	    /// </summary>
	    public virtual void OnHeaderAdded(string name, string value)  {
	    	if (sink != null && PendingError == null) {
	    	    sink.w(name, value);
	    	}
	    }

		public virtual void OnStatusLine(string version, int code, string description) {
	    	if (sink != null) {
	    	    sink.n(version, code, description);
	    	}
	    }

		public override void FireProxyStatus(int level, string message, string type) {
			if (sink != null) {
	    	    sink.X(level, message, type);
	    	}

		}

		/// <summary>
		/// A cookie equal to a stored one replaces it in place; new cookies are added only under
		/// maxCookies. The cookie event fires either way.
		/// </summary>
		public void AddCookie(Cookie2 cookie)  {
	    	int index = IndexOfCookie(cookie);
	        if (index != -1) {
	            cookies.f(cookie, index);
	        } else if (maxCookies == -1 || cookies.p() < maxCookies) {
	            cookies.Q(cookie);
	        }

	    	OnCookie(cookie.Q(), cookie.V(), cookie.e(), cookie.D(), cookie.I(), cookie.h());
	    }

	    public virtual void OnCookie(string name, string value, string expires, string domain, string cookiePath, bool secure) {
	    	if (sink != null && PendingError == null) {
	    	    sink.X(name, value, expires, domain, cookiePath, secure);
	    	}

	    }

		public virtual void OnRedirect(string location, bool[] accept) {
	    	if (sink != null) {
	    	    sink.C(location, accept);
	    	}

		}

	}

	
}
