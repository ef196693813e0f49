/*
 * Sorts the statement elements that an evaluation result reports as unsupported into lists keyed
 * by operation rank, then keeps the smallest rank present and uses it to decide which clauses can
 * go to the data source. Analyze must run first: it fills _unsupported, adds a catch-all WHERE
 * entry when filtering must happen locally, classifies each element through GetRankFor, and
 * refreshes _highestRank. The CanPush methods then compare a clause's rank with that smallest
 * rank. CreateResultSet tries a standard factory, then a fallback, and, only when unsupported
 * operations exist, a rank-specific nested factory, returning the first handler's result.
 */
using System;

namespace RedshiftProvider
{
    internal class PushdownAnalysis
    {
        /// <summary>
        /// Result of FindReference. InAggregate marks a match that is, or lies inside, a formula
        /// column whose name passes the ColumnNameChecker test; GetRankFor maps it to Grouping.
        /// </summary>
        internal enum ReferenceKind
        {
            NotFound = 0,
            Direct = 1,
            InAggregate = 2
        }

        /// <summary>
        /// How a clause relates to the smallest unsupported rank: ranks below it are Pushed, the
        /// rank itself can be Partial, and ranks above it are NotPushed.
        /// </summary>
        internal enum PushState
        {
            NotPushed = 0,
            Partial = 1,
            Pushed = 2
        }

        private EvdeFen.Sql.SqlStatement _statement;
        /// <summary>
        /// True only when the evaluation result supplied an unsupported-operations dictionary; a
        /// dictionary built here leaves it false.
        /// </summary>
        private bool _hasUnsupported;
        /// <summary>
        /// Starts at Full and UpdateHighestRank only ever lowers it, so it holds the smallest rank
        /// seen.
        /// </summary>
        private EvdeFen.Sql.OperationRank _highestRank = EvdeFen.Sql.OperationRank.Full;
        private AliasDictionary<EvdeFen.Sql.OperationRank, ItemList<object>> _unsupported = new AliasDictionary<EvdeFen.Sql.OperationRank, ItemList<object>>();
        private EvdeFen.Sql.ResultInfo _resultInfo = EvdeFen.Sql.ResultInfo.None;
        public PushdownAnalysis(EvdeFen.Sql.SqlStatement statement)
        {
            _statement = statement;
        }
        internal void Analyze(EvdeFen.Sql.IQueryEvaluationResult result, bool filterAll)
        {
            _unsupported = result.GetUnsupportedOperations();
            ItemList<object> elements = result.GetUnsupportedElements();
            _resultInfo = result.GetResultInfo();
            _hasUnsupported = _unsupported != null;
            // When the result gives no dictionary, start an empty one. With no result info, or
            // with a partial result that has no element list, every row must be filtered locally.
            // Otherwise an empty Offset entry is added so that rank still takes part in
            // UpdateHighestRank.
            if (!_hasUnsupported)
            {
                _unsupported = new AliasDictionary<EvdeFen.Sql.OperationRank, ItemList<object>>();
                if (_resultInfo == EvdeFen.Sql.ResultInfo.None || (_resultInfo == EvdeFen.Sql.ResultInfo.Partial && elements == null))
                {
                    filterAll = true;
                }
                else
                {
                    _unsupported.R(EvdeFen.Sql.OperationRank.Offset, new ItemList<object>());
                }
            }
            // The sentinel column stands for the whole WHERE clause; an existing Where list is
            // left as it is.
            if (filterAll && !_unsupported.ContainsKey(EvdeFen.Sql.OperationRank.Where))
            {
                ItemList<object> where = new ItemList<object>();
                where.Add(SentinelColumn.U);
                _unsupported.R(EvdeFen.Sql.OperationRank.Where, where);
            }
            ClassifyElements(elements);
            // Only when the result gave its own dictionary are the select-list and HAVING entries
            // rechecked, so elements that GetRankFor places lower also count at that lower rank.
            if (_hasUnsupported)
            {
                ReclassifyRank(EvdeFen.Sql.OperationRank.SelectListItem);
                ReclassifyRank(EvdeFen.Sql.OperationRank.Having);
            }
            // Runs last so that the Where, Offset and reclassified entries all take part.
            UpdateHighestRank();
        }
        private void ClassifyElements(ItemList<object> elements)
        {
            if (elements == null)
                return;
            using (ListEnumerator<object> it = elements.K())
            {
                while (it.MoveNext())
                {
                    object element = it.Current;
                    EvdeFen.Sql.OperationRank rank = GetRankFor(element);
                    AddUnsupported(element, rank);
                }
            }
        }
        /// <summary>
        /// Appends to the rank's list and creates the list on first use; the same element may sit
        /// under several ranks.
        /// </summary>
        protected void AddUnsupported(object element, EvdeFen.Sql.OperationRank rank)
        {
            ItemList<object> elements = GetElements(rank);
            if (elements == null)
            {
                elements = new ItemList<object>();
                _unsupported.R(rank, elements);
            }
            elements.Add(element);
        }
        private void UpdateHighestRank()
        {
            // Finds the key that compares lowest, starting from Full; an empty dictionary leaves
            // Full, so _highestRank keeps its value, and empty lists such as the Offset entry
            // count like any other key.
            EvdeFen.Sql.OperationRank lowest = EvdeFen.Sql.OperationRank.Full;
            foreach (EvdeFen.Sql.OperationRank rank in _unsupported.C())
            {
                if (lowest.CompareTo(rank) > 0)
                    lowest = rank;
            }
            if (_highestRank.CompareTo(lowest) > 0)
                _highestRank = lowest;
        }
        /// <summary>
        /// Checks run in a fixed order and the first match wins: WHERE criteria, HAVING, subquery
        /// forms, joins and join conditions, plain operation expressions, select list, ORDER BY
        /// spec, then the LIMIT, OFFSET, ORDER BY and GROUP BY of a select or union; anything else
        /// is None.
        /// </summary>
        private EvdeFen.Sql.OperationRank GetRankFor(object element)
        {
            if (element == SentinelColumn.U)
                return EvdeFen.Sql.OperationRank.Where;
            if (FindReference(_statement.GetCriteria(), element) != ReferenceKind.NotFound)
                return EvdeFen.Sql.OperationRank.Where;
            if (_statement is EvdeFen.Sql.SqlSelectStatement)
            {
                ReferenceKind kind = FindReference(((EvdeFen.Sql.SqlSelectStatement)_statement).GetHavingClause(), element);
                if (kind != ReferenceKind.NotFound)
                    return kind == ReferenceKind.Direct ? EvdeFen.Sql.OperationRank.Having : EvdeFen.Sql.OperationRank.Grouping;
            }
            if (element is EvdeFen.Sql.SqlSubQueryExpression || element is EvdeFen.Sql.SqlConditionExists || element is EvdeFen.Sql.SqlConditionInSelect)
                return EvdeFen.Sql.OperationRank.SubSelect;
            if (element is EvdeFen.Sql.SqlJoin)
                return EvdeFen.Sql.OperationRank.Join;

            EvdeFen.Sql.SqlTable table = _statement.GetTable();
            EvdeFen.Sql.SqlJoin join = table.GetJoin();
            // Walks the join chain from the statement's table and checks each join's condition;
            // the loop ends at the first joined table that has no further join.
            while (join != null)
            {
                table = join.GetTable();
                if (FindReference(join.GetCondition(), element) != ReferenceKind.NotFound)
                    return EvdeFen.Sql.OperationRank.Join;
                join = table.GetJoin();
            }

            // Operation expressions not found in an earlier clause become None before the select
            // list is searched, so only other expressions can rank as SelectListItem.
            if (element is EvdeFen.Sql.SqlOperationExpression)
                return EvdeFen.Sql.OperationRank.None;
            if (element is EvdeFen.Sql.SqlExpression)
            {
                foreach (EvdeFen.Sql.SqlColumn column in _statement.GetColumns())
                {
                    ReferenceKind kind = FindReference(column, element);
                    if (kind != ReferenceKind.NotFound)
                        return kind == ReferenceKind.Direct ? EvdeFen.Sql.OperationRank.SelectListItem : EvdeFen.Sql.OperationRank.Grouping;
                }
            }
            if (element is EvdeFen.Sql.SqlOrderSpec)
                return EvdeFen.Sql.OperationRank.OrderBy;

            if (_statement is EvdeFen.Sql.SqlSelectStatement)
            {
                EvdeFen.Sql.SqlSelectStatement select = (EvdeFen.Sql.SqlSelectStatement)_statement;
                // Limit and offset are matched by object identity, not by value.
                if ((object)select.GetLimitExpr() == element)
                    return EvdeFen.Sql.OperationRank.Limit;
                if ((object)select.GetOffsetExpr() == element)
                    return EvdeFen.Sql.OperationRank.Offset;
                ReferenceKind kind = FindReferenceInOrderBy(select.GetOrderBy(), element);
                if (kind != ReferenceKind.NotFound)
                    return kind == ReferenceKind.Direct ? EvdeFen.Sql.OperationRank.OrderBy : EvdeFen.Sql.OperationRank.Grouping;
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> groupBy = select.GetGroupBy();
                if (groupBy != null)
                {
                    foreach (EvdeFen.Sql.SqlExpression expr in groupBy)
                    {
                        if (FindReference(expr, element) != ReferenceKind.NotFound)
                            return EvdeFen.Sql.OperationRank.Grouping;
                    }
                }
            }
            if (_statement is EvdeFen.Sql.SqlSelectUnionStatement)
            {
                EvdeFen.Sql.SqlSelectUnionStatement union = (EvdeFen.Sql.SqlSelectUnionStatement)_statement;
                if ((object)union.GetLimitExpr() == element)
                    return EvdeFen.Sql.OperationRank.Limit;
                if ((object)union.GetOffsetExpr() == element)
                    return EvdeFen.Sql.OperationRank.Offset;
                ReferenceKind kind = FindReferenceInOrderBy(union.GetOrderBy(), element);
                if (kind != ReferenceKind.NotFound)
                    return kind == ReferenceKind.Direct ? EvdeFen.Sql.OperationRank.OrderBy : EvdeFen.Sql.OperationRank.Grouping;
            }
            return EvdeFen.Sql.OperationRank.None;
        }
        /// <summary>
        /// An element is added only under a rank that compares strictly lower, so it never enters
        /// the list being enumerated, and it also stays in its original list.
        /// </summary>
        private void ReclassifyRank(EvdeFen.Sql.OperationRank rank)
        {
            ItemList<object> elements = _unsupported.R(rank);
            if (elements == null)
                return;
            using (ListEnumerator<object> it = elements.K())
            {
                while (it.MoveNext())
                {
                    object element = it.Current;
                    EvdeFen.Sql.OperationRank actual = GetRankFor(element);
                    if (rank.CompareTo(actual) > 0)
                        AddUnsupported(element, actual);
                }
            }
        }
        private ReferenceKind FindReferenceInOrderBy(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> orderBy, object element)
        {
            if (orderBy != null)
            {
                foreach (EvdeFen.Sql.SqlOrderSpec spec in orderBy)
                {
                    ReferenceKind kind = FindReference(spec.GetExpr(), element);
                    if (kind != ReferenceKind.NotFound)
                        return kind;
                }
            }
            return ReferenceKind.NotFound;
        }
        /// <summary>
        /// Example: with _highestRank equal to OrderBy, any lower rank such as Where is Pushed, and
        /// OrderBy is Partial when its list has elements and NotPushed when it is empty. Limit and
        /// Offset at the highest rank are always NotPushed.
        /// </summary>
        private PushState GetPushState(EvdeFen.Sql.OperationRank rank)
        {
            if (_highestRank.CompareTo(rank) == 0)
            {
                ItemList<object> elements = GetElements(rank);
                if (elements == null)
                    return PushState.NotPushed;
                if (elements.j() > 0 && rank != EvdeFen.Sql.OperationRank.Limit && rank != EvdeFen.Sql.OperationRank.Offset)
                    return PushState.Partial;
                return PushState.NotPushed;
            }
            return _highestRank.CompareTo(rank) > 0 ? PushState.Pushed : PushState.NotPushed;
        }
        /// <summary>
        /// Matches by reference: the target must be the same object as expr or one of its nested
        /// parts. Conditions, criteria and operation expressions search the left side before the
        /// right, NOT conditions search their inner condition, and formula columns search their
        /// parameters.
        /// </summary>
        public static ReferenceKind FindReference(EvdeFen.Sql.SqlExpression expr, object target)
        {
            ReferenceKind kind;
            if (expr == null)
                return ReferenceKind.NotFound;
            if (target == (object)expr)
            {
                // An exact hit on a formula column whose name passes the check counts as
                // InAggregate.
                bool aggregate = expr is EvdeFen.Sql.SqlFormulaColumn && ColumnNameChecker.m(((EvdeFen.Sql.SqlFormulaColumn)expr).GetColumnName());
                return aggregate ? ReferenceKind.InAggregate : ReferenceKind.Direct;
            }
            if (expr is EvdeFen.Sql.SqlCondition)
            {
                EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)expr;
                kind = FindReference(condition.GetLeft(), target);
                return kind != ReferenceKind.NotFound ? kind : FindReference(condition.GetRight(), target);
            }
            if (expr is EvdeFen.Sql.SqlCriteria)
            {
                EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)expr;
                kind = FindReference(criteria.GetLeft(), target);
                return kind != ReferenceKind.NotFound ? kind : FindReference(criteria.GetRight(), target);
            }
            if (expr is EvdeFen.Sql.SqlConditionNot)
                return FindReference(((EvdeFen.Sql.SqlConditionNot)expr).GetCondition(), target);
            if (expr is EvdeFen.Sql.SqlFormulaColumn)
            {
                EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn)expr;
                bool aggregate = ColumnNameChecker.m(formula.GetColumnName());
                foreach (EvdeFen.Sql.SqlExpression parameter in formula.GetParameters())
                {
                    kind = FindReference(parameter, target);
                    // A match anywhere under such a formula is reported as InAggregate, overriding
                    // the inner kind.
                    if (kind != ReferenceKind.NotFound)
                        return aggregate ? ReferenceKind.InAggregate : kind;
                }
            }
            else if (expr is EvdeFen.Sql.SqlOperationExpression)
            {
                EvdeFen.Sql.SqlOperationExpression operation = (EvdeFen.Sql.SqlOperationExpression)expr;
                kind = FindReference(operation.GetLeft(), target);
                if (kind != ReferenceKind.NotFound)
                    return kind;
                kind = FindReference(operation.GetRight(), target);
                if (kind != ReferenceKind.NotFound)
                    return kind;
            }
            return ReferenceKind.NotFound;
        }
        public bool HasUnsupportedOperations()
        {
            return _hasUnsupported;
        }
        /// <summary>
        /// With no unsupported operations, LIMIT goes down only for a partial result with no Limit
        /// elements and no positive offset. For example, offset 5 gives false, and offset 0 with
        /// Partial info and no Limit list gives true.
        /// </summary>
        public bool CanPushLimit(int offset)
        {
            if (!_hasUnsupported)
            {
                ItemList<object> limits = GetElements(EvdeFen.Sql.OperationRank.Limit);
                bool noLimitIssues = limits == null || limits.j() == 0;
                return noLimitIssues && _resultInfo == EvdeFen.Sql.ResultInfo.Partial && !(offset > 0);
            }
            return GetPushState(EvdeFen.Sql.OperationRank.Limit) == PushState.Pushed;
        }
        public bool CanPushOffset()
        {
            return GetPushState(EvdeFen.Sql.OperationRank.Offset) == PushState.Pushed;
        }
        /// <summary>
        /// ORDER BY and WHERE may also go down when only partly supported, unlike LIMIT and OFFSET,
        /// which need Pushed.
        /// </summary>
        public bool CanPushOrderBy()
        {
            return GetPushState(EvdeFen.Sql.OperationRank.OrderBy) != PushState.NotPushed;
        }
        public bool CanPushWhere()
        {
            return GetPushState(EvdeFen.Sql.OperationRank.Where) != PushState.NotPushed;
        }
        public ItemList<object> GetElements(EvdeFen.Sql.OperationRank rank)
        {
            // Returns null, not an empty list, for a rank with no entry.
            ItemList<object> c = _unsupported.ContainsKey(rank) ? _unsupported.R(rank) : null;
            return c;
        }
        public EvdeFen.Sql.ResultInfo GetResultInfo()
        {
            return _resultInfo;
        }
        public EvdeFen.Sql.SqlStatement GetStatement()
        {
            return _statement;
        }
        public EvdeFen.Sql.OperationRank GetHighestRank()
        {
            return _highestRank;
        }
        /// <summary>
        /// The first factory that yields a non-null handler supplies the result, and null is
        /// returned when none does. The nested rank-specific builder is tried only when the result
        /// reported unsupported operations. ReleaseHandler runs on every exit with the last handler
        /// created.
        /// </summary>
        public EvdeFen.Sql.IResultSet CreateResultSet(EvdeFen.Sql.SqlQueryStatement query, EvdeFen.Sql.QueryParameterCollection parameters, int count, IDataSource source, EvdeFen.Sql.IDataConnection connection)
        {
            ResultHandler handler = null;
            try
            {
                EvdeFen.Sql.IFunctionResolver resolver = connection.GetFunctionResolver(query);
                HandlerFactory factory = new StandardHandlerFactory(query, resolver);
                handler = CreateHandler(factory, source);
                if (handler != null)
                    return handler.P(parameters, count);

                factory = new FallbackHandlerFactory(query, resolver);
                handler = CreateHandler(factory, source);
                if (handler != null)
                    return handler.P(parameters, count);

                if (!_hasUnsupported)
                    return null;

                StatementBuilder2 builder = StatementBuilder2.CreateForRank(this);
                factory = new NestedHandlerFactory(builder, query, resolver);
                handler = CreateHandler(factory, source);
                if (handler != null)
                    return handler.P(parameters, count);
                return null;
            }
            finally
            {
                ReleaseHandler(handler);
            }
        }
        private ResultHandler CreateHandler(HandlerFactory factory, IDataSource source)
        {
            return factory.w(source);
        }
        private void ReleaseHandler(ResultHandler handler)
        {
        }
    }
}
