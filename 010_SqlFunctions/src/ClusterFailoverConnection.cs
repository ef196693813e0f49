/*
 * Wraps an inner data session and forwards most calls to it, adding failover across a list of
 * servers. A comma-separated Server or Port value with more than one part is kept here and turns
 * on cluster mode. GetConnectionProperty then answers Server and Port from those lists at
 * currentIndex. ShouldFailover inspects an error chain, or a disconnect recorded by
 * OnDisconnected, and calls TrySwitchServer. That method moves currentIndex round-robin and tests
 * each candidate through the data access until one connects.
 */
using System;
using System.Text;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/*
	 * You can define connection properties such as:
	 * 
	 * Server=server1,server2
	 * Port=30021,30022
	 * 
	 * Query could fail only if problem is caused by failed connection
	 */
	
	internal class ClusterFailoverConnection : IDataSession, IDataConnection, IErrorSink, IRecordSink
	{
		/// <summary>
		/// Target of every forwarded call; the forwarding members use it without a null check.
		/// </summary>
		private IDataSession inner;

		/// <summary>
		/// Position in servers, and in ports when a port list is set, of the server in use. Only
		/// TrySwitchServer changes it.
		/// </summary>
		private int currentIndex = 0;
		private bool isCluster = false;
		private RecordList<string> ports = null;
        private RecordList<string> servers = null;
        /// <summary>
        /// Set by OnDisconnected and cleared only after a successful switch. Until then, an earlier
        /// disconnect can still trigger failover for a later, unrelated error.
        /// </summary>
        private System.Exception lastError = null;

        public bool ShouldFailover(System.Exception error, IDataAccess dataAccess)
        {
            bool result;
            // Failover needs a server list. A port list alone sets isCluster but leaves servers
            // null, so no switch happens.
            if (!isCluster || servers == null)
                result = false;
            else
            {
                System.Exception exception = error;
                // The loop stops at the first ContextException in the chain, or at a
                // ClientException whose message contains "actively refused". Either one leaves
                // exception non-null and leads to a switch, while reaching the end of the chain
                // means no switch for this error.
                while (exception != null && !(exception is ContextException))
                {
                    // The message is read from the exception being examined at each level of the
                    // chain.
                    if (exception is ClientException && exception.Message.ToLower().Contains("actively refused"))
                        break;
                    exception = exception.InnerException;
                }
                if (exception != null)
                {
                    result = TrySwitchServer(error, dataAccess);
                }
                else if (lastError != null && lastError is ContextException)
                {
                    result = TrySwitchServer(lastError, dataAccess);
                }
                else
                    result = false;
            }
            return result;
        }

        public string GetCatalogName() {
			string name = inner.GetCatalogName();
			return name;
		}

		public string GetSchemaName() {
			string name = inner.GetSchemaName();
			return name;
		}

		public RecordList<string> ListConnectionPropertyNames() {
			RecordList<string> list = inner.ListConnectionPropertyNames();
			return list;
		}

		public IDataAccess GetDataAccess() {
			IDataAccess dataAccess = inner.GetDataAccess();
			return dataAccess;
		}

		public IDataAccess GetMetadataAccess() {
			IDataAccess dataAccess = inner.GetMetadataAccess();
			return dataAccess;
		}

		public QueryCacheManager GetSchemaProvider() {
			QueryCacheManager ds = inner.GetSchemaProvider();
			return ds;
		}

		public ISqlDataSession GetQueryBuilder(Boolean needClone) {
			ISqlDataSession dataConnection = inner.GetQueryBuilder(needClone);
			return dataConnection;
		}

		public IRecordFinder GetStatementCache() {
			IRecordFinder connectionInfo = inner.GetStatementCache();
			return connectionInfo;
		}

		public String GetConnectionProperty(String name) {
			string result;
			// A Server or Port list is read at the current index; a single value given with a list
			// of the other stays with the inner session.
			if (isCluster && servers != null && StringUtil.sx(name, "Server"))
			{
				result = servers.GetAt(currentIndex);
			}
			else if (isCluster && ports != null && StringUtil.sx(name, "Port")) {
				result = ports.GetAt(currentIndex);
			} else {
				result = inner.GetConnectionProperty(name);
			}
			return result;
		}

		public object GetDbOptionValue(DbOptions option) {
			object obj = inner.GetDbOptionValue(option);
			return obj;
		}

		public bool GetBoolProperty(string name, bool defv) {
			bool b = inner.GetBoolProperty(name, defv);
			return b;
		}

		public int GetIntProperty(string name, int defv) {
			int ix = inner.GetIntProperty(name, defv);
			return ix;
		}

		public string GetStringOption(DbOptions option, String defv) {
			string str = inner.GetStringOption(option, defv);
			return str;
		}

		public bool GetBoolOption(DbOptions option, bool defv) {
			bool b = inner.GetBoolOption(option, defv);
			return b;
		}

		public int GetIntOption(DbOptions option, int defv) {
			int ix = inner.GetIntOption(option, defv);
			return ix;
		}

		public bool IsConnectionPropertySupported(String support) {
			bool support2 = inner.IsConnectionPropertySupported(support);
			return support2;
		}

		public String GetSourceName() {
			string str = inner.GetSourceName();
			return str;
		}

		public String[] GetStringArrayOption(DbOptions argOption, String[] arrDefault) {
			string[] strArray = inner.GetStringArrayOption(argOption, arrDefault);
			return strArray;
		}

		public SourceDataTimeFormats GetSourceDateTimeFormats() {
			SourceDataTimeFormats bxs = inner.GetSourceDateTimeFormats();
			return bxs;
		}

		public DataValueConverter GetResultTypeMap() {
			DataValueConverter converter = inner.GetResultTypeMap();
			return converter;
		}

		public DataValueConverter GetParameterTypeMap() {
			DataValueConverter converter = inner.GetParameterTypeMap();
			return converter;
		}

		public void SetConnectionProperty(String name, String value)
		{
			if (StringUtil.sx(name, "Server"))
			{
				// Cluster
				string[] arr = StringUtil.oV(value, true, ",");
				// The number of parts is checked, so a single value is passed to the inner session
				// and only a list turns on cluster mode.
				if (arr.Length > 1)
				{
					servers = new RecordList<string>();
					for (int i = 0; i < arr.Length; i++)
        			{
						servers.Add(arr[i]);
        			}
					// servers holds arr.Length items, more than one, so the count check always
					// passes here. No shown code sets isCluster back to false.
					if (!isCluster && servers.CountItems() > 0)
					{
						isCluster = true;
					}
					// Returning here keeps the list away from the inner session, which never
					// receives it.
					return;
				}
			}
			else if (StringUtil.sx(name, "Port"))
			{
				// Cluster
				string[] arr = StringUtil.oV(value, true, ",");
				if (arr.Length > 1)
				{
					ports = new RecordList<string>();
					for (int i = 0; i < arr.Length; i++)
        			{
						ports.Add(arr[i]);
        			}
					if (!isCluster && ports.CountItems() > 0)
					{
						isCluster = true;
					}
					return;
				}
			}
			
			// Single values and every other property go to the inner session. A single Server
			// value set after a list does not clear servers, so GetConnectionProperty keeps
			// answering from the list.
			inner.SetConnectionProperty(name, value);
		}

		public CatalogInfo[] GetCatalogs() {
			CatalogInfo[] catalogInfo = inner.GetCatalogs();
			return catalogInfo;
		}

		public SchemaInfo[] GetSchemas(String catalogName) {
			SchemaInfo[] schemaInfo = inner.GetSchemas(catalogName);
			return schemaInfo;
		}

		public TableInfo[] GetTables(String catalogName, String schemaName, String tableName) {
			TableInfo[] tableInfo = inner.GetTables(catalogName, schemaName, tableName);
			return tableInfo;
		}

		public TableInfo[] GetViews(String catalogName, String schemaName, String tableName) {
			TableInfo[] viewInfo = inner.GetViews(catalogName, schemaName, tableName);
			return viewInfo;
		}

		public ColumnInfo[] GetColumns(String catalogName, String schemaName, String tableName) {
			ColumnInfo[] colInfo = inner.GetColumns(catalogName, schemaName, tableName);
			return colInfo;
		}

		public SpInfo[] GetProcedures(String catalogName, String schemaName, String spName) {
			SpInfo[] spInfo = inner.GetProcedures(catalogName, schemaName, spName);
			return spInfo;
		}

		public SpParameterInfo[] GetProcedureParameters(String catalogName, String schemaName, String spName) {
			SpParameterInfo[] spParameterInfo = inner.GetProcedureParameters(catalogName, schemaName, spName);
			return spParameterInfo;
		}

		public object GetDbOption(DbOptions option) {
			object dbOption = inner.GetDbOption(option);
			return dbOption;
		}

        public FormulaEvaluationContext GetFormulaContext()
        {
            FormulaEvaluationContext result = inner.GetFormulaContext();
            return result;
        }

        public IFormulaBuilder GetFormulaBuilder()
        {
            IFormulaBuilder result = inner.GetFormulaBuilder();
            return result;
        }

        public void RegisterFunction(IFunction localFunction)
		{
			inner.RegisterFunction(localFunction);
		}

		public IFunctionResolver GetFunctionResolver(SqlStatement stmt) {
			IFunctionResolver functionResolver = inner.GetFunctionResolver(stmt);
			return functionResolver;
		}

		public IQueryEvaluation GetQueryEvaluation() {
			IQueryEvaluation q = inner.GetQueryEvaluation();
			return q;
		}

		public QueryResultState GetSqlDialect() {
			QueryResultState state = inner.GetSqlDialect();
			return state;
		}

		public object GetServiceObject(Type type) {
			object service = inner.GetServiceObject(type);
			return service;
		}

		public void WriteLog(string message, int type, string executor, string originator)
		{
			inner.WriteLog(message, type, executor, originator);
		}

		/// <summary>
		/// ResetState, SetSessionValue, Reconnect, SetIntProperty, HandleError and every sink
		/// callback except OnDisconnected do nothing here and are not forwarded to the inner
		/// session.
		/// </summary>
		public void ResetState() {
		}

		public void SetSessionValue(string tableName, string schemaName, string catalogName) {
		}

		public TypedHashtable<string, ColumnInfoCollection> GetStatementSources(SqlStatement stmt) {
			TypedHashtable<string, ColumnInfoCollection> sources = inner.GetStatementSources(stmt);
			return sources;
		}

		public ConnectionOptionsCache GetSqlOptions() {
			ConnectionOptionsCache options = inner.GetSqlOptions();
			return options;
		}

		/// <summary>
		/// Returns zero without asking the inner session; GetQueryCache likewise returns null on
		/// its own.
		/// </summary>
		public uint GetTimeoutSeconds() {
			uint cancelTimeoutInSecs = 0u;
			return cancelTimeoutInSecs;
		}

		public DataConnection GetEvaluationEngine() {
			DataConnection sqlClientAccess = inner.GetEvaluationEngine();
			return sqlClientAccess;
		}

		public void Reconnect() {
		}

		public BulkRowsManager GetQueryCache() {
			BulkRowsManager cancelInfo = null;
			return cancelInfo;
		}

		public RecordList<string> GetSchemaNames(String tableName) {
			RecordList<string> strings = inner.GetSchemaNames(tableName);
			return strings;
		}

		public ILogger GetLogger() {
			ILogger logger = inner.GetLogger();
			return logger;
		}

		public void OnServerMessage(int code, string message) {
		}

		public void OnWarning(string source, int code, string message) {
		}

		public void OnDataReceived(byte[] data, Boolean last) {
		}

		/// <summary>
		/// The one callback with an effect: it records a ContextException so that the next
		/// ShouldFailover switches servers even when its own error does not look like a connection
		/// failure.
		/// </summary>
		public void OnDisconnected(int code, string message)
        {
            lastError = new ContextException("ClusterConnection", "Connection disconnected.");
        }

        public void OnReconnected(int code, string message) {
		}

		public void OnTimeout() {
		}

		public void OnBatchReceived(byte[] data, string first, string second, string third, bool[] flags) {
		}
		
		public void OnInfo(string message) {
		}
		
		/// <summary>
		/// Tries each other server once, in round-robin order, starting after the current one and
		/// stopping before it wraps back. Example with three servers and currentIndex 1: start is
		/// 2, so indexes 2 and then 0 are tested, and the loop ends when start reaches 4, because 4
		/// % 3 equals 1 % 3.
		/// </summary>
		private bool TrySwitchServer(Exception error, IDataAccess dataAccess)
		{
			bool foundServer = false;
			int ptr = currentIndex;
			int start = ptr + 1;
			while (start % servers.CountItems() != ptr % servers.CountItems())
			{
				// currentIndex moves before the test and is not restored when every candidate
				// fails, so it ends on the last server tried (index 0 in the example above).
				currentIndex = start % servers.CountItems();
				start++;
				try
				{
					dataAccess.TestConnection();
				}
				catch (Exception)
				{
					continue;
				}
				foundServer = true;
				
				StringBuilder sb = new StringBuilder();
				string host = servers.GetAt(currentIndex);
				// The port comes from GetConnectionProperty, so it is the port-list entry at the
				// new index, or the inner session's Port when no list was given.
				string port = GetConnectionProperty("Port");
				sb.Append("Switch to Server [").Append(host).Append(":").Append(port).Append("], caused by [").Append(StringUtil.qD(error)).Append("]");
				ILogger logger = inner.GetLogger();
				if (logger != null)
				{
					logger.Log(2, "[ |Q-Id]\t[INFO|Connec] Cluster", sb.ToString(), "INFO", "Connec");
				}
				break;
			}
			if (foundServer)
			{
				// Clearing the stored disconnect keeps it from causing another switch.
				lastError = null;
			}
			return foundServer;
		}

		public void SetIntProperty(string name, int value) {}

		public void HandleError(System.Exception error, int code) {}
	}
}
