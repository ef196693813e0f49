using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Rebinds column references in every clause to the derived tables of the FROM list, so that
    /// each reference points at the derived-table object.
    /// </summary>
    internal sealed class SubQueryFlattener : StatementProcessorBase
    {
        #region Field

        /// <summary>
        /// Table match used to collect the tables of the from clause.
        /// </summary>
        private static ITableMatch subQueryMatch = new TablePartFilter(true);

        #endregion

        /// <summary>
        /// Constructor of the subquery flattener.
        /// </summary>
        /// <param name="op">Child operator</param>
        /// <param name="logger">The list of errors occurred during normalization</param>
        public SubQueryFlattener(StatementProcessorBase op, IList<Exception> logger) : base(op, logger) { }

        /// <summary>
        /// Handles subquery in post-normalization.
        /// </summary>
        /// <param name="pStatement">The specified sql statement</param>
        /// <param name="pMetadata">The data metadata</param>
        public override void Normalize(SqlStatement pStatement, IDataMetadata pMetadata)
        {
            if (!(pStatement is SqlQueryStatement))
            {
                return;
            }

            if (pStatement is SqlSelectUnionStatement)
            {
                SqlSelectUnionStatement l_union = (SqlSelectUnionStatement)pStatement;
                this.Normalize(l_union.GetLeft(), pMetadata);
                this.Normalize(l_union.GetRight(), pMetadata);
            }
            else
            {
                SqlSelectStatement l_select = (SqlSelectStatement)pStatement;

                // Resolve table references.
                NestedQueryVisitor l_exprVisitor = new NestedQueryVisitor(this, this.L, pMetadata);

                // Nested queries are normalized before this level reads its own FROM subqueries.
                l_select.Accept(l_exprVisitor);

                // A SELECT with no FROM has nothing to rebind.
                if (null == l_select.GetTable())
                {
                    return;
                }

                // Get all sub queries in from clause.
                SqlCollection<SqlTable> l_subQueries = SqlUtilities.GetTables(l_select, subQueryMatch);

                // Rebind columns to the tables of the from clause.
                ClauseRebinder l_checker = new ClauseRebinder(l_subQueries, l_select.GetColumns());

                this.NormalizeClauses(l_select, l_checker, pMetadata);
            }
        }

        /// <summary>
        /// Normalization on the sub query expression columns and (SqlJoin) joined tables.
        /// </summary>
        /// <param name="pSelect">SqlSelectStatement statement</param>
        /// <param name="pModifier">the clause rebinder</param>
        /// <param name="pMetada">The data metadata</param>
        private void NormalizeClauses(SqlSelectStatement pSelect, ClauseRebinder pModifier, IDataMetadata pMetada)
        {
            // Navigate the subquery column - expression tree.
            SqlCollection<SqlColumn> l_columns = pSelect.GetColumns();
            SqlCollection<SqlColumn> l_selectColumns = new SqlCollection<SqlColumn>();
            for (int i = 0; i < l_columns.Size(); i++)
            {
                SqlColumn l_column = l_columns.Get(i);
                // In case of subquery column, normalize the subquery itself.
                if (l_column is SqlSubQueryColumn)
                {
                    SqlSubQueryExpression l_subquery = (SqlSubQueryExpression)l_column.GetExpr();
                    SqlQueryStatement l_subQuery = l_subquery.GetQuery();
                    NormalizeSubQueryClauses(l_subQuery, pModifier, pMetada);
                    l_selectColumns.Add(l_column);
                }
                else
                {
                    SqlColumn l_aggregatedCol = (SqlColumn)NormalizationHelpers.NormalizeExpression(l_column, null, pModifier);
                    l_selectColumns.Add(l_aggregatedCol);
                }
            }

            // Set column with replaced sub query columns.
            pSelect.SetColumns(l_selectColumns);

            SqlTable l_table = pSelect.GetTable();
            // Navigate the join column - expression tree.
            for (SqlJoin l_join = null != l_table ? l_table.GetJoin() : null; null != l_join; l_join = l_join.GetTable().GetJoin())
            {
                SqlConditionNode l_condition = l_join.GetCondition();
                // Replaced table chain.
                SqlTable l_tbl = l_join.GetTable();

                // In case of nested join table, perform the normalization.
                // since normalization can change the prestatement and we want to keep the original part, create a new sqlquerystatement for handling the subquery expression
                if (l_tbl.IsNestedJoinTable())
                {
                    // A nested join is wrapped in a temporary statement, so it can go through the
                    // full normalizer without touching the outer statement.
                    SqlSelectStatement l_noopStatement = new SqlSelectStatement((Dialect)null);
                    l_noopStatement.SetColumns(new SqlCollection<SqlColumn>());
                    l_noopStatement.SetTable(l_tbl.GetNestedJoin());
                    try
                    {
                        this.Normalize(l_noopStatement, pMetada);
                    }
                    catch (Exception e)
                    {
                        // A failure inside a nested join is logged and the loop carries on. That
                        // join then keeps its original form.
                        this.L.Add(e);
                    }
                    if (l_tbl.GetNestedJoin() != l_noopStatement.GetTable())
                    {
                        l_tbl = new SqlTable(null, null, l_tbl.GetName(), l_tbl.GetAlias(), l_tbl.GetJoin(), l_noopStatement.GetTable(), null, null, null);
                    }
                }

                // The join is replaced in the chain first, so the condition rewrite below finds
                // the new join object.
                if (l_tbl != l_join.GetTable())
                {
                    SqlJoin join = new SqlJoin(l_join.GetJoinType(), l_tbl, l_join.GetCondition(), l_join.IsEach(), l_join.HasOuter());
                    l_table = NormalizationHelpers.ReplaceJoin(l_table, l_join, join);
                    l_join = join;
                }

                SqlConditionNode l_subCondition = (SqlConditionNode)NormalizationHelpers.NormalizeExpression(l_condition, null, pModifier.WithClause(CLAUSE_TYPE.NONE));
                if (l_condition != l_subCondition)
                {
                    l_table = NormalizationHelpers.ReplaceJoin(l_table, l_join, new SqlJoin(l_join.GetJoinType(), l_join.GetTable(), l_subCondition, l_join.IsEach(), l_join.HasOuter()));
                }
            }

            // Set result table.
            pSelect.SetTable(l_table);

            // Apply modifier on criterias
            if (null != pSelect.GetCriteria())
            {
                pSelect.SetCriteria((SqlConditionNode)NormalizationHelpers.NormalizeExpression(pSelect.GetCriteria(), null, pModifier.WithClause(CLAUSE_TYPE.NONE)));
            }

            // Apply modifier on Having clause.
            if (null != pSelect.GetHavingClause())
            {
                // WithClause changes the shared rebinder's state, so each clause below sets its
                // own type before it is used. Criteria and join conditions set NONE explicitly.
                pSelect.SetHavingClause((SqlConditionNode)NormalizationHelpers.NormalizeExpression(pSelect.GetHavingClause(), null, pModifier.WithClause(CLAUSE_TYPE.HAVING)));
            }

            // Apply modifier on GroupBy.
            SqlCollection<SqlExpression> l_groupBy = pSelect.GetGroupBy();
            for (int i = 0; i < l_groupBy.Size(); i++)
            {
                SqlExpression l_groupExpr = l_groupBy.Get(i);
                SqlExpression l_subGroupExpr = (SqlExpression)NormalizationHelpers.NormalizeExpression(l_groupExpr, null, pModifier.WithClause(CLAUSE_TYPE.GROUPBY));
                if (l_subGroupExpr != l_groupExpr)
                {
                    l_groupBy.Set(i, l_subGroupExpr);
                }
            }
            pSelect.SetGroupByClause(l_groupBy, pSelect.GetEachGroupBy());

            // Apply modifier on OrderBy.
            SqlCollection<SqlOrderSpec> l_orderBy = pSelect.GetOrderBy();
            for (int i = 0; i < l_orderBy.Size(); i++)
            {
                SqlOrderSpec l_order = l_orderBy.Get(i);
                SqlExpression l_subOrderExpr = (SqlExpression)NormalizationHelpers.NormalizeExpression(l_order.GetExpr(), null, pModifier.WithClause(CLAUSE_TYPE.ORDERBY));
                if (l_subOrderExpr != l_order.GetExpr())
                {
                    l_orderBy.Set(i, new SqlOrderSpec(l_subOrderExpr, l_order.GetOrder(), l_order.IsNullsFirst(), l_order.HasNulls()));
                }
            }
            pSelect.SetOrderBy(l_orderBy);
        }

        /// <summary>
        /// Normalizes the clauses of a subquery, handling each side of a union.
        /// </summary>
        /// <param name="pQuery">The subquery statement</param>
        /// <param name="pModifier">the clause rebinder</param>
        /// <param name="pMetada">The data metadata</param>
        private void NormalizeSubQueryClauses(SqlStatement pQuery, ClauseRebinder pModifier, IDataMetadata pMetada)
        {
            if (pQuery is SqlSelectUnionStatement)
            {
                SqlSelectUnionStatement l_union = (SqlSelectUnionStatement)pQuery;
                NormalizeSubQueryClauses(l_union.GetLeft(), pModifier, pMetada);
                NormalizeSubQueryClauses(l_union.GetRight(), pModifier, pMetada);
            }
            else if (pQuery is SqlSelectStatement)
            {
                NormalizeClauses((SqlSelectStatement)pQuery, pModifier, pMetada);
            }
        }
    }
}
