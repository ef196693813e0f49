/*
 * Turns the column references of a parsed SQL statement into trees of query nodes and records
 * every column it binds in a ColumnMap keyed by column and table text. BuildQuery runs the clauses
 * in a fixed order: joins, select list, WHERE criteria, GROUP BY and ORDER BY, HAVING, then limit
 * and offset. Each clause is built with BuildExpression, its column leaves are gathered with
 * BuildSelectItems, and each leaf is bound with ResolveColumnTable, which adds it to columnMap.
 * ApplyOutput then merges the map into the map of the resolver returned by ui(), when there is
 * one, checks the grouping rules over the per-table groups, and passes those groups to the plan.
 * GetOuterReferences runs a separate ColumnResolver2 over a subquery.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions {

	internal class ColumnResolver2 : BaseResolver<IDataSession>
	{
		/// <summary>
		/// Handed unchanged to every subquery node built here, so nested queries share it.
		/// </summary>
		private ExecutionContext context;
		/// <summary>
		/// Result of BuildGroupAndOrder; true when ORDER BY could not be folded into GROUP BY. It
		/// is passed to the plan in ApplyOutput.
		/// </summary>
		private bool orderNotGrouped = false;
		/// <summary>
		/// Gives the target table used for an unqualified column when several tables are in scope,
		/// and is passed to subquery nodes and nested resolvers.
		/// </summary>
		private ISqlStatementState statementState;
		/// <summary>
		/// Filled only through RegisterColumn and MergeParentColumns, trimmed by
		/// BuildGroupAndOrder, and cleared in ResetForStatement.
		/// </summary>
		private readonly ColumnMap columnMap = new ColumnMap();

		internal ColumnResolver2(IDataSession f, ExecutionContext g, EvdeFen.Sql.SqlStatement j, BaseResolver<IDataSession> k, ISqlStatementState m)
			: base(f, j, k)
		{
			d();
			context = g;
			statementState = m;
		}

		/// <summary>
		/// Matches case-insensitively against the eleven aggregate names on AggregateFunction.
		/// </summary>
		public static bool IsAggregateName(string f)
		{

			bool g = TextUtil.EqualsIgnoreCase(f, AggregateFunction.AvgName) || TextUtil.EqualsIgnoreCase(f, AggregateFunction.MedianName) || TextUtil.EqualsIgnoreCase(f, AggregateFunction.CountName)
				|| TextUtil.EqualsIgnoreCase(f, AggregateFunction.CountBigName) || TextUtil.EqualsIgnoreCase(f, AggregateFunction.MinName) || TextUtil.EqualsIgnoreCase(f, AggregateFunction.MaxName)
				|| TextUtil.EqualsIgnoreCase(f, AggregateFunction.SumName) || TextUtil.EqualsIgnoreCase(f, AggregateFunction.VarName)
				|| TextUtil.EqualsIgnoreCase(f, AggregateFunction.StdDevName) || TextUtil.EqualsIgnoreCase(f, AggregateFunction.StdDevPopName) || TextUtil.EqualsIgnoreCase(f, AggregateFunction.VarPopName);

			return g;
		}
		/// <summary>
		/// Case-insensitive match against three fixed window function names.
		/// </summary>
		public static bool IsWindowFunction(string f)
		{

			bool g = TextUtil.EqualsIgnoreCase(f, "TumblingWindow") || TextUtil.EqualsIgnoreCase(f, "HoppingWindow")
				|| TextUtil.EqualsIgnoreCase(f, "_ROW_NUMBER_");
			return g;
		}
		/// <summary>
		/// Always throws; the " for 'name'" suffix is left out when the table or its full name is
		/// null.
		/// </summary>
		public static void ThrowAmbiguousColumn(string f, EvdeFen.Sql.SqlTable g)
		{
			throw new Exception("Ambiguous column name '" + f + "' "
				+ ((g == null || g.GetFullName() == null) ? "" : " for '"
					+ g.GetFullName() + "'"));
		}
		/// <summary>
		/// Follows Ok() to the last node that has one and names that node's OO() text as the clause
		/// in the message.
		/// </summary>
		private static void ThrowWildcardNotAllowed(ISqlQueryNode f)
		{

			INode g = (f == null) ? null : f.Ok();
			while (g != null && g.Ok() != null)
				g = g.Ok();
			throw new Exception("* cannot be put into clause " + g.OO());
		}
		/// <summary>
		/// Uses ".." as the column name when no node is given, and leaves out the clause text when
		/// there is no node to climb from.
		/// </summary>
		private static void ThrowUnknownColumn(ISqlQueryNode f, Exception g)
		{
			string j = (f == null) ? ".." : f.GetName2();
			INode k = (f == null) ? null : f.Ok();
			while (k != null && k.Ok() != null)
				k = k.Ok();
			if (k != null)
				throw new Exception("Unknown column name '" + j + "'in " + k.OO(), g);
			else
				throw new Exception("Unknown column name '" + j + "'", g);
		}
		private static void ThrowNotInGroupBy(string f, string g)
		{
			SqlTextBuilder j = new SqlTextBuilder();
			j.Ym("Column or expression '").Ym(f)
			.Ym("' is invalid in the ").Ym(g)
			.Ym(" clause because it is not contained in either an aggregate function or the GROUP BY clause.");
			throw new Exception(j.ToString());
		}
		/// <summary>
		/// Copies the columns of child map g into map f; with a null f nothing happens. Wildcards
		/// in f are replaced by the child's columns, named columns in f take the state of the
		/// matching child nodes, and every Om() node of the child is then appended.
		/// </summary>
		private void MergeParentColumns(ColumnMap f, ColumnMap g, int j)
		{

			if (f == null)
				return;
			// Snapshot of f's nodes, because the loop below removes from and adds to f while it
			// runs.
			RecordList<ISqlQueryNode> k = new RecordList<ISqlQueryNode>();
			foreach (ColumnMap.ColumnEntry m in f.Values)
				foreach (ISqlQueryNode n in m.GetNodes())
					k.Add(n);
			foreach (ISqlQueryNode n in k)
			{
				string t = n.GetName2(), w = n.GetTable2().GetName();
				if (t.Equals("*"))
				{
					// Starting position for the expanded columns; it is increased once for each
					// column added.
					int aa = n.Oc();
					foreach (ColumnMap.ColumnEntry z in g.Values)
					{

						if (z.IsAmbiguous())
							ThrowAmbiguousColumn(n.GetName2(), n.GetTable2());
						// Each expanded column takes the wildcard's position and the next ones, so
						// the expansion keeps its place in the select list; a non-ambiguous parent
						// entry adds only its first non-Om node.
						// The wildcard node is removed before the expanded columns are added, so
						// the map never holds both the star and its expansion.
						f.RemoveColumn(n);
						foreach (ISqlQueryNode ab in z.GetNodes())
						{
							if (ab.Om())
								continue;
							f.AddColumn(ab.GetResultIndex(), aa++, ab);
							break;
						}
					}
					continue;
				}
				// Lookup key is the table name, a dot, then the column name; ColumnMap compares
				// keys case-insensitively.
				string ad = w + "." + t;
				if (g.ContainsKey(ad))
				{
					ColumnMap.ColumnEntry af = g.GetValue22(ad);
					if (af.IsAmbiguous())
						ThrowAmbiguousColumn(n.GetName2(), n.GetTable2());
					foreach (ISqlQueryNode ab in af.GetNodes())
					{
						if (ab.Om())
							continue;
						// Every non-Om node of the child entry is copied in turn, so when there
						// are several, the last one's state is the one kept.
						n.CopyStateFrom(ab);
					}
				}
			}
			// Om() nodes are added with position -1, which PositionFor turns into Int32.MaxValue
			// for such nodes.
			foreach (ColumnMap.ColumnEntry ag in g.Values)
				foreach (ISqlQueryNode ab in ag.GetNodes())
				{
					if (!ab.Om())
						continue;
					f.AddColumn(ab.GetResultIndex(), -1, ab);
				}
		}
		/// <summary>
		/// A column must have its table set before it is registered; position -1 lets PositionFor
		/// choose one.
		/// </summary>
		private void RegisterColumn(ISqlQueryNode f)
		{
			Assertions.Assert(f.GetTable2() != null);
			columnMap.AddColumn(o(), -1, f);
		}
		/// <summary>
		/// Binds an unqualified column to a table and registers it. With no tables in scope it
		/// throws. With one table, or when OX() is true, the first table is used. With several
		/// tables, a "*" is expanded into one clone per flattened table and the original node is
		/// not registered; any other name takes the statement's target table, or throws as
		/// ambiguous when there is none.
		/// </summary>
		protected void ResolveColumnTable(ISqlQueryNode f, RecordList<EvdeFen.Sql.SqlTable> g)
		{
			Assertions.Assert(f != null);
			Assertions.Assert(f.OH() || !TextUtil.IsNullOrEmpty(f.GetName2()));
			EvdeFen.Sql.SqlTable j = f.GetTable2();
			if (j == null)
			{
				string k = f.GetName2();
				// ThrowUnknownColumn always throws, so the code after it only runs when there is
				// at least one table.
				if (g.CountItems() == 0)
					ThrowUnknownColumn(f, null);
				if (g.CountItems() > 1 && !f.OX())
				{
					if (StringUtil2.J(k, "*"))
					{
						foreach (EvdeFen.Sql.SqlTable m in g)
						{
							RecordList<EvdeFen.Sql.SqlTable> n = FlattenTables(m);
							foreach (EvdeFen.Sql.SqlTable t in n)
							{
								ISqlQueryNode w = f.CloneCurrent(); w.SetTable(t);
								RegisterColumn(w);
							}
						}
						return;
					}
					j = statementState.GetTargetTable();
					if (j == null)
						ThrowAmbiguousColumn(k, null);
				} else
				{
					j = g.GetAt(0);
				}
				f.SetTable(j);
			}
			RegisterColumn(f);
		}
		/// <summary>
		/// Walks the join chain depth-first, adding the joined table before the current one. For a
		/// JOIN b JOIN c the list comes out as c, b, a. A table with a nested join is replaced by
		/// that nested table. A table backed by a subquery is added as is, without descending into
		/// it.
		/// </summary>
		private static void CollectJoinedTables(RecordList<EvdeFen.Sql.SqlTable> f, EvdeFen.Sql.SqlTable g)
		{
			if (g.HasJoin())
				CollectJoinedTables(f, g.GetJoin().GetTable());
			EvdeFen.Sql.SqlTable j = g.GetNestedJoin();
			EvdeFen.Sql.SqlQueryStatement k = g.GetQuery();
			if (j == null && k == null)
				f.Add(g);
			else
			{
				if (j != null)
					g = j;
				else if (k != null)
				{
					f.Add(g);
					return;
				}
				CollectJoinedTables(f, g);
			}
		}
		/// <summary>
		/// Returns the flattened tables of a nested join, or the table itself, followed by the
		/// pseudo-table of each chained cross apply in chain order.
		/// </summary>
		public static RecordList<EvdeFen.Sql.SqlTable> FlattenTables(EvdeFen.Sql.SqlTable f)
		{

			RecordList<EvdeFen.Sql.SqlTable> g = new RecordList<EvdeFen.Sql.SqlTable>();
			if (f.GetNestedJoin() != null)
				CollectJoinedTables(g, f.GetNestedJoin());
			else
				g.Add(f);
			EvdeFen.Sql.SqlCrossApply j = f.GetCrossApply();
			while (j != null)
			{
				g.Add(j.GetPseudoTable());
				j = j.GetCrossApply();
			}
			var k = g;
			return k;
		}
		/// <summary>
		/// Builds the node for one select or expression column. For a formula column, the
		/// upper-cased name chooses the node: an aggregate, DISTINCT, the value function, a
		/// pushdown of a server-side function, a window function, a FunctionExpressionColumn, or a
		/// PlainNode. The parameters are then built and added under the chosen node. Other columns
		/// become their expression, a PositionalColumn, or a ColumnReference.
		/// </summary>
		private IChildNode BuildColumnNode(EvdeFen.Sql.SqlColumn f, INode g, bool j, RecordList<EvdeFen.Sql.SqlTable> k)
		{
			IChildNode n;
			string t;
			bool w;
			IDataSession z;
			EvdeFen.Sql.IFunctionResolver aa;
			EvdeFen.Sql.IFunction ab;
			bool ad;
			TypedHashtable<string, EvdeFen.Sql.SqlTable> af;
			IChildNode ah;
			EvdeFen.Sql.SqlTable ai;
			EvdeFen.Sql.IFunction ak;
			int an;
			EvdeFen.Sql.IFormula ao;
			EvdeFen.Sql.FormulaEvaluationContext ar;
			IChildNode ax;
			if (f is EvdeFen.Sql.SqlFormulaColumn)
			{
				EvdeFen.Sql.SqlFormulaColumn m = (EvdeFen.Sql.SqlFormulaColumn)f;
				n = null;
				t = m.GetColumnName();
				if (t != null)
					t = t.ToUpper();
				w = false;

				if (IsAggregateName(t))
				{
					// Throws the nested-aggregate error when the parent g exists and g.Ot() is
					// true.
					if (g != null && g.Ot())
						throw new Exception("Cannot perform an aggregate function on an expression containing an aggregate");
					n = new AggregateColumn(m, g);
				} else if (TextUtil.EqualsIgnoreCase(t, "DISTINCT"))
				{
					n = new DistinctExpression(m, g);
				} else if (TextUtil.EqualsIgnoreCase(t, ValueFuncNode.FunctionName))
				{
					n = new ValueFuncNode(t, g);
				} else
				{
					z = this.K();
					aa = z.GetFunctionResolver(this.v());
					ab = aa.ResolveFunction(m);
					Assertions.Assert(ab != null);
					ad = false;
					if (ab != null && ab.IsServerSideFunction())
					{
						af = new TypedHashtable<string, EvdeFen.Sql.SqlTable>();
						// These parameter nodes only serve to collect table aliases; they are not
						// attached to anything.
						foreach (EvdeFen.Sql.SqlExpression ag in m.GetParameters())
						{
							ah = this.BuildExpression(ag, m.GetAlias(), null, null, j, k);
							CollectTableAliases(ah, af);
						}
						// If every parameter refers to exactly one table alias, the whole call is
						// pushed down to that table.
						if (af.GetCount() == 1)
						{
							ai = null;
							foreach (EvdeFen.Sql.SqlTable aj in af.GetValues())
							{
								ai = aj;
								break;
							}
							return new FormulaColumnPushdown(m, g, ai);
						}
						// If the parameters refer to no alias and only one table is in scope, that
						// table takes the pushdown.
						if (af.GetCount() == 0 && k.CountItems() == 1)
						{
							ai = k.GetAt(0);
							return new FormulaColumnPushdown(m, g, ai);
						}
						ak = null;
						// A failing lookup is treated the same as a missing function, which leads
						// to the unsupported-clause error below.
						try
						{
							ak = aa.Lookup(t, 1, null);
						} catch (Exception)
						{
						}
						an = m.GetParameters().Size();
						// Otherwise the function must be known locally for this argument count. A
						// call with two parameters to a function that accepts 1 to 1 arguments
						// throws.
						if (ak == null || ak.GetMinArgs() > an
							|| ak.GetMaxArgs() < an)
							throw new Exception("Statement clause with server-side function is not supported: "
								+ EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildExpr(m));
						ad = true;
					} else if (IsWindowFunction(t))
					{
						n = WindowFunction.CreateWindowFunction(m, g);
						m = ((WindowFunction)n).GetFormulaColumn();
					}
					// Without a server-side function, the parent decides: ValueFuncNode, or Ot(),
					// Om(), Oj() or OQ() on it, selects the expression-column branch.
					if (!ad)
						ad = g != null
							&& (g is ValueFuncNode || g.Ot() || g.Om() || g.Oj() || g.OQ());
					if (ad)
					{
						if (IsWindowFunction(t))
						{
							n = WindowFunction.CreateWindowFunction(m, g);
							m = ((WindowFunction)n).GetFormulaColumn();
						} else
						{
							ao = FormulaBuilder.Default.Build(m);
							ar = z.GetFormulaContext();
							n = new FunctionExpressionColumn(m, ao, t, g, ar);
						}
					} else
					{
						// w records the PlainNode case; its parameters are then built with no
						// parent before being added to it.
						n = new PlainNode(t, g);
						w = true;
					}
				}
				foreach (EvdeFen.Sql.SqlExpression ag in m.GetParameters())
				{
					ah = this.BuildExpression(ag, m.GetAlias(), (w ? null : n), null, j, k);
					n.wX(null, ah);
				}
				ax = n;
			} else
			{
				EvdeFen.Sql.SqlExpression ay = f.GetExpr();
				if (ay != null)
				{
					ax = this.BuildExpression(ay, f.GetAlias(), g, null, j, k);
				} else if (f is EvdeFen.Sql.SqlGeneralColumn)
				{
					// A wildcard whose table alias starts with this fixed prefix is bound by
					// position 0 instead of by name.
					if (f is EvdeFen.Sql.SqlWildcardColumn && f.GetTable() != null
						&& f.GetTable().GetAlias() != null
						&& f.GetTable().GetAlias().StartsWith("mq1234567890"))
						ax = new PositionalColumn(0, f.GetColumnName(), f.GetTable());
					else
						ax = new ColumnReference(f, g, f.GetTable());
				} else
					throw new Exception("Not supported clause: " + f.GetColumnName());
			}
			return ax;

		}
		/// <summary>
		/// Recurses over all Ou() children and collects the aliases of their tables, upper-cased,
		/// leaving out the constant marker alias; the count of distinct keys decides pushdown
		/// above.
		/// </summary>
		private void CollectTableAliases(INode f, TypedHashtable<string, EvdeFen.Sql.SqlTable> g)
		{
			EvdeFen.Sql.SqlTable k;
			string m;
			if (f.Ou() != null)
				foreach (IChildNode t in f.Ou())
					CollectTableAliases(t, g);
			if (f is ISqlQueryNode)
			{
				k = ((ISqlQueryNode)f).GetTable2();
				if (k != null)
				{
					m = k.GetAlias();
					if (m != null && !StringUtil2.J(m, ColumnExpression.ConstantMarker))
						g.Put(m.ToUpper(), k);
				}
			}
		}
		/// <summary>
		/// Builds a condition node with its operands as children. A criteria with only one side
		/// gets a boolean true literal for the missing side, so a lone X becomes a comparison of
		/// true with X. Only the NOT operand receives the join k. EXISTS becomes a
		/// CorrelatedSubQuery over the subquery's outer references.
		/// </summary>
		private IChildNode BuildConditionNode(EvdeFen.Sql.SqlConditionNode f, string g, INode j,
			EvdeFen.Sql.SqlJoin k, bool m, RecordList<EvdeFen.Sql.SqlTable> n)
		{
			LogicalConditionNode t;
			CriteriaNode w;
			EvdeFen.Sql.SqlExpression z, aa;
			IChildNode ab, ad;
			NotCondition af;
			EvdeFen.Sql.SqlQueryStatement ag;
			RecordList<ISqlQueryNode> ah;
			EvdeFen.Sql.SqlSubQueryExpression ai;
			IChildNode aj, ak;
			if (f is EvdeFen.Sql.SqlCondition)
			{
				t = new LogicalConditionNode((EvdeFen.Sql.SqlCondition)f, j, k, m);
				t.SetLeft(this.BuildExpression(((EvdeFen.Sql.SqlCondition)f).GetLeft(), null, (INode)t, null, m,
					n));
				t.SetRight(this.BuildExpression(((EvdeFen.Sql.SqlCondition)f).GetRight(), null, (INode)t, null, m,
					n));
				ak = t;
			} else if (f is EvdeFen.Sql.SqlCriteria)
			{
				w = new CriteriaNode((EvdeFen.Sql.SqlCriteria)f, j, k, m);
				z = ((EvdeFen.Sql.SqlCriteria)f).GetLeft();
				aa = ((EvdeFen.Sql.SqlCriteria)f).GetRight();
				if (z == null && aa != null)
					z = new EvdeFen.Sql.SqlValueExpression(
						EvdeFen.Sql.SqlValueType.BOOLEAN, "true");
				if (aa == null && z != null)
					aa = new EvdeFen.Sql.SqlValueExpression(
						EvdeFen.Sql.SqlValueType.BOOLEAN, "true");
				ab = this.BuildExpression(z, null, (INode)w, null, m, n);
				ad = this.BuildExpression(aa, null, (INode)w, null, m, n);
				w.SetLeft(ab);
				w.SetRight(ad);
				ak = w;
			} else if (f is EvdeFen.Sql.SqlConditionNot)
			{
				af = new NotCondition((EvdeFen.Sql.SqlConditionNot)f, j, k, m);
				af.ReplaceOperand(null, this.BuildExpression(((EvdeFen.Sql.SqlConditionNot)f).GetCondition(), null,
					(INode)af, k, m, n));
				ak = af;
			} else if (f is EvdeFen.Sql.SqlConditionExists)
			{
				ag = ((EvdeFen.Sql.SqlConditionExists)f).GetSubQuery();
				ah = this.GetOuterReferences(ag, n);
				ai = new EvdeFen.Sql.SqlSubQueryExpression(ag);
				aj = new CorrelatedSubQuery(ah, ai, g, j, m, context, statementState);
				ak = aj;
			} else
			{
				throw new Exception(
					"Expression is not supported by condition clause: " + f.ToString());
			}
			return ak;
		}
		/// <summary>
		/// Finds the column nodes of the subquery that refer to tables of the outer query. A fresh
		/// resolver with no parent is run over the subquery. The subquery's own FROM aliases are
		/// recorded in lower case along its join chain. An outer table is skipped when the subquery
		/// reuses its alias for a table with the same name. For the other outer tables, the nodes
		/// that k.OX returns for their alias are collected. For example, with outer alias o on
		/// Orders, the subquery FROM Orders o hides it, but FROM Items i does not.
		/// </summary>
		private RecordList<ISqlQueryNode> GetOuterReferences(EvdeFen.Sql.SqlQueryStatement f, RecordList<EvdeFen.Sql.SqlTable> g)
		{
			ColumnResolver2 j = new ColumnResolver2(this.K(), context, f, null, statementState);
			IJoinPlan k = new SelectQueryBuilder();
			j.S(k);
			k.BO(statementState, null);
			TypedHashtable<string, EvdeFen.Sql.SqlTable> m = new TypedHashtable<string, EvdeFen.Sql.SqlTable>();
			EvdeFen.Sql.SqlTable n = f.GetTable();
			while (n != null)
			{
				string t = n.GetAlias();
				if (!TextUtil.IsNullOrEmpty(t))
					m.Put((n.GetAlias()).ToLower(), n);
				EvdeFen.Sql.SqlJoin w = n.GetJoin();
				n = (w == null) ? null : w.GetTable();
			}
			RecordList<ISqlQueryNode> z = new RecordList<ISqlQueryNode>();
			foreach (EvdeFen.Sql.SqlTable aa in g)
			{
				string t = aa.GetAlias();
				if (!TextUtil.IsNullOrEmpty(t))
					t = t.ToLower();
				if (m.ContainsKey(t))
				{
					n = m.GetItem(t);
					if (TextUtil.EqualsIgnoreCase(aa.GetName(), n.GetName()))
						continue;
				}
				RecordList<ISqlQueryNode> ab = k.OX(aa.GetAlias());
				foreach (ISqlQueryNode ad in ab)
					z.Add(ad);
			}
			RecordList<ISqlQueryNode> af = z;
			return af;
		}
		/// <summary>
		/// Dispatches on the expression kind; a null expression is treated as a SQL NULL literal.
		/// </summary>
		private IChildNode BuildExpression(EvdeFen.Sql.SqlExpression f, string g, INode j,
			EvdeFen.Sql.SqlJoin k, bool m, RecordList<EvdeFen.Sql.SqlTable> n)
		{
			EvdeFen.Sql.SqlQueryStatement t;
			bool w;
			int z;
			RecordList<ISqlQueryNode> aa;
			bool ab;
			IChildNode ad;
			if (f == null)
				f = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance());
			if (f is EvdeFen.Sql.SqlColumn)
				ad = this.BuildColumnNode((EvdeFen.Sql.SqlColumn)f, j, m, n);
			else if (f is EvdeFen.Sql.SqlConditionNode)
				ad = this.BuildConditionNode((EvdeFen.Sql.SqlConditionNode)f, g, j, k, m, n);
			else if (f is EvdeFen.Sql.SqlValueExpression)
				ad = new ParameterReference((EvdeFen.Sql.SqlValueExpression)f, j, g);
			else if (f is EvdeFen.Sql.SqlSubQueryExpression
				&& ((EvdeFen.Sql.SqlSubQueryExpression)f).GetQuery() is EvdeFen.Sql.SqlSelectStatement)
			{
				t = ((EvdeFen.Sql.SqlSubQueryExpression)f).GetQuery();
				// A SELECT subquery on the right of an IN-style criteria becomes a list subquery:
				// InListSubQuery for one column, MultiColumnInSubQuery carrying the column count
				// otherwise.
				w = j != null && (j is CriteriaNode)
					&& ((CriteriaNode)j).IsInSelect();
				if (w)
				{
					z = ((EvdeFen.Sql.SqlSelectStatement)t).GetColumns().Size();
					ad = z == 1 ? (IChildNode)new InListSubQuery(
						(EvdeFen.Sql.SqlSubQueryExpression)f, g, j, m, context, statementState)
						: new MultiColumnInSubQuery((EvdeFen.Sql.SqlSubQueryExpression)f, g, j, m,
							context, statementState, z);
				} else
				{
					aa = this.GetOuterReferences(t, n);
					// A subquery with no outer references is scalar. One with outer references
					// becomes an ExistsSubQuery whose first argument is true whenever it has a
					// parent node.
					if (aa == null || aa.CountItems() == 0)
						ad = new ScalarSubQuery(
							(EvdeFen.Sql.SqlSubQueryExpression)f, g, j, m, context, statementState);
					else
					{
						ab = j == null;
						ad = new ExistsSubQuery(!ab, aa,
							(EvdeFen.Sql.SqlSubQueryExpression)f, g, j, m, context,
							statementState);
					}
				}
			} else if (f is EvdeFen.Sql.SqlExpressionList)
				ad = this.BuildExpressionList((EvdeFen.Sql.SqlExpressionList)f, g, j, k, m, n);
			else
			{
				throw new Exception(
					"Expression is not supported: " + f.ToString());
			}
			return ad;
		}
		/// <summary>
		/// Each list element is built with the InTargetsCriteria as its parent; InitFlags runs only
		/// after all children are added.
		/// </summary>
		private IChildNode BuildExpressionList(EvdeFen.Sql.SqlExpressionList f, string g, INode j,
			EvdeFen.Sql.SqlJoin k, bool m, RecordList<EvdeFen.Sql.SqlTable> n)
		{
			EvdeFen.Sql.SqlExpression[] t = f.GetExprList();
			InTargetsCriteria w = new InTargetsCriteria(j);
			foreach (EvdeFen.Sql.SqlExpression z in t)
				w.ReplaceChild(null, this.BuildExpression(z, g, w, k, m, n));
			w.InitFlags();
			IChildNode aa = w;
			return aa;
		}
		/// <summary>
		/// Collects the ISqlQueryNode leaves under f, children before the node itself. When g is a
		/// select list, a leaf that names a select item, either by a 1-based ORDER BY number or by
		/// alias, is replaced in its parent by that item's built expression, and the leaves are
		/// collected from the replacement instead. An empty list is returned for a null node.
		/// </summary>
		protected RecordList<ISqlQueryNode> BuildSelectItems(INode f, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> g,
			EvdeFen.Sql.SqlJoin j, bool k, RecordList<EvdeFen.Sql.SqlTable> m)
		{
			RecordList<ISqlQueryNode> n = new RecordList<ISqlQueryNode>();
			if (f == null)
				return n;
			RecordList<IChildNode> t = f.Ou();
			if (t != null)
			{
				// Copied to an array because replacing a child below changes the parent's child
				// list during the walk.
				IChildNode[] w = t.ToTypedArray(typeof(IChildNode));
				foreach (IChildNode z in w)
					n.AddRange(BuildSelectItems(z, g, j, k, m));
			}
			// A CorrelatedSubQuery is never returned as a leaf, though its children have already
			// been walked above.
			if (f is ISqlQueryNode && !(f is CorrelatedSubQuery))
			{
				ISqlQueryNode aa = (ISqlQueryNode)f;
				int ab = -1;
				if (aa.OQ())
				{
					ab = ParsePosition(aa.OR());
					if (ab >= 0)
					{
						// For example, ORDER BY 2 with three select items gives index 1, while 0
						// or 4 throws.
						if (ab == 0 || ab > g.Size())
							throw new Exception("The ORDER BY position number "
								+ ab
								+ " is out of range of the number of items in the select list.");
						ab--;
					}
				}
				if (ab < 0 && (aa.OQ() || aa.Oj() || aa.OY()))
					ab = this.FindSelectColumnIndex(aa, g);
				if (ab >= 0)
				{
					EvdeFen.Sql.SqlColumn ad = g.Get(ab);
					INode af = f.Ok();
					IChildNode ag = this.BuildExpression(ad, ad.GetAlias(), af, j, k, m);
					if (af != null)
						af.wX(aa, ag);
					// The replacement is walked with a null select list, so alias substitution is
					// not applied to it again.
					n = BuildSelectItems(ag, null, j, k, m);
				} else
				{
					n.Add(aa);
				}
			}
			return n;
		}
		private EvdeFen.Sql.SqlTable JoinFromTables(EvdeFen.Sql.SqlStatement f, EvdeFen.Sql.SqlTable g)
		{
			EvdeFen.Sql.SqlTable j = ResolveFromClause(f, g);
			return j;
		}
		private void ApplyGroupAndOrder(EvdeFen.Sql.SqlStatement f, RecordList<EvdeFen.Sql.SqlTable> g)
		{
			orderNotGrouped = this.BuildGroupAndOrder(this.GetGroupByExpressions(f), this.GetOrderByExpressions(f), g, GetSelectColumns(f));
		}
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> GetGroupByExpressions(EvdeFen.Sql.SqlStatement f)
		{
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> g = this.GetGroupBy(f);
			return g;
		}
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> GetOrderByExpressions(EvdeFen.Sql.SqlStatement f)
		{
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> g = this.GetOrderBy2(f);
			return g;
		}
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> GetSelectColumns(EvdeFen.Sql.SqlStatement f)
		{
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> g = this.GetColumnList(f);
			return g;
		}
		private void ApplyHaving(EvdeFen.Sql.SqlStatement f, RecordList<EvdeFen.Sql.SqlTable> g)
		{
			this.ApplyHavingClause(f, g);
		}
		private void ApplyPaging(EvdeFen.Sql.SqlStatement f, IJoinPlan g)
		{
			this.ApplyLimitOffset(f, g);
		}
		/// <summary>
		/// JoinTables asserts exactly one table, so an empty list skips it.
		/// </summary>
		private void ApplyJoins(RecordList<EvdeFen.Sql.SqlTable> f)
		{
			if (f.CountItems() > 0)
			{
				this.JoinTables(f);
			}
		}
		private void ApplySelectColumns(EvdeFen.Sql.SqlStatement f, RecordList<EvdeFen.Sql.SqlTable> g)
		{
			this.ApplyColumns(f.GetColumns(), g);
		}
		/// <summary>
		/// Finds the select item whose alias matches the node's OR() text, case-insensitively. When
		/// both the node's table and the item's table have aliases, a matching pair returns at once
		/// and a differing pair is skipped. Other matches become candidates, and a second candidate
		/// throws as ambiguous: two items aliased total against ORDER BY total. Returns -1 when
		/// nothing matches or there is no list.
		/// </summary>
		private int FindSelectColumnIndex(ISqlQueryNode f, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> g)
		{
			if (g == null)
				return -1;

			string j = f.OR();
			EvdeFen.Sql.SqlTable k = f.GetTable2();
			string m = k == null ? null : k.GetAlias();
			int n = -1, t = -1;
			foreach (EvdeFen.Sql.SqlColumn w in g)
			{
				n++;
				if (TextUtil.EqualsIgnoreCase(j, w.GetAlias()))
				{
					if (m != null)
					{
						EvdeFen.Sql.SqlTable z = w.GetTable();
						if (z != null)
						{
							string aa = z.GetAlias();
							if (!TextUtil.IsNullOrEmpty(aa))
							{
								if (TextUtil.EqualsIgnoreCase(aa, m))
									return n;
								else
									continue;
							}
						}
					}
					if (t >= 0)
						ThrowAmbiguousColumn(j, k);
					t = n;
				}
			}
			return t;
		}
		/// <summary>
		/// Builds the ORDER BY and GROUP BY clauses and returns true when ORDER BY cannot be served
		/// by the grouping. With neither clause present it returns false. With only GROUP BY it
		/// returns false. With only ORDER BY it returns true when any ORDER BY node reports Ot().
		/// </summary>
		private bool BuildGroupAndOrder(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> f,
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> g, RecordList<EvdeFen.Sql.SqlTable> j,
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> k)
		{
			if ((f == null || f.Size() == 0)
				&& (g == null || g.Size() == 0))
				return false;
			RecordList<ISqlQueryNode> m = null;
			OrderingClause n = null;
			TypedHashtable<INode, EvdeFen.Sql.SqlOrderSpec> t = null;
			bool w = false;
			if (g != null && g.Size() > 0)
			{
				t = new TypedHashtable<INode, EvdeFen.Sql.SqlOrderSpec>();
				n = new OrderingClause(null, g);
				// Lets the ordering clause find the original order spec, with its settings, for
				// each built operand.
				n.SetOrderLookup(t);
				foreach (EvdeFen.Sql.SqlOrderSpec z in g)
				{
					IChildNode aa = this.BuildExpression(z.GetExpr(), null, n, null, false, j);
					n.ReplaceOperand(null, aa);
					t.Put(aa, z);
				}
				// The first pass substitutes select aliases and binds tables. The second pass
				// collects again without substitution, to test the final nodes for Ot().
				m = BuildSelectItems(n, k, null, false, j);
				foreach (ISqlQueryNode ab in m)
					this.ResolveColumnTable(ab, j);
				m = BuildSelectItems(n, null, null, false, j);
				foreach (ISqlQueryNode ad in m)
				{
					if (ad.Ot())
					{
						w = true;
						break;
					}
				}
			}
			RecordList<ISqlQueryNode> af = null;
			OrderingClause ag = null;
			if (f != null && f.Size() > 0)
			{
				// The GROUP BY clause receives the ORDER BY specs only when ORDER BY passed the
				// Ot() test.
				ag = new OrderingClause(f, w ? null : g);
				foreach (EvdeFen.Sql.SqlExpression ah in f)
				{
					IChildNode aa = this.BuildExpression(ah, null, ag, null, false, j);
					ag.ReplaceOperand(null, aa);
				}
				af = BuildSelectItems(ag, k, null, false, j);
				foreach (ISqlQueryNode ab in af)
					this.ResolveColumnTable(ab, j);
				af = this.BuildSelectItems(ag, null, null, false, j);
			}
			if (!w && m != null && af != null)
			{
				RecordList<IChildNode> ai = n.GetOperands(), aj = ag.GetOperands();
				// Every ORDER BY operand, taken from last to first, must equal (by OO) some GROUP
				// BY operand. The match is moved to the front, and the ORDER BY copy is dropped
				// from columnMap and from the clause. ORDER BY b, a over GROUP BY a, b, c leaves
				// the group order b, a, c. A first miss sets the result to true and stops, and
				// operands already folded stay removed.
				for (int ak = ai.CountItems() - 1; ak >= 0; ak--)
				{
					IChildNode am = ai.GetAt(ak);
					bool an = false;
					for (int ao = 0; ao < aj.CountItems(); ao++)
					{
						IChildNode ar = aj.GetAt(ao);
						if (((INode)am).OO((INode)ar))
						{
							ag.MoveToFront(ar);
							foreach (ISqlQueryNode at in BuildSelectItems(am, null, null, false, j))
								this.columnMap.RemoveColumn(at);
							n.RemoveOrderSpec(am);
							an = true;
							break;
						}
					}
					if (!an)
					{
						w = true;
						break;
					}
				}
			}
			return w;
		}
		/// <summary>
		/// Accepts only all-digit text, so "-1" or "2a" give -1. A digit string too large for int
		/// makes TryParse fail and leave 0, which the caller reports as out of range.
		/// </summary>
		private int ParsePosition(string f)
		{
			if (f == null || !System.Text.RegularExpressions.Regex.IsMatch(f, "^\\d+$"))
				return -1;
			int g = -1;
			int.TryParse(f, out g);
			return g;
		}
		/// <summary>
		/// Builds the condition tree and binds every column leaf to a table. A null condition does
		/// nothing. Passing a select list m turns on alias substitution, which HAVING uses and
		/// WHERE and join conditions do not.
		/// </summary>
		private void ResolveCondition(EvdeFen.Sql.SqlConditionNode f, RecordList<EvdeFen.Sql.SqlTable> g,
			EvdeFen.Sql.SqlJoin j, bool k, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> m)
		{
			INode n;
			RecordList<ISqlQueryNode> t;
			if (f == null)
				return;
			n = this.BuildExpression(f, null, null, j, k, g);
			t = BuildSelectItems(n, m, j, k, g);
			foreach (ISqlQueryNode w in t)
				this.ResolveColumnTable(w, g);
		}
		/// <summary>
		/// Checks grouping rules across all column groups. It rejects "*" in the positions tested
		/// below, and aggregates among Oj() nodes. Oj() nodes form the set that OQ() nodes
		/// (labelled ORDER BY) and HAVING candidates are checked against. The ORDER BY check runs
		/// only when some node reports Ot() or there is at least one Oj() node; the HAVING check
		/// always runs.
		/// </summary>
		private static void ValidateGroupBy(OrderedStore<string, QueryBlock> f)
		{
			bool g = false;
			System.Collections.Generic.HashSet<IChildNode> j = new System.Collections.Generic.HashSet<IChildNode>();
			System.Collections.Generic.HashSet<IChildNode> k = new System.Collections.Generic.HashSet<IChildNode>();
			System.Collections.Generic.HashSet<IChildNode> m = new System.Collections.Generic.HashSet<IChildNode>();
			foreach (QueryBlock n in f.Values)
			{
				foreach (ISqlQueryNode t in n.GetItems())
				{
					if (t.Ot())
						g = true;

					if (TextUtil.EqualsIgnoreCase(t.GetName2(), "*"))
					{
						if (t.Om() || t.Oj())
							ThrowWildcardNotAllowed(t);

						if (t.Ot())
						{
							INode w = t;
							while (w.Ok() != null)
								w = w.Ok();
							if (w.Ot() && !((KeyedJoinNode)w).kA())
								ThrowWildcardNotAllowed(t);
						}
					}
					if (t.Oj())
					{
						if (t.Ot())
							throw new Exception(
								"Cannot use an aggregate in GROUP BY clause");
						AddTopExpression(t, j);
					} else if (t.OQ())
					{
						AddTopExpression(t, k);
					} else if (!t.Ot() && !t.OH() && t.OY())
					{
						AddTopExpression(t, m);
					}
				}
			}
			if (g == true || j.Count > 0)
			{

				CheckGroupedExpressions(k, j, "ORDER BY");
			}
			CheckGroupedExpressions(m, j, "HAVING");
		}
		/// <summary>
		/// Adds the node just below the top of f's Ok() chain. For f under p under r, where r.Ok()
		/// is null, p is added; f itself is added when f.Ok() is null. The HashSet collapses
		/// repeats.
		/// </summary>
		private static void AddTopExpression(ISqlQueryNode f, System.Collections.Generic.HashSet<IChildNode> g)
		{

			IChildNode j = f;
			INode k = j;
			while (k is IChildNode && k.Ok() != null)
			{
				j = (IChildNode)k;
				k = k.Ok();
			}
			g.Add(j);
		}
		/// <summary>
		/// Skips nodes that report Ot(); for any other, an uncovered part found by FindGroupByMatch
		/// throws with that part's OO() text.
		/// </summary>
		private static void CheckGroupedExpressions(System.Collections.Generic.HashSet<IChildNode> f,
			System.Collections.Generic.HashSet<IChildNode> g, string j)
		{

			foreach (IChildNode k in f)
			{
				if (k.Ot())
					continue;
				INode m = FindGroupByMatch(k, g);
				if (m != null)
					ThrowNotInGroupBy(m.OO(), j);
			}
		}
		/// <summary>
		/// Returns the first part of f that no node in g covers, or null when f is covered.
		/// Equality by OO with any member of g, or a SubQueryOperand as f's Ok(), covers f. A node
		/// whose Ou() is null is itself uncovered. A node with an empty child list counts as
		/// covered. Children reporting OH() or Ot() are not examined. With an empty g, the first
		/// such leaf is returned.
		/// </summary>
		internal static INode FindGroupByMatch(INode f, System.Collections.Generic.HashSet<IChildNode> g)
		{

			RecordList<IChildNode> k;
			INode n;
			foreach (IChildNode w in g)
			{
				if (f.OO(w))
				{
					return null;
				}
			}
			if (f.Ok() != null && f.Ok() is SubQueryOperand)
			{
				return null;
			}
			k = f.Ou();
			if (k == null)
			{
				return f;
			}
			foreach (IChildNode z in k)
			{
				if (z.OH())
				{
					continue;
				}
				if (z.Ot())
				{
					continue;
				}
				n = FindGroupByMatch(z, g);
				if (n != null)
				{
					return n;
				}
			}
			return null;
		}
		/// <summary>
		/// Returns the map's cached groups, rebuilt only after the map has changed.
		/// </summary>
		private OrderedStore<string, QueryBlock> GetColumnGroups()
		{
			OrderedStore<string, QueryBlock> f = this.columnMap.BuildColumnGroups();
			return f;
		}
		protected override RecordList<EvdeFen.Sql.SqlTable> BuildQuery(IJoinPlan f, EvdeFen.Sql.SqlStatement g)
		{
			// The table list returned here grows inside ApplyJoins, so the joins run first and the
			// later clauses can resolve columns against every joined table.
			RecordList<EvdeFen.Sql.SqlTable> j = base.BuildQuery(f, g);
			ApplyJoins(j);
			ApplySelectColumns(g, j);
			ResolveCondition(g.GetCriteria(), j, null, false, null);
			ApplyGroupAndOrder(g, j);
			ApplyHaving(g, j);
			ApplyPaging(g, f);
			RecordList<EvdeFen.Sql.SqlTable> k = j;
			return k;
		}
		/// <summary>
		/// Clears the map so columns from a previous statement do not carry over.
		/// </summary>
		protected override void ResetForStatement(RecordList<IVisitor<IDataSession>> f)
		{
			base.ResetForStatement(f);
			columnMap.Clear();
		}
		protected override void ApplyOutput(int f, IJoinPlan g)
		{
			// Both GetColumnGroups calls return the same cached object, since validation does not
			// change the map.
			MergeParentColumns((this.ui() == null ? null : ((ColumnResolver2)this.ui()).columnMap), columnMap, f);
			ValidateGroupBy(GetColumnGroups());
			g.Bk(GetColumnGroups(), orderNotGrouped);
		}
		/// <summary>
		/// The base result is passed on to ResolveFromClause, which may rewrite a comma-separated
		/// FROM list into a join chain.
		/// </summary>
		protected override EvdeFen.Sql.SqlTable ResolveStatementTable(EvdeFen.Sql.SqlStatement f)
		{
			EvdeFen.Sql.SqlTable g = base.ResolveStatementTable(f);
			EvdeFen.Sql.SqlTable j = JoinFromTables(f, g);
			return j;
		}
		/// <summary>
		/// Each select item is built with its alias and no parent, and its leaves are bound without
		/// alias substitution.
		/// </summary>
		protected virtual void ApplyColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> f,
			RecordList<EvdeFen.Sql.SqlTable> g)
		{
			foreach (EvdeFen.Sql.SqlColumn j in f)
			{
				IChildNode k = this.BuildExpression(j, j.GetAlias(), null, null, false, g);
				RecordList<ISqlQueryNode> m = BuildSelectItems(k, null, null, false, g);
				foreach (ISqlQueryNode n in m)
					this.ResolveColumnTable(n, g);
			}
		}
		protected virtual EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> GetGroupBy(
			EvdeFen.Sql.SqlStatement f)
		{
			// The cast throws InvalidCastException for any statement that is not a
			// SqlSelectStatement; the same holds for the other overridable getters below.
			EvdeFen.Sql.SqlSelectStatement g = (EvdeFen.Sql.SqlSelectStatement)f;
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> j = g.GetGroupBy();
			return j;
		}
		protected virtual EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> GetOrderBy2(
			EvdeFen.Sql.SqlStatement f)
		{
			EvdeFen.Sql.SqlSelectStatement g = (EvdeFen.Sql.SqlSelectStatement)f;
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> j = g.GetOrderBy();
			return j;
		}
		protected virtual EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> GetColumnList(
			EvdeFen.Sql.SqlStatement f)
		{
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> g = f.GetColumns();
			return g;
		}
		protected virtual void ApplyHavingClause(EvdeFen.Sql.SqlStatement f,
			RecordList<EvdeFen.Sql.SqlTable> g)
		{
			EvdeFen.Sql.SqlSelectStatement j = (EvdeFen.Sql.SqlSelectStatement)f;
			ResolveCondition(j.GetHavingClause(), g, null, true, f.GetColumns());
		}
		protected virtual void ApplyLimitOffset(EvdeFen.Sql.SqlStatement f, IJoinPlan g)
		{

			EvdeFen.Sql.SqlSelectStatement j = (EvdeFen.Sql.SqlSelectStatement)f;
			g.kA(j.GetLimit());
			g.kD(j.GetOffset());
		}
		/// <summary>
		/// Walks the join chain of the single root table. Each joined table is appended before its
		/// ON condition is resolved, so for a JOIN b JOIN c, b's condition sees a and b and c's
		/// sees all three.
		/// </summary>
		protected virtual void JoinTables(RecordList<EvdeFen.Sql.SqlTable> f)
		{
			Assertions.Assert(f.CountItems() == 1);
			EvdeFen.Sql.SqlTable g = f.GetAt(0);
			EvdeFen.Sql.SqlJoin j = g.GetJoin();
			while (j != null)
			{
				g = j.GetTable();
				f.Add(g);
				ResolveCondition(j.GetCondition(), f, j, false, null);
				j = g.GetJoin();
			}
		}
		/// <summary>
		/// When the first table has no explicit join and the FROM list has more than one table, it
		/// rewrites the list into right-nested INNER joins built from the last table backward. The
		/// WHERE criteria go only on the first join built. FROM a, b, c WHERE p gives a joined to
		/// (b joined to c on p). The copies drop the nested join and formula column.
		/// </summary>
		protected virtual EvdeFen.Sql.SqlTable ResolveFromClause(EvdeFen.Sql.SqlStatement f,
			EvdeFen.Sql.SqlTable g)
		{

			EvdeFen.Sql.SqlSelectStatement j = (EvdeFen.Sql.SqlSelectStatement)f;
			EvdeFen.Sql.SqlConditionNode k = f.GetCriteria();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> m = j.GetTables();
			if (g.GetJoin() == null && m.Size() > 1)
			{
				EvdeFen.Sql.SqlTable n = m.Get(m.Size() - 1);
				for (int t = m.Size() - 2; t >= 0; t--)
				{
					EvdeFen.Sql.SqlJoin w = new EvdeFen.Sql.SqlJoin(
						EvdeFen.Sql.JoinType.INNER, n, k);
					EvdeFen.Sql.SqlTable z = m.Get(t);
					z = new EvdeFen.Sql.SqlTable(z.GetCatalog(), z.GetSchema(),
						z.GetName(), z.GetAlias(), w, (EvdeFen.Sql.SqlTable)null, z.GetQuery(), (EvdeFen.Sql.SqlFormulaColumn)null,
						z.GetCrossApply());
					n = z;
					k = null;
				}
				g = n;
			}
			EvdeFen.Sql.SqlTable aa = g;
			return aa;
		}

		/// <summary>
		/// Case-insensitive map from the key "Os() text, a dot, OR() text" to the nodes sharing
		/// that key; any add or remove drops the cached groups.
		/// </summary>
		public sealed class ColumnMap : OrderedStore<string, ColumnMap.ColumnEntry>
		{
			private OrderedStore<string, QueryBlock> groups = null;
			/// <summary>
			/// Counter for automatic positions: -1 at first, then 9999, 19999 and so on.
			/// </summary>
			private int lastPosition = -1;


			public ColumnMap() : base(new CaseInsensitiveComparer()) 
			{ }

			/// <summary>
			/// Holds the nodes registered under one key.
			/// </summary>
			public sealed class ColumnEntry
			{
				private RecordList<ISqlQueryNode> columns = new RecordList<ISqlQueryNode>();

				public ColumnEntry()
				{ }
				/// <summary>
				/// Stores a clone made by CloneWith(f, this), not j itself, after calling Ow(g) on
				/// it. When j.Ok() is not null, wX is called on that node with j and the clone. To
				/// remove the column later, pass the stored clone.
				/// </summary>
				public void AddNode(int f, int g, ISqlQueryNode j)
				{
					Assertions.Assert(j != null);
					INode k = j.Ok();
					ISqlQueryNode m = j.CloneWith(f, this);
					m.Ow(g);
					if (k != null)
						k.wX(j, m);
					columns.Add(m);
				}
				/// <summary>
				/// Om() nodes are not counted; two or more other nodes make the key ambiguous.
				/// </summary>
				public bool IsAmbiguous()
				{
					int f = 0;
					foreach (ISqlQueryNode g in columns)
						if (!g.Om()) 
							f++;
					bool j = f > 1;
					return j;
				}
				/// <summary>
				/// Returns the live list, so RemoveColumn's removals go straight into the entry.
				/// </summary>
				public RecordList<ISqlQueryNode> GetNodes()
				{
					RecordList<ISqlQueryNode> f = columns;
					return f;
				}
			}

			/// <summary>
			/// Om(), Oj() or OQ() nodes get Int32.MaxValue. Otherwise a non-negative f is kept, and
			/// a negative f takes the next automatic position.
			/// </summary>
			private int PositionFor(int f, IChildNode g)
			{
				int j;
				if (g != null && (g.Om() || g.Oj() || g.OQ()))
					j = Int32.MaxValue;
				else
				{
					if (f >= 0)
						j = f;
					else
					{
						lastPosition += 10000;
						j = lastPosition;
					}
				}
				return j;
			}
			private string MakeKey(string f, string g)
			{
				string j = g + "." + f;
				return j;
			}
			/// <summary>
			/// Adds to the existing entry for the key, or creates one.
			/// </summary>
			public void AddColumn(int f, int g, ISqlQueryNode j)
			{
				ColumnEntry k;
				string m = MakeKey(j.OR(), j.Os());
				if (ContainsKey(m))
				{
					k = GetValue22(m);
				} else
				{
					k = new ColumnEntry();
					Replace22(m, k);
				}
				k.AddNode(f, PositionFor(g, j), j);
				groups = null;
			}
			/// <summary>
			/// Finds the entry through GetLookupKey and asserts it exists. The key is removed once
			/// its last node is gone.
			/// </summary>
			public void RemoveColumn(ISqlQueryNode f)
			{
				ColumnEntry g = f.GetLookupKey();
				string j = MakeKey(f.OR(), f.Os());
				Assertions.AssertWithMessage(g != null, "Associated node is not assigned");
				g.GetNodes().Remove(f);
				if (g.GetNodes().CountItems() == 0)
					Remove(j);
				groups = null;
			}
			/// <summary>
			/// Groups every node by its table's full name, case-insensitively, in map order. The
			/// result is cached until the next add or remove.
			/// </summary>
			public OrderedStore<string, QueryBlock> BuildColumnGroups()
			{
				OrderedStore<string, QueryBlock> f;
				if (groups != null)
				{
					return groups;
				}
				f = new OrderedStore<string, QueryBlock>(new CaseInsensitiveComparer());
				foreach (ColumnEntry g in Values)
					foreach (ISqlQueryNode j in g.GetNodes())
					{
						string m = j.GetTable2().GetFullName();
						QueryBlock k;
						if (f.ContainsKey(m))
						{
							k = f.GetValue22(m);
						} else
						{
							k = new ColumnGroup();
							f.Replace22(m, k);
						}
						k.AddItem(j);
					}
				groups = f;
				return f;
			}
		}

		/// <summary>
		/// A column group whose item list is the group itself; its index is -1 until SetIndex is
		/// called.
		/// </summary>
		public sealed class ColumnGroup : RecordList<ISqlQueryNode>, QueryBlock
		{
			private int index;
			public ColumnGroup()
			{
				index = -1;
			}
			public int GetIndex()
			{
				int f = index;
				return f;
			}
			public void SetIndex(int f)
			{
				this.index = f;
			}
			public RecordList<ISqlQueryNode> GetItems()
			{
				RecordList<ISqlQueryNode> f = this;
				return f;
			}
			public void AddItem(ISqlQueryNode f)
			{
				this.Add(f);
			}
		}

		/// <summary>
		/// Column bound by list position and name rather than by expression. The value is typed
		/// UNKNOWN and carries the column name. Bind does nothing.
		/// </summary>
		sealed internal class PositionalColumn : ParameterReference
		{
			private bool resolving = false;
			public PositionalColumn(int g, string j, EvdeFen.Sql.SqlTable m)
				: base(new EvdeFen.Sql.SqlValueExpression(
					new EvdeFen.Sql.SqlValue(EvdeFen.Sql.SqlValueType.UNKNOWN, j)), null, j, j)
			{
				SetListIndex(g);
				SetColumnIndex(g);
				SetTable(m);
			}

			public override void Bind(IJoinPlan g)
			{ }

			/// <summary>
			/// While the base call runs, HasSqlExpression returns false. The finally block resets
			/// the flag even when the call throws.
			/// </summary>
			public override ColumnDescriptor ResolveValue(IMapper g)
			{
				try
				{
					resolving = true;
					return base.ResolveValue(g);
				}
				finally
				{
					resolving = false;
				}
			}

			public override bool HasSqlExpression()
			{
				bool g = !resolving;
				return g;
			}

			/// <summary>
			/// The copy keeps the list index, name and table.
			/// </summary>
			protected override ColumnExpression CreateInstance()
			{
				ColumnExpression g = new PositionalColumn(GetListIndex(), GetName2(), GetTable2());
				return g;
			}
		}
	}
}
