/*
 * Rewrites a single-table grouped SELECT into an outer query over a derived table built from it,
 * re-applying aggregates in the outer query through a fixed function map. BuildStatement accepts a
 * plain SqlSelectStatement only when every Grouping element the translator reports is NullMarker,
 * and otherwise defers to the base class or returns null. BuildGroupedStatement does the split:
 * the inner copy keeps WHERE and GROUP BY, and the outer copy keeps LIMIT and OFFSET and receives
 * the remapped select list, ORDER BY, GROUP BY and HAVING. When the original has HAVING or ORDER
 * BY, a second, non-aggregating pass wraps the first result, and the final select list is trimmed
 * to prefixed aliases.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class AggregateRewriter : ExtendedJoinRewriter
	{
		/// <summary>
		/// Maps each inner aggregate to the function the outer query applies: COUNT maps to SUM,
		/// and SUM, MIN and MAX map to themselves. It is passed to the select-list, ORDER BY and
		/// HAVING helpers only in the aggregating pass; the other pass passes null.
		/// </summary>
		private static TypedHashtable<string, string> reaggregateFunctions;

		static AggregateRewriter()
		{			
			reaggregateFunctions = new TypedHashtable<string, string>();
			reaggregateFunctions.Put("COUNT", "SUM");
			reaggregateFunctions.Put("SUM", "SUM");
			reaggregateFunctions.Put("MIN", "MIN");
			reaggregateFunctions.Put("MAX", "MAX");
		}

		public AggregateRewriter(QueryTranslator translator) : base (translator)
		{
		}

		public override bool CanCache()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Returns null when the select list cannot be expanded. With useAggregates true the outer
		/// query regroups and takes HAVING as HAVING; with it false the outer query has no GROUP BY
		/// and takes the remapped HAVING as its WHERE criteria.
		/// </summary>
		private ColumnSelectStatement BuildGroupedStatement(QueryTranslator translator, SqlSelectStatement statement, bool useAggregates)
		{
			SqlConditionNode having = statement.GetHavingClause();
			ColumnSelectStatement outer = new ColumnSelectStatement(statement);
			ColumnSelectStatement inner = new ColumnSelectStatement(statement);
			// LIMIT, OFFSET and HAVING are removed from the inner query because they must apply to
			// the grouped rows.
			inner.SetLimitExpr((SqlValueExpression) (null));
			inner.SetOffsetExpr((SqlValueExpression) (null));
			inner.SetHavingClause((SqlConditionNode) (null));
			outer.SetCriteria((SqlConditionNode) (null));
			outer.SetHavingClause((SqlConditionNode) (null));
			string tableName = statement.GetTableName();
			string alias = QueryStage.MakeUnique("mq1234567890");
			SqlTable derivedTable = new SqlTable(inner, tableName, alias);
			outer.SetTable(derivedTable);
			// The original select list is read before SetColumns below replaces the inner list
			// with an empty one for ExpandSelectColumns to fill.
			SqlCollection<SqlColumn> sourceColumns = inner.GetColumns();
			SqlCollection<SqlColumn> outerColumns = new SqlCollection<SqlColumn>();
			outer.SetColumns(outerColumns);
			SqlCollection<SqlColumn> innerColumns = new SqlCollection<SqlColumn>();
			inner.SetColumns(innerColumns);
			SqlCollection<SqlOrderSpec> orderBy;
			SqlCollection<SqlExpression> groupBy, newGroupBy;
			SqlExpression groupExpression;
			bool aliasFound, wildcardFound;
			SqlColumn groupColumn, innerColumn;
			SqlConditionNode condition;
			ColumnSelectStatement result;
			bool flag = SelectListRewriter.ExpandSelectColumns(translator, sourceColumns, derivedTable, outerColumns, innerColumns, useAggregates ? reaggregateFunctions : null, outer.GetColumns());
			if (!flag)
			{
				result = null;
			}
			else
			{
				// BuildOrderSpecs remaps the ORDER BY against the derived table for the outer
				// query and clears the collection it was given.
				orderBy = OrderByRewriter.BuildOrderSpecs(translator, inner.GetOrderBy(), derivedTable, outerColumns, innerColumns, useAggregates ? reaggregateFunctions : null, outer.GetColumns());
				outer.SetOrderBy(orderBy);
				flag = !useAggregates;
				if (!flag)
				{
					// Non-column grouping expressions are kept as they are; each plain column is
					// checked against the inner select list.
					groupBy = inner.GetGroupBy();
					newGroupBy = new SqlCollection<SqlExpression>();
					SqlCollectionEnum<SqlExpression> groupEnumerator = groupBy.GetEnumerator();
					try
					{
						while (groupEnumerator.MoveNext())
						{
							groupExpression = groupEnumerator.Current;
							flag = groupExpression is SqlColumn;
							if (!flag)
							{
								newGroupBy.Add(groupExpression);
							}
							else
							{
								aliasFound = false;
								wildcardFound = false;
								groupColumn = (SqlColumn) groupExpression;
								SqlCollectionEnum<SqlColumn> columnEnumerator = innerColumns.GetEnumerator();
								try
								{
									// Both flags stay set once set. aliasFound means some inner
									// column's alias equals the grouping column's name, ignoring
									// case; wildcardFound means some inner column is named *.
									while (columnEnumerator.MoveNext())
									{
										innerColumn = columnEnumerator.Current;
										flag = aliasFound || !TextUtil.EqualsIgnoreCase(innerColumn.GetAlias(), groupColumn.GetColumnName());
										if (!flag)
										{
											aliasFound = true;
										}

										flag = wildcardFound || !TextUtil.EqualsIgnoreCase(innerColumn.GetColumnName(), "*");
										if (!flag)
										{
											wildcardFound = true;
										}
									}
								}
								finally
								{
									flag = columnEnumerator != null;
									if (flag)
									{
										((System.IDisposable) columnEnumerator).Dispose();
									}
								}

								// Example: GROUP BY region with inner columns [SUM(amount) AS
								// total] finds neither, so a clone of region joins the inner
								// select list and the outer query groups by a general column built
								// from region's alias. An inner column aliased region reuses the
								// original column instead; a * column skips the clone but still
								// uses the alias-based column.
								flag = aliasFound;
								if (!flag)
								{
									flag = wildcardFound;
									if (!flag)
									{
										innerColumns.Add((SqlColumn) groupColumn.Clone());
									}

									newGroupBy.Add((SqlExpression) new SqlGeneralColumn(groupColumn.GetAlias()));
								}
								else
								{
									newGroupBy.Add((SqlExpression) groupColumn);
								}
							}
						}
					}
					finally
					{
						flag = groupEnumerator == null;
						if (!flag)
						{
							((System.IDisposable) groupEnumerator).Dispose();
						}
					}

					outer.SetGroupByClause(newGroupBy, inner.GetEachGroupBy());
				}
				else
				{
					outer.SetGroupByClause(new SqlCollection<SqlExpression>(), false);
				}

				flag = !(having == null);
				if (!flag)
				{
					result = outer;
				}
				else
				{
					// Outside the aggregating pass the outer query has no groups, so the remapped
					// condition becomes ordinary WHERE criteria.
					condition = DerivedTableRewriter.BuildHavingCondition(translator, having, derivedTable, outerColumns, innerColumns, useAggregates ? reaggregateFunctions : null, outer.GetColumns());
					flag = !useAggregates;
					if (!flag)
					{
						outer.SetHavingClause(condition);
					}
					else
					{
						outer.SetCriteria(condition);
					}

					result = outer;
				}
			}

			return result;
		}

		/// <summary>
		/// Only a SqlSelectStatement that is not a ColumnSelectStatement is rewritten; anything
		/// else gives null.
		/// </summary>
		protected override SqlQueryStatement BuildStatement(QueryTranslator translator)
		{
			SqlStatement statement = translator.GetStatement();
			RecordList<object> elements;
			object element;
			SqlCollection<SqlTable> tables;
			SqlTable firstTable;
			ColumnSelectStatement grouped;
			SqlCollection<SqlColumn> keptColumns;
			SqlColumn column;
			SqlQueryStatement result;
			bool flag = (statement is SqlSelectStatement);
			if (!flag)
			{
				result = null;
			}
			else
			{
				flag = !(statement is ColumnSelectStatement);
				if (!flag)
				{
					result = null;
				}
				else
				{
					// An empty or null Grouping list, or any element other than NullMarker, hands
					// the statement to the base class's BuildStatement.
					elements = translator.GetElements(OperationRank.Grouping);
					flag = elements != null && elements.CountItems() != 0;
					if (!flag)
					{
						result = base.BuildStatement(translator);
					}
					else
					{
						ItemEnumerator<object> elementEnumerator = elements.CreateEnumerator();
						try
						{
							while (elementEnumerator.MoveNext())
							{
								element = elementEnumerator.get_Current();
								flag = element == SqlCapabilityEvaluator2.NullMarker;
								if (!flag)
								{
									return base.BuildStatement(translator);
								}
							}
						}
						finally
						{
							flag = elementEnumerator == null;
							if (!flag)
							{
								((System.IDisposable) elementEnumerator).Dispose();
							}
						}

						tables = ((SqlSelectStatement) statement).GetTables();
						firstTable = tables.Size() > 0 ? tables.Get(0) : null;
						// Zero tables, more than one table, or a join on the first table gives
						// null.
						flag = tables.Size() <= 1 && firstTable != null && !firstTable.HasJoin();
						if (!flag)
						{
							result = null;
						}
						else
						{
							grouped = BuildGroupedStatement(translator, (SqlSelectStatement) statement, true);
							flag = !(grouped == null);
							if (!flag)
							{
								result = null;
							}
							else
							{
								// The second pass wraps the first result again, so its HAVING
								// becomes WHERE criteria of a new outer query.
								flag = ((SqlSelectStatement) statement).GetHavingClause() == null && !(((SqlSelectStatement) statement).GetOrderBy().Size() > 0);
								if (!flag)
								{
									grouped = BuildGroupedStatement(translator, grouped, false);
									flag = !(grouped == null);
									if (!flag)
									{
										return null;
									}
								}

								// Keeps only columns whose alias is non-null and starts with the
								// fixed prefix. The kept list is filled before Clear, so the
								// collection is not changed during enumeration.
								keptColumns = new SqlCollection<SqlColumn>();
								SqlCollectionEnum<SqlColumn> columnEnumerator = grouped.GetColumns().GetEnumerator();
								try
								{
									while (columnEnumerator.MoveNext())
									{
										column = columnEnumerator.Current;
										flag = column.GetAlias() == null || !column.GetAlias().StartsWith("HPC0123456789");
										if (!flag)
										{
											keptColumns.Add(column);
										}
									}
								}
								finally
								{
									flag = columnEnumerator == null;
									if (!flag)
									{
										((System.IDisposable) columnEnumerator).Dispose();
									}
								}

								grouped.GetColumns().Clear();
								grouped.GetColumns().AddAll(keptColumns);
								result = grouped;
							}
						}
					}
				}
			}

			return result;
		}
	}
}
