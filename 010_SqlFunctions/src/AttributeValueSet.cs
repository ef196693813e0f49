/*
 * Encodes and decodes a DER SET (tag 49) of attribute values. Each value is held as a generic
 * AsnElement, so its contents are not interpreted here.
 */
using System;
namespace SqlFunctions
{
	internal sealed class AttributeValueSet : ConstructedNode
	{
		public AttributeValueSet()
		{
			this.Tag = 49;
		}
		public override void WriteChildren(Asn1Node a)
		{
			Asn1Node asn1Node = new Asn1Node();
			for (int i = 0; i < this.Children.Count(); i++)
			{
				// A child that is not an AsnElement fails with CryptoException 222.
				if (!(this.Children.ItemAt(i) is AsnElement))
				{
					throw new CryptoException(222, "Type validation error in SetOfAttributeValues.");
				}
				((AsnElement)this.Children.ItemAt(i)).EncodeTo(asn1Node);
			}
			asn1Node.WrapWithTag(this.Tag);
			a.Append(asn1Node.ToBytes());
		}
		protected internal override AsnElement CreateChild()
		{
			return new AsnElement();
		}
	}
}
