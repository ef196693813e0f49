/*
 * Decodes a constructed value through a NameSequenceList and keeps every input byte it consumes,
 * so EncodeTo can write them back unchanged. Only when no bytes were kept does encoding fall back
 * to writing the list's children.
 */
namespace SqlFunctions
{
	internal sealed class ChunkedOctetString : AsnElement
	{
		internal byte[] buffer = null;
		internal NameSequenceList chunk = new NameSequenceList();
		public override void EncodeTo(Asn1Node d)
		{
			if (this.buffer != null)
			{
				d.AppendRaw(this.buffer);
			}
			else
			{
				this.chunk.WriteChildren(d);
			}
		}
		public override int AccumulateChunk(byte[] d, int f)
		{
			bool flag = this.complete;
			int result;
			if (flag)
			{
				result = f;
			}
			else
			{
				// Remembers the start offset so the span consumed by this call, f - num, can be
				// copied.
				int num = f;
				f = this.chunk.AccumulateChunk(d, f);
				flag = (this.buffer == null);
				if (flag)
				{
					this.buffer = StringHelper.SubArray(d, num, f - num);
				}
				else
				{
					// Later calls append their span to the earlier bytes; for example, 10 bytes
					// and then 6 bytes leave a 16-byte buffer.
					byte[] array = new byte[this.buffer.Length + (f - num)];
					ArrayCopier.Copy(this.buffer, 0, array, 0, this.buffer.Length);
					ArrayCopier.Copy(d, num, array, this.buffer.Length, f - num);
					this.buffer = array;
				}
				this.complete = this.chunk.complete;
				result = f;
			}
			return result;
		}
	}
}
