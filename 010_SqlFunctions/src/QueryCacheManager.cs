/*
 * Holds the cache resources of one DataConnection and creates each of them on first use. These are
 * an SQLite session for the query cache registry, a file-backed SQLite cache, a CachingDataAccess4
 * for bulk rows, and the DataAccessFactory that opens the sessions. Settings come from connection
 * properties, with the Community.CsharpSqlite client as the default provider. Validate checks the
 * settings, and Shutdown disconnects and clears whatever was created.
 */
using System;

using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class QueryCacheManager {
private DataConnection connection;
private DataAccessFactory dataAccessFactory;
private CachingDataAccess4 cachingAccess;
private CacheRegistry registry;
private FileBackedCache fileCache;

public String CacheFileName = "cache.db";
/// <summary>
/// The same object as DataConnection.RegistryLock, so the file probe in GetCacheFilePath is
/// serialized with other code that locks it.
/// </summary>
private static Object SyncRoot = DataConnection.RegistryLock;
private int queryCacheLimit = -1;

public QueryCacheManager(DataConnection connection) {
    this.connection = connection;
}

/// <summary>
/// Fails for a provider other than the default when StringUtil.Xh holds for the cache connection. A
/// querycache value must parse as an Int32: "25" sets the limit to 25, and "abc" throws a
/// ConnectionException.
/// </summary>
public void Validate() {
    String provider = GetCacheProvider();
    String cacheConnection = GetCacheConnectionString();

    if (!StringUtil2.J(provider, GetDefaultCacheProvider()) && StringUtil.Xh(cacheConnection)) {
    throw ErrorFactory.o("ConnectionException", "The Cache Connection property was not set.");
    }

    String queryCache = connection.GetConnectionProperty("querycache");
    if (queryCache != null && queryCache.Length > 0) {
    queryCacheLimit = 0;
    try {
    queryCacheLimit = Int32.Parse(queryCache);
    } catch(Exception ) {
    throw ErrorFactory.o("ConnectionException", "The QueryCache property requires a numeric value.");
    }
    }
}

/// <summary>
/// The registry, the file cache and the bulk-row cache each have their own try, so one failure does
/// not stop the next step, and these errors are not rethrown. DisconnectAll runs last, outside any
/// try.
/// </summary>
public void Shutdown() {
    Exception error;
    if (this.registry != null) {
    try {
    this.registry.GetCachedResult().Disconnect();
    } catch (Exception ex) {
    error = ex;
    }
    }
    if (fileCache != null) {
    try {
    fileCache.GetCachedValue().Disconnect();
    } catch (Exception ex) {
    error = ex;
    }
    }
    if (cachingAccess != null) {
    try {
    cachingAccess.ClearCache();
    } catch (Exception ex) {
    error = ex;
    }
    }
    if (dataAccessFactory != null) {
    dataAccessFactory.DisconnectAll();
    }
}

public int GetQueryCacheLimit() {
    return queryCacheLimit;
}

public CacheRegistry GetConnection(Boolean create) {
    if (this.registry == null && create) {
    String location = connection.GetConnectionProperty("QueryCacheLocation");
    if (StringUtil.Xh(location)) {
    location = ":memory:";
    } else {
    location = "//" + location;
    }
    ISqlDataSession session = CreateSession("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + location);
    session.Connect();

    CacheRegistry cacheRegistry = new CacheRegistry();
    cacheRegistry.SetCachedResult(session);

    this.registry = cacheRegistry;
    }

    return this.registry;
}

/// <summary>
/// Created once: RefreshFile receives the path before the session connects.
/// </summary>
public FileBackedCache GetCacheConnection() {
    if (fileCache == null) {
    String path = GetCacheDatabasePath();
    ISqlDataSession session = CreateSession("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + path);
    FileBackedCache cache = new FileBackedCache(path);
    cache.RefreshFile(null, path);
    session.Connect();
    cache.SetCachedValue(session);
    fileCache = cache;
    }

    FileBackedCache result = fileCache;
    return result;
}

public CachingDataAccess4 GetBulkRows() {
    if (cachingAccess == null) {
    cachingAccess = new CachingDataAccess4(connection, null);
    }

    CachingDataAccess4 result = cachingAccess;
    return result;
}

/// <summary>
/// Prefers the directory from StringUtil.XX, then the one from StringUtil.Ov, each joined with
/// CacheFileName. Otherwise it tests whether '&lt;assembly name&gt;.db' opens for writing and
/// deletes the file if the test created it. An assembly in the global assembly cache, or a failed
/// test, falls back to an EvdeFen folder under ApplicationData; if that fails, the result is an
/// empty string.
/// </summary>
public String GetCacheFilePath() {
    String path = "";
    String location = connection.GetLocation();
    String directory = StringUtil.XX(location);
    String fallback = StringUtil.Ov(connection.GetLocation(), false);
    if (!StringUtil.Xh(directory)) {
    return StringUtil.h(directory, CacheFileName);
    } else if (!StringUtil.Xh(fallback)) {
    return StringUtil.h(fallback, CacheFileName);
    }

    String fileName = "cache.db";

    String probePath, appDataDir;
    Boolean writable = false;
    Boolean created = false;
    System.IO.FileStream stream = null;

    lock (SyncRoot) {
    try {
    System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

    fileName = assembly.GetName().Name + ".db";

    if (!assembly.GlobalAssemblyCache) {
    path = StringUtil.Ov(fileName, true);
    probePath = path;
    created = !System.IO.File.Exists(path);
    stream = System.IO.File.Open(path, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
    writable = true;
    }
    } catch (Exception ) {
    } finally {
    if (stream != null) {
    stream.Close();
    try {
    if (created) {
    System.IO.File.Delete(path);
    }
    } catch {
    }
    }
    }
    }

    if (!writable) {
    try {
    appDataDir = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "EvdeFen");
    path = System.IO.Path.Combine(appDataDir, fileName);

    if (!System.IO.Directory.Exists(appDataDir)) {
    System.IO.Directory.CreateDirectory(appDataDir);
    }
    } catch (Exception ) {
    path = "";
    }
    }

    return path;
}

public String GetCacheProvider() {
    String provider = null;
    // Get the "CacheProvider"
    provider = connection.GetConnectionProperty("cacheprovider");
    if (provider == null || provider.Length <= 0) {
    return GetDefaultCacheProvider();
    }

    return provider;
}

/// <summary>
/// When StringUtil.Xh holds for cacheconnection and the provider matches the default
/// case-insensitively, the string is built from the cache location combined with CacheFileName by
/// StringUtil.M. If M throws, the raw location is kept. Otherwise the property value is returned as
/// it is.
/// </summary>
public String GetCacheConnectionString() {
    String provider = GetCacheProvider();
    // Get the "CacheConnection";
    String cacheConnection = connection.GetConnectionProperty("cacheconnection");
    if (StringUtil.Xh(cacheConnection)) {
    String location = GetCacheLocation();
    if (provider.ToLower().Equals(GetDefaultCacheProvider().ToLower())) {
    if (!StringUtil.Xh(location)) {
    try {
    location = StringUtil.M(location, CacheFileName);
    } catch (Exception ) {
    }

    cacheConnection = "data source=file:" + location;
    }
    }
    }

    String result = cacheConnection;
    return result;
}

private static String GetDefaultCacheProvider() {
    String provider = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
    return provider;
}

private String GetCacheLocation() {
    String location = connection.GetConnectionProperty("cachelocation");
    if (!StringUtil.Xh(location)) {
    location = StringUtil.qp(location);
    }

    String result = location;
    return result;
}

private DataAccessFactory GetDataAccessFactory() {
    if (dataAccessFactory == null) {
    dataAccessFactory = new DataAccessFactory(connection);
    }
    DataAccessFactory result = dataAccessFactory;
    return result;
}

private ISqlDataSession CreateSession(String providerName, String connectionString) {
    ColumnCollection settings = new ColumnCollection();
    settings.o("providername", providerName);
    settings.o("connectionstring", connectionString);
    ISqlDataSession session = GetDataAccessFactory().CreateDataAccess(providerName, settings);
    return session;
}

/// <summary>
/// A set cachelocation has its directory created if missing, and a creation failure becomes a
/// CacheException that carries the original message.
/// </summary>
private String GetCacheDatabasePath() {
    String location = connection.GetConnectionProperty("cachelocation");
    if (!StringUtil.Xh(location)) {
    location = StringUtil.qp(location);
    System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(location);
    if (!directory.Exists) {
    try {
    directory.Create();
    } catch (Exception ex) {
    throw ErrorFactory.o("CacheException", "The metadata used for additional design-time integration could not be loaded.", ex.Message);
    }
    }

    // With a cache location set, the file name is fixed and does not use CacheFileName; with none,
    // the default cache file path is used.
    return System.IO.Path.Combine(location, "ElasticsearchEFCache.db");
    } else {
    return GetCacheFilePath();
    }
}

}
}
