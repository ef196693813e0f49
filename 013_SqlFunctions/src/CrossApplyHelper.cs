    /*
     * Reads the arguments of a cross apply's table-valued function by position: 0 is the source
     * value, 1 RootPath and 2 Flags. It also rewrites a query so it can run without the cross
     * apply. RemoveCrossApplies clones the parsed query and lets CrossApplyStripper take the cross
     * apply off the table, together with the columns and conditions that refer to its output. It
     * then records how many columns survive and appends one aliased column per chained cross
     * apply, carrying that function's first argument. The caller gets a plain query whose trailing
     * columns hold the values the cursors later parse.
     */
    using System;
    using EvdeFen.Sql;

    namespace SqlFunctions
    {
        /*
		 * Cross Applies
		 */
        internal sealed class CrossApplyHelper
        {
            public static SqlExpression GetFirstArgument(SqlCrossApply crossApply) {
                SqlExpression argument = GetArgument(crossApply, 0);
                SqlExpression result = argument;
                return result;
            }

            /// <summary>
            /// Reads the second function parameter, which must be a constant, and returns its
            /// evaluated value as a string with "" passed as the default. It returns null when the
            /// function has fewer than two parameters; callers treat null and empty alike.
            /// </summary>
            public static string GetRootPathArgument(SqlCrossApply crossApply) {
                SqlExpression argument = GetArgument(crossApply, 1);
                string result;

                if (argument != null) {
                    if (!argument.IsEvaluatable()) {
                        throw ErrorThrower.x("SqlException", "Argument '{0}' to table-valued function '{1}' must be a constant expression.", new Object[]
                        {
							"RootPath",
							GetFunctionName(crossApply)
						});
                    }

                    SqlValue value = argument.Evaluate();
                    result = value.GetValueAsString("");
                } else {
                    result = null;
                }

                return result;
            }

            /// <summary>
            /// Reads the third parameter as an int with 0 as the default; an absent parameter also
            /// gives 0.
            /// </summary>
            public static int GetFlagsArgument(SqlCrossApply crossApply) {
                SqlExpression argument = GetArgument(crossApply, 2);
                int result;

                if (argument != null) {
                    if (!argument.IsEvaluatable()) {
                        throw ErrorThrower.x("SqlException", "Argument '{0}' to table-valued function '{1}' must be a constant expression.", new Object[]
                        {
							"Flags",
							GetFunctionName(crossApply)
						});
                    }

                    SqlValue value = argument.Evaluate();
                    result = value.GetValueAsInt(0);
                } else {
                    result = 0;
                }

                return result;
            }

            /// <summary>
            /// Returns null rather than throwing when index is past the last parameter, e.g. index
            /// 2 for a function with two parameters.
            /// </summary>
            public static SqlExpression GetArgument(SqlCrossApply crossApply, int index) {
                SqlFormulaColumn function = crossApply.GetTableValuedFunction();
                SqlExpression result;

                if (function.GetParameters().Size() > index) {
                    result = function.GetParameters().Get(index);
                } else {
                    result = null;
                }

                return result;
            }

            public static string GetFunctionName(SqlCrossApply crossApply) {
                SqlFormulaColumn function = crossApply.GetTableValuedFunction();
                string result = function.GetFullName();
                return result;
            }

            /// <summary>
            /// columnCount is a one-element array used as an output: it receives the number of
            /// select columns left after stripping, which is where the appended cross apply columns
            /// begin. Example: if three columns remain and two cross applies are chained, the
            /// rewritten select has columns 0 to 2 followed by __ca__1 at 3 and __ca__2 at 4. The
            /// new SQLQuery keeps the input's command type, batch id and settings.
            /// </summary>
            public static SQLQuery RemoveCrossApplies(SQLQuery query, int[] columnCount) {
                // The stripper works on a clone so the caller's parsed query keeps its cross
                // applies; AddCrossApplyColumns still reads them from query.GetQuery().
                SqlParser parser = (SqlParser)query.GetQuery().Clone();
                SqlModifier stripper = new CrossApplyHelper.CrossApplyStripper();
                stripper.Modify(parser);
                // Taken before AddCrossApplyColumns adds columns, so the count excludes the
                // appended ones.
                columnCount[0] = parser.GetSelect().GetColumns().Size();
                parser = AddCrossApplyColumns(query.GetQuery(), parser);
                SQLQuery rewritten = new SQLQuery(parser, query.GetCommandType(), (string)null, query.GetBatchId());
                rewritten.SetSettings(query.GetSettings());
                SQLQuery result = rewritten;
                return result;
            }

            private static SqlParser AddCrossApplyColumns(SqlParser original, SqlParser stripped) {
                SqlQueryStatement select = stripped.GetSelect();
                // The chain is read from the original query because the stripped copy no longer
                // carries it.
                SqlCrossApply crossApply = original.GetSelect().GetTable().GetCrossApply();
                SqlCollection<SqlColumn> columns = select.GetColumns();

                for (int index = 0; crossApply != null; crossApply = crossApply.GetCrossApply()) {
                    // Incremented before use, so aliases start at __ca__1 and follow the order of
                    // the chain.
                    index++;
                    SqlExpression argument = GetFirstArgument(crossApply);

                    // A function with no parameters cannot supply a source value, so the whole
                    // rewrite fails here.
                    if (argument == null) {
                        throw ErrorThrower.x("SqlException", "Table-valued function '{0}' requires a column reference as the first argument.", new Object[0]);
                    }

                    SqlColumn column = CreateAliasedColumn(argument, "__ca__" + index);
                    columns.Add(column);
                }

                select.SetColumns(columns);
                SqlParser result = new SqlParser(select);
                return result;
            }

            /// <summary>
            /// Wraps the argument in a new column of the matching kind under the given alias; a
            /// bare operation expression becomes an operation column and a bare value expression a
            /// constant column. Any other expression type, except a subquery, throws.
            /// </summary>
            private static SqlColumn CreateAliasedColumn(SqlExpression expression, string alias) {
                SqlColumn result;

                if (expression is SqlGeneralColumn) {
                    SqlGeneralColumn general = (SqlGeneralColumn)expression;
                    result = new SqlGeneralColumn(general.GetTable(), general.GetColumnName(), alias);
                } else if (expression is SqlConstantColumn) {
                    SqlConstantColumn constant = (SqlConstantColumn)expression;
                    result = new SqlConstantColumn(alias, (SqlValueExpression)constant.GetExpr());
                } else if (expression is SqlFormulaColumn) {
                    SqlFormulaColumn formula = (SqlFormulaColumn)expression;
                    result = new SqlFormulaColumn(formula.GetColumnName(), alias, formula.GetParameters(), formula.GetOverClause());
                } else if (expression is SqlOperationColumn) {
                    SqlOperationColumn operationColumn = (SqlOperationColumn)expression;
                    result = new SqlOperationColumn(alias, (SqlOperationExpression)operationColumn.GetExpr());
                } else if (expression is SqlOperationExpression) {
                    SqlOperationExpression operation = (SqlOperationExpression)expression;
                    result = new SqlOperationColumn(alias, operation);
                } else if (expression is SqlValueExpression) {
                    SqlValueExpression value = (SqlValueExpression)expression;
                    result = new SqlConstantColumn(alias, value);
                } else {
                    if (!(expression is SqlSubQueryExpression)) {
                        throw new Exception("Invalid expression type");
                    }

                    SqlSubQueryExpression subQuery = (SqlSubQueryExpression)expression;
                    result = new SqlSubQueryColumn(alias, subQuery);
                }

                return result;
            }

            /*
			 * Modifier: removes the cross apply from the table and drops
			 * the columns and conditions that refer to it.
			 */
            private sealed class CrossApplyStripper : SqlModifier
            {
                /// <summary>
                /// The cross apply taken off the table by Visit(SqlTable), used by
                /// GetCrossApplyToRemove when the statement's table no longer has one.
                /// </summary>
                private SqlCrossApply crossApply;

                protected override SqlTable Visit(SqlTable table) {
                    SqlTable result;

                    if (table.HasCrossApply()) {
                        this.crossApply = table.GetCrossApply();
                        // A copy of the table with every part kept except the cross apply, which
                        // is set to null.
                        result = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), (SqlCrossApply)null);
                    } else {
                        result = table;
                    }

                    return result;
                }

                /// <summary>
                /// A condition whose operand is dropped by the stripper is either dropped (null) or
                /// rebuilt from the operands that remain. Unchanged nodes and other node kinds go
                /// to the base visitor.
                /// </summary>
                protected override SqlConditionNode Visit(SqlConditionNode node) {
                    if (node is SqlCondition) {
                        return VisitCondition((SqlCondition)node);
                    }

                    if (node is SqlConditionInSelect) {
                        SqlConditionInSelect inSelect = (SqlConditionInSelect)node;
                        SqlExpression left = Visit(inSelect.GetLeft());

                        if (left == null) {
                            return null;
                        }

                        if (left != inSelect.GetLeft()) {
                            return new SqlConditionInSelect(left, inSelect.GetRightQuery(), inSelect.IsAll(), inSelect.GetOperator());
                        }
                    } else if (node is SqlCriteria) {
                        SqlCriteria criteria = (SqlCriteria)node;
                        SqlExpression left = Visit(criteria.GetLeft());

                        // A criteria with no right side is dropped only when its left operand is
                        // dropped.
                        if (criteria.GetRight() == null) {
                            if (left == null) {
                                return null;
                            }

                            if (left != criteria.GetLeft()) {
                                return new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), (SqlExpression)null, criteria.GetEscape());
                            }
                        } else {
                            SqlExpression right = Visit(criteria.GetRight());
                            SqlExpression escape = Visit(criteria.GetEscape());

                            // A dropped escape alone does not drop the criteria; the criteria is
                            // rebuilt with the null escape.
                            if (left == null || right == null) {
                                return null;
                            }

                            if (left != criteria.GetLeft() || right != criteria.GetRight() || escape != criteria.GetEscape()) {
                                return new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right, escape);
                            }
                        }
                    }

                    return base.Visit(node);
                }

                private SqlConditionNode VisitCondition(SqlCondition condition) {
                    SqlExpression left = Visit(condition.GetLeft());
                    SqlExpression right = Visit(condition.GetRight());
                    SqlConditionNode result;

                    // A condition joined by any operator other than And cannot keep just one side,
                    // so it is dropped whole. For example, with its right side dropped, "a OR b"
                    // vanishes while "a AND b" becomes "a".
                    if ((left == null || right == null) && condition.GetLogicOp() != SqlLogicalOperator.And) {
                        result = null;
                    } else if (left == null) {
                        // Under And, the surviving side replaces the condition when it is itself a
                        // condition node; otherwise nothing is left.
                        if (right is SqlConditionNode) {
                            result = (SqlConditionNode)right;
                        } else {
                            result = null;
                        }
                    } else if (right == null) {
                        if (left is SqlConditionNode) {
                            result = (SqlConditionNode)left;
                        } else {
                            result = null;
                        }
                    } else if (left != condition.GetLeft() || right != condition.GetRight()) {
                        result = new SqlCondition(left, condition.GetLogicOp(), right);
                    } else {
                        result = condition;
                    }

                    return result;
                }

                /**
				 * Returns the visited column, or null if it is an operand
				 * to the cross apply in the FROM clause.
				 */
                protected override SqlColumn Visit(SqlColumn column) {
                    SqlColumn result;

                    if (IsCrossApplyOperand(column)) {
                        result = null;
                    } else {
                        result = column;
                    }

                    return result;
                }

                /**
				 * Determines whether the column is an operand to the cross apply in the FROM clause.
				 */
                private bool IsCrossApplyOperand(SqlColumn column) {
                    if (column is SqlGeneralColumn) {
                        SqlCrossApply applied = this.GetCrossApplyToRemove();

                        if (applied != null) {
                            return applied.DeclaresColumn(column, true);
                        }
                    }

                    return false;
                }

                /**
				 * Returns the cross apply to remove from the query, or null
				 * if there is none.
				 */
                private SqlCrossApply GetCrossApplyToRemove() {
                    SqlCrossApply current = _statement.GetTable().GetCrossApply();
                    SqlCrossApply result = current != null ? current : this.crossApply;
                    return result;
                }
            }
        }
    }
