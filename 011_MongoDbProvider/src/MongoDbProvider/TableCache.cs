/*
 * Keeps local copies of queried tables and answers SELECTs from them until an entry expires. Every
 * public operation on the cache goes through Run under one static lock. Action 1 drops a table;
 * other actions make sure the table is loaded and then run the caller's query on the local data
 * access. LoadTable fills the local copy through CacheStatementExecutor, or deletes rows for mode
 * 3. A table is recorded only when rows were affected. CacheEvictor's timer starts when an entry
 * is added, removes expired tables periodically and is stopped once the cache empties.
 */
namespace MongoDbProvider {
    using System;
    using EvdeFen.Sql;
    
    
    /// <summary>
    /// Cache of table data stored locally
    /// </summary>
    internal class TableCache {
        
        private static TypedHashtable<string, TableCache> instances = new TypedHashtable<string, TableCache>();
        
        /// <summary>
        /// Static, so every TableCache instance shares this one lock.
        /// </summary>
        private static object syncRoot = new object();
        
        /// <summary>
        /// When true, the lifetime comes from the location store's q(); otherwise from timeout,
        /// where -1 means entries never expire.
        /// </summary>
        private bool useDefaultTimeout = true;
        
        private int timeout = -1;
        
        /// <summary>
        /// Keyed by lower-cased table name; every lookup lower-cases its argument.
        /// </summary>
        private TypedHashtable<string, CacheEntry> entries = new TypedHashtable<string, CacheEntry>();
        
        private CacheEvictor _refresher = null;
        
        private Ts locationStore = null;
        
        private TableCache() {
            this._refresher = new CacheEvictor(this);
        }

        /// <summary>
        /// Drops through Run with action 1 under the lock. Any exception is swallowed, so
        /// EvictExpired moves on to the next name.
        /// </summary>
        public void RemoveTable(string tableName) {
            try {
                this.Run(1, tableName);
            } catch (System.Exception ) {
                return;
            }
        }

        /// <summary>
        /// Returns a snapshot taken under the lock, so the evictor can loop over it while entries
        /// change.
        /// </summary>
        public string[] GetCachedTableNames() {
            lock (TableCache.syncRoot) {
                ItemList<string> names = new ItemList<string>();
                IHolder keys = this.entries.GetKeyCollection();
                while (keys.lj()) {
                    names.Add(((string)(keys.lQ())));
                }
                return names.H(typeof(string));
            }
        }

        /// <summary>
        /// Reads the map without taking the lock.
        /// </summary>
        public CacheEntry GetEntry(string tableName) {
            CacheEntry entry = this.entries.Get(tableName.ToLower());
            return entry;
        }
        
        private bool Contains(string tableName) {
            bool found = this.entries.ContainsKey(tableName.ToLower());
            return found;
        }
        
        /// <summary>
        /// Returns false when there is no data access or the statement is not a SELECT. Mode 3
        /// deletes the rows matching the original criteria, but only when rqi.a passes; otherwise
        /// no rows count as affected. Mode 2 caches the full statement. Other modes cache the whole
        /// table: schema "s" and table "t" give "CACHE SELECT * FROM [s][t]", and an empty schema
        /// gives "CACHE SELECT * FROM [t]".
        /// </summary>
        private bool LoadTable(EvdeFen.Sql.IDataAccess dataAccess, int mode, QueryExecutor2 source, int lifetime) {
            if ((dataAccess == null)) {
                return false;
            }
            EvdeFen.Sql.SqlParser parser = source.GetParser();
            if ((parser.GetSelect() == null)) {
                return false;
            }
            string tableName = parser.GetSelect().GetTable().GetName();
            string schemaName = parser.GetSelect().GetTable().GetSchema();
            EvdeFen.Sql.IDataStatement statement = null;
            EvdeFen.Sql.IResultSet result = null;
            int rowsAffected = 0;
            try {
                if ((mode == 3)) {
                    if (rqi.a(dataAccess, new EvdeFen.Sql.SqlTable(tableName))) {
                        EvdeFen.Sql.SqlStatement original = parser.GetStatement();
                        EvdeFen.Sql.SqlDeleteStatement delete = new EvdeFen.Sql.SqlDeleteStatement(null);
                        delete.SetTable(original.GetTable());
                        delete.SetCriteria(original.GetCriteria());
                        statement = dataAccess.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(delete)), 1));
                        result = dataAccess.ExecuteQuery(statement, source.GetParameters(), 0);
                        rowsAffected = result.GetRowsAffected();
                    }
                    else {
                        rowsAffected = 0;
                    }
                }
                else {
                    int flags = 58;
                    int wholeTable = 0;
                    EvdeFen.Sql.SqlParser cacheParser;
                    if ((mode == 2)) {
                        cacheParser = (EvdeFen.Sql.SqlParser.Parse("CACHE " + EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(parser.GetStatement())));
                    }
                    else {
                        cacheParser = (EvdeFen.Sql.SqlParser.Parse(("CACHE SELECT * FROM " + (StringUtil.IsEmpty(schemaName) ? "" : ("[" + (schemaName + "]"))) + ("[" + (tableName + "]")))));
                        wholeTable = 1;
                    }
                    CacheStatementExecutor executor = new CacheStatementExecutor(false);
                    executor.SetContext(source.GetContext());
                    executor.SetParser(cacheParser);
                    executor.SetVariant(1);
                    executor.AssignTable();
                    executor.SetDataAccess(dataAccess);
                    executor.Options.bjv = flags;
                    executor.Options.I = wholeTable;
                    executor.Options.a = 0;
                    result = executor.Execute(source.GetParameters());
                    rowsAffected = result.GetRowsAffected();
                }
            }
            finally {
                if ((result != null)) {
                    try {
                        result.Close();
                    }
                    catch (System.Exception ) {
                    }
                }
                if ((statement != null)) {
                    try {
                        statement.Close();
                    }
                    catch (System.Exception ) {
                    }
                }
            }
            // When no rows were affected the table is dropped and not recorded, so ExecuteCached
            // returns null for it.
            if ((rowsAffected <= 0)) {
                this.DropTable(dataAccess, tableName);
                return false;
            }
            this.AddEntry(tableName, lifetime);
            return true;
        }
        
        /// <summary>
        /// Replace resets the creation time of an existing entry; StartTimer does nothing if the
        /// timer is already running.
        /// </summary>
        private void AddEntry(string tableName, int lifetime) {
            this.entries.Replace(tableName.ToLower(), new CacheEntry(lifetime));
            this._refresher.StartTimer();
        }
        
        private object Run(int action, object argument) {
            object lockObject = TableCache.syncRoot;
            System.Threading.Monitor.Enter(((object)(lockObject)));
            try {
                // For action 1 the argument is a table name and the location store remembered
                // from the last query is used.
                QueryExecutor2 executor = (argument as QueryExecutor2);
                // Only a QueryExecutor2 argument updates the remembered store; a table name leaves
                // it as it was.
                if ((executor != null)) {
                    this.locationStore = executor.GetContext().GetLocationStore();
                }
                Ts store = this.locationStore;
                EvdeFen.Sql.IDataAccess dataAccess = null;
                switch (action) {
                    case 1:
                        dataAccess = store.v(false).L();
                        this.DropTable(dataAccess, ((string)(argument)));
                        return null;
                    default:
                        dataAccess = store.v(true).L();
                        return this.ExecuteCached(dataAccess, action, argument);
                }
            }
            finally {
                System.Threading.Monitor.Exit(((object)(lockObject)));
            }
        }
        
        /// <summary>
        /// Returns null when the table could not be loaded. It also returns null when the query
        /// fails, and in that case the table is dropped so the next call reloads it. On success it
        /// runs the caller's own parser against the local data access with variant 1.
        /// </summary>
        private object ExecuteCached(EvdeFen.Sql.IDataAccess dataAccess, int mode, object argument) {
            QueryExecutor2 executor = ((QueryExecutor2)(argument));
            EvdeFen.Sql.SqlParser parser = executor.GetParser();
            string tableName = parser.GetSelect().GetTableName();
            if ((this.EnsureCached(dataAccess, executor, mode) == false)) {
                return null;
            }
            try {
                return dataAccess.ExecuteQuery(dataAccess.CreateStatement(new EvdeFen.Sql.SQLQuery(parser, 1)), executor.GetParameters(), 0);
            }
            catch (System.Exception ) {
                this.DropTable(dataAccess, tableName);
                return null;
            }
        }
        
        /// <summary>
        /// Does nothing without a data access. A tracked table is removed from the map even when
        /// dropping it fails, but that failure also clears every entry. Once the map is empty,
        /// ClearAll stops the timer.
        /// </summary>
        private void DropTable(EvdeFen.Sql.IDataAccess dataAccess, string tableName) {
            if ((dataAccess == null)) {
                return ;
            }
            if ((this.entries.ContainsKey(tableName.ToLower()) != false)) {
                EvdeFen.Sql.SqlTable table = new EvdeFen.Sql.SqlTable(tableName);
                try {
                    rqi.i(dataAccess, table);
                }
                catch (System.Exception ) {
                    this.ClearAll();
                }
                this.entries.Extract(tableName.ToLower());
            }
            if ((this.entries.CountEntries() <= 0)) {
                this.ClearAll();
            }
        }
        
        /// <summary>
        /// Only mode 0 reuses an existing entry. Expiry is judged with the current lifetime, not
        /// the one stored in the entry. For example, lifetime 60 and 30000 elapsed means the entry
        /// is reused. An expired entry is dropped and loaded again; all other modes always reload.
        /// </summary>
        private bool EnsureCached(EvdeFen.Sql.IDataAccess dataAccess, QueryExecutor2 source, int mode) {
            EvdeFen.Sql.SqlQueryStatement select = source.GetParser().GetSelect();
            MongoDbConnection2 connection = source.GetContext();
            Ts store = connection.GetLocationStore();
            int lifetime = ((this.useDefaultTimeout ? store.q() : this.timeout));
            if (((mode == 0) 
                        && (this.Contains(select.GetTableName()) != false))) {
                CacheEntry entry = this.GetEntry(select.GetTableName());
                if ((entry.IsExpiredFor(lifetime) == false)) {
                    return true;
                }
                this.DropTable(dataAccess, select.GetTableName());
            }
            return this.LoadTable(dataAccess, mode, source, lifetime);
        }
        
        /// <summary>
        /// The timer is stopped first, so no eviction pass starts once the entries are cleared.
        /// </summary>
        private void ClearAll() {
            this._refresher.StopTimer();
            this.entries.Clear();
        }
    }
    
    /// <summary>
    /// Evicts expired cache entries
    /// </summary>
    internal sealed class CacheEvictor {
        
        private TableCache cache;
        
        /// <summary>
        /// Null whenever no timer is running.
        /// </summary>
        private System.Threading.Timer timer = null;
        
        public CacheEvictor(TableCache owner) {
            this.cache = owner;
        }

        /// <summary>
        /// Due time 0 makes the first pass run at once; after that a pass runs every 15000 ms on a
        /// thread-pool thread. A second call while the timer exists does nothing.
        /// </summary>
        public void StartTimer() {
            if ((null != this.timer)) {
                return ;
            }
            this.timer = new System.Threading.Timer(new System.Threading.TimerCallback(this.OnTimer), null, 0, 15000);
        }

        /// <summary>
        /// Uses each entry's own stored lifetime through IsExpired. Removal goes through
        /// RemoveTable, which takes the cache lock.
        /// </summary>
        private void EvictExpired() {
            string[] names = this.cache.GetCachedTableNames();
            int index = 0;
            while ((index < names.Length)) {
                string tableName = names[index];
                CacheEntry entry = this.cache.GetEntry(tableName);
                if (((entry != null) && (entry.IsExpired() != false))) {
                    this.cache.RemoveTable(tableName);
                }
                index++;
            }
        }
        
        public void StopTimer() {
            if ((null != this.timer)) {
                this.timer.Dispose();
            }
            this.timer = null;
        }
        
        private void OnTimer(object state) {
            this.EvictExpired();
        }
    }
    
    /// <summary>
    /// Cached table entry
    /// </summary>
    internal class CacheEntry {

        private long createdAt;

        private int lifetimeSeconds;

        public CacheEntry(int lifetime) {
            this.createdAt = Clock.H();
            this.lifetimeSeconds = lifetime;
        }
        /// <summary>
        /// A lifetime of -1 never expires. Otherwise the Clock.H difference is compared with
        /// lifetime × 1000: lifetime 60 expires once the difference exceeds 60000, and exactly
        /// 60000 still counts as live.
        /// </summary>
        public bool IsExpired() {
            if ((this.lifetimeSeconds == -1)) {
                return false;
            }
            long now = Clock.H();
            return (now - this.createdAt) > (this.lifetimeSeconds * 1000);
        }

        /// <summary>
        /// Same test as IsExpired, but with the caller's lifetime instead of the stored one.
        /// </summary>
        public bool IsExpiredFor(int lifetime) {
            if ((lifetime == -1)) {
                return false;
            }
            long now = Clock.H();
            return (now - this.createdAt) > (lifetime * 1000);
        }
    }
}
