/*
 * Opens, runs and closes one TCP connection that can first pass through a proxy (HTTP CONNECT with
 * Basic, NTLM/Negotiate or Digest authentication, SOCKS4, SOCKS4a or SOCKS5) and then through TLS.
 * Open and StartConnection aim the socket engine at the proxy or the remote host and set state to
 * 1. OnFirewallConnected sends the first proxy request, and ProcessIncomingData routes each reply
 * to the handler for the firewall type, which advances proxyStage until CompleteConnection.
 * StartSecureSession may run NegotiateSsl before SetConnectionResult sets state 2. Fields are
 * changed under SyncRoot, and events raised off the owner thread are queued on eventDispatcher and
 * waited for.
 */
namespace SqlFunctions
{
	using System;
	using System.Threading;
	using System.Text;
	using System.IO;
	using nsoftware.Sys.Internal.Public;
	using System.Net;
	internal class ProxyConnection : ScriptedSession, IConnectionObserver, IFirewallListener
	{
		/// <summary>
		/// Message table indexed directly by the SOCKS5 reply code, filled by the static
		/// constructor. Entry 0 is empty because code 0 is success and never reaches the lookup; a
		/// code above 8 throws IndexOutOfRangeException, which ProcessSocks5Response turns into
		/// "Unassigned".
		/// </summary>
		private static string[] socks5Errors;

		/// <summary>
		/// Message table indexed by the SOCKS4 reply code minus 90. Code 90 is success and is not
		/// looked up; codes 91 to 93 map to entries 1 to 3, and any other code falls into the
		/// "&lt;not known&gt;" fallback.
		/// </summary>
		private static string[] socks4Errors;

		/// <summary>
		/// UTF-8 bytes of "*". ProcessAuthChallenge compares the x() value of the client or server
		/// certificate against it, and a match accepts any presented certificate.
		/// </summary>
		private static byte[] wildcardBytes;

		/// <summary>
		/// User's single-line setting. It reaches the engine at once only while connected;
		/// otherwise RestoreLineSettings applies it when the connection completes.
		/// </summary>
		private bool singleLineMode;

		/// <summary>
		/// Connection state as the code uses it: 0 idle, 1 while StartConnection opens, 2 after a
		/// successful SetConnectionResult, 3 while a close of a non-idle connection runs. Host,
		/// port, request-body and firewall setters accept only 0 or 3.
		/// </summary>
		private int state = 0;

		/// <summary>
		/// Step counter inside the current proxy handshake. Its values mean different things per
		/// firewall type: for SOCKS5, 1 waits for the method choice, 2 for the credential reply, 3
		/// for the command reply and 4 for the address; Digest and NTLM use their own step numbers.
		/// </summary>
		private int proxyStage = 0;

		/// <summary>
		/// Set by StartConnection to 1 when the caller waits for the state to change and to 2
		/// otherwise. In mode 1 a proxy or handshake error resets state to 0 so the waiting loop
		/// ends.
		/// </summary>
		private int connectMode = 0;

		/// <summary>
		/// Whether the user wants incoming data. SetReceiving pushes it to the engine while
		/// connected, and StartSecureSession reapplies it after TLS.
		/// </summary>
		private bool receiving = true;

		/// <summary>
		/// User's line terminator. The proxy handshake replaces the engine's terminator, and
		/// RestoreLineSettings puts this value back afterwards.
		/// </summary>
		private byte[] eol = SessionBase.EmptyBytes;

		private int maxLineLength = 2048;

		private int remotePort = 0;

		private string remoteHost = "";

		/// <summary>
		/// Filled from the first SOCKS5 BIND reply. GetLocalPort and GetLocalHost return these
		/// while connected and non-empty instead of asking the engine.
		/// </summary>
		protected internal int localPort = 0;

		protected internal string localHost = "";

		/// <summary>
		/// Raised by SignalPendingClose together with FireDisconnected and lowered by
		/// ClearPendingClose.
		/// </summary>
		protected internal bool pendingClose = false;

		/// <summary>
		/// Address being rebuilt from a SOCKS5 reply. Null means the address is read and dropped
		/// (CONNECT); otherwise it is seeded by ProcessSocks5Reply with "n." for IPv4, "" for a
		/// domain name or the first byte plus ":" for IPv6.
		/// </summary>
		private string socksAddress = "";

		protected IConnectionEngine socketEngine = null;

		protected internal string proxyDomain = "";

		/// <summary>
		/// Created on the first GenerateAuthToken call and reused for the second NTLM/Negotiate
		/// leg, so the challenge response comes from the same authenticator that made the first
		/// token.
		/// </summary>
		private NtlmAuthenticator ntlmAuthenticator = null;

		private bool noLmResponse = true;

		protected internal bool useSystemSspi = false;

		protected internal bool useExtendedProtection = false;

		protected internal int retryCount = 0;

		private string kerberosSpn = "";

		/// <summary>
		/// Proxy configuration. O() selects the handshake, and 0 means a direct connection.
		/// SetFirewallSettings can make it null, so the paths that read it check for null, and the
		/// config keys that change it recreate it.
		/// </summary>
		protected internal FirewallSettings firewallSettings = new FirewallSettings();

		/// <summary>
		/// Extra bytes written right after each CONNECT request header. Set only while idle or
		/// closing through SetRequestBody.
		/// </summary>
		private byte[] firewallData = SessionBase.EmptyBytes;

		/// <summary>
		/// Engine line mode and terminator saved by OnFirewallConnected before the proxy handshake
		/// changes them. The Digest handler puts them back when the tunnel is up.
		/// </summary>
		private bool savedSingleLineMode = false;

		private byte[] savedEol = SessionBase.EmptyBytes;

		private DigestAuthenticator digestAuthenticator = new DigestAuthenticator();

		private string proxyExceptions = "";

		/// <summary>
		/// Collects reply bytes: proxy reply lines during Digest and NTLM, and user data for
		/// SendAndWaitForResponse once connected.
		/// </summary>
		private ByteBuffer responseBuffer = new ByteBuffer();

		/// <summary>
		/// For the HTTP CONNECT tunnel it gathers the status line; for NTLM/Negotiate it holds the
		/// challenge token from Proxy-Authenticate.
		/// </summary>
		private ByteBuffer proxyBuffer = new ByteBuffer();

		/// <summary>
		/// Length of a proxy reply body (or current chunk) that must be skipped before the next
		/// authenticated request; bytesRead counts progress through it and chunked marks a chunked
		/// body.
		/// </summary>
		private int contentLength = 0;

		private int bytesRead = 0;

		private bool chunked = false;

		/// <summary>
		/// Status line of the HTTP CONNECT reply. Null means it is still being gathered; once set,
		/// later lines are headers until the blank line.
		/// </summary>
		private byte[] proxyStatusLine = SessionBase.EmptyBytes;

		/// <summary>
		/// When true, SOCKS5 sends BIND instead of CONNECT. The "FirewallListener" config key reads
		/// and writes it through IsSslEnabled and SetSslEnabled.
		/// </summary>
		private bool firewallListener = false;

		/// <summary>
		/// Queues calls made off the owner thread so events are raised on that thread; each
		/// queueing call then blocks in WaitForPendingEvents.
		/// </summary>
		private EventDispatcher eventDispatcher = null;

		/// <summary>
		/// When false, RaiseStatusEvent fires status directly on any thread; when true, off-owner
		/// calls are queued on the dispatcher.
		/// </summary>
		private bool fireStatusFromMainThread = false;

		private StreamWrapper outputStream = null;

		protected internal bool closeStreamAfterTransfer = true;

		/// <summary>
		/// Default true, so turning single-line mode on also turns receiving off.
		/// </summary>
		private bool clearReceivingOnSingleLine = true;

		/// <summary>
		/// SendFromStream adds each block to bytesSent while this is true; Write sets it false on
		/// every call.
		/// </summary>
		private bool countBytesSent = false;

		private bool reconnectPending = false;

		private int bytesSent = 0;

		/// <summary>
		/// Exposed as "ConnectionTimeout". With a blocking open it replaces RetryCount for that
		/// call, and a positive value also becomes the TLS wait in StartSecureSession, which
		/// NegotiateSsl multiplies by 1000 as seconds.
		/// </summary>
		private int connectionTimeout = 0;

		internal int cipherStrength = 40;

		internal int sslSecurityFlags = 0;

		internal int certChainFlags = 0;

		/// <summary>
		/// True while NegotiateSsl runs. StartConnection keeps waiting while it is set even if
		/// state has already changed.
		/// </summary>
		private bool negotiatingSsl = false;

		/// <summary>
		/// Last session object taken from the engine after a handshake. It is disposed when
		/// replaced by a different object and in ReleaseResources.
		/// </summary>
		private object disposableSessionInfo = null;

		public string enabledCipherSuites = "*";

		public int enabledProtocols = 4032;

		public int sessionCacheSize = 1024;

		private Certificate lastServerCert = null;

		private CacheManager sessionCache = null;

		/// <summary>
		/// Session info handed to the next TLS session for reuse. NegotiateSsl clears it when its
		/// type does not match the chosen backend (CredentialHandle for platform, CacheEntry for
		/// managed).
		/// </summary>
		private object sslSessionInfo = null;

		private string tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha224-rsa,sha224-dsa,sha256-rsa,sha256-dsa,sha384-rsa,sha384-dsa,sha512-rsa,sha512-dsa";

		private string alpnProtocols = "";

		private string lastResponse = "";

		private bool allowWeakDhKeys = false;

		private string tls13SignatureAlgorithms = "rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512";

		private string tls13DheGroups = "ffdhe_2048,ffdhe_3072";

		public string sslProviderName = "*";

		private Certificate clientCert = null;

		protected internal Certificate serverCert = null;

		protected internal Certificate sslCert = null;

		/// <summary>
		/// Handshake progress: NegotiateSsl waits until it reaches 3, which OnSslHandshakeComplete
		/// and FinishSslSetup set. With protocol version 2, StartSecureSession moves it from 1 to 2
		/// first.
		/// </summary>
		protected internal int connectStage = 0;

		/// <summary>
		/// TLS mode requested by the user. UpdateEffectiveProtocolVersion copies it into
		/// effectiveProtocolVersion, mapping 0 to 1; StartSecureSession negotiates only for 1 and
		/// 2.
		/// </summary>
		private int protocolVersion = 3;

		protected internal int effectiveProtocolVersion = 3;

		private bool clientMode = true;

		private bool useDefaultCredentials = false;

		private bool reuseSslSession = false;

		private bool includeCertChainPlatform = false;

		private bool includeCertChainManaged = true;

		private bool acceptAnyServerCert = false;

		private bool renegotiationEnabled = true;

		private IFirewallListener listener = null;

		protected internal string connectionResponse = "";

		private string responseCharset = null;

		private IClientEventSink eventSink = null;

		protected internal bool raiseProxyReadErrors = true;

		private bool useNtlmV2 = false;

		/// <summary>
		/// Byte count SendAndWaitForResponse waits for; 0 means wait for a block that arrives with
		/// the end flag set.
		/// </summary>
		private int expectedResponseLength = 0;

		/// <summary>
		/// When positive, ProcessIncomingData passes data through DispatchChunked, which re-cuts it
		/// into pieces of this size held in pendingData.
		/// </summary>
		private int chunkSize = 0;

		private ByteBuffer pendingData = new ByteBuffer();

		private bool dispatching = false;

		/// <summary>
		/// Encoding used to turn the proxy status line into text for "Firewall error." messages.
		/// </summary>
		private string httpErrorEncoding = "UTF-8";

		/// <summary>
		/// Semicolon-separated file list handed to the managed TlsSession by NegotiateSsl.
		/// </summary>
		private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";

		private bool reservedFlag = false;
		/// <summary>
		/// Wraps an optional accepted socket. The event handlers come from aa, and the engine gets
		/// ab and ac. When a socket is given, remote host and port come from ThreadUtil.B and
		/// ThreadUtil.D applied to it.
		/// </summary>
		public ProxyConnection(object aa, System.Net.Sockets.Socket ab, object ac) : base(ac)
		{
			this.SetHandlers(aa);
			this.protocolVersion = 3;
			this.eventDispatcher = new EventDispatcher(this);
			this.socketEngine = new SocketEngine(this, ab, ac);
			bool ad = ab == null;
			if (!ad)
			{
				this.remoteHost = ThreadUtil.B(ab);
				this.remotePort = ThreadUtil.D(ab);
			}
			// Extended protection is turned on for Windows NT newer than 6.0. Example: 6.1 gives
			// Major 6 and Minor 1, so the test is false and the flag is set; 6.0 and 5.x leave it
			// false.
			ad = (System.Environment.OSVersion.Platform != System.PlatformID.Win32NT || (System.Environment.OSVersion.Version.Major <= 6 && (System.Environment.OSVersion.Version.Major != 6 || System.Environment.OSVersion.Version.Minor <= 0)));
			if (!ad)
			{
				this.useExtendedProtection = true;
			}
		}

		/// <summary>
		/// Returns the fields to the values of their initializers, so the object can start a new
		/// session. useExtendedProtection becomes false even where the constructor set it true.
		/// socketEngine, eventDispatcher, eventSink, listener and dispatching are left unchanged.
		/// </summary>
		public virtual void ResetState()
		{
			this.state = 0;
			this.proxyStage = 0;
			this.connectMode = 0;
			this.receiving = true;
			this.eol = SessionBase.EmptyBytes;
			this.maxLineLength = 2048;
			this.singleLineMode = false;
			this.remotePort = 0;
			this.remoteHost = "";
			this.localPort = 0;
			this.localHost = "";
			this.pendingClose = false;
			this.socksAddress = "";
			this.proxyDomain = "";
			this.ntlmAuthenticator = null;
			this.noLmResponse = true;
			this.useSystemSspi = false;
			this.useExtendedProtection = false;
			this.retryCount = 0;
			this.kerberosSpn = "";
			this.firewallSettings = new FirewallSettings();
			this.firewallData = SessionBase.EmptyBytes;
			this.savedSingleLineMode = false;
			this.savedEol = SessionBase.EmptyBytes;
			this.digestAuthenticator = new DigestAuthenticator();
			this.proxyExceptions = "";
			this.responseBuffer = new ByteBuffer();
			this.proxyBuffer = new ByteBuffer();
			this.contentLength = 0;
			this.bytesRead = 0;
			this.chunked = false;
			this.proxyStatusLine = SessionBase.EmptyBytes;
			this.firewallListener = false;
			this.fireStatusFromMainThread = false;
			this.outputStream = null;
			this.closeStreamAfterTransfer = true;
			this.clearReceivingOnSingleLine = true;
			this.countBytesSent = false;
			this.reconnectPending = false;
			this.bytesSent = 0;
			this.connectionTimeout = 0;
			this.ActivityCount = 0;
			base.ActivityTicks = 0L;
			this.cipherStrength = 40;
			this.sslSecurityFlags = 0;
			this.certChainFlags = 0;
			this.negotiatingSsl = false;
			this.disposableSessionInfo = null;
			this.enabledCipherSuites = "*";
			this.enabledProtocols = 4032;
			this.sessionCacheSize = 1024;
			this.lastServerCert = null;
			this.sessionCache = null;
			this.sslSessionInfo = null;
			this.tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha224-rsa,sha224-dsa,sha256-rsa,sha256-dsa,sha384-rsa,sha384-dsa,sha512-rsa,sha512-dsa";
			this.alpnProtocols = "";
			this.lastResponse = "";
			this.allowWeakDhKeys = false;
			this.tls13SignatureAlgorithms = "rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512";
			this.tls13DheGroups = "ffdhe_2048,ffdhe_3072";
			this.sslProviderName = "*";
			this.clientCert = null;
			this.serverCert = null;
			this.sslCert = null;
			this.connectStage = 0;
			this.protocolVersion = 3;
			this.effectiveProtocolVersion = 3;
			this.clientMode = true;
			this.useDefaultCredentials = false;
			this.reuseSslSession = false;
			this.includeCertChainPlatform = false;
			this.includeCertChainManaged = true;
			this.acceptAnyServerCert = false;
			this.renegotiationEnabled = true;
			this.connectionResponse = "";
			this.responseCharset = null;
			this.raiseProxyReadErrors = true;
			this.useNtlmV2 = false;
			this.expectedResponseLength = 0;
			this.chunkSize = 0;
			this.pendingData = new ByteBuffer();
			this.httpErrorEncoding = "UTF-8";
			this.caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
			this.reservedFlag = false;
		}

		/// <summary>
		/// Fills the event sink and the listener from one object. An object implementing both
		/// interfaces fills both; an interface it lacks leaves the matching field as it was.
		/// </summary>
		public virtual void SetHandlers(object aa)
		{
			bool ab = !(aa is IClientEventSink);
			if (!ab)
			{
				this.eventSink = (IClientEventSink)aa;
			}
			ab = !(aa is IFirewallListener);
			if (!ab)
			{
				this.listener = (IFirewallListener)aa;
			}
		}

		/// <summary>
		/// Drops both handlers, so the Fire* methods, RaiseDebugMessage and ProcessAuthChallenge
		/// stop forwarding anything.
		/// </summary>
		public virtual void IsWindowsPlatform()
		{
			this.eventSink = null;
			this.listener = null;
		}

		/// <summary>
		/// When disposing for the first time, closes the connection through StartConnection(false,
		/// false). Errors are swallowed so that the engine, the stored session info and the base
		/// class are still released.
		/// </summary>
		public override void ReleaseResources(bool aa)
		{
			bool ac = !aa || this.IsDisposed;
			if (!ac)
			{
				try
				{
					this.StartConnection(false, false);
				}
				catch (System.Exception)
				{
				}
			}
			ac = (this.socketEngine == null || !(this.socketEngine is System.IDisposable));
			if (!ac)
			{
				((System.IDisposable)this.socketEngine).Dispose();
			}
			ac = !(this.disposableSessionInfo is System.IDisposable);
			if (!ac)
			{
				((System.IDisposable)this.disposableSessionInfo).Dispose();
			}
			base.ReleaseResources(aa);
		}

		public void SetLastResponse(string aa)
		{
			this.lastResponse = aa;
		}

		public string GetLastResponse()
		{
			string aa = this.lastResponse;
			return aa;
		}

		/// <summary>
		/// Returns ntlmAuthenticator.W(). Before the first GenerateAuthToken the authenticator is
		/// null, so this throws NullReferenceException.
		/// </summary>
		public string GetCharset()
		{
			string aa = this.ntlmAuthenticator.W();
			return aa;
		}

		/// <summary>
		/// Reads or writes one named setting. When aa.e() is true the current value is returned as
		/// text; otherwise the value from aa is stored and "" is returned. Names that no branch
		/// matches go to the base class. Several keys use methods whose names differ from the key,
		/// so follow the calls rather than the names.
		/// </summary>
		protected internal override string GetConfigValue(ConnectionConfig aa)
		{
			if (aa.Q("Domain"))
			{
				if (aa.e())
				{
					return this.proxyDomain;
				}
				this.proxyDomain = aa.g();
			}
			else if (aa.Q("ShareLocalPort"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.socketEngine.GY());
				}
				this.socketEngine.YM(aa.h());
			}
			else if (aa.Q("LocalHost"))
			{
				if (aa.e())
				{
					return this.GetLocalHost();
				}
				this.SetLocalHost(aa.D());
			}
			else if (aa.Q("LocalPort"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetLocalPort());
				}
				this.SetLocalPort(aa.U());
			}
			else if (aa.Q("FirewallData"))
			{
				if (aa.e())
				{
					return Utf8Encoder.xr(this.GetRequestBody());
				}
				this.SetRequestBodyBytes(Utf8Encoder.xM(aa.g()));
			}
			else if (aa.Q("FirewallListener"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.IsSslEnabled());
				}
				this.SetSslEnabled(aa.h());
			}
			else if (aa.Q("SingleLineMode"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.IsSingleLineMode());
				}
				this.SetSingleLineMode(aa.h());
			}
			else if (aa.Q("TcpNoDelay"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetTcpNoDelay());
				}
				this.SetTcpNoDelay(aa.h());
			}
			else if (aa.Q("InBufferSize"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetInBufferSize());
				}
				this.SetInBufferSize(aa.U());
			}
			else if (aa.Q("OutBufferSize"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetOutBufferSize());
				}
				this.SetOutBufferSize(aa.U());
			}
			else if (aa.Q("MaxLineLength"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetMaxLineLength());
				}
				this.SetMaxLineLength(aa.U());
			}
			else if (aa.Q("UseHTTPPolicyFileMethod"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetUseHttpPolicyFileMethod());
				}
				this.SetUseHttpPolicyFileMethod(aa.h());
			}
			else if (aa.Q("hf13FireConnectionStatusFromMainThread"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.fireStatusFromMainThread);
				}
				this.fireStatusFromMainThread = aa.h();
			}
			else if (aa.Q("HF12FireFromMasterThread"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetUseMasterThread());
				}
				this.SetUseMasterThread(aa.h());
			}
			else if (aa.Q("UseIPv6"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetShiftJisFlag());
				}
				// A trimmed value of exactly "2" goes to SetIpVersion as an integer; any other
				// value goes through aa.h() to SetSynchronizeEvents. Example: "2" calls
				// SetIpVersion(2), while "True" calls SetSynchronizeEvents.
				if (aa.D().Trim().Equals(System.Convert.ToString(2)))
				{
					this.SetIpVersion(aa.U());
				}
				else
				{
					this.SetSynchronizeEvents(aa.h());
				}
			}
			else if (aa.Q("MaxTransferRate"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetMaxTransferRate());
				}
				this.SetMaxTransferRate(aa.W());
			}
			else if (aa.Q("RaiseProxyReadErrors"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.raiseProxyReadErrors);
				}
				this.raiseProxyReadErrors = aa.h();
			}
			else if (aa.Q("RecvBufferSize"))
			{
				// Applies only when the engine is a SocketEngine; with any other engine both read
				// and write return "" and change nothing.
				if (this.socketEngine is SocketEngine)
				{
					SocketEngine ab = (SocketEngine)this.socketEngine;
					if (aa.e())
					{
						return System.Convert.ToString(ab.e());
					}
					ab.V(aa.U());
				}
			}
			else if (aa.Q("IgnoreResetErrors"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.socketEngine.Gk());
				}
				this.socketEngine.Ya(aa.h());
			}
			else if (aa.Q("MustUseThreadPool"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.socketEngine.Go());
				}
				this.socketEngine.YX(aa.h());
			}
			else if (aa.Q("Blocking"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.socketEngine.YE());
				}
				this.socketEngine.Yo(aa.h());
			}
			else if (aa.Q("ForceDisconnectOnSSLExpiredContext"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetThreadCulture());
				}
				this.SetForceDisconnectOnExpiry(aa.h());
			}
			else if (aa.Q("CertChainFlags"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.certChainFlags);
				}
				this.certChainFlags = aa.U();
			}
			else if (aa.Q("GracefullyShutDownSSL"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.socketEngine.YX());
				}
				this.socketEngine.YE(aa.h());
			}
			else if (aa.Q("SSLAlgorithmList"))
			{
				if (aa.e())
				{
					return this.GetEnabledCipherSuites();
				}
				this.SetEnabledCipherSuites(aa.g());
			}
			else if (aa.Q("SSLSecurityFlags"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetSslSecurityFlags());
				}
				this.SetSslSecurityFlags(aa.U());
			}
			else if (aa.Q("CurrentNTLMUser") && aa.e())
			{
				return (this.ntlmAuthenticator == null) ? "" : this.ntlmAuthenticator.f();
			}
			else if (aa.Q("TLS12SignatureAlgorithms"))
			{
				if (aa.e())
				{
					return this.tls12SignatureAlgorithms;
				}
				// The list is validated before it is stored, so an invalid value throws code 202
				// and leaves the previous list in place.
				this.tls12SignatureAlgorithms = this.ValidateTls12SignatureAlgorithms(aa.D());
			}
			else if (aa.Q("ALPNExtension"))
			{
				if (aa.e())
				{
					return this.alpnProtocols;
				}
				this.alpnProtocols = aa.D();
			}
			else if (aa.Q("AllowWeakDHKeys"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.allowWeakDhKeys);
				}
				this.allowWeakDhKeys = aa.h();
			}
			else if (aa.Q("SSLIncludeCertChain"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetSslIncludeCertChain());
				}
				this.SetSslIncludeCertChain(aa.h());
			}
			else if (aa.Q("SSLEnabledCipherSuites"))
			{
				if (aa.e())
				{
					return this.GetEnabledCipherSuites();
				}
				this.SetEnabledCipherSuites(aa.g());
			}
			else if (aa.Q("ReuseSSLSession"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.ResetSession());
				}
				this.SetNtlmSingleSignOn(aa.h());
			}
			else if (aa.Q("SSLProvider"))
			{
				if (aa.e())
				{
					return this.GetSslProvider() ?? "";
				}
				this.SetSslProvider(aa.D());
			}
			else if (aa.Q("SSLCipherStrength"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetCipherStrength());
				}
				this.SetCipherStrength(aa.U());
			}
			else if (aa.Q("SSLEnabledProtocols"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetEnabledProtocols());
				}
				this.SetEnabledProtocols(aa.U());
			}
			else if (aa.Q("SSLClientMode"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetClientMode());
				}
				this.SetClientMode(aa.h());
			}
			else if (aa.Q("UseDefaultCredentials"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetUseDefaultCredentials());
				}
				this.SetUseDefaultCredentials(aa.h());
			}
			else if (aa.Q("AcceptAnyServerCert"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetAcceptAnyServerCert());
				}
				this.SetAcceptAnyServerCert(aa.h());
			}
			else if (aa.Q("SSLEnableRenegotiation"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetRenegotiationEnabled());
				}
				this.SetRenegotiationEnabled(aa.h());
			}
			else if (aa.Q("ExtendedProtection"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.useExtendedProtection);
				}
				this.useExtendedProtection = aa.h();
			}
			else if (aa.Q("FirewallAutoDetect"))
			{
				// The Firewall* keys recreate the settings object when SetFirewallSettings has set
				// it to null, so they never dereference null.
				if (this.firewallSettings == null)
				{
					this.firewallSettings = new FirewallSettings();
				}
				if (aa.e())
				{
					return System.Convert.ToString(this.firewallSettings.I());
				}
				this.firewallSettings.Q(aa.h());
			}
			else if (aa.Q("FirewallType"))
			{
				if (this.firewallSettings == null)
				{
					this.firewallSettings = new FirewallSettings();
				}
				if (aa.e())
				{
					return System.Convert.ToString(this.firewallSettings.O());
				}
				this.firewallSettings.h(aa.U());
			}
			else if (aa.Q("FirewallHost"))
			{
				if (this.firewallSettings == null)
				{
					this.firewallSettings = new FirewallSettings();
				}
				if (aa.e())
				{
					return this.firewallSettings.y();
				}
				this.firewallSettings.B(aa.D());
			}
			else if (aa.Q("FirewallPort"))
			{
				if (this.firewallSettings == null)
				{
					this.firewallSettings = new FirewallSettings();
				}
				if (aa.e())
				{
					return System.Convert.ToString(this.firewallSettings.L());
				}
				this.firewallSettings.f(aa.U());
			}
			else if (aa.Q("FirewallUser"))
			{
				if (this.firewallSettings == null)
				{
					this.firewallSettings = new FirewallSettings();
				}
				if (aa.e())
				{
					return this.firewallSettings.e();
				}
				this.firewallSettings.V(aa.D());
			}
			else if (aa.Q("FirewallPassword"))
			{
				if (this.firewallSettings == null)
				{
					this.firewallSettings = new FirewallSettings();
				}
				if (aa.e())
				{
					return this.firewallSettings.s();
				}
				this.firewallSettings.K(aa.D());
			}
			else if (aa.Q("FirewallAuthorization"))
			{
				if (this.firewallSettings == null)
				{
					this.firewallSettings = new FirewallSettings();
				}
				if (aa.e())
				{
					return this.firewallSettings.B();
				}
				this.firewallSettings.m(aa.D());
			}
			else if (aa.Q("CloseStreamAfterTransfer"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.closeStreamAfterTransfer);
				}
				this.closeStreamAfterTransfer = aa.h();
			}
			else if (aa.Q("UseSystemSSPI"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.useSystemSspi);
				}
				this.useSystemSspi = aa.h();
			}
			else if (aa.Q("KerberosSPN"))
			{
				if (aa.e())
				{
					return this.kerberosSpn;
				}
				this.kerberosSpn = aa.D();
			}
			else if (aa.Q("TCPKeepAlive"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetTcpKeepAlive());
				}
				this.SetTcpKeepAlive(aa.h());
			}
			else if (aa.Q("KeepAliveTime"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetKeepAliveTime());
				}
				this.SetKeepAliveTime(aa.U());
			}
			else if (aa.Q("KeepAliveInterval"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetKeepAliveInterval());
				}
				this.SetKeepAliveInterval(aa.U());
			}
			else if (aa.Q("LingerTime"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetLingerTime());
				}
				this.SetLingerTime(aa.U());
			}
			else if (aa.Q("Linger"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.GetLinger());
				}
				this.SetLinger(aa.h());
			}
			else if (aa.Q("NoLMResponseNTLMv1"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.noLmResponse);
				}
				this.noLmResponse = aa.h();
			}
			else if (aa.Q("UseNTLMV2"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.IsNonBlocking());
				}
				this.SetNonBlocking(aa.h());
			}
			else if ((aa.Q("KerberosLog") || aa.Q("NegotiateLog")) && aa.e())
			{
				if (this.ntlmAuthenticator != null)
				{
					return this.ntlmAuthenticator.W();
				}
			}
			else if (aa.Q("HTTPErrorEncoding"))
			{
				if (aa.e())
				{
					return this.httpErrorEncoding;
				}
				this.httpErrorEncoding = aa.D();
			}
			else if (aa.Q("ConnectionTimeout"))
			{
				if (aa.e())
				{
					return System.Convert.ToString(this.connectionTimeout);
				}
				this.connectionTimeout = aa.U();
			}
			else if (aa.Q("CACertFilePaths"))
			{
				if (aa.e())
				{
					return this.caCertFilePaths ?? "";
				}
				this.caCertFilePaths = aa.g();
			}
			else if (aa.Q("TLS13SignatureAlgorithms"))
			{
				if (aa.e())
				{
					return this.tls13SignatureAlgorithms;
				}
				this.tls13SignatureAlgorithms = this.ValidateTls13SignatureAlgorithms(aa.D());
			}
			else if (aa.Q("TLS13DHEGroups"))
			{
				if (aa.e())
				{
					return this.tls13DheGroups;
				}
				this.tls13DheGroups = this.ValidateTls13DheGroups(aa.D());
			}
			else if (aa.Q("ProxyExceptionsList"))
			{
				if (aa.e())
				{
					// The list stored here is checked in StartConnection through FirewallPolicy.x
					// to decide whether the remote host bypasses the proxy.
					return this.GetErrorText();
				}
				this.SetErrorText(aa.g());
			}
			else
			{
				return base.GetConfigValue(aa);
			}
			return "";
		}

		internal bool GetThreadCulture()
		{
			bool aa = this.socketEngine.YM();
			return aa;
		}

		internal void SetForceDisconnectOnExpiry(bool aa)
		{
			this.socketEngine.YH(aa);
		}

		public int GetCharsetMode()
		{
			int aa = this.connectionTimeout;
			return aa;
		}

		public void SetNonBlocking(bool aa)
		{
			this.useNtlmV2 = aa;
		}

		public bool IsNonBlocking()
		{
			bool aa = this.useNtlmV2;
			return aa;
		}

		public void SetSynchronizeEvents(bool aa)
		{
			this.socketEngine.Yv(aa);
		}

		public bool GetShiftJisFlag()
		{
			bool aa = this.socketEngine.Yd();
			return aa;
		}

		public void SetIpVersion(int aa)
		{
			this.socketEngine.Yk(aa);
		}

		public string ThrowPendingExceptions()
		{
			string aa = this.httpErrorEncoding;
			return aa;
		}

		/// <summary>
		/// When no owner thread is recorded yet, hands control to eventDispatcher.N(). Open, Write
		/// and SendFromStream call this after a deadline-bounded call while
		/// SynchronizeEventsEnabled is set.
		/// </summary>
		internal void CaptureOwnerThread()
		{
			this.UsesManagedSecurity();
			bool aa = !(base.OwnerThread == null);
			if (!aa)
			{
				this.eventDispatcher.N();
			}
		}

		/// <summary>
		/// After the base wait, closes an idle connection. The limit is ActivityTicks plus
		/// ActivityCount times TimeoutMilliseconds; example: ticks 10,000, count 3 and 1,000 ms
		/// close the connection once the clock reads 13,000 or later. On the owner thread it then
		/// runs the engine's Gj under the lock, drains the dispatcher and rethrows errors recorded
		/// by other threads.
		/// </summary>
		internal override void WaitForTimeout(int aa)
		{
			long ab;
			object ad = null;
			try
			{
				base.WaitForTimeout(aa);
				bool ae = this.ActivityCount <= 0 || base.ActivityTicks <= 0L || !this.IsConnected();
				if (!ae)
				{
					ab = base.ActivityTicks + this.ActivityCount * base.TimeoutMilliseconds - SystemUtil.GetUnixTimeMilliseconds();
					ae = ab > 0L;
					if (!ae)
					{
						this.StartConnection(false, false);
					}
				}
			}
			finally
			{
				bool af = ThreadUtil.U() == base.OwnerThread;
				if (af)
				{
					bool ag = false;
					try
					{
						System.Threading.Monitor.Enter(ad = this.SyncRoot, ref ag);
						this.socketEngine.Gj();
					}
					finally
					{
						bool ah = !ag;
						if (!ah)
						{
							System.Threading.Monitor.Exit(ad);
						}
					}
					this.eventDispatcher.N();
					base.ThrowPendingExceptions();
				}
			}
		}

		public bool IsNotMonoRuntime()
		{
			bool aa = this.closeStreamAfterTransfer;
			return aa;
		}

		public bool IsSingleLineMode()
		{
			bool aa = this.singleLineMode;
			return aa;
		}

		/// <summary>
		/// Turning single-line mode on also stops receiving while clearReceivingOnSingleLine is
		/// set. The engine is updated only when connected (state 2).
		/// </summary>
		public void SetSingleLineMode(bool aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				this.singleLineMode = aa;
				bool ad = !aa || !this.clearReceivingOnSingleLine;
				if (!ad)
				{
					this.SetReceiving(false);
				}
				bool ae = this.state != 2;
				if (!ae)
				{
					this.socketEngine.GR(aa);
				}
			}
			finally
			{
				bool af = !ab;
				if (!af)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		/// <summary>
		/// Allowed only while idle or closing; during connect or while connected it throws 211 and
		/// keeps the old value.
		/// </summary>
		public void SetSslEnabled(bool aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				bool ad = this.state != 0 && !(this.state == 3);
				if (!ad)
				{
					this.firewallListener = aa;
				}
				else
				{
					throw new ExceptionFormatter(211, "Action impossible in control's present state.");
				}
			}
			finally
			{
				bool ae = !ab;
				if (!ae)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		public bool IsSslEnabled()
		{
			bool aa = this.firewallListener;
			return aa;
		}

		public void SetErrorText(string aa)
		{
			this.proxyExceptions = aa;
		}

		public string GetErrorText()
		{
			string aa = this.proxyExceptions;
			return aa;
		}

		public string IsAbsoluteTimeout()
		{
			string aa = this.kerberosSpn;
			return aa;
		}

		/// <summary>
		/// Managed and platform security keep separate flags. UsesManagedSecurity is checked on
		/// each call, so a provider change between set and get shows the other flag.
		/// </summary>
		public bool GetSslIncludeCertChain()
		{
			bool aa = this.UsesManagedSecurity() ? this.includeCertChainManaged : this.includeCertChainPlatform;
			return aa;
		}

		public void SetSslIncludeCertChain(bool aa)
		{
			bool ab = !this.UsesManagedSecurity();
			if (!ab)
			{
				this.includeCertChainManaged = aa;
			}
			else
			{
				this.includeCertChainPlatform = aa;
			}
		}

		public bool ResetSession()
		{
			bool aa = this.reuseSslSession;
			return aa;
		}

		public void SetNtlmSingleSignOn(bool aa)
		{
			this.reuseSslSession = aa;
		}

		/// <summary>
		/// Rejected with 212 while connecting or connected. Setting the current value again does
		/// nothing; a new value also calls the OnReadyForWrite hook.
		/// </summary>
		public void SetProtocolVersion(int aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				bool ad = this.state != 1 && !(this.state == 2);
				if (!ad)
				{
					throw new ExceptionFormatter(212, "Action impossible while connected.");
				}
				ad = aa == this.protocolVersion;
				if (!ad)
				{
					this.protocolVersion = aa;
					this.OnReadyForWrite();
				}
			}
			finally
			{
				bool ae = !ab;
				if (!ae)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		public int GetSynchronizeEvents()
		{
			int aa = this.protocolVersion;
			return aa;
		}

		/// <summary>
		/// True for every protocol version except 3.
		/// </summary>
		public bool UpdateDeadline()
		{
			bool aa = !(this.protocolVersion == 3);
			return aa;
		}

		/// <summary>
		/// Maps version 0 to 1 and keeps any other value. Example: 0 becomes 1, 2 stays 2.
		/// </summary>
		internal virtual void UpdateEffectiveProtocolVersion()
		{
			this.effectiveProtocolVersion = ((this.protocolVersion == 0) ? 1 : this.protocolVersion);
		}

		public bool GetClientMode()
		{
			bool aa = this.clientMode;
			return aa;
		}

		public void SetClientMode(bool aa)
		{
			this.clientMode = aa;
		}

		public bool GetRenegotiationEnabled()
		{
			bool aa = this.renegotiationEnabled;
			return aa;
		}

		public void SetRenegotiationEnabled(bool aa)
		{
			this.renegotiationEnabled = aa;
		}

		public bool GetUseDefaultCredentials()
		{
			bool aa = this.useDefaultCredentials;
			return aa;
		}

		public void SetUseDefaultCredentials(bool aa)
		{
			this.useDefaultCredentials = aa;
		}

		public Certificate GetClientCert()
		{
			Certificate aa = this.clientCert;
			return aa;
		}

		public Certificate GetSslCert()
		{
			Certificate aa = this.sslCert;
			return aa;
		}

		/// <summary>
		/// Null clears the certificate. Otherwise the certificate must pass Tr(), or 223 is thrown;
		/// with platform security on, Mc() must also return a non-zero handle, or 281 is thrown.
		/// </summary>
		public void SetSslCert(Certificate aa)
		{
			bool ab = aa == null;
			if (!ab)
			{
				ab = aa.Tr();
				if (!ab)
				{
					throw new ExceptionFormatter(223, "SSLCert must have a private key.");
				}
				ab = (!SessionBase.PlatformSecurityEnabled || !(aa.Mc() == System.IntPtr.Zero));
				if (!ab)
				{
					throw new ExceptionFormatter(281, "SSLCert must have an X509 certificate.");
				}
			}
			this.sslCert = aa;
		}

		/// <summary>
		/// "Internal" turns off PlatformSecurityEnabled and keeps the stored provider name. Any
		/// other name turns it on and stores the name. The flag is static on SessionBase, so the
		/// change is shared by every session in the process.
		/// </summary>
		public void SetSslProvider(string aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				bool ad = !StringSlicer.t(aa, "Internal");
				if (!ad)
				{
					SessionBase.PlatformSecurityEnabled = false;
				}
				else
				{
					SessionBase.PlatformSecurityEnabled = true;
					this.sslProviderName = Utf8Encoder.x(aa);
				}
			}
			finally
			{
				bool ae = !ab;
				if (!ae)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		/// <summary>
		/// Reports "Internal" under managed security. Otherwise the default "*" is reported as the
		/// Microsoft unified provider name, and any other stored name is returned as set.
		/// </summary>
		public string GetSslProvider()
		{
			string aa;
			bool ab = !this.UsesManagedSecurity();
			if (!ab)
			{
				aa = "Internal";
			}
			else
			{
				ab = !this.sslProviderName.Equals("*");
				if (!ab)
				{
					aa = "Microsoft Unified Security Protocol Provider";
				}
				else
				{
					aa = this.sslProviderName;
				}
			}
			return aa;
		}

		public void SetAcceptAnyServerCert(bool aa)
		{
			this.acceptAnyServerCert = aa;
		}

		public bool GetAcceptAnyServerCert()
		{
			bool aa = this.acceptAnyServerCert;
			return aa;
		}

		public virtual void OnIdleChanged(bool aa)
		{
		}

		public virtual bool IsProxyAllowed()
		{
			bool aa = false;
			return aa;
		}

		public Certificate GetLastSslCert()
		{
			Certificate aa = this.lastServerCert;
			return aa;
		}

		public void SetCipherStrength(int aa)
		{
			this.cipherStrength = aa;
		}

		public int GetCipherStrength()
		{
			int aa = this.cipherStrength;
			return aa;
		}

		public string GetEnabledCipherSuites()
		{
			string aa = this.enabledCipherSuites;
			return aa;
		}

		public void SetEnabledCipherSuites(string aa)
		{
			this.enabledCipherSuites = aa;
		}

		/// <summary>
		/// When both bits of 12288 are set, managed security is forced before the value is stored.
		/// Example: 4032 &amp; 12288 is 0, so the default leaves the backend alone; 4032 | 12288 =
		/// 16320 forces it.
		/// </summary>
		public void SetEnabledProtocols(int aa)
		{
			bool ab = !((aa & 12288) == 12288);
			if (!ab)
			{
				this.SetForceManaged(true);
			}
			this.enabledProtocols = aa;
		}

		public int GetEnabledProtocols()
		{
			int aa = this.enabledProtocols;
			return aa;
		}

		public void SetSslSecurityFlags(int aa)
		{
			this.sslSecurityFlags = aa;
		}

		public int GetSslSecurityFlags()
		{
			int aa = this.sslSecurityFlags;
			return aa;
		}

		/// <summary>
		/// Any exception from CFLib is caught, and the result is then false.
		/// </summary>
		public bool IsMacProxyAvailable()
		{
			try
			{
				return CFLib.IsCFAvailable();
			}
			catch (System.Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Errors are swallowed, leaving ab and ac as the caller set them; DetectSystemProxy seeds
		/// them with "" and -1 and treats those values as no proxy.
		/// </summary>
		public void GetMacProxyInfo(string aa, ref string ab, ref int ac)
		{
			try
			{
				CFLib.GetMacProxy(aa, ref ab, ref ac);
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Stricter than the other setters: only an idle connection (state 0) can take a new
		/// socket; closing (state 3) is also refused with 211.
		/// </summary>
		public virtual void AttachSocket(System.Net.Sockets.Socket aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				bool ad = this.state == 0;
				if (!ad)
				{
					throw new ExceptionFormatter(211, "Action impossible in control's present state.");
				}
				this.socketEngine.Gv(aa);
			}
			finally
			{
				bool ae = !ab;
				if (!ae)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		/// <summary>
		/// Passes false to Open, so Open skips its already-connecting and already-connected checks
		/// and StartConnection receives false as its first argument.
		/// </summary>
		public void Connect()
		{
			this.Open(false);
		}

		/// <summary>
		/// Requires a connection. Response fields are set, the buffer is cleared and given
		/// responseBuffer.g(Properties.f()), and receiving is enabled. It then waits until
		/// ProcessIncomingData stores connectionResponse. Example: aa = 10 with blocks of 4, 4 and
		/// 4 bytes returns all 12 after the third block. A drop throws the pending exception or
		/// 32000.
		/// </summary>
		internal string SendAndWaitForResponse(int aa, string ab)
		{
			string ac;
			bool ad = this.state == 2;
			if (!ad)
			{
				throw new ExceptionFormatter(1117, "Action impossible while not connected.");
			}
			this.expectedResponseLength = aa;
			this.responseCharset = ab;
			this.connectionResponse = null;
			this.responseBuffer.K();
			this.responseBuffer.g(this.Properties.f());
			this.SetReceiving(true);
			while (this.connectionResponse == null)
			{
				bool ae = this.IsConnected();
				if (!ae)
				{
					if (base.PendingException == null)
					{
						throw new ExceptionFormatter(32000, "Connection closed.");
					}
					throw base.PendingException;
				}
				this.WaitRemainingTime();
			}
			this.expectedResponseLength = 0;
			this.responseCharset = null;
			ac = this.connectionResponse;
			return ac;
		}

		public virtual FirewallSettings GetFirewallSettings()
		{
			FirewallSettings aa = this.firewallSettings;
			return aa;
		}

		/// <summary>
		/// Stores a clone so that later changes to the caller's object do not reach this
		/// connection; if Clone throws, the caller's object itself is kept. Null disables proxy
		/// use. Allowed only while idle or closing.
		/// </summary>
		public virtual void SetFirewallSettings(FirewallSettings aa)
		{
			bool ac = false;
			object ad = null;
			try
			{
				System.Threading.Monitor.Enter(ad = this.SyncRoot, ref ac);
				bool ae = this.state != 0 && !(this.state == 3);
				if (!ae)
				{
					ae = !(aa == null);
					if (!ae)
					{
						this.firewallSettings = null;
					}
					else
					{
						try
						{
							this.firewallSettings = (FirewallSettings)aa.Clone();
						}
						catch (System.Exception)
						{
							this.firewallSettings = aa;
						}
						this.firewallSettings.c(false);
					}
				}
				else
				{
					throw new ExceptionFormatter(211, "Action impossible in control's present state.");
				}
			}
			finally
			{
				bool af = !ac;
				if (!af)
				{
					System.Threading.Monitor.Exit(ad);
				}
			}
		}

		public byte[] GetRequestBody()
		{
			byte[] aa = this.firewallData;
			return aa;
		}

		/// <summary>
		/// Copies ac bytes starting at offset ab into a new array, so the caller may reuse its
		/// buffer; null stores an empty array. Allowed only while idle or closing, otherwise 211.
		/// </summary>
		public void SetRequestBody(byte[] aa, int ab, int ac)
		{
			bool ad = false;
			object ae = null;
			try
			{
				System.Threading.Monitor.Enter(ae = this.SyncRoot, ref ad);
				bool af = this.state != 0 && !(this.state == 3);
				if (!af)
				{
					af = !(aa == null);
					if (!af)
					{
						this.firewallData = SessionBase.EmptyBytes;
					}
					else
					{
						this.firewallData = new byte[ac];
						SystemUtil.CopyArray(aa, ab, this.firewallData, 0, ac);
					}
				}
				else
				{
					throw new ExceptionFormatter(211, "Action impossible in control's present state.");
				}
			}
			finally
			{
				bool ag = !ad;
				if (!ag)
				{
					System.Threading.Monitor.Exit(ae);
				}
			}
		}

		public void SetRequestBodyBytes(byte[] aa)
		{
			this.SetRequestBody(aa, 0, (aa == null) ? 0 : aa.Length);
		}

		public virtual void SetLocalHost(string aa)
		{
			string ab;
			bool ac = false;
			object ad = null;
			try
			{
				System.Threading.Monitor.Enter(ad = this.SyncRoot, ref ac);
				bool ae = this.state != 0 && !(this.state == 3);
				if (!ae)
				{
					this.localHost = aa;
					this.socketEngine.YP(Utf8Encoder.x(aa));
				}
				else
				{
					ab = "Cannot change the LocalHost at this time. A connection is in progress.";
					throw new ExceptionFormatter(107, ab);
				}
			}
			finally
			{
				bool af = !ac;
				if (!af)
				{
					System.Threading.Monitor.Exit(ad);
				}
			}
		}

		public virtual string GetLocalHost()
		{
			bool aa = false;
			string ab;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref aa);
				// While connected with a host learned from a SOCKS5 BIND reply, that host is
				// returned; in every other case the engine's value is returned.
				ab = ((this.state == 2 && this.localHost.Length > 0) ? this.localHost : this.socketEngine.Yw());
			}
			finally
			{
				bool ad = !aa;
				if (!ad)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
			return ab;
		}

		public virtual void SetLocalPort(int aa)
		{
			string ab;
			bool ac = false;
			object ad = null;
			try
			{
				System.Threading.Monitor.Enter(ad = this.SyncRoot, ref ac);
				bool ae = this.state != 0 && !(this.state == 3);
				if (!ae)
				{
					this.socketEngine.YG(aa);
				}
				else
				{
					ab = "Cannot change the LocalPort at this time. A connection is in progress.";
					throw new ExceptionFormatter(106, ab);
				}
			}
			finally
			{
				bool af = !ac;
				if (!af)
				{
					System.Threading.Monitor.Exit(ad);
				}
			}
		}

		public virtual int GetLocalPort()
		{
			bool aa = false;
			int ab;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref aa);
				ab = ((this.state == 2 && this.localPort != 0) ? this.localPort : this.socketEngine.YC());
			}
			finally
			{
				bool ad = !aa;
				if (!ad)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
			return ab;
		}

		public void SetRemoteHost(string aa)
		{
			string ab;
			bool ac = false;
			object ad = null;
			try
			{
				System.Threading.Monitor.Enter(ad = this.SyncRoot, ref ac);
				bool ae = this.state != 0 && !(this.state == 3);
				if (!ae)
				{
					this.remoteHost = Utf8Encoder.x(aa);
				}
				else
				{
					ab = "Cannot change the RemoteHost at this time. A connection is in progress.";
					throw new ExceptionFormatter(101, ab);
				}
			}
			finally
			{
				bool af = !ac;
				if (!af)
				{
					System.Threading.Monitor.Exit(ad);
				}
			}
		}

		public string GetRemoteHost()
		{
			string aa = this.remoteHost;
			return aa;
		}

		public void SetRemotePort(int aa)
		{
			string ab;
			bool ac = false;
			object ad = null;
			try
			{
				System.Threading.Monitor.Enter(ad = this.SyncRoot, ref ac);
				bool ae = this.state != 0 && !(this.state == 3);
				if (!ae)
				{
					this.remotePort = aa;
				}
				else
				{
					ab = "Cannot change the RemotePort at this time. A connection is in progress.";
					throw new ExceptionFormatter(100, ab);
				}
			}
			finally
			{
				bool af = !ac;
				if (!af)
				{
					System.Threading.Monitor.Exit(ad);
				}
			}
		}

		public int GetRemotePort()
		{
			int aa = this.remotePort;
			return aa;
		}

		internal void ResetConnectStage()
		{
			base.ResetSession();
			this.connectStage = 0;
		}

		/// <summary>
		/// The wait flag ab is true when RetryCount is positive, or when opening with a positive
		/// connectionTimeout. If no deadline exists yet, ResetConnectStage starts a new one, and
		/// the finally clears it again, so a nested call leaves an outer deadline alone. Opening
		/// while connecting throws 1105 and while connected throws 104.
		/// </summary>
		public void Open(bool aa)
		{
			bool ab;
			bool ac;
			bool ad = false;
			object ae = null;
			try
			{
				System.Threading.Monitor.Enter(ae = this.SyncRoot, ref ad);
				ab = (base.RetryCount > 0 || (aa && this.connectionTimeout > 0));
				ac = (ab && base.DeadlineTicks == 0L);
				bool af = !aa;
				if (!af)
				{
					af = !(this.state == 1);
					if (!af)
					{
						throw new ExceptionFormatter(1105, "Already connecting. If you want to reconnect, close the current connection first.");
					}
					af = !(this.state == 2);
					if (!af)
					{
						throw new ExceptionFormatter(104, "Already connected. If you want to reconnect, close the current connection first.");
					}
					af = !ac;
					if (!af)
					{
						this.ResetConnectStage();
					}
					else
					{
						this.connectStage = 0;
					}
				}
				try
				{
					this.StartConnection(aa, ab);
				}
				finally
				{
					af = !ac;
					if (!af)
					{
						base.DeadlineTicks = 0L;
						af = !base.SynchronizeEventsEnabled;
						if (!af)
						{
							this.CaptureOwnerThread();
						}
					}
				}
			}
			finally
			{
				bool ag = !ad;
				if (!ag)
				{
					System.Threading.Monitor.Exit(ae);
				}
			}
		}

		/// <summary>
		/// aa true opens and aa false closes. ab makes the caller wait until state changes and TLS
		/// negotiation ends. RetryCount is swapped for connectionTimeout during a timed open and
		/// restored in the finally; the deadline is restored only when AbsoluteTimeoutEnabled is
		/// set.
		/// </summary>
		internal void StartConnection(bool aa, bool ab)
		{
			int ac = base.RetryCount;
			long ad = base.DeadlineTicks;
			bool ae = false;
			bool af;
			int ag;
			ExceptionFormatter ah;
			bool ai = !aa || !ab || !(this.connectionTimeout > 0);
			if (!ai)
			{
				base.RetryCount = this.connectionTimeout;
				ae = true;
				this.ResetConnectStage();
			}
			try
			{
				ai = !aa;
				if (!ai)
				{
					this.UpdateEffectiveProtocolVersion();
					// Auto-detect runs only when not connected and FirewallAutoDetect is on. A
					// true result from FirewallPolicy.h sets the firewall type to 0 (direct);
					// otherwise DetectSystemProxy may fill in a proxy.
					ai = this.IsConnected() || this.firewallSettings == null || !this.firewallSettings.I();
					if (!ai)
					{
						ai = FirewallPolicy.h(this.remoteHost, this.remotePort, (string)null);
						if (!ai)
						{
							this.DetectSystemProxy();
						}
						else
						{
							this.firewallSettings.h(0);
						}
					}
					af = FirewallPolicy.x(this.GetErrorText(), this.remoteHost, this.remotePort, (string)null);
					ai = this.firewallSettings == null;
					if (!ai)
					{
						this.firewallSettings.y(!af);
					}
					// The socket goes straight to the remote host when no proxy is configured
					// (null or type 0) or the host matches the exception list. Example: type 1
					// with the host in the list gives af true, so the remote host and port are
					// used.
					ai = (!(this.firewallSettings == null) && this.firewallSettings.O() != 0) ? af : true;
					if (!ai)
					{
						this.socketEngine.YY(this.firewallSettings.y());
						this.socketEngine.Yb(this.firewallSettings.L());
					}
					else
					{
						this.socketEngine.YY(this.remoteHost);
						this.socketEngine.Yb(this.remotePort);
					}
					// Clears response text, moves to connecting, restarts the proxy step counter
					// and clears the response buffer and the recorded error before the engine
					// starts, so leftovers from an earlier attempt are not seen.
					this.lastResponse = "";
					this.state = 1;
					this.proxyStage = 0;
					this.responseBuffer.K();
					this.RecordException(null);
					this.socketEngine.Gk(true);
				}
				else
				{
					// Closing an idle connection only tells the engine to close and returns;
					// otherwise state 3 marks the close in progress.
					ai = !(this.state == 0);
					if (!ai)
					{
						this.socketEngine.Tj(false, false);
						return;
					}
					this.state = 3;
				}
				this.connectMode = (ab ? 1 : 2);
				ag = this.state;
				try
				{
					// If the engine throws, state drops to 0 before the error is rethrown, so the
					// setters that need an idle connection work again.
					this.socketEngine.Tj(aa, ab);
				}
				catch (ExceptionFormatter ao)
				{
					ah = ao;
					this.state = 0;
					throw ah;
				}
				ai = !(this.connectMode == 1);
				if (!ai)
				{
					// Waits in slices until a handler changes state or TLS ends. A timeout or
					// other wait error forces state 0, closes the engine and rethrows.
					while (ag == this.state || this.negotiatingSsl)
					{
						try
						{
							this.WaitRemainingTime();
						}
						catch (ExceptionFormatter ap)
						{
							ah = ap;
							this.state = 0;
							this.socketEngine.Tj(false, false);
							throw ah;
						}
					}
				}
			}
			finally
			{
				ai = !ae;
				if (!ai)
				{
					base.RetryCount = ac;
					ai = !base.AbsoluteTimeoutEnabled;
					if (!ai)
					{
						base.DeadlineTicks = ad;
					}
				}
			}
		}

		/// <summary>
		/// Blank or null gives "". Each comma token must be two parts joined by "-": a hash name
		/// and a signature name from the fixed lists, where "all" fits either side. Example:
		/// "SHA256-RSA,sha1-all" passes and is stored as typed, while "sha256" fails with 202.
		/// </summary>
		private string ValidateTls12SignatureAlgorithms(string aa)
		{
			string[] ab;
			string[] ad;
			string ae;
			string af;
			string ag;
			bool ah = !(aa == null);
			if (!ah)
			{
				ag = "";
			}
			else
			{
				aa = aa.Trim();
				ah = !(aa.Length == 0);
				if (!ah)
				{
					ag = "";
				}
				else
				{
					ab = Utf8Encoder.N(aa, ",", true, false);
					for (int ac = 0; ac < ab.Length; ac++)
					{
						ad = Utf8Encoder.N(ab[ac], "-", true, false);
						ah = !(ad.Length == 2);
						if (ah)
						{
							throw new ExceptionFormatter(202, "Invalid TLS12SignatureAlgorithms value '" + ab[ac] + "'.");
						}
						ae = ad[0].Trim().ToLower();
						af = ad[1].Trim().ToLower();
						ah = !ae.Equals("none") && !ae.Equals("md5") && !ae.Equals("sha1") && !ae.Equals("sha224") && !ae.Equals("sha256") && !ae.Equals("sha384") && !ae.Equals("sha512") && !ae.Equals("all") || !af.Equals("anonymous") && !af.Equals("rsa") && !af.Equals("dsa") && !af.Equals("ecdsa") && !af.Equals("all");
						if (ah)
						{
							throw new ExceptionFormatter(202, "Invalid TLS12SignatureAlgorithms value '" + ab[ac] + "'.");
						}
					}
					ag = aa;
				}
			}
			return ag;
		}

		/// <summary>
		/// Blank or null gives "". Each comma token is checked with String.Contains against the
		/// allowed list text, so a token passes whenever it appears anywhere inside that text; a
		/// failing token throws 202.
		/// </summary>
		private string ValidateTls13SignatureAlgorithms(string aa)
		{
			string[] ab;
			string ad;
			bool ae = !(aa == null);
			if (!ae)
			{
				ad = "";
			}
			else
			{
				aa = aa.Trim();
				ae = !(aa.Length == 0);
				if (!ae)
				{
					ad = "";
				}
				else
				{
					ab = Utf8Encoder.N(aa, ",", true, false);
					for (int ac = 0; ac < ab.Length; ac++)
					{
						ae = "rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512".Contains(ab[ac]);
						if (!ae)
						{
							throw new ExceptionFormatter(202, "Invalid TLS13SignatureAlgorithms value '" + ab[ac] + "'.");
						}
					}
					ad = aa;
				}
			}
			return ad;
		}

		/// <summary>
		/// Same check as ValidateTls13SignatureAlgorithms, against the five ffdhe group names;
		/// blank input gives "" and a failing token throws 202.
		/// </summary>
		private string ValidateTls13DheGroups(string aa)
		{
			string[] ab;
			string ad;
			bool ae = !(aa == null);
			if (!ae)
			{
				ad = "";
			}
			else
			{
				aa = aa.Trim();
				ae = !(aa.Length == 0);
				if (!ae)
				{
					ad = "";
				}
				else
				{
					ab = Utf8Encoder.N(aa, ",", true, false);
					for (int ac = 0; ac < ab.Length; ac++)
					{
						ae = "ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192".Contains(ab[ac]);
						if (!ae)
						{
							throw new ExceptionFormatter(202, "Invalid TLS13DHEGroups value '" + ab[ac] + "'.");
						}
					}
					ad = aa;
				}
			}
			return ad;
		}

		/// <summary>
		/// Under the runtime test and CoreFoundation, the system proxy for an https URL to the host
		/// gives type 1 and a socks URL gives type 3; the first hit wins. Otherwise the
		/// FirewallPolicy list is scanned, and the last "socks=" entry containing ":" gives host
		/// and port for type 3; a port that is not a number makes int.Parse throw FormatException.
		/// </summary>
		private void DetectSystemProxy()
		{
			string aa;
			int ab;
			Tokenizer ac;
			string ad;
			int ae;
			string af;
			int ag;
			int ah;
			bool ai = !SessionBase.IsNotMonoRuntime();
			if (!ai)
			{
				ai = !this.IsMacProxyAvailable();
				if (!ai)
				{
					aa = "";
					ab = -1;
					this.GetMacProxyInfo("https://" + this.remoteHost, ref aa, ref ab);
					ai = (aa.Length <= 0 || !(ab > -1));
					if (!ai)
					{
						this.firewallSettings.B(aa);
						this.firewallSettings.f(ab);
						this.firewallSettings.h(1);
						return;
					}
					this.GetMacProxyInfo("socks://" + this.remoteHost + ":" + this.remotePort, ref aa, ref ab);
					ai = (aa.Length <= 0 || !(ab > -1));
					if (!ai)
					{
						this.firewallSettings.B(aa);
						this.firewallSettings.f(ab);
						this.firewallSettings.h(3);
						return;
					}
				}
			}
			ai = FirewallPolicy.Q(this.raiseProxyReadErrors);
			if (ai)
			{
				ac = new Tokenizer(FirewallPolicy.B(this.raiseProxyReadErrors), ";");
				ad = "";
				ae = -1;
				while (ac.HasMoreTokens())
				{
					af = ac.NextToken();
					ag = af.IndexOf("=");
					ah = af.IndexOf(":");
					ai = (!(ag > -1) || !(ah > -1) || !af.StartsWith("socks="));
					if (!ai)
					{
						ad = Utf8Encoder.r(af, ag + 1, ah);
						ae = int.Parse(Utf8Encoder.Fe(af, ah + 1).Trim());
					}
				}
				ai = (ad.Length <= 0 || !(ae > -1));
				if (!ai)
				{
					this.firewallSettings.B(ad);
					this.firewallSettings.f(ae);
					this.firewallSettings.h(3);
				}
			}
		}

		public void SetReconnectPending(bool aa)
		{
			this.reconnectPending = aa;
		}

		public bool IsConnected()
		{
			bool aa = this.state == 2;
			return aa;
		}

		/// <summary>
		/// Stores the flag at any time, but the engine hears about it only while connected;
		/// StartSecureSession applies the stored value once the connection is up.
		/// </summary>
		public void SetReceiving(bool aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				this.receiving = aa;
				bool ad = !(this.state == 2);
				if (!ad)
				{
					this.socketEngine.Gk(aa);
				}
			}
			finally
			{
				bool ae = !ab;
				if (!ae)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		public bool IsReceiving()
		{
			bool aa = this.receiving;
			return aa;
		}

		/// <summary>
		/// Stores Utf8Encoder.r(aa) as the terminator and pushes it to the engine only while
		/// connected; otherwise RestoreLineSettings applies it after connecting.
		/// </summary>
		public void SetTransferBuffer(byte[] aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				this.eol = Utf8Encoder.r(aa);
				bool ad = !(this.state == 2);
				if (!ad)
				{
					this.socketEngine.Gi(this.eol);
				}
			}
			finally
			{
				bool ae = !ab;
				if (!ae)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		public byte[] GetTransferBuffer()
		{
			byte[] aa = this.eol;
			return aa;
		}

		/// <summary>
		/// Needs a blocking engine (YE()) or a non-zero GetPendingException(), else 702. Reads
		/// blocks of OutBufferSize bytes (65536 when that is 0) and sends each under the lock in
		/// 65536-byte pieces. A read IOException becomes 305. The stream is closed when ab is true,
		/// and close errors are ignored.
		/// </summary>
		public virtual void SendFromStream(StreamWrapper aa, bool ab)
		{
			object ai = null;
			bool ac;
			byte[] ad;
			int ae;
			bool af;
			System.IO.IOException ag;
			bool ah;
			try
			{
				ah = (this.socketEngine.YE() || this.GetPendingException() != 0);
				if (!ah)
				{
					throw new ExceptionFormatter(702, "This operation cannot be performed in a non-blocking manner.");
				}
				ac = (base.RetryCount > 0 && base.DeadlineTicks == 0L);
				ah = !ac;
				if (!ah)
				{
					this.ResetConnectStage();
				}
				try
				{
					ad = new byte[(this.GetOutBufferSize() == 0) ? 65536 : this.GetOutBufferSize()];
					ae = -1;
					while ((ae = aa.ReadBlock(ad, 0, ad.Length)) > 0)
					{
						af = false;
						try
						{
							System.Threading.Monitor.Enter(ai = this.SyncRoot, ref af);
							this.ReadBuffered(ad, 0, ae, 1);
							ah = !this.countBytesSent;
							if (!ah)
							{
								this.bytesSent += ae;
							}
						}
						finally
						{
							ah = !af;
							if (!ah)
							{
								System.Threading.Monitor.Exit(ai);
							}
						}
					}
				}
				finally
				{
					ah = !ac;
					if (!ah)
					{
						base.DeadlineTicks = 0L;
						ah = !base.SynchronizeEventsEnabled;
						if (!ah)
						{
							this.CaptureOwnerThread();
						}
					}
				}
			}
			catch (System.IO.IOException ao)
			{
				ag = ao;
				throw new ExceptionFormatter(305, "Cannot read from stream: " + ExceptionFormatter.L(ag));
			}
			finally
			{
				try
				{
					ah = !ab || aa == null;
					if (!ah)
					{
						aa.Close();
					}
				}
				catch (System.IO.IOException aq)
				{
					ag = aq;
				}
			}
		}

		protected internal virtual void CloseQuietly()
		{
			try
			{
				this.StartConnection(false, false);
			}
			catch (ExceptionFormatter)
			{
			}
		}

		/// <summary>
		/// A null or empty buffer is a no-op. Otherwise the call needs state 2 (1117 if not) and
		/// hands the bytes to the engine in one nT call, under the same deadline handling as Open.
		/// </summary>
		public virtual void Write(byte[] aa, int ab, int ac)
		{
			this.countBytesSent = false;
			bool ad;
			bool ae;
			bool af = !(aa == null) && ac != 0;
			object ag = null;
			if (!af)
			{
			}
			else
			{
				ae = false;
				try
				{
					System.Threading.Monitor.Enter(ag = this.SyncRoot, ref ae);
					af = !(this.state == 2);
					if (!af)
					{
						ad = (base.RetryCount > 0 && base.DeadlineTicks == 0L);
						af = !ad;
						if (!af)
						{
							this.ResetConnectStage();
						}
						try
						{
							this.socketEngine.nT(aa, ab, ac);
						}
						finally
						{
							af = !ad;
							if (!af)
							{
								base.DeadlineTicks = 0L;
								af = !base.SynchronizeEventsEnabled;
								if (!af)
								{
									this.CaptureOwnerThread();
								}
							}
						}
					}
					else
					{
						throw new ExceptionFormatter(1117, "Action impossible while not connected.");
					}
				}
				finally
				{
					af = !ae;
					if (!af)
					{
						System.Threading.Monitor.Exit(ag);
					}
				}
			}
		}

		/// <summary>
		/// Sends ac bytes from offset ab in pieces of at most ae bytes. Example: 150,000 bytes with
		/// ae = 65536 go as 65536, 65536 and 18928. State is checked before each piece, so a drop
		/// midway throws 1117 after part of the data is sent.
		/// </summary>
		internal void WriteInChunks(byte[] aa, int ab, int ac, int ad, int ae)
		{
			object ah = null;
			int af;
			bool ag = false;
			bool ai;
			try
			{
				System.Threading.Monitor.Enter(ah = this.SyncRoot, ref ag);
				while (ac > 0)
				{
					ai = !(this.state == 2);
					if (!ai)
					{
						af = ((ac > ae) ? ae : ac);
						this.socketEngine.Xa(aa, ab, af, ad);
						ab += af;
						ac -= af;
					}
					else
					{
						throw new ExceptionFormatter(1117, "Action impossible while not connected.");
					}
				}
			}
			finally
			{
				ai = !ag;
				if (!ai)
				{
					System.Threading.Monitor.Exit(ah);
				}
			}
		}

		internal void WriteBuffer(byte[] aa, int ab)
		{
			this.WriteInChunks(aa, 0, aa.Length, ab, 65536);
		}

		internal void ReadBuffered(byte[] aa, int ab, int ac, int ad)
		{
			this.WriteInChunks(aa, ab, ac, ad, 65536);
		}

		public void SetMaxLineLength(int aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				this.maxLineLength = aa;
				this.socketEngine.Gl(aa);
			}
			finally
			{
				bool ad = !ab;
				if (!ad)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		public int GetMaxLineLength()
		{
			int aa = this.maxLineLength;
			return aa;
		}

		public bool GetUseHttpPolicyFileMethod()
		{
			bool aa = this.socketEngine.GH();
			return aa;
		}

		public void SetUseHttpPolicyFileMethod(bool aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				this.socketEngine.Gq(aa);
			}
			finally
			{
				bool ad = !ab;
				if (!ad)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		public void SetLinger(bool aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				this.socketEngine.Yj(aa);
			}
			finally
			{
				bool ad = !ab;
				if (!ad)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		public bool GetLinger()
		{
			bool aa = this.socketEngine.YP();
			return aa;
		}

		public void SetLingerTime(int aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				this.socketEngine.Yq(aa);
			}
			finally
			{
				bool ad = !ab;
				if (!ad)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		public int GetLingerTime()
		{
			int aa = this.socketEngine.YG();
			return aa;
		}

		public void SetTcpNoDelay(bool aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				this.socketEngine.Yi(aa);
			}
			finally
			{
				bool ad = !ab;
				if (!ad)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		public bool GetTcpNoDelay()
		{
			bool aa = this.socketEngine.Yb();
			return aa;
		}

		public void SetTcpKeepAlive(bool aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				this.socketEngine.Yl(aa);
			}
			finally
			{
				bool ad = !ab;
				if (!ad)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		public bool GetTcpKeepAlive()
		{
			bool aa = this.socketEngine.Yo();
			return aa;
		}

		public void SetKeepAliveTime(int aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				this.socketEngine.YS(aa);
			}
			finally
			{
				bool ad = !ab;
				if (!ad)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		public int GetKeepAliveTime()
		{
			int aa = this.socketEngine.Yv();
			return aa;
		}

		public void SetKeepAliveInterval(int aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				this.socketEngine.YZ(aa);
			}
			finally
			{
				bool ad = !ab;
				if (!ad)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		public int GetKeepAliveInterval()
		{
			int aa = this.socketEngine.Yk();
			return aa;
		}

		public virtual void SetInBufferSize(int aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				this.socketEngine.bM(aa);
			}
			finally
			{
				bool ad = !ab;
				if (!ad)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		public int GetInBufferSize()
		{
			int aa = this.socketEngine.Yj();
			return aa;
		}

		public virtual void SetOutBufferSize(int aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				this.socketEngine.bX(aa);
			}
			finally
			{
				bool ad = !ab;
				if (!ad)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		public int GetOutBufferSize()
		{
			int aa = this.socketEngine.Yq();
			return aa;
		}

		internal void SetMaxTransferRate(long aa)
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				this.socketEngine.Yn(aa);
			}
			finally
			{
				bool ad = !ab;
				if (!ad)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		internal long GetMaxTransferRate()
		{
			long aa = this.socketEngine.Gv();
			return aa;
		}

		/// <summary>
		/// Also passes whether the count is positive to the engine setter that the "Blocking" key
		/// uses, so any positive retry count turns that on.
		/// </summary>
		public override void SetRetryCount(int aa)
		{
			base.SetRetryCount(aa);
			this.socketEngine.Yo((aa > 0));
		}

		/// <summary>
		/// Builds a "User-Agent:" header line with CRLF from the firewall settings' p() text; it is
		/// empty when Utf8Encoder.xP is true for that text.
		/// </summary>
		private string BuildUserAgentHeader()
		{
			string aa = this.firewallSettings.p();
			string ab;
			bool ac = Utf8Encoder.xP(aa);
			if (!ac)
			{
				ab = "User-Agent: " + aa + "\r\n";
			}
			else
			{
				ab = "";
			}
			return ab;
		}

		/// <summary>
		/// Sends "CONNECT host:port HTTP/1.0", a Basic Proxy-Authorization line when the
		/// FirewallAuthorization value is non-empty (passed through unchanged), and the User-Agent
		/// line. firewallData follows, and the final CRLF ends the header block.
		/// </summary>
		private void SendHttpTunnelRequest()
		{
			string aa;
			string ab;
			aa = (("CONNECT " + this.remoteHost + ":") + this.remotePort + " HTTP/1.0") + "\r\n";
			ab = this.firewallSettings.B();
			bool ac = ab.Length <= 0;
			if (!ac)
			{
				aa = (((aa + "Proxy-Authorization: Basic ") + ab) + "\r\n");
			}
			aa += this.BuildUserAgentHeader();
			this.SendBytes(Utf8Encoder.xM(aa.ToString()));
			bool ad = this.firewallData.Length <= 0;
			if (!ad)
			{
				this.SendBytes(this.firewallData);
			}
			this.SendBytes(SessionBase.CrLfBytes);
		}

		/// <summary>
		/// Gathers the CONNECT status line while proxyStatusLine is null, dropping a trailing CR.
		/// Header lines that follow are skipped until an empty line or one starting with CR, and
		/// then the status digit decides. Every piece, with the dropped CR left out, is also passed
		/// to OnDataReceived.
		/// </summary>
		private void ProcessTunnelResponse(byte[] aa, bool ab)
		{
			int ac = aa.Length;
			int ad;
			bool af = this.proxyStatusLine != null;
			if (!af)
			{
				af = !ab;
				if (!af)
				{
					this.proxyBuffer.h(aa, 0, aa.Length);
					ad = this.proxyBuffer.f();
					af = !(this.proxyBuffer.h(ad - 1) == 13);
					if (!af)
					{
						ad--;
						ac--;
					}
					this.proxyStatusLine = this.proxyBuffer.B(0, ad);
				}
				else
				{
					this.proxyBuffer.N(aa);
				}
			}
			else
			{
				af = !ab || (aa.Length != 0 && aa[0] != 13);
				if (!af)
				{
					try
					{
						// Index 9 is the first status digit in "HTTP/1.x NNN". Example: "HTTP/1.0
						// 200" has '2' there, so the tunnel is accepted. Any other digit is an error.
						// A status line shorter than 10 bytes throws, and the catch reports it as a
						// firewall error.
						af = !(this.proxyStatusLine[9] == 50);
						if (!af)
						{
							this.CompleteConnection();
						}
						else
						{
							throw new ExceptionFormatter(118, "Firewall error. " + Utf8Encoder.FY(this.proxyStatusLine, this.httpErrorEncoding) + ".");
						}
					}
					catch (System.Exception)
					{
						throw new ExceptionFormatter(118, "Firewall error. " + Utf8Encoder.FY(this.proxyStatusLine, this.httpErrorEncoding) + ".");
					}
				}
			}
			// ac is shorter than aa only when the status line's trailing CR was dropped, so only
			// that case needs a trimmed copy.
			af = !(ac == aa.Length);
			if (!af)
			{
				this.OnDataReceived(aa);
			}
			else
			{
				this.OnDataReceived(Utf8Encoder.D(aa, 0, ac));
			}
		}

		/// <summary>
		/// Type 4 uses the NTLM scheme; every other type that reaches here (type 5) uses Negotiate.
		/// </summary>
		private string GetProxyAuthScheme()
		{
			string aa = (this.firewallSettings.O() == 4) ? "NTLM" : "Negotiate";
			return aa;
		}

		/// <summary>
		/// Channel binding source for NTLM: the engine's current GZ() object's YZ(), or null before
		/// any TLS session exists.
		/// </summary>
		private object GetChannelBindingContext()
		{
			object aa = (this.socketEngine.GZ() == null) ? null : this.socketEngine.GZ().YZ();
			return aa;
		}

		/// <summary>
		/// Lazily builds the authenticator with the SSPI and extended-protection flags and the last
		/// server certificate. The challenge text ae is converted and passed in with user,
		/// password, domain and target. A null token gives ""; otherwise the encoded token has
		/// CRLFs removed so it fits one header line. Any failure becomes code 0.
		/// </summary>
		internal string GenerateAuthToken(string aa, string ab, string ac, string ad, string ae)
		{
			byte[] af;
			byte[] ag;
			string ah;
			string aj;
			bool ak = !(this.ntlmAuthenticator == null);
			if (!ak)
			{
				this.ntlmAuthenticator = new NtlmAuthenticator(false, this.useSystemSspi, this.useExtendedProtection);
				this.ntlmAuthenticator.U(this.IsNonBlocking());
				this.ntlmAuthenticator.K(this.GetLastSslCert());
			}
			try
			{
				this.ntlmAuthenticator.t(this.noLmResponse);
				af = Utf8Encoder.U(Utf8Encoder.xQ(ae));
				ag = this.ntlmAuthenticator.i(aa, ab, this.proxyDomain, ac, ad, af, this.GetChannelBindingContext());
				ak = !(ag == null);
				if (!ak)
				{
					aj = "";
				}
				else
				{
					ah = Utf8Encoder.xa(Utf8Encoder.t(ag));
					aj = ah.Replace("\r\n", "");
				}
			}
			catch (System.Exception ai)
			{
				throw new ExceptionFormatter(0, ExceptionFormatter.L(ai));
			}
			return aj;
		}

		protected virtual void SendBytes(byte[] aa)
		{
			this.socketEngine.Yw(aa);
		}

		/// <summary>
		/// First leg: a token made from an empty challenge goes in a CONNECT with keep-alive, so
		/// the proxy can answer with its challenge on the same socket. The header block ends before
		/// firewallData. proxyStage 1 makes ProcessNtlmResponse read the status line next.
		/// </summary>
		private void SendNegotiateTunnelRequest()
		{
			string aa = this.GenerateAuthToken(this.GetProxyAuthScheme(), this.firewallSettings.e(), this.firewallSettings.s(), this.GetRemoteHost(), "");
			string ab;
			ab = ((((((((("CONNECT " + this.remoteHost + ":") + this.remotePort) + " HTTP/1.0") + "\r\nProxy-Authorization: ") + this.GetProxyAuthScheme()) + " ") + aa) + "\r\nProxy-Connection: Keep-Alive\r\n") + this.BuildUserAgentHeader()) + "\r\n";
			this.SendBytes(Utf8Encoder.xM(ab.ToString()));
			bool ac = this.firewallData.Length <= 0;
			if (!ac)
			{
				this.SendBytes(this.firewallData);
			}
			this.proxyStage = 1;
		}

		/// <summary>
		/// Sends the first Digest CONNECT with no credentials so the proxy answers with a
		/// Proxy-Authenticate challenge; proxyStage 1 makes ProcessDigestResponse read the status
		/// line next.
		/// </summary>
		private void SendDigestTunnelRequest()
		{
			string aa;
			aa = ((((((((("CONNECT " + this.remoteHost + ":") + this.remotePort) + " HTTP/1.0") + "\r\nHost: ") + this.remoteHost) + ":") + this.remotePort) + "\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\n") + this.BuildUserAgentHeader()) + "\r\n";
			this.SendBytes(Utf8Encoder.xM(aa.ToString()));
			bool ab = this.firewallData.Length <= 0;
			if (!ab)
			{
				this.SendBytes(this.firewallData);
			}
			this.proxyStage = 1;
		}

		/// <summary>
		/// Appends each piece to responseBuffer and acts when ab is true or the engine's GE() is
		/// false. The buffer is cleared after each step, so a step sees a single line or body
		/// block.
		/// </summary>
		private void ProcessDigestResponse(byte[] aa, bool ab)
		{
			this.responseBuffer.N(aa);
			string ac;
			int ad;
			int ae;
			string af;
			string ag;
			int ah;
			string ai;
			string aj;
			string ak;
			string am;
			string an;
			bool ao = ab || !this.socketEngine.GE();
			if (!ao)
			{
			}
			else
			{
				ac = "";
				ad = 0;
				ae = 0;
				af = "";
				ag = "";
				int ap = this.proxyStage;
				switch (ap)
				{
					// Status line. Example: "HTTP/1.0 407 Proxy Authentication Required" gives ad
					// = 8, ae = 12, af = "407" and ag the reason text. A 2xx reply completes
					// without auth, 401 or 407 moves on to the headers, and anything else closes,
					// fires OnError and throws 118.
					case 1:
					{
						ac = this.responseBuffer.D();
						ad = ac.IndexOf(" ");
						ae = ac.IndexOf(" ", ad + 1);
						af = StringSlicer.g(ac, ad + 1, ae);
						ag = StringSlicer.c(ac, ae + 1);
						ah = int.Parse(af.Trim());
						ao = ah == 401 || ah == 407 || af[0] == '2';
						if (!ao)
						{
							this.StartConnection(false, false);
							this.OnError(118, ac);
							ai = "Firewall error while attempting digest authentication. Expected 401 or 407 but got: " + ah + " " + ag;
							throw new ExceptionFormatter(118, ai);
						}
						this.responseBuffer.K();
						ao = !(af[0] == '2');
						if (!ao)
						{
							this.proxyStage = 6;
							this.socketEngine.GR(this.savedSingleLineMode);
							this.socketEngine.Gi(this.savedEol);
							this.CompleteConnection();
						}
						else
						{
							this.proxyStage = 2;
						}
						break;
					}

					// Header lines. The empty line ends them: a chunked body goes to stage 7 to
					// read a size line, and any other body goes to stage 3 with line mode and
					// terminator off so raw bytes can be counted. Content-Length, a digest
					// Proxy-Authenticate value and a chunked Transfer-Encoding are recorded.
					case 2:
						ac = this.responseBuffer.D();
						ao = !(ac.Length == 0);
						if (!ao)
						{
							ao = !this.chunked;
							if (!ao)
							{
								this.proxyStage = 7;
								break;
							}
							this.proxyStage = 3;
							this.socketEngine.GR(false);
							this.socketEngine.Gi(SessionBase.EmptyBytes);
						}
						aj = HeaderParser.U(ac);
						ak = HeaderParser.K(ac);
						ao = !StringSlicer.t(aj, "Content-Length");
						if (!ao)
						{
							this.contentLength = int.Parse(ak.Trim());
							this.bytesRead = 0;
							this.chunked = false;
						}
						else
						{
							ao = !StringSlicer.t(aj, "Proxy-Authenticate");
							if (!ao)
							{
								ao = !ak.ToLower().Trim().StartsWith("digest");
								if (!ao)
								{
									this.digestAuthenticator.s(ak);
								}
							}
							else
							{
								ao = !StringSlicer.t(aj, "Transfer-Encoding");
								if (!ao)
								{
									ao = (ak.Length <= 0 || !StringSlicer.t(ak, "Chunked"));
									if (!ao)
									{
										this.chunked = true;
									}
								}
							}
						}
						break;
					// Hex chunk-size line. Example: "1a" gives contentLength 26 and stage 3; "0"
					// ends the body, switches the engine to raw reads and sets stage 4, which runs
					// when the next data arrives.
					case 7:
						try
						{
							this.contentLength = int.Parse(this.responseBuffer.D().Trim(), System.Globalization.NumberStyles.HexNumber);
							this.bytesRead = 0;
							ao = !(this.contentLength == 0);
							if (!ao)
							{
								this.socketEngine.GR(false);
								this.socketEngine.Gi(SessionBase.EmptyBytes);
								this.proxyStage = 4;
							}
							else
							{
								this.proxyStage = 3;
							}
						}
						catch (System.Exception al)
						{
							throw new ExceptionFormatter(118, "Failed to parse trunked length: " + ExceptionFormatter.L(al));
						}
						break;
					// Counts body bytes. Example: Content-Length 100 with blocks of 60 and 40
					// bytes stays here after the first block and falls through to stage 4 on the
					// second. A chunked body returns to stage 7 when the chunk is complete.
					case 3:
					{
						this.bytesRead += aa.Length;
						ao = (this.chunked || !(this.bytesRead < this.contentLength));
						if (!ao)
						{
							break;
						}
						ao = !this.chunked;
						if (!ao)
						{
							ao = (this.bytesRead >= this.contentLength);
							if (!ao)
							{
								this.bytesRead += 2;
							}
							else
							{
								this.proxyStage = 7;
							}
							break;
						}

						this.proxyStage = 4;
						goto case 4;
					}

					// Loads user and password into the Digest authenticator, computes it for
					// CONNECT with firewallSettings.g() and an empty body, and resends CONNECT
					// with the resulting Proxy-Authorization line.
					case 4:
					{
						this.digestAuthenticator.J(this.firewallSettings.e(), this.firewallSettings.s());
						this.digestAuthenticator.t("CONNECT", this.firewallSettings.g(), SessionBase.EmptyBytes);
						am = this.digestAuthenticator.y();
						an = ((((((("CONNECT " + this.GetRemoteHost() + ":") + this.GetRemotePort() + " HTTP/1.0") + "\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\nProxy-Authorization: ") + am) + "\r\n") + this.BuildUserAgentHeader()) + "\r\n");
						this.SendBytes(Utf8Encoder.xM(an));
						this.proxyStage = 5;
						break;
					}

					// The authenticated reply must start with 2; anything else closes, fires
					// OnError with the proxy text and throws 118. Success restores the saved
					// engine line settings before completing.
					case 5:
						ac = this.responseBuffer.D();
						ad = ac.IndexOf(" ");
						ae = ac.IndexOf(" ", ad + 1);
						af = StringSlicer.g(ac, ad + 1, ae);
						ag = StringSlicer.c(ac, ae + 1);
						ao = af[0] == '2';
						if (!ao)
						{
							this.StartConnection(false, false);
							this.OnError(118, this.proxyBuffer.D());
							ai = "Firewall error after digest authentication. Expected a status code beginning with 2 but got: " + af + " " + ag;
							throw new ExceptionFormatter(118, ai);
						}
						this.responseBuffer.K();
						this.proxyStage = 6;
						this.socketEngine.GR(this.savedSingleLineMode);
						this.socketEngine.Gi(this.savedEol);
						this.CompleteConnection();
						break;
				}
				this.responseBuffer.K();
			}
		}

		/// <summary>
		/// Acts only on complete lines (ab true), after appending them to responseBuffer. Steps: 1
		/// status, 2 headers, 6 chunk size, 3 body skipping and the second token, 4 final status, 5
		/// the rest of the final headers.
		/// </summary>
		private void ProcessNtlmResponse(byte[] aa, bool ab)
		{
			this.responseBuffer.N(aa);
			string ac;
			int ad;
			int ae;
			string af;
			string ag;
			int ah;
			string ai;
			string aj;
			string ak;
			string al;
			string am;
			string an;
			bool ao = ab;
			if (!ao)
			{
			}
			else
			{
				ac = "";
				ad = 0;
				ae = 0;
				af = "";
				ag = "";
				int ap = this.proxyStage;
				switch (ap)
				{
					// Same status-line parse as the Digest path. A 2xx reply skips authentication
					// and goes to stage 5 to wait for the end of the headers; 401 or 407 reads
					// headers in stage 2; any other code closes and throws 118.
					case 1:
					{
						ac = this.responseBuffer.D();
						ad = ac.IndexOf(" ");
						ae = ac.IndexOf(" ", ad + 1);
						af = StringSlicer.g(ac, ad + 1, ae);
						ag = StringSlicer.c(ac, ae + 1);
						ah = int.Parse(af.Trim());
						ao = ah == 401 || ah == 407 || af[0] == '2';
						if (!ao)
						{
							this.StartConnection(false, false);
							this.OnError(118, ac);
							ai = "Firewall error while attempting NTLM authentication. Expected 401 or 407 but got: " + ah + " " + ag;
							throw new ExceptionFormatter(118, ai);
						}
						this.responseBuffer.K();
						this.proxyStage = ((af[0] == '2') ? 5 : 2);
						break;
					}

					// Keeps the Proxy-Authenticate value after the scheme name and one space as
					// the challenge; example: "NTLM abc" with scheme "NTLM" keeps "abc". The empty
					// line moves to stage 6 if chunked, else 3, and a zero Content-Length jumps
					// straight to stage 3 to answer.
					case 2:
					{
						ac = this.responseBuffer.D();
						aj = HeaderParser.U(ac);
						ak = HeaderParser.K(ac);
						ao = !StringSlicer.t(aj, "Content-Length");
						if (!ao)
						{
							this.contentLength = int.Parse(ak.Trim());
							this.bytesRead = 0;
						}
						else
						{
							ao = !StringSlicer.t(aj, "Proxy-Authenticate");
							if (!ao)
							{
								al = this.GetProxyAuthScheme();
								ao = ak.Length <= al.Length + 1;
								if (!ao)
								{
									this.proxyBuffer.B(StringSlicer.c(ak, al.Length + 1));
								}
							}
							else
							{
								ao = !StringSlicer.t(aj, "Transfer-Encoding");
								if (!ao)
								{
									ao = (ak.Length <= 0 || !StringSlicer.t(ak, "Chunked"));
									if (!ao)
									{
										this.chunked = true;
									}
								}
							}
						}
						ao = !ab || aa.Length != 0;
						if (!ao)
						{
							this.proxyStage = (this.chunked ? 6 : 3);
						}
						this.responseBuffer.K();
						ao = this.proxyStage != 3 || this.contentLength != 0;
						if (!ao)
						{
							goto case 3;
						}
						break;
					}

					// Each body line adds responseBuffer.f() plus 2 to bytesRead. Example: with
					// contentLength 0 the jump from stage 2 gives 0 + 2, which is not below 0, so
					// the second token is built from the stored challenge and sent at once, and
					// stage 4 reads the final status. A finished chunk of a chunked body returns
					// to stage 6 instead.
					case 3:
						this.bytesRead += this.responseBuffer.f() + 2;
						this.responseBuffer.K();
						ao = this.bytesRead < this.contentLength;
						if (!ao)
						{
							ao = (!this.chunked || !(this.contentLength > 0));
							if (!ao)
							{
								this.proxyStage = 6;
								break;
							}
							am = this.GenerateAuthToken(this.GetProxyAuthScheme(), this.firewallSettings.e(), this.firewallSettings.s(), this.GetRemoteHost(), this.proxyBuffer.D());
							an = (((((((("CONNECT " + this.GetRemoteHost() + ":") + this.GetRemotePort() + " HTTP/1.0") + "\r\nProxy-Authorization: ") + this.GetProxyAuthScheme()) + " ") + am) + "\r\nProxy-Connection: Keep-Alive\r\n") + this.BuildUserAgentHeader()) + "\r\n";
							this.SendBytes(Utf8Encoder.xM(an));
							this.chunked = false;
							this.bytesRead = (this.contentLength = 0);
							this.proxyStage = 4;
						}
						break;
					// Reads a hex chunk size (example: "40" is 64 bytes) and goes back to stage 3
					// to skip that many; empty lines are ignored.
					case 6:
						ao = this.responseBuffer.f() <= 0;
						if (!ao)
						{
							this.contentLength = int.Parse(this.responseBuffer.D().Trim(), System.Globalization.NumberStyles.HexNumber);
							this.bytesRead = 0;
							this.proxyStage = 3;
						}
						this.responseBuffer.K();
						break;
					case 4:
						ac = this.responseBuffer.D();
						ad = ac.IndexOf(" ");
						ae = ac.IndexOf(" ", ad + 1);
						af = StringSlicer.g(ac, ad + 1, ae);
						ag = StringSlicer.c(ac, ae + 1);
						ao = af[0] == '2';
						if (!ao)
						{
							this.StartConnection(false, false);
							this.OnError(118, this.proxyBuffer.D());
							ai = "Firewall error after NTLM authentication. Expected a status code beginning with 2 but got: " + af + " " + ag;
							throw new ExceptionFormatter(118, ai);
						}
						this.responseBuffer.K();
						this.proxyStage = 5;
						break;
					// After a 2xx final status, header lines are dropped until the empty line,
					// which completes the connection so no proxy header reaches the user.
					case 5:
						this.responseBuffer.K();
						ao = !ab || aa.Length != 0;
						if (!ao)
						{
							this.CompleteConnection();
						}
						break;
				}
			}
		}

		/// <summary>
		/// Builds a SOCKS4 CONNECT: version 4, command 1, port high byte then low byte, four IPv4
		/// bytes, the user id and a zero byte. Example: user "bob" and port 1433 (0x0599) give 12
		/// bytes starting 4, 1, 5, 153. A host that is not a dotted number is replaced by
		/// ThreadUtil.f's result; if that fails, 118 is thrown, which SendSocks4aRequest catches.
		/// </summary>
		private void SendSocks4Request()
		{
			byte[] aa = this.EncodeSocksAddress(this.remoteHost);
			byte[] ac;
			byte[] ad;
			bool ae = aa[0] == 1;
			if (!ae)
			{
				try
				{
					this.remoteHost = ThreadUtil.f(this.remoteHost, this.GetShiftJisFlag());
					aa = this.EncodeSocksAddress(this.remoteHost);
				}
				catch (System.Exception)
				{
					throw new ExceptionFormatter(118, "Firewall error. Only resolved ip addresses are accepted.");
				}
			}
			ac = Utf8Encoder.xM(this.firewallSettings.e());
			ad = new byte[ac.Length + 9];
			ad[0] = 4;
			ad[1] = 1;
			ad[2] = (byte)(this.remotePort >> 8);
			ad[3] = (byte)(this.remotePort & 255);
			SystemUtil.CopyArray(aa, 1, ad, 4, 4);
			SystemUtil.CopyArray(ac, 0, ad, 8, ac.Length);
			ad[ad.Length - 1] = 0;
			this.SendBytes(ad);
		}

		/// <summary>
		/// Byte 1 of the 8-byte reply is the status; 90 grants the request. Example: 91 reports
		/// "91: Request rejected or failed."; 95 or 80 index outside the table and report "&lt;not
		/// known&gt;". Every refusal throws 118.
		/// </summary>
		private void ProcessSocks4Response(byte[] aa, bool ab)
		{
			string ac;
			bool ae = aa[1] != 90;
			if (!ae)
			{
				this.CompleteConnection();
			}
			else
			{
				try
				{
					ac = System.Convert.ToString(aa[1]) + ": " + ProxyConnection.socks4Errors[(int)(aa[1] - 90)];
				}
				catch (System.Exception)
				{
					ac = System.Convert.ToString(aa[1]) + ": <not known>";
				}
				throw new ExceptionFormatter(118, "Firewall error. " + ac + ".");
			}
		}

		private void SendSocks4aRequest()
		{
			try
			{
				this.SendSocks4Request();
			}
			catch (ExceptionFormatter aa)
			{
				byte[] ab;
				byte[] ac;
				int ad;
				byte[] ae;
				bool af = aa.W() != 118;
				if (!af)
				{
					ab = Utf8Encoder.xM(this.firewallSettings.e());
					ac = this.EncodeSocksAddress(this.remoteHost);
					ad = ac.Length;
					ae = new byte[8 + ab.Length + 1 + (ad - 2) + 1];
					ae[0] = 4;
					ae[1] = 1;
					ae[2] = (byte)(this.remotePort >> 8);
					ae[3] = (byte)(this.remotePort & 255);
					ae[4] = 0;
					ae[5] = 0;
					ae[6] = 0;
					ae[7] = 1;
					SystemUtil.CopyArray(ab, 0, ae, 8, ab.Length);
					ae[8 + ab.Length] = 0;
					SystemUtil.CopyArray(ac, 2, ae, 9 + ab.Length, ad - 2);
					ae[ae.Length - 1] = 0;
					this.SendBytes(ae);
				}
				else
				{
					throw aa;
				}
			}
		}

		/// <summary>
		/// SOCKS5 greeting: version 5 offering two methods, 0 for no authentication and 2 for
		/// username/password; the server's 2-byte choice is handled in stage 1 of
		/// ProcessSocks5Response.
		/// </summary>
		private void SendSocks5Greeting()
		{
			byte[] aa = new byte[]
			{
				5,
				2,
				0,
				2
			};
			this.SendBytes(aa);
		}

		/// <summary>
		/// Username/password sub-request: version 1, then each value prefixed by its byte length.
		/// Lengths are cast to byte, so a 300-byte user name is sent with length byte 44 while all
		/// 300 bytes are copied.
		/// </summary>
		private void SendSocks5Credentials()
		{
			byte[] aa = Utf8Encoder.xM(this.firewallSettings.e());
			byte[] ab = Utf8Encoder.xM(this.firewallSettings.s());
			byte[] ac = new byte[3 + aa.Length + ab.Length];
			ac[0] = 1;
			ac[1] = (byte)aa.Length;
			SystemUtil.CopyArray(aa, 0, ac, 2, aa.Length);
			ac[2 + aa.Length] = (byte)ab.Length;
			SystemUtil.CopyArray(ab, 0, ac, 3 + aa.Length, ab.Length);
			this.SendBytes(ac);
		}

		private byte[] EncodeSocksAddress(string aa)
		{
			Tokenizer ab = new Tokenizer(aa, ".");
			byte[] ac = new byte[]
			{
				1,
				0,
				0,
				0,
				0
			};
			int ad = 1;
			while (ab.HasMoreTokens())
			{
				bool ah = ad > 4;
				if (ah)
				{
					ad = 6;
					break;
				}
				try
				{
					ac[ad++] = (byte)int.Parse(ab.NextToken().Trim());
				}
				catch (System.FormatException)
				{
					ad = 6;
				}
			}
			bool aj = ad == 1 || ad == 6;
			if (aj)
			{
				byte af = (byte)aa.Length;
				ac = new byte[(int)(af + 2)];
				ac[0] = 3;
				ac[1] = af;
				SystemUtil.CopyArray(Utf8Encoder.xM(aa), 0, ac, 2, (int)af);
			}
			return ac;
		}

		/// <summary>
		/// Starts the command stage with socksAddress null, so a CONNECT reply's address is read
		/// and dropped. The engine's Gl, the call SetMaxLineLength makes, receives 5: version,
		/// reply code, reserved, address type and the first address byte. In listener mode local
		/// and remote fields are cleared so the two BIND replies can fill them.
		/// </summary>
		private void SendSocks5Command()
		{
			this.socksAddress = null;
			this.socketEngine.Gl(5);
			bool aa = this.firewallListener;
			if (aa)
			{
				this.localHost = "";
				this.localPort = 0;
				this.remoteHost = "";
				this.remotePort = 0;
				this.SendSocks5Bind();
			}
			else
			{
				this.SendSocks5Connect();
			}
		}

		private void SendSocks5Connect()
		{
			byte[] aa = this.EncodeSocksAddress(this.remoteHost);
			int ab = aa.Length;
			byte[] ac = new byte[ab + 5];
			ac[0] = 5;
			ac[1] = 1;
			ac[2] = 0;
			SystemUtil.CopyArray(aa, 0, ac, 3, ab);
			ac[3 + ab] = (byte)(this.remotePort >> 8);
			ac[4 + ab] = (byte)(this.remotePort & 255);
			this.SendBytes(ac);
		}

		/// <summary>
		/// SOCKS5 BIND with an empty domain address and port 0, which totals seven bytes:
		/// 5,2,0,3,0,0,0.
		/// </summary>
		private void SendSocks5Bind()
		{
			byte[] aa = this.EncodeSocksAddress("");
			int ab = aa.Length;
			byte[] ac = new byte[ab + 5];
			ac[0] = 5;
			ac[1] = 2;
			ac[2] = 0;
			SystemUtil.CopyArray(aa, 0, ac, 3, ab);
			ac[3 + ab] = 0;
			ac[4 + ab] = 0;
			this.SendBytes(ac);
		}

		/// <summary>
		/// aa is the address type and ab the first address byte already read. The rest still to
		/// read is 3 IPv4 bytes plus the 2-byte port (5), a domain of ab bytes plus the port (ab +
		/// 2), or 15 IPv6 bytes plus the port (17). Example: a 9-byte domain needs 11. Any other
		/// type throws 118.
		/// </summary>
		private void ProcessSocks5Reply(byte aa, byte ab)
		{
			int ac;
			string ad;
			byte ae = aa;
			switch (ae)
			{
				case 1:
					ad = System.Convert.ToString((int)(ab & 255)) + ".";
					ac = 5;
					break;
				case 3:
					ad = "";
					ac = (byte)(ab + 2);
					break;
				case 4:
					ad = Utf8Encoder.g((int)ab) + ":";
					ac = 17;
					break;
				default:
					throw new ExceptionFormatter(118, "Firewall error. " + Utf8Encoder.O(this.proxyStatusLine) + ".");
			}
			bool af = !this.firewallListener;
			if (!af)
			{
				this.socksAddress = ad;
			}
			this.proxyStage = 4;
			this.socketEngine.Gl(ac);
		}

		/// <summary>
		/// Rebuilds the address from the remaining bytes; the port is the two bytes after it, high
		/// first, e.g. 4 and 56 give 1080. With CONNECT (socksAddress null) the connection
		/// completes at once. For BIND the first reply fills localHost and localPort and waits in
		/// stage 3; the second fills the remote peer and completes.
		/// </summary>
		private void ProcessSocks5Address(byte[] aa)
		{
			int ab;
			int ac;
			bool ae = this.socksAddress == null;
			if (ae)
			{
				this.CompleteConnection();
			}
			else
			{
				try
				{
					bool af = this.socksAddress.EndsWith(".");
					if (af)
					{
						ac = 3;
						this.socksAddress = this.socksAddress + (aa[0] & 255) + "." + (aa[1] & 255) + "." + (aa[2] & 255);
					}
					else
					{
						ae = (this.socksAddress.Length == 0);
						if (ae)
						{
							ac = aa.Length - 2;
							this.socksAddress = Utf8Encoder.J(aa, 0, ac);
						}
						else
						{
							for (ac = 0; ac < 15; ac++)
							{
								this.socksAddress += Utf8Encoder.g((int)aa[ac]);
								ae = (ac >= 14);
								if (!ae)
								{
									this.socksAddress += ":";
								}
							}
						}
					}
					ab = ((int)(aa[ac] & 255) << 8 | (int)(aa[ac + 1] & 255));
				}
				catch (System.Exception)
				{
					throw new ExceptionFormatter(118, "Firewall error. " + Utf8Encoder.O(this.proxyStatusLine) + ".");
				}
				ae = !(this.localHost.Length == 0);
				if (!ae)
				{
					this.localHost = this.socksAddress;
					this.localPort = ab;
					this.proxyStage = 3;
				}
				else
				{
					this.remoteHost = this.socksAddress;
					this.remotePort = ab;
					this.CompleteConnection();
				}
				this.socksAddress = null;
			}
		}

		/// <summary>
		/// Routes SOCKS5 replies by step. Method choice: 2 sends credentials and 0 goes straight to
		/// the command, while anything else, including 255, throws 118. Credential reply: status 0
		/// sends the command. Command reply: 0 parses the address; another code is reported from
		/// socks5Errors, e.g. 5 gives "5: Connection refused.", and codes above 8 give
		/// "Unassigned".
		/// </summary>
		private void ProcessSocks5Response(byte[] aa, bool ab)
		{
			string ac;
			int ae = this.proxyStage;
			bool af;
			switch (ae)
			{
				case 1:
					af = (aa[1] != 2);
					if (!af)
					{
						this.proxyStage = 2;
						this.SendSocks5Credentials();
					}
					else
					{
						af = (aa[1] != 0);
						if (!af)
						{
							this.proxyStage = 3;
							this.SendSocks5Command();
						}
						else
						{
							af = (aa[1] != 255);
							if (!af)
							{
								this.proxyStage = 0;
								throw new ExceptionFormatter(118, "Firewall error. Authentication method not accepted by server.");
							}
							throw new ExceptionFormatter(118, "Firewall error. Authentication method not accepted by server.");
						}
					}
					break;
				case 2:
					af = (aa[1] != 0);
					if (!af)
					{
						this.proxyStage = 3;
						this.SendSocks5Command();
					}
					else
					{
						throw new ExceptionFormatter(118, "Firewall error. User " + this.firewallSettings.e() + " not accepted.");
					}
					break;
				case 3:
					af = (aa[1] != 0);
					if (!af)
					{
						this.ProcessSocks5Reply(aa[3], aa[4]);
					}
					else
					{
						try
						{
							ac = System.Convert.ToString(aa[1]) + ": " + ProxyConnection.socks5Errors[(int)aa[1]];
						}
						catch (System.Exception)
						{
							ac = System.Convert.ToString(aa[1]) + ": Unassigned";
						}
						throw new ExceptionFormatter(118, "Firewall error." + ac + ".");
					}
					break;
				case 4:
					this.ProcessSocks5Address(aa);
					break;
			}
		}

		/// <summary>
		/// Puts the user's terminator, maximum line length and single-line mode back on the engine
		/// after the proxy handshake changed them.
		/// </summary>
		private void RestoreLineSettings()
		{
			this.socketEngine.Gi(this.eol);
			this.socketEngine.Gl(this.maxLineLength);
			this.socketEngine.GR(this.singleLineMode);
		}

		/// <summary>
		/// An error reports the disconnect and fails the connection result. Without a proxy the
		/// connection completes at once. With a proxy the engine's line settings are saved and
		/// changed to fit the replies: LF lines for HTTP CONNECT, raw 8-byte reads for SOCKS4 and
		/// SOCKS4a, 2-byte reads for the SOCKS5 method choice, and line mode for NTLM/Negotiate and
		/// Digest; then the first request is sent.
		/// </summary>
		internal void OnFirewallConnected(ExceptionFormatter aa)
		{
			bool ad = aa == null;
			if (!ad)
			{
				this.RaiseStatusEvent("Remote host disconnected.", aa);
				this.RecordException(aa);
				this.SetConnectionResult(aa);
			}
			else
			{
				this.UpdateActivityTime();
				this.StartRecording();
				try
				{
					ad = (this.firewallSettings != null && this.firewallSettings.O() != 0 && this.firewallSettings.x());
					if (!ad)
					{
						this.CompleteConnection();
					}
					else
					{
						this.savedSingleLineMode = this.socketEngine.GE();
						this.savedEol = this.socketEngine.Gd();
						this.socketEngine.GR(false);
						switch (this.firewallSettings.O())
						{
							case 1:
								this.socketEngine.Gi(SessionBase.LineFeedBytes);
								this.proxyBuffer.K();
								this.proxyStatusLine = null;
								this.SendHttpTunnelRequest();
								break;
							case 2:
								this.socketEngine.Gi(SessionBase.EmptyBytes);
								this.socketEngine.Gl(8);
								this.SendSocks4Request();
								break;
							case 3:
								this.proxyStage = 1;
								this.socketEngine.Gi(SessionBase.EmptyBytes);
								this.socketEngine.Gl(2);
								this.SendSocks5Greeting();
								break;
							case 4:
							case 5:
								this.socketEngine.GR(true);
								this.proxyBuffer.K();
								this.proxyStatusLine = null;
								this.SendNegotiateTunnelRequest();
								break;
							case 6:
								this.socketEngine.Gi(SessionBase.EmptyBytes);
								this.socketEngine.Gl(8);
								this.SendSocks4aRequest();
								break;
							case 8:
								this.socketEngine.GR(true);
								this.proxyBuffer.K();
								this.proxyStatusLine = null;
								this.digestAuthenticator.f();
								this.SendDigestTunnelRequest();
								break;
						}
					}
				}
				catch (ExceptionFormatter ab)
				{
					this.RecordException(ab);
					bool ae = this.connectMode == 1;
					if (ae)
					{
						this.state = 0;
					}
					try
					{
						this.socketEngine.Tj(false, false);
					}
					catch (ExceptionFormatter)
					{
					}
				}
			}
		}

		/// <summary>
		/// Ignored while an error is pending. When connected, data fills a SendAndWaitForResponse
		/// request (complete on the end flag or once expectedResponseLength bytes are buffered) or
		/// goes to the output stream, and is also passed on whole or re-cut by chunkSize. Before
		/// that, bytes feed the proxy handler for the firewall type.
		/// </summary>
		internal void ProcessIncomingData(byte[] aa, bool ab)
		{
			bool ac;
			object ae;
			bool ah = base.PendingException == null;
			if (!ah)
			{
			}
			else
			{
				ac = (this.state == 2);
				ah = !ac;
				if (!ah)
				{
					ah = !(this.connectionResponse == null);
					if (!ah)
					{
						this.responseBuffer.N(aa);
						ah = (!ab && (this.expectedResponseLength <= 0 || this.responseBuffer.f() < this.expectedResponseLength));
						if (!ah)
						{
							ah = !(this.responseCharset == null);
							if (!ah)
							{
								this.connectionResponse = this.responseBuffer.L();
							}
							else
							{
								this.connectionResponse = Utf8Encoder.FY(this.responseBuffer.x(), this.responseCharset);
							}
							this.responseBuffer.K();
							this.SetReceiving(false);
						}
					}
					else
					{
						try
						{
							ah = (this.outputStream != null);
							if (ah)
							{
								this.outputStream.Write(aa);
							}
						}
						catch (System.Exception ad)
						{
							this.RecordException(ad);
						}
					}
					ah = (this.chunkSize <= 0);
					if (!ah)
					{
						this.DispatchChunked(aa, ab);
					}
					else
					{
						this.FireDataReceived(aa, ab);
					}
				}
				else
				{
					try
					{
						ah = (this.firewallSettings != null && this.firewallSettings.O() != 0 && this.firewallSettings.x());
						if (!ah)
						{
							// Without a proxy, data can arrive before the connection is marked
							// connected. ThreadUtil.D(SyncRoot, 100) is called repeatedly while
							// the engine's GT() object is unchanged and no close has started; once
							// state reaches 2 the data is processed again through the connected
							// branch.
							ae = this.socketEngine.GT();
							while (ae == this.socketEngine.GT() && this.state != 3)
							{
								ThreadUtil.D(this.SyncRoot, 100);
								ah = !(this.state == 2);
								if (!ah)
								{
									this.ProcessIncomingData(aa, ab);
									break;
								}
							}
						}
						else
						{
							// Every type except HTTP CONNECT passes raw bytes to OnDataReceived
							// here; the tunnel handler passes them itself so it can drop the
							// status line's CR.
							ah = (this.firewallSettings.O() != 1);
							if (ah)
							{
								this.OnDataReceived(aa);
							}
							switch (this.firewallSettings.O())
							{
								case 1:
									this.ProcessTunnelResponse(aa, ab);
									break;
								case 2:
								case 6:
									this.ProcessSocks4Response(aa, ab);
									break;
								case 3:
									this.ProcessSocks5Response(aa, ab);
									break;
								case 4:
								case 5:
									this.ProcessNtlmResponse(aa, ab);
									break;
								case 8:
									this.ProcessDigestResponse(aa, ab);
									break;
							}
						}
					}
					catch (ExceptionFormatter af)
					{
						this.RecordException(af);
						ah = !(this.connectMode == 1);
						if (!ah)
						{
							this.state = 0;
						}
						try
						{
							this.socketEngine.Tj(false, false);
						}
						catch (ExceptionFormatter)
						{
						}
					}
				}
			}
		}

		protected virtual void OnDataReceived(byte[] aa)
		{
		}

		/// <summary>
		/// Records the error, stops recording and resets the stage. While connecting it reports a
		/// failed result (32000 when nothing was recorded); when connected or closing it raises the
		/// disconnect; when idle nothing more is fired.
		/// </summary>
		internal void OnConnectFailed(ExceptionFormatter aa)
		{
			bool ab = aa != null;
			if (ab)
			{
				this.RecordException(aa);
			}
			this.StopRecording();
			this.connectStage = 0;
			ab = (this.state == 1);
			if (!ab)
			{
				ab = (this.state == 0);
				if (!ab)
				{
					this.OnDisconnected(base.PendingException);
				}
			}
			else
			{
				this.SetConnectionResult((base.PendingException == null) ? new ExceptionFormatter(32000, "Could not establish connection.") : base.PendingException);
			}
			ab = !(this.firewallSettings != null);
			if (!ab)
			{
				this.firewallSettings.c(false);
			}
		}

		/// <summary>
		/// Reports the error only while connected; failures in other states are left to the connect
		/// or close paths.
		/// </summary>
		internal void FailConnection(ExceptionFormatter aa)
		{
			bool ab = this.state != 2;
			if (!ab)
			{
				this.ReportError(aa);
			}
		}

		/// <summary>
		/// Signals a pending close when connected; with effective protocol version 1, only once the
		/// handshake has reached stage 3.
		/// </summary>
		internal void TryFinishHandshake()
		{
			bool aa = this.state == 2;
			bool ab = this.effectiveProtocolVersion != 1;
			if (!ab)
			{
				aa = (this.connectStage == 3);
			}
			ab = !aa;
			if (!ab)
			{
				this.SignalPendingClose();
			}
		}

		internal void ClearPendingClose()
		{
			this.pendingClose = false;
		}

		/// <summary>
		/// Chooses the platform SslSession or the managed TlsSession, drops cached session info of
		/// the other kind, configures the session and gives it to the engine. It then waits up to
		/// aa seconds (20 gives now + 20,000 ms) for stage 3 or a state change. A drop to state 0
		/// rethrows the session's error or 32000. A value of aa at or below 0 returns without
		/// waiting.
		/// </summary>
		private bool NegotiateSsl(int aa)
		{
			object aj = null;
			bool ab;
			ConnectionHandler ac;
			long ad;
			int ae;
			SslSession af;
			TlsSession ag;
			bool ah = false;
			bool ak;
			try
			{
				System.Threading.Monitor.Enter(aj = this.SyncRoot, ref ah);
				ab = this.UsesManagedSecurity();
				try
				{
					this.negotiatingSsl = true;
					ac = null;
					ak = ab;
					if (!ak)
					{
						ac = new SslSession(this.clientMode, this.useDefaultCredentials, this.GetCipherStrength(), this.GetSslProvider(), this.GetSslSecurityFlags(), this.reuseSslSession, this.certChainFlags, this.includeCertChainPlatform);
						((SslSession)ac).SetAlpnProtocols(this.alpnProtocols);
						ak = (this.sslSessionInfo == null || this.sslSessionInfo is CredentialHandle);
						if (!ak)
						{
							this.sslSessionInfo = null;
						}
					}
					else
					{
						ac = new TlsSession(this.clientMode, this.GetSslSecurityFlags());
						((TlsSession)ac).SetSignatureAlgorithms(this.tls12SignatureAlgorithms);
						((TlsSession)ac).SetSigAlgPreference(this.tls13SignatureAlgorithms);
						((TlsSession)ac).SetGroupPreference(this.tls13DheGroups);
						((TlsSession)ac).SetAlpnProtocols(this.alpnProtocols);
						((TlsSession)ac).SetAllowRenegotiation(this.allowWeakDhKeys);
						((TlsSession)ac).SetCipherSuiteCount(this.sessionCacheSize);
						((TlsSession)ac).SetClientRandom(this.caCertFilePaths);
						ak = (this.sslSessionInfo == null || this.sslSessionInfo is CacheEntry);
						if (!ak)
						{
							this.sslSessionInfo = null;
						}
					}
					ac.bb(this);
					ac.bE(this.sslCert);
					ac.bH(this.IsProxyAllowed());
					ac.bd(this.sslSessionInfo);
					ac.bP(this.sessionCache);
					ac.bu(this.enabledProtocols);
					ac.bF(this.clientMode ? this.GetRemoteHost() : this.GetLocalHost());
					ac.bG(this.reuseSslSession);
					ac.bY(ab ? this.includeCertChainManaged : this.includeCertChainPlatform);
					ac.bT(this.enabledCipherSuites);
					ac.bo(this.renegotiationEnabled);
					this.socketEngine.Yd(ac);
					ak = (aa <= 0);
					if (!ak)
					{
						ad = SystemUtil.GetUnixTimeMilliseconds() + (long)(aa * 1000);
						ae = this.state;
						while (this.connectStage != 3 && this.state == ae)
						{
							this.WaitForTimeout((int)(ad - SystemUtil.GetUnixTimeMilliseconds()));
						}
						ak = !(this.state == 0);
						if (!ak)
						{
							ak = !ab;
							if (!ak)
							{
								ag = (TlsSession)ac;
								ak = (ag.fatalError != null);
								if (ak)
								{
									throw ag.fatalError;
								}
							}
							else
							{
								af = (SslSession)ac;
								ak = (((SessionBase)af).GetPendingException() != null);
								if (ak)
								{
									throw ((SessionBase)af).GetPendingException();
								}
							}
							throw new ExceptionFormatter(32000, "Remote host disconnected during SSL negotiation.");
						}
						ak = ab;
						if (!ak)
						{
							this.lastResponse = ((SslSession)ac).IsWindowsPlatform();
						}
						else
						{
							this.lastResponse = ((TlsSession)ac).GetNegotiatedExtensions();
						}
					}
					return true;
				}
				finally
				{
					this.negotiatingSsl = false;
				}
			}
			finally
			{
				ak = !ah;
				if (!ak)
				{
					System.Threading.Monitor.Exit(aj);
				}
			}
		}

		/// <summary>
		/// Raises the status events, the proxy one first when a proxy was used, and then starts the
		/// secure session.
		/// </summary>
		private void CompleteConnection()
		{
			this.UpdateActivityTime();
			bool aa = this.firewallSettings == null || this.firewallSettings.O() == 0 || !this.firewallSettings.x();
			if (!aa)
			{
				this.RaiseStatusEvent("Firewall connection complete.", null);
			}
			this.RaiseStatusEvent("Remote host connection complete.", null);
			this.StartSecureSession();
		}

		/// <summary>
		/// Stops receiving during the handshake. The TLS wait is RetryCount when a deadline is set,
		/// else 20, and a positive connectionTimeout overrides both. Version 1 negotiates now.
		/// Version 2 first switches to CRLF lines and returns at stage 1, and negotiates at stage
		/// 2. Other versions skip TLS. Success restores line settings, marks the connection up and
		/// restores receiving; any failure is recorded, reported and closes the engine.
		/// </summary>
		private void StartSecureSession()
		{
			try
			{
				this.socketEngine.Gk(false);
				bool aa = true;
				int ab = (base.DeadlineTicks != 0L) ? base.RetryCount : 20;
				bool ae = this.GetCharsetMode() > 0;
				if (ae)
				{
					ab = this.GetCharsetMode();
				}
				int af = this.effectiveProtocolVersion;
				switch (af)
				{
					case 1:
						aa = this.NegotiateSsl(ab);
						break;
					case 2:
						if (this.connectStage == 1)
						{
							this.connectStage = 2;
							this.socketEngine.Gi(SessionBase.CrLfBytes);
							this.socketEngine.Gk(true);
							return;
						}
						if (this.connectStage == 2)
						{
							aa = this.NegotiateSsl(ab);
						}
						break;
				}
				if (aa)
				{
					this.RestoreLineSettings();
					this.SetConnectionResult(null);
					this.socketEngine.Gk(this.receiving);
					ThreadUtil.f(this.SyncRoot);
				}
			}
			catch (System.Exception ac)
			{
				this.RecordException(ac);
				this.SetConnectionResult(((SessionBase)this).GetPendingException());
				try
				{
					this.socketEngine.Tj(false, false);
				}
				catch (ExceptionFormatter)
				{
				}
			}
		}

		/// <summary>
		/// ThreadUtil.f(SyncRoot) is called first, then ThreadUtil.D(SyncRoot, 20) is called
		/// repeatedly until an error is pending or the dispatcher's W() is true, so a queued event
		/// is handled before the caller goes on.
		/// </summary>
		internal void WaitForPendingEvents()
		{
			ThreadUtil.f(this.SyncRoot);
			while (base.PendingException == null && !this.eventDispatcher.W())
			{
				ThreadUtil.D(this.SyncRoot, 20);
			}
		}

		/// <summary>
		/// Appends incoming bytes to pendingData and sends full chunkSize pieces with the end flag
		/// false, keeping any remainder for the next call. Example: chunk size 100 and 250 buffered
		/// bytes send 100 and 100 and keep 50. With chunkSize 0 the whole buffer is sent with the
		/// caller's flag.
		/// </summary>
		private void DispatchChunked(byte[] aa, bool ab)
		{
			this.dispatching = true;
			try
			{
				byte[] ac;
				bool ad = aa != null && aa.Length > 0;
				if (ad)
				{
					this.pendingData.D(aa);
				}
				while (this.pendingData.f() >= this.chunkSize && this.pendingData.f() > 0)
				{
					ad = (this.chunkSize > 0);
					if (ad)
					{
						ac = this.pendingData.B(0, this.chunkSize);
						this.pendingData = this.pendingData.p(0, this.chunkSize);
						this.FireDataReceived(ac, false);
					}
					else
					{
						aa = this.pendingData.x();
						this.pendingData.K();
						this.FireDataReceived(aa, ab);
					}
				}
			}
			finally
			{
				this.dispatching = false;
			}
		}

		/// <summary>
		/// Closes under the lock, ignoring close errors, then signals the interrupt so a blocked
		/// wait can end.
		/// </summary>
		public override void Interrupt()
		{
			bool ab = false;
			object ac = null;
			try
			{
				System.Threading.Monitor.Enter(ac = this.SyncRoot, ref ab);
				try
				{
					this.StartConnection(false, false);
				}
				catch (ExceptionFormatter)
				{
				}
				this.SignalInterrupt();
			}
			finally
			{
				bool ad = !ab;
				if (!ad)
				{
					System.Threading.Monitor.Exit(ac);
				}
			}
		}

		internal void RaiseMessageEvent(string aa)
		{
			this.RaiseDebugMessage(aa);
		}

		public virtual void OnReadyForWrite()
		{
		}

		/// <summary>
		/// Off the owner thread the message is queued and the caller waits for it; on the owner
		/// thread, or when no owner is recorded, it goes straight to the listener.
		/// </summary>
		public virtual void RaiseDebugMessage(string aa)
		{
			bool ab = base.OwnerThread == null || (ThreadUtil.U() == base.OwnerThread);
			if (!ab)
			{
				this.eventDispatcher.V(aa);
				this.WaitForPendingEvents();
			}
			else
			{
				ab = (this.listener != null);
				if (ab)
				{
					this.listener.RaiseDebugMessage(aa);
				}
			}
		}

		internal void ForwardAuthChallenge(byte[] aa, string ab, string ac, string ad, bool[] ae)
		{
			this.ProcessAuthChallenge(aa, ab, ac, ad, ae);
		}

		/// <summary>
		/// aa is the presented certificate and ae[0] the accept flag, read and written.
		/// acceptAnyServerCert accepts at once. Otherwise a non-empty x() of the client
		/// certificate, then of serverCert, is compared: "*" accepts any, else the presented
		/// certificate's x() must match. The certificate is kept as lastServerCert, and the
		/// listener then sees and may change the flag.
		/// </summary>
		public virtual void ProcessAuthChallenge(byte[] aa, string ab, string ac, string ad, bool[] ae)
		{
			bool aj;
			if (base.OwnerThread != null)
			{
				aj = (ThreadUtil.U() == base.OwnerThread);
			}
			else
			{
				aj = true;
			}
			Certificate af;
			Certificate ag;
			byte[] ah;
			bool ai = aj;
			if (!ai)
			{
				this.eventDispatcher.y(aa, ab, ac, ad, ae);
				this.WaitForPendingEvents();
			}
			else
			{
				af = this.GetClientCert();
				ag = new Certificate(aa);
				ai = !this.acceptAnyServerCert;
				if (!ai)
				{
					ae[0] = true;
				}
				else
				{
					ai = (af != null);
					if (ai)
					{
						ah = af.x();
						bool ak;
						if (!ae[0])
						{
							ak = (ah.Length <= 0);
						}
						else
						{
							ak = true;
						}
						ai = ak;
						if (!ai)
						{
							ai = !Utf8Encoder.FU(ah, ProxyConnection.wildcardBytes);
							if (!ai)
							{
								ae[0] = true;
							}
							else
							{
								ae[0] = Utf8Encoder.Q(ah, ag.x());
							}
						}
					}
				}
				bool al;
				if (!ae[0])
				{
					al = (this.serverCert == null);
				}
				else
				{
					al = true;
				}
				ai = al;
				if (!ai)
				{
					ah = this.serverCert.x();
					ai = (ah.Length <= 0);
					if (!ai)
					{
						ai = !Utf8Encoder.FU(ah, ProxyConnection.wildcardBytes);
						if (!ai)
						{
							ae[0] = true;
						}
						else
						{
							ae[0] = Utf8Encoder.Q(ah, ag.x());
						}
					}
				}
				this.lastServerCert = ag;
				ai = (this.listener != null);
				if (ai)
				{
					this.listener.ProcessAuthChallenge(aa, ab, ac, ad, ae);
				}
			}
		}

		/// <summary>
		/// Marshalled to the owner thread. On success the engine's session info replaces the stored
		/// one, and a different previous object is disposed first. On failure the error is recorded
		/// and the connection closed. The result is reported unless the connection is down without
		/// an error, and stage 3 ends NegotiateSsl's wait.
		/// </summary>
		internal void OnSslHandshakeComplete(ExceptionFormatter aa)
		{
			object ab;
			bool ad = base.OwnerThread == null || (ThreadUtil.U() == base.OwnerThread);
			if (!ad)
			{
				this.eventDispatcher.y(aa);
				this.WaitForPendingEvents();
			}
			else
			{
				ad = (aa != null);
				if (!ad)
				{
					this.RaiseStatusEvent("SSL handshake complete.", base.PendingException);
					ad = !(this.socketEngine.GZ() == null);
					if (ad)
					{
						ab = this.socketEngine.GZ().YS();
						ad = (ab == null || ab.Equals(this.sslSessionInfo));
						if (!ad)
						{
							ad = !(this.disposableSessionInfo is System.IDisposable);
							if (!ad)
							{
								((System.IDisposable)this.disposableSessionInfo).Dispose();
							}
							this.disposableSessionInfo = ab;
						}
						this.sslSessionInfo = ab;
					}
				}
				else
				{
					this.RecordException(aa);
					this.RaiseStatusEvent("SSL connection broken.", base.PendingException);
					try
					{
						this.StartConnection(false, false);
					}
					catch (ExceptionFormatter)
					{
					}
				}
				bool ae = this.state != 2 && aa == null;
				if (!ae)
				{
					this.SetConnectionResult(aa);
				}
				this.connectStage = 3;
			}
		}

		/// <summary>
		/// Raises the handshake status for the outcome and then finishes the setup with the same
		/// arguments.
		/// </summary>
		internal void OnSslConnectionResult(ExceptionFormatter aa, object ab, object ac)
		{
			bool ad = aa != null;
			if (!ad)
			{
				this.RaiseStatusEvent("SSL handshake complete.", base.PendingException);
			}
			else
			{
				this.RecordException(aa);
				this.RaiseStatusEvent("SSL connection broken.", base.PendingException);
			}
			this.FinishSslSetup(aa, ab, ac, true);
		}

		/// <summary>
		/// With no pending error the engine gets Yu(true) and Gi(); otherwise the connection is
		/// closed and the close error kept locally. The result is then reported unless the
		/// connection is down without an error, and stage 3 releases the NegotiateSsl wait.
		/// </summary>
		internal void FinishSslSetup(ExceptionFormatter aa, object ab, object ac, bool ad)
		{
			ExceptionFormatter ae;
			bool af = base.PendingException != null;
			if (!af)
			{
				this.socketEngine.Yu(true);
				this.socketEngine.Gi();
			}
			else
			{
				try
				{
					this.StartConnection(false, false);
				}
				catch (ExceptionFormatter ag)
				{
					ae = ag;
				}
			}
			af = base.PendingException != null;
			if (!af)
			{
				this.socketEngine.Yu(true);
				this.socketEngine.Gi();
			}
			else
			{
				try
				{
					this.StartConnection(false, false);
				}
				catch (ExceptionFormatter ah)
				{
					ae = ah;
				}
			}
			af = (this.state != 2 && aa == null);
			if (!af)
			{
				this.SetConnectionResult(aa);
			}
			this.connectStage = 3;
		}

		private void SignalPendingClose()
		{
			this.pendingClose = true;
			this.FireDisconnected();
		}

		/// <summary>
		/// Queued only when fireStatusFromMainThread is set and the caller is not the owner thread.
		/// A null error fires code 0 with "OK"; otherwise the error's W() and Q() values are
		/// passed.
		/// </summary>
		public void RaiseStatusEvent(string aa, ExceptionFormatter ab)
		{
			bool ac = !(this.fireStatusFromMainThread) || base.OwnerThread == null || (ThreadUtil.U() == base.OwnerThread);
			if (!ac)
			{
				this.eventDispatcher.e(aa, ab);
				this.WaitForPendingEvents();
			}
			else
			{
				ac = (ab != null);
				if (!ac)
				{
					this.FireStatus(aa, 0, "OK", "");
				}
				else
				{
					this.FireStatus(aa, ab.W(), ab.Q(), "");
				}
			}
		}

		/// <summary>
		/// Marshalled to the owner thread, where state becomes 2 on success or 0 on failure and the
		/// firewall settings are told which. Success fires "OK" and, when a proxy was used, also
		/// signals a pending close; failure fires the error's values.
		/// </summary>
		public void SetConnectionResult(ExceptionFormatter aa)
		{
			bool ab = base.OwnerThread == null || (ThreadUtil.U() == base.OwnerThread);
			if (!ab)
			{
				this.eventDispatcher.O(aa);
				this.WaitForPendingEvents();
			}
			else
			{
				this.state = ((aa == null) ? 2 : 0);
				ab = !(this.firewallSettings != null);
				if (!ab)
				{
					this.firewallSettings.c(this.state == 2);
				}
				ab = (aa != null);
				if (!ab)
				{
					this.FireConnectionResult(0, "OK");
					ab = (this.firewallSettings != null && this.firewallSettings.O() != 0 && this.firewallSettings.x());
					if (ab)
					{
						this.SignalPendingClose();
					}
				}
				else
				{
					this.FireConnectionResult(aa.W(), aa.Q());
				}
			}
		}

		/// <summary>
		/// Marshalled to the owner thread, where the connection returns to idle, the firewall
		/// settings are marked down, a status event is raised and the closed event fires with "OK"
		/// or the error's values.
		/// </summary>
		public void OnDisconnected(ExceptionFormatter aa)
		{
			bool ab = base.OwnerThread == null || (ThreadUtil.U() == base.OwnerThread);
			if (!ab)
			{
				this.eventDispatcher.f(aa);
				this.WaitForPendingEvents();
			}
			else
			{
				this.connectStage = 0;
				this.state = 0;
				ab = !(this.firewallSettings != null);
				if (!ab)
				{
					this.firewallSettings.c(false);
				}
				this.RaiseStatusEvent("Remote host disconnected.", aa);
				ab = (aa != null);
				if (!ab)
				{
					this.FireClosed(0, "OK");
				}
				else
				{
					this.FireClosed(aa.W(), aa.Q());
				}
			}
		}

		public virtual void FireConnectionResult(int aa, string ab)
		{
			bool ac = this.eventSink == null;
			if (!ac)
			{
				this.eventSink.e(aa, ab);
			}
		}

		/// <summary>
		/// Forwards to the event sink when one is set; the fourth argument is not passed on.
		/// </summary>
		public virtual void FireStatus(string aa, int ab, string ac, string ad)
		{
			bool ae = this.eventSink == null;
			if (!ae)
			{
				this.eventSink.l(aa, ab, ac);
			}
		}

		public virtual void FireDataReceived(byte[] aa, bool ab)
		{
			bool ac = this.eventSink == null;
			if (!ac)
			{
				this.eventSink.w(aa, ab);
			}
		}

		public virtual void OnBytesWritten(int aa, byte[] ab)
		{
		}

		public override void OnError(int aa, string ab)
		{
			bool ac = this.eventSink == null;
			if (!ac)
			{
				this.eventSink.S(aa, ab);
			}
		}

		public virtual void FireDisconnected()
		{
			bool aa = this.eventSink == null;
			if (!aa)
			{
				this.eventSink.D();
			}
		}

		public virtual void FireClosed(int aa, string ab)
		{
			bool ac = this.eventSink == null;
			if (!ac)
			{
				this.eventSink.j(aa, ab);
			}
		}

		/// <summary>
		/// Fills the SOCKS error tables and the wildcard bytes once per process, before any
		/// instance uses them.
		/// </summary>
		static ProxyConnection()
		{
			string[] aa = new string[]
			{
				"",
				"General SOCKS server failure.",
				"Connection not allowed by ruleset.",
				"Network unreachable.",
				"Host unreachable.",
				"Connection refused.",
				"TTL expired.",
				"Command not supported.",
				"Address type not supported."
			};
			ProxyConnection.socks5Errors = aa;
			aa = new string[]
			{
				"",
				"Request rejected or failed.",
				"Request rejected because SOCKS server cannot connect to identd on the client.",
				"Request rejected because the client program and identd report different user-ids."
			};
			ProxyConnection.socks4Errors = aa;
			ProxyConnection.wildcardBytes = Utf8Encoder.xM("*");
		}
	}
}
