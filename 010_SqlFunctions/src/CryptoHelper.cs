using System;
using System.Security.Cryptography;

namespace SqlFunctions {
	/// <summary>
	/// Offers some encrypt methods.
	/// </summary>
	internal class CryptoHelper {
		/// <summary>
		/// Encrypts data with the given password.
		/// </summary>
		/// <param name = "password">The password.</param>
		/// <param name = "data">The data.</param>
		/// <returns>Returns the result of encrypting data.</returns>
		public static string Encrypt(string password, byte[] data) {
			// Passwords longer than 16 characters are rejected rather than truncated, so the key
			// is always built from exactly 16 characters.
			if (password.Length > 16) {
				throw new Exception("The password of encrypt should be less than 16 bit.");
			}
			// Shorter passwords are padded with trailing spaces, so "abc" becomes "abc" followed
			// by 13 spaces. Decrypt pads the same way, so both sides derive the same key.
			if (password.Length < 16) {
				password = PadRight(password, ' ', 16);
			}
			try {
				SecureChannel aes = new SecureChannel();
				byte[] key = StringUtil.Ka(password, "utf-8");
				aes.WriteRange(key, 0, key.Length);
				aes.SetFlags(1);
				aes.SetLimit(0);
				aes.SetPrimaryData(data);
				aes.Commit();
				byte[] result = aes.ReadData();
				string resutlString = StringUtil.nS(result);
				return resutlString;
			} catch (Exception ex) {
				// Every failure here, including encryption failures, is rethrown with only the
				// inner message kept.
				throw new Exception("Unable to decrypt value: " + ex.Message);
			}
		}

		public static byte[] Sha256Hash(byte[] data) {
			try {

				DigestHasher d = new DigestHasher();
				d.SetAlgorithmName("SHA256");
				d.Update(data);
				d.SetFlag(false);
				d.Finish();

				return d.GetHash();
			} catch (Exception ex) {
				throw new Exception("Hash SHA256 data failed,");
			}
		}

		/// <summary>
		/// Calculate the signature.
		/// </summary>
		/// <param name = "key">The key.</param>
		/// <param name = "data">The data.</param>
		/// <param name = "algorithm">The hash algorithm name.</param>
		/// <returns>Returns The signature.</returns>
		public static string HmacString(string key, string data, string algorithm) {
			string signatureString = HmacBase64(StringUtil.Ka(key, "ISO-8859-1"), StringUtil.Ka(data, "ISO-8859-1"), algorithm);
			return signatureString;
		}

		/// <summary>
		/// Calculates the signature.
		/// </summary>
		/// <param name = "key">The key.</param>
		/// <param name = "data">The data.</param>
		/// <param name = "algorithm">The hash algorithm name.</param>
		/// <returns>Returns The signature.</returns>
		public static string HmacBase64(byte[] key, byte[] data, string algorithm) {
			string result = "";
			try {
				// The key is first brought to 64 bytes, because HmacCore indexes key[0..63]
				// without checking its length.
				result = StringUtil.ny(HmacCore(algorithm, PrepareHmacKey(algorithm, key), data));
			} catch (Exception ex) {
				// Any failure in key preparation, hashing or encoding surfaces as this error code,
				// and the original exception is dropped.
				throw new LogException("602", "Cryptographic packages not available, unable to compute HMAC");
			}

			return result;
		}
		/// <summary>
		/// Decrypts a string with the given password.
		/// </summary>
		/// <param name = "password">The password.</param>
		/// <param name = "data">The data.</param>
		/// <returns>Returns the result of parse.</returns>
		public static byte[] Decrypt(string password, string data) {
			if (password.Length > 16) {
				throw new Exception("The password of decrypt should be less than 16 bit.");
			}
			if (password.Length < 16) {
				// Decrypt must pad the same way as Encrypt, or keys that are equal before padding
				// would differ.
				password = PadRight(password, ' ', 16);
			}
			try {
				SecureChannel aes = new SecureChannel();
				aes.SetFlags(1);
				aes.SetLimit(0);
				aes.WriteText(password);
				string base64Data = data;
				// The input string is converted to bytes before decryption, so it must be in the
				// form that Encrypt's output uses.
				aes.SetPrimaryData(StringUtil.nL(base64Data));
				aes.Finish();
				byte[] result = aes.ReadData();
				return result;
			} catch (Exception ex) {
				throw new Exception("Unable to decrypt value: " + ex.Message);
			}
		}

		/// <summary>
		/// Fill the raws, Make data length fit block_size.
		/// </summary>
		/// <param name = "data">The data.</param>
		/// <param name = "pad">The pad.</param>
		/// <param name = "block_size">Size of the block.</param>
		/// <returns>Returns The filled data.</returns>
		public static string PadRight(string data, char pad, int block_size) {
			string resultData = data;
			int residue = data.Length;
			// The string is never truncated. Input already at or above block_size is returned
			// unchanged, so "abcd" with block_size 2 stays "abcd".
			while (residue < block_size) {
				resultData += pad;
				residue++;
			}
			string result = resultData;
			return result;
		}
		/// <summary>
		/// Calculates the hash.
		/// </summary>
		/// <param name = "algorithm">The hash algorithm name.</param>
		/// <param name = "key">The key.</param>
		/// <param name = "data">The data.</param>
		/// <returns>Returns The hash.</returns>
		internal static byte[] HmacCore(string algorithm, byte[] key, byte[] data) {
			// Inner pad: each of the 64 key bytes is XORed with 0x36. The block length is fixed at
			// 64 whatever algorithm is named.
			byte[] temporary1 = new byte[64];
			for (int temporary2 = 0; temporary2 < 64; temporary2++) {
				temporary1[temporary2] = (byte)(key[temporary2] ^ 0x36);
			}
			// Outer pad: each key byte is XORed with 0x5C.
			byte[] resultdKeyForOpad = new byte[64];
			for (int temporary3 = 0; temporary3 < 64; temporary3++) {
				resultdKeyForOpad[temporary3] = (byte)(key[temporary3] ^ 0x5C);
			}
			DigestHasher sha256 = new DigestHasher();
			sha256.SetFlag(false);
			sha256.SetAlgorithmName(algorithm);
			// The inner hash covers the inner pad followed by the data. For 10 data bytes this
			// buffer is 74 bytes.
			byte[] buffferForHash = new byte[64 + data.Length];
			Clock.X(temporary1, 0, buffferForHash, 0, 64);
			Clock.X(data, 0, buffferForHash, 64, data.Length);
			sha256.Update(buffferForHash);
			sha256.Finish();
			byte[] iHash = sha256.GetHash();
			// The outer hash covers the outer pad followed by the inner hash. The same hasher is
			// reused after Finish for this second pass.
			byte[] hashBuffer = new byte[64 + iHash.Length];
			Clock.X(resultdKeyForOpad, 0, hashBuffer, 0, 64);
			Clock.X(iHash, 0, hashBuffer, 64, iHash.Length);
			sha256.Update(hashBuffer);
			sha256.Finish();
			byte[] result = sha256.GetHash();
			return result;
		}

		/// <summary>
		/// Brings the key to a length of 64 bytes, hashing it first when it is longer.
		/// </summary>
		/// <param name = "algorithm">The hash algorithm name.</param>
		/// <param name = "data">The data.</param>
		/// <returns>Returns the 64-byte key.</returns>
		internal static byte[] PrepareHmacKey(string algorithm, byte[] data) {
			// Keys longer than 64 bytes are replaced by their digest. Shorter keys are copied and
			// right-filled with zero bytes up to 64.
			if (data.Length > 64) {
				DigestHasher sha256 = new DigestHasher();
				sha256.SetAlgorithmName(algorithm);
				sha256.Update(data);
				sha256.SetFlag(false);
				sha256.Finish();
				data = sha256.GetHash();
			}
			byte[] result = new byte[64];
			Clock.X(data, 0, result, 0, Math.Min(64, data.Length));
			return result;
		}
	}
}
