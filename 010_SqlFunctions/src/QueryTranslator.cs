/*
 * Works out how much of a SQL statement can be pushed down to the data source, and on request
 * builds a result set for it. Analyze takes a capability evaluation result and fills a table from
 * each operation rank to the elements that rank cannot handle. It places each unsupported element
 * by locating it in the statement tree, then lowers finalRank to the lowest rank present. The
 * pushability checks read that table and finalRank, so they reflect the evaluation only after
 * Analyze. CreateResultSet tries a fixed series of rewriters, then a stage chosen from finalRank
 * when the driver supplied the table.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// リソース問合せ分析クラス。
    /// リソースから返却するデータの優先順
    /// を明確にするのに使用する。
    /// </summary>
    internal partial class QueryTranslator
    {
        /// <summary>
        /// 問合せ文
        /// </summary>
        private SqlStatement statement;

        /// <summary>
        /// 問合せ文が既にドライバから提供されているか。
        /// </summary>
        private bool providedByDriver;

        /// <summary>
        /// 未決定の文にたいするドライバからのヒント情報。
        /// </summary>
        private TypedHashtable<Object, Object> executionTips;

        /// <summary>
        /// 未サポートの機能。
        /// </summary>
        private TypedHashtable<OperationRank, RecordList<Object>> unsupportedOperations
                      = new TypedHashtable<OperationRank, RecordList<Object>>();

        /// <summary>
        /// 結果の精度。
        /// </summary>
        private ResultInfo resultInfo = ResultInfo.None;

        /// <summary>
        /// 最終的な問合せ機能優先度。
        /// </summary>
        private OperationRank finalRank = OperationRank.Full;

        /// <summary>
        /// データ問合せクラス。
        /// </summary>
        private ColumnResolver columnResolver;

        /// <summary>
        /// リソース問合せヘルパークラス。
        /// </summary>
        private ExecutionSettings settings;

        /// <summary>
        /// ファンクションリゾルバー。
        /// </summary>
        private IDataSession session;

        /// <summary>
        /// The ColumnResolver is built from the same session that GetFunctionResolver returns. The
        /// unsupported table starts empty and finalRank starts at Full until Analyze runs.
        /// </summary>
        public QueryTranslator(SqlStatement statement, IDataSession session, ExecutionSettings settings)
        {
            this.statement = statement;
            columnResolver = new ColumnResolver(session);
            this.settings = settings;
            this.session = session;
        }

        /// <summary>
        /// 未サポートの問合せ文機能結果を設定する。
        /// </summary>
        /// <param name="result">未サポートの問合せ文機能結果。</param>
        /// <param name="forceWhere">
        /// サポート能力情報。未サポートデータ取得機能がnull
        /// の場合に、完全な能力情報を返却する。
        /// </param>
        internal void Analyze(IQueryEvaluationResult result, bool forceWhere)
        {
            // A null table here means the driver gave no per-operation breakdown. providedByDriver
            // records this and later selects between two paths in IsLimitPushable,
            // CanPushdownWholeQuery, the Reclassify step and CreateResultSet.
            unsupportedOperations = result.GetUnsupportedOperations();
            RecordList<Object> elements = result.GetUnsupportedElements();
            resultInfo = result.GetResultInfo();
            executionTips = result.GetExecutionTips();
            providedByDriver = unsupportedOperations != null;
            if (!providedByDriver)
            {
                unsupportedOperations = new TypedHashtable<OperationRank, RecordList<Object>>();
                // Without a driver table, no precision info, or a partial result with no element
                // list, is treated as if WHERE itself cannot be pushed. Otherwise only Offset is
                // marked, with an empty list, which keeps finalRank no higher than Offset.
                if ((resultInfo == ResultInfo.None)
                        || ((resultInfo == ResultInfo.Partial)
                               && (elements == null)))
                {
                    forceWhere = true;
                }
                else
                {
                    unsupportedOperations.Put(OperationRank.Offset, new RecordList<object>());
                }
            }
            // The pending marker gives Where a non-empty list, so GetPushdownState reports Where
            // as Partial rather than Unsupported when finalRank ends at Where. An existing Where
            // entry is left unchanged.
            if (forceWhere && !unsupportedOperations.ContainsKey(OperationRank.Where))
            {
                RecordList<Object> pending = new RecordList<Object>();
                pending.Add(SqlCapabilityEvaluator2.PendingMarker);
                unsupportedOperations.Put(OperationRank.Where, pending);
            }
            // Elements are placed after the defaults above, so their ranks join the same table
            // before the final rank is computed.
            ApplyUnsupportedElements(elements);
            // Only for a driver-supplied table, SELECT-list and HAVING elements are also copied to
            // a lower rank when their position in the statement calls for one.
            if (providedByDriver)
            {
                Reclassify(OperationRank.SelectListItem);
                Reclassify(OperationRank.Having);
            }
            // Runs last so that every key added above counts towards finalRank.
            UpdateFinalRank();
        }

        /// <summary>
        /// 未サポートの問合せ機能要素に基づき、
        /// 問合せ機能情報を更新する
        /// </summary>
        private void ApplyUnsupportedElements(RecordList<Object> elements)
        {
            // A null list adds nothing, and the ranks Analyze has already set stay as they are.
            if (elements == null)
            {
                return;
            }
            using (ItemEnumerator<Object> enumerator = elements.CreateEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Object element = (Object)enumerator.Current;
                    // Each element goes under the first rank GetElementRank finds for it,
                    // including None when the element is found nowhere.
                    OperationRank rank = GetElementRank(element);
                    AddElement(element, rank);
                }
            }
        }

        /// <summary>
        /// 問合せ要素が未対応である設定する。
        /// </summary>
        protected void AddElement(Object element, OperationRank rank)
        {
            // A list is created on first use for each rank. Elements are appended without a
            // duplicate check.
            RecordList<Object> elements = GetElements(rank);
            if (elements == null)
            {
                elements = new RecordList<Object>();
                unsupportedOperations.Put(rank, elements);
            }
            elements.Add(element);
        }

        /// <summary>
        /// 未サポートの問合せ機能に基づき、
        /// 問合せ機能情報を更新する
        /// </summary>
        private void UpdateFinalRank()
        {
            // Starting from Full, the loop keeps whichever key compares lowest under the enum's
            // order; with an empty table, lowest stays Full.
            OperationRank lowest = OperationRank.Full;
            foreach (OperationRank rank in unsupportedOperations.GetKeys())
            {
                if (lowest.CompareTo(rank) > 0)
                {
                    lowest = rank;
                }
            }
            // finalRank only ever moves down across repeated calls. For example, with keys Where
            // and Offset it becomes whichever of the two compares lower, unless it is already
            // lower.
            if (finalRank.CompareTo(lowest) > 0)
            {
                finalRank = lowest;
            }
        }

        /// <summary>
        /// 未サポートの問合せ要素に基き、
        /// 未サポートの問合せ要素の順序を計算する
        /// </summary>
        private OperationRank GetElementRank(Object element)
        {
            // Checks run in a fixed order and the first match wins, so an element inside the WHERE
            // criteria ranks Where even if it also appears in the select list. Both evaluator
            // markers are matched by reference before any tree search.
            if (element == SqlCapabilityEvaluator2.PendingMarker)
            {
                return OperationRank.Where;
            }
            if (element == SqlCapabilityEvaluator2.NullMarker)
            {
                return OperationRank.Grouping;
            }
            if (FindExpressionConflict(statement.GetCriteria(), element) != ConflictKind.None)
            {
                return OperationRank.Where;
            }
            if (statement is SqlSelectStatement)
            {
                // A direct hit in HAVING ranks Having, while a hit found beneath an aggregate
                // function ranks Grouping.
                ConflictKind havingKind = FindExpressionConflict((statement as SqlSelectStatement).GetHavingClause(), element);
                if (havingKind != ConflictKind.None)
                {
                    return havingKind == ConflictKind.Direct ? OperationRank.Having : OperationRank.Grouping;
                }
            }
            // Subquery-bearing elements are ranked by type alone, before the join chain or select
            // list is searched.
            if ((element is SqlSubQueryExpression)
                          || (element is SqlConditionExists)
                          || (element is SqlConditionInSelect))
            {
                return OperationRank.SubSelect;
            }
            if (element is SqlJoin)
            {
                return OperationRank.Join;
            }
            SqlTable table = statement.GetTable();
            SqlJoin join = table.GetJoin();
            // Walks the chain of joined tables from the statement's main table and tests each
            // join's condition; the loop ends at a table with no further join.
            while (join != null)
            {
                table = join.GetTable();
                if (FindExpressionConflict(join.GetCondition(), element) != ConflictKind.None)
                {
                    return OperationRank.Join;
                }
                join = table.GetJoin();
            }
            // An operation expression found in none of the places above ranks None and is not
            // searched for in the select list.
            if (element is SqlOperationExpression)
            {
                return OperationRank.None;
            }
            if (element is SqlExpression)
            {
                // For other expressions, a hit in a select column ranks SelectListItem when direct
                // and Grouping when beneath an aggregate.
                foreach (SqlColumn column in statement.GetColumns())
                {
                    ConflictKind columnKind = FindExpressionConflict(column, element);
                    if (columnKind != ConflictKind.None)
                    {
                        return (columnKind == ConflictKind.Direct)
                                      ? OperationRank.SelectListItem
                                      : OperationRank.Grouping;
                    }
                }
            }
            if (element is SqlOrderSpec)
            {
                return OperationRank.OrderBy;
            }
            if (statement is SqlSelectStatement)
            {
                SqlSelectStatement select
                       = statement as SqlSelectStatement;
                // LIMIT and OFFSET are matched by reference against the statement's own
                // expressions, not searched inside.
                if (select.GetLimitExpr() == element)
                {
                    return OperationRank.Limit;
                }
                if (select.GetOffsetExpr() == element)
                {
                    return OperationRank.Offset;
                }
                ConflictKind orderKind = FindOrderByConflict(select.GetOrderBy(), element);
                if (orderKind != ConflictKind.None)
                {
                    return (orderKind == ConflictKind.Direct)
                                  ? OperationRank.OrderBy
                                  : OperationRank.Grouping;
                }
                // Any hit within a GROUP BY expression ranks Grouping, whatever its conflict kind.
                SqlCollection<SqlExpression> groupBy
                       = select.GetGroupBy();
                if (groupBy != null)
                {
                    foreach (SqlExpression expression in groupBy)
                    {
                        if (FindExpressionConflict(expression, element) != ConflictKind.None)
                        {
                            return OperationRank.Grouping;
                        }
                    }
                }
            }
            // Union statements get the same LIMIT, OFFSET and ORDER BY checks, but no HAVING or
            // GROUP BY search.
            if (statement is SqlSelectUnionStatement)
            {
                SqlSelectUnionStatement union
                       = statement as SqlSelectUnionStatement;
                if (union.GetLimitExpr() == element)
                {
                    return OperationRank.Limit;
                }
                if (union.GetOffsetExpr() == element)
                {
                    return OperationRank.Offset;
                }
                ConflictKind orderKind = FindOrderByConflict(union.GetOrderBy(), element);
                if (orderKind != ConflictKind.None)
                {
                    return (orderKind == ConflictKind.Direct)
                                  ? OperationRank.OrderBy
                                  : OperationRank.Grouping;
                }
            }
            return OperationRank.None;
        }

        /// <summary>
        /// 該当する要素又は該当する要素を含む未サポートの問合せ機能
        /// に基づき、未サポートの問合せ機能情報を更新する
        /// </summary>
        /// <param name="rank">ドライバからの問合せ機能</param>
        private void Reclassify(OperationRank rank)
        {
            // Each element listed under rank is ranked again. An element whose own rank compares
            // lower is also added under that lower rank, and its entry under rank stays. For
            // example, an element in the SelectListItem list that GetElementRank places at Where
            // is added to the Where list.
            RecordList<Object> elements = unsupportedOperations.GetItem(rank);
            if (elements == null)
            {
                return;
            }
            using (ItemEnumerator<Object> enumerator = elements.CreateEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Object element = (Object)enumerator.Current;
                    OperationRank elementRank = GetElementRank(element);
                    // Elements whose computed rank is equal or higher are skipped, so nothing is
                    // added to the list being enumerated.
                    if (rank.CompareTo(elementRank) <= 0)
                    {
                        continue;
                    }
                    AddElement(element, elementRank);
                }
            }
        }

        /// <summary>
        /// 問合せ列指定クレームの未サポートの機能に基き、
        /// 未サポートの問合せ要素の順序を計算する。
        /// </summary>
        private ConflictKind FindOrderByConflict(SqlCollection<SqlOrderSpec> orderBy, Object element)
        {
            // Specs are searched in order and the first one containing the element decides the
            // kind; a null ORDER BY gives None.
            if (orderBy != null)
            {
                foreach (SqlOrderSpec spec in orderBy)
                {
                    ConflictKind kind = FindExpressionConflict(spec.GetExpr(), element);
                    if (kind != ConflictKind.None)
                    {
                        return kind;
                    }
                }
            }
            return ConflictKind.None;
        }

        private MockQueryExecutor RewriteWith(AggregateRewriterBase rewriter, ExecutionContext context)
        {
            MockQueryExecutor executor = rewriter.Rewrite(context);
            return executor;
        }

        private void ReleaseExecutor(MockQueryExecutor executor)
        {
        }

        /// <summary>
        /// ソース・データ取得の能力を判定する。
        /// </summary>
        /// <param name="rank">どのようなAPIの対応をテストすべきか。</param>
        private PushdownState GetPushdownState(OperationRank rank)
        {
            RecordList<Object> elements;
            PushdownState state;
            // When rank is the final rank, it is Partial only if its list holds elements and it is
            // neither Limit nor Offset; a missing or empty list, or Limit or Offset, is
            // Unsupported. Otherwise ranks below finalRank are Supported and ranks above it are
            // Unsupported. For example, with finalRank at Where and the pending marker in its
            // list, Where gives Partial.
            if (finalRank.CompareTo(rank) == 0)
            {
                elements = GetElements(rank);
                if (elements == null)
                {
                    state = PushdownState.Unsupported;
                }
                else if ((elements.CountItems() > 0)
                              && (rank != OperationRank.Limit)
                              && (rank != OperationRank.Offset))
                {
                    state = PushdownState.Partial;
                }
                else
                {
                    state = PushdownState.Unsupported;
                }
            }
            else
            {
                state = (finalRank.CompareTo(rank) > 0) ? PushdownState.Supported : PushdownState.Unsupported;
            }
            return state;
        }

        /// <summary>
        /// 式の中で要素が見つかった位置の種類を返却する。
        /// </summary>
        /// <param name="expression">問合せ要素。</param>
        /// <param name="element">もしこれが見つかれば要素が台座しているか。</param>
        /// <returns>もし一致しなければ、一致しないことを意味する。</returns>
        public static ConflictKind FindExpressionConflict(SqlExpression expression, Object element)
        {
            // Searches the tree depth-first, left side first, matching the element by reference
            // and stopping at the first hit. A hit on the expression itself is Aggregate only when
            // that expression is a formula column with an aggregate name; otherwise it is Direct.
            if (expression == null)
            {
                return ConflictKind.None;
            }
            if (element == (Object)expression)
            {
                bool aggregate = (expression is SqlFormulaColumn)
                                && ColumnResolver2.IsAggregateName((expression as SqlFormulaColumn).GetColumnName());
                return aggregate ? ConflictKind.Aggregate : ConflictKind.Direct;
            }
            if (expression is SqlCondition)
            {
                SqlCondition condition = expression as SqlCondition;
                ConflictKind left = FindExpressionConflict(condition.GetLeft(), element);
                if (left != ConflictKind.None)
                {
                    return left;
                }
                return FindExpressionConflict(condition.GetRight(), element);
            }
            if (expression is SqlCriteria)
            {
                SqlCriteria criteria = expression as SqlCriteria;
                ConflictKind left = FindExpressionConflict(criteria.GetLeft(), element);
                if (left != ConflictKind.None)
                {
                    return left;
                }
                return FindExpressionConflict(criteria.GetRight(), element);
            }
            if (expression is SqlConditionNot)
            {
                return FindExpressionConflict((expression as SqlConditionNot).GetCondition(), element);
            }
            if (expression is SqlFormulaColumn)
            {
                SqlFormulaColumn formula = expression as SqlFormulaColumn;
                bool aggregate = ColumnResolver2.IsAggregateName(formula.GetColumnName());
                // Any hit inside the arguments of an aggregate call is reported as Aggregate,
                // whatever the inner kind. Inside other formula columns the inner kind passes
                // through unchanged.
                foreach (SqlExpression parameter in formula.GetParameters())
                {
                    ConflictKind kind = FindExpressionConflict(parameter, element);
                    if (kind != ConflictKind.None)
                    {
                        return aggregate ? ConflictKind.Aggregate : kind;
                    }
                }
            }
            else if (expression is SqlOperationExpression)
            {
                SqlOperationExpression operation = expression as SqlOperationExpression;
                ConflictKind left = FindExpressionConflict(operation.GetLeft(), element);
                if (left != ConflictKind.None)
                {
                    return left;
                }
                ConflictKind right = FindExpressionConflict(operation.GetRight(), element);
                if (right != ConflictKind.None)
                {
                    return right;
                }
            }
            // Expression types not handled above, and handled types with no hit, give None.
            return ConflictKind.None;
        }

        public bool HasUnsupportedOperations()
        {
            // Reports whether Analyze received a driver-supplied table, not whether that table has
            // any entries.
            bool result = providedByDriver;
            return result;
        }

        /// <summary>
        /// LIMIT節をサポートする
        /// </summary>
        /// <param name="limit">LIMIT値を計算できない際のフェールセーフの値。</param>
        /// <returns>指定した値で計測したLIMIT句のサポートの可能性。</returns>
        public bool IsLimitPushable(int limit)
        {
            bool pushable;
            if (!providedByDriver)
            {
                RecordList<Object> elements
                        = GetElements(OperationRank.Limit);
                // Without a driver table, LIMIT is pushable only when no Limit elements are
                // recorded, the result is Partial and the given limit is zero or negative. For
                // example, limit 0 gives true and limit 10 gives false. With a driver table, the
                // rank state alone decides.
                bool empty = (elements == null) || (elements.CountItems() == 0);
                pushable = (empty && (resultInfo == ResultInfo.Partial)
                           && !(limit > 0));
            }
            else
            {
                pushable = GetPushdownState(OperationRank.Limit) == PushdownState.Supported;
            }
            return pushable;
        }

        /// <summary>
        /// 先行のK n行を読み飛ばす。
        /// </summary>
        public bool IsOffsetPushable()
        {
            // Offset counts only when it ranks below finalRank; being the final rank is never
            // enough, because GetPushdownState never returns Partial for Offset.
            bool result = GetPushdownState(OperationRank.Offset) == PushdownState.Supported;
            return result;
        }

        /// <summary>
        /// Order by句をサポートする。
        /// </summary>
        public bool CanPushdownWholeQuery()
        {
            // The first decisive check returns. A supported ORDER BY is enough; otherwise no
            // precision info, an unsupported WHERE, or any recorded ORDER BY, grouping, HAVING or
            // join elements rule the query out.
            if (GetPushdownState(OperationRank.OrderBy) == PushdownState.Supported)
            {
                return true;
            }
            if (resultInfo == ResultInfo.None)
            {
                return false;
            }
            if (GetPushdownState(OperationRank.Where) == PushdownState.Unsupported)
            {
                return false;
            }
            RecordList<Object> elements
                    = GetElements(OperationRank.OrderBy);
            if ((elements != null) && (elements.CountItems() > 0))
            {
                return false;
            }
            elements = GetElements(OperationRank.Grouping);
            if ((elements != null) && (elements.CountItems() > 0))
            {
                return false;
            }
            elements = GetElements(OperationRank.Having);
            if ((elements != null) && (elements.CountItems() > 0))
            {
                return false;
            }
            elements = GetElements(OperationRank.Join);
            if ((elements != null) && (elements.CountItems() > 0))
            {
                return false;
            }
            // With a driver table, nothing further is checked.
            if (providedByDriver)
            {
                return true;
            }
            // Without a driver table, only a plain non-join SELECT with no HAVING, no GROUP BY
            // items and a non-empty ORDER BY can qualify. Even then it needs a LIMIT or OFFSET
            // whose rank has recorded elements; every other case gives false.
            if (!(statement is SqlSelectStatement))
            {
                return false;
            }
            SqlSelectStatement select
                   = statement as SqlSelectStatement;
            if (select.IsJoinQuery())
            {
                return false;
            }
            SqlConditionNode having
                   = select.GetHavingClause();
            if (having != null)
            {
                return false;
            }
            SqlCollection<SqlExpression> groupBy
                   = select.GetGroupBy();
            if ((groupBy != null) && (groupBy.Size() > 0))
            {
                return false;
            }
            SqlCollection<SqlOrderSpec> orderBy
                   = select.GetOrderBy();
            if ((orderBy == null)
                       || (orderBy.Size() == 0))
            {
                return false;
            }
            SqlExpression limitExpr = select.GetLimitExpr();
            if (limitExpr != null)
            {
                elements = GetElements(OperationRank.Limit);
                if ((elements != null)
                            && (elements.CountItems() > 0))
                {
                    return true;
                }
            }
            SqlExpression offsetExpr = select.GetOffsetExpr();
            if (offsetExpr != null)
            {
                elements = GetElements(OperationRank.Offset);
                if ((elements != null)
                            && (elements.CountItems() > 0))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Where句をサポートする。
        /// </summary>
        public bool IsWherePushable()
        {
            // Partial counts as pushable here, unlike IsOffsetPushable and the driver path of
            // IsLimitPushable, which require Supported.
            bool result = GetPushdownState(OperationRank.Where) != PushdownState.Unsupported;
            return result;
        }

        public RecordList<Object> GetElements(OperationRank rank)
        {
            // Gives null for a rank with no key; the callers here check for null before using the
            // list.
            RecordList<Object> elements = unsupportedOperations.ContainsKey(rank) ? unsupportedOperations.GetItem(rank) : null;
            return elements;
        }

        public ResultInfo GetResultInfo()
        {
            ResultInfo result = resultInfo;
            return result;
        }

        public SqlStatement GetStatement()
        {
            SqlStatement result = statement;
            return result;
        }

        /// <summary>
        /// 最終的に問合せ可能な機能優先度を返却する。
        /// </summary>
        public OperationRank GetPushdownRank()
        {
            OperationRank result = finalRank;
            return result;
        }

        /// <summary>
        /// 結果セットを返却する。
        /// </summary>
        public IResultSet CreateResultSet(IDataStatement dataStatement, QueryParameterCollection parameters,
                                      int maxRows, ExecutionContext context, IDataSession dataSession)
        {
            MockQueryExecutor executor = null;
            // The query and function resolver come from the data statement and session passed in,
            // not from the statement given to the constructor.
            SqlQueryStatement query = dataStatement.GetQuery().GetQuery().GetSelect();
            IFunctionResolver resolver = dataSession.GetFunctionResolver(query);
            AggregateRewriterBase rewriter;
            try
            {
                // The count, min/max and OVER-clause rewriters are tried in that order. The first
                // one that returns a non-null executor runs the query with the parameters and row
                // cap, and the search ends.
                rewriter = new CountAggregateRewriter(dataStatement, resolver);
                executor = RewriteWith(rewriter, context);
                if (executor != null)
                {
                    return executor.Execute(parameters, maxRows);
                }
                rewriter = new MinMaxAggregateRewriter(dataStatement, resolver);
                executor = RewriteWith(rewriter, context);
                if (executor != null)
                {
                    return executor.Execute(parameters, maxRows);
                }
                rewriter = new OverClauseRewriter(dataStatement, resolver);
                executor = RewriteWith(rewriter, context);
                if (executor != null)
                {
                    return executor.Execute(parameters, maxRows);
                }
                // Without a driver table, no stage-based rewrite is tried and the caller gets
                // null.
                if (!providedByDriver)
                {
                    return null;
                }
                // The stage class is chosen from finalRank as Analyze left it.
                QueryStage stage = QueryStage.CreateStage(this);
                rewriter = new ExternalQueryRewriter(stage, dataStatement, resolver);
                executor = RewriteWith(rewriter, context);
                if (executor != null)
                {
                    return executor.Execute(parameters, maxRows);
                }
                return null;
            }
            finally
            {
                // Receives whichever executor was assigned last, which may be null.
                ReleaseExecutor(executor);
            }
        }

        public Object GetExecutionTip(SqlExpression expression)
        {
            // Gives null when no tips were supplied or the expression has no entry; the expression
            // object itself is the lookup key.
            return (executionTips == null || !executionTips.ContainsKey(expression)) ? null : executionTips.GetItem(expression);
        }

        public ColumnResolver GetTranslator()
        {
            ColumnResolver result = columnResolver;
            return result;
        }

        public ExecutionSettings GetMetadata()
        {
            ExecutionSettings result = settings;
            return result;
        }

        public IDataSession GetFunctionResolver()
        {
            IDataSession result = session;
            return result;
        }
    }
}
