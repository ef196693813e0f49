/*
 * Wraps one AsymmetricAlgorithm for RSA. Each operation branches on whether it is an
 * RSACryptoServiceProvider or an ExtendedRsaAlgorithm.
 */
namespace SqlFunctions
{
	using System.Security.Cryptography;

	internal sealed class RsaEngine
	{
		private int keySize;

		private AsymmetricAlgorithm algorithm = null;

		internal RsaEngine(AsymmetricAlgorithm a, int b)
		{

			this.algorithm = a;

			keySize = b;

		}

		public int GetKeySize()
		{

			try
			{

				return CryptoUtil.GetAsymmetricKeySize(this.algorithm);

			} catch (CryptographicException a) {

				throw new TlsException(a);

			}
		}

		/// <summary>
		/// A provider object is replaced by a new RSACryptoServiceProvider of the stored keySize,
		/// not reused.
		/// </summary>
		public void ResetAlgorithm()
		{

			if (this.algorithm is RSACryptoServiceProvider)
			{

				this.algorithm = new RSACryptoServiceProvider(keySize);

			}
			else
			{

				((ExtendedRsaAlgorithm) this.algorithm).g();

			}

		}

		public void ImportKey(RSAParameters a)
		{

			if (!((object) this.algorithm is RSACryptoServiceProvider))
			{

				((ExtendedRsaAlgorithm) this.algorithm).ImportParameters(a);

			}
			else
			{

				((RSACryptoServiceProvider) this.algorithm).ImportParameters(a);

			}

		}

		/// <summary>
		/// b is the digest name and c requests PSS. The RSACryptoServiceProvider path rejects PSS
		/// and signs with b alone, without d.
		/// </summary>
		public byte[] SignHashValue(byte[] a, string b, bool c, int d)
		{

			byte[] e;

			if (!((object) this.algorithm is RSACryptoServiceProvider))
			{

				e = ((ExtendedRsaAlgorithm) this.algorithm).p(a, b, c, b, d);

			}
			else
			{

				if (c)
				{

					throw new TlsException(101, "Not supported.");

				}

				e = ((RSACryptoServiceProvider) this.algorithm).SignHash(a, b);

			}

			return e;
		}
	}
}
