/*
 * Holds the RSA key components as separate LogBuilder buffers and copies the filled ones into an
 * RSAParameters structure. KeyFormats then normalises the result.
 */
namespace SqlFunctions
{
	using System.Security.Cryptography;

	internal sealed class RsaKeyParameters : AuthenticationBase
	{
		private int keyFormat;

		private LogBuilder exponent = new LogBuilder();

		private LogBuilder modulus = new LogBuilder();

		private LogBuilder primeP = new LogBuilder();

		private LogBuilder primeQ = new LogBuilder();

		private LogBuilder dp = new LogBuilder();

		private LogBuilder dq = new LogBuilder();

		private LogBuilder inverseQ = new LogBuilder();

		private LogBuilder privateExponent = new LogBuilder();

		private LogBuilder otherData = new LogBuilder();

		private LogBuilder otherData2 = new LogBuilder();

		public RsaKeyParameters()
		{

			ClearBuffers();

			keyFormat = 0;

		}

		public byte[] GetExponent()
		{

			byte[] a = ToBytes(exponent);

			return a;
		}

		public byte[] GetModulus()
		{

			byte[] a = ToBytes(modulus);

			return a;
		}

		public byte[] GetQ()
		{

			byte[] a = ToBytes(primeQ);

			return a;
		}

		public byte[] GetP()
		{

			byte[] a = ToBytes(primeP);

			return a;
		}

		public byte[] GetDP()
		{

			byte[] a = ToBytes(dp);

			return a;
		}

		public byte[] GetDQ()
		{

			byte[] a = ToBytes(dq);

			return a;
		}

		public byte[] GetInverseQ()
		{

			byte[] a = ToBytes(inverseQ);

			return a;
		}

		public byte[] GetD()
		{

			byte[] a = ToBytes(privateExponent);

			return a;
		}

		public int GetKeyFormat()
		{

			int a = keyFormat;

			return a;
		}

		public void SetKeyFormat(int a)
		{

			keyFormat = a;

		}

		public void ApplyTo(ref RSAParameters a)
		{

			ApplyTo(ref a, true);

		}

		/// <summary>
		/// A field of a is set only when its buffer has content, so anything already in a stays
		/// where the buffer is empty. With e false, only Exponent and Modulus are copied and all
		/// private components are left out.
		/// </summary>
		public void ApplyTo(ref RSAParameters a, bool e)
		{

			if (exponent.I() > 0)
			{

				a.Exponent = GetExponent();

			}

			if (modulus.I() > 0)
			{

				a.Modulus = GetModulus();

			}

			if (e)
			{

				if (privateExponent.I() > 0)
				{

					a.D = GetD();

				}

				if (primeP.I() > 0)
				{

					a.P = this.GetP();

				}

				if (primeQ.I() > 0)
				{

					a.Q = this.GetQ();

				}

				if (dp.I() > 0)
				{

					a.DP = GetDP();

				}

				if (dq.I() > 0)
				{

					a.DQ = GetDQ();

				}

				if (inverseQ.I() > 0)
				{

					a.InverseQ = GetInverseQ();

				}

			}

			KeyFormats.NormalizeRsaParameters(ref a);

		}

		public void ClearBuffers()
		{

			exponent.Q();

			modulus.Q();

			primeP.Q();

			primeQ.Q();

			dp.Q();

			dq.Q();

			inverseQ.Q();

			privateExponent.Q();

			otherData.Q();

			otherData2.Q();

		}

		/// <summary>
		/// otherData and otherData2 are not checked, so content in them alone still counts as
		/// empty.
		/// </summary>
		public bool IsEmpty()
		{

			if (modulus.I() <= 0 && exponent.I() <= 0 && primeP.I() <= 0 && primeQ.I() <= 0 && dp.I() <= 0 && dq.I() <= 0 && inverseQ.I() <= 0 && privateExponent.I() <= 0)
			{

				return true;

			}

			return false;
		}

		private byte[] ToBytes(LogBuilder a)
		{

			byte[] e = a.m();

			return e;
		}

		/// <summary>
		/// MemberwiseClone copies references, so the clone shares the same LogBuilder instances as
		/// the original.
		/// </summary>
		public override object Clone()
		{

			object a = MemberwiseClone();

			return a;
		}
	}
}
