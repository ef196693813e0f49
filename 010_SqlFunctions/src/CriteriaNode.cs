/*
 * Evaluates one comparison (=, CONTAINS, <>, <, <=, >, >=, IS, IS NOT, LIKE, IN, NOT IN, or IN
 * with a sub-select) and turns it into SQL filter text that can be pushed to a table. The
 * constructor picks an evaluator object from the operator. WriteSql prepares that evaluator with
 * the operand nodes, and Combine later applies it to values. BuildCondition decides, for a given
 * table, whether the criterion is pushed. On the way it expands IN lists into batched or per-row
 * conditions, substitutes resolved scalar sub-query values and renames columns through the alias
 * map before it renders the text.
 */
namespace SqlFunctions {
    using System;

    /// <summary>
    /// Condition node for a single comparison criterion.
    /// </summary>
    internal class CriteriaNode : ConditionNodeBase {
        private EvdeFen.Sql.ComparisonType comparison;

        /// <summary>
        /// Chosen once in the constructor from the operator. Combine and CombineAggregate pass
        /// every value comparison to it.
        /// </summary>
        private CriteriaNode.ComparisonEvaluator evaluator;

        private EvdeFen.Sql.SqlJoin join;

        /// <summary>
        /// Set for aggregate use; it makes IsBoolean report true.
        /// </summary>
        private bool aggregate;

        /// <summary>
        /// True only for operators whose criteria BuildCondition may rewrite by substituting
        /// sub-query values and mapping columns. It stays false for IS, IS NOT, IN with a
        /// sub-select and unrecognized operators. The hiding GetLeft2 below returns it.
        /// </summary>
        private bool rewritable = false;

        /// <summary>
        /// Initializes a new instance of the CriteriaNode class.
        /// </summary>
        public CriteriaNode(
            EvdeFen.Sql.SqlCriteria criteria,
            INode from,
            EvdeFen.Sql.SqlJoin join,
            bool aggregat)
            : base(criteria.GetOperatorAsString(), from, criteria) {
            // The stored operator is what GetComparison, IsInOperator and IsNullCheck read.
            this.comparison = criteria.GetOperator();
            this.join = join;
            this.aggregate = aggregat;
            // The base constructor has already stored the condition, so IsInSelect can inspect it
            // here. It is tested first because an IN with a sub-select must get the sub-select
            // evaluator, whatever its operator is.
            EvdeFen.Sql.ComparisonType op = this.comparison;

            if (this.IsInSelect()) {
                this.evaluator = new CriteriaNode.InSelectEvaluator();
            } else if (op.Equals(EvdeFen.Sql.ComparisonType.EQUAL) || op.Equals(EvdeFen.Sql.ComparisonType.CONTAINS)) {
                this.evaluator = new CriteriaNode.EqualEvaluator();
                this.rewritable = true;
            } else if (op.Equals(EvdeFen.Sql.ComparisonType.BIGGER)) {
                this.evaluator = new CriteriaNode.GreaterThanEvaluator();
                this.rewritable = true;
            } else if (op.Equals(EvdeFen.Sql.ComparisonType.BIGGER_EQUAL)) {
                this.evaluator = new CriteriaNode.GreaterOrEqualEvaluator();
                this.rewritable = true;
            } else if (op.Equals(EvdeFen.Sql.ComparisonType.SMALLER)) {
                this.evaluator = new CriteriaNode.LessThanEvaluator();
                this.rewritable = true;
            } else if (op.Equals(EvdeFen.Sql.ComparisonType.SMALLER_EQUAL)) {
                this.evaluator = new CriteriaNode.LessOrEqualEvaluator();
                this.rewritable = true;
            } else if (op.Equals(EvdeFen.Sql.ComparisonType.NOT_EQUAL)) {
                this.evaluator = new CriteriaNode.NotEqualEvaluator();
                this.rewritable = true;
            } else if (op.Equals(EvdeFen.Sql.ComparisonType.IS)) {
                this.evaluator = new CriteriaNode.IsNullEvaluator();
            } else if (op.Equals(EvdeFen.Sql.ComparisonType.IS_NOT)) {
                this.evaluator = new CriteriaNode.IsNotNullEvaluator();
            } else if (op.Equals(EvdeFen.Sql.ComparisonType.LIKE)) {
                this.evaluator = new CriteriaNode.LikeEvaluator();
                this.rewritable = true;
            } else if (op.Equals(EvdeFen.Sql.ComparisonType.IN)) {
                this.evaluator = new CriteriaNode.InEvaluator();
                this.rewritable = true;
            } else if (op.Equals(EvdeFen.Sql.ComparisonType.NOT_IN)) {
                this.evaluator = new CriteriaNode.NotInEvaluator();
                this.rewritable = true;
            } else {
                // Any other operator gets an evaluator that yields Unknown for every pair of
                // values.
                this.evaluator = new CriteriaNode.UndefinedEvaluator();
            }
        }

        /// <summary>
        /// Hides the base GetLeft2. On a CriteriaNode reference it returns the rewritable flag,
        /// while base.GetLeft2() still returns the left operand node. BuildCondition uses both
        /// forms, so the prefix matters.
        /// </summary>
        public new bool GetLeft2() {
            bool ret = this.rewritable;
            return ret;
        }

        public override EvdeFen.Sql.SqlJoin GetJoin() {
            EvdeFen.Sql.SqlJoin ret = this.join;
            return ret;
        }

        /// <summary>
        /// Gets the operator.
        /// </summary>
        /// <value>The operator.</value>
        public EvdeFen.Sql.ComparisonType GetComparison() {
            EvdeFen.Sql.ComparisonType ret = this.comparison;
            return ret;
        }

        /// <summary>
        /// Determines whether the condition is an IN with a sub-select.
        /// </summary>
        /// <returns><c>true</c> if the condition is an IN with a sub-select; otherwise, <c>false</c>.</returns>
        public bool IsInSelect() {
            // Depends on the type of the parsed condition, not on the operator.
            bool ret = GetConditionNode() is EvdeFen.Sql.SqlConditionInSelect;
            return ret;
        }

        /// <summary>
        /// Determines whether this instance is in.
        /// </summary>
        /// <returns><c>true</c> if this instance is in; otherwise, <c>false</c>.</returns>
        public bool IsInOperator() {
            // True for the IN operator, including an IN over a sub-select. BuildCondition tests
            // IsInSelect first, so there this only routes literal lists.
            bool ret = this.comparison == EvdeFen.Sql.ComparisonType.IN;
            return ret;
        }

        /// <summary>
        /// Determines whether the operator is IS or IS NOT.
        /// </summary>
        /// <returns><c>true</c> if the operator is IS or IS NOT; otherwise, <c>false</c>.</returns>
        public bool IsNullCheck() {
            bool ret = this.comparison == EvdeFen.Sql.ComparisonType.IS || this.comparison == EvdeFen.Sql.ComparisonType.IS_NOT;
            return ret;
        }

        public override void WriteSql(IJoinPlan context) {
            base.WriteSql(context);

            // Prepare must run before Combine: for LIKE it compiles the pattern from the right
            // operand, and Compare matches against that compiled pattern.
            this.evaluator.Prepare(context.GetStatementState(), base.GetLeft2(), this.GetRight2());

            // When either operand is variadic and the node is neither numeric nor boolean by the
            // rules below, the node is overridden to True. LogicalConditionNode.WriteSql then
            // reads this override from its children.
            bool volatileNeed = (base.GetLeft2().IsVariadic() || GetRight2().IsVariadic()) && (!this.IsNumeric() && !this.IsBoolean());
            if (volatileNeed) {
                this.SetOverride((ColumnDescriptor) BooleanValue.True);
            }
        }

        /// <summary>
        /// Reported as deterministic whatever its operands are.
        /// </summary>
        public override bool IsDeterministic() {
            bool ret = true;
            return ret;
        }

        public override bool IsBoolean() {
            bool ret = base.IsBoolean() || this.aggregate;
            return ret;
        }

        public override bool IsNumeric() {
            // Any join makes the node numeric, which also exempts it from the True override in
            // WriteSql.
            bool ret = this.join != null || base.IsNumeric();
            return ret;
        }

        public override string GetExpressionText() {
            // The alias of the join's table, or null when there is no join or the join has no
            // table.
            string alias = this.join == null ? null : this.join.GetTable() == null ? null : this.join.GetTable().GetAlias();
            return alias;
        }

        /// <summary>
        /// Returns the SQL text of this criterion for the given table, with its pushed flag, an
        /// outcome and an optional criterion group. The outcome is null for a pushed filter, true
        /// when the criterion is not pushed, and false in the cases marked below. The first path
        /// that produces a result returns. The IN paths may instead override the node or fall
        /// through to the generic rendering at the end.
        /// </summary>
        internal ConditionSet BuildCondition(QueryTranslator translator, bool pushed, EvdeFen.Sql.SqlTable table, ColumnAliasMap aliasMap, NodeSet subQueries, ISqlStatementState state)
        {
            bool? outcome = null;
            // IS and IS NOT are pushed only to a table the statement has already visited;
            // otherwise they are treated as not pushed.
            if (pushed && IsNullCheck())
            {
                if (!state.GetVisitedTables().Contains(table))
                {
                    pushed = false;
                }
            }

            // An unpushed criterion starts with outcome true; the pushed paths below reset it.
            if (!pushed)
            {
                outcome = true;
            }

            if (this.IsInSelect())
            {
                IChildNode left = base.GetLeft2();
                IChildNode right = this.GetRight2();

                // The single-column IN over a sub-select applies only when the left column belongs
                // to the table being filtered, with aliases compared ignoring case.
                if (((left as ISqlQueryNode) != null) && ((right as InListSubQuery) != null))
                {
                    if (TextUtil.EqualsIgnoreCase((left as ISqlQueryNode).GetTable2().GetAlias(), table.GetAlias()))
                    {
                        // With unsupported operations pending, the node is overridden to True and
                        // the method falls through to the generic rendering without pushing.
                        if (pushed && translator.HasUnsupportedOperations())
                        {
                            this.SetOverride((ColumnDescriptor) BooleanValue.True);
                        }
                        else if (!ContainsAnyDependent(translator.GetElements(EvdeFen.Sql.OperationRank.Where)))
                        {
                            // Reached only when none of the translator's WHERE elements is a
                            // dependent of this node; the criterion is then pushed with outcome
                            // null.
                            pushed = true;
                            outcome = null;
                            // The parsed left expression, not the operand node, is what gets
                            // expanded and rendered. The condition must be a SqlCriteria for this
                            // cast to succeed.
                            EvdeFen.Sql.SqlExpression left_factor = ((EvdeFen.Sql.SqlCriteria) this.GetConditionNode()).GetLeft();
                            EvdeFen.Sql.SqlExpression[] selectedColumns = new EvdeFen.Sql.SqlExpression[] { left_factor };
                            // An active expansion tip for this condition turns the sub-select rows
                            // into IN batches or per-row equalities. A null result, as for no
                            // rows, falls through to the plain IN text.
                            object key = translator.GetExecutionTip(this.GetConditionNode());
                            if ((key is ExpansionState) && (key as ExpansionState).IsActive())
                            {
                                RecordList<RecordList<EvdeFen.Sql.SqlExpression>> rightKeys = (right as InListSubQuery).GetRows();
                                ConditionSet res = BuildKeyConditions(key as ExpansionState, selectedColumns, rightKeys, pushed, outcome);
                                if (res != null)
                                {
                                    return res;
                                }
                            }

                            string tmp = (right as InListSubQuery).GetText();
                            // Without text from the sub-query the condition is rendered as IN
                            // (NULL) with outcome false; for a column a this gives "a IN (NULL)".
                            if (tmp == null)
                            {
                                outcome = false;
                                tmp = "IN (NULL)";
                            }
                            SqlTextBuilder buf = new SqlTextBuilder();
                            EvdeFen.Sql.SqlBuilder sb = EvdeFen.Sql.SqlBuilder.CreateBuilder();
                            // The left expression is built by a fresh SqlBuilder, and the
                            // sub-query text is appended after one space.
                            buf.Append(sb.BuildExpr(left_factor));
                            buf.Append(" ").Append(tmp);
                            return new ConditionSet(pushed, buf.ToString(), outcome, null);
                        }
                    }
                }
                else if (((right as MultiColumnInSubQuery) != null) && ((left as InTargetsCriteria) != null))
                {
                    // Same handling as the single-column case: with unsupported operations
                    // pending, the node is overridden to True and left unpushed.
                    if (pushed && translator.HasUnsupportedOperations())
                    {
                        this.SetOverride((ColumnDescriptor)BooleanValue.True);
                    }
                    else if (!ContainsAnyDependent(translator.GetElements(EvdeFen.Sql.OperationRank.Where)))
                    {
                        pushed = true;
                        outcome = null;
                        InTargetsCriteria btable = (InTargetsCriteria)left;
                        // The target expressions give this table's columns for the multi-column
                        // IN. When there are none, expansion is skipped.
                        EvdeFen.Sql.SqlExpression[] selectedColumns = btable.GetTargetExpressions(table);
                        if (selectedColumns != null)
                        {
                            // Uses batch mode with limit -1. In BuildKeyConditions a limit of zero
                            // or below never equals a batch size, so if the single-mode path is
                            // taken, all rows end up in one IN.
                            object key = new ExpansionState(ExpansionState.ExpansionMode.Batch, -1);
                            RecordList<RecordList<EvdeFen.Sql.SqlExpression>> rightKeys = ((InListSubQuery)right).GetRows();
                            ConditionSet res = BuildKeyConditions(key as ExpansionState, selectedColumns, rightKeys, pushed, outcome);
                            if (res != null)
                            {
                                return res;
                            }
                        }
                        
                        // With no target columns or no rows, the criterion stays pushed with
                        // outcome false and is rendered by the generic path below.
                        outcome = false;
                    }
                }
            }
            else if (IsInOperator())
            {
                // For a plain IN with a literal list under an active expansion tip, each list
                // element becomes a one-value row; for example, a IN (1, 2, 3) gives the rows [1],
                // [2] and [3].
                object key = translator.GetExecutionTip(this.GetConditionNode());
                if ((key is ExpansionState) && (key as ExpansionState).IsActive())
                {
                    EvdeFen.Sql.SqlExpression right_expr = ((EvdeFen.Sql.SqlCriteria)this.GetConditionNode()).GetRight();
                    // Expansion applies only when the right side parsed as an expression list; any
                    // other right side goes to the generic path.
                    if (right_expr is EvdeFen.Sql.SqlExpressionList)
                    {
                        EvdeFen.Sql.SqlExpression left_factor = ((EvdeFen.Sql.SqlCriteria)this.GetConditionNode()).GetLeft();
                        EvdeFen.Sql.SqlExpression[] selectedColumns = new EvdeFen.Sql.SqlExpression[] { left_factor };
                        EvdeFen.Sql.SqlExpression[] rightColumns = ((EvdeFen.Sql.SqlExpressionList)right_expr).GetExprList();
                        RecordList<RecordList<EvdeFen.Sql.SqlExpression>> rightKeys = new RecordList<RecordList<EvdeFen.Sql.SqlExpression>>();
                        foreach (EvdeFen.Sql.SqlExpression column in rightColumns)
                        {
                            RecordList<EvdeFen.Sql.SqlExpression> temp = new RecordList<EvdeFen.Sql.SqlExpression>();
                            temp.Add(column);
                            rightKeys.Add(temp);
                        }

                        ConditionSet res = BuildKeyConditions(key as ExpansionState, selectedColumns, rightKeys, pushed, outcome);
                        if (res != null)
                        {
                            return res;
                        }
                    }
                }
            }

            EvdeFen.Sql.SqlCriteria res1 = (EvdeFen.Sql.SqlCriteria) GetConditionNode();
            // Only unpushed, rewritable criteria are rewritten. Here this.GetLeft2() is the
            // rewritable flag, not the left operand.
            if (!pushed && this.GetLeft2())
            {
                res1 = ReplaceSubQueryValues(res1, subQueries);
                // Column mapping runs on the result of the sub-query substitution, so a null from
                // that step stays null.
                res1 = MapColumns(res1, aliasMap);
                // The object casts make this a reference comparison. A changed reference means a
                // rewrite happened, so the criterion becomes pushed. A null result, from a
                // sub-query that resolved to null, gives outcome false.
                if ((object) res1 != (object) GetConditionNode())
                {
                    pushed = true;
                    outcome = (res1 != null) ? (bool?) null : false;
                }
            }

            // The criterion group is built whether or not the criterion was pushed, and it may be
            // null.
            CriterionGroup proxy = BuildCriterionGroup(aliasMap, state);
            string str = EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildCriteria(res1);
            return new ConditionSet(pushed, str, outcome, proxy);
        }

        /// <summary>
        /// Replaces each operand that is a scalar sub-query listed in subQueries with a literal of
        /// its resolved value and scale. Returns null if a replaced sub-query resolves to null, and
        /// a new criteria if any side was replaced. Otherwise it returns the same instance, which
        /// BuildCondition detects by reference.
        /// </summary>
        private EvdeFen.Sql.SqlCriteria ReplaceSubQueryValues(EvdeFen.Sql.SqlCriteria criteria, NodeSet subQueries)
        {
            EvdeFen.Sql.SqlExpression left = criteria.GetLeft();
            EvdeFen.Sql.SqlExpression right = criteria.GetRight();
            EvdeFen.Sql.ComparisonType op = criteria.GetOperator();

            IChildNode leftPart = base.GetLeft2();
            // An operand is replaced only if it is both listed in subQueries and a scalar
            // sub-query.
            if (subQueries.Contains((INode)leftPart) && (leftPart as ScalarSubQuery) != null)
            {
                ColumnDescriptor leftExpTo = ((INode)leftPart).ResolveOrDefault(null);
                if (leftExpTo.IsNull())
                {
                    return null;
                }
                left = new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(leftExpTo.GetScale(), leftExpTo.GetValue(), null));
                // Clearing criteria marks that a new criteria must be built from the updated
                // operands at the end.
                criteria = null;
            }

            IChildNode rightPart = GetRight2();
            if (subQueries.Contains((INode)rightPart) && (rightPart as ScalarSubQuery) != null)
            {
                ColumnDescriptor rightExpTo = ((INode)rightPart).ResolveOrDefault(null);
                if (rightExpTo.IsNull())
                {
                    return null;
                }
                right = new EvdeFen.Sql.SqlValueExpression(new EvdeFen.Sql.SqlValue(rightExpTo.GetScale(), rightExpTo.GetValue(), null));
                criteria = null;
            }

            return criteria ?? new EvdeFen.Sql.SqlCriteria(left, op, right);
        }

        /// <summary>
        /// Renames both operands through the alias map. Null input stays null, and an absent or
        /// empty map leaves the criteria unchanged. If either side cannot be mapped, the original
        /// instance is returned, so a criteria with only one side mapped is never produced.
        /// </summary>
        private EvdeFen.Sql.SqlCriteria MapColumns(EvdeFen.Sql.SqlCriteria criteria, ColumnAliasMap aliasMap)
        {
            EvdeFen.Sql.SqlExpression left, right;
            EvdeFen.Sql.SqlCriteria ret;

            if (criteria == null)
            {
                ret = null;
            }
            else if (aliasMap == null || aliasMap.GetCount() == 0)
            {
                ret = criteria;
            }
            else
            {
                left = MapColumn(base.GetLeft2(), criteria.GetLeft(), aliasMap);
                if (left == null)
                {
                    ret = criteria;
                }
                else
                {
                    right = MapColumn(GetRight2(), criteria.GetRight(), aliasMap);
                    if (right == null)
                    {
                        ret = criteria;
                    }
                    else
                    {
                        ret = new EvdeFen.Sql.SqlCriteria(left, criteria.GetOperator(), right);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the expression to use for one operand. A resolvable column operand keeps its
        /// original expression. A column found in the alias map becomes a new column on the mapped
        /// table and name. Any other case returns null, including operands that are not columns.
        /// Lookups use ColumnAliasMap's comparer, which matches by name and then by table alias,
        /// ignoring case.
        /// </summary>
        private EvdeFen.Sql.SqlExpression MapColumn(IChildNode value, EvdeFen.Sql.SqlExpression expression, ColumnAliasMap aliasMap)
        {
            EvdeFen.Sql.SqlExpression secFactor;
            if ((value as ISqlQueryNode) != null)
            {
                if (value.IsResolvable())
                {
                    secFactor = expression;
                }
                else
                {
                    ISqlQueryNode column = (ISqlQueryNode)value;
                    if (!aliasMap.ContainsKey(column))
                    {
                        secFactor = null;
                    }
                    else
                    {
                        ISqlQueryNode rcol = aliasMap.GetValue22(column);
                        secFactor = new EvdeFen.Sql.SqlGeneralColumn(rcol.GetTable2(), rcol.GetName2());
                    }
                }
            }
            else
            {
                secFactor = null;
            }
            return secFactor;
        }

        /// <summary>
        /// Adds one filter of the form (c1, c2) IN ((v11, v12), (v21, v22)) built from the columns
        /// and the given rows; each row becomes its own parenthesized list.
        /// </summary>
        private void AddInCondition(RecordList<FilterCondition> conditions, RecordList<RecordList<EvdeFen.Sql.SqlExpression>> rows, EvdeFen.Sql.SqlExpression[] columns, bool pushed, bool? outcome)
        {
            EvdeFen.Sql.SqlExpressionList[] rightKeys = new EvdeFen.Sql.SqlExpressionList[rows.CountItems()];
            for(int r = 0; r < rows.CountItems(); r++)
            {
                RecordList<EvdeFen.Sql.SqlExpression> rkey = rows.GetAt(r);
                EvdeFen.Sql.SqlExpression[] rkeys = rkey.ToTypedArray(typeof(EvdeFen.Sql.SqlExpression));
                rightKeys[r] = new EvdeFen.Sql.SqlExpressionList(rkeys);
            }

            EvdeFen.Sql.SqlExpressionList right = new EvdeFen.Sql.SqlExpressionList(rightKeys);

            EvdeFen.Sql.SqlExpressionList left = new EvdeFen.Sql.SqlExpressionList(columns);
            EvdeFen.Sql.SqlCriteria crit = new EvdeFen.Sql.SqlCriteria(left, EvdeFen.Sql.ComparisonType.IN, right);

            conditions.Add(new FilterCondition(pushed, EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildCriteria(crit), outcome, true, null));
        }

        /// <summary>
        /// Turns key rows into filter conditions. A null or empty key list gives null, so the
        /// caller falls back to another rendering. In single mode the rows are grouped into IN
        /// conditions of at most GetLimitCount rows each; otherwise each row becomes an AND of
        /// equalities.
        /// </summary>
        private ConditionSet BuildKeyConditions(ExpansionState expansion, EvdeFen.Sql.SqlExpression[] columns, RecordList<RecordList<EvdeFen.Sql.SqlExpression>> keys, bool pushed, bool? outcome)
        {
            if (keys == null || keys.CountItems() == 0)
            {
                return null;
            }

            RecordList<FilterCondition> conditions = new RecordList<FilterCondition>();
            if (expansion.IsSingle())
            {
                RecordList<RecordList<EvdeFen.Sql.SqlExpression>> batch = new RecordList<RecordList<EvdeFen.Sql.SqlExpression>>();
                ItemEnumerator<RecordList<EvdeFen.Sql.SqlExpression>> rows = keys.CreateEnumerator();
                try
                {
                    while (rows.MoveNext())
                    {
                        RecordList<EvdeFen.Sql.SqlExpression> row = rows.Current;
                        batch.Add(row);
                        // For example, 5 rows with limit 2 emit two IN conditions of 2 rows each
                        // here, and the last row after the loop.
                        if (batch.CountItems() == expansion.GetLimitCount())
                        {
                            AddInCondition(conditions, batch, columns, pushed, outcome);
                            batch.Clear();
                        }
                    }
                }
                finally
                {
                    if (rows != null)
                    {
                        ((System.IDisposable)rows).Dispose();
                    }
                }

                // The remainder batch catches the leftover rows, and all rows when the limit is
                // zero or below.
                if (batch.CountItems() > 0)
                {
                    AddInCondition(conditions, batch, columns, pushed, outcome);
                }
            }
            else
            {
                ItemEnumerator<RecordList<EvdeFen.Sql.SqlExpression>> rows = keys.CreateEnumerator();
                try
                {
                    while (rows.MoveNext())
                    {
                        RecordList<EvdeFen.Sql.SqlExpression> row = rows.Current;
                        // Each row must hold at least one value and no more values than there are
                        // columns, because column i is paired with the row's value i. For example,
                        // columns (a, b) and row (1, 2) give a = 1 AND b = 2.
                        EvdeFen.Sql.SqlExpression valueRight = row.GetAt(0);
                        EvdeFen.Sql.SqlExpression valueLeft = columns[0];
                        EvdeFen.Sql.SqlConditionNode rowCondition = new EvdeFen.Sql.SqlCriteria(valueLeft, EvdeFen.Sql.ComparisonType.EQUAL, valueRight);

                        for (int i = 1; i < row.CountItems(); ++i)
                        {
                            valueRight = row.GetAt(i);
                            valueLeft = columns[i];
                            EvdeFen.Sql.SqlCriteria columnCriteria = new EvdeFen.Sql.SqlCriteria(valueLeft, EvdeFen.Sql.ComparisonType.EQUAL, valueRight);
                            rowCondition = new EvdeFen.Sql.SqlCondition(rowCondition, EvdeFen.Sql.SqlLogicalOperator.And, columnCriteria);
                        }

                        // Every per-row filter carries the same pushed flag and outcome.
                        conditions.Add(new FilterCondition(pushed, EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildCriteria(rowCondition), outcome, true, null));
                    }
                }
                finally
                {
                    if (rows != null)
                    {
                        ((System.IDisposable)rows).Dispose();
                    }
                }
            }

            return new ConditionSet(conditions);
        }


        /// <summary>
        /// Builds a criterion group only when the schema supports criteria groups and both operands
        /// are column nodes. The operand that has a SQL expression and is not a sub-query operand
        /// becomes the criterion column, with the right operand checked first. The other operand
        /// becomes the group key and is renamed through the alias map when it has an entry. Any
        /// other case returns null.
        /// </summary>
        private CriterionGroup BuildCriterionGroup(ColumnAliasMap aliasMap, ISqlStatementState state)
        {
            if (!state.GetSchema().SupportsCriteriaGroups())
            {
                return null;
            }

            ISqlQueryNode col = null, val = null;
            if ((base.GetLeft2() as ISqlQueryNode) != null && (this.GetRight2() as ISqlQueryNode) != null)
            {
                ISqlQueryNode column = (ISqlQueryNode)base.GetLeft2(), value = (ISqlQueryNode)this.GetRight2();
                if (value.HasSqlExpression() &&
                    !(value is SubQueryOperand))
                {
                    val = column;
                    col = value;
                }
                else if (column.HasSqlExpression() &&
                         !(column is SubQueryOperand))
                {
                    val = value;
                    col = column;
                }
            }

            if (col != null)
            {
                // The criterion records the column's table-alias key, this node's operator and
                // filter mode.
                Criterion left = new Criterion(new TableAliasKey(col), this.comparison, PlanMode.Filter);
                CriterionSet right = new CriterionSet();
                right.Add(left);

                if (aliasMap != null && aliasMap.ContainsKey(val))
                {
                    val = aliasMap.GetValue22(val);
                }
                return new CriterionGroup(new TableAliasKey(val), right);
            }
            return null;
        }

        protected override ColumnDescriptor Combine(ColumnDescriptor left, ColumnDescriptor right)
        {
            // Delegates to the evaluator chosen in the constructor; CombineAggregate uses the same
            // rule.
            ColumnDescriptor res = this.evaluator.Evaluate(left, right);
            return res;
        }

        protected override ColumnDescriptor CombineAggregate(ColumnDescriptor left, ColumnDescriptor right)
        {
            ColumnDescriptor res = Combine(left, right);
            return res;
        }

        /// <summary>
        /// Base class of the comparison evaluators.
        /// </summary>
        private abstract class ComparisonEvaluator {
            protected abstract BooleanValue Compare(ColumnDescriptor left, ColumnDescriptor right);

            /// <summary>
            /// The default SQL null rule: any null operand makes the result Unknown without
            /// comparing.
            /// </summary>
            protected virtual bool ShortCircuits(ColumnDescriptor left, ColumnDescriptor right) {
                bool ret = left.IsNull() || right.IsNull();
                return ret;
            }

            /// <summary>
            /// For example, 5 &gt; NULL short-circuits to Unknown, while 5 &gt; 3 reaches Compare
            /// and gives True.
            /// </summary>
            public LiteralValue Evaluate(ColumnDescriptor left, ColumnDescriptor right) {
                LiteralValue ret;
                if (this.ShortCircuits(left, right)) {
                    ret = BooleanValue.Unknown;
                    return ret;
                }

                ret = this.Compare(left, right);
                return ret;
            }

            /// <summary>
            /// Called from WriteSql. The default Initialize does nothing; LIKE overrides it to
            /// compile its pattern.
            /// </summary>
            public void Prepare(ISqlStatementState aliasProvider, IChildNode left, IChildNode right) {
                Initialize(aliasProvider, left, right);
            }

            public virtual void Initialize(ISqlStatementState aliasProvider, IChildNode left, IChildNode right) {
            }
        }

        /// <summary>
        /// Evaluates the &gt; operator.
        /// </summary>
        private sealed class GreaterThanEvaluator : ComparisonEvaluator {
            /// <summary>Compares the operands.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            protected override BooleanValue Compare(ColumnDescriptor left, ColumnDescriptor right) {
                BooleanValue ret = (left.Compare(right) > 0) ? BooleanValue.True : BooleanValue.False;
                return ret;
            }
        }

        /// <summary>
        /// Evaluates the &gt;= operator.
        /// </summary>
        private sealed class GreaterOrEqualEvaluator : ComparisonEvaluator {
            /// <summary>Compares the operands.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            protected override BooleanValue Compare(ColumnDescriptor left, ColumnDescriptor right) {
                BooleanValue ret = (left.Compare(right) >= 0) ? BooleanValue.True : BooleanValue.False;
                return ret;
            }
        }

        /// <summary>
        /// Evaluates the = operator.
        /// </summary>
        private class EqualEvaluator : ComparisonEvaluator {
            /// <summary>Compares the operands.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            protected override BooleanValue Compare(ColumnDescriptor left, ColumnDescriptor right) {
                BooleanValue ret = (left.Compare(right) == 0) ? BooleanValue.True : BooleanValue.False;
                return ret;
            }
        }

        /// <summary>
        /// Evaluates the &lt;&gt; operator.
        /// </summary>
        private class NotEqualEvaluator : ComparisonEvaluator {
            /// <summary>Compares the operands.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            protected override BooleanValue Compare(ColumnDescriptor left, ColumnDescriptor right) {
                // Any nonzero comparison result counts as not equal.
                BooleanValue ret = (left.Compare(right) == 0) ? BooleanValue.False : BooleanValue.True;
                return ret;
            }
        }

        /// <summary>
        /// Evaluates the &lt; operator.
        /// </summary>
        private sealed class LessThanEvaluator : ComparisonEvaluator {
            /// <summary>Compares the operands.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            protected override BooleanValue Compare(ColumnDescriptor left, ColumnDescriptor right) {
                BooleanValue ret = (left.Compare(right) < 0) ? BooleanValue.True : BooleanValue.False;
                return ret;
            }
        }

        /// <summary>
        /// Evaluates the &lt;= operator.
        /// </summary>
        private sealed class LessOrEqualEvaluator : ComparisonEvaluator {
            /// <summary>Compares the operands.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            protected override BooleanValue Compare(ColumnDescriptor left, ColumnDescriptor right) {
                BooleanValue ret = (left.Compare(right) <= 0) ? BooleanValue.True : BooleanValue.False;
                return ret;
            }
        }

        /// <summary>
        /// Evaluates the IS operator.
        /// </summary>
        private sealed class IsNullEvaluator : EqualEvaluator {
            /// <summary>Never short-circuits on null operands.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            /// <returns>Always <c>false</c>.</returns>
            protected override bool ShortCircuits(ColumnDescriptor left, ColumnDescriptor right) {
                // With no short-circuit, IS compares null operands through EqualEvaluator's
                // Compare, so the result is always True or False, never Unknown.
                bool ret = false;
                return ret;
            }
        }

        /// <summary>
        /// Evaluates the IS NOT operator.
        /// </summary>
        private sealed class IsNotNullEvaluator : NotEqualEvaluator {
            /// <summary>Never short-circuits on null operands.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            /// <returns>Always <c>false</c>.</returns>
            protected override bool ShortCircuits(ColumnDescriptor left, ColumnDescriptor right) {
                // As for IS, null operands are compared directly, so IS NOT yields True or False,
                // never Unknown.
                bool ret = false;
                return ret;
            }
        }

        /// <summary>
        /// Evaluates the LIKE operator.
        /// </summary>
        private sealed class LikeEvaluator : ComparisonEvaluator {
            private System.Text.RegularExpressions.Regex pattern;

            private static char escapeChar = '\\';

            /// <summary>
            /// Characters with regex meaning that are escaped before the wildcards are translated.
            /// The backslash is not among them, so a backslash in the pattern stays as it is.
            /// </summary>
            private static System.Text.RegularExpressions.Regex specialChars =
                new System.Text.RegularExpressions.Regex("[\\{\\}\\(\\)\\[\\]\\.\\+\\*\\?\\^\\$\\|]");

            private string EscapeRegex(string value)
            {
                string ret = specialChars.Replace(value, "\\$0");
                return ret;
            }

            /// <summary>
            /// Replaces the wildcard s by value, except where s is preceded by a backslash. There
            /// the backslash is dropped and s is kept literally, and the text after the escaped
            /// pair is handled recursively. For example, with s "%" and value ".*", "a%\%b" gives
            /// "a.*%b".
            /// </summary>
            private string ReplaceWildcard(string text, string s, string value)
            {
                int i = text.IndexOf("\\" + s);

                string ret;
                if (i >= 0)
                {
                    string left = StringUtil2.Substring(text, 0, i).Replace(s, value);
                    string middle = ReplaceWildcard(StringUtil2.SubstringFrom(text, i + 2), s, value);
                    ret = left + s + middle;
                }
                else
                {
                    ret = text.Replace(s, value);
                }

                return ret;
            }

            /// <summary>
            /// Escaping runs first, so the .* and . inserted for % and _ are not escaped
            /// themselves. The result is anchored, so the whole value must match; for example,
            /// "a.b%" becomes "^a\.b.*$".
            /// </summary>
            private string LikeToRegex(string p)
            {
                p = EscapeRegex(p);
                p = ReplaceWildcard(p, "%", ".*");
                p = ReplaceWildcard(p, "_", ".");

                // Undoes the escaping of [, ] and ^, so bracket sets in the LIKE pattern act as
                // regex character classes; for example, "[ab]%" becomes "^[ab].*$".
                p = p.Replace(escapeChar + "[", "[");
                p = p.Replace(escapeChar + "]", "]");
                p = p.Replace(escapeChar + "^", "^");

                string ret = "^" + p + "$";
                return ret;
            }

            public override void Initialize(ISqlStatementState aliasProvider, IChildNode left, IChildNode right)
            {
                // The pattern must be a resolvable, non-null right operand; otherwise an exception
                // is thrown during WriteSql.
                if (!right.IsResolvable() || ((ColumnDescriptor)right).IsNull())
                {
                    throw new Exception("Absent LIKE pattern");
                }

                string pat = ((ColumnDescriptor)right).GetValue().ToString();
                string patRx = LikeToRegex(pat);
                // Matching ignores case and lets . match newlines, so % also spans line breaks.
                pattern = new System.Text.RegularExpressions.Regex(patRx,
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase |
                    System.Text.RegularExpressions.RegexOptions.Singleline);
            }

            /// <summary>Short-circuits when the left operand is null.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            /// <returns><c>true</c> if the left operand is null, <c>false</c> otherwise.</returns>
            protected override bool ShortCircuits(ColumnDescriptor left, ColumnDescriptor right) {
                // Only a null value short-circuits to Unknown, because a null pattern was already
                // rejected in Initialize.
                bool ret = left.IsNull();
                return ret;
            }

            /// <summary>Matches the left operand against the pattern.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            protected override BooleanValue Compare(ColumnDescriptor left, ColumnDescriptor right) {
                // The value is matched as a string, through ToString of the left value.
                BooleanValue ret = this.pattern.IsMatch(left.GetValue().ToString()) ? BooleanValue.True : BooleanValue.False;
                return ret;
            }
        }

        /// <summary>
        /// Evaluates the IN operator.
        /// </summary>
        private class InEvaluator : ComparisonEvaluator {
            /// <summary>Never short-circuits on null operands.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            /// <returns>Always <c>false</c>.</returns>
            protected override bool ShortCircuits(ColumnDescriptor left, ColumnDescriptor right) {
                // IN never yields Unknown here: a null left value gives False in Compare.
                bool ret = false;
                return ret;
            }

            /// <summary>Determines whether the right operand contains the left one.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            /// <returns><c>true</c> if a match is found, <c>false</c> otherwise.</returns>
            protected virtual bool ContainsMatch(ColumnDescriptor left, ColumnDescriptor right) {
                bool ret;

                // Without a QueryNode on the right there is nothing to search, so there is no
                // match. A QueryNode on the left is compared structurally as a whole. Otherwise
                // the right's items are scanned for one that compares equal to the left.
                if (!(right is QueryNode)) {
                    ret = false;
                }
                else if (left is QueryNode) {
                    ret = ((QueryNode) left).CompareStructure((INodeBuilder) (QueryNode) right) == 0;
                }
                else {
                    ItemEnumerator<ColumnDescriptor> items = ((QueryNode) right).CreateEnumerator();
                    try {
                        while (items.MoveNext()) {
                            ColumnDescriptor elem = items.Current;
                            if (elem.Compare(left) == 0) {
                                ret = true;
                                // Returning inside the try still runs the finally block, so the
                                // enumerator is disposed on the early exit too.
                                return ret;
                            }
                        }
                    }
                    finally {
                        if (items != null) {
                            ((System.IDisposable) items).Dispose();
                        }
                    }

                    ret = false;
                }

                return ret;
            }

            /// <summary>Compares the operands.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            protected override BooleanValue Compare(ColumnDescriptor left, ColumnDescriptor right) {
                BooleanValue ret = (left.IsNull() || !this.ContainsMatch(left, right)) ? BooleanValue.False : BooleanValue.True;
                return ret;
            }
        }

        /// <summary>
        /// Evaluates the IN operator with a sub-select.
        /// </summary>
        private sealed class InSelectEvaluator : InEvaluator {
            /// <summary>Short-circuits when the right operand is null.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            /// <returns><c>true</c> if the right operand is null, <c>false</c> otherwise.</returns>
            protected override bool ShortCircuits(ColumnDescriptor left, ColumnDescriptor right) {
                // Unlike plain IN, a null sub-select result gives Unknown. A null left value still
                // gives False through the inherited Compare.
                bool ret = right.IsNull();
                return ret;
            }

            /// <summary>Determines whether the value set contains the left operand.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            /// <returns><c>true</c> if a match is found, <c>false</c> otherwise.</returns>
            protected override bool ContainsMatch(ColumnDescriptor left, ColumnDescriptor right) {
                // The right operand must be a SortedValueSet here; the cast throws for any other
                // type.
                bool ret = ((SortedValueSet) right).ContainsValue(left);
                return ret;
            }
        }

        /// <summary>
        /// Evaluates the NOT IN operator.
        /// </summary>
        private sealed class NotInEvaluator : InEvaluator {
            /// <summary>Compares the operands.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            protected override BooleanValue Compare(ColumnDescriptor left, ColumnDescriptor right) {
                // A null left value gives False, as for IN; otherwise the result is True only when
                // no element matches.
                BooleanValue ret = (left.IsNull() || this.ContainsMatch(left, right)) ? BooleanValue.False : BooleanValue.True;
                return ret;
            }
        }

        /// <summary>
        /// Evaluator for unsupported operators.
        /// </summary>
        private sealed class UndefinedEvaluator : ComparisonEvaluator {
            /// <summary>Always returns unknown.</summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            protected override BooleanValue Compare(ColumnDescriptor left, ColumnDescriptor right) {
                // Together with the default null short-circuit, every pair of values yields
                // Unknown.
                BooleanValue ret = BooleanValue.Unknown;
                return ret;
            }
        }
    }
}
