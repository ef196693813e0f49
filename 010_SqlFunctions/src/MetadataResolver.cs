using System;
using System.IO;
using EvdeFen.Sql;

namespace SqlFunctions {
	///<summary>
	/// Resolves schema objects to scripts and runs them.</summary>
	internal class MetadataResolver {
		public static readonly int QueryFlag = 0x01; // View.
		public static readonly int MetadataFlag = 0x02; // Table.
		public static readonly int ResolverFlag = 0x04; // Custom script.
		public static readonly int DefaultSourceFlag = 0x01;
		private volatile AppSettings _mirorel = null;
		private SchemaRegistry _defSchema = null;
		private IDataSession _conn;
		private DataConnection _engine;
		private IDataAccess _access;
		private string _rsbscriptFileDir = null;
		private ILogger _logger;
		private object connLock = new object();
		///<summary>CTor.</summary>
		///<param name="engine">Data session.</param>
		///<param name="access">IDataAccess</param>
		public MetadataResolver(IDataSession engine, IDataAccess access) {
			_conn = engine;
			_engine = engine.GetEvaluationEngine();
			_access = access;
			_logger = (null == _engine) ? null : _engine.GetLogger();
		} // CTor.

		#region Initialization
		/// <summary>
		/// Builds a script context for one call: settings are created once under a lock, then each
		/// call gets a fresh context filled with connection, logger, query and header values.
		/// </summary>
		public IScriptContext Execute(StatementContext2 inputArgs, CommandBatch optionalOutputArgs) {
			IScriptContext script = null;
			if (null == _mirorel) {
				lock (connLock) {
					// The first caller takes the script from J() on the new settings; every later
					// caller gets one from q().
					if (null == _mirorel) { // Double-checked locking.
						AppSettings mirorel = NewMirorelScript(this._engine);
						script = mirorel.J();
						mirorel.cis = null; // No temporary environment.
						this._mirorel = mirorel;
					} // if.
				} // lock.
			} // if.
			if (null == script) {
				script = _mirorel.q();
			} // if.
			RequestContext env = ((ItemCallHandler)script).GetContext();
			env.bwj.P = true;
			env.bwj.x = true;
			if (_engine.GetBoolOption(DbOptions.UseICoreConnectionInProvider, false)) {
				env.l("connection", (object) this._conn);
			} else {
				env.l("connection", (object) this._engine);
			} // if.
			env.l("dataaccess", (object) this._access);
			ILogger log = (null == _engine) ? null : _engine.GetLogger();
			env.l("logger", (object) log);
			env.l("statestore", (object)new SynchronizedRegistry(log));
			if (null != inputArgs) {
				env.l("statement", (object) inputArgs.GetStatement());
				SQLQuery userQuery = inputArgs.GetQuery();
				// The parsed query is cloned so the script can change it without touching the
				// caller's query object.
				SqlParser query = (null == userQuery) ? null : (SqlParser) userQuery.GetQuery().Clone(); // Clone: Exclude original.
				env.l("query", (object) query);
				env.l("parameters", (object) inputArgs.GetParameters());
				env.l("behavior", (object) inputArgs.GetBehavior());
				// An empty query id is passed when there is no user query, so scripts never see
				// null here.
				env.l("queryid", (object) ((null == userQuery) ? "" : userQuery.GetQueryId()));
				IPathMapper[] services = new IPathMapper[2];
				services[0] = new ConnectionPropertyAccessor(this.GetSession());
				services[1] = new ParameterFilter(query, inputArgs.GetParameters(), inputArgs.GetBehavior());
				// The property accessor and the parameter filter are only registered when input
				// arguments exist.
				NullValues.M(env, services);
			} // if.
			if (optionalOutputArgs != null) {
				env.eL(new FeedOutputHandler(optionalOutputArgs));
			} // if.
			// Headers from the input arguments are reused and receive @x-http-method, so the
			// caller's collection is changed.
			ColumnCollection cache = (null == inputArgs) ? null : inputArgs.GetHeaders();
			if (null == cache) {
				cache = new ColumnCollection(); // Contains input arguments (or none) + output.
			} // if.
			if (null != inputArgs) {
				// Methods 0 to 4 map to GET, POST, MERGE, DELETE and GETDELETED; any other value,
				// such as the -1 from StatementContext2.Create, sets no @x-http-method.
				switch (inputArgs.GetHttpMethod()) {
					case 0: cache.o("@x-http-method", "GET"); break;
					case 1: cache.o("@x-http-method", "POST"); break;
					case 2: cache.o("@x-http-method", "MERGE"); break;
					case 3: cache.o("@x-http-method", "DELETE"); break;
					case 4: cache.o("@x-http-method", "GETDELETED"); break;
				}
			}
			ConfigKeys.J(env, cache);
			return script;
		} // Execute.
		public DataConnection GetSession() {
			return this._engine;
		}
		/// <summary>
		/// The schema is chosen once and cached under the same lock as the settings; with multiple
		/// schemas enabled, or an empty session schema name, "Elasticsearch" is used.
		/// </summary>
		public SchemaRegistry GetProvider() {
			if (null == _defSchema) {
				lock (connLock) {
					if (null == _defSchema) {
						string mirorelSchema;
						if (this._engine.IsDbOptionEnabled(DbOptions.SupportsMultipleSchemas)) {
							mirorelSchema = "Elasticsearch";
						} else {
							mirorelSchema = this.GetSession().GetSchemaName();
							if (StringUtil.Xh(mirorelSchema)) {
								mirorelSchema = "Elasticsearch";
							} // if.
						} // if.
						this._defSchema = SchemaRegistry.GetForProvider(mirorelSchema);
					} // if.
				} // lock.
			} // if.
			return _defSchema;
		} // GetProvider.
		#endregion Initialization

		#region Object Names

		/// <summary>
		/// Resolves an object name to a custom script, a view or a table definition.
		/// </summary>
		/// <param name="objectName">Object under evaluation.</param>
		/// <returns>The resolved location, or null.</returns>
		public ObjectLocation FindObject(string objectName) {
			ObjectLocation tuple = ResolveObject(objectName, MetadataResolver.QueryFlag | MetadataResolver.MetadataFlag | MetadataResolver.ResolverFlag);
			return tuple;
		} // FindObject.

		/// <summary>
		/// Resolves an object name to a custom script, a view or a table definition, in that order.
		/// </summary>
		/// <param name="objectName">Object under evaluation.</param>
		/// <param name="objectType">Expected types of object.</param>
		/// <returns>The resolved location, or null.</returns>
		public ObjectLocation ResolveObject(String objectName, int objectType) {
			if (StringUtil.Xh(objectName)) {
				return null;
			} // if.
			ObjectLocation tuple = new ObjectLocation(); 
			// A name that the Path methods reject makes the whole lookup return null.
			try {
				string directoryPath = Path.GetDirectoryName(objectName);
				tuple.FileName = Path.GetFileName(objectName);
				if (Path.IsPathRooted(objectName)) {
					tuple.Directory = directoryPath; // Absolute-path.
				} else {
					// Relative names are combined with the cached script directory, for example
					// "sub/t" becomes the script directory plus "sub" with file name "t".
					tuple.Directory = StringUtil.g(GetScriptDirectory(), directoryPath, false); // Relative-path is evaluated against the script directory.
				} // if.
			} catch (Exception) {
				return null;
			}
			if ((objectType & ResolverFlag) > 0) { // Custom script.
				INameLookup custom = this._engine.GetTableFilter();
				if (null != custom) {
					try {
						string rsbscriptSource = custom.GetSchemaDefinition(tuple.FileName);
						if (false == StringUtil.Xh(rsbscriptSource)) {
							// A custom script has no directory; only its source text is kept in
							// Target.
							tuple.Directory = null;
							tuple.Source = ResolverFlag;
							tuple.Target = rsbscriptSource;
							return tuple;
						} // if.
					} catch (Exception qc) {
						if (null != _logger) {
							_logger.Log(5, "[ |Q-Id]\t" + "[META" + '|' + "Schema" + "] " + "Engine ", LogMessages.Format("Warning: {0}", StringUtil.qD(qc)), "META", "Schema");
						} // if.
						return null;
					} 
				} // if.
			} // if.

			if (0 < (objectType & MetadataResolver.QueryFlag)) { // View.
				IQueryFormatter view = this._engine.uP();
				try {
					if (null != view) {
						String scriptSource = view.ReadProfile(tuple.FileName, false);
						if (false == StringUtil.Xh(scriptSource)) {
							tuple.Sql = null;
							tuple.Target = scriptSource;
							tuple.Source = QueryFlag;
							return tuple;
						} // if.
					} else { // Check for a file.
						string resolved = StringUtil.h(tuple.Directory, tuple.FileName);
						if (StringUtil.b(resolved)) {
							tuple.Sql = resolved;
							tuple.Target = null;
							tuple.Source = QueryFlag;
							return tuple;
						} // if.
					} // if.
				} catch (Exception qc) {
					if (null != _logger) {
						_logger.Log(5, "[ |Q-Id]\t" + "[META" + '|' + "Schema" + "] " + "Engine ", LogMessages.Format("Warning: {0}", StringUtil.qD(qc)), "META", "Schema");
					} // if.
				}
			} // if.
			if (0 < (objectType & MetadataResolver.MetadataFlag)) { // Table definition.
				SchemaRegistry schemaName = this.GetProvider();
				string scriptSrc = schemaName.GetResource(tuple.FileName);
				if (false == StringUtil.Xh(scriptSrc)) {
					tuple.Sql = null;
					tuple.Target = scriptSrc;
					tuple.Source = MetadataFlag;
					return tuple;
				}
			} // if.
			if (null != _logger) {
				string name;
				// If StringUtil.p throws an IOException, the raw file name is used in the message.
				try {
					name = StringUtil.p(tuple.FileName);
				} catch (IOException) {
					name = tuple.FileName;
				}
				_logger.Log(5, "[ |Q-Id]\t" + "[META" + '|' + "Schema" + "] " + "Engine ", LogMessages.Format("Invalid object name '{0}'", name), "META", "Schema");
			} // if.
			return null;
		} // ResolveObject.
		#endregion Object Names

		#region Compilation
		///<summary>Reads the column metadata rows of an object.</summary>
		public RecordList<IValueNode> ReadObjectRows(ObjectLocation tuple) {
			ColumnCollection cache = new ColumnCollection();
			cache.o("@info", "1"); // Structured schema [column-metadata].
			CommandBatch output = new CommandBatch();
			IScriptContext script = this.Execute(StatementContext2.Create(null, cache), output);
			this.ApplyObject(script, tuple);
			return output.TakeItems();
		} // ReadObjectRows.

		/// <summary>Runs the script of a resolved object.</summary>
		///<param name="script">Script context.</param>
		///<param name="tuple">Resolved object.</param>
		public void ApplyObject(IScriptContext script, ObjectLocation tuple) {
			// An empty Target means the object is a file path held in Sql; otherwise Target holds
			// the script source, which is parsed and run in the script's context.
			if (StringUtil.Xh(tuple.Target)) {
				script.CallOperation(tuple.Sql);
			} else {
				ScriptRunner file = new ScriptRunner((string) null);
				RequestContext e = ((ItemCallHandler) script).GetContext();
				file.ParseScript(tuple.Directory, tuple.FileName, tuple.Target, null, null);
				file.Run(e); // Compile file.
			} // if.
		} // ApplyObject.

		/// <summary>Executor, excluding cache-settings.</summary>
		/// <param name="script">Script context.</param>
		/// <param name="u">Script text.</param>
		public void ApplyTarget(IScriptContext script, ITextSource u) {
			script.CallOperation(u); // Executor.
		} // ApplyTarget.

		public void ApplyObjectWithHeaders(IScriptContext script, ObjectLocation tuple, ColumnCollection cache) {
			if (null != cache) {
				ConfigKeys.J(((ItemCallHandler) script).GetContext(), cache);
			} // if.
			this.ApplyObject(script, tuple);
		}

		/// <summary>Executor, including cache-settings.</summary>
		/// <param name="script">Script context.</param>
		/// <param name="u">Script text.</param>
		/// <param name="cache">Cache values.</param>
		public void ApplyTargetWithHeaders(IScriptContext script, ITextSource u, ColumnCollection cache) {
			if (null != cache) {
				ConfigKeys.J(((ItemCallHandler) script).GetContext(), cache);
			} // if.
			this.ApplyTarget(script, u);
		}

		/// <summary>Compiles the script of a resolved object for execution.</summary>
		/// <param name="script">Script context.</param>
		/// <param name="tuple">Resolved object.</param>
		/// <param name="cache">Cache values.</param>
		internal OperationIterator CreateObjectHandle(IScriptContext script, ObjectLocation tuple, ColumnCollection cache, IRowWriter func) {
			ItemCallHandler generalScript = (ItemCallHandler) script;
			OperationIterator mirorel;
			if (StringUtil.Xh(tuple.Target)) {
				ScriptRunner file = new ScriptRunner(tuple.Sql);
				file.LoadScript();
				mirorel = OperationIterator.Create(generalScript, file, null, cache, func, true);
			} else {
				ScriptRunner file = new ScriptRunner((string) null);
				file.ParseScript(tuple.Directory, tuple.FileName, tuple.Target, null, null);
				mirorel = OperationIterator.Create(generalScript, file, null, cache, func, true);
			} // if.
			return mirorel;
		} // CreateObjectHandle.

		/// <summary>Prepares a script text for execution.</summary>
		/// <param name="script">Script context.</param>
		/// <param name="u">Script text.</param>
		/// <param name="cache">Cache values.</param>
		internal OperationIterator CreateTargetHandle(IScriptContext script, ITextSource u, ColumnCollection cache, IRowWriter func) {
			OperationIterator mirorel = OperationIterator.Create((ItemCallHandler) script, u, null, cache, func, true);
			return mirorel;
		} // CreateTargetHandle.

		#endregion Compilation

		#region Utils
		/// <summary>
		/// Returns null for a null location or when neither Target nor Sql is set; Target is
		/// checked before Sql.
		/// </summary>
		internal ScriptRunner CreateObjectRequest(ObjectLocation tuple) {
			ScriptRunner compiledScript = null;
			if (null != tuple) {
				if (false == (null == tuple.Target)) { // Script source.
					compiledScript = new ScriptRunner((string) null);
					compiledScript.ParseScript(tuple.Directory, tuple.FileName, tuple.Target, null, null);
					return compiledScript;
				} else if (false == (null == tuple.Sql)) { // A local-file path to identify the source.
					compiledScript = new ScriptRunner(tuple.Sql);
					compiledScript.LoadScript();
				}
			} // if.
			return compiledScript;
		} // CreateObjectRequest.
		#endregion Utils
		/// <summary>
		/// The directory is computed once per resolver and cached, with no lock.
		/// </summary>
		private string GetScriptDirectory() {
			if (null == this._rsbscriptFileDir) {
				this._rsbscriptFileDir = StringUtil.Ov(_engine.GetSchemaLocation(), false);
			} // if.
			return this._rsbscriptFileDir;
		}

		// Build the script settings from engine options.
		#region Init
		private static AppSettings NewMirorelScript(DataConnection engine) {
			string[] engineOptions = engine.GetStringArrayDbOption(DbOptions.DisableEngineOptimization);
			if (null != engineOptions) {
				foreach (string option in engineOptions) {
					if (option.Equals("ITERATOR_SHALLOW_CLONE_RESULTS")) {
						FeatureFlags.d(40, false);
					} else if (option.Equals("COMPLEX_RSBSCRIPT")) {
						FeatureFlags.d(41, false);
					} // if.
				} // for.
			} // if.
			string d2rdir = null;
			// Libraries are taken from the location itself if it holds any DLL, otherwise from its
			// "bin" subfolder; if neither has one, or the lookup throws, the directory stays null.
			try {
				string location = StringUtil.XX(engine.GetLocation());
				if (false == StringUtil.Xh(location)) {
					string bin = StringUtil.h(location, "bin");
					if (StringUtil.l(location, "*.dll").Length > 0) { /* Libraries in the location itself. */
						d2rdir = location;
					} else if (StringUtil.Xo(bin) && (StringUtil.l(bin, "*.dll").Length > 0)) {
						d2rdir = bin;
					} // if.
				} // if.
			} catch (Exception) { /* No library directory found. */ }

			// A configured MIRORELKnownOperations type must have a public parameterless constructor;
			// if it cannot be created, a LogException wraps the error.
			Type knownOperations = (Type) engine.GetDbOption(DbOptions.MIRORELKnownOperations);
			ITypeResolver behaviorRenderer;
			if (null != knownOperations) {
				try {
					behaviorRenderer = (ITypeResolver) Activator.CreateInstance(knownOperations);
				} catch (Exception qj) {
					throw new LogException("", StringUtil.qD(qj), qj);
				}
			} else {
				behaviorRenderer = NewTableRenderer();
			} // if.
			// Resolvers that accept a connection are given the engine before the settings are
			// built.
			if (behaviorRenderer is ISupportConnection) {
				((ISupportConnection) behaviorRenderer).SetConnection(engine);
			} // if.
			AppSettings mirorel = new AppSettings(null, d2rdir, behaviorRenderer, 8);
			return mirorel;
		} // NewMirorelScript.
		private static ITypeResolver NewTableRenderer() {
			ITypeResolver operations = CoreOperationResolver.Instance();
			return operations;
		} // NewTableRenderer.
		#endregion Init
	} // MetadataResolver
}
