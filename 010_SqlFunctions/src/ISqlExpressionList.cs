/*
 * Mapper list of ColumnDescriptor that compares with another list as an int, makes a Copy, or
 * fills itself through CopyFrom.
 */
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal interface ISqlExpressionList : IMapper, IList<ColumnDescriptor>, ICollection<ColumnDescriptor>, IEnumerable<ColumnDescriptor>, System.Collections.IEnumerable
    {
        int Compare(ISqlExpressionList other);

        ISqlExpressionList Copy();

        void CopyFrom(ISqlExpressionList source);
    }
}
