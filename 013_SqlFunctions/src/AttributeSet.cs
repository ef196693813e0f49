/*
 * Holds a set of Attribute2 elements: encoding type-checks every element, parsing first keeps the
 * raw input span in j and then defers to the base class.
 */
using System;

namespace SqlFunctions {
    internal sealed class AttributeSet : hUr
	{
		public AttributeSet()
		{
			this.o = 49;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			for (int i = 0; i < this.S.p(); i++)
			{
				// Pkcs12Attribute derives from Attribute2 and passes this check; any other element
				// throws before the outer encoder receives anything.
				if (!(this.S.L(i) is Attribute2))
				{
					throw new TlsException(222, "Type validation error in SetOfAttributeValues.");
				}
				((Attribute2)this.S.L(i)).ko(obj);
			}
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override int Fi(byte[] a, int b)
		{
			// Copies drj bytes starting at b into j before the base parse moves on.
			this.j = StringUtil.L(a, b, this.drj);
			int result = base.Fi(a, b);
			return result;
		}
		protected internal override hkB kG()
		{
			hkB result = new Attribute2();
			return result;
		}
	}
}
