/*
 * Hands out per-key counters from one static table guarded by a single lock, so concurrent callers
 * share one sequence per key.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class SequenceCounter {
		private static Object syncRoot = new Object();

		private static TypedHashtable<String, int> counters = new TypedHashtable<String, int>();

		public static int NextSequenceId(String a) {
			lock (syncRoot) {
				if (!counters.ContainsKey(a)) {
					counters.SetItem(a, 0);
					return 0;
				}

				int b = counters.GetItem(a);
				// A value at int.MaxValue is replaced by 0, so b + 1 never overflows.
				if (b >= int.MaxValue) {
					b = 0;
				}

				counters.RemoveItem(a);
				counters.SetItem(a, (b + 1));
				return b;
			}
		}
	}
}
