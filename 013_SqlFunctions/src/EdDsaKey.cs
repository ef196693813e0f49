/*
 * Base for EdDSA keys. Subclasses or the five-argument constructor set the curve number and raw
 * key bytes, then BuildEdDsaKeyParameters wraps them in EdDsaPublicKeyData and
 * EdDsaPrivateKeyData. Unlike the other key types, KeyType is set to 4 only when the build runs.
 */
using System;
using System.Runtime.CompilerServices;
using SqlFunctions;

namespace SqlFunctions
{
	internal class EdDsaKey : AsymmetricKeyBase
	{
		public EdDsaKey()
		{
		}

		public EdDsaKey(int curve, byte[] publicA, byte[] privateK, string privateAlgo, string password)
		{
			this.CurveId = curve;
			this.PublicKeyBytes = publicA;
			this.PrivateKeyBytes = privateK;
			this.CurveName = privateAlgo;
			this.BuildEdDsaKeyParameters(password);
		}

		/// <summary>
		/// Prefers the public key's length, then the private key's. Both are byte counts from
		/// GetLength, so a 32-byte key reports 32.
		/// </summary>
		public override int BitLength()
		{
			int result;
			if (this.KeyParameters != null)
			{
				result = ((EdDsaPublicKeyData)this.KeyParameters).GetLength();
			}
			else if (this.KeyData != null)
			{
				result = ((EdDsaPrivateKeyData)this.KeyData).GetLength();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// The EdCurve is created outside the try, so a curve other than 3 or 4 surfaces as
		/// "Invalid EdDSA curve." rather than as the validation message.
		/// </summary>
		public void BuildEdDsaKeyParameters(string attribute)
		{
			if (this.PrivateKeyBytes == null && this.PublicKeyBytes == null)
			{
				throw new TlsException("EdDsa key data contained no public or private values.");
			}
			this.KeyType = 4;
			EdCurve curve = new EdCurve(this.CurveId);
			try
			{
				if (this.PublicKeyBytes != null)
				{
					this.KeyParameters = new EdDsaPublicKeyData(this.PublicKeyBytes, curve);
				}
				if (this.PrivateKeyBytes != null)
				{
					this.KeyData = new EdDsaPrivateKeyData(this.PrivateKeyBytes, this.PublicKeyBytes, this.CurveName, curve);
				}
			}
			catch (Exception)
			{
				throw new TlsException(280, "Could not validate EdDSA key data.");
			}
		}

		public static string GetCurveOid(int curve)
		{
			string result;
			if (curve != 3)
			{
				if (curve != 4)
				{
					result = "";
				}
				else
				{
					result = "1.3.101.113";
				}
			}
			else
			{
				result = "1.3.101.112";
			}
			return result;
		}

		public int CurveId;

		public byte[] PublicKeyBytes;

		public byte[] PrivateKeyBytes;

		public string CurveName;
	}
}
