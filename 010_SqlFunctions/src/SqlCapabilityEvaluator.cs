/*
 * Decides whether a parsed SQL query can run fully, partially or not at all on the current
 * connection. SetConnection loads a set of feature flags from the connection's capability
 * properties. CanExecute then walks a SELECT statement's columns, tables, joins, criteria,
 * grouping, ordering, limit and offset against those flags. Each unsupported part marks the shared
 * result as Partial, and subquery expressions that are not allowed are collected as unsupported
 * elements. Evaluation state lives in instance fields that are reset for each query, so calls are
 * serialized with a lock.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    class SqlCapabilityEvaluator : IQueryEvaluation
    {

        /// <summary>
        /// Values for criteriaCapability, compared case-insensitively: Partial marks any WHERE
        /// clause as partial, NoFormula makes criteria formulas be inspected, and any other value,
        /// such as Full, leaves criteria to IsConditionSupported alone.
        /// </summary>
        public static string FullCapability = "Full";
        public static string PartialCapability = "Partial";
        public static string NoFormulaCapability = "NoFormula";
    

        /// <summary>
        /// Feature flags stay false until SetConnection runs LoadProperties; each one is read by
        /// the matching Is...Supported check.
        /// </summary>
        protected bool countEnabled;
        protected bool avgEnabled;
        protected bool maxEnabled;
        protected bool minEnabled;
        protected bool sumEnabled;
        protected bool countDistinctEnabled;
        protected bool stdevEnabled;
        protected bool stdevpEnabled;
        protected bool varEnabled;
        protected bool varpEnabled;

        protected bool leftJoinsEnabled;
        protected bool rightJoinsEnabled;
        protected bool fullJoinsEnabled;
        protected bool innerJoinsEnabled;
        protected bool crossJoinsEnabled;
        protected bool naturalJoinsEnabled;
        protected bool commaJoinsEnabled;

        protected bool subqueriesEnabled;

        protected bool havingEnabled;
        protected bool orderByEnabled;
        protected bool groupByEnabled;

        protected bool limitEnabled;
        protected bool offsetEnabled;

        /// <summary>
        /// Holds one of the capability strings above, read from the connection options with Partial
        /// as the default.
        /// </summary>
        protected string criteriaCapability;

        protected IDataConnection connection;
        /// <summary>
        /// Set at the start of every select evaluation and read by the formula checks to get the
        /// function resolver, so those checks need CanExecuteSelect to have run first.
        /// </summary>
        protected SQLQuery currentQuery;
        /// <summary>
        /// Per-query result, replaced in CanExecuteSelect and updated in place by every check,
        /// including the recursive calls made for each side of a UNION.
        /// </summary>
        QueryEvaluationResult ResultType;
        /// <summary>
        /// Created lazily by DeferNode and reset to null for each query; attached to the result
        /// only when it ends up Partial.
        /// </summary>
        RecordList<object> NonSupportedExpressions;
        TypedHashtable<object, object> PostEvaluationData;
        /// <summary>
        /// The lock is needed because evaluation works through shared instance fields rather than
        /// locals, so two concurrent queries would overwrite each other's result.
        /// </summary>
        public virtual IQueryEvaluationResult CanExecute(SQLQuery q)
        {
            IQueryEvaluationResult result;
            lock (this)
            {
                if (this.connection is DataConnection)
                {
                    DataConnection dataConnection = (DataConnection)this.connection;
                    // For a DataConnection, the query is first passed through
                    // RemoveDuplicateColumns with the connection's API call columns, and the
                    // result is evaluated in its place.
                    result = this.CanExecuteSelect(DataConnectionHelper.RemoveDuplicateColumns(q, dataConnection.GetApiCallColumns()));
                }
                else
                {
                    result = this.CanExecuteSelect(q);
                }
                return result;
            }
        }

        /// <summary>
        /// Insert, update and delete queries are always reported as None.
        /// </summary>
        public virtual IQueryEvaluationResult CanExecuteCUD(SQLQuery q)
        {
            IQueryEvaluationResult result = new QueryEvaluationResult(ResultInfo.None);
            return result;
        }

        /// <summary>
        /// Capability flags are reloaded on every call, so replacing the connection changes what
        /// later queries may use.
        /// </summary>
        public virtual void SetConnection(IDataConnection c)
        {
            this.connection = c;
            this.LoadProperties();
        }
        public IDataConnection GetConnection()
        {
            IDataConnection result = this.connection;
            return result;
        }

        /// <summary>
        /// Every check folds into the same ResultType; UNION and SELECT INTO statements first
        /// report None, and a union then evaluates both sides before its own parts are checked.
        /// </summary>
        protected internal virtual IQueryEvaluationResult EvaluateStatement(SqlQueryStatement s)
        {
            if (s is SqlSelectUnionStatement)
            {
                this.ResultType.UpdateResultInfo(ResultInfo.None);
                SqlSelectUnionStatement sqlSelectUnionStatement = (SqlSelectUnionStatement)s;
                this.EvaluateStatement(sqlSelectUnionStatement.GetLeft());
                this.EvaluateStatement(sqlSelectUnionStatement.GetRight());
            }
            else if (s is SqlSelectIntoStatement)
            {
                this.ResultType.UpdateResultInfo(ResultInfo.None);
            }
            // A single unsupported column, such as a constant or an arithmetic operation, is
            // enough to mark the statement Partial.
            foreach (SqlColumn current in s.GetColumns())
            {
                if (!this.IsColumnSupported(current))
                {
                    this.ResultType.UpdateResultInfo(ResultInfo.Partial);
                }
            }
            if (s is SqlSelectStatement)
            {
                // A SELECT can list several FROM tables, so each one is checked; other statements
                // are checked against their single table.
                using (SqlCollectionEnum<SqlTable> enumerator = ((SqlSelectStatement)s).GetTables().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        SqlTable current2 = enumerator.Current;
                        if (!this.IsTableSupported(current2))
                        {
                            this.ResultType.UpdateResultInfo(ResultInfo.Partial);
                        }
                    }
                }
            }
            else if (!this.IsTableSupported(s.GetTable()))
            {
                this.ResultType.UpdateResultInfo(ResultInfo.Partial);
            }

            SqlCollection<SqlJoin> joins = s.GetJoins();
            if (joins != null)
            {
                // The first unsupported join is enough, so the loop stops there.
                using (SqlCollectionEnum<SqlJoin> enumerator2 = joins.GetEnumerator())
                {
                    while (enumerator2.MoveNext())
                    {
                        SqlJoin current3 = enumerator2.Current;
                        if (!this.IsJoinSupported(current3))
                        {
                            this.ResultType.UpdateResultInfo(ResultInfo.Partial);
                            break;
                        }
                    }
                }
            }

            if (s is SqlSelectStatement)
            {
                SqlCollection<SqlTable> tables2 = ((SqlSelectStatement)s).GetTables();
                // Several tables in the FROM list, as in FROM a, b, form a comma join, which needs
                // commaJoinsEnabled.
                if (tables2 != null && tables2.Size() > 1 && !this.commaJoinsEnabled)
                {
                    this.ResultType.UpdateResultInfo(ResultInfo.Partial);
                }
            }
            if (s.GetCriteria() != null)
            {
                // Under the Partial capability any criteria makes the result Partial, and
                // IsConditionSupported is still called only so that rejected subquery expressions
                // are recorded through DeferNode.
                if (StringUtil.EqualsIgnoreCase(PartialCapability, this.criteriaCapability))
                {
                    this.ResultType.UpdateResultInfo(ResultInfo.Partial);
                    this.IsConditionSupported(s.GetCriteria());
                }
                else if (!this.IsConditionSupported(s.GetCriteria()))
                {
                    this.ResultType.UpdateResultInfo(ResultInfo.Partial);
                }
            }
            if (s.GetGroupBy() != null)
            {
                using (SqlCollectionEnum<SqlExpression> enumerator3 = s.GetGroupBy().GetEnumerator())
                {
                    while (enumerator3.MoveNext())
                    {
                        SqlExpression current4 = enumerator3.Current;
                        if (!this.IsGroupBySupported(current4))
                        {
                            this.ResultType.UpdateResultInfo(ResultInfo.Partial);
                        }
                    }
                }
            }
            // The having clause is checked even when absent; IsHavingSupported treats null as
            // supported.
            if (s is SqlSelectStatement && !this.IsHavingSupported(((SqlSelectStatement)s).GetHavingClause()))
            {
                this.ResultType.UpdateResultInfo(ResultInfo.Partial);
            }
            if (s.GetOrderBy() != null)
            {
                using (SqlCollectionEnum<SqlOrderSpec> enumerator4 = s.GetOrderBy().GetEnumerator())
                {
                    while (enumerator4.MoveNext())
                    {
                        SqlOrderSpec current5 = enumerator4.Current;
                        if (!this.IsOrderSupported(current5))
                        {
                            this.ResultType.UpdateResultInfo(ResultInfo.Partial);
                        }
                    }
                }
            }
            if (s.GetLimitExpr() != null && !this.IsLimitSupported(s.GetLimitExpr()))
            {
                this.ResultType.UpdateResultInfo(ResultInfo.Partial);
            }
            // Offset is checked separately from limit, so a query with LIMIT 10 OFFSET 5 needs
            // both limitEnabled and IsOffsetSupported.
            if (s.GetOffsetExpr() != null && !this.IsOffsetSupported(s.GetOffsetExpr()))
            {
                this.ResultType.UpdateResultInfo(ResultInfo.Partial);
            }
            // Nodes collected through DeferNode are attached only when the overall outcome is
            // Partial.
            if (this.ResultType.GetResultInfo() == ResultInfo.Partial)
            {
                this.ResultType.SetUnsupportedElements(this.NonSupportedExpressions);
            }
            this.ResultType.SetExecutionTips(this.PostEvaluationData);
            IQueryEvaluationResult result = this.ResultType;
            return result;
        }
        /// <summary>
        /// Each join type maps to its flag; a type outside the listed cases is treated as
        /// unsupported.
        /// </summary>
        protected internal virtual bool IsJoinSupported(SqlJoin join)
        {
            bool result;
            switch (join.GetJoinType())
            {
                case JoinType.LEFT:
                    result = this.leftJoinsEnabled;
                    return result;
                case JoinType.RIGHT:
                    result = this.rightJoinsEnabled;
                    return result;
                case JoinType.FULL:
                    result = this.fullJoinsEnabled;
                    return result;
                case JoinType.INNER:
                    result = this.innerJoinsEnabled;
                    return result;
                case JoinType.CROSS:
                    result = this.crossJoinsEnabled;
                    return result;
                case JoinType.NATURAL:
                    result = this.naturalJoinsEnabled;
                    return result;
                case JoinType.COMMA:
                    result = this.commaJoinsEnabled;
                    return result;
            }
            result = false;
            return result;
        }
        protected internal virtual bool IsColumnSupported(SqlColumn c)
        {
            bool result;

            // Formula columns are checked by name, case-insensitively: with countEnabled false,
            // both count(x) and COUNT_BIG(x) are rejected.
            if (c is SqlFormulaColumn)
            {
                string columnName = c.GetColumnName();
                string tableName = c.GetTableName();
                if ((!this.countEnabled && (StringUtil.EqualsIgnoreCase("COUNT", columnName) || StringUtil.EqualsIgnoreCase("COUNT_BIG", columnName))) || (!this.avgEnabled && StringUtil.EqualsIgnoreCase("AVG", columnName)) || (!this.maxEnabled && StringUtil.EqualsIgnoreCase("MAX", columnName)) || (!this.minEnabled && StringUtil.EqualsIgnoreCase("MIN", columnName)) || (!this.sumEnabled && StringUtil.EqualsIgnoreCase("SUM", columnName)) || (!this.countDistinctEnabled && StringUtil.EqualsIgnoreCase("COUNT_DISTINCT", columnName)) || (!this.stdevEnabled && StringUtil.EqualsIgnoreCase("STDEV", columnName)) || (!this.stdevpEnabled && StringUtil.EqualsIgnoreCase("STDEVP", columnName)) || (!this.varEnabled && StringUtil.EqualsIgnoreCase("VAR", columnName)) || (!this.varpEnabled && StringUtil.EqualsIgnoreCase("VARP", columnName)))
                {
                    result = false;
                }
                else
                {
                    // When a resolver exists, a name that resolves to no function, throws during
                    // lookup, or resolves to an AggregateFunction is rejected, so the flags above
                    // can only let a name reach this check, not accept it alone.
                    if (this.connection != null)
                    {
                        IFunctionResolver functionResolver = this.connection.GetFunctionResolver(this.currentQuery.GetQuery().GetStatement());
                        if (functionResolver != null)
                        {
                            IFunction function;
                            try
                            {
                                function = functionResolver.Lookup(c.GetColumnName(), 2, null);
                            }
                            catch (Exception)
                            {
                                function = null;
                            }
                            if (function == null || function is AggregateFunction)
                            {
                                result = false;
                                return result;
                            }
                        }
                    }
                    // Only nested formula parameters are checked, recursively; plain column and
                    // constant parameters are accepted, so SUM(ABS(x)) depends on both SUM and
                    // ABS.
                    using (SqlCollectionEnum<SqlExpression> enumerator = ((SqlFormulaColumn)c).GetParameters().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            SqlExpression current = enumerator.Current;
                            if (current is SqlFormulaColumn && !this.IsColumnSupported((SqlColumn)current))
                            {
                                result = false;
                                return result;
                            }
                        }
                    }
                    result = true;
                }
            }
            else if (c is SqlSubQueryColumn)
            {
                // Scalar subqueries in the select list depend only on the subqueries capability.
                result = this.subqueriesEnabled;
            }
            else if (c is SqlGeneralColumn)
            {
                result = true;
            }
            else if (c is SqlConstantColumn)
            {
                // Constant and operation columns are always rejected, so SELECT 1 or SELECT a+b
                // makes the statement Partial.
                result = false;
            }
            else if (c is SqlOperationColumn)
            {
                result = false;
            }
            else
            {
                result = false;
            }
            return result;
        }
        protected internal virtual bool IsTableSupported(SqlTable t)
        {
            bool result;
            // A null table counts as supported, covering statements with no FROM table.
            if (t == null)
            {
                result = true;
            }
            else if (t.IsNestedQueryTable())
            {
                result = false;
            }
            else if (t.IsFunctionValueTable())
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }
        protected internal virtual bool IsConditionSupported(SqlExpression c)
        {
            bool result;
            // AND/OR style conditions are supported only when both branches are; both sides are
            // evaluated first so that rejected subqueries on either side are recorded.
            if (c is SqlCondition)
            {
                SqlCondition sqlCondition = (SqlCondition)c;
                bool flag = IsConditionSupported(sqlCondition.GetLeft());
                bool flag2 = IsConditionSupported(sqlCondition.GetRight());
                if (flag && flag2)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else if (c is SqlConditionNot)
            {
                result = this.IsConditionSupported(((SqlConditionNot)c).GetCondition());
            }
            else if (c is SqlConditionExists)
            {
                result = this.subqueriesEnabled;
            }
            else if (c is SqlConditionInSelect)
            {
                // IN (SELECT ...) whose inner query reads from a nested query table is rejected
                // even when subqueries are enabled.
                if (((SqlConditionInSelect)c).GetRightQuery().GetTable().IsNestedQueryTable())
                {
                    result = false;
                }
                else
                {
                    result = this.subqueriesEnabled;
                }
            }
            else if (c is SqlCriteria && (StringUtil.EqualsIgnoreCase(NoFormulaCapability, this.criteriaCapability) || !this.subqueriesEnabled))
            {
                SqlCriteria sqlCriteria = (SqlCriteria)c;
                bool flag3 = this.IsExpressionSupported(sqlCriteria.GetLeft());
                bool flag4 = this.IsExpressionSupported(sqlCriteria.GetRight());
                if (flag3 && flag4)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Formula expressions are only inspected under the NoFormula capability; in other modes
        /// they pass here unchecked.
        /// </summary>
        protected internal virtual bool IsExpressionSupported(SqlExpression c)
        {
            bool result;
            if (c is SqlFormulaColumn && StringUtil.EqualsIgnoreCase(NoFormulaCapability, this.criteriaCapability))
            {
                SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)c;
                if (this.connection != null)
                {
                    IFunctionResolver functionResolver = this.connection.GetFunctionResolver(this.currentQuery.GetQuery().GetStatement());
                    if (functionResolver != null)
                    {
                        IFunction function = null;
                        try
                        {
                            function = functionResolver.Lookup(sqlFormulaColumn.GetColumnName(), 2, null);
                        }
                        catch (Exception)
                        {
                            function = null;
                        }

                        if (function == null || function is AggregateFunction)
                        {
                            result = false;
                            return result;
                        }
                    }
                }
                // Each parameter must pass both the condition and the expression checks, so a
                // parameter holding a subquery fails when subqueries are disabled.
                using (SqlCollectionEnum<SqlExpression> enumerator = sqlFormulaColumn.GetParameters().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        SqlExpression current = enumerator.Current;
                        if (c is SqlFormulaColumn && (!this.IsConditionSupported(current) || !this.IsExpressionSupported(current)))
                        {
                            result = false;
                            return result;
                        }
                    }
                }
                result = true;
            }
            else if (c is SqlSubQueryExpression)
            {
                // A rejected subquery expression is recorded through DeferNode so it appears among
                // the unsupported elements of a Partial result.
                result = this.subqueriesEnabled;
                if (!result)
                {
                    this.DeferNode(c);
                }
                result = this.subqueriesEnabled;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// A missing having clause is supported; a present one needs havingEnabled and a supported
        /// condition tree.
        /// </summary>
        protected internal virtual bool IsHavingSupported(SqlConditionNode h)
        {
            bool result;
            if (h != null)
            {
                if (!this.havingEnabled)
                {
                    result = false;
                }
                else
                {
                    result = this.IsConditionSupported(h);
                }
            }
            else
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Order, group and limit checks ignore the expression itself and depend only on their
        /// capability flag.
        /// </summary>
        protected internal virtual bool IsOrderSupported(SqlOrderSpec o)
        {
            bool c_ORDERBY = this.orderByEnabled;
            return c_ORDERBY;
        }
        protected internal virtual bool IsGroupBySupported(SqlExpression g)
        {
            bool c_GROUPBY = this.groupByEnabled;
            return c_GROUPBY;
        }
        protected internal virtual bool IsLimitSupported(SqlExpression limit)
        {
            bool c_LIMIT = this.limitEnabled;
            return c_LIMIT;
        }
        protected internal virtual bool IsOffsetSupported(SqlExpression offset)
        {
            bool result;
            // A constant offset evaluating to a negative integer is accepted whatever
            // offsetEnabled says: OFFSET -1 returns true, while OFFSET 0 or OFFSET 5 falls back to
            // offsetEnabled.
            if (offset != null && offset.IsEvaluatable())
            {
                SqlValue sqlValue = offset.Evaluate();
                try
                {
                    int valueAsInt = sqlValue.GetValueAsInt(-1);
                    if (valueAsInt < 0)
                    {
                        result = true;
                        return result;
                    }
                }
                catch (Exception)
                {
                }
            }
            result = this.offsetEnabled;
            return result;
        }
        /// <summary>
        /// Only a DataConnection can report capabilities; with any other connection every flag
        /// loads as false.
        /// </summary>
        protected internal virtual bool HasCapability(string prop)
        {
            bool result;
            if (this.connection is DataConnection)
            {
                result = ((DataConnection)this.connection).IsConnectionPropertySupported(prop);
            }
            else
            {
                result = false;
            }
            return result;
        }
        protected internal virtual string[] GetSupportedOptions()
        {
            string[] result = ProviderConfig.GetSqlOperators();
            return result;
        }
        /// <summary>
        /// Appends a node that cannot be run so it can be reported with a Partial result; the list
        /// is created on first use.
        /// </summary>
        protected internal void DeferNode(object o)
        {
            if (this.NonSupportedExpressions == null)
            {
                this.NonSupportedExpressions = new RecordList<object>();
            }
            this.NonSupportedExpressions.Add(o);
        }
        /// <summary>
        /// Resets the per-query state before evaluating, so nothing carries over from the previous
        /// query.
        /// </summary>
        private IQueryEvaluationResult CanExecuteSelect(SQLQuery q)
        {
            this.currentQuery = q;
            this.ResultType = new QueryEvaluationResult(ResultInfo.Complete);
            this.NonSupportedExpressions = null;
            // Non-SELECT commands, and SELECT commands with no select statement, are reported
            // Complete without any checks.
            if (q.GetCommandType() == QueryCommandType.SELECT)
            {
                SqlParser query = q.GetQuery();
                // A SELECT with no parsed statement is reported None.
                if (query.GetStatement() == null)
                {
                    return new QueryEvaluationResult(ResultInfo.None);
                }
                if (query.GetSelect() != null)
                {
                    IQueryEvaluationResult result = this.EvaluateStatement(query.GetSelect());
                    return result;
                }
            }
            return new QueryEvaluationResult(ResultInfo.Complete);
        }
        /// <summary>
        /// Must run whenever the connection changes, since every Is...Supported check reads the
        /// flags set here.
        /// </summary>
        private void LoadProperties()
        {
            // The aggs property enables every aggregate except count distinct, which needs its own
            // countdistinct property.
            bool flag = this.HasCapability("aggs");
            this.countEnabled = (flag || this.HasCapability("count"));
            this.avgEnabled = (flag || this.HasCapability("avg"));
            this.maxEnabled = (flag || this.HasCapability("max"));
            this.minEnabled = (flag || this.HasCapability("min"));
            this.sumEnabled = (flag || this.HasCapability("sum"));
            this.countDistinctEnabled = this.HasCapability("countdistinct");
            this.stdevEnabled = (flag || this.HasCapability("stdev"));
            this.stdevpEnabled = (flag || this.HasCapability("stdevp"));
            this.varEnabled = (flag || this.HasCapability("var"));
            this.varpEnabled = (flag || this.HasCapability("varp"));
            // The joins property enables every join type; outerjoins enables left and right joins
            // only, so a connection with only outerjoins still rejects FULL JOIN.
            bool flag2 = this.HasCapability("joins");
            bool flag3 = this.HasCapability("outerjoins");
            this.leftJoinsEnabled = (flag2 || flag3 || this.HasCapability("leftjoins"));
            this.rightJoinsEnabled = (flag2 || flag3 || this.HasCapability("rightjoins"));
            this.fullJoinsEnabled = (flag2 || this.HasCapability("fulljoins"));
            this.innerJoinsEnabled = (flag2 || this.HasCapability("innerjoins"));
            this.crossJoinsEnabled = (flag2 || this.HasCapability("crossjoins"));
            this.naturalJoinsEnabled = (flag2 || this.HasCapability("natualjoins"));
            this.commaJoinsEnabled = (flag2 || this.HasCapability("commajoins"));
            this.subqueriesEnabled = this.HasCapability("subqueries");
            this.havingEnabled = this.HasCapability("having");
            this.orderByEnabled = this.HasCapability("orderby");
            this.groupByEnabled = this.HasCapability("groupby");
            this.limitEnabled = this.HasCapability("limit");
            this.offsetEnabled = this.HasCapability("offset");
            // A DataConnection supplies its own criteria option; otherwise the provider-wide
            // configuration is used, with Partial as the default in both cases.
            if (this.connection is DataConnection)
            {
                this.criteriaCapability = ((DataConnection)this.connection).GetStringOption(DbOptions.SQLCapabilityCriteria, PartialCapability);
            }
            else
            {
                this.criteriaCapability = ProviderSetup.OptionBuilder.GetConfigAsString(DbOptions.SQLCapabilityCriteria, PartialCapability);
            }
        }
    }
}
