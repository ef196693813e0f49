/*
 * Parses asymmetric key material into a KeyMaterialStore from JWK JSON, PEM (per-algorithm,
 * SubjectPublicKeyInfo and PKCS#8, optionally PBES2-encrypted), the SSH2 encrypted private
 * container, OpenSSH public lines and blobs, and openssh-key-v1 private keys, and also generates
 * new keys by algorithm name. Each parser first settles KeyType (1 RSA, 2 DSA, 3 EC, 4 for the
 * OKP/Edwards family) and then fills only the matching parameter set, plus string Attributes. The
 * PEM and PKCS#8 private paths converge on ReadKeyStructure, which walks the DER tree by element
 * index. ReadAlgorithmOid and ReadPkcs8AlgorithmOid probe the algorithm OID without throwing.
 * Errors are raised as CryptoException, with codes 271 and 280 as used here.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;

namespace MongoDbProvider { 
	internal sealed partial class KeyParser {
		/// <summary>
		/// Reads a JSON Web Key. kty is checked first because it decides how every later member is
		/// read, and a missing or unknown kty throws 271. Each top-level member is then mapped into
		/// the parameter set for that type. For example {"kty":"EC","crv":"P-384","x":...,"y":...}
		/// gives KeyType 3 and CurveId 1. Every member, including ones the key does not use, is
		/// also copied to Attributes.
		/// </summary>
		public static void ParseJwk(KeyMaterialStore key, string json) {
			JsonPathReader reader = new JsonPathReader(null, new object());
			reader.SetFormat(1);
			reader.SetBuildDom(true);
			reader.SetRelaxed(true);
			// The DOM is built so that HasPath, SetPath and GetChildren below can navigate the
			// parsed tree, with the root object addressed as /json.
			reader.Parse(json);
			if (reader.HasPath("/json/kty")) {
				string keyTypeName = reader.GetValue();
				if (keyTypeName.Equals("RSA")) {
					key.KeyType = 1;
				} else if (keyTypeName.Equals("EC")) {
					key.KeyType = 3;
				} else if (keyTypeName.Equals("OKP")) {
					key.KeyType = 4;
				} else {
					throw new CryptoException(271, "Unsupported 'kty'.");
				}
			} else {
				throw new CryptoException(271, "No 'kty' found.");
			}
			// Only the direct children of the root object are visited; nested members are not
			// walked.
			reader.SetPath("/json/");
			CertificateList children = reader.GetChildren();
			for (int i = 0; i < children.GetCount(); i++) {
				JsonNode node = (JsonNode)children.GetItem(i);
				string name = node.GetName();
				reader.SetPath("/json/" + name);
				string value = reader.GetValue();
				// Members a type does not use, such as kid or use, match none of the three blocks
				// and only reach Attributes.
				if (key.KeyType == 3) {
					if ("crv".Equals(name)) {
						if ("P-256".Equals(value)) {
							key.EcParams.CurveId = 0;
						} else if ("P-384".Equals(value)) {
							key.EcParams.CurveId = 1;
						} else if ("P-521".Equals(value)) {
							key.EcParams.CurveId = 2;
						} else {
							throw new CryptoException(271, "Unsupported 'crv' value.");
						}
					} else if ("x".Equals(name)) {
						key.EcParams.PublicX = ByteUtilities.FromBase64Url(value);
					} else if ("y".Equals(name)) {
						key.EcParams.PublicY = ByteUtilities.FromBase64Url(value);
					} else if ("d".Equals(name)) {
						key.EcParams.PrivateKey = ByteUtilities.FromBase64Url(value);
					}
				}
				// For RSA the value is base64url-decoded before its name is checked; when no name
				// matches, the decoded bytes are discarded.
				if (key.KeyType == 1) {
					byte[] val = ByteUtilities.FromBase64Url(value);
					if ("n".Equals(name)) {
						key.RsaParams.Modulus = val;
					} else if ("e".Equals(name)) {
						key.RsaParams.Exponent = val;
					} else if ("d".Equals(name)) {
						key.RsaParams.D = val;
					} else if ("p".Equals(name)) {
						key.RsaParams.P = val;
					} else if ("q".Equals(name)) {
						key.RsaParams.Q = val;
					} else if ("dp".Equals(name)) {
						key.RsaParams.DP = val;
					} else if ("dq".Equals(name)) {
						key.RsaParams.DQ = val;
					} else if ("qi".Equals(name)) {
						key.RsaParams.InverseQ = val;
					}
				}
				if (key.KeyType == 4) {
					if ("crv".Equals(name)) {
						if ("Ed25519".Equals(value)) {
							key.EdParams.CurveId = 3;
						} else if ("Ed448".Equals(value)) {
							key.EdParams.CurveId = 4;
						} else if ("X25519".Equals(value)) {
							key.EdParams.CurveId = 5;
						} else if ("X448".Equals(value)) {
							// X448 is set through its curve OID instead of a numeric CurveId.
							key.EdParams.SetCurveOid(AsnEncoder.X448Oid);
						} else {
							throw new CryptoException(271, "Unsupported 'crv' value.");
						}
					} else if ("x".Equals(name)) {
						key.EdParams.PublicKey = ByteUtilities.FromBase64Url(value);
					} else if ("d".Equals(name)) {
						key.EdParams.SecretKey = ByteUtilities.FromBase64Url(value);
					}
				}
				// The attribute key combines the reader's value type with the member name, as in
				// JWK_<type>_kid.
				DictionaryHelper.Set(key.Attributes, "JWK_" + reader.GetValueType() + "_" + name, value);
			}
			// Only RSA and EC public parts are required once the loop ends; an OKP key without x
			// is not rejected here.
			if (key.KeyType == 1 && (key.RsaParams.Modulus == null || key.RsaParams.Exponent == null)) {
				throw new CryptoException(271, "RSA's 'n' and/or 'e' header is missing.");
			}
			if (key.KeyType == 3 && (key.EcParams.PublicX == null || key.EcParams.PublicY == null)) {
				throw new CryptoException(271, "ECDSA's 'x' and/or 'y' header is missing.");
			}
		}

		/// <summary>
		/// Chooses private or public loading by whether the text PRIVATE KEY appears anywhere in
		/// the PEM. This covers both per-algorithm headers and the PKCS#8 header. The loaded key
		/// object is then passed to ImportKey, which fills the store.
		/// </summary>
		public static void ImportPemKey(KeyMaterialStore key, string pem) {
			AsymmetricKeyBase asymmetricKey = null;
			if (pem.Contains("PRIVATE KEY")) {
				asymmetricKey = LoadPrivateKey(pem);
			} else {
				asymmetricKey = LoadPublicKey(pem);
			}
			ImportKey(key, asymmetricKey);
		}

		/// <summary>
		/// Optionally runs the input through DecodeKeyBytes, optionally decrypts a PBES2-protected
		/// EncryptedPrivateKeyInfo, and then parses the resulting PrivateKeyInfo with ParsePkcs8.
		/// Any exception, including the ones raised inside this method, is rewrapped as 271 with
		/// the original message appended.
		/// </summary>
		public static void DecodePkcs8Encrypted(KeyMaterialStore key, byte[] data, bool decode, bool encrypted, string password) {
			Asn1Reader reader = null;
			try {
				if (decode) {
					data = DecodeKeyBytes(data);
				}
				if (encrypted) {
					reader = new Asn1Reader(data);
					// The encrypted payload is the second child of the outer structure. It
					// replaces data, and after decryption it is parsed in place of the wrapper.
					data = reader.Child(0).ReadChildBytes(1);
					// Child(0).Child(0) is the encryption AlgorithmIdentifier, and its OID must be
					// PBES2. Its parameters hold the KDF AlgorithmIdentifier at Child(1).Child(0)
					// and the cipher AlgorithmIdentifier at Child(1).Child(1).
					string oid3 = reader.Child(0).Child(0).ReadOid();
					string oid = reader.Child(0).Child(0).Child(1).Child(0).ReadOid();
					Asn1Reader kdfParams = reader.Child(0).Child(0).Child(1).Child(0).Child(1);
					byte[] salt = kdfParams.ReadValue();
					int iterationCount = kdfParams.ReadInt();
					// The PRF defaults to HMAC-SHA1. HMAC-SHA256 is used only when a third KDF
					// parameter exists and equals the checked OID. A missing element throws, and
					// the empty catch turns that into keeping the default.
					string prf = "hmacsha1";
					try {
						if (kdfParams.Child(2).ReadOid().Equals("1.2.840.113549.2.9")) {
							prf = "hmacsha256";
						}
					} catch (Exception) {
					}
					Asn1Reader cipherParams = reader.Child(0).Child(0).Child(1).Child(1);
					string oid2 = cipherParams.ReadOid();
					byte[] iv = cipherParams.ReadValue();
					// Both OIDs are validated only after every field has been read. A malformed
					// structure therefore fails earlier with a reader exception, which is also
					// wrapped as 271.
					if (!oid.Equals("1.2.840.113549.1.5.12") || !oid3.Equals("1.2.840.113549.1.5.13")) {
						throw new CryptoException(271, "Failed to decode PKCS8 private key: Unsupported PBKDF or PBES2 algorithm.");
					}
					// The cipher OID is replaced by the cipher name passed to DecryptPbes2. Three
					// ciphers are recognised, and any other OID is reported in the error message.
					if (oid2.Equals("1.2.840.113549.3.7")) {
						oid2 = "DES-EDE3-CBC";
					} else if (oid2.Equals("2.16.840.1.101.3.4.1.2")) {
						oid2 = "AES-128-CBC";
					} else if (oid2.Equals("2.16.840.1.101.3.4.1.42")) {
						oid2 = "AES-256-CBC";
					} else {
						throw new CryptoException(271, "Failed to decode PKCS8 private key: Unsupported encryption algorithm. (OID: " + oid2 + ")");
					}
					data = DecryptPbes2(data, password, oid2, salt, false, prf, iterationCount, iv);
				}
				// With or without decryption, the algorithm OID in the PrivateKeyInfo selects the
				// key type passed to ParsePkcs8.
				int keyType = GetKeyTypeFromOid(ReadPkcs8AlgorithmOid(data));
				ParsePkcs8(key, keyType, data);
			} catch (Exception ex) {
				throw new CryptoException(271, "Failed to decode PKCS8 private key: " + CryptoException.GetMessage(ex));
			}
		}

		/// <summary>
		/// Decodes the SSH2 encrypted private container. It holds a fixed magic integer, a length
		/// word, the key type name, the cipher name, and the encrypted body, which DecryptSsh2
		/// decrypts with the password. The plaintext is then read as mpints in the order each type
		/// requires. A read failure in the body is reported as 280 with a wrong-password message.
		/// </summary>
		public static void DecodeSsh2Private(KeyMaterialStore key, byte[] data, string password) {
			data = DecodeKeyBytes(data);
			SshReader reader = new SshReader(data);
			// The magic is compared as a 32-bit integer read by SshReader; a mismatch means the
			// data is not in this format.
			if (reader.ReadInt() != 1064303083) {
				string message = "Cannot open certificate store: Invalid header in \"SSH2 ENCRYPTED PRIVATE\" data.";
				throw new CryptoException(271, message);
			}
			// This integer is read only to advance the reader.
			reader.ReadInt();
			string keyTypeName = reader.ReadString();
			string cipherName = reader.ReadString();
			data = reader.ReadBytes();
			data = DecryptSsh2(data, password, cipherName, null, true);
			// The name is lowercased so that the prefix checks below ignore case.
			keyTypeName = keyTypeName.ToLower();
			SshReader keyReader = new SshReader(data);
			if (keyTypeName.StartsWith("if-modn{sign{rsa")) {
				try {
					key.KeyType = 1;
					// A leading integer is skipped. The stored order is e, d, n, then InverseQ, q,
					// p, which differs from the order used by the other readers in this class.
					keyReader.ReadInt();
					key.RsaParams.Exponent = keyReader.ReadMpint();
					key.RsaParams.D = keyReader.ReadMpint();
					key.RsaParams.Modulus = keyReader.ReadMpint();
					key.RsaParams.InverseQ = keyReader.ReadMpint();
					key.RsaParams.Q = keyReader.ReadMpint();
					key.RsaParams.P = keyReader.ReadMpint();
				} catch (Exception) {
					string message = "Error decoding key: Password was incorrect.";
					throw new CryptoException(280, message);
				}
			} else if (keyTypeName.StartsWith("dl-modp{sign{dsa")) {
				try {
					key.KeyType = 2;
					// Two integers are skipped, and the values follow in the order p, g, q, y, x.
					keyReader.ReadInt();
					keyReader.ReadInt();
					key.DsaParams.P = keyReader.ReadMpint();
					key.DsaParams.G = keyReader.ReadMpint();
					key.DsaParams.Q = keyReader.ReadMpint();
					key.DsaParams.Y = keyReader.ReadMpint();
					key.DsaParams.X = keyReader.ReadMpint();
				} catch (Exception) {
					string message = "Error decoding key: Password was incorrect.";
					throw new CryptoException(280, message);
				}
			} else if (keyTypeName.StartsWith("ec-modp")) {
				try {
					key.KeyType = 3;
					keyReader.ReadInt();
					keyReader.ReadInt();
					key.EcParams.CurveId = EcKey.GetCurveIdFromName(keyReader.ReadString());
					// The private scalar is padded to the curve's GetFieldSize. No public point is
					// set on this path.
					key.EcParams.PrivateKey = AsnEncoder.PadToSize(keyReader.ReadMpint(), key.EcParams.GetFieldSize());
				} catch (Exception) {
					string message = "Error decoding key: Password was incorrect.";
					throw new CryptoException(280, message);
				}
			} else {
				throw new CryptoException(280, "Unsupported key type.");
			}
		}

		/// <summary>
		/// Parses a line of the form "algorithm base64 [comment]". The leading algorithm token only
		/// serves as an allow-list. The second token is the blob, and anything after it is stored
		/// as the Comment attribute. The blob carries its own algorithm name, and
		/// ParseSshPublicKeyBlob decides the key type from that.
		/// </summary>
		public static void ParseSshPublicKey(KeyMaterialStore key, string text) {
			text = text.Trim();
			if (text.StartsWith("ssh-rsa ") || text.StartsWith("ssh-dsa ") || text.StartsWith("ssh-dss ") || text.StartsWith("ssh-ed25519 ") || text.StartsWith("ssh-ed448 ") || text.StartsWith("ecdsa-sha2-nistp256 ") || text.StartsWith("ecdsa-sha2-nistp384 ") || text.StartsWith("ecdsa-sha2-nistp521 ")) {
				// For example, with "ssh-rsa AAAA... user@host" the first space is at index 7, so
				// start is 8. The next space ends the blob, and user@host becomes the Comment.
				// Without a comment, IndexOf returns -1, so the blob runs to the end of the text.
				int end = text.IndexOf(' ');
				int start = end + 1;
				end = text.IndexOf(' ', start);
				if (end > 0 && ByteUtilities.Substring(text, end + 1, text.Length).Trim().Length > 0) {
					DictionaryHelper.Set(key.Attributes, "Comment", ByteUtilities.Substring(text, end + 1, text.Length).Trim());
				}
				text = ByteUtilities.Substring(text, start, (end <= 0) ? text.Length : end);
				// The base64 text is passed as bytes, and ParseSshPublicKeyBlob decodes it with
				// DecodeKeyBytes.
				ParseSshPublicKeyBlob(key, ByteUtilities.GetBytes(text));
			} else {
				string message = "Cannot open certificate store: Unrecognized SSH public key algorithm.";
				throw new CryptoException(271, message);
			}
		}

		/// <summary>
		/// Reads an SSH wire-format public key blob, which is a length-prefixed algorithm name
		/// followed by that algorithm's fields. ssh-rsa stores e before n, and ssh-dss stores p, q,
		/// g, y. ecdsa-sha2- blobs carry a curve name string and an encoded point. ssh-ed25519
		/// blobs carry only the public key, and any earlier SecretKey on the store is dropped.
		/// </summary>
		public static void ParseSshPublicKeyBlob(KeyMaterialStore key, byte[] data) {
			data = DecodeKeyBytes(data);
			SshReader reader = new SshReader(data);
			string algorithm = "";
			// If even the name cannot be read, the input is not a blob. This is reported as 271,
			// with the original exception kept as the inner exception.
			try {
				algorithm = reader.ReadString();
			} catch (CryptoException ex) {
				string message = "Cannot open certificate store: Unknown key structure. Please verify that the PEM data is correctly encoded.";
				throw new CryptoException(ex, 271, message);
			}
			// Names are compared case-insensitively, except the ecdsa-sha2- prefix, which
			// StartsWith matches with its default comparison.
			if (ByteUtilities.EqualsIgnoreCase(algorithm, "ssh-rsa")) {
				try {
					key.KeyType = 1;
					key.RsaParams.Exponent = reader.ReadBytes();
					key.RsaParams.Modulus = reader.ReadBytes();
				} catch (Exception) {
					string message = "Error decoding key: Password was incorrect.";
					throw new CryptoException(280, message);
				}
			} else if (ByteUtilities.EqualsIgnoreCase(algorithm, "ssh-dss")) {
				try {
					key.KeyType = 2;
					key.DsaParams.P = reader.ReadBytes();
					key.DsaParams.Q = reader.ReadBytes();
					key.DsaParams.G = reader.ReadBytes();
					key.DsaParams.Y = reader.ReadBytes();
				} catch (Exception) {
					string message = "Error decoding key: Password was incorrect.";
					throw new CryptoException(280, message);
				}
			} else if (algorithm.StartsWith("ecdsa-sha2-")) {
				try {
					key.KeyType = 3;
					key.EcParams.CurveId = EcKey.GetCurveIdFromName(reader.ReadString());
					key.EcParams.SetPublicPoint(reader.ReadBytes());
				} catch (Exception) {
					string message = "Error decoding key: Password was incorrect.";
					throw new CryptoException(280, message);
				}
			} else if (ByteUtilities.EqualsIgnoreCase(algorithm, "ssh-ed25519")) {
				key.KeyType = 4;
				key.EdParams.CurveId = 3;
				key.EdParams.PublicKey = reader.ReadBytes();
				key.EdParams.SecretKey = null;
			} else {
				string message = "Cannot open certificate store: Unrecognized SSH public key algorithm.";
				throw new CryptoException(271, message);
			}
		}

		/// <summary>
		/// Decodes an openssh-key-v1 structure in order: magic, cipher name, KDF name and options,
		/// key count, the public key (skipped), and the private section, which is decrypted only
		/// when the KDF is bcrypt. The 32-byte key and 16-byte IV come from
		/// OpenSshCipherKdf.DeriveKey. Two equal check integers confirm the password before any key
		/// field is read. CryptoException passes through unchanged, and any other failure becomes
		/// 271.
		/// </summary>
		public static void DecodeOpenSshPrivate(KeyMaterialStore key, byte[] data, string password) {
			try {
				byte[] salt = new byte[0];
				byte[] derivedKey = new byte[32];
				byte[] iv = new byte[16];
				int rounds = 0;
				SshReader reader = new SshReader(data);
				string magic = reader.ReadMagic();
				if (!ByteUtilities.EqualsIgnoreCase(magic, "openssh-key-v1")) {
					throw new CryptoException("Error decoding MAGIC.");
				}
				SymmetricAlgorithm symmetricAlgorithm = null;
				string algName = reader.ReadString().ToLower();
				string kdfName = reader.ReadString();
				// With KDF none the options are a single empty string. Otherwise the length word
				// of the options string is skipped, and the salt and round count are read from
				// inside it.
				if (ByteUtilities.EqualsIgnoreCase(kdfName, "none")) {
					reader.ReadString();
				} else {
					reader.ReadInt();
					salt = reader.ReadBytes();
					rounds = reader.ReadInt();
				}
				// These reads skip the key count and the length word of the public key blob, so
				// the public key fields can be read inline below.
				reader.ReadInt();
				reader.ReadInt();
				// derivedKey and iv are output buffers filled by this call. They are used only in
				// the bcrypt branch below.
				OpenSshCipherKdf.DeriveKey(password, kdfName, salt, rounds, derivedKey, iv);
				string publicKeyType = reader.ReadString();
				// The public key is consumed field by field only to reach the private section, and
				// its values are discarded.
				if (ByteUtilities.EqualsIgnoreCase(publicKeyType, "ssh-rsa")) {
					reader.ReadBytes();
					reader.ReadBytes();
				} else if (ByteUtilities.EqualsIgnoreCase(publicKeyType, "ssh-dss")) {
					reader.ReadBytes();
					reader.ReadBytes();
					reader.ReadBytes();
					reader.ReadBytes();
				} else if (publicKeyType.StartsWith("ecdsa-sha2-")) {
					reader.ReadString();
					reader.ReadBytes();
				} else if (ByteUtilities.EqualsIgnoreCase(publicKeyType, "ssh-ed25519") || ByteUtilities.EqualsIgnoreCase(publicKeyType, "ssh-ed448")) {
					reader.ReadBytes();
				}
				// This is the length of the private section, which is ciphertext when bcrypt is
				// the KDF.
				int length = reader.ReadInt();
				if (ByteUtilities.EqualsIgnoreCase(kdfName, "bcrypt")) {
					// Only AES is accepted, with CBC or CTR chosen by a -cbc or -ctr suffix (for
					// example aes256-ctr). Padding is disabled, so the whole section is decrypted
					// as raw blocks.
					if (!algName.StartsWith("aes")) {
						throw new CryptoException("Unsupported cipher name: " + algName);
					}
					try {
						symmetricAlgorithm = CryptoProvider.CreateSymmetric("aes");
					} catch (Exception ex) {
						throw new CryptoException(271, CryptoException.GetMessage(ex));
					}
					if (algName.IndexOf("-cbc") > 0) {
						CryptoProvider.SetCipherMode(symmetricAlgorithm, CipherMode.CBC);
					} else if (algName.IndexOf("-ctr") > 0) {
						// For -ctr names, the raw mode value 6 is cast and passed to
						// CryptoProvider.SetCipherMode.
						CryptoProvider.SetCipherMode(symmetricAlgorithm, (CipherMode)6);
					} else {
						throw new CryptoException("Unsupported cipher name: " + algName);
					}
					CryptoProvider.SetPadding(symmetricAlgorithm, PaddingMode.None);
					ICryptoTransform decryptor = symmetricAlgorithm.CreateDecryptor(derivedKey, iv);
					byte[] decrypted = decryptor.TransformFinalBlock(reader.ReadRaw(length), 0, length);
					// The reader is reset and reloaded with the plaintext, so the check integers
					// are read from the decrypted section. With no KDF they are read directly from
					// the original bytes.
					reader.Reset();
					reader.Load(decrypted, 0, decrypted.Length);
				}
				// The two leading check integers must match. A mismatch means the password was
				// incorrect.
				int checkInt = reader.ReadInt();
				if (checkInt != reader.ReadInt()) {
					throw new CryptoException(280, "Error decoding key: Password was incorrect.");
				}
				string privateKeyType = reader.ReadString();
				if (ByteUtilities.EqualsIgnoreCase(privateKeyType, "ssh-rsa")) {
					key.KeyType = 1;
					// The private RSA order is n, e, d, InverseQ, p, q; DP and DQ are not assigned
					// on this path.
					key.RsaParams.Modulus = reader.ReadBytes();
					key.RsaParams.Exponent = reader.ReadBytes();
					key.RsaParams.D = reader.ReadBytes();
					key.RsaParams.InverseQ = reader.ReadBytes();
					key.RsaParams.P = reader.ReadBytes();
					key.RsaParams.Q = reader.ReadBytes();
				} else if (ByteUtilities.EqualsIgnoreCase(privateKeyType, "ssh-dss")) {
					key.KeyType = 2;
					key.DsaParams.P = reader.ReadBytes();
					key.DsaParams.Q = reader.ReadBytes();
					key.DsaParams.G = reader.ReadBytes();
					key.DsaParams.Y = reader.ReadBytes();
					key.DsaParams.X = reader.ReadBytes();
				} else if (privateKeyType.StartsWith("ecdsa-sha2-")) {
					key.KeyType = 3;
					key.EcParams.CurveId = EcKey.GetCurveIdFromName(reader.ReadString());
					key.EcParams.SetPublicPoint(reader.ReadBytes());
					key.EcParams.PrivateKey = AsnEncoder.PadToSize(reader.ReadBytes(), key.EcParams.GetFieldSize());
				} else if (ByteUtilities.EqualsIgnoreCase(privateKeyType, "ssh-ed25519")) {
					// The secret field holds the seed followed by the public key, so only the
					// first half is kept as SecretKey; a 64-byte field yields a 32-byte key. The
					// trailing comment string is stored under comment.
					byte[] publicKey = reader.ReadBytes();
					byte[] secret = reader.ReadBytes();
					string comment = reader.ReadString();
					byte[] privateKey = new byte[secret.Length / 2];
					ArrayUtil.Copy(secret, 0, privateKey, 0, privateKey.Length);
					key.KeyType = 4;
					key.EdParams.CurveId = 3;
					key.EdParams.SecretKey = privateKey;
					key.EdParams.PublicKey = publicKey;
					DictionaryHelper.Set(key.Attributes, "comment", comment);
				} else if (ByteUtilities.EqualsIgnoreCase(privateKeyType, "ssh-ed448")) {
					byte[] publicKey = reader.ReadBytes();
					byte[] secret = reader.ReadBytes();
					string comment = reader.ReadString();
					byte[] privateKey = new byte[secret.Length / 2];
					ArrayUtil.Copy(secret, 0, privateKey, 0, privateKey.Length);
					key.KeyType = 4;
					key.EdParams.CurveId = 4;
					key.EdParams.SecretKey = privateKey;
					key.EdParams.PublicKey = publicKey;
					DictionaryHelper.Set(key.Attributes, "comment", comment);
				}
			} catch (CryptoException) {
				throw;
			} catch (CryptographicException ex) {
				throw new CryptoException(271, "Failed to decode OpenSSH private key: " + CryptoException.GetMessage(ex));
			} catch (Exception ex) {
				throw new CryptoException(271, "Failed to decode OpenSSH private key: " + CryptoException.GetMessage(ex));
			}
		}

		/// <summary>
		/// Decodes a public-key PEM. The header text chooses the layout: RSA, DSA and EC PUBLIC KEY
		/// headers get per-type handling, while a plain PUBLIC KEY is a SubjectPublicKeyInfo whose
		/// algorithm OID chooses the type. PUBLIC KEY is tested last because it is a substring of
		/// every other header. Any error while reading the structure is collected and rethrown once
		/// as 280.
		/// </summary>
		public static void ParsePublicPem(KeyMaterialStore key, string pem) {
			byte[] data = null;
			bool isPkcs8 = false;
			if (pem.Contains("RSA PUBLIC")) {
				data = ByteUtilities.DecodePem(ByteUtilities.GetBytes(pem), "RSA PUBLIC KEY");
				key.KeyType = 1;
			} else if (pem.Contains("DSA PUBLIC")) {
				data = ByteUtilities.DecodePem(ByteUtilities.GetBytes(pem), "DSA PUBLIC KEY");
				key.KeyType = 2;
			} else if (pem.Contains("EC PUBLIC")) {
				data = ByteUtilities.DecodePem(ByteUtilities.GetBytes(pem), "EC PUBLIC KEY");
				key.KeyType = 3;
			} else if (pem.Contains("PUBLIC KEY")) {
				isPkcs8 = true;
				data = ByteUtilities.DecodePem(ByteUtilities.GetBytes(pem), "PUBLIC KEY");
				string oid = ReadAlgorithmOid(data);
				// These OIDs are the same ones the per-type checks below expect. Any other OID is
				// reported in the message.
				if (oid.Equals("1.2.840.113549.1.1.1")) {
					key.KeyType = 1;
				} else if (oid.Equals("1.2.840.10040.4.1")) {
					key.KeyType = 2;
				} else if (oid.Equals("1.2.840.10045.2.1")) {
					key.KeyType = 3;
				} else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113") || oid.Equals(AsnEncoder.X25519Oid) || oid.Equals(AsnEncoder.X448Oid)) {
					key.KeyType = 4;
				} else {
					string message = "Unknown algorithm OID: " + oid;
					throw new CryptoException(271, message);
				}
			} else {
				throw new CryptoException(271, "Unknown key format.");
			}
			string error = "";
			try {
				Asn1Reader reader = new Asn1Reader(data);
				reader.ParseContent();
				if (key.KeyType == 1) {
					// In a SubjectPublicKeyInfo, element 0 is the AlgorithmIdentifier and element
					// 1 is the BIT STRING. The BIT STRING contents are themselves a DER sequence,
					// so a second reader is parsed for n and e.
					if (isPkcs8) {
						if (!"1.2.840.113549.1.1.1".Equals(ReadAlgorithmOid(data))) {
							throw new Exception("Invalid PKCS8 RSA key data.");
						}
						reader = new Asn1Reader(reader.Element(1).ReadBitString());
						reader.ParseContent();
						key.RsaParams.Modulus = reader.Element(0).ReadValue();
						key.RsaParams.Exponent = reader.Element(1).ReadValue();
					} else {
						// The per-algorithm RSA form is that inner sequence itself, with n first
						// and e second.
						key.RsaParams.Modulus = reader.Element(0).ReadValue();
						key.RsaParams.Exponent = reader.Element(1).ReadValue();
					}
				} else if (key.KeyType == 2) {
					if (isPkcs8) {
						if (!"1.2.840.10040.4.1".Equals(ReadAlgorithmOid(data))) {
							throw new Exception("Invalid PKCS8 DSA key data");
						}
						// The DSA domain parameters p, q, g sit in the AlgorithmIdentifier
						// parameters, and y is the single INTEGER inside the BIT STRING.
						key.DsaParams.P = reader.Element(0).Element(1).Element(0).ReadValue();
						key.DsaParams.Q = reader.Element(0).Element(1).Element(1).ReadValue();
						key.DsaParams.G = reader.Element(0).Element(1).Element(2).ReadValue();
						reader = new Asn1Reader(reader.Element(1).ReadBitString());
						reader.ParseContent();
						key.DsaParams.Y = reader.ReadValue();
					} else {
						key.DsaParams.P = reader.Element(0).ReadValue();
						key.DsaParams.Q = reader.Element(1).ReadValue();
						key.DsaParams.G = reader.Element(2).ReadValue();
						key.DsaParams.Y = reader.Element(3).ReadValue();
					}
				} else if (key.KeyType == 3) {
					// Both EC header forms are read with the SPKI layout. The curve comes from the
					// AlgorithmIdentifier parameters: explicit parameters (tag 48, a DER SEQUENCE)
					// are matched to a known curve id, and otherwise a named-curve OID is read.
					if (!"1.2.840.10045.2.1".Equals(ReadAlgorithmOid(data))) {
						throw new Exception("Invalid PKCS8 ECC key data");
					}
					if (reader.Element(0).Element(1).GetTag() == 48) {
						CurveParameters curve = ParseCurveParameters(reader.Element(0).Element(1).ReadValue());
						key.EcParams.CurveId = EcKey.GetCurveIdFromParameters(curve);
					} else {
						key.EcParams.SetCurveOid(reader.Element(0).Element(1).ReadOid());
					}
					key.EcParams.SetPublicPoint(reader.Element(1).ReadBitString());
				} else if (key.KeyType == 4) {
					// For type 4 the curve is the algorithm OID itself, and the raw public key is
					// the BIT STRING.
					key.EdParams.SetCurveOid(reader.Element(0).Element(0).ReadOid());
					key.EdParams.PublicKey = reader.Element(1).ReadBitString();
				} else {
					string message = "Unknown key type.";
					throw new CryptoException(280, message);
				}
			} catch (Exception ex) {
				// Errors are captured as text instead of being rethrown here. Every failure,
				// including the inner 280 Unknown key type, is therefore reported once with the
				// Error decoding key prefix.
				error = CryptoException.GetMessage(ex);
			}
			if (!ByteUtilities.IsNullOrEmpty(error)) {
				string message = "Error decoding key: " + error;
				throw new CryptoException(280, message);
			}
		}

		/// <summary>
		/// Decodes a private-key PEM. The header selects either the per-algorithm layout or, for
		/// plain PRIVATE KEY, a PKCS#8 PrivateKeyInfo whose algorithm OID follows the version
		/// INTEGER and decides the type. The DER is then decoded by ReadKeyStructure with the
		/// matching isPkcs8 flag.
		/// </summary>
		public static void ParsePrivatePem(KeyMaterialStore key, string pem) {
			byte[] data = null;
			bool isPkcs8 = false;
			if (pem.Contains("RSA PRIVATE")) {
				data = ByteUtilities.DecodePem(ByteUtilities.GetBytes(pem), "RSA PRIVATE KEY");
				key.KeyType = 1;
			} else if (pem.Contains("DSA PRIVATE")) {
				data = ByteUtilities.DecodePem(ByteUtilities.GetBytes(pem), "DSA PRIVATE KEY");
				key.KeyType = 2;
			} else if (pem.Contains("EC PRIVATE")) {
				data = ByteUtilities.DecodePem(ByteUtilities.GetBytes(pem), "EC PRIVATE KEY");
				key.KeyType = 3;
			} else if (pem.Contains("PRIVATE KEY")) {
				isPkcs8 = true;
				data = ByteUtilities.DecodePem(ByteUtilities.GetBytes(pem), "PRIVATE KEY");
				string oid = ReadPkcs8AlgorithmOid(data);
				if (oid.Equals("1.2.840.113549.1.1.1")) {
					key.KeyType = 1;
				} else if (oid.Equals("1.2.840.10040.4.1")) {
					key.KeyType = 2;
				} else if (oid.Equals("1.2.840.10045.2.1")) {
					key.KeyType = 3;
				} else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113") || oid.Equals(AsnEncoder.X25519Oid) || oid.Equals(AsnEncoder.X448Oid)) {
					key.KeyType = 4;
				} else {
					string message = "Unknown algorithm OID: " + oid;
					throw new CryptoException(271, message);
				}
			} else {
				throw new CryptoException(271, "Unknown key format.");
			}
			ReadKeyStructure(key, data, isPkcs8);
		}

		public static void ParsePkcs8(KeyMaterialStore key, int keyType, byte[] data) {
			key.KeyType = keyType;
			// data is treated as PKCS#8 only when a PrivateKeyInfo OID can be read from it;
			// otherwise the per-algorithm layout for keyType is used. ReadKeyStructure reads the
			// OID again for its type check.
			ReadKeyStructure(key, data, !ReadPkcs8AlgorithmOid(data).Equals(""));
		}

		/// <summary>
		/// Walks the DER by element index for each key type. isPkcs8 selects between the
		/// PrivateKeyInfo wrapper (version, AlgorithmIdentifier, and an OCTET STRING holding the
		/// inner key) and the bare per-algorithm structure. Every exception is captured and
		/// rethrown as a single 280 Error decoding key.
		/// </summary>
		private static void ReadKeyStructure(KeyMaterialStore key, byte[] data, bool isPkcs8) {
			string error = "";
			try {
				Asn1Reader reader = new Asn1Reader(data);
				reader.ParseContent();
				if (key.KeyType == 1) {
					if (isPkcs8) {
						if (!"1.2.840.113549.1.1.1".Equals(ReadPkcs8AlgorithmOid(data))) {
							throw new Exception("Invalid PKCS8 RSA key data");
						}
						// Element 2 is the OCTET STRING holding the RSA private key sequence.
						// Inside it element 0 is the version, so n starts at element 1, followed
						// by e, d, p, q, dp, dq and qinv.
						reader = new Asn1Reader(reader.Element(2).ReadValue());
						reader.ParseContent();
						key.RsaParams.Modulus = reader.Element(1).ReadValue();
						key.RsaParams.Exponent = reader.Element(2).ReadValue();
						key.RsaParams.D = reader.Element(3).ReadValue();
						key.RsaParams.P = reader.Element(4).ReadValue();
						key.RsaParams.Q = reader.Element(5).ReadValue();
						key.RsaParams.DP = reader.Element(6).ReadValue();
						key.RsaParams.DQ = reader.Element(7).ReadValue();
						key.RsaParams.InverseQ = reader.Element(8).ReadValue();
					} else {
						// The per-algorithm form is the same sequence without the wrapper, so the
						// indexes match the branch above.
						key.RsaParams.Modulus = reader.Element(1).ReadValue();
						key.RsaParams.Exponent = reader.Element(2).ReadValue();
						key.RsaParams.D = reader.Element(3).ReadValue();
						key.RsaParams.P = reader.Element(4).ReadValue();
						key.RsaParams.Q = reader.Element(5).ReadValue();
						key.RsaParams.DP = reader.Element(6).ReadValue();
						key.RsaParams.DQ = reader.Element(7).ReadValue();
						key.RsaParams.InverseQ = reader.Element(8).ReadValue();
					}
				} else if (key.KeyType == 2) {
					if (isPkcs8) {
						if (!"1.2.840.10040.4.1".Equals(ReadPkcs8AlgorithmOid(data))) {
							throw new Exception("Invalid PKCS8 DSA key data");
						}
						// In PKCS#8 DSA, p, q, g come from the AlgorithmIdentifier parameters and
						// x is the INTEGER inside the OCTET STRING. Y is not assigned on this
						// path.
						key.DsaParams.P = reader.Element(1).Element(1).Element(0).ReadValue();
						key.DsaParams.Q = reader.Element(1).Element(1).Element(1).ReadValue();
						key.DsaParams.G = reader.Element(1).Element(1).Element(2).ReadValue();
						reader = new Asn1Reader(reader.Element(2).ReadValue());
						reader.ParseContent();
						key.DsaParams.X = reader.ReadValue();
					} else {
						// The per-algorithm DSA form has the version at element 0, followed by p,
						// q, g, y, x.
						key.DsaParams.P = reader.Element(1).ReadValue();
						key.DsaParams.Q = reader.Element(2).ReadValue();
						key.DsaParams.G = reader.Element(3).ReadValue();
						key.DsaParams.Y = reader.Element(4).ReadValue();
						key.DsaParams.X = reader.Element(5).ReadValue();
					}
				} else if (key.KeyType == 3) {
					if (isPkcs8) {
						if (!"1.2.840.10045.2.1".Equals(ReadPkcs8AlgorithmOid(data))) {
							throw new Exception("Invalid PKCS8 ECC key data");
						}
						// Tag 48 means explicit curve parameters; any other tag is read as a
						// named-curve OID.
						if (reader.Element(1).Element(1).GetTag() == 48) {
							CurveParameters curve = ParseCurveParameters(reader.Element(1).Element(1).ReadValue());
							key.EcParams.CurveId = EcKey.GetCurveIdFromParameters(curve);
						} else {
							key.EcParams.SetCurveOid(reader.Element(1).Element(1).ReadOid());
						}
						// From here both forms share the EC private key layout: element 0 is the
						// version, element 1 the private key OCTET STRING, then an optional [0]
						// parameters element and an optional [1] public key element.
						reader = reader.Element(2).OpenContent();
						reader.ParseContent();
					}
					key.EcParams.PrivateKey = reader.Element(1).ReadValue();
					Asn1Reader curveElement = null;
					Asn1Reader publicElement = null;
					// With four elements, both optional fields are present. With three, the
					// context tag decides: a constructed tag with low bits 0 is [0] parameters,
					// and low bits 1 is [1] public key. For example, tag 0xA1 has bit 32 set and
					// low bits 1, so it is the public key.
					if (reader.GetCount() == 4) {
						curveElement = reader.Element(2).Element(0);
						publicElement = reader.Element(3).Element(0);
					} else if (reader.GetCount() == 3) {
						if ((reader.Element(2).GetTag() & 32) == 32 && (reader.Element(2).GetTag() & 15) == 0) {
							curveElement = reader.Element(2).Element(0);
						}
						if ((reader.Element(2).GetTag() & 32) == 32 && (reader.Element(2).GetTag() & 15) == 1) {
							publicElement = reader.Element(2).Element(0);
						}
					}
					// A curve found here overrides the one taken from the PKCS#8
					// AlgorithmIdentifier.
					if (curveElement != null) {
						// Bit 16 is set for a SEQUENCE (tag 48), so explicit parameters are
						// matched to a curve id; an OID (tag 6) lacks it.
						if ((curveElement.GetTag() & 16) == 16) {
							CurveParameters curve = ParseCurveParameters(curveElement.ReadValue());
							key.EcParams.CurveId = EcKey.GetCurveIdFromParameters(curve);
						} else {
							key.EcParams.SetCurveOid(curveElement.ReadOid());
						}
					}
					if (publicElement != null) {
						key.EcParams.SetPublicPoint(publicElement.ReadBitString());
					}
				} else if (key.KeyType == 4) {
					// The curve is the AlgorithmIdentifier OID. The private key OCTET STRING wraps
					// a further OCTET STRING whose contents become SecretKey.
					key.EdParams.SetCurveOid(reader.Element(1).Element(0).ReadOid());
					Asn1Reader privateReader = new Asn1Reader(reader.Element(2).ReadValue());
					privateReader.ParseChildren();
					key.EdParams.SecretKey = privateReader.ReadValue();
					// Fields after element 2 are scanned, and a primitive element whose tag has
					// bits 0x81 set, such as [1], is taken as the public key. ComputePublicKey
					// then runs whether or not such an element was found.
					for (int index = 3; index < reader.GetCount(); index++) {
						if ((reader.Element(index).GetTag() & 32) != 32 && (reader.Element(index).GetTag() & 0x81) == 129) {
							key.EdParams.PublicKey = reader.Element(index).ReadValue();
						}
					}
					key.EdParams.ComputePublicKey();
				} else {
					string message = "Unknown key type.";
					throw new CryptoException(280, message);
				}
			} catch (Exception ex) {
				error = CryptoException.GetMessage(ex);
			}
			if (!ByteUtilities.IsNullOrEmpty(error)) {
				string message = "Error decoding key: " + error;
				throw new CryptoException(280, message);
			}
		}

		/// <summary>
		/// Generates a new key. RSA and DSA use keySize, while ECDSA and Ed names select a fixed
		/// curve id and ignore keySize. The provider's private parameters are exported and stored
		/// with the matching KeyType. Names match case-insensitively, so ecdsa_p384 gives curve id
		/// 1. An unknown name throws CryptographicException, not CryptoException.
		/// </summary>
		public static KeyMaterialStore CreateKeyByName(string algorithm, int keySize) {
			KeyMaterialStore key = new KeyMaterialStore();
			if (ByteUtilities.EqualsIgnoreCase(algorithm, "RSA")) {
				AsymmetricAlgorithm rsa = CryptoProvider.CreateAsymmetric("RSA");
				CryptoProvider.SetKeySize(rsa, keySize);
				RSAParameters rsaParams = (RSAParameters)CryptoProvider.ExportParameters(rsa, true);
				key.KeyType = 1;
				key.RsaParams = rsaParams;
			} else if (ByteUtilities.EqualsIgnoreCase(algorithm, "DSA")) {
				AsymmetricAlgorithm dsa = CryptoProvider.CreateAsymmetric("DSA");
				CryptoProvider.SetKeySize(dsa, keySize);
				DSAParameters dsaParams = (DSAParameters)CryptoProvider.ExportParameters(dsa, true);
				key.KeyType = 2;
				key.DsaParams = dsaParams;
			} else if (algorithm.ToUpper().StartsWith("ECDSA")) {
				int curveId;
				if (ByteUtilities.EqualsIgnoreCase(algorithm, "ECDSA_P256")) {
					curveId = 0;
				} else if (ByteUtilities.EqualsIgnoreCase(algorithm, "ECDSA_P384")) {
					curveId = 1;
				} else {
					if (!ByteUtilities.EqualsIgnoreCase(algorithm, "ECDSA_P521")) {
						throw new CryptographicException("Unsupported public key algorithm.");
					}
					curveId = 2;
				}
				AsymmetricAlgorithm ecdsa = CryptoProvider.CreateAsymmetric("ECDSA");
				((EcKeyAlgorithm)(object)ecdsa).SetCurve(curveId);
				AsnEncoder ecParams = (AsnEncoder)CryptoProvider.ExportParameters(ecdsa, true);
				key.KeyType = 3;
				key.EcParams = ecParams;
			} else {
				if (!algorithm.ToUpper().StartsWith("ED")) {
					throw new CryptographicException("Unsupported public key algorithm.");
				}
				int curveId;
				if (ByteUtilities.EqualsIgnoreCase(algorithm, "Ed25519")) {
					curveId = 3;
				} else {
					if (!ByteUtilities.EqualsIgnoreCase(algorithm, "Ed448")) {
						throw new CryptographicException("Unsupported public key algorithm.");
					}
					curveId = 4;
				}
				// Ed keys are also produced through the ECDSA provider object, with curve ids 3
				// and 4 as in the JWK mapping for Ed25519 and Ed448.
				AsymmetricAlgorithm ecdsa = CryptoProvider.CreateAsymmetric("ECDSA");
				((EcKeyAlgorithm)(object)ecdsa).SetCurve(curveId);
				AsnEncoder edParams = (AsnEncoder)CryptoProvider.ExportParameters(ecdsa, true);
				key.KeyType = 4;
				key.EdParams = edParams;
			}
			return key;
		}

		/// <summary>
		/// Returns the OID at the start of the first SEQUENCE in a SubjectPublicKeyInfo-shaped
		/// structure. It returns an empty string when the shape does not match or parsing throws.
		/// All exceptions are swallowed, so callers can use it as a format probe.
		/// </summary>
		public static string ReadAlgorithmOid(byte[] data) {
			try {
				Asn1Reader reader = new Asn1Reader(data);
				reader.ParseChildren();
				if (reader.GetCount() > 0 && reader.Element(0).Tag == 48) {
					reader.Element(0).ParseChildren();
					if (reader.Element(0).GetCount() > 0 && reader.Element(0).Element(0).Tag == 6) {
						return reader.Element(0).Element(0).ReadOid();
					}
				}
			} catch (Exception) {
			}
			return "";
		}

		/// <summary>
		/// Performs the same probe for a PrivateKeyInfo: an INTEGER (tag 2, the version) must be
		/// followed by a SEQUENCE (tag 48) whose first child is an OID (tag 6). An RSA private key
		/// sequence starts with two INTEGERs, so it yields an empty string; ParsePkcs8 relies on
		/// this to tell the layouts apart.
		/// </summary>
		public static string ReadPkcs8AlgorithmOid(byte[] data) {
			try {
				Asn1Reader reader = new Asn1Reader(data);
				reader.ParseChildren();
				if (reader.GetCount() >= 2 && reader.Element(0).Tag == 2 && reader.Element(1).Tag == 48) {
					reader.Element(1).ParseChildren();
					if (reader.Element(1).GetCount() > 0 && reader.Element(1).Element(0).Tag == 6) {
						return reader.Element(1).Element(0).ReadOid();
					}
				}
			} catch (Exception) {
			}
			return "";
		}
	}
}
