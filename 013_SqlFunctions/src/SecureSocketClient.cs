/*
 * Runs a TCP client connection that can pass through an HTTP proxy (basic, digest, NTLM or
 * Negotiate) or a SOCKS 4, 4a or 5 proxy, and can then run a TLS handshake on either a platform
 * TlsSession2 or the internal TlsConnection. Connect and DoConnect set the target and the phase
 * and hand the socket to the TcpConnection in socketConnection. HandleRemoteClose with a null
 * argument then starts the proxy exchange, HandleIncomingData steps the per-type proxy state
 * machines or delivers data, and CompleteConnection applies the TLS mode before NotifyConnected
 * announces the result. connectionState, proxyState and the TLS negotiation state are shared by
 * all these steps and guarded by base.SyncRoot, and most endpoint and proxy setters accept changes
 * only while the client is idle or closing. Notifications raised on a thread other than
 * base.MasterThread are queued on eventQueue and followed by DrainEventQueue.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Globalization;
using SqlFunctions;
using nsoftware.Sys.Internal.Public;
namespace SqlFunctions {    internal class SecureSocketClient:InteractiveSession, ISecureSocket, IFileUploader {
  /// <summary>
  /// Reply texts for SOCKS5 failures, indexed directly by the reply code in byte 1 of the server's
  /// reply and filled by the static constructor. Entry 0 is empty because code 0 means success and
  /// never reaches the lookup, and a code past the last entry makes HandleSocks5Response fall back
  /// to "Unassigned".
  /// </summary>
  private static string[] socks5ErrorMessages;
  /// <summary>
  /// Reply texts for SOCKS4 failures, indexed by reply code minus 90, so code 91 reads entry 1 and
  /// code 93 reads entry 3. Codes below 90 or above 93 index outside the table, and
  /// HandleSocks4Response reports them as "&lt;not known&gt;".
  /// </summary>
  private static string[] socks4ErrorMessages;
  /// <summary>
  /// Line-reading flag written by SetAbsoluteTimeout (the "SingleLineMode" key) and pushed to
  /// socketConnection.SetIoReady, either at once while connected or later by RestoreReadSettings.
  /// </summary>
  private bool singleLineMode;
  /// <summary>
  /// Chains to the main constructor with a null socket, so the new client starts with no remote
  /// host or port copied from an existing connection.
  /// </summary>
  public SecureSocketClient(object u, object aa): this(u, (System.Net.Sockets.Socket)null, aa) {
    ;
  }
  /// <summary>
  /// Connection phase shared by every method: 0 idle, 1 set by DoConnect when a connect starts, 2
  /// set by NotifyConnected on success, and 3 set by DoConnect when it starts closing a live or
  /// pending connection. The endpoint, proxy and listener setters accept changes only in phases 0
  /// and 3.
  /// </summary>
  private int connectionState = 0;
  /// <summary>
  /// Step number inside the current proxy handshake. Each proxy response handler gives the numbers
  /// its own meaning, and DoConnect sets it back to 0 before each connect.
  /// </summary>
  private int proxyState = 0;
  /// <summary>
  /// Chosen by DoConnect: 1 when the caller waits for the phase to change, 2 otherwise. The error
  /// paths in HandleIncomingData and HandleRemoteClose drop connectionState to 0 only in mode 1, so
  /// a waiting caller's loop sees the change and stops.
  /// </summary>
  private int connectWaitMode = 0;
  /// <summary>
  /// The caller's receive setting. It is forwarded to the socket only while connected, and
  /// CompleteConnection reapplies it after the handshake, which runs with receiving switched off.
  /// </summary>
  private bool readEnabled = true;
  /// <summary>
  /// Byte pattern installed on the socket with SetReadPattern while connected. Proxy handshakes
  /// replace the socket's pattern, and RestoreReadSettings puts this one back.
  /// </summary>
  private byte[] outboundData = SynchronizedComponent.EmptyBytes;
  /// <summary>
  /// Buffer limit for the socket, 2048 by default. The SOCKS steps shrink the socket's limit to the
  /// exact reply sizes they expect, and RestoreReadSettings returns it to this value.
  /// </summary>
  private int maxLineLength = 2048;
  private int remotePort = 0;
  private string remoteHost = "";
  /// <summary>
  /// Local endpoint that GetLocalPort and GetLocalHost report while connected, provided it is
  /// non-zero or non-empty; a SOCKS5 BIND stores the proxy's bound endpoint here.
  /// </summary>
  protected internal int localPort = 0;
  protected internal string localHost = "";
  /// <summary>
  /// Set by MarkReady, which also fires FireReadyToSend, and cleared by ClearReadyFlag; IsReady
  /// returns it.
  /// </summary>
  protected internal bool ready = false;
  /// <summary>
  /// Address text assembled from a SOCKS5 reply. null means the reply belongs to a plain CONNECT
  /// and carries nothing to keep. In listener mode it holds a partial address, and its ending tells
  /// HandleSocks5Address which address type to finish.
  /// </summary>
  private string socksBoundAddress = "";
  /// <summary>
  /// Transport created by the constructor as a TcpConnection. Socket options, sends and proxy
  /// traffic all go through it, and DisposeManaged disposes it.
  /// </summary>
  protected IConnection socketConnection = null;
  /// <summary>
  /// Set through the "Domain" configuration key and passed into every NTLM token that
  /// BuildNtlmToken builds.
  /// </summary>
  protected internal string localHostOverride = "";
  /// <summary>
  /// Created on first use by BuildNtlmToken and reused for every later token on this client, so the
  /// settings it captures at creation keep their first values.
  /// </summary>
  private NtlmClient ntlmClient = null;
  private bool noLmResponse = true;
  protected internal bool useSystemSspi = false;
  protected internal bool extendedProtection = false;
  protected internal int auxiliaryState = 0;
  /// <summary>
  /// Set and read through the "KerberosSPN" key and returned by GetKeySize.
  /// </summary>
  private string kerberosSpn = "";
  /// <summary>
  /// Proxy settings. SetFirewallSettings can set this to null, so most readers test for null first,
  /// while the Firewall* configuration keys create an empty instance when they find none.
  /// </summary>
  protected internal FirewallSettings firewallSettings = new FirewallSettings();
  /// <summary>
  /// Extra bytes sent right after the proxy CONNECT request. SetProxyUserData copies them, and they
  /// can be changed only while idle or closing.
  /// </summary>
  private byte[] proxyUserData = SynchronizedComponent.EmptyBytes;
  /// <summary>
  /// The socket's line-mode flag and read pattern, saved by HandleRemoteClose before a proxy
  /// handshake changes them. The HTTP proxy handlers restore both once the tunnel is up.
  /// </summary>
  private bool savedIoReady = false;
  private byte[] savedReadPattern = SynchronizedComponent.EmptyBytes;
  /// <summary>
  /// Builds digest answers for proxy type 8; Reset replaces it, and HandleRemoteClose calls its c()
  /// before each digest exchange.
  /// </summary>
  private DigestClient digestClient = new DigestClient();
  /// <summary>
  /// Proxy bypass list. DoConnect matches the target against it, and GetRecordFile returns it.
  /// </summary>
  private string proxyExceptions = "";
  /// <summary>
  /// Shared accumulator. The HTTP proxy handlers collect response lines in it, and while ReadResult
  /// waits, HandleIncomingData collects the reply here.
  /// </summary>
  private ByteBuffer2 receiveBuffer = new ByteBuffer2();
  /// <summary>
  /// Holds the basic-proxy status line while it arrives in pieces and, for NTLM, the challenge
  /// taken from the Proxy-Authenticate header.
  /// </summary>
  private ByteBuffer2 proxyResponseBuffer = new ByteBuffer2();
  /// <summary>
  /// Body tracking for a proxy 401 or 407 response, so its body (plain or chunked) can be read past
  /// before the authenticated CONNECT is sent on the same connection.
  /// </summary>
  private int contentLength = 0;
  private int bytesReceived = 0;
  private bool chunked = false;
  /// <summary>
  /// Status line of a basic-proxy reply. It stays null until the line is complete, which is how
  /// HandleBasicProxyResponse tells the status phase from the header phase.
  /// </summary>
  private byte[] proxyStatusLine = SynchronizedComponent.EmptyBytes;
  /// <summary>
  /// When true, a SOCKS5 proxy is asked to BIND and wait for an inbound connection instead of
  /// connecting to remoteHost.
  /// </summary>
  private bool firewallListener = false;
  /// <summary>
  /// Queue for notifications raised on a thread other than base.MasterThread. The raising methods
  /// add an item and then call DrainEventQueue.
  /// </summary>
  private EventQueue eventQueue = null;
  /// <summary>
  /// While this is false, ReportStatus always logs on the calling thread. Only when it is true are
  /// status lines raised off the master thread queued.
  /// </summary>
  private bool fireStatusFromMainThread = false;
  /// <summary>
  /// Sink for incoming data while no ReadResult is pending. Write failures are recorded with
  /// SetError instead of being thrown.
  /// </summary>
  private StreamWrapper2 receiveStream = null;
  protected internal bool closeStreamAfterTransfer = true;
  /// <summary>
  /// When true, turning singleLineMode on also turns reading off through SetReadEnabled(false).
  /// </summary>
  private bool autoDisableRead = true;
  /// <summary>
  /// ReadStream adds each sent chunk to bytesSent only while this is set; SendData clears it on
  /// every call.
  /// </summary>
  private bool trackBytesSent = false;
  private bool doNotResolve = false;
  private int bytesSent = 0;
  /// <summary>
  /// Value of the "ConnectionTimeout" key. DoConnect uses it as base.Iterations for a waiting
  /// connect, and CompleteConnection, when it is positive, uses it as the TLS wait passed to
  /// StartSslNegotiation.
  /// </summary>
  private int connectionTimeout = 0;
  /// <summary>
  /// Passed only to the platform TlsSession2 when StartSslNegotiation builds it.
  /// </summary>
  internal int sslCipherStrength = 40;
  internal int sslSecurityFlags = 0;
  internal int certChainFlags = 0;
  /// <summary>
  /// True while StartSslNegotiation runs. DoConnect keeps waiting while it is set, even if
  /// connectionState has already changed.
  /// </summary>
  private bool negotiating = false;
  /// <summary>
  /// Last SSL session object taken from a finished handshake. HandleSslComplete disposes it when a
  /// different session replaces it, and DisposeManaged disposes it at the end.
  /// </summary>
  private object disposableSession = null;
  public string sslCipherSuites = "*";
  /// <summary>
  /// Protocol bit mask passed to the TLS filter; SetSslEnabledProtocols also keeps bit 2 of
  /// PendingFlags in step with it.
  /// </summary>
  public int sslEnabledProtocols = 4032;
  /// <summary>
  /// Passed only to the internal TlsConnection.
  /// </summary>
  public int dhKeySize = 1024;
  private Certificate serverCertificate = null;
  /// <summary>
  /// Handed to each new filter through SetSessionStore.
  /// </summary>
  private EntryCache sessionCache = null;
  /// <summary>
  /// Session handed to the next TLS filter for resumption. StartSslNegotiation drops it when its
  /// type does not match the engine being built, and HandleSslComplete replaces it after each
  /// successful handshake.
  /// </summary>
  private object sslSession = null;
  /// <summary>
  /// Signature and group lists for the internal TLS engine. Values set through ApplyConfig pass
  /// through the TlsConnection validators first.
  /// </summary>
  private string tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";
  private string tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
  private string alpnProtocols = "";
  private string sslSessionInfo = "";
  private string caCerts = "";
  private string serverCaCerts = "";
  private bool allowWeakDhKeys = false;
  private bool logSslPackets = false;
  private string tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512";
  private string tls13SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
  private string tls13KeyShareGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
  public string sslProvider = "*";
  private Certificate clientCertificate = null;
  protected internal Certificate trustedCertificate = null;
  protected internal Certificate sslServerCertificate = null;
  protected internal int sslNegotiationState = 0;
  /// <summary>
  /// Requested TLS mode. RefreshStatus copies it into effectiveSslMode at each connect, turning 0
  /// into 1. CompleteConnection reads the effective value: 1 negotiates right after the TCP or
  /// proxy connection, 2 negotiates later on request, and 3 runs no TLS.
  /// </summary>
  private int sslMode = 3;
  protected internal int effectiveSslMode = 3;
  private bool sslClientMode = true;
  /// <summary>
  /// Passed only to the platform TlsSession2.
  /// </summary>
  private bool useDefaultCredentials = false;
  private bool reuseSslSession = false;
  private bool includeCertChainPlatform = false;
  /// <summary>
  /// Two copies of the include-chain setting, one for the internal engine and one for the platform
  /// engine. base.HasPendingWork() decides which copy the getter, the setter and
  /// StartSslNegotiation use.
  /// </summary>
  private bool includeCertChainInternal = true;
  /// <summary>
  /// When true, OnDataReceived accepts any server certificate without comparing it.
  /// </summary>
  private bool acceptAnyServerCert = false;
  private bool sslEnableRenegotiation = true;
  /// <summary>
  /// Listener for text and certificate events, filled by SetListener when the object it is given
  /// implements IFileUploader.
  /// </summary>
  private IFileUploader textListener = null;
  private bool allowPlatformAes = true;
  /// <summary>
  /// Result slot for ReadResult. It is null while a read is pending, which routes incoming data
  /// into receiveBuffer, and HandleIncomingData fills it when the read completes.
  /// </summary>
  protected internal string resultText = "";
  private string resultCharset = null;
  /// <summary>
  /// Target of the Fire* methods, filled by SetListener when the object it is given implements
  /// IStreamWriter.
  /// </summary>
  private IStreamWriter streamWriter = null;
  /// <summary>
  /// Passed to the ProxyCredential readers used during proxy auto-detection.
  /// </summary>
  protected internal bool raiseProxyReadErrors = true;
  private bool useNtlmV2 = false;
  private bool maskSensitive = false;
  public bool reduceMemoryAllocation = false;
  /// <summary>
  /// While reduceMemoryAllocation is on, the number of valid bytes at the start of a data array,
  /// which may be longer than the data.
  /// </summary>
  public int dataLength = 0;
  protected internal string kerberosKdc = "";
  /// <summary>
  /// Byte count that ReadResult waits for; 0 or less means the read completes on the end flag
  /// alone.
  /// </summary>
  private int resultLength = 0;
  /// <summary>
  /// When positive, HandleIncomingData hands data to DispatchFragments, which delivers it in pieces
  /// of this many bytes.
  /// </summary>
  private int fragmentSize = 0;
  /// <summary>
  /// Holds bytes that do not yet fill a whole fragment between calls to DispatchFragments.
  /// </summary>
  private ByteBuffer2 fragmentBuffer = new ByteBuffer2();
  private bool dispatchingFragments = false;
  /// <summary>
  /// Encoding used to turn a proxy's status line into error text; set by the "HTTPErrorEncoding"
  /// key.
  /// </summary>
  private string errorEncoding = "UTF-8";
  /// <summary>
  /// Semicolon-separated list of CA bundle paths, handed to the internal engine through
  /// SetCertificatePolicyName.
  /// </summary>
  private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
  private bool extraFlag = false;
  /// <summary>
  /// Main constructor. It registers the listener, builds the event queue and the TcpConnection
  /// around the optional socket aa, and, when a socket is given, takes the remote host and port
  /// from it through LockSignal.
  /// </summary>
  public SecureSocketClient(object u, System.Net.Sockets.Socket aa, object ab): base(ab) {
    SetListener(u);
    sslMode = 3;
    this.eventQueue = new EventQueue(this);
    socketConnection = new TcpConnection(this, aa, ab);
    bool ac = aa == null;
    if (!ac) {
      this.remoteHost = LockSignal.x(aa);
      remotePort = LockSignal.J(aa);
    }
    // Extended protection starts on only on Win32NT versions above 6.0. Versions 6.1 and 10.0 make
    // ac false and turn it on, while 6.0, 5.1 and any non-Windows platform leave it off.
    ac = System.Environment.OSVersion.Platform != System.PlatformID.Win32NT || System.Environment.OSVersion.Version.Major <= 6 && (System.Environment.OSVersion.Version.Major != 6 || !(System.Environment.OSVersion.Version.Minor > 0));
    if (!ac) {
      extendedProtection = true;
    }
  }
  /// <summary>
  /// Returns the settings and the per-connection state to their starting values. socketConnection,
  /// eventQueue and both listeners are kept, so a reset client uses the same transport and event
  /// targets. firewallSettings, digestClient and the buffers are replaced with new objects, so
  /// objects that callers obtained earlier no longer affect this client.
  /// </summary>
  public virtual void Reset() {
    connectionState = 0;
    proxyState = 0;
    connectWaitMode = 0;
    readEnabled = true;
    outboundData = SynchronizedComponent.EmptyBytes;
    maxLineLength = 2048;
    singleLineMode = false;
    remotePort = 0;
    this.remoteHost = "";
    localPort = 0;
    localHost = "";
    ready = false;
    socksBoundAddress = "";
    localHostOverride = "";
    this.ntlmClient = null;
    noLmResponse = true;
    this.useSystemSspi = false;
    extendedProtection = false;
    auxiliaryState = 0;
    kerberosSpn = "";
    firewallSettings = new FirewallSettings();
    proxyUserData = SynchronizedComponent.EmptyBytes;
    savedIoReady = false;
    savedReadPattern = SynchronizedComponent.EmptyBytes;
    digestClient = new DigestClient();
    proxyExceptions = "";
    receiveBuffer = new ByteBuffer2();
    proxyResponseBuffer = new ByteBuffer2();
    contentLength = 0;
    bytesReceived = 0;
    chunked = false;
    proxyStatusLine = SynchronizedComponent.EmptyBytes;
    firewallListener = false;
    fireStatusFromMainThread = false;
    receiveStream = null;
    closeStreamAfterTransfer = true;
    autoDisableRead = true;
    trackBytesSent = false;
    doNotResolve = false;
    bytesSent = 0;
    connectionTimeout = 0;
    base.TimeoutSlots = 0;
    base.LastActivityTicks = 0;
    sslCipherStrength = 40;
    this.sslSecurityFlags = 0;
    certChainFlags = 0;
    negotiating = false;
    disposableSession = null;
    sslCipherSuites = "*";
    this.sslEnabledProtocols = 4032;
    dhKeySize = 1024;
    serverCertificate = null;
    sessionCache = null;
    sslSession = null;
    tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";
    tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
    alpnProtocols = "";
    sslSessionInfo = "";
    caCerts = "";
    serverCaCerts = "";
    allowWeakDhKeys = false;
    logSslPackets = false;
    tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512";
    tls13SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
    tls13KeyShareGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
    sslProvider = "*";
    clientCertificate = null;
    trustedCertificate = null;
    sslServerCertificate = null;
    sslNegotiationState = 0;
    sslMode = 3;
    effectiveSslMode = 3;
    sslClientMode = true;
    useDefaultCredentials = false;
    reuseSslSession = false;
    includeCertChainPlatform = false;
    includeCertChainInternal = true;
    acceptAnyServerCert = false;
    sslEnableRenegotiation = true;
    allowPlatformAes = true;
    resultText = "";
    resultCharset = null;
    raiseProxyReadErrors = true;
    useNtlmV2 = false;
    kerberosKdc = "";
    resultLength = 0;
    fragmentSize = 0;
    fragmentBuffer = new ByteBuffer2();
    errorEncoding = "UTF-8";
    caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
    this.extraFlag = false;
  }
  /// <summary>
  /// Accepts one object that may fill both listener roles. A role the object does not implement
  /// keeps its current listener rather than being cleared.
  /// </summary>
  public virtual void SetListener(object u) {
    bool aa = !(u is IStreamWriter);
    if (!aa) {
      streamWriter = (IStreamWriter) u;
    }
    aa = !(u is IFileUploader);
    if (!aa) {
      textListener = (IFileUploader) u;
    }
  }
  /// <summary>
  /// Detaches both listeners, after which the Fire* methods and OnTextReceived deliver nothing.
  /// </summary>
  public virtual void GetError() {
    streamWriter = null;
    textListener = null;
  }
  /// <summary>
  /// When u is true and the object is not yet disposed, it first closes the connection, ignoring
  /// any exception. In every case it then disposes the transport and the last SSL session before
  /// the base cleanup.
  /// </summary>
  public override void DisposeManaged(bool u) {
    bool ab = !u || base.Disposed;
    if (!ab) {
      try {
        DoConnect(false, false);
      } catch (System.Exception) {
        ;
      }
    }
    ab = socketConnection == null || !((object) socketConnection is System.IDisposable);
    if (!ab) {
      ((System.IDisposable)(object)socketConnection).Dispose();
    }
    ab = !(disposableSession is System.IDisposable);
    if (!ab) {
      ((System.IDisposable)disposableSession).Dispose();
    }
    base.DisposeManaged(u);
  }
  /// <summary>
  /// Setter paired with UpdateLastActivity. StartSslNegotiation overwrites the value after each
  /// waited handshake, and DoConnect clears it before each connect.
  /// </summary>
  public void SetSslSessionInfo(string u) {
    sslSessionInfo = u;
  }

  public string UpdateLastActivity() {
    string u = sslSessionInfo;
    return u;
  }

  /// <summary>
  /// Returns the NTLM client's U() text. ntlmClient exists only after BuildNtlmToken has run, which
  /// SendNtlmConnect does just before calling this.
  /// </summary>
  public string IsNonWindowsMono() {
    string u = this.ntlmClient.U();
    return u;
  }

  /// <summary>
  /// Reads or writes one named setting. Each branch compares the name through u.c(name). When u.Q()
  /// is true, the current value is formatted into ab and control jumps to L0; otherwise the value
  /// from the reader is stored and control falls through to the final empty-string assignment.
  /// Several keys are stored through methods whose names differ from the key, so the branch itself
  /// shows where a key lands. Names not matched here go to base.ApplyConfig.
  /// </summary>
  protected internal override string ApplyConfig(ConfigReader u) {
    TcpConnection aa;
    string ab;
    bool ac = !u.c("Domain");
    if (!ac) {
      ac = !u.Q();
      if (!ac) {
        ab = localHostOverride;
        goto L0;
      }
      localHostOverride = u.L();
    } else {
      ac = !u.c("ShareLocalPort");
      if (!ac) {
        ac = !u.Q();
        if (!ac) {
          // The ShareLocalPort key lands on the socket's suspended flag, through GetSuspended and
          // SetSuspended.
          ab = socketConnection.GetSuspended() + "";
          goto L0;
        }
        socketConnection.SetSuspended(u.c());
      } else {
        ac = !u.c("LocalHost");
        if (!ac) {
          ac = !u.Q();
          if (!ac) {
            ab = GetLocalHost();
            goto L0;
          }
          SetLocalHost(u.O());
        } else {
          ac = !u.c("LocalPort");
          if (!ac) {
            ac = !u.Q();
            if (!ac) {
              ab = GetLocalPort() + "";
              goto L0;
            }
            SetLocalPort(u.e());
          } else {
            ac = !u.c("FirewallData");
            if (!ac) {
              ac = !u.Q();
              if (!ac) {
                // FirewallData is stored as bytes but read and written as text through
                // StringUtil.fn and StringUtil.fB. A write goes through SetProxyUserData, which
                // throws error 211 unless the client is idle or closing.
                ab = StringUtil.fn(GetProxyUserData());
                goto L0;
              }
              this.SetProxyUserData(StringUtil.fB(u.L()));
            } else {
              ac = !u.c("FirewallListener");
              if (!ac) {
                ac = !u.Q();
                if (!ac) {
                  ab = GetFirewallListener() + "";
                  goto L0;
                }
                SetFirewallListener(u.c());
              } else {
                ac = !u.c("SingleLineMode");
                if (!ac) {
                  ac = !u.Q();
                  if (!ac) {
                    ab = GetSingleLineMode() + "";
                    goto L0;
                  }
                  // SingleLineMode is written through SetAbsoluteTimeout, which also switches
                  // reading off when autoDisableRead is set.
                  SetAbsoluteTimeout(u.c());
                } else {
                  ac = !u.c("TcpNoDelay");
                  if (!ac) {
                    ac = !u.Q();
                    if (!ac) {
                      ab = GetNoDelay() + "";
                      goto L0;
                    }
                    SetNoDelay(u.c());
                  } else {
                    ac = !u.c("InBufferSize");
                    if (!ac) {
                      ac = !u.Q();
                      if (!ac) {
                        ab = GetInBufferSize() + "";
                        goto L0;
                      }
                      SetInBufferSize(u.e());
                    } else {
                      ac = !u.c("OutBufferSize");
                      if (!ac) {
                        ac = !u.Q();
                        if (!ac) {
                          ab = GetOutBufferSize() + "";
                          goto L0;
                        }
                        SetOutBufferSize(u.e());
                      } else {
                        ac = !u.c("MaxLineLength");
                        if (!ac) {
                          ac = !u.Q();
                          if (!ac) {
                            ab = GetMaxLineLength() + "";
                            goto L0;
                          }
                          SetMaxLineLength(u.e());
                        } else {
                          ac = !u.c("UseHTTPPolicyFileMethod");
                          if (!ac) {
                            ac = !u.Q();
                            if (!ac) {
                              // UseHTTPPolicyFileMethod maps to GetTcpNoDelay and SetTcpNoDelay,
                              // which use the socket's draining flag.
                              ab = GetTcpNoDelay() + "";
                              goto L0;
                            }
                            SetTcpNoDelay(u.c());
                          } else {
                            ac = !u.c("hf13FireConnectionStatusFromMainThread");
                            if (!ac) {
                              ac = !u.Q();
                              if (!ac) {
                                ab = fireStatusFromMainThread + "";
                                goto L0;
                              }
                              // Stored directly; ReportStatus checks it before queuing status
                              // lines.
                              fireStatusFromMainThread = u.c();
                            } else {
                              ac = !u.c("HF12FireFromMasterThread");
                              if (!ac) {
                                ac = !u.Q();
                                if (!ac) {
                                  // HF12FireFromMasterThread is read through GetCharset() but
                                  // written through SetUseMasterThread.
                                  ab = GetCharset() + "";
                                  goto L0;
                                }
                                SetUseMasterThread(u.c());
                              } else {
                                ac = !u.c("UseIPv6");
                                if (!ac) {
                                  ac = !u.Q();
                                  if (!ac) {
                                    // UseIPv6 is read through GetOaepParams. A written value of
                                    // exactly "2" after trimming goes to SetIpVersion as an
                                    // integer, and any other value goes through SetUseHttpPolicy
                                    // to socketConnection.SetUseIPv6.
                                    ab = GetOaepParams() + "";
                                    goto L0;
                                  }
                                  ac = !u.O().Trim().Equals(2 + "");
                                  if (!ac) {
                                    SetIpVersion(u.e());
                                  } else {
                                    SetUseHttpPolicy(u.c());
                                  }
                                } else {
                                  ac = !u.c("MaxTransferRate");
                                  if (!ac) {
                                    ac = !u.Q();
                                    if (!ac) {
                                      ab = GetMaxTransferRate() + "";
                                      goto L0;
                                    }
                                    SetMaxTransferRate(u.y());
                                  } else {
                                    ac = !u.c("RaiseProxyReadErrors");
                                    if (!ac) {
                                      ac = !u.Q();
                                      if (!ac) {
                                        ab = raiseProxyReadErrors + "";
                                        goto L0;
                                      }
                                      raiseProxyReadErrors = u.c();
                                    } else {
                                      ac = !u.c("RecvBufferSize");
                                      if (!ac) {
                                        // RecvBufferSize needs the concrete TcpConnection. The
                                        // constructor always builds one, but socketConnection is
                                        // protected, and an IConnection of another type here would
                                        // throw InvalidCastException.
                                        aa = (TcpConnection) (object) socketConnection;
                                        ac = !u.Q();
                                        if (!ac) {
                                          ab = aa.GetCharset() + "";
                                          goto L0;
                                        }
                                        aa.ResizeReceiveBuffer(u.e());
                                      } else {
                                        ac = !u.c("IgnoreResetErrors");
                                        if (!ac) {
                                          ac = !u.Q();
                                          if (!ac) {
                                            ab = socketConnection.GetKeepAlive2() + "";
                                            goto L0;
                                          }
                                          socketConnection.SetKeepAlive2(u.c());
                                        } else {
                                          ac = !u.c("MustUseThreadPool");
                                          if (!ac) {
                                            ac = !u.Q();
                                            if (!ac) {
                                              ab = socketConnection.GetConnected() + "";
                                              goto L0;
                                            }
                                            socketConnection.SetConnected(u.c());
                                          } else {
                                            ac = !u.c("Blocking");
                                            if (!ac) {
                                              ac = !u.Q();
                                              if (!ac) {
                                                ab = socketConnection.GetBlocking() + "";
                                                goto L0;
                                              }
                                              socketConnection.SetBlocking(u.c());
                                            } else {
                                              // ForceDisconnectOnSSLExpiredContext lands on the
                                              // socket's CompleteOnSwitch flag, through
                                              // GetForceDisconnect and SetGracefulShutdown.
                                              ac = !u.c("ForceDisconnectOnSSLExpiredContext");
                                              if (!ac) {
                                                ac = !u.Q();
                                                if (!ac) {
                                                  ab = GetForceDisconnect() + "";
                                                  goto L0;
                                                }
                                                this.SetGracefulShutdown(u.c());
                                              } else {
                                                ac = !u.c("CertChainFlags");
                                                if (!ac) {
                                                  ac = !u.Q();
                                                  if (!ac) {
                                                    ab = certChainFlags + "";
                                                    goto L0;
                                                  }
                                                  certChainFlags = u.e();
                                                } else {
                                                  // GracefullyShutDownSSL lands on the socket's
                                                  // KeepSubscriber flag.
                                                  ac = !u.c("GracefullyShutDownSSL");
                                                  if (!ac) {
                                                    ac = !u.Q();
                                                    if (!ac) {
                                                      ab = socketConnection.GetKeepSubscriber() + "";
                                                      goto L0;
                                                    }
                                                    socketConnection.SetKeepSubscriber(u.c());
                                                  } else {
                                                    // SSLAlgorithmList and SSLEnabledCipherSuites share
                                                    // sslCipherSuites. The names are checked only when
                                                    // StartSslNegotiation runs ValidateCipherSuites, not
                                                    // when they are stored.
                                                    ac = !u.c("SSLAlgorithmList");
                                                    if (!ac) {
                                                      ac = !u.Q();
                                                      if (!ac) {
                                                        ab = GetSslCipherSuites() + "";
                                                        goto L0;
                                                      }
                                                      SetSslCipherSuites(u.L());
                                                    } else {
                                                      ac = !u.c("SSLSecurityFlags");
                                                      if (!ac) {
                                                        ac = !u.Q();
                                                        if (!ac) {
                                                          ab = GetSslSecurityFlags() + "";
                                                          goto L0;
                                                        }
                                                        SetSslSecurityFlags(u.e());
                                                      } else {
                                                        // CurrentNTLMUser is read-only. A write fails this
                                                        // test, matches none of the later names and so ends
                                                        // in base.ApplyConfig. Before any NTLM exchange the
                                                        // key reads as empty.
                                                        ac = !u.c("CurrentNTLMUser") || !u.Q();
                                                        if (!ac) {
                                                          ab = (this.ntlmClient == null ? "" : this.ntlmClient.c()) + "";
                                                          goto L0;
                                                        }
                                                        ac = !u.c("TLS12SignatureAlgorithms");
                                                        if (!ac) {
                                                          ac = !u.Q();
                                                          if (!ac) {
                                                            ab = tls12SignatureAlgorithms + "";
                                                            goto L0;
                                                          }
                                                          // The TLS 1.2 and 1.3 lists pass through
                                                          // TlsConnection validators before being stored, so
                                                          // the stored text is whatever the validator returns.
                                                          tls12SignatureAlgorithms = TlsConnection.ValidateTls12SignatureAlgorithms(u.O());
                                                        } else {
                                                          ac = !u.c("ALPNExtension");
                                                          if (!ac) {
                                                            ac = !u.Q();
                                                            if (!ac) {
                                                              ab = alpnProtocols + "";
                                                              goto L0;
                                                            }
                                                            alpnProtocols = u.O();
                                                          } else {
                                                            ac = !u.c("AllowWeakDHKeys");
                                                            if (!ac) {
                                                              ac = !u.Q();
                                                              if (!ac) {
                                                                ab = allowWeakDhKeys + "";
                                                                goto L0;
                                                              }
                                                              allowWeakDhKeys = u.c();
                                                            } else {
                                                              // SSLIncludeCertChain reads and writes whichever
                                                              // copy base.HasPendingWork() selects.
                                                              ac = !u.c("SSLIncludeCertChain");
                                                              if (!ac) {
                                                                ac = !u.Q();
                                                                if (!ac) {
                                                                  ab = GetIncludeCertChainClient() + "";
                                                                  goto L0;
                                                                }
                                                                SetIncludeCertChain(u.c());
                                                              } else {
                                                                ac = !u.c("SSLEnabledCipherSuites");
                                                                if (!ac) {
                                                                  ac = !u.Q();
                                                                  if (!ac) {
                                                                    ab = GetSslCipherSuites() + "";
                                                                    goto L0;
                                                                  }
                                                                  SetSslCipherSuites(u.L());
                                                                } else {
                                                                  ac = !u.c("ReuseSSLSession");
                                                                  if (!ac) {
                                                                    ac = !u.Q();
                                                                    if (!ac) {
                                                                      ab = GetReuseSslSession() + "";
                                                                      goto L0;
                                                                    }
                                                                    this.SetReuseSslSession(u.c());
                                                                  } else {
                                                                    // SSLProvider is written through SetLabel, where
                                                                    // "Internal" switches the shared PlatformSecurity
                                                                    // flag.
                                                                    ac = !u.c("SSLProvider");
                                                                    if (!ac) {
                                                                      ac = !u.Q();
                                                                      if (!ac) {
                                                                        ab = (GetSslProvider() ?? "") + "";
                                                                        goto L0;
                                                                      }
                                                                      SetLabel(u.O());
                                                                    } else {
                                                                      ac = !u.c("SSLCipherStrength");
                                                                      if (!ac) {
                                                                        ac = !u.Q();
                                                                        if (!ac) {
                                                                          ab = GetSslCipherStrength() + "";
                                                                          goto L0;
                                                                        }
                                                                        SetSslCipherStrength(u.e());
                                                                      } else {
                                                                        ac = !u.c("SSLEnabledProtocols");
                                                                        if (!ac) {
                                                                          ac = !u.Q();
                                                                          if (!ac) {
                                                                            ab = GetSslEnabledProtocols() + "";
                                                                            goto L0;
                                                                          }
                                                                          SetSslEnabledProtocols(u.e());
                                                                        } else {
                                                                          ac = !u.c("SSLClientMode");
                                                                          if (!ac) {
                                                                            ac = !u.Q();
                                                                            if (!ac) {
                                                                              ab = GetSslClientMode() + "";
                                                                              goto L0;
                                                                            }
                                                                            SetSslClientMode(u.c());
                                                                          } else {
                                                                            ac = !u.c("UseDefaultCredentials");
                                                                            if (!ac) {
                                                                              ac = !u.Q();
                                                                              if (!ac) {
                                                                                ab = GetUseDefaultCredentials() + "";
                                                                                goto L0;
                                                                              }
                                                                              SetUseDefaultCredentials(u.c());
                                                                            } else {
                                                                              ac = !u.c("AcceptAnyServerCert");
                                                                              if (!ac) {
                                                                                ac = !u.Q();
                                                                                if (!ac) {
                                                                                  ab = GetAcceptAnyServerCert() + "";
                                                                                  goto L0;
                                                                                }
                                                                                SetAcceptAnyServerCert(u.c());
                                                                              } else {
                                                                                ac = !u.c("SSLEnableRenegotiation");
                                                                                if (!ac) {
                                                                                  ac = !u.Q();
                                                                                  if (!ac) {
                                                                                    ab = GetSslEnableRenegotiation() + "";
                                                                                    goto L0;
                                                                                  }
                                                                                  SetSslEnableRenegotiation(u.c());
                                                                                } else {
                                                                                  ac = !u.c("ExtendedProtection");
                                                                                  if (!ac) {
                                                                                    ac = !u.Q();
                                                                                    if (!ac) {
                                                                                      ab = extendedProtection + "";
                                                                                      goto L0;
                                                                                    }
                                                                                    extendedProtection = u.c();
                                                                                  } else {
                                                                                    // Each Firewall* key creates firewallSettings when
                                                                                    // it is null, so configuration still works after
                                                                                    // SetFirewallSettings(null). These writes have no
                                                                                    // phase check, unlike SetFirewallSettings.
                                                                                    ac = !u.c("FirewallAutoDetect");
                                                                                    if (!ac) {
                                                                                      ac = !(firewallSettings == null);
                                                                                      if (!ac) {
                                                                                        firewallSettings = new FirewallSettings();
                                                                                      }
                                                                                      ac = !u.Q();
                                                                                      if (!ac) {
                                                                                        ab = firewallSettings.GetAutoDetect() + "";
                                                                                        goto L0;
                                                                                      }
                                                                                      firewallSettings.SetAutoDetect(u.c());
                                                                                    } else {
                                                                                      ac = !u.c("FirewallType");
                                                                                      if (!ac) {
                                                                                        ac = !(firewallSettings == null);
                                                                                        if (!ac) {
                                                                                          firewallSettings = new FirewallSettings();
                                                                                        }
                                                                                        ac = !u.Q();
                                                                                        if (!ac) {
                                                                                          ab = firewallSettings.GetProxyType() + "";
                                                                                          goto L0;
                                                                                        }
                                                                                        firewallSettings.SetProxyType(u.e());
                                                                                      } else {
                                                                                        ac = !u.c("FirewallHost");
                                                                                        if (!ac) {
                                                                                          ac = !(firewallSettings == null);
                                                                                          if (!ac) {
                                                                                            firewallSettings = new FirewallSettings();
                                                                                          }
                                                                                          ac = !u.Q();
                                                                                          if (!ac) {
                                                                                            ab = firewallSettings.GetHost() + "";
                                                                                            goto L0;
                                                                                          }
                                                                                          firewallSettings.SetHost(u.O());
                                                                                        } else {
                                                                                          ac = !u.c("FirewallPort");
                                                                                          if (!ac) {
                                                                                            ac = !(firewallSettings == null);
                                                                                            if (!ac) {
                                                                                              firewallSettings = new FirewallSettings();
                                                                                            }
                                                                                            ac = !u.Q();
                                                                                            if (!ac) {
                                                                                              ab = firewallSettings.GetPort() + "";
                                                                                              goto L0;
                                                                                            }
                                                                                            firewallSettings.SetPort(u.e());
                                                                                          } else {
                                                                                            ac = !u.c("FirewallUser");
                                                                                            if (!ac) {
                                                                                              ac = !(firewallSettings == null);
                                                                                              if (!ac) {
                                                                                                firewallSettings = new FirewallSettings();
                                                                                              }
                                                                                              ac = !u.Q();
                                                                                              if (!ac) {
                                                                                                ab = firewallSettings.GetUser() + "";
                                                                                                goto L0;
                                                                                              }
                                                                                              firewallSettings.SetUser(u.O());
                                                                                            } else {
                                                                                              ac = !u.c("FirewallPassword");
                                                                                              if (!ac) {
                                                                                                ac = !(firewallSettings == null);
                                                                                                if (!ac) {
                                                                                                  firewallSettings = new FirewallSettings();
                                                                                                }
                                                                                                ac = !u.Q();
                                                                                                if (!ac) {
                                                                                                  ab = firewallSettings.GetPassword() + "";
                                                                                                  goto L0;
                                                                                                }
                                                                                                firewallSettings.SetPassword(u.O());
                                                                                              } else {
                                                                                                ac = !u.c("FirewallAuthorization");
                                                                                                if (!ac) {
                                                                                                  ac = !(firewallSettings == null);
                                                                                                  if (!ac) {
                                                                                                    firewallSettings = new FirewallSettings();
                                                                                                  }
                                                                                                  ac = !u.Q();
                                                                                                  if (!ac) {
                                                                                                    ab = firewallSettings.GetAuthorization() + "";
                                                                                                    goto L0;
                                                                                                  }
                                                                                                  firewallSettings.SetAuthorization(u.O());
                                                                                                } else {
                                                                                                  ac = !u.c("CloseStreamAfterTransfer");
                                                                                                  if (!ac) {
                                                                                                    ac = !u.Q();
                                                                                                    if (!ac) {
                                                                                                      ab = closeStreamAfterTransfer + "";
                                                                                                      goto L0;
                                                                                                    }
                                                                                                    closeStreamAfterTransfer = u.c();
                                                                                                  } else {
                                                                                                    ac = !u.c("UseSystemSSPI");
                                                                                                    if (!ac) {
                                                                                                      ac = !u.Q();
                                                                                                      if (!ac) {
                                                                                                        ab = this.useSystemSspi + "";
                                                                                                        goto L0;
                                                                                                      }
                                                                                                      // Read only when BuildNtlmToken first creates
                                                                                                      // ntlmClient, as is extendedProtection.
                                                                                                      this.useSystemSspi = u.c();
                                                                                                    } else {
                                                                                                      ac = !u.c("KerberosSPN");
                                                                                                      if (!ac) {
                                                                                                        ac = !u.Q();
                                                                                                        if (!ac) {
                                                                                                          ab = kerberosSpn + "";
                                                                                                          goto L0;
                                                                                                        }
                                                                                                        kerberosSpn = u.O();
                                                                                                      } else {
                                                                                                        ac = !u.c("TCPKeepAlive");
                                                                                                        if (!ac) {
                                                                                                          ac = !u.Q();
                                                                                                          if (!ac) {
                                                                                                            ab = GetKeepAlive() + "";
                                                                                                            goto L0;
                                                                                                          }
                                                                                                          SetKeepAlive(u.c());
                                                                                                        } else {
                                                                                                          ac = !u.c("KeepAliveTime");
                                                                                                          if (!ac) {
                                                                                                            ac = !u.Q();
                                                                                                            if (!ac) {
                                                                                                              ab = GetKeepAliveTime() + "";
                                                                                                              goto L0;
                                                                                                            }
                                                                                                            SetKeepAliveTime(u.e());
                                                                                                          } else {
                                                                                                            ac = !u.c("KeepAliveInterval");
                                                                                                            if (!ac) {
                                                                                                              ac = !u.Q();
                                                                                                              if (!ac) {
                                                                                                                ab = GetKeepAliveInterval() + "";
                                                                                                                goto L0;
                                                                                                              }
                                                                                                              SetKeepAliveInterval(u.e());
                                                                                                            } else {
                                                                                                              ac = !u.c("LingerTime");
                                                                                                              if (!ac) {
                                                                                                                ac = !u.Q();
                                                                                                                if (!ac) {
                                                                                                                  ab = GetLingerTime() + "";
                                                                                                                  goto L0;
                                                                                                                }
                                                                                                                SetLingerTime(u.e());
                                                                                                              } else {
                                                                                                                ac = !u.c("Linger");
                                                                                                                if (!ac) {
                                                                                                                  ac = !u.Q();
                                                                                                                  if (!ac) {
                                                                                                                    ab = GetLinger() + "";
                                                                                                                    goto L0;
                                                                                                                  }
                                                                                                                  SetLinger(u.c());
                                                                                                                } else {
                                                                                                                  ac = !u.c("NoLMResponseNTLMv1");
                                                                                                                  if (!ac) {
                                                                                                                    ac = !u.Q();
                                                                                                                    if (!ac) {
                                                                                                                      ab = noLmResponse + "";
                                                                                                                      goto L0;
                                                                                                                    }
                                                                                                                    noLmResponse = u.c();
                                                                                                                  } else {
                                                                                                                    // UseNTLMV2 is read through GetCharsetMode and
                                                                                                                    // written through SetNtlmV2.
                                                                                                                    ac = !u.c("UseNTLMV2");
                                                                                                                    if (!ac) {
                                                                                                                      ac = !u.Q();
                                                                                                                      if (!ac) {
                                                                                                                        ab = GetCharsetMode() + "";
                                                                                                                        goto L0;
                                                                                                                      }
                                                                                                                      this.SetNtlmV2(u.c());
                                                                                                                    } else {
                                                                                                                      ac = !u.c("KerberosKDC");
                                                                                                                      if (!ac) {
                                                                                                                        ac = !u.Q();
                                                                                                                        if (!ac) {
                                                                                                                          ab = kerberosKdc + "";
                                                                                                                          goto L0;
                                                                                                                        }
                                                                                                                        kerberosKdc = u.O();
                                                                                                                      } else {
                                                                                                                        // KerberosLog and NegotiateLog are read-only views
                                                                                                                        // of the NTLM client's U() text. When ntlmClient is
                                                                                                                        // null, the read skips the rest of the chain and
                                                                                                                        // returns an empty string. A write falls through to
                                                                                                                        // the later keys and finally to base.ApplyConfig.
                                                                                                                        ac = !u.c("KerberosLog") && !u.c("NegotiateLog") || !u.Q();
                                                                                                                        if (!ac) {
                                                                                                                          ac = this.ntlmClient == null;
                                                                                                                          if (!ac) {
                                                                                                                            ab = this.ntlmClient.U() + "";
                                                                                                                            goto L0;
                                                                                                                          }
                                                                                                                        } else {
                                                                                                                          ac = !u.c("HTTPErrorEncoding");
                                                                                                                          if (!ac) {
                                                                                                                            ac = !u.Q();
                                                                                                                            if (!ac) {
                                                                                                                              ab = errorEncoding + "";
                                                                                                                              goto L0;
                                                                                                                            }
                                                                                                                            errorEncoding = u.O();
                                                                                                                          } else {
                                                                                                                            ac = !u.c("ConnectionTimeout");
                                                                                                                            if (!ac) {
                                                                                                                              ac = !u.Q();
                                                                                                                              if (!ac) {
                                                                                                                                ab = connectionTimeout + "";
                                                                                                                                goto L0;
                                                                                                                              }
                                                                                                                              connectionTimeout = u.e();
                                                                                                                            } else {
                                                                                                                              ac = !u.c("CACertFilePaths");
                                                                                                                              if (!ac) {
                                                                                                                                ac = !u.Q();
                                                                                                                                if (!ac) {
                                                                                                                                  ab = (caCertFilePaths ?? "") + "";
                                                                                                                                  goto L0;
                                                                                                                                }
                                                                                                                                caCertFilePaths = u.L();
                                                                                                                              } else {
                                                                                                                                ac = !u.c("TLS13SignatureAlgorithms");
                                                                                                                                if (!ac) {
                                                                                                                                  ac = !u.Q();
                                                                                                                                  if (!ac) {
                                                                                                                                    ab = tls13SignatureAlgorithms + "";
                                                                                                                                    goto L0;
                                                                                                                                  }
                                                                                                                                  tls13SignatureAlgorithms = TlsConnection.ValidateTls13SignatureAlgorithms(u.O());
                                                                                                                                } else {
                                                                                                                                  ac = !u.c("TLS13KeyShareGroups");
                                                                                                                                  if (!ac) {
                                                                                                                                    ac = !u.Q();
                                                                                                                                    if (!ac) {
                                                                                                                                      ab = tls13KeyShareGroups + "";
                                                                                                                                      goto L0;
                                                                                                                                    }
                                                                                                                                    // The two TLS 1.3 group lists are validated with
                                                                                                                                    // true as the second argument, while the TLS 1.2
                                                                                                                                    // list below uses false.
                                                                                                                                    tls13KeyShareGroups = TlsConnection.ValidateSupportedGroups(u.O(), true);
                                                                                                                                  } else {
                                                                                                                                    ac = !u.c("TLS13SupportedGroups");
                                                                                                                                    if (!ac) {
                                                                                                                                      ac = !u.Q();
                                                                                                                                      if (!ac) {
                                                                                                                                        ab = tls13SupportedGroups + "";
                                                                                                                                        goto L0;
                                                                                                                                      }
                                                                                                                                      tls13SupportedGroups = TlsConnection.ValidateSupportedGroups(u.O(), true);
                                                                                                                                    } else {
                                                                                                                                      ac = !u.c("TLS12SupportedGroups");
                                                                                                                                      if (!ac) {
                                                                                                                                        ac = !u.Q();
                                                                                                                                        if (!ac) {
                                                                                                                                          ab = tls12SupportedGroups + "";
                                                                                                                                          goto L0;
                                                                                                                                        }
                                                                                                                                        tls12SupportedGroups = TlsConnection.ValidateSupportedGroups(u.O(), false);
                                                                                                                                      } else {
                                                                                                                                        ac = !u.c("LogSSLPackets");
                                                                                                                                        if (!ac) {
                                                                                                                                          ac = !u.Q();
                                                                                                                                          if (!ac) {
                                                                                                                                            ab = logSslPackets + "";
                                                                                                                                            goto L0;
                                                                                                                                          }
                                                                                                                                          logSslPackets = u.c();
                                                                                                                                        } else {
                                                                                                                                          ac = !u.c("ProxyExceptionsList");
                                                                                                                                          if (!ac) {
                                                                                                                                            ac = !u.Q();
                                                                                                                                            if (!ac) {
                                                                                                                                              ab = this.GetRecordFile() + "";
                                                                                                                                              goto L0;
                                                                                                                                            }
                                                                                                                                            // ProxyExceptionsList is read through GetRecordFile;
                                                                                                                                            // DoConnect matches the target against this list to
                                                                                                                                            // decide whether to skip the proxy.
                                                                                                                                            SetProxyExceptions(u.L());
                                                                                                                                          } else {
                                                                                                                                            ac = !u.c("MaskSensitive");
                                                                                                                                            if (!ac) {
                                                                                                                                              ac = !u.Q();
                                                                                                                                              if (!ac) {
                                                                                                                                                ab = GetMaskSensitive() + "";
                                                                                                                                                goto L0;
                                                                                                                                              }
                                                                                                                                              SetMaskSensitive(u.c());
                                                                                                                                            } else {
                                                                                                                                              ac = !u.c("AllowPlatformAES");
                                                                                                                                              if (!ac) {
                                                                                                                                                ac = !u.Q();
                                                                                                                                                if (!ac) {
                                                                                                                                                  ab = allowPlatformAes + "";
                                                                                                                                                  goto L0;
                                                                                                                                                }
                                                                                                                                                allowPlatformAes = u.c();
                                                                                                                                              } else {
                                                                                                                                                ac = !u.c("ReduceMemoryAllocation");
                                                                                                                                                if (!ac) {
                                                                                                                                                  ac = !u.Q();
                                                                                                                                                  if (!ac) {
                                                                                                                                                    ab = reduceMemoryAllocation + "";
                                                                                                                                                    goto L0;
                                                                                                                                                  }
                                                                                                                                                  reduceMemoryAllocation = u.c();
                                                                                                                                                } else {
                                                                                                                                                  // CACerts and SSLCACerts are two names for the same
                                                                                                                                                  // field.
                                                                                                                                                  ac = !u.c("CACerts") && !u.c("SSLCACerts");
                                                                                                                                                  if (!ac) {
                                                                                                                                                    ac = !u.Q();
                                                                                                                                                    if (!ac) {
                                                                                                                                                      ab = caCerts + "";
                                                                                                                                                      goto L0;
                                                                                                                                                    }
                                                                                                                                                    caCerts = u.L();
                                                                                                                                                  } else {
                                                                                                                                                    ac = !u.c("SSLServerCACerts");
                                                                                                                                                    if (!ac) {
                                                                                                                                                      ac = !u.Q();
                                                                                                                                                      if (!ac) {
                                                                                                                                                        ab = serverCaCerts + "";
                                                                                                                                                        goto L0;
                                                                                                                                                      }
                                                                                                                                                      serverCaCerts = u.L();
                                                                                                                                                    } else {
                                                                                                                                                      // Unknown names go to the base, and its result is
                                                                                                                                                      // turned into a string.
                                                                                                                                                      ab = base.ApplyConfig(u) + "";
                                                                                                                                                      goto L0;
                                                                                                                                                    }
                                                                                                                                                  }
                                                                                                                                                }
                                                                                                                                              }
                                                                                                                                            }
                                                                                                                                          }
                                                                                                                                        }
                                                                                                                                      }
                                                                                                                                    }
                                                                                                                                  }
                                                                                                                                }
                                                                                                                              }
                                                                                                                            }
                                                                                                                          }
                                                                                                                        }
                                                                                                                      }
                                                                                                                    }
                                                                                                                  }
                                                                                                                }
                                                                                                              }
                                                                                                            }
                                                                                                          }
                                                                                                        }
                                                                                                      }
                                                                                                    }
                                                                                                  }
                                                                                                }
                                                                                              }
                                                                                            }
                                                                                          }
                                                                                        }
                                                                                      }
                                                                                    }
                                                                                  }
                                                                                }
                                                                              }
                                                                            }
                                                                          }
                                                                        }
                                                                      }
                                                                    }
                                                                  }
                                                                }
                                                              }
                                                            }
                                                          }
                                                        }
                                                      }
                                                    }
                                                  }
                                                }
                                              }
                                            }
                                          }
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
    // Reached after any write, and after a KerberosLog read while ntlmClient is null; reads that
    // found a value jump past it to L0.
    ab = "";
    L0: ;
    return ab;
  }

  /// <summary>
  /// Backs the "ForceDisconnectOnSSLExpiredContext" key through the socket's CompleteOnSwitch flag.
  /// </summary>
  internal bool GetForceDisconnect() {
    bool u = socketConnection.GetCompleteOnSwitch();
    return u;
  }

  internal void SetGracefulShutdown(bool u) {
    socketConnection.SetCompleteOnSwitch(u);
  }

  /// <summary>
  /// Returns connectionTimeout. This is separate from base.HasPendingWork(), which returns a bool
  /// and chooses between the internal and platform TLS engines elsewhere.
  /// </summary>
  public int HasPendingWork() {
    int u = connectionTimeout;
    return u;
  }

  /// <summary>
  /// BuildNtlmToken reads this only when it creates ntlmClient, so a change after the first token
  /// does not reach the existing client.
  /// </summary>
  public void SetNtlmV2(bool u) {
    useNtlmV2 = u;
  }

  public bool GetCharsetMode() {
    bool u = useNtlmV2;
    return u;
  }

  /// <summary>
  /// Forwards a boolean to socketConnection.SetUseIPv6; ApplyConfig uses it for UseIPv6 values
  /// other than "2".
  /// </summary>
  public void SetUseHttpPolicy(bool u) {
    socketConnection.SetUseIPv6(u);
  }

  public bool GetOaepParams() {
    bool u = socketConnection.GetUseIPv6();
    return u;
  }

  /// <summary>
  /// Forwards an integer version to the socket; ApplyConfig uses it when UseIPv6 is "2".
  /// </summary>
  public void SetIpVersion(int u) {
    socketConnection.SetIPVersion(u);
  }

  /// <summary>
  /// Returns errorEncoding.
  /// </summary>
  public string GetSynchronizeEvents() {
    string u = errorEncoding;
    return u;
  }

  public void SetMaskSensitive(bool u) {
    this.maskSensitive = u;
  }

  public virtual bool GetMaskSensitive() {
    bool u = this.maskSensitive;
    return u;
  }

  /// <summary>
  /// Calls PopThread and, when base.MasterThread is then null, runs eventQueue.N(). Connect,
  /// SendData and ReadStream call it in their finally blocks when they set their own deadline and
  /// SynchronizeEvents is on.
  /// </summary>
  internal void GetThreadCulture() {
    PopThread();
    bool u = !(base.MasterThread == null);
    if (!u) {
      this.eventQueue.N();
    }
  }

  /// <summary>
  /// After the base wait, closes the connection once the idle budget runs out. The budget is
  /// LastActivityTicks + TimeoutSlots * TimeoutMilliseconds. With LastActivityTicks 10000,
  /// TimeoutSlots 3 and TimeoutMilliseconds 1000, an ArrayHelper.N() of 13500 gives aa = -500, and
  /// DoConnect(false, false) runs. A zero slot count, a zero activity mark or a closed connection
  /// skips the check.
  /// </summary>
  internal override void WaitIdle(int u) {
    long aa;
    bool ab, ac;
    object ad = default;
    try {
      base.WaitIdle(u);
      ac = base.TimeoutSlots <= 0 || base.LastActivityTicks <= 0 || !IsConnected();
      if (!ac) {
        aa = base.LastActivityTicks + base.TimeoutSlots * base.TimeoutMilliseconds - ArrayHelper.N();
        ac = aa > 0;
        if (!ac) {
          DoConnect(false, false);
        }
      }
    } finally {
      // Only the master thread resumes receiving under the lock and processes queued events, and
      // it does so whether or not the wait threw.
      ac = !((object) LockSignal.c() == (object) base.MasterThread);
      if (!ac) {
        ab = false;
        try {
          System.Threading.Monitor.Enter(ad = base.SyncRoot, ref ab);
          socketConnection.ResumeReceive();
        } finally {
          ac = !ab;
          if (!ac) {
            System.Threading.Monitor.Exit(ad);
          }
        }
        this.eventQueue.N();
        base.GetOaepParams();
      }
    }
  }

  /// <summary>
  /// Runs a wait loop with a budget of GetMaxCount() * base.TimeoutMilliseconds, spending 20 per
  /// pass on LockSignal.y under the lock, for as long as the connection or the proxy connection
  /// stays up. With GetMaxCount() 2 and TimeoutMilliseconds 1000 the budget is 2000, so at most 100
  /// passes run. A budget of 0 or less runs none, because the first jump goes straight to the test.
  /// </summary>
  protected internal void ResetTimeout() {
    object ac = default;
    int u = GetMaxCount() * base.TimeoutMilliseconds;
    goto L1;
    L0: ;
    bool aa;
    bool ab = false;
    bool ad;
    try {
      System.Threading.Monitor.Enter(ac = base.SyncRoot, ref ab);
      LockSignal.y(base.SyncRoot, 20);
    } finally {
      ad = !ab;
      if (!ad) {
        System.Threading.Monitor.Exit(ac);
      }
    }

    u -= 20;
    // On the master thread each pass also resumes receiving and processes queued events, so events
    // keep flowing while the loop holds the caller.
    ad = !((object) LockSignal.c() == (object) base.MasterThread);
    if (!ad) {
      aa = false;
      try {
        System.Threading.Monitor.Enter(ac = base.SyncRoot, ref aa);
        socketConnection.ResumeReceive();
      } finally {
        ad = !aa;
        if (!ad) {
          System.Threading.Monitor.Exit(ac);
        }
      }
      this.eventQueue.N();
    }
    L1: ;
    ad = u > 0 && (IsConnected() || firewallSettings != null && firewallSettings.IsConnected());
    if (ad) {
      goto L0;
    }
  }

  /// <summary>
  /// Returns closeStreamAfterTransfer.
  /// </summary>
  public bool UsesCustomEventQueue() {
    bool u = closeStreamAfterTransfer;
    return u;
  }

  public bool GetSingleLineMode() {
    bool u = singleLineMode;
    return u;
  }

  /// <summary>
  /// Sets singleLineMode under the lock. Turning it on while autoDisableRead is set also stops
  /// reading. The socket's line mode changes at once only while connected (phase 2); otherwise
  /// RestoreReadSettings applies it when the connection completes.
  /// </summary>
  public void SetAbsoluteTimeout(bool u) {
    bool aa;
    bool ab = false;
    object ac = default;
    bool ad;
    try {
      System.Threading.Monitor.Enter(ac = base.SyncRoot, ref ab);
      singleLineMode = u;
      ad = !u || !autoDisableRead;
      if (!ad) {
        SetReadEnabled(false);
      }
      aa = connectionState == 2;
      ad = !aa;
      if (!ad) {
        socketConnection.SetIoReady(u);
      }
    } finally {
      ad = !ab;
      if (!ad) {
        System.Threading.Monitor.Exit(ac);
      }
    }
  }

  /// <summary>
  /// Chooses SOCKS5 BIND instead of CONNECT. The change is allowed only while idle (0) or closing
  /// (3); otherwise error 211 is thrown.
  /// </summary>
  public void SetFirewallListener(bool u) {
    bool aa = false;
    object ab = default;
    bool ac;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      ac = connectionState != 0 && !(connectionState == 3);
      if (!ac) {
        firewallListener = u;
      } else {
        throw new TlsException(211, "Action impossible in control's present state.");
      }
    } finally {
      ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  public bool GetFirewallListener() {
    bool u = firewallListener;
    return u;
  }

  /// <summary>
  /// Proxy bypass list, matched by DoConnect through ProxyCredential.MatchesProxyOverride and read
  /// back through GetRecordFile.
  /// </summary>
  public void SetProxyExceptions(string u) {
    proxyExceptions = u;
  }

  public string GetRecordFile() {
    string u = proxyExceptions;
    return u;
  }

  /// <summary>
  /// Returns kerberosSpn.
  /// </summary>
  public string GetKeySize() {
    string u = kerberosSpn;
    return u;
  }

  /// <summary>
  /// When base.HasPendingWork() is true the internal engine's copy is used, otherwise the platform
  /// copy.
  /// </summary>
  public bool GetIncludeCertChainClient() {
    bool u = base.HasPendingWork() ? includeCertChainInternal : includeCertChainPlatform;
    return u;
  }

  public void SetIncludeCertChain(bool u) {
    bool aa = !base.HasPendingWork();
    if (!aa) {
      includeCertChainInternal = u;
    } else {
      includeCertChainPlatform = u;
    }
  }

  public bool GetReuseSslSession() {
    bool u = reuseSslSession;
    return u;
  }

  public void SetReuseSslSession(bool u) {
    reuseSslSession = u;
  }

  /// <summary>
  /// Changes the TLS mode only while not connecting or connected; phases 1 and 2 throw error 212.
  /// OnProxyStateChanged runs only when the value actually changes. The new mode takes effect at
  /// the next connect, when RefreshStatus copies it.
  /// </summary>
  public void SetSslMode(int u) {
    bool aa = false;
    object ab = default;
    bool ac;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      ac = connectionState != 1 && !(connectionState == 2);
      if (!ac) {
        throw new TlsException(212, "Action impossible while connected.");
      }
      ac = u == sslMode;
      if (!ac) {
        sslMode = u;
        OnProxyStateChanged();
      }
    } finally {
      ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  public int GetSslMode() {
    int u = sslMode;
    return u;
  }

  /// <summary>
  /// True for every mode except 3, the no-TLS value.
  /// </summary>
  public bool IsSslModeSet() {
    bool u = !(sslMode == 3);
    return u;
  }

  /// <summary>
  /// Example: sslMode 0 gives effectiveSslMode 1, so TLS starts right after connecting; modes 2 and
  /// 3 are copied unchanged.
  /// </summary>
  internal virtual void RefreshStatus() {
    effectiveSslMode = sslMode == 0 ? 1 : sslMode;
  }

  public bool GetSslClientMode() {
    bool u = sslClientMode;
    return u;
  }

  public void SetSslClientMode(bool u) {
    sslClientMode = u;
  }

  public bool GetSslEnableRenegotiation() {
    bool u = sslEnableRenegotiation;
    return u;
  }

  public void SetSslEnableRenegotiation(bool u) {
    sslEnableRenegotiation = u;
  }

  public bool GetUseDefaultCredentials() {
    bool u = useDefaultCredentials;
    return u;
  }

  public void SetUseDefaultCredentials(bool u) {
    useDefaultCredentials = u;
  }

  public void SetClientCertificate(Certificate u) {
    clientCertificate = u;
  }

  public Certificate GetClientCertificate() {
    Certificate u = clientCertificate;
    return u;
  }

  public Certificate GetSslServerCertificate() {
    Certificate u = sslServerCertificate;
    return u;
  }

  /// <summary>
  /// null clears the certificate. Any other certificate needs a private key (error 223), and while
  /// platform security is on it also needs a non-zero handle (error 281).
  /// </summary>
  public void SetSslServerCertificate(Certificate u) {
    bool aa = u == null;
    if (!aa) {
      aa = u.HasPrivateKey();
      if (!aa) {
        throw new TlsException(223, "SSLCert must have a private key.");
      }
      aa = !SynchronizedComponent.PlatformSecurity || !(u.GetHandle() == System.IntPtr.Zero);
      if (!aa) {
        throw new TlsException(281, "SSLCert must have an X509 certificate.");
      }
    }
    sslServerCertificate = u;
  }

  /// <summary>
  /// "Internal", as matched by StringUtil.MF, turns PlatformSecurity off and returns without
  /// storing a name. Any other value turns it on and stores StringUtil.U of the text.
  /// PlatformSecurity is reached through the type name, so the change affects every instance, not
  /// just this one. The early return still runs the finally block and releases the lock.
  /// </summary>
  public void SetLabel(string u) {
    bool aa = false;
    object ab = default;
    bool ac;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      ac = !StringUtil.MF(u, "Internal");
      if (!ac) {
        SynchronizedComponent.PlatformSecurity = false;
        return;
      }
      SynchronizedComponent.PlatformSecurity = true;
      sslProvider = StringUtil.U(u);
    } finally {
      ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  /// <summary>
  /// When base.HasPendingWork() is true the answer is always "Internal". Otherwise "*" is reported
  /// as the platform provider's name, and any other value is returned as stored.
  /// </summary>
  public string GetSslProvider() {
    string u;
    bool aa = !base.HasPendingWork();
    if (!aa) {
      u = "Internal";
    } else {
      aa = !sslProvider.Equals("*");
      if (!aa) {
        u = "Microsoft Unified Security Protocol Provider";
      } else {
        u = sslProvider;
      }
    }
    return u;
  }

  public void SetAcceptAnyServerCert(bool u) {
    acceptAnyServerCert = u;
  }

  public bool GetAcceptAnyServerCert() {
    bool u = acceptAnyServerCert;
    return u;
  }

  /// <summary>
  /// Empty virtual hook for derived classes.
  /// </summary>
  public virtual void SetSslOption(bool u) {
    ;
  }

  /// <summary>
  /// Always false here. StartSslNegotiation passes the result to SetRequireClientCertificate, so a
  /// derived class can override this to require client certificates.
  /// </summary>
  public virtual bool IsLocked() {
    bool u = false;
    return u;
  }

  /// <summary>
  /// Certificate presented by the server during the last handshake, stored by OnDataReceived.
  /// </summary>
  public Certificate GetServerCertificate() {
    Certificate u = serverCertificate;
    return u;
  }

  public void SetSslCipherStrength(int u) {
    sslCipherStrength = u;
  }

  public int GetSslCipherStrength() {
    int u = sslCipherStrength;
    return u;
  }

  public string GetSslCipherSuites() {
    string u = sslCipherSuites;
    return u;
  }

  /// <summary>
  /// Stored without checking; ValidateCipherSuites checks the names at the next negotiation.
  /// </summary>
  public void SetSslCipherSuites(string u) {
    sslCipherSuites = u;
  }

  /// <summary>
  /// Keeps bit 2 of PendingFlags set exactly when both bits of 12288 are present. The default 4032
  /// has neither bit, so it clears the flag, while 4032 | 12288 = 16320 sets it.
  /// </summary>
  public void SetSslEnabledProtocols(int u) {
    bool aa = !((u & 12288) == 12288);
    if (!aa) {
      PendingFlags |= 2;
    } else {
      PendingFlags &= -3;
    }
    this.sslEnabledProtocols = u;
  }

  public int GetSslEnabledProtocols() {
    int u = this.sslEnabledProtocols;
    return u;
  }

  public void SetSslSecurityFlags(int u) {
    this.sslSecurityFlags = u;
  }

  public int GetSslSecurityFlags() {
    int u = this.sslSecurityFlags;
    return u;
  }

  /// <summary>
  /// Any exception from the check is reported as false, so DetectSystemProxy falls back to the
  /// ProxyCredential path.
  /// </summary>
  public static bool IsCFAvailable() {
    try {
      return nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
    } catch (System.Exception) {
      return false;
    }
  }

  /// <summary>
  /// Exceptions are swallowed, so callers seed aa and ab with values that mean none, as
  /// DetectSystemProxy does with an empty host and -1.
  /// </summary>
  public static void GetMacProxy(string u, ref string aa, ref int ab) {
    try {
      nsoftware.Sys.Internal.Public.CFLib.GetMacProxy(u, ref aa, ref ab);
    } catch (System.Exception) {
      ;
    }
  }

  /// <summary>
  /// Used by ValidateCipherSuites for the platform engine; the caller upper-cases the name first.
  /// </summary>
  public static bool TransCipherName(string u, ref uint aa) {
    bool ab = nsoftware.Sys.Internal.Public.CertLib.TransCipherName(u, ref aa);
    return ab;
  }

  /// <summary>
  /// Swaps in an existing socket. This is allowed only while idle (phase 0); unlike the other
  /// setters, phase 3 is refused too.
  /// </summary>
  public virtual void AttachSocket(System.Net.Sockets.Socket u) {
    bool aa = false;
    object ab = default;
    bool ac;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      ac = connectionState == 0;
      if (!ac) {
        throw new TlsException(211, "Action impossible in control's present state.");
      }
      socketConnection.ReplaceSocket((object) u);
    } finally {
      ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  public void Connect() {
    Connect(false);
  }

  /// <summary>
  /// Blocks until a reply arrives, then returns it as text. Setting resultText to null is the
  /// signal that makes HandleIncomingData collect into receiveBuffer. The loop waits with
  /// WaitForTimeout until that method fills resultText. If the connection drops first, it throws
  /// PendingError, or 32000 "Connection closed." when no error is pending.
  /// </summary>
  internal string ReadResult(int u, string aa) {
    string ab;
    bool ac = connectionState == 2;
    if (!ac) {
      throw new TlsException(1117, "Action impossible while not connected.");
    }
    resultLength = u;
    resultCharset = aa;
    resultText = null;
    receiveBuffer.U();
    // receiveBuffer is primed with State.Q() before reading is switched on, so the result starts
    // with whatever that returns.
    receiveBuffer.A(((SynchronizedComponent) this).State.Q());
    SetReadEnabled(true);
    goto L1;
    L0: ;
    ac = IsConnected();
    if (!ac) {
      throw PendingError == null ? new TlsException(32000, "Connection closed.") : PendingError;
    }
    WaitForTimeout();
    L1: ;
    ac = resultText == null;
    if (ac) {
      goto L0;
    }
    resultLength = 0;
    resultCharset = null;
    ab = resultText;
    return ab;
  }

  public virtual FirewallSettings GetFirewallSettings() {
    FirewallSettings u = firewallSettings;
    return u;
  }

  /// <summary>
  /// Allowed only while idle or closing (error 211). A clone is stored so later edits to the
  /// caller's object do not reach this client; if Clone throws, the caller's own object is stored
  /// instead. The stored settings are marked as not connected, and null turns proxying off.
  /// </summary>
  public virtual void SetFirewallSettings(FirewallSettings u) {
    bool ab = false;
    object ac = default;
    bool ad;
    try {
      System.Threading.Monitor.Enter(ac = base.SyncRoot, ref ab);
      ad = connectionState != 0 && !(connectionState == 3);
      if (!ad) {
        ad = u == null;
        if (!ad) {
          try {
            firewallSettings = (FirewallSettings) u.Clone();
          } catch (System.Exception) {
            firewallSettings = u;
          }
          firewallSettings.SetConnected(false);
        } else {
          firewallSettings = null;
        }
      } else {
        throw new TlsException(211, "Action impossible in control's present state.");
      }
    } finally {
      ad = !ab;
      if (!ad) {
        System.Threading.Monitor.Exit(ac);
      }
    }
  }

  public byte[] GetProxyUserData() {
    byte[] u = proxyUserData;
    return u;
  }

  /// <summary>
  /// Copies ab bytes from offset aa into a new array, so the caller may reuse its buffer; null
  /// stores an empty array. Allowed only while idle or closing.
  /// </summary>
  public void SetProxyUserData(byte[] u, int aa, int ab) {
    bool ac = false;
    object ad = default;
    bool ae;
    try {
      System.Threading.Monitor.Enter(ad = base.SyncRoot, ref ac);
      ae = connectionState != 0 && !(connectionState == 3);
      if (!ae) {
        ae = !(u == null);
        if (!ae) {
          proxyUserData = SynchronizedComponent.EmptyBytes;
        } else {
          proxyUserData = new byte[ab];
          ArrayHelper.y(u, aa, proxyUserData, 0, ab);
        }
      } else {
        throw new TlsException(211, "Action impossible in control's present state.");
      }
    } finally {
      ae = !ac;
      if (!ae) {
        System.Threading.Monitor.Exit(ad);
      }
    }
  }

  /// <summary>
  /// A null array counts as length 0 and leaves proxyUserData empty.
  /// </summary>
  public void SetProxyUserData(byte[] u) {
    this.SetProxyUserData(u, 0, u == null ? 0 : u.Length);
  }

  /// <summary>
  /// Allowed only while idle or closing (error 107). The raw text is kept for GetLocalHost, while
  /// the socket receives StringUtil.U of it.
  /// </summary>
  public virtual void SetLocalHost(string u) {
    string aa;
    bool ab = false;
    object ac = default;
    bool ad;
    try {
      System.Threading.Monitor.Enter(ac = base.SyncRoot, ref ab);
      ad = connectionState != 0 && !(connectionState == 3);
      if (!ad) {
        localHost = u;
        socketConnection.SetLocalHost(StringUtil.U(u));
      } else {
        aa = "Cannot change the LocalHost at this time. A connection is in progress.";
        throw new TlsException(107, aa);
      }
    } finally {
      ad = !ab;
      if (!ad) {
        System.Threading.Monitor.Exit(ac);
      }
    }
  }

  /// <summary>
  /// While connected and a local host is stored, returns that; otherwise returns
  /// socketConnection.GetText(). The lock keeps connectionState and localHost consistent with each
  /// other for the read.
  /// </summary>
  public virtual string GetLocalHost() {
    bool u = false;
    string aa;
    object ab = default;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref u);
      aa = connectionState == 2 && localHost.Length > 0 ? localHost : socketConnection.GetText();
    } finally {
      bool ac = !u;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
    return aa;
  }

  /// <summary>
  /// Allowed only while idle or closing (error 106). The port goes straight to the socket and is
  /// not kept in localPort.
  /// </summary>
  public virtual void SetLocalPort(int u) {
    string aa;
    bool ab = false;
    object ac = default;
    bool ad;
    try {
      System.Threading.Monitor.Enter(ac = base.SyncRoot, ref ab);
      ad = connectionState != 0 && !(connectionState == 3);
      if (!ad) {
        socketConnection.SetLocalPort(u);
      } else {
        aa = "Cannot change the LocalPort at this time. A connection is in progress.";
        throw new TlsException(106, aa);
      }
    } finally {
      ad = !ab;
      if (!ad) {
        System.Threading.Monitor.Exit(ac);
      }
    }
  }

  /// <summary>
  /// localPort, which a SOCKS5 BIND fills, wins while connected and non-zero; otherwise the
  /// socket's value is returned.
  /// </summary>
  public virtual int GetLocalPort() {
    bool u = false;
    int aa;
    object ab = default;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref u);
      aa = connectionState == 2 && localPort != 0 ? localPort : socketConnection.GetInt();
    } finally {
      bool ac = !u;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
    return aa;
  }

  /// <summary>
  /// Allowed only while idle or closing (error 101). Without a proxy, DoConnect uses the stored
  /// name as the socket target; with one, it becomes the CONNECT or SOCKS target.
  /// </summary>
  public void SetRemoteHost(string u) {
    string aa;
    bool ab = false;
    object ac = default;
    bool ad;
    try {
      System.Threading.Monitor.Enter(ac = base.SyncRoot, ref ab);
      ad = connectionState != 0 && !(connectionState == 3);
      if (!ad) {
        this.remoteHost = StringUtil.U(u);
      } else {
        aa = "Cannot change the RemoteHost at this time. A connection is in progress.";
        throw new TlsException(101, aa);
      }
    } finally {
      ad = !ab;
      if (!ad) {
        System.Threading.Monitor.Exit(ac);
      }
    }
  }

  public string GetRemoteHost() {
    string u = this.remoteHost;
    return u;
  }

  /// <summary>
  /// Allowed only while idle or closing (error 100); used alongside remoteHost in the same places.
  /// </summary>
  public void SetRemotePort(int u) {
    string aa;
    bool ab = false;
    object ac = default;
    bool ad;
    try {
      System.Threading.Monitor.Enter(ac = base.SyncRoot, ref ab);
      ad = connectionState != 0 && !(connectionState == 3);
      if (!ad) {
        remotePort = u;
      } else {
        aa = "Cannot change the RemotePort at this time. A connection is in progress.";
        throw new TlsException(100, aa);
      }
    } finally {
      ad = !ab;
      if (!ad) {
        System.Threading.Monitor.Exit(ac);
      }
    }
  }

  public int GetRemotePort() {
    int u = remotePort;
    return u;
  }

  /// <summary>
  /// Calls the base ResetTimeout, not this class's ResetTimeout loop, and restarts TLS negotiation
  /// tracking.
  /// </summary>
  internal void ResetConnectionState() {
    base.ResetTimeout();
    sslNegotiationState = 0;
  }

  /// <summary>
  /// Starts (u true) or closes (u false) a connection under the lock. aa, the wait flag, is true
  /// when base.Iterations is positive or when a connect has a positive connectionTimeout. ab is
  /// true when this call also owns the deadline, because none is set yet. A connect is refused in
  /// phase 1 (error 1105) and phase 2 (error 104).
  /// </summary>
  public void Connect(bool u) {
    bool aa, ab;
    bool ac = false;
    object ad = default;
    bool ae;
    try {
      System.Threading.Monitor.Enter(ad = base.SyncRoot, ref ac);
      aa = base.Iterations > 0 || u && connectionTimeout > 0;
      ab = aa && DeadlineTicks == 0;
      ae = !u;
      if (!ae) {
        ae = !(connectionState == 1);
        if (!ae) {
          throw new TlsException(1105, "Already connecting. If you want to reconnect, close the current connection first.");
        }
        ae = !(connectionState == 2);
        if (!ae) {
          throw new TlsException(104, "Already connected. If you want to reconnect, close the current connection first.");
        }
        // The owning call resets timing; a nested call leaves the outer deadline alone and only
        // restarts negotiation tracking.
        ae = !ab;
        if (!ae) {
          ResetConnectionState();
        } else {
          sslNegotiationState = 0;
        }
      }
      try {
        DoConnect(u, aa);
      } finally {
        // Only the owning call clears DeadlineTicks, so a deadline set by an outer operation
        // survives this call.
        ae = !ab;
        if (!ae) {
          DeadlineTicks = 0L;
          ae = !SynchronizeEvents;
          if (!ae) {
            GetThreadCulture();
          }
        }
      }
    } finally {
      ae = !ac;
      if (!ae) {
        System.Threading.Monitor.Exit(ad);
      }
    }
  }

  /// <summary>
  /// Does the work for Connect and for every internal close. u selects connect (true) or close
  /// (false), and aa selects waiting. The incoming base.Iterations and DeadlineTicks are saved so
  /// that the temporary timeout can be undone in the finally block.
  /// </summary>
  internal void DoConnect(bool u, bool aa) {
    int ab = base.Iterations;
    long ac = DeadlineTicks;
    bool ad = false;
    bool ae;
    int af;
    TlsException ag;
    // A waiting connect with connectionTimeout above 0 runs with base.Iterations replaced by
    // connectionTimeout. A waiting close with a positive iteration count only updates the
    // deadline.
    bool ah = !u || !aa || !(connectionTimeout > 0);
    if (!ah) {
      base.Iterations = connectionTimeout;
      ad = true;
      ResetConnectionState();
    } else {
      ah = u || !aa || !(base.Iterations > 0);
      if (!ah) {
        UpdateDeadline();
      }
    }
    try {
      ah = !u;
      if (!ah) {
        this.RefreshStatus();
        // Proxy auto-detection runs only when the client is not connected and settings exist with
        // auto-detect on. A target that ProxyCredential reports as bypassed gets proxy type 0
        // instead.
        ah = IsConnected() || firewallSettings == null || !firewallSettings.GetAutoDetect();
        if (!ah) {
          ah = ProxyCredential.IsProxyBypassed(this.remoteHost, remotePort, null);
          if (!ah) {
            DetectSystemProxy();
          } else {
            firewallSettings.SetProxyType(0);
          }
        }
        // A match in the exceptions list disables the settings for this connection without
        // clearing the type. The socket then dials the target directly, and HandleRemoteClose,
        // which checks IsEnabled, skips the proxy handshake.
        ae = ProxyCredential.MatchesProxyOverride(this.GetRecordFile(), this.remoteHost, remotePort, null);
        ah = firewallSettings == null;
        if (!ah) {
          firewallSettings.SetEnabled(!ae);
        }
        ah = firewallSettings == null || firewallSettings.GetProxyType() == 0 || ae;
        if (!ah) {
          socketConnection.SetRemoteHost(firewallSettings.GetHost());
          socketConnection.SetRemotePort(firewallSettings.GetPort());
        } else {
          socketConnection.SetRemoteHost(this.remoteHost);
          socketConnection.SetRemotePort(remotePort);
        }
        // Per-connect state: session info is cleared, the phase becomes 1, the proxy step 0, the
        // pending error is cleared, and receiving is turned on before the socket starts.
        sslSessionInfo = "";
        connectionState = 1;
        proxyState = 0;
        receiveBuffer.U();
        SetError(null);
        socketConnection.SetReceiveEnabled(true);
      } else {
        // Closing an idle client only resets the socket and returns without waiting; any other
        // phase becomes 3 and continues to the shared wait below.
        ah = !(connectionState == 0);
        if (!ah) {
          socketConnection.SetRange(false, false);
          return;
        }
        connectionState = 3;
      }
      // Set before the socket call, so the error paths in the handlers read this call's mode.
      connectWaitMode = aa ? 1 : 2;
      // Snapshot of the phase; the wait ends when a handler moves connectionState away from it. A
      // connect snapshots 1 and returns once NotifyConnected sets 2 or a failure sets 0.
      af = connectionState;
      try {
        // If the socket call throws, the phase drops back to 0 before the rethrow, so the setters
        // work again.
        socketConnection.SetRange(u, aa);
      } catch (TlsException ao) {
        ag = ao;
        connectionState = 0;
        throw ag;
      }
      ah = !(connectWaitMode == 1);
      if (!ah) {
        goto L1;
        L0: ;
        // A timeout or error while waiting resets the phase to 0 and closes the socket before
        // rethrowing.
        try {
          WaitForTimeout();
        } catch (TlsException ap) {
          ag = ap;
          connectionState = 0;
          socketConnection.SetRange(false, false);
          throw ag;
        }

        L1: ;
        // The loop also keeps waiting while negotiating is set, so a connect does not return in
        // the middle of StartSslNegotiation.
        ah = af == connectionState || negotiating;
        if (ah) {
          goto L0;
        }
      }
    } finally {
      // The timeout is restored only when this call replaced base.Iterations, and DeadlineTicks is
      // restored only when AbsoluteTimeout is set.
      ah = !ad;
      if (!ah) {
        base.Iterations = ab;
        ah = !AbsoluteTimeout;
        if (!ah) {
          DeadlineTicks = ac;
        }
      }
    }
  }

  private void DetectSystemProxy() {
    string u;
    int aa;
    Tokenizer2 ab;
    string ac;
    int ad;
    string ae;
    int af, ag;
    bool ah = !SynchronizedComponent.GetKeySize();
    if (!ah) {
      ah = !IsCFAvailable();
      if (!ah) {
        u = "";
        aa = -1;
        GetMacProxy("https://" + this.remoteHost, ref u, ref aa);
        ah = u.Length <= 0 || !(aa > -1);
        if (!ah) {
          firewallSettings.SetHost(u);
          firewallSettings.SetPort(aa);
          firewallSettings.SetProxyType(1);
          goto L2;
        }
        GetMacProxy("socks://" + this.remoteHost + ":" + remotePort, ref u, ref aa);
        ah = u.Length <= 0 || !(aa > -1);
        if (!ah) {
          firewallSettings.SetHost(u);
          firewallSettings.SetPort(aa);
          firewallSettings.SetProxyType(3);
          goto L2;
        }
      }
    }
    // Otherwise, when ProxyCredential reports the proxy as enabled, its server string is tokenized
    // on ";". Each entry starting "socks=" that contains both "=" and ":" gives a host through
    // StringUtil.iL between positions af + 1 and ag, and a port parsed from the text StringUtil.MR
    // returns after ag. The last such entry wins and sets type 3. Other entries are ignored, and a
    // non-numeric port makes int.Parse throw.
    ah = ProxyCredential.ReadProxyEnabled(raiseProxyReadErrors);
    if (!ah) {
    } else {
      ab = new Tokenizer2(ProxyCredential.ReadProxyServer(raiseProxyReadErrors), ";");
      ac = "";
      ad = -1;
      goto L1;
      L0: ;
      ae = ab.c();
      af = ae.IndexOf("=");
      ag = ae.IndexOf(":");
      ah = af <= -1 || ag <= -1 || !ae.StartsWith("socks=");
      if (!ah) {
        ac = StringUtil.iL(ae, af + 1, ag);
        ad = int.Parse(StringUtil.MR(ae, ag + 1).Trim());
      }

      L1: ;
      ah = ab.D();
      if (ah) {
        goto L0;
      }
      ah = ac.Length <= 0 || !(ad > -1);
      if (!ah) {
        firewallSettings.SetHost(ac);
        firewallSettings.SetPort(ad);
        firewallSettings.SetProxyType(3);
      }
    }
    L2: ;
  }

  public void SetDoNotResolve(bool u) {
    doNotResolve = u;
  }

  /// <summary>
  /// True only in phase 2; phases 1 and 3 count as not connected.
  /// </summary>
  public bool IsConnected() {
    bool u = connectionState == 2;
    return u;
  }

  /// <summary>
  /// Always remembered, but forwarded to the socket only while connected; CompleteConnection
  /// applies the remembered value when the connection completes.
  /// </summary>
  public void SetReadEnabled(bool u) {
    bool aa = false;
    object ab = default;
    bool ac;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      readEnabled = u;
      ac = !(connectionState == 2);
      if (!ac) {
        socketConnection.SetReceiveEnabled(u);
      }
    } finally {
      ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  public bool GetReadEnabled() {
    bool u = readEnabled;
    return u;
  }

  /// <summary>
  /// Stored after passing through StringUtil.V. It is installed at once only while connected;
  /// otherwise RestoreReadSettings installs it.
  /// </summary>
  public void SetOutboundData(byte[] u) {
    bool aa = false;
    object ab = default;
    bool ac;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      outboundData = StringUtil.V(u);
      ac = !(connectionState == 2);
      if (!ac) {
        socketConnection.SetReadPattern(outboundData);
      }
    } finally {
      ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  public byte[] GetOutboundData() {
    byte[] u = outboundData;
    return u;
  }

  /// <summary>
  /// Copies stream u onto the connection. It needs a blocking socket or a non-zero GetMaxCount()
  /// (error 702), reads chunks the size of the send buffer (65536 when that size is 0), and sends
  /// each chunk under the lock with SendRange at priority 1. IOExceptions become error 305. When aa
  /// is true the stream is closed at the end, and close failures are ignored.
  /// </summary>
  public virtual void ReadStream(StreamWrapper2 u, bool aa) {
    object ah = default;
    bool ab;
    byte[] ac;
    int ad;
    bool ae;
    System.IO.IOException af;
    bool ag;
    try {
      try {
        ag = socketConnection.GetBlocking() || GetMaxCount() != 0;
        if (!ag) {
          throw new TlsException(702, "This operation cannot be performed in a non-blocking manner.");
        }
        // As in Connect, the call owns the deadline only when a timeout is configured and no
        // deadline is set yet.
        ab = base.Iterations > 0 && DeadlineTicks == 0;
        ag = !ab;
        if (!ag) {
          ResetConnectionState();
        }
        try {
          ac = new byte[GetOutBufferSize() == 0 ? 65536 : GetOutBufferSize()];
          ad = -1;
          goto L1;
          L0: ;
          ae = false;
          try {
            System.Threading.Monitor.Enter(ah = base.SyncRoot, ref ae);
            SendRange(ac, 0, ad, 1);
            ag = !trackBytesSent;
            if (!ag) {
              bytesSent = bytesSent + ad;
            }
          } finally {
            ag = !ae;
            if (!ag) {
              System.Threading.Monitor.Exit(ah);
            }
          }
          L1: ;
          // The loop tests first, so the initial ad of -1 is never sent, and a read returning 0 or
          // less ends the copy.
          ag = (ad = u.ReadChunk(ac, 0, ac.Length)) > 0;
          if (ag) {
            goto L0;
          }
        } finally {
          ag = !ab;
          if (!ag) {
            DeadlineTicks = 0L;
            ag = !SynchronizeEvents;
            if (!ag) {
              GetThreadCulture();
            }
          }
        }
      } catch (System.IO.IOException an) {
        af = an;
        throw new TlsException(305, "Cannot read from stream: " + TlsException.V(af));
      }
    } finally {
      try {
        ag = !aa || u == null;
        if (!ag) {
          u.CloseStream();
        }
      } catch (System.IO.IOException ap) {
        af = ap;
      }
    }
  }

  /// <summary>
  /// Close path that swallows TlsException, for callers that must not throw.
  /// </summary>
  protected internal virtual void DisconnectQuietly() {
    try {
      DoConnect(false, false);
    } catch (TlsException) {
      ;
    }
  }

  /// <summary>
  /// Sends ab bytes of u starting at aa in one socket call under the lock. Null data or a zero
  /// length sends nothing and raises no error, while a client that is not connected throws 1117.
  /// The method clears trackBytesSent first, so ReadStream's bytesSent counting stays off until the
  /// flag is set again.
  /// </summary>
  public virtual void SendData(byte[] u, int aa, int ab) {
    trackBytesSent = false;
    bool ac, ad;
    bool ae = u != null && ab != 0;
    object af = default;
    if (!ae) {
      ;
    } else {
      ad = false;
      try {
        System.Threading.Monitor.Enter(af = base.SyncRoot, ref ad);
        ae = !(connectionState == 2);
        if (!ae) {
          ac = base.Iterations > 0 && DeadlineTicks == 0;
          ae = !ac;
          if (!ae) {
            ResetConnectionState();
          }

          try {
            socketConnection.SendChecked(u, aa, ab);
          } finally {
            ae = !ac;
            if (!ae) {
              DeadlineTicks = 0L;
              ae = !SynchronizeEvents;
              if (!ae) {
                GetThreadCulture();
              }
            }
          }
        } else {
          throw new TlsException(1117, "Action impossible while not connected.");
        }
      } finally {
        ae = !ad;
        if (!ae) {
          System.Threading.Monitor.Exit(af);
        }
      }
    }
  }

  /// <summary>
  /// Sends ab bytes from offset aa in pieces of at most ad bytes, each with priority ac, holding
  /// the lock for the whole run. The phase is checked before every piece, so a drop in the middle
  /// throws 1117 after earlier pieces have already gone out. Example: 150000 bytes with ad 65536 go
  /// out as 65536, 65536 and 18928.
  /// </summary>
  internal void SendInChunks(byte[] u, int aa, int ab, int ac, int ad) {
    object ag = default;
    int ae;
    bool af = false;
    bool ah;
    try {
      System.Threading.Monitor.Enter(ag = base.SyncRoot, ref af);
      goto L1;
      L0: ;
      ah = connectionState == 2;
      if (!ah) {
        throw new TlsException(1117, "Action impossible while not connected.");
      }

      ae = ab > ad ? ad : ab;
      socketConnection.SendWithPriority(u, aa, ae, ac);
      aa += ae;
      ab -= ae;
      L1: ;
      ah = ab > 0;
      if (ah) {
        goto L0;
      }
    } finally {
      ah = !af;
      if (!ah) {
        System.Threading.Monitor.Exit(ag);
      }
    }
  }

  /// <summary>
  /// Whole array, in pieces of 65536 bytes.
  /// </summary>
  internal void SendAll(byte[] u, int aa) {
    SendInChunks(u, 0, u.Length, aa, 65536);
  }

  /// <summary>
  /// Slice of the array, in pieces of 65536 bytes; ReadStream uses this.
  /// </summary>
  internal void SendRange(byte[] u, int aa, int ab, int ac) {
    SendInChunks(u, aa, ab, ac, 65536);
  }

  public virtual bool IsReady() {
    bool u = ready;
    return u;
  }

  /// <summary>
  /// The limit reaches the socket at once in every phase. Proxy steps may override it for a while,
  /// and RestoreReadSettings brings this value back.
  /// </summary>
  public void SetMaxLineLength(int u) {
    bool aa = false;
    object ab = default;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      maxLineLength = u;
      socketConnection.SetBufferLimit(u);
    } finally {
      bool ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  public int GetMaxLineLength() {
    int u = maxLineLength;
    return u;
  }

  /// <summary>
  /// Backs the "UseHTTPPolicyFileMethod" key through the socket's draining flag.
  /// </summary>
  public bool GetTcpNoDelay() {
    bool u = socketConnection.GetDraining();
    return u;
  }

  public void SetTcpNoDelay(bool u) {
    bool aa = false;
    object ab = default;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      socketConnection.SetDraining(u);
    } finally {
      bool ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  /// <summary>
  /// This setter and the option setters after it take the lock only around the socket call and do
  /// not check connectionState, so they can be changed at any time; their getters read the socket
  /// without the lock.
  /// </summary>
  public void SetLinger(bool u) {
    bool aa = false;
    object ab = default;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      socketConnection.SetLinger(u);
    } finally {
      bool ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  public bool GetLinger() {
    bool u = socketConnection.GetLingerEnabled();
    return u;
  }

  public void SetLingerTime(int u) {
    bool aa = false;
    object ab = default;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      socketConnection.SetLingerTime(u);
    } finally {
      bool ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  public int GetLingerTime() {
    int u = socketConnection.GetLingerTime();
    return u;
  }

  /// <summary>
  /// Backs the "TcpNoDelay" key and forwards to socketConnection.SetDebug.
  /// </summary>
  public void SetNoDelay(bool u) {
    bool aa = false;
    object ab = default;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      socketConnection.SetDebug(u);
    } finally {
      bool ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  public bool GetNoDelay() {
    bool u = socketConnection.GetDebug();
    return u;
  }

  public void SetKeepAlive(bool u) {
    bool aa = false;
    object ab = default;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      socketConnection.SetKeepAlive(u);
    } finally {
      bool ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  public bool GetKeepAlive() {
    bool u = socketConnection.GetKeepAlive();
    return u;
  }

  public void SetKeepAliveTime(int u) {
    bool aa = false;
    object ab = default;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      socketConnection.SetKeepAliveTime(u);
    } finally {
      bool ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  public int GetKeepAliveTime() {
    int u = socketConnection.GetKeepAliveTime();
    return u;
  }

  public void SetKeepAliveInterval(int u) {
    bool aa = false;
    object ab = default;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      socketConnection.SetKeepAliveInterval(u);
    } finally {
      bool ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  public int GetKeepAliveInterval() {
    int u = socketConnection.GetKeepAliveInterval();
    return u;
  }

  public virtual void SetInBufferSize(int u) {
    bool aa = false;
    object ab = default;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      socketConnection.SetReceiveBufferSize(u);
    } finally {
      bool ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  public int GetInBufferSize() {
    int u = socketConnection.GetReceiveBufferSize();
    return u;
  }

  public virtual void SetOutBufferSize(int u) {
    bool aa = false;
    object ab = default;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      socketConnection.SetSendBufferSize(u);
    } finally {
      bool ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  public int GetOutBufferSize() {
    int u = socketConnection.GetSendBufferSize();
    return u;
  }

  internal void SetMaxTransferRate(long u) {
    bool aa = false;
    object ab = default;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      socketConnection.SetRateLimit(u);
    } finally {
      bool ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  internal long GetMaxTransferRate() {
    long u = socketConnection.GetRateLimit();
    return u;
  }

  /// <summary>
  /// A positive count also makes the socket blocking, and 0 or less makes it non-blocking, which
  /// ReadStream's check depends on.
  /// </summary>
  public override void SetMaxCount(int u) {
    base.SetMaxCount(u);
    socketConnection.SetBlocking((u > 0));
  }

  /// <summary>
  /// Builds a "User-Agent: ...\r\n" line from firewallSettings.GetProxyUrl(), or an empty string
  /// when StringUtil.fY is true for that value, so callers can append the result unconditionally.
  /// </summary>
  private string BuildUserAgentHeader() {
    string u = firewallSettings.GetProxyUrl();
    string aa;
    bool ab = StringUtil.fY(u);
    if (!ab) {
      aa = "User-Agent: " + u + "\r\n";
    } else {
      aa = "";
    }
    return aa;
  }

  /// <summary>
  /// Opens a basic-proxy tunnel. The request line is "CONNECT host:port HTTP/1.0", so remoteHost
  /// "h" with port 443 gives "CONNECT h:443 HTTP/1.0". The stored authorization value is sent as is
  /// after "Basic ", and only when it is non-empty. proxyUserData goes after the header lines and
  /// before the final CRLF, so it becomes part of the header block.
  /// </summary>
  private void SendBasicConnect() {
    string u, aa;
    u = "CONNECT " + this.remoteHost + ":" + remotePort + " HTTP/1.0\r\n";
    aa = firewallSettings.GetAuthorization();
    bool ab = aa.Length <= 0;
    if (!ab) {
      u = u + "Proxy-Authorization: Basic " + aa + "\r\n";
    }

    u += BuildUserAgentHeader();
    SendRaw(StringUtil.fB(u.ToString()));
    ab = proxyUserData.Length <= 0;
    if (!ab) {
      SendRaw(proxyUserData);
    }

    SendRaw(SynchronizedComponent.CrLf);
  }

  /// <summary>
  /// Processes the basic-proxy reply in two phases, using the LF read pattern set by
  /// HandleRemoteClose. While proxyStatusLine is null, data collects in proxyResponseBuffer until a
  /// call with aa true completes the status line, and its trailing carriage return (13) is dropped.
  /// After that, header lines are passed over until an empty line or one starting with 13 arrives,
  /// and then byte 9 of the status line decides success.
  /// </summary>
  private void HandleBasicProxyResponse(byte[] u, bool aa) {
    int ab = u.Length;
    int ac;
    bool ae = !(proxyStatusLine == null);
    if (!ae) {
      ae = !aa;
      if (!ae) {
        proxyResponseBuffer.A(u, 0, u.Length);
        ac = proxyResponseBuffer.h();
        // ab is shortened along with ac, so OnFirewallResponse below receives the data without the
        // carriage return.
        ae = !(proxyResponseBuffer.AA(ac - 1) == 13);
        if (!ae) {
          ac--;
          ab--;
        }

        proxyStatusLine = proxyResponseBuffer.p(0, ac);
      } else {
        proxyResponseBuffer.y(u);
      }
    } else {
      ae = !aa || u.Length != 0 && !(u[0] == 13);
      if (!ae) {
        try {
          // In a status line such as "HTTP/1.0 200 ...", byte 9 is the first digit of the code,
          // and 50 is the character code of '2'. Any other digit, or a status line shorter than 10
          // bytes, throws 118 with the line decoded using errorEncoding.
          ae = !(proxyStatusLine[9] == 50);
          if (!ae) {
            OnConnectionComplete();
          } else {
            throw new TlsException(118, "Firewall error. " + StringUtil.Mv(proxyStatusLine, errorEncoding) + ".");
          }
        } catch (System.Exception) {
          throw new TlsException(118, "Firewall error. " + StringUtil.Mv(proxyStatusLine, errorEncoding) + ".");
        }
      }
    }
    // Every call ends by showing the proxy's bytes to OnFirewallResponse; for basic proxies,
    // HandleIncomingData leaves that call to this method.
    ae = !(ab == u.Length);
    if (!ae) {
      this.OnFirewallResponse(u);
    } else {
      this.OnFirewallResponse(StringUtil.L(u, 0, ab));
    }
  }

  /// <summary>
  /// Proxy type 4 uses "NTLM", and every other type that reaches here (5) uses "Negotiate". The
  /// name is used both in the header and to strip the prefix from the challenge.
  /// </summary>
  private string GetNtlmSchemeName() {
    string u = firewallSettings.GetProxyType() == 4 ? "NTLM" : "Negotiate";
    return u;
  }

  /// <summary>
  /// Peer identity of the current filter, or null when none is attached; it is passed to the NTLM
  /// client as channel binding data.
  /// </summary>
  private object GetChannelBinding() {
    object u = socketConnection.GetCurrentFilter() == null ? null : socketConnection.GetCurrentFilter().GetPeerIdentity();
    return u;
  }

  /// <summary>
  /// Returns one NTLM or Negotiate token as header-ready text. u is the scheme, aa and ab are the
  /// credentials, ac is the target host and ad is the challenge text (empty for the first leg).
  /// ntlmClient is created once with useSystemSspi and extendedProtection, and receives the NTLMv2
  /// flag and the server certificate at that moment. noLmResponse is reapplied on every call.
  /// </summary>
  internal string BuildNtlmToken(string u, string aa, string ab, string ac, string ad) {
    byte[] ae, af;
    string ag, ai;
    bool aj = !(this.ntlmClient == null);
    if (!aj) {
      this.ntlmClient = new NtlmClient(false, this.useSystemSspi, extendedProtection);
      this.ntlmClient.B(GetCharsetMode());
      this.ntlmClient.h(this.GetServerCertificate());
    }
    // Every exception from the NTLM exchange is rethrown as a TlsException with code 0 that
    // carries its message.
    try {
      this.ntlmClient.N(noLmResponse);
      ae = StringUtil.L(StringUtil.fR(ad));
      af = this.ntlmClient.r(u, aa, localHostOverride, ab, ac, ae, GetChannelBinding());
      // A null token produces an empty string rather than an error.
      aj = !(af == null);
      if (!aj) {
        ai = "";
        goto L0;
      }
      // The token bytes pass through StringUtil.D and StringUtil.fL, and CRLF pairs are then
      // removed so the result fits on the single Proxy-Authorization line.
      ag = StringUtil.fL(StringUtil.D(af));
      ai = ag.Replace("\r\n", "");
    } catch (System.Exception ah) {
      throw new TlsException(0, TlsException.V(ah));
    }
    L0: ;
    return ai;
  }

  /// <summary>
  /// Sends bytes straight to the socket, skipping SendData's connected check and chunking; the
  /// proxy handshakes run before phase 2 and depend on that. It is virtual so derived classes can
  /// observe or wrap proxy traffic.
  /// </summary>
  protected virtual void SendRaw(byte[] u) {
    socketConnection.Send(u);
  }

  /// <summary>
  /// First NTLM leg. It builds a token with an empty challenge, raises a FireProxyStatus notice
  /// carrying the NTLM client's text, and sends a CONNECT with Proxy-Connection: Keep-Alive so the
  /// challenge and the answer use the same connection. The request string already ends with the
  /// blank line, so proxyUserData follows the header block. proxyState 1 tells
  /// HandleNtlmProxyResponse to expect the status line.
  /// </summary>
  private void SendNtlmConnect() {
    string u = BuildNtlmToken(GetNtlmSchemeName(), firewallSettings.GetUser(), firewallSettings.GetPassword(), GetRemoteHost(), "");
    FireProxyStatus(2, this.IsNonWindowsMono(), "Info");
    string aa;
    aa = "CONNECT " + this.remoteHost + ":" + remotePort + " HTTP/1.0\r\nProxy-Authorization: " + GetNtlmSchemeName() + " " + u + "\r\nProxy-Connection: Keep-Alive\r\n" + BuildUserAgentHeader() + "\r\n";
    SendRaw(StringUtil.fB(aa.ToString()));
    bool ab = proxyUserData.Length <= 0;
    if (!ab) {
      SendRaw(proxyUserData);
    }

    proxyState = 1;
  }

  /// <summary>
  /// First digest leg: an unauthenticated CONNECT with Host, Content-Length: 0 and Keep-Alive
  /// headers, sent to draw a 401 or 407 challenge. proxyState 1 makes HandleDigestProxyResponse
  /// expect the status line.
  /// </summary>
  private void SendDigestConnect() {
    string u;
    u = "CONNECT " + this.remoteHost + ":" + remotePort + " HTTP/1.0\r\nHost: " + this.remoteHost + ":" + remotePort + "\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\n" + BuildUserAgentHeader() + "\r\n";
    SendRaw(StringUtil.fB(u.ToString()));
    bool ab = proxyUserData.Length <= 0;
    if (!ab) {
      SendRaw(proxyUserData);
    }

    proxyState = 1;
  }

  /// <summary>
  /// Steps the digest handshake one response line per call while the socket is in line mode. The
  /// steps are 1 status line, 2 headers, 7 chunk size, 3 body, 4 send the authenticated CONNECT, 5
  /// final status and 6 done. Data is always appended to receiveBuffer, but a step runs only when
  /// aa is true or the socket is in raw mode (GetIoReady false), so body bytes are counted as they
  /// arrive.
  /// </summary>
  private void HandleDigestProxyResponse(byte[] u, bool aa) {
    receiveBuffer.y(u);
    string ab;
    int ac, ad;
    string ae, af;
    int ag;
    string ah, ai, aj, al, am;
    bool an = aa || !socketConnection.GetIoReady();
    if (!an) {
      ;
    } else {
      ab = "";
      ac = 0;
      ad = 0;
      ae = "";
      af = "";
      int ao = proxyState;
      object[] ap;
      // The status code is taken with StringUtil.iL between the first and second spaces. 401, 407
      // and any 2xx are accepted; anything else closes the connection, reports the line and throws
      // 118.
      switch (ao) {case 1:
          ab = receiveBuffer.m();
          ac = ab.IndexOf(" ");
          ad = ab.IndexOf(" ", ac + 1);
          ae = StringUtil.iL(ab, ac + 1, ad);
          af = StringUtil.MR(ab, ad + 1);
          ag = int.Parse(ae.Trim());
          switch (ag) {case 401:
              goto L0;
            case 407:
              goto L0;
          }
          bool @as = ae[0] == '2';
          goto L1;
          L0: ;
          @as = true;
          L1: ;
          an = @as;
          if (!an) {
            DoConnect(false, false);
            this.Report(118, ab);
            ap = new object[4] {"Firewall error while attempting digest authentication. Expected 401 or 407 but got: ", ag, " ", af};
            ah = string.Concat(ap);
            throw new TlsException(118, ah);
          }
          receiveBuffer.U();
          // A 2xx means the proxy needs no authentication, so the saved read settings come back at
          // once and the connection completes; a 401 or 407 moves on to the headers.
          an = !(ae[0] == '2');
          if (!an) {
            proxyState = 6;
            socketConnection.SetIoReady(savedIoReady);
            socketConnection.SetReadPattern(savedReadPattern);
            OnConnectionComplete();
          } else {
            proxyState = 2;
          }
          goto L4;
        // Header step. An empty line ends the headers: chunked bodies go to step 7 to read a chunk
        // size, and others go to step 3 with the socket switched to raw reading. Content-Length, a
        // Proxy-Authenticate value starting with "digest" (handed to digestClient.e) and a chunked
        // Transfer-Encoding are recorded.
        case 2:
          ab = receiveBuffer.m();
          an = !(ab.Length == 0);
          if (!an) {
            an = !chunked;
            if (!an) {
              proxyState = 7;
              goto L4;
            }
            proxyState = 3;
            socketConnection.SetIoReady(false);
            socketConnection.SetReadPattern(SynchronizedComponent.EmptyBytes);
          }
          ai = HeaderParser.y(ab);
          aj = HeaderParser.A(ab);
          an = !StringUtil.MF(ai, "Content-Length");
          if (!an) {
            contentLength = int.Parse(aj.Trim());
            bytesReceived = 0;
            chunked = false;
          } else {
            an = !StringUtil.MF(ai, "Proxy-Authenticate");
            if (!an) {
              an = !aj.ToLower().Trim().StartsWith("digest");
              if (!an) {
                digestClient.e(aj);
              }
            } else {
              an = !StringUtil.MF(ai, "Transfer-Encoding");
              if (!an) {
                an = aj.Length <= 0 || !StringUtil.MF(aj, "Chunked");
                if (!an) {
                  chunked = true;
                }
              }
            }
          }
          goto L4;
        // Chunk-size step. The line is parsed as hexadecimal, so "1a" means 26 bytes. Size 0 ends
        // the body and leaves step 4 for the next call, which sends the authenticated request; a
        // parse failure throws 118.
        case 7:
          try {
            contentLength = int.Parse(receiveBuffer.m().Trim(), NumberStyles.HexNumber);
            bytesReceived = 0;
            an = !(contentLength == 0);
            if (!an) {
              socketConnection.SetIoReady(false);
              socketConnection.SetReadPattern(SynchronizedComponent.EmptyBytes);
              proxyState = 4;
            } else {
              proxyState = 3;
            }
          } catch (System.Exception ak) {
            throw new TlsException(118, "Failed to parse trunked length: " + TlsException.V(ak));
          }
          goto L4;
        // Body step. A plain body waits until bytesReceived reaches contentLength and then falls
        // straight into step 4: with contentLength 100, calls carrying 60 and then 40 bytes reach
        // 100 on the second and send the request. A chunked body goes back to step 7 once its
        // chunk is done.
        case 3:
          bytesReceived = bytesReceived + u.Length;
          an = chunked || !(bytesReceived < contentLength);
          if (!an) {
            goto L4;
          }
          an = !chunked;
          if (!an) {
            an = bytesReceived >= contentLength;
            if (!an) {
              bytesReceived += 2;
            } else {
              proxyState = 7;
            }
            goto L4;
          }
          proxyState = 4;
          goto case 4;
        // Gives digestClient the proxy credentials, the method "CONNECT" and
        // firewallSettings.GetBypassList(). The value from digestClient.N() goes into
        // Proxy-Authorization on a new CONNECT, and step 5 then waits for the verdict.
        case 4:
          digestClient.W(firewallSettings.GetUser(), firewallSettings.GetPassword());
          digestClient.J("CONNECT", firewallSettings.GetBypassList(), SynchronizedComponent.EmptyBytes);
          al = digestClient.N();
          ap = new object[9] {"CONNECT ", GetRemoteHost(), ":", GetRemotePort(), " HTTP/1.0\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\nProxy-Authorization: ", al, "\r\n", BuildUserAgentHeader(), "\r\n"};
          am = string.Concat(ap);
          SendRaw(StringUtil.fB(am));
          proxyState = 5;
          goto L4;
        // The final status must start with '2'; otherwise the connection is closed, the proxy's
        // text is reported and 118 is thrown. Success restores the saved read settings and
        // completes the connection.
        case 5:
          ab = receiveBuffer.m();
          ac = ab.IndexOf(" ");
          ad = ab.IndexOf(" ", ac + 1);
          ae = StringUtil.iL(ab, ac + 1, ad);
          af = StringUtil.MR(ab, ad + 1);
          an = ae[0] == '2';
          if (!an) {
            DoConnect(false, false);
            this.Report(118, proxyResponseBuffer.m());
            ah = "Firewall error after digest authentication. Expected a status code beginning with 2 but got: " + ae + " " + af;
            throw new TlsException(118, ah);
          }
          receiveBuffer.U();
          proxyState = 6;
          socketConnection.SetIoReady(savedIoReady);
          socketConnection.SetReadPattern(savedReadPattern);
          OnConnectionComplete();
          goto L4;
        }

        L4: ;
      receiveBuffer.U();
    }
  }

  /// <summary>
  /// Steps the NTLM or Negotiate handshake the same way as the digest one. The steps are 1 status,
  /// 2 headers, 3 body, 6 chunk size, 4 final status, and 5 waiting for the end of the final
  /// headers. A step runs only when aa is true or the socket is in raw mode.
  /// </summary>
  private void HandleNtlmProxyResponse(byte[] u, bool aa) {
    receiveBuffer.y(u);
    string ab;
    int ac, ad;
    string ae, af;
    int ag;
    string ah, ai, aj, ak, al, am;
    bool an = aa || !socketConnection.GetIoReady();
    if (!an) {
      ;
    } else {
      ab = "";
      ac = 0;
      ad = 0;
      ae = "";
      af = "";
      int ao = proxyState;
      object[] ap;
      // A 2xx skips authentication and goes to step 5, and 401 or 407 goes to the headers;
      // anything else closes the connection, reports and throws 118.
      switch (ao) {case 1:
          ab = receiveBuffer.m();
          ac = ab.IndexOf(" ");
          ad = ab.IndexOf(" ", ac + 1);
          ae = StringUtil.iL(ab, ac + 1, ad);
          af = StringUtil.MR(ab, ad + 1);
          ag = int.Parse(ae.Trim());
          switch (ag) {case 401:
              goto L0;
            case 407:
              goto L0;
          }
          bool @as = ae[0] == '2';
          goto L1;
          L0: ;
          @as = true;
          L1: ;
          an = @as;
          if (!an) {
            DoConnect(false, false);
            this.Report(118, ab);
            ap = new object[4] {"Firewall error while attempting NTLM authentication. Expected 401 or 407 but got: ", ag, " ", af};
            ah = string.Concat(ap);
            throw new TlsException(118, ah);
          }
          receiveBuffer.U();
          proxyState = ae[0] == '2' ? 5 : 2;
          goto L3;
        // Header step. The challenge is the Proxy-Authenticate text from index scheme length + 1
        // onward, so for "Negotiate" (9 characters) it starts at index 10, and a value of 10
        // characters or fewer is ignored. The empty line (aa true with no data) leads to step 6
        // for chunked bodies, or to step 3 in raw mode otherwise.
        case 2:
          ab = receiveBuffer.m();
          ai = HeaderParser.y(ab);
          aj = HeaderParser.A(ab);
          an = !StringUtil.MF(ai, "Content-Length");
          if (!an) {
            contentLength = int.Parse(aj.Trim());
            bytesReceived = 0;
          } else {
            an = !StringUtil.MF(ai, "Proxy-Authenticate");
            if (!an) {
              ak = GetNtlmSchemeName();
              an = aj.Length <= ak.Length + 1;
              if (!an) {
                proxyResponseBuffer.e(StringUtil.MR(aj, ak.Length + 1));
              }
            } else {
              an = !StringUtil.MF(ai, "Transfer-Encoding");
              if (!an) {
                an = aj.Length <= 0 || !StringUtil.MF(aj, "Chunked");
                if (!an) {
                  chunked = true;
                }
              }
            }
          }
          an = !aa || u.Length != 0;
          if (!an) {
            proxyState = chunked ? 6 : 3;
            an = !(proxyState == 3);
            if (!an) {
              socketConnection.SetReadPattern(SynchronizedComponent.EmptyBytes);
              socketConnection.SetIoReady(false);
            }
          }
          receiveBuffer.U();
          // With no body (step 3 and contentLength 0), the handler jumps straight into step 3, so
          // the second leg is sent without waiting for more data.
          an = proxyState != 3 || contentLength != 0;
          if (!an) {
            goto case 3;
          }
          goto L3;
        // Body step, counting the bytes collected in receiveBuffer. When the body is complete,
        // line mode is restored. A chunked body with a non-empty chunk goes to step 6 for the next
        // size. Otherwise the token is built from the stored challenge, the second CONNECT is
        // sent, and chunk and length tracking are reset for the final reply.
        case 3:
          bytesReceived += receiveBuffer.h();
          receiveBuffer.U();
          an = bytesReceived < contentLength;
          if (!an) {
            socketConnection.SetReadPattern(SynchronizedComponent.CrLf);
            socketConnection.SetIoReady(true);
            an = !chunked || !(contentLength > 0);
            if (!an) {
              proxyState = 6;
              goto L3;
            }
            al = BuildNtlmToken(GetNtlmSchemeName(), firewallSettings.GetUser(), firewallSettings.GetPassword(), GetRemoteHost(), proxyResponseBuffer.m());
            ap = new object[11] {"CONNECT ", GetRemoteHost(), ":", GetRemotePort(), " HTTP/1.0\r\nProxy-Authorization: ", GetNtlmSchemeName(), " ", al, "\r\nProxy-Connection: Keep-Alive\r\n", BuildUserAgentHeader(), "\r\n"};
            am = string.Concat(ap);
            SendRaw(StringUtil.fB(am));
            chunked = false;
            bytesReceived = contentLength = 0;
            proxyState = 4;
          }
          goto L3;
        // Chunk-size step: a non-empty line is read as hexadecimal, and the socket returns to raw
        // reading for that many bytes.
        case 6:
          an = receiveBuffer.h() <= 0;
          if (!an) {
            contentLength = int.Parse(receiveBuffer.m().Trim(), NumberStyles.HexNumber);
            bytesReceived = 0;
            proxyState = 3;
            socketConnection.SetReadPattern(SynchronizedComponent.EmptyBytes);
            socketConnection.SetIoReady(false);
          }
          receiveBuffer.U();
          goto L3;
        // Final status after authentication. Only a code starting with '2' is accepted; anything
        // else closes the connection, reports and throws 118.
        case 4:
          ab = receiveBuffer.m();
          ac = ab.IndexOf(" ");
          ad = ab.IndexOf(" ", ac + 1);
          ae = StringUtil.iL(ab, ac + 1, ad);
          af = StringUtil.MR(ab, ad + 1);
          an = ae[0] == '2';
          if (!an) {
            DoConnect(false, false);
            this.Report(118, proxyResponseBuffer.m());
            ah = "Firewall error after NTLM authentication. Expected a status code beginning with 2 but got: " + ae + " " + af;
            throw new TlsException(118, ah);
          }
          receiveBuffer.U();
          proxyState = 5;
          goto L3;
        // Waits for the empty line that ends the final headers before restoring the saved read
        // settings and completing.
        case 5:
          receiveBuffer.U();
          an = !aa || u.Length != 0;
          if (!an) {
            socketConnection.SetIoReady(savedIoReady);
            socketConnection.SetReadPattern(savedReadPattern);
            OnConnectionComplete();
          }
          goto L3;
        }

        L3: ;
    }
  }

  /// <summary>
  /// Sends a SOCKS4 CONNECT. SOCKS4 carries only an IPv4 address, so a name is first resolved
  /// through LockSignal.h using the UseIPv6 setting from GetOaepParams, and remoteHost is replaced
  /// by the result. A failure throws 118, which SendSocks4aConnect catches.
  /// </summary>
  private void SendSocks4Connect() {
    byte[] u = EncodeSocksAddress(this.remoteHost);
    byte[] ab, ac;
    bool ad = u[0] == 1;
    if (!ad) {
      try {
        this.remoteHost = LockSignal.h(this.remoteHost, GetOaepParams());
        u = EncodeSocksAddress(this.remoteHost);
      } catch (System.Exception) {
        throw new TlsException(118, "Firewall error. Only resolved ip addresses are accepted.");
      }
    }

    ab = StringUtil.fB(firewallSettings.GetUser());
    // The request holds version 4, command 1, the port's high and low bytes, the four address
    // bytes after EncodeSocksAddress's type byte, the user ID and a closing 0, hence the user
    // length plus 9. Port 1080 (0x0438) is sent as 4 and 56.
    ac = new byte[ab.Length + 9];
    ac[0] = 4;
    ac[1] = 1;
    ac[2] = (byte) (remotePort >> 8);
    ac[3] = (byte) (remotePort & 0xff);
    ArrayHelper.y(u, 1, ac, 4, 4);
    ArrayHelper.y(ab, 0, ac, 8, ab.Length);
    ac[ac.Length - 1]= 0;
    SendRaw(ac);
  }

  /// <summary>
  /// The reply is 8 bytes, the limit HandleRemoteClose sets, and byte 1 carries the code, where 90
  /// means granted. For other codes the message table is indexed with code minus 90, so 91 gives
  /// "91: Request rejected or failed.", while 95 or 89 give "&lt;not known&gt;".
  /// </summary>
  private void HandleSocks4Response(byte[] u, bool aa) {
    string ab;
    bool ad = !(u[1] == 90);
    if (!ad) {
      OnConnectionComplete();
    } else {
      try {
        ab = u[1] + ": " + socks4ErrorMessages[u[1] - 90];
      } catch (System.Exception) {
        ab = u[1] + ": <not known>";
      }
      throw new TlsException(118, "Firewall error. " + ab + ".");
    }
  }

  /// <summary>
  /// Tries plain SOCKS4 first. Only when that fails with 118, because the name cannot be resolved,
  /// does it send a SOCKS4a request that lets the proxy resolve the name; other errors are
  /// rethrown.
  /// </summary>
  private void SendSocks4aConnect() {
    try {
      SendSocks4Connect();
    } catch (TlsException u) {
      byte[] aa, ab;
      int ac;
      byte[] ad;
      bool ae = !(u.A() == 118);
      if (!ae) {
        aa = StringUtil.fB(firewallSettings.GetUser());
        ab = EncodeSocksAddress(this.remoteHost);
        ac = ab.Length;
        // The length covers 8 header bytes, the user ID and its 0, the host name (the encoded form
        // minus its type and length bytes) and a closing 0. For user "u" and host "abc" that is 8
        // + 1 + 1 + 3 + 1 = 14 bytes.
        ad = new byte[8 + aa.Length + 1 + (ac - 2) + 1];
        ad[0] = 4;
        ad[1] = 1;
        ad[2] = (byte) (remotePort >> 8);
        ad[3] = (byte) (remotePort & 0xff);
        // Bytes 4, 5 and 6 become 0 and byte 7 becomes 1, the 0.0.0.x form that SOCKS4a uses to
        // say a host name follows the user ID.
        byte[] ah = ad;
        int ai = 4;
        byte[] aj = ad;
        int ak = 5;
        byte[] al = ad;
        int am = 6;
        int an = 0;
        byte af = (byte) an;
        al[am] = (byte) an;
        ah[ai] = aj[ak] = af;
        ad[7] = 1;
        ArrayHelper.y(aa, 0, ad, 8, aa.Length);
        ad[8 + aa.Length] = 0;
        ArrayHelper.y(ab, 2, ad, 9 + aa.Length, ac - 2);
        ad[ad.Length - 1]= 0;
        SendRaw(ad);
      } else {
        throw u;
      }
    }
  }

  /// <summary>
  /// SOCKS5 greeting: version 5 offering two methods, 0 (no authentication) and 2 (user name and
  /// password). HandleRemoteClose sets a buffer limit of 2 for the two-byte method reply.
  /// </summary>
  private void SendSocks5Greeting() {
    byte[] u = new byte[4];
    u[0] = 5;
    u[1] = 2;
    u[2] = 0;
    u[3] = 2;
    SendRaw(u);
  }

  /// <summary>
  /// User name and password sub-negotiation: version 1, user length, user, password length,
  /// password. The lengths are cast to byte, so only their low 8 bits are sent; a 300-byte user
  /// name is announced as 44.
  /// </summary>
  private void SendSocks5Credentials() {
    byte[] u = StringUtil.fB(firewallSettings.GetUser());
    byte[] aa = StringUtil.fB(firewallSettings.GetPassword());
    byte[] ab = new byte[3 + u.Length + aa.Length];
    ab[0] = 1;
    ab[1] = (byte) u.Length;
    ArrayHelper.y(u, 0, ab, 2, u.Length);
    ab[2 + u.Length] = (byte) aa.Length;
    ArrayHelper.y(aa, 0, ab, 3 + u.Length, aa.Length);
    SendRaw(ab);
  }

  private byte[] EncodeSocksAddress(string u) {
    Tokenizer2 aa = new Tokenizer2(u, ".");
    byte[] ab = new byte[5];
    ab[0] = 1;
    int ac = 1;
    goto L1;
    L0: ;
    byte ae;
    byte[] af;
    bool ag;
    try {
      ag = ac <= 4;
      if (!ag) {
        ac = 6;
        goto L2;
      }
      ab[ac++]= (byte) int.Parse(aa.c().Trim());
    } catch (System.FormatException) {
      ac = 6;
    }

    L1: ;
    ag = aa.D();
    if (ag) {
      goto L0;
    }
    L2: ;
    ag = ac != 1 && !(ac == 6);
    if (!ag) {
      ae = (byte) u.Length;
      ab = new byte[ae + 2];
      ab[0] = 3;
      ab[1] = ae;
      ArrayHelper.y(StringUtil.fB(u), 0, ab, 2, ae);
    }

    af = ab;
    return af;
  }

  /// <summary>
  /// Starts the SOCKS5 request. socksBoundAddress null marks a plain reply, and the buffer limit of
  /// 5 reads the version, code, reserved byte, address type and first address byte. In listener
  /// mode the endpoints are cleared first, because HandleSocks5Address tells the first BIND reply
  /// from the second by whether localHost is empty.
  /// </summary>
  private void SendSocks5Request() {
    socksBoundAddress = null;
    socketConnection.SetBufferLimit(5);
    bool u = !firewallListener;
    if (!u) {
      localHost = "";
      localPort = 0;
      this.remoteHost = "";
      remotePort = 0;
      SendSocks5Bind();
    } else {
      SendSocks5Connect();
    }
  }

  /// <summary>
  /// CONNECT request: version 5, command 1, reserved 0, the encoded address and the port in network
  /// byte order.
  /// </summary>
  private void SendSocks5Connect() {
    byte[] u = EncodeSocksAddress(this.remoteHost);
    int aa = u.Length;
    byte[] ab = new byte[aa + 5];
    ab[0] = 5;
    ab[1] = 1;
    ab[2] = 0;
    ArrayHelper.y(u, 0, ab, 3, aa);
    ab[3 + aa] = (byte) (remotePort >> 8);
    ab[4 + aa] = (byte) (remotePort & 0xff);
    SendRaw(ab);
  }

  /// <summary>
  /// BIND request: command 2 with the encoding of an empty host and port 0.
  /// </summary>
  private void SendSocks5Bind() {
    byte[] u = EncodeSocksAddress("");
    int aa = u.Length;
    byte[] ab = new byte[aa + 5];
    ab[0] = 5;
    ab[1] = 2;
    ab[2] = 0;
    ArrayHelper.y(u, 0, ab, 3, aa);
    ab[3 + aa] = 0;
    ab[4 + aa] = 0;
    SendRaw(ab);
  }

  /// <summary>
  /// Reads the address type u from byte 3 of a SOCKS5 reply and its first byte aa, then sets the
  /// buffer limit to the bytes still to come. Type 1 keeps the first IPv4 octet and expects 5 more
  /// (3 octets and the port). Type 3 uses aa as the name length and expects aa + 2, so a 9-byte
  /// name needs 11. Type 4 keeps the first IPv6 byte's text and expects 17 (15 bytes and the port).
  /// Any other type throws 118, and only listener mode keeps the address text.
  /// </summary>
  private void ReadSocks5AddressType(byte u, byte aa) {
    int ab;
    string ac;
    byte ad = u;
    switch (ad) {case 1:
        ac = (aa & 0xff) + ".";
        ab = 5;
        break;
      case 3:
        ac = "";
        ab = (byte) (aa + 2);
        break;
      case 4:
        ac = StringUtil.ff(aa) + ":";
        ab = 17;
        break;
      default:
        throw new TlsException(118, "Firewall error. " + StringUtil.fU(proxyStatusLine) + ".");
    }

    bool ae = !firewallListener;
    if (!ae) {
      socksBoundAddress = ac;
    }

    proxyState = 4;
    socketConnection.SetBufferLimit(ab);
  }

  /// <summary>
  /// Finishes a SOCKS5 reply. For a plain CONNECT (null socksBoundAddress) the connection
  /// completes. In listener mode the address is finished according to its type: IPv4 text ends in
  /// ".", a name leaves it empty, and anything else is IPv6. The port is then read big-endian after
  /// the address, so bytes 0x1F and 0x90 give 8080.
  /// </summary>
  private void HandleSocks5Address(byte[] u) {
    int aa, ab;
    bool ad = !(socksBoundAddress == null);
    if (!ad) {
      OnConnectionComplete();
    } else {
      try {
        ad = !socksBoundAddress.EndsWith(".");
        if (!ad) {
          ab = 3;
          SecureSocketClient ag = this;
          object ae = ag.socksBoundAddress;
          object[] af = new object[6] {ae, u[0] & 0xff, ".", u[1] & 0xff, ".", u[2] & 0xff};
          ag.socksBoundAddress = string.Concat(af);
        } else {
          // For a name, the buffer holds the name and the two port bytes, so the name is the first
          // u.Length - 2 bytes.
          ad = !(socksBoundAddress.Length == 0);
          if (!ad) {
            ab = u.Length - 2;
            socksBoundAddress = StringUtil.ia(u, 0, ab);
          } else {
            // IPv6: 15 more bytes, joined with ":" except after the last one at index 14; the port
            // follows at index 15.
            ab = 0;
            goto L1;
            L0: ;
            socksBoundAddress += StringUtil.ff(u[ab]);
            ad = ab >= 14;
            if (!ad) {
              socksBoundAddress += ":";
            }

            ab++;
            L1: ;
            ad = ab < 15;
            if (ad) {
              goto L0;
            }
          }
        }
        aa = (u[ab] & 0xff) << 8 | u[ab + 1] & 0xff;
      } catch (System.Exception) {
        throw new TlsException(118, "Firewall error. " + StringUtil.fU(proxyStatusLine) + ".");
      }
      // The first BIND reply gives the proxy's listening endpoint, which is stored as local, and
      // the handler moves to step 3 to wait for the second reply. The second reply gives the
      // connecting peer, which is stored as remote, and completes the connection.
      ad = !(localHost.Length == 0);
      if (!ad) {
        localHost = socksBoundAddress;
        localPort = aa;
        proxyState = 3;
      } else {
        this.remoteHost = socksBoundAddress;
        remotePort = aa;
        OnConnectionComplete();
      }

      socksBoundAddress = null;
    }
  }

  /// <summary>
  /// Steps the SOCKS5 exchange by proxyState: 1 method reply, 2 authentication reply, 3 request
  /// reply header, 4 address tail.
  /// </summary>
  private void HandleSocks5Response(byte[] u, bool aa) {
    string ab;
    int ad = proxyState;
    bool ae;
    // Method 2 sends the credentials and 0 goes straight to the request. 255 (no acceptable
    // method) also resets proxyState, and every other value throws the same 118.
    switch (ad) {case 1:
        ae = !(u[1] == 2);
        if (!ae) {
          proxyState = 2;
          SendSocks5Credentials();
        } else {
          ae = !(u[1] == 0);
          if (!ae) {
            proxyState = 3;
            SendSocks5Request();
          } else {
            ae = !(u[1] == 255);
            if (!ae) {
              proxyState = 0;
              throw new TlsException(118, "Firewall error. Authentication method not accepted by server.");
            }
            throw new TlsException(118, "Firewall error. Authentication method not accepted by server.");
          }
        }
        break;
      // Status byte 0 accepts the user; any other value throws 118 naming the user.
      case 2:
        ae = !(u[1] == 0);
        if (!ae) {
          proxyState = 3;
          SendSocks5Request();
        } else {
          throw new TlsException(118, "Firewall error. User " + firewallSettings.GetUser() + " not accepted.");
        }
        break;
      // Code 0 goes on to read the address. Other codes are looked up in the message table, so 5
      // gives "5: Connection refused." and codes 9 and above give "Unassigned".
      case 3:
        ae = !(u[1] == 0);
        if (!ae) {
          ReadSocks5AddressType(u[3], u[4]);
        } else {
          try {
            ab = u[1] + ": " + socks5ErrorMessages[(int) u[1]];
          } catch (System.Exception) {
            ab = u[1] + ": Unassigned";
          }
          throw new TlsException(118, "Firewall error." + ab + ".");
        }
        break;
      case 4:
        HandleSocks5Address(u);
        break;
      }
  }

  /// <summary>
  /// Reapplies the caller's read pattern, buffer limit and line mode after the handshakes used
  /// their own; CompleteConnection runs this before announcing the connection.
  /// </summary>
  private void RestoreReadSettings() {
    socketConnection.SetReadPattern(outboundData);
    socketConnection.SetBufferLimit(maxLineLength);
    socketConnection.SetIoReady(singleLineMode);
  }

  /// <summary>
  /// Called with an exception when the TCP connection fails: the failure is logged, recorded and
  /// delivered through NotifyConnected. Called with null, it acts on an established TCP link:
  /// activity is updated, recording starts, and either the connection completes at once or the
  /// proxy exchange for the configured type begins.
  /// </summary>
  internal void HandleRemoteClose(TlsException u) {
    bool ac = u == null;
    if (!ac) {
      this.ReportStatus("Remote host disconnected.", u);
      SetError(u);
      NotifyConnected(u);
    } else {
      ((InteractiveSession) this).UpdateLastActivity();
      StartRecording();
      try {
        ac = firewallSettings != null && firewallSettings.GetProxyType() != 0 && firewallSettings.IsEnabled();
        if (!ac) {
          OnConnectionComplete();
        } else {
          // The caller's read settings are saved and line mode is switched off before each proxy
          // type installs its own framing; the HTTP handlers put the saved values back on success.
          savedIoReady = socketConnection.GetIoReady();
          savedReadPattern = socketConnection.GetReadPattern();
          socketConnection.SetIoReady(false);
          // Basic proxies read replies line by line on LF, and digest and NTLM use line mode.
          // SOCKS4 and 4a read fixed 8-byte replies, and SOCKS5 starts with the 2-byte greeting
          // reply at proxy step 1.
          switch (firewallSettings.GetProxyType()) {case 1:
              socketConnection.SetReadPattern(SynchronizedComponent.LfByte);
              proxyResponseBuffer.U();
              proxyStatusLine = null;
              SendBasicConnect();
              goto L0;
            case 8:
              socketConnection.SetIoReady(true);
              proxyResponseBuffer.U();
              proxyStatusLine = null;
              digestClient.c();
              SendDigestConnect();
              goto L0;
            case 4:
            case 5:
              socketConnection.SetIoReady(true);
              proxyResponseBuffer.U();
              proxyStatusLine = null;
              SendNtlmConnect();
              goto L0;
            case 2:
              socketConnection.SetReadPattern(SynchronizedComponent.EmptyBytes);
              socketConnection.SetBufferLimit(8);
              SendSocks4Connect();
              goto L0;
            case 6:
              socketConnection.SetReadPattern(SynchronizedComponent.EmptyBytes);
              socketConnection.SetBufferLimit(8);
              SendSocks4aConnect();
              goto L0;
            case 3:
              proxyState = 1;
              socketConnection.SetReadPattern(SynchronizedComponent.EmptyBytes);
              socketConnection.SetBufferLimit(2);
              SendSocks5Greeting();
              break;
            }

          L0: ;
        }
      } catch (TlsException aa) {
        // A failed start is recorded, a waiting connect is released by dropping the phase to 0,
        // and the socket is reset; a further TlsException from the reset is ignored.
        SetError(aa);
        ac = !(connectWaitMode == 1);
        if (!ac) {
          connectionState = 0;
        }

        try {
          socketConnection.SetRange(false, false);
        } catch (TlsException) {
          ;
        }
      }
    }
  }

  /// <summary>
  /// Entry point for incoming bytes; nothing is processed once an error is pending. In phase 2 the
  /// data feeds a pending ReadResult or receiveStream and is then passed to listeners, either
  /// directly or through DispatchFragments. Before phase 2 it goes to the proxy handler for the
  /// configured type.
  /// </summary>
  internal void HandleIncomingData(byte[] u, bool aa) {
    bool ab;
    object ad;
    bool ag = PendingError == null;
    if (!ag) {
      ;
    } else {
      ab = connectionState == 2;
      ag = !ab;
      if (!ag) {
        ag = !(resultText == null);
        if (!ag) {
          // While reduceMemoryAllocation is on, only the first dataLength bytes of u are data.
          receiveBuffer.x(u, 0, reduceMemoryAllocation ? dataLength : u.Length);
          // A pending read completes when aa is true, or when resultLength is positive and
          // receiveBuffer.h() has reached it: with resultLength 10, chunks of 4 and 7 bytes
          // complete on the second. The text comes from receiveBuffer.K() when no charset was
          // given. Reading is then switched off, so further data waits for the next call.
          ag = !aa && (resultLength <= 0 || receiveBuffer.h() < resultLength);
          if (!ag) {
            ag = !(resultCharset == null);
            if (!ag) {
              resultText = receiveBuffer.K();
            } else {
              resultText = StringUtil.Mv(receiveBuffer.c(), resultCharset);
            }

            receiveBuffer.U();
            SetReadEnabled(false);
          }
        } else {
          try {
            ag = receiveStream == null;
            if (!ag) {
              receiveStream.WriteChunk(u, 0, reduceMemoryAllocation ? dataLength : u.Length);
            }
          } catch (System.Exception ac) {
            SetError(ac);
          }
        }
        ag = fragmentSize <= 0;
        if (!ag) {
          DispatchFragments(u, 0, reduceMemoryAllocation ? dataLength : u.Length, aa);
        } else {
          this.FireDataIn(u, aa);
        }
      } else {
        try {
          // Without an active proxy, the data arrived before the phase reached 2. The handler
          // repeatedly calls LockSignal.y(base.SyncRoot, 100) until the phase becomes 2, in which
          // case it calls itself again to deliver the data. If socketConnection.GetValue() changes
          // or closing begins first, the data is not delivered.
          ag = firewallSettings != null && firewallSettings.GetProxyType() != 0 && firewallSettings.IsEnabled();
          if (!ag) {
            ad = socketConnection.GetValue();
            goto L1;
            L0: ;
            LockSignal.y(base.SyncRoot, 100);
            ag = !(connectionState == 2);
            if (!ag) {
              HandleIncomingData(u, aa);
              goto L2;
            }
            L1: ;
            ag = ad == socketConnection.GetValue() && !(connectionState == 3);
            if (ag) {
              goto L0;
            }
            L2: ;
          } else {
            // Basic proxies call OnFirewallResponse themselves with the carriage return trimmed;
            // for every other type it is called here with the raw bytes.
            ag = firewallSettings.GetProxyType() == 1;
            if (!ag) {
              this.OnFirewallResponse(u);
            }

            switch (firewallSettings.GetProxyType()) {case 1:
                HandleBasicProxyResponse(u, aa);
                break;
              case 8:
                HandleDigestProxyResponse(u, aa);
                break;
              case 4:
              case 5:
                this.HandleNtlmProxyResponse(u, aa);
                break;
              case 2:
              case 6:
                HandleSocks4Response(u, aa);
                break;
              case 3:
                HandleSocks5Response(u, aa);
                break;
            }
          }
        } catch (TlsException ae) {
          // Same recovery as in HandleRemoteClose: record the error, release a waiting connect,
          // reset the socket and ignore a failure of the reset.
          SetError(ae);
          ag = !(connectWaitMode == 1);
          if (!ag) {
            connectionState = 0;
          }

          try {
            socketConnection.SetRange(false, false);
          } catch (TlsException) {
            ;
          }
        }
      }
    }
  }

  /// <summary>
  /// Hook that lets derived classes see proxy handshake bytes; empty here.
  /// </summary>
  protected virtual void OnFirewallResponse(byte[] u) {
    ;
  }

  /// <summary>
  /// Handles socket closure. It records the error, stops recording and resets TLS tracking. A close
  /// during phase 1 is reported through NotifyConnected as a failure, using the pending error or
  /// 32000 "Could not establish connection." A close in phase 2 or 3 is reported through
  /// NotifyDisconnected, and phase 0 reports nothing.
  /// </summary>
  internal void HandleDisconnect(TlsException u) {
    bool aa = u == null;
    if (!aa) {
      SetError(u);
    }

    StopRecording();
    sslNegotiationState = 0;
    aa = !(connectionState == 1);
    if (!aa) {
      NotifyConnected(PendingError == null ? new TlsException(32000, "Could not establish connection.") : PendingError);
    } else {
      aa = connectionState == 0;
      if (!aa) {
        NotifyDisconnected(PendingError);
      }
    }

    aa = firewallSettings == null;
    if (!aa) {
      firewallSettings.SetConnected(false);
    }
  }

  /// <summary>
  /// Errors are reported only while connected; failures during a connect reach callers through
  /// NotifyConnected instead.
  /// </summary>
  internal void HandleError(TlsException u) {
    bool aa = !(connectionState == 2);
    if (!aa) {
      ReportError(u);
    }
  }

  /// <summary>
  /// Marks the client ready for sending. When effectiveSslMode is not 1 this needs phase 2; in mode
  /// 1 it needs a finished handshake (sslNegotiationState 3), whatever the phase.
  /// </summary>
  internal void ResumeNegotiation() {
    bool u = connectionState == 2;
    bool aa = !(effectiveSslMode == 1);
    if (!aa) {
      u = sslNegotiationState == 3;
    }

    aa = !u;
    if (!aa) {
      MarkReady();
    }
  }

  internal void ClearReadyFlag() {
    ready = false;
  }

  /// <summary>
  /// Attaches a TLS filter and, when u is positive, waits for the handshake. base.HasPendingWork()
  /// picks the engine: false builds the platform TlsSession2, and true builds the internal
  /// TlsConnection with the configured lists. A cached session whose type belongs to the other
  /// engine is dropped, so it is never offered to the wrong engine. The method returns true on
  /// every path that does not throw.
  /// </summary>
  private bool StartSslNegotiation(int u) {
    object ai = default;
    bool aa;
    IFilter ab;
    long ac;
    int ad;
    TlsSession2 ae;
    TlsConnection af;
    bool ag = false;
    bool ah, aj;
    try {
      System.Threading.Monitor.Enter(ai = base.SyncRoot, ref ag);
      aa = base.HasPendingWork();
      try {
        negotiating = true;
        ab = null;
        aj = aa;
        if (!aj) {
          ab = new TlsSession2(sslClientMode, useDefaultCredentials, GetSslCipherStrength(), GetSslProvider(), GetSslSecurityFlags(), reuseSslSession, certChainFlags, includeCertChainPlatform);
          ((TlsSession2) (object) ab).SetAlpnProtocols(alpnProtocols);
          aj = sslSession == null || sslSession is CredentialsContext;
          if (!aj) {
            sslSession = null;
          }

          this.OnTextReceived("Using platform security API.");
        } else {
          ab = new TlsConnection(sslClientMode, GetSslSecurityFlags());
          ((TlsConnection) (object) ab).SetRecordPadding(allowPlatformAes);
          ((TlsConnection) (object) ab).SetSignatureAlgorithms(tls12SignatureAlgorithms);
          ((TlsConnection) (object) ab).SetSupportedGroups(tls12SupportedGroups);
          ((TlsConnection) (object) ab).SetSignatureSchemes(tls13SignatureAlgorithms);
          ((TlsConnection) (object) ab).SetGroupsTls13(tls13SupportedGroups);
          ((TlsConnection) (object) ab).SetKeyShareGroups(tls13KeyShareGroups);
          ((TlsConnection) (object) ab).SetAlpnList(alpnProtocols);
          ((TlsConnection) (object) ab).SetAllowWeakParams(allowWeakDhKeys);
          ((TlsConnection) (object) ab).SetDhKeySize(dhKeySize);
          ((TlsConnection) (object) ab).SetCertificatePolicyName(caCertFilePaths);
          ((TlsConnection) (object) ab).SetLogRecords(logSslPackets);
          ((TlsConnection) (object) ab).SetCertificatePassword(caCerts);
          ((TlsConnection) (object) ab).SetTrustedCertificatesPath(serverCaCerts);
          aj = sslSession == null || sslSession is CacheEntry2;
          if (!aj) {
            sslSession = null;
          }

          this.OnTextReceived("Using internal security API.");
        }

        // Cipher names are checked against the chosen engine here, so a bad name fails the connect
        // with error 202 before the filter is attached.
        ValidateCipherSuites(aa, sslCipherSuites);
        ab.SetLogSink((IFileUploader) this);
        ab.SetLocalCertificate(sslServerCertificate);
        ab.SetRequireClientCertificate(this.IsLocked());
        ab.SetSession(sslSession);
        ab.SetSessionStore(sessionCache);
        ab.SetEnabledProtocols(this.sslEnabledProtocols);
        // A client names the remote host as the TLS target, while a server uses its local host.
        ab.SetTargetHost(sslClientMode ? GetRemoteHost() : GetLocalHost());
        ab.SetAllowSessionResume(reuseSslSession);
        ab.SetRenegotiationPending(aa ? includeCertChainInternal : includeCertChainPlatform);
        ab.SetCipherSuiteFilter(sslCipherSuites);
        ab.SetAllowRenegotiation(sslEnableRenegotiation);
        socketConnection.AttachFilter(ab);
        // With a positive u, the wait ends at ArrayHelper.N() + u * 1000, or earlier if the
        // handshake finishes (state 3) or the phase changes. With u 0 or less the method returns
        // at once, and completion arrives through HandleSslComplete or HandleSslResult.
        aj = u <= 0;
        if (!aj) {
          ac = ArrayHelper.N() + u * 1000;
          ad = connectionState;
          goto L1;
          L0: ;
          WaitIdle((int) (ac - ArrayHelper.N()));
          L1: ;
          aj = sslNegotiationState != 3 && connectionState == ad;
          if (aj) {
            goto L0;
          }

          // If the phase drops to 0 during the wait, the engine's own error is rethrown when it
          // has one, and 32000 is thrown otherwise.
          aj = !(connectionState == 0);
          if (!aj) {
            aj = aa;
            if (!aj) {
              ae = (TlsSession2) (object) ab;
              aj = ((SynchronizedComponent) ae).GetError() == null;
              if (!aj) {
                throw ((SynchronizedComponent) ae).GetError();
              }
            } else {
              af = (TlsConnection) (object) ab;
              aj = af.fatalError == null;
              if (!aj) {
                throw af.fatalError;
              }
            }

            throw new TlsException(32000, "Remote host disconnected during SSL negotiation.");
          }

          aj = aa;
          if (!aj) {
            sslSessionInfo = ((TlsSession2) (object) ab).GetOaepParams();
          } else {
            sslSessionInfo = ((TlsConnection) (object) ab).GetNegotiatedProtocol();
          }
        }

        ah = true;
        goto L2;
      } finally {
        negotiating = false;
      }
    } finally {
      aj = !ag;
      if (!aj) {
        System.Threading.Monitor.Exit(ai);
      }
    }

    L2: ;
    return ah;
  }

  /// <summary>
  /// Checks a ";"-separated cipher list before negotiation. "*" (after trimming) allows everything
  /// and skips the check. When u is true each name is checked with CipherSuite.K for the internal
  /// engine; when u is false it is checked with TransCipherName on the upper-cased name. The first
  /// unknown name throws 202, for example "Invalid SSLEnabledCipherSuites Value: X.".
  /// </summary>
  public static void ValidateCipherSuites(bool u, string aa) {
    string[] ab;
    int ac;
    bool ad;
    uint ae;
    bool af = !StringUtil.MF(aa.Trim(), "*");
    if (!af) {
      ;
    } else {
      ab = StringUtil.s(aa, ";", true);
      ac = 0;
      goto L1;
      L0: ;
      ad = true;
      af = !u;
      if (!af) {
        ad = CipherSuite.K(ab[ac]) > 0;
      } else {
        ae = 0;
        ad = TransCipherName(ab[ac].ToUpper(), ref ae);
      }

      af = ad;
      if (!af) {
        throw new TlsException(202, "Invalid SSLEnabledCipherSuites Value: " + ab[ac] + ".");
      }

      ac++;
      L1: ;
      af = ac < ab.Length;
      if (af) {
        goto L0;
      }
    }
  }

  /// <summary>
  /// Logs the firewall step only when a proxy is active and enabled, then logs the remote
  /// connection and hands over to CompleteConnection.
  /// </summary>
  private void OnConnectionComplete() {
    ((InteractiveSession) this).UpdateLastActivity();
    bool u = firewallSettings == null || firewallSettings.GetProxyType() == 0 || !firewallSettings.IsEnabled();
    if (!u) {
      this.ReportStatus("Firewall connection complete.", null);
    }

    this.ReportStatus("Remote host connection complete.", null);
    CompleteConnection();
  }

  /// <summary>
  /// Finishes a connection. Receiving is paused while the TLS mode is applied; then read settings
  /// are restored, the connection is announced and the caller's receive setting is reapplied. Any
  /// exception is recorded and delivered through NotifyConnected, and the socket is reset.
  /// </summary>
  private void CompleteConnection() {
    try {
      socketConnection.SetReceiveEnabled(false);
      bool u = true;
      // Wait passed to StartSslNegotiation: base.Iterations while a deadline is running, else 20,
      // and a positive connectionTimeout overrides both. With no deadline and connectionTimeout 0
      // the wait is 20; with connectionTimeout 30 it is 30.
      int aa = DeadlineTicks != 0 ? base.Iterations : 20;
      bool ad = this.HasPendingWork() <= 0;
      if (!ad) {
        aa = this.HasPendingWork();
      }

      int ae = effectiveSslMode;
      // Mode 3 completes without TLS, and mode 1 negotiates now. In mode 2 the action depends on
      // sslNegotiationState: 0 completes as plain text; 1 switches to CRLF line reading, moves to
      // state 2 and returns without announcing; 2 negotiates.
      switch (ae) {case 3:
          break;
        case 1:
          u = StartSslNegotiation(aa);
          break;
        case 2:
          ae = sslNegotiationState;
          switch (ae) {case 0:
              goto L1;
            case 1:
              sslNegotiationState = 2;
              socketConnection.SetReadPattern(SynchronizedComponent.CrLf);
              socketConnection.SetReceiveEnabled(true);
              return;
            case 2:
              break;
            default:
              goto L1;
            }

          u = StartSslNegotiation(aa);
          break;
        }

      L1: ;
      ad = !u;
      if (!ad) {
        RestoreReadSettings();
        NotifyConnected(null);
        socketConnection.SetReceiveEnabled(readEnabled);
        LockSignal.W(base.SyncRoot);
      }
    } catch (System.Exception ab) {
      SetError(ab);
      NotifyConnected(((SynchronizedComponent) this).GetError());
      try {
        socketConnection.SetRange(false, false);
      } catch (TlsException) {
        ;
      }
    }
  }

  /// <summary>
  /// Calls LockSignal.W on the lock, then repeats LockSignal.y(base.SyncRoot, 20) until
  /// eventQueue.W() is true or an error is pending. The notifiers in this class call it right after
  /// queuing their item.
  /// </summary>
  internal void DrainEventQueue() {
    LockSignal.W(base.SyncRoot);
    goto L1;
    L0: ;
    LockSignal.y(base.SyncRoot, 20);
    L1: ;
    bool u = PendingError == null && !this.eventQueue.W();
    if (u) {
      goto L0;
    }
  }

  /// <summary>
  /// Cuts incoming data into fragmentSize pieces. New bytes are appended to fragmentBuffer, and the
  /// loop runs while the buffer holds at least fragmentSize bytes and is not empty, so a remainder
  /// shorter than fragmentSize stays for the next call. Pieces are delivered with the end flag
  /// false. When fragmentSize is 0 or less, everything buffered goes out at once with the caller's
  /// flag ac. dispatchingFragments stays true for the duration and is cleared even if a listener
  /// throws.
  /// </summary>
  private void DispatchFragments(byte[] u, int aa, int ab, bool ac) {
    this.dispatchingFragments = true;
    try {
      byte[] ad;
      bool ae = u == null || !(ab > 0);
      if (!ae) {
        fragmentBuffer.A(u, aa, aa + ab);
      }

      goto L1;
      L0: ;
      ae = fragmentSize <= 0;
      if (!ae) {
        ad = fragmentBuffer.p(0, fragmentSize);
        fragmentBuffer = fragmentBuffer.f(0, fragmentSize);
        ae = !reduceMemoryAllocation;
        if (!ae) {
          // dataLength follows each piece, so consumers using reduceMemoryAllocation read the
          // right length.
          dataLength = ad.Length;
        }

        this.FireDataIn(ad, false);
      } else {
        u = fragmentBuffer.c();
        fragmentBuffer.U();
        ae = !reduceMemoryAllocation;
        if (!ae) {
          dataLength = u.Length;
        }

        this.FireDataIn(u, ac);
      }

      L1: ;
      ae = fragmentBuffer.h() >= fragmentSize && fragmentBuffer.h() > 0;
      if (ae) {
        goto L0;
      }
    } finally {
      this.dispatchingFragments = false;
    }
  }

  /// <summary>
  /// Closes the connection under the lock, ignoring TlsException, and then calls OnInterrupt.
  /// </summary>
  public override void Interrupt() {
    bool aa = false;
    object ab = default;
    try {
      System.Threading.Monitor.Enter(ab = base.SyncRoot, ref aa);
      try {
        DoConnect(false, false);
      } catch (TlsException) {
        ;
      }

      OnInterrupt();
    } finally {
      bool ac = !aa;
      if (!ac) {
        System.Threading.Monitor.Exit(ab);
      }
    }
  }

  internal void SendEventMessage(string u) {
    this.OnTextReceived(u);
  }

  public virtual void OnProxyStateChanged() {
    ;
  }

  /// <summary>
  /// On the master thread, or when none is set, the text goes straight to textListener; on other
  /// threads it is queued and followed by DrainEventQueue.
  /// </summary>
  public virtual void OnTextReceived(string u) {
    bool aa = base.MasterThread == null || (object) LockSignal.c() == (object) base.MasterThread;
    if (!aa) {
      this.eventQueue.V(u);
      DrainEventQueue();
    } else {
      aa = textListener == null;
      if (!aa) {
        textListener.OnTextReceived(u);
      }
    }
  }

  /// <summary>
  /// Forwards certificate checks to the overridable OnDataReceived.
  /// </summary>
  internal void ValidateServerCertificate(byte[] u, string aa, string ab, string ac, bool[] ad) {
    this.OnDataReceived(u, aa, ab, ac, ad);
  }

  /// <summary>
  /// Decides whether to accept the server certificate u; ad[0] carries the verdict in and out, and
  /// off the master thread the check is queued. AcceptAnyServerCert forces true. Otherwise, while
  /// ad[0] is still false, the certificate from GetClientCertificate and then trustedCertificate
  /// are each tried. Non-empty data for which StringUtil.N with CertConstants.E holds accepts
  /// outright; other data sets the verdict to StringUtil.Q against the presented bytes. The
  /// presented certificate is stored, and textListener sees the final verdict.
  /// </summary>
  public virtual void OnDataReceived(byte[] u, string aa, string ab, string ac, bool[] ad) {
    bool ai;
    if (base.MasterThread != null) {
      ai = (object) LockSignal.c() == (object) base.MasterThread;
    } else {
      ai = true;
    }
    Certificate ae, af;
    byte [] ag;
    bool ah = ai;
    if (!ah) {
      this.eventQueue.y(u, aa, ab, ac, ad);
      DrainEventQueue();
    } else {
      ae = GetClientCertificate();
      af = new Certificate(u);
      ah = !acceptAnyServerCert;
      if (!ah) {
        ad[0] = true;
      } else {
        ah = ae == null;
        if (!ah) {
          ag = ae.GetCertificateData();
          bool aj;
          if (!ad[0]) {
            aj = ag.Length <= 0;
          } else {
            aj = true;
          }

          ah = aj;
          if (!ah) {
            ah = !StringUtil.N(ag, CertConstants.E);
            if (!ah) {
              ad[0] = true;
            } else {
              ad[0] = StringUtil.Q(ag, af.GetCertificateData());
            }
          }
        }
      }

      bool ak;
      if (!ad[0]) {
        ak = trustedCertificate == null;
      } else {
        ak = true;
      }

      ah = ak;
      if (!ah) {
        ag = trustedCertificate.GetCertificateData();
        ah = ag.Length <= 0;
        if (!ah) {
          ah = !StringUtil.N(ag, CertConstants.E);
          if (!ah) {
            ad[0] = true;
          } else {
            ad[0] = StringUtil.Q(ag, af.GetCertificateData());
          }
        }
      }

      serverCertificate = af;
      ah = textListener == null;
      if (!ah) {
        textListener.OnDataReceived(u, aa, ab, ac, ad);
      }
    }
  }

  /// <summary>
  /// Completes a TLS handshake on the master thread, queuing it otherwise. On success it logs and
  /// takes the filter's session. On failure it records the error, logs it and closes.
  /// NotifyConnected runs when connected or on failure, and setting sslNegotiationState to 3 ends
  /// StartSslNegotiation's wait loop.
  /// </summary>
  internal void HandleSslComplete(TlsException u) {
    object aa;
    bool ac = base.MasterThread == null || (object) LockSignal.c() == (object) base.MasterThread;
    if (!ac) {
      this.eventQueue.y(u);
      DrainEventQueue();
    } else {
      ac = !(u == null);
      if (!ac) {
        this.ReportStatus("SSL handshake complete.", PendingError);
        ac = socketConnection.GetCurrentFilter() == null;
        if (!ac) {
          aa = socketConnection.GetCurrentFilter().GetSession();
          // A session equal to the stored one leaves disposableSession alone; a different one
          // disposes the previous object and takes its place, and sslSession is reassigned in both
          // cases.
          ac = aa == null || aa.Equals(sslSession);
          if (!ac) {
            ac = !(disposableSession is System.IDisposable);
            if (!ac) {
              ((System.IDisposable)disposableSession).Dispose();
            }

            disposableSession = aa;
          }

          sslSession = aa;
        }
      } else {
        SetError(u);
        this.ReportStatus("SSL connection broken.", PendingError);
        try {
          DoConnect(false, false);
        } catch (TlsException) {
          ;
        }
      }
      ac = connectionState != 2 && u == null;
      if (!ac) {
        NotifyConnected(u);
      }

      sslNegotiationState = 3;
    }
  }

  /// <summary>
  /// Logs the outcome and passes it to FinishSslHandshake.
  /// </summary>
  internal void HandleSslResult(TlsException u, object aa, object ab) {
    bool ac = u == null;
    if (!ac) {
      SetError(u);
      this.ReportStatus("SSL connection broken.", PendingError);
    } else {
      this.ReportStatus("SSL handshake complete.", PendingError);
    }

    FinishSslHandshake(u, aa, ab, true);
  }

  /// <summary>
  /// Without a pending error the socket is marked as written and told it is ready; with one, the
  /// connection is closed and TlsException is ignored. NotifyConnected then runs when connected or
  /// on failure, and the negotiation state becomes 3.
  /// </summary>
  internal void FinishSslHandshake(TlsException u, object aa, object ab, bool ac) {
    TlsException ad;
    bool ae = !(PendingError == null);
    if (!ae) {
      socketConnection.SetHasWritten(true);
      socketConnection.OnReady();
    } else {
      try {
        DoConnect(false, false);
      } catch (TlsException af) {
        ad = af;
      }
    }

    ae = !(PendingError == null);
    if (!ae) {
      socketConnection.SetHasWritten(true);
      socketConnection.OnReady();
    } else {
      try {
        DoConnect(false, false);
      } catch (TlsException ag) {
        ad = ag;
      }
    }

    ae = connectionState != 2 && u == null;
    if (!ae) {
      NotifyConnected(u);
    }

    sslNegotiationState = 3;
  }

  /// <summary>
  /// Sets ready and fires FireReadyToSend; called from ResumeNegotiation and, for proxied
  /// connections, from NotifyConnected.
  /// </summary>
  private void MarkReady() {
    ready = true;
    FireReadyToSend();
  }

  /// <summary>
  /// Logs a status line with code 0 and "OK", or with the exception's A() and f() values. It queues
  /// only when fireStatusFromMainThread is on and the caller is off the master thread.
  /// </summary>
  public void ReportStatus(string u, TlsException aa) {
    bool ab = !fireStatusFromMainThread || base.MasterThread == null || (object) LockSignal.c() == (object) base.MasterThread;
    if (!ab) {
      this.eventQueue.e(u, aa);
      DrainEventQueue();
    } else {
      ab = !(aa == null);
      if (!ab) {
        FireLog(u, 0, "OK", "");
      } else {
        FireLog(u, aa.A(), aa.f(), "");
      }
    }
  }

  /// <summary>
  /// Sets the phase from the outcome (2 on success, 0 on failure) and mirrors it into
  /// firewallSettings before firing Connected, with code 0 and "OK" or the exception's values. Off
  /// the master thread the event is queued instead.
  /// </summary>
  public void NotifyConnected(TlsException u) {
    bool aa = base.MasterThread == null || (object) LockSignal.c() == (object) base.MasterThread;
    if (!aa) {
      this.eventQueue.O(u);
      DrainEventQueue();
    } else {
      connectionState = u == null ? 2 : 0;
      aa = firewallSettings == null;
      if (!aa) {
        firewallSettings.SetConnected(connectionState == 2);
      }

      aa = u == null;
      if (!aa) {
        FireConnected(u.A(), u.f());
      } else {
        FireConnected(0, "OK");
        // A proxied connection is marked ready here, once its tunnel is up. A direct connection
        // becomes ready through ResumeNegotiation when the socket reports it can write.
        aa = firewallSettings == null || firewallSettings.GetProxyType() == 0 || !firewallSettings.IsEnabled();
        if (!aa) {
          MarkReady();
        }
      }
    }
  }

  /// <summary>
  /// Returns the client to phase 0, clears TLS tracking and the proxy's connected flag, logs the
  /// disconnect and fires Disconnected with code 0 and "OK" or the exception's values. When raised
  /// off the master thread it is queued instead.
  /// </summary>
  public void NotifyDisconnected(TlsException u) {
    bool aa = base.MasterThread == null || (object) LockSignal.c() == (object) base.MasterThread;
    if (!aa) {
      this.eventQueue.f(u);
      DrainEventQueue();
    } else {
      sslNegotiationState = 0;
      connectionState = 0;
      aa = firewallSettings == null;
      if (!aa) {
        firewallSettings.SetConnected(false);
      }

      this.ReportStatus("Remote host disconnected.", u);
      aa = u == null;
      if (!aa) {
        FireDisconnected(u.A(), u.f());
      } else {
        FireDisconnected(0, "OK");
      }
    }
  }

  /// <summary>
  /// This method and the other Fire* methods forward to streamWriter when one is set and do nothing
  /// otherwise; they are virtual so derived classes can replace them.
  /// </summary>
  public virtual void FireConnected(int u, string aa) {
    bool ab = streamWriter == null;
    if (!ab) {
      streamWriter.T(u, aa);
    }
  }

  public virtual void FireLog(string u, int aa, string ab, string ac) {
    bool ad = streamWriter == null;
    if (!ad) {
      streamWriter.a(u, aa, ab);
    }
  }

  public virtual void FireDataIn(byte[] u, bool aa) {
    bool ab = streamWriter == null;
    if (!ab) {
      streamWriter.WriteChunk(u, aa);
    }
  }

  /// <summary>
  /// Empty hook for derived classes.
  /// </summary>
  public virtual void FireDataOutHook(int u, byte[] aa) {
    ;
  }

  public override void Report(int u, string aa) {
    bool ab = streamWriter == null;
    if (!ab) {
      streamWriter.E(u, aa);
    }
  }

  public virtual void FireReadyToSend() {
    bool u = streamWriter == null;
    if (!u) {
      streamWriter.Flush();
    }
  }

  public virtual void FireDisconnected(int u, string aa) {
    bool ab = streamWriter == null;
    if (!ab) {
      streamWriter.H(u, aa);
    }
  }

  /// <summary>
  /// Empty hook; SendNtlmConnect calls it with code 2 and the NTLM client's text.
  /// </summary>
  public virtual void FireProxyStatus(int u, string aa, string ab) {
    ;
  }

  /// <summary>
  /// Fills both reply tables once for the type, before any instance uses them.
  /// </summary>
  static SecureSocketClient() {
    string[] u = new string[9] {"", "General SOCKS server failure.", "Connection not allowed by ruleset.", "Network unreachable.", "Host unreachable.", "Connection refused.", "TTL expired.", "Command not supported.", "Address type not supported."};
    socks5ErrorMessages = u;
    u = new string[4] {"", "Request rejected or failed.", "Request rejected because SOCKS server cannot connect to identd on the client.", "Request rejected because the client program and identd report different user-ids."};
    socks4ErrorMessages = u;
  }
}
}
