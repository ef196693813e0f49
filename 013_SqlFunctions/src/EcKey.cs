/*
 * Base for elliptic-curve keys. Subclasses set CurveIndex and some of PointX, PointY and
 * PrivateScalar, then call BuildEcKeyParameters, which resolves the curve through EcCurveHelper.A
 * and GetCurveParameters and wraps the values in EcPublicKeyData and EcPrivateKeyData. The static
 * helpers convert between the encoded point layout and coordinate pairs, and between SSH curve
 * names and EcCurveHelper identifiers. GetCurveSize turns explicit domain parameters back into a
 * curve value.
 */
using System;
using System.Linq;
using SqlFunctions;

namespace SqlFunctions
{
	internal class EcKey : AsymmetricKeyBase
	{
		public EcKey()
		{
			KeyType = 3;
		}

		/// <summary>
		/// CurveIndex must have been set (-1 means none), and either both coordinates or the
		/// private scalar must be present. Public data is made only when both coordinates exist;
		/// private data may carry null coordinates. Errors from the curve lookup, including the
		/// unsupported-curve exception, become "Could not validate EC key data."
		/// </summary>
		public void BuildEcKeyParameters(string attribute)
		{
			string text;
			if (this.CurveIndex == -1)
			{
				text = "EC key data contained no EC parameter.";
				throw new TlsException(280, text);
			}
			if ((this.PointX == null || this.PointY == null) && this.PrivateScalar == null)
			{
				text = "EC key data contained no public or private values.";
				throw new TlsException(280, text);
			}
			try
			{
				string hAlgorithm = EcCurveHelper.A(this.CurveIndex);
				EcDomainParameters2 cc = EcKey.GetCurveParameters(this.CurveIndex);
				if (this.PointX != null && this.PointY != null)
				{
					this.KeyParameters = new EcPublicKeyData(this.PointX, this.PointY, cc, hAlgorithm);
				}
				if (this.PrivateScalar != null)
				{
					this.KeyData = new EcPrivateKeyData(this.PrivateScalar, this.PointX, this.PointY, cc, hAlgorithm);
				}
			}
			catch (Exception)
			{
				text = "Could not validate EC key data.";
				throw new TlsException(280, text);
			}
		}

		/// <summary>
		/// The attribute here is a curve name, which DecodePoint uses to find the coordinate
		/// length.
		/// </summary>
		protected internal void DecodePublicPoint(byte[] datak, string attribute)
		{
			EcAffinePoint point = EcKey.DecodePoint(datak, attribute);
			this.PointX = point.X();
			this.PointY = point.Y();
		}

		public override int BitLength()
		{
			int result;
			// Prefers the private scalar's c() value, then PointX's, then 0.
			if (this.PrivateScalar != null)
			{
				result = this.PrivateScalar.c();
			}
			else if (this.PointX != null)
			{
				result = this.PointX.c();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Produces the layout DecodePoint expects: a leading 4 followed by x and y. Each
		/// coordinate is passed through AsymmetricKey.x with the length EcCurveHelper.s gives for
		/// curveBits.
		/// </summary>
		public static byte[] EncodePointBytes(byte[] encoded_x, byte[] encoded_y, int curveBits)
		{
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.W(4);
			buffer.K(AsymmetricKey.x(encoded_x, EcCurveHelper.s(curveBits)));
			buffer.K(AsymmetricKey.x(encoded_y, EcCurveHelper.s(curveBits)));
			return buffer.c();
		}

		public static EcAffinePoint DecodePoint(byte[] datak, string attribute)
		{
			EcAffinePoint result;
			if (datak == null)
			{
				result = null;
			}
			else
			{
				// After StripLeadingZero, num comes from the curve name via EcCurveHelper.D and
				// then s. A negative num means the name is unknown.
				datak = CryptoUtil.StripLeadingZero(datak);
				int num = EcCurveHelper.s(EcCurveHelper.D(attribute));
				if (num < 0)
				{
					throw new TlsException(280, "Error decoding key: unknown curve information.");
				}
				// The data must begin with 4 and be exactly 2 * num + 1 bytes long. X is built
				// from StringUtil.L(datak, 1, num) and Y from StringUtil.L(datak, num + 1, num),
				// so num 32 requires 65 bytes and gives the arguments (1, 32) and (33, 32).
				if (datak[0] != 4 || datak.Length != 2 * num + 1)
				{
					throw new TlsException(280, "Error decoding key: invalid EC public key.");
				}
				result = new EcAffinePoint(new FactorFormatter(1, StringUtil.L(datak, 1, num)), new FactorFormatter(1, StringUtil.L(datak, num + 1, num)));
			}
			return result;
		}

		/// <summary>
		/// Builds the curve and generator from the EcCurveInfo entry for _curve, passing the seed
		/// as null. An unknown index throws the unsupported-curve exception.
		/// </summary>
		public static EcDomainParameters2 GetCurveParameters(int _curve)
		{
			EcDomainParameters2 result = null;
			EcCurveInfo curveInfo = EcCurveInfo.L(_curve);
			if (curveInfo == null)
			{
				throw new TlsException(280, "Error decoding key: unsupported EC curve.");
			}
			EcCurve2 curve = new EcCurve2(new EcPrimeField(new FactorFormatter(1, curveInfo.dcs)), new FactorFormatter(1, curveInfo.V), new FactorFormatter(1, curveInfo.dct), null);
			result = new EcDomainParameters2(curve, new EcAffinePoint(new FactorFormatter(1, curveInfo.b), new FactorFormatter(1, curveInfo.a)), new FactorFormatter(1, curveInfo.dcu), curveInfo.X);
			EcDomainParameters2 result2 = result;
			return result2;
		}

		/// <summary>
		/// Tests the name with StringUtil.MF against "nistp256", "nistp384" and "nistp521", in that
		/// order, and maps a match to EcCurveHelper.T, a or dbo. Any other name gives null.
		/// OidToSshName maps the same three pairs the other way.
		/// </summary>
		public static string SshNameToOid(string asn1alg)
		{
			string result;
			if (asn1alg == null)
			{
				result = null;
			}
			else
			{
				string text = null;
				if (StringUtil.MF(asn1alg, "nistp256"))
				{
					text = EcCurveHelper.T;
				}
				else if (StringUtil.MF(asn1alg, "nistp384"))
				{
					text = EcCurveHelper.a;
				}
				else if (StringUtil.MF(asn1alg, "nistp521"))
				{
					text = EcCurveHelper.dbo;
				}
				result = text;
			}
			return result;
		}

		public static string OidToSshName(string hAlgorithm)
		{
			string result;
			if (hAlgorithm == null)
			{
				result = null;
			}
			else
			{
				string text = null;
				if (StringUtil.MF(hAlgorithm, EcCurveHelper.T))
				{
					text = "nistp256";
				}
				else if (StringUtil.MF(hAlgorithm, EcCurveHelper.a))
				{
					text = "nistp384";
				}
				else if (StringUtil.MF(hAlgorithm, EcCurveHelper.dbo))
				{
					text = "nistp521";
				}
				result = text;
			}
			return result;
		}

		/// <summary>
		/// Returns -1 for null; otherwise rebuilds an EcCurveInfo from the parameter bytes and
		/// returns its x(). Callers pass the result to EcCurveHelper.A, the same method
		/// BuildEcKeyParameters calls with CurveIndex. Field() is cast to EcPrimeField, so other
		/// field types throw here.
		/// </summary>
		public static int GetCurveSize(EcDomainParameters2 cc)
		{
			int result;
			if (cc == null)
			{
				result = -1;
			}
			else
			{
				EcPrimeField field = (EcPrimeField)cc.Curve().Field();
				EcCurveInfo curveInfo = new EcCurveInfo(EcKey.GetBytesOrNull(field.Prime()), EcKey.GetBytesOrNull(cc.Curve().CoefficientA()), EcKey.GetBytesOrNull(cc.Curve().CoefficientB()), EcKey.GetBytesOrNull(cc.Generator().X()), EcKey.GetBytesOrNull(cc.Generator().Y()), EcKey.GetBytesOrNull(cc.Order()), cc.Curve().Seed());
				result = curveInfo.x();
			}
			return result;
		}

		protected internal static byte[] GetBytesOrNull(FactorFormatter n)
		{
			byte[] result;
			if (n == null)
			{
				result = null;
			}
			else
			{
				result = n.O();
			}
			return result;
		}

		public FactorFormatter PointX = null;

		public FactorFormatter PointY = null;

		public FactorFormatter PrivateScalar = null;

		/// <summary>
		/// Stays -1 until a subclass sets it; BuildEcKeyParameters rejects -1.
		/// </summary>
		public int CurveIndex = -1;
	}
}
