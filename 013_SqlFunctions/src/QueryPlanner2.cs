/*
 * Plans which parts of a query's filters, ordering and row limit can be sent down to each table's
 * own query. ApplyPushDown runs once and indexes filter conditions per table into joinIndex, which
 * GetJoinConditions later reads. BuildWhereClause turns the nodes into per-table WhereConditions
 * and builds WHERE, ORDER BY, LIMIT and OFFSET text. It refills tableConditions, which
 * HasTableFilter reads, and may set limit and offset to -1 for the rest of the planner's life.
 * IsSupported also records parameters under upper-cased table aliases, so GetParameters returns
 * only what earlier planning calls gathered.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class QueryPlanner2
    {
        /// <summary>
        /// Set to -1 by CollectConditions when a limit cannot be pushed down; a negative limit
        /// suppresses LIMIT in BuildWhereClause.
        /// </summary>
        private int limit;
        private int offset;

        private PushdownAnalyzer analyzer;

        private IJoinIndex joinIndex = new JoinIndex();

        /// <summary>
        /// Makes ApplyPushDown a one-time step for each planner.
        /// </summary>
        private bool applied = false;

        /// <summary>
        /// Refilled by each BuildWhereClause call; HasTableFilter reads what the latest call
        /// stored.
        /// </summary>
        private TypedHashtable<SqlTable, WhereCondition> tableConditions = new TypedHashtable<SqlTable, WhereCondition>();
        /// <summary>
        /// Keyed by ToUpper of the table alias, so aliases differing only in case share one
        /// parameter collection.
        /// </summary>
        private TypedHashtable<string, QueryParameterCollection> tableParameters = new TypedHashtable<string, QueryParameterCollection>();

        public QueryPlanner2(int limit, int offset, PushdownAnalyzer queryFragments)
        {
            this.limit = limit;
            this.offset = offset;
            analyzer = queryFragments;
        }

        private bool IsEqualComparison(ComparisonType comparison)
        {
            bool result = comparison.Equals(ComparisonType.EQUAL);
            return result;
        }

        private bool IsAndOperator(SqlLogicalOperator logicalOperator)
        {
            bool result = logicalOperator.Equals(SqlLogicalOperator.And);
            return result;
        }

        /// <summary>
        /// Sorts the nodes into pushed-down ORDER BY text in ons and per-table conditions, and
        /// clears keepLimit when any node can't be pushed. The limit survives only for a Partial
        /// result over a single table.
        /// </summary>
        private void CollectConditions(ItemList<ITreeNode> nodes, ItemList<SqlTable> tables, TypedHashtable<SqlTable, WhereCondition> conditions, TypedHashtable<SqlTable, string> ons)
        {
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            ItemList<ITreeNode> workingNodes = new ItemList<ITreeNode>();
            // Works on a copy so that removing ORDER BY nodes leaves the caller's list intact.
            workingNodes.AddRange(nodes);
            nodes = workingNodes;
            bool partial = analyzer != null && analyzer.GetResultInfo() == ResultInfo.Partial;
            bool singleTable = tables.CountItems() == 1;
            bool keepLimit = partial && singleTable;
            for (int index = 0; index < nodes.CountItems(); index++)
            {
                ITreeNode node = nodes.GetItem(index);
                // Literal, grouped, derived or correlated nodes can't be pushed, so the limit is
                // dropped.
                if (node.IsLiteral() || node.IsGrouped() || node.IsDerived() || node.IsCorrelated())
                {
                    keepLimit = false;
                }
                else if (singleTable && partial && node.IsOrdered())
                {
                    using (SourceEnumerator<SqlTable> tableEnum = tables.GetTypedEnumerator())
                    {
                        if (tableEnum.MoveNext())
                        {
                            SqlTable table = tableEnum.Current;
                            string orderBy = BuildOrderBy(node, table, builder);
                            if (orderBy != null)
                            {
                                // place in map
                                ons.SetItem(table, orderBy);
                                // remove from nodes
                                nodes.RemoveAt(index--);
                            }
                            else
                            {
                                keepLimit = false;
                            }
                        }
                    }
                }
                else if (node.IsFlattened())
                {
                    using (SourceEnumerator<SqlTable> tableEnum = tables.GetTypedEnumerator())
                    {
                        while (tableEnum.MoveNext())
                        {
                            SqlTable table = tableEnum.Current;
                            // Conditions are only translated when IsWhereBlocked returns true;
                            // otherwise the table is skipped and the limit dropped.
                            if (!analyzer.IsWhereBlocked())
                            {
                                keepLimit = false;
                                continue;
                            }
                            WhereCondition condition = TranslateCondition(node, table);
                            if (condition == null)
                            {
                                // An untranslatable node is skipped without dropping the limit.
                                continue;
                            }
                            // Only unknown conditions and complete false conditions are stored;
                            // SetItem overwrites, so a later node's condition replaces an earlier
                            // one for the same table.
                            if (condition.IsUnknown())
                            {
                                conditions.SetItem(table, condition);
                            }
                            else if (condition.IsFalse() && condition.GetIsComplete())
                            {
                                conditions.SetItem(table, condition);
                            }
                            else
                            {
                                keepLimit = false;
                            }
                        }
                    }
                }
            }
            // The reset is stored in the fields, so later BuildWhereClause calls also emit no
            // LIMIT or OFFSET.
            if (!keepLimit)
            {
                limit = -1;
                offset = -1;
            }
        }

        /// <summary>
        /// Returns null unless IsOrderByBlocked is true, the node is an OrderGroupNode, IsSupported
        /// passes with the OrderBy rank items, and the node has at least one sort spec.
        /// </summary>
        private string BuildOrderBy(ITreeNode node, SqlTable table, SqlBuilder builder)
        {
            string result = null;
            if (analyzer.IsOrderByBlocked() && node is OrderGroupNode && IsSupported(node, table, GetOperations(OperationRank.OrderBy)))
            {
                TextBuilder text = new TextBuilder();
                SqlCollection<SqlOrderSpec> orderSpecs = ((OrderGroupNode)node).GetOrderSpecs();
                if (orderSpecs != null && orderSpecs.Size() != 0)
                {
                    // The TextBuilder receives " ORDER BY ", then each spec's built expression
                    // with ", " between specs and " DESC" after descending ones.
                    text.uS(" ORDER BY ");
                    bool separatorNeeded = false;
                    foreach (SqlOrderSpec orderSpec in orderSpecs)
                    {
                        if (separatorNeeded)
                        {
                            text.uS(", ");
                        }
                        text.uS(builder.BuildExpr(orderSpec.GetExpr()));
                        if (orderSpec.GetOrder().Equals(SortOrder.Desc))
                        {
                            text.uS(" DESC");
                        }
                        separatorNeeded = true;
                    }
                    result = text.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null whenever any part of the tree can't be translated; for a logical node the
        /// right side is not translated once the left one fails.
        /// </summary>
        private WhereCondition TranslateCondition(ITreeNode node, SqlTable table)
        {
            WhereCondition result;
            if (node is SqlCriteriaFilter)
            {
                // IsSupported here also records parameters for null-valued column leaves as a side
                // effect.
                bool requireFullScan = IsSupported(node, table, GetOperations(OperationRank.Where));
                result = ((SqlCriteriaFilter)node).BuildCondition(analyzer, requireFullScan, table);
            }
            else if (node is LogicalConditionNode)
            {
                LogicalConditionNode logicalNode = (LogicalConditionNode)node;
                WhereCondition leftResult = TranslateCondition(logicalNode.GetLeft(), table);
                if (leftResult == null)
                {
                    result = null;
                }
                else
                {
                    WhereCondition rightResult = TranslateCondition(logicalNode.GetRight(), table);
                    if (rightResult == null)
                    {
                        result = null;
                    }
                    else
                    {
                        result = leftResult.Combine(rightResult, logicalNode.GetLogicOperator());
                    }
                }
            }
            else if (node is NotCondition)
            {
                NotCondition notCondition = (NotCondition)node;
                // Only the NOT node's first child is translated, and its condition is negated.
                WhereCondition innerResult = TranslateCondition(notCondition.GetChildren().GetItem(0), table);
                if (innerResult == null)
                {
                    result = null;
                }
                else
                {
                    result = innerResult.Negate();
                }
            }
            else
            {
                result = null;
            }
            return result;
        }

        private ItemList<object> GetOperations(OperationRank rank)
        {
            ItemList<object> operations = analyzer.GetRankItems(rank);
            return operations;
        }

        /// <summary>
        /// Returns false when the node references any item in valid; otherwise inner nodes need
        /// every child supported, stopping at the first failure. A leaf passes when it has an
        /// expression or is a column of this table by case-insensitive alias. The node must
        /// implement IValueHolder or the cast throws InvalidCastException.
        /// </summary>
        private bool IsSupported(ITreeNode node, SqlTable table, ItemList<object> valid)
        {
            bool result;
            if (((IValueHolder)node).ReferencesAny(valid))
            {
                result = false;
            }
            else
            {
                ItemList<ISegment> children = node.GetChildren();
                if (children != null)
                {
                    result = true;
                    using (SourceEnumerator<ISegment> childEnum = children.GetTypedEnumerator())
                    {
                        while (childEnum.MoveNext())
                        {
                            if (!IsSupported(childEnum.Current, table, valid))
                            {
                                result = false;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // A null-valued column leaf adds a parameter built from its left expression,
                    // which must be a SqlValueExpression; this happens on each visit, whatever the
                    // result.
                    if (node is IColumnNode && ((IColumnNode)node).IsNull())
                    {
                        SqlValueExpression sqlValueExpression = (SqlValueExpression)((IColumnNode)node).GetLeftExpression();
                        QueryParameter queryParameter = new QueryParameter(sqlValueExpression.GetParameterName(), sqlValueExpression
                            .GetParameterDataType(), sqlValueExpression.GetParameterValue());
                        string uppercasedAlias = table.GetAlias().ToUpper();
                        QueryParameterCollection queryParameterCollection;
                        if (tableParameters.ContainsKey(uppercasedAlias))
                        {
                            queryParameterCollection = tableParameters.GetItem(uppercasedAlias);
                        }
                        else
                        {
                            queryParameterCollection = new QueryParameterCollection();
                            tableParameters.SetItem(uppercasedAlias, queryParameterCollection);
                        }
                        queryParameterCollection.Add(queryParameter);
                    }
                    result = node.HasExpression() || (node is IColumnNode && StringHelper.EqualsIgnoreCase(((IColumnNode)node).GetTable().GetAlias(), table
                        .GetAlias()));
                }
            }
            return result;
        }

        /// <summary>
        /// Recursively indexes filters under AND-only trees; OR or any other operator, a filter
        /// inside a select, or a non-equality comparison makes the path required for everything
        /// below it. Returns false only for node kinds it can't index.
        /// </summary>
        private bool IndexConditions(ITreeNode node, ItemList<SqlTable> tables, bool requireFullPath)
        {
            bool result;
            if (node is SqlCriteriaFilter)
            {
                SqlCriteriaFilter filter = (SqlCriteriaFilter)node;
                requireFullPath = requireFullPath || filter.IsInSelect() || !IsEqualComparison(filter.GetOperator());
                ItemList<SqlTable> priorTables = new ItemList<SqlTable>();
                using (SourceEnumerator<SqlTable> tableEnum = tables.GetTypedEnumerator())
                {
                    while (tableEnum.MoveNext())
                    {
                        SqlTable currentTable = tableEnum.Current;
                        IndexFilter(filter, currentTable, priorTables, requireFullPath);
                        priorTables.Add(currentTable);
                    }
                }
                result = true;
            }
            else if (node is LogicalConditionNode)
            {
                requireFullPath = requireFullPath || !IsAndOperator(((LogicalConditionNode)node).GetLogicOperator());
                using (SourceEnumerator<ISegment> childEnum = node.GetChildren().GetTypedEnumerator())
                {
                    while (childEnum.MoveNext())
                    {
                        IndexConditions(childEnum.Current, tables, requireFullPath);
                    }
                }
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Indexes one filter for one table. It needs a column of that table, with every other
        /// child referring only to prior tables. For A.id = B.aid over tables A then B, A finds
        /// B.aid not prior and stops; B collects A.id and keys it by B.aid, given plain column
        /// leaves.
        /// </summary>
        private void IndexFilter(SqlCriteriaFilter node, SqlTable table, ItemList<SqlTable> priorTables, bool shouldWarnIfNotPath)
        {
            // The FlaggedList flag is the inverse of shouldWarnIfNotPath.
            FlaggedList localList = new FlaggedList(!shouldWarnIfNotPath);
            IColumnNode outerPath = null;
            using (SourceEnumerator<ISegment> childEnum = node.GetChildren().GetTypedEnumerator())
            {
                while (childEnum.MoveNext())
                {
                    ISegment child = childEnum.Current;
                    if (child is IColumnNode && StringHelper.EqualsIgnoreCase(((ExpressionNodeBase)child).GetTable().GetAlias(), table.GetAlias()))
                    {
                        // If several children are columns of this table, the last one becomes the
                        // key.
                        outerPath = (IColumnNode)child;
                        continue;
                    }
                    if (!RefersToPriorTables(child, priorTables))
                    {
                        // One child that uses a later table or an unknown node cancels indexing
                        // for this table.
                        return;
                    }
                    localList.Add(child);
                }
            }
            if (outerPath != null)
            {
                joinIndex.AddConditions(table, outerPath, localList, node.IsDerived());
            }
        }

        /// <summary>
        /// A leaf counts when it has an expression or belongs to a prior table by case-insensitive
        /// alias; other leaves don't. An inner node needs all of its children to count.
        /// </summary>
        private bool RefersToPriorTables(ITreeNode node, ItemList<SqlTable> priorTables)
        {
            ItemList<ISegment> children = node.GetChildren();
            bool result;
            if (children == null || children.CountItems() == 0)
            {
                if (node.HasExpression())
                {
                    result = true;
                }
                else if (!(node is ExpressionNodeBase))
                {
                    result = false;
                }
                else
                {
                    SqlTable table = ((ExpressionNodeBase)node).GetTable();
                    result = false;
                    using (SourceEnumerator<SqlTable> tableEnum = priorTables.GetTypedEnumerator())
                    {
                        while (tableEnum.MoveNext())
                        {
                            SqlTable priorTable = tableEnum.Current;
                            if (StringHelper.EqualsIgnoreCase(table.GetAlias(), priorTable.GetAlias()))
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                result = true;
                using (SourceEnumerator<ISegment> childEnum = children.GetTypedEnumerator())
                {
                    while (childEnum.MoveNext())
                    {
                        if (!RefersToPriorTables(childEnum.Current, priorTables))
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Indexes only flattened, uncorrelated nodes that are neither grouped nor ordered. One
        /// node that can't be indexed clears everything indexed so far and ends the loop, yet
        /// applied is still set, so later calls do nothing.
        /// </summary>
        public void ApplyPushDown(ItemList<ITreeNode> nodes, ItemList<SqlTable> tables)
        {
            if (!this.applied)
            {
                using (SourceEnumerator<ITreeNode> nodeEnum = nodes.GetTypedEnumerator())
                {
                    while (nodeEnum.MoveNext())
                    {
                        ITreeNode node = nodeEnum.Current;
                        if (node.IsGrouped() || node.IsOrdered())
                        {
                            continue;
                        }
                        if (!(node.IsFlattened() && !node.IsCorrelated()))
                        {
                            continue;
                        }
                        if (!IndexConditions(node, tables, false))
                        {
                            joinIndex.Clear();
                            break;
                        }
                    }
                }
                this.applied = true;
            }
        }

        /// <summary>
        /// Results come straight from joinIndex with ordinals shifted by priorQueryTableCount; null
        /// means no conditions for the table.
        /// </summary>
        public ComparableSortedMap<IColumnNode, FlaggedList> GetJoinConditions(ItemList<ITreeNode> nodes, SqlTable table, int priorQueryTableCount)
        {
            ComparableSortedMap<IColumnNode, FlaggedList> map;
            map = joinIndex.GetConditions(table, priorQueryTableCount);
            return map;
        }

        /// <summary>
        /// Rebuilds tableConditions and may reset limit and offset, so the text depends on this
        /// call's nodes and on earlier calls.
        /// </summary>
        public string BuildWhereClause(ItemList<ITreeNode> nodes, ItemList<SqlTable> tables)
        {
            TypedHashtable<SqlTable, string> ons = new TypedHashtable<SqlTable, string>();
            tableConditions.Clear();
            CollectConditions(nodes, tables, tableConditions, ons);
            TextBuilder text = new TextBuilder();

            using (SourceEnumerator<SqlTable> tableEnum = tables.GetTypedEnumerator())
            {
                while (tableEnum.MoveNext())
                {
                    SqlTable table = tableEnum.Current;
                    WhereCondition condition = tableConditions.ContainsKey(table) ? tableConditions.GetItem(table) : null;
                    string conditionSql = condition != null && condition.GetSql() != null ? condition.GetSql() : "";
                    if (conditionSql.Length > 0)
                        text.uS(text.B() == 0 ? "WHERE " : " AND ");
                    text.uS(conditionSql);
                }
            }
            // Only the first table's ORDER BY is used, which CollectConditions can only store for
            // a single table.
            SqlTable firstTable = tables.GetItem(0);
            string orderBy = ons.ContainsKey(firstTable) ? ons.GetItem(firstTable) : "";
            if (orderBy.Length > 0)
                text.uS(orderBy);
            bool canApplyLimit = analyzer.CanApplyLimit(offset);
            bool offsetBlocked = analyzer.IsOffsetBlocked();
            // When the offset isn't blocked it is folded into the limit: limit 10 with offset 20
            // gives LIMIT 30. When it is blocked the output is LIMIT 10 OFFSET 20.
            if (limit >= 0 && canApplyLimit)
            {
                int total = limit;
                if (offset >= 0 && !offsetBlocked)
                    total = total + offset;
                text.uS(" LIMIT ").uS(total.ToString());
            }
            // OFFSET is written independently of LIMIT, but only for a positive blocked offset.
            if (offset > 0 && offsetBlocked)
                text.uS(" OFFSET ").uS(offset.ToString());
            string result = text.ToString();
            return result;
        }

        /// <summary>
        /// Returns null when no parameter was recorded for the alias.
        /// </summary>
        public QueryParameterCollection GetParameters(SqlTable table)
        {
            string uppercasedAlias = table.GetAlias().ToUpper();
            QueryParameterCollection parameters = tableParameters.ContainsKey(uppercasedAlias) ? tableParameters.GetItem(uppercasedAlias) : null;
            return parameters;
        }

        /// <summary>
        /// True only when the latest BuildWhereClause stored a condition for the table and that
        /// condition is false.
        /// </summary>
        public bool HasTableFilter(SqlTable joined)
        {
            WhereCondition condition = tableConditions.ContainsKey(joined) ? tableConditions.GetItem(joined) : null;
            bool result = condition != null && condition.IsFalse();
            return result;
        }
    }
}
