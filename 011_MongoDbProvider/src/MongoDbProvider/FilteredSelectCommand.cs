/*
 * Answers a SELECT marked "from last" using the cached results of a previous query. When a
 * selected column is missing from those results, it rewrites the query into a key lookup against
 * the table instead. InitializeStatement makes that choice and records it in requery, so it must
 * run before OpenResultSet. Table metadata comes from FieldMap, keyed by the lower-cased table
 * name.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
    /// <summary>
    /// Provides facilities for selecting from the last results, querying the table again when a selected column is missing there.
    /// </summary>
    internal sealed class FilteredSelectCommand : SelectCommand3
    {
        /// <summary>
        /// This is set only in InitializeStatement. When true, OpenResultSet runs the rewritten
        /// query through the base class instead of serving cached rows.
        /// </summary>
        private bool requery = false;

        protected internal override void InitializeStatement()
        {
            base.InitializeStatement();
            GetFieldMap();

            TableMetadata tableMetadata = null;
            string tableName = ResolvedTable == null ? null : ResolvedTable.GetName();

            if (FieldMap != null && tableName != null) {
                // FieldMap keys are lower-case, so lookups must lower-case the table name too.
                // SelectCommand2 stores its metadata the same way.
                string key = tableName.ToLower();
                if (FieldMap.ContainsKey(key)) {
                    tableMetadata = FieldMap.Get(key);
                }
            }

            SqlQueryStatement select = Parser.GetSelect();
            // Ordinary SELECTs and empty caches leave the parser unchanged. The missing-metadata
            // error is raised only once cached rows exist.
            if (select == null || !select.GetFromLast()) {
                return;
            }

            ItemList<ResultRow> lastResults = GetLastResults();
            if (lastResults == null || lastResults.MW() <= 0) {
                return;
            }

            ResultRow lastRow = lastResults.sV(0);
            if (tableMetadata == null) {
                throw new ResolverException("", MessageFormatter.v("The table '{0}' was not found in the metadata database.", new object[] { tableName }));
            }

            // Only the first cached row is checked. A single selected column for which lC returns
            // null triggers the rewrite.
            foreach (SqlColumn column in Parser.GetSelect().GetColumns()) {
                if (lastRow.lC(column.GetColumnName()) == null) {
                    requery = true;
                    break;
                }
            }

            if (requery) {
                // The rewritten query keeps the original select list and drops the "from last"
                // flag. Its WHERE clause is replaced with the key criteria built from the cached
                // row. The reparsed SQL then replaces the command's parser.
                SqlParser keyQuery = BuildKeyQuery(tableName, tableMetadata, lastRow);
                SqlBuilder builder = SqlBuilder.CreateBuilder();
                select.SetFromLast(false);
                builder.SetStatement(select);
                builder.SetCriteria(keyQuery.GetSelect().GetCriteria());
                this.ReplaceParser(SqlParser.Parse(builder.Build()));
            }
        }

        protected internal override IResultSet OpenResultSet()
        {
            if (requery) {
                return base.OpenResultSet();
            }

            ResultSetState state = Context.WI();
            ItemList<ResultRow> rows;
            // Without a result-set state, an empty list is served instead of null.
            if (state != null) {
                rows = GetLastResults();
            }
            else {
                rows = new ItemList<ResultRow>();
            }

            SqlParser parser = Parser;
            if (Parser.GetSelect() != null && Parser.GetSelect().IsAsteriskQuery()) {
                // A SELECT * is expanded before the result set is built, so the list result set
                // receives explicit columns.
                parser = SelectExpander.n(Parser, this);
            }

            var resultSet = new ListResultSet(Context, parser.GetStatement(), rows);
            resultSet.Initialize(FieldMap);
            return resultSet;
        }

        private ItemList<ResultRow> GetLastResults()
        {
            string tableName = ResolvedTable == null ? null : ResolvedTable.GetName();
            ResultSetState state = Context.WI();

            if (state == null) {
                return null;
            }

            // Without a resolved table name, all cached results are returned. Otherwise only the
            // results recorded for that table are returned.
            if (ResolvedTable == null || StringUtil.IsEmpty(tableName)) {
                return state.GetResults();
            }
            return state.LogLastResults(tableName);
        }

        private static SqlParser BuildKeyQuery(string tableName, TableMetadata tableMetadata, ResultRow row)
        {
            TextBuffer text = new TextBuffer();
            text.lz("SELECT * FROM [").lz(tableName).lz("] WHERE ");

            bool first = true;
            // Only columns for which tableMetadata.IY is true take part, and they are joined with
            // " AND ". If none qualify, the text ends at "WHERE ".
            for (int i = 0; i < tableMetadata.R(); i++) {
                if (!tableMetadata.IY(i)) {
                    continue;
                }

                if (!first) {
                    text.lz(" AND ");
                }

                string columnName = tableMetadata.D(i);
                text.lz("[").lz(columnName).lz("] = ");

                // The listed type codes from tableMetadata.p are written unquoted, or as NULL when
                // the row has no value. Every other code is written as a quoted literal.
                switch (tableMetadata.p(i)) {
                    case 2:
                    case 3:
                    case 7:
                    case 8:
                    case 10:
                    case 11:
                    case 12:
                    case 15:
                        text.lz(row.lC(columnName) ?? "NULL");
                        break;
                    default:
                        text.lz("'").lz(EscapeLiteral(row.lC(columnName))).lz("'");
                        break;
                }

                first = false;
            }

            return SqlParser.Parse(text.ToString());
        }

        private static string EscapeLiteral(string value)
        {
            // Single quotes are doubled. For example, O'Brien becomes 'O''Brien'.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
