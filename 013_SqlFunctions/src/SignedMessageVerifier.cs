/*
 * Checks CMS/PKCS#7 signatures on S/MIME data. The constructor reads micalg and boundary from the
 * Content-Type header and creates the hash objects that Copy feeds, through UpdateDigests, while
 * content is buffered and passed on to the output sink. VerifyDetached instead hashes a whole byte
 * array with every supported algorithm, parses the signature blob, and hands both to Verify.
 * Verify tries each SignerInfo through VerifySigner. VerifySigner locates the signer certificate
 * among the supplied certificates or those embedded in the message, checks the signed attributes
 * against the content digest, and verifies the signature through RsaSignatureUtil or
 * CryptoUtil.VerifyCore, returning a VerificationResult.
 */
using System;
using System.Security.Cryptography;
namespace SqlFunctions
{
	internal sealed class SignedMessageVerifier : DataSink
	{
		/// <summary>
		/// Delegates with ignoreMicalg false, so the micalg parameter decides which hashes are
		/// created.
		/// </summary>
		internal SignedMessageVerifier(HashBase events, ISignerProvider output, AttributeList certificates, string headers, bool rawRsaVerify, bool strictVerify) : this(events, output, certificates, headers, rawRsaVerify, strictVerify, false)
		{
		}

		internal SignedMessageVerifier(HashBase events, ISignerProvider output, AttributeList certificates, string headers, bool rawRsaVerify, bool strictVerify, bool ignoreMicalg)
		{
			this.events = events;
			this.output = output;
			this.certificates = certificates;
			this.rawRsaVerify = rawRsaVerify;
			this.strictVerify = strictVerify;
			this.decoder = new CmsDecoder(this);
			try
			{
				// One-element arrays act as out parameters for ParseContentType; both start as
				// empty strings.
				string[] array = new string[] { "" };
				string[] array2 = new string[] { "" };
				this.ParseContentType(headers, array, array2);
				bool flag = array2[0] == null || (array2[0].Length <= 0);
				if (!flag)
				{
					// Boundary bytes carry the leading '--' that marks a MIME part delimiter; e.g.
					// boundary abc gives the bytes of '--abc'. With no boundary they stay an empty
					// array.
					this.boundaryBytes = StringUtil.GetBytes("--" + array2[0]);
				}
				// Clearing micalg sends control to the final else branch, so every hash is
				// created.
				if (ignoreMicalg)
				{
					array[0] = "";
				}
				// When micalg names a known algorithm, only that one hash is created. The match is
				// case-insensitive, with or without the hyphen, so 'SHA-256' and 'sha256' both
				// select sha-256.
				if (StringUtil.EqualsIgnoreCase(array[0], "sha1") || StringUtil.EqualsIgnoreCase(array[0], "sha-1"))
				{
					this.sha1 = CryptoUtil.CreateHashAlgorithm("sha1");
				}
				else if (StringUtil.EqualsIgnoreCase(array[0], "md5"))
				{
					this.md5 = CryptoUtil.CreateHashAlgorithm("md5");
				}
				else if (StringUtil.EqualsIgnoreCase(array[0], "sha-256") || StringUtil.EqualsIgnoreCase(array[0], "sha256"))
				{
					this.sha256 = CryptoUtil.CreateHashAlgorithm("sha-256");
				}
				else if (StringUtil.EqualsIgnoreCase(array[0], "sha-384") || StringUtil.EqualsIgnoreCase(array[0], "sha384"))
				{
					this.sha384 = CryptoUtil.CreateHashAlgorithm("sha-384");
				}
				else if (StringUtil.EqualsIgnoreCase(array[0], "sha-512") || StringUtil.EqualsIgnoreCase(array[0], "sha512"))
				{
					this.sha512 = CryptoUtil.CreateHashAlgorithm("sha-512");
				}
				else if (StringUtil.EqualsIgnoreCase(array[0], "sha-224") || StringUtil.EqualsIgnoreCase(array[0], "sha224"))
				{
					this.sha224 = CryptoUtil.CreateHashAlgorithm("sha-224");
				}
				else
				{
					// Empty or unrecognised micalg: all hashes are created so whichever algorithm
					// the signature names can be matched later. MD5 and SHA-224 are created inside
					// catch-all blocks, so a platform lacking them still gets the rest.
					this.sha1 = CryptoUtil.CreateHashAlgorithm("sha1");
					try
					{
						this.md5 = CryptoUtil.CreateHashAlgorithm("md5");
					}
					catch (Exception)
					{
					}
					this.sha256 = CryptoUtil.CreateHashAlgorithm("sha-256");
					this.sha384 = CryptoUtil.CreateHashAlgorithm("sha-384");
					this.sha512 = CryptoUtil.CreateHashAlgorithm("sha-512");
					try
					{
						this.sha224 = CryptoUtil.CreateHashAlgorithm("sha-224");
					}
					catch (Exception)
					{
					}
				}
			}
			catch (CryptographicException ex4)
			{
				// Only CryptographicException is converted here; other exceptions from header
				// parsing propagate unchanged.
				throw new TlsException(220, ex4.Message);
			}
		}

		/// <summary>
		/// Returns the certificates VerifySigner collected from the message's embedded list; the
		/// list stays empty until a verification has added to it.
		/// </summary>
		public AttributeList GetCertificates()
		{
			AttributeList result = this.includedCertificates;
			return result;
		}

		/// <summary>
		/// When set, VerifySigner rejects any signer whose algorithm is not RSASSA-PSS with
		/// TlsException 192, which its catch turns into SmimeException.
		/// </summary>
		public void SetRequireRsaPss(bool b)
		{
			this.requireRsaPss = b;
		}

		public VerificationResult VerifyDetached(byte[] b, byte[] cd)
		{
			// b is the signed content and cd the encoded CMS signature. All six digests are
			// computed up front because the digest algorithm is only known once the SignerInfo is
			// read. No listener is passed, so no issuer/serial event is raised.
			try
			{
				// A separate decoder with no sink is used, leaving this.decoder untouched.
				CmsDecoder decoder = new CmsDecoder(null);
				decoder.Load(cd);
				return this.Verify(decoder, null, HashHelper.ComputeHash("md5", b), HashHelper.ComputeHash("sha1", b), HashHelper.ComputeHash("sha-256", b), HashHelper.ComputeHash("sha-384", b), HashHelper.ComputeHash("sha-512", b), HashHelper.ComputeHash("sha-224", b));
			}
			catch (Exception ex)
			{
				// TlsException keeps its code and description when wrapped as SmimeException; any
				// other exception becomes code 196.
				if (!(ex is TlsException))
				{
					throw new SmimeException(ex, 196, TlsException.GetMessage(ex));
				}
				TlsException ex2 = (TlsException)ex;
				throw new SmimeException(ex2, ex2.GetCode(), ex2.GetDescription());
			}
		}

		private VerificationResult Verify(CmsDecoder decoder, HashBase listener, byte[] md5Digest, byte[] sha1Digest, byte[] sha256Digest, byte[] sha384Digest, byte[] sha512Digest, byte[] sha224Digest)
		{
			// Rejects content that is not SignedData, has no SignerInfo, or lists other than
			// exactly one digest algorithm.
			if (!decoder.HasData)
			{
				throw new SmimeException(447, "No more data.");
			}
			if (!(decoder.ContentInfo.Content is SignedDataContent))
			{
				throw new SmimeException(196, "Signature is not a correct PKCS7 signature.");
			}
			SignedDataContent signedData = (SignedDataContent)decoder.ContentInfo.Content;
			if (signedData.SignerInfos.GetCount() <= 0)
			{
				throw new SmimeException(196, "Message was signed by multiple signers, or none.");
			}
			if (signedData.DigestAlgorithms.GetCount() != 1)
			{
				throw new SmimeException(196, "Signed message contained multiple message digests, or else none.");
			}
			// A single signer is verified directly and its error propagates. With several signers,
			// the first one that verifies is returned; if none does, the error from signer 0 is
			// rethrown.
			bool flag5 = signedData.SignerInfos.GetCount() == 1;
			VerificationResult result;
			if (flag5)
			{
				result = this.VerifySigner(decoder, 0, listener, md5Digest, sha1Digest, sha256Digest, sha384Digest, sha512Digest, sha224Digest);
			}
			else
			{
				SmimeException firstError = null;
				for (int i = 0; i < signedData.SignerInfos.GetCount(); i++)
				{
					try
					{
						result = this.VerifySigner(decoder, i, listener, md5Digest, sha1Digest, sha256Digest, sha384Digest, sha512Digest, sha224Digest);
						return result;
					}
					catch (SmimeException ex)
					{
						if (i == 0)
						{
							firstError = ex;
						}
					}
				}
				throw firstError;
			}
			return result;
		}

		private VerificationResult VerifySigner(CmsDecoder decoder, int index, HashBase listener, byte[] md5Digest, byte[] sha1Digest, byte[] sha256Digest, byte[] sha384Digest, byte[] sha512Digest, byte[] sha224Digest)
		{
			// Steps run in a fixed order: algorithm checks, issuer and serial extraction,
			// certificate lookup, content digest selection, signed-attribute checks, then the
			// signature check. The certificate and digest must be settled before the final
			// comparison.
			try
			{
				VerificationResult result = new VerificationResult();
				SignedDataContent signedData = (SignedDataContent)decoder.ContentInfo.Content;
				AlgorithmIdentifier digestAlgorithm = (AlgorithmIdentifier)signedData.DigestAlgorithms.GetItem(0);
				SignerInfo signerInfo = (SignerInfo)signedData.SignerInfos.GetItem(index);
				// The signer's digest algorithm must equal the single algorithm listed for the
				// SignedData; only entry 0 of DigestAlgorithms is read.
				if (!signerInfo.DigestAlgorithm.Algorithm.Id.Equals(digestAlgorithm.Algorithm.Id))
				{
					throw new SmimeException(220, "Mismatch in message digest algorithm information.");
				}
				result.SignatureAlgorithm = OidMapper.GetSignatureAlgorithmName(signerInfo.SignatureAlgorithm.Algorithm.Id);
				// RSASSA-PSS carries its salt length in the algorithm parameters; other algorithms
				// leave saltLength at -1 for VerifyCore.
				bool isPss = signerInfo.SignatureAlgorithm.Algorithm.Id.Equals("1.2.840.113549.1.1.10");
				int saltLength = -1;
				if (isPss)
				{
					RsaPssParameters pssParameters = (RsaPssParameters)signerInfo.SignatureAlgorithm.Parameters;
					saltLength = pssParameters.SaltLength.Value;
				}
				else
				{
					if (this.requireRsaPss)
					{
						throw new TlsException(192, "S/MIME message was not signed with RSASSA-PSS.");
					}
				}
				// Accepted signature OIDs are the PKCS#1 RSA family, the EC public key and ECDSA
				// family, and PSS; anything else is rejected before any certificate work.
				bool flag5 = signerInfo.SignatureAlgorithm.Algorithm.Id.Equals("1.2.840.113549.1.1.1") || signerInfo.SignatureAlgorithm.Algorithm.Id.Equals("1.2.840.113549.1.1.4") || signerInfo.SignatureAlgorithm.Algorithm.Id.Equals("1.2.840.113549.1.1.5") || signerInfo.SignatureAlgorithm.Algorithm.Id.Equals("1.2.840.113549.1.1.11") || signerInfo.SignatureAlgorithm.Algorithm.Id.Equals("1.2.840.113549.1.1.12") || signerInfo.SignatureAlgorithm.Algorithm.Id.Equals("1.2.840.113549.1.1.13") || signerInfo.SignatureAlgorithm.Algorithm.Id.Equals("1.2.840.113549.1.1.14") || signerInfo.SignatureAlgorithm.Algorithm.Id.Equals("1.2.840.10045.2.1") || signerInfo.SignatureAlgorithm.Algorithm.Id.Equals("1.2.840.10045.4.1") || signerInfo.SignatureAlgorithm.Algorithm.Id.Equals("1.2.840.10045.4.3.1") || signerInfo.SignatureAlgorithm.Algorithm.Id.Equals("1.2.840.10045.4.3.2") || signerInfo.SignatureAlgorithm.Algorithm.Id.Equals("1.2.840.10045.4.3.3") || signerInfo.SignatureAlgorithm.Algorithm.Id.Equals("1.2.840.10045.4.3.4") || isPss;
				if (!flag5)
				{
					throw new SmimeException(220, "Message digest was encrypted with unknown algorithm.");
				}
				byte[] serialNumber = signerInfo.IssuerAndSerial.SerialNumber.Bytes;
				// The serial is rendered as uppercase hex and left-padded to two digits per byte,
				// so leading zero bytes survive. E.g. for bytes 00 0A, a conversion result of 'A'
				// becomes '000A'. This text appears in events and error messages.
				string text = new FactorFormatter(1, serialNumber).ToRadixString(16).ToUpper();
				for (int i = text.Length; i < serialNumber.Length * 2; i++)
				{
					text = "0" + text;
				}
				byte[] encryptedDigest = signerInfo.EncryptedDigest.Bytes;
				// Builds the issuer string as 'name=value' pairs joined by ', ', in RDN order.
				AttributeList rdns = signerInfo.IssuerAndSerial.Issuer.Name.Rdns;
				string text2 = "";
				for (int k = 0; k < rdns.Size(); k++)
				{
					RelativeDistinguishedName rdn = (RelativeDistinguishedName)rdns.Get(k);
					AttributeList values = rdn.Values;
					for (int m = 0; m < values.Size(); m++)
					{
						AttributeTypeAndValue typeAndValue = (AttributeTypeAndValue)values.Get(m);
						string text3 = typeAndValue.type.Id;
						string text4 = "";
						// ASN.1 tag 30 is BMPString, which holds UTF-16 big-endian text; other
						// string types are read through StringUtil.GetString.
						if (typeAndValue.value.Tag == 30)
						{
							text4 = StringUtil.Decode(typeAndValue.value.Bytes, "UTF-16BE");
						}
						else
						{
							text4 = StringUtil.GetString(typeAndValue.value.Bytes);
						}
						// Values containing a comma are quoted, so they do not split the joined
						// string.
						if (text4.IndexOf(",") >= 0)
						{
							text4 = "\"" + text4 + "\"";
						}
						// Known OIDs are replaced by their names; unknown ones stay dotted.
						if (KeyFormats.GetOidName(text3) != null)
						{
							text3 = KeyFormats.GetOidName(text3);
						}
						text2 = string.Concat(new string[]
						{
							text2,
							(text2.Length > 0) ? ", " : "",
							text3,
							"=",
							text4
						});
					}
				}
				// The listener receives the issuer text and hex serial before any certificate is
				// looked up.
				if (listener != null)
				{
					listener.OnPairEvent(text2, text);
				}
				Certificate certificate = null;
				// First pass picks the supplied certificate whose GetSignatureAlgorithm text
				// matches the issuer after NormalizeDn. Its GetKeyParameters hex must also decode
				// to bytes that KeyValuesEqual finds equal to the serial.
				if (this.certificates != null && this.certificates.Size() > 0)
				{
					for (int i = 0; i < this.certificates.Size(); i++)
					{
						certificate = (Certificate)this.certificates.Get(i);
						if (this.debugLog != null && this.debugLog.IsComplete())
						{
							LogBuilder log = new LogBuilder();
							log.AppendFormat("SignerCert issuer: %s, serialNumber: %s\r\n", new object[]
							{
								KeyFormats.NormalizeDn(certificate.GetSignatureAlgorithm()),
								certificate.GetKeyParameters()
							});
							log.AppendFormatLine("SignerInfo issuer: %s, serialNumber: %s", new object[]
							{
								KeyFormats.NormalizeDn(text2),
								text
							});
							this.debugLog.Write(".verify", log.ToBytes(), 0, log.GetLength());
						}
						bool flag12 = certificate == null || !KeyFormats.NormalizeDn(certificate.GetSignatureAlgorithm()).Equals(KeyFormats.NormalizeDn(text2)) || !KeyFormats.KeyValuesEqual(StringUtil.FromHex(certificate.GetKeyParameters()), serialNumber);
						if (!flag12)
						{
							break;
						}
						certificate = null;
					}
					// Second pass, only if nothing matched: entries with alias '*' are asked to
					// load the certificate by issuer and serial through OpenSource. A failure
					// there becomes SmimeException 201 naming the serial.
					if (certificate == null)
					{
						for (int i = 0; i < this.certificates.Size(); i++)
						{
							certificate = (Certificate)this.certificates.Get(i);
							if (certificate != null && certificate.GetAlias().Equals("*"))
							{
								try
								{
									certificate.OpenSource(text2, text);
								}
								catch (Exception)
								{
									throw new SmimeException(201, "The certificate was not found in the specified store. The expected certificate's serial number is: " + text + ".");
								}
							}
							else
							{
								certificate = null;
							}
						}
					}
					// With still no match, the first supplied certificate is used, and its serial
					// is checked below.
					if (certificate == null)
					{
						certificate = (Certificate)this.certificates.Get(0);
					}
				}
				CertificateStructure signerCertificate = null;
				// IsValid returns encoded certificate bytes. A null or empty result, or no
				// supplied certificate, falls through to the certificates embedded in the message.
				byte[] array3 = (certificate == null) ? SynchronizedComponent.EmptyBytes : certificate.IsValid();
				if (array3 != null && array3.Length != 0)
				{
					signerCertificate = new CertificateStructure();
					signerCertificate.Load(array3);
					// A supplied certificate is accepted only if its serial equals the SignerInfo
					// serial.
					if (!KeyFormats.KeyValuesEqual(signerCertificate.TbsCertificate.SerialNumber.Bytes, serialNumber))
					{
						throw new SmimeException(201, "The certificate specified does not match the signature. The expected certificate's serial number is: " + text + ".");
					}
				}
				else
				{
					if (signedData.Certificates.GetCount() == 0)
					{
						throw new SmimeException(198, "A certificate was not provided, and was not included in the signed message. The expected certificate's serial number is: " + text + ".");
					}
					// Embedded certificates are scanned in order. The first whose serial matches
					// becomes the signer and its encoding is kept for the result; each later entry
					// is added to includedCertificates.
					for (int i = 0; i < signedData.Certificates.GetCount(); i++)
					{
						CertificateEntry2 entry = (CertificateEntry2)signedData.Certificates.GetItem(i);
						CertificateStructure entryCertificate = null;
						if (entry.Certificate != null)
						{
							entryCertificate = entry.Certificate;
						}
						else
						{
							// An entry with neither a plain nor an other-format certificate is
							// rejected.
							bool flag20 = entry.OtherCertificate != null;
							if (!flag20)
							{
								throw new SmimeException(196, "Signed content contained an empty certificate.");
							}
							entryCertificate = entry.OtherCertificate.Content.Certificate;
						}
						if (signerCertificate == null)
						{
							byte[] entrySerial = entryCertificate.TbsCertificate.SerialNumber.Bytes;
							if (KeyFormats.KeyValuesEqual(entrySerial, serialNumber))
							{
								signerCertificate = entryCertificate;
								array3 = signerCertificate.Encode();
							}
						}
						else
						{
							this.includedCertificates.Add(new Certificate(entryCertificate.Encode()));
						}
					}
					if (signerCertificate == null)
					{
						throw new SmimeException(201, "Could not find a certificate matching the signature. The expected certificate's serial number is: " + text + ".");
					}
				}
				Asn1Value publicKey = signerCertificate.TbsCertificate.SubjectPublicKeyInfo.PublicKey;
				byte[] decrypted = null;
				// Raw path for non-PSS signers: the signature is opened with the RSA public key
				// and its type-1 padding removed now. The comparison waits until the digest is
				// known.
				if (this.rawRsaVerify && !isPss)
				{
					RsaPublicKeyStructure rsaKey = (RsaPublicKeyStructure)publicKey;
					decrypted = RsaSignatureUtil.RsaPublicDecrypt(encryptedDigest, rsaKey.Modulus.Bytes, rsaKey.Exponent.Bytes);
				}
				// The content digest is chosen by the digest OID: MD5, SHA-1, SHA-256, SHA-384,
				// SHA-512, then SHA-224. Any other OID is unsupported.
				if (digestAlgorithm.Algorithm.Id.Equals("1.2.840.113549.2.5"))
				{
					result.DigestAlgorithm = "md5";
					result.DigestValue = md5Digest;
				}
				else
				{
					if (digestAlgorithm.Algorithm.Id.Equals("1.3.14.3.2.26"))
					{
						result.DigestAlgorithm = "sha1";
						result.DigestValue = sha1Digest;
					}
					else
					{
						if (digestAlgorithm.Algorithm.Id.Equals("2.16.840.1.101.3.4.2.1"))
						{
							result.DigestAlgorithm = "sha-256";
							result.DigestValue = sha256Digest;
						}
						else
						{
							if (digestAlgorithm.Algorithm.Id.Equals("2.16.840.1.101.3.4.2.2"))
							{
								result.DigestAlgorithm = "sha-384";
								result.DigestValue = sha384Digest;
							}
							else
							{
								if (digestAlgorithm.Algorithm.Id.Equals("2.16.840.1.101.3.4.2.3"))
								{
									result.DigestAlgorithm = "sha-512";
									result.DigestValue = sha512Digest;
								}
								else
								{
									bool flag30 = digestAlgorithm.Algorithm.Id.Equals("2.16.840.1.101.3.4.2.4");
									if (!flag30)
									{
										throw new SmimeException(196, "Unsupported hash algorithm: " + digestAlgorithm.Algorithm.Id);
									}
									result.DigestAlgorithm = "sha-224";
									result.DigestValue = sha224Digest;
								}
							}
						}
					}
				}
				byte[] contentDigest = StringUtil.CopyBytes(result.DigestValue);
				byte[] digest;
				// Without signed attributes, the signature covers the content digest directly.
				if (!signerInfo.AuthenticatedAttributes.IsPresent)
				{
					digest = contentDigest;
				}
				else
				{
					byte[] encodedAttributes = signerInfo.AuthenticatedAttributes.Encode();
					// Signed attributes are stored under an implicit [0] tag, but CMS signs their
					// SET OF encoding. The first byte is therefore replaced with 49 (0x31, the SET
					// tag) before hashing.
					encodedAttributes[0] = 49;
					digest = SignedMessageVerifier.ComputeDigest(encodedAttributes, digestAlgorithm.Algorithm.Id);
					bool found = false;
					for (int i = 0; i < signerInfo.AuthenticatedAttributes.GetCount(); i++)
					{
						// The messageDigest attribute must hold exactly one value equal to the
						// content digest; this ties the signed attributes to the content.
						if (((Attribute2)signerInfo.AuthenticatedAttributes.GetItem(i)).type.Id.Equals("1.2.840.113549.1.9.4"))
						{
							AttributeValueSet values = ((Attribute2)signerInfo.AuthenticatedAttributes.GetItem(i)).values;
							if (values.GetCount() != 1)
							{
								throw new SmimeException(196, "Could not find Message Digest in authenticatedAttributes.");
							}
							Asn1Value value = values.GetItem(0);
							Asn1OctetString octetString = new Asn1OctetString();
							octetString.Load(value.Encode());
							if (!SignedMessageVerifier.BytesEqual(octetString.Bytes, contentDigest))
							{
								throw new SmimeException(196, "Message digest mismatch in signature.");
							}
							found = true;
						}
						else
						{
							// smimeCapabilities is reduced by ParseCapabilities to a
							// comma-separated name list; only its first value is read.
							if (((Attribute2)signerInfo.AuthenticatedAttributes.GetItem(i)).type.Id.Equals("1.2.840.113549.1.9.15"))
							{
								AttributeValueSet values = ((Attribute2)signerInfo.AuthenticatedAttributes.GetItem(i)).values;
								if (values.GetCount() >= 1)
								{
									Asn1Value value = values.GetItem(0);
									result.SmimeCapabilities = SignedMessageVerifier.ParseCapabilities(value.Bytes);
								}
							}
							else
							{
								// signingTime is decoded from its first value and stored as text.
								if (((Attribute2)signerInfo.AuthenticatedAttributes.GetItem(i)).type.Id.Equals("1.2.840.113549.1.9.5"))
								{
									AttributeValueSet values = ((Attribute2)signerInfo.AuthenticatedAttributes.GetItem(i)).values;
									if (values.GetCount() >= 1)
									{
										Asn1Value value = values.GetItem(0);
										Asn1Time time = new Asn1Time();
										time.Load(value.Encode());
										result.SigningTime = time.Text;
									}
								}
							}
						}
					}
					// Signed attributes without a messageDigest attribute are rejected.
					if (!found)
					{
						throw new SmimeException(196, "Unable to find message digest in signature.");
					}
				}
				if (this.rawRsaVerify && !isPss)
				{
					// An exact match with the decrypted block is accepted first. Otherwise the
					// block is parsed as DigestInfo, and its digest must equal the computed one
					// and also end the block. A block that does not parse raises an exception that
					// the catch turns into SmimeException 196.
					if (!SignedMessageVerifier.BytesEqual(digest, decrypted))
					{
						DigestInfo digestInfo = new DigestInfo();
						digestInfo.Load(decrypted);
						byte[] innerDigest = digestInfo.Digest.Bytes;
						if (!SignedMessageVerifier.BytesEqual(digest, innerDigest) || !SignedMessageVerifier.EndsWithBytes(decrypted, digest))
						{
							throw new SmimeException(196, "Signature is not valid!");
						}
					}
				}
				else
				{
					object publicKeyParameters = null;
					// For an EC key, the named curve comes from the algorithm parameters and the
					// point bytes are split into X and Y. The length minus the first format byte
					// is halved; e.g. a 65-byte P-256 point gives 32-byte coordinates.
					if (signerCertificate.TbsCertificate.SubjectPublicKeyInfo.Algorithm.Algorithm.Id.Equals("1.2.840.10045.2.1"))
					{
						AsymmetricKey key = new AsymmetricKey();
						key.Curve = EcCurveHelper.GetCurve(((EcParameters)signerCertificate.TbsCertificate.SubjectPublicKeyInfo.Algorithm.Parameters).NamedCurve);
						int num = (publicKey.Bytes.Length - 1) / 2;
						byte[] x = new byte[num];
						byte[] y = new byte[num];
						EcCurveHelper.SplitPoint(publicKey.Bytes, ref x, ref y);
						key.X = x;
						key.Y = y;
						publicKeyParameters = key;
					}
					else
					{
						// Any other key algorithm is treated as RSA.
						publicKeyParameters = new RSAParameters
						{
							Exponent = ((RsaPublicKeyStructure)publicKey).Exponent.Bytes,
							Modulus = ((RsaPublicKeyStructure)publicKey).Modulus.Bytes
						};
					}
					string hashName = OidMapper.GetHashAlgorithmName(digestAlgorithm.Algorithm.Id);
					// saltLength, the PSS flag and strictVerify are forwarded unchanged.
					bool flag46 = CryptoUtil.VerifyCore(publicKeyParameters, encryptedDigest, digest, hashName, isPss, hashName, saltLength, this.strictVerify);
					if (!flag46)
					{
						throw new SmimeException(196, "Signature is not valid!");
					}
				}
				// The encoded signer certificate, from IsValid or the embedded match, becomes the
				// result's certificate.
				result.SignerCertificate = new Certificate(array3);
				return result;
			}
			catch (Exception ex)
			{
				// Every failure leaves as SmimeException: TlsException keeps its code and
				// description, and anything else becomes code 196 with its message.
				if (!(ex is TlsException))
				{
					throw new SmimeException(ex, 196, TlsException.GetMessage(ex));
				}
				TlsException ex2 = (TlsException)ex;
				throw new SmimeException(ex2, ex2.GetCode(), ex2.GetDescription());
			}
		}

		/// <summary>
		/// Walks concatenated DER elements, reads the OID at the start of each SEQUENCE and maps it
		/// through KeyFormats.OidToName. Names are de-duplicated and joined with ',' in first-seen
		/// order, e.g. OIDs p, p, q give 'P,Q' for names P and Q. Parsing stops at a tag lacking
		/// bit 0x10 (as 0x30 SEQUENCE has) or at a length overrunning the remaining bytes; empty
		/// input gives an empty string.
		/// </summary>
		private static string ParseCapabilities(byte[] b)
		{
			AttributeList list = new AttributeList();
			while (b.Length > 0)
			{
				Asn1Encoder encoder = new Asn1Encoder(b);
				encoder.ReadHeader();
				if ((encoder.GetTag() & 16) != 16)
				{
					break;
				}
				if (encoder.GetContentLength() + encoder.HeaderLength > b.Length)
				{
					break;
				}
				// Each element is cut off the front of b, so the loop ends once b is empty.
				byte[] array = new byte[encoder.GetContentLength() + encoder.HeaderLength];
				byte[] array2 = new byte[b.Length - array.Length];
				ArrayHelper.Copy(b, 0, array, 0, array.Length);
				ArrayHelper.Copy(b, array.Length, array2, 0, array2.Length);
				b = array2;
				encoder = new Asn1Encoder(array);
				encoder.EnterSequence();
				string text = encoder.ReadOid();
				string text2 = KeyFormats.OidToName(text);
				bool flag3 = false;
				for (int i = 0; i < list.Size(); i++)
				{
					bool flag4 = !list.Get(i).Equals(text2);
					if (!flag4)
					{
						flag3 = true;
						break;
					}
				}
				if (!flag3)
				{
					list.Add(text2);
				}
			}
			string text3 = "";
			for (int j = 0; j < list.Size(); j++)
			{
				if (j == 0)
				{
					text3 += list.Get(j);
				}
				else
				{
					text3 = text3 + "," + list.Get(j);
				}
			}
			return text3;
		}

		/// <summary>
		/// Buffers bytes in the 64 KiB pending array while the total stays below its size.
		/// Otherwise buffered and new bytes are joined, hashed by UpdateDigests and written to
		/// output in one call, and the buffer resets. E.g. 65000 buffered plus 600 more gives one
		/// 65600-byte write.
		/// </summary>
		public void Copy(byte[] b, int offset, int count)
		{
			if (this.bufferedCount + count < this.pending.Length)
			{
				Array.Copy(b, offset, this.pending, this.bufferedCount, count);
				this.bufferedCount += count;
				return;
			}
			byte[] array = new byte[this.bufferedCount + count];
			Array.Copy(this.pending, 0, array, 0, this.bufferedCount);
			Array.Copy(b, offset, array, this.bufferedCount, count);
			this.UpdateDigests(array, 0, array.Length);
			this.output.Write(array, 0, array.Length, false);
			this.bufferedCount = 0;
		}

		private void ParseContentType(string b, string[] micalgs, string[] boundaries)
		{
			// Fills micalgs[0] and boundaries[0] from Content-Type parameters, keeping the first
			// non-empty value of each and stopping once both are known. A header with no ';', or
			// with ';' first, contributes nothing.
			micalgs[0] = (boundaries[0] = "");
			AttributeList headers = new AttributeList();
			HeaderParser.Parse(headers, b);
			for (int i = 0; i < headers.Size(); i++)
			{
				MimeHeader header = (MimeHeader)headers.GetElement(i);
				bool flag = !header.HasName("Content-Type");
				if (!flag)
				{
					if (micalgs[0].Length <= 0 || boundaries[0].Length <= 0)
					{
						string text = header.GetValue();
						int num = text.IndexOf(';');
						if (num > 0)
						{
							AttributeList parameters = HeaderParameter.ParseList(StringUtil.SubstringFrom(text, num + 1).Trim());
							if (micalgs[0].Length <= 0)
							{
								micalgs[0] = HeaderParameter.GetValue(parameters, "micalg");
							}
							if (boundaries[0].Length <= 0)
							{
								boundaries[0] = HeaderParameter.GetValue(parameters, "boundary");
							}
						}
					}
					if (micalgs[0].Length > 0 && boundaries[0].Length > 0)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Two nulls compare equal and one null does not; otherwise lengths and every byte must
		/// match, returning at the first difference.
		/// </summary>
		public static bool BytesEqual(byte[] b, byte[] bc)
		{
			bool result;
			if (b == null && bc == null)
			{
				result = true;
			}
			else
			{
				if (b == null || bc == null)
				{
					result = false;
				}
				else
				{
					if (b.Length != bc.Length)
					{
						result = false;
					}
					else
					{
						for (int i = 0; i < b.Length; i++)
						{
							if (b[i] != bc[i])
							{
								result = false;
								return result;
							}
						}
						result = true;
					}
				}
			}
			return result;
		}

		private static bool EndsWithBytes(byte[] b, byte[] suffix)
		{
			// True when suffix matches the last bytes of b, e.g. b 30 31 AA BB with suffix AA BB.
			// Null input or a suffix longer than b gives false; an empty suffix gives true.
			if (b == null || suffix == null || suffix.Length > b.Length)
			{
				return false;
			}
			int offset = b.Length - suffix.Length;
			for (int i = 0; i < suffix.Length; i++)
			{
				if (b[offset + i] != suffix[i])
				{
					return false;
				}
			}
			return true;
		}

		private static byte[] ComputeDigest(byte[] b, string algorithmOid)
		{
			byte[] result;
			try
			{
				// Hashes b with the algorithm that OidMapper names for the OID. A
				// CryptographicException becomes TlsException, whose code and description
				// VerifySigner's catch keeps.
				result = HashHelper.ComputeHash(OidMapper.GetHashAlgorithmName(algorithmOid), b);
			}
			catch (CryptographicException ex)
			{
				throw new TlsException(ex);
			}
			return result;
		}

		private void UpdateDigests(byte[] b, int offset, int count)
		{
			// Feeds the same bytes into every hash the constructor created, leaving each open for
			// further blocks; any failure becomes TlsException 220.
			try
			{
				if (this.md5 != null)
				{
					this.md5.TransformBlock(b, offset, count, b, 0);
				}
				if (this.sha1 != null)
				{
					this.sha1.TransformBlock(b, offset, count, b, 0);
				}
				if (this.sha256 != null)
				{
					this.sha256.TransformBlock(b, offset, count, b, 0);
				}
				if (this.sha384 != null)
				{
					this.sha384.TransformBlock(b, offset, count, b, 0);
				}
				if (this.sha512 != null)
				{
					this.sha512.TransformBlock(b, offset, count, b, 0);
				}
				if (this.sha224 != null)
				{
					this.sha224.TransformBlock(b, offset, count, b, 0);
				}
			}
			catch (Exception)
			{
				throw new TlsException(220, "Unable to calculate message digest.");
			}
		}

		private ISignerProvider output = null;

		private CmsDecoder decoder = null;

		private byte[] headerBytes = new byte[0];

		private byte[] contentBytes = new byte[0];

		private byte[] signatureBytes = new byte[0];

		private byte[] boundaryBytes = new byte[0];

		private Certificate currentCertificate = null;

		private AttributeList certificates = null;

		private HashAlgorithm md5 = null;

		private HashAlgorithm sha1 = null;

		private HashAlgorithm sha256 = null;

		private HashAlgorithm sha384 = null;

		private HashAlgorithm sha512 = null;

		private HashAlgorithm sha224 = null;

		private ByteBuffer2 buffer = new ByteBuffer2();

		private int state = 0;

		private AttributeList includedCertificates = new AttributeList();

		private bool active = true;

		private Base64Decoder base64Decoder = null;

		private CmsArmor armor = new CmsArmor();

		private int bufferedCount = 0;

		/// <summary>
		/// Holds content below 64 KiB until Copy flushes it; bufferedCount is how much is in use.
		/// </summary>
		private byte[] pending = new byte[65536];

		private string contentType = "";

		private string micalg = "";

		private string boundary = "";

		private bool finished = false;

		/// <summary>
		/// Selects RsaSignatureUtil decryption over CryptoUtil.VerifyCore for non-PSS signers.
		/// </summary>
		private bool rawRsaVerify = true;

		/// <summary>
		/// Forwarded to CryptoUtil.VerifyCore as its last argument.
		/// </summary>
		private bool strictVerify = true;

		private bool requireRsaPss = false;

		private string lastLine = "";

		private HashBase events = null;

		private StreamWrapper2 stream = null;

		private DebugLog debugLog = null;
	}
}
