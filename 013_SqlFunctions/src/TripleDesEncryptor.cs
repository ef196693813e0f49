/*
 * Encrypts a in one call with the "3des" algorithm from CryptoUtil, using key b, PKCS7 padding and
 * a copy of IV c.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions {
    internal sealed class TripleDesEncryptor
	{
        public static byte[] Encrypt3Des(byte[] a, byte[] b, byte[] c)
		{
			ICryptoTransform cryptoTransform = null;
			SymmetricAlgorithm obj = CryptoUtil.CreateSymmetricAlgorithm("3des");
			obj.Padding = PaddingMode.PKCS7;
			// The encryptor receives a fresh copy of c rather than the caller's array; a null c
			// throws here.
			byte[] array = new byte[c.Length];
			Array.Copy(c, 0, array, 0, c.Length);
			cryptoTransform = obj.CreateEncryptor(b, array);
			byte[] result = cryptoTransform.TransformFinalBlock(a, 0, a.Length);
			return result;
		}
	}
}
