/*
 * Pairs an AttributeTypeOid with an AttributeValueSet, writing and reading them in that order; it
 * is the element type of AttributeSet.
 */
namespace SqlFunctions {
    internal class Attribute2 : hkB
	{
		internal AttributeTypeOid type = new AttributeTypeOid();
		internal AttributeValueSet values = new AttributeValueSet();
		public Attribute2()
		{
			this.o = 48;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			this.type.ko(obj);
			this.values.ko(obj);
			// Finishes with qb() rather than y(this.o), so the 48 set in the constructor is not
			// passed at this step.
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
				b = this.values.FR(a, b);
				flag = !this.values.drk;
				if (flag)
				{
					result = b;
				}
				else
				{
					b = base.K(a, b);
					result = b;
				}
			}
			return result;
		}
	}
}
