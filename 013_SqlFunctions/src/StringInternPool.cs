/*
 * Deduplicates substrings of a StringBuilder. Intern hashes the slice from b up to c, then walks
 * the chain in that bucket for an entry with the same hash and characters. It returns the stored
 * string if one is found, otherwise it creates and records a new one. Buckets form a power-of-two
 * table indexed by hash & mask, which Grow doubles as entries accumulate; entries are never
 * removed.
 */
using System;
using System.Text;

namespace SqlFunctions {
    internal sealed class StringInternPool
	{
		internal sealed class PoolEntry
		{
			public string Text;
			public int Hash;
			public StringInternPool.PoolEntry Next;
			public PoolEntry(string a, int b, StringInternPool.PoolEntry c)
			{
				this.Text = a;
				this.Hash = b;
				this.Next = c;
			}
		}
		private StringInternPool.PoolEntry[] buckets;
		private int count;
		private int mask;
		private int seed;
		public StringInternPool()
		{
			this.mask = 31;
			this.buckets = new StringInternPool.PoolEntry[this.mask + 1];
			// Seeding with Environment.TickCount makes hashes, and so bucket placement, differ
			// from one instance to another.
			this.seed = Environment.TickCount;
		}
		public string Intern(StringBuilder a, int b, int c)
		{
			int e = c - b;
			string result;
			if (e <= 0)
			{
				// An empty or reversed range returns "" and stores nothing.
				result = "";
			}
			else
			{
				int num = this.seed + e;
				num += (int)a[b] ^ num << 7;
				for (int i = b + 1; i < c; i++)
				{
					num += (int)a[i] ^ num << 7;
				}
				num -= num >> 17;
				num -= num >> 11;
				num -= num >> 5;
				// mask is non-negative, so even a negative hash gives an index inside the table.
				StringInternPool.PoolEntry hi = this.buckets[num & this.mask];
				while (hi != null)
				{
					if (hi.Hash == num && StringInternPool.MatchesSlice(hi.Text, a, b, c))
					{
                        result = hi.Text;
						return result;
					}
					hi = hi.Next;
				}
				result = this.Add(a.ToString(b, e), num);
			}
			return result;
		}
        private string Add(string a, int b)
		{
			int num = b & this.mask;
			StringInternPool.PoolEntry hi = new StringInternPool.PoolEntry(a, b, this.buckets[num]);
			this.buckets[num] = hi;
			string result;
			// The post-increment compares the old count. With mask 31, the 32nd entry triggers
			// growth to 64 buckets; with mask 63, the 64th entry grows the table to 128.
			if (this.count++ == this.mask)
			{
				this.Grow();
			}
			result = a;
			return result;
		}
		private void Grow()
		{
			int num = (this.mask << 1) + 1;
			StringInternPool.PoolEntry[] array = new StringInternPool.PoolEntry[num + 1];
			StringInternPool.PoolEntry[] array2 = this.buckets;
			for (int i = 0; i < array2.Length; i++)
			{
				StringInternPool.PoolEntry hi = array2[i];
				while (hi != null)
				{
					// Stored hashes are reused, so no string is hashed again; chains are rebuilt
					// by prepending, which reverses their order.
					int num2 = hi.Hash & num;
					StringInternPool.PoolEntry next = hi.Next;
					hi.Next = array[num2];
					array[num2] = hi;
					hi = next;
				}
			}
			this.buckets = array;
			this.mask = num;
		}
		public static bool MatchesSlice(string a, StringBuilder b, int c, int e)
		{
            // A length mismatch rejects the entry before any characters are compared.
            bool flag = e - c != a.Length;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
                int num = 0;
                while (true)
				{
					if (num >= e - c)
					{
						break;
					}
					if (a[num] != b[c + num])
					{
						result = false;
						return result;
					}
					num++;
				}
				result = true;
			}
			return result;
		}
	}
}
