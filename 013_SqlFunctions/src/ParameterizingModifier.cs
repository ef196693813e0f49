/*
 * Rewrites a parsed SQL statement in two ways: literal values in its column list become named bind
 * parameters, and table names that differ from their base name are replaced by that base name. The
 * visitor overrides run as the base modifier walks the statement tree. Each literal column found
 * while the COLUMNS clause is visited gets a fresh unique name and a new "@name" expression, and a
 * matching typed parameter is appended to the caller's collection. Names already in that
 * collection at construction are seeded into the used-name list, so generated names do not clash
 * with them.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal sealed class ParameterizingModifier : SqlModifier
    {
        private ConnectionBase connection;
        /// <summary>
        /// Every parameter name taken so far, both pre-existing and generated here; GetParamName
        /// scans it to pick the next free suffix.
        /// </summary>
        private ItemList<string> paramNames;
        private QueryParameterCollection parameters;

        /// <summary>
        /// qpc may be null; the list of used names then stays empty, and the column visitor skips
        /// parameterization because it checks parameters first.
        /// </summary>
        public ParameterizingModifier(ConnectionBase dbService, QueryParameterCollection qpc)
        {
            connection = dbService;
            parameters = qpc;
            paramNames = new ItemList<string>();
            if (parameters != null)
            {
                for (int i = 0; i < qpc.Size(); i++)
                {
                    paramNames.Add(qpc.Get(i).GetName());
                }
            }
        }

        protected override SqlTable Visit(SqlTable t)
        {
            string name = t.GetName();
            if (!Utilities.IsNullOrEmpty(name))
            {
                string baseName = SqlMetadataHelper.GetBaseTableName(name);
                // When the base name equals the written name (ignoring case), the table goes to
                // the default visit; otherwise a copy is built with the base name and every other
                // part kept.
                if (!(Utilities.EqualsIgnoreCase(name, baseName)))
                {
                    string alias = t.GetAlias();
                    // An alias that only repeats the old name, e.g. name "x" aliased "x", is
                    // switched to the base name so it keeps matching the table.
                    if (Utilities.EqualsIgnoreCase(name, alias))
                    {
                        alias = baseName;
                    }

                    SqlTable table = new SqlTable(t.GetCatalog(), t.GetSchema(), baseName, alias, t.GetJoin(), t.GetNestedJoin(), t.GetQuery(), t.GetTableValueFunction());
                    return table;
                }
            }

            return base.Visit(t);
        }

        protected override SqlColumn Visit(SqlColumn c)
        {
            ColumnInfoCollection meta = null;
            // Only columns visited while in the COLUMNS clause are rewritten; everything else goes
            // to the default visit.
            if (_clause == CLAUSE_TYPE.COLUMNS)
            {
                if (parameters != null && (c is SqlGeneralColumn) && (!c.IsValueParameter()))
                {
                    SqlValue value = c.EvaluateValue();
                    SqlValueType valueType = value.GetValueType();
                    // A NULL literal stays inline, so no parameter is created for it.
                    if (valueType == SqlValueType.NULL)
                    {
                        return c;
                    }

                    // convert value to bind variable...
                    string paramName = GetParamName("param", paramNames, 0);
                    SqlGeneralColumn column;
                    if (c.HasAlias())
                    {
                        column = new SqlGeneralColumn(c.GetTable(), c.GetColumnName(), c.GetAlias(), new SqlValueExpression("@" + paramName));
                    }
                    else
                    {
                        column = new SqlGeneralColumn(c.GetTable(), c.GetColumnName(), new SqlValueExpression("@" + paramName));
                    }

                    // Recording the name makes the next literal in the same statement get a
                    // different suffix.
                    paramNames.Add(paramName);
                    QueryParameter parameter;
                    if (valueType == SqlValueType.BOOLEAN)
                    {
                        parameter = new QueryParameter(paramName, 3, value.GetValueAsBool(false));
                    }
                    else if (valueType == SqlValueType.NUMBER)
                    {
                        parameter = new QueryParameter(paramName, 8, value.GetValueAsDouble(0.0));
                    }
                    else if (valueType == SqlValueType.STRING)
                    {
                        // String values use type code 16 unless the target table's metadata lists
                        // this column with another type.
                        int dataType = 16;
                        if (meta == null)
                        {
                            // retrieve meta for the table that we are working with...
                            string tableName = SqlMetadataHelper.GetBaseTableName(_statement.GetTableName());
                            meta = connection.GetColumnSet(null, null, tableName);
                        }

                        string columnName = c.GetColumnName();
                        if (meta.ContainsName(columnName))
                        {
                            dataType = meta.GetDataTypeByName(columnName);
                        }

                        // For codes 5 and 6 the string is read as a date, with the current time
                        // passed as the default; any other code keeps it as a string.
                        if ((dataType == 5) || (dataType == 6))
                        {
                            parameter = new QueryParameter(paramName, dataType, value.GetValueAsDate(FlexibleDateTime.Now()));
                        }
                        else
                        {
                            parameter = new QueryParameter(paramName, dataType, value.GetValueAsString(""));
                        }
                    }
                    else
                    {
                        // Other value kinds keep their original value, with no explicit type code.
                        parameter = new QueryParameter(paramName, value.GetOriginalValue());
                    }

                    // Only reached when a parameter collection was passed to the constructor.
                    parameters.Add(parameter);
                    return column;
                }
            }

            return base.Visit(c);
        }

        /// <summary>
        /// Appends a counter to name, starting at ix and counting up, until the result is not in
        /// cis.
        /// </summary>
        private static string GetParamName(string name, ItemList<string> cis, int ix)
        {
            while (cis.Contains(name + ix))
            {
                ix++;
            }

            return (name + ix);
        }
    }
}
