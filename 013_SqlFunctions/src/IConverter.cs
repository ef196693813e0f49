/*
 * Declares collection and conversion contracts over column nodes and comparable items: a converter
 * that receives a visitable plus an argument, item stores keyed by SqlTable, list types built on
 * IRowCollection and IList<IComparableItem>, and a generic map that ties row-list cursors to part
 * lists.
 */
using EvdeFen.Sql;
using nsoftware.Sys.Internal.Public;
using SqlFunctions;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace SqlFunctions
{
    /// <summary>
    /// The same TArg both parameterizes the IVisitable and types the extra argument, so the two
    /// must agree at compile time.
    /// </summary>
    internal interface IConverter<TResult, TArg>
    {
        TResult Convert(IVisitable<TArg> visitable, TArg argument);
    }

    internal interface IItemCollection
    {
        int GetCount();

        void SetCapacity(int capacity);

        void AddItem(IColumnNode item);

        ItemList<IColumnNode> GetItems();
    }

    internal interface IItemStore
    {
        void StoreItem(SqlTable table, IColumnNode item, FlaggedList flags, bool distinct);

        ComparableSortedMap<IColumnNode, FlaggedList> LoadItem(SqlTable table, int index);

        void Clear();
    }

    internal interface IIndexedItem : IComparableItem
    {
        IIndexedItem GetItemAt(int index);

        int GetItemIndex();

        bool IsItemValid();
    }

    /// <summary>
    /// Naming ICollection and IEnumerable beside IList&lt;IComparableItem&gt; adds no members,
    /// because IList already extends them; the same holds for IKeyBucket and IMutableList.
    /// </summary>
    internal interface IPartList : IRowCollection, IList<IComparableItem>, ICollection<IComparableItem>, IEnumerable<IComparableItem>, IEnumerable
    {
        bool IsEmpty();

        void Normalize();

        IRowListCursor GetPart();
    }

    /// <summary>
    /// AddPart and GetPart take the same parameter types as the inherited Add and Get, but nothing
    /// in the contract makes the pairs equivalent.
    /// </summary>
    internal interface IPartMap : IMap<IRowListCursor, IPartList>
    {
        void AddPart(IRowListCursor cursor, IPartList part);

        IPartList GetPart(IRowListCursor cursor);

        bool IsComplete();

        void SetKeys(ItemList<IRowListCursor> keys);
    }

    internal interface IMap<TKey, TValue>
    {
        void Add(TKey key, TValue value);

        TValue Get(TKey key);

        ICollection<TValue> GetValues();

        ICollection<TKey> GetKeys();

        void Clear();
    }

    internal interface IKeyBucket : IRowCollection, IList<IComparableItem>, ICollection<IComparableItem>, IEnumerable<IComparableItem>, IEnumerable
    {
        void Trim();

        IRowCollection GetFirstObject();

        void AddObject(IRowCollection rows);

        /// <summary>
        /// Redeclaring GetHashCode makes it part of this contract, yet the public GetHashCode every
        /// class inherits from object already satisfies it, so implementers are not forced to
        /// override it.
        /// </summary>
        int GetHashCode();
    }

    internal interface IMutableList : IRowCollection, IList<IComparableItem>, ICollection<IComparableItem>, IEnumerable<IComparableItem>, IEnumerable
    {
        int IndexOfList(IMutableList list);

        IMutableList Clone2();

        void CopyFrom(IMutableList source);
    }

}
