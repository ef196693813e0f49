/*
 * Generic map contract: replace or fetch a value by key, list keys and values as ICollection, and
 * clear everything.
 */
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal interface IKeyedCollection<TKey, TValue>
    {
        void Replace22(TKey key, TValue value);

        TValue GetValue22(TKey key);

        ICollection<TValue> GetValues();

        ICollection<TKey> GetKeys();

        void Clear();
    }
}
