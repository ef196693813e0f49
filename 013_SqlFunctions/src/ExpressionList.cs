/*
 * A list of comparable items that also acts as a row collection, carrying a separately kept count,
 * a nesting depth and a per-instance id. Adding a row collection flattens its items into this
 * list, cloning copies the items with a depth one higher, and the hash helpers fold the item
 * hashes together.
 */
namespace SqlFunctions {
	/// <summary>
	/// A list of expression values.
	/// </summary>
	class ExpressionList : ItemList<IComparableItem>, IRowCollection
	{
		/// <summary>
		/// Not tied to the list length: Add, AddItem and InsertFirst leave it alone, and only the
		/// constructors and AppendAll set it.
		/// </summary>
		private int count;

		private int depth = 1;

		private int instanceId = nextInstanceId++;

		private ExpressionList(int count, int depth)
		{
			this.count = count;
			this.depth = depth;
		}

		public ExpressionList(int count) : this(count, 1)
		{
		}

		/// <summary>
		/// Create a list of expressions that contains the same contents as
		/// the supplied list.
		/// </summary>
		protected ExpressionList(IRowCollection source, int depth)
		{
			foreach (IComparableItem item in source)
			{
				AddItem(item);
			}
			count = source.GetCount();
			this.depth = depth;
		}

		public int GetCount()
		{
			int result = count;
			return result;
		}

		public int GetDepth()
		{
			int result = depth;
			return result;
		}

		protected virtual ExpressionList CountItems()
		{
			ExpressionList copy = new ExpressionList(this, depth + 1);
			return copy;
		}

		public IRowCollection Clone()
		{
			IRowCollection copy = CountItems();
			return copy;
		}

		public virtual void AddItem(IComparableItem item)
		{
			if (item is IRowCollection)
			{
				foreach (IComparableItem inner in (IRowCollection)item)
				{
					Add(inner);
				}
			} else {
				Add(item);
			}
		}

		public void InsertFirst(IComparableItem item)
		{
			InsertAt(0, item);
		}

		public override int GetHashCode()
		{
			int hash = 1;

			foreach (IComparableItem item in this)
			{
				hash = 31 * hash + (item == null ? 0 : item.GetHashCode());
			}

			return hash;
		}

		private long Scramble(long value)
		{
			if (value >= modulus)
			{
				return value;
			}

			long residue = value * value % modulus;
			// Squares the value modulo modulus and mirrors the residue for values above half of
			// modulus, while values at or above modulus pass through unchanged. Example: 3 gives
			// 9.
			return value <= modulus / 2L ? residue : modulus - residue;
		}

		public int ComputeHash()
		{
			// Seeded with count + 1 rather than 1, as GetHashCode is. Example: a single item a
			// with count 2 gives 93 + hash(a), wrapping in the default unchecked context.
			int hash = count + 1;
			foreach (IComparableItem item in this)
			{
				hash = 31 * hash + (item == null ? 0 : item.GetHashCode());
			}

			return hash;
		}

		public void AppendAll(IRowCollection other)
		{
			foreach (IComparableItem item in other)
			{
				AddItem(item);
			}
			count += (int) this.Scramble(this.Scramble(other.GetCount()) + 1000000L);
		}

		public object GetItem()
		{
			object result = GetHashCode();
			return result;
		}

		public int GetInstanceId()
		{
			int result = instanceId;
			return result;
		}

		private static int nextInstanceId = 0;

		private static long modulus = 4294967291L;
	}
}
