/*
 * Encodes and parses a pair: an hUS algorithm followed by an hkV parameters value, both written
 * unconditionally and in that order.
 */
namespace SqlFunctions {
    internal sealed class AlgorithmParameters : hkB
	{
		internal hUS algorithm = new hUS();
		internal hkV parameters = new hkV();
		public AlgorithmParameters()
		{
			this.o = 48;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			this.algorithm.ko(obj);
			this.parameters.ko(obj);
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override int Fi(byte[] a, int b)
		{
			b = this.algorithm.FR(a, b);
			int result;
			bool flag = !this.algorithm.drk;
			if (flag)
			{
				result = b;
			}
			else
			{
				b = this.parameters.FR(a, b);
				flag = !this.parameters.drk;
				if (flag)
				{
					result = b;
				}
				else
				{
					// Reached only when both children set drk; an earlier failure returns the
					// offset where parsing stopped.
					b = base.K(a, b);
					result = b;
				}
			}
			return result;
		}
	}
}
