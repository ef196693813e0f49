/*
 * Holds raw key values for one key at a time, with KeyKind choosing which store counts. 1 uses
 * RsaParameters, 2 DsaParameters, 3 EcKeyValues and 4 EdDsaKeyValues, matching the KeyType numbers
 * the key classes set. HasKeyMaterial tests whether the chosen store holds enough to use,
 * GetKeySize reports its size, and Reset returns everything to the empty state.
 */
using System.Collections;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using Microsoft.VisualBasic;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class KeyMaterial
	{
		public KeyMaterial()
		{
			// The field initializers run before this body, so Attributes already exists when Reset
			// clears it.
			this.Reset();
		}

		public bool HasKeyMaterial()
		{
			bool result;
			switch (this.KeyKind)
			{
			// RSA needs a modulus plus either D or all of P, Q, DP and DQ; InverseQ is not
			// required.
			case 1:
				result = (this.RsaParameters.Modulus != null && this.RsaParameters.Modulus.Length > 0 && ((this.RsaParameters.D != null && this.RsaParameters.D.Length > 0) || (this.RsaParameters.P != null && this.RsaParameters.P.Length > 0 && this.RsaParameters.Q != null && this.RsaParameters.Q.Length > 0 && this.RsaParameters.DP != null && this.RsaParameters.DP.Length > 0 && this.RsaParameters.DQ != null && this.RsaParameters.DQ.Length > 0)));
				break;
			case 2:
				// DSA needs all five values, including both the public Y and the private X.
				result = (this.DsaParameters.P != null && this.DsaParameters.P.Length > 0 && this.DsaParameters.Q != null && this.DsaParameters.Q.Length > 0 && this.DsaParameters.G != null && this.DsaParameters.G.Length > 0 && this.DsaParameters.Y != null && this.DsaParameters.Y.Length > 0 && this.DsaParameters.X != null && this.DsaParameters.X.Length > 0);
				break;
			case 3:
				result = (this.EcKeyValues.N != null && this.EcKeyValues.N.Length > 0);
				break;
			case 4:
				result = (this.EdDsaKeyValues.C != null && this.EdDsaKeyValues.C.Length > 0);
				break;
			default:
				result = false;
				break;
			}
			return result;
		}

		public bool IsRsa()
		{
			bool result = this.KeyKind == 1;
			return result;
		}

		public bool IsDsa()
		{
			bool result = this.KeyKind == 2;
			return result;
		}

		public bool IsEc()
		{
			bool result = this.KeyKind == 3;
			return result;
		}

		public bool IsEdDsa()
		{
			bool result = this.KeyKind == 4;
			return result;
		}

		public int GetKeySize()
		{
			int result;
			if (this.IsRsa())
			{
				// Rounds the byte length to the nearest multiple of 8: a 257-byte modulus gives
				// (257 + 4) / 8 * 8 = 256, and 256 bytes also give 256.
				result = (this.RsaParameters.Modulus.Length + 4) / 8 * 8;
			}
			else if (this.IsDsa())
			{
				result = (this.DsaParameters.P.Length + 4) / 8 * 8;
			}
			else if (this.IsEc())
			{
				// EC and EdDSA take the value from EcCurveHelper.s on the stored q.
				result = EcCurveHelper.s(this.EcKeyValues.q);
			}
			else if (this.IsEdDsa())
			{
				result = EcCurveHelper.s(this.EdDsaKeyValues.q);
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Fresh AsymmetricKey objects replace the EC and EdDSA stores rather than being cleared.
		/// KeyKind 0 makes HasKeyMaterial false.
		/// </summary>
		public void Reset()
		{
			this.KeyKind = 0;
			this.RsaParameters = default(RSAParameters);
			this.DsaParameters = default(DSAParameters);
			this.EcKeyValues = new AsymmetricKey();
			this.EdDsaKeyValues = new AsymmetricKey();
			this.Attributes.Clear();
		}

		public int KeyKind;

		public RSAParameters RsaParameters = default(RSAParameters);

		public DSAParameters DsaParameters = default(DSAParameters);

		public AsymmetricKey EcKeyValues = new AsymmetricKey();

		public AsymmetricKey EdDsaKeyValues = new AsymmetricKey();

		public Hashtable Attributes = new Hashtable();
	}
}
