/*
 * Runs one side, client or server, of an SSL 3.0 to TLS 1.3 connection. Bytes from the network
 * enter through ProcessIncoming, which joins them with any incomplete leftover, cuts complete
 * records, decrypts them with currentContext and sends each to the handshake, alert,
 * change-cipher-spec or application-data handler by content type. Handshake handlers advance
 * `state` and call the Send methods for the next flight. Outgoing data goes through
 * EncryptAndSend, SendRecordData and EncryptRecord to WriteRecord, which writes to the
 * HandshakeStream or appends to a batch buffer. pendingContext holds the parameters being
 * negotiated until they replace currentContext, and handshakeMessages holds the transcript hashed
 * for Finished, CertificateVerify and the TLS 1.3 secrets. BeginHandshake must be called before
 * any data flows.
 */
using System;
using System.Collections;
using System.Net;
using System.Security.Cryptography;

namespace SqlFunctions {
	/// <summary>
	/// Serves one connection in one fixed role. readLock guards only the joining of leftover and
	/// new input; parsing runs outside it. writeLock makes whole application writes run one at a
	/// time.
	/// </summary>
	internal sealed class TlsSession : ConnectionHandler {
		private bool isClient = true;
		private object writeLock = new object();
		private object readLock = new object();
		// incomplete record data kept until the rest arrives
		private byte[] pendingInput = null;
		/// <summary>
		/// Keys and version of the records actually in use. It stays null until the first
		/// ChangeCipherSpec, a resumed session or TLS 1.3 handshake keys set it, and SendRecordData
		/// encrypts only when it exists and its J() check passes.
		/// </summary>
		private SessionContext currentContext = null;
		/// <summary>
		/// Parameters being negotiated: randoms, session id, master secret, ciphers and key
		/// exchange. They replace or are copied into currentContext once the switch to new keys
		/// happens.
		/// </summary>
		private SessionContext pendingContext = null;
		/// <summary>
		/// Handshake progress. The shown code uses 0 (client waiting for ServerHello), 1
		/// (ServerHello received), 2 (server waiting for ClientHello), 3 (certificate requested), 4
		/// (certificate received), 8 (waiting for Finished), 10 (negotiated), 20 (closed), and 30
		/// and 31 (TLS 1.3 after ServerHello and after EncryptedExtensions).
		/// </summary>
		private int state = 0;
		/// <summary>
		/// Transcript of handshake messages in wire order, hashed for Finished, CertificateVerify
		/// and the TLS 1.3 key schedule. A new ClientHello starts it afresh, except after a TLS 1.3
		/// HelloRetryRequest, and CompleteNegotiation sets it to null.
		/// </summary>
		private ByteBuffer2 handshakeMessages = null;
		private bool requireClientCert = false;
		private Certificate localCertificate = null;
		private CacheEntry sessionInfo = null;
		private bool checkHostName = true;
		private bool sessionResumed = false;
		private bool resumingSession = false;
		private CacheManager sessionStore = null;
		/// <summary>
		/// Each protocol version owns two bits, tested by the Has...Enabled methods. 65535 sets
		/// every bit, so all versions start enabled.
		/// </summary>
		private int protocolFlags = 65535;
		private string serverName = null;
		private ByteBuffer2 outputBatch = null;
		/// <summary>
		/// Always upper case, and "*" when set to null or empty, see SetCipherFilter.
		/// </summary>
		private string cipherFilter = "*";
		/// <summary>
		/// Decrypted application data that the stream has not accepted yet. It is delivered before
		/// newer data, and the caller drains it with ReadUnread.
		/// </summary>
		private byte[] unreadData = null;
		/// <summary>
		/// Start of a handshake message that runs past the end of its record. ProcessRecord puts it
		/// in front of the next record's payload.
		/// </summary>
		private byte[] partialHandshake = null;
		/// <summary>
		/// Collects whole handshake messages while batchFinished is set, so that a flight leaves as
		/// one handshake record.
		/// </summary>
		private ByteBuffer2 finishedBatch = null;
		private bool batchFinished = false;
		private int options = 0;
		private bool renegotiationAllowed = true;
		private string signatureAlgorithms = "sha1-rsa,sha1-dsa,sha224-rsa,sha224-dsa,sha256-rsa,sha256-dsa,sha384-rsa,sha384-dsa,sha512-rsa,sha512-dsa";
		private string alpnProtocols = "";
		private string negotiatedExtensions = "";
		private bool allowRenegotiation = false;
		private int cipherSuiteCount = 1024;
		private bool debugEnabled = false;
		/// <summary>
		/// Set from the negotiated version. It changes the record format, the nonce and AAD layout,
		/// certificate parsing and the key schedule.
		/// </summary>
		private bool isTls13 = false;
		/// <summary>
		/// The client keeps the versions, suites, key shares and groups it offered, so that a TLS
		/// 1.3 ServerHello can be checked against them.
		/// </summary>
		private ObjectList offeredVersions = new ObjectList();
		private ObjectList offeredCipherSuites = new ObjectList();
		private string sigAlgPreference = "rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512";
		private string groupPreference = "ffdhe_2048,ffdhe_3072";
		private ObjectList offeredKeyShares = new ObjectList();
		private ObjectList offeredGroups = new ObjectList();
		private long sequenceCounter = 0L;
		private long sequenceLimit = DefaultSequenceLimit;
		private string clientRandom = "";
		/// <summary>
		/// Holds the failure given to a ProxyConnection listener by EndSession.
		/// </summary>
		protected internal ExceptionFormatter fatalError = null;
		private HandshakeStream stream = null;
		private IFirewallListener listener = null;
		private string trustedCertificates = "";

		/// <summary>
		/// The role is fixed for the object's lifetime. Bit 31 of options turns off the server name
		/// check in VerifyCertificate.
		/// </summary>
		public TlsSession(bool isClient, int options) {
			this.isClient = isClient;
			this.options = options;
		}

		public void SetLocalCertificate(Certificate l) {
			localCertificate = l;
		}

		public void SetRequireClientCert(bool l) {
			requireClientCert = l;
		}

		public object GetSessionInfo() {
			object l = this.sessionInfo;
			return l;
		}

		/// <summary>
		/// Anything that is not a CacheEntry, null included, is ignored, so this call cannot clear
		/// a stored session.
		/// </summary>
		public void SetSessionInfo(object l) {
			bool q = !(l is CacheEntry);
			if (!q) {
				this.sessionInfo = (CacheEntry)l;
			}
		}

		public void SetSessionStore(CacheManager l) {
			sessionStore = l;
		}

		public void SetProtocolFlags(int l) {
			protocolFlags = l;
		}

		public void SetSignatureAlgorithms(string l) {
			signatureAlgorithms = l;
		}

		public void SetSigAlgPreference(string l) {
			sigAlgPreference = l;
		}

		public void SetGroupPreference(string l) {
			groupPreference = l;
		}

		public void SetAlpnProtocols(string l) {
			alpnProtocols = l;
		}

		public string GetNegotiatedExtensions() {
			string l = negotiatedExtensions;
			return l;
		}

		public void SetAllowRenegotiation(bool l) {
			this.allowRenegotiation = l;
		}

		public void SetCipherSuiteCount(int l) {
			cipherSuiteCount = l;
		}

		public void SetClientRandom(string l) {
			clientRandom = l;
		}

		/// <summary>
		/// Each version is enabled if either of its two bits is set. For example, protocolFlags
		/// 12288 sets only the TLS 1.3 pair, which HandleClientHello treats as a TLS 1.3-only
		/// server.
		/// </summary>
		public bool HasSslv3Enabled() {
			bool l = !((protocolFlags & 48) == 0);
			return l;
		}

		public bool HasTls10Enabled() {
			bool l = !((protocolFlags & 192) == 0);
			return l;
		}

		public bool HasTls11Enabled() {
			bool l = !((protocolFlags & 768) == 0);
			return l;
		}

		public bool HasTls12Enabled() {
			bool l = !((protocolFlags & 3072) == 0);
			return l;
		}

		public bool HasTls13Enabled() {
			bool l = !((protocolFlags & 12288) == 0);
			return l;
		}

		public void SetServerName(string l) {
			serverName = l;
		}

		/// <summary>
		/// An empty filter means all suites ("*"). The filter is upper-cased so later matching does
		/// not depend on case.
		/// </summary>
		public void SetCipherFilter(string l) {
			bool q = l != null && l.Length != 0;
			if (!q) {
				l = "*";
			}
			cipherFilter = l.ToUpper();
		}

		public void SetCheckHostName(bool l) {
			checkHostName = l;
		}

		public bool IsSessionResumed() {
			bool l = sessionResumed;
			return l;
		}

		public void SetSessionResumed(bool l) {
			sessionResumed = l;
		}

		public void SetRenegotiationAllowed(bool l) {
			renegotiationAllowed = l;
		}

		public bool IsRenegotiationAllowed() {
			bool l = renegotiationAllowed;
			return l;
		}

		/// <summary>
		/// True while a handshake is still running, meaning neither negotiated (10) nor closed
		/// (20). Writers loop on it to wait for the handshake to finish.
		/// </summary>
		public bool IsOpen() {
			bool l = state != 10 && !(state == 20);
			return l;
		}

		public object GetNullObject() {
			object l = null;
			return l;
		}

		/// <summary>
		/// Clears both contexts so that each handshake, renegotiation included, starts from
		/// nothing. A client sends its hello at once, while a server only moves to state 2 and
		/// waits for the ClientHello.
		/// </summary>
		public void BeginHandshake(HandshakeStream l) {
			stream = l;
			try {
				currentContext = pendingContext = null;
				negotiatedExtensions = "";
				if (isClient) {
					StartClientHandshake();
				} else {
					state = 2;
				}
			} catch (Exception q) {
				// The failure is reported to the stream and the listener and ends the session
				// before the caller sees it wrapped.
				HandleFailure(q);
				throw new ExceptionFormatter(q);
			}
		}

		/// <summary>
		/// The first call sends a warning-level close_notify, ignores any failure doing so, and
		/// marks the session closed. A later call only drops the stream.
		/// </summary>
		public void Close() {
			bool q = state == 20;
			if (!q) {
				try {
					SendAlert(1, 0);
				} catch (Exception) {
				}
				state = 20;
			} else {
				stream = null;
			}
		}

		public bool HasUnreadData() {
			bool l = !(unreadData == null);
			return l;
		}

		/// <summary>
		/// Call only while HasUnreadData is true. The count is first cut to the room left in the
		/// destination, then to what is buffered. For example, with 10 bytes buffered and room for
		/// 4, 4 are copied, the other 6 stay buffered, and 4 is returned.
		/// </summary>
		public int ReadUnread(byte[] l, int q, int v) {
			v = System.Math.Min(l.Length - q, v);
			v = System.Math.Min(unreadData.Length, v);
			SystemUtil.CopyArray(unreadData, 0, l, q, v);
			int w;
			bool aa = v >= unreadData.Length;
			if (!aa) {
				unreadData = Utf8Encoder.D(unreadData, v, unreadData.Length - v);
			} else {
				unreadData = null;
			}
			w = v;
			return w;
		}

		/// <summary>
		/// Leftover bytes from earlier calls are placed in front of the new ones, so a record split
		/// across reads is parsed once it is complete. An empty read does nothing.
		/// </summary>
		public void ProcessIncoming(byte[] l, int q, int v) {
			bool aa = !(v == 0);
			if (!aa) {
				return;
			}
			System.Exception w = null;
			ByteBuffer2 ab;
			lock (readLock) {
				int ac = this.pendingInput != null ? this.pendingInput.Length : 0;
				ab = new ByteBuffer2(ac + v);
				if (ac > 0) {
					ab.s(this.pendingInput);
				}
				ab.D(l, q, v);
			}
			try {
				// Any failure is reported and the session ended through HandleFailure, then
				// surfaced as an ExceptionFormatter.
				ProcessRecords(ab);
			} catch (Exception ac) {
				w = ac;
			}
			if (w != null) {
				HandleFailure(w);
				if (w is ExceptionFormatter) {
					throw (ExceptionFormatter)w;
				}
				throw new ExceptionFormatter(w);
			}
			// A close_notify handled while processing leaves state 20, and the stream is then told
			// through Go(true).
			aa = state == 20 && stream != null;
			if (aa) {
				stream.Go(true);
			}
		}

		/// <summary>
		/// After close, bytes go to the stream's writer without record framing. Otherwise the
		/// caller blocks in WaitForHandshake until negotiation ends, then the data is encrypted in
		/// records.
		/// </summary>
		public void WriteApplicationData(byte[] l, int q, int v, int w) {
			lock (writeLock) {
				bool aa = state == 20 && stream != null;
				if (aa) {
					stream.j(l, q, v, w, v);
					return;
				}
				while (IsOpen()) {
					WaitForHandshake();
				}
				try {
					EncryptAndSend(l, q, v, w);
				} catch (Exception ab) {
					HandleFailure(ab);
					if (ab is ExceptionFormatter) {
						throw;
					}
					throw new ExceptionFormatter(ab);
				}
			}
		}

		public void SetCertificateCallback(IFirewallListener l) {
			listener = l;
		}

		private HashAlgorithm CreateHash(string l) {
			bool q = currentContext != null && currentContext.y() && !currentContext.p() && !currentContext.c();
			if (!q) {
				q = pendingContext != null && pendingContext.y() && !pendingContext.p() && !pendingContext.c();
			}
			HashAlgorithm v;
			if (q) {
				v = CryptoHelper.B(l);
			} else {
				v = CryptoHelper.p(l);
			}
			return v;
		}

		/// <summary>
		/// Only reports and never throws. The stream gets an ExceptionFormatter, and the listener
		/// is told only when it is a SessionBase.
		/// </summary>
		private void ReportError(int l, string q) {
			bool w = stream != null;
			if (w) {
				stream.Gb(new ExceptionFormatter(l, q));
			}
			w = listener != null;
			if (w) {
				SessionBase v = listener as SessionBase;
				if (v != null) {
					v.OnError(l, q);
				}
			}
		}

		/// <summary>
		/// Accepts any exception, wraps it if needed, and sends it to the stream and to a
		/// SessionBase listener.
		/// </summary>
		private void HandleFailure(System.Exception l) {
			ExceptionFormatter q;
			bool w = l is ExceptionFormatter;
			if (w) {
				q = (ExceptionFormatter)l;
			} else {
				q = new ExceptionFormatter(l);
			}
			if (stream != null) {
				stream.Gb(q);
			}
			if (listener != null) {
				SessionBase v = listener as SessionBase;
				if (v != null) {
					v.OnError(q.W(), l.Message);
				}
			}
			// the session is only ended once the handshake has not completed yet
			w = state != 10;
			if (w) {
				EndSession(q);
			}
		}

		private void Log(string l) {
			bool q = listener != null;
			if (q) {
				listener.RaiseDebugMessage(l);
			}
		}

		/// <summary>
		/// With a listener, it gets a one-element flag preset to whether the status is OK and may
		/// overturn it either way. A status other than OK is put in front of the message in
		/// brackets. Without a listener, only an OK status passes.
		/// </summary>
		private bool ConfirmCertificate(byte[] l, Certificate q, uint v, string w) {
			bool ab;
			bool ac = listener != null;
			if (ac) {
				bool[] aa = new bool[1];
				aa[0] = v == TlsConstants.J;
				if (v != TlsConstants.J) {
					w = "[" + Utf8Encoder.xJ((int)v) + "] " + w;
				}
				listener.ProcessAuthChallenge(l, q.Tp(), q.TN(), w, aa);
				ab = aa[0];
			} else {
				ab = v == TlsConstants.J;
			}
			return ab;
		}

		/// <summary>
		/// Signals the end of negotiation: null on success from CompleteNegotiation, the failure
		/// otherwise. A ProxyConnection listener is told first, then the stream.
		/// </summary>
		private void EndSession(ExceptionFormatter l) {
			if (listener != null) {
				bool v = listener is ProxyConnection;
				if (v) {
					ProxyConnection w = (ProxyConnection)listener;
					fatalError = l;
					w.OnSslHandshakeComplete(l);
				}
			}
			if (stream != null) {
				stream.Gw();
			}
		}

		/// <summary>
		/// Hands control to the stream so the handshake can progress. Callers loop on IsOpen around
		/// it.
		/// </summary>
		private void WaitForHandshake() {
			bool l = stream != null;
			if (l) {
				stream.GC();
			}
		}

		/// <summary>
		/// While outputBatch is set, WriteRecord appends records to it instead of writing them, so
		/// several records reach the stream in a single write.
		/// </summary>
		private void BeginBatch() {
			this.outputBatch = new ByteBuffer2(16384);
		}

		private void FlushBatch() {
			// The field is cleared before writing, so WriteRecord sends the batch itself to the
			// stream instead of appending it to itself.
			ByteBuffer2 l = this.outputBatch;
			this.outputBatch = null;
			WriteRecord(l);
		}

		private void BeginFinishedBatch() {
			finishedBatch = new ByteBuffer2();
		}

		/// <summary>
		/// Everything collected by SendHandshake goes out as one handshake record (type 22) with
		/// the pending version.
		/// </summary>
		private void FlushFinishedBatch() {
			ByteBuffer2 l = finishedBatch;
			finishedBatch = null;
			SendRecord((byte)22, pendingContext.cox, l);
		}

		/// <summary>
		/// Splits the data into records of at most 16384 bytes, the TLS plaintext limit. For
		/// example, 40000 bytes become records of 16384, 16384 and 7232. Mode 2 also hands the
		/// stream a copy of each chunk through GY, and mode 3 calls GY with null.
		/// </summary>
		private void EncryptAndSend(byte[] l, int q, int v, int w) {
			int ab;
			for (int aa = v; aa > 0; q += ab, aa -= ab) {
				ab = System.Math.Min(16384, aa);
				// Data is never sent under handshake keys, so the loop waits again if a
				// renegotiation has started.
				while (IsOpen()) {
					WaitForHandshake();
				}
				SendRecordData((byte)23, currentContext.cox, l, q, ab);
				bool ac = w == 2 && stream != null;
				if (ac) {
					byte[] ad = Utf8Encoder.D(l, q, ab);
					stream.GY(ad);
				} else {
					ac = w == 3 && stream != null;
					if (ac) {
						stream.GY(null);
					}
				}
			}
		}

		private void SendRecord(byte l, short q, ByteBuffer2 v) {
			SendRecordData(l, q, v.A(), 0, v.W());
		}

		/// <summary>
		/// Builds the plaintext record (type, version, 2-byte length, payload). If currentContext
		/// exists and passes J(), it rewinds the buffer and encrypts the record; otherwise the
		/// record is written as plaintext.
		/// </summary>
		private void SendRecordData(byte l, short q, byte[] v, int w, int aa) {
			// the TLS 1.3 record layer always carries version 0x0301
			if (isTls13) {
				q = 769;
			}
			ByteBuffer2 ac = NewRecord(l, q);
			ac.J(aa);
			ac.D(v, w, aa);
			bool ab = currentContext != null && currentContext.J();
			if (ab) {
				ac.f();
				EncryptRecord(ac);
			} else {
				WriteRecord(ac);
			}
		}

		/// <summary>
		/// The message is added to the transcript before it is sent, because the Finished and
		/// verify values computed later must include it.
		/// </summary>
		private void SendHandshake(ByteBuffer2 l) {
			FixHandshakeLength(l);
			handshakeMessages.s(l.A());
			// While a finished batch is open, messages build up there instead of going out one
			// record each.
			bool q = batchFinished && finishedBatch != null;
			if (q) {
				finishedBatch.s(l.A());
			} else {
				SendRecord((byte)22, pendingContext.cox, l);
			}
		}

		/// <summary>
		/// A handshake header is a type byte and a 3-byte length, so the body length is the total
		/// minus 4, written from offset 1. For example, a 40-byte message records a length of 36.
		/// </summary>
		private void FixHandshakeLength(ByteBuffer2 l) {
			int q = l.W() - 4;
			l.U(1, q);
		}

		/// <summary>
		/// Sends a fatal alert (level 2) and always throws, so callers can treat the call as the
		/// end of their path.
		/// </summary>
		private void FatalAlert(int l, string q) {
			SendAlert(2, l);
			throw new ExceptionFormatter(q);
		}

		/// <summary>
		/// Takes the plaintext record built by SendRecordData apart: type, version and length,
		/// followed by the payload.
		/// </summary>
		private void EncryptRecord(ByteBuffer2 l) {
			byte v = l.p();
			byte innerType = v;
			short w = l.D();
			// TLS 1.3 records always show version 0x0301 and type application_data. The real type
			// is moved inside the ciphertext below.
			if (isTls13) {
				w = 769;
				v = 23; // TLS 1.3 hides the real content type behind application_data
			}
			int ab = l.D();
			ByteBuffer2 ac = new ByteBuffer2();
			int ad = currentContext.Q.Cipher.W();
			long af;
			byte[] content;
			byte[] encrypted;
			ByteBuffer2 record;
			// AEAD path. In TLS 1.3 the nonce is the write IV with the sequence number XORed in.
			// In TLS 1.0-1.2 it is the implicit IV followed by the 8-byte sequence, and the
			// additional data is sequence, type, version and plaintext length (13 bytes).
			if (currentContext.Q.Cipher.TN()) {
				ByteBuffer2 nonce = new ByteBuffer2();
				ByteBuffer2 additional = new ByteBuffer2();
				af = currentContext.Q.NextNonce();
				if (isTls13) {
					byte[] ag = currentContext.Q.GetOutput();
					nonce.s(this.ApplySequenceNumber(ag, af));
				} else {
					nonce.s(currentContext.Q.GetOutput());
					nonce.qw(af);
					additional.qw(af);
					additional.D(v);
					additional.z(w);
					additional.J(ab);
				}
				// The nonce and additional data must be loaded into the cipher before each record,
				// because they change with every sequence number.
				currentContext.Q.Cipher.J(nonce.B(), additional.B(), (byte[])null);
				DumpHexLog("AEAD encrypt Nonce", nonce.B());
				DumpHexLog("AEAD encrypt additional_data", additional.B());
				DumpHexLog("AEAD encrypt Key", currentContext.Q.Cipher.z());
				content = l.qf(ab);
				if (isTls13) {
					DumpHexLog("AEAD plainText", content);
					// The TLS 1.3 inner plaintext is the content followed by one byte holding the
					// real content type, with no zero padding added.
					byte[] inner = new byte[content.Length + 1];
					SystemUtil.CopyArray(content, 0, inner, 0, content.Length);
					inner[content.Length] = innerType;
					content = inner;
					DumpHexLog("AEAD plainTextWithPadding", inner);
				}
				encrypted = currentContext.Q.Cipher.I(content);
				DumpHexLog("AEAD encrypted data+tag", encrypted);
				record = NewRecord(v, w);
				// A TLS 1.3 record body is ciphertext plus tag only. Earlier versions put the
				// 8-byte explicit nonce in front, so their length field counts 8 more.
				if (isTls13) {
					record.J(encrypted.Length);
					record.s(encrypted);
				} else {
					record.J(8 + encrypted.Length);
					record.qw(af);
					record.s(encrypted);
				}
				WriteRecord(record);
			} else {
				bool aa = !currentContext.Q.Cipher.Tp() && currentContext.s();
				if (aa) {
					// explicit IV for block ciphers
					byte[] an = CryptoHelper.h(ad);
					ac.s(an);
				}
				// The MAC covers only the content, not the explicit IV placed in front of it.
				content = l.qf(ab);
				ac.s(content);
				af = currentContext.Q.NextNonce();
				AppendMac(content, ac, af, v);
				aa = !currentContext.Q.Cipher.Tp();
				if (aa) {
					int ae2 = ac.W();
					// Pads so that the data plus the final length byte fills whole blocks. For
					// example, with 16-byte blocks and 37 bytes of IV, data and MAC: 16 - (38 %
					// 16) = 10 padding bytes, and 37 + 10 + 1 = 48. When the sum already fits
					// exactly, the formula gives a full block and is set to 0.
					int ae = ad - (ae2 + 1) % ad;
					if (ae == ad) {
						ae = 0;
					}
					// Each padding byte carries the padding length, as the receiver's check in
					// DecryptRecord expects.
					for (int k = 0; k < ae; k++) {
						ac.B(ae);
					}
					// the padding length is stored in the very last byte
					ac.B(ae);
				}
				encrypted = currentContext.Q.Cipher.I(ac.B());
				record = NewRecord(v, w);
				record.J(encrypted.Length);
				record.s(encrypted);
				WriteRecord(record);
			}
		}

		/// <summary>
		/// Writes straight to the stream, or appends to the open batch. Without a stream and
		/// without a batch the bytes are dropped.
		/// </summary>
		private void WriteRecord(ByteBuffer2 l) {
			byte[] q = l.A();
			int v = l.W();
			bool w = this.outputBatch == null;
			if (w) {
				if (stream != null) {
					stream.j(q, 0, v, 1, v);
				}
			} else {
				this.outputBatch.D(q, 0, v);
			}
		}

		/// <summary>
		/// Only the type and version are written. The caller appends the length and the body.
		/// </summary>
		private ByteBuffer2 NewRecord(byte l, short q) {
			ByteBuffer2 v = new ByteBuffer2();
			v.D(l);
			v.z(q);
			ByteBuffer2 w = v;
			return w;
		}

		/// <summary>
		/// Writes the handshake type and a zero 3-byte length that FixHandshakeLength fills in
		/// later, once the body is complete.
		/// </summary>
		private ByteBuffer2 NewHandshake(byte l) {
			ByteBuffer2 q = new ByteBuffer2();
			q.D(l);
			q.qG(0);
			ByteBuffer2 v = q;
			return v;
		}

		/// <summary>
		/// Reads a list of fixed-size integers: a length prefix of q bytes, then values of v bytes
		/// until that length is used up. Returns the bytes consumed including the prefix. For
		/// example, prefix 4 with 2-byte values yields two values and returns 6. Callers compare
		/// the result with the field size to catch lengths that do not match.
		/// </summary>
		private static int ReadIntList(ByteBuffer2 l, int q, int v, ObjectList w) {
			int aa = 0;
			int ab;
			switch (q) {
			case 1:
				ab = l.p();
				break;
			case 2:
				ab = l.D();
				break;
			case 3:
				ab = l.V();
				break;
			case 4:
				ab = l.c();
				break;
			default:
				throw new ExceptionFormatter("Invalid sizeBytes=" + q);
			}
			while (aa < ab) {
				int ac;
				switch (v) {
				case 1:
					ac = l.p();
					break;
				case 2:
					ac = l.D();
					break;
				case 3:
					ac = l.V();
					break;
				case 4:
					ac = l.c();
					break;
				default:
					throw new ExceptionFormatter("Invalid intSize=" + v);
				}
				w.Add(ac);
				aa += v;
			}
			int ad = aa + q;
			return ad;
		}

		/// <summary>
		/// Reads a type-length-value list such as an extension block. It has a q-byte list length,
		/// then items with a v-byte type (0 means items have no type), a w-byte data length and the
		/// data. For example, a 2-byte prefix of 8 holding one extension of type 43 with 4 bytes of
		/// data gives 2+2+2+4 = 10, which is returned.
		/// </summary>
		private static int ReadItemList(ByteBuffer2 l, int q, int v, int w, ObjectList aa, ObjectList ab) {
			int ac = 0;
			int ad;
			switch (q) {
			case 1:
				ad = l.p();
				break;
			case 2:
				ad = l.D();
				break;
			case 3:
				ad = l.V();
				break;
			case 4:
				ad = l.c();
				break;
			default:
				throw new ExceptionFormatter("Invalid sizeBytes=" + q);
			}
			ac += q;
			while (ac < ad + q) {
				int ae = 0;
				switch (v) {
				case 0:
					break;
				case 1:
					ae = l.p();
					aa.Add(ae);
					break;
				case 2:
					ae = l.D();
					aa.Add(ae);
					break;
				case 3:
					ae = l.V();
					aa.Add(ae);
					break;
				case 4:
					ae = l.c();
					aa.Add(ae);
					break;
				default:
					throw new ExceptionFormatter("Invalid typeSize=" + v);
				}
				ac += v;
				int af;
				switch (w) {
				case 1:
					af = l.p();
					break;
				case 2:
					af = l.D();
					break;
				case 3:
					af = l.V();
					break;
				case 4:
					af = l.c();
					break;
				default:
					throw new ExceptionFormatter("Invalid itemLenSize=" + w);
				}
				ac += w;
				byte[] ag = l.qf(af);
				ac += af;
				ab.Add(ag);
			}
			int ah = ac;
			return ah;
		}

		/// <summary>
		/// Client-side TLS 1.3 EncryptedExtensions. server_name is accepted and its body skipped,
		/// and supported_groups only has its length checked. Every other extension, known or not,
		/// ends the handshake with alert 47.
		/// </summary>
		private int ParseEncryptedExtensions(ByteBuffer2 l) {
			ObjectList q = new ObjectList();
			ObjectList v = new ObjectList();
			int w = ReadItemList(l, 2, 2, 2, q, v);
			for (int aa = 0; aa < q.GetCount(); aa++) {
				int ab = (int)q.GetItem(aa);
				switch (ab) {
				case 0: {
						byte[] ac = (byte[])v.GetItem(aa);
						if (ac.Length > 0) {
							ByteBuffer2 ad = new ByteBuffer2(ac);
							ad.D();
							ad.p();
							int ag = ad.D();
							ad.qf(ag);
						}
					}
					break;
				case 1:
					FatalAlert(47, "Not supported extension: EXT_MAX_FRAGMENT_LENGTH");
					break;
				case 10: {
						byte[] ac = (byte[])v.GetItem(aa);
						ByteBuffer2 ai = new ByteBuffer2(ac);
						ObjectList aj = new ObjectList();
						int ak = ReadIntList(ai, 2, 2, aj);
						if (ak != ac.Length) {
							FatalAlert(50, "Invalid EXT_SUPPORTED_GROUPS size.");
						}
					}
					break;
				case 14:
					FatalAlert(47, "Not supported extension: EXT_USE_SRTP");
					break;
				case 15:
					FatalAlert(47, "Not supported extension: EXT_HEARTBEAT");
					break;
				case 16:
					FatalAlert(47, "Not supported extension: EXT_ALPN");
					break;
				case 19:
					FatalAlert(47, "Not supported extension: EXT_CLIENT_CERTIFICATE_TYPE");
					break;
				case 42:
					FatalAlert(47, "Not supported extension: EXT_EARLY_DATA");
					break;
				default:
					FatalAlert(47, "Not supported extension: " + ab);
					break;
				}
			}
			// A Certificate or CertificateRequest is expected next.
			state = 31;
			int al = w;
			return al;
		}

		/// <summary>
		/// Only walks over the ticket fields to return their total length, which
		/// HandleHandshakeMessage compares with the message length. The ticket is not kept. The
		/// nonce field is read only when the version is 32533.
		/// </summary>
		private int ParseNewSessionTicket(ByteBuffer2 l) {
			int q = 0;
			l.c(); // ticket lifetime
			q += 4;
			l.c(); // ticket age add
			q += 4;
			bool aa = pendingContext.cox == 32533;
			if (aa) {
				int ab = l.p();
				q++;
				l.qf(ab);
				q += ab;
			}
			int ad = l.D();
			q += 2;
			byte[] ae = l.qf(ad);
			q += ae.Length;
			ObjectList af = new ObjectList();
			ObjectList ag = new ObjectList();
			q += ReadItemList(l, 2, 2, 2, af, ag);
			int ah = q;
			return ah;
		}

		/// <summary>
		/// After close, incoming bytes go to the stream as they are. Otherwise the type byte at
		/// offset 0 decides whether the record is decrypted.
		/// </summary>
		private void ProcessRecord(ByteBuffer2 l) {
			ByteBuffer2 q = l;
			byte v;
			int w, aa;
			bool ab = state == 20;
			if (ab) {
				// data may still arrive after the close notification
				PassToStream(q.A(), 0, q.W());
			} else {
				v = q.f(0);
				ab = currentContext != null && currentContext.g();
				if (ab) {
					// Once keys are active in TLS 1.3, only records labelled application_data
					// carry ciphertext, so other types are read as plaintext.
					ab = isTls13 && v != 23;
					if (!ab) {
						q = DecryptRecord(q);
					}
				}
				// The version defaults to the current, then pending, then highest enabled version.
				// On the normal path the record header overwrites it.
				w = currentContext != null ? currentContext.cox : pendingContext != null ? pendingContext.cox : GetHighestVersion();
				aa = 0;
				ab = this.partialHandshake != null;
				if (ab) {
					// A held message tail is joined with this record's payload after its 5-byte
					// header and handled as handshake data, whatever this record's type byte says.
					byte[] ac = TlsConstants.U(this.partialHandshake, q.h(5));
					q = new ByteBuffer2(ac);
					v = 22;
					aa = ac.Length;
					this.partialHandshake = null;
				} else {
					v = q.p();	// content type
					w = q.D();	// record version
					aa = q.D();	// content length
				}
				switch (v) {
				case 22:
					HandleHandshakeRecord(q, aa);
					break;
				case 21:
					HandleAlert(q);
					break;
				case 20:
					HandleChangeCipherSpec();
					break;
				case 23:
					DeliverApplicationData(q, aa);
					break;
				// Before any ClientHello, a server also accepts an SSL 2.0-format hello, which has
				// no TLS content type. It is parsed from the original, still
				// encrypted-or-not-touched record.
				default:
					ab = state == 2;
					if (ab) {
						ProcessSsl2Record(l);
					} else {
						throw new ExceptionFormatter(278, "SSL data packet with unknown Content Type");
					}
					break;
				}
			}
		}

		/// <summary>
		/// In the SSL 2.0 header the high bit of the 2-byte length marks a header without padding,
		/// so masking with 32767 leaves the length. Only message type 1 (client hello) is
		/// supported.
		/// </summary>
		private void ProcessSsl2Record(ByteBuffer2 l) {
			l.f();
			int q = l.D() & 32767;
			byte v = l.p();
			if (v != 1) {
				throw new ExceptionFormatter(278, "SSL 2.0 not supported");
			}
			// The transcript starts here with the hello body after the 2-byte header, so Finished
			// covers the same bytes the client logged.
			handshakeMessages = new ByteBuffer2();
			AddToHandshakeLog(v, l, 2, q);
			HandleSsl2ClientHello(l);
		}

		/// <summary>
		/// Type 0 (HelloRequest) never enters the transcript, which keeps Finished values the same
		/// whether or not a renegotiation request was seen.
		/// </summary>
		private void AddToHandshakeLog(byte l, ByteBuffer2 q, int v, int w) {
			bool aa = !(l == 0);
			if (!aa) {
				return;
			}
			handshakeMessages.D(q.A(), v, w);
		}

		/// <summary>
		/// Works on a copy, so the stored IV stays as it is for the next record. For example,
		/// sequence 258 XORs 0x01 and 0x02 into the last two bytes.
		/// </summary>
		internal byte[] ApplySequenceNumber(byte[] l, long q) {
			byte[] v = Utf8Encoder.r(l);
			// xor the nonce with the 8-byte sequence number
			for (int w = 0; w < 8; w++) {
				v[v.Length - w - 1] ^= (byte)((q >> (w * 8)) & 255L);
			}
			return v;
		}

		/// <summary>
		/// Rebuilds a plaintext record (type, version, length, data) from an encrypted one,
		/// checking tag, padding and MAC. Any mismatch sends bad_record_mac (alert 20) and throws.
		/// </summary>
		private ByteBuffer2 DecryptRecord(ByteBuffer2 l) {
			ByteBuffer2 q = new ByteBuffer2();
			byte v = l.p();
			short w = l.D();
			int aa = l.D();
			byte[] ad;
			long ag;
			byte[] aj;
			bool au = currentContext.cpe.Cipher.TN();
			if (au) {
				ByteBuffer2 ab = new ByteBuffer2();
				ByteBuffer2 ac = new ByteBuffer2();
				ad = SessionBase.EmptyBytes;
				byte[] ae = SessionBase.EmptyBytes;
				if (isTls13) {
					// A TLS 1.3 body must be longer than the tag, because the inner plaintext
					// holds at least the type byte. The ciphertext is everything left before the
					// tag.
					if (aa <= currentContext.cpe.Cipher.TK()) {
						SendAlert(2, 50);
						throw new ExceptionFormatter(286, "AEAD encrypted packet is too short.");
					}
					byte[] af = currentContext.cpe.GetOutput();
					ag = currentContext.cpe.NextNonce();
					ab.s(this.ApplySequenceNumber(af, ag));
					ad = l.qf(l.s() - currentContext.cpe.Cipher.TK());
					ae = l.qf(currentContext.cpe.Cipher.TK());
				} else {
					// TLS 1.2 AEAD needs the 8-byte explicit nonce plus the tag. The additional
					// data uses the plaintext length, which is the body minus both of them.
					if (aa < 8 + currentContext.cpe.Cipher.TK()) {
						SendAlert(2, 50);
						throw new ExceptionFormatter(286, "AEAD encrypted packet is too short.");
					}
					ag = currentContext.cpe.NextNonce();
					byte[] ah = l.qf(8); // explicit nonce
					int ai = aa - 8 - currentContext.cpe.Cipher.TK();
					ab.s(currentContext.cpe.Cipher.TJ());
					ab.s(ah);
					ac.qw(ag);
					ac.D(v);
					ac.z(w);
					ac.J(ai);
					ad = l.qf(ai);
					ae = l.qf(currentContext.cpe.Cipher.TK());
				}
				try {
					currentContext.cpe.Cipher.J(ab.B(), ac.B(), ae);
					DumpHexLog("AEAD decrypt Nonce", ab.B());
					DumpHexLog("AEAD decrypt additional_data", ac.B());
					DumpHexLog("AEAD decrypt tag", ae);
					DumpHexLog("AEAD encrypt Key", currentContext.cpe.Cipher.z());
					DumpHexLog("AEAD encrypted data", ad);
					aj = currentContext.cpe.Cipher.h(ad);
					if (isTls13) {
						// the real content type is the last non-zero byte
						int ak = 0;
						for (int al = aj.Length - 1; al >= 0; al--) {
							if (aj[al] != 0) {
								break;
							}
							ak++;
						}
						byte am = aj[aj.Length - ak - 1];
						DebugLog("Data realContentType:" + am);
						aj = Utf8Encoder.D(aj, 0, aj.Length - ak - 1);
						q.D(am);
					} else {
						q.D(v);
					}
					q.z(w);
					DumpHexLog("AEAD decrypt plaintext", aj);
					q.J(aj.Length);
					q.s(aj);
				} catch (Exception an) {
					DebugLog("AEAD decrypt failed. (" + ExceptionFormatter.L(an) + ")");
					SendAlert(2, 20);
					throw new ExceptionFormatter(286, "AEAD decrypt failed.");
				}
			} else {
				q.D(v);
				q.z(w);
				ad = l.qf(aa);
				aj = currentContext.cpe.Cipher.h(ad);
				int ao = aj.Length;
				int ap = 0, aq = 0;
				bool ar = currentContext.cpe.Cipher.Tp();
				if (!ar) {
					// The last plaintext byte of a block cipher record is the padding length. A
					// value that could not fit in the record is rejected before it is used as an
					// offset.
					ap = aj[ao - 1];
					ar = ap >= 0 && ap < ao;
					if (!ar) {
						SendAlert(2, 20);
						throw new ExceptionFormatter(286, "Invalid padding found in encrypted packet");
					}
					ar = currentContext.s();
					if (ar) {
						aq += currentContext.cpe.Cipher.W(); // skip the explicit IV
					}
				}
				int ar2 = currentContext.cpe.Cipher.p(); // MAC length
				// Data ends before the MAC and the padding. For example, 48 decrypted bytes with a
				// 20-byte MAC and padding value 10 give 48 - 20 - 11 = 17. A 16-byte explicit IV
				// in front leaves 1 byte of data.
				int @as = ao - ar2 - (currentContext.cpe.Cipher.Tp() ? 0 : ap + 1);
				ag = currentContext.cpe.NextNonce();
				byte[] at = ComputeMac(currentContext.cpe, aj, aq, @as - aq, ag, v);
				ar = !currentContext.cpe.Cipher.Tp();
				if (ar) {
					ar = currentContext.y();
					if (ar) {
						// Each padding byte must equal the padding length. This is checked only
						// when currentContext.y() holds.
						for (int al = ao - 2; al > ao - 1 - ap; al--) {
							if (aj[al] != (byte)ap) {
								SendAlert(2, 20);
								throw new ExceptionFormatter(286, "Invalid padding found in encrypted packet");
							}
						}
					}
				}
				for (int al = 0; al < ar2; al++) {
					if (aj[@as + al] != at[al]) {
						SendAlert(2, 20);
						throw new ExceptionFormatter(286, "Invalid MAC found in encrypted packet");
					}
				}
				// The rebuilt record gets the plaintext length without IV, MAC and padding. The
				// buffer is rewound below so the caller reads it from the type byte.
				q.J(@as - aq);
				q.D(aj, aq, @as - aq);
			}
			q.f();
			ByteBuffer2 au2 = q;
			return au2;
		}

		/// <summary>
		/// Stores everything from offset q onward as leftover for the next ProcessIncoming, or
		/// clears the leftover when the input ended exactly at q.
		/// </summary>
		private void KeepRemainder(ByteBuffer2 l, int q) {
			int v = l.W() - q;
			bool w = !(v == 0);
			if (!w) {
				this.pendingInput = null;
			} else {
				this.pendingInput = l.h(q);
			}
		}

		/// <summary>
		/// Cuts the next complete record starting at offset q, or stores the rest and returns null
		/// when fewer bytes than one record remain.
		/// </summary>
		private ByteBuffer2 ExtractRecord(ByteBuffer2 l, int q) {
			int v = l.W() - q;
			byte w;
			int aa;
			bool ac = v < 5;
			if (ac) { // the record header needs 5 bytes
				this.KeepRemainder(l, q);
				return null;
			}
			w = l.f(q);
			// A first byte accepted by TlsConstants.s marks a TLS record: a 5-byte header whose
			// length field starts at offset 3, so the record spans that length plus 5.
			ac = TlsConstants.s(w);
			if (ac) {
				aa = l.V(q + 3);
				ac = v < aa + 5;
				if (ac) {
					this.KeepRemainder(l, q);
					return null;
				}
				return new ByteBuffer2(l.A(), q, aa + 5);
			}
			// SSL2 formatted client hello
			if (isClient) {
				throw new ExceptionFormatter(276, "Unrecognized SSL packet data received.");
			}
			// Otherwise the data is taken as an SSL 2.0 hello, which only a server accepts: the
			// 2-byte header has its high bit masked off, and the record spans that length plus 2.
			aa = l.V(0) & 32767;
			ac = v < aa + 2;
			if (ac) {
				this.KeepRemainder(l, q);
				return null;
			}
			return new ByteBuffer2(l.A(), q, aa + 2);
		}

		/// <summary>
		/// Runs until ExtractRecord returns null. When the input is used up exactly, that call sees
		/// fewer than 5 bytes and clears the leftover, so nothing stale stays behind.
		/// </summary>
		private void ProcessRecords(ByteBuffer2 l) {
			int q = 0;
			bool v = true;
			while (v) {
				ByteBuffer2 w = ExtractRecord(l, q);
				if (w == null || w.W() == 0) {
					v = false;
				} else {
					q += w.W();
					this.ProcessRecord(w);
				}
			}
		}

		/// <summary>
		/// Passes record data to the stream in order. Bytes the stream does not take wait in
		/// unreadData, ahead of any later data.
		/// </summary>
		private void DeliverApplicationData(ByteBuffer2 l, int q) {
			bool aa = stream != null;
			if (!aa) {
				return;
			}
			int v = 0;
			int w = l.O();
			byte[] ad = l.A();
			// data not yet accepted by the stream goes first
			if (unreadData != null) {
				v = PassToStream(unreadData, 0, unreadData.Length);
				// If the stream still will not take all of the older bytes, the new record is
				// appended behind them and nothing new is offered. For example, 10 held bytes with
				// 4 taken and a 100-byte record leave 106 held bytes.
				if (v < unreadData.Length) {
					ByteBuffer2 ai = new ByteBuffer2(unreadData.Length - v + q);
					ai.D(unreadData, v, unreadData.Length - v);
					ai.D(ad, w, q);
					unreadData = ai.A();
					return;
				}
			}
			v = PassToStream(ad, w, q);
			if (v < q) {
				unreadData = Utf8Encoder.D(ad, w + v, q - v);
			} else {
				unreadData = null;
			}
		}

		/// <summary>
		/// Returns how many bytes the stream accepted. Without a stream the whole count is
		/// returned, so the data counts as taken and is dropped.
		/// </summary>
		private int PassToStream(byte[] l, int q, int v) {
			int w;
			bool aa = stream != null;
			if (aa) {
				w = stream.nC(l, q, v);
			} else {
				w = v;
			}
			return w;
		}

		/// <summary>
		/// Offers held data one last time before close. The count taken is not used.
		/// </summary>
		private void FlushUnread() {
			bool l = stream == null || unreadData == null;
			if (!l) {
				PassToStream(unreadData, 0, unreadData.Length);
			}
		}

		private void LogAlert(ByteBuffer2 l) {
			AddToHandshakeLog((byte)21, l, 0, l.W());
		}

		/// <summary>
		/// An alert body is a level byte followed by a description byte.
		/// </summary>
		private void HandleAlert(ByteBuffer2 l) {
			byte q = l.p();
			byte v = l.p();
			string w = TlsConstants.N(v, isTls13);
			bool ab = isTls13 && v == 1;
			if (ab) {
				LogAlert(l);
			}
			// close_notify (description 0) hands over held data, answers with our own close_notify
			// unless already closed, and marks the session closed. A failure to answer is ignored.
			ab = v == 0;
			if (ab) {
				FlushUnread();
				Log("Received ALERT_CLOSE_NOTIFY, closing SSL connection");
				ab = state == 20;
				if (!ab) {
					try {
						SendAlert(1, 0);
					} catch (ExceptionFormatter) {
					}
				}
				state = 20;
			} else {
				// A fatal level (2) ends the session through HandleFailure without throwing here.
				// Other levels are only logged.
				ab = q == 2;
				if (ab) {
					HandleFailure(new ExceptionFormatter(286, "Received fatal alert: " + w));
				} else {
					Log("Warning Alert: " + w);
				}
			}
		}

		/// <summary>
		/// Switches only the read side (cpe) to the negotiated keys. The write side was switched by
		/// SendChangeCipherSpec. This needs currentContext to exist already.
		/// </summary>
		private void HandleChangeCipherSpec() {
			currentContext.cpe = pendingContext.cpe;
			currentContext.cpe.Reset();
			Log("ChangeCipherSpec message received. Switching read context");
			currentContext.p(pendingContext);
			currentContext.e();
		}

		/// <summary>
		/// A record may hold several handshake messages, or part of one. The length field after
		/// each type byte plus the 4-byte header gives the message size.
		/// </summary>
		private void HandleHandshakeRecord(ByteBuffer2 l, int q) {
			while (q > 0) {
				int v = l.O();
				int w = l.y(v + 1);
				int aa = w + 4;
				if (aa == q) {
					HandleHandshakeMessage(l);
					this.partialHandshake = null;
					q -= aa;
				} else if (aa < q) {
					ByteBuffer2 ac = new ByteBuffer2(l.qf(aa));
					HandleHandshakeMessage(ac);
					this.partialHandshake = null;
					q -= aa;
				} else {
					// the message continues in the next record
					this.partialHandshake = l.h(v);
					q = 0;
				}
			}
		}

		/// <summary>
		/// Sends each handshake message to its handler by type and adds it to the transcript. The
		/// order against the handler matters for the messages that hash the transcript.
		/// </summary>
		private void HandleHandshakeMessage(ByteBuffer2 l) {
			int q = l.O();
			byte v = l.p();
			int w = l.V();
			int aa = w + 4;
			int ab;
			bool ad;
			switch (v) {
			case 4:
				DumpHexLog("NEW_SESSION_TICKET", l.O(q, aa));
				ab = ParseNewSessionTicket(l);
				ad = ab == w;
				if (!ad) {
					FatalAlert(50, "Invalid NEW_SESSION_TICKET length");
				}
				break;
			case 8:
				DumpHexLog("EncryptedExtensions", l.O(q, aa));
				AddToHandshakeLog(v, l, q, aa);
				ab = ParseEncryptedExtensions(l);
				ad = ab == w;
				if (!ad) {
					FatalAlert(50, "Invalid EE length");
				}
				break;
			case 1:
				// A ClientHello resent after a HelloRetryRequest keeps the transcript; any other
				// ClientHello starts a new one.
				ad = !isTls13 || pendingContext == null || !pendingContext.S;
				if (ad) {
					handshakeMessages = new ByteBuffer2();
				}
				DumpHexLog("ClientHello", l.O(q, aa));
				AddToHandshakeLog(v, l, q, aa);
				HandleClientHello(l, w);
				break;
			case 2:
				DumpHexLog("ServerHello", l.O(q, aa));
				AddToHandshakeLog(v, l, q, aa);
				HandleServerHello(l, w);
				break;
			case 11:
				DumpHexLog("CERTIFICATE", l.O(q, aa));
				AddToHandshakeLog(v, l, q, aa);
				HandleCertificate(l, w);
				break;
			case 12:
				AddToHandshakeLog(v, l, q, aa);
				HandleServerKeyExchange(l, w);
				break;
			case 13:
				AddToHandshakeLog(v, l, q, aa);
				if (isTls13) {
					HandleCertificateRequest(l, w);
				} else {
					HandleLegacyCertificateRequest(l, w);
				}
				break;
			case 15:
				DumpHexLog("CERTIFICATE_VERIFY", l.O(q, aa));
				// CertificateVerify and Finished are checked before they join the transcript,
				// because each proves only the messages before it.
				HandleCertificateVerify(l, w);
				AddToHandshakeLog(v, l, q, aa);
				break;
			case 14:
				AddToHandshakeLog(v, l, q, aa);
				HandleServerHelloDone(w);
				break;
			case 16:
				AddToHandshakeLog(v, l, q, aa);
				HandleClientKeyExchange(l, w);
				// The server can derive the key block only once the pre-master secret from
				// ClientKeyExchange has set the master secret.
				DeriveKeyBlock(pendingContext);
				break;
			case 20:
				DumpHexLog("FINISHED", l.O(q, aa));
				HandleFinished(l, w);
				AddToHandshakeLog(v, l, q, aa);
				if (isTls13) {
					// cow is set to isClient by CreateContext. In TLS 1.3 the client derives
					// application keys, sends its certificate and verify if asked, and sends its
					// Finished. Both sides then switch to application keys.
					ad = pendingContext.cow;
					if (ad) {
						DeriveTrafficKeys(false);
						ad = pendingContext.w;
						if (ad) {
							SendCertificate();
							SendCertificateVerify();
						}
						SendFinished(pendingContext);
					}
					ApplyTrafficKeys(pendingContext);
				} else {
					// a resuming client and a fresh server answer with their own Finished
					ad = (isClient && resumingSession) || (!isClient && !resumingSession);
					if (ad) {
						if (batchFinished) {
							BeginBatch();
						}
						SendChangeCipherSpec();
						SendFinished(pendingContext);
						if (batchFinished) {
							FlushBatch();
						}
					}
				}
				// Every path through Finished ends negotiation here: state 10, transcript dropped,
				// and success signalled.
				CompleteNegotiation();
				break;
			case 0:
				HandleHelloRequest(l, w);
				break;
			case 6:
				DumpHexLog("Tls_1_3_HELLO_RETRY_REQUEST", l.O(q, aa));
				AddToHandshakeLog(v, l, q, aa);
				HandleHelloRetryRequest(l, w);
				break;
			default:
				Log("Unexpected Handshake message: " + v);
				break;
			}
		}

		/// <summary>
		/// Derives TLS 1.3 application traffic secrets, keys and IVs from the hash of the
		/// transcript so far. The argument only picks the CipherContext through currentContext.A.
		/// The labels and the constants set used depend on whether the version equals 32530.
		/// </summary>
		private void DeriveTrafficKeys(bool l) {
			byte[] q = GetHandshakeMessages();
			DumpHexLog("data for h4, hsMessages", q);
			byte[] v = currentContext.K(q);
			DumpHexLog("h4", v);
			bool w = currentContext.cox == 32530;
			CipherContext aa = currentContext.A(l);
			byte[] ab = CipherContext.R(aa.Tz(), currentContext.coz, w ? TlsConstants.k : TlsConstants.cov, v, w ? TlsConstants.Aq : TlsConstants.AA);
			DumpHexLog("context.Tls13_ClientTrafficSecret", ab);
			byte[] ac = CipherContext.R(aa.Tz(), currentContext.coz, w ? TlsConstants.Y : TlsConstants.z, v, w ? TlsConstants.Aq : TlsConstants.AA);
			DumpHexLog("context.Tls13_ServerTrafficSecret", ac);
			currentContext.cpf = CipherContext.R(aa.Tz(), currentContext.coz, TlsConstants.c, v, w ? TlsConstants.Aq : TlsConstants.AA);
			DumpHexLog("context.Tls13_ExportSecret", currentContext.cpf);
			// Key and IV lengths come from the negotiated cipher. The results are stored for
			// ApplyTrafficKeys, which switches to them later.
			currentContext.cpg = CipherContext.O(aa.Tz(), ab, Utf8Encoder.xQ("key"), SessionBase.EmptyBytes, aa.r(), w ? TlsConstants.Aq : TlsConstants.AA);
			DumpHexLog("context.Tls13_ClientTrafficKey", currentContext.cpg);
			currentContext.cph = CipherContext.O(aa.Tz(), ab, Utf8Encoder.xQ("iv"), SessionBase.EmptyBytes, aa.W(), w ? TlsConstants.Aq : TlsConstants.AA);
			DumpHexLog("context.Tls13_ClientTrafficIV", currentContext.cph);
			currentContext.cpi = CipherContext.O(aa.Tz(), ac, Utf8Encoder.xQ("key"), SessionBase.EmptyBytes, aa.r(), w ? TlsConstants.Aq : TlsConstants.AA);
			DumpHexLog("context.Tls13_ServerTrafficKey", currentContext.cpi);
			currentContext.cpj = CipherContext.O(aa.Tz(), ac, Utf8Encoder.xQ("iv"), SessionBase.EmptyBytes, aa.W(), w ? TlsConstants.Aq : TlsConstants.AA);
			DumpHexLog("context.Tls13_ServerTrafficIV", currentContext.cpj);
		}

		/// <summary>
		/// A HelloRequest counts only after a completed handshake (state 10). If renegotiation is
		/// off, a warning no_renegotiation (alert 100) is sent instead of a new hello.
		/// </summary>
		private void HandleHelloRequest(ByteBuffer2 l, int q) {
			Log("HelloRequest message received; server wants to renegotiate connection");
			bool v = state == 10;
			if (!v) {
				return;
			}
			v = this.IsRenegotiationAllowed();
			if (!v) {
				Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
				SendAlert(1, 100);
				return;
			}
			SendClientHello();
		}

		/// <summary>
		/// Client-side TLS 1.3 HelloRetryRequest. A second one in the same handshake ends it, which
		/// the S flag enforces.
		/// </summary>
		private void HandleHelloRetryRequest(ByteBuffer2 l, int q) {
			bool aa = pendingContext.S;
			if (aa) {
				FatalAlert(10, "HELLO_RETRY_REQUEST can only be sent once.");
			}
			pendingContext.S = true;
			l.D(); // server version
			int w = 2;
			ObjectList ab = new ObjectList();
			ObjectList ac = new ObjectList();
			w += ReadItemList(l, 2, 2, 2, ab, ac);
			aa = w != q;
			if (aa) {
				FatalAlert(50, "Invalid length of HELLO_RETRY_REQUEST");
			}
			int ad = 0;
			for (int ae = 0; ae < ab.GetCount(); ae++) {
				int af = (int)ab.GetItem(ae);
				// The key_share extension (40) carries the chosen group as a 2-byte big-endian
				// value. For example, bytes 01 00 give 256.
				if (af == 40) {
					byte[] ag = (byte[])ac.GetItem(ae);
					ad = ag[0] & 255;
					ad <<= 8;
					ad |= ag[1] & 255;
					break;
				}
			}
			if (ad == 0) {
				FatalAlert(50, "Can not find group id in HELLO_RETRY_REQUEST");
			}
			bool ah = false;
			// The group must be one of the fixed list used to build key shares. groupPreference is
			// not consulted here.
			string[] ai = Utf8Encoder.N("ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
			for (int ae = 0; ae < ai.Length; ae++) {
				string aj = ai[ae];
				int ak = TlsConstants.W(aj);
				if (ak == ad) {
					ah = true;
					break;
				}
			}
			if (!ah) {
				FatalAlert(50, "Can not find a matched group id in HELLO_RETRY_REQUEST, the selected groupid is: " + ad);
			}
			pendingContext.cpn = ad;
			// Because S is now set, SendClientHello keeps the transcript and context and
			// BuildClientExtensions offers a key share only for the chosen group.
			SendClientHello();
		}

		/// <summary>
		/// Server-side ClientHello. It picks version, session and cipher suite, reads extensions,
		/// and for TLS 1.3 picks a key share, then sends the reply flight.
		/// </summary>
		private void HandleClientHello(ByteBuffer2 l, int q) {
			Log("ClientHello message received");
			bool v = state != 10 || this.IsRenegotiationAllowed();
			if (!v) {
				Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
				SendAlert(1, 100);
				return;
			}
			// A ClientHello is accepted only at the start (2) or for renegotiation after
			// completion (10).
			v = state == 10 || state == 2;
			if (!v) {
				UnexpectedMessage("ClientHello");
			}
			Log(DescribeEnabledVersions());
			bool aa = !isTls13 || pendingContext == null || !pendingContext.S;
			if (aa) {
				pendingContext = CreateContext();
			}
			short w = l.D();	// client version
			pendingContext.i = w;
			w = SelectVersion(w);
			pendingContext.cox = w;
			pendingContext.C = l.qf(32);
			byte[] ab = l.qf(l.p());
			// A known session id is reused for resumption. Otherwise a fresh random id replaces
			// it.
			CacheEntry ac = FindSession(ab);
			if (ac == null) {
				ab = NewSessionId();
			}
			int ad = l.D() / 2;
			int[] ae = new int[ad];
			for (int af = 0; af < ad; af++) {
				ae[af] = l.D() & 65535;
			}
			Log(DescribeCipherSuites(ae));
			byte[] ag = l.qf(l.p());
			int ah = -1;
			// The null compression method (0) must be offered. ah stays -1 when it is missing,
			// which fails with alert 40. When present, its value 0 is stored below as the
			// context's sequence setting.
			for (int af = 0; af < ag.Length; af++) {
				if (ag[af] == 0) {
					ah = ag[af];
					break;
				}
			}
			aa = ah != 0;
			if (aa) {
				SendAlert(2, 40);
				throw new ExceptionFormatter(278, "Could not agree on a compression method");
			}
			ObjectList ai = new ObjectList();
			ObjectList aj = new ObjectList();
			// Extensions are optional. When present, the parsed size must match the bytes left.
			int ak = l.s();
			if (ak > 0) {
				int al = ReadItemList(l, 2, 2, 2, ai, aj);
				if (al != ak) {
					FatalAlert(50, "invalid Extensions");
				}
			}
			ObjectList am = new ObjectList();	// key share groups
			ObjectList an = new ObjectList();	// key share data
			ObjectList ao = new ObjectList();	// supported groups we accept
			for (int af = 0; af < ai.GetCount(); af++) {
				int ap = (int)ai.GetItem(af);
				byte[] aq = (byte[])aj.GetItem(af);
				switch (ap) {
				// supported_versions: the first listed version that is a TLS 1.3 value with 1.3
				// enabled, or that SelectVersion accepts, wins. Versions that make SelectVersion
				// throw are skipped.
				case 43: {
						ObjectList versions = new ObjectList();
						ReadIntList(new ByteBuffer2(aq), 1, 2, versions);
						for (int @as = 0; @as < versions.GetCount(); @as++) {
							int at = (int)versions.GetItem(@as);
							try {
								aa = SessionContext.e((short)(at & 65535)) && HasTls13Enabled();
								if (aa) {
									w = (short)(at & 65535);
								} else {
									w = SelectVersion((short)(at & 65535));
								}
								isTls13 = SessionContext.e(w);
								pendingContext.cox = w;
							} catch (Exception) {
								continue;
							}
							break;
						}
					}
					break;
				case 40: {
						ByteBuffer2 az = new ByteBuffer2(aq);
						int ba = ReadItemList(az, 2, 2, 2, am, an);
						if (ba != aq.Length) {
							FatalAlert(50, "invalid EXT_KEY_SHARE");
						}
					}
					break;
				// psk_key_exchange_modes is only checked for size: a count byte followed by
				// exactly that many mode bytes.
				case 45: {
						ByteBuffer2 bc = new ByteBuffer2(aq);
						int be = bc.p();
						while (be > 0) {
							bc.p();
							be--;
						}
						if (bc.s() != 0) {
							FatalAlert(50, "invalid EXT_PSK_KEY_EXCHANGE_MODES");
						}
					}
					break;
				// Only groups also named in groupPreference are kept, in the client's order. They
				// decide which key share can be used and what a HelloRetryRequest asks for.
				case 10: {
						ObjectList av = new ObjectList();
						int aw = ReadIntList(new ByteBuffer2(aq), 2, 2, av);
						if (aw != aq.Length) {
							FatalAlert(50, "invalid EXT_SUPPORTED_GROUPS");
						}
						string[] ax = Utf8Encoder.N(groupPreference, ",", true, false);
						for (int @as = 0; @as < av.GetCount(); @as++) {
							int ay = (int)av.GetItem(@as);
							for (int bb = 0; bb < ax.Length; bb++) {
								int az2 = TlsConstants.W(ax[bb]);
								if (az2 == ay) {
									ao.Add(ay);
									break;
								}
							}
						}
					}
					break;
				// The first client-listed scheme that is also in sigAlgPreference is taken for the
				// handshake signature.
				case 13: {
						ObjectList co = new ObjectList();
						int cp = ReadIntList(new ByteBuffer2(aq), 2, 2, co);
						if (cp != aq.Length) {
							FatalAlert(50, "invalid EXT_SIG_ALG");
						}
						string[] cq = Utf8Encoder.N(sigAlgPreference, ",", true, false);
						int selected = 0;
						for (int @as = 0; @as < co.GetCount(); @as++) {
							int cu = (int)co.GetItem(@as);
							for (int bb = 0; bb < cq.Length; bb++) {
								if (cu == TlsConstants.t(cq[bb])) {
									pendingContext.cpk = cu;
									selected = cu;
									break;
								}
							}
							if (selected != 0) {
								pendingContext.cpm = selected;
								break;
							}
						}
					}
					break;
				default:
					break;
				}
			}
			// A server enabled only for TLS 1.3 (flags exactly 12288) refuses a client that did
			// not negotiate 1.3 through supported_versions.
			bool cz = protocolFlags == 12288 && !isTls13;
			if (cz) {
				SendAlert(2, 40);
				throw new ExceptionFormatter(278, "Could not agree on tls version. Only tls 1.3 is accepted.");
			}
			CipherContext da = CipherContext.p(ae, localCertificate, cipherFilter, requireClientCert, this.allowRenegotiation, isTls13);
			bool db = da == null;
			if (db) {
				SendAlert(2, 40);
				throw new ExceptionFormatter(278, "Could not agree on a cipher suite");
			}
			Log(DescribeTlsVersion(w));
			Log("Selected Cipher Suite: " + da);
			// A TLS 1.3-capable server that settles on 1.2 or 1.1 writes the matching marker into
			// the end of its random. A 1.3 client sees it in HandleServerHello and refuses.
			aa = HasTls13Enabled() && !SessionContext.e(w) && !isTls13;
			if (aa) {
				// downgrade protection marker in the server random
				byte[] dd = null;
				if (w == 771) {
					dd = TlsConstants.Au;
				} else if (w == 770) {
					dd = TlsConstants.Af;
				}
				if (dd != null) {
					SystemUtil.CopyArray(dd, 0, pendingContext.cpa, pendingContext.cpa.Length - dd.Length, dd.Length);
				}
			}
			if (isTls13) {
				byte[] dh = null;
				int di = 0;
				// Takes the first client key share whose group is also in the accepted group list.
				for (int af = 0; af < an.GetCount(); af++) {
					int dj = (int)am.GetItem(af);
					for (int dk = 0; dk < ao.GetCount(); dk++) {
						if ((int)ao.GetItem(dk) == dj) {
							dh = (byte[])an.GetItem(af);
							di = dj;
							break;
						}
					}
					if (dh != null) {
						break;
					}
				}
				Log("Selected Group: " + TlsConstants.h(di));
				if (dh == null) {
					// With no usable key share but an acceptable group, the server asks once for
					// that group through HelloRetryRequest and stops here, waiting for the second
					// ClientHello.
					aa = ao.GetCount() > 0 && !pendingContext.S;
					if (aa) {
						SendHelloRetryRequest(pendingContext, da.MJ(), (int)ao.GetItem(0));
						return;
					}
					FatalAlert(50, "invalid key share for dhe group");
				}
				KeyExchangeContext dl = KeyExchangeContext.Q();
				dl.W(false, di, true);
				pendingContext.cpd = dl;
				DumpHexLog("selectedKeyShare", dh);
				pendingContext.cpd.r(dh);
			}
			// Both directions get the chosen suite. The write side uses da.Mp(), and the
			// compression value found above is stored as sequence.
			pendingContext.coy = ab;
			pendingContext.cpe.AssignCipher(da);
			pendingContext.cpe.SetSequence(ah);
			pendingContext.Q.AssignCipher(da.Mp());
			pendingContext.Q.SetSequence(ah);
			pendingContext.e();
			SendServerResponse(ac);
		}

		/// <summary>
		/// Sends a TLS 1.3 HelloRetryRequest: version, then an extension block holding only
		/// key_share (40) with the 2-byte group v. For example, the extension block is 6 bytes:
		/// type, length 2, group.
		/// </summary>
		private void SendHelloRetryRequest(SessionContext l, int q, int v) {
			ByteBuffer2 w = this.NewHandshake(6);
			w.z(l.cox);
			ByteBuffer2 aa = new ByteBuffer2();
			aa.J(40);
			aa.J(2);
			aa.J(v);	// requested group
			w.J(aa.W());
			w.s(aa.B());
			this.SendHandshake(w);
			Log("HelloRetryRequest message sent");
			l.S = true;
		}

		/// <summary>
		/// SSL 2.0-format hello from a client that supports at least SSL 3.0, meaning version 768
		/// or more. Cipher specs are 3 bytes each, which is why the byte length is divided by 3.
		/// </summary>
		private void HandleSsl2ClientHello(ByteBuffer2 l) {
			Log("ClientHello (SSL2) message received");
			short q = l.D();
			bool ah = q >= 768;
			if (!ah) {
				throw new ExceptionFormatter(278, "SSL2 not supported");
			}
			pendingContext = CreateContext();
			pendingContext.i = q;
			q = SelectVersion(q);
			pendingContext.cox = q;
			int v = l.D() / 3;	// cipher suite count
			int w = l.D();		// session id length
			int aa = l.D();		// challenge length
			int[] ab = new int[v];
			for (int ac = 0; ac < v; ac++) {
				ab[ac] = l.V();
			}
			Log(DescribeCipherSuites(ab));
			CipherContext ad = CipherContext.p(ab, localCertificate, cipherFilter, requireClientCert, this.allowRenegotiation, false);
			ah = ad == null;
			if (ah) {
				SendAlert(2, 40);
				throw new ExceptionFormatter(278, "Could not agree on a cipher suite");
			}
			Log(DescribeTlsVersion(q));
			Log("Selected Cipher Suite: " + ad);
			l.qf(w);
			byte[] ae = NewSessionId();	// sessions are not resumed here
			byte[] af = l.qf(aa);
			// The challenge must be 16 to 32 bytes. A shorter one is right-aligned into a 32-byte
			// client random with zeros in front, so a 16-byte challenge fills bytes 16 to 31. A
			// longer one keeps its last 32 bytes.
			ah = aa >= 16;
			if (!ah) {
				throw new ExceptionFormatter(278, "SSL2 ClientHello challenge too short");
			}
			if (aa >= 16 && aa < 32) {
				byte[] ag = new byte[32];
				SystemUtil.CopyArray(af, 0, ag, ag.Length - aa, aa);	// pad the challenge to 32 bytes
				af = ag;
			} else if (aa > 32) {
				byte[] ag = new byte[32];
				SystemUtil.CopyArray(af, af.Length - ag.Length, ag, 0, ag.Length);
				af = ag;
			}
			pendingContext.coy = ae;
			pendingContext.C = af;
			pendingContext.cpe.AssignCipher(ad);
			pendingContext.Q.AssignCipher(ad);
			pendingContext.cpe.SetSequence(0);
			pendingContext.Q.SetSequence(0);
			pendingContext.e();
			SendServerResponse(null);
		}

		/// <summary>
		/// Sends an EncryptedExtensions message with an empty extension list, so only the 2-byte
		/// zero length is written.
		/// </summary>
		private void SendEncryptedExtensions(SessionContext l) {
			ByteBuffer2 q = this.NewHandshake(8);
			ByteBuffer2 v = new ByteBuffer2();
			q.J(v.W());
			q.s(v.B());
			this.SendHandshake(q);
			Log("Encrypted Extensions message sent");
		}

		/// <summary>
		/// Builds the server's reply flight. In TLS 1.3 that is ServerHello, handshake keys,
		/// EncryptedExtensions, optional CertificateRequest, Certificate, CertificateVerify and
		/// Finished, then application keys. In earlier versions it is a resumption or a full
		/// flight.
		/// </summary>
		private void SendServerResponse(CacheEntry l) {
			bool q = batchFinished;
			if (q) {
				BeginFinishedBatch();
			}
			try {
				this.SendServerHello(pendingContext);
				if (isTls13) {
					// Handshake keys must exist before EncryptedExtensions, because every later
					// TLS 1.3 message is encrypted with them.
					DeriveHandshakeKeys();
					SendEncryptedExtensions(pendingContext);
					q = pendingContext.w;
					if (q) {
						SendCertificateRequest();
					}
					SendCertificate();
					SendCertificateVerify();
					SendFinished(pendingContext);
					DeriveTrafficKeys(true);
					state = 8;
					return;
				}
				state = 8;
				q = currentContext == null;
				if (q) {
					currentContext = CreateContext();
				}
				q = l != null;
				if (q) {
					// resumed session
					pendingContext.coz = l.GetTag();
					resumingSession = true;
					DeriveKeyBlock(pendingContext);
					SendChangeCipherSpec();
					SendFinished(pendingContext);
				} else {
					// A full handshake writes Certificate, ServerKeyExchange, CertificateRequest
					// and ServerHelloDone as one batch. The finally block flushes what was queued
					// even if a step throws.
					q = finishedBatch == null;
					if (q) {
						this.BeginBatch();
					}
					try {
						q = localCertificate != null && !pendingContext.cpe.Cipher.MT();
						if (q) {
							SendCertificate();
						}
						SendServerKeyExchange();
						q = requireClientCert && !pendingContext.cpe.Cipher.MT();
						if (q) {
							SendCertificateRequest();
						}
						SendServerHelloDone();
					} finally {
						q = finishedBatch == null;
						if (q) {
							this.FlushBatch();
						}
					}
				}
			} finally {
				q = batchFinished;
				if (q) {
					FlushFinishedBatch();
				}
			}
		}

		/// <summary>
		/// TLS 1.3 handshake key schedule. The DH shared secret is computed, an all-zero PSK of
		/// hash length feeds the early secret, and the handshake secret is extracted. Client and
		/// server handshake traffic secrets, keys, IVs and finished keys are then expanded from the
		/// transcript hash of the hellos.
		/// </summary>
		private void DeriveHandshakeKeys() {
			pendingContext.F = null;
			pendingContext.cpd.Yi();
			byte[] q = pendingContext.cpd.U();
			DumpHexLog("dhSecret", q);
			pendingContext.e();
			CipherContext v = pendingContext.cpe.Cipher;
			byte[] w = new byte[v.p()];
			bool aa = pendingContext.F == null;
			if (aa) {
				pendingContext.F = w;
			}
			DumpHexLog("PSK", pendingContext.F);
			byte[] ab = CipherContext.s(v.Tz(), pendingContext.F, w);
			DumpHexLog("Tls13_EarlySecret", ab);
			byte[] ac = CryptoHelper.p(v.Tf()).ComputeHash(SessionBase.EmptyBytes);
			DumpHexLog("h0", ac);
			byte[] ad = ab;
			bool ae = pendingContext.cox == 32530;
			// For every version except 32530, the derived secret is expanded from the early secret
			// and the empty-string hash before the handshake extract.
			if (!ae) {
				ad = CipherContext.R(v.Tz(), ab, TlsConstants.AD, ac, ae ? TlsConstants.Aq : TlsConstants.AA);
			}
			DumpHexLog("preHandshakeSecret", ad);
			byte[] af = CipherContext.s(v.Tz(), ad, q);
			DumpHexLog("Tls13_HandshakeSecret", af);
			DumpHexLog("h2 bytes:", handshakeMessages.B());
			byte[] ag = pendingContext.K(handshakeMessages.B());
			DumpHexLog("h2", ag);
			byte[] ah = CipherContext.R(v.Tz(), af, ae ? TlsConstants.o : TlsConstants.b, ag, ae ? TlsConstants.Aq : TlsConstants.AA);
			DumpHexLog("Tls13_ClientHandshakeTrafficSecret", ah);
			byte[] ai = CipherContext.R(v.Tz(), af, ae ? TlsConstants.cor : TlsConstants.cou, ag, ae ? TlsConstants.Aq : TlsConstants.AA);
			DumpHexLog("Tls13_ServerHandshakeTrafficSecret", ai);
			byte[] aj = CipherContext.O(v.Tz(), ah, Utf8Encoder.xQ("key"), SessionBase.EmptyBytes, v.r(), ae ? TlsConstants.Aq : TlsConstants.AA);
			DumpHexLog("Tls13_ClientHandshakeKey", aj);
			byte[] ak = CipherContext.O(v.Tz(), ah, Utf8Encoder.xQ("iv"), SessionBase.EmptyBytes, v.W(), ae ? TlsConstants.Aq : TlsConstants.AA);
			DumpHexLog("Tls13_ClientHandshakeIV", ak);
			byte[] al = CipherContext.O(v.Tz(), ai, Utf8Encoder.xQ("key"), SessionBase.EmptyBytes, v.r(), ae ? TlsConstants.Aq : TlsConstants.AA);
			DumpHexLog("Tls13_ServerHandshakeKey", al);
			byte[] am = CipherContext.O(v.Tz(), ai, Utf8Encoder.xQ("iv"), SessionBase.EmptyBytes, v.W(), ae ? TlsConstants.Aq : TlsConstants.AA);
			DumpHexLog("Tls13_ServerHandshakeIV", am);
			byte[] an = CipherContext.R(v.Tz(), af, TlsConstants.AD, ac, ae ? TlsConstants.Aq : TlsConstants.AA);
			// The master secret for application keys is extracted later in DeriveTrafficKeys. It
			// starts from the handshake secret for version 32530, and otherwise from a secret
			// derived from it.
			pendingContext.coz = CipherContext.s(v.Tz(), ae ? af : an, w);
			DumpHexLog("MasterSecret", pendingContext.coz);
			pendingContext.V(aj, ak);
			pendingContext.x(al, am);
			byte[] ao = CipherContext.O(v.Tz(), ah, TlsConstants.cos, SessionBase.EmptyBytes, v.p(), ae ? TlsConstants.Aq : TlsConstants.AA);
			DumpHexLog("client_finished_key", ao);
			byte[] ap = CipherContext.O(v.Tz(), ai, TlsConstants.cos, SessionBase.EmptyBytes, v.p(), ae ? TlsConstants.Aq : TlsConstants.AA);
			DumpHexLog("server_finished_key", ap);
			pendingContext.m(ao, ap);
			pendingContext.I(ak, am);
			pendingContext.cpe.Reset();
			pendingContext.Q.Reset();
			// The handshake keys take effect at once for both directions. A first handshake makes
			// pendingContext current, and a renegotiation copies it into the existing context.
			bool aq = currentContext == null;
			if (aq) {
				currentContext = pendingContext;
			} else {
				currentContext.p(pendingContext);
			}
		}

		/// <summary>
		/// Client-side ServerHello, allowed only in state 0. The server's version must be enabled
		/// here, or the handshake ends.
		/// </summary>
		private void HandleServerHello(ByteBuffer2 l, int q) {
			Log("ServerHello message received");
			bool v = state == 0;
			if (!v) {
				UnexpectedMessage("ServerHello");
			}
			short w = l.D();
			v = IsVersionEnabled(w);
			if (!v) {
				throw new ExceptionFormatter(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
			}
			q -= 2;
			pendingContext.cpa = l.qf(32);
			DumpHexLog("ServerRandom", pendingContext.cpa);
			q -= 32;
			pendingContext.cox = w;
			byte[] x = null;
			isTls13 = SessionContext.e(w);
			// In TLS 1.3 the version and suite must be among those offered, and the server's
			// key_share must match one of the generated key shares by group.
			if (isTls13) {
				bool ab = false;
				for (int ac = 0; ac < offeredVersions.GetCount(); ac++) {
					if (w == (int)offeredVersions.GetItem(ac)) {
						ab = true;
						break;
					}
				}
				if (!ab) {
					FatalAlert(70, "Invalid version.");
				}
				short ad = l.D();
				q -= 2;
				bool ae = false;
				for (int ac = 0; ac < offeredCipherSuites.GetCount(); ac++) {
					if (ad == (int)offeredCipherSuites.GetItem(ac)) {
						ae = true;
						break;
					}
				}
				if (!ae) {
					FatalAlert(47, "cipher suite invalid.");
				}
				pendingContext.cpe.SelectCipher(ad);
				pendingContext.Q.SelectCipher(ad);
				v = q > 0;
				if (v) {
					int af = l.D();
					short ag = 0;
					short ah = 0;
					byte[] ai = null;
					// Walks the extensions by type and length. key_share may appear once,
					// pre_shared_key is refused, and anything else ends the handshake.
					while (af > 0) {
						int aj = l.D();
						int ak = l.D();
						switch (aj) {
						case 40:
							v = pendingContext.cpd != null;
							if (v) {
								FatalAlert(47, "The server sends more than one server_share entry.");
							}
							ag = l.D();
							ah = l.D();
							ai = l.qf(ah);
							DumpHexLog("group_key", ai);
							for (int ac = 0; ac < offeredKeyShares.GetCount(); ac++) {
								KeyExchangeContext bj = (KeyExchangeContext)offeredKeyShares.GetItem(ac);
								if (bj.K() == ag) {
									pendingContext.cpd = bj;
									break;
								}
							}
							v = pendingContext.cpd != null;
							if (!v) {
								FatalAlert(47, "No matched group found.");
							}
							break;
						case 41:
							l.D();
							FatalAlert(47, "Not supported EXT_PRE_SHARED_KEY.");
							break;
						default:
							FatalAlert(47, "Invalid server extension, only accept EXT_KEY_SHARE and EXT_PRE_SHARED_KEY");
							break;
						}
						af -= 4 + ak;
					}
					DumpHexLog("group_key", ai);
					// The server's public share completes the key exchange, and handshake keys are
					// derived at once so the encrypted messages that follow can be read.
					pendingContext.cpd.r(ai);
					DeriveHandshakeKeys();
				}
				state = 30;
			} else {
				// A client that could do TLS 1.3 but got an older version checks whether the end
				// of the server random holds the downgrade marker. A full match means the server
				// could do 1.3, so the handshake is aborted.
				v = HasTls13Enabled();
				if (v) {
					// downgrade protection marker in the server random
					byte[] bm;
					string bn;
					if (w == 771) {
						bm = TlsConstants.Au;
						bn = "tls 1.2 downgrade attack detected.";
					} else {
						bm = TlsConstants.Af;
						bn = "tls 1.1 downgrade attack detected.";
					}
					if (bm != null) {
						int bo = pendingContext.cpa.Length - bm.Length;
						int ac;
						for (ac = bm.Length - 1; ac >= 0; ac--) {
							if (bm[ac] != pendingContext.cpa[bo + ac]) {
								break;
							}
						}
						if (ac < 0) {
							FatalAlert(47, bn);
						}
					}
				}
				// In TLS 1.2 and earlier, the session id, suite and compression method follow the
				// random. q counts the bytes left so extensions are read only if present.
				x = l.qf(l.p());
				q -= x.Length + 1;
				int bq = l.D();		// cipher suite
				byte br = l.p();	// compression method
				q -= 3;
				pendingContext.coy = x;
				pendingContext.cpe.SelectCipher(bq);
				pendingContext.cpe.SetSequence(br);
				pendingContext.Q.SelectCipher(bq);
				pendingContext.Q.SetSequence(br);
				pendingContext.e();
				if (q > 0) {
					int bu = l.D();
					this.ParseServerHelloExtensions(l, bu);
				}
				Log(DescribeTlsVersion(pendingContext.cox));
				Log("Selected " + pendingContext.cpe.Cipher + " cipher suite");
				state = 1;
				resumingSession = false;
				// A non-empty session id equal to the stored one means the server resumed. Keys
				// come from the cached master secret and the server's Finished is expected next
				// (state 8).
				v = this.sessionInfo != null && x.Length > 0;
				if (v) {
					v = this.sessionInfo.DataEquals(x);
					if (v) {
						// the server resumes the previous session
						state = 8;
						DeriveKeyBlock(pendingContext);
						if (currentContext == null) {
							currentContext = pendingContext;
						} else {
							currentContext.p(pendingContext);
						}
						resumingSession = true;
						Log("Resuming previous SSL session.");
					}
				}
			}
		}

		/// <summary>
		/// Reads ServerHello extensions until their total length is used. ALPN (16) holds a list
		/// length followed by length-prefixed protocol names, and every other extension is skipped
		/// by its length.
		/// </summary>
		private void ParseServerHelloExtensions(ByteBuffer2 l, int q) {
			while (q > 0) {
				int v = l.D();
				int w = l.D();
				if (v == 16) {
					// application layer protocol negotiation
					int aa = l.D();
					while (aa > 0) {
						int ac = l.p();
						bool ad = negotiatedExtensions.Length > 0;
						if (ad) {
							negotiatedExtensions += ",";
						}
						negotiatedExtensions = Utf8Encoder.xa(l.qf(ac));
						aa -= ac + 1;
					}
				} else {
					l.qf(w);
				}
				q -= 4 + w;
			}
		}

		/// <summary>
		/// Handles the peer's certificate chain. In TLS 1.3 it comes after EncryptedExtensions or a
		/// CertificateRequest; a TLS 1.2 client receives it after ServerHello and a server after
		/// requesting it.
		/// </summary>
		private void HandleCertificate(ByteBuffer2 l, int q) {
			Log("Certificate message received");
			bool v;
			if (isTls13) {
				v = state == 3 || state == 31;
				if (!v) {
					UnexpectedMessage("Certificate");
				}
			} else {
				v = isClient ? state == 1 : state == 3;
				if (!v) {
					UnexpectedMessage("Certificate");
				}
			}
			if (isTls13) {
				// certificate request context
				int ab = l.p();
				l.qf(ab);
			}
			ObjectList ad = new ObjectList();
			// The chain has a 3-byte total length and a 3-byte length per certificate. In TLS 1.3
			// each certificate is followed by its own extension block, whose size is checked.
			int ae = l.V();
			int af = 0;
			while (af < ae) {
				int ag = l.V();
				af += 3;
				if (ag > 0) {
					byte[] ah = l.qf(ag);
					ad.Add(ah);
					af += ag;
					if (isTls13) {
						int ai = l.D();
						af += 2;
						if (ai > 0) {
							ObjectList aj = new ObjectList();
							ObjectList ak = new ObjectList();
							int bx2 = ReadItemList(l, 2, 2, 2, aj, ak);
							af += bx2;
							if (ai != bx2) {
								FatalAlert(50, "invalid contentLen");
							}
						}
					}
					// Reading stops after the first certificate unless IsSessionResumed is true.
					v = IsSessionResumed();
					if (!v) {
						break;
					}
				}
			}
			v = ad.GetCount() > 0;
			if (v) {
				// The first certificate, the leaf, becomes the peer certificate used for
				// signatures.
				pendingContext.cpb = new Certificate((byte[])ad.GetItem(0));
			}
			v = pendingContext.cpb == null && !isClient && requireClientCert;
			if (v) {
				throw new ExceptionFormatter(276, "Client did not send any certificates and SSLAuthenticateClients is true");
			}
			VerifyCertificate(pendingContext.cpb, ad);
			// A TLS 1.2 client stays in state 1 so that ServerKeyExchange can follow. Other cases
			// move to state 4 and expect CertificateVerify.
			bool ay = isClient && !isTls13;
			if (!ay) {
				state = 4;
			}
		}

		/// <summary>
		/// Checks the peer's signature over the transcript so far, using the peer certificate's
		/// key. It moves to state 8 on success and throws on failure.
		/// </summary>
		private void HandleCertificateVerify(ByteBuffer2 l, int q) {
			Log("CertificateVerify message received");
			bool v = state == 4;
			if (!v) {
				UnexpectedMessage("CertificateVerify");
			}
			bool aa = pendingContext.c() || pendingContext.I();
			if (aa) {
				pendingContext.cpk = l.D();
			}
			byte[] w = l.qf(l.D());
			DumpHexLog("signature", w);
			byte[] ab = GetHandshakeMessages();
			DumpHexLog("data for h2 : hsMessages", ab);
			// The hash depends on the certificate kind reported by TW() and on the context's d
			// value. For kind 1 it is MD5SHA1, SHA256 or SHA384; otherwise SHA1.
			aa = pendingContext.cpb.TW() == 1;
			string ac = aa ? "MD5SHA1" : "SHA1";
			if (aa && pendingContext.d == 1) {
				ac = "SHA256";
			}
			if (aa && pendingContext.d == 2) {
				ac = "SHA384";
			}
			byte[] ad = null;
			if (pendingContext.p()) {
				ad = this.ComputeSsl3Hash(null, pendingContext.coz, ab);
			} else {
				if (pendingContext.I()) {
					ac = TlsConstants.r(pendingContext.cpk);
					ad = pendingContext.K(ab, false);
				} else {
					ad = pendingContext.cpb.TW() == 1 ? pendingContext.K(ab) : CryptoHelper.B("SHA1").ComputeHash(ab);
				}
				DumpHexLog("toVerify", ad);
			}
			aa = pendingContext.y(ad, w, ac);
			if (!aa) {
				Log("Could not validate client certificate verify message");
				throw new ExceptionFormatter(276, "Could not verify certificate verify signature");
			}
			state = 8;
		}

		/// <summary>
		/// Picks the parser from the suite's key exchange kind: 1 and 2 carry RSA parameters,
		/// everything else DH parameters.
		/// </summary>
		private void HandleServerKeyExchange(ByteBuffer2 l, int q) {
			Log("ServerKeyExchange message received");
			bool v = state == 1;
			if (!v) {
				UnexpectedMessage("ServerKeyExchange");
			}
			switch (pendingContext.cpe.Cipher.L()) {
			case 1:
			case 2:
				HandleRsaServerKeyExchange(l, q);
				break;
			default:
				HandleDhServerKeyExchange(l, q);
				break;
			}
		}

		/// <summary>
		/// TLS 1.3 CertificateRequest, valid only after EncryptedExtensions (state 31). The request
		/// context is kept so the client's Certificate can echo it.
		/// </summary>
		private void HandleCertificateRequest(ByteBuffer2 l, int q) {
			Log("CertificateRequest message received");
			bool v = state == 31;
			if (!v) {
				UnexpectedMessage("CertificateRequest");
			}
			byte w = l.p();
			q--;
			pendingContext.cpl = l.qf(w);	// certificate request context
			q -= w;
			ObjectList aa = new ObjectList();
			int ab = ReadIntList(l, 2, 2, aa);
			q -= ab;
			int ac = 0;
			string[] ad = Utf8Encoder.N(sigAlgPreference, ",", true, false);
			ObjectList ae = new ObjectList();
			for (int af = 0; af < ad.Length; af++) {
				ae.Add(TlsConstants.t(ad[af]));
			}
			// The scheme kept is the last one in the server's list that sigAlgPreference also
			// names, because only the inner loop stops on a match. For example, if the server
			// lists A then B and both are preferred, B is used.
			for (int af = 0; af < aa.GetCount(); af++) {
				int ag = (int)aa.GetItem(af);
				for (int ah = 0; ah < ae.GetCount(); ah++) {
					if (ag == (int)ae.GetItem(ah)) {
						ac = ag;
						break;
					}
				}
			}
			if (ac == 0) {
				FatalAlert(109, "No matched signature scheme.");
			}
			pendingContext.cpm = ac;
			// The optional tails, an untyped list and an extension list, are skipped. Any bytes
			// still left mean the length was wrong.
			if (q > 0) {
				ObjectList ai = new ObjectList();
				ObjectList aj = new ObjectList();
				ab = ReadItemList(l, 2, 0, 2, ai, aj);
				q -= ab;
			}
			if (q > 0) {
				ObjectList ak = new ObjectList();
				ObjectList aq = new ObjectList();
				ab = ReadItemList(l, 2, 2, 2, ak, aq);
				q -= ab;
			}
			if (q > 0) {
				FatalAlert(50, "Invalid ServerCertRequest size.");
			}
			state = 3;
			pendingContext.w = true;	// the server asked for a client certificate
		}

		/// <summary>
		/// In TLS 1.2 and earlier the certificate types are skipped by their count byte. Setting
		/// the w flag makes HandleServerHelloDone send Certificate and CertificateVerify.
		/// </summary>
		private void HandleLegacyCertificateRequest(ByteBuffer2 l, int q) {
			Log("CertificateRequest message received");
			bool v = state == 1;
			if (!v) {
				UnexpectedMessage("CertificateRequest");
			}
			int w = l.p() & 65535;	// certificate types
			for (int ab = 0; ab < w; ab++) {
				l.p();
			}
			// the list of authorities is skipped
			int ac = l.D();
			l.qf(ac);
			pendingContext.w = true;
		}

		/// <summary>
		/// DH parameters are three length-prefixed values: prime, generator and server public
		/// value. The start offset is kept so the signed bytes can be taken as the exact span read.
		/// </summary>
		private void HandleDhServerKeyExchange(ByteBuffer2 l, int q) {
			KeyExchangeContext w = KeyExchangeContext.t();
			int aa = l.O();
			w.A(l.qf(l.D()));
			w.c(l.qf(l.D()));
			w.r(l.qf(l.D()));
			// A prime shorter than 1024 bits gets alert 47, unless allowRenegotiation is set. For
			// example, a 128-byte prime is 1024 bits and passes.
			bool v = this.allowRenegotiation || !(w.V().Length * 8 < 1024);
			if (!v) {
				SendAlert(2, 47);
				throw new ExceptionFormatter(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
			}
			int ab = l.O();
			int ac = ab - aa;
			byte[] ad = l.O(aa, ac);
			// Anonymous suites, where MT() is true, carry no signature.
			v = pendingContext.cpe.Cipher.MT();
			if (!v) {
				string ae = pendingContext.cpe.Cipher.MM() ? "MD5SHA1" : "SHA1";
				v = pendingContext.c();
				if (v) {
					int af = l.D();
					v = pendingContext.cpe.Cipher.MM();
					if (v) {
						ae = "SHA256";
						if (pendingContext.d == 2) {
							ae = "SHA384";
						}
					}
					// Scheme 513 is the byte pair 2,1, which BuildSignatureAlgorithms produces for
					// "sha1-rsa", so SHA1 is forced.
					if (af == 513) {
						ae = "SHA1";
					}
				}
				VerifyKeyExchangeSignature(ad, l, ae);
			}
			pendingContext.cpd = w;
		}

		/// <summary>
		/// Ephemeral RSA parameters are modulus and exponent. They are always signed, using the
		/// same hash rules as the DH case.
		/// </summary>
		private void HandleRsaServerKeyExchange(ByteBuffer2 l, int q) {
			RSAParameters w = new RSAParameters();
			int aa = l.O();
			w.Modulus = l.qf(l.D());
			w.Exponent = l.qf(l.D());
			int ab = l.O();
			byte[] ac = l.O(aa, ab - aa);
			string ad = pendingContext.cpe.Cipher.MM() ? "MD5SHA1" : "SHA1";
			bool v = pendingContext.c();
			if (v) {
				int ae = l.D();
				v = pendingContext.cpe.Cipher.MM();
				if (v) {
					ad = "SHA256";
					if (pendingContext.d == 2) {
						ad = "SHA384";
					}
				}
				if (ae == 513) {
					ad = "SHA1";
				}
			}
			VerifyKeyExchangeSignature(ac, l, ad);
			pendingContext.f(w);
		}

		/// <summary>
		/// In TLS 1.2 and earlier the client's whole reply goes out as one batch in the order the
		/// transcript needs: optional Certificate, ClientKeyExchange, optional CertificateVerify,
		/// ChangeCipherSpec, Finished.
		/// </summary>
		private void HandleServerHelloDone(int l) {
			Log("ServerHelloDone message received");
			state = 8;
			this.BeginBatch();
			try {
				bool q = pendingContext.w;
				if (q) {
					SendCertificate();
				}
				SendClientKeyExchange();
				q = pendingContext.w;
				if (q) {
					SendCertificateVerify();
				}
				SendChangeCipherSpec();
				SendFinished(pendingContext);
			} finally {
				this.FlushBatch();
			}
		}

		/// <summary>
		/// Valid only in state 8. The peer's verify data is compared with our own value computed
		/// for the peer's side, the false argument, over the transcript before this message.
		/// </summary>
		private void HandleFinished(ByteBuffer2 l, int q) {
			bool aa = state == 8;
			if (!aa) {
				UnexpectedMessage("Finished");
			}
			byte[] v = l.qf(q);
			DumpHexLog("theirVerify", v);
			byte[] w = currentContext.h(false);
			DumpHexLog("label", w);
			byte[] ab = ComputeFinished(currentContext, w, false);
			DumpHexLog("ourVerify", ab);
			aa = Utf8Encoder.FU(ab, v);
			if (!aa) {
				SendAlert(2, 40);
				throw new ExceptionFormatter(286, "Could not verify the Finished message received");
			}
			Log("Finished message received and verified successfully");
		}

		/// <summary>
		/// A server accepts ClientKeyExchange in state 8, or in state 4 after a client certificate.
		/// </summary>
		private void HandleClientKeyExchange(ByteBuffer2 l, int q) {
			bool v = state == 8 || state == 4;
			if (!v) {
				UnexpectedMessage("ClientKeyExchange");
			}
			switch (pendingContext.cpe.Cipher.L()) {
			case 1:
			case 2:
				HandleRsaClientKeyExchange(l, q);
				break;
			default:
				HandleDhClientKeyExchange(l, q);
				break;
			}
		}

		/// <summary>
		/// TLS adds a 2-byte length before the encrypted pre-master secret, while SSL 3.0 uses the
		/// whole body.
		/// </summary>
		private void HandleRsaClientKeyExchange(ByteBuffer2 l, int q) {
			Log("ClientKeyExchange message with rsa encrypted pre-master-secret received");
			int v = q;
			bool w = pendingContext.y();
			if (w) {
				v = l.D();
			}
			byte[] aa = l.qf(v);
			byte[] ab = pendingContext.U(aa);
			// the decrypted pre-master secret starts with the client version
			short ac = (byte)(pendingContext.i >> 8);
			short ad = (byte)(pendingContext.i & 255);
			// When the decrypted secret does not start with the version the client offered, a
			// random 48-byte secret is used instead of reporting an error. The handshake then
			// fails at the Finished check rather than here.
			w = ab[0] == ac && ab[1] == ad;
			if (!w) {
				ab = CryptoHelper.h(48);
				Log("Failed to decrypt Client RSA pre-master-secret, generating new random one");
			}
			// The master secret is derived before the pre-master secret is zeroed.
			SetMasterSecret(ab);
			ClearBytes(ab);
		}

		private void HandleDhClientKeyExchange(ByteBuffer2 l, int q) {
			Log("ClientKeyExchange with client's diffie-hellman public key received");
			byte[] v = l.qf(l.D());
			// An empty public value would mean fixed DH from a certificate, which is refused
			// either way; only the error message differs.
			bool w = v.Length != 0;
			if (w) {
				pendingContext.cpd.r(v);
			} else {
				w = pendingContext.cpb != null;
				if (!w) {
					throw new ExceptionFormatter(276, "Client has no certificate and didn't provide DH keys");
				}
				throw new ExceptionFormatter(278, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
			}
			byte[] aa = pendingContext.cpd.J();
			SetMasterSecret(SessionContext.J(aa));
			ClearBytes(aa);
		}

		/// <summary>
		/// Logs the negotiated parameters, marks the session negotiated (state 10), drops the
		/// transcript and signals success to the listener and stream.
		/// </summary>
		private void CompleteNegotiation() {
			string l = "Negotiated SSL parameters:";
			l += " Protocol: ";
			switch (currentContext.cox) {
			case 768:
				l += "SSL3";
				break;
			case 769:
				l += "TLS1";
				break;
			case 770:
				l += "TLS1.1";
				break;
			case 771:
				l += "TLS1.2";
				break;
			}
			CipherContext v = currentContext.cpe.Cipher;
			l = l + " Cipher: " + v.c() + " Cipher strength: " + (v.r() * 8);
			bool w = v.TN();
			if (!w) {
				l += " Hash: " + v.Tf();
				l += " Hash Strength: " + Utf8Encoder.Fj(v.p(), 4);
			}
			l += " Key exchange: " + v.f();
			l += " Key exchange strength: " + currentContext.D();
			Log(l);
			handshakeMessages = null;
			state = 10;
			currentContext.S = false;
			this.EndSession((ExceptionFormatter)null);
		}

		/// <summary>
		/// Sends unexpected_message (alert 10) and always throws, so a handler never goes on in the
		/// wrong state.
		/// </summary>
		private void UnexpectedMessage(string l) {
			SendAlert(2, 10);
			Log("Unexpected " + l + " message received from peer. Aborting.");
			throw new ExceptionFormatter(276, l);
		}

		/// <summary>
		/// The SSL 2.0-format hello is used only when SSL 3.0 is enabled and TLS 1.3 is not.
		/// </summary>
		private void StartClientHandshake() {
			bool l = !HasSslv3Enabled() || HasTls13Enabled();
			if (l) {
				SendClientHello();
			} else {
				SendSsl2ClientHello();
			}
		}

		/// <summary>
		/// Builds an SSL 2.0-format client hello. Its 2-byte length placeholder is filled last,
		/// once the size is known.
		/// </summary>
		private void SendSsl2ClientHello() {
			state = 0;
			this.partialHandshake = null;
			handshakeMessages = new ByteBuffer2();
			pendingContext = CreateContext();
			ByteBuffer2 l = new ByteBuffer2();
			// room for the length bytes
			l.J(0);
			l.D((byte)1);
			pendingContext.i = GetHighestVersion();
			l.z(pendingContext.i);
			Log(DescribeEnabledVersions());
			int[] q = CipherContext.L(cipherFilter, (int)pendingContext.i, this.allowRenegotiation, protocolFlags);
			byte[] v = pendingContext.coy;
			int w, aa;
			if (v == null) {
				v = SessionBase.EmptyBytes;
			}
			// each suite takes 3 bytes
			l.J(q.Length * 3);
			l.J(v.Length);
			l.J(16);
			for (w = 0; w < q.Length; w++) {
				l.qG(q[w]);
			}
			Log(DescribeCipherSuites(q));
			l.s(v);
			// The 16-byte challenge is the second half of the client random. The first half is
			// zeroed so the random matches the right-aligned challenge a server builds.
			for (w = 0; w < 16; w++) {
				pendingContext.C[w] = 0;
			}
			l.D(pendingContext.C, 16, 16);
			// The length excludes the 2-byte header and gets the high bit set. For example, a
			// 40-byte body gives 32808.
			aa = l.W() - 2;
			aa = (aa & 32767) | 32768;
			l.s(0, (long)aa);
			// the hello is logged without its length bytes
			handshakeMessages.D(l.A(), 2, l.W() - 2);
			WriteRecord(l);
			Log("ClientHello (SSL2) message sent");
		}

		/// <summary>
		/// Builds and sends a TLS ClientHello. It is also used for renegotiation and after a
		/// HelloRetryRequest.
		/// </summary>
		private void SendClientHello() {
			state = 0;
			this.partialHandshake = null;
			// After a HelloRetryRequest, a TLS 1.3 client keeps its transcript and context so the
			// second hello follows the first in the hash.
			bool aa = handshakeMessages != null && HasTls13Enabled() && (pendingContext == null || pendingContext.S);
			if (!aa) {
				handshakeMessages = new ByteBuffer2();
				pendingContext = CreateContext();
			}
			ByteBuffer2 l = this.NewHandshake(1);
			// The legacy version field never goes above TLS 1.2 (GetHighestVersion). TLS 1.3 is
			// offered only through supported_versions.
			pendingContext.i = GetHighestVersion();
			pendingContext.cox = pendingContext.i;
			l.z(pendingContext.i);
			l.s(pendingContext.C);
			Log(DescribeEnabledVersions());
			aa = pendingContext.coy != null;
			if (aa) {
				l.B(pendingContext.coy.Length);
				l.s(pendingContext.coy);
			} else {
				l.B(0);
			}
			string ac = cipherFilter;
			int ad;
			// With TLS 1.3 enabled, the suite list is built for version 772 so that TLS 1.3 suites
			// are included.
			if (!HasTls13Enabled()) {
				ad = pendingContext.i;
			} else {
				ad = 772;
			}
			int[] q = CipherContext.L(ac, ad, this.allowRenegotiation, protocolFlags);
			l.J(q.Length * 2);
			offeredCipherSuites.Clear();
			for (int x = 0; x < q.Length; x++) {
				l.J(q[x]);
				offeredCipherSuites.Add(q[x]);
			}
			Log(DescribeCipherSuites(q));
			// only the null compression method
			l.B(1);
			l.B(0);
			ByteBuffer2 v = BuildClientExtensions();
			aa = v.W() > 0;
			if (aa) {
				l.J(v.W());
				l.s(v.B());
			}
			DumpHexLog("ClientHello", l.B());
			this.SendHandshake(l);
			Log("ClientHello message sent");
		}

		/// <summary>
		/// Writes an extension whose inner data has its own 1- or 2-byte length, so the outer
		/// length is the data plus w. For example, 8 bytes of versions with w = 1 give an outer
		/// length of 9.
		/// </summary>
		private void AddExtension(ByteBuffer2 l, int q, byte[] v, int w) {
			l.J(q);
			l.J(v.Length + w);
			bool aa = w == 1;
			if (aa) {
				l.B(v.Length);
			} else {
				l.J(v.Length);
			}
			l.s(v);
		}

		/// <summary>
		/// Builds the ClientHello extension block. TLS 1.3 adds supported_versions,
		/// supported_groups, key_share and psk_key_exchange_modes, then server_name, signature
		/// algorithms and ALPN follow.
		/// </summary>
		private ByteBuffer2 BuildClientExtensions() {
			ByteBuffer2 l = new ByteBuffer2();
			ByteBuffer2 x;
			bool au = HasTls13Enabled();
			if (au) {
				ByteBuffer2 w = new ByteBuffer2();
				offeredVersions.Clear();
				// Versions are listed highest first, so the server sees the preferred ones at the
				// front. They are also kept for the ServerHello check.
				w.J(32533);
				offeredVersions.Add(32533);
				w.J(32532);
				offeredVersions.Add(32532);
				w.J(32531);
				offeredVersions.Add(32531);
				w.J(32530);
				offeredVersions.Add(32530);
				if (HasTls12Enabled()) {
					w.J(771);
					offeredVersions.Add(771);
				}
				if (HasTls11Enabled()) {
					w.J(770);
					offeredVersions.Add(770);
				}
				if (HasTls10Enabled()) {
					w.J(769);
					offeredVersions.Add(769);
				}
				if (HasSslv3Enabled()) {
					w.J(768);
					offeredVersions.Add(768);
				}
				AddExtension(l, 43, w.B(), 1); // supported_versions
				x = new ByteBuffer2();
				ByteBuffer2 y = new ByteBuffer2();
				string[] z = Utf8Encoder.N("ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
				offeredKeyShares.Clear();
				offeredGroups.Clear();
				for (int aa = 0; aa < z.Length; aa++) {
					string ab = z[aa];
					int ac = TlsConstants.W(ab);
					offeredGroups.Add(ac);
					x.J(ac);
					// A key share is generated for each group whose name appears in
					// groupPreference. After a retry only the group the server asked for gets one,
					// and the loop stops there.
					bool ad = groupPreference.Contains(ab);
					if (pendingContext.S) {
						// after a retry request only the requested group gets a key share
						ad = ac == pendingContext.cpn;
					}
					if (ad) {
						KeyExchangeContext af = KeyExchangeContext.t();
						af.W(false, ac, true);
						offeredKeyShares.Add(af);
						y.J(ac);
						byte[] ag = af.N();
						y.J(ag.Length);
						y.s(ag);
						if (pendingContext.S) {
							break;
						}
					}
				}
				AddExtension(l, 10, x.B(), 2); // supported_groups
				AddExtension(l, 40, y.B(), 2); // key_share
				x = new ByteBuffer2();
				// The only key exchange mode offered has value 1.
				x.B(1);
				AddExtension(l, 45, x.B(), 1); // psk_key_exchange_modes
			}
			// IsIpAddress is true only for a non-empty host name, so server_name is never sent for
			// literal IP addresses.
			au = IsIpAddress(serverName);
			if (au) {
				// server_name
				byte[] aj = Utf8Encoder.xt(serverName);
				l.J(0);
				// The extension length is the name plus 5 (list length, type byte, name length).
				// The list length is the name plus 3, and type 0 marks a host name.
				l.J(aj.Length + 1 + 2 + 2);
				l.J(aj.Length + 1 + 2);
				l.B(0);
				l.J(aj.Length);
				l.s(aj);
			}
			au = HasTls13Enabled();
			if (au) {
				x = new ByteBuffer2();
				string[] aj = Utf8Encoder.N(sigAlgPreference, ",", true, false);
				for (int aa = 0; aa < aj.Length; aa++) {
					x.J(TlsConstants.t(aj[aa]));
				}
				AddExtension(l, 13, x.B(), 2); // signature_algorithms
			} else if (HasTls12Enabled() && !Utf8Encoder.xP(signatureAlgorithms)) {
				byte[] al = BuildSignatureAlgorithms(signatureAlgorithms);
				int am = al.Length;
				if (am > 0) {
					l.J(13);
					l.J(am + 2);
					l.J(am);
					l.s(al);
				}
			}
			bool ak = Utf8Encoder.xP(alpnProtocols);
			if (!ak) {
				string[] aj = Utf8Encoder.FF(alpnProtocols, ",");
				int am = aj.Length;
				if (am > 0) {
					x = new ByteBuffer2();
					for (int ao = 0; ao < am; ao++) {
						// Names longer than 255 bytes cannot fit a 1-byte length and are left out.
						if (aj[ao].Length <= 255) {
							x.D((byte)(aj[ao].Length & 255));
							x.s(Utf8Encoder.xQ(aj[ao]));
						}
					}
					byte[] ap = x.B();
					l.J(16);
					l.J(ap.Length + 2);
					l.J(ap.Length);
					l.s(ap);
				}
			}
			return l;
		}

		/// <summary>
		/// Writes ServerHello: version, server random and, before TLS 1.3, the session id, then the
		/// suite. TLS 1.3 follows with the server's key_share extension; earlier versions with the
		/// compression method.
		/// </summary>
		private void SendServerHello(SessionContext l) {
			ByteBuffer2 q = this.NewHandshake(2);
			q.z(l.cox);
			q.s(l.cpa);
			bool ac = isTls13;
			if (!ac) {
				q.B(l.coy.Length);
				q.s(l.coy);
			}
			q.J(l.cpe.Cipher.MJ());
			if (isTls13) {
				ByteBuffer2 v = new ByteBuffer2();
				v.J(40); // key_share
				ByteBuffer2 w = new ByteBuffer2();
				w.J(l.cpd.K());
				byte[] x = l.cpd.N();
				w.J(x.Length);
				w.s(x);
				v.J(w.W());
				v.s(w.B());
				q.J(v.W());
				q.s(v.B());
			} else {
				q.B(l.cpe.GetSequence());
			}
			this.SendHandshake(q);
			Log("ServerHello message sent");
		}

		private void SendServerHelloDone() {
			ByteBuffer2 l = this.NewHandshake(14);
			this.SendHandshake(l);
			Log("ServerHelloDone message sent");
		}

		/// <summary>
		/// Requests a client certificate with two certificate types, 1 and 2. Signature pairs are
		/// added when c() holds, then a list of trusted authority names.
		/// </summary>
		private void SendCertificateRequest() {
			ByteBuffer2 l = this.NewHandshake(13);
			l.B(2);	// two certificate types
			l.B(1);
			l.B(2);
			bool ac = pendingContext.c();
			if (ac) {
				byte[] q = BuildSignatureAlgorithms("sha256-rsa,sha1-dsa");
				l.J(q.Length);
				l.s(q);
			}
			TlsSession.TrustChainVerifier v = new TlsSession.TrustChainVerifier();
			ObjectList w = v.GetTrustedAuthorities();
			int aa = l.O();
			l.J(0);
			int ab = 0;
			for (int ad = 0; ad < w.GetCount(); ad++) {
				byte[] ae = (byte[])w.GetItem(ad);
				// Names that would push the message past 16384 bytes are left out.
				ac = l.O() + ae.Length + 2 <= 16384;
				if (!ac) {
					Log("CA certificates list exceeds 16K. The list will be truncated.");
					break;
				}
				l.J(ae.Length);
				l.s(ae);
				ab += ae.Length + 2;
			}
			// The 2-byte authorities length was written as 0 first and is filled in now that the
			// total is known.
			l.s(aa, (long)ab); // length of the authorities list
			this.SendHandshake(l);
			state = 3;
			Log("CertificateRequest message sent");
		}

		/// <summary>
		/// The ChangeCipherSpec record is sent before switching, so it still goes out under the old
		/// keys. Only the write direction switches here.
		/// </summary>
		private void SendChangeCipherSpec() {
			ByteBuffer2 v = new ByteBuffer2();
			v.B(1);
			SendRecord((byte)20, pendingContext.cox, v);
			// A client keeps the session for resumption, keyed by server name; a server puts it in
			// the session store.
			if (isClient) {
				this.sessionInfo = pendingContext.V();
				this.sessionInfo.SetKey(serverName);
			} else {
				StoreSession(pendingContext.V());
			}
			bool aa = isClient && currentContext != null;
			if (!aa) {
				currentContext = pendingContext;
			}
			currentContext.Q = pendingContext.Q;
			currentContext.Q.Reset();
			Log("ChangeCipherSpec message sent. Switching write context");
		}

		/// <summary>
		/// Sends our verify data, computed for our own side with the true argument, over the
		/// transcript so far.
		/// </summary>
		private void SendFinished(SessionContext l) {
			byte[] q = l.h(true);
			ByteBuffer2 v = this.NewHandshake(20);
			v.s(ComputeFinished(l, q, true));
			this.SendHandshake(v);
			Log("Finished message sent");
		}

		/// <summary>
		/// Switches both directions from TLS 1.3 handshake keys to the application keys stored by
		/// DeriveTrafficKeys. It must run after the Finished exchange, which still uses handshake
		/// keys.
		/// </summary>
		private void ApplyTrafficKeys(SessionContext l) {
			l.cpe.SelectCipher(l.cpe.Cipher.MJ());
			l.Q.SelectCipher(l.Q.Cipher.MJ());
			l.V(l.cpg, l.cph);
			l.x(l.cpi, l.cpj);
			l.I(l.cph, l.cpj);
			l.cpe.Reset();
			l.Q.Reset();
		}

		/// <summary>
		/// Sends level then description. The version comes from the pending context when there is
		/// one, otherwise from the current one.
		/// </summary>
		private void SendAlert(int l, int q) {
			ByteBuffer2 v = new ByteBuffer2(2);
			v.B(l);
			v.B(q);
			short w = pendingContext != null ? pendingContext.cox : currentContext.cox;
			SendRecord((byte)21, w, v);
		}

		private byte[] GetHandshakeMessages() {
			byte[] l = handshakeMessages.B();
			return l;
		}

		/// <summary>
		/// Sends our certificate chain, or an empty list (3-byte zero length) when no certificate
		/// is set, which is still a valid reply to a request.
		/// </summary>
		private void SendCertificate() {
			ByteBuffer2 v = this.NewHandshake(11);
			bool ad = isTls13;
			if (ad) {
				// In TLS 1.3 the context from the CertificateRequest is echoed, or a zero length
				// when none was given.
				v.B(pendingContext.cpl == null ? 0 : pendingContext.cpl.Length);
				if (pendingContext.cpl != null) {
					v.s(pendingContext.cpl);
				}
			}
			ad = localCertificate == null;
			if (ad) {
				v.qG(0);
			} else {
				ByteBuffer2 q = new ByteBuffer2();
				Certificate[] w = null;
				try {
					w = localCertificate.r();
				} catch (ExceptionFormatter) {
					// If the chain cannot be built, the error is reported and the leaf is sent
					// alone.
					ReportError(279, "Could not get certificate chain for our certificate");
					w = new Certificate[] { localCertificate };
				}
				for (int ad2 = 0; ad2 < w.Length; ad2++) {
					// the root of a longer chain is not sent
					ad = ad2 == w.Length - 1 && ad2 > 0;
					if (ad) {
						break;
					}
					byte[] ab = w[ad2].W();
					ad = ab != null && ab.Length > 0;
					if (ad) {
						q.qG(ab.Length);
						q.s(ab);
						if (isTls13) {
							int ac = 0; // no certificate entry extensions
							q.J(ac);
						}
					}
				}
				v.qG(q.W());
				v.D(q.A(), 0, q.W());
			}
			this.SendHandshake(v);
			Log("Certificate sent to peer");
		}

		/// <summary>
		/// Only suites with key exchange kind 2 (when pendingContext.W() holds) and kinds 5 to 10
		/// send a ServerKeyExchange. Other kinds send nothing.
		/// </summary>
		private void SendServerKeyExchange() {
			int q = pendingContext.cpe.Cipher.L();
			switch (q) {
			case 2:
				bool v = pendingContext.W();
				if (v) {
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
			}
		}

		/// <summary>
		/// Generates a temporary RSA key, keeps it for decrypting the client's pre-master secret,
		/// and signs modulus and exponent.
		/// </summary>
		private void SendRsaServerKeyExchange() {
			RSAParameters v = SessionContext.up();
			byte[] w = SessionContext.J(v.Modulus);
			byte[] aa = SessionContext.J(v.Exponent);
			pendingContext.f(v);
			ByteBuffer2 ab = new ByteBuffer2(w.Length + aa.Length + 4);
			ab.J(w.Length);
			ab.s(w);
			ab.J(aa.Length);
			ab.s(aa);
			byte[] ac = ab.B();
			ByteBuffer2 ad = this.NewHandshake(12);
			ad.s(ac);
			bool ae = pendingContext.cpe.Cipher.MM();
			string af = ae ? "MD5SHA1" : "SHA1";
			bool ag = pendingContext.c();
			if (ag) {
				string ah = "sha1";
				if (ae && pendingContext.d == 1) {
					ah = "sha256";
					af = "SHA256";
				}
				if (ae && pendingContext.d == 2) {
					ah = "sha384";
					af = "SHA384";
				}
				// When c() holds, the hash/signature pair goes in front of the signature, for
				// example "sha256-rsa" as bytes 04 01.
				ad.s(BuildSignatureAlgorithms(ah + (ae ? "-rsa" : "-dsa")));
			}
			byte[] ai = SignKeyExchange(ac, af);
			ad.J(ai.Length);
			ad.s(ai);
			this.SendHandshake(ad);
			Log("ServerKeyExchange message with ephemeral RSA keys sent");
		}

		/// <summary>
		/// Generates DH parameters for the suite and sends prime, generator and public value, each
		/// with a 2-byte length. The object is kept to finish the key exchange when
		/// ClientKeyExchange arrives.
		/// </summary>
		private void SendDhServerKeyExchange() {
			KeyExchangeContext v = KeyExchangeContext.Q();
			v.W(pendingContext.cpe.Cipher.Mc(), cipherSuiteCount, false);
			byte[] w = SessionContext.J(v.V());
			byte[] ab = v.L();
			byte[] ad = SessionContext.J(v.YR());
			ByteBuffer2 ag = new ByteBuffer2(w.Length + ab.Length + ad.Length + 6);
			ag.J(w.Length);
			ag.s(w);
			ag.J(ab.Length);
			ag.s(ab);
			ag.J(ad.Length);
			ag.s(ad);
			byte[] ai = ag.B();
			ByteBuffer2 aj = this.NewHandshake(12);
			aj.s(ai);
			// Anonymous suites send the parameters unsigned.
			bool ak = pendingContext.cpe.Cipher.MT();
			if (!ak) {
				bool ae = pendingContext.cpe.Cipher.MM();
				string af = ae ? "MD5SHA1" : "SHA1";
				bool ao = pendingContext.c();
				if (ao) {
					string ah = "sha1";
					if (ae && pendingContext.d == 1) {
						ah = "sha256";
						af = "SHA256";
					}
					if (ae && pendingContext.d == 2) {
						ah = "sha384";
						af = "SHA384";
					}
					aj.s(BuildSignatureAlgorithms(ah + (ae ? "-rsa" : "-dsa")));
				}
				byte[] ai2 = SignKeyExchange(ai, af);
				aj.J(ai2.Length);
				aj.s(ai2);
			}
			pendingContext.cpd = v;
			this.SendHandshake(aj);
			Log("ServerKeyExchange message with Diffie-Hellman keys sent");
		}

		/// <summary>
		/// The key block is derived right after the master secret, before ChangeCipherSpec and
		/// Finished need the new keys.
		/// </summary>
		private void SendClientKeyExchange() {
			switch (pendingContext.Q.Cipher.L()) {
			case 1:
			case 2:
				SendRsaClientKeyExchange();
				break;
			default:
				SendDhClientKeyExchange();
				break;
			}
			DeriveKeyBlock(pendingContext);
		}

		/// <summary>
		/// The version the client offered fills the first two bytes of the 48-byte pre-master
		/// secret, so the server can check it after decryption.
		/// </summary>
		private void SendRsaClientKeyExchange() {
			byte[] l = CryptoHelper.h(48);
			// the first two bytes carry the client version
			l[0] = (byte)(pendingContext.i >> 8);
			l[1] = (byte)(pendingContext.i & 255);
			SetMasterSecret(l);
			ByteBuffer2 v = this.NewHandshake(16);
			pendingContext.B(l, v);
			this.SendHandshake(v);
			Log("ClientKeyExchange message with encrypted pre-master-secret sent");
			ClearBytes(l);
		}

		/// <summary>
		/// Finishes the DH exchange with the server's parameters and sends our public value with a
		/// 2-byte length.
		/// </summary>
		private void SendDhClientKeyExchange() {
			pendingContext.cpd.A();
			byte[] l = pendingContext.cpd.YR();
			ByteBuffer2 v = this.NewHandshake(16);
			// An odd-length value is taken to hold an extra leading byte. For example, a 257-byte
			// value is sent as 256 bytes.
			bool aa = (l.Length & 1) == 1;
			if (aa) {
				// skip the leading zero byte
				v.J(l.Length - 1);
				v.D(l, 1, l.Length - 1);
			} else {
				v.J(l.Length);
				v.s(l);
			}
			this.SendHandshake(v);
			Log("ClientKeyExchange message with Diffie-Hellman public key sent");
			// The shared secret becomes the master secret through SetMasterSecret, then the raw
			// copy is zeroed.
			byte[] w = pendingContext.cpd.J();
			SetMasterSecret(SessionContext.J(w));
			ClearBytes(w);
		}

		private void SendCertificateVerify() {
			// nothing is sent without a local certificate
			bool q = localCertificate == null;
			if (q) {
				return;
			}
			ByteBuffer2 v = this.NewHandshake(15);
			byte[] w = GetHandshakeMessages();
			DumpHexLog("Calc certificate verify, hsMessages:", w);
			byte[] aa = null;
			bool ab = pendingContext.p();
			if (ab) {
				aa = this.ComputeSsl3Hash(null, pendingContext.coz, w);
			} else if (pendingContext.I()) {
				aa = pendingContext.K(w, true);
			} else {
				// For certificate kind 1 the transcript hash comes from the context; otherwise
				// plain SHA1 is used, matching what HandleCertificateVerify checks.
				aa = pendingContext.v.TW() == 1 ? pendingContext.K(w) : CryptoHelper.B("SHA1").ComputeHash(w);
			}
			DumpHexLog("Calc certificate verify, toVerify:", aa);
			byte[] ad = pendingContext.I(aa);
			DumpHexLog("Calc certificate verify, signature:", ad);
			ab = pendingContext.c();
			if (ab) {
				bool ae = pendingContext.v.TW() == 1;
				string ac = "sha1";
				if (ae && pendingContext.d == 1) {
					ac = "sha256";
				}
				if (ae && pendingContext.d == 2) {
					ac = "sha384";
				}
				// Before the signature comes either the hash/signature byte pair, when c() holds,
				// or the TLS 1.3 scheme chosen earlier (cpm), when I() holds.
				v.s(BuildSignatureAlgorithms(ac + (ae ? "-rsa" : "-dsa")));
			} else {
				ab = pendingContext.I();
				if (ab) {
					v.J(pendingContext.cpm);
				}
			}
			v.J(ad.Length);
			v.s(ad);
			this.SendHandshake(v);
		}

		/// <summary>
		/// Computes Finished verify data over the transcript in one of three ways. SSL 3.0 uses the
		/// MD5/SHA1 construction, TLS 1.3 takes an HMAC of the transcript hash from the side's
		/// CipherContext, and TLS 1.0-1.2 pass master secret, label and transcript hash to
		/// currentContext.D.
		/// </summary>
		private byte[] ComputeFinished(SessionContext l, byte[] q, bool v) {
			byte[] w = l.coz;
			byte[] aa = GetHandshakeMessages();
			DumpHexLog("masterSecret", w);
			DumpHexLog("data for hsMessages", aa);
			byte[] ae;
			bool af = l.p();
			if (af) {
				ae = this.ComputeSsl3Hash(q, w, aa);
			} else if (l.I()) {
				byte[] ab = l.K(aa);
				DumpHexLog("hash", ab);
				CipherContext ac = l.A(v);
				DumpHexLog("cipher hmac base key", ac.Tc());
				ae = ac.D(ab);
			} else {
				byte[] ad = l.K(aa);
				CipherContext ac = l.Q.Cipher;
				if (ac == null) {
					ac = l.cpe.Cipher;
				}
				ae = currentContext.D(w, q, ad, ac.MS());
			}
			return ae;
		}

		/// <summary>
		/// SSL 3.0 hash: an inner hash over messages, optional sender and master secret followed by
		/// one CipherContext constant, then an outer hash over master secret, a second constant and
		/// the inner digest. The MD5 and SHA1 results are joined. A null sender gives the form used
		/// for CertificateVerify.
		/// </summary>
		private byte[] ComputeSsl3Hash(byte[] l, byte[] q, byte[] v) {
			HashAlgorithm w = HashAlgorithm.Create("MD5");
			HashAlgorithm aa = HashAlgorithm.Create("SHA1");
			ByteBuffer2 ab = new ByteBuffer2();
			ab.s(v);
			bool ac = l != null;
			if (ac) {
				ab.s(l);
			}
			ab.s(q);
			byte[] ad = HashThree(w, q, CipherContext.cnp, HashTwo(w, ab.B(), CipherContext.cnn));
			byte[] ae = HashThree(aa, q, CipherContext.cnq, HashTwo(aa, ab.B(), CipherContext.cno));
			byte[] af = TlsConstants.U(ad, ae);
			return af;
		}

		/// <summary>
		/// TLS derives the 48-byte master secret through the context's W function with a label; SSL
		/// 3.0 calls it without one. The choice follows pendingContext.y().
		/// </summary>
		private void SetMasterSecret(byte[] l) {
			DumpHexLog("pre-master-secret", l);
			pendingContext.coz = pendingContext.y() ? ComputeTlsMasterSecret(l) : ComputeSsl3MasterSecret(l);
			DumpHexLog("master-secret", pendingContext.coz);
			Log("Master Secret Key generated");
		}

		/// <summary>
		/// The seed is the label constant followed by client random then server random, and the
		/// output is 48 bytes.
		/// </summary>
		private byte[] ComputeTlsMasterSecret(byte[] l) {
			byte[] v = TlsConstants.D;
			byte[] w = pendingContext.C;
			DumpHexLog("client-random", w);
			byte[] aa = pendingContext.cpa;
			DumpHexLog("server-random", aa);
			byte[] ab = TlsConstants.L(v, w, aa);
			byte[] ac = pendingContext.W(l, ab, 48);
			return ac;
		}

		private byte[] ComputeSsl3MasterSecret(byte[] l) {
			byte[] v = pendingContext.C;
			DumpHexLog("client-random", v);
			byte[] w = pendingContext.cpa;
			DumpHexLog("server-random", w);
			byte[] aa = TlsConstants.U(v, w);
			byte[] ab = pendingContext.W(l, aa, 48);
			return ab;
		}

		/// <summary>
		/// Initialize resets the shared algorithm object, so HashTwo and HashThree can reuse one
		/// instance for both the inner and outer hash.
		/// </summary>
		private byte[] HashTwo(HashAlgorithm l, byte[] q, byte[] v) {
			l.Initialize();
			l.TransformBlock(q, 0, q.Length, q, 0);
			l.TransformFinalBlock(v, 0, v.Length);
			byte[] w = CryptoHelper.c(l);
			return w;
		}

		private byte[] HashThree(HashAlgorithm l, byte[] q, byte[] v, byte[] w) {
			l.Initialize();
			l.TransformBlock(q, 0, q.Length, q, 0);
			l.TransformBlock(v, 0, v.Length, v, 0);
			l.TransformFinalBlock(w, 0, w.Length);
			byte[] aa = CryptoHelper.c(l);
			return aa;
		}

		/// <summary>
		/// Creates fresh parameters for a handshake. The version defaults to 769 until negotiated,
		/// and the local certificate is kept for signing.
		/// </summary>
		private SessionContext CreateContext() {
			SessionContext l = new SessionContext();
			l.cow = isClient;
			l.cox = 769;
			l.v = localCertificate;
			// parameters of an earlier session are carried over
			bool w = currentContext != null;
			if (w) {
				l.coy = currentContext.coy;
				l.cpb = currentContext.cpb;
				l.coz = currentContext.coz;
			}
			// A stored session is reused only when it is valid, checkHostName is set and its key
			// matches the server name.
			w = this.sessionInfo != null && this.sessionInfo.IsValid();
			if (w) {
				w = checkHostName && this.sessionInfo.MatchesKey(serverName);
				if (w) {
					l.coy = this.sessionInfo.GetPayload();
					l.coz = this.sessionInfo.GetTag();
				}
			}
			ByteBuffer2 q = new ByteBuffer2();
			// The random is 4 bytes of time in seconds followed by 28 random bytes, 32 in all. It
			// becomes the client or server random by role.
			q.ql(SystemUtil.GetUnixTimeMilliseconds() / 1000L);	// time of day in seconds
			q.qO(28);		// 28 random bytes
			if (isClient) {
				l.C = q.B();
			} else {
				l.cpa = q.B();
			}
			SessionContext vv = l;
			return vv;
		}

		/// <summary>
		/// Expands the master secret into record keys with server random then client random as
		/// seed. SSL 3.0 uses an empty label.
		/// </summary>
		private void DeriveKeyBlock(SessionContext l) {
			byte[] q = l.coz;
			CipherContext v = l.cpe.Cipher;
			byte[] w = l.p() ? SessionBase.EmptyBytes : TlsConstants.u;
			byte[] aa = TlsConstants.U(l.cpa, l.C);
			byte[] ab;
			ByteBuffer2 ad;
			bool ac = v.TN();
			if (ac) {
				// AEAD needs two keys and two 4-byte implicit IVs. For example, a 16-byte key
				// gives 16+16+4+4 = 40 bytes.
				ab = l.D(q, w, aa, 2 * (v.r() + 4));
				DumpHexLog("Key Block", ab);
				ad = new ByteBuffer2(ab);
				byte[] ae = ad.qf(v.r());
				byte[] af = ad.qf(v.r());
				byte[] ag = ad.qf(4);
				byte[] ah = ad.qf(4);
				l.V(ae, SessionBase.EmptyBytes);
				l.x(af, SessionBase.EmptyBytes);
				l.I(ag, ah);
			} else {
				// Other suites take MAC keys, encryption keys and IVs in that order from a
				// 256-byte block.
				ab = l.D(q, w, aa, 256);
				DumpHexLog("Key Block", ab);
				ad = new ByteBuffer2(ab);
				byte[] ai = ad.qf(v.p());
				DumpHexLog("Client MAC Key", ai);
				byte[] aj = ad.qf(v.p());
				DumpHexLog("Server MAC Key", aj);
				byte[] ae = ad.qf(v.r());
				byte[] af = ad.qf(v.r());
				// When Mc() holds, the keys are expanded again with client random then server
				// random, and the IVs come from a separate expansion with an empty secret.
				ac = v.Mc();
				if (ac) {
					aa = TlsConstants.U(l.C, l.cpa);
					ae = l.D(ae, TlsConstants.com, aa, v.x());
					af = l.D(af, TlsConstants.E, aa, v.x());
					ad = new ByteBuffer2(l.D(SessionBase.EmptyBytes, TlsConstants.con, aa, 2 * v.W()));
				}
				byte[] ag = ad.qf(v.W());
				byte[] ah = ad.qf(v.W());
				DumpHexLog("Client Encryption Key", ae);
				DumpHexLog("Server Encryption Key", af);
				DumpHexLog("Client IV", ag);
				DumpHexLog("server IV", ah);
				l.m(ai, aj);
				l.V(ae, ag);
				l.x(af, ah);
			}
		}

		/// <summary>
		/// A TLS 1.3 version counts as enabled when TLS 1.3 is on and SessionContext.e accepts the
		/// value.
		/// </summary>
		private bool IsVersionEnabled(short l) {
			bool q;
			if (l == 768 && HasSslv3Enabled()) {
				q = true;
			} else if (l == 769 && HasTls10Enabled()) {
				q = true;
			} else if (l == 770 && HasTls11Enabled()) {
				q = true;
			} else if (l == 771 && HasTls12Enabled()) {
				q = true;
			} else if (HasTls13Enabled() && SessionContext.e(l)) {
				q = true;
			} else {
				q = false;
			}
			return q;
		}

		/// <summary>
		/// Checks validity period, trust chain, and for a client the host name and signature
		/// algorithm. The listener may override the result; refusal sends alert 46 and throws.
		/// </summary>
		private bool VerifyCertificate(Certificate l, ObjectList q) {
			uint v = TlsConstants.J;
			string w = "OK";
			int aa = l.Tc();
			bool ab = aa == 0;
			if (!ab) {
				w = "A required certificate is not within its validity period.";
				v = TlsConstants.l;
			}
			string ac = "";
			// Each certificate received becomes a PEM block joined with CRLF, so the whole chain
			// can be checked and handed to the listener.
			for (int ad = 0; ad < q.GetCount(); ad++) {
				byte[] ae = (byte[])q.GetItem(ad);
				if (ac.Length > 0) {
					ac += "\r\n";
				}
				ac += Utf8Encoder.xa(Utf8Encoder.I(ae, "CERTIFICATE"));
			}
			try {
				TrustChainVerifier af = new TrustChainVerifier();
				Certificate ag = l;
				ab = q.GetCount() > 1 && ac.Length > 0;
				if (ab) {
					ag = new Certificate(9, ac, "", l.Tp());
				}
				int ah = af.VerifyChain(ag, clientRandom);
				// A chain that did not verify is accepted when its last element has the same two
				// names and Tf() value as one of the configured trusted certificates.
				ab = ah != 0 && !Utf8Encoder.xP(trustedCertificates);
				if (ab) {
					// the chain may still end in one of the configured trusted certificates
					string ai = trustedCertificates + ac;
					ObjectList aj = new ObjectList();
					CertificateChainHelper.Q(ag, ai, aj);
					ab = aj.GetCount() > 1;
					if (ab) {
						Certificate ak = (Certificate)aj.GetItem(aj.GetCount() - 1);
						bool al = false;
						string[] am = CertificateChainHelper.t(trustedCertificates);
						for (int ad = 0; ad < am.Length; ad++) {
							Certificate ao = new Certificate(7, am[ad], "", "*");
							ab = Utf8Encoder.FW(CertificateChainHelper.Rv(ao.Tp()), CertificateChainHelper.Rv(ak.Tp())) && Utf8Encoder.FW(CertificateChainHelper.Rv(ao.TN()), CertificateChainHelper.Rv(ak.TN())) && Utf8Encoder.FW(ao.Tf(), ak.Tf());
							if (ab) {
								al = true;
								break;
							}
						}
						if (al) {
							ah = 0;
						}
					}
				}
				ab = ah != 0;
				if (ab) {
					v = TlsConstants.i;
					w = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
				}
			} catch (Exception ap) {
				v = TlsConstants.i;
				w = "Error verifying certificate chain: " + ap.Message;
				ReportError(280, "Error verifying certificate chain: " + ap);
			}
			if (isClient) {
				// The name check passes when option bit 31 is set, or when either the
				// certificate's Tp() value or its L() value matches serverName.
				ab = (options & 2147483648L) != 0L || TlsConstants.x(l.Tp(), serverName) || TlsConstants.e(l.L(), serverName);
				if (!ab) {
					v = 275u;
					w = "Server name does not match server certificate";
				}
				// The signature-algorithm check runs only when signatureAlgorithms is set, c()
				// holds and the certificate reports an algorithm. An unknown or disallowed
				// algorithm throws at once, without asking the listener.
				ab = Utf8Encoder.xP(signatureAlgorithms) || !pendingContext.c() || l == null || l.Tz() == null;
				if (!ab) {
					string aq = l.Tz().Trim();
					bool ar;
					if (StringSlicer.t(aq, "sha1RSA")) {
						ar = MatchSignatureAlgorithm(signatureAlgorithms, "sha1", "rsa");
					} else if (StringSlicer.t(aq, "DATA_STRUCTURE")) {
						ar = MatchSignatureAlgorithm(signatureAlgorithms, "sha1", "dsa");
					} else if (StringSlicer.t(aq, "dsa-with-sha256")) {
						ar = MatchSignatureAlgorithm(signatureAlgorithms, "sha256", "dsa");
					} else if (StringSlicer.t(aq, "RSA_MD5")) {
						ar = MatchSignatureAlgorithm(signatureAlgorithms, "md5", "rsa");
					} else if (StringSlicer.t(aq, "RSA_MD5RSA")) {
						ar = MatchSignatureAlgorithm(signatureAlgorithms, "md5", "rsa");
					} else if (StringSlicer.t(aq, "RSA_SHA1RSA")) {
						ar = MatchSignatureAlgorithm(signatureAlgorithms, "sha1", "rsa");
					} else if (StringSlicer.t(aq, "RSA_SHA256RSA")) {
						ar = MatchSignatureAlgorithm(signatureAlgorithms, "sha256", "rsa");
					} else if (StringSlicer.t(aq, "RSA_SHA384RSA")) {
						ar = MatchSignatureAlgorithm(signatureAlgorithms, "sha384", "rsa");
					} else if (StringSlicer.t(aq, "RSA_SHA512RSA")) {
						ar = MatchSignatureAlgorithm(signatureAlgorithms, "sha512", "rsa");
					} else if (StringSlicer.t(aq, "RSA_SHA224RSA")) {
						ar = MatchSignatureAlgorithm(signatureAlgorithms, "sha224", "rsa");
					} else {
						w = "Unrecognized server certificate signature algorithm (" + aq + ").";
						Log(w);
						throw new ExceptionFormatter(280, w);
					}
					if (!ar) {
						w = "Unsupported certificate signature algorithm (" + aq + "). Supported signature algorithms: " + signatureAlgorithms;
						Log(w);
						throw new ExceptionFormatter(280, w);
					}
				}
			}
			string @as = isClient ? "Server" : "Client";
			ab = v != TlsConstants.J;
			if (ab) {
				string an = "Error verifying " + @as + " certificate: " + Utf8Encoder.s((long)v, 4, true) + " " + w;
				Log(an);
				ReportError(280, an);
			}
			bool at = ConfirmCertificate(Utf8Encoder.xQ(ac), l, v, w);
			if (!at) {
				SendAlert(2, 46);
				Log(@as + " certificate validation failed. Aborting connection...");
				throw new ExceptionFormatter(280, @as + " certificate validation failed. Connection aborted.");
			}
			bool au = at;
			return au;
		}

		/// <summary>
		/// Appends the MAC for outgoing data, computed with the write side's keys and its sequence
		/// number.
		/// </summary>
		private void AppendMac(byte[] l, ByteBuffer2 q, long v, byte w) {
			byte[] aa = this.ComputeMac(currentContext.Q, l, 0, l.Length, v, w);
			q.s(aa);
		}

		/// <summary>
		/// TLS versions use the MAC from the cipher, SSL 3.0 its hash construction.
		/// currentContext.y() picks which.
		/// </summary>
		private byte[] ComputeMac(SecureSession l, byte[] q, int v, int w, long aa, byte ab) {
			byte[] ac;
			bool ad = currentContext.y();
			if (ad) {
				ac = ComputeTlsMac(l, q, v, w, aa, ab);
			} else {
				ac = ComputeSsl3Mac(l, q, v, w, aa, ab);
			}
			return ac;
		}

		private byte[] ComputeTlsMac(SecureSession l, byte[] q, int v, int w, long aa, byte ab) {
			// The MAC input is 13 header bytes (8-byte sequence, type, 2-byte version, 2-byte
			// length) followed by the data, so a 100-byte fragment gives 113 bytes.
			ByteBuffer2 v2 = new ByteBuffer2(13 + w);
			v2.qw(aa);
			v2.D(ab);
			v2.z(currentContext.cox);
			v2.J(w);
			v2.D(q, v, w);
			byte[] ac = l.Cipher.D(v2.B());
			return ac;
		}

		/// <summary>
		/// SSL 3.0 MAC: a hash over two CipherContext values, sequence, type, 2-byte length and
		/// data, then a hash over the first value, the TL() value and that digest. The algorithm
		/// name comes from the cipher.
		/// </summary>
		private byte[] ComputeSsl3Mac(SecureSession l, byte[] q, int v, int w, long aa, byte ab) {
			CipherContext ac = l.Cipher;
			byte[] ad = ac.Tc();
			byte[] ae = ac.TW();
			ByteBuffer2 v2 = new ByteBuffer2(ad.Length + 8 + 1 + 2 + w + ae.Length);
			v2.s(ad);
			v2.s(ae);
			v2.qw(aa);
			v2.D(ab);
			v2.J(w);
			v2.D(q, v, w);
			string af = ac.Tf();
			byte[] ag = ComputeHash(af, v2.B());
			byte[] ah = TlsConstants.L(ad, ac.TL(), ag);
			byte[] ai = ComputeHash(af, ah);
			return ai;
		}

		private static byte[] ComputeHash(string l, byte[] q) {
			byte[] v = HashAlgorithm.Create(l).ComputeHash(q);
			return v;
		}

		/// <summary>
		/// The signed data is client random, server random and the parameter bytes. A failed check
		/// sends a warning-level alert 40 and throws.
		/// </summary>
		private void VerifyKeyExchangeSignature(byte[] l, ByteBuffer2 q, string v) {
			byte[] w = TlsConstants.L(pendingContext.C, pendingContext.cpa, l);
			HashAlgorithm aa = CreateHash(v);
			w = aa.ComputeHash(w);
			byte[] ab = q.qf(q.D());
			bool ac = pendingContext.y(w, ab, v);
			if (!ac) {
				SendAlert(1, 40);
				throw new ExceptionFormatter(276, "Failed to verify key exchange signature");
			}
		}

		/// <summary>
		/// Signs the same layout that VerifyKeyExchangeSignature checks: client random, server
		/// random and parameter bytes, hashed with the given algorithm.
		/// </summary>
		private byte[] SignKeyExchange(byte[] l, string q) {
			byte[] v = TlsConstants.L(pendingContext.C, pendingContext.cpa, l);
			v = CreateHash(q).ComputeHash(v);
			byte[] w = pendingContext.I(v);
			return w;
		}

		private byte[] NewSessionId() {
			byte[] l = CryptoHelper.h(32);
			return l;
		}

		/// <summary>
		/// Overwrites secrets in place once the master secret has been derived from them.
		/// </summary>
		private void ClearBytes(byte[] l) {
			for (int q = 0; q < l.Length; q++) {
				l[q] = 0;
			}
		}

		private void StoreSession(CacheEntry l) {
			bool q = sessionStore != null;
			if (q) {
				sessionStore.AddEntry(l);
			}
		}

		private CacheEntry FindSession(byte[] l) {
			CacheEntry q;
			bool v = sessionStore != null;
			if (v) {
				q = sessionStore.GetEntry(l);
			} else {
				q = null;
			}
			return q;
		}

		/// <summary>
		/// The legacy hello version is at most TLS 1.2 (771), even with TLS 1.3 enabled. Throws
		/// when no version is enabled.
		/// </summary>
		private short GetHighestVersion() {
			short l;
			if (HasTls12Enabled() || HasTls13Enabled()) {
				l = 771;
			} else if (HasTls11Enabled()) {
				l = 770;
			} else if (HasTls10Enabled()) {
				l = 769;
			} else if (HasSslv3Enabled()) {
				l = 768;
			} else {
				throw new ExceptionFormatter(278, "No supported protocol versions enabled");
			}
			return l;
		}

		/// <summary>
		/// Starts from the client's version capped at 771 and steps down past disabled versions.
		/// For example, 771 with only TLS 1.0 enabled falls to 770, then to 769, and stays there.
		/// Anything below 768, or SSL 3.0 while it is disabled, is refused.
		/// </summary>
		private short SelectVersion(short l) {
			bool q = l >= 768;
			if (!q) {
				throw new ExceptionFormatter(278, "SSL 2.0 not supported");
			}
			if (l > 771) {
				l = 771;
			}
			if (l > 770 && !(HasTls12Enabled() || HasTls13Enabled())) {
				l = 770;
			}
			if (l > 769 && !(HasTls11Enabled() || HasTls12Enabled() || HasTls13Enabled())) {
				l = 769;
			}
			if (l > 768 && !(HasTls10Enabled() || HasTls11Enabled() || HasTls12Enabled() || HasTls13Enabled())) {
				l = 768;
			}
			q = l == 768 && !HasSslv3Enabled();
			if (q) {
				SendAlert(2, 40);
				throw new ExceptionFormatter(276, "Client wants SSL3 protocol and it's disabled, or both SSL3 and TLS1 are disabled");
			}
			short v = l;
			return v;
		}

		// false for empty values and IP addresses, true for host names
		internal static bool IsIpAddress(string l) {
			bool q;
			bool v = l == null || l.Length == 0;
			if (v) {
				q = false;
			} else {
				try {
					IPAddress.Parse(l);
					q = false;
				} catch {
					q = true;
				}
			}
			return q;
		}

		/// <summary>
		/// Turns "hash-signature" names into byte pairs, unknown names dropped. For example,
		/// "sha256-rsa,sha1-dsa" gives 04 01 02 02.
		/// </summary>
		internal static byte[] BuildSignatureAlgorithms(string l) {
			string[] q = Utf8Encoder.N(l, ",", true, true);
			ByteBuffer v = new ByteBuffer();
			for (int w = 0; w < q.Length; w++) {
				string[] aa = Utf8Encoder.N(q[w], "-", true, true);
				bool ab = aa.Length == 2;
				if (ab) {
					int ac = -1;
					int ad = -1;
					string ae = aa[0].Trim().ToLower();
					string af = aa[1].Trim().ToLower();
					if (ae.Equals("none")) {
						ac = 0;
					} else if (ae.Equals("md5")) {
						ac = 1;
					} else if (ae.Equals("sha1")) {
						ac = 2;
					} else if (ae.Equals("sha224")) {
						ac = 3;
					} else if (ae.Equals("sha256")) {
						ac = 4;
					} else if (ae.Equals("sha384")) {
						ac = 5;
					} else if (ae.Equals("sha512")) {
						ac = 6;
					} else if (ae.Equals("all")) {
						ac = 255;
					}
					if (af.Equals("anonymous")) {
						ad = 0;
					} else if (af.Equals("rsa")) {
						ad = 1;
					} else if (af.Equals("dsa")) {
						ad = 2;
					} else if (af.Equals("ecdsa")) {
						ad = 3;
					} else if (af.Equals("all")) {
						ad = 255;
					}
					ab = ac >= 0 && ad >= 0;
					if (ab) {
						v.D(new byte[] { (byte)ac, (byte)ad });
					}
				}
			}
			byte[] af2 = v.x();
			return af2;
		}

		/// <summary>
		/// The hash flag and the signature flag are set separately by any entry, so
		/// "sha1-dsa,sha256-rsa" accepts sha1 with rsa. "all" on either side matches anything.
		/// </summary>
		internal static bool MatchSignatureAlgorithm(string l, string q, string v) {
			string[] w = Utf8Encoder.N(l, ",", true, true);
			bool aa = false;
			bool ab = false;
			for (int ac = 0; ac < w.Length; ac++) {
				string[] ad = Utf8Encoder.N(w[ac], "-", true, true);
				bool ae = ad.Length == 2;
				if (ae) {
					string af = ad[0].Trim().ToLower();
					string ag = ad[1].Trim().ToLower();
					if (!aa) {
						if (af.Equals("none") && af.Equals(q)) {
							aa = true;
						} else if (af.Equals("md5") && af.Equals(q)) {
							aa = true;
						} else if (af.Equals("sha1") && af.Equals(q)) {
							aa = true;
						} else if (af.Equals("sha224") && af.Equals(q)) {
							aa = true;
						} else if (af.Equals("sha256") && af.Equals(q)) {
							aa = true;
						} else if (af.Equals("sha384") && af.Equals(q)) {
							aa = true;
						} else if (af.Equals("sha512") && af.Equals(q)) {
							aa = true;
						} else if (af.Equals("all")) {
							aa = true;
						}
					}
					if (!ab) {
						if (ag.Equals("anonymous") && ag.Equals(v)) {
							ab = true;
						} else if (ag.Equals("rsa") && ag.Equals(v)) {
							ab = true;
						} else if (ag.Equals("dsa") && ag.Equals(v)) {
							ab = true;
						} else if (ag.Equals("ecdsa") && ag.Equals(v)) {
							ab = true;
						} else if (ag.Equals("all")) {
							ab = true;
						}
					}
					ae = aa && ab;
					if (ae) {
						break;
					}
				}
			}
			bool bm = aa ? ab : false;
			return bm;
		}

		/// <summary>
		/// Lists each suite name on its own indented line, separated by semicolons.
		/// </summary>
		internal static string DescribeCipherSuites(int[] l) {
			TextBuilder q = new TextBuilder();
			q.uS("Cipher Suites:\r\n    ");
			for (int v = 0; v < l.Length; v++) {
				bool w = v > 0;
				if (w) {
					q.uS(";\r\n    ");
				}
				q.uS(CipherContext.Q(l[v]));
			}
			string aa = q.ToString();
			return aa;
		}

		/// <summary>
		/// Values that SessionContext.e accepts, other than the four named ones, are reported as
		/// TLS1.3.
		/// </summary>
		internal static string DescribeTlsVersion(int l) {
			TextBuilder q = new TextBuilder();
			q.uS("Selected TLS Version: ");
			string v;
			switch (l) {
			case 771:
				q.uS("TLS1.2");
				break;
			case 770:
				q.uS("TLS1.1");
				break;
			case 769:
				q.uS("TLS1.0");
				break;
			case 768:
				q.uS("SSL3.0");
				break;
			default:
				bool aa = SessionContext.e((short)(l & 65535));
				if (aa) {
					q.uS("TLS1.3");
				} else {
					q.uS("Unknown (" + l + ")");
				}
				break;
			}
			v = q.ToString();
			return v;
		}

		internal string DescribeEnabledVersions() {
			TextBuilder l = new TextBuilder();
			l.uS("Enabling TLS versions: ");
			string q;
			if (HasTls13Enabled()) {
				l.uS("TLS1.3 ");
			}
			if (HasTls12Enabled()) {
				l.uS("TLS1.2 ");
			}
			if (HasTls11Enabled()) {
				l.uS("TLS1.1 ");
			}
			if (HasTls10Enabled()) {
				l.uS("TLS1.0 ");
			}
			if (HasSslv3Enabled()) {
				l.uS("SSL3.0");
			}
			q = l.ToString();
			return q;
		}

		internal void DebugLog(string l) {
			bool q = debugEnabled;
			if (!q) {
				return;
			}
			Log("==" + l);
		}

		/// <summary>
		/// Builds lines of 16 bytes with hex on the left and printable ASCII on the right, dots for
		/// other bytes. A short last line is padded by three spaces per missing byte so its text
		/// column lines up.
		/// </summary>
		internal void DumpHexLog(string l, byte[] q) {
			bool v = debugEnabled;
			if (!v) {
				return;
			}
			string w = "==" + l + "==(" + q.Length + " bytes)\r\n";
			string aa = "0123456789ABCDEF";
			string ab = "";
			for (int ac = 0; ac < q.Length; ac++) {
				w += aa[(q[ac] & 255) >> 4];
				w += aa[q[ac] & 15];
				w += " ";
				v = q[ac] >= 32 && q[ac] <= 126;
				if (!v) {
					ab += '.';
				} else {
					ab += (char)q[ac];
				}
				if ((ac + 1) % 16 == 0) {
					w += "    " + ab + "\r\n";
					ab = "";
				}
			}
			v = ab.Length > 0;
			if (v) {
				for (int ac = 0; ac < 16 - ab.Length; ac++) {
					w += "   ";
				}
				w += "    " + ab;
			}
			Log(w);
		}

		/// <summary>
		/// 2^30.
		/// </summary>
		private static long DefaultSequenceLimit = 1073741824L;

		/// <summary>
		/// Callback target for CertificateWriter. It records the chain verification result and
		/// collects the trusted authority names that SendCertificateRequest puts in its message.
		/// </summary>
		private sealed class TrustChainVerifier : CertificateVerifierBase {
			// attribute names mapped to their object identifiers
			private PropertyMap attributeNames;
			private int result = 0;
			private PropertyMap authorities = null;

			public TrustChainVerifier() {
			}

			/// <summary>
			/// The result is whatever code ValidateChain received during the run, with 0 meaning
			/// verified, as VerifyCertificate assumes.
			/// </summary>
			public int VerifyChain(Certificate q, string v) {
				CertificateWriter w = new CertificateWriter((object)this, (object)this, true);
				w.li(v);
				w.J(q);
				w.W();
				int aa = this.result;
				return aa;
			}

			/// <summary>
			/// The authority list is built once on the first call and cached. The CertificateWriter
			/// calls on the "Root" store fill it through AddAttribute.
			/// </summary>
			public ObjectList GetTrustedAuthorities() {
				bool ab = this.authorities != null;
				if (!ab) {
					this.InitAttributeNames();
					CertificateWriter q = new CertificateWriter((object)this, (object)this);
					this.authorities = new PropertyMap();
					q.cwh = true;
					q.Q(Utf8Encoder.xQ("Root"));
					q.s(1);
					q.x();
					q.L();
					q.Q(Utf8Encoder.xQ("Root"));
					q.s(0);
				}
				ObjectList v = new ObjectList();
				IEnumerator w = ThreadUtil.K(this.authorities);
				while (w.MoveNext()) {
					v.Add(ThreadUtil.r(this.authorities, w.Current));
				}
				ObjectList aa = v;
				return aa;
			}

			public void ValidateChain(byte[] q, string v, string w, string aa, int ab, int ac) {
				this.result = ab;
			}

			/// <summary>
			/// Each name is DER-encoded once. Repeated names are skipped.
			/// </summary>
			public void AddAttribute(byte[] q, string v, string w, string aa, bool ab) {
				bool ac = this.authorities.ContainsKey(v);
				if (!ac) {
					ThreadUtil.I(this.authorities, v, this.EncodeName(v));
				}
			}

			public void HandleIntInput(int q, string v) {
			}

			public void HandleStringIntInput(string q, int v, string w, int aa) {
			}

			public void HandleStringInput(string q) {
			}

			// encodes a distinguished name such as "CN=x, O=y" as an ASN.1 sequence
			private byte[] EncodeName(string q) {
				// Parses "NAME=value" pairs separated by commas. Spaces in names are dropped,
				// values keep theirs, and double quotes let a value contain commas. Each attribute
				// becomes its own SET inside the outer SEQUENCE. For example, "CN=a, O=b" gives
				// two sets.
				AsnElement v = new AsnElement();
				TextBuilder w = new TextBuilder();
				TextBuilder aa = new TextBuilder();
				bool ab = true;		// reading an attribute name
				bool ac = false;	// inside quotes
				bool ad = false;	// attribute complete
				for (int ae = 0; ae < q.Length; ae++) {
					char af = q[ae];
					bool ag;
					if (ab) {
						ag = af == '=';
						if (ag) {
							ab = false;
						} else {
							ag = af != ' ';
							if (ag) {
								w.uS(af);
							}
						}
					} else {
						if (ac) {
							ag = af == '"';
							if (ag) {
								ac = false;
							} else {
								aa.uS(af);
							}
						} else {
							ag = af == '"';
							if (ag) {
								ac = true;
							} else {
								ag = af == ',';
								if (ag) {
									ab = true;
									ad = true;
								} else {
									aa.uS(af);
								}
							}
						}
						// The last character also completes an attribute, because no comma follows
						// it.
						ag = ae == q.Length - 1;
						if (ag) {
							ad = true;
						}
						if (ad) {
							AsnElement ah = this.CreateAttribute(w.ToString(), aa.ToString());
							AsnElement ai = this.WrapInSet(ah);
							v.Mh(ai);
							aa.U(0);
							w.U(0);
							ad = false;
						}
					}
				}
				v.W(48);
				byte[] ai2 = v.Fc();
				return ai2;
			}

			/// <summary>
			/// Tag 49 is an ASN.1 SET, which holds one attribute.
			/// </summary>
			private AsnElement WrapInSet(AsnElement q) {
				AsnElement v = new AsnElement();
				v.W(49);
				v.Mh(q);
				AsnElement w = v;
				return w;
			}

			/// <summary>
			/// The attribute is the object identifier (tag 6) followed by the value with a string
			/// tag picked from that identifier.
			/// </summary>
			private AsnElement CreateAttribute(string q, string v) {
				AsnElement w = new AsnElement();
				string aa = this.ResolveOid(q);
				w.p(aa, 6);
				w.A(Utf8Encoder.xt(v), this.GetStringTag(aa));
				w.Fm();
				AsnElement ab = w;
				return ab;
			}

			/// <summary>
			/// Names not in the table are used as given, so a dotted identifier can be written
			/// directly.
			/// </summary>
			private string ResolveOid(string q) {
				string v = (string)ThreadUtil.r(this.attributeNames, q);
				string w;
				bool aa = v == null;
				if (aa) {
					v = q;
				}
				w = v;
				return w;
			}

			/// <summary>
			/// 19 is PrintableString, 22 IA5String and 12 UTF8String, the default for any
			/// identifier not listed.
			/// </summary>
			private int GetStringTag(string q) {
				int v;
				bool w = q.Equals("2.5.4.6") || q.Equals("2.5.4.5") || q.Equals("1.2.840.113549.1.9.8");
				if (w) {
					v = 19;
				} else {
					w = q.Equals("1.2.840.113549.1.9.1") || q.Equals("0.9.2342.19200300.100.1.2.25") || q.Equals("0.9.2342.19200300.100.1.3") || q.Equals("1.2.840.113549.1.9.2");
					if (w) {
						v = 22;
					} else {
						v = 12;
					}
				}
				return v;
			}

			/// <summary>
			/// Maps the short attribute names accepted by EncodeName to their identifiers.
			/// </summary>
			private void InitAttributeNames() {
				this.attributeNames = new PropertyMap();
				ThreadUtil.I(this.attributeNames, "E", "1.2.840.113549.1.9.1");
				ThreadUtil.I(this.attributeNames, "DC", "0.9.2342.19200300.100.1.2.25");
				ThreadUtil.I(this.attributeNames, "CN", "2.5.4.3");
				ThreadUtil.I(this.attributeNames, "C", "2.5.4.6");
				ThreadUtil.I(this.attributeNames, "L", "2.5.4.7");
				ThreadUtil.I(this.attributeNames, "S", "2.5.4.8");
				ThreadUtil.I(this.attributeNames, "STREET", "2.5.4.9");
				ThreadUtil.I(this.attributeNames, "O", "2.5.4.10");
				ThreadUtil.I(this.attributeNames, "OU", "2.5.4.11");
				ThreadUtil.I(this.attributeNames, "T", "2.5.4.12");
				ThreadUtil.I(this.attributeNames, "PostalCode", "2.5.4.17");
				ThreadUtil.I(this.attributeNames, "SERIALNUMBER", "2.5.4.5");
				ThreadUtil.I(this.attributeNames, "UNSTRUCTUREDNAME", "1.2.840.113549.1.9.2");
				ThreadUtil.I(this.attributeNames, "UNSTRUCTUREDADDRESS", "1.2.840.113549.1.9.2");
			}
		}
	}
}
