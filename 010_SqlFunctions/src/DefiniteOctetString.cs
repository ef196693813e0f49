namespace SqlFunctions
{
	/// <summary>
	/// Keeps the raw content so re-encoding gives the same bytes as were read.
	/// </summary>
	internal sealed class DefiniteOctetString : PlainInteger
	{
		internal byte[] payload = null;
		public override void WritePlainInteger(Asn1Node a)
		{
			bool flag = this.payload != null;
			if (flag)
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
			// Zero-length content leaves payload null, and encoding falls back to the base class.
			bool flag = this.ContentLength > 0;
			if (flag)
			{
				this.payload = StringHelper.SubArray(a, d, this.ContentLength);
			}
			int result = base.DecodeFrom(a, d);
			return result;
		}
	}
}
