using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SqlFunctions;

namespace SqlFunctions
{
	/// <summary>
	/// SubjectPublicKeyInfo for EC: the algorithm OID must be id-ecPublicKey, followed by a named
	/// or explicit curve and the point.
	/// </summary>
	internal sealed class EcPublicKey : EcKey
	{
		public EcPublicKey(byte[] datak, string attribute)
		{
			Asn1Encoder aSN1SequenceParser = new Asn1Encoder(datak);
			try
			{
				aSN1SequenceParser.I();
			}
			catch (Exception)
			{
				string text = "Error decoding key: password was incorrect.";
				throw new TlsException(280, text);
			}
			Asn1Encoder algorithmParser = aSN1SequenceParser.U();
			if (!"1.2.840.10045.2.1".Equals(algorithmParser.qc()))
			{
				throw new TlsException(280, "Unknown EC public key format.");
			}
			string text2 = null;
			if ((algorithmParser.qy() & 16) == 16)
			{
				EcDomainParameters2 cc = EcPrivateKey.ParseEcParameters(algorithmParser.L());
				text2 = EcCurveHelper.A(EcKey.GetCurveSize(cc));
			}
			else
			{
				text2 = algorithmParser.qc();
			}
			this.DecodePublicPoint(aSN1SequenceParser.s(), text2);
			this.CurveIndex = EcCurveHelper.D(text2);
			this.BuildEcKeyParameters(attribute);
		}
	}
}
