/*
 * IKeyedCollection from INodeSet to ISqlRowList, adding try-add, entry lookup, an emptiness check
 * and batch removal of keys.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal interface ISqlSourceMap : IKeyedCollection<INodeSet, ISqlRowList>
    {
        void TryAddEntry(INodeSet key, ISqlRowList rows);

        ISqlRowList GetEntry(INodeSet key);

        bool IsEmpty();

        void RemoveKeys(RecordList<INodeSet> keys);
    }
}
