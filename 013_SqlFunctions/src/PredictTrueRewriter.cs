/*
 * Wraps each bare operand of a logical condition, and the bare operand of a NOT, in a criteria
 * that compares the operand IS a true value, tagged with the custom operator PREDICT TRUE. Nested
 * condition nodes are handled recursively. Condition types other than SqlCondition and
 * SqlConditionNot go to the base rewrite.
 */
namespace SqlFunctions
{
    internal sealed class PredictTrueRewriter : SqlExpressionRewriter
    {
        protected internal override EvdeFen.Sql.SqlConditionNode Rewrite(EvdeFen.Sql.SqlConditionNode condition)
        {
            EvdeFen.Sql.SqlCondition logical;
            EvdeFen.Sql.SqlExpression left, right;
            EvdeFen.Sql.SqlConditionNot negation;
            EvdeFen.Sql.SqlExpression inner;
            EvdeFen.Sql.SqlValue trueValue;
            EvdeFen.Sql.SqlConditionNode result = condition;
            if (condition is EvdeFen.Sql.SqlCondition)
            {
                logical = (EvdeFen.Sql.SqlCondition)condition;
                left = logical.GetLeft();
                // A side that is already a condition node is rewritten recursively. Any other
                // expression, such as a boolean column flag, becomes flag IS true with the PREDICT
                // TRUE custom operator.
                if (left is EvdeFen.Sql.SqlConditionNode)
                {
                    left = this.Rewrite((EvdeFen.Sql.SqlConditionNode)left);
                }
                else 
                {
                    left = new EvdeFen.Sql.SqlCriteria(left, EvdeFen.Sql.ComparisonType.IS, "PREDICT TRUE", (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetTrueValueInstance()));
                }
                right = logical.GetRight();
                if (right is EvdeFen.Sql.SqlConditionNode)
                {
                    right = this.Rewrite((EvdeFen.Sql.SqlConditionNode)right);
                }
                else 
                {
                    right = new EvdeFen.Sql.SqlCriteria(right, EvdeFen.Sql.ComparisonType.IS, "PREDICT TRUE", (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetTrueValueInstance()));
                }
                // Comparison is by reference. A side that was not a node always changes, so a
                // condition is kept as is only when both sides are nodes that came back unchanged.
                if (left != logical.GetLeft() || right != logical.GetRight())
                {
                    result = new EvdeFen.Sql.SqlCondition(left, logical.GetLogicOp(), right);
                }
            }
            else if (condition is EvdeFen.Sql.SqlConditionNot)
            {
                negation = (EvdeFen.Sql.SqlConditionNot)condition;
                inner = negation.GetCondition();
                // The inner condition of NOT is wrapped when it is a bare expression; a NOT
                // around a condition node has that node rewritten in turn.
                if (!(inner is EvdeFen.Sql.SqlConditionNode))
                {
                    // Here the compared value is a new BOOLEAN SqlValue made from the text TRUE.
                    trueValue = new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.BOOLEAN, "TRUE");
                    result = new EvdeFen.Sql.SqlConditionNot(new EvdeFen.Sql.SqlCriteria(inner, EvdeFen.Sql.ComparisonType.IS, "PREDICT TRUE", (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(trueValue)));
                }
                else
                {
                    EvdeFen.Sql.SqlConditionNode rewrittenInner = this.Rewrite((EvdeFen.Sql.SqlConditionNode)inner);
                    // A new NOT is built only when the inner rewrite returned a different object.
                    if (rewrittenInner != inner)
                    {
                        result = new EvdeFen.Sql.SqlConditionNot(rewrittenInner);
                    }
                }
            }
            else 
            {
                result = base.Rewrite(condition);
            }
            return result;
        }

    }

}
