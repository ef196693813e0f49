/*
 * Evaluates a scalar subquery, accepting only results with one column and at most one row.
 */
using System.Data;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ScalarSubqueryExpression : SubQueryNodeBase
	{
		internal ScalarSubqueryExpression( SqlSubQueryExpression subQuery, string alias, ITreeNode parent, bool flag, IDataSession session, IDataConnection connection ) : base( subQuery, alias, parent, flag, session, connection, true )
		{
		}
		
		protected override ExpressionNodeBase CloneWithSubQuery( SqlSubQueryExpression subQuery, string alias, ITreeNode parent, bool flag, IDataSession session, IDataConnection connection )
		{
			ExpressionNodeBase clone = new ScalarSubqueryExpression( subQuery, alias, parent, flag, session, connection );
			
			return clone;
		}
		
		protected override bool HasRows( IResultSet resultSet )
		{
			bool valid = resultSet.GetColumnCount() == 1 && resultSet.GetRowsAffected() <= 1;
			
			return valid;
		}

		protected override IComparableItem ReadValue( IResultSet resultSet )
		{
			// Returns the first row's value, read in its column's own type, as a literal, or
			// ConstantOperand.Null when there is no row.
			IComparableItem value = resultSet.Next() ? new LiteralValue( resultSet.GetValue( 0, resultSet.GetMetadata()[0].GetDataType() ) ) : ( IComparableItem ) ConstantOperand.Null;
			
			return value;
		}
	}
}
