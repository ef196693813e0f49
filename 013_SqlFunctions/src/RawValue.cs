/*
 * Subclass of hko that captures the raw bytes it parses and writes them back, together with o,
 * when encoding.
 */
namespace SqlFunctions {
    internal sealed class RawValue : hko
	{
		internal byte[] rawValue = null;
		public override void ko(Asn1Encoder a)
		{
			if (this.rawValue != null)
			{
				a.U(this.rawValue, this.o);
			}
			else
			{
				base.ko(a);
			}
		}
		protected internal override int Fi(byte[] a, int b)
		{
			// With drj of 0, rawValue keeps its previous value, which is null on a fresh instance.
			if (this.drj > 0)
			{
				this.rawValue = StringUtil.L(a, b, this.drj);
			}
			int result = base.Fi(a, b);
			return result;
		}
	}
}
