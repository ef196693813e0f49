/*
 * Wraps another IDataAccess so that its calls are authenticated first and retried after an OAuth
 * expiry. Most members call Authenticate in Metadata or Query mode and forward to the inner
 * object. When a LogException is matched by StringUtil.OJ to OAuthExpiredException while
 * GetInitiateMode() is above zero, they pass "oauthexpiresin" and "1" to connection.q and call
 * themselves again. With no inner object, members return a default such as true, -1, an empty
 * array or null. Result sets from ExecuteQuery get this object as their next-page watcher, so
 * authentication can be requested again between pages.
 */
namespace SqlFunctions {
	internal sealed class OAuthRetryDataAccess : OAuthManager, EvdeFen.Sql.IDataAccess, EvdeFen.Sql.INextPageWatcher {
		
		/// <summary>
		/// Every forwarded call goes to this object, and GetNext exposes it; when it is null, calls
		/// do nothing and return defaults.
		/// </summary>
		private EvdeFen.Sql.IDataAccess inner;

		public OAuthRetryDataAccess(EvdeFen.Sql.IDataConnection source, EvdeFen.Sql.IDataAccess engine) : base(source) {
			this.inner = engine;
		}

		public bool GetAutoCommit() {
			// Authenticate sits outside the try, so an expiry raised while authenticating is
			// neither caught nor retried here.
			this.Authenticate(AccessMode.Metadata);
			try {
				if(this.inner != null) {
					return this.inner.GetAutoCommit();
				}
			} catch(LogException e) {
				// The retry is a recursive call of the same method, so it authenticates again
				// first; an expiry on that retry starts another round, and any other failure is
				// rethrown with its original stack.
				if(StringUtil.OJ(e, typeof(OAuthExpiredException)) && this.GetInitiateMode() > 0) {
					this.connection.q("oauthexpiresin", "1");
					return this.GetAutoCommit();
				} else {
					throw;
				}
			}
			// Returned only when there is no inner object.
			return true;
		}

		public void SetAutoCommit(bool autoCommit) {
			this.Authenticate(AccessMode.Metadata);
			try {
				if(this.inner != null) {
					this.inner.SetAutoCommit(autoCommit);
				}
			} catch(LogException e) {
				if(StringUtil.OJ(e, typeof(OAuthExpiredException)) && this.GetInitiateMode() > 0) {
					this.connection.q("oauthexpiresin", "1");
					this.SetAutoCommit(autoCommit);
				} else {
					throw;
				}
			}
		}

		public void BeginTransaction() {
			this.Authenticate(AccessMode.Metadata);
			try {
				if(this.inner != null) {
					this.inner.BeginTransaction();
				}
			} catch(LogException e) {
				if(StringUtil.OJ(e, typeof(OAuthExpiredException)) && this.GetInitiateMode() > 0) {
					this.connection.q("oauthexpiresin", "1");
					this.BeginTransaction();
				} else {
					throw;
				}
			}
		}

		public void CommitTransaction() {
			this.Authenticate(AccessMode.Metadata);
			try {
				if(this.inner != null) {
					this.inner.CommitTransaction();
				}
			} catch(LogException e) {
				if(StringUtil.OJ(e, typeof(OAuthExpiredException)) && this.GetInitiateMode() > 0) {
					this.connection.q("oauthexpiresin", "1");
					this.CommitTransaction();
				} else {
					throw;
				}
			}
		}

		public void RollbackTransaction() {
			this.Authenticate(AccessMode.Metadata);
			try {
				if(this.inner != null) {
					this.inner.RollbackTransaction();
				}			
			} catch(LogException e) {
				if(StringUtil.OJ(e, typeof(OAuthExpiredException)) && this.GetInitiateMode() > 0) {
					this.connection.q("oauthexpiresin", "1");
					this.RollbackTransaction();
				} else {
					throw;
				}
			}
		}
		
		/// <summary>
		/// Returns the wrapped object as is, including null.
		/// </summary>
		public EvdeFen.Sql.IDataAccess GetNext() {
			return this.inner;
		}
		
		public int GetIsolationLevel() {
			this.Authenticate(AccessMode.Metadata);
			try {
				if(this.inner != null) {
					return this.inner.GetIsolationLevel();
				}
			} catch(LogException e) {
				if(StringUtil.OJ(e, typeof(OAuthExpiredException)) && this.GetInitiateMode() > 0) {
					this.connection.q("oauthexpiresin", "1");
					return this.GetIsolationLevel();
				} else {
					throw;
				}
			}
			// Returned only when there is no inner object.
			return -1;
		}

		public void SetIsolationLevel(int isolationLevel) {
			this.Authenticate(AccessMode.Metadata);
			try {
				if(this.inner != null) {
					this.inner.SetIsolationLevel(isolationLevel);
				}
			} catch(LogException e) {
				if(StringUtil.OJ(e, typeof(OAuthExpiredException)) && this.GetInitiateMode() > 0) {
					this.connection.q("oauthexpiresin", "1");
					this.SetIsolationLevel(isolationLevel);
				} else {
					throw;
				}
			}
		}

		/// <summary>
		/// Cancelling skips authentication and has no expiry retry.
		/// </summary>
		public void CancelQuery(EvdeFen.Sql.IDataStatement statement) {
			if(this.inner != null) {
				this.inner.CancelQuery(statement);
			}
		}

		public void Reset() {
		}

		public EvdeFen.Sql.CatalogInfo[] GetCatalogs() {
			// Catalogs and schemas authenticate but have no expiry retry, so any LogException
			// reaches the caller.
			this.Authenticate(AccessMode.Metadata);
			if(this.inner != null) {
				return this.inner.GetCatalogs();
			} else {
				return new EvdeFen.Sql.CatalogInfo[0];
			}
		}

		public EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog) {
			this.Authenticate(AccessMode.Metadata);
			if(this.inner != null) {
				return this.inner.GetSchemas(catalog);
			} else {
				return new EvdeFen.Sql.SchemaInfo[0];
			}
		}
        
		public EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string tableName, string[] types) {
			this.Authenticate(AccessMode.Metadata);
			try {
				if(this.inner != null) {
					return this.inner.GetTables(catalog, schema, tableName, types);
				}
			} catch(LogException e) {
				if(StringUtil.OJ(e, typeof(OAuthExpiredException)) && this.GetInitiateMode() > 0) {
					this.connection.q("oauthexpiresin", "1");
					return this.GetTables(catalog, schema, tableName, types);
				} else {
					throw;
				}
			}
			return new EvdeFen.Sql.TableInfo[0];
		}

		public EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string tableName) {
			this.Authenticate(AccessMode.Metadata);
			try {
				if(this.inner != null) {
					return inner.GetColumns(catalog, schema, tableName);
				}
			} catch(LogException e) {
				if(StringUtil.OJ(e, typeof(OAuthExpiredException)) && this.GetInitiateMode() > 0) {
					this.connection.q("oauthexpiresin", "1");
					return this.GetColumns(catalog, schema, tableName);
				} else {
					throw;
				}
			}
			return new EvdeFen.Sql.ColumnInfo[0];
		}

		/// <summary>
		/// Foreign keys skip both authentication and retry, and return null rather than an empty
		/// array when there is no inner object.
		/// </summary>
		public EvdeFen.Sql.ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string tableName, int keyDirection) {
			if(this.inner != null) {
				return this.inner.GetForeignKeys(catalog, schema, tableName, keyDirection);
			}
			return null;
		}

		public EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string tableName) {
			this.Authenticate(AccessMode.Metadata);
			try {
				if(this.inner != null) {
					return this.inner.GetIndexes(catalog, schema, tableName);
				}
			} catch(LogException e) {
				if(StringUtil.OJ(e, typeof(OAuthExpiredException)) && this.GetInitiateMode() > 0) {
					this.connection.q("oauthexpiresin", "1");
					return this.GetIndexes(catalog, schema, tableName);
				} else {
					throw;
				}
			}
			return new EvdeFen.Sql.IndexInfo[0];
		}

		public EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string procedureName) {
			this.Authenticate(AccessMode.Metadata);
			try {
				if(this.inner != null) {
					return this.inner.GetProcedures(catalog, schema, procedureName);
				}
			} catch(LogException e) {
				if(StringUtil.OJ(e, typeof(OAuthExpiredException)) && this.GetInitiateMode() > 0) {
					this.connection.q("oauthexpiresin", "1");
					return this.GetProcedures(catalog, schema, procedureName);
				} else {
					throw;
				}
			}
			return new EvdeFen.Sql.SpInfo[0];
		}
        
		public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedureName) {
			this.Authenticate(AccessMode.Metadata);
			try {
				if(this.inner != null) {
					return this.inner.GetProcedureParameters(catalog, schema, procedureName);
				}
			} catch(LogException e) {
				if(StringUtil.OJ(e, typeof(OAuthExpiredException)) && this.GetInitiateMode() > 0) {
					this.connection.q("oauthexpiresin", "1");
					return this.GetProcedureParameters(catalog, schema, procedureName);
				} else {
					throw;
				}
			}
			return new EvdeFen.Sql.SpParameterInfo[0];
		}

		/// <summary>
		/// Creating and preparing statements only forward; authentication happens in ExecuteQuery.
		/// </summary>
		public EvdeFen.Sql.IDataStatement CreateStatement(EvdeFen.Sql.SQLQuery sql) {
			if(this.inner != null) {
				return this.inner.CreateStatement(sql);
			} else {
				return null;
			}
		}

		public EvdeFen.Sql.PreparedResult PrepareQuery(EvdeFen.Sql.IDataStatement statement) {
			if(this.inner != null) {
				return this.inner.PrepareQuery(statement);
			} else {
				return null;
			}
		}

		public EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.QueryParameterCollection parameters, int fetchSize) {
			// Queries and TestConnection authenticate in Query mode; transaction and metadata
			// calls use Metadata mode.
			this.Authenticate(AccessMode.Query);
			try {
				if(this.inner != null) {
					EvdeFen.Sql.IResultSet resultSet = this.inner.ExecuteQuery(statement, parameters, fetchSize);
					// Each execution registers this object on its own result set, so OnNextPage
					// runs as later pages are fetched.
					resultSet.AddNextPageWatcher(this);
					return resultSet;
				}
			} catch(LogException e) {
				if(StringUtil.OJ(e, typeof(OAuthExpiredException)) && this.GetInitiateMode() > 0) {
					this.connection.q("oauthexpiresin", "1");
					return this.ExecuteQuery(statement, parameters, fetchSize);
				} else {
					throw;
				}
			}
			return null;
		}

		public void TestConnection() {
			this.Authenticate(AccessMode.Query);
			try {
				if(this.inner != null) {
					this.inner.TestConnection();
				}
			} catch(LogException e) {
				if(StringUtil.OJ(e, typeof(OAuthExpiredException)) && this.GetInitiateMode() > 0) {
					this.connection.q("oauthexpiresin", "1");
					// Retried once; a second failure reaches the caller.
					this.Authenticate(AccessMode.Query);
					if(this.inner != null) {
						this.inner.TestConnection();
					}
				} else {
					throw;
				}
			}
		}

		public void Connect() {
			// Connect calls RefreshIfNeeded instead of Authenticate before forwarding.
			this.RefreshIfNeeded();
			try {
				if(this.inner != null) {
					this.inner.Connect();
				}
			} catch(LogException e) {
				if(StringUtil.OJ(e, typeof(OAuthExpiredException)) && this.GetInitiateMode() > 0) {
					this.connection.q("oauthexpiresin", "1");
					this.Connect();
				} else {
					throw;
				}
			}
		}

		public void Disconnect() {
			// Disconnect forwards without authenticating.
			if(this.inner != null) {
				this.inner.Disconnect();
			}
		}
		
		public void OnNextPage(object fetchedRows) {
			// Requests authentication before another page only when StringUtil.su, given the
			// _nextpage_ensureoauth connection property and true, returns true.
			if(StringUtil.su(GetConnectionProperty("_nextpage_ensureoauth"), true)) {
				this.RequestAuthentication();
			}
		}
		
		/// <summary>
		/// Page ends need no action.
		/// </summary>
		public void OnPageEnd(EvdeFen.Sql.PageInfo pageInfo) {
		}
	}
}
