/*
 * Rewrites a select whose aggregate functions carry OVER (PARTITION BY ...) into a join with
 * grouped subqueries. Each window column becomes a derived table that computes the aggregate
 * grouped by the partition columns. The column itself is replaced by a reference into that table.
 * These tables are joined onto the original FROM chain on equality of the partition columns. When
 * the query had a single table, the new head table is also recorded through SetTable.
 */
using System;
using EvdeFen.Sql;
using EvdeFen.Sql.Internal;
using SqlFunctions;
namespace SqlFunctions
{
    sealed class WindowFunctionRewriter : TableBoundRewriter
    {
        public WindowFunctionRewriter(SqlQueryStatement qs, IFunctionResolver resolver)
            : base(qs, resolver) { }

        /// <summary>
        /// Returns null when the query is not a select or has no OVER column. It also returns null
        /// for a windowed non-aggregate, an OVER with ORDER BY or a frame, a partition expression
        /// that is not a column, or an original table chain with a missing join. A GROUP BY throws
        /// an exception instead.
        /// </summary>
        protected override SqlQueryStatement RewriteQuery(SqlQueryStatement qs)
        {
            if (!(qs is SqlSelectStatement))
                return null;
            SqlCollection<SqlColumn> originalColumns
                = qs.GetColumns();
            ItemList<SqlFormulaColumn> windowColumns = null;
            foreach (SqlColumn cl in originalColumns)
            {
                if (cl is SqlFormulaColumn)
                {
                    SqlFormulaColumn fc = (SqlFormulaColumn)cl;
                    SqlOverClause oc = fc.GetOverClause();
                    if (oc == null)
                        continue;
                    if (windowColumns == null)
                        windowColumns = new ItemList<SqlFormulaColumn>();
                    // One windowed non-aggregate rejects the whole query, even after earlier
                    // window columns were collected.
                    if (!(SelectTranslator.IsAggregateFunction(fc.GetColumnName())))
                        return null;
                    windowColumns.Add(fc);
                }
            }
            if (windowColumns == null)
            {
                return null;
            }
            SqlCollection<SqlExpression> groupBy
                = qs.GetGroupBy();
            if (groupBy != null && groupBy.Size() > 0)
                throw new Exception
                    ("Cannot use GROUP BY in a query containing OVER clause.");
            SqlSelectStatement rewritten
                = (SqlSelectStatement)qs.Clone();
            SqlCollection<SqlColumn> rewrittenColumns = rewritten.GetColumns();
            ItemList<SqlTable> partitionTables
                = new ItemList<SqlTable>();
            ItemList<SqlConditionNode> partitionConditions
                = new ItemList<SqlConditionNode>();
            int j;
            SourceEnumerator<SqlFormulaColumn> windowEnumerator = windowColumns.GetTypedEnumerator();
            try
            {
                while (windowEnumerator.MoveNext())
                {
                    SqlFormulaColumn xfc = windowEnumerator.Current;
                    SqlOverClause oc = xfc.GetOverClause();
                    SqlCollection<SqlExpression> partition
                        = oc.GetPartitionClause();
                    SqlCollection<SqlOrderSpec> order
                        = oc.GetOrderClause();
                    if (order != null &&
                         order.Size() > 0)
                        return null;
                    SqlFrameClause frame = oc.GetFrameClause();
                    if (frame != null)
                        return null;
                    string alias = xfc.GetAlias();
                    // The subquery's name is built from a unique name derived from the function
                    // name plus "_partition"; the same text serves as its table name and alias.
                    string partitionPseudo = QueryStatementBuilder.MakeUniqueName(xfc.GetColumnName()) + "_partition";
                    // The copy keeps the function name, alias and arguments but is built without
                    // an OVER clause, so inside the grouped subquery it is a plain aggregate.
                    SqlFormulaColumn udf = new
                        SqlFormulaColumn(xfc.GetColumnName(),
                        alias,
                        xfc.GetParameters());
                    SqlCollection<SqlColumn> partitionColumns
                        = new SqlCollection<SqlColumn>();
                    partitionColumns.Add(udf);
                    // The subquery clones the whole original query, keeping its FROM and WHERE. It
                    // selects only the aggregate, groups by the partition list and has an empty
                    // ORDER BY.
                    SqlSelectStatement subSqlSelectStatement = (SqlSelectStatement)qs.Clone();
                    subSqlSelectStatement.SetColumns(partitionColumns);
                    subSqlSelectStatement.SetGroupByClause(partition, false);
                    subSqlSelectStatement.SetOrderBy
                        (new SqlCollection<SqlOrderSpec>());
                    SqlTable partitionTable = new SqlTable
                        ((SqlQueryStatement)subSqlSelectStatement,
                        partitionPseudo, partitionPseudo);
                    // The window column is found by reference in the original list and replaced at
                    // the same index in the rewritten clone, so column order is preserved.
                    for (j = 0; j < originalColumns.Size(); j++)
                    {
                        if (object.ReferenceEquals(originalColumns.Get(j), xfc))
                        {
                            SqlColumn replacement
                                = new SqlGeneralColumn(partitionTable, alias);
                            rewrittenColumns.RemoveAt(j);
                            rewrittenColumns.Add(j, replacement);
                            break;
                        }
                    }
                    ItemList<SqlCriteria> joinCriteria
                        = new ItemList<SqlCriteria>();
                    // Each partition column is added to the list given to the subquery and yields
                    // the criterion outer-column = partitionTable.alias; e.g. PARTITION BY a, b
                    // gives a = P.a AND b = P.b. With no partition expressions the join condition
                    // stays null.
                    foreach (SqlExpression expr in partition)
                    {
                        if (!(expr is SqlColumn))
                            return null;
                        SqlColumn outerColumn = (SqlColumn)expr.Clone();
                        SqlColumn innerColumn = (SqlColumn)expr.Clone();
                        partitionColumns.Add(innerColumn);
                        joinCriteria.Add(new SqlCriteria(outerColumn,
                            ComparisonType.EQUAL,
                            new SqlGeneralColumn(partitionTable, outerColumn.GetAlias())));
                    }
                    SqlConditionNode joinCondition = null;
                    if (joinCriteria.CountItems() > 0)
                    {
                        joinCondition = joinCriteria.GetItem(0);
                        for (j = 1; j < joinCriteria.CountItems(); j++)
                            joinCondition = new SqlCondition
                                (joinCondition,
                                SqlLogicalOperator.And, joinCriteria.GetItem(j));
                    }
                    partitionTables.Add(partitionTable);
                    partitionConditions.Add(joinCondition);
                }
            }
            finally
            {
                if (windowEnumerator != null)
                    ((IDisposable)windowEnumerator).Dispose();
            }
            // Partition tables are chained from last to first. Each is cloned with the join built
            // so far attached, then wrapped in an INNER join with its own condition, so the first
            // window's table heads this chain.
            SqlJoin join = null;
            for (j = partitionTables.CountItems() - 1; j >= 0; j--)
            {
                SqlTable lt = JoinPushdownRewriter.CloneTableWithJoin(partitionTables.GetItem(j),
                    join);
                SqlConditionNode cnd = partitionConditions.GetItem(j);
                join = new SqlJoin(JoinType.INNER, lt, cnd);
            }
            // The original tables are rebuilt back to front in the same way. Table j is joined
            // using the join type and condition that table j-1 carried, which keeps the original
            // links, and the partition chain hangs off the last original table.
            SqlCollection<SqlTable> tables
                = rewritten.GetTables();
            bool singleTable
                = tables.Size() == 1;
            for (j = tables.Size() - 1; j >= 1; j--)
            {
                SqlTable lt = JoinPushdownRewriter.CloneTableWithJoin(tables.Get(j), join);
                SqlJoin orjn
                    = tables.Get(j - 1).GetJoin();
                if (orjn == null)
                    return null;
                join
                    = new SqlJoin(orjn.GetJoinType(),
                    lt, orjn.GetCondition());
            }
            // The first table heads the whole chain and becomes the rewritten query's table; with
            // a single original table it is also passed to SetTable for the runner.
            SqlTable lt2 = JoinPushdownRewriter.CloneTableWithJoin(tables.Get(0),
                join);
            rewritten.SetColumns(rewrittenColumns);
            rewritten.SetTable(lt2);
            if (singleTable)
                SetTable(lt2);
            return rewritten;
        }
    }
}
