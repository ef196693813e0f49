/*
 * Static helpers shared by the hash and RSA tasks. They feed blocks into a HashAlgorithm and hand
 * the finished hash to a LogBuilder, map digest ids to algorithm names and convert between bytes
 * and text through StringUtil. They also test characters and strings, query paths through
 * PathHelper and create an RSA algorithm. Some cryptographic failures are rethrown as
 * TlsException.
 */
namespace SqlFunctions
{
	using System.Security.Cryptography;

	internal sealed class CryptoHelper
	{
		public static void AppendLength(LogBuilder a, int b)
		{

			a.p(CryptoUtil.GenerateRandomBytes(b));

		}

		/// <summary>
		/// With e false, d bytes of b go through TransformBlock with b itself as the output buffer,
		/// and nothing reaches f; with e true the final block is processed and the hash plus its
		/// size are passed to f.
		/// </summary>
		public static void HashBlock(HashAlgorithm a, byte[] b, int d, bool e, LogBuilder f)
		{

			try
			{

				if (e)
				{

					a.TransformFinalBlock(b, 0, d);

					f.L(CryptoUtil.GetHash(a), CryptoUtil.GetHashSize(a));

				}
				else
				{

					a.TransformBlock(b, 0, d, b, 0);

				}

			} catch (CryptographicException g) {

				throw new TlsException(g);

			}
		}

		public static bool FileExists(string a)
		{

			bool b = new PathHelper(a).c();

			return b;
		}

		/// <summary>
		/// Ids 0 to 8 map to names for CryptoUtil, and any other id yields an empty string. The
		/// numbering differs from HashTask.SelectAlgorithm: here 5 is RIPEMD160, there 5 is MD2.
		/// </summary>
		public static string GetDigestName(int a)
		{
			string b;

			switch (a)
			{
				case 0:

					b = "SHA1";
					break;

				case 1:

					b = "SHA224";
					break;

				case 2:

					b = "SHA256";
					break;

				case 3:

					b = "SHA384";
					break;

				case 4:

					b = "SHA512";
					break;

				case 5:

					b = "RIPEMD160";
					break;

				case 6:

					b = "MD2";
					break;

				case 7:

					b = "MD5";
					break;

				case 8:

					b = "MD5SHA1";
					break;

				default:

					b = "";
					break;

			}

			return b;
		}

		public static void AppendEncoded(byte[] a, int b, LogBuilder d)
		{

			d.W(StringUtil.fn(StringUtil.Q(8, a, 0, b, true)));

		}

		public static bool IsAlphanumeric(char a)
		{

			if (a >= 'a' && a <= 'z')
			{

				return true;

			}

			if (a >= 'A' && a <= 'Z')
			{

				return true;

			}

			if (a >= '0' && a <= '9')
			{

				return true;

			}

			return false;
		}

		/// <summary>
		/// Odd-length text returns without appending anything to b, so the caller sees no error.
		/// </summary>
		public static void AppendHex(string a, LogBuilder b)
		{

			if (a.Length % 2 != 0)
			{

				return;

			}

			b.p(StringUtil.J(8, StringUtil.fB(a)));

		}

		/// <summary>
		/// Odd lengths are rejected before the scan; an empty string returns true because the loop
		/// never runs.
		/// </summary>
		public static bool IsHexString(string a)
		{

			if (a.Length % 2 != 0)
			{

				return false;

			}

			int e = a.Length;

			for (int f = 0; f < e; f++)
			{
				char d = a[f];

				bool b;

				if (d >= 'a' && d <= 'f')
				{

					b = true;

				}
				else if (d >= 'A' && d <= 'F')
				{

					b = true;

				}
				else if (d >= '0' && d <= '9')
				{

					b = true;

				}
				else
				{

					b = false;

				}

				if (!b)
				{

					return false;

				}

			}

			return true;
		}

		public static AsymmetricAlgorithm CreateRsaAlgorithm(string a)
		{

			try
			{

				return CryptoUtil.CreateAsymmetricAlgorithm(a);

			} catch (CryptographicException e) {

				throw new TlsException(101, e.Message);

			}
		}

		public static void AppendBytes(byte[] a, int b, int d, LogBuilder e)
		{

			e.p(StringUtil.O(8, a, b, d));

		}

		public static long GetFileSize(string a)
		{

			PathHelper b = new PathHelper(a);

			long d = b.N();

			return d;
		}
	}
}
