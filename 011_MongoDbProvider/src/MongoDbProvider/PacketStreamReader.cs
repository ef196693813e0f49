/*
 * Adapts an IPacketStream to PacketReaderBase by forwarding each positioning and read call to one
 * stream member; HasMore is true when x() is positive.
 */
namespace MongoDbProvider
{
	internal class PacketStreamReader : PacketReaderBase
	{
		private IPacketStream stream;

		public override void Mark()
		{
			stream.H();
		}

		public override void ResetToMark()
		{
			stream.v();
		}

		public override void Seek(int position)
		{
			stream.h(position);
		}

		public override int Remaining()
		{
			int remaining = stream.x();
			return remaining;
		}

		public override bool HasMore()
		{
			bool more = stream.x() > 0;

			return more;
		}

		public override void Skip(int count)
		{
			// Passes c a throwaway array of count bytes.
			byte[] discard = new byte[count];
			stream.c(discard, count);
		}

		public override int ReadInto(byte[] target, int offset, int count)
		{
			int read = stream.b(target, offset, count);

			return read;
		}
	}
}
