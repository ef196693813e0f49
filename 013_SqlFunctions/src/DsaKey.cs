/*
 * Builds DSA key objects from the five DSA values that subclass constructors fill in.
 * BuildDsaKeyParameters must run last, after the fields are set, and turns them into KeyParameters
 * and KeyData through the "DSA" factory.
 */
using System;
using System.Runtime.CompilerServices;
using SqlFunctions;

namespace SqlFunctions
{
	internal class DsaKey : AsymmetricKeyBase
	{
		public DsaKey()
		{
			KeyType = 2;
		}

		/// <summary>
		/// Requires prime, subprime and generator, plus at least one of the public or private
		/// values. Any failure inside the factory calls is rethrown as "Could not validate DSA key
		/// data."
		/// </summary>
		public void BuildDsaKeyParameters(string attribute)
		{
			string text;
			if (DsaPrime == null || DsaSubprime == null || DsaGenerator == null)
			{
				text = "DSA key data is missing one or more parameters.";
				throw new TlsException(280, text);
			}
			if (this.DsaPublicValue == null && this.DsaPrivateValue == null)
			{
				text = "DSA key data contained no public or private values.";
				throw new TlsException(280, text);
			}
			// A private-only key gets its public value from DsaGenerator.A with the private value
			// and prime, so the public key below is also built whenever A returns a value.
			if (this.DsaPublicValue == null)
			{
				this.DsaPublicValue = DsaGenerator.A(this.DsaPrivateValue, DsaPrime);
			}
			try
			{
				AsymmetricKeyFactory factory = AsymmetricKeyBase.CreateAlgorithm("DSA", attribute);
				if (this.DsaPublicValue != null)
				{
					this.KeyParameters = factory.CreatePublicKey(new DsaPublicKeySpec2(this.DsaPublicValue, DsaPrime, DsaSubprime, DsaGenerator));
				}
				if (this.DsaPrivateValue != null)
				{
					KeyData = factory.CreatePrivateKey(new DsaPrivateKeySpec2(this.DsaPrivateValue, DsaPrime, DsaSubprime, DsaGenerator));
				}
			}
			catch (Exception)
			{
				text = "Could not validate DSA key data.";
				throw new TlsException(280, text);
			}
		}

		/// <summary>
		/// Returns DsaPrime.c(), or 0 when no prime was set.
		/// </summary>
		public override int BitLength()
		{
			int result = DsaPrime != null ? DsaPrime.c() : 0;
			return result;
		}

		public FactorFormatter DsaPrivateValue = null;

		public FactorFormatter DsaPrime = null;

		public FactorFormatter DsaSubprime = null;

		public FactorFormatter DsaGenerator = null;

		public FactorFormatter DsaPublicValue = null;
	}
}
