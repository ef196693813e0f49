/*
 * Pairs an AttributeTypeOid with a value of any kind; it is the element type of
 * RelativeDistinguishedName.
 */
namespace SqlFunctions {
    internal sealed class AttributeTypeAndValue : hkB
	{
		internal AttributeTypeOid type = new AttributeTypeOid();
		internal hkB value = new hkB();
		public AttributeTypeAndValue()
		{
			this.o = 48;
			this.value.D(false);
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			this.type.ko(obj);
			this.value.ko(obj);
			// Uses qb() rather than y(this.o), like Attribute2.
			obj.qb();
			a.p(obj.qE());
		}
		protected internal override int Fi(byte[] a, int b)
		{
			b = this.type.FR(a, b);
			int result;
			bool flag = !this.type.drk;
			if (flag)
			{
				result = b;
			}
			else
			{
				b = this.value.FR(a, b);
				flag = !this.value.drk;
				if (flag)
				{
					result = b;
				}
				else
				{
					// s() runs only after the value parsed with drk set; a failed value returns
					// straight away.
					this.value.s();
					b = base.K(a, b);
					result = b;
				}
			}
			return result;
		}
	}
}
