/*
 * Rewrites a criterion whose left side is a SEARCH formula column with more than one parameter
 * into a criterion on a TEXT formula column, keeping the operator, custom operator and right side.
 * Every other criterion goes to the base rewriter. The value used is the last parameter, evaluated
 * once.
 */
using EvdeFen;
using EvdeFen.Sql;
using MongoDbProvider;

namespace MongoDbProvider {
internal sealed class SearchFormulaRewriter : ConditionRewriter {
		private SqlValueExpression searchValue = null;

		protected internal override SqlConditionNode CreateConditionNode(SqlCriteria a) {
			SqlExpression b = a.GetLeft();
			bool o = !(b is SqlFormulaColumn);
			SqlConditionNode result;
			if (o)
			{
				result = base.CreateConditionNode(a);
			}
			else
			{
				SqlFormulaColumn c = (SqlFormulaColumn)b;
				o = !StringUtil.eq("SEARCH", c.GetColumnName());
				if (o)
				{
					result = base.CreateConditionNode(a);
				}
				else
				{
					o = (c.GetParameters().Size() <= 1);
					if (o)
					{
						result = base.CreateConditionNode(a);
					}
					else
					{
						int num = c.GetParameters().Size();
						SqlExpression value = c.GetParameters().Get(num - 1);
						// The first SEARCH criterion creates the shared value and the TEXT
						// criterion. Each later one on this instance appends a space and its own
						// value and returns null, so SEARCH(a, 'red') followed by SEARCH(b,
						// 'blue') leaves a single TEXT('red blue').
						o = (this.searchValue != null);
						if (o)
						{
							SqlValue value2 = value.Evaluate();
							SqlValue value3 = this.searchValue.Evaluate();
							SqlValue value4 = new SqlValue(SqlValueType.STRING, value3.GetValueAsString("") + " " + value2.GetValueAsString(""));
							this.searchValue.UpdateValue(value4);
							result = null;
						}
						else
						{
							this.searchValue = new SqlValueExpression(value.Evaluate());
							SqlCollection<SqlExpression> sqlCollection = new SqlCollection<SqlExpression>();
							sqlCollection.Add(this.searchValue);
							SqlFormulaColumn left = new SqlFormulaColumn("TEXT", sqlCollection);
							result = new SqlCriteria(left, a.GetOperator(), a.GetCustomOp(), a.GetRight());
						}
					}
				}
			}
			return result;
		}
	}
}
