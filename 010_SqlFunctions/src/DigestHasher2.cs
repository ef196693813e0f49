using System;
using System.Security.Cryptography;
namespace SqlFunctions
{
	/// <summary>
	/// Wraps a HashAlgorithm for incremental hashing and offers a one-shot digest helper.
	/// </summary>
	internal sealed class DigestHasher2
	{
		/// <summary>
		/// Returns null for a null or empty algorithm name. The name is upper-cased, and MD-family
		/// names are refused in FIPS mode.
		/// </summary>
		public static byte[] ComputeDigest(string a, byte[] c)
		{
			byte[] result;
			if (a == null || a.Length <= 0)
			{
				result = null;
			}
			else
			{
				a = a.ToUpper();
				if (CryptoSettingsBase.FipsMode && a.StartsWith("MD"))
				{
					throw new CryptographicException("Hash algorithm \"" + a + "\" is not supported in FIPS compliance mode.");
				}
				result = CipherFactory.ComputeHash(a, c);
			}
			return result;
		}
		internal HashAlgorithm hasher = null;
		public DigestHasher2(string a)
		{
			this.hasher = CipherFactory.CreateHash(a);
			this.ResetHash();
		}
		public void ResetHash()
		{
			try
			{
				this.hasher.Initialize();
			}
			catch (CryptographicException ex)
			{
				// Cryptographic failures are rethrown as CryptoException.
				throw new CryptoException(ex);
			}
		}
		public void Append(byte[] a)
		{
			try
			{
				// Output goes back into the input buffer, so the caller's bytes may be
				// overwritten.
				this.hasher.TransformBlock(a, 0, a.Length, a, 0);
			}
			catch (CryptographicException ex)
			{
				throw new CryptoException(ex);
			}
		}
		public void Append(byte[] a, int c, int d)
		{
			try
			{
				this.hasher.TransformBlock(a, c, d, a, 0);
			}
			catch (CryptographicException ex)
			{
				throw new CryptoException(ex);
			}
		}
	}
}
