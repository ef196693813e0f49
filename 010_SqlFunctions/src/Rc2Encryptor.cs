/*
 * Encrypts a whole buffer with Rc2Algorithm in one TransformFinalBlock call, using key b,
 * initialisation vector c, KeySize d and PKCS7 padding. When CryptoSettingsBase.FipsMode is set,
 * it throws CryptographicException before any cipher is created.
 */
using System.Security.Cryptography;
namespace SqlFunctions
{
	internal sealed class Rc2Encryptor
	{
		internal static char[] scratch;
		public static byte[] EncryptRc2(byte[] a, byte[] b, byte[] c, int d)
		{
			if (CryptoSettingsBase.FipsMode)
			{
				throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
			}
			ICryptoTransform cryptoTransform = null;
			SymmetricAlgorithm symmetricAlgorithm = new Rc2Algorithm();
			((Rc2Algorithm)symmetricAlgorithm).KeySize = d;
			symmetricAlgorithm.Padding = PaddingMode.PKCS7;
			cryptoTransform = symmetricAlgorithm.CreateEncryptor(b, c);
			return cryptoTransform.TransformFinalBlock(a, 0, a.Length);
		}
	}
}
