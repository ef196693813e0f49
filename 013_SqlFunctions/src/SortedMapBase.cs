/*
 * A SortedDictionary with map-style helpers: Put overwrites instead of throwing on duplicates, and
 * Get reads through the indexer.
 */
using System.Collections.Generic;

namespace SqlFunctions
{
    internal class SortedMapBase<TKey, TValue> : SortedDictionary<TKey, TValue>
    {
        public SortedMapBase() : base()
        { }

        public SortedMapBase(IComparer<TKey> comparer) : base(comparer)
        { }

        public void Put(TKey key, TValue value)
        {
            // Removing first lets Add succeed when the key already exists, so Put replaces the
            // entry.
            Remove(key);
            Add(key, value);
        }

        public TValue Get(TKey key)
        {
            TValue value = this[key];
            return value;
        }

        public int KeyCount()
        {
            int count = Keys.Count;
            return count;
        }
    }

}
