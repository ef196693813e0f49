/*
 * Recovers the data inside a PKCS#1 v1.5 block-type-1 RSA signature. It raises the input to the
 * public exponent modulo the modulus, then checks and strips the padding. Every malformed case
 * throws TlsException code 220.
 */
using System;
namespace SqlFunctions
{
	internal sealed class RsaSignatureUtil
	{
		public static byte[] RsaPublicDecrypt(byte[] b, byte[] modulus, byte[] exponent)
		{
			byte[] result = RsaSignatureUtil.PublicDecrypt(b, new FactorFormatter(1, modulus), new FactorFormatter(1, exponent));
			return result;
		}

		private static byte[] PublicDecrypt(byte[] b, FactorFormatter modulus, FactorFormatter exponent)
		{
			// Modulus length in bytes, rounded up; a 2048-bit modulus gives 256.
			int num = (modulus.GetBitLength() + 7) / 8;
			FactorFormatter value = new FactorFormatter(1, b);
			// Input that is not below the modulus is rejected before exponentiation.
			if (value.CompareTo(modulus) != -1)
			{
				throw new TlsException(220, "RSA Error: Encrypted data is greater than modulus.");
			}
			byte[] array = value.ModPow(exponent, modulus).ToByteArray();
			// A well-formed block here is one byte shorter than the modulus, with its leading zero
			// absent, e.g. 255 bytes for a 256-byte modulus. It must start with 01, then 0xFF
			// bytes up to a zero separator.
			bool flag2 = array.Length == num - 1;
			byte[] result;
			if (flag2)
			{
				if (array[0] != 1)
				{
					throw new TlsException(220, "RSA Error: Incorrect encryption-block formatting.");
				}
				int num2;
				for (num2 = 1; num2 < array.Length && array[num2] != 0; num2++)
				{
					if (array[num2] != 255)
					{
						throw new TlsException(220, "RSA Error: Incorrect encryption-block formatting.");
					}
				}
				// The separator must lie at index 9 or later, so at least eight 0xFF bytes are
				// required.
				if (num2 < 9)
				{
					throw new TlsException(220, "RSA Error: Inadequate amount of padding in encrypted message.");
				}
				if (num2 == array.Length)
				{
					throw new TlsException(220, "RSA Error: No delimiter between padding and encrypted data found.");
				}
				byte[] array2 = new byte[array.Length - num2 - 1];
				ArrayHelper.Copy(array, num2 + 1, array2, 0, array2.Length);
				result = array2;
			}
			else
			{
				// Any other length throws; an over-long block whose first byte is above 2 gets the
				// message about a mismatched key.
				if (array.Length > num - 11)
				{
					string text = "RSA Error: Inadequate amount of padding in encrypted message.";
					if (array[0] > 2)
					{
						text = "RSA Error: cipher text may not have been created using the public key corresponding to the specified private key data.";
					}
					throw new TlsException(220, text);
				}
				throw new TlsException(220, "RSA Error: Incorrect encryption-block formatting.");
			}
			return result;
		}
	}
}
