using RedshiftProvider;
using System.Collections.Generic;
namespace RedshiftProvider
{
    /// <summary>
    /// Bounded cache that evicts the oldest entry.
    /// </summary>
    internal class LruCache<TKey, TValue>
    {
        #region Instance fields

        /// <summary>
        /// Cache capacity.
        /// </summary>
        private int capacity;
        /// <summary>
        /// Cache table.
        /// </summary>
        private AliasDictionary<TKey, TValue> entries = new AliasDictionary<TKey, TValue>();
        /// <summary>
        /// Insertion order of the keys.
        /// </summary>
        private Queue<TKey> order = new Queue<TKey>();
        #endregion

        #region Instance methods

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="capacity">Cache size</param>
        public LruCache(int capacity)
        {
            // The capacity is not checked. With zero or a negative value, each new key is evicted
            // in the same Put call that added it.
            this.capacity = capacity;
        }
        /// <summary>
        /// Coerce a key.
        /// </summary>
        /// <param name="key">Original key</param>
        /// <returns>Key</returns>
        protected internal virtual TKey NormalizeKey(TKey key)
        {
            // Subclasses can map several raw keys onto one normalized key; Put, Get and Contains
            // all apply this step first.
            return key;
        }
        /// <summary>
        /// Determines whether the key should be cached.
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>True if not null</returns>
        protected internal virtual bool IsValidKey(TKey key)
        {
            // Only reference-type nulls fail this test, so a default value-type key such as 0 is
            // still cached.
            return key != null;
        }

        /// <summary>
        /// Put a data into cache. If the cache is full then the oldest entry is removed.
        /// </summary>
        /// <param name="key">Original key</param>
        /// <param name="value">Data</param>
        public void Put(TKey key, TValue value)
        {
            key = this.NormalizeKey(key);
            if (!this.IsValidKey(key))
            {
                return;
            }
            // The count is taken before the write so that a new key can be told apart from an
            // overwrite of an existing key.
            int num = this.entries.u();
            this.entries.R(key, value);
            // Only a key that grew the table goes into the queue. An overwrite keeps the key's
            // first place, so eviction follows insertion order, not recent use.
            if (num < this.entries.u())
            {
                this.order.Enqueue(key);
            }
            // At most one entry is evicted per Put. Because each call adds at most one key, this
            // keeps the queue length at or below the capacity.
            if (this.order.Count > this.capacity)
            {
                TKey oldest = this.order.Dequeue();
                this.entries.C(oldest);
            }
        }
        /// <summary>
        /// Get data.
        /// </summary>
        /// <param name="key">Original key</param>
        /// <returns>Data or null.</returns>
        public TValue Get(TKey key)
        {
            key = this.NormalizeKey(key);
            // An invalid key and a key that is not found both return default(TValue), so a stored
            // default value looks the same as a miss.
            return (this.IsValidKey(key)) ? ((!this.entries.ContainsKey(key)) ? default(TValue) : this.entries.R(key)) : default(TValue);
        }
        /// <summary>
        /// Determines whether the cache table contained by key.
        /// </summary>
        /// <param name="key">Original key</param>
        /// <returns>True if contains</returns>
        public bool Contains(TKey key)
        {
            key = this.NormalizeKey(key);
            // Without the validity check, a null key would reach ContainsKey.
            return this.IsValidKey(key) && this.entries.ContainsKey(key);
        }
        /// <summary>
        /// Clear the cache table and the key order.
        /// </summary>
        public void Clear()
        {
            // Both structures have to be cleared together, or keys left in the queue would later
            // evict entries that have been stored again.
            this.entries.Clear();
            this.order.Clear();
        }
        #endregion
    }
}
