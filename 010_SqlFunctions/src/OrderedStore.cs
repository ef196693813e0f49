namespace SqlFunctions {
    using System.Collections.Generic;


    /// <summary>
    /// Ordered store.
    /// </summary>
    internal class OrderedStore<TKey, TValue> : SortedStore<TKey, TValue> {
        /// <summary>
        /// Initializes a new instance of the OrderedStore class.
        /// </summary>
        public OrderedStore() {
        }

        /// <summary>
        /// Initializes a new instance of the OrderedStore class.
        /// </summary>
        /// <param name="comparator">The comparator.</param>
        public OrderedStore(IComparer<TKey> comparator)
            : base(comparator) {
        }
    }
}
