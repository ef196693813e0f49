/*
 * Sorted map whose row-list keys are ordered by their own CompareWith method; GetKeys and
 * GetValues hand out the SortedDictionary's live key and value collections.
 */
using System.Collections.Generic;

namespace SqlFunctions
{
    internal class EntityMap<TKey, TValue> : ComparableSortedMap<TKey, TValue>, IMap<TKey, TValue> where TKey : IRowList
    {
        public sealed class KeyComparer : IComparer<TKey>
        {
            public int Compare(TKey x, TKey y)
            {
                // A null x sorts before any non-null y and two nulls compare equal; a non-null x
                // always delegates to CompareWith, even when y is null.
                int result = (object)x == null ? ((object)y == null ? 0 : -2147483647) : x.CompareWith(y);
                return result;
            }
        }

        public EntityMap() : base(new KeyComparer())
        { }

        public ICollection<TKey> GetKeys()
        {
            ICollection<TKey> keys = Keys;
            return keys;
        }

        public ICollection<TValue> GetValues()
        {
            ICollection<TValue> values = Values;
            return values;
        }
    }

}
