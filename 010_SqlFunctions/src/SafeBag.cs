/*
 * Encodes and decodes a DER SEQUENCE (tag 48) of a bag-type identifier, a payload in a
 * ContentHolder with tag 160, and an optional SET (tag 49) of attributes. The identifier's dotted
 * value picks the payload type: one value decodes a PairEntry and another a TypedAttribute. For
 * any other value the payload is not decoded here. Attributes are read only if the next tag is 49,
 * and EncodeTo resets their tag to 49 before writing.
 */
using System;
namespace SqlFunctions
{
	internal sealed class SafeBag : AsnElement
	{
		internal BagTypeId bagType = new BagTypeId();
		internal ContentHolder payload = new ContentHolder(160);
		internal AttributeSet attributes = new AttributeSet();
		/// <summary>
		/// Set once the tag after the payload has been inspected.
		/// </summary>
		private bool attributesChecked = false;
		public SafeBag()
		{
			this.Tag = 48;
		}
		public override void EncodeTo(Asn1Node d)
		{
			Asn1Node asn1Node = new Asn1Node();
			this.bagType.WriteOid(asn1Node);
			this.payload.EncodeTo(asn1Node);
			if (this.attributes.IsPresent())
			{
				this.attributes.SetTag(49);
				this.attributes.WriteChildren(asn1Node);
			}
			asn1Node.WrapWithTag(this.Tag);
			d.Append(asn1Node.ToBytes());
		}
		protected internal override int DecodeFrom(byte[] d, int f)
		{
			f = this.bagType.AccumulateChunk(d, f);
			int result;
			bool flag = this.bagType.complete;
			if (flag)
			{
				flag = this.bagType.DottedValue.Equals("1.2.840.113549.1.12.10.1.2");
				if (flag)
				{
					f = this.payload.DecodeContent(d, f, new PairEntry());
					flag = this.payload.complete;
					if (!flag)
					{
						result = f;
						return result;
					}
				}
				else
				{
					flag = this.bagType.DottedValue.Equals("1.2.840.113549.1.12.10.1.3");
					if (flag)
					{
						f = this.payload.DecodeContent(d, f, new TypedAttribute());
						flag = this.payload.complete;
						if (!flag)
						{
							result = f;
							return result;
						}
					}
				}
				// When the input ends right after the payload, attribute detection is skipped and
				// the bag is finished without reading attributes.
				flag = (f >= d.Length);
				if (!flag)
				{
					flag = !this.attributesChecked;
					if (flag)
					{
						this.DetectAttributes(d, f);
					}
					flag = this.attributes.IsPresent();
					if (flag)
					{
						f = this.attributes.AccumulateChunk(d, f);
						// An incomplete attribute set returns early, leaving the bag unfinished.
						flag = !this.attributes.complete;
						if (flag)
						{
							result = f;
							return result;
						}
					}
				}
				f = this.FinishDecode(d, f);
				result = f;
			}
			else
			{
				result = f;
			}
			return result;
		}
		private void DetectAttributes(byte[] d, int f)
		{
			// Presence is recorded both ways, so a bag without a trailing SET is marked as having
			// no attributes.
			if (PeekTag(d, f) == 49)
			{
				this.attributes.SetPresent(true);
			}
			else
			{
				this.attributes.SetPresent(false);
			}
			this.attributesChecked = true;
		}
	}
}
