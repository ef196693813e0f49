/*
 * Reads a DSA private key from a parsed byte layout. The domain values come either from a nested
 * block, when the first element passes mask 16, or directly from the outer sequence. An optional
 * public value and then the private value follow, and BuildDsaKeyParameters runs last. Every parse
 * error becomes a TlsException with code 280.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class DsaPkcs1Key : DsaKey
	{
		internal DsaPkcs1Key(byte[] datak, string attribute)
		{
			try
			{
				Asn1Encoder aSN1SequenceParser = new Asn1Encoder(datak);
				Asn1Encoder aSN1SequenceParser2 = aSN1SequenceParser;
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
				// With mask 16 set, one qc() value is skipped, and prime, subprime and generator
				// are read from the element after it. Otherwise parser2 stays the outer parser and
				// they are read in place.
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
				// An element passing mask 4 is re-opened with its own parser before its first
				// value is read.
				if ((aSN1SequenceParser.f() & 4) == 4)
				{
					aSN1SequenceParser = new Asn1Encoder(array);
					array = aSN1SequenceParser.L();
				}
				if ((aSN1SequenceParser.f() & 2) != 2)
				{
					string text = "Unknown ASN.1 format for DSA key.";
					throw new TlsException(280, text);
				}
				// When V() is true, the value just read is the public value, and one more element,
				// which must pass mask 2, holds the private value. Otherwise the single value is
				// the private value.
				if (aSN1SequenceParser.V())
				{
					this.DsaPublicValue = new FactorFormatter(1, array);
					array = aSN1SequenceParser.L();
					if ((aSN1SequenceParser.f() & 2) != 2)
					{
						string text = "Unknown ASN.1 format for DSA key.";
						throw new TlsException(280, text);
					}
				}
				this.DsaPrivateValue = new FactorFormatter(1, array);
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
