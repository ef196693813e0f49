/*
 * Holds the raw public bytes of an EdDSA key with its EdCurve. GetPayload writes them through
 * EdDsaPublicKeyWriter under the curve's OID string, and Equals compares keys by these bytes.
 */
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class EdDsaPublicKeyData : IKeyParameters, IBinaryPayload
	{
		public EdDsaPublicKeyData(byte[] pubKey, EdCurve curveType)
		{
			this.curve = curveType;
			this.publicKey = pubKey;
		}

		public int GetLength()
		{
			int result = (this.publicKey == null) ? 0 : this.publicKey.Length;
			return result;
		}

		public byte[] GetPayload()
		{
			EdDsaPublicKeyWriter writer = new EdDsaPublicKeyWriter();
			writer.T = EdDsaKey.GetCurveOid(this.curve.GetCurveId());
			writer.g = this.publicKey;
			byte[] result = writer.L();
			return result;
		}

		public EdCurve GetCurve()
		{
			EdCurve result = this.curve;
			return result;
		}

		public byte[] GetPublicBytes()
		{
			byte[] result = this.publicKey;
			return result;
		}

		/// <summary>
		/// Only the public bytes are compared, through ByteBuffer2.O; the curve is not. Any object
		/// that is not EdDsaPublicKeyData gives false.
		/// </summary>
		public override bool Equals(object pubkey)
		{
			bool result;
			if (!(pubkey is EdDsaPublicKeyData))
			{
				result = false;
			}
			else
			{
				EdDsaPublicKeyData other = (EdDsaPublicKeyData)pubkey;
				result = ByteBuffer2.O(this.GetPublicBytes(), other.GetPublicBytes());
			}
			return result;
		}

		private byte[] publicKey;

		private EdCurve curve;
	}
}
