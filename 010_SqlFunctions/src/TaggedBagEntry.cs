/*
 * Encodes and decodes a DER SEQUENCE (tag 48) of a version element, a NullTagBlock, a
 * SharedBufferHolder, an optional attribute set tagged 160 and any further bytes, which are kept
 * raw. Decoding reads the first three in order and finishes if they end exactly at the sequence
 * end. Otherwise it peeks once for tag 160 to decide whether attributes follow. Bytes left before
 * the sequence end go to extraBytes, which EncodeTo appends unchanged after the attributes.
 */
namespace SqlFunctions
{
	internal sealed class TaggedBagEntry : AsnElement
	{
		internal VersionElement version = new VersionElement();
		internal NullTagBlock keys = new NullTagBlock();
		internal SharedBufferHolder digest = new SharedBufferHolder();
		internal AttributeEntrySet attributes = new AttributeEntrySet();
		internal byte[] extraBytes = null;
		private bool attributesChecked = false;
		public TaggedBagEntry()
		{
			this.Tag = 48;
			// Attributes start absent with tag 160 and become present only when decoding finds
			// that tag.
			this.attributes.SetPresent(false);
			this.attributes.Tag = 160;
		}
		public override void EncodeTo(Asn1Node a)
		{
			Asn1Node asn1Node = new Asn1Node();
			this.version.EncodeTo(asn1Node);
			this.keys.EncodeTo(asn1Node);
			this.digest.EncodeTo(asn1Node);
			bool flag = this.attributes.IsPresent();
			if (flag)
			{
				this.attributes.SetTag(160);
				this.attributes.WriteChildren(asn1Node);
			}
			flag = (this.extraBytes != null);
			if (flag)
			{
				asn1Node.AppendRaw(this.extraBytes);
			}
			asn1Node.WrapWithTag(this.Tag);
			a.Append(asn1Node.ToBytes());
		}
		protected internal override int DecodeFrom(byte[] a, int d)
		{
			// The end of this sequence's content is computed before the children move d; for
			// example, content starting at 10 with length 50 ends at 60.
			int num = d + base.ContentLength;
			d = this.version.AccumulateChunk(a, d);
			int result;
			bool flag = this.version.complete;
			if (flag)
			{
				d = this.keys.AccumulateChunk(a, d);
				flag = this.keys.complete;
				if (flag)
				{
					d = this.digest.AccumulateChunk(a, d);
					flag = this.digest.complete;
					if (flag)
					{
						flag = (d == num);
						if (flag)
						{
							d = this.FinishDecode(a, d);
							result = d;
							return result;
						}
						flag = !this.attributesChecked;
						if (flag)
						{
							// If input runs out before the peek, the method returns unfinished, so
							// detection runs on a later call.
							flag = (d >= a.Length);
							if (flag)
							{
								result = d;
								return result;
							}
							this.DetectAttributes(a, d);
						}
						flag = this.attributes.IsPresent();
						if (flag)
						{
							d = this.attributes.AccumulateChunk(a, d);
							flag = !this.attributes.complete;
							if (flag)
							{
								result = d;
								return result;
							}
						}
						// Extra bytes are captured only when the whole span lies inside the input;
						// otherwise d stays where it is and FinishDecode runs from there.
						flag = (d < num && num <= a.Length);
						if (flag)
						{
							this.extraBytes = StringHelper.SubArray(a, d, num - d);
							d = num;
						}
						d = this.FinishDecode(a, d);
						result = d;
						return result;
					}
				}
			}
			result = d;
			return result;
		}
		private void DetectAttributes(byte[] a, int d)
		{
			if (PeekTag(a, d) == 160)
			{
				this.attributes.SetPresent(true);
			}
			this.attributesChecked = true;
		}
	}
}
