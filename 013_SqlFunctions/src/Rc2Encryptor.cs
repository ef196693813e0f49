/*
 * Encrypts a whole buffer in one call with an hMz transform, key b, IV c, key size d and PKCS7
 * padding. It refuses to run in FIPS mode.
 */
using System.Security.Cryptography;

namespace SqlFunctions {
    internal sealed class Rc2Encryptor
	{
        public static byte[] EncryptRc2(byte[] a, byte[] b, byte[] c, int d)
		{
			ICryptoTransform cryptoTransform = null;
			if (SynchronizedComponent.FipsCompliant)
			{
				throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
			}
			cryptoTransform = null;
			SymmetricAlgorithm obj = new hMz();
			((hMz)obj).KeySize = d;
			obj.Padding = PaddingMode.PKCS7;
			cryptoTransform = obj.CreateEncryptor(b, c);
			// The whole of a is processed as a final block, so the output is padded to the block
			// size; an empty a still yields one padding block.
			byte[] result = cryptoTransform.TransformFinalBlock(a, 0, a.Length);
			return result;
		}
	}
}
