namespace SqlFunctions {
    using System;
    using EvdeFen;
    using EvdeFen.Sql;

    ///<summary>
    ///This class acts as the container or cache for temporary tables
    ///and provides procedural access to query the data
    ///in the tables and manage the tables.
    ///</summary>
    internal class QueryCache {
        private bool useConnectionSetting = true;
        /// <summary>
        /// The timeout used is this value only when useConnectionSetting is false; otherwise the
        /// connection's query cache size is used.
        /// </summary>
        private int cacheTimeout = -1;
        ///<summary>
        ///Parameter listing the tables used by this environment
        ///</summary>
        private TypedHashtable<String, TimedEntry> tables = new TypedHashtable<String, TimedEntry>();
        private ExpiryMonitor monitor = null;
        private CacheManager2 driverConfig = null;


        private static TypedHashtable<String, QueryCache> instances = new TypedHashtable<String, QueryCache>();


        private static Object syncRoot = new Object();


        private QueryCache() {
            // A single monitor per cache is started when a table is registered and stopped by
            // ClearAll.
            monitor = new ExpiryMonitor(this);
        }
        ///<summary>
        ///Mark the table to specifically be dropped
        ///</summary>
        public void InvalidateTable(String n) {
            try {
                // Only action 1 drops a table and needs no statement. Any error, such as a missing
                // memory cache, is swallowed.
                Dispatch(1, n);
            } catch (Exception e) {
                // Ignore
            }
        }
        public string[] GetCachedTableNames() {
            lock (syncRoot) {
                ItemList<String> names = new ItemList<String>();
                IObjectHolder keys = tables.GetKeyList();
                // Keys are collected while IsDirty reports that more remain.
                while (keys.IsDirty()) {
                    names.Add((String)keys.GetObject());
                }
                return names.ToArrayOf(typeof(String));
            }
        }
        public TimedEntry GetEntry(string name) {
            // Table names are keyed in lower case, so lookups ignore case.
            return tables.GetItem(name.ToLower());
        }
        private bool IsCached(string name) {
            return tables.ContainsKey(name.ToLower());
        }
        ///<summary>
        ///Create and populate a temp table to use in the query
        ///plan. This method indicates that the provided fields
        ///should be used to create the table.
        ///</summary>
        private bool PopulateCache(EvdeFen.Sql.IDataAccess conn, int type, DataStatementBase info, int timeout) {
            if (conn == null) {
                return false;
            }
            // Local the base query
            SqlParser parser = info.GetQuery();
            if (parser.GetSelect() == null) {
                return false;
            }
            string name_ = parser.GetSelect().GetTable().GetName();
            string schema = parser.GetSelect().GetTable().GetSchema();
            IResultSet rs = null;
            int rows = 0;
            try {
                // Type 3 mirrors a delete in the cache, type 2 caches the statement itself, and
                // any other type caches the whole table read-only.
                if (type == 3) {
                    // This is a destructive query. We need to mimic the destructive
                    // query in the cache, and if the table has not been cached,
                    // we ignore the call on the assumption that the query is
                    // going to delete a 0 row subset in the result set.
                    if (TableHelper.TableExists(conn, new SqlTable(name_))) {
                        SqlStatement stmt = parser.GetStatement();
                        SqlDeleteStatement stmt2 = new SqlDeleteStatement(null);
                        stmt2.SetTable(stmt.GetTable());
                        stmt2.SetCriteria(stmt.GetCriteria());
                        SqlParser parser2 = SqlParser.Parse(SqlBuilder.CreateBuilder().Build(stmt2));
                        rs = conn.ExecuteQuery(new SQLQuery(parser2, 1), info.GetCommandParameters(), 0);
                        rows = rs.GetRowsAffected();
                    } else {
                        rows = 0;
                    }
                } else {
                    int cmdtype = 58;
                    int readOnly = 0;
                    SqlParser parser2;
                    if (type == 2) {
                        parser2 = SqlParser.Parse("CACHE " + SqlBuilder.CreateBuilder().Build(parser.GetStatement()));
                    } else {
                        string[] parts = new String[5];
                        parts[0] = "CACHE SELECT * FROM ";
                        parts[1] = (!Utilities.IsNullOrEmpty(schema)) ? "[" + schema + "]." : "";
                        parts[2] = "[";
                        parts[3] = name_;
                        parts[4] = "]";
                        parser2 = SqlParser.Parse(String.Concat(parts));
                        readOnly = 1;
                    }
                    CacheQueryHandler command = new CacheQueryHandler();
                    command.SetConnection(info.GetConnection());
                    command.SetQuery(parser2);
                    command.SetCommandType(1);
                    command.RefreshTable();
                    command.SetDataAccess(conn);
                    command.ExecutionOptions.V = cmdtype;
                    command.ExecutionOptions.L = readOnly;
                    command.ExecutionOptions.I = 0;
                    rs = command.Execute(info.GetCommandParameters());
                    rows = rs.GetRowsAffected();
                }
            } finally {
                if (rs != null) {
                    try {
                        rs.Close();
                    } catch (Exception err) {
                        // Ignored
                    }
                }
            }
            // A result with no rows is not kept: the table is dropped, and false makes the caller
            // return null.
            if (rows <= 0) {
                DropCachedTable(conn, name_);
            } else {
                this.RegisterTable(name_, timeout);
            }
            return (rows > 0);
        }
        private void RegisterTable(String name, int timeout) {
            tables.SetItem(name.ToLower(), new TimedEntry(timeout));
            monitor.Start();
        }
        private object Dispatch(int action, object b) {
            lock (syncRoot) {
                // For action 1 the argument is a table name and the driver config remembered from
                // the last statement is used.
                DataStatementBase info = b as DataStatementBase;
                if (info != null) {
                    driverConfig = info.GetConnection().GetDriverConfig();
                }
                CacheManager2 fs = driverConfig;
                EvdeFen.Sql.IDataAccess conn = null;
                switch (action) {
                    default:
                        // The default branch creates the memory cache on demand; action 1 never
                        // creates one.
                        conn = fs.GetMemoryCache(true).GetConnection();
                        return this.ExecuteCached(conn, action, b);
                    case 1:
                        // If no memory cache exists yet, GetMemoryCache returns null and this call
                        // fails; the error is swallowed by InvalidateTable.
                        conn = fs.GetMemoryCache(false).GetConnection();
                        String name = (String)b;
                        DropCachedTable(conn, name);
                        break;
                }
            }
            return null;
        }
        private object ExecuteCached(EvdeFen.Sql.IDataAccess dataAccess, int type, object statement) {
            DataStatementBase info = (DataStatementBase)statement;
            SqlParser parser = info.GetQuery();
            String name = parser.GetSelect().GetTableName();
            if (!this.EnsureCached(dataAccess, info, type)) {
                return null;
            }
            try {
                return dataAccess.ExecuteQuery(new SQLQuery(parser, 1), info.GetCommandParameters(), 0);
            } catch (Exception ex) {
                // A failed query on cached data drops that table so the next call repopulates it,
                // and null is returned.
                DropCachedTable(dataAccess, name);
            }
            return null;
        }
        private void DropCachedTable(EvdeFen.Sql.IDataAccess dataAccess, string name) {
            if (dataAccess == null) {
                return;
            }
            if (tables.ContainsKey(name.ToLower())) {
                try {
                    TableHelper.DropTableIfExists(dataAccess, new SqlTable(name));
                } catch (Exception e) {
                    // We are unable to determine if the target exists
                    // or not, which may be because the data location
                    // was deleted or the connection is no longer valid
                    // we drop all the tables to make sure this does not
                    // become a permanent condition
                    ClearAll();
                }
                tables.RemoveItem(name.ToLower());
            }
            // Once the last table is gone, the monitor is stopped.
            if (tables.GetCount2() <= 0) {
                ClearAll();
            }
        }
        private bool EnsureCached(EvdeFen.Sql.IDataAccess dataAccess, DataStatementBase statement, int type) {
            SqlQueryStatement queryStatement = statement.GetQuery().GetSelect();
            ConnectionBase connection = statement.GetConnection();
            CacheManager2 props = connection.GetDriverConfig();
            int timeout = useConnectionSetting ? props.GetQueryCacheSize() : cacheTimeout;
            // Only plain reads (type 0) reuse a cached table; other types always repopulate.
            if (type == 0 && IsCached(queryStatement.GetTableName())) {
                TimedEntry entry = GetEntry(queryStatement.GetTableName());
                if (!entry.IsExpiredAfter(timeout)) {
                    return true;
                }
                // An expired entry is dropped before repopulating, so stale rows are never mixed
                // with new ones.
                DropCachedTable(dataAccess, queryStatement.GetTableName());
            }
            return PopulateCache(dataAccess, type, statement, timeout);
        }
        private void ClearAll() {
            monitor.Stop();
            tables.Clear();
        }
    }
}
