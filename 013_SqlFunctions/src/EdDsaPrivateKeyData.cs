/*
 * Holds the raw private bytes and optional public bytes of an EdDSA key with its EdCurve. It
 * serialises them through EdDsaPrivateKeyWriter under the OID string GetCurveOid gives for the
 * curve.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class EdDsaPrivateKeyData : IKeyData, IBinaryPayload
	{
		public EdDsaPrivateKeyData(byte[] privKey, byte[] pubKey, string hAlgorithm, EdCurve curveType)
		{
			this.curve = curveType;
			this.privateKey = privKey;
			this.publicKey = pubKey;
			this.algorithm = hAlgorithm;
		}

		/// <summary>
		/// A byte count, or 0 when no private bytes are held.
		/// </summary>
		public int GetLength()
		{
			int result = (this.privateKey == null) ? 0 : this.privateKey.Length;
			return result;
		}

		public byte[] GetPayload()
		{
			EdDsaPrivateKeyWriter writer = new EdDsaPrivateKeyWriter();
			writer.e = EdDsaKey.GetCurveOid(this.curve.GetCurveId());
			writer.E = this.privateKey;
			// May be null when the source layout carried no public key.
			writer.j = this.publicKey;
			byte[] result = writer.L();
			return result;
		}

		public byte[] GetPrivateBytes()
		{
			byte[] result = this.privateKey;
			return result;
		}

		public EdCurve GetCurve()
		{
			EdCurve result = this.curve;
			return result;
		}

		private byte[] privateKey;

		private byte[] publicKey;

		private string algorithm;

		private EdCurve curve;
	}
}
