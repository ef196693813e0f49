/*
 * Groups row collections by an outer row index and an inner key built from each collection's count
 * and depth. Within one row index the first collection with a given key is kept and later ones are
 * ignored; Flatten lists all stored collections.
 */
using System.Collections.Generic;

namespace SqlFunctions
{
    internal class TwoLevelIndex : Dictionary<int, Dictionary<int, IRowCollection>>
    {
        public void AddNested(int rowIndex, IRowCollection rows)
        {
            Dictionary<int, IRowCollection> rowDict;
            // Depth is scaled by 10000000 and added to the count: count 5 at depth 2 gives
            // 20000005.
            int keyId = rows.GetCount() + rows.GetDepth() * 10000000;
            if (ContainsKey(rowIndex))
            {
                rowDict = this[rowIndex];
                if (rowDict.ContainsKey(keyId))
                {
                    return;
                }
            }
            else
            {
                rowDict = new Dictionary<int, IRowCollection>();
                this.Add(rowIndex, rowDict);
            }
            rowDict.Add(keyId, rows);
        }

        /// <summary>
        /// Values come out in Dictionary enumeration order, which is not sorted by either key.
        /// </summary>
        public ItemList<IRowCollection> Flatten()
        {
            ItemList<IRowCollection> vals = new ItemList<IRowCollection>();
            foreach (Dictionary<int, IRowCollection> rowDict in Values)
            {
                foreach (IRowCollection val in rowDict.Values)
                {
                    vals.Add(val);
                }
            }
            return vals;
        }
    }

}
