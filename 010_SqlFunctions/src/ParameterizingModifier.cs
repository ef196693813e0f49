/*
 * Rewrites literal values in a statement's column list into named @param placeholders. For each
 * placeholder it adds a matching QueryParameter to the collection passed to the constructor. Table
 * names that carry an internal suffix have the suffix stripped. Names already in the collection
 * are recorded at construction, and each generated name is added as it is made, so new names never
 * repeat an existing one. String values take their parameter type from the target table's column
 * information, when that information has the column.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class ParameterizingModifier : EvdeFen.Sql.SqlModifier
    {
        DataConnection connection;
        EvdeFen.Sql.QueryParameterCollection parameters;
        /// <summary>
        /// Holds every parameter name in use: first those from the supplied collection, then each
        /// name generated by Visit(SqlColumn).
        /// </summary>
        RecordList<string> parameterNames;

        public ParameterizingModifier(DataConnection conn, QueryParameterCollection queryParameters)
        {
            connection = conn;
            parameters = queryParameters;

            this.parameterNames = new RecordList<string>();
            // The collection may be null, which leaves the list empty. In that case
            // Visit(SqlColumn) leaves literal values inline.
            if (parameters != null) {
                for(int i = 0; i < queryParameters.Size(); i++) {
                    this.parameterNames.Add(queryParameters.Get(i).GetName());
                }
            }
        }

        /// <summary>
        /// Stripping is detected by a case-insensitive name change. The rebuilt table copies every
        /// other part, and an alias equal to the old name is replaced by the stripped name so it
        /// loses the suffix too.
        /// </summary>
        protected override SqlTable Visit(SqlTable table)
        {
            string name = table.GetName();
            if (!StringUtil.IsNullOrEmpty(name)) {
                string strippedName = SqlSchemaHelper.StripInternalTableSuffix(name);
                if (!StringUtil.EqualsIgnoreCase(name, strippedName)) {
                    string alias = table.GetAlias();
                    if (StringUtil.EqualsIgnoreCase(name, alias)) {
                        alias = strippedName;
                    }
                    return new SqlTable(table.GetCatalog(), table.GetSchema(), strippedName, alias, table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction());
                }
            }
            return base.Visit(table);
        }

        protected override SqlColumn Visit(SqlColumn column)
        {
            ColumnInfoCollection columns = null;
            
            // Only general columns in the COLUMNS clause that are not already value parameters are
            // rewritten, and only when a parameter collection was supplied; NULL values stay
            // inline.
            if (_clause == CLAUSE_TYPE.COLUMNS) {
                if (parameters != null && column is SqlGeneralColumn && !column.IsValueParameter()) {
                    SqlValue value = column.EvaluateValue();
                    SqlValueType valueType = value.GetValueType();
                    if (valueType == SqlValueType.NULL) {
                        return column;
                    }

                    // Searches upward from param0, so with param0 and param1 already taken this
                    // yields param2; the name is added to the list below so the next column gets a
                    // different one.
                    string parameterName = GetUniqueName("param", this.parameterNames, 0);
                    SqlGeneralColumn parameterColumn;
                    // Table, column name and alias are kept; only the value becomes the @name
                    // placeholder.
                    if (column.HasAlias()) {
                        parameterColumn = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), column.GetAlias(), new SqlValueExpression("@" + parameterName));
                    } else {
                        parameterColumn = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), new SqlValueExpression("@" + parameterName));
                    }

                    this.parameterNames.Add(parameterName);
                    EvdeFen.Sql.QueryParameter parameter;
                    // Boolean and number values get fixed type codes. String values default to
                    // type 16 but take the table column's data type when the schema lookup finds
                    // the column name. Types 5 and 6 read the value as a date, falling back to the
                    // current time; other string types read it as a string with "" as the
                    // fallback. Values of any other kind pass their original value with no type
                    // code.
                    if (valueType == SqlValueType.BOOLEAN) {
                        parameter = new EvdeFen.Sql.QueryParameter(parameterName, 3, value.GetValueAsBool(false));
                    }
                    else if (valueType == SqlValueType.NUMBER) {
                        parameter = new EvdeFen.Sql.QueryParameter(parameterName, 8, value.GetValueAsDouble(0));
                    }
                    else if (valueType == SqlValueType.STRING) {
                        int dataType = 16;
                        // The columns variable is local to this call, so the schema lookup runs
                        // once for each string-valued column, using the statement's table name
                        // with its internal suffix stripped.
                        if (columns == null) {
                            string tableName = SqlSchemaHelper.StripInternalTableSuffix(_statement.GetTableName());
                            columns = connection.GetColumnRows(null, null, tableName);
                        }

                        string columnName = column.GetColumnName();
                        if (columns.ContainsName(columnName)) {
                            dataType = columns.DataTypeByName(columnName);
                        }
                        if (dataType == 5 || dataType == 6) {
                            parameter = new EvdeFen.Sql.QueryParameter(parameterName, dataType, value.GetValueAsDate(FlexibleDateTime.Now()));
                        }
                        else {
                            parameter = new EvdeFen.Sql.QueryParameter(parameterName, dataType, value.GetValueAsString(""));
                        }
                    }
                    else {
                        parameter = new EvdeFen.Sql.QueryParameter(parameterName, value.GetOriginalValue());
                    }
                    // The caller's collection grows by one entry for each column replaced here.
                    parameters.Add(parameter);

                    return parameterColumn;
                }
            }
            return base.Visit(column);
        }

        private static string GetUniqueName(string prefix, RecordList<string> names, int index)
        {
            while (names.Contains(prefix + index)) {
                index++;
            }

            return prefix + index;
        }
    }
}
