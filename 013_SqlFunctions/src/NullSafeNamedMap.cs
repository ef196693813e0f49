/*
 * A row-list map that accepts a null cursor by swapping in one shared sentinel key.
 * SortedDictionary rejects null keys, so AddIfMissing, GetByKeyOrNull and RemoveKeys all
 * substitute the sentinel before touching the map. AddIfMissing keeps the first value stored for a
 * key.
 */
namespace SqlFunctions
{
    internal class NullSafeNamedMap : EntityMap<IRowListCursor, IEntry>, IApplyOptions, IMap<IRowListCursor, IEntry>
    {
        /// <summary>
        /// One sentinel shared by all instances stands in for every null key.
        /// </summary>
        private static GroupedColumnSet nullKey = new NullKeyType();

        private sealed class NullKeyType : GroupedColumnSet
        {
            public NullKeyType() : base("pseudonull", null)
            { }

            public override int GetHashCode()
            {
                int result = 0;
                return result;
            }
        }

        public void AddIfMissing(IRowListCursor key, IEntry value)
        {
            if (key == null)
            {
                key = nullKey;
            }
            if (!ContainsKey(key))
            {
                Put(key, value);
            }
        }

        public IEntry GetByKeyOrNull(IRowListCursor key)
        {
            IEntry result;
            if (key == null)
            {
                key = nullKey;
            }
            result = Get(key);
            return result;
        }

        /// <summary>
        /// A null list clears the whole map; null entries remove the sentinel entry, and keys that
        /// are not present are ignored.
        /// </summary>
        public void RemoveKeys(ItemList<IRowListCursor> keys)
        {
            if (keys == null)
            {
                Clear();
            }
            else
            {
                using (SourceEnumerator<IRowListCursor> keyEnum = keys.GetTypedEnumerator())
                {
                    while (keyEnum.MoveNext())
                    {
                        IRowListCursor key = keyEnum.Current;
                        if (key == null)
                        {
                            key = nullKey;
                        }
                        Remove(key);
                    }
                }
            }
        }

        public bool IsEmpty()
        {
            bool empty = (Count == 0);
            return empty;
        }
    }

}
