/*
 * Child node with join settings: ConfigureJoin takes an IMapper row, an index and a flag;
 * GetJoinedRows returns an IMapper.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal interface KeyedJoinNode : IChildNode, INode, IMatchable, ColumnDescriptor
	{
		void ConfigureJoin(IMapper row, int index, bool flag);
		bool IsJoinable();
		bool IsCorrelated();
		IMapper GetJoinedRows();
	}
}
