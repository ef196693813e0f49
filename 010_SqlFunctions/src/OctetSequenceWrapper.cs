/*
 * Encodes and decodes a DER SEQUENCE (tag 48) of a NullPairSequence, an octet string and an
 * optional trailing integer. Decoding reads the prefix and then the payload, then peeks once at
 * the next tag. Only tag 2, the DER INTEGER tag, marks the suffix present and gets it decoded.
 * Encoding writes the suffix only when it is marked present.
 */
namespace SqlFunctions
{
	internal sealed class OctetSequenceWrapper : AsnElement
	{
		internal NullPairSequence prefix = new NullPairSequence();
		internal OctetString payload = new OctetString();
		internal IntegerNode suffix = new IntegerNode();
		/// <summary>
		/// Set after the first peek, so presence is decided once per element.
		/// </summary>
		private bool suffixChecked = false;
		public OctetSequenceWrapper()
		{
			this.Tag = 48;
		}
		public override void EncodeTo(Asn1Node a)
		{
			Asn1Node asn1Node = new Asn1Node();
			this.prefix.Encode(asn1Node);
			this.payload.WriteBytes(asn1Node);
			if (this.suffix.IsPresent())
			{
				this.suffix.WriteInteger(asn1Node);
			}
			asn1Node.WrapWithTag(this.Tag);
			a.Append(asn1Node.ToBytes());
		}
		protected internal override int DecodeFrom(byte[] a, int d)
		{
			d = this.prefix.AccumulateChunk(a, d);
			int result;
			bool flag = this.prefix.complete;
			if (flag)
			{
				d = this.payload.AccumulateChunk(a, d);
				flag = this.payload.complete;
				if (flag)
				{
					flag = !this.suffixChecked;
					if (flag)
					{
						// If the input ends right after the payload, the method returns unfinished
						// and the peek is retried on a later call.
						flag = (d >= a.Length);
						if (flag)
						{
							result = d;
							return result;
						}
						this.DetectSuffix(a, d);
					}
					flag = this.suffix.IsPresent();
					if (flag)
					{
						d = this.suffix.AccumulateChunk(a, d);
					}
					d = this.FinishDecode(a, d);
					result = d;
					return result;
				}
			}
			result = d;
			return result;
		}
		private void DetectSuffix(byte[] a, int d)
		{
			// Presence is set both ways here, overwriting any earlier value.
			this.suffix.SetPresent(PeekTag(a, d) == 2);
			this.suffixChecked = true;
		}
	}
}
