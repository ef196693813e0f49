/*
 * Reads sequentially from an in-memory byte array; position holds the index of the last byte
 * consumed, so it starts at -1 and the next byte is data[position + 1].
 */
using System;

namespace MongoDbProvider
{
	internal class ByteArrayPacketReader : PacketReaderBase
	{
		private int position;

		private int length;

		private int mark;

		private byte[] data;

		private static byte[] Empty = new byte[0];

		public ByteArrayPacketReader(byte[] bytes)
		{
			// -2 means no mark; ResetToMark restores a set mark once and then clears it.
			mark = -2;
			position = -1;

			if (bytes != null)
			{
				data = bytes;
				length = bytes.Length;
			}
			else
			{
				data = Empty;
				length = 0;
			}
		}

		public override void Mark()
		{
			mark = position;
		}

		public override void ResetToMark()
		{
			if (mark > -2)
			{
				position = mark;
			}

			mark = -2;
		}

		public override void Seek(int newPosition)
		{
			position = newPosition - 1;
		}

		public override int Remaining()
		{
			int remaining = length - (position + 1);

			return remaining;
		}

		public override bool HasMore()
		{
			bool more = (position + 1) < length;

			return more;
		}

		public override void Skip(int count)
		{
			position += count;
		}

		public override int ReadByte()
		{
			int value = 255 & data[position = position + 1];

			return value;
		}

		public override int ReadInto(byte[] target, int offset, int count)
		{
			// Array.Copy throws if count runs past the end, before position moves.
			System.Array.Copy(data, position + 1, target, offset, count);
			position += count;

			int read = count;

			return read;
		}
	}
}
