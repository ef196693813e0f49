/*
 * Parses an EC private key layout: the private scalar, an optional curve element and an optional
 * public point. ParseEcParameters turns explicit domain parameters into EcDomainParameters2 so
 * that a curve value can be recovered from them. ParseEcPrivateKey fills the EcKey fields and then
 * calls BuildEcKeyParameters.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using SqlFunctions;

namespace SqlFunctions
{
	internal class EcPrivateKey : EcKey
	{
		protected internal EcPrivateKey()
		{
		}

		public EcPrivateKey(byte[] datak, string attribute)
		{
			this.ParseEcPrivateKey(datak, attribute, null);
		}

		/// <summary>
		/// Reads, in order: a skipped x() value, a field block whose prime follows a qq() call, a
		/// curve block with two coefficients and an optional seed, the encoded generator, the
		/// order, and an optional last value that replaces the default of 1.
		/// </summary>
		protected internal static EcDomainParameters2 ParseEcParameters(byte[] p8)
		{
			EcDomainParameters2 result = null;
			Asn1Encoder aSN1SequenceParser = new Asn1Encoder(p8);
			aSN1SequenceParser.x();
			Asn1Encoder aSN1SequenceParser2 = new Asn1Encoder(aSN1SequenceParser.L());
			aSN1SequenceParser2.qq();
			FactorFormatter prime = new FactorFormatter(1, aSN1SequenceParser2.L());
			EcPrimeField field = new EcPrimeField(prime);
			Asn1Encoder aSN1SequenceParser3 = new Asn1Encoder(aSN1SequenceParser.L());
			FactorFormatter coefficientA = new FactorFormatter(1, aSN1SequenceParser3.L());
			FactorFormatter coefficientB = new FactorFormatter(1, aSN1SequenceParser3.L());
			byte[] seed = null;
			if (!aSN1SequenceParser3.r())
			{
				seed = aSN1SequenceParser3.s();
			}
			EcCurve2 curve = new EcCurve2(field, coefficientA, coefficientB, seed);
			byte[] encodedPoint = aSN1SequenceParser.L();
			// The generator halves are sized from the encoded length, and EcCurveHelper.J fills
			// them: 65 bytes give (65 - 1) / 2 = 32 bytes each.
			int num = (encodedPoint.Length - 1) / 2;
			byte[] array = new byte[num];
			byte[] array2 = new byte[num];
			EcCurveHelper.J(encodedPoint, ref array, ref array2);
			EcAffinePoint generator = new EcAffinePoint(new FactorFormatter(1, array), new FactorFormatter(1, array2));
			FactorFormatter order = new FactorFormatter(1, aSN1SequenceParser.L());
			int curve_num = 1;
			if (!aSN1SequenceParser.r())
			{
				curve_num = aSN1SequenceParser.x();
			}
			result = new EcDomainParameters2(curve, generator, order, curve_num);
			EcDomainParameters2 result2 = result;
			return result2;
		}

		/// <summary>
		/// fromapi_curvename is the fallback curve name; it is replaced when the data carries its
		/// own curve element. Any failure reading the header or the private scalar is reported with
		/// the incorrect-password message.
		/// </summary>
		protected internal void ParseEcPrivateKey(byte[] datak, string attribute, string fromapi_curvename)
		{
			Asn1Encoder parser = new Asn1Encoder(datak);
			try
			{
				parser.I();
				parser.x();
			}
			catch (Exception)
			{
				string text = "Error decoding key: password was incorrect.";
				throw new TlsException(280, text);
			}
			try
			{
				this.PrivateScalar = new FactorFormatter(1, parser.L());
			}
			catch (Exception)
			{
				string text = "Error decoding key: password was incorrect.";
				throw new TlsException(280, text);
			}
			byte[] array = null;
			if (!parser.r())
			{
				array = parser.L();
			}
			// An element whose f() has bit 32 set and low four bits 0 holds the curve, either as
			// explicit parameters (mask 16) or as a name. The next element, if any, is then read
			// so the public-point test below can see it.
			if (array != null && (parser.f() & 32) == 32 && (parser.f() & 15) == 0)
			{
				Asn1Encoder aSN1SequenceParser = new Asn1Encoder(array);
				if ((aSN1SequenceParser.qy() & 16) == 16)
				{
					EcDomainParameters2 cc = EcPrivateKey.ParseEcParameters(aSN1SequenceParser.L());
					fromapi_curvename = EcCurveHelper.A(EcKey.GetCurveSize(cc));
				}
				else
				{
					fromapi_curvename = aSN1SequenceParser.qc();
				}
				if (!parser.r())
				{
					array = parser.L();
				}
			}
			// An element with bit 32 set and low four bits 1 carries the public point. It is
			// decoded with the curve name known at this point, so it must follow any curve
			// element.
			if (array != null && (parser.f() & 32) == 32 && (parser.f() & 15) == 1)
			{
				Asn1Encoder aSN1SequenceParser2 = new Asn1Encoder(array);
				this.DecodePublicPoint(aSN1SequenceParser2.s(), fromapi_curvename);
			}
			// The index is set only after the point is decoded, because DecodePublicPoint works
			// from the name, not from CurveIndex.
			this.CurveIndex = EcCurveHelper.D(fromapi_curvename);
			this.BuildEcKeyParameters(attribute);
		}
	}
}
