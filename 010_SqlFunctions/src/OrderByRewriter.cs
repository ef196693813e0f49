/*
 * Moves the ORDER BY of a single-table SELECT into an outer query over a derived table holding the
 * rest of the statement. BuildStatement splits the statement and expands the select list, then
 * BuildOrderSpecs remaps each sort expression against the derived table. AggregateRewriter reuses
 * BuildOrderSpecs with its aggregate map.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class OrderByRewriter : DerivedTableRewriter
	{
		public OrderByRewriter(QueryTranslator translator) : base (translator)
		{
		}

		public override bool CanCache()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Returns an empty collection for a null or empty orderBy. Otherwise it remaps each sort
		/// expression into a new spec that keeps the direction and both nulls flags, then clears
		/// the input collection.
		/// </summary>
		public static SqlCollection<SqlOrderSpec> BuildOrderSpecs(QueryTranslator translator, SqlCollection<SqlOrderSpec> orderBy, SqlTable table, SqlCollection<SqlColumn> outerColumns, SqlCollection<SqlColumn> innerColumns, TypedHashtable<string, string> aggregateMap, SqlCollection<SqlColumn> extraColumns)
		{
			SqlCollection<SqlOrderSpec> newOrderBy = new SqlCollection<SqlOrderSpec>();
			RecordList<object> orderElements;
			SqlCollection<SqlColumn> orderColumns;
			SqlOrderSpec spec;
			TypedHashtable<SqlColumn, SqlColumn> columnMap;
			SqlExpression expression;
			SqlOrderSpec newSpec;
			SqlCollection<SqlOrderSpec> result;
			bool flag = orderBy != null && orderBy.Size() != 0;
			if (!flag)
			{
				result = newOrderBy;
			}
			else
			{
				orderElements = translator.GetElements(OperationRank.OrderBy);
				// The columns of every spec go into one list, so a single alias map is built
				// before any expression is remapped.
				orderColumns = new SqlCollection<SqlColumn>();
				SqlCollectionEnum<SqlOrderSpec> specEnumerator = orderBy.GetEnumerator();
				try
				{
					while (specEnumerator.MoveNext())
					{
						spec = specEnumerator.Current;
						SelectListRewriter.CollectColumns(spec.GetExpr(), orderElements, orderColumns, translator, true);
					}
				}
				finally
				{
					flag = specEnumerator == null;
					if (!flag)
					{
						((System.IDisposable) specEnumerator).Dispose();
					}
				}

				columnMap = SelectListRewriter.BuildAliasMap(translator, orderColumns, table, outerColumns, innerColumns, aggregateMap, extraColumns);
				specEnumerator = orderBy.GetEnumerator();
				try
				{
					while (specEnumerator.MoveNext())
					{
						spec = specEnumerator.Current;
						expression = SelectListRewriter.RemapExpression(spec.GetExpr(), columnMap);
						newSpec = new SqlOrderSpec(expression, spec.GetOrder(), spec.IsNullsFirst(), spec.HasNulls());
						newOrderBy.Add(newSpec);
					}
				}
				finally
				{
					flag = specEnumerator == null;
					if (!flag)
					{
						((System.IDisposable) specEnumerator).Dispose();
					}
				}

				orderBy.Clear();
				result = newOrderBy;
			}

			return result;
		}

		protected override SqlQueryStatement BuildStatement(QueryTranslator translator)
		{
			SqlStatement statement = translator.GetStatement();
			SqlCollection<SqlTable> tables;
			SqlTable firstTable;
			ColumnSelectStatement outer, inner;
			string tableName, alias;
			SqlTable derivedTable;
			SqlCollection<SqlColumn> sourceColumns, outerColumns, innerColumns;
			SqlCollection<SqlOrderSpec> orderBy;
			SqlQueryStatement result;
			bool flag = (statement is SqlSelectStatement);
			if (!flag)
			{
				result = null;
			}
			else
			{
				tables = ((SqlSelectStatement) statement).GetTables();
				firstTable = tables.Size() > 0 ? tables.Get(0) : null;
				// Zero tables, several tables, or a join on the first table gives null.
				flag = tables.Size() <= 1 && firstTable != null && !firstTable.HasJoin();
				if (!flag)
				{
					result = null;
				}
				else
				{
					// The inner copy keeps WHERE, GROUP BY and HAVING and drops paging. The outer
					// copy drops WHERE, HAVING and GROUP BY but keeps LIMIT and OFFSET to apply
					// after the ordering.
					outer = new ColumnSelectStatement((SqlSelectStatement) statement);
					inner = new ColumnSelectStatement((SqlSelectStatement) statement);
					inner.SetLimitExpr((SqlValueExpression) (null));
					inner.SetOffsetExpr((SqlValueExpression) (null));
					outer.SetCriteria((SqlConditionNode) (null));
					outer.SetHavingClause((SqlConditionNode) (null));
					outer.SetGroupByClause(new SqlCollection<SqlExpression>(), inner.GetEachGroupBy());
					tableName = statement.GetTableName();
					alias = QueryStage.MakeUnique("mq1234567890");
					derivedTable = new SqlTable(inner, tableName, alias);
					outer.SetTable(derivedTable);
					// The original select list is read before the inner list is replaced with an
					// empty collection for ExpandSelectColumns to fill.
					sourceColumns = inner.GetColumns();
					outerColumns = new SqlCollection<SqlColumn>();
					outer.SetColumns(outerColumns);
					innerColumns = new SqlCollection<SqlColumn>();
					inner.SetColumns(innerColumns);
					// No aggregate map is passed because nothing is regrouped; a false result
					// gives null.
					flag = SelectListRewriter.ExpandSelectColumns(translator, sourceColumns, derivedTable, outerColumns, innerColumns, null, outer.GetColumns());
					if (!flag)
					{
						result = null;
					}
					else
					{
						// BuildOrderSpecs clears the collection returned by inner.GetOrderBy, and
						// the remapped specs go to the outer query.
						orderBy = BuildOrderSpecs(translator, inner.GetOrderBy(), derivedTable, outerColumns, innerColumns, null, outer.GetColumns());
						outer.SetOrderBy(orderBy);
						result = outer;
					}
				}
			}

			return result;
		}
	}
}
