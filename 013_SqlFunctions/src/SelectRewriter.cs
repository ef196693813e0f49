/*
 * Rewrites a select statement for pushdown, based on which parts of the statement a
 * PushdownAnalyzer has ranked as select-list or join items. SelectRewriter maps each column of the
 * analyzed statement to the source columns it depends on. It also provides static helpers that
 * substitute columns in an expression tree, compare two trees node by node, and clone a column
 * under a new alias. JoinPushdownRewriter walks the statement's join chain and keeps the leading
 * joins that no join item stops. It moves matching AND-ed conjuncts out of inner-join conditions
 * into the WHERE clause and rebuilds the table as a nested join. It can also wrap a constant
 * column in a one-row result set.
 */
using System;
using EvdeFen.Sql;
using System.Linq;

namespace SqlFunctions
{
    internal class SelectRewriter : QueryStatementBuilder {
        public SelectRewriter(PushdownAnalyzer a)
            : base(a) {

        }
        /// <summary>
        /// Returns null here; JoinPushdownRewriter overrides this to produce a rewritten statement.
        /// </summary>
        protected override SqlQueryStatement BuildStatement(PushdownAnalyzer a) {
            SqlQueryStatement s = null;
            return s;
        }

        /// <summary>
        /// Returns null when the analyzer has no select-list items. Otherwise each statement column
        /// is keyed to the list of columns collected from it. Collection starts with g set to true,
        /// so a column inside a subtree that references a select-list item is not itself recorded.
        /// </summary>
        protected override QueryStatementBuilder.ColumnMap CreateColumnMap(PushdownAnalyzer a) {
            ItemList<object> s = a.GetRankItems(OperationRank.SelectListItem);
            if ((s == null) || (s.CountItems() == 0)) return null;
            SqlCollection<SqlColumn> se = a.GetStatement().GetColumns();
            QueryStatementBuilder.ColumnMap c1 = new QueryStatementBuilder.ColumnMap();
            foreach (SqlColumn c2 in se) {
                SqlCollection<SqlColumn> c3 = new SqlCollection<SqlColumn>();
                this.CollectColumns((SqlExpression)c2, s, c3, true);
                c1.Add(c2, c3);
            }
            return c1;
        }

        /// <summary>
        /// Walks formula parameters, both sides of conditions and criteria, negations and
        /// expression lists, adding columns to cj. While g is true, each node is tested against
        /// every item in b1. The first node that references none of them clears g for its whole
        /// subtree. Example: if the item is X, the node is F(X, Y), and FindReference reports None
        /// for Y, then F and X keep g true, and only Y is added.
        /// </summary>
        protected void CollectColumns(SqlExpression a, ItemList<object> b1, SqlCollection<SqlColumn> cj, bool g) {
            // Literal values and subqueries contribute no columns and are not descended into.
            if (a is SqlValueExpression || a is SqlSubQueryExpression) return;
            if ((g)) {
                bool df = false;
                SourceEnumerator<object> g1 = b1.GetTypedEnumerator();
                try {
                    while (g1.MoveNext()) {
                        object c1 = g1.get_Current();
                        if (PushdownAnalyzer.FindReference(a, c1) != PushdownAnalyzer.ReferenceMatch.None) {
                            df = true;
                            break;
                        }
                    }
                }
                finally {
                    if (g1 != null) {
                        ((System.IDisposable)g1).Dispose();
                    }
                }
                // Clearing g here applies to this node and is passed to every recursive call below
                // it.
                if ((!(df))) g = false;
            }
            // A column is recorded only once g is false; with g still true, the node is descended
            // into only if it is one of the composite kinds below.
            if ((!g && a is SqlColumn)) {
                cj.Add((SqlColumn)a);
            } else if ((a is SqlFormulaColumn)) {
                foreach (SqlExpression e in ((SqlFormulaColumn)a).GetParameters()) {
                    this.CollectColumns(e, b1, cj, g);
                }
            } else if ((a is SqlCondition)) {
                SqlCondition j = (SqlCondition)a;
                this.CollectColumns(j.GetLeft(), b1, cj, g);
                this.CollectColumns(j.GetRight(), b1, cj, g);
            } else if ((a is SqlCriteria)) {
                SqlCriteria s = (SqlCriteria)a;
                this.CollectColumns(s.GetLeft(), b1, cj, g);
                this.CollectColumns(s.GetRight(), b1, cj, g);
            } else if ((a is SqlConditionNot)) {
                this.CollectColumns(((SqlConditionNot)a).GetCondition(), b1, cj, g);
            } else if ((a is SqlExpressionList)) {
                SqlExpression[] mf = ((SqlExpressionList)a).GetExprList();
                for (int k = 0; k < mf.Length; k++) {
                    SqlExpression l = mf[k];
                    this.CollectColumns(l, b1, cj, g);
                }
            }
        }

        /// <summary>
        /// Returns a tree in which every column that is a key in a1 is replaced by its mapped
        /// column. The key test runs first, so a mapped formula column is swapped whole rather than
        /// rebuilt. Composite nodes are rebuilt from rewritten children. Values, subqueries and
        /// unlisted node kinds are returned as the same object.
        /// </summary>
        protected static SqlExpression RewriteExpression(SqlExpression a, TypedHashtable<SqlColumn, SqlColumn> a1) {
            if (a is SqlColumn && a1.ContainsKey((object)a)) {
                return a1.GetItem((SqlColumn)a);
            }
            if (a is SqlValueExpression || a is SqlSubQueryExpression) {
                return a;
            }
            if (a is SqlFormulaColumn) {
                SqlFormulaColumn k = (SqlFormulaColumn)a;
                SqlCollection<SqlExpression> kd = new SqlCollection<SqlExpression>();
                foreach (SqlExpression e in k.GetParameters()) {
                    SqlExpression b3 = RewriteExpression(e, a1);
                    kd.Add(b3);
                }
                // The new formula is built only from the alias and the rewritten parameters.
                SqlFormulaColumn g7 = new SqlFormulaColumn(k.GetAlias(), kd);
                return g7;
            }
            if ((a is SqlCondition)) {
                SqlCondition e1 = (SqlCondition)a;
                SqlExpression b8 = RewriteExpression(e1.GetLeft(), a1);
                SqlExpression f5 = RewriteExpression(e1.GetRight(), a1);
                SqlCondition g9 = new SqlCondition(b8, e1.GetLogicOp(), f5);
                return g9;
            }
            if ((a is SqlCriteria)) {
                SqlCriteria j = (SqlCriteria)a;
                SqlExpression b9 = RewriteExpression(j.GetLeft(), a1);
                SqlExpression f8 = RewriteExpression(j.GetRight(), a1);
                SqlCriteria g0 = new SqlCriteria(b9, j.GetOperator(), f8);
                return g0;
            }
            if ((a is SqlConditionNot)) {
                SqlConditionNot l = (SqlConditionNot)a;
                SqlExpression b0 = RewriteExpression(l.GetCondition(), a1);
                SqlConditionNot f6 = new SqlConditionNot(b0);
                return f6;
            }
            if ((a is SqlExpressionList)) {
                SqlExpressionList n1 = (SqlExpressionList)a;
                // The output array has the input's length, and i advances in step with i1, so
                // positions are kept.
                SqlExpression[] lm = new SqlExpression[n1.GetExprList().Length];
                int i = 0;
                SqlExpression[] o2 = n1.GetExprList();
                for (int i1 = 0; i1 < o2.Length; i1++) {
                    SqlExpression e3 = o2[i1];
                    SqlExpression c2 = RewriteExpression(e3, a1);
                    lm[i++] = c2;
                }
                SqlExpressionList d2 = new SqlExpressionList(lm);
                return d2;
            }
            return a;
        }

        /// <summary>
        /// Compares two trees node by node. Pairs of different kinds, or of kinds not listed here,
        /// give false. General columns match on name alone, ignoring case, so table qualifiers do
        /// not take part in the comparison.
        /// </summary>
        protected static bool AreExpressionsEqual(SqlExpression a, SqlExpression b1) {
            if (a is SqlGeneralColumn && b1 is SqlGeneralColumn) {
                return StringHelper.EqualsIgnoreCase(((SqlGeneralColumn)a).GetColumnName(), ((SqlGeneralColumn)b1).GetColumnName());
            }
            // Formula columns match when they have the same number of parameters and each pair
            // matches in order; the formula's own name is not compared.
            if ((a is SqlFormulaColumn && b1 is SqlFormulaColumn)) {
                SqlFormulaColumn f5 = (SqlFormulaColumn)a;
                SqlFormulaColumn bc = (SqlFormulaColumn)b1;
                SqlCollection<SqlExpression> j8 = f5.GetParameters();
                SqlCollection<SqlExpression> bbd = bc.GetParameters();
                if ((j8.Size() != bbd.Size())) return false;
                for (int m = 0; m < j8.Size(); m++) {
                    if (!AreExpressionsEqual(j8.Get(m), bbd.Get(m))) return false;
                }
                return true;
            }
            if ((a is SqlConstantColumn && b1 is SqlConstantColumn)) {
                return AreExpressionsEqual(((SqlConstantColumn)a).GetExpr(), ((SqlConstantColumn)b1).GetExpr());
            }
            if ((a is SqlValueExpression && b1 is SqlValueExpression)) {
                SqlValueExpression b4 = (SqlValueExpression)a;
                SqlValueExpression j7 = (SqlValueExpression)b1;
                // Two parameters match on data type, name ignoring case, and bound value.
                if ((b4.IsParameter() && j7.IsParameter())) {
                    if ((b4.GetParameterDataType() != j7.GetParameterDataType())) return false;
                    if ((!StringHelper.EqualsIgnoreCase(b4.GetParameterName(), j7.GetParameterName()))) return false;
                    return ((b4.GetParameterValue() == null) && (j7.GetParameterValue() == null)) || (b4.GetParameterValue().Equals(j7.GetParameterValue()));
                }
                // Any other pair of values is evaluated, and the two match when their value types
                // are equal and object.Equals holds on the original values. A parameter paired
                // with a non-parameter also takes this path.
                SqlValue dc1 = b4.Evaluate();
                SqlValue k8 = j7.Evaluate();
                return (dc1.GetValueType() == k8.GetValueType()) && object.Equals(dc1.GetOriginalValue(), k8.GetOriginalValue());
            }
            if ((a is SqlCondition && b1 is SqlCondition)) {
                // Logical conditions need the same operator and matching left and right sides, in
                // the same order; swapped operands do not match.
                return ((SqlCondition)a).GetLogicOp() == ((SqlCondition)b1).GetLogicOp() && AreExpressionsEqual(((SqlCondition)a).GetLeft(), ((SqlCondition)b1).GetLeft()) && AreExpressionsEqual(((SqlCondition)a).GetRight(), ((SqlCondition)b1).GetRight());
            }
            if ((a is SqlCriteria && b1 is SqlCriteria)) {
                return ((SqlCriteria)a).GetOperator() == ((SqlCriteria)b1).GetOperator() && AreExpressionsEqual(((SqlCriteria)a).GetLeft(), ((SqlCriteria)b1).GetLeft()) && AreExpressionsEqual(((SqlCriteria)a).GetRight(), ((SqlCriteria)b1).GetRight());
            }
            if ((a is SqlConditionNot && b1 is SqlConditionNot)) {
                SqlConditionNot l8 = (SqlConditionNot)a;
                SqlConditionNot h5 = (SqlConditionNot)b1;
                return AreExpressionsEqual(l8.GetCondition(), h5.GetCondition());
            }
            if ((a is SqlExpressionList && b1 is SqlExpressionList)) {
                SqlExpressionList k1 = (SqlExpressionList)a;
                SqlExpressionList il = (SqlExpressionList)b1;
                if ((k1.GetExprList().Length != il.GetExprList().Length)) return false;
                for (int d1 = 0; d1 < k1.GetExprList().Length; d1++) {
                    if (!AreExpressionsEqual(k1.GetExprList()[d1], il.GetExprList()[d1])) return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Formula and general columns are rebuilt with alias ab1 and a true flag; the formula's
        /// parameter collection is cloned. Any other column kind is cloned as it is, and ab1 is not
        /// applied to it.
        /// </summary>
        protected static SqlColumn CloneColumnWithAlias(SqlColumn a, string ab1) {
            SqlColumn b;
            if ((a is SqlFormulaColumn)) {
                b = new SqlFormulaColumn(a.GetColumnName(), ab1, (SqlCollection<SqlExpression>)((SqlFormulaColumn)a).GetParameters().Clone(), true, ((SqlFormulaColumn)a).GetOverClause());
            } else if ((a is SqlGeneralColumn)) {
                b = new SqlGeneralColumn(a.GetTable(), a.GetColumnName(), ab1, a.GetValueExpr(), true);
            } else {
                b = (SqlColumn)a.Clone();
            }
            return b;
        }
    }

    internal class BaseSelectRewriter : SelectRewriter {
        public BaseSelectRewriter(PushdownAnalyzer a)
            : base(a) {

        }
    }
    internal class JoinPushdownRewriter : BaseSelectRewriter {

        public JoinPushdownRewriter(PushdownAnalyzer a)
            : base(a) {

        }
        /// <summary>
        /// Returns null unless the column is a constant column whose name starts with the fixed
        /// prefix below. Otherwise it returns a result set holding that constant's value.
        /// </summary>
        public static IResultSet TryCreateConstantResultSet(SqlColumn a) {
            if ((a == null) || (!(a is SqlConstantColumn)))
                return null;
            SqlConstantColumn mwd = (SqlConstantColumn)a;
            string aba = mwd.GetColumnName();
            if ((aba == null || !(aba.StartsWith("C0123456790"))))
                return null;
            return new ConstantResultSet(mwd);
        }

        /// <summary>
        /// Returns null for non-select statements, when there are no join items, or when there is
        /// no root table. The join chain is walked from the root table, and each join is kept in
        /// mj, with its possibly reduced condition in m, until a join item stops the walk.
        /// </summary>
        protected override SqlQueryStatement BuildStatement(PushdownAnalyzer a) {
            SqlStatement statement = a.GetStatement();
            if (!(statement is SqlSelectStatement))
                return null;
            ItemList<object> O = a.GetRankItems(OperationRank.Join);
            if ((O == null) || (O.CountItems() == 0))
                return null;
            SqlTable fd = statement.GetTable();
            if (fd == null)
                return null;
            // All changes below are made on this clone of the statement.
            SqlSelectStatement ms = (SqlSelectStatement)statement.Clone();
            SqlCollection<SqlJoin> mj = new SqlCollection<SqlJoin>();
            ItemList<SqlConditionNode> m = new ItemList<SqlConditionNode>();
            SqlConditionNode dg = null;
            // fd moves to each join's table, so the walk follows the chain one link at a time.
            while (fd != null && fd.GetJoin() != null) {
                SqlJoin aa = fd.GetJoin();
                fd = aa.GetTable();
                bool de = true;
                SqlConditionNode e1 = aa.GetCondition();
                SourceEnumerator<object> mj1 = O.GetTypedEnumerator();
                try {
                    while (mj1.MoveNext()) {
                        object va = mj1.get_Current();
                        // An item that is the join itself or its whole condition stops the walk,
                        // and this join is not kept.
                        if (((object)aa == va) || ((object)e1 == va)) {
                            de = false;
                            break;
                        }
                        // Items that the current condition does not partially reference are passed
                        // over.
                        if ((PushdownAnalyzer.FindReference((SqlExpression)e1, va) != PushdownAnalyzer.ReferenceMatch.Partial))
                            continue;
                        // A conjunct is taken out only from an inner join; a partial match on any
                        // other join type stops the walk.
                        if ((aa.GetJoinType() != JoinType.INNER)) {
                            de = false;
                            break;
                        }
                        SqlConditionNode[] bf = this.SplitCondition(e1, va);
                        if ((bf == null)) {
                            de = false;
                            break;
                        }
                        // Conjuncts taken out are ANDed in the order found. Example: p1 from the
                        // first join and then p2 from a later one give p1 AND p2.
                        dg = (dg == null) ? bf[0] : new SqlCondition((SqlExpression)dg, SqlLogicalOperator.And, (SqlExpression)bf[0]);
                        // The rest of the condition replaces e1, so later items are matched
                        // against what is left.
                        e1 = bf[1];
                    }
                }
                finally {
                    if (mj1 != null) {
                        ((System.IDisposable)mj1).Dispose();
                    }
                }
                if ((!(de)))
                    break;
                mj.Add(aa);
                m.Add(e1);
            }
            // Nothing is rewritten if the first join already stopped the walk.
            if ((mj.Size() == 0))
                return null;
            SqlJoin ag = null;
            // Rebuilds the kept chain from the end backward. Example: for kept tables T1 then T2,
            // T2 is cloned with no join and wrapped as INNER JOIN T2 ON c1. T1 is then cloned onto
            // that and wrapped as INNER JOIN T1 ON c0. Every rebuilt join is INNER.
            for (int kj = mj.Size() - 1; kj >= 0; kj--) {
                SqlTable fb = CloneTableWithJoin(mj.Get(kj).GetTable(), ag);
                SqlConditionNode cond = m.GetItem(kj);
                ag = new SqlJoin(JoinType.INNER, fb, cond);
            }
            SqlTable bc = CloneTableWithJoin(ms.GetTable(), ag);
            // e6 is the last kept table in the original chain. Its join, if present, is the one
            // that stopped the walk.
            SqlTable e6 = mj.Get(mj.Size() - 1).GetTable();
            // c2 is the table beyond that stopping join. If the whole chain was kept, c2 is a
            // placeholder subquery selecting NULL under a unique column name, with a unique table
            // name.
            SqlTable c2 = (e6.GetJoin() != null) ? e6.GetJoin().GetTable() : new SqlTable(SqlParser.Parse("SELECT NULL AS " + QueryStatementBuilder.MakeUniqueName("")).GetSelect(), QueryStatementBuilder.MakeUniqueName("NESTED_QUERY"), null);
            SqlJoin c3 = new SqlJoin(JoinType.INNER, c2, null);
            // The rebuilt chain bc and the inner join c3 to c2, which has no condition, are placed
            // under a new table with a unique NESTED_JOIN name.
            SqlTable e7 = new SqlTable(null, null, QueryStatementBuilder.MakeUniqueName("NESTED_JOIN"), null, c3, bc, null, null);
            ms.SetTable(e7);
            SqlConditionNode m2 = ms.GetCriteria();
            // Conjuncts taken from join conditions are ANDed after any existing WHERE criteria, or
            // become the criteria when there were none.
            if ((dg != null)) {
                if ((m2 != null)) {
                    ms.SetCriteria(new SqlCondition((SqlExpression)m2, SqlLogicalOperator.And, (SqlExpression)dg));
                } else {
                    ms.SetCriteria(dg);
                }
            }
            return (SqlQueryStatement)ms;
        }

        /// <summary>
        /// Copies every part of the table except its join, which is replaced by d; a null d gives a
        /// table with no join.
        /// </summary>
        public static SqlTable CloneTableWithJoin(SqlTable a, SqlJoin d) {
            SqlTable ah = new SqlTable(a.GetCatalog(), a.GetSchema(), a.GetName(), a.GetAlias(), d, a.GetNestedJoin(), a.GetQuery(), a.GetTableValueFunction(), a.GetCrossApply());
            return ah;
        }

        /// <summary>
        /// Splits an AND condition into the conjunct that is the same object as g and everything
        /// else, returned as [match, rest]. Returns null for non-AND conditions, for operands that
        /// are not condition nodes, or when no match is found. Example: for (A AND B) AND C with g
        /// = B, the left side splits into [B, A], and the result is [B, A AND C].
        /// </summary>
        private SqlConditionNode[] SplitCondition(SqlConditionNode a, object g) {
            if (!(a is SqlCondition))
                return null;
            SqlCondition s = (SqlCondition)a;
            if ((s.GetLogicOp() != SqlLogicalOperator.And))
                return null;
            SqlExpression h = s.GetLeft();
            if ((!(h is SqlConditionNode)))
                return null;
            SqlConditionNode a2 = (SqlConditionNode)h;
            SqlExpression b5 = s.GetRight();
            if ((!(b5 is SqlConditionNode)))
                return null;
            SqlConditionNode sc = (SqlConditionNode)b5;
            // Direct matches use reference identity, not AreExpressionsEqual.
            if (((object)a2 == g)) {
                SqlConditionNode[] c = new SqlConditionNode[2];
                c[0] = a2;
                c[1] = sc;
                return c;
            }
            if (((object)sc == g)) {
                SqlConditionNode[] s1 = new SqlConditionNode[2];
                s1[0] = sc;
                s1[1] = a2;
                return s1;
            }
            // The left side is searched before the right side. The remainder of the searched side
            // is ANDed with the untouched side.
            if ((PushdownAnalyzer.FindReference((SqlExpression)a2, g) == PushdownAnalyzer.ReferenceMatch.Partial)) {
                SqlConditionNode[] ab = this.SplitCondition(a2, g);
                if ((ab == null))
                    return null;
                SqlConditionNode[] sae4 = new SqlConditionNode[2];
                sae4[0] = ab[0];
                sae4[1] = new SqlCondition(ab[1], SqlLogicalOperator.And, sc);
                return sae4;
            }
            if ((PushdownAnalyzer.FindReference((SqlExpression)sc, g) == PushdownAnalyzer.ReferenceMatch.Partial)) {
                SqlConditionNode[] a5 = this.SplitCondition(sc, g);
                if ((a5 == null))
                    return null;
                SqlConditionNode[] db1 = new SqlConditionNode[2];
                db1[0] = a5[0];
                db1[1] = new SqlCondition(a5[1], SqlLogicalOperator.And, a2);
                return db1;
            }
            return null;
        }

        /// <summary>
        /// Result set with one column and one row that holds the evaluated constant.
        /// </summary>
        private sealed class ConstantResultSet : IResultSet {
            private object value;
            private ColumnInfo[] columns;
            /// <summary>
            /// Set after the single row has been read by Next.
            /// </summary>
            private bool consumed = false;
            public ConstantResultSet(SqlConstantColumn a) {
                SqlValue v = a.Evaluate();
                value = v.GetOriginalValue();
                columns = new ColumnInfo[1];
                // The column's table and name use a unique generated name; its labels come from
                // the constant's alias.
                string n = QueryStatementBuilder.MakeUniqueName("NoTable123456790");
                columns[0] = new MetaInfo(-1, "", "", n, n, a.GetAlias(), a.GetAlias(), v.GetDataType(), 0, 0, 0, 0, false, false, false, false, false, false, false, null, null, null);
            }
            public bool Previous() {
                return false;
            }
            /// <summary>
            /// Returns true on the first call and false after that.
            /// </summary>
            public bool Next() {
                bool r = !consumed;
                consumed = true;
                return r;
            }
            /// <summary>
            /// Only position -1 resets the row; any other position just reports whether the row is
            /// still unread.
            /// </summary>
            public bool Absolute(int p) {
                if ((p == -1)) consumed = false;
                return !consumed;
            }
            public void Close() {
            }
            public ColumnInfo[] GetMetadata() {
                return columns;
            }
            /// <summary>
            /// The same value is returned for any column or row index.
            /// </summary>
            public object GetValue(int c) {
                return value;
            }
            public object GetValue(int c, int r) {
                return value;
            }
            public int GetColumnCount() {
                return 1;
            }
            public int GetRowsAffected() {
                // Always reports one row.
                return 1;
            }
            public void AddNextPageWatcher(INextPageWatcher w) {
            }
        }
    }
    internal class DerivedJoinRewriter : JoinPushdownRewriter {

        public DerivedJoinRewriter(PushdownAnalyzer a)
            : base(a) {

        }
    }
}
