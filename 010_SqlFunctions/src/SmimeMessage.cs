/*
 * Holds the settings and results for S/MIME signing, encryption and signature checks, and exposes
 * most of them as named key/value settings through ApplySetting. The constructor attaches an
 * optional status sink, creates the certificate store, calls Reset to load defaults and then fills
 * the OID label table. VerifySignature writes its findings back into Certificate, DigestAlgorithm,
 * DecryptedContent, SmimeCapabilities and SignatureScheme, while GetSignerCertificates only
 * returns text. IsSignedMessage and IsEncryptedMessage judge the message by searching the text of
 * HeaderList, which AddHeader fills. Reset restores only part of the state.
 */
namespace SqlFunctions {
	internal sealed class SmimeMessage : CryptoSettingsBase {
		protected internal int Phase = 0;
		/// <summary>
		/// Key size in bits, set by SetSymmetricAlgorithm; it is 0 when the name is unknown and its
		/// OID is not one of the two that default to 128.
		/// </summary>
		protected internal int KeySize = 0;
		/// <summary>
		/// ApplySetting keeps this flag and DisableBase64 opposite when ApplyB64Encoding is set;
		/// writing either field directly does not.
		/// </summary>
		protected internal bool ApplyBase64Encoding = true;
		protected internal bool DisableBase64 = false;
		protected internal int OutputLimit = 0;
		protected internal bool IsOpen = false;
		protected internal bool IsInitialized = false;
		protected internal bool IsSigning = true;
		protected internal bool SignatureTimestamp = true;
		/// <summary>
		/// Starts false, but the constructor's call to Reset sets it to true, so a new instance
		/// reads true.
		/// </summary>
		protected internal bool ValidateSignature = false;
		protected internal bool VerifyOnly = false;
		protected internal bool IncludeHeaders = false;
		protected internal bool IncludeInternalHeaders = true;
		protected internal bool ParseInternalHeaders = true;
		protected internal bool UseOaep = false;
		protected internal bool UsePss = false;
		protected internal bool RequireOaep = false;
		protected internal bool RequirePss = false;
		protected internal bool UseRandomFilling = true;
		protected internal bool WrapDigestInfo = true;
		bool allowEmptyInput = true;
		bool useAlgorithmOids = false;
		bool verifyCertChain = false;
		bool normalizeMic = false;
		/// <summary>
		/// Reset touches none of the three OAEP strings, so values set once survive a Reset.
		/// </summary>
		string oaepRsaHashAlgorithm = "sha256";
		string oaepMgf1HashAlgorithm = "";
		string oaepParams = "";
		/// <summary>
		/// AddHeader fills this list, FormatHeaders renders it for the signed and encrypted checks,
		/// and Reset clears it.
		/// </summary>
		protected internal HeaderList HeaderList = new HeaderList();
		protected internal HeaderList ExtraHeaders = new HeaderList();
		protected internal string InputContentType = "";
		protected internal string InputContentTransferEncoding = "";
		bool stateFlag = false;
		/// <summary>
		/// Both info types are stored and read back only through their settings, and Reset leaves
		/// them alone.
		/// </summary>
		int signerInfoType = 0;
		int recipientInfoType = 0;
		protected internal HeaderList Recipients = new HeaderList();
		protected internal HeaderList VerificationResults = new HeaderList();
		protected internal string MultipartBoundary = "";
		protected internal string MessageId = "";
		protected internal string Subject = "";
		protected internal string CipherName = "";
		protected internal string DigestAlgorithm = "";
		protected internal string DefaultContentHeader = "";
		protected internal string Csp = "";
		protected internal string RecipientCert = "";
		protected internal string RecipientCertFile = "";
		protected internal string SmimeCapabilities = "";
		protected internal string SignatureScheme = "";
		protected internal string EncryptionPaddingScheme = "";
		/// <summary>
		/// VerifySignature fills this with the content the verifier returns.
		/// </summary>
		protected internal byte[] DecryptedContent = CryptoSettingsBase.L;
		protected internal IStreamSource SignerInfo = null;
		protected internal IStreamSource ContentInfo = null;
		protected internal rma CertificateStore = null;
		protected internal ChainCertEntry Recipient = null;
		/// <summary>
		/// VerifySignature sets this to the signer it finds and Reset clears it; while it is set,
		/// BuildCertificateList adds it as a candidate after ExtraCertificates.
		/// </summary>
		protected internal ChainCertEntry Certificate = null;
		protected internal ChainCertEntry ParentCertificate = null;
		protected internal ChainCertEntry RootCertificate = null;
		protected internal HeaderList ExtraCertificates = new HeaderList();
		protected internal System.Collections.Hashtable OidNames = new System.Collections.Hashtable();
		object tag = null;
		IChunkSink statusSink = null;
		string contents = null;
		byte[] payload = null;
		string inputFileName = null;
		byte[] outputData = null;
		bool closeInputStream = false;
		bool closeOutputStream = false;
		public SmimeMessage(object sink, object owner) : base(owner) {
			efy = null;
			// Any other sink object, or null, leaves statusSink null.
			if (sink is IChunkSink) {
				statusSink = (IChunkSink)sink;
			}
			CertificateStore = new rma(null, owner);
			// Reset runs before the OID table is filled, so the constructor and Reset share one
			// set of defaults, including the 3DES and SHA256 algorithm names.
			Reset();
			ArrayCopier.q(OidNames, "1.2.840.113549.1.9.1", "E");
			ArrayCopier.q(OidNames, "2.5.4.3", "CN");
			ArrayCopier.q(OidNames, "2.5.4.6", "C");
			ArrayCopier.q(OidNames, "2.5.4.7", "L");
			ArrayCopier.q(OidNames, "2.5.4.8", "S");
			ArrayCopier.q(OidNames, "2.5.4.9", "STREET");
			ArrayCopier.q(OidNames, "2.5.4.10", "O");
			ArrayCopier.q(OidNames, "2.5.4.11", "OU");
			ArrayCopier.q(OidNames, "2.5.4.12", "T");
			ArrayCopier.q(OidNames, "2.5.4.17", "PostalCode");
		}
		/// <summary>
		/// Each key it knows acts as a getter when HasNoAssignment() is true and returns the
		/// current value as text; bools come out as "True" or "False". Otherwise the key acts as a
		/// setter and returns "". Keys are tried in order. An unknown key, or a query-only or
		/// action key used the wrong way, falls through to base.ApplySetting; an assigned
		/// SignatureScheme, for example, is passed to the base class.
		/// </summary>
		protected internal override string ApplySetting(IniSetting setting) {
			if (setting.KeyMatches("GenerateSignatureTimestamp")) {
				// The timestamp flag can be neither read nor written while base.e() is false; both
				// forms throw code 204 before anything changes.
				if (!base.e()) {
					throw new CryptoException(204, "Generating timestamps is not configurable when using the Crypto API.");
				}
				if (!setting.HasNoAssignment()) {
					SignatureTimestamp = setting.GetBool();
					return "";
				}
				else {
					return "" + (SignatureTimestamp);
				}
			}
			else {
				if (setting.KeyMatches("IncludeHeaders")) {
					if (!setting.HasNoAssignment()) {
						IncludeHeaders = setting.GetBool();
						return "";
					}
					else {
						return "" + (IncludeHeaders);
					}
				}
				else {
					if (setting.KeyMatches("UseRandomFilling")) {
						if (!setting.HasNoAssignment()) {
							UseRandomFilling = setting.GetBool();
							return "";
						}
						else {
							return "" + (UseRandomFilling);
						}
					}
					else {
						if (setting.KeyMatches("RecipientCert")) {
							if (!setting.HasNoAssignment()) {
								RecipientCert = setting.GetStringValue();
								return "";
							}
							else {
								return RecipientCert;
							}
						}
						else {
							if (setting.KeyMatches("RecipientCertFile")) {
								if (!setting.HasNoAssignment()) {
									RecipientCertFile = setting.GetStringValue();
									return "";
								}
								else {
									return RecipientCertFile;
								}
							}
							else {
								if (setting.KeyMatches("ApplyB64Encoding")) {
									if (!setting.HasNoAssignment()) {
										ApplyBase64Encoding = setting.GetBool();
										// Writing ApplyB64Encoding=false also sets DisableBase64
										// to true; the getter reports only ApplyBase64Encoding.
										DisableBase64 = !ApplyBase64Encoding;
										return "";
									}
									else {
										return "" + (ApplyBase64Encoding);
									}
								}
								else {
									if (setting.KeyMatches("ParseInternalHeaders")) {
										if (!setting.HasNoAssignment()) {
											ParseInternalHeaders = setting.GetBool();
											return "";
										}
										else {
											return "" + (ParseInternalHeaders);
										}
									}
									else {
										if (setting.KeyMatches("IncludeInternalHeaders")) {
											if (!setting.HasNoAssignment()) {
												IncludeInternalHeaders = setting.GetBool();
												return "";
											}
											else {
												return "" + (IncludeInternalHeaders);
											}
										}
										else {
											// Query-only: an assigned InputMessageSigned or
											// InputMessageEncrypted is not handled here and ends
											// at base.ApplySetting.
											if (setting.KeyMatches("InputMessageSigned") && setting.HasNoAssignment()) {
												return "" + (IsSignedMessage());
											}
											else {
												if (setting.KeyMatches("InputMessageEncrypted") && setting.HasNoAssignment()) {
													return "" + (IsEncryptedMessage());
												}
												else {
													if (setting.KeyMatches("useOAEP")) {
														if (!setting.HasNoAssignment()) {
															UseOaep = setting.GetBool();
															return "";
														}
														else {
															return "" + (UseOaep);
														}
													}
													else {
														if (setting.KeyMatches("OAEPRSAHashAlgorithm")) {
															if (setting.HasNoAssignment()) {
																// The ?? "" turns a null stored through
																// SetOaepRsaHashAlgorithm into an empty reply.
																return GetOaepRsaHashAlgorithm() ?? "";
															}
															// No return follows the set, so control leaves the
															// if-chain and reaches the base.ApplySetting call at
															// its end. The base class therefore also sees
															// OAEPRSAHashAlgorithm, OAEPMGF1HashAlgorithm and
															// OAEPParams assignments, and its result is
															// returned.
															SetOaepRsaHashAlgorithm(setting.GetStringValue());
														}
														else {
															if (setting.KeyMatches("OAEPMGF1HashAlgorithm")) {
																if (setting.HasNoAssignment()) {
																	return GetOaepMgf1HashAlgorithm() ?? "";
																}
																SetOaepMgf1HashAlgorithm(setting.GetStringValue());
															}
															else {
																if (setting.KeyMatches("OAEPParams")) {
																	if (setting.HasNoAssignment()) {
																		return GetOaepParams() ?? "";
																	}
																	SetOaepParams(setting.GetStringValue());
																}
																else {
																	if (setting.KeyMatches("NormalizeMIC")) {
																		if (setting.HasNoAssignment()) {
																			return "" + (normalizeMic);
																		}
																		normalizeMic = setting.GetBool();
																		return "";
																	}
																	else {
																		if (setting.KeyMatches("UsePSS")) {
																			if (!setting.HasNoAssignment()) {
																				UsePss = setting.GetBool();
																				return "";
																			}
																			else {
																				return "" + (UsePss);
																			}
																		}
																		else {
																			if (setting.KeyMatches("RequireOAEP")) {
																				if (!setting.HasNoAssignment()) {
																					RequireOaep = setting.GetBool();
																					return "";
																				}
																				else {
																					return "" + (RequireOaep);
																				}
																			}
																			else {
																				if (setting.KeyMatches("RequirePSS")) {
																					if (!setting.HasNoAssignment()) {
																						RequirePss = setting.GetBool();
																						return "";
																					}
																					else {
																						return "" + (RequirePss);
																					}
																				}
																				else {
																					if (setting.KeyMatches("WrapDigestInfo")) {
																						if (setting.HasNoAssignment()) {
																							return "" + (GetWrapDigestInfo());
																						}
																						SetWrapDigestInfo(setting.GetBool());
																						return "";
																					}
																					else {
																						if (setting.KeyMatches("CloseInputStreamAfterProcess")) {
																							if (setting.HasNoAssignment()) {
																								return "" + (closeInputStream);
																							}
																							closeInputStream = setting.GetBool();
																							return "";
																						}
																						else {
																							if (setting.KeyMatches("CloseOutputStreamAfterProcess")) {
																								if (setting.HasNoAssignment()) {
																									return "" + (closeOutputStream);
																								}
																								closeOutputStream = setting.GetBool();
																								return "";
																							}
																							else {
																								if (setting.KeyMatches("SMIMECapabilities")) {
																									if (setting.HasNoAssignment()) {
																										return SmimeCapabilities;
																									}
																									SmimeCapabilities = setting.GetValue();
																									return "";
																								}
																								else {
																									// SignatureScheme and EncryptionPaddingScheme only
																									// answer queries; SignatureScheme holds what the
																									// last VerifySignature reported.
																									if (setting.KeyMatches("SignatureScheme") && setting.HasNoAssignment()) {
																										return SignatureScheme;
																									}
																									else {
																										if (setting.KeyMatches("EncryptionPaddingScheme") && setting.HasNoAssignment()) {
																											return EncryptionPaddingScheme;
																										}
																										else {
																											if (setting.KeyMatches("InputContentType")) {
																												if (setting.HasNoAssignment()) {
																													return InputContentType;
																												}
																												InputContentType = setting.GetStringValue();
																												return "";
																											}
																											else {
																												if (setting.KeyMatches("InputContentTransferEncoding")) {
																													if (setting.HasNoAssignment()) {
																														return InputContentTransferEncoding;
																													}
																													InputContentTransferEncoding = setting.GetStringValue();
																													return "";
																												}
																												else {
																													if (setting.KeyMatches("RecipientInfoType")) {
																														if (setting.HasNoAssignment()) {
																															return "" + (recipientInfoType);
																														}
																														recipientInfoType = setting.GetInt();
																														return "";
																													}
																													else {
																														if (setting.KeyMatches("SignerInfoType")) {
																															if (setting.HasNoAssignment()) {
																																return "" + (signerInfoType);
																															}
																															signerInfoType = setting.GetInt();
																															return "";
																														}
																														else {
																															if (setting.KeyMatches("UseAlgorithmOIDS")) {
																																if (setting.HasNoAssignment()) {
																																	return "" + (useAlgorithmOids);
																																}
																																useAlgorithmOids = setting.GetBool();
																																return "";
																															}
																															else {
																																if (setting.KeyMatches("VerifyCertChain")) {
																																	if (setting.HasNoAssignment()) {
																																		return "" + (verifyCertChain);
																																	}
																																	verifyCertChain = setting.GetBool();
																																	return "";
																																}
																																else {
																																	if (setting.KeyMatches("VerifyMessageSignature") && !setting.HasNoAssignment()) {
																																		// Action key: the value must split into exactly two
																																		// comma-separated parts, message then signature, and
																																		// StringHelper.h turns each part into bytes. One
																																		// part or three parts throw code 0. On success the
																																		// results land in the fields VerifySignature fills,
																																		// and the reply is "".
																																		string[] parts = StringHelper.K(setting.GetValue(), ",", true);
																																		if (parts.Length != 2) {
																																			throw new CryptoException(0, "Invalid input parameters.");
																																		}
																																		byte[] message = StringHelper.h(parts[0]);
																																		byte[] signature = StringHelper.h(parts[1]);
																																		VerifySignature(message, signature);
																																		return "";
																																	}
																																	else {
																																		// Action key: the value goes through StringHelper.h
																																		// like the parts above, and the CRLF-joined text
																																		// from GetSignerCertificates is returned instead of
																																		// being stored.
																																		if (setting.KeyMatches("SignerCertsThumbprint") && !setting.HasNoAssignment()) {
																																			byte[] signedData = StringHelper.h(setting.GetValue());
																																			string thumbprints = GetSignerCertificates(signedData);
																																			return thumbprints;
																																		}
																																		else {
																																			if (setting.KeyMatches("UseCryptoAPI")) {
																																				if (setting.HasNoAssignment()) {
																																					// UseCryptoAPI and UseInternalSecurityAPI are
																																					// handled as inverses: reads return !base.e() and
																																					// base.e(), and writes pass the negated bool and the
																																					// plain bool to y.
																																					return "" + (!base.e());
																																				}
																																				y(!setting.GetBool());
																																				return "";
																																			}
																																			else {
																																				if (setting.KeyMatches("CSP")) {
																																					// CSP is refused with code 204 while base.e() is
																																					// true, which is the state in which
																																					// UseInternalSecurityAPI reads True.
																																					if (base.e()) {
																																						throw new CryptoException(204, "Getting the CSP is not available when not using the Crypto API.");
																																					}
																																					if (setting.HasNoAssignment()) {
																																						return GetCsp();
																																					}
																																					else {
																																						SetCsp(setting.GetValue());
																																						return "";
																																					}
																																				}
																																				else {
																																					if (setting.KeyMatches("UseInternalSecurityAPI")) {
																																						if (setting.HasNoAssignment()) {
																																							return "" + (base.e());
																																						}
																																						y(setting.GetBool());
																																						return "";
																																					}
																																					else {
																																						if (setting.KeyMatches("UseFIPSCompliantAPI")) {
																																							// A FIPS assignment goes to the base class, while a
																																							// read is answered here from the static
																																							// CryptoSettingsBase.Q.
																																							if (!setting.HasNoAssignment()) {
																																								return base.ApplySetting(setting);
																																							}
																																							return "" + (CryptoSettingsBase.Q);
																																						}
																																						return base.ApplySetting(setting);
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
														return base.ApplySetting(setting);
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
		public ChainCertEntry GetCertificate() {
			ChainCertEntry cert = Certificate;
			return cert;
		}
		public void SetSigning(bool value) {
			IsSigning = value;
		}
		public void SetWrapDigestInfo(bool value) {
			WrapDigestInfo = value;
		}
		public bool GetWrapDigestInfo() {
			bool value = WrapDigestInfo;
			return value;
		}
		/// <summary>
		/// Upper-cases the name, passes it through StringHelper.n, sets KeySize from the six names
		/// it knows, and then stores the OID that AlgorithmOidMap gives. If n yields "AESCBC192",
		/// KeySize is 192; a name outside the six gets 0. A null name throws at ToUpper.
		/// </summary>
		public void SetSymmetricAlgorithm(string name) {
			name = name.ToUpper();
			CipherName = StringHelper.n(name);
			if (CipherName.Equals("RC2CBC40")) {
				KeySize = 40;
			}
			else {
				if (CipherName.Equals("RC2CBC64")) {
					KeySize = 64;
				}
				else {
					if (CipherName.Equals("RC2CBC128")) {
						KeySize = 128;
					}
					else {
						if (CipherName.Equals("AESCBC128")) {
							KeySize = 128;
						}
						else {
							if (CipherName.Equals("AESCBC192")) {
								KeySize = 192;
							}
							else {
								if (CipherName.Equals("AESCBC256")) {
									KeySize = 256;
								}
								else {
									KeySize = 0;
								}
							}
						}
					}
				}
			}
			CipherName = AlgorithmOidMap.MapToOid(CipherName);
			// A name outside the list that maps to the RC2-CBC OID or the AES-128-CBC OID falls
			// back to 128 bits; a size already set is kept.
			if ((CipherName.Equals("1.2.840.113549.3.2") || CipherName.Equals("2.16.840.1.101.3.4.1.2")) && KeySize == 0) {
				KeySize = 128;
			}
		}
		public void SetValidateSignature(bool value) {
			ValidateSignature = value;
		}
		public void SetVerifyOnly(bool value) {
			VerifyOnly = value;
		}
		public void SetIncludeHeaders(bool value) {
			IncludeHeaders = value;
		}
		public void SetAllowEmptyInput(bool value) {
			allowEmptyInput = value;
		}
		/// <summary>
		/// The header text goes to HeaderParser.C together with HeaderList, and these entries later
		/// feed FormatHeaders and the signed and encrypted checks.
		/// </summary>
		public void AddHeader(string header) {
			HeaderParser.C(HeaderList, header);
		}
		/// <summary>
		/// Renders each entry, cast to HeaderField2, as one CRLF-terminated line: J() followed by
		/// ":" when J() is non-empty, then a space and a(). An entry with J() "Content-Type" and
		/// a() "text/plain" gives "Content-Type: text/plain\r\n"; with J() empty it gives "
		/// text/plain\r\n". An empty list gives "", and an entry of another type makes the cast
		/// throw.
		/// </summary>
		public string FormatHeaders(HeaderList headers) {
			string text = "";
			int index = 0;
			while (index < headers.F()) {
				if (((HeaderField2)headers.x(index)).J().Length > 0) {
					text = text + (((HeaderField2)headers.x(index)).J()) + ":";
				}
				text = text + (" " + ((HeaderField2)headers.x(index)).a()) + "\r\n";
				index++;
			}
			string result = text;
			return result;
		}
		/// <summary>
		/// Lower-cases the rendered headers and returns true on the first of three substrings
		/// found, so case and header order do not matter. Because this is a plain substring match,
		/// "application/pkcs7-mime; smime-type=signed-data" makes both this method and
		/// IsEncryptedMessage return true.
		/// </summary>
		public bool IsSignedMessage() {
			string text = FormatHeaders(HeaderList).ToLower();
			if ((text.IndexOf("application/pkcs7-signature")) != (-1)) {
				return true;
			}
			if ((text.IndexOf("application/x-pkcs7-signature")) != (-1)) {
				return true;
			}
			if ((text.IndexOf("signed-data")) != (-1)) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Uses the same lower-cased substring test, with the pkcs7-mime types and
		/// "enveloped-data"; an empty HeaderList gives false.
		/// </summary>
		public bool IsEncryptedMessage() {
			string text = FormatHeaders(HeaderList).ToLower();
			if ((text.IndexOf("application/pkcs7-mime")) != (-1)) {
				return true;
			}
			if ((text.IndexOf("application/x-pkcs7-mime")) != (-1)) {
				return true;
			}
			if ((text.ToLower().IndexOf("enveloped-data")) != (-1)) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Follows the same upper-case, StringHelper.n and MapToOid path as SetSymmetricAlgorithm,
		/// without a key size. VerifySignature feeds the verifier's algorithm name back through it.
		/// </summary>
		public void SetDigestAlgorithm(string name) {
			name = name.ToUpper();
			DigestAlgorithm = AlgorithmOidMap.MapToOid(StringHelper.n(name));
		}
		protected internal string GetCsp() {
			string value = Csp;
			return value;
		}
		protected internal void SetCsp(string value) {
			Csp = value;
		}
		public void SetUsePss(bool value) {
			UsePss = value;
		}
		public void SetUseOaep(bool value) {
			UseOaep = value;
		}
		public void SetOaepRsaHashAlgorithm(string value) {
			oaepRsaHashAlgorithm = value;
		}
		public string GetOaepRsaHashAlgorithm() {
			string value = oaepRsaHashAlgorithm;
			return value;
		}
		public string GetOaepMgf1HashAlgorithm() {
			string value = oaepMgf1HashAlgorithm;
			return value;
		}
		public void SetOaepMgf1HashAlgorithm(string value) {
			oaepMgf1HashAlgorithm = value;
		}
		public void SetOaepParams(string value) {
			oaepParams = value;
		}
		public string GetOaepParams() {
			string value = oaepParams;
			return value;
		}
		/// <summary>
		/// Clears HeaderList, ExtraHeaders and Recipients, empties the input fields and picks 3DES
		/// and SHA256 again. VerificationResults, ExtraCertificates, OidNames, the OAEP and PSS
		/// flags and names, the info types and DecryptedContent are left as they are and carry over
		/// between messages.
		/// </summary>
		public void Reset() {
			Phase = 0;
			ValidateSignature = true;
			IsSigning = true;
			payload = CryptoSettingsBase.L;
			outputData = CryptoSettingsBase.L;
			HeaderList.Clear();
			ExtraHeaders.Clear();
			Recipients.Clear();
			// This is the same call ApplySetting makes for UseInternalSecurityAPI=true or
			// UseCryptoAPI=false.
			y(true);
			SetSymmetricAlgorithm("3DES");
			SetDigestAlgorithm("SHA256");
			DefaultContentHeader = "Content-Type: text/plain\r\n";
			contents = "";
			inputFileName = "";
			closeInputStream = false;
			closeOutputStream = false;
			UseRandomFilling = true;
			InputContentType = "";
			InputContentTransferEncoding = "";
			Certificate = null;
			allowEmptyInput = true;
			IncludeHeaders = false;
		}
		/// <summary>
		/// Checks a detached signature over message against the candidates from
		/// BuildCertificateList, honouring RequirePss. It then passes the matched certificates to
		/// VerificationResults.J and copies the parsed signer, digest algorithm, content,
		/// capabilities and scheme into this object. If VerifyDetachedSignature throws, none of
		/// these fields change.
		/// </summary>
		public void VerifySignature(byte[] message, byte[] signature) {
			try {
				SignedMessageVerifier verifier = new SignedMessageVerifier(null, null, BuildCertificateList(), "");
				verifier.SetRequirePss(RequirePss);
				ParsedMessage parsed = verifier.VerifyDetachedSignature(message, signature);
				VerificationResults.J(verifier.GetMatchedCertificates());
				// Because Certificate is overwritten, the next call's candidate list includes this
				// signer.
				Certificate = parsed.Signer;
				SetDigestAlgorithm(parsed.DigestAlgorithm);
				DecryptedContent = parsed.Content;
				SmimeCapabilities = parsed.SmimeCapabilities;
				SignatureScheme = parsed.SignatureScheme;
			}
			catch(System.Exception ex) {
				// A CryptoException, SignatureException included, keeps code 201 as read by o()
				// and has any other code replaced by 196; every other exception type also becomes
				// 196. A CryptoException with code 0, for example, is rethrown as a
				// SignatureException with code 196 that wraps it, with CryptoException.W(ex)
				// appended to the message.
				int code;
				if ((ex) is CryptoException) {
					code = ((CryptoException)(ex)).o();
					if (code != 201) {
						code = 196;
					}
					throw new SignatureException(ex, code, "Unable to verify signature: " + CryptoException.W(ex));
				}
				throw new SignatureException(ex, 196, "Unable to verify signature: " + CryptoException.W(ex));
			}
		}
		/// <summary>
		/// Decodes signedData with CmsDecoder, casts decoder.o.f to SignedRecord (a wrong type
		/// throws) and walks record.OptionA. Each entry yields a ChainCertEntry from entry.r if
		/// that is set, otherwise from entry.c.L.c, and an entry with both null is skipped. The
		/// Hy() texts are joined with CRLF and nothing follows the last one, so entries A, neither
		/// and C give "A\r\nC". No field of this object changes.
		/// </summary>
		public string GetSignerCertificates(byte[] signedData) {
			CmsDecoder decoder = new CmsDecoder();
			decoder.y(signedData);
			SignedRecord record = (SignedRecord)(decoder.o.f);
			TextBuilder builder = new TextBuilder();
			int index = 0;
			while (index < record.OptionA.J()) {
				CertificateAsn entry = (CertificateAsn)(record.OptionA.W(index));
				ChainCertEntry cert = null;
				if (entry.r != null) {
					cert = new ChainCertEntry(entry.r.r());
				}
				else {
					if (entry.c != null) {
						cert = new ChainCertEntry(entry.c.L.c.r());
					}
				}
				if (cert != null) {
					if (builder.q() > 0) {
						builder.Rk("\r\n");
					}
					builder.Rk(cert.Hy());
				}
				index++;
			}
			string thumbprints = builder.F();
			return thumbprints;
		}
		/// <summary>
		/// Returns a new list with ExtraCertificates first when it has entries, then Certificate if
		/// set, and an empty list if neither applies. Reset clears Certificate, so the first check
		/// after Reset uses only ExtraCertificates.
		/// </summary>
		HeaderList BuildCertificateList() {
			HeaderList list = new HeaderList();
			if (ExtraCertificates != null && ExtraCertificates.F() > 0) {
				list.J(ExtraCertificates);
			}
			if (Certificate != null) {
				list.Add(Certificate);
			}
			HeaderList result = list;
			return result;
		}
		/// <summary>
		/// Without an IChunkSink given to the constructor, codes and messages are dropped.
		/// </summary>
		public override void ReportStatus(int code, string message) {
			if (statusSink != null) {
				statusSink.RaiseStatus(code, message);
			}
		}
		public static string ComputeDigest(HeaderList headers, string name) {
			string digest = rmX.o(HeaderParser.r(HeaderParser.G(headers, name)));
			return digest;
		}
		/// <summary>
		/// These setters only store input; Reset puts contents and inputFileName back to "" and
		/// payload to CryptoSettingsBase.L.
		/// </summary>
		public void SetContents(string value) {
			contents = value;
		}
		public void SetPayload(byte[] value) {
			payload = value;
		}
		public void SetInputFileName(string value) {
			inputFileName = value;
		}
	}
}
