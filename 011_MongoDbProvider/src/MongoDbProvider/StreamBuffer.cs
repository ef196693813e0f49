/*
 * Base for byte queues filled by Write and drained by Read, sharing one lock and three counters
 * with subclasses; Create returns a ChunkedStreamBuffer for 0 and a BufferedPipeStream for any
 * other value.
 */
#pragma warning disable

#region IMPORTED NAMESPACES

using System;
using System.Threading;

#endregion

namespace MongoDbProvider
{
	internal abstract class StreamBuffer
	{
		protected internal int consumedCount;

		protected internal int writtenCount;
		/// <summary>
		/// How many bytes already read from THIS queue since its creation.
		/// </summary>
		protected internal int currentIndex;

		public abstract int Write(byte[] a, int offset, int length);

		public abstract int Read(byte[] a);

		protected internal readonly Object syncLock = new Object();

		protected internal StreamBuffer()
		{
			writtenCount = 0;
			consumedCount = 0;
			currentIndex = -1;
		}

		public bool IsDrained()
		{
			lock (syncLock)
			{
				// Drained means every written byte has been counted as consumed; the lock makes
				// both counts be read together.
				return consumedCount == writtenCount;
			}
		}

		public void SetCurrentIndex(int i)
		{
			currentIndex = i;
		}

		public int GetCurrentIndex()
		{
			int result = currentIndex;
			return result;
		}

		public void SetConsumedCount(int i)
		{
			consumedCount = i;
		}

		public static StreamBuffer Create(int n)
		{
			if (0 == n)
			{
				return new ChunkedStreamBuffer();
			}
			return new BufferedPipeStream();
		}

		/// <summary>
		/// Sixty seconds, shared by every buffer and changeable at run time because it is a static,
		/// non-readonly field.
		/// </summary>
		public static int DefaultWaitMs = 60000;

		/// <summary>
		/// Monitor.Wait and PulseAll require the caller to hold the lock on o, and Wait returns
		/// after a pulse or after millis milliseconds.
		/// </summary>
		protected internal static void WaitForSignal(Object o, int millis)
		{
			Monitor.Wait(o, millis);
		}

		protected internal static void SignalAll(Object o)
		{
			Monitor.PulseAll(o);
		}
	}
}
