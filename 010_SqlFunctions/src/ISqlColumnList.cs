/*
 * Mapper list of ColumnDescriptor with its own cursor: ResetCursor and NextItem walk it, AddItem
 * adds mappers, and CountItems reports a count.
 */
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal interface ISqlColumnList : IMapper, IList<ColumnDescriptor>, ICollection<ColumnDescriptor>, IEnumerable<ColumnDescriptor>, System.Collections.IEnumerable
    {
        void ResetCursor();

        IMapper NextItem();

        void AddItem(IMapper item);

        /// <summary>
        /// Matches object.GetHashCode, so every class meets this member unless it declares its own.
        /// </summary>
        int GetHashCode();

        int CountItems();
    }
}
