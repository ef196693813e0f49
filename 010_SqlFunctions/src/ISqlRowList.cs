/*
 * Mapper list of ColumnDescriptor with a clearable flag and an INodeSet key; ISqlSourceMap stores
 * these lists under that key type.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal interface ISqlRowList : IMapper, IList<ColumnDescriptor>, ICollection<ColumnDescriptor>, IEnumerable<ColumnDescriptor>, IEnumerable
    {
        bool IsFlagged();
        void ClearFlag();
        INodeSet GetKey();
    }
}
