/*
 * Holds a set of generic hkB values; encoding rejects any element that is not an hkB.
 */
using System;

namespace SqlFunctions {
    internal sealed class AttributeValueSet : hUr
	{
		public AttributeValueSet()
		{
			this.o = 49;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			for (int i = 0; i < this.S.p(); i++)
			{
				// A failing element throws before a.p runs, so the outer encoder a is left
				// unchanged.
				if (!(this.S.L(i) is hkB))
				{
					throw new TlsException(222, "Type validation error in SetOfAttributeValues.");
				}
				((hkB)this.S.L(i)).ko(obj);
			}
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override hkB kG()
		{
			// Each new element is a plain hkB, matching the type check in ko.
			hkB result = new hkB();
			return result;
		}
	}
}
