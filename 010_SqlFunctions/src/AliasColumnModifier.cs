/*
 * Rewrites column references in a parsed SELECT so they point at what its select list defines. The
 * constructor snapshots the statement's select columns into a plain list (general and constant)
 * and a formula list, and the Visit overrides of SqlModifier use that snapshot. In the select
 * list, a general column is resolved against the plain columns. In ORDER BY, GROUP BY and HAVING,
 * a name equal to a formula's alias is replaced by that formula; otherwise the name is resolved
 * and its alias dropped.
 */
using System.Runtime.CompilerServices;
using EvdeFen.Sql;
using EvdeFen;

namespace SqlFunctions
{
	internal class AliasColumnModifier : SqlModifier
	{
		/// <summary>
		/// When true, ShouldResolve returns false and resolution against plain columns is skipped,
		/// but the formula-alias substitution in ORDER BY, GROUP BY and HAVING still happens.
		/// </summary>
		private readonly bool sourceResolvesAliases;

		private SqlCollection<SqlColumn> plainColumns;

		private SqlCollection<SqlFormulaColumn> formulaColumns;

		private SqlParser parser;

		public AliasColumnModifier(SqlParser parser, bool sourceResolvesAliases)
		{
			this.sourceResolvesAliases = sourceResolvesAliases;
			this.parser = parser;
			CollectColumns();
		}

		/// <summary>
		/// Runs only from the constructor, so columns added to the statement later are not seen.
		/// Column kinds other than general, formula and constant are left out of both lists.
		/// </summary>
		private void CollectColumns()
		{
			plainColumns = new SqlCollection<SqlColumn>();
			formulaColumns = new SqlCollection<SqlFormulaColumn>();
			foreach (SqlColumn item in parser.GetStatement().GetColumns())
			{
				if (item is SqlGeneralColumn)
				{
					plainColumns.Add(item);
				}
				else if (item is SqlFormulaColumn)
				{
					formulaColumns.Add((SqlFormulaColumn)item);
				}
				else if (item is SqlConstantColumn)
				{
					plainColumns.Add(item);
				}
			}
		}

		private bool ShouldResolve()
		{
			return !sourceResolvesAliases;
		}

		protected override SqlColumn Visit(SqlColumn column)
		{
			if (!(_statuses.U() || _statuses.F().Clause == CLAUSE_TYPE.NONE))
			{
				return column;
			}
			if (column is SqlGeneralColumn)
			{
				if (_clause == CLAUSE_TYPE.COLUMNS)
				{
					if (ShouldResolve())
					{
						column = Normalizer.ResolveColumn(column, plainColumns);
					}
				}
				else if (_clause == CLAUSE_TYPE.ORDERBY || _clause == CLAUSE_TYPE.GROUPBY || _clause == CLAUSE_TYPE.HAVING)
				{
					bool flag = false;
					SqlFormulaColumn match = null;
					if (column is SqlGeneralColumn)
					{
						// Scans formulas in select-list order and keeps the first aliased one for
						// which StringUtil.sx(alias, this column's name) holds.
						using (SqlCollectionEnum<SqlFormulaColumn> sqlCollectionEnum = formulaColumns.GetEnumerator())
						{
							while (sqlCollectionEnum.MoveNext())
							{
								SqlFormulaColumn current = sqlCollectionEnum.Current;
								if (current.HasAlias() && StringUtil.sx(current.GetAlias(), column.GetColumnName()))
								{
									flag = true;
									match = current;
									break;
								}
							}
						}
					}
					if (flag)
					{
						// The replacement is built only from the formula's name, parameters and
						// OVER clause, so it carries no alias. For example, with SELECT f(x) AS v
						// ... ORDER BY v, the ORDER BY item becomes f(x).
						column = new SqlFormulaColumn(match.GetColumnName(), match.GetParameters(), match.GetOverClause());
					}
					else if (ShouldResolve())
					{
						column = Normalizer.ResolveColumn(column, plainColumns);
						// Resolution may carry over a select-list alias, which is removed here so
						// the clause refers to the column itself.
						if (column.HasAlias())
						{
							column = StripAlias(column);
						}
					}
				}
			}
			return column;
		}

		protected override SqlOrderSpec Visit(SqlOrderSpec orderSpec)
		{
			if (_clause == CLAUSE_TYPE.ORDERBY && orderSpec.GetExpr() is SqlColumn)
			{
				SqlColumn sqlColumn = (SqlColumn)orderSpec.GetExpr();
				SqlColumn visited = Visit((SqlColumn)orderSpec.GetExpr());
				// This is a reference comparison. A new spec is built only when the column visitor
				// returned a different object, and it keeps the sort direction and nulls settings.
				if (sqlColumn != visited)
				{
					orderSpec = new SqlOrderSpec(visited, orderSpec.GetOrder(), orderSpec.IsNullsFirst(), orderSpec.HasNulls());
				}
			}
			return orderSpec;
		}

		/// <summary>
		/// Returns the original collection instance when no element changed, so callers can detect
		/// a change by identity. Otherwise it returns the rebuilt list in the same order. A null
		/// order spec from the visitor is dropped but still counts as a change.
		/// </summary>
		protected override SqlCollection<S> Visit<S>(SqlCollection<S> items)
		{
			SqlCollection<S> visitedItems = new SqlCollection<S>();
			bool flag = false;
			foreach (S current in items)
			{
				if (!((object)current is SqlColumn))
				{
					if ((object)current is SqlOrderSpec)
					{
						SqlOrderSpec visitedSpec = Visit((SqlOrderSpec)(object)current);
						if (visitedSpec != (SqlOrderSpec)(object)current)
						{
							if (visitedSpec != null)
							{
								visitedItems.Add((S)(object)visitedSpec);
							}
							flag = true;
						}
						else
						{
							visitedItems.Add(current);
						}
					}
					else
					{
						visitedItems.Add(current);
					}
					continue;
				}
				SqlColumn visitedColumn = Visit((SqlColumn)(object)current);
				if (visitedColumn != (SqlColumn)(object)current)
				{
					flag = true;
				}
				visitedItems.Add((S)(object)visitedColumn);
			}
			if (flag)
			{
				return visitedItems;
			}
			return items;
		}

		/// <summary>
		/// Copies general and constant columns without their alias. Other kinds, and columns
		/// without an alias, come back as the same instance.
		/// </summary>
		private static SqlColumn StripAlias(SqlColumn column)
		{
			SqlColumn result = column;
			if (column.HasAlias())
			{
				if (column is SqlGeneralColumn)
				{
					SqlGeneralColumn generalColumn = (SqlGeneralColumn)column;
					result = new SqlGeneralColumn(generalColumn.GetTable(), generalColumn.GetColumnName(), generalColumn.GetValueExpr());
				}
				else if (column is SqlConstantColumn)
				{
					SqlConstantColumn constantColumn = (SqlConstantColumn)column;
					result = new SqlConstantColumn((SqlValueExpression)constantColumn.GetExpr());
				}
			}
			return result;
		}
	}
}
