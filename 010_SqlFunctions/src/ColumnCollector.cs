/*
 * Walks a parsed SQL condition tree and gathers the general column references it reaches into one
 * list. Five mutually recursive helpers split the work by node kind: conditions, expressions,
 * columns, query statements and tables. Each helper hands its children to the matching helper.
 * Formula, subquery and operation columns are unpacked rather than added, so only SqlGeneralColumn
 * instances end up in the result. Node kinds that match no branch are skipped without error.
 */
namespace SqlFunctions
{
    internal sealed class ColumnCollector
    {
        /// <summary>
        /// A fresh list is created for each call and filled by the recursive walk.
        /// </summary>
        public static RecordList<EvdeFen.Sql.SqlColumn> Collect(EvdeFen.Sql.SqlConditionNode condition)
        {
            RecordList<EvdeFen.Sql.SqlColumn> columns = new RecordList<EvdeFen.Sql.SqlColumn>();
            CollectFromCondition(columns, condition);
            return columns;
        }

        /// <summary>
        /// Formula columns contribute through their parameters, and subquery and operation columns
        /// through their single expression. Only general columns are added themselves; any other
        /// column kind, including null, adds nothing.
        /// </summary>
        private static void CollectFromColumn(RecordList<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.SqlColumn column)
        {
            if (column is EvdeFen.Sql.SqlFormulaColumn)
            {
                foreach (EvdeFen.Sql.SqlExpression parameter in ((EvdeFen.Sql.SqlFormulaColumn)column).GetParameters())
                {
                    CollectFromExpression(columns, parameter);
                }
            }
            else if (column is EvdeFen.Sql.SqlSubQueryColumn || column is EvdeFen.Sql.SqlOperationColumn)
            {
                CollectFromExpression(columns, column.GetExpr());
            }
            else if (column is EvdeFen.Sql.SqlGeneralColumn)
            {
                columns.Add(column);
            }
        }

        /// <summary>
        /// Visits the table's own query. Only when the table has a join does it also visit the join
        /// condition, the joined table (recursing along a chain of joins) and the table-valued
        /// function column.
        /// </summary>
        private static void CollectFromTable(RecordList<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.SqlTable table)
        {
            CollectFromQuery(columns, table.GetQuery());
            EvdeFen.Sql.SqlJoin join = table.GetJoin();
            if (join != null)
            {
                CollectFromCondition(columns, join.GetCondition());
                CollectFromTable(columns, join.GetTable());
                // A null function column fails every type test in CollectFromColumn and adds
                // nothing.
                CollectFromColumn(columns, table.GetTableValueFunction());
            }
        }

        /// <summary>
        /// Unions are split into their left and right sides recursively. For a plain select the
        /// order is select list, then criteria, then tables. Any other statement type, or null,
        /// yields nothing.
        /// </summary>
        private static void CollectFromQuery(RecordList<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.SqlQueryStatement query)
        {
            if (query is EvdeFen.Sql.SqlSelectUnionStatement)
            {
                EvdeFen.Sql.SqlSelectUnionStatement union = (EvdeFen.Sql.SqlSelectUnionStatement)query;
                CollectFromQuery(columns, union.GetLeft());
                CollectFromQuery(columns, union.GetRight());
            }
            else if (query is EvdeFen.Sql.SqlSelectStatement)
            {
                EvdeFen.Sql.SqlSelectStatement select = (EvdeFen.Sql.SqlSelectStatement)query;
                foreach (EvdeFen.Sql.SqlColumn column in select.GetColumns())
                {
                    CollectFromColumn(columns, column);
                }
                CollectFromCondition(columns, select.GetCriteria());
                foreach (EvdeFen.Sql.SqlTable table in select.GetTables())
                {
                    CollectFromTable(columns, table);
                }
            }
        }

        /// <summary>
        /// The SqlColumn test comes first, so a column is handled as a column even if it also
        /// matches a later type. Expression lists are walked item by item. An unlisted kind or null
        /// is ignored.
        /// </summary>
        private static void CollectFromExpression(RecordList<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.SqlExpression expression)
        {
            if (expression is EvdeFen.Sql.SqlColumn)
            {
                CollectFromColumn(columns, (EvdeFen.Sql.SqlColumn)expression);
            }
            else if (expression is EvdeFen.Sql.SqlSubQueryExpression)
            {
                CollectFromQuery(columns, ((EvdeFen.Sql.SqlSubQueryExpression)expression).GetQuery());
            }
            else if (expression is EvdeFen.Sql.SqlOperationExpression)
            {
                EvdeFen.Sql.SqlOperationExpression operation = (EvdeFen.Sql.SqlOperationExpression)expression;
                CollectFromExpression(columns, operation.GetLeft());
                CollectFromExpression(columns, operation.GetRight());
            }
            else if (expression is EvdeFen.Sql.SqlConditionNode)
            {
                CollectFromCondition(columns, (EvdeFen.Sql.SqlConditionNode)expression);
            }
            else if (expression is EvdeFen.Sql.SqlExpressionList)
            {
                EvdeFen.Sql.SqlExpression[] items = ((EvdeFen.Sql.SqlExpressionList)expression).GetExprList();
                for (int index = 0; index < items.Length; index++)
                {
                    CollectFromExpression(columns, items[index]);
                }
            }
        }

        /// <summary>
        /// Plain conditions visit both operands. NOT visits its inner condition, EXISTS visits its
        /// subquery, and IN-select visits its left operand and then its subquery.
        /// </summary>
        private static void CollectFromCondition(RecordList<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.SqlConditionNode node)
        {
            if (node is EvdeFen.Sql.SqlCondition)
            {
                EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)node;
                CollectFromExpression(columns, condition.GetLeft());
                CollectFromExpression(columns, condition.GetRight());
            }
            else if (node is EvdeFen.Sql.SqlConditionNot)
            {
                EvdeFen.Sql.SqlConditionNot not = (EvdeFen.Sql.SqlConditionNot)node;
                CollectFromExpression(columns, not.GetCondition());
            }
            else if (node is EvdeFen.Sql.SqlConditionExists)
            {
                EvdeFen.Sql.SqlConditionExists exists = (EvdeFen.Sql.SqlConditionExists)node;
                CollectFromQuery(columns, exists.GetSubQuery());
            }
            else if (node is EvdeFen.Sql.SqlConditionInSelect)
            {
                EvdeFen.Sql.SqlConditionInSelect inSelect = (EvdeFen.Sql.SqlConditionInSelect)node;
                CollectFromExpression(columns, inSelect.GetLeft());
                EvdeFen.Sql.SqlExpression right = inSelect.GetRight();
                // The right side of an IN-select may be absent; when present it is treated as a
                // subquery expression.
                if (right != null)
                {
                    CollectFromQuery(columns, ((EvdeFen.Sql.SqlSubQueryExpression)right).GetQuery());
                }
            }
            else if (node is EvdeFen.Sql.SqlCriteria)
            {
                EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)node;
                // Without a left operand neither operand is visited, but the escape expression
                // still is.
                if (criteria.GetLeft() != null)
                {
                    CollectFromExpression(columns, criteria.GetLeft());
                    // When StringUtil.sx("PREDICT TRUE", custom op) is true, the right operand is
                    // not visited.
                    if (!StringUtil.sx("PREDICT TRUE", criteria.GetCustomOp()))
                    {
                        CollectFromExpression(columns, criteria.GetRight());
                    }
                }
                CollectFromExpression(columns, criteria.GetEscape());
            }
        }
    }
}
