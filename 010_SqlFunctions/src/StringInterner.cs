/*
 * Returns one shared string instance for each distinct run of characters taken from a
 * StringBuilder, so repeated text is allocated once. Strings are kept in a power-of-two array of
 * singly linked chains indexed by hash & mask. The table starts with 32 buckets and doubles when
 * the entry count reaches the bucket count. The hash is seeded from Environment.TickCount, so
 * bucket placement differs between instances.
 */
using System;
using System.Text;
namespace SqlFunctions
{
	internal sealed class StringInterner
	{
		private StringInterner.InternNode[] buckets;
		private int count;
		private int mask;
		private int seed;
		public StringInterner()
		{
			this.mask = 31;
			this.buckets = new StringInterner.InternNode[this.mask + 1];
			this.seed = Environment.TickCount;
		}
		public string Intern(StringBuilder a, int b, int c)
		{
			// A range with c <= b gives an empty string, which is not stored.
			int num = c - b;
			string result;
			if (num <= 0)
			{
				result = "";
			}
			else
			{
				int num2 = this.seed + num;
				// Each character is XORed with the running hash shifted left 7 bits, and the
				// result is added to the hash. The three subtractions below then fold higher bits
				// into the low bits the mask uses.
				num2 += (int)a[b] ^ num2 << 7;
				for (int i = b + 1; i < c; i++)
				{
					num2 += (int)a[i] ^ num2 << 7;
				}
				num2 -= num2 >> 17;
				num2 -= num2 >> 11;
				num2 -= num2 >> 5;
				for (StringInterner.InternNode node = this.buckets[num2 & this.mask]; node != null; node = node.next)
				{
					// Stored hashes are compared first, so entries whose hash differs skip the
					// character comparison.
					if (node.hash == num2 && StringInterner.MatchesSegment(node.text, a, b, c))
					{
						result = node.text;
						return result;
					}
				}
				result = this.AddEntry(a.ToString(b, num), num2);
			}
			return result;
		}
		private string AddEntry(string a, int b)
		{
			int num = b & this.mask;
			this.buckets[num] = new StringInterner.InternNode(a, b, this.buckets[num]);
			this.count++;
			// For example, the 32nd entry in 32 buckets triggers a grow to 64 buckets with mask
			// 63.
			if (this.count == this.mask + 1)
			{
				this.Grow();
			}
			return a;
		}
		private void Grow()
		{
			int num = (this.mask << 1) + 1;
			StringInterner.InternNode[] array = new StringInterner.InternNode[num + 1];
			StringInterner.InternNode[] s = this.buckets;
			for (int i = 0; i < s.Length; i++)
			{
				StringInterner.InternNode next;
				for (StringInterner.InternNode node = s[i]; node != null; node = next)
				{
					// Nodes are relinked rather than recreated, placed by their stored hash, which
					// reverses their order within each chain.
					int num2 = node.hash & num;
					next = node.next;
					node.next = array[num2];
					array[num2] = node;
				}
			}
			this.buckets = array;
			this.mask = num;
		}
		public static bool MatchesSegment(string a, StringBuilder b, int c, int d)
		{
			int num = d - c;
			bool result;
			if (num != a.Length)
			{
				result = false;
			}
			else
			{
				for (int i = 0; i < num; i++)
				{
					if (a[i] != b[c + i])
					{
						result = false;
						return result;
					}
				}
				result = true;
			}
			return result;
		}
		internal sealed class InternNode
		{
			public string text;
			public int hash;
			public StringInterner.InternNode next;
			public InternNode(string a, int c, StringInterner.InternNode d)
			{
				this.text = a;
				this.hash = c;
				this.next = d;
			}
		}
	}
}
