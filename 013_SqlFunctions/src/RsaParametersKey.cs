/*
 * Copies each non-empty RSAParameters array into the matching RsaKey field and builds the key. DP
 * and DQ are never read, so BuildKeyParameters computes Exponent1 and Exponent2 when the primes
 * and both exponents are present. Null or empty arrays leave fields null, and conversion failures
 * reuse the incorrect-password message.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class RsaParametersKey : RsaKey
	{
		public RsaParametersKey(RSAParameters rsaparams, string attribute)
		{
			try
			{
				if (rsaparams.Exponent != null && rsaparams.Exponent.Length > 0)
				{
					PublicExponent = new FactorFormatter(1, rsaparams.Exponent);
				}
				if (rsaparams.Modulus != null && rsaparams.Modulus.Length > 0)
				{
					Modulus = new FactorFormatter(1, rsaparams.Modulus);
				}
				if (rsaparams.D != null && rsaparams.D.Length > 0)
				{
					PrivateExponent = new FactorFormatter(1, rsaparams.D);
				}
				if (rsaparams.P != null && rsaparams.P.Length > 0)
				{
					Prime1 = new FactorFormatter(1, rsaparams.P);
				}
				if (rsaparams.Q != null && rsaparams.Q.Length > 0)
				{
					Prime2 = new FactorFormatter(1, rsaparams.Q);
				}
				if (rsaparams.InverseQ != null && rsaparams.InverseQ.Length > 0)
				{
					this.Coefficient = new FactorFormatter(1, rsaparams.InverseQ);
				}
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
