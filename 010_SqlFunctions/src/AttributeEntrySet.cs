/*
 * Encodes and decodes a DER SET (tag 49) of AttributeSequence elements. During decoding,
 * CreateChild builds each member.
 */
using System;
namespace SqlFunctions
{
	internal sealed class AttributeEntrySet : ConstructedNode
	{
		public AttributeEntrySet()
		{
			this.Tag = 49;
		}
		public override void WriteChildren(Asn1Node a)
		{
			Asn1Node asn1Node = new Asn1Node();
			for (int i = 0; i < this.Children.Count(); i++)
			{
				if (!(this.Children.ItemAt(i) is AttributeSequence))
				{
					// A child of any other type stops encoding with CryptoException 222 before the
					// set tag is written.
					throw new CryptoException(222, "Type validation error in SetOfAttributeValues.");
				}
				((AttributeSequence)this.Children.ItemAt(i)).EncodeTo(asn1Node);
			}
			asn1Node.WrapWithTag(this.Tag);
			a.Append(asn1Node.ToBytes());
		}
		protected internal override int DecodeChildren(byte[] a, int d)
		{
			// Keeps a copy of the raw content bytes, ContentLength long from offset d, before the
			// base class parses the children.
			this.RawBytes = StringHelper.SubArray(a, d, this.ContentLength);
			int result = base.DecodeChildren(a, d);
			return result;
		}
		protected internal override AsnElement CreateChild()
		{
			return new AttributeSequence();
		}
	}
}
