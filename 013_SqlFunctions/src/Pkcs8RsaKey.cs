/*
 * Reads an RSA public key, modulus and public exponent only, from a wrapped or bare layout.
 * BuildKeyParameters therefore sets KeyParameters and leaves KeyData null.
 */
using System;
using System.Security.Cryptography;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class Pkcs8RsaKey : RsaKey
	{
		public Pkcs8RsaKey(byte[] datain, string attribute)
		{
			Asn1Encoder aSN1SequenceParser = new Asn1Encoder(datain);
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
			// Mask 16 marks the algorithm block, whose two values are skipped before the key
			// element is read.
			if ((aSN1SequenceParser.f() & 16) == 16)
			{
				Asn1Encoder aSN1SequenceParser2 = new Asn1Encoder(array);
				aSN1SequenceParser2.qc();
				aSN1SequenceParser2.qA();
				array = aSN1SequenceParser.L();
			}
			// For an element passing mask 3, a new parser is opened over StringUtil.L(array, 1,
			// array.Length - 1), and its leading value is skipped with I().
			if ((aSN1SequenceParser.f() & 3) == 3)
			{
				aSN1SequenceParser = new Asn1Encoder(StringUtil.L(array, 1, array.Length - 1));
				aSN1SequenceParser.I();
				array = aSN1SequenceParser.L();
			}
			if ((aSN1SequenceParser.f() & 2) != 2)
			{
				string text = "Unknown ASN.1 format for RSA key.";
				throw new TlsException(280, text);
			}
			try
			{
				Modulus = new FactorFormatter(1, array);
				PublicExponent = new FactorFormatter(1, aSN1SequenceParser.L());
			}
			catch (Exception)
			{
				string text = "Error decoding key: password was incorrect.";
				throw new TlsException(280, text);
			}
			BuildKeyParameters(attribute);
		}
	}
}
