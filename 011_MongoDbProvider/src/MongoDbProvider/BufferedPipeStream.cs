/*
 * Hands response bytes from a writer to a reader. Write adds bytes under syncLock and signals, and
 * Read waits on the same lock until unread bytes exist or DefaultWaitMs passes.
 */
using System;



using EvdeFen.Sql;
namespace MongoDbProvider
{
	/// <summary>
	/// Packet used to write request response.
	/// </summary>
	internal sealed class BufferedPipeStream : StreamBuffer
	{
		/// <summary>
		/// The received bytes.
		/// </summary>
		private byte[] buffer;

		/// <summary> 
		/// Constructor.
		/// </summary>
		public BufferedPipeStream() : base()
		{
			buffer = EmptyBuffer;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public override int Write(byte[] source, int offset, int count)
		{
			// The buffer is allocated once, on the first Write, with consumedCount bytes; every
			// later write goes into the same array.
			if (0 == buffer.Length)
			{
				buffer = new byte[consumedCount];
			}
			lock (syncLock) {
				Clock.j(source, offset, buffer, writtenCount, count);
				writtenCount += count;
				StreamBuffer.SignalAll(syncLock);
			}
			int result = count;
			return result;
		}

		/// <summary>
		/// {@inheritDoc}
		/// </summary>
		public override int Read(byte[] target)
		{
			object syncRoot;
			int count, available;
			long now, deadline;
			int result;
			// currentIndex is the last byte already read, so unread bytes number writtenCount -
			// currentIndex - 1. Example: writtenCount 10, currentIndex 4 and a 4-byte target give
			// 5 available, 4 copied and currentIndex 8.
			if (currentIndex + 1 >= buffer.Length && writtenCount > 0)
			{
				result = -1;
			}
			else
			{
				syncRoot = syncLock;
				lock (syncRoot) {
					now = Clock.H();
					deadline = now + StreamBuffer.DefaultWaitMs;
					// Waits in 100 ms steps; a DefaultWaitMs of zero or less waits with no
					// deadline.
					while (writtenCount - currentIndex - 1 <= 0 && (StreamBuffer.DefaultWaitMs <= 0 || now <= deadline))
					{
						StreamBuffer.WaitForSignal(syncLock, 100);
						now = Clock.H();
					}
					available = writtenCount - currentIndex - 1;
				}
				if (0 == available)
				{
					throw new Exception(MessageResources.Format("Receiving response packet has timed out.", new object[] { }));
				}
				if (available <= target.Length)
				{
					count = available;
				}
				else
					count = target.Length;
				Clock.j(buffer, currentIndex + 1, target, 0, count);
				currentIndex += count;
				result = count;
			}
			return result;
		}

		// empty array
		private static byte[] EmptyBuffer = new byte[] { };
	}
}
