/*
 * Reads bytes from an in-memory array, where position holds the index of the last byte consumed,
 * so reads and counts add one to it.
 */
namespace RedshiftProvider
{
	internal class ArrayStreamReader : BinaryReaderBase
	{
		public override void Mark()
		{
			mark = position;
		}

		public override void ResetToMark()
		{
			// -2 means no mark, and a reset clears the mark, so a second ResetToMark without a new
			// Mark leaves the position alone.
			if (mark > -2) {
				position = mark;
			}
			mark = -2;
		}

		public override void SetPosition(int newPosition)
		{
			position = newPosition - 1;
		}

		public override int Remaining()
		{
			int remaining = length - (position + 1);
			return remaining;
		}

		public override bool HasRemaining()
		{
			bool hasRemaining = position + 1 < length;
			return hasRemaining;
		}

		public override void Skip(int count)
		{
			position = position + count;
		}

		public override int ReadUByte()
		{
			int value = 255 & data[++position];
			return value;
		}
		
		public override int ReadInto(byte[] target, int offset, int count)
		{
			SystemHelper.CopyArray(data, position + 1, target, offset, count);
			position = position + count;
			int read = count;
			return read;
		}
		
		private byte[] data;
		private int position;
		private int length;
		private int mark;
	}
}
