/*
 * Manages pooled data connections and the pieces of SQL function support built around them.
 * ConnectionPool2 is a lazily created singleton that maps a pool key to a ConnectionPool. The key
 * is the connection string plus a hash of extra properties. Acquire either takes a connection from
 * that pool or, when pooling is off, opens a standalone PooledConnection, and ReleaseConn hands it
 * back or closes it. A static timer prunes the pools under the same syncRoot lock that guards pool
 * creation and clearing. ConnectionPropertyAccessor exposes a connection's properties by name,
 * ErrorMessages3 maps numeric codes to message text, and SimpleFunction and ScalarFunctionBase
 * give SQL functions their argument rules and a Prepare step, with three concrete functions built
 * on them.
 */
using System;
using SqlFunctions;
using System.Data;
using System.Data.CData.Elasticsearch;
using System.Data.Common;

namespace SqlFunctions {
/// <summary>
/// A DataConnection that remembers the pool it was assigned to and keeps a lifecycle state plus two
/// tick stamps that callers can read and write.
/// </summary>
internal class PooledConnection : DataConnection, IFlushable {
    private ConnectionPool pool;
    /// <summary>
    /// Holds one of StateNew, StateOpen, StateClosed or StateIdle and starts at StateNew; besides
    /// SetState, only CloseConnection and ReturnToPool change it here.
    /// </summary>
    private int state=0;
    /// <summary>
    /// Stays zero until SetLastUsedTicks is called; nothing in this class updates it by itself.
    /// </summary>
    private long lastUsedTicks=0;
    /// <summary>
    /// Set once in the constructor from Clock.x() and not changed anywhere in this class
    /// afterwards.
    /// </summary>
    private long createdTicks;
    public PooledConnection(string name)
        : base(name) {
        createdTicks=Clock.x();
    }

    /// <summary>
    /// A new CommandFactory is created on every call, so nothing is kept between calls here.
    /// </summary>
    public override IRecordFinder GetStatementCache() {
        IRecordFinder finder=new CommandFactory();
        return finder;
    }

    public int GetState() {
        int value=state;
        return value;
    }

    public long GetLastUsedTicks() {
        long value=lastUsedTicks;
        return value;
    }

    public long GetCreatedTicks() {
        long value=createdTicks;
        return value;
    }

    public void SetState(int value) {
        state=value;
    }

    public void SetLastUsedTicks(long value) {
        lastUsedTicks=value;
    }


    /// <summary>
    /// The base open is skipped when StringUtil.sx returns true for DriverConfigSection and
    /// ConnectionSettings.S(); otherwise the connection opens as DataConnection does.
    /// </summary>
    public override void OpenConnection() {
        bool shouldOpen=!StringUtil.sx(DriverConfigSection,ConnectionSettings.S());
        if(shouldOpen)
            base.OpenConnection();
    }

    /// <summary>
    /// Returns the pool assigned through SetPool, or null when none was set, and starts no
    /// transaction; ReleaseConn uses the result to choose between returning the connection and
    /// closing it.
    /// </summary>
    internal ConnectionPool BeginTransaction() {
        ConnectionPool value=pool;
        return value;
    }

    /// <summary>
    /// Builds a fresh ColumnCollection from every key in ConnectionProperties, so adding or
    /// removing entries in the returned collection does not change the connection's own set.
    /// </summary>
    public ColumnCollection GetConnectionProperties() {
        ColumnCollection properties=new ColumnCollection();
        IValueSource keys=ConnectionProperties.K();
        while(keys.YO()) {
            String key=(String)keys.Yi();
            object value=ConnectionProperties.W(key);
            properties.o(key, value);
        }
        ColumnCollection result=properties;
        return result;
    }

    /// <summary>
    /// Replaces rather than merges: ConnectionProperties is cleared first, so keys absent from the
    /// argument are lost, and a null argument throws at properties.G() after the clear has already
    /// happened.
    /// </summary>
    public void SetConnectionProperties(ColumnCollection properties) {
        ConnectionProperties.Clear();
        IValueSource keys=properties.G();
        while(keys.YO()) {
            String key=(String)keys.Yi();
            object value=properties.W(key);
            ConnectionProperties.q(key, value);
        }
    }
    /// <summary>
    /// Links this connection to its owning pool; until this is called, ReleaseConn closes the
    /// connection instead of returning it.
    /// </summary>
    internal void SetPool(ConnectionPool pool) {
        this.pool=pool;
    }

    /// <summary>
    /// Does nothing for a connection already in StateClosed; otherwise it first closes through
    /// CloseConnection, which sets StateClosed, before the pool and state checks run.
    /// </summary>
    public void ReturnToPool() {
        bool closed=state==StateClosed;
        if(!closed) {
            this.CloseConnection();
            closed=pool==null||!(state==StateNew);
            if(!closed) {
                state=StateIdle;
            }
        }
    }

    /// <summary>
    /// The state is set before the base close runs, so it reads StateClosed even if the base close
    /// throws.
    /// </summary>
    public override void CloseConnection() {
        state=StateClosed;
        base.CloseConnection();
    }

    public static readonly int StateNew=0;
    public static readonly int StateOpen=1;
    public static readonly int StateClosed=2;
    public static readonly int StateIdle=3;
    /// <summary>
    /// Compared in OpenConnection; when StringUtil.sx matches it against the connection settings,
    /// the base open is skipped.
    /// </summary>
    public static readonly String DriverConfigSection="Driver Config";
}  // class PooledConnection
}

namespace SqlFunctions {
/// <summary>
/// Maps property names to values of one DataConnection, with a few reserved names answered
/// specially instead of being read from the stored properties.
/// </summary>
internal class ConnectionPropertyAccessor: IPathMapper {
    internal DataConnection connection;
    public ConnectionPropertyAccessor(DataConnection connection) {
        this.connection=connection;
    }

    /// <summary>
    /// Resolves a name in order: "_hashcode" gives the unique id, a name that StringUtil2.J matches
    /// against "connectionobject" gives the source name, "_defaultlocation" gives a location, and
    /// any other name is read with GetConnectionProperty. A null name throws, because name.Equals
    /// is called first.
    /// </summary>
    public string GetPropertyValue(string name) {
        String value=null;
        String result;
        bool mismatch=!name.Equals("_hashcode");
        if(!mismatch) {
            value=connection.GetUniqueId();
        } else {
            mismatch=!StringUtil2.J(name, "connectionobject");
            if(!mismatch) {
                value=connection.GetSourceName();
            } else {
                mismatch=!name.Equals("_defaultlocation");
                if(!mismatch) {
                    // A non-empty Location property wins; only a null or empty one falls through
                    // to the cache location.
                    value=connection.GetConnectionProperty("Location");
                    mismatch=value!=null&&value.Length>0;
                    if(!mismatch) {
                        // Any failure reading the cache location or the lock file is swallowed,
                        // leaving value as the null or empty Location read above.
                        try {
                            String cacheLocation=connection.GetCacheLocation();
                            LockFile lockFile=new LockFile(cacheLocation);
                            value=lockFile.v();
                        } catch (Exception) {
                        }
                    } else {
                        mismatch=!value.StartsWith("file://");
                        if (!mismatch) {
                            string path = StringUtil.q(value);
                            value = path;
                        }
                    }
                } else {
                    value=connection.GetConnectionProperty(name);
                }
            }
        }
        result=value;
        return result;
    }
    /// <summary>
    /// Only names starting with an underscore are written, and "_hashcode" is excluded, matching
    /// GetPropertyValue, which never reads it from stored values. Returns the stored value, or null
    /// when the name is refused: "_defaultlocation" is stored, while "Location" returns null and
    /// changes nothing.
    /// </summary>
    public string SetPropertyValue(string name, string value) {
        string result;
        bool settable=name.StartsWith("_")&&!name.Equals("_hashcode");
        if(!settable) {
            result=null;
        } else {
            connection.SetConnectionValue(name, value);
            result=value;
        }
        return result;
    }
    /// <summary>
    /// "connectionobject" is appended to the connection's own property names, so the name answered
    /// specially by GetPropertyValue is also listed.
    /// </summary>
    public string[] GetPropertyNames() {
        RecordList<String> names=connection.ListConnectionPropertyNames();
        names.Add("connectionobject");
        String[] result=names.ToTypedArray(typeof(string));
        return result;
    }
    public string GetConnectionKeyName() {
        string keyName="_connection";
        return keyName;
    }

} // class ConnectionPropertyAccessor
}

namespace SqlFunctions {
/// <summary>
/// A process-wide registry of ConnectionPool objects keyed by BuildPoolKey, reached through
/// GetInstance, with all shared state held in static fields.
/// </summary>
internal class ConnectionPool2 : EvdeFen.Sql.IConnectionPool {
    public static readonly string UseConnectionPoolingKey;
    public static readonly string PoolMaxSizeKey;
    public static readonly string PoolMinSizeKey;
    public static readonly string PoolWaitTimeKey;
    public static readonly string ConnectionLifetimeKey;
    public static readonly string PoolIdleTimeoutKey;
    /// <summary>
    /// The cleanup timer's period in milliseconds, used both as its first delay and as its repeat
    /// interval.
    /// </summary>
    private static readonly int cleanupInterval;
    private static ConnectionPool2 instance;
    /// <summary>
    /// A single lock for creating the instance, adding pools, clearing pools and the timer's prune
    /// pass.
    /// </summary>
    private static object syncRoot;
    /// <summary>
    /// Kept in a static field so the timer stays referenced for the life of the type and keeps
    /// firing.
    /// </summary>
    private static System.Threading.Timer cleanupTimer;
    /// <summary>
    /// Read without the lock in GetPool and at the start of Acquire; Acquire replaces the whole map
    /// under the lock instead of adding to it in place.
    /// </summary>
    private static TypedHashtable<string, ConnectionPool> pools;
    /// <summary>
    /// The static constructor runs before the first use of the type, so the timer starts ticking on
    /// the first access to ConnectionPool2, even before any pool exists.
    /// </summary>
    static ConnectionPool2() {
        UseConnectionPoolingKey="useconnectionpooling";
        PoolMaxSizeKey="poolmaxsize";
        PoolMinSizeKey="poolminsize";
        PoolWaitTimeKey="poolwaittime";
        ConnectionLifetimeKey="connectionlifetime";
        PoolIdleTimeoutKey="poolidletimeout";
        cleanupInterval=3000;
        syncRoot=new object();
        pools=new TypedHashtable<string, ConnectionPool>();
        cleanupTimer=new System.Threading.Timer(new System.Threading.TimerCallback(OnCleanupTimer), null, cleanupInterval, cleanupInterval);
    }
    /// <summary>
    /// When non-null, unpooled connections come from provider.L() instead of a new
    /// PooledConnection.
    /// </summary>
    private IStreamProvider provider=null;

    public ConnectionPool2() : base(){
    }

    /// <summary>
    /// Double-checked creation: the unlocked null test avoids taking the lock once the instance
    /// exists, and the second test inside the lock stops two threads that both saw null from each
    /// creating an instance.
    /// </summary>
    public static ConnectionPool2 GetInstance() {
        ConnectionPool2 result;
        bool exists=!(instance==null);
        if (!exists) {
            object lockObject;
            System.Threading.Monitor.Enter(lockObject=syncRoot);
            try {
                exists=!(instance==null);
                if (!exists) {
                    instance=new ConnectionPool2();
                }
            } finally {
                System.Threading.Monitor.Exit(lockObject);
            }
        }
        result=instance;
        return result;
    }

    /// <summary>
    /// Returns null for a null key or a key with no pool, without taking the lock.
    /// </summary>
    public ConnectionPool GetPool(string key) {
        ConnectionPool pool=null;
        ConnectionPool result;
        bool missing=key==null||!pools.ContainsKey(key);
        if(!missing) {
            pool=pools.GetItem(key);
        }
        result=pool;
        return result;
    }

    public EvdeFen.Sql.IDataConnection Acquire(string name, string connectionString) {
        EvdeFen.Sql.IDataConnection result=Acquire(name, connectionString, null);
        return result;
    }

    /// <summary>
    /// Finds or creates the pool for the key built from connectionString and properties. It then
    /// returns either a pooled connection or, when pooling is disabled, a freshly opened connection
    /// that belongs to no pool.
    /// </summary>
    public EvdeFen.Sql.IDataConnection Acquire(string name, string connectionString, ColumnCollection properties) {
        string poolKey=BuildPoolKey(connectionString, properties);
        ConnectionPool pool=null;
        ColumnCollection settings;
        PoolSettings poolSettings;
        TypedHashtable<string, ConnectionPool> newPools;
        IValueSource keys;
        string key;
        IIntSink logSink;
        object sinkValue;
        PooledConnection connection;
        object value;
        EvdeFen.Sql.IDataConnection result;
        // Fast path without the lock; a miss is checked again inside the lock because another
        // thread may have added the pool in between.
        bool flag=!pools.ContainsKey(poolKey);
        if(!flag) {
            pool=pools.GetItem(poolKey);
        } else {
            object lockObject;
            System.Threading.Monitor.Enter(lockObject=syncRoot);
            try {
                flag=!pools.ContainsKey(poolKey);
                if(!flag) {
                    pool=pools.GetItem(poolKey);
                } else {
                    // Pool settings come from the connection string with spaces stripped from its
                    // keys, and the string's values win over properties that have the same key.
                    settings=ParseConnectionString(connectionString);
                    settings=MergeProperties(settings, properties);
                    poolSettings=CreatePoolSettings(settings);
                    // When useconnectionpooling is off, no pool is created or stored, so every
                    // call with this key reaches this point again and then takes the unpooled
                    // branch below.
                    flag=poolSettings.IsEnabled;
                    if(flag) {
                        pool=new ConnectionPool(name, poolKey, connectionString, settings, poolSettings, provider);
                        // Copies each existing entry into a new map, adds the new pool and only
                        // then swaps the static reference, so the unlocked reads at the top never
                        // see a map that is still being filled.
                        newPools=new TypedHashtable<string, ConnectionPool>();
                        keys=pools.GetKeyList();
                        while(keys.YO()) {
                            key=(string)keys.Yi();
                            newPools.Put(key, pools.GetItem(key));
                        }
                        newPools.Put(poolKey, pool);
                        pools=newPools;
                    }
                }
            } finally {
                System.Threading.Monitor.Exit(lockObject);
            }
        }
        logSink=null;
        // A log sink is used only when "_logsinkevent" holds a non-null IIntSink; any other value
        // there is ignored. BuildPoolKey skips underscore keys, so callers with different sinks
        // still share one pool.
        flag=properties!=null&&properties.ContainsKey("_logsinkevent");
        if(flag) {
            sinkValue=properties.W("_logsinkevent");
            flag=sinkValue==null||!(sinkValue is IIntSink);
            if(!flag) {
                logSink=(IIntSink) sinkValue;
            }
        }
        flag=!(pool==null);
        if(!flag) {
            // Unlike the pool path, keys here come from DataConnectionHelper.ParseToMap as
            // written, with spaces kept. They are merged with properties and then copied onto the
            // connection through SetConnectionValue.
            settings=DataConnectionHelper.ParseToMap(connectionString);
            settings=MergeProperties(settings, properties);
            connection=null;
            flag=!(provider==null);
            if(!flag) {
                connection=new PooledConnection(name);
            } else {
                connection=provider.L();
            }
            flag=logSink==null;
            if(!flag) {
                connection.SetLogEventSink(logSink);
            }
            // The raw connection string becomes the configured name and the pool key becomes the
            // alternate name.
            connection.SetConfiguredName(connectionString);
            connection.SetAlternateName(poolKey);
            keys=settings.G();
            while(keys.YO()) {
                key=(string)keys.Yi();
                value=settings.W(key);
                connection.SetConnectionValue(key, value);
            }
            // Opened before it is returned, and it has no pool, so ReleaseConn will close it
            // rather than hand it back.
            connection.OpenConnection();
            result=connection;
        } else {
            connection=null;
            // A closed pool is not asked for a connection.
            flag=pool.IsClosed();
            if(!flag) {
                connection=pool.GetConnection();
            }
            // If the pool is closed and gave nothing, the whole acquisition is retried and the key
            // is looked up again. When the pool is open, whatever GetConnection returned,
            // including null, is passed back.
            flag=connection != null || !pool.IsClosed();
            if(!flag) {
                result=Acquire(name, connectionString, properties);
            } else {
                flag=logSink==null;
                if(!flag) {
                    connection.SetLogEventSink(logSink);
                }
                result=connection;
            }
        }
        return result;
    }

    /// <summary>
    /// Accepts null and does nothing with it, while any object that is not a PooledConnection fails
    /// the cast with InvalidCastException. A connection with a pool goes back to it; one without a
    /// pool is closed unless it is already in StateClosed.
    /// </summary>
    public void ReleaseConn(EvdeFen.Sql.IDataConnection connection) {
        PooledConnection pooled=(PooledConnection) connection;
        ConnectionPool pool;
        bool isNull=pooled==null;
        if(!isNull) {
            pool=pooled.BeginTransaction();
            isNull=pool==null;
            if(!isNull) {
                pool.ReturnConnection(pooled);
            } else {
                bool closed=pooled.GetState()==PooledConnection.StateClosed;
                if(!closed) {
                    pooled.CloseConnection();
                }
            }
        }
    }

    /// <summary>
    /// Clears each pool whose key is in the map; ClearPool takes syncRoot again, which Monitor
    /// allows because the lock is reentrant for the thread holding it.
    /// </summary>
    public void ClearAll() {
        IValueSource keys;
        string key;
        object current;
        // Locks on syncRoot, the same lock Acquire takes while it swaps in a new map.
        System.Threading.Monitor.Enter(current=syncRoot);
        try {
            keys=pools.GetKeyList();
            while(keys.YO()) {
                key=(string)keys.Yi();
                ClearPool(key);
            }
        } finally {
            System.Threading.Monitor.Exit(current);
        }
    }

    /// <summary>
    /// Under the lock, the pool is closed, removed from the map and then cleared; a null or unknown
    /// key does nothing.
    /// </summary>
    public void ClearPool(string key) {
        ConnectionPool pool;
        bool isNull=key==null;
        if(!isNull) {
            object current;
            System.Threading.Monitor.Enter(current=syncRoot);
            try {
                bool missing=!pools.ContainsKey(key);
                if(!missing) {
                    pool=pools.GetItem(key);
                    pool.Close();
                    pools.Remove(key);
                    pool.Clear();
                }
            } finally {
                System.Threading.Monitor.Exit(current);
            }
        }
    }

    /// <summary>
    /// Runs on each timer tick, every cleanupInterval milliseconds, on a thread-pool thread, and
    /// holds syncRoot for the whole pass, so no pool is added or cleared while Prune runs.
    /// </summary>
    public static void OnCleanupTimer(object state) {
        System.Collections.ICollection values;
        object current;
        System.Threading.Monitor.Enter(current=syncRoot);
        try {
            bool hasPools=!(pools.Count==0);
            if(hasPools) {
                values=pools.Values;
                foreach(object item in values) {
                    ((ConnectionPool)item).Prune();
                }
            }
        } finally {
            System.Threading.Monitor.Exit(current);
        }
    }

    /// <summary>
    /// With null properties, or when properties.e() returns 0, the key is the connection string
    /// itself. Otherwise a hash of the included properties is appended, so the same string with
    /// different settings gets a separate pool.
    /// </summary>
    private static string BuildPoolKey(string connectionString, ColumnCollection properties) {
        Hash128Builder hash;
        IValueSource keys;
        string key;
        object value;
        string result;
        bool hasProperties=properties!=null&&properties.e()!=0;
        if(!hasProperties) {
            result=connectionString;
        } else {
            hash=new Hash128Builder();
            keys=properties.G();
            while(keys.YO()) {
                key=(string)keys.Yi();
                value=properties.W(key);
                // Null values, empty strings and keys starting with an underscore are left out, so
                // per-call values such as "_logsinkevent" do not split pools. If every entry is
                // left out, the suffix from an empty hash is still appended.
                bool include=value!=null&&!"".Equals(value)&&!key.StartsWith("_");
                if(include) {
                    if(value is string) {
                        hash.AddString(key);
                        hash.AddString((string)value);
                    } else {
                        hash.AddString(key);
                        // Non-string values enter the hash only through their GetHashCode rendered
                        // as text, so equal-looking values of a type without its own GetHashCode
                        // usually produce different keys.
                        hash.AddString(value.GetHashCode()+"");
                    }
                }
            }
            result=connectionString + hash.ComputeHashString();
        }
        return result;
    }

    /// <summary>
    /// Pooling is on only when StringUtil.su accepts the useconnectionpooling value. When it is
    /// off, the settings are fixed at (1, 1, 0, 0, 0, false) and every other key is ignored. The
    /// (string) casts throw InvalidCastException if a setting holds a non-string value.
    /// </summary>
    internal static PoolSettings CreatePoolSettings(ColumnCollection settings) {
        bool enabled=StringUtil.su((string)settings.W(UseConnectionPoolingKey), false);
        PoolSettings result;
        if(!enabled) {
            result=new PoolSettings(1, 1, 0, 0, 0, false);
        } else {
            int minSize=StringUtil.sv((string)settings.W(PoolMinSizeKey), 1);
            int maxSize=StringUtil.sv((string)settings.W(PoolMaxSizeKey), 100);
            // Lifetime, idle timeout and wait time are multiplied by 1000, so a value of 30
            // becomes 30000; the two sizes are used as returned.
            int lifetime=StringUtil.sv((string)settings.W(ConnectionLifetimeKey), 0) * 1000;
            int idleTimeout=StringUtil.sv((string)settings.W(PoolIdleTimeoutKey), 60) * 1000;
            int waitTime=StringUtil.sv((string)settings.W(PoolWaitTimeKey), 60) * 1000;
            // A minimum above the maximum is lowered to it: poolminsize 10 with poolmaxsize 5
            // gives a pool sized 5 to 5.
            bool inRange=minSize<=maxSize;
            if(!inRange) {
                minSize=maxSize;
            }
            // The argument order is min, max, idle timeout, lifetime, wait time and enabled, which
            // differs from the order in which the values are read above.
            result=new PoolSettings(minSize, maxSize, idleTimeout, lifetime, waitTime, true);
        }
        return result;
    }

    /// <summary>
    /// When properties is null, settings itself is returned, not a copy; otherwise the result is a
    /// copy of settings in which properties fill only the missing keys. For settings {poolmaxsize:
    /// "10"} and properties {poolmaxsize: "20", user: "a"}, the result is {poolmaxsize: "10", user:
    /// "a"}.
    /// </summary>
    private ColumnCollection MergeProperties(ColumnCollection settings, ColumnCollection properties) {
        IValueSource keys;
        ColumnCollection merged;
        string key;
        ColumnCollection result;
        bool hasProperties=!(properties==null);
        if(!hasProperties) {
            result=settings;
        } else {
            keys=properties.G();
            // The cast requires settings to be a Hashtable at run time and throws
            // InvalidCastException otherwise.
            merged=new ColumnCollection((System.Collections.Hashtable) settings);
            while(keys.YO()) {
                key=(string)keys.Yi();
                bool present=settings.ContainsKey(key);
                if(!present) {
                    merged.o(key, properties.W(key));
                }
            }
            result=merged;
        }
        return result;
    }

    /// <summary>
    /// Copies each parsed entry into a new collection with every space removed from its key, so
    /// "use connection pooling" is stored as "useconnectionpooling" and matches
    /// UseConnectionPoolingKey; values are kept as parsed.
    /// </summary>
    private static ColumnCollection ParseConnectionString(string connectionString) {
        ColumnCollection settings=new ColumnCollection();
        ColumnCollection parsed=DataConnectionHelper.ParseToMap(connectionString);
        IValueSource keys=parsed.G();
        while(keys.YO()) {
            string key=(string)keys.Yi();
            object value=parsed.W(key);
            key=key.Replace(" ", string.Empty);
            settings.o(key, value);
        }
        ColumnCollection result=settings;
        return result;
    }
}
}

namespace SqlFunctions{
/// <summary>
/// A static lookup from numeric error code to fixed message text, with helpers that wrap that text
/// in a plain System.Exception.
/// </summary>
internal sealed class ErrorMessages3 {
    internal static Exception CreateException(int code) {
        System.Exception exception=new System.Exception(GetErrorMessage(code));
        return exception;
    }

    /// <summary>
    /// The detail follows a colon with no space: code 201 with detail "x" gives "Cannot execute a
    /// command on a closed connection.:x".
    /// </summary>
    internal static Exception CreateExceptionWithDetail(int code, string detail) {
        System.Exception exception=new System.Exception(GetErrorMessage(code)+":"+detail);
        return exception;
    }

    /// <summary>
    /// Codes up to 240 and codes above 240 are searched in separate switches. A code listed in
    /// neither, such as 0 or 500, yields an empty string, so CreateException then builds an
    /// exception with an empty message.
    /// </summary>
    internal static string GetErrorMessage(int code) {
        string message;
        int c=code;
        if(c<=240) {
            switch(c) {
                case 101:
                    message="The command could not be executed within the specified timeout.";
                    break;
                case 240:
                    message="You must specify a connection object before executing the command.";
                    break;
                case 201:
                    message="Cannot execute a command on a closed connection.";
                    break;
                case 200:
                    message="The connection is already open.";
                    break;
                default:
                    message="";
                    break;
            }
        } else {
            switch(c) {
                case 301:
                    message="Cannot access values on result set without calling Read() at least once.";
                    break;
                case 300:
                    message="Cannot read a closed data reader.";
                    break;
                case 302:
                    message="Cannot read past the last record in the result set.";
                    break;
                case 450:
                    message="The specified command cannot be executed when offline.";
                    break;
                case 401:
                    message="Unable to resolve the function name.";
                    break;
                case 402:
                    message="Cannot execute the command. SQL join is not supported.";
                    break;
                case 403:
                    message="SQL Server requires OrderBy clause to be set when Limit is used.";
                    break;
                case 404:
                    message="The cache database selected does not support for renaming a table.";
                    break;
                case 405:
                    message="The primary key must be specified to make changes.";
                    break;
                case 406:
                    message="The auto-increment field must be a primary key.";
                    break;
                case 407:
                    message="The table can only have one auto-increment field.";
                    break;
                case 408:
                    message="The auto-increment field must be an integer.";
                    break;
                case 409:
                    message="The table can only have one primary key when there is a auto-increment field.";
                    break;
                default:
                    message="";
                    break;
            }
        }
        return message;
    }

    /// <summary>
    /// Returns the same exception instance it receives, unchanged, including null.
    /// </summary>
    internal static System.Exception PassThrough(System.Exception exception) {
        System.Exception result=exception;
        return result;
    }

}
}

namespace SqlFunctions
{
/// <summary>
/// Base for functions described by a name, a return type code and an argument range, with Evaluate
/// left to subclasses; its Prepare returns result metadata only and never calls Evaluate.
/// </summary>
internal abstract class SimpleFunction : EvdeFen.Sql.IFunction {
    private readonly string name;
    private readonly int returnDataType;
    private readonly int minArgs;
    private readonly int maxArgs;

    public SimpleFunction(string name, int returnDataType, int minArgs, int maxArgs) {
        this.name=name;
        this.returnDataType=returnDataType;
        this.minArgs=minArgs;
        this.maxArgs=maxArgs;
    }

    public string GetName() {
        string value=this.name;
        return value;
    }

    public abstract object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object []args);
    public int GetReturnDataType() {
        int value=returnDataType;
        return value;
    }

    public int GetMaxArgs() {
        int value=maxArgs;
        return value;
    }

    public int GetMinArgs() {
        int value=this.minArgs;
        return value;
    }

    public virtual bool IsServerSideFunction() {
        bool value=false;
        return value;
    }
    public virtual bool IsAggregateFunction() {
        bool value=false;
        return value;
    }

    /// <summary>
    /// The aggregate branch runs only when the return type is -99 and IsAggregateFunction is true;
    /// in every other case the declared return type is reported as is. That branch requires exactly
    /// one argument and throws otherwise, and a null args array throws on args.Length.
    /// </summary>
    public virtual EvdeFen.Sql.IFunctionArg Prepare(EvdeFen.Sql.IFunctionArg []args) {
        int dataType=GetReturnDataType();
        EvdeFen.Sql.SqlValue staticValue;
        EvdeFen.Sql.ColumnInfo column;
        EvdeFen.Sql.IFunctionArg result;
        bool flag=dataType!=-99||!IsAggregateFunction();
        if(!flag) {
            flag=args.Length==1;
            object[] messageArgs;
            if(!flag) {
                string category="Function";
                string message="Wrong list of parameters in the aggregate function {0}";
                messageArgs=new object[1];
                messageArgs[0]=GetName();
                throw ErrorMessages.CreateError(category, ErrorMessages.FormatMessage(message, messageArgs), new object[0]);
            }
            // The type starts from the argument: its static binding if it has one, else its
            // dynamic binding, and it stays -99 when neither is set.
            flag=args[0].GetStaticBinding()!=null;
            if(flag) {
                staticValue=args[0].GetStaticBinding();
                dataType=staticValue.GetDataType();
            } else {
                flag=args[0].GetDynamicBinding()!=null;
                if(flag) {
                    column=args[0].GetDynamicBinding();
                    dataType=column.GetDataType();
                }
            }
            // For SUM, type 2 becomes 11, and types 10 or 11 become 12; a SUM over an argument of
            // type 10 is therefore reported as 12, and other types pass through.
            flag=!StringUtil.sx("SUM", GetName());
            if(!flag) {
                switch(dataType) {
                case 2:
                    dataType=11;
                    break;
                case 10:
                case 11:
                    dataType=12;
                    break;
                }
            } else {
                // For AVG and MEDIAN, types 5, 6, 7 and 17 are kept and any other type becomes 8.
                // COUNT always gives 11, whatever its argument. Other aggregate names keep the
                // argument's type.
                flag=!StringUtil.sx("AVG", GetName())&&!StringUtil.sx("MEDIAN", GetName());
                if(!flag) {
                    switch(dataType) {
                    case 5:
                    case 6:
                    case 7:
                    case 17:
                        break;
                    default:
                        dataType=8;
                        break;
                    }
                } else {
                    flag=!StringUtil.sx("COUNT", GetName());
                    if(!flag) {
                        dataType=11;
                    }
                }
            }
            // Same metadata shape as the non-aggregate branch below; only dataType differs.
            result=new FunctionArgument(new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", GetName(), GetName(), dataType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
        } else {
            result=new FunctionArgument(new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", GetName(), GetName(), dataType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
        }
        return result;
    }
    public virtual bool IsPreEvaluatable() {
        bool value=true;
        return value;
    }
}
}

namespace SqlFunctions
{
/// <summary>
/// A function whose Evaluate always returns null and which reports itself as server-side; its
/// aggregate flag is fixed by the constructor and defaults to false.
/// </summary>
internal sealed class ServerSideFunction : SimpleFunction {
    private bool isAggregate;

    public ServerSideFunction(string name, int returnDataType, int minArgs, int maxArgs) : this(name, returnDataType, minArgs, maxArgs, false) {
    }

    /// <summary>
    /// Passing true together with return type -99 makes the inherited Prepare resolve the result
    /// type from the single argument.
    /// </summary>
    public ServerSideFunction(string name, int returnDataType, int minArgs, int maxArgs, bool isAggregate) : base(name, returnDataType, minArgs, maxArgs) {
        this.isAggregate=isAggregate;
    }

    public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object []args) {
        object result=null;
        return result;
    }

    public override bool IsServerSideFunction() {
        bool value=true;
        return value;
    }

    public override bool IsAggregateFunction() {
        bool value=isAggregate;
        return value;
    }
}
}

namespace SqlFunctions
{
internal sealed class SystemVariableFunction : SimpleFunction {
    public SystemVariableFunction() : base("SYSTEM_VARIABLE", 11, 1, 1) {
    }

    /// <summary>
    /// Returns null for a missing argument, a null context or connection, no query state, any other
    /// variable name, or a row count of -1 or less; otherwise it returns the count boxed as an int.
    /// The connection is cast to IDataSession and the argument to string, and both casts throw for
    /// other types.
    /// </summary>
    public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object []args) {
        IDataSession session;
        QueryResultState state;
        string variable;
        int rowCount;
        object result=null;
        bool skip=args==null||args.Length<1;
        if(!skip) {
            state=null;
            skip=context==null;
            if(!skip) {
                session=(IDataSession) context.GetConnection();
                skip=session==null;
                if(!skip) {
                    state=session.GetSqlDialect();
                }
            }
            variable=(string) args[0];
            skip=state==null||!StringUtil2.J(variable, "@@ROWCOUNT");
            if(!skip) {
                rowCount=state.GetRowCount();
                bool known=rowCount>-1;
                if(known) {
                    result=rowCount;
                }
            }
        }
        return result;
    }
}
}

namespace SqlFunctions
{
/// <summary>
/// Base for scalar functions: it stores a name, a return type and an argument range, offers
/// argument-count checks and null helpers, and in Prepare evaluates a call early when all its
/// arguments are constants.
/// </summary>
internal abstract class ScalarFunctionBase : EvdeFen.Sql.IFunction {
    private readonly string name;
    private readonly int returnDataType;
    private readonly int minArgs;
    private readonly int maxArgs;

    public ScalarFunctionBase(string name, int returnDataType, int minArgs, int maxArgs) {
        this.name=name;
        this.returnDataType=returnDataType;
        this.minArgs=minArgs;
        this.maxArgs=maxArgs;
    }

    public string GetName() {
        string value=name;
        return value;
    }

    public abstract object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object []args);
    /// <summary>
    /// Null by default, meaning no parameter types are declared.
    /// </summary>
    public virtual int[] GetParameterTypes() {
        int[] types=null;
        return types;
    }

    public int GetReturnDataType() {
        int value=returnDataType;
        return value;
    }

    public virtual bool HandlesNullArguments() {
        bool value=false;
        return value;
    }

    public int GetMaxArgs() {
        int value=maxArgs;
        return value;
    }

    public int GetMinArgs() {
        int value=this.minArgs;
        return value;
    }

    public virtual bool IsPreEvaluatable() {
        bool value=true;
        return value;
    }

    public virtual bool IsServerSideFunction() {
        bool value=false;
        return value;
    }

    public virtual bool IsAggregateFunction() {
        bool value=false;
        return value;
    }

    /// <summary>
    /// Counts the leading arguments that have a static binding and stops at the first null or
    /// unbound one. With three arguments and the second unbound, bound ends at 1 and the call is
    /// not evaluated.
    /// </summary>
    public virtual EvdeFen.Sql.IFunctionArg Prepare(EvdeFen.Sql.IFunctionArg []args) {
        int bound=0;
        bool flag;
        while(bound<args.Length) {
            flag=args[bound]!=null &&args[bound].GetStaticBinding()!=null;
            if(!flag) {
                break;
            }
            bound++;
        }
        object []values;
        int index;
        object value;
        EvdeFen.Sql.IFunctionArg result;
        // Evaluate runs here only when every argument is bound and there is at least one, with a
        // null context and the converted static values, so zero-argument functions are never
        // evaluated in Prepare. The result becomes a SqlValue of the declared return type;
        // otherwise a metadata placeholder is returned.
        flag=args.Length!=bound||args.Length==0;
        if(!flag) {
            values=new object[args.Length];
            index=0;
            while(index<args.Length) {
                values[index]=EvdeFen.Sql.SqlUtilities.GetObjectFromSqlValue(args[index].GetStaticBinding());
                index++;
            }
            value=Evaluate(null, values);
            result=new FunctionArgument(null, new EvdeFen.Sql.SqlValue(GetReturnDataType(), value, null));
        } else {
            result=new FunctionArgument(new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", GetName(), GetName(), GetReturnDataType(), 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null), null);
        }
        return result;
    }

    /// <summary>
    /// A null args array counts as zero. When minArgs equals maxArgs the count must match exactly,
    /// and the error message is chosen by minArgs, with messages for 0 through 5, 7 and 8.
    /// </summary>
    protected void ValidateArgumentCount(object []args) {
        int count=args == null ? 0 : args.Length;
        bool valid=!(this.minArgs==maxArgs);
        if (!valid) {
            valid=this.minArgs!=0||count==0;
            if(!valid) {
                throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("No parameters are accepted.", new object[0]), new object[0]);
            }
            valid=this.minArgs!=1 || count==1;
            if (!valid) {
                throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("You must set one parameter.", new object[0]), new object[0]);
            }
            valid=this.minArgs!=2 || count==2;
            if (!valid) {
                throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Two parameters are required.", new object[0]), new object[0]);
            }
            valid=this.minArgs!=3 || count==3;
            if (!valid) {
                throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("You must set three parameters.", new object[0]), new object[0]);
            }
            valid=this.minArgs!=4 || count==4;
            if (!valid) {
                throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("You must set four parameters.", new object[0]), new object[0]);
            }
            valid=this.minArgs!=5 || count==5;
            if(!valid) {
                throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("You must set five parameters.", new object[0]), new object[0]);
            }
            valid=this.minArgs!=7 || count==7;
            if(!valid) {
                throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("You must set seven parameters.", new object[0]), new object[0]);
            }
            valid=this.minArgs!=8 || count==8;
            if(!valid) {
                throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("Eight parameters are required.", new object[0]), new object[0]);
            }
        } else {
            // In the range case, a bound of -1 or less is not checked: minArgs 1 with maxArgs -1
            // accepts any count from one up. With minArgs 1 and maxArgs 3, four arguments throw
            // "You must set 1 to 3 parameters."
            valid=this.minArgs<=-1 || !(count<this.minArgs);
            object []messageArgs;
            if(!valid) {
                string category="Function";
                string message="You must set {0} to {1} parameters.";
                messageArgs=new object[2];
                messageArgs[0]=this.minArgs;
                messageArgs[1]=maxArgs;
                throw ErrorMessages.CreateError(category, ErrorMessages.FormatMessage(message, messageArgs), new object[0]);
            }
            valid=maxArgs<=-1 || !(count>maxArgs);
            if (!valid) {
                string category="Function";
                string message="You must set {0} to {1} parameters.";
                messageArgs=new object[2];
                messageArgs[0]=this.minArgs;
                messageArgs[1]=maxArgs;
                throw ErrorMessages.CreateError(category, ErrorMessages.FormatMessage(message, messageArgs), new object[0]);
            }
        }
    }

    /// <summary>
    /// True for a null reference or a SqlValue whose value type is NULL; any other object,
    /// including an empty string, counts as not null.
    /// </summary>
    protected bool IsNullValue(object value) {
        bool result;
        bool notNull=!(value==null);
        if(!notNull) {
            result=true;
        } else {
            result=value is EvdeFen.Sql.SqlValue &&((EvdeFen.Sql.SqlValue) value).GetValueType()==EvdeFen.Sql.SqlValueType.NULL;
        }
        return result;
    }

    /// <summary>
    /// NaN and both infinities become null, so they are not returned as numbers; any finite value
    /// comes back boxed as a double.
    /// </summary>
    protected object ToDoubleOrNull(double value) {
        object result;
        bool finite=!double.IsNaN(value) &&!double.IsInfinity(value);
        if(!finite) {
            result=null;
        } else {
            result=value;
        }
        return result;
    }

    /// <summary>
    /// One ValueConverter shared by all subclasses and created once with the type.
    /// </summary>
    protected static ValueConverter Converter=new ValueConverter();
}
}

namespace SqlFunctions
{
/// <summary>
/// A function named SCOPE_IDENTITY with return type 16 and no arguments, so the inherited Prepare
/// never evaluates it early.
/// </summary>
internal sealed class ScopeIdentityFunction : ScalarFunctionBase{
    public ScopeIdentityFunction() : base("SCOPE_IDENTITY", 16, 0, 0) {
    }

    /// <summary>
    /// Reads a key value from the last results held in the connection's query state. GetConnection
    /// is called before any check, so a null context throws. Returns null unless the connection is
    /// a DataConnection whose state has a table name that StringUtil.Xh does not flag.
    /// </summary>
    public override object Evaluate(EvdeFen.Sql.FunctionEvaluationContext context, object []args) {
        EvdeFen.Sql.IDataConnection connection=context.GetConnection();
        QueryResultState state;
        EvdeFen.Sql.ColumnInfo []columns;
        int index;
        string columnName;
        RecordList<IValueNode> results;
        object result=null;
        bool skip=!(connection is DataConnection);
        if(!skip) {
            state=((DataConnection)connection).GetSqlDialect();
            skip=state==null ||StringUtil.Xh(state.GetTableName());
            if(!skip) {
                // Any exception from the column lookup or the result read is swallowed, and the
                // method then returns null.
                try {
                    // Walks the table's columns in the order returned; the first key column that
                    // has a name and finds at least one row in the last results decides the
                    // answer.
                    columns=connection.GetColumns(state.GetCatalog(), state.GetSchema(), state.GetTableName());
                    index=0;
                    while(columns!=null && index<columns.Length) {
                        skip=!columns[index].GetIsKey();
                        if(!skip) {
                            columnName=columns[index].GetColumnName();
                            results=state.LoadLastResults();
                            skip=results==null ||results.CountItems()<=0||columnName==null;
                            if (!skip) {
                                // Only the first row is read, using the lower-cased column name,
                                // so a key column named "ID" is looked up as "id".
                                return results.GetAt(0).GetValue(columnName.ToLower());
                            }
                        }
                        index++;
                    }
                } catch (System.Exception) {
                }
            }
        }
        return result;
    }
}
}
