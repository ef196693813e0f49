/*
 * Rewrites a select statement whose criteria hold IN or EXISTS subqueries into joins on the outer
 * table, using semi or anti joins for the semi/anti-join options and inner joins otherwise.
 * Normalize unpacks the select's first table, its criteria and its limit/offset into one-element
 * arrays. NormalizeSubquery fills these as out-parameters while it walks logical and NOT nodes,
 * and Normalize then writes the results back. DeriveJoinType and DeriveKeyJoinType, backed by
 * GetKeyColumns, turn a semi join into an inner join when both join columns are single-column
 * keys. Unsupported subquery shapes raise an exception.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// The table rebinder is one shared mutable object, and every Bind call replaces its table.
    /// Each bound rebinder must therefore be consumed by its NormalizeExpression call before the
    /// next Bind.
    /// </summary>
    internal sealed class SemiJoinNormalizer : StatementProcessorBase
    {
        /**
         * Join type of this normalizer.
         */
        private readonly JoinType joinType;

        /**
         * The normalization type.
         */
        private readonly NormalizationOptions normalization;

        /**
         * Table modifier.
         */
        private readonly TableRebinder tableRebinder = new TableRebinder();

        /// <summary>
        /// Constructor of the semi-join normalizer.
        /// </summary>
        /// <param name="normalization">Normalization option</param>
        /// <param name="op">Child operator</param>
        /// <param name="logger">The logger</param>
        public SemiJoinNormalizer(NormalizationOptions normalization, StatementProcessorBase op, IList<Exception> logger) : base(op, logger)
        {
            // Only the two semi/anti-join options produce LEFT_SEMI. Every other option, including
            // CriteriaWithSubQuery, joins with INNER, which also skips the NOT branch of
            // NormalizeSubquery because that branch requires LEFT_SEMI.
            if (NormalizationOptions.SemiAntiJoinIN != normalization && NormalizationOptions.SemiAntiJoinEXISTS != normalization)
            {
                joinType = JoinType.INNER;
            }
            else
            {
                joinType = JoinType.LEFT_SEMI;
            }
            this.normalization = normalization;
        }

        /// <summary>
        /// Normalizes the EXISTS or IN subqueries.
        /// </summary>
        /// <param name="pStatement">SQL statement</param>
        /// <param name="pMetadata"><code>IDataMetadata</code> object</param>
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
                // The nested-query visitor runs over the statement, with this processor and its
                // error list, before the outer criteria are rewritten.
                NestedQueryVisitor l_exprVisitor = new NestedQueryVisitor(this, this.L, pMetadata);
                pStatement.Accept(l_exprVisitor);
                SqlSelectStatement l_select = (SqlSelectStatement)pStatement;
                SqlCollection<SqlColumn> l_columns = l_select.GetColumns();
                SqlConditionNode l_criteria = l_select.GetCriteria();
                SqlTable l_table = l_select.GetTable();
                SqlCollection<SqlTable> l_tables = l_select.GetTables();
                // One-element arrays act as by-reference slots. NormalizeSubquery replaces the
                // table and criteria in them, and fills slot 0 with a limit and slot 1 with an
                // offset taken from a rewritten IN subquery.
                SqlTable[] l_tableRef = {l_table};
                SqlConditionNode[] l_criteriaRef = {l_criteria};
                SqlExpression[] l_limitOffsetRef = new SqlExpression[2];

                NormalizeSubquery(l_columns, l_tableRef, l_criteriaRef, joinType, l_limitOffsetRef, pMetadata);

                l_table = l_tableRef[0];
                l_criteria = l_criteriaRef[0];

                // This is a reference comparison. Only a replaced criteria object has its
                // table-less columns bound to a bare table carrying the outer alias, which may now
                // be suffixed, such as t1 when both sides were aliased t.
                if (l_criteria != l_select.GetCriteria())
                {
                    l_criteria = (SqlConditionNode)NormalizationHelpers.NormalizeExpression(l_criteria, null, tableRebinder.Bind(new SqlTable(l_table.GetAlias())));
                }
                // The rewritten table, with its new join attached, replaces the first entry of the
                // statement's table list.
                l_tables.Set(0, l_table);
                l_select.SetTables(l_tables);
                l_select.SetCriteria(l_criteria);
                // The subquery's limit and offset apply only when the outer query has none of its
                // own.
                if (null == l_select.GetLimitExpr())
                {
                    l_select.SetLimitExpr(l_limitOffsetRef[0]);
                }
                if (null == l_select.GetOffsetExpr())
                {
                    l_select.SetOffsetExpr(l_limitOffsetRef[1]);
                }
            }
        }

        /// <summary>
        /// Derive the join type from the key columns in the metadata and the input join type.
        /// </summary>
        /// <param name="pLeftTable">Left table</param>
        /// <param name="pLeftColumn">Left column</param>
        /// <param name="pRightTable">Right table</param>
        /// <param name="pRightColumn">Right column</param>
        /// <param name="pMetadata">Metadata</param>
        /// <param name="pJoinType">Join type</param>
        /// <returns>The join type</returns>
        private JoinType DeriveKeyJoinType(SqlTable pLeftTable, SqlGeneralColumn pLeftColumn, SqlTable pRightTable, SqlGeneralColumn pRightColumn, IDataMetadata pMetadata, JoinType pJoinType)
        {
            // Only a semi join with metadata can be upgraded. Anti and inner joins, and calls
            // without metadata, return the input type unchanged.
            if (null == pMetadata || JoinType.LEFT_SEMI != pJoinType)
            {
                return pJoinType;
            }
            // The catalog is passed as null, so only schema and table name drive the lookup.
            RecordList<ColumnInfo> l_leftKeyColumns = GetKeyColumns(pMetadata, null, pLeftTable.GetSchema(), pLeftTable.GetName());
            // A missing lookup result, or a key with zero or several columns, keeps the semi join.
            if (null == l_leftKeyColumns || 1 != l_leftKeyColumns.CountItems())
            {
                return pJoinType;
            }
            RecordList<ColumnInfo> l_rightKeyColumns = GetKeyColumns(pMetadata, null, pRightTable.GetSchema(), pRightTable.GetName());
            if (null == l_rightKeyColumns || 1 != l_rightKeyColumns.CountItems())
            {
                return pJoinType;
            }
            // Both join columns must name their table's single key column, compared with
            // StringUtil.sx. For example, a.id = b.id upgrades only if id is the sole key of each
            // table.
            if (StringUtil.sx(pLeftColumn.GetColumnName(), l_leftKeyColumns.GetAt(0).GetColumnName()) && StringUtil.sx(pRightColumn.GetColumnName(), l_rightKeyColumns.GetAt(0).GetColumnName()))
            {
                return JoinType.INNER;
            }
            return pJoinType;
        }

        /// <summary>
        /// Derive the join type from the join condition and the input join type.
        /// </summary>
        /// <param name="pExpression">Input expression</param>
        /// <param name="pMetadata">Metadata</param>
        /// <param name="pLeftTable">Left table</param>
        /// <param name="pRightTable">Right table</param>
        /// <param name="pJoinType">Join type</param>
        /// <returns>The join type</returns>
        private JoinType DeriveJoinType(SqlExpression pExpression, IDataMetadata pMetadata, SqlTable pLeftTable, SqlTable pRightTable, JoinType pJoinType)
        {
            if (pExpression is SqlCriteria)
            {
                SqlCriteria l_criteria = (SqlCriteria)pExpression;
                // Only a comparison between two plain columns can identify key columns. Anything
                // else, such as a column compared with a literal, keeps the input type.
                if (!(l_criteria.GetLeft() is SqlGeneralColumn) || !(l_criteria.GetRight() is SqlGeneralColumn))
                {
                    return pJoinType;
                }
                SqlGeneralColumn l_leftCol = (SqlGeneralColumn)l_criteria.GetLeft();
                SqlGeneralColumn l_rightCol = (SqlGeneralColumn)l_criteria.GetRight();
                // The columns may appear in either order. When the left-hand column belongs to the
                // subquery table, matched by alias, the pair is swapped so each column is checked
                // against its own table's key.
                if (null != l_leftCol.GetTable() && StringUtil.sx(l_leftCol.GetTable().GetAlias(), pRightTable.GetAlias()))
                {
                    return DeriveKeyJoinType(pLeftTable, l_rightCol, pRightTable, l_leftCol, pMetadata, pJoinType);
                }
                else
                {
                    return DeriveKeyJoinType(pLeftTable, l_leftCol, pRightTable, l_rightCol, pMetadata, pJoinType);
                }
            }
            else if (pExpression is SqlCondition)
            {
                // Both branches of a logical node are examined, and an INNER result from either
                // one makes the whole condition INNER.
                SqlExpression l_left = ((SqlCondition)pExpression).GetLeft();
                SqlExpression l_right = ((SqlCondition)pExpression).GetRight();
                JoinType l_leftType = DeriveJoinType(l_left, pMetadata, pLeftTable, pRightTable, pJoinType);
                if (JoinType.INNER == l_leftType)
                {
                    return JoinType.INNER;
                }
                else
                {
                    JoinType l_rightType = DeriveJoinType(l_right, pMetadata, pLeftTable, pRightTable, pJoinType);
                    if (JoinType.INNER == l_rightType)
                    {
                        return JoinType.INNER;
                    }
                    else
                    {
                        return pJoinType;
                    }
                }
            }
            return pJoinType;
        }

        /// <summary>
        /// Derive the key columns from the metadata.
        /// </summary>
        /// <param name="pMetadata">The metadata</param>
        /// <param name="pCatalog">The catalog</param>
        /// <param name="pSchema">The schema</param>
        /// <param name="pTable">The table</param>
        /// <returns>The key columns of the table</returns>
        private RecordList<ColumnInfo> GetKeyColumns(IDataMetadata pMetadata, string pCatalog, string pSchema, string pTable)
        {
            // If GetTableMetadata throws, the exception is swallowed and null is returned, which
            // callers treat as having no usable key.
            RecordList<ColumnInfo> l_cols = null;
            try
            {
                ColumnInfo[] l_metadata = pMetadata.GetTableMetadata(pCatalog, pSchema, pTable);
                l_cols = new RecordList<ColumnInfo>();
                foreach (ColumnInfo l_col in l_metadata)
                {
                    if (l_col.GetIsKey())
                    {
                        l_cols.Add(l_col);
                    }
                }
            }
            catch (Exception) { }
            return l_cols;
        }

        /// <summary>
        /// Normalizes the semi/anti-join subqueries.
        /// </summary>
        /// <param name="pColumns"> Select columns</param>
        /// <param name="pTableRef">Left table reference</param>
        /// <param name="pCriteriaRef">Criteria reference</param>
        /// <param name="pJoinType">Join type</param>
        /// <param name="pLimitOffsetRef">Limit and Offset</param>
        /// <param name="pMetadata">IDataMetadata object</param>
        private void NormalizeSubquery(SqlCollection<SqlColumn> pColumns, SqlTable[] pTableRef, SqlConditionNode[] pCriteriaRef, JoinType pJoinType, SqlExpression[] pLimitOffsetRef, IDataMetadata pMetadata)
        {
            /**
             * Condition
             */
            SqlConditionNode l_condition = pCriteriaRef[0];
            // IN and plain comparison criteria share this path. The cast below requires both kinds
            // to be SqlCriteria at run time.
            if (l_condition is SqlConditionInSelect || l_condition is SqlCriteria)
            {
                SqlTable l_table = pTableRef[0];
                SqlCriteria l_criteria = (SqlCriteria)l_condition;
                // A comparison whose right side is not a subquery, or an option other than
                // SemiAntiJoinIN or CriteriaWithSubQuery, leaves the criteria untouched.
                if (l_criteria.GetRight() is SqlSubQueryExpression && (NormalizationOptions.SemiAntiJoinIN == normalization || NormalizationOptions.CriteriaWithSubQuery == normalization))
                {
                    SqlSubQueryExpression l_expression = (SqlSubQueryExpression)l_criteria.GetRight();
                    SqlQueryStatement l_subQuery = l_expression.GetQuery();
                    // Each of these shapes stops normalization with an exception:
                    // ColumnPredicates.G reporting true for the subquery's columns, any GROUP BY,
                    // a subquery or outer table that is not a source table, or a left operand or
                    // first subquery column that is not a plain column.
                    if (ColumnPredicates.G(l_subQuery.GetColumns()) || 0 != l_subQuery.GetGroupBy().Size() || !l_subQuery.GetTable().IsSourceTable() || !l_table.IsSourceTable() || !(l_criteria.GetLeft() is SqlGeneralColumn && l_subQuery.GetColumns().Get(0) is SqlGeneralColumn))
                    {
                        throw ExceptionFactory.M("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { l_subQuery.ToString() });
                    }

                    String l_leftAlias = l_table.GetAlias();
                    String l_rightAlias = l_subQuery.GetTable().GetAlias();
                    // Aliases are compared case-sensitively, and identical ones both get suffixes
                    // so the join sides stay distinct: t and t become t1 and t2.
                    if (l_leftAlias.Equals(l_rightAlias))
                    {
                        l_leftAlias += "1";
                        l_rightAlias += "2";
                    }

                    // The right table keeps the subquery table's real name under the right alias.
                    // l_left and l_internal use the alias as their name and serve only as
                    // rebinding targets for outer and subquery columns.
                    SqlTable l_right = new SqlTable(l_subQuery.GetTable().GetCatalog(), l_subQuery.GetTable().GetSchema(), l_subQuery.GetTable().GetName(), l_rightAlias);
                    SqlTable l_left = new SqlTable(l_table.GetCatalog(), l_table.GetSchema(), l_leftAlias, l_leftAlias);
                    SqlTable l_internal = new SqlTable(l_right.GetCatalog(), l_table.GetSchema(), l_rightAlias, l_rightAlias);

                    // C# evaluates arguments left to right, so the left operand is rebound to the
                    // outer alias before Bind runs again for the subquery column. The join always
                    // uses equality and carries over the criteria's custom operator.
                    SqlCriteria l_joinCondition = new SqlCriteria(NormalizationHelpers.NormalizeExpression(l_criteria.GetLeft(), l_criteria, tableRebinder.Bind(l_left)), ComparisonType.EQUAL, l_criteria.GetCustomOp(), NormalizationHelpers.NormalizeExpression(l_subQuery.GetColumns().Get(0), null, tableRebinder.Bind(l_internal)));

                    // Key detection uses the original tables, with their real schema and name, not
                    // the aliased copies.
                    pJoinType = DeriveKeyJoinType(l_table, (SqlGeneralColumn)l_criteria.GetLeft(), l_subQuery.GetTable(), (SqlGeneralColumn)l_subQuery.GetColumns().Get(0), pMetadata, pJoinType);

                    SqlJoin l_leftJoin = new SqlJoin(pJoinType, l_right, l_joinCondition);
                    // The outer table is recreated under the possibly suffixed alias with the new
                    // join attached, keeping its nested join, query, table-valued function and
                    // cross apply.
                    l_table = new SqlTable(l_table.GetCatalog(), l_table.GetSchema(), l_table.GetName(), l_leftAlias, l_leftJoin, l_table.GetNestedJoin(), l_table.GetQuery(), l_table.GetTableValueFunction(), l_table.GetCrossApply());
                    pTableRef[0] = l_table;
                    // The IN predicate is consumed by the join. What remains is the subquery's own
                    // criteria, rebound to the subquery alias.
                    pCriteriaRef[0] = (SqlConditionNode)NormalizationHelpers.NormalizeExpression(l_subQuery.GetCriteria(), null, tableRebinder.Bind(l_internal));
                    // Each IN rewrite overwrites these slots, so with several IN subqueries the
                    // last one processed supplies the limit and offset.
                    pLimitOffsetRef[0] = l_subQuery.GetLimitExpr();
                    pLimitOffsetRef[1] = l_subQuery.GetOffsetExpr();
                    // Select columns are rebound to the outer alias. An entry is replaced only
                    // when normalization returned a different object.
                    for (int i = 0; i < pColumns.Size(); i++)
                    {
                        SqlColumn l_col = pColumns.Get(i);
                        SqlColumn l_aggregatedCol = (SqlColumn)NormalizationHelpers.NormalizeExpression(l_col, null, tableRebinder.Bind(l_left));
                        if (l_aggregatedCol != l_col)
                        {
                            pColumns.Set(i, l_aggregatedCol);
                        }
                    }
                }
            }
            else if (l_condition is SqlConditionExists && (NormalizationOptions.SemiAntiJoinEXISTS == normalization || NormalizationOptions.CriteriaWithSubQuery == normalization))
            {
                SqlConditionExists l_exists = (SqlConditionExists)l_condition;
                SqlQueryStatement l_subQuery = l_exists.GetSubQuery();
                SqlCollection<SqlTable> l_tables = new SqlCollection<SqlTable>();
                SqlTable l_left = pTableRef[0];
                // The chain check sees only the names and aliases of the outer table and the
                // subquery's table.
                l_tables.Add(new SqlTable(l_left.GetName(), l_left.GetAlias()));
                l_tables.Add(new SqlTable(l_subQuery.GetTable().GetName(), l_subQuery.GetTable().GetAlias()));
                bool l_visit = NormalizationHelpers.IsChainSafe(l_subQuery.GetCriteria(), l_tables);
                // The same shape limits apply as for IN, except that the outer table and the
                // column kinds are not checked. A criteria chain rejected by IsChainSafe is also
                // unsupported.
                if (ColumnPredicates.G(l_subQuery.GetColumns()) || 0 != l_subQuery.GetGroupBy().Size() || !l_subQuery.GetTable().IsSourceTable() || !l_visit)
                {
                    throw ExceptionFactory.M("Normalization No Support Exception", "Normalization is not supported for the SQL statement '{0}'.", new object[] { l_subQuery.ToString() });
                }
                // The subquery's criteria become the join condition unchanged. The join may be
                // upgraded to INNER when those criteria equate the two tables' single key columns.
                pJoinType = DeriveJoinType(l_subQuery.GetCriteria(), pMetadata, l_left, l_subQuery.GetTable(), pJoinType);

                l_left = NormalizationHelpers.AddJoin(l_left, l_subQuery.GetTable(), pJoinType, false, false, l_subQuery.GetCriteria());

                pTableRef[0] = l_left;
                // A rewritten EXISTS leaves no residual criteria, so the slot is cleared and an
                // enclosing logical node drops this branch.
                pCriteriaRef[0] = null;
            }
            else if (l_condition is SqlCondition)
            {
                SqlCondition l_logicCondition = (SqlCondition)l_condition;
                SqlExpression l_left = l_logicCondition.GetLeft();
                SqlConditionNode[] l_leftRef = { (SqlConditionNode)l_left };
                SqlExpression l_right = l_logicCondition.GetRight();
                SqlConditionNode[] l_rightRef = { (SqlConditionNode)l_right };
                // Both branches share the same table slot, so joins from the left branch are
                // attached before those from the right. Each branch gets its own criteria slot.
                NormalizeSubquery(pColumns, pTableRef, l_leftRef, pJoinType, pLimitOffsetRef, pMetadata);
                NormalizeSubquery(pColumns, pTableRef, l_rightRef, pJoinType, pLimitOffsetRef, pMetadata);
                // If both parts were absorbed into joins, the condition is removed. If both parts
                // are changed, rebuild the condition.
                if (null == l_leftRef[0] && null == l_rightRef[0])
                {
                    pCriteriaRef[0] = null;
                }
                else if (l_leftRef[0] != l_left && l_rightRef[0] != l_right)
                {
                    pCriteriaRef[0] = new SqlCondition(l_leftRef[0], l_logicCondition.GetLogicOp(), l_rightRef[0]);
                }
                else
                {
                    // Exactly one branch was absorbed here, so the surviving branch replaces the
                    // whole node. If neither branch changed, the slot keeps the original
                    // condition.
                    if (null != l_leftRef[0] && null == l_rightRef[0])
                    {
                        pCriteriaRef[0] = l_leftRef[0];
                    }
                    else if (null != l_rightRef[0] && null == l_leftRef[0])
                    {
                        pCriteriaRef[0] = l_rightRef[0];
                    }
                    else if (l_leftRef[0] != l_left || l_rightRef[0] != l_right)
                    {
                        pCriteriaRef[0] = new SqlCondition(l_leftRef[0], l_logicCondition.GetLogicOp(), l_rightRef[0]);
                    }
                }
            }
            else if (l_condition is SqlConditionNot && JoinType.LEFT_SEMI == pJoinType)
            {
                // This branch is reached only under the semi/anti-join options. The negated
                // condition is processed as LEFT_ANTI, which DeriveKeyJoinType never upgrades, so
                // it stays an anti join. A NOT nested inside it is skipped because the type is
                // then no longer LEFT_SEMI.
                SqlExpression l_notExpression = ((SqlConditionNot)l_condition).GetCondition();
                if (l_notExpression is SqlConditionNode)
                {
                    SqlConditionNode[] l_condition_temp = { (SqlConditionNode)l_notExpression };
                    NormalizeSubquery(pColumns, pTableRef, l_condition_temp, JoinType.LEFT_ANTI, pLimitOffsetRef, pMetadata);
                    // A changed inner result replaces the whole NOT node. For a rewritten NOT
                    // EXISTS that result is null, which removes the criteria.
                    if (l_condition_temp[0] != l_notExpression)
                    {
                        pCriteriaRef[0] = l_condition_temp[0];
                    }
                }
            }
        }
    }
}
