/*
 * Reads DSA domain values and a public value from a parsed byte layout and builds a public-only
 * key. No private value is read, so only KeyParameters is set.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class DsaPkcs8Key : DsaKey
	{
		internal DsaPkcs8Key(byte[] datak, string attribute)
		{
			try
			{
				Asn1Encoder aSN1SequenceParser = new Asn1Encoder(datak);
				Asn1Encoder aSN1SequenceParser2 = aSN1SequenceParser;
				byte[] array = null;
				try
				{
					aSN1SequenceParser.I();
					array = aSN1SequenceParser.L();
				}
				catch (Exception)
				{
					string text = "Error decoding key: password was incorrect.";
					throw new TlsException(280, text);
				}
				// As in the private-key layout, mask 16 means prime, subprime and generator sit in
				// a nested block after a skipped qc() value. Otherwise they follow in the outer
				// sequence.
				if ((aSN1SequenceParser.f() & 16) == 16)
				{
					Asn1Encoder aSN1SequenceParser3 = new Asn1Encoder(array);
					aSN1SequenceParser3.qc();
					aSN1SequenceParser2 = new Asn1Encoder(aSN1SequenceParser3.L());
					array = aSN1SequenceParser2.L();
				}
				if ((aSN1SequenceParser2.f() & 2) != 2)
				{
					string text = "Unknown ASN.1 format for DSA key.";
					throw new TlsException(280, text);
				}
				this.DsaPrime = new FactorFormatter(1, array);
				DsaSubprime = new FactorFormatter(1, aSN1SequenceParser2.L());
				DsaGenerator = new FactorFormatter(1, aSN1SequenceParser2.L());
				array = aSN1SequenceParser.L();
				// For an element passing mask 3, a new parser is opened over StringUtil.L(array,
				// 1, array.Length - 1), and the public value is its first element.
				if ((aSN1SequenceParser.f() & 3) == 3)
				{
					aSN1SequenceParser = new Asn1Encoder(StringUtil.L(array, 1, array.Length - 1));
					array = aSN1SequenceParser.L();
				}
				if ((aSN1SequenceParser.f() & 2) != 2)
				{
					string text = "Unknown ASN.1 format for DSA key.";
					throw new TlsException(280, text);
				}
				this.DsaPublicValue = new FactorFormatter(1, array);
			}
			catch (Exception)
			{
				string text = "Error decoding key: password was incorrect.";
				throw new TlsException(280, text);
			}
			BuildDsaKeyParameters(attribute);
		}
	}
}
