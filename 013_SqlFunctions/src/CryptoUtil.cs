/*
 * Static helpers for the symmetric, hash, random and public-key layers. Algorithm names go to
 * CryptoConfig factories, and symmetric names pass through algorithmPattern first. For signing,
 * verification and public-key encryption, the runtime type of the key object (RSAParameters,
 * DSAParameters or AsymmetricKey) picks the route. The platform RSACryptoServiceProvider or
 * DSACryptoServiceProvider is used directly when the factory returns one; otherwise the library's
 * own algorithm class is used with its extra options. Verification turns CryptographicException
 * into false, while signing and encryption let it propagate, and byte helpers cover leading-zero
 * handling and DER encoding of two-integer signatures.
 */
using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace SqlFunctions
{
	internal sealed class CryptoUtil
	{
		/// <summary>
		/// Casting to uint makes the shift fill with zeros: -16 (0xFFFFFFF0) shifted by 28 gives
		/// 15, where a signed &gt;&gt; would give -1.
		/// </summary>
		public static int ShiftRightUnsigned32(int value, int count)
		{
			int result = (int)((uint)value >> count);
			return result;
		}

		public static long ShiftRightUnsigned64(long value, int count)
		{
			// Same zero-filling shift on 64 bits: -1L shifted by 60 gives 15.
			long result = (long)((ulong)value >> count);
			return result;
		}

		public static void SetMode(SymmetricAlgorithm algorithm, CipherMode mode)
		{
			algorithm.Mode = mode;
		}

		public static void SetPadding(SymmetricAlgorithm algorithm, PaddingMode padding)
		{
			algorithm.Padding = padding;
		}

		public static void SetIV(SymmetricAlgorithm algorithm, byte[] iv)
		{
			// AeadBase instances take the IV through their own SetIv instead of the IV property
			// setter; all other algorithms use the property.
			if (!(algorithm is AeadBase))
			{
				algorithm.IV = iv;
			}
			else
			{
				((AeadBase)algorithm).SetIv(iv);
			}
		}

		public static void SetKey(SymmetricAlgorithm algorithm, byte[] key)
		{
			// Same split as SetIV: AeadBase uses SetKey, and every other algorithm uses the Key
			// property.
			if (!(algorithm is AeadBase))
			{
				algorithm.Key = key;
			}
			else
			{
				((AeadBase)algorithm).SetKey(key);
			}
		}

		public static byte[] GetKey(SymmetricAlgorithm algorithm)
		{
			byte[] key = algorithm.Key;
			return key;
		}

		public static void SetKeySize(SymmetricAlgorithm algorithm, int keySize)
		{
			algorithm.KeySize = keySize;
		}

		public static int GetKeySize(SymmetricAlgorithm algorithm)
		{
			int keySize = algorithm.KeySize;
			return keySize;
		}

		public static int GetBlockSize(SymmetricAlgorithm algorithm)
		{
			int blockSize = algorithm.BlockSize;
			return blockSize;
		}

		public static void SetAsymmetricKeySize(AsymmetricAlgorithm algorithm, int keySize)
		{
			algorithm.KeySize = keySize;
		}

		public static int GetAsymmetricKeySize(AsymmetricAlgorithm algorithm)
		{
			int keySize = algorithm.KeySize;
			return keySize;
		}

		public static object ExportParameters2(AsymmetricAlgorithm algorithm, bool includePrivateParameters)
		{
			// Type tests run in order with the two platform CSP classes first; for those the boxed
			// result is RSAParameters or DSAParameters, so callers cast it. An algorithm of no
			// listed type throws CryptographicException.
			object result;
			bool flag = algorithm is RSACryptoServiceProvider;
			if (flag)
			{
				result = ((RSACryptoServiceProvider)algorithm).ExportParameters(includePrivateParameters);
			}
			else
			{
				flag = (algorithm is DSACryptoServiceProvider);
				if (flag)
				{
					result = ((DSACryptoServiceProvider)algorithm).ExportParameters(includePrivateParameters);
				}
				else
				{
					flag = (algorithm is ExtendedRsaAlgorithm);
					if (flag)
					{
						result = ((ExtendedRsaAlgorithm)algorithm).ExportParameters(includePrivateParameters);
					}
					else
					{
						flag = (algorithm is DsaAlgorithm);
						if (flag)
						{
							result = ((DsaAlgorithm)algorithm).va(includePrivateParameters);
						}
						else
						{
							flag = (algorithm is ExportableEcAlgorithm);
							if (flag)
							{
								result = ((ExportableEcAlgorithm)algorithm).vE(includePrivateParameters);
							}
							else
							{
								flag = (algorithm is EcCurveHelper);
								if (flag)
								{
									result = ((EcCurveHelper)algorithm).vC(includePrivateParameters);
								}
								else
								{
									throw new CryptographicException("Invalid asymmetric algorithm");
								}
							}
						}
					}
				}
			}
			return result;
		}

		public static int GetHashSize(HashAlgorithm algorithm)
		{
			int hashSize = algorithm.HashSize;
			return hashSize;
		}

		public static byte[] GetHash(HashAlgorithm algorithm)
		{
			byte[] hash = algorithm.Hash;
			return hash;
		}

		public static void SetHashKey(KeyedHashAlgorithm algorithm, byte[] key)
		{
			algorithm.Key = key;
		}

		public static SymmetricAlgorithm CreateSymmetricAlgorithm(string name)
		{
			// Only group 1 of the match is passed to the factory, not the raw name; a name the
			// pattern does not match throws CryptographicException quoting it.
			RegexMatcher matcher = CryptoUtil.algorithmPattern.Match(name);
			bool flag = matcher.HasMatch();
			SymmetricAlgorithm result;
			if (flag)
			{
				result = CryptoConfig.W().vX(matcher.GroupValue(1));
			}
			else
			{
				throw new CryptographicException("Symmetric algorithm \"" + name + "\" is not supported.");
			}
			return result;
		}

		public static SymmetricAlgorithm CreateSymmetricAlgorithmFiltered(string name, bool filter)
		{
			RegexMatcher matcher = CryptoUtil.algorithmPattern.Match(name);
			bool flag = matcher.HasMatch();
			SymmetricAlgorithm result;
			if (flag)
			{
				// Identical to CreateSymmetricAlgorithm except that the factory comes from
				// CryptoConfig.f(filter) instead of CryptoConfig.W().
				result = CryptoConfig.f(filter).vX(matcher.GroupValue(1));
			}
			else
			{
				throw new CryptographicException("Symmetric algorithm \"" + name + "\" is not supported.");
			}
			return result;
		}

		public static RandomNumberGenerator CreateRandomNumberGenerator(string name)
		{
			RandomNumberGenerator result = CryptoConfig.W().vM(name);
			return result;
		}

		public static RandomNumberGenerator TryCreateRandomNumberGenerator(string name)
		{
			// Only CryptographicException is swallowed, leaving null as the result; any other
			// exception from the factory propagates.
			RandomNumberGenerator randomNumberGenerator = null;
			try
			{
				randomNumberGenerator = CryptoConfig.W().vM(name);
			}
			catch (CryptographicException)
			{
			}
			RandomNumberGenerator result = randomNumberGenerator;
			return result;
		}

		public static HashAlgorithm CreateHashAlgorithm(string name)
		{
			HashAlgorithm result = CryptoConfig.W().ol(name);
			return result;
		}

		public static HashAlgorithm CreateHashAlgorithmFromName(string name)
		{
			HashAlgorithm result = CryptoConfig.W().oS(name);
			return result;
		}

		public static byte[] ComputeHash2(string hashName, byte[] data, int offset, int count)
		{
			// A new hash object is created on every call, so no hashing state is shared between
			// calls; only the count bytes starting at offset are hashed.
			byte[] result = CryptoUtil.CreateHashAlgorithm(hashName).ComputeHash(data, offset, count);
			return result;
		}

		public static byte[] ComputeHashOf(string hashName, byte[] data)
		{
			// data must not be null, since its Length is read before hashing.
			byte[] result = CryptoUtil.ComputeHash2(hashName, data, 0, data.Length);
			return result;
		}

		public static KeyedHashAlgorithm CreateKeyedHashAlgorithm(string name)
		{
			KeyedHashAlgorithm result = CryptoConfig.W().oZ(name);
			return result;
		}

		public static KeyedHashAlgorithm CreateKeyedHashAlgorithmFiltered(string name, bool filter)
		{
			KeyedHashAlgorithm result = CryptoConfig.f(filter).oZ(name);
			return result;
		}

		public static AsymmetricAlgorithm CreateAsymmetricAlgorithm(string name)
		{
			AsymmetricAlgorithm result = CryptoConfig.W().oi(name);
			return result;
		}

		public static byte[] GenerateRandomBytes(int count)
		{
			byte[] array = new byte[count];
			CryptoUtil.FillRandomBytes(array, 0, count);
			byte[] result = array;
			return result;
		}

		public static byte[] GenerateRandomBytesFrom(RandomNumberGenerator generator, int count)
		{
			byte[] array = new byte[count];
			CryptoUtil.FillRandomBytesFrom(generator, array, 0, count);
			byte[] result = array;
			return result;
		}

		public static void FillRandom(byte[] buffer)
		{
			CryptoUtil.FillRandomBytes(buffer, 0, buffer.Length);
		}

		public static void FillRandomFrom(RandomNumberGenerator generator, byte[] buffer)
		{
			CryptoUtil.FillRandomBytesFrom(generator, buffer, 0, buffer.Length);
		}

		public static void FillRandomBytes(byte[] buffer, int offset, int count)
		{
			// A generator is requested under the name "RNG" on every call rather than reused.
			CryptoUtil.FillRandomBytesFrom(CryptoUtil.TryCreateRandomNumberGenerator("RNG"), buffer, offset, count);
		}

		/// <summary>
		/// Count is clipped so it never runs past the end of the buffer. GetBytes may write any
		/// byte value, including 0x00.
		/// </summary>
		public static void FillRandomBytesFrom(RandomNumberGenerator generator, byte[] buffer, int offset, int count)
		{
			count = Math.Min(count, buffer.Length - offset);
			byte[] array = new byte[count];
			generator.GetBytes(array);
			Array.Copy(array, 0, buffer, offset, count);
		}

		public static byte[] SignData(object key, byte[] data, string hashName)
		{
			// When EcCurveHelper.PA accepts the key and StringUtil.fY accepts the hash name, the
			// raw data is signed by an "EdDSA" helper. Every other case hashes the data with
			// hashName first and signs that hash through SignHash, so the two routes sign
			// different inputs.
			bool flag = key is AsymmetricKey;
			byte[] result;
			if (flag)
			{
				AsymmetricKey asymmetricKey = (AsymmetricKey)key;
				flag = (EcCurveHelper.PA(asymmetricKey) && StringUtil.fY(hashName));
				if (flag)
				{
					EcCurveHelper ecCurveHelper = (EcCurveHelper)CryptoUtil.CreateAsymmetricAlgorithm("EdDSA");
					ecCurveHelper.f(false);
					ecCurveHelper.r(false);
					ecCurveHelper.vT(asymmetricKey);
					result = ecCurveHelper.h(data);
					return result;
				}
			}
			HashAlgorithm hashAlgorithm = CryptoUtil.CreateHashAlgorithm(hashName);
			byte[] hash = hashAlgorithm.ComputeHash(data);
			result = CryptoUtil.SignHash(key, hash, hashName);
			return result;
		}

		public static byte[] SignHash(object key, byte[] hash, string hashName)
		{
			// SignHash is SignDigest with paddingFlag false.
			byte[] result = CryptoUtil.SignDigest(key, hash, hashName, false);
			return result;
		}

		public static byte[] SignDigest(object key, byte[] hash, string hashName, bool paddingFlag)
		{
			// Supplies SignCore's remaining defaults: the padding hash name equals hashName,
			// saltLength is -1, alternateFormat is false and useHashName is true.
			byte[] result = CryptoUtil.SignCore(key, hash, hashName, paddingFlag, hashName, -1, false, true);
			return result;
		}

		public static byte[] SignDigestWithOptions(object key, byte[] hash, string hashName, bool paddingFlag, string paddingHashName, int saltLength, bool alternateFormat)
		{
			byte[] result = CryptoUtil.SignCore(key, hash, hashName, paddingFlag, paddingHashName, saltLength, alternateFormat, true);
			return result;
		}

		public static byte[] SignCore(object key, byte[] hash, string hashName, bool paddingFlag, string paddingHashName, int saltLength, bool alternateFormat, bool useHashName)
		{
			// Dispatch is by the runtime type of key: RSAParameters, then DSAParameters, then
			// AsymmetricKey. Each branch creates a fresh algorithm object from the factory and
			// imports the key before signing.
			bool flag = key is RSAParameters;
			byte[] result;
			if (flag)
			{
				AsymmetricAlgorithm asymmetricAlgorithm = CryptoUtil.CreateAsymmetricAlgorithm("RSA");
				// On the platform RSA path only hash and hashName are used; paddingFlag,
				// paddingHashName, saltLength and useHashName matter only for
				// ExtendedRsaAlgorithm.
				flag = (asymmetricAlgorithm is RSACryptoServiceProvider);
				if (flag)
				{
					RSACryptoServiceProvider rsacryptoServiceProvider = (RSACryptoServiceProvider)asymmetricAlgorithm;
					rsacryptoServiceProvider.ImportParameters((RSAParameters)key);
					result = rsacryptoServiceProvider.SignHash(hash, hashName);
					return result;
				}
				// If the factory returns neither RSA type, this cast throws InvalidCastException.
				ExtendedRsaAlgorithm extendedRsa = (ExtendedRsaAlgorithm)asymmetricAlgorithm;
				extendedRsa.ImportParameters((RSAParameters)key);
				flag = useHashName;
				// useHashName picks between p, which also receives hashName, and s, which does
				// not.
				if (flag)
				{
					result = extendedRsa.p(hash, hashName, paddingFlag, paddingHashName, saltLength);
					return result;
				}
				result = extendedRsa.s(hash, paddingFlag, paddingHashName, saltLength);
				return result;
			}
			else
			{
				flag = (key is DSAParameters);
				if (flag)
				{
					AsymmetricAlgorithm asymmetricAlgorithm2 = CryptoUtil.CreateAsymmetricAlgorithm("DSA");
					flag = (asymmetricAlgorithm2 is DSACryptoServiceProvider);
					if (flag)
					{
						DSACryptoServiceProvider dsacryptoServiceProvider = (DSACryptoServiceProvider)asymmetricAlgorithm2;
						dsacryptoServiceProvider.ImportParameters((DSAParameters)key);
						result = dsacryptoServiceProvider.SignHash(hash, hashName);
						return result;
					}
					DsaAlgorithm dsaAlgorithm = (DsaAlgorithm)asymmetricAlgorithm2;
					dsaAlgorithm.vw((DSAParameters)key);
					// alternateFormat is honoured only on the DsaAlgorithm path; the CSP path
					// above ignores it.
					flag = alternateFormat;
					if (flag)
					{
						dsaAlgorithm.p(1);
					}
					result = dsaAlgorithm.W(hash, hashName);
					return result;
				}
				else
				{
					flag = (key is AsymmetricKey);
					if (flag)
					{
						AsymmetricKey asymmetricKey = (AsymmetricKey)key;
						EcCurveHelper ecCurveHelper;
						// EdDSA is chosen when EcCurveHelper.PA accepts the key and ECDSA
						// otherwise; the EdDSA helper also gets f(true) before the key is loaded.
						if (EcCurveHelper.PA(asymmetricKey))
						{
							ecCurveHelper = (EcCurveHelper)CryptoUtil.CreateAsymmetricAlgorithm("EdDSA");
							ecCurveHelper.f(true);
						}
						else
						{
							ecCurveHelper = (EcCurveHelper)CryptoUtil.CreateAsymmetricAlgorithm("ECDSA");
						}
						ecCurveHelper.vT(asymmetricKey);
						flag = alternateFormat;
						if (flag)
						{
							ecCurveHelper.U(false);
						}
						result = ecCurveHelper.N(hash);
						return result;
					}
					// A null key fails every type test and then throws NullReferenceException from
					// key.ToString() instead of this CryptographicException.
					throw new CryptographicException("Cannot use \"" + key.ToString() + "\" algorithm for data signing.");
				}
			}
		}

		public static bool VerifyData(object key, byte[] signature, byte[] data, string hashName)
		{
			bool result;
			// Only CryptographicException, from either the EdDSA route or the hash-then-verify
			// route, becomes false; other exception types propagate.
			try
			{
				bool flag = key is AsymmetricKey;
				if (flag)
				{
					AsymmetricKey asymmetricKey = (AsymmetricKey)key;
					flag = (EcCurveHelper.PA(asymmetricKey) && StringUtil.fY(hashName));
					if (flag)
					{
						EcCurveHelper ecCurveHelper = (EcCurveHelper)CryptoUtil.CreateAsymmetricAlgorithm("EdDSA");
						ecCurveHelper.f(false);
						ecCurveHelper.r(false);
						ecCurveHelper.vT(asymmetricKey);
						result = ecCurveHelper.Q(data, signature);
						return result;
					}
				}
				HashAlgorithm hashAlgorithm = CryptoUtil.CreateHashAlgorithm(hashName);
				byte[] hash = hashAlgorithm.ComputeHash(data);
				result = CryptoUtil.VerifyHash(key, signature, hash, hashName);
			}
			catch (CryptographicException)
			{
				result = false;
			}
			return result;
		}

		public static bool VerifyHash(object key, byte[] signature, byte[] hash, string hashName)
		{
			// Uses the same defaults as SignDigest: paddingFlag false, a padding hash name equal
			// to hashName, saltLength -1 and useHashName true.
			bool result = CryptoUtil.VerifyCore(key, signature, hash, hashName, false, hashName, -1, true);
			return result;
		}

		public static bool VerifyHashWithOptions(object key, byte[] signature, byte[] hash, string hashName, bool paddingFlag, string paddingHashName, int saltLength)
		{
			bool result = CryptoUtil.VerifyCore(key, signature, hash, hashName, paddingFlag, paddingHashName, saltLength, true);
			return result;
		}

		public static bool VerifyCore(object key, byte[] signature, byte[] hash, string hashName, bool paddingFlag, string paddingHashName, int saltLength, bool useHashName)
		{
			bool result2;
			try
			{
				bool flag = key is RSAParameters;
				if (flag)
				{
					AsymmetricAlgorithm asymmetricAlgorithm = CryptoUtil.CreateAsymmetricAlgorithm("RSA");
					flag = (asymmetricAlgorithm is RSACryptoServiceProvider);
					if (flag)
					{
						RSACryptoServiceProvider rsacryptoServiceProvider = (RSACryptoServiceProvider)asymmetricAlgorithm;
						rsacryptoServiceProvider.ImportParameters((RSAParameters)key);
						result2 = rsacryptoServiceProvider.VerifyHash(hash, hashName, signature);
						return result2;
					}
					ExtendedRsaAlgorithm extendedRsa = (ExtendedRsaAlgorithm)asymmetricAlgorithm;
					extendedRsa.ImportParameters((RSAParameters)key);
					// useHashName is passed into this single call, whereas SignCore uses it to
					// choose between two methods.
					result2 = extendedRsa.b(hash, hashName, signature, paddingFlag, paddingHashName, saltLength, useHashName);
					return result2;
				}
				else
				{
					// AsymmetricKey goes through EdDSA or ECDSA here, chosen as in SignCore.
					flag = (key is AsymmetricKey);
					if (flag)
					{
						bool isEdDsa = EcCurveHelper.PA((AsymmetricKey)key);
						AsymmetricAlgorithm asymmetricAlgorithm2 = CryptoUtil.CreateAsymmetricAlgorithm(isEdDsa ? "EdDSA" : "ECDSA");
						EcCurveHelper ecCurveHelper = (EcCurveHelper)asymmetricAlgorithm2;
						if (isEdDsa)
						{
							ecCurveHelper.f(true);
						}
						ecCurveHelper.vT((AsymmetricKey)key);
						result2 = ecCurveHelper.V(hash, signature);
						return result2;
					}
					// Any key that is neither RSAParameters nor AsymmetricKey lands here and is
					// unboxed as DSAParameters. Another type throws InvalidCastException and a
					// null key throws NullReferenceException, and the catch turns neither into
					// false. There is no alternateFormat option on this path.
					AsymmetricAlgorithm asymmetricAlgorithm3 = CryptoUtil.CreateAsymmetricAlgorithm("DSA");
					flag = (asymmetricAlgorithm3 is DSACryptoServiceProvider);
					if (flag)
					{
						DSACryptoServiceProvider dsacryptoServiceProvider = (DSACryptoServiceProvider)asymmetricAlgorithm3;
						dsacryptoServiceProvider.ImportParameters((DSAParameters)key);
						result2 = dsacryptoServiceProvider.VerifyHash(hash, hashName, signature);
						return result2;
					}
					DsaAlgorithm dsaAlgorithm = (DsaAlgorithm)asymmetricAlgorithm3;
					dsaAlgorithm.vw((DSAParameters)key);
					result2 = dsaAlgorithm.c(hash, hashName, signature);
					return result2;
				}
			}
			catch (CryptographicException)
			{
				result2 = false;
			}
			return result2;
		}

		public static byte[] EncryptAsymmetric(object key, byte[] data, bool useOaep)
		{
			byte[] result = CryptoUtil.EncryptAsymmetricCore(key, data, useOaep, null, null, null);
			return result;
		}

		public static byte[] EncryptAsymmetricCore(object key, byte[] data, bool useOaep, byte[] label, object options, string hashName)
		{
			// Only RSA keys can encrypt. label, options and hashName reach only
			// ExtendedRsaAlgorithm.r, and the platform CSP path uses just useOaep. For other keys
			// the message names DSA for DSAParameters and UNKNOWN for anything else.
			string text = "UNKNOWN";
			bool flag = key is RSAParameters;
			byte[] result;
			if (flag)
			{
				text = "RSA";
				AsymmetricAlgorithm asymmetricAlgorithm = CryptoUtil.CreateAsymmetricAlgorithm(text);
				flag = (asymmetricAlgorithm is RSACryptoServiceProvider);
				if (flag)
				{
					RSACryptoServiceProvider rsacryptoServiceProvider = (RSACryptoServiceProvider)asymmetricAlgorithm;
					rsacryptoServiceProvider.ImportParameters((RSAParameters)key);
					result = rsacryptoServiceProvider.Encrypt(data, useOaep);
					return result;
				}
				ExtendedRsaAlgorithm extendedRsa = (ExtendedRsaAlgorithm)asymmetricAlgorithm;
				extendedRsa.ImportParameters((RSAParameters)key);
				result = extendedRsa.r(data, useOaep, label, options, hashName);
				return result;
			}
			else
			{
				flag = (key is DSAParameters);
				if (flag)
				{
					text = "DSA";
				}
				throw new CryptographicException("Algorithm \"" + text + "\" cannot be used to for public-key data encryption.");
			}
		}

		public static byte[] DecryptAsymmetric(object key, byte[] data, bool useOaep)
		{
			byte[] result = CryptoUtil.DecryptAsymmetricCore(key, data, useOaep, null, null, null);
			return result;
		}

		public static byte[] DecryptAsymmetricCore(object key, byte[] data, bool useOaep, byte[] label, object options, string hashName)
		{
			// Mirror of EncryptAsymmetricCore for decryption, with the same RSA-only rule, option
			// routing and error naming.
			string text = "UNKNOWN";
			bool flag = key is RSAParameters;
			byte[] result;
			if (flag)
			{
				text = "RSA";
				AsymmetricAlgorithm asymmetricAlgorithm = CryptoUtil.CreateAsymmetricAlgorithm(text);
				flag = (asymmetricAlgorithm is RSACryptoServiceProvider);
				if (flag)
				{
					RSACryptoServiceProvider rsacryptoServiceProvider = (RSACryptoServiceProvider)asymmetricAlgorithm;
					rsacryptoServiceProvider.ImportParameters((RSAParameters)key);
					result = rsacryptoServiceProvider.Decrypt(data, useOaep);
					return result;
				}
				ExtendedRsaAlgorithm extendedRsa = (ExtendedRsaAlgorithm)asymmetricAlgorithm;
				extendedRsa.ImportParameters((RSAParameters)key);
				result = extendedRsa.B(data, useOaep, label, options, hashName);
				return result;
			}
			else
			{
				flag = (key is DSAParameters);
				if (flag)
				{
					text = "DSA";
				}
				throw new CryptographicException("Algorithm \"" + text + "\" cannot be used to for public-key data decryption.");
			}
		}

		public static byte[] GetBigIntegerBytes(FactorFormatter value)
		{
			byte[] result = CryptoUtil.StripLeadingZero(value.O());
			return result;
		}

		public static byte[] StripLeadingZero(byte[] data)
		{
			// Drops exactly one leading zero byte: [0x00, 0xFF] becomes [0xFF] and [0x00, 0x00,
			// 0x01] becomes [0x00, 0x01]. data must hold at least one byte, since data[0] is read
			// unconditionally.
			bool flag = data[0] == 0;
			byte[] result;
			if (flag)
			{
				byte[] array = new byte[data.Length - 1];
				Array.Copy(data, 1, array, 0, array.Length);
				data = array;
			}
			result = data;
			return result;
		}

		/// <summary>
		/// A shorter input gains leading zero bytes up to the length, so 2 bytes padded to
		/// length 4 gives 4 bytes. A longer input loses at most one leading zero.
		/// </summary>
		public static byte[] PadToLength(byte[] data, int length)
		{
			bool flag = data.Length == length;
			byte[] result;
			if (flag)
			{
				result = data;
			}
			else
			{
				flag = (data.Length < length);
				if (flag)
				{
					byte[] array = new byte[length];
					Array.Copy(data, 0, array, length - data.Length, data.Length);
					array[0] = 0;
					result = array;
				}
				else
				{
					// A longer input keeps its length when its first byte is not zero, so 5 bytes
					// starting with 0x01 and a length of 4 stay 5 bytes.
					result = CryptoUtil.StripLeadingZero(data);
				}
			}
			return result;
		}

		public static int GetMinSize(KeySizes keySizes)
		{
			int minSize = keySizes.MinSize;
			return minSize;
		}

		public static int GetMaxSize(KeySizes keySizes)
		{
			int maxSize = keySizes.MaxSize;
			return maxSize;
		}

		public static int GetSkipSize(KeySizes keySizes)
		{
			int skipSize = keySizes.SkipSize;
			return skipSize;
		}

		/// <summary>
		/// A size is valid if it falls within any entry and sits on that entry's step. A zero step
		/// accepts only the entry's minimum size.
		/// </summary>
		public static bool IsValidKeySize(KeySizes[] legalSizes, int size)
		{
			// With the entry (128, 256, 64), size 192 gives 64 % 64 == 0 and passes, while 160
			// gives 32 and fails; an empty array rejects every size.
			for (int i = 0; i < legalSizes.Length; i++)
			{
				KeySizes keySizes = legalSizes[i];
				if (size >= CryptoUtil.GetMinSize(keySizes) && size <= CryptoUtil.GetMaxSize(keySizes))
				{
					int num = size - CryptoUtil.GetMinSize(keySizes);
					if ((CryptoUtil.GetSkipSize(keySizes) == 0) ? (num == 0) : (num % CryptoUtil.GetSkipSize(keySizes) == 0))
					{
						return true;
					}
				}
			}
			return false;
		}

		public static void ThrowKeySizeError(KeySizes[] legalSizes)
		{
			// Always throws. Zero marks a value not yet set, so the message takes the smallest
			// minimum, the largest maximum and the first non-zero step in array order; entries
			// (128, 128, 0) and (128, 256, 64) yield a multiple of 64 bits between 128 and 256.
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			for (int i = 0; i < legalSizes.Length; i++)
			{
				KeySizes keySizes = legalSizes[i];
				bool flag = num == 0 || CryptoUtil.GetMinSize(keySizes) < num;
				if (flag)
				{
					num = CryptoUtil.GetMinSize(keySizes);
				}
				flag = (num2 == 0 || CryptoUtil.GetMaxSize(keySizes) > num2);
				if (flag)
				{
					num2 = CryptoUtil.GetMaxSize(keySizes);
				}
				flag = (num3 == 0);
				if (flag)
				{
					num3 = CryptoUtil.GetSkipSize(keySizes);
				}
			}
			throw new CryptographicException(string.Concat(new object[]
			{
				"Invalid key size: must be a multiple of ",
				num3,
				" bits between ",
				num,
				" and ",
				num2,
				"."
			}));
		}

		private static FactorFormatter FindRootInRange(FactorFormatter low, FactorFormatter high, FactorFormatter value, FactorFormatter step)
		{
			// Returns either a value produced from its inputs or null, which callers treat as no
			// result. The first branch returns value.B(step) unless qT rejects it against low or
			// high. The step.qw(0) branch recurses with a derived value and step, and the last
			// branch scans PrimalityTester candidates from an adjusted low and returns the first
			// that passes qX(20).
			FactorFormatter candidate = value.B(step);
			FactorFormatter two = FactorFormatter.O(2L);
			bool flag = !candidate.Equals(FactorFormatter.n);
			FactorFormatter result;
			if (flag)
			{
				flag = (low.qT(candidate) > 0 || candidate.qT(high) > 0);
				if (flag)
				{
					result = null;
				}
				else
				{
					result = candidate;
				}
			}
			else
			{
				flag = step.qw(0);
				if (flag)
				{
					result = CryptoUtil.FindRootInRange(low, high, FactorFormatter.n.y(value).h(step).D(two).V(value), step.h(two));
				}
				else
				{
					low = value.y(low).D(step).V(low);
					flag = (low.qT(high) == 1);
					if (flag)
					{
						result = null;
					}
					else
					{
						PrimalityTester primalityTester = new PrimalityTester(low, high, step);
						low = primalityTester.Q();
						while (low != null)
						{
							flag = low.qX(20);
							if (flag)
							{
								return low;
							}
							low = primalityTester.Q();
						}
						result = null;
					}
				}
			}
			return result;
		}

		public static FactorFormatter FindRandomSquareRoot(FactorFormatter low, FactorFormatter high, FactorFormatter value, FactorFormatter step, Random random)
		{
			// num counts passes only to single out the 16th. On that pass alone the whole range is
			// searched, and null is returned if nothing is found. A candidate is returned only
			// when a second FindRootInRange starting from it returns null; otherwise that pass
			// goes on with a random window like every other pass.
			int num = 0;
			FactorFormatter candidate;
			while (true)
			{
				bool flag = (num += 1) == 16;
				if (flag)
				{
					candidate = CryptoUtil.FindRootInRange(low, high, value, step);
					flag = (candidate != null);
					if (flag)
					{
						flag = (CryptoUtil.FindRootInRange(candidate, high, value, step) == null);
						if (flag)
						{
							return candidate;
						}
					}
					else
					{
						return null;
					}
				}
				FactorFormatter range = high.y(low);
				do
				{
					candidate = new FactorFormatter(range.c(), random);
				}
				while (candidate.qT(range) > 0);
				candidate = candidate.V(low);
				FactorFormatter limit = candidate.V(step.h(FactorFormatter.O(high.c())));
				// The window end is capped at high, so each random pass searches only between the
				// candidate and at most high.
				flag = limit.qT(high) > 0;
				if (flag)
				{
					limit = high;
				}
				candidate = CryptoUtil.FindRootInRange(candidate, limit, value, step);
				flag = (candidate != null);
				if (flag)
				{
					// Apart from the returns on the 16th pass, the loop exits only here, with a
					// non-null candidate.
					break;
				}
			}
			return candidate;
		}

		public static bool TryParseDerSignature(byte[] data, DsaSignatureParts parts)
		{
			// Parses a SEQUENCE (0x30, 48) holding two INTEGERs (tag 2): the first INTEGER's bytes
			// go to parts.w and the second's to parts.j, copied as-is with any leading zero. For
			// 30 06 02 01 05 02 01 07, w becomes [05], j becomes [07] and true is returned. Six
			// bytes is the shortest input that can hold the three tags and lengths, bytes after
			// the second INTEGER are not examined, and on false parts.w may already be filled.
			int num = (data == null) ? 0 : data.Length;
			bool result;
			if (num < 6)
			{
				result = false;
			}
			else
			{
				int num2 = 0;
				bool flag = data[num2++] != 48;
				if (flag)
				{
					result = false;
				}
				else
				{
					int num3 = (int)data[num2++] & 255;
					int num4 = 0;
					// A set high bit (128) means long form: the low seven bits give the count of
					// length bytes, at most 4, read big-endian, so 30 81 88 declares one length
					// byte and a body of 136.
					if ((num3 & 128) > 0)
					{
						num3 &= -129;
						flag = (num3 > 4);
						if (flag)
						{
							result = false;
							return result;
						}
						int num5 = 0;
						while (num5 < num3)
						{
							flag = (num2 >= num);
							if (flag)
							{
								result = false;
								return result;
							}
							num4 = (num4 << 8 | ((int)data[num2++] & 255));
							num5++;
						}
					}
					else
					{
						num4 = num3;
					}
					// The declared sequence length must fit in the input that remains after the
					// header.
					flag = (num2 + num4 > num);
					if (flag)
					{
						result = false;
					}
					else
					{
						flag = (data[num2++] != 2);
						if (flag)
						{
							result = false;
						}
						else
						{
							// INTEGER lengths are read as a single byte, 0 to 255, with no long
							// form.
							num3 = ((int)data[num2++] & 255);
							flag = (num2 + num3 > num);
							if (flag)
							{
								result = false;
							}
							else
							{
								parts.w = new byte[num3];
								Array.Copy(data, num2, parts.w, 0, num3);
								num2 += num3;
								flag = (num2 >= num);
								if (flag)
								{
									result = false;
								}
								else
								{
									flag = (data[num2++] != 2 || num2 >= num);
									if (flag)
									{
										result = false;
									}
									else
									{
										num3 = ((int)data[num2++] & 255);
										flag = (num2 + num3 > num);
										if (flag)
										{
											result = false;
										}
										else
										{
											parts.j = new byte[num3];
											Array.Copy(data, num2, parts.j, 0, num3);
											result = true;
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

		public static byte[] ToDerInteger(byte[] data)
		{
			// Adjusts big-endian bytes for the DER INTEGER sign. More than one byte with the top
			// bit set gains a 0x00 prefix, so [0x80, 0x01] becomes [0x00, 0x80, 0x01]. More than
			// two bytes with a 0x00 before a byte below 0x80 lose one zero, so [0x00, 0x12, 0x34]
			// becomes [0x12, 0x34]. A single byte, and any input matching neither rule, is
			// returned as the same array instance.
			byte[] array = data;
			int num = data.Length;
			bool flag = num > 1 && ((int)data[0] & 255) >= 128;
			byte[] result;
			if (flag)
			{
				array = new byte[num + 1];
				Array.Copy(data, 0, array, 1, num);
				result = array;
			}
			else
			{
				flag = (num > 2 && data[0] == 0 && ((int)data[1] & 255) < 128);
				if (flag)
				{
					array = new byte[num - 1];
					Array.Copy(data, 1, array, 0, array.Length);
				}
				result = array;
			}
			return result;
		}

		public static byte[] EncodeDerSignature(byte[] r, byte[] s)
		{
			// The body length is both integers plus four bytes for their tags and one-byte
			// lengths. When bit 128 of it is set, the 0x81 long form adds a length byte. For
			// example, r and s of 32 bytes each after ToDerInteger give a body of 68 and a 70-byte
			// result, while 64 bytes each give 132, header 30 81 84 and 135 bytes in all.
			int num = 0;
			r = CryptoUtil.ToDerInteger(r);
			s = CryptoUtil.ToDerInteger(s);
			int num2 = r.Length + s.Length + 4;
			byte[] array;
			if ((num2 & 128) > 0)
			{
				array = new byte[num2 + 3];
				array[num++] = 48;
				array[num++] = 129;
			}
			else
			{
				array = new byte[num2 + 2];
				array[num++] = 48;
			}
			array[num++] = (byte)(num2 & 255);
			array[num++] = 2;
			array[num++] = (byte)(r.Length & 255);
			Array.Copy(r, 0, array, num, r.Length);
			num += r.Length;
			array[num++] = 2;
			array[num++] = (byte)(s.Length & 255);
			Array.Copy(s, 0, array, num, s.Length);
			return array;
		}

		/// <summary>
		/// Matches a cipher family name followed by optional key-size, -ede and -cbc/-ecb suffixes.
		/// The aes-gcm alternative must end the input and is tried before plain aes, so aes-gcm
		/// with anything after it matches only as aes.
		/// </summary>
		private static RegexReplacer algorithmPattern = new RegexReplacer("((?:3|triple)?des|aes-gcm$|aes|rijndael|rc2|cast5|cast128|(?:blow|two)fish|rc4|chacha20-poly1305|chacha20|idea|arcfour|(?:xx|x)?tea)((?<=aes)128|192|256)?((?<=arcfour)[128|256])?(?:(?<=(?:3|triple)des)-ede)?(?:-(cbc|ecb))?", RegexOptions.ExplicitCapture);
	}
}
