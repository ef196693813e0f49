/*
 * Loads certificates and keys from several container formats and tracks which certificate and
 * private key the rest of the program should use. CertificateStore keeps a list of StoreEntry
 * objects. Each entry may hold a PKCS#12 reader, a PKCS#7 reader, a PKCS#11 token description, a
 * single certificate or a bare key. SelectBySubject records a selection that every getter reads
 * through CurrentEntry, so it has to run after loading and before the getters when a particular
 * subject is wanted. Pkcs12Reader decrypts password-protected bags and pairs certificates with
 * keys by local key id, while Pkcs7Reader orders its certificates into a chain. AuthSafeParser
 * reads a signed structure laid out like an X.509 CRL, and StoreEntryBase holds key and
 * certificate data with a factory helper.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Security.Cryptography;

namespace SqlFunctions
{
	sealed class CertificateStore
	{
		/// <summary>
		/// Resolves the entry that every getter uses. This is the position recorded by
		/// SelectBySubject when it lies inside the list, otherwise the first entry, or null when
		/// the list is empty. For example, with selectedIndex left at -1 after Reset or a "*"
		/// subject, a store of three entries answers with entry 0.
		/// </summary>
		private StoreEntry CurrentEntry
		{
			get
			{
				StoreEntry result;
				if (selectedIndex < 0 || !(selectedIndex < entries.F()))
				{
					result = ((entries.F() <= 0) ? null : ((StoreEntry)entries.K(0)));
				}
				else
				{
					result = (StoreEntry)entries.K(selectedIndex);
				}
				return result;
			}
		}
		/// <summary>
		/// Takes the certificate from the first source present on the current entry, in the order
		/// PKCS#12, PKCS#7, PKCS#11, then the plain certificate. For the two container types, this
		/// is whatever loading or SelectBySubject last placed in Certificate or Leaf.
		/// </summary>
		public CertificateHandle GetCertificate()
		{
			StoreEntry entry = CurrentEntry;
			CertificateHandle result;
			if (entry == null)
			{
				result = null;
			}
			else if (entry.Pkcs12Source != null)
			{
				result = entry.Pkcs12Source.Certificate;
			}
			else if (entry.Pkcs7Source != null)
			{
				result = entry.Pkcs7Source.Leaf;
			}
			else if (entry.Pkcs11Source != null)
			{
				result = entry.Pkcs11Source.Certificate;
			}
			else
			{
				result = entry.Certificate;
			}
			return result;
		}
		/// <summary>
		/// Clears any earlier selection first. A null, empty or "*" subject, or an empty store,
		/// therefore returns to the first-entry default without matching anything.
		/// </summary>
		public void SelectBySubject(string subject)
		{
			selectedIndex = -1;
			this.subject = subject;
			if (subject != null && subject.Length != 0 && !subject.Equals("*") && entries.F() != 0)
			{
				// With a single entry, the choice is made inside that entry's container and
				// selectedIndex stays -1. An entry holding only a plain certificate, key or
				// PKCS#11 token is not checked against the subject and never throws here.
				if (entries.F() == 1)
				{
					if (((StoreEntry)entries.K(0)).Pkcs12Source != null)
					{
						Pkcs12Reader pkcs12 = ((StoreEntry)entries.K(0)).Pkcs12Source;
						int num = CertificateInputParser.FindCertificateIndex(pkcs12.CertificateBags, subject);
						if (num >= 0)
						{
							// Replaces the container's chosen certificate, so later GetCertificate
							// and key lookups see the matched bag instead of the first bag loaded.
							pkcs12.Certificate = new CertificateHandle((CertificateAsn)pkcs12.CertificateBags.K(num));
							// The matched certificate's local key id selects the key bag whose
							// private key is imported into the container's existing PrivateKey, so
							// the certificate and key stay paired.
							if (!StringHelper.nn((string)pkcs12.CertLocalKeyIds.K(num)))
							{
								CertificateInputParser.ImportPemPrivateKey(pkcs12.PrivateKey, pkcs12.FindPrivateKeyByLocalId((string)pkcs12.CertLocalKeyIds.K(num)));
							}
						}
						else
						{
							throw new CryptoException(271, "No certificate in the store matches the given subject.");
						}
					}
					if (((StoreEntry)entries.K(0)).Pkcs7Source != null)
					{
						Pkcs7Reader pkcs7 = ((StoreEntry)entries.K(0)).Pkcs7Source;
						int num2 = CertificateInputParser.FindCertificateIndex(pkcs7.Certificates, subject);
						if (num2 >= 0)
						{
							pkcs7.Leaf = new CertificateHandle((CertificateAsn)pkcs7.Certificates.K(num2));
						}
						else
						{
							throw new CryptoException(271, "No certificate in the store matches the given subject.");
						}
					}
				}
				else
				{
					// With several entries, candidates are collected in entry order and the match
					// position becomes selectedIndex, which CurrentEntry then reads as an entry
					// position. A key-only entry contributes a null placeholder.
					HeaderList names = new HeaderList();
					for (int i = 0; i < entries.F(); i++)
					{
						StoreEntry entry = (StoreEntry)entries.K(i);
						if (entry.Pkcs12Source != null)
						{
							names.Add(entry.Pkcs12Source.Certificate.Structure);
						}
						if (entry.Pkcs7Source != null)
						{
							names.Add(entry.Pkcs7Source.Leaf.Structure);
						}
						if (entry.Certificate != null)
						{
							names.Add(entry.Certificate.Structure);
						}
						if (entry.Key != null)
						{
							names.Add(null);
						}
						if (entry.Pkcs11Source != null)
						{
							names.Add(entry.Pkcs11Source.Certificate);
						}
					}
					selectedIndex = CertificateInputParser.FindCertificateIndex(names, subject);
					if (selectedIndex < 0)
					{
						throw new CryptoException(271, "No certificate in the store matches the given subject.");
					}
				}
			}
		}
		public int GetIndex()
		{
			int result = storeIndex;
			return result;
		}
		public bool HasPkcs12Store()
		{
			return CurrentEntry != null && CurrentEntry.Pkcs12Source != null;
		}
		public bool HasPkcs7Store()
		{
			return CurrentEntry != null && CurrentEntry.Pkcs7Source != null;
		}
		public bool HasCertificate()
		{
			return CurrentEntry != null && CurrentEntry.Certificate != null;
		}
		public bool HasKey()
		{
			return CurrentEntry != null && CurrentEntry.Key != null;
		}
		public bool HasPkcs11Store()
		{
			return CurrentEntry != null && CurrentEntry.Pkcs11Source != null;
		}
		/// <summary>
		/// The key checks go through GetKeyInfo, so they follow its source precedence rather than
		/// the precedence of GetCertificate.
		/// </summary>
		public bool HasRsaKey()
		{
			return GetKeyInfo() != null && GetKeyInfo().IsRsa();
		}
		public bool HasDsaKey()
		{
			return GetKeyInfo() != null && GetKeyInfo().IsDsa();
		}
		public bool HasEcKey()
		{
			return GetKeyInfo() != null && GetKeyInfo().HasKeyData();
		}
		/// <summary>
		/// Throws code 288 when the resolved key is absent or not RSA, instead of returning empty
		/// parameters.
		/// </summary>
		public RSAParameters ExportRsaParameters()
		{
			if (!HasRsaKey())
			{
				throw new CryptoException(288, "Cannot export RSA key.");
			}
			return GetKeyInfo().ExportRsaPrivateParameters();
		}
		public DSAParameters ExportDsaParameters()
		{
			if (!HasDsaKey())
			{
				throw new CryptoException(288, "Cannot export DSA key.");
			}
			return GetKeyInfo().ExportDsaPrivateParameters();
		}
		/// <summary>
		/// Puts a bare key ahead of every container and checks the PKCS#11 key last, which is
		/// unlike GetCertificate. For PKCS#7 and plain certificates, the result is the key material
		/// that CertificateHandle built from the certificate's public key.
		/// </summary>
		public KeyMaterialStore GetKeyInfo()
		{
			if (this.HasKey())
			{
				return CurrentEntry.Key;
			}
			if (this.HasPkcs12Store())
			{
				return CurrentEntry.Pkcs12Source.PrivateKey;
			}
			if (this.HasPkcs7Store())
			{
				return CurrentEntry.Pkcs7Source.Leaf.KeyInfo;
			}
			if (this.HasCertificate())
			{
				return CurrentEntry.Certificate.KeyInfo;
			}
			if (this.HasPkcs11Store())
			{
				return CurrentEntry.Pkcs11Source.Key;
			}
			return null;
		}
		/// <summary>
		/// Returns entries, subject, stored bytes, path, buffer and selection to their initial
		/// values; storeIndex is not touched.
		/// </summary>
		public void Reset()
		{
			entries.Clear();
			subject = "";
			storeBytes = CryptoSettingsBase.L;
			storePath = "";
			buffer.q();
			selectedIndex = -1;
		}
		public void LoadFromString(string text)
		{
			LoadFromBytes(StringHelper.tG(text));
		}
		public void LoadFromBytes(byte[] blob)
		{
			LoadWithPassword(blob, "");
		}
		/// <summary>
		/// ParseInput reports back through one-element arrays: a flag saying the blob was taken as
		/// a file path, and the store index. When the flag is set, storePath is built from the blob
		/// and the file at that path is read into storeBytes. Otherwise the blob itself is kept.
		/// </summary>
		public void LoadWithPassword(byte[] blob, string password)
		{
			int[] array;
			bool[] array2;
			int[] array3 = new int[1];
			array = array3;
			bool[] array4 = new bool[1];
			array2 = array4;
			CertificateInputParser.ParseInput(this, blob, password, buffer, array2, array);
			storeIndex = array[0];
			if (array2[0])
			{
				storePath = StringHelper.ty(blob);
				storeBytes = CertificateInputParser.ReadFileBytes(storePath);
			}
			else
			{
				storeBytes = blob;
			}
		}
		public void AddEntry(StoreEntry entry)
		{
			entries.Add(entry);
		}
		/// <summary>
		/// Wraps a bare key in an entry of its own; FindKey and RemoveByName later locate it by key
		/// name.
		/// </summary>
		public void AddKey(KeyMaterialStore key)
		{
			StoreEntry entry = new StoreEntry();
			entry.Key = key;
			entries.Add(entry);
		}
		/// <summary>
		/// Removes only the first key entry whose name equals n and then stops, so duplicate names
		/// need repeated calls. Entries without a bare key are never removed here.
		/// </summary>
		public void RemoveByName(string n)
		{
			for (int i = 0; i < entries.F(); i++)
			{
				StoreEntry entry = (StoreEntry)entries.K(i);
				if (entry.Key != null && entry.Key.GetKeyName().Equals(n))
				{
					entries.l(i);
					break;
				}
			}
		}
		/// <summary>
		/// Returns the first key entry with that name, or null if there is none. Equals is called
		/// on GetKeyName's result, so a null name would throw.
		/// </summary>
		public KeyMaterialStore FindKey(string n)
		{
			for (int i = 0; i < entries.F(); i++)
			{
				StoreEntry entry = (StoreEntry)entries.K(i);
				if (entry.Key != null && entry.Key.GetKeyName().Equals(n))
				{
					return entry.Key;
				}
			}
			return null;
		}
		/// <summary>
		/// Each entry contributes only from its first present source, in the order PKCS#12, PKCS#7,
		/// plain certificate, PKCS#11. Container entries yield every certificate they hold, each as
		/// a new handle.
		/// </summary>
		public HeaderList GetCertificates()
		{
			HeaderList result = new HeaderList();
			for (int i = 0; i < entries.F(); i++)
			{
				StoreEntry entry = (StoreEntry)entries.K(i);
				if (entry.Pkcs12Source != null)
				{
					for (int j = 0; j < entry.Pkcs12Source.CertificateBags.F(); j++)
					{
						result.Add(new CertificateHandle((CertificateAsn)entry.Pkcs12Source.CertificateBags.K(j)));
					}
				}
				else if (entry.Pkcs7Source != null)
				{
					for (int k = 0; k < entry.Pkcs7Source.Certificates.F(); k++)
					{
						result.Add(new CertificateHandle((CertificateAsn)entry.Pkcs7Source.Certificates.K(k)));
					}
				}
				else if (entry.Certificate != null)
				{
					result.Add(entry.Certificate);
				}
				else if (entry.Pkcs11Source != null && entry.Pkcs11Source.Certificate != null)
				{
					result.Add(entry.Pkcs11Source.Certificate);
				}
			}
			return result;
		}
		/// <summary>
		/// StoreEntry objects in load order; selectedIndex is a position in this list.
		/// </summary>
		private HeaderList entries = new HeaderList();
		private string subject = "";
		private byte[] storeBytes = CryptoSettingsBase.L;
		private string storePath = "";
		private ByteBuffer4 buffer = new ByteBuffer4();
		/// <summary>
		/// -1 means no match has been recorded, and CurrentEntry then falls back to entry 0.
		/// </summary>
		private int selectedIndex = -1;
		/// <summary>
		/// Overwritten from ParseInput's output on every load.
		/// </summary>
		private int storeIndex = -1;
	}
	/// <summary>
	/// The getters of CertificateStore check these fields in fixed orders, so when more than one is
	/// set, the earlier field in that order wins.
	/// </summary>
	sealed class StoreEntry
	{
		public KeyMaterialStore Key = null;
		public CertificateHandle Certificate = null;
		public Pkcs12Reader Pkcs12Source = null;
		public Pkcs7Reader Pkcs7Source = null;
		public Pkcs11Store Pkcs11Source = null;
		public byte[] RawBytes = CryptoSettingsBase.L;
	}
	sealed class Pkcs12Reader
	{
		/// <summary>
		/// Null or empty input returns at once, leaving Certificate and every list unchanged.
		/// Otherwise a missing certificate bag ends in an exception.
		/// </summary>
		public void ParsePkcs12(byte[] bytes, string password)
		{
			if (bytes == null || bytes.Length == 0)
			{
				return;
			}
			if (!StringHelper.tv(bytes))
			{
				bytes = StringHelper.C(1, bytes);
			}
			// Stored before any decryption, because DecryptData and DecryptWithFallback read this
			// field instead of taking the password as an argument.
			this.password = password;
			AuthenticatedSafe authSafe = new AuthenticatedSafe();
			authSafe.y(bytes);
			ContentInfoSequence contents = new ContentInfoSequence();
			// Only an unencrypted outer payload yields content infos. Otherwise contents stays
			// empty, the loop does nothing, and the certificate check below throws.
			if ((object)authSafe.body.o.f is RawContent)
			{
				contents.y(((RawContent)(object)authSafe.body.o.f).b);
			}
			// Plain safe contents are parsed directly; encrypted ones are first decrypted with the
			// algorithm named in their own identifier.
			for (int i = 0; i < contents.CountChildren(); i++)
			{
				CmsDecoder content = (CmsDecoder)(object)contents.GetChild(i);
				if ((object)content.o.f is RawContent)
				{
					ParseSafeContents(((RawContent)(object)content.o.f).b);
				}
				else if ((object)content.o.f is SingleValueSequence)
				{
					SingleValueSequence encrypted = (SingleValueSequence)(object)content.o.f;
					string algOid = encrypted.PayloadItem.g.q.b;
					AsnElement algParams = encrypted.PayloadItem.g.G;
					byte[] decrypted = DecryptWithFallback(encrypted.PayloadItem.V.b, algOid, algParams);
					ParseSafeContents(decrypted);
				}
			}
			// Set before the certificate check, so RawPkcs12 holds the bytes even when the call
			// then throws.
			RawPkcs12 = bytes;
			// The first certificate bag becomes the default; SelectBySubject may replace it later.
			Certificate = (CertificateBags.F() == 0) ? null : new CertificateHandle((CertificateAsn)CertificateBags.K(0));
			if (Certificate == null)
			{
				throw new CryptoException("error");
			}
			// Walks certificate local key ids in bag order and stops at the first whose key lookup
			// passes the StringHelper.nn test, building PrivateKey from that key. If none passes,
			// PrivateKey keeps its earlier value.
			for (int j = 0; j < CertLocalKeyIds.F(); j++)
			{
				if (!StringHelper.nn(FindPrivateKeyByLocalId((string)CertLocalKeyIds.K(j))))
				{
					PrivateKey = new KeyMaterialStore();
					CertificateInputParser.ImportPemPrivateKey(PrivateKey, FindPrivateKeyByLocalId((string)CertLocalKeyIds.K(j)));
					break;
				}
			}
		}
		/// <summary>
		/// Certificate bags append to CertLocalKeyIds, CertFriendlyNames and CertificateBags
		/// together, and key bags append to the three key lists together. Index i in each group
		/// therefore describes the same bag, and a missing attribute is stored as "" to keep that
		/// alignment.
		/// </summary>
		private void ParseSafeContents(byte[] bytes)
		{
			SafeContentsSequence bags = new SafeContentsSequence();
			bags.y(bytes);
			for (int i = 0; i < bags.CountChildren(); i++)
			{
				SafeBag bag = (SafeBag)(object)bags.GetChild(i);
				if ((object)bag.payload.f is TypedAttribute)
				{
					TypedAttribute certBag = (TypedAttribute)(object)bag.payload.f;
					// 1.2.840.113549.1.9.22.1 is the PKCS#9 X.509 certificate type; certificate
					// bags of any other type are skipped.
					if (certBag.algorithm.b.Equals("1.2.840.113549.1.9.22.1"))
					{
						CertificateAsn cert = new CertificateAsn();
						cert.y(((TypedAttributeValue)(object)certBag.values.f).b);
						CertLocalKeyIds.Add(GetAttributeValue(bag.attributes.Children, "1.2.840.113549.1.9.21"));
						CertFriendlyNames.Add(GetAttributeValue(bag.attributes.Children, "1.2.840.113549.1.9.20"));
						CertificateBags.Add(cert);
					}
				}
				else if ((object)bag.payload.f is PairEntry)
				{
					KeyLocalKeyIds.Add(GetAttributeValue(bag.attributes.Children, "1.2.840.113549.1.9.21"));
					this.KeyFriendlyNames.Add(GetAttributeValue(bag.attributes.Children, "1.2.840.113549.1.9.20"));
					// The decrypted key is kept as a string, in the form that
					// FindPrivateKeyByLocalId later hands to ImportPemPrivateKey.
					this.KeyPrivateKeys.Add(StringHelper.tU(StringHelper.q(DecryptPrivateKey((PairEntry)(object)bag.payload.f), "PRIVATE KEY")));
				}
			}
		}
		/// <summary>
		/// Returns the value of the first attribute with the given OID in text form. A localKeyId
		/// (1.2.840.113549.1.9.21) counts only as an OCTET STRING (tag 4), and a friendlyName
		/// (1.2.840.113549.1.9.20) only as a BMPString (tag 30). A matching attribute with any
		/// other tag is passed over, and nothing found gives "".
		/// </summary>
		private string GetAttributeValue(HeaderList attributes, string oid)
		{
			for (int i = 0; i < attributes.F(); i++)
			{
				AttributeItem2 attribute = (AttributeItem2)attributes.K(i);
				if (attribute.T.b.Equals(oid))
				{
					AsnElement value = attribute.q.GetChild(0);
					byte[] raw = value.b;
					if (oid.Equals("1.2.840.113549.1.9.21") && value.F == 4)
					{
						return string.Concat((object)StringHelper.x(raw, 0, raw.Length));
					}
					if (oid.Equals("1.2.840.113549.1.9.20") && value.F == 30)
					{
						string text = StringHelper.Cw(raw, "UTF-16BE");
						// Trailing NULs are trimmed one by one. For example, "My Key\0" becomes
						// "My Key", and a name of only NULs ends as "".
						while (text.Length > 0 && text[text.Length - 1] == '\0')
						{
							text = StringHelper.J(text, 0, text.Length - 1);
						}
						return text;
					}
				}
			}
			return "";
		}
		/// <summary>
		/// With an empty password, some tools encrypt using an empty string and others using a
		/// single NUL character. If the first attempt fails or its result is not well-formed ASN.1,
		/// the other form is tried once. The field is always restored in finally, so later bags
		/// still decrypt with the caller's password, and any failure of the retry is discarded.
		/// </summary>
		private byte[] DecryptWithFallback(byte[] bytes, string oid, AsnElement algParams)
		{
			byte[] array = null;
			CryptoException error = null;
			try
			{
				array = DecryptData(bytes, oid, algParams);
			}
			catch (CryptoException ex)
			{
				if (!(password.Equals("") || password.Equals("\0"))) throw;
				error = ex;
			}
			if ((password.Equals("") || password.Equals("\0")) && (array == null || !Asn1Node.tm(array)))
			{
				string text = password;
				try
				{
					password = (password.Equals("") ? "\0" : "");
					byte[] array2 = DecryptData(bytes, oid, algParams);
					if (Asn1Node.tm(array2))
					{
						array = array2;
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					password = text;
				}
			}
			// array is null here only when the first attempt threw, so error is set. If the first
			// attempt returned bytes that failed the ASN.1 check and the retry also failed, those
			// first bytes are returned.
			if (array == null) throw error;
			return array;
		}
		/// <summary>
		/// Chooses between PBES2 (1.2.840.113549.1.5.13), whose parameters name their own PRF and
		/// cipher, and the PKCS#12 PBE OIDs, whose key length and cipher follow from the OID
		/// itself.
		/// </summary>
		private byte[] DecryptData(byte[] bytes, string oid, AsnElement algParams)
		{
			if (oid.Equals("1.2.840.113549.1.5.13"))
			{
				Asn1Node pbes2 = new Asn1Node(algParams.b);
				Asn1Node kdfParams = pbes2.y(0).y(1);
				byte[] salt = kdfParams.ar();
				int iterations = kdfParams.aa();
				string text = kdfParams.aY().am();
				Asn1Node scheme = pbes2.y(1);
				string text2 = scheme.am();
				byte[] iv = scheme.ar();
				// Only the HMAC-SHA256 PRF OID is accepted; any other PRF stops with an error that
				// names the OID.
				if (text.Equals("1.2.840.113549.2.9"))
				{
					text = "hmacsha256";
				}
				else
				{
					throw new CryptoException(271, "Cannot open certificate store: The specified hash algorithm is not supported for PBES2, oid=" + text);
				}
				// The cipher OID maps to AES-256-CBC, AES-128-CBC or DES-EDE3-CBC. Errors in this
				// branch are not reported as a wrong password, because the branch lies outside the
				// try below.
				if (text2.Equals("2.16.840.1.101.3.4.1.42"))
				{
					text2 = "AES-256-CBC";
				}
				else if (text2.Equals("2.16.840.1.101.3.4.1.2"))
				{
					text2 = "AES-128-CBC";
				}
				else
				{
					if (!text2.Equals("1.2.840.113549.3.7"))
					{
						throw new CryptoException(271, "Cannot open certificate store: The specified encryption algorithm is not supported for PBES2, oid=" + text2);
					}
					text2 = "DES-EDE3-CBC";
				}
				return CertificateInputParser.L(bytes, password, text2, salt, false, text, iterations, iv);
			}
			// Key length in bits for each PKCS#12 PBE OID, divided by 8 below. For example, 192
			// gives a 24-byte 3DES key and 40 gives a 5-byte key. Any other OID keeps 0 and
			// reaches the final else, which returns CryptoSettingsBase.L.
			int num2 = 0;
			if (oid.Equals("1.2.840.113549.1.12.1.1"))
			{
				num2 = 128;
			}
			else if (oid.Equals("1.2.840.113549.1.12.1.2"))
			{
				num2 = 40;
			}
			else if (oid.Equals("1.2.840.113549.1.12.1.3"))
			{
				num2 = 192;
			}
			else if (oid.Equals("1.2.840.113549.1.12.1.4"))
			{
				num2 = 128;
			}
			else if (oid.Equals("1.2.840.113549.1.12.1.5"))
			{
				num2 = 128;
			}
			else if (oid.Equals("1.2.840.113549.1.12.1.6"))
			{
				num2 = 40;
			}
			byte[] encoded = algParams.r();
			AlgorithmIdentifier pbeParams = new AlgorithmIdentifier();
			pbeParams.y(encoded);
			PasswordDeriver deriver = new PasswordDeriver();
			deriver.a(pbeParams.identifier.b);
			deriver.C("SHA1");
			deriver.r(password);
			byte[] result;
			try
			{
				// The first derived value is used as the cipher key and the 8-byte second value as
				// the IV, matching the 8-byte block of 3DES and RC2; the RC4 branch uses only the
				// key.
				byte[] array = deriver.J(pbeParams.parameters.b, num2 / 8);
				byte[] array2 = deriver.e(pbeParams.parameters.b, 8);
				ICryptoTransform cryptoTransform = null;
				if (oid.Equals("1.2.840.113549.1.12.1.1") || oid.Equals("1.2.840.113549.1.12.1.2"))
				{
					result = Rc4Stub.DecryptRc4(bytes, array);
				}
				else if (oid.Equals("1.2.840.113549.1.12.1.3") || oid.Equals("1.2.840.113549.1.12.1.4"))
				{
					SymmetricAlgorithm tripleDES = CipherFactory.p("3des");
					CipherFactory.M(tripleDES, PaddingMode.PKCS7);
					CipherFactory.S(tripleDES, CipherMode.CBC);
					cryptoTransform = tripleDES.CreateDecryptor(array, array2);
					result = cryptoTransform.TransformFinalBlock(bytes, 0, bytes.Length);
				}
				else if (oid.Equals("1.2.840.113549.1.12.1.5") || oid.Equals("1.2.840.113549.1.12.1.6"))
				{
					SymmetricAlgorithm rc = CipherFactory.p("rc2");
					CipherFactory.M(rc, PaddingMode.PKCS7);
					CipherFactory.S(rc, CipherMode.CBC);
					CipherFactory.b(rc, num2);
					cryptoTransform = rc.CreateDecryptor(array, array2);
					result = cryptoTransform.TransformFinalBlock(bytes, 0, bytes.Length);
				}
				else
				{
					result = CryptoSettingsBase.L;
				}
			}
			catch (Exception ex)
			{
				throw new CryptoException(ex, 271, "Cannot open certificate store: The specified password is not correct.");
			}
			return result;
		}
		/// <summary>
		/// Linear search that returns the key string at the same index as the first equal local id.
		/// It returns "" when no id matches.
		/// </summary>
		public string FindPrivateKeyByLocalId(string n)
		{
			for (int i = 0; i < KeyLocalKeyIds.F(); i++)
			{
				string text = (string)KeyLocalKeyIds.K(i);
				if (text.Equals(n))
				{
					return (string)this.KeyPrivateKeys.K(i);
				}
			}
			return "";
		}
		private byte[] DecryptPrivateKey(PairEntry shroudedKey)
		{
			byte[] bytes = null;
			if (shroudedKey != null)
			{
				string algOid = shroudedKey.a.q.b;
				AsnElement algParams = shroudedKey.a.G;
				bytes = DecryptWithFallback(shroudedKey.O.b, algOid, algParams);
			}
			TaggedBagEntry g = new TaggedBagEntry();
			try
			{
				g.y(bytes);
			}
			catch (Exception)
			{
				throw new CryptoException(500, "Private key could not be parsed.");
			}
			this.keyAlgorithmOid = g.keys.q.b;
			byte[] result;
			if (this.keyAlgorithmOid.Equals("1.2.840.113549.1.1.1"))
			{
				byte[] bytes2 = StringHelper.J(g.digest.b);
				g = new TaggedBagEntry();
				g.version.b = 0;
				// For RSA only the algorithm OID is copied into the rebuilt structure, whereas the
				// DSA, EC and Edwards branches reuse the whole algorithm identifier, parameters
				// included.
				g.keys.q.b = this.keyAlgorithmOid;
				g.digest.b = bytes2;
				result = StringHelper.J(g.r());
			}
			else if (this.keyAlgorithmOid.Equals("1.2.840.10040.4.1"))
			{
				byte[] bytes3 = StringHelper.J(g.digest.b);
				TaggedBagEntry dsaKey = new TaggedBagEntry();
				dsaKey.version.b = 0;
				dsaKey.keys = g.keys;
				dsaKey.digest.b = bytes3;
				result = StringHelper.J(dsaKey.r());
			}
			else if (this.keyAlgorithmOid.Equals("1.2.840.10045.2.1"))
			{
				byte[] bytes4 = StringHelper.J(g.digest.b);
				TaggedBagEntry ecKey = new TaggedBagEntry();
				ecKey.version.b = 0;
				ecKey.keys = g.keys;
				ecKey.digest.b = bytes4;
				result = StringHelper.J(ecKey.r());
			}
			else if (this.keyAlgorithmOid.Equals("1.3.101.112") || this.keyAlgorithmOid.Equals("1.3.101.113"))
			{
				byte[] bytes5 = StringHelper.J(g.digest.b);
				TaggedBagEntry edKey = new TaggedBagEntry();
				edKey.version.b = 1;
				edKey.keys = g.keys;
				edKey.digest.b = bytes5;
				// When the bag carries no public key, it is derived from the private key and
				// written with tag 129, the context-specific [1] that holds the publicKey field.
				if (g.extraBytes == null || g.extraBytes.Length == 0)
				{
					EcKeyPair keyPair = new EcKeyPair();
					keyPair.SetAlgorithmByOid(g.keys.q.b);
					Asn1Node reader = new Asn1Node(bytes5);
					keyPair.edwardsPrivateKey = reader.ar();
					keyPair.DerivePublicKey();
					Asn1Node writer = new Asn1Node();
					writer.U(keyPair.edwardsPublicKey, 129);
					g.extraBytes = writer.aP();
				}
				edKey.extraBytes = g.extraBytes;
				result = StringHelper.J(edKey.r());
			}
			else
			{
				result = null;
			}
			return result;
		}
		public HeaderList CertificateBags = new HeaderList();
		public HeaderList CertLocalKeyIds = new HeaderList();
		public HeaderList CertFriendlyNames = new HeaderList();
		public HeaderList KeyPrivateKeys = new HeaderList();
		public HeaderList KeyLocalKeyIds = new HeaderList();
		public HeaderList KeyFriendlyNames = new HeaderList();
		public byte[] RawPkcs12 = CryptoSettingsBase.L;
		public CertificateHandle Certificate = null;
		public KeyMaterialStore PrivateKey = null;
		private string password = "";
		private string keyAlgorithmOid = "";
	}
	sealed class Pkcs7Reader
	{
		/// <summary>
		/// Requires a SignedData content and throws code 271 for anything else. Its certificates
		/// are copied, ordered by SortChain, and the first one after sorting becomes Leaf, or null
		/// when there are none.
		/// </summary>
		public void LoadCertificates(byte[] bytes)
		{
			CmsDecoder decoder = new CmsDecoder();
			decoder.y(bytes);
			if (!((object)decoder.o.f is SignedRecord))
			{
				throw new CryptoException(271, "Blob is not a correct PKCS7 structure.");
			}
			SignedRecord signedData = (SignedRecord)(object)decoder.o.f;
			for (int i = 0; i < signedData.OptionA.CountChildren(); i++)
			{
				Certificates.Add(signedData.OptionA.GetChild(i));
			}
			SortChain(Certificates);
			RawData = bytes;
			Leaf = (Certificates.F() == 0) ? null : new CertificateHandle((CertificateAsn)Certificates.K(0));
		}
		/// <summary>
		/// Starts from the first certificate and first prepends certificates linked before it, then
		/// appends those linked after the last one; certificates linked to neither end are not
		/// kept. For example, with A first, B linking before A and C linking after A, the chain
		/// grows [A] to [B,A] to [B,A,C].
		/// </summary>
		private void SortChain(HeaderList certs)
		{
			if (certs.F() > 1)
			{
				HeaderList chain = new HeaderList();
				CertificateAsn current = (CertificateAsn)certs.K(0);
				certs.l(0);
				chain.Add(current);
				while (true)
				{
					CertificateAsn linked = FindLinked(current, certs, true);
					if (linked == null)
					{
						break;
					}
					current = linked;
					chain.J(current, 0);
				}
				current = (CertificateAsn)chain.K(chain.F() - 1);
				while (true)
				{
					CertificateAsn linked2 = FindLinked(current, certs, false);
					if (linked2 == null)
					{
						break;
					}
					current = linked2;
					chain.Add(current);
				}
				certs.Clear();
				for (int i = 0; i < chain.F(); i++)
				{
					certs.Add(chain.K(i));
				}
			}
		}
		/// <summary>
		/// Compares two names of each certificate as strings: before looks for a candidate whose
		/// first name equals cert's second name, and after looks for the reverse. A matched
		/// candidate is removed, so it cannot be linked twice and SortChain's loops stop.
		/// </summary>
		private CertificateAsn FindLinked(CertificateAsn cert, HeaderList candidates, bool before)
		{
			string first = CertificateInputParser.y(cert.r.f.q.a);
			string second = CertificateInputParser.y(cert.r.f.L.a);
			if (before)
			{
				for (int i = 0; i < candidates.F(); i++)
				{
					CertificateAsn candidate = (CertificateAsn)candidates.K(i);
					string name = CertificateInputParser.y(candidate.r.f.q.a);
					if (second.Equals(name))
					{
						candidates.l(i);
						return candidate;
					}
				}
			}
			else
			{
				for (int j = 0; j < candidates.F(); j++)
				{
					CertificateAsn candidate2 = (CertificateAsn)candidates.K(j);
					string name2 = CertificateInputParser.y(candidate2.r.f.L.a);
					if (first.Equals(name2))
					{
						candidates.l(j);
						return candidate2;
					}
				}
			}
			return null;
		}
		public HeaderList Certificates = new HeaderList();
		public byte[] RawData = CryptoSettingsBase.L;
		public CertificateHandle Leaf = null;
	}
	/// <summary>
	/// Pairs a parsed certificate with key material imported from its public key field at
	/// construction. The byte constructor parses first, so a malformed encoding fails in the
	/// constructor.
	/// </summary>
	sealed class CertificateHandle
	{
		public CertificateAsn Structure = null;
		public KeyMaterialStore KeyInfo = null;
		public CertificateHandle(CertificateAsn structure)
		{
			Structure = structure;
			this.KeyInfo = new KeyMaterialStore();
			CertificateInputParser.ImportPublicKey(this.KeyInfo, Structure.r.f.X);
		}
		public CertificateHandle(byte[] encoded)
		{
			Structure = new CertificateAsn();
			this.KeyInfo = new KeyMaterialStore();
			Structure.y(encoded);
			CertificateInputParser.ImportPublicKey(this.KeyInfo, Structure.r.f.X);
		}
		public byte[] GetEncoded()
		{
			return (Structure == null) ? CryptoSettingsBase.L : Structure.q();
		}
	}
	sealed class AuthSafeParser
	{
		public int Version;
		public string AlgorithmOid;
		public string IssuerName;
		public string SerialNumber;
		public string OptionalName;
		public byte[] SignedData;
		public byte[] Signature;
		/// <summary>
		/// Optional elements are recognised by tag: a leading INTEGER (2) is the version, a UTCTime
		/// (23) after the first time is the optional second time, and a SEQUENCE (48) holds the
		/// entries. index advances only past consumed elements, so without a version the algorithm
		/// is read at position 0.
		/// </summary>
		public void Parse(byte[] bytes)
		{
			Asn1Node root = new Asn1Node(bytes);
			root.an();
			Asn1Node body = root.tb(0);
			SignedData = body.T();
			int index = 0;
			if (body.tb(index).S() == 2)
			{
				Version = body.tb(index++).I(0);
			}
			CertificateInfo algorithm = new CertificateInfo();
			algorithm.Ok(body.tb(index++).T(), 0);
			this.AlgorithmOid = algorithm.q.b;
			NameSequenceList issuer = new NameSequenceList();
			issuer.y(body.tb(index++).T());
			IssuerName = CertificateInputParser.Ox(CertificateInputParser.y(issuer));
			AsnTime thisUpdate = new AsnTime();
			thisUpdate.y(body.tb(index++).T());
			// SerialNumber receives the formatted first time value, and OptionalName receives the
			// optional second one.
			SerialNumber = thisUpdate.GetFullTime();
			if (body.tb(index).S() == 23)
			{
				AsnTime nextUpdate = new AsnTime();
				nextUpdate.y(body.tb(index++).T());
				OptionalName = nextUpdate.GetFullTime();
			}
			if (body.tb(index).S() == 48)
			{
				Asn1Node revoked = body.tb(index++);
				for (int i = 0; i < revoked.ad(); i++)
				{
					// Each entry adds its serial bytes to Certificates and its formatted time to
					// CertificateNames at the same index.
					Asn1Node entry = revoked.tb(i);
					byte[] serial = entry.tb(0).W(0);
					Certificates.Add(serial);
					AsnTime revocationDate = new AsnTime(StringHelper.tS(entry.tb(1).W(0)));
					string text = revocationDate.GetFullTime();
					CertificateNames.Add(text);
				}
			}
			Signature = root.tb(2).ak();
		}
		public HeaderList Certificates = new HeaderList();
		public HeaderList CertificateNames = new HeaderList();
	}
	sealed class Pkcs11Store
	{
		/// <summary>
		/// Expects a library path on the first line, then a SECURITY KEY PEM block holding a
		/// 14-element sequence whose fields are copied into Attributes under fixed names. Line
		/// endings are normalised first, so CRLF, CR and LF input split the same way. Every failure
		/// is rethrown as code 202 with the inner message.
		/// </summary>
		public void LoadFromText(string text, string password)
		{
			try
			{
				text = text.Replace("\r\n", "\n").Replace("\r", "\n");
				int newline = text.IndexOf("\n");
				if (newline < 0)
				{
					throw new CryptoException(202, "Invalid PKCS#11 certificate store: PKCS#11 Cryptoki library missed.");
				}
				string libraryPath = StringHelper.J(text, 0, newline);
				string body = StringHelper.J(text, newline + 1, text.Length);
				byte[] blob = CertificateInputParser.GetPemBlockBytes(body, "SECURITY KEY");
				Asn1Node node = new Asn1Node(blob);
				node.an();
				if (node.ad() != 14)
				{
					throw new CryptoException(202, "Invalid PKCS#11 certificate store");
				}
				ArrayCopier.q(Attributes, "PKCS11_DLL_PATH", libraryPath);
				ArrayCopier.q(Attributes, "PKCS11_SLOT_ID", node.tb(0).aa());
				ArrayCopier.q(Attributes, "PKCS11_SLOT_DESC", node.tb(1).ar());
				ArrayCopier.q(Attributes, "PKCS11_MANUFACTURER_ID", node.tb(2).ar());
				ArrayCopier.q(Attributes, "PKCS11_HARDWARE_VERSION", node.tb(3).ar());
				ArrayCopier.q(Attributes, "PKCS11_FIRMWARE_VERSION", node.tb(4).ar());
				ArrayCopier.q(Attributes, "PKCS11_TOKEN_LABEL", node.tb(5).ar());
				ArrayCopier.q(Attributes, "PKCS11_TOKEN_MANUFACTURER_ID", node.tb(6).ar());
				ArrayCopier.q(Attributes, "PKCS11_TOKEN_MODEL", node.tb(7).ar());
				ArrayCopier.q(Attributes, "PKCS11_SERIAL_NUMBER", node.tb(8).ar());
				string publicKeyPem = StringHelper.tU(node.tb(9).ar());
				ArrayCopier.q(Attributes, "PKCS11_PUBLIC_KEY_PEM", publicKeyPem);
				ArrayCopier.q(Attributes, "PKCS11_KEY_ID", node.tb(10).ar());
				ArrayCopier.q(Attributes, "PKCS11_CERT_NAME", StringHelper.ty(node.tb(11).ar()));
				// Handles are stored as ulong; ExportToText writes them back as decimal text with
				// ToString.
				ArrayCopier.q(Attributes, "PKCS11_PRIVATE_KEY_HANDLE", (ulong)StringHelper.td(StringHelper.tU(node.tb(12).ar())));
				ArrayCopier.q(Attributes, "PKCS11_PUBLIC_KEY_HANDLE", (ulong)StringHelper.td(StringHelper.tU(node.tb(13).ar())));
				// Element 9 is either a certificate PEM, in which case Key comes from the
				// certificate, or a key PEM that is imported directly. Key then shares the same
				// Attributes table by reference.
				if (publicKeyPem.StartsWith("-----BEGIN CERTIFICATE-----"))
				{
					this.Certificate = new CertificateHandle(StringHelper.v(StringHelper.tl(publicKeyPem), "CERTIFICATE"));
					Key = this.Certificate.KeyInfo;
				}
				else
				{
					Key = new KeyMaterialStore();
					CertificateInputParser.ImportPemPrivateKey(Key, publicKeyPem);
				}
				Key.Attributes = Attributes;
			}
			catch (Exception ex)
			{
				throw new CryptoException(202, "Failed to parse PKCS11 certificate: " + CryptoException.W(ex));
			}
		}
		/// <summary>
		/// Writes the fields in the order LoadFromText reads them, so the output can be loaded
		/// again. The casts of slot id to int and of handles to ulong throw if Attributes lacks an
		/// entry or holds another type.
		/// </summary>
		public string ExportToText(string password)
		{
			string libraryPath = (string)ArrayCopier.h(Attributes, "PKCS11_DLL_PATH");
			Asn1Node writer = new Asn1Node();
			writer.aL();
			writer.ta((int)ArrayCopier.h(Attributes, "PKCS11_SLOT_ID"));
			writer.S((byte[])ArrayCopier.h(Attributes, "PKCS11_SLOT_DESC"));
			writer.S((byte[])ArrayCopier.h(Attributes, "PKCS11_MANUFACTURER_ID"));
			writer.S((byte[])ArrayCopier.h(Attributes, "PKCS11_HARDWARE_VERSION"));
			writer.S((byte[])ArrayCopier.h(Attributes, "PKCS11_FIRMWARE_VERSION"));
			writer.S((byte[])ArrayCopier.h(Attributes, "PKCS11_TOKEN_LABEL"));
			writer.S((byte[])ArrayCopier.h(Attributes, "PKCS11_TOKEN_MANUFACTURER_ID"));
			writer.S((byte[])ArrayCopier.h(Attributes, "PKCS11_TOKEN_MODEL"));
			writer.S((byte[])ArrayCopier.h(Attributes, "PKCS11_SERIAL_NUMBER"));
			writer.S(StringHelper.tG((string)ArrayCopier.h(Attributes, "PKCS11_PUBLIC_KEY_PEM")));
			writer.S((byte[])ArrayCopier.h(Attributes, "PKCS11_KEY_ID"));
			writer.S(StringHelper.tG((string)ArrayCopier.h(Attributes, "PKCS11_CERT_NAME")));
			writer.S(StringHelper.tG(((ulong)ArrayCopier.h(Attributes, "PKCS11_PRIVATE_KEY_HANDLE")).ToString()));
			writer.S(StringHelper.tG(((ulong)ArrayCopier.h(Attributes, "PKCS11_PUBLIC_KEY_HANDLE")).ToString()));
			writer.aw();
			return libraryPath + "\n-----BEGIN SECURITY KEY-----\n" + StringHelper.U(writer.aP()) + "\n-----END SECURITY KEY-----";
		}
		public CertificateHandle Certificate = null;
		public KeyMaterialStore Key = null;
		public Hashtable Attributes = new Hashtable();
	}
	abstract class StoreEntryBase
	{
		public abstract int GetKind();
		public IPrivateKey GetKeyData()
		{
			return KeyData;
		}
		public AsymmetricKey GetCertData()
		{
			return CertData;
		}
		public int GetPosition()
		{
			return this.Position;
		}
		/// <summary>
		/// A null or empty provider selects the default factory for the algorithm; otherwise the
		/// named provider is requested.
		/// </summary>
		protected internal static AsymmetricKeyFactory CreateLookup(string algorithm, string provider)
		{
			if (provider == null || !(provider.Length > 0))
			{
				return AsymmetricKeyFactory.Create(algorithm);
			}
			return AsymmetricKeyFactory.CreateKeyFactory(algorithm, provider);
		}
		protected internal IPrivateKey KeyData = null;
		protected internal AsymmetricKey CertData = null;
		protected internal int Position = 0;
		protected StoreEntryBase()
		{
		}
	}
}
