/*
 * Returns the first column of the first row of a correlated subquery, with its data type from the
 * result metadata, or the null literal when there are no rows; whether the node reports multi-row
 * is set at construction.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Scalar or correlated sub-query
	/// </summary>
	internal sealed class ExistsSubQuery : CorrelatedSubQuery
	{
		#region Constructor
		
		public ExistsSubQuery(bool multiRow, RecordList<ISqlQueryNode> columns, SqlSubQueryExpression subQuery, string name, INode parent, bool outerReference, ExecutionContext context, ISqlStatementState statementState) : base(columns, subQuery, name, parent, outerReference, context, statementState)
		{
			this.multiRow = multiRow;
		}
		#endregion

		protected override ColumnExpression CreateOperand(SqlSubQueryExpression subQuery, string name, INode parent, bool outerReference, ExecutionContext context, ISqlStatementState statementState)
		{
			ColumnExpression copy = new ExistsSubQuery(this.multiRow, this.ExecuteSubQuery(), subQuery, name, parent, outerReference, context, statementState);
			return copy;
		}

		protected override ColumnDescriptor ReadResult(IResultSet resultSet)
		{
			// Later rows, if any, are not read.
			ColumnDescriptor result = resultSet.Next() ? (ColumnDescriptor) new ValueWrapper(resultSet.GetValue(0), resultSet.GetMetadata()[0].GetDataType()) : LiteralValue.NullValue;
			return result;
		}

		#region INode
		
		public override bool IsMultiRow()
		{
			bool result = this.multiRow;
			return result;
		}
		#endregion

		private bool multiRow;
	}
}
