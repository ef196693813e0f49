/*
 * Encodes and decodes a DER SEQUENCE (tag 48) of an identifier and a value held in a ContentHolder
 * with tag 160.
 */
using System;
namespace SqlFunctions
{
	internal sealed class TypedAttribute : AsnElement
	{
		internal TypedAttributeId algorithm = new TypedAttributeId();
		internal ContentHolder values = new ContentHolder(160);
		public TypedAttribute()
		{
			this.Tag = 48;
		}
		public override void EncodeTo(Asn1Node a)
		{
			Asn1Node asn1Node = new Asn1Node();
			this.algorithm.WriteOid(asn1Node);
			this.values.EncodeTo(asn1Node);
			asn1Node.WrapWithTag(this.Tag);
			a.Append(asn1Node.ToBytes());
		}
		protected internal override int DecodeFrom(byte[] a, int d)
		{
			d = this.algorithm.AccumulateChunk(a, d);
			int result;
			bool flag = this.algorithm.complete;
			if (flag)
			{
				// Only this one identifier has its value decoded, as a TypedAttributeValue. For
				// any other identifier the element finishes right after the identifier, without
				// reading the value.
				flag = this.algorithm.DottedValue.Equals("1.2.840.113549.1.9.22.1");
				if (flag)
				{
					d = this.values.DecodeContent(a, d, new TypedAttributeValue());
					flag = this.values.complete;
					if (!flag)
					{
						result = d;
						return result;
					}
				}
				d = this.FinishDecode(a, d);
				result = d;
			}
			else
			{
				result = d;
			}
			return result;
		}
	}
}
