using System;
using EvdeFen.Sql;
namespace SqlFunctions {
	/// <summary>
	/// A retrying decorator for the IDataAccess interface.
	/// </summary>
	internal class InterceptingDataAccess : IDataAccess {
		/// <summary>
		/// A delegate class that wraps the GetIsolationLevel method.
		/// </summary>
		private delegate int GetIsolationLevelCall();
		
		/// <summary>
		/// A delegate class that wraps the GetAutoCommit method.
		/// </summary>
		private delegate bool GetAutoCommitCall();
		
		/// <summary>
		/// A delegate class that wraps the GetCatalogs method.
		/// </summary>
		private delegate CatalogInfo[] GetCatalogsCall();
		
		/// <summary>
		/// A delegate class that wraps the GetSchemas method.
		/// </summary>
		private delegate SchemaInfo[] GetSchemasCall(string catalog);
		
		/// <summary>
		/// A delegate class that wraps the GetTables method.
		/// </summary>
		private delegate TableInfo[] GetTablesCall(string catalog, string schema, string table, string[] types);
		
		/// <summary>
		/// A delegate class that wraps the GetColumns method.
		/// </summary>
		private delegate ColumnInfo[] GetColumnsCall(string catalog, string schema, string table);
		
		/// <summary>
		/// A delegate class that wraps the GetForeignKeys method.
		/// </summary>
		private delegate ForeignKeyInfo[] GetForeignKeysCall(string primaryCatalog, string primarySchema, string primaryTable, int direction);
		
		/// <summary>
		/// A delegate class that wraps the GetIndexes method.
		/// </summary>
		private delegate IndexInfo[] GetIndexesCall(string catalog, string schema, string table);
		
		/// <summary>
		/// A delegate class that wraps the GetProcedureParameters method.
		/// </summary>
		private delegate SpParameterInfo[] GetProcedureParametersCall(string catalog, string schema, string procedure);
		
		/// <summary>
		/// A delegate class that wraps the GetProcedures method.
		/// </summary>
		private delegate SpInfo[] GetProceduresCall(string catalog, string schema, string procedure);
		
		/// <summary>
		/// A delegate class that wraps the CreateStatement method.
		/// </summary>
		private delegate IDataStatement CreateStatementCall(SQLQuery query);
		
		/// <summary>
		/// A delegate class that wraps the PrepareQuery method.
		/// </summary>
		private delegate PreparedResult PrepareQueryCall(IDataStatement statement);
		
		/// <summary>
		/// A delegate class that wraps the ExecuteQuery method.
		/// </summary>
		private delegate IResultSet ExecuteQueryCall(IDataStatement statement, QueryParameterCollection parameters, int fetchSize);
		
		/// <summary>
		/// A delegate class that wraps the TestConnection method.
		/// </summary>
		private delegate void TestConnectionCall();
		
		/// <summary>
		/// A delegate class that wraps the Connect method.
		/// </summary>
		private delegate void ConnectCall();
		
		/// <summary>
		/// A delegate class that wraps the Reset method.
		/// </summary>
		private delegate void ResetCall();
		
		/// <summary>
		/// A delegate class that wraps the SetAutoCommit method.
		/// </summary>
		private delegate void SetAutoCommitCall(bool autocommit);
		
		/// <summary>
		/// A delegate class that wraps the BeginTransaction method.
		/// </summary>
		private delegate void BeginTransactionCall();
		
		/// <summary>
		/// A delegate class that wraps the CommitTransaction method.
		/// </summary>
		private delegate void CommitCall();
		
		/// <summary>
		/// A delegate class that wraps the RollbackTransaction method.
		/// </summary>
		private delegate void RollbackCall();
		
		/// <summary>
		/// A delegate class that wraps the SetIsolationLevel method.
		/// </summary>
		private delegate void SetIsolationLevelCall(int isolationLevel);
		
		/// <summary>
		/// A delegate class that wraps the CancelQuery method.
		/// </summary>
		private delegate void CancelQueryCall(IDataStatement statement);
		
		/// <summary>
		/// Gets the next IDataAccess in the chain.
		/// </summary>
		/// <returns>The next IDataAccess.</returns>
		public IDataAccess GetNext()
		{
			// Returns the wrapped instance, so callers can reach the undecorated data access and
			// bypass retries.
			IDataAccess result = inner;
			return result;
		}
		
		/// <summary>
		/// Gets the isolation level.
		/// </summary>
		/// <returns>The isolation level.</returns>
		public int GetIsolationLevel() {
			int result;
			// When no retry invoker is set, every method in this class calls the wrapped instance
			// directly, with no retry and no error reporting.
			if(retryInvoker != null){
				GetIsolationLevelCall method = new GetIsolationLevelCall(inner.GetIsolationLevel);
				// DynamicInvoke returns object, so value-type results come back boxed and are
				// unboxed by this cast.
				result = (int)retryInvoker.Invoke(method, null);
			}
			else{
				result = inner.GetIsolationLevel();
			}
			return result;
		}
		
		/// <summary>
		/// Gets the auto commit.
		/// </summary>
		/// <returns><c>true</c>autocommit is true, otherwise, <c>false</c>.</returns>
		public bool GetAutoCommit() {
			bool result;
			if(retryInvoker != null){
				GetAutoCommitCall method = new GetAutoCommitCall(inner.GetAutoCommit);
				result = (bool)retryInvoker.Invoke(method, null);
			}
			else{
				result = inner.GetAutoCommit();
			}
			return result;
		}
		
		/// <summary>
		/// Gets the supported catalogs and their properties.
		/// </summary>
		/// <returns>The catalogs and their properties.</returns>
		public CatalogInfo[] GetCatalogs() {
			CatalogInfo[] result;
			if(retryInvoker != null){
				GetCatalogsCall method = new GetCatalogsCall(inner.GetCatalogs);
				result = (CatalogInfo[])retryInvoker.Invoke(method, null);
			}
			else{
				result = inner.GetCatalogs();
			}
			return result;
		}
		
		/// <summary>
		/// Gets the supported schemas for a given catalog.
		/// </summary>
		/// <param name="catalog">The catalog to retrieve schemas.</param>
		/// <returns>The schemas and their properties.</returns>
		public SchemaInfo[] GetSchemas(string catalog) {
			SchemaInfo[] result;
			if(retryInvoker != null){
				GetSchemasCall method = new GetSchemasCall(inner.GetSchemas);
				// Arguments go as an object array whose order must match the delegate signature;
				// DynamicInvoke fails on a count or type mismatch.
				result = (SchemaInfo[])retryInvoker.Invoke(method, new object[1]
				{
					catalog
				});
			}
			else{
				result = inner.GetSchemas(catalog);
			}
			return result;
		}
		
		/// <summary>
		/// Gets the supported tables for a given catalog and schema.
		/// </summary>
		/// <param name="catalog">The catalog. (optional)</param>
		/// <param name="schema">The schema. (optional)</param>
		/// <param name="table">The table to retrieve. (optional)</param>
		/// <param name="types">The table types to retrieve. (optional)</param>
		/// <returns>The tables and their properties.</returns>
		public TableInfo[] GetTables(string catalog, string schema, string table, string[] types) {
			TableInfo[] result;
			if(retryInvoker != null){
				GetTablesCall method = new GetTablesCall(inner.GetTables);
				result = (TableInfo[])retryInvoker.Invoke(method, new object[4]
				{
					catalog, 
					schema, 
					table, 
					types
				});
			}
			else{
				result = inner.GetTables(catalog, schema, table, types);
			}
			return result;
		}
		
		/// <summary>
		/// Gets the supported columns for a given catalog, schema, and/or table.
		/// </summary>
		/// <param name="catalog">The catalog. (optional)</param>
		/// <param name="schema">The schema. (optional)</param>
		/// <param name="table">The table to retrieve. (optional)</param>
		/// <returns>The columns and their properties.</returns>
		public ColumnInfo[] GetColumns(string catalog, string schema, string table) {
			ColumnInfo[] result;
			if(retryInvoker != null){
				GetColumnsCall method = new GetColumnsCall(inner.GetColumns);
				result = (ColumnInfo[])retryInvoker.Invoke(method, new object[3]
				{
					catalog, 
					schema, 
					table
				});
			}
			else{
				result = inner.GetColumns(catalog, schema, table);
			}
			return result;
		}
		
		/// <summary>
		/// Gets the foreign keys applied for a  given catalog, schema, table, and direction.
		/// </summary>
		/// <param name="primaryCatalog">The primary catalog. (optional)</param>
		/// <param name="primarySchema">The primary schema. (optional)</param>
		/// <param name="primaryTable">The primary table. (optional)</param>
		/// <param name="direction">The direction.</param>
		/// <returns>The foreign keys.</returns>
		public ForeignKeyInfo[] GetForeignKeys(string primaryCatalog, string primarySchema, string primaryTable, int direction) {
			ForeignKeyInfo[] result;
			if(retryInvoker != null){
				GetForeignKeysCall method = new GetForeignKeysCall(inner.GetForeignKeys);
				// The int direction is boxed into the argument array and unboxed by DynamicInvoke
				// before the call.
				result = (ForeignKeyInfo[])retryInvoker.Invoke(method, new object[4]
				{
					primaryCatalog, 
					primarySchema, 
					primaryTable, 
					direction
				});
			}
			else{
				result = inner.GetForeignKeys(primaryCatalog, primarySchema, primaryTable, direction);
			}
			return result;
		}
		
		/// <summary>
		/// Gets the indexes applied for a given catalog, schema, and/or table.
		/// </summary>
		/// <param name="catalog">The catalog. (optional)</param>
		/// <param name="schema">The schema. (optional)</param>
		/// <param name="table">The table to retrieve. (optional)</param>
		/// <returns>The indexes and their properties.</returns>
		public IndexInfo[] GetIndexes(string catalog, string schema, string table) {
			IndexInfo[] result;
			if(retryInvoker != null){
				GetIndexesCall method = new GetIndexesCall(inner.GetIndexes);
				result = (IndexInfo[])retryInvoker.Invoke(method, new object[3]
				{
					catalog, 
					schema, 
					table
				});
			}
			else{
				result = inner.GetIndexes(catalog, schema, table);
			}
			return result;
		}
		
		/// <summary>
		/// Gets all stored procedure parameters.
		/// </summary>
		/// <param name="catalog">The catalog.</param>
		/// <param name="schema">The schema.</param>
		/// <param name="procedure">The procedure.</param>
		/// <returns>All stored procedures parameters.</returns>
		public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
			SpParameterInfo[] result;
			if(retryInvoker != null){
				GetProcedureParametersCall method = new GetProcedureParametersCall(inner.GetProcedureParameters);
				result = (SpParameterInfo[])retryInvoker.Invoke(method, new object[3]
				{
					catalog, 
					schema, 
					procedure
				});
			}
			else{
				result = inner.GetProcedureParameters(catalog, schema, procedure);
			}
			return result;
		}
		
		/// <summary>
		/// Gets all stored procedures.
		/// </summary>
		/// <param name="catalog">The catalog.</param>
		/// <param name="schema">The schema.</param>
		/// <param name="procedure">The procedure.</param>
		/// <returns>All stored procedures.</returns>
		public SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
			SpInfo[] result;
			if(retryInvoker != null){
				GetProceduresCall method = new GetProceduresCall(inner.GetProcedures);
				result = (SpInfo[])retryInvoker.Invoke(method, new object[3]
				{
					catalog, 
					schema, 
					procedure
				});
			}
			else{
				result = inner.GetProcedures(catalog, schema, procedure);
			}
			return result;
		}
		
		/// <summary>
		/// Creates a statement.
		/// </summary>
		/// <param name="query">The query object.</param>
		/// <returns>The statement.</returns>
		public IDataStatement CreateStatement(SQLQuery query) {
			IDataStatement result;
			if(retryInvoker != null){
				CreateStatementCall method = new CreateStatementCall(inner.CreateStatement);
				result = (IDataStatement)retryInvoker.Invoke(method, new object[1]
				{
					query
				});
			}
			else{
				result = inner.CreateStatement(query);
			}
			return result;
		}
		
		/// <summary>
		/// Prepares a query to get its columns.
		/// </summary>
		/// <param name="statement">The statement to prepare.</param>
		/// <returns>The prepared result.</returns>
		public PreparedResult PrepareQuery(IDataStatement statement) {
			PreparedResult result;
			if(retryInvoker != null){
				PrepareQueryCall method = new PrepareQueryCall(inner.PrepareQuery);
				result = (PreparedResult)retryInvoker.Invoke(method, new object[1]
				{
					statement
				});
			}
			else{
				result = inner.PrepareQuery(statement);
			}
			return result;
		}
		
		/// <summary>
		/// Executes a data statement.
		/// </summary>
		/// <param name="statement">The statement to execute.</param>
		/// <param name="parameters">The parameters to use.</param>
		/// <param name="fetchSize">The fetch size.</param>
		/// <returns>The result set.</returns>
		public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int fetchSize) {
			IResultSet result;
			if(retryInvoker != null){
				ExecuteQueryCall method = new ExecuteQueryCall(inner.ExecuteQuery);
				// A retried ExecuteQuery runs the statement again from the start, so a retry after
				// a partial failure repeats the whole execution.
				result = (IResultSet)retryInvoker.Invoke(method, new object[3]
				{
					statement, 
					parameters, 
					fetchSize
				});
			}
			else{
				result = inner.ExecuteQuery(statement, parameters, fetchSize);
			}
			return result;
		}
		
		/// <summary>
		/// Tests the connection to the data source.
		/// </summary>
		/// <exception cref="DataSourceException">If the connection fails</exception>
		public void TestConnection() {
			if(retryInvoker != null){
				TestConnectionCall method = new TestConnectionCall(inner.TestConnection);
				retryInvoker.Invoke(method, null);
			}
			else{
				inner.TestConnection();
			}
		}
		
		/// <summary>
		/// Opens a connection to the data source.
		/// </summary>
		/// <exception cref="DataSourceException">If the connection fails</exception>
		public void Connect() {
			if(retryInvoker != null){
				ConnectCall method = new ConnectCall(inner.Connect);
				retryInvoker.Invoke(method, null);
			}
			else{
				inner.Connect();
			}
		}
		
		/// <summary>
		/// Closes the connection to the data source.
		/// </summary>
		/// <exception cref="DataSourceException">If the disconnection fails</exception>
		public void Disconnect() {
			// Disconnect alone is never retried, even when a retry invoker is set.
			inner.Disconnect();
		}
		
		/// <summary>
		/// Rollback all uncommitted transactions, if any, and free all resources used.
		/// </summary>
		/// <exception cref="DataSourceException">If the reset fails</exception>
		public void Reset() {
			if(retryInvoker != null){
				ResetCall method = new ResetCall(inner.Reset);
				retryInvoker.Invoke(method, null);
			}
			else{
				inner.Reset();
			}
		}
		
		/// <summary>
		/// Sets the auto-commit mode.
		/// </summary>
		/// <param name="autocommit">'true' to commit automatically.</param>
		/// <exception cref="DataSourceException">If there is a problem setting autocommit.</exception>
		public void SetAutoCommit(bool autocommit) {
			if(retryInvoker != null){
				SetAutoCommitCall method = new SetAutoCommitCall(inner.SetAutoCommit);
				retryInvoker.Invoke(method, new object[1]
				{
					autocommit
				});
			}
			else{
				inner.SetAutoCommit(autocommit);
			}
		}
		
		/// <summary>
		/// Begins a transaction.
		/// </summary>
		/// <exception cref="DataSourceException">If a database error occurs.</exception>
		public void BeginTransaction() {
			if(retryInvoker != null){
				BeginTransactionCall method = new BeginTransactionCall(inner.BeginTransaction);
				retryInvoker.Invoke(method, null);
			}
			else{
				inner.BeginTransaction();
			}
		}
		
		/// <summary>
		/// Commits any pending transactions.
		/// </summary>
		/// <exception cref="DataSourceException">If a database error occurs.</exception>
		public void CommitTransaction() {
			if(retryInvoker != null){
				CommitCall method = new CommitCall(inner.CommitTransaction);
				// A commit that fails with a retryable error is sent again; the retry loop cannot
				// tell whether the first attempt took effect.
				retryInvoker.Invoke(method, null);
			}
			else{
				inner.CommitTransaction();
			}
		}
		
		/// <summary>
		/// Rollback any pending transactions.
		/// </summary>
		/// <exception cref="DataSourceException">If a database error occurs.</exception>
		public void RollbackTransaction() {
			if(retryInvoker != null){
				RollbackCall method = new RollbackCall(inner.RollbackTransaction);
				retryInvoker.Invoke(method, null);
			}
			else{
				inner.RollbackTransaction();
			}
		}
		
		/// <summary>
		/// Sets the transaction isolation level.
		/// </summary>
		/// <param name="isolationLevel">The level to set.</param>
		/// <exception cref="DataSourceException">If a database error occurs.</exception>
		/// <remarks>see TRANSACTION_* level constants.</remarks>
		public void SetIsolationLevel(int isolationLevel) {
			if(retryInvoker != null){
				SetIsolationLevelCall method = new SetIsolationLevelCall(inner.SetIsolationLevel);
				retryInvoker.Invoke(method, new object[1]
				{
					isolationLevel
				});
			}
			else{
				inner.SetIsolationLevel(isolationLevel);
			}
		}
		
		/// <summary>
		/// Cancels the specified query.
		/// </summary>
		/// <param name="statement">The query statement.</param>
		/// <exception cref="DataSourceException">If an error occurs attempting to cancel the query.</exception>
		public void CancelQuery(IDataStatement statement) {
			if(retryInvoker != null){
				CancelQueryCall method = new CancelQueryCall(inner.CancelQuery);
				retryInvoker.Invoke(method, new object[1]
				{
					statement
				});
			}
			else{
				inner.CancelQuery(statement);
			}
		}
		private IDataAccess inner;
		private RetryInvoker retryInvoker;

		/// <summary>
		/// The retry handler.
		/// </summary>
		internal sealed class RetryInvoker {
			/// <summary>
			/// Execute the delegate function with error retry.
			/// </summary>
			/// <param name="m">The delegate function to execute.</param>
			/// <param name="args">The arguments to pass to the delegate function.</param>
			/// <returns>The method return value.</returns>
			/// <exception cref="Exception">If the last attempt attempt fails.</exception>
			public object Invoke(Delegate m, object[] args) {
				object obj = null;

				// The configured wait is only the starting value; a retryable exception with a
				// positive GetFullMessage value replaces it for this and later attempts.
				int wait = retryWait;
				int times = 0;
				Exception ex = null;

				while(true) {
					try {
						// The counter is raised before the call, so with maxRetries of 3 the call
						// runs at most 4 times: one first attempt plus three retries.
						times++;
						obj = m.DynamicInvoke(args);
						// Clearing the stored exception on success keeps an earlier failure from
						// being rethrown after a later attempt succeeds.
						ex = null;
						break;
					} catch(Exception pe)	{
						// Errors with no FilterCondition2 anywhere in their cause chain, and
						// errors once the retry budget is used up, are reported and rethrown right
						// away without sleeping.
						if (times > maxRetries || !StringUtil.HasCause(pe, typeof(FilterCondition2))) {
							exceptionHandler.Report(pe);
							ex = pe;
							break;
						}
						
						// The retryable exception may be wrapped, so the inner-exception chain is
						// searched for it.
						FilterCondition2 retryException = FindRetryException(pe);
						if(retryException != null) {
							if(retryException.GetFullMessage() > 0){
								wait = retryException.GetFullMessage();
							}
						}
						else {
							// This branch breaks without setting ex, so Invoke then returns null
							// instead of throwing.
							exceptionHandler.Report(pe);
							break;
						}

						// The logger is optional, so the retry is only logged when one is
						// configured.
						if(connection.GetLogger()!=null) {
							connection.GetLogger().Log(1, "Core ", LogMessages.Format("Retrying the request attempt number [{0}] after finding error: {1}", new object[2]
							{
								times, 
								StringUtil.Describe(retryException)
							}));
						}

						// The sleep blocks the calling thread for the whole wait; the retry
						// decision below is made only after it.
						System.Threading.Thread.Sleep(wait);

						// The handler gets a final veto after the wait; if it refuses, the
						// original outer exception is rethrown, not the inner retryable one.
						if(!exceptionHandler.CanRetry(retryException))	{
							ex = pe;
							break;
						}
					}
				}

				if(ex != null) {
					if(ex is System.Reflection.TargetInvocationException && ex.InnerException != null) {
						ex = ex.InnerException;
					}
					// Rethrowing with "throw ex" resets the stack trace of the caught exception to
					// this point.
					throw ex;
				}
				return obj;
			}

			/// <summary>
			/// Get the retryable exception.
			/// </summary>
			/// <param name="a">The exception to inspect.</param>
			/// <returns>The retryable exception, or null.</returns>
			/// <remarks>
			/// The exception could be the retryable exception itself or wrapped in another exception.
			/// </remarks>
			private FilterCondition2 FindRetryException(Exception a)
			{	
				Exception ex2 = a;

				FilterCondition2 result = null;
				// Walks inward through InnerException and returns the outermost match; null when
				// no exception in the chain is a FilterCondition2.
				while (ex2 != null)
				{
					if (ex2 is FilterCondition2)
					{
						result = (FilterCondition2)ex2;
						break;
					}
					ex2 = ex2.InnerException;
				}
				return result;
			}
			private int retryWait;
			private int maxRetries;
			private IExceptionHandler exceptionHandler;
			private IDataConnection connection;
		}
	}
	
}
