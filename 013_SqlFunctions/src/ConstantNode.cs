/*
 * Models a literal, constant or parameter as a column bound to a shared table whose name and alias
 * are both ExpressionNodeBase.ConstantMarker; the given expression serves as both its expression
 * and its value expression.
 */
namespace SqlFunctions
{
	using System;

	using EvdeFen.Sql;

	//Used for literal values, constants, and parameters
	class ConstantNode : ColumnNode
	{
		//Constructs literal column
		internal ConstantNode(SqlValueExpression expression, ITreeNode parent, String name) : this((SqlExpression)expression, parent, name, name)
		{
		}

		//Constructs literal column
		protected ConstantNode(SqlExpression expression, ITreeNode parent, String text, String displayName) : base(expression, expression, text, ConstantTable, displayName, ExpressionNodeBase.ConstantMarker, parent)
		{
		}

		//Constructor
		private ConstantNode(ConstantNode other) : base((IColumnNode)other)
		{
		}

		/// <summary>
		/// One instance is shared by every constant node.
		/// </summary>
		private static SqlTable ConstantTable = new SqlTable(ExpressionNodeBase.ConstantMarker);

		protected override ExpressionNodeBase CloneShell()
		{
			ExpressionNodeBase result = new ConstantNode(this);
			return result;
		}
	}
}
