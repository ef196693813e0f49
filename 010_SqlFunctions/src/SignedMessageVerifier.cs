/*
 * Verifies PKCS7/CMS signatures, either fed in pieces through ProcessInput or given whole to
 * VerifyDetachedSignature. When the constructor finds a boundary parameter in the headers,
 * ProcessInput runs a multipart state machine that hashes the signed part into the hash objects
 * chosen from the micalg parameter and forwards it to the content processor. Without a boundary,
 * input may be PEM- or Base64-decoded and is then fed to a CmsDecoder, which was given this
 * instance as its IByteWriter. VerifyDecoded checks the decoded structure and tries each signer
 * through VerifySigner, which finds the signer certificate among the caller-supplied and embedded
 * certificates, compares the signed message digest, and checks the signature with the
 * certificate's RSA or EC key. The setter flags are read while processing and verification run.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace SqlFunctions
{
/// <summary>
/// <para>Verifies signed PKCS7 and S/MIME messages.</para>
/// </summary>
	internal sealed class SignedMessageVerifier : IByteWriter 
{
/// <summary>
/// <para>Constructor of class SignedMessageVerifier.</para>
/// </summary>
/// <param name="sink">reference of type IChunkSink</param>
/// <param name="contentProcessor">reference of type IBlockCipher</param>
/// <param name="signerCerts">reference of type HeaderList</param>
/// <param name="headers">reference of type string</param>
 	internal SignedMessageVerifier(IChunkSink sink,IBlockCipher contentProcessor,HeaderList signerCerts,string headers) : this(sink,contentProcessor,signerCerts,headers,false){
}


/// <summary>
/// <para>Gets the certificates that follow the matched signer certificate in the message.</para>
/// </summary>
/// <returns>HeaderList</returns>
 public HeaderList GetMatchedCertificates(){
// chainCerts is filled by VerifySigner with the embedded certificates that follow the matched
// signer, so it stays empty until a signer has been matched; the field itself is returned, not a
// copy.
HeaderList certificates = chainCerts;
return certificates;
} 

/// <summary>
/// Receives each block of signed content that is hashed, both from the multipart parser in
/// ProcessInput and from Write.
/// </summary>
private IBlockCipher contentProcessor = null;
private CmsDecoder decoder = null;
/// <summary>
/// Bytes the decoder did not consume on an earlier ProcessInput call; they are put in front of the
/// next input.
/// </summary>
private byte[] pendingInput = new byte[0];
private byte[] spareBuffer = new byte[0];
private byte[] signaturePart = new byte[0];
/// <summary>
/// Empty unless the headers given to the constructor carried a boundary parameter; a non-empty
/// value switches ProcessInput to multipart parsing.
/// </summary>
private byte[] boundary = new byte[0];
private ChainCertEntry signerCertificate = null;
/// <summary>
/// Caller-supplied certificates, searched before any certificate embedded in the message and the
/// only list for which store lookup is allowed.
/// </summary>
private HeaderList signerCerts = null;
/// <summary>
/// Replaced by VerifyDecoded with the certificates held in the signed record.
/// </summary>
private HeaderList embeddedCerts = null;
/// <summary>
/// The constructor creates only the hash named by micalg, or all six when micalg is absent,
/// unrecognized or ignored; UpdateDigests feeds every one that is not null.
/// </summary>
private System.Security.Cryptography.HashAlgorithm md5Hash = null;
private System.Security.Cryptography.HashAlgorithm sha1Hash = null;
private System.Security.Cryptography.HashAlgorithm sha256Hash = null;
private System.Security.Cryptography.HashAlgorithm sha384Hash = null;
private System.Security.Cryptography.HashAlgorithm sha512Hash = null;
private System.Security.Cryptography.HashAlgorithm sha224Hash = null;
private ByteBuffer5 mimeBuffer = new ByteBuffer5();
/// <summary>
/// Multipart parser position: 0 before the first boundary, 1 in the part headers, 2 in the signed
/// content, 3 and 4 in the signature part, 5 once the signature part has been captured.
/// </summary>
private int parseState = 0;
private HeaderList chainCerts = new HeaderList();
/// <summary>
/// True until the first input that is not handled as PEM has been checked for Base64 text.
/// </summary>
private bool detectEncoding = true;
private Base64Decoder base64Decoder = null;
private CmsPemExtractor pemExtractor = new CmsPemExtractor();
/// <summary>
/// Number of bytes currently held in contentBuffer by Write.
/// </summary>
private int contentLength = 0;
private byte[] contentBuffer = new byte[65536];
private string spareText1 = "";
private string spareText2 = "";
private string spareText3 = "";
private bool canonicalLineEndings = false;
private bool requirePss = false;
private bool verifyCertificateChain = false;
private bool buildChain = false;
private string spareText4 = "";
private IChunkSink sink = null;
private IStreamSource contentCallback = null;
private IChunkWriter logger =null;

/// <summary>
/// Read by ProcessInput in state 2; when true, each content chunk goes through NormalizeLineEndings
/// before it is hashed and forwarded.
/// </summary>
public void SetCanonicalLineEndings(bool value) {
	this.canonicalLineEndings = value;
}


/// <summary>
/// When true, VerifySigner rejects any signer whose signature algorithm is not RSASSA-PSS, raising
/// code 192.
/// </summary>
public void SetRequirePss(bool value) {
	requirePss = value;
}


public void SetContentCallback(IStreamSource value) {
	contentCallback = value;
}


public void SetLogger(IChunkWriter value) {
	logger = value;
}


/// <summary>
/// When true and VerifyDecoded has a status sink, signers are only reported through ReportSigners
/// and no signature is checked.
/// </summary>
public void SetVerifyCertificateChain(bool value) {
	verifyCertificateChain = value;
}


/// <summary>
/// When true, VerifySigner checks the matched certificate against the certificates that follow it
/// in the message and fails with code 280 on a bad chain status.
/// </summary>
public void SetBuildChain(bool value) {
	buildChain = value;
}


/// <summary>
/// <para>This method decodes the input and passes the decoded data to the signed data decoder.</para>
/// </summary>
/// <returns>int</returns>
 public int ProcessInput(byte[] data, int offset, int count){
	try {
		int index, end;
		byte[] chunk;
		int chunkLength;
		// A boundary means multipart mode: data is buffered in mimeBuffer and the state blocks
		// below run in order within one call, each returning 0 when it needs more input, so this
		// mode returns 0 on every call.
		if (boundary.Length > 0) {
			index = 0;
			end = offset + count;
			if (parseState == 0) {
					// offset is moved to end after appending, so every later state block in the
					// same call passes offset equal to end and works only on what is already
					// buffered.
					mimeBuffer.C(data, offset, end);
					offset = end;
					index = mimeBuffer.Bq(boundary);
					if (index < 0) {
						return 0;
					}
					// Drops the buffer up to the boundary, the boundary itself and two following
					// bytes.
					mimeBuffer.a(0, index + boundary.Length + 2);
					parseState = 1;
			}
			if (parseState == 1) {
					mimeBuffer.C(data, offset, end);
					offset = end;
					index = mimeBuffer.Bq(CryptoSettingsBase.C);
					if (index < 0) {
						// With no marker yet, a buffer that fails IsValidHeader with false is
						// treated as having no part headers, and state 2 takes the buffered bytes
						// as content.
						if (!SecureMimeDecoder.IsValidHeader(mimeBuffer.K(), false)) {
							parseState = 2;
						}
						return 0;
					}
					// Headers are hashed and forwarded only when they pass IsValidHeader and the
					// ByteBuffer5.x value for the boundary is not before the marker; otherwise
					// they stay in mimeBuffer and become the start of the content in state 2.
					if (SecureMimeDecoder.IsValidHeader(mimeBuffer.K(), true) && ByteBuffer5.x(mimeBuffer.K(), boundary) >= index) {
						chunk = mimeBuffer.d(0, index + CryptoSettingsBase.C.Length);
						mimeBuffer.a(0, index + CryptoSettingsBase.C.Length);
						UpdateDigests(chunk);
						contentProcessor.ProcessVerified(chunk, 0, chunk.Length, false);
					}
					parseState = 2;
			}
			if (parseState == 2) {
					mimeBuffer.C(data, offset, end);
					offset = end;
					index = mimeBuffer.Bq(boundary);
					if (index < 0) {
						// With no boundary found, all but the last boundary.Length + 2 bytes are
						// forwarded, so bytes that may begin a boundary split across calls stay
						// buffered; e.g. with a 4-byte boundary and 100 buffered bytes, 94 are
						// forwarded and 6 kept.
						if (mimeBuffer.J() > boundary.Length + 2) {
							chunk = mimeBuffer.d(0, mimeBuffer.J() - (boundary.Length + 2));
							// The length is taken before normalization because mimeBuffer must
							// drop the raw byte count, which can differ from the length of the
							// normalized chunk.
							chunkLength = chunk.Length;
							if (this.canonicalLineEndings) {
								chunk = NormalizeLineEndings(chunk);
							}
							UpdateDigests(chunk);
							mimeBuffer.a(0, chunkLength);
							contentProcessor.ProcessVerified(chunk, 0, chunk.Length, false);
						}
						return 0;
					}
					// Content ends two bytes before the boundary, so those two bytes are neither
					// hashed nor forwarded, and this last chunk is passed with true; an index of 0
					// or 1 forwards nothing.
					if (index > 1) {
						chunk = mimeBuffer.d(0, index - 2);
						if (this.canonicalLineEndings) {
							chunk = NormalizeLineEndings(chunk);
						}
						UpdateDigests(chunk);
						mimeBuffer.a(0, index + boundary.Length + 2);
						contentProcessor.ProcessVerified(chunk, 0, chunk.Length, true);
					}
					parseState = 3;
			}
			if (parseState == 3) {
					mimeBuffer.C(data, offset, end);
					offset = end;
					index = mimeBuffer.Bq(CryptoSettingsBase.C);
					if (index < 0) {
						return 0;
					}
					mimeBuffer.a(0, index + 4);
					parseState = 4;
			}
			if (parseState == 4) {
					mimeBuffer.C(data, offset, end);
					offset = end;
					index = mimeBuffer.Bq(boundary);
					if (index >= 0) {
						// Everything before the closing boundary is kept as signaturePart; once
						// state 5 is reached, later input runs no state block and 0 is returned.
						signaturePart = mimeBuffer.d(0, index);
						parseState = 5;
					}
			}
			return 0;
		}
		// When the PEM extractor accepts the input, its data, offset and remaining count replace
		// the arguments; a zero count returns 0, and once it reports finished a single Base64
		// decoder is installed and text detection is turned off.
		if (pemExtractor.Process(data,offset,count)) {
				data = pemExtractor.GetData();
				offset = pemExtractor.GetOffset();
				count = pemExtractor.GetRemaining();
				if(count == 0){
					return 0;
				}
				if (pemExtractor.IsFinished()) {
					Log(logger, 1, "INFO", "Input message PEM encoded");
				}
				
				if (base64Decoder == null && pemExtractor.IsFinished()) {
					this.detectEncoding = false;
					base64Decoder = new Base64Decoder();
				}
				
			}
		// Only the first call that reaches here inspects the data; if IsTextContent accepts it,
		// every later call is Base64-decoded as well.
		if (this.detectEncoding) {
			if (SecureMimeDecoder.IsTextContent(data, offset, count)) {
				Log(logger, 1, "INFO", "Input message Base64 encoded");
				base64Decoder = new Base64Decoder();
			}
			this.detectEncoding = false;
		}
		if (base64Decoder != null) {
			data = base64Decoder.Decode(data, offset, count);
			offset = 0;
			count = data.Length;
		}
		// Unconsumed bytes from earlier calls go first so the decoder sees one continuous stream;
		// e.g. 10 pending and 100 new bytes give 110, and if Ok returns 80 the last 30 are kept.
		// The return value counts bytes of the combined buffer, so it can include bytes from
		// earlier calls.
		byte[] combined = new byte[pendingInput.Length + count];
		HelperUtilities.CopyIfNonEmpty(pendingInput, 0, combined, 0, pendingInput.Length);
		HelperUtilities.CopyIfNonEmpty(data, offset, combined, pendingInput.Length, count);
		int consumed = this.decoder.Ok(combined, 0);
		pendingInput = new byte[combined.Length - consumed];
		HelperUtilities.CopyIfNonEmpty(combined, consumed, pendingInput, 0, combined.Length - consumed);
		return consumed;
	}
	catch (Exception ex) {
		// The two wrap and boundary exception types pass through unchanged; CryptoException codes
		// 447 and 304 keep their code, and any other failure becomes code 196.
		if (ex is SmimeWrapException) {
			throw (SmimeWrapException)ex;
		}
		if (ex is BoundaryException) {
			throw (BoundaryException)ex;
		}
		if (ex is CryptoException && ((CryptoException)ex).o() == 447) {
			throw new SignatureException(ex, 447, "Missing data.");
		}
		if (ex is CryptoException && ((CryptoException)ex).o() == 304) {
			throw new SignatureException(ex, 304, CryptoException.W(ex));
		}
		throw new SignatureException(ex, 196, "Signature is not a correct PKCS7 signature.");
	}
}

/// <summary>
/// <para>This method verifies a detached PKCS7 signature over the given content.</para>
/// </summary>
/// <returns>ParsedMessage</returns>
 public ParsedMessage VerifyDetachedSignature(byte[] content,byte[] signature){
	// All six digests of the whole content are computed up front, since the digest algorithm is
	// only known once the signature has been decoded.
	try {
		CmsDecoder decoded = new CmsDecoder(null);
		decoded.y(signature);
		return VerifyDecoded(decoded,null,DigestHasher2.ComputeDigest("md5",content),DigestHasher2.ComputeDigest("sha1",content),DigestHasher2.ComputeDigest("sha-256",content),DigestHasher2.ComputeDigest("sha-384",content),DigestHasher2.ComputeDigest("sha-512",content),DigestHasher2.ComputeDigest("sha-224",content));
	}
	catch (Exception ex) {
		if (ex is CryptoException) {
			CryptoException cryptoError = (CryptoException)ex;
			// A CryptoException keeps its code and message when wrapped; any other exception
			// becomes code 196.
			throw new SignatureException(cryptoError, cryptoError.o(), cryptoError.n());
		}
		throw new SignatureException(ex, 196, CryptoException.W(ex));
	}
}

/// <summary>
/// Checks the decoded structure and returns the result of the first signer that verifies. With one
/// signer its exception propagates as is; with several, each is tried in order, e.g. if signer 0
/// fails and signer 1 verifies, signer 1's result is returned, while if all fail the exception from
/// signer 0 is thrown.
/// </summary>
private ParsedMessage VerifyDecoded(CmsDecoder decoded,IChunkSink statusSink,byte[] md5Digest,byte[] sha1Digest,byte[] sha256Digest,byte[] sha384Digest,byte[] sha512Digest,byte[] sha224Digest) {
	if (!decoded.c) {
		throw new SignatureException(447, "No more data.");
	}
	if (!(decoded.o.f is SignedRecord)) {
		throw new SignatureException(196, "Signature is not a correct PKCS7 signature.");
	}
	SignedRecord record = (SignedRecord)decoded.o.f;
	// embeddedCerts is replaced on every call, so FindCertificate and the chain collection in
	// VerifySigner see only this message's certificates.
	embeddedCerts = this.ExtractCertificates(record);
	if (record.ElementList.J() <= 0) {
		throw new SignatureException(196, "Message was signed by multiple signers, or none.");
	}
	// Exactly one digest algorithm is accepted, and VerifySigner requires each signer to use that
	// one.
	if (record.HeaderItem.J() != 1) {
		throw new SignatureException(196, "Signed message contained multiple message digests, or else none.");
	}
	// Report-only mode: with verifyCertificateChain set and a status sink present, signer
	// identities are raised and an empty ParsedMessage is returned without checking any signature.
	if (verifyCertificateChain && statusSink != null) {
		ReportSigners(record);
		return new ParsedMessage();
	}
	// Any failure while logging is swallowed so that a certificate dump cannot stop verification.
	try {
		LogCertificates(logger, "VERIFY", record);
		LogSignerInfos(logger, "VERIFY", record);
	}
	catch (Exception) {
	}
	if (record.ElementList.J() == 1) {
		return VerifySigner(decoded,0,statusSink,md5Digest,sha1Digest,sha256Digest,sha384Digest,sha512Digest,sha224Digest);
	}
	SignatureException firstError = null;
	int index = 0;
	while (index < record.ElementList.J()) {
		try {
			return VerifySigner(decoded,index,statusSink,md5Digest,sha1Digest,sha256Digest,sha384Digest,sha512Digest,sha224Digest);
		}
		catch (SignatureException error) {
			if (index == 0) {
				firstError = error;
			}
		}
		index++;
	}
	throw firstError;
}

/// <summary>
/// Raises, through the constructor's sink, the issuer, serial and key identifier of each signer,
/// with the bytes of the matching embedded certificate when one is found; store lookup is not
/// allowed here.
/// </summary>
private void ReportSigners(SignedRecord record) {
	string issuer, serial;
	byte[] certificateBytes = CryptoSettingsBase.L, keyId;
	int index = 0;
	while (index < record.ElementList.J()) {
		VersionedRecord signerInfo = (VersionedRecord)record.ElementList.W(index);
		issuer = CertificateInputParser.y(signerInfo.ModeOneBranch.m.a);
		serial = StringHelper.tJ(signerInfo.ModeOneBranch.Y.b);
		keyId = signerInfo.ModeThreeBranch.b;
		CryptoException[] errors = new CryptoException[1];
	ChainCertEntry certificate = this.FindCertificate(issuer,serial,keyId,embeddedCerts,false,logger,errors);
	if (errors[0] != null) {
		throw errors[0];
	}
	if (certificate != null) {
		certificateBytes = certificate.z();
	}
	if (sink != null) {
		sink.RaiseData(issuer,serial,StringHelper.tJ(keyId),certificateBytes);
	}
	index++;
	}
}

/// <summary>
/// Dumps each embedded certificate at log level 2 or higher, choosing the plain or extended layout
/// by which of certInfo.r and certInfo.c is set.
/// </summary>
public static void LogCertificates(IChunkWriter log, string category, SignedRecord record) {
	if (log == null || log.x() < 2 || !log.W()) {
		return;
	}
	Log(log, 2, category, "Certificate count: " + record.OptionA.J());
	int index = 0;
	while (index < record.OptionA.J()) {
		CertificateAsn certInfo = (CertificateAsn)record.OptionA.W(index);
		Log(log, 2, category, "-----BEGIN Certificate " + index + "-----");
		if (certInfo.r != null) {
			Log(log, 2, category, "CertInfoType Certificate");
			LogCertificate(log, category, certInfo.r);
		}
		else if (certInfo.c != null) {
			Log(log, 2, category, "CertInfoType ExtendedCertificate");
			red extended = certInfo.c;
			Log(log, 2, category, "CMSVersion      : " + extended.L.h.b);
			LogCertificate(log, category, extended.L.c);
			Log(log, 2, category, "UnauthAttributes: " + StringHelper.tJ(extended.L.f.b));
			Log(log, 2, category, "SignatureAlg    : " + extended.q.q.DottedValue + " (" + CertificateInputParser.Or(extended.q.q.DottedValue) + ")");
			Log(log, 2, category, "SignatureVal    : (" + extended.C.b.Length + " bytes) " + StringHelper.tJ(extended.C.b));
		}
		Log(log, 2, category, "-----END Certificate " + index + "-----");
		index++;
	}
}

/// <summary>
/// Writes one certificate's fields at level 2; issuer and subject unique IDs and extensions appear
/// only when their x() check passes.
/// </summary>
private static void LogCertificate(IChunkWriter log, string category, CertificateStructure certificate) {
	if (log == null || log.x() < 2 || !log.W()) {
		return;
	}
	TbsCertificate tbs = certificate.f;
	Log(log, 2, category, "Version          : " + ((VersionElement)tbs.R.f).b);
	Log(log, 2, category, "Issuer           : " + CertificateInputParser.Ox(CertificateInputParser.y(tbs.L.a)));
	Log(log, 2, category, "SerialNumber     : " + StringHelper.tJ(tbs.o.b));
	Log(log, 2, category, "Subject          : " + CertificateInputParser.y(tbs.q.a));
	Log(log, 2, category, "ValidityFrom     : " + tbs.d.S.GetFullTime());
	Log(log, 2, category, "ValidityTo       : " + tbs.d.D.GetFullTime());
	Log(log, 2, category, "PublicKeyAlg     : " + tbs.X.S.q.DottedValue + CertificateInputParser.Ol(tbs.X.S.q.DottedValue));
	if (tbs.dsj.x()) {
		Log(log, 2, category, "IssuerUniqueID   : " + StringHelper.tJ(tbs.dsj.b));
	}
	if (tbs.dsk.x()) {
		Log(log, 2, category, "SubjectUniqueID  : " + StringHelper.tJ(tbs.dsk.b));
	}
	if (tbs.m.x()) {
		Log(log, 2, category, "Extensions       : " + StringHelper.tJ(tbs.m.b));
	}
	Log(log, 2, category, "SignatureAlg     : " + certificate.X.q.DottedValue + " (" + CertificateInputParser.Or(certificate.X.q.DottedValue) + ")");
	Log(log, 2, category, "SignatureVal     : (" + certificate.c.b.Length + " bytes) " + StringHelper.tJ(certificate.c.b));
}

/// <summary>
/// At level 2, logs each signer's identifier, digest and signature algorithms, attributes and
/// signature; a signer is shown by key identifier when one is present, otherwise by issuer and
/// serial.
/// </summary>
public static void LogSignerInfos(IChunkWriter log, string category, SignedRecord record) {
	if (log == null || log.x() < 2 || !log.W()) {
		return;
	}
	Log(log, 2, category, "SignerInfo count : " + record.ElementList.J());
	int index = 0;
	while (index < record.ElementList.J()) {
		VersionedRecord signerInfo = (VersionedRecord)record.ElementList.W(index);
		Log(log, 2, category, "-----BEGIN SignerInfo " + index + "-----");
		Log(log, 2, category, "CMSVersion   : " + signerInfo.Version.b);
		if (signerInfo.ModeThreeBranch.b.Length > 0) {
			Log(log, 2, category, "SubjectKeyIdentifier : " + StringHelper.tJ(signerInfo.ModeThreeBranch.b));
		}
		else {
			Log(log, 2, category, "Issuer       : " + CertificateInputParser.y(signerInfo.ModeOneBranch.m.a));
			Log(log, 2, category, "SerialNumber : " + StringHelper.tJ(signerInfo.ModeOneBranch.Y.b));
		}
		Log(log, 2, category, "DigestAlg    : " + signerInfo.CoreSequence.q.DottedValue + " (" + OidResolver.ResolveHashName(signerInfo.CoreSequence.q.DottedValue) + ")");
		if (signerInfo.OptionA.x()) {
			int attributeIndex = 0;
			while (attributeIndex < signerInfo.OptionA.J()) {
				AttributeSequence attribute = (AttributeSequence)signerInfo.OptionA.W(attributeIndex);
				AsnElement value = attribute.attributeValues.W(0);
				// The message digest attribute is decoded as an octet string so its digest bytes
				// are logged; every other attribute is logged from its raw encoding through
				// StringHelper.tJ.
				if (attribute.attributeType.DottedValue.Equals("1.2.840.113549.1.9.4")) {
					OctetString digest = new OctetString();
					digest.y(value.r());
					Log(log, 2, category, "Signed digest: " + StringHelper.tJ(digest.b));
				}
				else {
					Log(log, 2, category, "SignedAttr " + attributeIndex + " : (" + attribute.attributeType.DottedValue + ") " + StringHelper.tJ(value.r()));
				}
				attributeIndex++;
			}
		}
		Log(log, 2, category, "SignatureAlg : " + signerInfo.Trailer.q.DottedValue + " (" + CertificateInputParser.Or(signerInfo.Trailer.q.DottedValue) + ") ");
		// Only for RSASSA-PSS are the algorithm parameters cast to PssParameters and logged.
		if (signerInfo.Trailer.q.DottedValue.Equals("1.2.840.113549.1.1.10")) {
			PssParameters pss = (PssParameters)signerInfo.Trailer.G;
			Log(log, 2, category, "PSS sigAlgorithm:     " + pss.W.q.DottedValue);
			Log(log, 2, category, "PSS maskGenAlgorithm: " + pss.c.C.q.DottedValue);
			Log(log, 2, category, "PSS saltLength:       " + pss.l.b);
		}
		Log(log, 2, category, "SignatureVal : (" + signerInfo.Footer.b.Length + " bytes) " + StringHelper.tJ(signerInfo.Footer.b));
		if (signerInfo.OptionB.x()) {
			Log(log, 2, category, "UnsignedAttrs:  (" + signerInfo.OptionB.b.Length + " bytes) " + StringHelper.tJ(signerInfo.OptionB.b));
		}
		Log(log, 2, category, "-----END SignerInfo " + index + "-----");
		index++;
	}
}

/// <summary>
/// Verifies one signer and fills a ParsedMessage with its scheme, digest algorithm, digest,
/// capabilities, signing time and certificate. Steps run in a fixed order: algorithm checks, issuer
/// string, certificate search, optional chain check, digest comparison, then the public-key check;
/// any failure leaves as a SignatureException, with CryptoException codes kept.
/// </summary>
private ParsedMessage VerifySigner(CmsDecoder decoded,int signerIndex,IChunkSink statusSink,byte[] md5Digest,byte[] sha1Digest,byte[] sha256Digest,byte[] sha384Digest,byte[] sha512Digest,byte[] sha224Digest) {
	ParsedMessage result;
	try {
		result = new ParsedMessage();
		SignedRecord record = (SignedRecord)decoded.o.f;
		DigestAlgorithmInfo digestAlgorithm = (DigestAlgorithmInfo)record.HeaderItem.W(0);
		VersionedRecord signerInfo = (VersionedRecord)record.ElementList.W(signerIndex);
		// The signer's digest algorithm must equal the record's single digest algorithm, since
		// only that one selects the precomputed digest below.
		if (!signerInfo.CoreSequence.q.DottedValue.Equals(digestAlgorithm.q.DottedValue)) {
			throw new SignatureException(220, "Mismatch in message digest algorithm information.");
		}
		result.SignatureScheme = OidResolver.ResolveSignatureName(signerInfo.Trailer.q.DottedValue);
		bool isPss = signerInfo.Trailer.q.DottedValue.Equals("1.2.840.113549.1.1.10");
		// -1 marks a signature that is not PSS; for PSS the salt length comes from the parameters
		// and is passed to CipherFactory.F.
		int saltLength = -1;
		if (isPss) {
			PssParameters pssParams = (PssParameters)signerInfo.Trailer.G;
			saltLength = pssParams.l.b;
		}
		else if (requirePss) {
			throw new CryptoException(192, "S/MIME message was not signed with RSASSA-PSS.");
		}
		// The signature algorithm must be one of this fixed list or PSS, otherwise code 220.
		if (!(signerInfo.Trailer.q.DottedValue.Equals("1.2.840.113549.1.1.1") || signerInfo.Trailer.q.DottedValue.Equals("1.2.840.113549.1.1.4") || signerInfo.Trailer.q.DottedValue.Equals("1.2.840.113549.1.1.5") || signerInfo.Trailer.q.DottedValue.Equals("1.2.840.113549.1.1.11") || signerInfo.Trailer.q.DottedValue.Equals("1.2.840.113549.1.1.12") || signerInfo.Trailer.q.DottedValue.Equals("1.2.840.113549.1.1.13") || signerInfo.Trailer.q.DottedValue.Equals("1.2.840.113549.1.1.14") || signerInfo.Trailer.q.DottedValue.Equals("1.2.840.10045.2.1") || signerInfo.Trailer.q.DottedValue.Equals("1.2.840.10045.4.1") || signerInfo.Trailer.q.DottedValue.Equals("1.2.840.10045.4.3.1") || signerInfo.Trailer.q.DottedValue.Equals("1.2.840.10045.4.3.2") || signerInfo.Trailer.q.DottedValue.Equals("1.2.840.10045.4.3.3") || signerInfo.Trailer.q.DottedValue.Equals("1.2.840.10045.4.3.4") || isPss)) {
			throw new SignatureException(220, "Message digest was encrypted with unknown algorithm: " + signerInfo.Trailer.q.DottedValue);
		}
		byte[] serialBytes = signerInfo.ModeOneBranch.Y.b;
		// Upper-cased serial string, used for matching and quoted in every error message below.
		string serial = StringHelper.tJ(serialBytes).ToUpper();
		byte[] signature = signerInfo.Footer.b;
		HeaderList issuerNames = signerInfo.ModeOneBranch.m.a.B;
		string issuer = "";
		// Builds the issuer as name=value pairs joined by ", " across all RDNs in encoded order,
		// which FindCertificate compares with each candidate's issuer after
		// CertificateInputParser.Ox.
		for (int i = 0; i < issuerNames.F(); i++) {
			NameSequence rdn = (NameSequence)issuerNames.K(i);
			HeaderList attributes = rdn.B;
			for (int j = 0; j < attributes.F(); j++) {
				NameAttribute attribute = (NameAttribute)attributes.K(j);
				string attributeName = attribute.identifier.DottedValue;
				string attributeValue = "";
				// Values are decoded by string tag: 30 (BMPString) as UTF-16BE, 12 (UTF8String)
				// through StringHelper.ty, any other through StringHelper.tS.
				if (attribute.h.F == 30) {
					attributeValue = StringHelper.Cw(attribute.h.b, "UTF-16BE");
				}
				else if (attribute.h.F == 12) {
					attributeValue = StringHelper.ty(attribute.h.b);
				}
				else {
					attributeValue = StringHelper.tS(attribute.h.b);
				}
				// A value holding a comma is quoted so it is not read as a separator, e.g. Sales,
				// East becomes "Sales, East".
				if (attributeValue.IndexOf(",") >= 0) {
					attributeValue = "\"" + attributeValue + "\"";
				}
				// Attribute types that CertificateInputParser.e maps are shown by name; others
				// stay as dotted OIDs.
				if (CertificateInputParser.e(attributeName) != null) {
					attributeName = CertificateInputParser.e(attributeName);
				}
				issuer = issuer + (issuer.Length > 0 ? ", " : "") + attributeName + "=" + attributeValue;
			}
		}
		byte[] keyId = signerInfo.ModeThreeBranch.b;
		CryptoException[] errors = new CryptoException[1];
		Log(logger, 1, "VERIFY", "Attempting to find a matching certificate in SignerCerts. SignerCerts count: " + signerCerts.F());
		// Search order: caller certificates with store lookup, embedded certificates only when no
		// caller certificates were given, then caller certificates once more.
		ChainCertEntry certificate = this.FindCertificate(issuer,serial,keyId,signerCerts,true,logger,errors);
		if (certificate == null && signerCerts.F() == 0) {
			Log(logger, 1, "VERIFY", "Attempting to find a matching certificate in signature (" + CertificateInputParser.Ox(issuer) + ")");
			certificate = this.FindCertificate(issuer,serial,keyId,embeddedCerts,false,logger,errors);
		}
		// The status sink is told about the signer even when no certificate was found, in which
		// case CryptoSettingsBase.L passed through StringHelper.z stands for the certificate
		// bytes.
		if (statusSink != null) {
			byte[] certificateBytes = StringHelper.z(certificate == null ? CryptoSettingsBase.L : certificate.wy());
			statusSink.RaiseData(issuer,serial,StringHelper.tJ(keyId).ToUpper(),certificateBytes);
		}
		if (certificate == null) {
			Log(logger, 1, "VERIFY", "Could not find certificate in signature, check SignerCerts again");
			certificate = this.FindCertificate(issuer,serial,keyId,signerCerts,true,logger,errors);
		}
		// Error precedence: a store lookup failure from FindCertificate, then a mismatch with
		// supplied certificates (201), then no certificates at all (198), else no embedded match
		// (201).
		if (certificate == null) {
			if (errors[0] != null) {
				throw errors[0];
			}
			if (signerCerts != null && signerCerts.F() > 0) {
				throw new SignatureException(201, "The certificate specified does not match the signature. The expected certificate's serial number is: " + serial + ".");
			}
			if (embeddedCerts == null || embeddedCerts.F() == 0) {
				throw new SignatureException(198, "A certificate was not provided, and was not included in the signed message. The expected certificate's serial number is: " + serial + ".");
			}
			throw new SignatureException(201, "Could not find a certificate matching the signature. The expected certificate's serial number is: " + serial + ".");
		}
		Log(logger, 1, "VERIFY", "Matched Issuer      : " + CertificateInputParser.Ox(issuer));
		Log(logger, 1, "VERIFY", "Matched SerialNumber: " + StringHelper.tJ(signerInfo.ModeOneBranch.Y.b));
		// Adds to chainCerts the embedded certificates after the one whose serial equals the
		// matched certificate's, e.g. embedded A, S, B, C with S matched adds B and C.
		bool afterSigner = false;
		for (int index = 0; index < embeddedCerts.F(); index++) {
			ChainCertEntry entry = (ChainCertEntry)embeddedCerts.K(index);
			if (afterSigner) {
				chainCerts.Add(entry);
			}
			if (entry.OG().Equals(certificate.OG())) {
				afterSigner = true;
			}
		}
		// The chain is built from chainCerts; a warning goes to the status sink as code 280, and
		// any status other than ChainStatus.X throws code 280 with the error text.
		if (buildChain) {
			string[] warnings = new string[1];
			string[] errorMessages = new string[1];
			HeaderList chain = new HeaderList();
			for (int index = 0; index < chainCerts.F(); index++) {
				chain.Add(StringHelper.tU(((ChainCertEntry)chainCerts.K(index)).we()));
			}
			uint chainStatus = CertificateInputParser.VerifyCertificateChain(certificate,chain,"","",0,null,null,warnings,errorMessages);
			if (statusSink != null && !StringHelper.nn(warnings[0])) {
				statusSink.RaiseStatus(280, warnings[0]);
			}
			if (chainStatus != ChainStatus.X) {
				throw new CryptoException(280, errorMessages[0]);
			}
		}
		CertificateStructure certificateStructure = new CertificateStructure();
		certificateStructure.y(certificate.wy());
		AsnElement publicKey = certificateStructure.f.X.dsi;
		// The resolved hash name picks which precomputed digest becomes result.Content; matching
		// uses the resolver's form (sha256) while the stored name uses the hyphen form (sha-256),
		// and an unknown name throws 196.
		string hashName = OidResolver.TryResolveHashName(digestAlgorithm.q.DottedValue);
		if (hashName.Equals("md5")) {
			result.DigestAlgorithm = "md5";
			result.Content = md5Digest;
		}
		else if (hashName.Equals("sha1")) {
			result.DigestAlgorithm = "sha1";
			result.Content = sha1Digest;
		}
		else if (hashName.Equals("sha256")) {
			result.DigestAlgorithm = "sha-256";
			result.Content = sha256Digest;
		}
		else if (hashName.Equals("sha384")) {
			result.DigestAlgorithm = "sha-384";
			result.Content = sha384Digest;
		}
		else if (hashName.Equals("sha512")) {
			result.DigestAlgorithm = "sha-512";
			result.Content = sha512Digest;
		}
		else if (hashName.Equals("sha224")) {
			result.DigestAlgorithm = "sha-224";
			result.Content = sha224Digest;
		}
		else {
			throw new SignatureException(196, "Unsupported hash algorithm: " + digestAlgorithm.q.DottedValue);
		}
		byte[] computedHash = StringHelper.J(result.Content);
		Log(logger, 2, "VERIFY", "Computed hash: " + StringHelper.tJ(computedHash));
		byte[] signedDigest = null;
		// Without signed attributes the signature is checked against the content digest itself;
		// with them, it is checked against a digest of the attributes, and the content digest must
		// match the message digest attribute instead.
		if (!signerInfo.OptionA.cve) {
			signedDigest = computedHash;
		}
		else {
			// The attributes' first byte, their tag, is set to 49, the DER SET tag, because this
			// digest is taken over the attributes encoded as a SET rather than with the tag they
			// carry inside the signer info.
			byte[] signedAttributes = signerInfo.OptionA.r();
			signedAttributes[0] = 49;
			signedDigest = ComputeAttributesDigest(signedAttributes,digestAlgorithm.q.DottedValue);
			bool digestFound = false;
			for (int index = 0; index < signerInfo.OptionA.J(); index++) {
				// The message digest attribute must hold exactly one value equal byte for byte to
				// the computed content hash; if it is absent altogether, the check after the loop
				// throws 196.
				if (((AttributeSequence)signerInfo.OptionA.W(index)).attributeType.DottedValue.Equals("1.2.840.113549.1.9.4")) {
					AttributeValueSet values = ((AttributeSequence)signerInfo.OptionA.W(index)).attributeValues;
					if (values.J() != 1) {
						throw new SignatureException(196, "Could not find Message Digest in authenticatedAttributes.");
					}
					AsnElement value = values.W(0);
					OctetString digestValue = new OctetString();
					digestValue.y(value.r());
					if (!AreEqual(digestValue.b,computedHash)) {
						throw new SignatureException(196, "Message digest mismatch in signature.");
					}
					digestFound = true;
				}
				else if (((AttributeSequence)signerInfo.OptionA.W(index)).attributeType.DottedValue.Equals("1.2.840.113549.1.9.15")) {
					// The first value of the capabilities attribute is turned by
					// DescribeCapabilities into a comma-separated list of names.
					AttributeValueSet values = ((AttributeSequence)signerInfo.OptionA.W(index)).attributeValues;
					if (values.J() >= 1) {
						AsnElement value = values.W(0);
						result.SmimeCapabilities = DescribeCapabilities(value.b);
					}
				}
				else if (((AttributeSequence)signerInfo.OptionA.W(index)).attributeType.DottedValue.Equals("1.2.840.113549.1.9.5")) {
					// A signing time that GetFullTime cannot convert is raised as status 192 and
					// logged, and verification goes on.
					AttributeValueSet values = ((AttributeSequence)signerInfo.OptionA.W(index)).attributeValues;
					if (values.J() >= 1) {
						AsnElement value = values.W(0);
						AsnTime signingTime = new AsnTime();
						signingTime.y(value.r());
						try {
							result.Headers = signingTime.GetFullTime();
						}
						catch (CryptoException timeError) {
							if (statusSink != null) {
								statusSink.RaiseStatus(192, timeError.n());
							}
							Log(logger, 1, "VERIFY", timeError.n());
						}
					}
				}
			}
			if (!digestFound) {
				throw new SignatureException(196, "Unable to find message digest in signature.");
			}
		}
		object key = null;
		// The key type follows the certificate's public key algorithm: the EC OID builds an
		// EcKeyPair from the curve OID in the parameters and the key bytes; any other is read as
		// an RSA exponent and modulus.
		if (certificateStructure.f.X.S.q.DottedValue.Equals("1.2.840.10045.2.1")) {
			EcKeyPair ecKey = new EcKeyPair();
			ecKey.SetAlgorithmByOid(((ObjectIdentifier)certificateStructure.f.X.S.G).DottedValue);
			ecKey.ImportPoint(publicKey.b);
			key = ecKey;
		}
		else {
			System.Security.Cryptography.RSAParameters decimalKey = new System.Security.Cryptography.RSAParameters();
				decimalKey.Exponent = ((RsaPublicKey)publicKey).L.b;
				decimalKey.Modulus = ((RsaPublicKey)publicKey).R.b;
				key = decimalKey;
		}
		// The check is tried with the last argument true and, if that fails, once more with false;
		// only when both return false is the signature rejected.
		bool valid = CipherFactory.F(key,signature,signedDigest,hashName,isPss,hashName,saltLength,true);
		if (!valid) {
			valid = CipherFactory.F(key,signature,signedDigest,hashName,isPss,hashName,saltLength,false);
		}
		if (!valid) {
			throw new SignatureException(196, "Signature is not valid!");
		}
		// The signer certificate is stored only after every check has passed.
		result.Signer = certificate;
		Log(logger, 2, "VERIFY", "Matched SignerInfo index: " + signerIndex);
	}
	catch (Exception ex) {
		if (ex is CryptoException) {
			CryptoException cryptoError = (CryptoException)ex;
			throw new SignatureException(cryptoError, cryptoError.o(), cryptoError.n());
		}
		throw new SignatureException(ex, 196, CryptoException.W(ex));
	}
	return result;
}

/// <summary>
/// Turns each embedded certificate into a ChainCertEntry, taking the inner certificate of an
/// extended one; an entry with neither form is skipped and, if a sink is set, raised as status 196.
/// Order is kept, which the chain collection in VerifySigner depends on.
/// </summary>
private HeaderList ExtractCertificates(SignedRecord record) {
	HeaderList certificates = new HeaderList();
	int index = 0;
	while (index < record.OptionA.J()) {
		CertificateAsn certInfo = (CertificateAsn)record.OptionA.W(index);
		if (certInfo.r != null) {
			certificates.Add(new ChainCertEntry(certInfo.r.r()));
		}
		else if (certInfo.c != null) {
			certificates.Add(new ChainCertEntry(certInfo.c.L.c.r()));
		}
		else if (sink != null) {
			sink.RaiseStatus(196, "Signed content contained an empty certificate.");
		}
		index++;
	}
	return certificates;
}

/// <summary>
/// Returns the first certificate whose normalized issuer and serial match, or whose key identifier
/// equals a non-empty keyId; a null or empty list gives null. errors acts as an out parameter whose
/// first element is set only when a store lookup fails.
/// </summary>
private ChainCertEntry FindCertificate(string issuer,string serial,byte[] keyId,HeaderList certificates,bool allowStoreLookup,IChunkWriter log,CryptoException[] errors) {
	if (certificates == null || certificates.F() == 0) {
		return null;
	}
	ChainCertEntry found = null;
	issuer = CertificateInputParser.Ox(issuer);
	int index = 0;
	while (index < certificates.F()) {
		ChainCertEntry candidate = (ChainCertEntry)certificates.K(index);
		if (log != null && log.x() >= 2 && log.W()) {
			ByteBuffer4 message = new ByteBuffer4();
			message.b("SignerCert issuer: %s, serialNumber: %s\r\n", new object[] { CertificateInputParser.Ox(candidate.Oy()), candidate.OG() });
			message.h("SignerInfo issuer: %s, serialNumber: %s", new object[] { CertificateInputParser.Ox(issuer), serial });
			Log(log, 2, "VERIFY", message.o());
		}
		string candidateSerial = candidate.OG();
		// An odd-length serial gets a leading zero so both sides have even length before
		// StringHelper.tW, e.g. ABC becomes 0ABC.
		candidateSerial = candidateSerial.Length % 2 == 1 ? "0" + candidateSerial : candidateSerial;
		if (candidate != null && (CertificateInputParser.Ox(candidate.Oy()).Equals(issuer) && CertificateInputParser.ByteArraysEqual(StringHelper.tW(serial),StringHelper.tW(candidateSerial)) || (keyId != null && keyId.Length > 0 && AreEqual(candidate.wr(),keyId))) ) {
			found = candidate;
			break;
		}
		index++;
	}
	// When allowed and nothing matched, the first entry whose Ox() is "*" is given issuer and
	// serial through storeEntry.x; it is returned on success, and on any exception errors[0] is
	// set to code 201 and null returned.
	if (allowStoreLookup && found == null) {
		index = 0;
		while (index < certificates.F()) {
			ChainCertEntry storeEntry = (ChainCertEntry)certificates.K(index);
			if (storeEntry != null && storeEntry.Ox().Equals("*")) {
				try {
					storeEntry.x(issuer,serial);
				}
				catch (Exception) {
					errors[0] = new SignatureException(201, "The certificate was not found in the specified store. The expected certificate's serial number is: " + serial + ".");
					return null;
				}
				found = storeEntry;
				break;
			}
			index++;
		}
	}
	return found;
}

/// <summary>
/// Walks consecutive elements of data, reads node.am() from each, maps it with
/// CertificateInputParser.Ol and returns the distinct names joined by commas in first-seen order,
/// e.g. a, b, a gives a,b. The walk stops at the first element whose S() lacks bit 16 or whose aE()
/// + r() exceeds the bytes left; empty data gives an empty string.
/// </summary>
private static string DescribeCapabilities(byte[] data) {
	HeaderList names = new HeaderList();
	while (data.Length > 0) {
		Asn1Node node = new Asn1Node(data);
		node.af();
		if ((node.S() & 16) == 16 && node.aE() + node.r() <= data.Length) {
			byte[] element = new byte[node.aE() + node.r()];
			byte[] rest = new byte[data.Length - element.Length];
			HelperUtilities.CopyIfNonEmpty(data, 0, element, 0, element.Length);
			HelperUtilities.CopyIfNonEmpty(data, element.Length, rest, 0, rest.Length);
			data = rest;
			node = new Asn1Node(element);
			node.U();
			string oid = node.am();
			string name = CertificateInputParser.Ol(oid);
			bool exists = false;
			int index = 0;
			while (index < names.F()) {
				if (names.K(index).Equals(name)) {
					exists = true;
					break;
				}
				index++;
			}
			if (!exists) {
				names.Add(name);
			}
		}
		else {
			break;
		}
	}
	string result = "";
	int position = 0;
	while (position < names.F()) {
		if (position == 0) {
			result = result + names.K(position);
		}
		else {
			result = result + "," + names.K(position);
		}
		position++;
	}
	return result;
}

/// <summary>
/// Bytes written to this IByteWriter collect in the 65536-byte contentBuffer; when contentLength +
/// count would reach its size, buffered and new bytes are joined, hashed, logged at level 3, passed
/// to contentProcessor and the count reset. E.g. 65000 buffered plus 600 gives 65600, sent at once;
/// 500 more gives 65500 and is only buffered.
/// </summary>
public void Write(byte[] data, int offset, int count) {
	if (contentLength + count >= contentBuffer.Length) {
		byte[] content = new byte[contentLength + count];
		HelperUtilities.CopyIfNonEmpty(contentBuffer, 0, content, 0, contentLength);
		HelperUtilities.CopyIfNonEmpty(data, offset, content, contentLength, count);
		this.UpdateDigests(content,0,content.Length);
		if (logger != null && logger.x() >= 3) {
			Log(logger, 3, "VERIFY", "Encapsulated content : " + StringHelper.tJ(content));
		}
		contentProcessor.ProcessVerified(content, 0, content.Length, false);
		contentLength = 0;
	}
	else {
		HelperUtilities.CopyIfNonEmpty(data, offset, contentBuffer, contentLength, count);
		contentLength += count;
	}
}

/// <summary>
/// Fills micalg[0] and boundaryValue[0] from Content-Type header parameters; each keeps the first
/// non-empty value found and the scan stops once both are set. A value with no ';' after its first
/// character adds nothing, and both stay empty when nothing matches.
/// </summary>
private void ParseContentType(string headers, string[] micalg, string[] boundaryValue) {
	micalg[0] = boundaryValue[0] = "";
	HeaderList headerList = new HeaderList();
	HeaderParser.C(headerList, headers);
	int index = 0;
	string value; int separator; HeaderList parameters;

	while (index < headerList.F()) {
		HeaderField2 header = (HeaderField2)headerList.x(index);
		if (header.M("Content-Type") && !(micalg[0].Length > 0 && boundaryValue[0].Length > 0)) { 
			value = header.a();
			separator = value.IndexOf(';');
			if (separator > 0) { parameters = MimeParams.J(StringHelper.Cb(value, separator + 1).Trim());
				if (micalg[0].Length <= 0) {
					micalg[0] = MimeParams.C(parameters, "micalg");
				}
				if (boundaryValue[0].Length <= 0) {
					boundaryValue[0] = MimeParams.C(parameters, "boundary");
				}
			}
		}
		if (micalg[0].Length > 0 && boundaryValue[0].Length > 0) { break; }
		index++;
	}
} 


/// <summary>
/// <para>This method compares two byte arrays.</para>
/// </summary>
/// <returns>bool</returns>
 public static bool AreEqual(byte[] first,byte[] second){
	// Two nulls count as equal and a single null as unequal; otherwise lengths must match and
	// every byte must be the same at the same position.
	if (first == null && second == null) {
		return true;
	}
	if (first == null || second == null) {
		return false;
	}
	if (first.Length != second.Length) {
		return false;
	}
	int index = 0;
	while (index < first.Length) {
		if (first[index] != second[index]) {
			return false;
		}
		index++;
	}
	return true;
} 


/// <summary>
/// <para>This method calculates message digest.</para>
/// </summary>
/// <returns>byte[]</returns>
 private static byte[] ComputeAttributesDigest(byte[] data, string algorithmOid){
	// The OID is mapped to a hash name by OidResolver.ResolveHashName; a CryptographicException
	// from hashing is rewrapped as CryptoException.
	try {
		return DigestHasher2.ComputeDigest(OidResolver.ResolveHashName(algorithmOid),data);
	}
	catch (CryptographicException ex) {
		throw new CryptoException(ex);
	}
} 

private void UpdateDigests(byte[] data) {
	this.UpdateDigests(data, 0, data.Length);
}

/// <summary>
/// Feeds the same range to every hash object the constructor created; TransformBlock is used, so
/// each hash accumulates across calls, and any failure becomes CryptoException 220.
/// </summary>
private void UpdateDigests(byte[] data, int offset, int count) {
	try {
		if (md5Hash != null) {
			md5Hash.TransformBlock(data, offset, count, data, 0);
		}
		if (sha1Hash != null) {
			sha1Hash.TransformBlock(data, offset, count, data, 0);
		}
		if (sha256Hash != null) {
			sha256Hash.TransformBlock(data, offset, count, data, 0);
		}
		if (sha384Hash != null) {
			sha384Hash.TransformBlock(data, offset, count, data, 0);
		}
		if (sha512Hash != null) {
			sha512Hash.TransformBlock(data, offset, count, data, 0);
		}
		if (sha224Hash != null) {
			sha224Hash.TransformBlock(data, offset, count, data, 0);
		}
	}
	catch (Exception) {
		throw new CryptoException(220, "Unable to calculate message digest.");
	}
}

/// <summary>
/// Null or empty input comes back unchanged; otherwise buffer.C runs twice, the second time with
/// the bytes CR CR LF, and buffer.K() is returned.
/// </summary>
private static byte[] NormalizeLineEndings(byte[] data) {
	if (data == null || data.Length == 0) {
		return data;
	}
	ByteBuffer5 buffer = new ByteBuffer5();
	buffer.l(data);
	buffer.C(CryptoSettingsBase.t, CryptoSettingsBase.f);
	byte[] doubled = new byte[3];
	doubled[0] = 13;
	doubled[1] = 13;
	doubled[2] = 10;
	buffer.C(doubled, CryptoSettingsBase.f);
	return buffer.K();
} 


/// <summary>
/// <para>This method writes message to logs.</para>
/// </summary>
/// <returns>void</returns>
 private static void Log(IChunkWriter log,int level,string category,string message){
	// A message is written only when a logger exists, its x() is at least the message level and
	// W() is true; e.g. an x() of 1 drops every level 2 message.
	if (log == null || log.x() < level || !log.W()) {
		return;
	}
	log.q(level, message, category);
} 

/// <summary>
/// <para>Constructor of class SignedMessageVerifier that reads the boundary and digest algorithm from the headers.</para>
/// </summary>
/// <param name="sink">reference of type IChunkSink</param>
/// <param name="contentProcessor">reference of type IBlockCipher</param>
/// <param name="signerCerts">reference of type HeaderList</param>
/// <param name="headers">reference of type string</param>
/// <param name="ignoreMicalg">reference of type bool</param>
 internal SignedMessageVerifier(IChunkSink sink,IBlockCipher contentProcessor,HeaderList signerCerts,string headers,bool ignoreMicalg) {
 	// A boundary from the headers turns on multipart parsing with "--" put before it, and micalg
 	// picks which hash object is created.
 	this.sink = sink;
 	this.contentProcessor = contentProcessor;
 	this.signerCerts = signerCerts;
 	// The decoder is given this instance, whose Write hashes and forwards the content it receives.
 	decoder = new CmsDecoder(this);
 	string[] micalg, boundaryValue;
 	try {
 		string[] initial = new string[1];initial[0] = "";
 		micalg = initial;
 		initial = new string[1];initial[0] = "";
 		boundaryValue = initial;
		ParseContentType(headers, micalg, boundaryValue);
		if (boundaryValue[0] != null && boundaryValue[0].Length > 0) {
			boundary = StringHelper.ta("--" + boundaryValue[0]);
			Log(logger, 1, "VERIFY", "Input message boundary: " + boundaryValue[0]);
		}
		// Clearing micalg falls through to the last branch, which creates every hash.
		if(ignoreMicalg){
			micalg[0] = "";
		}
		// Each algorithm accepts both the hyphenated and the plain name, compared through
		// StringHelper.CK.
		if (StringHelper.CK(micalg[0], "sha1") || StringHelper.CK(micalg[0], "sha-1")) {
			sha1Hash = CipherFactory.C("sha1");
		}
		else if (StringHelper.CK(micalg[0], "md5")) {
			md5Hash = CipherFactory.C("md5");
		}
		else if (StringHelper.CK(micalg[0], "sha-256") || StringHelper.CK(micalg[0], "sha256")) {
			sha256Hash = CipherFactory.C("sha-256");
		}
		else if (StringHelper.CK(micalg[0], "sha-384") || StringHelper.CK(micalg[0], "sha384")) {
			sha384Hash = CipherFactory.C("sha-384");
		}
		else if (StringHelper.CK(micalg[0], "sha-512") || StringHelper.CK(micalg[0], "sha512")) {
			sha512Hash = CipherFactory.C("sha-512");
		}
		else if (StringHelper.CK(micalg[0], "sha-224") || StringHelper.CK(micalg[0], "sha224")) {
			sha224Hash = CipherFactory.C("sha-224");
		}
		else {
			// No recognized micalg: all six hashes are created so that each precomputed digest is
			// available; md5 and sha-224 may fail to be created without stopping construction.
			sha1Hash = CipherFactory.C("sha1");
			try {
				md5Hash = CipherFactory.C("md5");
			}
			catch (Exception) {
			}
			sha256Hash = CipherFactory.C("sha-256");
			sha384Hash = CipherFactory.C("sha-384");
			sha512Hash = CipherFactory.C("sha-512");
			try {
				sha224Hash = CipherFactory.C("sha-224");
			}
			catch (Exception) {
			}
		}
	}
	catch (CryptographicException ex) {
		// A CryptographicException while creating a hash becomes CryptoException 220 with the same
		// message.
		throw new CryptoException(220, ex.Message);
	}
}
}
}
