/*
 * Prepares and runs a stored procedure call as a data statement. The procedure's table comes from
 * the parsed callable statement, or else from tokens of the original text, and its parameter
 * metadata is fetched once and cached. Preparation can check that the procedure and each named
 * parameter exist. It renames positional parameters to their metadata names and then binds
 * parameters into the query. Execution uses the prepared query when there is one.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class StoredProcedureStatement : DataStatementBase
    {
        protected internal ParameterInfoList parameterInfo;

        public ParameterInfoList GetMetadata2()
        {
            // Metadata is fetched on first use and reused afterwards. Any lookup failure is
            // wrapped in a DetailedException tagged StoredProcedureStatement.
            if (parameterInfo == null)
            {
                SqlTable sqlTable = GetStatementTable();
                try
                {
                    string text = sqlTable.GetCatalog();
                    string text2 = sqlTable.GetSchema();
                    string text3 = sqlTable.GetName();
                    parameterInfo = connection.GetParameterSetRaw(text, text2, text3);
                }
                catch (Exception exception)
                {
                    throw new DetailedException("StoredProcedureStatement", ExceptionFormatter.L(exception), exception);
                }
            }

            return parameterInfo;
        }

        protected internal override IResultSet CreateResultSet()
        {
            IDataAccess dA = connection.GetDataAccess();
            // A prepared query is reused as is; otherwise a new SQLQuery is built from the query
            // and command type on each call.
            if (preparedQuery != null)
            {
                return dA.ExecuteQuery(preparedQuery, parameters, GetBehavior());
            }

            SQLQuery sQLQuery = new SQLQuery(query, GetCommandType(), (string)null, (string)null);
            return dA.ExecuteQuery(sQLQuery, parameters, GetBehavior());
        }

        protected internal override void ValidateQuery()
        {
            // Read-only connections reject procedure calls unless they are offline.
            if (connection.GetFlag("readonly", false) && !connection.IsOffline())
            {
                throw ErrorFactory.O("ExecuteException", "The read-only data source supports only SELECT queries.");
            }
        }

        protected internal override void PrepareStatement()
        {
            SqlTable sqlTable = GetStatementTable();
            bool flag = connection.GetFlag("ValidateStoredProcedureParameters", false);
            // Validation is opt-in through the ValidateStoredProcedureParameters flag. Without it,
            // only positional renaming and binding happen.
            if (flag)
            {
                ProcedureInfoList procedures = null;
                try
                {
                    // A failed lookup is swallowed and treated like an empty result, so both end
                    // in the does-not-exist error.
                    procedures = connection.QueryProcedureSet(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName(), true);
                }
                catch (Exception)
                {
                }

                if (procedures == null || procedures.GetCount() == 0)
                {
                    throw ErrorFactory.O("ExecuteException", "The procedure '{0}' does not exist.", sqlTable.GetName());
                }
            }

            ParameterInfoList paramList = null;
            if (parameters != null)
            {
                foreach (QueryParameter bB in parameters)
                {
                    string text = bB.GetName();
                    if (text == null || text.Length <= 0)
                    {
                        throw ErrorFactory.O("ExecuteException", "Parameter name is empty.", text);
                    }

                    if (text.StartsWith("@"))
                    {
                        text = StringSlicer.c(text, 1);
                    }

                    int num = -1;
                    // Names starting with a digit 1-9 are read as 1-based positions. For example,
                    // "2" maps to the metadata parameter at index 1, and the QueryParameter is
                    // renamed to it. A name like "2a" fails to parse, and it and an out-of-range
                    // position keep the name as written.
                    if (text.Length > 0 && text[0] >= '1' && text[0] <= '9')
                    {
                        try
                        {
                            num = int.Parse(text);
                        }
                        catch (Exception)
                        {
                        }

                        // Metadata is loaded for any digit-led name, even one that did not parse.
                        if (paramList == null)
                        {
                            paramList = GetMetadata2();
                        }

                        if (num != -1 && num - 1 < paramList.GetCount())
                        {
                            text = paramList.GetParameterNameAt(num - 1);
                            bB.SetName(text);
                        }
                    }

                    if (!flag)
                    {
                        continue;
                    }

                    if (paramList == null)
                    {
                        paramList = GetMetadata2();
                    }

                    // A known parameter name passes. A name containing '#' also passes when the
                    // prefix StringSlicer.g takes up to the '#' is a known name; anything else
                    // throws.
                    if (paramList.FindIndexByName(text) != -1)
                    {
                        continue;
                    }

                    int num2 = text.IndexOf('#');
                    if (num2 == -1 || paramList.FindIndexByName(StringSlicer.g(text, 0, num2)) == -1)
                    {
                        throw ErrorFactory.O("ExecuteException", "The parameter '{0}' does not exist.", text);
                    }
                }
            }

            // Binding uses the configured source datetime format, falling back to
            // SqlValue.DEFAULTDATETIMEFORMAT.
            DataHelper.BindParameters(query, parameters, ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, SqlValue.DEFAULTDATETIMEFORMAT));
        }

        public override int GetFetchSize()
        {
            SqlTable sqlTable = GetStatementTable();
            if (sqlTable != null)
            {
                // The procedures listed in noFetchSizeProcedures, matched case-insensitively by
                // table name, get a fetch size of 0.
                string[] array = noFetchSizeProcedures;
                string[] array2 = array;
                foreach (string text in array2)
                {
                    if (Utilities.EqualsIgnoreCase(text, sqlTable.GetName()))
                    {
                        return 0;
                    }
                }
            }

            return base.GetFetchSize();
        }

        protected internal virtual SqlTable GetStatementTable()
        {
            // For a non-callable query, the first three tokens TokenSkipper.Q returns become
            // catalog, schema and name. If tokenizing throws, the whole original text becomes the
            // table name.
            if (query.GetCallable() != null)
            {
                return query.GetStatement().GetTable();
            }

            string[] array = null;
            try
            {
                array = TokenSkipper.Q(new SqlTokenizer(query.GetOriginal()));
            }
            catch (Exception)
            {
                return new SqlTable(query.GetOriginal());
            }

            return new SqlTable(array[0], array[1], array[2]);
        }

        private static string[] noFetchSizeProcedures = new string[2] { "sys_installtriallicense", "sys_activatelicense" };
    }
}
