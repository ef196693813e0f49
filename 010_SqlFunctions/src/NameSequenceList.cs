/*
 * Encodes and decodes a DER SEQUENCE (tag 48) of NameSequence sets. Each set is written through
 * its own WriteChildren, which adds the set tag itself. Encoding rejects any other child type with
 * CryptoException 222.
 */
using System;
namespace SqlFunctions
{
	internal sealed class NameSequenceList : ConstructedNode
	{
		public NameSequenceList()
		{
			this.Tag = 48;
		}
		public override void WriteChildren(Asn1Node a)
		{
			Asn1Node asn1Node = new Asn1Node();
			for (int i = 0; i < this.Children.Count(); i++)
			{
				if (!(this.Children.ItemAt(i) is NameSequence))
				{
					throw new CryptoException(222, "Type validation error in RDNSequence.");
				}
				((NameSequence)this.Children.ItemAt(i)).WriteChildren(asn1Node);
			}
			asn1Node.WrapWithTag(this.Tag);
			a.Append(asn1Node.ToBytes());
		}
		protected internal override AsnElement CreateChild()
		{
			return new NameSequence();
		}
	}
}
