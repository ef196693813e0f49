/*
 * Encodes and decodes a DER SET (tag 49) of AttributeItem2 entries. Decoding builds each member
 * through CreateChild, so decoded children pass the type check when encoded again.
 */
using System;
namespace SqlFunctions
{
	internal sealed class AttributeSet : ConstructedNode
	{
		public AttributeSet()
		{
			this.Tag = 49;
		}
		public override void WriteChildren(Asn1Node a)
		{
			Asn1Node asn1Node = new Asn1Node();
			for (int i = 0; i < this.Children.Count(); i++)
			{
				if (!(this.Children.ItemAt(i) is AttributeItem2))
				{
					// A child of any other type stops encoding with CryptoException 222.
					throw new CryptoException(222, "Type validation error in PKCS12AttrSet.");
				}
				((AttributeItem2)this.Children.ItemAt(i)).EncodeTo(asn1Node);
			}
			asn1Node.WrapWithTag(this.Tag);
			a.Append(asn1Node.ToBytes());
		}
		protected internal override AsnElement CreateChild()
		{
			return new AttributeItem2();
		}
	}
}
