/*
 * Encrypts a whole buffer in one TransformFinalBlock call with the cipher CipherFactory returns
 * for "3des". It uses key b, PKCS7 padding and a new array copied from c as the initialisation
 * vector.
 */
using System;
using System.Security.Cryptography;
namespace SqlFunctions
{
	internal sealed class TripleDesEncryptor
	{
		public static byte[] Encrypt3Des(byte[] a, byte[] b, byte[] c)
		{
			ICryptoTransform cryptoTransform = null;
			SymmetricAlgorithm symmetricAlgorithm = CipherFactory.CreateCipher("3des");
			symmetricAlgorithm.Padding = PaddingMode.PKCS7;
			byte[] array = new byte[c.Length];
			Array.Copy(c, 0, array, 0, c.Length);
			cryptoTransform = symmetricAlgorithm.CreateEncryptor(b, array);
			return cryptoTransform.TransformFinalBlock(a, 0, a.Length);
		}
	}
}
