/*
 * Converts keys, certificates and distinguished names between text forms (PEM, PPK key files, JWK,
 * SSH-style lines) and in-memory forms (RSAParameters, DSAParameters, AsymmetricKey and ASN.1
 * structures). The import methods fill a KeyMaterial whose KeyKind 1 to 4 selects RSA, DSA, EC or
 * EdDSA, and ExportKey and CreateKeyObject turn that material back into PEM text or a key object.
 * ExportEncryptedPkcs8 creates a key, has CreateCertificate build and sign a certificate for it,
 * and packs both into a password-protected PKCS#12 blob using EncryptPbe and ComputeMac. The
 * static constructor fills the OID short-name table that ParseDn, FormatDnValues and NormalizeDn
 * read, and compiles the shared PEM, SSH and PPK regexes. SyncLock serialises the two password
 * decryption paths.
 */
using System;
using System.Data;
using System.Collections;

namespace SqlFunctions
{
	/// <summary>
	/// Every field and method is static, so the tables and regexes below are shared by all callers
	/// in the process rather than held per instance.
	/// </summary>
	sealed class KeyFormats 
	{
		/// <summary>
		/// Parallel to KeyUsageNames: the mask at index i tests the usage named at index i, from
		/// 128 for "Digital Signatures" down to 1 for "Encryption Only", so both arrays must keep
		/// the same order and length.
		/// </summary>
		public static int[] KeyUsageBits;
		public static string[] KeyUsageNames;
		/// <summary>
		/// Source text for PemKeyRegex; the regex is compiled once in the static constructor, so
		/// assigning a new string to this field afterwards does not change PemKeyRegex.
		/// </summary>
		public static string PemPrivateKeyPattern;
		/// <summary>
		/// Holds the same text as the literal passed to SshKeyRegex in the static constructor;
		/// SshKeyRegex is not built from this field, so an edit has to be made in both places.
		/// </summary>
		public static string SshPublicKeyPattern;
		public static string PuttyKeyPattern;
		public static RegexReplacer PemKeyRegex;
		public static RegexReplacer SshKeyRegex;
		public static RegexReplacer PuttyKeyRegex;
		/// <summary>
		/// Maps dotted attribute OIDs to short DN names such as CN and OU; filled once in the
		/// static constructor, read in both directions by GetOidName and GetOidForName, and probed
		/// directly with Contains by NormalizeDn.
		/// </summary>
		protected internal static Hashtable OidNames;
		public static int ParseCounter;
		/// <summary>
		/// Guards the CreateDecryptor and TransformFinalBlock pair in DecryptWithPassword and
		/// DecryptPkcs8Key, so only one thread at a time runs that pair in either method.
		/// </summary>
		private static object SyncLock = new object();

		/// <summary>
		/// Runs once before the class is first used; everything the DN helpers and the PEM, SSH and
		/// PPK parsers read is prepared here.
		/// </summary>
		static KeyFormats()
		{
			KeyUsageBits = new int[] {128, 64, 32, 16, 8, 4, 2, 1};
			string[] usageNames = new string[  ] {
				"Digital Signatures", 
				"Key Authentication", 
				"Key Encryption", 
				"Data Encryption", 
				"Key Agreement", 
				"Certificate Signing", 
				"Key Signing", 
				"Encryption Only"
			};
			KeyUsageNames = usageNames;
			// Group map used elsewhere: 2 is the run of 4 or 5 dashes, 3 the label (a key label or
			// CERTIFICATE), 6 an optional label prefix, 7 PRIVATE or PUBLIC, 8 any "Name: value"
			// header lines with backslash continuations, 9 the base64 body that UnwrapPrivateKey
			// reads. The pieces that join a backslash with 2 or 3 become the backreferences \2 and
			// \3, so the END line must repeat the same dash count and the same label as the BEGIN
			// line.
			PemPrivateKeyPattern = @"((-{4,5})[ \t]?BEGIN ((((?:(.+) )?(PRIVATE|PUBLIC)) KEY)|CERTIFICATE)[ \t]?\" + 2 + @")(?:[\r\n|\r|\n]*)((?:.*:(?:[ \t](?:[^\\\r\n]*(?:\\(?:\r\n|\r|\n)?)?)*)?(?:\r\n|\r|\n))*)(?:[\r\n|\r|\n]*)((?:[a-zA-Z0-9+/]+={0,2}(?:[\r\n|\r|\n]+))+)(\" + 2 + @"[ \t]?END \" + 3 + @"[ \t]?\" + 2 + @")(?:[\r\n|\r|\n]*)";
			// Groups: 1 is the key type token (ssh-rsa, ssh-ed25519, ecdsa-sha2-nistp256 and the
			// like), 6 the base64 blob after a single space, and 7 an optional comment after a
			// further space.
			SshPublicKeyPattern = "((ssh-(rsa|dsa|dss|ed25519|ed448))|(ecdsa-sha2-nistp(256|384|521))) ([a-zA-Z0-9+/]+={0,2})(?: (.*))?";
			// Groups read by ImportPuttyKey: 1 file version (1 or 2), 2 key type, 7 encryption
			// (aes256-cbc or none), 8 comment, 10 public base64 lines, 12 private base64 lines, 13
			// the hex Private-MAC; 9 and 11 capture the line counts. The base64 classes admit
			// whitespace, so a blob spread over several lines is captured in one group.
			PuttyKeyPattern = @"PuTTY-User-Key-File-(1|2):[ \t]*((ssh-(rsa|dsa|dss|ed25519|ed448))|(ecdsa-sha2-nistp(256|384|521)))[ \t]*(?:[\r\n|\r|\n]*)Encryption:[ \t]*(aes256-cbc|none)[ \t]*(?:[\r\n|\r|\n]*)Comment:[ \t]*(.*)[ \t]*(?:[\r\n|\r|\n]*)Public-Lines:[ \t]*(\d+)[ \t]*(?:[\r\n|\r|\n]*)([a-zA-Z0-9+/\s]+={0,2})[ \t]*(?:[\r\n|\r|\n]*)Private-Lines:[ \t]*(\d+)[ \t]*(?:[\r\n|\r|\n]*)([a-zA-Z0-9+/\s]+={0,2})[ \t]*(?:[\r\n|\r|\n]*)Private-MAC:[ \t]*([a-zA-Z0-9]+)[ \t]*(?:[\r\n|\r|\n]*)";
			PemKeyRegex = new RegexReplacer(PemPrivateKeyPattern, 6);
			SshKeyRegex = new RegexReplacer("((ssh-(rsa|dsa|dss|ed25519|ed448))|(ecdsa-sha2-nistp(256|384|521))) ([a-zA-Z0-9+/]+={0,2})(?: (.*))?", 6);
			PuttyKeyRegex = new RegexReplacer(PuttyKeyPattern, 6);
			OidNames = new Hashtable();
			ParseCounter = 0;
			LockSignal.N(OidNames, "1.2.840.113549.1.9.1", "E");
			LockSignal.N(OidNames, "2.5.4.3", "CN");
			LockSignal.N(OidNames, "2.5.4.6", "C");
			LockSignal.N(OidNames, "2.5.4.7", "L");
			// The state-or-province OID is stored as "S"; ParseDn and FormatDnValues use S, while
			// NormalizeDn later rewrites S to ST.
			LockSignal.N(OidNames, "2.5.4.8", "S");
			LockSignal.N(OidNames, "2.5.4.9", "STREET");
			LockSignal.N(OidNames, "2.5.4.10", "O");
			LockSignal.N(OidNames, "2.5.4.11", "OU");
			LockSignal.N(OidNames, "2.5.4.12", "T");
			LockSignal.N(OidNames, "2.5.4.17", "PostalCode");
			LockSignal.N(OidNames, "2.5.4.4", "SN");
			LockSignal.N(OidNames, "2.5.4.42", "G");
			LockSignal.N(OidNames, "2.5.4.43", "I");
			LockSignal.N(OidNames, "0.9.2342.19200300.100.1.2.25", "DC");
			LockSignal.N(OidNames, "0.9.2342.19200300.100.1.1", "UID");
			LockSignal.N(OidNames, "2.5.4.5", "SERIALNUMBER");
		}	

		/// <summary>
		/// Tag 24 (ASN.1 GeneralizedTime) carries a four-digit year and is parsed against the exact
		/// formats listed; any other tag takes the two-digit-year path. A text whose first two
		/// digits are 50 or more goes to ParseDateString as written, while one starting 00 to 49
		/// gets "20" in front first, so a text starting "49" is read with a 2049 year.
		/// FormatAsn1Time writes the matching inverse.
		/// </summary>
		public static DateTime ParseAsn1Time(int tag, string text)
		{
			if ((tag == 24))
			{
				// Every precision from hours to milliseconds is accepted with a trailing Z;
				// without Z all but the two-digit fraction form are accepted, since ".ff" appears
				// only in a Z format.
				string[] formats = new string[] {"yyyyMMddHH", "yyyyMMddHHmm", "yyyyMMddHHmmss", "yyyyMMddHHmmss.fff", "yyyyMMddHHZ", "yyyyMMddHHmmZ", "yyyyMMddHHmmssZ", "yyyyMMddHHmmss.ffZ", "yyyyMMddHHmmss.fffZ"};
				return DateValue.ParseExactDate(text, formats, true);
			}
			// The century decision uses only the first two characters of text, taken with the
			// range 0 to 2.
			int year = StringUtil.O(StringUtil.iL(text, 0, 2));
			if ((year >= 50))
			{
				return DateValue.ParseDateString(text);
			}
			text = ("20" + text);
			return DateValue.ParseDateString(text);
		}
		
		/// <summary>
		/// Callers treat a null result as an OID without a short name; FormatDnValues checks for
		/// exactly that before substituting the name.
		/// </summary>
		public static string GetOidName( string oid)
		{
			return (string) LockSignal.e(KeyFormats.OidNames, oid);
		}
		
		public static RdnSequence ParseDn( string dn)
		{
			RdnSequence sequence = new RdnSequence();
			TextBuilder2 name = new TextBuilder2();
			TextBuilder2 value = new TextBuilder2();
			bool readingName = true;
			bool inQuotes = false;
			bool complete = false;
			// A pair is emitted only while a value is being read, so a name with no '=' after the
			// last comma adds nothing: "CN=a,O" yields just the CN pair.
			for (int i = 0; (i < dn.Length); i++)
			{
				char ch = dn[(int) i];
				if (readingName)
				{
					if ((ch == '='))
					{
						readingName = false;
					}
					else
					{
						if ((ch != ' '))
						{
							name.RY(ch);
						}
					}
				}
				else
				{
					// Inside quotes every character, commas included, goes into the value, and the
					// closing quote is kept too.
					if (inQuotes)
					{
						if ((ch == '"'))
						{
							inQuotes = false;
							value.RY(ch);
						}
						else
						{
							value.RY(ch);
						}
					}
					else
					{
						if ((ch == '"'))
						{
							inQuotes = true;
							value.RY(ch);
						}
						else
						{
							// An unquoted comma closes the pair and is added to neither builder;
							// the next characters start a new name.
							if ((ch == ','))
							{
								readingName = true;
								complete = true;
							}
							else
							{
								value.RY(ch);
							}
						}
					}
					// The last character also closes the pair, so the final value needs no
					// trailing comma: for "CN=a" the pair is emitted when 'a' is read.
					if ((i == (dn.Length - 1)))
					{
						complete = true;
					}
					if (complete)
					{
						AttributeTypeAndValue attribute = new AttributeTypeAndValue();
						// GetOidForName returns the name unchanged when no table entry matches, so
						// the attribute type may hold a string that is not a dotted OID.
						string oid = KeyFormats.GetOidForName(name.s());
						attribute.type.v = oid;
						// The string tag follows the OID: 22 for the OIDs listed in
						// GetDirectoryStringTag, 19 for all others, unknown names included.
						attribute.v.o = KeyFormats.GetDirectoryStringTag(oid);
						attribute.v.j = StringUtil.fa(value.s());
						RelativeDistinguishedName rdn = new RelativeDistinguishedName();
						rdn.A(attribute);
						sequence.A(rdn);
						complete = false;
						// Fresh builders clear both the name and the value before the next pair is
						// read.
						name = new TextBuilder2();
						value = new TextBuilder2();
					}
				}
			}
			RdnSequence result = sequence;
			return result;
		}
		
		/// <summary>
		/// Same as FormatDnValues with raw off, so attributes with unknown OIDs print their decoded
		/// value rather than the '#' form.
		/// </summary>
		public static string FormatDn( RdnSequence dn)
		{
			string text = KeyFormats.FormatDnValues(dn, false);
			return text;
		}
		
		/// <summary>
		/// Hands the encoded name to sequence.g and formats the resulting sequence; raw decides how
		/// attributes with unknown OIDs are printed.
		/// </summary>
		public static string FormatDnBytes( byte[] data, bool raw)
		{
			RdnSequence sequence = new RdnSequence();
			sequence.g(data);
			string text = KeyFormats.FormatDnValues(sequence, raw);
			return text;
		}
		
		public static string FormatDnValues( RdnSequence dn, bool raw)
		{
			AttributeList rdns = dn.S;
			string result = "";
			for (int i = 0; (i < rdns.p()); i++)
			{
				RelativeDistinguishedName rdn = (RelativeDistinguishedName)rdns.L(i);
				AttributeList attributes = rdn.S;
				for (int k = 0; (k < attributes.p()); k++)
				{
					AttributeTypeAndValue attribute = (AttributeTypeAndValue)attributes.L(k);
					string name = attribute.type.v;
					string value = "";
					bool known = false;
					if ((KeyFormats.GetOidName(name) != null))
					{
						name = KeyFormats.GetOidName(name);
						known = true;
					}
					// With raw set, only unknown OIDs switch to '#' followed by StringUtil.fT of
					// the attribute's encoded form; known OIDs are always printed as text.
					if ((!known && raw))
					{
						value = ("#" + StringUtil.fT(attribute.v.D().S));
					}
					else
					{
						// Tag 30 (BMPString) values are decoded as UTF-16BE; every other tag goes
						// through StringUtil.fn.
						if ((attribute.v.o == 30))
						{
							value = StringUtil.Mv(attribute.v.j, "UTF-16BE");
						}
						else
						{
							value = StringUtil.fn(attribute.v.j);
						}
					}
					// The quote test looks at either end, so a value that already begins or ends
					// with a double quote is left as it is even if it holds a comma.
					if (((value.IndexOf(",") >= 0) && (!value.StartsWith("\"") && !value.EndsWith("\""))))
					{
						value = ("\"" + value + "\"");
					}
					// The ", " separator is added only once result is non-empty, so the first pair
					// has none in front of it.
					result = (result + ((result.Length > 0) ? ", " : "") + name + "=" + value);
				}
			}
			string text = result;
			return text;
		}
		
		/// <summary>
		/// Reverse lookup by a linear scan over the table. The comparison is case-sensitive, so
		/// "cn" finds no entry and is returned unchanged as its own type.
		/// </summary>
		private static string GetOidForName( string name)
		{
			IEnumerator keys = LockSignal.s(KeyFormats.OidNames);
			while (keys.MoveNext())
			{
				string oid = (string) keys.Current;
				string shortName = (string) LockSignal.e(KeyFormats.OidNames, oid);
				if (name.Equals(shortName))
				{
					return oid;
				}
			}
			string result = name;
			return result;
		}
		
		/// <summary>
		/// Returns 22 (IA5String) for the four OIDs listed, among them the email and
		/// domain-component OIDs, and 19 (PrintableString) for everything else; ParseDn stores the
		/// result as the value's string tag.
		/// </summary>
		private static int GetDirectoryStringTag( string oid)
		{
			if ((oid.Equals("1.2.840.113549.1.9.1") || (oid.Equals("0.9.2342.19200300.100.1.2.25") || (oid.Equals("0.9.2342.19200300.100.1.3") || oid.Equals("1.2.840.113549.1.9.2")))))
			{
				return 22;
			}
			return 19;
		}
		
		/// <summary>
		/// Mirrors ParseAsn1Time: a year before 2050 gives the 13-character "yyMMddHHmmssZ" form,
		/// so 2049 starts with "49", and 2050 onward gives the 15-character four-digit form
		/// starting "2050". The time is formatted as passed, with Z appended and no conversion;
		/// CreateCertificate passes values based on UtcNow.
		/// </summary>
		public static string FormatAsn1Time( DateTime time)
		{
			string shortForm = (time.ToString("yyMMddHHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "Z");
			string longForm = (time.ToString("yyyyMMddHHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "Z");
			if ((time.Year < 2050))
			{
				return shortForm;
			}
			return longForm;
		}
		
		/// <summary>
		/// Returns the certificate's RSA key as a boxed RSAParameters, including private parts when
		/// the certificate has them, or null when neither part is kept.
		/// </summary>
		public static object GetRsaKeyObject( Certificate certificate)
		{
			object key = KeyFormats.BuildRsaKeyObject(certificate, false);
			return key;
		}
		
		/// <summary>
		/// Gathers the private part (skipped when publicOnly is set) and the public part of the
		/// certificate's key. When ExportPrivateKey() returns an empty array the public part is
		/// dropped, and when HasPrivateKey() is false the private part is dropped; if both are
		/// dropped, ToRsaParameters returns null.
		/// </summary>
		public static object BuildRsaKeyObject( Certificate certificate, bool publicOnly)
		{
			IRowMapper privateKey = publicOnly ? null : (IRowMapper)certificate.GetPrivateKey();
			IRowWriter publicKey = (IRowWriter)certificate.GetKeyPair();
			if ((certificate.ExportPrivateKey().Length <= 0))
			{
				publicKey = null;
			}
			if (!certificate.HasPrivateKey())
			{
				privateKey = null;
			}
			object key = KeyFormats.ToRsaParameters(privateKey, publicKey);
			return key;
		}
		
		/// <summary>
		/// Fills RSAParameters from whichever parts are present. The private key's modulus
		/// overwrites the public one. Exponent, P, Q, DP, DQ and InverseQ come from the private
		/// side only when it is an IRowBuffer; otherwise Exponent stays as the public side set it.
		/// Null on both sides gives null rather than an empty struct.
		/// </summary>
		public static object ToRsaParameters( IRowMapper privateKey, IRowWriter publicKey)
		{
			if (((privateKey == null) && (publicKey == null)))
			{
				return null;
			}
			System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters();
			if ((publicKey != null))
			{
				parameters.Modulus = KeyFormats.ToBytes(publicKey.vM());
				parameters.Exponent = KeyFormats.ToBytes(publicKey.NextRow());
			}
			if ((privateKey != null))
			{
				parameters.Modulus = KeyFormats.ToBytes(privateKey.vM());
				parameters.D = KeyFormats.ToBytes(privateKey.MapRow());
				if (privateKey is IRowBuffer)
				{
					IRowBuffer crtKey = (IRowBuffer)privateKey;
					parameters.Exponent = KeyFormats.ToBytes(crtKey.BeginRow());
					parameters.P = KeyFormats.ToBytes(crtKey.EndRow());
					parameters.Q = KeyFormats.ToBytes(crtKey.ReadHeader());
					parameters.DP = KeyFormats.ToBytes(crtKey.ReadFooter());
					parameters.DQ = KeyFormats.ToBytes(crtKey.Flush());
					parameters.InverseQ = KeyFormats.ToBytes(crtKey.ResetBuffer());
				}
			}
			return parameters;
		}
		
		/// <summary>
		/// Applies the same keep-or-drop rules as BuildRsaKeyObject to a DSA key, without a
		/// publicOnly switch, so the private part is kept whenever the certificate has one.
		/// </summary>
		public static object GetDsaKeyObject( Certificate certificate)
		{
			ISegmentSource privateKey = (ISegmentSource)certificate.GetPrivateKey();
			ICursorProvider publicKey = (ICursorProvider)certificate.GetKeyPair();
			if ((certificate.ExportPrivateKey().Length <= 0))
			{
				publicKey = null;
			}
			if (!certificate.HasPrivateKey())
			{
				privateKey = null;
			}
			object key = KeyFormats.ToDsaParameters(privateKey, publicKey);
			return key;
		}
		
		/// <summary>
		/// Y comes from the public side and X from the private side, while P, G and Q come from the
		/// domain of whichever side was read last, so the private key's domain wins when both are
		/// present.
		/// </summary>
		public static object ToDsaParameters( ISegmentSource privateKey, ICursorProvider publicKey)
		{
			if (((privateKey == null) && (publicKey == null)))
			{
				return null;
			}
			System.Security.Cryptography.DSAParameters parameters = new System.Security.Cryptography.DSAParameters();
			IFieldReader domain = null;
			if ((publicKey != null))
			{
				parameters.Y = KeyFormats.ToBytes(publicKey.GetCursor());
				domain = publicKey.vP();
			}
			if ((privateKey != null))
			{
				parameters.X = KeyFormats.ToBytes(privateKey.GetSegment());
				domain = privateKey.vP();
			}
			if ((domain != null))
			{
				parameters.P = KeyFormats.ToBytes(domain.ReadValue());
				parameters.G = KeyFormats.ToBytes(domain.SkipValue());
				parameters.Q = KeyFormats.ToBytes(domain.PeekValue());
			}
			object result = parameters;
			return result;
		}
		
		/// <summary>
		/// Applies the same keep-or-drop rules to an EC key, producing the AsymmetricKey used by
		/// VerifyCertificateSignature.
		/// </summary>
		public static object GetEcKeyObject( Certificate certificate)
		{
			IValueSource privateKey = (IValueSource)certificate.GetPrivateKey();
			IBlobSource publicKey = (IBlobSource)certificate.GetKeyPair();
			if ((certificate.ExportPrivateKey().Length <= 0))
			{
				publicKey = null;
			}
			if (!certificate.HasPrivateKey())
			{
				privateKey = null;
			}
			object key = KeyFormats.ToEcKey(privateKey, publicKey);
			return key;
		}
		
		/// <summary>
		/// Builds an AsymmetricKey holding the private scalar in N, the public coordinates in h and
		/// W, and the curve index in q. The curve is resolved before any value is converted,
		/// because each conversion takes EcCurveHelper.s(curve); when both sides are present, the
		/// private side's curve is kept. A domain that resolves to -1 throws code 280 instead of
		/// leaving q unset.
		/// </summary>
		public static object ToEcKey( IValueSource privateKey, IBlobSource publicKey)
		{
			if (((privateKey == null) && (publicKey == null)))
			{
				return null;
			}
			AsymmetricKey key = new AsymmetricKey();
			EcDomainParameters2 domain = null;
			int curve = -1;
			if ((privateKey != null))
			{
				domain = privateKey.vb();
				curve = EcKey.GetCurveSize(domain);
				key.N = AsymmetricKey.x(KeyFormats.ToBytes(privateKey.ReadSegment()), EcCurveHelper.s(curve));
			}
			if ((publicKey != null))
			{
				domain = publicKey.vb();
				if ((curve == -1))
				{
					curve = EcKey.GetCurveSize(domain);
				}
				key.h = AsymmetricKey.x(KeyFormats.ToBytes(publicKey.GetBlob().X()), EcCurveHelper.s(curve));
				key.W = AsymmetricKey.x(KeyFormats.ToBytes(publicKey.GetBlob().Y()), EcCurveHelper.s(curve));
			}
			// domain is non-null whenever either side was read, which the opening null check
			// guarantees, so the -1 test is what catches an unsupported curve.
			if ((domain != null))
			{
				if ((curve == -1))
				{
					throw new TlsException(280, "Error decoding key: unsupported EC curve.");
				}
				key.q = curve;
			}
			object result = key;
			return result;
		}
		
		public static object GetEdKeyObject( Certificate certificate)
		{
			EdDsaPrivateKeyData privateKey = (EdDsaPrivateKeyData)certificate.GetPrivateKey();
			EdDsaPublicKeyData publicKey = (EdDsaPublicKeyData)certificate.GetKeyPair();
			if ((certificate.ExportPrivateKey().Length <= 0))
			{
				publicKey = null;
			}
			if (!certificate.HasPrivateKey())
			{
				privateKey = null;
			}
			object key = KeyFormats.ToEdKey(privateKey, publicKey);
			return key;
		}
		
		/// <summary>
		/// EdDSA counterpart of ToEcKey: private bytes go to C, public bytes to B and the curve id
		/// to q, with the private side's curve taking precedence and -1 rejected with code 280.
		/// </summary>
		public static object ToEdKey( EdDsaPrivateKeyData privateKey, EdDsaPublicKeyData publicKey)
		{
			if (((privateKey == null) && (publicKey == null)))
			{
				return null;
			}
			AsymmetricKey key = new AsymmetricKey();
			EdCurve edCurve = null;
			int curve = -1;
			if ((privateKey != null))
			{
				edCurve = privateKey.GetCurve();
				curve = edCurve.GetCurveId();
				key.C = privateKey.GetPrivateBytes();
			}
			if ((publicKey != null))
			{
				edCurve = publicKey.GetCurve();
				if ((curve == -1))
				{
					curve = edCurve.GetCurveId();
				}
				key.B = publicKey.GetPublicBytes();
			}
			if ((edCurve != null))
			{
				if ((curve == -1))
				{
					throw new TlsException(280, "Error decoding key: unsupported EdDSA curve.");
				}
				key.q = curve;
			}
			object result = key;
			return result;
		}
		
		/// <summary>
		/// Pads or trims every DSA value to the lengths the key size implies. keyBits takes P's bit
		/// length plus 8 and rounds down to a multiple of 64: a 129-byte P with a leading zero
		/// gives (1032 + 8) / 64 * 64 = 1024, and a 128-byte P gives (1024 + 8) / 64 * 64 = 1024,
		/// so Y, G and P all become 128 bytes.
		/// </summary>
		public static void NormalizeDsaParameters( ref System.Security.Cryptography.DSAParameters parameters)
		{
			int keyBits = (((((parameters.P.Length * 8) + 8) / 64) * 64));
			parameters.Y = KeyFormats.PadToLength((keyBits / 8), parameters.Y);
			parameters.G = KeyFormats.PadToLength((keyBits / 8), parameters.G);
			parameters.P = KeyFormats.PadToLength((keyBits / 8), parameters.P);
			// Q and X length follows keyBits: 160 bits below 2048, 256 bits from 3072 up, and in
			// between 256 bits only when Q already holds 31 to 33 bytes, else 224. A 2048-bit key
			// with a 32-byte Q keeps 32 bytes; with a 28-byte Q it gets 28.
			int subgroupBits;
			if ((keyBits < 2048))
			{
				subgroupBits = 160;
			}
			else
			{
				if ((keyBits < 3072))
				{
					if (((parameters.Q.Length <= 33) && (parameters.Q.Length >= 31)))
					{
						subgroupBits = 256;
					}
					else
					{
						subgroupBits = 224;
					}
				}
				else
				{
					subgroupBits = 256;
				}
			}
			parameters.Q = KeyFormats.PadToLength((subgroupBits / 8), parameters.Q);
			parameters.X = KeyFormats.PadToLength((subgroupBits / 8), parameters.X);
		}
		
		/// <summary>
		/// Rounds the modulus length to the nearest multiple of 8 bytes, rounding up from a
		/// remainder of 4: a 129-byte modulus with a leading zero gives 128 bytes and keyBits 1024,
		/// and a 127-byte one gives 120 + 8 = 128 bytes. Modulus and D are set to keyBits/8 bytes
		/// and the CRT values to keyBits/16; Exponent is left as it is. Without a modulus nothing
		/// changes.
		/// </summary>
		public static void NormalizeRsaParameters( ref System.Security.Cryptography.RSAParameters parameters)
		{
			if ((parameters.Modulus == null))
			{
				return;
			}
			int keyBits = ((parameters.Modulus.Length - (parameters.Modulus.Length % 8) + (((parameters.Modulus.Length % 8) < 4) ? 0 : 8)) * 8);
			parameters.Modulus = KeyFormats.PadToLength((keyBits / 8), parameters.Modulus);
			parameters.D = KeyFormats.PadToLength((keyBits / 8), parameters.D);
			parameters.P = KeyFormats.PadToLength((keyBits / 16), parameters.P);
			parameters.Q = KeyFormats.PadToLength((keyBits / 16), parameters.Q);
			parameters.DQ = KeyFormats.PadToLength((keyBits / 16), parameters.DQ);
			parameters.InverseQ = KeyFormats.PadToLength((keyBits / 16), parameters.InverseQ);
			parameters.DP = KeyFormats.PadToLength((keyBits / 16), parameters.DP);
		}
		
		/// <summary>
		/// Sets data to exactly length bytes at the front: a shorter array is copied at destination
		/// offset difference, so {1,2,3} to length 4 lands at index 1 behind a zero byte, and a
		/// longer one is copied from source offset -difference, so {0,5,6} to length 2 skips the
		/// first byte. Null stays null, and an array already of that length is returned as the same
		/// instance rather than a copy.
		/// </summary>
		public static byte[] PadToLength( int length, byte[] data)
		{
			int difference;
			byte[] padded;
			if ((data == null))
			{
				padded = null;
			}
			else
			{
				difference = (length - data.Length);
				if ((difference != 0))
				{
					padded = new byte[(data.Length + difference)];
					if ((difference > 0))
					{
						ArrayHelper.y(data, 0, padded, difference, data.Length);
					}
					else
					{
						ArrayHelper.y(data, -difference, padded, 0, padded.Length);
					}
					byte[] result = padded;
					return result;
				}
				else
				{
					return data;
				}
			}
			return padded;
		}
		
		/// <summary>
		/// Null-tolerant conversion through O(), so missing key components stay null in the
		/// parameter structs instead of throwing.
		/// </summary>
		private static byte[] ToBytes( FactorFormatter value)
		{
			byte[] bytes;
			if ((value == null))
			{
				bytes = null;
			}
			else
			{
				bytes = value.O();
			}
			return bytes;
		}
		
		/// <summary>
		/// Reads a whole file into an array sized up front from file.N() and fails if fewer bytes
		/// arrive. Failing to open maps to code 303, and a read failure or short read maps to 305;
		/// an IOException while closing is ignored so the read result or error stands.
		/// </summary>
		public static byte[] ReadAllBytes( string path)
		{
			FileContentStream stream = null;
			try
			{
				stream = new FileContentStream(path);
			}
			catch (System.IO.IOException)
			{
				string message = ("Could not open file (" + path + ").");
				throw new TlsException(303, message);
			}
			PathHelper file = new PathHelper(path);
			byte[] buffer = new byte[((int) file.N())];
			int count = 0;
			int total = 0;
			try
			{
				// Each read asks only for the space still free, starting at offset total, and the
				// loop stops once the stream returns no bytes or the buffer is full.
				while (((count = stream.nl(buffer, total, (buffer.Length - total))) > 0) && (total < buffer.Length))
				{
					total = (total + count);
				}
			}
			catch (System.IO.IOException)
			{
				throw new TlsException(305, ("Could not read file contents (" + path + ")."));
			}
			finally
			{
				try
				{
					stream.kk();
				}
				catch (System.IO.IOException)
				{
				}
			}
			// Fewer bytes than the buffer size is reported as an error rather than returned as a
			// shorter array.
			if ((total < buffer.Length))
			{
				string message = ("Could not read file contents: reached unexpected EOF (" + path + ").");
				throw new TlsException(305, message);
			}
			byte[] result = buffer;
			return result;
		}
		
		/// <summary>
		/// Hashes data with the algorithm that HashAlgorithm.Create resolves from the given name
		/// and formats the digest through StringUtil.V(8, …) and StringUtil.fn. Null or empty data
		/// returns "" before any hashing. An unknown name makes Create return null, and that
		/// exception, like any other failure, is caught, so the copy of
		/// SynchronizedComponent.EmptyBytes is formatted instead.
		/// </summary>
		public static string ComputeHashHex( string algorithm, byte[] data)
		{
			if ((((data == null) || (data.Length == 0))))
			{
				return "";
			}
			byte[] hash = (byte[]) SynchronizedComponent.EmptyBytes.Clone();
			try
			{
				System.Security.Cryptography.HashAlgorithm hasher = System.Security.Cryptography.HashAlgorithm.Create(algorithm);
				hash = hasher.ComputeHash(data);
			}
			catch (Exception )
			{
			}
			return StringUtil.fn(StringUtil.V(8, hash, 0, hash.Length));
		}
		
		/// <summary>
		/// When data, read as text through StringUtil.fL, matches the PEM pattern, group 9, the
		/// base64 body, is passed through StringUtil.fR and EnsurePositiveInteger; otherwise data
		/// is returned as given, so input that is not PEM text passes through unchanged.
		/// </summary>
		protected internal static byte[] UnwrapPrivateKey( byte[] data)
		{
			RegexMatcher match = KeyFormats.PemKeyRegex.Match(StringUtil.fL(data));
			if ((!match.HasMatch()))
			{
				return data;
			}
			byte[] decoded = KeyFormats.EnsurePositiveInteger(StringUtil.fR(match.GroupValue(9)));
			return decoded;
		}
		
		/// <summary>
		/// Leaves data as it is when StringUtil.fK accepts it and otherwise replaces it with
		/// StringUtil.J(1, data); UnwrapPrivateKey and ImportPuttyKey send their decoded blobs
		/// through here.
		/// </summary>
		public static byte[] EnsurePositiveInteger( byte[] data)
		{
			if ((!StringUtil.fK(data)))
			{
				data = StringUtil.J(1, data);
			}
			byte[] result = data;
			return result;
		}
		
		/// <summary>
		/// Shorthand for DecryptWithPassword with the deriver's default hash, zero iterations and
		/// no explicit IV.
		/// </summary>
		public static byte[] DecryptPrivateKey( byte[] data, string password, string algorithm, byte[] iv, bool deriveIv)
		{
			byte[] result = KeyFormats.DecryptWithPassword(data, password, algorithm, iv, deriveIv, null, 0, null);
			return result;
		}
		
		/// <summary>
		/// Decrypts password-protected key data; a null algorithm or one that StringUtil.MF equates
		/// with "none" returns data untouched. The key length follows the cipher name (24 bytes for
		/// the three 3DES names, 16 for AES-128-CBC, 32 for AES-256-CBC) and is filled by
		/// PasswordKeyDeriver from password, salt and iterations; any other name throws 271.
		/// Padding is None, so data must be a whole number of cipher blocks and any padding bytes
		/// remain in the result.
		/// </summary>
		public static byte[] DecryptWithPassword( byte[] data, string password, string algorithm, byte[] iv, bool deriveIv, string hashName, int iterations, byte[] explicitIv)
		{
			if (((algorithm != null) && (!(StringUtil.MF(algorithm, "none")))))
			{
				System.Security.Cryptography.SymmetricAlgorithm cipher = (System.Security.Cryptography.SymmetricAlgorithm) null;
				byte[] key = null;
				byte[] derivedIv = null;
				string cipherName = "";
				int keyLength = 0;
				if (((algorithm.Equals("DES-EDE3-CBC") || (algorithm.Equals("3des-cbc") || algorithm.Equals("DES-EDE3-CFB")))))
				{
					cipherName = "3des";
					keyLength = 24;
				}
				else
				{
					if ((StringUtil.MF(algorithm, "AES-128-CBC")))
					{
						cipherName = "aes";
						keyLength = 16;
					}
					else
					{
						if ((StringUtil.MF(algorithm, "AES-256-CBC")))
						{
							cipherName = "aes";
							keyLength = 32;
						}
						else
						{
							string message = ("Cannot open certificate store: unknown algorithm identifer \"" + algorithm + "\".");
							throw new TlsException(271, message);
						}
					}
				}
				key = new byte[keyLength];
				// With deriveIv the deriver also fills an 8-byte IV, which replaces iv as the
				// cipher IV; 8 bytes matches the 3DES block size.
				if (deriveIv)
				{
					derivedIv = new byte[8];
				}
				try
				{
					cipher = CryptoUtil.CreateSymmetricAlgorithm(cipherName);
				}
				catch (Exception ex)
				{
					throw new TlsException(271, TlsException.V(ex));
				}
				// Only names ending in CFB, here DES-EDE3-CFB, run in CFB mode; all others use
				// CBC.
				CryptoUtil.SetMode(cipher, ((algorithm.EndsWith("CFB")) ? System.Security.Cryptography.CipherMode.CFB : System.Security.Cryptography.CipherMode.CBC));
				CryptoUtil.SetPadding(cipher, System.Security.Cryptography.PaddingMode.None);
				try
				{
					PasswordKeyDeriver deriver = new PasswordKeyDeriver();
					// hashName, when given, overrides the deriver's default hash;
					// DecryptPrivateKey passes null and keeps the default.
					if ((hashName != null))
					{
						deriver.N(hashName);
					}
					deriver.h(password);
					// At most the first 8 bytes of iv serve as salt: a 16-byte AES IV contributes
					// bytes 0 to 7 to the salt, while all 16 bytes are still used as the cipher
					// IV.
					if (((iv != null) && (iv.Length > 8)))
					{
						deriver.W(StringUtil.L(iv, 0, 8));
					}
					else
					{
						deriver.W(iv);
					}
					deriver.t(iterations, key, derivedIv, deriveIv);
					byte[] cipherIv = deriveIv ? derivedIv : iv;
					// A non-empty explicitIv overrides both the given and the derived IV.
					if (((explicitIv != null) && (explicitIv.Length > 0)))
					{
						cipherIv = explicitIv;
					}
					lock(KeyFormats.SyncLock)
					{
						System.Security.Cryptography.ICryptoTransform decryptor = cipher.CreateDecryptor(key, cipherIv);
						data = decryptor.TransformFinalBlock(data, 0, data.Length);
					}
				}
				catch (Exception ex)
				{
					// Any failure in derivation or decryption, such as a data length that is not a
					// block multiple under PaddingMode.None, is rethrown as 271 with the inner
					// message and exception attached.
					string message = ("Cannot open certificate store: could not decrypt data (" + TlsException.V(ex) + ").");
					throw new TlsException(ex, 271, message);
				}
			}
			byte[] result = data;
			return result;
		}
		
		/// <summary>
		/// Decrypts the private blob of a PPK key file: only "aes256-cbc", compared after
		/// lower-casing, is supported, null or "none" passes data through, and any other name
		/// throws 271. The 32-byte key comes from two SHA1 digests of a 4-byte big-endian counter
		/// (0, then 1) followed by the password bytes, 20 bytes from the first and 12 from the
		/// second; the IV is 16 zero bytes and padding is None.
		/// </summary>
		public static byte[] DecryptPkcs8Key( byte[] data, string password, string algorithm)
		{
			if (((algorithm != null) && (!(StringUtil.MF(algorithm, "none")))))
			{
				algorithm = algorithm.ToLower();
				System.Security.Cryptography.SymmetricAlgorithm cipher = null;
				if ((algorithm.Equals("aes256-cbc")))
				{
					try
					{
						cipher = CryptoUtil.CreateSymmetricAlgorithm("aes");
					}
					catch (Exception ex)
					{
						throw new TlsException(271, TlsException.V(ex));
					}
					CryptoUtil.SetMode(cipher, System.Security.Cryptography.CipherMode.CBC);
					CryptoUtil.SetPadding(cipher, System.Security.Cryptography.PaddingMode.None);
					try
					{
						// ImportPuttyKey converts the password with the same StringUtil.fB call
						// when it builds its MAC key, so both sides hash identical bytes.
						byte[] passwordBytes = StringUtil.fB(password);
						byte[] key = new byte[32];
						System.Security.Cryptography.HashAlgorithm hash = CryptoUtil.CreateHashAlgorithm("SHA1");
						// TransformBlock copies its 4 input bytes into key as output, and the
						// later LockSignal.g call covering offsets 0 to 20 targets that same
						// range.
						hash.TransformBlock(new byte[4], 0, 4, key, 0);
						hash.TransformFinalBlock(passwordBytes, 0, passwordBytes.Length);
						LockSignal.g(CryptoUtil.GetHash(hash), 0, key, 0, 20);
						// Initialize resets the hash so the second digest does not include the
						// first counter and password.
						hash.Initialize();
						// Counter 1 in big-endian form; its TransformBlock output lands at offset
						// 20, the start of the range the second LockSignal.g call covers for 12
						// bytes.
						hash.TransformBlock(new byte[]{0, 0, 0, 1}, 0, 4, key, 20);
						hash.TransformFinalBlock(passwordBytes, 0, passwordBytes.Length);
						LockSignal.g(CryptoUtil.GetHash(hash), 0, key, 20, 12);
						lock(KeyFormats.SyncLock)
						{
							System.Security.Cryptography.ICryptoTransform decryptor = cipher.CreateDecryptor(key, new byte[16]);
							data = decryptor.TransformFinalBlock(data, 0, data.Length);
						}
					}
					catch (Exception ex)
					{
						string message = ("Cannot open certificate store: could not decrypt data (" + TlsException.V(ex) + ").");
						throw new TlsException(ex, 271, message);
					}
				}
				else
				{
					string message = ("Cannot open certificate store: unknown algorithm identifer \"" + algorithm + "\".");
					throw new TlsException(271, message);
				}
			}
			byte[] result = data;
			return result;
		}
		
		/// <summary>
		/// Builds a PKCS#8 structure for an RSA key: an inner record with version 0 and n, e, d, p,
		/// q, dp, dq and qinv in that order, whose L() result becomes the data field, under the RSA
		/// OID 1.2.840.113549.1.1.1. Each number goes through ToUnsignedInteger, so a value with
		/// its top bit set gains a leading zero byte.
		/// </summary>
		private static EncryptedPrivateKey BuildRsaPrivateKeyInfo( System.Security.Cryptography.RSAParameters parameters)
		{
			hjM key = new hjM();
			key.J.q = 0;
			key.F.j = KeyFormats.ToUnsignedInteger(parameters.Modulus);
			key.Q.j = KeyFormats.ToUnsignedInteger(parameters.Exponent);
			key.egn.j = KeyFormats.ToUnsignedInteger(parameters.D);
			key.E.j = KeyFormats.ToUnsignedInteger(parameters.P);
			key.B.j = KeyFormats.ToUnsignedInteger(parameters.Q);
			key.X.j = KeyFormats.ToUnsignedInteger(parameters.DP);
			key.t.j = KeyFormats.ToUnsignedInteger(parameters.DQ);
			key.d.j = KeyFormats.ToUnsignedInteger(parameters.InverseQ);
			key.i.J = false;
			EncryptedPrivateKey info = new EncryptedPrivateKey();
			info.version.q = 0;
			info.algorithm.x.v = "1.2.840.113549.1.1.1";
			info.data.j = key.L();
			info.attributes.J = true;
			EncryptedPrivateKey result = info;
			return result;
		}
		
		/// <summary>
		/// DSA counterpart: G, P and Q become the algorithm parameters under the DSA OID, and X
		/// alone, as an unsigned integer, is the key data.
		/// </summary>
		private static EncryptedPrivateKey BuildDsaPrivateKeyInfo( System.Security.Cryptography.DSAParameters parameters)
		{
			hjQ domain = new hjQ();
			domain.d.j = KeyFormats.ToUnsignedInteger(parameters.G);
			domain.s.j = KeyFormats.ToUnsignedInteger(parameters.P);
			domain.V.j = KeyFormats.ToUnsignedInteger(parameters.Q);
			hjr privateValue = new hjr();
			privateValue.j = KeyFormats.ToUnsignedInteger(parameters.X);
			EncryptedPrivateKey info = new EncryptedPrivateKey();
			info.version.q = 0;
			info.algorithm.x.v = "1.2.840.10040.4.1";
			info.algorithm.P = domain;
			info.data.j = privateValue.L();
			info.attributes.J = true;
			EncryptedPrivateKey result = info;
			return result;
		}
		
		/// <summary>
		/// When EcCurveHelper.PA(key) holds, C and B are written with EdDsaPrivateKeyWriter under
		/// the curve's own OID from EdDsaKey.GetCurveOid(key.q), with the parameters field switched
		/// off; otherwise the whole key goes through EcPublicKeyWriter under 1.2.840.10045.2.1,
		/// with the curve OID from EcCurveHelper.A(key.q) as parameters.
		/// </summary>
		private static EncryptedPrivateKey BuildEcPrivateKeyInfo( AsymmetricKey key)
		{
			EncryptedPrivateKey info = new EncryptedPrivateKey();
			info.version.q = 0;
			if ((EcCurveHelper.PA(key)))
			{
				string curveOid = EdDsaKey.GetCurveOid(key.q);
				EdDsaPrivateKeyWriter edWriter = new EdDsaPrivateKeyWriter();
				edWriter.e = curveOid;
				edWriter.E = key.C;
				edWriter.j = key.B;
				info.data.j = edWriter.L();
				info.algorithm.x.v = curveOid;
				info.algorithm.P.J = false;
				info.attributes.J = true;
			}
			else
			{
				EcPublicKeyWriter ecWriter = new EcPublicKeyWriter();
				ecWriter.U = key;
				info.data.j = ecWriter.L();
				hkP curve = new hkP();
				curve.v = EcCurveHelper.A(key.q);
				info.algorithm.x.v = "1.2.840.10045.2.1";
				info.algorithm.P = curve;
				info.attributes.J = true;
			}
			EncryptedPrivateKey result = info;
			return result;
		}
		
		/// <summary>
		/// Creates a key pair, a certificate for it and a PKCS#12 blob holding both, protected by
		/// password. When StringUtil.fY(keyAlgorithm) holds, the key type follows the issuer's key
		/// algorithm, then options.Name(), defaulting to RSA; otherwise keyAlgorithm names it
		/// directly. The key bag is encrypted with the 3DES PBE OID in one content entry, the
		/// certificate and any issuer chain with the RC2 PBE OID in a second, and an HMAC-SHA1 over
		/// both, with its own salt, completes the structure.
		/// </summary>
		public static byte[] ExportEncryptedPkcs8( string subject, int serialNumber, string password, int validFrom, int validDays, Certificate issuer, EncryptionOptions options, AttributeList extensions, int keySize, string signatureAlgorithm, string keyAlgorithm)
		{
			string keyOid;
			int curve = -1;
			object keyParameters = null;
			System.Security.Cryptography.AsymmetricAlgorithm algorithm = null;
			// EC chosen from the issuer or options always means curve 0 (P-256) and EdDSA always
			// curve 3 (Ed25519); only an explicit keyAlgorithm can select P-384, P-521 or Ed448.
			if (StringUtil.fY(keyAlgorithm))
			{
				keyOid = "1.2.840.113549.1.1.1";
				// The issuer is checked before options, so an issuer whose GetKeyAlgorithmOid()
				// returns X957_DSA yields a DSA key even when options names EC.
				if (((issuer != null) && issuer.GetKeyAlgorithmOid().Equals("X957_DSA")))
				{
					keyOid = "1.2.840.10040.4.1";
				}
				else
				{
					if (((issuer != null) && issuer.GetKeyAlgorithmOid().Equals("IdEcPublicKey")))
					{
						keyOid = "1.2.840.10045.4.3.2";
						curve = 0;
					}
					else
					{
						if (((issuer != null) && issuer.GetKeyAlgorithmOid().Equals("EdDSA")))
						{
							keyOid = "1.3.101.112";
							curve = 3;
						}
						else
						{
							if (((options != null) && options.Name().Equals("X957_DSA")))
							{
								keyOid = "1.2.840.10040.4.1";
							}
							else
							{
								if (((options != null) && options.Name().Equals("IdEcPublicKey")))
								{
									keyOid = "1.2.840.10045.4.3.2";
									curve = 0;
								}
								else
								{
									if (((options != null) && options.Name().Equals("EdDSA")))
									{
										keyOid = "1.3.101.112";
										curve = 3;
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// Explicit names map to OIDs and curve indices: RSA, DSA, ECDSA_P256 (0),
				// ECDSA_P384 (1), ECDSA_P521 (2), Ed25519 (3) and Ed448 (4); any other name throws
				// CryptographicException before a key is made.
				if (StringUtil.MF(keyAlgorithm, "RSA"))
				{
					keyOid = "1.2.840.113549.1.1.1";
				}
				else
				{
					if (StringUtil.MF(keyAlgorithm, "DSA"))
					{
						keyOid = "1.2.840.10040.4.1";
					}
					else
					{
						if (StringUtil.MF(keyAlgorithm, "ECDSA_P256"))
						{
							keyOid = "1.2.840.10045.4.3.2";
							curve = 0;
						}
						else
						{
							if (StringUtil.MF(keyAlgorithm, "ECDSA_P384"))
							{
								keyOid = "1.2.840.10045.4.3.3";
								curve = 1;
							}
							else
							{
								if (StringUtil.MF(keyAlgorithm, "ECDSA_P521"))
								{
									keyOid = "1.2.840.10045.4.3.4";
									curve = 2;
								}
								else
								{
									if (StringUtil.MF(keyAlgorithm, "Ed25519"))
									{
										keyOid = "1.3.101.112";
										curve = 3;
									}
									else 
									{
										if (StringUtil.MF(keyAlgorithm, "Ed448"))
										{
											keyOid = "1.3.101.113";
											curve = 4;
										}
										else 
										{
											throw new System.Security.Cryptography.CryptographicException("Unsupported public key algorithm.");
										}
									}
								}
							}
						}
					}
				}
			}
			EncryptedPrivateKey privateKeyInfo = null;
			// keySize is applied only to RSA and DSA; EC and EdDSA key sizes follow from the curve
			// index.
			if ((keyOid.Equals("1.2.840.113549.1.1.1")))
			{
				algorithm = CryptoUtil.CreateAsymmetricAlgorithm("RSA");
				CryptoUtil.SetAsymmetricKeySize(algorithm, keySize);
				System.Security.Cryptography.RSAParameters rsaParameters = (System.Security.Cryptography.RSAParameters)CryptoUtil.ExportParameters2(algorithm, true);
				privateKeyInfo = KeyFormats.BuildRsaPrivateKeyInfo(rsaParameters);
				keyParameters = rsaParameters;
			}
			else
			{
				if ((keyOid.Equals("1.2.840.10040.4.1")))
				{
					algorithm = CryptoUtil.CreateAsymmetricAlgorithm("DSA");
					CryptoUtil.SetAsymmetricKeySize(algorithm, keySize);
					System.Security.Cryptography.DSAParameters dsaParameters = (System.Security.Cryptography.DSAParameters)CryptoUtil.ExportParameters2(algorithm, true);
					privateKeyInfo = KeyFormats.BuildDsaPrivateKeyInfo(dsaParameters);
					keyParameters = dsaParameters;
				}
				else
				{
					// Every OID other than RSA and DSA, the two EdDSA OIDs included, creates the
					// ECDSA algorithm object and passes the curve index to its B method;
					// BuildEcPrivateKeyInfo then chooses the EdDSA or EC writer from the exported
					// key.
					algorithm = CryptoUtil.CreateAsymmetricAlgorithm("ECDSA");
					((EcCurveHelper)algorithm).B(curve);
					AsymmetricKey ecKey = (AsymmetricKey)CryptoUtil.ExportParameters2(algorithm, true);
					privateKeyInfo = KeyFormats.BuildEcPrivateKeyInfo(ecKey);
					keyParameters = ecKey;
				}
			}
			// One 8-byte salt and 2000 iterations serve the key bag; pbeParameters and the same
			// salt array are reused for the certificate section further down.
			AlgorithmParameters pbeParameters = new AlgorithmParameters();
			byte[] salt = CryptoUtil.GenerateRandomBytes(8);
			CryptoUtil.FillRandom(salt);
			pbeParameters.algorithm.j = salt;
			pbeParameters.parameters.q = 2000;
			KeyBag keyBag = new KeyBag();
			keyBag.n.x.v = "1.2.840.113549.1.12.1.3";
			keyBag.n.P = pbeParameters;
			// The key info is encrypted under the 3DES PBE OID, a 192-bit key in EncryptPbe, with
			// the salt and iteration count already stored in pbeParameters, so the recorded
			// parameters match those used.
			keyBag.u.j = KeyFormats.EncryptPbe(privateKeyInfo.L(), "1.2.840.113549.1.12.1.3", pbeParameters.algorithm.j, pbeParameters.parameters.q, password);
			// The same localKeyId attribute object is attached to the key bag and to the leaf
			// certificate bag, which links the two; chain certificates are added without it.
			Pkcs12Attribute localKeyId = new Pkcs12Attribute();
			localKeyId.O.v = "1.2.840.113549.1.9.21";
			hUS keyIdValue = new hUS();
			keyIdValue.j = StringUtil.fp(16777216);
			localKeyId.i.A(keyIdValue);
			Pkcs12Attribute friendlyName = new Pkcs12Attribute();
			friendlyName.O.v = "1.2.840.113549.1.9.20";
			string nameText = "";
			// The friendly name is an 18-character string of random digits, stored with tag 30 as
			// UTF-16BE, the same tag and encoding FormatDnValues decodes.
			System.Random random = new System.Random();
			for (int i = 0; (i < 18); i++)
			{
				nameText = (nameText + random.Next(0, 9));
			}
			hkB nameValue = new hkB();
			nameValue.U(30);
			nameValue.j = StringUtil.MJ(nameText, "UTF-16BE");
			friendlyName.i.A(nameValue);
			SafeBag keySafeBag = new SafeBag();
			keySafeBag.bagType.v = "1.2.840.113549.1.12.10.1.2";
			keySafeBag.bagValue.U = keyBag;
			keySafeBag.attributes.A(localKeyId);
			keySafeBag.attributes.A(friendlyName);
			SafeContents keyContents = new SafeContents();
			keyContents.A(keySafeBag);
			hNd keyData = new hNd();
			// keyContents.L() is taken here, before the shared salt array is refilled for the
			// certificate section; keyBag refers to the same pbeParameters and salt, so this value
			// has to be produced before that refill.
			keyData.j = keyContents.L();
			CmsDecoder keyContentInfo = new CmsDecoder();
			keyContentInfo.b.v = "1.2.840.113549.1.7.1";
			keyContentInfo.S.U = keyData;
			// The certificate is built from the generated key's exported parameters, so with no
			// issuer the generated private key signs its own certificate.
			hNz certificate = KeyFormats.CreateCertificate(keyParameters, subject, serialNumber, validFrom, validDays, issuer, extensions, signatureAlgorithm);
			CertBagValue certValue = new CertBagValue();
			certValue.j = certificate.L();
			SafeContents certContents = new SafeContents();
			KeyFormats.AddCertBag(certContents, localKeyId, certValue);
			// Chain certificates from issuer.GetStoreChain() follow the leaf, each without a key
			// id; IsValid() supplies the bytes stored for each one.
			if ((issuer != null))
			{
				Certificate[] chain = issuer.GetStoreChain();
				for (int i = 0; (i < chain.Length); i++)
				{
					CertBagValue chainValue = new CertBagValue();
					chainValue.j = chain[(int) i].IsValid();
					KeyFormats.AddCertBag(certContents, null, chainValue);
				}
			}
			// Refilling the shared salt gives the certificate section a salt separate from the one
			// recorded for the key bag.
			CryptoUtil.FillRandom(salt);
			pbeParameters.algorithm.j = salt;
			hdj encryptedData = new hdj();
			encryptedData.d.q = 0;
			encryptedData.D.B.v = "1.2.840.113549.1.7.1";
			// The certificate SafeContents is encrypted under the RC2 PBE OID, which EncryptPbe
			// maps to a 40-bit key; this call fails in FIPS compliance mode.
			encryptedData.D.m.x.v = "1.2.840.113549.1.12.1.6";
			encryptedData.D.m.P = pbeParameters;
			encryptedData.D.p.j = KeyFormats.EncryptPbe(certContents.L(), "1.2.840.113549.1.12.1.6", pbeParameters.algorithm.j, pbeParameters.parameters.q, password);
			CmsDecoder certContentInfo = new CmsDecoder();
			certContentInfo.b.v = "1.2.840.113549.1.7.6";
			certContentInfo.S.U = encryptedData;
			ContentInfoSequence contents = new ContentInfoSequence();
			contents.A(keyContentInfo);
			contents.A(certContentInfo);
			// The MAC names the SHA-1 digest OID 1.3.14.3.2.26 and gets its own fresh 20-byte
			// salt; ComputeMac keys HMAC-SHA1 from password and that salt and covers the encoded
			// sequence of both content entries.
			EncryptedDataContent macData = new EncryptedDataContent();
			macData.algorithm.d.x.v = "1.3.14.3.2.26";
			macData.algorithm.d.P.c(false);
			salt = new byte[20];
			CryptoUtil.FillRandom(salt);
			macData.parameters.j = salt;
			macData.algorithm.v.j = KeyFormats.ComputeMac(contents.L(), salt, password);
			macData.salt.c(false);
			AuthenticatedSafe pfx = new AuthenticatedSafe();
			// Version 3 is the PKCS#12 PFX version; the outer content is plain data wrapping the
			// same encoded sequence the MAC was computed over.
			pfx.version.q = 3;
			pfx.contentInfo.b.v = "1.2.840.113549.1.7.1";
			pfx.contentInfo.S.U = new hUS(contents.L());
			pfx.encryptedData = macData;
			byte[] result = pfx.L();
			return result;
		}
		
		/// <summary>
		/// Builds and signs an X.509 v3 certificate for the key in keyParameters, whose runtime
		/// type picks the algorithm: RSAParameters, DSAParameters, or an AsymmetricKey with q 3
		/// (Ed25519), 4 (Ed448) or otherwise an EC curve index. The issuer name is parsed from
		/// subject when issuer is null and from issuer.GetKeyAlgorithm() otherwise. An RSA or DSA
		/// issuer signs with its own key; with no issuer, keyParameters signs itself; EC and EdDSA
		/// issuers throw.
		/// </summary>
		public static hNz CreateCertificate( object keyParameters, string subject, int serialNumber, int validFrom, int validDays, Certificate issuer, AttributeList extensions, string signatureAlgorithm)
		{
			string keyOid = "1.2.840.113549.1.1.1";
			// signatureAlgorithm is used only for RSA keys; DSA, EC and EdDSA replace signatureOid
			// below, EC deriving it from the curve, so curve 1 gives 1.2.840.10045.4.3.3, which
			// EcdsaHashName maps to SHA384.
			string signatureOid = KeyFormats.SignatureOidFromName(signatureAlgorithm);
			if ((keyParameters is System.Security.Cryptography.DSAParameters))
			{
				keyOid = "1.2.840.10040.4.1";
				signatureOid = "1.2.840.10040.4.3";
			}
			else
			{
				if ((keyParameters is AsymmetricKey))
				{
					if ((((AsymmetricKey)keyParameters).q == 3))
					{
						keyOid = "1.3.101.112";
						signatureOid = "1.3.101.112";
					}
					else
					{
						if ((((AsymmetricKey)keyParameters).q == 4))
						{
							keyOid = "1.3.101.113";
							signatureOid = "1.3.101.113";
						}
						else
						{
							keyOid = "1.2.840.10045.2.1";
							signatureOid = KeyFormats.EcdsaSignatureOid(((AsymmetricKey)keyParameters).q);
						}
					}
				}
			}
			VersionNumber version = new VersionNumber();
			// Version value 2 marks an X.509 v3 certificate, the version that allows the
			// extensions block written below.
			version.q = 2;
			hNz certificate = new hNz();
			certificate.m.m.U = version;
			certificate.m.r.j = new FactorFormatter(1, StringUtil.fp(serialNumber)).O();
			if ((issuer == null))
			{
				certificate.m.i.y = KeyFormats.ParseDn(subject);
			}
			else
			{
				certificate.m.i.y = KeyFormats.ParseDn(issuer.GetKeyAlgorithm());
			}
			// Validity starts validFrom days from now in UTC and ends validDays after that start:
			// validFrom -1 with validDays 365 runs from one day ago to 364 days ahead, both
			// rendered by FormatAsn1Time.
			certificate.m.D.o.j = KeyFormats.FormatAsn1Time(System.DateTime.UtcNow.AddDays((double) ((float) validFrom)));
			certificate.m.D.t.j = KeyFormats.FormatAsn1Time(System.DateTime.UtcNow.AddDays((double) ((float) validFrom)).AddDays((double) ((float) validDays)));
			certificate.m.h.y = KeyFormats.ParseDn(subject);
			byte[] encoded = null;
			if ((keyOid.Equals("1.2.840.113549.1.1.1")))
			{
				System.Security.Cryptography.RSAParameters rsaParameters = (System.Security.Cryptography.RSAParameters)keyParameters;
				// Normalization sets the RSA values to key-size lengths; the normalized struct is
				// stored back into keyParameters, so self-signing below uses the same values that
				// are encoded into the certificate.
				KeyFormats.NormalizeRsaParameters(ref rsaParameters);
				keyParameters = rsaParameters;
				hNB rsaPublicKey = new hNB();
				rsaPublicKey.v.j = rsaParameters.Exponent;
				rsaPublicKey.G.j = rsaParameters.Modulus;
				encoded = rsaPublicKey.L();
				// The extra leading byte is the BIT STRING unused-bits count; a new array starts
				// zeroed and the encoding is placed from index 1, so that count is 0.
				byte[] publicKeyBits = new byte[(encoded.Length + 1)];
				ArrayHelper.y(encoded, 0, publicKeyBits, 1, encoded.Length);
				certificate.m.W.N.x.v = "1.2.840.113549.1.1.1";
				certificate.m.W.c.j = publicKeyBits;
				certificate.m.W.a = rsaPublicKey;
				certificate.m.S.x.v = signatureOid;
			}
			else
			{
				if ((keyOid.Equals("1.2.840.10040.4.1")))
				{
					System.Security.Cryptography.DSAParameters dsaParameters = (System.Security.Cryptography.DSAParameters)keyParameters;
					// The normalized DSA struct is stored back into keyParameters, so the domain
					// written into the certificate and the key used for self-signing agree.
					KeyFormats.NormalizeDsaParameters(ref dsaParameters);
					keyParameters = dsaParameters;
					hjQ domain = new hjQ();
					domain.d.j = dsaParameters.G;
					domain.s.j = dsaParameters.P;
					domain.V.j = dsaParameters.Q;
					hko dsaPublicKey = new hko();
					dsaPublicKey.j = dsaParameters.Y;
					encoded = dsaPublicKey.L();
					byte[] publicKeyBits = new byte[(encoded.Length + 1)];
					ArrayHelper.y(encoded, 0, publicKeyBits, 1, encoded.Length);
					certificate.m.W.N.x.v = "1.2.840.10040.4.1";
					certificate.m.W.c.j = publicKeyBits;
					certificate.m.W.a = dsaPublicKey;
					certificate.m.W.N.P = domain;
					certificate.m.S.x.v = signatureOid;
				}
				else
				{
					if ((keyOid.Equals("1.2.840.10045.2.1")))
					{
						AsymmetricKey ecKey = (AsymmetricKey)keyParameters;
						// An EC key needs both coordinates to form its public point, so one
						// without them fails here before anything is encoded.
						if (((ecKey.h == null) || (ecKey.W == null)))
						{
							throw new TlsException("No EC public key.");
						}
						// EncodePointBytes builds the point bytes from h, W and the curve index;
						// signatureOid is recomputed from ecKey.q so it always matches the curve.
						byte[] point = EcKey.EncodePointBytes(ecKey.h, ecKey.W, ecKey.q);
						hUh ecPublicKey = new hUh(point);
						byte[] publicKeyBits = new byte[(point.Length + 1)];
						ArrayHelper.y(point, 0, publicKeyBits, 1, point.Length);
						certificate.m.W.N.x.v = "1.2.840.10045.2.1";
						certificate.m.W.c.j = publicKeyBits;
						certificate.m.W.a = ecPublicKey;
						hkP curve = new hkP();
						curve.v = EcCurveHelper.A(ecKey.q);
						signatureOid = KeyFormats.EcdsaSignatureOid(ecKey.q);
						certificate.m.W.N.P = curve;
						certificate.m.S.x.v = signatureOid;
					}
					else
					{
						if (((keyOid.Equals("1.3.101.112") || keyOid.Equals("1.3.101.113"))))
						{
							AsymmetricKey edKey = (AsymmetricKey)keyParameters;
							// Both B and C are required although only B goes into the certificate;
							// with no issuer, this same key signs the certificate below.
							if (((edKey.B == null) || (edKey.C == null)))
							{
								throw new TlsException("No EdDSA public key.");
							}
							hUh edPublicKey = new hUh(edKey.B);
							byte[] publicKeyBits = new byte[(edKey.B.Length + 1)];
							ArrayHelper.y(edKey.B, 0, publicKeyBits, 1, edKey.B.Length);
							certificate.m.W.N.x.v = keyOid;
							certificate.m.W.c.j = publicKeyBits;
							certificate.m.W.a = edPublicKey;
							certificate.m.W.N.P.J = false;
							certificate.m.S.x.v = signatureOid;
						}
					}
				}
			}
			// Each CertExtension becomes an extension entry with its OID and value; criticality is
			// written only when set, as the single byte 255 (DER TRUE), and switched off
			// otherwise.
			if (((extensions != null) && (extensions.p() > 0)))
			{
				certificate.m.c.J = true;
				hdW extensionList = new hdW();
				for (int i = 0; (i < extensions.p()); i++)
				{
					CertExtension extension = (CertExtension)extensions.L(i);
					string oid = extension.GetOid();
					hdX extensionValue = new hdX();
					extensionValue.D.v = oid;
					extensionValue.a.j = extension.GetValue();
					if ((extension.IsCritical()))
					{
						extensionValue.S.J = true;
						extensionValue.S.j = new byte[]{255};
					}
					else
					{
						extensionValue.S.J = false;
					}
					extensionList.A(extensionValue);
				}
				certificate.m.c.j = extensionList.L();
			}
			// Issuer key types 1 and 2 (RSA and DSA) sign with the issuer key from GetRsaKeyObject
			// or GetDsaKeyObject; types 3 and 4 throw. The RSA hash comes from
			// RsaHashName(signatureOid), which throws unless signatureOid is one of its RSA
			// signature OIDs.
			if ((issuer != null))
			{
				if ((issuer.GetKeyType() == 1))
				{
					certificate.q.x.v = signatureOid;
					System.Security.Cryptography.RSAParameters issuerRsa = (System.Security.Cryptography.RSAParameters)KeyFormats.GetRsaKeyObject(issuer);
					encoded = CryptoUtil.SignData(issuerRsa, certificate.m.L(), KeyFormats.RsaHashName(signatureOid));
				}
				else
				{
					if ((issuer.GetKeyType() == 2))
					{
						certificate.q.x.v = signatureOid;
						System.Security.Cryptography.DSAParameters issuerDsa = (System.Security.Cryptography.DSAParameters)KeyFormats.GetDsaKeyObject(issuer);
						// DSA hashes with SHA1 and the 40-byte result is split into two 20-byte
						// halves, r and s, which signatureValue encodes together.
						byte[] dsaSignature = CryptoUtil.SignData(issuerDsa, certificate.m.L(), "SHA1");
						hjE signatureValue = new hjE();
						signatureValue.W.j = StringUtil.L(dsaSignature, 0, 20);
						signatureValue.V.j = StringUtil.L(dsaSignature, 20, 20);
						encoded = signatureValue.L();
					}
					else
					{
						if ((issuer.GetKeyType() == 3))
						{
							throw new TlsException("Issue EC certificate is not supported.");
						}
						if ((issuer.GetKeyType() == 4))
						{
							throw new TlsException("Issue EdDSA certificate is not supported.");
						}
					}
				}
			}
			else
			{
				if ((keyOid.Equals("1.2.840.113549.1.1.1")))
				{
					certificate.q.x.v = signatureOid;
					System.Security.Cryptography.RSAParameters selfRsa = (System.Security.Cryptography.RSAParameters)keyParameters;
					encoded = CryptoUtil.SignData(selfRsa, certificate.m.L(), KeyFormats.RsaHashName(signatureOid));
				}
				else
				{
					if ((keyOid.Equals("1.2.840.10040.4.1")))
					{
						certificate.q.x.v = signatureOid;
						System.Security.Cryptography.DSAParameters selfDsa = (System.Security.Cryptography.DSAParameters)keyParameters;
						byte[] dsaSignature = CryptoUtil.SignData(selfDsa, certificate.m.L(), "SHA1");
						hjE signatureValue = new hjE();
						signatureValue.W.j = StringUtil.L(dsaSignature, 0, 20);
						signatureValue.V.j = StringUtil.L(dsaSignature, 20, 20);
						encoded = signatureValue.L();
					}
					else
					{
						if ((keyOid.Equals("1.2.840.10045.2.1")))
						{
							certificate.q.x.v = signatureOid;
							AsymmetricKey selfEc = (AsymmetricKey)keyParameters;
							// ECDSA output is split into equal halves for r and s: a 64-byte P-256
							// signature gives 32 bytes each.
							byte[] ecSignature = CryptoUtil.SignData(selfEc, certificate.m.L(), KeyFormats.EcdsaHashName(signatureOid));
							hjk signatureValue = new hjk();
							signatureValue.E.j = StringUtil.L(ecSignature, 0, ((int) ecSignature.Length / 2));
							signatureValue.A.j = StringUtil.L(ecSignature, ((int) ecSignature.Length / 2), ((int) ecSignature.Length / 2));
							encoded = signatureValue.L();
						}
						else
						{
							if (((keyOid.Equals("1.3.101.112") || keyOid.Equals("1.3.101.113"))))
							{
								certificate.q.x.v = signatureOid;
								certificate.q.P.c(false);
								AsymmetricKey selfEd = (AsymmetricKey)keyParameters;
								// EdDSA signs the encoded to-be-signed part with a null hash name.
								encoded = CryptoUtil.SignData(selfEd, certificate.m.L(), (string)null);
							}
						}
					}
				}
			}
			// The signature, however produced, gets a leading zero unused-bits byte;
			// VerifyCertificateSignature skips it by starting at index 1.
			byte[] signatureBits = new byte[(encoded.Length + 1)];
			ArrayHelper.y(encoded, 0, signatureBits, 1, encoded.Length);
			certificate.egk.j = signatureBits;
			hNz result = certificate;
			return result;
		}
		
		/// <summary>
		/// Decodes certificateData through CertificateEntry2 and checks its signature against the
		/// key of a Certificate built from issuerData.
		/// </summary>
		public static bool VerifySignature( byte[] certificateData, byte[] issuerData)
		{
			CertificateEntry2 entry = new CertificateEntry2();
			entry.g(certificateData);
			bool valid = KeyFormats.VerifyCertificateSignature(entry.J, new Certificate(issuerData));
			return valid;
		}
		
		/// <summary>
		/// Dispatches on the issuer's key type and skips the first signature byte, the unused-bits
		/// count, in every branch. RSA verifies with the hash named by the certificate's signature
		/// OID; DSA decodes r and s and joins them into one array for SHA1 verification; EC passes
		/// the remaining bytes with the hash from EcdsaHashName; EdDSA passes a null hash. Key
		/// types outside 1 to 4 return false.
		/// </summary>
		public static bool VerifyCertificateSignature( hNz certificate, Certificate issuer)
		{
			if ((issuer.GetKeyType() == 1))
			{
				System.Security.Cryptography.RSAParameters rsaParameters = (System.Security.Cryptography.RSAParameters)KeyFormats.GetRsaKeyObject(issuer);
				bool valid = CryptoUtil.VerifyData(rsaParameters, StringUtil.L(certificate.egk.j, 1, (certificate.egk.j.Length - 1)), certificate.m.L(), KeyFormats.RsaHashName(certificate.q.x.v));
				return valid;
			}
			else
			{
				if ((issuer.GetKeyType() == 2))
				{
					System.Security.Cryptography.DSAParameters dsaParameters = (System.Security.Cryptography.DSAParameters)KeyFormats.GetDsaKeyObject(issuer);
					hjE signatureValue = new hjE();
					signatureValue.FR(certificate.egk.j, 1);
					byte[] signature = new byte[(signatureValue.W.j.Length + signatureValue.V.j.Length)];
					ArrayHelper.y(signatureValue.W.j, 0, signature, 0, signatureValue.W.j.Length);
					ArrayHelper.y(signatureValue.V.j, 0, signature, signatureValue.W.j.Length, signatureValue.V.j.Length);
					bool valid = CryptoUtil.VerifyData(dsaParameters, signature, certificate.m.L(), "SHA1");
					return valid;
				}
				else
				{
					if ((issuer.GetKeyType() == 3))
					{
						AsymmetricKey ecKey = (AsymmetricKey)KeyFormats.GetEcKeyObject(issuer);
						ByteBuffer2 signatureBytes = new ByteBuffer2(certificate.egk.j, 1, ((certificate.egk.j.Length - 1)));
						bool valid = CryptoUtil.VerifyData(ecKey, signatureBytes.c(), certificate.m.L(), KeyFormats.EcdsaHashName(certificate.q.x.v));
						return valid;
					}
					else
					{
						if ((issuer.GetKeyType() == 4))
						{
							AsymmetricKey edKey = (AsymmetricKey)KeyFormats.GetEdKeyObject(issuer);
							ByteBuffer2 signatureBytes = new ByteBuffer2(certificate.egk.j, 1, ((certificate.egk.j.Length - 1)));
							bool valid = CryptoUtil.VerifyData(edKey, signatureBytes.c(), certificate.m.L(), (string)null);
							return valid;
						}
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Maps RSA signature OIDs to hash names; 1.3.14.3.2.29 and 1.2.840.113549.1.1.5 both give
		/// SHA1. Any other OID, DSA and EC ones included, throws CryptographicException, which
		/// BuildCertificateChain catches while verifying.
		/// </summary>
		private static string RsaHashName( string oid)
		{
			if ((oid.Equals("1.2.840.113549.1.1.2")))
			{
				return "MD2";
			}
			else
			{
				if ((oid.Equals("1.2.840.113549.1.1.4")))
				{
					return "MD5";
				}
				else
				{
					if ((oid.Equals("1.2.840.113549.1.1.5") || oid.Equals("1.3.14.3.2.29")))
					{
						return "SHA1";
					}
					else
					{
						if ((oid.Equals("1.2.840.113549.1.1.11")))
						{
							return "SHA256";
						}
						else
						{
							if ((oid.Equals("1.2.840.113549.1.1.12")))
							{
								return "SHA384";
							}
							else
							{
								if ((oid.Equals("1.2.840.113549.1.1.13")))
								{
									return "SHA512";
								}
								else
								{
									if ((oid.Equals("1.2.840.113549.1.1.14")))
									{
										return "SHA224";
									}
									else
									{
										throw new System.Security.Cryptography.CryptographicException("Unsupported hash.");
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// ECDSA signature OIDs to hash names, from SHA1 to SHA512; any other OID throws
		/// CryptographicException.
		/// </summary>
		private static string EcdsaHashName( string oid)
		{
			if ((oid.Equals("1.2.840.10045.4.1")))
			{
				return "SHA1";
			}
			else
			{
				if ((oid.Equals("1.2.840.10045.4.3.2")))
				{
					return "SHA256";
				}
				else
				{
					if ((oid.Equals("1.2.840.10045.4.3.3")))
					{
						return "SHA384";
					}
					else
					{
						if ((oid.Equals("1.2.840.10045.4.3.4")))
						{
							return "SHA512";
						}
						else
						{
							if ((oid.Equals("1.2.840.10045.4.3.1")))
							{
								return "SHA224";
							}
							else
							{
								throw new System.Security.Cryptography.CryptographicException("Unsupported hash.");
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Curve index to ECDSA signature OID: 0 gives the SHA256 OID, 1 SHA384 and 2 SHA512,
		/// matching EcdsaHashName; EdDSA indices 3 and 4 and anything else throw.
		/// </summary>
		private static string EcdsaSignatureOid( int curve)
		{
			if ((curve == 0))
			{
				return "1.2.840.10045.4.3.2";
			}
			else
			{
				if ((curve == 1))
				{
					return "1.2.840.10045.4.3.3";
				}
				else
				{
					if ((curve == 2))
					{
						return "1.2.840.10045.4.3.4";
					}
					else
					{
						throw new System.Security.Cryptography.CryptographicException("Unsupported curve.");
					}
				}
			}
		}
		
		/// <summary>
		/// Maps a free-form name to an RSA signature OID by substring search on the upper-cased
		/// name, tried in the order written. Null or empty gives SHA1 with RSA
		/// (1.2.840.113549.1.1.5); "sha256WithRSAEncryption" contains SHA256 and gives
		/// 1.2.840.113549.1.1.11. A name matching none of the patterns is returned as it is, so a
		/// dotted OID passes through unchanged.
		/// </summary>
		public static string SignatureOidFromName( string name)
		{
			if (((name == null) || (name.Length <= 0)))
			{
				return "1.2.840.113549.1.1.5";
			}
			string upper = name.ToUpper();
			if ((upper.IndexOf("MD2") >= 0))
			{
				return "1.2.840.113549.1.1.2";
			}
			else
			{
				if ((upper.IndexOf("MD5") >= 0))
				{
					return "1.2.840.113549.1.1.4";
				}
				else
				{
					if (((upper.IndexOf("SHA1") >= 0) || (upper.IndexOf("SHA-1") >= 0)))
					{
						return "1.2.840.113549.1.1.5";
					}
					else
					{
						if (((upper.IndexOf("SHA256") >= 0) || (upper.IndexOf("SHA-256") >= 0)))
						{
							return "1.2.840.113549.1.1.11";
						}
						else
						{
							if (((upper.IndexOf("SHA384") >= 0) || (upper.IndexOf("SHA-384") >= 0)))
							{
								return "1.2.840.113549.1.1.12";
							}
							else
							{
								if (((upper.IndexOf("SHA512") >= 0) || (upper.IndexOf("SHA-512") >= 0)))
								{
									return "1.2.840.113549.1.1.13";
								}
								else
								{
									if (((upper.IndexOf("SHA224") >= 0) || (upper.IndexOf("SHA-224") >= 0)))
									{
										return "1.2.840.113549.1.1.14";
									}
									else
									{
										return name;
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Encrypts data for the PKCS#12 PBE OIDs ending 12.1.1 to 12.1.6. Key size comes from the
		/// OID: 128 bits for .1, .4 and .5, 40 bits for .2 and .6, 192 bits for .3; a key of
		/// keyBits/8 bytes and an 8-byte IV come from the SHA1-based deriver. .1 and .2 use RC4, .3
		/// and .4 3DES, .5 and .6 RC2 with keyBits passed as the effective size, so .3 encrypts
		/// with a 24-byte key and the 8-byte IV.
		/// </summary>
		private static byte[] EncryptPbe( byte[] data, string algorithmOid, byte[] salt, int iterations, string password)
		{
			int keyBits = 40;
			if ((algorithmOid.Equals("1.2.840.113549.1.12.1.1")))
			{
				keyBits = 128;
			}
			else
			{
				if ((algorithmOid.Equals("1.2.840.113549.1.12.1.2")))
				{
					keyBits = 40;
				}
				else
				{
					if ((algorithmOid.Equals("1.2.840.113549.1.12.1.3")))
					{
						keyBits = 192;
					}
					else
					{
						if ((algorithmOid.Equals("1.2.840.113549.1.12.1.4")))
						{
							keyBits = 128;
						}
						else
						{
							if ((algorithmOid.Equals("1.2.840.113549.1.12.1.5")))
							{
								keyBits = 128;
							}
							else
							{
								if ((algorithmOid.Equals("1.2.840.113549.1.12.1.6")))
								{
									keyBits = 40;
								}
							}
						}
					}
				}
			}
			hMB deriver = new hMB();
			deriver.A(salt);
			deriver.r("SHA1");
			deriver.x(password);
			try
			{
				// The key and the IV are requested with the same iteration count; keyBits/8 rounds
				// down, so 40 bits gives a 5-byte key.
				byte[] key = deriver.U(iterations, (int) ((keyBits / 8)));
				byte[] iv = deriver.A(iterations, 8);
				if ((algorithmOid.Equals("1.2.840.113549.1.12.1.1") || algorithmOid.Equals("1.2.840.113549.1.12.1.2")))
				{
					if ((SynchronizedComponent.FipsCompliant))
					{
						throw new TlsException(271, "Cannot open certificate store: RC4 is not supported in FIPS compliance mode.");
					}
					byte[] encrypted = Rc4Unsupported.Rc4Encrypt(data, key);
					return encrypted;
				}
				else
				{
					if ((algorithmOid.Equals("1.2.840.113549.1.12.1.3") || algorithmOid.Equals("1.2.840.113549.1.12.1.4")))
					{
						byte[] encrypted = TripleDesEncryptor.Encrypt3Des(data, key, iv);
						return encrypted;
					}
					else
					{
						if ((algorithmOid.Equals("1.2.840.113549.1.12.1.5") || algorithmOid.Equals("1.2.840.113549.1.12.1.6")))
						{
							if ((SynchronizedComponent.FipsCompliant))
							{
								throw new TlsException(271, "Cannot open certificate store: RC2 is not supported in FIPS compliance mode.");
							}
							byte[] encrypted = Rc2Encryptor.EncryptRc2(data, key, iv, keyBits);
							return encrypted;
						}
					}
				}
			}
			catch (Exception )
			{
				// Any exception during derivation or encryption is reported as an incorrect
				// password with code 271.
				throw new TlsException(271, "Cannot open certificate store: The specified password is not correct.");
			}
			// Reached only for an OID outside the six listed: a key is derived but no cipher runs,
			// and EmptyBytes is returned.
			byte[] result = SynchronizedComponent.EmptyBytes;
			return result;
		}
		
		/// <summary>
		/// Prepares a big-endian value for a positive DER INTEGER: when the first byte has its top
		/// bit set, a zero byte is placed in front, so {0x80, 0x01} becomes {0x00, 0x80, 0x01};
		/// otherwise the same array is returned. value must be non-null and non-empty, since
		/// value[0] is read.
		/// </summary>
		private static byte[] ToUnsignedInteger( byte[] value)
		{
			if ((value[0] >= 128))
			{
				byte[] padded = new byte[(value.Length + 1)];
				ArrayHelper.y(value, 0, padded, 1, value.Length);
				byte[] result = padded;
				return result;
			}
			else
			{
				return value;
			}
		}
		
		/// <summary>
		/// Wraps one certificate encoding in a CertBag with certId 1.2.840.113549.1.9.22.1, places
		/// it in a SafeBag of type 1.2.840.113549.1.12.10.1.3 and appends that to contents; keyId,
		/// when given, is the shared local key id that links the bag to the key bag.
		/// </summary>
		private static void AddCertBag( SafeContents contents, Pkcs12Attribute keyId, CertBagValue value)
		{
			CertBag certBag = new CertBag();
			certBag.certId.v = "1.2.840.113549.1.9.22.1";
			certBag.certValue.U = value;
			SafeBag safeBag = new SafeBag();
			safeBag.bagType.v = "1.2.840.113549.1.12.10.1.3";
			safeBag.bagValue.U = certBag;
			if ((keyId != null))
			{
				safeBag.attributes.A(keyId);
			}
			contents.A(safeBag);
		}
		
		/// <summary>
		/// Sets up the SHA1-based deriver with salt and password, asks c(1, 20) for a 20-byte MAC
		/// key, and returns HMAC-SHA1 of data. Any failure is reported as an incorrect password
		/// with code 222, distinct from the 271 used by EncryptPbe.
		/// </summary>
		private static byte[] ComputeMac( byte[] data, byte[] salt, string password)
		{
			hMB deriver = new hMB();
			deriver.A(salt);
			deriver.r("SHA1");
			deriver.x(password);
			try
			{
				byte[] macKey = deriver.c(1, 20);
				System.Security.Cryptography.KeyedHashAlgorithm hmac = CryptoUtil.CreateKeyedHashAlgorithm("HMACSHA1");
				CryptoUtil.SetHashKey(hmac, macKey);
				return hmac.ComputeHash(data);
			}
			catch (Exception )
			{
				throw new TlsException(222, "The specified password is not correct.");
			}
		}
		
		/// <summary>
		/// Removes and returns the next token of the DN held in input, for NormalizeDn. A token is
		/// a lone '=' or ',', a quoted run up to and including its closing quote, or an unquoted
		/// run up to the next unescaped ',' or '='. A backslash makes the scan step over the
		/// following character, so an escaped comma, equals sign or quote never ends a token.
		/// Returns null when input is empty or a quote never closes.
		/// </summary>
		private static string NextDnToken( LogBuilder input)
		{
			LogBuilder token = new LogBuilder();
			input.t();
			int i;
			string result;
			if ((input.I() == 0))
			{
				return null;
			}
			else
			{
				if ((input.pY(0) == '=') || (input.pY(0) == ','))
				{
					token.pW(input);
					token.y(0, 1);
					input.r(1);
					result = token.J();
					return result;
				}
				else
				{
					if ((input.pY(0) == '"'))
					{
						i = 1;
						while (i < input.I())
						{
							if ((input.pY(i) == '\\'))
							{
								i++;
							}
							else
							{
								if ((input.pY(i) == '"'))
								{
									token.pW(input);
									token.y(0, i + 1);
									input.r(i + 1);
									result = token.J();
									return result;
								}
							}
							i++;
						}
						return null;
					}
					else
					{
						i = 0;
						while (i < input.I())
						{
							if ((input.pY(i) == '\\'))
							{
								i++;
							}
							else
							{
								if ((input.pY(i) == ',') || (input.pY(i) == '='))
								{
									token.pW(input);
									token.y(0, i);
									input.r(i);
									result = token.J();
									return result;
								}
							}
							i++;
						}
						// With no delimiter left, the whole remainder becomes the token and input
						// is left empty.
						token.pW(input);
						input.Q();
						result = token.J();
						return result;
					}
				}
			}
		}
		
		public static string NormalizeDn( string dn)
		{
			string result = "";
			try
			{
				AttributeList names = new AttributeList();
				AttributeList values = new AttributeList();
				LogBuilder input = new LogBuilder();
				input.K(dn);
				while ((input.I() > 0))
				{
					string name = KeyFormats.NextDnToken(input);
					// The second token must be exactly "="; for strings, != compares values, not
					// references.
					if ((KeyFormats.NextDnToken(input) != "="))
					{
						return dn;
					}
					string value = KeyFormats.NextDnToken(input);
					// Only names containing a dot are looked up, so short names such as CN are
					// never rewritten through the table.
					if (name.Contains(".") && KeyFormats.OidNames.Contains(name))
					{
						name = KeyFormats.GetOidName(name);
					}
					names.Add(name.ToUpper());
					values.Add(value);
					string separator = KeyFormats.NextDnToken(input);
					// A null separator with input exhausted means the last pair has been read; any
					// other token, including a second '=', makes the whole DN come back unchanged.
					if ((separator == null) && (input.I() == 0))
					{
						break;
					}
					if ((separator != ","))
					{
						return dn;
					}
				}
				for (int i = 0; (i < names.p()); i++)
				{
					if ((((string) names.L(i)).Equals("S")))
					{
						names.f("ST", i);
					}
					if ((((string) names.L(i)).Equals("EMAIL")))
					{
						names.f("E", i);
					}
					if ((((string) names.L(i)).Equals("EMAILADDRESS")))
					{
						names.f("E", i);
					}
					if ((((string) names.L(i)).Equals("TITLE")))
					{
						names.f("T", i);
					}
				}
				// Adjacent-swap sort: each pass carries the smallest remaining pair down to index
				// i. Names decide first and values only break ties, so two OU values end up in
				// value order.
				for (int i = 0; (i < names.p()); i++)
				{
					for (int k = (names.p() - 1); (k > i); k--)
					{
						string previousName = (string) names.L((k - 1));
						string currentName = (string) names.L(k);
						string previousValue = (string) values.L((k - 1));
						string currentValue = (string) values.L(k);
						if (((previousName.CompareTo(currentName) > 0) || ((previousName.CompareTo(currentName) == 0) && (previousValue.CompareTo(currentValue) > 0))))
						{
							names.f(currentName, (k - 1));
							values.f(currentValue, (k - 1));
							names.f(previousName, k);
							values.f(previousValue, k);
						}
					}
				}
				// Values keep their original quoting and spacing; only the names have been
				// changed.
				for (int i = 0; (i < names.p()); i++)
				{
					if ((result.Length > 0))
					{
						result = (result + ",");
					}
					result = (result + names.L(i) + "=" + values.L(i));
				}
				string normalized = result;
				return normalized;
			}
			catch (Exception )
			{
				result = dn;
			}
			return result;
		}
		
		/// <summary>
		/// Tests whether text contains dn, first as given and then as a rebuilt copy. During the
		/// rebuild, position counts characters since the last comma outside quotes and resets to 0
		/// at each such comma, so spaces met at position 0 are skipped; double quotes toggle
		/// inQuotes, so commas inside quoted values are copied as ordinary characters and each
		/// outer comma leads to compact.Q(0, ", ").
		/// </summary>
		public static bool ContainsDnValue( string dn, string text)
		{
			if ((text.IndexOf(dn) >= 0))
			{
				return true;
			}
			TextBuilder2 compact = new TextBuilder2();
			int position = 0;
			bool inQuotes = false;
			for (int i = 0; (i < dn.Length); i++)
			{
				char ch = dn[(int) i];
				if (((position == 0) && (ch == ' ')))
				{
					continue;
				}
				if ((!inQuotes && (ch == ',')))
				{
					position = 0;
					compact.Q(0, ", ");
				}
				else
				{
					if ((ch == '"'))
					{
						inQuotes = !inQuotes;
					}
					compact.I(position++, new char[] { ch });
				}
			}
			return (text.IndexOf(compact.s()) >= 0);
		}
		
		/// <summary>
		/// Names a signature OID from a short list first and falls back to OidToName for the rest.
		/// The list differs from that table: 1.3.14.3.2.29 gives "sha1RSA" here but
		/// "OIWSEC_sha1RSASign" in OidToName, and both EdDSA OIDs give "EdDSA". An OID known to
		/// neither comes back unchanged.
		/// </summary>
		public static string SignatureAlgorithmName( string oid)
		{
			if ((oid.Equals("1.3.14.3.2.29")))
			{
				return "sha1RSA";
			}
			else
			{
				if ((oid.Equals("1.2.840.113549.1.1.5")))
				{
					return "RSA_SHA1RSA";
				}
				else
				{
					if ((oid.Equals("1.2.840.10040.4.3")))
					{
						return "DATA_STRUCTURE";
					}
					else
					{
						if ((oid.Equals("1.2.840.113549.1.1.4")))
						{
							return "RSA_MD5";
						}
						else
						{
							if ((oid.Equals("1.2.840.10045.4.1")))
							{
								return "ECDSA_SHA1";
							}
							else
							{
								if ((oid.Equals("1.2.840.10045.4.3.1")))
								{
									return "ECDSA_SHA224";
								}
								else
								{
									if ((oid.Equals("1.2.840.10045.4.3.2")))
									{
										return "ECDSA_SHA256";
									}
									else
									{
										if ((oid.Equals("1.2.840.10045.4.3.3")))
										{
											return "ECDSA_SHA384";
										}
										else
										{
											if ((oid.Equals("1.2.840.10045.4.3.4")))
											{
												return "ECDSA_SHA512";
											}
											else
											{
												if ((oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113")))
												{
													return "EdDSA";
												}
												else 
												{
													return KeyFormats.OidToName(oid);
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
		
		/// <summary>
		/// Exact-match table from dotted OIDs to display names; an unmatched OID is returned as
		/// given, so a result that is still a dotted OID means no entry exists. The names RSA_RSA
		/// and X957_DSA here are the same strings GetKeyAlgorithmName returns.
		/// </summary>
		public static string OidToName( string oid)
		{
			// Family roots come before the more specific OIDs, but every test is an exact match,
			// so the order does not change any result.
			if ((oid.Equals("1.2.840.113549")))
			{
				return "RSA";
			}
			else if ((oid.Equals("1.2.840.113549.1")))
			{
				return "PKCS";
			}
			else if ((oid.Equals("1.2.840.113549.2")))
			{
				return "RSA_HASH";
			}
			else if ((oid.Equals("1.2.840.113549.3")))
			{
				return "RSA_ENCRYPT";
			}
			else if ((oid.Equals("1.2.840.113549.1.1")))
			{
				return "PKCS_1";
			}
			else if ((oid.Equals("1.2.840.113549.1.2")))
			{
				return "PKCS_2";
			}
			else if ((oid.Equals("1.2.840.113549.1.3")))
			{
				return "PKCS_3";
			}
			else if ((oid.Equals("1.2.840.113549.1.4")))
			{
				return "PKCS_4";
			}
			else if ((oid.Equals("1.2.840.113549.1.5")))
			{
				return "PKCS_5";
			}
			else if ((oid.Equals("1.2.840.113549.1.6")))
			{
				return "PKCS_6";
			}
			else if ((oid.Equals("1.2.840.113549.1.7")))
			{
				return "PKCS_7";
			}
			else if ((oid.Equals("1.2.840.113549.1.8")))
			{
				return "PKCS_8";
			}
			else if ((oid.Equals("1.2.840.113549.1.9")))
			{
				return "PKCS_9";
			}
			else if ((oid.Equals("1.2.840.113549.1.10")))
			{
				return "PKCS_10";
			}
			else if ((oid.Equals("1.2.840.113549.1.12")))
			{
				return "PKCS_12";
			}
			else if ((oid.Equals("1.2.840.113549.1.1.2")))
			{
				return "RSA_MD2";
			}
			else if ((oid.Equals("1.2.840.113549.1.1.3")))
			{
				return "RSA_MD4";
			}
			else if ((oid.Equals("1.2.840.113549.1.1.4")))
			{
				return "RSA_MD5";
			}
			else if ((oid.Equals("1.2.840.113549.1.1.1")))
			{
				return "RSA_RSA";
			}
			else if ((oid.Equals("1.2.840.113549.1.1.5")))
			{
				return "RSA_SHA1RSA";
			}
			else if ((oid.Equals("1.2.840.113549.1.1.6")))
			{
				return "RSA_SETOAEP_RSA";
			}
			else if ((oid.Equals("1.2.840.113549.1.1.11")))
			{
				return "RSA_SHA256RSA";
			}
			else if ((oid.Equals("1.2.840.113549.1.1.12")))
			{
				return "RSA_SHA384RSA";
			}
			else if ((oid.Equals("1.2.840.113549.1.1.13")))
			{
				return "RSA_SHA512RSA";
			}
			else if ((oid.Equals("1.2.840.113549.1.1.14")))
			{
				return "RSA_SHA224RSA";
			}
			else if ((oid.Equals("1.2.840.113549.1.3.1")))
			{
				return "RSA_DH";
			}
			else if ((oid.Equals("1.2.840.113549.1.7.1")))
			{
				return "RSA_data";
			}
			else if ((oid.Equals("1.2.840.113549.1.7.2")))
			{
				return "RSA_signedData";
			}
			else if ((oid.Equals("1.2.840.113549.1.7.3")))
			{
				return "RSA_envelopedData";
			}
			else if ((oid.Equals("1.2.840.113549.1.7.4")))
			{
				return "RSA_signEnvData";
			}
			else if ((oid.Equals("1.2.840.113549.1.7.5")))
			{
				return "RSA_digestedData";
			}
			else if ((oid.Equals("1.2.840.113549.1.7.6")))
			{
				return "RSA_encryptedData";
			}
			else if ((oid.Equals("1.2.840.113549.1.9.1")))
			{
				return "RSA_emailAddr";
			}
			else if ((oid.Equals("1.2.840.113549.1.9.2")))
			{
				return "RSA_unstructName";
			}
			else if ((oid.Equals("1.2.840.113549.1.9.3")))
			{
				return "RSA_contentType";
			}
			else if ((oid.Equals("1.2.840.113549.1.9.4")))
			{
				return "RSA_messageDigest";
			}
			else if ((oid.Equals("1.2.840.113549.1.9.5")))
			{
				return "RSA_signingTime";
			}
			else if ((oid.Equals("1.2.840.113549.1.9.6")))
			{
				return "RSA_counterSign";
			}
			else if ((oid.Equals("1.2.840.113549.1.9.7")))
			{
				return "RSA_challengePwd";
			}
			else if ((oid.Equals("1.2.840.113549.1.9.8")))
			{
				return "RSA_unstructAddr";
			}
			else if ((oid.Equals("1.2.840.113549.1.9.9")))
			{
				return "RSA_extCertAttrs";
			}
			else if ((oid.Equals("1.2.840.113549.1.9.15")))
			{
				return "RSA_SMIMECapabilities";
			}
			else if ((oid.Equals("1.2.840.113549.1.9.15.1")))
			{
				return "RSA_preferSignedData";
			}
			else if ((oid.Equals("1.2.840.113549.3.2")))
			{
				return "RSA_RC2CBC";
			}
			else if ((oid.Equals("1.2.840.113549.3.4")))
			{
				return "RSA_RC4";
			}
			else if ((oid.Equals("1.2.840.113549.3.7")))
			{
				return "RSA_DES_EDE3_CBC";
			}
			else if ((oid.Equals("1.2.840.113549.3.9")))
			{
				return "RSA_RC5_CBCPad";
			}
			else if ((oid.Equals("1.2.840.10046")))
			{
				return "ANSI_x942";
			}
			else if ((oid.Equals("1.2.840.10046.2.1")))
			{
				return "ANSI_x942_DH";
			}
			else if ((oid.Equals("1.2.840.10040")))
			{
				return "X957";
			}
			else if ((oid.Equals("1.2.840.10040.4.1")))
			{
				// X957_DSA is the same string ExportEncryptedPkcs8 compares with
				// issuer.GetKeyAlgorithmOid() and options.Name() to choose a DSA key.
				return "X957_DSA";
			}
			else if ((oid.Equals("1.2.840.10040.4.3")))
			{
				// This OID is the one CreateCertificate writes for DSA signatures;
				// SignatureAlgorithmName gives it the same display name.
				return "DATA_STRUCTURE";
			}
			else if ((oid.Equals("2.16.840.1.101.3.4.3.2")))
			{
				return "dsa-with-sha256";
			}
			else if ((oid.Equals("2.5")))
			{
				return "DS";
			}
			else if ((oid.Equals("2.5.8")))
			{
				return "DSALG";
			}
			else if ((oid.Equals("2.5.8.1")))
			{
				return "DSALG_CRPT";
			}
			else if ((oid.Equals("2.5.8.2")))
			{
				return "DSALG_HASH";
			}
			else if ((oid.Equals("2.5.8.3")))
			{
				return "DSALG_SIGN";
			}
			else if ((oid.Equals("2.5.8.1.1")))
			{
				return "DSALG_RSA";
			}
			else if ((oid.Equals("1.3.14")))
			{
				return "OIW";
			}
			else if ((oid.Equals("1.3.14.3.2")))
			{
				return "OIWSEC";
			}
			else if ((oid.Equals("1.3.14.3.2.2")))
			{
				return "OIWSEC_md4RSA";
			}
			else if ((oid.Equals("1.3.14.3.2.3")))
			{
				return "OIWSEC_md5RSA";
			}
			else if ((oid.Equals("1.3.14.3.2.4")))
			{
				return "OIWSEC_md4RSA2";
			}
			else if ((oid.Equals("1.3.14.3.2.6")))
			{
				return "OIWSEC_desECB";
			}
			else if ((oid.Equals("1.3.14.3.2.7")))
			{
				return "OIWSEC_desCBC";
			}
			else if ((oid.Equals("1.3.14.3.2.8")))
			{
				return "OIWSEC_desOFB";
			}
			else if ((oid.Equals("1.3.14.3.2.9")))
			{
				return "OIWSEC_desCFB";
			}
			else if ((oid.Equals("1.3.14.3.2.10")))
			{
				return "OIWSEC_desMAC";
			}
			else if ((oid.Equals("1.3.14.3.2.11")))
			{
				return "OIWSEC_rsaSign";
			}
			else if ((oid.Equals("1.3.14.3.2.12")))
			{
				return "OIWSEC_dsa";
			}
			else if ((oid.Equals("1.3.14.3.2.13")))
			{
				return "OIWSEC_shaDSA";
			}
			else if ((oid.Equals("1.3.14.3.2.14")))
			{
				return "OIWSEC_mdc2RSA";
			}
			else if ((oid.Equals("1.3.14.3.2.15")))
			{
				return "OIWSEC_shaRSA";
			}
			else if ((oid.Equals("1.3.14.3.2.16")))
			{
				return "OIWSEC_dhCommMod";
			}
			else if ((oid.Equals("1.3.14.3.2.17")))
			{
				return "OIWSEC_desEDE";
			}
			else if ((oid.Equals("1.3.14.3.2.18")))
			{
				return "OIWSEC_sha";
			}
			else if ((oid.Equals("1.3.14.3.2.19")))
			{
				return "OIWSEC_mdc2";
			}
			else if ((oid.Equals("1.3.14.3.2.20")))
			{
				return "OIWSEC_dsaComm";
			}
			else if ((oid.Equals("1.3.14.3.2.21")))
			{
				return "OIWSEC_dsaCommSHA";
			}
			else if ((oid.Equals("1.3.14.3.2.22")))
			{
				return "OIWSEC_rsaXchg";
			}
			else if ((oid.Equals("1.3.14.3.2.23")))
			{
				return "OIWSEC_keyHashSeal";
			}
			else if ((oid.Equals("1.3.14.3.2.24")))
			{
				return "OIWSEC_md2RSASign";
			}
			else if ((oid.Equals("1.3.14.3.2.25")))
			{
				return "OIWSEC_md5RSASign";
			}
			else if ((oid.Equals("1.3.14.3.2.26")))
			{
				// 1.3.14.3.2.26 is the digest OID that ExportEncryptedPkcs8 writes into the
				// PKCS#12 MAC.
				return "OIWSEC_sha1";
			}
			else if ((oid.Equals("1.3.14.3.2.27")))
			{
				return "OIWSEC_dsaSHA1";
			}
			else if ((oid.Equals("1.3.14.3.2.28")))
			{
				return "OIWSEC_dsaCommSHA1";
			}
			else if ((oid.Equals("1.3.14.3.2.29")))
			{
				return "OIWSEC_sha1RSASign";
			}
			else if ((oid.Equals("1.3.14.7.2")))
			{
				return "OIWDIR";
			}
			else if ((oid.Equals("1.3.14.7.2.1")))
			{
				return "OIWDIR_CRPT";
			}
			else if ((oid.Equals("1.3.14.7.2.2")))
			{
				return "OIWDIR_HASH";
			}
			else if ((oid.Equals("1.3.14.7.2.3")))
			{
				return "OIWDIR_SIGN";
			}
			else if ((oid.Equals("1.3.14.7.2.2.1")))
			{
				return "OIWDIR_md2";
			}
			else if ((oid.Equals("1.3.14.7.2.3.1")))
			{
				return "OIWDIR_md2RSA";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1")))
			{
				return "INFOSEC";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.1")))
			{
				return "INFOSEC_sdnsSignature";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.2")))
			{
				return "INFOSEC_mosaicSignature";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.3")))
			{
				return "INFOSEC_sdnsConfidentiality";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.4")))
			{
				return "INFOSEC_mosaicConfidentiality";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.5")))
			{
				return "INFOSEC_sdnsIntegrity";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.6")))
			{
				return "INFOSEC_mosaicIntegrity";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.7")))
			{
				return "INFOSEC_sdnsTokenProtection";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.8")))
			{
				return "INFOSEC_mosaicTokenProtection";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.9")))
			{
				return "INFOSEC_sdnsKeyManagement";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.10")))
			{
				return "INFOSEC_mosaicKeyManagement";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.11")))
			{
				return "INFOSEC_sdnsKMandSig";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.12")))
			{
				return "INFOSEC_mosaicKMandSig";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.13")))
			{
				return "INFOSEC_SuiteASignature";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.14")))
			{
				return "INFOSEC_SuiteAConfidentiality";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.15")))
			{
				return "INFOSEC_SuiteAIntegrity";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.16")))
			{
				return "INFOSEC_SuiteATokenProtection";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.17")))
			{
				return "INFOSEC_SuiteAKeyManagement";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.18")))
			{
				return "INFOSEC_SuiteAKMandSig";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.19")))
			{
				return "INFOSEC_mosaicUpdatedSig";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.20")))
			{
				return "INFOSEC_mosaicKMandUpdSig";
			}
			else if ((oid.Equals("2.16.840.1.101.2.1.1.21")))
			{
				return "INFOSEC_mosaicUpdatedInteg";
			}
			else
			{
				return oid;
			}
		}
		
		/// <summary>
		/// Writes the present RSA components in the fixed order modulus, exponent, D, P, Q, DP, DQ,
		/// InverseQ inside the sequence opened by qb(). A key counts as private when D is set or
		/// both P and Q are; in that case 0 goes to encoder.A first, the version slot of the PKCS#1
		/// private layout. Empty or null components are left out rather than written as zero. With
		/// pem set, StringUtil.t labels the result RSA PRIVATE KEY or RSA PUBLIC KEY.
		/// </summary>
		public static byte[] EncodeRsaKey( System.Security.Cryptography.RSAParameters parameters, bool pem)
		{
			Asn1Encoder encoder = new Asn1Encoder();
			encoder.qb();
			bool isPrivate = ((parameters.D != null && parameters.D.Length > 0) || ((parameters.P != null && parameters.P.Length > 0) && ((parameters.Q != null && parameters.Q.Length > 0))));
			if ((isPrivate))
			{
				encoder.A(0);
			}
			if (((parameters.Modulus != null) && (parameters.Modulus.Length > 0)))
			{
				encoder.s(parameters.Modulus);
			}
			if (((parameters.Exponent != null) && (parameters.Exponent.Length > 0)))
			{
				encoder.s(parameters.Exponent);
			}
			if (((parameters.D != null) && (parameters.D.Length > 0)))
			{
				encoder.s(parameters.D);
			}
			if (((parameters.P != null) && (parameters.P.Length > 0)))
			{
				encoder.s(parameters.P);
			}
			if (((parameters.Q != null) && (parameters.Q.Length > 0)))
			{
				encoder.s(parameters.Q);
			}
			if (((parameters.DP != null) && (parameters.DP.Length > 0)))
			{
				encoder.s(parameters.DP);
			}
			if (((parameters.DQ != null) && (parameters.DQ.Length > 0)))
			{
				encoder.s(parameters.DQ);
			}
			if (((parameters.InverseQ != null) && (parameters.InverseQ.Length > 0)))
			{
				encoder.s(parameters.InverseQ);
			}
			if ((pem))
			{
				byte[] result = StringUtil.t(encoder.qp(), ("RSA " + (isPrivate ? "PRIVATE" : "PUBLIC") + " KEY"));
				return result;
			}
			else
			{
				return encoder.qp();
			}
		}
		
		/// <summary>
		/// Wraps the PKCS#1 encoding from EncodeRsaKey in the generic key container: version 0 for
		/// private keys, an algorithm identifier with the RSA OID, then the PKCS#1 bytes under tag
		/// 4 (OCTET STRING) for private keys or tag 3 (BIT STRING) for public ones, labelled
		/// PRIVATE KEY or PUBLIC KEY.
		/// </summary>
		public static string ExportRsaPem( System.Security.Cryptography.RSAParameters parameters)
		{
			Asn1Encoder encoder = new Asn1Encoder();
			encoder.qb();
			bool isPrivate = ((parameters.D != null && parameters.D.Length > 0) || ((parameters.P != null && parameters.P.Length > 0) && ((parameters.Q != null && parameters.Q.Length > 0))));
			// isPrivate uses the same rule as EncodeRsaKey, so the outer wrapper and the inner
			// blob always agree on private versus public.
			byte[] keyData = KeyFormats.EncodeRsaKey(parameters, false);
			if ((isPrivate))
			{
				encoder.A(0);
			}
			Asn1Encoder algorithm = new Asn1Encoder();
			algorithm.qb();
			algorithm.L("1.2.840.113549.1.1.1");
			algorithm.qV();
			encoder.z(algorithm);
			if ((isPrivate))
			{
				encoder.t(keyData, 4);
			}
			else
			{
				encoder.V(keyData, 3);
			}
			string pem = StringUtil.fn(StringUtil.t(encoder.qp(), (isPrivate ? "PRIVATE KEY" : "PUBLIC KEY")));
			return pem;
		}
		
		/// <summary>
		/// Same container as ExportRsaPem for DSA: the algorithm identifier carries P, Q and G in
		/// that order, and the key field holds X as an integer under tag 4 when X is non-empty,
		/// otherwise Y under tag 3. Y is not written for a private key.
		/// </summary>
		public static string ExportDsaPem( System.Security.Cryptography.DSAParameters parameters)
		{
			Asn1Encoder encoder = new Asn1Encoder();
			encoder.qb();
			bool isPrivate = ((parameters.X != null && parameters.X.Length > 0));
			if ((isPrivate))
			{
				encoder.A(0);
			}
			Asn1Encoder algorithm = new Asn1Encoder();
			algorithm.qb();
			algorithm.L("1.2.840.10040.4.1");
			Asn1Encoder domain = new Asn1Encoder();
			domain.qb();
			domain.s(parameters.P);
			domain.s(parameters.Q);
			domain.s(parameters.G);
			algorithm.z(domain);
			encoder.z(algorithm);
			if ((isPrivate))
			{
				Asn1Encoder privateValue = new Asn1Encoder();
				privateValue.s(parameters.X);
				encoder.t(privateValue.qp(), 4);
			}
			else
			{
				Asn1Encoder publicValue = new Asn1Encoder();
				publicValue.s(parameters.Y);
				encoder.V(publicValue.qp(), 3);
			}
			string pem = StringUtil.fn(StringUtil.t(encoder.qp(), (isPrivate ? "PRIVATE KEY" : "PUBLIC KEY")));
			return pem;
		}
		
		/// <summary>
		/// Handles only curve indices 0, 1 and 2 and returns "" for anything else, EdDSA keys
		/// included. Coordinates are sized per curve to 32, 48 or 66 bytes, and the point is byte 4
		/// followed by X and Y, so a P-384 point is 1 + 48 + 48 = 97 bytes. The private form holds
		/// an inner record with version 1, the scalar N and, when both coordinates exist, the point
		/// under tag 161; publicOnly or an empty N gives the public form.
		/// </summary>
		public static string ExportEcPem( AsymmetricKey key, bool publicOnly)
		{
			if ((((key.q != 0) && key.q != 1) && key.q != 2))
			{
				return "";
			}
			bool isPrivate = (!publicOnly && ((key.N != null && key.N.Length > 0)));
			Asn1Encoder encoder = new Asn1Encoder();
			int coordinateLength = 32;
			encoder.qU();
			if ((isPrivate))
			{
				encoder.A(0);
			}
			encoder.qU();
			// The algorithm OID EcCurveHelper.dbn comes first, then the curve OID chosen by key.q.
			encoder.L(EcCurveHelper.dbn);
			if ((key.q == 0))
			{
				encoder.L(EcCurveHelper.T);
				coordinateLength = 32;
			}
			else
			{
				if ((key.q == 1))
				{
					encoder.L(EcCurveHelper.a);
					coordinateLength = 48;
				}
				else
				{
					encoder.L(EcCurveHelper.dbo);
					coordinateLength = 66;
				}
			}
			encoder.qk();
			if ((isPrivate))
			{
				// The inner private record is opened with hC(4) and closed by the qk() and qD()
				// pair after it; the tag-161 point is nested the same way inside it.
				encoder.hC(4);
				encoder.qU();
				encoder.A(1);
				encoder.U(key.N, 4);
				if (((((key.h != null && key.h.Length > 0) && key.W != null) && (key.W.Length > 0))))
				{
					ByteBuffer2 point = new ByteBuffer2();
					point.W(4);
					point.K(AsymmetricKey.x(key.h, coordinateLength));
					point.K(AsymmetricKey.x(key.W, coordinateLength));
					encoder.hC(161);
					encoder.V(point.c(), 3);
					encoder.qD();
				}
				encoder.qk();
				encoder.qD();
			}
			else
			{
				ByteBuffer2 point = new ByteBuffer2();
				point.W(4);
				point.K(AsymmetricKey.x(key.h, coordinateLength));
				point.K(AsymmetricKey.x(key.W, coordinateLength));
				encoder.V(point.c(), 3);
			}
			encoder.qk();
			string pem = StringUtil.fn(StringUtil.t(encoder.qp(), (isPrivate ? "PRIVATE KEY" : "PUBLIC KEY")));
			return pem;
		}
		
		/// <summary>
		/// Handles only curves 3 and 4, choosing EcCurveHelper.G or dbp as the algorithm OID, and
		/// returns "" otherwise. A private key gets version 1 when public bytes are present and 0
		/// otherwise, the private bytes C nested under tag 4, and B under tag 129 when present; the
		/// public form writes B as a BIT STRING with tag 3.
		/// </summary>
		public static string ExportEdPem( AsymmetricKey key, bool publicOnly)
		{
			if ((((key.q != 4) && key.q != 3)))
			{
				return "";
			}
			bool isPrivate = (!publicOnly && ((key.C != null && key.C.Length > 0)));
			bool hasPublic = (key.B != null && (key.B.Length > 0));
			Asn1Encoder encoder = new Asn1Encoder();
			encoder.qU();
			if ((isPrivate))
			{
				encoder.A(((hasPublic) ? 1 : 0));
			}
			encoder.qU();
			encoder.L(((key.q == 3) ? EcCurveHelper.G : EcCurveHelper.dbp));
			encoder.qk();
			if ((isPrivate))
			{
				encoder.qx();
				encoder.U(key.C, 4);
				encoder.qh();
				if ((hasPublic))
				{
					encoder.U(key.B, 129);
				}
			}
			else
			{
				encoder.V(key.B, 3);
			}
			encoder.qk();
			string pem = StringUtil.fn(StringUtil.t(encoder.qp(), (isPrivate ? "PRIVATE KEY" : "PUBLIC KEY")));
			return pem;
		}
		
		/// <summary>
		/// Parses a comma-separated "kind:value" list into name entries. kind is matched by prefix
		/// after lower-casing: email gives tag 1, uri 6, dns 2, rid 8 and ip 7, each stored as tag
		/// | 128, so dns becomes 130. dirname, othername and every other kind throw. An entry with
		/// no colon, or with the colon first, throws "Bad format in SubjectAltNames". The value is
		/// stored as text for every kind.
		/// </summary>
		public static hdV ParseSubjectAltNames( string names)
		{
			hdV altNames = new hdV();
			string[] entries = StringUtil.z(names, ",");
			for (int i = 0; (i < entries.Length); i++)
			{
				string entry = entries[i];
				int colon = entry.IndexOf(':');
				if ((((colon <= 0) || (colon >= entry.Length))))
				{
					throw new TlsException("Bad format in SubjectAltNames");
				}
				string kind = StringUtil.iL(entry, 0, colon).ToLower();
				string value = StringUtil.MR(entry, (colon + 1));
				int tag = 0;
				hdo name = new hdo();
				name.U = value;
				hkB element = name;
				if ((kind.StartsWith("email")))
				{
					tag = 1;
				}
				else
				{
					if ((kind.StartsWith("uri")))
					{
						tag = 6;
					}
					else
					{
						if ((kind.StartsWith("dns")))
						{
							tag = 2;
						}
						else
						{
							if ((kind.StartsWith("rid")))
							{
								tag = 8;
							}
							else
							{
								if ((kind.StartsWith("ip")))
								{
									tag = 7;
								}
								else
								{
									if ((kind.StartsWith("dirname")))
									{
										tag = 4;
										throw new TlsException(kind + " not supported.");
									}
									else
									{
										if ((kind.StartsWith("othername")))
										{
											throw new TlsException(kind + " not supported.");
										}
										else
										{
											throw new TlsException(kind + " not supported.");
										}
									}
								}
							}
						}
					}
				}
				element.U((tag | 128));
				altNames.A(element);
			}
			hdV result = altNames;
			return result;
		}
		
		/// <summary>
		/// Reverse of ParseSubjectAltNames: a leading byte 4 means the names sit inside an OCTET
		/// STRING, which is unwrapped first. Each name with text prints as kind:value, joined by
		/// commas; tag 0 prints the value without a prefix, and tags outside the listed ones throw.
		/// Names whose U is null are skipped, separator included.
		/// </summary>
		public static string FormatSubjectAltNames( byte[] data)
		{
			if ((data[0] == 4))
			{
				hUS wrapper = new hUS();
				wrapper.g(data);
				data = wrapper.j;
			}
			hdV altNames = new hdV();
			altNames.g(data);
			string result = "";
			for (int i = 0; (i < altNames.D()); i++)
			{
				hdo name = (hdo)altNames.Q(i);
				if ((name.U != null))
				{
					if ((result.Length > 0))
					{
						result = (result + ",");
					}
					switch(name.p) 
					{
						case 0:
							break;
						case 1:
							result = (result + "email:");
							break;
						case 2:
							result = (result + "dns:");
							break;
						case 4:
							result = (result + "dirname:");
							break;
						case 6:
							result = (result + "uri:");
							break;
						case 7:
							result = (result + "ip:");
							break;
						case 8:
							result = (result + "rid:");
							break;
						default :
							throw new TlsException("SubjectAltName type is not supported.");
					}
					result = (result + name.U);
				}
			}
			string text = result;
			return text;
		}
		
		/// <summary>
		/// Rounds the bit count from FactorFormatter.c() up to whole bytes: 1023 becomes 1024 and
		/// 1024 stays 1024.
		/// </summary>
		public static int GetKeySizeBits( byte[] modulus)
		{
			int bits = new FactorFormatter(modulus).c();
			int rounded = (((bits + 7) / 8) * 8);
			return rounded;
		}
		
		/// <summary>
		/// RSA measures the modulus, DSA the public value, and EC or EdDSA keys the stored point
		/// bytes; any other key shape gives 0.
		/// </summary>
		public static int GetPublicKeySize( hNo publicKeyInfo)
		{
			hkB key = publicKeyInfo.a;
			if ((key is hNB))
			{
				int size = KeyFormats.GetKeySizeBits(((hNB)key).G.j);
				return size;
			}
			else
			{
				if ((key is hko))
				{
					int size = KeyFormats.GetKeySizeBits(((hko)key).j);
					return size;
				}
				else
				{
					if ((key is hUh))
					{
						int size = KeyFormats.GetKeySizeBits(((hUh)key).j);
						return size;
					}
				}
			}
			return 0;
		}
		
		/// <summary>
		/// Returns the algorithm names ExportEncryptedPkcs8 compares against (RSA_RSA, X957_DSA,
		/// IdEcPublicKey, EdDSA), and "" for any other OID.
		/// </summary>
		public static string GetKeyAlgorithmName( hNo publicKeyInfo)
		{
			string oid = publicKeyInfo.N.x.v;
			if ((oid.Equals("1.2.840.113549.1.1.1")))
			{
				return "RSA_RSA";
			}
			else
			{
				if ((oid.Equals("1.2.840.10040.4.1")))
				{
					return "X957_DSA";
				}
				else
				{
					if ((oid.Equals("1.2.840.10045.2.1")))
					{
						return "IdEcPublicKey";
					}
					else
					{
						if ((oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113")))
						{
							return "EdDSA";
						}
					}
				}
			}
			return "";
		}
		
		/// <summary>
		/// Rebuilds a public key object from decoded key info. RSA uses the modulus and exponent;
		/// DSA decodes the domain again from the algorithm parameters; the hUh shape covers EC and
		/// EdDSA, taking the curve OID from the algorithm parameters when present and otherwise
		/// from the algorithm OID for Ed25519 or Ed448. Curve index 3 or 4 builds an EdDSA key, any
		/// other an EC point. Failures inside a branch become 280 "Could not validate key data"; an
		/// unknown shape gives 280 "Unrecognized public key format".
		/// </summary>
		public static IKeyParameters LoadPublicKey( hNo publicKeyInfo)
		{
			IKeyParameters result = null;
			hkB key = publicKeyInfo.a;
			if ((key is hNB))
			{
				try
				{
					AsymmetricKeyFactory factory = AsymmetricKeyFactory.ForAlgorithm("RSA");
					FactorFormatter modulus = new FactorFormatter(1, ((hNB)key).G.j);
					FactorFormatter exponent = new FactorFormatter(1, ((hNB)key).v.j);
					result = factory.CreatePublicKey(new RsaPublicKeySpec2(modulus, exponent));
				}
				catch (Exception )
				{
					string message = "Could not validate key data.";
					throw new TlsException(280, message);
				}
			}
			else
			{
				if ((key is hko))
				{
					try
					{
						hjQ domain = new hjQ();
						domain.g(publicKeyInfo.N.P.L());
						FactorFormatter publicValue = new FactorFormatter(1, ((hko)key).j);
						FactorFormatter prime = new FactorFormatter(1, domain.s.j);
						FactorFormatter subprime = new FactorFormatter(1, domain.V.j);
						FactorFormatter generator = new FactorFormatter(1, domain.d.j);
						IKeySpec2 spec = new DsaPublicKeySpec2(publicValue, prime, subprime, generator);
						AsymmetricKeyFactory factory = AsymmetricKeyFactory.ForAlgorithm("DSA");
						result = factory.CreatePublicKey(spec);
					}
					catch (Exception )
					{
						string message = "Could not validate key data.";
						throw new TlsException(280, message);
					}
				}
				else
				{
					if ((key is hUh))
					{
						try
						{
							string curveOid = "";
							hkB parameters = publicKeyInfo.N.P;
							if ((parameters.J))
							{
								curveOid = ((hkP)parameters).v;
							}
							if ((!parameters.J))
							{
								parameters = publicKeyInfo.N.x;
								string algorithmOid = ((hkP)parameters).v;
								if ((algorithmOid.Equals("1.3.101.112")))
								{
									curveOid = EcCurveHelper.G;
								}
								else
								{
									if ((algorithmOid.Equals("1.3.101.113")))
									{
										curveOid = EcCurveHelper.dbp;
									}
								}
							}
							int curve = EcCurveHelper.D(curveOid);
							if ((curve == 3 || curve == 4))
							{
								EdCurve edCurve = new EdCurve(curve);
								result = new EdDsaPublicKeyData(key.j, edCurve);
							}
							else
							{
								EcDomainParameters2 domain = EcKey.GetCurveParameters(curve);
								EcAffinePoint point = EcKey.DecodePoint(key.j, curveOid);
								result = new EcPublicKeyData(point.X(), point.Y(), domain, curveOid);
							}
						}
						catch (Exception )
						{
							string message = "Could not validate key data.";
							throw new TlsException(280, message);
						}
					}
					else
					{
						throw new TlsException(280, "Unrecognized public key format.");
					}
				}
			}
			IKeyParameters publicKey = result;
			return publicKey;
		}
		
		/// <summary>
		/// Encodes the whole key info with L() and labels it by algorithm: RSA PUBLIC KEY, DSA
		/// PUBLIC KEY, or PUBLIC KEY for EC and both EdDSA OIDs; for any other OID the unlabelled
		/// encoding goes to StringUtil.fn.
		/// </summary>
		public static string ExportPublicKeyPem( hNo publicKeyInfo)
		{
			byte[] data = publicKeyInfo.L();
			string oid = publicKeyInfo.N.x.v;
			if ((oid.Equals("1.2.840.113549.1.1.1")))
			{
				data = StringUtil.t(data, "RSA PUBLIC KEY");
			}
			else
			{
				if ((oid.Equals("1.2.840.10040.4.1")))
				{
					data = StringUtil.t(data, "DSA PUBLIC KEY");
				}
				else
				{
					if (((oid.Equals("1.2.840.10045.2.1") || oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113"))))
					{
						data = StringUtil.t(data, "PUBLIC KEY");
					}
				}
			}
			string pem = StringUtil.fn(data);
			return pem;
		}
		
		/// <summary>
		/// Collects extensions from request attributes with OID 1.2.840.113549.1.9.14, reading only
		/// the first value of each. Entries are read by index until h(index) throws, which is how
		/// the end of the list is found: with three extensions, indexes 0 to 2 succeed and 3 ends
		/// the loop. Element 0 of each entry is its OID and element 1 its value, and every
		/// extension is recorded as not critical.
		/// </summary>
		public static hdW ParseExtensions( AttributeSet attributes)
		{
			hdW extensions = new hdW();
			for (int i = 0; (i < attributes.D()); i++)
			{
				Attribute2 attribute = (Attribute2)attributes.Q(i);
				string oid = attribute.type.v;
				if ((!oid.Equals("1.2.840.113549.1.9.14")))
				{
					continue;
				}
				hkB value = attribute.values.Q(0);
				Asn1Encoder reader = new Asn1Encoder(value.j);
				int index = 0;
				Asn1Encoder entry = null;
				while ((true))
				{
					try
					{
						entry = reader.h(index);
					}
					catch (Exception )
					{
						break;
					}
					string extensionOid = entry.x(0);
					Asn1Encoder extensionValue = entry.h(1);
					hdX extension = new hdX();
					extension.D.v = extensionOid;
					extension.a.j = extensionValue.dro;
					extension.S.J = false;
					extensions.A(extension);
					index++;
				}
			}
			hdW result = extensions;
			return result;
		}
		
		/// <summary>
		/// Converts decoded extensions into CertExtension objects; critical is true only when S.y()
		/// holds and the first flag byte is non-zero, so an absent flag reads as not critical.
		/// </summary>
		public static AttributeList ParseCertificateRequestAttributes( hdW extensions)
		{
			AttributeList list = new AttributeList();
			for (int i = 0; (i < extensions.D()); i++)
			{
				hdX extension = (hdX)extensions.Q(i);
				list.Add(new CertExtension(extension.D.v, extension.a.j, (extension.S.y() && extension.S.j[0] != 0)));
			}
			AttributeList result = list;
			return result;
		}
		
		/// <summary>
		/// Reads a whole file in 64 KiB chunks. A file that file.c() rejects returns EmptyBytes
		/// instead of throwing; any failure while reading throws 305 with the path. The stream is
		/// closed inside the try and again in finally, where errors are ignored.
		/// </summary>
		public static byte[] ReadFileBytes( string path)
		{
			PathHelper file = new PathHelper(path);
			if ((!file.c()))
			{
				return SynchronizedComponent.EmptyBytes;
			}
			ByteBuffer2 contents = new ByteBuffer2();
			byte[] buffer = new byte[65536];
			int count = 0;
			FileContentStream stream = null;
			try
			{
				stream = new FileContentStream(file);
				while (((count = stream.kk(buffer)) > 0))
				{
					contents.A(buffer, 0, count);
				}
				stream.kk();
			}
			catch (Exception )
			{
				throw new TlsException(305, ("Could not read file (" + file.y() + ")."));
			}
			finally
			{
				if ((stream != null))
				{
					try
					{
						stream.kk();
					}
					catch (Exception )
					{
					}
				}
			}
			byte[] result = contents.c();
			return result;
		}
		
		/// <summary>
		/// Picks the PEM label by substring, most specific first, so RSA, DSA and EC labels are
		/// tried before the generic PRIVATE KEY. The algorithm OID read from the DER selects the
		/// key class, and password is passed as "". Any OID outside RSA, DSA, EC and the two EdDSA
		/// OIDs, including "" when the OID cannot be read, throws.
		/// </summary>
		public static AsymmetricKeyBase ParsePrivateKey( string pem)
		{
			AsymmetricKeyBase key = null;
			byte[] der = null;
			string password = "";
			if ((pem.Contains("RSA PRIVATE KEY")))
			{
				der = StringUtil.D(StringUtil.fR(pem), "RSA PRIVATE KEY");
			}
			else
			{
				if ((pem.Contains("DSA PRIVATE KEY")))
				{
					der = StringUtil.D(StringUtil.fR(pem), "DSA PRIVATE KEY");
				}
				else
				{
					if ((pem.Contains("EC PRIVATE KEY")))
					{
						der = StringUtil.D(StringUtil.fR(pem), "EC PRIVATE KEY");
					}
					else
					{
						der = StringUtil.D(StringUtil.fR(pem), "PRIVATE KEY");
					}
				}
			}
			string oid = KeyFormats.GetPrivateKeyAlgorithmOid(der);
			if ((oid.Equals("1.2.840.113549.1.1.1")))
			{
				key = new EncryptedPkcs1RsaKey(der, password);
			}
			else
			{
				if ((oid.Equals("1.2.840.10040.4.1")))
				{
					key = new DsaPkcs1Key(der, password);
				}
				else
				{
					if ((oid.Equals("1.2.840.10045.2.1")))
					{
						key = new EcPkcs8Key(der, password);
					}
					else
					{
						if ((oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113")))
						{
							key = new EdDsaPkcs8Key(der, password);
						}
						else
						{
							throw new TlsException("Unsupported private key algorithm: " + oid);
						}
					}
				}
			}
			AsymmetricKeyBase result = key;
			return result;
		}
		
		/// <summary>
		/// Same approach for public keys, matched on "RSA PUBLIC", "DSA PUBLIC", "EC PUBLIC" and
		/// then any "PUBLIC"; text without PUBLIC throws 271. Only RSA, DSA and EC OIDs are
		/// handled; EdDSA keys or DER whose OID cannot be read reach the unknown-OID error.
		/// </summary>
		public static AsymmetricKeyBase ParsePublicKey( string pem)
		{
			AsymmetricKeyBase key = null;
			byte[] der = null;
			string password = "";
			if ((pem.Contains("RSA PUBLIC")))
			{
				der = StringUtil.D(StringUtil.fR(pem), "RSA PUBLIC KEY");
			}
			else
			{
				if ((pem.Contains("DSA PUBLIC")))
				{
					der = StringUtil.D(StringUtil.fR(pem), "DSA PUBLIC KEY");
				}
				else
				{
					if ((pem.Contains("EC PUBLIC")))
					{
						der = StringUtil.D(StringUtil.fR(pem), "EC PUBLIC KEY");
					}
					else
					{
						if ((pem.Contains("PUBLIC")))
						{
							der = StringUtil.D(StringUtil.fR(pem), "PUBLIC KEY");
						}
						else
						{
							string message = "The key format is unknown";
							throw new TlsException(271, message);
						}
					}
				}
			}
			string oid = KeyFormats.GetPublicKeyAlgorithmOid(der);
			if ((oid.Equals("1.2.840.113549.1.1.1")))
			{
				key = new Pkcs8RsaKey(der, password);
			}
			else
			{
				if ((oid.Equals("1.2.840.10040.4.1")))
				{
					key = new DsaPkcs8Key(der, password);
				}
				else
				{
					if ((oid.Equals("1.2.840.10045.2.1")))
					{
						key = new EcPublicKey(der, password);
					}
					else
					{
						string message = ("Cannot open certificate store: unknown algorithm OID: " + oid);
						throw new TlsException(271, message);
					}
				}
			}
			AsymmetricKeyBase result = key;
			return result;
		}
		
		/// <summary>
		/// Turns KeyMaterial into a key object by KeyKind: 1 RSA, 2 DSA, 3 EC, 4 EdDSA; any other
		/// kind returns null. Each non-empty component is wrapped as FactorFormatter(1, …) and
		/// empty ones are left unset before the Build method runs with name. For EC, the point and
		/// curve index are set only when both coordinates are present.
		/// </summary>
		public static AsymmetricKeyBase CreateKeyObject( KeyMaterial material, string name)
		{
			AsymmetricKeyBase key = null;
			if ((material.KeyKind == 1))
			{
				RsaKey rsaKey = new RsaKey();
				if (((material.RsaParameters.Modulus != null) && (material.RsaParameters.Modulus.Length > 0)))
				{
					rsaKey.Modulus = new FactorFormatter(1, material.RsaParameters.Modulus);
				}
				if (((material.RsaParameters.Exponent != null) && (material.RsaParameters.Exponent.Length > 0)))
				{
					rsaKey.PublicExponent = new FactorFormatter(1, material.RsaParameters.Exponent);
				}
				if (((material.RsaParameters.D != null) && (material.RsaParameters.D.Length > 0)))
				{
					rsaKey.PrivateExponent = new FactorFormatter(1, material.RsaParameters.D);
				}
				if (((material.RsaParameters.P != null) && (material.RsaParameters.P.Length > 0)))
				{
					rsaKey.Prime1 = new FactorFormatter(1, material.RsaParameters.P);
				}
				if (((material.RsaParameters.Q != null) && (material.RsaParameters.Q.Length > 0)))
				{
					rsaKey.Prime2 = new FactorFormatter(1, material.RsaParameters.Q);
				}
				if (((material.RsaParameters.DP != null) && (material.RsaParameters.DP.Length > 0)))
				{
					rsaKey.Exponent1 = new FactorFormatter(1, material.RsaParameters.DP);
				}
				if (((material.RsaParameters.DQ != null) && (material.RsaParameters.DQ.Length > 0)))
				{
					rsaKey.Exponent2 = new FactorFormatter(1, material.RsaParameters.DQ);
				}
				if (((material.RsaParameters.InverseQ != null) && (material.RsaParameters.InverseQ.Length > 0)))
				{
					rsaKey.Coefficient = new FactorFormatter(1, material.RsaParameters.InverseQ);
				}
				rsaKey.BuildKeyParameters(name);
				key = rsaKey;
			}
			else
			{
				if ((material.KeyKind == 3))
				{
					EcKey ecKey = new EcKey();
					if (((((material.EcKeyValues.h != null && material.EcKeyValues.W != null) && (material.EcKeyValues.h.Length > 0)) && ((material.EcKeyValues.W.Length > 0)))))
					{
						ecKey.PointX = new FactorFormatter(1, material.EcKeyValues.h);
						ecKey.PointY = new FactorFormatter(1, material.EcKeyValues.W);
						ecKey.CurveIndex = material.EcKeyValues.q;
					}
					if (((material.EcKeyValues.N != null && (material.EcKeyValues.N.Length > 0))))
					{
						ecKey.PrivateScalar = new FactorFormatter(1, material.EcKeyValues.N);
					}
					ecKey.BuildEcKeyParameters(name);
					key = ecKey;
				}
				else
				{
					if ((material.KeyKind == 4))
					{
						key = new EdDsaKey(material.EdDsaKeyValues.q, material.EdDsaKeyValues.B, material.EdDsaKeyValues.C, "", name);
					}
					else
					{
						if ((material.KeyKind == 2))
						{
							DsaKey dsaKey = new DsaKey();
							if (((material.DsaParameters.P != null) && (material.DsaParameters.P.Length > 0)))
							{
								dsaKey.DsaPrime = new FactorFormatter(1, material.DsaParameters.P);
							}
							if (((material.DsaParameters.Q != null) && (material.DsaParameters.Q.Length > 0)))
							{
								dsaKey.DsaSubprime = new FactorFormatter(1, material.DsaParameters.Q);
							}
							if (((material.DsaParameters.G != null) && (material.DsaParameters.G.Length > 0)))
							{
								dsaKey.DsaGenerator = new FactorFormatter(1, material.DsaParameters.G);
							}
							if (((material.DsaParameters.Y != null) && (material.DsaParameters.Y.Length > 0)))
							{
								dsaKey.DsaPublicValue = new FactorFormatter(1, material.DsaParameters.Y);
							}
							if (((material.DsaParameters.X != null) && (material.DsaParameters.X.Length > 0)))
							{
								dsaKey.DsaPrivateValue = new FactorFormatter(1, material.DsaParameters.X);
							}
							dsaKey.BuildDsaKeyParameters(name);
							key = dsaKey;
						}
					}
				}
			}
			AsymmetricKeyBase result = key;
			return result;
		}
		
		/// <summary>
		/// Exports KeyMaterial as PEM through the per-algorithm writers; EC and EdDSA are written
		/// with publicOnly false, so their private part is included when present, and an unknown
		/// kind gives "".
		/// </summary>
		public static string ExportKey( KeyMaterial material)
		{
			string pem;
			switch(material.KeyKind) 
			{
				case 1:
					pem = KeyFormats.ExportRsaPem(material.RsaParameters);
					break;
				case 2:
					pem = KeyFormats.ExportDsaPem(material.DsaParameters);
					break;
				case 3:
					pem = KeyFormats.ExportEcPem(material.EcKeyValues, false);
					break;
				case 4:
					pem = KeyFormats.ExportEdPem(material.EdDsaKeyValues, false);
					break;
				default :
					pem = "";
					break;
			}
			return pem;
		}
		
		/// <summary>
		/// Copies a key object's components into material, the inverse of CreateKeyObject.
		/// material.Reset() runs before anything is copied, and only non-null components are copied
		/// afterwards. EC and EdDSA set KeyKind from key.KeyType, which is 3 or 4 in those
		/// branches; a KeyType outside 1 to 4 copies nothing after the reset.
		/// </summary>
		public static void ImportKeyObject( KeyMaterial material, AsymmetricKeyBase key)
		{
			material.Reset();
			if ((key.KeyType == 1))
			{
				RsaKey rsaKey = (RsaKey)key;
				material.KeyKind = 1;
				if ((rsaKey.PublicExponent != null))
				{
					material.RsaParameters.Exponent = rsaKey.PublicExponent.O();
				}
				if ((rsaKey.Modulus != null))
				{
					material.RsaParameters.Modulus = rsaKey.Modulus.O();
				}
				if ((rsaKey.Prime1 != null))
				{
					material.RsaParameters.P = rsaKey.Prime1.O();
				}
				if ((rsaKey.Prime2 != null))
				{
					material.RsaParameters.Q = rsaKey.Prime2.O();
				}
				if ((rsaKey.Exponent1 != null))
				{
					material.RsaParameters.DP = rsaKey.Exponent1.O();
				}
				if ((rsaKey.Exponent2 != null))
				{
					material.RsaParameters.DQ = rsaKey.Exponent2.O();
				}
				if ((rsaKey.Coefficient != null))
				{
					material.RsaParameters.InverseQ = rsaKey.Coefficient.O();
				}
				if ((rsaKey.PrivateExponent != null))
				{
					material.RsaParameters.D = rsaKey.PrivateExponent.O();
				}
			}
			else
			{
				if ((key.KeyType == 2))
				{
					DsaKey dsaKey = (DsaKey)key;
					material.KeyKind = 2;
					if ((dsaKey.DsaPrime != null))
					{
						material.DsaParameters.P = dsaKey.DsaPrime.O();
					}
					if ((dsaKey.DsaSubprime != null))
					{
						material.DsaParameters.Q = dsaKey.DsaSubprime.O();
					}
					if ((dsaKey.DsaGenerator != null))
					{
						material.DsaParameters.G = dsaKey.DsaGenerator.O();
					}
					if ((dsaKey.DsaPublicValue != null))
					{
						material.DsaParameters.Y = dsaKey.DsaPublicValue.O();
					}
					if ((dsaKey.DsaPrivateValue != null))
					{
						material.DsaParameters.X = dsaKey.DsaPrivateValue.O();
					}
				}
				else
				{
					if ((key.KeyType == 3))
					{
						EcKey ecKey = (EcKey)key;
						material.KeyKind = ecKey.KeyType;
						if ((ecKey.PointX != null))
						{
							material.EcKeyValues.h = ecKey.PointX.O();
						}
						if ((ecKey.PointY != null))
						{
							material.EcKeyValues.W = ecKey.PointY.O();
						}
						if ((ecKey.PrivateScalar != null))
						{
							material.EcKeyValues.N = ecKey.PrivateScalar.O();
						}
						material.EcKeyValues.q = ecKey.CurveIndex;
					}
					else
					{
						if ((key.KeyType == 4))
						{
							EdDsaKey edKey = (EdDsaKey)key;
							material.KeyKind = edKey.KeyType;
							material.EdDsaKeyValues.q = edKey.CurveId;
							if ((edKey.GetKeyParameters() != null))
							{
								material.EdDsaKeyValues.B = edKey.PublicKeyBytes;
							}
							if ((edKey.GetKeyData() != null))
							{
								material.EdDsaKeyValues.C = edKey.PrivateKeyBytes;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Loads a PPK key file into material. The private blob is decrypted with the password
		/// through DecryptPkcs8Key, the MAC is checked before any key field is read, and the key
		/// type string at the start of the public blob decides how both blobs are read. A wrong
		/// password shows up either as a MAC mismatch or as a failed read in a blob, both reported
		/// as 280.
		/// </summary>
		public static void ImportPuttyKey( KeyMaterial material, string text, string password)
		{
			RegexMatcher match = KeyFormats.PuttyKeyRegex.Match(text);
			if ((!match.HasMatch()))
			{
				throw new TlsException(271, "Cannot open certificate store: PPK encoding method is unknown.");
			}
			// Group numbers follow PuttyKeyPattern: 7 encryption, 10 public lines, 12 private
			// lines.
			string encryption = match.GroupValue(7);
			string publicLines = match.GroupValue(10);
			string privateLines = match.GroupValue(12);
			// Both blobs go through StringUtil.fB and EnsurePositiveInteger; only the private one
			// is decrypted.
			ByteBuffer4 privateData = new ByteBuffer4(KeyFormats.DecryptPkcs8Key(KeyFormats.EnsurePositiveInteger(StringUtil.fB(privateLines)), password, encryption));
			ByteBuffer4 publicData = new ByteBuffer4(KeyFormats.EnsurePositiveInteger(StringUtil.fB(publicLines)));
			// Private-MAC: HMAC-SHA1 keyed by SHA1 of the label and, when encrypted, the password; a version 1 file covers only the private blob.
			ByteBuffer4 macData = new ByteBuffer4();
			// The MAC input is key type, encryption, comment, public blob and private blob, each
			// written with its length prefix, in exactly this order.
			macData.WriteBytesWithLength(StringUtil.fB(match.GroupValue(2)));
			macData.WriteBytesWithLength(StringUtil.fB(encryption));
			// The comment group can end with a carriage return in CRLF files, because '.' in the
			// pattern stops only at a line feed; trimming it keeps the MAC input equal to the
			// comment text.
			macData.WriteBytesWithLength(StringUtil.fB(match.GroupValue(8).TrimEnd('\r')));
			macData.WriteBytesWithLength(publicData.ToArray());
			macData.WriteBytesWithLength(privateData.ToArray());
			System.Security.Cryptography.KeyedHashAlgorithm hmac = CryptoUtil.CreateKeyedHashAlgorithm("hmacsha1");
			CryptoUtil.SetHashKey(hmac, CryptoUtil.ComputeHashOf("SHA1", StringUtil.fB("putty-private-key-file-mac-key" + ((StringUtil.MF(encryption, "none")) ? "" : password))));
			byte[] mac = hmac.ComputeHash((match.GroupValue(1) == "1") ? privateData.ToArray() : macData.ToArray());
			// The computed MAC goes through EncodeHex and GetEncodedString and is compared with
			// group 13 by StringUtil.MF.
			if ((!StringUtil.MF(Utilities.GetEncodedString(Utilities.EncodeHex(mac, false), "ISO8859-1"), match.GroupValue(13))))
			{
				throw new TlsException(280, "Error decoding key: password was incorrect.");
			}
			string keyType = "";
			try
			{
				// The public blob starts with the key type as a length-prefixed string; a
				// malformed blob is reported as 271 with the inner exception attached.
				keyType = publicData.ReadLengthPrefixedString();
			}
			catch (TlsException ex)
			{
				string message = "Cannot open certificate store: unknown key structure. Please verify that the PEM data is correctly encoded.";
				throw new TlsException(ex, 271, message);
			}
			if ((StringUtil.MF(keyType, "ssh-rsa")))
			{
				material.KeyKind = 1;
				try
				{
					// RSA reads exponent then modulus from the public blob and D, P, Q and
					// InverseQ from the private blob; DP and DQ are not read here.
					material.RsaParameters.Exponent = publicData.ReadLengthPrefixedBytes();
					material.RsaParameters.Modulus = publicData.ReadLengthPrefixedBytes();
					material.RsaParameters.D = privateData.ReadLengthPrefixedBytes();
					material.RsaParameters.P = privateData.ReadLengthPrefixedBytes();
					material.RsaParameters.Q = privateData.ReadLengthPrefixedBytes();
					material.RsaParameters.InverseQ = privateData.ReadLengthPrefixedBytes();
				}
				catch (Exception )
				{
					string message = "Error decoding key: password was incorrect.";
					throw new TlsException(280, message);
				}
			}
			else
			{
				if ((StringUtil.MF(keyType, "ssh-dss")))
				{
					material.KeyKind = 2;
					try
					{
						// DSA reads P, Q, G and Y from the public blob and X from the private
						// blob.
						material.DsaParameters.P = publicData.ReadLengthPrefixedBytes();
						material.DsaParameters.Q = publicData.ReadLengthPrefixedBytes();
						material.DsaParameters.G = publicData.ReadLengthPrefixedBytes();
						material.DsaParameters.Y = publicData.ReadLengthPrefixedBytes();
						material.DsaParameters.X = privateData.ReadLengthPrefixedBytes();
					}
					catch (Exception )
					{
						string message = "Error decoding key: password was incorrect.";
						throw new TlsException(280, message);
					}
				}
				else
				{
					if ((StringUtil.MF(keyType, "ssh-ed25519") || StringUtil.MF(keyType, "ssh-ed448")))
					{
						material.KeyKind = 4;
						byte[] privateBytes;
						byte[] publicBytes;
						try
						{
							// EdDSA reads the private bytes and the public key bytes that follow
							// the type string; ssh-ed25519 maps to curve 3 and ssh-ed448 to 4.
							privateBytes = privateData.ReadLengthPrefixedBytes();
							publicBytes = publicData.ReadLengthPrefixedBytes();
						}
						catch (Exception )
						{
							string message = "Error decoding key: password was incorrect.";
							throw new TlsException(280, message);
						}
						int curve = (StringUtil.MF(keyType, "ssh-ed25519")) ? 3 : 4;
						material.EdDsaKeyValues.q = curve;
						material.EdDsaKeyValues.B = publicBytes;
						material.EdDsaKeyValues.C = privateBytes;
					}
					else
					{
						if ((StringUtil.MF(keyType, "ecdsa-sha2-nistp256") || StringUtil.MF(keyType, "ecdsa-sha2-nistp384") || StringUtil.MF(keyType, "ecdsa-sha2-nistp521")))
						{
							material.KeyKind = 3;
							try
							{
								// ECDSA: the public blob names the curve again after the type;
								// SshNameToOid and EcCurveHelper.D turn it into the curve index,
								// the encoded point supplies X and Y, and the private blob holds
								// the scalar.
								string curveOid = EcKey.SshNameToOid(publicData.ReadLengthPrefixedString());
								material.EcKeyValues.q = EcCurveHelper.D(curveOid);
								EcAffinePoint point = EcKey.DecodePoint(publicData.ReadLengthPrefixedBytes(), curveOid);
								material.EcKeyValues.h = point.X().O();
								material.EcKeyValues.W = point.Y().O();
								material.EcKeyValues.N = privateData.ReadLengthPrefixedBytes();
							}
							catch (Exception )
							{
								string message = "Error decoding key: password was incorrect.";
								throw new TlsException(280, message);
							}
						}
						else
						{
							throw new TlsException(271, "Cannot open certificate store: unrecognized SSH public key algorithm.");
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Fills material from JSON Web Key text. kty must be RSA (KeyKind 1) or EC (KeyKind 3);
		/// anything else, or a missing kty, throws 271. Every top-level member is also stored in
		/// material.Attributes under "JWK_&lt;index&gt;_&lt;name&gt;". After the scan RSA needs n
		/// and e and EC needs x and y; the other members are optional.
		/// </summary>
		public static void ImportJwk( KeyMaterial material, string json)
		{
			JsonTreeReader reader = new JsonTreeReader(null, new object());
			reader.SetContentFlags(1);
			reader.SetValidateContent(true);
			reader.SetBuildDom(true);
			reader.WriteText(json);
			if ((reader.TrySelectPath("/json/kty")))
			{
				string keyType = reader.GetNodeText();
				if ((keyType.Equals("RSA")))
				{
					material.KeyKind = 1;
				}
				else
				{
					if ((keyType.Equals("EC")))
					{
						material.KeyKind = 3;
					}
					else
					{
						throw new TlsException(271, "Unsupported 'kty'.");
					}
				}
			}
			else
			{
				throw new TlsException(271, "No 'kty' found.");
			}
			reader.SelectPathOrThrow("/json/");
			AttributeList nodes = reader.GetSelectedNodes();
			// Each child of /json/ is visited once, and its text is read by selecting its own
			// path.
			for (int i = 0; (i < nodes.p()); i++)
			{
				PathNode2 node = (PathNode2)nodes.L(i);
				string name = node.GetName();
				reader.SelectPathOrThrow(("/json/" + name));
				string value = reader.GetNodeText();
				if ((material.KeyKind == 3))
				{
					if (("crv".Equals(name)))
					{
						// crv values P-256, P-384 and P-521 map to curve indices 0, 1 and 2, the
						// same indices ExportEcPem accepts; any other crv throws 271.
						if (("P-256".Equals(value)))
						{
							material.EcKeyValues.q = 0;
						}
						else
						{
							if (("P-384".Equals(value)))
							{
								material.EcKeyValues.q = 1;
							}
							else
							{
								if (("P-521".Equals(value)))
								{
									material.EcKeyValues.q = 2;
								}
								else
								{
									throw new TlsException(271, "Unsupported 'crv' value.");
								}
							}
						}
					}
					else
					{
						// x, y and d are decoded with StringUtil.p, the same call used for the RSA
						// members, and their order relative to crv does not matter.
						if (("x".Equals(name)))
						{
							material.EcKeyValues.h = StringUtil.p(value);
						}
						else
						{
							if (("y".Equals(name)))
							{
								material.EcKeyValues.W = StringUtil.p(value);
							}
							else
							{
								if (("d".Equals(name)))
								{
									material.EcKeyValues.N = StringUtil.p(value);
								}
							}
						}
					}
				}
				if ((material.KeyKind == 1))
				{
					// For RSA every member's text is decoded with StringUtil.p, but only the eight
					// names below are stored.
					byte[] data = StringUtil.p(value);
					if (("n".Equals(name)))
					{
						material.RsaParameters.Modulus = data;
					}
					else
					{
						if (("e".Equals(name)))
						{
							material.RsaParameters.Exponent = data;
						}
						else
						{
							if (("d".Equals(name)))
							{
								material.RsaParameters.D = data;
							}
							else
							{
								if (("p".Equals(name)))
								{
									material.RsaParameters.P = data;
								}
								else
								{
									if (("q".Equals(name)))
									{
										material.RsaParameters.Q = data;
									}
									else
									{
										if (("dp".Equals(name)))
										{
											material.RsaParameters.DP = data;
										}
										else
										{
											if (("dq".Equals(name)))
											{
												material.RsaParameters.DQ = data;
											}
											else
											{
												if (("qi".Equals(name)))
												{
													material.RsaParameters.InverseQ = data;
												}
											}
										}
									}
								}
							}
						}
					}
				}
				// The raw text of every member, known or not, is stored under a key combining the
				// reader's current index and the member name.
				LockSignal.N(material.Attributes, ("JWK_" + reader.GetCurrentIndex() + "_" + name), value);
			}
			if ((material.KeyKind == 1))
			{
				if (((material.RsaParameters.Modulus == null) || (material.RsaParameters.Exponent == null)))
				{
					throw new TlsException(271, "RSA's 'n' and/or 'e' header is missing.");
				}
			}
			if ((material.KeyKind == 3))
			{
				if (((material.EcKeyValues.h == null) || (material.EcKeyValues.W == null)))
				{
					throw new TlsException(271, "ECDSA's 'x' and/or 'y' header is missing.");
				}
			}
		}
		
		/// <summary>
		/// Chooses private or public parsing by whether text contains "PRIVATE KEY", then copies
		/// the parsed key into material through ImportKeyObject, which calls material.Reset()
		/// first.
		/// </summary>
		public static void ImportPrivateKeyText( KeyMaterial material, string text)
		{
			AsymmetricKeyBase key = null;
			if ((text.Contains("PRIVATE KEY")))
			{
				key = KeyFormats.ParsePrivateKey(text);
			}
			else
			{
				key = KeyFormats.ParsePublicKey(text);
			}
			KeyFormats.ImportKeyObject(material, key);
		}
		
		/// <summary>
		/// Reads the algorithm OID where a PKCS#8 private key keeps it; any decoding failure
		/// returns "", which ParsePrivateKey reports as an unsupported algorithm.
		/// </summary>
		public static string GetPrivateKeyAlgorithmOid( byte[] der)
		{
			try
			{
				Asn1Encoder reader = new Asn1Encoder(der);
				reader.I();
				reader.x();
				reader.I();
				return reader.qc();
			}
			catch (Exception )
			{
			}
			return "";
		}
		
		/// <summary>
		/// Reads the OID from the first element of the first element, where SubjectPublicKeyInfo
		/// keeps its algorithm identifier; failures return "".
		/// </summary>
		public static string GetPublicKeyAlgorithmOid( byte[] der)
		{
			try
			{
				Asn1Encoder reader = new Asn1Encoder(der);
				reader.qn();
				return reader.hW(0).hW(0).qc();
			}
			catch (Exception )
			{
			}
			return "";
		}
		
		/// <summary>
		/// Cuts text at each "-----BEGIN CERTIFICATE-----" marker, passing the bounds of each piece
		/// to StringUtil.iL and the tail to StringUtil.MR before parts.RemoveItem. With markers at
		/// 0 and 120 in a 300-character text, the bounds are 0 to 120 and then 120 to the end; text
		/// before the first marker becomes a piece of its own. Text with no marker yields one
		/// piece, so the array has at least one element even for "".
		/// </summary>
		public static string[] SplitCertificates( string text)
		{
			StringList parts = new StringList();
			int start = 0;
			int position = 0;
			while (true)
			{
				position = text.IndexOf("-----BEGIN CERTIFICATE-----", position);
				// A marker at the current start is not a cut; position then advances past it and
				// the search continues.
				if ((position > start))
				{
					parts.RemoveItem(StringUtil.iL(text, start, position));
					start = position;
				}
				else
				{
					if ((position < 0))
					{
						if ((start >= 0))
						{
							parts.RemoveItem(StringUtil.MR(text, start));
						}
						break;
					}
				}
				// Advancing by one keeps IndexOf from finding the same marker again on the next
				// pass.
				position++;
			}
			string[] result = parts.ToArray();
			return result;
		}
		
		/// <summary>
		/// Returns true at the first piece whose Certificate, built with (7, piece, "", "*"), gives
		/// IsValid() bytes that ByteBuffer2.O matches with those of certificate.
		/// </summary>
		public static bool ContainsCertificate( string text, Certificate certificate)
		{
			string[] parts = KeyFormats.SplitCertificates(text);
			for (int i = 0; (i < parts.Length); i++)
			{
				Certificate candidate = new Certificate(7, parts[i], "", "*");
				if ((ByteBuffer2.O(candidate.IsValid(), certificate.IsValid())))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Adds certificate to chain, then repeatedly searches pool for a certificate whose
		/// normalized GetKeyAlgorithm() DN equals the normalized GetSignatureAlgorithm() DN of the
		/// current one and whose key verifies the current signature; each match is appended and
		/// becomes current. The walk ends when no candidate matches, and when StringUtil.fY(pool)
		/// holds only certificate is added.
		/// </summary>
		public static void BuildCertificateChain( Certificate certificate, string pool, AttributeList chain)
		{
			chain.Add(certificate);
			if ((StringUtil.fY(pool)))
			{
				return;
			}
			string[] parts = KeyFormats.SplitCertificates(pool);
			AttributeList candidates = new AttributeList();
			int i;
			Certificate candidate;
			for (i = 0; (i < parts.Length); i++)
			{
				candidate = new Certificate(7, parts[i], "", "*");
				candidates.Add(candidate);
			}
			Certificate current = certificate;
			while (true)
			{
				string issuerName = KeyFormats.NormalizeDn(current.GetSignatureAlgorithm());
				for (i = 0; (i < candidates.p()); i++)
				{
					candidate = (Certificate)candidates.L(i);
					try
					{
						// NormalizeDn makes the name test independent of attribute order and name
						// case, and VerifySignature then confirms the link with the candidate's
						// key.
						if (((KeyFormats.NormalizeDn(candidate.GetKeyAlgorithm()).Equals(issuerName) && KeyFormats.VerifySignature(current.IsValid(), candidate.IsValid()))))
						{
							current = candidate;
							chain.Add(candidate);
							break;
						}
					}
					catch (System.Security.Cryptography.CryptographicException )
					{
						// A CryptographicException, such as an unsupported hash OID, ends only the
						// inner search; i still indexes that candidate, so the outer loop calls
						// candidates.O(i) on it and searches again from the same current
						// certificate.
						break;
					}
				}
				// i equals the count only when the inner loop checked every candidate without a
				// match or a break.
				if ((i >= candidates.p()))
				{
					break;
				}
				candidates.O(i);
			}
		}
		
		/// <summary>
		/// Two nulls are equal and a single null is not; otherwise both arrays are wrapped as
		/// FactorFormatter(1, …) and compared with Equals rather than byte by byte.
		/// </summary>
		public static bool KeyValuesEqual( byte[] first, byte[] second)
		{
			if (((first == null) && (second == null)))
			{
				return true;
			}
			else
			{
				if (((first == null) || (second == null)))
				{
					return false;
				}
			}
			FactorFormatter firstValue = new FactorFormatter(1, first);
			FactorFormatter secondValue = new FactorFormatter(1, second);
			bool equal = firstValue.Equals(secondValue);
			return equal;
		}
		
		/// <summary>
		/// Loads a certificate store from source, passing 2 to aC when file.c() accepts source as a
		/// path and 3 otherwise, and returns each entry as CERTIFICATE PEM text. When output is
		/// given every PEM is also appended to output[0], and a null output[0] acts as empty under
		/// +=.
		/// </summary>
		public static AttributeList ExtractCertificatePem( string source, string password, string[] output)
		{
			hTr store = new hTr();
			PathHelper file = new PathHelper(source);
			store.aC((file.c() ? 2 : 3), StringUtil.fR(source), password);
			AttributeList certificates = new AttributeList();
			for (int i = 0; (i < store.b.p()); i++)
			{
				hTh entry = (hTh)store.b.L(i);
				string pem = StringUtil.fL(StringUtil.t(entry.K.L(), "CERTIFICATE"));
				certificates.Add(pem);
				if ((output != null))
				{
					output[0] += pem;
				}
			}
			AttributeList result = certificates;
			return result;
		}
	}
}
