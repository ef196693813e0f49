/*
 * Runs a sub-query for a single value: the first column of the first row, typed with that column's
 * data type, or ConstantOperand.Null when no row comes back.
 */
namespace SqlFunctions
{
	using System;

	using EvdeFen.Sql;

	//Scalar sub-query
	sealed class ScalarSubQueryNode : CorrelatedSubQueryNode
	{
		/// <summary>
		/// Returned by IsFlattened and carried into clones by CloneWithSubQuery.
		/// </summary>
		Boolean singleColumn;

		public ScalarSubQueryNode(Boolean singleColumn, ItemList<IColumnNode> columns, SqlSubQueryExpression subQuery, String name, ITreeNode parent, Boolean correlated, IDataSession session, IDataConnection connection) : base(columns, subQuery, name, parent, correlated, session, connection)
		{
			this.singleColumn = singleColumn;
		}

		protected override ExpressionNodeBase CloneWithSubQuery(SqlSubQueryExpression subQuery, String name, ITreeNode parent, Boolean correlated, IDataSession session, IDataConnection connection)
		{
			ExpressionNodeBase result = new ScalarSubQueryNode(this.singleColumn, this.CopyChildren(), subQuery, name, parent, correlated, session, connection);
			return result;
		}

		protected override IComparableItem ReadValue(IResultSet resultSet)
		{
			// Rows after the first are never read, and columns after the first are ignored.
			IComparableItem result = resultSet.Next() ? new LiteralValue(resultSet.GetValue(0), resultSet.GetMetadata()[0].GetDataType()) : ConstantOperand.Null;
			return result;
		}

		public override Boolean IsFlattened()
		{
			Boolean result = this.singleColumn;
			return result;
		}
	}
}
