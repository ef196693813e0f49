/*
 * Hashes bytes with a named algorithm. Under FIPS mode it refuses names that start with "MD";
 * otherwise it delegates to CryptoUtil.ComputeHashOf.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions {
    internal sealed class HashHelper
	{
		public static byte[] ComputeHash(string a, byte[] b)
		{
			byte[] result;
			// A null or empty name returns null rather than throwing.
			if (a == null || a.Length <= 0)
			{
				result = null;
			}
			else
			{
				// Upper-casing first means "md5" and "Md5" also hit the "MD" prefix check.
				a = a.ToUpper();
				if (SynchronizedComponent.FipsCompliant && a.StartsWith("MD"))
				{
					throw new CryptographicException("Hash algorithm \"" + a + "\" is not supported in FIPS compliance mode.");
				}
				result = CryptoUtil.ComputeHashOf(a, b);
			}
			return result;
		}
	}
}
