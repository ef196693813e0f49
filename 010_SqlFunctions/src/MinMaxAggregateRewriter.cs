/*
 * Turns a single-table select that holds only MIN or MAX of one column, all using the same
 * function, into a plain select of that column. The result is sorted ascending for MIN or
 * descending for MAX, with a limit of 1. Only aggregates that are not pushable qualify, and
 * IsMinMaxAggregate gathers them into candidateColumns for BuildQuery to check and convert.
 * CreateResult returns a result only when the evaluator can run the rewritten query fully, or
 * partly with the whole query pushed down.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class MinMaxAggregateRewriter : TableScopedRewriter
    {
        /// <summary>
        /// Filled by IsMinMaxAggregate during BuildQuery's column scan and read later in the same
        /// call; never cleared.
        /// </summary>
        private RecordList<SqlFormulaColumn> candidateColumns = new RecordList<SqlFormulaColumn>();
        static private string MinName = "MIN";

        static private string MaxName = "MAX";

        public MinMaxAggregateRewriter(EvdeFen.Sql.IDataStatement p, EvdeFen.Sql.IFunctionResolver r) : base(p, r)
        {
        }

        /// <summary>
        /// True for MIN or MAX, matched case-insensitively, with one plain column argument and a
        /// function that is not pushable. A pushable MIN or MAX returns false, which stops the
        /// rewrite. Example: MIN(price) on a non-pushable function is recorded and accepted, while
        /// MIN(price + 1) is rejected.
        /// </summary>
        private bool IsMinMaxAggregate(SqlExpression expression)
        {
            EvdeFen.Sql.IFunction function = ResolveAggregate(expression);
            bool ret;

            if (function == null)
            {
                ret = false;
                return ret;
            }

            if (TextUtil.EqualsIgnoreCase(function.GetName(), MinName) || TextUtil.EqualsIgnoreCase(function.GetName(), MaxName))
            {
                SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn)expression).GetParameters();
                if (parameters != null && parameters.Size() == 1 && parameters.Get(0) is SqlGeneralColumn)
                {
                    if (!IsPushableFunction(function))
                    {
                        candidateColumns.Add(expression as SqlFormulaColumn);
                    }
                    else
                    {
                        ret = false;
                        return ret;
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

            SqlSelectStatement select = (SqlSelectStatement)query;
            // Any HAVING clause blocks the rewrite, as does a table count other than one.
            if (select.GetHavingClause() != null)
            {
                return null;
            }

            SqlCollection<SqlTable> tables = select.GetTables();
            if (tables == null || tables.Size() != 1)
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
                if (!IsMinMaxAggregate(column))
                {
                    return null;
                }
            }

            SqlGeneralColumn firstArgument = null;
            SqlFormulaColumn firstFormula = null;
            SqlCollection<SqlColumn> columns = null;

            // Every candidate must share the first one's argument column and function name,
            // compared case-insensitively. So MIN(a) with MAX(a), or MIN(a) with MIN(b), returns
            // null.
            using (ItemEnumerator<SqlFormulaColumn> candidates = candidateColumns.CreateEnumerator())
            {
                while (candidates.MoveNext())
                {
                    SqlFormulaColumn formula = candidates.Current;
                    SqlCollection<SqlExpression> parameters = formula.GetParameters();
                    if (parameters != null && parameters.Size() > 1)
                    {
                        return null;
                    }

                    SqlExpression parameter = parameters.Get(0);
                    if (!(parameter is SqlGeneralColumn))
                    {
                        return null;
                    }

                    SqlGeneralColumn argument = (SqlGeneralColumn)parameter;
                    if (firstArgument == null)
                    {
                        firstArgument = argument;
                        firstFormula = formula;
                    }
                    else if (!TextUtil.EqualsIgnoreCase(firstArgument.GetColumnName(), argument.GetColumnName()) || !TextUtil.EqualsIgnoreCase(firstFormula.GetColumnName(), formula.GetColumnName()))
                    {
                        return null;
                    }

                    // Each aggregate becomes its bare argument column on a clone of the table and
                    // keeps its alias, so MIN(price) AS lo becomes price AS lo.
                    SqlColumn column = new SqlGeneralColumn((EvdeFen.Sql.SqlTable)table.Clone(), argument.GetColumnName(), formula.GetAlias());

                    if (columns == null)
                    {
                        columns = new SqlCollection<SqlColumn>();
                    }
                    columns.Add(column);
                }
            }

            // No candidate means there are no columns to select.
            if (firstArgument == null)
            {
                return null;
            }

            // The first function name sets the direction: MIN sorts ascending and MAX descending,
            // and the limit of 1 keeps only the first row of that order. Example: SELECT
            // MAX(price) AS hi FROM t becomes SELECT price AS hi FROM t ORDER BY price DESC with
            // limit 1.
            bool ascending = TextUtil.EqualsIgnoreCase(firstFormula.GetColumnName(), MinName);

            SqlSelectStatement result = (SqlSelectStatement)query.Clone();
            result.SetColumns(columns);

            SqlColumn orderColumn = new SqlGeneralColumn((EvdeFen.Sql.SqlTable)table.Clone(), firstArgument.GetColumnName());
            SqlOrderSpec orderSpec = new SqlOrderSpec(orderColumn, ascending ? SortOrder.ASC : SortOrder.DESC, true, false);

            SqlCollection<SqlOrderSpec> orderBy = new SqlCollection<SqlOrderSpec>();
            orderBy.Add(orderSpec);

            result.SetOrderBy(orderBy);
            result.SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, "1"));

            return result;
        }

        override protected MockQueryExecutor CreateResult(ExecutionContext context, EvdeFen.Sql.IDataStatement s, bool cacheable)
        {
            MockQueryExecutor ret;
            EvdeFen.Sql.SQLQuery query = s.GetQuery();
            EvdeFen.Sql.IQueryEvaluation eval = context.uk();
            // None gives null. Partial is accepted only if the translator says the whole query can
            // be pushed down. Any other result goes on to the base result.
            EvdeFen.Sql.IQueryEvaluationResult res = eval.CanExecute(s.GetQuery());

            switch (res.GetResultInfo())
            {
                case EvdeFen.Sql.ResultInfo.Partial:
                    QueryTranslator translator = new QueryTranslator(query.GetQuery().GetStatement(), context.uO(), context.uH());
                    translator.Analyze(res, false);
                    if (!translator.CanPushdownWholeQuery())
                    {
                        ret = null;
                        return ret;
                    }
                    break;

                case EvdeFen.Sql.ResultInfo.None:
                    ret = null;
                    return ret;

                default:
                    break;
            }

            ret = base.CreateResult(context, s, cacheable);
            return ret;
        }
    }
}
