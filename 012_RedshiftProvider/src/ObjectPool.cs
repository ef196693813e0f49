/*
 * Recycles ByteBuffer objects in three fixed-capacity tiers plus a list of larger custom buffers.
 * Rent picks a tier by the requested size and takes a queued buffer, or creates one with this pool
 * as owner. Return sends a buffer back by its exact capacity. Each take or add holds syncRoot.
 */
using System;

namespace RedshiftProvider
{
	internal class ObjectPool
	{
		private readonly int smallSize;
		private readonly int mediumSize;
		private readonly int largeSize;
		private readonly object syncRoot = new object();
		private ObjectQueue<ByteBuffer> smallBuffers = new ObjectQueue<ByteBuffer>();
		private ObjectQueue<ByteBuffer> mediumBuffers = new ObjectQueue<ByteBuffer>();
		private ObjectQueue<ByteBuffer> largeBuffers = new ObjectQueue<ByteBuffer>();
		private ObjectList2<ByteBuffer> customBuffers = new ObjectList2<ByteBuffer>();
		
		public ObjectPool(int small, int medium, int large)
		{
			smallSize = small;
			mediumSize = medium;
			largeSize = large;
		}
		
		/// <summary>
		/// Tier bounds are exclusive: with sizes 16, 64 and 256, Rent(16) yields a 64-capacity
		/// buffer and Rent(256) takes the custom path.
		/// </summary>
		public ByteBuffer Rent(int size)
		{
			ByteBuffer buffer;
			if (size < smallSize) {
				buffer = RentSmall();
			} else {
				if (size < mediumSize) {
					buffer = RentMedium();
				} else {
					if (size < largeSize) {
						buffer = RentLarge();
					} else {
						buffer = RentCustom(size);
					}
				}
			}
			return buffer;
		}
		
		/// <summary>
		/// A capacity must equal a tier size to rejoin that tier, other capacities above mediumSize
		/// join the custom list, and the rest, like null, are dropped. So a custom 256-capacity
		/// buffer with largeSize 256 ends up in the large queue.
		/// </summary>
		public void Return(ByteBuffer buffer)
		{
			if (buffer != null) {
				if (buffer.GetCapacity() == smallSize) {
					ReturnSmall(buffer);
				} else {
					if (buffer.GetCapacity() == mediumSize) {
						ReturnMedium(buffer);
					} else {
						if (buffer.GetCapacity() == largeSize) {
							ReturnLarge(buffer);
						} else {
							if (buffer.GetCapacity() > mediumSize) {
								ReturnCustom(buffer);
							}
						}
					}
				}
			}
		}

		private ByteBuffer RentSmall()
		{
			lock (this.syncRoot) {
				if (smallBuffers.Count() > 0) {
					return smallBuffers.Dequeue();
				}
				return new ByteBuffer(smallSize, this);
			}
		}
		
		private void ReturnSmall(ByteBuffer buffer)
		{
			lock (this.syncRoot) {
				smallBuffers.Enqueue(buffer);
			}
		}

		private ByteBuffer RentMedium()
		{
			lock (this.syncRoot) {
				if (mediumBuffers.Count() > 0) {
					return mediumBuffers.Dequeue();
				}
				return new ByteBuffer(mediumSize, this);
			}
		}

		private void ReturnMedium(ByteBuffer buffer)
		{
			lock (this.syncRoot) {
				mediumBuffers.Enqueue(buffer);
			}
		}

		private ByteBuffer RentLarge()
		{
			lock (this.syncRoot) {
				if (largeBuffers.Count() > 0) {
					return largeBuffers.Dequeue();
				}
				return new ByteBuffer(largeSize, this);
			}
		}

		private void ReturnLarge(ByteBuffer buffer)
		{
			lock (this.syncRoot) {
				largeBuffers.Enqueue(buffer);
			}
		}
		
		/// <summary>
		/// First fit: the first listed buffer that is large enough is removed and returned, however
		/// much larger it is. Otherwise a new buffer of the next power of two is made, so 300 gives
		/// 512.
		/// </summary>
		private ByteBuffer RentCustom(int size)
		{
			lock (this.syncRoot) {
				for (int index = 0; index < customBuffers.j(); index++) {
					ByteBuffer buffer = customBuffers.cY(index);
					if (size <= buffer.GetCapacity()) {
						customBuffers.RemoveAt(index);
						return buffer;
					}
				}
				return new ByteBuffer(NextPowerOfTwo(size), this);
			}
		}
		
		private void ReturnCustom(ByteBuffer buffer)
		{
			lock (this.syncRoot) {
				customBuffers.Add(buffer);
			}
		}
		
		/// <summary>
		/// Copies the highest set bit of value-1 into every lower bit and then adds one. The first
		/// decrement keeps exact powers unchanged, so 512 stays 512 and 513 becomes 1024.
		/// </summary>
		private int NextPowerOfTwo(int value)
		{
			value--;
			value |= value >> 1;
			value |= value >> 2;
			value |= value >> 4;
			value |= value >> 8;
			value |= value >> 16;
			value++;
			int result = value;
			return result;
		}
	}
}
