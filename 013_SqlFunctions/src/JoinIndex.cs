/*
 * Indexes condition lists per table, then per column node, so a table's join conditions can be
 * looked up later. AddConditions puts entries with doq true in this index and sends those with doq
 * false to a lazily created secondary JoinIndex. GetConditions takes the table's map from both
 * indexes and merges them into a fresh map. In that map each key is a cloned column node whose
 * ordinal is shifted down by the count of prior query tables. Lists are stored by reference, so
 * appends made here change the lists the callers passed in.
 */
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class JoinIndex : TypedHashtable<SqlTable, ComparableSortedMap<IColumnNode, FlaggedList>>, IJoinIndex
    {
        /// <summary>
        /// Column nodes match when they are the same object, or when their text and then their
        /// table alias are equal ignoring case; so one column from two alias-distinct tables stays
        /// as two keys.
        /// </summary>
        private sealed class ConditionComparer : IComparer<IColumnNode>
        {
            public int Compare(IColumnNode x, IColumnNode y)
            {
                int result;
                if (x == y)
                {
                    result = 0;
                }
                else
                {
                    int textComparison = StringHelper.CompareIgnoreCase(x.GetText(), y.GetText());
                    if (textComparison != 0)
                    {
                        result = textComparison;
                    }
                    else
                    {
                        result = StringHelper.CompareIgnoreCase(x.GetTable().GetAlias(), y.GetTable().GetAlias());
                    }
                }
                return result;
            }
        }

        private JoinIndex secondary;

        /// <summary>
        /// Merges one table's primary and secondary maps; returns null when both are null or when
        /// no entry survives the rules below.
        /// </summary>
        private ComparableSortedMap<IColumnNode, FlaggedList> Merge(ComparableSortedMap<IColumnNode, FlaggedList> primaryMap, ComparableSortedMap<IColumnNode, FlaggedList> secondaryMap, int positionShift)
        {
            ComparableSortedMap<IColumnNode, FlaggedList> merged;
            if (primaryMap == null && secondaryMap == null)
            {
                return null;
            }
            merged = new ComparableSortedMap<IColumnNode, FlaggedList>(new ConditionComparer());
            if (primaryMap != null)
            {
                foreach (IColumnNode key in primaryMap.Keys)
                {
                    FlaggedList primaryList = primaryMap.Get(key);
                    FlaggedList result = primaryList;
                    // A locked primary list is kept as it is; an unlocked one is replaced by the
                    // secondary list for the same key, or dropped if there is none.
                    if (!primaryList.IsLocked())
                    {
                        if (!(secondaryMap != null && secondaryMap.ContainsKey(key)))
                        {
                            continue;
                        }
                        result = secondaryMap.Get(key);
                    }
                    // The stored key is a clone, so shifting its ordinal leaves the indexed key
                    // untouched; for example position 5 with positionShift 2 becomes ordinal 3.
                    IColumnNode shiftedKey = key.CloneWithSlot(key.GetDepth(), key.GetOperator());
                    shiftedKey.SetOrdinal(shiftedKey.GetPosition2() - positionShift);
                    merged.Put(shiftedKey, result);
                    // When the locked primary list was kept and the secondary list is locked too,
                    // the secondary nodes are added to that primary list object itself, which is
                    // the same list held in this index.
                    if (secondaryMap != null && result == primaryList && secondaryMap.ContainsKey(key))
                    {
                        FlaggedList secondaryList = secondaryMap.Get(key);
                        if (secondaryList.IsLocked())
                        {
                            using (SourceEnumerator<ITreeNode> nodeEnum = secondaryList.GetTypedEnumerator())
                            {
                                while (nodeEnum.MoveNext())
                                {
                                    result.Add(nodeEnum.Current);
                                }
                            }
                        }
                    }
                }
            }
            // Secondary-only keys enter the result only when their list is locked.
            if (secondaryMap != null)
            {
                foreach (IColumnNode key in secondaryMap.Keys)
                {
                    if (primaryMap != null && primaryMap.ContainsKey(key))
                    {
                        continue;
                    }
                    FlaggedList secondaryList = secondaryMap.Get(key);
                    if (secondaryList.IsLocked())
                    {
                        IColumnNode shiftedKey = key.CloneWithSlot(key.GetDepth(), key.GetOperator());
                        shiftedKey.SetOrdinal(shiftedKey.GetPosition2() - positionShift);
                        merged.Put(shiftedKey, secondaryList);
                    }
                }
            }
            merged = merged.KeyCount() > 0 ? merged : null;
            return merged;
        }


        /// <summary>
        /// With doq false the entry goes to the secondary index, which stores it with doq true;
        /// otherwise the entry is stored here, and a new table gets a new map with the comparer.
        /// </summary>
        public void AddConditions(SqlTable table, IColumnNode column, FlaggedList conditions, bool doq)
        {
            ComparableSortedMap<IColumnNode, FlaggedList> map;
            if (!doq)
            {
                if (secondary == null)
                {
                    secondary = new JoinIndex();
                }
                secondary.AddConditions(table, column, conditions, true);
            }
            else
            {
                if (ContainsKey(table))
                {
                    map = GetItem(table);
                    // For a column already present, the incoming nodes are added to the existing
                    // list, and an unlocked incoming list unlocks the merged one.
                    if (map.ContainsKey(column))
                    {
                        FlaggedList list = map.Get(column);
                        using (SourceEnumerator<ITreeNode> nodeEnum = conditions.GetTypedEnumerator())
                        {
                            while (nodeEnum.MoveNext())
                            {
                                list.Add(nodeEnum.Current);
                            }
                        }
                        if (!conditions.IsLocked())
                        {
                            list.Unlock();
                        }
                    }
                    else
                    {
                        // A new column stores the caller's list object, not a copy.
                        map.Put(column, conditions);
                    }
                }
                else
                {
                    map = new ComparableSortedMap<IColumnNode, FlaggedList>(new ConditionComparer());
                    map.Put(column, conditions);
                    SetItem(table, map);
                }
            }
        }

        /// <summary>
        /// The shift value is passed through to Merge, so every returned key's ordinal is its
        /// position minus priorQueryTableCount.
        /// </summary>
        public ComparableSortedMap<IColumnNode, FlaggedList> GetConditions(SqlTable baseTable, int priorQueryTableCount)
        {
            ComparableSortedMap<IColumnNode, FlaggedList> map = ContainsKey(baseTable) ? GetItem(baseTable) : null;
            ComparableSortedMap<IColumnNode, FlaggedList> secondaryMap = secondary == null ? null : secondary.ContainsKey(baseTable) ? secondary.GetItem(baseTable) : null;
            ComparableSortedMap<IColumnNode, FlaggedList> result = this.Merge(map, secondaryMap, priorQueryTableCount);
            return result;
        }
    }

}
