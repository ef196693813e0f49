/*
 * Combines INode, IMatchable and ColumnDescriptor and adds resolved and evaluated checks.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal interface IChildNode : INode, IMatchable, ColumnDescriptor
	{
		bool IsResolved();
		bool IsEvaluated();
	}
}
