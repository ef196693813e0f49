namespace SqlFunctions {
    using System.Collections.Generic;

    using System;

    /// <summary>
    /// Sorted dictionary with replace semantics.
    /// </summary>
    internal class SortedStore<TKey, TValue> : SortedDictionary<TKey, TValue> {
        /// <summary>
        /// Initializes a new instance of the SortedStore class.
        /// </summary>
        public SortedStore() {
        }

        /// <summary>
        /// Initializes a new instance of the SortedStore class.
        /// </summary>
        /// <param name="comparator">The comparator.</param>
        public SortedStore(IComparer<TKey> comparator)
            : base(comparator) {
        }

        /// <summary>
        /// Sets the item.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="item">The item.</param>
        public void Replace22(TKey key, TValue item) {
            // Remove then Add, so an existing key is overwritten rather than throwing as Add alone
            // would.
            Remove(key);
            base.Add(key, item);
        }

        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The item.</returns>
        public TValue GetValue22(TKey key) {
            // Throws KeyNotFoundException for a missing key; check ContainsKey first.
            TValue ret = base[key];
            return ret;
        }

        /// <summary>
        /// Gets the number of keys.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetCount() {
            int count = Keys.Count;
            return count;
        }
    }
}
