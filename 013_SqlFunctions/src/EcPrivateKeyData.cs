/*
 * Holds the private side of an EC key: the scalar, optional public coordinates, curve parameters
 * and curve name. It serialises them through EcPublicKeyWriter, using an AsymmetricKey record
 * whose q and N fields are the ones KeyMaterial reads for EC keys.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class EcPrivateKeyData : IValueSource, IKeyData, IBinaryPayload, IEntryProvider
	{
		public EcPrivateKeyData(FactorFormatter privateScalar, FactorFormatter pointX, FactorFormatter pointY, EcDomainParameters2 parameters, string hAlgorithm)
		{
			this.PrivateScalar = privateScalar;
			this.PointX = pointX;
			this.PointY = pointY;
			this.curveParameters = parameters;
			this.algorithm = hAlgorithm;
		}

		public FactorFormatter ReadSegment()
		{
			FactorFormatter result = this.PrivateScalar;
			return result;
		}

		/// <summary>
		/// The curve number comes from the stored name through EcCurveHelper.D. The coordinates are
		/// written only when both exist, each passed through AsymmetricKey.x with the length
		/// EcCurveHelper.s gives, as EncodePointBytes does.
		/// </summary>
		public byte[] GetPayload()
		{
			byte[] privateBytes = this.PrivateScalar.O();
			int curveNum = EcCurveHelper.D(this.algorithm);
			EcPublicKeyWriter writer = new EcPublicKeyWriter();
			writer.U = new AsymmetricKey();
			writer.U.q = curveNum;
			writer.U.N = privateBytes;
			if (this.PointX != null && this.PointY != null)
			{
				writer.U.h = AsymmetricKey.x(this.PointX.O(), EcCurveHelper.s(curveNum));
				writer.U.W = AsymmetricKey.x(this.PointY.O(), EcCurveHelper.s(curveNum));
			}
			byte[] result = writer.L();
			return result;
		}

		public EcDomainParameters2 GetEntries()
		{
			EcDomainParameters2 result = this.curveParameters;
			return result;
		}

		protected internal FactorFormatter PrivateScalar = null;

		protected internal FactorFormatter PointX = null;

		protected internal FactorFormatter PointY = null;

		private EcDomainParameters2 curveParameters;

		private string algorithm;
	}
}
