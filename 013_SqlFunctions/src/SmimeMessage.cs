/*
 * Holds the settings and per-message state of an S/MIME message and exposes them through a
 * string-keyed ApplyConfig chain. The constructor keeps an optional event listener, fills the
 * OID-to-label table and calls GetKeySize, which loads the defaults (3DES cipher, SHA256 digest).
 * GetConfig and SetDigestAlgorithm turn algorithm names into OIDs through AlgorithmMap.
 * VerifySignature checks a detached signature and records the signer, digest and capabilities in
 * fields. The header tests classify a message from the text of Headers, and Report and the two
 * event methods forward to the listener only when one was given.
 */
using System;
using System.Collections;

namespace SqlFunctions
{
	internal sealed class SmimeMessage : SynchronizedComponent, HashBase
	{
		protected internal int Status;
		/// <summary>
		/// Key length in bits chosen by GetConfig: 40, 64, 128, 192 or 256, or 0 when the cipher
		/// name implies none (3DES after a reset).
		/// </summary>
		protected internal int KeySize;
		protected internal bool CanSign;
		protected internal SignerBuilder Signer;
		protected internal bool ApplyBase64Encoding = true;
		/// <summary>
		/// Written by this class's own SetPendingFlag and set true by the reset; this is separate
		/// from the flag that base.SetPendingFlag writes.
		/// </summary>
		protected internal bool ProcessingEnabled;
		/// <summary>
		/// Kept as the inverse of ApplyBase64Encoding only when the first ApplyB64Encoding branch
		/// of ApplyConfig assigns it.
		/// </summary>
		protected internal bool Base64Disabled = false;
		protected internal int MaxLength = 0;
		protected internal bool UseLegacyPadding = false;
		protected internal bool UseStrictParsing = false;
		protected internal bool GenerateSignatureTimestamp = true;
		protected internal bool RequireSignature = false;
		protected internal bool IncludeHeaders = false;
		protected internal bool IncludeInternalHeaders = true;
		protected internal bool ParseInternalHeaders = true;
		protected internal bool UseOaep = false;
		/// <summary>
		/// Passed to SignedMessageVerifier. It is cleared when the static FipsCompliant is set at
		/// construction and when UseFIPSCompliantAPI is written true, while UseOldRSA assigns it
		/// directly.
		/// </summary>
		protected internal bool UseFipsApi = true;
		protected internal bool UsePss = false;
		protected internal bool RequireOaep = false;
		protected internal bool RequirePss = false;
		protected internal bool UseRandomFilling = true;
		protected internal bool CheckDigestInfo = true;
		protected internal bool WrapDigestInfo = true;
		/// <summary>
		/// Stored exactly as given: unlike DigestAlgorithm, this name is neither upper-cased nor
		/// resolved to an OID.
		/// </summary>
		private string oaepHashAlgorithm = "sha256";
		private string mgfHashAlgorithm = "";
		private string oaepParams = "";
		protected internal AttributeList Headers = new AttributeList ();
		protected internal AttributeList InternalHeaders = new AttributeList ();
		protected internal string InputContentType = "";
		protected internal string InputContentEncoding = "";
		protected internal AttributeList SignedHeaders = new AttributeList ();
		protected internal AttributeList VerifiedSignatures = new AttributeList ();
		protected internal string Protocol = "";
		protected internal string MessageId = "";
		protected internal string Charset = "";
		protected internal string CipherAlgorithm = "";
		protected internal string DigestAlgorithm = "";
		protected internal string ContentTypeHeader = "";
		protected internal string CryptoProvider = "";
		protected internal string RecipientCert = "";
		protected internal string RecipientCertFile = "";
		protected internal string SmimeCapabilities = "";
		protected internal string SignatureScheme = "";
		protected internal string PaddingScheme = "";
		/// <summary>
		/// Receives the digest value from the last successful VerifySignature; the reset does not
		/// clear it.
		/// </summary>
		protected internal byte[] KeyBytes = EmptyBytes;
		protected internal StreamWrapper2 EncryptionInfo = null;
		protected internal StreamWrapper2 DecryptionInfo = null;
		protected internal Certificate SignerResult = null;
		/// <summary>
		/// Signer certificate from the last VerifySignature. BuildCertificateList feeds it back as
		/// a candidate for the next verification, and the reset sets it to null.
		/// </summary>
		protected internal Certificate CurrentSignature = null;
		protected internal Certificate SignerCertificate = null;
		protected internal Certificate VerifierResult = null;
		private string contentHeader;
		private byte[] sessionKey = SynchronizedComponent.EmptyBytes;
		private string contentLabel;
		private byte[] secondaryKey = SynchronizedComponent.EmptyBytes;
		private bool closeInputStream;
		private bool closeOutputStream;
		protected internal AttributeList ExtraCertificates = new AttributeList ();
		/// <summary>
		/// Filled in the constructor with ten OIDs, each paired with a short label such as CN or
		/// OU.
		/// </summary>
		protected internal Hashtable OidNames = new Hashtable ();
		private object tag = null;
		/// <summary>
		/// Null unless the constructor's listener implements HashBase; every forwarding method
		/// checks it before calling.
		/// </summary>
		private HashBase eventSink = null;

		public SmimeMessage (object listener, object owner) : base (owner)
		{
			// A listener that does not implement HashBase is ignored, which leaves eventSink null
			// so events are dropped.
			bool skip = ! (listener is HashBase);
			if (! skip) {
				eventSink = (HashBase) listener;
			}
			Signer = new SignerBuilder ((ISignerProvider) null, owner);
			// Field initializers have already created the header lists, so the reset can clear
			// them; it also selects 3DES and SHA256.
			GetKeySize ();
			LockSignal.N (OidNames, "1.2.840.113549.1.9.1", "E");
			LockSignal.N (OidNames, "2.5.4.3", "CN");
			LockSignal.N (OidNames, "2.5.4.6", "C");
			LockSignal.N (OidNames, "2.5.4.7", "L");
			LockSignal.N (OidNames, "2.5.4.8", "S");
			LockSignal.N (OidNames, "2.5.4.9", "STREET");
			LockSignal.N (OidNames, "2.5.4.10", "O");
			LockSignal.N (OidNames, "2.5.4.11", "OU");
			LockSignal.N (OidNames, "2.5.4.12", "T");
			LockSignal.N (OidNames, "2.5.4.17", "PostalCode");
			// Runs after the reset, so a set static FipsCompliant overrides the default UseFipsApi
			// of true.
			skip = ! SynchronizedComponent.FipsCompliant;
			if (! skip) {
				UseFipsApi = false;
			}
		}

		/// <summary>
		/// Each branch handles one key name. For a settable key, a false config.Q() assigns the new
		/// value and returns an empty string, while a true config.Q() returns the current value as
		/// text, for example "True" for a set bool. Keys that match no branch reach
		/// base.ApplyConfig at the end.
		/// </summary>
		protected internal override String ApplyConfig (ConfigReader config)
		{
			String[] parts;
			byte[] messageBytes;
			byte[] signatureBytes;
			String result;
			// Timestamp generation can be read or written only while HasPendingWork returns true;
			// otherwise error 204 is thrown before anything else happens.
			bool skip = ! config.c ("GenerateSignatureTimestamp");
			if (! skip) {
				skip = HasPendingWork ();
				if (! skip) {
					throw new TlsException (204, "Generating timestamps is not configurable when using the Crypto API.");
				}
				skip = config.Q ();
				if (! skip) {
					GenerateSignatureTimestamp = config.c ();
					result = "";
				}
				else {
					result = "" + GenerateSignatureTimestamp;
				}
			}
			else {
				skip = ! config.c ("IncludeHeaders");
				if (! skip) {
					skip = config.Q ();
					if (! skip) {
						IncludeHeaders = config.c ();
						result = "";
					}
					else {
						result = "" + IncludeHeaders;
					}
				}
				else {
					skip = ! config.c ("UseRandomFilling");
					if (! skip) {
						skip = config.Q ();
						if (! skip) {
							UseRandomFilling = config.c ();
							result = "";
						}
						else {
							result = "" + UseRandomFilling;
						}
					}
					else {
						skip = ! config.c ("RecipientCert");
						if (! skip) {
							skip = config.Q ();
							if (! skip) {
								RecipientCert = config.L ();
								result = "";
							}
							else {
								result = RecipientCert;
							}
						}
						else {
							skip = ! config.c ("RecipientCertFile");
							if (! skip) {
								skip = config.Q ();
								if (! skip) {
									RecipientCertFile = config.L ();
									result = "";
								}
								else {
									result = RecipientCertFile;
								}
							}
							else {
								// Writing this key also sets Base64Disabled to the inverse of the
								// new value.
								skip = ! config.c ("ApplyB64Encoding");
								if (! skip) {
									skip = config.Q ();
									if (! skip) {
										ApplyBase64Encoding = config.c ();
										Base64Disabled = ! ApplyBase64Encoding;
										result = "";
									}
									else {
										result = "" + ApplyBase64Encoding;
									}
								}
								else {
									skip = ! config.c ("ParseInternalHeaders");
									if (! skip) {
										skip = config.Q ();
										if (! skip) {
											ParseInternalHeaders = config.c ();
											result = "";
										}
										else {
											result = "" + ParseInternalHeaders;
										}
									}
									else {
										skip = ! config.c ("IncludeInternalHeaders");
										if (! skip) {
											skip = config.Q ();
											if (! skip) {
												IncludeInternalHeaders = config.c ();
												result = "";
											}
											else {
												result = "" + IncludeInternalHeaders;
											}
										}
										else {
											// Read-only keys: they are answered only when
											// config.Q() is true; otherwise the chain moves on to
											// test the next key names.
											skip = ! config.c ("InputMessageSigned") || ! config.Q ();
											if (! skip) {
												result = "" + IsSignedMessage ();
											}
											else {
												skip = ! config.c ("InputMessageEncrypted") || ! config.Q ();
												if (! skip) {
													// GetCharsetMode returns the enveloped-data test on
													// Headers.
													result = "" + GetCharsetMode ();
												}
												else {
													skip = ! config.c ("useOAEP");
													if (! skip) {
														skip = config.Q ();
														if (! skip) {
															UseOaep = config.c ();
															result = "";
														}
														else {
															result = "" + UseOaep;
														}
													}
													else {
														// For the three OAEP keys, a read returns early,
														// with null mapped to an empty string. A write
														// stores the value and then falls through to
														// base.ApplyConfig, whose result is returned.
														skip = ! config.c ("OAEPRSAHashAlgorithm");
														if (! skip) {
															skip = ! config.Q ();
															if (! skip) {
																result = GetHashAlgorithm () != null ? GetHashAlgorithm () : "";
																return result;
															}
															SetHashAlgorithm (config.L ());
														}
														else {
															skip = ! config.c ("OAEPMGF1HashAlgorithm");
															if (! skip) {
																skip = ! config.Q ();
																if (! skip) {
																	// IsWindowsPlatform returns the stored MGF1 hash
																	// name.
																	result = IsWindowsPlatform () != null ? IsWindowsPlatform () : "";
																	return result;
																}
																SetMgfHashAlgorithm (config.L ());
															}
															else {
																skip = ! config.c ("OAEPParams");
																if (! skip) {
																	skip = ! config.Q ();
																	if (! skip) {
																		result = GetOaepParams () != null ? GetOaepParams () : "";
																		return result;
																	}
																	// GetLength stores the OAEP parameter string.
																	GetLength (config.L ());
																}
																else {
																	skip = ! config.c ("ApplyB64Encoding");
																	if (! skip) {
																		skip = ! config.Q ();
																		if (! skip) {
																			result = "" + ApplyBase64Encoding;
																			return result;
																		}
																		ApplyBase64Encoding = config.c ();
																	}
																	else {
																		// UseOldRSA writes UseFipsApi directly, so writing
																		// true here sets again what the constructor's FIPS
																		// check or UseFIPSCompliantAPI cleared.
																		skip = ! config.c ("UseOldRSA");
																		if (! skip) {
																			skip = config.Q ();
																			if (! skip) {
																				UseFipsApi = config.c ();
																				result = "";
																				return result;
																			}
																			result = "" + UseFipsApi;
																			return result;
																		}
																		else {
																			skip = ! config.c ("UsePSS");
																			if (! skip) {
																				skip = config.Q ();
																				if (! skip) {
																					UsePss = config.c ();
																					result = "";
																					return result;
																				}
																				result = "" + UsePss;
																				return result;
																			}
																			else {
																				skip = ! config.c ("RequireOAEP");
																				if (! skip) {
																					skip = config.Q ();
																					if (! skip) {
																						RequireOaep = config.c ();
																						result = "";
																						return result;
																					}
																					result = "" + RequireOaep;
																					return result;
																				}
																				else {
																					skip = ! config.c ("RequirePSS");
																					if (! skip) {
																						skip = config.Q ();
																						if (! skip) {
																							RequirePss = config.c ();
																							result = "";
																							return result;
																						}
																						result = "" + RequirePss;
																						return result;
																					}
																					else {
																						skip = ! config.c ("CheckRSADigestInfo");
																						if (! skip) {
																							skip = config.Q ();
																							if (! skip) {
																								CheckDigestInfo = config.c ();
																								result = "";
																								return result;
																							}
																							result = "" + CheckDigestInfo;
																							return result;
																						}
																						else {
																							skip = ! config.c ("WrapDigestInfo");
																							if (! skip) {
																								skip = ! config.Q ();
																								if (! skip) {
																									// GetCharset returns WrapDigestInfo.
																									result = "" + GetCharset ();
																									return result;
																								}
																								SetWrapDigestInfo (config.c ());
																								result = "";
																								return result;
																							}
																							else {
																								skip = ! config.c ("CloseInputStreamAfterProcess");
																								if (! skip) {
																									skip = ! config.Q ();
																									if (! skip) {
																										result = "" + closeInputStream;
																										return result;
																									}
																									closeInputStream = config.c ();
																									result = "";
																									return result;
																								}
																								else {
																									skip = ! config.c ("CloseOutputStreamAfterProcess");
																									if (! skip) {
																										skip = ! config.Q ();
																										if (! skip) {
																											result = "" + closeOutputStream;
																											return result;
																										}
																										closeOutputStream = config.c ();
																										result = "";
																										return result;
																									}
																									else {
																										// These three keys are filled by VerifySignature and
																										// are read-only. A write under these names goes on
																										// down the chain and ends in base.ApplyConfig.
																										skip = ! config.c ("SMIMECapabilities") || ! config.Q ();
																										if (! skip) {
																											result = SmimeCapabilities;
																											return result;
																										}
																										skip = ! config.c ("SignatureScheme") || ! config.Q ();
																										if (! skip) {
																											result = SignatureScheme;
																											return result;
																										}
																										skip = ! config.c ("EncryptionPaddingScheme") || ! config.Q ();
																										if (! skip) {
																											result = PaddingScheme;
																											return result;
																										}
																										skip = ! config.c ("InputContentType");
																										if (! skip) {
																											skip = ! config.Q ();
																											if (! skip) {
																												result = InputContentType;
																												return result;
																											}
																											InputContentType = config.L ();
																											result = "";
																											return result;
																										}
																										else {
																											skip = ! config.c ("InputContentTransferEncoding");
																											if (! skip) {
																												skip = ! config.Q ();
																												if (! skip) {
																													result = InputContentEncoding;
																													return result;
																												}
																												InputContentEncoding = config.L ();
																												result = "";
																												return result;
																											}
																											else {
																												// Unlike the other keys, this one runs as an action
																												// when config.Q() is false. StringUtil.s is called
																												// on config.O() with a comma, and any result other
																												// than exactly two parts raises error 0. The two
																												// parts become the message and the detached
																												// signature through StringUtil.B.
																												skip = (! config.c ("VerifyMessageSignature") || config.Q ());
																												if (! skip) {
																													parts = StringUtil.s (config.O (), ",", true);
																													skip = (parts.Length == 2);
																													if (! skip) {
																														throw new TlsException (0, "Invalid input parameters.");
																													}
																													messageBytes = StringUtil.B (parts [0]);
																													signatureBytes = StringUtil.B (parts [1]);
																													VerifySignature (messageBytes, signatureBytes);
																													result = "";
																													return result;
																												}
																												else {
																													// Also runs when config.Q() is false; it returns the
																													// text that ExtractCertificateThumbprints builds
																													// from the bytes StringUtil.B gives for config.O().
																													skip = (! config.c ("SignerCertsThumbprint") || config.Q ());
																													if (! skip) {
																														messageBytes = StringUtil.B (config.O ());
																														result = ExtractCertificateThumbprints (messageBytes);
																														return result;
																													}
																													else {
																														// UseCryptoAPI and UseInternalSecurityAPI write
																														// opposite values to base.SetPendingFlag, and
																														// UseCryptoAPI reads HasPendingWork inverted. As far
																														// as these writes go, true for one key means false
																														// for the other.
																														skip = ! config.c ("UseCryptoAPI");
																														if (! skip) {
																															skip = config.Q ();
																															if (! skip) {
																																if (config.c ()) {
																																	base.SetPendingFlag (false);
																																}
																																else {
																																	base.SetPendingFlag (true);
																																}
																																result = "";
																																return result;
																															}
																															result = "" + ! HasPendingWork ();
																															return result;
																														}
																														else {
																															// The provider name can only be used while
																															// HasPendingWork returns false; SetContentType
																															// stores it in CryptoProvider and GetError returns
																															// it.
																															skip = ! config.c ("CSP");
																															if (! skip) {
																																skip = ! HasPendingWork ();
																																if (! skip) {
																																	throw new TlsException (204, "Getting the CSP is not available when not using the Crypto API.");
																																}
																																skip = config.Q ();
																																if (! skip) {
																																	SetContentType (config.O ());
																																	result = "";
																																	return result;
																																}
																																result = GetError ();
																																return result;
																															}
																															else {
																																skip = ! config.c ("UseInternalSecurityAPI");
																																if (! skip) {
																																	skip = config.Q ();
																																	if (! skip) {
																																		if (config.c ()) {
																																			base.SetPendingFlag (true);
																																		}
																																		else {
																																			base.SetPendingFlag (false);
																																		}
																																		result = "";
																																		return result;
																																	}
																																	result = "" + HasPendingWork ();
																																	return result;
																																}
																																else {
																																	// A write maps true to UseFipsApi = false and then
																																	// also hands the key to base.ApplyConfig, returning
																																	// that result. A read reports the static
																																	// FipsCompliant rather than this instance's
																																	// UseFipsApi.
																																	skip = ! config.c ("UseFIPSCompliantAPI");
																																	if (! skip) {
																																		skip = config.Q ();
																																		if (! skip) {
																																			if (config.c ()) {
																																				UseFipsApi = false;
																																			}
																																			else {
																																				UseFipsApi = true;
																																			}
																																			result = base.ApplyConfig (config);
																																		}
																																		else {
																																			result = "" + SynchronizedComponent.FipsCompliant;
																																		}
																																		return result;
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
														// Reached by unknown keys and by writes to the OAEP
														// hash, MGF1 hash and OAEP parameter keys.
														result = base.ApplyConfig (config);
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

			return result;
		}

		/// <summary>
		/// Null after a reset until VerifySignature succeeds.
		/// </summary>
		public Certificate GetSignature ()
		{
			Certificate value = CurrentSignature;
			return value;
		}

		/// <summary>
		/// Only sets ProcessingEnabled; the base.SetPendingFlag calls elsewhere in this class skip
		/// this method and go straight to the base class.
		/// </summary>
		public void SetPendingFlag (bool enabled)
		{
			ProcessingEnabled = enabled;
		}

		public void SetWrapDigestInfo (bool wrap)
		{
			WrapDigestInfo = wrap;
		}

		public bool GetCharset ()
		{
			bool value = WrapDigestInfo;
			return value;
		}

		public void GetConfig (String algorithm)
		{
			// Upper-casing first lets callers pass any case: "aescbc192" compares as "AESCBC192",
			// provided StringUtil.U keeps it that way.
			algorithm = algorithm.ToUpper ();
			CipherAlgorithm = StringUtil.U (algorithm);
			// Sizes are read from the name before resolving, because RC2CBC40 and RC2CBC128
			// resolve to the same OID and could not be told apart afterwards.
			bool differs = ! CipherAlgorithm.Equals ("RC2CBC40");
			if (! differs) {
				KeySize = 40;
			}
			else {
				differs = ! CipherAlgorithm.Equals ("RC2CBC64");
				if (! differs) {
					KeySize = 64;
				}
				else {
					differs = ! CipherAlgorithm.Equals ("RC2CBC128");
					if (! differs) {
						KeySize = 128;
					}
					else {
						differs = ! CipherAlgorithm.Equals ("AESCBC128");
						if (! differs) {
							KeySize = 128;
						}
						else {
							differs = ! CipherAlgorithm.Equals ("AESCBC192");
							if (! differs) {
								KeySize = 192;
							}
							else {
								differs = ! CipherAlgorithm.Equals ("AESCBC256");
								if (! differs) {
									KeySize = 256;
								}
								else {
									// Any other name, including plain RC2, AES and 3DES, starts at
									// 0.
									KeySize = 0;
								}
							}
						}
					}
				}
			}
			CipherAlgorithm = AlgorithmMap.ResolveOid (CipherAlgorithm);
			// Parses as (not the RC2 OID and not the AES OID) or KeySize != 0, so only RC2 or AES
			// names that picked no size get the 128-bit default. "RC2" goes from 0 to 128, while
			// "3DES" resolves to 1.2.840.113549.3.7 and keeps 0.
			differs = !CipherAlgorithm.Equals ("1.2.840.113549.3.2") && !CipherAlgorithm.Equals ("2.16.840.1.101.3.4.1.2") || KeySize != 0;
			if (! differs) {
				KeySize = 128;
			}
		}

		public void SetCanSign (bool value)
		{
			CanSign = value;
		}

		public void SetRequireSignature (bool value)
		{
			RequireSignature = value;
		}

		public void AddHeader (String header)
		{
			HeaderParser.J (Headers, header);
		}

		public String BuildHeaderText (AttributeList headers)
		{
			String longPredicate = "";
			for (int index = 0; index < headers.p (); index++) {
				// Each entry is cast to MimeHeader, so any other type throws InvalidCastException.
				// A header named Content-Type with value text/plain yields "Content-Type:
				// text/plain\r\n"; one with an empty name yields " text/plain\r\n".
				bool named = ((MimeHeader)headers.W (index)).GetName ().Length > 0;
				if (named) {
					longPredicate = longPredicate + ((MimeHeader)headers.W (index)).GetName () + ":";
				}
				longPredicate = longPredicate + " " + ((MimeHeader)headers.W (index)).GetValue () + "\r\n";
			}
			string text = longPredicate;
			return text;
		}

		public bool IsSignedMessage ()
		{
			// The whole header text is lower-cased and searched for plain substrings, so a match
			// can come from any header name or value. "Content-Type: application/pkcs7-mime;
			// smime-type=signed-data" makes this test true, and GetCharsetMode true as well.
			string text = BuildHeaderText (Headers).ToLower ();
			bool found;
			bool missing = text.IndexOf ("application/pkcs7-signature") == -1;
			if (! missing) {
				found = true;
			}
			else {
				missing = text.IndexOf ("application/x-pkcs7-signature") == -1;
				if (! missing) {
					found = true;
				}
				else {
					missing = text.IndexOf ("signed-data") == -1;
					if (! missing) {
						found = true;
					}
					else {
						found = false;
					}
				}
			}
			return found;
		}

		public bool GetCharsetMode ()
		{
			// Same substring test as IsSignedMessage, but with the enveloped markers; ApplyConfig
			// answers InputMessageEncrypted with it.
			string text = BuildHeaderText (Headers).ToLower ();
			bool found;
			bool missing = text.IndexOf ("application/pkcs7-mime") == -1;
			if (! missing) {
				found = true;
			}
			else {
				missing = text.IndexOf ("application/x-pkcs7-mime") == -1;
				if (! missing) {
					found = true;
				}
				else {
					missing = text.ToLower ().IndexOf ("enveloped-data") == -1;
					if (! missing) {
						found = true;
					}
					else {
						found = false;
					}
				}
			}
			return found;
		}

		public void SetDigestAlgorithm (String algorithm)
		{
			// Same name handling as GetConfig, without key sizes: "sha-256" becomes
			// 2.16.840.1.101.3.4.2.1. A dotted OID, such as one the verifier reports, comes
			// through ToUpper and ResolveOid unchanged.
			algorithm = algorithm.ToUpper ();
			DigestAlgorithm = AlgorithmMap.ResolveOid (StringUtil.U (algorithm));
		}

		/// <summary>
		/// Returns the provider name that SetContentType stores; ApplyConfig uses the pair for the
		/// CSP key.
		/// </summary>
		protected internal String GetError ()
		{
			string value = CryptoProvider;
			return value;
		}

		protected internal void SetContentType (String provider)
		{
			CryptoProvider = provider;
		}

		public void SetHashAlgorithm (String algorithm)
		{
			oaepHashAlgorithm = algorithm;
		}

		public String GetHashAlgorithm ()
		{
			string value = oaepHashAlgorithm;
			return value;
		}

		public String IsWindowsPlatform ()
		{
			string value = mgfHashAlgorithm;
			return value;
		}

		public void SetMgfHashAlgorithm (String algorithm)
		{
			mgfHashAlgorithm = algorithm;
		}

		public void GetLength (String parameters)
		{
			oaepParams = parameters;
		}

		public String GetOaepParams ()
		{
			string value = oaepParams;
			return value;
		}

		public void GetKeySize ()
		{
			// Resets per-message state to defaults and is called from the constructor. It leaves
			// KeyBytes, VerifiedSignatures, ExtraCertificates, RecipientCert and the OAEP and PSS
			// settings untouched, so those carry over.
			Status = 0;
			CanSign = true;
			ProcessingEnabled = true;
			sessionKey = EmptyBytes;
			secondaryKey = EmptyBytes;
			Headers.Clear ();
			InternalHeaders.Clear ();
			SignedHeaders.Clear ();
			// Writes true to the base flag, the same value that UseInternalSecurityAPI=true or
			// UseCryptoAPI=false writes.
			base.SetPendingFlag (true);
			// Through the table, 3DES resolves to 1.2.840.113549.3.7 and leaves KeySize at 0.
			GetConfig ("3DES");
			SetDigestAlgorithm ("SHA256");
			ContentTypeHeader = "Content-Type: text/plain\r\n";
			contentHeader = "";
			contentLabel = "";
			closeInputStream = false;
			closeOutputStream = false;
			UseRandomFilling = true;
			InputContentType = "";
			InputContentEncoding = "";
			CurrentSignature = null;
		}

		public void VerifySignature (byte[] message, byte[] signature)
		{
			try {
				// The candidate certificates are ExtraCertificates plus the signer of the previous
				// verification, so a later call can reuse an earlier signer.
				SignedMessageVerifier verifier = new SignedMessageVerifier ((HashBase) null, (ISignerProvider) null, BuildCertificateList (), "", UseFipsApi, CheckDigestInfo);
				verifier.SetRequireRsaPss (RequirePss);
				VerificationResult verification = verifier.VerifyDetached (message, signature);
				// Result fields are assigned only after VerifyDetached returns, so a failure there
				// leaves the previous signer, digest and capabilities in place.
				VerifiedSignatures.V (verifier.GetCertificates ());
				CurrentSignature = verification.SignerCertificate;
				// The digest name the verifier reports goes through SetDigestAlgorithm and
				// replaces the configured digest.
				SetDigestAlgorithm (verification.DigestAlgorithm);
				KeyBytes = verification.DigestValue;
				SmimeCapabilities = verification.SmimeCapabilities;
				SignatureScheme = verification.SignatureAlgorithm;
			}
			catch (Exception ex) {
				int code;
				// Error codes are narrowed: a TlsException whose A() returns 201 keeps 201, and
				// anything else becomes 196. The original exception becomes the inner exception,
				// and its text from TlsException.V ends the message.
				bool other = ! (ex is TlsException);
				if (other) {
					code = 196;
				}
				else {
					code = ((TlsException)ex).A ();
					other = code != 201;
					if (other) {
						code = 196;
					}
				}
				throw new SmimeException (ex, code, "Unable to verify signature: " + TlsException.V (ex));
			}
		}

		public String ExtractCertificateThumbprints (byte[] data)
		{
			CmsDecoder decoder = new CmsDecoder ();
			decoder.g (data);
			// The decoded content is cast to SignedDataContent, so data that decodes to another
			// content type throws InvalidCastException.
			SignedDataContent content = (SignedDataContent)decoder.S.U;
			TextBuilder2 builder = new TextBuilder2 ();
			for (int index = 0; index < content.h.D (); index++) {
				CertificateEntry2 entry = (CertificateEntry2)content.h.Q (index);
				Certificate certificate = null;
				// The certificate comes from entry.J when set, otherwise from entry.p.a.h; an
				// entry with neither is skipped and adds nothing to the output.
				bool present = entry.J != null;
				if (present) {
					certificate = new Certificate (entry.J.L ());
				}
				else {
					present = entry.p != null;
					if (present) {
						certificate = new Certificate (entry.p.a.h.L ());
					}
				}
				present = certificate != null;
				if (present) {
					present = builder.W () > 0;
					if (present) {
						builder.RY ("\r\n");
					}
					builder.RY (certificate.GetThumbprintHash ());
				}
			}
			string result = builder.s ();
			return result;
		}

		private AttributeList BuildCertificateList ()
		{
			AttributeList list = new AttributeList ();
			AttributeList result;
			// The order is ExtraCertificates first, then CurrentSignature. A null or empty
			// ExtraCertificates is skipped, and a new list is built on every call.
			bool empty = this.ExtraCertificates == null || this.ExtraCertificates.p () <= 0;
			if (! empty) {
				list.V (this.ExtraCertificates);
			}
			bool present = CurrentSignature != null;
			if (present) {
				list.Add (CurrentSignature);
			}
			result = list;
			return result;
		}

		public override void Report (int code, String message)
		{
			// Events are forwarded only when the constructor was given a HashBase listener; with
			// none they are silently dropped.
			bool missing = eventSink == null;
			if (! missing) {
				eventSink.Report (code, message);
			}
		}

		public void OnTripleEvent (String first, String second, String third)
		{
			bool missing = eventSink == null;
			if (! missing) {
				eventSink.OnTripleEvent (first, second, third);
			}
		}

		public void OnPairEvent (String name, String value)
		{
			bool missing = eventSink == null;
			if (! missing) {
				eventSink.OnPairEvent (name, value);
			}
		}

		/// <summary>
		/// These setters only store values; the reset empties contentHeader, contentLabel and
		/// sessionKey again.
		/// </summary>
		public void SetContentHeader (String header)
		{
			contentHeader = header;
		}

		public void SetSessionKey (byte[] key)
		{
			sessionKey = key;
		}

		public void SetContentLabel (String label)
		{
			contentLabel = label;
		}
	}
}
