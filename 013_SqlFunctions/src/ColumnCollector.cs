/*
 * Walks a condition tree depth-first and gathers the plain column references (SqlGeneralColumn)
 * found anywhere inside it. The walk descends through expressions, subqueries, unions, joins and
 * formula parameters. Five recursive helpers share one list, which CollectColumns creates and
 * returns. Columns are added in visiting order, and the code itself makes no check for an earlier
 * occurrence. Null inputs to the column, expression, condition and query helpers add nothing,
 * because each type test fails on null.
 */
using EvdeFen.Sql;
using Generic = System.Collections.Generic;

namespace SqlFunctions {
    sealed class ColumnCollector {
        public static ItemList<SqlColumn> CollectColumns(SqlConditionNode condition) {
            ItemList<SqlColumn> columns = new ItemList<SqlColumn>();
            CollectFromCondition(columns, condition);
            return columns;
        }

        private static void CollectFromColumn(ItemList<SqlColumn> columns, SqlColumn column) {
            // A formula column adds the columns in its parameters, not itself. Subquery and
            // operation columns walk their expression. Only general columns are added as leaves,
            // and any other column kind contributes nothing.
            if (column is SqlFormulaColumn) {
                foreach (SqlExpression expr in ((SqlFormulaColumn)column).GetParameters()) {
                    CollectFromExpression(columns, expr);
                }
            } else if (column is SqlSubQueryColumn || column is SqlOperationColumn) {
                CollectFromExpression(columns, column.GetExpr());
            } else if (column is SqlGeneralColumn) {
                columns.Add(column);
            }
        }

        /// <summary>
        /// The table's own query is walked first. The join condition, the joined table and the
        /// table-valued function are visited only when a join exists, and the joined table recurses
        /// down the join chain. A null table would fail on the first call.
        /// </summary>
        private static void CollectFromTable(ItemList<SqlColumn> columns, SqlTable table) {
            CollectFromQuery(columns, table.GetQuery());
            SqlJoin join = table.GetJoin();
            if (join != null) {
                CollectFromCondition(columns, join.GetCondition());
                CollectFromTable(columns, join.GetTable());
                CollectFromColumn(columns, table.GetTableValueFunction());
            }
        }

        private static void CollectFromQuery(ItemList<SqlColumn> columns, SqlQueryStatement query) {
            // A union recurses into both sides, so a nested union collects from every select it
            // contains.
            if (query is SqlSelectUnionStatement) {
                SqlSelectUnionStatement select = (SqlSelectUnionStatement)query;
                CollectFromQuery(columns, select.GetLeft());
                CollectFromQuery(columns, select.GetRight());
            } else if (query is SqlSelectStatement) {
                SqlSelectStatement select = (SqlSelectStatement)query;

                // column
                foreach (SqlColumn column in select.GetColumns()) {
                    // A select is walked as columns, then criteria, then tables, and that order
                    // fixes the order of the output list.
                    CollectFromColumn(columns, column);
                }

                // criteria
                CollectFromCondition(columns, select.GetCriteria());

                // table
                foreach (SqlTable table in select.GetTables()) {
                    CollectFromTable(columns, table);
                }
            }
        }

        private static void CollectFromExpression(ItemList<SqlColumn> columns, SqlExpression expr) {
            // SqlColumn is tested first, so a column always goes through CollectFromColumn. A
            // condition node that appears as an expression is passed to CollectFromCondition.
            if (expr is SqlColumn) {
                CollectFromColumn(columns, (SqlColumn)expr);
            } else if (expr is SqlSubQueryExpression) {
                CollectFromQuery(columns, ((SqlSubQueryExpression)expr).GetQuery());
            } else if (expr is SqlOperationExpression) {
                CollectFromExpression(columns, ((SqlOperationExpression)expr).GetLeft());
                CollectFromExpression(columns, ((SqlOperationExpression)expr).GetRight());
            } else if (expr is SqlConditionNode) {
                CollectFromCondition(columns, (SqlConditionNode)expr);
            } else if (expr is SqlExpressionList) {
                foreach (SqlExpression e in ((SqlExpressionList)expr).GetExprList()) {
                    CollectFromExpression(columns, e);
                }
            }
        }

        private static void CollectFromCondition(ItemList<SqlColumn> columns, SqlConditionNode condition) {
            if (condition is SqlCondition) {
                SqlCondition c = (SqlCondition)condition;
                CollectFromExpression(columns, c.GetLeft());
                CollectFromExpression(columns, c.GetRight());
            } else if (condition is SqlConditionNot) {
                SqlConditionNot c = (SqlConditionNot)condition;
                CollectFromExpression(columns, c.GetCondition());
            } else if (condition is SqlConditionExists) {
                SqlConditionExists c = (SqlConditionExists)condition;
                CollectFromQuery(columns, c.GetSubQuery());
            } else if (condition is SqlConditionInSelect) {
                SqlConditionInSelect c = (SqlConditionInSelect)condition;
                CollectFromExpression(columns, c.GetLeft());
                // The right side of an IN-select is cast to SqlSubQueryExpression. When it is
                // null, only the left side is collected.
                SqlExpression expr = c.GetRight();
                if (expr != null) {
                    CollectFromQuery(columns, ((SqlSubQueryExpression)expr).GetQuery());
                }
            } else if (condition is SqlCriteria) {
                SqlCriteria c = (SqlCriteria)condition;
                if (c.GetLeft() != null) {
                    CollectFromExpression(columns, c.GetLeft());
                    // With the custom operator "PREDICT TRUE" (compared ignoring case), the right
                    // operand is skipped and only the left contributes.
                    if (!Utilities.EqualsIgnoreCase("PREDICT TRUE", c.GetCustomOp())) {
                        CollectFromExpression(columns, c.GetRight());
                    }
                }
                // The escape expression is walked even when the left operand is null.
                CollectFromExpression(columns, c.GetEscape());
            }
        }
    }
}
