/*
 * Shared helpers for stages that split a SELECT list into an inner, pushable list and an outer
 * list that reads the inner results back through a table; BuildStatement here returns null, so
 * this class alone produces no rewrite. ExpandSelectColumns feeds each select column to
 * CollectSelectColumn, which resolves functions and fills the inner, outer and aggregate lists.
 * BuildAliasMap then maps each original column to a bare column named by the alias it got in the
 * inner list, and RemapExpression rewrites expressions through that map. CollectColumns gathers
 * the pushable columns of an expression tree, and ExpressionsEqual and FindMatchingColumn supply
 * the structural matching.
 */
using System;

namespace SqlFunctions {
    internal class SelectListRewriter : QueryStage {
        public SelectListRewriter(QueryTranslator translator) : base(translator) {
        }
        /// <summary>
        /// Yields no statement; subclasses override this with their actual rewrite.
        /// </summary>
        protected override EvdeFen.Sql.SqlQueryStatement BuildStatement(QueryTranslator translator) {
            EvdeFen.Sql.SqlQueryStatement statement = null;
            return (statement);
        }
        /// <summary>
        /// Adds to columns each largest subtree that is a pushable SqlColumn, formula columns
        /// included, and opens non-pushable nodes into their operands; literals and subqueries are
        /// never collected. checkExcluded says whether to test expr against the excluded items. It
        /// is passed down as !pushable, so operands are re-tested only when their parent failed,
        /// and a parent that passed is not re-tested below.
        /// </summary>
        protected static void CollectColumns(EvdeFen.Sql.SqlExpression expr, RecordList<object> excluded, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, QueryTranslator translator, bool checkExcluded) {
            if (((object) expr is EvdeFen.Sql.SqlValueExpression) || ((object) expr is EvdeFen.Sql.SqlSubQueryExpression)) {
                return;
            }
            bool pushable = true;
            // Any conflict kind other than None, containment included, disqualifies expr as a
            // whole.
            if (checkExcluded && excluded != null) {
                using (ItemEnumerator<object> items = excluded.CreateEnumerator()) {
                    while (items.MoveNext()) {
                        object item = items.Current;
                        if (QueryTranslator.FindExpressionConflict(expr, item) != QueryTranslator.ConflictKind.None) {
                            pushable = false;
                            break;
                        }
                    }
                }
            }
            if (expr is EvdeFen.Sql.SqlFormulaColumn) {
                EvdeFen.Sql.IFunction function = ResolveFunction((EvdeFen.Sql.SqlFormulaColumn) expr, translator);
                // ResolveFunction may return null here; an unknown function is treated as not
                // pushable, as in CollectSelectColumn.
                if (function == null || !function.IsServerSideFunction()) {
                    pushable = false;
                }
            }

            // Example: in a = 1 AND g(b), with g not server-side and nothing excluded, the AND and
            // the a = 1 criteria pass but are not columns, so their operands are visited. a is
            // added and 1 is skipped. g(b) fails, so b is tested on its own and added if clear.
            if (pushable && expr is EvdeFen.Sql.SqlColumn) {
                columns.Add((EvdeFen.Sql.SqlColumn) expr);
            } else if (expr is EvdeFen.Sql.SqlFormulaColumn) {
                foreach (EvdeFen.Sql.SqlExpression parameter in ((EvdeFen.Sql.SqlFormulaColumn) expr).GetParameters()) {
                    CollectColumns(parameter, excluded, columns, translator, !pushable);
                }
            } else if (expr is EvdeFen.Sql.SqlCondition) {
                EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition) expr;
                CollectColumns(condition.GetLeft(), excluded, columns, translator, !pushable);
                CollectColumns(condition.GetRight(), excluded, columns, translator, !pushable);
            } else if (expr is EvdeFen.Sql.SqlCriteria) {
                EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria) expr;
                CollectColumns(criteria.GetLeft(), excluded, columns, translator, !pushable);
                CollectColumns(criteria.GetRight(), excluded, columns, translator, !pushable);
            } else if (expr is EvdeFen.Sql.SqlConditionNot) {
                CollectColumns(((EvdeFen.Sql.SqlConditionNot) expr).GetCondition(), excluded, columns, translator, !pushable);
            } else if (expr is EvdeFen.Sql.SqlExpressionList) {
                foreach (EvdeFen.Sql.SqlExpression element in ((EvdeFen.Sql.SqlExpressionList) expr).GetExprList()) {
                    CollectColumns(element, excluded, columns, translator, !pushable);
                }
            }
        }

        /// <summary>
        /// Returns a tree in which each column found as a key in map is replaced by its mapped
        /// column. Literals, subqueries, unmapped columns and unknown node kinds come back as the
        /// same object. Formula, condition, criteria, NOT and list nodes are always rebuilt as new
        /// objects, even when nothing inside changed, and a formula is rebuilt from its name, alias
        /// and remapped parameters only.
        /// </summary>
        protected static EvdeFen.Sql.SqlExpression RemapExpression(EvdeFen.Sql.SqlExpression expr, TypedHashtable<EvdeFen.Sql.SqlColumn, EvdeFen.Sql.SqlColumn> map) {
            if (expr is EvdeFen.Sql.SqlColumn && map.ContainsKey(expr)) {
                return (map.GetItem((EvdeFen.Sql.SqlColumn) expr));
            } else if ((expr is EvdeFen.Sql.SqlValueExpression) || expr is EvdeFen.Sql.SqlSubQueryExpression) {
                return (expr);
            } else if (expr is EvdeFen.Sql.SqlFormulaColumn) {
                EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn) expr;
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
                foreach (EvdeFen.Sql.SqlExpression parameter in formula.GetParameters()) {
                    EvdeFen.Sql.SqlExpression remapped = RemapExpression(parameter, map);
                    parameters.Add(remapped);
                }
                EvdeFen.Sql.SqlFormulaColumn result = new EvdeFen.Sql.SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), parameters);
                return (result);
            } else if (expr is EvdeFen.Sql.SqlCondition) {
                EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition) expr;
                EvdeFen.Sql.SqlExpression left = RemapExpression(condition.GetLeft(), map);
                EvdeFen.Sql.SqlExpression right = RemapExpression(condition.GetRight(), map);
                EvdeFen.Sql.SqlCondition result = new EvdeFen.Sql.SqlCondition(left, condition.GetLogicOp(), right);
                return (result);
            } else if (expr is EvdeFen.Sql.SqlCriteria) {
                EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria) expr;
                EvdeFen.Sql.SqlExpression left = RemapExpression(criteria.GetLeft(), map);
                EvdeFen.Sql.SqlExpression right = RemapExpression(criteria.GetRight(), map);
                EvdeFen.Sql.SqlCriteria result = new EvdeFen.Sql.SqlCriteria(left, criteria.GetOperator(), right);
                return (result);
            } else if (expr is EvdeFen.Sql.SqlConditionNot) {
                EvdeFen.Sql.SqlConditionNot not = (EvdeFen.Sql.SqlConditionNot) expr;
                EvdeFen.Sql.SqlExpression inner = RemapExpression(not.GetCondition(), map);
                EvdeFen.Sql.SqlConditionNot result = new EvdeFen.Sql.SqlConditionNot(inner);
                return (result);
            } else if (expr is EvdeFen.Sql.SqlExpressionList) {
                EvdeFen.Sql.SqlExpressionList list = (EvdeFen.Sql.SqlExpressionList) expr;
                EvdeFen.Sql.SqlExpression[] elements = new EvdeFen.Sql.SqlExpression[list.GetExprList().Length];
                int index = 0;
                foreach (EvdeFen.Sql.SqlExpression element in list.GetExprList()) {
                    EvdeFen.Sql.SqlExpression remapped = RemapExpression(element, map);
                    elements[index++] = remapped;
                }
                EvdeFen.Sql.SqlExpressionList result = new EvdeFen.Sql.SqlExpressionList(elements);
                return (result);
            } else {
                return (expr);
            }
        }

        /// <summary>
        /// Returns the first candidate, in list order, that either has an alias equal to the
        /// column's name ignoring case (not enough when both are formulas) or that ExpressionsEqual
        /// deems the same; returns null if none does. Example: a column named price matches a
        /// candidate aliased PRICE.
        /// </summary>
        private static EvdeFen.Sql.SqlColumn FindMatchingColumn(EvdeFen.Sql.SqlColumn column, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> candidates) {
            foreach (EvdeFen.Sql.SqlColumn candidate in candidates) {
                if (TextUtil.EqualsIgnoreCase(candidate.GetAlias(), column.GetColumnName())) {
                    if (!(candidate is EvdeFen.Sql.SqlFormulaColumn && column is EvdeFen.Sql.SqlFormulaColumn)) {
                        return (candidate);
                    }
                }
                if (ExpressionsEqual(candidate, column)) {
                    return (candidate);
                }
            }
            return (null);
        }

        /// <summary>
        /// Structural, case-insensitive equality: both sides must be the same node kind, tried in
        /// the order below, with operators and operands compared recursively; any other pairing,
        /// mixed kinds included, is false. Aliases are never compared, and general columns compare
        /// only GetColumnName, without consulting the table.
        /// </summary>
        private static bool ExpressionsEqual(EvdeFen.Sql.SqlExpression left, EvdeFen.Sql.SqlExpression right) {
            if (left is EvdeFen.Sql.SqlGeneralColumn && right is EvdeFen.Sql.SqlGeneralColumn) {
                return (TextUtil.EqualsIgnoreCase(((EvdeFen.Sql.SqlGeneralColumn) left).GetColumnName(), ((EvdeFen.Sql.SqlGeneralColumn) right).GetColumnName()));
            } else if (left is EvdeFen.Sql.SqlFormulaColumn && right is EvdeFen.Sql.SqlFormulaColumn) {
                EvdeFen.Sql.SqlFormulaColumn leftFormula = (EvdeFen.Sql.SqlFormulaColumn) left;
                EvdeFen.Sql.SqlFormulaColumn rightFormula = (EvdeFen.Sql.SqlFormulaColumn) right;
                if (!TextUtil.EqualsIgnoreCase(leftFormula.GetColumnName(), rightFormula.GetColumnName())) {
                    return (false);
                }
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> leftParameters = leftFormula.GetParameters();
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> rightParameters = rightFormula.GetParameters();
                if (leftParameters.Size() != rightParameters.Size()) {
                    return (false);
                }
                for (int index = 0; index < leftParameters.Size(); index++) {
                    if (!ExpressionsEqual(leftParameters.Get(index), rightParameters.Get(index))) {
                        return (false);
                    }
                }
                return (true);
            } else if (left is EvdeFen.Sql.SqlConstantColumn && right is EvdeFen.Sql.SqlConstantColumn) {
                return (ExpressionsEqual(((EvdeFen.Sql.SqlConstantColumn) left).GetExpr(), ((EvdeFen.Sql.SqlConstantColumn) right).GetExpr()));
            } else if (left is EvdeFen.Sql.SqlValueExpression && right is EvdeFen.Sql.SqlValueExpression) {
                EvdeFen.Sql.SqlValueExpression leftValue = (EvdeFen.Sql.SqlValueExpression) left;
                EvdeFen.Sql.SqlValueExpression rightValue = (EvdeFen.Sql.SqlValueExpression) right;
                // Two parameters are equal only with the same data type, name ignoring case, and
                // bound value; a parameter paired with a literal goes to the evaluated branch.
                if (leftValue.IsParameter() && rightValue.IsParameter()) {
                    if (leftValue.GetParameterDataType() != rightValue.GetParameterDataType()) {
                        return (false);
                    }
                    if (!TextUtil.EqualsIgnoreCase(leftValue.GetParameterName(), rightValue.GetParameterName())) {
                        return (false);
                    }
                    return (leftValue.GetParameterValue() == null && rightValue.GetParameterValue() == null || leftValue.GetParameterValue().Equals(rightValue.GetParameterValue()));
                } else {
                    // Literals are evaluated and compared by value type and original value, so two
                    // nulls of the same type are equal.
                    EvdeFen.Sql.SqlValue leftResult = leftValue.Evaluate();
                    EvdeFen.Sql.SqlValue rightResult = rightValue.Evaluate();
                    return (leftResult.GetValueType() == rightResult.GetValueType() && (leftResult.GetOriginalValue() == null && rightResult.GetOriginalValue() == null || leftResult.GetOriginalValue() != null && leftResult.GetOriginalValue().Equals(rightResult.GetOriginalValue())));
                }
            } else if (left is EvdeFen.Sql.SqlCondition && right is EvdeFen.Sql.SqlCondition) {
                return (((EvdeFen.Sql.SqlCondition) left).GetLogicOp() == ((EvdeFen.Sql.SqlCondition) right).GetLogicOp() && ExpressionsEqual(((EvdeFen.Sql.SqlCondition) left).GetLeft(), ((EvdeFen.Sql.SqlCondition) right).GetLeft()) && ExpressionsEqual(((EvdeFen.Sql.SqlCondition) left).GetRight(), ((EvdeFen.Sql.SqlCondition) right).GetRight()));
            } else if (left is EvdeFen.Sql.SqlCriteria && right is EvdeFen.Sql.SqlCriteria) {
                return (((EvdeFen.Sql.SqlCriteria) left).GetOperator() == ((EvdeFen.Sql.SqlCriteria) right).GetOperator() && ExpressionsEqual(((EvdeFen.Sql.SqlCriteria) left).GetLeft(), ((EvdeFen.Sql.SqlCriteria) right).GetLeft()) && ExpressionsEqual(((EvdeFen.Sql.SqlCriteria) left).GetRight(), ((EvdeFen.Sql.SqlCriteria) right).GetRight()));
            } else if (left is EvdeFen.Sql.SqlConditionNot && right is EvdeFen.Sql.SqlConditionNot) {
                EvdeFen.Sql.SqlConditionNot leftNot = (EvdeFen.Sql.SqlConditionNot) left;
                EvdeFen.Sql.SqlConditionNot rightNot = (EvdeFen.Sql.SqlConditionNot) right;
                return (ExpressionsEqual(leftNot.GetCondition(), rightNot.GetCondition()));
            } else if (left is EvdeFen.Sql.SqlExpressionList && right is EvdeFen.Sql.SqlExpressionList) {
                EvdeFen.Sql.SqlExpressionList leftList = (EvdeFen.Sql.SqlExpressionList) left;
                EvdeFen.Sql.SqlExpressionList rightList = (EvdeFen.Sql.SqlExpressionList) right;
                if (leftList.GetExprList().Length != rightList.GetExprList().Length) {
                    return (false);
                }
                for (int index = 0; index < leftList.GetExprList().Length; index++) {
                    if (!ExpressionsEqual(leftList.GetExprList()[index], rightList.GetExprList()[index])) {
                        return (false);
                    }
                }
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// Copies a column under a fresh alias from QueryStage.MakeUnique so it can join the inner
        /// list without clashing; column kinds other than formula and general are cloned with their
        /// alias unchanged.
        /// </summary>
        private static EvdeFen.Sql.SqlColumn CloneWithUniqueAlias(EvdeFen.Sql.SqlColumn column) {
            string alias = QueryStage.MakeUnique("HPC0123456789");
            if (column is EvdeFen.Sql.SqlFormulaColumn) {
                return (new EvdeFen.Sql.SqlFormulaColumn(column.GetColumnName(), alias, (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>) ((EvdeFen.Sql.SqlFormulaColumn) column).GetParameters().Clone(), true, ((EvdeFen.Sql.SqlFormulaColumn) column).GetOverClause()));
            } else if (column is EvdeFen.Sql.SqlGeneralColumn) {
                return (new EvdeFen.Sql.SqlGeneralColumn(column.GetTable(), column.GetColumnName(), alias, column.GetValueExpr(), true));
            } else {
                return ((EvdeFen.Sql.SqlColumn) column.Clone());
            }
        }
        /// <summary>
        /// Goes from translator to connection to a resolver for the current statement; callers
        /// treat a null result as an unknown function.
        /// </summary>
        private static EvdeFen.Sql.IFunction ResolveFunction(EvdeFen.Sql.SqlFormulaColumn formula, QueryTranslator translator) {
            EvdeFen.Sql.SqlStatement statement = translator.GetStatement();
            EvdeFen.Sql.IDataConnection connection = translator.GetFunctionResolver();
            EvdeFen.Sql.IFunctionResolver resolver = connection.GetFunctionResolver(statement);
            EvdeFen.Sql.IFunction function = resolver.ResolveFunction(formula);
            return (function);
        }
        /// <summary>
        /// Files one select column. The column itself goes to innerColumns when that list is given
        /// and the column is not a client-side function. An outer column reading it back through
        /// table goes to outerColumns unless skipOutput is set. Returns false, having added
        /// nothing, when a function cannot be resolved, or when aggregateMap is given and an
        /// aggregate is client-side or its upper-cased name has no entry.
        /// </summary>
        protected static bool CollectSelectColumn(QueryTranslator translator, EvdeFen.Sql.SqlColumn column, bool skipOutput, TypedHashtable<string, string> aggregateMap, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> outerColumns, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> innerColumns, bool hasWildcard, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> aggregates) {
            EvdeFen.Sql.SqlColumn outerColumn = null;
            bool serverSide = true;
            if (column is EvdeFen.Sql.SqlFormulaColumn) {
                EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn) column;
                EvdeFen.Sql.IFunction function = ResolveFunction(formula, translator);
                if (function == null) {
                    return (false);
                }
                if (!function.IsServerSideFunction()) {
                    serverSide = false;
                }
                // Without aggregateMap, an aggregate is recorded only when skipOutput is set. With
                // aggregateMap, it is always recorded and output is forced on, so the mapped outer
                // aggregate is always emitted.
                if (function.IsAggregateFunction()) {
                    bool isAggregate = skipOutput;
                    if (aggregateMap != null) {
                        if (false == serverSide) {
                            return (false);
                        }
                        string functionName = function.GetName().ToUpper();
                        if (!aggregateMap.ContainsKey(functionName)) {
                            return (false);
                        }
                        functionName = aggregateMap.GetItem(functionName);
                        string alias = QueryStage.MakeUnique("HPC0123456789");
                        // Example: with aggregateMap mapping "SUM" to "SUM", SUM(x) aliased s
                        // gives the outer column SUM(...) aliased s, whose single argument is a
                        // column of table named s under a fresh unique alias.
                        EvdeFen.Sql.SqlColumn argument = new EvdeFen.Sql.SqlGeneralColumn(table, formula.GetAlias(), alias, null, false);
                        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> arguments = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
                        arguments.Add(argument);
                        outerColumn = new EvdeFen.Sql.SqlFormulaColumn(functionName, formula.GetAlias(), arguments);
                        isAggregate = true;
                        skipOutput = false;
                    }
                    if (isAggregate && aggregates != null) {
                        aggregates.Add((EvdeFen.Sql.SqlColumn) formula);
                    }
                }
            }
            if (serverSide && innerColumns != null) {
                innerColumns.Add(column);
            }

            if (!skipOutput) {
                if (outerColumn == null) {
                    // When no aggregate column was built, a column aliased "*" becomes a wildcard
                    // over table. Otherwise, if the select list has a wildcard, no outer column is
                    // added, and if not, a general column reads the alias through table.
                    outerColumn = TextUtil.EqualsIgnoreCase(column.GetAlias(), "*") ? new EvdeFen.Sql.SqlWildcardColumn(table) : hasWildcard ? null : new EvdeFen.Sql.SqlGeneralColumn(table, column.GetAlias());
                }
                if (outerColumn != null) {
                    outerColumns.Add(outerColumn);
                }
            }
            return (true);
        }

        /// <summary>
        /// Processes every select column in order and returns false at the first one
        /// CollectSelectColumn rejects; columns handled before that stay in the output lists.
        /// hasWildcard is computed over the whole list first, so columns before the "*" see it too.
        /// </summary>
        protected static bool ExpandSelectColumns(QueryTranslator translator, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> outerColumns, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> innerColumns, TypedHashtable<string, string> aggregateMap, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> aggregates) {
            RecordList<object> excluded = translator.GetElements(EvdeFen.Sql.OperationRank.SelectListItem);
            bool hasWildcard = false;
            foreach (EvdeFen.Sql.SqlColumn column in columns) {
                if (TextUtil.EqualsIgnoreCase(column.GetColumnName(), "*")) {
                    hasWildcard = true;
                    break;
                }
            }
            foreach (EvdeFen.Sql.SqlColumn column in columns) {
                bool pushable = true;
                if (excluded != null) {
                    using (ItemEnumerator<object> items = excluded.CreateEnumerator()) {
                        while (items.MoveNext()) {
                            object item = items.Current;
                            // Exclusion here is by reference to the select-list column itself; an
                            // excluded column still gets its outer column but is kept out of the
                            // inner list.
                            if ((object) item == (object) column) {
                                pushable = false;
                                break;
                            }
                        }
                    }
                }
                if (!CollectSelectColumn(translator, column, false, aggregateMap, table, outerColumns, pushable ? innerColumns : null, hasWildcard, aggregates)) {
                    return (false);
                }
            }
            return (true);
        }

        /// <summary>
        /// Maps each original select column to an unqualified general column whose name and alias
        /// are the alias it carries in innerColumns, for use with RemapExpression. Columns without
        /// an inner alias are left out of the map, so remapping leaves them as they are.
        /// innerColumns and outerColumns can gain entries here.
        /// </summary>
        protected static TypedHashtable<EvdeFen.Sql.SqlColumn, EvdeFen.Sql.SqlColumn> BuildAliasMap(QueryTranslator translator, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> outerColumns, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> innerColumns, TypedHashtable<string, string> aggregateMap, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> aggregates) {
            bool hasWildcard = false;
            foreach (EvdeFen.Sql.SqlColumn innerColumn in innerColumns) {
                if (TextUtil.EqualsIgnoreCase(innerColumn.GetColumnName(), "*")) {
                    hasWildcard = true;
                    break;
                }
            }
            // duplicateOf[i] holds 1 plus the index of an earlier equal column, or 0 when there is
            // none. Later matches overwrite earlier ones, so three equal columns give [0, 1, 2].
            // Since aliases are filled in order, each duplicate copies an alias already set, and
            // all three end up with column 0's alias.
            int[] duplicateOf = new int[columns.Size()];
            for (int index = 0; index < columns.Size(); index++) {
                for (int other = index + 1; other < columns.Size(); other++) {
                    if (ExpressionsEqual(columns.Get(index), columns.Get(other))) {
                        duplicateOf[other] = index + 1;
                    }
                }
            }
            string[] aliases = new string[columns.Size()];
            for (int index = 0; index < columns.Size(); index++) {
                EvdeFen.Sql.SqlColumn column = columns.Get(index);
                if (duplicateOf[index] > 0) {
                    aliases[index] = aliases[duplicateOf[index] - 1];
                    continue;
                }
                EvdeFen.Sql.SqlColumn match = FindMatchingColumn(column, innerColumns);
                string alias;
                if (match == null) {
                    // No match: with no wildcard in the inner list, or for a formula, the column
                    // gets no alias; with a wildcard, a clone under a fresh alias is added to
                    // innerColumns and that alias is used.
                    if (!hasWildcard || (object) column is EvdeFen.Sql.SqlFormulaColumn) {
                        alias = null;
                    } else {
                        EvdeFen.Sql.SqlColumn clone = CloneWithUniqueAlias(column);
                        alias = clone.GetAlias();
                        // skipOutput is true, so no plain outer column is added; the clone is
                        // never a formula here, so no function is resolved and the call always
                        // returns true, and ignoring its result loses nothing.
                        CollectSelectColumn(translator, clone, true, aggregateMap, table, outerColumns, innerColumns, hasWildcard, aggregates);
                    }
                } else {
                    alias = match.GetAlias();
                }
                aliases[index] = alias;
            }
            TypedHashtable<EvdeFen.Sql.SqlColumn, EvdeFen.Sql.SqlColumn> map = new TypedHashtable<EvdeFen.Sql.SqlColumn, EvdeFen.Sql.SqlColumn>();
            for (int index = 0; index < columns.Size(); index++) {
                string alias = aliases[index];
                if (alias == null) {
                    continue;
                }
                EvdeFen.Sql.SqlColumn column = columns.Get(index);
                // Mapped columns have no table, so remapped expressions refer to the inner alias
                // unqualified.
                map.Put(column, new EvdeFen.Sql.SqlGeneralColumn((EvdeFen.Sql.SqlTable) null, alias, alias, null, false));
            }
            TypedHashtable<EvdeFen.Sql.SqlColumn, EvdeFen.Sql.SqlColumn> result = map;
            return (result);
        }
    }
}
