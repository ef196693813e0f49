/*
 * Select plan that answers queries from the last results stored in the connection's settings.
 * During preparation it finds column metadata for the source table. When the select reads "from
 * last", it checks each selected column against the first stored row. If any column is missing
 * there, the query is rebuilt as a select filtered on that row's key values, and the base class
 * executes it. Otherwise CreateResultSet pages the stored rows directly. The rewriteAsRowQuery
 * flag set in PrepareStatement chooses between these paths, so preparation must run first.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class LastResultFilterPlan : SelectQueryResult {
        protected internal override void PrepareStatement() {
            base.PrepareStatement();
            GetColumnMap();
            ColumnInfoCollection cur = null;

            // get column info for union resultset data table
            string tableName = sourceTable == null ? null : sourceTable.GetName();
            if (columnMap != null && tableName != null) {
                // Map keys are looked up in lower case, so a table named "Orders" is found under
                // "orders".
                string tablename_ = tableName.ToLower();
                if (columnMap.ContainsKey(tablename_)) {
                    cur = columnMap.GetItem(tablename_);
                }
            }

            // check from last sub query
            SqlQueryStatement sel = this.query.GetSelect();
            if (sel != null && sel.GetFromLast()) {
                // if specify a table directly, get the metadata row.
                ItemList<ResultRow> rows = GetLastRows();
                // With no stored rows, neither the column check nor the missing-table error
                // happens.
                if (rows != null && rows.CountItems() > 0) {
                    ResultRow row = rows.GetItem(0);

                    // check column in the resultset row. if the column not existed then rebuild the sql as rowcount query.
                    if (cur != null && this.query.GetSelect().GetColumns().Size() > 0) {
                        foreach (SqlColumn col in this.query.GetSelect().GetColumns()) {
                            // A column for which row.uT returns null counts as missing, so one
                            // such column is enough to force the rewrite.
                            if (row.uT(col.GetColumnName()) == null) {
                                rewriteAsRowQuery = true;
                                break;
                            }
                        }
                        if (rewriteAsRowQuery) {
                            SqlParser parse = BuildRowQuery(tableName, cur, row);
                            SqlBuilder builder = SqlBuilder.CreateBuilder();
                            // The from-last marker is cleared before building, so the rebuilt
                            // statement reads the table itself. It keeps the original select but
                            // takes the key criteria from the generated row query.
                            sel.SetFromLast(false);
                            builder.SetStatement(sel);
                            builder.SetCriteria(parse.GetSelect().GetCriteria());
                            SetQueryAndRefresh(SqlParser.Parse(builder.Build()));
                        }
                    }
                    else if (cur == null) {
                        throw new DetailedException("", ErrorFactory.Q("The table '{0}' was not found in the metadata database.", new object[] { tableName }));
                    }
                }
            }
        }

        /// <exception cref="Exception"/>
        protected internal override IResultSet CreateResultSet() {
            // After a rewrite, the rebuilt query runs through the base class instead of paging
            // stored rows.
            if (rewriteAsRowQuery) return base.CreateResultSet();

            ItemList<ResultRow> rows;
            ResultState m = connection.GetSettings();
            // Without settings an empty list is paged, so the caller gets a result with no rows
            // rather than null.
            if (m != null) {
                rows = GetLastRows();
            } else {
                rows = new ItemList<ResultRow>();
            }

            SqlParser parse = PreEvaluate();
            return new PagedResultSet(rows, parse.GetStatement(), connection, this);
        }

        /// <summary>
        /// With a named source table the rows come from LogLastResults for that table. Otherwise
        /// all stored results are returned, and null is returned when the connection has no
        /// settings.
        /// </summary>
        private ItemList<ResultRow> GetLastRows() {
            string tableName = sourceTable == null ? null : sourceTable.GetName();
            ResultState m = connection.GetSettings();
            ItemList<ResultRow> dtRows;
            if (m != null) {
                if (sourceTable != null && !Utilities.IsNullOrEmpty(tableName)) {
                    dtRows = m.LogLastResults(tableName);
                } else {
                    dtRows = m.GetResults();
                }
            } else {
                dtRows = null;
            }
            return dtRows;
        }

        /// <summary>
        /// Builds a select on the table filtered by every key column. Key values with one of the
        /// type codes in the switch are written bare, and a null value becomes NULL. All other
        /// values go in single quotes, with any quote inside doubled. For example, key Id of type 3
        /// with value 5 and key Name with value O'Neil give SELECT * FROM [t] WHERE [Id] = 5 AND
        /// [Name] = 'O''Neil'.
        /// </summary>
        private static SqlParser BuildRowQuery(string tableName, ColumnInfoCollection cols, ResultRow row) {
            TextBuilder sb = new TextBuilder();
            sb.uS("SELECT * FROM [").uS(tableName).uS("] WHERE ");
            // Puts " AND " only between conditions, never before the first one.
            bool first = true;
            for (int i = 0, n = cols.GetCount(); i < n; i++) {
                if (cols.IsKey(i)) {
                    if (!first) {
                        sb.uS(" AND ");
                    }
                    string colName = cols.GetColumnName2(i);
                    sb.uS("[").uS(colName).uS("] = ");
                    bool addSingleQuote = true;
                    switch (cols.GetDataType3(i)) {
                        case 2:
                        case 3:
                        case 7:
                        case 8:
                        case 10:
                        case 11:
                        case 12:
                        case 15: {
                                addSingleQuote = false;
                                break;
                            }
                    }
                    if (!addSingleQuote) {
                        sb.uS(row.uT(colName) ?? "NULL");
                    } else {
                        var value = row.uT(colName);
                        string text = value as string;
                        sb.uS("'");
                        if (text != null) {
                            sb.uS(text.Replace("'", "''"));
                        } else {
                            // A value that is not a string is appended as is between the quotes.
                            sb.uS(value);
                        }
                        sb.uS("'");
                    }
                    first = false;
                }
            }

            SqlParser parse = SqlParser.Parse(sb.ToString());
            return parse;
        }

        /// <summary>
        /// Set during PrepareStatement and read by CreateResultSet.
        /// </summary>
        private bool rewriteAsRowQuery = false;
    }
}
