/*
 * Holds the public point of an EC key with its curve parameters and curve name. GetPayload writes
 * the name and the encoded point through SshPublicKeyWriter, and Equals compares keys by point and
 * name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class EcPublicKeyData : IBlobSource, IKeyParameters, IBinaryPayload, IEntryProvider
	{
		public EcPublicKeyData(FactorFormatter X, FactorFormatter Y, EcDomainParameters2 parameters, string hAlgorithm)
		{
			this.point = new EcAffinePoint(X, Y);
			this.curveParameters = parameters;
			this.algorithm = hAlgorithm;
		}

		public EcAffinePoint GetBlob()
		{
			EcAffinePoint result = this.point;
			return result;
		}

		/// <summary>
		/// The point bytes come from EcKey.EncodePointBytes with the curve number for the stored
		/// name, so their layout matches what EcKey.DecodePoint reads.
		/// </summary>
		public byte[] GetPayload()
		{
			int curveNum = EcCurveHelper.D(this.algorithm);
			byte[] encodedPoint = EcKey.EncodePointBytes(this.point.X().O(), this.point.Y().O(), curveNum);
			SshPublicKeyWriter writer = new SshPublicKeyWriter();
			writer.W = this.algorithm;
			writer.c = encodedPoint;
			byte[] result = writer.L();
			return result;
		}

		public EcDomainParameters2 GetEntries()
		{
			EcDomainParameters2 result = this.curveParameters;
			return result;
		}

		/// <summary>
		/// Equal when both coordinates and the curve name match; curveParameters is not compared.
		/// Any other type, including null, gives false.
		/// </summary>
		public override bool Equals(object pubkey)
		{
			bool result;
			if (!(pubkey is EcPublicKeyData))
			{
				result = false;
			}
			else
			{
				EcPublicKeyData other = (EcPublicKeyData)pubkey;
				result = (this.point.X().Equals(other.point.X()) && this.point.Y().Equals(other.point.Y()) && this.algorithm.Equals(other.algorithm));
			}
			return result;
		}

		private EcAffinePoint point;

		private EcDomainParameters2 curveParameters;

		private string algorithm;
	}
}
