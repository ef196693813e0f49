/*
 * Encodes and decodes an attribute as an object identifier followed by a SET of values. Encoding
 * wraps the pair with WrapAsSequence. Decoding reads the identifier first, then the value set, and
 * finishes once both are complete.
 */
namespace SqlFunctions
{
	internal class AttributeSequence : AsnElement
	{
		internal AttributeId attributeType = new AttributeId();
		internal AttributeValueSet attributeValues = new AttributeValueSet();
		public AttributeSequence()
		{
			this.Tag = 48;
		}
		public override void EncodeTo(Asn1Node a)
		{
			Asn1Node asn1Node = new Asn1Node();
			this.attributeType.WriteOid(asn1Node);
			this.attributeValues.WriteChildren(asn1Node);
			asn1Node.WrapAsSequence();
			a.Append(asn1Node.ToBytes());
		}
		protected internal override int DecodeFrom(byte[] a, int d)
		{
			// If either child is still incomplete, the offset reached so far is returned without
			// FinishDecode.
			d = this.attributeType.AccumulateChunk(a, d);
			int result;
			bool flag = this.attributeType.complete;
			if (flag)
			{
				d = this.attributeValues.AccumulateChunk(a, d);
				flag = this.attributeValues.complete;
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
