#pragma warning disable

#region IMPORTED NAMESPACES


#endregion

namespace MongoDbProvider
{
	internal sealed class ChunkedStreamBuffer : StreamBuffer
	{
		private ItemList<byte[]> list;
		private int chunkCount;
		private int readIndex;

		public ChunkedStreamBuffer()
		{
			list = new ItemList<byte[]>();
			this.readIndex = -1;
			this.chunkCount = 0;
		}

		public override int Write(byte[] q, int p0, int n)
		{
			lock (syncLock)
			{
				byte[] a = new byte[n];
				Clock.CopyArray(q, p0, a, 0, n);
				list.Add(a);

				writtenCount += a.Length;
				++(this.chunkCount);
				StreamBuffer.SignalAll(syncLock);
			}

			return q.Length;
		}

		public override int Read(byte[] q)
		{
			if (currentIndex + 1 >= consumedCount && chunkCount > 0)
			{
				return -1;
			}

			lock (syncLock)
			{
				long deadline = Clock.H() + StreamBuffer.DefaultWaitMs;
				// Waits in 100 ms steps until the next chunk arrives or the default wait passes; a
				// wait of zero or less waits forever.
				while (this.readIndex + 1 >= chunkCount && (StreamBuffer.DefaultWaitMs <= 0 || Clock.H() <= deadline))
				{
					StreamBuffer.WaitForSignal(syncLock, 100);
				}
				// Still no chunk after the wait means the reply timed out.
				if (this.readIndex + 1 >= chunkCount)
				{
					throw new System.Exception(MessageResources.Format("Receiving response packet has timed out.", new object[] { }));
				}
			}

			byte[] @out = list.Get(this.readIndex + 1);
			Clock.CopyArray(@out, 0, q, 0, @out.Length);

			currentIndex += @out.Length;
			++(this.readIndex);
			return @out.Length;
		}
	}
}
