/*
 * Adds a null check to a negated LIKE: NOT (col LIKE 'pattern') becomes NOT (col LIKE 'pattern')
 * AND col IS NOT NULL. This happens only when the pattern evaluates to a string. Nodes that aren't
 * NOT, or NOT around something other than a criteria, go to base.Visit. A negated criteria that
 * doesn't qualify is returned without visiting its children.
 */
namespace MongoDbProvider
{
	using SqlModifier = EvdeFen.Sql.SqlModifier;
	using SqlConditionNode = EvdeFen.Sql.SqlConditionNode;
	using SqlConditionNot = EvdeFen.Sql.SqlConditionNot;
	using SqlCriteria = EvdeFen.Sql.SqlCriteria;
	using SqlValue = EvdeFen.Sql.SqlValue;
	using SqlValueType = EvdeFen.Sql.SqlValueType;
	using SqlExpression = EvdeFen.Sql.SqlExpression;
	using ComparisonType = EvdeFen.Sql.ComparisonType;
	using SqlLogicalOperator = EvdeFen.Sql.SqlLogicalOperator;
	using SqlCondition = EvdeFen.Sql.SqlCondition;
	using SqlValueExpression = EvdeFen.Sql.SqlValueExpression;

	internal sealed class LikeNullModifier : SqlModifier
	{
		/// <summary>
		/// One shared null-valued expression is reused as the right side of every IS NOT NULL check
		/// built here.
		/// </summary>
		private static SqlValueExpression nullValue = new SqlValueExpression(SqlValue.GetNullValueInstance());

		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			if (!(node is SqlConditionNot))
			{
				return base.Visit(node);
			}
			SqlConditionNot notNode = (SqlConditionNot) node;
			if ((notNode.GetCondition() is SqlCriteria) == false)
			{
				return base.Visit(node);
			}
			SqlCriteria criteria = (SqlCriteria) notNode.GetCondition();
			if (criteria.GetOperator() != ComparisonType.LIKE || criteria.GetRight().IsEvaluatable() == false)
			{
				return node;
			}
			// Evaluate is called only after IsEvaluatable succeeds; a parameter or number pattern
			// stops at the type check below.
			SqlValue val = criteria.GetRight().Evaluate();
			if (val.GetValueType() != SqlValueType.STRING)
			{
				return node;
			}
			SqlCriteria nonNullCheck = new SqlCriteria(criteria.GetLeft(), ComparisonType.IS_NOT, nullValue);
			// The original NOT node becomes the left operand and is not visited again. Example:
			// NOT (name LIKE 'a%') turns into (NOT (name LIKE 'a%')) AND name IS NOT NULL.
			return new SqlCondition(node, SqlLogicalOperator.And, nonNullCheck);
		}
	}
}
