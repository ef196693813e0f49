/*
 * Encodes and parses a pair: an hdB version followed by an hUS algorithm value, read in that
 * order. SafeBag reads a bag through the KeyBag subclass.
 */
namespace SqlFunctions {
    internal class KeyBagBase : hkB
	{
		internal hdB version = new hdB();
		internal hUS algorithm = new hUS();
		public KeyBagBase()
		{
			this.o = 48;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			this.version.ko(obj);
			this.algorithm.ko(obj);
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override int Fi(byte[] a, int b)
		{
			b = this.version.FR(a, b);
			int result;
			bool flag = !this.version.drk;
			if (flag)
			{
				result = b;
			}
			else
			{
				b = this.algorithm.FR(a, b);
				flag = !this.algorithm.drk;
				if (flag)
				{
					result = b;
				}
				else
				{
					// Reached only when both children set drk; an earlier failure returns the
					// offset reached so far.
					b = base.K(a, b);
					result = b;
				}
			}
			return result;
		}
	}
}
