/*
 * Decides how much of a parsed SQL SELECT a data connection can run itself, grading it Complete,
 * Partial or None and listing what blocks it. SetConnection must come first: it reads capability
 * flags and the criteria mode from the connection (or provider configuration) into protected
 * fields that every Is*Supported check consults. CanExecute then resets per-call state in
 * doCanExchange and walks the statement in EvaluateStatement, where each failed check lowers one
 * shared QueryEvaluationResult and records the offending element under its OperationRank.
 * Alongside sit the result type, a factory choosing a metadata provider per session, and an index
 * list matched by catalog, schema, table and column.
 */
using System;

namespace SqlFunctions
{
    using EvdeFen.Sql;
    using System.Data;

    /// <summary>
    /// Per-instance state (Query, result and the unsupported collections) is overwritten by each
    /// evaluation, so one instance handles one query at a time; CanExecute holds a lock on the
    /// instance around each evaluation. Subclasses can refine any protected virtual Is*Supported
    /// check.
    /// </summary>
    internal class SqlCapabilityEvaluator2 : IQueryEvaluation
    {
        /// <summary>
        /// Capability flags, all false until SetConnection calls SyncWithConnectionFlags; each
        /// gates one aggregate, join kind or clause in the checks below.
        /// </summary>
        protected bool CountSupported = false;
        protected bool AvgSupported = false;
        protected bool MaxSupported = false;
        protected bool MinSupported = false;
        protected bool SumSupported = false;
        protected bool CountDistinctSupported = false;
        protected bool StdevSupported = false;
        protected bool StdevpSupported = false;
        protected bool VarSupported = false;
        protected bool VarpSupported = false;
        protected bool LeftJoinSupported = false;
        protected bool RightJoinSupported = false;
        protected bool FullJoinSupported = false;
        protected bool InnerJoinSupported = false;
        protected bool CrossJoinSupported = false;
        protected bool NaturalJoinSupported = false;
        protected bool CommaJoinSupported = false;
        protected bool SubqueriesSupported = false;
        protected bool HavingSupported = false;
        protected bool OrderBySupported = false;
        protected bool GroupBySupported = false;
        protected bool LimitSupported = false;
        protected bool OffsetSupported = false;
        protected bool NestedTablesSupported = false;
        /// <summary>
        /// Criteria mode read in SyncWithConnectionFlags and tested against PartialCapabilityName
        /// in EvaluateStatement and against NoFormulaCapabilityName in the criteria and expression
        /// checks; null until a connection is set.
        /// </summary>
        protected string CriteriaCapability;
        protected IDataConnection Connection;
        /// <summary>
        /// Query under evaluation, set at the start of doCanExchange; IsColumnSupported and
        /// IsExpressionSupported read its statement to get the function resolver, so they depend on
        /// it being set.
        /// </summary>
        protected SQLQuery Query;

        /// <summary>
        /// Shared result of the current evaluation; every check lowers it through UpdateResultInfo,
        /// including the checks run for nested union branches.
        /// </summary>
        private QueryEvaluationResult result;

        /// <summary>
        /// Flat list of every recorded element across all ranks; created lazily and set to null at
        /// the start of each evaluation.
        /// </summary>
        private RecordList<object> UnsupportedElements;

        /// <summary>
        /// Map from a criteria expression to its canonical equivalent, filled by AddExecutionTip;
        /// stays null when no tip was added.
        /// </summary>
        private TypedHashtable<Object, Object> OptimizedEquivalent;

        public static string FullCapabilityName = "Full";
        public static string PartialCapabilityName = "Partial";

        public static string NoFormulaCapabilityName = "NoFormula";

        /// <summary>
        /// Distinct sentinel objects compared by reference; PendingMarker stands in as the Where
        /// element when the partial criteria mode marks the clause without naming a specific
        /// element.
        /// </summary>
        public static System.Object PendingMarker = new System.Object();

        public static System.Object NullMarker = new System.Object();

        // This method evaluates an SQL query
        public virtual IQueryEvaluationResult CanExecute(SQLQuery query)
        {
            // Serializes evaluations on this instance, because doCanExchange replaces the shared
            // fields that EvaluateStatement then fills.
            lock (this)
            {
                // For a DataConnection the query is first passed through
                // DataConnectionHelper.RemoveDuplicateColumns with the connection's API call
                // columns; any other connection evaluates the query as given.
                if (this.Connection is DataConnection)
                {
                    DataConnection dataConnection = (DataConnection)this.Connection;
                    return doCanExchange(DataConnectionHelper.RemoveDuplicateColumns(query, dataConnection.GetApiCallColumns()));
                }

                return doCanExchange(query);
            }
        }

        /// <summary>
        /// Insert, update and delete are never accepted: the result is always None with no recorded
        /// elements.
        /// </summary>
        public virtual IQueryEvaluationResult CanExecuteCUD(SQLQuery query)
        {
            IQueryEvaluationResult result = new QueryEvaluationResult(ResultInfo.None);

            return result;
        }

        /// <summary>
        /// Must be called before CanExecute, since the capability flags and CriteriaCapability are
        /// only read here; a null connection leaves Connection null, so every flag becomes false
        /// and the criteria mode comes from provider configuration.
        /// </summary>
        public void SetConnection(IDataConnection dataConnection)
        {
            this.Connection = (DataConnection)dataConnection;

            this.SyncWithConnectionFlags();
        }
        
        public IDataConnection GetConnection()
        {
            return this.Connection;
        }

        /// <summary>
        /// Returns the tips map of the most recent evaluation, the same reference handed to its
        /// result; null if that evaluation added none.
        /// </summary>
        public TypedHashtable<Object, Object> GetExecutionTips2()
        {
            return this.OptimizedEquivalent;
        }

        /// <summary>
        /// Runs every clause check in a fixed order against the shared result, and later checks can
        /// never raise a grade an earlier one lowered. Structural problems (union, select-into,
        /// tables, joins, comma lists) give None; column, where, group, having, order, limit and
        /// offset problems give Partial. Example: an unsupported ORDER BY plus a nested-query table
        /// yields None, with entries under both OrderBy and SubSelect.
        /// </summary>
        protected internal virtual IQueryEvaluationResult EvaluateStatement(SqlQueryStatement queryStatement)
        {
            // A union is graded None up front, yet both branches are still walked so their
            // problems land in the same collections; the Union rank is then marked with no
            // element.
            if (queryStatement is SqlSelectUnionStatement)
            {
                result.UpdateResultInfo(ResultInfo.None);

                var selectUnionStatement = (SqlSelectUnionStatement)queryStatement;

                EvaluateStatement(selectUnionStatement.GetLeft());
                EvaluateStatement(selectUnionStatement.GetRight());

                RecordUnsupported(null, OperationRank.Union);
            }
            else if (queryStatement is SqlSelectIntoStatement)
            {
                // SELECT INTO is always None; OperationRank.None is marked without an element.
                result.UpdateResultInfo(ResultInfo.None);

                RecordUnsupported(null, OperationRank.None);
            }

            // Each unsupported select-list column is recorded individually under SelectListItem.
            foreach (SqlColumn column in queryStatement.GetColumns())
            {
                if (!IsColumnSupported(column))
                {
                    result.UpdateResultInfo(ResultInfo.Partial);
                    RecordUnsupported(column, OperationRank.SelectListItem);
                }
            }

            // A SELECT may list several tables; other statements expose a single table.
            if (queryStatement is SqlSelectStatement)
            {
                foreach (SqlTable table in ((SqlSelectStatement)queryStatement).GetTables())
                {
                    if (!IsTableSupported(table))
                    {
                        result.UpdateResultInfo(ResultInfo.None);
                        // Each failing table is recorded under the SubSelect rank.
                        RecordUnsupported(table, OperationRank.SubSelect);
                    }
                }
            }
            else
            {
                if (!IsTableSupported(queryStatement.GetTable()))
                {
                    result.UpdateResultInfo(ResultInfo.None);
                    RecordUnsupported(queryStatement.GetTable(), OperationRank.SubSelect);
                }
            }


            // A null join collection means no joins; any join whose type is not supported lowers
            // the grade to None.
            SqlCollection<SqlJoin> joins = queryStatement.GetJoins();
            if (joins != null)
            {
                foreach (SqlJoin join in joins)
                {
                    if (!IsJoinSupported(join))
                    {
                        result.UpdateResultInfo(ResultInfo.None);
                        RecordUnsupported(join, OperationRank.Join);
                    }
                }
            }

            if (queryStatement is SqlSelectStatement)
            {
                SqlCollection<SqlTable> tables = ((SqlSelectStatement)queryStatement).GetTables();

                // A comma list of two or more tables is reported as unsupported exactly when the
                // connection does not advertise comma joins.
                if (tables != null && tables.Size() > 1 && !CommaJoinSupported)
                {
                    result.UpdateResultInfo(ResultInfo.None);
                    // The whole table collection is recorded as one element under Join.
                    RecordUnsupported(tables, OperationRank.Join);
                }
            }

            // Criteria are first walked for execution tips, then graded according to the criteria
            // mode.
            if (queryStatement.GetCriteria() != null)
            {

                // Only collects tips; it never changes the grade.
                FullyQualifyCondition(queryStatement.GetCriteria());
                // When StringUtil.sx(PartialCapabilityName, CriteriaCapability) holds, the WHERE
                // clause is graded Partial whatever its content; IsCriteriaSupported still runs
                // for its recording side effects, such as unsupported subquery expressions, and
                // its return value is ignored.
                if (StringUtil.sx(PartialCapabilityName, CriteriaCapability))
                {
                    result.UpdateResultInfo(ResultInfo.Partial);

                    IsCriteriaSupported(queryStatement.GetCriteria());

                    // PendingMarker is recorded only when the Where rank has no entry yet, for
                    // example from an earlier union branch, so it is added at most once per
                    // evaluation; it also goes into UnsupportedElements.
                    if (!this.UnsupportedOperations.ContainsKey(OperationRank.Where))
                    {
                        RecordUnsupported(PendingMarker, OperationRank.Where);
                    }
                }
                else if (!IsCriteriaSupported(queryStatement.GetCriteria()))
                {
                    // Otherwise a failing criteria tree marks Where with no element.
                    result.UpdateResultInfo(ResultInfo.Partial);
                    RecordUnsupported(null, OperationRank.Where);
                }
            }


            // Every GROUP BY expression is checked; with IsGroupingSupported as written they all
            // pass or all fail together.
            if (queryStatement.GetGroupBy() != null)
            {
                foreach (SqlExpression sqlExpression in queryStatement.GetGroupBy())
                {
                    if (!IsGroupingSupported(sqlExpression))
                    {
                        result.UpdateResultInfo(ResultInfo.Partial);
                        RecordUnsupported(sqlExpression, OperationRank.Grouping);
                    }
                }
            }

            // HAVING exists only on SELECT statements.
            if ((queryStatement is SqlSelectStatement) && ((SqlSelectStatement)queryStatement).GetHavingClause() != null)
            {
                if (!IsHavingSupported(((SqlSelectStatement)queryStatement).GetHavingClause()))
                {
                    result.UpdateResultInfo(ResultInfo.Partial);
                    RecordUnsupported(null, OperationRank.Having);
                }
            }

            // Each ORDER BY item is checked and, when rejected, recorded itself under OrderBy.
            if (queryStatement.GetOrderBy() != null)
            {
                foreach (SqlOrderSpec sqlOrderSpec in queryStatement.GetOrderBy())
                {
                    if (!IsOrderSupported(sqlOrderSpec))
                    {
                        result.UpdateResultInfo(ResultInfo.Partial);
                        RecordUnsupported(sqlOrderSpec, OperationRank.OrderBy);
                    }
                }
            }

            // A rejected limit expression is itself recorded under Limit.
            if (queryStatement.GetLimitExpr() != null)
            {
                if (!IsLimitSupported(queryStatement.GetLimitExpr()))
                {
                    result.UpdateResultInfo(ResultInfo.Partial);
                    RecordUnsupported(queryStatement.GetLimitExpr(), OperationRank.Limit);
                }
            }

            // Offset has its own check, which can accept a negative constant even when
            // OffsetSupported is false.
            if (queryStatement.GetOffsetExpr() != null)
            {
                if (!IsOffsetSupported(queryStatement.GetOffsetExpr()))
                {
                    result.UpdateResultInfo(ResultInfo.Partial);
                    RecordUnsupported(queryStatement.GetOffsetExpr(), OperationRank.Offset);
                }
            }

            // Detail collections are attached only for a Partial or None grade, so a Complete
            // result carries none of them; tips are attached in every case and may be null.
            if (result.GetResultInfo() == ResultInfo.Partial || result.GetResultInfo() == ResultInfo.None)
            {
                result.SetUnsupportedElements(UnsupportedElements);
                result.SetUnsupportedOperations(UnsupportedOperations);
            }

            result.SetExecutionTips(OptimizedEquivalent);

            return result;
        }

        /// <summary>
        /// Maps each join type to its flag; any type not listed counts as unsupported.
        /// </summary>
        protected internal virtual bool IsJoinSupported(SqlJoin join)
        {
            switch (join.GetJoinType())
            {
                case JoinType.LEFT:
                    return LeftJoinSupported;
                case JoinType.RIGHT:
                    return RightJoinSupported;
                case JoinType.FULL:
                    return FullJoinSupported;
                case JoinType.INNER:
                    return InnerJoinSupported;
                case JoinType.CROSS:
                    return CrossJoinSupported;
                case JoinType.NATURAL:
                    return NaturalJoinSupported;
                case JoinType.COMMA:
                    return CommaJoinSupported;
                default:
                    return false;
            }
        }


        /// <summary>
        /// A formula column passes only when its aggregate flag allows it, the connection's
        /// function resolver does not resolve it to a non-aggregate function, and every nested
        /// formula parameter passes too; other column kinds are decided by kind alone.
        /// </summary>
        protected internal virtual bool IsColumnSupported(SqlColumn column)
        {
            if (column is SqlFormulaColumn)
            {
                string name = column.GetColumnName();
                string str = column.GetTableName();
                // Each aggregate is tested against the column name through StringUtil.sx; COUNT
                // and COUNT_BIG share the COUNT flag.
                if (!CountSupported && (StringUtil.sx("COUNT", name) || StringUtil.sx("COUNT_BIG", name)))
                    return false;
                if (!AvgSupported && StringUtil.sx("AVG", name))
                    return false;
                if (!MaxSupported && StringUtil.sx("MAX", name))
                    return false;
                if (!MinSupported && StringUtil.sx("MIN", name))
                    return false;
                if (!SumSupported && StringUtil.sx("SUM", name))
                    return false;
                if (!CountDistinctSupported && StringUtil.sx("COUNT_DISTINCT", name))
                    return false;
                if (!StdevSupported && StringUtil.sx("STDEV", name))
                    return false;
                if (!StdevpSupported && StringUtil.sx("STDEVP", name))
                    return false;
                if (!VarSupported && StringUtil.sx("VAR", name))
                    return false;
                if (!VarpSupported && StringUtil.sx("VARP", name))
                    return false;

                // Needs this.Query to be set, which doCanExchange does before any check runs.
                if (this.Connection != null)
                {
                    // Check to see if this function is a remotable function.
                    IFunctionResolver funcResolver = this.Connection.GetFunctionResolver(this.Query.GetQuery().GetStatement());

                    if (funcResolver != null)
                    {
                        IFunction func;
                        // A lookup failure is treated as not found, so the column stays eligible
                        // instead of aborting the evaluation.
                        try
                        {
                            func = funcResolver.Lookup(column.GetColumnName(), 2, null);
                        }
                        catch (Exception e)
                        {
                            func = null;
                        }

                        // A resolved function that is not an AggregateFunction rejects the column;
                        // an unresolved name is let through.
                        if (func != null && !(func is AggregateFunction))
                        {
                            return false;
                        }

                    }

                }

                // Only parameters that are themselves formula columns are checked recursively;
                // constants and plain columns inside a formula do not affect the result.
                foreach (SqlExpression col in ((SqlFormulaColumn)column).GetParameters())
                {
                    if ((col is SqlFormulaColumn) && !IsColumnSupported((SqlColumn)col))
                        return false;
                }

                return true;
            }
            else
            {
                // Subquery columns follow SubqueriesSupported, general columns always pass, and
                // constant, operation and any other column kinds always fail.
                if (column is SqlSubQueryColumn)
                {
                    return SubqueriesSupported;

                }
                if (column is SqlGeneralColumn)
                {
                    return true;
                }
                if (column is SqlConstantColumn)
                {
                    return false;
                }
                if (column is SqlOperationColumn)
                {
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Nested-query tables depend on NestedTablesSupported; function-value tables always fail.
        /// </summary>
        protected internal virtual bool IsTableSupported(SqlTable table)
        {
            if (NestedTablesSupported == false && table.IsNestedQueryTable())
                return false;

            if (table.IsFunctionValueTable())
                return false;

            return true;
        }

        /// <summary>
        /// Walks a criteria tree: condition nodes need both sides, NOT defers to its operand,
        /// EXISTS and IN-select follow SubqueriesSupported, and a leaf comparison is inspected only
        /// in NoFormula mode or without subquery support; anything else passes.
        /// </summary>
        protected internal virtual bool IsCriteriaSupported(SqlExpression expr)
        {
            if (expr is SqlCondition)
            {
                SqlCondition cond = (SqlCondition)expr;
                // Both sides are evaluated before combining, so recording side effects happen for
                // the right side even when the left already fails.
                bool leftSupported = IsCriteriaSupported(cond.GetLeft());
                bool rightSupported = IsCriteriaSupported(cond.GetRight());
                if (leftSupported && rightSupported)
                    return true;
                return false;
            }
            if (expr is SqlConditionNot)
                return IsCriteriaSupported(((SqlConditionNot)expr).GetCondition());
            if (expr is SqlConditionExists)
            {
                return SubqueriesSupported;
            }
            // Tested before SqlCriteria, so an in-select condition is decided here; its right
            // query's table must also pass the nested-table rule.
            if (expr is SqlConditionInSelect)
            {
                if (NestedTablesSupported == false && ((SqlConditionInSelect)expr).GetRightQuery().GetTable().IsNestedQueryTable())
                {
                    return false;
                }
                return SubqueriesSupported;
            }
            // Example: with subqueries supported and StringUtil.sx(NoFormulaCapabilityName,
            // CriteriaCapability) false, a comparison is accepted without looking at its operands.
            if (expr is SqlCriteria)
            {
                if (StringUtil.sx(NoFormulaCapabilityName, CriteriaCapability) || !SubqueriesSupported)
                {
                    SqlCriteria criteria = (SqlCriteria)expr;
                    bool leftSupported = IsExpressionSupported(criteria.GetLeft());
                    bool rightSupported = IsExpressionSupported(criteria.GetRight());
                    if (leftSupported && rightSupported)
                    {

                        return true;
                    }


                    return false;
                }
            }


            return true;
        }


        /// <summary>
        /// Formula operands are inspected only in NoFormula mode, applying the same resolver rule
        /// as IsColumnSupported and requiring each parameter to pass both the criteria and
        /// expression checks; a subquery operand follows SubqueriesSupported and is recorded when
        /// rejected. Any other operand passes.
        /// </summary>
        protected internal virtual bool IsExpressionSupported(SqlExpression expr)
        {
            if (expr is SqlFormulaColumn && StringUtil.sx(NoFormulaCapabilityName, CriteriaCapability))
            {
                SqlFormulaColumn formula = (SqlFormulaColumn)expr;
                if (this.Connection != null)
                {
                    // Check to see if this function is a remotable function.
                    IFunctionResolver funcResolver = this.Connection.GetFunctionResolver(this.Query.GetQuery().GetStatement());

                    if (funcResolver != null)
                    {
                        IFunction func = null;
                        try
                        {
                            func = funcResolver.Lookup(formula.GetColumnName(), 2, null);
                        }
                        catch (Exception e)
                        {
                            func = null;
                        }

                        if (func != null && !(func is AggregateFunction))
                        {
                            return false;
                        }

                    }


                }


                foreach (SqlExpression param in formula.GetParameters())
                {
                    if (expr is SqlFormulaColumn && (!IsCriteriaSupported(param) || !IsExpressionSupported(param)))
                        return false;
                }


                return true;
            }
            else if (expr is SqlSubQueryExpression)
            {
                if (!SubqueriesSupported)
                {
                    // Recorded only in the flat element list, not under any operation rank.
                    RecordUnsupportedElement(expr);
                }
                return SubqueriesSupported;

            }
            return true;
        }


        /// <summary>
        /// Collects execution tips without grading: it descends through condition and NOT nodes
        /// and, for an IN comparison against a value list or an in-select condition whose left side
        /// is a general column, asks LookupNamedValue for a canonical value.
        /// </summary>
        private void FullyQualifyCondition(SqlExpression expr)
        {
            if (expr is SqlCondition)
            {
                SqlCondition cond = (SqlCondition)expr;
                FullyQualifyCondition(cond.GetLeft());
                FullyQualifyCondition(cond.GetRight());
            }
            else
            {
                if (expr is SqlConditionNot)
                {
                    SqlConditionNot condNot = (SqlConditionNot)expr;
                    FullyQualifyCondition(condNot.GetCondition());
                }
                else
                {
                    if (expr is SqlCriteria)
                    {
                        SqlCriteria ckr = (SqlCriteria)expr;
                        bool atw = ((ckr.GetOperator() == ComparisonType.IN && ckr.GetRight() is SqlExpressionList)
                                || expr is SqlConditionInSelect) && ckr.GetLeft() is SqlGeneralColumn;

                        if (atw)
                        {
                            // The table name comes from StringUtil.sR applied to the column's
                            // table name and the SELECT's table name.
                            String tableName = StringUtil.sR(((SqlGeneralColumn)ckr.GetLeft()).GetTableName(), Query.GetQuery().GetSelect().GetTableName());

                            Object canonical = LookupNamedValue(tableName, ((SqlCriteria)expr).GetResolvedLeftName());

                            // A null lookup adds no tip.
                            if (canonical != null)
                            {
                                AddExecutionTip(expr, canonical);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null here, so FullyQualifyCondition adds no tips unless an override returns a
        /// value.
        /// </summary>
        protected internal virtual Object LookupNamedValue(String tableAlias, String columnName)
        {
            Object canonical = null;
            return canonical;
        }


        /// <summary>
        /// A missing HAVING clause passes; otherwise HavingSupported must be set and the clause
        /// must pass the criteria walk.
        /// </summary>
        protected internal virtual bool IsHavingSupported(SqlConditionNode node)
        {
            if (node != null)
            {
                if (!HavingSupported)
                    return false;
                return IsCriteriaSupported(node);
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Depends only on the connection flag; the order specification itself is not inspected.
        /// </summary>
        protected internal virtual bool IsOrderSupported(SqlOrderSpec orderSpec)
        {
            return OrderBySupported;
        }

        /// <summary>
        /// Depends only on GroupBySupported, whatever the expression.
        /// </summary>
        protected internal virtual bool IsGroupingSupported(SqlExpression expr)
        {
            return GroupBySupported;
        }

        /// <summary>
        /// Depends only on LimitSupported, whatever the expression.
        /// </summary>
        protected internal virtual bool IsLimitSupported(SqlExpression limitExpr)
        {
            return LimitSupported;
        }

        /// <summary>
        /// A constant offset that evaluates to a negative int is accepted regardless of
        /// OffsetSupported. Example: an offset evaluating to -1 returns true; an offset of 10, a
        /// non-evaluatable offset, or one whose conversion throws falls back to OffsetSupported.
        /// </summary>
        protected internal virtual bool IsOffsetSupported(SqlExpression offsetExpr)
        {
            if (offsetExpr != null && offsetExpr.IsEvaluatable())
            {
                SqlValue value = offsetExpr.Evaluate();
                try
                {
                    int count = value.GetValueAsInt(-1);
                    if (count < 0)
                        return true;
                }
                catch (Exception e)
                {

                }
            }

            return OffsetSupported;
        }


        /// <summary>
        /// Only a DataConnection can report capabilities; any other connection, including null,
        /// reports none.
        /// </summary>
        protected internal virtual bool HasCapability(String optionName)
        {
            if (Connection is DataConnection)
                return ((DataConnection)Connection).IsConnectionPropertySupported(optionName);
            return false;
        }

        /// <summary>
        /// Returns the operator list from ProviderConfig.GetSqlOperators unchanged.
        /// </summary>
        protected internal virtual String[] GetSupportedFunctions()
        {
            String[] list = ProviderConfig.GetSqlOperators();
            return list;
        }

        /// <summary>
        /// Ensures the rank has a list even for a null element, so ContainsKey reports the rank
        /// afterwards; a non-null element is added both to that rank's list and to the flat
        /// UnsupportedElements list. Duplicates are kept.
        /// </summary>
        protected internal void RecordUnsupported(object element, OperationRank operationRank)
        {
            RecordList<object> list;

            if (!UnsupportedOperations.ContainsKey(operationRank))
            {
                list = new RecordList<object>();
                UnsupportedOperations.Put(operationRank, list);
            }
            else
            {
                list = UnsupportedOperations.GetItem(operationRank);
            }

            if (element != null)
            {
                list.Add(element);

                RecordUnsupportedElement(element);
            }
        }

        /// <summary>
        /// Creates the flat list on first use after each reset.
        /// </summary>
        protected internal void RecordUnsupportedElement(Object element)
        {
            if (UnsupportedElements == null)
                UnsupportedElements = new RecordList<object>();

            UnsupportedElements.Add(element);
        }

        /// <summary>
        /// Creates the map on the first tip of an evaluation.
        /// </summary>
        protected internal void AddExecutionTip(Object original, Object equivalent)
        {
            if (OptimizedEquivalent == null)
            {
                OptimizedEquivalent = new TypedHashtable<Object, Object>();
            }

            OptimizedEquivalent.Put(original, equivalent);
        }

        /// <summary>
        /// Resets the per-call state, then evaluates only SELECT commands that parsed into a
        /// statement with a select part.
        /// </summary>
        private IQueryEvaluationResult doCanExchange(SQLQuery query)
        {
            this.Query = query;

            // Each evaluation starts optimistic at Complete and is only lowered by the checks;
            // UnsupportedElements, UnsupportedOperations and OptimizedEquivalent are reset here so
            // no entries carry across calls on the same instance.
            result = new QueryEvaluationResult(ResultInfo.Complete);

            // Fields are replaced rather than cleared, so a result returned by an earlier call
            // keeps its own collections.
            this.UnsupportedElements = null;
            this.UnsupportedOperations = new TypedHashtable<OperationRank, RecordList<Object>>();
            this.OptimizedEquivalent = null;

            // Non-SELECT commands and SELECTs without a select part return a fresh Complete result
            // and a missing statement returns None; these early results carry no detail
            // collections.
            if (query.GetCommandType() == SQLCommand.Select)
            {
                SqlParser queryObj = query.GetQuery();

                if (queryObj.GetStatement() == null)
                    return new QueryEvaluationResult(ResultInfo.None);

                if (queryObj.GetSelect() != null)
                {
                    return EvaluateStatement(queryObj.GetSelect());
                }
            }

            return new QueryEvaluationResult(ResultInfo.Complete);
        }


        /// <summary>
        /// Sets every capability flag from the connection. When 'aggs' is reported every aggregate
        /// flag except COUNT DISTINCT is set; 'joins' sets every join flag and 'outerjoins' sets
        /// left and right joins. Example: a connection reporting only 'outerjoins' and 'subqueries'
        /// supports left and right joins and subqueries, and nothing else.
        /// </summary>
        private void SyncWithConnectionFlags()
        {
            bool aggregationDisabled = HasCapability("aggs");
            CountSupported = aggregationDisabled || HasCapability("count");
            AvgSupported = aggregationDisabled || HasCapability("avg");
            MaxSupported = aggregationDisabled || HasCapability("max");
            MinSupported = aggregationDisabled || HasCapability("min");
            SumSupported = aggregationDisabled || HasCapability("sum");
            CountDistinctSupported = HasCapability("countdistinct");
            StdevSupported = aggregationDisabled || HasCapability("stdev");
            StdevpSupported = aggregationDisabled || HasCapability("stdevp");
            VarSupported = aggregationDisabled || HasCapability("var");
            VarpSupported = aggregationDisabled || HasCapability("varp");

            bool joinsDisabled = HasCapability("joins");
            bool outerJoinsDisabled = HasCapability("outerjoins");

            LeftJoinSupported = joinsDisabled || outerJoinsDisabled || HasCapability("leftjoins");
            RightJoinSupported = joinsDisabled || outerJoinsDisabled || HasCapability("rightjoins");
            FullJoinSupported = joinsDisabled || HasCapability("fulljoins");
            InnerJoinSupported = joinsDisabled || HasCapability("innerjoins");
            CrossJoinSupported = joinsDisabled || HasCapability("crossjoins");
            NaturalJoinSupported = joinsDisabled || HasCapability("natualjoins");
            CommaJoinSupported = joinsDisabled || HasCapability("commajoins");
            SubqueriesSupported = HasCapability("subqueries");
            HavingSupported = HasCapability("having");
            OrderBySupported = HasCapability("orderby");
            GroupBySupported = HasCapability("groupby");
            LimitSupported = HasCapability("limit");
            OffsetSupported = HasCapability("offset");
            NestedTablesSupported = HasCapability("nestedtables");

            // The criteria mode falls back to PartialCapabilityName, read from the connection when
            // it is a DataConnection and from provider configuration otherwise.
            if (this.Connection is DataConnection)
            {
                this.CriteriaCapability = ((DataConnection)Connection).GetStringOption(DbOptions.SQLCapabilityCriteria, PartialCapabilityName);
            }
            else
            {
                this.CriteriaCapability = ProviderSetup.OptionBuilder.GetConfigAsString(DbOptions.SQLCapabilityCriteria, PartialCapabilityName);
            }
        }

        /**
		 * A mapping of a supported SQL operation rank to a list of variables of that rank that
		 * contain an element that is not supported.
		 */
        private TypedHashtable<OperationRank, RecordList<Object>> UnsupportedOperations = new TypedHashtable<OperationRank, RecordList<Object>>();
    }

    /// <summary>
    /// Holds the grade of one evaluation together with the collections EvaluateStatement attaches;
    /// the grade can only move downward.
    /// </summary>
    internal class QueryEvaluationResult : IQueryEvaluationResult
    {
        private ResultInfo resultInfo;

        private RecordList<object> unsupportedElements;

        private TypedHashtable<OperationRank, RecordList<Object>> unsupportedOperations;

        private TypedHashtable<Object, Object> equivalentOptimized;


        public QueryEvaluationResult(ResultInfo resultInfo)
        {
            this.resultInfo = resultInfo;
        }

        /// <summary>
        /// Ranks Complete above Partial above None and ignores any update that would raise the
        /// grade. Example: current None with update Partial stays None; current Complete with
        /// update Partial becomes Partial; an update to None is always applied.
        /// </summary>
        public void UpdateResultInfo(ResultInfo resultInfo)
        {
            if (resultInfo == ResultInfo.Partial && this.resultInfo == ResultInfo.None)
            {
                return;
            }

            if (resultInfo == ResultInfo.Complete && (this.resultInfo == ResultInfo.None || this.resultInfo == ResultInfo.Partial))
            {
                return;
            }

            this.resultInfo = resultInfo;
        }

        public void SetUnsupportedElements(RecordList<Object> unsupportedElements)
        {
            this.unsupportedElements = unsupportedElements;
        }

        public void SetUnsupportedOperations(TypedHashtable<OperationRank, RecordList<Object>> unsupportedOperations)
        {
            this.unsupportedOperations = unsupportedOperations;
        }

        public void SetExecutionTips(TypedHashtable<Object, Object> optimizedEquivalent)
        {
            this.equivalentOptimized = optimizedEquivalent;
        }

        public ResultInfo GetResultInfo()
        {
            return this.resultInfo;
        }

        /// <summary>
        /// Always returns null; no rewritten query is produced.
        /// </summary>
        public SQLQuery GetExecutableQuery()
        {
            SQLQuery eSQLQuery = null;
            return eSQLQuery;
        }

        public RecordList<Object> GetUnsupportedElements()
        {
            return this.unsupportedElements;
        }

        public TypedHashtable<OperationRank, RecordList<Object>> GetUnsupportedOperations()
        {
            return this.unsupportedOperations;
        }

        public TypedHashtable<Object, Object> GetExecutionTips()
        {
            return this.equivalentOptimized;
        }
    }

    /// <summary>
    /// Chooses a metadata provider for a session from its connection properties.
    /// </summary>
    internal sealed class MetadataCacheFactory
    {
        public ProviderMetaData CreateMetadataProvider(IDataSession session)
        {
            ProviderMetaData schemaProvider;
            // DbMetadataStorage with the SchemaCachePrefix property is used when StringUtil.su on
            // the 'cachemetadata' property, with false as its second argument, returns true;
            // otherwise SchemaMetadataProvider.
            if (StringUtil.su(session.GetConnectionProperty("cachemetadata"), false))
            {
                String schemaCachePrefix = session.GetConnectionProperty("SchemaCachePrefix");
                schemaProvider = new DbMetadataStorage(session, schemaCachePrefix);
            }
            else
            {
                schemaProvider = new SchemaMetadataProvider(session);
            }
            return schemaProvider;
        }
    }

    /// <summary>
    /// A NamedItemCollection of IndexInfo searched and compared by catalog, schema, table and
    /// column names.
    /// </summary>
    internal class IndexInfoList : NamedItemCollection<IndexInfo>
    {
        /// <summary>
        /// Starts from an empty array of items.
        /// </summary>
        public IndexInfoList() : base(new IndexInfo[0])
        {
        }
        public IndexInfo GetIndexAt(int index)
        {
            IndexInfo indexInfo = GetAt(index);
            return indexInfo;
        }

        public IndexInfo[] ToArray()
        {
            IndexInfo[] array = items.ToArray();
            return array;
        }

        /// <summary>
        /// Linear search for the first entry whose catalog, schema, table and column match, using a
        /// probe IndexInfo built from those four names with placeholder values for the rest, which
        /// CompareItems ignores. An entry whose read or comparison throws is skipped; returns -1
        /// when none matches, including on an empty list.
        /// </summary>
        public int IndexOf(String catalog, String schema, String table, String column)
        {
            int size = Count();

            IndexInfo probe = new IndexInfo(catalog, schema, table, null, column, false, false, -1, "A", -1, null);

            for (int i = 0; i < size; i++)
            {

                try
                {
                    IndexInfo existing = this.GetIndexAt(i);

                    if (this.CompareItems(probe, existing) == 0)
                    {
                        return i;
                    }
                }
                catch (Exception e)
                {

                }
            }

            return -1;
        }

        /// <summary>
        /// Compares catalog, then schema, then table, then column, returning the first non-zero
        /// CompareNames result. If either argument is null the result is 0, so IndexOf counts a
        /// null entry as a match.
        /// </summary>
        public override int CompareItems(IndexInfo obj, IndexInfo obj1)
        {
            if (obj != null && obj1 != null)
            {
                int cmp = CompareNames(obj.GetCatalogName(), obj1.GetCatalogName());

                if (cmp != 0)
                {
                    return cmp;
                }
                else
                {
                    cmp = CompareNames(obj.GetSchemaName(), obj1.GetSchemaName());

                    if (cmp != 0)
                    {
                        return cmp;
                    }
                    else
                    {
                        cmp = CompareNames(obj.GetTableName(), obj1.GetTableName());

                        if (cmp != 0)
                        {
                            return cmp;
                        }
                        else
                        {
                            return CompareNames(obj.GetColumnName(), obj1.GetColumnName());
                        }
                    }
                }
            }
            else
            {
                return 0;
            }
        }



        /// <summary>
        /// Maps a field name to the member's matching name; an unrecognized field name falls back
        /// to the table name.
        /// </summary>
        protected internal override string GetColumnKey(IndexInfo member, string fieldName)
        {
            if (StringUtil.sx("CatalogName", fieldName))
            {
                return member.GetCatalogName();
            }
            else if (StringUtil.sx("SchemaName", fieldName))
            {
                return member.GetSchemaName();
            }
            else if (StringUtil.sx("TableName", fieldName))
            {
                return member.GetTableName();
            }
            else if (StringUtil.sx("ColumnName", fieldName))
            {
                return member.GetColumnName();
            }
            else
            {
                return member.GetTableName();
            }
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        protected internal override string GetKeyName(IndexInfo obj)
        {

            string keyName = null;
            return keyName;


        }
    }
}
