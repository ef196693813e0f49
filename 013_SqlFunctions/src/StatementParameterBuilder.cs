/*
 * Turns a parsed SQL statement and its bound parameters into a PropertyMap of names to string
 * values. BuildParameters is the entry point. Stored procedure calls go through
 * ConvertProcedureParameters. Other statements go through CollectValues, which walks the column
 * list and WHERE criteria and hands each column-value pair to AddColumnValue. AddColumnValue
 * converts by column data type with the connection's two converters, and AddValue stores the
 * result under a name that configuration may rewrite or number. The parser, mappedIndex and output
 * map are reset on each BuildParameters call, while table definitions are loaded once per instance
 * and reused.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal class StatementParameterBuilder
    {
        private ConnectionBase connection;
        private SqlParser parser;
        /// <summary>
        /// Counter for numbered mapped names; set to 1 by each BuildParameters call and advanced by
        /// AddValue whenever UseMappedInput is on.
        /// </summary>
        private int mappedIndex;
        /// <summary>
        /// Filled lazily by GetTableDefinitions and never cleared, so it holds the tables of the
        /// first statement that loaded it.
        /// </summary>
        private TypedHashtable<String, ColumnInfoCollection> tableDefinitions;
        private PropertyMap values = new PropertyMap();
        public StatementParameterBuilder(ConnectionBase active)
        {
            this.connection = active;
        }
        public PropertyMap BuildParameters(SQLQuery query, QueryParameterCollection parameters)
        {
            this.parser = query.GetQuery();
            this.mappedIndex = 1;
            this.values = new PropertyMap();
            // Codes passed to CollectValues: 0 none, 1 insert or upsert, 2 update, 3 delete, 4
            // getdeleted. With 0 the column list is skipped, and only 2 triggers column
            // validation.
            int commandKind = 0;
            // Either the command type or the parser can mark a procedure call; values then come
            // only from the bound parameters, not from the statement.
            if (query.GetCommandType() == CommandType.StoredProcedure || this.parser.IsStoredProcedure())
            {
                this.values = this.ConvertProcedureParameters(parameters);
            }
            else
            {
                // An unparsed statement is rejected unless it is a pass-through query and ParseSql
                // is off. When both hold, it continues with commandKind 0.
                if (this.parser.GetStatementType() == StatementType.UNPARSED && !(DataHelper.IsPassThroughQuery(this.connection, query) && !ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.ParseSql, true)))
                    throw ErrorFactory.Create("ConnectionException", "Invalid statement for the command type specified.", new object[0]);
                if (this.parser.GetStatementType() == StatementType.UPDATE)
                {
                    commandKind = 2;
                }
                else if (this.parser.GetStatementType() == StatementType.INSERT || this.parser.GetStatementType() == StatementType.UPSERT)
                {
                    commandKind = 1;
                }
                else if (this.parser.GetStatementType() == StatementType.DELETE)
                {
                    commandKind = 3;
                }
                else if (this.parser.GetStatementType() == StatementType.GETDELETED)
                    commandKind = 4;
                // A null statement returns the freshly created empty map.
                if (this.parser.GetStatement() != null)
                    this.CollectValues(this.values, this.parser.GetStatement(), parameters, commandKind);
            }
            return this.values;
        }
        private void CollectValues(PropertyMap where, SqlStatement stmt, QueryParameterCollection parms, int commandtype)
        {
            // A statement fed by a subquery contributes nothing: neither its columns nor its
            // criteria are collected.
            bool flag1 = stmt is SqlInsertStatement && ((SqlInsertStatement)stmt).GetSelect() != null;
            bool flag2 = stmt is SqlUpdateStatement && ((SqlUpdateStatement)stmt).GetSelect() != null;
            bool flag3 = stmt is SqlDeleteStatement && ((SqlDeleteStatement)stmt).GetSelect() != null;
            if (flag1 || flag2 || flag3)
                return;
            if (stmt.GetColumns() != null && commandtype != 0)
            {
                ColumnInfoCollection internalTableDefinition = null;
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> elem = stmt.GetColumns().GetEnumerator();
                try
                {
                    while (elem.MoveNext())
                    {
                        EvdeFen.Sql.SqlColumn current = elem.Current;
                        // For UPDATE without FlexibleSchema, every target column must exist and be
                        // writable. The table's column set is queried once, at the first column,
                        // and reused for the rest.
                        if (commandtype == 2 && !ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.FlexibleSchema, false))
                        {
                            if (internalTableDefinition == null)
                            {
                                EvdeFen.Sql.SqlTable table = stmt.GetTable();
                                internalTableDefinition = this.connection.QueryColumnSet(table.GetCatalog(), table.GetSchema(), table.GetName(), false, true);
                            }
                            StatementParameterBuilder.ValidateColumn(this.connection, current, internalTableDefinition);
                        }
                        // Column-list entries pass a null expression, so their own value
                        // expression is used, and bKeepSameValue true, so a repeated column
                        // gathers all its values into a list in AddValue.
                        if (current is SqlGeneralColumn)
                            this.AddColumnValue(where, (SqlGeneralColumn)current, (SqlExpression)null, parms, true);
                    }
                }
                finally
                {
                    // Disposes the enumerator even when ValidateColumn throws partway through the
                    // columns.
                    if (elem != null)
                        ((IDisposable)elem).Dispose();
                }
            }
            if (stmt.GetCriteria() != null)
            {
                // A connection flag picks how criteria are read: loosely from every comparison, or
                // only from equalities joined by AND.
                if (this.connection.GetFlag("EnableLooseCriteriaEvaluation", false))
                {
                    this.CollectLooseCriteria(where, stmt.GetCriteria(), parms);
                }
                else
                {
                    this.CollectEqualityCriteria(where, stmt.GetCriteria(), parms);
                }
            }
        }

        /// <summary>
        /// Walks every branch regardless of AND, OR or NOT, and takes any comparison whose left
        /// side is a column, whatever its operator. Example: NOT (a &gt; 1 OR b = 2) adds a=1 and
        /// b=2, each replacing any earlier value for that name.
        /// </summary>
        private void CollectLooseCriteria(PropertyMap where, SqlExpression expr, QueryParameterCollection parms)
        {
            if (expr is SqlConditionNot)
            {
                this.CollectLooseCriteria(where, ((SqlConditionNot)expr).GetCondition(), parms);
            }
            else
            {
                if (expr is SqlCriteria)
                {
                    if (((SqlCriteria)expr).GetLeft() is SqlGeneralColumn)
                        this.AddColumnValue(where, (SqlGeneralColumn)((SqlCriteria)expr).GetLeft(), ((SqlCriteria)expr).GetRight(), parms, false);
                }
                else if (expr is SqlCondition)
                {
                    this.CollectLooseCriteria(where, ((SqlCondition)expr).GetLeft(), parms);
                    this.CollectLooseCriteria(where, ((SqlCondition)expr).GetRight(), parms);
                }
            }
        }
        /// <summary>
        /// Keeps only equalities joined by AND. Any other logical operator clears the whole map,
        /// including values already added from the column list, and returns false, which stops the
        /// remaining AND branches. Example: a = 1 AND (b = 2 OR c = 3) adds a=1, then reaches the
        /// OR and leaves the map empty. NOT and other expression kinds are ignored and count as
        /// success.
        /// </summary>
        private bool CollectEqualityCriteria(PropertyMap htOutValues, SqlExpression expr, QueryParameterCollection parms)
        {
            if (expr is SqlCriteria)
            {
                SqlCriteria sqlCriteria = (SqlCriteria)expr;
                if (sqlCriteria.GetOperator() == ComparisonType.EQUAL && sqlCriteria.GetLeft() is SqlGeneralColumn)
                    this.AddColumnValue(htOutValues, (SqlGeneralColumn)((SqlCriteria)expr).GetLeft(), ((SqlCriteria)expr).GetRight(), parms, false);
            }
            else if (expr is SqlCondition)
            {
                SqlCondition sqlCondition = (SqlCondition)expr;
                if (sqlCondition.GetLogicOp() == SqlLogicalOperator.And)
                {
                    if (!this.CollectEqualityCriteria(htOutValues, sqlCondition.GetLeft(), parms))
                        return false;
                    if (!this.CollectEqualityCriteria(htOutValues, sqlCondition.GetRight(), parms))
                        return false;
                }
                else
                {
                    htOutValues.Clear();
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Resolves one column's value to a string and stores it through AddValue. str1 is the
        /// statement's table name in lower case, and str2 is the output name. The column's type and
        /// scale come from the statement's table definitions, looked up by the column's table name
        /// or else by str1. When the column is not found, a default ColumnInfo with type 16 and
        /// size 2000 is used.
        /// </summary>
        private void AddColumnValue(PropertyMap htOutValues, SqlGeneralColumn column, SqlExpression expr, QueryParameterCollection parms, bool bKeepSameValue)
        {
            string str1 = this.parser.GetStatement().GetTableName().ToLower();
            string columnName = column.GetColumnName();
            // Criteria pass their right-hand side; column-list entries pass null and fall back to
            // the column's own value expression.
            if (expr == null)
                expr = column.GetValueExpr();
            string str2 = columnName;
            if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.UseInternalName))
            {
                ColumnInfoCollection tableDefinition = this.connection.QueryColumnSet((string)null, (string)null, str1, false, true);
                // The definition is searched by the name cut at its first '#' (see
                // CFixedMappedName), and an empty internal name falls back to the plain column
                // name.
                string cFriendlyName = StatementParameterBuilder.CFixedMappedName(columnName);
                if (tableDefinition.ContainsColumn(cFriendlyName))
                    str2 = tableDefinition.GetExtraInfo2(cFriendlyName, "internalcolumnname");
                if (str2 == null || str2.Length <= 0)
                    str2 = columnName;
            }
            ValueConverter outputConverter = this.connection.GetCache();
            ValueConverter inputConverter = this.connection.GetCache2();
            TypedHashtable<String, ColumnInfoCollection> listTableDefinitions = this.GetTableDefinitions();
            ColumnInfoCollection internalTableDefinition = (ColumnInfoCollection)null;
            if (column.GetTable() != null)
                internalTableDefinition = listTableDefinitions.GetItem(column.GetTable().GetValidName());
            else
                internalTableDefinition = listTableDefinitions.GetItem(str1);
            EvdeFen.Sql.ColumnInfo columnInfo = new EvdeFen.Sql.ColumnInfo(column.GetColumnName(), 16, 2000);
            if (internalTableDefinition != null && internalTableDefinition.ContainsColumn(column.GetColumnName()))
                columnInfo = internalTableDefinition.RemoveItem(column.GetColumnName());
            // For a parameter placeholder, the value is the bound parameter's original value.
            // Nothing is added when the parameter is not found, its value is null, or the map
            // already has the column name as a key.
            if (TokenSkipper.IsParameter(expr))
            {
                QueryParameter queryParameter = StatementParameterBuilder.FindParameter(parms, ((SqlValueExpression)expr).GetParameterName());
                if (queryParameter != null && queryParameter.GetOriginalValue() != null && !htOutValues.ContainsKey((object)columnName))
                {
                    object originalValue = queryParameter.GetOriginalValue();
                    string str3;
                    if (originalValue is string)
                    {
                        // Strings for data types 5, 6, 7, 8 and 15 are parsed by the input
                        // converter and re-formatted by the output converter; other strings pass
                        // through unchanged. Non-string values always go through the output
                        // converter.
                        str3 = (columnInfo.GetDataType() == 7 || columnInfo.GetDataType() == 8 || columnInfo.GetDataType() == 15 || columnInfo.GetDataType() == 6 || columnInfo.GetDataType() == 5) ? outputConverter.FormatValue(inputConverter.ConvertValue((string)originalValue, columnInfo.GetDataType(), columnInfo.GetScale())) : (string)originalValue;
                    }
                    else
                        str3 = outputConverter.FormatValue(queryParameter.GetOriginalValue());
                    if (str3 != null)
                        this.AddValue(htOutValues, str2, str3, bKeepSameValue);
                }
            }
            else if (expr is SqlExpressionList)
            {
                // A value list becomes one string: each element is converted, elements are joined
                // by commas, strings and datetimes are quoted, and the result is wrapped in
                // parentheses. Example: IN ('a', 'b') stores "('a','b')".
                TextBuilder builder = new TextBuilder();
                SqlExpression[] exprList = ((SqlExpressionList)expr).GetExprList();
                int index = 0;
                while (index < exprList.Length)
                {
                    SqlExpression sqlvalue = exprList[index];
                    if (builder.GetLength() > 0)
                        builder.Append(",");
                    SqlValueType val = SqlValueType.UNKNOWN;
                    string S = "";
                    if (TokenSkipper.IsParameter(sqlvalue))
                    {
                        EvdeFen.Sql.QueryParameter Queryparameter = StatementParameterBuilder.FindParameter(parms, ((SqlValueExpression)sqlvalue).GetParameterName());
                        // An unresolved parameter, or one skipped because the column is already in
                        // the map, leaves an empty, unquoted slot, so (@p, 'a') can produce
                        // "(,'a')".
                        if (Queryparameter != null && Queryparameter.GetOriginalValue() != null && !htOutValues.ContainsKey((object)columnName))
                        {
                            val = DataHelper.ToSqlValueType(columnInfo.GetDataType());
                            object originalValue = Queryparameter.GetOriginalValue();
                            if (originalValue is string)
                            {
                                S = (columnInfo.GetDataType() == 7 || columnInfo.GetDataType() == 8 || columnInfo.GetDataType() == 15 || columnInfo.GetDataType() == 6 || columnInfo.GetDataType() == 5) ? outputConverter.FormatValue(inputConverter.ConvertValue((string)originalValue, columnInfo.GetDataType(), columnInfo.GetScale())) : (string)originalValue;
                            }
                            else
                            {
                                S = outputConverter.FormatValue(originalValue);
                            }
                        }
                    }
                    else
                    {
                        SqlValue sqlValue = sqlvalue.Evaluate();
                        val = sqlValue.GetValueType();
                        string cString = sqlValue.GetValueAsString("");
                        // Numeric literals are converted with the default converter to the
                        // column's type and scale, then formatted; other literals keep their
                        // evaluated text.
                        if (SqlValueType.NUMBER == val)
                        {
                            object obj = (object)ValueConverter.Default.ConvertValue(cString, columnInfo.GetDataType(), columnInfo.GetScale());
                            S = outputConverter.FormatValue(obj);
                        }
                        else
                            S = cString;
                    }
                    if (val == SqlValueType.STRING || val == SqlValueType.DATETIME)
                        builder.Append("'").Append(S).Append("'");
                    else
                        builder.Append(S);
                    ++index;
                }
                this.AddValue(htOutValues, str2, "(" + builder.ToString() + ")", bKeepSameValue);
            }
            else
            {
                // Any expression that is neither a parameter, a list nor a plain value adds
                // nothing.
                if (!(expr is SqlValueExpression))
                    return;
                SqlValue sqlValue = expr == null ? (SqlValue)null : expr.Evaluate();
                if (sqlValue != null)
                {
                    // A SQL NULL literal adds no entry for the column.
                    if (sqlValue.GetValueType() != SqlValueType.NULL)
                    {
                        string s;
                        // Types 7, 8 and 15 use the default converter for numeric literals and the
                        // input converter otherwise. Types 5 and 6 always use the input converter.
                        // All other types keep the literal's text.
                        if (columnInfo.GetDataType() == 7 || columnInfo.GetDataType() == 8 || columnInfo.GetDataType() == 15)
                        {
                            if (sqlValue.GetValueType() == SqlValueType.NUMBER)
                            {
                                object obj = (object)ValueConverter.Default.ConvertValue(sqlValue.GetValueAsString((string)null), columnInfo.GetDataType(), columnInfo.GetScale());
                                s = outputConverter.FormatValue(obj);
                            }
                            else
                            {
                                object obj = (object)inputConverter.ConvertValue(sqlValue.GetValueAsString((string)null), columnInfo.GetDataType(), columnInfo.GetScale());
                                s = outputConverter.FormatValue(obj);
                            }
                        }
                        else if (columnInfo.GetDataType() == 6 || columnInfo.GetDataType() == 5)
                        {
                            object obj = (object)inputConverter.ConvertValue(sqlValue.GetValueAsString((string)null), columnInfo.GetDataType(), columnInfo.GetScale());
                            s = outputConverter.FormatValue(obj);
                        }
                        else
                            s = sqlValue.GetValueAsString((string)null);
                        if (s != null)
                            this.AddValue(htOutValues, str2, s, bKeepSameValue);
                    }
                }
            }
        }

        /// <summary>
        /// The connection is queried only on the first call. If that query throws, or the statement
        /// is null then, the empty map stays cached and later lookups find no definitions.
        /// </summary>
        private TypedHashtable<string, ColumnInfoCollection> GetTableDefinitions()
        {
            if (this.tableDefinitions == null)
            {
                this.tableDefinitions = new TypedHashtable<string, ColumnInfoCollection>();
                if (this.parser.GetStatement() != null)
                {
                    try
                    {
                        this.tableDefinitions = this.connection.GetStatementTables(this.parser.GetStatement());
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return this.tableDefinitions;
        }
        /// <summary>
        /// Throws ColumnDoesNotExistException for a column missing from the definition, and
        /// ReadOnlyException for a read-only one unless the connection flag
        /// allowreadonlycolumnsinupdate is set.
        /// </summary>
        private static void ValidateColumn(ConnectionBase m, SqlColumn p, ColumnInfoCollection q)
        {
            if (!q.ContainsColumn(p.GetColumnName()))
                throw ErrorFactory.Create("ColumnDoesNotExistException", "The column [{0}] does not exist", new object[1]
                {
          (object) p.GetColumnName()
                });
            if (!m.GetFlag("allowreadonlycolumnsinupdate", false) && q.IsReadonlyByName(p.GetColumnName()))
                throw ErrorFactory.Create("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[1] { (object)p.GetColumnName() });
        }

        private static EvdeFen.Sql.QueryParameter FindParameter(EvdeFen.Sql.QueryParameterCollection r, string value)
        {
            EvdeFen.Sql.QueryParameter result = DataHelper.FindParameterByName(r, value);
            return result;
        }
        /// <summary>
        /// Cuts a name at its first '#', so "Name#2" becomes "Name". When nothing precedes the '#',
        /// the whole name is passed to Utilities.ReplaceIfNotEmpty with '#' and '_' instead. Names
        /// without '#' return unchanged.
        /// </summary>
        private static string CFixedMappedName(string v)
        {
            string s1 = v;
            if (v.Contains("#"))
            {
                string s2 = s1.Substring(0, s1.IndexOf('#'));
                if (Utilities.IsNullOrEmpty(s2))
                {
                    s2 = Utilities.ReplaceIfNotEmpty(v, "#", "_");
                }
                return s2;
            }
            else
            {
                return v;
            }
        }
        /// <summary>
        /// Maps each bound procedure parameter to a string keyed by its full name. The procedure's
        /// declared parameters are fetched to learn type and scale. If that fetch fails, the error
        /// is only logged and every parameter keeps the defaults, type 16 and scale 255.
        /// </summary>
        private PropertyMap ConvertProcedureParameters(EvdeFen.Sql.QueryParameterCollection parameters)
        {
            PropertyMap out7 = new PropertyMap();

            ValueConverter outputConverter = this.connection.GetCache();
            ValueConverter inputConverter = this.connection.GetCache2();

            // For a bare SP statement the procedure name is taken from the original text;
            // otherwise it comes from the statement's table.
            EvdeFen.Sql.SqlTable table = parser.GetStatementType() == StatementType.SP ? new EvdeFen.Sql.SqlTable(parser.GetOriginal()) : parser.GetStatement().GetTable();
            SpParameterInfo[] listprocedureparameters = new SpParameterInfo[0];
            ParameterInfoList outputInfo = new ParameterInfoList();
            try
            {
                listprocedureparameters = this.connection.GetProcedureParameters(table.GetCatalog(), table.GetSchema(), table.GetName());
            }
            catch (Exception e)
            {
                this.connection.LogMessage(e, 0);
            }

            foreach (EvdeFen.Sql.SpParameterInfo parameter in listprocedureparameters)
            {
                // Only declared parameters whose parameter type is 1 or 2 are kept for the type
                // lookup below.
                if (parameter.GetParamType() == 1 || parameter.GetParamType() == 2)
                {
                    outputInfo.Append(parameter);
                }
            }

            int nCounter;
            for (nCounter = 0; parameters != null && nCounter < parameters.Size(); ++nCounter)
            {
                EvdeFen.Sql.QueryParameter parameter = parameters.Get(nCounter);

                // Parameters without a name or with a null value are left out of the result.
                if (parameter.GetName() == null || parameter.GetOriginalValue() == null)
                    continue;

                int iIndexOfPound = parameter.GetName().IndexOf('#');
                // The lookup uses the name up to '#', so "p#1" matches a declared "p", while the
                // output key stays "p#1".
                string ParameterName = iIndexOfPound > -1 ? parameter.GetName().Substring(0, iIndexOfPound) : parameter.GetName();

                int iPositionOfParameter = outputInfo.FindIndexByName(ParameterName);

                int iValueType = 16;
                int iScale = 255;
                if (-1 < iPositionOfParameter)
                {
                    SpParameterInfo paramInfo = (SpParameterInfo)outputInfo.GetItem(iPositionOfParameter);
                    iValueType = paramInfo.GetDataType();
                    iScale = paramInfo.GetScale();
                }

                object value = parameter.GetOriginalValue();

                string convertedValue = value.ToString();

                if (value is string)
                {
                    // Unlike AddColumnValue, type 5 is not converted here. If conversion throws,
                    // the value's plain ToString() text is kept.
                    if (iValueType == 7 || iValueType == 8 || iValueType == 15 || iValueType == 6)
                    {
                        try
                        {
                            object objInput = inputConverter.ConvertValue((string)value, iValueType, iScale);
                            convertedValue = outputConverter.FormatValue(objInput);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                        convertedValue = (string)value;
                }
                else
                {
                    convertedValue = outputConverter.FormatValue(parameter.GetOriginalValue());
                }

                // A later parameter with the same full name overwrites the earlier value.
                out7.ReplaceValue(parameter.GetName(), convertedValue);
            }

            return out7;
        }

        /// <summary>
        /// Stores q under the name p, first cut at '#' unless FlexibleSchema is on. With
        /// UseMappedInput, the name itself is stored under "map:mappednameN", and the value goes
        /// under "mappednameN", where N is the current mappedIndex, which is then incremented.
        /// Example: the first call for City stores map:mappedname1=City and mappedname1=value.
        /// </summary>
        private void AddValue(PropertyMap m, string p, string q, bool pbExpr)
        {
            string cFixedMappedName = ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.FlexibleSchema) ? p : StatementParameterBuilder.CFixedMappedName(p);
            if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.UseMappedInput))
            {
                m.ReplaceValue("map:mappedname" + this.mappedIndex.ToString(), cFixedMappedName);
                int p1 = this.mappedIndex;
                int num;
                this.mappedIndex = (num = p1) + 1;
                string str = "mappedname" + num.ToString();
                cFixedMappedName = str;
            }
            // When pbExpr is set and the key exists, values accumulate: a single string becomes an
            // ItemList holding old and new, and an existing list is appended to. Otherwise the new
            // value replaces the old one. Mapped names are unique per call, so they never
            // accumulate.
            if (m.ContainsKey((object)cFixedMappedName) && pbExpr)
            {
                object obj = m.GetValue((object)cFixedMappedName);
                if (obj is ItemList<string>)
                {
                    ((ItemList<string>)obj).Add(q);
                }
                else
                {
                    string s = (string)obj;
                    m.Remove(cFixedMappedName);
                    ItemList<string> lR = new ItemList<string>();
                    lR.Add(s);
                    lR.Add(q);
                    m.ReplaceValue(cFixedMappedName, lR);
                }
            }
            else
            {
                m.ReplaceValue(cFixedMappedName, q);
            }
        }


    }
}
