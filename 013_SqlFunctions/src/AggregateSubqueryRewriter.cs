/*
 * Rewrites a select whose every column is COUNT or SUM of the constant 1 into an outer query over
 * a derived COUNT(*) subquery. The HAVING condition becomes the outer WHERE. IsCountOrSumOfOne
 * does the matching and also fills pushableColumns. RewriteHaving turns a single comparison into
 * one against the count column. RewriteQuery checks the query's shape, builds two clones of the
 * statement, and wires the inner one in as the outer one's table. A null result at any stage means
 * the rewrite does not apply.
 */
using EvdeFen.Sql;
using EvdeFen.Sql.Internal;
using SqlFunctions;
namespace SqlFunctions
{
    sealed class AggregateSubqueryRewriter : TableBoundRewriter
    {
        /// <summary>
        /// Every COUNT/SUM-of-one match whose function IsPushableFunction accepts is added here.
        /// The list is never cleared, so matches from select columns and from the HAVING side
        /// accumulate; RewriteQuery only checks that it is non-empty.
        /// </summary>
        ItemList<SqlFormulaColumn> pushableColumns = new ItemList<SqlFormulaColumn>();
        public AggregateSubqueryRewriter(SqlQueryStatement qs, IFunctionResolver resolver)
            : base(qs, resolver) { }

        /// <summary>
        /// Builds COUNT(*) as a new formula column whose single parameter is a wildcard. A fresh
        /// object is created on every call.
        /// </summary>
        SqlFormulaColumn CreateCountColumn()
        {
            SqlCollection<SqlExpression> parameters
                = new SqlCollection<SqlExpression>();
            parameters.Add(new SqlWildcardColumn());
            SqlFormulaColumn ic
                = new SqlFormulaColumn(CountName, parameters);
            return ic;
        }

        /// <summary>
        /// Each call yields a separate COUNT(*) instance rather than a shared one.
        /// </summary>
        SqlFormulaColumn GetCountColumn()
        {
            SqlFormulaColumn ic = CreateCountColumn();
            return ic;
        }
        /// <summary>
        /// Accepts expr only when it evaluates to a non-null value of data type 11. With param set,
        /// the value must also read as 1, so SUM(1) passes and SUM(2) fails. A HAVING bound such as
        /// 5 passes with param false.
        /// </summary>
        bool IsIntegerConstant(SqlExpression expr, bool param)
        {
            SqlValue value = expr.Evaluate();
            bool isConstant;
            if (value == null ||
                value.GetDataType() != 11 ||
                ((param) && (!(value.GetValueAsInt(-1000) == 1))))
            {
                isConstant = false;
            }
            else
            {
                isConstant = true;
            }
            return isConstant;
        }
        /// <summary>
        /// True when expr resolves to an aggregate named COUNT or SUM, case-insensitively, with
        /// exactly one argument that is the integer constant 1. As a side effect, a match whose
        /// function is pushable is recorded in pushableColumns.
        /// </summary>
        bool IsCountOrSumOfOne(SqlExpression expr)
        {
            IFunction cf = FindAggregateFunction(expr);
            bool tb;
            if (cf == null)
            {
                tb = false;
            }
            else if ((StringHelper.EqualsIgnoreCase(cf.GetName(), CountName) ||
                (StringHelper.EqualsIgnoreCase(cf.GetName(), SumName))))
            {
                SqlCollection<SqlExpression> parameters
                    = ((SqlFormulaColumn)expr).GetParameters();
                if ((parameters != null) &&
                    (parameters.Size() == 1) &&
                   (IsIntegerConstant(parameters.Get(0), true)))
                {
                    if (IsPushableFunction(cf))
                            pushableColumns.Add((SqlFormulaColumn)expr);
                    tb = true;
                }
                else
                {
                    tb = false;
                }
            }
            else
            {
                tb = false;
            }
            return tb;
        }
        /// <summary>
        /// Accepts only a single comparison with a COUNT/SUM-of-one on one side and an integer
        /// constant on the other. The operator and operand order are kept, and the aggregate is
        /// swapped for a reference to the count column's alias; e.g. HAVING 3 &lt; SUM(1) becomes 3
        /// &lt; count-alias. A null HAVING or any AND/OR tree gives null.
        /// </summary>
        SqlCriteria RewriteHaving(SqlConditionNode condition)
        {
            SqlCriteria am, ajRefactoredAndCleanedUp;
            if (!(condition is SqlCriteria))
            {
                ajRefactoredAndCleanedUp = null;
            }
            else
            {
                am = (SqlCriteria)condition;
                if (IsCountOrSumOfOne(am.GetLeft()) && IsIntegerConstant(am.GetRight(), false))
                {
                    ajRefactoredAndCleanedUp
                        = new SqlCriteria(new SqlGeneralColumn(GetCountColumn().GetAlias()),
                        am.GetOperator(), am.GetRight());
                }
                else if (IsCountOrSumOfOne(am.GetRight()) && IsIntegerConstant(am.GetLeft(), false))
                {
                    ajRefactoredAndCleanedUp
                        = new SqlCriteria(am.GetLeft(),
                        am.GetOperator(),
                        new SqlGeneralColumn(GetCountColumn().GetAlias()));
                }
                else
                {
                    ajRefactoredAndCleanedUp = null;
                }
            }
            return ajRefactoredAndCleanedUp;
        }
        /// <summary>
        /// Returns null unless all of these hold: the query is a select with no GROUP BY or ORDER
        /// BY over one plain table; every column is COUNT/SUM of one; the HAVING rewrites; and at
        /// least one pushable column was seen. The inner clone keeps FROM and WHERE but selects
        /// only COUNT(*) and has no HAVING. The outer clone reads from it, uses the rewritten
        /// HAVING as WHERE, and maps each original column, under its own alias, to the count value.
        /// </summary>
        protected override SqlQueryStatement RewriteQuery(SqlQueryStatement qs)
        {
            SqlTable SqlTable;
            SqlCriteria czRefactoredAndCleanedUp;
            SqlSelectStatement cpRefactoredAndCleanedUp;
            SqlTable lt;
            SqlCollection<SqlColumn> columns;
            SqlColumn column;
            SqlSelectStatement cp;
            SqlCollection<SqlColumn> outer;
            SqlQueryStatement qsRefactoredAndCleanedUp;
            if (!(qs is SqlSelectStatement))
            {
                qsRefactoredAndCleanedUp = null;
            }
            else if (qs.GetGroupBy() != null &&
                qs.GetGroupBy().Size() > 0)
            {
                qsRefactoredAndCleanedUp = null;
            }
            else if (qs.GetOrderBy() != null &&
                     qs.GetOrderBy().Size() > 0)
            {
                qsRefactoredAndCleanedUp = null;
            }
            else
            {
                SqlTable = qs.GetTable();
                if (SqlTable.HasJoin() ||
                    SqlTable.IsNestedQueryTable() ||
                    SqlTable.IsNestedJoinTable() ||
                    SqlTable.IsFunctionValueTable())
                {
                    qsRefactoredAndCleanedUp = null;
                }
                else
                {
                    // Any column that is not COUNT/SUM of one aborts the whole rewrite; columns
                    // that match also feed pushableColumns.
                    foreach (SqlColumn ic2 in qs.GetColumns())
                    {
                        if (!IsCountOrSumOfOne(ic2))
                        {
                            return null;
                        }
                    }
                    czRefactoredAndCleanedUp = RewriteHaving(((SqlSelectStatement)qs).GetHavingClause());
                    if (czRefactoredAndCleanedUp == null)
                    {
                        qsRefactoredAndCleanedUp = null;
                    }
                    else if (pushableColumns.CountItems() == 0)
                    {
                        qsRefactoredAndCleanedUp = null;
                    }
                    else
                    {
                        // This clone becomes the derived table lt, given the original query's
                        // table name and its table's alias.
                        cpRefactoredAndCleanedUp = (SqlSelectStatement)qs.Clone();
                        lt = new SqlTable((SqlQueryStatement)cpRefactoredAndCleanedUp,
                            qs.GetTableName(), qs.GetTable().GetAlias());
                        outer = new SqlCollection<SqlColumn>();
                        foreach (SqlColumn app in qs.GetColumns())
                        {
                            column = new SqlGeneralColumn(lt, GetCountColumn().GetAlias(), app.GetAlias());
                            outer.Add(column);
                        }
                        // cp is a second, separate clone used as the outer query; its HAVING is
                        // dropped because the condition moves into its WHERE below.
                        cp = (SqlSelectStatement)qs.Clone();
                        cp.SetHavingClause(null);
                        columns = new SqlCollection<SqlColumn>();
                        columns.Add(GetCountColumn());
                        cpRefactoredAndCleanedUp.SetHavingClause(null);
                        cpRefactoredAndCleanedUp.SetColumns(columns);
                        cp.SetTable(lt);
                        cp.SetCriteria(czRefactoredAndCleanedUp);
                        cp.SetColumns(outer);
                        qsRefactoredAndCleanedUp = cp;
                    }
                }
            }
            return qsRefactoredAndCleanedUp;
        }
        static string SumName = "SUM";
        static string CountName = "COUNT";
    }
}
