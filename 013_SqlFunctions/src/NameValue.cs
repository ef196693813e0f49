/*
 * Keeps a parsed RdnSequence together with the exact bytes it was read from, so that encoding can
 * replay those bytes instead of re-encoding the structure.
 */
namespace SqlFunctions {
    internal sealed class NameValue : hkB
	{
		internal byte[] octets = null;
		internal RdnSequence sequence = new RdnSequence();
		public NameValue()
		{
		}
		public override void ko(Asn1Encoder a)
		{
			if (this.octets != null)
			{
				a.K(this.octets);
			}
			else
			{
				this.sequence.ko(a);
			}
		}
		public override int FR(byte[] a, int b)
		{
			int result;
			// If drk is false on entry, b is returned untouched and nothing is read.
			if (!this.drk)
			{
				result = b;
			}
			else
			{
				int num = b;
				b = this.sequence.FR(a, b);
				// The span is kept even when the sequence failed. A parse from 20 to 55 stores 35
				// bytes.
				this.octets = StringUtil.L(a, num, b - num);
				this.drk = this.sequence.drk;
				result = b;
			}
			return result;
		}
	}
}
