/*
 * Encodes and decodes a DER SEQUENCE (tag 48) of an integer and an octet string, read in that
 * order.
 */
namespace SqlFunctions
{
	internal sealed class Rc2Parameters : AsnElement
	{
		internal IntegerNode keyBits = new IntegerNode();
		internal OctetString parameters = new OctetString();
		public Rc2Parameters()
		{
			this.Tag = 48;
		}
		/// <summary>
		/// Maps the stored integer to an effective key length: 160 gives 40, 120 gives 64 and 58
		/// gives 128. Any other value throws CryptoException 223.
		/// </summary>
		public int GetEffectiveKeyBits()
		{
			int result;
			switch (this.keyBits.IntValue)
			{
			case 160:
				result = 40;
				break;
			case 120:
				result = 64;
				break;
			case 58:
				result = 128;
				break;
			default:
				throw new CryptoException(223, "Unsupported key size for RC2.");
			}
			return result;
		}
		public override void EncodeTo(Asn1Node a)
		{
			Asn1Node asn1Node = new Asn1Node();
			this.keyBits.WriteInteger(asn1Node);
			this.parameters.WriteBytes(asn1Node);
			asn1Node.WrapWithTag(this.Tag);
			a.Append(asn1Node.ToBytes());
		}
		protected internal override int DecodeFrom(byte[] a, int d)
		{
			// The octet string is read only after the integer completes, and FinishDecode runs
			// only when both have.
			d = this.keyBits.AccumulateChunk(a, d);
			int result;
			bool flag = this.keyBits.complete;
			if (flag)
			{
				d = this.parameters.AccumulateChunk(a, d);
				flag = this.parameters.complete;
				if (flag)
				{
					d = this.FinishDecode(a, d);
					result = d;
					return result;
				}
			}
			result = d;
			return result;
		}
	}
}
