using System.Data;
using System.Linq;
using EvdeFen.Sql;

namespace SqlFunctions {
    /// <summary>
    /// Execution evaluation result
    /// </summary>
    ///
    internal sealed class SqlCompatibilityChecker : IQueryEvaluationResult {

        /// <summary>
        /// Starts at Complete, so a query with nothing unsupported reports Complete;
        /// UpdateResultInfo only narrows it from here.
        /// </summary>
        private ResultInfo resultInfo = ResultInfo.Complete;

        /// <summary>
        /// The unsupported operations, grouped by operation rank.
        /// </summary>
        internal TypedHashtable<OperationRank, RecordList<object>> UnsupportedOperationMap = new TypedHashtable<OperationRank, RecordList<object>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlCompatibilityChecker"/> class.
        /// </summary>
        /// <param name="query">Query.</param>
        public SqlCompatibilityChecker(SQLQuery query) {
            AnalyzeQuery(query);
        }

        /// <summary>
        /// Gets the result info.
        /// </summary>
        /// <returns>the result info.</returns>
        public ResultInfo GetResultInfo() {
            ResultInfo result = resultInfo;
            return result;
        }

        /// <summary>
        /// Gets the executable query.
        /// </summary>
        /// <returns>The executable query.</returns>
        public SQLQuery GetExecutableQuery() {
            SQLQuery result = null;
            return result;
        }

        /// <summary>
        /// Gets the unsupported elements.
        /// </summary>
        /// <returns>The unsupported elements.</returns>
        public RecordList<object> GetUnsupportedElements() {
            RecordList<object> result = null;
            return result;
        }

        /// <summary>
        /// Gets the execution tips.
        /// </summary>
        /// <returns>The execution tips.</returns>
        public TypedHashtable<object, object> GetExecutionTips() {
            TypedHashtable<object, object> result = null;
            return result;
        }

        /// <summary>
        /// Gets the unsupported operations.
        /// </summary>
        /// <returns>The unsupported operations.</returns>
        public TypedHashtable<OperationRank, RecordList<object>> GetUnsupportedOperations() {
            TypedHashtable<OperationRank, RecordList<object>> result = UnsupportedOperationMap;
            return result;
        }

        /// <summary>
        /// Analyzes the query and records the list of operations that cannot be executed at the server.
        /// </summary>
        /// <param name="query">Query.</param>
        private void AnalyzeQuery(SQLQuery query) {
            // A null query, a null parse or a missing statement leaves the result at Partial and
            // the map empty.
            SqlParser parser = query != null ? query.GetQuery() : null;
            if ((parser != null) && (parser.GetSelect() != null)) {
                SqlQueryStatement statement = parser.GetSelect();
                // Only a select statement can list several tables; other statements are checked
                // through their single table.
                if (statement is SqlSelectStatement) {
                    SqlSelectStatement select = (SqlSelectStatement) statement;

                    foreach (SqlTable table in select.GetTables()) {
                        if (!IsPlainTable(table)) {
                            UpdateResultInfo(ResultInfo.None);
                            AddUnsupported(table, OperationRank.SubSelect);
                        }
                    }
                } else {
                    if (!IsPlainTable(statement.GetTable())) {
                        UpdateResultInfo(ResultInfo.None);
                        AddUnsupported(statement.GetTable(), OperationRank.SubSelect);
                    }
                }

                // Joins are read without a null check, so GetJoins must return an empty collection
                // rather than null when there are none.
                SqlCollection<SqlJoin> joins = statement.GetJoins();

                // Every join forces None, since a result from the server alone could not be
                // combined here.
                foreach (SqlJoin join in joins) {
                    UpdateResultInfo(ResultInfo.None);
                    AddUnsupported(join, OperationRank.Join);
                }

                if (statement.GetCriteria() != null) {
                    if (!IsSupportedCondition(statement.GetCriteria())) {
                        UpdateResultInfo(ResultInfo.Partial);
                        // The whole WHERE clause is judged as one unit, so a null element is
                        // passed and only the Where key is created, with an empty list.
                        AddUnsupported(null, OperationRank.Where);
                    }
                }

                if (statement.GetGroupBy() != null) {
                    // Each grouping expression is listed separately; an empty GROUP BY list adds
                    // neither an entry nor a change of result.
                    foreach (SqlExpression expression in statement.GetGroupBy()) {
                        UpdateResultInfo(ResultInfo.Partial);
                        AddUnsupported(expression, OperationRank.Grouping);
                    }
                }

                if ((statement is SqlSelectStatement) && (((SqlSelectStatement)statement).GetHavingClause() != null)) {
                    UpdateResultInfo(ResultInfo.Partial);
                    // A null element records the Having rank with an empty list; callers must test
                    // for the key, not for list items.
                    AddUnsupported(null, OperationRank.Having);
                }

                if (statement.GetOrderBy() != null) {
                    foreach (SqlOrderSpec orderSpec in statement.GetOrderBy()) {
                        UpdateResultInfo(ResultInfo.Partial);
                        AddUnsupported(orderSpec, OperationRank.OrderBy);
                    }
                }

                if (statement.GetLimitExpr() != null) {
                    UpdateResultInfo(ResultInfo.Partial);
                    AddUnsupported(statement.GetLimitExpr(), OperationRank.Limit);
                }

                if (statement.GetOffsetExpr() != null) {
                    UpdateResultInfo(ResultInfo.Partial);
                    AddUnsupported(statement.GetOffsetExpr(), OperationRank.Offset);
                }
            } else {
                UpdateResultInfo(ResultInfo.Partial);
            }
        }

        /// <summary>
        /// Determines whether the table is a plain table, neither a nested query nor a function value.
        /// </summary>
        /// <returns><c>true</c> if the table is a plain table, <c>false</c> otherwise.</returns>
        /// <param name="table">Table.</param>
        private bool IsPlainTable(SqlTable table) {
            bool result;
            // Assumes a non-null table; a null entry from GetTables or GetTable would throw here.
            if (table.IsNestedQueryTable()) {
                result = false;
            } else if (table.IsFunctionValueTable()) {
                result = false;
            } else result = true;
            return result;
        }

        /// <summary>
        /// Determines whether the condition consists only of AND-combined equality or LIKE comparisons.
        /// </summary>
        /// <returns><c>true</c> if the condition is supported; otherwise, <c>false</c>.</returns>
        /// <param name="condition">Conditional expression.</param>
        private bool IsSupportedCondition(SqlConditionNode condition) {
            bool result;
            if (condition is SqlCondition) {
                SqlCondition logical = (SqlCondition) condition;
                // Any OR or other logical operator makes the whole condition unsupported, even
                // when both sides are simple comparisons.
                if (SqlLogicalOperator.And != logical.GetLogicOp()) {
                    result = false;
                } else {
                    SqlExpression left = logical.GetLeft();
                    SqlExpression right = logical.GetRight();

                    // Only sides that are themselves condition nodes are checked; a plain
                    // expression on either side is accepted.
                    if ((left is SqlConditionNode) && !IsSupportedCondition((SqlConditionNode)left)) {
                        result = false;
                    } else if ((right is SqlConditionNode) && !IsSupportedCondition((SqlConditionNode)right)) {
                        result = false;
                    } else {
                        result = true;
                    }
                }
            } else if (condition is SqlCriteria) {
                SqlCriteria criteria = (SqlCriteria) condition;
                // Only = and LIKE pass; for example, a > 5 or a <> 'x' anywhere in an AND chain
                // rejects the whole WHERE.
                if ((ComparisonType.EQUAL != criteria.GetOperator()) && (ComparisonType.LIKE != criteria.GetOperator())) {
                    result = false;
                } else {
                    result = true;
                }
            } else {
                // Condition node kinds other than logical and comparison nodes are accepted
                // without inspection.
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Narrows the evaluation result.
        /// </summary>
        /// <param name="info">Evaluation result information.</param>
        private void UpdateResultInfo(ResultInfo info) {
            // Partial never overrides None: a join found first must keep the result at None even
            // when a later ORDER BY or LIMIT reports Partial.
            if (info == ResultInfo.Partial) {
                if (resultInfo == ResultInfo.None) {
                    return;
                }
            } else if (info == ResultInfo.Complete) {
                if ((resultInfo == ResultInfo.None) || (resultInfo == ResultInfo.Partial)) {
                    return;
                }
            }

            // Reached for None at any time, for Partial only while not None, and for Complete only
            // from a state other than None or Partial; so None, once set, is never replaced.
            resultInfo = info;
        }

        /// <summary>
        /// Registers an element in the list of operations of the given rank that cannot be run at the server.
        /// </summary>
        /// <param name="element">Element.</param>
        /// <param name="rank">Operation rank.</param>
        private void AddUnsupported(object element, OperationRank rank) {
            RecordList<object> list;

            // The list is created on the first report of a rank even when the element is null, so
            // the key's presence marks the rank as unsupported.
            if (!UnsupportedOperationMap.ContainsKey(rank)) {
                list = new RecordList<object>();
                UnsupportedOperationMap.Put(rank, list);
            } else {
                list = UnsupportedOperationMap.GetItem(rank);
            }

            // Null elements are not stored, so a list may stay empty while its rank is still
            // present.
            if (element != null) {
                list.Add(element);
            }
        }
    }
}
