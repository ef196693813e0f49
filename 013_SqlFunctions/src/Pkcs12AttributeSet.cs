/*
 * Holds a set of Pkcs12Attribute elements, which are what SafeBag attaches to each bag.
 */
using System;

namespace SqlFunctions {
    internal sealed class Pkcs12AttributeSet : hUr
	{
		public Pkcs12AttributeSet()
		{
			this.o = 49;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			for (int i = 0; i < this.S.p(); i++)
			{
				// Stricter than AttributeSet: a plain Attribute2 is rejected here.
				if (!(this.S.L(i) is Pkcs12Attribute))
				{
					throw new TlsException(222, "Type validation error in PKCS12AttrSet.");
				}
				((Pkcs12Attribute)this.S.L(i)).ko(obj);
			}
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override hkB kG()
		{
			// Supplies Pkcs12Attribute instances, matching the check in ko.
			hkB result = new Pkcs12Attribute();
			return result;
		}
	}
}
