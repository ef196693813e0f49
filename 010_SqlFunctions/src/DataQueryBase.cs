/*
 * Caches query results in database tables and drives execution of parsed SQL statements.
 * QueryCache keeps a map of cached tables, keyed by lowercase name, with a CacheEntry2 timestamp
 * for each. It fills a table by running a CACHE statement or a DELETE, and drops entries once they
 * age past the limit. CacheExpiryTimer polls that map every 15 seconds and flushes stale tables
 * through the same lock. DataQueryBase is the execution base: Attach must supply the connection
 * and SetParser the statement before ExecuteQuery2 runs the rewrite steps once, calls the
 * subclass's ReadResult, and wraps and logs the result.
 */
using System;
using System.IO;
using System.Threading;
namespace SqlFunctions
{
    /// <summary>
    /// Stores a single session reference and removes names from a column collection on request;
    /// nothing here ties the two together.
    /// </summary>
    internal class CacheRegistry
    {
        private ISqlDataSession cachedResult;
        private ColumnCollection entries;
        public void SetCachedResult(ISqlDataSession value)
        {
            this.cachedResult = value;
        }

        public ISqlDataSession GetCachedResult()
        {
            return this.cachedResult;
        }

        public void RemoveEntry(string name)
        {
            // Removal happens only when StringUtil.Xh(name) returns false and the collection has
            // been assigned, so a call made before entries exists does nothing.
            if (!StringUtil.Xh(name) && entries != null)
            {
                entries.Remove(name);
            }
        }
    }
}
namespace SqlFunctions
{
    /// <summary>
    /// Pairs a session with a file path and, on every read, recycles the file when it has gone
    /// unaccessed too long.
    /// </summary>
    internal class FileBackedCache
    {
        public FileBackedCache(string path)
        {
            filePath = path;
        }

        /// <summary>
        /// Decides freshness from the file's last access time: a missing file, or one touched
        /// within the last 30 minutes, is kept. For example, a file last accessed 45 minutes ago
        /// gives 45 &gt; 30, so the session is disconnected, the file deleted and the session
        /// connected again. Connect is reached only after Delete succeeds; a delete error is
        /// rethrown through ErrorFactory.o with the original message.
        /// </summary>
        public void RefreshFile(ISqlDataSession session, string path)
        {
            FileInfo file = new FileInfo(path);
            bool fresh = !file.Exists || !(DateTime.Now.Subtract(file.LastAccessTime).TotalMinutes > 30d);
            if (!fresh)
            {
                if (session != null)
                {
                    session.Disconnect();
                }

                try
                {
                    file.Delete();
                }

                catch (Exception ex)
                {
                    throw ErrorFactory.o("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { ex.Message });
                }

                if (session != null)
                {
                    session.Connect();
                }
            }

            // A new FileInfo re-reads the disk state, so the touch below sees the file if
            // reconnecting recreated it; the earlier FileInfo would still report its cached state.
            file = new FileInfo(path);
            if (file.Exists)
            {
                // Touching LastAccessTime restarts the 30-minute window, so regular reads keep the
                // file from being recycled.
                file.LastAccessTime = DateTime.Now;
            }
        }

        public void SetCachedValue(ISqlDataSession value)
        {
            cachedValue = value;
        }

        public ISqlDataSession GetCachedValue()
        {
            // Each read runs the freshness check first, so the returned session may have been
            // disconnected and reconnected during this call; with a null cachedValue only the file
            // is handled.
            RefreshFile(cachedValue, filePath);
            return cachedValue;
        }

        private ISqlDataSession cachedValue;
        private string filePath;
    }
}
namespace SqlFunctions
{
    /// <summary>
    /// Holds a value stamped with a Clock.x reading. IsExpired compares the elapsed difference with
    /// seconds * 1000 using &gt;=, so with seconds = 30 the value expires once the difference
    /// reaches 30000.
    /// </summary>
    internal sealed class TimedValue
    {
        public long loadedTicks;
        public object Value;
        public bool IsExpired(int seconds)
        {
            long elapsed = Clock.x() - loadedTicks;
            return elapsed >= seconds * 1000;
        }
    }
}
namespace SqlFunctions
{
    /// <summary>
    /// Manages cached copies of query results as database tables. Every change to the map goes
    /// through Execute, which holds the static syncRoot, so all instances and the expiry timer's
    /// threads serialize on one lock.
    /// </summary>
    internal class QueryCache
    {
        /// <summary>
        /// Entry point for the timer: runs the drop path (action 1) for one table and swallows any
        /// exception, so a failure during background expiry never escapes the timer callback.
        /// </summary>
        public void FlushTableSafely(string tableName)
        {
            try
            {
                Execute(1, tableName);
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When true, the lifetime comes from the manager's GetQueryCacheLimit; otherwise
        /// cacheLimit is used, where -1 means entries never go stale.
        /// </summary>
        private bool useDefaultLimit = true;
        private int cacheLimit = -1;
        /// <summary>
        /// Keyed by lowercased table name, so 'Orders' and 'ORDERS' share one entry.
        /// </summary>
        private TypedHashtable<string, CacheEntry2> tables = new TypedHashtable<string, CacheEntry2>();
        private CacheExpiryTimer expiryTimer = null;
        /// <summary>
        /// Kept from the last call that carried a query, because timer flushes pass only a table
        /// name and still need a manager to get a connection.
        /// </summary>
        private QueryCacheManager lastManager = null;
        private QueryCache()
        {
            // The timer is created here but not started; RegisterTable starts it when a table is
            // added.
            expiryTimer = new CacheExpiryTimer(this);
        }

        public string[] GetTableNames()
        {
            // Copies the keys under the lock, so the timer iterates a snapshot while other threads
            // add or drop tables.
            lock (syncRoot)
            {
                RecordList<string> names = new RecordList<string>();
                IValueSource keys = this.tables.GetKeyList();
                while (keys.YO())
                {
                    names.Add((string)keys.Yi());
                }

                string[] result = names.ToTypedArray(typeof(string));
                return result;
            }
        }

        public CacheEntry2 GetTableEntry(string tableName)
        {
            // Callers such as CheckExpired check the result for null, because the table may have
            // been dropped after the name snapshot was taken.
            return this.tables.GetItem(tableName.ToLower());
        }

        private bool ContainsTable(string tableName)
        {
            return this.tables.ContainsKey(tableName.ToLower());
        }

        /// <summary>
        /// Fills or trims the cache table for the query's SELECT target and reports whether it now
        /// holds rows. Action 3 deletes rows matching the source statement's criteria, action 2
        /// caches the query's own statement, and any other action caches the whole table. A null
        /// access, or a statement without a SELECT, returns false before anything runs.
        /// </summary>
        private bool LoadTable(EvdeFen.Sql.IDataAccess access, int action, DataQueryBase query, int limit)
        {
            if (access == null)
            {
                return false;
            }

            EvdeFen.Sql.SqlParser parser = query.GetParser();
            if (parser.GetSelect() == null)
            {
                return false;
            }

            string tableName = parser.GetSelect().GetTable().GetName();
            string schema = parser.GetSelect().GetTable().GetSchema();
            EvdeFen.Sql.IDataStatement statement = null;
            EvdeFen.Sql.IResultSet result = null;
            int affected = 0;
            try
            {
                if (action == 3)
                {
                    // The DELETE reuses the original statement's table and WHERE criteria, is
                    // rendered to text and reparsed, and runs only when the table already exists;
                    // otherwise the affected count stays 0 and the entry is dropped below.
                    if (TableHelper.TableExists(access, new EvdeFen.Sql.SqlTable(tableName)))
                    {
                        EvdeFen.Sql.SqlStatement source = parser.GetStatement();
                        EvdeFen.Sql.SqlDeleteStatement delete = new EvdeFen.Sql.SqlDeleteStatement((EvdeFen.Sql.Dialect)null);
                        delete.SetTable(source.GetTable());
                        delete.SetCriteria(source.GetCriteria());
                        statement = access.CreateStatement(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(delete)), 1));
                        result = access.ExecuteQuery(statement, query.GetParameters2(), 0);
                        affected = result.GetRowsAffected();
                    }

                    else
                    {
                        affected = 0;
                    }
                }

                else
                {
                    EvdeFen.Sql.SqlParser cacheParser;
                    int selectAll = 0;
                    if (action == 2)
                    {
                        cacheParser = EvdeFen.Sql.SqlParser.Parse("CACHE " + EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(parser.GetStatement()));
                    }

                    else
                    {
                        // Identifiers are bracket-quoted with any ']' doubled, so a table a]b in
                        // schema s becomes [s].[a]]b]; when StringUtil.Xh(schema) is true the
                        // schema prefix is left out.
                        string schemaPart = !StringUtil.Xh(schema) ? "[" + schema.Replace("]", "]]") + "]." : "";
                        cacheParser = EvdeFen.Sql.SqlParser.Parse("CACHE SELECT * FROM " + schemaPart + "[" + tableName.Replace("]", "]]") + "]");
                        // selectAll marks the whole-table form and reaches the executor as
                        // Options.P.
                        selectAll = 1;
                    }

                    // Order matters here: Attach supplies the connection the executor logs
                    // through, and SetFetchSize(1) comes before ResolveTable because the fetch
                    // size is passed to ResolveTableName as the statement kind, where 1 takes the
                    // resolving branch.
                    CacheStatementExecutor executor = new CacheStatementExecutor(false);
                    executor.Attach(query.GetContext());
                    executor.SetParser(cacheParser);
                    executor.SetFetchSize(1);
                    executor.ResolveTable();
                    executor.SetTransactionAccess(access);
                    executor.Options.V = 58;
                    executor.Options.P = selectAll;
                    executor.Options.O = 0;
                    result = executor.ExecuteQuery2(query.GetParameters2());
                    affected = result.GetRowsAffected();
                }
            }

            finally
            {
                // Result and statement are closed on every exit path, and close errors are
                // swallowed so they cannot replace an exception from the load itself.
                if (result != null)
                {
                    try
                    {
                        result.Close();
                    }

                    catch (Exception)
                    {
                    }
                }

                if (statement != null)
                {
                    try
                    {
                        statement.Close();
                    }

                    catch (Exception)
                    {
                    }
                }
            }

            // Zero affected rows, including a DELETE on a missing table, counts as a failed load:
            // the entry is dropped, which also stops the timer when no tables remain. A DELETE
            // that removed rows re-registers the table and resets its age.
            if (affected > 0)
            {
                RegisterTable(tableName, limit);
                return true;
            }

            this.DropTable(access, tableName);
            return false;
        }

        private void RegisterTable(string tableName, int lifetime)
        {
            // Put replaces any existing entry, so re-registering resets the creation time; Start
            // does nothing when the timer is already running.
            this.tables.Put(tableName.ToLower(), new CacheEntry2(lifetime));
            expiryTimer.Start();
        }

        private object Execute(int action, object state)
        {
            // Single locked dispatcher for all cache work. Action 1 drops the table named by
            // state; every other action expects state to be a DataQueryBase and loads or reuses
            // its cache table before running the query.
            lock (syncRoot)
            {
                DataQueryBase query = state as DataQueryBase;
                QueryCacheManager manager = query != null ? query.GetContext().GetSchemaProvider() : this.lastManager;
                this.lastManager = manager;
                if (action == 1)
                {
                    EvdeFen.Sql.IDataAccess cacheAccess = manager.GetConnection(false).W();
                    // On this path state is the table name; the manager comes from the last query
                    // when state is not a query.
                    this.DropTable(cacheAccess, (string)state);
                    return null;
                }

                EvdeFen.Sql.IDataAccess access = manager.GetConnection(true).W();
                return ExecuteCached(access, action, state);
            }
        }

        /// <summary>
        /// Ensures the cache table is ready, then runs the original parsed query against the same
        /// access. A load that yields no rows returns null, and a failing query drops the cache
        /// table and also returns null, so the caller sees null rather than an exception in both
        /// cases.
        /// </summary>
        private object ExecuteCached(EvdeFen.Sql.IDataAccess access, int action, object state)
        {
            DataQueryBase query = (DataQueryBase)state;
            EvdeFen.Sql.SqlParser parser = query.GetParser();
            string tableName = parser.GetSelect().GetTableName();
            if (!EnsureLoaded(access, query, action))
            {
                return null;
            }

            try
            {
                return access.ExecuteQuery(access.CreateStatement(new EvdeFen.Sql.SQLQuery(parser, 1)), query.GetParameters2(), 0);
            }

            catch (Exception)
            {
                this.DropTable(access, tableName);
                return null;
            }
        }

        /// <summary>
        /// Removes one table's entry and its physical table. If the drop throws, every entry is
        /// cleared and the timer stopped, and the named entry is still removed. Whenever the map
        /// ends up empty, even after a call for a name that was never cached, the timer is stopped
        /// too. A null access does nothing and leaves the entry in place.
        /// </summary>
        private void DropTable(EvdeFen.Sql.IDataAccess access, string tableName)
        {
            if (access == null)
            {
                return;
            }

            if (this.tables.ContainsKey(tableName.ToLower()))
            {
                try
                {
                    TableHelper.DropTableIfExists(access, new EvdeFen.Sql.SqlTable(tableName));
                }

                catch (Exception)
                {
                    ClearAll();
                }

                this.tables.Remove(tableName.ToLower());
            }

            if (this.tables.GetCount() <= 0)
            {
                ClearAll();
            }
        }

        /// <summary>
        /// Returns true without reloading only for action 0 on a cached table that is not stale
        /// under the current limit. A stale entry is dropped and reloaded, and every other action
        /// always reloads. For example, with a limit of 60, an entry whose Clock.x difference is
        /// 61000 is stale (61000 &gt; 60000).
        /// </summary>
        private bool EnsureLoaded(EvdeFen.Sql.IDataAccess access, DataQueryBase query, int action)
        {
            EvdeFen.Sql.SqlQueryStatement select = query.GetParser().GetSelect();
            DataConnection connection = query.GetContext();
            QueryCacheManager manager = connection.GetSchemaProvider();
            int limit = useDefaultLimit ? manager.GetQueryCacheLimit() : cacheLimit;
            if (action == 0 && ContainsTable(select.GetTableName()))
            {
                CacheEntry2 entry = this.GetTableEntry(select.GetTableName());
                if (!entry.IsStaleAfter(limit))
                {
                    return true;
                }

                this.DropTable(access, select.GetTableName());
            }

            return LoadTable(access, action, query, limit);
        }

        /// <summary>
        /// Stops polling and forgets all entries; the physical tables are not dropped here, and a
        /// later RegisterTable starts the timer again.
        /// </summary>
        private void ClearAll()
        {
            expiryTimer.Stop();
            this.tables.Clear();
        }

        private static TypedHashtable<string, QueryCache> instances = new TypedHashtable<string, QueryCache>();
        /// <summary>
        /// Static, so the lock is shared by every QueryCache instance and by the timer threads.
        /// </summary>
        private static object syncRoot = new object();
    }
}
namespace SqlFunctions
{
    /// <summary>
    /// Polls its owner's table map on a thread-pool timer and flushes entries whose own lifetime
    /// has passed.
    /// </summary>
    internal sealed class CacheExpiryTimer
    {
        public CacheExpiryTimer(QueryCache owner)
        {
            this.cache = owner;
        }

        public void Start()
        {
            if (timer == null)
            {
                // Due time 0 and period 15000 ms: the first check runs immediately, then every 15
                // seconds. Callbacks run on thread-pool threads and can overlap if one check takes
                // longer than the period.
                timer = new Timer(new TimerCallback(this.OnTimer), null, 0, 15000);
            }
        }

        private void CheckExpired()
        {
            // Works on a name snapshot, so an entry dropped between the snapshot and the lookup
            // comes back null and is skipped. Staleness here uses each entry's registered
            // lifetime, not the limit EnsureLoaded passes.
            string[] tableNames = this.cache.GetTableNames();
            foreach (string tableName in tableNames)
            {
                CacheEntry2 entry = this.cache.GetTableEntry(tableName);
                if (entry != null && entry.IsStale())
                {
                    this.cache.FlushTableSafely(tableName);
                }
            }
        }

        public void Stop()
        {
            // Calls after the first do nothing; nulling the field lets Start create a fresh timer
            // later.
            if (timer != null)
            {
                timer.Dispose();
            }

            timer = null;
        }

        private void OnTimer(object state)
        {
            CheckExpired();
        }

        private QueryCache cache;
        private Timer timer = null;
    }
}
namespace SqlFunctions
{
    /// <summary>
    /// Records its creation reading and a lifetime in seconds. Staleness compares the elapsed
    /// Clock.x difference with seconds * 1000 using a strict &gt;, so at exactly the limit the
    /// entry is still fresh, unlike TimedValue's &gt;=.
    /// </summary>
    internal class CacheEntry2
    {
        public CacheEntry2(int lifetime)
        {
            createdTicks = Clock.x();
            this.lifetimeSeconds = lifetime;
        }

        public bool IsStale()
        {
            // A lifetime of -1 never expires; with a lifetime of 60 the entry goes stale once the
            // difference exceeds 60000.
            if (this.lifetimeSeconds == -1)
            {
                return false;
            }

            long now = Clock.x();
            return now - createdTicks > this.lifetimeSeconds * 1000;
        }

        /// <summary>
        /// Same test with a limit supplied by the caller, letting EnsureLoaded apply the currently
        /// configured limit to entries registered under an older one.
        /// </summary>
        public bool IsStaleAfter(int seconds)
        {
            if (seconds == -1)
            {
                return false;
            }

            long now = Clock.x();
            return now - createdTicks > seconds * 1000;
        }

        private long createdTicks;
        private int lifetimeSeconds;
    }
}
namespace SqlFunctions
{
    /// <summary>
    /// Base for executing one parsed statement on a connection. Subclasses supply ReadResult and
    /// may override OnPrepared, OnExecuting, WrapResult and the rewrite steps.
    /// </summary>
    internal abstract class DataQueryBase
    {
        protected internal DataQueryBase()
        {
            // Mode 0 is the only mode in which ApplyQueryRewrites may add a row limit.
            mode = 0;
            isFirstRun = true;
        }

        protected internal abstract EvdeFen.Sql.IResultSet ReadResult();

        /// <summary>
        /// Records the parameters, clears the cancel flag and optionally logs. It applies rewrites
        /// when no prepared statement exists, then reads and wraps the result. Every failure is
        /// logged and passed to HandleError, then rethrown as a LogException, with other exception
        /// types wrapped under the 'EvdeFenStatement' code.
        /// </summary>
        public virtual EvdeFen.Sql.IResultSet ExecuteQuery2(EvdeFen.Sql.QueryParameterCollection queryParameters)
        {
            log = host.GetLogger();
            parameters = queryParameters;
            cancelRequested = false;
            long start = 0L;
            // At verbosity 2 or more, the query text and parameters are logged and start is taken
            // for timing; otherwise start stays 0 and no timing is logged.
            if (this.sessionOptions.GetVerbosity() >= 2)
            {
                start = Clock.x();
                host.WriteLog(LogMessages.Format("Executing query: [{0}]", new object[] { parser.GetOriginal() }), 2, "EXEC", "Parsed");
                if (parameters != null && parameters.Size() > 0)
                {
                    SqlTextBuilder builder = new SqlTextBuilder();
                    // Builds 'name = value' pairs, with the index standing in for an unnamed
                    // parameter: a parameter named id followed by an unnamed one logs as 'id =
                    // ..., 1 = ...', and null values print as null.
                    for (int index = 0; index < parameters.Size(); index++)
                    {
                        EvdeFen.Sql.QueryParameter parameter = parameters.Get(index);
                        if (index != 0)
                        {
                            builder.Ym(", ");
                        }

                        builder.Ym(parameter.GetName() == null ? index.ToString() : parameter.GetName());
                        builder.Ym(" = ");
                        object value = parameter.GetOriginalValue();
                        if (value == null)
                        {
                            builder.Ym("null");
                        }

                        else if (value is FlexibleDateTime)
                        {
                            builder.Ym(((FlexibleDateTime)value).Format(StringUtil.aqc));
                        }

                        else
                        {
                            builder.Ym(value);
                        }
                    }

                    host.WriteLog(LogMessages.Format("Parameter: {0}", new object[] { builder.ToString() }), 2, "EXEC", "Parsed");
                }
            }

            try
            {
                // A statement built by PrepareStatement means the hooks and rewrites already ran
                // there, so they are skipped here; Reset clears the statement so the next run
                // repeats them.
                if (statement == null)
                {
                    OnPrepared();
                    OnExecuting();
                    ApplyRewrites();
                }

                PrepareExecution();
                EvdeFen.Sql.IResultSet result = this.ReadResult();
                // A null result means the subclass does not handle this statement type, which the
                // error reports through the parser's statement type.
                if (result == null)
                {
                    throw ErrorFactory.o("ExecuteException", "The query cannot be executed: {0} is not supported.", new object[] { parser.GetStatementType() });
                }

                try
                {
                    // If wrapping fails, the raw result is closed before rethrowing, so the
                    // unwrapped result does not stay open.
                    result = this.WrapResult(result);
                }

                catch (Exception)
                {
                    if (result != null)
                    {
                        try
                        {
                            result.Close();
                        }

                        catch (Exception)
                        {
                        }
                    }

                    throw;
                }

                // Results that report paging support skip the timing log here; only non-paged
                // results are logged at this point.
                bool paged = result is EvdeFen.Sql.IPageResult && ((EvdeFen.Sql.IPageResult)result).IsPagingSupport();
                if (!paged && this.sessionOptions.GetVerbosity() >= 2)
                {
                    DataConnectionHelper.LogQueryResult(host, parser, mode, -1L, start);
                }

                return result;
            }

            catch (Exception ex)
            {
                // parser can be null when execution failed before one was set, so the log shows
                // '<NULL>' instead.
                string original = parser == null ? "<NULL>" : parser.GetOriginal();
                host.WriteLog("Query Failed: [" + original + "]. Error: " + ExceptionFormatter.T(ex), 0, "SQL ", "Messag");
                host.HandleError(ex, 0);
                if (ex is LogException)
                {
                    throw;
                }

                throw new LogException("EvdeFenStatement", ExceptionFormatter.T(ex), ex);
            }
        }

        /// <summary>
        /// Builds and prepares a statement only when the connection property AllowPreparedStatement
        /// is true; otherwise it returns the current statement unchanged, which is null unless set
        /// earlier. isPreparing stays true during the rewrites so BindParameters skips binding, and
        /// the finally clears it even when preparation throws.
        /// </summary>
        public virtual EvdeFen.Sql.IDataStatement PrepareStatement()
        {
            isPreparing = true;
            try
            {
                EvdeFen.Sql.IDataAccess access = GetDataAccess();
                if (StringUtil.su(host.GetConnectionProperty("AllowPreparedStatement"), false))
                {
                    OnPrepared();
                    OnExecuting();
                    ApplyRewrites();
                    EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(parser, fetchSize, (string)null, (string)null);
                    statement = access.CreateStatement(query);
                    preparedResult = access.PrepareQuery(statement);
                }

                return statement;
            }

            finally
            {
                isPreparing = false;
            }
        }

        public DataConnection GetContext()
        {
            return context;
        }

        /// <summary>
        /// Must run before execution: host, context and sessionOptions all come from this
        /// connection, and ExecuteQuery2, logging and the rewrites dereference them.
        /// </summary>
        public void Attach(DataConnection connection)
        {
            context = connection;
            host = connection;
            this.sessionOptions = connection.GetSqlOptions();
        }

        public EvdeFen.Sql.SqlParser GetParser()
        {
            return parser;
        }

        public virtual void SetParser(EvdeFen.Sql.SqlParser value)
        {
            parser = value;
        }

        public int GetFetchSize()
        {
            return fetchSize;
        }

        public void SetFetchSize(int value)
        {
            fetchSize = value;
        }

        public int GetMode()
        {
            return mode;
        }

        public void SetMode(int value)
        {
            mode = value;
        }

        public EvdeFen.Sql.QueryParameterCollection GetParameters2()
        {
            return parameters;
        }

        /// <summary>
        /// For parameters of data type 5 or 6 holding a DateTime, replaces the value with its
        /// culture-dependent ToString text, converting UTC values to local time first. The
        /// collection becomes the current parameters even when it is null.
        /// </summary>
        public void FormatDateParameters(EvdeFen.Sql.QueryParameterCollection queryParameters)
        {
            if (queryParameters != null)
            {
                foreach (EvdeFen.Sql.QueryParameter parameter in queryParameters)
                {
                    if ((parameter.GetDataType() == 6 || parameter.GetDataType() == 5) && parameter.GetOriginalValue() is DateTime)
                    {
                        try
                        {
                            DateTime date = (DateTime)parameter.GetOriginalValue();
                            string formatted;
                            if (date.Kind == DateTimeKind.Utc)
                            {
                                formatted = date.ToLocalTime().ToString();
                            }

                            else
                            {
                                formatted = date.ToString();
                            }

                            parameter.SetValue(formatted);
                        }

                        catch (Exception ex)
                        {
                            throw new LogException("Error", ErrorFactory.W("Error parsing date value in parameter [{0]}]", new object[] { parameter.GetName() }), ex);
                        }
                    }
                }
            }

            parameters = queryParameters;
        }

        public void SetAllowCaching(bool value)
        {
            allowCaching = value;
        }

        public void Cancel()
        {
            // The flag is set before asking the data access to cancel, so IsCancelled already
            // reports true while cancellation is in progress; it is volatile so other threads see
            // it.
            cancelRequested = true;
            GetDataAccess().CancelQuery(statement);
        }

        /// <summary>
        /// Closes and forgets the statement so the next ExecuteQuery2 runs the hooks and rewrites
        /// again; properties are cleared as well.
        /// </summary>
        public virtual void Reset()
        {
            if (statement != null)
            {
                statement.Close();
                statement = null;
            }

            properties = null;
        }

        /// <summary>
        /// Resolution depends on parser and fetchSize, so call this after SetParser and
        /// SetFetchSize.
        /// </summary>
        public virtual void ResolveTable()
        {
            tableInfo = this.ResolveTableInfo();
        }

        public virtual int GetMaxRetries()
        {
            return maxRetries;
        }

        public virtual bool UsesNormalization()
        {
            return true;
        }

        public EvdeFen.Sql.SQLQuery GetSqlQuery()
        {
            // Null until a statement has been prepared.
            return statement != null ? statement.GetQuery() : null;
        }

        public void SetText(string value)
        {
            text = value;
        }

        public string GetText()
        {
            return text;
        }

        public bool IsCancelled()
        {
            return cancelRequested;
        }

        public EvdeFen.Sql.IDataAccess GetDataAccess()
        {
            return host.GetMetadataAccess();
        }

        internal EvdeFen.Sql.IDataMetadata GetMetadata()
        {
            // Created on first use and reused afterwards for this query.
            if (metadata == null)
            {
                metadata = new DataMetadataAdapter(host);
            }

            return metadata;
        }

        /// <summary>
        /// Picks the target table by statement shape. No statement gives an empty-named table, and
        /// passthrough returns the statement's table as written. Statement kind 1 or an EXEC
        /// returns it resolved, passing a null table through, while a callable returns it
        /// unresolved. Anything else gets an empty-named table.
        /// </summary>
        public static EvdeFen.Sql.SqlTable ResolveTableName(IDataSession session, EvdeFen.Sql.SqlParser sqlParser, int statementKind)
        {
            if (sqlParser.GetStatement() == null)
            {
                return new EvdeFen.Sql.SqlTable("");
            }

            if (session.GetSqlOptions().GetQueryPassthrough())
            {
                return sqlParser.GetStatement() != null ? sqlParser.GetStatement().GetTable() : new EvdeFen.Sql.SqlTable("");
            }

            if (statementKind == 1 || sqlParser.GetExec() != null)
            {
                EvdeFen.Sql.SqlTable table = sqlParser.GetStatement().GetTable();
                if (table != null)
                {
                    table = table.Resolve();
                }

                return table;
            }

            if (sqlParser.GetCallable() != null)
            {
                return sqlParser.GetStatement().GetTable();
            }

            return new EvdeFen.Sql.SqlTable("");
        }

        /// <summary>
        /// Chooses the builder from the configured Dialect option: null falls back to 'Sqlite', a
        /// Dialect object is used directly, and any other value is cast to string. Any failure,
        /// including that cast on a value that is not a string, is rethrown as a LogException with
        /// an empty code.
        /// </summary>
        protected internal static EvdeFen.Sql.SqlBuilder CreateSqlBuilder()
        {
            try
            {
                object dialect = ProviderSetup.OptionBuilder.GetConfigAsObject(EvdeFen.Sql.DbOptions.Dialect);
                if (dialect == null)
                {
                    return EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");
                }

                if (dialect is EvdeFen.Sql.Dialect)
                {
                    return EvdeFen.Sql.SqlBuilder.CreateBuilder((EvdeFen.Sql.Dialect)dialect);
                }

                return EvdeFen.Sql.SqlBuilder.CreateBuilder((string)dialect);
            }

            catch (Exception ex)
            {
                throw new LogException("", ExceptionFormatter.T(ex), ex);
            }
        }

        /// <summary>
        /// Stamps startTicks and, unless telemetry is disabled in the session options, reports the
        /// host to the provider's reporter when one exists.
        /// </summary>
        protected internal virtual void PrepareExecution()
        {
            startTicks = Clock.x();
            if (!this.sessionOptions.IsTelemetryDisabled())
            {
                TelemetryReporter reporter = ProviderConfig.GetProviderInfo();
                if (reporter != null)
                {
                    reporter.Report(host);
                }
            }
        }

        protected internal virtual EvdeFen.Sql.IResultSet WrapResult(EvdeFen.Sql.IResultSet result)
        {
            return result;
        }

        /// <summary>
        /// Binds parameters before rewriting, and re-resolves tableInfo only when a rewrite reports
        /// a change, since the target table may differ afterwards.
        /// </summary>
        protected internal virtual void ApplyRewrites()
        {
            BindParameters();
            if (this.ApplyQueryRewrites())
            {
                tableInfo = this.ResolveTableInfo();
            }
        }

        protected internal virtual void OnExecuting()
        {
        }

        protected internal virtual void OnPrepared()
        {
        }

        /// <summary>
        /// Returns whether the parse tree changed. Unless passthrough is on or there is no
        /// statement, it applies the date literal modifier, the optional strict-bound rewrite,
        /// optional normalization and formula pre-evaluation, in that order. Normalization works by
        /// rebuilding and reparsing the SQL.
        /// </summary>
        public virtual bool ApplyQueryRewrites()
        {
            bool changed = false;
            if (!this.sessionOptions.GetQueryPassthrough() && parser.GetStatement() != null)
            {
                // The modifier comes from CloneModifier applied to the configured option value; a
                // null there falls back to a new default modifier.
                DateLiteralModifier modifier = DateLiteralModifier.CloneModifier((DateLiteralModifier)host.GetDbOptionValue(EvdeFen.Sql.DbOptions.CustomizedProviderFunctionFilter));
                if (modifier == null)
                {
                    modifier = new DateLiteralModifier();
                }

                modifier.SetOptions(host);
                changed |= modifier.Modify(parser);
                if (host.GetBoolOption(EvdeFen.Sql.DbOptions.CriteriaDateFilter, false))
                {
                    StrictBoundRewriter rewriter = new StrictBoundRewriter(host);
                    changed |= rewriter.Modify(parser);
                }

                if (host.GetBoolOption(EvdeFen.Sql.DbOptions.AllowNormalizeSQL, false))
                {
                    // Normalization swaps in a parse tree built from rebuilt text, so
                    // ReplaceParser rebinds parameters against the new tree's expressions, and the
                    // step always counts as a change.
                    string sql = CreateSqlBuilder().Build(parser.GetStatement());
                    this.ReplaceParser(EvdeFen.Sql.SqlParser.Parse(sql));
                    changed = true;
                }

                if (parser.GetStatement() != null)
                {
                    changed |= this.RunPreEvaluation();
                }
            }

            // MaxRows is read with -1 as the fallback, and any negative value disables the added
            // limit.
            int maxRows = StringUtil.sv(host.GetConnectionProperty("MaxRows"), -1);
            // A row limit is added only to a plain SELECT in mode 0 that is not a stored
            // procedure, outside passthrough, and only when the connection supports limits.
            bool canLimit = mode == 0 && !parser.IsStoredProcedure() && host.IsConnectionPropertySupported("limit") && !this.sessionOptions.GetQueryPassthrough() && parser.GetStatementType() == EvdeFen.Sql.StatementType.SELECT && maxRows >= 0;
            if (canLimit)
            {
                EvdeFen.Sql.SqlQueryStatement select = parser.GetSelect();
                // An existing positive LIMIT is kept. With MaxRows = 100, a query without LIMIT
                // gets LIMIT 100 while LIMIT 10 stays 10; MaxRows = 0 gives LIMIT 0. In all cases
                // the checker must accept the query.
                if (select.GetLimit() <= 0)
                {
                    CacheableQueryChecker checker = new CacheableQueryChecker();
                    checker.Modify(parser);
                    if (checker.IsCacheable())
                    {
                        parser.GetSelect().SetLimitExpr(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, maxRows.ToString()));
                        changed = true;
                    }
                }
            }

            return changed;
        }

        public virtual void Normalize(EvdeFen.Sql.SqlParser target)
        {
            // Uses the connection's NormalizationOptions when UsesNormalization is true, which it
            // is unless a subclass overrides it, and the library defaults otherwise.
            string[] options = this.UsesNormalization() ? (string[])host.GetDbOptionValue(EvdeFen.Sql.DbOptions.NormalizationOptions) : EvdeFen.Sql.NormalizationOption.DEFAULT_NORMALIZATIONS;
            EvdeFen.Sql.NormalizationOption normalization = EvdeFen.Sql.NormalizationOption.BuildNormalizationOption(options);
            EvdeFen.Sql.SqlParser.Normalize(target, host, normalization);
        }

        public void BindParameters()
        {
            // Skipped while PrepareStatement runs and whenever ConnectionModeFlags.HasFlagTwo
            // holds for the current mode.
            if (!isPreparing && !ConnectionModeFlags.HasFlagTwo(mode))
            {
                BindParameterValues(parser, parameters, host.GetSourceDateTimeFormats());
            }
        }

        protected internal EvdeFen.Sql.SqlTable ResolveTableInfo()
        {
            // fetchSize is passed as the statement kind, so a fetch size of 1 takes the resolving
            // branch of ResolveTableName.
            return ResolveTableName(host, parser, fetchSize);
        }

        protected internal virtual TypedHashtable<string, ColumnInfoCollection> GetColumnRules()
        {
            // Computed once tableInfo is set and then kept; a later change of parser does not
            // refresh it.
            if (columnRules == null && tableInfo != null)
            {
                columnRules = host.GetStatementSources(parser.GetStatement());
            }

            return columnRules;
        }

        protected internal void ReplaceParser(EvdeFen.Sql.SqlParser value)
        {
            parser = value;
            // Rebinding is needed because the new parse tree has its own parameter expressions
            // without values.
            BindParameters();
        }

        /// <summary>
        /// Throws when columns.e and IsReadonlyByName both hold for the column name and the
        /// connection property allowreadonlycolumnsinupdate is false; otherwise the column passes.
        /// </summary>
        protected internal static void CheckWritable(DataConnection connection, EvdeFen.Sql.SqlColumn column, ColumnInfoCollection columns)
        {
            bool allowReadOnly = connection.GetBoolProperty("allowreadonlycolumnsinupdate", false);
            bool readOnly = columns.e(column.GetColumnName()) && columns.IsReadonlyByName(column.GetColumnName());
            if (readOnly && !allowReadOnly)
            {
                throw ErrorFactory.o("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[] { column.GetColumnName() });
            }
        }

        /// <summary>
        /// Replaces formulas with values in the parse tree and reports whether anything changed;
        /// any error is rethrown as a LogException with the code preEvaluate.
        /// </summary>
        protected internal bool RunPreEvaluation()
        {
            FormulaToValueModifier modifier = new FormulaToValueModifier(GetContext());
            try
            {
                return modifier.Modify(parser);
            }

            catch (Exception ex)
            {
                throw new LogException("preEvaluate", StringUtil.qD(ex), ex);
            }
        }

        /// <summary>
        /// Sets up catalog and schema name checks for the current statement. It does nothing for a
        /// real database, an empty filter list, or a missing statement. It also does nothing when
        /// multiple catalogs and multiple schemas are both supported. When only one kind is
        /// supported, the check for that kind is turned off, so only the other must match the
        /// session's own name.
        /// </summary>
        protected internal void LoadCatalogFilters()
        {
            string[] filters = host.GetStringArrayOption(NameVerificationOption, new string[] { "catalog", "schema" });
            if (this.sessionOptions.IsRealDb() || filters.Length <= 0)
            {
                return;
            }

            bool multipleCatalogs = host.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false);
            bool multipleSchemas = host.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false);
            if (parser == null || parser.GetStatement() == null)
            {
                return;
            }

            if (multipleCatalogs && multipleSchemas)
            {
                return;
            }

            DataQueryBase.NameVerifier verifier = new DataQueryBase.NameVerifier(host);
            if (multipleCatalogs)
            {
                verifier.SetAllowCatalog(false);
            }

            if (multipleSchemas)
            {
                verifier.SetAllowSchema(false);
            }

            new StatementAnalyzer(host, (EvdeFen.Sql.SqlStatement)null).AnalyzeStatement(parser.GetStatement(), verifier);
        }

        /// <summary>
        /// Copies values into the statement's parameter expressions. Callables and EXEC bind by
        /// position, counting only parameter expressions: for CALL p(?, 5, ?) with two values, the
        /// first ? gets value 0 and the second gets value 1. Other statements bind by name. A
        /// missing value throws unless AllowUserVariables is true, in which case the expression is
        /// left unbound.
        /// </summary>
        protected internal void BindParameterValues(EvdeFen.Sql.SqlParser sqlParser, EvdeFen.Sql.QueryParameterCollection values, EvdeFen.Sql.SourceDataTimeFormats formats)
        {
            if (sqlParser == null || sqlParser.GetStatement() == null)
            {
                return;
            }

            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> parameterList = sqlParser.GetStatement().GetParameterList();
            if (parameterList == null)
            {
                return;
            }

            bool byName = sqlParser.GetCallable() == null && sqlParser.GetExec() == null;
            if (!byName)
            {
                int position = 0;
                foreach (EvdeFen.Sql.SqlValueExpression expression in parameterList)
                {
                    if (!expression.IsParameter())
                    {
                        continue;
                    }

                    EvdeFen.Sql.QueryParameter parameter = this.GetParameterAt(values, position);
                    if (parameter == null)
                    {
                        if (!host.GetBoolProperty("AllowUserVariables", false))
                        {
                            throw new LogException("EvdeFenStatement", ErrorFactory.W("Unable to bind the parameter: {0}.", new object[] { expression.GetParameterName() }));
                        }
                    }

                    else
                    {
                        expression.UpdateValue(new EvdeFen.Sql.SqlValue(parameter.GetDataType(), parameter.GetOriginalValue(), formats));
                    }

                    // Advances even when no value was found, so an unbound parameter does not
                    // shift later ones onto the wrong values.
                    position++;
                }
            }

            else
            {
                foreach (EvdeFen.Sql.SqlValueExpression expression in parameterList)
                {
                    if (!expression.IsParameter())
                    {
                        continue;
                    }

                    EvdeFen.Sql.QueryParameter parameter = FindParameterByName(values, expression.GetParameterName());
                    if (parameter == null)
                    {
                        if (!host.GetBoolProperty("AllowUserVariables", false))
                        {
                            throw new LogException("EvdeFenStatement", ErrorFactory.W("Unable to bind the parameter: {0}.", new object[] { expression.GetParameterName() }));
                        }
                    }

                    else
                    {
                        expression.UpdateValue(new EvdeFen.Sql.SqlValue(parameter.GetDataType(), parameter.GetOriginalValue(), formats));
                    }
                }
            }
        }

        /// <summary>
        /// Null for a missing collection or an index past the end, which BindParameterValues treats
        /// as an unbound parameter.
        /// </summary>
        private EvdeFen.Sql.QueryParameter GetParameterAt(EvdeFen.Sql.QueryParameterCollection values, int index)
        {
            if (values == null || index >= values.Size())
            {
                return null;
            }

            return values.Get(index);
        }

        private EvdeFen.Sql.QueryParameter FindParameterByName(EvdeFen.Sql.QueryParameterCollection values, string name)
        {
            if (values == null)
            {
                return null;
            }

            for (int index = 0; index < values.Size(); index++)
            {
                EvdeFen.Sql.QueryParameter parameter = values.Get(index);
                if (parameter == null)
                {
                    continue;
                }

                int nameStart = name.StartsWith("@") ? 1 : 0;
                string candidate = parameter.GetName();
                int candidateStart = candidate.StartsWith("@") ? 1 : 0;
                if (StringUtil.Y(name, nameStart, candidate, candidateStart))
                {
                    return parameter;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks each source table's explicit catalog and schema against the session's own names;
        /// a table with no catalog or schema passes that check. The schema check also accepts
        /// 'UserViews'. The session names are fetched on first use and reused.
        /// </summary>
        internal sealed class NameVerifier : ITableJoiner
        {
            public NameVerifier(IDataSession owner)
            {
                this.session = owner;
                verifyCatalog = true;
                this.verifySchema = true;
            }

            public void SetAllowCatalog(bool value)
            {
                verifyCatalog = value;
            }

            public void SetAllowSchema(bool value)
            {
                this.verifySchema = value;
            }

            public void Verify(ColumnMetaReader reader, EvdeFen.Sql.SqlTable table)
            {
                if (!table.IsSourceTable())
                {
                    return;
                }

                if (verifyCatalog)
                {
                    if (table.GetCatalog() != null && !NamesEqual(GetCatalogName(), table.GetCatalog()))
                    {
                        throw ErrorFactory.o("Verification", ErrorFactory.W("The catalog name '{0}' is invalid.", new object[] { table.GetCatalog() }), new object[0]);
                    }
                }

                if (this.verifySchema)
                {
                    if (table.GetSchema() != null && !NamesEqual(GetSchemaName(), table.GetSchema()) && !NamesEqual("UserViews", table.GetSchema()))
                    {
                        throw ErrorFactory.o("Verification", ErrorFactory.W("The schema name '{0}' is invalid.", new object[] { table.GetSchema() }), new object[0]);
                    }
                }
            }

            /// <summary>
            /// Two nulls match and a single null does not; otherwise exact Equals is used when
            /// caseSensitive is set, and StringUtil.sx when it is not.
            /// </summary>
            private bool NamesEqual(string left, string right)
            {
                if (left == null || right == null)
                {
                    return left == null && right == null;
                }

                if (caseSensitive)
                {
                    return left.Equals(right);
                }

                return StringUtil.sx(left, right);
            }

            private string GetCatalogName()
            {
                if (catalogName == null)
                {
                    catalogName = this.session.GetCatalogName();
                }

                return catalogName;
            }

            private string GetSchemaName()
            {
                if (schemaName == null)
                {
                    schemaName = this.session.GetSchemaName();
                }

                return schemaName;
            }

            private IDataSession session;
            private bool verifyCatalog;
            private bool verifySchema;
            private bool caseSensitive;
            private string catalogName;
            private string schemaName;
        }

        private static readonly EvdeFen.Sql.DbOptions NameVerificationOption = (EvdeFen.Sql.DbOptions)145;

        /// <summary>
        /// Starts as an empty collection and is replaced by ExecuteQuery2 or FormatDateParameters.
        /// </summary>
        protected internal EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
        /// <summary>
        /// Set by PrepareStatement; a non-null value tells ExecuteQuery2 the hooks and rewrites
        /// already ran.
        /// </summary>
        protected internal EvdeFen.Sql.IDataStatement statement;
        protected internal EvdeFen.Sql.PreparedResult preparedResult;
        protected internal EvdeFen.Sql.ILogger log;
        protected internal int maxRetries = 6;
        protected internal int mode;
        protected internal EvdeFen.Sql.SqlParser parser;
        protected internal int fetchSize;
        protected internal bool usesCache;
        protected internal bool allowCaching = true;
        protected internal EvdeFen.Sql.SqlTable tableInfo;
        protected internal TypedHashtable<string, ColumnInfoCollection> columnRules;
        protected internal bool isFirstRun;
        protected internal bool isPreparing;
        protected internal DataConnection context;
        protected internal ConnectionOptionsCache sessionOptions;
        protected internal IDataSession host;
        private TypedHashtable<string, object> properties;
        private string text;
        private EvdeFen.Sql.IDataMetadata metadata;
        /// <summary>
        /// Volatile because Cancel may run on a different thread from the executing query.
        /// </summary>
        internal volatile bool cancelRequested;
        /// <summary>
        /// Set by PrepareExecution at the start of each execution.
        /// </summary>
        public long startTicks;
    }
}
