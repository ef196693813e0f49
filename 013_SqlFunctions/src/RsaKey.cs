/*
 * Base for RSA keys. Subclasses fill whichever of the eight value fields they find and then call
 * BuildKeyParameters, which turns them into KeyParameters and KeyData through the "RSA" factory.
 */
using System;
using System.Security.Cryptography;
using SqlFunctions;

namespace SqlFunctions
{
	internal class RsaKey : AsymmetricKeyBase
	{
		public RsaKey()
		{
			KeyType = 1;
		}

		/// <summary>
		/// Requires a modulus and at least one exponent. Any factory failure becomes "Could not
		/// validate RSA key data."
		/// </summary>
		public void BuildKeyParameters(string attribute)
		{
			string text;
			if (Modulus == null)
			{
				text = "RSA key data contained no modulus.";
				throw new TlsException(280, text);
			}
			if (PublicExponent == null && PrivateExponent == null)
			{
				text = "RSA key data contained no public or private values.";
				throw new TlsException(280, text);
			}
			try
			{
				AsymmetricKeyFactory factory = AsymmetricKeyBase.CreateAlgorithm("RSA", attribute);
				if (PublicExponent != null)
				{
					KeyParameters = factory.CreatePublicKey(new RsaPublicKeySpec2(Modulus, PublicExponent));
				}
				if (PrivateExponent != null)
				{
					// The full private spec needs the public exponent and both primes. Exponent1,
					// Exponent2 and Coefficient are computed when absent, so sources that omit
					// them, such as RsaParametersKey and SshRsaKey, still get a full spec.
					// Otherwise only the modulus and private exponent are used.
					if (PublicExponent != null && Prime1 != null && Prime2 != null)
					{
						if (Exponent1 == null)
						{
							Exponent1 = PrivateExponent.D(Prime1.y(FactorFormatter.n));
						}
						if (Exponent2 == null)
						{
							Exponent2 = PrivateExponent.D(Prime2.y(FactorFormatter.n));
						}
						if (this.Coefficient == null)
						{
							this.Coefficient = Prime2.z(Prime1);
						}
						KeyData = factory.CreatePrivateKey(new RsaPrivateKeySpec2(Modulus, PublicExponent, PrivateExponent, Prime1, Prime2, Exponent1, Exponent2, this.Coefficient));
					}
					else
					{
						KeyData = factory.CreatePrivateKey(new RsaModulusExponentSpec(Modulus, PrivateExponent));
					}
				}
			}
			catch (Exception)
			{
				text = "Could not validate RSA key data.";
				throw new TlsException(280, text);
			}
		}

		/// <summary>
		/// Returns Modulus.c(), or 0 when there is no modulus.
		/// </summary>
		public override int BitLength()
		{
			int result = Modulus != null ? Modulus.c() : 0;
			return result;
		}

		public FactorFormatter Modulus = null;

		public FactorFormatter PublicExponent = null;

		public FactorFormatter PrivateExponent = null;

		public FactorFormatter Prime1 = null;

		public FactorFormatter Prime2 = null;

		public FactorFormatter Exponent1 = null;

		public FactorFormatter Exponent2 = null;

		public FactorFormatter Coefficient = null;
	}
}
