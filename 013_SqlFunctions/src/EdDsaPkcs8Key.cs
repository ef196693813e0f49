/*
 * Reads an EdDSA private key layout. The curve comes from the algorithm identifier string, the
 * private bytes from a nested element, and an optional public key from a trailing element.
 * BuildEdDsaKeyParameters then runs with an empty CurveName.
 */
using System;
using System.Security.Cryptography;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class EdDsaPkcs8Key : EdDsaKey
	{
		public EdDsaPkcs8Key(byte[] datak, string attribute)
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
			int curve = -1;
			byte[] array = null;
			byte[] publicA = null;
			byte[] array2 = aSN1SequenceParser.L();
			if ((aSN1SequenceParser.f() & 16) == 16)
			{
				Asn1Encoder aSN1SequenceParser2 = new Asn1Encoder(array2);
				string text = aSN1SequenceParser2.qc();
				// Any other identifier leaves curve at -1, which EdCurve rejects during the build.
				if (text == "1.3.101.112")
				{
					curve = 3;
				}
				else if (text == "1.3.101.113")
				{
					curve = 4;
				}
				array2 = aSN1SequenceParser.L();
				aSN1SequenceParser2 = new Asn1Encoder(array2);
				array = aSN1SequenceParser2.L();
				// Scans every remaining element. Each one whose f() lacks bit 32 and has bits 129
				// set is taken as the public key, so the last match wins.
				while (!aSN1SequenceParser.r())
				{
					array2 = aSN1SequenceParser.L();
					if ((aSN1SequenceParser.f() & 32) != 32)
					{
						if ((aSN1SequenceParser.f() & 129) == 129)
						{
							publicA = array2;
						}
					}
				}
			}
			// Also reached when the first element fails mask 16, because the private bytes are
			// read only in that branch.
			if (array == null)
			{
				throw new TlsException(280, "Unknown ASN.1 format for EdDSA key.");
			}
			this.CurveId = curve;
			this.PublicKeyBytes = publicA;
			this.PrivateKeyBytes = array;
			this.CurveName = "";
			this.BuildEdDsaKeyParameters(attribute);
		}
	}
}
