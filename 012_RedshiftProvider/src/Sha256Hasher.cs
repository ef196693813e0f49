/*
 * Hashes bytes with the platform SHA-256 and replaces any failure with a plain Exception that has
 * no inner exception.
 */
using System;

namespace RedshiftProvider
{
	internal class Sha256Hasher
	{
		public static byte[] ComputeSha256(byte[] data)
		{
			try {
				System.Security.Cryptography.SHA256 sha256 = System.Security.Cryptography.SHA256.Create();
				return sha256.ComputeHash(data);
			} catch (Exception) {
				throw new Exception("Hash SHA256 data failed,");
			}
		}
	}
}
