/*
 * Encodes and decodes a DER SEQUENCE (tag 48) of a NullTagMarker followed by an octet string.
 * Decoding reads them in that order and finishes only when both are complete; otherwise it returns
 * the offset reached so far.
 */
namespace SqlFunctions
{
	internal class PairSequence : AsnElement
	{
		internal NullTagMarker header = new NullTagMarker();
		internal OctetString trailer = new OctetString();
		public PairSequence()
		{
			this.Tag = 48;
		}
		public override void EncodeTo(Asn1Node d)
		{
			Asn1Node asn1Node = new Asn1Node();
			this.header.EncodeTo(asn1Node);
			this.trailer.WriteBytes(asn1Node);
			asn1Node.WrapWithTag(this.Tag);
			d.Append(asn1Node.ToBytes());
		}
		protected internal override int DecodeFrom(byte[] d, int f)
		{
			f = this.header.AccumulateChunk(d, f);
			int result;
			bool flag = this.header.complete;
			if (flag)
			{
				f = this.trailer.AccumulateChunk(d, f);
				flag = this.trailer.complete;
				if (flag)
				{
					f = this.FinishDecode(d, f);
					result = f;
					return result;
				}
			}
			result = f;
			return result;
		}
	}
}
