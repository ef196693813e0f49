/*
 * Moves a HAVING condition out of a SELECT with at most one table. The statement becomes a derived
 * table, and the outer query filters it with the remapped condition as WHERE. BuildHavingCondition
 * and RemapCondition hold the remapping step, which AggregateRewriter also calls with its
 * aggregate map.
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
	internal class DerivedTableRewriter : AggregateRewriter
	{
		public DerivedTableRewriter(QueryTranslator translator) : base (translator)
		{
		}

		/// <summary>
		/// The result of RemapExpression is cast back, so it must still be a condition node.
		/// </summary>
		private static SqlConditionNode RemapCondition(SqlConditionNode condition, TypedHashtable<SqlColumn, SqlColumn> columnMap)
		{
			SqlConditionNode result = (SqlConditionNode) SelectListRewriter.RemapExpression(condition, columnMap);
			return result;
		}

		/// <summary>
		/// Returns null for a null HAVING. Otherwise it collects the condition's columns using the
		/// translator's Having elements, maps them to derived-table columns, and returns the
		/// remapped condition.
		/// </summary>
		public static SqlConditionNode BuildHavingCondition(QueryTranslator translator, SqlConditionNode having, SqlTable table, SqlCollection<SqlColumn> outerColumns, SqlCollection<SqlColumn> innerColumns, TypedHashtable<string, string> aggregateMap, SqlCollection<SqlColumn> extraColumns)
		{
			RecordList<object> havingElements;
			SqlCollection<SqlColumn> havingColumns;
			TypedHashtable<SqlColumn, SqlColumn> columnMap;
			SqlConditionNode remapped, result;
			bool flag = !(having == null);
			if (!flag)
			{
				result = null;
			}
			else
			{
				havingElements = translator.GetElements(OperationRank.Having);
				havingColumns = new SqlCollection<SqlColumn>();
				SelectListRewriter.CollectColumns(having, havingElements, havingColumns, translator, true);
				columnMap = SelectListRewriter.BuildAliasMap(translator, havingColumns, table, outerColumns, innerColumns, aggregateMap, extraColumns);
				remapped = RemapCondition(having, columnMap);
				result = remapped;
			}

			return result;
		}

		protected override SqlQueryStatement BuildStatement(QueryTranslator translator)
		{
			SqlStatement statement = translator.GetStatement();
			SqlCollection<SqlTable> tables;
			SqlSelectStatement inner, outer;
			SqlCollection<SqlColumn> innerColumns, outerColumns;
			SqlColumn column;
			SqlConditionNode having;
			RecordList<object> havingElements;
			SqlCollection<SqlColumn> havingColumns;
			string alias, name;
			SqlTable derivedTable;
			TypedHashtable<SqlColumn, SqlColumn> columnMap;
			SqlConditionNode criteria;
			SqlQueryStatement result;
			bool flag = (statement is SqlSelectStatement);
			if (!flag)
			{
				result = null;
			}
			else
			{
				tables = ((SqlSelectStatement) statement).GetTables();
				// A null table list or more than one table gives null.
				flag = tables != null && !(tables.Size() > 1);
				if (!flag)
				{
					result = null;
				}
				else
				{
					// outer is cloned before inner is trimmed, so it still holds HAVING, ORDER BY,
					// LIMIT and OFFSET.
					inner = (SqlSelectStatement) statement.Clone();
					outer = (SqlSelectStatement) inner.Clone();
					outer.SetCriteria(null);
					outer.SetTable(null);
					outer.SetGroupByClause(new SqlCollection<SqlExpression>(), inner.GetEachGroupBy());
					outer.SetTables(new SqlCollection<SqlTable>());
					// The inner query keeps WHERE and GROUP BY and gives up paging, ordering and
					// HAVING.
					inner.SetLimitExpr(null);
					inner.SetOffsetExpr(null);
					inner.SetOrderBy(new SqlCollection<SqlOrderSpec>());
					inner.SetHavingClause(null);
					innerColumns = inner.GetColumns();
					outerColumns = new SqlCollection<SqlColumn>();
					SqlCollectionEnum<SqlColumn> columnEnumerator = innerColumns.GetEnumerator();
					try
					{
						// Each inner column is passed through by alias, which is used for both
						// arguments. Example: inner columns a AS x and COUNT(*) AS c give outer
						// columns x and c.
						while (columnEnumerator.MoveNext())
						{
							column = columnEnumerator.Current;
							outerColumns.Add(new SqlGeneralColumn(column.GetAlias(), column.GetAlias()));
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

					outer.SetColumns(outerColumns);
					having = outer.GetHavingClause();
					havingElements = translator.GetElements(OperationRank.Having);
					havingColumns = new SqlCollection<SqlColumn>();
					SelectListRewriter.CollectColumns(having, havingElements, havingColumns, translator, true);
					// The derived table reuses the first table's name and alias.
					alias = tables.Get(0).GetAlias();
					name = tables.Get(0).GetName();
					derivedTable = new SqlTable((SqlQueryStatement) inner, name, alias);
					outer.SetTable(derivedTable);
					// No aggregate map is given, so HAVING is remapped without aggregate
					// substitution.
					columnMap = SelectListRewriter.BuildAliasMap(translator, havingColumns, derivedTable, outerColumns, innerColumns, null, new SqlCollection<SqlColumn>());
					inner.SetColumns(innerColumns);
					// The remapped HAVING becomes the outer WHERE and the outer HAVING is cleared,
					// so the filter runs over the grouped rows of the derived table.
					criteria = RemapCondition(having, columnMap);
					outer.SetCriteria(criteria);
					outer.SetHavingClause(null);
					result = outer;
				}
			}

			return result;
		}
	}
}
