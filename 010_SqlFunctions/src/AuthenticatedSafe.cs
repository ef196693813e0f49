/*
 * Encodes and decodes a DER SEQUENCE (tag 48) of a version element, a CmsDecoder body and an
 * optional trailing sequence. Decoding reads the header and then the body. After the body it peeks
 * once at the next tag, and only tag 48 marks the trailer present. EncodeTo writes the trailer
 * only when it is marked present.
 */
namespace SqlFunctions
{
	internal sealed class AuthenticatedSafe : AsnElement
	{
		internal VersionElement header = new VersionElement();
		internal CmsDecoder body = new CmsDecoder();
		internal OctetSequenceWrapper trailer = new OctetSequenceWrapper();
		/// <summary>
		/// Set once the byte after the body has been inspected, so the trailer test is not repeated
		/// on later calls.
		/// </summary>
		private bool trailerChecked = false;
		public AuthenticatedSafe()
		{
			this.Tag = 48;
		}
		public override void EncodeTo(Asn1Node a)
		{
			Asn1Node asn1Node = new Asn1Node();
			this.header.EncodeTo(asn1Node);
			this.body.EncodeTo(asn1Node);
			if (this.trailer.IsPresent())
			{
				this.trailer.EncodeTo(asn1Node);
			}
			asn1Node.WrapWithTag(this.Tag);
			a.Append(asn1Node.ToBytes());
		}
		protected internal override int DecodeFrom(byte[] a, int d)
		{
			d = this.header.AccumulateChunk(a, d);
			int result;
			bool flag = this.header.complete;
			if (flag)
			{
				d = this.body.AccumulateChunk(a, d);
				flag = this.body.complete;
				if (flag)
				{
					flag = !this.trailerChecked;
					if (flag)
					{
						// With no byte left to peek at, the method returns unfinished and leaves
						// trailerChecked false. The test then runs again when more input is
						// supplied.
						flag = (d >= a.Length);
						if (flag)
						{
							result = d;
							return result;
						}
						this.DetectTrailer(a, d);
					}
					flag = this.trailer.IsPresent();
					if (flag)
					{
						d = this.trailer.AccumulateChunk(a, d);
					}
					d = this.FinishDecode(a, d);
					result = d;
					return result;
				}
			}
			result = d;
			return result;
		}
		private void DetectTrailer(byte[] a, int d)
		{
			// Only a positive match calls SetPresent; otherwise the trailer keeps whatever
			// presence it already had.
			if (PeekTag(a, d) == 48)
			{
				this.trailer.SetPresent(true);
			}
			this.trailerChecked = true;
		}
	}
}
