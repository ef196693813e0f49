using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using EvdeFen.Sql;
namespace MongoDbProvider
{
  public abstract class MongoDbConnection2 : IDbSession, IDataConnection, IErrorLogger
  {
    /// <summary>
    /// Process-wide set of bulk keywords shared by every connection. It is built once, lazily,
    /// under bulkFlagsLock in IsBulkOperationEnabled; only key presence matters, since every stored
    /// value is true.
    /// </summary>
    private static TypedHashtable<string, bool> bulkFeatureFlags;

    /// <summary>
    /// Created in the constructor with this connection. OpenCore calls its k() and
    /// ResetConnectionState its B(); GetLocation and OpenCacheStore read values from it.
    /// </summary>
    protected internal Ts locationStore;

    public int retryLimit = -1;

    /// <summary>
    /// Keys are lower-cased, with whitespace removed, by SetConnectionPropertyValue.
    /// ResetConnectionState replaces the whole table with an empty one, so properties do not
    /// survive Close. ConnectionStringBuilder reads this table directly.
    /// </summary>
    protected internal TypedHashtable<string, object> connectionProperties = new TypedHashtable<string, object>();

    /// <summary>
    /// Receives the raw connection string in the constructor. When its D() returns true, the
    /// caching and user-view layers are skipped and catalogs and schemas are always read from the
    /// backend.
    /// </summary>
    protected internal ir connectionOptions = new ir();

    /// <summary>
    /// Lazily loaded snapshot of derived settings. Any reader must call Load first, because
    /// SetConnectionPropertyValue calls Reset on it for every non-underscore key.
    /// </summary>
    protected internal MongoDbConnection2.ConnectionSettings Settings;

    /// <summary>
    /// Built on first use by GetMetadataProvider and dropped by ResetConnectionState, so each open
    /// session gets a fresh mapper.
    /// </summary>
    protected internal DataTypeMapper2 Metadata;

    /// <summary>
    /// Created lazily by GetDataAccess, EnsureDataAccess or ConnectTransport. It stays null if
    /// creation threw in the first two, which only log the error.
    /// </summary>
    private IDataAccess dataAccess;

    /// <summary>
    /// Wrapper chain over dataAccess, built once by GetMetadataAccess and nulled on reset so that
    /// the next open rebuilds it with the current options.
    /// </summary>
    private IDataAccess metadataAccess;

    private Dialect dialect;

    private ILogger logger;

    private ResultSetState resultSetState;

    private CacheInfoReader cacheInfoReader;

    private kr cacheStore;

    private IRowTransform sessionHandler;

    public static object syncRoot = new object();

    private string sinkName = iY.u();

    /// <summary>
    /// Sequence number from NextInstanceId. It is stamped into every WriteLog line and returned for
    /// the virtual "_userconnection" property.
    /// </summary>
    private string instanceId = (string) null;

    /// <summary>
    /// Set true only as the last step of OpenCore, so a failure part-way through leaves the session
    /// closed. While it is true, SetConnectionProperty ignores names that do not start with an
    /// underscore.
    /// </summary>
    private bool isOpen = false;

    /// <summary>
    /// Kept so that InitializeLogger can attach the sink again each time the logger is rebuilt, for
    /// example on every open.
    /// </summary>
    private LogListener logSink = (LogListener) null;

    /// <summary>
    /// When this is set and no logger exists, GetLogger wraps it in a DelegatingLogger at the
    /// current verbosity.
    /// </summary>
    private IValueSetter loggerTarget = (IValueSetter) null;

    private IDocumentSource activeScope = (IDocumentSource) null;

    private ITableSource profile = (ITableSource) null;

    /// <summary>
    /// Default is replaced in InitializeValueModes when the "emptyvaluemode" property is present.
    /// </summary>
    internal oo emptyValueMode = oo.B;

    /// <summary>
    /// Default is replaced in InitializeValueModes when the "nullvaluemode" property is present.
    /// </summary>
    internal oo nullValueMode = oo.bal;

    /// <summary>
    /// Permission bit mask that IsPermitted tests. It holds uint.MaxValue, with every bit set,
    /// before open and after reset, and InitializePermissions replaces it while opening.
    /// </summary>
    private uint permissions;

    private ColumnEvaluationContext formulaContext;

    private SqlFunctionResolver functionResolver;

    /// <summary>
    /// Built lazily by GetSecondaryFormatter with the culture taken from connectionOptions.c(), and
    /// cleared on reset.
    /// </summary>
    private ValueProvider secondaryFormatter;

    /// <summary>
    /// Built lazily by GetPrimaryFormatter with the culture taken from connectionOptions.u(), and
    /// cleared on reset.
    /// </summary>
    private ValueProvider primaryFormatter;

    private bool logSuppressed = false;

    private IResourceTable resourceTable;

    /// <summary>
    /// Filled once by InitializeExtensions in the constructor and never reset. The same extension
    /// instances therefore serve every open and close cycle of this object.
    /// </summary>
    private MongoDbConnection2.ExtensionSet extensions;

    /// <summary>
    /// Cache for GetApiCallColumns. It stays null until the extension-columns lookup returns at
    /// least one row.
    /// </summary>
    private TableMetadata apiCallColumns;

    private RebuildOptions rebuildOptions;

    /// <summary>
    /// Resolved lazily by GetTableTypeExtension; it falls back to a single "TABLE" type and a
    /// single "VIEW" type.
    /// </summary>
    private ITableTypeExtension tableTypeExtension;

    private string userLabel;

    private string scopeTag;

    /// <summary>
    /// Set at the end of OpenCore with resolved names. While it is null, GetCatalogName computes
    /// the name on each call.
    /// </summary>
    private string catalogName;

    /// <summary>
    /// Set at the end of OpenCore and cleared on reset. While it is null, GetSchemaName computes
    /// the name on each call.
    /// </summary>
    private string schemaName;

    /// <summary>
    /// When set, OpenCore in every connection of the process asks this factory for the token store
    /// instead of calling CreateTokenStore.
    /// </summary>
    private static ReflectedStoreProvider tokenStoreFactory;

    private IKeyValueStore tokenStore;

    /// <summary>
    /// Strips all whitespace from property keys, so "Max Rows" and "maxrows" are stored in the same
    /// slot.
    /// </summary>
    private Regex whitespacePattern = new Regex("\\s+");

    /// <summary>
    /// Shared counter incremented with Interlocked, so concurrent constructors still get distinct
    /// ids.
    /// </summary>
    private static long instanceCounter = 0L;

    /// <summary>
    /// Shared zero-length result returned when a column has no usable reference, which avoids
    /// allocating an empty array each time.
    /// </summary>
    public static EvdeFen.Sql.ForeignKeyInfo[] EmptyForeignKeys = new EvdeFen.Sql.ForeignKeyInfo[0];

    private static object bulkFlagsLock = new object();

    /// <summary>
    /// Subclasses must implement this; nothing in this class calls it.
    /// </summary>
    public abstract CommandFactory CreateSessionBackend();

    public MongoDbConnection2()
      : this((string) null)
    {
    }

    /// <summary>
    /// Builds the session without opening it. Any logging here is dropped, because no logger exists
    /// until InitializeLogger runs during Open.
    /// </summary>
    public MongoDbConnection2(string connectionString)
    {
      // Must come first: GetDbOption reads extensions.ProviderOptions, and both InitializeDialect
      // and the option lookups that follow depend on it.
      this.InitializeExtensions();
      this.InitializeDialect();
      this.instanceId = MongoDbConnection2.NextInstanceId();
      this.locationStore = new Ts(this);
      this.functionResolver = new SqlFunctionResolver((IDbSession) this);
      this.formulaContext = (ColumnEvaluationContext) null;
      // Only stores the connection string in the options object; the property table is filled
      // later through SetConnectionProperty.
      this.connectionOptions.T(connectionString);
      this.Settings = new MongoDbConnection2.ConnectionSettings();
      // All bits are set until InitializePermissions narrows them during Open.
      this.permissions = uint.MaxValue;
    }

    /// <summary>
    /// After open this returns the cached name. Before open, ResolveCatalogName(false) fills in the
    /// DefaultCatalog option or a built-in name when no catalog property is set.
    /// </summary>
    public string GetCatalogName()
    {
      if (this.catalogName == null)
        return this.ResolveCatalogName(this.isOpen);
      return this.catalogName;
    }

    /// <summary>
    /// Same pattern as GetCatalogName; before open the fallback is the literal "MongoDB" schema.
    /// </summary>
    public string GetSchemaName()
    {
      if (this.schemaName == null)
        return this.ResolveSchemaName(this.isOpen);
      return this.schemaName;
    }

    public bool IsOpen()
    {
      return this.isOpen;
    }

    /// <summary>
    /// On failure it logs the reason and the masked connection string at verbosity 0, then rethrows
    /// a ResolverException unchanged or wraps any other exception in one. On success it logs at
    /// verbosity 1, and only afterwards runs TestConnection if ConnectOnOpen is true.
    /// </summary>
    public virtual void Open()
    {
      TextBuffer message = new TextBuffer();
      // Read before OpenCore runs, so both the failure and success messages use the same edition
      // text.
      string edition = this.connectionOptions.k();
      try
      {
        this.OpenCore();
      }
      catch (Exception ex)
      {
        message.lz("Failed to open MongoDB connection. Version: [20.0.7524.0].");
        if (!StringUtil.IsEmpty(edition))
          message.lz(" Edition: [" + edition + "].");
        this.WriteLog(message.ToString(), 0, "INFO", "Connec");
        this.WriteLog("Connection String: " + this.GetMaskedConnectionString(), 0, "INFO", "Connec");
        if (ex is ResolverException)
          throw;
        else
          throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
      message.lz(LocalizedMessages.FormatMessage("Opened {0} connection. Version: {1}.", new object[2]
      {
        (object) "MongoDB",
        (object) "20.0.7524.0"
      }));
      if (!StringUtil.IsEmpty(edition))
        message.lz(" ").lz(LocalizedMessages.FormatMessage("Edition: [{0}].", new object[1]
        {
          (object) edition
        }));
      this.WriteLog(message.ToString(), 1, "INFO", "Connec");
      this.WriteLog(LocalizedMessages.FormatMessage("Connection String: {0}", new object[1]
      {
        (object) this.GetMaskedConnectionString()
      }), 1, "INFO", "Connec");
      // ConnectOnOpen defaults to false, so by default Open does not run a round-trip test beyond
      // any transport connect done in OpenCore.
      if (!this.GetBoolProperty("ConnectOnOpen", false))
        return;
      this.TestConnection();
    }

    /// <summary>
    /// Does nothing to the backend when the session is not open, but it still logs the close line
    /// and releases the logger. A TraceLogger is flushed first, so the close message is the last
    /// line it writes.
    /// </summary>
    public virtual void Close()
    {
      try
      {
        if (this.isOpen)
        {
          // DisconnectTransport logs and swallows its own errors, so ResetConnectionState still
          // runs when the disconnect fails.
          this.DisconnectTransport();
          this.ResetConnectionState();
        }
      }
      catch (Exception ex)
      {
        this.WriteLog("Failed to close MongoDB connection. " + StringUtil.Pd(ex), 1, "INFO", "Connec");
        throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
      this.WriteLog(LocalizedMessages.FormatMessage("Closed {0} connection", new object[1]
      {
        (object) "MongoDB"
      }), 1, "INFO", "Connec");
      if (this.logger == null)
        return;
      if (this.logger is TraceLogger)
        ((TraceLogger) this.logger).Flush();
      this.logger = (ILogger) null;
    }

    /// <summary>
    /// Uses CreateWrappedDataAccess so the test goes through the user-defined-views layer when one
    /// is configured. Failures are logged with their stack at verbosity 1 and rethrown as
    /// ResolverException.
    /// </summary>
    public void TestConnection()
    {
      IDataAccess access = this.CreateWrappedDataAccess();
      try
      {
        access.TestConnection();
      }
      catch (Exception ex)
      {
        this.WriteLogException(ex, 1);
        if (ex is ResolverException)
          throw;
        else
          throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
    }

    /// <summary>
    /// Chooses where tokens are stored. The CustomTokenStores option is read as a flat list of
    /// pairs, and the second entry of each pair names a connection property. The first of those
    /// properties with a non-empty value wins; for example, with ["x","tokenpath","y","altpath"] it
    /// checks tokenpath, then altpath. After that it falls back to "credentialslocation" and then
    /// "OAuthSettingsLocation".
    /// </summary>
    private string GetTokenStoreLocation()
    {
      string location = (string) null;
      string[] tokenStores;
      if ((tokenStores = this.GetStringArrayOption(DbOptions.CustomTokenStores)) != null)
      {
        for (int index = 0; index < tokenStores.Length; index += 2)
        {
          string key = tokenStores[index + 1];
          string value;
          if (!StringUtil.IsEmpty(value = this.GetConnectionProperty(key)))
          {
            location = value;
            break;
          }
        }
      }
      if (StringUtil.IsEmpty(location))
        location = this.GetConnectionProperty("credentialslocation");
      if (StringUtil.IsEmpty(location))
        location = this.GetConnectionProperty("OAuthSettingsLocation");
      return StringUtil.HU(StringUtil.eo(location, ""));
    }

    /// <summary>
    /// Used by OpenCore only when no process-wide tokenStoreFactory is registered.
    /// </summary>
    private IKeyValueStore CreateTokenStore()
    {
      StorageFactory factory = new StorageFactory();
      return factory.CreateStorage(this, this.GetTokenStoreLocation());
    }

    public IKeyValueStore GetTokenStore()
    {
      return this.tokenStore;
    }

    /// <summary>
    /// Static, so the factory applies to every connection that opens after this call, not only to
    /// new instances.
    /// </summary>
    public static void SetTokenStoreFactory(ReflectedStoreProvider factory)
    {
      MongoDbConnection2.tokenStoreFactory = factory;
    }

    /// <summary>
    /// Reads the property definitions for a provider; an empty name means "ado" and an unknown
    /// provider gives an empty array. Each row is read by column position. Text that fails to parse
    /// leaves the defaults in place: false for the flag, 255 for the order and 65535 for the limit.
    /// Results are sorted with ConnectionProperty.k.
    /// </summary>
    public static ConnectionProperty[] ParseProviderDefinitions(string provider)
    {
      if (StringUtil.IsEmpty(provider))
        provider = "ado";
      ProviderHandle handle = ProviderDefaults.GetProviderHandle(provider);
      if (handle == null)
        return new ConnectionProperty[0];
      ItemList<ConnectionProperty> properties = new ItemList<ConnectionProperty>();
      while (handle.a())
      {
        string flagText = handle.n(6);
        string orderText = handle.n(11);
        string limitText = handle.n(10);
        bool flag = false;
        if (!StringUtil.IsEmpty(flagText))
        {
          try
          {
            flag = StringUtil.ev(flagText, false);
          }
          catch (Exception)
          {
          }
        }
        int order = (int) byte.MaxValue;
        if (!StringUtil.IsEmpty(orderText))
        {
          try
          {
            order = StringUtil.eD(orderText, (int) byte.MaxValue);
          }
          catch (Exception)
          {
          }
        }
        int limit = 65535;
        if (!StringUtil.IsEmpty(limitText))
        {
          try
          {
            limit = StringUtil.eD(limitText, (int) byte.MaxValue);
          }
          catch (Exception)
          {
          }
        }
        // Positional columns go to the ConnectionProperty constructor in the order 0, 7, 1, 2, 3,
        // 5, 4, followed by the parsed flag, order and limit.
        properties.Add(new ConnectionProperty(handle.n(0), handle.n(7), handle.n(1), handle.n(2), handle.n(3), handle.n(5), handle.n(4), flag, order, limit));
      }
      properties.m(new Comparison<ConnectionProperty>(ConnectionProperty.k));
      return properties.H(typeof (ConnectionProperty));
    }

    /// <summary>
    /// Queries the backend only when the provider allows several catalogs or connectionOptions.D()
    /// is true. Otherwise it returns one synthetic catalog named by GetCatalogName, or none when
    /// ReturnCatalog is false.
    /// </summary>
    public CatalogInfo[] ReadCatalogs()
    {
      if (this.GetBoolOptionOrDefault(DbOptions.SupportsMultipleCatalogs, false) || this.connectionOptions.D())
        return this.GetMetadataAccess().GetCatalogs();
      this.Settings.Load(this);
      if (!this.Settings.ReturnCatalog)
        return new CatalogInfo[0];
      return new CatalogInfo[1]
      {
        new CatalogInfo(this.GetCatalogName(), (Hashtable) null)
      };
    }

    /// <summary>
    /// An empty catalog argument is replaced by the current catalog. In the synthetic case the
    /// schema is "MongoDB" unless AllowMultipleSchemas is set. With ReturnSchema false, the single
    /// entry is (catalog, null) rather than an empty array.
    /// </summary>
    public SchemaInfo[] ReadSchemas(string catalog)
    {
      if (StringUtil.IsEmpty(catalog) && !StringUtil.IsEmpty(this.GetCatalogName()))
        catalog = this.GetCatalogName();
      if (this.GetBoolOptionOrDefault(DbOptions.SupportsMultipleSchemas, false) || this.connectionOptions.D())
        return this.GetMetadataAccess().GetSchemas(catalog);
      this.Settings.Load(this);
      string schema = this.GetBoolOptionOrDefault(DbOptions.AllowMultipleSchemas, false) ? this.GetSchemaName() : "MongoDB";
      return new SchemaInfo[1]
      {
        new SchemaInfo(this.Settings.ReturnCatalog ? catalog : (string) null, this.Settings.ReturnSchema ? schema : (string) null, (Hashtable) null)
      };
    }

    /// <summary>
    /// These flag values drive ReadTableInfosCore: n=false means no per-schema expansion, d=true
    /// means no extra 1001 filter, and V=false means no sorting.
    /// </summary>
    public virtual TableInfo[] GetTables(string catalog, string schema, string table)
    {
      TableLookupOptions args = new TableLookupOptions();
      args.n = false;
      args.d = true;
      args.V = false;
      return this.ReadTableInfosCore(catalog, schema, table, this.GetTableTypeExtension().GetTableTypes(), args);
    }

    public virtual TableInfo[] GetViews(string catalog, string schema, string table)
    {
      TableLookupOptions args = new TableLookupOptions();
      args.n = false;
      args.d = true;
      args.V = false;
      return this.ReadTableInfosCore(catalog, schema, table, this.GetTableTypeExtension().GetViewTypes(), args);
    }

    /// <summary>
    /// These flag values drive ReadColumnInfos: X=false means no per-table expansion, k=true and
    /// P=true keep the 1001 and 1002 filters off, and v stays false, so no API-call columns are
    /// appended.
    /// </summary>
    public virtual EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
    {
      ColumnQueryOptions args = new ColumnQueryOptions();
      args.X = false;
      args.k = true;
      args.P = true;
      return this.ReadColumnInfos(catalog, schema, table, args);
    }

    /// <summary>
    /// D=false asks the backend once with the exact names rather than looping over every table and
    /// view; t=false leaves the result unsorted.
    /// </summary>
    public virtual IndexInfo[] GetIndexes(string catalog, string schema, string table)
    {
      IndexQueryOptions args = new IndexQueryOptions();
      args.D = false;
      args.e = false;
      args.t = false;
      return this.ReadIndexes(catalog, schema, table, args);
    }

    /// <summary>
    /// B=false means no per-schema expansion, I=true means no 1001 filter, and v=false means no
    /// sorting in ReadProcedureInfos.
    /// </summary>
    public virtual SpInfo[] GetProcedures(string catalog, string schema, string procedure)
    {
      ProcedureQueryOptions args = new ProcedureQueryOptions();
      args.B = false;
      args.I = true;
      args.v = false;
      return this.ReadProcedureInfos(catalog, schema, procedure, args);
    }

    /// <summary>
    /// w=true keeps parameters of every direction. The sibling GetProcedureParameters differs only
    /// in w=false, which adds the "!6" Direction filter.
    /// </summary>
    public virtual SpParameterInfo[] GetProcedureParametersAllDirections(string catalog, string schema, string procedure)
    {
      ParameterQueryOptions args = new ParameterQueryOptions();
      args.r = false;
      args.G = true;
      args.w = true;
      return this.ReadProcedureParameterInfos(catalog, schema, procedure, args);
    }

    public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
    {
      ParameterQueryOptions args = new ParameterQueryOptions();
      args.r = false;
      args.G = true;
      args.w = false;
      return this.ReadProcedureParameterInfos(catalog, schema, procedure, args);
    }

    public TableRegistry ReadTablesFiltered(string catalog, string schema, string table)
    {
      return this.ReadTables(catalog, schema, table, false);
    }

    /// <summary>
    /// ExpandCatalogSchemas, which defaults to true, makes ReadTableInfosCore query each catalog
    /// and schema pair separately. SortTables config defaults to true. Any failure is wrapped as a
    /// ResolverException.
    /// </summary>
    public TableRegistry ReadTables(string catalog, string schema, string table, bool deepBackendQuery)
    {
      TableLookupOptions args = new TableLookupOptions();
      args.n = this.GetBoolOptionOrDefault(DbOptions.ExpandCatalogSchemas, true);
      args.d = deepBackendQuery;
      args.V = ConfigAccess.R.GetConfigAsBoolean(DbOptions.SortTables, true);
      try
      {
        return new TableRegistry(this.ReadTableInfosCore(catalog, schema, table, this.GetTableTypeExtension().GetTableTypes(), args));
      }
      catch (Exception ex)
      {
        throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
    }

    public TableRegistry ReadViewsFiltered(string catalog, string schema, string table)
    {
      return this.ReadViews(catalog, schema, table, false);
    }

    public TableRegistry ReadViews(string catalog, string schema, string table, bool deepBackendQuery)
    {
      TableLookupOptions args = new TableLookupOptions();
      args.n = this.GetBoolOptionOrDefault(DbOptions.ExpandCatalogSchemas, true);
      args.d = deepBackendQuery;
      args.V = ConfigAccess.R.GetConfigAsBoolean(DbOptions.SortTables, true);
      try
      {
        return new TableRegistry(this.ReadTableInfosCore(catalog, schema, table, this.GetTableTypeExtension().GetViewTypes(), args));
      }
      catch (Exception ex)
      {
        throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
    }

    public StoredProcedureCollection ReadProcedures(string catalog, string schema, string procedure)
    {
      return this.ReadProcedureList(catalog, schema, procedure, false);
    }

    /// <summary>
    /// r=true expands to a query per procedure when the procedure name is a pattern. w=true keeps
    /// parameters of every direction, which is what separates this method from
    /// ReadProcedureParameterList.
    /// </summary>
    public ProcedureParameterCollection ReadProcedureParameters(string catalog, string schema, string procedure)
    {
      ParameterQueryOptions args = new ParameterQueryOptions();
      args.r = true;
      args.G = false;
      args.w = true;
      try
      {
        return new ProcedureParameterCollection(this.ReadProcedureParameterInfos(catalog, schema, procedure, args));
      }
      catch (Exception ex)
      {
        throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
    }

    public ProcedureParameterCollection ReadProcedureParameterList(string catalog, string schema, string procedure)
    {
      ParameterQueryOptions args = new ParameterQueryOptions();
      args.r = true;
      args.G = false;
      args.w = false;
      try
      {
        return new ProcedureParameterCollection(this.ReadProcedureParameterInfos(catalog, schema, procedure, args));
      }
      catch (Exception ex)
      {
        throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
    }

    public TableMetadata ReadColumns(string catalog, string schema, string table)
    {
      return this.ReadColumnsWithOptions(catalog, schema, table, true);
    }

    /// <summary>
    /// Non-null table names pass through ColumnTypeInfo.u first. X=true means a pattern or missing
    /// table name is expanded into one backend call per matching table and view.
    /// </summary>
    public TableMetadata ReadColumnsWithOptions(string catalog, string schema, string table, bool deepBackendQuery)
    {
      table = table != null ? ColumnTypeInfo.u(table) : table;
      ColumnQueryOptions args = new ColumnQueryOptions();
      args.X = true;
      args.k = false;
      args.P = deepBackendQuery;
      try
      {
        return new TableMetadata(this.ReadColumnInfos(catalog, schema, table, args));
      }
      catch (Exception ex)
      {
        throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
    }

    public CacheInfoReader GetCacheInfoReader()
    {
      if (this.cacheInfoReader == null)
        return new CacheInfoReader(this);
      return this.cacheInfoReader;
    }

    /// <summary>
    /// Opens a query context on the cache database. CacheDriver and CacheConnection must both be
    /// configured, or a CacheException is thrown. Parameters are merged from ReadServerInfo
    /// defaults and connection properties under lower-case keys. A null value removes its key
    /// instead of storing it. fresh selects cacheStore.ye rather than cacheStore.k.
    /// </summary>
    public QueryContext OpenCacheStore(bool fresh)
    {
      // The cache store outlives individual calls, but ResetConnectionState clears and drops it on
      // close.
      if (this.cacheStore == null)
        this.cacheStore = new kr(this);
      string cacheDriver = this.GetLocationStore().p();
      if (StringUtil.IsEmpty(cacheDriver))
        throw MessageFormatter.n("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
      string cacheConnection = this.GetLocationStore().c();
      if (StringUtil.IsEmpty(cacheConnection))
        throw MessageFormatter.n("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
      ParameterMap parameters = new ParameterMap();
      CacheConfig cacheConfig = this.ReadServerInfo();
      MongoDbConnection2.SetCacheParameter(parameters, "storegmtdatetime", string.Concat((object) cacheConfig.I));
      MongoDbConnection2.SetCacheParameter(parameters, "datetimestringformat", this.GetConnectionProperty("DateTimeStringFormat"));
      MongoDbConnection2.SetCacheParameter(parameters, "booleanasbit", this.GetConnectionProperty("BooleanAsBit"));
      MongoDbConnection2.SetCacheParameter(parameters, "ignoretypeerrors", this.GetConnectionProperty("ignoretypeerrors"));
      MongoDbConnection2.SetCacheParameter(parameters, "verbosity", this.GetConnectionProperty("Verbosity"));
      MongoDbConnection2.SetCacheParameter(parameters, "providername", cacheDriver);
      MongoDbConnection2.SetCacheParameter(parameters, "connectionstring", cacheConnection);
      MongoDbConnection2.SetCacheParameter(parameters, "commandtimeout", string.Concat((object) cacheConfig.bkj));
      MongoDbConnection2.SetCacheParameter(parameters, "tablenamemaxsize", string.Concat((object) cacheConfig.b));
      MongoDbConnection2.SetCacheParameter(parameters, "replaceinvaliddateswithnull", string.Concat((object) cacheConfig.r));
      MongoDbConnection2.SetCacheParameter(parameters, "bytespercharacter", string.Concat((object) cacheConfig.bkg));
      // The two identifier-case parameters are added only when the CacheConfig flag tested just
      // before each one is set; otherwise those keys stay absent.
      if (cacheConfig.bkw)
        MongoDbConnection2.SetCacheParameter(parameters, "storeslowercaseidentifiers", string.Concat((object) cacheConfig.A));
      if (cacheConfig.k)
        MongoDbConnection2.SetCacheParameter(parameters, "storesuppercaseidentifiers", string.Concat((object) cacheConfig.bkr));
      MongoDbConnection2.SetCacheParameter(parameters, "schema", this.GetCacheSchema());
      QueryContext context = fresh ? this.cacheStore.ye(cacheDriver, parameters) : this.cacheStore.k(cacheDriver, parameters);
      return context;
    }

    /// <summary>
    /// Returns the column metadata for each table a statement touches, keyed by lower-cased table
    /// name or alias. A null statement gives an empty table instead of an exception.
    /// </summary>
    public TypedHashtable<string, TableMetadata> ReadStatementColumns(SqlStatement stmt)
    {
      if (stmt != null)
      {
        TypedHashtable<string, TableMetadata> tables = new TypedHashtable<string, TableMetadata>();
        this.CollectStatementColumns(stmt, tables);
        return tables;
      }
      else
        return new TypedHashtable<string, TableMetadata>();
    }

    public ResultSetState GetStateTracker()
    {
      if (this.resultSetState == null)
        this.resultSetState = new ResultSetState(this);
      return this.resultSetState;
    }

    /// <summary>
    /// Lists stored keys only; virtual names such as "_userconnection" are not included.
    /// </summary>
    public ItemList<string> ListConnectionPropertyNames()
    {
      ItemList<string> names = new ItemList<string>();
      IHolder keys = this.connectionProperties.GetKeyCollection();
      while (keys.lj())
        names.Add((string) keys.lQ());
      return names;
    }

    /// <summary>
    /// While the session is open, only names starting with "_" are accepted and others are silently
    /// ignored. A "_modify_" prefix is stripped after that check, so "_modify_Timeout" updates
    /// "timeout" even while open.
    /// </summary>
    public void SetConnectionProperty(string propertyLabel, string propertyValue)
    {
      if (this.IsOpen() && propertyLabel != null && !propertyLabel.StartsWith("_"))
        return;
      if (propertyLabel.StartsWith("_modify_"))
        propertyLabel = propertyLabel.Substring("_modify_".Length);
      this.SetConnectionPropertyValue(propertyLabel, (object) propertyValue);
    }

    /// <summary>
    /// Returns null for missing keys and for values stored as anything other than a string.
    /// </summary>
    public string GetConnectionProperty(string key)
    {
      object obj = this.GetRawConnectionProperty(key);
      if (!(obj is string))
        return (string) null;
      return (string) obj;
    }

    public object GetRawConnectionProperty(string name)
    {
      string key = StringUtil.cj(name);
      if (this.connectionProperties.ContainsKey((object) key))
        return this.connectionProperties.Get(key);
      if (StringUtil.eX("_userconnection", name))
        return (object) this.instanceId;
      if (StringUtil.eX("_defaultlocation", name))
      {
        string connectionProperty = this.GetConnectionProperty("Location");
        if (connectionProperty == null || connectionProperty.Length <= 0)
        {
          try
          {
            connectionProperty = new FileSession(this.GetLocation()).H();
          }
          catch (Exception)
          {
          }
        }
        else if (connectionProperty.StartsWith("file://"))
          connectionProperty = StringUtil.v(connectionProperty);
        return (object) connectionProperty;
      }
      else
        return (object) null;
    }

    /// <summary>
    /// Only a ResolverException from parsing yields the default; other exception types propagate.
    /// </summary>
    public bool GetBoolProperty(string name, bool defaultValue)
    {
      try
      {
        return StringUtil.ev(this.GetConnectionProperty(name), defaultValue);
      }
      catch (ResolverException)
      {
        return defaultValue;
      }
    }

    public int GetIntProperty(string name, int defaultValue)
    {
      try
      {
        return StringUtil.eD(this.GetConnectionProperty(name), defaultValue);
      }
      catch (ResolverException)
      {
        return defaultValue;
      }
    }

    public void SetLogSuppression(bool state)
    {
      this.logSuppressed = state;
    }

    public bool IsLogSuppressed()
    {
      return this.logSuppressed;
    }

    /// <summary>
    /// If the current logger is a TraceLogger, the listener is added to it; otherwise the logger is
    /// rebuilt, which with no log file configured makes the sink itself the log target.
    /// </summary>
    public void SetLogSink(LogListener call)
    {
      this.logSink = call;
      if (this.logger is TraceLogger)
        ((TraceLogger) this.logger).AddListener(call);
      else
        this.InitializeLogger();
    }

    /// <summary>
    /// Writes one line through the current logger and swallows every exception, so logging can
    /// never break the caller. For example, with id 7, module "INFO" and short module "Connec", the
    /// template gives "[7|Q-Id]\t[INFO|Connec] " followed by the message.
    /// </summary>
    public void WriteLog(string message, int messageVerbosity, string loggingModule, string loggingModuleShort)
    {
      try
      {
        ILogger logger = this.GetLogger();
        if (logger == null)
          return;
        logger.Log(messageVerbosity, "", "[{0}|Q-Id]\t[{2}|{3}] {1}", new string[4]
        {
          this.instanceId,
          message,
          loggingModule,
          loggingModuleShort
        }, loggingModule, loggingModuleShort);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Same as WriteLog but with a fixed module tag; MetadataLoggingAccess uses it for index
    /// warnings.
    /// </summary>
    public void WriteLogMessage(string message, int messageVerbosity)
    {
      try
      {
        ILogger logger = this.GetLogger();
        if (logger == null)
          return;
        logger.Log(messageVerbosity, "", "[{0}|Q-Id]\t[MDUL|SbMDUL] {1}", new string[2]
        {
          this.instanceId,
          message
        });
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Passes the exception object itself so the logger can record its details; like the others, it
    /// swallows failures.
    /// </summary>
    public void WriteLogException(Exception e, int messageVerbosity)
    {
      try
      {
        ILogger logger = this.GetLogger();
        if (logger == null)
          return;
        logger.LogException(messageVerbosity, "", e);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// If data access creation failed earlier, access is null and the call fails inside the try, so
    /// the caller still receives a ResolverException.
    /// </summary>
    public void BeginTransaction()
    {
      IDataAccess access = this.GetDataAccess();
      try
      {
        access.BeginTransaction();
      }
      catch (Exception ex)
      {
        throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
    }

    public void CommitTransaction()
    {
      IDataAccess access = this.GetDataAccess();
      try
      {
        access.CommitTransaction();
      }
      catch (Exception ex)
      {
        throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
    }

    public void RollbackTransaction()
    {
      IDataAccess access = this.GetDataAccess();
      try
      {
        access.RollbackTransaction();
      }
      catch (Exception ex)
      {
        throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
    }

    public void SetIsolationLevel(int isolationLevel)
    {
      IDataAccess access = this.GetDataAccess();
      try
      {
        access.SetIsolationLevel(isolationLevel);
      }
      catch (Exception ex)
      {
        throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
    }

    public ir GetConnectionOptions()
    {
      return this.connectionOptions;
    }

    public Dialect GetDialect()
    {
      return this.dialect;
    }

    /// <summary>
    /// Lazily creates the backend access. A creation error is logged at verbosity 1 and null is
    /// returned, and the next call tries again.
    /// </summary>
    public virtual IDataAccess GetDataAccess()
    {
      if (this.dataAccess == null)
      {
        try
        {
          this.dataAccess = this.CreateDefaultDataAccess();
        }
        catch (Exception ex)
        {
          this.WriteLog(StringUtil.Pd(ex), 1, "INFO", "Connec");
        }
      }
      return this.dataAccess;
    }

    /// <summary>
    /// supportenhancedsql selects DataAccessOptions.EnhancedQuery instead of Default.
    /// </summary>
    public virtual IDataAccess CreateDefaultDataAccess()
    {
      return this.CreateDataAccess(!this.GetBoolProperty("supportenhancedsql", false) ? DataAccessOptions.Default : DataAccessOptions.EnhancedQuery);
    }

    /// <summary>
    /// Builds a new wrapper on every call instead of caching it; the user-defined-views layer is
    /// added only when connectionOptions.D() is false and a views path is known.
    /// </summary>
    public IDataAccess CreateWrappedDataAccess()
    {
      IDataAccess access = this.GetDataAccess();
      if (!this.connectionOptions.D() && !StringUtil.IsEmpty(this.Settings.UserDefinedViewsPath))
      {
        access = (IDataAccess) new UserViewDataAccess(this, access);
        ((UserViewDataAccess) access).RegisterHandler(iF.i((IDbSession) this, this.Settings.UserDefinedViewsPath));
      }
      return access;
    }

    /// <summary>
    /// A type from connectionOptions.v() takes precedence. Its first public constructor with
    /// exactly one parameter that can accept an IDataConnection is called with this; otherwise the
    /// parameterless constructor is used, and options is ignored either way. With no type,
    /// ConfigAccess.n builds the access.
    /// </summary>
    public IDataAccess CreateDataAccess(DataAccessOptions options)
    {
      Type accessType = this.GetConnectionOptions().v();
      if (accessType != (Type) null)
      {
        foreach (ConstructorInfo constructorInfo in accessType.GetConstructors())
        {
          ParameterInfo[] parameters;
          if ((parameters = constructorInfo.GetParameters()).Length == 1 && typeof (IDataConnection).IsAssignableFrom(parameters[0].ParameterType))
            return (IDataAccess) constructorInfo.Invoke(new object[1]
            {
              (object) this
            });
        }
        return (IDataAccess) Activator.CreateInstance(accessType);
      }
      else
        return ConfigAccess.n(this, options);
    }

    public string GetInstanceId()
    {
      return this.instanceId;
    }

    /// <summary>
    /// The new resolver is chained to the session resolver, so functions registered through
    /// RegisterFunction are visible to it.
    /// </summary>
    public SqlFunctionResolver CreateFunctionResolver()
    {
      return new SqlFunctionResolver((IDbSession) this, this.functionResolver);
    }

    /// <summary>
    /// A null statement returns the shared session resolver itself; otherwise a statement-bound
    /// view of it is returned.
    /// </summary>
    public IFunctionResolver GetFunctionResolver(SqlStatement stmt)
    {
      if (stmt == null)
        return (IFunctionResolver) this.functionResolver;
      else
        return (IFunctionResolver) this.functionResolver.WithStatement(stmt);
    }

    public virtual DataTypeMapper2 GetMetadataProvider()
    {
      if (this.Metadata == null)
        this.Metadata = (DataTypeMapper2) new ColumnTypeMapper(this);
      return this.Metadata;
    }

    /// <summary>
    /// A CustomizedTableTypeExtension option wins; otherwise the default lists exactly one table
    /// type, "TABLE", and one view type, "VIEW".
    /// </summary>
    public ITableTypeExtension GetTableTypeExtension()
    {
      if (this.tableTypeExtension == null)
      {
        this.tableTypeExtension = (ITableTypeExtension) this.GetOptionOrDefault(DbOptions.CustomizedTableTypeExtension, (object) null);
        if (this.tableTypeExtension == null)
          this.tableTypeExtension = (ITableTypeExtension) new rrF(new string[1]
          {
            "TABLE"
          }, new string[1]
          {
            "VIEW"
          });
      }
      return this.tableTypeExtension;
    }

    /// <summary>
    /// Returns the existing logger, even after Close has set it to null. Otherwise, when a target
    /// was supplied, it builds a DelegatingLogger at the current verbosity; with neither, callers
    /// get null and skip logging.
    /// </summary>
    public ILogger GetLogger()
    {
      if (this.logger != null || this.loggerTarget == null)
        return this.logger;
      this.logger = (ILogger) new DelegatingLogger(this.loggerTarget, this.GetVerbosity());
      return this.logger;
    }

    /// <summary>
    /// Created on first use with connectionOptions.u() and dropped on reset, so the next open
    /// applies the culture that OpenCore just set.
    /// </summary>
    public ValueProvider GetPrimaryFormatter()
    {
      if (this.primaryFormatter == null)
      {
        this.primaryFormatter = ValueProvider.T((IDbSession) this);
        this.primaryFormatter.Ij(this.connectionOptions.u());
      }
      return this.primaryFormatter;
    }

    public ValueProvider GetSecondaryFormatter()
    {
      if (this.secondaryFormatter == null)
      {
        this.secondaryFormatter = ValueProvider.w((IDbSession) this);
        this.secondaryFormatter.Ij(this.connectionOptions.c());
      }
      return this.secondaryFormatter;
    }

    public ITableSource GetProfile()
    {
      return this.profile;
    }

    public void RegisterFunction(IFunction function)
    {
      this.functionResolver.RegisterSessionFunction(function);
    }

    /// <summary>
    /// A QueryEvaluation option type is instantiated first. Otherwise NewGeneralEvaluation chooses
    /// aG over SqlCapabilityVisitor. Every result is bound to this session before it is returned.
    /// </summary>
    public IQueryEvaluation CreateQueryEvaluation()
    {
      Type dbOption = (Type) this.GetDbOption(DbOptions.QueryEvaluation);
      IQueryEvaluation queryEvaluation = dbOption == (Type) null ? (IQueryEvaluation) null : (IQueryEvaluation) Activator.CreateInstance(dbOption);
      if (queryEvaluation == null)
        queryEvaluation = !ConfigAccess.R.GetConfigAsBoolean(DbOptions.NewGeneralEvaluation, false) ? (IQueryEvaluation) new SqlCapabilityVisitor() : (IQueryEvaluation) new aG();
      queryEvaluation.SetConnection((IDbSession) this);
      return queryEvaluation;
    }

    public IRowTransform GetSessionHandler()
    {
      return this.sessionHandler;
    }

    public void SetSessionHandler(IRowTransform handler)
    {
      this.sessionHandler = handler;
    }

    public void SetUserLabel(string name)
    {
      this.userLabel = name;
    }

    public string GetScopeTag()
    {
      return this.scopeTag;
    }

    public void SetScopeTag(string queryAlias)
    {
      this.scopeTag = queryAlias;
    }

    public void SetActiveScope(IDocumentSource statusListener)
    {
      this.activeScope = statusListener;
    }

    public IDocumentSource GetActiveScope()
    {
      return this.activeScope;
    }

    /// <summary>
    /// Created once with no table metadata and reused for later formula evaluations.
    /// </summary>
    public FormulaEvaluationContext GetFormulaContext()
    {
      if (this.formulaContext == null)
        this.formulaContext = new ColumnEvaluationContext(this, (TableMetadata) null, (TableMetadata) null, (TableMetadata) null);
      return (FormulaEvaluationContext) this.formulaContext;
    }

    public IFormulaBuilder GetFormulaBuilder()
    {
      return (IFormulaBuilder) FormulaBuilder.N;
    }

    /// <summary>
    /// Loads before returning so internal callers never see a stale or empty snapshot.
    /// </summary>
    internal MongoDbConnection2.ConnectionSettings GetSettings()
    {
      this.Settings.Load(this);
      return this.Settings;
    }

    internal Ts GetLocationStore()
    {
      return this.locationStore;
    }

    /// <summary>
    /// Works on a clone of RebuildOptions.SQLite instead of the shared preset. A quote pattern is
    /// set only when both quote options exist; for example "[" and "]" give "[{0}]".
    /// </summary>
    internal RebuildOptions GetRebuildOptions()
    {
      if (this.rebuildOptions == null)
      {
        this.rebuildOptions = RebuildOptions.SQLite.Clone();
        string openQuote = this.GetStringOptionOrDefault(DbOptions.IdentifierOpenQuote, (string) null);
        string closeQuote = this.GetStringOptionOrDefault(DbOptions.IdentifierCloseQuote, (string) null);
        if (openQuote != null && closeQuote != null)
          this.rebuildOptions.SetIdentifierQuotePattern(openQuote + "{0}" + closeQuote);
      }
      return this.rebuildOptions;
    }

    /// <summary>
    /// Starts at 15 and keeps it when the Timeout property is missing or parsing throws for any
    /// reason.
    /// </summary>
    internal int GetTimeout()
    {
      int num = 15;
      try
      {
        num = MirorelValueParser.ParseInt(this.GetConnectionProperty("Timeout"));
      }
      catch (Exception)
      {
      }
      return num;
    }

    /// <summary>
    /// Empty or missing Location gives "". A value whose scheme is "file" goes through StringUtil.v
    /// before StringUtil.HU, and a null from HU also becomes "".
    /// </summary>
    public string GetLocationPath()
    {
      string location = this.GetConnectionProperty("Location");
      if (StringUtil.IsEmpty(location))
        return "";
      string scheme = StringUtil.PB(location);
      if (StringUtil.eq("file", scheme))
        location = StringUtil.v(location);
      return StringUtil.HU(location) ?? "";
    }

    /// <summary>
    /// The property name itself comes from the QueryPassthroughAlternativeName config in
    /// Settings.Load; unset means false.
    /// </summary>
    public bool IsPassthroughEnabled()
    {
      this.Settings.Load(this);
      if (this.Settings.IsPassthroughEnabled.HasValue)
        return this.Settings.IsPassthroughEnabled.Value;
      else
        return false;
    }

    /// <summary>
    /// Defaults to 1 when Verbosity is unset or unparsable.
    /// </summary>
    public int GetVerbosity()
    {
      this.Settings.Load(this);
      if (this.Settings.Verbosity.HasValue)
        return this.Settings.Verbosity.Value;
      else
        return 1;
    }

    public bool IsOffline()
    {
      this.Settings.Load(this);
      if (this.Settings.IsOffline.HasValue)
        return this.Settings.IsOffline.Value;
      else
        return false;
    }

    /// <summary>
    /// Answers only the four extension types kept in ExtensionSet; any other type, including
    /// IDataTypeExtension when no such extension is configured, yields null.
    /// </summary>
    public object GetExtension(Type type)
    {
      if (type == typeof (IDataTypeExtension))
        return (object) this.extensions.DataTypeExtension;
      if (type == typeof (IProviderOptionsExtension))
        return (object) this.extensions.ProviderOptions;
      if (type == typeof (IFunctionResolver))
        return (object) this.extensions.FunctionResolverExtension;
      if (type == typeof (am))
        return (object) this.extensions.ExternalBulkInfo;
      else
        return (object) null;
    }

    /// <summary>
    /// Walks the metadata chain from the outermost wrapper inward through GetNext until null. Each
    /// CachingDataAccess drops its current entry and each ij layer runs XM; other layers are passed
    /// over.
    /// </summary>
    public void ReleaseDataAccessChain()
    {
      IDataAccess access = this.GetMetadataAccess();
      while (access != null)
      {
        if (access is CachingDataAccess)
          ((CachingDataAccess) access).RemoveCurrentEntry();
        else if (access is ij)
          ((ij) access).XM();
        access = access.GetNext();
      }
    }

    /// <summary>
    /// Empty catalog or schema arguments fall back to the connection's current names. Column and
    /// index entries for the object are invalidated at every caching layer. An exception from
    /// GetNext ends the walk instead of propagating.
    /// </summary>
    public void ClearMetadataCache(string catalog, string schema, string objectName)
    {
      string catalogToClear = StringUtil.IsEmpty(catalog) ? this.GetCatalogName() : catalog;
      string schemaToClear = StringUtil.IsEmpty(schema) ? this.GetSchemaName() : schema;
      IDataAccess access = this.GetMetadataAccess();
      while (access != null)
      {
        if (access is CachingDataAccess)
        {
          ((CachingDataAccess) access).InvalidateEntry(CachingDataAccess.MetadataKind.Columns, catalogToClear, schemaToClear, objectName);
          ((CachingDataAccess) access).InvalidateEntry(CachingDataAccess.MetadataKind.Indexes, catalogToClear, schemaToClear, objectName);
        }
        else if (access is ij)
        {
          ((ij) access).J("sys_tablecolumns", catalogToClear, schemaToClear, objectName);
          ((ij) access).J("sys_indexes", catalogToClear, schemaToClear, objectName);
        }
        try
        {
          access = access.GetNext();
        }
        catch (Exception)
        {
          access = (IDataAccess) null;
        }
      }
    }

    public IDataTypeExtension GetDataTypeExtension()
    {
      return this.extensions.DataTypeExtension;
    }

    public am GetExternalBulkInfo()
    {
      return this.extensions.ExternalBulkInfo;
    }

    public NameListerBase GetCapabilities()
    {
      return this.extensions.Capabilities;
    }

    /// <summary>
    /// Without SupportsMultipleSchemas, or when the schema is null or equals "MongoDB", this is the
    /// plain location. Otherwise the schema is combined with the location by StringUtil.J, which
    /// ValidateLocation then checks as a subfolder.
    /// </summary>
    internal string GetCompositeLocation()
    {
      if (!this.GetBoolOption(DbOptions.SupportsMultipleSchemas))
        return this.GetLocationPath();
      string schema = this.GetSchemaName();
      if (schema == null || NameEquality.c(schema, "MongoDB"))
        return this.GetLocationPath();
      else
        return StringUtil.J(this.GetLocationPath(), schema, false);
    }

    /// <summary>
    /// Empty unless AllowMultipleSchemas is set. An explicit schema property wins. Otherwise a
    /// profile value that StringUtil.R matches against ".apip" is reduced through StringUtil.c and
    /// StringUtil.ka, and if that throws the raw profile value is used.
    /// </summary>
    internal string GetProfileSchema()
    {
      if (!this.GetBoolOption(DbOptions.AllowMultipleSchemas))
        return "";
      string schema = this.GetConnectionProperty("schema");
      if (schema == null || schema.Length <= 0)
      {
        string profilePath = this.GetConnectionProperty("profile");
        if (StringUtil.R(profilePath, ".apip", true))
        {
          try
          {
            schema = StringUtil.ka(StringUtil.c(profilePath), ".apip", "");
          }
          catch (Exception)
          {
            schema = profilePath;
          }
        }
        else
          schema = profilePath;
      }
      return schema;
    }

    /// <summary>
    /// Returns "" instead of null so callers can test it with IsEmpty without a null check.
    /// </summary>
    internal string GetLogFile()
    {
      this.Settings.Load(this);
      if (this.Settings.LogFile == null)
        return "";
      else
        return this.Settings.LogFile;
    }

    public string GetLogModules()
    {
      this.Settings.Load(this);
      if (this.Settings.LogModules == null)
        return "";
      else
        return this.Settings.LogModules;
    }

    internal bool IsUpperCaseIdentifiers()
    {
      return this.GetBoolProperty("UpperCaseIdentifiers", false);
    }

    /// <summary>
    /// Applied in the order other, applicationsettings, profilesettings, so a key repeated in a
    /// later block overwrites the earlier value.
    /// </summary>
    internal void ApplyNestedSettings()
    {
      if (this.connectionProperties.ContainsKey((object) "other"))
        this.ApplyNestedSettingsFrom((string) this.connectionProperties.Get("other"));
      if (this.connectionProperties.ContainsKey((object) "applicationsettings"))
        this.ApplyNestedSettingsFrom((string) this.connectionProperties.Get("applicationsettings"));
      if (this.connectionProperties.ContainsKey((object) "profilesettings"))
        this.ApplyNestedSettingsFrom((string) this.connectionProperties.Get("profilesettings"));
    }

    /// <summary>
    /// Each parsed key goes through SetConnectionPropertyValue, so it is normalized like any other
    /// property and resets Settings.
    /// </summary>
    internal void ApplyNestedSettingsFrom(string settings)
    {
      ParameterMap parsed = DataTypeMapper.c(settings);
      IHolder keys = parsed.x();
      while (keys.lj())
      {
        string lookupKey = (string) keys.lQ();
        this.SetConnectionPropertyValue(lookupKey, (object) (string) parsed.k(lookupKey));
      }
    }

    internal string GetSinkName()
    {
      return this.sinkName;
    }

    /// <summary>
    /// Flag 1 only sorts the keys; nothing is skipped or masked. ReadServerInfo passes this string
    /// to CacheConfig.Y.
    /// </summary>
    public string GetLogConnectionString()
    {
      MongoDbConnection2.ConnectionStringBuilder builder = new MongoDbConnection2.ConnectionStringBuilder(this);
      builder.SetFlags(1);
      return builder.Build();
    }

    /// <summary>
    /// With HideConnectionStringInLog, a fixed placeholder replaces the whole string. Otherwise
    /// 1281 is 1|256|1024: sorted, underscore names skipped, and the two system keys skipped.
    /// MaskSensitiveConnectionProperties, true by default, adds 32 and 16 so credential and
    /// certificate values print as "*****".
    /// </summary>
    public string GetMaskedConnectionString()
    {
      if (this.GetBoolProperty("HideConnectionStringInLog", false))
        return "***connection string masked***";
      MongoDbConnection2.ConnectionStringBuilder builder = new MongoDbConnection2.ConnectionStringBuilder(this);
      int flags = 1281;
      if (this.GetBoolProperty("MaskSensitiveConnectionProperties", true))
      {
        flags = flags | 32;
        flags = flags | 16;
      }
      builder.SetFlags(flags);
      return builder.Build();
    }

    /// <summary>
    /// 769 is 1|256|512: sorted, underscore names skipped, and cache-key properties such as Logfile
    /// and Verbosity skipped. Values are not masked.
    /// </summary>
    public string GetPublicConnectionString()
    {
      MongoDbConnection2.ConnectionStringBuilder builder = new MongoDbConnection2.ConnectionStringBuilder(this);
      int flags = 769;
      builder.SetFlags(flags);
      return builder.Build();
    }

    public string GetLocation()
    {
      return this.locationStore.S();
    }

    /// <summary>
    /// Tables come first, then views, into one registry. V=false means no sorting, so the result
    /// keeps that order.
    /// </summary>
    public TableRegistry ReadTablesAndViews(string catalog, string schema, string table, bool deepBackendQuery)
    {
      TableLookupOptions args = new TableLookupOptions();
      args.n = this.GetBoolOptionOrDefault(DbOptions.ExpandCatalogSchemas, true);
      args.d = deepBackendQuery;
      args.V = false;
      try
      {
        TableRegistry tables = new TableRegistry();
        tables.B(this.ReadTablesInternal(catalog, schema, table, args));
        tables.B(this.ReadViewInfos(catalog, schema, table, args));
        return tables;
      }
      catch (Exception ex)
      {
        throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
    }

    /// <summary>
    /// When a provider options extension exists it answers every option, and a null from it is not
    /// retried against ConfigAccess.
    /// </summary>
    public object GetDbOption(DbOptions option)
    {
      IProviderOptionsExtension providerOptionsExtension = this.extensions.ProviderOptions;
      if (providerOptionsExtension != null)
        return providerOptionsExtension.GetConfig(option);
      else
        return ConfigAccess.R.GetConfigAsObject(option);
    }

    public string GetStringOption(DbOptions option)
    {
      return this.GetStringOptionOrDefault(option, "");
    }

    /// <summary>
    /// A string array value is joined with "," through StringUtil.kJ; any other type, including
    /// null, yields the default.
    /// </summary>
    public string GetStringOptionOrDefault(DbOptions option, string defaultValue)
    {
      object dbOption = this.GetDbOption(option);
      if (dbOption is string)
        return (string) dbOption;
      if (dbOption is string[])
        return StringUtil.kJ(",", (string[]) dbOption, true);
      else
        return defaultValue;
    }

    /// <summary>
    /// Never returns null, because a non-array option yields the empty default array.
    /// </summary>
    public string[] GetStringArrayOption(DbOptions option)
    {
      return this.GetStringArrayOptionOrDefault(option, new string[0]);
    }

    public string[] GetStringArrayOptionOrDefault(DbOptions option, string[] defaultValue)
    {
      object dbOption = this.GetDbOption(option);
      if (dbOption is string[])
        return (string[]) dbOption;
      else
        return defaultValue;
    }

    public bool GetBoolOption(DbOptions option)
    {
      return this.GetBoolOptionOrDefault(option, false);
    }

    /// <summary>
    /// Only a boxed bool counts; a string such as "true" falls back to the default.
    /// </summary>
    public bool GetBoolOptionOrDefault(DbOptions option, bool defaultValue)
    {
      object dbOption = this.GetDbOption(option);
      if (dbOption is bool)
        return (bool) dbOption;
      else
        return defaultValue;
    }

    public int GetIntOptionOrDefault(DbOptions option, int defaultValue)
    {
      object dbOption = this.GetDbOption(option);
      if (dbOption is int)
        return (int) dbOption;
      else
        return defaultValue;
    }

    public object GetRawOption(DbOptions option)
    {
      return this.GetDbOption(option);
    }

    public object GetOptionOrDefault(DbOptions option, object defaultValue)
    {
      object dbOption = this.GetDbOption(option);
      if (dbOption == null)
        return defaultValue;
      else
        return dbOption;
    }

    /// <summary>
    /// Double-checked initialization: the set is built once under the lock from the comma-separated
    /// supported keywords and published only when complete. Lookups then need no lock and use the
    /// keyword exactly as passed.
    /// </summary>
    public bool IsBulkOperationEnabled(string keyword)
    {
      if (MongoDbConnection2.bulkFeatureFlags == null)
      {
        lock (MongoDbConnection2.bulkFlagsLock)
        {
          if (MongoDbConnection2.bulkFeatureFlags == null)
          {
            TypedHashtable<string, bool> flags = new TypedHashtable<string, bool>();
            string[] strArray = StringUtil.c(ProviderDefaults.GetSupportedKeywords(), true, ",", true);
            if (strArray != null)
            {
              foreach (string key in strArray)
                flags.Replace(key, true);
            }
            MongoDbConnection2.bulkFeatureFlags = flags;
          }
        }
      }
      return MongoDbConnection2.bulkFeatureFlags.ContainsKey((object) keyword);
    }

    /// <summary>
    /// A "General" BatchOperationMode always gives BatchOperationWrapper. Otherwise the statement
    /// kind must match a listed bulk name: an insert with ["BULK_INSERT","BULK_DELETE"] gets Cj,
    /// while an update with the same list gets SqlBatch.
    /// </summary>
    public IBatchOperationMgr CreateBatchOperationManager(SqlStatement stmt)
    {
      if (StringUtil.eq("General", this.GetStringOption(DbOptions.BatchOperationMode)))
        return (IBatchOperationMgr) new BatchOperationWrapper(this);
      string[] operations = this.GetBulkOperationNames(stmt);
      bool flag = false;
      if (operations != null && operations.Length > 0)
      {
        if (stmt is SqlInsertStatement)
        {
          if (StringUtil.ef((Array) operations, "BULK_INSERT"))
            flag = true;
        }
        else if (stmt is SqlUpdateStatement)
        {
          if (StringUtil.ef((Array) operations, "BULK_UPDATE"))
            flag = true;
        }
        else if (stmt is SqlDeleteStatement)
        {
          if (StringUtil.ef((Array) operations, "BULK_DELETE"))
            flag = true;
        }
        else if (stmt is SqlUpsertStatement && StringUtil.ef((Array) operations, "BULK_UPSERT"))
          flag = true;
      }
      if (flag)
        return (IBatchOperationMgr) new Cj(this);
      else
        return (IBatchOperationMgr) new SqlBatch((IDbSession) this);
    }

    /// <summary>
    /// With a capabilities extension, names are looked up per target table. A missing catalog or
    /// schema is filled from the connection property named by the CatalogProperty or SchemaProperty
    /// option. A null statement or table gives null. Without the extension, names come from the
    /// process-wide keyword flags.
    /// </summary>
    public string[] GetBulkOperationNames(SqlStatement stmt)
    {
      string[] operations = (string[]) null;
      NameListerBase capabilities = this.GetCapabilities();
      if (capabilities != null)
      {
        if (stmt != null && stmt.GetTable() != null)
        {
          SqlTable table = stmt.GetTable();
          string catalog = table.GetCatalog();
          if (StringUtil.IsEmpty(catalog))
          {
            string catalogProperty = this.GetStringOptionOrDefault(DbOptions.CatalogProperty, (string) null);
            if (!StringUtil.IsEmpty(catalogProperty))
              catalog = this.GetConnectionProperty(catalogProperty);
          }
          string schema = table.GetSchema();
          if (StringUtil.IsEmpty(schema))
          {
            string schemaProperty = this.GetStringOptionOrDefault(DbOptions.SchemaProperty, (string) null);
            if (!StringUtil.IsEmpty(schemaProperty))
              schema = this.GetConnectionProperty(schemaProperty);
          }
          operations = capabilities.yX(catalog, schema, table.GetName());
        }
      }
      else
      {
        ItemList<string> names = new ItemList<string>();
        if (this.IsBulkOperationEnabled("bulkinsert"))
          names.Add("BULK_INSERT");
        if (this.IsBulkOperationEnabled("bulkupdate"))
          names.Add("BULK_UPDATE");
        if (this.IsBulkOperationEnabled("bulkdelete"))
          names.Add("BULK_DELETE");
        if (this.IsBulkOperationEnabled("bulkupsert"))
          names.Add("BULK_UPSERT");
        operations = names.J();
      }
      return operations;
    }

    /// <summary>
    /// True when any requested bit is granted; for example, mask 0b0101 with request 0b0100 gives
    /// true, and with request 0b0010 gives false.
    /// </summary>
    public bool IsPermitted(uint permission)
    {
      return (this.permissions & permission) != 0U;
    }

    /// <summary>
    /// A null list checks nothing. Each comma-separated name is mapped to bits, with
    /// ProviderCapabilities.v as the default. The first name that is not permitted throws, and the
    /// error quotes msg, not that name.
    /// </summary>
    public void CheckProviderPermissions(string operations, string msg)
    {
      if (operations != null)
      {
        foreach (string value in StringUtil.tD(operations, ","))
        {
          uint permission = DataTypeMapper.u(value, ProviderCapabilities.v);
          if (!this.IsPermitted(permission))
            throw MessageFormatter.n("CheckConstraint", "The provider does not allow the \"{0}\" operation.", new object[1]
            {
              (object) msg
            });
        }
      }
    }

    /// <summary>
    /// The built-in list is overridden from SQLKeywords config only when query passthrough is
    /// enabled.
    /// </summary>
    internal string GetSqlKeywords()
    {
      string defaults = "ALTER, AND, ANY, ASC, AUTO_INCREMENT, AUTOINCREMENT, BETWEEN, BY, CACHE, CALL, CASE, CHECKCACHE, CREATE, COLLATE, COMMIT, CONSTRAINT, CROSS, CURRENT, CURRENT_DATE, CURRENT_TIMESTAMP, CURRENT_TIME, DEFAULT, DELETE, DESC, DISTINCT, DROP, EACH, ELSE, END, EXCEPT, EXISTS, FIRST, FOLLOWING, FROM, FALSE, GETDELETED, GROUP, HAVING, IF, INNER, INSERT, INTERSECT, IS, IN, INNER, INTERSECT, INTERVAL, INTO, JOIN, KILL, LAST, LIMIT, LIKE, LOADMEMORYQUERY, MERGE, METAQUERY, MINUS, NOT, NATURAL, NULL, NULLS, ON, OFFSET, OR, ORDER, OUTER, OUTPUT, OVER, PARTITION, PRECEDING, PRIMARY, RANGE, REPLICATE, RESET, ROWS, SELECT, SOME, THEN, TRUE, UNBOUNDED, UNION, UNIQUE, UPSERT, VALUES, WHEN, WHERE, WITH";
      if (this.IsPassthroughEnabled())
        defaults = ConfigAccess.R.GetConfigAsString(DbOptions.SQLKeywords, defaults);
      return defaults;
    }

    /// <summary>
    /// Active only with ShowAPICallColumn. The columns come from "sys_extensionColumns.rsd" and are
    /// cached once found. If the file is not found or has no rows, the field stays null and the
    /// lookup repeats on the next call.
    /// </summary>
    internal TableMetadata GetApiCallColumns()
    {
      if (this.GetBoolProperty("ShowAPICallColumn", false) && this.apiCallColumns == null)
      {
        QueryExecutor executor = new QueryExecutor((IDbSession) this, (Hashtable) null);
        ObjectLocation location = executor.ResolveObject("sys_extensionColumns.rsd");
        if (location != null)
        {
          ItemList<ResultRow> rows = executor.FetchObjectInfo(location);
          if (rows.MW() > 0)
            this.apiCallColumns = ColumnTypeInfo.i(rows, (IDbSession) this);
        }
      }
      return this.apiCallColumns;
    }

    /// <summary>
    /// X=false asks the backend once with the exact names rather than expanding a pattern table per
    /// table. includeHidden and deepBackendQuery control the 1001 and 1002 filters.
    /// </summary>
    internal TableMetadata ReadTableColumns(string catalog, string schema, string table, bool includeHidden, bool deepBackendQuery)
    {
      ColumnQueryOptions args = new ColumnQueryOptions();
      args.X = false;
      args.k = includeHidden;
      args.P = deepBackendQuery;
      try
      {
        return new TableMetadata(this.ReadColumnInfos(catalog, schema, table, args));
      }
      catch (Exception ex)
      {
        throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
    }

    /// <summary>
    /// B=false keeps the query to the given catalog and schema; SortProcedures config defaults to
    /// true.
    /// </summary>
    internal StoredProcedureCollection ReadProcedureList(string catalog, string schema, string procedure, bool deepBackendQuery)
    {
      ProcedureQueryOptions args = new ProcedureQueryOptions();
      args.B = false;
      args.I = deepBackendQuery;
      args.v = ConfigAccess.R.GetConfigAsBoolean(DbOptions.SortProcedures, true);
      try
      {
        return new StoredProcedureCollection(this.ReadProcedureInfos(catalog, schema, procedure, args));
      }
      catch (Exception ex)
      {
        throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
    }

    /// <summary>
    /// An empty value becomes null, the convention used when filling cache parameters, where null
    /// means the key is left out.
    /// </summary>
    protected internal string GetCacheCatalog()
    {
      string connectionProperty = this.GetConnectionProperty("cachecatalog");
      if (StringUtil.IsEmpty(connectionProperty))
        return (string) null;
      else
        return connectionProperty;
    }

    protected internal string GetCacheSchema()
    {
      string connectionProperty = this.GetConnectionProperty("cacheschema");
      if (StringUtil.IsEmpty(connectionProperty))
        return (string) null;
      else
        return connectionProperty;
    }

    /// <summary>
    /// Tears down helpers that hold session state before dropping the references. The property
    /// table is replaced, so callers must set properties again before reopening. The profile
    /// reference survives, so InitializeProfile keeps it on the next open.
    /// </summary>
    internal void ResetConnectionState()
    {
      ResultSetState state = this.GetStateTracker();
      state.Reset();
      this.locationStore.B();
      if (this.resourceTable != null)
        this.resourceTable.sM();
      if (this.metadataAccess != null && this.metadataAccess is CachingDataAccess)
        ((CachingDataAccess) this.metadataAccess).ClearEntry();
      if (this.cacheStore != null)
        this.cacheStore.n();
      if (this.profile != null)
        this.profile.DeleteTempPackage();
      Ze.S((IDbSession) this);
      this.connectionProperties = new TypedHashtable<string, object>();
      this.isOpen = false;
      this.dataAccess = (IDataAccess) null;
      this.metadataAccess = (IDataAccess) null;
      this.primaryFormatter = (ValueProvider) null;
      this.secondaryFormatter = (ValueProvider) null;
      this.cacheStore = (kr) null;
      this.permissions = uint.MaxValue;
      this.Metadata = (DataTypeMapper2) null;
      this.catalogName = (string) null;
      this.schemaName = (string) null;
    }

    /// <summary>
    /// An http location skips every check. If the location equals DefaultLocation and StringUtil.B
    /// rejects it, StringUtil.q is tried on the default, and a failure empties the location so the
    /// later check is skipped. The cleaned value is stored back as Location before the composite
    /// path is built.
    /// </summary>
    internal void ValidateLocation()
    {
      string location = this.GetLocationPath();
      string scheme = StringUtil.PB(location);
      if (StringUtil.eq("http", scheme))
        return;
      bool isDefault = false;
      string defaultLocation = StringUtil.HU(ProviderDefaults.GetProperty("DefaultLocation"));
      if (!StringUtil.IsEmpty(location) && location.Equals(defaultLocation))
        isDefault = true;
      if (isDefault && !StringUtil.B(location))
      {
        try
        {
          StringUtil.q(defaultLocation);
        }
        catch (Exception)
        {
          location = "";
        }
      }
      this.SetConnectionPropertyValue("Location", (object) location);
      string compositeLocation = this.GetCompositeLocation();
      // True only when multiple schemas are allowed and a schema subfolder actually changes the
      // path; the more specific error message then asks for that subfolder.
      bool usesSchemaFolder = this.GetBoolOption(DbOptions.AllowMultipleSchemas) && compositeLocation != location;
      if (!StringUtil.IsEmpty(location))
      {
        string path = StringUtil.cv(usesSchemaFolder ? compositeLocation : location);
        if (!StringUtil.B(path))
        {
          // For the default location the missing path goes to StringUtil.q instead of raising an
          // error; other missing paths throw a ConnectionException.
          if (isDefault)
            StringUtil.q(path);
          else if (usesSchemaFolder)
            throw MessageFormatter.n("ConnectionException", "The file or the folder provided in the connection string does not exist. This provider uses multiple schemas so you must ensure a subfolder exists for the specified schema. Location: {0}", new object[1]
            {
              (object) path
            });
          else
            throw MessageFormatter.n("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", new object[1]
            {
              (object) path
            });
        }
      }
    }

    /// <summary>
    /// The order matters. Nested settings are applied first so every later step sees their keys,
    /// and the location is validated before the runtime settings file is read. Permissions come
    /// before the logger because they may forbid the log file, and the logger comes before data
    /// access so creation errors are written. The transport connects before catalog and schema
    /// lookups, which may query the backend, and isOpen is set last so a failure leaves the session
    /// closed.
    /// </summary>
    private void OpenCore()
    {
      this.ApplyNestedSettings();
      this.connectionOptions.w(this.GetClientCulture());
      this.connectionOptions.n(this.GetCulture());
      this.ValidateLocation();
      this.LoadRuntimeSettings();
      this.LoadDynamicProperties();
      if (MongoDbConnection2.tokenStoreFactory != null)
        this.tokenStore = MongoDbConnection2.tokenStoreFactory.GetStore2(this.GetConnectionProperty("TokenStoreContext"));
      else
        this.tokenStore = this.CreateTokenStore();
      this.locationStore.k();
      this.InitializePermissions();
      this.InitializeValueModes();
      this.InitializeLogger();
      this.EnsureDataAccess();
      // TransportConnectOnOpen defaults to true; when it is false, connecting is left to the
      // backend's own first use.
      if (this.GetBoolProperty("TransportConnectOnOpen", true))
        this.ConnectTransport();
      this.InitializeCatalogAndSchema();
      this.ConfigureCustomFunctions();
      this.InitializeProfile();
      this.isOpen = true;
    }

    /// <summary>
    /// The key is lower-cased with whitespace removed, so "Max Rows" becomes "maxrows". A key equal
    /// to the CatalogProperty or SchemaProperty option is also stored as "catalog" or "schema". A
    /// null value stores nothing, but non-underscore keys still reset Settings.
    /// </summary>
    public void SetConnectionPropertyValue(string name, object value)
    {
      string lower = StringUtil.cj(name);
      string key = this.whitespacePattern.Replace(lower, string.Empty);
      if (value != null)
      {
        string catalogProperty = this.GetStringOption(DbOptions.CatalogProperty);
        string schemaProperty = this.GetStringOption(DbOptions.SchemaProperty);
        if (!StringUtil.IsEmpty(catalogProperty) && StringUtil.eq(key, catalogProperty))
          this.connectionProperties.Replace("catalog", value);
        else if (!StringUtil.IsEmpty(schemaProperty) && StringUtil.eq(key, schemaProperty))
          this.connectionProperties.Replace("schema", value);
        // The four identity names are compared before normalization. A non-empty value is stored
        // under both the canonical "user" or "password" key and the name as given, while an empty
        // string is ignored.
        if (name.Equals("uid") || name.Equals("user"))
        {
          if (!"".Equals(value))
          {
            this.connectionProperties.Replace("user", value);
            this.connectionProperties.Replace(name, value);
          }
        }
        else if (name.Equals("pwd") || name.Equals("password"))
        {
          if (!"".Equals(value))
          {
            this.connectionProperties.Replace("password", value);
            this.connectionProperties.Replace(name, value);
          }
        }
        else
          this.connectionProperties.Replace(key, value);
      }
      // Internal underscore keys do not invalidate the settings snapshot; any other key forces the
      // next Load to reread every setting.
      if (key.StartsWith("_"))
        return;
      this.Settings.Reset();
    }

    /// <summary>
    /// Checks the provider's certificate property list; ConnectionStringBuilder masks these when
    /// flag 16 is set.
    /// </summary>
    public virtual bool IsSecretProperty(string name)
    {
      foreach (string strB in ProviderDefaults.GetCertificateProperties())
      {
        if (StringUtil.eq(name, strB))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Checks the provider's sensitive property list; ConnectionStringBuilder masks these when flag
    /// 32 is set.
    /// </summary>
    public virtual bool IsCredentialProperty(string name)
    {
      foreach (string strB in ProviderDefaults.GetSensitiveProperties())
      {
        if (StringUtil.eq(name, strB))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Four built-in names plus any listed in the CacheKeyProperties option; flag 512 in
    /// ConnectionStringBuilder skips them.
    /// </summary>
    public virtual bool IsCacheKeyProperty(string name)
    {
      if (StringUtil.eq("Logfile", name) || StringUtil.eq("Verbosity", name) || (StringUtil.eq("schemacacheduration", name) || StringUtil.eq("Other", name)))
        return true;
      string[] extendedKeys;
      if ((extendedKeys = this.GetStringArrayOption(DbOptions.CacheKeyProperties)) != null)
      {
        foreach (string strB in extendedKeys)
        {
          if (StringUtil.eq(name, strB))
            return true;
        }
      }
      return false;
    }

    public virtual bool IsSystemProperty(string name)
    {
      if (StringUtil.eq("rtk", name) || StringUtil.eq("oemkey", name))
        return true;
      else
        return false;
    }

    /// <summary>
    /// Null and empty names are not internal; any name starting with "_" is.
    /// </summary>
    public bool IsInternalProperty(string name)
    {
      if (name == null || name.Length < 1 || name[0] != '_')
        return false;
      else
        return true;
    }

    /// <summary>
    /// Requires a non-empty OEMKey and a CDataApp value equal to one of four fixed application
    /// names.
    /// </summary>
    public bool IsEmbeddedApp()
    {
      if (StringUtil.IsEmpty(this.GetConnectionProperty("OEMKey")))
        return false;
      string connectionProperty = this.GetConnectionProperty("CDataApp");
      if (StringUtil.eq("CloudHub", connectionProperty) || StringUtil.eq("DataSync", connectionProperty) || (StringUtil.eq("ArcESB", connectionProperty) || StringUtil.eq("APIServer", connectionProperty)))
        return true;
      else
        return false;
    }

    /// <summary>
    /// Returns 0 for a type listed as a table type and 1 for anything else, so an unknown type such
    /// as "SYSTEM TABLE" is treated like a view.
    /// </summary>
    public int GetTableTypeIndex(string tableType)
    {
      ITableTypeExtension extension = this.GetTableTypeExtension();
      string[] tableTypes = extension.GetTableTypes();
      for (int index = 0; index < tableTypes.Length; ++index)
      {
        if (StringUtil.eq(tableTypes[index], tableType))
          return 0;
      }
      return 1;
    }

    /// <summary>
    /// For providers with a single catalog or schema and no property set, the first name returned
    /// by the metadata chain is stored as the property. The names are then cached with
    /// resolved=true, so no defaults are substituted after open.
    /// </summary>
    private void InitializeCatalogAndSchema()
    {
      if (this.GetConnectionProperty("catalog") == null && !this.GetBoolOptionOrDefault(DbOptions.SupportsMultipleCatalogs, false))
      {
        CatalogInfo[] catalogInfoArray = this.ReadCatalogs();
        if (catalogInfoArray != null && catalogInfoArray.Length > 0)
          this.SetConnectionPropertyValue("catalog", (object) catalogInfoArray[0].GetCatalogName());
      }
      if (this.GetConnectionProperty("schema") == null && !this.GetBoolOptionOrDefault(DbOptions.SupportsMultipleSchemas, false))
      {
        SchemaInfo[] schemaInfoArray = this.ReadSchemas(this.GetCatalogName());
        if (schemaInfoArray != null && schemaInfoArray.Length > 0)
          this.SetConnectionPropertyValue("schema", (object) schemaInfoArray[0].GetSchemaName());
      }
      this.catalogName = this.ResolveCatalogName(true);
      this.schemaName = this.ResolveSchemaName(true);
    }

    private void InitializeLogger()
    {
      try
      {
        this.logger = (ILogger) null;
        string logFile = this.GetLogFile();
        string logModules = this.GetLogModules();
        int verbosity = this.GetVerbosity();
        if (StringUtil.IsEmpty(logFile) && this.logSink != null)
          logFile = "SINKEVENT://" + this.GetSinkName();
        if (logFile != null && logFile.Length > 0)
        {
          if (this.logSink != null)
          {
            this.SetConnectionPropertyValue("logfile", (object) logFile);
            // With a sink attached, the stored Verbosity is raised to at least 3: 1 becomes 3, and
            // 5 stays 5. The verbosity local read above is still the one passed to LogManager and
            // TraceLogger.
            int sinkVerbosity = StringUtil.eD(this.GetConnectionProperty("Verbosity"), 3);
            if (sinkVerbosity < 3)
              sinkVerbosity = 3;
            this.SetConnectionPropertyValue("verbosity", (object) StringUtil.ck(sinkVerbosity));
          }
          LogManager logManager = LogManager.k(logFile, verbosity, this.GetMaxLogFileSize(), this.GetMaxLogFileCount());
          if (this.logSink != null)
            logManager.S(this.logSink);
          logManager.B(logModules);
          string logPrefix = this.GetConnectionProperty("LogPrefix");
          if (!StringUtil.IsEmpty(logPrefix))
            logManager.g(logPrefix);
          string target = logManager.c();
          this.logger = (ILogger) new TraceLogger(target, verbosity);
        }
        if (logFile.Equals(this.GetConnectionProperty("Logfile")))
          return;
        this.SetConnectionPropertyValue("Logfile", (object) logFile);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Relative log file paths are resolved against this: the location when set, otherwise the
    /// process's current directory.
    /// </summary>
    private string GetWorkingDirectory()
    {
      string location = this.GetLocationPath();
      if (!StringUtil.IsEmpty(location))
        return location;
      else
        return Directory.GetCurrentDirectory();
    }

    /// <summary>
    /// An empty ClientCulture means "Current", which ValueProvider.Is resolves.
    /// </summary>
    private CultureInfo GetClientCulture()
    {
      string connectionProperty = this.GetConnectionProperty("ClientCulture");
      if (StringUtil.IsEmpty(connectionProperty))
        connectionProperty = "Current";
      return ValueProvider.Is(connectionProperty);
    }

    /// <summary>
    /// An empty culture property falls back to the CultureName option before ValueProvider.Ix
    /// resolves it.
    /// </summary>
    private CultureInfo GetCulture()
    {
      string connectionProperty = this.GetConnectionProperty("culture");
      if (StringUtil.IsEmpty(connectionProperty))
        connectionProperty = this.GetStringOption(DbOptions.CultureName);
      return ValueProvider.Ix(connectionProperty);
    }

    private string GetMaxLogFileSize()
    {
      return this.GetConnectionProperty("maxlogfilesize");
    }

    /// <summary>
    /// Defaults to -1 when the property is missing or fails to parse.
    /// </summary>
    private int GetMaxLogFileCount()
    {
      return this.GetIntProperty("maxlogfilecount", -1);
    }

    /// <summary>
    /// Loads extra properties from the file named by runtimesettings. The file must exist, or a
    /// ConnectionException is thrown. Leading and trailing whitespace is trimmed and each line
    /// becomes a ";"-separated pair, so "A=1\r\nB=2\n" is parsed as "A=1;B=2". Every pair goes
    /// through SetConnectionPropertyValue.
    /// </summary>
    private void LoadRuntimeSettings()
    {
      string path = (string) this.connectionProperties.Get("runtimesettings");
      if (path == null || path.Length <= 0)
        return;
      FileSession file = new FileSession(path);
      if (!file.m())
        throw MessageFormatter.n("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[1]
        {
          (object) path
        });
      string content = StringUtil.a(path);
      int start;
      for (start = 0; start < content.Length && char.IsWhiteSpace(content[start]); ++start)
      {
      }
      int end;
      for (end = content.Length - 1; end > start && char.IsWhiteSpace(content[end]); --end)
      {
      }
      string input = NameEquality.p(content, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
      ParameterMap settings = DataTypeMapper.c(input);
      IHolder keys = settings.x();
      while (keys.lj())
      {
        string lookupKey = (string) keys.lQ();
        this.SetConnectionPropertyValue(lookupKey, (object) (string) settings.k(lookupKey));
      }
    }

    /// <summary>
    /// Runs only with HasDynamicProperty. Each connection-info row whose name is not already set
    /// adds that name, lower-cased with whitespace removed, set to its default or "" when the
    /// default is missing. These writes bypass SetConnectionPropertyValue, so Settings is reset
    /// explicitly afterwards.
    /// </summary>
    private void LoadDynamicProperties()
    {
      if (!this.GetBoolOptionOrDefault(DbOptions.HasDynamicProperty, false))
        return;
      ItemList<ResultRow> rows = this.ReadConnectionInfo();
      ItemEnumerator<ResultRow> enumerator = rows.c();
      try
      {
        while (enumerator.MoveNext())
        {
          ResultRow current = enumerator.Current;
          string input = current.lC("info:name");
          if (input != null)
          {
            string name = StringUtil.kP(input.ToLower(), "\\s+", "");
            if (!this.connectionProperties.ContainsKey((object) name))
            {
              string defaultValue = current.lC("info:default");
              this.connectionProperties.Replace(name, defaultValue == null ? (object) "" : (object) defaultValue);
            }
          }
        }
      }
      finally
      {
        if (enumerator != null)
          ((IDisposable) enumerator).Dispose();
      }
      this.Settings.Reset();
    }

    /// <summary>
    /// A ResolverException while reading "sys_connect.rsd" yields an empty list, and rows whose
    /// info:type is SUMMARY are left out.
    /// </summary>
    internal ItemList<ResultRow> ReadConnectionInfo()
    {
      ItemList<ResultRow> allRows;
      try
      {
        allRows = new SchemaColumnReader((IDbSession) this, (Hashtable) null).O("sys_connect.rsd", true);
      }
      catch (ResolverException)
      {
        allRows = (ItemList<ResultRow>) null;
      }
      ItemList<ResultRow> rows = new ItemList<ResultRow>();
      if (allRows != null)
      {
        ItemEnumerator<ResultRow> enumerator = allRows.c();
        try
        {
          while (enumerator.MoveNext())
          {
            ResultRow current = enumerator.Current;
            if (!StringUtil.eq("SUMMARY", current.lC("info:type")))
              rows.Add(current);
          }
        }
        finally
        {
          if (enumerator != null)
            ((IDisposable) enumerator).Dispose();
        }
      }
      return rows;
    }

    /// <summary>
    /// Creates data access here if it is still missing, and unlike EnsureDataAccess lets a creation
    /// error propagate. Success is logged at verbosity 4 with the elapsed milliseconds. Failure is
    /// logged at verbosity 0 and rethrown, with a non-ResolverException wrapped under an empty
    /// code.
    /// </summary>
    private void ConnectTransport()
    {
      TextBuffer message = new TextBuffer();
      message.lz("Executed connect: ");
      long start = Clock.H();
      try
      {
        if (this.dataAccess == null)
          this.dataAccess = this.CreateDefaultDataAccess();
        this.dataAccess.Connect();
      }
      catch (Exception ex)
      {
        message.lz(" Error: " + StringUtil.Pd(ex));
        this.WriteLog(message.ToString(), 0, "INFO", "Connec");
        this.WriteLogException(ex, 0);
        if (ex is ResolverException)
          throw;
        else
          throw new ResolverException("", ExceptionFormatter.k(ex), ex);
      }
      long end = Clock.H();
      message.lz("Success: (" + (object) (end - start) + " ms)");
      this.WriteLog(message.ToString(), 4, "INFO", "Connec");
    }

    /// <summary>
    /// Errors are logged at verbosity 0 and swallowed, so Close goes on to reset state even when
    /// the backend cannot disconnect.
    /// </summary>
    private void DisconnectTransport()
    {
      TextBuffer message = new TextBuffer();
      message.lz("Executed sys_disconnect: ");
      long start = Clock.H();
      try
      {
        this.GetDataAccess().Disconnect();
      }
      catch (Exception ex)
      {
        message.lz(" Error: " + StringUtil.Pd(ex));
        this.WriteLog(message.ToString(), 0, "INFO", "Connec");
        this.WriteLogException(ex, 0);
        return;
      }
      long end = Clock.H();
      message.lz("Success: (" + (object) (end - start) + " ms)");
      this.WriteLog(message.ToString(), 4, "INFO", "Connec");
    }

    /// <summary>
    /// allowcustomfunctions defaults to false, so fallback resolution is off unless it is set.
    /// </summary>
    private void ConfigureCustomFunctions()
    {
      this.functionResolver.SetFallbackEnabled(this.GetBoolProperty("allowcustomfunctions", false));
    }

    /// <summary>
    /// Swallows creation errors; ConnectTransport then tries again and reports the failure if it
    /// repeats.
    /// </summary>
    private void EnsureDataAccess()
    {
      if (this.dataAccess != null)
        return;
      try
      {
        this.dataAccess = this.CreateDefaultDataAccess();
      }
      catch (Exception ex)
      {
        this.WriteLog(StringUtil.Pd(ex), 1, "INFO", "Connec");
      }
    }

    /// <summary>
    /// Precedence is a type from connectionOptions.J(), then a Dialect object from the Dialect
    /// option, then the string "MySQL" for MySQLDialect, and finally the parser's default
    /// processor, so dialect is never left null.
    /// </summary>
    private void InitializeDialect()
    {
      if (this.dialect == null)
      {
        try
        {
          Type dialectType = this.GetConnectionOptions().J();
          if (dialectType != (Type) null)
            this.dialect = (Dialect) Activator.CreateInstance(dialectType);
        }
        catch (Exception ex)
        {
          this.WriteLog(StringUtil.Pd(ex), 1, "INFO", "Connec");
        }
      }
      if (this.dialect == null)
      {
        object option = this.GetRawOption(DbOptions.Dialect);
        if (option is Dialect)
          this.dialect = (Dialect) option;
        else if (option is string && StringUtil.eq("MySQL", (string) option))
          this.dialect = (Dialect) new MySQLDialect();
      }
      if (this.dialect != null)
        return;
      this.dialect = SqlParser.GetDialectProcessor();
    }

    /// <summary>
    /// Each of the five extension slots is filled in its own try block, so one failing type leaves
    /// only that slot null. Errors are only logged, and at construction time no logger exists yet.
    /// </summary>
    private void InitializeExtensions()
    {
      this.extensions = new MongoDbConnection2.ExtensionSet();
      try
      {
        Type type = (Type) this.GetRawOption(DbOptions.DataTypeExtensionClass);
        this.extensions.DataTypeExtension = type == (Type) null ? (IDataTypeExtension) null : (IDataTypeExtension) Activator.CreateInstance(type);
      }
      catch (Exception ex)
      {
        this.WriteLog(StringUtil.Pd(ex), 1, "INFO", "Connec");
      }
      try
      {
        Type type = (Type) this.GetRawOption(DbOptions.ProviderOptionsExtensionClass);
        IProviderOptionsExtension providerOptionsExtension = type == (Type) null ? (IProviderOptionsExtension) null : (IProviderOptionsExtension) Activator.CreateInstance(type);
        if (providerOptionsExtension != null)
        {
          // The options extension is bound and initialized before it is stored, so option lookups
          // during Initialize still go to ConfigAccess.
          this.AttachConnection((object) providerOptionsExtension);
          providerOptionsExtension.Initialize();
        }
        this.extensions.ProviderOptions = providerOptionsExtension;
      }
      catch (Exception ex)
      {
        this.WriteLog(StringUtil.Pd(ex), 1, "INFO", "Connec");
      }
      try
      {
        Type type = (Type) this.GetRawOption(DbOptions.FunctionResolverExtension);
        IFunctionResolver resolver = type == (Type) null ? (IFunctionResolver) null : (IFunctionResolver) Activator.CreateInstance(type);
        this.AttachConnection((object) resolver);
        this.extensions.FunctionResolverExtension = resolver;
      }
      catch (Exception ex)
      {
        this.WriteLog(StringUtil.Pd(ex), 1, "INFO", "Connec");
      }
      try
      {
        object option = this.GetRawOption(DbOptions.ExternalBulkInfoColumns);
        // The bulk-info and capabilities slots are filled only when their option holds a Type; any
        // other value leaves the slot null.
        if (option is Type)
        {
          Type type = (Type) option;
          am bulkInfo = type == (Type) null ? (am) null : (am) Activator.CreateInstance(type);
          this.AttachConnection((object) bulkInfo);
          this.extensions.ExternalBulkInfo = bulkInfo;
        }
      }
      catch (Exception ex)
      {
        this.WriteLog(StringUtil.Pd(ex), 1, "INFO", "Connec");
      }
      try
      {
        object option = this.GetRawOption(DbOptions.CustomizedCapabilities);
        if (option is Type)
        {
          Type type = (Type) option;
          NameListerBase capabilities = type == (Type) null ? (NameListerBase) null : (NameListerBase) Activator.CreateInstance(type);
          this.AttachConnection((object) capabilities);
          this.extensions.Capabilities = capabilities;
        }
      }
      catch (Exception ex)
      {
        this.WriteLog(StringUtil.Pd(ex), 1, "INFO", "Connec");
      }
    }

    private void InitializeValueModes()
    {
      if (this.connectionProperties.ContainsKey((object) "emptyvaluemode"))
        this.emptyValueMode = oo.F((string) this.connectionProperties.Get("emptyvaluemode"));
      if (!this.connectionProperties.ContainsKey((object) "nullvaluemode"))
        return;
      this.nullValueMode = oo.x((string) this.connectionProperties.Get("nullvaluemode"));
    }

    /// <summary>
    /// A profile path that StringUtil.R matches against ".APIP" is used first, then the location.
    /// Once set, the profile is kept across reopen, since ResetConnectionState only deletes its
    /// temporary package.
    /// </summary>
    private void InitializeProfile()
    {
      if (this.profile != null)
        return;
      string profilePath = this.GetConnectionProperty("profile");
      if (StringUtil.R(profilePath, ".APIP", true))
      {
        this.profile = new JarProfile(profilePath);
      }
      else
      {
        string location = this.GetLocationPath();
        if (StringUtil.R(location, ".APIP", true))
          this.profile = new JarProfile(location);
      }
    }

    /// <summary>
    /// Starts from the ProviderCapabilities.v bits and applies comma-separated names in order. A
    /// name adds its bits, a "-" prefix clears them, and names that map to 0 change nothing, so
    /// "a,-b" grants a and then removes b. If the resulting mask lacks the ProviderCapabilities.b
    /// bit while a log file is set and LogManager.v does not return 2, opening fails.
    /// </summary>
    private void InitializePermissions()
    {
      string connectionProperty = this.GetConnectionProperty("ProviderPermissions");
      uint granted = ProviderCapabilities.v;
      if (!StringUtil.IsEmpty(connectionProperty))
      {
        LicenseTokenReader reader = new LicenseTokenReader(connectionProperty);
        reader.m(',');
        reader.B(true);
        LicenseToken token;
        while ((token = reader.B()) != null)
        {
          string name = StringUtil.cj(token.n);
          bool grant = true;
          if (name.IndexOf('-') == 0)
          {
            grant = false;
            name = NameEquality.u(name, 1);
          }
          uint permission = DataTypeMapper.u(name, 0U);
          if (grant)
            granted |= permission;
          else
            granted &= ~permission;
        }
      }
      this.permissions = granted;
      string logFile = this.GetLogFile();
      if ((this.permissions & ProviderCapabilities.b) == 0U && !StringUtil.IsEmpty(logFile) && LogManager.v(logFile) != 2)
        throw MessageFormatter.n("CDataConnection", "The provider does not allow the \"{0}\" operation.", new object[1]
        {
          (object) "Write to logfile"
        });
    }

    /// <summary>
    /// The property name comes from the CatalogProperty option, or "catalog" when it is empty. Only
    /// an unresolved lookup substitutes the DefaultCatalog option or a built-in name, and the
    /// result is never null because an empty value becomes "".
    /// </summary>
    private string ResolveCatalogName(bool resolved)
    {
      string catalogProperty = this.GetStringOption(DbOptions.CatalogProperty);
      string catalog;
      if (StringUtil.IsEmpty(catalogProperty))
        catalog = this.GetConnectionProperty("catalog");
      else
        catalog = this.GetConnectionProperty(catalogProperty);
      if (!resolved && catalog == null)
      {
        string defaultCatalog = this.GetStringOption(DbOptions.DefaultCatalog);
        catalog = StringUtil.IsEmpty(defaultCatalog) ? "CData" : defaultCatalog;
      }
      if (StringUtil.IsEmpty(catalog))
        catalog = "";
      if (this.IsUpperCaseIdentifiers())
        catalog = catalog.ToUpper();
      return catalog;
    }

    /// <summary>
    /// The profile schema has priority. The "MongoDB" default applies only before open. With
    /// resolved=true and no schema, null is returned.
    /// </summary>
    private string ResolveSchemaName(bool resolved)
    {
      string schema = this.GetProfileSchema();
      if (schema == null || schema.Length == 0)
      {
        string schemaProperty = ConfigAccess.R.GetConfigAsString(DbOptions.SchemaProperty);
        if (StringUtil.IsEmpty(schemaProperty))
          schema = this.GetConnectionProperty("schema");
        else
          schema = this.GetConnectionProperty(schemaProperty);
      }
      if (!resolved && schema == null)
        schema = "MongoDB";
      if (this.IsUpperCaseIdentifiers() && schema != null)
        schema = schema.ToUpper();
      return schema;
    }

    /// <summary>
    /// Combines the columns of every collected table for an unqualified wildcard. A name and alias
    /// pair that appears in two tables throws instead of silently shadowing one of them.
    /// </summary>
    private TableMetadata MergeAllTableColumns(TypedHashtable<string, TableMetadata> tables)
    {
      TableMetadata merged = new TableMetadata();
      IHolder keys = tables.GetKeyCollection();
      while (keys.lj())
      {
        TableMetadata table = tables.Get(keys.lQ().ToString());
        for (int index = 0; index < table.R(); ++index)
        {
          EvdeFen.Sql.ColumnInfo columnInfo = table.x(index);
          if (!merged.x(columnInfo.GetColumnName(), columnInfo.GetColumnAlias()))
            merged.q(columnInfo);
          else
            throw new ExceptionFormatter(MessageFormatter.v("The column name [{0}] already exists.", new object[1]
            {
              (object) columnInfo.GetColumnName()
            }));
        }
      }
      return merged;
    }

    /// <summary>
    /// Builds the output column list of a subquery or CTE. A wildcard replaces what has been
    /// collected so far with one table's columns, or with all tables merged when the table is
    /// unknown. Named columns are copied from the matching table when present, and missing columns
    /// are skipped.
    /// </summary>
    private TableMetadata ResolveQueryColumns(SqlStatement stmt, TypedHashtable<string, TableMetadata> tables)
    {
      TableMetadata result = new TableMetadata();
      foreach (SqlColumn sqlColumn in stmt.GetColumns())
      {
        if (sqlColumn is SqlWildcardColumn)
        {
          SqlTable table = sqlColumn.GetTable();
          if (table == null)
          {
            string tableName = stmt.GetTableName();
            if (!tables.ContainsKey((object) tableName.ToLower()))
              result = this.MergeAllTableColumns(tables);
            else
              result = tables.Get(tableName.ToLower());
          }
          else
          {
            if (tables.ContainsKey((object) table.GetName().ToLower()))
              result = tables.Get(table.GetName().ToLower());
          }
        }
        else
        {
          SqlTable table = sqlColumn.GetTable();
          if (table == null)
          {
            SqlTable sqlTable = stmt.GetTable();
            if (sqlTable != null && tables.ContainsKey((object) sqlTable.GetName().ToLower()))
            {
              TableMetadata columns = tables.Get(sqlTable.GetName().ToLower());
              if (columns.x(sqlColumn.GetColumnName(), sqlColumn.GetAlias()))
                result.q(columns.u(sqlColumn.GetColumnName(), sqlColumn.GetAlias()));
            }
          }
          else
          {
            string resolvedTableName = stmt.GetResolvedTableName(table.GetName());
            if (tables.ContainsKey((object) resolvedTableName.ToLower()))
            {
              TableMetadata columns = tables.Get(resolvedTableName.ToLower());
              if (columns.x(stmt.GetResolvedColumn(table.GetName(), sqlColumn.GetColumnName()).GetColumnName(), sqlColumn.GetAlias()))
                result.q(columns.u(stmt.GetResolvedColumn(table.GetName(), sqlColumn.GetColumnName()).GetColumnName(), sqlColumn.GetAlias()));
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Fills tables with column metadata for everything a statement reads. Both sides of a union
    /// are visited, then each CTE, whose resolved output is stored under its name so later
    /// references find it. The statement counts as joined when it has more than one select table or
    /// any join.
    /// </summary>
    private void CollectStatementColumns(SqlStatement stmt, TypedHashtable<string, TableMetadata> tables)
    {
      if (stmt is SqlSelectUnionStatement)
      {
        SqlSelectUnionStatement selectUnionStatement = (SqlSelectUnionStatement) stmt;
        this.CollectStatementColumns(selectUnionStatement.GetLeft(), tables);
        this.CollectStatementColumns(selectUnionStatement.GetRight(), tables);
      }
      if (stmt.GetWithClause() != null)
      {
        foreach (SqlTable sqlTable in stmt.GetWithClause())
        {
          if (sqlTable.GetQuery() != null)
          {
            this.CollectStatementColumns(sqlTable.GetQuery(), tables);
            tables.Replace(sqlTable.GetValidName().ToLower(), this.ResolveQueryColumns(sqlTable.GetQuery(), tables));
          }
        }
      }
      bool hasJoins = false;
      SqlCollection<SqlJoin> joins = (SqlCollection<SqlJoin>) null;
      SqlCollection<SqlTable> selectTables = (SqlCollection<SqlTable>) null;
      if (stmt is SqlQueryStatement)
      {
        joins = ((SqlQueryStatement) stmt).GetJoins();
        if (stmt is SqlSelectStatement)
          selectTables = ((SqlSelectStatement) stmt).GetTables();
      }
      if (selectTables != null && selectTables.Size() > 1 || joins != null && joins.Size() > 0)
        hasJoins = true;
      if (joins != null)
      {
        foreach (SqlJoin sqlJoin in joins)
        {
          if (sqlJoin.GetTable() != null)
            this.CollectTableColumns(sqlJoin.GetTable(), tables, hasJoins);
        }
      }
      if (selectTables != null)
      {
        foreach (SqlTable table in selectTables)
          this.CollectTableColumns(table, tables, hasJoins);
      }
      if (stmt.GetTable() == null)
        return;
      this.CollectTableColumns(stmt.GetTable(), tables, hasJoins);
    }

    /// <summary>
    /// A subquery table is registered under its alias after its inner statement is collected.
    /// Table-valued functions and unnamed tables are skipped. Each lower-cased name is loaded from
    /// metadata once. Pseudo columns are applied, and joined tables get plain columns.
    /// </summary>
    private void CollectTableColumns(SqlTable table, TypedHashtable<string, TableMetadata> tables, bool hasJoins)
    {
      if (table.GetQuery() != null)
      {
        this.CollectStatementColumns(table.GetQuery(), tables);
        tables.Replace(table.GetValidName().ToLower(), this.ResolveQueryColumns(table.GetQuery(), tables));
      }
      SqlTable joinedTable;
      if (table.GetNestedJoin() != null)
      {
        SqlTable nestedJoin = table.GetNestedJoin();
        if (nestedJoin != null)
          this.CollectTableColumns(nestedJoin, tables, hasJoins);
      }
      else
      {
        if (table.GetJoin() != null && (joinedTable = table.GetJoin().GetTable()) != null)
          this.CollectTableColumns(joinedTable, tables, hasJoins);
        if (table.GetTableValueFunction() == null && !StringUtil.IsEmpty(table.GetName()))
        {
          string validName;
          if (!tables.ContainsKey((object) (validName = table.GetValidName().ToLower())))
          {
            string pseudoColumns = this.GetConnectionProperty("PseudoColumns");
            ColumnQueryOptions args = new ColumnQueryOptions();
            args.X = true;
            args.k = false;
            args.P = true;
            if (this.GetBoolProperty("ShowAPICallColumn", false))
              args.v = true;
            // X=true expands a pattern table, k=false hides hidden columns and P=true skips the
            // 1002 filter. v adds API-call columns only when ShowAPICallColumn is true.
            TableMetadata columns = new TableMetadata(this.ReadColumnInfos(table.GetCatalog(), table.GetSchema(), table.GetName(), args)).B(table.GetName(), false, pseudoColumns);
            if (hasJoins)
              columns = MongoDbConnection2.ToPlainColumns(columns);
            tables.Replace(validName, columns);
          }
        }
      }
    }

    /// <summary>
    /// Null and non-ISupportConnection objects are ignored, so optional extensions can be passed
    /// without checks.
    /// </summary>
    private void AttachConnection(object extension)
    {
      if (!(extension is ISupportConnection))
        return;
      ((ISupportConnection) extension).SetConnection((IDbSession) this);
    }

    internal TableInfo[] ReadTablesInternal(string catalog, string schema, string table, TableLookupOptions options)
    {
      ITableTypeExtension extension = this.GetTableTypeExtension();
      return this.ReadTableInfosCore(catalog, schema, table, extension.GetTableTypes(), options);
    }

    /// <summary>
    /// Splits the requested types into two groups according to the QueryFullMetadata option. Full
    /// types are fetched unfiltered and narrowed by every non-empty pattern. Filtered types get
    /// exact arguments only for Kind 1 patterns, and the table name is sent exactly only if
    /// SupportsMetadataTableExactFilter is set. For example, table "Orders" with that config off
    /// sends null and filters by pattern afterwards.
    /// </summary>
    internal TableInfo[] ReadTableInfosCore(string catalog, string schema, string table, string[] tableTypes, TableLookupOptions options)
    {
      IDataAccess access = this.GetMetadataAccess();
      LikePattern2 catalogPattern = LikePattern2.Parse(catalog, "CatalogName");
      LikePattern2 schemaPattern = LikePattern2.Parse(schema, "SchemaName");
      LikePattern2 tablePattern = LikePattern2.Parse(table, "TableName");
      // An unset option casts to null, which IndexOfIgnoreCase treats as not found, so both full
      // flags are then false.
      string[] fullMetadata = (string[]) this.GetDbOption(DbOptions.QueryFullMetadata);
      bool fullTables = MongoDbConnection2.IndexOfIgnoreCase(fullMetadata, "Tables") > -1;
      bool fullViews = MongoDbConnection2.IndexOfIgnoreCase(fullMetadata, "Views") > -1;
      ItemList<string> fullTypes = new ItemList<string>();
      ItemList<string> filteredTypes = new ItemList<string>();
      // Null types means every table and view type from the extension.
      if (tableTypes == null)
      {
        ITableTypeExtension extension = this.GetTableTypeExtension();
        if (fullTables)
          StringUtil.tR(fullTypes, extension.GetTableTypes());
        else
          StringUtil.tR(filteredTypes, extension.GetTableTypes());
        if (fullViews)
          StringUtil.tR(fullTypes, extension.GetViewTypes());
        else
          StringUtil.tR(filteredTypes, extension.GetViewTypes());
      }
      else
      {
        for (int index = 0; index < tableTypes.Length; ++index)
        {
          string tableType = tableTypes[index];
          int typeIndex = this.GetTableTypeIndex(tableType);
          if (typeIndex == 0)
          {
            if (fullTables)
              fullTypes.Add(tableType);
            else
              filteredTypes.Add(tableType);
          }
          else if (typeIndex == 1)
          {
            if (fullViews)
              fullTypes.Add(tableType);
            else
              filteredTypes.Add(tableType);
          }
        }
      }
      TableRegistry tables = new TableRegistry();
      ItemList<LikePattern2> filters = new ItemList<LikePattern2>();
      if (fullTypes.MW() > 0)
      {
        tables.B(access.GetTables((string) null, (string) null, (string) null, fullTypes.J()));
        if (catalogPattern.Kind != 0)
          filters.Add(catalogPattern);
        if (schemaPattern.Kind != 0)
          filters.Add(schemaPattern);
        if (tablePattern.Kind != 0)
          filters.Add(tablePattern);
        if (filters.MW() > 0)
          tables.k(filters);
      }
      if (filteredTypes.MW() > 0)
      {
        filters.Clear();
        string exactCatalog = catalogPattern.Kind != 1 ? (string) null : catalog;
        string exactSchema = schemaPattern.Kind != 1 ? (string) null : schema;
        string exactTable = (string) null;
        if (ConfigAccess.R.GetConfigAsBoolean(DbOptions.SupportsMetadataTableExactFilter, false))
          exactTable = tablePattern.Kind != 1 ? (string) null : table;
        string[] types = filteredTypes.J();
        // options.n repeats the backend call once for each catalog and schema pair from
        // ResolveSchemaScope instead of passing the exact values once.
        if (options.n)
        {
          ItemList<SchemaInfo> schemas = this.ResolveSchemaScope(exactCatalog, exactSchema);
          foreach (SchemaInfo schemaInfo in schemas)
            tables.B(access.GetTables(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), exactTable, types));
        }
        else
          tables.B(access.GetTables(exactCatalog, exactSchema, exactTable, types));
        if (MongoDbConnection2.IsPatternFilter(catalogPattern))
          filters.Add(catalogPattern);
        if (MongoDbConnection2.IsPatternFilter(schemaPattern))
          filters.Add(schemaPattern);
        // When the table name was not sent to the backend, its pattern is always applied here,
        // even for a plain exact name.
        if (exactTable == null)
          filters.Add(tablePattern);
        if (filters.MW() > 0)
          tables.k(filters);
      }
      // options.d false adds the 1001 filter on TableName after the other filters.
      if (!options.d)
      {
        filters.Clear();
        filters.Add(new LikePattern2(1001, (object) null, "TableName"));
        tables.k(filters);
      }
      if (options.V)
        tables.p();
      return tables.g();
    }

    internal TableInfo[] ReadViewInfos(string catalog, string schema, string table, TableLookupOptions options)
    {
      ITableTypeExtension extension = this.GetTableTypeExtension();
      return this.ReadTableInfosCore(catalog, schema, table, extension.GetViewTypes(), options);
    }

    /// <summary>
    /// Names starting with "sys_" that ColumnTypeInfo.H accepts bypass the metadata chain through a
    /// fresh MetadataDataAccess. A non-null table name with no matching columns throws. For a
    /// pattern or null table with X set, columns are gathered table by table over both tables and
    /// views.
    /// </summary>
    internal EvdeFen.Sql.ColumnInfo[] ReadColumnInfos(string catalog, string schema, string table, ColumnQueryOptions options)
    {
      IDataAccess access = !StringUtil.f(table, "sys_", true) || !ColumnTypeInfo.H(table) ? this.GetMetadataAccess() : (IDataAccess) new MetadataDataAccess(this);
      LikePattern2 catalogPattern = LikePattern2.Parse(catalog, "CatalogName");
      LikePattern2 schemaPattern = LikePattern2.Parse(schema, "SchemaName");
      LikePattern2 tablePattern = LikePattern2.Parse(table, "TableName");
      TableMetadata columns = new TableMetadata();
      ItemList<LikePattern2> filters = new ItemList<LikePattern2>();
      if (access is MetadataDataAccess)
      {
        columns.B(access.GetColumns(catalog, schema, table));
      }
      else
      {
        string[] fullMetadata = (string[]) this.GetDbOption(DbOptions.QueryFullMetadata);
        if (MongoDbConnection2.IndexOfIgnoreCase(fullMetadata, "Columns") > -1)
        {
          columns.B(access.GetColumns(catalog, schema, table));
        }
        else
        {
          string exactCatalog = catalogPattern.Kind != 1 ? (string) null : catalog;
          string exactSchema = schemaPattern.Kind != 1 ? (string) null : schema;
          string exactTable = tablePattern.Kind != 1 ? (string) null : table;
          if (exactTable == null && options.X && this.GetBoolOptionOrDefault(DbOptions.ExpandCatalogSchemas, true))
          {
            TableLookupOptions args = new TableLookupOptions();
            args.n = this.GetBoolOptionOrDefault(DbOptions.ExpandCatalogSchemas, true);
            args.d = options.k;
            args.V = false;
            TableInfo[] lookupTables = this.ReadTablesInternal(exactCatalog, exactSchema, exactTable, args);
            TableInfo[] lookupViews = this.ReadViewInfos(exactCatalog, exactSchema, exactTable, args);
            int tableCount = lookupTables == null ? 0 : lookupTables.Length;
            int viewCount = lookupViews == null ? 0 : lookupViews.Length;
            int index = 0;
            int total = tableCount + viewCount;
            while (index < total)
            {
              TableInfo tableInfo = index < tableCount ? lookupTables[index] : lookupViews[index - tableCount];
              columns.B(access.GetColumns(tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), tableInfo.GetTableName()));
              ++index;
            }
          }
          else
            columns.B(access.GetColumns(exactCatalog, exactSchema, exactTable));
          if (MongoDbConnection2.IsPatternFilter(catalogPattern))
            filters.Add(catalogPattern);
          if (MongoDbConnection2.IsPatternFilter(schemaPattern))
            filters.Add(schemaPattern);
          if (MongoDbConnection2.IsPatternFilter(tablePattern))
            filters.Add(tablePattern);
        }
      }
      if (!options.k)
        filters.Add(new LikePattern2(1001, (object) null, "TableName"));
      if (!options.P)
        filters.Add(new LikePattern2(1002, (object) null, "TableName"));
      columns.k(filters);
      // API-call columns are appended only when some columns exist, copying the catalog, schema
      // and table of the last column. Only extra columns with no table name or a name equal to the
      // requested table are added.
      if (options.v && columns.R() > 0)
      {
        TableMetadata extraColumns = this.GetApiCallColumns();
        if (extraColumns != null)
        {
          EvdeFen.Sql.ColumnInfo lastColumn = columns.x(columns.R() - 1);
          int ordinal = lastColumn.GetOrdinal();
          for (int index = 0; index < extraColumns.R(); ++index)
          {
            EvdeFen.Sql.ColumnInfo column = extraColumns.x(index);
            if (StringUtil.IsEmpty(column.GetTableName()) || !StringUtil.IsEmpty(table) && StringUtil.eq(table, column.GetTableName()))
              columns.q(EvdeFen.Sql.ColumnInfo.CreateFrom(column, ordinal++, lastColumn.GetCatalogName(), lastColumn.GetSchemaName(), lastColumn.GetTableName(), lastColumn.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(), column.GetDataType(), column.GetBinaryDataType(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference()));
          }
        }
      }
      if (table != null && columns.R() <= 0)
        throw MessageFormatter.n("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[1]
        {
          (object) (table ?? "<NULL>")
        });
      else
        return columns.J();
    }

    /// <summary>
    /// Backend foreign keys are used when the backend returns any. Otherwise keys are derived from
    /// column Reference text. For direction 2 every table in the catalog and schema is scanned, and
    /// only keys whose primary-key column and table match this table's key columns are kept.
    /// </summary>
    internal ForeignKeyInfo[] ReadForeignKeys(string catalog, string schema, string table, int direction)
    {
      IDataAccess access = this.GetMetadataAccess();
      ForeignKeyInfo[] backendKeys = access.GetForeignKeys(catalog, schema, table, direction);
      ForeignKeyInfo[] foreignKeyInfoArray;
      if (backendKeys != null)
      {
        foreignKeyInfoArray = backendKeys;
      }
      else
      {
        if (2 == direction)
        {
          EvdeFen.Sql.ColumnInfo[] keyColumns = this.ReadKeyColumns(catalog, schema, table);
          TableInfo[] tables = this.GetTables(catalog, schema, (string) null);
          ForeignKeyList allKeys = new ForeignKeyList();
          foreach (TableInfo tableInfo in tables)
            allKeys.B(this.ReadReferenceForeignKeys(tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), tableInfo.GetTableName()));
          ForeignKeyInfo[] candidates = allKeys.GetForeignKeys();
          ForeignKeyList matchingKeys = new ForeignKeyList();
          foreach (EvdeFen.Sql.ColumnInfo keyColumn in keyColumns)
          {
            foreach (ForeignKeyInfo foreignKeyInfo in candidates)
            {
              if (StringUtil.eq(keyColumn.GetColumnName(), foreignKeyInfo.GetPkColumnName()) && StringUtil.eq(keyColumn.GetTableName(), foreignKeyInfo.GetPkTableName()))
                matchingKeys.q(foreignKeyInfo);
            }
          }
          foreignKeyInfoArray = matchingKeys.GetForeignKeys();
        }
        else
          foreignKeyInfoArray = this.ReadReferenceForeignKeys(catalog, schema, table);
      }
      return foreignKeyInfoArray;
    }

    /// <summary>
    /// Follows the same plan as ReadTableInfosCore. In the non-full path the procedure pattern is
    /// always added as a filter, options.I false adds the 1001 filter, and options.v sorts.
    /// </summary>
    internal SpInfo[] ReadProcedureInfos(string catalog, string schema, string procedure, ProcedureQueryOptions options)
    {
      IDataAccess access = this.GetMetadataAccess();
      LikePattern2 catalogPattern = LikePattern2.Parse(catalog, "CatalogName");
      LikePattern2 schemaPattern = LikePattern2.Parse(schema, "SchemaName");
      LikePattern2 procedurePattern = LikePattern2.Parse(procedure, "ProcedureName");
      StoredProcedureCollection procedures = new StoredProcedureCollection();
      ItemList<LikePattern2> filters = new ItemList<LikePattern2>();
      if (MongoDbConnection2.IndexOfIgnoreCase((string[]) this.GetDbOption(DbOptions.QueryFullMetadata), "Procedures") > -1)
      {
        procedures.B(access.GetProcedures((string) null, (string) null, (string) null));
        if (catalogPattern.Kind != 0)
          filters.Add(catalogPattern);
        if (schemaPattern.Kind != 0)
          filters.Add(schemaPattern);
        if (procedurePattern.Kind != 0)
          filters.Add(procedurePattern);
      }
      else
      {
        string exactCatalog = catalogPattern.Kind != 1 ? (string) null : catalog;
        string exactSchema = schemaPattern.Kind != 1 ? (string) null : schema;
        string exactProcedure = procedurePattern.Kind != 1 ? (string) null : procedure;
        if (options.B)
        {
          ItemList<SchemaInfo> schemas = this.ResolveSchemaScope(exactCatalog, exactSchema);
          foreach (SchemaInfo schemaInfo in schemas)
            procedures.B(access.GetProcedures(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), exactProcedure));
        }
        else
          procedures.B(access.GetProcedures(exactCatalog, exactSchema, exactProcedure));
        if (MongoDbConnection2.IsPatternFilter(catalogPattern))
          filters.Add(catalogPattern);
        if (MongoDbConnection2.IsPatternFilter(schemaPattern))
          filters.Add(schemaPattern);
        filters.Add(procedurePattern);
      }
      if (!options.I)
        filters.Add(new LikePattern2(1001, (object) null, "ProcedureName"));
      procedures.k(filters);
      if (options.v)
        procedures.p();
      return procedures.GetAllItems();
    }

    /// <summary>
    /// With r set and no exact procedure name, parameters are fetched for each matching procedure
    /// found by ReadProcedureInfos. options.w false adds the Direction filter parsed from "!6".
    /// </summary>
    internal SpParameterInfo[] ReadProcedureParameterInfos(string catalog, string schema, string procedure, ParameterQueryOptions options)
    {
      IDataAccess access = this.GetMetadataAccess();
      LikePattern2 catalogPattern = LikePattern2.Parse(catalog, "CatalogName");
      LikePattern2 schemaPattern = LikePattern2.Parse(schema, "SchemaName");
      LikePattern2 procedurePattern = LikePattern2.Parse(procedure, "ProcedureName");
      ProcedureParameterCollection parameters = new ProcedureParameterCollection();
      ItemList<LikePattern2> filters = new ItemList<LikePattern2>();
      if (MongoDbConnection2.IndexOfIgnoreCase((string[]) this.GetDbOption(DbOptions.QueryFullMetadata), "SPParameters") > -1)
      {
        parameters.B(access.GetProcedureParameters((string) null, (string) null, (string) null));
        if (catalogPattern.Kind != 0)
          filters.Add(catalogPattern);
        if (schemaPattern.Kind != 0)
          filters.Add(schemaPattern);
        if (procedurePattern.Kind != 0)
          filters.Add(procedurePattern);
      }
      else
      {
        string exactCatalog = catalogPattern.Kind != 1 ? (string) null : catalog;
        string exactSchema = schemaPattern.Kind != 1 ? (string) null : schema;
        string exactProcedure = procedurePattern.Kind != 1 ? (string) null : procedure;
        if (exactProcedure == null && options.r)
        {
          ProcedureQueryOptions args = new ProcedureQueryOptions();
          args.B = this.GetBoolOptionOrDefault(DbOptions.ExpandCatalogSchemas, true);
          args.I = options.G;
          args.v = false;
          SpInfo[] procedures = this.ReadProcedureInfos(exactCatalog, exactSchema, exactProcedure, args);
          if (procedures != null)
          {
            foreach (SpInfo spInfo in procedures)
              parameters.B(access.GetProcedureParameters(spInfo.GetCatalogName(), spInfo.GetSchemaName(), spInfo.GetProcedureName()));
          }
        }
        else
          parameters.B(access.GetProcedureParameters(exactCatalog, exactSchema, exactProcedure));
        if (MongoDbConnection2.IsPatternFilter(catalogPattern))
          filters.Add(catalogPattern);
        if (MongoDbConnection2.IsPatternFilter(schemaPattern))
          filters.Add(schemaPattern);
        if (MongoDbConnection2.IsPatternFilter(procedurePattern))
          filters.Add(procedurePattern);
      }
      if (!options.w)
      {
        LikePattern2 directionPattern = LikePattern2.Parse("!6", "Direction");
        if (MongoDbConnection2.IsPatternFilter(directionPattern))
          filters.Add(directionPattern);
      }
      parameters.k(filters);
      return parameters.GetAllItems();
    }

    /// <summary>
    /// Without D, or when the table name is exact, the backend is asked once. Otherwise each table
    /// and view is asked in turn. In both paths an entry is added only when indexes.T returns a
    /// negative value for its catalog, schema, table and column.
    /// </summary>
    internal IndexInfo[] ReadIndexes(string catalog, string schema, string table, IndexQueryOptions options)
    {
      LikePattern2 catalogPattern = LikePattern2.Parse(catalog, "CatalogName");
      LikePattern2 schemaPattern = LikePattern2.Parse(schema, "SchemaName");
      LikePattern2 tablePattern = LikePattern2.Parse(table, "TableName");
      string exactCatalog = catalogPattern.Kind == 1 ? catalog : (string) null;
      string exactSchema = schemaPattern.Kind == 1 ? schema : (string) null;
      string exactTable = tablePattern.Kind == 1 ? table : (string) null;
      aC indexes = new aC();
      ItemList<LikePattern2> filters = new ItemList<LikePattern2>();
      IDataAccess access = this.GetMetadataAccess();
      if (exactTable == null && options.D)
      {
        TableLookupOptions args = new TableLookupOptions();
        args.n = this.GetBoolOptionOrDefault(DbOptions.ExpandCatalogSchemas, true);
        args.d = options.e;
        args.V = false;
        TableInfo[] lookupTables = this.ReadTablesInternal(exactCatalog, exactSchema, exactTable, args);
        TableInfo[] lookupViews = this.ReadViewInfos(exactCatalog, exactSchema, exactTable, args);
        int tableCount = lookupTables == null ? 0 : lookupTables.Length;
        int viewCount = lookupViews == null ? 0 : lookupViews.Length;
        int index = 0;
        int total = tableCount + viewCount;
        while (index < total)
        {
          TableInfo tableInfo = index < tableCount ? lookupTables[index] : lookupViews[index - tableCount];
          IndexInfo[] tableIndexes = access.GetIndexes(tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), tableInfo.GetTableName());
          foreach (IndexInfo indexInfo in tableIndexes)
          {
            if (indexes.T(indexInfo.GetCatalogName(), indexInfo.GetSchemaName(), indexInfo.GetTableName(), indexInfo.GetColumnName()) < 0)
              indexes.q(indexInfo);
          }
          ++index;
        }
      }
      else
      {
        IndexInfo[] tableIndexes = access.GetIndexes(exactCatalog, exactSchema, exactTable);
        foreach (IndexInfo indexInfo in tableIndexes)
        {
          if (indexes.T(indexInfo.GetCatalogName(), indexInfo.GetSchemaName(), indexInfo.GetTableName(), indexInfo.GetColumnName()) < 0)
            indexes.q(indexInfo);
        }
      }
      if (MongoDbConnection2.IsPatternFilter(catalogPattern))
        filters.Add(catalogPattern);
      if (MongoDbConnection2.IsPatternFilter(schemaPattern))
        filters.Add(schemaPattern);
      if (MongoDbConnection2.IsPatternFilter(tablePattern))
        filters.Add(tablePattern);
      indexes.k(filters);
      if (options.t)
        indexes.p();
      return indexes.H();
    }

    /// <summary>
    /// Lists the catalog and schema pairs to query separately. A missing catalog or schema is
    /// filled from the connection properties, then expanded through ReadCatalogs or ReadSchemas
    /// according to which of the multiple-catalog and multiple-schema options are set. With neither
    /// option set, the result is the single given pair, which may contain nulls.
    /// </summary>
    private ItemList<SchemaInfo> ResolveSchemaScope(string catalog, string schema)
    {
      CatalogInfo[] catalogs = (CatalogInfo[]) null;
      ItemList<SchemaInfo> schemas = new ItemList<SchemaInfo>();
      bool multipleCatalogs = this.GetBoolOptionOrDefault(DbOptions.SupportsMultipleCatalogs, false);
      bool multipleSchemas = this.GetBoolOptionOrDefault(DbOptions.SupportsMultipleSchemas, false);
      if (multipleCatalogs && catalog == null)
      {
        if (!StringUtil.IsEmpty(this.GetConnectionProperty(this.GetStringOption(DbOptions.CatalogProperty))))
          catalog = this.GetConnectionProperty(this.GetStringOption(DbOptions.CatalogProperty));
        else if (!StringUtil.IsEmpty(this.GetConnectionProperty("catalog")))
          catalog = this.GetConnectionProperty("catalog");
      }
      if (multipleSchemas && schema == null)
      {
        if (!StringUtil.IsEmpty(this.GetConnectionProperty(this.GetStringOption(DbOptions.SchemaProperty))))
          schema = this.GetConnectionProperty(this.GetStringOption(DbOptions.SchemaProperty));
        else if (!StringUtil.IsEmpty(this.GetConnectionProperty("schema")))
          schema = this.GetConnectionProperty("schema");
      }
      try
      {
        if (multipleCatalogs && multipleSchemas)
        {
          if (catalog != null)
            catalogs = new CatalogInfo[1]
            {
              new CatalogInfo(catalog, (Hashtable) null)
            };
          else
            catalogs = this.ReadCatalogs();
          if (catalogs != null && catalogs.Length > 0)
          {
            if (schema == null)
            {
              foreach (CatalogInfo catalogInfo in catalogs)
              {
                SchemaInfo[] source = this.ReadSchemas(catalogInfo.GetCatalogName());
                if (source != null)
                {
                  foreach (SchemaInfo schemaInfo in source)
                    schemas.Add(schemaInfo);
                }
              }
            }
            else
            {
              foreach (CatalogInfo catalogInfo in catalogs)
                schemas.Add(new SchemaInfo(catalogInfo.GetCatalogName(), schema, (Hashtable) null));
            }
          }
        }
        else if (multipleCatalogs && !multipleSchemas)
        {
          if (catalog == null)
          {
            catalogs = this.ReadCatalogs();
            for (int index = 0; catalogs != null && index < catalogs.Length; ++index)
              schemas.Add(new SchemaInfo(catalogs[index].GetCatalogName(), schema, (Hashtable) null));
          }
          else
            schemas.Add(new SchemaInfo(catalog, schema, (Hashtable) null));
        }
        else if (!multipleCatalogs && multipleSchemas)
        {
          if (schema == null)
          {
            SchemaInfo[] source = this.ReadSchemas((string) null);
            if (source != null)
            {
              foreach (SchemaInfo schemaInfo in source)
                schemas.Add(schemaInfo);
            }
          }
          else
            schemas.Add(new SchemaInfo(catalog, schema, (Hashtable) null));
        }
        else
          schemas.Add(new SchemaInfo(catalog, schema, (Hashtable) null));
      }
      catch (Exception ex)
      {
        throw new ResolverException("ConnectionException", ExceptionFormatter.k(ex), ex);
      }
      return schemas;
    }

    /// <summary>
    /// Built once per open, from the inside out: the logging wrapper over GetDataAccess, then ij
    /// when cachemetadata is true, then CachingDataAccess when any cache flag is set, then the
    /// user-views layer. Requests therefore pass through the user views first and the logging layer
    /// last.
    /// </summary>
    private IDataAccess GetMetadataAccess()
    {
      if (this.metadataAccess == null)
      {
        IDataAccess access = this.GetDataAccess();
        access = (IDataAccess) new MongoDbConnection2.MetadataLoggingAccess(access, this);
        if (!this.connectionOptions.D())
        {
          if (this.GetBoolProperty("cachemetadata", false))
            access = (IDataAccess) new ij(this, access);
          CacheFlags cacheFlags = CachingDataAccess.LoadCacheFlags(this);
          if (this.HasCacheFlags(cacheFlags))
            access = (IDataAccess) new CachingDataAccess(this, access);
        }
        if (!this.connectionOptions.D() && !StringUtil.IsEmpty(this.Settings.UserDefinedViewsPath))
        {
          access = (IDataAccess) new UserViewDataAccess(this, access);
          ((UserViewDataAccess) access).RegisterHandler(iF.i((IDbSession) this, this.Settings.UserDefinedViewsPath));
        }
        this.metadataAccess = access;
      }
      return this.metadataAccess;
    }

    /// <summary>
    /// Reads every column with deep backend queries and keeps only the key columns, used to match
    /// primary-key sides in ReadForeignKeys.
    /// </summary>
    private EvdeFen.Sql.ColumnInfo[] ReadKeyColumns(string catalog, string schema, string table)
    {
      TableMetadata allColumns = this.ReadColumnsWithOptions(catalog, schema, table, true);
      TableMetadata keyColumns = new TableMetadata();
      foreach (EvdeFen.Sql.ColumnInfo column in allColumns.J())
      {
        if (column.GetIsKey())
          keyColumns.q(column);
      }
      return keyColumns.J();
    }

    /// <summary>
    /// Returns the shared empty array when no column has a Reference; otherwise it concatenates the
    /// keys parsed from each referencing column.
    /// </summary>
    private ForeignKeyInfo[] ReadReferenceForeignKeys(string catalog, string schema, string table)
    {
      TableMetadata columns = this.ReadColumnsWithOptions(catalog, schema, table, true);
      ForeignKeyList foreignKeys = (ForeignKeyList) null;
      foreach (EvdeFen.Sql.ColumnInfo column in columns.J())
      {
        if (!StringUtil.IsEmpty(column.GetReference()))
        {
          if (foreignKeys == null)
            foreignKeys = new ForeignKeyList();
          foreignKeys.B(MongoDbConnection2.ParseReferenceForeignKeys(column));
        }
      }
      if (foreignKeys == null)
        return MongoDbConnection2.EmptyForeignKeys;
      return foreignKeys.GetForeignKeys();
    }

    /// <summary>
    /// True if any single metadata kind is cached, which is enough to add the CachingDataAccess
    /// layer.
    /// </summary>
    private bool HasCacheFlags(CacheFlags flags)
    {
      return flags.Catalogs || flags.Columns || (flags.Indexes || flags.Procedures) || (flags.Schemas || flags.ProcedureParameters || flags.Tables || flags.TableList);
    }

    /// <summary>
    /// Any failure yields a default CacheConfig, so OpenCacheStore still gets values for every
    /// parameter.
    /// </summary>
    public CacheConfig ReadServerInfo()
    {
      try
      {
        return CacheConfig.Y(this.GetLogConnectionString(), (Hashtable) null, (DbOptions[]) null);
      }
      catch (Exception)
      {
        return new CacheConfig();
      }
    }

    /// <summary>
    /// Rebuilds each column with its position as the ordinal, binary type 0 and the Reference
    /// cleared. In the argument order used by CreateFrom, the flags become not generated, not
    /// owned, not hidden, nullable, not read-only, not a key and not auto-increment.
    /// </summary>
    private static TableMetadata ToPlainColumns(TableMetadata columns)
    {
      ItemList<EvdeFen.Sql.ColumnInfo> plainColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
      if (columns != null)
      {
        for (int index = 0; index < columns.R(); ++index)
        {
          EvdeFen.Sql.ColumnInfo column = ((ArrayBackedCollection<EvdeFen.Sql.ColumnInfo>) columns).S(index);
          EvdeFen.Sql.ColumnInfo columnInfo = EvdeFen.Sql.ColumnInfo.CreateFrom(column, index, column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(), column.GetDataType(), 0, column.GetColumnSize(), column.GetPrecision(), column.GetScale(), false, false, false, true, false, false, false, column.GetDescription(), (string) null);
          plainColumns.Add(columnInfo);
        }
      }
      return new TableMetadata(plainColumns.J());
    }

    /// <summary>
    /// Keys are lower-cased; a null value removes an existing key instead of storing null.
    /// </summary>
    private static void SetCacheParameter(ParameterMap parameters, string lookupKey, string lookupValue)
    {
      string key = lookupKey.ToLower();
      if (lookupValue == null)
      {
        if (!parameters.ContainsKey((object) key))
          return;
        parameters.Remove(key);
      }
      else
        parameters.c(key, lookupValue);
    }

    /// <summary>
    /// Parses Reference text as comma-separated entries, each an optional "name =" followed by a
    /// dotted path read from the right: column, table, schema, catalog. For example, "fk1 =
    /// db.orders.id, customers.id" yields a key named fk1 on db.orders.id and an unnamed key on
    /// customers.id, named by ColumnTypeInfo.d. This column is the foreign side of each key.
    /// </summary>
    private static ForeignKeyInfo[] ParseReferenceForeignKeys(EvdeFen.Sql.ColumnInfo columnInfo)
    {
      string reference = columnInfo.GetReference();
      if (StringUtil.IsEmpty(reference))
        return MongoDbConnection2.EmptyForeignKeys;
      ForeignKeyList foreignKeys = new ForeignKeyList();
      SqlTokenizer sqlTokenizer = new SqlTokenizer(reference);
      while (true)
      {
        string keyName = (string) null;
        SqlCollection<string> parts = new SqlCollection<string>(4);
        SqlToken sqlToken = sqlTokenizer.NextIdentifier();
        SqlToken lookahead = sqlTokenizer.LookaheadToken2();
        if (lookahead.Kind == TokenKind.Operator && lookahead.Value.Equals("="))
        {
          keyName = sqlToken.Value;
          sqlTokenizer.NextToken();
          sqlToken = sqlTokenizer.NextIdentifier();
        }
        do
        {
          parts.Add(sqlToken.Value);
          sqlToken = sqlTokenizer.LookaheadToken2();
          if (!((object) sqlToken).Equals((object) SqlToken.Dot))
            break;
          sqlTokenizer.NextToken();
          sqlToken = sqlTokenizer.NextIdentifier();
        }
        while (sqlToken != null && !sqlToken.IsEmpty());
        string pkCatalog = (string) null;
        string pkSchema = (string) null;
        string pkTable = (string) null;
        string pkColumn = (string) null;
        int count = parts.Size();
        if (count > 0)
          pkColumn = parts.Get(count - 1);
        if (count > 1)
          pkTable = parts.Get(count - 2);
        if (count > 2)
          pkSchema = parts.Get(count - 3);
        if (count > 3)
          pkCatalog = parts.Get(count - 4);
        string pkName = ColumnTypeInfo.P(pkCatalog, pkSchema, pkTable, pkColumn);
        if (StringUtil.IsEmpty(keyName))
          keyName = ColumnTypeInfo.d(columnInfo, pkCatalog, pkSchema, pkTable, pkColumn);
        foreignKeys.q(new ForeignKeyInfo(pkCatalog, pkSchema, pkTable, pkColumn, columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableName(), columnInfo.GetColumnName(), pkName, keyName, 7, (string) null));
        if (!sqlToken.Value.Equals(","))
          break;
        sqlTokenizer.NextToken();
      }
      return foreignKeys.GetForeignKeys();
    }

    /// <summary>
    /// The first connection in the process gets "1"; Interlocked makes the ids unique across
    /// threads.
    /// </summary>
    internal static string NextInstanceId()
    {
      return string.Concat((object) Interlocked.Increment(ref MongoDbConnection2.instanceCounter));
    }

    /// <summary>
    /// A null array gives -1; matching uses StringUtil.eq.
    /// </summary>
    private static int IndexOfIgnoreCase(string[] values, string value)
    {
      if (values != null)
      {
        for (int index = 0; index < values.Length; ++index)
        {
          if (StringUtil.eq(values[index], value))
            return index;
        }
      }
      return -1;
    }

    /// <summary>
    /// Kinds 2, 3, 4 and 6 count as patterns to apply in process; other kinds, including the exact
    /// Kind 1, do not.
    /// </summary>
    private static bool IsPatternFilter(LikePattern2 pattern)
    {
      return pattern.Kind == 4 || pattern.Kind == 2 || (pattern.Kind == 3 || pattern.Kind == 6);
    }

    /// <summary>
    /// Innermost wrapper in the metadata chain. Each query is logged at verbosity 2 before it runs
    /// and at 1 with the result count and elapsed milliseconds. Returned names are adjusted to the
    /// ReturnCatalog, ReturnSchema and UpperCaseIdentifiers settings.
    /// </summary>
    internal sealed class MetadataLoggingAccess : ProxyIDataAccess, IRelationalDataAccess
    {
      private MongoDbConnection2 connection;

      public MetadataLoggingAccess(IDataAccess next, MongoDbConnection2 connection)
        : base(connection, next)
      {
        this.connection = connection;
      }

      /// <summary>
      /// With ReturnCatalog false, the backend is still queried but an empty array is returned.
      /// </summary>
      public override CatalogInfo[] GetCatalogs()
      {
        this.connection.WriteLog(LocalizedMessages.FormatMessage("Executing catalog query", new object[0]), 2, "META", "Schema");
        long start = Clock.H();
        try
        {
          CatalogInfo[] results = this.GetNext().GetCatalogs();
          if (results != null)
          {
            this.connection.Settings.Load(this.connection);
            if (!this.connection.Settings.ReturnCatalog)
              results = new CatalogInfo[0];
          }
          long end = Clock.H();
          this.connection.WriteLog(StringUtil.th("{0}{1}{2}", new string[3]
          {
            LocalizedMessages.FormatMessage("Executed  catalog query", new object[0]),
            " ",
            LocalizedMessages.FormatMessage("Success: {0} results ({1} ms)", new object[2]
            {
              results == null ? (object) 0 : (object) results.Length,
              (object) (end - start)
            })
          }), 1, "META", "Schema");
          return results;
        }
        catch (Exception ex)
        {
          this.connection.WriteLog(StringUtil.th("{0}{1}{2}", new string[3]
          {
            LocalizedMessages.FormatMessage("Executed  catalog query", new object[0]),
            " ",
            LocalizedMessages.FormatMessage("Error: {0}", new object[1]
            {
              (object) StringUtil.Pd(ex)
            })
          }), 1, "META", "Schema");
          throw;
        }
      }

      /// <summary>
      /// Writes adjusted entries into a new array instead of the backend's, and copies only entries
      /// whose catalog or schema had to be nulled.
      /// </summary>
      public override SchemaInfo[] GetSchemas(string catalog)
      {
        this.connection.WriteLog(LocalizedMessages.FormatMessage("Executing schema query: [{0}]", new object[1]
        {
          (object) (catalog == null ? "<NULL>" : catalog)
        }), 2, "META", "Schema");
        long start = Clock.H();
        try
        {
          SchemaInfo[] results = this.GetNext().GetSchemas(catalog);
          if (results != null)
          {
            this.connection.Settings.Load(this.connection);
            MongoDbConnection2.ConnectionSettings settings = this.connection.Settings;
            if (!settings.ReturnCatalog || !settings.ReturnSchema)
            {
              SchemaInfo[] schemaInfoArray = new SchemaInfo[results.Length];
              for (int index = 0; index < results.Length; ++index)
              {
                SchemaInfo schemaInfo = results[index];
                string catalogName = schemaInfo.GetCatalogName();
                string schemaName = schemaInfo.GetSchemaName();
                bool changed = false;
                if (!settings.ReturnCatalog && catalogName != null)
                {
                  catalogName = (string) null;
                  changed = true;
                }
                if (!settings.ReturnSchema && schemaName != null)
                {
                  schemaName = (string) null;
                  changed = true;
                }
                if (changed)
                  schemaInfoArray[index] = EvdeFen.Sql.SchemaInfo.CreateFrom(schemaInfo, catalogName, schemaName);
                else
                  schemaInfoArray[index] = schemaInfo;
              }
              results = schemaInfoArray;
            }
          }
          long end = Clock.H();
          this.connection.WriteLog(StringUtil.th("{0}{1}{2}", new string[3]
          {
            LocalizedMessages.FormatMessage("Executed  schema query: [{0}]", new object[1]
            {
              (object) (catalog == null ? "<NULL>" : catalog)
            }),
            " ",
            LocalizedMessages.FormatMessage("Success: {0} results ({1} ms)", new object[2]
            {
              results == null ? (object) 0 : (object) results.Length,
              (object) (end - start)
            })
          }), 1, "META", "Schema");
          return results;
        }
        catch (Exception ex)
        {
          this.connection.WriteLog(StringUtil.th("{0}{1}{2}", new string[3]
          {
            LocalizedMessages.FormatMessage("Executed  schema query: [{0}]", new object[1]
            {
              (object) (catalog == null ? "<NULL>" : catalog)
            }),
            " ",
            LocalizedMessages.FormatMessage("Error: {0}", new object[1]
            {
              (object) StringUtil.Pd(ex)
            })
          }), 1, "META", "Schema");
          throw;
        }
      }

      /// <summary>
      /// Delegates to the private ReadTables so the Tables and Views filters and the view-retyping
      /// step are applied inside the timed, logged block.
      /// </summary>
      public override TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
      {
        this.connection.WriteLog(LocalizedMessages.FormatMessage("Executing table schema query: [{0}]", new object[1]
        {
          (object) (table == null ? "<NULL>" : table)
        }), 2, "META", "Schema");
        long start = Clock.H();
        try
        {
          TableInfo[] results = this.ReadTables(catalog, schema, table, tableTypes);
          long end = Clock.H();
          this.connection.WriteLog(StringUtil.th("{0}{1}{2}", new string[3]
          {
            LocalizedMessages.FormatMessage("Executed  table schema query: Table: [{0}]", new object[1]
            {
              (object) (table == null ? "<NULL>" : table)
            }),
            " ",
            LocalizedMessages.FormatMessage("Success: {0} results ({1} ms)", new object[2]
            {
              results == null ? (object) 0 : (object) results.Length,
              (object) (end - start)
            })
          }), 1, "META", "Schema");
          return results;
        }
        catch (Exception ex)
        {
          this.connection.WriteLog(StringUtil.th("{0}{1}{2}", new string[3]
          {
            LocalizedMessages.FormatMessage("Executed  table schema query: Table: [{0}]", new object[1]
            {
              (object) (table == null ? "<NULL>" : table)
            }),
            " ",
            LocalizedMessages.FormatMessage("Error: {0}", new object[1]
            {
              (object) StringUtil.Pd(ex)
            })
          }), 1, "META", "Schema");
          throw;
        }
      }

      /// <summary>
      /// When full column metadata is fetched, ordinals are renumbered from 0 within each catalog,
      /// schema and table run, so rows A.x(3), A.y(7), B.z(2) become 0, 1, 0. A rebuilt column's
      /// table and column aliases are set equal to their names.
      /// </summary>
      public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
      {
        this.connection.WriteLog(LocalizedMessages.FormatMessage("Executing column schema query: [{0}]", new object[1]
        {
          (object) (table == null ? "<NULL>" : table)
        }), 2, "META", "Schema");
        long start = Clock.H();
        try
        {
          EvdeFen.Sql.ColumnInfo[] results = this.GetNext().GetColumns(catalog, schema, table);
          this.connection.Settings.Load(this.connection);
          bool upperCase = this.connection.Settings.UpperCaseIdentifiers;
          bool returnCatalog = this.connection.Settings.ReturnCatalog;
          bool returnSchema = this.connection.Settings.ReturnSchema;
          bool fullMetadata = MongoDbConnection2.IndexOfIgnoreCase((string[]) this.connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1;
          if (upperCase || !returnCatalog || !returnSchema || fullMetadata)
          {
            int ordinalCounter = 0;
            for (int index = 0; index < results.Length; ++index)
            {
              EvdeFen.Sql.ColumnInfo column = results[index];
              string catalogName = column.GetCatalogName();
              string schemaName = column.GetSchemaName();
              string tableName = column.GetTableName();
              string columnName = column.GetColumnName();
              int ordinal = column.GetOrdinal();
              bool changed = false;
              if (!returnCatalog && catalogName != null)
              {
                catalogName = (string) null;
                changed = true;
              }
              if (!returnSchema && schemaName != null)
              {
                schemaName = (string) null;
                changed = true;
              }
              if (upperCase)
              {
                catalogName = StringUtil.ca(catalogName);
                schemaName = StringUtil.ca(schemaName);
                tableName = StringUtil.ca(tableName);
                columnName = StringUtil.ca(columnName);
                changed = true;
              }
              if (fullMetadata)
              {
                if (index > 0)
                {
                  EvdeFen.Sql.ColumnInfo previous = results[index - 1];
                  if (!StringUtil.eq(tableName, previous.GetTableName()) || !StringUtil.eq(schemaName, previous.GetSchemaName()) || !StringUtil.eq(catalogName, previous.GetCatalogName()))
                    ordinalCounter = 0;
                }
                if (ordinal != ordinalCounter)
                {
                  ordinal = ordinalCounter;
                  changed = true;
                }
                ++ordinalCounter;
              }
              if (changed)
                results[index] = EvdeFen.Sql.ColumnInfo.CreateFrom(column, ordinal, catalogName, schemaName, tableName, tableName, columnName, columnName, column.GetDataType(), column.GetBinaryDataType(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference());
            }
          }
          long end = Clock.H();
          this.connection.WriteLog(StringUtil.th("{0}{1}{2}", new string[3]
          {
            LocalizedMessages.FormatMessage("Executed  column schema query: [{0}]", new object[1]
            {
              (object) (table == null ? "<NULL>" : table)
            }),
            " ",
            LocalizedMessages.FormatMessage("Success: {0} results ({1} ms)", new object[2]
            {
              results == null ? (object) 0 : (object) results.Length,
              (object) (end - start)
            })
          }), 1, "META", "Schema");
          return results;
        }
        catch (Exception ex)
        {
          this.connection.WriteLog(StringUtil.th("{0}{1}{2}", new string[3]
          {
            LocalizedMessages.FormatMessage("Executed  column schema query: [{0}]", new object[1]
            {
              (object) (table == null ? "<NULL>" : table)
            }),
            " ",
            LocalizedMessages.FormatMessage("Error: {0}", new object[1]
            {
              (object) StringUtil.Pd(ex)
            })
          }), 1, "META", "Schema");
          throw;
        }
      }

      /// <summary>
      /// Only procedures whose names are nulled or upper-cased are rebuilt; the others keep their
      /// original objects.
      /// </summary>
      public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
      {
        this.connection.WriteLog(LocalizedMessages.FormatMessage("Executing procedure schema query: [{0}]", new object[1]
        {
          (object) (procedure == null ? "<NULL>" : procedure)
        }), 2, "META", "Schema");
        long start = Clock.H();
        try
        {
          SpInfo[] results = this.GetNext().GetProcedures(catalog, schema, procedure);
          if (results != null)
          {
            this.connection.Settings.Load(this.connection);
            bool upperCase = this.connection.Settings.UpperCaseIdentifiers;
            bool returnCatalog = this.connection.Settings.ReturnCatalog;
            bool returnSchema = this.connection.Settings.ReturnSchema;
            if (upperCase || !returnCatalog || !returnSchema)
            {
              int index = 0;
              for (int length = results.Length; index < length; ++index)
              {
                SpInfo spInfo = results[index];
                string catalogName = spInfo.GetCatalogName();
                string schemaName = spInfo.GetSchemaName();
                string procedureName = spInfo.GetProcedureName();
                bool changed = false;
                if (!returnCatalog && catalogName != null)
                {
                  catalogName = (string) null;
                  changed = true;
                }
                if (!returnSchema && schemaName != null)
                {
                  schemaName = (string) null;
                  changed = true;
                }
                if (upperCase)
                {
                  catalogName = StringUtil.ca(catalogName);
                  schemaName = StringUtil.ca(schemaName);
                  procedureName = StringUtil.ca(procedureName);
                  changed = true;
                }
                if (changed)
                  results[index] = EvdeFen.Sql.SpInfo.CreateFrom(spInfo, catalogName, schemaName, procedureName, spInfo.GetProcedureType(), spInfo.GetIsHidden(), spInfo.GetDescription());
              }
            }
          }
          long end = Clock.H();
          this.connection.WriteLog(StringUtil.th("{0}{1}{2}", new string[3]
          {
            LocalizedMessages.FormatMessage("Executed  procedure schema query: [{0}]", new object[1]
            {
              (object) (procedure == null ? "<NULL>" : procedure)
            }),
            " ",
            LocalizedMessages.FormatMessage("Success: {0} results ({1} ms)", new object[2]
            {
              results == null ? (object) 0 : (object) results.Length,
              (object) (end - start)
            })
          }), 1, "META", "Schema");
          return results;
        }
        catch (Exception ex)
        {
          this.connection.WriteLog(StringUtil.th("{0}{1}{2}", new string[3]
          {
            LocalizedMessages.FormatMessage("Executed  procedure schema query: [{0}]", new object[1]
            {
              (object) (procedure == null ? "<NULL>" : procedure)
            }),
            " ",
            LocalizedMessages.FormatMessage("Error: {0}", new object[1]
            {
              (object) StringUtil.Pd(ex)
            })
          }), 1, "META", "Schema");
          throw;
        }
      }

      /// <summary>
      /// Parameters are rebuilt with the same ordinal, id and types; only the four name parts can
      /// change.
      /// </summary>
      public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
      {
        this.connection.WriteLog(LocalizedMessages.FormatMessage("Executing procedure parameters schema query: [{0}]", new object[1]
        {
          (object) (procedure == null ? "<NULL>" : procedure)
        }), 2, "META", "Schema");
        long start = Clock.H();
        try
        {
          SpParameterInfo[] results = this.GetNext().GetProcedureParameters(catalog, schema, procedure);
          if (results != null)
          {
            this.connection.Settings.Load(this.connection);
            bool upperCase = this.connection.Settings.UpperCaseIdentifiers;
            bool returnCatalog = this.connection.Settings.ReturnCatalog;
            bool returnSchema = this.connection.Settings.ReturnSchema;
            if (upperCase || !returnCatalog || !returnSchema)
            {
              for (int index = 0; index < results.Length; ++index)
              {
                SpParameterInfo spParameterInfo = results[index];
                string catalogName = spParameterInfo.GetCatalogName();
                string schemaName = spParameterInfo.GetSchemaName();
                string procedureName = spParameterInfo.GetProcedureName();
                string parameterName = spParameterInfo.GetParameterName();
                bool changed = false;
                if (!returnCatalog && catalogName != null)
                {
                  catalogName = (string) null;
                  changed = true;
                }
                if (!returnSchema && schemaName != null)
                {
                  schemaName = (string) null;
                  changed = true;
                }
                if (upperCase)
                {
                  catalogName = StringUtil.ca(catalogName);
                  schemaName = StringUtil.ca(schemaName);
                  procedureName = StringUtil.ca(procedureName);
                  parameterName = StringUtil.ca(parameterName);
                  changed = true;
                }
                if (changed)
                  results[index] = EvdeFen.Sql.SpParameterInfo.CreateFrom(spParameterInfo, spParameterInfo.GetOrdinal(), spParameterInfo.GetId(), catalogName, schemaName, procedureName, parameterName, spParameterInfo.GetParamType(), spParameterInfo.GetDataType(), spParameterInfo.GetColumnSize(), spParameterInfo.GetPrecision(), spParameterInfo.GetScale(), spParameterInfo.GetIsNullable(), spParameterInfo.GetIsRequired(), spParameterInfo.GetDataTypeName(), spParameterInfo.GetDescription());
              }
            }
          }
          long end = Clock.H();
          this.connection.WriteLog(StringUtil.th("{0}{1}{2}", new string[3]
          {
            LocalizedMessages.FormatMessage("Executed  procedure parameters schema query: [{0}]", new object[1]
            {
              (object) (procedure == null ? "<NULL>" : procedure)
            }),
            " ",
            LocalizedMessages.FormatMessage("Success: {0} results ({1} ms)", new object[2]
            {
              results == null ? (object) 0 : (object) results.Length,
              (object) (end - start)
            })
          }), 1, "META", "Schema");
          return results;
        }
        catch (Exception ex)
        {
          this.connection.WriteLog(StringUtil.th("{0}{1}{2}", new string[3]
          {
            LocalizedMessages.FormatMessage("Executed  procedure parameters schema query: [{0}]", new object[1]
            {
              (object) (procedure == null ? "<NULL>" : procedure)
            }),
            " ",
            LocalizedMessages.FormatMessage("Error: {0}", new object[1]
            {
              (object) StringUtil.Pd(ex)
            })
          }), 1, "META", "Schema");
          throw;
        }
      }

      /// <summary>
      /// A ProviderNotSupportedException is logged as a warning at verbosity 2 through
      /// WriteLogMessage before it is rethrown; other errors are logged at verbosity 1.
      /// </summary>
      public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
      {
        this.connection.WriteLog(LocalizedMessages.FormatMessage("Executing indexes schema query: [{0}]", new object[1]
        {
          (object) (table == null ? "<NULL>" : table)
        }), 2, "META", "Schema");
        long start = Clock.H();
        try
        {
          IndexInfo[] results = this.GetNext().GetIndexes(catalog, schema, table);
          if (results != null)
          {
            this.connection.Settings.Load(this.connection);
            bool upperCase = this.connection.Settings.UpperCaseIdentifiers;
            bool returnCatalog = this.connection.Settings.ReturnCatalog;
            bool returnSchema = this.connection.Settings.ReturnSchema;
            if (upperCase || !returnCatalog || !returnSchema)
            {
              for (int index = 0; index < results.Length; ++index)
              {
                IndexInfo indexInfo = results[index];
                string catalogName = indexInfo.GetCatalogName();
                string schemaName = indexInfo.GetSchemaName();
                string tableName = indexInfo.GetTableName();
                string columnName = indexInfo.GetColumnName();
                string indexName = indexInfo.GetIndexName();
                bool changed = false;
                if (!returnCatalog && catalogName != null)
                {
                  catalogName = (string) null;
                  changed = true;
                }
                if (!returnSchema && schemaName != null)
                {
                  schemaName = (string) null;
                  changed = true;
                }
                if (upperCase)
                {
                  catalogName = StringUtil.ca(catalogName);
                  schemaName = StringUtil.ca(schemaName);
                  tableName = StringUtil.ca(tableName);
                  columnName = StringUtil.ca(columnName);
                  indexName = StringUtil.ca(indexName);
                  changed = true;
                }
                if (changed)
                  results[index] = EvdeFen.Sql.IndexInfo.CreateFrom(indexInfo, catalogName, schemaName, tableName, indexName, columnName, indexInfo.GetIsUnique(), indexInfo.GetIsprimary(), indexInfo.GetType(), indexInfo.GetSortOrder(), indexInfo.GetOrdinal());
              }
            }
          }
          long end = Clock.H();
          this.connection.WriteLog(StringUtil.th("{0}{1}{2}", new string[3]
          {
            LocalizedMessages.FormatMessage("Executed  indexes schema query: [{0}]", new object[1]
            {
              (object) (table == null ? "<NULL>" : table)
            }),
            " ",
            LocalizedMessages.FormatMessage("Success: {0} results ({1} ms)", new object[2]
            {
              results == null ? (object) 0 : (object) results.Length,
              (object) (end - start)
            })
          }), 1, "META", "Schema");
          return results;
        }
        catch (ProviderNotSupportedException ex)
        {
          this.connection.WriteLogMessage(StringUtil.th("{0}{1}{2}", new string[3]
          {
            LocalizedMessages.FormatMessage("Executed  indexes schema query: [{0}]", new object[1]
            {
              (object) (table == null ? "<NULL>" : table)
            }),
            " ",
            LocalizedMessages.FormatMessage("Warning: {0}", new object[1]
            {
              (object) StringUtil.Pd((Exception) ex)
            })
          }), 2);
          throw;
        }
        catch (Exception ex)
        {
          this.connection.WriteLog(StringUtil.th("{0}{1}{2}", new string[3]
          {
            LocalizedMessages.FormatMessage("Executed  indexes schema query: [{0}]", new object[1]
            {
              (object) (table == null ? "<NULL>" : table)
            }),
            " ",
            LocalizedMessages.FormatMessage("Error: {0}", new object[1]
            {
              (object) StringUtil.Pd(ex)
            })
          }), 1, "META", "Schema");
          throw;
        }
      }

      /// <summary>
      /// Returns null when the next layer does not support relational queries.
      /// </summary>
      public IResultSet GetRelationalCatalogs(string DataSourceName)
      {
        if (this._next is IRelationalDataAccess)
          return ((IRelationalDataAccess) this._next).GetRelationalCatalogs(DataSourceName);
        else
          return (IResultSet) null;
      }

      public IResultSet GetRelationalUsers(string DataSourceName)
      {
        if (this._next is IRelationalDataAccess)
          return ((IRelationalDataAccess) this._next).GetRelationalUsers(DataSourceName);
        else
          return (IResultSet) null;
      }

      /// <summary>
      /// Passed straight through without logging or name adjustment.
      /// </summary>
      public override ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int direction)
      {
        ForeignKeyInfo[] foreignKeyInfoArray = this.GetNext().GetForeignKeys(catalog, schema, table, direction);
        return foreignKeyInfoArray;
      }

      /// <summary>
      /// The Tables and Views properties list objects by name. Without a "*" entry, only the listed
      /// objects are returned and the backend list is not fetched. With "*", the backend list is
      /// fetched and listed names not already present are added. For example, Tables "*,orders"
      /// fetches table types and adds "orders" if it is missing.
      /// </summary>
      private TableInfo[] ReadTables(string catalog, string schema, string table, string[] tableTypes)
      {
        this.connection.Settings.Load(this.connection);
        MongoDbConnection2.ConnectionSettings settings = this.connection.Settings;
        TableRegistry extraTables = new TableRegistry();
        string tablesFilter = (string) null;
        string viewsFilter = (string) null;
        if (tableTypes == null)
        {
          tablesFilter = settings.TablesFilter;
          viewsFilter = settings.ViewsFilter;
        }
        else if (StringUtil.ef((Array) tableTypes, "TABLE"))
        {
          tablesFilter = settings.TablesFilter;
        }
        else
        {
          if (StringUtil.ef((Array) tableTypes, "VIEW"))
            viewsFilter = settings.ViewsFilter;
        }
        TableRegistry results = new TableRegistry();
        IDataAccess next = this.GetNext();
        if (!StringUtil.IsEmpty(tablesFilter) || !StringUtil.IsEmpty(viewsFilter))
        {
          bool allTables = this.AddFilteredTables(tablesFilter, extraTables, true, catalog, schema);
          bool allViews = this.AddFilteredTables(viewsFilter, extraTables, false, catalog, schema);
          if (allTables && allViews)
            results.B(next.GetTables(catalog, schema, table, (string[]) null));
          else if (allTables)
            results.B(next.GetTables(catalog, schema, table, this.connection.GetTableTypeExtension().GetTableTypes()));
          else if (allViews)
            results.B(next.GetTables(catalog, schema, table, this.connection.GetTableTypeExtension().GetViewTypes()));
          ItemEnumerator<TableInfo> enumerator = extraTables.c().c();
          try
          {
            while (enumerator.MoveNext())
            {
              TableInfo extraTable = enumerator.Current;
              if (results.D(extraTable.GetCatalogName(), extraTable.GetSchemaName(), extraTable.GetTableName()) < 0)
                results.q(extraTable);
            }
          }
          finally
          {
            if (enumerator != null)
              ((IDisposable) enumerator).Dispose();
          }
        }
        else
          results.B(next.GetTables(catalog, schema, table, tableTypes));
        // The adjustment pass runs only when some setting changes names or types;
        // ReturnViewsAsTables turns every view type into "TABLE".
        if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || (!settings.ReturnSchema || settings.ReturnViewsAsTables))
        {
          int index = 0;
          for (int length = results.R(); index < length; ++index)
          {
            TableInfo tableInfo = results.S(index);
            string catalogName = tableInfo.GetCatalogName();
            string schemaName = tableInfo.GetSchemaName();
            string tableName = tableInfo.GetTableName();
            string tableType = tableInfo.GetTableType();
            bool changed = false;
            if (!settings.ReturnCatalog && catalogName != null)
            {
              catalogName = (string) null;
              changed = true;
            }
            if (!settings.ReturnSchema && schemaName != null)
            {
              schemaName = (string) null;
              changed = true;
            }
            if (settings.UpperCaseIdentifiers)
            {
              catalogName = StringUtil.ca(catalogName);
              schemaName = StringUtil.ca(schemaName);
              tableName = StringUtil.ca(tableName);
              changed = true;
            }
            if (settings.ReturnViewsAsTables && StringUtil.ef((Array) this.connection.GetTableTypeExtension().GetViewTypes(), tableType))
            {
              tableType = "TABLE";
              changed = true;
            }
            if (changed)
            {
              TableInfo updated = EvdeFen.Sql.TableInfo.CreateFrom(tableInfo, catalogName, schemaName, tableName, tableType, tableInfo.GetProperties(), tableInfo.GetRemark(), tableInfo.GetIsHidden());
              results.p(index, updated);
            }
          }
        }
        // A request for exactly "TABLE" with ReturnViewsAsTables also appends the views, which the
        // pass above has already retyped.
        if (settings.ReturnViewsAsTables && tableTypes != null && tableTypes.Length == 1 && StringUtil.eq("TABLE", tableTypes[0]))
          results.B(this.ReadTables(catalog, schema, table, this.connection.GetTableTypeExtension().GetViewTypes()));
        return results.g();
      }

      /// <summary>
      /// Adds the listed names as TableInfo entries and reports whether "*" was present. An entry
      /// is kept only when its catalog and schema qualifiers, if any, match the caller's values in
      /// multi-catalog or multi-schema mode, or the connection's values otherwise. Missing parts
      /// are filled from the connection.
      /// </summary>
      private bool AddFilteredTables(string filter, TableRegistry tables, bool isTable, string catalog, string schema)
      {
        if (StringUtil.IsEmpty(filter))
          return false;
        bool multipleCatalogs = this.connection.GetBoolOptionOrDefault(DbOptions.SupportsMultipleCatalogs, false);
        bool multipleSchemas = this.connection.GetBoolOptionOrDefault(DbOptions.SupportsMultipleSchemas, false);
        string catalogName = this.connection.GetCatalogName();
        string schemaName = this.connection.GetSchemaName();
        string expectedCatalog = multipleCatalogs ? catalog : catalogName;
        string expectedSchema = multipleSchemas ? schema : schemaName;
        bool includesAll = false;
        foreach (string entry in StringUtil.G(filter, true, ',', true, true))
        {
          if (entry.Equals("*"))
          {
            includesAll = true;
          }
          else
          {
            string[] parts = ProcedureNameParser.n(new SqlTokenizer(entry));
            if ((parts[0] == null || StringUtil.eq(parts[0], expectedCatalog)) && (parts[1] == null || StringUtil.eq(parts[1], expectedSchema)))
            {
              parts[0] = parts[0] == null ? catalogName : parts[0];
              parts[1] = parts[1] == null ? schemaName : parts[1];
              parts[2] = !this.connection.Settings.UpperCaseIdentifiers ? parts[2] : StringUtil.ca(parts[2]);
              tables.q(new TableInfo(parts[0], parts[1], parts[2], isTable ? "TABLE" : "VIEW", null, (string) null, false, (string) null));
            }
          }
        }
        return includesAll;
      }
    }

    /// <summary>
    /// Snapshot of derived settings. Nullable fields separate a property that was never set from
    /// one explicitly set to a default.
    /// </summary>
    protected internal sealed class ConnectionSettings
    {
      private bool loaded = false;
      public int? DefaultColumnSize;
      public int? DefaultDecimalPrecision;
      public int? DefaultDecimalScale;
      public int? DefaultTimestampScale;
      public int? BooleanColumnSize;
      public int? DateTimeColumnSize;
      public int? TimeColumnSize;
      public int? DateColumnSize;
      public string LogFile;
      public string LogModules;
      public int? Verbosity;
      public int? MaxPrecision;
      public int? MaxKeyColumnSize;
      public bool? IsOffline;
      public bool? IsPassthroughEnabled;
      public bool? DisableTelemetry;
      public bool ReturnCatalog;
      public bool ReturnSchema;
      public bool ReturnViewsAsTables;
      public string TablesFilter;
      public string ViewsFilter;
      public bool UpperCaseIdentifiers;
      public bool ConvertDateTimeToGmt;
      public string UserDefinedViewsPath;

      /// <summary>
      /// Reads everything once; later calls return at once until Reset clears loaded.
      /// </summary>
      public void Load(MongoDbConnection2 connection)
      {
        if (this.loaded)
          return;
        this.DefaultColumnSize = this.ReadInt(connection, "defaultcolumnsize");
        this.DefaultDecimalPrecision = this.ReadInt(connection, "defaultdecimalprecision");
        this.DefaultDecimalScale = this.ReadInt(connection, "defaultdecimalscale");
        this.DefaultTimestampScale = this.ReadInt(connection, "defaulttimestampscale");
        this.BooleanColumnSize = this.ReadInt(connection, "booleancolumnsize");
        this.DateTimeColumnSize = this.ReadInt(connection, "datetimecolumnsize");
        this.DateColumnSize = this.ReadInt(connection, "datecolumnsize");
        this.TimeColumnSize = this.ReadInt(connection, "timecolumnsize");
        this.LogFile = this.ReadLogFile(connection);
        this.LogModules = this.ReadLogModules(connection);
        this.Verbosity = this.ReadInt(connection, "Verbosity");
        this.MaxPrecision = this.ReadInt(connection, "maxprecision");
        this.MaxKeyColumnSize = this.ReadInt(connection, "MaxKeyColumnSize");
        this.IsOffline = this.ReadBool(connection, "offline");
        this.IsPassthroughEnabled = this.ReadBool(connection, ConfigAccess.R.GetConfigAsString(DbOptions.QueryPassthroughAlternativeName, "QueryPassthrough"));
        this.DisableTelemetry = this.ReadBool(connection, "DisableTelemetry");
        // The DisableTelemetry environment variable is consulted only when the property is missing
        // or fails to parse.
        if (!this.DisableTelemetry.HasValue)
          this.DisableTelemetry = this.ReadEnvironmentBool("DisableTelemetry");
        this.ReturnCatalog = connection.GetBoolProperty("ReturnCatalog", true);
        this.ReturnSchema = connection.GetBoolProperty("ReturnSchema", true);
        this.ReturnViewsAsTables = connection.GetBoolProperty("ReturnViewsAsTables", false);
        this.TablesFilter = connection.GetConnectionProperty("Tables");
        this.ViewsFilter = connection.GetConnectionProperty("Views");
        this.UpperCaseIdentifiers = connection.GetBoolProperty("UpperCaseIdentifiers", false);
        this.ConvertDateTimeToGmt = connection.GetBoolProperty("convertdatetimetogmt", false);
        // Without a UserDefinedViews property, the path is UserDefinedViews.json joined to the
        // location by StringUtil.i, or null when there is no location, which disables the
        // user-views layers.
        string location = connection.GetLocationPath();
        this.UserDefinedViewsPath = connection.GetConnectionProperty("UserDefinedViews");
        if (StringUtil.IsEmpty(this.UserDefinedViewsPath))
        {
          if (StringUtil.IsEmpty(location))
            this.UserDefinedViewsPath = (string) null;
          else
            this.UserDefinedViewsPath = StringUtil.i(location, "UserDefinedViews.json");
        }
        this.loaded = true;
      }

      public void Reset()
      {
        this.loaded = false;
      }

      private string ReadLogModules(MongoDbConnection2 connection)
      {
        return connection.GetConnectionProperty("Logmodules");
      }

      /// <summary>
      /// Relative paths, those that StringUtil.cd rejects and that contain no "://", are joined to
      /// the working directory; a failure keeps the path as given.
      /// </summary>
      private string ReadLogFile(MongoDbConnection2 connection)
      {
        string path = connection.GetConnectionProperty("Logfile");
        if (path != null && path.Length > 0 && (!StringUtil.cd(path) && path.IndexOf("://") < 0))
        {
          try
          {
            path = StringUtil.i(connection.GetWorkingDirectory(), path);
          }
          catch (Exception)
          {
          }
        }
        return path;
      }

      /// <summary>
      /// An empty value or a parse exception gives null rather than 0, so callers can apply their
      /// own default.
      /// </summary>
      private int? ReadInt(MongoDbConnection2 connection, string name)
      {
        string connectionProperty = connection.GetConnectionProperty(name);
        if (!StringUtil.IsEmpty(connectionProperty))
        {
          try
          {
            return new int?(StringUtil.eD(connectionProperty, 0));
          }
          catch (Exception)
          {
          }
        }
        return new int?();
      }

      private bool? ReadBool(MongoDbConnection2 connection, string name)
      {
        string connectionProperty = connection.GetConnectionProperty(name);
        if (!StringUtil.IsEmpty(connectionProperty))
        {
          try
          {
            return new bool?(StringUtil.ev(connectionProperty, false));
          }
          catch (Exception)
          {
          }
        }
        return new bool?();
      }

      /// <summary>
      /// Same rules as ReadBool but reads a process environment variable.
      /// </summary>
      private bool? ReadEnvironmentBool(string name)
      {
        string environmentVariable = Environment.GetEnvironmentVariable(name);
        if (!StringUtil.IsEmpty(environmentVariable))
        {
          try
          {
            return new bool?(StringUtil.ev(environmentVariable, false));
          }
          catch (Exception)
          {
          }
        }
        return new bool?();
      }
    }

    /// <summary>
    /// Holds the optional extension instances created once in InitializeExtensions; any of them may
    /// be null.
    /// </summary>
    internal sealed class ExtensionSet
    {
      public IProviderOptionsExtension ProviderOptions;
      public IDataTypeExtension DataTypeExtension;
      public IFunctionResolver FunctionResolverExtension;
      public am ExternalBulkInfo;
      public NameListerBase Capabilities;
    }

    /// <summary>
    /// Rebuilds a connection string from the property table. The flag bits used in Build are 1 to
    /// sort keys, 16 and 32 to mask certificate and credential values, and 256, 512 and 1024 to
    /// skip internal, cache-key and system properties.
    /// </summary>
    internal sealed class ConnectionStringBuilder
    {
      private MongoDbConnection2 connection;
      private TypedHashtable<string, object> properties;
      private int flags;

      public ConnectionStringBuilder(MongoDbConnection2 connection)
      {
        this.connection = connection;
        this.properties = connection.connectionProperties;
      }

      /// <summary>
      /// Used for nested connection strings so they are rendered with the same flags as the outer
      /// one.
      /// </summary>
      private ConnectionStringBuilder(MongoDbConnection2 connection, TypedHashtable<string, object> props, int flags)
      {
        this.connection = connection;
        this.properties = props;
        this.flags = flags;
      }

      public void SetFlags(int flags)
      {
        this.flags = flags;
      }

      /// <summary>
      /// Only string values are written, and "connectionobject" is always left out. Values are
      /// masked before nesting is handled. "cacheconnection" and "other" are parsed and rebuilt
      /// recursively, so their inner secrets are masked too.
      /// </summary>
      public string Build()
      {
        Pq pq = new Pq();
        RowValues keys = new RowValues();
        IHolder keyHolder = this.properties.GetKeyCollection();
        while (keyHolder.lj())
          keys.Add((object) (string) keyHolder.lQ());
        if ((this.flags & 1) > 0)
          keys.Sort();
        for (int index = 0; index < keys.v(); ++index)
        {
          string key = (string) keys.q(index);
          if ((this.flags & 256) <= 0 || !this.connection.IsInternalProperty(key))
          {
            if ((this.flags & 512) <= 0 || !this.connection.IsCacheKeyProperty(key))
            {
              if ((this.flags & 1024) <= 0 || !this.connection.IsSystemProperty(key))
              {
                object obj = this.properties.Get(key);
                if (obj is string && !key.Equals("connectionobject"))
                {
                  string value = (string) obj;
                  if ((this.flags & 16) > 0 && this.connection.IsSecretProperty(key))
                    value = "*****";
                  if ((this.flags & 32) > 0 && this.connection.IsCredentialProperty(key))
                    value = "*****";
                  if (StringUtil.eq("cacheconnection", key) || StringUtil.eq("other", key))
                    value = new MongoDbConnection2.ConnectionStringBuilder(this.connection, this.ParseNested(value), this.flags).Build();
                  pq.k(key, value);
                }
              }
            }
          }
        }
        return pq.J();
      }

      /// <summary>
      /// A parse failure returns the pairs read so far instead of throwing, so a malformed nested
      /// value is shortened, not fatal.
      /// </summary>
      private TypedHashtable<string, object> ParseNested(string text)
      {
        TypedHashtable<string, object> parsed = new TypedHashtable<string, object>();
        try
        {
          LicenseTokenReader reader = new LicenseTokenReader(text);
          LicenseToken token;
          while ((token = reader.B()) != null)
            parsed.Replace(token.I, token.j);
        }
        catch (Exception)
        {
        }
        return parsed;
      }
    }
  }
}
