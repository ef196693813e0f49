/*
 * Folds parts of a query into constants before it runs. In criteria and select-list clauses, some
 * formulas are computed locally against an empty result set. This applies when the connection's
 * function resolver does not mark the formula as server-side and all its parameters can be
 * evaluated. The formula is then replaced by a value expression typed from the function's argument
 * binding. An EXISTS in the select list is run as its own query and replaced by a boolean. A
 * formula whose evaluator cannot be created or whose evaluation throws goes on to the base visitor
 * unchanged.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
    internal class FormulaEvaluationModifier : SqlModifier
    {
        private readonly ConnectionBase connection;
        /// <summary>
        /// Built lazily from the first statement that needs it and reused for the life of the
        /// modifier.
        /// </summary>
        private FormulaRegistry formulaRegistry;
        public FormulaEvaluationModifier(ConnectionBase connection)
        {
            this.connection = connection;
        }

        protected override SqlExpression Visit(SqlExpression expr)
        {
            if (expr is SqlFormulaColumn && (_clause == CLAUSE_TYPE.CRITERIA || _clause == CLAUSE_TYPE.COLUMNS))
            {
                SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)expr;
                string text = null;
                if (_statement != null)
                {
                    text = _statement.GetTableName();
                }
                // The table name stays null when there is no statement and is passed to the
                // resolver as is.
                bool flag = connection.GetFunctionResolver(_statement).IsServerSideFunction(text, sqlFormulaColumn);
                if (AreParametersEvaluatable(sqlFormulaColumn.GetParameters()) && !flag)
                {
                    FormulaEvaluator evaluator = null;
                    try
                    {
                        // A failure to create the evaluator is swallowed and leaves evaluator
                        // null, so the formula stays in the query.
                        evaluator = FormulaEvaluator.Create((IConnectionExt)connection, _statement, sqlFormulaColumn, null, null, null);
                    }
                    catch (Exception)
                    {
                    }
                    if (evaluator != null)
                    {
                        object obj = null;
                        bool flag2 = true;
                        try
                        {
                            // The empty result set has no rows and throws on GetValue, so a
                            // formula that reads a column fails here and is kept as written.
                            obj = evaluator.Evaluate(new EmptyResultSet());
                        }
                        catch (Exception)
                        {
                            flag2 = false;
                        }
                        if (flag2)
                        {
                            // The registry is built once, with the statement current at that
                            // moment; later visits reuse it.
                            if (formulaRegistry == null)
                            {
                                formulaRegistry = new FormulaRegistry(connection);
                                formulaRegistry.Build(_statement, null);
                            }
                            IFunction function = evaluator.GetFunction();
                            IFunctionArg ifunctionArg = SqlQueryBinder.BuildFunctionArgs(function, sqlFormulaColumn, formulaRegistry, null);
                            int num;
                            // The result type comes from the dynamic binding when there is one,
                            // otherwise from the static binding.
                            if (ifunctionArg.GetDynamicBinding() != null)
                            {
                                num = ifunctionArg.GetDynamicBinding().GetDataType();
                            }
                            else
                            {
                                num = ifunctionArg.GetStaticBinding().GetDataType();
                            }
                            SqlValue sqlValue;
                            // Data types 5, 6 and 17 are parsed with the
                            // SourceDatetimeStringFormat setting, falling back to
                            // SqlValue.DEFAULTDATETIMEFORMAT; every other type uses the default
                            // format directly.
                            if (num == 5 || num == 6 || num == 17)
                            {
                                sqlValue = new SqlValue(num, obj, ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, SqlValue.DEFAULTDATETIMEFORMAT));
                            }
                            else
                            {
                                sqlValue = new SqlValue(num, obj, SqlValue.DEFAULTDATETIMEFORMAT);
                            }
                            SqlValueExpression result = new SqlValueExpression(sqlValue);
                            return result;
                        }
                    }
                }
            }
            else
            {
                if (expr is SqlConditionExists && _clause == CLAUSE_TYPE.COLUMNS)
                {
                    SqlConditionExists sqlConditionExists = (SqlConditionExists)expr;
                    SqlQueryStatement subQuery = sqlConditionExists.GetSubQuery();
                    if (subQuery != null)
                    {
                        SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
                        // Parameter values are written into the SQL text, so the subquery runs on
                        // its own without bindings.
                        sqlBuilder.GetBuildOptions().SetResolveParameterValues(true);
                        sqlBuilder.SetStatement(subQuery);
                        string text = sqlBuilder.Build();
                        IResultSet resultSet = new StatementFactory().CreateField(connection, 1, text).Execute(null);
                        bool hasRow;
                        try
                        {
                            // Only the first row matters: one row gives true and none gives false,
                            // and the result set is closed even if Next throws.
                            hasRow = resultSet.Next();
                        }
                        finally
                        {
                            resultSet.Close();
                        }
                        if (hasRow)
                        {
                            SqlValueExpression result = new SqlValueExpression(SqlValueType.BOOLEAN, "true");
                            return result;
                        }
                        SqlValueExpression result2 = new SqlValueExpression(SqlValueType.BOOLEAN, "false");
                        return result2;
                    }
                }
            }
            return base.Visit(expr);
        }

        /// <summary>
        /// A select-list column whose value is a formula is rebuilt around the visited, possibly
        /// folded, value expression, keeping its table and name; such columns do not reach
        /// base.Visit.
        /// </summary>
        protected override SqlColumn Visit(SqlColumn col)
        {
            if (_clause == CLAUSE_TYPE.COLUMNS && col is SqlGeneralColumn)
            {
                SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)col;
                SqlExpression valueExpr = sqlGeneralColumn.GetValueExpr();
                if (valueExpr != null && valueExpr is SqlFormulaColumn)
                {
                    SqlColumn result = new SqlGeneralColumn(sqlGeneralColumn.GetTable(), sqlGeneralColumn.GetColumnName(), Visit(valueExpr));
                    return result;
                }
            }
            return base.Visit(col);
        }

        /// <summary>
        /// A nested formula is judged by its own parameters rather than by IsEvaluatable, and null
        /// entries count as evaluatable. An empty collection returns true, and the scan stops at
        /// the first failure.
        /// </summary>
        private static bool AreParametersEvaluatable(SqlCollection<SqlExpression> parameters)
        {
            bool result = true;
            SqlCollectionEnum<SqlExpression> enumerator = parameters.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    SqlExpression current = enumerator.Current;
                    if (current is SqlFormulaColumn)
                    {
                        result = AreParametersEvaluatable(((SqlFormulaColumn)current).GetParameters());
                        if (!result)
                        {
                            break;
                        }
                    }
                    else if (current != null && !current.IsEvaluatable())
                    {
                        result = false;
                        break;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return result;
        }
        /// <summary>
        /// Row source with no rows and no columns, handed to FormulaEvaluator.Evaluate; the
        /// movement calls return false and every value read throws.
        /// </summary>
        private sealed class EmptyResultSet : IResultSet
        {
            bool IResultSet.Previous()
            {
                bool result = false;
                return result;
            }
            bool IResultSet.Next()
            {
                bool result = false;
                return result;
            }
            bool IResultSet.Absolute(int row)
            {
                bool result = false;
                return result;
            }
            void IResultSet.Close()
            {

            }
            ColumnInfo[] IResultSet.GetMetadata()
            {
                ColumnInfo[] result = new ColumnInfo[0];
                return result;
            }
            object IResultSet.GetValue(int index)
            {
                throw ErrorFactory.O("PreEvalResultSet", "Feature is not supported.", new object[0]);
            }
            object IResultSet.GetValue(int tableindex, int index)
            {
                throw ErrorFactory.O("PreEvalResultSet", "Feature is not supported.", new object[0]);
            }
            int IResultSet.GetColumnCount()
            {
                int result = 0;
                return result;
            }
            int IResultSet.GetRowsAffected()
            {
                int result = 0;
                return result;
            }
            void IResultSet.AddNextPageWatcher(INextPageWatcher nextPageWatcher)
            {

            }
        }
    }
}
