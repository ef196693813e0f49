/*
 * Reads an RSA private key from either a wrapped or a bare layout and fills all eight RSA values
 * before BuildKeyParameters runs. With the wrapper, the algorithm block is skipped and the key
 * sits in a nested element that is parsed again.
 */
using System;
using System.Security.Cryptography;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class EncryptedPkcs1RsaKey : RsaKey
	{
		public EncryptedPkcs1RsaKey(byte[] datain, string attribute)
		{
			Asn1Encoder aSN1SequenceParser = new Asn1Encoder(datain);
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
			// Without mask 16, the element already read is taken as the modulus, so the bare
			// layout goes through the same code.
			if ((aSN1SequenceParser.f() & 16) == 16)
			{
				Asn1Encoder aSN1SequenceParser2 = new Asn1Encoder(array);
				aSN1SequenceParser2.qc();
				aSN1SequenceParser2.qA();
				array = aSN1SequenceParser.L();
				// Mask 4 marks the nested element, whose own leading values are skipped with I()
				// and x() just like the outer ones.
				if ((aSN1SequenceParser.f() & 4) == 4)
				{
					aSN1SequenceParser = new Asn1Encoder(array);
					aSN1SequenceParser.I();
					aSN1SequenceParser.x();
					array = aSN1SequenceParser.L();
				}
			}
			if ((aSN1SequenceParser.f() & 2) != 2)
			{
				string text = "Unknown ASN.1 format for RSA key.";
				throw new TlsException(280, text);
			}
			try
			{
				// The order is fixed: modulus, public exponent, private exponent, the two primes,
				// the two exponents, then the coefficient. Too few elements throw and are reported
				// with the incorrect-password message.
				Modulus = new FactorFormatter(1, array);
				PublicExponent = new FactorFormatter(1, aSN1SequenceParser.L());
				PrivateExponent = new FactorFormatter(1, aSN1SequenceParser.L());
				Prime1 = new FactorFormatter(1, aSN1SequenceParser.L());
				Prime2 = new FactorFormatter(1, aSN1SequenceParser.L());
				Exponent1 = new FactorFormatter(1, aSN1SequenceParser.L());
				Exponent2 = new FactorFormatter(1, aSN1SequenceParser.L());
				this.Coefficient = new FactorFormatter(1, aSN1SequenceParser.L());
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
