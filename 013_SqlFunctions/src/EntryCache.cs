/*
 * Keeps CacheEntry2 objects in a Hashtable under their HashToText key, with Store and Fetch both
 * holding one lock. Store hands the entry to LockSignal.N and runs Evict once the count from
 * LockSignal.g passes capacity. Fetch looks up by raw key bytes and discards entries that are no
 * longer live.
 */
using System.Collections;

namespace SqlFunctions
{
    internal sealed class EntryCache
    {
        private Hashtable entries = new Hashtable();

        private object sync = new object();

        /// <summary>
        /// Eviction starts when the count exceeds 200, that is on reaching 201.
        /// </summary>
        private int capacity = 200;

        public void Store(CacheEntry2 entry)
        {
            lock (this.sync)
            {
                LockSignal.N(this.entries, entry.ComputeKey(), entry);
                if (LockSignal.g(this.entries) > this.capacity)
                {
                    this.Evict();
                }
            }
        }

        public CacheEntry2 Fetch(byte[] key)
        {
            lock (this.sync)
            {
                string text = CacheEntry2.HashToText(key);
                CacheEntry2 entry = (CacheEntry2)LockSignal.e(this.entries, text);
                // A dead entry's key is passed to LockSignal.N with null and the entry is not
                // returned, so Fetch gives back only live entries or null.
                if (entry != null && !entry.IsLive())
                {
                    LockSignal.N(this.entries, text, null);
                    entry = null;
                }
                return entry;
            }
        }

        private void Evict()
        {
            CacheEntry2 oldest = null;
            IEnumerator keys = LockSignal.s(this.entries);
            AttributeList expired = new AttributeList();
            while (keys.MoveNext())
            {
                string key = (string)keys.Current;
                CacheEntry2 entry = (CacheEntry2)LockSignal.e(this.entries, key);
                if (entry == null)
                {
                    continue;
                }
                if (!entry.IsLive())
                {
                    expired.Add(key);
                }
                if (entry.IsOlderThan(oldest))
                {
                    oldest = entry;
                }
            }
            // The oldest entry is removed even if still live, along with every expired one.
            if (oldest != null)
            {
                LockSignal.N(this.entries, oldest.ComputeKey(), null);
            }
            // Removal waits until the loop ends so the table is not changed while its keys are
            // walked.
            for (int i = 0; i < expired.p(); i++)
            {
                LockSignal.N(this.entries, (string)expired.L(i), null);
            }
        }

        public EntryCache()
        {
        }
    }
}
