/*
 * Turns binary operation expressions into EXPR formula columns. The first parameter is the
 * operator as a string value, and the next two are the rewritten operands, so nested operations
 * become nested EXPR formulas. Operation columns, and EXPR formulas that wrap a single operation,
 * are unpacked into the same shape while keeping alias and OVER clause.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class OperationToFormulaRewriter : SqlExpressionRewriter
    {
        protected internal override EvdeFen.Sql.SqlExpression Rewrite(EvdeFen.Sql.SqlExpression expression)
        {
            EvdeFen.Sql.SqlOperationExpression operation;
            EvdeFen.Sql.SqlExpression left, right;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters;
            EvdeFen.Sql.SqlFormulaColumn formula;
            EvdeFen.Sql.SqlExpression result;
            if (expression is EvdeFen.Sql.SqlOperationExpression)
            {
                operation = (EvdeFen.Sql.SqlOperationExpression)expression;
                left = operation.GetLeft();
                right = operation.GetRight();
                parameters = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
                parameters.Add((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, operation.GetOperatorAsString()));
                // Operands go through this same override. So (a + b) * c becomes an EXPR for the
                // multiplication whose second parameter is the EXPR for a + b and whose third is
                // c.
                parameters.Add(this.Rewrite(left));
                parameters.Add(this.Rewrite(right));
                formula = new EvdeFen.Sql.SqlFormulaColumn("EXPR", parameters);
                result = formula;
            }
            else 
            {
                result = base.Rewrite(expression);
            }
            return result;
        }

        protected internal override EvdeFen.Sql.SqlColumn Rewrite(EvdeFen.Sql.SqlOperationColumn column)
        {
            // The cast assumes an operation column wraps a SqlOperationExpression. The formula
            // built from it is rebuilt to carry the column's alias when it has one.
            EvdeFen.Sql.SqlOperationExpression operation = (EvdeFen.Sql.SqlOperationExpression)column.GetExpr();
            EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn)this.Rewrite((EvdeFen.Sql.SqlExpression)operation);
            EvdeFen.Sql.SqlColumn result;
            if (column.HasAlias())
            {
                result = new EvdeFen.Sql.SqlFormulaColumn(formula.GetColumnName(), column.GetAlias(), formula.GetParameters(), formula.GetOverClause());
            }
            else 
            {
                result = new EvdeFen.Sql.SqlFormulaColumn(formula.GetColumnName(), formula.GetParameters(), formula.GetOverClause());
            }
            return result;
        }

        protected internal override EvdeFen.Sql.SqlColumn Rewrite(EvdeFen.Sql.SqlFormulaColumn formula)
        {
            EvdeFen.Sql.SqlFormulaColumn converted;
            EvdeFen.Sql.SqlColumn result;
            // Only an EXPR with exactly one parameter that is an operation is unpacked into
            // operator string and two operands. Other formulas go through the base rewrite, which
            // rewrites each parameter.
            if (Utilities.EqualsIgnoreCase("EXPR", formula.GetColumnName())
                && formula.GetParameters().Size() == 1 && formula.GetParameters().Get(0) is EvdeFen.Sql.SqlOperationExpression)
            {
                converted = (EvdeFen.Sql.SqlFormulaColumn)this.Rewrite(formula.GetParameters().Get(0));
                result = new EvdeFen.Sql.SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), converted.GetParameters(), formula.GetOverClause());
            }
            else
            {
                result = base.Rewrite(formula);
            }
            return result;
        }

    }

}
