/*
 * Normalizes a query tree in three ways. Arithmetic operations become EXPR formula columns, IF
 * formulas become CASE, and a NEGATE inside a non-COUNT aggregate is moved outside it. As a
 * SqlModifier it visits conditions, tables, columns and plain expressions. Each visit first asks
 * ContainsOperation or ConditionContainsOperation whether an operation is present and, if so,
 * hands that part to a fresh OperationToFormulaRewriter instead of the base visit. Subqueries in
 * table references are run through a separate FormulaNormalizer, and a table is rebuilt only when
 * one of its parts changed.
 */
using EvdeFen.Sql;
using Microsoft.VisualBasic;

namespace SqlFunctions
{
    internal sealed class FormulaNormalizer : EvdeFen.Sql.SqlModifier
    {
        /// <summary>
        /// Looks for an operation anywhere under an expression. Operation columns and operation
        /// expressions count directly. Formula columns are searched through their non-null
        /// parameters, stopping at the first hit. Condition nodes are handed to
        /// ConditionContainsOperation. Every other kind of expression yields false.
        /// </summary>
        private static bool ContainsOperation(EvdeFen.Sql.SqlExpression expression)
        {
            bool found = false;
            EvdeFen.Sql.SqlFormulaColumn formula;
            EvdeFen.Sql.SqlExpression parameter;
            if (expression is EvdeFen.Sql.SqlOperationColumn)
            {
                found = true;
            }
            else if (expression is EvdeFen.Sql.SqlOperationExpression)
            {
                found = true;
            }
            else if (expression is EvdeFen.Sql.SqlFormulaColumn)
            {
                formula = (EvdeFen.Sql.SqlFormulaColumn)expression;
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlExpression> enumerator = formula.GetParameters().GetEnumerator();
                try 
                {
                    for (; enumerator.MoveNext(); )
                    {
                        parameter = enumerator.Current;
                        if (parameter == null)
                        {
                            continue;
                        }
                        found = ContainsOperation(parameter);
                        if (found)
                        {
                            break;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
            }
            else if (expression is EvdeFen.Sql.SqlConditionNode)
            {
                found = ConditionContainsOperation((EvdeFen.Sql.SqlConditionNode)expression);
            }
            return found;
        }

        /// <summary>
        /// Criteria are searched on both sides. A SqlCondition is searched only on sides that are
        /// themselves condition nodes, and the right side is skipped once the left matched. Any
        /// other node type, such as a NOT, yields false.
        /// </summary>
        private static bool ConditionContainsOperation(EvdeFen.Sql.SqlConditionNode condition)
        {
            bool found = false;
            EvdeFen.Sql.SqlCriteria criteria;
            EvdeFen.Sql.SqlCondition logical;
            if (condition is EvdeFen.Sql.SqlCriteria)
            {
                criteria = (EvdeFen.Sql.SqlCriteria)condition;
                if (ContainsOperation(criteria.GetLeft()) || ContainsOperation(criteria.GetRight()))
                {
                    found = true;
                }
            }
            else if (condition is EvdeFen.Sql.SqlCondition)
            {
                logical = (EvdeFen.Sql.SqlCondition)condition;
                if (logical.GetLeft() is EvdeFen.Sql.SqlConditionNode)
                {
                    found = ConditionContainsOperation((EvdeFen.Sql.SqlConditionNode)logical.GetLeft());
                }
                if (!found && logical.GetRight() is EvdeFen.Sql.SqlConditionNode)
                {
                    found = ConditionContainsOperation((EvdeFen.Sql.SqlConditionNode)logical.GetRight());
                }
            }
            return found;
        }

        /// <summary>
        /// Builds a new condition in which each side holding an operation is replaced by the output
        /// of its own OperationToFormulaRewriter, while other sides are reused. Node types other
        /// than SqlCriteria and SqlCondition are returned unchanged.
        /// </summary>
        private static EvdeFen.Sql.SqlConditionNode ConvertOperations(EvdeFen.Sql.SqlConditionNode condition)
        {
            EvdeFen.Sql.SqlConditionNode result = condition;
            EvdeFen.Sql.SqlCriteria criteria;
            EvdeFen.Sql.SqlCondition logical;
            EvdeFen.Sql.SqlExpression left, right;
            OperationToFormulaRewriter converter;
            if (condition is EvdeFen.Sql.SqlCriteria)
            {
                criteria = (EvdeFen.Sql.SqlCriteria)condition;
                left = criteria.GetLeft();
                if (ContainsOperation(left))
                {
                    converter = new OperationToFormulaRewriter();
                    converter.Apply(left);
                    left = converter.GetOutput();
                }
                right = criteria.GetRight();
                if (ContainsOperation(right))
                {
                    converter = new OperationToFormulaRewriter();
                    converter.Apply(right);
                    right = converter.GetOutput();
                }
                // A new SqlCriteria is built even when only one side changed, keeping the
                // operator, custom operator and escape of the original.
                result = new EvdeFen.Sql.SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right, criteria.GetEscape());
            }
            else if (condition is EvdeFen.Sql.SqlCondition)
            {
                logical = (EvdeFen.Sql.SqlCondition)condition;
                left = logical.GetLeft();
                // Only condition-node sides are descended; a side of a SqlCondition that is not a
                // node is carried over untouched.
                if (left is EvdeFen.Sql.SqlConditionNode && ConditionContainsOperation((EvdeFen.Sql.SqlConditionNode)left))
                {
                    left = ConvertOperations((EvdeFen.Sql.SqlConditionNode)left);
                }
                right = logical.GetRight();
                if (right is EvdeFen.Sql.SqlConditionNode && ConditionContainsOperation((EvdeFen.Sql.SqlConditionNode)right))
                {
                    right = ConvertOperations((EvdeFen.Sql.SqlConditionNode)right);
                }
                result = new EvdeFen.Sql.SqlCondition(left, logical.GetLogicOp(), right);
            }
            return result;
        }

        protected override EvdeFen.Sql.SqlConditionNode Visit(EvdeFen.Sql.SqlConditionNode condition)
        {
            EvdeFen.Sql.SqlConditionNode result;
            // When an operation is found, the converted node is returned without the base visit,
            // so nothing else inside that condition is visited in this pass.
            if (FormulaNormalizer.ConditionContainsOperation(condition))
            {
                result = FormulaNormalizer.ConvertOperations(condition);
            }
            else 
            {
                result = base.Visit(condition);
            }
            return result;
        }

        protected override EvdeFen.Sql.SqlTable Visit(EvdeFen.Sql.SqlTable table)
        {
            EvdeFen.Sql.SqlQueryStatement query = table.GetQuery();
            EvdeFen.Sql.SqlTable nestedJoin = table.GetNestedJoin();
            EvdeFen.Sql.SqlJoin join = table.GetJoin();
            bool changed = false;
            EvdeFen.Sql.SqlModifier subQueryModifier;
            EvdeFen.Sql.SqlTable visitedNested, visitedJoinTable;
            EvdeFen.Sql.SqlConditionNode visitedCondition;
            EvdeFen.Sql.SqlTable result;
            // A subquery gets its own normalizer, run through a new SqlParser. The query reference
            // stays the same, and the value returned by Modify alone decides whether it counts as
            // a change.
            if (query != null)
            {
                subQueryModifier = new FormulaNormalizer();
                changed = subQueryModifier.Modify(new EvdeFen.Sql.SqlParser(query));
            }
            if (nestedJoin != null)
            {
                visitedNested = this.Visit(nestedJoin);
                // Changes are detected by reference: a visit that returns the same object means
                // nothing changed.
                if (visitedNested != nestedJoin)
                {
                    nestedJoin = visitedNested;
                    changed = true;
                }
            }
            if (join != null)
            {
                // Both the joined table and the join condition are visited. The join is rebuilt,
                // with the same type, each flag and outer flag, only if either part came back as a
                // different object.
                visitedJoinTable = this.Visit(join.GetTable());
                visitedCondition = this.Visit(join.GetCondition());
                if (visitedJoinTable != join.GetTable() || visitedCondition != join.GetCondition())
                {
                    join = new EvdeFen.Sql.SqlJoin(join.GetJoinType(), visitedJoinTable, visitedCondition, join.IsEach(), join.HasOuter());
                    changed = true;
                }
            }
            // A changed table is rebuilt with catalog, schema, name, alias, table-valued function
            // and cross apply copied from the original.
            if (changed)
            {
                table = new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join, nestedJoin, query, table.GetTableValueFunction(), table.GetCrossApply());
            }
            result = table;
            return result;
        }

        protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column)
        {
            OperationToFormulaRewriter converter;
            EvdeFen.Sql.SqlFormulaColumn ifFormula, caseFormula, aggregate;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> caseParameters;
            EvdeFen.Sql.SqlExpression parameter;
            EvdeFen.Sql.SqlColumn result;
            // The operation check comes first, so an IF or an aggregate that holds an operation
            // anywhere is converted to EXPR form instead of reaching the later branches.
            if (FormulaNormalizer.ContainsOperation(column))
            {
                converter = new OperationToFormulaRewriter();
                converter.Apply(column);
                result = (EvdeFen.Sql.SqlColumn)converter.GetOutput();
            }
            else if (column is EvdeFen.Sql.SqlFormulaColumn && Utilities.EqualsIgnoreCase("IF", column.GetColumnName()))
            {
                ifFormula = (EvdeFen.Sql.SqlFormulaColumn)column;
                caseParameters = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
                caseParameters.Add((EvdeFen.Sql.SqlExpression)null);
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlExpression> enumerator = ifFormula.GetParameters().GetEnumerator();
                try 
                {
                    for (; enumerator.MoveNext(); )
                    {
                        parameter = enumerator.Current;
                        caseParameters.Add(parameter);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
                caseFormula = new EvdeFen.Sql.SqlFormulaColumn("CASE", ifFormula.GetAlias(), caseParameters);
                result = caseFormula;
            }
            else if (SqlJoinSimplifier.IsAggregateExpression(column))
            {
                // The cast relies on SqlJoinSimplifier.IsAggregateExpression accepting only
                // SqlFormulaColumn values.
                aggregate = (EvdeFen.Sql.SqlFormulaColumn)column;
                if (1 == aggregate.GetParameters().Size() && aggregate.GetParameters().Get(0) is EvdeFen.Sql.SqlFormulaColumn)
                {
                    EvdeFen.Sql.SqlFormulaColumn negate = (EvdeFen.Sql.SqlFormulaColumn)aggregate.GetParameters().Get(0);
                    // Moves a NEGATE out of an aggregate using min(-x) = -max(x) and max(-x) =
                    // -min(x); for other aggregates, SUM(NEGATE(x)) becomes NEGATE(SUM(x)). COUNT
                    // is left alone, because negating a count changes its value.
                    if (Utilities.EqualsIgnoreCase("NEGATE", negate.GetColumnName()) && !Utilities.EqualsIgnoreCase("COUNT", aggregate.GetColumnName()))
                    {
                        // Only the first parameter of NEGATE is taken as its operand.
                        EvdeFen.Sql.SqlExpression operand = negate.GetParameters().Get(0);
                        if (Utilities.EqualsIgnoreCase("MIN", aggregate.GetColumnName()))
                        {
                            // The new MAX column is built over the aggregate's existing parameter
                            // collection, whose first slot is then overwritten with the operand.
                            // The MAX branch below does the same with MIN.
                            aggregate = new EvdeFen.Sql.SqlFormulaColumn("MAX", aggregate.GetAlias(), aggregate.GetParameters());
                            aggregate.GetParameters().Set(0, operand);
                        }
                        else if (Utilities.EqualsIgnoreCase("MAX", aggregate.GetColumnName()))
                        {
                            aggregate = new EvdeFen.Sql.SqlFormulaColumn("MIN", aggregate.GetAlias(), aggregate.GetParameters());
                            aggregate.GetParameters().Set(0, operand);
                        }
                        else 
                        {
                            // Any other aggregate keeps its name, and its first parameter is
                            // replaced in place by the operand.
                            aggregate.GetParameters().Set(0, operand);
                        }
                        // The NEGATE's parameter collection now holds the aggregate, and a new
                        // NEGATE column over it takes the aggregate's alias. As a result, the
                        // outer column still answers to the original alias.
                        negate.GetParameters().Set(0, aggregate);
                        negate = new EvdeFen.Sql.SqlFormulaColumn("NEGATE", aggregate.GetAlias(), negate.GetParameters());
                        result = negate;
                    }
                    else
                    {
                        // An aggregate over some other single formula, or COUNT over NEGATE, goes
                        // to the base visit. An aggregate with any other parameter shape is
                        // returned as is.
                        result = base.Visit(column);
                    }
                }
                else
                {
                    result = column;
                }
            }
            else 
            {
                // All other columns are returned without the base visit.
                result = column;
            }
            return result;
        }

        protected override EvdeFen.Sql.SqlExpression Visit(EvdeFen.Sql.SqlExpression expression)
        {
            OperationToFormulaRewriter converter;
            EvdeFen.Sql.SqlExpression result;
            // Applies the same operation test as for columns to expressions reached outside the
            // column and condition visits.
            if (FormulaNormalizer.ContainsOperation(expression))
            {
                converter = new OperationToFormulaRewriter();
                converter.Apply(expression);
                result = converter.GetOutput();
            }
            else 
            {
                result = base.Visit(expression);
            }
            return result;
        }

    }

}
