/*
 * Opens TCP connections, either directly or through an HTTP Basic, Digest, NTLM/Negotiate, SOCKS4,
 * SOCKS4a or SOCKS5 proxy, and can wrap them in TLS through a platform provider or an internal
 * TlsProtocol. Connect and StartConnection call ConnectCore, which points the socket engine at the
 * proxy or the target. The engine then calls back OnTransportDone, which sends the first proxy
 * request. Each reply comes through OnDataReceived to a handler that advances proxyStage until
 * OnRemoteConnected, and StartSslIfNeeded then optionally runs NegotiateSsl before FireConnected
 * sets connectionState to 2. Mutable state is changed under a lock on base.V; event calls made off
 * the thread held in base.m go through eventDispatcher and then block in WaitForReady.
 */
#pragma warning disable CS0219
#pragma warning disable CS0168
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Net.Sockets;
using System.Net;
namespace SqlFunctions {
  internal class FirewallTcpClient : NetworkComponent, IConnectionState, IShellCommands {
  /// <summary>
  /// Reply text for SOCKS5 reply codes 1 to 8, indexed directly by the code byte; index 0 is unused
  /// because code 0 means success. Filled once by the static constructor.
  /// </summary>
  static string[] socks5ErrorMessages;
  static string[] socks4ErrorMessages;
  /// <summary>
  /// Mirrors the SingleLineMode setting; RestoreLineSettings passes it back to the engine once a
  /// proxy or TLS handshake has finished.
  /// </summary>
  bool singleLineMode;
  public FirewallTcpClient(object z, object ab) : this(z, null, ab) {}
  /// <summary>
  /// Connection lifecycle as the code uses it: 0 idle, 1 connecting (set by ConnectCore), 2
  /// connected (set by FireConnected on success), 3 disconnecting. Most setters only accept changes
  /// in states 0 or 3.
  /// </summary>
  int connectionState = 0;
  /// <summary>
  /// Step counter inside the current proxy handshake; each proxy handler gives the numbers its own
  /// meaning, and ConnectCore resets it to 0 before each connect.
  /// </summary>
  int proxyStage = 0;
  /// <summary>
  /// 1 when ConnectCore pumps events until the state changes, 2 when it returns right away; on a
  /// handshake error, only mode 1 drops connectionState back to 0.
  /// </summary>
  int connectMode = 0;
  bool recvEnabled = true;
  byte[] inputBuffer = CryptoSettingsBase.L;
  int maxLineLength = 2048;
  int remotePort = 0;
  string remoteHost = "";
  protected internal int LocalPort = 0;
  protected internal string LocalHost = "";
  protected internal bool ProxyEstablished = false;
  /// <summary>
  /// Holds the partly built bound address while a SOCKS5 reply is read. Null means no BIND is in
  /// progress, so ReadSocks5Address treats the reply as a finished CONNECT.
  /// </summary>
  string socksBoundHost = "";
  protected IValueStore socketEngine = null;
  protected internal string Domain = "";
  NtlmAuth ntlmAuth = null;
  bool noLmResponseNtlmV1 = true;
  protected internal bool UseSystemSSPI = false;
  protected internal bool ExtendedProtection = false;
  protected internal int PendingCount = 0;
  string kerberosSpn = "";
  protected internal ProxyConfig FirewallSettings = new ProxyConfig();
  byte[] firewallData = CryptoSettingsBase.L;
  /// <summary>
  /// Engine line settings captured in OnTransportDone before a proxy handshake changes them; the
  /// Digest and NTLM handlers hand them back to the engine once the tunnel is up.
  /// </summary>
  bool savedSingleLineMode = false;
  byte[] savedInputBuffer = CryptoSettingsBase.L;
  DigestAuth digestAuth = new DigestAuth();
  string proxyExceptionsList = "";
  ByteBuffer5 receiveBuffer = new ByteBuffer5();
  ByteBuffer5 proxyReplyBuffer = new ByteBuffer5();
  int contentLength = 0;
  int bytesConsumed = 0;
  bool chunked = false;
  /// <summary>
  /// Status line of the HTTP proxy reply. OnTransportDone sets it to null, meaning the line has not
  /// been captured yet; HandleHttpProxyReply fills it and later checks the status digit in it.
  /// </summary>
  byte[] firewallReply = CryptoSettingsBase.L;
  /// <summary>
  /// When set, SendSocks5Request sends a SOCKS5 BIND instead of CONNECT and waits for both BIND
  /// replies. It can only be changed while idle or disconnecting.
  /// </summary>
  bool firewallListener = false;
  ClientEventDispatcher eventDispatcher = null;
  bool fireStatusFromMainThread = false;
  IStreamSource customStream = null;
  protected internal bool CloseStreamAfterTransfer = true;
  bool pauseRecvInSingleLine = true;
  /// <summary>
  /// True only during SendFile, so GetPendingBytes reports bytesSent instead of asking the engine;
  /// SendData clears it.
  /// </summary>
  bool sendingFile = false;
  bool pauseFlag = false;
  int bytesSent = 0;
  int connectionTimeout = 0;
  internal int SSLCipherStrength = 40;
  internal int SSLSecurityFlags = 0;
  internal int CertChainFlags = 0;
  bool sslNegotiating = false;
  /// <summary>
  /// Last session object that replaced an earlier one in OnSslHandshakeComplete; it is disposed
  /// when a newer one arrives or when this object is disposed.
  /// </summary>
  object previousSessionState = null;
  public string SSLAlgorithmList = "*";
  public int SSLEnabledProtocols = 4032;
  public int sslMaxBufferSize = 1024;
  ChainCertEntry lastServerCertificate = null;
  EntryCache2 sessionCache = null;
  /// <summary>
  /// Session object from the last completed handshake, given back to the next NegotiateSsl. It is
  /// dropped there if it does not match the provider kind in use (PlatformSessionState for the
  /// platform path, CacheEntry3 for the internal path).
  /// </summary>
  object sessionState = null;
  string tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";
  string tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
  string alpnExtension = "";
  string negotiatedInfo = "";
  string caCerts = "";
  string serverCaCerts = "";
  bool allowWeakDhKeys = false;
  bool logSslPackets = false;
  bool checkCrl = false;
  byte[] sslExtensions = CryptoSettingsBase.L;
  string tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
  string tls13SupportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
  string tls13KeyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
  public string SSLProvider = "*";
  ChainCertEntry clientCertificate = null;
  protected internal ChainCertEntry ServerCertificate = null;
  protected internal ChainCertEntry SslCert = null;
  /// <summary>
  /// Handshake progress: ResetState and StartConnection set 0; in SslInitMode 2, StartSslIfNeeded
  /// moves 1 to 2; OnSslHandshakeComplete and CompleteSslState set 3, which ends the wait loop in
  /// NegotiateSsl.
  /// </summary>
  protected internal int SslStage = 0;
  /// <summary>
  /// 3 means no TLS (see IsSslModeSet). SyncSslInitMode copies it into SslInitMode at each connect,
  /// mapping 0 to 1.
  /// </summary>
  int sslMode = 3;
  /// <summary>
  /// Value StartSslIfNeeded switches on: 1 negotiates right after the tunnel is up, 2 waits for
  /// SslStage to advance first, and 3 skips TLS.
  /// </summary>
  protected internal int SslInitMode = 3;
  bool sslClientMode = true;
  bool useDefaultCredentials = false;
  bool reuseSslSession = false;
  /// <summary>
  /// Kept apart from includeCertChainInternal so the platform and internal providers each keep
  /// their own setting; GetIncludeCertChain and NegotiateSsl pick one based on
  /// ((CryptoSettingsBase)this).e().
  /// </summary>
  bool includeCertChainPlatform = false;
  bool includeCertChainInternal = true;
  bool acceptAnyServerCert = false;
  bool sslEnableRenegotiation = true;
  IShellCommands shellSink = null;
  bool allowPlatformAes = true;
  /// <summary>
  /// Null means SendAndWaitReply is still waiting; OnDataReceived fills it once the reply is
  /// complete.
  /// </summary>
  protected internal string ReadyReply = "";
  string replyEncoding = null;
  IWriterSink writerSink = null;
  protected internal bool RaiseProxyReadErrors = true;
  bool useNtlmV2 = false;
  bool maskSensitive = false;
  public bool ReduceMemoryAllocation = false;
  public int ReadLength = 0;
  protected internal string KerberosKDC = "";
  /// <summary>
  /// Byte count that completes a reply for SendAndWaitReply even without the end flag; 0 means only
  /// the flag does.
  /// </summary>
  int expectedReplyLength = 0;
  /// <summary>
  /// When positive, OnDataReceived sends incoming data through DeliverChunked in pieces of this
  /// size instead of calling FireData directly.
  /// </summary>
  int chunkSize = 0;
  ByteBuffer5 chunkBuffer = new ByteBuffer5();
  bool deliveringChunks = false;
  string httpErrorEncoding = "UTF-8";
  string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
  bool reservedFlag = false;
  /// <summary>
  /// Binds z as the event sink and creates the dispatcher and the TcpSocketEngine. When an accepted
  /// socket ab is passed, remoteHost and remotePort are taken from it through ArrayCopier at once.
  /// </summary>
  public FirewallTcpClient(object z, System.Net.Sockets.Socket ab, object ad) : base(ad) {
  this.BindEvents(z);
  sslMode = 3;
  eventDispatcher = new ClientEventDispatcher(this);
  socketEngine = new TcpSocketEngine(this, ab, ad);
  if (ab != null) {
    remoteHost = ArrayCopier.b(ab);
    remotePort = ArrayCopier.F(ab);
  }
  // True on Win32NT versions above 6.0. For example 6.0 gives false, while 6.1 and 10.0 give true;
  // only then is ExtendedProtection turned on by default.
  bool newerWindows = System.Environment.OSVersion.Platform == System.PlatformID.Win32NT && (System.Environment.OSVersion.Version.Major > 6 || (System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor > 0));
  if (newerWindows) {
    ExtendedProtection = true;
  }
  }
  public virtual void Reset() {
  ResetState();
  }
  /// <summary>
  /// Puts every listed setting back to the value it had at declaration. ExtendedProtection always
  /// becomes false here, even where the constructor turned it on. The socket engine, event
  /// dispatcher and bound sinks are kept.
  /// </summary>
  protected internal virtual void ResetState() {
  connectionState = 0;
  proxyStage = 0;
  connectMode = 0;
  recvEnabled = true;
  inputBuffer = CryptoSettingsBase.L;
  maxLineLength = 2048;
  singleLineMode = false;
  remotePort = 0;
  remoteHost = "";
  LocalPort = 0;
  LocalHost = "";
  ProxyEstablished = false;
  socksBoundHost = "";
  Domain = "";
  ntlmAuth = null;
  noLmResponseNtlmV1 = true;
  UseSystemSSPI = false;
  ExtendedProtection = false;
  PendingCount = 0;
  kerberosSpn = "";
  FirewallSettings = new ProxyConfig();
  firewallData = CryptoSettingsBase.L;
  savedSingleLineMode = false;
  savedInputBuffer = CryptoSettingsBase.L;
  digestAuth = new DigestAuth();
  proxyExceptionsList = "";
  receiveBuffer = new ByteBuffer5();
  proxyReplyBuffer = new ByteBuffer5();
  contentLength = 0;
  bytesConsumed = 0;
  chunked = false;
  firewallReply = CryptoSettingsBase.L;
  firewallListener = false;
  fireStatusFromMainThread = false;
  customStream = null;
  CloseStreamAfterTransfer = true;
  pauseRecvInSingleLine = true;
  sendingFile = false;
  pauseFlag = false;
  bytesSent = 0;
  connectionTimeout = 0;
  cvx = 0;
  cvy = 0L;
  SSLCipherStrength = 40;
  SSLSecurityFlags = 0;
  CertChainFlags = 0;
  sslNegotiating = false;
  previousSessionState = null;
  SSLAlgorithmList = "*";
  SSLEnabledProtocols = 4032;
  sslMaxBufferSize = 1024;
  lastServerCertificate = null;
  sessionCache = null;
  sessionState = null;
  tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";
  tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
  alpnExtension = "";
  negotiatedInfo = "";
  caCerts = "";
  serverCaCerts = "";
  allowWeakDhKeys = false;
  logSslPackets = false;
  tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
  tls13SupportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
  tls13KeyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
  SSLProvider = "*";
  clientCertificate = null;
  ServerCertificate = null;
  SslCert = null;
  SslStage = 0;
  sslMode = 3;
  SslInitMode = 3;
  sslClientMode = true;
  useDefaultCredentials = false;
  reuseSslSession = false;
  includeCertChainPlatform = false;
  includeCertChainInternal = true;
  acceptAnyServerCert = false;
  sslEnableRenegotiation = true;
  allowPlatformAes = true;
  ReadyReply = "";
  replyEncoding = null;
  RaiseProxyReadErrors = true;
  useNtlmV2 = false;
  KerberosKDC = "";
  expectedReplyLength = 0;
  chunkSize = 0;
  chunkBuffer = new ByteBuffer5();
  httpErrorEncoding = "UTF-8";
  caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
  reservedFlag = false;
  }
  /// <summary>
  /// Passes the new owner on to the socket engine too, when the engine is itself a
  /// CryptoSettingsBase, so both report to the same owner.
  /// </summary>
  public override void SetOwner(object z) {
  base.SetOwner(z);
  if (socketEngine != null && (object)socketEngine is CryptoSettingsBase) {
    ((CryptoSettingsBase)(object)socketEngine).SetOwner(z);
  }
  }
  /// <summary>
  /// The sink object may implement either interface, both or neither; each matching interface is
  /// stored separately and later receives the Fire* or Execute calls.
  /// </summary>
  public virtual void BindEvents(object z) {
  if (z is IWriterSink) {
    writerSink = (IWriterSink)z;
  }
  if (z is IShellCommands) {
    shellSink = (IShellCommands)z;
  }
  }
  public virtual void UnbindEvents() {
  writerSink = null;
  shellSink = null;
  }
  /// <summary>
  /// When disposing, disconnects first and ignores any error so that disposal always goes on to
  /// release the engine and the kept session state before the base cleanup.
  /// </summary>
  public override void DisposeCore(bool z) {
  if (z && !((CryptoSettingsBase)this).m) {
    try {
      ConnectCore(false, false);
    }
    catch (System.Exception) {
    }
    eventDispatcher = null;
  }
  if (socketEngine != null && (object)socketEngine is System.IDisposable) {
    ((System.IDisposable)(object)socketEngine).Dispose();
  }
  if (previousSessionState is System.IDisposable) {
    ((System.IDisposable)previousSessionState).Dispose();
  }
  base.DisposeCore(z);
  }
  public void SetNegotiatedInfo(string z) {
  negotiatedInfo = z;
  }
  public string GetNegotiatedInfo() {
  string z = negotiatedInfo;
  return z;
  }
  /// <summary>
  /// Throws if no NTLM exchange has created ntlmAuth yet; SendNtlmConnect only calls it after
  /// ComputeAuthHeader has done so.
  /// </summary>
  public string GetNtlmInfo() {
  string z = ntlmAuth.I();
  return z;
  }
  /// <summary>
  /// Each key works as a getter when the setting has no assignment, returning the current value as
  /// text, and as a setter otherwise, falling through to return "". Read-only keys such as
  /// CurrentNTLMUser and RemoteHostIP only match with no assignment; a set attempt runs on down the
  /// chain to base.GetConfigValue. Unknown keys also go to the base.
  /// </summary>
  protected internal override string GetConfigValue(IniSetting z) {
  if (z.KeyMatches("Domain")) {
    if (z.HasNoAssignment()) return this.Domain;
    this.Domain = z.GetStringValue();
  }
  else if (z.KeyMatches("ShareLocalPort")) {
    if (z.HasNoAssignment()) return "" + socketEngine.EN();
    socketEngine.EX(z.GetBool());
  }
  else if (z.KeyMatches("LocalHost")) {
    if (z.HasNoAssignment()) return this.GetLocalHost();
    this.SetLocalHost(z.GetValue());
  }
  else if (z.KeyMatches("LocalPort")) {
    if (z.HasNoAssignment()) return "" + GetLocalPort();
    SetLocalPort(z.GetInt());
  }
  else if (z.KeyMatches("FirewallData")) {
    if (z.HasNoAssignment()) return StringHelper.tS(GetFirewallData());
    SetFirewallDataFromBytes(StringHelper.ta(z.GetStringValue()));
  }
  else if (z.KeyMatches("FirewallListener")) {
    if (z.HasNoAssignment()) return "" + GetFirewallListener();
    SetFirewallListener(z.GetBool());
  }
  else if (z.KeyMatches("SingleLineMode")) {
    if (z.HasNoAssignment()) return "" + this.GetKeepOpen();
    this.SetKeepOpen(z.GetBool());
  }
  else if (z.KeyMatches("TcpNoDelay")) {
    if (z.HasNoAssignment()) return "" + GetTcpNoDelay();
    this.SetTcpNoDelay(z.GetBool());
  }
  else if (z.KeyMatches("InBufferSize")) {
    if (z.HasNoAssignment()) return "" + GetInBufferSize();
    this.SetInBufferSize(z.GetInt());
  }
  else if (z.KeyMatches("OutBufferSize")) {
    if (z.HasNoAssignment()) return "" + GetOutBufferSize();
    SetOutBufferSize(z.GetInt());
  }
  else if (z.KeyMatches("MaxLineLength")) {
    if (z.HasNoAssignment()) return "" + GetMaxLineLength();
    this.SetMaxLineLength(z.GetInt());
  }
  else if (z.KeyMatches("UseHTTPPolicyFileMethod")) {
    if (z.HasNoAssignment()) return "" + GetHttpPolicyFileMethod();
    this.SetHttpPolicyFileMethod(z.GetBool());
  }
  else if (z.KeyMatches("hf13FireConnectionStatusFromMainThread")) {
    if (z.HasNoAssignment()) return "" + fireStatusFromMainThread;
    fireStatusFromMainThread = z.GetBool();
  }
  else if (z.KeyMatches("HF12FireFromMasterThread")) {
    if (z.HasNoAssignment()) return "" + base.b();
    base.x(z.GetBool());
  }
  else if (z.KeyMatches("UseIPv6")) {
    if (z.HasNoAssignment()) return "" + GetSocketFlagValue();
    // The text "2" is passed on as an integer through SetSocketIntOption; any other value is read
    // as a boolean.
    if (z.GetValue().Trim().Equals("2")) {
      SetSocketIntOption(z.GetInt());
    }
    else {
      SetSocketBoolOption(z.GetBool());
    }
  }
  else if (z.KeyMatches("MaxTransferRate")) {
    if (z.HasNoAssignment()) return "" + GetMaxTransferRate();
    SetMaxTransferRate(z.GetLong());
  }
  else if (z.KeyMatches("RaiseProxyReadErrors")) {
    if (z.HasNoAssignment()) return "" + RaiseProxyReadErrors;
    RaiseProxyReadErrors = z.GetBool();
  }
  else if (z.KeyMatches("RecvBufferSize")) {
    // This cast assumes the engine is the TcpSocketEngine the constructor created.
    TcpSocketEngine engine = (TcpSocketEngine)(object)socketEngine;
    if (z.HasNoAssignment()) return "" + engine.q();
    engine.q(z.GetInt());
  }
  else if (z.KeyMatches("IgnoreResetErrors")) {
    if (z.HasNoAssignment()) return "" + socketEngine.QV();
    socketEngine.EL(z.GetBool());
  }
  else if (z.KeyMatches("MustUseThreadPool")) {
    if (z.HasNoAssignment()) return "" + socketEngine.Qc();
    socketEngine.Ei(z.GetBool());
  }
  else if (z.KeyMatches("Blocking")) {
    if (z.HasNoAssignment()) return "" + socketEngine.QR();
    socketEngine.Ew(z.GetBool());
  }
  else if (z.KeyMatches("ForceDisconnectOnSSLExpiredContext")) {
    if (z.HasNoAssignment()) return "" + this.GetSocketFlag();
    SetSocketFlag(z.GetBool());
  }
  else if (z.KeyMatches("CertChainFlags")) {
    if (z.HasNoAssignment()) return "" + CertChainFlags;
    CertChainFlags = z.GetInt();
  }
  else if (z.KeyMatches("GracefullyShutDownSSL")) {
    if (z.HasNoAssignment()) return "" + socketEngine.Et();
    socketEngine.EZ(z.GetBool());
  }
  else if (z.KeyMatches("SSLAlgorithmList")) {
    if (z.HasNoAssignment()) return GetSslAlgorithmList();
    this.SetSslAlgorithmList(z.GetStringValue());
  }
  else if (z.KeyMatches("SSLSecurityFlags")) {
    if (z.HasNoAssignment()) return "" + GetSslSecurityFlags();
    SetSslSecurityFlags(z.GetInt());
  }
  else if (z.KeyMatches("CurrentNTLMUser") && z.HasNoAssignment()) {
    return ntlmAuth == null ? "" : ntlmAuth.q();
  }
  else if (z.KeyMatches("TLS12SignatureAlgorithms")) {
    if (z.HasNoAssignment()) return tls12SignatureAlgorithms;
    tls12SignatureAlgorithms = TlsProtocol.ValidateSignatureAlgorithms12(z.GetValue());
  }
  else if (z.KeyMatches("ALPNExtension")) {
    if (z.HasNoAssignment()) return alpnExtension;
    alpnExtension = z.GetValue();
  }
  else if (z.KeyMatches("SSLExtensions")) {
    if (z.HasNoAssignment()) return (StringHelper.tJ(sslExtensions) ?? "");
    sslExtensions = StringHelper.tW(z.GetValue());
  }
  else if (z.KeyMatches("AllowWeakDHKeys")) {
    if (z.HasNoAssignment()) return "" + allowWeakDhKeys;
    allowWeakDhKeys = z.GetBool();
  }
  else if (z.KeyMatches("SSLIncludeCertChain")) {
    if (z.HasNoAssignment()) return "" + GetIncludeCertChain();
    this.SetIncludeCertChain(z.GetBool());
  }
  else if (z.KeyMatches("SSLEnabledCipherSuites")) {
    if (z.HasNoAssignment()) return GetSslAlgorithmList();
    this.SetSslAlgorithmList(z.GetStringValue());
  }
  else if (z.KeyMatches("ReuseSSLSession")) {
    if (z.HasNoAssignment()) return "" + this.GetReuseSslSession();
    this.SetReuseSslSession(z.GetBool());
  }
  else if (z.KeyMatches("SSLProvider")) {
    if (z.HasNoAssignment()) return (GetSslProviderLabel() ?? "");
    SetSslProvider(z.GetValue());
  }
  else if (z.KeyMatches("SSLCipherStrength")) {
    if (z.HasNoAssignment()) return "" + GetSslCipherStrength();
    SetSslCipherStrength(z.GetInt());
  }
  else if (z.KeyMatches("SSLEnabledProtocols")) {
    if (z.HasNoAssignment()) return "" + GetSslEnabledProtocols();
    SetSslEnabledProtocols(z.GetInt());
  }
  else if (z.KeyMatches("SSLClientMode")) {
    if (z.HasNoAssignment()) return "" + GetSslClientMode();
    SetSslClientMode(z.GetBool());
  }
  else if (z.KeyMatches("UseDefaultCredentials")) {
    if (z.HasNoAssignment()) return "" + GetUseDefaultCredentials();
    SetUseDefaultCredentials(z.GetBool());
  }
  else if (z.KeyMatches("AcceptAnyServerCert")) {
    if (z.HasNoAssignment()) return "" + GetAcceptAnyServerCert();
    SetAcceptAnyServerCert(z.GetBool());
  }
  else if (z.KeyMatches("SSLEnableRenegotiation")) {
    if (z.HasNoAssignment()) return "" + this.GetSslEnableRenegotiation();
    this.SetSslEnableRenegotiation(z.GetBool());
  }
  else if (z.KeyMatches("ExtendedProtection")) {
    if (z.HasNoAssignment()) return "" + ExtendedProtection;
    ExtendedProtection = z.GetBool();
  }
  else if (z.KeyMatches("FirewallAutoDetect")) {
    // Each Firewall* key first recreates FirewallSettings if SetFirewallSettings(null) cleared it,
    // so reading or writing a key never dereferences null.
    if (FirewallSettings == null) FirewallSettings = new ProxyConfig();
    if (z.HasNoAssignment()) return "" + FirewallSettings.q();
    FirewallSettings.S(z.GetBool());
  }
  else if (z.KeyMatches("FirewallType")) {
    if (FirewallSettings == null) FirewallSettings = new ProxyConfig();
    if (z.HasNoAssignment()) return "" + FirewallSettings.F();
    FirewallSettings.e(z.GetInt());
  }
  else if (z.KeyMatches("FirewallHost")) {
    if (FirewallSettings == null) FirewallSettings = new ProxyConfig();
    if (z.HasNoAssignment()) return FirewallSettings.e();
    FirewallSettings.T(z.GetValue());
  }
  else if (z.KeyMatches("FirewallPort")) {
    if (FirewallSettings == null) FirewallSettings = new ProxyConfig();
    if (z.HasNoAssignment()) return "" + FirewallSettings.a();
    FirewallSettings.o(z.GetInt());
  }
  else if (z.KeyMatches("FirewallUser")) {
    if (FirewallSettings == null) FirewallSettings = new ProxyConfig();
    if (z.HasNoAssignment()) return FirewallSettings.J();
    FirewallSettings.K(z.GetValue());
  }
  else if (z.KeyMatches("FirewallPassword")) {
    if (FirewallSettings == null) FirewallSettings = new ProxyConfig();
    if (z.HasNoAssignment()) return FirewallSettings.G();
    FirewallSettings.y(z.GetValue());
  }
  else if (z.KeyMatches("FirewallAuthorization")) {
    if (FirewallSettings == null) FirewallSettings = new ProxyConfig();
    if (z.HasNoAssignment()) return FirewallSettings.W();
    FirewallSettings.b(z.GetValue());
  }
  else if (z.KeyMatches("CloseStreamAfterTransfer")) {
    if (z.HasNoAssignment()) return "" + CloseStreamAfterTransfer;
    CloseStreamAfterTransfer = z.GetBool();
  }
  else if (z.KeyMatches("UseSystemSSPI")) {
    if (z.HasNoAssignment()) return "" + UseSystemSSPI;
    UseSystemSSPI = z.GetBool();
  }
  else if (z.KeyMatches("KerberosSPN")) {
    if (z.HasNoAssignment()) return kerberosSpn;
    kerberosSpn = z.GetValue();
  }
  else if (z.KeyMatches("TCPKeepAlive")) {
    if (z.HasNoAssignment()) return "" + GetTcpKeepAlive();
    SetTcpKeepAlive(z.GetBool());
  }
  else if (z.KeyMatches("KeepAliveTime")) {
    if (z.HasNoAssignment()) return "" + GetKeepAliveTime();
    SetKeepAliveTime(z.GetInt());
  }
  else if (z.KeyMatches("KeepAliveInterval")) {
    if (z.HasNoAssignment()) return "" + GetKeepAliveInterval();
    SetKeepAliveInterval(z.GetInt());
  }
  else if (z.KeyMatches("LingerTime")) {
    if (z.HasNoAssignment()) return "" + GetLingerTime();
    this.SetLingerTime(z.GetInt());
  }
  else if (z.KeyMatches("Linger")) {
    if (z.HasNoAssignment()) return "" + GetLinger();
    this.SetLinger(z.GetBool());
  }
  else if (z.KeyMatches("NoLMResponseNTLMv1")) {
    if (z.HasNoAssignment()) return "" + noLmResponseNtlmV1;
    noLmResponseNtlmV1 = z.GetBool();
  }
  else if (z.KeyMatches("UseNTLMV2")) {
    if (z.HasNoAssignment()) return "" + this.GetUseNtlmV2();
    SetUseNtlmV2(z.GetBool());
  }
  else if (z.KeyMatches("KerberosKDC")) {
    if (z.HasNoAssignment()) return KerberosKDC;
    KerberosKDC = z.GetValue();
  }
  else if ((z.KeyMatches("KerberosLog") || z.KeyMatches("NegotiateLog")) && z.HasNoAssignment()) {
    // Returns NTLM info only once an exchange has created ntlmAuth; otherwise the method ends with
    // "".
    if (ntlmAuth != null) return ntlmAuth.I();
  }
  else if (z.KeyMatches("HTTPErrorEncoding")) {
    if (z.HasNoAssignment()) return httpErrorEncoding;
    httpErrorEncoding = z.GetValue();
  }
  else if (z.KeyMatches("ConnectionTimeout")) {
    if (z.HasNoAssignment()) return "" + connectionTimeout;
    connectionTimeout = z.GetInt();
  }
  else if (z.KeyMatches("CACertFilePaths")) {
    if (z.HasNoAssignment()) return (caCertFilePaths ?? "");
    caCertFilePaths = z.GetStringValue();
  }
  else if (z.KeyMatches("TLS13SignatureAlgorithms")) {
    if (z.HasNoAssignment()) return tls13SignatureAlgorithms;
    tls13SignatureAlgorithms = TlsProtocol.ValidateSignatureAlgorithms13(z.GetValue());
  }
  else if (z.KeyMatches("TLS13KeyShareGroups")) {
    if (z.HasNoAssignment()) return tls13KeyShareGroups;
    tls13KeyShareGroups = TlsProtocol.ValidateSupportedGroups(z.GetValue(), true);
  }
  else if (z.KeyMatches("TLS13SupportedGroups")) {
    if (z.HasNoAssignment()) return tls13SupportedGroups;
    tls13SupportedGroups = TlsProtocol.ValidateSupportedGroups(z.GetValue(), true);
  }
  else if (z.KeyMatches("TLS12SupportedGroups")) {
    if (z.HasNoAssignment()) return tls12SupportedGroups;
    tls12SupportedGroups = TlsProtocol.ValidateSupportedGroups(z.GetValue(), false);
  }
  else if (z.KeyMatches("LogSSLPackets")) {
    if (z.HasNoAssignment()) return "" + logSslPackets;
    logSslPackets = z.GetBool();
  }
  else if (z.KeyMatches("ProxyExceptionsList")) {
    if (z.HasNoAssignment()) return this.GetProxyExceptionsList();
    this.SetProxyExceptionsList(z.GetStringValue());
  }
  else if (z.KeyMatches("MaskSensitive")) {
    if (z.HasNoAssignment()) return "" + GetMaskSensitive();
    this.SetMaskSensitive(z.GetBool());
  }
  else if (z.KeyMatches("AllowPlatformAES")) {
    if (z.HasNoAssignment()) return "" + allowPlatformAes;
    allowPlatformAes = z.GetBool();
  }
  else if (z.KeyMatches("ReduceMemoryAllocation")) {
    if (z.HasNoAssignment()) return "" + ReduceMemoryAllocation;
    ReduceMemoryAllocation = z.GetBool();
  }
  else if (z.KeyMatches("CACerts") || z.KeyMatches("SSLCACerts")) {
    if (z.HasNoAssignment()) return caCerts;
    caCerts = z.GetStringValue();
  }
  else if (z.KeyMatches("SSLServerCACerts")) {
    if (z.HasNoAssignment()) return serverCaCerts;
    serverCaCerts = z.GetStringValue();
  }
  else if (z.KeyMatches("CheckCRL") || z.KeyMatches("SSLCheckCRL")) {
    if (z.HasNoAssignment()) return "" + checkCrl;
    checkCrl = z.GetBool();
  }
  else if (z.KeyMatches("RemoteHostIP") && z.HasNoAssignment()) {
    return this.GetRemoteHostIp();
  }
  else {
    return base.GetConfigValue(z);
  }
  return "";
  }
  internal bool GetSocketFlag() {
  bool z = socketEngine.Ej();
  return z;
  }
  internal void SetSocketFlag(bool z) {
  socketEngine.Rf(z);
  }
  public virtual void SetConnectionTimeout(int z) {
  connectionTimeout = z;
  }
  public virtual int GetConnectionTimeout() {
  int z = connectionTimeout;
  return z;
  }
  public void SetUseNtlmV2(bool z) {
  useNtlmV2 = z;
  }
  public bool GetUseNtlmV2() {
  bool z = useNtlmV2;
  return z;
  }
  public void SetSocketBoolOption(bool z) {
  socketEngine.EO(z);
  }
  public bool GetSocketFlagValue() {
  bool z = socketEngine.Qg();
  return z;
  }
  public void SetSocketIntOption(int z) {
  socketEngine.Ek(z);
  }
  public string GetHttpErrorEncoding() {
  string z = httpErrorEncoding;
  return z;
  }
  public void SetMaskSensitive(bool z) {
  maskSensitive = z;
  }
  public virtual bool GetMaskSensitive() {
  bool z = maskSensitive;
  return z;
  }
  /// <summary>
  /// Runs the dispatcher's F step here only when base.m is null; otherwise the thread held in
  /// base.m does it in OnTimeoutTick.
  /// </summary>
  internal override void OnConnectionReset() {
  base.OnConnectionReset();
  if (base.m == null) {
    eventDispatcher.F();
  }
  }
  /// <summary>
  /// Beyond the base tick, ends a live connection once cvy + cvx * base.f is at or before the
  /// current Unix time in milliseconds. For example cvy 1,000,000, cvx 30 and base.f 1000 give
  /// 1,030,000, so at time 1,031,000 remaining is -1000 and ConnectCore(false, false) disconnects.
  /// </summary>
  internal override void OnTimeoutTick(int z) {
  try {
    base.OnTimeoutTick(z);
    if (cvx > 0 && cvy > 0L && IsConnected()) {
      long remaining = cvy + cvx * base.f - HelperUtilities.UnixTimeMillisNow();
      if (remaining <= 0L) {
        ConnectCore(false, false);
      }
    }
  }
  finally {
    // The finally block runs only on the thread held in base.m; it calls socketEngine.EE under the
    // lock and then lets the dispatcher work, even when the tick threw.
    if ((object)ArrayCopier.h() == (object)base.m) {
      lock (base.V) {
        socketEngine.EE();
      }
      eventDispatcher.F();
      ((CryptoSettingsBase)this).M();
    }
  }
  }
  /// <summary>
  /// Loops in steps of 20 with a budget of this.v() * base.f, so v() 2 and f 1000 give 100 passes.
  /// It keeps going while connected or while FirewallSettings.S() holds, and on the base.m thread
  /// it also calls socketEngine.EE and the dispatcher on each pass.
  /// </summary>
  protected internal void WaitForPendingData() {
  int z = this.v() * base.f;
  while (z > 0 && (IsConnected() || (FirewallSettings != null && FirewallSettings.S()))) {
    lock (base.V) {
      ArrayCopier.W(base.V, 20);
    }
    z -= 20;
    if ((object)ArrayCopier.h() == (object)base.m) {
      lock (base.V) {
        socketEngine.EE();
      }
      eventDispatcher.F();
    }
  }
  }
  public bool GetCloseStreamAfterTransfer() {
  bool z = CloseStreamAfterTransfer;
  return z;
  }
  public bool GetKeepOpen() {
  bool z = singleLineMode;
  return z;
  }
  /// <summary>
  /// Turning single-line mode on also stops receiving while pauseRecvInSingleLine is set. The
  /// engine only gets the change while connected; otherwise the setting is passed on later by
  /// RestoreLineSettings.
  /// </summary>
  public void SetKeepOpen(bool z) {
  lock (base.V) {
    singleLineMode = z;
    if (z && pauseRecvInSingleLine) {
      this.SetRecvEnabled(false);
    }
    if (connectionState == 2) {
      socketEngine.Eu(z);
    }
  }
  }
  /// <summary>
  /// Allowed only in states 0 or 3, because the flag decides which SOCKS5 command the next
  /// handshake sends.
  /// </summary>
  public void SetFirewallListener(bool z) {
  lock (base.V) {
    if (connectionState == 0 || connectionState == 3) {
      firewallListener = z;
    }
    else {
      throw new CryptoException(211, "Action impossible in control's present state.");
    }
  }
  }
  public bool GetFirewallListener() {
  bool z = firewallListener;
  return z;
  }
  public void SetProxyExceptionsList(string z) {
  proxyExceptionsList = z;
  }
  public string GetProxyExceptionsList() {
  string z = proxyExceptionsList;
  return z;
  }
  public virtual string GetKerberosSpn() {
  string z = kerberosSpn;
  return z;
  }
  /// <summary>
  /// Returns the flag of the provider now selected by e(), so the same key can hold different
  /// values for the internal and platform paths.
  /// </summary>
  public bool GetIncludeCertChain() {
  bool z = (((CryptoSettingsBase)this).e() ? includeCertChainInternal : includeCertChainPlatform);
  return z;
  }
  public void SetIncludeCertChain(bool z) {
  if (((CryptoSettingsBase)this).e()) {
    includeCertChainInternal = z;
  }
  else {
    includeCertChainPlatform = z;
  }
  }
  public bool GetReuseSslSession() {
  bool z = reuseSslSession;
  return z;
  }
  public void SetReuseSslSession(bool z) {
  reuseSslSession = z;
  }
  /// <summary>
  /// Refused while connecting or connected (states 1 and 2). OnSslModeChanged runs only when the
  /// value really changes.
  /// </summary>
  public void SetSslMode(int z) {
  lock (base.V) {
    if (connectionState == 1 || connectionState == 2) {
      throw new CryptoException(212, "Action impossible while connected.");
    }
    if (z != sslMode) {
      sslMode = z;
      OnSslModeChanged();
    }
  }
  }
  public int GetSslMode() {
  int z = sslMode;
  return z;
  }
  public bool IsSslModeSet() {
  bool z = (sslMode != 3);
  return z;
  }
  /// <summary>
  /// Called by ConnectCore at each connect, so a mode change takes effect at the next connection;
  /// mode 0 becomes 1, so it negotiates at once.
  /// </summary>
  internal virtual void SyncSslInitMode() {
  SslInitMode = ((sslMode == 0) ? 1 : sslMode);
  }
  public bool GetSslClientMode() {
  bool z = sslClientMode;
  return z;
  }
  public void SetSslClientMode(bool z) {
  sslClientMode = z;
  }
  public bool GetSslEnableRenegotiation() {
  bool z = sslEnableRenegotiation;
  return z;
  }
  public void SetSslEnableRenegotiation(bool z) {
  sslEnableRenegotiation = z;
  }
  public bool GetUseDefaultCredentials() {
  bool z = useDefaultCredentials;
  return z;
  }
  public void SetUseDefaultCredentials(bool z) {
  useDefaultCredentials = z;
  }
  public void SetClientCertificate(ChainCertEntry z) {
  clientCertificate = z;
  }
  public ChainCertEntry GetClientCertificate() {
  ChainCertEntry z = clientCertificate;
  return z;
  }
  public ChainCertEntry GetSslCert() {
  ChainCertEntry z = SslCert;
  return z;
  }
  /// <summary>
  /// Null clears the certificate without checks. A non-null certificate must pass z.Or() and must
  /// not pass z.HG(), and when CryptoSettingsBase.cvr is set z.Hb() must not be IntPtr.Zero; each
  /// failure has its own CryptoException code.
  /// </summary>
  public void SetSslCert(ChainCertEntry z) {
  if (z != null) {
    if (!z.Or()) {
      throw new CryptoException(223, "SSLCert must have a private key.");
    }
    if (z.HG()) {
      throw new CryptoException(702, "PKCS11 certificates are not yet supported for this operation.");
    }
    if (CryptoSettingsBase.cvr && z.Hb() == System.IntPtr.Zero) {
      throw new CryptoException(281, "SSLCert must have an X509 certificate.");
    }
  }
  SslCert = z;
  }
  public void SetSslProviderName(string z) {
  lock (base.V) {
    SSLProvider = StringHelper.n(z);
  }
  }
  /// <summary>
  /// "*" is the default and maps to a fixed provider label; any other stored name is returned as it
  /// is.
  /// </summary>
  public string GetSslProviderName() {
  string z;
  if (SSLProvider.Equals("*")) {
    z = "Microsoft Unified Security Protocol Provider";
  }
  else {
    z = SSLProvider;
  }
  return z;
  }
  /// <summary>
  /// "Internal" clears the static CryptoSettingsBase.cvr, which is shared by every instance;
  /// "InternalThisInstance" calls base.y(true) instead. Any other name sets cvr and stores the name
  /// under the lock.
  /// </summary>
  public void SetSslProvider(string z) {
  lock (base.V) {
    if (StringHelper.CK(z, "Internal")) {
      CryptoSettingsBase.cvr = false;
      return;
    }
    if (StringHelper.CK(z, "InternalThisInstance")) {
      base.y(true);
      return;
    }
    CryptoSettingsBase.cvr = true;
    this.SetSslProviderName(z);
  }
  }
  /// <summary>
  /// Reports "Internal" whenever e() selects the internal path, whatever SSLProvider holds.
  /// </summary>
  public string GetSslProviderLabel() {
  string z;
  if (((CryptoSettingsBase)this).e()) {
    z = "Internal";
  }
  else {
    z = GetSslProviderName();
  }
  return z;
  }
  public void SetAcceptAnyServerCert(bool z) {
  acceptAnyServerCert = z;
  }
  public bool GetAcceptAnyServerCert() {
  bool z = acceptAnyServerCert;
  return z;
  }
  public virtual void OnSslEvent(bool z) {
  }
  public virtual bool HasClientCertificate() {
  bool z = false;
  return z;
  }
  public ChainCertEntry GetLastCertificate() {
  ChainCertEntry z = lastServerCertificate;
  return z;
  }
  public void SetSslCipherStrength(int z) {
  SSLCipherStrength = z;
  }
  public int GetSslCipherStrength() {
  int z = SSLCipherStrength;
  return z;
  }
  public string GetSslAlgorithmList() {
  string z = SSLAlgorithmList;
  return z;
  }
  public void SetSslAlgorithmList(string z) {
  SSLAlgorithmList = z;
  }
  /// <summary>
  /// Bit 2 of cvt tracks whether both bits of 12288 (4096 and 8192) are set. The default 4032 gives
  /// 4032 &amp; 12288 = 0, so bit 2 is cleared; 16320 (4032 | 12288) sets it.
  /// </summary>
  public void SetSslEnabledProtocols(int z) {
  if ((z & 12288) == 12288) {
    cvt |= 2;
  }
  else {
    cvt &= ~2;
  }
  SSLEnabledProtocols = z;
  }
  public int GetSslEnabledProtocols() {
  int z = SSLEnabledProtocols;
  return z;
  }
  public void SetSslSecurityFlags(int z) {
  SSLSecurityFlags = z;
  }
  public int GetSslSecurityFlags() {
  int z = SSLSecurityFlags;
  return z;
  }
  /// <summary>
  /// Any exception from the CFLib call, including a failed load, is reported as false so the caller
  /// can fall back to other proxy detection.
  /// </summary>
  public static bool IsCfLibAvailable() {
  try {
    return nsoftware.Sys.Internal.Public.CFLib.IsCFAvailable();
  }
  catch (System.Exception) {
    return false;
  }
  }
  /// <summary>
  /// Errors are swallowed, so on failure ab and ad keep whatever the caller put in;
  /// DetectSystemProxy relies on its "" and -1 values to spot this.
  /// </summary>
  public static void GetMacProxy(string z, ref string ab, ref int ad) {
  try {
    nsoftware.Sys.Internal.Public.CFLib.GetMacProxy(z, ref ab, ref ad);
  }
  catch (System.Exception) {
  }
  }
  public static bool TranslateCipherName(string z, ref uint ab) {
  bool ad = nsoftware.Sys.Internal.Public.CertLib.TransCipherName(z, ref ab);
  return ad;
  }
  /// <summary>
  /// Allowed only in state 0, so an existing or closing connection is never replaced.
  /// </summary>
  public virtual void BindSocket(System.Net.Sockets.Socket z) {
  lock (base.V) {
    if (connectionState != 0) {
      throw new CryptoException(211, "Action impossible in control's present state.");
    }
    socketEngine.QP(z);
  }
  }
  public virtual void Connect(string z, int ab) {
  SetRemoteHost(z);
  this.SetRemotePort(ab);
  this.StartConnection(true);
  }
  public virtual void Disconnect() {
  this.StartConnection(false);
  }
  /// <summary>
  /// Requires state 2. It clears ReadyReply, sets the length and encoding that OnDataReceived uses,
  /// turns receiving on, and then calls ee() until OnDataReceived fills ReadyReply. A dropped
  /// connection throws the stored error, or 32000 if none was stored. The length and encoding are
  /// only cleared on success.
  /// </summary>
  internal string SendAndWaitReply(int z, string ab) {
  if (connectionState != 2) {
    throw new CryptoException(1117, "Action impossible while not connected.");
  }
  expectedReplyLength = z;
  replyEncoding = ab;
  ReadyReply = null;
  receiveBuffer.e();
  receiveBuffer.q(base.B.F());
  this.SetRecvEnabled(true);
  while (ReadyReply == null) {
    if (!IsConnected()) {
      throw (((CryptoSettingsBase)this).j == null ? new CryptoException(32000, "Connection closed.") : ((CryptoSettingsBase)this).j);
    }
    this.ee();
  }
  expectedReplyLength = 0;
  replyEncoding = null;
  string ad = ReadyReply;
  return ad;
  }
  public virtual void SendBytes(byte[] z) {
  this.SendIfNotEmpty(z);
  }
  public virtual ProxyConfig GetFirewallSettings() {
  ProxyConfig z = FirewallSettings;
  return z;
  }
  /// <summary>
  /// Allowed only in states 0 or 3. A clone is stored when possible, so later changes to the
  /// caller's object do not touch this connection; if cloning throws, the object itself is stored.
  /// J(false) is called on the stored settings.
  /// </summary>
  public virtual void SetFirewallSettings(ProxyConfig z) {
  lock (base.V) {
    if (connectionState == 0 || connectionState == 3) {
      if (z == null) {
        FirewallSettings = null;
      }
      else {
        try {
          FirewallSettings = (ProxyConfig)z.Clone();
        }
        catch (System.Exception) {
          FirewallSettings = z;
        }
        FirewallSettings.J(false);
      }
    }
    else {
      throw new CryptoException(211, "Action impossible in control's present state.");
    }
  }
  }
  public byte[] GetFirewallData() {
  byte[] z = firewallData;
  return z;
  }
  /// <summary>
  /// Copies ad bytes starting at offset ab into a new array, for example (data, 4, 10) keeps bytes
  /// 4 to 13. Null resets to CryptoSettingsBase.L. Only allowed while idle or disconnecting, since
  /// the proxy request that sends these bytes has not started yet.
  /// </summary>
  public void SetFirewallData(byte[] z, int ab, int ad) {
  lock (base.V) {
    if (connectionState == 0 || connectionState == 3) {
      if (z != null) {
        firewallData = new byte[ad];
        HelperUtilities.CopyIfNonEmpty(z, ab, firewallData, 0, ad);
      }
      else {
        firewallData = CryptoSettingsBase.L;
      }
    }
    else {
      throw new CryptoException(211, "Action impossible in control's present state.");
    }
  }
  }
  public void SetFirewallDataFromBytes(byte[] z) {
  this.SetFirewallData(z, 0, (z == null ? 0 : z.Length));
  }
  public virtual void SetLocalHost(string z) {
  lock (base.V) {
    if (connectionState == 0 || connectionState == 3) {
      LocalHost = z;
      socketEngine.QX(StringHelper.n(z));
    }
    else {
      string ab = "Cannot change the LocalHost at this time. A connection is in progress.";
      throw new CryptoException(107, ab);
    }
  }
  }
  /// <summary>
  /// While connected and LocalHost holds a value, such as the address a SOCKS5 BIND reported, that
  /// value is returned; otherwise the engine's value is.
  /// </summary>
  public virtual string GetLocalHost() {
  string z;
  lock (base.V) {
    z = (connectionState == 2 && LocalHost.Length > 0 ? LocalHost : socketEngine.QY());
  }
  return z;
  }
  public virtual void SetLocalPort(int z) {
  lock (base.V) {
    if (connectionState == 0 || connectionState == 3) {
      socketEngine.QZ(z);
    }
    else {
      string ab = "Cannot change the LocalPort at this time. A connection is in progress.";
      throw new CryptoException(106, ab);
    }
  }
  }
  public virtual int GetLocalPort() {
  int z;
  lock (base.V) {
    z = (connectionState == 2 && LocalPort != 0 ? LocalPort : socketEngine.QN());
  }
  return z;
  }
  public virtual void SetRemoteHost(string z) {
  lock (base.V) {
    if (connectionState == 0 || connectionState == 3) {
      remoteHost = StringHelper.n(z);
    }
    else {
      string ab = "Cannot change the RemoteHost at this time. A connection is in progress.";
      throw new CryptoException(101, ab);
    }
  }
  }
  public string GetRemoteHost() {
  string z = remoteHost;
  return z;
  }
  /// <summary>
  /// Any failure, or a missing engine, gives "" instead of an exception.
  /// </summary>
  public string GetRemoteHostIp() {
  try {
    if (socketEngine != null) {
      return socketEngine.Qt();
    }
  }
  catch (System.Exception) {
  }
  return "";
  }
  public void SetRemotePort(int z) {
  lock (base.V) {
    if (connectionState == 0 || connectionState == 3) {
      remotePort = z;
    }
    else {
      string ab = "Cannot change the RemotePort at this time. A connection is in progress.";
      throw new CryptoException(100, ab);
    }
  }
  }
  public virtual int GetRemotePort() {
  int z = remotePort;
  return z;
  }
  internal override void ResetSslStage() {
  base.ResetSslStage();
  SslStage = 0;
  }
  /// <summary>
  /// ab is true when base.g is positive, or when connecting with a positive connectionTimeout, and
  /// it makes ConnectCore wait for the result. ad also requires base.X to be 0 and marks this call
  /// as the one that started the timeout; the finally block resets base.X and calls
  /// OnConnectionReset when base.C is set.
  /// </summary>
  public virtual void StartConnection(bool z) {
  lock (base.V) {
    bool ab = ((base.g > 0) || (z && connectionTimeout > 0));
    bool ad = (ab && base.X == 0L);
    if (z) {
      if (connectionState == 1) {
        throw new CryptoException(1105, "Already connecting. If you want to reconnect, close the current connection first.");
      }
      if (connectionState == 2) {
        throw new CryptoException(104, "Already connected. If you want to reconnect, close the current connection first.");
      }
      if (ad) {
        ResetSslStage();
      }
      else {
        SslStage = 0;
      }
    }
    try {
      ConnectCore(z, ab);
    }
    finally {
      if (ad) {
        base.X = 0L;
        if (base.C) {
          OnConnectionReset();
        }
      }
    }
  }
  }
  /// <summary>
  /// z chooses connect or disconnect; ab makes the call wait. For a waiting connect,
  /// connectionTimeout takes the place of base.g only for this call and is restored in finally;
  /// base.X is restored only when base.a is set.
  /// </summary>
  internal virtual void ConnectCore(bool z, bool ab) {
  int savedTimeout = base.g;
  long savedDeadline = base.X;
  bool restoreTimeout = false;
  if (z && ab) {
    if (connectionTimeout > 0) {
      base.g = connectionTimeout;
      restoreTimeout = true;
    }
    if (base.g > 0) {
      ResetSslStage();
    }
  }
  else if (!z && ab && base.g > 0) {
    r();
  }
  try {
    if (z) {
      SyncSslInitMode();
      // Proxy auto-detection runs only before a connection exists. When ProxySettings.e reports
      // that the target needs no proxy, the type is set to 0 so no proxy is used.
      if (!IsConnected() && FirewallSettings != null && FirewallSettings.q()) {
        if (!ProxySettings.e(remoteHost, remotePort, null)) {
          DetectSystemProxy();
        }
        else {
          FirewallSettings.e(0);
        }
      }
      // Targets matched by the exceptions list turn the proxy off for this connection through
      // U(false); HasFirewall then returns false.
      bool bypassProxy = ProxySettings.o(this.GetProxyExceptionsList(), remoteHost, remotePort, null);
      if (FirewallSettings != null) {
        FirewallSettings.U(!bypassProxy);
      }
      // The engine connects to the proxy's host and port when a proxy applies, otherwise to the
      // target; the target is only sent later inside the proxy request.
      if (HasFirewall()) {
        socketEngine.Ef(FirewallSettings.e());
        socketEngine.EA(FirewallSettings.a());
      }
      else {
        socketEngine.Ef(remoteHost);
        socketEngine.EA(remotePort);
      }
      negotiatedInfo = "";
      // State 1 and proxyStage 0 must be set before the engine starts, because its callbacks check
      // them.
      connectionState = 1;
      proxyStage = 0;
      receiveBuffer.e();
      r((System.Exception)null);
      socketEngine.RD(true);
    }
    else {
      // Disconnecting when already idle only asks the engine to close and leaves the state as it
      // is.
      if (connectionState == 0) {
        socketEngine.kw(false, false);
        return;
      }
      connectionState = 3;
    }
    connectMode = (ab ? 1 : 2);
    int startState = connectionState;
    // If the engine refuses to start, the state falls back to 0 so the next Connect is not refused
    // as "already connecting".
    try {
      socketEngine.kw(z, ab);
    }
    catch (CryptoException) {
      connectionState = 0;
      throw;
    }
    // In waiting mode, keeps pumping ee() until a callback changes connectionState, and also while
    // a TLS negotiation is running. An error here closes the engine before it is rethrown.
    if (connectMode == 1) {
      while (startState == connectionState || sslNegotiating) {
        try {
          this.ee();
        }
        catch (CryptoException) {
          connectionState = 0;
          socketEngine.kw(false, false);
          throw;
        }
      }
    }
  }
  finally {
    if (restoreTimeout) {
      base.g = savedTimeout;
      if (base.a) {
        base.X = savedDeadline;
      }
    }
  }
  }
  /// <summary>
  /// On systems where CryptoSettingsBase.S() holds and CFLib loads, it first asks for the proxy of
  /// an https URL (type 1, HTTP CONNECT) and then for a socks URL (type 3, SOCKS5). Otherwise it
  /// reads a ";" separated list of proxy entries from ProxySettings.
  /// </summary>
  void DetectSystemProxy() {
  if (CryptoSettingsBase.S() && IsCfLibAvailable()) {
    string host = "";
    int port = -1;
    GetMacProxy("https://" + remoteHost, ref host, ref port);
    if (host.Length > 0 && port > -1) {
      FirewallSettings.T(host);
      FirewallSettings.o(port);
      FirewallSettings.e(1);
      return;
    }
    GetMacProxy("socks://" + remoteHost + ":" + remotePort, ref host, ref port);
    if (host.Length > 0 && port > -1) {
      FirewallSettings.T(host);
      FirewallSettings.o(port);
      FirewallSettings.e(3);
      return;
    }
  }
  if (ProxySettings.Lq(RaiseProxyReadErrors)) {
    StringTokenizer2 tokens = new StringTokenizer2(ProxySettings.La(RaiseProxyReadErrors), ";");
    string socksHost = "";
    string httpsHost = "";
    int socksPort = -1;
    int httpsPort = -1;
    while (tokens.HasMoreTokens()) {
      string entry = tokens.NextToken();
      int equalsAt = entry.IndexOf("=");
      int colonAt = entry.IndexOf(":");
      // Only entries that start with "socks=" or "https=" and have both '=' and ':' count; others
      // such as "http=" are ignored. For "https=proxy:8080", equalsAt is 5 and colonAt is 11; the
      // part after the colon is trimmed and parsed with int.Parse, so text that is not a number
      // throws FormatException out of this method.
      if (equalsAt > -1 && colonAt > -1 && entry.StartsWith("socks=")) {
        socksHost = StringHelper.J(entry, equalsAt + 1, colonAt);
        socksPort = int.Parse(StringHelper.Cb(entry, colonAt + 1).Trim());
      }
      else if (equalsAt > -1 && colonAt > -1 && entry.StartsWith("https=")) {
        httpsHost = StringHelper.J(entry, equalsAt + 1, colonAt);
        httpsPort = int.Parse(StringHelper.Cb(entry, colonAt + 1).Trim());
      }
    }
    // An https entry wins over a socks entry when the list has both.
    if (httpsHost.Length > 0 && httpsPort > -1) {
      FirewallSettings.T(httpsHost);
      FirewallSettings.o(httpsPort);
      FirewallSettings.e(1);
    }
    else if (socksHost.Length > 0 && socksPort > -1) {
      FirewallSettings.T(socksHost);
      FirewallSettings.o(socksPort);
      FirewallSettings.e(3);
    }
  }
  }
  public void SetPauseFlag(bool z) {
  pauseFlag = z;
  }
  public virtual bool IsConnected() {
  bool z = (connectionState == 2);
  return z;
  }
  /// <summary>
  /// The flag is always stored, but it reaches the engine only while connected. StartSslIfNeeded
  /// passes the stored value to the engine once the connection is up.
  /// </summary>
  public virtual void SetRecvEnabled(bool z) {
  lock (base.V) {
    recvEnabled = z;
    if (connectionState == 2) {
      socketEngine.RD(z);
    }
  }
  }
  public bool GetRecvEnabled() {
  bool z = recvEnabled;
  return z;
  }
  public void SetInputBuffer(byte[] z) {
  lock (base.V) {
    inputBuffer = StringHelper.J(z);
    if (connectionState == 2) {
      socketEngine.Ec(inputBuffer);
    }
  }
  }
  public byte[] GetInputBuffer() {
  byte[] z = inputBuffer;
  return z;
  }
  /// <summary>
  /// bytesSent starts from 0 so GetPendingBytes can report progress during the transfer. Failures
  /// to open the file become error 303.
  /// </summary>
  public virtual void SendFile(string z) {
  try {
    sendingFile = true;
    bytesSent = 0;
    SendStream((IStreamSource)(object)new BufferedReadStream((System.IO.Stream)(object)new FileInput(z)), true);
  }
  catch (System.IO.IOException ab) {
    string ad = "Could not open file: " + CryptoException.W(ab);
    throw new CryptoException(303, ad);
  }
  }
  /// <summary>
  /// Refuses to run when the engine is not blocking and v() is 0. Each read fills a buffer of the
  /// configured output size, or 65536 bytes when that is 0, and is sent under the lock. When ab is
  /// set, z.ji() runs in finally and its IOException is ignored.
  /// </summary>
  public virtual void SendStream(IStreamSource z, bool ab) {
  try {
    try {
      if (!socketEngine.QR() && this.v() == 0) {
        throw new CryptoException(702, "This operation cannot be performed in a non-blocking manner.");
      }
      bool ad = (base.g > 0 && base.X == 0L);
      if (ad) {
        ResetSslStage();
      }
      try {
        byte[] af = new byte[GetOutBufferSize() == 0 ? 1024 * 64 : GetOutBufferSize()];
        int aj;
        while ((aj = z.wD(af, 0, af.Length)) > 0) {
          lock (base.V) {
            SendChunked(af, 0, aj, 1);
            if (sendingFile) {
              bytesSent += aj;
            }
          }
        }
      }
      finally {
        if (ad) {
          base.X = 0L;
          if (base.C) {
            OnConnectionReset();
          }
        }
      }
    }
    catch (System.IO.IOException be) {
      throw new CryptoException(305, "Cannot read from stream: " + CryptoException.W(be));
    }
  }
  finally {
    try {
      if (ab && z != null) {
        z.ji();
      }
    }
    catch (System.IO.IOException) {
    }
  }
  }
  public virtual void SetCustomStream(IStreamSource z) {
  customStream = z;
  }
  /// <summary>
  /// Disconnects without waiting and ignores CryptoException, for callers that must go on even when
  /// the close fails.
  /// </summary>
  protected internal virtual void TryDisconnect() {
  try {
    ConnectCore(false, false);
  }
  catch (CryptoException) {
  }
  }
  public void SendIfNotEmpty(byte[] z) {
  if (z != null && z.Length != 0) {
    SendData(z, 0, z.Length);
  }
  }
  /// <summary>
  /// A null array or ad of 0 does nothing, not even the state check; otherwise the call must be
  /// made while connected. The timeout handling matches StartConnection's.
  /// </summary>
  public virtual void SendData(byte[] z, int ab, int ad) {
  sendingFile = false;
  if (z != null && ad != 0) {
    lock (base.V) {
      if (connectionState != 2) {
        throw new CryptoException(1117, "Action impossible while not connected.");
      }
      bool af = (base.g > 0 && base.X == 0L);
      if (af) {
        ResetSslStage();
      }
      try {
        socketEngine.wN(z, ab, ad);
      }
      finally {
        if (af) {
          base.X = 0L;
          if (base.C) {
            OnConnectionReset();
          }
        }
      }
    }
  }
  }
  /// <summary>
  /// Sends ad bytes from offset ab in pieces of at most aj, checking the state before each piece.
  /// For example 150,000 bytes with aj 65536 go out as 65536, 65536 and 18928.
  /// </summary>
  internal void SendChunks(byte[] z, int ab, int ad, int af, int aj) {
  lock (base.V) {
    while (ad > 0) {
      if (connectionState != 2) {
        throw new CryptoException(1117, "Action impossible while not connected.");
      }
      int ak = (ad > aj ? aj : ad);
      socketEngine.AP(z, ab, ak, af);
      ab += ak;
      ad -= ak;
    }
  }
  }
  internal virtual void SendRaw(byte[] z, int ab) {
  this.SendChunks(z, 0, z.Length, ab, 1024 * 64);
  }
  internal void SendChunked(byte[] z, int ab, int ad, int af) {
  this.SendChunks(z, ab, ad, af, 1024 * 64);
  }
  /// <summary>
  /// Returns 0 when not connected or when v() is not 0; during SendFile it returns the bytes sent
  /// so far, otherwise the engine's count.
  /// </summary>
  public virtual int GetPendingBytes() {
  lock (base.V) {
    if (connectionState != 2) {
      return 0;
    }
    if (sendingFile) {
      return bytesSent;
    }
    if (this.v() != 0) {
      return 0;
    }
    return socketEngine.ER();
  }
  }
  public virtual bool IsProxyEstablished() {
  bool z = ProxyEstablished;
  return z;
  }
  public void SetMaxLineLength(int z) {
  lock (base.V) {
    maxLineLength = z;
    socketEngine.EH(z);
  }
  }
  public int GetMaxLineLength() {
  int z = maxLineLength;
  return z;
  }
  public bool GetHttpPolicyFileMethod() {
  bool z = socketEngine.Ef();
  return z;
  }
  public void SetHttpPolicyFileMethod(bool z) {
  lock (base.V) {
    socketEngine.Em(z);
  }
  }
  public void SetLinger(bool z) {
  lock (base.V) {
    socketEngine.EY(z);
  }
  }
  public bool GetLinger() {
  bool z = socketEngine.EA();
  return z;
  }
  public void SetLingerTime(int z) {
  lock (base.V) {
    socketEngine.EN(z);
  }
  }
  public int GetLingerTime() {
  int z = socketEngine.ED();
  return z;
  }
  public void SetTcpNoDelay(bool z) {
  lock (base.V) {
    socketEngine.Ej(z);
  }
  }
  public bool GetTcpNoDelay() {
  bool z = socketEngine.EB();
  return z;
  }
  public virtual void SetTcpKeepAlive(bool z) {
  lock (base.V) {
    socketEngine.EQ(z);
  }
  }
  public virtual bool GetTcpKeepAlive() {
  bool z = socketEngine.EL();
  return z;
  }
  public void SetKeepAliveTime(int z) {
  lock (base.V) {
    socketEngine.EE(z);
  }
  }
  public int GetKeepAliveTime() {
  int z = socketEngine.Ei();
  return z;
  }
  public virtual void SetKeepAliveInterval(int z) {
  lock (base.V) {
    socketEngine.ER(z);
  }
  }
  public virtual int GetKeepAliveInterval() {
  int z = socketEngine.EO();
  return z;
  }
  public virtual void SetInBufferSize(int z) {
  lock (base.V) {
    socketEngine.Es(z);
  }
  }
  public int GetInBufferSize() {
  int z = socketEngine.Ek();
  return z;
  }
  public virtual void SetOutBufferSize(int z) {
  lock (base.V) {
    socketEngine.EV(z);
  }
  }
  public int GetOutBufferSize() {
  int z = socketEngine.Eu();
  return z;
  }
  internal void SetMaxTransferRate(long z) {
  lock (base.V) {
    socketEngine.EB(z);
  }
  }
  internal long GetMaxTransferRate() {
  long z = socketEngine.Qs();
  return z;
  }
  /// <summary>
  /// Passes any positive mode to the engine as blocking.
  /// </summary>
  public override void SetBlockingMode(int z) {
  base.SetBlockingMode(z);
  socketEngine.Ew((z > 0));
  }
  /// <summary>
  /// A proxy counts only when a type is set and FirewallSettings.y() holds; ConnectCore changes the
  /// latter per target through the exceptions list.
  /// </summary>
  public bool HasFirewall() {
  bool z = (FirewallSettings != null && FirewallSettings.F() != 0 && FirewallSettings.y());
  return z;
  }
  string GetUserAgentHeader() {
  string z = FirewallSettings.K();
  string ab;
  if (!StringHelper.nn(z)) {
    ab = "User-Agent: " + z + "\r\n";
  }
  else {
    ab = "";
  }
  return ab;
  }
  /// <summary>
  /// Sends the CONNECT line, an optional Basic Proxy-Authorization header built from the
  /// FirewallAuthorization value, and an optional User-Agent, then any FirewallData bytes, and
  /// finally CryptoSettingsBase.f. proxyStage is not used for this proxy type.
  /// </summary>
  void SendHttpConnect() {
  string z = "CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\n";
  string ab = FirewallSettings.W();
  if (ab.Length > 0) {
    z = z + "Proxy-Authorization: Basic " + ab + "\r\n";
  }
  z += GetUserAgentHeader();
  SendToSocket(StringHelper.ta(z));
  if (firewallData.Length > 0) {
    SendToSocket(firewallData);
  }
  SendToSocket(CryptoSettingsBase.f);
  }
  /// <summary>
  /// While firewallReply is null, fragments build up in proxyReplyBuffer until a call with ab set,
  /// when the whole buffer becomes the status line with one trailing byte 13 dropped. After that, a
  /// call with ab set whose data is empty or starts with 13 checks the stored status line.
  /// </summary>
  void HandleHttpProxyReply(byte[] z, bool ab) {
  int ad = z.Length;
  if (firewallReply == null) {
    if (ab) {
      proxyReplyBuffer.C(z, 0, z.Length);
      int af = proxyReplyBuffer.J();
      if (proxyReplyBuffer.Br(af - 1) == 13) {
        af--;
        ad--;
      }
      firewallReply = proxyReplyBuffer.d(0, af);
    }
    else {
      proxyReplyBuffer.T(z);
    }
  }
  else if (ab && (z.Length == 0 || z[0] == 13)) {
    try {
      // Index 9 is the first digit of the status code in "HTTP/1.x NNN". Here 50 is '2' (success)
      // and any other digit is a failure. A status line shorter than 10 bytes throws inside the try and is
      // reported as the same firewall error.
      if (firewallReply[9] == 50) {
        this.OnRemoteConnected();
      }
      else {
        throw new CryptoException(118, "Firewall error. " + StringHelper.Cw(firewallReply, httpErrorEncoding) + ".");
      }
    }
    catch (System.Exception) {
      throw new CryptoException(118, "Firewall error. " + StringHelper.Cw(firewallReply, httpErrorEncoding) + ".");
    }
  }
  // ad is one shorter than z only when a trailing byte 13 was dropped; OnDataHook then gets
  // StringHelper.r(z, 0, ad) instead of z. For this proxy type, OnDataReceived leaves the
  // OnDataHook call to this method.
  if (ad == z.Length) {
    OnDataHook(z);
  }
  else {
    OnDataHook(StringHelper.r(z, 0, ad));
  }
  }
  /// <summary>
  /// FirewallType 4 uses the NTLM scheme; every other type that reaches here, which is 5 from
  /// OnTransportDone, uses Negotiate.
  /// </summary>
  string GetAuthScheme() {
  string z = (FirewallSettings.F() == 4 ? "NTLM" : "Negotiate");
  return z;
  }
  object GetSslSessionContext() {
  object z = (socketEngine.EV() == null ? null : socketEngine.EV().GetPlaceholder());
  return z;
  }
  /// <summary>
  /// Creates ntlmAuth on first use with the SSPI, extended protection and NTLMv2 settings and the
  /// last server certificate, so these settings are fixed for the object's life. aj is the
  /// challenge text, empty on the first request. A null token gives "". CR LF pairs are removed
  /// from the encoded token so it fits on one header line, and any failure becomes a
  /// CryptoException with code 0.
  /// </summary>
  internal string ComputeAuthHeader(string z, string ab, string ad, string af, string aj) {
  if (ntlmAuth == null) {
    ntlmAuth = new NtlmAuth(false, UseSystemSSPI, ExtendedProtection);
    ntlmAuth.r(this.GetUseNtlmV2());
    ntlmAuth.M(GetLastCertificate());
  }
  try {
    ntlmAuth.d(noLmResponseNtlmV1);
    byte[] challenge = StringHelper.W(StringHelper.tl(aj));
    byte[] token = ntlmAuth.x(z, ab, this.Domain, ad, af, challenge, GetSslSessionContext());
    if (token == null) {
      return "";
    }
    string encoded = StringHelper.tU(StringHelper.S(token));
    return encoded.Replace("\r\n", "");
  }
  catch (System.Exception ao) {
    throw new CryptoException(0, CryptoException.W(ao));
  }
  }
  protected internal virtual void SendToSocket(byte[] z) {
  socketEngine.RB(z);
  }
  /// <summary>
  /// First leg of the NTLM/Negotiate exchange: the token is built without a challenge and sent in a
  /// CONNECT with Keep-Alive, so the proxy keeps this socket for the second leg. Moves to stage 1
  /// to read the status line.
  /// </summary>
  void SendNtlmConnect() {
  string z = ComputeAuthHeader(GetAuthScheme(), FirewallSettings.J(), FirewallSettings.G(), GetRemoteHost(), "");
  FireLogLine(2, GetNtlmInfo(), "Info");
  string ab = "CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\nProxy-Authorization: " + GetAuthScheme() + " " + z + "\r\nProxy-Connection: Keep-Alive\r\n" + GetUserAgentHeader() + "\r\n";
  SendToSocket(StringHelper.ta(ab));
  if (firewallData.Length > 0) {
    SendToSocket(firewallData);
  }
  proxyStage = 1;
  }
  /// <summary>
  /// First Digest request carries no credentials; the proxy is expected to answer 401 or 407 with a
  /// Proxy-Authenticate challenge that stage 2 reads.
  /// </summary>
  void SendDigestConnect() {
  string z = "CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\nHost: " + remoteHost + ":" + remotePort + "\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\n" + GetUserAgentHeader() + "\r\n";
  SendToSocket(StringHelper.ta(z));
  if (firewallData.Length > 0) {
    SendToSocket(firewallData);
  }
  proxyStage = 1;
  }
  /// <summary>
  /// Stages: 1 status line, 2 headers, 7 hex chunk size, 3 body bytes, 4 send the authenticated
  /// request, 5 final status, 6 tunnel open. Bytes go into receiveBuffer, and the switch runs only
  /// when ab is set or socketEngine.QX() is false; otherwise data keeps building up. receiveBuffer
  /// is cleared after each processed step.
  /// </summary>
  void HandleDigestProxyReply(byte[] z, bool ab) {
  receiveBuffer.T(z);
  if (ab || !socketEngine.QX()) {
    string line;
    int firstSpace;
    int secondSpace;
    string status;
    string reason;
    int code;
    string header;
    string value;
    switch (proxyStage) {
      case 1:
        line = receiveBuffer.h();
        firstSpace = line.IndexOf(" ");
        secondSpace = line.IndexOf(" ", firstSpace + 1);
        status = StringHelper.J(line, firstSpace + 1, secondSpace);
        reason = StringHelper.Cb(line, secondSpace + 1);
        code = int.Parse(status.Trim());
        // A 2xx answer to the first request means the proxy needs no authentication, so the tunnel
        // is opened at once with the saved line settings.
        if (!(code == 401 || code == 407 || status[0] == '2')) {
          ConnectCore(false, false);
          this.FireError(118, line);
          throw new CryptoException(118, "Firewall error while attempting digest authentication. Expected 401 or 407 but got: " + code + " " + reason);
        }
        receiveBuffer.e();
        if (status[0] == '2') {
          proxyStage = 6;
          socketEngine.Eu(savedSingleLineMode);
          socketEngine.Ec(savedInputBuffer);
          this.OnRemoteConnected();
        }
        else {
          proxyStage = 2;
        }
        break;
      case 2:
        line = receiveBuffer.h();
        // An empty line ends the headers. A chunked body then goes to stage 7 for its size line,
        // otherwise to stage 3 to count Content-Length bytes. The empty line is still passed
        // through the header parsing below.
        if (line.Length == 0) {
          if (chunked) {
            proxyStage = 7;
            break;
          }
          proxyStage = 3;
          socketEngine.Eu(false);
          socketEngine.Ec(CryptoSettingsBase.L);
        }
        header = HeaderParser.M(line);
        value = HeaderParser.U(line);
        if (StringHelper.CK(header, "Content-Length")) {
          contentLength = int.Parse(value.Trim());
          bytesConsumed = 0;
          chunked = false;
        }
        else if (StringHelper.CK(header, "Proxy-Authenticate")) {
          // Only Digest challenges are kept; other Proxy-Authenticate schemes the proxy offers are
          // ignored.
          if (value.ToLower().Trim().StartsWith("digest")) {
            digestAuth.J(value);
          }
        }
        else if (StringHelper.CK(header, "Transfer-Encoding")) {
          if (value.Length > 0 && StringHelper.CK(value, "Chunked")) {
            chunked = true;
          }
        }
        break;
      case 7:
        try {
          // Chunk sizes are hexadecimal, so "1a" gives 26. Size 0 marks the last chunk and moves
          // to stage 4, which sends the response on the next call.
          contentLength = int.Parse(receiveBuffer.h().Trim(), System.Globalization.NumberStyles.HexNumber);
          bytesConsumed = 0;
          if (contentLength == 0) {
            socketEngine.Eu(false);
            socketEngine.Ec(CryptoSettingsBase.L);
            proxyStage = 4;
          }
          else {
            proxyStage = 3;
          }
        }
        catch (System.Exception bc) {
          throw new CryptoException(118, "Failed to parse trunked length: " + CryptoException.W(bc));
        }
        break;
      // Non-chunked bodies wait until Content-Length bytes have been counted and then send the
      // Digest response at once. For chunked bodies, finishing a chunk returns to stage 7;
      // otherwise 2 is added to the count.
      case 3:
        bytesConsumed += z.Length;
        if (!chunked && bytesConsumed < contentLength) {
          break;
        }
        if (chunked) {
          if (bytesConsumed >= contentLength) {
            proxyStage = 7;
          }
          else {
            bytesConsumed += 2;
          }
          break;
        }
        proxyStage = 4;
        SendDigestResponse();
        break;
      case 4:
        SendDigestResponse();
        break;
      // Answer to the authenticated request: anything other than 2xx disconnects, raises FireError
      // and throws error 118.
      case 5:
        line = receiveBuffer.h();
        firstSpace = line.IndexOf(" ");
        secondSpace = line.IndexOf(" ", firstSpace + 1);
        status = StringHelper.J(line, firstSpace + 1, secondSpace);
        reason = StringHelper.Cb(line, secondSpace + 1);
        if (status[0] != '2') {
          ConnectCore(false, false);
          this.FireError(118, proxyReplyBuffer.h());
          throw new CryptoException(118, "Firewall error after digest authentication. Expected a status code beginning with 2 but got: " + status + " " + reason);
        }
        receiveBuffer.e();
        proxyStage = 6;
        socketEngine.Eu(savedSingleLineMode);
        socketEngine.Ec(savedInputBuffer);
        this.OnRemoteConnected();
        break;
    }
    receiveBuffer.e();
  }
  }
  /// <summary>
  /// Fills the stored challenge with the proxy user and password, computes the Authorization value
  /// for method CONNECT, and sends the second CONNECT; stage 5 then waits for its status line.
  /// </summary>
  void SendDigestResponse() {
  digestAuth.S(FirewallSettings.J(), FirewallSettings.G());
  digestAuth.J("CONNECT", FirewallSettings.p(), CryptoSettingsBase.L);
  string authorization = digestAuth.J();
  string request = "CONNECT " + GetRemoteHost() + ":" + GetRemotePort() + " HTTP/1.0\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\nProxy-Authorization: " + authorization + "\r\n" + GetUserAgentHeader() + "\r\n";
  SendToSocket(StringHelper.ta(request));
  proxyStage = 5;
  }
  /// <summary>
  /// Stages: 1 status line, 2 headers, 6 hex chunk size, 3 body, 4 status of the authenticated
  /// request, 5 wait for the end of headers and open the tunnel. As in the Digest handler, the
  /// switch runs only when ab is set or socketEngine.QX() is false.
  /// </summary>
  void HandleNtlmProxyReply(byte[] z, bool ab) {
  receiveBuffer.T(z);
  if (ab || !socketEngine.QX()) {
    string line;
    int firstSpace;
    int secondSpace;
    string status;
    string reason;
    int code;
    string header;
    string value;
    switch (proxyStage) {
      case 1:
        line = receiveBuffer.h();
        firstSpace = line.IndexOf(" ");
        secondSpace = line.IndexOf(" ", firstSpace + 1);
        status = StringHelper.J(line, firstSpace + 1, secondSpace);
        reason = StringHelper.Cb(line, secondSpace + 1);
        code = int.Parse(status.Trim());
        if (!(code == 401 || code == 407 || status[0] == '2')) {
          ConnectCore(false, false);
          this.FireError(118, line);
          throw new CryptoException(118, "Firewall error while attempting NTLM authentication. Expected 401 or 407 but got: " + code + " " + reason);
        }
        receiveBuffer.e();
        // 2xx skips authentication and goes straight to stage 5 to wait for the end of the
        // headers; any other status accepted above reads the challenge headers.
        proxyStage = (status[0] == '2' ? 5 : 2);
        break;
      case 2:
        line = receiveBuffer.h();
        header = HeaderParser.M(line);
        value = HeaderParser.U(line);
        if (StringHelper.CK(header, "Content-Length")) {
          contentLength = int.Parse(value.Trim());
          bytesConsumed = 0;
        }
        else if (StringHelper.CK(header, "Proxy-Authenticate")) {
          string scheme = GetAuthScheme();
          // Keeps the challenge token after the scheme name and one space; with scheme "NTLM",
          // that is the value from offset 5. A header holding only the scheme name stores nothing.
          if (value.Length > scheme.Length + 1) {
            proxyReplyBuffer.a(StringHelper.Cb(value, scheme.Length + 1));
          }
        }
        else if (StringHelper.CK(header, "Transfer-Encoding")) {
          if (value.Length > 0 && StringHelper.CK(value, "Chunked")) {
            chunked = true;
          }
        }
        // A final call with no data marks the end of the headers. A chunked body waits for a size
        // line in stage 6; otherwise the body is read in stage 3, and when Content-Length is 0 it
        // is finished at once.
        if (ab && z.Length == 0) {
          proxyStage = (chunked ? 6 : 3);
          if (proxyStage == 3) {
            socketEngine.Ec(CryptoSettingsBase.L);
            socketEngine.Eu(false);
          }
        }
        receiveBuffer.e();
        if (proxyStage == 3 && contentLength == 0) {
          ProcessNtlmBody();
        }
        break;
      case 3:
        ProcessNtlmBody();
        break;
      // Parses the hexadecimal chunk size only when the line has content, then counts that many
      // body bytes in stage 3.
      case 6:
        if (receiveBuffer.J() > 0) {
          contentLength = int.Parse(receiveBuffer.h().Trim(), System.Globalization.NumberStyles.HexNumber);
          bytesConsumed = 0;
          proxyStage = 3;
          socketEngine.Ec(CryptoSettingsBase.L);
          socketEngine.Eu(false);
        }
        receiveBuffer.e();
        break;
      case 4:
        line = receiveBuffer.h();
        firstSpace = line.IndexOf(" ");
        secondSpace = line.IndexOf(" ", firstSpace + 1);
        status = StringHelper.J(line, firstSpace + 1, secondSpace);
        reason = StringHelper.Cb(line, secondSpace + 1);
        if (status[0] != '2') {
          ConnectCore(false, false);
          this.FireError(118, proxyReplyBuffer.h());
          throw new CryptoException(118, "Firewall error after NTLM authentication. Expected a status code beginning with 2 but got: " + status + " " + reason);
        }
        receiveBuffer.e();
        proxyStage = 5;
        break;
      case 5:
        receiveBuffer.e();
        // The tunnel opens only at the empty line after the final headers, so none of the proxy's
        // headers are passed on as application data.
        if (ab && z.Length == 0) {
          socketEngine.Eu(savedSingleLineMode);
          socketEngine.Ec(savedInputBuffer);
          this.OnRemoteConnected();
        }
        break;
    }
  }
  }
  /// <summary>
  /// Counts body bytes until Content-Length is reached. A finished chunk with a non-zero size
  /// returns to stage 6 for the next size line. Otherwise, which is a plain body or the final
  /// zero-size chunk, it sends the second CONNECT with the response to the stored challenge and
  /// resets the body counters for the final status in stage 4.
  /// </summary>
  void ProcessNtlmBody() {
  bytesConsumed += receiveBuffer.J();
  receiveBuffer.e();
  if (bytesConsumed >= contentLength) {
    socketEngine.Ec(CryptoSettingsBase.f);
    socketEngine.Eu(true);
    if (chunked && contentLength > 0) {
      proxyStage = 6;
      return;
    }
    string authorization = ComputeAuthHeader(GetAuthScheme(), FirewallSettings.J(), FirewallSettings.G(), GetRemoteHost(), proxyReplyBuffer.h());
    string request = "CONNECT " + GetRemoteHost() + ":" + GetRemotePort() + " HTTP/1.0\r\nProxy-Authorization: " + GetAuthScheme() + " " + authorization + "\r\nProxy-Connection: Keep-Alive\r\n" + GetUserAgentHeader() + "\r\n";
    SendToSocket(StringHelper.ta(request));
    chunked = false;
    bytesConsumed = contentLength = 0;
    proxyStage = 4;
  }
  }
  /// <summary>
  /// Builds a SOCKS4 CONNECT: version 4, command 1, port in two bytes high first, four IPv4 bytes,
  /// the user id, and a closing zero byte, so the size is the user id length + 9. Port 1080 becomes
  /// bytes 4 and 56. A host that does not encode as IPv4 is first passed through ArrayCopier.K; if
  /// that throws, error 118 is raised.
  /// </summary>
  void SendSocks4Connect() {
  byte[] z = this.EncodeSocksAddress(remoteHost);
  if (z[0] != 1) {
    try {
      remoteHost = ArrayCopier.K(remoteHost, GetSocketFlagValue());
      z = this.EncodeSocksAddress(remoteHost);
    }
    catch (System.Exception) {
      throw new CryptoException(118, "Firewall error. Only resolved ip addresses are accepted.");
    }
  }
  byte[] ad = StringHelper.ta(FirewallSettings.J());
  byte[] af = new byte[ad.Length + 9];
  af[0] = 4;
  af[1] = 1;
  af[2] = (byte)(remotePort >> 8);
  af[3] = (byte)(remotePort & 0xFF);
  HelperUtilities.CopyIfNonEmpty(z, 1, af, 4, 4);
  HelperUtilities.CopyIfNonEmpty(ad, 0, af, 8, ad.Length);
  af[af.Length - 1] = 0;
  SendToSocket(af);
  }
  /// <summary>
  /// Reply byte 1 equal to 90 grants the request. Codes 91 to 93 index socks4ErrorMessages at code
  /// - 90; any other code fails the lookup and is shown as "&lt;not known&gt;".
  /// </summary>
  void HandleSocks4Reply(byte[] z, bool ab) {
  string ad;
  if (z[1] == 90) {
    this.OnRemoteConnected();
  }
  else {
    try {
      ad = z[1] + ": " + socks4ErrorMessages[z[1] - 90];
    }
    catch (System.Exception) {
      ad = z[1] + ": <not known>";
    }
    throw new CryptoException(118, "Firewall error. " + ad + ".");
  }
  }
  void SendSocks4aConnect() {
  byte[] z = StringHelper.ta(FirewallSettings.J());
  byte[] ab = StringHelper.ta(remoteHost);
  int ad = ab.Length;
  byte[] af = new byte[8 + z.Length + 1 + ad + 1];
  af[0] = 4;
  af[1] = 1;
  af[2] = (byte)(remotePort >> 8);
  af[3] = (byte)(remotePort & 0xFF);
  af[4] = 0;
  af[5] = 0;
  af[6] = 0;
  af[7] = 1;
  HelperUtilities.CopyIfNonEmpty(z, 0, af, 8, z.Length);
  af[8 + z.Length] = 0;
  HelperUtilities.CopyIfNonEmpty(ab, 0, af, 9 + z.Length, ad);
  af[af.Length - 1] = 0;
  SendToSocket(af);
  }
  /// <summary>
  /// Offers two SOCKS5 methods: 0 (no authentication) and 2 (user name and password). The reply is
  /// read in stage 1 of HandleSocks5Reply.
  /// </summary>
  void SendSocks5Greeting() {
  byte[] z = new byte[4];
  z[0] = 5;
  z[1] = 2;
  z[2] = 0;
  z[3] = 2;
  SendToSocket(z);
  }
  /// <summary>
  /// User name and password sub-request: version 1, then each field with a one-byte length before
  /// it.
  /// </summary>
  void SendSocks5Auth() {
  byte[] z = StringHelper.ta(FirewallSettings.J());
  byte[] ab = StringHelper.ta(FirewallSettings.G());
  byte[] ad = new byte[3 + z.Length + ab.Length];
  ad[0] = 1;
  ad[1] = (byte)z.Length;
  HelperUtilities.CopyIfNonEmpty(z, 0, ad, 2, z.Length);
  ad[2 + z.Length] = (byte)ab.Length;
  HelperUtilities.CopyIfNonEmpty(ab, 0, ad, 3 + z.Length, ab.Length);
  SendToSocket(ad);
  }
  byte[] EncodeSocksAddress(string z) {
  StringTokenizer2 ab = new StringTokenizer2(z, ".");
  byte[] ad = new byte[1 + 4];
  ad[0] = 1;
  int af = 1;
  while (ab.HasMoreTokens()) {
    try {
      if (af > 4) {
        af = 1 + 4 + 1;
        break;
      }
      ad[af++] = (byte)int.Parse(ab.NextToken().Trim());
    }
    catch (System.FormatException) {
      af = 1 + 4 + 1;
    }
  }
  if (af == 1 || af == 1 + 4 + 1) {
    byte ak = (byte)z.Length;
    ad = new byte[ak + 2];
    ad[0] = 3;
    ad[1] = ak;
    HelperUtilities.CopyIfNonEmpty(StringHelper.ta(z), 0, ad, 2, ak);
  }
  return ad;
  }
  /// <summary>
  /// Nulls socksBoundHost so a CONNECT reply opens the tunnel directly, and passes 5 to
  /// socketEngine.EH, which matches the five bytes stage 3 of HandleSocks5Reply reads (version,
  /// reply code, reserved, address type, first address byte). For BIND, local and remote addresses
  /// are cleared so ReadSocks5Address can tell the first reply from the second.
  /// </summary>
  void SendSocks5Request() {
  socksBoundHost = null;
  socketEngine.EH(5);
  if (firewallListener) {
    LocalHost = "";
    LocalPort = 0;
    remoteHost = "";
    remotePort = 0;
    SendSocks5Bind();
  }
  else {
    SendSocks5Connect();
  }
  }
  /// <summary>
  /// SOCKS5 request: version 5, command 1 (CONNECT), reserved 0, the encoded address, and the port
  /// high byte first.
  /// </summary>
  void SendSocks5Connect() {
  byte[] z = this.EncodeSocksAddress(remoteHost);
  int ab = z.Length;
  byte[] ad = new byte[ab + 5];
  ad[0] = 5;
  ad[1] = 1;
  ad[2] = 0;
  HelperUtilities.CopyIfNonEmpty(z, 0, ad, 3, ab);
  ad[3 + ab] = (byte)(remotePort >> 8);
  ad[4 + ab] = (byte)(remotePort & 0xFF);
  SendToSocket(ad);
  }
  /// <summary>
  /// BIND request with command 2, an address built from "" and port 0.
  /// </summary>
  void SendSocks5Bind() {
  byte[] z = this.EncodeSocksAddress("");
  int ab = z.Length;
  byte[] ad = new byte[ab + 5];
  ad[0] = 5;
  ad[1] = 2;
  ad[2] = 0;
  HelperUtilities.CopyIfNonEmpty(z, 0, ad, 3, ab);
  ad[3 + ab] = 0;
  ad[4 + ab] = 0;
  SendToSocket(ad);
  }
  /// <summary>
  /// z is the address type and ab is the first address byte already read. The count passed to EH is
  /// what remains: 3 more IPv4 bytes + 2 port bytes = 5; for a domain, ab is the name length, so ab
  /// + 2; for IPv6, 15 more bytes + 2 = 17. An unknown type raises error 118.
  /// </summary>
  void BeginSocks5Address(byte z, byte ab) {
  int ad;
  string af;
  switch (z) {
    case 1:
      af = "" + (ab & 0xFF) + ".";
      ad = 5;
      break;
    case 3:
      af = "";
      ad = (byte)(ab + 2);
      break;
    case 4:
      af = StringHelper.p((int)ab) + ":";
      ad = 17;
      break;
    default:
      throw new CryptoException(118, "Firewall error. " + StringHelper.I(firewallReply) + ".");
  }
  // Only a BIND keeps the address prefix; for CONNECT, socksBoundHost stays null so
  // ReadSocks5Address goes straight on to OnRemoteConnected.
  if (firewallListener) {
    socksBoundHost = af;
  }
  proxyStage = 4;
  socketEngine.EH(ad);
  }
  /// <summary>
  /// Finishes the address begun in BeginSocks5Address. The prefix ending in '.' marks IPv4, an
  /// empty prefix a domain, and anything else IPv6; ad ends at the offset of the port, which is
  /// read high byte first (bytes 31 and 144 give 8080). The first BIND reply fills LocalHost and
  /// LocalPort and goes back to stage 3; the second fills the remote address and opens the tunnel.
  /// </summary>
  void ReadSocks5Address(byte[] z) {
  int ab;
  int ad;
  if (socksBoundHost == null) {
    this.OnRemoteConnected();
  }
  else {
    try {
      if (socksBoundHost.EndsWith(".")) {
        ad = 3;
        socksBoundHost = socksBoundHost + (z[0] & 0xFF) + "." + (z[1] & 0xFF) + "." + (z[2] & 0xFF);
      }
      else if (socksBoundHost.Length == 0) {
        ad = z.Length - 2;
        socksBoundHost = StringHelper.rr(z, 0, ad);
      }
      else {
        for (ad = 0; ad < 15; ad++) {
          socksBoundHost += StringHelper.p((int)z[ad]);
          if (ad < 14) {
            socksBoundHost += ":";
          }
        }
      }
      ab = ((z[ad] & 0xFF) << 8) | (z[ad + 1] & 0xFF);
    }
    catch (System.Exception) {
      throw new CryptoException(118, "Firewall error. " + StringHelper.I(firewallReply) + ".");
    }
    if (LocalHost.Length == 0) {
      LocalHost = socksBoundHost;
      LocalPort = ab;
      proxyStage = 3;
    }
    else {
      remoteHost = socksBoundHost;
      remotePort = ab;
      this.OnRemoteConnected();
    }
    socksBoundHost = null;
  }
  }
  /// <summary>
  /// Stage 1 reads the method reply: 2 leads to user and password, 0 goes straight to the request,
  /// and anything else fails, with 255 also resetting proxyStage to 0. Stage 2 needs a status of 0
  /// after authentication. Stage 3 reads the request reply, and stage 4 reads the rest of the
  /// address.
  /// </summary>
  void HandleSocks5Reply(byte[] z, bool ab) {
  string ad;
  switch (proxyStage) {
    case 1:
      if (z[1] == 2) {
        proxyStage = 2;
        SendSocks5Auth();
      }
      else if (z[1] == 0) {
        proxyStage = 3;
        SendSocks5Request();
      }
      else {
        if (z[1] == 255) {
          proxyStage = 0;
        }
        throw new CryptoException(118, "Firewall error. Authentication method not accepted by server.");
      }
      break;
    case 2:
      if (z[1] == 0) {
        proxyStage = 3;
        SendSocks5Request();
      }
      else {
        throw new CryptoException(118, "Firewall error. User " + FirewallSettings.J() + " not accepted.");
      }
      break;
    case 3:
      if (z[1] == 0) {
        BeginSocks5Address(z[3], z[4]);
      }
      else {
        try {
          // Codes 1 to 8 index socks5ErrorMessages; higher codes fail the lookup and are shown as
          // "Unassigned".
          ad = z[1] + ": " + socks5ErrorMessages[z[1]];
        }
        catch (System.Exception) {
          ad = z[1] + ": Unassigned";
        }
        throw new CryptoException(118, "Firewall error." + ad + ".");
      }
      break;
    case 4:
      ReadSocks5Address(z);
      break;
  }
  }
  /// <summary>
  /// Passes the user's input buffer, line length and single-line settings back to the engine after
  /// proxy and TLS steps have replaced them; StartSslIfNeeded calls it just before FireConnected.
  /// </summary>
  void RestoreLineSettings() {
  socketEngine.Ec(inputBuffer);
  socketEngine.EH(maxLineLength);
  socketEngine.Eu(singleLineMode);
  }
  protected internal virtual void OnSocketEvent(object z) {
  }
  /// <summary>
  /// Called by the engine when the transport finishes. An error is logged, stored and reported as a
  /// failed connect. Otherwise, without a proxy the tunnel counts as open at once; with one, the
  /// engine's line settings are saved and the first request for the proxy type is sent.
  /// </summary>
  internal void OnTransportDone(CryptoException z) {
  if (z != null) {
    LogEvent("Remote host disconnected.", z);
    r((System.Exception)z);
    FireConnected(z);
  }
  else {
    ((NetworkComponent)this).J();
    this.eM();
    try {
      if (!(FirewallSettings != null && FirewallSettings.F() != 0 && FirewallSettings.y())) {
        this.OnRemoteConnected();
      }
      else {
        savedSingleLineMode = socketEngine.QX();
        savedInputBuffer = socketEngine.EH();
        socketEngine.Eu(false);
        switch (FirewallSettings.F()) {
          case 1:
            socketEngine.Ec(CryptoSettingsBase.t);
            proxyReplyBuffer.e();
            firewallReply = null;
            SendHttpConnect();
            break;
          // Digest and NTLM/Negotiate read their replies as lines, so single-line mode is on for
          // them; HTTP Basic receives CryptoSettingsBase.t instead.
          case 8:
            socketEngine.Eu(true);
            proxyReplyBuffer.e();
            firewallReply = null;
            digestAuth.d();
            SendDigestConnect();
            break;
          case 4:
          case 5:
            socketEngine.Eu(true);
            proxyReplyBuffer.e();
            firewallReply = null;
            SendNtlmConnect();
            break;
          // SOCKS4 and SOCKS4a replies are 8 bytes, which is the count passed to EH; SOCKS5 starts
          // with the 2-byte method reply.
          case 2:
            socketEngine.Ec(CryptoSettingsBase.L);
            socketEngine.EH(8);
            SendSocks4Connect();
            break;
          case 10:
            socketEngine.Ec(CryptoSettingsBase.L);
            socketEngine.EH(8);
            SendSocks4aConnect();
            break;
          case 3:
            proxyStage = 1;
            socketEngine.Ec(CryptoSettingsBase.L);
            socketEngine.EH(2);
            SendSocks5Greeting();
            break;
        }
      }
    }
    catch (CryptoException ab) {
      r((System.Exception)ab);
      if (connectMode == 1) {
        connectionState = 0;
      }
      try {
        socketEngine.kw(false, false);
      }
      catch (CryptoException) {
      }
    }
  }
  }
  /// <summary>
  /// Ignores data once an error is stored in ((CryptoSettingsBase)this).j. While connected, a
  /// pending SendAndWaitReply collects the bytes first; otherwise they go to the custom stream.
  /// Then they go to the application, whole or in chunkSize pieces. Before the state becomes 2,
  /// data belongs to the proxy handshake.
  /// </summary>
  internal void OnDataReceived(byte[] z, bool ab) {
  if (((CryptoSettingsBase)this).j != null) {
    return;
  }
  if (connectionState == 2) {
    if (ReadyReply == null) {
      // With ReduceMemoryAllocation on, only the first ReadLength bytes of z are valid, so every
      // consumer here uses that count instead of z.Length.
      receiveBuffer.e(z, 0, (ReduceMemoryAllocation ? ReadLength : z.Length));
      // The reply is complete at the end flag or once expectedReplyLength bytes have built up;
      // receiving is then paused until the next request.
      if (ab || (expectedReplyLength > 0 && receiveBuffer.J() >= expectedReplyLength)) {
        if (replyEncoding == null) {
          ReadyReply = receiveBuffer.I();
        }
        else {
          ReadyReply = StringHelper.Cw(receiveBuffer.K(), replyEncoding);
        }
        receiveBuffer.e();
        this.SetRecvEnabled(false);
      }
    }
    else {
      try {
        if (customStream != null) {
          customStream.ww(z, 0, (ReduceMemoryAllocation ? ReadLength : z.Length));
        }
      }
      catch (System.Exception af) {
        r(af);
      }
    }
    if (chunkSize > 0) {
      this.DeliverChunked(z, 0, (ReduceMemoryAllocation ? ReadLength : z.Length), ab);
    }
    else {
      this.FireData(z, ab);
    }
  }
  else {
    try {
      // Without a proxy, data can arrive before the connected event has set state 2. The code
      // waits in steps of 100 while socketEngine.Qm() returns the same object and no disconnect
      // has begun, then runs itself again once the state is 2.
      if (!(FirewallSettings != null && FirewallSettings.F() != 0 && FirewallSettings.y())) {
        object marker = socketEngine.Qm();
        while (marker == socketEngine.Qm() && connectionState != 3) {
          ArrayCopier.W(base.V, 100);
          if (connectionState == 2) {
            this.OnDataReceived(z, ab);
            break;
          }
        }
      }
      else {
        // HTTP Basic is skipped here because HandleHttpProxyReply calls OnDataHook itself, after
        // dropping a trailing byte 13.
        if (FirewallSettings.F() != 1) {
          OnDataHook(z);
        }
        switch (FirewallSettings.F()) {
          case 1:
            this.HandleHttpProxyReply(z, ab);
            break;
          case 8:
            HandleDigestProxyReply(z, ab);
            break;
          case 4:
          case 5:
            this.HandleNtlmProxyReply(z, ab);
            break;
          case 2:
          case 10:
            HandleSocks4Reply(z, ab);
            break;
          case 3:
            HandleSocks5Reply(z, ab);
            break;
        }
      }
    }
    catch (CryptoException ak) {
      r((System.Exception)ak);
      if (connectMode == 1) {
        connectionState = 0;
      }
      try {
        socketEngine.kw(false, false);
      }
      catch (CryptoException) {
      }
    }
  }
  }
  protected internal virtual void OnDataHook(byte[] z) {
  }
  /// <summary>
  /// Called when the connection ends. Still in state 1 means the connect failed, so the connected
  /// event fires with the stored error or a generic one; any other non-idle state fires the
  /// disconnected event. Proxy settings get J(false) in both cases.
  /// </summary>
  internal void OnConnectDone(CryptoException z) {
  if (z != null) {
    r((System.Exception)z);
  }
  this.ei();
  SslStage = 0;
  if (connectionState == 1) {
    FireConnected((((CryptoSettingsBase)this).j == null ? new CryptoException(32000, "Could not establish connection.") : ((CryptoSettingsBase)this).j));
  }
  else if (connectionState != 0) {
    this.FireDisconnected(((CryptoSettingsBase)this).j);
  }
  if (FirewallSettings != null) {
    FirewallSettings.J(false);
  }
  }
  internal void OnErrorDone(CryptoException z) {
  if (connectionState == 2) {
    tk(z);
  }
  }
  /// <summary>
  /// Ready means connected, except in SslInitMode 1, where it also needs the handshake to be
  /// finished (SslStage 3).
  /// </summary>
  internal void CheckSslReady() {
  bool z = (connectionState == 2);
  if (SslInitMode == 1) {
    z = (SslStage == 3);
  }
  if (z) {
    this.MarkProxyReady();
  }
  }
  internal void ResetProxyFlag() {
  ProxyEstablished = false;
  }
  /// <summary>
  /// Builds a ProtocolFlags stream for the platform path or a TlsProtocol for the internal path,
  /// applies the common settings, and installs it on the engine through RL. When z is positive it
  /// drives OnTimeoutTick until the handshake is done or the state changes; a drop to 0 throws the
  /// provider's own error when it has one.
  /// </summary>
  bool NegotiateSsl(int z) {
  lock (base.V) {
    bool useInternal = ((CryptoSettingsBase)this).e();
    try {
      sslNegotiating = true;
      IRecordStream stream;
      ProtocolFlags platform = null;
      TlsProtocol tls = null;
      if (!useInternal) {
        platform = new ProtocolFlags(sslClientMode, useDefaultCredentials, GetSslCipherStrength(), GetSslProviderName(), GetSslSecurityFlags(), reuseSslSession, CertChainFlags, includeCertChainPlatform);
        stream = platform;
        platform.I(alpnExtension);
        platform.T(checkCrl);
        if (sessionState != null && !(sessionState is PlatformSessionState)) {
          sessionState = null;
        }
        Execute("Using platform security API.");
      }
      else {
        tls = new TlsProtocol(sslClientMode, GetSslSecurityFlags());
        stream = tls;
        tls.SetAllowResume(allowPlatformAes);
        tls.F(tls12SignatureAlgorithms);
        tls.SetCurves(tls12SupportedGroups);
        tls.SetSigAlgs13(tls13SignatureAlgorithms);
        tls.SetGroups13(tls13SupportedGroups);
        tls.G(tls13KeyShareGroups);
        tls.SetServerNames(alpnExtension);
        tls.SetExtensionData(sslExtensions);
        tls.l(allowWeakDhKeys);
        tls.o(sslMaxBufferSize);
        tls.SetClientRandom(caCertFilePaths);
        tls.v(logSslPackets);
        tls.SetTrustedRoots(caCerts);
        tls.e(checkCrl);
        tls.SetServerName(serverCaCerts);
        if (sessionState != null && !(sessionState is CacheEntry3)) {
          sessionState = null;
        }
        Execute("Using internal security API.");
      }
      // Checks cipher names against the chosen provider before anything is sent, so a bad list
      // fails here with error 202 instead of during the handshake.
      ValidateCipherSuites(useInternal, SSLAlgorithmList);
      stream.SetHandlers(this);
      stream.SetLocalCertificate(SslCert);
      stream.SetRequireClientAuth(HasClientCertificate());
      stream.SetSessionState(sessionState);
      stream.SetSessionStore(sessionCache);
      stream.SetCipherFlags(SSLEnabledProtocols);
      // The server name sent depends on the role: the remote host for a client and the local host
      // for a server.
      stream.SetTargetHost(sslClientMode ? GetRemoteHost() : this.GetLocalHost());
      stream.SetResumeSessions(reuseSslSession);
      stream.SetEnforceCertChain(useInternal ? includeCertChainInternal : includeCertChainPlatform);
      stream.SetCipherSuiteMode(SSLAlgorithmList);
      stream.SetRenegotiationInfo(sslEnableRenegotiation);
      stream.SetServerName(serverCaCerts);
      socketEngine.RL(stream);
      if (z > 0) {
        // z is in seconds, so z = 20 sets the deadline to now + 20000 ms. The remaining time is
        // passed to OnTimeoutTick each time round.
        long deadline = HelperUtilities.UnixTimeMillisNow() + z * 1000;
        int startState = connectionState;
        while (SslStage != 3 && connectionState == startState) {
          OnTimeoutTick((int)(deadline - HelperUtilities.UnixTimeMillisNow()));
        }
        if (connectionState == 0) {
          if (!useInternal) {
            if (((CryptoSettingsBase)platform).r() != null) {
              throw ((CryptoSettingsBase)platform).r();
            }
          }
          else {
            if (tls.LastError != null) {
              throw tls.LastError;
            }
          }
          throw new CryptoException(32000, "Remote host disconnected during SSL negotiation.");
        }
        if (!useInternal) {
          negotiatedInfo = platform.S();
        }
        else {
          negotiatedInfo = tls.GetProtocolList();
        }
      }
      return true;
    }
    finally {
      sslNegotiating = false;
    }
  }
  }
  /// <summary>
  /// "*" (ignoring spaces and case of the check) accepts everything. Otherwise every ";" separated
  /// name must be known: to TlsCipherContext for the internal path, or, upper-cased, to
  /// TranslateCipherName for the platform path. The first unknown name raises error 202.
  /// </summary>
  public static void ValidateCipherSuites(bool z, string ab) {
  if (StringHelper.CK(ab.Trim(), "*")) {
    return;
  }
  string[] ad = StringHelper.K(ab, ";", true);
  for (int af = 0; af < ad.Length; af++) {
    bool aj;
    if (z) {
      aj = (TlsCipherContext.U(ad[af]) > 0);
    }
    else {
      uint ak = 0;
      aj = TranslateCipherName(ad[af].ToUpper(), ref ak);
    }
    if (!aj) {
      throw new CryptoException(202, "Invalid SSLEnabledCipherSuites Value: " + ad[af] + ".");
    }
  }
  }
  /// <summary>
  /// Common end point of every path that opens the tunnel, direct or through a proxy; it logs and
  /// then continues with TLS or the connected event.
  /// </summary>
  void OnRemoteConnected() {
  ((NetworkComponent)this).J();
  if (HasFirewall()) {
    LogEvent("Firewall connection complete.", null);
  }
  LogEvent("Remote host connection complete.", null);
  StartSslIfNeeded();
  }
  /// <summary>
  /// Receiving is paused while TLS is started. The negotiation timeout is base.g when base.X is
  /// set, or 20, and a positive ConnectionTimeout overrides both. In SslInitMode 2, SslStage 1 only
  /// moves to stage 2 and returns with receiving on, so the connected event waits for a later call;
  /// mode 3 skips TLS.
  /// </summary>
  void StartSslIfNeeded() {
  try {
    socketEngine.RD(false);
    bool z = true;
    int ab = base.X != 0L ? base.g : 20;
    if (GetConnectionTimeout() > 0) {
      ab = GetConnectionTimeout();
    }
    switch (SslInitMode) {
      case 3:
        break;
      case 1:
        z = NegotiateSsl(ab);
        break;
      case 2:
        switch (SslStage) {
          case 1:
            SslStage = 2;
            socketEngine.Ec(CryptoSettingsBase.f);
            socketEngine.RD(true);
            return;
          case 2:
            z = NegotiateSsl(ab);
            break;
        }
        break;
    }
    // After success, line settings are restored before FireConnected, so the first application
    // data is split the way the user configured, and only then is receiving turned back on.
    if (z) {
      this.RestoreLineSettings();
      FireConnected(null);
      socketEngine.RD(recvEnabled);
      ArrayCopier.q(base.V);
    }
  }
  catch (System.Exception ad) {
    r(ad);
    FireConnected(((CryptoSettingsBase)this).r());
    try {
      socketEngine.kw(false, false);
    }
    catch (CryptoException) {
    }
  }
  }
  /// <summary>
  /// Blocks the calling thread until the dispatcher reports, through l(), that it has handled the
  /// queued call, or until an error is stored, checking in steps of 20.
  /// </summary>
  protected internal virtual void WaitForReady() {
  ArrayCopier.q(base.V);
  while (((CryptoSettingsBase)this).j == null && !eventDispatcher.l()) {
    ArrayCopier.W(base.V, 20);
  }
  }
  /// <summary>
  /// Adds the new bytes to chunkBuffer and fires FireData with the end flag false for each full
  /// chunkSize piece, keeping any shorter rest for the next call. With ReduceMemoryAllocation on,
  /// ReadLength is set to the size of each piece before it is delivered.
  /// </summary>
  void DeliverChunked(byte[] z, int ab, int ad, bool af) {
  deliveringChunks = true;
  try {
    byte[] aj;
    if (z != null && ad > 0) {
      chunkBuffer.C(z, ab, ab + ad);
    }
    while (chunkBuffer.J() >= chunkSize && chunkBuffer.J() > 0) {
      if (chunkSize > 0) {
        aj = chunkBuffer.d(0, chunkSize);
        chunkBuffer = chunkBuffer.a(0, chunkSize);
        if (ReduceMemoryAllocation) {
          ReadLength = aj.Length;
        }
        this.FireData(aj, false);
      }
      else {
        z = chunkBuffer.K();
        chunkBuffer.e();
        if (ReduceMemoryAllocation) {
          ReadLength = z.Length;
        }
        this.FireData(z, af);
      }
    }
  }
  finally {
    deliveringChunks = false;
  }
  }
  /// <summary>
  /// Disconnects under the lock, ignoring CryptoException, so tE() always runs afterwards.
  /// </summary>
  public override void CloseCore() {
  lock (base.V) {
    try {
      ConnectCore(false, false);
    }
    catch (CryptoException) {
    }
    tE();
  }
  }
  internal void LogMessage(string z) {
  Execute(z);
  }
  public virtual void OnSslModeChanged() {
  }
  /// <summary>
  /// On the base.m thread, or when base.m is null, the message goes straight to the shell sink;
  /// from any other thread it is queued on the dispatcher and the caller blocks in WaitForReady.
  /// </summary>
  public virtual void Execute(string z) {
  if (base.m == null || (object)ArrayCopier.h() == (object)base.m) {
    if (shellSink != null) {
      shellSink.Execute(z);
    }
  }
  else {
    eventDispatcher.W(z);
    WaitForReady();
  }
  }
  internal void NotifyCertificate(byte[] z, string ab, string ad, string af, bool[] aj) {
  ExecuteWithData(z, ab, ad, af, aj);
  }
  /// <summary>
  /// aj[0] is the accept flag, passed both in and out. AcceptAnyServerCert forces it true.
  /// Otherwise, if it is still false, the certificate from GetClientCertificate and then
  /// ServerCertificate are checked in turn: one whose we() value matches ChainStatus.dmp (by
  /// StringHelper.F) accepts anything, and otherwise aj[0] takes the result of StringHelper.T on
  /// the stored and received values. The shell sink then sees the result and can change it.
  /// </summary>
  public virtual void ExecuteWithData(byte[] z, string ab, string ad, string af, bool[] aj) {
  bool onOwnerThread = base.m == null || (object)ArrayCopier.h() == (object)base.m;
  if (!onOwnerThread) {
    eventDispatcher.b(z, ab, ad, af, aj);
    WaitForReady();
  }
  else {
    ChainCertEntry trusted = this.GetClientCertificate();
    ChainCertEntry received = new ChainCertEntry(z);
    byte[] an;
    if (acceptAnyServerCert) {
      aj[0] = true;
    }
    else if (trusted != null) {
      an = trusted.we();
      if (!aj[0] && an.Length > 0) {
        if (StringHelper.F(an, ChainStatus.dmp)) {
          aj[0] = true;
        }
        else {
          aj[0] = StringHelper.T(an, received.we());
        }
      }
    }
    if (!aj[0] && ServerCertificate != null) {
      an = ServerCertificate.we();
      if (an.Length > 0) {
        if (StringHelper.F(an, ChainStatus.dmp)) {
          aj[0] = true;
        }
        else {
          aj[0] = StringHelper.T(an, received.we());
        }
      }
    }
    // Kept for GetLastCertificate and for the next NtlmAuth that ComputeAuthHeader creates.
    lastServerCertificate = received;
    if (shellSink != null) {
      shellSink.ExecuteWithData(z, ab, ad, af, aj);
    }
  }
  }
  /// <summary>
  /// On success, stores the engine's session state for the next handshake and disposes the earlier
  /// distinct session object. On failure, stores the error and disconnects. SslStage 3 is always
  /// set last, which ends NegotiateSsl's wait loop.
  /// </summary>
  public virtual void OnSslHandshakeComplete(CryptoException z) {
  if (!(base.m == null || (object)ArrayCopier.h() == (object)base.m)) {
    eventDispatcher.h(z);
    WaitForReady();
  }
  else {
    if (z == null) {
      LogEvent("SSL handshake complete.", ((CryptoSettingsBase)this).j);
      if (socketEngine.EV() != null) {
        object ab = socketEngine.EV().GetSessionState();
        if (ab != null && !ab.Equals(sessionState)) {
          if (previousSessionState is System.IDisposable) {
            ((System.IDisposable)previousSessionState).Dispose();
          }
          previousSessionState = ab;
        }
        sessionState = ab;
      }
    }
    else {
      r((System.Exception)z);
      LogEvent("SSL connection broken.", ((CryptoSettingsBase)this).j);
      try {
        ConnectCore(false, false);
      }
      catch (CryptoException) {
      }
    }
    if (connectionState == 2 || z != null) {
      FireConnected(z);
    }
    SslStage = 3;
  }
  }
  internal void OnSslFailure(CryptoException z, object ab, object ad) {
  if (z != null) {
    r((System.Exception)z);
    LogEvent("SSL connection broken.", ((CryptoSettingsBase)this).j);
  }
  else {
    LogEvent("SSL handshake complete.", ((CryptoSettingsBase)this).j);
  }
  this.CompleteSslState(z, ab, ad, true);
  }
  /// <summary>
  /// When no error is stored, calls RA(true) and Ec() on the engine; otherwise disconnects,
  /// ignoring the result. The connected event fires when connected or when z carries an error, and
  /// SslStage 3 releases the waiting negotiation.
  /// </summary>
  internal void CompleteSslState(CryptoException z, object ab, object ad, bool af) {
  if (((CryptoSettingsBase)this).j == null) {
    socketEngine.RA(true);
    socketEngine.Ec();
  }
  else {
    try {
      ConnectCore(false, false);
    }
    catch (CryptoException) {
    }
  }
  if (((CryptoSettingsBase)this).j == null) {
    socketEngine.RA(true);
    socketEngine.Ec();
  }
  else {
    try {
      ConnectCore(false, false);
    }
    catch (CryptoException) {
    }
  }
  if (connectionState == 2 || z != null) {
    FireConnected(z);
  }
  SslStage = 3;
  }
  void MarkProxyReady() {
  ProxyEstablished = true;
  FireReadyEvent();
  }
  /// <summary>
  /// Queued on the dispatcher only when the hf13FireConnectionStatusFromMainThread setting is on
  /// and the caller is not on the base.m thread; otherwise FireStatus runs at once, with code 0 and
  /// "OK" when there is no error.
  /// </summary>
  public void LogEvent(string z, CryptoException ab) {
  if (fireStatusFromMainThread && base.m != null && (object)ArrayCopier.h() != (object)base.m) {
    eventDispatcher.W(z, ab);
    WaitForReady();
  }
  else {
    if (ab == null) {
      FireStatus(z, 0, "OK", "");
    }
    else {
      FireStatus(z, ab.o(), ab.n(), "");
    }
  }
  }
  /// <summary>
  /// The only place state 2 is set. z null means success, anything else means state 0; the proxy
  /// settings, connect event and ready event all follow this.
  /// </summary>
  public void FireConnected(CryptoException z) {
  if (!(base.m == null || (object)ArrayCopier.h() == (object)base.m)) {
    eventDispatcher.b(z);
    WaitForReady();
  }
  else {
    connectionState = ((z == null) ? 2 : 0);
    if (FirewallSettings != null) {
      FirewallSettings.J(connectionState == 2);
    }
    if (z != null) {
      this.FireConnectError(z.o(), z.n());
    }
    else {
      this.FireConnectError(0, "OK");
      // With a proxy in use, the ready event also marks the proxy as established; without one,
      // MarkProxyReady runs only through CheckSslReady.
      if (HasFirewall()) {
        this.MarkProxyReady();
      }
    }
  }
  }
  /// <summary>
  /// Resets the TLS stage, state and proxy flag before any event fires, so handlers see an idle
  /// connection and may reconnect.
  /// </summary>
  public void FireDisconnected(CryptoException z) {
  if (!(base.m == null || (object)ArrayCopier.h() == (object)base.m)) {
    eventDispatcher.F(z);
    WaitForReady();
  }
  else {
    SslStage = 0;
    connectionState = 0;
    if (FirewallSettings != null) {
      FirewallSettings.J(false);
    }
    LogEvent("Remote host disconnected.", z);
    if (z == null) {
      this.FireDisconnectError(0, "OK");
    }
    else {
      this.FireDisconnectError(z.o(), z.n());
    }
  }
  }
  public virtual void FireConnectError(int z, string ab) {
  if (writerSink != null) {
    writerSink.i(z, ab);
  }
  }
  public virtual void FireStatus(string z, int ab, string ad, string af) {
  if (writerSink != null) {
    writerSink.B(z, ab, ad);
  }
  }
  public virtual void FireData(byte[] z, bool ab) {
  if (writerSink != null) {
    writerSink.O(z, ab);
  }
  }
  public virtual void FireRaw(int z, byte[] ab) {
  }
  public override void FireError(int z, string ab) {
  if (writerSink != null) {
    writerSink.u(z, ab);
  }
  }
  public virtual void FireReadyEvent() {
  if (writerSink != null) {
    writerSink.f();
  }
  }
  public virtual void FireDisconnectError(int z, string ab) {
  if (writerSink != null) {
    writerSink.k(z, ab);
  }
  }
  public virtual void FireLogLine(int z, string ab, string ad) {
  }
  /// <summary>
  /// Builds the reply text tables. SOCKS4 messages are indexed by code - 90 (91 gives entry 1), and
  /// SOCKS5 messages directly by the reply code.
  /// </summary>
  static FirewallTcpClient() {
  string[] z = new string[9];
  z[0] = "";
  z[1] = "General SOCKS server failure.";
  z[2] = "Connection not allowed by ruleset.";
  z[3] = "Network unreachable.";
  z[4] = "Host unreachable.";
  z[5] = "Connection refused.";
  z[6] = "TTL expired.";
  z[7] = "Command not supported.";
  z[8] = "Address type not supported.";
  socks5ErrorMessages = z;
  z = new string[4];
  z[0] = "";
  z[1] = "Request rejected or failed.";
  z[2] = "Request rejected because SOCKS server cannot connect to identd on the client.";
  z[3] = "Request rejected because the client program and identd report different user-ids.";
  socks4ErrorMessages = z;
  }
  }
}
