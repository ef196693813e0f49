/*
 * Runs a TLS/SSL session over a HandshakeStream, using the Windows security-context API (SSPI) and
 * the certificate chain API. Open acquires or reuses credentials and, on the client side, sends
 * the first handshake token. Incoming bytes arrive through ReceiveRecord and go into recordBuffer.
 * ProcessReceived then loops through ContinueHandshake until the context is established, and
 * through DecryptRecords after that. Outgoing data goes through EncryptAndSend in chunks that fit
 * the negotiated message size. Open must run first, because it allocates recordBuffer and sets
 * stream.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices.ComTypes;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys;
using System.Net.NetworkInformation;
using System.Threading;

namespace SqlFunctions {
internal sealed class SslSession : ScriptedSession, ConnectionHandler {
		public static bool IsWindowsXP = false;
public static bool IsAlpnSupported = false;
/// <summary>
/// Computes the platform flags once per process. IsAlpnSupported treats the high 16 bits of the NT
/// version as major and the low 16 bits as minor. For example, 6.3 gives true, 6.2 gives false and
/// 10.0 gives true. If the version query throws, the flag stays false.
/// </summary>
static SslSession() {
Version aa = System.Environment.OSVersion.Version;
IsWindowsXP = aa.Major == 5 && aa.Minor == 1;
try {
int ab=nsoftware.Sys.Internal.Public.RtlLib.GetWin32NTVersion();
int ac=ab&65535;
int ad=ab>>16;
IsAlpnSupported=ad>6||(ad==6 && !(ac<3));
} catch(Exception) {}
}
private bool isSecure = false;
private bool contextEstablished = false;
private bool remoteClosed = false;
private bool isHandshaking = false;
private bool isClient = true;
private bool renegotiateRequested = false;
private bool reuseCredentials = false;
private bool verifyPeer = true;
private bool credentialSwitch = false;
private bool includeChain = false;
private bool allowRenegotiation = true;
private int credentialMode = 0;
private int credentialFlags = 0;
private int policyFlags = 0;
/// <summary>
/// Count of decrypted bytes at the front of recordBuffer. Bytes from here up to bufferLength are
/// still encrypted or handshake data.
/// </summary>
private int plainLength = 0;
private int bufferLength = 0;
private int headerSize = 0;
private int maxMessageSize = 0;
private int trailerSize = 0;
private int chainFlags = 0;
private string certificateName = "";
private string targetName = "";
private string storeName = "";
private string alpnProtocols = "";
private string negotiatedProtocols = "";
/// <summary>
/// Holds plaintext followed by pending raw bytes. Open sizes it to 65536, and ReceiveRecord grows
/// it when an incoming block does not fit.
/// </summary>
private byte[] recordBuffer = null;
private byte[] sendBuffer = null;
/// <summary>
/// Sending and receiving use separate locks, so an encrypt can overlap a receive.
/// </summary>
private object sendLock = new object();
private object receiveLock = new object();
private CredentialHandle credentials = null;
private nsoftware.Sys.Internal.Public.SecHandle securityContext = null;
private Certificate handleProvider = null;
private HandshakeStream stream = null;
private IFirewallListener logger = null;
/// <summary>
/// The flags set here are passed unchanged to credential acquisition in Open. The last argument is
/// the same field that SetCheckRevocation changes, and it decides whether VerifyCertificate exports
/// the whole chain.
/// </summary>
public SslSession(bool aa, bool ab, int ac, string ad, int ae, bool af, int ag, bool ah): base(new object()) {
isClient = aa;
credentialSwitch = ab;
credentialMode = ac;
storeName = ad;
policyFlags = ae;
this.reuseCredentials = af;
chainFlags = ag;
includeChain = ah;
}
/// <summary>
/// Releases the security context if the object is finalized without an explicit teardown, and
/// swallows any error.
/// </summary>
~SslSession() {
try {
DeleteContext();
} catch {
}
}
public void SetCertificateName(string aa) {
certificateName = aa;
}
public void SetTargetName(string aa) {
targetName = aa;
}
public void SetVerifyPeer(bool aa) {
this.verifyPeer = aa;
}
public void SetHandleProvider(Certificate aa) {
handleProvider = aa;
}
public object GetCredentials() {
object aa = credentials;
return aa;
}
public void SetCredentials(object aa) {
credentials = (CredentialHandle)aa;
}
public void SetCredentialFlags(int aa) {
this.credentialFlags = aa;
}
public void SetStatusCallback(CacheManager aa) {
}
public void SetLogger(IFirewallListener aa) {
logger = aa;
}
public void SetReuseCredentials(bool aa) {
this.reuseCredentials = aa;
}
public void SetCheckRevocation(bool aa) {
includeChain = aa;
}
public void SetAllowRenegotiation(bool aa) {
allowRenegotiation = aa;
}
public object GetSecurityContext() {
object aa = securityContext;
return aa;
}
public void SetAlpnProtocols(string aa) {
alpnProtocols = aa;
}
public string IsWindowsPlatform() {
string aa = negotiatedProtocols;
return aa;
}
/// <summary>
/// Resets per-connection state and negotiatedProtocols before any handshake bytes are parsed.
/// Cached credentials survive only when reuse is on and L(...) returns true for the current
/// settings; otherwise they are disposed and new ones are acquired. A credential failure surfaces
/// as error 273. Only the client sends first; a server waits for the peer's hello in ReceiveRecord.
/// </summary>
public void Open(HandshakeStream aa) {
	 stream = aa;
	 recordBuffer = new byte[65536];
	 this.remoteClosed = false;
	 isSecure = contextEstablished = false;
	 negotiatedProtocols = "";
	 isHandshaking = true;
	 IntPtr ab;
	 try {
		 ab = handleProvider == null ? IntPtr.Zero : handleProvider.Mc();
		 if( this.reuseCredentials && credentials != null && credentials.L(this.credentialFlags, isClient, this.verifyPeer, credentialSwitch, credentialMode, certificateName, storeName, ab)==false) {
			 credentials.Dispose();
			 credentials = null;
		 }
		 if(this.reuseCredentials==false || credentials==null) {
			 try {
				 SecHandle ac = null;
				 if(credentials != null) {
					 credentials.Dispose();
					 credentials = null;
				 }
				 ac = CertLib.AcquireCredentials(this.credentialFlags,isClient,this.verifyPeer,credentialSwitch,credentialMode,certificateName,storeName,ab,null);
				 credentials = new CredentialHandle(ac);
				 credentials.q(this.credentialFlags,isClient,this.verifyPeer,credentialSwitch,credentialMode,certificateName,storeName,ab);
				 logger.RaiseDebugMessage(DescribeProtocols(this.credentialFlags));
			 } catch (NSSystemException ad) {
				 throw new ExceptionFormatter(ad, 273, ad.Message);
			 }
		 }
		 if(isClient) {
			 logger.RaiseDebugMessage("Starting secure channel handshake.");
			 StartHandshake();
		 }
		 plainLength = this.bufferLength;
	 } catch(Exception ae) {
		throw new ExceptionFormatter(ae);
	 }
}
/// <summary>
/// Returns false while handshaking, so callers never read handshake bytes as data.
/// </summary>
public bool HasPendingData() {
if(isSecure) {
return plainLength>0;
}
else {
if(isHandshaking==false) {
return this.bufferLength>0;
}
else {
return false;
}
}
}
/// <summary>
/// Copies from the front of recordBuffer and shifts the rest down. For example, with bufferLength
/// 10, plainLength 10 and a request for 4, 4 bytes are returned and both counts drop to 6. When the
/// peer has closed and the buffer has drained, a close notify is sent before the stream is
/// signalled.
/// </summary>
public int Read(byte[] aa, int ab, int ac) {
ac=System.Math.Min(aa.Length-ab, ac);
if(isSecure) {
ac=System.Math.Min(plainLength, ac);
} else {
ac=System.Math.Min(this.bufferLength, ac);
}
Array.Copy(recordBuffer, 0, aa, ab, ac);
Array.Copy(recordBuffer, ac, recordBuffer, 0, this.bufferLength-ac);
this.bufferLength-=ac;
if(isSecure) {
	plainLength-=ac;
}
if(this.remoteClosed&&this.bufferLength==0) {
SendCloseNotify();
stream.Go(true);
}
return ac;
}
public void ReceiveRecord(byte[] aa, int ab, int ac) {
bool ae = false;
try {
Monitor.Enter(receiveLock,ref ae);
// Growth example: with a 65536-byte buffer, bufferLength 65000 and 1000 new bytes, the new array
// holds 66001 bytes.
if(ac > recordBuffer.Length - this.bufferLength) {
byte[] ad = new byte[this.bufferLength+ac+1];
Array.Copy(recordBuffer, 0, ad, 0, recordBuffer.Length);
recordBuffer=ad;
}
Array.Copy(aa, ab, recordBuffer, this.bufferLength, ac);
ProcessReceived(ac);
} finally {
if(ae) {
Monitor.Exit(receiveLock);
}
}
}
/// <summary>
/// A zero count means the connection ended. During a handshake it only ends handshaking, without
/// reporting an error. Otherwise the loop continues while the current step reports more work. A
/// renegotiation flagged by DecryptRecords flips a server back into handshaking inside the loop,
/// while a client restarts the handshake after the loop.
/// </summary>
private void ProcessReceived(int aa) {
	if(aa == 0) {
		if(isHandshaking) {
			string ab = "Remote end disconnected during SSL handshake.";
			logger.RaiseDebugMessage(ab);
isHandshaking = false;
		} 
	} else {
		this.bufferLength+=aa;
		if(isHandshaking) {
			logger.RaiseDebugMessage("Receiving "+aa+" bytes of handshake data.");
		}
		bool ac = isSecure || isHandshaking;
		while(ac) {
			if(renegotiateRequested && !isClient) {
				isHandshaking = true;
				renegotiateRequested = false;
			}
			if(isHandshaking) {
				ac = ContinueHandshake();
			} else if(isSecure) {
				ac = this.DecryptRecords();
			}
		}
	}
	if(renegotiateRequested) {
	if(isClient) {
	StartHandshake();
	}
	isHandshaking = true;
	renegotiateRequested = false;
	}
	// Outside a handshake, the usable bytes are offered to the stream. Whatever count it returns
	// is removed from the front, and both counters are kept in step.
	if(isHandshaking == false) {
		int ad = isSecure ? plainLength : this.bufferLength;
		ad = stream.nC(recordBuffer, 0, ad);
		if(isSecure) {
			plainLength -= ad;
		}
		this.bufferLength -= ad;
		Array.Copy(recordBuffer, ad, recordBuffer, 0, this.bufferLength);
	}
	if(this.remoteClosed&&this.bufferLength==0) {
		stream.Go(true);
	}
}
/// <summary>
/// The last argument is a mode. With 2, a copy of each plaintext chunk is also handed to the
/// stream, and with 3 null is handed instead. Calls made during a handshake fail with a
/// SocketException. Before a context exists, the bytes pass through unencrypted with the caller's
/// mode.
/// </summary>
public void EncryptAndSend(byte[] aa, int ab, int ac, int ad) {
object ak = sendLock;
bool aj = false;
try {
Monitor.Enter(ak,ref aj);
ThrowPendingExceptions();
if(isHandshaking) {
throw new SocketException(10035);
}
if(contextEstablished) {
int ae = 0;
// Splits the data by maxMessageSize. For example, 40000 bytes with a 16384 maximum go out as
// 16384, 16384 and 7232. Each chunk is placed after headerSize in sendBuffer so the header and
// trailer fit around it.
while(ac>0) {
int af = System.Math.Min(ac, maxMessageSize);
Array.Copy(aa, ab, sendBuffer, headerSize, af);
int ag = 0;
try  {
ag = SSLSockFilter.Encrypt(sendBuffer, headerSize, this.trailerSize, af, securityContext);
} catch(NSSystemException ah) {
throw new ExceptionFormatter(ah,283,ah.Message);
}
stream.j(sendBuffer, 0, ag, 1, af);
if(ad == 2) {
	byte[] ai = new byte[af];
	Array.Copy(aa, ab, ai, 0, af);
	stream.GY(ai);
}
else if(ad == 3) {
	stream.GY(null);
}
ac -= af;
ab += af;
ae += af;
}
} else {
stream.j(aa, ab, ac, ad, ac);
}
} finally {
if(aj) {
Monitor.Exit(ak);
}
}
}
/// <summary>
/// The ALPN extension is dropped, with a warning, when the OS check in the static constructor
/// failed. isHandshaking is set only when the first call returns 590610 with a non-empty token. The
/// token buffer is freed even if sending it throws.
/// </summary>
private void StartHandshake() {
	SecBuffer aa = new SecBuffer();
	uint ab;
	uint ac = 0;
	UInt64 ad = 0;
	ab = 49436;
	int ae = 0;
	byte[] af = BuildAlpnExtension();
	if(af != null && !IsAlpnSupported) {
		af = null;
		if(logger != null) {
			logger.RaiseDebugMessage("WARNING: The ALPN extension is not supported on this system. The ALPN extension is only supported on Windows 8.1/Windows Server 2012 or later.");
		}
	}
	if(af == null) {
		ae = SSLSockFilter.InitalizeSecurityContext(credentials.O(), targetName, ab, ref ac, ref ad, ref securityContext, null, 0, ref aa);
	} else {
		ae = SSLSockFilter.InitalizeSecurityContext(credentials.O(), targetName, ab, ref ac, ref ad, ref securityContext, af, 18, ref aa);
	}
	if(ae == 590610 && aa.cbBuffer != 0 && SSLSockFilter.GetPVBuffer(aa) != IntPtr.Zero) {
		try {
			if(logger != null) {
				logger.RaiseDebugMessage(DescribeCipherSuites(SSLSockFilter.GetBuffer(aa)));
				logger.RaiseDebugMessage("Sending "+aa.cbBuffer+" bytes of handshake data.");
			}
			SendToken(aa);
			isHandshaking = true;
		} finally {
			SSLSockFilter.FreeContextBuffer(aa);
		}
	}
}
/// <summary>
/// Feeds the buffered handshake bytes to the security context, sends any reply token and logs hello
/// details. ag is true when acting as the server, and a verifying server ORs 2 into the request
/// flags. Status -2146893032 returns false, so the receive loop waits for more bytes.
/// </summary>
private bool ContinueHandshake() {
	SecBuffer[] aa = new SecBuffer[2];
	SecBuffer ab = new SecBuffer();
	uint ac = 49436;
	uint ad = 0;
	UInt64 ae = 0;
	int af = 0;
	bool ag = !isClient;
	string ah = ag ? "client" : "server";
	string aj;
	if(ag && this.verifyPeer) {
		ac |= 2;
	}
	af = SSLSockFilter.GetSecurityContext(recordBuffer, aa, ac, credentials.O(), ag, this.bufferLength, plainLength, ref ab, ref securityContext, ref ad, ref ae);
	if(af == 0 || af == 590610 || (af < 0 && (ad & 16384) != 0)) {
		if(ag) {
			if(GetHandshakeType(recordBuffer) == 1) {
				logger.RaiseDebugMessage(DescribeCipherSuites(recordBuffer));
				logger.RaiseDebugMessage(DescribeTlsVersion(SSLSockFilter.GetBuffer(ab)));
				logger.RaiseDebugMessage(DescribeSelectedCipher(SSLSockFilter.GetBuffer(ab)));
			}
		} else {
			if(GetHandshakeType(recordBuffer) == 2) {
				int ai = 0;
				if(ParseServerHello(recordBuffer, ref ai)) {
					logger.RaiseDebugMessage(DescribeTlsVersion(recordBuffer));
					logger.RaiseDebugMessage(DescribeSelectedCipher(recordBuffer));
					if(ai >= 16384) {
						logger.RaiseDebugMessage("Error in response record: The server returned a record larger than the maximum supported size (16K).");
					}
				}
			}
		}
		if(ab.cbBuffer != 0 && SSLSockFilter.GetPVBuffer(ab) != IntPtr.Zero) {
			try {
				logger.RaiseDebugMessage("Sending "+ab.cbBuffer+" bytes of handshake data.");
				SendToken(ab);
			} finally {
				SSLSockFilter.FreeContextBuffer(ab);
			}
		}
	}
	if(af == -2146893032) {
		return false;
	}
	// A negative status ends the handshake, reports error 276 through CompleteHandshake and shuts
	// the connection down.
	if(af < 0) {
		aj = string.Format("Error during handshake: {0}", NSSystem.FormatMessage(af));
		isHandshaking = false;
		CompleteHandshake(new ExceptionFormatter(276, aj));
		AbortConnection();
	}
	// Keeps only the plaintext prefix, then lets SaveExtra append any bytes that the handshake
	// call left unconsumed.
	this.bufferLength = plainLength;
	SSLSockFilter.SaveExtra(recordBuffer, aa, ref this.bufferLength);
	if(af == 0) {
		// The peer certificate is checked unless this is a server with verifyPeer off. The logger
		// receives the PEM, subject, issuer and status text. It can flip aq[0] to accept or reject
		// the certificate whatever the chain result was.
		if(!(ag && !this.verifyPeer)) {
			IntPtr ak = IntPtr.Zero;
			string al = null;
			string am = null;
			string an = null;
			string ao = null;
			try {
				int ap = SSLSockFilter.QueryContextAttributes(securityContext, ref ak);
				if(ap != 0) {
					aj = "Can't find " + ah + " certificate. Error " + ap.ToString("X8");
					logger.RaiseDebugMessage(aj);
					NotifyError(new ExceptionFormatter(280, aj));
				} else {
					ap = VerifyCertificate(ak, ag ? "" : targetName, (uint)(ag ? 1 : 2), ref al, ref am, ref an, ref ao);
					if(ap != 0) {
						aj = "Error verifying " + ah + " certificate: " + ap.ToString("X8");
						logger.RaiseDebugMessage(aj);
						NotifyError(new ExceptionFormatter(280, aj));
					}
				}
				bool[] aq = new bool[] { ap == 0 };
				logger.ProcessAuthChallenge(Utf8Encoder.xQ(ao), am, an, al, aq);
				if(!aq[0]) {
					logger.RaiseDebugMessage(ah + " certificate verification failed. Aborting connection...");
					CompleteHandshake(new SystemException(ah + " certificate verification failed. Connection aborted."));
					return false;
				}
			} finally {
				if(ak != IntPtr.Zero) {
					WinSSL.CertFreeCertificateContext(ak);
				}
			}
		}
		// Success makes the session secure, fetches the stream sizes that EncryptAndSend needs,
		// and signals completion with no error.
		isHandshaking = false;
		isSecure = contextEstablished = true;
		logger.RaiseDebugMessage(DescribeConnection());
		QueryStreamSizes();
		CompleteHandshake(null);
	}
	// Returns true so the receive loop makes another pass.
	if(af == 590624) {
		logger.RaiseDebugMessage("Client certificate requested from server.");
		return true;
	}
	return this.bufferLength > plainLength;
}
private string CertificateToPem(IntPtr aa) {
	byte[] ab = CertLib.GetDEREncoded(aa);
	if(ab == null || ab.Length == 0) {
		throw new Exception();
	}
	byte[] ac = Utf8Encoder.I(Utf8Encoder.r(ab), "CERTIFICATE");
	return Utf8Encoder.xa(ac);
}
/// <summary>
/// Decrypts the records after plainLength. LocateData then moves the plaintext boundary, and the
/// method returns true while undecrypted bytes remain. On Windows XP, a success with an empty
/// type-1 buffer and a first pending byte of 21 is treated the same as the end-of-session status.
/// </summary>
private bool DecryptRecords() {
	SecBuffer[] aa = new SecBuffer[4];
	int ab = SSLSockFilter.DecryptData(aa, securityContext, recordBuffer, plainLength, this.bufferLength);
	if(ab == -2146893032) {
		return false;
	}
	if(IsWindowsXP && ab == 0) {
		for(int ac = 1; ac < aa.Length; ac++) {
			if(aa[ac].BufferType == 1 && aa[ac].cbBuffer == 0) {
				if(recordBuffer[plainLength] == 21) {
					ab = 590615;
				}
				break;
			}
		}
	}
	// At end of session, secure mode is cleared and a close notify is sent back. A renegotiation
	// request is either queued or refused with a NO_RENEGOTIATION alert. Any other error aborts
	// the connection when renegotiation is disabled, and then throws error 284.
	if(ab == 590615) {
		this.remoteClosed = true;
		isSecure = false;
		logger.RaiseDebugMessage("Remote end signaled end of session.");
		if(contextEstablished) {
			SendCloseNotify();
		}
	} else if(ab == 590625) {
		if(allowRenegotiation) {
			renegotiateRequested = true;
		} else {
			logger.RaiseDebugMessage("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
			SendAlert(false, 100);
		}
	} else if(ab != 0) {
		if(!allowRenegotiation) {
			AbortConnection();
		}
		string ad = "Error decrypting data: " + NSSystem.FormatMessage(ab);
		throw new ExceptionFormatter(284, ad);
	}
	SSLSockFilter.LocateData(recordBuffer, aa, ref plainLength, ref this.bufferLength);
	return isSecure && this.bufferLength > plainLength;
}
/// <summary>
/// Builds the chain and checks its policy. It outputs the subject, the issuer, a status text and
/// the PEM certificates, and returns the policy error code, which is 0 when the chain passes. The
/// text has the form "name [code] message"; for an unknown code with the name "host" it reads "host
/// [XXXXXXXX] (unknown status code)". A passing chain gives exactly "OK".
/// </summary>
private int VerifyCertificate(IntPtr aa, string ab, uint ac, ref string ad, ref string ae, ref string af, ref string ag) {
	IntPtr ah = IntPtr.Zero;
	ag = "";
	int ai = 0;
	ae = CertLib.GetSubject(aa);
	af = CertLib.GetIssuer(aa);
	try {
		try {
			ah = CertMgrLib.GetChainContext(aa, chainFlags);
		} catch(NSSystemException aj) {
			ai = 274;
			Fail(new ExceptionFormatter(aj));
			return ai;
		}
		CERT_CHAIN_POLICY_STATUS ak = new CERT_CHAIN_POLICY_STATUS();
		if(!SSLSockFilter.VerifyCertificateChainPolicy(ab, ah, ac, policyFlags, ref ak)) {
			ai = 275;
			string al = "Cannot verify certificate chain: " + NSSystem.FormatLastError();
			Fail(new ExceptionFormatter(275, al));
			return ai;
		}
		ai = (int)ak.dwError;
		ad = ab + " [" + ak.dwError.ToString("X8") + "] ";
		switch(ak.dwError) {
			case 0:
				ad = "OK";
				break;
			case 0x80096004:
				ad = ad + "The signature of the certificate cannot be verified.";
				break;
			case 0x80096019:
				ad = ad + "The certificate's basic constraints are invalid or missing.";
				break;
			case 0x80092010:
				ad = ad + "The certificate or signature has been revoked.";
				break;
			case 0x80092013:
				ad = ad + "Since the revocation server was offline, the called function was not able to complete the revocation check.";
				break;
			case 0x800B0101:
				ad = ad + "A required certificate is not within its validity period.";
				break;
			case 0x800B0102:
				ad = ad + "The validity periods of the certification chain do not nest correctly.";
				break;
			case 0x800B0103:
				ad = ad + "A certificate that can only be used as an end-entity is being used as a CA or visa versa.";
				break;
			case 0x800B0106:
				ad = ad + "A certificate is being used for a non permitted purpose.";
				break;
			case 0x800B0109:
				ad = ad + "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
				break;
			case 0x800B010A:
				ad = ad + "A chain of certificates was not correctly created.";
				break;
			case 0x800B010C:
				ad = ad + "A certificate in the chain has been explicitly revoked by its issuer.";
				break;
			case 0x800B010D:
				ad = ad + "The root certificate is a testing certificate and policy settings disallow test certificates.";
				break;
			case 0x800B010E:
				ad = ad + "The revocation process could not continue. The certificates could not be checked.";
				break;
			case 0x800B010F:
				ad = ad + "The certificate's CN name does not match the passed value.";
				break;
			case 0x800B0110:
				ad = ad + "The certificate is not valid for the requested usage.";
				break;
			default:
				ad = ad + "(unknown status code)";
				break;
		}
		// With includeChain set, every certificate of every chain is exported as PEM, joined by
		// CRLF. Otherwise only the peer certificate is exported.
		if(includeChain && ah != IntPtr.Zero) {
			IntPtr am = CertMgrLib.GetChain(ah);
			int an = CertMgrLib.GetChainCount(ah);
			for(int ao = 0; ao < an; ao++) {
				IntPtr ap = CertMgrLib.GetChainElem(am);
				int aq = CertMgrLib.GetChainElemCount(am);
				for(int ar = 0; ar < aq && CertMgrLib.GetCertContext(ap) != IntPtr.Zero; ar++) {
					IntPtr @as = CertMgrLib.GetCertContext(ap);
					if(ag.Length > 0) {
						ag = ag + "\r\n";
					}
					ag = ag + CertificateToPem(@as);
					ap = CertMgrLib.GetNextChainElem(ap);
				}
				am = CertMgrLib.GetNextChain(am);
			}
		} else {
			ag = CertificateToPem(aa);
		}
	} finally {
		if(ah != IntPtr.Zero) {
			WinSSL.CertFreeCertificateChain(ah);
		}
	}
	return ai;
}
/// <summary>
/// The send buffer size is header + maximum message + trailer. For example, 5 + 16384 + 36 gives
/// 16425.
/// </summary>
private void QueryStreamSizes() {
	SecPkgContext_StreamSizes aa = new SecPkgContext_StreamSizes();
	int ab = SSLSockFilter.QueryContextAttributes(securityContext, ref aa);
	if(ab != 0) {
		Fail(new SystemException("Could not retrieve needed SSL parameters from the system: 0x" + ab.ToString("x")));
	} else {
		headerSize = aa.cbHeader;
		maxMessageSize = aa.cbMaximumMessage;
		this.trailerSize = aa.cbTrailer;
		try {
			sendBuffer = new byte[headerSize + maxMessageSize + this.trailerSize];
		} catch(SystemException ac) {
			Fail(ac);
		}
	}
}
/// <summary>
/// Hands the error to the stream and, when the logger is a SessionBase, raises its OnError.
/// </summary>
private void NotifyError(Exception aa) {
	ExceptionFormatter ab;
	 if(aa is ExceptionFormatter) {
	 ab = (ExceptionFormatter)aa;
	 } else {
	 ab = new ExceptionFormatter(aa);
	 }
	if(stream != null) {
	stream.Gb(ab);
	}
	if(logger != null && logger is SessionBase) {
	((SessionBase)logger).OnError(ab.W(), aa.Message);
	}
}
private void SendToken(SecBuffer aa) {
	byte[] ab = SSLSockFilter.GetBuffer(aa);	
	if(stream != null) {
	stream.j(ab, 0, ab.Length, 1, ab.Length);
	}
}
private void DeleteContext() {
	if(securityContext != null) {
	WinSSL.DeleteSecurityContext(securityContext);
	securityContext = null;
	}
}
/// <summary>
/// Does nothing until the context is established. contextEstablished is cleared only after the
/// control token is applied, so a later call does not repeat the close.
/// </summary>
private void SendCloseNotify() {
	SecBuffer aa = new SecBuffer();
	uint ab;
	uint ac = 0;
	UInt64 ad = 0;
	if(contextEstablished) {
	if(SSLSockFilter.ApplyControlToken(ref aa, ref securityContext) >= 0) {
	int ae;
	ab = 49436;
	ae = SSLSockFilter.InitalizeSecurityContext(credentials.O(), targetName, ab, ref ac, ref ad, ref securityContext, null, 0, ref aa);
	if(ae >= 0) {
		if(SSLSockFilter.GetPVBuffer(aa) != IntPtr.Zero  &&  aa.cbBuffer != 0) {
				try {
				SendToken(aa);

			} finally {
				SSLSockFilter.FreeContextBuffer(aa);
			}
		}
		}
		contextEstablished = false;
}
}
}
			/// <summary>
			/// Records shutdown failures on the session instead of throwing them.
			/// </summary>
			public void Shutdown() {
				try {
					SendCloseNotify();
				} catch(Exception aa) {
					((SessionBase)this).RecordException(aa);
				}
			}
private void AbortConnection() {
Shutdown();
			if(logger != null && logger is ProxyConnection) {
				((ProxyConnection)logger).Connect();
			}
}
/// <summary>
/// Any negative status from building the alert throws, and a non-empty token is sent.
/// </summary>
private void SendAlert(bool aa, int ab) {
	SecBuffer ac = new SecBuffer();
	uint ad = 49436;
	int ae = SSLSockFilter.BuildAlertMessage(ref ac, credentials.O(), securityContext, ad, !isClient, aa, (uint)ab);
	if(ae < 0) {
	throw new ExceptionFormatter(string.Format("Error during build alert message: {0}", NSSystem.FormatMessage(ae)));
	}
	if(SSLSockFilter.GetPVBuffer(ac) != IntPtr.Zero  &&  ac.cbBuffer != 0) {
	try {
	SendToken(ac);
	} finally {
	SSLSockFilter.FreeContextBuffer(ac);
	}
	}
}
/// <summary>
/// Each protocol has two bit values that map to one name; an unmapped value prints as 8 hex digits.
/// When the reported hash strength is 0, the nominal size is used, so SHA256 reports 256.
/// </summary>
private string DescribeConnection() {
	SecPkgContext_ConnectionInfo aa = new SecPkgContext_ConnectionInfo();
	if(SSLSockFilter.QueryContextAttributes(securityContext, ref aa) != 0) {
		return "Connection info not available.";
	}
	string ab = "Negotiated SSL parameters:";
	uint ac = 0;
	ab += " Protocol: ";
	switch(aa.dwProtocol) {
		case 1:
		case 2:
			ab += "PCT1";
			break;
		case 4:
		case 8:
			ab += "SSL2";
			break;
		case 16:
		case 32:
			ab += "SSL3";
			break;
		case 64:
		case 128:
			ab += "TLS1";
			break;
		case 256:
		case 512:
			ab += "TLS1.1";
			break;
		case 1024:
		case 2048:
			ab += "TLS1.2";
			break;
		default:
			ab += aa.dwProtocol.ToString("X8");
			break;
	}
	ab += " Cipher: ";
	switch(aa.aiCipher) {
		case 26625:
			ab += "RC4";
			break;
		case 26115:
			ab += "Triple DES";
			break;
		case 26114:
			ab += "RC2";
			break;
		case 26113:
		case 26124:
			ab += "DES";
			break;
		case 26122:
			ab += "Skipjack";
			break;
		case 26126:
		case 26127:
		case 26128:
		case 26129:
			ab += "AES";
			break;
		default:
			ab += aa.aiCipher.ToString("X4");
			break;
	}
	ab = ab + " Cipher strength: " + aa.dwCipherStrength;
	ab += " Hash: ";
	switch(aa.aiHash) {
		case 32771:
			ab += "MD5";
			ac = 128;
			break;
		case 32772:
			ab += "SHA";
			ac = 160;
			break;
		case 32780:
			ab += "SHA256";
			ac = 256;
			break;
		case 32781:
			ab += "SHA384";
			ac = 384;
			break;
		case 32782:
			ab += "SHA512";
			ac = 512;
			break;
		default:
			ab += aa.aiHash.ToString("X4");
			break;
	}
	ab = ab + " Hash strength: " + (aa.dwHashStrength == 0 ? ac : aa.dwHashStrength);
	ab += " Key exchange: ";
	switch(aa.aiExch) {
		case 9216:
		case 41984:
			ab += "RSA";
			break;
		case 43524:
			ab += "KEA";
			break;
		case 43522:
			ab += "DH Ephemeral";
			break;
		case 44550:
			ab += "ECDH Ephemeral RSA";
			break;
		default:
			ab += aa.aiExch.ToString("X4");
			break;
	}
	ab = ab + " Key exchange strength: " + aa.dwExchStrength;
	return ab;
}
/// <summary>
/// Always throws, so callers leave by exception.
/// </summary>
private void Fail(Exception aa) {
throw aa;
}
/// <summary>
/// Records any error on the session. A ProxyConnection logger is notified with null on success, and
/// the stream is signalled in both cases.
/// </summary>
private void CompleteHandshake(Exception aa) {
ExceptionFormatter ab = null;
if(aa != null) {
if(aa is ExceptionFormatter) {
ab = (ExceptionFormatter)aa;
} else {
ab = new ExceptionFormatter(aa);
}
((SessionBase)this).RecordException(ab);
}
if(logger != null && logger is ProxyConnection) {
((ProxyConnection)logger).OnSslHandshakeComplete(ab);
}
if(stream != null) {
stream.Gw();
}
}
/// <summary>
/// Returns null for an empty list. Names longer than 255 characters are skipped, and each remaining
/// name is preceded by its length as a byte. The list body is then prefixed by three values: the
/// body length plus 6, the constant 2, and the body length.
/// </summary>
private byte[] BuildAlpnExtension() {
	if(Utf8Encoder.xP(alpnProtocols)) {
		return null;
	}
	ByteWriter aa = new ByteWriter();
	string[] ab = Utf8Encoder.FF(alpnProtocols, ",");
	if(ab.Length == 0) {
		return null;
	}
	ByteWriter ac = new ByteWriter();
	for(int ad = 0; ad < ab.Length; ad++) {
		if(ab[ad].Length <= 255) {
			ac.D((byte)(ab[ad].Length & 255));
			ac.s(Utf8Encoder.xQ(ab[ad]));
		}
	}
	byte[] ae = ac.B();
	aa.qq(ae.Length + 4 + 2);
	aa.qq(2);
	aa.J(ae.Length);
	aa.s(ae);
	return aa.B();
}
/// <summary>
/// Reads the record length into ab and fails when that length plus 5 exceeds the array. It then
/// skips the fixed hello fields and walks the extensions, subtracting 4 plus each extension's
/// length. Names from extension type 16 are appended to negotiatedProtocols, separated by commas.
/// Any parse exception returns false.
/// </summary>
private bool ParseServerHello(byte[] aa, ref int ab) {
	try {
		ByteBuffer2 ac = new ByteBuffer2();
		ac.O(aa);
		ac.p();
		ac.D();
		ab = ac.D();
		if(ab + 5 > aa.Length) {
			return false;
		}
		if(ab >= 16384) {
			logger.RaiseDebugMessage("Error in response record: The server returned a record larger than the maximum supported size (16K).");
		}
		ac.p();
		ac.V();
		ac.D();
		ac.qf(32);
		ac.qf(ac.p());
		ac.D();
		ac.p();
		int ad = ac.D();
		while(ad > 0) {
			int ae = ac.D();
			int af = ac.D();
			if(ae == 16) {
				int ag = ac.D();
				while(ag > 0) {
					int ah = ac.p();
					if(negotiatedProtocols.Length > 0) {
						negotiatedProtocols += ",";
					}
					negotiatedProtocols += Utf8Encoder.xa(ac.qf(ah));
					ag -= ah + 1;
				}
			} else {
				ac.qf(af);
			}
			ad -= 4 + af;
		}
	} catch {
		return false;
	}
	return true;
}
/// <summary>
/// Returns -1 on any parse failure. ContinueHandshake compares the result with 1 on the server side
/// and with 2 on the client side.
/// </summary>
private int GetHandshakeType(byte[] aa) {
	try {
		ByteBuffer2 ab = new ByteBuffer2();
		ab.O(aa);
		ab.p();
		ab.D();
		ab.D();
		return ab.p();
	} catch {
		return -1;
	}
}
	private string DescribeCipherSuites(byte[] aa) {
		TextBuilder ab = new TextBuilder();
		try {
			ByteBuffer2 ac = new ByteBuffer2();
			ac.O(aa);
			ac.p();
			ac.D();
			ac.D();
			ac.p();
			ac.V();
			ac.D();
			ac.qf(32);
			ac.qf(ac.p());
			// The suite count is the list length divided by 2. Parse errors are caught, so logging
			// never throws.
			int ad = ac.D() / 2;
			ab.uS("Cipher Suites:\r\n    ");
			for(int ae = 0; ae < ad; ae++) {
				int af = ac.D() & 65535;
				if(ae > 0) {
					ab.uS(";\r\n    ");
				}
				ab.uS(CipherContext.Q(af));
			}
		} catch {
			ab.U(0);
		}
		return ab.ToString();
	}
	private string DescribeSelectedCipher(byte[] aa) {
		TextBuilder ab = new TextBuilder();
		try {
			ByteBuffer2 ac = new ByteBuffer2();
			ac.O(aa);
			ac.p();
			ac.D();
			ac.D();
			ac.p();
			ac.V();
			ac.D();
			ac.qf(32);
			ac.qf(ac.p());
			int ad = ac.D() & 65535;
			ab.uS("Selected Cipher Suite: ");
			ab.uS(CipherContext.Q(ad));
		} catch {
			ab.U(0);
		}
		return ab.ToString();
	}
	private string DescribeTlsVersion(byte[] aa) {
		TextBuilder ab = new TextBuilder();
		try {
			ByteBuffer2 ac = new ByteBuffer2();
			ac.O(aa);
			ac.p();
			int ad = ac.D();
			ab.uS("Selected TLS Version: ");
			// Maps the version value to a name, for example 771 to TLS1.2. Unmapped values are
			// printed in decimal.
			switch(ad) {
				case 771:
					ab.uS("TLS1.2");
					break;
				case 770:
					ab.uS("TLS1.1");
					break;
				case 769:
					ab.uS("TLS1.0");
					break;
				case 768:
					ab.uS("SSL3.0");
					break;
				default:
					ab.uS("Unknown (" + ad + ")");
					break;
			}
		} catch {
			ab.U(0);
		}
		return ab.ToString();
	}
/// <summary>
/// Each version has a pair of bits, and either bit turns it on. For example, flags 3072 give
/// "Enabling TLS versions: TLS1.2 ".
/// </summary>
private string DescribeProtocols(int aa) {
	string ab = "Enabling TLS versions: ";
	if((aa & 3072) != 0) {
		ab += "TLS1.2 ";
	}
	if((aa & 768) != 0) {
		ab += "TLS1.1 ";
	}
	if((aa & 192) != 0) {
		ab += "TLS1.0 ";
	}
	if((aa & 48) != 0) {
		ab += "SSL3.0 ";
	}
	if((aa & 12) != 0) {
		ab += "SSL2.0 ";
	}
	if((aa & 3221225472L) != 0) {
		ab += "UNI ";
	}
	if((aa & 3) != 0) {
		ab += "PCT1";
	}
	return ab;
}
}
}
