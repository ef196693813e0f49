/*
 * Base for tree rewriters over SQL expressions: Apply stores the input, runs Rewrite on it and
 * keeps the result for GetOutput. The Rewrite overloads dispatch by runtime type, first from
 * expression to column or condition node, then from column to its concrete kind. Subclasses
 * override the overloads they need. Parts are rebuilt only when a child comes back as a different
 * object, so reference equality with the input tells callers whether anything changed. Mode
 * records whether the walk began at a column or a condition and marks when it is inside formula
 * parameters.
 */
using EvdeFen.Sql;
using Microsoft.VisualBasic;

namespace SqlFunctions
{
    internal abstract partial class SqlExpressionRewriter
    {
        /// <summary>
        /// The expression last passed to Apply; the private output field holds its rewrite.
        /// </summary>
        protected internal EvdeFen.Sql.SqlExpression Input;
        /// <summary>
        /// Set once from None to Column or Condition by the first typed expression seen. It is
        /// switched to FormulaParameter while formula parameters are being rewritten.
        /// </summary>
        protected internal SqlExpressionRewriter.RewriteMode Mode;
        private EvdeFen.Sql.SqlExpression output;

        protected internal SqlExpressionRewriter()
        {
            this.Mode = SqlExpressionRewriter.RewriteMode.None;
        }

        /// <summary>
        /// Apply must run before GetOutput, since the output field stays null until then. It
        /// returns true when the rewrite produced a different object. With the base formula
        /// rewrite, any formula column input reports true, because that rewrite always builds a new
        /// column.
        /// </summary>
        protected internal bool Apply(EvdeFen.Sql.SqlExpression expression)
        {
            this.Input = expression;
            this.output = this.Rewrite(this.Input);
            bool changed = this.output != this.Input;
            return changed;
        }

        protected internal EvdeFen.Sql.SqlExpression GetOutput()
        {
            EvdeFen.Sql.SqlExpression result = this.output;
            return result;
        }

        protected internal virtual EvdeFen.Sql.SqlExpression Rewrite(EvdeFen.Sql.SqlExpression expression)
        {
            EvdeFen.Sql.SqlExpression rewritten = expression, result;
            // Only columns and condition nodes are rewritten. Any other expression, such as a
            // value or a bare operation expression, comes back as the same object, and a null
            // input returns null.
            if (expression is EvdeFen.Sql.SqlColumn)
            {
                // Mode is taken from the first such node only, because later calls find it no
                // longer None.
                if (this.Mode == SqlExpressionRewriter.RewriteMode.None)
                {
                    this.Mode = SqlExpressionRewriter.RewriteMode.Column;
                }
                rewritten = this.Rewrite((EvdeFen.Sql.SqlColumn)expression);
            }
            else if (expression is EvdeFen.Sql.SqlConditionNode)
            {
                if (this.Mode == SqlExpressionRewriter.RewriteMode.None)
                {
                    this.Mode = SqlExpressionRewriter.RewriteMode.Condition;
                }
                rewritten = this.Rewrite((EvdeFen.Sql.SqlConditionNode)expression);
            }
            result = rewritten;
            return result;
        }

        protected internal virtual EvdeFen.Sql.SqlColumn Rewrite(EvdeFen.Sql.SqlColumn column)
        {
            EvdeFen.Sql.SqlColumn rewritten = column, result;
            // Dispatches on the concrete column kind; a column of any other kind is returned
            // unchanged.
            if (column is EvdeFen.Sql.SqlGeneralColumn)
            {
                rewritten = this.Rewrite((EvdeFen.Sql.SqlGeneralColumn)column);
            }
            else if (column is EvdeFen.Sql.SqlFormulaColumn)
            {
                rewritten = this.Rewrite((EvdeFen.Sql.SqlFormulaColumn)column);
            }
            else if (column is EvdeFen.Sql.SqlOperationColumn)
            {
                rewritten = this.Rewrite((EvdeFen.Sql.SqlOperationColumn)column);
            }
            else if (column is EvdeFen.Sql.SqlConstantColumn)
            {
                rewritten = this.Rewrite((EvdeFen.Sql.SqlConstantColumn)column);
            }
            else if (column is EvdeFen.Sql.SqlSubQueryColumn)
            {
                rewritten = this.Rewrite((EvdeFen.Sql.SqlSubQueryColumn)column);
            }
            result = rewritten;
            return result;
        }

        protected internal virtual EvdeFen.Sql.SqlColumn Rewrite(EvdeFen.Sql.SqlGeneralColumn column)
        {
            EvdeFen.Sql.SqlColumn result = column;
            return result;
        }

        /// <summary>
        /// Rewrites each parameter in order while Mode says FormulaParameter, then restores the
        /// earlier mode, so nested formulas return to the enclosing formula's mode.
        /// </summary>
        protected internal virtual EvdeFen.Sql.SqlColumn Rewrite(EvdeFen.Sql.SqlFormulaColumn formula)
        {
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
            SqlExpressionRewriter.RewriteMode previousMode = this.Mode;
            this.Mode = SqlExpressionRewriter.RewriteMode.FormulaParameter;
            EvdeFen.Sql.SqlExpression parameter, rewrittenParameter;
            EvdeFen.Sql.SqlColumn rewritten, result;
            EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlExpression> enumerator = formula.GetParameters().GetEnumerator();
            try 
            {
                for (; enumerator.MoveNext(); )
                {
                    parameter = enumerator.Current;
                    rewrittenParameter = this.Rewrite(parameter);
                    parameters.Add(rewrittenParameter);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
            this.Mode = previousMode;
            // A new formula column with the original name and alias is always built here, even
            // when no parameter changed.
            rewritten = new EvdeFen.Sql.SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), parameters);
            result = rewritten;
            return result;
        }

        protected internal virtual EvdeFen.Sql.SqlColumn Rewrite(EvdeFen.Sql.SqlOperationColumn column)
        {
            // The cast assumes the column wraps a SqlOperationExpression. Both operands are
            // rewritten, and the column is rebuilt with its alias only when one of them changed.
            EvdeFen.Sql.SqlOperationExpression operation = (EvdeFen.Sql.SqlOperationExpression)column.GetExpr();
            EvdeFen.Sql.SqlOperationExpression rewrittenOperation = operation;
            EvdeFen.Sql.SqlExpression left = operation.GetLeft();
            EvdeFen.Sql.SqlExpression right = operation.GetRight();
            EvdeFen.Sql.SqlExpression newLeft = this.Rewrite(left);
            EvdeFen.Sql.SqlExpression newRight = this.Rewrite(right);
            EvdeFen.Sql.SqlColumn result;
            if (newLeft != left || newRight != right)
            {
                rewrittenOperation = new EvdeFen.Sql.SqlOperationExpression(operation.GetOperator(), newLeft, newRight);
            }
            if (rewrittenOperation != operation)
            {
                result = new EvdeFen.Sql.SqlOperationColumn(column.GetAlias(), rewrittenOperation);
            }
            else 
            {
                result = column;
            }
            return result;
        }

        protected internal virtual EvdeFen.Sql.SqlColumn Rewrite(EvdeFen.Sql.SqlSubQueryColumn column)
        {
            EvdeFen.Sql.SqlColumn result = column;
            return result;
        }

        protected internal virtual EvdeFen.Sql.SqlColumn Rewrite(EvdeFen.Sql.SqlConstantColumn column)
        {
            EvdeFen.Sql.SqlColumn result = column;
            return result;
        }

        /// <summary>
        /// Logical conditions and criteria have both sides rewritten through the general expression
        /// overload, so a side that is a condition node comes back through this method. NOT
        /// rewrites its inner part. Any other node type is returned unchanged.
        /// </summary>
        protected internal virtual EvdeFen.Sql.SqlConditionNode Rewrite(EvdeFen.Sql.SqlConditionNode condition)
        {
            EvdeFen.Sql.SqlCondition logical;
            EvdeFen.Sql.SqlExpression left, newLeft, right, newRight;
            EvdeFen.Sql.SqlCriteria criteria;
            EvdeFen.Sql.SqlConditionNot negation;
            EvdeFen.Sql.SqlExpression newInner;
            EvdeFen.Sql.SqlConditionNode result = condition;
            if (condition is EvdeFen.Sql.SqlCondition)
            {
                logical = (EvdeFen.Sql.SqlCondition)condition;
                left = logical.GetLeft();
                newLeft = this.Rewrite(left);
                right = logical.GetRight();
                newRight = this.Rewrite(right);
                if (newLeft != left || newRight != right)
                {
                    result = new EvdeFen.Sql.SqlCondition(newLeft, logical.GetLogicOp(), newRight);
                }
            }
            else if (condition is EvdeFen.Sql.SqlCriteria)
            {
                criteria = (EvdeFen.Sql.SqlCriteria)condition;
                left = criteria.GetLeft();
                newLeft = this.Rewrite(left);
                right = criteria.GetRight();
                newRight = this.Rewrite(right);
                if (newLeft != left || newRight != right)
                {
                    // The rebuilt criteria keeps the original operator, custom operator and
                    // escape.
                    result = new EvdeFen.Sql.SqlCriteria(newLeft, criteria.GetOperator(), criteria.GetCustomOp(), newRight, criteria.GetEscape());
                }
            }
            else if (condition is EvdeFen.Sql.SqlConditionNot)
            {
                negation = (EvdeFen.Sql.SqlConditionNot)condition;
                newInner = this.Rewrite(negation.GetCondition());
                if (newInner != negation.GetCondition())
                {
                    result = new EvdeFen.Sql.SqlConditionNot(newInner);
                }
            }
            return result;
        }

    }

}
