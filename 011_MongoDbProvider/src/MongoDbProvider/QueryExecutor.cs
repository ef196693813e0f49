/*
 * Runs provider requests on a task engine and resolves object names to the place where their
 * definitions live. ExecuteRequest lazily builds one EngineHandle per executor under a lock, takes
 * an engine from it, and fills the request state with session objects, statement details and
 * headers. Callers then point the engine at a target using an ObjectLocation from
 * TryResolveObject. TryResolveObject tries directory, schema and catalog sources in that order, as
 * selected by bit flags.
 */
using System;
using System.IO;

namespace MongoDbProvider {
internal class QueryExecutor
{
	private readonly MongoDbConnection2 connection;
	private EngineHandle factory;
	private string basePath = null;
	private SystemTableScripts _mDb = null;
	private readonly object synchronizeRoot = new object();
	private EvdeFen.Sql.IDataAccess queryCommand;
	private EvdeFen.Sql.ILogger logger;

	public QueryExecutor(MongoDbConnection2 connection, EvdeFen.Sql.IDataAccess queryCommand)
	{
		this.connection = connection;
		this.queryCommand = queryCommand;
		this.logger = this.connection == null ? null : this.connection.GetLogger();
	}

	public ISymbolTable ExecuteRequest(QueryRequest query, ResultSink output)
	{
		ISymbolTable taskEngine = null;
		// Double-checked creation. Only the thread that builds the factory takes its first engine
		// from x(); every other call, including a thread that lost the race, gets its engine from
		// J().
		if (this.factory == null) {
			lock(synchronizeRoot) {
				if (this.factory == null) {
					EngineHandle newFactory = ManagedFactory(this.connection);
					taskEngine = newFactory.x();
					newFactory.S = null;
					this.factory = newFactory;
				}
			}
		}
		if (taskEngine == null) {
			taskEngine = this.factory.J();
		}

		RequestState state = ((RequestCore)taskEngine).D();
		state.buy.d = true;
		state.buy.G = true;
		state.E("connection", this.connection);
		state.E("dataaccess", this.queryCommand);
		EvdeFen.Sql.ILogger sessionLogger = this.connection == null ? null : this.connection.GetLogger();
		state.E("logger", sessionLogger);
		state.E("statestore", new StateStore(sessionLogger));

		if (query != null) {
			state.E("statement", query.GetStatement());
			EvdeFen.Sql.SQLQuery src_query = query.GetQuery();
			// The engine receives a Clone() of the parsed query rather than the instance held by
			// the SQLQuery. When there is no SQLQuery, the query entry is null and queryid is
			// empty.
			EvdeFen.Sql.SqlParser parsedQuery = src_query == null ? null : (EvdeFen.Sql.SqlParser) src_query.GetQuery().Clone();
			state.E("query", parsedQuery);
			state.E("parameters", query.GetParameters());
			state.E("behavior", query.GetMode());
			state.E("queryid", src_query == null ? "" : src_query.GetQueryId());
			// Runs after the state is filled, with a connection step and a statement step that
			// share the same parsed query, parameters and mode.
			PipelineRunner.H(state, new IStringTransform[] { new ConnectionStep(this.GetConnection()), new StatementStep(parsedQuery, query.GetParameters(), query.GetMode()) });
		}

		if (output != null) {
			state.nq(new ResultHandler(output));
		}

		// When the request carries options, the method header is added to that same ParameterMap,
		// so the caller's map gains @x-http-method.
		ParameterMap headers = query == null ? null : query.GetOptions();
		if (headers == null) {
			headers = new ParameterMap();
		}

		if (query != null) {
			// Codes 0 to 4 map to GET, POST, MERGE, DELETE and GETDELETED. Any other code, such as
			// the -1 from QueryRequest.Create, adds no method header.
			switch(query.GetHttpMethod()) {
				case 0:
					headers.c("@x-http-method", "GET");
					break;
				case 1:
					headers.c("@x-http-method", "POST");
					break;
				case 2:
					headers.c("@x-http-method", "MERGE");
					break;
				case 3:
					headers.c("@x-http-method", "DELETE");
					break;
				case 4:
					headers.c("@x-http-method", "GETDELETED");
					break;
			}
		}
		RequestOptionsApplier.x(state, headers);
		return taskEngine;
	}

	public MongoDbConnection2 GetConnection()
	{
		MongoDbConnection2 a = this.connection;
		return a;
	}

	public SystemTableScripts GetSchemaProvider()
	{
		if (_mDb != null) {
			return _mDb;
		}
		lock(synchronizeRoot) {
			if (_mDb == null) {
				string dbName;
				// With multiple schemas the name is always "MongoDB"; otherwise it is the
				// connection's schema name, falling back to "MongoDB" when that is empty.
				if (connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas)) {
					dbName = "MongoDB";
				}
				else {
					dbName = GetConnection().GetSchemaName();
					if (StringUtil.IsEmpty(dbName)) {
						dbName = "MongoDB";
					}
				}

				_mDb = SystemTableScripts.ForProvider(dbName);
			}
			return _mDb;
		}
	}

	public ObjectLocation ResolveObject(string filePath)
	{
		// Accepts all three modes; ModeDefault alone would try only the schema source.
		ObjectLocation result = TryResolveObject(filePath, (ModeSchema | ModeCatalog | ModeDirectory));
		return result;
	}

	/// <summary>
	/// Returns null for an empty path or for one that Path rejects. Each mode runs only if its bit
	/// is set in acceptFlags, and the first hit returns. For example, flags 3 skip the directory
	/// lookup. A failing directory lookup is logged and ends the search, whereas a failing schema
	/// lookup is logged and falls through to the catalog.
	/// </summary>
	public ObjectLocation TryResolveObject(string filePath, int acceptFlags)
	{
		if (StringUtil.IsEmpty(filePath)) {
			return null;
		}

		ObjectLocation info = new ObjectLocation();
		string parentPath;

		try {
			parentPath = Path.GetDirectoryName(filePath);
			info.FileName = Path.GetFileName(filePath);
			if (Path.IsPathRooted(filePath)) {
				info.Directory = parentPath;
			}
			else {
				// A relative path is joined onto the connection's base location, which GetBasePath
				// computes once and caches.
				info.Directory = StringUtil.J(GetBasePath(), parentPath, false);
			}
		}
		catch (Exception) {
			return null;
		}

		if ((acceptFlags & ModeDirectory) > 0) {
			IDocumentSource metadataClient = this.connection.GetActiveScope();
			if (metadataClient != null) {
				try {
					string objectUrl = metadataClient.GetSchemaByName(info.FileName);
					if (!StringUtil.IsEmpty(objectUrl)) {
						info.Directory = null;
						info.ObjectKind = ModeDirectory;
						info.ObjectName = objectUrl;
						return info;
					}
				}
				catch (Exception ex2) {
					if (this.logger != null) {
						this.logger.Log(5, "[ |Q-Id]\t[META|Schema] Engine ", LocalizedMessages.FormatMessage("Warning: {0}", StringUtil.Pd(ex2)), "META", "Schema");
					}
					return null;
				}
			}
		}

		if ((acceptFlags & ModeSchema) > 0) {
			ITableSource profile = this.connection.GetProfile();
			try {
				// With a profile, the object text comes from the profile. Without one, the joined
				// Directory and FileName path is used if StringUtil.B accepts it, and it sets
				// FullPath rather than ObjectName.
				if (profile != null) {
					string objectText = profile.ReadProfileText(info.FileName, false);
					if (!StringUtil.IsEmpty(objectText)) {
						info.FullPath = null;
						info.ObjectName = objectText;
						info.ObjectKind = ModeSchema;
						return info;
					}
				}
				else {
					string relativePath = StringUtil.i(info.Directory, info.FileName);
					if (StringUtil.B(relativePath)) {
						info.FullPath = relativePath;
						info.ObjectName = null;
						info.ObjectKind = ModeSchema;
						return info;
					}
				}
			}
			catch (Exception ex2) {
				if (this.logger != null) {
					this.logger.Log(5, "[ |Q-Id]\t[META|Schema] Engine ", LocalizedMessages.FormatMessage("Warning: {0}", StringUtil.Pd(ex2)), "META", "Schema");
				}
			}
		}

		if ((acceptFlags & ModeCatalog) > 0) {
			SystemTableScripts database = GetSchemaProvider();
			string s = database.GetScript(info.FileName);
			if (!StringUtil.IsEmpty(s)) {
				info.FullPath = null;
				info.ObjectName = s;
				info.ObjectKind = ModeCatalog;
				return info;
			}
		}

		// Nothing matched, so an invalid-name warning is logged, using the raw file name if
		// StringUtil.co throws IOException.
		if (this.logger != null) {
			string objName;
			try {
				objName = StringUtil.co(info.FileName);
			}
			catch (IOException) {
				objName = info.FileName;
			}
			this.logger.Log(5, "[ |Q-Id]\t[META|Schema] Engine ", LocalizedMessages.FormatMessage("Invalid object name '{0}'", objName), "META", "Schema");
		}

		return null;
	}

	public ItemList<ResultRow> FetchObjectInfo(ObjectLocation filePath)
	{
		ParameterMap inputParams = new ParameterMap();
		// With no query, ExecuteRequest adds only the base state entries and these options, and no
		// method header.
		inputParams.c("@info", "1");

		ResultSink output = new ResultSink();
		ISymbolTable taskEngine = this.ExecuteRequest(QueryRequest.Create(null, inputParams), output);
		// The target must be applied after ExecuteRequest has created the engine and state it acts
		// on; the rows are taken from the sink afterwards.
		ApplyObjectTarget(taskEngine, filePath);
		ItemList<ResultRow> result = output.F();
		return result;
	}

	public void ApplyObjectTarget(ISymbolTable taskEngine, ObjectLocation filePath)
	{
		// An empty ObjectName marks a file location, so the engine gets FullPath directly. A named
		// object goes through a CommandBuilder applied to the request state.
		if (StringUtil.IsEmpty(filePath.ObjectName)) {
			taskEngine.At(filePath.FullPath);
		}
		else {
			CommandBuilder sr = new CommandBuilder((string)null);
			RequestState state = ((RequestCore)taskEngine).D();
			sr.O(filePath.Directory, filePath.FileName, filePath.ObjectName, null, null);
			sr.ls(state);
		}
	}

	public void ApplyPayload(ISymbolTable taskEngine, IDescriber payload)
	{
		taskEngine.At(payload);
	}

	public void ApplyWithOptions(ISymbolTable taskEngine, ObjectLocation filePath, ParameterMap headers)
	{
		if (headers != null) {
			RequestOptionsApplier.x(((RequestCore)taskEngine).D(), headers);
		}
		ApplyObjectTarget(taskEngine, filePath);
	}

	public void ApplyPayloadWithOptions(ISymbolTable taskEngine, IDescriber payload, ParameterMap headers)
	{
		if (headers != null) {
			RequestOptionsApplier.x(((RequestCore)taskEngine).D(), headers);
		}
		ApplyPayload(taskEngine, payload);
	}

	internal RequestTask CreateTask(ISymbolTable taskEngine, ObjectLocation filePath, ParameterMap headers, ReadyCallback callback)
	{
		RequestCore core = (RequestCore)taskEngine;
		CommandBuilder builder;
		RequestTask task;
		// Same split as ApplyObjectTarget, except that a file-path builder also gets L() before
		// the task is created.
		if (StringUtil.IsEmpty(filePath.ObjectName)) {
			builder = new CommandBuilder(filePath.FullPath);
			builder.L();
			task = RequestTask.k(core, builder, (ResultRow)null, headers, callback, true);
		}
		else {
			builder = new CommandBuilder((string)null);
			builder.O(filePath.Directory, filePath.FileName, filePath.ObjectName, null, null);
			task = RequestTask.k(core, builder, (ResultRow)null, headers, callback, true);
		}
		return task;
	}

	internal RequestTask CreateTaskFromPayload(ISymbolTable taskEngine, IDescriber payload, ParameterMap headers, ReadyCallback callback)
	{
		RequestTask task = RequestTask.k((RequestCore)taskEngine, payload, (ResultRow)null, headers, callback, true);
		return task;
	}

	internal CommandBuilder CreateCommandBuilder(ObjectLocation filePath)
	{
		CommandBuilder builder = null;
		// Tests for null rather than empty. A non-null ObjectName is tried first, then FullPath; a
		// null location or one with neither value yields null.
		if (filePath != null) {
			if (filePath.ObjectName != null) {
				builder = new CommandBuilder((string)null);
				builder.O(filePath.Directory, filePath.FileName, filePath.ObjectName, null, null);
				return builder;
			}
			if (filePath.FullPath != null) {
				builder = new CommandBuilder(filePath.FullPath);
				builder.L();
			}
		}
		return builder;
	}

	private string GetBasePath()
	{
		if (basePath == null) {
			basePath = StringUtil.ve(this.connection.GetCompositeLocation(), false);
		}
		return basePath;
	}

	private static EngineHandle ManagedFactory(MongoDbConnection2 connection)
	{
		string[] disabledOptimization = connection.GetStringArrayOption(EvdeFen.Sql.DbOptions.DisableEngineOptimization);
		// Each recognized name in DisableEngineOptimization turns one res flag off; names that are
		// not recognized are ignored.
		if (disabledOptimization != null) {
			foreach(string opt in disabledOptimization) {
				if (opt.Equals("ITERATOR_SHALLOW_CLONE_RESULTS")) {
					res.F(40, false);
				} else if (opt.Equals("COMPLEX_RSBSCRIPT")) {
					res.F(41, false);
				}
			}
		}

		string rootPath = null;
		// The engine root is the connection's location if that folder holds any .dll files.
		// Otherwise it is the bin subfolder when StringUtil.cH accepts it and it holds .dll files.
		// Any exception leaves the root null.
		try {
			string binPath = StringUtil.cv(connection.GetLocationPath());
			if (!StringUtil.IsEmpty(binPath)) {
				string localBinPath = StringUtil.i(binPath, "bin");
				if (StringUtil.Y(binPath, "*.dll").Length > 0) {
					rootPath = binPath;
				}
				else if (StringUtil.cH(localBinPath) && (StringUtil.Y(localBinPath, "*.dll").Length > 0)) {
					rootPath = localBinPath;
				}
			}
		} catch (Exception) {
		}

		EngineHandle factory = new EngineHandle((string) null, rootPath, ManagedConfiguration(), 8);
		return factory;
	}

	private static ITypeResolver ManagedConfiguration()
	{
		ITypeResolver c = OperationTypeResolver.GetInstance();
		return c;
	}
	/// <summary>
	/// Bit flags combined with | for TryResolveObject; ModeDefault has the same value as
	/// ModeSchema.
	/// </summary>
	public static readonly int ModeSchema = 0x0001;
	public static readonly int ModeCatalog = 0x0002;
	public static readonly int ModeDirectory = 0x0004;
	public static readonly int ModeDefault = 0x0001;
}
}
