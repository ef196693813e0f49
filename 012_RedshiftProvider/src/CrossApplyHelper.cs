/*
 * Reads the arguments of a table-valued function used in a cross apply, and rewrites a query into
 * one without cross applies whose select list ends with each function's first argument.
 * RewriteQuery runs CrossApplyRemover over a clone of the parse tree, removing the cross applies
 * and the select columns and conditions that use columns they declare. It then appends one aliased
 * column per cross apply, built by CreateAliasedColumn. The RootPath and Flags arguments must be
 * constant expressions; when absent they give null and 0.
 */
using System;

using EvdeFen.Sql;

namespace RedshiftProvider
{
    internal sealed class CrossApplyHelper
    {
        /// <summary>
        /// Argument 0 is the expression the function reads. It is null when the function has no
        /// parameters.
        /// </summary>
        public static EvdeFen.Sql.SqlExpression GetFirstArgument(EvdeFen.Sql.SqlCrossApply b)
        {
            EvdeFen.Sql.SqlExpression c = GetArgumentAt(b, 0);
            EvdeFen.Sql.SqlExpression d = c;
            return d;
        }

        /// <summary>
        /// Argument 1, called RootPath in errors. It is evaluated to a string when present and
        /// constant, gives null when absent, and raises the thrown error when it cannot be
        /// evaluated.
        /// </summary>
        public static string GetRootPathArgument(EvdeFen.Sql.SqlCrossApply b)
        {
            EvdeFen.Sql.SqlExpression c = GetArgumentAt(b, 1);
            EvdeFen.Sql.SqlValue d;
            string e;

            bool f = c != null;
            if (f)
            {
                f = c.IsEvaluatable();
                if (!f)
                {
                    string h = "SqlException";
                    string i = "Argument '{0}' to table-valued function '{1}' must be a constant expression.";
                    object[] g = new object[2];
                    g[0] = "RootPath";
                    g[1] = GetFunctionName(b);
                    throw ErrorFactory.a(h, i, g);
                }

                d = c.Evaluate();
                e = d.GetValueAsString("");
            }
            else
            {
                e = null;
            }

            return e;
        }

        /// <summary>
        /// Argument 2, called Flags, follows the same rules as RootPath but is evaluated to an int,
        /// with 0 when absent. For example, a call with only two parameters gives 0.
        /// </summary>
        public static int GetFlagsArgument(EvdeFen.Sql.SqlCrossApply b)
        {
            EvdeFen.Sql.SqlExpression c = GetArgumentAt(b, 2);
            EvdeFen.Sql.SqlValue d;
            int e;

            bool f = c != null;
            if (f)
            {
                f = c.IsEvaluatable();
                if (!f)
                {
                    string h = "SqlException";
                    string i = "Argument '{0}' to table-valued function '{1}' must be a constant expression.";
                    object[] g = new object[2];
                    g[0] = "Flags";
                    g[1] = GetFunctionName(b);
                    throw ErrorFactory.a(h, i, g);
                }

                d = c.Evaluate();
                e = d.GetValueAsInt(0);
            }
            else
            {
                e = 0;
            }

            return e;
        }

        /// <summary>
        /// Returns parameter c of the function, or null when it has c or fewer parameters. For
        /// example, index 2 on a two-parameter call gives null.
        /// </summary>
        public static EvdeFen.Sql.SqlExpression GetArgumentAt(EvdeFen.Sql.SqlCrossApply b, int c)
        {
            EvdeFen.Sql.SqlFormulaColumn d = b.GetTableValuedFunction();
            EvdeFen.Sql.SqlExpression e;
            bool f = d.GetParameters().Size() > c;
            if (f)
            {
                e = d.GetParameters().Get(c);
            }
            else
            {
                e = null;
            }

            return e;
        }

        public static string GetFunctionName(EvdeFen.Sql.SqlCrossApply b)
        {
            EvdeFen.Sql.SqlFormulaColumn c = b.GetTableValuedFunction();
            string d = c.GetFullName();
            return d;
        }

        /// <summary>
        /// c is an output slot: c[0] receives the number of select columns left once the cross
        /// applies are stripped, which is also the index of the first appended column. For example,
        /// if three columns remain and there are two cross applies, c[0] is 3 and __ca__1 and
        /// __ca__2 sit at indexes 3 and 4.
        /// </summary>
        public static EvdeFen.Sql.SQLQuery RewriteQuery(EvdeFen.Sql.SQLQuery b, int[] c)
        {
            // The remover runs on the clone, while AddCrossApplyColumns below reads the
            // cross-apply chain from b.GetQuery().
            EvdeFen.Sql.SqlParser d = (EvdeFen.Sql.SqlParser)b.GetQuery().Clone();
            EvdeFen.Sql.SqlModifier e = new CrossApplyHelper.CrossApplyRemover();
            e.Modify(d);
            // Counted before any column is appended.
            c[0] = d.GetSelect().GetColumns().Size();
            d = AddCrossApplyColumns(b.GetQuery(), d);
            EvdeFen.Sql.SQLQuery f = new EvdeFen.Sql.SQLQuery(d, b.GetCommandType(), (string)null, b.GetBatchId());
            f.SetSettings(b.GetSettings());
            EvdeFen.Sql.SQLQuery g = f;
            return g;
        }

        /// <summary>
        /// Walks the cross-apply chain of the original query b link by link. For each link it
        /// appends to the select of c a column holding that link's first argument, aliased __ca__1,
        /// __ca__2 and so on in chain order.
        /// </summary>
        private static EvdeFen.Sql.SqlParser AddCrossApplyColumns(EvdeFen.Sql.SqlParser b, EvdeFen.Sql.SqlParser c)
        {
            EvdeFen.Sql.SqlQueryStatement d = c.GetSelect();
            EvdeFen.Sql.SqlCrossApply e = b.GetSelect().GetTable().GetCrossApply();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> f = d.GetColumns();
            int g = 0;
            EvdeFen.Sql.SqlParser j;

            while (!(e == null))
            {
                g++;
                EvdeFen.Sql.SqlExpression h = GetFirstArgument(e);
                EvdeFen.Sql.SqlColumn i;

                // A cross apply without a first argument stops the rewrite with an exception.
                bool k = !(h == null);
                if (!k)
                {
                    throw ErrorFactory.a("SqlException", "Table-valued function '{0}' requires a column reference as the first argument.", new object[0]);
                }

                // The counter is raised before use, so the first link gets __ca__1.
                i = CreateAliasedColumn(h, string.Concat((object)"__ca__", (object)g));
                f.Add(i);
                e = e.GetCrossApply();
            }

            d.SetColumns(f);
            // A new parser is built around the modified statement and returned in place of c.
            j = new EvdeFen.Sql.SqlParser((EvdeFen.Sql.SqlStatement)d);
            return j;
        }

        /// <summary>
        /// Re-creates the expression as a select column under alias c, keeping its parts. A general
        /// column keeps table and name; a constant column and a plain value expression become
        /// constant columns; a formula keeps name, parameters and OVER clause; an operation column
        /// or operation expression becomes an operation column; a subquery becomes a subquery
        /// column. The type checks run in that order, the first match wins, and any other type
        /// throws.
        /// </summary>
        private static EvdeFen.Sql.SqlColumn CreateAliasedColumn(EvdeFen.Sql.SqlExpression b, string c)
        {
            EvdeFen.Sql.SqlGeneralColumn d;
            EvdeFen.Sql.SqlConstantColumn e;
            EvdeFen.Sql.SqlFormulaColumn f;
            EvdeFen.Sql.SqlOperationColumn g;
            EvdeFen.Sql.SqlOperationExpression h;
            EvdeFen.Sql.SqlValueExpression i;
            EvdeFen.Sql.SqlSubQueryExpression j;
            EvdeFen.Sql.SqlColumn k;

            bool o = !(b is EvdeFen.Sql.SqlGeneralColumn);
            if (!o)
            {
                d = (EvdeFen.Sql.SqlGeneralColumn)(object)b;
                k = new EvdeFen.Sql.SqlGeneralColumn(d.GetTable(), d.GetColumnName(), c);
            }
            else
            {
                o = !(b is EvdeFen.Sql.SqlConstantColumn);
                if (!o)
                {
                    e = (EvdeFen.Sql.SqlConstantColumn)(object)b;
                    k = new EvdeFen.Sql.SqlConstantColumn(c, (EvdeFen.Sql.SqlValueExpression)(object)e.GetExpr());
                }
                else
                {
                    o = !(b is EvdeFen.Sql.SqlFormulaColumn);
                    if (!o)
                    {
                        f = (EvdeFen.Sql.SqlFormulaColumn)(object)b;
                        k = new EvdeFen.Sql.SqlFormulaColumn(f.GetColumnName(), c, f.GetParameters(), f.GetOverClause());
                    }
                    else
                    {
                        o = !(b is EvdeFen.Sql.SqlOperationColumn);
                        if (!o)
                        {
                            g = (EvdeFen.Sql.SqlOperationColumn)(object)b;
                            k = new EvdeFen.Sql.SqlOperationColumn(c, (EvdeFen.Sql.SqlOperationExpression)(object)g.GetExpr());
                        }
                        else
                        {
                            o = !(b is EvdeFen.Sql.SqlOperationExpression);
                            if (!o)
                            {
                                h = (EvdeFen.Sql.SqlOperationExpression)(object)b;
                                k = new EvdeFen.Sql.SqlOperationColumn(c, h);
                            }
                            else
                            {
                                o = !(b is EvdeFen.Sql.SqlValueExpression);
                                if (!o)
                                {
                                    i = (EvdeFen.Sql.SqlValueExpression)(object)b;
                                    k = new EvdeFen.Sql.SqlConstantColumn(c, i);
                                }
                                else
                                {
                                    o = !(b is EvdeFen.Sql.SqlSubQueryExpression);
                                    if (!o)
                                    {
                                        j = (EvdeFen.Sql.SqlSubQueryExpression)(object)b;
                                        k = new EvdeFen.Sql.SqlSubQueryColumn(c, j);
                                    }
                                    else
                                    {
                                        throw new System.Exception("Invalid expression type");
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return k;
        }

        /// <summary>
        /// Strips cross applies from tables and drops select columns and conditions that refer to
        /// columns a cross apply declares; a null result from a Visit means the node is dropped.
        /// </summary>
        private sealed class CrossApplyRemover : EvdeFen.Sql.SqlModifier
        {
            /// <summary>
            /// The last cross apply removed from a table, used by GetCrossApply once the table no
            /// longer reports one.
            /// </summary>
            private EvdeFen.Sql.SqlCrossApply removedCrossApply;

            protected override EvdeFen.Sql.SqlTable Visit(EvdeFen.Sql.SqlTable b)
            {
                EvdeFen.Sql.SqlTable c;

                // A table with a cross apply is rebuilt with every other part kept and null passed
                // for the cross apply.
                bool d = !b.HasCrossApply();
                if (!d)
                {
                    removedCrossApply = b.GetCrossApply();
                    c = new EvdeFen.Sql.SqlTable(b.GetCatalog(), b.GetSchema(), b.GetName(), b.GetAlias(), b.GetJoin(), b.GetNestedJoin(), b.GetQuery(), b.GetTableValueFunction(), (EvdeFen.Sql.SqlCrossApply)null);
                }
                else
                {
                    c = b;
                }

                return c;
            }

            /// <summary>
            /// Each branch returns early only when a part came back null or changed; unchanged
            /// nodes and other node kinds go to base.Visit.
            /// </summary>
            protected override EvdeFen.Sql.SqlConditionNode Visit(EvdeFen.Sql.SqlConditionNode b)
            {
                EvdeFen.Sql.SqlConditionInSelect c;
                EvdeFen.Sql.SqlExpression d;
                EvdeFen.Sql.SqlCriteria e;
                EvdeFen.Sql.SqlExpression f, g;

                bool i = !(b is EvdeFen.Sql.SqlCondition);
                if (!i)
                {
                    return VisitCondition((EvdeFen.Sql.SqlCondition)(object)b);
                }

                i = !(b is EvdeFen.Sql.SqlConditionInSelect);
                if (!i)
                {
                    c = (EvdeFen.Sql.SqlConditionInSelect)(object)b;
                    d = Visit(c.GetLeft());
                    // A removed left side drops the whole comparison against the subquery.
                    i = !(d == null);
                    if (!i)
                    {
                        return null;
                    }

                    i = (object)d == (object)c.GetLeft();
                    if (!i)
                    {
                        return new EvdeFen.Sql.SqlConditionInSelect(d, c.GetRightQuery(), c.IsAll(), c.GetOperator());
                    }
                }
                else
                {
                    i = !(b is EvdeFen.Sql.SqlCriteria);
                    if (!i)
                    {
                        e = (EvdeFen.Sql.SqlCriteria)(object)b;
                        d = Visit(e.GetLeft());
                        // Without a right operand only the left side decides. With one, losing
                        // either side drops the criterion, while the escape expression is visited
                        // and passed on but not tested for null.
                        i = !(e.GetRight() == null);
                        if (!i)
                        {
                            i = !(d == null);
                            if (!i)
                            {
                                return null;
                            }

                            i = (object)d == (object)e.GetLeft();
                            if (!i)
                            {
                                return new EvdeFen.Sql.SqlCriteria(d, e.GetOperator(), e.GetCustomOp(), (EvdeFen.Sql.SqlExpression)null, e.GetEscape());
                            }
                        }
                        else
                        {
                            f = Visit(e.GetRight());
                            g = Visit(e.GetEscape());
                            i = d != null && f != null;
                            if (!i)
                            {
                                return null;
                            }

                            i = (object)d == (object)e.GetLeft() && (object)f == (object)e.GetRight() && (object)g == (object)e.GetEscape();
                            if (!i)
                            {
                                return new EvdeFen.Sql.SqlCriteria(d, e.GetOperator(), e.GetCustomOp(), f, g);
                            }
                        }
                    }
                }

                return base.Visit(b);
            }

            /// <summary>
            /// If both sides survive, the condition is kept and rebuilt only when a side changed.
            /// If a side is null and the operator is And, the other side replaces the condition
            /// when it is a condition node, otherwise the result is null. With any other operator a
            /// null side drops the whole condition. For example, p AND q with q dropped becomes p,
            /// while p OR q becomes null.
            /// </summary>
            private EvdeFen.Sql.SqlConditionNode VisitCondition(EvdeFen.Sql.SqlCondition b)
            {
                EvdeFen.Sql.SqlExpression c = Visit(b.GetLeft());
                EvdeFen.Sql.SqlExpression d = Visit(b.GetRight());
                EvdeFen.Sql.SqlConditionNode e;

                bool f = c != null && d != null || b.GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.And;
                if (!f)
                {
                    e = null;
                }
                else
                {
                    f = !(c == null);
                    if (!f)
                    {
                        f = !(d is EvdeFen.Sql.SqlConditionNode);
                        if (!f)
                        {
                            e = (EvdeFen.Sql.SqlConditionNode)(object)d;
                        }
                        else
                        {
                            e = null;
                        }
                    }
                    else
                    {
                        f = !(d == null);
                        if (!f)
                        {
                            f = !(c is EvdeFen.Sql.SqlConditionNode);
                            if (!f)
                            {
                                e = (EvdeFen.Sql.SqlConditionNode)(object)c;
                            }
                            else
                            {
                                e = null;
                            }
                        }
                        else
                        {
                            f = (object)c == (object)b.GetLeft() && (object)d == (object)b.GetRight();
                            if (!f)
                            {
                                e = new EvdeFen.Sql.SqlCondition(c, b.GetLogicOp(), d);
                            }
                            else
                            {
                                e = b;
                            }
                        }
                    }
                }

                return e;
            }

            /// <summary>
            /// Only general columns declared by the current cross apply are removed, with
            /// DeclaresColumn called with true; other column kinds pass through.
            /// </summary>
            protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn b)
            {
                EvdeFen.Sql.SqlColumn c;

                bool d = !IsCrossApplyColumn(b);
                if (!d)
                {
                    c = null;
                }
                else
                {
                    c = b;
                }

                return c;
            }

            private bool IsCrossApplyColumn(EvdeFen.Sql.SqlColumn b)
            {
                EvdeFen.Sql.SqlCrossApply c;
                bool d = false;

                bool e = !(b is EvdeFen.Sql.SqlGeneralColumn);
                if (!e)
                {
                    c = GetCrossApply();

                    e = c == null;
                    if (!e)
                    {
                        d = c.DeclaresColumn(b, true);
                    }
                }

                return d;
            }

            /// <summary>
            /// Prefers the cross apply still on the statement's table and falls back to the
            /// remembered one once that table has been rebuilt without it.
            /// </summary>
            private EvdeFen.Sql.SqlCrossApply GetCrossApply()
            {
                EvdeFen.Sql.SqlCrossApply b = _statement.GetTable().GetCrossApply();
                EvdeFen.Sql.SqlCrossApply c = b != null ? b : removedCrossApply;
                return c;
            }
        }
    }
}
