/*
 * Checks pushdown for a query whose table resolves to a TableReference without a join, as
 * PushdownEvaluator uses it. CanExecute calls XG with Complete before the base check. A formula
 * column is passed to Xj and refused. Every expression is passed to Xj and refused after XG with
 * Partial.
 */
namespace MongoDbProvider
{
	using DataConnectionProperties = EvdeFen.Sql.IDataConnectionProperties;
	using IQueryEvaluationResult = EvdeFen.Sql.IQueryEvaluationResult;
	using SQLQuery = EvdeFen.Sql.SQLQuery;
	using SqlExpression = EvdeFen.Sql.SqlExpression;
	using ResultInfo = EvdeFen.Sql.ResultInfo;
	using SqlColumn = EvdeFen.Sql.SqlColumn;
	using SqlFormulaColumn = EvdeFen.Sql.SqlFormulaColumn;

	internal sealed class FormulaOnlyEvaluator : SqlCapabilityVisitor
	{
		public override EvdeFen.Sql.IQueryEvaluationResult CanExecute(EvdeFen.Sql.SQLQuery query)
		{
			XG(EvdeFen.Sql.ResultInfo.Complete);
			EvdeFen.Sql.IQueryEvaluationResult info = base.CanExecute(query);
			return info;
		}

		protected internal override bool CanPushColumn(EvdeFen.Sql.SqlColumn column)
		{
			if (column is EvdeFen.Sql.SqlFormulaColumn)
			{
				Xj(column);
				return false;
			}
			return base.CanPushColumn(column);
		}

		protected internal override bool CanPushExpression(EvdeFen.Sql.SqlExpression expression)
		{
			XG(EvdeFen.Sql.ResultInfo.Partial);
			Xj(expression);
			return false;
		}

		public FormulaOnlyEvaluator()
		{
		}
	}
}
