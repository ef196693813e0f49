/*
 * Encodes and decodes a DER SEQUENCE (tag 48) of a ChunkedOctetString followed by a
 * DefiniteOctetString. Each half writes back its raw decoded bytes when it has them. Decoding
 * reads the second half only after the first completes.
 */
namespace SqlFunctions
{
	internal sealed class ConstructedOctetString : AsnElement
	{
		internal ChunkedOctetString chunked = new ChunkedOctetString();
		internal DefiniteOctetString definite = new DefiniteOctetString();
		public ConstructedOctetString()
		{
			this.Tag = 48;
		}
		public override void EncodeTo(Asn1Node a)
		{
			Asn1Node asn1Node = new Asn1Node();
			this.chunked.EncodeTo(asn1Node);
			this.definite.WritePlainInteger(asn1Node);
			asn1Node.WrapWithTag(this.Tag);
			a.Append(asn1Node.ToBytes());
		}
		protected internal override int DecodeFrom(byte[] a, int d)
		{
			d = this.chunked.AccumulateChunk(a, d);
			int result;
			bool flag = this.chunked.complete;
			if (flag)
			{
				d = this.definite.AccumulateChunk(a, d);
				flag = this.definite.complete;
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
