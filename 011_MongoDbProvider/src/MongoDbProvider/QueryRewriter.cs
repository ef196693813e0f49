/*
 * Reads the arguments of a cross apply's table-valued function and rewrites a query for the
 * backend. Arguments are positional: 0 is the root expression, 1 the root path (also read as the
 * separator by the delimited functions), 2 the flags, and 1 and 2 must be constants. SimplifyQuery
 * clones the query and strips the cross apply, along with the select columns and conditions that
 * refer to its declared columns. It counts the remaining select columns, then appends one column
 * per cross apply in the chain, aliased __ca__1, __ca__2 and so on, holding that function's first
 * argument.
 */
using System;

using EvdeFen.Sql;

namespace MongoDbProvider
{
		/// <summary>
		/// Cross apply helper class
		/// </summary>
		internal sealed class QueryRewriter
		{
			// 获取根表达式.
			public static SqlExpression GetRootExpression(SqlCrossApply crossApply)
			{
				SqlExpression rootExpression = GetParameter(crossApply, 0);

				return rootExpression;
			}

			// 获取根路径.
			public static String GetRootPath(SqlCrossApply crossApply)
			{
				// A missing second argument gives null; the table functions then fall back to
				// their own default.
				SqlExpression expression = GetParameter(crossApply, 1);
				SqlValue value;
				String rootPath;

				if (expression != (SqlExpression)null)
				{
					// 判断是常量表达式.
					if (!expression.IsEvaluatable())
					{
						// 抛出异常.
						throw TableErrorFactory.E("SqlException", "Argument '{0}' to table-valued function '{1}' must be a constant expression.", new Object[]
						{
						"RootPath",
						GetFunctionName(crossApply)
						});
					}

					value = expression.Evaluate();
					rootPath = value.GetValueAsString("");
				}
				else
				{
					rootPath = null;
				}

				return rootPath;
			}

			// 获取标志.
			public static int GetFlags(SqlCrossApply crossApply)
			{
				SqlExpression expression = GetParameter(crossApply, 2);
				SqlValue value;
				int flags;

				if (expression != (SqlExpression)null)
				{
					// 判断是常量表达式.
					if (!expression.IsEvaluatable())
					{
						// 抛出异常.
						throw TableErrorFactory.E("SqlException", "Argument '{0}' to table-valued function '{1}' must be a constant expression.", new Object[]
						{
						"Flags",
						GetFunctionName(crossApply)
						});
					}

					value = expression.Evaluate();
					flags = value.GetValueAsInt(0);
				}
				else
				{
					// No third argument means flags 0.
					flags = 0;
				}

				return flags;
			}

			// 获取参数.
			public static SqlExpression GetParameter(SqlCrossApply crossApply, int index)
			{
				// 获取表格值函数.
				SqlFormulaColumn function = crossApply.GetTableValuedFunction();
				SqlExpression parameter;

				// An index past the argument count gives null, e.g. index 2 for a function called
				// with two arguments.
				if (function.GetParameters().Size() > index)
				{
					parameter = function.GetParameters().Get(index);
				}
				else
				{
					parameter = null;
				}

				return parameter;
			}

			// 获取函数名称.
			public static String GetFunctionName(SqlCrossApply crossApply)
			{
				// 获取表格值函数.
				SqlFormulaColumn function = crossApply.GetTableValuedFunction();
				// 获取完整名称.
				String name = function.GetFullName();

				return name;
			}

			// 简化交叉引用查询.
			public static SQLQuery SimplifyQuery(SQLQuery query, int[] columnCount)
			{
				// Works on a clone, so the original query, still needed below for its cross apply
				// chain, is left unchanged.
				SqlParser parser = (SqlParser)query.GetQuery().Clone();
				SqlModifier modifier = new CrossApplyRemover();

				modifier.Modify(parser);
				// Counted before the helper columns are added, so the caller can tell the query's
				// own columns from the appended ones; columnCount needs at least one element.
				columnCount[0] = parser.GetSelect().GetColumns().Size();
				// Passes the original because the clone no longer has a cross apply to walk.
				parser = AddCrossApplyColumns(query.GetQuery(), parser);
				SQLQuery simplified = new SQLQuery(parser, query.GetCommandType(), (String)null, query.GetBatchId());

				simplified.SetSettings(query.GetSettings());

				return simplified;
			}

			// 添加交叉应用的根列.
			private static SqlParser AddCrossApplyColumns(SqlParser original, SqlParser simplified)
			{
				// 获取SELECT语句.
				SqlQueryStatement select = simplified.GetSelect();
				// 获取CROSS APPLY子句.
				SqlCrossApply crossApply = original.GetSelect().GetTable().GetCrossApply();
				// 获取列集合.
				SqlCollection<SqlColumn> columns = select.GetColumns();

				// Walks the chain of cross applies, each reached from the previous one; index
				// counts from 1, so two cross applies give __ca__1 and __ca__2.
				for (int index = 0; crossApply != (SqlCrossApply)null; crossApply = crossApply.GetCrossApply())
				{
					index++;
					SqlExpression rootExpression = GetRootExpression(crossApply);

					// A function called without arguments has no root expression and fails here.
					if (rootExpression == (SqlExpression)null)
					{
						// 抛出异常.
						throw TableErrorFactory.E("SqlException", "Table-valued function '{0}' requires a column reference as the first argument.", new Object[0]);
					}

					SqlColumn column = CreateAliasedColumn(rootExpression, "__ca__" + index);

					// 添加列.
					columns.Add(column);
				}

				select.SetColumns(columns);
				SqlParser result = new SqlParser((SqlStatement)(object)select);

				return result;
			}

			// 创建带别名的列.
			private static SqlColumn CreateAliasedColumn(SqlExpression expression, String alias)
			{
				// Rebuilds each supported expression kind as a select column carrying the alias. A
				// bare operation expression is wrapped as an operation column and a bare value as
				// a constant column; any other kind throws.
				if (expression is SqlGeneralColumn)
				{
					SqlGeneralColumn generalColumn = (SqlGeneralColumn)expression;

					return new SqlGeneralColumn(generalColumn.GetTable(), generalColumn.GetColumnName(), alias);
				}
				else if (expression is SqlConstantColumn)
				{
					SqlConstantColumn constantColumn = (SqlConstantColumn)expression;

					return new SqlConstantColumn(alias, (SqlValueExpression)constantColumn.GetExpr());
				}
				else if (expression is SqlFormulaColumn)
				{
					SqlFormulaColumn formulaColumn = (SqlFormulaColumn)expression;

					return new SqlFormulaColumn(formulaColumn.GetColumnName(), alias, formulaColumn.GetParameters(), formulaColumn.GetOverClause());
				}
				else if (expression is SqlOperationColumn)
				{
					SqlOperationColumn operationColumn = (SqlOperationColumn)expression;

					return new SqlOperationColumn(alias, (SqlOperationExpression)operationColumn.GetExpr());
				}
				else if (expression is SqlOperationExpression)
				{
					SqlOperationExpression operationExpression = (SqlOperationExpression)expression;

					return new SqlOperationColumn(alias, operationExpression);
				}
				else if (expression is SqlValueExpression)
				{
					SqlValueExpression valueExpression = (SqlValueExpression)expression;

					return new SqlConstantColumn(alias, valueExpression);
				}
				else if (expression is SqlSubQueryExpression)
				{
					SqlSubQueryExpression subQuery = (SqlSubQueryExpression)expression;

					return new SqlSubQueryColumn(alias, subQuery);
				}
				else
				{
					// 抛出异常.
					throw MessageFormatter.n("simplifyCrossApplyQuery", "Invalid expression type", new Object[0]);
				}
			}

			// 移除交叉应用及其列.
			private sealed class CrossApplyRemover : SqlModifier
			{
				/// <summary>
				/// Kept once the table is rebuilt without its cross apply, so later column checks
				/// can still find the columns it declared.
				/// </summary>
				private SqlCrossApply removedCrossApply;

				protected override SqlTable Visit(SqlTable table)
				{
					if (table.HasCrossApply())
					{
						removedCrossApply = table.GetCrossApply();

						return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), (SqlCrossApply)null);
					}

					return table;
				}

				/// <summary>
				/// Returning null removes the node from the condition tree.
				/// </summary>
				protected override SqlConditionNode Visit(SqlConditionNode node)
				{
					if (node is SqlCondition)
					{
						return VisitCondition((SqlCondition)node);
					}

					if (node is SqlConditionInSelect)
					{
						SqlConditionInSelect inSelect = (SqlConditionInSelect)node;
						SqlExpression left = Visit(inSelect.GetLeft());

						// An IN condition whose left side refers to a cross-apply column is
						// dropped whole.
						if (left == null)
						{
							return null;
						}

						if ((object)left != (object)inSelect.GetLeft())
						{
							return new SqlConditionInSelect(left, inSelect.GetRightQuery(), inSelect.IsAll(), inSelect.GetOperator());
						}
					}
					else if (node is SqlCriteria)
					{
						SqlCriteria criteria = (SqlCriteria)node;
						SqlExpression left = Visit(criteria.GetLeft());

						// A one-sided criterion is dropped when its left side is removed, and
						// rebuilt when the left side changed.
						if (criteria.GetRight() == null)
						{
							if (left == null)
							{
								return null;
							}

							if ((object)left != (object)criteria.GetLeft())
							{
								return new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), (SqlExpression)null, criteria.GetEscape());
							}
						}
						else
						{
							SqlExpression right = Visit(criteria.GetRight());
							SqlExpression escape = Visit(criteria.GetEscape());

							// Removing either side drops the whole criterion; a changed escape
							// alone only causes a rebuild.
							if (left == null || right == null)
							{
								return null;
							}

							if ((object)left != (object)criteria.GetLeft() || (object)right != (object)criteria.GetRight() || (object)escape != (object)criteria.GetEscape())
							{
								return new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right, escape);
							}
						}
					}

					return base.Visit(node);
				}

				private SqlConditionNode VisitCondition(SqlCondition condition)
				{
					SqlExpression left = Visit(condition.GetLeft());
					SqlExpression right = Visit(condition.GetRight());

					// With And, the surviving side stands in for the condition; with any other
					// operator, losing either side drops it. So a = 1 AND c.x = 2 becomes a = 1,
					// while a = 1 OR c.x = 2 is removed, where c.x is a cross-apply column.
					if (!(left != null && right != null || condition.GetLogicOp() == SqlLogicalOperator.And))
					{
						return null;
					}

					if (left == null)
					{
						return right as SqlConditionNode;
					}

					if (right == null)
					{
						return left as SqlConditionNode;
					}

					// Unchanged sides keep the original instance.
					if ((object)left == (object)condition.GetLeft() && (object)right == (object)condition.GetRight())
					{
						return condition;
					}

					return new SqlCondition(left, condition.GetLogicOp(), right);
				}

				protected override SqlColumn Visit(SqlColumn column)
				{
					if (IsCrossApplyColumn(column))
					{
						return null;
					}

					return column;
				}

				private bool IsCrossApplyColumn(SqlColumn column)
				{
					// Only general column references are checked against the cross apply's
					// declared columns.
					if (column is SqlGeneralColumn)
					{
						SqlCrossApply crossApply = GetCrossApply();

						if (crossApply != null)
						{
							return crossApply.DeclaresColumn(column, true);
						}
					}

					return false;
				}

				private SqlCrossApply GetCrossApply()
				{
					// Prefers the statement's current cross apply and falls back to the one
					// already removed.
					SqlCrossApply crossApply = _statement.GetTable().GetCrossApply();

					return crossApply != null ? crossApply : removedCrossApply;
				}
			}
		}


}
