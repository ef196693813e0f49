/*
 * Rewrites a single-table select into an outer query over a nested COUNT(*) query, so the HAVING
 * test becomes a WHERE test on the count column. The select list must hold only COUNT(1) or
 * SUM(1), and HAVING must compare such an aggregate with an integer literal. IsCountAggregate both
 * checks expressions and records the pushable ones in serverSideColumns, and BuildQuery requires
 * that list to be non-empty. Any unmet condition makes BuildQuery return null, so Rewrite produces
 * nothing.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class CountAggregateRewriter : TableScopedRewriter
    {
        /// <summary>
        /// Filled as a side effect of IsCountAggregate, from both the select list and the HAVING
        /// operands, and never cleared.
        /// </summary>
        private RecordList<SqlFormulaColumn> serverSideColumns = new RecordList<SqlFormulaColumn>();

        static string SumName = "SUM";

        static string CountName = "COUNT";

        public CountAggregateRewriter(EvdeFen.Sql.IDataStatement p, EvdeFen.Sql.IFunctionResolver r) : base(p, r)
        {
        }

        /// <summary>
        /// Builds COUNT(*) as a formula column with one wildcard parameter; each call returns a new
        /// instance.
        /// </summary>
        private SqlFormulaColumn CreateCountColumn()
        {
            SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
            parameters.Add(new SqlWildcardColumn());
            SqlFormulaColumn column = new SqlFormulaColumn(CountName, parameters);
            return column;
        }

        private SqlFormulaColumn GetCountColumn()
        {
            SqlFormulaColumn column = CreateCountColumn();
            return column;
        }

        /// <summary>
        /// True when the expression evaluates to a value of data type 11. With requireOne set, its
        /// integer value must also be exactly 1, so -1000, the argument given to GetValueAsInt,
        /// fails too. Example: literal 1 passes both modes, while literal 5 passes only when
        /// requireOne is false.
        /// </summary>
        private bool IsIntegerLiteral(SqlExpression expression, bool requireOne)
        {
            SqlValue value = expression.Evaluate();
            bool ret;

            if (value == null || value.GetDataType() != 11 || (requireOne && value.GetValueAsInt(-1000) != 1))
            {
                ret = false;
                return ret;
            }

            ret = true;
            return ret;
        }

        /// <summary>
        /// Accepts COUNT or SUM, matched case-insensitively, with one parameter that is the integer
        /// literal 1. So COUNT(1) and sum(1) match, but COUNT(x) and COUNT(2) do not.
        /// </summary>
        private bool IsCountAggregate(SqlExpression e)
        {
            EvdeFen.Sql.IFunction function = ResolveAggregate(e);
            bool ret;
            if (function == null)
            {
                ret = false;
                return ret;
            }

            if (TextUtil.EqualsIgnoreCase(function.GetName(), CountName) || TextUtil.EqualsIgnoreCase(function.GetName(), SumName))
            {
                SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn)e).GetParameters();
                if (parameters != null && parameters.Size() == 1 && IsIntegerLiteral(parameters.Get(0), true))
                {
                    if (IsPushableFunction(function))
                    {
                        serverSideColumns.Add(e as SqlFormulaColumn);
                    }
                    ret = true;
                    return ret;
                }
                ret = false;
                return ret;
            }

            ret = false;
            return ret;
        }

        /// <summary>
        /// Handles only a single SqlCriteria; a compound or missing condition gives null, which
        /// stops the rewrite. The aggregate may sit on either side. The literal and the operator
        /// are kept, and the aggregate is replaced by a column named by the COUNT(*) alias, so
        /// HAVING 3 &lt; COUNT(1) becomes 3 &lt; that column.
        /// </summary>
        private SqlCriteria RewriteHaving(EvdeFen.Sql.SqlConditionNode condition)
        {
            SqlCriteria ret;

            if (!(condition is SqlCriteria))
            {
                ret = null;
                return ret;
            }
            SqlCriteria criteria = condition as SqlCriteria;
            if (IsCountAggregate(criteria.GetLeft()) && IsIntegerLiteral(criteria.GetRight(), false))
            {
                ret = new SqlCriteria(new SqlGeneralColumn(GetCountColumn().GetAlias()), criteria.GetOperator(), criteria.GetRight());
                return ret;
            }

            if (IsCountAggregate(criteria.GetRight()) && IsIntegerLiteral(criteria.GetLeft(), false))
            {
                ret = new SqlCriteria(criteria.GetLeft(), criteria.GetOperator(), new SqlGeneralColumn(GetCountColumn().GetAlias()));
                return ret;
            }
            ret = null;
            return ret;
        }

        protected override SqlQueryStatement BuildQuery(IDataStatement s)
        {
            SqlQueryStatement query = s.GetQuery().GetQuery().GetSelect();
            if (!(query is SqlSelectStatement))
            {
                return null;
            }
            if (query.GetGroupBy() != null && query.GetGroupBy().Size() > 0)
            {
                return null;
            }
            if (query.GetOrderBy() != null && query.GetOrderBy().Size() > 0)
            {
                return null;
            }

            SqlTable table = query.GetTable();
            if (table.HasJoin() || table.IsNestedQueryTable() || table.IsNestedJoinTable() || table.IsFunctionValueTable())
            {
                return null;
            }

            foreach (SqlColumn column in query.GetColumns())
            {
                if (!IsCountAggregate(column))
                {
                    return null;
                }
            }

            SqlCriteria having = RewriteHaving(((SqlSelectStatement)query).GetHavingClause());
            if (having == null)
            {
                return null;
            }

            // At least one pushable aggregate must have been seen in the select list or in HAVING.
            if (this.serverSideColumns.CountItems() == 0)
            {
                return null;
            }

            // The inner query keeps the original WHERE but drops HAVING and selects only COUNT(*).
            // innerTable wraps it under the original table name and alias.
            SqlSelectStatement inner = (SqlSelectStatement)query.Clone();
            SqlTable innerTable = new SqlTable(inner, query.GetTableName(), query.GetTable().GetAlias());

            SqlCollection<SqlColumn> outerColumns = new SqlCollection<SqlColumn>();
            foreach (SqlColumn column in query.GetColumns())
            {
                // Each original column becomes a reference to the inner count that keeps its own
                // alias, so COUNT(1) AS n yields a column n.
                SqlColumn outerColumn = new SqlGeneralColumn(innerTable, this.GetCountColumn().GetAlias(), column.GetAlias());
                outerColumns.Add(outerColumn);
            }

            // The outer clone has its HAVING, table, WHERE and columns all replaced, so the
            // rewritten test filters the single count row.
            SqlSelectStatement outer = (SqlSelectStatement)query.Clone();
            outer.SetHavingClause(null);

            SqlCollection<SqlColumn> innerColumns = new SqlCollection<SqlColumn>();
            innerColumns.Add(this.GetCountColumn());

            inner.SetHavingClause(null);
            inner.SetColumns(innerColumns);

            outer.SetTable(innerTable);
            outer.SetCriteria(having);
            outer.SetColumns(outerColumns);

            return outer;
        }
    }
}
