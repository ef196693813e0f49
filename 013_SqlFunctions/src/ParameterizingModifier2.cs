/*
 * Rewrites literal values in a statement's criteria and column list into numbered parameters. Each
 * literal becomes a parameter whose name is "@" plus the next position in the statement's
 * parameter list. The parameter carries the literal's evaluated value and is added to that list.
 * Expression lists and general columns are searched item by item, and IS / IS NOT comparisons are
 * left as written.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class ParameterizingModifier2 : SqlModifier
    {
        protected override SqlExpression Visit(SqlExpression expression)
        {
            if (this._clause == SqlModifier.CLAUSE_TYPE.CRITERIA || this._clause == SqlModifier.CLAUSE_TYPE.COLUMNS)
            {
                if (expression is SqlValueExpression)
                {
                    SqlValueExpression value = (SqlValueExpression)expression;
                    if (!value.IsParameter())
                    {
                        // The name follows the list size: with two parameters already present, the
                        // next literal becomes "@3".
                        string name = "@" + (this._statement.GetParameterList().Size() + 1);
                        SqlValueExpression parameter = new SqlValueExpression(name, value.Evaluate());
                        this._statement.GetParameterList().Add(parameter);
                        return parameter;
                    }
                }
                else if (expression is SqlExpressionList)
                {
                    SqlExpression[] items = ((SqlExpressionList)expression).GetExprList();
                    for (int index = 0; index < items.Length; index++)
                    {
                        SqlExpression item = items[index];
                        // Items are replaced inside the array returned by GetExprList, and the
                        // same list object is returned.
                        items[index] = this.Visit(item);
                    }
                    return expression;
                }
            }
            return base.Visit(expression);
        }

        protected override SqlColumn Visit(SqlColumn column)
        {
            if (this._clause == SqlModifier.CLAUSE_TYPE.COLUMNS && column is SqlGeneralColumn)
            {
                SqlGeneralColumn general = (SqlGeneralColumn)column;
                if (general.GetValueExpr() != null)
                {
                    SqlExpression visited = this.Visit(general.GetValueExpr());
                    // A new column is built only when the visit returned a different expression
                    // object; otherwise the base visitor handles the column.
                    if (visited != general.GetValueExpr())
                    {
                        return new SqlGeneralColumn(general.GetColumnName(), visited);
                    }
                }
            }
            return base.Visit(column);
        }

        protected override SqlConditionNode Visit(SqlConditionNode node)
        {
            if (node is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)node;
                // IS and IS NOT comparisons are returned without visiting their operands, so
                // nothing inside them becomes a parameter.
                if (ComparisonType.IS == criteria.GetOperator() || ComparisonType.IS_NOT == criteria.GetOperator())
                {
                    return node;
                }
            }
            return base.Visit(node);
        }
    }
}
