/*
 * List of ColumnDescriptor nodes that also implements IList, so the indexer and Add are available
 * beside GetAt and AddNode. It adds capacity, offset and depth, cloning, merging another IMapper
 * and trimming to a count.
 */
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal interface IMapper : System.Collections.Generic.IList<ColumnDescriptor>, System.Collections.Generic.ICollection<ColumnDescriptor>, System.Collections.Generic.IEnumerable<ColumnDescriptor>, System.Collections.IEnumerable
	{
		int GetSize();
		int GetCapacity();
		int GetLastIndex();
		ColumnDescriptor GetAt(int index);
		void AddNode(ColumnDescriptor node);
		void RemoveNode(ColumnDescriptor node);
		IMapper CloneList();
		int GetDepthLevel();
		void MergeList(IMapper other);
		int GetOffset();
		void TrimTo(int count);
	}
}
