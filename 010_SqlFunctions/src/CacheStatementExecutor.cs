/*
 * Runs CACHE statements. Each one either opens, commits or rolls back a named transaction, renames
 * a table, or streams a source query's rows into a destination table and returns a one-row
 * summary. ResolveTable builds the import Options from the context's cache settings and the
 * statement's flags. OnPrepared checks them, ApplyRewrites binds a transaction connection or one
 * of the executor's own, and ReadResult dispatches the work. Named transactions live in a static
 * table keyed by a normalized id, so a transaction opened by one executor can be used, committed
 * or rolled back by another. Reset disconnects the executor's own connection.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal class CacheStatementExecutor : DataQueryBase
	{
		/// <summary>
		/// Import settings that InitializeOptions builds once per parser and that are passed to the
		/// row mapper. SetParser clears them so the next ResolveTable rebuilds them. Prefix also
		/// holds the id of the entry registered for the running statement.
		/// </summary>
		public ImportOptions Options;

		/// <summary>
		/// Connection of a named transaction taken from TransactionConnections. When set, it is
		/// used before rowMapper both for writing rows and for running the rename.
		/// </summary>
		private IDataAccess transactionAccess;

		/// <summary>
		/// When set, source queries and source column lookups run on this connection instead of
		/// through a new command from CommandFactory.
		/// </summary>
		private IDataAccess sourceAccess;

		/// <summary>
		/// Connection this executor opened itself in ApplyRewrites when no transaction applies.
		/// Reset disconnects and clears it.
		/// </summary>
		private ISqlRowMapper rowMapper;

		/// <summary>
		/// Optional caller transform. CreateTransform puts it first, ahead of the column-name
		/// transformer.
		/// </summary>
		private ITransformEvents resultTransform;

		/// <summary>
		/// When non-empty, CacheSelect wraps the source rows in MetadataResultSet2 with these
		/// definitions.
		/// </summary>
		private SqlCollection<SqlColumnDefinition> columnDefinitions;

		/// <summary>
		/// Source column lists keyed by StringUtil.XT of the table's full name. They are kept for
		/// the life of the instance, so caching the same table again skips the metadata lookup.
		/// </summary>
		private TypedHashtable<string, ColumnInfoCollection> tableColumns = new TypedHashtable<string, ColumnInfoCollection>();

		/// <summary>
		/// Open named transactions shared by every executor in the process, keyed by StringUtil.XJ
		/// of the id. Every read and write of this table locks on it.
		/// </summary>
		public static TypedHashtable<string, IDataAccess> TransactionConnections = new TypedHashtable<string, IDataAccess>();

		public CacheStatementExecutor() : this(true)
		{
		}

		/// <summary>
		/// firstRun only matters in OnPrepared, where it turns on the provider permission check for
		/// CACHE.
		/// </summary>
		public CacheStatementExecutor(bool firstRun)
		{
			isFirstRun = firstRun;
		}

		public void SetTransactionAccess(IDataAccess access)
		{
			transactionAccess = access;
		}

		public void SetResultTransform(ITransformEvents transform)
		{
			resultTransform = transform;
		}

		public void SetColumnDefinitions(SqlCollection<SqlColumnDefinition> definitions)
		{
			columnDefinitions = definitions;
		}

		public override void SetParser(SqlParser sqlParser)
		{
			base.SetParser(sqlParser);
			// InitializeOptions returns early while Options is set, so clearing it here makes the
			// next ResolveTable build settings for the new statement.
			Options = null;
		}

		public override void ResolveTable()
		{
			base.ResolveTable();
			// OnPrepared reads Options.PageSize, so ResolveTable has to run before OnPrepared, or
			// Options may still be null.
			InitializeOptions();
		}

		public override void Reset()
		{
			// Only the executor's own connection is disconnected. A transaction connection stays
			// open because TransactionConnections owns it.
			if (rowMapper is IDataAccess)
			{
				((IDataAccess)rowMapper).Disconnect();
			}
			rowMapper = null;
			base.Reset();
		}

		protected internal override void OnPrepared()
		{
			base.OnPrepared();
			// The permission check runs only when the executor was built with firstRun true, which
			// is what the default constructor passes.
			if (isFirstRun && !base.context.HasProviderPermission(OperationFlags.CacheFlag))
			{
				throw ErrorFactory.o("CacheStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "CACHE" });
			}
			if (parser == null)
			{
				throw ErrorFactory.o("ExecutionException", "Invalid query [{0}].", new object[] { "<NULL>" });
			}
			if (parser.GetCache() == null)
			{
				throw ErrorFactory.o("ExecutionException", "Invalid query [{0}].", new object[] { parser.GetOriginal() });
			}
			SqlCacheStatement cacheStatement = parser.GetCache();
			SqlStatement innerStatement = cacheStatement.GetCacheStatement();
			if (innerStatement == null)
			{
				// A statement with no inner query is valid only in its rename or transaction
				// forms.
				if (!cacheStatement.IsRenameStatement() && !cacheStatement.IsTransactionStatement())
				{
					throw ErrorFactory.o("ExecutionException", "Invalid query [{0}].", new object[] { parser.GetOriginal() });
				}
			}
			else
			{
				// The accepted forms are a get-deleted statement, or a plain select on exactly one
				// table. For example, a select joining two tables has GetTables().Size() of 2 and
				// is rejected, and so is SELECT INTO, even on one table.
				bool unsupported = !(innerStatement is SqlGetDeletedStatement) && (!(innerStatement is SqlSelectStatement) || ((SqlSelectStatement)innerStatement).GetTables().Size() != 1 || innerStatement is SqlSelectIntoStatement);
				if (unsupported)
				{
					throw ErrorFactory.o("ExecutionException", "Unsupported cache query: {0}", new object[] { DataQueryBase.CreateSqlBuilder().Build(innerStatement) });
				}
				// PageSize comes from the BatchSize setting and must be at least 1, so a setting
				// of 0 fails here.
				if (Options.PageSize < 1)
				{
					throw new Exception(ErrorFactory.W("Invalid batch size: [{0}]", new object[] { Options.PageSize }));
				}
				// Timeout comes from TransactionSize and is checked only when Options.Enabled is
				// true. A value of -1 passes and -2 fails.
				if (Options.Enabled && Options.Timeout < -1)
				{
					throw new Exception(ErrorFactory.W("Invalid transaction size: [{0}]", new object[] { Options.Timeout }));
				}
			}
		}

		protected internal override void ApplyRewrites()
		{
			SqlCacheStatement cacheStatement = parser.GetCache();
			string transactionId = cacheStatement.GetTransactionId();
			// Open, commit and rollback need no connection here, because ReadResult works on
			// TransactionConnections directly.
			if (cacheStatement.IsTransactionStatement())
			{
				return;
			}
			if (StringUtil.Xh(transactionId))
			{
				// A connection is opened only when no transaction connection was supplied and none
				// exists yet, so repeated calls reuse the first one. The cast requires the query
				// builder to also be an ISqlRowMapper; otherwise it throws before Connect.
				if (transactionAccess == null && rowMapper == null)
				{
					IDataAccess access = base.context.GetQueryBuilder(true);
					rowMapper = (ISqlRowMapper)access;
					access.Connect();
				}
			}
			else
			{
				// The id must name a transaction already opened by OpenCacheTransaction in this
				// process; an unknown id fails here, before any rows are read.
				transactionAccess = FindTransaction(transactionId);
				if (transactionAccess == null)
				{
					throw ErrorFactory.o("ExecutionException", "The transaction [{0}] does not exist.", new object[] { transactionId });
				}
			}
		}

		protected internal override IResultSet ReadResult()
		{
			// Table names are qualified with the cache catalog and schema before dispatch. The
			// checks run in a fixed order, so the transaction and rename forms are handled before
			// the inner statement's type is looked at.
			SqlCacheStatement cacheStatement = QualifyStatement(parser.GetCache());
			SqlStatement innerStatement = cacheStatement.GetCacheStatement();
			string transactionId = cacheStatement.GetTransactionId();
			// RegisterEntry may store an entry id in Options.Prefix. The finally block passes that
			// id to UnregisterEntry, so the entry and prefix are cleared even when a branch
			// throws.
			string entryId = RegisterEntry();
			try
			{
				if (cacheStatement.IsOpenTransaction())
				{
					return OpenCacheTransaction(transactionId);
				}
				if (cacheStatement.IsCommitTransaction())
				{
					return CommitCacheTransaction(transactionId);
				}
				if (cacheStatement.IsRollbackTransaction())
				{
					return RollbackCacheTransaction(transactionId);
				}
				if (cacheStatement.IsRenameStatement())
				{
					return RenameTable(cacheStatement.GetTable(), cacheStatement.GetNewTableName());
				}
				if (innerStatement is SqlSelectStatement)
				{
					return CacheSelect();
				}
				if (innerStatement is SqlGetDeletedStatement)
				{
					return GetMode();
				}
				// Reached only by an inner statement that is neither a select nor a get-deleted,
				// which OnPrepared already rejects.
				throw ErrorFactory.o("CacheStatement", "Unsupported cache query: {0}", new object[] { DataQueryBase.CreateSqlBuilder().Build(cacheStatement.GetCacheStatement()) });
			}
			finally
			{
				UnregisterEntry(entryId);
			}
		}

		protected internal override IResultSet WrapResult(IResultSet result)
		{
			// The row count is read from the result before the base class wraps it. Cache
			// statements log it at level 1, and other statements go through the helper only when
			// the context is offline.
			long rowCount = DataConnectionHelper.GetRecordCount(result);
			if (parser.GetCache() != null)
			{
				base.context.WriteLog(LogMessages.Format("Cache: {0} rows inserted or updated.", new object[] { rowCount }), 1, "META", "Cache ");
			}
			else if (base.context.IsOffline())
			{
				DataConnectionHelper.LogQueryResult((IDataSession)base.context, parser, mode, rowCount, startTicks);
			}
			result = base.WrapResult(result);
			QueryResultState state = base.context.GetSqlDialect();
			// The wrapped result is registered with the dialect's state together with the resolved
			// table info and parser.
			state.SetSources(base.ResolveTableInfo(), parser, result);
			return result;
		}

		private void InitializeOptions()
		{
			// Returns early while Options is set or no context exists yet, so settings are built
			// at most once per parser.
			if (Options != null || base.context == null)
			{
				return;
			}
			ReplicationOptions settings = base.context.CreateCacheSettings();
			// A fixed default is used for the temp table suffix when StringUtil.Xh holds for the
			// configured one; Options.Culture receives it below.
			if (StringUtil.Xh(settings.TempTableSuffix))
			{
				settings.TempTableSuffix = "evdefen_cache_temporary_table";
			}
			SqlCacheStatement cacheStatement = parser.GetCache();
			// A fresh SqlCacheStatement stands in when the parser has no cache statement, so the
			// flag reads below have a non-null target.
			cacheStatement = cacheStatement == null ? new SqlCacheStatement((Dialect)null) : cacheStatement;
			SqlStatement innerStatement = cacheStatement.GetCacheStatement();
			Options = new ImportOptions();
			// The schema-only case is checked first, so it wins over the inner statement's type.
			// ParseFlags is 1 for schema-only, 3 for queries, 4 for get-deleted and 0 otherwise.
			// CacheSelect forces query mode 2 when the value is 1 or less.
			if (cacheStatement.IsSchemaOnly())
			{
				Options.ParseFlags = 1;
			}
			else if (innerStatement is SqlQueryStatement)
			{
				Options.ParseFlags = 3;
			}
			else if (innerStatement is SqlGetDeletedStatement)
			{
				Options.ParseFlags = 4;
			}
			else
			{
				Options.ParseFlags = 0;
			}
			// For example, with schema alteration allowed and keep-schema off the value is 58, and
			// drop-existing ORs in 1 to give 59. With keep-schema on and drop-existing set the
			// result is just 1.
			Options.MatchFlags = (cacheStatement.IsKeepSchema() || !settings.AlterSchema) ? 0 : 58;
			if (cacheStatement.IsDropExisting() || settings.DropExisting)
			{
				Options.MatchFlags |= 1;
			}
			// Each setting adds its own bit. Truncate plus invalid-date replacement gives 1 | 4 =
			// 5, and all three give 7.
			Options.ScanFlags = 0;
			if (cacheStatement.IsTruncate() || settings.WithTruncate)
			{
				Options.ScanFlags |= 1;
			}
			if (settings.AutoTruncateStrings)
			{
				Options.ScanFlags |= 2;
			}
			if (settings.ReplaceInvalidDatesWithNull)
			{
				Options.ScanFlags |= 4;
			}
			// Upper-case identifiers win when both store flags are set: 1 for upper, 2 for lower,
			// 0 for neither.
			if (settings.StoresUpperCaseIdentifiers)
			{
				Options.RetryCount = 1;
			}
			else if (settings.StoresLowerCaseIdentifiers)
			{
				Options.RetryCount = 2;
			}
			else
			{
				Options.RetryCount = 0;
			}
			Options.IgnoreCase = false;
			Options.PageSize = settings.BatchSize;
			Options.Timeout = settings.TransactionSize;
			Options.PollInterval = settings.CommandTimeout;
			Options.Prefix = null;
			// AllowNulls is the inverse of ColumnNameIncludeVowels. Together with Position, it
			// decides in CreateTransform whether a ColumnTransformer is added.
			Options.AllowNulls = !settings.ColumnNameIncludeVowels;
			Options.Position = settings.ColumnNameMaxSize;
			// Enabled holds when StringUtil.Xh holds for the transaction id. OnPrepared validates
			// Timeout only in that case.
			Options.Enabled = StringUtil.Xh(cacheStatement.GetTransactionId());
			Options.Level = settings.DisableBackup ? 0 : 1;
			// A Handle above 0 makes CacheSelect wrap the rows in MetadataResultSet2 with this
			// value.
			Options.Handle = settings.LongTextSize;
			Options.Version = settings.BytesPerCharacter;
			Options.Active = true;
			Options.Culture = settings.TempTableSuffix;
			Options.Locked = settings.MergeAlways;
			Options.Owner = settings.CustomizedDatetimeFormat;
			Options.Name = settings.Culture;
			Options.Dirty = settings.StoreGMTDateTime;
			// CacheSelect compares Tag with "SoftDelete" to decide whether DeleteMarkerResultSet
			// wraps the rows.
			Options.Tag = settings.DeletionBehavior;
		}

		private SqlCacheStatement QualifyStatement(SqlCacheStatement cacheStatement)
		{
			// The rewriter works on the statement through a temporary parser that wraps it. The
			// method returns the same instance it was given.
			CatalogSchemaRewriter rewriter = new CatalogSchemaRewriter();
			rewriter.SetCatalog(base.context.GetCacheCatalog());
			rewriter.SetSchema(base.context.GetCacheSchema());
			rewriter.SetMatchFlags(7);
			SqlParser cacheParser = new SqlParser((string)null, (SqlStatement)cacheStatement, StatementType.CACHE);
			rewriter.Modify(cacheParser);
			return cacheStatement;
		}

		private IResultSet OpenCacheTransaction(string transactionId)
		{
			// The key check and insert share one lock, so two executors opening the same id cannot
			// both register. The transaction is begun before the connection is published. If
			// Connect or BeginTransaction throws, nothing is added. The caller gets an empty
			// result limited to 0 rows.
			if (StringUtil.Xh(transactionId))
			{
				throw ErrorFactory.o("ExecutionException", "Transaction Id was missing.", new object[0]);
			}
			lock (TransactionConnections)
			{
				// Open, commit, rollback and FindTransaction all key by StringUtil.XJ of the id,
				// so they must keep using the same key form.
				string key = StringUtil.XJ(transactionId);
				if (TransactionConnections.ContainsKey(key))
				{
					throw ErrorFactory.o("ExecutionException", "Transaction [{0}] is already open.", new object[] { transactionId });
				}
				IDataAccess access = base.context.GetQueryBuilder(true);
				access.Connect();
				access.BeginTransaction();
				TransactionConnections.Put(key, access);
			}
			if (log != null)
			{
				log.Log(3, "[ |Q-Id]\t[SQL |Transc] ", "The transaction '" + transactionId + "' is opened.", "SQL ", "Transc");
			}
			return new ResultSetChain(base.context, null).WithLimit(0).GetResultSet();
		}

		private IResultSet CommitCacheTransaction(string transactionId)
		{
			if (StringUtil.Xh(transactionId))
			{
				throw ErrorFactory.o("ExecutionException", "Transaction Id was missing.", new object[0]);
			}
			lock (TransactionConnections)
			{
				string key = StringUtil.XJ(transactionId);
				if (!TransactionConnections.ContainsKey(key))
				{
					throw ErrorFactory.o("ExecutionException", "The transaction [{0}] does not exist.", new object[] { transactionId });
				}
				// Commit, disconnect and removal all happen under the lock. If CommitTransaction
				// throws, Remove is not reached and the entry stays registered.
				IDataAccess access = TransactionConnections.GetItem(key);
				access.CommitTransaction();
				access.Disconnect();
				TransactionConnections.Remove(key);
			}
			if (log != null)
			{
				log.Log(3, "[ |Q-Id]\t[SQL |Transc] ", "The transaction '" + transactionId + "' is committed.", "SQL ", "Transc");
			}
			return new ResultSetChain(base.context, null).WithLimit(0).GetResultSet();
		}

		private IResultSet RollbackCacheTransaction(string transactionId)
		{
			if (StringUtil.Xh(transactionId))
			{
				throw ErrorFactory.o("ExecutionException", "Transaction Id was missing.", new object[0]);
			}
			lock (TransactionConnections)
			{
				string key = StringUtil.XJ(transactionId);
				if (!TransactionConnections.ContainsKey(key))
				{
					throw ErrorFactory.o("ExecutionException", "The transaction [{0}] does not exist.", new object[] { transactionId });
				}
				// Same sequence as commit, but rolling back. An exception from RollbackTransaction
				// likewise leaves the entry in the table.
				IDataAccess access = TransactionConnections.GetItem(key);
				access.RollbackTransaction();
				access.Disconnect();
				TransactionConnections.Remove(key);
			}
			if (log != null)
			{
				log.Log(3, "[ |Q-Id]\t[SQL |Transc] ", "The transaction '" + transactionId + "' is rollbacked.", "SQL ", "Transc");
			}
			return new ResultSetChain(base.context, null).WithLimit(0).GetResultSet();
		}

		private IResultSet RenameTable(SqlTable table, string newName)
		{
			if (table == null || StringUtil.Xh(table.GetName()) || StringUtil.Xh(newName))
			{
				throw new Exception("Cannot rename table without original name and new name");
			}
			// The rename is built as an ALTER TABLE statement and reparsed from its text into an
			// SQLQuery. It runs on the transaction connection when there is one, else on the
			// executor's own connection.
			AlterTableAction action = new ReNameTableAction(new SqlTable(newName));
			SqlAlterTableStatement alterStatement = new SqlAlterTableStatement((Dialect)null);
			alterStatement.SetAlterTableAction(action);
			alterStatement.SetTable(table);
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetStatement(alterStatement);
			SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1, (string)null, (string)null);
			if (log != null)
			{
				log.Log(4, "[ |Q-Id]\t[EXEC|Orignl] ", "Executing SQL: '" + query.GetQuery().GetOriginal() + "'.", "EXEC", "Orignl");
			}
			try
			{
				// The created statement is stored in the inherited statement field. Failures are
				// logged at level 1 and rethrown unchanged.
				statement = GetDataAccess().CreateStatement(query);
				IResultSet result = GetDataAccess().ExecuteQuery(statement, new QueryParameterCollection(), 0);
				if (log != null)
				{
					log.Log(3, "[ |Q-Id]\t[EXEC|Orignl] ", "Executed SQL: '" + query.GetQuery().GetOriginal() + "'.", "EXEC", "Orignl");
				}
				return result;
			}
			catch (Exception ex)
			{
				if (log != null)
				{
					log.Log(1, "[ |Q-Id]\t[SQL |Transc] ", "Error: " + StringUtil.qD(ex), "SQL ", "Transc");
				}
				throw;
			}
		}

		private IResultSet ExecuteSourceQuery(string sql, QueryParameterCollection queryParameters, int queryMode)
		{
			// Without sourceAccess, a new command from CommandFactory runs the SQL against the
			// context, with cache mode 1 set when it is a CachedQueryExecutor. With sourceAccess,
			// the SQL is reparsed and run on that connection, and the statement is kept in the
			// inherited field.
			if (sourceAccess == null)
			{
				DataQueryBase command = new CommandFactory().CreateCommand(base.context, 1, sql);
				if (command is CachedQueryExecutor)
				{
					((CachedQueryExecutor)command).SetCacheMode(1);
				}
				command.SetMode(queryMode);
				return command.ExecuteQuery2(queryParameters);
			}
			statement = sourceAccess.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
			return sourceAccess.ExecuteQuery(statement, queryParameters, queryMode);
		}

		private IResultSet CacheSelect()
		{
			long startTime = Clock.x();
			// The row mapper is fetched before any source query runs, so a missing destination
			// connection fails before the source is read.
			ISqlRowMapper mapper = GetRowMapper();
			SqlCacheStatement cacheStatement = parser.GetCache();
			SqlQueryStatement query = (SqlQueryStatement)cacheStatement.GetCacheStatement();
			int queryMode = mode;
			// For example, a schema-only statement has ParseFlags 1, so the source query runs with
			// mode 2 instead of the executor's own mode.
			if (Options.ParseFlags <= 1)
			{
				queryMode = 2;
			}
			ColumnInfoCollection columns = null;
			// When parse flag 1 is set, the source table's column list is fetched once per table
			// and reused for MetadataResultSet2 below.
			bool filterColumns = Options.HasParseFlag(1);
			if (filterColumns)
			{
				SqlTable table = query.GetTable();
				string key = StringUtil.XT(table.GetFullName());
				if (!tableColumns.ContainsKey(key))
				{
					if (sourceAccess == null)
					{
						tableColumns.Put(key, new ColumnInfoCollection(base.context.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName())));
					}
					else
					{
						tableColumns.Put(key, new ColumnInfoCollection(sourceAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName())));
					}
				}
				columns = tableColumns.GetItem(key);
			}
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetBuildOptions(base.context.GetRebuildOptions());
			builder.SetStatement(query);
			string sql = builder.Build();
			IResultSet results = ExecuteSourceQuery(sql, parameters, queryMode);
			long retrievedTime = Clock.x();
			if (log != null)
			{
				log.Log(2, "[ |Q-Id]\t[SQL |Cache ] ", "Retrieving the live ResultSet is finished. Elapsed time: " + (retrievedTime - startTime) + "ms", "SQL ", "Cache ");
			}
			// The wrappers stack in a fixed order: metadata, then transform, then delete marker,
			// then TrialResultSet. Each wraps the previous one, and MapRow reads the outermost.
			if (filterColumns || Options.Handle > 0 || (columnDefinitions != null && columnDefinitions.Size() > 0))
			{
				results = new MetadataResultSet2(results, columns, columnDefinitions, Options.Handle);
			}
			ITransformEvents transform = CreateTransform(mapper);
			if (transform != null)
			{
				SqlParser selectParser = new SqlParser(sql, (SqlStatement)query, StatementType.SELECT);
				results = new TransformResultSet(transform, selectParser, results);
			}
			if (StringUtil.sx(Options.Tag, "SoftDelete"))
			{
				results = new DeleteMarkerResultSet(results);
			}
			long transformedTime = Clock.x();
			if (log != null)
			{
				log.Log(2, "[ |Q-Id]\t[SQL |Cache ] ", "Transforming ResultSet is finished. Elapsed time: " + (transformedTime - retrievedTime) + "ms", "SQL ", "Cache ");
			}
			try
			{
				if (base.context.ConnectionIndex > 0)
				{
					results = new TrialResultSet(results, base.context.ConnectionIndex);
				}
				// MapRow writes the rows into the statement's destination table using Options and
				// returns the accumulator that feeds the summary row.
				AggregateAccumulator accumulator = mapper.MapRow(results, cacheStatement.GetTable(), Options);
				return CreateSummaryResult(accumulator, base.context);
			}
			catch (Exception ex)
			{
				if (log != null)
				{
					log.Log(0, "[ |Q-Id]\t[META|Cache ] ", "Cache failed: " + StringUtil.qD(ex), "META", "Cache ");
				}
				throw;
			}
			finally
			{
				// Errors from Close are swallowed so they cannot replace the MapRow result or its
				// exception. Elapsed time is logged either way.
				try
				{
					if (results != null)
					{
						results.Close();
					}
				}
				catch (Exception)
				{
				}
				long finishedTime = Clock.x();
				if (log != null)
				{
					log.Log(2, "[ |Q-Id]\t[SQL |Cache ] ", "Caching is finished. Elapsed time: " + (finishedTime - startTime) + "ms", "SQL ", "Cache ");
				}
			}
		}

		/// <summary>
		/// Handles get-deleted statements. It checks the destination table first, then feeds the
		/// source query's rows to the row mapper.
		/// </summary>
		public IResultSet GetMode()
		{
			SqlCacheStatement cacheStatement = parser.GetCache();
			ColumnInfo[] destinationColumns;
			try
			{
				SqlTable table = cacheStatement.GetTable();
				destinationColumns = GetDataAccess().GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
			}
			catch (Exception)
			{
				destinationColumns = null;
			}
			// When the column lookup throws or returns nothing, the source query is not run. The
			// summary comes from an empty accumulator.
			if (destinationColumns == null || destinationColumns.Length == 0)
			{
				if (log != null)
				{
					log.Log(2, "[ |Q-Id]\t[META|Cache ] ", "Skipping GetDeleted: The Destination table does not exist.", "META", "Cache ");
				}
				return CreateSummaryResult(new AggregateAccumulator(), base.context);
			}
			ISqlRowMapper mapper = GetRowMapper();
			SqlGetDeletedStatement deletedStatement = (SqlGetDeletedStatement)cacheStatement.GetCacheStatement();
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetBuildOptions(base.context.GetRebuildOptions());
			builder.SetStatement(deletedStatement);
			string sql = builder.Build();
			IResultSet results = ExecuteSourceQuery(sql, parameters, mode);
			try
			{
				AggregateAccumulator accumulator = mapper.MapRow(results, cacheStatement.GetTable(), Options);
				return CreateSummaryResult(accumulator, base.context);
			}
			catch (Exception ex)
			{
				if (log != null)
				{
					log.Log(0, "[ |Q-Id]\t[META|Cache ] ", "Delete from Cache failed: " + StringUtil.qD(ex), "META", "Cache ");
				}
				throw;
			}
			finally
			{
				try
				{
					if (results != null)
					{
						results.Close();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		private string RegisterEntry()
		{
			if (StringUtil.Xh(Options.Prefix))
			{
				string entryId = EntryCache.Register(this, FlexibleDateTime.Now());
				EntryCache.SetFlag(entryId, true);
				Options.Prefix = entryId;
				return entryId;
			}
			return null;
		}

		private void UnregisterEntry(string entryId)
		{
			if (!StringUtil.Xh(entryId))
			{
				EntryCache.Unregister(entryId);
				Options.Prefix = null;
			}
		}

		private ISqlRowMapper GetRowMapper()
		{
			// The transaction connection is preferred. If it cannot map rows, or there is neither
			// a transaction nor an own connection, the same exception is thrown.
			if (transactionAccess != null)
			{
				if (transactionAccess is ISqlRowMapper)
				{
					return (ISqlRowMapper)transactionAccess;
				}
				throw new Exception("Unable to cast the DataContext to IBulkTransfer");
			}
			if (rowMapper == null)
			{
				throw new Exception("Unable to cast the DataContext to IBulkTransfer");
			}
			return rowMapper;
		}

		private IDataAccess GetDataAccess()
		{
			// Used for the rename and for the destination column lookup in GetMode, with the same
			// precedence as GetRowMapper.
			if (transactionAccess != null)
			{
				return transactionAccess;
			}
			if (!(rowMapper is IDataAccess))
			{
				throw new Exception("Unable to cast the Transfer to IDataAccess");
			}
			return (IDataAccess)rowMapper;
		}

		private IDataAccess FindTransaction(string transactionId)
		{
			// Returns null both for an id failing StringUtil.Xh and for an unknown id.
			// ApplyRewrites turns null into an error.
			if (!StringUtil.Xh(transactionId))
			{
				string key = StringUtil.XJ(transactionId);
				lock (TransactionConnections)
				{
					if (TransactionConnections.ContainsKey(key))
					{
						return TransactionConnections.GetItem(key);
					}
				}
			}
			return null;
		}

		private ITransformEvents CreateTransform(ISqlRowMapper mapper)
		{
			ITransformEvents transform = resultTransform;
			// For example, Position 0 with AllowNulls false on a mapper that is not an
			// EvdeFenConnection returns resultTransform unchanged, which may be null.
			bool normalizeColumns = Options.Position > 0 || Options.AllowNulls;
			bool isLocalStore = mapper is EvdeFenConnection;
			if (normalizeColumns || isLocalStore)
			{
				ColumnTransformer columnTransformer = new ColumnTransformer();
				if (normalizeColumns)
				{
					columnTransformer.SetScopeLevel(Options.Position);
					columnTransformer.SetForceTransform(Options.AllowNulls);
				}
				if (isLocalStore)
				{
					string pattern = null;
					// Reads the store's identifier pattern; only the first row's first column is
					// used. A failure is just logged, and the transformer then runs without a
					// pattern.
					string sql = "SELECT [VALUE] FROM [SYS_SQLINFO] WHERE [NAME] = 'IDENTIFIER_PATTERN'";
					SQLQuery query = new SQLQuery(SqlParser.Parse(sql), 1, (string)null, (string)null);
					IDataStatement patternStatement = null;
					IResultSet results = null;
					try
					{
						patternStatement = ((EvdeFenConnection)mapper).CreateStatement(query);
						results = ((EvdeFenConnection)mapper).ExecuteQuery(patternStatement, null, 0);
						if (results.Next())
						{
							pattern = (string)results.GetValue(0, 16);
						}
					}
					catch (Exception ex)
					{
						if (log != null)
						{
							log.Log(3, "", "[ |Q-Id]\t[{1}|{2}] Unable to get the identifier pattern to normalize the column name, error: {0}", new string[]
							{
								StringUtil.qD(ex),
								"META",
								"Cache "
							}, "META", "Cache ");
						}
					}
					finally
					{
						try
						{
							if (results != null)
							{
								results.Close();
							}
						}
						catch (Exception)
						{
						}
						try
						{
							if (patternStatement != null)
							{
								patternStatement.Close();
							}
						}
						catch (Exception)
						{
						}
					}
					if (!StringUtil.Xh(pattern))
					{
						columnTransformer.SetPattern(pattern);
					}
				}
				// When a caller transform exists, it goes first in the CompositeTransform and the
				// column transformer second.
				if (transform != null)
				{
					transform = new CompositeTransform(transform, columnTransformer);
				}
				else
				{
					transform = columnTransformer;
				}
			}
			return transform;
		}

		/// <summary>
		/// Builds a one-row result with four columns. For example, an accumulator with Count 120
		/// and no error gives the row (Current, 120, null, null). On error, the code column is an
		/// empty string and the message column holds StringUtil.qD of the error.
		/// </summary>
		private static IResultSet CreateSummaryResult(AggregateAccumulator accumulator, DataConnection connection)
		{
			SqlStatement select = new SqlSelectStatement((Dialect)null);
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			columns.Add(new SqlGeneralColumn("LAST_RECORD_MAX_TIME"));
			columns.Add(new SqlGeneralColumn("AFFECTED_ROWS"));
			columns.Add(new SqlGeneralColumn("LAST_ERROR_CODE"));
			columns.Add(new SqlGeneralColumn("LAST_ERROR_MESSAGE"));
			select.SetColumns(columns);
			select.SetTable(new SqlTable("dummy"));
			ValueList row = new ValueList();
			row.Add(accumulator.Current);
			row.Add(accumulator.Count);
			if (accumulator.Error != null)
			{
				row.Add("");
				row.Add(StringUtil.qD(accumulator.Error));
			}
			else
			{
				row.Add(null);
				row.Add(null);
			}
			ColumnInfo[] columnInfos = new ColumnInfo[4];
			int index = 0;
			columnInfos[index++] = CreateColumn("LAST_RECORD_MAX_TIME", 6, 0);
			columnInfos[index++] = CreateColumn("AFFECTED_ROWS", 11, 0);
			columnInfos[index++] = CreateColumn("LAST_ERROR_CODE", 16, 50);
			columnInfos[index++] = CreateColumn("LAST_ERROR_MESSAGE", 16, 2000);
			GrowList<ValueList> rows = new GrowList<ValueList>();
			rows.Add(row);
			MetaResultSet result = new MetaResultSet((IDataSession)connection, columnInfos, rows);
			result.p(accumulator.Count);
			result.J();
			return result;
		}

		/// <summary>
		/// Only the name, type code and size vary between the summary columns; every other metadata
		/// argument is the same.
		/// </summary>
		private static MetaInfo CreateColumn(string name, int dataType, int size)
		{
			return new MetaInfo(-1, "", "", "", "", name, name, dataType, 0, size, 0, 0, false, false, false, true, true, false, false, null, null, null);
		}
	}
}
