/*
 * Checks which parts of a joined query on a resolved table reference can be pushed down.
 * CanExecute must run first, because it stores the select's table and its limit and offset
 * expressions, which CanPushExpression reads. It then calls XG with Complete before the base
 * check. A criteria is refused when its right side isn't a value, when its left side isn't a plain
 * column, or when both tables fail ParseTableName and both are source tables. Each refusal calls
 * XG with Partial and passes the condition, and any offset and limit, to Xj. Formula columns are
 * refused without the limit and offset.
 */
namespace MongoDbProvider
{
	using DataConnectionProperties = EvdeFen.Sql.IDataConnectionProperties;
	using SqlExpression = EvdeFen.Sql.SqlExpression;
	using SqlCriteria = EvdeFen.Sql.SqlCriteria;
	using SqlGeneralColumn = EvdeFen.Sql.SqlGeneralColumn;
	using SqlTable = EvdeFen.Sql.SqlTable;
	using IQueryEvaluationResult = EvdeFen.Sql.IQueryEvaluationResult;
	using SQLQuery = EvdeFen.Sql.SQLQuery;
	using SqlColumn = EvdeFen.Sql.SqlColumn;
	using SqlFormulaColumn = EvdeFen.Sql.SqlFormulaColumn;
	using ResultInfo = EvdeFen.Sql.ResultInfo;

	internal sealed class JoinEvaluator : SqlCapabilityVisitor
	{
		private SqlTable table;
		private SqlExpression limitExpr;
		private SqlExpression offsetExpr;

		protected internal override bool CanPushExpression(SqlExpression expression)
		{
			if (!(expression is SqlCriteria))
			{
				return base.CanPushExpression(expression);
			}
			SqlCriteria cond = (SqlCriteria) expression;
			SqlExpression left = cond.GetLeft();
			SqlExpression right = cond.GetRight();
			// Example: a.x = b.y has a column on the right, not a SqlValueExpression, so it is
			// refused here.
			if (!(right is EvdeFen.Sql.SqlValueExpression))
			{
				XG(EvdeFen.Sql.ResultInfo.Partial);
				Xj(cond);
				// Each refusing branch hands the offset and limit expressions to Xj together with
				// the condition.
				if (this.offsetExpr != null)
				{
					Xj(this.offsetExpr);
				}
				if (limitExpr != null)
				{
					Xj(limitExpr);
				}
				return false;
			}
			if (!(left is SqlGeneralColumn))
			{
				XG(EvdeFen.Sql.ResultInfo.Partial);
				Xj(cond);
				if (this.offsetExpr != null)
				{
					Xj(this.offsetExpr);
				}
				if (limitExpr != null)
				{
					Xj(limitExpr);
				}
				return false;
			}
			SqlGeneralColumn sl = (SqlGeneralColumn) left;
			SqlTable leftSide = sl.GetTable();
			// table comes from CanExecute and must have a join. PushdownEvaluator creates this
			// evaluator only when GetJoin() is not null.
			SqlTable joinSide = table.GetJoin().GetTable();
			// Pushed if either table parses as a TableReference or either is not a source table.
			// It is refused only when neither parses and both are source tables.
			if (TableReference.ParseTableName(joinSide) != null || TableReference.ParseTableName(leftSide) != null || joinSide.IsSourceTable() == false || leftSide.IsSourceTable() == false)
			{
				return true;
			}
			else
			{
				XG(EvdeFen.Sql.ResultInfo.Partial);
				Xj(cond);
				if (this.offsetExpr != null)
				{
					Xj(this.offsetExpr);
				}
				if (limitExpr != null)
				{
					Xj(limitExpr);
				}
				return false;
			}
		}

		public override EvdeFen.Sql.IQueryEvaluationResult CanExecute(EvdeFen.Sql.SQLQuery query)
		{
			this.table = query.GetQuery().GetSelect().GetTable();
			limitExpr = query.GetQuery().GetSelect().GetLimitExpr();
			offsetExpr = query.GetQuery().GetSelect().GetOffsetExpr();
			XG(EvdeFen.Sql.ResultInfo.Complete);
			EvdeFen.Sql.IQueryEvaluationResult info = base.CanExecute(query);
			return info;
		}

		protected internal override bool CanPushColumn(EvdeFen.Sql.SqlColumn column)
		{
			if (column is SqlFormulaColumn)
			{
				XG(EvdeFen.Sql.ResultInfo.Partial);
				Xj(column);
				return false;
			}
			return base.CanPushColumn(column);
		}
	}
}
