/*
 * Adds a null check to a not-equal comparison with a string value: col <> 'text' becomes col <>
 * 'text' AND col IS NOT NULL. Nodes that aren't criteria go to base.Visit. A criteria that is not
 * NOT_EQUAL, or whose right side doesn't evaluate to a string, is returned unchanged. The
 * rewritten node is not visited further.
 */
namespace MongoDbProvider
{
	using SqlModifier = EvdeFen.Sql.SqlModifier;
	using SqlConditionNode = EvdeFen.Sql.SqlConditionNode;
	using SqlColumn = EvdeFen.Sql.SqlColumn;
	using SqlCriteria = EvdeFen.Sql.SqlCriteria;
	using SqlValue = EvdeFen.Sql.SqlValue;
	using SqlValueType = EvdeFen.Sql.SqlValueType;
	using ComparisonType = EvdeFen.Sql.ComparisonType;
	using SqlLogicalOperator = EvdeFen.Sql.SqlLogicalOperator;
	using SqlCondition = EvdeFen.Sql.SqlCondition;
	using SqlValueExpression = EvdeFen.Sql.SqlValueExpression;

	internal sealed class NotEqualNullModifier : SqlModifier
	{
		private static SqlValueExpression nullValue = new SqlValueExpression(SqlValue.GetNullValueInstance());

		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			if (!(node is SqlCriteria))
			{
				return base.Visit(node);
			}
			SqlCriteria criteria = (SqlCriteria) node;
			if (criteria.GetOperator() != ComparisonType.NOT_EQUAL || criteria.GetRight().IsEvaluatable() == false)
			{
				return criteria;
			}
			SqlValue val = criteria.GetRight().Evaluate();
			if (val.GetValueType() != SqlValueType.STRING)
			{
				return criteria;
			}
			SqlCriteria nonNullCheck = new SqlCriteria(criteria.GetLeft(), ComparisonType.IS_NOT, nullValue);
			// Example: status <> 'done' becomes (status <> 'done') AND status IS NOT NULL. A
			// number on the right, as in qty <> 5, is left alone.
			return new SqlCondition(criteria, SqlLogicalOperator.And, nonNullCheck);
		}
	}
}
