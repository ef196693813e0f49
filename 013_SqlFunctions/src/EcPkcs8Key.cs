/*
 * Unwraps an outer layout around an EC private key. It reads the curve from the algorithm block,
 * as explicit parameters or a name, and hands the inner key bytes to ParseEcPrivateKey with that
 * curve as the fallback name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class EcPkcs8Key : EcPrivateKey
	{
		public EcPkcs8Key(byte[] datak, string attribute)
		{
			Asn1Encoder aSN1SequenceParser = new Asn1Encoder(datak);
			try
			{
				aSN1SequenceParser.I();
				aSN1SequenceParser.x();
			}
			catch (Exception)
			{
				string text = "Error decoding key: password was incorrect.";
				throw new TlsException(280, text);
			}
			byte[] array = aSN1SequenceParser.L();
			if ((aSN1SequenceParser.f() & 16) == 16)
			{
				Asn1Encoder aSN1SequenceParser2 = new Asn1Encoder(array);
				aSN1SequenceParser2.qc();
				string text = null;
				// The first qc() value is discarded. A following element passing mask 16 is
				// explicit domain parameters, turned into a curve name via GetCurveSize and
				// EcCurveHelper.A; otherwise the next qc() value is the name.
				if ((aSN1SequenceParser2.qy() & 16) == 16)
				{
					EcDomainParameters2 cc = EcPrivateKey.ParseEcParameters(aSN1SequenceParser2.L());
					text = EcCurveHelper.A(EcKey.GetCurveSize(cc));
				}
				else
				{
					text = aSN1SequenceParser2.qc();
				}
				array = aSN1SequenceParser.L();
				// A curve element inside the inner key bytes overrides this name.
				this.ParseEcPrivateKey(array, attribute, text);
			}
		}
	}
}
