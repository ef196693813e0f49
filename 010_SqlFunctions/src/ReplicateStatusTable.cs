/*
 * Records replication status per statement in a status table. Open decides whether to reuse the
 * caller's session, open a separately configured provider, or fall back to a local SQLite file.
 * LoadReplicateStatuses and Upsert each get a data access through GetConnection and call
 * EnsureStatusTable first. They then run parameterised statements built from SqlStatement objects,
 * and release results, the open statement and the connection in finally blocks. A row is
 * identified either by an _id value or by a ReplicateId key, depending on the configured
 * identifier column, and the static helpers near the end derive both values from the statement
 * text, its cache options and the connection keys.
 */
using EvdeFen.Sql;
using System;
using System.Data;
using System.IO;
using System.Linq;

namespace SqlFunctions {
    /// <summary>
    /// Tracks replication status rows in the EVDEFEN_SYNC_STATUS table. Rows are loaded into
    /// memory and then walked with MoveNext and the Current accessors. Every read and write of the
    /// table takes the shared static lock.
    /// </summary>
    internal sealed class ReplicateStatusTable {
        /// <summary>
        /// When set, this session access is used for every status query and CloseConnection leaves
        /// it connected. When null, GetConnection opens a new connection from providerName and
        /// connectionString on each call.
        /// </summary>
        private IDataAccess sharedDataAccess;

        /// <summary>
        /// Read only when sharedDataAccess is null; Open sets it to the configured status or cache
        /// provider, or to the embedded SQLite provider.
        /// </summary>
        private string providerName;

        /// <summary>
        /// Paired with providerName and passed to DataAccessFactory as the "connectionstring"
        /// property.
        /// </summary>
        private string connectionString;

        /// <summary>
        /// The owning connection; it supplies the logger for every failure message and is handed to
        /// DataAccessFactory when a separate connection is opened.
        /// </summary>
        private IDataConnection connection;

        /// <summary>
        /// Null until the first LoadReplicateStatuses call, which replaces it with a new list on
        /// every call, so MoveNext returns false before any load.
        /// </summary>
        private RecordList<ReplicateStatusRow> rows;

        /// <summary>
        /// Index into rows of the current row; -1 means before the first row, and each load resets
        /// it.
        /// </summary>
        private int position;

        /// <summary>
        /// Key string built from the configured key properties; it is written to the Source column,
        /// filters loads that have no statement, and is hashed into the _id value.
        /// </summary>
        private string source;

        /// <summary>
        /// Stays null when Open has no session; a null destination is treated as empty text in
        /// HashKey and adds no filter in QueryBySourceAndDestination.
        /// </summary>
        private string destination;

        /// <summary>
        /// Catalog and schema come from the cache settings, so the status table lives beside the
        /// cached data.
        /// </summary>
        private SqlTable statusTable;

        /// <summary>
        /// Cached column list of the status table. Null or empty means the table has not been seen
        /// yet, so EnsureStatusTable asks the database again on the next call.
        /// </summary>
        private ColumnInfoCollection statusColumns = null;

        /// <summary>
        /// The statement behind the results last returned by a query helper. The caller closes it
        /// with CloseOpenStatement once those results are closed.
        /// </summary>
        private IDataStatement openStatement;

        /// <summary>
        /// Name of the identifier column, compared case-insensitively against "_id" and
        /// "ReplicateId". Open overwrites the "_id" default with options.StatusIdentifier.
        /// </summary>
        private string idColumn = "_id";

        /// <summary>
        /// Private, so Open is the only way to get an instance; position starts at -1 so the first
        /// MoveNext moves to row 0.
        /// </summary>
        private ReplicateStatusTable() {
            this.position = -1;
        }

        /// <summary>
        /// Builds a table bound to the given connection. It chooses where status rows are stored
        /// and computes the source and destination keys once, so every later load and upsert uses
        /// the same values.
        /// </summary>
        public static ReplicateStatusTable Open(DataConnection dataConnection, ReplicationOptions options) {
            ReplicateStatusTable table = new ReplicateStatusTable();
            table.connection = dataConnection;
            ISqlDataSession session = dataConnection.GetQueryBuilder(false);
            // No dedicated status provider or connection is configured, so the status table goes
            // into the session's own store when permissions allow, and otherwise into a local
            // SQLite file.
            if (StringUtil.IsNullOrEmpty(options.CacheStatusProvider) && StringUtil.IsNullOrEmpty(options.CacheStatusConnection)) {
                // CanWriteStatusTable needs INSERT, UPDATE, DELETE and CREATE to be allowed (or no
                // filter at all) before the session is reused.
                if (ReplicateStatusTable.CanWriteStatusTable(session)) {
                    table.sharedDataAccess = session;
                } else {
                    // Fallback: an embedded SQLite database file under the schema provider's data
                    // directory.
                    table.providerName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
                    table.connectionString = ReplicateStatusTable.BuildDefaultConnectionString(dataConnection);
                }
            } else if (StringUtil.EqualsIgnoreCase(options.CacheStatusProvider, options.CacheProvider) && StringUtil.EqualsIgnoreCase(options.CacheStatusConnection, options.CacheConnection)) {
                // The status settings equal the cache settings (case-insensitive). A separate
                // connection with those settings is opened only when isEnabled is true; otherwise
                // the session itself is reused.
                if (session.GetTable3().isEnabled) {
                    table.providerName = options.CacheStatusProvider;
                    table.connectionString = options.CacheStatusConnection;
                } else {
                    table.sharedDataAccess = session;
                }
            } else {
                // Mixed configuration: each empty status setting falls back to its cache
                // counterpart. For example, a status connection with no status provider uses
                // CacheProvider with CacheStatusConnection.
                if (StringUtil.IsNullOrEmpty(options.CacheStatusProvider)) {
                    table.providerName = options.CacheProvider;
                } else {
                    table.providerName = options.CacheStatusProvider;
                }
                if (StringUtil.IsNullOrEmpty(options.CacheStatusConnection)) {
                    table.connectionString = options.CacheConnection;
                } else {
                    table.connectionString = options.CacheStatusConnection;
                }
            }

            // The status table sits in the cache catalog and schema, whichever store was chosen
            // above.
            string catalog = dataConnection.GetCacheCatalog();
            string schema = dataConnection.GetCacheSchema();
            // Source is built from connection properties named in the provider configuration;
            // destination comes from GetConnectionKey.
            table.source = ReplicateStatusTable.BuildConnectionKeyProperties(dataConnection);
            if (session != null) {
                table.destination = ReplicateStatusTable.GetConnectionKey(dataConnection);
            }

            table.statusTable = new SqlTable(catalog, schema, "EVDEFEN_SYNC_STATUS");
            // From here on, idColumn decides which column QueryById filters on and which value
            // Upsert looks up.
            table.idColumn = options.StatusIdentifier;
            return table;
        }

        /// <summary>
        /// Reads matching status rows into memory. With a statement, it looks up the single
        /// identifier derived from it; with null, it takes every row for this instance's source and
        /// destination. Failures are logged and swallowed, so the caller only sees fewer rows.
        /// </summary>
        public void LoadReplicateStatuses(SqlReplicateStatement statement) {
            lock (ReplicateStatusTable.syncRoot) {
                // The list and cursor are reset before any database work, so an early return or a
                // failure still leaves an empty list rather than stale rows.
                this.rows = new RecordList<ReplicateStatusRow>();
                this.position = -1;
                IResultSet results = null;
                IDataAccess dataAccess = null;
                try {
                    dataAccess = this.GetConnection();
                    // create is false here, so a missing table is not created; the method returns
                    // with no rows, and the finally block still closes the connection.
                    bool exists = this.EnsureStatusTable(dataAccess, false);
                    if (!exists) {
                        return;
                    }
                    string replicateId = null;
                    string key = null;
                    if (statement != null) {
                        key = ReplicateStatusTable.ComputeKeyFromStatement(statement);
                        replicateId = ReplicateStatusTable.ComputeReplicateId(statement, key, this.source, this.destination);
                        // With "ReplicateId" as identifier the lookup uses the statement key;
                        // otherwise it uses the computed _id value. Upsert makes the same choice,
                        // so both address the same row.
                        if (StringUtil.EqualsIgnoreCase(this.idColumn, "ReplicateId")) {
                            results = this.QueryById(dataAccess, key);
                        } else {
                            results = this.QueryById(dataAccess, replicateId);
                        }
                    } else {
                        // No statement: both non-empty keys become equality filters; if both are
                        // empty, the whole table is read.
                        results = this.QueryBySourceAndDestination(dataAccess, this.source, this.destination);
                    }

                    // Ordinals are looked up by name in the actual result metadata, so a table
                    // that lacks some of these columns still loads.
                    ColumnInfoCollection columns = new ColumnInfoCollection(results.GetMetadata());
                    // FindOrdinal gives -1 for a missing column; each field below is read only
                    // when its index is above -1.
                    int replicateIdIndex = columns.FindOrdinal("ReplicateId", null);
                    int sourceIndex = columns.FindOrdinal("Source", null);
                    int destinationIndex = columns.FindOrdinal("Destination", null);
                    int queryIndex = columns.FindOrdinal("Query", null);
                    int lastModTimeIndex = columns.FindOrdinal("LastModTime", null);
                    int lastRunTimeIndex = columns.FindOrdinal("LastRunTime", null);
                    int infoIndex = columns.FindOrdinal("Info", null);
                    int statusIndex = columns.FindOrdinal("Status", null);
                    int affectedRowsIndex = columns.FindOrdinal("AffectedRows", null);
                    int otherIndex = columns.FindOrdinal("Other", null);
                    while (results.Next()) {
                        ReplicateStatusRow row = new ReplicateStatusRow();
                        // Database nulls for the two times and AffectedRows are skipped, which
                        // leaves them null and 0 in the row.
                        if (lastModTimeIndex > -1) {
                            object value = results.GetValue(lastModTimeIndex, 6);
                            if (value != null) {
                                row.LastModTime = (FlexibleDateTime) value;
                            }
                        }
                        if (lastRunTimeIndex > -1) {
                            object value = results.GetValue(lastRunTimeIndex, 6);
                            if (value != null) {
                                row.LastRunTime = (FlexibleDateTime) value;
                            }
                        }
                        if (affectedRowsIndex > -1) {
                            object value = results.GetValue(affectedRowsIndex, 11);
                            if (value != null) {
                                row.AffectedRows = (int) value;
                            }
                        }
                        if (infoIndex > -1) {
                            row.Info = (string) results.GetValue(infoIndex, 16);
                        }
                        if (statusIndex > -1) {
                            row.Status = (string) results.GetValue(statusIndex, 16);
                        }
                        if (replicateIdIndex > -1) {
                            row.ReplicateId = (string) results.GetValue(replicateIdIndex, 16);
                        }
                        if (queryIndex > -1) {
                            row.Query = (string) results.GetValue(queryIndex, 16);
                        }
                        if (sourceIndex > -1) {
                            row.Source = (string) results.GetValue(sourceIndex, 16);
                        }
                        if (destinationIndex > -1) {
                            row.Destination = (string) results.GetValue(destinationIndex, 16);
                        }
                        if (otherIndex > -1) {
                            row.Other = (string) results.GetValue(otherIndex, 16);
                        }

                        // Rows appended before any failure stay in the list, because the catch
                        // below does not clear it.
                        this.rows.Add(row);
                    }
                } catch (Exception ex) {
                    {
                        // Logged rather than rethrown, so a status read failure never fails the
                        // caller; the message includes the SQLite-dialect text of the statement
                        // (null when statement is null).
                        if (this.connection != null && this.connection.GetLogger() != null) {
                            this.connection.GetLogger().Log(2, "", "[ |Q-Id]\t[{2}|{3}] Loading Sync status DataContext for '{0}' query has failed. Error:{1}", new[] {
                                ReplicateStatusTable.BuildQueryText(statement),
                                StringUtil.GetMessage(ex),
                                "SQL ",
                                "Transc"
                            }, "SQL ", "Transc");
                        }
                    }
                } finally {
                    {
                        // Cleanup runs in this order: results, then the statement left in
                        // openStatement by the query helper, then the connection. A failing
                        // results.Close is ignored so that the later steps still run.
                        if (results != null) {
                            try {
                                results.Close();
                            } catch (Exception) {
                            }
                        }
                        this.CloseOpenStatement();
                        this.CloseConnection(dataAccess);
                    }
                }
            }
        }

        /// <summary>
        /// Advances the cursor while another loaded row exists; returns false before any load or
        /// after the last row, and then leaves position unchanged.
        /// </summary>
        public bool MoveNext() {
            if (this.rows == null) {
                return false;
            }
            if (this.position + 1 < this.rows.CountItems()) {
                this.position++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// This and the other Current accessors read the row at position, so call them only after
        /// MoveNext has returned true.
        /// </summary>
        public FlexibleDateTime CurrentLastModTime() {
            FlexibleDateTime value = this.rows.GetAt(this.position).LastModTime;
            return value;
        }

        public FlexibleDateTime CurrentLastRunTime() {
            FlexibleDateTime value = this.rows.GetAt(this.position).LastRunTime;
            return value;
        }

        public string CurrentStatus() {
            string value = this.rows.GetAt(this.position).Status;
            return value;
        }

        public string CurrentInfo() {
            string value = this.rows.GetAt(this.position).Info;
            return value;
        }

        /// <summary>
        /// Gives 0 when the column was missing or null in the database.
        /// </summary>
        public int CurrentAffectedRows() {
            int value = this.rows.GetAt(this.position).AffectedRows;
            return value;
        }

        public string CurrentQuery() {
            string value = this.rows.GetAt(this.position).Query;
            return value;
        }

        public string CurrentSource() {
            string value = this.rows.GetAt(this.position).Source;
            return value;
        }

        public string CurrentDestination() {
            string value = this.rows.GetAt(this.position).Destination;
            return value;
        }

        public string CurrentOther() {
            string value = this.rows.GetAt(this.position).Other;
            return value;
        }

        public string CurrentReplicateId() {
            string value = this.rows.GetAt(this.position).ReplicateId;
            return value;
        }

        /// <summary>
        /// Writes one status row for the statement: an UPDATE when a row with the lookup identifier
        /// exists, otherwise an INSERT. Unlike loading, failures are logged and rethrown, and the
        /// connection is still closed.
        /// </summary>
        public void Upsert(SqlReplicateStatement statement, FlexibleDateTime lastModTime, FlexibleDateTime lastRunTime, string status, string info, int affectedRows, string other) {
            lock (ReplicateStatusTable.syncRoot) {
                IDataAccess dataAccess = null;
                try {
                    dataAccess = this.GetConnection();
                    // create is true, so a missing table is created here with the SQLite-style DDL
                    // in EnsureStatusTable.
                    this.EnsureStatusTable(dataAccess, true);
                    SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
                    QueryParameterCollection parameters = new QueryParameterCollection();
                    SqlStatement sqlStatement = null;
                    SqlConditionNode criteria = null;
                    // A copy with its cache options cleared, so the Query column stores the
                    // statement text without options, built the same way ComputeKeyFromStatement
                    // builds the text it hashes.
                    SqlReplicateStatement queryStatement = (SqlReplicateStatement) statement.Clone();
                    queryStatement.SetOptions(new SqlCollection<SqlCacheOption>());
                    string replicateId = null;
                    string key = null;
                    // Key and id come from the original statement, so ReplicateId and _id options
                    // on it still take effect.
                    if (statement != null) {
                        key = ReplicateStatusTable.ComputeKeyFromStatement(statement);
                        replicateId = ReplicateStatusTable.ComputeReplicateId(statement, key, this.source, this.destination);
                    }

                    // Same choice as in LoadReplicateStatuses: the statement key when the
                    // identifier column is "ReplicateId", else the computed _id value.
                    string lookupId = StringUtil.EqualsIgnoreCase(this.idColumn, "ReplicateId") ? key : replicateId;
                    // RowExists returns false on any query error, so a failed lookup leads to an
                    // INSERT.
                    if (this.RowExists(dataAccess, lookupId)) {
                        sqlStatement = new SqlUpdateStatement((Dialect) null);
                        sqlStatement.SetTable(this.statusTable);
                        // LastModTime is only set when supplied, so an update with null keeps the
                        // stored value; every other column is always overwritten.
                        if (lastModTime != null) {
                            ReplicateStatusTable.AddColumnParameter(columns, parameters, "LastModTime", 6, lastModTime);
                        }
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "LastRunTime", 6, lastRunTime);
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "Status", 16, status);
                        // Info is cut to 4000 characters to match the VARCHAR(4000) column in the
                        // table definition.
                        if (info.Length > 4000) {
                            info = StringUtil2.Substring(info, 0, 4000);
                        }
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "Info", 16, info);
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "AffectedRows", 11, affectedRows);
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "Other", 16, other);
                        // Statements longer than 4000 characters are stored as "MD5:" plus their
                        // hash, so the text fits the Query column.
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "Query", 16, ReplicateStatusTable.HashLongQuery(ReplicateStatusTable.BuildQueryText(queryStatement)));
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "Source", 16, this.source);
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "Destination", 16, this.destination);
                        // The WHERE uses the identifier column and the SET writes the other one.
                        // Example: with "ReplicateId", the row where ReplicateId = key gets _id =
                        // replicateId.
                        if (StringUtil.EqualsIgnoreCase(this.idColumn, "ReplicateId")) {
                            ReplicateStatusTable.AddColumnParameter(columns, parameters, "_id", 16, replicateId);
                            criteria = ReplicateStatusTable.AddCriteria(criteria, parameters, "ReplicateId", 16, lookupId);
                        } else {
                            ReplicateStatusTable.AddColumnParameter(columns, parameters, "ReplicateId", 16, key);
                            criteria = ReplicateStatusTable.AddCriteria(criteria, parameters, "_id", 16, lookupId);
                        }
                    } else {
                        // An insert writes both identifiers, so a row can later be found whichever
                        // identifier column is configured.
                        sqlStatement = new SqlInsertStatement((Dialect) null);
                        sqlStatement.SetTable(this.statusTable);
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "_id", 16, replicateId);
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "ReplicateId", 16, key);
                        if (lastModTime != null) {
                            ReplicateStatusTable.AddColumnParameter(columns, parameters, "LastModTime", 6, lastModTime);
                        }
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "LastRunTime", 6, lastRunTime);
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "Status", 16, status);
                        if (info.Length > 4000) {
                            info = StringUtil2.Substring(info, 0, 4000);
                        }
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "Info", 16, info);
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "Source", 16, this.source);
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "Destination", 16, this.destination);
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "Query", 16, ReplicateStatusTable.HashLongQuery(ReplicateStatusTable.BuildQueryText(queryStatement)));
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "AffectedRows", 11, affectedRows);
                        ReplicateStatusTable.AddColumnParameter(columns, parameters, "Other", 16, other);
                    }

                    // Parameter names come from the running count. For an update with
                    // "ReplicateId" and a non-null lastModTime, the ten columns get p_0 to p_9 and
                    // the criteria gets cp_10, so the names never clash.
                    sqlStatement.SetColumns(columns);
                    sqlStatement.SetCriteria(criteria);
                    SqlBuilder builder = SqlBuilder.CreateBuilder();
                    builder.SetStatement(sqlStatement);
                    IDataStatement dataStatement = null;
                    IResultSet results = null;
                    try {
                        // The built SQL text is parsed again and run through ExecuteQuery. Any
                        // results are closed before the statement, even on failure.
                        dataStatement = dataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(builder.Build()), 1));
                        results = dataAccess.ExecuteQuery(dataStatement, parameters, 0);
                    } finally {
                        if (results != null) {
                            results.Close();
                        }
                        if (dataStatement != null) {
                            dataStatement.Close();
                        }
                    }
                } catch (Exception ex) {
                    {
                        if (this.connection != null && this.connection.GetLogger() != null) {
                            this.connection.GetLogger().Log(2, "", "[ |Q-Id]\t[{2}|{3}] Upserting Sync status DataContext for '{0}' query has failed. Error:{1}", new[] {
                                ReplicateStatusTable.BuildQueryText(statement),
                                StringUtil.GetMessage(ex),
                                "SQL ",
                                "Transc"
                            }, "SQL ", "Transc");
                        }
                        // Rethrown after logging, so the caller sees the failure; the finally
                        // block still closes the connection.
                        throw;
                    }
                } finally {
                    // A shared session access stays open; only a connection opened by
                    // GetConnection is disconnected.
                    this.CloseConnection(dataAccess);
                }
            }
        }

        /// <summary>
        /// Returns the shared session access, or a newly connected access built from providerName
        /// and connectionString. Each call to it must be paired with CloseConnection.
        /// </summary>
        public IDataAccess GetConnection() {
            IDataAccess dataAccess;
            if (this.sharedDataAccess == null) {
                ColumnCollection properties = new ColumnCollection();
                properties.Set("providername", this.providerName);
                properties.Set("connectionstring", this.connectionString);
                dataAccess = new DataAccessFactory(this.connection).CreateDataAccess(this.providerName, properties);
                dataAccess.Connect();
            } else {
                dataAccess = this.sharedDataAccess;
            }

            return dataAccess;
        }

        /// <summary>
        /// Disconnects only an access that is not the shared one; the check compares references.
        /// Disconnect errors are logged and swallowed so cleanup never throws.
        /// </summary>
        public void CloseConnection(IDataAccess dataAccess) {
            if ((object) this.sharedDataAccess != (object) dataAccess) {
                try {
                    if (dataAccess != null) {
                        dataAccess.Disconnect();
                    }
                } catch (Exception ex) {
                    {
                        if (this.connection != null && this.connection.GetLogger() != null) {
                            this.connection.GetLogger().Log(2, "", "[ |Q-Id]\t[{1}|{2}] Closing Sync status DataContext has failed. Error: {0}", new[] {
                                StringUtil.GetMessage(ex),
                                "SQL ",
                                "Transc"
                            }, "SQL ", "Transc");
                        }
                    }
                }
            }
        }

        public string GetSource() {
            string value = this.source;
            return value;
        }

        public string GetDestination() {
            string value = this.destination;
            return value;
        }

        /// <summary>
        /// Returns whether the status table exists, and creates it when create is true and it is
        /// missing. Once a non-empty column list is cached, it returns true with no database call.
        /// </summary>
        private bool EnsureStatusTable(IDataAccess dataAccess, bool create) {
            bool exists;
            if (this.statusColumns == null || this.statusColumns.Count() == 0) {
                try {
                    // The column metadata lookup doubles as an existence test: no columns means no
                    // table.
                    ColumnInfo[] columns = dataAccess.GetColumns(this.statusTable.GetCatalog(), this.statusTable.GetSchema(), this.statusTable.GetName());
                    this.statusColumns = new ColumnInfoCollection(columns);
                    exists = this.statusColumns.Count() > 0;
                } catch (Exception ex) {
                    {
                        // A failed lookup counts as "missing", so a load returns no rows, while an
                        // upsert goes on to try creating the table.
                        exists = false;
                        if (this.connection != null && this.connection.GetLogger() != null) {
                            this.connection.GetLogger().Log(2, "", "[ |Q-Id]\t[{1}|{2}]Reading from EVDEFEN_STATUS_TABLE failed. Error:{0}", new[] {
                                StringUtil.GetMessage(ex),
                                "SQL ",
                                "Transc"
                            }, "SQL ", "Transc");
                        }
                    }
                }

                if (create && !exists) {
                    // The table name is rendered by a SQLite builder whatever the target provider
                    // is, and the column list is fixed DDL.
                    SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
                    string createSql = "CREATE TABLE " + builder.BuildTable(this.statusTable) + " ([_id] VARCHAR(255), [ReplicateId] VARCHAR(255), [Source] VARCHAR(4000), [Destination] VARCHAR(4000), [Query] VARCHAR(4000), [LastModTime] TIMESTAMP,[LastRunTime] TIMESTAMP, [Status] VARCHAR(1), [Info] VARCHAR(4000), [AffectedRows] INTEGER,[Other] VARCHAR(4000))";
                    IDataStatement dataStatement = null;
                    IResultSet results = null;
                    try {
                        dataStatement = dataAccess.CreateStatement(new SQLQuery(SqlParser.Parse(createSql), 1));
                        results = dataAccess.ExecuteQuery(dataStatement, null, 0);
                        // The cache is filled by hand to mirror the DDL, so later calls skip the
                        // metadata lookup.
                        this.statusColumns = new ColumnInfoCollection();
                        this.statusColumns.AddColumn(new ColumnInfo("_id", 16, 255));
                        this.statusColumns.AddColumn(new ColumnInfo("ReplicateId", 16, 255));
                        this.statusColumns.AddColumn(new ColumnInfo("Source", 16, 4000));
                        this.statusColumns.AddColumn(new ColumnInfo("Destination", 16, 4000));
                        this.statusColumns.AddColumn(new ColumnInfo("Query", 16, 4000));
                        this.statusColumns.AddColumn(new ColumnInfo("LastModTime", 6, 19));
                        this.statusColumns.AddColumn(new ColumnInfo("LastRunTime", 6, 19));
                        this.statusColumns.AddColumn(new ColumnInfo("Status", 16, 1));
                        this.statusColumns.AddColumn(new ColumnInfo("Info", 16, 4000));
                        this.statusColumns.AddColumn(new ColumnInfo("AffectedRows", 11, 10));
                        this.statusColumns.AddColumn(new ColumnInfo("Other", 16, 4000));
                        exists = true;
                    } catch (Exception ex) {
                        {
                            if (this.connection != null && this.connection.GetLogger() != null) {
                                this.connection.GetLogger().Log(2, "", "[ |Q-Id]\t[{1}|{2}] Creating EVDEFEN_STATUS_TABLE failed. Error:{0}", new[] {
                                    StringUtil.GetMessage(ex),
                                    "SQL ",
                                    "Transc"
                                }, "SQL ", "Transc");
                            }

                            // A failed creation is rethrown after logging, so Upsert fails instead
                            // of writing into a missing table.
                            throw;
                        }
                    } finally {
                        if (results != null) {
                            results.Close();
                        }
                        if (dataStatement != null) {
                            dataStatement.Close();
                        }
                    }
                }

                // Returns false when the table is absent and create was false or the lookup
                // failed; no creation is tried in that case.
                return exists;
            }
            return true;
        }

        /// <summary>
        /// Tests whether QueryById returns at least one row. Any error counts as "no row", and both
        /// the results and the statement are closed before returning.
        /// </summary>
        private bool RowExists(IDataAccess dataAccess, string id) {
            IResultSet results = null;
            try {
                results = this.QueryById(dataAccess, id);
                return results.Next();
            } catch (Exception) {
                return false;
            } finally {
                if (results != null) {
                    results.Close();
                }
                this.CloseOpenStatement();
            }
        }

        /// <summary>
        /// Closes and forgets the statement left by the last QueryById or
        /// QueryBySourceAndDestination; errors from Close are ignored.
        /// </summary>
        private void CloseOpenStatement() {
            IDataStatement dataStatement = this.openStatement;
            // Cleared before closing, so a later call never closes the same statement twice.
            this.openStatement = null;
            if (dataStatement != null) {
                try {
                    dataStatement.Close();
                } catch (Exception) {
                }
            }
        }

        /// <summary>
        /// Runs SELECT * on the status table and returns the open results. The statement is kept in
        /// openStatement, so the caller must close the results and then call CloseOpenStatement
        /// before the next query replaces it.
        /// </summary>
        private IResultSet QueryById(IDataAccess dataAccess, string id) {
            QueryParameterCollection parameters = new QueryParameterCollection();
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            columns.Add(new SqlWildcardColumn());
            SqlSelectStatement select = new SqlSelectStatement((Dialect) null);
            select.SetTable(this.statusTable);
            select.SetColumns(columns);
            // An empty id adds no WHERE clause and returns every row.
            if (!StringUtil.IsNullOrEmpty(id)) {
                SqlConditionNode criteria = null;
                // Only "_id" or "ReplicateId" (any case) add a filter; any other identifier column
                // name leaves the criteria null, and the select returns every row.
                if (StringUtil.EqualsIgnoreCase(this.idColumn, "_id")) {
                    criteria = ReplicateStatusTable.AddCriteria(null, parameters, "_id", 16, id);
                } else if (StringUtil.EqualsIgnoreCase(this.idColumn, "ReplicateId")) {
                    criteria = ReplicateStatusTable.AddCriteria(null, parameters, "ReplicateId", 16, id);
                }

                select.SetCriteria(criteria);
            }

            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(select);
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
            // Stored in the field instead of returned, so cleanup can happen in the caller's
            // finally block.
            this.openStatement = dataAccess.CreateStatement(query);
            IResultSet results = dataAccess.ExecuteQuery(this.openStatement, parameters, 0);
            return results;
        }

        /// <summary>
        /// Selects rows by source and destination, adding an equality filter for each non-empty
        /// key. Like QueryById, it leaves the statement in openStatement for CloseOpenStatement.
        /// </summary>
        private IResultSet QueryBySourceAndDestination(IDataAccess dataAccess, string sourceKey, string destinationKey) {
            QueryParameterCollection parameters = new QueryParameterCollection();
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            columns.Add(new SqlWildcardColumn());
            SqlSelectStatement select = new SqlSelectStatement((Dialect) null);
            select.SetTable(this.statusTable);
            select.SetColumns(columns);
            if (!StringUtil.IsNullOrEmpty(sourceKey)) {
                SqlConditionNode condition = ReplicateStatusTable.AddCriteria(null, parameters, "Source", 16, sourceKey);
                select.AddCondition(condition);
            }

            if (!StringUtil.IsNullOrEmpty(destinationKey)) {
                SqlConditionNode condition = ReplicateStatusTable.AddCriteria(null, parameters, "Destination", 16, destinationKey);
                select.AddCondition(condition);
            }

            SqlBuilder builder = SqlBuilder.CreateBuilder();
            builder.SetStatement(select);
            SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1);
            this.openStatement = dataAccess.CreateStatement(query);
            IResultSet results = dataAccess.ExecuteQuery(this.openStatement, parameters, 0);
            return results;
        }

        /// <summary>
        /// Renders the statement as SQLite-dialect SQL text; null gives null, which lets the log
        /// messages handle a missing statement.
        /// </summary>
        public static string BuildQueryText(SqlReplicateStatement statement) {
            string text;
            if (statement != null) {
                SqlBuilder builder = SqlBuilder.CreateBuilder();
                builder.SetBuildOptions(RebuildOptions.SQLite);
                text = builder.Build(statement);
            } else {
                text = null;
            }

            return text;
        }

        /// <summary>
        /// Returns the evaluated value of the first cache option named "_id" (case-insensitive), or
        /// null when there is none. The enumerator is always disposed.
        /// </summary>
        public static string GetIdOptionValue(SqlCollection<SqlCacheOption> options) {
            if (options != null) {
                SqlCollectionEnum<SqlCacheOption> enumerator = options.GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        SqlCacheOption option = enumerator.Current;
                        if (StringUtil.EqualsIgnoreCase(option.GetOpName(), "_id")) {
                            string value = option.GetOpValue().Evaluate().GetValueAsString(null);
                            return value;
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((IDisposable) enumerator).Dispose();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The _id value: an explicit _id option wins; otherwise it is the MD5 hex of key + source
        /// + destination.
        /// </summary>
        public static string ComputeReplicateId(SqlReplicateStatement statement, string key, string sourceKey, string destinationKey) {
            string id = ReplicateStatusTable.GetIdOptionValue(statement.GetOptions());
            if (id == null) {
                // When key is null it is computed here. Example: key "abc", source null and
                // destination "d=1" hash the text "abcd=1".
                id = ReplicateStatusTable.HashKey(key == null ? ReplicateStatusTable.ComputeKeyFromStatement(statement) : key, sourceKey, destinationKey);
            }

            string result = id;
            return result;
        }

        /// <summary>
        /// Null source or destination count as empty text, so a missing key part does not change
        /// the result.
        /// </summary>
        public static string HashKey(string key, string sourceKey, string destinationKey) {
            string hash = StringUtil.ToHexString(DataConnectionHelper.ComputeMd5(StringUtil.ToBytes(key + (sourceKey == null ? "" : sourceKey) + (destinationKey == null ? "" : destinationKey))));
            return hash;
        }

        /// <summary>
        /// Like GetIdOptionValue, but for the first option named "ReplicateId".
        /// </summary>
        public static string GetReplicateIdOptionValue(SqlCollection<SqlCacheOption> options) {
            if (options != null) {
                SqlCollectionEnum<SqlCacheOption> enumerator = options.GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        SqlCacheOption option = enumerator.Current;
                        if (StringUtil.EqualsIgnoreCase(option.GetOpName(), "ReplicateId")) {
                            string value = option.GetOpValue().Evaluate().GetValueAsString(null);
                            return value;
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((IDisposable) enumerator).Dispose();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The ReplicateId key: an explicit ReplicateId option wins; otherwise it is the MD5 hex of
        /// the statement's SQLite text with all options removed. A null statement gives null.
        /// </summary>
        public static string ComputeKeyFromStatement(SqlReplicateStatement statement) {
            string optionValue = null;
            string key;
            if (statement != null) {
                optionValue = ReplicateStatusTable.GetReplicateIdOptionValue(statement.GetOptions());
                if (optionValue == null) {
                    // Options are cleared on a clone, so the caller's statement keeps them and a
                    // change in cache options alone does not change the key.
                    SqlReplicateStatement copy = (SqlReplicateStatement) statement.Clone();
                    copy.SetOptions(new SqlCollection<SqlCacheOption>());
                    SqlBuilder builder = SqlBuilder.CreateBuilder();
                    builder.SetBuildOptions(RebuildOptions.SQLite);
                    key = StringUtil.ToHexString(DataConnectionHelper.ComputeMd5(StringUtil.ToBytes(builder.Build(copy))));
                } else {
                    key = optionValue;
                }
            } else {
                key = optionValue;
            }

            return key;
        }

        /// <summary>
        /// Texts of 4000 characters or fewer pass through unchanged. A 4001-character text becomes
        /// "MD5:" followed by its hex hash.
        /// </summary>
        public static string HashLongQuery(string query) {
            string result;
            if (!StringUtil.IsNullOrEmpty(query) && query.Length > 4000) {
                result = "MD5:" + StringUtil.ToHexString(DataConnectionHelper.ComputeMd5(StringUtil.ToBytes(query)));
            } else {
                result = query;
            }

            return result;
        }

        /// <summary>
        /// Builds the source key from the connection properties listed in the provider
        /// configuration. Names are lower-cased, and null property values become empty text.
        /// </summary>
        public static string BuildConnectionKeyProperties(IDataSession session) {
            string[] keyProperties = ProviderSetup.OptionBuilder.GetConfigAsStringArray(DbOptions.KeyProperties);
            ColumnCollection values = new ColumnCollection();
            if (keyProperties != null) {
                string[] names = keyProperties;
                for (int index = 0; index < names.Length; index++) {
                    string name = names[index];
                    // Lower-casing here matches the lower-cased lookups in BuildKeyString.
                    values.Set(name.ToLower(), StringUtil.ToStringOrDefault(session.GetConnectionProperty(name), ""));
                }
            }

            string result = ReplicateStatusTable.BuildKeyString(keyProperties, values);
            return result;
        }

        /// <summary>
        /// Builds the destination key from the names in excludedTables, looked up in the session's
        /// value collection; no names gives null.
        /// </summary>
        public static string GetConnectionKey(IDataSession session) {
            ISqlDataSession sqlSession = session.GetQueryBuilder(false);
            ResultOptions options = sqlSession.GetTable3();
            string[] keys = options.excludedTables;
            if (keys == null) {
                return null;
            }
            ColumnCollection values = sqlSession.GetSession();
            string result = ReplicateStatusTable.BuildKeyString(keys, values);
            return result;
        }

        /// <summary>
        /// Joins the named values into connection-string form. Null or empty name lists give null,
        /// and names with no value are skipped.
        /// </summary>
        private static string BuildKeyString(string[] keys, ColumnCollection values) {
            string result;
            if (keys != null && keys.Length != 0) {
                // Duplicate names are removed first, so each property appears at most once in the
                // key.
                keys = StringUtil.RemoveDuplicates(keys);
                ConnectionStringWriter writer = new ConnectionStringWriter();
                string[] names = keys;
                for (int index = 0; index < names.Length; index++) {
                    string name = names[index];
                    string lowerName = name.ToLower();
                    // Lookup is by lower-cased name, so the callers must store values under
                    // lower-case keys.
                    if (values.ContainsKey(lowerName)) {
                        string value = (string) values.Get(lowerName);
                        writer.Append(lowerName, value);
                    }
                }

                string text = writer.GetConnectionString();
                // Key text over 4000 characters is replaced by its string hash code, keeping
                // Source and Destination within their VARCHAR(4000) columns.
                if (text.Length > 4000) {
                    result = text.GetHashCode().ToString();
                } else {
                    result = text;
                }
            } else {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Points at the status database file in the data directory, prefixed with "data
        /// source=file:".
        /// </summary>
        private static string BuildDefaultConnectionString(DataConnection dataConnection) {
            string path = dataConnection.GetSchemaProvider().GetDataDirectory();
            // The database name is appended only when the directory exists; otherwise the data
            // directory path is used unchanged.
            if (Directory.Exists(path)) {
                path = path + LockFile.GetPathSeparator() + ReplicateCommand.StatusDatabaseName;
            }

            path = "data source=file:" + path;
            return path;
        }

        /// <summary>
        /// Tells whether the session may hold the status table, judged by a case-insensitive
        /// substring search of its filter text.
        /// </summary>
        private static bool CanWriteStatusTable(ISqlDataSession session) {
            ResultOptions options = session.GetTable3();
            // A null filter allows everything. Otherwise all four words must appear:
            // "SELECT,INSERT,UPDATE" fails because DELETE and CREATE are missing.
            bool canModify = options.filters == null || (StringUtil.IndexOfIgnoreCase(options.filters, "INSERT") > -1 && StringUtil.IndexOfIgnoreCase(options.filters, "UPDATE") > -1 && StringUtil.IndexOfIgnoreCase(options.filters, "DELETE") > -1);
            bool canCreate = options.filters == null || StringUtil.IndexOfIgnoreCase(options.filters, "CREATE") > -1;
            bool result = canModify && canCreate;
            return result;
        }

        private static void AddColumnParameter(SqlCollection<SqlColumn> columns, QueryParameterCollection parameters, string columnName, int dataType, object value) {
            string parameterName = "p_" + parameters.Size();
            columns.Add(new SqlGeneralColumn(columnName, new SqlValueExpression("@" + parameterName)));
            parameters.Add(new QueryParameter(parameterName, dataType, value));
        }

        private static SqlConditionNode AddCriteria(SqlConditionNode existing, QueryParameterCollection parameters, string columnName, int dataType, object value) {
            string parameterName = "cp_" + parameters.Size();
            parameters.Add(new QueryParameter(parameterName, dataType, value));
            SqlConditionNode condition;
            if (existing == null) {
                condition = new SqlCriteria(new SqlGeneralColumn(columnName), ComparisonType.EQUAL, new SqlValueExpression("@" + parameterName));
            } else {
                condition = new SqlCondition(existing, SqlLogicalOperator.And, new SqlCriteria(new SqlGeneralColumn(columnName), ComparisonType.EQUAL, new SqlValueExpression("@" + parameterName)));
            }

            return condition;
        }

        /// <summary>
        /// Static, so loads and upserts from every instance in the process run one at a time.
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// In-memory copy of one status row; fields whose column is missing or null keep their
        /// default (null, or 0 for AffectedRows).
        /// </summary>
        internal sealed class ReplicateStatusRow {
            public string Source;
            public string Destination;
            public string Query;
            public string Other;
            public string ReplicateId;
            public FlexibleDateTime LastModTime;
            public FlexibleDateTime LastRunTime;
            public string Status;
            public string Info;
            public int AffectedRows;
        }
    }
}
