/*
 * Holds the outcome of one statement for a connection. Initialize stores the source table, parser
 * and open result set, and SetResults stores the output table, info text, rows and code. Reset
 * closes the result set and clears most of these fields. LoadLastResults falls back to the
 * connection's cache when no rows are stored, and LogLastResults can write the last row to the
 * connection's log.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider {
    public class ResultSetState {
        private MongoDbConnection2 connection;
        private SqlTable sourceTable;
        private SqlTable table;
        private SqlParser parser;
        private IResultSet resultSet;
        private ItemList<ResultRow> results;
        /// <summary>
        /// -1 means no result has been set, both after construction and after Reset.
        /// </summary>
        private int resultCode;
        private string resultInfo;

        public ResultSetState(MongoDbConnection2 connection) {
            this.connection = connection;
            resultCode = -1;
        }

        public string GetCatalog() {
            return table == null ? null : table.GetCatalog();
        }

        public string GetSchema() {
            return table == null ? null : table.GetSchema();
        }

        public string GetTableName() {
            return table == null ? null : table.GetName();
        }

        public SqlTable GetTable() {
            return table;
        }

        public SqlParser GetParser() {
            return parser;
        }

        public string GetResultInfo() {
            return resultInfo;
        }

        public ItemList<ResultRow> GetResults() {
            return results;
        }

        /// <summary>
        /// Prefers rows already set. Otherwise it returns null when the cache's O check for
        /// "LastResultInfo" fails, or copies the cached rows into a new list that is returned but
        /// not kept in results.
        /// </summary>
        public ItemList<ResultRow> LoadLastResults() {
            if (results != null) {
                return results;
            }
            CacheInfoReader cache = connection.R();
            if (!cache.O("LastResultInfo")) {
                return null;
            }
            ResultRow[] rows = cache.S("LastResultInfo");
            ItemList<ResultRow> list = new ItemList<ResultRow>();
            foreach (ResultRow row in rows) {
                list.Add(row);
            }
            return list;
        }

        public int GetResultCode() {
            return resultCode;
        }

        /// <summary>
        /// Gives a new empty list unless name is non-empty, rows exist with a positive MW() count,
        /// and NameEquality.c returns true for name and the current table name. At verbosity 5 or
        /// more with a log file set, the last row is logged as "col : value ; col : value". A
        /// ResolverException while building that text skips the log line. Returns the stored list
        /// itself, not a copy.
        /// </summary>
        public ItemList<ResultRow> LogLastResults(string name) {
            ItemList<ResultRow> current = results;
            if (StringUtil.IsEmpty(name) || current == null || !(current.MW() > 0)) {
                return new ItemList<ResultRow>();
            }
            if (name != null && !name.Equals("") && !NameEquality.c(name, GetTableName())) {
                return new ItemList<ResultRow>();
            }
            int verbosity = connection.GetVerbosity();
            string logFile = connection.GetLogFile();
            if (verbosity >= 5 && !StringUtil.IsEmpty(logFile)) {
                try {
                    string text = "";
                    ResultRow last = current.sV(current.MW() - 1);
                    string[] columns = last.AN();
                    foreach (string column in columns) {
                        if (text.Length > 0) {
                            text += " ; ";
                        }
                        text = text + column + " : " + last.Me(column, 0);
                    }
                    connection.WriteLog("[LastResults] " + text + "\r\n", 5, "SQL ", "ResSet");
                } catch (ResolverException) {
                }
            }
            return current;
        }

        public void Initialize(SqlTable sourceTable, SqlParser parser, IResultSet resultSet) {
            this.sourceTable = sourceTable;
            this.parser = parser;
            this.resultSet = resultSet;
        }

        public void SetResults(SqlTable table, string resultInfo, ItemList<ResultRow> results, int resultCode) {
            this.table = table;
            this.resultInfo = resultInfo;
            this.results = results;
            this.resultCode = resultCode;
        }

        /// <summary>
        /// Errors from Close are ignored so the fields still get cleared. table and connection are
        /// left as they are, so GetCatalog, GetSchema and GetTableName still answer after Reset.
        /// </summary>
        public void Reset() {
            if (resultSet != null) {
                try {
                    resultSet.Close();
                } catch (Exception) {
                }
            }
            sourceTable = null;
            parser = null;
            resultSet = null;
            results = null;
            resultCode = -1;
            resultInfo = null;
        }
    }
}
