/*
 * Holds an ordered collection of RelativeDistinguishedName elements. Together with
 * RelativeDistinguishedName and AttributeTypeAndValue it forms the three-level name that NameValue
 * parses.
 */
using System;

namespace SqlFunctions {
    internal sealed class RdnSequence : hUr
	{
		public RdnSequence()
		{
			this.o = 48;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			for (int i = 0; i < this.S.p(); i++)
			{
				if (!(this.S.L(i) is RelativeDistinguishedName))
				{
					// Throws before a.p is called, so the outer encoder is left untouched.
					throw new TlsException(222, "Type validation error in RDNSequence.");
				}
				((RelativeDistinguishedName)this.S.L(i)).ko(obj);
			}
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override hkB kG()
		{
			// Supplies RelativeDistinguishedName instances, matching the check in ko.
			hkB result = new RelativeDistinguishedName();
			return result;
		}
	}
}
