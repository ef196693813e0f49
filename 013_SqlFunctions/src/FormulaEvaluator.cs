/*
 * Evaluates one formula column of a SQL statement against a row (a ResultRow), a result set (an
 * IResultSet) or no result at all. Create resolves the column to an IFunction and validates its
 * argument count before the instance is returned. EvaluateFormula turns each formula parameter
 * into a plain value through the recursive EvaluateExpression, then passes the values to the
 * function. Column references are read by alias from a ResultRow, or by ordinal from an
 * IResultSet. Ordinals are looked up once per column and kept in the per-instance ordinalCache.
 * Server-side functions are not computed here: their value is read from the result like an
 * ordinary column.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class FormulaEvaluator : IFormula
    {
        /// <summary>
        /// Kept so that evaluators for nested formula parameters can be created with the same
        /// connection.
        /// </summary>
        private IConnectionExt connection;

        /**
        * The current statement.
        */
        private SqlStatement statement;

        /**
        * The formula column that this class represents;
        */
        private SqlFormulaColumn column;

        /**
        * The function resolver used to resolve the function.
        */
        private IFunctionResolver functionResolver;

        /**
        * The function matching the formula column.
        */
        private IFunction function;

        /// <summary>
        /// Only forwarded to the evaluators built for nested formula parameters.
        /// </summary>
        private string tableName;
        private ValueConverter cache2;
        private ValueConverter cache;
        private ColumnInfoCollection metadata = null;
        /// <summary>
        /// Maps each column to the ordinal found in the first IResultSet that asked for it. Later
        /// rows reuse that ordinal without searching the metadata again. The cache belongs to this
        /// instance, so a fresh nested evaluator starts empty.
        /// </summary>
        private TypedHashtable<SqlColumn, int> ordinalCache = new TypedHashtable<SqlColumn, int>();
        /// <summary>
        /// Forwarded unchanged to the function resolver and to nested evaluators.
        /// </summary>
        private string serverFunctions;

        /// <summary>
        /// Instances are built only through Create, which guarantees that the function has been
        /// resolved and validated.
        /// </summary>
        private FormulaEvaluator() { }

        /**
        * Constructs a new instance to represent the passed formula column.
        * The function is validated on creation and an error is produced if something is wrong.
        *
        * @param connection The connection.
        * @param statement The current statement.
        * @param column The formula column to represent.
        * @param tableName The name of the table the column is associated to.
        * @param metadata The column metadata of the table.
        * @param serverFunctions The functions resolved by the source.
        */
        public static FormulaEvaluator Create(IConnectionExt connection, SqlStatement statement, SqlFormulaColumn column, string tableName, ColumnInfoCollection metadata, string serverFunctions)
        {
            FormulaEvaluator instance = new FormulaEvaluator();
            instance.connection = connection;
            instance.cache2 = connection.GetCache2();
            instance.cache = connection.GetCache();
            instance.functionResolver = connection.GetFunctionResolver(statement);
            instance.statement = statement;
            instance.column = column;
            instance.serverFunctions = serverFunctions;

            // With no statement, the literal "Dummy" is passed as the table name, so function
            // resolution still gets a non-null name.
            string statementTable = (statement == null ? "Dummy" : statement.GetTableName());
            instance.function = SqlFunctionResolver.CreateFunction(instance.functionResolver, connection.GetQueryEvaluation(), statementTable, statement, column, serverFunctions);

            instance.tableName = tableName;
            // Validate throws before the instance is returned, so a caller never receives an
            // evaluator with a missing function or a bad argument count.
            instance.Validate();
            instance.metadata = metadata;
            return instance;
        }

        /**
        * Checks that the function exists and that the number of arguments is allowed.
        *
        * @throws exception if the function is unknown or the argument count is invalid.
        */
        private void Validate()
        {
            if (function == null)
            {
                throw ErrorFactory.O("sql:function", "Unknown function: {0}", new object[1] { column.GetColumnName() });
            }

            // A maximum of -1 skips the upper-bound check, so such functions accept any number of
            // arguments above the minimum. The count is of the column's own parameters only; the
            // evaluator and result that EvaluateFormula prepends for FunctionBase2 are not
            // counted.
            if (function.GetMaxArgs() != -1 && column.GetParameters().Size() > function.GetMaxArgs())
            {
                throw ErrorFactory.O("sql:function", "Function '{0}' accepts at most {1} arguments",
                    new object[2] { column.GetColumnName(), function.GetMaxArgs() });
            }

            if (column.GetParameters().Size() < function.GetMinArgs())
            {
                throw ErrorFactory.O("sql:function", "Function '{0}' accepts at least {1} arguments",
                    new object[2] { column.GetColumnName(), function.GetMinArgs() });
            }
        }

        public IConnectionExt GetProvider()
        {
            return connection;
        }

        public ColumnInfoCollection GetMetadata3()
        {
            return metadata;
        }

        public SqlStatement GetStatement()
        {
            return statement;
        }

        public SqlFormulaColumn GetColumn()
        {
            return column;
        }

        public IFunction GetFunction()
        {
            return function;
        }

        /// <summary>
        /// The result may be null, a ResultRow or an IResultSet. Column references in any other
        /// kind of object evaluate to null.
        /// </summary>
        public object Evaluate(object result)
        {
            return EvaluateFormula(this, result);
        }

        /// <summary>
        /// Returns -1 whenever the result is not an IResultSet. Otherwise it returns the cached
        /// ordinal, or searches the result set metadata once and caches whatever FindOrdinalIn
        /// returns, including a miss.
        /// </summary>
        private static int GetColumnOrdinal(TypedHashtable<SqlColumn, int> ordinals, object result, SqlStatement statement, SqlColumn column)
        {
            int ordinal = -1;

            if (result is IResultSet)
            {
                bool isJoin = (statement != null && statement.IsJoinQuery());
                if (!ordinals.ContainsKey(column))
                {
                    ColumnInfoCollection columns = new ColumnInfoCollection(((IResultSet)result).GetMetadata());
                    string tableAlias = null;
                    // In a join query the table alias is included in the search, so same-named
                    // columns from different tables can be told apart. Outside joins the alias is
                    // left null.
                    if (isJoin)
                    {
                        SqlTable table = column.GetTable();
                        tableAlias = (table == null ? null : table.GetAlias());
                    }
                    string columnName = column.GetColumnName();
                    string alias;
                    if (column is SqlGeneralColumn)
                    {
                        // We may have GENERAL('X'),
                        // the following check means that we want to force the name to X only when @@SourceResolvesAliases is true.
                        if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SourceResolvesAliases, false)) { alias = column.GetAlias(); }
                        else { alias = null; }
                    }
                    else
                    {
                        alias = column.GetAlias();
                    }
                    ordinal = columns.FindOrdinalIn(tableAlias, columnName, alias);
                    ordinals.SetItem(column, ordinal);
                }
                else
                {
                    ordinal = ordinals.GetItem(column);
                }
            }

            return ordinal;
        }
        /// <summary>
        /// The lookup depends on the kind of result. A ResultRow is read by a name built from the
        /// column alias. An IResultSet is read by ordinal, with a negative ordinal yielding null. A
        /// null result, or any other kind, yields null.
        /// </summary>
        private static object GetColumnValue(TypedHashtable<SqlColumn, int> ordinals, object result, SqlStatement statement, SqlColumn column, ColumnInfoCollection metadata)
        {
            if (result == null)
            {
                return null;
            }
            else if (result is ResultRow)
            {
                ResultRow row = (ResultRow)result;
                string name = column.GetAlias();

                // Only the part after the last dot is kept, then mapped to an internal name. For
                // example, alias "T.Price" with table name "T" becomes "T_Price" when row.dS() is
                // false, and "t.price" when it is true. String.Split returns at least one element,
                // so the last part always exists.
                string[] parts = name.Split('.');
                if (parts.Length > 0)
                {
                    name = GetInternalName(parts[parts.Length - 1], metadata);
                    if (column.GetTableName() != null && !column.GetTableName().Equals(""))
                    {
                        if (row.dS())
                        {
                            name = column.GetTableName() + '.' + name;
                        }
                        else
                        {
                            name = column.GetTableName() + '_' + name;
                        }
                    }
                    // The lowercasing happens after the table prefix is added, so the prefix is
                    // lowercased as well.
                    if (row.dS())
                    {
                        name = name.ToLower();
                    }
                }

                return row.uT(name);
            }
            else if (result is IResultSet)
            {
                IResultSet resultSet = (IResultSet)result;
                try
                {
                    int ordinal = GetColumnOrdinal(ordinals, resultSet, statement, column);
                    return (ordinal > -1 ? resultSet.GetValue(ordinal) : null);
                }
                catch (Exception ex)
                {
                    // Any failure while finding the ordinal or reading the value is rethrown as a
                    // DetailedException, with the original kept as its inner exception.
                    throw new DetailedException("", ExceptionFormatter.L(ex), ex);
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Null is returned for a missing constant or a missing expression. Otherwise the
        /// expression is evaluated and its SqlValue is converted to a plain object.
        /// </summary>
        private static object EvaluateConstant(SqlConstantColumn constant)
        {
            if (constant == null)
            {
                return null;
            }
            SqlExpression expr = constant.GetExpr();
            if (expr == null)
            {
                return null;
            }
            return SqlUtilities.GetObjectFromSqlValue(expr.Evaluate());
        }

        /// <summary>
        /// Shared by every evaluator instance.
        /// </summary>
        private static ValueComparer comparer = new ValueComparer();

        /// <summary>
        /// A column reference needs a result, so a null result throws instead of returning null.
        /// For a general column, the statement's resolved column is preferred. It is used only when
        /// that column has an ordinal in the result set, or when the result is a ResultRow.
        /// Otherwise the original column is read.
        /// </summary>
        private static object ResolveColumnValue(SqlColumn column, FormulaEvaluator evaluator, object result, ColumnInfoCollection metadata)
        {
            if (result == null)
            {
                throw ErrorFactory.O("Formula", "This function is result dependent and cannot be evaluated statically.", new object[0]);
            }
            SqlStatement statement = evaluator.GetStatement();
            if (statement != null && column is SqlGeneralColumn)
            {
                SqlColumn resolved = statement.GetResolvedColumn(column.GetTableName(), column.GetColumnName());
                // This ordinal lookup also fills the cache for the resolved column, so the read in
                // GetColumnValue reuses it.
                if (resolved != null && (GetColumnOrdinal(evaluator.ordinalCache, result, evaluator.statement, resolved) > -1 || result is ResultRow))
                {
                    column = resolved;
                }
            }
            return GetColumnValue(evaluator.ordinalCache, result, evaluator.statement, column, metadata);
        }

        /// <summary>
        /// Recursively reduces a parsed expression to a plain value (null, string, bool, number or
        /// object array). The type tests run in order and the first match wins.
        /// </summary>
        private static object EvaluateExpression(object expression, FormulaEvaluator evaluator, object result, ColumnInfoCollection metadata)
        {
            if (expression is SqlFormulaColumn)
            {
                // A nested formula gets its own evaluator through Create, so it is resolved and
                // validated each time it is evaluated. Its ordinal cache starts empty.
                return EvaluateFormula(Create(evaluator.connection, evaluator.statement, (SqlFormulaColumn)expression, evaluator.tableName, evaluator.metadata, evaluator.serverFunctions), result);
            }
            else if (expression is SqlConstantColumn)
            {
                return EvaluateConstant((SqlConstantColumn)expression);
            }
            else if (expression is SqlColumn)
            {
                return ResolveColumnValue((SqlColumn)expression, evaluator, result, metadata);
            }
            else if (expression is SqlToken)
            {
                return ((SqlToken)expression).Value;
            }
            else if (expression is SqlOperationExpression)
            {
                SqlOperationExpression operation = (SqlOperationExpression)expression;
                SqlExpression left = operation.GetLeft();
                // Operands that are columns or operations are evaluated first and replaced by
                // literal value expressions. Other operands are kept as parsed. For example, a
                // column holding the int 5 becomes a NUMBER literal "5". A null becomes the SQL
                // null value. Any non-string, non-bool value is treated as a NUMBER through its
                // ToString text.
                if (left is SqlColumn || left is SqlOperationExpression)
                {
                    object value = EvaluateExpression(operation.GetLeft(), evaluator, result, metadata);
                    if (value == null)
                    {
                        left = new SqlValueExpression(SqlValue.GetNullValueInstance());
                    }
                    else if (value is string)
                    {
                        left = new SqlValueExpression(SqlValueType.STRING, value.ToString());
                    }
                    else if (value is bool)
                    {
                        left = new SqlValueExpression(SqlValueType.BOOLEAN, value.ToString());
                    }
                    else
                    {
                        left = new SqlValueExpression(SqlValueType.NUMBER, value.ToString());
                    }
                }
                SqlExpression right = operation.GetRight();
                if (right is SqlColumn || right is SqlOperationExpression)
                {
                    object value = EvaluateExpression(operation.GetRight(), evaluator, result, metadata);
                    if (value == null)
                    {
                        right = new SqlValueExpression(SqlValue.GetNullValueInstance());
                    }
                    else if (value is string)
                    {
                        // The right side keeps its string, boolean or number type, as the left
                        // side does.
                        right = new SqlValueExpression(SqlValueType.STRING, value.ToString());
                    }
                    else if (value is bool)
                    {
                        right = new SqlValueExpression(SqlValueType.BOOLEAN, value.ToString());
                    }
                    else
                    {
                        right = new SqlValueExpression(SqlValueType.NUMBER, value.ToString());
                    }
                }
                try
                {
                    // A new operation is built from the substituted operands, so the parsed
                    // expression tree is not modified. The SqlValue result is mapped back to null,
                    // a number (defaulting to 0), a bool (defaulting to false) or a string.
                    SqlValue sqlValue = new SqlOperationExpression(operation.GetOperator(), left, right).Evaluate();
                    SqlValueType valueType = sqlValue.GetValueType();
                    if (valueType == SqlValueType.NULL)
                    {
                        return null;
                    }
                    else if (valueType == SqlValueType.NUMBER)
                    {
                        return sqlValue.GetValueAsNumber(0);
                    }
                    else if (valueType == SqlValueType.BOOLEAN)
                    {
                        return sqlValue.GetValueAsBool(false);
                    }
                    else
                    {
                        return sqlValue.GetValueAsString(null);
                    }
                }
                catch (Exception ex)
                {
                    throw new DetailedException("", ExceptionFormatter.L(ex), ex);
                }
            }
            else if (expression is SqlExpression && ((SqlExpression)expression).IsEvaluatable())
            {
                try
                {
                    SqlValue sqlValue = ((SqlExpression)expression).Evaluate();
                    SqlValueType valueType = sqlValue.GetValueType();
                    if (valueType == SqlValueType.NULL)
                    {
                        return null;
                    }
                    else if (valueType == SqlValueType.NUMBER)
                    {
                        return sqlValue.GetValueAsNumber(0);
                    }
                    else if (valueType == SqlValueType.BOOLEAN)
                    {
                        return sqlValue.GetValueAsBool(false);
                    }
                    else
                    {
                        return sqlValue.GetValueAsString(null);
                    }
                }
                catch (Exception ex)
                {
                    throw new DetailedException("", ExceptionFormatter.L(ex), ex);
                }
            }
            else if (expression is SqlCondition)
            {
                SqlCondition condition = (SqlCondition)expression;
                object leftValue = EvaluateExpression(condition.GetLeft(), evaluator, result, metadata);
                object rightValue = EvaluateExpression(condition.GetRight(), evaluator, result, metadata);
                // Both sides are always evaluated before the operator is checked. AND and OR
                // return true only when both sides are bools. A null or non-bool on either side
                // gives false, for example true OR null gives false. Any other operator also gives
                // false.
                if (condition.GetLogicOp() == SqlLogicalOperator.And)
                {
                    return leftValue is bool && rightValue is bool && (bool)leftValue && (bool)rightValue;
                }
                else if (condition.GetLogicOp() == SqlLogicalOperator.Or)
                {
                    return leftValue is bool && rightValue is bool && ((bool)leftValue || (bool)rightValue);
                }
                else
                {
                    return false;
                }
            }
            else if (expression is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)expression;
                object leftValue = EvaluateExpression(criteria.GetLeft(), evaluator, result, metadata);
                object rightValue = EvaluateExpression(criteria.GetRight(), evaluator, result, metadata);
                ComparisonType comparison = criteria.GetOperator();
                // Only the six operators listed below short-circuit on null. Any other operator
                // passes the null values on to the comparer.
                if (leftValue == null || rightValue == null)
                {
                    switch (comparison)
                    {
                        case ComparisonType.EQUAL:
                        case ComparisonType.BIGGER_EQUAL:
                        case ComparisonType.BIGGER:
                        case ComparisonType.SMALLER_EQUAL:
                        case ComparisonType.SMALLER:
                        case ComparisonType.NOT_EQUAL:
                            // In these cases, comparing something with NULL yields NULL.
                            return null;
                    }
                }
                try
                {
                    // An exception from the comparer is turned into false rather than propagated.
                    return comparer.U(leftValue, rightValue, criteria.GetOperator());
                }
                catch (Exception)
                {
                    // Not compatible
                    return false;
                }
            }
            else if (expression is SqlConditionNot)
            {
                SqlConditionNot notCondition = (SqlConditionNot)expression;
                object value = EvaluateExpression(notCondition.GetCondition(), evaluator, result, metadata);
                // A null condition stays null. Otherwise the value is compared with false using
                // EQUAL.
                if (value == null)
                {
                    return null;
                }
                try
                {
                    return comparer.U(false, value, ComparisonType.EQUAL);
                }
                catch (Exception)
                {
                    // Not compatible
                    return false;
                }
            }
            else if (expression is SqlExpressionList)
            {
                // Each element is evaluated in order, and the results are returned as an object
                // array with the same length.
                SqlExpressionList list = (SqlExpressionList)expression;
                SqlExpression[] expressions = list.GetExprList();
                object[] values = new object[expressions.Length];
                for (int i = 0; i < expressions.Length; i++)
                {
                    values[i] = EvaluateExpression(expressions[i], evaluator, result, metadata);
                }
                return values;
            }
            return null;
        }

        /// <summary>
        /// Returns null when there is no evaluator, no function resolver or no function. For a
        /// FunctionBase2, the evaluator and the result come first in the argument array. For
        /// example, with two parameters the function receives [evaluator, result, p0, p1].
        /// </summary>
        private static object EvaluateFormula(FormulaEvaluator evaluator, object result)
        {
            if (evaluator == null || evaluator.functionResolver == null)
            {
                return null;
            }
            ItemList<object> args = new ItemList<object>();
            IFunction function = evaluator.GetFunction();
            if (function is FunctionBase2)
            {
                args.Add(evaluator);
                args.Add(result);
            }

            if (function == null)
            {
                return null;
            }
            ColumnInfoCollection metadata = evaluator.GetMetadata3();
            SqlFormulaColumn column = evaluator.GetColumn();
            // A server-side function is not evaluated locally. Its value is read from the result
            // under the formula column's own name, and the collected arguments are discarded.
            if (evaluator.GetFunction() != null && evaluator.GetFunction().IsServerSideFunction())
            {
                return ResolveColumnValue(column, evaluator, result, metadata);
            }
            else
            {
                int count = column.GetParameters().Size();
                for (int i = 0; i < count; i++)
                {
                    object parameter = column.GetParameters().Get(i);
                    args.Add(EvaluateExpression(parameter, evaluator, result, metadata));
                }
                object[] values = args.ToArrayOf(typeof(object));
                return function.Evaluate(values);
            }
        }

        /// <summary>
        /// Maps a column name to the "internalcolumnname" extra info when the UseInternalName
        /// option is on and metadata is present. If that info is missing or empty, the name is
        /// returned unchanged. If any exception occurs, the name is also returned unchanged.
        /// </summary>
        private static
        string GetInternalName(string name, ColumnInfoCollection metadata)
        {
            string internalName = name;
            if (!ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.UseInternalName) || metadata == null)
            {
                return internalName;
            }
            try
            {
                if (metadata.HasColumn(null, name))
                {
                    internalName = metadata.GetExtraInfo2(name, "internalcolumnname");
                }

                if (internalName == null || internalName.Length <= 0)
                {
                    internalName = name;
                }
            }
            catch (Exception) { }
            return internalName;
        }
    }
}
