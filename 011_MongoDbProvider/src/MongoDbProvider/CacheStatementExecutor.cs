using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	/// <summary>
	/// Executes CACHE statements: caches query results into a local table,
	/// applies deleted rows and manages named cache transactions.
	/// </summary>
	internal class CacheStatementExecutor : QueryExecutor2
	{
		public QueryOptions2 Options;
		private IDataAccess _dataConnection;
		private IDataAccess _dataRetriever;
		private IBulkTransfer _bulkTransfer;
		private IRowTransform _transformer;
		private SqlCollection<SqlColumnDefinition> _resultSetColumns;
		private TypedHashtable<string, TableMetadata> _cachedGetColumnInfo = new TypedHashtable<string, TableMetadata>();

		/// <summary>
		/// Open cache transactions by transaction id.
		/// </summary>
		public static TypedHashtable<string, IDataAccess> Transactions = new TypedHashtable<string, IDataAccess>();

		public CacheStatementExecutor() : this(true) { }

		public CacheStatementExecutor(bool chain)
		{
			AllowReuse = chain;
		}

		/// <summary>
		/// Sets the connection used to get the data for the cache.
		/// </summary>
		public void SetDataAccess(IDataAccess dataConnection)
		{
			_dataConnection = dataConnection;
		}

		/// <summary>
		/// Sets the transformer applied to the rows before they are written to the cache.
		/// </summary>
		public void SetTransform(IRowTransform transformer)
		{
			_transformer = transformer;
		}

		/// <summary>
		/// Sets the resultset columns.
		/// </summary>
		public void SetColumnDefinitions(SqlCollection<SqlColumnDefinition> columns)
		{
			_resultSetColumns = columns;
		}

		/// <summary>
		/// Sets the parser and resets the cache options.
		/// </summary>
		public override void SetParser(SqlParser jit)
		{
			base.SetParser(jit);
			Options = null;
		}

		/// <summary>
		/// Builds the cache options if they do not exist yet.
		/// </summary>
		public override void AssignTable()
		{
			base.AssignTable();

			InitializeSqlNormalizer();
		}

		/// <summary>
		/// Disconnects the bulk transfer connection, if any, before closing.
		/// </summary>
		public override void CloseStatement()
		{
			if (_bulkTransfer is IDataAccess)
				((IDataAccess)_bulkTransfer).Disconnect();

			_bulkTransfer = null;
			base.CloseStatement();
		}

		protected internal override void OnBeginPrepare()
		{
			base.OnBeginPrepare();

			// The capability check only applies when reuse is allowed, which the parameterless
			// constructor turns on.
			if (AllowReuse && !Context.IsPermitted(ProviderCapabilities.l))
			{
				throw MessageFormatter.n("CacheStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "CACHE" });
			}

			if (Parser == null)
				throw MessageFormatter.n("ExecutionException", "Invalid query [{0}].", new object[] { "<NULL>" });

			if (Parser.GetCache() == null)
				throw MessageFormatter.n("ExecutionException", "Invalid query [{0}].", new object[] { Parser.GetOriginal() });

			SqlCacheStatement cache = Parser.GetCache();
			SqlStatement ss = cache.GetCacheStatement();

			if (ss == null)
			{
				if (!cache.IsRenameStatement() && !cache.IsTransactionStatement())
					throw MessageFormatter.n("ExecutionException", "Invalid query [{0}].", new object[] { Parser.GetOriginal() });
			}
			else if ((ss is SqlGetDeletedStatement) ||
				(ss is SqlSelectStatement && ((SqlSelectStatement)ss).GetTables().Size() == 1 && (!(ss is SqlSelectIntoStatement))))
			{
				// Verify that the batch and transaction sizes are valid.
				if (Options.MaxLength < 1)
				{
					throw new Exception(MessageFormatter.v("Invalid batch size: [{0}]", new object[] { Options.MaxLength }));
				}
				// The transaction size is only checked when the statement names no transaction,
				// which is when Trim is set; -1 is the lowest value accepted.
				if (Options.Trim && Options.Limit < -1)
				{
					throw new Exception(MessageFormatter.v("Invalid transaction size: [{0}]", new object[] { Options.Limit }));
				}
			} 
			else
			{
				throw MessageFormatter.n("ExecutionException", "Unsupported cache query: {0}", new object[] { CreateSqlBuilder().Build(ss) });
			}
		}

		protected internal override void InitializeStatement()
		{
			SqlCacheStatement cache = Parser.GetCache();
			string transactionId = cache.GetTransactionId();

			// Transaction statements open or look up their own connection in OpenResultSet, so no
			// connection is prepared here.
			if (cache.IsTransactionStatement())
				return;

			if (StringUtil.IsEmpty(transactionId))
			{
				// With no transaction id, a fresh cache store connection is opened unless a data
				// connection was supplied or a previous run already opened one; CloseStatement
				// disconnects it.
				if (_dataConnection == null && _bulkTransfer == null)
				{
					IDataAccess dar = Context.OpenCacheStore(true);
					_bulkTransfer = (IBulkTransfer)dar;
					dar.Connect();
				}
				return;
			}
			// With a transaction id, the statement runs on the connection that was stored when
			// that transaction was opened.
			_dataConnection = LookupDataReconnecter(transactionId);

			if (_dataConnection == null)
			{
				throw MessageFormatter.n("ExecutionException", "The transaction [{0}] does not exist.", new object[] { transactionId });
			}
		}

		protected internal override IResultSet OpenResultSet()
		{
			SqlCacheStatement cache = Normalize(Parser.GetCache());
			SqlStatement ss = cache.GetCacheStatement();
			string transactionId = cache.GetTransactionId();
			// A change list name is made only when Options has none yet; the finally block removes
			// only a name made here, so a name set by the caller is left in place.
			string changelist = ProcessChangelist();
			try
			{
				if (cache.IsOpenTransaction())
				{
					return OpenTransaction(transactionId);
				}
				if (cache.IsCommitTransaction())
				{
					return CommitTransaction(transactionId);
				}
				if (cache.IsRollbackTransaction())
				{
					return RollbackTransaction(transactionId);
				}
				if (cache.IsRenameStatement())
				{
					return RenameTable(cache.GetTable(), cache.GetNewTableName());
				}
				if (ss is SqlSelectStatement)
				{
					return GetDataAndCache();
				}
				if (ss is SqlGetDeletedStatement)
				{
					return ExecuteGetDeleted();
				}
				throw MessageFormatter.n("CacheStatement", "Unsupported cache query: {0}", new object[] { CreateSqlBuilder().Build(cache.GetCacheStatement()) });
			}
			finally
			{
				CleanupChangelist(changelist);
			}
		}

		protected internal override IResultSet WrapResultSet(IResultSet rs)
		{
			long count = DataTypeMapper.D(rs);
			if (Parser.GetCache() != null)
				Context.WriteLog(LocalizedMessages.FormatMessage("Cache: {0} rows inserted or updated.", new object[] { count }), 1, "META", "Cache ");
			else if (Context.IsOffline())
				DataTypeMapper.o(Context, Parser, Mode, count, ExecutionStart);
			rs = base.WrapResultSet(rs);

			ResultSetState state = Context.GetStateTracker();
			state.Initialize(ResolveTable(), Parser, rs);
			return rs;
		}

		/// <summary>
		/// Builds the cache options from the connection settings and the cache statement.
		/// </summary>
		private void InitializeSqlNormalizer()
		{
			// Options are built once and kept until SetParser clears them, so a new statement on
			// the same executor builds fresh options.
			if (Options == null && Context != null)
			{
				CacheConfig dbProp = Context.ReadServerInfo();

				// The table name
				if (StringUtil.IsEmpty(dbProp.g))
				{
					dbProp.g = "evdefen_cache_temporary_table";
				}

				SqlCacheStatement cache = Parser.GetCache();

				if (cache == null)
					cache = new SqlCacheStatement(null);

				// Determine the cache mode
				SqlStatement ss = cache.GetCacheStatement();
				Options = new QueryOptions2();
				if (!cache.IsSchemaOnly())
				{
					if (ss is SqlQueryStatement)
					{
						Options.ScanFlags = 3;
					}
					else if (ss is SqlGetDeletedStatement)
					{
						Options.ScanFlags = 4;
					}
					else
					{
						Options.ScanFlags = 0;
					}
				}
				else
				{
					// Schema-only statements use scan flag 1; GetDataAndCache then uses retrieve
					// mode 2 for any scan flag of 1 or less.
					Options.ScanFlags = 1;
				}  

				// Determine the create flags
				if (cache.IsKeepSchema() || !dbProp.bke)
				{
					Options.ReadFlags = 0;
				}
				else
				{
					// The create flags are cleared when the statement asks to keep the schema or
					// the connection setting is off; otherwise they start at 58, and the
					// drop-existing bit 1 is added on top. For example, 58 | 1 gives 59.
					Options.ReadFlags = 58;
				}
				if (cache.IsDropExisting() || dbProp.bkl)
				{
					Options.ReadFlags |= 1;
				}

				// Determine the use mode.
				Options.OptionFlags = 0;
				if (cache.IsTruncate() || dbProp.f)
				{
					Options.OptionFlags |= 1;
				}
				if (dbProp.bkf)
				{
					Options.OptionFlags |= 2;
				}
				if (dbProp.r)
				{
					Options.OptionFlags |= 4;
				}

				if (dbProp.bkr)
				{
					Options.Offset = 1;
				}
				else if (dbProp.A)
				{
					Options.Offset = 2;
				}
				else
				{
					Options.Offset = 0;
				}

				Options.IsStrict = false;

				Options.MaxLength = dbProp.T;

				Options.Limit = dbProp.bks;

				Options.Timeout = dbProp.bkj;

				Options.Name = null;

				Options.IsEnabled = !dbProp.G;

				Options.Precision = dbProp.b;

				// Statements that run inside a named transaction do not use the per-call
				// transaction size, so the size check in OnBeginPrepare is skipped for them.
				Options.Trim = StringUtil.IsEmpty(cache.GetTransactionId());

				Options.Depth = dbProp.bku ? 0 : 1;

				Options.Index = dbProp.K;

				Options.Step = dbProp.bkg;

				Options.IsOrdered = true;

				Options.Label = dbProp.g;
				Options.IsCached = dbProp.Q;
				Options.Culture = dbProp.F;
				Options.Format = dbProp.y;
				Options.IsVerbose = dbProp.I;
				Options.Source = dbProp.t;
			}

		}

		private SqlCacheStatement Normalize(SqlCacheStatement cache)
		{
			ColumnAliasRewriter rewriter = new ColumnAliasRewriter();
			rewriter.x(Context.GetCacheCatalog());
			rewriter.S(Context.GetCacheSchema());
			rewriter.B(7);

			SqlParser parser = new SqlParser(null, cache, StatementType.CACHE);
			rewriter.Modify(parser);
			// The rewriter changes the statement in place through a parser that wraps it, so the
			// same instance is returned.
			return cache;
		}

		private IResultSet OpenTransaction(string id)
		{
			if (StringUtil.IsEmpty(id))
			{
				throw MessageFormatter.n("ExecutionException", "Transaction Id was missing.", new object[0]);
			}

			IDataAccess transactionWrapper;
			// The lock covers both the duplicate check and the insert, so two sessions cannot open
			// the same id at once. The connection is opened while the lock is held.
			lock (Transactions)
			{
				// Ids are stored under their StringUtil.ca form, and every lookup uses the same
				// form so that they match.
				string name = StringUtil.ca(id);
				if (Transactions.ContainsKey(name))
				{
					throw MessageFormatter.n("ExecutionException", "Transaction [{0}] is already open.", new object[] { id });
				}

				// Add the transaction connection, start a transaction
				transactionWrapper = Context.OpenCacheStore(true);
				transactionWrapper.Connect();
				transactionWrapper.BeginTransaction();

				Transactions.Replace(name, transactionWrapper);
			}

			if (Logger != null)
				Logger.Log(3, "[ |Q-Id]\t[SQL |Transc] ", "The transaction '" + id + "' is opened.", "SQL ", "Transc");

			IResultSet transactionResultSet = new ResultSetBuilder(Context, null).T(0).k();
			return transactionResultSet;
		}
    
		private IResultSet CommitTransaction(string id)
		{
			IDataAccess transactionWrapper;
			if (StringUtil.IsEmpty(id))
			{
				throw MessageFormatter.n("ExecutionException", "Transaction Id was missing.", new object[0]);
			}

			lock (Transactions)
			{
				string name = StringUtil.ca(id);
				if (Transactions.ContainsKey(name))
				{
					transactionWrapper = Transactions.Get(name);
				}
				else
				{
					throw MessageFormatter.n("ExecutionException", "The transaction [{0}] does not exist.", new object[] { id });
				}
				// The entry is removed only after commit and disconnect succeed; if either throws,
				// the transaction stays registered.
				transactionWrapper.CommitTransaction();
				transactionWrapper.Disconnect();
				Transactions.Extract(name);
			}

			if (Logger != null)
				Logger.Log(3, "[ |Q-Id]\t[SQL |Transc] ", "The transaction '" + id + "' is committed.", "SQL ", "Transc");

			IResultSet transactionResultSet = new ResultSetBuilder(Context, null).T(0).k();
			return transactionResultSet;
		}

		private IResultSet RollbackTransaction(string id)
		{
			IDataAccess transactionWrapper;
			if (StringUtil.IsEmpty(id))
			{
				throw MessageFormatter.n("ExecutionException", "Transaction Id was missing.", new object[0]);
			}

			lock (Transactions)
			{
				string name = StringUtil.ca(id);
				if (Transactions.ContainsKey(name))
				{
					transactionWrapper = Transactions.Get(name);
				}
				else
				{
					throw MessageFormatter.n("ExecutionException", "The transaction [{0}] does not exist.", new object[] { id });
				}
				// As with commit, a failed rollback or disconnect leaves the entry in the table.
				transactionWrapper.RollbackTransaction();
				transactionWrapper.Disconnect();
				Transactions.Extract(name);
			}

			if (Logger != null)
				Logger.Log(3, "[ |Q-Id]\t[SQL |Transc] ", "The transaction '" + id + "' is rollbacked.", "SQL ", "Transc");

			IResultSet transactionResultSet = new ResultSetBuilder(Context, null).T(0).k();
			return transactionResultSet;
		}

		/// <summary>
		/// Renames a cache table.
		/// </summary>
		private IResultSet RenameTable(SqlTable from, string newName)
		{
			if (from == null || StringUtil.IsEmpty(from.GetName()) || StringUtil.IsEmpty(newName))
			{
				throw new Exception("Cannot rename table without original name and new name");
			}

			// Build and execute the SQL
			AlterTableAction action = new ReNameTableAction(new SqlTable(newName));
			SqlAlterTableStatement sat = new SqlAlterTableStatement(null);
			sat.SetAlterTableAction(action);
			sat.SetTable(from);

			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetStatement(sat);
			SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build()), 1, null, null);

			if (Logger != null)
				Logger.Log(4, "[ |Q-Id]\t[EXEC|Orignl] ", "Executing SQL: '" + query.GetQuery().GetOriginal() + "'.", "EXEC", "Orignl");
			try
			{
				Statement = GetDataRetriever().CreateStatement(query);

				IResultSet rs = GetDataRetriever().ExecuteQuery(Statement, new QueryParameterCollection(), 0);

				if (Logger != null)
					Logger.Log(3, "[ |Q-Id]\t[EXEC|Orignl] ", "Executed SQL: '" + query.GetQuery().GetOriginal() + "'.", "EXEC", "Orignl");
				return rs;
			} 
			catch(Exception e)
			{
				if (Logger != null)
					Logger.Log(1, "[ |Q-Id]\t[SQL |Transc] ", "Error: " + StringUtil.Pd(e), "SQL ", "Transc");
				throw;
			}
		}

		/// <summary>
		/// Executes the SQL into a result set, either through a new executor
		/// or through the data retriever connection when one is set.
		/// </summary>
		private IResultSet Execute(string sql, QueryParameterCollection p, int cmdTimeout)
		{
			// With no data retriever, the SQL runs through a new executor on the provider context,
			// in cache mode where the executor supports it.
			if (_dataRetriever == null)
			{
				QueryExecutor2 statement = new ExecutorFactory()
					.yy(Context, 1, sql);

				if (statement is SelectCommandBase)
				{
					((SelectCommandBase)statement).SetCacheMode(1);
				}

				statement.SetMode(cmdTimeout);
				return statement.Execute(p);
			}

			Statement = _dataRetriever.CreateStatement(new SQLQuery(SqlParser.Parse(sql), 1));
			return _dataRetriever.ExecuteQuery(Statement, p, cmdTimeout);
		}

		/// <summary>
		/// Runs the query of the cache statement and writes its rows into the
		/// cache table through the bulk transfer connection.
		/// </summary>
		private IResultSet GetDataAndCache()
		{
			IBulkTransfer p_bt = GetBulkTransfer();

			SqlCacheStatement cache = Parser.GetCache();
			SqlQueryStatement queryStmt = (SqlQueryStatement)cache.GetCacheStatement();

			int retrieveTimeout = Mode;
			// ScanFlags of 0 or 1 covers the schema-only and the other non-query modes; these
			// retrieve with mode 2 instead of the statement's mode.
			if (Options.ScanFlags <= 1)
			{
				retrieveTimeout = 2;
			}

			TableMetadata metaData = null;
			bool hasScanFlag = Options.HasScanFlag(1);
			// The column metadata of the source table is looked up once per full table name and
			// reused for later statements on this executor.
			if (hasScanFlag)
			{
				SqlTable table = queryStmt.GetTable();
				string fullTableName = StringUtil.cs(table.GetFullName());
				if (!_cachedGetColumnInfo.ContainsKey(fullTableName))
				{
					if (_dataRetriever == null)
					{
						_cachedGetColumnInfo.Replace(fullTableName, 
							new TableMetadata(Context.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName())));
					}
					else
					{
						_cachedGetColumnInfo.Replace(
							fullTableName,
							new TableMetadata(_dataRetriever.GetColumns(table.GetCatalog(),
							table.GetSchema(), table.GetName())));
					}
				}
				metaData = _cachedGetColumnInfo.Get(fullTableName);
			}

			// Build actual SQL
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetBuildOptions(Context.GetRebuildOptions());
			builder.SetStatement(queryStmt);
			string sql = builder.Build();

			// Retrieve
			IResultSet retriever = Execute(sql, Parameters, retrieveTimeout);

			// The column filter is skipped only when there is no scan flag 1, no positive index
			// and no result-set column list; otherwise rows are narrowed to the requested columns.
			bool skipFilter = !hasScanFlag && 
				Options.Index <= 0
				&& (_resultSetColumns == null || _resultSetColumns.Size() <= 0);

			if (!skipFilter)
				retriever = new ColumnFilterResult(retriever, metaData, _resultSetColumns,
					Options.Index);

			// Apply the transformer to the resultset, if needed.
			IRowTransform ndcExecuter = GetNDCDataConnection(p_bt);
			if (ndcExecuter != null)
			{
				SqlParser psp = new SqlParser(sql, queryStmt, StatementType.SELECT);
				retriever = new TransformedResultSet(ndcExecuter, psp, retriever);
			}

			try
			{
				// The row limit is applied last, so it counts rows after filtering and
				// transforming.
				if (Context.retryLimit > 0)
				{
					retriever = new LimitTransform(retriever, Context.retryLimit);
				}

				AggregateAccumulator countResultSet = p_bt.G(retriever,
					cache.GetTable(), Options);

				return CreateOutcomeResultSet(countResultSet, Context);
			}
			catch (Exception e)
			{
				if (Logger != null)
					Logger.Log(0, "[ |Q-Id]\t[META|Cache ] ", "Cache failed: " + StringUtil.Pd(e), "META", "Cache ");
				throw;
			}
			finally
			{
				// Errors while closing are ignored so that they do not hide the result or the
				// original exception.
				try
				{
					if (retriever != null) retriever.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		public IResultSet ExecuteGetDeleted()
		{
			SqlCacheStatement cache = Parser.GetCache();

			// Determine if the cache table exists
			ColumnInfo[] cols;
			SqlTable table;
			try
			{
				table = cache.GetTable();
				cols = GetDataRetriever().GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
			}
			catch(Exception)
			{
				cols = null;
			}
			// A missing or unreadable cache table is not an error; an empty outcome with zero
			// affected rows is returned instead.
			if (cols == null || cols.Length == 0)
			{
				if (Logger != null)
				{
					Logger.Log(2, "[ |Q-Id]\t[META|Cache ] ", 
						"Skipping GetDeleted: The Destination table does not exist.", "META", "Cache ");
				}
				return CreateOutcomeResultSet(new AggregateAccumulator(), Context);
			}

			IBulkTransfer bt = GetBulkTransfer();
			SqlGetDeletedStatement statement = (SqlGetDeletedStatement)cache.GetCacheStatement();

			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetBuildOptions(Context.GetRebuildOptions());
			builder.SetStatement(statement);
			string sql = builder.Build();
			IResultSet retriever = Execute(sql, Parameters, Mode);

			try
			{
				AggregateAccumulator deleteResultSet = bt.G(retriever,
					cache.GetTable(),
					Options
					);

				return CreateOutcomeResultSet(deleteResultSet, Context);
			}
			catch (Exception e)
			{
				if (Logger != null)
					Logger.Log(0, "[ |Q-Id]\t[META|Cache ] ", "Delete from Cache failed: " + StringUtil.Pd(e), "META", "Cache ");
				throw;
			}
			finally
			{
				try
				{
					if (retriever != null) retriever.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		private string ProcessChangelist()
		{
			if (StringUtil.IsEmpty(Options.Name))
			{
				string name = QueryStatLoader.k(this, DateTimeValue.f());
				QueryStatLoader.Y(name, true);
				Options.Name = name;
				return name;
			}
			return null;
		}

		private void CleanupChangelist(string name)
		{
			if (!StringUtil.IsEmpty(name))
			{
				QueryStatLoader.Y(name);
				Options.Name = null;
			}
		}

		/// <summary>
		/// Returns the data connection as a bulk transfer if set, otherwise
		/// the bulk transfer connection.
		/// </summary>
		private IBulkTransfer GetBulkTransfer()
		{
			if (_dataConnection != null)
			{
				if (_dataConnection is IBulkTransfer)
				{
					return (IBulkTransfer)_dataConnection;
				}
				throw new Exception("Unable to cast the DataContext to IBulkTransfer");
			}
			if (_bulkTransfer == null)
			{
				throw new Exception("Unable to cast the DataContext to IBulkTransfer");
			}
			return _bulkTransfer;
		}

		/// <summary>
		/// Returns the connection performing the data retrieval.
		/// </summary>
		private IDataAccess GetDataRetriever()
		{
			if (_dataConnection != null)
			{
				return _dataConnection;
			}
			if (_bulkTransfer is IDataAccess)
			{
				return (IDataAccess)_bulkTransfer;
			}
			throw new Exception("Unable to cast the Transfer to IDataAccess");
		}

		/// <summary>
		/// Finds a transaction database object from the transactionId passed.
		/// </summary>
		/// <param name="transactionId">The transaction id.</param>
		private IDataAccess LookupDataReconnecter(string transactionId)
		{
			if (!StringUtil.IsEmpty(transactionId))
			{
				string name = StringUtil.ca(transactionId);
				lock (Transactions)
				{
					if (Transactions.ContainsKey(name))
					{
						return Transactions.Get(name);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the row transform to apply before writing to the cache, combining
		/// the configured transformer with text length and identifier pattern handling.
		/// </summary>
		private IRowTransform GetNDCDataConnection(IBulkTransfer btransfer)
		{
			IRowTransform nd = _transformer;
			// Text handling is needed when a precision is set or the option is on; a target that
			// is a MetadataSource also needs its identifier pattern.
			bool hasCharset = Options.Precision > 0 || Options.IsEnabled;
			bool isSqlSender = btransfer is MetadataSource;
			if (hasCharset || isSqlSender)
			{
				PatternTransform tb = new PatternTransform();

				if (hasCharset)
				{
					tb.H(Options.Precision);
					tb.F(Options.IsEnabled);
				}

				if (isSqlSender)
				{          
					string identifierPattern = null;
					String sql = "SELECT [VALUE] FROM [SYS_SQLINFO] WHERE [NAME] = 'IDENTIFIER_PATTERN'";
					SQLQuery query = new SQLQuery(SqlParser.Parse(sql), 1, null, null);
					IDataStatement qre = null;
					IResultSet rs = null;
					try
					{
						qre = ((MetadataSource)btransfer).CreateStatement(query);
						rs = ((MetadataSource)btransfer).ExecuteQuery(qre, null, 0);
						// Only the first row of the result is read. If the query fails, the
						// pattern is left unset and the transform runs without it.
						if (rs.Next())
						{
							identifierPattern = (String)rs.GetValue(0, 16);
						}
					}
					catch (Exception e)
					{
						if (Logger != null)
							Logger.Log(3, "", "[ |Q-Id]\t[{1}|{2}] Unable to get the identifier pattern to normalize the column name, error: {0}", new string[] { StringUtil.Pd(e), "META", "Cache " }, "META", "Cache ");
					}
					finally
					{
						try
						{
							if (rs != null)
								rs.Close();
						}
						catch (Exception)
						{ 
						}
						try
						{
							if (qre != null)
								qre.Close();
						}
						catch (Exception)
						{ 
						}
					}

					if (!StringUtil.IsEmpty(identifierPattern))
					{
						tb.p(identifierPattern);
					}
				}
				if (nd != null)
				{
					// The configured transformer runs first and the pattern transform second.
					nd = new CompositeTransform(nd, tb);
				}
				else
				{
					nd = tb;
				}
			}
			return nd;
		}

		/// <summary>
		/// Returns result set that displays the outcome of the cache operation.
		/// </summary>
		private static IResultSet CreateOutcomeResultSet(AggregateAccumulator outcome, MongoDbConnection2 logger)
		{
			SqlStatement SS = new SqlSelectStatement(null);
			SqlCollection<SqlColumn> COLS = new SqlCollection<SqlColumn>();
			COLS.Add(new SqlGeneralColumn("LAST_RECORD_MAX_TIME"));
			COLS.Add(new SqlGeneralColumn("AFFECTED_ROWS"));
			COLS.Add(new SqlGeneralColumn("LAST_ERROR_CODE"));
			COLS.Add(new SqlGeneralColumn("LAST_ERROR_MESSAGE"));
			SS.SetColumns(COLS);
			SS.SetTable(new SqlTable("dummy"));
			RowValues row1 = new RowValues();
			row1.Add(outcome.Value);
			row1.Add(outcome.Count);
			if (outcome.Error != null)
			{
				// When an error exists, the code column holds an empty string and the message
				// column holds the error text; with no error, both are null.
				row1.Add("");
				row1.Add(StringUtil.Pd(outcome.Error));
			}
			else
			{
				row1.Add(null);
				row1.Add(null);
			}
			ColumnInfo[] columnInfos = new ColumnInfo[4];
			int count = 0;
			columnInfos[count++] = Column("LAST_RECORD_MAX_TIME", 6, 0);
			columnInfos[count++] = Column("AFFECTED_ROWS", 11, 0);
			columnInfos[count++] = Column("LAST_ERROR_CODE", 16, 50);
			columnInfos[count++] = Column("LAST_ERROR_MESSAGE", 16, 2000);
			ColumnCollection<RowValues> v = new ColumnCollection<RowValues>();
			v.Add(row1);
			var rs = new MetaResultSet(logger, columnInfos, v);
			// The affected row count is also set as the rows-affected value of the one-row result.
			rs.J(outcome.Count);
			rs.m();
			return rs;
		}

		private static MetaInfo Column(string name, int type, int precision)
		{
			MetaInfo mi =  new MetaInfo(-1, "", "", "", "", name, name, type, 0, precision, 0, 0, false, false,
				false, true, true, false, false, null, null, null);
			return mi;
		}
	}

	/// <summary>
	/// Result set that passes the rows of another result set through a row transform.
	/// </summary>
	internal sealed class TransformedResultSet : IResultSet
	{
		private SqlParser qs;
		private IRowTransform messenger;
		private IResultSet results;
		private ColumnInfo[] metadata;
		private TransformRow[] pendSubsequent;
		private EvdeFen.Sql.TransformEventArgs rowEvent;
		private object[] values;
		private int pendPosition;
		private EvdeFen.Sql.TransformRow thispass;

		/// <summary>
		/// only valid constructor.
		/// </summary>
		public TransformedResultSet(IRowTransform m, SqlParser q, IResultSet r)
		{
			qs = q;
			messenger = m;
			results = r;
			rowEvent = new EvdeFen.Sql.TransformEventArgs(qs, results.GetMetadata());
			values = new object[results.GetMetadata().Length];
		}
		/// <summary>
		/// not supported
		/// </summary>
		/// <returns></returns>
		public bool Previous()
		{
			return false;
		}

		/// <summary>
		/// false if last row.
		/// </summary>
		/// <returns>false if no more rows.</returns>
		public bool Next()
		{
			thispass = null;

			// Do we have more rows to return to the user, if so, do those first
			if (pendSubsequent != null)
			{
				// Check if we have reached the end of the pending array...
				if (++pendPosition >= pendSubsequent.Length)
				{
					// No more subsequent rows, get our next page
					pendSubsequent = null;
					// Reset so that the next expansion starts cleanly; the row at index 0 of a new
					// expansion is returned directly when it is stored.
					pendPosition = -1;
				}
				else
				{
					// Grab the next record from the allready filled array
					thispass = pendSubsequent[pendPosition];
					return true;
				}
			}

			// Fetch the next record from the underlying resultset; dropped records are skipped
			while (results.Next())
			{
				// Store the fetched record in the row event
				if (rowEvent.Row == null)
				{
					// One row object is created once and reused, and the values array it holds is
					// the same buffer GetValues refills, so a transform that keeps a reference to
					// an earlier row sees it change on the next fetch.
					rowEvent.Row = new EvdeFen.Sql.TransformRow(GetValues());
				}
				else
				{
					rowEvent.Row.Values = GetValues();
				}

				// Invoke any transforming code that would need that record
				// to transform or extend it in whatever ways it does.
				rowEvent.TransformedRows = null;
				messenger.TransformRows(rowEvent);

				// Check to see if the transform code resulted in no rows or
				// modified rows or unmodified rows
				if (rowEvent.TransformedRows == null)
				{
					// No modifications, just return the fetch record
					thispass = rowEvent.Row;
					// A null TransformedRows means the transform left the row alone, so the
					// fetched values are returned as they are.
					return true;
				}
				else if (rowEvent.TransformedRows.Length == 0)
				{
					// No rows
					continue;
				}

				// We have several potentially modified rows to return
				// Keep track of them all, and return the first one now.
				pendSubsequent = rowEvent.TransformedRows;
				pendPosition = 0;
				thispass = pendSubsequent[0];
				return true;
			}
			// No more rows, return false
			return false;
		}

		/// <summary>
		/// not supported.
		/// </summary>
		/// <param name="n">position.</param>
		/// <returns>false</returns>
		public bool Absolute(int n)
		{
			return false;
		}

		/// <summary>
		/// close current resultset.
		/// </summary>
		public void Close()
		{
			results.Close();
		}

		/// <summary>
		/// returns array of metadata for this resultset.
		/// </summary>
		/// <returns>Metadata for this resultset</returns>
		public ColumnInfo[] GetMetadata()
		{
			if (metadata == null)
			{
				// The transformed column list is computed once, on first request, and then cached;
				// a null TransformedColumns means the transform keeps the source columns.
				messenger.TransformColumns(rowEvent);
				metadata = rowEvent.TransformedColumns == null ? results.GetMetadata() : rowEvent.TransformedColumns;
			}
			return metadata;
		}
		/// <summary>
		/// returns current row's object for the column specified.
		/// </summary>
		public object GetValue(int n)
		{
			// Only valid after Next has returned true; before the first Next or after the last,
			// thispass is null.
			object val = thispass.Values[n];
			return val;
		}

		/// <summary>
		/// Not supported
		/// </summary>
		public object GetValue(int index, int type)
		{
			throw new Exception("Transform does not support getting value with specified type");
		}

		/// <summary>
		/// returns the number of columns in the resultset.
		/// </summary>
		public int GetColumnCount()
		{
			try
			{
				// Any failure while transforming the columns is reported as zero columns rather
				// than thrown.
				return GetMetadata().Length;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// number of rows affected in the case of updates and deletes.
		/// </summary>
		/// <returns></returns>
		public int GetRowsAffected()
		{
			return results.GetRowsAffected();
		}

		/// <summary>
		///This resultset doesn't support the next page now.
		/// </summary>
		public void AddNextPageWatcher(INextPageWatcher events)
		{
		}

		/// <summary>
		/// Returns the current row data.
		/// </summary>
		private object[] GetValues()
		{
			// Fetch all the values from the row
			int size = values.Length;
			for (int i = 0; i < size; i++)
			{
				// Values are read by position from the source, so the buffer length follows the
				// source metadata taken in the constructor, not any transformed column list.
				values[i] = results.GetValue(i);
			}

			return values;
		}
	}

	/// <summary>
    /// This class is used to add two row transformers together to allow getting around
    /// the single transformer limit.
	/// </summary>
	internal sealed class CompositeTransform : IRowTransform
	{
		private ItemList<IRowTransform> pipe;

		/// <summary>
		/// only valid constructor.
		/// </summary>
		public CompositeTransform(IRowTransform trans, IRowTransform trans2)
		{
			pipe = new ItemList<IRowTransform>();
			pipe.Add(trans);
			pipe.Add(trans2);
		}

		/// <summary>
		/// sets columns.
		/// </summary>
		public void TransformColumns(EvdeFen.Sql.TransformEventArgs args)
		{
			if (pipe == null)
			{
				return;
			}

			// Backup the columns and set a new event args
			ColumnInfo[] origColumns;
			EvdeFen.Sql.TransformEventArgs newArgs;
			origColumns = null;
			newArgs = new EvdeFen.Sql.TransformEventArgs(args.Query, args.Columns);

			// Change the column definition of each transformer in turn
			ItemEnumerator<IRowTransform> enumerator = pipe.c();
			try
			{
				while (enumerator.MoveNext())
				{
					IRowTransform trans = enumerator.Current;
					trans.TransformColumns(newArgs);
					// Each transformer sees the columns left by the one before it; one that
					// returns null passes the current columns through unchanged.
					if (newArgs.TransformedColumns != null)
					{
						origColumns = newArgs.TransformedColumns;
						newArgs = new EvdeFen.Sql.TransformEventArgs(args.Query, origColumns);
					}
					else
					{
						newArgs = new EvdeFen.Sql.TransformEventArgs(args.Query, newArgs.Columns);
					}
				}
			}
			finally
			{
				if (enumerator != null)
					((IDisposable)enumerator).Dispose();
			}

			// Stays null when no transformer in the chain changed the columns, so the caller falls
			// back to the source columns.
			args.TransformedColumns = origColumns;
		}

		/// <summary>
		/// Passes the event to the first transformer.
		/// </summary>
		public void TransformRows(EvdeFen.Sql.TransformEventArgs args)
		{
			if (pipe == null)
			{
				return;
			}

            // Only the first transformer in the pipe is called here.
            if (pipe.MW() > 0)
                pipe.sV(0).TransformRows(args);
		}
	}
}
