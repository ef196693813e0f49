/*
 * Evaluates a subquery used as a single value. The result must have one column, and only its first
 * row is read and wrapped with the column's data type; when there is no row,
 * LiteralValue.NullValue is used.
 */
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ScalarSubQuery : SubQueryOperand
	{
		internal ScalarSubQuery(SqlSubQueryExpression subQuery, string name, INode parent, bool negated, ExecutionContext context, ISqlStatementState state) : base(subQuery, name, parent, negated, true, context, state)
		{
		}

		protected override ColumnExpression CreateOperand(SqlSubQueryExpression subQuery, string name, INode parent, bool negated, ExecutionContext context, ISqlStatementState state)
		{
			return new ScalarSubQuery(subQuery, name, parent, negated, context, state);
		}

		protected override bool HasRows(IResultSet result)
		{
			// CursorResultSet.GetRowsAffected always returns -1, so for that result set only the
			// column count decides.
			bool singleValue = result.GetColumnCount() == 1 && result.GetRowsAffected() <= 1;
			return singleValue;
		}

		/// <summary>
		/// Rows after the first are never read.
		/// </summary>
		protected override ColumnDescriptor ReadResult(IResultSet result)
		{
			ColumnDescriptor value;
			if (result.Next())
			{
				ColumnInfo[] columns = result.GetMetadata();
				int dataType = columns[0].GetDataType();
				value = new ValueWrapper(result.GetValue(0, dataType), dataType);
			}
			else
			{
				value = LiteralValue.NullValue;
			}
			return value;
		}
	}
}
