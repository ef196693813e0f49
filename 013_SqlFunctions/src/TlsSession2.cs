/*
 * Wraps a channel in a TLS session run through the Windows security functions. StartHandshake gets
 * or reuses credentials and, on the client side, sends the first handshake token. Incoming bytes
 * pass through SendApplicationData into receiveBuffer, and ProcessReceived sends them to
 * ContinueHandshake until the context completes, then to DecryptRecords. Once the handshake ends,
 * WriteData encrypts outgoing data in records of at most maxMessageSize. The flags handshaking,
 * decrypting, encrypting, renegotiate and remoteClosed pick the path. In receiveBuffer, bytes
 * before decryptedCount are plaintext ready to read, and bytes from there to bufferedCount are
 * still unprocessed.
 */
using System;
using System.Threading;

namespace SqlFunctions {
	internal sealed class TlsSession2 : InteractiveSession, IFilter {
		/// <summary>
		/// Set by the static constructor. DecryptRecords uses it to turn one particular success
		/// result into the end-of-session status.
		/// </summary>
		public static bool IsWindowsXP = false;
		/// <summary>
		/// Stays false unless the version query succeeds and reports 6.3 or later. When it is
		/// false, InitiateHandshake drops the ALPN extension and logs a warning.
		/// </summary>
		public static bool SupportsAlpn = false;

		static TlsSession2() {
			IsWindowsXP = false;
			SupportsAlpn = false;
			Version osVersion = Environment.OSVersion.Version;
			// IsWindowsXP is true exactly for OS version 5.1.
			bool flag = osVersion.Major == 5 && osVersion.Minor == 1;
			IsWindowsXP = flag;
			// If the version query throws, SupportsAlpn stays false and ALPN is never offered.
			try {
				int num = nsoftware.Sys.Internal.Public.RtlLib.GetWin32NTVersion();
				// The packed value keeps the minor number in the low 16 bits and the major in the
				// high bits. For example, 0x00060003 gives 6.3 and passes, while 0x00060001 gives
				// 6.1 and fails.
				int num2 = num & 0xFFFF;
				int num3 = num >> 16;
				// Any major number above 6 passes whatever its minor, so 10.0 is accepted.
				bool flag2 = num3 > 6 || (num3 == 6 && num2 >= 3);
				SupportsAlpn = flag2;
			} catch (Exception) {
			}
		}

		/// <summary>
		/// True from a completed handshake until the peer ends the session. While set,
		/// ProcessReceived routes bytes to DecryptRecords and reads are capped at decryptedCount.
		/// </summary>
		private bool decrypting = false;
		/// <summary>
		/// Gates encryption in WriteData and the close message in SendCloseNotify. SendCloseNotify
		/// clears it once its InitalizeSecurityContext call has run, so later close calls send
		/// nothing.
		/// </summary>
		private bool encrypting = false;
		/// <summary>
		/// Set when the peer ends the session. Once bufferedCount drains to zero, ReadChunk or
		/// ProcessReceived detaches the channel.
		/// </summary>
		private bool remoteClosed = false;
		private bool handshaking = false;
		private bool clientSide = true;
		/// <summary>
		/// Set by DecryptRecords when the peer requests a renegotiation. ProcessReceived turns it
		/// back into handshaking, and the client side also sends a fresh hello.
		/// </summary>
		private bool renegotiate = false;
		/// <summary>
		/// When true, StartHandshake keeps the existing credentials as long as credentials.x
		/// accepts the current settings.
		/// </summary>
		private bool reuseCredentials = false;
		/// <summary>
		/// On the server side, this adds bit 2 to the request flags and turns on checking of the
		/// client certificate. The client side checks the server certificate regardless.
		/// </summary>
		private bool verifyPeer = true;
		private bool serverSide = false;
		/// <summary>
		/// When true, VerifyCertificate puts every certificate of the built chain into the PEM
		/// text, not just the peer's.
		/// </summary>
		private bool includeChain = false;
		private bool allowRenegotiation = true;
		private int protocols = 0;
		private int enabledProtocols = 0;
		private int revocationFlags = 0;
		/// <summary>
		/// Count of plaintext bytes at the front of receiveBuffer that are ready for the reader.
		/// </summary>
		private int decryptedCount = 0;
		/// <summary>
		/// Count of all valid bytes in receiveBuffer. The span from decryptedCount up to this value
		/// is not yet processed.
		/// </summary>
		private int bufferedCount = 0;
		/// <summary>
		/// Header, maximum message and trailer sizes come from AllocateStreamBuffers. They stay
		/// zero until the handshake completes.
		/// </summary>
		private int headerSize = 0;
		private int maxMessageSize = 0;
		private int trailerSize = 0;
		/// <summary>
		/// Passed to GetChainContext when the peer's chain is built.
		/// </summary>
		private int chainFlags = 0;
		private string cipherSuiteFilter = "";
		private string targetHost = "";
		private string host = "";
		private string alpnProtocols = "";
		/// <summary>
		/// Comma-joined protocol names read from extension 16 of a ServerHello. It is reset on each
		/// StartHandshake and returned by GetOaepParams.
		/// </summary>
		private string selectedAlpn = "";
		/// <summary>
		/// Allocated at 65536 bytes by StartHandshake and enlarged by SendApplicationData when
		/// incoming data does not fit.
		/// </summary>
		private byte[] receiveBuffer = null;
		/// <summary>
		/// Holds one full record (header, maximum message and trailer). It is null until
		/// AllocateStreamBuffers runs.
		/// </summary>
		private byte[] sendBuffer = null;
		/// <summary>
		/// writeLock serializes WriteData, and readLock serializes SendApplicationData and with it
		/// ProcessReceived.
		/// </summary>
		private object writeLock = new object();
		private object readLock = new object();
		/// <summary>
		/// GetSession and SetSession expose this object so another session can reuse the
		/// credentials.
		/// </summary>
		private CredentialsContext credentials = null;
		/// <summary>
		/// Filled by reference through the handshake calls. DeleteContext releases it and sets it
		/// back to null.
		/// </summary>
		private nsoftware.Sys.Internal.Public.SecHandle context = null;
		private Certificate localCertificate = null;
		private IChannel channel = null;
		/// <summary>
		/// StartHandshake and ContinueHandshake call this without a null check, so it has to be set
		/// before StartHandshake runs.
		/// </summary>
		private IFileUploader logSink = null;

		/// <summary>
		/// Only stores settings; no native call happens until StartHandshake. bCheckChainFlags goes
		/// to reuseCredentials and bHttpsCheckCertRevocation goes to includeChain, the same fields
		/// later set by SetAllowSessionResume and SetRenegotiationPending.
		/// </summary>
		public TlsSession2(bool bClientSide, bool bServerSide, int iProtocols, string sHost, int iCheckCertRevocationFlag, bool bCheckChainFlags, int iCheckChainRevocationFlag, bool bHttpsCheckCertRevocation) : base(new object()) {
			clientSide = bClientSide;
			serverSide = bServerSide;
			protocols = iProtocols;
			host = sHost;
			revocationFlags = iCheckCertRevocationFlag;
			reuseCredentials = bCheckChainFlags;
			chainFlags = iCheckChainRevocationFlag;
			includeChain = bHttpsCheckCertRevocation;
		}

		/// <summary>
		/// Releases the native security context when the object is collected. Exceptions are
		/// swallowed because a finalizer that throws would end the process.
		/// </summary>
		~TlsSession2() {
			try {
				this.DeleteContext();
			}
			catch {
				;
			}
		}

		#region IFilter Members

		public void SetCipherSuiteFilter(string sClientCertStore) {
			// Passed to AcquireCredentials and credentials.x as the cipherSuiteFilter argument.
			cipherSuiteFilter = sClientCertStore;
		}

		public void SetTargetHost(string sServerName) {
			// Used as the target name in every InitalizeSecurityContext call. On the client side
			// it is also the name handed to chain verification.
			targetHost = sServerName;
		}

		public void SetRequireClientCertificate(bool bCheckChain) {
			verifyPeer = bCheckChain;
		}

		public void SetLocalCertificate(Certificate certificate) {
			localCertificate = certificate;
		}

		/// <summary>
		/// Hands out the credentials so another session's SetSession can reuse them when reuse is
		/// enabled.
		/// </summary>
		public object GetSession() {
			object obj = credentials;
			return obj;
		}

		public void SetSession(object session) {
			// A null argument clears the credentials. Any object that is not a CredentialsContext
			// makes the cast throw.
			credentials = (CredentialsContext)session;
		}

		public void SetEnabledProtocols(int value) {
			enabledProtocols = value;
		}

		public void SetSessionStore(EntryCache store) {
		}

		public void SetLogSink(IFileUploader sink) {
			logSink = sink;
		}

		public void SetAllowSessionResume(bool value) {
			reuseCredentials = value;
		}

		public void SetRenegotiationPending(bool value) {
			// Sets includeChain, which decides whether VerifyCertificate reports the whole chain.
			includeChain = value;
		}

		public void SetAllowRenegotiation(bool value) {
			allowRenegotiation = value;
		}

		public object GetPeerIdentity() {
			// Returns null before the first handshake and after DeleteContext.
			object obj = context;
			return obj;
		}

		public void SetAlpnProtocols(string value) {
			alpnProtocols = value;
		}

		public string GetOaepParams() {
			// Stays empty until ParseServerHello finds protocol names in a ServerHello.
			string s = selectedAlpn;
			return s;
		}

		/// <summary>
		/// Resets per-connection state, makes sure usable credentials exist, and on the client side
		/// sends the first token. The server side waits for the client's bytes to arrive through
		/// SendApplicationData.
		/// </summary>
		public void StartHandshake(IChannel newChannel) {
			channel = newChannel;
			// Each call allocates a new 64 KiB buffer, so bytes held from an earlier connection
			// are not carried over.
			receiveBuffer = new byte[65536];
			remoteClosed = false;
			decrypting = (encrypting = false);
			selectedAlpn = "";
			handshaking = true;
			try {
				// With no local certificate, a zero handle is passed to the credential calls.
				nint certificateHandle = ((localCertificate == null) ? System.IntPtr.Zero : localCertificate.GetHandle());
				// Reuse is tried only when allowed. If credentials.x returns false, the old
				// credentials are disposed and the next block builds new ones.
				if (reuseCredentials && credentials != null) {
					if (!credentials.x(enabledProtocols, clientSide, verifyPeer, serverSide, protocols, cipherSuiteFilter, host, certificateHandle)) {
						credentials.Dispose();
						credentials = null;
					}
				}
				// Runs when reuse is off, when nothing was cached, or when the cached credentials
				// were just dropped.
				if (!(reuseCredentials && credentials != null)) {
					// initialize authentication data
					try {
						nsoftware.Sys.Internal.Public.SecHandle credentialHandle = null;
						// Credentials left from an earlier use are disposed before the new ones
						// replace them.
						if (credentials != null) {
							credentials.Dispose();
							credentials = null;
						}
						credentialHandle = nsoftware.Sys.Internal.Public.CertLib.AcquireCredentials(enabledProtocols, clientSide, verifyPeer, serverSide, protocols, cipherSuiteFilter, host, certificateHandle, null);
						credentials = new CredentialsContext(credentialHandle);
						credentials.i(enabledProtocols, clientSide, verifyPeer, serverSide, protocols, cipherSuiteFilter, host, certificateHandle);
						logSink.OnTextReceived(this.DescribeProtocols(enabledProtocols));
					} catch (nsoftware.Sys.Internal.Public.NSSystemException e) {
						// Native failures become TlsException 273, which the outer catch then
						// wraps once more.
						throw new TlsException(e, 273, e.Message);
					}
				}
				if (clientSide) {
					logSink.OnTextReceived("Starting secure channel handshake.");
					// Connection Initiated by Client:
					InitiateHandshake();
				}
				// Sets the handshake input to start at the current end of the buffer, since
				// ContinueHandshake reads from decryptedCount up to bufferedCount.
				decryptedCount = bufferedCount;
			} catch (Exception e2) {
				throw new TlsException(e2);
			}
		}

		/// <summary>
		/// After the handshake, only decrypted bytes count, and during it nothing is readable. When
		/// neither flag is set, for example after the peer closed, any buffered bytes count.
		/// </summary>
		public bool HasPendingInput() {
			bool result;
			if (decrypting) {
				result = decryptedCount > 0;
			} else if (handshaking) {
				result = false;
			} else {
				result = bufferedCount > 0;
			}
			return result;
		}

		/// <summary>
		/// Copies plaintext from the front of receiveBuffer and shifts the rest down, so the buffer
		/// always begins at the next unread byte. For example, with decryptedCount 10,
		/// bufferedCount 30 and a request of 4, bytes 0–3 are returned, bytes 4–29 move to 0–25,
		/// and the counts become 6 and 26.
		/// </summary>
		public int ReadChunk(byte[] buffer, int offset, int count) {
			count = Math.Min(buffer.Length - offset, count);
			if (decrypting) {
				count = Math.Min(decryptedCount, count);
			} else {
				count = Math.Min(bufferedCount, count);
			}
			System.Array.Copy(receiveBuffer, 0, buffer, offset, count);
			System.Array.Copy(receiveBuffer, count, receiveBuffer, 0, bufferedCount - count);
			bufferedCount -= count;
			if (decrypting) {
				decryptedCount -= count;
			}
			// Once the peer has closed and nothing is left to read, the close message is sent and
			// the channel detached.
			if (remoteClosed && bufferedCount == 0) {
				this.SendCloseNotify();
				channel.Detach(true);
			}
			int result = count;
			return result;
		}

		/// <summary>
		/// Entry point for bytes arriving from the network. It appends them after bufferedCount and
		/// processes them while holding readLock.
		/// </summary>
		public void SendApplicationData(byte[] data, int offset, int count) {
			bool lockTaken = false;
			try {
				Monitor.Enter(readLock, ref lockTaken);
				// The buffer grows to exactly what is needed plus one byte. For example, a
				// 65536-byte buffer holding 65000 bytes that receives 1000 more becomes 66001
				// bytes.
				if (count > receiveBuffer.Length - bufferedCount) {
					byte[] array = new byte[bufferedCount + count + 1];
					System.Array.Copy(receiveBuffer, 0, array, 0, receiveBuffer.Length);
					receiveBuffer = array;
				}
				System.Array.Copy(data, offset, receiveBuffer, bufferedCount, count);
				// A count of zero tells ProcessReceived that the peer disconnected.
				ProcessReceived(count);
			}
			finally {
				if (lockTaken) {
					Monitor.Exit(readLock);
				}
			}
		}

		public void WriteData(byte[] data, int offset, int count, int mode) {
			bool lockTaken = false;
			try {
				Monitor.Enter(writeLock, ref lockTaken);
				base.GetOaepParams();
				if (handshaking) {
					// Writes are refused with a SocketException while a handshake is in progress.
					throw new System.Net.Sockets.SocketException(10035);
				}
				if (encrypting) {
					int num = 0;
					while (count > 0) {
						// Each record carries at most maxMessageSize bytes. For example, 40000
						// bytes with a 16384 maximum go out as 16384, 16384 and 7232.
						int num2 = Math.Min(count, maxMessageSize);
						// Plaintext is placed after headerSize bytes so that Encrypt can build
						// header and trailer around it inside sendBuffer.
						System.Array.Copy(data, offset, sendBuffer, headerSize, num2);
						int num3 = 0;
						try {
							num3 = nsoftware.Sys.Internal.Public.SSLSockFilter.Encrypt(sendBuffer, headerSize, trailerSize, num2, context);
						} catch (nsoftware.Sys.Internal.Public.NSSystemException e) {
							throw new TlsException(e, 283, e.Message);
						}
						// num3 is the encrypted record length, and the plaintext length num2 is
						// passed as the last argument.
						channel.SendTagged(sendBuffer, 0, num3, 1, num2);
						// Mode 2 passes a copy of the plaintext chunk to ReceiveTagged, mode 3
						// passes null, and other modes skip the call.
						if (mode == 2) {
							byte[] array = new byte[num2];
							System.Array.Copy(data, offset, array, 0, num2);
							channel.ReceiveTagged(array);
						} else {
							if (mode == 3) {
								channel.ReceiveTagged(null);
							}
						}
						count -= num2;
						offset += num2;
						num += num2;
					}
				} else {
					// With no active encryption, the data, mode and length pass through unchanged.
					channel.SendTagged(data, offset, count, mode, count);
				}
			}
			finally {
				if (lockTaken) {
					Monitor.Exit(writeLock);
				}
			}
		}
		#endregion IFilter Members

		/// <summary>
		/// Takes the count of bytes just appended. It repeats handshake or decryption steps until
		/// one reports nothing more to do, then lets the channel read whatever is readable.
		/// </summary>
		private void ProcessReceived(int count) {
			// Zero bytes means the peer disconnected. During a handshake, this ends the handshake
			// without further processing.
			if (count == 0) {
				if (handshaking) {
					string s = "Remote end disconnected during SSL handshake.";
					logSink.OnTextReceived(s);
					handshaking = false;
				}
			} else {
				bufferedCount += count;
				if (handshaking) {
					logSink.OnTextReceived("Receiving " + count + " bytes of handshake data.");
				}
				bool flag;
				// The loop runs only while TLS processing is active. Otherwise the bytes go
				// straight to the channel read below.
				if (!decrypting && !handshaking) {
					flag = false;
				} else {
					flag = true;
				}
				while (flag) {
					// On the server side, a pending renegotiation switches back to handshake mode
					// inside the loop, so the same buffered bytes go to ContinueHandshake.
					if (renegotiate && !clientSide) {
						handshaking = true;
						renegotiate = false;
					}
					if (handshaking) {
						flag = this.ContinueHandshake();
					} else if (decrypting) {
						flag = DecryptRecords();
					}
				}
			}
			// The client side starts the new handshake itself by sending a fresh token, then waits
			// in handshake mode.
			if (renegotiate) {
				if (clientSide) {
					InitiateHandshake();
				}
				handshaking = true;
				renegotiate = false;
			}
			// Outside a handshake, the channel takes as many readable bytes as it wants and they
			// are removed from the front. For example, with decryptedCount 20, bufferedCount 50
			// and 12 bytes taken, the counts become 8 and 38 and bytes 12–49 move to 0–37.
			if (!handshaking) {
				int num;
				if (decrypting) {
					num = decryptedCount;
				} else {
					num = bufferedCount;
				}
				num = channel.ReadBytes(receiveBuffer, 0, num);
				if (decrypting) {
					decryptedCount -= num;
				}
				bufferedCount -= num;
				System.Array.Copy(receiveBuffer, num, receiveBuffer, 0, bufferedCount);
			}
			if (remoteClosed && bufferedCount == 0) {
				channel.Detach(true);
			}
		}

		/// <summary>
		/// Produces the client's first token, with an ALPN extension when one is configured and
		/// supported, and sends it.
		/// </summary>
		private void InitiateHandshake() {
			nsoftware.Sys.Internal.Public.SecBuffer secBuffer = default;
			uint securityAttributes = 0u;
			ulong timestamp = 0uL;
			uint securityAttributes2 = 49436u;
			int num = 0;
			byte[] alpnExtension = BuildAlpnExtension();
			if (alpnExtension != null && !SupportsAlpn) {
				alpnExtension = null;
				if (logSink != null) {
					logSink.OnTextReceived("WARNING: The ALPN extension is not supported on this system. The ALPN extension is only supported on Windows 8.1/Windows Server 2012 or later.");
				}
			}
			if (alpnExtension == null) {
				num = nsoftware.Sys.Internal.Public.SSLSockFilter.InitalizeSecurityContext(credentials.B(), targetHost, securityAttributes2, ref securityAttributes, ref timestamp, ref context, null, 0u, ref secBuffer);
			} else {
				num = nsoftware.Sys.Internal.Public.SSLSockFilter.InitalizeSecurityContext(credentials.B(), targetHost, securityAttributes2, ref securityAttributes, ref timestamp, ref context, alpnExtension, 18u, ref secBuffer);
			}
			// Only this status with a non-empty output buffer leads to logging and sending. Any
			// other result sends nothing.
			if (num == 590610 && secBuffer.cbBuffer != 0 && nsoftware.Sys.Internal.Public.SSLSockFilter.GetPVBuffer(secBuffer) != System.IntPtr.Zero) {
				try {
					if (logSink != null) {
						// The offered cipher suites are logged by parsing the outgoing hello
						// bytes.
						logSink.OnTextReceived(DescribeCipherSuites(nsoftware.Sys.Internal.Public.SSLSockFilter.GetBuffer(secBuffer)));
						int cbBuffer = (int)secBuffer.cbBuffer;
						logSink.OnTextReceived("Sending " + cbBuffer + " bytes of handshake data.");
					}
					SendBuffer(secBuffer);
					handshaking = true;
				} finally {
					// The native output buffer is freed even if sending throws.
					nsoftware.Sys.Internal.Public.SSLSockFilter.FreeContextBuffer(secBuffer);
				}
			}
		}

		/// <summary>
		/// Feeds buffered handshake bytes to the security package, logs hello details and sends any
		/// reply token. On completion, it verifies the peer certificate and switches to encrypted
		/// mode. It returns true when another step should run on bytes still buffered.
		/// </summary>
		private bool ContinueHandshake() {
			nsoftware.Sys.Internal.Public.SecBuffer[] bufferDescriptor = new nsoftware.Sys.Internal.Public.SecBuffer[2];
			nsoftware.Sys.Internal.Public.SecBuffer secBuffer = default;
			uint securityAttributes = 0u;
			ulong timestamp = 0uL;
			int num = 0;
			uint securityAttributes2 = 49436u;
			// flag is true on the server side. serverAuth names the peer's role in messages, so it
			// is "client" when this side acts as server.
			bool flag = !clientSide;
			string serverAuth = flag ? "client" : "server";
			// A server that requires a client certificate adds bit 2 to the request flags.
			if (flag && verifyPeer) {
				securityAttributes2 |= 2u;
			}
			num = nsoftware.Sys.Internal.Public.SSLSockFilter.GetSecurityContext(receiveBuffer, bufferDescriptor, securityAttributes2, credentials.B(), flag, bufferedCount, decryptedCount, ref secBuffer, ref context, ref securityAttributes, ref timestamp);
			// Output is handled on success, on the continue status, or on a negative status whose
			// returned attributes have bit 0x4000 set. In each case hello details are logged and
			// any token is sent.
			if (num == 0 || num == 590610 || (num < 0 && (securityAttributes & 0x4000u) != 0)) {
				if (flag) {
					// On the server side, a received message of type 1 has its cipher suites
					// logged from the received bytes. The version and chosen cipher are logged
					// from the outgoing token.
					int b = GetHandshakeType(receiveBuffer);
					if (b == 1) {
						logSink.OnTextReceived(DescribeCipherSuites(receiveBuffer));
						logSink.OnTextReceived(DescribeVersion(nsoftware.Sys.Internal.Public.SSLSockFilter.GetBuffer(secBuffer)));
						logSink.OnTextReceived(DescribeSelectedCipher(nsoftware.Sys.Internal.Public.SSLSockFilter.GetBuffer(secBuffer)));
					}
				} else {
					int b2 = GetHandshakeType(receiveBuffer);
					if (b2 == 2) {
						// Server Hello
						int recordLength = 0;
						// ParseServerHello also fills selectedAlpn. recordLength comes back as the
						// handshake body length, and that value is what the size check below
						// tests.
						if (ParseServerHello(receiveBuffer, ref recordLength)) {
							logSink.OnTextReceived(DescribeVersion(receiveBuffer));
							logSink.OnTextReceived(DescribeSelectedCipher(receiveBuffer));
							if (recordLength >= 16384) {
								logSink.OnTextReceived("Error in response record: The server returned a record larger than the maximum supported size (16K).");
							}
						}
					}
				}
				if (secBuffer.cbBuffer != 0 && nsoftware.Sys.Internal.Public.SSLSockFilter.GetPVBuffer(secBuffer) != System.IntPtr.Zero) {
					try {
						int cbBuffer = (int)secBuffer.cbBuffer;
						logSink.OnTextReceived("Sending " + cbBuffer + " bytes of handshake data.");
						SendBuffer(secBuffer);
					} finally {
						nsoftware.Sys.Internal.Public.SSLSockFilter.FreeContextBuffer(secBuffer);
					}
				}
			}
			// This status skips everything below and returns false. The bytes stay buffered until
			// the next SendApplicationData appends more and tries again.
			if (num != -2146893032) {
				// On error, handshaking ends, the failure is reported and the connection is shut
				// down. Execution then continues below with the same negative status and reaches
				// the final return.
				if (num < 0) {
					string s = $"Error during handshake: {nsoftware.Sys.Internal.Public.NSSystem.FormatMessage(num)}";
					handshaking = false;
					NotifyHandshakeResult(new TlsException(276, s));
					Shutdown();
				}
				// Consumed handshake bytes are dropped by resetting bufferedCount to
				// decryptedCount. SaveExtra then updates bufferedCount from bufferDescriptor.
				bufferedCount = decryptedCount;
				nsoftware.Sys.Internal.Public.SSLSockFilter.SaveExtra(receiveBuffer, bufferDescriptor, ref bufferedCount);
				if (num == 0) {
					// The client side always checks the server certificate, and the server side
					// checks only when verifyPeer is set.
					if (!flag || verifyPeer) {
						// Verify the peer certificate.
						nint ppCertContext = System.IntPtr.Zero;
						string status = null;
						string subject = null;
						string issuer = null;
						string pem = null;
						try {
							num = nsoftware.Sys.Internal.Public.SSLSockFilter.QueryContextAttributes(context, ref ppCertContext);
							if (num != 0) {
								string s4 = $"Can't find {serverAuth} certificate. Error {num:X8}";
								logSink.OnTextReceived(s4);
								ReportFailure(new TlsException(280, s4));
							} else {
								// Policy value 1 is used on the server side and 2 on the client
								// side. Only the client side passes targetHost as the server name.
								uint num2 = (flag ? 1u : 2u);
								num = ((!flag) ? this.VerifyCertificate(ppCertContext, targetHost, num2, ref status, ref subject, ref issuer, ref pem) : this.VerifyCertificate(ppCertContext, "", num2, ref status, ref subject, ref issuer, ref pem));
								if (num != 0) {
									string s5 = $"Error verifying {serverAuth} certificate: {num:X8}";
									logSink.OnTextReceived(s5);
									ReportFailure(new TlsException(280, s5));
								}
							}
							// Show X.509 certificate and known chain certificates
							bool[] resultArray = new bool[1] { num == 0 };
							// resultArray is read back after OnDataReceived, so the sink can
							// change the outcome before the abort decision.
							logSink.OnDataReceived(StringUtil.fR(pem), subject, issuer, status, resultArray);
							if (!resultArray[0]) {
								logSink.OnTextReceived($"{serverAuth} certificate verification failed. Aborting connection...");
								System.SystemException ex = new System.SystemException($"{serverAuth} certificate verification failed. Connection aborted.");
								NotifyHandshakeResult(ex);
								// Returns with handshaking still set and encryption off, so
								// nothing more is processed in this pass.
								return false;
							}
						} finally {
							if (ppCertContext != System.IntPtr.Zero) {
								nsoftware.Sys.Internal.Public.WinSSL.CertFreeCertificateContext(ppCertContext);
							}
						}
					}
					// Both directions become encrypted. AllocateStreamBuffers runs before
					// NotifyHandshakeResult, so sendBuffer and maxMessageSize exist before anyone
					// waiting is told the handshake is done.
					handshaking = false;
					decrypting = (encrypting = true);
					logSink.OnTextReceived(DescribeConnection());
					AllocateStreamBuffers();
					NotifyHandshakeResult(null);
				} else if (num == 590624) {
					logSink.OnTextReceived("Client certificate requested from server.");
					if (clientSide && localCertificate == null) {
						logSink.OnTextReceived("Client certificate is not specified.");
					}
					return true;
				}
				// Another step runs only while unprocessed bytes remain after decryptedCount.
				return bufferedCount > decryptedCount;
			}
			return false;
		}

		/// <summary>
		/// Turns a certificate context into PEM text labelled CERTIFICATE. It throws when no
		/// encoded bytes come back, and VerifyCertificate lets that exception through.
		/// </summary>
		private string CertificateToPem(nint certContext) {
			byte[] derEncoded = nsoftware.Sys.Internal.Public.CertLib.GetDEREncoded(certContext);
			if (derEncoded == null || derEncoded.Length == 0) {
				throw new Exception();
			}
			byte[] pemBytes = StringUtil.t(StringUtil.V(derEncoded), "CERTIFICATE");
			string s = StringUtil.fL(pemBytes);
			return s;
		}

		/// <summary>
		/// Decrypts from decryptedCount onward and handles the end-of-session, renegotiation and
		/// error statuses. LocateData then updates both counts. It returns true only while still
		/// decrypting and unprocessed bytes remain.
		/// </summary>
		private bool DecryptRecords() {
			nsoftware.Sys.Internal.Public.SecBuffer[] bufferDescriptor = new nsoftware.Sys.Internal.Public.SecBuffer[4];
			int num = nsoftware.Sys.Internal.Public.SSLSockFilter.DecryptData(bufferDescriptor, context, receiveBuffer, decryptedCount, bufferedCount);
			if (num != -2146893032) {
				// On XP only, a success result with an empty type-1 buffer whose first unprocessed
				// byte is 21 is handled as the end-of-session status below.
				if (IsWindowsXP && num == 0) {
					for (int i = 1; i < bufferDescriptor.Length; i++) {
						if (bufferDescriptor[i].BufferType == 1 && bufferDescriptor[i].cbBuffer == 0) {
							if (receiveBuffer[decryptedCount] == 21) {
								num = 590615;
							}
							break;
						}
					}
				}
				if (num == 590615) {
					// Signals end of session
					remoteClosed = true;
					decrypting = false;
					logSink.OnTextReceived("Remote end signaled end of session.");
					// The close message is answered only if this side has not already sent its
					// own.
					if (encrypting) {
						this.SendCloseNotify();
					}
				} else if (num == 590625) {
					// Server is sending a new authentication token for us to process
					if (allowRenegotiation) {
						// ProcessReceived picks this up and returns to handshake mode.
						renegotiate = true;
					} else {
						logSink.OnTextReceived("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
						// Alert 100 goes with the NO_RENEGOTIATION message logged just above.
						this.SendAlert(isClient: false, 100);
					}
				} else {
                    if (num != 0)
                    {
						// With renegotiation disabled, the connection is shut down before the
						// decryption error is thrown.
						if (!allowRenegotiation)
						{
							Shutdown();
						}
						string text = "Error decrypting data: " + nsoftware.Sys.Internal.Public.NSSystem.FormatMessage(num);
						throw new TlsException(284, text);
                    }
                }
                // Also runs after the end-of-session and renegotiation cases, so both counts are
                // updated before returning.
                nsoftware.Sys.Internal.Public.SSLSockFilter.LocateData(receiveBuffer, bufferDescriptor, ref decryptedCount, ref bufferedCount);
				// After end of session decrypting is false, so the caller's loop stops.
				return decrypting && bufferedCount > decryptedCount;
			}
			return false;
		}

		/// <summary>
		/// Builds the chain for the peer certificate, applies the chain policy and turns its error
		/// into status text. If building the chain or the policy call fails, Raise throws a
		/// TlsException, and the finally block still frees the chain.
		/// </summary>
		private int VerifyCertificate(nint certContext, string serverName, uint policyFlags, ref string status, ref string subject, ref string issuer, ref string pem) {
			nint hServerContext = System.IntPtr.Zero;
			pem = "";
			int num = 0;
			subject = nsoftware.Sys.Internal.Public.CertLib.GetSubject(certContext);
			issuer = nsoftware.Sys.Internal.Public.CertLib.GetIssuer(certContext);
			try {
				try {
					hServerContext = nsoftware.Sys.Internal.Public.CertMgrLib.GetChainContext(certContext, chainFlags);
				} catch (nsoftware.Sys.Internal.Public.NSSystemException e) {
					num = 274;
					this.Raise(new TlsException(e));
					return num;
				}
				nsoftware.Sys.Internal.Public.CERT_CHAIN_POLICY_STATUS certChainStatus = default;
				if (!nsoftware.Sys.Internal.Public.SSLSockFilter.VerifyCertificateChainPolicy(serverName, hServerContext, policyFlags, revocationFlags, ref certChainStatus)) {
					num = 275;
					string text = "Cannot verify certificate chain: " + nsoftware.Sys.Internal.Public.NSSystem.FormatLastError();
					this.Raise(new TlsException(275, text));
					return num;
				}
				// The policy error is the return value, and ContinueHandshake treats any non-zero
				// value as a failed verification.
				num = (int)certChainStatus.dwError;
				// The status reads serverName, then the code in eight hex digits in brackets, then
				// the matching text. On the server side the name is empty, so it begins with " [".
				// Success replaces it all with OK.
				status = serverName + " [" + certChainStatus.dwError.ToString("X8") + "] ";
				switch (certChainStatus.dwError) {
				case 0u:
					status = "OK";
					break;
				case 2148204801u:
					status += "A required certificate is not within its validity period.";
					break;
				case 2148098052u:
					status += "The signature of the certificate cannot be verified.";
					break;
				case 2148098073u:
					status += "The certificate's basic constraints are invalid or missing.";
					break;
				case 2148204802u:
					status += "The validity periods of the certification chain do not nest correctly.";
					break;
				case 2148204803u:
					status += "A certificate that can only be used as an end-entity is being used as a CA or visa versa.";
					break;
				case 2148204806u:
					status += "A certificate is being used for a non permitted purpose.";
					break;
				case 2148081680u:
					status += "The certificate or signature has been revoked.";
					break;
				case 2148081683u:
					status += "Since the revocation server was offline, the called function was not able to complete the revocation check.";
					break;
				case 2148204809u:
					status += "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
					break;
				case 2148204810u:
					status += "A chain of certificates was not correctly created.";
					break;
				case 2148204812u:
					status += "A certificate in the chain has been explicitly revoked by its issuer.";
					break;
				case 2148204813u:
					status += "The root certificate is a testing certificate and policy settings disallow test certificates.";
					break;
				case 2148204814u:
					status += "The revocation process could not continue. The certificates could not be checked.";
					break;
				case 2148204815u:
					status += "The certificate's CN name does not match the passed value.";
					break;
				case 2148204816u:
					status += "The certificate is not valid for the requested usage.";
					break;
				default:
					status += "(unknown status code)";
					break;
				}
				// With includeChain, every certificate of every chain is appended, separated by
				// CRLF. Otherwise the PEM holds only the peer's own certificate.
				if (includeChain && hServerContext != System.IntPtr.Zero) {
					nint array = nsoftware.Sys.Internal.Public.CertMgrLib.GetChain(hServerContext);
					int chainCount = nsoftware.Sys.Internal.Public.CertMgrLib.GetChainCount(hServerContext);
					for (int i = 0; i < chainCount; i++) {
						nint ptr = nsoftware.Sys.Internal.Public.CertMgrLib.GetChainElem(array);
						int chainElemCount = nsoftware.Sys.Internal.Public.CertMgrLib.GetChainElemCount(array);
						int num2 = 0;
						nint elementContext;
						do {
							// Get the certificate from the chain.
							elementContext = nsoftware.Sys.Internal.Public.CertMgrLib.GetCertContext(ptr);
							// Append the certificate in PEM form.
							if (pem.Length > 0) {
								pem += "\r\n";
							}
							pem += this.CertificateToPem(elementContext);
							// Move to the next element in the chain.
							ptr = nsoftware.Sys.Internal.Public.CertMgrLib.GetNextChainElem(ptr);
							num2++;
						} while (num2 < chainElemCount && nsoftware.Sys.Internal.Public.CertMgrLib.GetCertContext(ptr) != System.IntPtr.Zero);
						array = nsoftware.Sys.Internal.Public.CertMgrLib.GetNextChain(array);
					}
				} else {
					pem = this.CertificateToPem(certContext);
				}
			} finally {
				// The chain context is released on every path, including the exception paths
				// above.
				if (hServerContext != System.IntPtr.Zero) {
					nsoftware.Sys.Internal.Public.WinSSL.CertFreeCertificateChain(hServerContext);
				}
			}
			return num;
		}

		/// <summary>
		/// Reads header, maximum message and trailer sizes from the context and allocates a send
		/// buffer that fits one full record.
		/// </summary>
		private void AllocateStreamBuffers() {
			nsoftware.Sys.Internal.Public.SecPkgContext_StreamSizes streamSizes = default;
			int num = nsoftware.Sys.Internal.Public.SSLSockFilter.QueryContextAttributes(context, ref streamSizes);
			// Raise throws, so a failed query propagates out of ContinueHandshake before
			// NotifyHandshakeResult(null) runs.
			if (num != 0) {
				this.Raise(new System.SystemException("Could not retrieve needed SSL parameters from the system: 0x" + num.ToString("x")));
				return;
			}
			headerSize = streamSizes.cbHeader;
			maxMessageSize = streamSizes.cbMaximumMessage;
			trailerSize = streamSizes.cbTrailer;
			try {
				sendBuffer = new byte[headerSize + maxMessageSize + trailerSize];
			} catch (System.SystemException ex) {
				this.Raise(ex);
			}
		}

		private void ReportFailure(System.Exception error) {
			// Exceptions that are not TlsException are wrapped. The channel is told the connect
			// failed, and a SynchronizedComponent sink gets tlsError.A() and the original message.
			TlsException tlsError = ((!(error is TlsException)) ? new TlsException(error) : ((TlsException)error));
			if (channel != null) {
				channel.OnConnectFailed(tlsError);
			}
            if (logSink != null) {
                SynchronizedComponent component = logSink as SynchronizedComponent;
				if (component != null) {
					component.Report(tlsError.A(), error.Message);
                }
			}
        }

		/// <summary>
		/// Copies the native token into managed bytes and sends it tagged with mode 1 and its full
		/// length. Nothing is sent without a channel.
		/// </summary>
		private void SendBuffer(nsoftware.Sys.Internal.Public.SecBuffer buffer) {
			byte[] array = nsoftware.Sys.Internal.Public.SSLSockFilter.GetBuffer(buffer);
			if (channel != null) {
				channel.SendTagged(array, 0, array.Length, 1, array.Length);
			}
		}

		private void DeleteContext() {
			// Setting context to null afterwards makes later calls do nothing.
			if (context != null) {
				nsoftware.Sys.Internal.Public.WinSSL.DeleteSecurityContext(context);
				context = null;
			}
		}

		/// <summary>
		/// Applies a control token to the context, then calls InitalizeSecurityContext to get the
		/// closing message and sends it. If the control token call fails, it returns with
		/// encrypting still set.
		/// </summary>
		private void SendCloseNotify() {
			if (encrypting) {
				nsoftware.Sys.Internal.Public.SecBuffer secBuffer = default;
				uint securityAttributes = 0u;
				ulong timestamp = 0uL;
				int num = nsoftware.Sys.Internal.Public.SSLSockFilter.ApplyControlToken(ref secBuffer, ref context);
				if (num < 0) {
					return;
				}
				uint securityAttributes2 = 49436u;
				num = nsoftware.Sys.Internal.Public.SSLSockFilter.InitalizeSecurityContext(credentials.B(), targetHost, securityAttributes2, ref securityAttributes, ref timestamp, ref context, null, 0u, ref secBuffer);
				if (num >= 0 && nsoftware.Sys.Internal.Public.SSLSockFilter.GetPVBuffer(secBuffer) != System.IntPtr.Zero && secBuffer.cbBuffer != 0) {
					try {
						SendBuffer(secBuffer);
					} finally {
						nsoftware.Sys.Internal.Public.SSLSockFilter.FreeContextBuffer(secBuffer);
					}
				}
				encrypting = false;
			}
		}

		/// <summary>
		/// Errors are stored through SetError instead of thrown, so Shutdown carries on after a
		/// failed close.
		/// </summary>
		public void CloseConnection() {
			try {
				this.SendCloseNotify();
			}
			catch (System.Exception t) {
                ((SynchronizedComponent)this).SetError(t);
            }
		}

		/// <summary>
		/// Sends the close message, then calls Connect when the sink is a SecureSocketClient.
		/// </summary>
		private void Shutdown() {
			this.CloseConnection();
            if (logSink != null) {
                SecureSocketClient client = logSink as SecureSocketClient;
				if (client != null) {
					client.Connect();
                }
			}
        }

		/// <summary>
		/// Builds an alert with the given code from the session's credentials and context. A
		/// negative status throws TlsException, and a non-empty token is sent and then freed.
		/// </summary>
		private void SendAlert(bool isClient, int alertCode) {
			nsoftware.Sys.Internal.Public.SecBuffer alert = default;
			uint securityAttributes = 49436u;
			int num = nsoftware.Sys.Internal.Public.SSLSockFilter.BuildAlertMessage(ref alert, credentials.B(), context, securityAttributes, !clientSide, isClient, (uint)alertCode);
			if (num < 0) {
				throw new TlsException($"Error during build alert message: {nsoftware.Sys.Internal.Public.NSSystem.FormatMessage(num)}");
			}
			if (nsoftware.Sys.Internal.Public.SSLSockFilter.GetPVBuffer(alert) != System.IntPtr.Zero && alert.cbBuffer != 0) {
				try {
					SendBuffer(alert);
				} finally {
					nsoftware.Sys.Internal.Public.SSLSockFilter.FreeContextBuffer(alert);
				}
			}
		}

		/// <summary>
		/// Formats protocol, cipher, hash and key exchange names with their strengths from the
		/// context's connection info. Codes not listed are printed in hex.
		/// </summary>
		private string DescribeConnection() {
			nsoftware.Sys.Internal.Public.SecPkgContext_ConnectionInfo connectionInfo = default;
			string result;
			if (nsoftware.Sys.Internal.Public.SSLSockFilter.QueryContextAttributes(context, ref connectionInfo) != 0) {
				result = "Connection info not available.";
			} else {
				result = "Negotiated SSL parameters:";
				uint num = 0u;
				result += " Protocol: ";
				// Each protocol name covers a pair of bit values, for example 1024 or 2048 for
				// TLS1.2.
				switch (connectionInfo.dwProtocol) {
				case 1u:
				case 2u:
					result += "PCT1";
					break;
				case 4u:
				case 8u:
					result += "SSL2";
					break;
				case 16u:
				case 32u:
					result += "SSL3";
					break;
				case 64u:
				case 128u:
					result += "TLS1";
					break;
				case 256u:
				case 512u:
					result += "TLS1.1";
					break;
				case 1024u:
				case 2048u:
					result += "TLS1.2";
					break;
				default:
					result += connectionInfo.dwProtocol.ToString("X8");
					break;
				}
				result += " Cipher: ";
				switch (connectionInfo.aiCipher) {
				case 26113:
				case 26124:
					result += "DES";
					break;
				case 26114:
					result += "RC2";
					break;
				case 26115:
					result += "Triple DES";
					break;
				case 26122:
					result += "Skipjack";
					break;
				case 26126:
				case 26127:
				case 26128:
				case 26129:
					result += "AES";
					break;
				case 26625:
					result += "RC4";
					break;
				default:
					result += connectionInfo.aiCipher.ToString("X4");
					break;
				}
				result = result + " Cipher strength: " + connectionInfo.dwCipherStrength;
				result += " Hash: ";
				switch (connectionInfo.aiHash) {
				case 32771:
					result += "MD5";
					num = 128u;
					break;
				case 32772:
					result += "SHA";
					num = 160u;
					break;
				case 32780:
					result += "SHA256";
					num = 256u;
					break;
				case 32781:
					result += "SHA384";
					num = 384u;
					break;
				case 32782:
					result += "SHA512";
					num = 512u;
					break;
				default:
					result += connectionInfo.aiHash.ToString("X4");
					break;
				}
				// When the reported hash strength is 0, the size implied by the hash name is shown
				// instead. For example, SHA256 prints 256, and an unknown hash prints 0.
				result = result + " Hash strength: " + ((connectionInfo.dwHashStrength == 0) ? num : connectionInfo.dwHashStrength);
				result += " Key exchange: ";
				switch (connectionInfo.aiExch) {
				case 9216:
				case 41984:
					result += "RSA";
					break;
				case 43522:
					result += "DH Ephemeral";
					break;
				case 43524:
					result += "KEA";
					break;
				case 44550:
					result += "ECDH Ephemeral RSA";
					break;
				default:
					result += connectionInfo.aiExch.ToString("X4");
					break;
				}
				result = result + " Key exchange strength: " + connectionInfo.dwExchStrength;
			}
			return result;
		}

		/// <summary>
		/// Always throws the given exception, so code after a Raise call does not run.
		/// </summary>
		private void Raise(System.Exception error) {
			throw error;
		}

		/// <summary>
		/// A null argument means success. An error is wrapped as TlsException and stored with
		/// SetError. In both cases a SecureSocketClient sink gets Jv(tlsError) and the channel is
		/// flushed.
		/// </summary>
		private void NotifyHandshakeResult(System.Exception error) {
			TlsException tlsError = null;
			if (error != null) {
				if (error is TlsException) {
					tlsError = (TlsException)error;
				} else {
					tlsError = new TlsException(error);
				}
				((SynchronizedComponent)this).SetError(tlsError);
			}
			if (logSink != null) {
				SecureSocketClient client = logSink as SecureSocketClient;
				if (client != null) {
					client.Jv(tlsError);
				}
			}
			if (channel != null) {
				channel.Flush();
			}
		}

		/// <summary>
		/// Builds the ALPN extension from the comma-separated alpnProtocols, putting a length byte
		/// before each entry and skipping entries longer than 255. It returns null when
		/// StringUtil.fY rejects the string or the split is empty.
		/// </summary>
		private byte[] BuildAlpnExtension() {
			if (!StringUtil.fY(alpnProtocols)) {
				AlternateBuffer extension = new AlternateBuffer();
				var array = StringUtil.z(alpnProtocols, ",");
				byte[] result;
				if (array.Length == 0) {
					result = null;
				} else {
					AlternateBuffer protocolList = new AlternateBuffer();
					for (int i = 0; i < array.Length; i++) {
						if (array[i].Length <= 255) {
							protocolList.WriteByte((byte)(array[i].Length & 0xFF));
							protocolList.WriteBytes(StringUtil.fR(array[i]));
						}
					}
					byte[] array2 = protocolList.ToArray();
					// The header is the list length plus 6, the value 2, then the list length. For
					// example, "h2,http/1.1" gives a 12-byte list (1+2 and 1+8), so the values
					// written are 18, 2 and 12.
					extension.WriteInt32(array2.Length + 4 + 2);
					extension.WriteInt32(2);
					extension.WriteUInt16(array2.Length);
					extension.WriteBytes(array2);
					result = extension.ToArray();
				}
				return result;
			}
			return null;
		}

		/// <summary>
		/// Walks a ServerHello past the 5-byte record header, version, 32-byte random, session id,
		/// cipher suite and compression byte. It then reads the extensions and collects protocol
		/// names into selectedAlpn. It returns false on inconsistent lengths or when any read
		/// throws.
		/// </summary>
		private bool ParseServerHello(byte[] array, ref int offset) {
			try {
				ByteBuffer4 reader = new ByteBuffer4();
				reader.SetBuffer(array);
				reader.ReadByte();
				reader.ReadInt16();
				offset = reader.ReadInt16();
				// Rejects the record when its stated length plus the 5 header bytes exceeds the
				// array.
				if (offset + 5 > array.Length) {
					return false;
				}
				if (offset >= 16384) {
					logSink.OnTextReceived("Error in response record: The server returned a record larger than the maximum supported size (16K).");
				}
				reader.ReadByte();
				// From here on, offset holds the handshake body length, which is the value the
				// caller receives.
				offset = (int)reader.ReadInt24();
				reader.ReadInt16();
				reader.ReadBytes(32);
				reader.ReadBytes(reader.ReadByte());
				reader.ReadInt16();
				reader.ReadByte();
				int num = reader.ReadInt16();
				// The extensions must end exactly where the handshake body does. With 5 record
				// header bytes and 4 handshake header bytes, that is offset + 9.
				if (reader.GetPosition() + num != offset + 9) {
					return false;
				}
				while (num > 0) {
					int num2 = reader.ReadInt16();
					int num3 = reader.ReadInt16();
					switch (num2) {
					case 16: {
						int num4 = reader.ReadInt16();
						// Each name is a length byte followed by that many bytes. For example, a
						// 3-byte list holding 2 and then "h2" adds h2 and leaves 3 − (2+1) = 0.
						while (num4 > 0) {
							int num5 = reader.ReadByte();
							if (selectedAlpn.Length > 0) {
								selectedAlpn += ",";
							}
							selectedAlpn += StringUtil.fL(reader.ReadBytes(num5));
							num4 -= num5 + 1;
						}

						break;
						}
					default:
						reader.ReadBytes(num3);
						break;
					}
					// Each extension uses its 4-byte type and length header plus its data.
					num -= 4 + num3;
				}
				return true;
			} catch {
				return false;
			}
		}

		/// <summary>
		/// Returns the byte just after the 5-byte record header, or -1 when reading throws.
		/// </summary>
		private int GetHandshakeType(byte[] array) {
			try {
				ByteBuffer4 reader = new ByteBuffer4();
				reader.SetBuffer(array);
				reader.ReadByte();
				reader.ReadInt16();
				reader.ReadInt16();
				return reader.ReadByte();
			} catch {
				return -1;
			}
		}

		/// <summary>
		/// Skips the record header, handshake header, version, random and session id, then appends
		/// CipherSuite.x of each 2-byte suite code. A read failure ends the list early.
		/// </summary>
		private string DescribeCipherSuites(byte[] array) {
			TextBuilder2 text = new TextBuilder2();
			try {
				ByteBuffer4 reader = new ByteBuffer4();
				reader.SetBuffer(array);
				reader.ReadByte();
				reader.ReadInt16();
				reader.ReadInt16();
				reader.ReadByte();
				reader.ReadInt24();
				reader.ReadInt16();
				reader.ReadBytes(32);
				reader.ReadBytes(reader.ReadByte());
				// The length is in bytes at two per suite, so a value of 6 gives three entries.
				int num = reader.ReadInt16() / 2;
				text.RY("Cipher Suites:\r\n    ");
				for (int i = 0; i < num; i++) {
					int num2 = reader.ReadInt16() & 0xFFFF;
					if (i > 0) {
						text.RY(";\r\n    ");
					}
					text.RY(CipherSuite.x(num2));
				}
			} catch {
				text.V(0);
			}
			string result = text.s();
			return result;
		}

		/// <summary>
		/// Reads the single 2-byte suite code that follows the session id.
		/// </summary>
		private string DescribeSelectedCipher(byte[] array) {
			TextBuilder2 text = new TextBuilder2();
			try {
				ByteBuffer4 reader = new ByteBuffer4();
				reader.SetBuffer(array);
				reader.ReadByte();
				reader.ReadInt16();
				reader.ReadInt16();
				reader.ReadByte();
				reader.ReadInt24();
				reader.ReadInt16();
				reader.ReadBytes(32);
				reader.ReadBytes(reader.ReadByte());
				int connSpec = reader.ReadInt16() & 0xFFFF;
				text.RY("Selected Cipher Suite: ");
				text.RY(CipherSuite.x(connSpec));
			}
			catch {
				text.V(0);
			}
			string s = text.s();
			return s;
		}

		/// <summary>
		/// Reads the 2-byte version from the record header. For example, 771 prints TLS1.2 and an
		/// unlisted value prints its decimal number.
		/// </summary>
		private string DescribeVersion(byte[] array) {
			TextBuilder2 text = new TextBuilder2();
			try {
				ByteBuffer4 reader = new ByteBuffer4();
				reader.SetBuffer(array);
				reader.ReadByte();
				int num = reader.ReadInt16();
				text.RY("Selected TLS Version: ");
				switch (num) {
				case 769:
					text.RY("TLS1.0");
					break;
				case 770:
					text.RY("TLS1.1");
					break;
				case 771:
					text.RY("TLS1.2");
					break;
				case 768:
					text.RY("SSL3.0");
					break;
				default:
					text.RY("Unknown (" + num + ")");
					break;
				}
			}
			catch {
				text.V(0);
			}
			string s = text.s();
			return s;
		}

		/// <summary>
		/// A name is printed when either bit of its pair is set. For example, flags 0xC00 | 0x40
		/// print TLS1.2 and TLS1.0.
		/// </summary>
		private string DescribeProtocols(int flags) {
			string text = "Enabling TLS versions: ";
			if ((flags & 0xC00) != 0) {
				text += "TLS1.2 ";
			}
			if ((flags & 0x300) != 0) {
				text += "TLS1.1 ";
			}
			if ((flags & 0xC0) != 0) {
				text += "TLS1.0 ";
			}
			if ((flags & 0x30) != 0) {
				text += "SSL3.0 ";
			}
			if ((flags & 0xC) != 0) {
				text += "SSL2.0 ";
			}
			if ((flags & 0xC0000000u) != 0) {
				text += "UNI ";
			}
			if ((flags & 3) != 0) {
				text += "PCT1";
			}
			string result = text;
			return result;
		}
	}
}
