/*
 * Rewrites a parsed SQL query tree in place through three passes. KeyColumnSimplifier reads table
 * key metadata and drops DISTINCT or GROUP BY when the selected or grouped columns cover every key
 * column of a single base table. AliasClauseRewriter rewrites GROUP BY or ORDER BY items through
 * the select list's aliased columns. RightJoinRewriter flattens join chains and turns each RIGHT
 * JOIN into a LEFT JOIN with its sides swapped. Both rewriters recurse into UNION branches and run
 * a NestedQueryVisitor before changing the statement itself.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class KeyColumnSimplifier : ISqlQueryVisitor
    {
        public KeyColumnSimplifier(IDataMetadata a)
        {
            metadata = a;
        }

		/// <summary>
		/// Walks a FROM source. Nested query tables get a fresh simplifier with the same metadata,
		/// and any exception from it is swallowed, so one failing subquery leaves the outer
		/// statement untouched. Nested joins and the join chain are then visited in turn.
		/// </summary>
		public void Visit(SqlTable a)
		{
			if (a.IsNestedQueryTable())
			{
				SqlQueryStatement query = a.GetQuery();
				try
				{
					query.Accept(new KeyColumnSimplifier(this.metadata));
				}
				catch (Exception)
				{
				}
			}
			if (a.IsNestedJoinTable())
			{
				SqlTable nestedJoin = a.GetNestedJoin();
				this.Visit(nestedJoin);
			}
			if (a.HasJoin())
			{
				SqlJoin join = a.GetJoin();
				this.Visit(join.GetTable());
			}
		}

        public void Visit(SqlStatement a)
		{
			if (a is SqlSelectStatement)
			{
				SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)a;
				// Returns unless the select is DISTINCT or has a GROUP BY. The ColumnPredicates
				// test on the column list also ends the visit when it holds.
				if (!(sqlSelectStatement.IsDistinct() || 0 != sqlSelectStatement.GetGroupBy().Size()) || ColumnPredicates.G(sqlSelectStatement.GetColumns()))
				{
					return;
				}
				SqlTable table = a.GetTable();
				// Key metadata exists only for a base table. A subquery, join or function source
				// keeps its DISTINCT and GROUP BY, as does a table joined to any other table.
				if (!table.IsSourceTable() || table.HasJoin() || sqlSelectStatement.GetTables().Size() > 1)
				{
					return;
				}
				// Starts empty so that a failed metadata lookup yields no key columns; the "> 0"
				// tests below then keep DISTINCT and GROUP BY unchanged.
				ColumnInfo[] array = new ColumnInfo[0];
				try
				{
					array = this.metadata.GetTableMetadata(table.GetCatalog(), table.GetSchema(), table.GetName());
				}
				catch (Exception)
				{
				}
				RecordList<ColumnInfo> keyColumns = new RecordList<ColumnInfo>();
				ColumnInfo[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					ColumnInfo columnInfo = array2[i];
					if (columnInfo.GetIsKey())
					{
						keyColumns.Add(columnInfo);
					}
				}
				// The comparator reports 0 only for select columns whose name matches one of the
				// key columns gathered here.
				ISqlElementComparable<SqlColumn> comparator = new KeyColumnComparer<SqlColumn>(keyColumns);
				SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
				SqlUtilities.FetchElement<SqlColumn>(a.GetColumns(), sqlCollection, comparator);
				// Drops DISTINCT when the number of key-matching select columns equals the number
				// of key columns. For example, with keys id and code, SELECT DISTINCT id, code,
				// name matches 2 of 2 and DISTINCT is dropped, while SELECT DISTINCT id, name
				// matches 1 of 2 and keeps it.
				if (sqlCollection.Size() == keyColumns.CountItems() && keyColumns.CountItems() > 0)
				{
					sqlSelectStatement.SetDistinct(false);
				}
				// With DISTINCT still set, each GROUP BY item is counted. Non-column expressions
				// always count. A column counts only if some select column's alias passes
				// StringUtil.sx against its alias, and the first column without such a match stops
				// the scan.
				if (sqlSelectStatement.IsDistinct() && sqlSelectStatement.GetGroupBy().Size() > 0)
				{
					int num = 0;
					using (SqlCollectionEnum<SqlExpression> enumerator = sqlSelectStatement.GetGroupBy().GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							SqlExpression sqlExpression = enumerator.Current;
							if (!(sqlExpression is SqlColumn))
							{
								num++;
							}
							else
							{
								bool flag = false;
								SqlColumn sqlColumn = (SqlColumn)sqlExpression;
								using (SqlCollectionEnum<SqlColumn> enumerator2 = sqlSelectStatement.GetColumns().GetEnumerator())
								{
									while (enumerator2.MoveNext())
									{
										SqlColumn sqlColumn2 = enumerator2.Current;
										if (StringUtil.sx(sqlColumn.GetAlias(), sqlColumn2.GetAlias()))
										{
											flag = true;
											break;
										}
									}
								}
								if (!flag)
								{
									break;
								}
								num++;
							}
						}
					}
					// For example, GROUP BY a, b with SELECT DISTINCT a, b counts 2 of 2, and
					// DISTINCT is dropped. GROUP BY a, c where c is not selected stops at c with 1
					// of 2, so DISTINCT stays.
					if (num == sqlSelectStatement.GetGroupBy().Size())
					{
						sqlSelectStatement.SetDistinct(false);
					}
				}
				// Collects the general-column GROUP BY items, each replaced by the select-list
				// general column with a matching alias when one exists. Wildcards are skipped, and
				// non-general expressions are left out of the list.
				SqlCollection<SqlColumn> sqlCollection2 = new SqlCollection<SqlColumn>();
				for (int j = 0; j < sqlSelectStatement.GetGroupBy().Size(); j++)
				{
					SqlExpression sqlExpression2 = sqlSelectStatement.GetGroupBy().Get(j);
					if (sqlExpression2 is SqlGeneralColumn)
					{
						SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)sqlExpression2;
						using (SqlCollectionEnum<SqlColumn> enumerator3 = a.GetColumns().GetEnumerator())
						{
							while (enumerator3.MoveNext())
							{
								SqlColumn sqlColumn3 = enumerator3.Current;
								if (sqlColumn3 is SqlWildcardColumn)
								{
									continue;
								}
								if (sqlColumn3 is SqlGeneralColumn && StringUtil.sx(sqlColumn3.GetAlias(), sqlGeneralColumn.GetAlias()))
								{
									sqlGeneralColumn = (SqlGeneralColumn)sqlColumn3;
									break;
								}
							}
						}
						sqlCollection2.Add(sqlGeneralColumn);
					}
				}
				sqlCollection.Clear();
				SqlUtilities.FetchElement<SqlColumn>(sqlCollection2, sqlCollection, comparator);
				// Uses the same count rule as for DISTINCT: GROUP BY is cleared only when the
				// grouped columns match all of at least one key column.
				if (sqlCollection.Size() == keyColumns.CountItems() && keyColumns.CountItems() > 0)
				{
					sqlSelectStatement.GetGroupBy().Clear();
				}
			}
		}

        public void Visit(SqlColumn a)
		{
		}

        /// <summary>
        /// Only EXISTS and IN (subquery) conditions carry a query. If the node is an IN-select, its
        /// right query is used. Each subquery gets its own simplifier, and its failures are
        /// swallowed.
        /// </summary>
        public void Visit(SqlConditionNode a)
		{
			SqlQueryStatement sqlQueryStatement = null;
			if (a is SqlConditionExists)
			{
				SqlConditionExists sqlConditionExists = (SqlConditionExists)a;
				sqlQueryStatement = sqlConditionExists.GetSubQuery();
			}
			if (a is SqlConditionInSelect)
			{
				SqlConditionInSelect sqlConditionInSelect = (SqlConditionInSelect)a;
				sqlQueryStatement = sqlConditionInSelect.GetRightQuery();
			}
			if (sqlQueryStatement == null)
			{
				return;
			}
			try
			{
				sqlQueryStatement.Accept(new KeyColumnSimplifier(this.metadata));
			}
			catch (Exception)
			{
			}
		}

        /// <summary>
        /// Comparator that classifies a column against a fixed list of table key columns.
        /// </summary>
        internal sealed class KeyColumnComparer<TColumn> : ISqlElementComparable<TColumn> where TColumn : SqlColumn
        {
            private readonly RecordList<ColumnInfo> keyColumns;

            public KeyColumnComparer(RecordList<ColumnInfo> a)
            {
                keyColumns = a;
            }

            /// <summary>
            /// Returns 0 only for a SqlGeneralColumn whose name finds an entry in the list that is
            /// also flagged as a key. Wildcards and other column kinds, unknown names and non-key
            /// entries all give -1.
            /// </summary>
            public int CompareTo(TColumn a)
			{
				if (!(a is SqlGeneralColumn))
				{
					return -1;
				}
				ColumnInfo columnInfo = this.FindColumn(a.GetColumnName());
				if (null == columnInfo)
				{
					return -1;
				}
				if (columnInfo.GetIsKey())
				{
					return 0;
				}
				return -1;
			}

            /// <summary>
            /// Returns the first listed column whose name passes StringUtil.sx with the given name,
            /// or null if none does.
            /// </summary>
            private ColumnInfo FindColumn(string a)
			{
				using (ItemEnumerator<ColumnInfo> enumerator = this.keyColumns.CreateEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ColumnInfo columnInfo = enumerator.get_Current();
						if (StringUtil.sx(a, columnInfo.GetColumnName()))
						{
							return columnInfo;
						}
					}
				}
				return null;
			}
        }

		private IDataMetadata metadata;

	}

	internal sealed class AliasClauseRewriter : StatementProcessorBase
	{
		/// <summary>
		/// Chooses which clause Rewrite changes: GROUP BY or ORDER BY. For any other value, only
		/// the nested visitor runs and nothing is replaced.
		/// </summary>
		private readonly CLAUSE_TYPE clauseType;

		private readonly AliasClauseRewriter.AliasResolver resolver = new AliasClauseRewriter.AliasResolver();

		public AliasClauseRewriter(StatementProcessorBase a, IList<Exception> b, CLAUSE_TYPE d) : base(a, b)
		{
			this.clauseType = d;
		}

        /// <summary>
        /// Resolves clause items against the select list's aliased columns, which SetColumns must
        /// supply before any lookup.
        /// </summary>
        internal sealed class AliasResolver : ColumnRebinderBase
        {
            private SqlCollection<SqlColumn> d;

            public void SetColumns(SqlCollection<SqlColumn> a)
            {
                this.d = a;
            }

            /// <summary>
            /// True when the expression is a general column whose alias is equal to a listed alias
            /// by exact, case-sensitive String.Equals. The second argument is not read.
            /// </summary>
            public bool ContainsAlias(SqlExpression a, SqlExpression b)
            {
                if (!(a is SqlGeneralColumn))
                {
                    return false;
                }
                string text = ((SqlGeneralColumn)a).GetAlias();
                using (SqlCollectionEnum<SqlColumn> enumerator = this.d.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        SqlColumn sqlColumn = enumerator.Current;
                        string alias = sqlColumn.GetAlias();
                        if (alias.Equals(text))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Casts without a check, so the expression must be a SqlGeneralColumn. Returns the
            /// first select column with the same alias, or the expression itself when none matches.
            /// </summary>
            public SqlExpression FindAliasMatch(SqlExpression a, SqlExpression b)
            {
                string text = ((SqlGeneralColumn)a).GetAlias();
                using (SqlCollectionEnum<SqlColumn> enumerator = this.d.GetEnumerator())
                {
                    SqlColumn sqlColumn;
                    string alias;
                    while (enumerator.MoveNext())
                    {
                        sqlColumn = enumerator.Current;
                        alias = sqlColumn.GetAlias();
                        if (alias.Equals(text))
                        {
                            return sqlColumn;
                        }
                    }
                }
                return a;
            }
        }

        /// <summary>
        /// UNION statements are rewritten branch by branch. A select without a FROM table is left
        /// alone. Nested queries are processed before this statement's own clause.
        /// </summary>
        public override void Rewrite(SqlStatement a, IDataMetadata b)
		{
			if (!(a is SqlQueryStatement))
			{
				return;
			}
			if (a is SqlSelectUnionStatement)
			{
				this.Rewrite(((SqlSelectUnionStatement)a).GetLeft(), b);
				this.Rewrite(((SqlSelectUnionStatement)a).GetRight(), b);
				return;
			}
			SqlSelectStatement sqlSelectStatement = (SqlSelectStatement)a;
			if (sqlSelectStatement.GetTable() == null)
			{
				return;
			}
			NestedQueryVisitor visitor = new NestedQueryVisitor(this, this.L, b);
			a.Accept(visitor);
			if (this.clauseType == CLAUSE_TYPE.GROUPBY && sqlSelectStatement.GetGroupBy().Size() == 0)
			{
				return;
			}
			if (this.clauseType == CLAUSE_TYPE.ORDERBY && sqlSelectStatement.GetOrderBy().Size() == 0)
			{
				return;
			}
			// Only select columns with an alias are offered to the resolver, so the resolver's
			// alias comparisons never see an unaliased column.
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			using (SqlCollectionEnum<SqlColumn> enumerator = sqlSelectStatement.GetColumns().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					SqlColumn sqlColumn = enumerator.Current;
					if (sqlColumn.HasAlias())
					{
						sqlCollection.Add(sqlColumn);
					}
				}
			}
			this.resolver.SetColumns(sqlCollection);
			if (this.clauseType == CLAUSE_TYPE.GROUPBY)
			{
				SqlCollection<SqlExpression> groupBy = sqlSelectStatement.GetGroupBy();
				for (int i = 0; i < groupBy.Size(); i++)
				{
					// An item is replaced only when normalization returns a different object;
					// identical references leave the collection untouched.
					SqlExpression sqlExpression = NormalizationHelpers.NormalizeExpression(groupBy.Get(i), null, this.resolver);
					if (sqlExpression != groupBy.Get(i))
					{
						groupBy.Set(i, sqlExpression);
					}
				}
				sqlSelectStatement.SetGroupByClause(groupBy, sqlSelectStatement.GetEachGroupBy());
			}
			if (this.clauseType == CLAUSE_TYPE.ORDERBY)
			{
				SqlCollection<SqlOrderSpec> orderBy = sqlSelectStatement.GetOrderBy();
				for (int j = 0; j < orderBy.Size(); j++)
				{
					SqlOrderSpec sqlOrderSpec = orderBy.Get(j);
					SqlExpression expr = sqlOrderSpec.GetExpr();
					SqlExpression sqlExpression2 = NormalizationHelpers.NormalizeExpression(expr, null, this.resolver);
					if (sqlExpression2 != expr)
					{
						// An ORDER BY spec is rebuilt around the new expression while keeping its
						// direction and both NULLS flags.
						orderBy.Set(j, new SqlOrderSpec(sqlExpression2, sqlOrderSpec.GetOrder(), sqlOrderSpec.IsNullsFirst(), sqlOrderSpec.HasNulls()));
					}
				}
				sqlSelectStatement.SetOrderBy(orderBy);
			}
		}
	}

	internal sealed class RightJoinRewriter : StatementProcessorBase
	{
		public RightJoinRewriter(StatementProcessorBase a, IList<Exception> b) : base(a, b)
		{
		}

		/// <summary>
		/// Turns a right-nested join chain into a left-deep tree. For example, A join B join C,
		/// stored as A→B→C, becomes ((A join B) join C). Each joined table is copied without its
		/// own join, and the accumulated result is wrapped in a nested join whenever it already
		/// carries a join. Each join keeps its type, OUTER and EACH flags and condition.
		/// </summary>
		private static SqlTable FlattenJoins(SqlTable a)
		{
			if (a == null || a.GetJoin() == null)
			{
				return a;
			}
			SqlTable sqlTable;
			if (a.IsNestedJoinTable())
			{
				sqlTable = a.GetNestedJoin();
			}
			else if (a.IsNestedQueryTable())
			{
				sqlTable = new SqlTable(a.GetQuery(), a.GetAlias());
			}
			else
			{
				sqlTable = new SqlTable(a.GetCatalog(), a.GetSchema(), a.GetName(), a.GetAlias());
			}
			SqlJoin sqlJoin = a.GetJoin();
			do
			{
				SqlTable table = sqlJoin.GetTable();
				SqlTable sqlTable2 = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), null, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply());
				if (sqlTable.HasJoin())
				{
					sqlTable = new SqlTable(null, sqlTable);
				}
				sqlTable = NormalizationHelpers.AddJoin(sqlTable, sqlTable2, sqlJoin.GetJoinType(), sqlJoin.HasOuter(), sqlJoin.IsEach(), sqlJoin.GetCondition());
				sqlJoin = table.GetJoin();
			}
			while (sqlJoin != null);
			return sqlTable;
		}

        /// <summary>
        /// Only FROM entries that contain a right join are flattened and converted. SetTables is
        /// called only when at least one entry changed.
        /// </summary>
        public override void Rewrite(SqlStatement a, IDataMetadata b)
		{
			if (!(a is SqlQueryStatement))
			{
				return;
			}
			if (a is SqlSelectUnionStatement)
			{
				this.Rewrite(((SqlSelectUnionStatement)a).GetLeft(), b);
				this.Rewrite(((SqlSelectUnionStatement)a).GetRight(), b);
				return;
			}
			SqlSelectStatement selectStatement = (SqlSelectStatement)a;
			NestedQueryVisitor visitor = new NestedQueryVisitor(this, this.L, b);
			selectStatement.Accept(visitor);
			SqlCollection<SqlTable> tables = selectStatement.GetTables();
			bool flag = false;
			for (int i = 0; i < tables.Size(); i++)
			{
				SqlTable table = tables.Get(i);
				if (RightJoinRewriter.HasRightJoin(table))
				{
					flag = true;
					SqlTable flattened = RightJoinRewriter.FlattenJoins(table);
					SqlTable value = RightJoinRewriter.ConvertRightJoins(flattened);
					tables.Set(i, value);
				}
			}
			if (flag)
			{
				selectStatement.SetTables(tables);
			}
		}

        /// <summary>
        /// Searches nested joins and every join down the chain for a RIGHT join type. Nested query
        /// tables are not searched.
        /// </summary>
        private static bool HasRightJoin(SqlTable a)
		{
			bool result = false;
			if (a != null)
			{
				if (a.IsNestedJoinTable())
				{
					result = RightJoinRewriter.HasRightJoin(a.GetNestedJoin());
				}
				if (!result && a.HasJoin())
				{
					SqlJoin join = a.GetJoin();
					if (JoinType.RIGHT == join.GetJoinType())
					{
						result = true;
					}
					else
					{
						result = RightJoinRewriter.HasRightJoin(join.GetTable());
					}
				}
			}
			return result;
		}

        /// <summary>
        /// Converts nested joins first. Then, when the top table's own join is RIGHT, it swaps
        /// sides. For example, A RIGHT JOIN B ON c becomes B LEFT JOIN A ON c, with the left side
        /// copied according to its kind. Only the top join is examined, which relies on
        /// FlattenJoins having made the tree left-deep. Thus ((A RIGHT JOIN B) RIGHT JOIN C)
        /// becomes C LEFT JOIN (B LEFT JOIN A).
        /// </summary>
        private static SqlTable ConvertRightJoins(SqlTable a)
		{
			if (a == null || (!a.HasJoin() && !a.IsNestedJoinTable()))
			{
				return a;
			}
			if (a.IsNestedJoinTable())
			{
				SqlTable nestedJoin = a.GetNestedJoin();
				SqlTable nestedJoin2 = RightJoinRewriter.ConvertRightJoins(nestedJoin);
				if (nestedJoin != nestedJoin2)
				{
					// Rebuilds the table around the converted nested join, so the swap below wraps
					// the converted tree rather than the original.
					a = new SqlTable(a.GetCatalog(), a.GetSchema(), a.GetName(), a.GetAlias(), a.GetJoin(), nestedJoin2, a.GetQuery(), a.GetTableValueFunction(), a.GetCrossApply());
				}
			}
			if (a.GetJoin() != null)
			{
				SqlJoin join = a.GetJoin();
				if (JoinType.RIGHT == join.GetJoinType())
				{
					SqlTable sqlTable = join.GetTable();
					if (sqlTable.IsNestedJoinTable())
					{
						sqlTable = RightJoinRewriter.ConvertRightJoins(sqlTable);
					}
					SqlTable table = sqlTable;
					SqlTable sqlTable2;
					if (a.IsNestedJoinTable())
					{
						SqlTable nestedJoin3 = a.GetNestedJoin();
						sqlTable2 = new SqlTable(null, nestedJoin3);
					}
					else if (a.IsNestedQueryTable())
					{
						sqlTable2 = new SqlTable(a.GetQuery(), a.GetName(), a.GetAlias());
					}
					else if (a.IsFunctionValueTable())
					{
						sqlTable2 = new SqlTable(a.GetTableValueFunction());
					}
					else
					{
						sqlTable2 = new SqlTable(a.GetCatalog(), a.GetSchema(), a.GetName(), a.GetAlias(), null, a.GetNestedJoin(), a.GetQuery(), a.GetTableValueFunction(), a.GetCrossApply());
					}
					join = new SqlJoin(JoinType.LEFT, sqlTable2, join.GetCondition(), join.IsEach(), join.HasOuter());
					a = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply());
				}
			}
			return a;
		}
	}
}
