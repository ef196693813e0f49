/*
 * Copies each non-empty DSAParameters array into the matching DsaKey field, then builds the key.
 * Null or zero-length arrays leave the field null, so a missing P, Q or G is rejected by
 * BuildDsaKeyParameters and a missing Y is derived from X there.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class DsaParametersKey : DsaKey
	{
		public DsaParametersKey(DSAParameters dsaparams, string attribute)
		{
			try
			{
				if (dsaparams.P != null && dsaparams.P.Length > 0)
				{
					this.DsaPrime = new FactorFormatter(1, dsaparams.P);
				}
				if (dsaparams.Q != null && dsaparams.Q.Length > 0)
				{
					DsaSubprime = new FactorFormatter(1, dsaparams.Q);
				}
				if (dsaparams.G != null && dsaparams.G.Length > 0)
				{
					DsaGenerator = new FactorFormatter(1, dsaparams.G);
				}
				if (dsaparams.Y != null && dsaparams.Y.Length > 0)
				{
					this.DsaPublicValue = new FactorFormatter(1, dsaparams.Y);
				}
				if (dsaparams.X != null && dsaparams.X.Length > 0)
				{
					this.DsaPrivateValue = new FactorFormatter(1, dsaparams.X);
				}
			}
			catch (Exception)
			{
				// Conversion failures reuse the incorrect-password message of the parsing
				// constructors.
				string text = "Error decoding key: password was incorrect.";
				throw new TlsException(280, text);
			}
			BuildDsaKeyParameters(attribute);
		}
	}
}
