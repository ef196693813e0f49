/*
 * Encodes and decodes a DER SET (tag 49) of NameAttribute entries. Encoding rejects any other
 * child type with CryptoException 222.
 */
using System;
namespace SqlFunctions
{
	internal sealed class NameSequence : ConstructedNode
	{
		public NameSequence()
		{
			this.Tag = 49;
		}
		public override void WriteChildren(Asn1Node a)
		{
			Asn1Node asn1Node = new Asn1Node();
			for (int i = 0; i < this.Children.Count(); i++)
			{
				if (!(this.Children.ItemAt(i) is NameAttribute))
				{
					throw new CryptoException(222, "Type validation error in RDNSequence.");
				}
				((NameAttribute)this.Children.ItemAt(i)).EncodeTo(asn1Node);
			}
			asn1Node.WrapWithTag(this.Tag);
			a.Append(asn1Node.ToBytes());
		}
		protected internal override AsnElement CreateChild()
		{
			return new NameAttribute();
		}
	}
}
