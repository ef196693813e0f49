/*
 * Builds WHERE-clause fragments for catalog queries on a caller's SqlTextBuilder, with each helper
 * taking and handing back the same builder so calls chain in query order. The constructor passes
 * the query to CursorResultSet with no parameters, a zero limit and no forced cursor.
 */
using System;

using RedshiftProvider;
namespace RedshiftProvider
{
    /// <summary>
    /// Helpers for building catalog queries.
    /// </summary>
    internal abstract class CatalogQueryHelper : CursorResultSet
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="commandText">Query string</param>
        /// <param name="connection">Connection</param>
        protected internal CatalogQueryHelper(String commandText, RedshiftConnection2 connection) : base(commandText, connection, null, 0, false)
        {
        }

        private static bool IsQuoted(String value)
        {
            // A lone " both starts and ends with a quote, so the Length > 1 check keeps it from
            // being treated as a quoted name.
            return !StringHelper.Ro(value) && value.StartsWith("\"") && value.EndsWith("\"") && value.Length > 1;
        }

        protected internal static SqlTextBuilder AppendFilterEquals(SqlTextBuilder builder, String column, String value, String prefix)
        {
            if (CatalogQueryHelper.IsQuoted(value))
            {
                value = StringUtil3.x(value, 1, value.Length - 1);
            }
            // A null value skips escaping and is passed on unchanged.
            if (value != null)
            {
                // Backslashes and single quotes are doubled so the value stays inside the SQL
                // literal. For example, O'Neil becomes O''Neil.
                value = value.Replace("\\", "\\\\").Replace("'", "''");
            }
            builder.IT(prefix).IT(column).IT("='").IT(value).IT("'");
            return builder;
        }

        protected internal static SqlTextBuilder AppendSchemaFilter(SqlTextBuilder builder, String column)
        {
            builder.IT(column).IT(" NOT IN ('pg_toast') AND ");
            // Temp schemas pg_temp_* and pg_toast_temp_* are excluded except the session's own:
            // the first entry of current_schemas(true), or that name with pg_temp_ swapped for
            // pg_toast_temp_.
            builder.IT("(").IT(column).IT(" !~ '^pg_temp_'  OR ").IT(column).IT(" = (pg_catalog.current_schemas(true))[1]) AND ").IT("(").IT(column).IT(" !~ '^pg_toast_temp_'  OR ").IT(column).IT(" = replace((pg_catalog.current_schemas(true))[1], 'pg_temp_', 'pg_toast_temp_')) ");
            return builder;
        }

        protected internal static SqlTextBuilder AppendUsagePrivilege(SqlTextBuilder builder, String schema)
        {
            // The schema text is placed unquoted, so the caller supplies either a column
            // expression or its own quoted literal.
            return builder.IT(" AND has_schema_privilege(").IT(schema).IT(",'USAGE')");
        }

        protected internal static SqlTextBuilder AppendTablePrivileges(SqlTextBuilder builder, String table, String[] privileges)
        {
            foreach (String text in privileges)
            {
                builder.IT(" AND has_table_privilege(").IT(table).IT(",'").IT(text).IT("')");
            }
            return builder;
        }

        protected internal static void AppendExcludedSchemas(SqlTextBuilder builder, String prefix, String[] schemas)
        {
            builder.IT(" AND ").IT(prefix).IT("nspname NOT IN (");
            // flag turns true after the first name, so a comma comes before every later name but
            // not before the first.
            Boolean flag = false;
            foreach (String text in schemas)
            {
                if (flag)
                {
                    builder.IT(",");
                }
                builder.IT("'").IT(text).IT("'");
                flag = true;
            }
            builder.IT(")");
        }

        public static string LookupName(int oid, RedshiftConnection2 connection, bool reload)
        {
            AliasDictionary<int, string> names = connection.LoadOidTypeNames(reload);
            // Returns an empty string rather than null when no map is loaded or the oid has no
            // entry.
            return (names != null && names.ContainsKey(oid)) ? names.R(oid) : "";
        }
    }
}
