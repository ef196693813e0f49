using System;
using System.Collections;
using System.Collections.Generic;

using EvdeFen.Sql;
using System.Data;

namespace SqlFunctions {
	/// <summary>
	/// Rewrites queries that select from nested subqueries into one flat query. The subquery's
	/// table, filters, grouping, ordering and limit are merged into the outer statement, and the
	/// join conditions that referred to the subquery's alias are rebound to its inner expressions.
	/// </summary>
	internal sealed class NestedQueryFlattener : StatementProcessor {
		public NestedQueryFlattener(StatementProcessor parent, IList<Exception> errors) : base(parent, errors) {
		}
		/// <summary>
		/// Subqueries inside the statement are processed first through NestedTableVisitor, so inner
		/// levels are already flat when this level merges them. The main table is flattened next,
		/// then each nested query along its join chain. Every merge edits one shared ClauseSet,
		/// which is written back to the statement at the end.
		/// </summary>
		public override void ProcessStatement(SqlStatement stmt, IDataMetadata metadata) {
			if (!(stmt is SqlQueryStatement)) {
				return;
			}
			// A union's two sides are flattened on their own, then execution falls through to the
			// common path for the union statement itself.
			if (stmt is SqlSelectUnionStatement) {
				SqlSelectUnionStatement union = (SqlSelectUnionStatement)stmt;
				ProcessStatement(union.GetLeft(), metadata);
				ProcessStatement(union.GetRight(), metadata);
			}
			SqlQueryStatement query = (SqlQueryStatement)stmt;
			query.Accept(new NestedTableVisitor(this, errors, metadata));
			SqlTable t = query.GetTable();
			if (null == t) {
				return;
			}
			// These clauses are captured once and then changed by every FlattenInto call below, so
			// the merges from the main table and from each joined subquery add up.
			ClauseSet clauses = ClauseSet.FromSelect((SqlSelectStatement)query);
			if (t.IsNestedQueryTable()) {
				// Throws when the subquery can't be merged; that exception leaves this method,
				// unlike the join-chain case below.
				CheckCanNormalize(query, t.GetQuery(), t);
				if (t.GetQuery().GetTable() == null) {
					// FlattenInto reads the subquery's table (catalog, schema, name) when it has
					// no joins, so a query with no FROM gets a placeholder table.
					t.GetQuery().SetTable(new SqlTable("NO_TABLE_QUERY_TABLE"));
				}
				SqlTable merged = FlattenInto(clauses, t.GetQuery(), t.GetAlias());
				// The join that hung off the subquery table must now hang off the merged table,
				// and any references in its condition to the subquery alias are replaced by the
				// subquery's own column expressions.
				if (t.HasJoin()) {
					SqlJoin join = t.GetJoin();
					TypedHashtable<string, SqlCollection<SqlColumn>> km = new TypedHashtable<string, SqlCollection<SqlColumn>>();
					km.SetItem(t.GetAlias(), GetRebasedColumns(new SqlTable(t.GetQuery(), t.GetAlias())));
					TableColumnRebinder v = new TableColumnRebinder(new SqlTable(t.GetQuery(), t.GetAlias()));
					SqlConditionNode condition = (SqlConditionNode)SqlRewriter.RewriteExpression(join.GetCondition(), null, v);
					t = SqlRewriter.AppendJoin(merged, join.GetTable(), join.GetJoinType(), join.HasOuter(), join.IsEach(), condition);
				}
				else {
					t = merged;
				}
			}
			// Walks the join chain of the (possibly already merged) main table and flattens each
			// joined nested query in place.
			SqlTable rt = t;
			while (rt.HasJoin()) {
				SqlJoin join = rt.GetJoin();
				rt = join.GetTable();
				if (rt.IsNestedQueryTable()) {
					try {
						CheckCanNormalize(query, join.GetTable().GetQuery(), join.GetTable());
					}
					catch (Exception ex) {
						errors.Add(ex);
						// A joined subquery that can't be merged is recorded as an error, and the
						// walk stops there. The statement is still rewritten with whatever was
						// merged before it.
						break;
					}
					SqlTable merged = FlattenInto(clauses, rt.GetQuery(), join.GetTable().GetAlias());
					SqlTable rm = merged;
					if (rt.HasJoin()) {
						// Any joins that followed the subquery table are reattached after the
						// merged table, so the rest of the chain is kept.
						rm = SqlRewriter.AppendJoin(rm, rt.GetJoin().GetTable(), rt.GetJoin().GetJoinType(), rt.GetJoin().HasOuter(), rt.GetJoin().IsEach(), rt.GetJoin().GetCondition());
					}
					SqlConditionNode condition = (SqlConditionNode)SqlRewriter.RewriteExpression(join.GetCondition(), null, new TableColumnRebinder(new SqlTable(rt.GetQuery(), rt.GetAlias())));
					SqlJoin newJoin = new SqlJoin(join.GetJoinType(), rm, condition, join.IsEach(), join.HasOuter());
					// Only the copy in t is replaced; rt still points into the old chain, which
					// the loop keeps walking.
					t = SqlRewriter.ReplaceJoin(t, join, newJoin);
				}
			}
			query.SetTable(t);
			query.SetColumns(clauses.Columns);
			((SqlSelectStatement)query).SetHavingClause(clauses.Having);
			query.SetCriteria(clauses.Criteria);
			query.SetOrderBy(clauses.OrderBy);
			((SqlSelectStatement)query).SetGroupByClause(clauses.GroupBy, query.GetEachGroupBy());
			query.SetLimitExpr(clauses.Limit);
		}
		private SqlTable FlattenInto(ClauseSet clauses, SqlQueryStatement query, string alias) {
			if (SqlJoinSimplifier.HasAggregateColumn(query.GetColumns())) {
				clauses.Having = (SqlConditionNode)SqlRewriter.AndCombine(clauses.Having, clauses.Criteria);
				clauses.Criteria = null;
			}
			int count = clauses.Columns.Size();
			TableColumnRebinder cv = new TableColumnRebinder(new SqlTable(query, alias));
			for (int x = 0; x < count; x++) {
				SqlExpression expr = clauses.Columns.Get(x);
				if (expr is SqlWildcardColumn)
					continue;
				// Columns that are qualified with another table are left alone; unqualified ones
				// are rebound if their name matches a subquery output alias.
				if (expr.GetTable() != null && !Utilities.EqualsIgnoreCase(expr.GetTable().GetAlias(), alias)) {
					continue;
				}
				SqlExpression editExpr = (SqlColumn)SqlRewriter.RewriteExpression(expr, null, cv);
				clauses.Columns.Set(x, (SqlColumn)editExpr);
			}
			SqlCollection<SqlColumn> columns = GetRebasedColumns(new SqlTable(query, alias));
			TypedHashtable<string, SqlCollection<SqlColumn>> km = new TypedHashtable<string, SqlCollection<SqlColumn>>();
			km.SetItem(alias, columns);
			JoinColumnRebinder ov = new JoinColumnRebinder(new SqlTable(query, alias));
			// Outer criteria are rewritten in terms of the subquery's expressions, then ANDed with
			// the subquery's own criteria qualified by the outer alias.
			clauses.Criteria = (SqlConditionNode)SqlRewriter.RewriteExpression(clauses.Criteria, null, cv);
			clauses.Criteria = (SqlConditionNode)SqlRewriter.AndCombine(clauses.Criteria, SqlRewriter.RewriteExpression(query.GetCriteria(), null, ov));
			clauses.Having = (SqlConditionNode)SqlRewriter.RewriteExpression(clauses.Having, null, cv);
			// The subquery's HAVING is appended without rebinding.
			clauses.Having = (SqlConditionNode)SqlRewriter.AndCombine(clauses.Having, ((SqlSelectStatement)query).GetHavingClause());
			for (int x = 0; x < clauses.OrderBy.Size(); x++) {
				SqlOrderSpec spec = clauses.OrderBy.Get(x);
				SqlExpression edit = spec.GetExpr();
				if (!(edit is SqlGeneralColumn))
					continue;
				SqlColumn replace = (SqlColumn)SqlRewriter.RewriteExpression(edit, null, cv);
				if (replace != edit) {
					// The substituted expression is rebuilt with its alias flag cleared, so the
					// sort key is the expression itself and not a new alias declaration.
					if (replace.HasAlias()) {
						replace = (SqlColumn)new ColumnBuilder().WithExpression(replace).WithAliasFlag(replace.GetAlias(), false).Build();
					}
					SqlOrderSpec newSpec = new SqlOrderSpec(replace, spec.GetOrder(), spec.IsNullsFirst(), spec.HasNulls());
					clauses.OrderBy.Set(x, newSpec);
				}
			}
			// The inner ORDER BY keys come after the outer ones, so the outer ordering wins and
			// the inner keys only break ties.
			for (int x = 0; x < query.GetOrderBy().Size(); x++) {
				SqlOrderSpec spec = query.GetOrderBy().Get(x);
				SqlExpression edit = spec.GetExpr();
				SqlExpression replace = SqlRewriter.RewriteExpression(edit, null, ov);
				if (replace != edit) {
					spec = new SqlOrderSpec(replace, spec.GetOrder(), spec.IsNullsFirst(), spec.HasNulls());
				}
				clauses.OrderBy.Add(spec);
			}
			for (int x = 0; x < clauses.GroupBy.Size(); x++) {
				SqlExpression edit = clauses.GroupBy.Get(x);
				SqlExpression replace = SqlRewriter.RewriteExpression(edit, null, cv);
				if (replace == edit)
					continue;
				// Aliased grouping expressions have their alias flag cleared, as in ORDER BY
				// above.
				if (replace is SqlColumn && ((SqlColumn)replace).HasAlias()) {
					clauses.GroupBy.Set(x, new ColumnBuilder().WithExpression(replace).WithAliasFlag(((SqlColumn)replace).GetAlias(), false).Build());
				}
				else {
					clauses.GroupBy.Set(x, replace);
				}
			}
			foreach (SqlExpression expr in query.GetGroupBy()) {
				clauses.GroupBy.Add(SqlRewriter.RewriteExpression(expr, null, ov));
			}
			// The smaller of the two constant limits is kept.
			clauses.Limit = MinLimit(clauses.Limit, query.GetLimitExpr());
			SqlTable jt;
			// A subquery with joins gives back its own table chain with its original aliases.
			// Otherwise its single table is copied under the outer alias, so references that still
			// use that alias resolve to the base table.
			if (query.GetJoins().Size() > 0) {
				jt = query.GetTable();
			}
			else {
				jt = new SqlTable(query.GetTable().GetCatalog(), query.GetTable().GetSchema(), query.GetTable().GetName(), alias, null, query.GetTable().GetNestedJoin(), query.GetTable().GetQuery(), query.GetTable().GetTableValueFunction(), query.GetTable().GetCrossApply());
			}
			return jt;
		}
		/// <summary>
		/// Mutable holder for the outer query's clauses. It is built by FromSelect, edited by
		/// FlattenInto, and copied back onto the query at the end of ProcessStatement.
		/// </summary>
		private sealed class ClauseSet {
			public SqlCollection<SqlColumn> Columns;
			public SqlConditionNode Criteria;
			public SqlConditionNode Having;
			public SqlCollection<SqlExpression> GroupBy;
			public SqlCollection<SqlOrderSpec> OrderBy;
			public SqlExpression Limit;
			public static ClauseSet FromSelect(SqlSelectStatement v) {
				ClauseSet c = new ClauseSet();
				c.Columns = v.GetColumns();
				c.GroupBy = v.GetGroupBy();
				c.OrderBy = v.GetOrderBy();
				c.Criteria = v.GetCriteria();
				c.Having = v.GetHavingClause();
				c.Limit = v.GetLimitExpr();
				ClauseSet d = c;
				return d;
			}
		}
		/// <summary>
		/// Keeps a unless b is a constant that is smaller or a isn't a constant. For example, LIMIT
		/// 10 outside and LIMIT 5 inside gives 5; a non-constant or missing outer limit with a
		/// constant inner limit takes the inner one. Values that can't be read as an int become -1
		/// and therefore win the comparison.
		/// </summary>
		private static SqlExpression MinLimit(SqlExpression a, SqlExpression b) {
			SqlExpression expr = a;
			if (b is SqlValueExpression) {
				if (a is SqlValueExpression) {
					int i1 = a.Evaluate().GetValueAsInt(-1);
					int i2 = b.Evaluate().GetValueAsInt(-1);
					if (i2 < i1)
						expr = b;
				}
				else {
					expr = b;
				}
			}
			return expr;
		}
		/// <summary>
		/// For a subquery without joins, each output column is requalified from the inner table's
		/// alias onto the outer alias through TableAliasQualifier. Columns of join subqueries are
		/// returned as they are.
		/// </summary>
		private static SqlCollection<SqlColumn> GetRebasedColumns(SqlTable tb) {
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();

			SqlCollection<SqlColumn> c = tb.GetQuery().GetColumns();
			foreach (SqlColumn sc in c) {
				SqlColumn column = sc;

				if (!tb.GetQuery().IsJoinQuery()) {
					SqlTable rt = new SqlTable(tb.GetQuery().GetTable().GetAlias(), tb.GetAlias());
					TableAliasQualifier editor = new TableAliasQualifier(rt);
					editor.Apply(sc);
					SqlExpression cl = (SqlColumn)editor.GetOutput();
					if (cl != null) {
						column = (SqlColumn)cl;
					}
				}

				columns.Add(column);
			}
			return columns;
		}

		/// <summary>
		/// Unions and subqueries that select scalar subquery columns are refused. When the outer
		/// query has joins, the subquery must also have no WHERE and no HAVING.
		/// </summary>
		private static bool CanFlattenSubQuery(SqlQueryStatement mainQuery, SqlQueryStatement subQuery) {
			if (subQuery is SqlSelectUnionStatement)
				return false;
			SqlSelectStatement subSelect = (SqlSelectStatement)subQuery;
			bool sq_col = false;
			foreach(SqlColumn col in subSelect.GetColumns()) {
				if(col is SqlSubQueryColumn) {
					sq_col = true;
					break;
				}
			}
			
			return (mainQuery.GetJoins().Size() <= 0 || (subSelect.GetCriteria() == null && subSelect.GetHavingClause() == null)) && !sq_col;
		}

		/* If we can't normalize if this is thrown */
		private static void CheckCanNormalize(SqlQueryStatement mainQ, SqlQueryStatement subQ, SqlTable tb) {
			// Despite their names, hasAggregates means the outer query has no aggregate columns
			// and no GROUP BY, and cond means the same for the subquery.
			bool c = (subQ is SqlSelectStatement);
			bool con = mainQ.GetCriteria() == null || mainQ.GetCriteria() is SqlConditionExists;
			bool noJoinQuery = 0 == subQ.GetJoins().Size();
			bool noMainJoins = !mainQ.GetTable().HasJoin();
			bool noJoins = noJoinQuery || noMainJoins;
			bool hasAggregates = !SqlJoinSimplifier.HasAggregateColumn(mainQ.GetColumns()) && 0 == mainQ.GetGroupBy().Size();
			bool cond = !SqlJoinSimplifier.HasAggregateColumn(subQ.GetColumns()) && 0 == subQ.GetGroupBy().Size();
			bool subQueryHasJoins = noJoinQuery || !subQ.IsAsteriskQuery();
			bool sameAggregates = false;
			bool singleTable = true;
			bool hasLimit = !(subQ.GetLimitExpr() == null);
			// A limited subquery can't be merged into an outer query that joins or aggregates,
			// because the limit would then apply at a different stage.
			bool withLimit = hasLimit && (mainQ.IsJoinQuery() || !hasAggregates);
			bool IsDistinct = subQ.IsDistinct();
			// With && binding tighter than ||, this holds when the subquery has a table, or else
			// when the outer query has no joins, no aggregation, and no criteria other than
			// EXISTS.
			bool isTableFunction = subQ.GetTable() != null || !(subQ.GetTable() != null || !noMainJoins || !hasAggregates) && con;

			if (subQ is SqlSelectStatement)
				singleTable = (((SqlSelectStatement)subQ).GetTables().Size() <= 1);

			// Aggregation is allowed on at most one side. An aggregated subquery under a plain
			// outer query is allowed only when the outer query has no joins and no criteria other
			// than EXISTS; aggregation on both sides is refused.
			if (hasAggregates && cond)
				sameAggregates = true;
			else if (hasAggregates) {
				if (noMainJoins && con)
					sameAggregates = true;
			}
			else if (cond)
				sameAggregates = true;

			bool normalize = CanFlattenSubQuery(mainQ, subQ);
			normalize = normalize && c && noJoins && sameAggregates && singleTable && !withLimit && !IsDistinct && subQueryHasJoins && isTableFunction;
			// This extra check applies only to joined tables, because the main table is always
			// passed in as mainQ.GetTable().
			if (normalize && mainQ.GetTable() != tb) {
				normalize = !AppearsInSubQuery(tb);
			}
			if (!normalize) {
				throw ErrorThrower.x("", "Normalization is not supported for the SQL statement '{0}'.", mainQ.ToString());
			}
		}

		/* Determines if the table appears in any sub queries */
		private static bool AppearsInSubQuery(SqlTable tb) {
			// True only when the nested query reads exactly one table whose alias matches the
			// outer alias, e.g. (SELECT … FROM orders o) o. Merging in that case would leave two
			// sources with the same name.
			SqlCollection<SqlTable> ts = SqlUtilities.GetTables(tb.GetQuery(), new TablePartFactory());
			if (ts.Size() == 1) {
				foreach (SqlTable t in ts) {
					if (Utilities.EqualsIgnoreCase(t.GetAlias(), tb.GetAlias())) {
						return true;
					}
				}
			}
			return false;
		}
	}
	internal sealed class WildcardExpander : StatementProcessor {
		public WildcardExpander(StatementProcessor parent, IList<Exception> errors) : base(parent, errors) {
		}
		/// <summary>
		/// Replaces each * in the select list with concrete columns; nested tables are expanded
		/// first by NestedTableVisitor. A bare * becomes one qualified wildcard per table. A
		/// qualified wildcard on a nested query becomes one column per named output of that
		/// subquery.
		/// </summary>
		public override void ProcessStatement(SqlStatement stmt, IDataMetadata metadata) {
			if (stmt is SqlSelectUnionStatement) {
				SqlSelectUnionStatement u = (SqlSelectUnionStatement)stmt;
				ProcessStatement(u.GetLeft(), metadata);
				ProcessStatement(u.GetRight(), metadata);
				return;
			}
			NestedTableVisitor v = new NestedTableVisitor(this, this.errors, metadata);
			stmt.Accept(v);
			SqlCollection<SqlTable> tables = null;
			SqlCollection<SqlColumn> columns = stmt.GetColumns();
			int length = columns.Size();
			for (int a = 0; a < length; a++) {
				SqlColumn col = columns.Get(a);
				if (!(col is SqlWildcardColumn)) {
					continue;
				}
				if (col.GetTable() == null) {
					if (null == tables) {
						// The table list is collected lazily, once, and only when a bare * is
						// found.
						tables = SqlUtilities.GetTables(stmt, new TablePartFactory());
					}
					int first = 0;
					for (int b = 0; b < tables.Size(); b++) {
						SqlTable tb = tables.Get(b);
						columns.Add(a + b, new SqlWildcardColumn(tb));
						++first ;
					}
					length+=first ;
					// The original * now sits after the inserted items, at a + first; if there are
					// no tables, first is 0 and the * itself is removed. Decrementing a makes the
					// loop revisit the first inserted t.*, so it can be expanded again if its
					// table is nested. For example, [*] over t1, t2 becomes [t1.*, t2.*, *], then
					// [t1.*, t2.*].
					columns.RemoveAt(a + first);
					--length;
					--a;
				}
				else {
					if (col.GetTable().IsNestedQueryTable()) {
						SqlCollection<SqlColumn> subColumns = col.GetTable().GetQuery().GetColumns();
						int first = 0;
						for (int b = 0; b < subColumns.Size(); b++) {
							SqlColumn sc = subColumns.Get(b);
							if (sc is SqlWildcardColumn)
								continue;
							// Inserting at a + first keeps the added columns contiguous when a
							// wildcard is skipped earlier in the subquery list; the position math
							// relies on it.
							columns.Add(a + first, new SqlGeneralColumn(col.GetTable(), sc.GetAlias()));
							++first;
						}
						length += first;
						// If every subquery column was itself a wildcard, nothing was inserted and
						// the qualified wildcard stays as it is.
						if (first > 0) {
							columns.RemoveAt(a + first);
							--length;
						}
					}
				}
			}
		}
	}
	internal sealed class NestedTableVisitor : ISqlQueryVisitor {
		private readonly IMetadataSetter processor;
		private readonly IList<Exception> errors;
		private readonly IDataMetadata metadata;
		public NestedTableVisitor(IMetadataSetter n, IList<Exception> l, IDataMetadata m) {
			processor = n;
			errors = l;
			metadata = m;
		}
		/// <summary>
		/// Errors from nested processing are collected rather than thrown, so one failing subquery
		/// doesn't stop the others from being processed. The walk covers nested joins and each
		/// joined table, and each recursive call walks that table's own join chain again.
		/// </summary>
		public void Visit(SqlTable tb) {
			Exception e;
			if (tb.IsNestedQueryTable()) {
				try {
					processor.ProcessStatement(tb.GetQuery(), metadata);
				}
				catch (Exception ex) {
					e = ex;
					errors.Add(e);
				}
			}
			if (tb.IsNestedJoinTable()) {
				try {
					Visit(tb.GetNestedJoin());
				}
				catch (Exception ex) {
					e = ex;
					errors.Add(e);
				}
			}
			while (tb.HasJoin()) {
				SqlJoin join = tb.GetJoin();
				Visit(join.GetTable());
				tb = join.GetTable();
			}
		}
		public void Visit(SqlStatement stmt) {}
		public void Visit(SqlColumn stmt) {}
		public void Visit(SqlConditionNode stmt){}
	}
	internal sealed class TableColumnRebinder : IExpressionMerger {
		private readonly SqlTable table;
		public TableColumnRebinder(SqlTable tb) {
			this.table = tb;
		}
		/// <summary>
		/// Matches a general column that is unqualified or qualified with this table's alias, and
		/// whose name equals an output alias of the subquery.
		/// </summary>
		public bool CanMerge(SqlExpression col, SqlExpression x) {
			if (!(col is SqlGeneralColumn)) {
				return false;
			}
			SqlGeneralColumn c = (SqlGeneralColumn)col;
			if (c.GetTable() != null && !Utilities.EqualsIgnoreCase(c.GetTable().GetAlias(), this.table.GetAlias())) {
				return false;
			}
			foreach (SqlColumn sc in this.table.GetQuery().GetColumns()) {
				if (Utilities.EqualsIgnoreCase(c.GetColumnName(), sc.GetAlias())) {
					return true;
				}
			}
			return false;
		}
		public SqlExpression Merge(SqlExpression col, SqlExpression x) {
			if (!(col is SqlGeneralColumn))
				return col;
			SqlGeneralColumn gc = (SqlGeneralColumn)col;
			SqlColumn c = null;
			foreach (SqlColumn sc in this.table.GetQuery().GetColumns()) {
				if (Utilities.EqualsIgnoreCase(gc.GetColumnName(), sc.GetAlias())) {
					c = sc;
					break;
				}
			}
			if (null == c)
				return col;

			// The inner expression is requalified onto the outer alias before it replaces the
			// outer column.
			SqlColumn edit = (SqlColumn)SqlRewriter.RewriteExpression(c, null, new JoinColumnRebinder(table));
			SqlGeneralColumn ov = (SqlGeneralColumn)col;
			// The inner column's table is kept when the subquery has joins, since the outer alias
			// no longer names a single table. The outer alias is kept only when no second argument
			// is passed.
			SqlTable tb = this.table.GetQuery().GetJoins().Size() > 0 ? c.GetTable() : ov.GetTable();
			string alias = x != null ? null : ov.GetAlias();
			return new ColumnBuilder().WithExpression(edit).WithTable(tb).WithAlias(alias).Build();
		}
	}
	internal sealed class JoinColumnRebinder : IExpressionMerger {
		private readonly SqlTable table;
		public JoinColumnRebinder(SqlTable tb) {
			table = tb;
		}
		public bool CanMerge(SqlExpression c, SqlExpression x) {
			return c is SqlGeneralColumn;
		}
		/// <summary>
		/// Subqueries with joins keep their columns' own qualifiers. Otherwise a column matching a
		/// subquery output alias is swapped for that inner expression, and every result is
		/// qualified with the outer alias.
		/// </summary>
		public SqlExpression Merge(SqlExpression c, SqlExpression x) {
			if (table.GetQuery().GetJoins().Size() > 0) {
				return c;
			}
			SqlGeneralColumn col = (SqlGeneralColumn)c;
			if (x != null) {
				return new ColumnBuilder().WithExpression(c).WithTable(new SqlTable(table.GetAlias())).Build();
			}
			foreach (SqlColumn sc in table.GetQuery().GetColumns()) {
				if (Utilities.EqualsIgnoreCase(col.GetColumnName(), sc.GetAlias())) {
					return new ColumnBuilder().WithExpression(sc).WithTable(new SqlTable(table.GetAlias())).Build();
				}
			}

			return new ColumnBuilder().WithExpression(c).WithTable(new SqlTable(table.GetAlias())).Build();
		}
	}
	internal sealed class TablePartFactory : ITableMatch {
		/// <summary>
		/// Builds a light copy of each table part: nested joins keep their join, nested queries
		/// keep their query, and all other kinds keep only the name and alias.
		/// </summary>
		public SqlTable Create(SqlTable tb, TablePartType tp) {
			SqlTable t;
			if (TablePartType.SimpleTable == tp) {
				t = new SqlTable(tb.GetName(), tb.GetAlias());
			}
			else if (TablePartType.NestedJoin == tp) {
				t = new SqlTable(tb.GetAlias(), tb.GetNestedJoin());
			}
			else if (TablePartType.NestedQuery == tp) {
				t = new SqlTable(tb.GetQuery(), tb.GetAlias());
			}
			else if (TablePartType.JoinPart == tp) {
				t = new SqlTable(tb.GetName(), tb.GetAlias());
			}
			else {
				t = new SqlTable(tb.GetName(), tb.GetAlias());
			}
			return t;
		}

		/// <summary>
		/// Every table part is accepted and none is unwound, so GetTables collects all parts at the
		/// level it walks.
		/// </summary>
		public bool Accept(SqlTable tb, TablePartType tp) {
			bool b = true;
			return b;
		}

		public bool Unwind(SqlTable tb, TablePartType tp) {
			bool b = false;
			return b;
		}
	}
}
