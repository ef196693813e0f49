/*
 * Holds a set of AttributeTypeAndValue elements and serves as the element type of RdnSequence.
 */
using System;

namespace SqlFunctions {
    internal sealed class RelativeDistinguishedName : hUr
	{
		public RelativeDistinguishedName()
		{
			this.o = 49;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			for (int i = 0; i < this.S.p(); i++)
			{
				if (!(this.S.L(i) is AttributeTypeAndValue))
				{
					// The message text is the same as RdnSequence's, so it doesn't tell which of
					// the two levels failed.
					throw new TlsException(222, "Type validation error in RDNSequence.");
				}
				((AttributeTypeAndValue)this.S.L(i)).ko(obj);
			}
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override hkB kG()
		{
			// Supplies AttributeTypeAndValue instances, matching the check in ko.
			hkB result = new AttributeTypeAndValue();
			return result;
		}
	}
}
