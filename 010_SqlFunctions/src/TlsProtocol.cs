/*
 * Runs the SSL 3.0 to TLS 1.3 record and handshake protocol between a record filter and the
 * network. ProcessRecords joins new bytes with any saved fragment, splits them into records,
 * decrypts them and dispatches each by content type; WriteAppData and the Send methods frame and
 * encrypt records, which Output passes to the filter or to a batch. handshakeContext holds the
 * negotiation in progress while activeContext protects the wire, and the state field orders the
 * steps, with each Process method checking it first. Handshake messages collect in
 * handshakeMessages, whose hash feeds Finished, CertificateVerify and the TLS 1.3 key schedule.
 */
using System;
using System.Security;
using System.IO;
using System.Security.Cryptography;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
namespace SqlFunctions
{
	// 
	//  SSL/TLS handshake and record protocol engine for client and server connections.
	// 
	internal sealed class TlsProtocol : IRecordStream
	{
		/// <summary>
		/// Role of this instance. Only the constructor sets it. ReadRecord, ProcessCertificate,
		/// SendChangeCipherSpec, ValidatePeerCertificate and the Finished handling read it to pick
		/// client or server branches.
		/// </summary>
		private bool isClient = true;

		/// <summary>
		/// Serializes WriteAppData so that two writers never interleave their records or take
		/// sequence numbers from the write channel at the same time.
		/// </summary>
		private object writeLock = new object();

		/// <summary>
		/// Guards only the merge of pendingInput with newly received bytes in ProcessRecords; the
		/// parsing that follows runs outside the lock.
		/// </summary>
		private object readLock = new object();

		/// <summary>
		/// Bytes of an incomplete record left by the previous ProcessRecords call, or null when
		/// every received byte was used. SavePendingInput sets it and ProcessRecords puts it in
		/// front of the next input.
		/// </summary>
		private byte[] pendingInput = null;

		/// <summary>
		/// Context whose channels protect records on the wire. StartHandshake clears it. It is
		/// later set to handshakeContext, or for a TLS 1.2 server to a fresh context, and
		/// WriteRecord, EncryptRecord, DecryptRecord and the MAC code read it.
		/// </summary>
		private TlsContext activeContext = null;

		/// <summary>
		/// Context of the negotiation in progress. CreateContext makes it when a hello is sent or
		/// received, and it then gathers randoms, session id, suite, key agreement and master
		/// secret.
		/// </summary>
		private TlsContext handshakeContext = null;

		/// <summary>
		/// Handshake position, checked by every Process method before it parses. 0 means
		/// ClientHello sent, 1 a TLS 1.2 ServerHello read, 2 a server waiting for ClientHello, 3 a
		/// Certificate expected after a request, 4 after a peer Certificate, 8 Finished expected,
		/// 10 connected, 20 closed, 30 and 31 a TLS 1.3 client before and after
		/// EncryptedExtensions.
		/// </summary>
		private int state = 0;

		/// <summary>
		/// Transcript of handshake messages, hashed for Finished, CertificateVerify and the TLS 1.3
		/// secrets. A new buffer is made when a hello starts, and CompleteHandshake sets it to
		/// null.
		/// </summary>
		private PacketBuffer handshakeMessages = null;

		/// <summary>
		/// Server side: when true, and the suite's oB() check is false, a CertificateRequest is
		/// sent. A client that then sends no certificate makes ProcessCertificate throw.
		/// </summary>
		private bool requireClientAuth = false;

		/// <summary>
		/// Certificate sent in Certificate messages and used to choose signature schemes. During
		/// ClientHello the server may replace it with one built from the handler's values.
		/// </summary>
		private ChainCertEntry localCertificate = null;

		/// <summary>
		/// Client-side session, taken from handshakeContext when ChangeCipherSpec is sent and
		/// tagged with targetHost. CreateContext reuses its id and secret when the session is fresh
		/// and the tag matches.
		/// </summary>
		private CacheEntry3 cachedSession = null;

		/// <summary>
		/// When false, CreateContext never reuses cachedSession, even when it is fresh and the host
		/// matches.
		/// </summary>
		private bool resumeSessions = true;

		/// <summary>
		/// When false, ProcessCertificate stops after the first certificate entry, so only the leaf
		/// reaches chain validation.
		/// </summary>
		private bool enforceCertChain = false;

		/// <summary>
		/// True once the current handshake resumes a session. Together with isClient it decides
		/// which side still has to send ChangeCipherSpec and Finished after the peer's Finished
		/// arrives.
		/// </summary>
		private bool resumingSession = false;

		/// <summary>
		/// Server-side session store keyed by session id. Null turns off both the lookup in
		/// FindSession and the saving in StoreSession.
		/// </summary>
		private EntryCache2 sessionStore = null;

		/// <summary>
		/// Bit mask with two bits per version: bits 4-5 for SSL 3.0, 6-7 for TLS 1.0, 8-9 for TLS
		/// 1.1, 10-11 for TLS 1.2 and 12-13 for TLS 1.3. Either bit of a pair enables that version,
		/// and the default 65535 enables all of them.
		/// </summary>
		private int enabledVersions = 65535;

		/// <summary>
		/// Host name sent in the server_name extension and used to tag and match the cached
		/// session. A client also passes it to chain verification unless bit 31 of sslModeFlags is
		/// set.
		/// </summary>
		private string targetHost = null;

		/// <summary>
		/// Non-null only between BeginBatch and EndBatch. While it is set, Output appends records
		/// here so that a whole flight reaches the filter in one call.
		/// </summary>
		private PacketBuffer outputBatch = null;

		/// <summary>
		/// Upper-cased cipher suite selection, passed to TlsCipherContext when suites are offered
		/// or chosen. "*" stands for an unset value.
		/// </summary>
		private string cipherSuiteMode = "*";

		/// <summary>
		/// Application data the record filter has not accepted yet. ReadAppData drains it,
		/// DeliverApplicationData offers it before newer data, and null means nothing is waiting.
		/// </summary>
		private byte[] decryptedData = null;

		/// <summary>
		/// Start of a handshake message that did not fit in its record. ProcessRecord joins it with
		/// the body of the next record and treats the result as handshake data.
		/// </summary>
		private byte[] pendingHandshake = null;

		/// <summary>
		/// Flags from the constructor, passed to chain verification. Bit 31 keeps targetHost out of
		/// the client's host check.
		/// </summary>
		private int sslModeFlags = 0;

		/// <summary>
		/// Allows renegotiation, and makes ClientHellos that do not offer TLS 1.3 carry the
		/// renegotiation_info extension.
		/// </summary>
		private bool renegotiationInfo = true;

		/// <summary>
		/// Hash-signature pairs that ParseSignatureAlgorithms turns into bytes for the TLS 1.2
		/// signature_algorithms extension. A client also passes them to chain verification when K()
		/// holds.
		/// </summary>
		private string signatureAlgorithms12 = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";

		/// <summary>
		/// Comma-separated ALPN names offered in ClientHello. Names longer than 255 characters are
		/// skipped because each name has a one-byte length.
		/// </summary>
		private string protocolNames = "";

		/// <summary>
		/// ALPN result read from the peer's extensions, joined with commas. StartHandshake clears
		/// it.
		/// </summary>
		private string negotiatedProtocols = "";

		/// <summary>
		/// When false, a DHE modulus under 1024 bits in ServerKeyExchange aborts the handshake. It
		/// is also passed to cipher suite selection on both sides.
		/// </summary>
		private bool allowWeakDh = false;

		/// <summary>
		/// Passed to SetGroupParameters when the server creates DHE parameters for
		/// ServerKeyExchange.
		/// </summary>
		private int minDhKeyLength = 1024;

		/// <summary>
		/// Curves for TLS 1.2 ECDHE. A client lists them in supported_groups, and a server keeps
		/// the client groups that also appear here.
		/// </summary>
		private string curves = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";

		/// <summary>
		/// Passed to SetEnabled on both channels of every context that CreateContext makes.
		/// </summary>
		private bool allowResume = true;

		/// <summary>
		/// Turns on the hex dumps of LogBytes and the LogDebug lines, which include keys and
		/// secrets.
		/// </summary>
		private bool debugLogging = false;

		/// <summary>
		/// When set, TraceRecord logs each record sent or received with a one-line description and
		/// a dump.
		/// </summary>
		private bool traceRecords = false;

		/// <summary>
		/// Passed to chain verification. When it is true, a successful result is also logged as a
		/// passed CRL check.
		/// </summary>
		private bool checkCrl = false;

		/// <summary>
		/// Given to the local certificate's l() when SendCertificate builds the chain to send.
		/// </summary>
		private string trustedRoots = "";

		/// <summary>
		/// Passed to chain verification of the peer certificate.
		/// </summary>
		private string expectedServerName = "";

		/// <summary>
		/// Set once TLS 1.3 is negotiated. It switches record framing, encryption, alert handling
		/// and handshake parsing to the TLS 1.3 paths.
		/// </summary>
		private bool isTls13 = false;

		/// <summary>
		/// Versions the client listed in supported_versions. ProcessServerHello rejects a TLS 1.3
		/// answer that names any other version.
		/// </summary>
		private HeaderList offeredVersions = new HeaderList();

		/// <summary>
		/// Suites listed in the last ClientHello. A TLS 1.3 ServerHello must choose one of them.
		/// </summary>
		private int[] offeredCipherSuites = new int[0];

		/// <summary>
		/// TLS 1.3 scheme names. They are sent in signature_algorithms and in CertificateRequest,
		/// and GetSignatureSchemes filters them against the local certificate.
		/// </summary>
		private string signatureAlgorithms13 = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";

		/// <summary>
		/// Groups a TLS 1.3 client offers in supported_groups, and the groups a server accepts from
		/// the client's list.
		/// </summary>
		private string groups13 = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";

		/// <summary>
		/// Groups for which the client creates a key share in its first ClientHello. After a
		/// HelloRetryRequest only the group the server asked for gets a share.
		/// </summary>
		private string keyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";

		/// <summary>
		/// Key agreements made for the key shares of the last ClientHello. ProcessServerHello picks
		/// the one whose group matches the server's share.
		/// </summary>
		private HeaderList keyShares = new HeaderList();

		/// <summary>
		/// Group ids listed in the last ClientHello's supported_groups extension.
		/// </summary>
		private HeaderList offeredGroups = new HeaderList();

		/// <summary>
		/// Raw bytes appended unchanged after all other ClientHello extensions.
		/// </summary>
		private byte[] extensionData = CryptoSettingsBase.L;

		/// <summary>
		/// Extra string passed to chain verification of the peer certificate.
		/// </summary>
		private string clientRandomText = "";

		/// <summary>
		/// Verify data of the last Finished this side sent. Later ClientHellos send it back in
		/// renegotiation_info.
		/// </summary>
		private byte[] localVerifyData = CryptoSettingsBase.L;

		/// <summary>
		/// Error of the last handshake as passed to a FirewallTcpClient handler; null after a
		/// successful handshake.
		/// </summary>
		protected internal CryptoException LastError = null;

		/// <summary>
		/// Layer that receives outgoing bytes, delivered application data, errors and handshake
		/// completion. When it is null, Output drops records and Deliver counts all data as taken.
		/// </summary>
		private IRecordFilter recordFilter = null;

		/// <summary>
		/// Receives log lines and decides on server certificates. SetHandlers sets it when the
		/// handler object implements IShellCommands.
		/// </summary>
		private IShellCommands shellHandler = null;

		/// <summary>
		/// Decides on client certificates and may replace the local certificate during ClientHello.
		/// Set when the handler implements IUploadCommands.
		/// </summary>
		private IUploadCommands uploadHandler = null;

		/// <summary>
		/// When true, WriteRecord(PacketBuffer) sends buffers as they are without a header or
		/// encryption, and ProcessFinished performs the read switch itself.
		/// </summary>
		private bool rawMode = false;

		/// <summary>
		/// TLS 1.3 client handshake traffic secret, made by DeriveHandshakeKeys.
		/// </summary>
		private byte[] clientHandshakeSecret = null;

		/// <summary>
		/// TLS 1.3 server handshake traffic secret, made by DeriveHandshakeKeys.
		/// </summary>
		private byte[] serverHandshakeSecret = null;

		/// <summary>
		/// TLS 1.3 client application traffic secret, made by DeriveTrafficKeys.
		/// </summary>
		private byte[] clientTrafficSecret = null;

		/// <summary>
		/// TLS 1.3 server application traffic secret, made by DeriveTrafficKeys.
		/// </summary>
		private byte[] serverTrafficSecret = null;

		/// <summary>
		/// Body of extension 65445, taken from EncryptedExtensions. In rawMode it is sent again in
		/// later ClientHellos.
		/// </summary>
		private byte[] customHandshakeData = null;

		/// <summary>
		/// Public one-element array. CreateHelloExtensions and SendServerHello write its elements,
		/// one byte each, as the body of extension 11.
		/// </summary>
		public static int[] NoCipherSuites = new int[1];

		// 
		//  Creates a new instance for the client or the server side of a connection.
		// 
		public TlsProtocol(bool client, int modeFlags)
		{
			// The role is fixed for the life of the instance. No other method assigns isClient.
			isClient = client;
			sslModeFlags = modeFlags;
		}

		// 
		//  Sets the local certificate.
		// 
		public void SetLocalCertificate(ChainCertEntry cert)
		{
			localCertificate = cert;
		}

		// 
		//  Determines whether to require client authentication.
		// 
		public void SetRequireClientAuth(bool require)
		{
			requireClientAuth = require;
		}

		// 
		//  Gets the cached session.
		// 
		public object GetSessionState()
		{
			// Exposes the client's cached session so it can be given to another instance through
			// SetSessionState.
			object ret = cachedSession;
			return ret;
		}

		// 
		//  Sets the cached session.
		// 
		public void SetSessionState(object session)
		{
			// Values of any other type, including null, are ignored and the current session is
			// kept.
			if (session is CacheEntry3)
			{
				cachedSession = (CacheEntry3)session;
			}
		}

		// 
		//  Sets the store used to save and look up sessions on the server side.
		// 
		public void SetSessionStore(EntryCache2 srd)
		{
			sessionStore = srd;
		}

		// 
		//  Sets the bit mask of enabled protocol versions.
		// 
		public void SetCipherFlags(int tlsVersions)
		{
			// Uses the two-bits-per-version layout described at enabledVersions. A value of
			// exactly 12288 makes a server refuse every client that does not negotiate TLS 1.3.
			enabledVersions = tlsVersions;
		}

		// 
		//  Sets the flag passed to the record channels of new contexts.
		// 
		public void SetAllowResume(bool force)
		{
			allowResume = force;
		}

		// 
		//  Sets the elliptic curve list.
		// 
		public void SetCurves(string elliptic)
		{
			curves = elliptic;
		}

		// 
		//  Sets the TLS 1.2 signature algorithms.
		// 
		public void SetSignatureAlgorithms12(string cipherSuites)
		{
			signatureAlgorithms12 = cipherSuites;
		}

		// 
		//  Sets the TLS 1.3 signature algorithms.
		// 
		public void SetSigAlgs13(string st)
		{
			signatureAlgorithms13 = st;
		}

		// 
		//  Sets the TLS 1.3 supported groups.
		// 
		public void SetGroups13(string st)
		{
			groups13 = st;
		}

		// 
		//  Sets the TLS 1.3 groups for which key shares are sent.
		// 
		public void SetKeyShareGroups(string keg)
		{
			keyShareGroups = keg;
		}

		// 
		//  Sets whether records are traced to the log.
		// 
		public void SetTraceRecords(bool req)
		{
			traceRecords = req;
		}

		// 
		//  Sets the value used to build the local certificate chain.
		// 
		public void SetTrustedRoots(string st)
		{
			trustedRoots = st;
		}

		// 
		//  Sets the server name passed to certificate chain verification.
		// 
		public void SetServerName(string supported)
		{
			expectedServerName = supported;
		}

		// 
		//  Sets whether certificate revocation lists are checked.
		// 
		public void SetCheckCrl(bool req)
		{
			checkCrl = req;
		}

		// 
		//  Sets the comma separated list of application protocols offered in the ALPN extension.
		// 
		public void SetServerNames(string hosts)
		{
			protocolNames = hosts;
		}

		// 
		//  Gets the negotiated application protocols separated with comma.
		// 
		public string GetProtocolList()
		{
			string ret = negotiatedProtocols;
			return ret;
		}

		// 
		//  Sets whether weak ephemeral Diffie-Hellman keys are accepted.
		// 
		public void SetAllowWeakDh(bool allow)
		{
			allowWeakDh = allow;
		}

		// 
		//  Sets the minimum DHE key length.
		// 
		public void SetMinDhKeyLength(int t)
		{
			minDhKeyLength = t;
		}

		// 
		//  Sets the additional value passed to certificate chain verification.
		// 
		public void SetClientRandom(string s)
		{
			clientRandomText = s;
		}

		// 
		//  Determines whether ssl3.0 is included in the version list.
		// 
		public bool IsSsl3Enabled()
		{
			// True when bit 4 or bit 5 is set; for example 16 or 32 alone enables SSL 3.0.
			bool ret = !((enabledVersions & 48) == 0);
			return ret;
		}

		// 
		//  Determines whether tls1.0 is included in the version list.
		// 
		public bool IsTls10Enabled()
		{
			bool ret = !((enabledVersions & 192) == 0);
			return ret;
		}

		// 
		//  Determines whether tls1.1 is included in the version list.
		// 
		public bool IsTls11Enabled()
		{
			bool ret = !((enabledVersions & 768) == 0);
			return ret;
		}

		// 
		//  Determines whether tls1.2 is included in the version list.
		// 
		public bool IsTls12Enabled()
		{
			bool ret = !((enabledVersions & 3072) == 0);
			return ret;
		}

		// 
		//  Determines whether tls1.3 is included in the version list.
		// 
		public bool IsTls13Enabled()
		{
			// True when bit 12 or bit 13 is set, i.e. any part of 12288 = 0x3000.
			bool ret = !((enabledVersions & 12288) == 0);
			return ret;
		}

		// 
		//  Sets the host name used for SNI and for session lookup.
		// 
		public void SetTargetHost(string protocols)
		{
			targetHost = protocols;
		}

		// 
		//  Sets the cipher suite selection ("*" when empty).
		// 
		public void SetCipherSuiteMode(string st)
		{
			// Null and empty both become "*". The stored value is upper-cased, so "aes" is kept as
			// "AES".
			if (st == null || st.Length == 0)
			{
				st = "*";
			}
			cipherSuiteMode = st.ToUpper();
		}

		// 
		//  Sets whether cached sessions are resumed.
		// 
		public void SetResumeSessions(bool check)
		{
			resumeSessions = check;
		}

		// 
		//  Gets whether all certificates of a received chain are read.
		// 
		public bool IsEnforceCertChain()
		{
			bool ret = enforceCertChain;
			return ret;
		}

		// 
		//  Sets whether all certificates of a received chain are read.
		// 
		public void SetEnforceCertChain(bool value)
		{
			enforceCertChain = value;
		}

		// 
		//  Sets whether renegotiation and the renegotiation_info extension are enabled.
		// 
		public void SetRenegotiationInfo(bool value)
		{
			renegotiationInfo = value;
		}

		// 
		//  Returns whether renegotiation and the renegotiation_info extension are enabled.
		// 
		public bool IsRenegotiationInfoEnabled()
		{
			bool ret = renegotiationInfo;
			return ret;
		}

		// 
		//  Sets raw extension data appended to the ClientHello extensions.
		// 
		public void SetExtensionData(byte[] extBlock)
		{
			extensionData = extBlock;
		}

		// 
		//  Determines whether the handshake is still in progress.
		// 
		public bool IsHandshakeInProgress()
		{
			// Only 10 (connected) and 20 (closed) count as finished, so writers waiting in
			// WriteAppData stop waiting once either is reached.
			bool ret = state != 10 && state != 20;
			return ret;
		}

		/// <summary>
		/// Returns null in every case.
		/// </summary>
		public object GetPlaceholder()
		{
			object ret = null;
			return ret;
		}

		// 
		//  Starts the handshake; a client sends its hello, a server waits for the peer's hello.
		// 
		public void StartHandshake(IRecordFilter filter)
		{
			// The filter must be set before anything is sent, because Output passes the
			// ClientHello to it.
			recordFilter = filter;
			try
			{
				// Clearing both contexts makes the new hello start from scratch. CreateContext
				// copies session data only from a non-null activeContext.
				activeContext = (handshakeContext = null);
				negotiatedProtocols = "";
				if (isClient)
				{
					StartClientHandshake();
				}
				else
				{
					// A server sends nothing first. State 2 lets ProcessClientHello, and the SSL 2
					// hello path in ProcessRecord, accept the peer's hello.
					state = 2;
				}
			}
			catch (Exception e)
			{
				// Reports the error and signals the end of the handshake before the wrapped
				// exception reaches the caller.
				HandleException(e);
				throw new CryptoException(e);
			}
		}

		// 
		//  Sends a close notify alert, or releases the record filter when already closed.
		// 
		public void CloseConnection()
		{
			// The first call sends close_notify (level 1, description 0) and marks the connection
			// closed, ignoring a failed send. A second call detaches the filter instead.
			if (state != 20)
			{
				try
				{
					SendAlert(1, 0);
				}
				catch (Exception)
				{
				}
				state = 20;
			}
			else
			{
				recordFilter = null;
			}
		}

		// 
		//  Gets a flag that specifies whether there exist decrypted data.
		// 
		public bool HasPendingData()
		{
			bool ret = !(decryptedData == null);
			return ret;
		}

		// 
		//  Retrieves decrypted data.
		// 
		public int ReadAppData(byte[] rcvBuffer, int rcvBufferOffset, int maxLen)
		{
			// The caller checks HasPendingData first, since decryptedData must be non-null here.
			// The copy is clamped to the caller's free space and to the amount pending; e.g. 100
			// pending bytes and a 64-byte buffer at offset 16 give 48.
			maxLen = Math.Min(rcvBuffer.Length - rcvBufferOffset, maxLen);
			maxLen = Math.Min(decryptedData.Length, maxLen);
			HelperUtilities.CopyIfNonEmpty(decryptedData, 0, rcvBuffer, rcvBufferOffset, maxLen);
			// Keeps the unread tail; in the example above the other 52 bytes stay pending for the
			// next call.
			if (maxLen < decryptedData.Length)
			{
				decryptedData = StringHelper.r(decryptedData, maxLen, decryptedData.Length - maxLen);
			}
			else
			{
				// Everything was read, so HasPendingData now returns false.
				decryptedData = null;
			}
			int ret = maxLen;
			return ret;
		}

		// 
		//  Processes received bytes, together with any incomplete record left from before.
		// 
		public void ProcessRecords(byte[] buffer, int index, int count)
		{
			// An empty read changes nothing; any saved fragment stays as it is.
			if (count == 0)
			{
				return;
			}
			Exception ex = null;
			PacketBuffer rcv = null;
			lock (readLock)
			{
				// Puts the saved fragment in front of the new bytes so a record split across reads
				// is parsed whole; e.g. 3 saved header bytes plus 200 new bytes give a 203-byte
				// buffer.
				int len = ((pendingInput != null) ? pendingInput.Length : 0);
				rcv = new PacketBuffer(len + count);
				if (len > 0)
				{
					rcv.WriteBytes(pendingInput);
				}
				rcv.WriteBytesRange(buffer, index, count);
			}
			// Exceptions are captured instead of propagating at once, so HandleException can
			// report them and end the handshake before the caller sees a CryptoException.
			try
			{
				ProcessInput(rcv);
			}
			catch (Exception ex2)
			{
				ex = ex2;
			}
			if (ex != null)
			{
				HandleException(ex);
				if (ex is CryptoException)
				{
					throw (CryptoException)ex;
				}
				throw new CryptoException(ex);
			}
			// A close_notify handled in this batch moved the state to 20; the filter's jE is then
			// called with true.
			if (state == 20 && recordFilter != null)
			{
				recordFilter.jE(true);
			}
		}

		// 
		//  Encrypts the given outgoing data.
		// 
		public void WriteAppData(byte[] buffer, int offset, int count, int flags)
		{
			lock (writeLock)
			{
				// After close, the caller's bytes skip the record layer and go straight to the
				// filter's AB.
				if (state == 20 && recordFilter != null)
				{
					recordFilter.AB(buffer, offset, count, flags, count);
					return;
				}
				// Writers wait here, letting the filter process input through FlushOutput, until
				// the handshake reaches state 10 or 20.
				while (IsHandshakeInProgress())
				{
					FlushOutput();
				}
				try
				{
					WriteApplicationData(buffer, offset, count, flags);
				}
				catch (Exception ex)
				{
					HandleException(ex);
					if (ex is CryptoException)
					{
						throw;
					}
					throw new CryptoException(ex);
				}
			}
		}

		// 
		//  Sets the handlers that receive log messages and certificate events.
		// 
		public void SetHandlers(object dUser)
		{
			if (dUser is IShellCommands)
			{
				shellHandler = (IShellCommands)dUser;
			}
			if (dUser is IUploadCommands)
			{
				uploadHandler = (IUploadCommands)dUser;
			}
		}

		// 
		//  Gets a HashAlgorithm instance for the specified hash algorithm.
		// 
		private HashAlgorithm CreateHash(string digest)
		{
			HashAlgorithm ret;
			// Chooses CipherFactory.T when either context passes C() and fails both J() and K();
			// otherwise it chooses CipherFactory.C. The digest name is passed on unchanged.
			if ((activeContext != null && activeContext.C() && !activeContext.J() && !activeContext.K()) || (handshakeContext != null && handshakeContext.C() && !handshakeContext.J() && !handshakeContext.K()))
			{
				ret = CipherFactory.T(digest);
			}
			else
			{
				ret = CipherFactory.C(digest);
			}
			return ret;
		}

		// 
		//  Reports an error to the record filter and the handler.
		// 
		private void ReportError(int code, string err)
		{
			// Each listener gets the error independently. The handler gets it only when it is also
			// a CryptoSettingsBase.
			if (recordFilter != null)
			{
				recordFilter.jQ(new CryptoException(code, err));
			}
			if (shellHandler != null)
			{
				CryptoSettingsBase rc = shellHandler as CryptoSettingsBase;
				if (rc != null)
				{
					rc.OH(code, err);
				}
			}
		}

		// 
		//  Handles a thrown exception.
		// 
		private void HandleException(Exception e)
		{
			CryptoException ex;
			if (e is CryptoException)
			{
				ex = (CryptoException)e;
			}
			else
			{
				ex = new CryptoException(e);
			}
			// The filter gets the error first. The handler then gets its code and the original
			// message text.
			if (recordFilter != null)
			{
				recordFilter.jQ(ex);
			}
			if (shellHandler != null)
			{
				CryptoSettingsBase rc = shellHandler as CryptoSettingsBase;
				if (rc != null)
				{
					rc.OH(ex.o(), e.Message);
				}
			}
			// Outside the connected state an error ends the handshake, so waiters learn of the
			// failure through OnHandshakeDone. Errors after connection only reach the listeners.
			if (state != 10)
			{
				OnHandshakeDone(ex);
			}
		}

		// 
		//  Writes an info message to the log.
		// 
		private void LogInfo(string info)
		{
			if (shellHandler != null)
			{
				shellHandler.Execute(info);
			}
		}

		// 
		//  Lets the handler accept or reject the server certificate.
		// 
		private bool VerifyServerCertificate(byte[] certificateHash, ChainCertEntry certificate, uint validateResult, string msg)
		{
			if (shellHandler != null)
			{
				// A one-element array lets the handler overwrite the decision; it starts as
				// whether chain verification succeeded.
				bool[] valid = new bool[1]
				{
					validateResult == ChainStatus.X
				};
				if (validateResult != ChainStatus.X)
				{
					// The failing status code is prefixed to the message so the handler can see
					// why the default is false.
					msg = "[" + StringHelper.tp((int)validateResult) + "] " + msg;
				}
				shellHandler.ExecuteWithData(certificateHash, certificate.Oe(), certificate.Oy(), msg, valid);
				return valid[0];
			}
			// Without a handler, only a successful verification is accepted.
			return validateResult == ChainStatus.X;
		}

		// 
		//  Notifies the handler and the record filter that the handshake ended, with the error if any.
		// 
		private void OnHandshakeDone(CryptoException e)
		{
			// LastError is recorded only for a FirewallTcpClient handler, which then gets the
			// result; success passes null.
			if (shellHandler != null && shellHandler is FirewallTcpClient)
			{
				FirewallTcpClient rts = (FirewallTcpClient)shellHandler;
				LastError = e;
				rts.OnSslHandshakeComplete(e);
			}
			// The filter's jZ is called on both success and failure.
			if (recordFilter != null)
			{
				recordFilter.jZ();
			}
		}

		// 
		//  Lets the handler inspect or replace the local certificate for an incoming connection.
		// 
		private void RaiseConnectionRequest(string cipherSuites, string signatureSchemes, int[] sig, string[] host, string[] subject, string[] commonName)
		{
			if (uploadHandler != null)
			{
				// The arrays are passed so the handler can overwrite element 0; ProcessClientHello
				// compares them afterwards.
				uploadHandler.SendWithOptions("", cipherSuites, signatureSchemes, sig, host, subject, commonName);
			}
		}

		// 
		//  Lets the handler accept or reject the client certificate.
		// 
		private bool VerifyClientCertificate(byte[] certificateHash, ChainCertEntry certificate, uint validateResult, string msg)
		{
			if (uploadHandler != null)
			{
				bool[] valid = new bool[1]
				{
					validateResult == ChainStatus.X
				};
				if (validateResult != ChainStatus.X)
				{
					msg = "[" + StringHelper.tp((int)validateResult) + "] " + msg;
				}
				// Same decision protocol as VerifyServerCertificate, but through the upload
				// handler with an empty first argument.
				uploadHandler.Upload("", certificateHash, certificate.Oe(), certificate.Oy(), msg, valid);
				return valid[0];
			}
			return validateResult == ChainStatus.X;
		}

		// 
		//  Lets the record filter process pending input while the handshake is running.
		// 
		private void FlushOutput()
		{
			if (recordFilter != null)
			{
				recordFilter.Qf();
			}
		}

		// 
		//  Start to gather outbound data.
		// 
		private void BeginBatch()
		{
			// Starts a fresh buffer for the flight. Any unsent earlier batch would be replaced, so
			// each BeginBatch must be paired with EndBatch.
			outputBatch = new PacketBuffer(16384);
		}

		//
		//  Stop gathering outbound data and send it.
		// 
		private void EndBatch()
		{
			// The field is cleared before Output so the gathered bytes go to the filter rather
			// than back into the batch.
			PacketBuffer vBytes = outputBatch;
			outputBatch = null;
			Output(vBytes);
		}

		// 
		//  Writes application data to the TLS channel.
		// 
		private void WriteApplicationData(byte[] buffer, int offset, int count, int flags)
		{
			int remaining = count;
			while (remaining > 0)
			{
				// Splits the data into chunks of at most 16384 bytes; e.g. 40000 bytes become
				// records of 16384, 16384 and 7232.
				int numToSend = Math.Min(16384, remaining);
				// A renegotiation started between chunks must finish before the next record is
				// encrypted with the new keys.
				while (IsHandshakeInProgress())
				{
					FlushOutput();
				}
				// Content type 23 is application data; the record version comes from
				// activeContext.G.
				WriteRecord(23, activeContext.G, buffer, offset, numToSend);
				// Flag 2 hands each sent chunk to the filter's jj, and flag 3 calls jj with null.
				// Other flags notify nothing.
				if (flags == 2 && recordFilter != null)
				{
					byte[] rData = StringHelper.r(buffer, offset, numToSend);
					recordFilter.jj(rData);
				}
				else if (flags == 3 && recordFilter != null)
				{
					recordFilter.jj(null);
				}
				offset += numToSend;
				remaining -= numToSend;
			}
		}

		// 
		//  Uses the current cipher to encode and write a record to the peer.
		// 
		private void WriteRecord(byte contentType, short recordVersion, PacketBuffer buffer)
		{
			// In rawMode the buffer skips framing and encryption entirely.
			if (rawMode)
			{
				Output(buffer);
				if (traceRecords)
				{
					TraceRecord(buffer, null, true);
				}
			}
			else
			{
				WriteRecord(contentType, recordVersion, buffer.GetBuffer(), 0, buffer.GetLength());
			}
		}

		// 
		//  Uses the current cipher to encode and write the given data to the peer.
		// 
		private void WriteRecord(byte contentType, short recordVersion, byte[] buffer, int offset, int count)
		{
			// TLS 1.3 records always carry 771 in the header, whatever version was negotiated.
			if (isTls13)
			{
				recordVersion = 771;
			}
			PacketBuffer wBytes = CreateRecord(contentType, recordVersion);
			// The header is type, version and a 2-byte length: 5 bytes in all, followed by the
			// data.
			wBytes.WriteUInt16(count);
			wBytes.WriteBytesRange(buffer, offset, count);
			// Records are encrypted only when activeContext exists and its d() holds; before that
			// they go out as plain text.
			if (activeContext != null && activeContext.d())
			{
				// Rewinds so that EncryptRecord can read the header it just wrote.
				wBytes.ResetPosition();
				EncryptRecord(wBytes);
			}
			else
			{
				Output(wBytes);
				if (traceRecords)
				{
					TraceRecord(wBytes, null, true);
				}
			}
		}

		// 
		//  Sets the length of the handshake message, adds it to the handshake hash buffer and sends it.
		// 
		private void SendHandshake(PacketBuffer wb)
		{
			// The length must be filled in before the copy into the transcript, otherwise the hash
			// would cover a zero length.
			SetHandshakeLength(wb);
			handshakeMessages.WriteBytes(wb.GetBuffer());
			WriteRecord(22, handshakeContext.G, wb);
		}

		// 
		//  Updates the handshake buffer (which contains the specified handshake message) to set its length.
		// 
		private void SetHandshakeLength(PacketBuffer wb)
		{
			// The 4-byte header is the type plus a 24-bit length; e.g. a 40-byte buffer gets
			// length 36 written at offset 1.
			int len = wb.GetLength() - 4;
			wb.WriteUInt24At(1, len);
		}

		// 
		//  Sends a fatal alert and throws.
		// 
		private void Fail(int code, string msg)
		{
			// Level 2 makes the alert fatal, and the throw stops processing of the current
			// message.
			SendAlert(2, code);
			throw new CryptoException(msg);
		}

		// 
		//  Encrypts and outputs a record.
		// 
		private void EncryptRecord(PacketBuffer wb)
		{
			// Keeps the real type, because TLS 1.3 moves it inside the encrypted text and puts 23
			// in the outer header.
			byte ct = wb.ReadByte();
			byte contentType = ct;
			short recordVersion = wb.ReadInt16();
			if (isTls13)
			{
				ct = 23;
			}
			// rl is the plaintext length from the header that WriteRecord wrote.
			int rl = wb.ReadInt16();
			PacketBuffer rmb = new PacketBuffer();
			// macLen is the write transform's T(). Below it is also the length of the random
			// prefix and the padding block size.
			int macLen = activeContext.dnd.Transform.T();
			byte[] tls1ApplicationData = wb.ReadBytes(rl);
			// TLS 1.3 inner plaintext is the data, then the real content type, then padLen zero
			// bytes. With padLen 0, 100 bytes become 101.
			if (isTls13)
			{
				LogBytes("AEAD plainText", tls1ApplicationData);
				int padLen = 0;
				byte[] plainTextWithPadding = new byte[tls1ApplicationData.Length + 1 + padLen];
				HelperUtilities.CopyIfNonEmpty(tls1ApplicationData, 0, plainTextWithPadding, 0, tls1ApplicationData.Length);
				plainTextWithPadding[tls1ApplicationData.Length] = contentType;
				for (int i = 0; i < padLen; i++)
				{
					plainTextWithPadding[tls1ApplicationData.Length + i + 1] = 0;
				}
				tls1ApplicationData = plainTextWithPadding;
				LogBytes("AEAD plainTextWithPadding", plainTextWithPadding);
			}
			PacketBuffer output = CreateRecord(ct, recordVersion);
			// When oY() holds, the record is built from a nonce and additional data (logged as
			// AEAD). The other branch appends a MAC and padding before encryption.
			if (activeContext.dnd.Transform.oY())
			{
				PacketBuffer gcm_nonce = new PacketBuffer();
				PacketBuffer gcm_store = new PacketBuffer();
				// Each record takes the next sequence number of the write channel, on both
				// branches.
				long seqNum = activeContext.dnd.NextCounter();
				if (isTls13)
				{
					// The TLS 1.3 nonce is the write IV with the sequence number XORed into its
					// last 8 bytes.
					byte[] iv = activeContext.dnd.Read();
					gcm_nonce.WriteBytes(ApplySequenceNumber(iv, seqNum));
					gcm_store.WriteByte(ct);
					gcm_store.WriteInt16(recordVersion);
					// TLS 1.3 additional data is the outer header as sent: type 23, 771 and the
					// ciphertext length, i.e. plaintext plus oi(), the size DecryptRecord reads as
					// the tag.
					gcm_store.WriteUInt16(tls1ApplicationData.Length + activeContext.dnd.Transform.oi());
				}
				else
				{
					// The TLS 1.2 nonce is the implicit part from Read() followed by the 8-byte
					// sequence number, which is also sent as the explicit nonce.
					gcm_nonce.WriteBytes(activeContext.dnd.Read());
					gcm_nonce.WriteUInt64(seqNum);
					// TLS 1.2 additional data: sequence number, type, version and plaintext
					// length, 13 bytes.
					gcm_store.WriteUInt64(seqNum);
					gcm_store.WriteByte(ct);
					gcm_store.WriteInt16(recordVersion);
					gcm_store.WriteUInt16(rl);
				}
				// The nonce and additional data are set before each encryption; the null is the
				// tag, which only decryption supplies.
				activeContext.dnd.Transform.o(gcm_nonce.ToArray(), gcm_store.ToArray(), null);
				if (debugLogging)
				{
					LogBytes("AEAD encrypt Nonce", gcm_nonce.ToArray());
					LogBytes("AEAD encrypt additional_data", gcm_store.ToArray());
					LogBytes("AEAD encrypt Key", activeContext.dnd.Transform.p());
				}
				byte[] encryptedData = activeContext.dnd.Transform.n(tls1ApplicationData);
				LogBytes("AEAD encrypted data+tag", encryptedData);
				if (isTls13)
				{
					output.WriteUInt16(encryptedData.Length);
					output.WriteBytes(encryptedData);
				}
				else
				{
					// The explicit nonce counts toward the record length; e.g. 100 bytes of
					// ciphertext with tag give a length of 108.
					output.WriteUInt16(8 + encryptedData.Length);
					output.WriteUInt64(seqNum);
					output.WriteBytes(encryptedData);
				}
				Output(output);
			}
			else
			{
				// For transforms where oA() is false, a random block of macLen bytes leads the
				// plaintext when b() holds; DecryptRecord removes it again.
				if (!activeContext.dnd.Transform.oA() && activeContext.b())
				{
					byte[] rb = CipherFactory.qq(macLen);
					rmb.WriteBytes(rb);
				}
				rmb.WriteBytes(tls1ApplicationData);
				long seqNum = activeContext.dnd.NextCounter();
				// The MAC covers only the data, not the random prefix, with the sequence number
				// just taken.
				AppendMac(tls1ApplicationData, rmb, seqNum, ct);
				if (!activeContext.dnd.Transform.oA())
				{
					int workBytesLength = rmb.GetLength();
					int blockLen = macLen;
					// Pads so that data, padding and the length byte fill whole blocks, each pad
					// byte holding the count. E.g. 16-byte blocks and 37 bytes give 16 - 38 % 16 =
					// 10, so 11 bytes are added for 48.
					int padding = blockLen - (workBytesLength + 1) % blockLen;
					// When length plus one is already a multiple of the block, the formula yields
					// a whole block; that becomes 0 so only the length byte is added (31 bytes
					// become 32).
					if (padding == blockLen)
					{
						padding = 0;
					}
					for (int padIdx = 0; padIdx < padding; padIdx++)
					{
						rmb.WriteByteFromInt(padding);
					}
					rmb.WriteByteFromInt(padding);
				}
				byte[] toSend = rmb.ToArray();
				LogBytes("Plain", toSend);
				byte[] crypted = activeContext.dnd.Transform.n(toSend);
				LogBytes("Encrypted", crypted);
				output.WriteUInt16(crypted.Length);
				output.WriteBytes(crypted);
				Output(output);
			}
			// The trace shows the plaintext record together with the encrypted one.
			if (traceRecords)
			{
				TraceRecord(wb, output, true);
			}
		}

		// 
		//  Sends the bytes to the peer, or adds them to the current output batch.
		// 
		private void Output(PacketBuffer vBytes)
		{
			byte[] bytes = vBytes.GetBuffer();
			int length = vBytes.GetLength();
			// Without a batch the bytes go straight to the filter; with no filter they are
			// dropped.
			if (outputBatch == null)
			{
				if (recordFilter != null)
				{
					recordFilter.AB(bytes, 0, length, 1, length);
				}
			}
			else
			{
				outputBatch.WriteBytesRange(bytes, 0, length);
			}
		}

		// 
		//  Creates a buffer holding a record header without length.
		// 
		private PacketBuffer CreateRecord(byte contentType, short recordVersion)
		{
			// Only type and version are written; the caller adds the length.
			PacketBuffer ret = new PacketBuffer();
			ret.WriteByte(contentType);
			ret.WriteInt16(recordVersion);
			PacketBuffer wBytes = ret;
			return wBytes;
		}

		// 
		//  Creates a buffer holding a handshake message header with an empty length.
		// 
		private PacketBuffer CreateHandshake(byte type)
		{
			PacketBuffer hsBytes = new PacketBuffer();
			hsBytes.WriteByte(type);
			// Placeholder length, filled in by SetHandshakeLength once the body is complete.
			hsBytes.WriteUInt24(0);
			PacketBuffer ret = hsBytes;
			return ret;
		}

		// 
		//  Parses a length-prefixed list of integers.
		// 
		private static int ParseList(PacketBuffer buf, int sizeBytes, int sizeOfData, HeaderList dataContainer)
		{
			int sizeParsed = 0;
			int wholeSize = 0;
			// The prefix gives the list length in bytes, not in items.
			switch (sizeBytes)
			{
			case 1:
				wholeSize = buf.ReadByte();
				break;
			case 2:
				wholeSize = buf.ReadInt16();
				break;
			case 3:
				wholeSize = buf.ReadUInt24();
				break;
			case 4:
				wholeSize = buf.ReadUInt32();
				break;
			default:
				throw new CryptoException("Invalid sizeBytes=" + sizeBytes);
			}
			// Reads items until that many bytes are used; e.g. a 2-byte prefix of 6 with 2-byte
			// items reads 3 values.
			while (sizeParsed < wholeSize)
			{
				switch (sizeOfData)
				{
				case 1:
				{
					int data = buf.ReadByte();
					dataContainer.Add(data);
					sizeParsed += sizeOfData;
					break;
				}
				case 2:
				{
					int data = buf.ReadInt16();
					dataContainer.Add(data);
					sizeParsed += sizeOfData;
					break;
				}
				case 3:
				{
					int data = buf.ReadUInt24();
					dataContainer.Add(data);
					sizeParsed += sizeOfData;
					break;
				}
				case 4:
				{
					int data = buf.ReadUInt32();
					dataContainer.Add(data);
					sizeParsed += sizeOfData;
					break;
				}
				default:
					sizeParsed += sizeOfData;
					throw new CryptoException("Invalid intSize=" + sizeOfData);
				}
			}
			// Returns the bytes consumed including the prefix, so callers can compare it with the
			// extension length; 8 in the example.
			return sizeParsed + sizeBytes;
		}

		// 
		//  Parses a length-prefixed list of items, each with a type and a length-prefixed value.
		// 
		private static int ParseItems(PacketBuffer buf, int sizeBytes, int sizeOfDataType, int sizeOfDataLength, HeaderList dataTypeContainer, HeaderList dataContainer)
		{
			int sizeParsed = 0;
			int wholeSize = 0;
			switch (sizeBytes)
			{
			case 1:
				wholeSize = buf.ReadByte();
				break;
			case 2:
				wholeSize = buf.ReadInt16();
				break;
			case 3:
				wholeSize = buf.ReadUInt24();
				break;
			case 4:
				wholeSize = buf.ReadUInt32();
				break;
			default:
				throw new CryptoException("Invalid sizeBytes=" + sizeBytes);
			}
			// Unlike ParseList, the prefix is counted before the loop, so the loop bound adds it
			// back.
			sizeParsed += sizeBytes;
			while (sizeParsed < wholeSize + sizeBytes)
			{
				int type = 0;
				switch (sizeOfDataType)
				{
				// A type size of 0 reads no type and leaves dataTypeContainer untouched.
				case 0:
					break;
				case 1:
					type = buf.ReadByte();
					dataTypeContainer.Add(type);
					break;
				case 2:
					type = buf.ReadInt16();
					dataTypeContainer.Add(type);
					break;
				case 3:
					type = buf.ReadUInt24();
					dataTypeContainer.Add(type);
					break;
				case 4:
					type = buf.ReadUInt32();
					dataTypeContainer.Add(type);
					break;
				default:
					throw new CryptoException("Invalid typeSize=" + sizeOfDataType);
				}
				sizeParsed += sizeOfDataType;
				int itemLen = 0;
				switch (sizeOfDataLength)
				{
				case 1:
					itemLen = buf.ReadByte();
					break;
				case 2:
					itemLen = buf.ReadInt16();
					break;
				case 3:
					itemLen = buf.ReadUInt24();
					break;
				case 4:
					itemLen = buf.ReadUInt32();
					break;
				default:
					throw new CryptoException("Invalid itemLenSize=" + sizeOfDataLength);
				}
				sizeParsed += sizeOfDataLength;
				byte[] item = buf.ReadBytes(itemLen);
				sizeParsed += itemLen;
				dataContainer.Add(item);
			}
			// Includes the prefix; e.g. one item with a 2-byte type, 2-byte length and 5 data
			// bytes under a 2-byte prefix returns 11.
			return sizeParsed;
		}

		// 
		//  Reads the TLS 1.3 EncryptedExtensions message.
		// 
		private int ProcessEncryptedExtensions(PacketBuffer buf)
		{
			int extLen = buf.ReadInt16();
			int index = 0;
			while (index < extLen)
			{
				// Masked so the type is read as unsigned and large ids such as 65445 match their
				// case.
				int extType = buf.ReadInt16() & 0xFFFF;
				int extLenItem = buf.ReadInt16();
				// The index moves past the whole entry up front, so each case must use exactly
				// extLenItem bytes.
				index += 4 + extLenItem;
				switch (extType)
				{
				// Type 0 is accepted and its body skipped.
				case 0:
					buf.Advance(extLenItem);
					break;
				case 1:
					buf.Advance(extLenItem);
					// Each extension in this set is skipped and then refused with alert 47.
					Fail(47, "Unsupported extension: EXT_MAX_FRAGMENT_LENGTH");
					break;
				case 10:
				{
					HeaderList supportedGroupData = new HeaderList();
					// The group list must fill its extension exactly; the values themselves are
					// not used.
					int dataParsedSuppyGroup = ParseList(buf, 2, 2, supportedGroupData);
					if (dataParsedSuppyGroup != extLenItem)
					{
						Fail(50, "Invalid EXT_SUPPORTED_GROUPS size.");
					}
					break;
				}
				case 14:
					buf.Advance(extLenItem);
					Fail(47, "Unsupported extension: EXT_USE_SRTP");
					break;
				case 15:
					buf.Advance(extLenItem);
					Fail(47, "Unsupported extension: EXT_HEARTBEAT");
					break;
				case 16:
				{
					// Skips the list length. Each name then has a one-byte length; e.g. body 00 03
					// 02 'h2' starts at Offset 2, reads length 2 and ends at 5 = extLenItem.
					buf.ReadInt16();
					int Offset = 2;
					negotiatedProtocols = "";
					while (Offset < extLenItem)
					{
						int Len3 = buf.ReadByte() & 0xFF;
						if (negotiatedProtocols.Length > 0 && Len3 > 0)
						{
							negotiatedProtocols += ",";
						}
						if (Len3 > 0)
						{
							negotiatedProtocols += StringHelper.tU(buf.ReadBytes(Len3));
						}
						Offset += Len3 + 1;
					}
					break;
				}
				case 19:
					buf.Advance(extLenItem);
					Fail(47, "Unsupported extension: EXT_CLIENT_CERTIFICATE_TYPE");
					break;
				case 42:
					buf.Advance(extLenItem);
					Fail(47, "Unsupported extension: EXT_EARLY_DATA");
					break;
				case 65445:
					// Kept so that a later ClientHello in rawMode can send it back.
					customHandshakeData = buf.ReadBytes(extLenItem);
					break;
				default:
					buf.Advance(extLenItem);
					Fail(47, "Unsupported extension: " + extType);
					break;
				}
			}
			// 31 tells ProcessCertificate and ProcessCertificateRequest13 that EncryptedExtensions
			// arrived.
			state = 31;
			// Adds the 2-byte list length, so the caller can compare the result with the message
			// length.
			return index + 2;
		}

		// 
		//  Reads the new session ticket message and returns the number of bytes read.
		// 
		private int ProcessNewSessionTicket(PacketBuffer buf)
		{
			int readLen = 0;
			// Fields are read only to move past them; neither the ticket nor its values are
			// stored.
			int ticket_lifetime_hint = buf.ReadUInt32();
			readLen += 4;
			int ticket_age_add = buf.ReadUInt32();
			readLen += 4;
			int tno = buf.ReadByte();
			readLen++;
			byte[] ticket_nonce = buf.ReadBytes(tno);
			readLen += tno;
			int ls = buf.ReadInt16();
			readLen += 2;
			byte[] ticket = buf.ReadBytes(ls);
			readLen += ticket.Length;
			HeaderList extType = new HeaderList();
			HeaderList ExtData = new HeaderList();
			// The ticket's extensions are parsed only for their length.
			readLen += ParseItems(buf, 2, 2, 2, extType, ExtData);
			// Sum of all field sizes, checked against the message length by the caller.
			return readLen;
		}

		// 
		//  Decrypts a single record if needed and dispatches it by content type.
		// 
		private void ProcessRecord(PacketBuffer rcv)
		{
			PacketBuffer rmb = rcv;
			PacketBuffer tmpBuff = new PacketBuffer();
			// After close, received bytes go to the filter as they are, header included.
			if (state == 20)
			{
				Deliver(rmb.GetBuffer(), 0, rmb.GetLength());
			}
			else
			{
				byte ct = rmb.GetByteAt(0);
				// Only when the active context's a() holds. In TLS 1.3 only type-23 records are
				// decrypted; records of other types are parsed as they arrived.
				if (activeContext != null && activeContext.a() && (!isTls13 || ct == 23))
				{
					if (traceRecords)
					{
						// Copies the ciphertext before decryption, for the trace.
						tmpBuff.WriteBytes(rcv.ToArray());
					}
					rmb = DecryptRecord(rmb);
				}
				// A fallback version, overwritten from the header below when no fragment is
				// pending.
				int version = ((activeContext != null) ? activeContext.G : ((handshakeContext == null) ? GetMaxVersion() : handshakeContext.G));
				int recordLength = 0;
				// A fragment left by ProcessHandshakeRecord is joined with this record's body,
				// skipping its 5-byte header. The result is handshake data with no header to read.
				if (pendingHandshake != null)
				{
					byte[] data = ChainStatus.W(pendingHandshake, rmb.GetBytesFrom(5));
					rmb = new PacketBuffer(data);
					ct = 22;
					recordLength = data.Length;
					pendingHandshake = null;
				}
				else
				{
					ct = rmb.ReadByte();
					version = rmb.ReadInt16();
					recordLength = rmb.ReadInt16();
				}
				if (traceRecords)
				{
					TraceRecord(rmb, (tmpBuff.GetLength() > 0) ? tmpBuff : null, false);
				}
				switch (ct)
				{
				case 22:
					ProcessHandshakeRecord(rmb, recordLength);
					break;
				case 21:
					ProcessAlert(rmb);
					break;
				case 20:
					ProcessChangeCipherSpec();
					break;
				case 23:
					DeliverApplicationData(rmb, recordLength);
					break;
				// Unknown types are allowed only while a server waits for a hello, where an SSL 2
				// hello is parsed from the raw bytes.
				default:
					if (state == 2)
					{
						ProcessSsl2Hello(rcv);
						break;
					}
					throw new CryptoException(278, "SSL data packet with unknown Content Type");
				}
			}
		}

		// 
		//  Process v2 hello packets.
		// 
		private void ProcessSsl2Hello(PacketBuffer rcv)
		{
			rcv.ResetPosition();
			// The SSL 2 header is a 2-byte length with the high bit set; masking gives the body
			// length, e.g. 0x8031 gives 49.
			int length = rcv.ReadInt16() & 0x7FFF;
			byte messageType = rcv.ReadByte();
			byte ct = messageType;
			// Only message type 1 is accepted.
			if (ct != 1)
			{
				throw new CryptoException(278, "SSL 2.0 not supported");
			}
			// A new transcript starts with the body, after the 2-byte header.
			handshakeMessages = new PacketBuffer();
			AddHandshakeMessage(messageType, rcv, 2, length);
			ProcessSsl2ClientHello(rcv);
		}

		// 
		//  Writes data to handshake hash buffer (for calculating verify data hash at a later date).
		// 
		private void AddHandshakeMessage(byte type, PacketBuffer buf, int offset, int count)
		{
			// Type 0 never enters the transcript.
			if (type != 0)
			{
				handshakeMessages.WriteBytesRange(buf.GetBuffer(), offset, count);
			}
		}

		// 
		//  Builds the per-record nonce by XOR-ing the sequence number into a copy of the IV.
		// 
		internal byte[] ApplySequenceNumber(byte[] iv, long sequenceNumber)
		{
			byte[] ret = StringHelper.J(iv);
			for (int i = 0; i < 8; i++)
			{
				// XORs byte i of the sequence number into the i-th byte from the end; e.g.
				// sequence 1 flips the lowest bit of the last byte.
				ret[ret.Length - i - 1] ^= (byte)((sequenceNumber >> i * 8) & 0xFF);
			}
			return ret;
		}

		// 
		//  Decrypts a record and checks its tag or MAC and padding.
		// 
		private PacketBuffer DecryptRecord(PacketBuffer rcv)
		{
			PacketBuffer inBuf = new PacketBuffer();
			byte ct = rcv.ReadByte();
			short rcvVersion = rcv.ReadInt16();
			int rcvLength = rcv.ReadInt16();
			if (activeContext.j.Transform.oY())
			{
				PacketBuffer nonce = new PacketBuffer();
				PacketBuffer additionalData = new PacketBuffer();
				byte[] theBuffer = CryptoSettingsBase.L;
				byte[] tag = CryptoSettingsBase.L;
				long seqNum;
				if (isTls13)
				{
					// A TLS 1.3 record must be longer than the tag, since the inner type byte is
					// always present.
					if (rcvLength <= activeContext.j.Transform.oi())
					{
						SendAlert(2, 50);
						throw new CryptoException(286, "AEAD encrypted packet is too short.");
					}
					// The nonce is built as in EncryptRecord, from the read IV and the next read
					// sequence number.
					byte[] iv = activeContext.j.Read();
					seqNum = activeContext.j.NextCounter();
					nonce.WriteBytes(ApplySequenceNumber(iv, seqNum));
					// Everything before the last oi() bytes is ciphertext, and those bytes are the
					// tag.
					theBuffer = rcv.ReadBytes(rcv.GetRemaining() - activeContext.j.Transform.oi());
					tag = rcv.ReadBytes(activeContext.j.Transform.oi());
					// The additional data is the received header exactly as it arrived.
					additionalData.WriteByte(ct);
					additionalData.WriteInt16(rcvVersion);
					additionalData.WriteUInt16(rcvLength);
				}
				else
				{
					// A TLS 1.2 record must hold at least the 8-byte explicit nonce and the tag.
					if (rcvLength < 8 + activeContext.j.Transform.oi())
					{
						SendAlert(2, 50);
						throw new CryptoException(286, "AEAD encrypted packet is too short.");
					}
					seqNum = activeContext.j.NextCounter();
					byte[] explicitNonce = rcv.ReadBytes(8);
					// E.g. a 124-byte record with a 16-byte tag holds 100 bytes of ciphertext.
					int dataLength = rcvLength - 8 - activeContext.j.Transform.oi();
					// The nonce is the implicit part from h() followed by the explicit nonce taken
					// from the record.
					nonce.WriteBytes(activeContext.j.Transform.h());
					nonce.WriteBytes(explicitNonce);
					// Additional data uses this side's read sequence number, not the explicit
					// nonce, together with type, version and plaintext length.
					additionalData.WriteUInt64(seqNum);
					additionalData.WriteByte(ct);
					additionalData.WriteInt16(rcvVersion);
					additionalData.WriteUInt16(dataLength);
					theBuffer = rcv.ReadBytes(dataLength);
					tag = rcv.ReadBytes(activeContext.j.Transform.oi());
				}
				try
				{
					// Any exception from this call or the decryption below is caught and turned
					// into fatal alert 20 with a generic message.
					activeContext.j.Transform.o(nonce.ToArray(), additionalData.ToArray(), tag);
					if (debugLogging)
					{
						LogBytes("AEAD decrypt Nonce", nonce.ToArray());
						LogBytes("AEAD decrypt additional_data", additionalData.ToArray());
						LogBytes("AEAD decrypt tag", tag);
						LogBytes("AEAD encrypt Key", activeContext.j.Transform.p());
						LogBytes("AEAD encrypted data", theBuffer);
					}
					byte[] buffer = activeContext.j.Transform.T(theBuffer);
					LogBytes("PlainText from Decrypted", buffer);
					if (isTls13)
					{
						int MessageLen = 0;
						// Strips TLS 1.3 zero padding from the end; the first nonzero byte is the
						// real type. E.g. 41 42 17 00 00 gives MessageLen 2, type 23 and data 41
						// 42.
						for (int idx = buffer.Length - 1; idx >= 0 && buffer[idx] == 0; idx--)
						{
							MessageLen++;
						}
						byte realContentType = buffer[buffer.Length - MessageLen - 1];
						if (debugLogging)
						{
							LogDebug("Data realContentType:" + realContentType);
						}
						buffer = StringHelper.r(buffer, 0, buffer.Length - MessageLen - 1);
						// The rebuilt header carries the inner type so that ProcessRecord
						// dispatches on it.
						inBuf.WriteByte(realContentType);
					}
					else
					{
						inBuf.WriteByte(ct);
					}
					inBuf.WriteInt16(rcvVersion);
					LogBytes("AEAD decrypted plaintext", buffer);
					inBuf.WriteUInt16(buffer.Length);
					inBuf.WriteBytes(buffer);
				}
				catch (Exception exx)
				{
					if (debugLogging)
					{
						LogDebug("AEAD decrypt failed. (" + CryptoException.W(exx) + ")");
					}
					SendAlert(2, 20);
					throw new CryptoException(286, "AEAD decrypt failed.");
				}
			}
			else
			{
				inBuf.WriteByte(ct);
				inBuf.WriteInt16(rcvVersion);
				byte[] theBuffer = rcv.ReadBytes(rcvLength);
				LogBytes("Encrypted data", theBuffer);
				byte[] buffer = activeContext.j.Transform.T(theBuffer);
				LogBytes("Decrypted data", buffer);
				int bufferLen = buffer.Length;
				int totalPaddingLen = 0;
				int totalTagLen = 0;
				if (!activeContext.j.Transform.oA())
				{
					// The last byte holds the padding length; a value as large as the buffer
					// cannot be padding.
					totalPaddingLen = (buffer[bufferLen - 1] & 0xFF);
					if (totalPaddingLen >= bufferLen)
					{
						SendAlert(2, 20);
						throw new CryptoException(286, "Invalid padding found in encrypted packet");
					}
					// With b(), the first T() bytes are the random prefix written by
					// EncryptRecord; they are left out of the MAC and the output.
					if (activeContext.b())
					{
						totalTagLen += activeContext.j.Transform.T();
					}
				}
				int macSize = activeContext.j.Transform.J();
				// Content ends where the MAC starts. E.g. 64 decrypted bytes, a 20-byte MAC and
				// pad value 10 give 64 - 20 - 11 = 33, leaving 17 bytes of data after a 16-byte
				// prefix.
				int contentLength = bufferLen - macSize - ((activeContext.j.Transform.oA()) ? 0 : (totalPaddingLen + 1));
				// The sequence number advances before the checks, whether or not they pass.
				long seqNum = activeContext.j.NextCounter();
				byte[] mac = ComputeMac(activeContext.j, buffer, totalTagLen, contentLength - totalTagLen, seqNum, ct);
				if (!activeContext.j.Transform.oA())
				{
					// Pad bytes are compared with the pad length only when activeContext.C()
					// holds.
					if (activeContext.C())
					{
						for (int i = bufferLen - 2; i > bufferLen - 1 - totalPaddingLen; i--)
						{
							if (buffer[i] != (byte)totalPaddingLen)
							{
								SendAlert(2, 20);
								throw new CryptoException(286, "Invalid padding found in encrypted packet");
							}
						}
					}
				}
				// The MAC is compared byte by byte, and the first mismatch aborts with fatal alert
				// 20.
				for (int macIndex = 0; macIndex < macSize; macIndex++)
				{
					if (buffer[contentLength + macIndex] != mac[macIndex])
					{
						SendAlert(2, 20);
						throw new CryptoException(286, "Invalid MAC found in encrypted packet");
					}
				}
				// The rebuilt length excludes prefix, MAC and padding.
				inBuf.WriteUInt16(contentLength - totalTagLen);
				inBuf.WriteBytesRange(buffer, totalTagLen, contentLength - totalTagLen);
			}
			// Rewinds so that ProcessRecord reads the rebuilt header from the start.
			inBuf.ResetPosition();
			return inBuf;
		}

		// 
		//  Keeps the unprocessed rest of the input for the next call.
		// 
		private void SavePendingInput(PacketBuffer buf, int offset)
		{
			// When nothing is left, pendingInput becomes null so the next call starts clean.
			int remaining = buf.GetLength() - offset;
			if (remaining == 0)
			{
				pendingInput = null;
			}
			else
			{
				pendingInput = buf.GetBytesFrom(offset);
			}
		}

		// 
		//  Reads a single record from the specified buffer, or returns null when it is incomplete.
		// 
		private PacketBuffer ReadRecord(PacketBuffer rcv, int offset)
		{
			int remaining = rcv.GetLength() - offset;
			// Fewer than 5 bytes cannot hold a record header, so they are kept for the next call.
			if (remaining < 5)
			{
				SavePendingInput(rcv, offset);
				return null;
			}
			byte ct = rcv.GetByteAt(offset);
			// When ChainStatus.q accepts the first byte, the record length comes from bytes 3-4 of
			// the header.
			if (ChainStatus.q(ct))
			{
				int messageLength3 = rcv.ReadInt16At(offset + 3);
				// An incomplete record, e.g. a header announcing 300 bytes with only 200 after it,
				// is kept whole until more arrives.
				if (remaining < messageLength3 + 5)
				{
					SavePendingInput(rcv, offset);
					return null;
				}
				int packetLength3 = messageLength3 + 5;
				return new PacketBuffer(rcv.GetBuffer(), offset, packetLength3);
			}
			// Other bytes are taken as an SSL 2 hello, which only a server accepts.
			if (isClient)
			{
				throw new CryptoException(276, "Unrecognized SSL packet data received.");
			}
			// The SSL 2 length is the first 2 bytes without the high bit, plus the 2 header bytes.
			int messageLength2 = rcv.ReadInt16At(0) & 0x7FFF;
			if (remaining < messageLength2 + 2)
			{
				SavePendingInput(rcv, offset);
				return null;
			}
			return new PacketBuffer(rcv.GetBuffer(), offset, messageLength2 + 2);
		}

		// 
		//  Processes all complete records in the input.
		// 
		private void ProcessInput(PacketBuffer rcv)
		{
			int offset = 0;
			bool done = false;
			while (!done)
			{
				PacketBuffer wb = ReadRecord(rcv, offset);
				// Complete records are processed in order. The loop ends when ReadRecord has saved
				// the incomplete rest, or nothing is left.
				if (wb != null && wb.GetLength() != 0)
				{
					offset += wb.GetLength();
					ProcessRecord(wb);
				}
				else
				{
					done = true;
				}
			}
		}

		// 
		//  Passes decrypted application data to the record filter and keeps what it did not take.
		// 
		private void DeliverApplicationData(PacketBuffer buf, int length)
		{
			if (recordFilter != null)
			{
				int written = 0;
				int offset = buf.GetPosition();
				byte[] buffer = buf.GetBuffer();
				// Older undelivered data goes first to keep the order. If the filter still refuses
				// part of it, the new data is queued behind it without being offered.
				if (decryptedData != null)
				{
					written = Deliver(decryptedData, 0, decryptedData.Length);
					if (written < decryptedData.Length)
					{
						PacketBuffer temp = new PacketBuffer(decryptedData.Length - written + length);
						temp.WriteBytesRange(decryptedData, written, decryptedData.Length - written);
						temp.WriteBytesRange(buffer, offset, length);
						decryptedData = temp.GetBuffer();
						return;
					}
				}
				written = Deliver(buffer, offset, length);
				if (written < length)
				{
					// The part the filter did not take waits for ReadAppData or the next delivery.
					decryptedData = StringHelper.r(buffer, offset + written, length - written);
				}
				else
				{
					decryptedData = null;
				}
			}
		}

		// 
		//  Passes data to the record filter and returns how many bytes it took.
		// 
		private int Deliver(byte[] data, int offset, int length)
		{
			int ret;
			if (recordFilter != null)
			{
				ret = recordFilter.wk(data, offset, length);
			}
			else
			{
				// Without a filter, all data counts as taken.
				ret = length;
			}
			return ret;
		}

		// 
		//  Passes the remaining decrypted data to the record filter.
		// 
		private void FlushDecryptedData()
		{
			if (recordFilter != null && decryptedData != null)
			{
				Deliver(decryptedData, 0, decryptedData.Length);
			}
		}

		// 
		//  Adds an alert to the handshake hash buffer.
		// 
		private void AddAlertMessage(PacketBuffer buf)
		{
			// Adds the whole alert record, header included, to the transcript.
			AddHandshakeMessage(21, buf, 0, buf.GetLength());
		}

		// 
		//  Reads warning/alerts.
		// 
		private void ProcessAlert(PacketBuffer buf)
		{
			// An alert body is the level byte followed by the description byte.
			byte al = buf.ReadByte();
			byte ad = buf.ReadByte();
			string message = ChainStatus.x(ad, isTls13);
			// In TLS 1.3, description 1 is also added to the transcript.
			if (isTls13 && ad == 1)
			{
				AddAlertMessage(buf);
			}
			// close_notify (0): delivers buffered data, answers with this side's close_notify
			// unless already closed, then sets state 20. ProcessRecords then tells the filter.
			if (ad == 0)
			{
				FlushDecryptedData();
				LogInfo("Received ALERT_CLOSE_NOTIFY, closing SSL connection");
				if (state != 20)
				{
					try
					{
						SendAlert(1, 0);
					}
					catch (CryptoException)
					{
					}
				}
				state = 20;
			}
			else if (al == 2)
			{
				HandleException(new CryptoException(286, "Received fatal alert: " + message));
			}
			else
			{
				// Warnings are only logged; the connection continues.
				LogInfo("Warning Alert: " + message);
			}
		}

		// 
		//  Reads a cipher-spec change.
		// 
		private void ProcessChangeCipherSpec()
		{
			// On a first handshake the handshake context becomes active; during renegotiation only
			// its read channel and state move into the existing active context.
			if (activeContext == null)
			{
				activeContext = handshakeContext;
			}
			// Takes over the read channel j and resets it before y() copies the handshake context
			// and v() runs.
			activeContext.j = handshakeContext.j;
			activeContext.j.Reset();
			LogInfo("ChangeCipherSpec message received. Switching read context");
			activeContext.y(handshakeContext);
			activeContext.v();
		}

		// 
		//  Splits a handshake record into messages; keeps an incomplete message for the next record.
		// 
		private void ProcessHandshakeRecord(PacketBuffer buf, int length)
		{
			// One record may hold several handshake messages, or only part of one.
			while (length > 0)
			{
				int start = buf.GetPosition();
				// The length is the 24-bit field after the type byte; adding 4 covers the header.
				int msgLength2 = buf.ReadUInt24At(start + 1);
				int msgContentLength2 = msgLength2 + 4;
				// Exactly one message is left, so it is parsed in place.
				if (msgContentLength2 == length)
				{
					ProcessHandshakeMessage(buf);
					pendingHandshake = null;
					length -= msgContentLength2;
				}
				else if (msgContentLength2 < length)
				{
					PacketBuffer group_buffer = new PacketBuffer(buf.ReadBytes(msgContentLength2));
					ProcessHandshakeMessage(group_buffer);
					pendingHandshake = null;
					length -= msgContentLength2;
				}
				else
				{
					pendingHandshake = buf.GetBytesFrom(start);
					length = 0;
				}
			}
		}

		// 
		//  Processes a single handshake message.
		// 
		public void ProcessHandshakeMessage(PacketBuffer buf)
		{
			// Start of the message header, used to copy the whole message into the transcript.
			int msgMarker2 = buf.GetPosition();
			byte msgType2 = buf.ReadByte();
			int msgLength2 = buf.ReadUInt24();
			int msgContentLength2 = msgLength2 + 4;
			int returnlen;
			switch (msgType2)
			{
			// NewSessionTicket is not added to the transcript.
			case 4:
				if (debugLogging)
				{
					LogBytes("NEW_SESSION_TICKET", buf.GetBytesAt(msgMarker2, msgContentLength2));
				}
				returnlen = ProcessNewSessionTicket(buf);
				if (returnlen != msgLength2)
				{
					Fail(50, "Invalid NEW_SESSION_TICKET length.");
				}
				break;
			case 8:
				if (debugLogging)
				{
					LogBytes("EncryptedExtensions", buf.GetBytesAt(msgMarker2, msgContentLength2));
				}
				// Most messages enter the transcript before they are processed, because their
				// handlers may hash it or send replies that must follow them.
				AddHandshakeMessage(msgType2, buf, msgMarker2, msgContentLength2);
				returnlen = ProcessEncryptedExtensions(buf);
				if (returnlen != msgLength2)
				{
					Fail(50, "Invalid Encrypted Extensions length.");
				}
				break;
			case 1:
				// A second ClientHello after a HelloRetryRequest keeps the transcript, which
				// already holds the hash that replaced the first hello.
				if (!(isTls13 && handshakeContext != null && handshakeContext.H))
				{
					handshakeMessages = new PacketBuffer();
				}
				AddHandshakeMessage(msgType2, buf, msgMarker2, msgContentLength2);
				if (debugLogging)
				{
					LogBytes("ClientHello", buf.GetBytesAt(msgMarker2, msgContentLength2));
				}
				ProcessClientHello(buf, msgLength2);
				break;
			case 2:
				if (debugLogging)
				{
					LogBytes("ServerHello", buf.GetBytesAt(msgMarker2, msgContentLength2));
				}
				AddHandshakeMessage(msgType2, buf, msgMarker2, msgContentLength2);
				ProcessServerHello(buf, msgLength2);
				break;
			case 11:
				if (debugLogging)
				{
					LogBytes("CERTIFICATE", buf.GetBytesAt(msgMarker2, msgContentLength2));
				}
				AddHandshakeMessage(msgType2, buf, msgMarker2, msgContentLength2);
				ProcessCertificate(buf, msgLength2);
				break;
			case 12:
				AddHandshakeMessage(msgType2, buf, msgMarker2, msgContentLength2);
				ProcessServerKeyExchange(buf, msgLength2);
				break;
			case 13:
				AddHandshakeMessage(msgType2, buf, msgMarker2, msgContentLength2);
				if (isTls13)
				{
					ProcessCertificateRequest13(buf, msgLength2);
				}
				else
				{
					ProcessCertificateRequest(buf, msgLength2);
				}
				break;
			case 15:
				if (debugLogging)
				{
					LogBytes("CERTIFICATE_VERIFY", buf.GetBytesAt(msgMarker2, msgContentLength2));
				}
				// CertificateVerify is checked before it is added, since its signature covers only
				// the earlier messages.
				ProcessCertificateVerify(buf, msgLength2);
				AddHandshakeMessage(msgType2, buf, msgMarker2, msgContentLength2);
				break;
			case 14:
				AddHandshakeMessage(msgType2, buf, msgMarker2, msgContentLength2);
				ProcessServerHelloDone(msgLength2);
				break;
			case 16:
				AddHandshakeMessage(msgType2, buf, msgMarker2, msgContentLength2);
				ProcessClientKeyExchange(buf, msgLength2);
				// The server derives keys right after the client's key exchange has set the master
				// secret.
				DeriveKeyBlock(handshakeContext);
				break;
			case 20:
				if (debugLogging)
				{
					LogBytes("FINISHED", buf.GetBytesAt(msgMarker2, msgContentLength2));
				}
				// Finished is verified against the transcript without itself, then added so that
				// this side's own Finished covers it.
				ProcessFinished(buf, msgLength2);
				AddHandshakeMessage(msgType2, buf, msgMarker2, msgContentLength2);
				if (isTls13)
				{
					// A TLS 1.3 client (A is set from isClient) derives application keys, sends
					// Certificate and CertificateVerify if one was requested, and sends its
					// Finished. Both sides then switch to traffic keys.
					if (handshakeContext.A)
					{
						DeriveTrafficKeys(keyingAlreadyDone: false);
						if (handshakeContext.w)
						{
							SendCertificate();
							SendCertificateVerify();
						}
						SendFinished(handshakeContext);
					}
					SwitchToTrafficKeys(handshakeContext);
				}
				else if ((isClient && resumingSession) || (!isClient && !resumingSession))
				{
					SendChangeCipherSpec();
					SendFinished(handshakeContext);
				}
				// Every Finished path ends here, so the state becomes 10 and the transcript is
				// released.
				CompleteHandshake();
				break;
			case 0:
				// HelloRequest is not added to the transcript.
				ProcessHelloRequest(buf, msgLength2);
				break;
			case 6:
				if (debugLogging)
				{
					LogBytes("Tls_1_3_HELLO_RETRY_REQUEST", buf.GetBytesAt(msgMarker2, msgContentLength2));
				}
				AddHandshakeMessage(msgType2, buf, msgMarker2, msgContentLength2);
				ProcessHelloRetryRequest(buf, msgLength2);
				break;
			default:
				// Unknown types are logged and ignored; they are not fatal.
				LogInfo("Unexpected Handshake message: " + msgType2);
				break;
			}
		}

		// 
		//  Derives the TLS 1.3 client and server traffic secrets, the exporter secret and the traffic keys.
		// 
		private void DeriveTrafficKeys(bool keyingAlreadyDone)
		{
			// Hash of the transcript up to and including the server's Finished, on both sides,
			// feeds each derivation below.
			byte[] h_messages = GetHandshakeMessages();
			LogBytes("data for h4, hsMessages", h_messages);
			byte[] hash_h4 = activeContext.M(h_messages);
			LogBytes("h4", hash_h4);
			// keyingAlreadyDone is true when the server calls this from CompleteClientHello and
			// false on the client.
			TlsCipherContext mCipher = activeContext.x(keyingAlreadyDone);
			// The client and server application secrets and the exporter secret are expanded from
			// X, the value DeriveHandshakeKeys set, each with its own label.
			clientTrafficSecret = TlsCipherContext.e(mCipher.oq(), activeContext.X, ChainStatus.dmw, hash_h4, ChainStatus.dmx);
			LogBytes("context.Tls13_ClientTrafficSecret", clientTrafficSecret);
			serverTrafficSecret = TlsCipherContext.e(mCipher.oq(), activeContext.X, ChainStatus.d, hash_h4, ChainStatus.dmx);
			LogBytes("context.Tls13_ServerTrafficSecret", serverTrafficSecret);
			activeContext.R = TlsCipherContext.e(mCipher.oq(), activeContext.X, ChainStatus.v, hash_h4, ChainStatus.dmx);
			LogBytes("context.Tls13_ExportSecret", activeContext.R);
			// Keys and IVs are only stored in the context here. SwitchToTrafficKeys installs them
			// after the Finished exchange.
			activeContext.dne = TlsCipherContext.T(mCipher.oq(), clientTrafficSecret, StringHelper.tl("key"), CryptoSettingsBase.L, mCipher.M(), ChainStatus.dmx);
			LogBytes("context.Tls13_ClientTrafficKey", activeContext.dne);
			activeContext.N = TlsCipherContext.T(mCipher.oq(), clientTrafficSecret, StringHelper.tl("iv"), CryptoSettingsBase.L, mCipher.T(), ChainStatus.dmx);
			LogBytes("context.Tls13_ClientTrafficIV", activeContext.N);
			activeContext.c = TlsCipherContext.T(mCipher.oq(), serverTrafficSecret, StringHelper.tl("key"), CryptoSettingsBase.L, mCipher.M(), ChainStatus.dmx);
			LogBytes("context.Tls13_ServerTrafficKey", activeContext.c);
			activeContext.V = TlsCipherContext.T(mCipher.oq(), serverTrafficSecret, StringHelper.tl("iv"), CryptoSettingsBase.L, mCipher.T(), ChainStatus.dmx);
			LogBytes("context.Tls13_ServerTrafficIV", activeContext.V);
		}

		// 
		//  Processes a hello request.
		// 
		private void ProcessHelloRequest(PacketBuffer buf, int msgLength)
		{
			LogInfo("HelloRequest message received; server wants to renegotiate connection");
			// Ignored during a handshake; only a connected peer reacts.
			if (state != 10)
			{
				return;
			}
			if (!IsRenegotiationInfoEnabled())
			{
				LogInfo("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
				// Warning alert 100 refuses renegotiation without closing the connection.
				SendAlert(1, 100);
			}
			else
			{
				// Renegotiation starts with a new ClientHello sent over the current keys.
				SendClientHello();
			}
		}

		// 
		//  Processes a hello retry request.
		// 
		private void ProcessHelloRetryRequest(PacketBuffer bufferHandshake, int msgLen)
		{
			// Only one retry per handshake; H records that one happened.
			if (handshakeContext.H)
			{
				Fail(10, "HELLO_RETRY_REQUEST can only be sent once.");
			}
			handshakeContext.H = true;
			// Skips a 2-byte field, then reads the extensions. 2 plus the list size must equal the
			// message length.
			bufferHandshake.ReadInt16();
			int processed = 2;
			HeaderList extensionData = new HeaderList();
			HeaderList extensionValue = new HeaderList();
			processed += ParseItems(bufferHandshake, 2, 2, 2, extensionData, extensionValue);
			if (processed != msgLen)
			{
				Fail(50, "Invalid length of HELLO_RETRY_REQUEST");
			}
			int i = 0;
			int selectedGrp = 0;
			while (i < extensionData.F())
			{
				int exten = (int)extensionData.K(i);
				// Extension 51 in a retry carries only the 2-byte group id; e.g. bytes 00 1D give
				// 29.
				if (exten == 51)
				{
					byte[] ext_buf = (byte[])extensionValue.K(i);
					selectedGrp = ext_buf[0] & 0xFF;
					selectedGrp <<= 8;
					selectedGrp |= ext_buf[1] & 0xFF;
					break;
				}
				i++;
			}
			if (selectedGrp == 0)
			{
				Fail(50, "Cannot find group id in HELLO_RETRY_REQUEST");
			}
			bool found = false;
			// The group must be in the full TLS 1.3 list, even when groups13 does not name it.
			string[] keg = StringHelper.e("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
			for (int idx = 0; idx < keg.Length; idx++)
			{
				string item = keg[idx];
				int gid = ChainStatus.J(item);
				if (gid == selectedGrp)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				Fail(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + selectedGrp);
			}
			// dni makes CreateHelloExtensions send a key share for that group alone.
			handshakeContext.dni = selectedGrp;
			// Sends ClientHello again. The context and transcript are kept because H is now set.
			SendClientHello();
		}

		// 
		//  Processes a client hello message.
		// 
		private void ProcessClientHello(PacketBuffer buf, int msgLength)
		{
			LogInfo("ClientHello message received");
			// A connected server with renegotiation off answers a new ClientHello with warning
			// alert 100 and ignores it.
			if (state == 10 && !IsRenegotiationInfoEnabled())
			{
				LogInfo("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
				SendAlert(1, 100);
				return;
			}
			if (state != 10 && state != 2)
			{
				UnexpectedMessage("ClientHello");
			}
			LogInfo(FormatEnabledVersions());
			// A new context is made unless this is the second ClientHello after a retry, which
			// keeps the first one's context.
			if (!(isTls13 && handshakeContext != null && handshakeContext.H))
			{
				handshakeContext = CreateContext();
			}
			short lowVersion = buf.ReadInt16();
			// dmy keeps the client's version for the pre-master check in
			// ProcessRsaClientKeyExchange.
			handshakeContext.dmy = lowVersion;
			// Caps the version to what is enabled; supported_versions below may still raise it to
			// TLS 1.3.
			lowVersion = NegotiateVersion(lowVersion);
			handshakeContext.G = lowVersion;
			handshakeContext.O = buf.ReadBytes(32);
			byte[] id = buf.ReadBytes(buf.ReadByte());
			// A known session id makes the server resume; other ids get a new id later.
			CacheEntry3 ci = FindSession(id);
			if (ci != null)
			{
				LogInfo("Resuming previous SSL session.");
			}
			// The suite list length is in bytes, two per suite; e.g. 6 means 3 suites.
			int count = buf.ReadInt16() / 2;
			int[] cipherSuites = new int[count];
			for (int i = 0; i < count; i++)
			{
				cipherSuites[i] = buf.ReadInt16() & 0xFFFF;
			}
			LogInfo(FormatCipherSuites(cipherSuites));
			byte[] cm = buf.ReadBytes(buf.ReadByte());
			int selectedCM = -1;
			// Only compression method 0 is accepted; without it the handshake fails with alert 40.
			for (int i = 0; i < cm.Length; i++)
			{
				if (cm[i] == 0)
				{
					selectedCM = cm[i];
					break;
				}
			}
			if (selectedCM != 0)
			{
				SendAlert(2, 40);
				throw new CryptoException(278, "Could not agree on a compression method");
			}
			HeaderList extType = new HeaderList();
			HeaderList ExtData = new HeaderList();
			// Everything after the compression methods is the extension block, and it must parse
			// to exactly that many bytes.
			int eLen = buf.GetRemaining();
			if (eLen > 0)
			{
				int parsedExtLen = ParseItems(buf, 2, 2, 2, extType, ExtData);
				if (parsedExtLen != eLen)
				{
					Fail(50, "Invalid Extensions.");
				}
			}
			HeaderList ext_list = new HeaderList();
			HeaderList supportedGroupData = new HeaderList();
			HeaderList dhGroupData = new HeaderList();
			HeaderList dhGroupScheme = new HeaderList();
			HeaderList rsaSignatureScheme = new HeaderList();
			for (int i = 0; i < extType.F(); i++)
			{
				int extN = (int)extType.K(i);
				byte[] ExtName = (byte[])ExtData.K(i);
				switch (extN)
				{
				// supported_versions: the first listed version that is accepted wins.
				// NegotiateVersion throws for rejected ones and the loop tries the next.
				case 43:
				{
					HeaderList versionData = new HeaderList();
					ParseList(new PacketBuffer(ExtName), 1, 2, versionData);
					for (int j2 = 0; j2 < versionData.F(); j2++)
					{
						int cs = (int)versionData.K(j2);
						lowVersion = (short)(cs & 0xFFFF);
						try
						{
							// A TLS 1.3 value is kept when TLS 1.3 is enabled; anything else goes
							// through NegotiateVersion.
							if (!(TlsContext.S(lowVersion) && IsTls13Enabled()))
							{
								lowVersion = NegotiateVersion(lowVersion);
							}
							isTls13 = TlsContext.S(lowVersion);
							handshakeContext.G = lowVersion;
						}
						catch (Exception)
						{
							continue;
						}
						break;
					}
					break;
				}
				case 51:
				{
					// key_share: group ids go to ext_list and key bytes to supportedGroupData at
					// the same index.
					PacketBuffer key_share_buf = new PacketBuffer(ExtName);
					int entries_len = ParseItems(key_share_buf, 2, 2, 2, ext_list, supportedGroupData);
					if (entries_len != ExtName.Length)
					{
						Fail(50, "Invalid EXT_KEY_SHARE");
					}
					break;
				}
				case 45:
				{
					PacketBuffer mode_buf = new PacketBuffer(ExtName);
					// PSK modes are read and skipped; the count must use up the extension.
					for (int modenum = mode_buf.ReadByte(); modenum > 0; modenum--)
					{
						int mode = mode_buf.ReadByte();
					}
					if (mode_buf.GetRemaining() != 0)
					{
						Fail(50, "Invalid EXT_PSK_KEY_EXCHANGE_MODES");
					}
					break;
				}
				case 10:
				{
					HeaderList TempSupportedGroups = new HeaderList();
					int dataParsedSupportedGroup = ParseList(new PacketBuffer(ExtName), 2, 2, TempSupportedGroups);
					if (dataParsedSupportedGroup != ExtName.Length)
					{
						Fail(50, "Invalid EXT_SUPPORTED_GROUPS");
					}
					// Client groups are matched against groups13 for TLS 1.3 (dhGroupData) and
					// against curves for TLS 1.2 (dhGroupScheme), in the client's order.
					string[] supportedGroup = StringHelper.e(groups13, ",", true, false);
					string[] dhGroup = StringHelper.e(curves, ",", true, false);
					for (int j2 = 0; j2 < TempSupportedGroups.F(); j2++)
					{
						int groupVal = (int)TempSupportedGroups.K(j2);
						for (int sgn = 0; sgn < supportedGroup.Length; sgn++)
						{
							int thisGroupVal = ChainStatus.J(supportedGroup[sgn]);
							if (thisGroupVal == groupVal)
							{
								dhGroupData.Add(groupVal);
								break;
							}
						}
						for (int dgn = 0; dgn < dhGroup.Length; dgn++)
						{
							int thisGroupVal = ChainStatus.J(dhGroup[dgn]);
							if (thisGroupVal == groupVal)
							{
								dhGroupScheme.Add(groupVal);
								break;
							}
						}
					}
					break;
				}
				case 13:
				{
					// Client signature schemes are kept in client order for the choice below.
					int dataParsedSigAlg = ParseList(new PacketBuffer(ExtName), 2, 2, rsaSignatureScheme);
					if (dataParsedSigAlg != ExtName.Length)
					{
						Fail(50, "Invalid EXT_SIG_ALG");
					}
					break;
				}
				}
			}
			string cipherSuiteNames = "";
			string signatureSchemeNames = "";
			// Names for the handler; codes TlsCipherContext.G reports as Unknown are left out.
			for (int i = 0; i < cipherSuites.Length; i++)
			{
				string sgp = TlsCipherContext.G(cipherSuites[i]);
				if (!sgp.StartsWith("Unknown"))
				{
					if (cipherSuiteNames.Length > 0)
					{
						cipherSuiteNames += ",";
					}
					cipherSuiteNames += sgp;
				}
			}
			for (int i = 0; i < rsaSignatureScheme.F(); i++)
			{
				string iname = ChainStatus.b((int)rsaSignatureScheme.K(i));
				// Entries whose name equals their number as a string are left out.
				if (!iname.Equals(((int)rsaSignatureScheme.K(i)).ToString()))
				{
					if (signatureSchemeNames.Length > 0)
					{
						signatureSchemeNames += ",";
					}
					signatureSchemeNames += iname;
				}
			}
			// The certificate's values go into one-element arrays that the handler may overwrite.
			string tmpHostName = StringHelper.tS(localCertificate.M());
			int[] sig = new int[1]
			{
				localCertificate.p()
			};
			string[] host = new string[1]
			{
				tmpHostName
			};
			string[] subject = new string[1]
			{
				localCertificate.S()
			};
			string[] cN = new string[1]
			{
				localCertificate.Oe()
			};
			RaiseConnectionRequest(cipherSuiteNames, signatureSchemeNames, sig, host, subject, cN);
			// A new certificate is built only when all three strings come back non-null and any
			// value differs from the current certificate.
			if (host[0] != null && subject[0] != null && cN[0] != null && (sig[0] != localCertificate.p() || !host[0].Equals(tmpHostName) || !subject[0].Equals(localCertificate.S()) || !cN[0].Equals(localCertificate.Oe())))
			{
				localCertificate = new ChainCertEntry(sig[0], host[0], subject[0], cN[0]);
				handshakeContext.f = localCertificate;
				LogInfo("The certificate is changed in the event SSLConnectionRequest.");
			}
			int usedSignatureScheme = 0;
			// The first client scheme, in client order, that the local certificate supports
			// becomes both dnf and dnh.
			if (rsaSignatureScheme.F() != 0)
			{
				HeaderList SignatureSchemeCertificate = GetSignatureSchemes(localCertificate, signatureAlgorithms13);
				for (int i = 0; i < rsaSignatureScheme.F(); i++)
				{
					int ssl = (int)rsaSignatureScheme.K(i);
					for (int s2 = 0; s2 < SignatureSchemeCertificate.F(); s2++)
					{
						if (ssl == (int)SignatureSchemeCertificate.K(s2))
						{
							handshakeContext.dnf = ssl;
							usedSignatureScheme = ssl;
							break;
						}
					}
					if (usedSignatureScheme != 0)
					{
						handshakeContext.dnh = usedSignatureScheme;
						break;
					}
				}
				if (debugLogging)
				{
					LogDebug("Selected Tls13_PeerSignatureScheme:" + ChainStatus.b(handshakeContext.dnf));
					LogDebug("Selected Tls13_OurSignatureScheme:" + ChainStatus.b(handshakeContext.dnh));
				}
			}
			// 12288 enables only the TLS 1.3 bits, so a client that did not negotiate TLS 1.3 is
			// refused.
			if (enabledVersions == 12288 && !isTls13)
			{
				SendAlert(2, 40);
				throw new CryptoException(278, "Could not agree on tls version. Only tls 1.3 is accepted.");
			}
			if (isTls13 && usedSignatureScheme == 0)
			{
				Fail(40, "Cannot find a matching signature scheme.");
			}
			// The suite is chosen from the client's list, with the group list that fits the
			// negotiated version.
			TlsCipherContext selectedSuite = TlsCipherContext.q(cipherSuites, localCertificate, isTls13 ? dhGroupData : dhGroupScheme, cipherSuiteMode, requireClientAuth, allowWeakDh, isTls13, GetMaxVersion());
			if (selectedSuite == null)
			{
				SendAlert(2, 40);
				throw new CryptoException(278, "Could not agree on a cipher suite");
			}
			LogInfo(FormatSelectedVersion(lowVersion));
			LogInfo("Selected Cipher Suite: " + selectedSuite);
			// A server that can do TLS 1.3 but settles on 771 or 770 writes a fixed marker into
			// the end of its random. ProcessServerHello checks for it on the client side.
			if (IsTls13Enabled() && !TlsContext.S(lowVersion) && !isTls13)
			{
				byte[] droMask = null;
				if (lowVersion == 771)
				{
					droMask = ChainStatus.Z;
				}
				else if (lowVersion == 770)
				{
					droMask = ChainStatus.eb;
				}
				if (droMask != null)
				{
					Buffer.BlockCopy(droMask, 0, handshakeContext.dmz, handshakeContext.dmz.Length - droMask.Length, droMask.Length);
				}
			}
			if (isTls13)
			{
				byte[] pbk = null;
				int Group = 0;
				// Picks the first client key share, in client order, whose group is also
				// acceptable.
				for (int i3 = 0; i3 < supportedGroupData.F(); i3++)
				{
					int groupId = (int)ext_list.K(i3);
					for (int j2 = 0; j2 < dhGroupData.F(); j2++)
					{
						if ((int)dhGroupData.K(j2) == groupId)
						{
							pbk = (byte[])supportedGroupData.K(i3);
							Group = groupId;
							break;
						}
					}
					if (pbk != null)
					{
						break;
					}
				}
				LogInfo("Selected Group: " + ChainStatus.o(Group));
				if (pbk == null)
				{
					// No usable share but a common group: the transcript is replaced by type 254,
					// a 3-byte length equal to the hash size and the ClientHello hash. A
					// HelloRetryRequest then asks for the first common group.
					if (dhGroupData.F() > 0 && !handshakeContext.H)
					{
						handshakeContext.e = id;
						handshakeContext.j.Attach(selectedSuite);
						handshakeContext.j.SetSequence(selectedCM);
						handshakeContext.v();
						byte[] sessionIDBuffer = handshakeContext.M(handshakeMessages.GetBuffer());
						handshakeMessages.Clear();
						handshakeMessages.WriteByteFromInt(254);
						handshakeMessages.WriteBytes(new byte[2]);
						handshakeMessages.WriteByteFromInt(sessionIDBuffer.Length);
						handshakeMessages.WriteBytes(sessionIDBuffer);
						SendHelloRetryRequest(handshakeContext, selectedSuite.ou(), (int)dhGroupData.K(0));
						return;
					}
					// A second failure, or no common group at all, ends the handshake.
					Fail(50, "Invalid key share for DHE group.");
				}
				KeyAgreement ms;
				// EC groups get a fresh ephemeral point; other groups get parameters for the group
				// id.
				if (IsEcGroup(Group))
				{
					ms = KeyAgreement.CreateEcAgreement();
					EcAgreement ecMs = (EcAgreement)ms;
					ecMs.SetTlsCurveId(Group, true);
					ecMs.CreateActivePoint();
				}
				else
				{
					ms = KeyAgreement.CreateServerAgreement();
					ms.SetGroupParameters(false, Group, true);
				}
				handshakeContext.dnc = ms;
				LogBytes("selectedKeyShare", pbk);
				// The client's share is processed now; DeriveHandshakeKeys computes the shared
				// secret after ServerHello is sent.
				handshakeContext.dnc.ProcessRemoteValue(pbk);
			}
			else if (selectedSuite.oR())
			{
				int DHGroup = 0;
				if (selectedSuite.of())
				{
					DHGroup = EcAgreement.ToTlsCurveId(((EcKeyPair)CertificateInputParser.p(localCertificate)).curveId);
				}
				else
				{
					DHGroup = (int)dhGroupScheme.K(0);
				}
				LogInfo("Selected Group: " + ChainStatus.o(DHGroup));
				KeyAgreement ms = KeyAgreement.CreateEcAgreement();
				((EcAgreement)ms).SetTlsCurveId(DHGroup, false);
				handshakeContext.dnc = ms;
			}
			// A TLS 1.2 handshake without resumption gets a new random 32-byte id; TLS 1.3 echoes
			// the client's id.
			if (!isTls13 && ci == null)
			{
				id = NewSessionId();
			}
			handshakeContext.e = id;
			// Both channels take the chosen suite and compression value before the reply is built.
			handshakeContext.j.Attach(selectedSuite);
			handshakeContext.j.SetSequence(selectedCM);
			handshakeContext.dnd.Attach(selectedSuite);
			handshakeContext.dnd.SetSequence(selectedCM);
			handshakeContext.v();
			CompleteClientHello(ci);
		}

		// 
		//  Gets the configured signature schemes usable with the given certificate.
		// 
		private static HeaderList GetSignatureSchemes(ChainCertEntry curCert, string current)
		{
			string[] keg = StringHelper.e(current, ",", true, false);
			int[] kns = new int[keg.Length];
			for (int i = 0; i < keg.Length; i++)
			{
				kns[i] = ChainStatus.C(keg[i]);
			}
			HeaderList ret = new HeaderList();
			int certtype = 0;
			if (curCert != null)
			{
				certtype = curCert.OS();
			}
			// certtype 1 keeps the scheme codes 1025, 1281, 1537, 2052, 2053 and 2054. A null
			// certificate, or a type other than 1, 3 or 4, yields an empty list.
			if (certtype == 1)
			{
				for (int i = 0; i < kns.Length; i++)
				{
					int sigscheme = kns[i];
					if (sigscheme == 1025 || sigscheme == 1281 || sigscheme == 1537 || sigscheme == 2052 || sigscheme == 2053 || sigscheme == 2054)
					{
						ret.Add(sigscheme);
					}
				}
			}
			else if (certtype == 3)
			{
				int curveName = ((EcKeyPair)CertificateInputParser.p(curCert)).curveId;
				for (int i = 0; i < kns.Length; i++)
				{
					int sigscheme = kns[i];
					// Each curve id allows one scheme: 0 with 1027, 1 with 1283, 2 with 1539.
					if ((curveName == 0 && sigscheme == 1027) || (curveName == 1 && sigscheme == 1283) || (curveName == 2 && sigscheme == 1539))
					{
						ret.Add(sigscheme);
					}
				}
			}
			else if (certtype == 4)
			{
				int curveName = ((EcKeyPair)CertificateInputParser.G(curCert)).curveId;
				for (int i = 0; i < kns.Length; i++)
				{
					int sigscheme = kns[i];
					// certtype 4 allows 2055 for curve id 3 and 2056 for curve id 4.
					if ((curveName == 3 && sigscheme == 2055) || (curveName == 4 && sigscheme == 2056))
					{
						ret.Add(sigscheme);
					}
				}
			}
			return ret;
		}

		// 
		//  Sends a HelloRetryRequest in response to a ClientHello from the client.
		// 
		private void SendHelloRetryRequest(TlsContext ssl, int version, int group)
		{
			PacketBuffer msgBuf = null;
			// A HelloRetryRequest is a type-2 message whose random is the fixed ChainStatus.ee
			// value, which ProcessServerHello compares against.
			msgBuf = CreateHandshake(2);
			msgBuf.WriteUInt16(771);
			msgBuf.WriteBytes(ChainStatus.ee);
			msgBuf.WriteByteFromInt(ssl.e.Length);
			msgBuf.WriteBytes(ssl.e);
			msgBuf.WriteUInt16(version);
			// It echoes session id, suite and compression value. The extensions name the wanted
			// group and the version.
			msgBuf.WriteByteFromInt(ssl.j.GetSequence());
			PacketBuffer wb = new PacketBuffer();
			wb.WriteUInt16(51);
			wb.WriteUInt16(2);
			wb.WriteUInt16(group);
			wb.WriteUInt16(43);
			wb.WriteUInt16(2);
			wb.WriteInt16(ssl.G);
			msgBuf.WriteUInt16(wb.GetLength());
			msgBuf.WriteBytes(wb.ToArray());
			SendHandshake(msgBuf);
			LogInfo("HelloRetryRequest message sent");
			// Marks the retry, so a second one is refused and the next ClientHello keeps the
			// transcript.
			ssl.H = true;
		}

		// 
		//  Processes a ClientHello SSL2 message received from a client and answers with an SSL3 or TLS ServerHello.
		// 
		private void ProcessSsl2ClientHello(PacketBuffer rcv)
		{
			LogInfo("ClientHello (SSL2) message received");
			short Buflow = rcv.ReadInt16();
			// A version below 768 is refused.
			if (Buflow < 768)
			{
				throw new CryptoException(278, "SSL2 not supported");
			}
			handshakeContext = CreateContext();
			handshakeContext.dmy = Buflow;
			Buflow = NegotiateVersion(Buflow);
			handshakeContext.G = Buflow;
			// Each SSL 2 cipher entry is 3 bytes; e.g. a length of 27 gives 9 entries.
			int cipherComboLen = rcv.ReadInt16() / 3;
			int sessionIdLen = rcv.ReadInt16();
			int challengeLen = rcv.ReadInt16();
			int[] cipherCombos = new int[cipherComboLen];
			for (int i = 0; i < cipherComboLen; i++)
			{
				cipherCombos[i] = rcv.ReadUInt24();
			}
			LogInfo(FormatCipherSuites(cipherCombos));
			TlsCipherContext selectedSuite = TlsCipherContext.q(cipherCombos, localCertificate, null, cipherSuiteMode, requireClientAuth, allowWeakDh, false, (int)GetMaxVersion());
			if (selectedSuite == null)
			{
				SendAlert(2, 40);
				throw new CryptoException(278, "Could not agree on a cipher suite");
			}
			LogInfo(FormatSelectedVersion(Buflow));
			LogInfo("Selected Cipher Suite: " + selectedSuite);
			byte[] sessionIdData = rcv.ReadBytes(sessionIdLen);
			// The client's session id is read and then replaced by a new one, so this path never
			// resumes.
			sessionIdData = NewSessionId();
			byte[] challenge = rcv.ReadBytes(challengeLen);
			if (challengeLen < 16)
			{
				throw new CryptoException(278, "SSL2 ClientHello challenge too short");
			}
			// The challenge becomes the 32-byte client random. A shorter one is right-aligned
			// after zeros (16 bytes land at offset 16); a longer one keeps its last 32 bytes.
			if (challengeLen >= 16 && challengeLen < 32)
			{
				byte[] chal32bytes = new byte[32];
				Buffer.BlockCopy(challenge, 0, chal32bytes, chal32bytes.Length - challengeLen, challengeLen);
				challenge = chal32bytes;
			}
			else if (challengeLen > 32)
			{
				byte[] chal32bytes = new byte[32];
				Buffer.BlockCopy(challenge, challenge.Length - chal32bytes.Length, chal32bytes, 0, chal32bytes.Length);
				challenge = chal32bytes;
			}
			handshakeContext.e = sessionIdData;
			handshakeContext.O = challenge;
			handshakeContext.j.Attach(selectedSuite);
			handshakeContext.dnd.Attach(selectedSuite);
			handshakeContext.j.SetSequence(0);
			handshakeContext.dnd.SetSequence(0);
			handshakeContext.v();
			// No session is passed, so a full handshake follows.
			CompleteClientHello(null);
		}

		// 
		//  Sends an empty EncryptedExtensions message to the client.
		// 
		private void SendEncryptedExtensions(TlsContext ssl)
		{
			PacketBuffer buffer = CreateHandshake(8);
			// The extension list is always empty, giving a body of two zero bytes.
			PacketBuffer buf = new PacketBuffer();
			buffer.WriteUInt16(buf.GetLength());
			buffer.WriteBytes(buf.ToArray());
			SendHandshake(buffer);
			LogInfo("Encrypted Extensions message sent");
		}

		// 
		//  Sends the server's answer to a ClientHello.
		// 
		private void CompleteClientHello(CacheEntry3 session)
		{
			SendServerHello(handshakeContext);
			if (isTls13)
			{
				// The TLS 1.3 server switches to handshake keys right after ServerHello, so its
				// whole flight goes out encrypted.
				DeriveHandshakeKeys();
				SendEncryptedExtensions(handshakeContext);
				if (requireClientAuth && !handshakeContext.j.Transform.oB())
				{
					SendCertificateRequest13();
				}
				SendCertificate();
				SendCertificateVerify();
				SendFinished(handshakeContext);
				DeriveTrafficKeys(keyingAlreadyDone: true);
				// State 3 waits for the client certificate and 8 for the client Finished.
				state = ((requireClientAuth && !handshakeContext.j.Transform.oB()) ? 3 : 8);
			}
			else
			{
				state = 8;
				if (activeContext == null)
				{
					activeContext = CreateContext();
				}
				// Resumption: the cached master secret is reused, keys are derived, and
				// ChangeCipherSpec and Finished are sent at once; the client's Finished then
				// completes the handshake.
				if (session != null)
				{
					handshakeContext.X = session.GetToken();
					resumingSession = true;
					DeriveKeyBlock(handshakeContext);
					SendChangeCipherSpec();
					SendFinished(handshakeContext);
				}
				else
				{
					// Full handshake: Certificate, key exchange, optional request and
					// ServerHelloDone go out as one batch, which the finally block sends even
					// after an exception.
					BeginBatch();
					try
					{
						if (localCertificate != null && !handshakeContext.j.Transform.oB())
						{
							SendCertificate();
						}
						SendServerKeyExchange();
						if (requireClientAuth && !handshakeContext.j.Transform.oB())
						{
							SendCertificateRequest();
						}
						SendServerHelloDone();
					}
					finally
					{
						EndBatch();
					}
				}
			}
		}

		// 
		//  Derives the TLS 1.3 handshake secrets, keys and finished keys.
		// 
		private void DeriveHandshakeKeys()
		{
			// s starts cleared and gets psk_binder_key, an array of hash length, before the early
			// secret is extracted.
			handshakeContext.s = null;
			// The shared secret uses the peer share processed earlier, in ProcessClientHello on
			// the server and in ProcessServerHello on the client.
			handshakeContext.dnc.ComputeSharedSecret();
			byte[] dhSecret = handshakeContext.dnc.GetPaddedSharedSecret();
			LogBytes("dhSecret", dhSecret);
			handshakeContext.v();
			TlsCipherContext cipher = handshakeContext.j.Transform;
			byte[] psk_binder_key = new byte[cipher.J()];
			if (handshakeContext.s == null)
			{
				handshakeContext.s = psk_binder_key;
			}
			LogBytes("PSK", handshakeContext.s);
			byte[] b_early_secret = TlsCipherContext.a(cipher.oq(), handshakeContext.s, psk_binder_key);
			LogBytes("Tls13_EarlySecret", b_early_secret);
			byte[] b_h_empty_string_hash = CipherFactory.C(cipher.oJ()).ComputeHash(CryptoSettingsBase.L);
			LogBytes("h0", b_h_empty_string_hash);
			byte[] b_derived_secret_0 = b_early_secret;
			// The TLS 1.3 schedule: the early secret is derived with the empty-string hash, and
			// the handshake secret is extracted from that with the shared secret.
			b_derived_secret_0 = TlsCipherContext.e(cipher.oq(), b_early_secret, ChainStatus.F, b_h_empty_string_hash, ChainStatus.dmx);
			LogBytes("preHandshakeSecret", b_derived_secret_0);
			byte[] b_handshake_secret = TlsCipherContext.a(cipher.oq(), b_derived_secret_0, dhSecret);
			LogBytes("Tls13_HandshakeSecret", b_handshake_secret);
			if (debugLogging)
			{
				LogBytes("h2 bytes:", handshakeMessages.ToArray());
			}
			// The transcript must end with ServerHello here; both callers invoke this right after
			// ServerHello enters it.
			byte[] b_h_server_hello = handshakeContext.M(handshakeMessages.ToArray());
			LogBytes("h2", b_h_server_hello);
			clientHandshakeSecret = TlsCipherContext.e(cipher.oq(), b_handshake_secret, ChainStatus.A, b_h_server_hello, ChainStatus.dmx);
			LogBytes("Tls13_ClientHandshakeTrafficSecret", clientHandshakeSecret);
			serverHandshakeSecret = TlsCipherContext.e(cipher.oq(), b_handshake_secret, ChainStatus.H, b_h_server_hello, ChainStatus.dmx);
			LogBytes("Tls13_ServerHandshakeTrafficSecret", serverHandshakeSecret);
			byte[] b_client_write_key = TlsCipherContext.T(cipher.oq(), clientHandshakeSecret, StringHelper.tl("key"), CryptoSettingsBase.L, cipher.M(), ChainStatus.dmx);
			LogBytes("Tls13_ClientHandshakeKey", b_client_write_key);
			byte[] b_client_write_iv = TlsCipherContext.T(cipher.oq(), clientHandshakeSecret, StringHelper.tl("iv"), CryptoSettingsBase.L, cipher.T(), ChainStatus.dmx);
			LogBytes("Tls13_ClientHandshakeIV", b_client_write_iv);
			byte[] b_server_write_key = TlsCipherContext.T(cipher.oq(), serverHandshakeSecret, StringHelper.tl("key"), CryptoSettingsBase.L, cipher.M(), ChainStatus.dmx);
			LogBytes("Tls13_ServerHandshakeKey", b_server_write_key);
			byte[] b_server_write_iv = TlsCipherContext.T(cipher.oq(), serverHandshakeSecret, StringHelper.tl("iv"), CryptoSettingsBase.L, cipher.T(), ChainStatus.dmx);
			LogBytes("Tls13_ServerHandshakeIV", b_server_write_iv);
			// The master secret for application keys is derived from the handshake secret and
			// extracted with psk_binder_key.
			byte[] b_derived_secret_2 = TlsCipherContext.e(cipher.oq(), b_handshake_secret, ChainStatus.F, b_h_empty_string_hash, ChainStatus.dmx);
			handshakeContext.X = TlsCipherContext.a(cipher.oq(), b_derived_secret_2, psk_binder_key);
			LogBytes("MasterSecret", handshakeContext.X);
			// Installs the handshake keys, client key and IV through S() and server key and IV
			// through q().
			handshakeContext.S(b_client_write_key, b_client_write_iv);
			handshakeContext.q(b_server_write_key, b_server_write_iv);
			// Per-side finished keys, stored in the context through M() for the Finished messages.
			byte[] client_finished_key = TlsCipherContext.T(cipher.oq(), clientHandshakeSecret, ChainStatus.dmv, CryptoSettingsBase.L, cipher.J(), ChainStatus.dmx);
			LogBytes("client_finished_key", client_finished_key);
			byte[] server_finished_key = TlsCipherContext.T(cipher.oq(), serverHandshakeSecret, ChainStatus.dmv, CryptoSettingsBase.L, cipher.J(), ChainStatus.dmx);
			LogBytes("server_finished_key", server_finished_key);
			handshakeContext.M(client_finished_key, server_finished_key);
			handshakeContext.y(b_client_write_iv, b_server_write_iv);
			// Both channels are reset for the new keys.
			handshakeContext.j.Reset();
			handshakeContext.dnd.Reset();
			// On the first handshake the handshake context becomes active so that its keys protect
			// the next records.
			if (activeContext == null)
			{
				activeContext = handshakeContext;
			}
			else
			{
				activeContext.y(handshakeContext);
			}
		}

		// 
		//  Processes a server hello message.
		// 
		private void ProcessServerHello(PacketBuffer buf, int msgLength)
		{
			bool isHelloRetry = false;
			LogInfo("ServerHello message received");
			// ServerHello is valid only right after this side's ClientHello.
			if (state != 0)
			{
				UnexpectedMessage("ServerHello");
			}
			short lowVersion = buf.ReadInt16();
			if (!IsVersionSupported(lowVersion))
			{
				throw new CryptoException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
			}
			msgLength -= 2;
			handshakeContext.dmz = buf.ReadBytes(32);
			LogBytes("ServerRandom", handshakeContext.dmz);
			// A ServerHello whose random equals the fixed ChainStatus.ee value is a
			// HelloRetryRequest.
			if (StringHelper.F(handshakeContext.dmz, ChainStatus.ee))
			{
				if (handshakeContext.H)
				{
					Fail(10, "HELLO_RETRY_REQUEST can only be sent once.");
				}
				isHelloRetry = true;
				handshakeContext.H = true;
			}
			msgLength -= 32;
			handshakeContext.G = lowVersion;
			byte[] chkSessionId = null;
			// A version of 771 may stand for TLS 1.3. The real choice is read from
			// supported_versions without moving the parse position.
			if (lowVersion == 771)
			{
				int[] sel_version = new int[1]
				{
					lowVersion
				};
				if (TryGetSelectedVersion(buf, sel_version))
				{
					lowVersion = (short)(sel_version[0] & 0xFFFF);
					handshakeContext.G = lowVersion;
				}
			}
			isTls13 = TlsContext.S(lowVersion);
			if (isTls13)
			{
				bool verValid = false;
				// The server must pick a version the client offered, otherwise alert 70.
				for (int i = 0; i < offeredVersions.F(); i++)
				{
					if (lowVersion == (int)offeredVersions.K(i))
					{
						verValid = true;
						break;
					}
				}
				if (!verValid)
				{
					Fail(70, "Invalid version.");
				}
				handshakeContext.e = buf.ReadBytes(buf.ReadByte());
				msgLength -= handshakeContext.e.Length + 1;
				int i2 = buf.ReadInt16();
				msgLength -= 2;
				bool validCipherSuite = false;
				// It must also pick a suite from the offered list, otherwise alert 47.
				for (int j = 0; j < offeredCipherSuites.Length; j++)
				{
					if (i2 == offeredCipherSuites[j])
					{
						validCipherSuite = true;
						break;
					}
				}
				if (!validCipherSuite)
				{
					Fail(47, "Cipher suite invalid.");
				}
				handshakeContext.j.Configure(i2);
				handshakeContext.dnd.Configure(i2);
				int compressionMethod = buf.ReadByte();
				msgLength--;
				handshakeContext.j.SetSequence(compressionMethod);
				handshakeContext.dnd.SetSequence(compressionMethod);
				// An extension block follows when bytes remain after the compression value.
				if (msgLength > 0)
				{
					int block_len = buf.ReadInt16();
					short Group = 0;
					short Len = 0;
					byte[] pbk2 = null;
					while (block_len > 0)
					{
						int extType = buf.ReadInt16();
						int dataLen = buf.ReadInt16();
						switch (extType)
						{
						case 51:
							// In a retry the key_share body is only the requested group id,
							// checked against the full TLS 1.3 list.
							if (isHelloRetry)
							{
								bool found2 = false;
								int group4 = buf.ReadInt16();
								string[] keg = StringHelper.e("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
								for (int i3 = 0; i3 < keg.Length; i3++)
								{
									int gid2 = ChainStatus.J(keg[i3]);
									if (group4 == gid2)
									{
										found2 = true;
										break;
									}
								}
								if (!found2)
								{
									Fail(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + group4);
								}
								handshakeContext.dni = group4;
								break;
							}
							// A normal ServerHello holds exactly one key share, matched to the
							// sent share whose GetRequestedSize() equals its group.
							if (handshakeContext.dnc != null)
							{
								Fail(47, "The server sent more than one server_share entry.");
							}
							Group = buf.ReadInt16();
							LogInfo("Selected Group: " + ChainStatus.o(Group));
							Len = buf.ReadInt16();
							pbk2 = buf.ReadBytes(Len);
							LogBytes("group_key", pbk2);
							for (int i4 = 0; i4 < keyShares.F(); i4++)
							{
								KeyAgreement tmpShare = (KeyAgreement)keyShares.K(i4);
								if (tmpShare.GetRequestedSize() == Group)
								{
									handshakeContext.dnc = tmpShare;
									break;
								}
							}
							if (handshakeContext.dnc == null)
							{
								Fail(47, "No matching group found.");
							}
							break;
						case 41:
							buf.ReadInt16();
							Fail(47, "Unsupported EXT_PRE_SHARED_KEY.");
							break;
						case 44:
							// The cookie is kept so the next ClientHello can echo it in extension
							// 44.
							handshakeContext.Y = buf.ReadBytes(buf.ReadInt16());
							break;
						default:
							buf.ReadBytes(dataLen);
							break;
						}
						// Each extension's length plus its 4 header bytes is taken off the block
						// length.
						block_len = block_len - 4 - dataLen;
					}
					if (!isHelloRetry)
					{
						LogBytes("group_key", pbk2);
						// The key schedule starts as soon as the server's share is known.
						handshakeContext.dnc.ProcessRemoteValue(pbk2);
						DeriveHandshakeKeys();
					}
				}
				if (isHelloRetry)
				{
					// Retry: the first ClientHello is hashed into a message_hash entry, the retry
					// message is kept after it (pos2 marks its start), and a new ClientHello is
					// sent.
					handshakeContext.e = null;
					handshakeContext.v();
					byte[] laseBuffer = handshakeMessages.GetBuffer();
					int pos2 = laseBuffer.Length - (buf.GetLength() - 4 - 1);
					byte[] sessionIDBuffer = handshakeContext.M(handshakeMessages.GetBytesAt(0, pos2));
					handshakeMessages.Clear();
					handshakeMessages.WriteByteFromInt(254);
					handshakeMessages.WriteBytes(new byte[2]);
					handshakeMessages.WriteByteFromInt(sessionIDBuffer.Length);
					handshakeMessages.WriteBytes(sessionIDBuffer);
					handshakeMessages.WriteBytesRange(laseBuffer, pos2, laseBuffer.Length - pos2);
					SendClientHello();
				}
				else
				{
					// State 30 expects EncryptedExtensions next.
					state = 30;
				}
			}
			else
			{
				if (lowVersion == 771 && !IsTls12Enabled())
				{
					throw new CryptoException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
				}
				// A client that offered TLS 1.3 and got a lower version looks for the marker at
				// the end of the server random: one marker for 771, the other for every lower
				// version. A match aborts.
				if (IsTls13Enabled())
				{
					byte[] droMask = null;
					string droWarning = "";
					if (lowVersion == 771)
					{
						droMask = ChainStatus.Z;
						droWarning = "tls 1.2 downgrade attack detected.";
					}
					else
					{
						droMask = ChainStatus.eb;
						droWarning = "tls 1.1 downgrade attack detected.";
					}
					if (droMask != null)
					{
						int droPos = handshakeContext.dmz.Length - droMask.Length;
						int i5;
						// Compares from the end; i5 < 0 means every byte matched.
						for (i5 = droMask.Length - 1; i5 >= 0; i5--)
						{
							if (droMask[i5] != handshakeContext.dmz[droPos + i5])
							{
								break;
							}
						}
						if (i5 < 0)
						{
							Fail(47, droWarning);
						}
					}
				}
				chkSessionId = buf.ReadBytes(buf.ReadByte());
				msgLength -= chkSessionId.Length + 1;
				int i2 = buf.ReadInt16() & 0xFFFF;
				byte compressionMethod = buf.ReadByte();
				msgLength -= 3;
				handshakeContext.e = chkSessionId;
				handshakeContext.j.Configure(i2);
				handshakeContext.j.SetSequence(compressionMethod);
				handshakeContext.dnd.Configure(i2);
				handshakeContext.dnd.SetSequence(compressionMethod);
				handshakeContext.v();
				if (msgLength > 0)
				{
					int extlength = buf.ReadInt16();
					ReadServerHelloExtensions(buf, extlength);
				}
				LogInfo(FormatSelectedVersion(handshakeContext.G));
				LogInfo("Selected " + handshakeContext.j.Transform + " cipher suite");
				// State 1 expects Certificate, ServerKeyExchange, CertificateRequest or
				// ServerHelloDone.
				state = 1;
				resumingSession = false;
				// The server echoed the cached session id, so keys come from the cached master
				// secret and the server's ChangeCipherSpec and Finished are expected next.
				if (cachedSession != null && chkSessionId.Length > 0 && cachedSession.PayloadEquals(chkSessionId))
				{
					state = 8;
					DeriveKeyBlock(handshakeContext);
					if (activeContext == null)
					{
						activeContext = handshakeContext;
					}
					else
					{
						activeContext.y(handshakeContext);
					}
					resumingSession = true;
					LogInfo("Resuming previous SSL session.");
				}
			}
		}

		// 
		//  Reads the ServerHello extensions; keeps the application protocol from the ALPN extension.
		// 
		private void ReadServerHelloExtensions(PacketBuffer buf, int pos)
		{
			int giveBack;
			while (pos > 0)
			{
				int exttype = buf.ReadInt16();
				int extLen = buf.ReadInt16();
				int i = exttype;
				// Every extension except 16 (ALPN) is skipped.
				if (i != 16)
				{
					buf.ReadBytes(extLen);
					giveBack = extLen + 4;
					pos -= giveBack;
					continue;
				}
				// The ALPN list has a 2-byte length, then names each with a one-byte length.
				int len = buf.ReadInt16();
				while (len > 0)
				{
					int l = buf.ReadByte();
					if (negotiatedProtocols.Length > 0)
					{
						negotiatedProtocols += ",";
					}
					negotiatedProtocols = StringHelper.tU(buf.ReadBytes(l));
					len -= l + 1;
				}
				giveBack = extLen + 4;
				pos -= giveBack;
			}
		}

		// 
		//  Looks for the supported_versions extension in the server hello without moving the read position.
		// 
		private bool TryGetSelectedVersion(PacketBuffer buf, int[] sel_version)
		{
			int mark = buf.GetPosition();
			try
			{
				// Skips session id, suite and compression value to reach the extensions.
				buf.ReadBytes(buf.ReadByte());
				_ = buf.ReadInt16();
				_ = buf.ReadByte();
				if (buf.GetRemaining() > 2)
				{
					int extlength = buf.ReadInt16();
					int end = extlength + buf.GetPosition();
					while (buf.GetPosition() < end)
					{
						int exttype = buf.ReadInt16();
						int len = buf.ReadInt16();
						if (exttype == 43)
						{
							sel_version[0] = buf.ReadInt16();
							return true;
						}
						buf.ReadBytes(len);
					}
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				// The position is restored in every case, so ProcessServerHello parses the same
				// bytes again.
				buf.SetPosition(mark);
			}
		}

		// 
		//  Processes a Certificate handshake message from the peer.
		// 
		private void ProcessCertificate(PacketBuffer buf, int msgLength)
		{
			LogInfo("Certificate message received");
			if (isTls13)
			{
				// TLS 1.3 accepts Certificate after EncryptedExtensions (31) or a
				// CertificateRequest (3). TLS 1.2 clients expect it in state 1 and servers in
				// state 3.
				if (state != 3 && state != 31)
				{
					UnexpectedMessage("Certificate");
				}
			}
			else if ((isClient && state != 1) || (!isClient && state != 3))
			{
				UnexpectedMessage("Certificate");
			}
			int headerByte = 0;
			if (isTls13)
			{
				// TLS 1.3 starts with the request context, which is skipped.
				int rlength = buf.ReadByte();
				headerByte++;
				byte[] pstatus = buf.ReadBytes(rlength);
				headerByte += rlength;
			}
			HeaderList dataContainer = new HeaderList();
			int consumedByte = buf.ReadUInt24();
			headerByte += 3;
			int index = 0;
			while (index < consumedByte)
			{
				int length = buf.ReadUInt24();
				index += 3;
				// Zero-length entries are skipped.
				if (length <= 0)
				{
					continue;
				}
				byte[] Value = buf.ReadBytes(length);
				dataContainer.Add(Value);
				index += length;
				if (isTls13)
				{
					// Each TLS 1.3 entry carries its own extension list, which must match its
					// stated length.
					int certificateEntrylength = buf.ReadInt16();
					index += 2;
					if (certificateEntrylength > 0)
					{
						HeaderList extType = new HeaderList();
						HeaderList ExtData = new HeaderList();
						int dincr = ParseItems(buf, 2, 2, 2, extType, ExtData);
						index += dincr;
						if (certificateEntrylength != dincr)
						{
							Fail(50, "Invalid contentLen");
						}
					}
				}
				// Unless the whole chain is wanted, only the first certificate is read and the
				// rest of the message is left unread.
				if (!IsEnforceCertChain())
				{
					break;
				}
			}
			// The first entry is the peer's own certificate.
			if (dataContainer.F() > 0)
			{
				handshakeContext.g = new ChainCertEntry((byte[])dataContainer.K(0));
			}
			if (handshakeContext.g == null && !isClient && requireClientAuth)
			{
				throw new CryptoException(276, "Client did not send any certificates and SSLAuthenticateClients is true");
			}
			// Throws when the chain check or the handler rejects it.
			ValidatePeerCertificate(handshakeContext.g, dataContainer);
			// For transforms whose l() is 13 or 14, the peer's EC key from its certificate becomes
			// the key agreement.
			if (handshakeContext.j.Transform.l() == 13 || handshakeContext.j.Transform.l() == 14)
			{
				KeyAgreement curveMs = KeyAgreement.CreateEcAgreement();
				EcAgreement tempCurveMs = (EcAgreement)curveMs;
				EcKeyPair certo = (EcKeyPair)CertificateInputParser.p(handshakeContext.g);
				tempCurveMs.SetEncodedPoint(certo);
				handshakeContext.dnc = curveMs;
			}
			// TLS 1.2 clients stay in state 1 for the next server message; all others go to 4.
			if (!(isClient && !isTls13))
			{
				state = 4;
			}
		}

		// 
		//  Processes a peer's certificate verify message.
		// 
		private void ProcessCertificateVerify(PacketBuffer buf, int msgLength)
		{
			LogInfo("CertificateVerify message received");
			if (state != 4)
			{
				UnexpectedMessage("CertificateVerify");
			}
			string digest = "";
			// When K() or l() holds, a 2-byte scheme precedes the signature.
			if (handshakeContext.K() || handshakeContext.l())
			{
				int algo_comb = buf.ReadInt16();
				if (handshakeContext.l())
				{
					handshakeContext.dnf = algo_comb;
				}
				else
				{
					digest = GetHashName(algo_comb);
				}
				if (debugLogging)
				{
					LogDebug("CertificateVerify SignatureScheme:" + ChainStatus.b(algo_comb));
				}
			}
			byte[] signature = buf.ReadBytes(buf.ReadInt16());
			LogBytes("signature", signature);
			byte[] data = GetHandshakeMessages();
			LogBytes("data for h2 : hsMessages", data);
			bool isRSACert = handshakeContext.g.OS() == 1;
			// Without a scheme, the digest follows the certificate: MD5SHA1 when OS() is 1, SHA1
			// otherwise. dna values 1 and 2 raise the first to SHA256 or SHA384.
			if (digest.Length == 0)
			{
				digest = ((!isRSACert) ? "SHA1" : "MD5SHA1");
				if (isRSACert && handshakeContext.dna == 1)
				{
					digest = "SHA256";
				}
				if (isRSACert && handshakeContext.dna == 2)
				{
					digest = "SHA384";
				}
			}
			byte[] hashedData = null;
			// When J() holds, the SSL3 hash over transcript and master secret is checked.
			if (handshakeContext.J())
			{
				hashedData = ComputeSsl3Hash(null, handshakeContext.X, data);
			}
			else
			{
				if (handshakeContext.l())
				{
					digest = ChainStatus.l(handshakeContext.dnf);
					hashedData = handshakeContext.I(data, false);
				}
				else
				{
					hashedData = CipherFactory.T(digest).ComputeHash(data);
				}
				LogBytes("toVerify", hashedData);
			}
			bool valid = handshakeContext.b(hashedData, signature, digest);
			if (!valid)
			{
				LogInfo("Could not validate client certificate verify message");
				throw new CryptoException(276, "Could not verify certificate verify signature");
			}
			// Verified, so state 8 waits for Finished.
			state = 8;
		}

		// 
		//  Processes the server key exchange message.
		// 
		private void ProcessServerKeyExchange(PacketBuffer buf, int msgLength)
		{
			LogInfo("ServerKeyExchange message received");
			if (state != 1)
			{
				UnexpectedMessage("ServerKeyExchange");
			}
			// l() 1 and 2 use the RSA parser and 11, 12 and 15 the ECDHE parser. 13 and 14, whose
			// key came from the certificate, must not send this message, and any other value uses
			// the DHE parser.
			switch (handshakeContext.j.Transform.l())
			{
			case 1:
			case 2:
				ProcessRsaServerKeyExchange(buf, msgLength);
				break;
			case 11:
			case 12:
			case 15:
				ProcessEcdheServerKeyExchange(buf, msgLength);
				break;
			case 13:
			case 14:
				UnexpectedMessage("ServerKeyExchange");
				break;
			default:
				ProcessDheServerKeyExchange(buf, msgLength);
				break;
			}
		}

		// 
		//  Processes the TLS 1.3 certificate request message.
		// 
		private void ProcessCertificateRequest13(PacketBuffer buf, int msgLength)
		{
			LogInfo("CertificateRequest message received");
			if (state != 31)
			{
				UnexpectedMessage("CertificateRequest");
			}
			// Context bytes are kept and echoed in this client's Certificate.
			byte len = buf.ReadByte();
			msgLength--;
			handshakeContext.dng = buf.ReadBytes(len);
			msgLength -= len;
			PacketBuffer extensions = new PacketBuffer();
			buf.ReadInt16();
			msgLength -= 2;
			while (msgLength > 0)
			{
				int extType = buf.ReadInt16();
				int extLen = buf.ReadInt16();
				extensions.SetBuffer(buf.ReadBytes(extLen));
				// Counts the bytes left; a negative value means an extension claims more than the
				// message holds.
				msgLength = msgLength - 4 - extLen;
				if (msgLength < 0)
				{
					Fail(40, "Failed to parse the extensions of CertificateRequest.");
					return;
				}
				// Only extension 13 is used; others are logged and skipped.
				if (extType != 13)
				{
					LogInfo("Unknown extention \"" + extType + "\" in the CertificateRequest, ignore it.");
					continue;
				}
				HeaderList sigScheme = new HeaderList();
				if (ParseList(extensions, 2, 2, sigScheme) != extLen)
				{
					Fail(40, "Invalid signature schemes: bad length.");
					return;
				}
				// The first server scheme, in server order, that the local certificate supports
				// becomes this side's scheme.
				HeaderList curSignatureScheme = GetSignatureSchemes(localCertificate, signatureAlgorithms13);
				if (curSignatureScheme.F() == 0)
				{
					Fail(40, "Invalid signature schemes: " + signatureAlgorithms13);
				}
				int selectedScheme = 0;
				for (int i = 0; i < sigScheme.F(); i++)
				{
					int index = (int)sigScheme.K(i);
					for (int j = 0; j < curSignatureScheme.F(); j++)
					{
						int schemeArg = (int)curSignatureScheme.K(j);
						if (index == schemeArg)
						{
							selectedScheme = index;
							break;
						}
					}
					if (selectedScheme > 0)
					{
						break;
					}
				}
				if (selectedScheme == 0)
				{
					Fail(109, "No matching signature scheme.");
				}
				if (debugLogging)
				{
					LogDebug("Selected Tls13_OurSignatureScheme:" + ChainStatus.b(selectedScheme));
				}
				handshakeContext.dnh = selectedScheme;
			}
			// State 3 waits for the server's Certificate. Setting w makes the Finished handling
			// send Certificate and CertificateVerify.
			state = 3;
			handshakeContext.w = true;
		}

		// 
		//  Processes the certificate request message.
		// 
		private void ProcessCertificateRequest(PacketBuffer buf, int msgLength)
		{
			LogInfo("CertificateRequest message received");
			if (state != 1)
			{
				UnexpectedMessage("CertificateRequest");
			}
			// Certificate types and signature algorithms are read only to move past them; the list
			// after them is not read.
			int certTypes = buf.ReadByte() & 0xFFFF;
			int[] certificateTypes = new int[certTypes];
			for (int i = 0; i < certTypes; i++)
			{
				certificateTypes[i] = buf.ReadByte();
			}
			int listSigLen = buf.ReadInt16();
			buf.ReadBytes(listSigLen);
			// w makes ProcessServerHelloDone send Certificate and CertificateVerify.
			handshakeContext.w = true;
		}

		// 
		//  Processes the server key exchange for ECDHE cipher suites.
		// 
		private void ProcessEcdheServerKeyExchange(PacketBuffer buf, int msgLength)
		{
			KeyAgreement msObj = KeyAgreement.CreateEcAgreement();
			int start = buf.GetPosition();
			byte Curvetype = buf.ReadByte();
			// Only curve type 3 is supported.
			if (Curvetype != 3)
			{
				throw new CryptoException("Unsupported curve type: " + Curvetype);
			}
			int Namedcurve = buf.ReadInt16() & 0xFFFF;
			LogInfo("Selected Group: " + ChainStatus.o(Namedcurve));
			// The point has a one-byte length.
			byte[] PublicKey = buf.ReadBytes(buf.ReadByte() & 0xFF);
			EcAgreement ekObj = (EcAgreement)msObj;
			ekObj.SetTlsCurveId(Namedcurve, false);
			ekObj.ProcessRemoteValue(PublicKey);
			// The signed content is curve type, curve id and point, from start to here.
			int end = buf.GetPosition();
			int length = end - start;
			byte[] content2;
			string digest2;
			if (!handshakeContext.j.Transform.oB())
			{
				content2 = buf.GetBytesAt(start, length);
				digest2 = ((!handshakeContext.j.Transform.oM()) ? "SHA1" : "MD5SHA1");
				// With K(), the one-byte hash id picks the digest (1 MD5 up to 6 SHA512); the next
				// byte is read and not checked.
				if (handshakeContext.K())
				{
					int i = buf.ReadByte();
					byte signatureAlgorithm = buf.ReadByte();
					if (i == 1)
					{
						digest2 = "MD5";
					}
					else if (i == 2)
					{
						digest2 = "SHA1";
					}
					else if (i == 3)
					{
						digest2 = "SHA224";
					}
					else if (i == 4)
					{
						digest2 = "SHA256";
					}
					else if (i == 5)
					{
						digest2 = "SHA384";
					}
					else if (i == 6)
					{
						digest2 = "SHA512";
					}
				}
				VerifyKeyExchangeSignature(content2, buf, digest2);
			}
			// Stored only after the signature check passes.
			handshakeContext.dnc = msObj;
		}

		// 
		//  Processes the server key exchange for DHE cipher suites.
		// 
		private void ProcessDheServerKeyExchange(PacketBuffer buf, int msgLength)
		{
			KeyAgreement msObj = KeyAgreement.CreateClientAgreement();
			int start = buf.GetPosition();
			msObj.SetModulusBytes(buf.ReadBytes(buf.ReadInt16()));
			msObj.SetBase(buf.ReadBytes(buf.ReadInt16()));
			msObj.ProcessRemoteValue(buf.ReadBytes(buf.ReadInt16()));
			// A modulus under 1024 bits is refused unless allowed; e.g. a 96-byte modulus has 768
			// bits.
			if (!allowWeakDh && msObj.GetModulus().Length * 8 < 1024)
			{
				SendAlert(2, 47);
				throw new CryptoException(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
			}
			int end = buf.GetPosition();
			int length = end - start;
			byte[] content = buf.GetBytesAt(start, length);
			string digest;
			if (!handshakeContext.j.Transform.oB())
			{
				digest = ((!handshakeContext.j.Transform.oM()) ? "SHA1" : "MD5SHA1");
				if (handshakeContext.K())
				{
					int algo_comb = buf.ReadInt16();
					if (handshakeContext.j.Transform.oM())
					{
						digest = "SHA256";
						if (handshakeContext.dna == 2)
						{
							digest = "SHA384";
						}
					}
					// Scheme codes 513, 1025 and 1537 set the digest to SHA1, SHA256 and SHA512;
					// other codes keep the default.
					if (algo_comb == 513)
					{
						digest = "SHA1";
					}
					if (algo_comb == 1025)
					{
						digest = "SHA256";
					}
					if (algo_comb == 1537)
					{
						digest = "SHA512";
					}
				}
				VerifyKeyExchangeSignature(content, buf, digest);
			}
			handshakeContext.dnc = msObj;
		}

		// 
		//  Processes the server key exchange with ephemeral RSA keys.
		// 
		private void ProcessRsaServerKeyExchange(PacketBuffer buf, int msgLength)
		{
			RSAParameters rsaParams = default(RSAParameters);
			int start = buf.GetPosition();
			rsaParams.Modulus = buf.ReadBytes(buf.ReadInt16());
			rsaParams.Exponent = buf.ReadBytes(buf.ReadInt16());
			int end = buf.GetPosition();
			int length = end - start;
			byte[] content = buf.GetBytesAt(start, length);
			string digest = ((!handshakeContext.j.Transform.oM()) ? "SHA1" : "MD5SHA1");
			if (handshakeContext.K())
			{
				int algo_comb = buf.ReadInt16();
				if (handshakeContext.j.Transform.oM())
				{
					digest = "SHA256";
					if (handshakeContext.dna == 2)
					{
						digest = "SHA384";
					}
				}
				if (algo_comb == 513)
				{
					digest = "SHA1";
				}
				if (algo_comb == 1025)
				{
					digest = "SHA256";
				}
				if (algo_comb == 1537)
				{
					digest = "SHA512";
				}
			}
			VerifyKeyExchangeSignature(content, buf, digest);
			// The temporary key is stored after the signature check.
			handshakeContext.C(rsaParams);
		}

		// 
		//  Processes the server hello done message and sends the client's answer.
		// 
		private void ProcessServerHelloDone(int msgLength)
		{
			LogInfo("ServerHelloDone message received");
			// State 8 waits for the server's Finished, and the client flight goes out as one
			// batch.
			state = 8;
			BeginBatch();
			try
			{
				if (handshakeContext.w)
				{
					SendCertificate();
				}
				// ClientKeyExchange precedes CertificateVerify because that signature covers a
				// transcript that includes it.
				SendClientKeyExchange();
				if (handshakeContext.w)
				{
					SendCertificateVerify();
				}
				SendChangeCipherSpec();
				SendFinished(handshakeContext);
			}
			finally
			{
				EndBatch();
			}
		}

		// 
		//  Processes the peer's finished message.
		// 
		private void ProcessFinished(PacketBuffer buf, int msgLength)
		{
			// rawMode has no ChangeCipherSpec record, so the read switch happens here.
			if (rawMode)
			{
				ProcessChangeCipherSpec();
			}
			if (state != 8)
			{
				UnexpectedMessage("Finished");
			}
			byte[] tReceived = buf.ReadBytes(msgLength);
			LogBytes("theirVerify", tReceived);
			// Label and verify data for the peer's side (false), over the transcript without this
			// Finished.
			byte[] label = activeContext.a(false);
			LogBytes("label", label);
			byte[] mine = ComputeVerifyData(activeContext, label, false);
			LogBytes("ourVerify", mine);
			// A mismatch sends fatal alert 40 and aborts.
			if (!StringHelper.F(mine, tReceived))
			{
				SendAlert(2, 40);
				throw new CryptoException(286, "Could not verify the Finished message received");
			}
			LogInfo("Finished message received and verified successfully");
		}

		// 
		//  Processes the client key exchange message.
		// 
		private void ProcessClientKeyExchange(PacketBuffer buf, int msgLength)
		{
			// Accepted after ServerHelloDone (8) or after a client Certificate (4).
			if (state != 8 && state != 4)
			{
				UnexpectedMessage("ClientKeyExchange");
			}
			switch (handshakeContext.j.Transform.l())
			{
			case 1:
			case 2:
				ProcessRsaClientKeyExchange(buf, msgLength);
				break;
			case 11:
			case 12:
			case 13:
			case 14:
			case 15:
				ProcessEcdhClientKeyExchange(buf);
				break;
			default:
				ProcessDhClientKeyExchange(buf, msgLength);
				break;
			}
		}

		// 
		//  Processes the rsa-encrypted client key exchange.
		// 
		private void ProcessRsaClientKeyExchange(PacketBuffer buf, int msgLength)
		{
			LogInfo("ClientKeyExchange message with rsa encrypted pre-master-secret received");
			int encLen = msgLength;
			// When C() holds, the encrypted secret has a 2-byte length; otherwise the whole
			// message is the ciphertext.
			if (handshakeContext.C())
			{
				encLen = buf.ReadInt16();
			}
			byte[] enc = buf.ReadBytes(encLen);
			byte[] decData = handshakeContext.b(enc);
			short version = (byte)(handshakeContext.dmy >> 8);
			short rversion = (byte)(handshakeContext.dmy & 0xFF);
			// The first two bytes must repeat the version the client offered. Otherwise a random
			// 48-byte secret is used, so the handshake fails later at Finished.
			if (decData[0] != version || decData[1] != rversion)
			{
				decData = CipherFactory.qq(48);
				LogInfo("Failed to decrypt Client RSA pre-master-secret, generating new random one");
			}
			SetMasterSecret(decData);
			// The pre-master secret is zeroed once the master secret is derived.
			Wipe(decData);
		}

		// 
		//  Processes the diffie-hellman client key exchange.
		// 
		private void ProcessDhClientKeyExchange(PacketBuffer buf, int msgLength)
		{
			LogInfo("ClientKeyExchange with client's diffie-hellman public key received");
			byte[] clientPubNum = buf.ReadBytes(buf.ReadInt16());
			// An empty value would need a fixed key from the client certificate, and that case is
			// refused.
			if (clientPubNum.Length != 0)
			{
				handshakeContext.dnc.ProcessRemoteValue(clientPubNum);
			}
			else
			{
				if (handshakeContext.g == null)
				{
					throw new CryptoException(276, "Client has no certificate and didn't provide DH keys");
				}
				throw new CryptoException(278, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
			}
			byte[] arrPre = handshakeContext.dnc.GetSharedSecret();
			// The shared secret goes through TlsContext.h before the master secret is derived, as
			// in SendDhClientKeyExchange.
			SetMasterSecret(TlsContext.h(arrPre));
			Wipe(arrPre);
		}

		// 
		//  Processes the elliptic curve diffie-hellman client key exchange.
		// 
		private void ProcessEcdhClientKeyExchange(PacketBuffer buf)
		{
			LogInfo("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received");
			int pubLength = buf.ReadByte() & 0xFF;
			byte[] clientPubNum = buf.ReadBytes(pubLength);
			if (clientPubNum.Length != 0)
			{
				handshakeContext.dnc.ProcessRemoteValue(clientPubNum);
			}
			else
			{
				if (handshakeContext.g == null)
				{
					throw new CryptoException(276, "Client has no certificate and didn't provide ECDH keys");
				}
				throw new CryptoException(278, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
			}
			// For l() 13 and 14, the local certificate's EC key is used as this side's point.
			if (handshakeContext.j.Transform.l() == 14 || handshakeContext.j.Transform.l() == 13)
			{
				EcKeyPair localKey = (EcKeyPair)CertificateInputParser.p(localCertificate);
				((EcAgreement)handshakeContext.dnc).SetActivePoint(localKey);
			}
			byte[] arrPre = handshakeContext.dnc.GetSharedSecret();
			SetMasterSecret(arrPre);
			Wipe(arrPre);
		}

		// 
		//  Logs the negotiated parameters and ends the handshake.
		// 
		private void CompleteHandshake()
		{
			string params_ = "Negotiated SSL parameters:";
			params_ += " Protocol: ";
			// activeContext.G names the protocol; other values add nothing after "Protocol: ".
			short version = activeContext.G;
			switch (version)
			{
			case 768:
				params_ += "SSL3";
				break;
			case 769:
				params_ += "TLS1";
				break;
			case 770:
				params_ += "TLS1.1";
				break;
			case 771:
				params_ += "TLS1.2";
				break;
			case 772:
				params_ += "TLS1.3";
				break;
			}
			TlsCipherContext specs = activeContext.j.Transform;
			params_ = params_ + " Cipher: " + specs.C() + " Cipher strength: " + specs.M() * 8;
			if (!specs.oY())
			{
				params_ = params_ + " Hash: " + specs.oJ();
				params_ = params_ + " Hash Strength: " + StringHelper.CJ(specs.J(), 4);
			}
			if (isTls13)
			{
				params_ = params_ + " Key exchange: " + ChainStatus.o(activeContext.dnc.RequestedSize);
			}
			else
			{
				params_ = params_ + " Key exchange: " + specs.e();
			}
			params_ = params_ + " Key exchange strength: " + activeContext.q();
			if (isTls13)
			{
				params_ = params_ + " Local Signature scheme: " + ((activeContext.dnh == 0) ? "None" : ChainStatus.b(activeContext.dnh));
				params_ = params_ + " Remote Signature scheme: " + ((activeContext.dnf == 0) ? "None" : ChainStatus.b(activeContext.dnf));
			}
			LogInfo(params_);
			// The transcript is released; a renegotiation starts a new one.
			handshakeMessages = null;
			state = 10;
			// Clears the retry mark for any later handshake.
			activeContext.H = false;
			OnHandshakeDone(null);
		}

		// 
		//  Sends an unexpected_message alert and aborts.
		// 
		private void UnexpectedMessage(string data)
		{
			// Alert 10, then the exception stops processing of the record.
			SendAlert(2, 10);
			LogInfo("Unexpected " + data + " message received from peer. Aborting.");
			throw new CryptoException(276, data);
		}

		// 
		//  Starts the client handshake with an SSL2 or an SSL3/TLS ClientHello.
		// 
		private void StartClientHandshake()
		{
			// An SSL 2-format hello is used only when SSL 3.0 is enabled and TLS 1.3 is not.
			if (IsSsl3Enabled() && !IsTls13Enabled())
			{
				SendSsl2ClientHello();
			}
			else
			{
				SendClientHello();
			}
		}

		// 
		//  Starts the client hello protocol sequence using sslv2.
		// 
		private void SendSsl2ClientHello()
		{
			state = 0;
			pendingHandshake = null;
			handshakeMessages = new PacketBuffer();
			handshakeContext = CreateContext();
			PacketBuffer suites = new PacketBuffer();
			// Reserves the 2-byte length, written last with the high bit set.
			suites.WriteUInt16(0);
			// Message type 1, then the highest enabled version.
			suites.WriteByte(1);
			handshakeContext.dmy = GetMaxVersion();
			suites.WriteInt16(handshakeContext.dmy);
			LogInfo(FormatEnabledVersions());
			int[] cs = TlsCipherContext.p(cipherSuiteMode, handshakeContext.dmy, allowWeakDh, enabledVersions);
			byte[] session_id_bytes = handshakeContext.e;
			if (session_id_bytes == null)
			{
				session_id_bytes = CryptoSettingsBase.L;
			}
			// Each suite takes 3 bytes in this format.
			suites.WriteUInt16(cs.Length * 3);
			suites.WriteUInt16(session_id_bytes.Length);
			// The challenge is always 16 bytes.
			suites.WriteUInt16(16);
			for (int i = 0; i < cs.Length; i++)
			{
				suites.WriteUInt24(cs[i]);
			}
			LogInfo(FormatCipherSuites(cs));
			suites.WriteBytes(session_id_bytes);
			// The first 16 bytes of the client random are zeroed and the last 16 are sent. The
			// random therefore equals what ProcessSsl2ClientHello builds from a 16-byte challenge.
			for (int i = 0; i < 16; i++)
			{
				handshakeContext.O[i] = 0;
			}
			suites.WriteBytesRange(handshakeContext.O, 16, 16);
			int buflen = suites.GetLength() - 2;
			// E.g. 49 body bytes are written as 0x8031.
			buflen = ((buflen & 0x7FFF) | 0x8000);
			suites.WriteUInt16At(0, buflen);
			// The transcript holds the body without the 2-byte header, as on the server side.
			handshakeMessages.WriteBytesRange(suites.GetBuffer(), 2, suites.GetLength() - 2);
			Output(suites);
			LogInfo("ClientHello (SSL2) message sent");
		}

		// 
		//  Starts the client hello protocol sequence using sslv3 or later.
		// 
		private void SendClientHello()
		{
			state = 0;
			pendingHandshake = null;
			// A new transcript and context are made unless TLS 1.3 is enabled and the current
			// context has H set after a HelloRetryRequest.
			if (handshakeMessages == null || !IsTls13Enabled() || (handshakeContext != null && !handshakeContext.H))
			{
				handshakeMessages = new PacketBuffer();
				handshakeContext = CreateContext();
			}
			handshakeContext.dmy = GetMaxVersion();
			// The record version follows the offered version unless TLS 1.3 is negotiated or a
			// retry is under way.
			if (!isTls13 && !handshakeContext.H)
			{
				handshakeContext.G = handshakeContext.dmy;
			}
			// Suites are listed for 772 when TLS 1.3 is enabled, so TLS 1.3 suites are included.
			offeredCipherSuites = TlsCipherContext.p(cipherSuiteMode, IsTls13Enabled() ? 772 : handshakeContext.dmy, allowWeakDh, enabledVersions);
			LogInfo(FormatEnabledVersions());
			LogInfo(FormatCipherSuites(offeredCipherSuites));
			PacketBuffer buf = CreateClientHello();
			if (debugLogging)
			{
				LogBytes("ClientHello", buf.ToArray());
			}
			SendHandshake(buf);
			LogInfo("ClientHello message sent");
		}

		// 
		//  Creates the ClientHello message.
		// 
		private PacketBuffer CreateClientHello()
		{
			PacketBuffer message = CreateHandshake(1);
			message.WriteInt16(handshakeContext.dmy);
			message.WriteBytes(handshakeContext.O);
			if (handshakeContext.e != null)
			{
				message.WriteByteFromInt(handshakeContext.e.Length);
				message.WriteBytes(handshakeContext.e);
			}
			else
			{
				message.WriteByteFromInt(0);
			}
			message.WriteUInt16(offeredCipherSuites.Length * 2);
			for (int i = 0; i < offeredCipherSuites.Length; i++)
			{
				message.WriteUInt16(offeredCipherSuites[i]);
			}
			// One compression method, 0.
			message.WriteByteFromInt(1);
			message.WriteByteFromInt(0);
			PacketBuffer Extensions = CreateHelloExtensions();
			// The extensions length is always written, 0 when there are none.
			message.WriteUInt16(Extensions.GetLength());
			if (Extensions.GetLength() > 0)
			{
				message.WriteBytes(Extensions.ToArray());
			}
			return message;
		}

		// 
		//  Writes an extension whose data carries a 1- or 2-byte length prefix.
		// 
		private void WriteExtension(PacketBuffer buf, int type, byte[] data, int len)
		{
			buf.WriteUInt16(type);
			// The extension length counts the inner prefix; e.g. 6 data bytes with a 2-byte prefix
			// give 8.
			buf.WriteUInt16(data.Length + len);
			if (len == 1)
			{
				buf.WriteByteFromInt(data.Length);
			}
			else
			{
				buf.WriteUInt16(data.Length);
			}
			buf.WriteBytes(data);
		}

		// 
		//  Creates the ClientHello extensions (supported versions, groups, key shares, SNI, signature algorithms, ALPN and others).
		// 
		private PacketBuffer CreateHelloExtensions()
		{
			PacketBuffer buf = new PacketBuffer();
			PacketBuffer SupportGroup;
			if (IsTls13Enabled())
			{
				PacketBuffer vbuf = new PacketBuffer();
				offeredVersions.Clear();
				// supported_versions lists 772 first, then each enabled lower version from highest
				// to lowest.
				vbuf.WriteUInt16(772);
				offeredVersions.Add(772);
				if (IsTls12Enabled())
				{
					vbuf.WriteUInt16(771);
					offeredVersions.Add(771);
				}
				if (IsTls11Enabled())
				{
					vbuf.WriteUInt16(770);
					offeredVersions.Add(770);
				}
				if (IsTls10Enabled())
				{
					vbuf.WriteUInt16(769);
					offeredVersions.Add(769);
				}
				if (IsSsl3Enabled())
				{
					vbuf.WriteUInt16(768);
					offeredVersions.Add(768);
				}
				WriteExtension(buf, 43, vbuf.ToArray(), 1);
				SupportGroup = new PacketBuffer();
				PacketBuffer keyExchange = new PacketBuffer();
				string[] keg = StringHelper.e(groups13, ",", true, false);
				keyShares.Clear();
				offeredGroups.Clear();
				for (int i = 0; i < keg.Length; i++)
				{
					string GroupName = keg[i];
					int K = ChainStatus.J(GroupName);
					offeredGroups.Add(K);
					SupportGroup.WriteUInt16(K);
					// A share is sent when the group name appears in keyShareGroups; in a retry,
					// only for the server's group.
					bool sendShare = keyShareGroups.Contains(GroupName);
					if (handshakeContext.H)
					{
						sendShare = K == handshakeContext.dni;
					}
					if (sendShare)
					{
						KeyAgreement ms;
						if (IsEcGroup(K))
						{
							ms = KeyAgreement.CreateEcAgreement();
							EcAgreement ecMs = (EcAgreement)ms;
							ecMs.SetTlsCurveId(K, true);
							ecMs.CreateActivePoint();
						}
						else
						{
							ms = KeyAgreement.CreateClientAgreement();
							ms.SetGroupParameters(false, K, true);
						}
						keyShares.Add(ms);
						keyExchange.WriteUInt16(K);
						// Each share is the group id, a 2-byte length and the public value.
						byte[] pk = ms.GetPaddedLocalValue();
						keyExchange.WriteUInt16(pk.Length);
						keyExchange.WriteBytes(pk);
						LogBytes("send keyshare pbk", pk);
						if (handshakeContext.H)
						{
							// After a retry the loop stops at the single requested group.
							break;
						}
					}
				}
				WriteExtension(buf, 10, SupportGroup.ToArray(), 2);
				WriteExtension(buf, 51, keyExchange.ToArray(), 2);
				if (IsTls13Enabled() && handshakeContext.H && handshakeContext.Y != null)
				{
					WriteExtension(buf, 44, handshakeContext.Y, 2);
				}
				vbuf = new PacketBuffer();
				vbuf.WriteByteFromInt(1);
				// psk_key_exchange_modes with the one mode 1.
				WriteExtension(buf, 45, vbuf.ToArray(), 1);
			}
			// server_name with one host_name entry, sent only when IsIpAddress returns true, i.e.
			// for a non-empty name that is not an IP address.
			if (IsIpAddress(targetHost))
			{
				byte[] serverName = StringHelper.tG(targetHost);
				buf.WriteUInt16(0);
				// The lengths nest. For an 11-byte name the extension length is 16, the list
				// length 14 and the name length 11.
				buf.WriteUInt16(serverName.Length + 1 + 2 + 2);
				buf.WriteUInt16(serverName.Length + 1 + 2);
				buf.WriteByteFromInt(0);
				buf.WriteUInt16(serverName.Length);
				buf.WriteBytes(serverName);
			}
			if (IsTls13Enabled())
			{
				SupportGroup = new PacketBuffer();
				string[] sigAlg = StringHelper.e(signatureAlgorithms13, ",", true, false);
				for (int i = 0; i < sigAlg.Length; i++)
				{
					SupportGroup.WriteUInt16(ChainStatus.C(sigAlg[i]));
				}
				WriteExtension(buf, 13, SupportGroup.ToArray(), 2);
			}
			else
			{
				// Without TLS 1.3, when sG() holds for the offered suites, supported_groups lists
				// curves and extension 11 lists NoCipherSuites.
				bool usesOnlyCustomGroups = TlsCipherContext.sG(offeredCipherSuites);
				if (usesOnlyCustomGroups)
				{
					SupportGroup = new PacketBuffer();
					string[] dh = StringHelper.e(curves, ",", true, false);
					for (int i = 0; i < dh.Length; i++)
					{
						int ng = ChainStatus.J(dh[i]);
						SupportGroup.WriteUInt16(ng);
					}
					WriteExtension(buf, 10, SupportGroup.ToArray(), 2);
					SupportGroup.Clear();
					for (int i = 0; i < NoCipherSuites.Length; i++)
					{
						SupportGroup.WriteByteFromInt(NoCipherSuites[i]);
					}
					WriteExtension(buf, 11, SupportGroup.ToArray(), 1);
				}
				// TLS 1.2 signature_algorithms uses hash/signature byte pairs from
				// ParseSignatureAlgorithms.
				if (IsTls12Enabled() && !StringHelper.nn(signatureAlgorithms12))
				{
					byte[] list = ParseSignatureAlgorithms(signatureAlgorithms12);
					if (list.Length > 0)
					{
						buf.WriteUInt16(13);
						buf.WriteUInt16(list.Length + 2);
						buf.WriteUInt16(list.Length);
						buf.WriteBytes(list);
					}
				}
			}
			if (!StringHelper.nn(protocolNames))
			{
				string[] split = StringHelper.y(protocolNames, ",");
				if (split.Length > 0)
				{
					PacketBuffer alpnList = new PacketBuffer();
					for (int i = 0; i < split.Length; i++)
					{
						// A name longer than 255 cannot fit its one-byte length, so it is skipped.
						if (split[i].Length > 255)
						{
							continue;
						}
						alpnList.WriteByte((byte)(split[i].Length & 0xFF));
						alpnList.WriteBytes(StringHelper.tl(split[i]));
					}
					byte[] list2 = alpnList.ToArray();
					buf.WriteUInt16(16);
					buf.WriteUInt16(list2.Length + 2);
					buf.WriteUInt16(list2.Length);
					buf.WriteBytes(list2);
				}
			}
			// renegotiation_info carries localVerifyData with a one-byte length.
			if (renegotiationInfo && !IsTls13Enabled())
			{
				WriteExtension(buf, 65281, localVerifyData, 1);
			}
			if (rawMode && customHandshakeData != null)
			{
				buf.WriteUInt16(65445);
				buf.WriteUInt16(customHandshakeData.Length);
				buf.WriteBytes(customHandshakeData);
			}
			// Custom bytes are appended raw, so they must already be encoded extensions.
			if (extensionData != null && extensionData.Length > 0)
			{
				buf.WriteBytes(extensionData);
			}
			return buf;
		}

		// 
		//  Sends the server hello.
		// 
		private void SendServerHello(TlsContext ssl)
		{
			bool IsTLS13 = TlsContext.S(ssl.G);
			PacketBuffer msgBuf = CreateHandshake(2);
			if (IsTLS13)
			{
				// A TLS 1.3 ServerHello puts 771 here; the real version goes in
				// supported_versions.
				msgBuf.WriteUInt16(771);
			}
			else
			{
				msgBuf.WriteInt16(ssl.G);
			}
			// Random, then the session id chosen in ProcessClientHello.
			msgBuf.WriteBytes(ssl.dmz);
			msgBuf.WriteByteFromInt(ssl.e.Length);
			msgBuf.WriteBytes(ssl.e);
			int cs = ssl.j.Transform.ou();
			msgBuf.WriteUInt16(cs);
			PacketBuffer wb = new PacketBuffer();
			// TLS 1.3 extensions: key_share with this side's group and public value, then
			// supported_versions.
			if (isTls13)
			{
				msgBuf.WriteByteFromInt(ssl.j.GetSequence());
				wb.WriteUInt16(51);
				PacketBuffer wb2 = new PacketBuffer();
				wb2.WriteUInt16(ssl.dnc.GetRequestedSize());
				byte[] pk = ssl.dnc.GetPaddedLocalValue();
				wb2.WriteUInt16(pk.Length);
				wb2.WriteBytes(pk);
				wb.WriteUInt16(wb2.GetLength());
				wb.WriteBytes(wb2.ToArray());
				wb2.Clear();
				wb2.WriteInt16(ssl.G);
				wb.WriteUInt16(43);
				wb.WriteUInt16(wb2.GetLength());
				wb.WriteBytes(wb2.ToArray());
			}
			else
			{
				msgBuf.WriteByteFromInt(ssl.j.GetSequence());
				// TLS 1.2 suites for which TlsCipherContext.I holds get extension 11 with
				// NoCipherSuites.
				if (TlsCipherContext.I(cs))
				{
					PacketBuffer buf = new PacketBuffer();
					for (int i = 0; i < NoCipherSuites.Length; i++)
					{
						buf.WriteByteFromInt(NoCipherSuites[i]);
					}
					WriteExtension(wb, 11, buf.ToArray(), 1);
				}
			}
			int len2 = wb.GetLength();
			// The extension block is left out entirely when empty.
			if (len2 > 0)
			{
				msgBuf.WriteUInt16(len2);
				msgBuf.WriteBytes(wb.ToArray());
			}
			SendHandshake(msgBuf);
			if (debugLogging)
			{
				LogBytes("ServerHello", msgBuf.ToArray());
			}
			LogInfo("ServerHello message sent");
		}

		// 
		//  Sends the ServerHelloDone handshake message.
		// 
		private void SendServerHelloDone()
		{
			// ServerHelloDone has an empty body.
			PacketBuffer header = CreateHandshake(14);
			SendHandshake(header);
			LogInfo("ServerHelloDone message sent");
		}

		// 
		//  Requests a client certificate.
		// 
		private void SendCertificateRequest()
		{
			PacketBuffer buf = CreateHandshake(13);
			// Two certificate types follow: 1 and 2.
			buf.WriteByteFromInt(2);
			buf.WriteByteFromInt(1);
			buf.WriteByteFromInt(2);
			// With K(), the list sha256-rsa,sha1-dsa follows, which ParseSignatureAlgorithms turns
			// into 04 01 02 02.
			if (handshakeContext.K())
			{
				byte[] exts = ParseSignatureAlgorithms("sha256-rsa,sha1-dsa");
				buf.WriteUInt16(exts.Length);
				buf.WriteBytes(exts);
			}
			ChainBuilder auth = new ChainBuilder();
			HeaderList authorities = auth.o();
			// The length of the name list is patched in after the loop.
			int lenloc = buf.GetPosition();
			buf.WriteUInt16(0);
			int len = 0;
			for (int i = 0; i < authorities.F(); i++)
			{
				byte[] authority = (byte[])authorities.K(i);
				// Names stop before the message would pass 16384 bytes.
				if (buf.GetPosition() + authority.Length + 2 > 16384)
				{
					LogInfo("CA certificates list exceeds 16K. The list will be truncated.");
					break;
				}
				buf.WriteUInt16(authority.Length);
				buf.WriteBytes(authority);
				len += authority.Length + 2;
			}
			buf.WriteUInt16At(lenloc, len);
			SendHandshake(buf);
			// State 3 waits for the client's Certificate.
			state = 3;
			LogInfo("CertificateRequest message sent");
		}

		// 
		//  Requests a client certificate in TLS 1.3.
		// 
		private void SendCertificateRequest13()
		{
			PacketBuffer buf = CreateHandshake(13);
			int len = ((handshakeContext.dng != null) ? handshakeContext.dng.Length : 0);
			buf.WriteByteFromInt(len);
			if (len > 0)
			{
				buf.WriteBytes(handshakeContext.dng);
			}
			PacketBuffer CertificateExtensions = new PacketBuffer();
			CertificateExtensions.WriteUInt16(13);
			string[] sigAlg = StringHelper.e(signatureAlgorithms13, ",", true, false);
			// The extension length is the list plus its 2-byte length; e.g. 11 schemes give 24 and
			// 22.
			CertificateExtensions.WriteUInt16(sigAlg.Length * 2 + 2);
			CertificateExtensions.WriteUInt16(sigAlg.Length * 2);
			for (int i = 0; i < sigAlg.Length; i++)
			{
				CertificateExtensions.WriteUInt16(ChainStatus.C(sigAlg[i]));
			}
			buf.WriteUInt16(CertificateExtensions.GetLength());
			buf.WriteBytes(CertificateExtensions.ToArray());
			SendHandshake(buf);
			LogInfo("CertificateRequest message sent");
		}

		// 
		//  Writes change cipher spec message and switches the write context.
		// 
		private void SendChangeCipherSpec()
		{
			PacketBuffer record = new PacketBuffer();
			record.WriteByteFromInt(1);
			// A body of the single byte 1 in a type-20 record, sent under the old keys.
			WriteRecord(20, handshakeContext.G, record);
			// The session is saved once keys are known: the client keeps it for reconnects to
			// targetHost, and the server stores it for lookup by id.
			if (isClient)
			{
				cachedSession = handshakeContext.T();
				cachedSession.SetTag(targetHost);
			}
			else
			{
				StoreSession(handshakeContext.T());
			}
			// The server always installs the handshake context. A client does so only when nothing
			// is active; otherwise the write channel moves into the existing context.
			if (!isClient || activeContext == null)
			{
				activeContext = handshakeContext;
			}
			// Only the write channel switches here; the read channel waits for the peer's
			// ChangeCipherSpec.
			activeContext.dnd = handshakeContext.dnd;
			activeContext.dnd.Reset();
			LogInfo("ChangeCipherSpec message sent. Switching write context");
		}

		// 
		//  Sends the finished message.
		// 
		private void SendFinished(TlsContext cs)
		{
			byte[] label = cs.a(true);
			PacketBuffer messageBytes = CreateHandshake(20);
			// Kept for renegotiation_info in later ClientHellos.
			localVerifyData = ComputeVerifyData(cs, label, true);
			messageBytes.WriteBytes(localVerifyData);
			SendHandshake(messageBytes);
			LogInfo("Finished message sent");
		}

		// 
		//  Switches both channels to the TLS 1.3 traffic keys.
		// 
		private void SwitchToTrafficKeys(TlsContext cs)
		{
			// Each channel is reconfigured for its suite, then the application keys and IVs stored
			// by DeriveTrafficKeys replace the handshake keys.
			cs.j.Configure(cs.j.Transform.ou());
			cs.dnd.Configure(cs.dnd.Transform.ou());
			cs.S(cs.dne, cs.N);
			cs.q(cs.c, cs.V);
			cs.y(cs.N, cs.V);
			cs.j.Reset();
			cs.dnd.Reset();
		}

		// 
		//  Sends an alert to the peer.
		// 
		private void SendAlert(int al, int ad)
		{
			// The record version comes from the handshake context when there is one, else from the
			// active context.
			short ssl_v = ((handshakeContext != null) ? handshakeContext.G : activeContext.G);
			PacketBuffer buffer = new PacketBuffer(2);
			buffer.WriteByteFromInt(al);
			buffer.WriteByteFromInt(ad);
			WriteRecord(21, ssl_v, buffer);
		}

		// 
		//  Returns the handshake messages collected so far.
		// 
		private byte[] GetHandshakeMessages()
		{
			byte[] ret = handshakeMessages.ToArray();
			return ret;
		}

		// 
		//  Sends the local certificate chain to the peer.
		// 
		private void SendCertificate()
		{
			PacketBuffer buffer = CreateHandshake(11);
			if (isTls13)
			{
				// TLS 1.3 starts with the request context echoed from the CertificateRequest.
				buffer.WriteByteFromInt((handshakeContext.dng != null) ? handshakeContext.dng.Length : 0);
				if (handshakeContext.dng != null)
				{
					buffer.WriteBytes(handshakeContext.dng);
				}
			}
			if (localCertificate == null)
			{
				// No certificate: an empty list, which a server requiring client authentication
				// rejects.
				buffer.WriteUInt24(0);
				if (handshakeContext.A && handshakeContext.w)
				{
					LogInfo("Client certificate is not specified.");
				}
			}
			else
			{
				PacketBuffer cbuf = new PacketBuffer();
				ChainCertEntry[] tmpArray = null;
				try
				{
					// If building the chain fails, the failure is reported and only the leaf is
					// sent.
					tmpArray = localCertificate.l(trustedRoots);
				}
				catch (CryptoException)
				{
					ReportError(279, "Could not get certificate chain for our certificate");
					ChainCertEntry[] array = new ChainCertEntry[1]
					{
						localCertificate
					};
					tmpArray = array;
				}
				for (int i = 0; tmpArray != null && i < tmpArray.Length; i++)
				{
					// The last certificate of a chain longer than one is not sent.
					if (i == tmpArray.Length - 1 && i > 0)
					{
						break;
					}
					byte[] cert = tmpArray[i].wy();
					if (cert != null && cert.Length > 0)
					{
						cbuf.WriteUInt24(cert.Length);
						cbuf.WriteBytes(cert);
						// TLS 1.3 entries end with an empty extension list.
						if (isTls13)
						{
							int extranum = 0;
							cbuf.WriteUInt16(extranum);
						}
					}
				}
				buffer.WriteUInt24(cbuf.GetLength());
				buffer.WriteBytesRange(cbuf.GetBuffer(), 0, cbuf.GetLength());
			}
			SendHandshake(buffer);
			LogInfo("Certificate sent to peer");
		}

		// 
		//  Sends the server key exchange message (if it is necessary) to the client.
		// 
		private void SendServerKeyExchange()
		{
			int MethodType = handshakeContext.j.Transform.l();
			// Type 2 sends temporary RSA only when F() holds, 5-10 send DHE, and 11, 12 and 15
			// send ECDHE. Other types send nothing.
			switch (MethodType)
			{
			case 2:
				if (handshakeContext.F())
				{
					SendRsaServerKeyExchange();
				}
				break;
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
			case 10:
				SendDhServerKeyExchange();
				break;
			case 11:
			case 12:
			case 15:
				SendEcdheServerKeyExchange();
				break;
			}
		}

		// 
		//  Sends the server key exchange with temporary RSA keys to the client.
		// 
		private void SendRsaServerKeyExchange()
		{
			RSAParameters RsaParameters = TlsContext.n();
			byte[] modulus = TlsContext.h(RsaParameters.Modulus);
			byte[] exponent = TlsContext.h(RsaParameters.Exponent);
			// The server keeps the temporary key to decrypt the client's pre-master secret.
			handshakeContext.C(RsaParameters);
			PacketBuffer parameters = new PacketBuffer(modulus.Length + exponent.Length + 4);
			parameters.WriteUInt16(modulus.Length);
			parameters.WriteBytes(modulus);
			parameters.WriteUInt16(exponent.Length);
			parameters.WriteBytes(exponent);
			byte[] arrRSA = parameters.ToArray();
			PacketBuffer buff = CreateHandshake(12);
			buff.WriteBytes(arrRSA);
			bool isRsa = handshakeContext.j.Transform.oM();
			string digest = (isRsa ? "MD5SHA1" : "SHA1");
			if (handshakeContext.K())
			{
				string sigalgo = "sha1";
				if (isRsa && handshakeContext.dna == 1)
				{
					sigalgo = "sha256";
					digest = "SHA256";
				}
				if (isRsa && handshakeContext.dna == 2)
				{
					sigalgo = "sha384";
					digest = "SHA384";
				}
				// With K(), the hash/signature pair precedes the signature.
				buff.WriteBytes(ParseSignatureAlgorithms(sigalgo + (isRsa ? "-rsa" : "-dsa")));
			}
			byte[] signature = SignKeyExchange(arrRSA, digest);
			buff.WriteUInt16(signature.Length);
			buff.WriteBytes(signature);
			SendHandshake(buff);
			LogInfo("ServerKeyExchange message with ephemeral RSA keys sent");
		}

		// 
		//  Sends the server key exchange with ephemeral Diffie-Hellman parameters.
		// 
		private void SendDhServerKeyExchange()
		{
			KeyAgreement msObj = KeyAgreement.CreateServerAgreement();
			// Parameters are sized by minDhKeyLength, with oT() as the first argument.
			msObj.SetGroupParameters(handshakeContext.j.Transform.oT(), minDhKeyLength, false);
			byte[] arrBigNum = TlsContext.h(msObj.GetModulus());
			byte[] generator = msObj.GetBase();
			byte[] publicValue = TlsContext.h(msObj.GetLocalValue());
			PacketBuffer tempBuffer = new PacketBuffer(arrBigNum.Length + generator.Length + publicValue.Length + 6);
			tempBuffer.WriteUInt16(arrBigNum.Length);
			tempBuffer.WriteBytes(arrBigNum);
			tempBuffer.WriteUInt16(generator.Length);
			tempBuffer.WriteBytes(generator);
			tempBuffer.WriteUInt16(publicValue.Length);
			tempBuffer.WriteBytes(publicValue);
			byte[] bytesToSend = tempBuffer.ToArray();
			PacketBuffer buff = CreateHandshake(12);
			buff.WriteBytes(bytesToSend);
			if (!handshakeContext.j.Transform.oB())
			{
				bool isRsa = handshakeContext.j.Transform.oM();
				string digest = (isRsa ? "MD5SHA1" : "SHA1");
				if (handshakeContext.K())
				{
					string sigalgo = "sha1";
					if (isRsa && handshakeContext.dna == 1)
					{
						sigalgo = "sha256";
						digest = "SHA256";
					}
					if (isRsa && handshakeContext.dna == 2)
					{
						sigalgo = "sha384";
						digest = "SHA384";
					}
					buff.WriteBytes(ParseSignatureAlgorithms(sigalgo + (isRsa ? "-rsa" : "-dsa")));
				}
				byte[] signature = SignKeyExchange(bytesToSend, digest);
				buff.WriteUInt16(signature.Length);
				buff.WriteBytes(signature);
			}
			// Kept for ProcessDhClientKeyExchange.
			handshakeContext.dnc = msObj;
			SendHandshake(buff);
			LogInfo("ServerKeyExchange message with Diffie-Hellman keys sent");
		}

		// 
		//  Sends the server key exchange with an ephemeral elliptic curve key.
		// 
		private void SendEcdheServerKeyExchange()
		{
			// The curve was set in ProcessClientHello; a new ephemeral point is made here.
			EcAgreement ecMs = (EcAgreement)handshakeContext.dnc;
			ecMs.CreateActivePoint();
			byte[] pbk = ecMs.GetLocalValue();
			PacketBuffer bytes = new PacketBuffer();
			bytes.WriteByteFromInt(3);
			bytes.WriteUInt16(ecMs.GetTlsCurveId());
			bytes.WriteByteFromInt(pbk.Length);
			bytes.WriteBytes(pbk);
			byte[] raw = bytes.ToArray();
			PacketBuffer buff = CreateHandshake(12);
			buff.WriteBytes(raw);
			if (!handshakeContext.j.Transform.oB())
			{
				string digest = "MD5SHA1";
				int sigAlgo;
				if (handshakeContext.K())
				{
					// dna 1 and 2 pick SHA256 and SHA384 with hash ids 4 and 5, otherwise SHA1
					// with id 2. The signature id is 3 for l() 11 and 1 for the others.
					if (handshakeContext.dna == 1)
					{
						sigAlgo = 4;
						digest = "sha256";
					}
					else if (handshakeContext.dna == 2)
					{
						sigAlgo = 5;
						digest = "sha384";
					}
					else
					{
						sigAlgo = 2;
						digest = "sha1";
					}
					int sigLen2 = ((handshakeContext.j.Transform.l() != 11) ? 1 : 3);
					buff.WriteByteFromInt(sigAlgo);
					buff.WriteByteFromInt(sigLen2);
				}
				byte[] signature = SignKeyExchange(raw, digest);
				buff.WriteUInt16(signature.Length);
				buff.WriteBytes(signature);
			}
			SendHandshake(buff);
			LogInfo("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent");
		}

		// 
		//  Sends the client key exchange message and derives the key block.
		// 
		private void SendClientKeyExchange()
		{
			// Same grouping as ProcessClientKeyExchange. The key block is derived right after the
			// master secret is set.
			int keyExchangeAlgorithm = handshakeContext.dnd.Transform.l();
			switch (keyExchangeAlgorithm)
			{
			case 1:
			case 2:
				SendRsaClientKeyExchange();
				break;
			case 11:
			case 12:
			case 13:
			case 14:
			case 15:
				SendEcdhClientKeyExchange();
				break;
			default:
				SendDhClientKeyExchange();
				break;
			}
			DeriveKeyBlock(handshakeContext);
		}

		// 
		//  Sends the client key exchange message with an encrypted RSA pre-master secret.
		// 
		private void SendRsaClientKeyExchange()
		{
			byte[] arrPre = CipherFactory.qq(48);
			// 48 random bytes whose first two carry the offered version, which the server checks.
			arrPre[0] = (byte)(handshakeContext.dmy >> 8);
			arrPre[1] = (byte)(handshakeContext.dmy & 0xFF);
			SetMasterSecret(arrPre);
			PacketBuffer message = CreateHandshake(16);
			handshakeContext.r(arrPre, message);
			SendHandshake(message);
			LogInfo("ClientKeyExchange message with encrypted pre-master-secret sent");
			// Zeroed after the master secret was derived and the message sent.
			Wipe(arrPre);
		}

		// 
		//  Sends the client key exchange message with an elliptic curve Diffie-Hellman public key.
		// 
		private void SendEcdhClientKeyExchange()
		{
			handshakeContext.dnc.GenerateExponentForKeySize();
			byte[] pubKey = handshakeContext.dnc.GetLocalValue();
			int len = pubKey.Length;
			PacketBuffer message = CreateHandshake(16);
			// The public point with a one-byte length.
			message.WriteByteFromInt(len);
			message.WriteBytes(pubKey);
			SendHandshake(message);
			LogInfo("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent");
			byte[] arrPre = handshakeContext.dnc.GetSharedSecret();
			SetMasterSecret(arrPre);
			Wipe(arrPre);
		}

		// 
		//  Sends the client key exchange message with a Diffie-Hellman public key.
		// 
		private void SendDhClientKeyExchange()
		{
			handshakeContext.dnc.GenerateExponentForKeySize();
			byte[] pubKey = handshakeContext.dnc.GetPaddedLocalValue();
			PacketBuffer message = CreateHandshake(16);
			// An odd-length padded value loses its first byte; e.g. 257 bytes are sent as 256.
			if ((pubKey.Length & 1) == 1)
			{
				message.WriteUInt16(pubKey.Length - 1);
				message.WriteBytesRange(pubKey, 1, pubKey.Length - 1);
			}
			else
			{
				message.WriteUInt16(pubKey.Length);
				message.WriteBytes(pubKey);
			}
			SendHandshake(message);
			LogInfo("ClientKeyExchange message with Diffie-Hellman public key sent");
			byte[] arrPre = handshakeContext.dnc.GetSharedSecret();
			SetMasterSecret(TlsContext.h(arrPre));
			Wipe(arrPre);
		}

		// 
		//  Sends the certificate verify message when a local certificate is set.
		// 
		private void SendCertificateVerify()
		{
			// Without a local certificate nothing is sent.
			if (localCertificate != null)
			{
				PacketBuffer buffer = CreateHandshake(15);
				byte[] data = GetHandshakeMessages();
				LogBytes("Calc certificate verify, hsMessages:", data);
				byte[] hashedData = null;
				if (handshakeContext.J())
				{
					hashedData = ComputeSsl3Hash(null, handshakeContext.X, data);
				}
				else if (handshakeContext.l())
				{
					hashedData = handshakeContext.I(data, true);
				}
				else
				{
					// Otherwise the hash is M() for a certificate whose OS() is 1 and SHA1 for
					// others.
					hashedData = ((handshakeContext.f.OS() != 1) ? CipherFactory.T("SHA1").ComputeHash(data) : handshakeContext.M(data));
				}
				LogBytes("Calc certificate verify, toVerify:", hashedData);
				byte[] arrSignature = handshakeContext.v(hashedData);
				LogBytes("Calc certificate verify, signature:", arrSignature);
				if (handshakeContext.K())
				{
					bool isRSACert = handshakeContext.f.OS() == 1;
					string sigAlgo = "sha1";
					if (isRSACert && handshakeContext.dna == 1)
					{
						sigAlgo = "sha256";
					}
					if (isRSACert && handshakeContext.dna == 2)
					{
						sigAlgo = "sha384";
					}
					// A hash/signature pair is written as for ServerKeyExchange, or in TLS 1.3 the
					// scheme dnh chosen from the peer's list.
					buffer.WriteBytes(ParseSignatureAlgorithms(sigAlgo + (isRSACert ? "-rsa" : "-dsa")));
				}
				else if (handshakeContext.l())
				{
					buffer.WriteUInt16(handshakeContext.dnh);
				}
				buffer.WriteUInt16(arrSignature.Length);
				buffer.WriteBytes(arrSignature);
				SendHandshake(buffer);
			}
		}

		// 
		//  Computes the verify data of a finished message from the handshake messages.
		// 
		private byte[] ComputeVerifyData(TlsContext cs, byte[] label, bool issvr)
		{
			byte[] ms = cs.X;
			byte[] data = GetHandshakeMessages();
			LogBytes("masterSecret", ms);
			LogBytes("data for hsMessages", data);
			byte[] retval;
			// SSL3 hash with label when J() holds; HMAC of the transcript hash with the cipher
			// from x(issvr) when l() holds; otherwise M() over master secret, label and hash.
			if (cs.J())
			{
				retval = ComputeSsl3Hash(label, ms, data);
			}
			else if (cs.l())
			{
				byte[] hash = cs.M(data);
				LogBytes("hash", hash);
				TlsCipherContext ciph = cs.x(issvr);
				LogBytes("cipher hmac base key", ciph.oo());
				retval = ciph.o(hash);
			}
			else
			{
				byte[] hash = cs.M(data);
				TlsCipherContext ciph = cs.dnd.Transform;
				// Falls back to the read channel's suite when the write channel has none yet.
				if (ciph == null)
				{
					ciph = cs.j.Transform;
				}
				retval = activeContext.M(ms, label, hash, ciph.oV());
			}
			return retval;
		}

		// 
		//  Computes the SSL3 MD5 and SHA-1 hash over the messages, the optional label and the secret.
		// 
		private byte[] ComputeSsl3Hash(byte[] label, byte[] secret, byte[] messages)
		{
			HashAlgorithm md = HashAlgorithm.Create("MD5");
			HashAlgorithm sha = HashAlgorithm.Create("SHA1");
			PacketBuffer data = new PacketBuffer();
			data.WriteBytes(messages);
			if (label != null)
			{
				data.WriteBytes(label);
			}
			data.WriteBytes(secret);
			// Each half is an outer hash of secret, second value and an inner hash of messages,
			// label and secret. The MD5 and SHA-1 halves are joined.
			byte[] len2 = HashOuter(md, secret, TlsCipherContext.dlm, HashInner(md, data.ToArray(), TlsCipherContext.dlk));
			byte[] sLen = HashOuter(sha, secret, TlsCipherContext.dln, HashInner(sha, data.ToArray(), TlsCipherContext.dll));
			byte[] retval = ChainStatus.W(len2, sLen);
			return retval;
		}

		// 
		//  Derives the master secret from the given pre-master secret.
		// 
		private void SetMasterSecret(byte[] bPrm)
		{
			LogBytes("pre-master-secret", bPrm);
			// When C() holds, the TLS derivation with label and both randoms is used, else the
			// SSL3 one. Either yields 48 bytes.
			handshakeContext.X = (handshakeContext.C() ? ComputeTlsMasterSecret(bPrm) : ComputeSsl3MasterSecret(bPrm));
			LogBytes("master-secret", handshakeContext.X);
			LogInfo("Master Secret Key generated");
		}

		// 
		//  Computes the TLS master secret from the pre-master secret and both randoms.
		// 
		private byte[] ComputeTlsMasterSecret(byte[] bPrm)
		{
			byte[] clRd = ChainStatus.e;
			byte[] csReR = handshakeContext.O;
			LogBytes("client-random", csReR);
			byte[] sverR = handshakeContext.dmz;
			LogBytes("server-random", sverR);
			// The seed is label, client random, then server random.
			byte[] label = ChainStatus.S(clRd, csReR, sverR);
			byte[] bMS = handshakeContext.q(bPrm, label, 48);
			return bMS;
		}

		// 
		//  Computes the SSL3 master secret from the pre-master secret and both randoms.
		// 
		private byte[] ComputeSsl3MasterSecret(byte[] bPrm)
		{
			byte[] csR = handshakeContext.O;
			LogBytes("client-random", csR);
			byte[] csR2 = handshakeContext.dmz;
			LogBytes("server-random", csR2);
			// The SSL3 seed is client random then server random, without a label.
			byte[] label = ChainStatus.W(csR, csR2);
			byte[] bMS = handshakeContext.q(bPrm, label, 48);
			return bMS;
		}

		// 
		//  Computes a hash.
		// 
		private byte[] HashInner(HashAlgorithm alg, byte[] sec, byte[] seed)
		{
			alg.Initialize();
			// sec is fed first and seed finishes the hash.
			alg.TransformBlock(sec, 0, sec.Length, sec, 0);
			alg.TransformFinalBlock(seed, 0, seed.Length);
			byte[] tmp = CipherFactory.e(alg);
			return tmp;
		}

		// 
		//  Computes a hash.
		// 
		private byte[] HashOuter(HashAlgorithm alg, byte[] sec, byte[] a, byte[] seed)
		{
			alg.Initialize();
			alg.TransformBlock(sec, 0, sec.Length, sec, 0);
			alg.TransformBlock(a, 0, a.Length, a, 0);
			alg.TransformFinalBlock(seed, 0, seed.Length);
			byte[] tmp = CipherFactory.e(alg);
			return tmp;
		}

		// 
		//  Creates a new handshake context, resuming a cached session when possible.
		// 
		private TlsContext CreateContext()
		{
			TlsContext ret = new TlsContext();
			// Both channels get the allowResume flag.
			ret.j.SetEnabled(allowResume);
			ret.dnd.SetEnabled(allowResume);
			ret.A = isClient;
			// Starts at 769 until a version is negotiated.
			ret.G = 769;
			ret.f = localCertificate;
			// Renegotiation inherits the session id, peer certificate and master secret of the
			// current connection.
			if (activeContext != null)
			{
				ret.e = activeContext.e;
				ret.g = activeContext.g;
				ret.X = activeContext.X;
			}
			// A fresh cached session for the same host supplies id and master secret, so the
			// ClientHello asks to resume.
			if (cachedSession != null && cachedSession.IsFresh() && resumeSessions)
			{
				string ssl_url = targetHost;
				if (cachedSession.MatchesTag(ssl_url))
				{
					ret.e = cachedSession.GetPayload();
					ret.X = cachedSession.GetToken();
					LogInfo("Resuming previous SSL session.");
				}
			}
			PacketBuffer buf = new PacketBuffer();
			// The random is the 4-byte Unix time in seconds followed by 28 bytes from
			// WriteReserved. The client keeps it in O and the server in dmz.
			buf.WriteUInt32Value(HelperUtilities.UnixTimeMillisNow() / 1000);
			buf.WriteReserved(28);
			if (isClient)
			{
				ret.O = buf.ToArray();
			}
			else
			{
				ret.dmz = buf.ToArray();
			}
			return ret;
		}

		// 
		//  Derives the key block from the master secret and sets the keys of the context.
		// 
		private void DeriveKeyBlock(TlsContext cs)
		{
			byte[] ms = cs.X;
			TlsCipherContext ciph_spec = cs.j.Transform;
			// No label when J() holds.
			byte[] label = (cs.J() ? CryptoSettingsBase.L : ChainStatus.dmr);
			// The seed is server random then client random.
			byte[] clkeyi = ChainStatus.W(cs.dmz, cs.O);
			if (ciph_spec.oY())
			{
				// For suites where oY() holds: two keys of M() bytes and two 4-byte implicit IVs;
				// e.g. 16-byte keys need 40 bytes.
				byte[] keyBlock = cs.M(ms, label, clkeyi, 2 * (ciph_spec.M() + 4));
				LogBytes("Key Block", keyBlock);
				PacketBuffer buf = new PacketBuffer(keyBlock);
				byte[] clwrt = buf.ReadBytes(ciph_spec.M());
				byte[] swrt = buf.ReadBytes(ciph_spec.M());
				byte[] clwiv = buf.ReadBytes(4);
				byte[] swiv = buf.ReadBytes(4);
				cs.S(clwrt, CryptoSettingsBase.L);
				cs.q(swrt, CryptoSettingsBase.L);
				cs.y(clwiv, swiv);
				return;
			}
			// Other suites take 256 bytes and read MAC keys, cipher keys and IVs in that order.
			byte[] keyBlock2 = cs.M(ms, label, clkeyi, 256);
			LogBytes("Key Block", keyBlock2);
			PacketBuffer buf2 = new PacketBuffer(keyBlock2);
			byte[] cwa = buf2.ReadBytes(ciph_spec.J());
			LogBytes("Client MAC Key", cwa);
			byte[] swa = buf2.ReadBytes(ciph_spec.J());
			LogBytes("Server MAC Key", swa);
			byte[] cwrt = buf2.ReadBytes(ciph_spec.M());
			byte[] swrt2 = buf2.ReadBytes(ciph_spec.M());
			// When oT() holds, the keys are derived again with the client random first, and the
			// IVs come from a second expansion with an empty secret.
			if (ciph_spec.oT())
			{
				clkeyi = ChainStatus.W(cs.O, cs.dmz);
				cwrt = cs.M(cwrt, ChainStatus.k, clkeyi, ciph_spec.n());
				swrt2 = cs.M(swrt2, ChainStatus.w, clkeyi, ciph_spec.n());
				buf2 = new PacketBuffer(cs.M(CryptoSettingsBase.L, ChainStatus.n, clkeyi, 2 * ciph_spec.T()));
			}
			byte[] cwrtiv = buf2.ReadBytes(ciph_spec.T());
			byte[] swrtiv = buf2.ReadBytes(ciph_spec.T());
			LogBytes("Client Encryption Key", cwrt);
			LogBytes("Server Encryption Key", swrt2);
			LogBytes("Client IV", cwrtiv);
			LogBytes("server IV", swrtiv);
			cs.M(cwa, swa);
			cs.S(cwrt, cwrtiv);
			cs.q(swrt2, swrtiv);
		}

		// 
		//  Determines whether the given protocol version is enabled.
		// 
		private bool IsVersionSupported(short av)
		{
			if (av == 768 && IsSsl3Enabled())
			{
				return true;
			}
			if (av == 769 && IsTls10Enabled())
			{
				return true;
			}
			if (av == 770 && IsTls11Enabled())
			{
				return true;
			}
			if (av == 771 && IsTls12Enabled())
			{
				return true;
			}
			// With TLS 1.3 enabled, 771 is accepted even when TLS 1.2 is off, because a TLS 1.3
			// ServerHello carries 771.
			if (IsTls13Enabled())
			{
				if (TlsContext.S(av))
				{
					return true;
				}
				return av == 771;
			}
			return false;
		}

		// 
		//  Verifies the peer's certificate chain and lets the handler accept or reject it.
		// 
		private bool ValidatePeerCertificate(ChainCertEntry certificate, HeaderList cBytes)
		{
			string[] msg = new string[1];
			string[] vMsg = new string[1];
			HeaderList tBytes = new HeaderList();
			string pem = "";
			// Each entry is wrapped by StringHelper.q with the CERTIFICATE label, and the results
			// are joined with CRLF into pem for the handler.
			for (int index = 0; index < cBytes.F(); index++)
			{
				if (pem.Length > 0)
				{
					pem += "\r\n";
				}
				tBytes.Add(StringHelper.tU(StringHelper.q((byte[])cBytes.K(index), "CERTIFICATE")));
				pem += (string)tBytes.K(index);
			}
			// The host check uses targetHost only on a client without bit 31 of sslModeFlags, and
			// the TLS 1.2 signature list only on a client where K() holds.
			uint certificateResult = CertificateInputParser.VerifyCertificateChainEx(certificate, tBytes, expectedServerName, clientRandomText, sslModeFlags, (isClient && (sslModeFlags & 0x80000000L) == 0L) ? targetHost : "", (isClient && handshakeContext.K()) ? signatureAlgorithms12 : "", msg, vMsg, checkCrl);
			if (checkCrl && certificateResult == ChainStatus.X)
			{
				LogInfo("CRL check OK.");
			}
			if (!StringHelper.nn(msg[0]))
			{
				ReportError(280, msg[0]);
			}
			// Result 280 is fatal without asking the handler.
			if (certificateResult == 280)
			{
				LogInfo(vMsg[0]);
				throw new CryptoException(280, vMsg[0]);
			}
			string type = (isClient ? "Server" : "Client");
			// Other failures are reported, but the handler may still accept the certificate.
			if (certificateResult != ChainStatus.X)
			{
				string err10 = "Error verifying " + type + " certificate: " + StringHelper.S(certificateResult, 4, true) + " " + vMsg[0];
				LogInfo(err10);
				ReportError(280, err10);
			}
			bool isValidated = false;
			if (isClient)
			{
				isValidated = VerifyServerCertificate(StringHelper.tl(pem), certificate, certificateResult, vMsg[0]);
			}
			else
			{
				isValidated = VerifyClientCertificate(StringHelper.tl(pem), certificate, certificateResult, vMsg[0]);
			}
			// Rejected: fatal alert 46, then the handshake aborts.
			if (!isValidated)
			{
				SendAlert(2, 46);
				LogInfo(type + " certificate validation failed. Aborting connection...");
				throw new CryptoException(280, type + " certificate validation failed. Connection aborted.");
			}
			return isValidated;
		}

		// 
		//  Appends the MAC of the record data to the output.
		// 
		private void AppendMac(byte[] mdbuf, PacketBuffer output, long seq, byte content_type)
		{
			// Uses the write channel and the sequence number of the record being sent.
			byte[] mac = ComputeMac(activeContext.dnd, mdbuf, 0, mdbuf.Length, seq, content_type);
			output.WriteBytes(mac);
		}

		// 
		//  Computes the MAC of the given record data with the TLS or the SSL3 algorithm.
		// 
		private byte[] ComputeMac(StreamChannel channel, byte[] record, int offset, int length, long sequenceNumber, byte contentType)
		{
			byte[] hMac;
			// C() picks the TLS HMAC, otherwise the SSL3 construction.
			if (activeContext.C())
			{
				hMac = ComputeTlsMac(channel, record, offset, length, sequenceNumber, contentType);
			}
			else
			{
				hMac = ComputeSsl3Mac(channel, record, offset, length, sequenceNumber, contentType);
			}
			return hMac;
		}

		// 
		//  Computes a TLS HMAC over sequence number, record header and data.
		// 
		private byte[] ComputeTlsMac(StreamChannel channel, byte[] record, int offset, int length, long sequenceNumber, byte contentType)
		{
			// A 13-byte header: 8-byte sequence, type, 2-byte version and 2-byte length, then the
			// data.
			PacketBuffer macInput = new PacketBuffer(13 + length);
			macInput.WriteUInt64(sequenceNumber);
			macInput.WriteByte(contentType);
			macInput.WriteInt16(activeContext.G);
			macInput.WriteUInt16(length);
			macInput.WriteBytesRange(record, offset, length);
			byte[] suiteSpecificData = channel.Transform.o(macInput.ToArray());
			return suiteSpecificData;
		}

		// 
		//  Computes an SSL3 MAC over the MAC secret, pads, sequence number, content type and data.
		// 
		private byte[] ComputeSsl3Mac(StreamChannel channel, byte[] record, int offset, int length, long sequenceNumber, byte contentType)
		{
			TlsCipherContext suite = channel.Transform;
			byte[] mk = suite.oo();
			byte[] pad1 = suite.oC();
			// Inner hash over MAC key, oC() value, sequence, type, length and data, with no
			// version field.
			PacketBuffer inner = new PacketBuffer(mk.Length + 8 + 1 + 2 + length + pad1.Length);
			inner.WriteBytes(mk);
			inner.WriteBytes(pad1);
			inner.WriteUInt64(sequenceNumber);
			inner.WriteByte(contentType);
			inner.WriteUInt16(length);
			inner.WriteBytesRange(record, offset, length);
			string hashName = suite.oJ();
			byte[] innerHash = Hash(hashName, inner.ToArray());
			// Outer hash over MAC key, ow() value and the inner hash.
			byte[] outer = ChainStatus.S(mk, suite.ow(), innerHash);
			byte[] b = Hash(hashName, outer);
			return b;
		}

		/// <summary>
		/// Creates the named algorithm on each call and hashes the data in one pass.
		/// </summary>
		private static byte[] Hash(string name, byte[] data)
		{
			HashAlgorithm alg = HashAlgorithm.Create(name);
			byte[] tmp = alg.ComputeHash(data);
			return tmp;
		}

		// 
		//  Checks the signature of the server key exchange parameters.
		// 
		private void VerifyKeyExchangeSignature(byte[] content, PacketBuffer buf, string digest)
		{
			byte[] clRd = handshakeContext.O;
			byte[] svrRd = handshakeContext.dmz;
			// The signed data is client random, server random and the parameters, hashed with the
			// chosen digest.
			byte[] label = ChainStatus.S(clRd, svrRd, content);
			HashAlgorithm alg = CreateHash(digest);
			label = alg.ComputeHash(label);
			byte[] sSign = buf.ReadBytes(buf.ReadInt16());
			bool valid = handshakeContext.b(label, sSign, digest);
			if (!valid)
			{
				// On failure, alert 40 is sent and the handshake aborts.
				SendAlert(1, 40);
				throw new CryptoException(276, "Failed to verify key exchange signature");
			}
		}

		// 
		//  Signs the server key exchange parameters.
		// 
		private byte[] SignKeyExchange(byte[] cont, string digest)
		{
			byte[] clRd = handshakeContext.O;
			byte[] svrRd = handshakeContext.dmz;
			// Same input as VerifyKeyExchangeSignature, signed with the context's key.
			byte[] label = ChainStatus.S(clRd, svrRd, cont);
			label = CreateHash(digest).ComputeHash(label);
			byte[] sSign = handshakeContext.v(label);
			return sSign;
		}

		// 
		//  Creates a random session identifier.
		// 
		private byte[] NewSessionId()
		{
			// 32 random bytes.
			byte[] id = CipherFactory.qq(32);
			return id;
		}

		// 
		//  Clears an array by filling it with zero bytes.
		// 
		private void Wipe(byte[] rsan)
		{
			// Overwrites in place, so every holder of this array sees zeros.
			for (int i = 0; i < rsan.Length; i++)
			{
				rsan[i] = 0;
			}
		}

		// 
		//  Saves a session in the session store.
		// 
		private void StoreSession(CacheEntry3 session)
		{
			if (sessionStore != null)
			{
				// Without a store nothing is saved.
				sessionStore.Add(session);
			}
		}

		// 
		//  Gets a session by its id, returns null if no session could be found.
		// 
		private CacheEntry3 FindSession(byte[] id)
		{
			CacheEntry3 chkSession;
			if (sessionStore != null)
			{
				// Without a store every lookup misses, so the server never resumes.
				chkSession = sessionStore.Get(id);
			}
			else
			{
				chkSession = null;
			}
			return chkSession;
		}

		// 
		//  Returns the highest enabled record protocol version (TLS1.2 also when TLS1.3 is enabled).
		// 
		private short GetMaxVersion()
		{
			// TLS 1.3 also gives 771, the value written in the version fields; supported_versions
			// carries 772.
			if (IsTls12Enabled() || IsTls13Enabled())
			{
				return 771;
			}
			if (IsTls11Enabled())
			{
				return 770;
			}
			if (IsTls10Enabled())
			{
				return 769;
			}
			if (IsSsl3Enabled())
			{
				return 768;
			}
			// No version bit is set at all.
			throw new CryptoException(278, "No supported protocol versions enabled");
		}

		// 
		//  Returns minimum enabled secure protocol version.
		// 
		private short GetMinVersion()
		{
			// The lowest enabled version; TLS 1.3 alone gives 771.
			if (IsSsl3Enabled())
			{
				return 768;
			}
			if (IsTls10Enabled())
			{
				return 769;
			}
			if (IsTls11Enabled())
			{
				return 770;
			}
			if (IsTls12Enabled() || IsTls13Enabled())
			{
				return 771;
			}
			throw new CryptoException(278, "No supported protocol versions enabled");
		}

		// 
		//  Returns version name.
		// 
		private string GetVersionName(short ver)
		{
			short rx = ver;
			// Values other than 768-772 are reported as unknown.
			if (rx != 768)
			{
				switch (rx)
				{
				default:
					return "Unknown SSL/TLS version";
				case 769:
					return "TLS1.0";
				case 770:
					return "TLS1.1";
				case 771:
					return "TLS1.2";
				case 772:
					return "TLS1.3";
				}
			}
			return "SSL3.0";
		}

		// 
		//  Lowers the requested version to the highest enabled one and rejects versions below the enabled range.
		// 
		private short NegotiateVersion(short lowVersion)
		{
			// Below 768 is refused.
			if (lowVersion < 768)
			{
				throw new CryptoException(278, "SSL 2.0 not supported");
			}
			// Capped at 771; TLS 1.3 is chosen only through supported_versions.
			if (lowVersion > 771)
			{
				lowVersion = 771;
			}
			// Steps down while the version is disabled; e.g. a client offering 771 with only TLS
			// 1.0 and 1.1 enabled gets 770.
			if (lowVersion > 770 && !IsTls12Enabled() && !IsTls13Enabled())
			{
				lowVersion = 770;
			}
			if (lowVersion > 769 && !IsTls11Enabled() && !IsTls12Enabled() && !IsTls13Enabled())
			{
				lowVersion = 769;
			}
			if (lowVersion > 768 && !IsTls10Enabled() && !IsTls11Enabled() && !IsTls12Enabled() && !IsTls13Enabled())
			{
				lowVersion = 768;
			}
			if (lowVersion == 768 && !IsSsl3Enabled())
			{
				SendAlert(2, 40);
				throw new CryptoException(276, "Client wants SSL3 protocol and it's disabled, or both SSL3 and TLS1 are disabled");
			}
			// A version below the lowest enabled one is refused; e.g. 769 when only 770 and 771
			// are enabled.
			short smallest = GetMinVersion();
			if (lowVersion < smallest)
			{
				SendAlert(2, 40);
				throw new CryptoException(276, "Client wants " + GetVersionName(lowVersion) + " protocol, but the lowest enabled protocol is " + GetVersionName(smallest));
			}
			return lowVersion;
		}

		// 
		//  Returns true for a non-empty host name that is not an IP address.
		// 
		internal static bool IsIpAddress(string host)
		{
			if (host == null || host.Length == 0)
			{
				return false;
			}
			try
			{
				// IPAddress.Parse throws on anything that is not an address, which makes the
				// method return true.
				IPAddress.Parse(host);
				return false;
			}
			catch
			{
				return true;
			}
		}

		// 
		//  Converts a list like "sha256-rsa,sha1-dsa" to hash/signature algorithm byte pairs.
		// 
		internal static byte[] ParseSignatureAlgorithms(string st)
		{
			string[] si = StringHelper.e(st, ",", true, true);
			ByteBuffer5 msg = new ByteBuffer5();
			for (int i = 0; i < si.Length; i++)
			{
				string[] scheme = StringHelper.e(si[i], "-", true, true);
				// Entries that are not exactly hash-signature, or that have an unknown name, are
				// skipped; e.g. "sha256-rsa,sha1-dsa" yields 04 01 02 02.
				if (scheme.Length != 2)
				{
					continue;
				}
				int hashAlgo = -1;
				int sigAlgo = -1;
				string hashStr = scheme[0].Trim().ToLower();
				string sigStr = scheme[1].Trim().ToLower();
				if (hashStr.Equals("none"))
				{
					hashAlgo = 0;
				}
				else if (hashStr.Equals("md5"))
				{
					hashAlgo = 1;
				}
				else if (hashStr.Equals("sha1"))
				{
					hashAlgo = 2;
				}
				else if (hashStr.Equals("sha224"))
				{
					hashAlgo = 3;
				}
				else if (hashStr.Equals("sha256"))
				{
					hashAlgo = 4;
				}
				else if (hashStr.Equals("sha384"))
				{
					hashAlgo = 5;
				}
				else if (hashStr.Equals("sha512"))
				{
					hashAlgo = 6;
				}
				else if (hashStr.Equals("all"))
				{
					hashAlgo = 255;
				}
				if (sigStr.Equals("anonymous"))
				{
					sigAlgo = 0;
				}
				else if (sigStr.Equals("rsa"))
				{
					sigAlgo = 1;
				}
				else if (sigStr.Equals("dsa"))
				{
					sigAlgo = 2;
				}
				else if (sigStr.Equals("ecdsa"))
				{
					sigAlgo = 3;
				}
				else if (sigStr.Equals("all"))
				{
					sigAlgo = 255;
				}
				// Both halves must be known, otherwise nothing is written.
				if (hashAlgo >= 0 && sigAlgo >= 0)
				{
					msg.v(new byte[2]
					{
						(byte)hashAlgo,
						(byte)sigAlgo
					});
				}
			}
			return msg.K();
		}

		// 
		//  Gets the hash name of a signature scheme.
		// 
		internal static string GetHashName(int sigscheme)
		{
			// The high byte of a 2-byte scheme is the hash id; e.g. 1025 (0x0401) gives 4, SHA256.
			int hash_algo = (sigscheme & 0xFF00) >> 8;
			if (hash_algo == 0)
			{
				return "";
			}
			if (hash_algo == 1)
			{
				return "MD5";
			}
			if (hash_algo == 2)
			{
				return "SHA1";
			}
			if (hash_algo == 3)
			{
				return "SHA224";
			}
			if (hash_algo == 4)
			{
				return "SHA256";
			}
			if (hash_algo == 5)
			{
				return "SHA384";
			}
			if (hash_algo == 6)
			{
				return "SHA512";
			}
			if (hash_algo == 255)
			{
				return "";
			}
			return "";
		}

		// 
		//  Formats the names of the cipher suites for the log.
		// 
		internal static string FormatCipherSuites(int[] s)
		{
			TextBuilder buf = new TextBuilder();
			// One suite name per line, separated by semicolons.
			buf.Rk("Cipher Suites:\r\n    ");
			for (int i = 0; i < s.Length; i++)
			{
				if (i > 0)
				{
					buf.Rk(";\r\n    ");
				}
				buf.Rk(TlsCipherContext.G(s[i]));
			}
			string ret = buf.F();
			return ret;
		}

		// 
		//  Formats the selected protocol version for the log.
		// 
		internal static string FormatSelectedVersion(int tlsVersion)
		{
			TextBuilder buf = new TextBuilder();
			buf.Rk("Selected TLS Version: ");
			switch (tlsVersion)
			{
			case 771:
				buf.Rk("TLS1.2");
				break;
			case 770:
				buf.Rk("TLS1.1");
				break;
			case 769:
				buf.Rk("TLS1.0");
				break;
			case 768:
				buf.Rk("SSL3.0");
				break;
			default:
				// Other values count as TLS 1.3 when TlsContext.S accepts them.
				if (!TlsContext.S((short)(tlsVersion & 0xFFFF)))
				{
					buf.Rk("Unknown (" + tlsVersion + ")");
					break;
				}
				buf.Rk("TLS1.3");
				break;
			}
			string ret = buf.F();
			return ret;
		}

		// 
		//  Formats the enabled protocol versions for the log.
		// 
		internal string FormatEnabledVersions()
		{
			TextBuilder buf = new TextBuilder();
			buf.Rk("Enabling TLS versions: ");
			if (IsTls13Enabled())
			{
				buf.Rk("TLS1.3 ");
			}
			if (IsTls12Enabled())
			{
				buf.Rk("TLS1.2 ");
			}
			if (IsTls11Enabled())
			{
				buf.Rk("TLS1.1 ");
			}
			if (IsTls10Enabled())
			{
				buf.Rk("TLS1.0 ");
			}
			if (IsSsl3Enabled())
			{
				buf.Rk("SSL3.0");
			}
			string ret = buf.F();
			return ret;
		}

		// 
		//  Writes a debug message to the log.
		// 
		internal void LogDebug(string info)
		{
			if (debugLogging)
			{
				// Prefixed with == and sent only when debug logging is on.
				LogInfo("==" + info);
			}
		}

		// 
		//  Writes a hex dump of the data to the log.
		// 
		internal void LogBytes(string info, byte[] b)
		{
			if (!debugLogging)
			{
				return;
			}
			// 16 bytes per line as hex, followed by printable ASCII with dots for other bytes.
			string Ic = "==" + info + "==(" + b.Length + " bytes)\r\n";
			string tmp2 = "0123456789ABCDEF";
			string tmp1 = "";
			for (int i = 0; i < b.Length; i++)
			{
				Ic = Ic + tmp2[(b[i] & 0xFF) >> 4] + tmp2[b[i] & 0xF] + " ";
				if (b[i] < 32 || b[i] > 126)
				{
					tmp1 += '.';
				}
				else
				{
					tmp1 += (char)b[i];
				}
				if ((i + 1) % 16 == 0)
				{
					Ic = Ic + "    " + tmp1 + "\r\n";
					tmp1 = "";
				}
			}
			if (tmp1.Length > 0)
			{
				// The last partial line gets 3 spaces per missing byte so the text column lines
				// up.
				for (int i = 0; i < 16 - tmp1.Length; i++)
				{
					Ic += "   ";
				}
				Ic = Ic + "    " + tmp1;
			}
			LogInfo(Ic);
		}

		// 
		//  Writes a description and dump of a record to the log.
		// 
		internal void TraceRecord(PacketBuffer buf, PacketBuffer decrypted, bool outgoing)
		{
			if (!traceRecords)
			{
				return;
			}
			byte[] res = buf.ToArray();
			byte[] data = ((decrypted != null) ? decrypted.ToArray() : CryptoSettingsBase.L);
			ByteBuffer4 msg = new ByteBuffer4();
			ByteBuffer4 description = new ByteBuffer4();
			int rrt = res[0];
			if (rrt == 22)
			{
				// Byte 5 is the handshake type, right after the 5-byte record header.
				int SubType = res[5];
				switch (SubType)
				{
				case 1:
					description.C("Handshake Protocol: Client Hello");
					break;
				case 2:
					description.C("Handshake Protocol: Server Hello");
					break;
				case 11:
					description.C("Handshake Protocol: Certificate");
					break;
				case 12:
					description.C("Handshake Protocol: Server Key Exchange");
					break;
				case 13:
					description.C("Handshake Protocol: Certificate Request");
					break;
				case 15:
					description.C("Handshake Protocol: Certificate Verify");
					break;
				case 14:
					description.C("Handshake Protocol: Server Hello Done");
					break;
				case 16:
					description.C("Handshake Protocol: Client Key Exchange");
					break;
				case 20:
					description.C("Handshake Protocol: Finished");
					break;
				case 0:
					description.C("Handshake Protocol: Hello Request");
					break;
				case 6:
					description.C("Handshake Protocol: Hello Retry Request");
					break;
				case 4:
					description.C("Handshake Protocol: New Session Ticket");
					break;
				case 8:
					description.C("Handshake Protocol: Encrypted Extensions");
					break;
				default:
					description.b("Handshake Protocol: Unknown (%d)", new object[]
					{
						SubType
					});
					break;
				}
			}
			else if (rrt == 20)
			{
				description.C("ChangeCipherSpecProtocol: ChangeCipherSpec");
			}
			else if (rrt == 21)
			{
				description.C("Alert");
			}
			else if (rrt == 23)
			{
				description.C("Application Data Protocol: Application Data");
			}
			else
			{
				description.b("Unknown SSL Content Type (%d)", new object[]
				{
					rrt
				});
			}
			// The size shown is that of the second buffer when it is non-empty, else that of the
			// record.
			msg.b("[TLS] %s %s (%d bytes)\r\n", new object[]
			{
				outgoing ? "Outgoing" : "Incoming",
				description.o(),
				(data.Length > 0) ? data.Length : res.Length
			});
			if (decrypted != null)
			{
				msg.om(data);
				msg.h("\r\n-----Decrypted (%d bytes)-----\r\n", new object[]
				{
					res.Length
				});
			}
			msg.om(res);
			LogInfo(msg.o());
		}

		// 
		//  Determines whether the group is an elliptic curve group.
		// 
		public static bool IsEcGroup(int a)
		{
			// Ids 23, 24, 25, 29 and 30 are the EC groups; every other id, such as the ffdhe
			// groups, takes the finite-field path.
			bool ret = a == 23 || a == 24 || a == 25 || a == 29 || a == 30;
			return ret;
		}

		// 
		//  Validates a list of TLS 1.2 signature algorithms, e.g. sha1-rsa,sha1-dsa,sha256-rsa,sha256-dsa.
		// 
		public static string ValidateSignatureAlgorithms12(string input)
		{
			if (input == null)
			{
				return "";
			}
			input = input.Trim();
			if (input.Length == 0)
			{
				return "";
			}
			string[] algoArray = StringHelper.e(input, ",", true, false);
			for (int i = 0; i < algoArray.Length; i++)
			{
				string[] element = StringHelper.e(algoArray[i], "-", true, false);
				if (element.Length == 2)
				{
					string hashStr = element[0].Trim().ToLower();
					string sigStr = element[1].Trim().ToLower();
					// Every entry must be hash-signature with known names on both sides; the first
					// bad one throws error 202.
					if (!(!(hashStr.Equals("none") || hashStr.Equals("md5") || hashStr.Equals("sha1") || hashStr.Equals("sha224") || hashStr.Equals("sha256") || hashStr.Equals("sha384") || hashStr.Equals("sha512") || hashStr.Equals("all")) || !(sigStr.Equals("anonymous") || sigStr.Equals("rsa") || sigStr.Equals("dsa") || sigStr.Equals("ecdsa") || sigStr.Equals("all"))))
					{
						continue;
					}
				}
				throw new CryptoException(202, "Invalid TLS12SignatureAlgorithms value '" + algoArray[i] + "'.");
			}
			// Returns the trimmed input unchanged when valid; null or blank becomes an empty
			// string.
			return input;
		}

		// 
		//  Validates a list of TLS 1.3 signature algorithms.
		// 
		public static string ValidateSignatureAlgorithms13(string input)
		{
			if (input == null)
			{
				return "";
			}
			input = input.Trim();
			if (input.Length == 0)
			{
				return "";
			}
			string[] algoArray = StringHelper.e(input, ",", true, false);
			for (int i = 0; i < algoArray.Length; i++)
			{
				// Each entry is looked up in the fixed list of TLS 1.3 names, and the first one
				// not found throws error 202.
				if (!"rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448".Contains(algoArray[i]))
				{
					throw new CryptoException(202, "Invalid TLS13SignatureAlgorithms value '" + algoArray[i] + "'.");
				}
			}
			return input;
		}

		// 
		//  Validates a list of supported groups.
		// 
		public static string ValidateSupportedGroups(string input, bool withTLS13)
		{
			if (input == null)
			{
				return "";
			}
			input = input.Trim();
			if (input.Length == 0)
			{
				return "";
			}
			string[] algoArray = StringHelper.e(input, ",", true, false);
			// withTLS13 widens the allowed names from three curves to the full TLS 1.3 group list.
			string supported = (withTLS13 ? "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192" : "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1");
			for (int i = 0; i < algoArray.Length; i++)
			{
				if (!supported.Contains(algoArray[i]))
				{
					throw new CryptoException(202, "Invalid TLSSupportedGroups value '" + algoArray[i] + "'.");
				}
			}
			return input;
		}
	}
}
