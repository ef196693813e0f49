/*
 * Pairs a NameValue with a RawValue. Both are always written, and parsed in that order, with the
 * first failure ending the parse.
 */
namespace SqlFunctions {
    internal sealed class NameAndValue : hkB
	{
		internal NameValue name = new NameValue();
		internal RawValue value = new RawValue();
		public NameAndValue()
		{
			this.o = 48;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			this.name.ko(obj);
			this.value.ko(obj);
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override int Fi(byte[] a, int b)
		{
			b = this.name.FR(a, b);
			int result;
			bool flag = !this.name.drk;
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
					// K runs only after both name and value parsed with drk set.
					b = base.K(a, b);
					result = b;
				}
			}
			return result;
		}
	}
}
