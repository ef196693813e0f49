/*
 * Runs cache statements against a connection: it opens, commits and rolls back named transactions,
 * renames tables, and copies the rows of a single-table select or a get-deleted query into a cache
 * destination through a bulk transfer. The expected call order is SetQuery (which clears
 * ExecutionOptions), then RefreshTable (which rebuilds them from the connection settings), then
 * ValidateQuery, PrepareStatement and CreateResultSet. Named transactions live in the static
 * OpenTransactions table and are shared by every handler; each access to it is made under a
 * Monitor lock. Copy results pass through a chain of result-set wrappers, including
 * TransformResultSet, ChainedTransform and ColumnNameTransform, before the transfer consumes them.
 * The result of each copy is reported as a one-row status result.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading;

namespace SqlFunctions
{
    /// <summary>
    /// Handles one cache query at a time. Its per-instance state is the chosen data access, the
    /// self-created bulk transfer, an optional transform and a column-metadata cache. The
    /// transaction table is the only state shared across instances.
    /// </summary>
    internal class CacheQueryHandler : DataStatementBase
    {
        /// <summary>
        /// Built lazily by BuildExecutionOptions and reset to null by SetQuery. ValidateQuery and
        /// CacheSelect dereference it without a null check, so RefreshTable must run first and with
        /// a non-null connection.
        /// </summary>
        public ParseOptions ExecutionOptions;
        
        /// <summary>
        /// Access supplied by SetDataAccess or resolved from OpenTransactions in PrepareStatement.
        /// When it is set, GetBulkTransfer and GetDataAccess prefer it over bulkTransfer, and
        /// CloseResources never disconnects it.
        /// </summary>
        private EvdeFen.Sql.IDataAccess dataAccess = null;
        
        /// <summary>
        /// The access this handler creates and connects itself when there is no transaction id. It
        /// is the only access disconnected by CloseResources.
        /// </summary>
        private QueryOptions bulkTransfer = null;
        private ITransformListener transform = null;
        private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columnDefinitions = null;
        
        /// <summary>
        /// Maps an upper-cased transaction id to a connected access that is inside a transaction.
        /// Because the table is static, a transaction opened by one handler can be used, committed
        /// or rolled back by another. Lock it with Monitor on the table itself, as every member
        /// here does.
        /// </summary>
        public static TypedHashtable<string, EvdeFen.Sql.IDataAccess> OpenTransactions = new TypedHashtable<string, EvdeFen.Sql.IDataAccess>();
        
        /// <summary>
        /// Per-instance cache of source-table columns, keyed by the lower-cased full table name.
        /// Repeated cache selects on the same handler therefore look up the columns of a table only
        /// once.
        /// </summary>
        private TypedHashtable<string, ColumnInfoCollection> columnCache = new TypedHashtable<string, ColumnInfoCollection>();
        
        public CacheQueryHandler()
          : base()
        {
        }
        
        public void SetDataAccess(EvdeFen.Sql.IDataAccess access) {
            this.dataAccess = access;
        }
        
        public void SetTransform(ITransformListener listener) {
            this.transform = listener;
        }
        
        public void SetColumnDefinitions(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> definitions) {
            this.columnDefinitions = definitions;
        }
        
        /// <summary>
        /// Clearing the options forces the next RefreshTable to rebuild them for the new statement.
        /// Without this, the previous statement's flags and transaction setting would be kept.
        /// </summary>
        public override void SetQuery(EvdeFen.Sql.SqlParser parser) {
            base.SetQuery(parser);
            this.ExecutionOptions = null;
        }
        
        /// <summary>
        /// The base refresh runs first, so the connection it prepares is available when
        /// BuildExecutionOptions reads its settings.
        /// </summary>
        public override void RefreshTable() {
            base.RefreshTable();
            this.BuildExecutionOptions();
        }
        
        public override void CloseResources() {
            // The bulk transfer is disconnected only when it is also a data access. An access
            // taken from OpenTransactions stays in dataAccess and is left connected, because it
            // belongs to its transaction.
            if (this.bulkTransfer is EvdeFen.Sql.IDataAccess) {
                ((EvdeFen.Sql.IDataAccess)this.bulkTransfer).Disconnect();
            }
            this.bulkTransfer = null;
            base.CloseResources();
        }
        
        /// <summary>
        /// Accepts three kinds of statement. The first is a rename or transaction statement, which
        /// has no inner statement. The second is a get-deleted statement. The third is a select
        /// over exactly one table that is not SELECT INTO. Anything else throws, so CreateResultSet
        /// only dispatches statements that passed here.
        /// </summary>
        protected internal override void ValidateQuery() {
            if (this.query == null) {
                throw ErrorFactory.O("ExecutionException", "Invalid query [{0}].", new object[] {
                            "<NULL>"});
            }
            if (this.query.GetCache() == null) {
                throw ErrorFactory.O("ExecutionException", "Invalid query [{0}].", new object[] {
                            this.query.GetOriginal()});
            }
            EvdeFen.Sql.SqlCacheStatement cacheStatement = this.query.GetCache();
            EvdeFen.Sql.SqlStatement statement = cacheStatement.GetCacheStatement();
            if (statement == null) {
                if (!cacheStatement.IsRenameStatement() && !cacheStatement.IsTransactionStatement()) {
                    throw ErrorFactory.O("ExecutionException", "Invalid query [{0}].", new object[] {
                                this.query.GetOriginal()});
                }
            }
            else if ((statement is EvdeFen.Sql.SqlGetDeletedStatement) || ((statement is EvdeFen.Sql.SqlSelectStatement) && (((EvdeFen.Sql.SqlSelectStatement)statement).GetTables().Size() == 1 && !(statement is EvdeFen.Sql.SqlSelectIntoStatement)))) {
                // The batch size has to be at least 1. The transaction size is checked only when
                // Enabled is true, which happens when there is no transaction id. A value of -1 is
                // allowed and anything below it is rejected, so with Limit -2 the call throws.
                if (this.ExecutionOptions.MaxLength < 1) {
                    throw new System.Exception(ErrorFactory.Q("Invalid batch size: [{0}]", new object[] {
                                this.ExecutionOptions.MaxLength}));
                }
                if (this.ExecutionOptions.Enabled && this.ExecutionOptions.Limit < -1) {
                    throw new System.Exception(ErrorFactory.Q("Invalid transaction size: [{0}]", new object[] {
                                this.ExecutionOptions.Limit}));
                }
            }
            else {
                throw ErrorFactory.O("ExecutionException", "Unsupported cache query: {0}", new object[] {
                            DataStatementBase.CreateBuilder().Build(statement)});
            }
        }
        
        /// <summary>
        /// Chooses the access that the copy will use. Transaction statements get nothing here,
        /// because they open or find their own access. Other statements with no transaction id get
        /// a new cache access, but only when none was set before, so calling this again does not
        /// create a second one. A statement with a transaction id must name a transaction that is
        /// already open.
        /// </summary>
        protected internal override void PrepareStatement() {
            EvdeFen.Sql.SqlCacheStatement cacheStatement = this.query.GetCache();
            string transactionId = cacheStatement.GetTransactionId();
            if (!cacheStatement.IsTransactionStatement()) {
                if (Utilities.IsNullOrEmpty(transactionId)) {
                    if (this.dataAccess == null && this.bulkTransfer == null) {
                        EvdeFen.Sql.IDataAccess access = base.connection.CreateCacheAccess(true);
                        // The new access is stored as the bulk transfer. This is the later source
                        // for both GetBulkTransfer and GetDataAccess.
                        this.bulkTransfer = (QueryOptions)access;
                        access.Connect();
                    }
                }
                else {
                    this.dataAccess = this.FindTransaction(transactionId);
                    if (this.dataAccess == null) {
                        throw ErrorFactory.O("ExecutionException", "The transaction [{0}] does not exist.", new object[] {
                                    transactionId});
                    }
                }
            }
        }
        
        /// <summary>
        /// Table names are qualified with the cache catalog and schema before dispatch. The
        /// execution is registered for the whole call, and the registration is removed in finally
        /// even when the chosen operation throws.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet CreateResultSet() {
            EvdeFen.Sql.SqlCacheStatement cacheStatement = this.QualifyCacheStatement(this.query.GetCache());
            EvdeFen.Sql.SqlStatement statement = cacheStatement.GetCacheStatement();
            string transactionId = cacheStatement.GetTransactionId();
            // Returns null when the options already carry a prefix. In that case
            // UnregisterExecution does nothing.
            string registrationId = this.RegisterExecution();
            EvdeFen.Sql.IResultSet result;
            try {
                if (cacheStatement.IsOpenTransaction()) {
                    result = this.OpenTransaction(transactionId);
                }
                else if (cacheStatement.IsCommitTransaction()) {
                    result = this.CommitTransaction(transactionId);
                }
                else if (cacheStatement.IsRollbackTransaction()) {
                    result = this.RollbackTransaction(transactionId);
                }
                else if (cacheStatement.IsRenameStatement()) {
                    result = this.RenameTable(cacheStatement.GetTable(), cacheStatement.GetNewTableName());
                }
                else if (statement is EvdeFen.Sql.SqlSelectStatement) {
                    result = this.CacheSelect();
                }
                else if (statement is EvdeFen.Sql.SqlGetDeletedStatement) {
                    result = this.GetDeleted();
                }
                else {
                    throw ErrorFactory.O("CacheStatement", "Unsupported cache query: {0}", new object[] {
                                DataStatementBase.CreateBuilder().Build(cacheStatement.GetCacheStatement())});
                }
            }
            finally {
                this.UnregisterExecution(registrationId);
            }
            return result;
        }
        
        /// <summary>
        /// The row count is read from the results before base processing replaces them. A cache
        /// query logs it as inserted or updated rows. A non-cache query is logged only in
        /// passthrough mode. The processed results are then attached to the connection's settings
        /// state together with the source table.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet ProcessResults(EvdeFen.Sql.IResultSet results) {
            long rowCount = DataHelper.GetRowCount(results);
            if (this.query.GetCache() != null) {
                base.connection.LogMessage(MessageCatalog.Format("Cache: {0} rows inserted or updated.", new object[] {
                                rowCount}), 1);
            }
            else if (base.connection.GetQueryPassthrough()) {
                DataHelper.LogQueryExecuted(base.connection, this.query, base.behavior, rowCount, this.startTicks);
            }
            results = base.ProcessResults(results);
            ResultState state = base.connection.GetSettings();
            state.Attach(this.GetSourceTable(), this.query, results);
            EvdeFen.Sql.IResultSet processed = results;
            return processed;
        }
        
        /// <summary>
        /// Builds the options only once per query; it does nothing while options exist or when
        /// there is no connection. A missing cache statement is replaced by an empty one, so the
        /// settings-based flags are still filled in.
        /// </summary>
        private void BuildExecutionOptions() {
            if (this.ExecutionOptions == null && base.connection != null) {
                CacheSettings settings = base.connection.GetConnectionInfo();
                EvdeFen.Sql.SqlCacheStatement cacheStatement = this.query.GetCache();
                cacheStatement = cacheStatement == null ? new EvdeFen.Sql.SqlCacheStatement(null) : cacheStatement;
                EvdeFen.Sql.SqlStatement statement = cacheStatement.GetCacheStatement();
                this.ExecutionOptions = new ParseOptions();
                // ModeFlags is 1 for schema-only, 3 for a query statement, 4 for get-deleted and 0
                // otherwise. CacheSelect switches to command behavior 2 for values up to 1.
                if (!cacheStatement.IsSchemaOnly()) {
                    if (statement is EvdeFen.Sql.SqlQueryStatement) {
                        this.ExecutionOptions.ModeFlags = 3;
                    }
                    else if (statement is EvdeFen.Sql.SqlGetDeletedStatement) {
                        this.ExecutionOptions.ModeFlags = 4;
                    }
                    else {
                        this.ExecutionOptions.ModeFlags = 0;
                    }
                }
                else {
                    this.ExecutionOptions.ModeFlags = 1;
                }
                // OptionFlags starts at 58 or 0, and drop-existing then adds bit 1. For example, a
                // kept schema with drop-existing gives 58 | 1 = 59, while altering the schema with
                // drop-existing gives 1.
                if (cacheStatement.IsKeepSchema() || !settings.AlterSchema) {
                    this.ExecutionOptions.OptionFlags = 58;
                }
                else {
                    this.ExecutionOptions.OptionFlags = 0;
                }
                if (cacheStatement.IsDropExisting() || settings.DropExisting) {
                    this.ExecutionOptions.OptionFlags |= 1;
                }
                // StateFlags combines independent bits: 1 for truncate, 2 for auto-truncating
                // strings and 4 for replacing invalid dates. With all three settings on, the value
                // is 7.
                this.ExecutionOptions.StateFlags = 0;
                if (cacheStatement.IsTruncate() || settings.WithTruncate) {
                    this.ExecutionOptions.StateFlags |= 1;
                }
                if (settings.AutoTruncateStrings) {
                    this.ExecutionOptions.StateFlags |= 2;
                }
                if (settings.ReplaceInvalidDatesWithNull) {
                    this.ExecutionOptions.StateFlags |= 4;
                }
                // Upper case takes precedence when both identifier-case settings are true.
                if (settings.StoresUpperCaseIdentifiers) {
                    this.ExecutionOptions.Level = 1;
                }
                else if (settings.StoresLowerCaseIdentifiers) {
                    this.ExecutionOptions.Level = 2;
                }
                else {
                    this.ExecutionOptions.Level = 0;
                }
                this.ExecutionOptions.Strict = false;
                this.ExecutionOptions.MaxLength = settings.BatchSize;
                this.ExecutionOptions.Limit = settings.TransactionSize;
                this.ExecutionOptions.Timeout = settings.CommandTimeout;
                // A null prefix lets RegisterExecution register this run and store its id here.
                this.ExecutionOptions.Prefix = null;
                // Trim is the inverse of ColumnNameIncludeVowels. CreateTransform treats Trim, or
                // a positive Retries value, as the signal to normalize column names.
                this.ExecutionOptions.Trim = (settings.ColumnNameIncludeVowels ? false : true);
                this.ExecutionOptions.Retries = settings.ColumnNameMaxSize;
                // Enabled is true only when no transaction id is given. ValidateQuery checks the
                // transaction size only in that case.
                this.ExecutionOptions.Enabled = Utilities.IsNullOrEmpty(cacheStatement.GetTransactionId());
                this.ExecutionOptions.Step = (settings.DisableBackup) ? 0 : 1;
                this.ExecutionOptions.Offset = settings.LongTextSize;
                this.ExecutionOptions.Recursive = true;
            }
        }
        
        /// <summary>
        /// Sets the cache catalog and schema on a qualifier and runs it over a parser wrapping the
        /// statement. The same statement object is returned, so the qualification is visible to
        /// every later GetCache caller.
        /// </summary>
        private EvdeFen.Sql.SqlCacheStatement QualifyCacheStatement(EvdeFen.Sql.SqlCacheStatement cacheStatement) {
            SchemaQualifier qualifier = new SchemaQualifier();
            qualifier.A(base.connection.GetCacheCatalog());
            qualifier.c(base.connection.GetCacheSchema());
            qualifier.U(7);
            EvdeFen.Sql.SqlParser parser = new EvdeFen.Sql.SqlParser(null, cacheStatement, EvdeFen.Sql.StatementType.CACHE);
            qualifier.Modify(parser);
            EvdeFen.Sql.SqlCacheStatement qualified = cacheStatement;
            return qualified;
        }
        
        /// <summary>
        /// The id is upper-cased, so ids that differ only in case name the same transaction. The
        /// access is connected and put into a transaction while the lock is held, so two handlers
        /// cannot open the same id at once. A duplicate id throws before any access is created.
        /// </summary>
        private EvdeFen.Sql.IResultSet OpenTransaction(string transactionId) {
            if (Utilities.IsNullOrEmpty(transactionId)) {
                throw ErrorFactory.O("ExecutionException", "Transaction Id was missing.", new object[0]);
            }
            bool lockTaken = false;
            System.Threading.Monitor.Enter(CacheQueryHandler.OpenTransactions, ref lockTaken);
            EvdeFen.Sql.IResultSet result;
            try {
                string key = Utilities.ToUpperInvariant(transactionId);
                if (CacheQueryHandler.OpenTransactions.ContainsKey(key)) {
                    throw ErrorFactory.O("ExecutionException", "Transaction [{0}] is already open.", new object[] {
                                transactionId});
                }
                // If Connect or BeginTransaction throws, nothing is added to the table and the
                // lock is still released by the finally.
                EvdeFen.Sql.IDataAccess access = base.connection.CreateCacheAccess(true);
                access.Connect();
                access.BeginTransaction();
                CacheQueryHandler.OpenTransactions.SetItem(key, access);
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(CacheQueryHandler.OpenTransactions);
                }
            }
            if (this.logger != null) {
                this.logger.Log(3, "", "The transaction '" + transactionId + "' is opened.");
            }
            // Opening, committing and rolling back return a row count of zero instead of data.
            result = new RowCountResultSet(0);
            return result;
        }
        
        /// <summary>
        /// Looks up the transaction under the lock and commits it. It then disconnects the access
        /// and removes the entry. An unknown id throws without changing the table.
        /// </summary>
        private EvdeFen.Sql.IResultSet CommitTransaction(string transactionId) {
            if (Utilities.IsNullOrEmpty(transactionId)) {
                throw ErrorFactory.O("ExecutionException", "Transaction Id was missing.", new object[0]);
            }
            bool lockTaken = false;
            System.Threading.Monitor.Enter(CacheQueryHandler.OpenTransactions, ref lockTaken);
            EvdeFen.Sql.IResultSet result;
            try {
                string key = Utilities.ToUpperInvariant(transactionId);
                EvdeFen.Sql.IDataAccess access;
                if (CacheQueryHandler.OpenTransactions.ContainsKey(key)) {
                    access = CacheQueryHandler.OpenTransactions.GetItem(key);
                }
                else {
                    throw ErrorFactory.O("ExecutionException", "The transaction [{0}] does not exist.", new object[] {
                                transactionId});
                }
                // If the commit or the disconnect throws, RemoveItem is skipped and the entry
                // stays in the table under that id.
                access.CommitTransaction();
                access.Disconnect();
                CacheQueryHandler.OpenTransactions.RemoveItem(key);
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(CacheQueryHandler.OpenTransactions);
                }
            }
            if (this.logger != null) {
                this.logger.Log(3, "", "The transaction '" + transactionId + "' is committed.");
            }
            result = new RowCountResultSet(0);
            return result;
        }
        
        /// <summary>
        /// Mirrors CommitTransaction but rolls back. The lookup, the disconnect, the removal and
        /// the error for an unknown id follow the same order.
        /// </summary>
        private EvdeFen.Sql.IResultSet RollbackTransaction(string transactionId) {
            if (Utilities.IsNullOrEmpty(transactionId)) {
                throw ErrorFactory.O("ExecutionException", "Transaction Id was missing.", new object[0]);
            }
            bool lockTaken = false;
            System.Threading.Monitor.Enter(CacheQueryHandler.OpenTransactions, ref lockTaken);
            EvdeFen.Sql.IResultSet result;
            try {
                string key = Utilities.ToUpperInvariant(transactionId);
                EvdeFen.Sql.IDataAccess access;
                if (CacheQueryHandler.OpenTransactions.ContainsKey(key)) {
                    access = CacheQueryHandler.OpenTransactions.GetItem(key);
                }
                else {
                    throw ErrorFactory.O("ExecutionException", "The transaction [{0}] does not exist.", new object[] {
                                transactionId});
                }
                access.RollbackTransaction();
                access.Disconnect();
                CacheQueryHandler.OpenTransactions.RemoveItem(key);
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(CacheQueryHandler.OpenTransactions);
                }
            }
            if (this.logger != null) {
                this.logger.Log(3, "", "The transaction '" + transactionId + "' is rollbacked.");
            }
            result = new RowCountResultSet(0);
            return result;
        }
        
        /// <summary>
        /// Builds an ALTER TABLE rename statement from the given table and new name, then renders
        /// it to SQL and parses it back into a query. It runs that query on the current data
        /// access, which can be an open transaction's access. Errors are logged and rethrown
        /// unchanged.
        /// </summary>
        private EvdeFen.Sql.IResultSet RenameTable(EvdeFen.Sql.SqlTable table, string newName) {
            if (table == null || Utilities.IsNullOrEmpty(table.GetName()) || Utilities.IsNullOrEmpty(newName)) {
                throw new System.Exception("Cannot rename table without original name and new name");
            }
            EvdeFen.Sql.AlterTableAction action = new EvdeFen.Sql.ReNameTableAction(new EvdeFen.Sql.SqlTable(newName));
            EvdeFen.Sql.SqlAlterTableStatement alterStatement = new EvdeFen.Sql.SqlAlterTableStatement(null);
            alterStatement.SetAlterTableAction(action);
            alterStatement.SetTable(table);
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            builder.SetStatement(alterStatement);
            EvdeFen.Sql.SQLQuery sqlQuery = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.Build()), 1, null, null);
            if (this.logger != null) {
                this.logger.Log(4, "", "Executing SQL: '" + sqlQuery.GetQuery().GetOriginal() + "'.");
            }
            EvdeFen.Sql.IResultSet executed;
            try {
                executed = this.GetDataAccess().ExecuteQuery(sqlQuery, new EvdeFen.Sql.QueryParameterCollection(), 0);
                if (this.logger != null) {
                    this.logger.Log(3, "", "Executed SQL: '" + sqlQuery.GetQuery().GetOriginal() + "'.");
                }
            }
            catch (System.Exception ex) {
                if (this.logger != null) {
                    this.logger.Log(1, "", "Error: " + Utilities.GetExceptionMessage(ex));
                }
                throw;
            }
            EvdeFen.Sql.IResultSet result = executed;
            return result;
        }
        
        /// <summary>
        /// Runs plain SQL through a new statement on the same connection. Cache mode 1 is set only
        /// when that statement is a QueryResultBase.
        /// </summary>
        private EvdeFen.Sql.IResultSet ExecuteSql(string sql, EvdeFen.Sql.QueryParameterCollection queryParameters, int commandBehavior) {
            DataStatementBase statement = new StatementFactory().CreateField(base.connection, 1, sql);
            if (statement is QueryResultBase) {
                ((QueryResultBase)statement).SetCacheMode(1);
            }
            statement.SetBehavior(commandBehavior);
            EvdeFen.Sql.IResultSet result = statement.Execute(queryParameters);
            return result;
        }
        
        /// <summary>
        /// Runs the rendered select and wraps its results in several layers: metadata, then
        /// transform, then the trial limit. The outermost wrapper is passed to the bulk transfer,
        /// which writes the rows to the cache table. The returned status row summarizes that
        /// transfer, and the results are always closed afterwards with any close error ignored.
        /// </summary>
        private EvdeFen.Sql.IResultSet CacheSelect() {
            QueryOptions transfer = this.GetBulkTransfer();
            EvdeFen.Sql.SqlCacheStatement cacheStatement = this.query.GetCache();
            EvdeFen.Sql.SqlQueryStatement selectStatement = (EvdeFen.Sql.SqlQueryStatement)cacheStatement.GetCacheStatement();
            int commandBehavior = base.behavior;
            // Mode flags 0 and 1 force command behavior 2, in place of the handler's own behavior.
            if (this.ExecutionOptions.ModeFlags <= 1) {
                commandBehavior = 2;
            }
            ColumnInfoCollection columns = null;
            bool hasSchema = this.ExecutionOptions.HasModeFlag(1);
            if (hasSchema) {
                EvdeFen.Sql.SqlTable sourceTable = selectStatement.GetTable();
                string key = Utilities.ToLowerInvariant(sourceTable.GetFullName());
                // The column list for a table is fetched from the connection once and then reused
                // from columnCache on this handler.
                if (!this.columnCache.ContainsKey(key)) {
                    this.columnCache.SetItem(key, new ColumnInfoCollection(base.connection.GetColumns(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName())));
                }
                columns = this.columnCache.GetItem(key);
            }
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            builder.SetBuildOptions(base.connection.BuildRebuildOptions());
            builder.SetStatement(selectStatement);
            string sql = builder.Build();
            EvdeFen.Sql.IResultSet results = this.ExecuteSql(sql, this.parameters, commandBehavior);
            // The metadata wrapper is added only when it has something to apply: schema columns, a
            // positive LongTextSize offset or explicit column definitions.
            if (hasSchema || this.ExecutionOptions.Offset > 0 || (this.columnDefinitions != null && this.columnDefinitions.Size() > 0)) {
                results = new MetadataResultSet(results, columns, this.columnDefinitions, this.ExecutionOptions.Offset);
            }
            // CreateTransform is given the transfer because it can query the dialect for an
            // identifier pattern. A null listener means the rows reach the transfer unchanged.
            ITransformListener listener = this.CreateTransform(transfer);
            if (listener != null) {
                EvdeFen.Sql.SqlParser parser = new EvdeFen.Sql.SqlParser(sql, selectStatement, EvdeFen.Sql.StatementType.SELECT);
                results = new TransformResultSet(listener, parser, results);
            }
            try {
                // A positive connection index adds a TrialResultSet wrapper around everything
                // built so far.
                if (base.connection.connectionIndex > 0) {
                    results = new TrialResultSet(results, base.connection.connectionIndex);
                }
                ResultAccumulator accumulator = transfer.TransferData(results, cacheStatement.GetTable(), this.ExecutionOptions);
                EvdeFen.Sql.IResultSet status = CacheQueryHandler.CreateStatusResult(accumulator, base.connection);
                return status;
            }
            catch (System.Exception ex) {
                if (this.logger != null) {
                    this.logger.Log(0, "", "Cache failed: " + Utilities.GetExceptionMessage(ex));
                }
                throw;
            }
            finally {
                try {
                    if (results != null) {
                        results.Close();
                    }
                }
                catch (System.Exception) {
                }
            }
        }
        
        /// <summary>
        /// First checks that the destination table exists by reading its columns. Any failure or an
        /// empty column list is treated as missing, and in that case the method logs it and returns
        /// a status with an empty accumulator instead of throwing. Otherwise it runs the rendered
        /// get-deleted SQL and hands its rows to the bulk transfer.
        /// </summary>
        public EvdeFen.Sql.IResultSet GetDeleted() {
            EvdeFen.Sql.SqlCacheStatement cacheStatement = this.query.GetCache();
            EvdeFen.Sql.ColumnInfo[] columns = null;
            try {
                EvdeFen.Sql.SqlTable table = cacheStatement.GetTable();
                columns = this.GetDataAccess().GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
            }
            catch (System.Exception) {
                columns = null;
            }
            if (columns == null || columns.Length == 0) {
                if (this.logger != null) {
                    this.logger.Log(2, "", "Skipping GetDeleted: The Destination table does not exist.");
                }
                return CacheQueryHandler.CreateStatusResult(new ResultAccumulator(), base.connection);
            }
            QueryOptions transfer = this.GetBulkTransfer();
            EvdeFen.Sql.SqlGetDeletedStatement deletedStatement = (EvdeFen.Sql.SqlGetDeletedStatement)cacheStatement.GetCacheStatement();
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            builder.SetBuildOptions(base.connection.BuildRebuildOptions());
            builder.SetStatement(deletedStatement);
            string sql = builder.Build();
            EvdeFen.Sql.IResultSet results = this.ExecuteSql(sql, this.parameters, base.behavior);
            try {
                ResultAccumulator accumulator = transfer.TransferData(results, cacheStatement.GetTable(), this.ExecutionOptions);
                EvdeFen.Sql.IResultSet status = CacheQueryHandler.CreateStatusResult(accumulator, base.connection);
                return status;
            }
            catch (System.Exception ex) {
                if (this.logger != null) {
                    this.logger.Log(0, "", "Delete from Cache failed: " + Utilities.GetExceptionMessage(ex));
                }
                throw;
            }
            finally {
                try {
                    if (results != null) {
                        results.Close();
                    }
                }
                catch (System.Exception) {
                }
            }
        }
        
        /// <summary>
        /// UnregisterExecution does not clear the prefix. Later calls with the same options object
        /// therefore return null until the options are rebuilt.
        /// </summary>
        private string RegisterExecution() {
            if (!Utilities.IsNullOrEmpty(this.ExecutionOptions.Prefix)) {
                return null;
            }
            string registrationId = StatementRegistry.RegisterStatement(this, FlexibleDateTime.Now());
            StatementRegistry.SetFlag(registrationId, true);
            this.ExecutionOptions.Prefix = registrationId;
            string result = registrationId;
            return result;
        }
        
        private void UnregisterExecution(string registrationId) {
            if (!Utilities.IsNullOrEmpty(registrationId)) {
                StatementRegistry.RemoveEntry(registrationId);
            }
        }
        
        /// <summary>
        /// An explicitly set or transaction access wins, and it must also be a QueryOptions.
        /// Otherwise the access created in PrepareStatement is used. Neither case falls back to the
        /// other when a cast fails.
        /// </summary>
        private QueryOptions GetBulkTransfer() {
            if (this.dataAccess != null) {
                if (this.dataAccess is QueryOptions) {
                    QueryOptions transfer = (QueryOptions)this.dataAccess;
                    return transfer;
                }
                else {
                    throw new System.Exception("Unable to cast the DataContext to IBulkTransfer");
                }
            }
            if (this.bulkTransfer == null) {
                throw new System.Exception("Unable to cast the DataContext to IBulkTransfer");
            }
            return this.bulkTransfer;
        }
        
        /// <summary>
        /// Same preference as GetBulkTransfer, but it requires the IDataAccess side. RenameTable
        /// and GetDeleted use it to run plain queries.
        /// </summary>
        private EvdeFen.Sql.IDataAccess GetDataAccess() {
            EvdeFen.Sql.IDataAccess access;
            if (this.dataAccess != null) {
                access = this.dataAccess;
            }
            else {
                if (!(this.bulkTransfer is EvdeFen.Sql.IDataAccess)) {
                    throw new System.Exception("Unable to cast the Transfer to IDataAccess");
                }
                access = ((EvdeFen.Sql.IDataAccess)this.bulkTransfer);
            }
            return access;
        }
        
        /// <summary>
        /// Returns null for an empty id or an unknown one. PrepareStatement turns that null into an
        /// error. Returning from inside the try still releases the lock through the finally.
        /// </summary>
        private EvdeFen.Sql.IDataAccess FindTransaction(string transactionId) {
            if (!Utilities.IsNullOrEmpty(transactionId)) {
                string key = Utilities.ToUpperInvariant(transactionId);
                bool lockTaken = false;
                try {
                    System.Threading.Monitor.Enter(CacheQueryHandler.OpenTransactions, ref lockTaken);
                    if (CacheQueryHandler.OpenTransactions.ContainsKey(key)) {
                        EvdeFen.Sql.IDataAccess access = CacheQueryHandler.OpenTransactions.GetItem(key);
                        return access;
                    }
                }
                finally {
                    if (lockTaken) {
                        System.Threading.Monitor.Exit(CacheQueryHandler.OpenTransactions);
                    }
                }
            }
            return null;
        }
        
        /// <summary>
        /// Builds the row/column listener for a cache select. A name transform is added when names
        /// must be shortened or changed (Retries &gt; 0 or Trim), or when the transfer is the
        /// dialect type. When a listener was set, both are chained with the set listener first, so
        /// it sees the source columns before names are rewritten. With neither condition, the set
        /// listener, or null, is returned unchanged.
        /// </summary>
        private ITransformListener CreateTransform(QueryOptions transfer) {
            ITransformListener listener = this.transform;
            bool normalizeNames = this.ExecutionOptions.Retries > 0 || this.ExecutionOptions.Trim;
            bool isDialect = transfer is EvdeFenSqlDialect;
            if (normalizeNames || isDialect) {
                ColumnNameTransform nameTransform = new ColumnNameTransform();
                if (normalizeNames) {
                    nameTransform.SetRowLimit(this.ExecutionOptions.Retries);
                    nameTransform.SetKeepCase(this.ExecutionOptions.Trim);
                }
                if (isDialect) {
                    // For the dialect, the identifier pattern is read from its system info table.
                    // A failed lookup is only logged, and the name transform then runs without a
                    // pattern.
                    string pattern = null;
                    string sql = "SELECT [VALUE] FROM [SYS_SQLINFO] WHERE [NAME] = \'IDENTIFIER_PATTERN\'";
                    EvdeFen.Sql.SQLQuery patternQuery = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sql), 1, null, null);
                    EvdeFen.Sql.IResultSet patternResults = null;
                    try {
                        patternResults = ((EvdeFenSqlDialect)transfer).ExecuteQuery(patternQuery, null, 0);
                        if (patternResults.Next()) {
                            pattern = (string)patternResults.GetValue(0, 16);
                        }
                    }
                    catch (System.Exception ex) {
                        if (this.logger != null) {
                            this.logger.Log(3, "", "Unable to get the identifier pattern to normalize the column name, error: {0}", new string[] {
                                        Utilities.GetExceptionMessage(ex)});
                        }
                    }
                    finally {
                        try {
                            patternResults.Close();
                        }
                        catch (System.Exception) {
                        }
                    }
                    if (!Utilities.IsNullOrEmpty(pattern)) {
                        nameTransform.SetIdentifierPattern(pattern);
                    }
                }
                if (listener != null) {
                    ITransformListener chained = new ChainedTransform(listener, nameTransform);
                    listener = chained;
                }
                else {
                    listener = nameTransform;
                }
            }
            return listener;
        }
        
        /// <summary>
        /// Describes the outcome of one transfer as a single row with four columns: the latest
        /// record time, the affected-row count, and the error code and message. The error columns
        /// are filled only when the accumulator holds an error. The same count is also set as rows
        /// affected on the result.
        /// </summary>
        private static PagedResultSet CreateStatusResult(ResultAccumulator accumulator, ConnectionBase connection) {
            EvdeFen.Sql.SqlStatement statement = new EvdeFen.Sql.SqlSelectStatement(null);
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            columns.Add(CacheQueryHandler.CreateColumn("LAST_RECORD_MAX_TIME", 6, 0));
            columns.Add(CacheQueryHandler.CreateColumn("AFFECTED_ROWS", 11, 0));
            columns.Add(CacheQueryHandler.CreateColumn("LAST_ERROR_CODE", 16, 50));
            columns.Add(CacheQueryHandler.CreateColumn("LAST_ERROR_MESSAGE", 16, 2000));
            statement.SetColumns(columns);
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            ResultRow row = RecordFactory.CreateEmpty();
            // The time is formatted only when the accumulator holds one; otherwise the column is
            // null. An empty accumulator, as returned by GetDeleted when the table is missing,
            // gives a null time and a zero count.
            row.Tn("LAST_RECORD_MAX_TIME", accumulator.Result == null ? null : accumulator.Result.Format(""));
            row.Tn("AFFECTED_ROWS", string.Concat(accumulator.Count));
            if (accumulator.Error != null) {
                row.Tn("LAST_ERROR_CODE", "");
                row.Tn("LAST_ERROR_MESSAGE", Utilities.GetExceptionMessage(accumulator.Error));
            }
            rows.Add(row);
            PagedResultSet resultSet = new PagedResultSet(statement, connection, null);
            resultSet.SetRows(rows);
            resultSet.SetRowsAffected(accumulator.Count);
            resultSet.SetSingleTable(false);
            resultSet.SetUseTableAlias(true);
            resultSet.SetCacheEnabled(false);
            resultSet.InitializeCache();
            PagedResultSet result = resultSet;
            return result;
        }
        
        /// <summary>
        /// Builds a named column with metadata of the given type and size, keeping the name as its
        /// original name as well.
        /// </summary>
        private static EvdeFen.Sql.SqlColumn CreateColumn(string name, int dataType, int size) {
            EvdeFen.Sql.SqlGeneralColumn column = new EvdeFen.Sql.SqlGeneralColumn(name);
            EvdeFen.Sql.SqlColumnMeta meta = new EvdeFen.Sql.SqlColumnMeta(new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", name, name, dataType, 0, size, 0, 0, false, false, false, true, true, false, false, null, null, null));
            meta.OriginalName = name;
            column.SetMetadata(meta);
            EvdeFen.Sql.SqlColumn result = column;
            return result;
        }
    }
    
    /// <summary>
    /// Forward-only result-set wrapper that passes each source row to a listener. The listener can
    /// keep the row, drop it or replace it with several rows, and can also rename or reshape the
    /// columns through GetMetadata.
    /// </summary>
    internal sealed class TransformResultSet : EvdeFen.Sql.IResultSet
    {
        private EvdeFen.Sql.SqlParser query = null;
        
        private ITransformListener listener = null;
        private EvdeFen.Sql.IResultSet source;
        private EvdeFen.Sql.ColumnInfo[] columns;
        /// <summary>
        /// Rows produced from one source row and not yet returned. rowIndex is the position of the
        /// row currently returned from this array.
        /// </summary>
        private EvdeFen.Sql.TransformRow[] pendingRows;
        private EvdeFen.Sql.TransformEventArgs eventArgs;
        
        /// <summary>
        /// Buffer sized from the source column count. ReadValues refills and returns this same
        /// array instance for each source row.
        /// </summary>
        private object[] values;
        
        private int rowIndex = -1;
        
        private EvdeFen.Sql.TransformRow currentRow;
        
        public TransformResultSet(ITransformListener transformListener, EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.IResultSet sourceResults) {
            this.query = parser;
            this.listener = transformListener;
            this.source = sourceResults;
            this.eventArgs = new EvdeFen.Sql.TransformEventArgs(this.query, this.source.GetMetadata());
            this.values = new object[this.source.GetMetadata().Length];
        }
        
        /// <summary>
        /// Only forward movement is supported; Previous and Absolute always return false.
        /// </summary>
        public bool Previous() {
            bool moved = false;
            return moved;
        }
        
        /// <summary>
        /// Serves any pending expanded rows first, then reads source rows until the listener keeps
        /// or produces at least one. A null TransformedRows means the original row is returned. An
        /// empty array drops the row and the next source row is read. A non-empty array is returned
        /// one row per call. For example, if a source row expands to 3 rows, this call returns
        /// index 0, the next two return 1 and 2, and the fourth finds 3 not below 3, clears the
        /// array and reads the source again.
        /// </summary>
        public bool Next() {
            this.currentRow = null;
            if (this.pendingRows != null) {
                if ((this.rowIndex = this.rowIndex + 1) < this.pendingRows.Length) {
                    this.currentRow = this.pendingRows[this.rowIndex];
                    return true;
                }
                this.pendingRows = null;
                this.rowIndex = -1;
            }
            while (this.source.Next()) {
                // The event args and their row object are reused across rows. Only the values are
                // replaced, and the listener result is reset before each call.
                if (this.eventArgs.Row == null) {
                    this.eventArgs.Row = new EvdeFen.Sql.TransformRow(this.ReadValues());
                }
                else {
                    this.eventArgs.Row.Values = this.ReadValues();
                }
                this.eventArgs.TransformedRows = null;
                this.listener.OnTransformed(this.eventArgs);
                if (this.eventArgs.TransformedRows == null) {
                    this.currentRow = this.eventArgs.Row;
                    return true;
                }
                else {
                    if (this.eventArgs.TransformedRows.Length == 0) {
                        continue;
                    }
                    this.pendingRows = this.eventArgs.TransformedRows;
                    this.rowIndex = 0;
                    this.currentRow = this.pendingRows[0];
                    return true;
                }
            }
            return false;
        }
        
        public bool Absolute(int row) {
            bool moved = false;
            return moved;
        }
        
        public void Close() {
            this.source.Close();
        }
        
        /// <summary>
        /// OnTransforming runs only on the first call. Its output is cached, falling back to the
        /// source metadata when the listener sets no transformed columns.
        /// </summary>
        public EvdeFen.Sql.ColumnInfo[] GetMetadata() {
            if (this.columns == null) {
                this.listener.OnTransforming(this.eventArgs);
                this.columns = (this.eventArgs.TransformedColumns == null) ? this.source.GetMetadata() : this.eventArgs.TransformedColumns;
            }
            EvdeFen.Sql.ColumnInfo[] metadata = this.columns;
            return metadata;
        }
        
        /// <summary>
        /// Reads from the current row, which is null before the first successful Next and after
        /// Next returns false.
        /// </summary>
        public object GetValue(int index) {
            object value = this.currentRow.Values[index];
            return value;
        }
        
        public object GetValue(int index, int dataType) {
            throw new System.Exception("Transform does not support getting value with specified type");
        }
        
        /// <summary>
        /// Any failure while building the metadata is reported as zero columns instead of being
        /// thrown.
        /// </summary>
        public int GetColumnCount() {
            try {
                return this.GetMetadata().Length;
            }
            catch (System.Exception) {
            }
            return 0;
        }
        
        public int GetRowsAffected() {
            int rowsAffected = this.source.GetRowsAffected();
            return rowsAffected;
        }
        
        public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher) {
        }
        
        /// <summary>
        /// Copies the values of every source column in ordinal order into the shared buffer.
        /// </summary>
        private object[] ReadValues() {
            int count = this.values.Length;
            for (int index = 0; index < count; index++) {
                this.values[index] = this.source.GetValue(index);
            }
            object[] result = this.values;
            return result;
        }
    }
    
    /// <summary>
    /// Combines two listeners. Column changes flow through both of them in order, while row events
    /// go only to the first.
    /// </summary>
    internal sealed class ChainedTransform : ITransformListener
    {
        private ItemList<ITransformListener> listeners = null;
        
        public ChainedTransform(ITransformListener first, ITransformListener second) {
            this.listeners = new ItemList<ITransformListener>();
            this.listeners.Add(first);
            this.listeners.Add(second);
        }
        
        /// <summary>
        /// Each listener receives the columns produced by the one before it; a listener that sets
        /// nothing passes on its input. The result is the last non-null output, or null when no
        /// listener changed anything, so TransformResultSet then keeps the source columns.
        /// </summary>
        public void OnTransforming(EvdeFen.Sql.TransformEventArgs args) {
            if (this.listeners == null) {
                return;
            }
            EvdeFen.Sql.ColumnInfo[] transformed = null;
            EvdeFen.Sql.TransformEventArgs current = new EvdeFen.Sql.TransformEventArgs(args.Query, args.Columns);
            SourceEnumerator<ITransformListener> enumerator = this.listeners.GetTypedEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    ITransformListener listener = enumerator.Current;
                    listener.OnTransforming(current);
                    if (current.TransformedColumns != null) {
                        transformed = current.TransformedColumns;
                        current = new EvdeFen.Sql.TransformEventArgs(args.Query, transformed);
                    }
                    else {
                        current = new EvdeFen.Sql.TransformEventArgs(args.Query, current.Columns);
                    }
                }
            }
            finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            args.TransformedColumns = transformed;
        }
        
        /// <summary>
        /// Only the listener at index 0 receives the row event. In CreateTransform that is the
        /// externally set listener, and the name transform's row handler is empty.
        /// </summary>
        public void OnTransformed(EvdeFen.Sql.TransformEventArgs args) {
            if (this.listeners == null) {
                return;
            }
            if (this.listeners.CountItems() > 0) {
                (this.listeners.GetItem(0)).OnTransformed(args);
            }
        }
    }
    
    /// <summary>
    /// Rewrites column names in the metadata only; rows are left untouched. It can shorten names to
    /// a maximum length and keep them unique, apply the keep-case rule, and sanitize them against
    /// an identifier pattern.
    /// </summary>
    internal sealed class ColumnNameTransform : ITransformListener
    {
        /// <summary>
        /// Maximum name length passed to the normalizer. Zero or less means no length limit.
        /// </summary>
        private int maxNameLength = 0;
        
        private bool keepCase = false;
        private string identifierPattern = null;
        
        public ColumnNameTransform() {
        }
        
        public void SetRowLimit(int limit) {
            this.maxNameLength = limit;
        }
        
        public void SetKeepCase(bool value) {
            this.keepCase = value;
        }
        
        public void SetIdentifierPattern(string pattern) {
            this.identifierPattern = pattern;
        }
        
        /// <summary>
        /// With no length limit, keepCase false and no pattern, the input columns are passed
        /// through as they are. Otherwise a new column array of the same length is built, taking
        /// each column's alias, or its name when the alias is null, as the starting name.
        /// </summary>
        public void OnTransforming(EvdeFen.Sql.TransformEventArgs args) {
            if (this.maxNameLength <= 0 && (!this.keepCase) && Utilities.IsNullOrEmpty(this.identifierPattern)) {
                args.TransformedColumns = args.Columns;
                return;
            }
            else {
                int count = args.Columns.Length;
                args.TransformedColumns = new EvdeFen.Sql.ColumnInfo[count];
                CharPattern pattern = null;
                TypedHashtable<string, string> usedNames = null;
                EvdeFen.Sql.SqlTable table = null;
                for (int index = 0; index < count; index++) {
                    EvdeFen.Sql.ColumnInfo column = args.Columns[index];
                    string name = (column.GetColumnAlias() == null) ? column.GetColumnName() : column.GetColumnAlias();
                    // Every normalized name is recorded under a key made from a shared placeholder
                    // table's full name and the lower-cased name in brackets. The normalizer
                    // receives these recorded names, so later columns are checked against the
                    // names already produced.
                    if (this.maxNameLength > 0 || this.keepCase) {
                        if (usedNames == null) {
                            usedNames = new TypedHashtable<string, string>();
                        }
                        if (table == null) {
                            table = new EvdeFen.Sql.SqlTable("");
                        }
                        name = ColumnNameNormalizer.NormalizeName(usedNames, table, name, this.maxNameLength, this.keepCase);
                        usedNames.SetItem(table.GetFullName() + "[" + Utilities.ToLowerInvariant(name) + "]", name);
                    }
                    // Pattern sanitizing runs after normalization, so it can still change a name
                    // that was already made unique. The compiled pattern is created once per call
                    // and reused for the remaining columns.
                    if (!Utilities.IsNullOrEmpty(this.identifierPattern)) {
                        if (pattern == null) {
                            pattern = new CharPattern(this.identifierPattern);
                        }
                        name = pattern.Sanitize(name);
                    }
                    // The new metadata keeps the column's ordinal, table name, table alias and
                    // original column name, and carries the rewritten name.
                    args.TransformedColumns[index] = EvdeFen.Sql.MetaInfo.CreateFrom(column.GetOrdinal(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), name, column);
                }
            }
        }
        
        /// <summary>
        /// Intentionally empty; this listener changes names only and leaves row values as they are.
        /// </summary>
        public void OnTransformed(EvdeFen.Sql.TransformEventArgs args) {
        }
    }
}
