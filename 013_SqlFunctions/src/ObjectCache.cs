/*
 * Builds engine request contexts for one connection and resolves object names to script text or
 * files. CreateRequest creates a single DataProvider under syncRoot on first use. It then fills
 * each new context with the connection, data access, logger, query details and headers, including
 * an HTTP method derived from the request mode. ResolveObjectName searches the connection's query
 * strategy, then its profile source or the file system, then the schema's script registry. The
 * ObjectInfo it returns feeds the Apply, Describe and iterator methods, which either run a file
 * path or parse script text.
 */
using EvdeFen.Sql;
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.IO;
using PropertyMap = SqlFunctions.PropertyMap;
using System.Threading;
using OperationCall = SqlFunctions.OperationCall;

namespace SqlFunctions {
  internal class ObjectCache {
    /// <summary>
    /// Bit flags for ResolveObjectName that can be OR-ed together; the winning source is stored in
    /// ObjectInfo.Source. FlagDefault has the same value as FlagEngine.
    /// </summary>
    public static readonly int FlagEngine = 1;
    public static readonly int FlagCache = 2;
    public static readonly int FlagLocal = 4;
    public static readonly int FlagDefault = 1;

    private DataProvider provider;
    private ScriptRegistry scriptRegistry;
    private ConnectionBase connection;
    private IDataAccess dataAccess;
    private string locationPath;
    private ILogger logger;
    /// <summary>
    /// Guards the lazy creation of provider and scriptRegistry.
    /// </summary>
    private object syncRoot = new object();

    public ObjectCache(ConnectionBase connection, IDataAccess dataAccess) {
      this.connection = connection;
      this.dataAccess = dataAccess;
      logger = this.connection == null ? null : this.connection.GetLogger();
    }

    /// <summary>
    /// Returns an editor whose context carries what the engine needs for one request; request and
    /// batch may each be null.
    /// </summary>
    public ISchemaEditor CreateRequest(QueryRequest request, StatementBatch batch) {
      object lockObject = default;
      ISchemaEditor editor = null;
      // The unlocked check is repeated under the lock, so concurrent first callers create only one
      // provider. Only the call that creates the provider uses its GetContext result; every other
      // call gets a new context from CreateContext.
      if (provider == null) {
        System.Threading.Monitor.Enter(lockObject = syncRoot); try
        {
          if (provider == null) {
            provider = CreateProvider(connection);
            editor = provider.GetContext();
            provider.defaultContext = null;
          }
        }
        finally { System.Threading.Monitor.Exit(lockObject); }
      }

      if (editor == null)
        editor = provider.CreateContext();

      // The editor must be an OperationCall, or the cast throws InvalidCastException.
      RequestContext context = ((OperationCall)editor).GetContext();
      context.bol.bim = true;
      context.bol.bin = true;
      context.SetObject("connection", connection);
      context.SetObject("dataaccess", dataAccess);
      ILogger requestLogger = connection == null ? null : connection.GetLogger();
      context.SetObject("logger", requestLogger);
      context.SetObject("statestore", new ConnectionRegistry(requestLogger));

      if (request != null) {
        SQLQuery query = request.GetQuery();
        // With no query, the parser entry is null and queryid is an empty string.
        SqlParser parser = query == null ? null : (SqlParser)query.GetQuery().Clone();
        context.SetObject("query", parser);
        context.SetObject("parameters", request.GetParameters());
        context.SetObject("behavior", request.GetBehavior());
        context.SetObject("queryid", (query == null ? "" : query.GetQueryId()));
        // Resolvers over the connection's properties and over the parsed query, parameters and
        // behavior are registered together with EngineHost.
        IStringResolver[] resolvers = new IStringResolver[2];
        resolvers[0] = new ConnectionProperties(GetConnection());
        resolvers[1] = new AdoQueryItem(parser, request.GetParameters(), request.GetBehavior());
        EngineHost.RegisterTypes(context, resolvers);
      }

      // Output produced through the context is fed to the batch; Describe reads it back with
      // TakeStatements.
      if (batch != null)
        context.SetCallback(new FeedWriter(batch));

      PropertyMap headers = request == null ? null : request.GetHeaders();
      if (headers == null)
        headers = new PropertyMap();

      // Modes 0 to 4 map to GET, POST, MERGE, DELETE and GETDELETED. Any other mode, such as the
      // -1 from QueryRequest.CreateWithState, leaves @x-http-method as the headers already had it.
      if (request != null) {
        if (request.GetMode() == 0)
          headers.ReplaceValue("@x-http-method", "GET");
        else if (request.GetMode() == 1)
          headers.ReplaceValue("@x-http-method", "POST");
        else if (request.GetMode() == 2)
          headers.ReplaceValue("@x-http-method", "MERGE");
        else if (request.GetMode() == 3)
          headers.ReplaceValue("@x-http-method", "DELETE");
        else if (request.GetMode() == 4)
          headers.ReplaceValue("@x-http-method", "GETDELETED");
      }
      // Headers are applied even when empty, which is the case for a null request.
      GatewayClient.ApplyInputDictionary(context, (IDictionary)headers);
      return editor;
    }

    public ConnectionBase GetConnection() {
      return connection;
    }

    /// <summary>
    /// Picks the script registry once per cache; connection must not be null.
    /// </summary>
    public ScriptRegistry GetSchema() {
      if (scriptRegistry != null) {
        return scriptRegistry;
      }

      object lockObject = default;
      System.Threading.Monitor.Enter(lockObject = syncRoot); try
      {
        if (scriptRegistry == null) {
          string schemaName;
          // "Snowflake" is used when the connection supports multiple schemas or reports no schema
          // name; otherwise the connection's own schema name selects the registry.
          if (connection.GetDbOptionBool(DbOptions.SupportsMultipleSchemas)) {
            schemaName = "Snowflake";
          }
          else {
            schemaName = GetConnection().GetSchemaName();
            if (Utilities.IsNullOrEmpty(schemaName)) {
              schemaName = "Snowflake";
            }
          }

          scriptRegistry = ScriptRegistry.ForProvider(schemaName);
        }
      }
      finally { System.Threading.Monitor.Exit(lockObject); }

      return scriptRegistry;
    }

    public ObjectInfo ResolveObject(string name) {
      ObjectInfo info = ResolveObjectName(name, ObjectCache.FlagEngine | ObjectCache.FlagCache | ObjectCache.FlagLocal);
      return info;
    }

    /// <summary>
    /// Returns null for an empty name. Sources are tried in the order Local, Engine, Cache, each
    /// only if its bit is set in flags, and the first non-empty hit wins.
    /// </summary>
    public ObjectInfo ResolveObjectName(string name, int flags) {
      if (Utilities.IsNullOrEmpty(name))
        return null;

      ObjectInfo info = new ObjectInfo();
      try
      {
        // A relative name is split and its directory resolved against the connection's location,
        // e.g. "sub/item" gives Name "item" and Directory "sub" under that location. A path error
        // logs the name at severity 5 and returns null.
        string directory = System.IO.Path.GetDirectoryName(name);
        info.Name = System.IO.Path.GetFileName(name);
        if (System.IO.Path.IsPathRooted(name))
          info.Directory = directory;
        else
          info.Directory = Utilities.CombinePathIfRelative(GetLocation(), directory, false);
      }
      catch (Exception)
      {
        if (logger != null) {
          logger.Log(5, "Engine", MessageCatalog.Format("Invalid object name '{0}'.", name));
        }
        return null;
      }

      // A failure in this step returns null at once, without trying the engine or cache sources.
      if ((flags & ObjectCache.FlagLocal) > 0) {
        IDefaultProvider strategy = connection.GetQueryStrategy();
        if (strategy != null) {
          try
          {
            string script = strategy.GetValue(info.Name);
            if (!Utilities.IsNullOrEmpty(script)) {
              info.Directory = null;
              info.Source = ObjectCache.FlagLocal;
              info.Message = script;
              return info;
            }
          }
          catch (Exception ex)
          {
            if (logger != null) {
              logger.Log(5, "Engine", MessageCatalog.Format("Warning: {0}", Utilities.GetExceptionMessage(ex)));
            }
            return null;
          }
        }
      }

      if ((flags & ObjectCache.FlagEngine) > 0) {
        IOptionSource profiles = connection.GetProfileSource();
        try
        {
          // With a profile source, the verified profile text is returned as Message. Without one,
          // a file found on disk is returned as FilePath, with Message set to null.
          if (profiles != null) {
            string script = profiles.ReadVerifiedProfile(info.Name, false);
            if (!Utilities.IsNullOrEmpty(script)) {
              info.FilePath = null;
              info.Message = script;
              info.Source = ObjectCache.FlagEngine;
              return info;
            }
          }
          else {
            string path = Utilities.CombinePath(info.Directory, info.Name);
            if (Utilities.FileExists(path)) {
              info.FilePath = path;
              info.Message = null;
              info.Source = ObjectCache.FlagEngine;
              return info;
            }
          }
        }
        catch (Exception ex)
        {
          // Unlike the local step, an engine failure is only logged, and the lookup goes on to the
          // cache.
          if (logger != null) {
            logger.Log(5, "Engine", MessageCatalog.Format("Warning: {0}", Utilities.GetExceptionMessage(ex)));
          }
        }
      }

      if ((flags & ObjectCache.FlagCache) > 0) {
        ScriptRegistry registry = this.GetSchema();
        string script = registry.FindScript(info.Name);
        if (!Utilities.IsNullOrEmpty(script)) {
          info.FilePath = null;
          info.Message = script;
          info.Source = ObjectCache.FlagCache;
          return info;
        }
      }

      // When nothing is found, the base name is logged, or the full name if GetBaseName throws
      // IOException, and null is returned.
      if (logger != null) {
        string displayName;
        try
        {
          displayName = Utilities.GetBaseName(info.Name);
        }
        catch (System.IO.IOException) {
          displayName = info.Name;
        }
        logger.Log(5, "Engine", MessageCatalog.Format("Invalid object name '{0}'.", displayName));
      }
      return null;
    }

    public ItemList<ResultRow> Describe(ObjectInfo info) {
      PropertyMap options = new PropertyMap();
      options.ReplaceValue("@info", "1");
      StatementBatch batch = new StatementBatch();
      ISchemaEditor editor = this.CreateRequest(QueryRequest.CreateWithState(null, options), batch);
      this.ApplyObjectInfo(editor, info);
      ItemList<ResultRow> rows = batch.TakeStatements();
      return rows;
    }

    /// <summary>
    /// An empty Message marks a file, which is executed by path; otherwise the script text is
    /// parsed with the object's directory and name and attached to the editor's context.
    /// </summary>
    public void ApplyObjectInfo(ISchemaEditor editor, ObjectInfo info) {
      if (Utilities.IsNullOrEmpty(info.Message)) {
        editor.Execute(info.FilePath);
      }
      else {
        ScriptParser parser = new ScriptParser(null);
        RequestContext context = ((OperationCall)editor).GetContext();
        parser.ParseScript(info.Directory, info.Name, info.Message, null, null);
        parser.Attach(context);
      }
    }

    public void ApplyDescriptor(ISchemaEditor editor, IQueryBuilder builder) {
      editor.Execute(builder);
    }

    /// <summary>
    /// Options go into the context before the object is applied.
    /// </summary>
    public void ApplyObjectInfoWithOptions(ISchemaEditor editor, ObjectInfo info, PropertyMap options) {
      if (options != null)
        GatewayClient.ApplyInputDictionary(((OperationCall)editor).GetContext(), options);
      ApplyObjectInfo(editor, info);
    }

    public void ApplyDescriptorWithOptions(ISchemaEditor editor, IQueryBuilder builder, PropertyMap options) {
      if (options != null)
        GatewayClient.ApplyInputDictionary(((OperationCall)editor).GetContext(), options);
      ApplyDescriptor(editor, builder);
    }

    /// <summary>
    /// Parses the object the same way ApplyObjectInfo does, but returns an iterator over the
    /// operations instead of running them.
    /// </summary>
    internal OperationIterator ApplyDescriptor(ISchemaEditor editor, ObjectInfo info, PropertyMap options, IEventListener listener) {
      OperationCall call = (OperationCall)editor;

      if (Utilities.IsNullOrEmpty(info.Message)) {
        ScriptParser parser = new ScriptParser(info.FilePath);
        parser.Parse();
        return OperationIterator.Create(call, parser, null, options, listener, true);
      }
      else {
        ScriptParser parser = new ScriptParser(null);
        parser.ParseScript(info.Directory, info.Name, info.Message, null, null);
        return OperationIterator.Create(call, parser, null, options, listener, true);
      }
    }

    internal OperationIterator DispatchDescriptor(ISchemaEditor editor, IQueryBuilder builder, PropertyMap options, IEventListener listener) {
      return OperationIterator.Create((OperationCall)editor, builder, null, options, listener, true);
    }

    /// <summary>
    /// Message is checked only for null here, so an empty Message is parsed as script text, while
    /// ApplyObjectInfo treats it as a file. Returns null when info is null or has neither Message
    /// nor FilePath.
    /// </summary>
    internal ScriptParser CreateRequestTarget(ObjectInfo info) {
      ScriptParser parser = null;
      if (info != null) {
        if (info.Message != null) {
          parser = new ScriptParser(null);
          parser.ParseScript(info.Directory, info.Name, info.Message, null, null);
          return parser;
        }
        else if (info.FilePath != null) {
          parser = new ScriptParser(info.FilePath);
          parser.Parse();
        }
      }
      return parser;
    }

    /// <summary>
    /// Resolved on first use and cached; this is not done under syncRoot.
    /// </summary>
    private string GetLocation() {
      if (locationPath == null) {
        locationPath = Utilities.ResolvePath(connection.GetResolvedLocation(), false);
      }
      return locationPath;
    }

    /// <summary>
    /// Each DisableEngineOptimization entry that equals one of the two recognized names turns its
    /// feature flag off; other entries are ignored.
    /// </summary>
    private static DataProvider CreateProvider(ConnectionBase connection) {
      string[] disabledItems = connection.GetDbOptionStrings(DbOptions.DisableEngineOptimization);
      if (disabledItems != null) {
        foreach (string item in disabledItems) {
          if (item.Equals("ITERATOR_SHALLOW_CLONE_RESULTS")) {
            FeatureFlags.U(40, false);
          }
          else if (item.Equals("COMPLEX_RSBSCRIPT")) {
            FeatureFlags.U(41, false);
          }
        }
      }
      // The library path is the location itself if it holds DLLs, else its bin folder if that
      // holds DLLs, else null; any error while probing leaves it null.
      string libraryPath = null;
      try
      {
        string location = Utilities.GetFullPathSafe(connection.GetLocationPath());
        if (!Utilities.IsNullOrEmpty(location)) {
          string binPath = Utilities.CombinePath(location, "bin");
          if (Utilities.GetFilesInDirectory(location, "*.dll").Length != 0)
            libraryPath = location;
          else if (Utilities.IsDirectory(binPath) && Utilities.GetFilesInDirectory(binPath, "*.dll").Length != 0)
            libraryPath = binPath;
        }
      }
      catch (Exception) { }
      return new DataProvider(null, libraryPath, GetTypeResolver(), 8);
    }

    private static ITypeResolver GetTypeResolver() {
      ITypeResolver resolver = TypeResolver.GetInstance();
      return resolver;
    }
  }
}
