/*
 * Manages the cache connections and paths for a connection. It validates the cache and querycache
 * properties, then lazily creates and keeps an in-memory SQLite cache, a file-backed SQLite cache
 * and one CachingDataAccess2. All cache connections come from one lazily created
 * DataAccessFactory, through CreateConnection. File locations are resolved in a fixed order: an
 * explicit cachelocation first, then the connection's location path, then a writable file named
 * after the executing assembly, and finally the user's application data folder. CloseConnections
 * tears everything down, ignoring individual failures.
 */
using System;
using System.IO;
using System.Reflection;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class CacheManager2 {
        private ConnectionBase connection;
        private DataAccessFactory factory = null;
        private MemoryCache memoryCache = null;
        private FileCache fileCache = null;

        private CachingDataAccess2 dataAccess = null;
        /// <summary>
        /// The file name that GetCacheFilePath joins to a resolved location, and that
        /// GetConnectionString uses through EnsureDirectoryPath.
        /// </summary>
        public string DefaultCacheFile = "cache.db";
        /// <summary>
        /// Stays -1 until ValidateSettings finds a querycache value. For example, "15" gives 15.
        /// </summary>
        private int queryCacheSize = -1;
        public CacheManager2(ConnectionBase props) {
            connection = props;
        }
        /// <summary>
        /// An empty cache connection string is rejected unless the provider name passes the check
        /// against the default SQLite provider.
        /// </summary>
        public void ValidateSettings() {
            string providerName = GetProviderName();
            string connectionString = GetConnectionString();
            if (!StringSlicer.t(providerName, "Community.CsharpSqlite.SQLiteClient.SqliteConnection") && Utilities.IsNullOrEmpty(connectionString)) {
                throw ErrorFactory.O("ConnectionException", "The Cache Connection property was not set.", new object[0]);
            }
            string queryCache = connection.GetConnectionProperty("querycache");
            if (queryCache != null && queryCache.Length > 0) {
                // Any parse failure, including a non-numeric or out-of-range value, is reported as
                // a single ConnectionException.
                queryCacheSize = 0;
                try {
                    queryCacheSize = int.Parse(queryCache);
                } catch (Exception) {
                    throw ErrorFactory.O("ConnectionException", "The QueryCache property requires a numeric value.", new object[0]);
                }
            }
        }
        /// <summary>
        /// Each disconnect is wrapped on its own, so one failure does not stop the rest. The
        /// factory's DisconnectAll runs last and is not wrapped.
        /// </summary>
        public void CloseConnections() {
            if (memoryCache != null) {
                try {
                    memoryCache.GetConnection().Disconnect();
                } catch (Exception e) {
                }
            }
            if (fileCache != null) {
                try {
                    // Fetching the file cache's connection first runs RefreshFile, which may
                    // delete a stale file and reconnect before this disconnect.
                    fileCache.GetConnection().Disconnect();
                } catch (Exception e) {
                }
            }
            if (dataAccess != null) {
                try {
                    dataAccess.ClearCache();
                } catch (Exception e) {
                }
            }
            if (factory != null) {
                factory.DisconnectAll();
            }
        }
        public int GetQueryCacheSize() {
            return queryCacheSize;
        }
        public MemoryCache GetMemoryCache(bool impersonate) {
            if (memoryCache == null && impersonate) {
                string location = connection.GetConnectionProperty("QueryCacheLocation");
                if (Utilities.IsNullOrEmpty(location)) {
                    location = ":memory:";
                } else {
                    location = "//" + location;
                }
                DataAccessBase3 conn = this.CreateConnection("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + location);
                conn.Connect();
                MemoryCache wrapper = new MemoryCache();
                wrapper.SetConnection(conn);
                memoryCache = wrapper;
            }
            return memoryCache;
        }
        public FileCache GetFileCache() {
            if (fileCache == null) {
                String dbFile = GetCacheDatabasePath();
                // RefreshFile runs before Connect, so a stale file is removed before the
                // connection opens it.
                DataAccessBase3 conn = this.CreateConnection("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + dbFile);
                FileCache wrapper = new FileCache(dbFile);
                wrapper.RefreshFile(null, dbFile);
                conn.Connect();
                wrapper.SetConnection(conn);
                fileCache = wrapper;
            }
            return fileCache;
        }
        public CachingDataAccess2 GetDataAccess() {
            if (dataAccess == null) {
                dataAccess = new CachingDataAccess2(connection, null);
            }
            return dataAccess;
        }
        /// <summary>
        /// Uses the connection's location path when it has a full path, and then its resolved form.
        /// If neither exists, it probes a writable file named after the executing assembly, for
        /// example "App.db".
        /// </summary>
        public string GetCacheFilePath() {
            string retval = "";
            string dbName = connection.GetLocationPath();
            string path = Utilities.GetFullPathSafe(dbName);
            string loc = Utilities.ResolvePath(connection.GetLocationPath(), false);
            if (!Utilities.IsNullOrEmpty(path)) {
                retval = Utilities.CombinePath(path, this.DefaultCacheFile);
            } else {
                if (!Utilities.IsNullOrEmpty(loc)) {
                    return Utilities.CombinePath(loc, this.DefaultCacheFile);
                }
                string name = "cache.db";
                bool created = false;
                bool del = false;
                FileStream fs = null;
                // The probe runs under the lock shared with ConnectionBase, so concurrent callers
                // do not race on creating and deleting the same file.
                lock (syncLock) {
                    try {
                        Assembly exe = Assembly.GetExecutingAssembly();
                        name = exe.GetName().Name + ".db";
                        if (!exe.GlobalAssemblyCache) {
                            retval = Utilities.ResolvePath(name, true);
                            // A file the probe created is deleted afterwards, while a file that
                            // already existed is left in place.
                            del = !File.Exists(retval);
                            fs = File.Open(retval, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                            created = true;
                        }
                    } catch (Exception x) {
                    } finally {
                        if (fs != null) {
                            fs.Close();
                            try {
                                if (del) {
                                    File.Delete(retval);
                                }
                            } catch {//Ignore Error
                            }
                        }
                    }
                }
                // When the probe fails or the assembly is in the GAC, the path falls back to a
                // EvdeFen folder under the user's application data. If even that fails, an empty
                // path is returned.
                if (!created) {
                    try {
                        string local = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvdeFen");
                        retval = Path.Combine(local, name);
                        if (!Directory.Exists(local)) {
                            Directory.CreateDirectory(local);
                        }
                    } catch (Exception x) {
                        retval = "";
                    }
                }
            }
            return retval;
        }
        public string GetProviderName() {
            string provider = null;
            provider = connection.GetConnectionProperty("cacheprovider");
            // Falls back to the default SQLite provider when cacheprovider is empty.
            return ((provider != null && provider.Length > 0) ? provider : "Community.CsharpSqlite.SQLiteClient.SqliteConnection");
        }
        public string GetConnectionString() {
            string provider = GetProviderName();
            string connectionString = connection.GetConnectionProperty("cacheconnection");
            // An explicit cacheconnection always wins. Otherwise only the default provider,
            // compared case-insensitively, with a cachelocation set gets a generated string, and
            // any other case returns the property as read.
            if (Utilities.IsNullOrEmpty(connectionString)) {
                string location = GetCacheLocation();
                if (provider.ToLower().Equals("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToLower())) {
                    if (!Utilities.IsNullOrEmpty(location)) {
                        try {
                            location = Utilities.EnsureDirectoryPath(location, this.DefaultCacheFile);
                        } catch (Exception x) {
                        }
                        connectionString = "data source=file:" + location;
                    }
                }
            }
            return connectionString;
        }
        private string GetCacheLocation() {
            string retval = connection.GetConnectionProperty("cachelocation");
            if (!Utilities.IsNullOrEmpty(retval)) {
                retval = Utilities.ResolveVirtualPath(retval);
            }
            return retval;
        }
        private DataAccessFactory GetFactory() {
            if (factory == null) {
                factory = new DataAccessFactory(connection);
            }
            return factory;
        }
        /// <summary>
        /// The factory's result is cast to DataAccessBase3, so a provider returning another type
        /// raises an InvalidCastException.
        /// </summary>
        private DataAccessBase3 CreateConnection(string providerName, string connectionString) {
            PropertyMap props = new PropertyMap();
            props.ReplaceValue("providername", providerName);
            props.ReplaceValue("connectionstring", connectionString);
            DataAccessBase3 retval = (DataAccessBase3)this.GetFactory().CreateDataAccess(providerName, props);
            return retval;
        }
        /// <summary>
        /// A set cachelocation is resolved, its folder is created if missing, and a fixed file name
        /// inside it is returned. A failure to create the folder surfaces as a CacheException.
        /// </summary>
        private string GetCacheDatabasePath() {
            string retval = connection.GetConnectionProperty("cachelocation");
            if (!Utilities.IsNullOrEmpty(retval)) {
                retval = Utilities.ResolveVirtualPath(retval);
                DirectoryInfo dir = new DirectoryInfo(retval);
                if (!dir.Exists) {
                    try {
                        dir.Create();
                    } catch (Exception x) {
                        throw ErrorFactory.O("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { x.Message });
                    }
                }
                return Path.Combine(retval, "SnowflakeEFCache.db");
            }
            // With no location set, this falls back to the default cache file path.
            return GetCacheFilePath();
        }
        /// <summary>
        /// The same lock object as ConnectionBase.syncLock.
        /// </summary>
        private static Object syncLock = ConnectionBase.syncLock;
    }
}
