/*
 * Rewrites literal values in a statement's column list and criteria into numbered parameters. Each
 * literal's value is appended to the statement's parameter list. Expression lists are rewritten
 * element by element in place. A general column is rebuilt only when its value expression actually
 * changed. IS and IS NOT criteria are returned as written.
 */
using EvdeFen.Sql;
using System;

namespace MongoDbProvider
{
    sealed class ParameterizingModifier : SqlModifier
    {

        /**
         * Replace expression in the CRITERIA or COLUMNS clause into parameters.
         *
         * @param expr  expression to replace.
         * @return modified expression.
         */
        override protected SqlExpression Visit(SqlExpression expr)
        {
            // Only CRITERIA and COLUMNS are rewritten. In any other clause, and for values that
            // are already parameters, the expression goes to base.Visit.
            if (_clause == CLAUSE_TYPE.CRITERIA || _clause == CLAUSE_TYPE.COLUMNS)
            {
                if (expr is SqlValueExpression)
                {
                    SqlValueExpression valExpr = (SqlValueExpression)expr;

                    if (!valExpr.IsParameter())
                    {
                        // Keys number from the current list size plus one. With two parameters
                        // already present, the next literal becomes "@3", so visit order decides
                        // the numbering.
                        String key = "@" + (_statement.GetParameterList().Size() + 1);

                        SqlValueExpression paramExpr = new SqlValueExpression(key, valExpr.Evaluate());
                        _statement.GetParameterList().Add(paramExpr);
                        return paramExpr;
                    }
                }
                else if (expr is SqlExpressionList)
                {
                    SqlExpression[] exprs = ((SqlExpressionList)expr).GetExprList();

                    for (int idx = 0; idx < exprs.Length; idx++)
                    {
                        SqlExpression newExpr = exprs[idx];
                        // Each element is replaced inside the same array, and the original list
                        // object is returned.
                        exprs[idx] = Visit(newExpr);
                    }
                    return expr;
                }
            }

            return base.Visit(expr);
        }

        override protected SqlColumn Visit(SqlColumn column)
        {
            if (_clause == CLAUSE_TYPE.COLUMNS)
            {
                if (column is SqlGeneralColumn)
                {
                    SqlGeneralColumn generalColumn = (SqlGeneralColumn)column;

                    if (generalColumn.GetValueExpr() != null)
                    {
                        SqlExpression expr = Visit(generalColumn.GetValueExpr());

                        // This is a reference comparison: a new column is built only when Visit
                        // returned a different object, otherwise base.Visit handles the column.
                        if (expr != generalColumn.GetValueExpr())
                        {
                            return new SqlGeneralColumn(generalColumn.GetColumnName(), expr);
                        }
                    }
                }
            }
            return base.Visit(column);
        }

        override protected SqlConditionNode Visit(SqlConditionNode node)
        {
            if (node is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)node;

                // The node is returned without calling base.Visit, so no part of an IS or IS NOT
                // criterion is visited or parameterized.
                if (ComparisonType.IS == criteria.GetOperator() || ComparisonType.IS_NOT == criteria.GetOperator())
                {
                    return node;
                }
            }
            return base.Visit(node);
        }
    }
}
