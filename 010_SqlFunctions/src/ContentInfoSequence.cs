/*
 * Encodes and decodes a DER SEQUENCE (tag 48) of CmsDecoder elements. Decoding creates each member
 * through CreateChild, and encoding rejects any other child type with CryptoException 222.
 */
using System;
namespace SqlFunctions
{
	internal sealed class ContentInfoSequence : ConstructedNode
	{
		public ContentInfoSequence()
		{
			this.Tag = 48;
		}
		public override void WriteChildren(Asn1Node a)
		{
			Asn1Node asn1Node = new Asn1Node();
			for (int i = 0; i < this.Children.Count(); i++)
			{
				if (!(this.Children.ItemAt(i) is CmsDecoder))
				{
					throw new CryptoException(222, "Type validation error in ContentInfos.");
				}
				((CmsDecoder)this.Children.ItemAt(i)).EncodeTo(asn1Node);
			}
			asn1Node.WrapWithTag(this.Tag);
			a.Append(asn1Node.ToBytes());
		}
		protected internal override AsnElement CreateChild()
		{
			return new CmsDecoder();
		}
	}
}
