/*
 * Thin wrapper over Queue<T>; Dequeue on an empty queue throws, so ObjectPool checks Count first.
 */
using System.Collections;
using System.Collections.Generic;

namespace RedshiftProvider
{
	internal sealed class ObjectQueue<T>
	{
		public int Count()
		{
			int count = queue.Count;
			return count;
		}

		public void Enqueue(T item)
		{
			queue.Enqueue(item);
		}

		public T Dequeue()
		{
			T item = queue.Dequeue();
			return item;
		}

		private Queue<T> queue = new Queue<T>();
	}
}
