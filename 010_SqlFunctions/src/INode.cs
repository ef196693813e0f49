/*
 * Node contract built on IMatchable. It covers alias, label and text, and flags for optional,
 * distinct, grouped, ordered, aggregate, root and selected. Children are IChildNode, priority and
 * weight can be set, and a node can be bound to an IJoinPlan. ResolveNode and FindNode both take
 * an IMapper row and return a ColumnDescriptor.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal interface INode : IMatchable
	{
		string GetAlias();
		INode CopyNode();
		void MergeNodes(IChildNode left, IChildNode right);
		RecordList<IChildNode> GetChildren();
		bool IsOptional();
		bool IsDistinct();
		bool IsGrouped();
		bool IsOrdered();
		bool IsAggregate();
		bool HasChildren();
		bool IsRoot();
		bool IsSelected();
		void SetRowFilter(ISqlSourceMap sourceMap);
		string GetLabel();
		string GetText();
		int GetPriority();
		void SetPriority(int priority);
		int GetWeight();
		void SetWeight(int weight);
		EvdeFen.Sql.ColumnInfo GetColumnInfo(int index, int depth);
		void BindContext(IJoinPlan plan);
		ColumnDescriptor ResolveNode(IMapper row);
		ColumnDescriptor FindNode(IMapper row);
		INode[] GetOperands();
		bool ContainsNode(INode node);
		void AssignOperand(ColumnDescriptor operand);
		ColumnDescriptor GetValueNode();
	}
}
