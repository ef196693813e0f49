/*
 * Adds nothing to SortedMapBase: a sorted map ordered by the keys' default ordering or by a
 * supplied comparer.
 */
using System.Collections.Generic;

namespace SqlFunctions
{
    internal class ComparableSortedMap<TKey, TValue> : SortedMapBase<TKey, TValue>
    {
        public ComparableSortedMap() : base()
        { }

        public ComparableSortedMap(IComparer<TKey> comparer) : base(comparer)
        { }
    }

}
