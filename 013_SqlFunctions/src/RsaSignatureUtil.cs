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
			int num = (modulus.GetBitLength() + 7) / 8;
			FactorFormatter value = new FactorFormatter(1, b);
			bool flag = value.CompareTo(modulus) != -1;
			if (flag)
			{
				throw new TlsException(220, "RSA Error: Encrypted data is greater than modulus.");
			}
			byte[] array = value.ModPow(exponent, modulus).ToByteArray();
			bool flag2 = array.Length == num - 1;
			byte[] result;
			if (flag2)
			{
				bool flag3 = array[0] != 1;
				if (flag3)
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
				bool flag4 = num2 < 9;
				if (flag4)
				{
					throw new TlsException(220, "RSA Error: Inadequate amount of padding in encrypted message.");
				}
				bool flag5 = num2 == array.Length;
				if (flag5)
				{
					throw new TlsException(220, "RSA Error: No delimiter between padding and encrypted data found.");
				}
				byte[] array2 = new byte[array.Length - num2 - 1];
				ArrayHelper.Copy(array, num2 + 1, array2, 0, array2.Length);
				result = array2;
			}
			else
			{
				bool flag6 = array.Length > num - 11;
				if (flag6)
				{
					string text = "RSA Error: Inadequate amount of padding in encrypted message.";
					bool flag7 = array[0] > 2;
					if (flag7)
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
