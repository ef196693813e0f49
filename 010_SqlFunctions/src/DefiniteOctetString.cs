/*
 * Extends PlainInteger to keep the raw content bytes it decodes and write them back with the same
 * tag. When no bytes were kept, it falls back to the base encoding.
 */
namespace SqlFunctions
{
	internal sealed class DefiniteOctetString : PlainInteger
	{
		internal byte[] payload = null;
		public override void WritePlainInteger(Asn1Node a)
		{
			if (this.payload != null)
			{
				a.WriteTagged(this.payload, this.Tag);
			}
			else
			{
				base.WritePlainInteger(a);
			}
		}
		protected internal override int DecodeFrom(byte[] a, int d)
		{
			// A zero-length content leaves payload null, so encoding uses the base writer.
			if (this.ContentLength > 0)
			{
				this.payload = StringHelper.SubArray(a, d, this.ContentLength);
			}
			int result = base.DecodeFrom(a, d);
			return result;
		}
	}
}
