/*
 * Encodes and decodes a DER SEQUENCE (tag 48) of an octet-string identifier followed by an integer
 * parameter. EncodeTo writes both into a scratch node, wraps it in the sequence tag and appends
 * the bytes to the caller's node. DecodeFrom reads the two in that same order.
 */
namespace SqlFunctions
{
	internal sealed class AlgorithmIdentifier : AsnElement
	{
		internal OctetString identifier = new OctetString();
		internal IntegerNode parameters = new IntegerNode();
		public AlgorithmIdentifier()
		{
			this.Tag = 48;
		}
		public override void EncodeTo(Asn1Node a)
		{
			Asn1Node asn1Node = new Asn1Node();
			this.identifier.WriteBytes(asn1Node);
			this.parameters.WriteInteger(asn1Node);
			asn1Node.WrapWithTag(this.Tag);
			a.Append(asn1Node.ToBytes());
		}
		protected internal override int DecodeFrom(byte[] a, int d)
		{
			// The parameter is read only after the identifier is complete. Otherwise the offset
			// reached so far is returned and FinishDecode does not run.
			d = this.identifier.AccumulateChunk(a, d);
			int result;
			bool flag = this.identifier.complete;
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
