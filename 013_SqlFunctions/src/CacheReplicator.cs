/*
 * Replicates source tables, views or a user SELECT into cache tables, one window of time-column
 * values at a time. RefreshTable resolves the merged options, PrepareStatement builds one
 * TableReplicator per source, and CreateResultSet runs each replicator under an exclusive gate
 * keyed by its cache table, summing the inserted/updated and deleted counts. Each replicator
 * builds a cache command, and when enabled a get-deleted command, runs them through a
 * CacheQueryHandler, and reads the counts and last record time from the first result row. It
 * records progress in the status store so the next run resumes after the last modified time. An
 * upgrade-only mode skips replication and upgrades the status table instead.
 */
using System;

namespace SqlFunctions {
    internal sealed class CacheReplicator : DataStatementBase {
        /// <summary>
        /// Set only in the non-upgrade branch of PrepareStatement, so it stays null in upgrade-only
        /// mode and before preparation; every use is guarded by a null check.
        /// </summary>
        private EvdeFen.Sql.ILogger logger;

        /// <summary>
        /// Built by CreateReplicators during PrepareStatement and walked in order by
        /// CreateResultSet. It stays null in upgrade-only mode, where CreateResultSet returns
        /// before touching it.
        /// </summary>
        private CacheReplicator.TableReplicator[] replicators;

        /// <summary>
        /// Optional lower bound parsed from the ReplicateStartDate option; GetStartDate hands it
        /// only to replicators that have a time column.
        /// </summary>
        private FlexibleDateTime startDate;

        /// <summary>
        /// Optional upper bound from ReplicateEndDate. GetIntervalEnd caps every window end at it,
        /// and DateWindow.AdvanceWindow stops once a window reaches it.
        /// </summary>
        private FlexibleDateTime endDate;

        /// <summary>
        /// Running sums over all replicators of one execution. They are reset at the start of
        /// CreateResultSet and reported by ProcessResults. A replicator that is skipped as busy, or
        /// that fails under ContinueOnError, adds nothing.
        /// </summary>
        private int totalUpdated;

        private int totalDeleted;

        /// <summary>
        /// Null when IgnoreUsingStatusTable is set. Replicators then neither load nor write status,
        /// so every run starts from the configured or default start date.
        /// </summary>
        private ReplicateStatusStore statusStore;

        /// <summary>
        /// Lazily obtained by GetSourceTable. When the provider allows multiple connections, this
        /// is a dedicated access connected there and disconnected in CloseResources. Otherwise it
        /// is the connection's existing access, which this class does not disconnect.
        /// </summary>
        private EvdeFen.Sql.IDataAccess dataAccess;

        /// <summary>
        /// Cache of the NAME/VALUE pairs read by ReadSqlInfo. Once created it is reused, even if
        /// the query failed and left it empty.
        /// </summary>
        private TypedHashtable<string, string> sqlInfo;

        /// <summary>
        /// Holds any failure from RefreshTable so that it surfaces from PrepareStatement instead;
        /// while it is set, Options may be null.
        /// </summary>
        private Exception initError;

        private StatusTable statusTable;

        /// <summary>
        /// Settings merged from the connection string, the statement's options and the provider's
        /// preferred options. TableReplicator constructors copy this reference, so it must be set
        /// before CreateReplicators runs.
        /// </summary>
        public CacheSettings Options;

        /// <summary>
        /// Minimum difference between now and the last run before replicating again. RefreshTable
        /// resets it to zero, and zero makes ShouldReplicate always return true.
        /// </summary>
        public int CacheTolerance;

        /// <summary>
        /// Resolves Options from three layers combined by CacheSettings.Create: provider
        /// SYS_SQLINFO metadata as preferred defaults, the REPLICATE statement's options keyed by
        /// lowercased name, and the connection string. Any exception is stored in initError rather
        /// than thrown, so a bad option or an unreachable source is reported at PrepareStatement.
        /// Calling GetSourceTable here also opens the dedicated data access early, which
        /// CloseResources later releases.
        /// </summary>
        public override void RefreshTable() {
            base.RefreshTable();
            EvdeFen.Sql.IDataAccess dataAccess = null;
            try {
                dataAccess = GetSourceTable();
                CacheSettings preferred = CreatePreferredSettings(ReadSqlInfo(dataAccess));
                TypedHashtable<string, string> options = ToOptionMap(base.query.GetReplicate().GetOptions());
                Options = CacheSettings.Create(base.connection.GetConnectionString(false), options, preferred);
            } catch (Exception e) {
                initError = e;
            }
            CacheTolerance = 0;
        }

        /// <summary>
        /// Empty override; every check this statement makes runs in PrepareStatement.
        /// </summary>
        protected internal override void ValidateQuery() {
        }

        /// <summary>
        /// Rethrows the deferred RefreshTable error first, since Options may be null after one.
        /// Upgrade-only mode only opens the status store. Otherwise the logger is fetched before
        /// CreateReplicators, because ExcludeTable logs through it while removing skip-list tables.
        /// Start and end dates are parsed with the offending text put in the error. An old-version
        /// status table stops the run and points the user to the upgrade statement.
        /// </summary>
        protected internal override void PrepareStatement() {
            if (initError != null)
                throw initError;
            if (Options.UpgradeOnly)
            {
                if (!Options.IgnoreUsingStatusTable)
                    statusStore = ReplicateStatusStore.Create(base.connection, Options);
            }
            else
            {
                logger = base.connection.GetLogger();
                replicators = CreateReplicators(base.query.GetReplicate());
                startDate = null;
                // An empty or missing ReplicateStartDate leaves startDate null, so the first
                // window falls back to GetDefaultStartDate.
                if (!Utilities.IsNullOrEmpty(Options.ReplicateStartDate)) {
                    try {
                        startDate = FlexibleDateTime.Parse(Options.ReplicateStartDate);
                    } catch (Exception e) {
                        string text = ErrorFactory.Format("Failed to parse ReplicateStartDate.");
                        string message = ErrorFactory.Format("Error parsing date value [{0}].", Options.ReplicateStartDate);
                        throw new Exception(text + message, e);
                    }
                }
                if (!Utilities.IsNullOrEmpty(Options.ReplicateEndDate)) {
                    try {
                        endDate = FlexibleDateTime.Parse(Options.ReplicateEndDate);
                    } catch (Exception e2) {
                        string text2 = ErrorFactory.Format("Failed to parse ReplicateEndDate.");
                        string message2 = ErrorFactory.Format("Error parsing date value [{0}].", Options.ReplicateEndDate);
                        throw new Exception(text2 + message2, e2);
                    }
                }
                // A SKIP_DELETED clause on the statement's cache part forces SkipDeleted on,
                // whatever the provider defaults and options said.
                if (base.query.GetCache().IsSkipDeleted()) {
                    Options.SkipDeleted = true;
                }
                if (!Options.IgnoreUsingStatusTable)
                {
                    statusStore = ReplicateStatusStore.Create(base.connection, Options);
                    // GetStatusTable opens the status store's data access, so the store must
                    // already exist at this point.
                    StatusTable table = GetStatusTable();
                    if (table.IsOldVersion())
                        throw ErrorFactory.Create("ReplicationStatement", "The status table is the old version. Please run the upgrade statement first.");
                }
            }
        }

        /// <summary>
        /// Logs the original query text after the base work. Nothing is logged in upgrade-only
        /// mode, because logger is still null there.
        /// </summary>
        protected internal override void BeginExecution() {
            base.BeginExecution();
            if (logger != null)
            {
                logger.Log(2, "", MessageCatalog.Format("Executing query: [{0}].", base.query.GetOriginal()));
            }
        }

        /// <summary>
        /// Runs the replicators in order and returns the summed inserted/updated count. The
        /// statement is registered with a timestamp and flagged, and the returned id is passed to
        /// each replicator, which uses it as the handler prefix. The entry is removed in the outer
        /// finally on every path. Each replicator runs under an exclusive gate on its cache table,
        /// and the inner finally releases the gate even when the loop continues.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet CreateResultSet() {
            if (Options.UpgradeOnly)
            {
                // Upgrade-only mode bypasses the registry and the gates and returns the upgraded
                // row count.
                return RunUpgrade();
            }
            string text = null;
            totalUpdated = 0;
            totalDeleted = 0;
            try {
                text = StatementRegistry.RegisterStatement(this, FlexibleDateTime.Now());
                StatementRegistry.SetFlag(text, true);
                CacheReplicator.TableReplicator[] array = replicators;
                for (int index = 0; index < array.Length; index++) {
                    CacheReplicator.TableReplicator replicator = array[index];
                    ReplicateGate gate = null;
                    try {
                        try {
                            gate = AcquireGate(replicator.GetCacheTable());
                            // The command parameters are passed through unchanged;
                            // ReplicateCommand.BuildParameters copies them into a new collection
                            // for every command.
                            replicator.Replicate(text, GetCommandParameters());
                        } catch (ReplicateBusyException) {
                            if (logger != null)
                            {
                                logger.Log(4, "Warning ", MessageCatalog.Format("The [{0}] cache table is locked.", replicator.GetCacheTable().GetName()));
                            }

                            continue;
                        } catch (Exception ex2) {
                            Exception ex3 = ex2;
                            if (logger != null)
                            {
                                logger.Log(1, "", MessageCatalog.Format("Cache failed: {0}", Utilities.GetExceptionMessage(ex3)));
                            }

                            // A failure stops the whole run unless ContinueOnError is set and
                            // there is more than one replicator. Example: with three tables and
                            // ContinueOnError, a failure on the second is logged and the third
                            // still runs. With a single table the error always propagates.
                            if (!Options.ContinueOnError || replicators.Length <= 1)
                                throw;
                            continue;
                        }
                    } finally {
                        ReleaseGate(gate);
                    }
                    // Counts are added only after Replicate returned normally, once the gate has
                    // been released.
                    totalUpdated += replicator.GetRowCount();
                    totalDeleted += replicator.GetDeletedCount();
                }
                return new RowCountResultSet(totalUpdated);
            } catch (Exception ex) {
                Exception ex2 = ex;
                if (logger != null)
                {
                    logger.Log(0, "", "Replication Failed. Error: " + ExceptionFormatter.Format(ex2));
                }

                throw;
            } finally {
                StatementRegistry.RemoveEntry(text);
            }
        }

        /// <summary>
        /// Logs the deleted and inserted/updated totals with the milliseconds elapsed since
        /// startTicks, then returns the result set unchanged.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet ProcessResults(EvdeFen.Sql.IResultSet resultSet) {
            if (logger != null)
            {
                string message = MessageCatalog.Format("Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", base.query.GetOriginal(), totalDeleted, totalUpdated, SystemUtil.GetUnixTimeMilliseconds() - startTicks);
                logger.Log(1, "", message);
            }

            return resultSet;
        }

        /// <summary>
        /// Disconnects only a data access that reports AllowMultipleConnections, which is the
        /// dedicated one GetSourceTable connected. The field is cleared so that a later
        /// GetSourceTable connects again.
        /// </summary>
        public override void CloseResources() {
            if (dataAccess != null && dataAccess.GetDbOption().AllowMultipleConnections)
            {
                dataAccess.Disconnect();
                dataAccess = null;
            }

            base.CloseResources();
        }

        /// <summary>
        /// Returns the cached data access, creating it on first use. It first asks the connection
        /// for a new access. If that provider allows multiple connections, the access is kept and
        /// connected; otherwise the connection's existing access is used instead. The result
        /// reaches every CacheQueryHandler through CreateHandler and PrepareHandler.
        /// </summary>
        public EvdeFen.Sql.IDataAccess GetSourceTable() {
            if (dataAccess == null)
            {
                EvdeFen.Sql.IDataAccess access = base.connection.GetDataAccess(true);
                if (access.GetDbOption().AllowMultipleConnections)
                {
                    dataAccess = access;
                    dataAccess.Connect();
                } else {
                    dataAccess = base.connection.GetDataAccess(false);
                }
            }

            return dataAccess;
        }

        /// <summary>
        /// Executes a prepared handler with the given parameters; ExecuteCommand calls it for both
        /// upsert and delete commands.
        /// </summary>
        protected internal EvdeFen.Sql.IResultSet ExecuteReader(CacheQueryHandler conn, EvdeFen.Sql.QueryParameterCollection parameter) {
            return conn.Execute(parameter);
        }

        /// <summary>
        /// Writes one status row for a replicate statement. A non-empty lastMessage records status
        /// E with that message and no last-modified time. On success, the last-modified time is
        /// chosen in this order: the window end tMax, then the max record time the cache command
        /// reported, then the execution time if a time column exists and this batch wrote rows. If
        /// none applies it stays null. Example: a final open window with no end, whose command
        /// reported 10:42, stores 10:42.
        /// </summary>
        private void UpdateStatus(EvdeFen.Sql.SqlReplicateStatement replicate, int affectedRows, int batchRows, FlexibleDateTime utcExecutionTime, FlexibleDateTime tMax, FlexibleDateTime utcCacheUpdateTime, string lastMessage, EvdeFen.Sql.SqlColumn column) {
            FlexibleDateTime lastModified = null;
            string status;
            string message;
            if (!Utilities.IsNullOrEmpty(lastMessage)) {
                status = "E";
                message = lastMessage;
            } else {
                if (tMax != null) {
                    lastModified = tMax;
                }

                if (lastModified == null && utcCacheUpdateTime != null) {
                    lastModified = utcCacheUpdateTime;
                }

                if (lastModified == null && column != NoColumn && batchRows > 0) {
                    lastModified = utcExecutionTime;
                }

                status = "S";
                // affectedRows is the running total across windows, not this batch's count.
                message = "Records affected: " + affectedRows;
            }

            statusStore.Upsert(replicate, lastModified, utcExecutionTime, status, message, affectedRows, "");
        }

        /// <summary>
        /// Builds the replicator list from one of four forms: replicate-all (every table and view,
        /// minus the configured skip list), an explicit include list, a cache SELECT, or a single
        /// table. Every replicator is Reset before exclusions are applied, because Reset builds the
        /// column list that ExcludeColumn edits. Excluded tables are removed by pattern. Excluded
        /// columns must name their table, or the whole preparation fails.
        /// </summary>
        private CacheReplicator.TableReplicator[] CreateReplicators(EvdeFen.Sql.SqlReplicateStatement replicate) {
            ItemList<CacheReplicator.TableReplicator> list = new ItemList<CacheReplicator.TableReplicator>();
            if (replicate.IsReplicateAllQuery()) {
                TableInfoCollection tables = base.connection.ListTables(null, null, null);
                SourceEnumerator<EvdeFen.Sql.TableInfo> enumerator = tables.GetList().GetTypedEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        EvdeFen.Sql.TableInfo current = enumerator.Current;
                        EvdeFen.Sql.SqlTable table = new EvdeFen.Sql.SqlTable(current.GetCatalogName(), current.GetSchemaName(), current.GetTableName());
                        list.Add(new CacheReplicator.TableSourceReplicator(this, table));
                    }
                } finally {
                    if (enumerator != null)
                        ((IDisposable)enumerator).Dispose();
                }

                TableInfoCollection views = base.connection.ListViews(null, null, null);
                enumerator = views.GetList().GetTypedEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        EvdeFen.Sql.TableInfo current2 = enumerator.Current;
                        EvdeFen.Sql.SqlTable table2 = new EvdeFen.Sql.SqlTable(current2.GetCatalogName(), current2.GetSchemaName(), current2.GetTableName());
                        list.Add(new CacheReplicator.TableSourceReplicator(this, table2));
                    }
                } finally {
                    if (enumerator != null)
                        ((IDisposable)enumerator).Dispose();
                }

                // Each skip-list entry is parsed as a qualified name into catalog, schema and name
                // parts. It is then matched like an excluded table, so parts that come back null
                // act as wildcards in FindReplicator.
                string[] configAsStringArray = ProviderConfiguration.ConfigReader.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.ReplicationSkipTables);
                if (configAsStringArray != null && configAsStringArray.Length > 0) {
                    string[] array = configAsStringArray;
                    string[] array2;
                    for (int i = 0; i < array.Length; i++) {
                        array2 = TokenSkipper.ParseQualifiedName(new EvdeFen.Sql.SqlTokenizer(array[i]));
                        ExcludeTable(list, new EvdeFen.Sql.SqlTable(array2[0], array2[1], array2[2]));
                    }
                }
            } else if (replicate.GetIncludedTables().Size() > 0) {
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> enumerator = replicate.GetIncludedTables().GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        EvdeFen.Sql.SqlTable current3 = enumerator.Current;
                        list.Add(new CacheReplicator.TableSourceReplicator(this, current3));
                    }
                } finally {
                    if (enumerator != null)
                        ((IDisposable)enumerator).Dispose();
                }
            } else if (replicate.GetCacheStatement() != null) {
                // A cache statement replicates the result of the user's query into the named table
                // instead of copying a whole source table.
                list.Add(new CacheReplicator.StatementSourceReplicator(this, replicate.GetTableName(), replicate.GetCacheStatement()));
            } else {
                if (replicate.GetCacheStatement() == null) {
                    list.Add(new CacheReplicator.TableSourceReplicator(this, replicate.GetTable()));
                }
            }

            SourceEnumerator<CacheReplicator.TableReplicator> replicatorEnumerator = list.GetTypedEnumerator();
            try {
                while (replicatorEnumerator.MoveNext()) {
                    CacheReplicator.TableReplicator current4 = replicatorEnumerator.Current;
                    // Reset reads column metadata from the source, so this loop issues one
                    // metadata request per replicator.
                    current4.Reset();
                }
            } finally {
                if (replicatorEnumerator != null)
                    ((IDisposable)replicatorEnumerator).Dispose();
            }

            if (replicate.GetExcludedTables().Size() > 0) {
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> enumerator = replicate.GetExcludedTables().GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        EvdeFen.Sql.SqlTable current5 = enumerator.Current;
                        ExcludeTable(list, current5);
                    }
                } finally {
                    if (enumerator != null)
                        ((IDisposable)enumerator).Dispose();
                }
            }

            if (replicate.GetExcludedColumns().Size() > 0) {
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> enumerator = replicate.GetExcludedColumns().GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        EvdeFen.Sql.SqlColumn current6 = enumerator.Current;
                        EvdeFen.Sql.SqlTable table3 = current6.GetTable();
                        // An excluded column whose table matches no replicator is ignored
                        // silently; only a column with no table name at all is an error.
                        if (table3 != null && !Utilities.IsNullOrEmpty(table3.GetName())) {
                            CacheReplicator.TableReplicator replicator = FindReplicator(list, table3);
                            if (replicator != null) {
                                replicator.ExcludeColumn(current6.GetColumnName());
                            }
                        } else {
                            throw ErrorFactory.Create("ReplicateStatement", "The column '{0}' in the include expression must contain a table name, such as Table1.Column1", current6.GetColumnName());
                        }
                    }
                } finally {
                    if (enumerator != null)
                        ((IDisposable)enumerator).Dispose();
                }
            }

            return list.ToArray();
        }

        private ColumnInfoCollection GetColumnInfos(EvdeFen.Sql.SqlTable table) {
            return base.connection.ListColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), true);
        }

        /// <summary>
        /// Maps each table the statement reads from, keyed by its lowercased valid name, to its
        /// column metadata. StatementSourceReplicator looks these up by lowercased table name while
        /// searching for a time column.
        /// </summary>
        private TypedHashtable<string, ColumnInfoCollection> GetSourceColumnInfos(EvdeFen.Sql.SqlStatement statement) {
            TypedHashtable<string, ColumnInfoCollection> map = new TypedHashtable<string, ColumnInfoCollection>();
            EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> sourceTables = EvdeFen.Sql.SqlUtilities.GetSourceTables(statement).GetEnumerator();
            try {
                while (sourceTables.MoveNext()) {
                    EvdeFen.Sql.SqlTable current = sourceTables.Current;
                    map.SetItem(current.GetValidName().ToLower(), base.connection.ListColumns(current.GetCatalog(), current.GetSchema(), current.GetName(), true));
                }
            } finally {
                if (sourceTables != null)
                    ((IDisposable)sourceTables).Dispose();
            }

            return map;
        }

        /// <summary>
        /// Looks the table up among tables first and views second and returns the first match. It
        /// throws when neither lists the table. BuildDeleteRequest uses the result to read the
        /// SupportGetDeleted flag.
        /// </summary>
        private EvdeFen.Sql.TableInfo FindTableInfo(EvdeFen.Sql.SqlTable table) {
            TableInfoCollection tables = base.connection.ListTables(table.GetCatalog(), table.GetSchema(), table.GetName());
            if (tables != null && tables.GetCount() > 0) {
                return tables.GetItem(0);
            }

            TableInfoCollection views = base.connection.ListViews(table.GetCatalog(), table.GetSchema(), table.GetName());
            if (views != null && views.GetCount() > 0) {
                return views.GetItem(0);
            }

            throw ErrorFactory.Create("ListTables", "A table could not be found that matches {0}.", table.GetFullName());
        }

        /// <summary>
        /// Removes the first replicator matching the table pattern and logs the exclusion. A
        /// pattern that matches nothing only logs a warning, so an exclusion that matches nothing
        /// does not fail the statement.
        /// </summary>
        private void ExcludeTable(ItemList<CacheReplicator.TableReplicator> tables, EvdeFen.Sql.SqlTable table) {
            CacheReplicator.TableReplicator replicator = FindReplicator(tables, table);
            if (replicator != null)
            {
                tables.Remove(replicator);
                if (logger != null)
                {
                    logger.Log(4, "", "Exclude the table '" + table.GetFullName('[', ']') + "'");
                }

                return;
            }

            if (logger != null)
            {
                logger.Log(2, "Warning", "Unable to exclude the table '" + table.GetFullName('[', ']') + "'. No such table included in the current Replication.");
            }
        }

        /// <summary>
        /// Finds a start for the first window when neither the status store nor ReplicateStartDate
        /// supplied one. It tries the configured min-date query, then the configured min function,
        /// then the configured fixed start date. Each returns null when not configured or when it
        /// fails, so the next one is tried. A null result means the first request has no lower
        /// bound.
        /// </summary>
        private FlexibleDateTime GetDefaultStartDate(CacheReplicator.TableReplicator table) {
            EvdeFen.Sql.SqlColumn timeColumn = table.GetColumn();
            if (timeColumn == NoColumn) {
                return null;
            }

            FlexibleDateTime result = GetMinDateByQuery(table, timeColumn);
            if (result == null) {
                result = GetMinDateByFunction(table, timeColumn);
            }

            if (result == null) {
                result = GetConfiguredStartDate();
            }

            return result;
        }

        /// <summary>
        /// Parses the provider's configured start date. A parse failure is logged and treated like
        /// no configuration, returning null.
        /// </summary>
        private FlexibleDateTime GetConfiguredStartDate() {
            string configAsString = ProviderConfiguration.ConfigReader.GetConfigAsString(EvdeFen.Sql.DbOptions.ReplicationStartDate, null);
            if (Utilities.IsNullOrEmpty(configAsString)) {
                return null;
            }

            FlexibleDateTime result = null;
            try {
                result = FlexibleDateTime.Parse(configAsString);
            } catch (Exception e) {
                if (logger != null) {
                    logger.Log(2, "", Utilities.GetExceptionMessage(e));
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a SELECT that applies the configured function name to the time column over the
        /// replicator statement's table. It runs the query through ExecuteCacheQuery and reads the
        /// first value of the first row. Errors are logged and yield null. The result set and query
        /// are closed in finally, and errors while closing are ignored.
        /// </summary>
        private FlexibleDateTime GetMinDateByFunction(CacheReplicator.TableReplicator table, EvdeFen.Sql.SqlColumn column) {
            string configAsString = ProviderConfiguration.ConfigReader.GetConfigAsString(EvdeFen.Sql.DbOptions.ReplicationMinFunction, null);
            if (Utilities.IsNullOrEmpty(configAsString)) {
                return null;
            }

            SelectQueryResult select = null;
            EvdeFen.Sql.IResultSet resultSet = null;
            FlexibleDateTime result = null;
            try {
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
                sqlCollection.Add(new EvdeFen.Sql.SqlGeneralColumn(column.GetColumnName()));
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection2 = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                sqlCollection2.Add(new EvdeFen.Sql.SqlFormulaColumn(configAsString, "Min", sqlCollection));
                EvdeFen.Sql.SqlSelectStatement sqlSelectStatement = new EvdeFen.Sql.SqlSelectStatement();
                sqlSelectStatement.SetTable(table.GetStatement().GetTable());
                sqlSelectStatement.SetColumns(sqlCollection2);
                EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
                sqlBuilder.SetStatement(sqlSelectStatement);
                select = new SelectQueryResult();
                select.SetConnection(base.connection);
                select.SetQuery(EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build()));
                select.SetCommandType(1);
                select.RefreshTable();
                resultSet = ExecuteCacheQuery(select);
                if (resultSet.Next()) {
                    // The value is cast straight to FlexibleDateTime; a failing cast lands in the
                    // catch below, and the method returns null.
                    result = (FlexibleDateTime)resultSet.GetValue(0, 6);
                }
            } catch (Exception e) {
                if (logger != null) {
                    logger.Log(2, "", Utilities.GetExceptionMessage(e));
                }
            } finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    } catch (Exception e2) {
                    }
                }

                if (select != null) {
                    try {
                        select.CloseResources();
                    } catch (Exception e3) {
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Uses a configured query template instead of a built one. The variables table and
        /// time_check_column are replaced with the SQL text for the replicator's source table and
        /// its time column before parsing. Execution, error handling and cleanup follow
        /// GetMinDateByFunction.
        /// </summary>
        private FlexibleDateTime GetMinDateByQuery(CacheReplicator.TableReplicator table, EvdeFen.Sql.SqlColumn column) {
            string configAsString = ProviderConfiguration.ConfigReader.GetConfigAsString(EvdeFen.Sql.DbOptions.ReplicationMinDateQuery, null);
            if (Utilities.IsNullOrEmpty(configAsString)) {
                return null;
            }

            SelectQueryResult select = null;
            EvdeFen.Sql.IResultSet resultSet = null;
            FlexibleDateTime result = null;
            try {
                EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                sqlCollection.Add(column);
                PropertyMap map = new PropertyMap();
                map.ReplaceValue("table", sqlBuilder.BuildTable(table.GetSourceTable()));
                map.ReplaceValue("time_check_column", sqlBuilder.BuildColumns(sqlCollection));
                configAsString = Utilities.ReplaceVariables(configAsString, map);
                EvdeFen.Sql.SqlParser stmt = EvdeFen.Sql.SqlParser.Parse(configAsString);
                select = new SelectQueryResult();
                select.SetConnection(base.connection);
                select.SetQuery(stmt);
                select.SetCommandType(1);
                select.RefreshTable();
                resultSet = ExecuteCacheQuery(select);
                if (resultSet.Next()) {
                    result = (FlexibleDateTime)resultSet.GetValue(0, 6);
                }
            } catch (Exception e) {
                if (logger != null) {
                    logger.Log(2, "", Utilities.GetExceptionMessage(e));
                }
            } finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    } catch (Exception e2) {
                    }
                }

                if (select != null) {
                    try {
                        select.CloseResources();
                    } catch (Exception e3) {
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Decides whether the cache is stale enough to refresh. It returns false only when a
        /// tolerance is set, no drop or truncate is requested, a previous run time is known, and
        /// the Difference between now and that run is below the tolerance. Example: with a
        /// tolerance of 15, a difference of 10 skips and a difference of 15 replicates. If
        /// computing the difference fails, it replicates.
        /// </summary>
        private bool ShouldReplicate(FlexibleDateTime lastRun) {
            if (CacheTolerance == 0) {
                return true;
            }

            if (Options.DropExisting || Options.WithTruncate) {
                return true;
            }

            if (lastRun == null) {
                return true;
            }

            try {
                long num = FlexibleDateTime.Now().Difference(lastRun, 3);
                if (num < CacheTolerance) {
                    return false;
                }
            } catch (Exception ex) {
            }

            return true;
        }

        /// <summary>
        /// Returns the statement-level ReplicateStartDate only for replicators with a time column;
        /// without one, neither windows nor a date filter apply.
        /// </summary>
        private FlexibleDateTime GetStartDate(CacheReplicator.TableReplicator table) {
            EvdeFen.Sql.SqlColumn timeColumn = table.GetColumn();
            if (timeColumn == NoColumn) {
                return null;
            }

            return startDate;
        }

        /// <summary>
        /// Computes the end of the window that starts at start, or null for an open-ended window. A
        /// non-positive interval or a missing start gives null. With an end date set, the window
        /// end is capped at it. Otherwise an end that is not yet in the past becomes null, so the
        /// last window reads up to now. Example: start 08:00 with 60 minutes and end date 08:30
        /// gives 08:30; with no end date and now at 08:45 it gives null.
        /// </summary>
        private FlexibleDateTime GetIntervalEnd(FlexibleDateTime start, int replicateOverlapTime) {
            if (replicateOverlapTime <= 0 || start == null) {
                return null;
            }

            FlexibleDateTime end = new FlexibleDateTime(start.GetDateTime());
            end.AddMinutes(replicateOverlapTime);
            if (endDate != null) {
                if (end.CompareTo(endDate) < 0) {
                    return end;
                }

                return endDate;
            }

            if (end.CompareTo(FlexibleDateTime.Now()) < 0) {
                return end;
            }

            return null;
        }

        /// <summary>
        /// Created lazily from the status store's own data access and then cached; it needs the
        /// statusStore created in PrepareStatement.
        /// </summary>
        private StatusTable GetStatusTable() {
            if (statusTable == null) {
                statusTable = new StatusTable(base.connection, statusStore.OpenDataAccess(), Options);
            }

            return statusTable;
        }

        /// <summary>
        /// Upgrades the status table for this replicate statement using the store's source and
        /// destination names, and returns the upgraded row count as the result.
        /// </summary>
        private EvdeFen.Sql.IResultSet RunUpgrade() {
            StatusTable table = GetStatusTable();
            return new RowCountResultSet(table.Upgrade(base.query.GetReplicate(), statusStore.GetSourceName(), statusStore.GetDestinationName()));
        }

        /// <summary>
        /// Runs a helper query with an empty parameter set, after calling SetCacheMode on
        /// QueryResultBase instances. It logs the query text, then the elapsed milliseconds or the
        /// error message, and rethrows any failure.
        /// </summary>
        private EvdeFen.Sql.IResultSet ExecuteCacheQuery(DataStatementBase cache) {
            try {
                if (logger != null) {
                    logger.Log(1, "", MessageCatalog.Format("Executing cache query: [{0}]", cache.GetQuery().GetOriginal()));
                }

                long num = SystemUtil.GetUnixTimeMilliseconds();
                if (cache is QueryResultBase) {
                    ((QueryResultBase)cache).SetCacheMode(1);
                }

                EvdeFen.Sql.IResultSet result = cache.Execute(new EvdeFen.Sql.QueryParameterCollection());
                if (logger != null) {
                    logger.Log(1, "", MessageCatalog.Format("Success: ({0} ms).", SystemUtil.GetUnixTimeMilliseconds() - num));
                }

                return result;
            } catch (Exception ex) {
                if (logger != null) {
                    logger.Log(1, "", MessageCatalog.Format("Error: {0}", Utilities.GetExceptionMessage(ex)));
                }

                throw;
            }
        }

        /// <summary>
        /// Runs a prepared upsert or delete command and copies the first result row into it: the
        /// last record time into LastModified, the affected count into RowCount, and any error text
        /// into Error. It returns RowCount, which stays 0 when that row or column is absent.
        /// Failures are logged and rethrown. The result set is always closed, and errors while
        /// closing are ignored.
        /// </summary>
        private int ExecuteCommand(CacheQueryHandler conn, CacheReplicator.ReplicateCommand bind) {
            EvdeFen.Sql.IResultSet resultSet = null;
            try {
                resultSet = this.ExecuteReader(conn, bind.BuildParameters());
                CacheReplicator.ReplicateResultReader reader = new CacheReplicator.ReplicateResultReader(resultSet);
                reader.ReadFirstRow();
                bind.LastModified = reader.LastRecordTime;
                bind.RowCount = reader.AffectedRows;
                bind.Error = reader.ErrorMessage;
            } catch (Exception ex) {
                if (logger != null) {
                    logger.Log(1, "", Utilities.GetExceptionMessage(ex));
                }

                throw;
            } finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    } catch (Exception ex2) {
                    }
                }
            }

            return bind.RowCount;
        }

        /// <summary>
        /// Requests an exclusive gate keyed by the cache table's full name. The wait passed to
        /// Acquire comes from the ReplicateWaitTime connection property and defaults to 1200000
        /// when that is missing or unparsable. CreateResultSet treats a ReplicateBusyException from
        /// here or from Replicate as a busy table.
        /// </summary>
        private ReplicateGate AcquireGate(EvdeFen.Sql.SqlTable table) {
            string tableName = table.GetFullName();
            ReplicateGate gate = GateFactory.Create(tableName, GateKind.Exclusive);
            int to = Utilities.ParseIntOrDefault(base.connection.GetConnectionProperty("ReplicateWaitTime"), 1200000);
            gate.Acquire(to);
            return gate;
        }

        /// <summary>
        /// Accepts null because AcquireGate may have thrown before a gate was assigned.
        /// </summary>
        private void ReleaseGate(ReplicateGate t) {
            if (t != null) {
                t.Release();
            }
        }

        /// <summary>
        /// One handler per Replicate call, reused for every window and every delete command. It
        /// shares the statement's data access once one has been opened.
        /// </summary>
        private CacheQueryHandler CreateHandler() {
            CacheQueryHandler handler = new CacheQueryHandler();
            if (dataAccess != null) {
                handler.SetDataAccess(dataAccess);
            }

            return handler;
        }

        /// <summary>
        /// Reads provider metadata once and caches it. Only DataAccessBase3 providers that report
        /// SupportsSqlInfo are queried. Rows with a null value are skipped, and a query error is
        /// swallowed, keeping whatever rows were already read. Other providers yield an empty map,
        /// so CreatePreferredSettings falls back to plain defaults.
        /// </summary>
        private TypedHashtable<string, string> ReadSqlInfo(EvdeFen.Sql.IDataAccess conn) {
            if (sqlInfo == null) {
                sqlInfo = new TypedHashtable<string, string>();
                if (conn is DataAccessBase3 && ((DataAccessBase3)conn).GetProcessorOptions().SupportsSqlInfo) {
                    EvdeFen.Sql.SqlParser stmt = EvdeFen.Sql.SqlParser.Parse("SELECT [NAME], [VALUE] FROM [SYS_SQLINFO]");
                    EvdeFen.Sql.IResultSet resultSet = null;
                    try {
                        resultSet = conn.ExecuteQuery(new EvdeFen.Sql.SQLQuery(stmt, 1), null, 0);
                        while (resultSet.Next()) {
                            string option = (string)resultSet.GetValue(0, 16);
                            string text = (string)resultSet.GetValue(1, 16);
                            if (text != null) {
                                sqlInfo.SetItem(option, text);
                            }
                        }
                    } catch (Exception ex) {
                    } finally {
                        if (resultSet != null) {
                            try {
                                resultSet.Close();
                            } catch (Exception ex2) {
                            }
                        }
                    }
                }
            }

            return sqlInfo;
        }

        /// <summary>
        /// Turns provider metadata into default settings. When present, PREFERRED_CACHE_OPTIONS is
        /// parsed as option pairs into fresh settings; otherwise defaults are used. SQL_CAP is a
        /// comma list of capabilities, and if DELETE is not among them SkipDeleted is forced on.
        /// Example: SELECT,INSERT,UPDATE sets SkipDeleted, while SELECT,DELETE leaves it as parsed.
        /// </summary>
        private static CacheSettings CreatePreferredSettings(TypedHashtable<string, string> metadata) {
            CacheSettings settings;
            if (metadata.ContainsKey("PREFERRED_CACHE_OPTIONS"))
            {
                TypedHashtable<string, string> metadataSources = new TypedHashtable<string, string>();
                string metadataSource = metadata.GetItem("PREFERRED_CACHE_OPTIONS");
                if (!Utilities.IsNullOrEmpty(metadataSource))
                    CacheSettings.ParseCacheOptionPairs(metadataSource, metadataSources);
                settings = CacheSettings.Create("", metadataSources, null);
            } else {
                settings = new CacheSettings();
            }

            if (metadata.ContainsKey("SQL_CAP")) {
                string text = metadata.GetItem("SQL_CAP");
                if (!Utilities.IsNullOrEmpty(text)) {
                    string[] capabilities = Utilities.SplitChar(text, ',');
                    if (Utilities.IndexOfOrdinal(capabilities, "DELETE") == -1) {
                        settings.SkipDeleted = true;
                    }
                }
            }

            return settings;
        }

        /// <summary>
        /// Returns the first replicator whose table matches the pattern. A null catalog or schema
        /// in the pattern matches anything, and the given parts and the name compare
        /// case-insensitively. Example: a pattern with only schema dbo and name orders matches a
        /// replicator for catalog sales, schema DBO, table Orders.
        /// </summary>
        private static CacheReplicator.TableReplicator FindReplicator(ItemList<CacheReplicator.TableReplicator> tables, EvdeFen.Sql.SqlTable table) {
            SourceEnumerator<CacheReplicator.TableReplicator> enumerator = tables.GetTypedEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    CacheReplicator.TableReplicator current = enumerator.Current;
                    EvdeFen.Sql.SqlTable x = current.Table;
                    if ((table.GetCatalog() == null || Utilities.EqualsIgnoreCase(table.GetCatalog(), x.GetCatalog()))
                        && (table.GetSchema() == null || Utilities.EqualsIgnoreCase(table.GetSchema(), x.GetSchema()))
                        && Utilities.EqualsIgnoreCase(table.GetName(), x.GetName())) {
                        return current;
                    }
                }
            } finally {
                if (enumerator != null)
                    ((IDisposable)enumerator).Dispose();
            }

            return null;
        }

        /// <summary>
        /// Converts the statement's cache options to a map keyed by lowercased option name, with
        /// each value evaluated to a string. It returns null rather than an empty map when there
        /// are no options.
        /// </summary>
        private static TypedHashtable<string, string> ToOptionMap(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlCacheOption> options) {
            if (options != null && options.Size() > 0) {
                TypedHashtable<string, string> map = new TypedHashtable<string, string>();
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlCacheOption> enumerator = options.GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        EvdeFen.Sql.SqlCacheOption current = enumerator.Current;
                        map.SetItem(current.GetOpName().ToLower(), current.GetOpValue().Evaluate().GetValueAsString(""));
                    }
                } finally {
                    if (enumerator != null)
                        ((IDisposable)enumerator).Dispose();
                }

                return map;
            }

            return null;
        }

        /// <summary>
        /// Sentinel meaning that no time column exists. GetColumn implementations cache it, so the
        /// lookup is not repeated, while null still means not looked up yet. Every check compares
        /// it by reference.
        /// </summary>
        private static EvdeFen.Sql.SqlGeneralColumn NoColumn = new EvdeFen.Sql.SqlGeneralColumn((string)null);

        /// <summary>
        /// Base for one replication source. Subclasses supply the source table, the SELECT
        /// statement, the cache table and the time column, and rebuild them in Reset. This class
        /// turns them into windowed cache commands, optional get-deleted commands and handler
        /// options, and runs them in Replicate.
        /// </summary>
        internal abstract class TableReplicator {
            /// <summary>
            /// Matched by FindReplicator for table and column exclusions.
            /// </summary>
            public EvdeFen.Sql.SqlTable Table;

            protected EvdeFen.Sql.SqlTable sourceTable;

            protected EvdeFen.Sql.SqlTable cacheTable;

            /// <summary>
            /// Identifies the status rows. The table-based subclass replaces the parent statement
            /// with one per table, so each table keeps its own status.
            /// </summary>
            protected EvdeFen.Sql.SqlReplicateStatement replicateStatement;

            protected EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns;

            protected CacheReplicator owner;

            protected EvdeFen.Sql.ILogger logger;

            protected CacheSettings options;

            protected int rowCount;

            protected int deletedCount;

            /// <summary>
            /// Cached time column: null until GetColumn resolves it, NoColumn when none exists, and
            /// cleared by Reset.
            /// </summary>
            protected EvdeFen.Sql.SqlColumn column;

            public abstract void ExcludeColumn(string column);

            public abstract EvdeFen.Sql.SqlTable GetSourceTable();

            public abstract EvdeFen.Sql.SqlStatement GetStatement();

            public abstract EvdeFen.Sql.SqlTable GetCacheTable();

            public abstract EvdeFen.Sql.SqlColumn GetColumn();

            protected abstract ColumnInfoCollection GetTableInfo(EvdeFen.Sql.SqlTable table);

            /// <summary>
            /// Copies the owner's Options reference and logger at construction, so replicators must
            /// be created after RefreshTable and after the logger is fetched in PrepareStatement.
            /// </summary>
            protected TableReplicator(CacheReplicator parent, EvdeFen.Sql.SqlTable table) {
                owner = parent;
                Table = table;
                logger = ((DataStatementBase)owner).connection.GetLogger();
                options = owner.Options;
                replicateStatement = parent.GetQuery().GetReplicate();
            }

            public int GetRowCount() {
                return rowCount;
            }

            public int GetDeletedCount() {
                return deletedCount;
            }

            /// <summary>
            /// Clears the counts and the cached time column. Subclasses call this after rebuilding
            /// their columns, so GetColumn resolves against fresh metadata.
            /// </summary>
            public virtual void Reset() {
                rowCount = 0;
                deletedCount = 0;
                column = null;
            }

            /// <summary>
            /// Replicates one source into its cache table and returns the rows inserted or updated.
            /// Unless dropping or truncating, it loads saved status for the last run and last
            /// modified times, and ShouldReplicate may then skip the run. A DateWindow splits the
            /// time range. Each window runs an optional delete command, then the upsert command,
            /// then saves status, so finished windows survive a later failure. On failure the error
            /// is saved to status before rethrowing, and the handler is closed on every path.
            /// </summary>
            public int Replicate(string dest, EvdeFen.Sql.QueryParameterCollection cp) {
                FlexibleDateTime executionTime = FlexibleDateTime.Now();
                rowCount = 0;
                deletedCount = 0;
                FlexibleDateTime lastRun = null;
                FlexibleDateTime lastModified = null;
                // Drop or truncate rebuilds the cache from scratch, so saved status is ignored and
                // the first window starts from the configured or default date.
                if (owner.statusStore != null && !options.DropExisting && !options.WithTruncate) {
                    owner.statusStore.LoadStatuses(replicateStatement);
                    if (owner.statusStore.HasStatus()) {
                        lastRun = owner.statusStore.GetLastRunTime();
                        lastModified = owner.statusStore.GetLastModified();
                    }
                }

                if (!owner.ShouldReplicate(lastRun)) {
                    if (logger != null) {
                        logger.Log(2, "", "LastModifiedTime, '" + ((lastModified == null) ? "" : lastRun.ToString()) + "' is within Cache Tolerance. Skipping Replicate command.");
                    }

                    return 0;
                }

                bool flag = false;
                CacheReplicator.TableReplicator.DateWindow info = new CacheReplicator.TableReplicator.DateWindow(this, lastModified);
                CacheQueryHandler conn = owner.CreateHandler();
                // BuildRequest returns null when the statement has no columns left; the loop then
                // never runs and 0 is returned.
                CacheReplicator.ReplicateCommand nextRequest = this.BuildRequest(info, cp);
                CacheReplicator.ReplicateCommand nextDeleteRequest = BuildDeleteRequest(info);
                try {
                    while (nextRequest != null) {
                        if (nextDeleteRequest != null) {
                            try {
                                PrepareDeleteHandler(conn, dest, nextDeleteRequest);
                                owner.ExecuteCommand(conn, nextDeleteRequest);
                            } catch (Exception exception) {
                                // Delete failures are swallowed only when IgnoreDeletedErrors is
                                // set; the upsert for the window still runs.
                                if (!options.IgnoreDeletedErrors) {
                                    throw;
                                }
                            }
                        }

                        PrepareHandler(conn, dest, nextRequest);
                        // On windows after the first, this clears the low bit of ModeFlags and the
                        // low bits that ApplyOptions set for DropExisting in OptionFlags and for
                        // WithTruncate in StateFlags. It also restores Recursive, so the drop or
                        // truncate is not repeated for every window.
                        if (flag) {
                            conn.ExecutionOptions.ModeFlags &= ~1;
                            conn.ExecutionOptions.OptionFlags &= ~1;
                            conn.ExecutionOptions.StateFlags &= ~1;
                            conn.ExecutionOptions.Recursive = true;
                        }

                        rowCount += owner.ExecuteCommand(conn, nextRequest);
                        // An error reported in the result row, rather than thrown, becomes an
                        // exception here, so it reaches the catch and is written to status.
                        if (!Utilities.IsNullOrEmpty(nextRequest.Error)) {
                            throw new Exception(nextRequest.Error);
                        }

                        if (owner.statusStore != null) {
                            // Passes the window end and the command's max record time;
                            // UpdateStatus prefers the window end as the resume point.
                            owner.UpdateStatus(replicateStatement, rowCount, nextRequest.RowCount, executionTime, nextRequest.EndDate, nextRequest.LastModified, nextRequest.Error, column);
                        }

                        // AdvanceWindow returns false after an open-ended window or once the end
                        // date has been reached, ending the loop.
                        if (!info.AdvanceWindow()) {
                            break;
                        }

                        nextRequest = this.BuildRequest(info, cp);
                        nextDeleteRequest = BuildDeleteRequest(info);
                        // Each window gets its own execution time for its status row.
                        executionTime = FlexibleDateTime.Now();
                        flag = true;
                    }
                } catch (Exception ex) {
                    nextRequest.Error = Utilities.GetExceptionMessage(ex);
                    if (owner.statusStore != null) {
                        owner.UpdateStatus(replicateStatement, rowCount, nextRequest.RowCount, executionTime, nextRequest.EndDate, nextRequest.LastModified, nextRequest.Error, column);
                    }

                    throw;
                } finally {
                    try {
                        conn.CloseResources();
                    } catch (Exception ex2) {
                    }
                }

                return rowCount;
            }

            /// <summary>
            /// Keeps the catalog and schema only when the provider configuration says that multiple
            /// catalogs or schemas are supported. Example: Sales.dbo.Orders on a provider
            /// supporting neither becomes just Orders.
            /// </summary>
            protected EvdeFen.Sql.SqlTable WithConfiguredNames(EvdeFen.Sql.SqlTable table) {
                string catalog = null;
                string schema = null;
                if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
                    catalog = table.GetCatalog();
                }

                if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) {
                    schema = table.GetSchema();
                }

                return new EvdeFen.Sql.SqlTable(catalog, schema, table.GetName());
            }

            /// <summary>
            /// Applies the destination's identifier case to the name the cache column will get.
            /// Plain columns keep their source name and get the case-folded alias, or the name when
            /// there is no alias, as a new alias. So Orders.Total becomes Total AS TOTAL under
            /// upper-case storage. Formula and constant columns are rebuilt only when aliased.
            /// Wildcards and other kinds are returned unchanged, and so is every column when
            /// neither case flag is set.
            /// </summary>
            protected EvdeFen.Sql.SqlColumn QualifyColumn(EvdeFen.Sql.SqlColumn column) {
                bool upper = options.StoresUpperCaseIdentifiers;
                bool lower = options.StoresLowerCaseIdentifiers;
                if ((upper || lower) && column is EvdeFen.Sql.SqlGeneralColumn && !(column is EvdeFen.Sql.SqlWildcardColumn)) {
                    string text = column.GetColumnName();
                    if (column.HasAlias()) {
                        text = column.GetAlias();
                    }

                    text = ApplyCase(text, upper, lower);
                    column = new EvdeFen.Sql.SqlGeneralColumn(column.GetTable(), column.GetColumnName(), text, column.GetValueExpr(), true);
                } else if (column is EvdeFen.Sql.SqlFormulaColumn) {
                    EvdeFen.Sql.SqlFormulaColumn sqlFormulaColumn = (EvdeFen.Sql.SqlFormulaColumn)column;
                    if (sqlFormulaColumn.HasAlias()) {
                        string alias = ApplyCase(column.GetAlias(), upper, lower);
                        column = new EvdeFen.Sql.SqlFormulaColumn(sqlFormulaColumn.GetColumnName(), alias, sqlFormulaColumn.GetParameters(), true, sqlFormulaColumn.GetOverClause());
                    }
                } else if (column is EvdeFen.Sql.SqlConstantColumn) {
                    EvdeFen.Sql.SqlConstantColumn sqlConstantColumn = (EvdeFen.Sql.SqlConstantColumn)column;
                    if (sqlConstantColumn.HasAlias()) {
                        string alias = ApplyCase(column.GetAlias(), upper, lower);
                        column = new EvdeFen.Sql.SqlConstantColumn(alias, (EvdeFen.Sql.SqlValueExpression)sqlConstantColumn.GetExpr());
                    }
                }

                return column;
            }

            /// <summary>
            /// Folds the catalog, schema and name to the destination case; upper wins when both
            /// flags are set, and null parts stay null.
            /// </summary>
            protected EvdeFen.Sql.SqlTable QualifyTable(EvdeFen.Sql.SqlTable table) {
                bool upper = options.StoresUpperCaseIdentifiers;
                bool lower = options.StoresLowerCaseIdentifiers;
                if (upper || lower) {
                    string catalog = ApplyCase(table.GetCatalog(), upper, lower);
                    string schema = ApplyCase(table.GetSchema(), upper, lower);
                    string name = ApplyCase(table.GetName(), upper, lower);
                    return new EvdeFen.Sql.SqlTable(catalog, schema, name);
                }

                return table;
            }

            /// <summary>
            /// Decides whether the time range is split into windows. It returns false when partial
            /// replication is disabled or there is no time column, and true for multi-table
            /// selects. Otherwise it returns true unless the source table's name appears,
            /// case-insensitively, in the IgnoreIntervalsOnInitialReplicate configuration list.
            /// </summary>
            private bool UseIntervals() {
                if (options.IgnorePartialReplicate) {
                    return false;
                }

                EvdeFen.Sql.SqlColumn timeColumn = GetColumn();
                if (timeColumn == CacheReplicator.NoColumn) {
                    return false;
                }

                EvdeFen.Sql.SqlStatement sqlStatement = GetStatement();
                if (sqlStatement is EvdeFen.Sql.SqlSelectStatement && ((EvdeFen.Sql.SqlSelectStatement)sqlStatement).GetTables().Size() > 1) {
                    return true;
                }

                EvdeFen.Sql.SqlTable table = sqlStatement.GetTable();
                string strB = table.GetName().ToLower();
                string[] configAsStringArray = ProviderConfiguration.ConfigReader.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.IgnoreIntervalsOnInitialReplicate);
                if (configAsStringArray != null) {
                    string[] array = configAsStringArray;
                    for (int i = 0; i < array.Length; i++) {
                        if (array[i].ToLower().Equals(strB)) {
                            return false;
                        }
                    }
                }

                return true;
            }

            private CacheReplicator.ReplicateCommand BuildRequest(CacheReplicator.TableReplicator.DateWindow info, EvdeFen.Sql.QueryParameterCollection parameters) {
                EvdeFen.Sql.SqlTable table = this.GetCacheTable();
                if (this.GetStatement().GetColumns().Size() == 0) {
                    return null;
                }

                EvdeFen.Sql.SqlCacheStatement sqlCacheStatement = new EvdeFen.Sql.SqlCacheStatement();
                sqlCacheStatement.SetTable(table);
                EvdeFen.Sql.SqlStatement sqlStatement = (EvdeFen.Sql.SqlStatement)this.GetStatement().Clone();
                EvdeFen.Sql.SqlColumn timeColumn = this.GetColumn();
                if (timeColumn != CacheReplicator.NoColumn) {
                    CheckCriteria(this.GetStatement().GetCriteria(), timeColumn.GetColumnName());
                    if (info.StartValue != null) {
                        sqlStatement.AddCondition(new EvdeFen.Sql.SqlCriteria(timeColumn, info.StartComparison, new EvdeFen.Sql.SqlValueExpression("@replparam1")));
                        if (info.EndValue != null) {
                            sqlStatement.AddCondition(new EvdeFen.Sql.SqlCriteria(timeColumn, info.EndComparison, new EvdeFen.Sql.SqlValueExpression("@replparam2")));
                        }
                    }
                }

                sqlCacheStatement.SetCacheStatement(sqlStatement);
                EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
                sqlBuilder.SetStatement(sqlCacheStatement);
                EvdeFen.Sql.SqlParser stmt = EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build());
                return new CacheReplicator.ReplicateCommand(stmt, info.StartValue, info.EndValue, parameters);
            }

            /// <summary>
            /// Builds the get-deleted command for a window, or returns null when deletes do not
            /// apply. ReplicationSupportDeleted must be enabled in the provider config, and none of
            /// SkipDeleted, DropExisting or WithTruncate may be set. A time column and a single
            /// source table must exist, and SupportGetDeleted must not be false (a missing value
            /// counts as true). It uses the same window criteria as BuildRequest and carries no
            /// caller parameters.
            /// </summary>
            private CacheReplicator.ReplicateCommand BuildDeleteRequest(CacheReplicator.TableReplicator.DateWindow info) {
                if (!ProviderConfiguration.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.ReplicationSupportDeleted, false)) {
                    return null;
                }

                if (options.SkipDeleted || options.DropExisting || options.WithTruncate) {
                    if (options.SkipDeleted && logger != null) {
                        logger.Log(2, "", "The GetDeleted is skipped because the user specifies SKIP_DELETED or the destination provider doesn't support delete operation at all.");
                    }

                    return null;
                }

                EvdeFen.Sql.SqlColumn timeColumn = this.GetColumn();
                if (timeColumn == CacheReplicator.NoColumn) {
                    return null;
                }

                EvdeFen.Sql.SqlTable table = GetSourceTable();
                if (table == null) {
                    return null;
                }

                EvdeFen.Sql.TableInfo tableInfo = owner.FindTableInfo(table);
                if (tableInfo != null && !Utilities.ParseBoolStrict(tableInfo.GetExtraInfo("SupportGetDeleted"), true)) {
                    return null;
                }

                EvdeFen.Sql.SqlGetDeletedStatement sqlGetDeletedStatement = new EvdeFen.Sql.SqlGetDeletedStatement();
                sqlGetDeletedStatement.SetTable(table);
                if (info.StartValue != null) {
                    sqlGetDeletedStatement.SetCriteria(new EvdeFen.Sql.SqlCriteria(timeColumn, info.StartComparison, new EvdeFen.Sql.SqlValueExpression("@replparam1")));
                    if (info.EndValue != null) {
                        sqlGetDeletedStatement.AddCondition(new EvdeFen.Sql.SqlCriteria(timeColumn, info.EndComparison, new EvdeFen.Sql.SqlValueExpression("@replparam2")));
                    }
                }

                EvdeFen.Sql.SqlCacheStatement sqlCacheStatement = new EvdeFen.Sql.SqlCacheStatement();
                sqlCacheStatement.SetTable(this.GetCacheTable());
                sqlCacheStatement.SetCacheStatement(sqlGetDeletedStatement);
                return new CacheReplicator.ReplicateCommand(EvdeFen.Sql.SqlParser.Parse(EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(sqlCacheStatement)), info.StartValue, info.EndValue, null);
            }

            /// <summary>
            /// Reconfigures the shared handler for one command and refreshes it. ApplyOptions runs
            /// first and sets Prefix to null, so the registry id must be assigned after it. Drop or
            /// truncate turns Recursive off, and Verbose is set when the window has an end.
            /// </summary>
            private void PrepareHandler(CacheQueryHandler conn, string dest, CacheReplicator.ReplicateCommand request) {
                if (request != null) {
                    conn.SetConnection(((DataStatementBase)owner).connection);
                    conn.SetQuery(request.Parser);
                    conn.SetColumnDefinitions(replicateStatement.GetColumnDefinitions());
                    ((DataStatementBase)conn).SetCommandType(1);
                    conn.SetTransform(((DataStatementBase)owner).connection.GetTransform());
                    conn.SetDataAccess(owner.dataAccess);
                    ParseOptions parseOptions = new ParseOptions();
                    ApplyOptions(parseOptions);
                    if (options.DropExisting || options.WithTruncate) {
                        parseOptions.Recursive = false;
                    }

                    parseOptions.Prefix = dest;
                    parseOptions.Verbose = request.EndDate != null;
                    conn.ExecutionOptions = parseOptions;
                    conn.RefreshTable();
                }
            }

            /// <summary>
            /// Same setup as PrepareHandler, but without column definitions, with ModeFlags
            /// replaced by 4 after ApplyOptions, and with Verbose always on.
            /// </summary>
            private void PrepareDeleteHandler(CacheQueryHandler conn, string dest, CacheReplicator.ReplicateCommand deleted) {
                if (deleted != null) {
                    conn.SetConnection(((DataStatementBase)owner).connection);
                    conn.SetQuery(deleted.Parser);
                    ((DataStatementBase)conn).SetCommandType(1);
                    conn.SetTransform(((DataStatementBase)owner).connection.GetTransform());
                    conn.SetDataAccess(owner.dataAccess);
                    ParseOptions parseOptions = new ParseOptions();
                    ApplyOptions(parseOptions);
                    parseOptions.ModeFlags = 4;
                    parseOptions.Prefix = dest;
                    parseOptions.Verbose = true;
                    conn.ExecutionOptions = parseOptions;
                    conn.RefreshTable();
                }
            }

            /// <summary>
            /// Walks the user's WHERE tree through compound conditions, NOT and single comparisons.
            /// It throws if either side of a comparison names the time column, because replication
            /// adds its own range conditions on that column. Example: WHERE Status = 1 AND
            /// ModifiedDate &gt; x fails when ModifiedDate is the time column.
            /// </summary>
            private void CheckCriteria(EvdeFen.Sql.SqlExpression criteria, string timeColumn) {
                if (criteria != null) {
                    if (criteria is EvdeFen.Sql.SqlCondition) {
                        EvdeFen.Sql.SqlCondition sqlCondition = (EvdeFen.Sql.SqlCondition)criteria;
                        CheckCriteria(sqlCondition.GetLeft(), timeColumn);
                        CheckCriteria(sqlCondition.GetRight(), timeColumn);
                    } else if (criteria is EvdeFen.Sql.SqlConditionNot) {
                        EvdeFen.Sql.SqlConditionNot sqlConditionNot = (EvdeFen.Sql.SqlConditionNot)criteria;
                        CheckCriteria(sqlConditionNot.GetCondition(), timeColumn);
                    } else if (criteria is EvdeFen.Sql.SqlCriteria) {
                        EvdeFen.Sql.SqlCriteria sqlCriteria = (EvdeFen.Sql.SqlCriteria)criteria;
                        CheckOperand(sqlCriteria.GetLeft(), timeColumn);
                        CheckOperand(sqlCriteria.GetRight(), timeColumn);
                    }
                }
            }

            private void CheckOperand(EvdeFen.Sql.SqlExpression operand, string timeColumn) {
                if (operand != null && operand is EvdeFen.Sql.SqlColumn && Utilities.EqualsIgnoreCase(((EvdeFen.Sql.SqlColumn)operand).GetColumnName(), timeColumn)) {
                    throw ErrorFactory.Create("ReplicationException", "The column [{0}] is not allowed in the WHERE clause of a replication", timeColumn);
                }
            }

            /// <summary>
            /// Maps settings onto handler options. ModeFlags starts at 3, and OptionFlags at 58
            /// with AlterSchema or 0 without, plus 1 for DropExisting; so AlterSchema with
            /// DropExisting gives 59. StateFlags gets 1 for WithTruncate only when not dropping,
            /// plus 2 and 4 for AutoTruncateStrings and ReplaceInvalidDatesWithNull. Level is 1 for
            /// upper case, 2 for lower case and 0 otherwise.
            /// </summary>
            private void ApplyOptions(ParseOptions provider) {
                CacheSettings settings = options;
                provider.ModeFlags = 3;
                provider.OptionFlags = (settings.AlterSchema ? 58 : 0);
                if (settings.DropExisting) {
                    provider.OptionFlags |= 1;
                }

                provider.StateFlags = 0;
                if (settings.WithTruncate && !settings.DropExisting) {
                    provider.StateFlags |= 1;
                }

                if (settings.AutoTruncateStrings) {
                    provider.StateFlags |= 2;
                }

                if (settings.ReplaceInvalidDatesWithNull) {
                    provider.StateFlags |= 4;
                }

                if (settings.StoresUpperCaseIdentifiers) {
                    provider.Level = 1;
                } else if (settings.StoresLowerCaseIdentifiers) {
                    provider.Level = 2;
                } else {
                    provider.Level = 0;
                }

                // Several settings land in fields whose names differ from the setting; these
                // assignments are the mapping. Suffix carries the time column name or null, and
                // Prefix is left for callers to fill.
                provider.Step = (settings.DisableBackup ? 0 : 1);
                provider.MaxLength = settings.BatchSize;
                provider.Strict = false;
                provider.Retries = settings.ColumnNameMaxSize;
                provider.Timeout = settings.CommandTimeout;
                provider.Enabled = true;
                provider.Recursive = true;
                provider.Offset = settings.LongTextSize;
                provider.Suffix = ((GetColumn() == CacheReplicator.NoColumn) ? null : GetColumn().GetColumnName());
                provider.Limit = settings.TransactionSize;
                provider.Prefix = null;
                provider.Trim = !settings.ColumnNameIncludeVowels;
            }

            /// <summary>
            /// Upper takes precedence over lower; null or empty names are returned as given.
            /// </summary>
            private string ApplyCase(string name, bool upper, bool lower) {
                string text = name;
                if (!Utilities.IsNullOrEmpty(name)) {
                    if (upper) {
                        return text.ToUpper();
                    }

                    if (lower) {
                        return text.ToLower();
                    }

                    return text;
                }

                return name;
            }

            /// <summary>
            /// Holds the current time range for one Replicate call, as start and end values with
            /// their comparison operators; BuildRequest and BuildDeleteRequest read them.
            /// </summary>
            private sealed class DateWindow {
                private CacheReplicator.TableReplicator replicator;

                public FlexibleDateTime StartValue;

                public FlexibleDateTime EndValue;

                public EvdeFen.Sql.ComparisonType StartComparison;

                public EvdeFen.Sql.ComparisonType EndComparison;

                /// <summary>
                /// With intervals in use, the start comes from the saved last modified time with an
                /// exclusive comparison, so the last replicated row is not read again. Failing
                /// that, it comes from ReplicateStartDate and then GetDefaultStartDate, both
                /// compared inclusively. The end is computed from the interval minutes only when a
                /// start exists. Without intervals both values stay null, and the command reads
                /// everything.
                /// </summary>
                public DateWindow(CacheReplicator.TableReplicator outer, FlexibleDateTime lastModifiedDate) {
                    replicator = outer;
                    StartComparison = EvdeFen.Sql.ComparisonType.BIGGER;
                    EndComparison = EvdeFen.Sql.ComparisonType.SMALLER_EQUAL;
                    if (outer.UseIntervals()) {
                        StartValue = lastModifiedDate;
                        if (StartValue == null) {
                            StartComparison = EvdeFen.Sql.ComparisonType.BIGGER_EQUAL;
                            StartValue = outer.owner.GetStartDate(outer);
                        }

                        if (StartValue == null) {
                            StartValue = outer.owner.GetDefaultStartDate(outer);
                        }

                        if (StartValue != null) {
                            EndValue = outer.owner.GetIntervalEnd(StartValue, outer.options.GetIntervalMinutes());
                        }
                    }
                }

                /// <summary>
                /// Moves to the next window: the old end becomes the new exclusive start and a new
                /// end is computed. It returns false when the current window was open-ended or
                /// already reached the end date. Example: 60-minute windows from 08:00 with now at
                /// 10:30 give 08:00–09:00, then 09:00–10:00, then 10:00 onward with no end, after
                /// which the loop stops.
                /// </summary>
                public bool AdvanceWindow() {
                    if (EndValue == null) {
                        return false;
                    }

                    if (EndValue != null && replicator.owner.endDate != null && EndValue.CompareTo(replicator.owner.endDate) >= 0) {
                        return false;
                    }

                    StartValue = EndValue;
                    if (StartValue != null) {
                        StartComparison = EvdeFen.Sql.ComparisonType.BIGGER;
                        EndValue = replicator.owner.GetIntervalEnd(StartValue, replicator.options.GetIntervalMinutes());
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Replicates a whole source table: every non-pseudo column is selected into a cache table
        /// named after the bare table name.
        /// </summary>
        internal sealed class TableSourceReplicator : CacheReplicator.TableReplicator {
            private ColumnInfoCollection columnInfos;

            private EvdeFen.Sql.SqlSelectStatement statement;

            /// <summary>
            /// Gives each table its own replicate statement carrying the parent's options and
            /// column definitions, so status rows are kept per table.
            /// </summary>
            public TableSourceReplicator(CacheReplicator parent, EvdeFen.Sql.SqlTable table)
                : base(parent, table) {
                replicateStatement = new EvdeFen.Sql.SqlReplicateStatement();
                replicateStatement.SetTable(table);
                replicateStatement.SetOptions(parent.GetQuery().GetReplicate().GetOptions());
                replicateStatement.SetColumnDefinitions(parent.GetQuery().GetReplicate().GetColumnDefinitions());
            }

            /// <summary>
            /// Rebuilds from current metadata. It reads the column info and builds the source name
            /// with the configured catalog and schema. It selects every column not flagged
            /// IsPseudoColumn, with destination casing, and names the cache table after the bare
            /// table name. base.Reset comes last, so the time column is resolved again against the
            /// new metadata.
            /// </summary>
            public override void Reset() {
                columnInfos = owner.GetColumnInfos(Table);
                sourceTable = WithConfiguredNames(Table);
                columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                EvdeFen.Sql.ColumnInfo[] array = columnInfos.IsEmpty();
                EvdeFen.Sql.ColumnInfo[] array2 = array;
                foreach (EvdeFen.Sql.ColumnInfo columnInfo in array2) {
                    if (!Utilities.ParseBoolStrict(columnInfo.GetExtraInfo("IsPseudoColumn"), false)) {
                        columns.Add(QualifyColumn(new EvdeFen.Sql.SqlGeneralColumn(WithConfiguredNames(Table), columnInfo.GetColumnName())));
                    }
                }

                statement = new EvdeFen.Sql.SqlSelectStatement();
                statement.SetTable(sourceTable);
                statement.SetColumns(columns);
                cacheTable = QualifyTable(new EvdeFen.Sql.SqlTable(Table.GetName()));
                base.Reset();
            }

            /// <summary>
            /// Removes the first column whose source name matches case-insensitively; unknown names
            /// are ignored.
            /// </summary>
            public override void ExcludeColumn(string column) {
                EvdeFen.Sql.SqlColumn sqlColumn = FindColumn(column);
                if (sqlColumn != null) {
                    columns.Remove(sqlColumn);
                }
            }

            public override EvdeFen.Sql.SqlTable GetSourceTable() {
                return sourceTable;
            }

            public override EvdeFen.Sql.SqlStatement GetStatement() {
                return statement;
            }

            public override EvdeFen.Sql.SqlTable GetCacheTable() {
                return cacheTable;
            }

            /// <summary>
            /// Resolves the time column once. The first candidate from
            /// DataHelper.GetReplicateTimeColumns that exists in this table's column info wins;
            /// otherwise NoColumn is cached. The check uses the full column info, pseudo-columns
            /// included.
            /// </summary>
            public override EvdeFen.Sql.SqlColumn GetColumn() {
                if (column == null) {
                    string[] array = DataHelper.GetReplicateTimeColumns(((DataStatementBase)owner).connection, Table, owner.logger);
                    ColumnInfoCollection infos = GetTableInfo(null);
                    string[] array2 = array;
                    foreach (string text in array2) {
                        if (infos.ContainsName(text)) {
                            column = new EvdeFen.Sql.SqlGeneralColumn(text);
                            break;
                        }
                    }

                    if (column == null) {
                        column = CacheReplicator.NoColumn;
                    }
                }

                return column;
            }

            /// <summary>
            /// Ignores its argument, because a table source has a single column set.
            /// </summary>
            protected override ColumnInfoCollection GetTableInfo(EvdeFen.Sql.SqlTable table) {
                return columnInfos;
            }

            private EvdeFen.Sql.SqlColumn FindColumn(string name) {
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> enumerator = columns.GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        EvdeFen.Sql.SqlColumn current = enumerator.Current;
                        if (Utilities.EqualsIgnoreCase(name, current.GetColumnName())) {
                            return current;
                        }
                    }
                } finally {
                    if (enumerator != null)
                        ((IDisposable)enumerator).Dispose();
                }

                return null;
            }
        }

        /// <summary>
        /// Replicates the result of a user SELECT, possibly over joined sources, into the table the
        /// statement names.
        /// </summary>
        internal sealed class StatementSourceReplicator : CacheReplicator.TableReplicator {
            private EvdeFen.Sql.SqlStatement statement;

            private TypedHashtable<string, ColumnInfoCollection> tableColumns;

            public StatementSourceReplicator(CacheReplicator parent, string table, EvdeFen.Sql.SqlStatement statement)
                : base(parent, new EvdeFen.Sql.SqlTable(table)) {
                this.statement = statement;
            }

            /// <summary>
            /// Loads metadata for every source table and clones each selected column with
            /// destination casing. The cache table comes from the outer query's statement table.
            /// Column exclusions do not apply to this kind of replicator.
            /// </summary>
            public override void Reset() {
                tableColumns = owner.GetSourceColumnInfos(statement);
                columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> enumerator = statement.GetColumns().GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        EvdeFen.Sql.SqlColumn current = enumerator.Current;
                        columns.Add(QualifyColumn((EvdeFen.Sql.SqlColumn)current.Clone()));
                    }
                } finally {
                    if (enumerator != null)
                        ((IDisposable)enumerator).Dispose();
                }

                cacheTable = QualifyTable(((DataStatementBase)owner).query.GetStatement().GetTable());
                base.Reset();
            }

            public override void ExcludeColumn(string column) {
            }

            /// <summary>
            /// Returns null for joins, which turns off get-deleted commands because there is no
            /// single table to ask.
            /// </summary>
            public override EvdeFen.Sql.SqlTable GetSourceTable() {
                if (statement is EvdeFen.Sql.SqlSelectStatement) {
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = ((EvdeFen.Sql.SqlSelectStatement)statement).GetTables();
                    if (tables.Size() > 1) {
                        return null;
                    }
                }

                return statement.GetTable();
            }

            public override EvdeFen.Sql.SqlStatement GetStatement() {
                return statement;
            }

            public override EvdeFen.Sql.SqlTable GetCacheTable() {
                return cacheTable;
            }

            /// <summary>
            /// Searches the statement's tables in order for a time-column candidate. For the first
            /// candidate a table has, a pseudo-column is used by name. A real column must appear in
            /// the select list, and is cloned from there, or be covered by a wildcard for that
            /// table. The column is qualified with its table only when several tables are involved.
            /// Once a candidate is found in a table, that table's search ends even if the candidate
            /// was unusable. NoColumn is cached if nothing resolves.
            /// </summary>
            public override EvdeFen.Sql.SqlColumn GetColumn() {
                if (column == null) {
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> sqlCollection;
                    EvdeFen.Sql.SqlStatement sqlStatement = this.GetStatement();
                    if (sqlStatement is EvdeFen.Sql.SqlSelectStatement) {
                        sqlCollection = ((EvdeFen.Sql.SqlSelectStatement)sqlStatement).GetTables();
                    } else {
                        sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
                        sqlCollection.Add(sqlStatement.GetTable());
                    }

                    EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> enumerator = sqlCollection.GetEnumerator();
                    try {
                        while (enumerator.MoveNext()) {
                            EvdeFen.Sql.SqlTable current = enumerator.Current;
                            string[] array = DataHelper.GetReplicateTimeColumns(((DataStatementBase)owner).connection, current, logger);
                            ColumnInfoCollection infos = GetTableInfo(current);
                            foreach (string text in array) {
                                if (infos.ContainsName(text)) {
                                    bool flag = false;
                                    try {
                                        // A failure while reading the pseudo-column flag is
                                        // logged, and the column is treated as real.
                                        flag = Utilities.ParseBoolStrict(infos.GetExtraInfo2(text, "IsPseudoColumn"), false);
                                    } catch (Exception ex) {
                                        if (logger != null) {
                                            logger.Log(2, "", Utilities.GetExceptionMessage(ex));
                                        }
                                    }

                                    if (flag) {
                                        try {
                                            string text2 = infos.GetColumnNameByName(text);
                                            column = new EvdeFen.Sql.SqlGeneralColumn((sqlCollection.Size() <= 1) ? null : current, text2);
                                        } catch (DetailedException ex2) {
                                            if (logger != null) {
                                                logger.Log(2, "", Utilities.GetExceptionMessage(ex2));
                                            }
                                        }
                                    } else {
                                        EvdeFen.Sql.SqlColumn resolvedColumn = sqlStatement.GetResolvedColumn(current.GetAlias(), text);
                                        if (resolvedColumn != null)
                                            column = (EvdeFen.Sql.SqlColumn)resolvedColumn.Clone();
                                        else if (SelectsAllFrom(sqlStatement, current)) {
                                            try {
                                                string text3 = infos.GetColumnNameByName(text);
                                                column = new EvdeFen.Sql.SqlGeneralColumn((sqlCollection.Size() <= 1) ? null : current, text3);
                                            } catch (DetailedException ex3) {
                                                if (logger != null) {
                                                    logger.Log(2, "", Utilities.GetExceptionMessage(ex3));
                                                }
                                            }
                                        }
                                    }

                                    break;
                                }
                            }

                            if (column != null) {
                                break;
                            }
                        }
                    } finally {
                        if (enumerator != null)
                            ((IDisposable)enumerator).Dispose();
                    }

                    if (column == null) {
                        column = CacheReplicator.NoColumn;
                    }
                }

                return column;
            }

            /// <summary>
            /// Looks up by lowercased table name in the map built by GetSourceColumnInfos, and
            /// returns null for tables missing from it.
            /// </summary>
            protected override ColumnInfoCollection GetTableInfo(EvdeFen.Sql.SqlTable table) {
                string key = table.GetName().ToLower();
                if (tableColumns.ContainsKey(key)) {
                    return tableColumns.GetItem(key);
                }

                return null;
            }

            /// <summary>
            /// Returns true when the select list has an unqualified *, or a qualified * whose alias
            /// or name resolves to the given table name, compared case-insensitively.
            /// </summary>
            private bool SelectsAllFrom(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.SqlTable table) {
                EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> enumerator = statement.GetColumns().GetEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        EvdeFen.Sql.SqlColumn current = enumerator.Current;
                        if (!(current is EvdeFen.Sql.SqlWildcardColumn)) {
                            continue;
                        }

                        EvdeFen.Sql.SqlTable table2 = current.GetTable();
                        if (table2 == null) {
                            return true;
                        }

                        EvdeFen.Sql.SqlTable resolvedTable = statement.GetResolvedTable(table2.GetName());
                        if (Utilities.EqualsIgnoreCase(resolvedTable.GetName(), table.GetName())) {
                            return true;
                        }
                    }
                } finally {
                    if (enumerator != null)
                        ((IDisposable)enumerator).Dispose();
                }

                return false;
            }
        }

        /// <summary>
        /// One prepared command with its window bounds; ExecuteCommand fills in the result values.
        /// </summary>
        internal sealed class ReplicateCommand {
            public readonly EvdeFen.Sql.SqlParser Parser;

            public readonly FlexibleDateTime StartDate;

            public readonly FlexibleDateTime EndDate;

            public FlexibleDateTime LastModified;

            public int RowCount;

            public string Error;

            public EvdeFen.Sql.QueryParameterCollection Parameters;

            public ReplicateCommand(EvdeFen.Sql.SqlParser sql, FlexibleDateTime whereStart, FlexibleDateTime whereEnd, EvdeFen.Sql.QueryParameterCollection parameters) {
                Parser = sql;
                StartDate = whereStart;
                EndDate = whereEnd;
                LastModified = null;
                RowCount = 0;
                Error = null;
                Parameters = parameters;
            }

            /// <summary>
            /// Copies the caller's parameters and appends replparam1 and replparam2 under the rule
            /// BuildRequest used to add the placeholders: the start only when set, and the end only
            /// together with a start. Each call builds a new collection, so the caller's parameters
            /// are not changed.
            /// </summary>
            public EvdeFen.Sql.QueryParameterCollection BuildParameters() {
                EvdeFen.Sql.QueryParameterCollection queryParameterCollection = new EvdeFen.Sql.QueryParameterCollection();
                if (Parameters != null) {
                    EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.QueryParameter> enumerator = Parameters.GetEnumerator();
                    try {
                        while (enumerator.MoveNext()) {
                            EvdeFen.Sql.QueryParameter current = enumerator.Current;
                            queryParameterCollection.Add(current);
                        }
                    } finally {
                        if (enumerator != null)
                            ((IDisposable)enumerator).Dispose();
                    }
                }

                if (StartDate != null) {
                    queryParameterCollection.Add(new EvdeFen.Sql.QueryParameter("replparam1", 6, StartDate));
                    if (EndDate != null) {
                        queryParameterCollection.Add(new EvdeFen.Sql.QueryParameter("replparam2", 6, EndDate));
                    }
                }

                return queryParameterCollection;
            }
        }

        public static string StatusDatabaseFile = "evdefen_sync_status.db";

        /// <summary>
        /// Reads the counters from the first row of a cache command's result, finding each column
        /// by name.
        /// </summary>
        internal sealed class ReplicateResultReader {
            public FlexibleDateTime LastRecordTime;

            public int AffectedRows;

            public string ErrorMessage;

            private EvdeFen.Sql.IResultSet resultSet;

            public ReplicateResultReader(EvdeFen.Sql.IResultSet resultSet) {
                this.resultSet = resultSet;
            }

            /// <summary>
            /// Reads only the first row. LAST_RECORD_MAX_TIME, AFFECTED_ROWS and LAST_ERROR_MESSAGE
            /// are each optional. A missing column or a null value leaves the field at its default,
            /// so AffectedRows then stays 0.
            /// </summary>
            public void ReadFirstRow() {
                if (resultSet.Next()) {
                    ColumnInfoCollection columns = new ColumnInfoCollection(resultSet.GetMetadata());
                    int num = columns.FindOrdinal("LAST_RECORD_MAX_TIME", null);
                    if (num > -1) {
                        object value = resultSet.GetValue(num, 6);
                        if (value != null) {
                            LastRecordTime = (FlexibleDateTime)value;
                        }
                    }

                    num = columns.FindOrdinal("AFFECTED_ROWS", null);
                    if (num > -1) {
                        object value2 = resultSet.GetValue(num, 11);
                        if (value2 != null) {
                            AffectedRows = (int)value2;
                        }
                    }

                    num = columns.FindOrdinal("LAST_ERROR_MESSAGE", null);
                    if (num > -1) {
                        ErrorMessage = (string)resultSet.GetValue(num, 16);
                    }
                }
            }
        }
    }
}
