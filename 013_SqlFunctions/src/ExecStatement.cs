/*
 * Runs an EXEC statement as a stored procedure call, taking the procedure table from the parsed
 * EXEC clause. Before the base preparation runs, it replaces the caller's parameter collection
 * with one built from the EXEC column list. The base class then validates and binds these rebuilt
 * parameters.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class ExecStatement : StoredProcedureStatement
    {
        protected internal override SqlTable GetStatementTable()
        {
            SqlTable sqlTable = query.GetExec().GetTable();
            return sqlTable;
        }

        protected internal override void PrepareStatement()
        {
            ApplyDateFormat();
            QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
            foreach (SqlColumn column in query.GetExec().GetColumns())
            {
                string name = column.GetColumnName();
                if (name.StartsWith("@"))
                {
                    name = StringSlicer.c(name, 1);
                }

                object value;
                // A column bound to a placeholder takes its value from the caller's parameter of
                // that name. An unbound placeholder throws a CommandException naming the column.
                if (column.IsValueParameter())
                {
                    string valueParameterName = ((SqlGeneralColumn)column).GetValueParameterName();
                    QueryParameter queryParameter = DataHelper.FindParameterByName(parameters, valueParameterName);
                    if (queryParameter == null)
                    {
                        throw ErrorFactory.O("CommandException", "Unable to bind the parameter: {0}.", name);
                    }

                    value = queryParameter.GetOriginalValue();
                }
                else
                {
                    // Otherwise the column's own expression is evaluated. No expression and a SQL
                    // NULL result both become a null parameter value.
                    SqlValue sqlValue = (!(column.GetValueExpr() == null)) ? column.GetValueExpr().Evaluate() : null;
                    value = ((sqlValue == null || sqlValue.GetValueType() == SqlValueType.NULL) ? ((object)null) : sqlValue.GetOriginalValue());
                }

                QueryParameter queryParameter2 = new QueryParameter(name, value);
                // Each parameter gets the configured preferred date formats, or an empty list when
                // none are set.
                queryParameter2.SetPreferredDateFormats(ProviderConfiguration.ConfigReader.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new string[0]));
                queryParameterCollection.Add(queryParameter2);
            }

            // The rebuilt collection must be in place before base.PrepareStatement, which reads
            // parameters for its checks and binding.
            parameters = queryParameterCollection;
            base.PrepareStatement();
        }
    }
}
