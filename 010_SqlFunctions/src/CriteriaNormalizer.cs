/*
 * Rewrites condition trees so that a comparison with a value on the left and a column on the right
 * is turned around to put the column first. Visit hands every condition node to Normalize, which
 * recurses through logical conditions.
 */
using EvdeFen.Sql;
namespace SqlFunctions {
internal sealed class CriteriaNormalizer:SqlModifier{protected override SqlConditionNode Visit(SqlConditionNode node){SqlConditionNode result=Normalize(node);return result;}
/// <summary>
/// A logical condition is always rebuilt, even when nothing below it changed. Swapping sides
/// mirrors the operator: 5 &lt; x becomes x &gt; 5 and 5 &gt;= x becomes x &lt;= 5, while equal and
/// not-equal keep theirs. Operators not listed, and every other node type, pass through unchanged.
/// </summary>
private static SqlConditionNode Normalize(SqlConditionNode node){SqlConditionNode result=node;if(node is SqlCondition){SqlCondition condition=(SqlCondition)node;SqlExpression left=condition.GetLeft();SqlExpression right=condition.GetRight();if(left is SqlConditionNode){left=Normalize((SqlConditionNode)left);}if(right is SqlConditionNode){right=Normalize((SqlConditionNode)right);}result=new SqlCondition(left,condition.GetLogicOp(),right);}else if(node is SqlCriteria){SqlCriteria criteria=(SqlCriteria)node;if(criteria.GetRight()is SqlGeneralColumn&&criteria.GetLeft()is SqlValueExpression){switch(criteria.GetOperator()){case ComparisonType.EQUAL:result=new SqlCriteria(criteria.GetRight(),ComparisonType.EQUAL,criteria.GetLeft());break;case ComparisonType.BIGGER_EQUAL:
result=new SqlCriteria(criteria.GetRight(),ComparisonType.SMALLER_EQUAL,criteria.GetLeft());break;case ComparisonType.BIGGER:
result=new SqlCriteria(criteria.GetRight(),ComparisonType.SMALLER,criteria.GetLeft());break;case ComparisonType.SMALLER_EQUAL:
result=new SqlCriteria(criteria.GetRight(),ComparisonType.BIGGER_EQUAL,criteria.GetLeft());break;case ComparisonType.SMALLER:
result=new SqlCriteria(criteria.GetRight(),ComparisonType.BIGGER,criteria.GetLeft());break;case ComparisonType.NOT_EQUAL:
result=new SqlCriteria(criteria.GetRight(),ComparisonType.NOT_EQUAL,criteria.GetLeft());break;}}}return result;}}
}
