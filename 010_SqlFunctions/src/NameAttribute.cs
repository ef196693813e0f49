/*
 * Encodes and decodes a sequence of an attribute identifier and one value of any type. The value
 * is a generic AsnElement with strict mode off. Finish is called on the value before this element
 * itself finishes.
 */
namespace SqlFunctions
{
	internal sealed class NameAttribute : AsnElement
	{
		internal AttributeId identifier = new AttributeId();
		internal AsnElement value = new AsnElement();
		public NameAttribute()
		{
			this.Tag = 48;
			this.value.SetStrict(false);
		}
		public override void EncodeTo(Asn1Node a)
		{
			Asn1Node asn1Node = new Asn1Node();
			this.identifier.WriteOid(asn1Node);
			this.value.EncodeTo(asn1Node);
			asn1Node.WrapAsSequence();
			a.Append(asn1Node.ToBytes());
		}
		protected internal override int DecodeFrom(byte[] a, int d)
		{
			d = this.identifier.AccumulateChunk(a, d);
			int result;
			bool flag = this.identifier.complete;
			if (flag)
			{
				d = this.value.AccumulateChunk(a, d);
				flag = this.value.complete;
				if (flag)
				{
					this.value.Finish();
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
