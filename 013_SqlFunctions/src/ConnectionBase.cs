/*
 * Implements a connection that holds string connection properties, opens and closes a lazily
 * created data access, and serves catalog, schema, table, view, column, index and procedure
 * metadata. SetConnectionPropertyValue stores properties under lower-cased, whitespace-free keys,
 * and every change clears the cached ConnectionSettings so the next Load rereads them. Open runs
 * OpenCore, which loads the property sources, validates the location, sets up the logger and data
 * access, connects, and marks the connection open only as its last step; Close disconnects, and
 * ResetConnectionState drops nearly all per-connection state. Metadata requests pass through the
 * Query*Infos helpers, which fetch from a layered metadata access whose MetadataProxy logs each
 * call and applies the case and catalog/schema rules, then filter and sort locally with LIKE
 * patterns. Provider options come from an optional extension first and from the global
 * configuration otherwise.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace SqlFunctions {

  /// <summary>
  /// Connection component.
  ///
  /// Once connected, statements do their work in the context of this
  /// connection, which also serves the metadata of the data source.
  /// </summary>
  internal abstract class ConnectionBase : IConnectionExt, IDataConnection, IErrorReporter {

    //
    // Internal members
    //
    private static TypedHashtable<string, bool> reservedWords;
    /// <summary>
    /// Built in the constructor with this connection. It supplies the cache provider name and
    /// connection string for CreateCacheAccess and the path used as the driver location, validates
    /// its settings during open, and closes its connections on reset.
    /// </summary>
    protected internal CacheManager2 DriverConfig;
    /// <summary>
    /// Created on first use by GetDataAccess, EnsureDataAccess or ConnectDataAccess. It stays null
    /// after a failed creation so the next call tries again, and ResetConnectionState drops it.
    /// </summary>
    private IDataAccess dataAccess;
    /// <summary>
    /// Built once by GetMetadataAccess as a layered wrapper around the data access. Reset clears
    /// its cache entry and sets this back to null, so the next metadata request rebuilds the chain.
    /// </summary>
    private MetadataCacheAccess metadataAccess;
    /// <summary>
    /// Chosen once in the constructor by InitializeDialect and never cleared by
    /// ResetConnectionState, so it survives Close.
    /// </summary>
    private Dialect dialect;
    private ILogger logger;
    /// <summary>
    /// Created on demand by GetSettings; a reset calls Reset on it rather than discarding it.
    /// </summary>
    private ResultState resultState;
    private BulkRowsTable bulkRowsTable;
    /// <summary>
    /// Created by the first CreateCacheAccess call; ResetConnectionState disconnects every data
    /// access it made and then drops it.
    /// </summary>
    private DataAccessFactory dataAccessFactory;
    private ITransformListener transformListener;
    /// <summary>
    /// Built in the constructor, cleared on reset, and rebuilt lazily by GetDbOptionDefinition.
    /// </summary>
    private DbOption dbOption;
    /// <summary>
    /// Connection-wide function registry; statement-bound resolvers and child registries are
    /// derived from it, and RegisterFunction adds session functions to it.
    /// </summary>
    private SqlFunctionResolver functionResolver;
    /// <summary>
    /// Converter using the configured format culture, built lazily by GetCache and dropped on
    /// reset.
    /// </summary>
    private ValueConverter connectionConverter;
    /// <summary>
    /// Converter using the current culture, built lazily by GetCache2 and dropped on reset.
    /// </summary>
    private ValueConverter defaultConverter;
    /// <summary>
    /// Cached view of the connection properties; Load reads them only once until
    /// SetConnectionPropertyValue or LoadDynamicPropertyDefaults calls Reset.
    /// </summary>
    private ConnectionSettings settings;
    private ISession session;
    /// <summary>
    /// Assigned first in the constructor because GetDbOption reads its providerOptions slot on
    /// every option lookup.
    /// </summary>
    private ExtensionHolder extensions;
    /// <summary>
    /// Loaded once by GetExtensionColumns; stays null when the flag is off or the description
    /// yields no rows.
    /// </summary>
    private ColumnInfoCollection extensionColumns;
    private string alternateLocation;
    private string defaultLocation;

    /// <summary>
    /// Each concrete connection supplies its own field factory.
    /// </summary>
    public abstract IFieldFactory CreateProvider();

    /// <summary>
    /// Connection constructor.
    /// </summary>
    public ConnectionBase() : this(null) {
    }

    public int connectionIndex = -1;
    /// <summary>
    /// SetConnectionPropertyValue lower-cases keys and strips their whitespace, so "Data Source" is
    /// stored under "datasource"; GetPropertyValue lower-cases lookups the same way but does not
    /// strip whitespace.
    /// </summary>
    protected internal TypedHashtable<string, object> connectionProperties = new TypedHashtable<string, object>();
    /// <summary>
    /// Carries the label given to the constructor, the two cultures set in OpenCore, and the types
    /// that InstantiateDataAccess and InitializeDialect read.
    /// </summary>
    protected internal CultureSettings metadataFilters = new CultureSettings();
    /// <summary>
    /// Unique per instance; InitializeLogger uses it to name the sink-only log target when no log
    /// file is set.
    /// </summary>
    private string instanceTag = IdGenerator.CreateUniqueKey();
    /// <summary>
    /// Assigned from a process-wide counter in the constructor, so connections get "1", "2" and so
    /// on in creation order. It tags each log line and answers the "_userconnection" property.
    /// </summary>
    private string connectionId = null;
    /// <summary>
    /// Set true only as the final step of OpenCore and false by ResetConnectionState;
    /// GetCatalogName and GetSchemaName fall back to defaults only while it is false.
    /// </summary>
    private bool isOpen = false;
    private ILineWriter traceSink = null;
    private IPathWriter pathWriter = null;
    private IDefaultProvider queryStrategy = null;
    private IOptionSource profileSource = null;
    /// <summary>
    /// Defaults that InitializeValueModes replaces when the emptyvaluemode or nullvaluemode
    /// property is present.
    /// </summary>
    internal NullHandlingMode emptyValueMode = NullHandlingMode.ReadAsEmpty;
    internal NullHandlingMode nullValueMode = NullHandlingMode.ReadAsNull;
    private bool deferredOpen = false;
    private ResultSetBase2 openStream = null;
    /// <summary>
    /// Used by SetConnectionPropertyValue to remove every whitespace run from property keys.
    /// </summary>
    private Regex whitespace = new Regex("\\s+");

    /// <summary>
    /// Connection constructor.
    ///
    /// Sets optional initialization steps for the connection component.
    /// </summary>
    public ConnectionBase(string name) {
      // Extensions must exist before any option lookup, because GetDbOption, used by
      // InitializeDialect and much else, reads extensions.providerOptions without checking the
      // holder for null.
      InitializeExtensions();
      InitializeDialect();
      // The id comes from an atomic increment of a static counter, so concurrent constructions
      // still receive distinct ids.
      connectionId = NextConnectionId();
      DriverConfig = new CacheManager2(this);
      functionResolver = new SqlFunctionResolver(this);
      // The name passed to the constructor becomes the label that Open later logs as the edition.
      metadataFilters.SetLabel(name);
      settings = new ConnectionSettings();
      // The option definition is built here, and GetDbOptionDefinition builds it again lazily
      // after a reset has cleared it.
      dbOption = ProviderConfiguration.ConfigReader.Build();
    }

    //
    // Connection interface
    //

    /// <summary>
    /// Get the active catalog name.
    /// </summary>
    public string GetCatalogName() {
      string name;
      // When the provider names a property that holds the catalog, that property is read instead
      // of "catalog"; SetConnectionPropertyValue also mirrors its value into "catalog".
      string catalogProperty = GetDbOptionString(DbOptions.CatalogProperty);
      if (Utilities.IsNullOrEmpty(catalogProperty))
        name = GetConnectionProperty("catalog");
      else
        name = GetConnectionProperty(catalogProperty);

      //
      // - Default to the configured DefaultCatalog.
      // - Otherwise, default to 'EvdeFen'.
      //
      if (!isOpen && name == null) {
        string defaultCatalog = GetDbOptionString(DbOptions.DefaultCatalog);
        if (!Utilities.IsNullOrEmpty(defaultCatalog))
          name = defaultCatalog;
        else
          name = "EvdeFen";
      }

      // An open connection with no catalog property ends here with null turned into an empty
      // string, so this method never returns null.
      if (Utilities.IsNullOrEmpty(name))
        name = "";

      //
      // Uppercase if necessary.
      //
      if (IsUpperCaseIdentifiers())
        name = name.ToUpper();

      // UpperCaseIdentifiers is applied after the defaults, so the fallback names are upper-cased
      // as well.
      return name;
    }

    /// <summary>
    /// Get the active schema name.
    /// </summary>
    public string GetSchemaName() {
      // A non-empty schema from GetSchemaFromProfile wins. That method returns an empty string
      // whenever AllowMultipleSchemas is off, which sends the lookup on to the properties.
      string name = GetSchemaFromProfile();
      if (name == null || name.Length == 0) {
        // Unlike GetCatalogName, this reads the name of the schema property straight from the
        // global configuration and does not consult the provider options extension.
        string schemaProperty = ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.SchemaProperty);
        if (Utilities.IsNullOrEmpty(schemaProperty))
          name = GetConnectionProperty("schema");
        else
          name = GetConnectionProperty(schemaProperty);
      }

      // While closed, a missing schema falls back to the fixed default schema name; once open, a
      // missing schema stays null, so callers must handle null here.
      if (!isOpen && name == null) {
        name = "Snowflake";
      }

      // Upper-casing skips null so that ToUpper is never called on it.
      if (IsUpperCaseIdentifiers() && name != null)
        name = name.ToUpper();
      return name;
    }

    /// <summary>
    /// The connection is connected once it has been opened.
    /// </summary>
    public bool IsConnected() {
      return isOpen;
    }

    protected internal void CloseStream() {
      // Close errors from the stream are ignored and the reference is cleared either way, so a
      // failing stream cannot block Close.
      if (openStream != null) {
        try {
          openStream.Close();
        }
        catch (Exception) {
        }
        openStream = null;
      }
    }

    /// <summary>
    /// Open the connection.
    /// </summary>
    public virtual void Open() {
      TextBuilder message = new TextBuilder();
      // The label given to the constructor is added to the log message as the edition, but only
      // when it is non-empty.
      string edition = metadataFilters.GetLabel();
      bool hide;
      bool mask;
      try {
        // Any failure in OpenCore leaves isOpen false, because OpenCore sets it only as its last
        // step.
        OpenCore();
      }
      catch (Exception e) {
        // On failure the connection string is logged at level 0. HideConnectionStringInLog
        // (default false) replaces it entirely, and MaskSensitiveConnectionProperties (default
        // true) redacts sensitive values through BuildConnectionString.
        hide = GetFlag("HideConnectionStringInLog", false);
        mask = GetFlag("MaskSensitiveConnectionProperties", true);
        message.Append("Failed to open Snowflake connection. Version: [19.0.7207.0].");
        if (!Utilities.IsNullOrEmpty(edition)) {
          message.Append(" Edition: [" + edition + "].");
        }
        LogMessage(message.ToString(), 0);
        LogMessage("Connection String: " + (hide ? "***connection string masked***" : BuildConnectionString(false, mask)), 0);
        // A DetailedException is rethrown unchanged, keeping its stack; any other exception is
        // wrapped as a ConnectionException with the formatted message.
        if (e is DetailedException)
          throw;
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }

      // The flags are read again after a successful open because OpenCore may have changed the
      // properties, for example through profile blocks or the runtime settings file.
      hide = GetFlag("HideConnectionStringInLog", false);
      mask = GetFlag("MaskSensitiveConnectionProperties", true);

      // Log success to the log file.
      message.Append(MessageCatalog.Format("Opened {0} connection. Version: {1}.", new object[] { "Snowflake", "19.0.7207.0" }));
      if (!Utilities.IsNullOrEmpty(edition)) {
        message.Append(" ").Append(MessageCatalog.Format("Edition: [{0}].", new object[] { edition }));
      }
      LogMessage(message.ToString(), 1);
      LogMessage(MessageCatalog.Format("Connection String: {0}", new object[] { hide ? "***connection string masked***" : BuildConnectionString(false, mask) }), 1);

      // With ConnectOnOpen set, a test call runs after the success messages are logged; its
      // failure propagates out of Open even though the connection is already marked open.
      if (GetFlag("ConnectOnOpen", false))
        TestConnection();
    }

    /// <summary>
    /// Close the connection and the underlying logger.
    /// </summary>
    public virtual void Close() {
      // The stream is closed first and its errors are ignored.
      CloseStream();
      try {
        // Disconnect and reset run only for an open connection. DisconnectDataAccess logs and
        // swallows its own errors, so a failure caught here comes from ResetConnectionState.
        if (isOpen) {
          DisconnectDataAccess();
          ResetConnectionState();
        }
      }
      catch (Exception e) {
        LogMessage("Failed to close Snowflake connection. " + Utilities.GetExceptionMessage(e), 1);
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }

      // The close message is logged before the logger is released so it still reaches the log.
      LogMessage(MessageCatalog.Format("Closed {0} connection.", new object[] { "Snowflake" }), 1);
      // Only a LoggerBase is explicitly closed; the logger is then dropped either way, and
      // GetLogger may build a new one later.
      if (logger != null) {
        if (logger is LoggerBase) {
          ((LoggerBase)logger).Close();
        }
        logger = null;
      }
    }

    /// <summary>
    /// Test the connection.
    /// </summary>
    public void TestConnection() {
      // GetDataAccess returns null when creation failed; the call then fails inside the try and
      // surfaces wrapped like any other error.
      IDataAccess access = GetDataAccess();
      try {
        access.TestConnection();
      }
      catch (Exception e) {
        // The innermost exception is logged at level 1 before it is rethrown or wrapped.
        LogMessage(e, 1);
        if (e is DetailedException)
          throw;
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }
    }

    /// <summary>
    /// Get catalogs from the data source.
    /// </summary>
    public string[] ListCatalogs() {
      string[] values;
      // With multiple catalogs the data source is queried; otherwise a single catalog is
      // synthesized from GetCatalogName, or none at all when ReturnCatalog is false.
      if (GetOptionFlag(DbOptions.SupportsMultipleCatalogs, false)) {
        values = GetMetadataAccess().GetCatalogs();
      }
      else {
        // Settings must be loaded before returnCatalog is read, since a property change may have
        // reset them.
        settings.Load(this);
        if (!settings.returnCatalog) {
          values = new string[0];
        }
        else {
          values = new string[] { GetCatalogName() };
        }
      }
      return values;
    }

    /// <summary>
    /// Get schemas.
    /// </summary>
    public SchemaInfo[] ListSchemas(string catalog) {
      string catalogName = catalog;
      // A null or empty catalog falls back to the current catalog name, if there is one.
      if (Utilities.IsNullOrEmpty(catalogName) && !Utilities.IsNullOrEmpty(GetCatalogName())) {
        catalogName = GetCatalogName();
      }

      // Providers with multiple schemas get the live list from the metadata access.
      if (GetOptionFlag(DbOptions.SupportsMultipleSchemas, false)) {
        return GetMetadataAccess().GetSchemas(catalogName);
      }

      settings.Load(this);
      bool multipleSchemas = GetOptionFlag(DbOptions.AllowMultipleSchemas, false);
      // Without AllowMultipleSchemas the single schema is always the fixed default schema name,
      // whatever the schema property holds.
      string schemaName = multipleSchemas ? GetSchemaName() : "Snowflake";
      // ReturnCatalog or ReturnSchema set to false blanks that part of the single entry, so the
      // result can be one SchemaInfo with both names null.
      return new SchemaInfo[] {
        new SchemaInfo(settings.returnCatalog ? catalogName : null, settings.returnSchema ? schemaName : null, (PropertyMap)null)
      };
    }

    /// <summary>
    /// In QueryTableInfos these flags mean one call with the raw inputs instead of one per schema,
    /// no kind-1001 filter, and no extra sort before the final one.
    /// </summary>
    public virtual TableInfo[] GetTables(string catalog, string schema, string table) {
      RowCacheOptions options = new RowCacheOptions();
      options.EnableRowCache = false;
      options.EnableColumnCache = true;
      options.EnableSchemaCheck = false;
      return GetTableInfos(catalog, schema, table, options);
    }

    /// <summary>
    /// Same flags as GetTables, applied by QueryViewInfos.
    /// </summary>
    public virtual TableInfo[] GetViews(string catalog, string schema, string table) {
      RowCacheOptions options = new RowCacheOptions();
      options.EnableRowCache = false;
      options.EnableColumnCache = true;
      options.EnableSchemaCheck = false;
      return QueryViewInfos(catalog, schema, table, options);
    }

    /// <summary>
    /// CacheOnRead false fetches columns in one call rather than table by table; CacheOnWrite and
    /// CacheOnDelete set to true keep QueryColumnInfos from adding its two extra filters.
    /// </summary>
    public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table) {
      ConnectionOptions2 options = new ConnectionOptions2();
      options.CacheOnRead = false;
      options.CacheOnWrite = true;
      options.CacheOnDelete = true;
      return QueryColumnInfos(catalog, schema, table, options);
    }

    /// <summary>
    /// Get the indices for the given table.
    /// </summary>
    public virtual IndexInfo[] ListIndexes(string catalog, string schema, string table) {
      // Compress false means a single index call even without a table; Encrypt false makes the
      // internal column lookup add its kind-1001 filter; Verbose false skips the final sort.
      BinaryOptions options = new BinaryOptions();
      options.Compress = false;
      options.Encrypt = false;
      options.Verbose = false;
      return QueryIndexInfos(catalog, schema, table, options);
    }

    /// <summary>
    /// StrictMode false makes one procedure call rather than one per schema; CaseSensitive true
    /// avoids the extra name filter; TrimValues false skips sorting.
    /// </summary>
    public virtual SpInfo[] GetProcedures(string catalog, string schema, string name) {
      SqlSyntaxOptions options = new SqlSyntaxOptions();
      options.StrictMode = false;
      options.CaseSensitive = true;
      options.TrimValues = false;
      return QuerySpInfos(catalog, schema, name, options);
    }

    /// <summary>
    /// UseIndex false requests parameters in one call, which makes DeferLoad irrelevant; ShowHidden
    /// true means no Direction filter is added.
    /// </summary>
    public virtual SpParameterInfo[] ListAllProcedureParameters(string catalog, string schema, string name) {
      DisplayOptions options = new DisplayOptions();
      options.UseIndex = false;
      options.DeferLoad = true;
      options.ShowHidden = true;
      return QuerySpParameterInfos(catalog, schema, name, options);
    }

    /// <summary>
    /// Get the parameters for a stored procedure.
    /// </summary>
    public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string name) {
      // Differs from ListAllProcedureParameters only in ShowHidden false, which adds a Direction
      // filter built from a fixed pattern text.
      DisplayOptions options = new DisplayOptions();
      options.UseIndex = false;
      options.DeferLoad = true;
      options.ShowHidden = false;
      return QuerySpParameterInfos(catalog, schema, name, options);
    }

    //
    // Extended metadata methods
    //

    public TableInfoCollection GetTableResults(string catalog, string schema, string table) {
      // Expanded false sets EnableColumnCache false in QueryTables, so the kind-1001 filter is
      // added.
      return QueryTables(catalog, schema, table, false);
    }

    /// <summary>
    /// Gets a list of the tables in the given schema.
    /// </summary>
    public TableInfoCollection QueryTables(string catalog, string schema, string table, bool expanded) {
      // ExpandCatalogSchemas (default true) turns on per-schema fetching, expanded decides whether
      // the kind-1001 filter is skipped, and SortTables (default true) adds a sort before the
      // final one.
      RowCacheOptions options = new RowCacheOptions();
      options.EnableRowCache = GetOptionFlag(DbOptions.ExpandCatalogSchemas, true);
      options.EnableColumnCache = expanded;
      options.EnableSchemaCheck = ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SortTables, true);
      // Every failure, including an existing DetailedException, is wrapped again as a
      // ConnectionException.
      try {
        return new TableInfoCollection(GetTableInfos(catalog, schema, table, options));
      }
      catch (Exception e) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }
    }

    public TableInfoCollection ListTables(string catalog, string schema, string view) {
      return QueryViews(catalog, schema, view, false);
    }

    /// <summary>
    /// Gets a list of the views in the given schema.
    /// </summary>
    public TableInfoCollection QueryViews(string catalog, string schema, string view, bool expanded) {
      // Mirrors QueryTables, but for views.
      RowCacheOptions options = new RowCacheOptions();
      options.EnableRowCache = GetOptionFlag(DbOptions.ExpandCatalogSchemas, true);
      options.EnableColumnCache = expanded;
      options.EnableSchemaCheck = ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SortTables, true);
      try {
        return new TableInfoCollection(QueryViewInfos(catalog, schema, view, options));
      }
      catch (Exception e) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }
    }

    public ProcedureInfoList GetProcedureSet(string catalog, string schema, string name) {
      return QueryProcedureSet(catalog, schema, name, false);
    }

    public ParameterInfoList GetParameterSet(string catalog, string schema, string name) {
      // UseIndex true fetches parameters procedure by procedure when no single name is given;
      // DeferLoad false makes that procedure listing add its extra name filter; ShowHidden true
      // adds no Direction filter.
      DisplayOptions options = new DisplayOptions();
      options.UseIndex = true;
      options.DeferLoad = false;
      options.ShowHidden = true;
      try {
        return new ParameterInfoList(QuerySpParameterInfos(catalog, schema, name, options));
      }
      catch (Exception e) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }
    }

    public ParameterInfoList GetParameterSetRaw(string catalog, string schema, string name) {
      // Same as GetParameterSet but with ShowHidden false, which adds the Direction filter.
      DisplayOptions options = new DisplayOptions();
      options.UseIndex = true;
      options.DeferLoad = false;
      options.ShowHidden = false;
      try {
        return new ParameterInfoList(QuerySpParameterInfos(catalog, schema, name, options));
      }
      catch (Exception e) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }
    }

    public ColumnInfoCollection GetColumnSet(string catalog, string schema, string table) {
      // Pseudo columns are requested, so QueryColumnInfos skips its kind-1002 filter.
      return QueryColumns(catalog, schema, table, true);
    }

    /// <summary>
    /// Gets a list of the columns on the given table.
    /// </summary>
    public ColumnInfoCollection QueryColumns(string catalog, string schema, string table, bool returnPseudoColumns) {
      // A table reference is reduced by GetBaseTableName before the lookup; null passes through
      // and means every table.
      table = table != null ? SqlMetadataHelper.GetBaseTableName(table) : table;
      ConnectionOptions2 options = new ConnectionOptions2();
      // With no table name, CacheOnRead true lists tables and views and fetches their columns one
      // by one when ExpandCatalogSchemas is on. CacheOnWrite false adds the kind-1001 filter, and
      // CacheOnDelete follows returnPseudoColumns.
      options.CacheOnRead = true;
      options.CacheOnWrite = false;
      options.CacheOnDelete = returnPseudoColumns;
      try {
        return new ColumnInfoCollection(QueryColumnInfos(catalog, schema, table, options));
      }
      catch (Exception e) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }
    }

    /// <summary>
    /// Gets a list of the indexes in the given schema.
    /// </summary>
    public IndexInfoCollection GetIndexSet(string catalog, string schema, string table) {
      // The same base-name reduction as in QueryColumns, with null kept as null.
      table = table == null ? null : SqlMetadataHelper.GetBaseTableName(table);
      BinaryOptions options = new BinaryOptions();
      options.Compress = false;
      options.Encrypt = false;
      // Verbose true sorts the resulting index list.
      options.Verbose = true;
      try {
        return new IndexInfoCollection(QueryIndexInfos(catalog, schema, table, options));
      }
      catch (Exception e) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }
    }

    /// <summary>
    /// Gets the key and foreign key columns of the given table.
    /// </summary>
    public ColumnFilter GetForeignKeyColumns(string catalog, string schema, string table) {
      // Uses GetColumnSet, so pseudo columns are included in the scan.
      ColumnInfoCollection columns = GetColumnSet(catalog, schema, table);
      ItemList<ColumnInfo> keyInfos = new ItemList<ColumnInfo>();

      for (int i = 0; i < columns.GetCount(); i++) {
        ColumnInfo columnInfo = columns.GetColumn(i);
        bool keyColumn = columnInfo.GetIsKey();
        string reference = columnInfo.GetReference();
        // A reference must contain a dot to name both table and column. For example, "Orders.Id"
        // passes, while "Orders" throws and stops the whole scan.
        bool foreignKeyColumn = !Utilities.IsNullOrEmpty(reference);
        if (foreignKeyColumn && reference.IndexOf('.') == -1) {
          throw ErrorFactory.Create("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[] { reference });
        }
        // Primary key columns and referencing columns are both kept, in column order.
        if (keyColumn || foreignKeyColumn) {
          keyInfos.Add(columnInfo);
        }
      }

      return new ColumnFilter(keyInfos.ToArrayOf(typeof(ColumnInfo)));
    }

    public BulkRowsTable GetQueryCache() {
      if (bulkRowsTable == null)
        return new BulkRowsTable(this);
      return bulkRowsTable;
    }

    /// <summary>
    /// Creates the data access of the cache database.
    /// </summary>
    public IDataAccess CreateCacheAccess(bool createNew) {
      // The factory is kept across calls so that GetOrCreateDataAccess can return an instance it
      // already made; ResetConnectionState drops it.
      if (dataAccessFactory == null) {
        dataAccessFactory = new DataAccessFactory(this);
      }
      // The provider name and the connection string must both be configured; each missing one
      // raises its own CacheException before any properties are built.
      string providerName = GetDriverConfig().GetProviderName();
      if (Utilities.IsNullOrEmpty(providerName)) {
        throw ErrorFactory.Create("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
      }
      string cacheConnection = GetDriverConfig().GetConnectionString();
      if (Utilities.IsNullOrEmpty(cacheConnection)) {
        throw ErrorFactory.Create("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
      }

      PropertyMap properties = new PropertyMap();
      // Settings are parsed from the full connection string; if parsing fails, the defaults of a
      // fresh CacheSettings are used.
      CacheSettings info = GetConnectionInfo();
      // string.Concat turns a value into its text form, for example a true flag into "True";
      // SetOrRemove removes entries whose value is null instead of storing them.
      SetOrRemove(properties, "storegmtdatetime", string.Concat(info.StoreGmtDateTime));
      SetOrRemove(properties, "datetimestringformat", GetConnectionProperty("DateTimeStringFormat"));
      SetOrRemove(properties, "booleanasbit", GetConnectionProperty("BooleanAsBit"));
      SetOrRemove(properties, "ignoretypeerrors", GetConnectionProperty("ignoretypeerrors"));
      SetOrRemove(properties, "providername", providerName);
      SetOrRemove(properties, "connectionstring", cacheConnection);
      SetOrRemove(properties, "commandtimeout", string.Concat(info.CommandTimeout));
      SetOrRemove(properties, "tablenamemaxsize", string.Concat(info.ColumnNameMaxSize));
      SetOrRemove(properties, "replaceinvaliddateswithnull", string.Concat(info.ReplaceInvalidDatesWithNull));
      SetOrRemove(properties, "bytespercharacter", string.Concat(info.BytesPerCharacter));
      // Identifier case options are passed only when the parsed settings report that they were
      // given.
      if (info.HasLowerCaseIdentifierOption) {
        SetOrRemove(properties, "storeslowercaseidentifiers", string.Concat(info.StoresLowerCaseIdentifiers));
      }
      if (info.HasUpperCaseIdentifierOption) {
        SetOrRemove(properties, "storesuppercaseidentifiers", string.Concat(info.StoresUpperCaseIdentifiers));
      }
      SetOrRemove(properties, "schema", GetCacheSchema());

      // createNew forces a separate data access; otherwise the factory may return one it already
      // made.
      if (createNew)
        return dataAccessFactory.CreateDataAccess(providerName, properties);
      return dataAccessFactory.GetOrCreateDataAccess(providerName, properties);
    }

    public TypedHashtable<string, ColumnInfoCollection> GetStatementTables(SqlStatement statement) {
      // A null statement yields an empty map without touching the metadata.
      if (statement == null)
        return new TypedHashtable<string, ColumnInfoCollection>();
      TypedHashtable<string, ColumnInfoCollection> tables = new TypedHashtable<string, ColumnInfoCollection>();
      // The map is keyed by lower-cased valid table names and filled recursively through CTEs,
      // derived tables and joins.
      CollectTableColumns(statement, tables);
      return tables;
    }

    public ResultState GetSettings() {
      // Created once and reused; ResetConnectionState resets it instead of replacing it.
      if (resultState == null) {
        resultState = new ResultState(this);
      }
      return resultState;
    }

    public ItemList<string> ListConnectionPropertyNames() {
      ItemList<string> names = new ItemList<string>();
      // Keys are pulled from the holder while IsDirty reports true; they come back lower-cased, as
      // stored.
      IObjectHolder keys = connectionProperties.GetKeyList();
      while (keys.IsDirty()) {
        names.Add((string)keys.GetObject());
      }
      return names;
    }

    public void SetConnectionProperty(string name, string value) {
      // Once connected, only names starting with an underscore can be changed; other changes are
      // ignored without an error.
      if (!IsConnected() || name == null || name.StartsWith("_")) {
        SetConnectionPropertyValue(name, value);
      }
    }

    public string GetConnectionProperty(string name) {
      // Non-string values, such as objects stored directly, read back as null here.
      object value = GetPropertyValue(name);
      if (value is string)
        return (string)value;
      return null;
    }

    public object GetPropertyValue(string name) {
      // Lookups lower-case the name but do not strip its whitespace, so a name containing
      // whitespace will not match a key stored with the whitespace removed.
      string key = Utilities.ToLowerInvariantCulture(name);
      if (connectionProperties.ContainsKey(key)) {
        return connectionProperties.GetItem(key);
      }
      // Two virtual names are answered only when no stored property exists: "_userconnection"
      // gives the connection id, and "_defaultlocation" gives the Location property or else the
      // directory of the driver location.
      if (Utilities.EqualsInvariant("_userconnection", name)) {
        return connectionId;
      }
      if (Utilities.EqualsInvariant("_defaultlocation", name)) {
        string location = GetConnectionProperty("Location");
        if (location == null || location.Length == 0) {
          // If the directory of the driver location cannot be computed, the location is returned
          // as it was, null or empty.
          try {
            location = new FileHandle(GetDriverLocation()).GetDirectoryName();
          }
          catch (Exception) {
          }
        }
        else if (location.StartsWith("file://")) {
          // A file URL is converted to a local path.
          location = Utilities.ToLocalPath(location);
        }
        return location;
      }
      return null;
    }

    public bool GetFlag(string name, bool defaultValue) {
      try {
        // Parsing failures that raise DetailedException fall back to the default, so an unparsable
        // value behaves like a missing one.
        return Utilities.ParseBoolStrict(GetConnectionProperty(name), defaultValue);
      }
      catch (DetailedException) {
        return defaultValue;
      }
    }

    public int GetIntOption(string name, int defaultValue) {
      try {
        // Same fallback rule, for integers.
        return Utilities.ParseIntOrDefault(GetConnectionProperty(name), defaultValue);
      }
      catch (DetailedException) {
        return defaultValue;
      }
    }

    public void SetDeferredOpen(bool value) {
      deferredOpen = value;
    }

    public bool GetDeferredOpen() {
      return deferredOpen;
    }

    public void SetTraceSink(ILineWriter sink) {
      // An existing LoggerBase gains the sink as a subscriber; otherwise the logger is rebuilt so
      // the new sink gets a log target.
      traceSink = sink;
      if (logger is LoggerBase) {
        ((LoggerBase)logger).Subscribe(sink);
      }
      else {
        InitializeLogger();
      }
    }

    public void LogMessage(string message, int level) {
      // Logging never throws; any error while getting the logger or writing is swallowed.
      try {
        ILogger log = GetLogger();
        if (log != null) {
          // Each line is tagged with the connection id, for example "[Connection: 3]", followed by
          // a tab and the message.
          log.Log(level, "", "[Connection: {0}]\t{1}", new string[] { connectionId, message });
        }
      }
      catch (Exception) {
      }
    }

    public void LogMessage(Exception exception, int level) {
      try {
        ILogger log = GetLogger();
        if (log != null) {
          Exception inner = exception;
          // Only the innermost exception of the chain is logged.
          while (inner.InnerException != null) {
            inner = inner.InnerException;
          }
          log.LogException(level, "", inner);
        }
      }
      catch (Exception) {
      }
    }

    public void StartTransaction() {
      // The transaction and isolation calls share one pattern: get the data access, then wrap any
      // failure, including one caused by a null access, as a ConnectionException.
      IDataAccess access = GetDataAccess();
      try {
        access.BeginTransaction();
      }
      catch (Exception e) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }
    }

    public void CommitWork() {
      IDataAccess access = GetDataAccess();
      try {
        access.CommitTransaction();
      }
      catch (Exception e) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }
    }

    public void RollbackWork() {
      IDataAccess access = GetDataAccess();
      try {
        access.RollbackTransaction();
      }
      catch (Exception e) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }
    }

    public void SetIsolation(int level) {
      IDataAccess access = GetDataAccess();
      try {
        access.SetIsolationLevel(level);
      }
      catch (Exception e) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }
    }

    public CultureSettings GetMetadataOptions() {
      return metadataFilters;
    }

    public Dialect GetDialect() {
      return dialect;
    }

    public virtual IDataAccess GetDataAccess() {
      // Lazy creation: a failure is logged at level 1 and null is returned, so callers must cope
      // with null, and the next call tries again.
      if (dataAccess == null) {
        try {
          dataAccess = CreateDataAccess();
        }
        catch (Exception e) {
          LogMessage(Utilities.GetExceptionMessage(e), 1);
        }
      }
      return dataAccess;
    }

    public virtual IDataAccess CreateDataAccess() {
      DataAccessOptions options;
      // The supportenhancedsql flag selects the enhanced query options; without it the default
      // options are used.
      if (GetFlag("supportenhancedsql", false))
        options = DataAccessOptions.EnhancedQuery;
      else
        options = DataAccessOptions.Default;
      return InstantiateDataAccess(options);
    }

    public IDataAccess InstantiateDataAccess(DataAccessOptions options) {
      // An entity type from the metadata options takes precedence over the provider configuration.
      Type type = GetMetadataOptions().GetEntityType();
      if (type != null) {
        // The first public constructor with one parameter whose type is IDataConnection or
        // implements it receives this connection; without such a constructor, the parameterless
        // one is used.
        foreach (ConstructorInfo constructor in type.GetConstructors()) {
          ParameterInfo[] parameters = constructor.GetParameters();
          if (parameters.Length == 1 && typeof(IDataConnection).IsAssignableFrom(parameters[0].ParameterType)) {
            return (IDataAccess)constructor.Invoke(new object[] { this });
          }
        }
        return (IDataAccess)Activator.CreateInstance(type);
      }
      // With no entity type, the provider configuration builds the data access.
      return ProviderConfiguration.CreateDataAccess(this, options);
    }

    public string GetConnectionId() {
      return connectionId;
    }

    public SqlFunctionResolver CreateFunctionRegistry() {
      // The child registry is built over the connection-wide resolver.
      return new SqlFunctionResolver(this, functionResolver);
    }

    public IFunctionResolver GetFunctionResolver(SqlStatement statement) {
      // Without a statement the shared resolver itself is returned; with one, WithStatement
      // derives a resolver bound to it.
      if (statement == null)
        return functionResolver;
      return functionResolver.WithStatement(statement);
    }

    public ILogger GetLogger() {
      // A TargetLogger is built only when no logger exists and pathWriter is set; otherwise the
      // current logger, possibly null, is returned.
      if (logger == null && pathWriter != null) {
        logger = new TargetLogger(pathWriter, GetVerbosity());
      }
      return logger;
    }

    public ValueConverter GetCache2() {
      // Built once with the current culture that OpenCore stores in metadataFilters, and dropped
      // on reset.
      if (defaultConverter == null) {
        defaultConverter = ValueConverter.CreateDefault(this);
        defaultConverter.SetCulture(metadataFilters.GetCulture());
      }
      return defaultConverter;
    }

    public ValueConverter GetCache() {
      // Built once with the format culture, taken from the culture property or the CultureName
      // option.
      if (connectionConverter == null) {
        connectionConverter = ValueConverter.CreateFromConnection(this);
        connectionConverter.SetCulture(metadataFilters.GetFormatCulture());
      }
      return connectionConverter;
    }

    public IOptionSource GetProfileSource() {
      return profileSource;
    }

    public void RegisterFunction(IFunction function) {
      functionResolver.AddSessionFunction(function);
    }

    public IQueryEvaluation GetQueryEvaluation() {
      // The QueryEvaluation option may name a type to instantiate; otherwise NewGeneralEvaluation
      // (default false) picks one of two built-in evaluators. A new instance is created and bound
      // to this connection on every call.
      Type type = (Type)GetDbOption(DbOptions.QueryEvaluation);
      IQueryEvaluation evaluation = type == null ? null : (IQueryEvaluation)Activator.CreateInstance(type);
      if (evaluation == null) {
        if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.NewGeneralEvaluation, false))
          evaluation = new QueryCapabilityEvaluator();
        else
          evaluation = new SqlQueryEvaluator2();
      }
      evaluation.SetConnection(this);
      return evaluation;
    }

    public ITransformListener GetConnectionHandler() {
      return transformListener;
    }

    public void SetConnectionHandler(ITransformListener listener) {
      transformListener = listener;
    }

    public void SetAlternateLocation(string location) {
      alternateLocation = location;
    }

    public string GetDefaultLocation() {
      return defaultLocation;
    }

    public void SetDefaultLocation(string location) {
      defaultLocation = location;
    }

    public void SetQueryStrategy(IDefaultProvider strategy) {
      queryStrategy = strategy;
    }

    public IDefaultProvider GetQueryStrategy() {
      return queryStrategy;
    }

    internal ConnectionSettings GetSettings2() {
      settings.Load(this);
      return settings;
    }

    internal CacheManager2 GetDriverConfig() {
      return DriverConfig;
    }

    internal RebuildOptions BuildRebuildOptions() {
      // The identifier quote pattern is set only when both quote characters are configured; for
      // example, "[" and "]" give the pattern "[{0}]".
      RebuildOptions options = RebuildOptions.SQLite;
      string openQuote = ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.IdentifierOpenQuote, (string)null);
      string closeQuote = ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.IdentifierCloseQuote, (string)null);
      if (openQuote != null && closeQuote != null) {
        options.SetIdentifierQuotePattern(openQuote + "{0}" + closeQuote);
      }
      return options;
    }

    internal int GetTimeout() {
      // If parsing the Timeout property throws, 15 is returned.
      int timeout = 15;
      try {
        timeout = ValueParser.ParseInt(GetConnectionProperty("Timeout"));
      }
      catch (Exception) {
      }
      return timeout;
    }

    public string GetLocationPath() {
      string location = GetConnectionProperty("Location");
      // A file URL is converted to a local path before virtual path resolution; a missing location
      // ends up as an empty string.
      string scheme = Utilities.GetUriScheme(location);
      if (Utilities.EqualsIgnoreCase("file", scheme)) {
        location = Utilities.ToLocalPath(location);
      }
      location = Utilities.ResolveVirtualPath(location);
      return location == null ? "" : location;
    }

    public bool IsOffline() {
      settings.Load(this);
      if (settings.queryPassthrough.HasValue)
        return settings.queryPassthrough.Value;
      return false;
    }

    public int GetVerbosity() {
      settings.Load(this);
      // Without a Verbosity property the level is 1.
      if (settings.verbosity.HasValue)
        return settings.verbosity.Value;
      return 1;
    }

    public bool GetQueryPassthrough() {
      settings.Load(this);
      if (settings.offline.HasValue)
        return settings.offline.Value;
      return false;
    }

    public object GetService(Type type) {
      // Each supported service type maps to one extension slot; any other type gives null.
      if (type == typeof(IDataTypeExtension))
        return extensions.dataTypeExtension;
      if (type == typeof(IProviderOptionsExtension))
        return extensions.providerOptions;
      if (type == typeof(IFunctionResolver))
        return extensions.functionResolver;
      if (type == typeof(IColumnSchema))
        return extensions.bulkInfoColumns;
      return null;
    }

    public IDataTypeExtension GetDataTypeExtension() {
      return extensions.dataTypeExtension;
    }

    public IColumnSchema GetBulkInfoColumns() {
      return extensions.bulkInfoColumns;
    }

    internal string GetResolvedLocation() {
      // Providers with multiple schemas use the location itself.
      if (GetDbOptionBool(DbOptions.SupportsMultipleSchemas)) {
        return GetLocationPath();
      }
      string schema = GetSchemaName();
      // A schema other than the fixed default schema name is combined with the location through
      // CombinePathIfRelative.
      if (schema != null && !StringSlicer.AreEqual(schema, "Snowflake")) {
        return Utilities.CombinePathIfRelative(GetLocationPath(), schema, false);
      }
      return GetLocationPath();
    }

    internal string GetSchemaFromProfile() {
      // Without AllowMultipleSchemas this always returns the empty string, which GetSchemaName
      // treats as unset.
      if (!GetDbOptionBool(DbOptions.AllowMultipleSchemas)) {
        return "";
      }
      string schema = GetConnectionProperty("schema");
      if (schema == null || schema.Length == 0) {
        string profile = GetConnectionProperty("profile");
        // A profile path ending in .apip (case-insensitive) has its parent directory prefix and
        // the .apip text removed to form the schema name; any other profile value is used as it
        // is.
        if (Utilities.EndsWithOption(profile, ".apip", true)) {
          schema = Utilities.ReplaceIfNotEmpty(Utilities.ReplaceIfNotEmpty(profile, Utilities.GetParentDirectory(profile) + "\\", ""), ".apip", "");
        }
        else {
          schema = profile;
        }
      }
      return schema;
    }

    internal string GetLogFile() {
      settings.Load(this);
      // Returns an empty string when no log file is configured.
      if (settings.logFileName != null)
        return settings.logFileName;
      return "";
    }

    internal bool IsUpperCaseIdentifiers() {
      return GetFlag("UpperCaseIdentifiers", false);
    }

    internal void LoadProfileSettings() {
      // Blocks are applied in this order, so a key set in profilesettings overrides the same key
      // from applicationsettings or other.
      if (connectionProperties.ContainsKey("other")) {
        ApplySettingsBlock((string)connectionProperties.GetItem("other"));
      }
      if (connectionProperties.ContainsKey("applicationsettings")) {
        ApplySettingsBlock((string)connectionProperties.GetItem("applicationsettings"));
      }
      if (connectionProperties.ContainsKey("profilesettings")) {
        ApplySettingsBlock((string)connectionProperties.GetItem("profilesettings"));
      }
    }

    internal void ApplySettingsBlock(string block) {
      // The block is parsed as query-style parameters, and each pair goes through
      // SetConnectionPropertyValue, which applies the usual key normalization and alias mirroring.
      PropertyMap values = DataHelper.ParseQueryParameters(block);
      IObjectHolder keys = values.GetKeys();
      while (keys.IsDirty()) {
        string key = (string)keys.GetObject();
        SetConnectionPropertyValue(key, (string)values.GetValue(key));
      }
    }

    internal string GetInstanceTag() {
      return instanceTag;
    }

    public string GetConnectionString(bool cacheKeyOnly) {
      return BuildConnectionString(cacheKeyOnly, false);
    }

    /// <summary>
    /// Builds the connection string from the connection properties, optionally masking sensitive values.
    /// </summary>
    public string BuildConnectionString(bool cacheKeyOnly, bool maskSensitive) {
      TextBuilder builder = new TextBuilder();
      // Names are sorted, so the same properties always yield the same string regardless of
      // insertion order.
      ObjectList names = new ObjectList();
      IObjectHolder keys = connectionProperties.GetKeyList();
      while (keys.IsDirty()) {
        names.Add((string)keys.GetObject());
      }
      names.Sort();

      for (int i = 0; i < names.GetCount(); i++) {
        string name = (string)names.GetAt(i);
        object raw = connectionProperties.GetItem(name);
        // Only string values are written; other objects are skipped.
        if (!(raw is string))
          continue;
        string value = (string)raw;
        // connectionobject is never written.
        if (name.Equals("connectionobject"))
          continue;
        // For cache keys, underscore-prefixed properties and those that IsCacheKeyProperty rejects
        // are left out.
        if (cacheKeyOnly && name.StartsWith("_"))
          continue;
        if (cacheKeyOnly && !IsCacheKeyProperty(name))
          continue;
        if (maskSensitive) {
          // The cache connection string is redacted as a whole connection string; other properties
          // are redacted by name against the provider's password property list.
          if (name.ToLower().Equals("cacheconnection"))
            value = Utilities.GetRedactedConnectionString(value, false);
          else
            value = Utilities.RedactValue(name, value, ProviderMetadata.GetPasswordProperties());
        }
        // Values are quoted and embedded quotes doubled. For example, user with value a"b becomes
        // user="a""b", and entries are joined with semicolons.
        value = "\"" + value.Replace("\"", "\"\"") + "\"";
        if (builder.GetLength() > 0) {
          builder.Append(";");
        }
        builder.Append(Utilities.FormatWithArgs("{0}={1}", new string[] { name, value }));
      }
      return builder.ToString();
    }

    public string GetDriverLocation() {
      return DriverConfig.GetCacheFilePath();
    }

    /// <summary>
    /// Tables come first, then views. Both use the same options, with no extra sort.
    /// </summary>
    public TableInfoCollection QueryTablesAndViews(string catalog, string schema, string table, bool expanded) {
      RowCacheOptions options = new RowCacheOptions();
      options.EnableRowCache = GetOptionFlag(DbOptions.ExpandCatalogSchemas, true);
      options.EnableColumnCache = expanded;
      options.EnableSchemaCheck = false;
      try {
        TableInfoCollection tables = new TableInfoCollection();
        tables.AddRange(GetTableInfos(catalog, schema, table, options));
        tables.AddRange(QueryViewInfos(catalog, schema, table, options));
        return tables;
      }
      catch (Exception e) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }
    }

    //
    // Options helpers
    //

    public object GetDbOption(DbOptions option) {
      // An extension that supplies provider options answers every option lookup, even with null;
      // the global configuration is consulted only when no such extension exists.
      IProviderOptionsExtension providerOptions = extensions.providerOptions;
      if (providerOptions != null)
        return providerOptions.GetConfig(option);
      return ProviderConfiguration.ConfigReader.GetConfigAsObject(option);
    }

    public string GetDbOptionString(DbOptions option) {
      return GetOption(option, "");
    }

    public string GetOption(DbOptions option, string defaultValue) {
      object value = GetDbOption(option);
      if (value is string)
        return (string)value;
      // An array option is joined with commas, so {"a","b"} becomes "a,b" subject to the escaping
      // that JoinValuesEscaped applies.
      if (value is string[])
        return Utilities.JoinValuesEscaped(",", (string[])value, true);
      return defaultValue;
    }

    public string[] GetDbOptionStrings(DbOptions option) {
      return GetDbOptionStringsOr(option, new string[0]);
    }

    public string[] GetDbOptionStringsOr(DbOptions option, string[] defaultValue) {
      object value = GetDbOption(option);
      if (value is string[])
        return (string[])value;
      return defaultValue;
    }

    public bool GetDbOptionBool(DbOptions option) {
      return GetOptionFlag(option, false);
    }

    public bool GetOptionFlag(DbOptions option, bool defaultValue) {
      object value = GetDbOption(option);
      // A value of any other type, including null, gives the default.
      if (value is bool)
        return (bool)value;
      return defaultValue;
    }

    public int GetDbOptionInt(DbOptions option, int defaultValue) {
      object value = GetDbOption(option);
      if (value is int)
        return (int)value;
      return defaultValue;
    }

    public object GetDbOptionObject(DbOptions option) {
      return GetDbOption(option);
    }

    public object GetDbOptionObjectOr(DbOptions option, object defaultValue) {
      object value = GetDbOption(option);
      if (value == null)
        return defaultValue;
      return value;
    }

    public bool IsReservedKeyword(string word) {
      // The reserved word set is built once per process with double-checked locking; the second
      // null test stops a thread that waited on the lock from rebuilding it.
      if (reservedWords == null) {
        lock (reservedWordsLock) {
          if (reservedWords == null) {
            TypedHashtable<string, bool> words = new TypedHashtable<string, bool>();
            // The list is split on commas and trimmed; a null result leaves the set empty.
            string[] list = Utilities.SplitStringTrimmed(ProviderMetadata.GetFeatures(), true, ",", true);
            if (list != null) {
              foreach (string entry in list) {
                words.SetItem(entry, true);
              }
            }
            reservedWords = words;
          }
        }
      }
      return reservedWords.ContainsKey(word);
    }

    internal ColumnInfoCollection GetExtensionColumns() {
      // Loaded only while ShowAPICallColumn is set and nothing has been loaded yet; a missing
      // description or zero rows leave it null, so a later call tries again.
      if (GetFlag("ShowAPICallColumn", false) && extensionColumns == null) {
        ObjectCache cache = new ObjectCache(this, null);
        ObjectInfo info = cache.ResolveObject("sys_extensionColumns.rsd");
        if (info != null) {
          ItemList<ResultRow> rows = cache.Describe(info);
          if (rows.CountItems() > 0) {
            extensionColumns = SqlMetadataHelper.BuildColumnsFromResult(rows, this);
          }
        }
      }
      return extensionColumns;
    }

    internal ColumnInfoCollection QueryColumnSet(string catalog, string schema, string table, bool expanded, bool returnPseudoColumns) {
      // Like QueryColumns, but CacheOnRead false means columns always come from a single call.
      ConnectionOptions2 options = new ConnectionOptions2();
      options.CacheOnRead = false;
      options.CacheOnWrite = expanded;
      options.CacheOnDelete = returnPseudoColumns;
      try {
        return new ColumnInfoCollection(QueryColumnInfos(catalog, schema, table, options));
      }
      catch (Exception e) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }
    }

    internal ProcedureInfoList QueryProcedureSet(string catalog, string schema, string name, bool expanded) {
      SqlSyntaxOptions options = new SqlSyntaxOptions();
      options.StrictMode = false;
      // expanded decides whether the kind-1001 name filter is skipped, and SortProcedures (default
      // true) turns on sorting.
      options.CaseSensitive = expanded;
      options.TrimValues = ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SortProcedures, true);
      try {
        return new ProcedureInfoList(QuerySpInfos(catalog, schema, name, options));
      }
      catch (Exception e) {
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }
    }

    protected internal virtual DbOption GetDbOptionDefinition() {
      // Rebuilt after ResetConnectionState has cleared it.
      if (dbOption == null) {
        dbOption = ProviderConfiguration.ConfigReader.Build();
      }
      return dbOption;
    }

    protected internal string GetCacheCatalog() {
      // An empty value is treated as null, so the cache property map drops it.
      string catalog = GetConnectionProperty("cachecatalog");
      return Utilities.IsNullOrEmpty(catalog) ? null : catalog;
    }

    protected internal string GetCacheSchema() {
      string schema = GetConnectionProperty("cacheschema");
      return Utilities.IsNullOrEmpty(schema) ? null : schema;
    }

    internal void ResetConnectionState() {
      // Shared resources are released first: the result state, the driver config connections, the
      // session, the metadata cache entry, every cache data access and the profile temp file. Only
      // then are the references below dropped.
      ResultState state = GetSettings();
      state.Reset();
      DriverConfig.CloseConnections();
      if (session != null) {
        session.Reset();
      }
      if (metadataAccess != null) {
        metadataAccess.ClearCacheEntry();
      }
      if (dataAccessFactory != null) {
        dataAccessFactory.DisconnectAll();
      }
      if (profileSource != null) {
        profileSource.ReleaseTempFile();
      }
      QueryPageIterator.ResetConnection(this);
      // All properties are discarded, so a reopened connection needs its properties set again.
      connectionProperties = new TypedHashtable<string, object>();
      isOpen = false;
      dataAccess = null;
      metadataAccess = null;
      defaultConverter = null;
      connectionConverter = null;
      // Once these fields are null, the data access, metadata access, converters, option
      // definition and cache factory are rebuilt lazily on next use.
      dbOption = null;
      dataAccessFactory = null;
    }

    /// <summary>
    /// Checks that the configured location exists, creating the default location if needed.
    /// </summary>
    internal void ValidateLocation() {
      string location = GetLocationPath();
      string scheme = Utilities.GetUriScheme(location);
      // An http location is not checked on disk.
      if (Utilities.EqualsIgnoreCase("http", scheme)) {
        return;
      }

      bool isDefault = false;
      string defaultPath = ProviderMetadata.GetPropertyValue("DefaultLocation");
      defaultPath = Utilities.ResolveVirtualPath(defaultPath);
      // The location counts as the default only when it equals the resolved DefaultLocation; a
      // missing default folder is created, and if that fails the location is cleared.
      if (!Utilities.IsNullOrEmpty(location) && location.Equals(defaultPath)) {
        isDefault = true;
      }
      if (isDefault && !Utilities.FileExists(location)) {
        try {
          Utilities.CreateDirectory(defaultPath);
        }
        catch (Exception) {
          location = "";
        }
      }
      // The normalized location is written back, so later GetLocationPath calls see it.
      SetConnectionPropertyValue("Location", location);

      string resolved = GetResolvedLocation();
      // With AllowMultipleSchemas and a schema that changes the path, the schema folder is checked
      // instead of the base location.
      bool multipleSchemas = GetDbOptionBool(DbOptions.AllowMultipleSchemas) && resolved != location;
      if (!Utilities.IsNullOrEmpty(location)) {
        string fullPath = Utilities.GetFullPathSafe(multipleSchemas ? resolved : location);
        if (!Utilities.FileExists(fullPath)) {
          // A missing default path is created. A missing user-given path raises an error, which
          // mentions the schema subfolder when one was expected.
          if (isDefault) {
            Utilities.CreateDirectory(fullPath);
          }
          else if (multipleSchemas) {
            throw ErrorFactory.Create("ConnectionException", "The file or the folder provided in the connection string does not exist. This provider uses multiple schemas so you must ensure a subfolder exists for the specified schema. Location: {0}", new object[] { fullPath });
          }
          else {
            throw ErrorFactory.Create("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", new object[] { fullPath });
          }
        }
      }
    }

    private void OpenCore() {
      // Profile blocks come first so their properties are in place before culture, location and
      // logging read them.
      LoadProfileSettings();
      metadataFilters.SetCulture(GetCurrentCulture());
      metadataFilters.SetFormatCulture(GetConfiguredCulture());
      // The location is validated and written back before anything resolves paths against it, such
      // as the log file resolution that InitializeLogger triggers through GetBaseDirectory.
      ValidateLocation();
      LoadRuntimeSettings();
      // Dynamic defaults fill only keys that are still missing, so they must follow every explicit
      // property source.
      LoadDynamicPropertyDefaults();
      DriverConfig.ValidateSettings();
      InitializeValueModes();
      // The logger is built after all properties are known, since the log file and verbosity come
      // from them.
      InitializeLogger();
      EnsureDataAccess();
      // TransportConnectOnOpen (default true) decides whether the data access connects during
      // open; a connect failure aborts the open.
      if (GetFlag("TransportConnectOnOpen", true)) {
        ConnectDataAccess();
      }
      // This runs while isOpen is still false, so GetCatalogName and GetSchemaName use their
      // closed-connection defaults to fill a missing catalog and schema.
      InitializeDefaultCatalogAndSchema();
      ApplyCustomFunctionSetting();
      InitializeProfile();
      // Marked open last, so any earlier failure leaves the connection closed.
      isOpen = true;
    }

    public void SetConnectionPropertyValue(string name, object value) {
      string key = Utilities.ToLowerInvariantCulture(name);
      // Key normalization: for example, "Data Source" becomes "datasource".
      key = whitespace.Replace(key, string.Empty);
      if (connectionProperties == null) {
        connectionProperties = new TypedHashtable<string, object>();
      }
      // A null value stores nothing and keeps any existing value, but the settings are still
      // reset.
      if (value != null) {
        string catalogProperty = GetDbOptionString(DbOptions.CatalogProperty);
        string schemaProperty = GetDbOptionString(DbOptions.SchemaProperty);
        // A value for the provider's catalog or schema property is also stored under "catalog" or
        // "schema", so GetCatalogName and GetSchemaName see it either way.
        if (!Utilities.IsNullOrEmpty(catalogProperty) && Utilities.EqualsIgnoreCase(key, catalogProperty)) {
          connectionProperties.SetItem("catalog", value);
        }
        else if (!Utilities.IsNullOrEmpty(schemaProperty) && Utilities.EqualsIgnoreCase(key, schemaProperty)) {
          connectionProperties.SetItem("schema", value);
        }
        connectionProperties.SetItem(key, value);
        // Mirroring into user and password compares the original name, so only the exact spellings
        // uid and pwd trigger it.
        if (name.Equals("uid")) {
          connectionProperties.SetItem("user", value);
        }
        if (name.Equals("pwd")) {
          connectionProperties.SetItem("password", value);
        }
      }
      // The settings are marked unloaded so the next Load rereads every property.
      settings.Reset();
    }

    private void InitializeDefaultCatalogAndSchema() {
      // Only single-catalog providers get a default catalog stored, taken from the first entry of
      // ListCatalogs.
      if (GetConnectionProperty("catalog") == null && !GetOptionFlag(DbOptions.SupportsMultipleCatalogs, false)) {
        string[] catalogs = ListCatalogs();
        if (catalogs != null && catalogs.Length > 0) {
          SetConnectionPropertyValue("catalog", catalogs[0]);
        }
      }
      if (GetConnectionProperty("schema") == null && !GetOptionFlag(DbOptions.SupportsMultipleSchemas, false)) {
        // A single-schema provider stores the schema of the first synthesized entry; when
        // ReturnSchema is false that name is null, and SetConnectionPropertyValue then stores
        // nothing.
        SchemaInfo[] schemas = ListSchemas(GetCatalogName());
        if (schemas != null && schemas.Length > 0) {
          SetConnectionPropertyValue("schema", schemas[0].GetSchemaName());
        }
      }
    }

    private void InitializeLogger() {
      try {
        // The logger is dropped first; if anything below throws, the error is swallowed and the
        // connection is left without a logger.
        logger = null;
        string logFile = GetLogFile();
        int verbosity = GetVerbosity();
        // With a trace sink but no log file, a synthetic target named from the instance tag is
        // used so sink events still flow.
        if (Utilities.IsNullOrEmpty(logFile) && traceSink != null) {
          logFile = "SINKEVENT://" + GetInstanceTag();
        }
        if (logFile != null && logFile.Length > 0) {
          if (traceSink != null) {
            SetConnectionPropertyValue("logfile", logFile);
            // With a sink, the stored Verbosity is raised to at least 3: a Verbosity of 1 is
            // rewritten as "3", while 4 stays 4.
            int level = Utilities.ParseIntOrDefault(GetConnectionProperty("Verbosity"), 3);
            if (level < 3) {
              level = 3;
            }
            SetConnectionPropertyValue("verbosity", Utilities.IntToString(level));
          }
          // The file logger is obtained from the log file name, the verbosity read above and the
          // maxlogfilesize property; the connection keeps only a LoggerBase bound to its key.
          Logger fileLogger = Logger.Acquire(logFile, verbosity, GetMaxLogFileSize());
          if (traceSink != null) {
            fileLogger.SetListener(traceSink);
          }
          string prefix = GetConnectionProperty("LogPrefix");
          if (!Utilities.IsNullOrEmpty(prefix)) {
            fileLogger.SetHeader(prefix);
          }
          string key = fileLogger.GetKey();
          logger = new LoggerBase(key, verbosity);
        }
        // The chosen log file name is written back to the Logfile property when it differs.
        if (!logFile.Equals(GetConnectionProperty("Logfile"))) {
          SetConnectionPropertyValue("Logfile", logFile);
        }
      }
      catch (Exception) {
      }
    }

    private string GetBaseDirectory() {
      string location = GetLocationPath();
      // Relative log files resolve against the location, or against the process's current
      // directory when no location is set.
      if (Utilities.IsNullOrEmpty(location))
        return System.IO.Directory.GetCurrentDirectory();
      return location;
    }

    private CultureInfo GetCurrentCulture() {
      return ValueConverter.GetCultureOrCurrent("Current");
    }

    private CultureInfo GetConfiguredCulture() {
      string culture = GetConnectionProperty("culture");
      // The culture property overrides the provider's CultureName option, and
      // GetCultureOrInvariant resolves the result.
      if (Utilities.IsNullOrEmpty(culture)) {
        culture = GetDbOptionString(DbOptions.CultureName);
      }
      return ValueConverter.GetCultureOrInvariant(culture);
    }

    private string GetMaxLogFileSize() {
      return GetConnectionProperty("maxlogfilesize");
    }

    /// <summary>
    /// Loads the connection properties stored in the runtime settings file.
    /// </summary>
    private void LoadRuntimeSettings() {
      // With no runtimesettings property there is nothing to load.
      string path = (string)connectionProperties.GetItem("runtimesettings");
      if (path == null || path.Length == 0) {
        return;
      }
      FileHandle file = new FileHandle(path);
      // A named file that does not exist is an error that aborts the open.
      if (!file.IsPresent()) {
        throw ErrorFactory.Create("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[] { path });
      }
      string contents = Utilities.ReadAllText(path);
      // remove leading and ending whitespace
      int start = 0;
      // Manual trim: for "  a=1 ", start becomes 2 and end stops on the '1', so the slice is
      // "a=1"; an empty or all-whitespace file slices to an empty string.
      while (start < contents.Length && char.IsWhiteSpace(contents[start])) {
        start++;
      }
      int end = contents.Length - 1;
      while (end > start && char.IsWhiteSpace(contents[end])) {
        end--;
      }
      // remove the separator and newlines
      contents = StringSlicer.Slice(contents, start, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
      // Lines become semicolon-separated pairs, so "a=1\r\nb=2" parses as a=1 and b=2, each stored
      // through SetConnectionPropertyValue.
      PropertyMap values = DataHelper.ParseQueryParameters(contents);
      IObjectHolder keys = values.GetKeys();
      while (keys.IsDirty()) {
        string key = (string)keys.GetObject();
        SetConnectionPropertyValue(key, (string)values.GetValue(key));
      }
    }

    /// <summary>
    /// Fills in the defaults of the dynamic connection properties that were not set.
    /// </summary>
    private void LoadDynamicPropertyDefaults() {
      // Only providers whose option definition declares dynamic properties have defaults to load.
      if (!GetDbOptionDefinition().GetHasDynamicProperty()) {
        return;
      }
      ItemList<ResultRow> rows = GetDynamicProperties();
      using (SourceEnumerator<ResultRow> rowEnumerator = rows.GetTypedEnumerator()) {
        while (rowEnumerator.MoveNext()) {
          ResultRow row = rowEnumerator.Current;
          string name = row.GetString("info:name");
          if (name == null)
            continue;
          // Names are normalized like property keys, lower-cased with whitespace removed, so "Max
          // Rows" matches "maxrows".
          name = Utilities.RegexReplace(name.ToLower(), "\\s+", "");
          // Existing values win, and a missing default is stored as an empty string; values are
          // stored directly, so no alias mirroring happens, and the settings are reset once at the
          // end.
          if (!connectionProperties.ContainsKey(name)) {
            string defaultValue = row.GetString("info:default");
            connectionProperties.SetItem(name, defaultValue == null ? "" : defaultValue);
          }
        }
      }
      settings.Reset();
    }

    /// <summary>
    /// Retrieves the connection properties described by the sys_connect script.
    /// </summary>
    internal ItemList<ResultRow> GetDynamicProperties() {
      ItemList<ResultRow> rows;
      try {
        // Runs the sys_connect.rsd script through a scripted connection; a DetailedException
        // yields an empty list instead of failing the open.
        ScriptedConnection script = new ScriptedConnection(this, null);
        rows = script.ExecuteScript("sys_connect.rsd", true);
      }
      catch (DetailedException) {
        rows = null;
      }
      ItemList<ResultRow> properties = new ItemList<ResultRow>();
      if (rows != null) {
        using (SourceEnumerator<ResultRow> rowEnumerator = rows.GetTypedEnumerator()) {
          while (rowEnumerator.MoveNext()) {
            ResultRow row = rowEnumerator.Current;
            string type = row.GetString("info:type");
            // Rows typed SUMMARY are excluded; rows with no type are kept.
            if (!Utilities.EqualsIgnoreCase("SUMMARY", type)) {
              properties.Add(row);
            }
          }
        }
      }
      return properties;
    }

    private void ConnectDataAccess() {
      TextBuilder message = new TextBuilder();
      message.Append("Executed connect: ");
      // The elapsed milliseconds come from two Unix-time readings and are logged at level 4 on
      // success.
      long begin = SystemUtil.GetUnixTimeMilliseconds();
      try {
        if (dataAccess == null) {
          dataAccess = CreateDataAccess();
        }
        dataAccess.Connect();
      }
      catch (Exception e) {
        // Failures are logged at level 0 and rethrown; errors other than DetailedException are
        // wrapped with an empty error code.
        message.Append(" Error: " + Utilities.GetExceptionMessage(e));
        LogMessage(message.ToString(), 0);
        LogMessage(e, 0);
        if (e is DetailedException)
          throw;
        throw new DetailedException("", ExceptionFormatter.GetMessage(e), e);
      }
      long end = SystemUtil.GetUnixTimeMilliseconds();
      message.Append(string.Concat("Success: (", end - begin, " ms)"));
      LogMessage(message.ToString(), 4);
    }

    private void DisconnectDataAccess() {
      TextBuilder message = new TextBuilder();
      message.Append("Executed sys_disconnect: ");
      long begin = SystemUtil.GetUnixTimeMilliseconds();
      try {
        // Errors are logged and swallowed, so Close continues to ResetConnectionState even when
        // the disconnect fails.
        IDataAccess access = GetDataAccess();
        access.Disconnect();
      }
      catch (Exception e) {
        message.Append(" Error: " + Utilities.GetExceptionMessage(e));
        LogMessage(message.ToString(), 0);
        LogMessage(e, 0);
        return;
      }
      long end = SystemUtil.GetUnixTimeMilliseconds();
      message.Append(string.Concat("Success: (", end - begin, " ms)"));
      LogMessage(message.ToString(), 4);
    }

    private void ApplyCustomFunctionSetting() {
      // allowcustomfunctions defaults to false.
      functionResolver.SetAllowRegistered(GetFlag("allowcustomfunctions", false));
    }

    private void EnsureDataAccess() {
      // A creation failure here is only logged; ConnectDataAccess, when it runs, tries again and
      // reports its own error.
      if (dataAccess == null) {
        try {
          dataAccess = CreateDataAccess();
        }
        catch (Exception e) {
          LogMessage(Utilities.GetExceptionMessage(e), 1);
        }
      }
    }

    private void InitializeDialect() {
      // Dialect sources are tried in order: a type from the metadata options, an object from the
      // Dialect option, then the parser's default processor.
      if (dialect == null) {
        try {
          Type type = GetMetadataOptions().GetViewType();
          if (type != null) {
            dialect = (Dialect)Activator.CreateInstance(type);
          }
        }
        catch (Exception e) {
          LogMessage(Utilities.GetExceptionMessage(e), 1);
        }
      }
      if (dialect == null) {
        object option = GetDbOptionObject(DbOptions.Dialect);
        if (option is Dialect) {
          dialect = (Dialect)option;
        }
      }
      if (dialect == null) {
        dialect = SqlParser.GetDialectProcessor();
      }
    }

    private void InitializeExtensions() {
      // The holder is created before any option lookup because GetDbOption reads its
      // providerOptions slot.
      extensions = new ExtensionHolder();
      Type type;
      try {
        // This lookup runs before providerOptions is set, so it always goes to the global
        // configuration; the later lookups go through the provider options extension when one was
        // created.
        type = (Type)GetDbOptionObject(DbOptions.DataTypeExtensionClass);
        extensions.dataTypeExtension = type == null ? null : (IDataTypeExtension)Activator.CreateInstance(type);
      }
      catch (Exception e) {
        // While the constructor runs, logger and pathWriter are both still null, so GetLogger
        // returns null and these messages are not written.
        LogMessage(Utilities.GetExceptionMessage(e), 1);
      }
      // Each extension has its own try block, so one failing type does not keep the others from
      // loading.
      try {
        type = (Type)GetDbOptionObject(DbOptions.ProviderOptionsExtensionClass);
        IProviderOptionsExtension providerOptions = type == null ? null : (IProviderOptionsExtension)Activator.CreateInstance(type);
        if (providerOptions != null) {
          // The connection is attached before Initialize, so the extension is bound to it by the
          // time Initialize runs.
          AttachConnection(providerOptions);
          providerOptions.Initialize();
        }
        // Assigned only after Initialize returns; if Initialize throws, the slot stays null.
        extensions.providerOptions = providerOptions;
      }
      catch (Exception e) {
        LogMessage(Utilities.GetExceptionMessage(e), 1);
      }
      try {
        type = (Type)GetDbOptionObject(DbOptions.FunctionResolverExtension);
        IFunctionResolver resolver = type == null ? null : (IFunctionResolver)Activator.CreateInstance(type);
        AttachConnection(resolver);
        extensions.functionResolver = resolver;
      }
      catch (Exception e) {
        LogMessage(Utilities.GetExceptionMessage(e), 1);
      }
      try {
        object option = GetDbOptionObject(DbOptions.ExternalBulkInfoColumns);
        // Bulk info columns are created only when the option is a Type; any other value leaves the
        // slot null.
        if (option is Type) {
          type = (Type)option;
          IColumnSchema bulkColumns = type == null ? null : (IColumnSchema)Activator.CreateInstance(type);
          AttachConnection(bulkColumns);
          extensions.bulkInfoColumns = bulkColumns;
        }
      }
      catch (Exception e) {
        LogMessage(Utilities.GetExceptionMessage(e), 1);
      }
    }

    private void InitializeValueModes() {
      // Each mode is parsed only when its property is present; otherwise the field defaults stand.
      if (connectionProperties.ContainsKey("emptyvaluemode")) {
        emptyValueMode = NullHandlingMode.ParseEmpty((string)connectionProperties.GetItem("emptyvaluemode"));
      }
      if (connectionProperties.ContainsKey("nullvaluemode")) {
        nullValueMode = NullHandlingMode.ParseNull((string)connectionProperties.GetItem("nullvaluemode"));
      }
    }

    private void InitializeProfile() {
      // A profile is set up once. The profile property is checked first, then the location, and
      // each must end in .APIP (case-insensitive).
      if (profileSource == null) {
        string profile = GetConnectionProperty("profile");
        if (Utilities.EndsWithOption(profile, ".APIP", true)) {
          profileSource = new SignedProfile(profile);
        }
        else {
          string location = GetLocationPath();
          if (Utilities.EndsWithOption(location, ".APIP", true)) {
            profileSource = new SignedProfile(location);
          }
        }
      }
    }

    private bool IsCacheKeyProperty(string name) {
      // With CacheKeyProperties configured, a name is kept when its lower-cased form occurs
      // anywhere in that text; otherwise every name except schemacacheduration and other is kept.
      string keys = GetDbOptionString(DbOptions.CacheKeyProperties);
      if (!Utilities.IsNullOrEmpty(keys)) {
        return keys.IndexOf(name.ToLower()) != -1;
      }
      return !(name.ToLower().Equals("schemacacheduration") || name.ToLower().Equals("other"));
    }

    private ColumnInfoCollection MergeColumns(TypedHashtable<string, ColumnInfoCollection> tables) {
      ColumnInfoCollection merged = new ColumnInfoCollection();
      IObjectHolder keys = tables.GetKeyList();
      // The columns of every collected table are concatenated; a name and alias already present
      // raise an error instead of one column shadowing another.
      while (keys.IsDirty()) {
        string key = keys.GetObject().ToString();
        ColumnInfoCollection columns = tables.GetItem(key);
        for (int i = 0; i < columns.GetCount(); i++) {
          ColumnInfo column = columns.GetColumn(i);
          if (merged.HasColumn(column.GetColumnName(), column.GetColumnAlias())) {
            throw new ExceptionFormatter(ErrorFactory.Format("The column name [{0}] already exists.", new object[] { column.GetColumnName() }));
          }
          merged.Append(column);
        }
      }
      return merged;
    }

    private ColumnInfoCollection ResolveStatementColumns(SqlStatement statement, TypedHashtable<string, ColumnInfoCollection> tables) {
      ColumnInfoCollection result = new ColumnInfoCollection();
      SqlCollection<SqlColumn> columns = statement.GetColumns();
      // Each selected column is matched against the collected tables; a wildcard replaces the
      // whole result gathered so far, while named columns are appended.
      foreach (SqlColumn column in columns) {
        SqlTable table = column.GetTable();
        if (column is SqlWildcardColumn) {
          // An unqualified wildcard takes the statement table's columns when that table was
          // collected, and otherwise the merge of all collected tables.
          if (table == null) {
            string tableName = statement.GetTableName();
            if (!tables.ContainsKey(tableName.ToLower()))
              result = MergeColumns(tables);
            else
              result = tables.GetItem(tableName.ToLower());
          }
          else if (tables.ContainsKey(table.GetName().ToLower())) {
            result = tables.GetItem(table.GetName().ToLower());
          }
        }
        else if (table == null) {
          // An unqualified column is looked up only in the statement's own table; a column not
          // found there is left out.
          SqlTable statementTable = statement.GetTable();
          if (statementTable != null && tables.ContainsKey(statementTable.GetName().ToLower())) {
            ColumnInfoCollection tableColumns = tables.GetItem(statementTable.GetName().ToLower());
            if (tableColumns.HasColumn(column.GetColumnName(), column.GetAlias())) {
              result.Append(tableColumns.CompareNames(column.GetColumnName(), column.GetAlias()));
            }
          }
        }
        else {
          // A qualified column first has its table name or alias resolved by the statement, for
          // example alias o to orders, and is then looked up in that table.
          string resolvedName = statement.GetResolvedTableName(table.GetName());
          if (tables.ContainsKey(resolvedName.ToLower())) {
            ColumnInfoCollection tableColumns = tables.GetItem(resolvedName.ToLower());
            if (tableColumns.HasColumn(statement.GetResolvedColumn(table.GetName(), column.GetColumnName()).GetColumnName(), column.GetAlias())) {
              result.Append(tableColumns.CompareNames(statement.GetResolvedColumn(table.GetName(), column.GetColumnName()).GetColumnName(), column.GetAlias()));
            }
          }
        }
      }
      return result;
    }

    private void CollectTableColumns(SqlStatement statement, TypedHashtable<string, ColumnInfoCollection> tables) {
      // CTEs are resolved first and stored under their names, so later references to them find
      // columns without a metadata query.
      if (statement.GetWithClause() != null) {
        foreach (SqlTable table in statement.GetWithClause()) {
          if (table.GetQuery() != null) {
            CollectTableColumns((SqlStatement)table.GetQuery(), tables);
            tables.SetItem(table.GetValidName().ToLower(), ResolveStatementColumns((SqlStatement)table.GetQuery(), tables));
          }
        }
      }

      bool hasJoins = false;
      SqlCollection<SqlJoin> joins = null;
      SqlCollection<SqlTable> fromTables = null;
      if (statement is SqlQueryStatement) {
        joins = ((SqlQueryStatement)statement).GetJoins();
        if (statement is SqlSelectStatement) {
          fromTables = ((SqlSelectStatement)statement).GetTables();
        }
      }
      // More than one FROM table or any explicit join marks the statement as joined, which strips
      // the flags from the fetched columns.
      if ((fromTables != null && fromTables.Size() > 1) || (joins != null && joins.Size() > 0)) {
        hasJoins = true;
      }
      if (joins != null) {
        foreach (SqlJoin join in joins) {
          if (join.GetTable() != null) {
            CollectTableColumnsForTable(join.GetTable(), tables, hasJoins);
          }
        }
      }
      if (fromTables != null) {
        foreach (SqlTable table in fromTables) {
          CollectTableColumnsForTable(table, tables, hasJoins);
        }
      }
      // The statement's main table is collected last; names already collected are not fetched
      // again.
      if (statement.GetTable() != null) {
        CollectTableColumnsForTable(statement.GetTable(), tables, hasJoins);
      }
    }

    private void CollectTableColumnsForTable(SqlTable table, TypedHashtable<string, ColumnInfoCollection> tables, bool hasJoins) {
      // A derived table is resolved recursively and stored under its name before any join
      // handling.
      if (table.GetQuery() != null) {
        CollectTableColumns((SqlStatement)table.GetQuery(), tables);
        tables.SetItem(table.GetValidName().ToLower(), ResolveStatementColumns((SqlStatement)table.GetQuery(), tables));
      }
      // A nested join is followed and then the method returns, so the wrapping table itself is not
      // fetched.
      if (table.GetNestedJoin() != null) {
        SqlTable nested = table.GetNestedJoin();
        if (nested != null) {
          CollectTableColumnsForTable(nested, tables, hasJoins);
        }
        return;
      }
      if (table.GetJoin() != null) {
        SqlTable joined = table.GetJoin().GetTable();
        if (joined != null) {
          CollectTableColumnsForTable(joined, tables, hasJoins);
        }
      }
      // Only named tables that are not table-valued functions are fetched, once per lower-cased
      // name.
      if (table.GetTableValueFunction() == null && !Utilities.IsNullOrEmpty(table.GetName())) {
        string key = table.GetValidName().ToLower();
        if (!tables.ContainsKey(key)) {
          // The PseudoColumns property is passed to FilterColumns together with the table name.
          string pseudoColumns = GetConnectionProperty("PseudoColumns");
          ConnectionOptions2 options = new ConnectionOptions2();
          // A table name is always given here, so CacheOnRead does not trigger enumeration.
          // CacheOnWrite false adds the kind-1001 filter, CacheOnDelete true skips the kind-1002
          // filter, and ShowAPICallColumn adds the extension columns.
          options.CacheOnRead = true;
          options.CacheOnWrite = false;
          options.CacheOnDelete = true;
          if (GetFlag("ShowAPICallColumn", false)) {
            options.CacheOnUpdate = true;
          }
          // QueryColumnInfos throws when a named table has no columns, so an unknown table fails
          // the whole collection.
          ColumnInfoCollection columns = new ColumnInfoCollection(QueryColumnInfos(table.GetCatalog(), table.GetSchema(), table.GetName(), options)).FilterColumns(table.GetName(), false, pseudoColumns);
          if (hasJoins) {
            columns = StripColumnFlags(columns);
          }
          tables.SetItem(key, columns);
        }
      }
    }

    private void AttachConnection(object extension) {
      // Only extensions that implement ISupportConnection are bound to this connection.
      if (extension is ISupportConnection) {
        ((ISupportConnection)extension).SetConnection(this);
      }
    }

    //
    // Metadata helpers
    //

    internal TableInfo[] GetTableInfos(string catalog, string schema, string table, RowCacheOptions options) {
      // No type list is passed to the metadata access.
      return QueryTableInfos(catalog, schema, table, options, null);
    }

    internal TableInfo[] QueryTableInfos(string catalog, string schema, string table, RowCacheOptions options, string[] types) {
      IMetadataAccess metadata = GetMetadataAccess();
      LikePattern catalogPattern = LikePattern.FromLikeText(catalog, "CatalogName");
      LikePattern schemaPattern = LikePattern.FromLikeText(schema, "SchemaName");
      LikePattern tablePattern = LikePattern.FromLikeText(table, "TableName");
      TableInfoCollection tables = new TableInfoCollection();
      ItemList<LikePattern> filters = new ItemList<LikePattern>();

      // When the provider lists Tables in QueryFullMetadata, everything is fetched unfiltered and
      // every pattern of non-zero kind is applied locally afterwards.
      if (IndexOfIgnoreCase((string[])GetDbOption(DbOptions.QueryFullMetadata), "Tables") > -1) {
        tables.AddRange(metadata.GetTables(null, null, null));
        if (catalogPattern.kind != 0)
          filters.Add(catalogPattern);
        if (schemaPattern.kind != 0)
          filters.Add(schemaPattern);
        if (tablePattern.kind != 0)
          filters.Add(tablePattern);
      }
      else {
        // Otherwise, catalog and schema are sent to the source only for patterns of kind 1, and
        // the table name only when SupportsMetadataTableExactFilter is on; anything not sent down
        // is filtered locally.
        string catalogName = catalogPattern.kind == 1 ? catalog : null;
        string schemaName = schemaPattern.kind == 1 ? schema : null;
        string tableName = null;
        if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SupportsMetadataTableExactFilter, false)) {
          tableName = tablePattern.kind == 1 ? table : null;
        }
        // EnableRowCache fetches once per catalog/schema pair from GetSchemaInputs instead of
        // making one call with the raw inputs.
        if (options.EnableRowCache) {
          ItemList<SchemaInfo> schemas = GetSchemaInputs(catalogName, schemaName);
          using (SourceEnumerator<SchemaInfo> schemaEnumerator = schemas.GetTypedEnumerator()) {
            while (schemaEnumerator.MoveNext()) {
              SchemaInfo schemaInfo = schemaEnumerator.Current;
              tables.AddRange(metadata.GetTableInfos(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), tableName, types));
            }
          }
        }
        else {
          tables.AddRange(metadata.GetTableInfos(catalogName, schemaName, tableName, types));
        }
        // Catalog and schema patterns become local filters only for kinds 2, 3, 4 and 6, while the
        // table pattern is added whenever the table name was not sent to the source.
        if (IsFilteringPattern(catalogPattern))
          filters.Add(catalogPattern);
        if (IsFilteringPattern(schemaPattern))
          filters.Add(schemaPattern);
        if (tableName == null)
          filters.Add(tablePattern);
      }

      // Without EnableColumnCache, an extra pattern of kind 1001 on TableName is applied.
      if (!options.EnableColumnCache) {
        filters.Add(new LikePattern(1001, null, "TableName"));
      }
      tables.Filter(filters);
      // EnableSchemaCheck adds a sort through the ItemCollection view before the final Sort, which
      // returns the array.
      if (options.EnableSchemaCheck) {
        ((ItemCollection<TableInfo>)tables).Sort();
      }
      return tables.Sort();
    }

    internal TableInfo[] QueryViewInfos(string catalog, string schema, string view, RowCacheOptions options) {
      // Views go through the same steps as tables, keyed by Views in QueryFullMetadata.
      IDataAccess metadata = GetMetadataAccess();
      LikePattern catalogPattern = LikePattern.FromLikeText(catalog, "CatalogName");
      LikePattern schemaPattern = LikePattern.FromLikeText(schema, "SchemaName");
      LikePattern viewPattern = LikePattern.FromLikeText(view, "TableName");
      TableInfoCollection views = new TableInfoCollection();
      ItemList<LikePattern> filters = new ItemList<LikePattern>();

      if (IndexOfIgnoreCase((string[])GetDbOption(DbOptions.QueryFullMetadata), "Views") > -1) {
        views.AddRange(metadata.GetViews(null, null, null));
        if (catalogPattern.kind != 0)
          filters.Add(catalogPattern);
        if (schemaPattern.kind != 0)
          filters.Add(schemaPattern);
        if (viewPattern.kind != 0)
          filters.Add(viewPattern);
      }
      else {
        string catalogName = catalogPattern.kind == 1 ? catalog : null;
        string schemaName = schemaPattern.kind == 1 ? schema : null;
        string viewName = null;
        if (ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.SupportsMetadataTableExactFilter, false)) {
          viewName = viewPattern.kind == 1 ? view : null;
        }
        if (options.EnableRowCache) {
          ItemList<SchemaInfo> schemas = GetSchemaInputs(catalogName, schemaName);
          using (SourceEnumerator<SchemaInfo> schemaEnumerator = schemas.GetTypedEnumerator()) {
            while (schemaEnumerator.MoveNext()) {
              SchemaInfo schemaInfo = schemaEnumerator.Current;
              views.AddRange(metadata.GetViews(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), viewName));
            }
          }
        }
        else {
          views.AddRange(metadata.GetViews(catalogName, schemaName, viewName));
        }
        if (IsFilteringPattern(catalogPattern))
          filters.Add(catalogPattern);
        if (IsFilteringPattern(schemaPattern))
          filters.Add(schemaPattern);
        if (viewName == null)
          filters.Add(viewPattern);
      }

      if (!options.EnableColumnCache) {
        filters.Add(new LikePattern(1001, null, "TableName"));
      }
      views.Filter(filters);
      if (options.EnableSchemaCheck) {
        ((ItemCollection<TableInfo>)views).Sort();
      }
      return views.Sort();
    }

    internal ColumnInfo[] QueryColumnInfos(string catalog, string schema, string table, ConnectionOptions2 options) {
      IDataAccess source;
      // Names starting with sys_ are served by a dedicated data access created on this connection,
      // bypassing the metadata chain, and its columns are taken as returned.
      if (table != null && table.ToLower().StartsWith("sys_"))
        source = new SnowflakeDataAccess(this);
      else
        source = GetMetadataAccess();

      LikePattern catalogPattern = LikePattern.FromLikeText(catalog, "CatalogName");
      LikePattern schemaPattern = LikePattern.FromLikeText(schema, "SchemaName");
      LikePattern tablePattern = LikePattern.FromLikeText(table, "TableName");
      ColumnInfoCollection columns = new ColumnInfoCollection();
      ItemList<LikePattern> filters = new ItemList<LikePattern>();

      if (source is SnowflakeDataAccess) {
        columns.AddRange(source.GetColumns(catalog, schema, table));
      }
      else if (IndexOfIgnoreCase((string[])GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1) {
        columns.AddRange(source.GetColumns(null, null, null));
        if (catalogPattern.kind != 0)
          filters.Add(catalogPattern);
        if (schemaPattern.kind != 0)
          filters.Add(schemaPattern);
        if (tablePattern.kind != 0)
          filters.Add(tablePattern);
      }
      else {
        string catalogName = catalogPattern.kind == 1 ? catalog : null;
        string schemaName = schemaPattern.kind == 1 ? schema : null;
        string tableName = tablePattern.kind == 1 ? table : null;
        // Without a kind-1 table name, CacheOnRead and ExpandCatalogSchemas list the matching
        // tables and then the views and fetch columns for each, so 3 tables and 2 views mean 5
        // column calls.
        if (tableName == null && options.CacheOnRead && GetOptionFlag(DbOptions.ExpandCatalogSchemas, true)) {
          RowCacheOptions tableOptions = new RowCacheOptions();
          tableOptions.EnableRowCache = GetOptionFlag(DbOptions.ExpandCatalogSchemas, true);
          // CacheOnWrite is passed on as EnableColumnCache for the table and view listings.
          tableOptions.EnableColumnCache = options.CacheOnWrite;
          tableOptions.EnableSchemaCheck = false;
          TableInfo[] tables = GetTableInfos(catalogName, schemaName, tableName, tableOptions);
          TableInfo[] views = QueryViewInfos(catalogName, schemaName, tableName, tableOptions);
          int tableCount = tables == null ? 0 : tables.Length;
          int viewCount = views == null ? 0 : views.Length;
          for (int i = 0; i < tableCount + viewCount; i++) {
            TableInfo info = i < tableCount ? tables[i] : views[i - tableCount];
            columns.AddRange(source.GetColumns(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName()));
          }
        }
        else {
          columns.AddRange(source.GetColumns(catalogName, schemaName, tableName));
        }
        if (IsFilteringPattern(catalogPattern))
          filters.Add(catalogPattern);
        if (IsFilteringPattern(schemaPattern))
          filters.Add(schemaPattern);
        if (IsFilteringPattern(tablePattern))
          filters.Add(tablePattern);
      }

      // CacheOnWrite false adds a kind-1001 pattern and CacheOnDelete false a kind-1002 pattern,
      // both on TableName.
      if (!options.CacheOnWrite) {
        filters.Add(new LikePattern(1001, null, "TableName"));
      }
      if (!options.CacheOnDelete) {
        filters.Add(new LikePattern(1002, null, "TableName"));
      }
      columns.Filter(filters);

      // CacheOnUpdate appends extension columns after the last column, copying its catalog,
      // schema, table and alias; only extension columns with no table name, or one equal to the
      // requested table, are added.
      if (options.CacheOnUpdate && columns.GetCount() > 0) {
        ColumnInfoCollection extension = GetExtensionColumns();
        if (extension != null) {
          ColumnInfo last = columns.GetColumn(columns.GetCount() - 1);
          int ordinal = last.GetOrdinal();
          for (int i = 0; i < extension.GetCount(); i++) {
            ColumnInfo column = extension.GetColumn(i);
            if (Utilities.IsNullOrEmpty(column.GetTableName()) || (!Utilities.IsNullOrEmpty(table) && Utilities.EqualsIgnoreCase(table, column.GetTableName()))) {
              columns.Append(ColumnInfo.CreateFrom(column, ordinal++, last.GetCatalogName(), last.GetSchemaName(), last.GetTableName(), last.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(), column.GetDataType(), column.GetBinaryDataType(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference()));
            }
          }
        }
      }

      // A named table that yields no columns is an error; a null table with no columns returns an
      // empty result.
      if (table != null && columns.GetCount() <= 0) {
        throw ErrorFactory.Create("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[] { table == null ? "<NULL>" : table });
      }
      // IsEmpty gives back the column array returned here.
      return columns.IsEmpty();
    }

    internal SpInfo[] QuerySpInfos(string catalog, string schema, string name, SqlSyntaxOptions options) {
      IDataAccess source = GetMetadataAccess();
      LikePattern catalogPattern = LikePattern.FromLikeText(catalog, "CatalogName");
      LikePattern schemaPattern = LikePattern.FromLikeText(schema, "SchemaName");
      LikePattern namePattern = LikePattern.FromLikeText(name, "ProcedureName");
      ProcedureInfoList procedures = new ProcedureInfoList();
      ItemList<LikePattern> filters = new ItemList<LikePattern>();

      // Providers that list Procedures in QueryFullMetadata fetch every procedure and filter
      // locally.
      if (IndexOfIgnoreCase((string[])GetDbOption(DbOptions.QueryFullMetadata), "Procedures") > -1) {
        procedures.AddRange(source.GetProcedures(null, null, null));
        if (catalogPattern.kind != 0)
          filters.Add(catalogPattern);
        if (schemaPattern.kind != 0)
          filters.Add(schemaPattern);
        if (namePattern.kind != 0)
          filters.Add(namePattern);
      }
      else {
        string catalogName = catalogPattern.kind == 1 ? catalog : null;
        string schemaName = schemaPattern.kind == 1 ? schema : null;
        // No procedure name is ever sent to the source on this path, so the name pattern is always
        // added as a local filter below.
        string procedureName = null;
        // StrictMode fetches once per catalog/schema pair from GetSchemaInputs.
        if (options.StrictMode) {
          ItemList<SchemaInfo> schemas = GetSchemaInputs(catalogName, schemaName);
          using (SourceEnumerator<SchemaInfo> schemaEnumerator = schemas.GetTypedEnumerator()) {
            while (schemaEnumerator.MoveNext()) {
              SchemaInfo schemaInfo = schemaEnumerator.Current;
              procedures.AddRange(source.GetProcedures(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), procedureName));
            }
          }
        }
        else {
          procedures.AddRange(source.GetProcedures(catalogName, schemaName, procedureName));
        }
        if (IsFilteringPattern(catalogPattern))
          filters.Add(catalogPattern);
        if (IsFilteringPattern(schemaPattern))
          filters.Add(schemaPattern);
        filters.Add(namePattern);
      }

      // CaseSensitive false adds a kind-1001 pattern on ProcedureName; TrimValues sorts the list.
      if (!options.CaseSensitive) {
        filters.Add(new LikePattern(1001, null, "ProcedureName"));
      }
      procedures.Filter(filters);
      if (options.TrimValues) {
        procedures.Sort();
      }
      return procedures.ToArray();
    }

    internal SpParameterInfo[] QuerySpParameterInfos(string catalog, string schema, string name, DisplayOptions options) {
      IDataAccess source = GetMetadataAccess();
      LikePattern catalogPattern = LikePattern.FromLikeText(catalog, "CatalogName");
      LikePattern schemaPattern = LikePattern.FromLikeText(schema, "SchemaName");
      LikePattern namePattern = LikePattern.FromLikeText(name, "ProcedureName");
      ParameterInfoList parameters = new ParameterInfoList();
      ItemList<LikePattern> filters = new ItemList<LikePattern>();

      if (IndexOfIgnoreCase((string[])GetDbOption(DbOptions.QueryFullMetadata), "SPParameters") > -1) {
        parameters.AddRange(source.GetProcedureParameters(null, null, null));
        if (catalogPattern.kind != 0)
          filters.Add(catalogPattern);
        if (schemaPattern.kind != 0)
          filters.Add(schemaPattern);
        if (namePattern.kind != 0)
          filters.Add(namePattern);
      }
      else {
        string catalogName = catalogPattern.kind == 1 ? catalog : null;
        string schemaName = schemaPattern.kind == 1 ? schema : null;
        string procedureName = namePattern.kind == 1 ? name : null;
        // With UseIndex and no kind-1 name, procedures are listed first (per schema when
        // ExpandCatalogSchemas is on) and parameters are fetched for each; DeferLoad becomes the
        // listing's CaseSensitive flag.
        if (procedureName == null && options.UseIndex) {
          SqlSyntaxOptions procedureOptions = new SqlSyntaxOptions();
          procedureOptions.StrictMode = GetOptionFlag(DbOptions.ExpandCatalogSchemas, true);
          procedureOptions.CaseSensitive = options.DeferLoad;
          procedureOptions.TrimValues = false;
          SpInfo[] procedures = QuerySpInfos(catalogName, schemaName, procedureName, procedureOptions);
          if (procedures != null) {
            foreach (SpInfo procedure in procedures) {
              parameters.AddRange(source.GetProcedureParameters(procedure.GetCatalogName(), procedure.GetSchemaName(), procedure.GetProcedureName()));
            }
          }
        }
        else {
          parameters.AddRange(source.GetProcedureParameters(catalogName, schemaName, procedureName));
        }
        if (IsFilteringPattern(catalogPattern))
          filters.Add(catalogPattern);
        if (IsFilteringPattern(schemaPattern))
          filters.Add(schemaPattern);
        if (IsFilteringPattern(namePattern))
          filters.Add(namePattern);
      }

      // Without ShowHidden, a Direction pattern built from a fixed text is added, but only if
      // IsFilteringPattern accepts its kind.
      if (!options.ShowHidden) {
        LikePattern direction = LikePattern.FromLikeText("!6", "Direction");
        if (IsFilteringPattern(direction)) {
          filters.Add(direction);
        }
      }
      parameters.Filter(filters);
      return parameters.ToArray();
    }

    internal IndexInfo[] QueryIndexInfos(string catalog, string schema, string table, BinaryOptions options) {
      LikePattern catalogPattern = LikePattern.FromLikeText(catalog, "CatalogName");
      LikePattern schemaPattern = LikePattern.FromLikeText(schema, "SchemaName");
      LikePattern tablePattern = LikePattern.FromLikeText(table, "TableName");
      string catalogName = catalogPattern.kind == 1 ? catalog : null;
      string schemaName = schemaPattern.kind == 1 ? schema : null;
      string tableName = tablePattern.kind == 1 ? table : null;
      IndexInfoCollection indexes = new IndexInfoCollection();
      ItemList<LikePattern> filters = new ItemList<LikePattern>();

      // Columns are loaded first, with Encrypt passed as CacheOnWrite; a named table with no
      // columns throws here, before any index query.
      ConnectionOptions2 columnOptions = new ConnectionOptions2();
      columnOptions.CacheOnRead = true;
      columnOptions.CacheOnWrite = options.Encrypt;
      columnOptions.CacheOnDelete = true;
      ColumnInfo[] columns = QueryColumnInfos(catalogName, schemaName, tableName, columnOptions);
      foreach (ColumnInfo column in columns) {
        if (column.GetIsKey()) {
          // Each key column yields a synthesized unique primary index named after the upper-cased
          // table, so column id of table orders gives ORDERS_PRIMARYKEY.
          indexes.Append(new IndexInfo(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableName().ToUpper() + "_PRIMARYKEY", column.GetColumnName(), true, true, 3, "A", column.GetOrdinal(), (PropertyMap)null));
        }
      }

      // If the source raises StatementException, index retrieval stops quietly and the entries
      // collected so far, including the synthesized keys, are kept.
      try {
        IDataAccess source = GetMetadataAccess();
        // Compress with no table name queries indexes table by table over the tables and views;
        // otherwise one call is made.
        if (tableName == null && options.Compress) {
          RowCacheOptions tableOptions = new RowCacheOptions();
          tableOptions.EnableRowCache = GetOptionFlag(DbOptions.ExpandCatalogSchemas, true);
          tableOptions.EnableColumnCache = false;
          tableOptions.EnableSchemaCheck = false;
          TableInfo[] tables = GetTableInfos(catalogName, schemaName, tableName, tableOptions);
          TableInfo[] views = QueryViewInfos(catalogName, schemaName, tableName, tableOptions);
          int tableCount = tables == null ? 0 : tables.Length;
          int viewCount = views == null ? 0 : views.Length;
          for (int i = 0; i < tableCount + viewCount; i++) {
            TableInfo info = i < tableCount ? tables[i] : views[i - tableCount];
            IndexInfo[] found = source.GetIndexes(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName());
            foreach (IndexInfo index in found) {
              // A source index is added only when no entry with the same catalog, schema, table
              // and column exists yet, so synthesized key entries take precedence over reported
              // ones.
              if (indexes.FindIndexPosition(index.GetCatalogName(), index.GetSchemaName(), index.GetTableName(), index.GetColumnName()) < 0) {
                indexes.Append(index);
              }
            }
          }
        }
        else {
          IndexInfo[] found = source.GetIndexes(catalogName, schemaName, tableName);
          foreach (IndexInfo index in found) {
            if (indexes.FindIndexPosition(index.GetCatalogName(), index.GetSchemaName(), index.GetTableName(), index.GetColumnName()) < 0) {
              indexes.Append(index);
            }
          }
        }
      }
      catch (StatementException) {
      }

      // Catalog, schema and table patterns are applied locally only for the filtering kinds.
      if (IsFilteringPattern(catalogPattern))
        filters.Add(catalogPattern);
      if (IsFilteringPattern(schemaPattern))
        filters.Add(schemaPattern);
      if (IsFilteringPattern(tablePattern))
        filters.Add(tablePattern);
      indexes.Filter(filters);
      // Verbose sorts the index list.
      if (options.Verbose) {
        indexes.Sort();
      }
      return indexes.ToArray();
    }

    /// <summary>
    /// Gets the catalog/schema pairs broken down from the given inputs.
    /// </summary>
    private ItemList<SchemaInfo> GetSchemaInputs(string catalog, string schema) {
      string[] catalogs = null;
      ItemList<SchemaInfo> csList = new ItemList<SchemaInfo>();

      // A missing catalog or schema is filled from the provider's named property first and then
      // from the plain catalog or schema property, but only for the dimensions the provider
      // supports.
      bool supportsCatalogs = GetOptionFlag(DbOptions.SupportsMultipleCatalogs, false);
      bool supportsSchemas = GetOptionFlag(DbOptions.SupportsMultipleSchemas, false);

      //
      // Default inputs as is necessary.
      //
      if (supportsCatalogs && catalog == null) {
        if (!Utilities.IsNullOrEmpty(GetConnectionProperty(GetDbOptionString(DbOptions.CatalogProperty)))) {
          catalog = GetConnectionProperty(GetDbOptionString(DbOptions.CatalogProperty));
        }
        else if (!Utilities.IsNullOrEmpty(GetConnectionProperty("catalog"))) {
          catalog = GetConnectionProperty("catalog");
        }
      }

      if (supportsSchemas && schema == null) {
        if (!Utilities.IsNullOrEmpty(GetConnectionProperty(GetDbOptionString(DbOptions.SchemaProperty)))) {
          schema = GetConnectionProperty(GetDbOptionString(DbOptions.SchemaProperty));
        }
        else if (!Utilities.IsNullOrEmpty(GetConnectionProperty("schema"))) {
          schema = GetConnectionProperty("schema");
        }
      }

      try {
        // Both supported: one catalog, or every catalog from ListCatalogs, each expanded with
        // ListSchemas when no schema is given and otherwise paired with the schema.
        if (supportsCatalogs && supportsSchemas) {
          if (catalog != null) {
            catalogs = new string[] { catalog };
          }
          else {
            catalogs = ListCatalogs();
          }

          if (catalogs != null && catalogs.Length > 0) {
            if (schema == null) {
              foreach (string c in catalogs) {
                SchemaInfo[] sis = ListSchemas(c);
                if (sis != null) {
                  foreach (SchemaInfo si in sis) {
                    csList.Add(si);
                  }
                }
              }
            }
            else {
              foreach (string c in catalogs) {
                csList.Add(new SchemaInfo(c, schema, (PropertyMap)null));
              }
            }
          }
        }
        else if (supportsCatalogs && !supportsSchemas) {
          // Catalogs only: each catalog is paired with the schema as given, which may be null.
          if (catalog == null) {
            catalogs = ListCatalogs();
            for (int i = 0; catalogs != null && i < catalogs.Length; i++) {
              csList.Add(new SchemaInfo(catalogs[i], schema, (PropertyMap)null));
            }
          }
          else {
            csList.Add(new SchemaInfo(catalog, schema, (PropertyMap)null));
          }
        }
        else if (!supportsCatalogs && supportsSchemas) {
          // Schemas only: ListSchemas(null) supplies the list when no schema is given, and it
          // falls back to the current catalog itself.
          if (schema == null) {
            SchemaInfo[] sis = ListSchemas(null);
            if (sis != null) {
              foreach (SchemaInfo si in sis) {
                csList.Add(si);
              }
            }
          }
          else {
            csList.Add(new SchemaInfo(catalog, schema, (PropertyMap)null));
          }
        }
        else {
          // Neither supported: the inputs are returned as one pair, nulls included.
          csList.Add(new SchemaInfo(catalog, schema, (PropertyMap)null));
        }
      }
      catch (Exception e) {
        // Any failure, including one from ListCatalogs or ListSchemas, is wrapped as a
        // ConnectionException.
        throw new DetailedException("ConnectionException", ExceptionFormatter.GetMessage(e), e);
      }
      return csList;
    }

    /// <summary>
    /// Gets a cached data access handle for retrieving metadata.
    /// </summary>
    private MetadataCacheAccess GetMetadataAccess() {
      // Built once per connection. The proxy sits inside the caching layer, so cached entries are
      // already case-normalized and filtered. Reset clears the cache entry and drops this
      // instance.
      if (metadataAccess == null) {
        IDataAccess access = GetDataAccess();
        access = new MetadataProxy(access, this);
        if (GetFlag("cachemetadata", false)) {
          access = new CachingDataAccess(this, access);
        }
        metadataAccess = new MetadataCacheAccess(this, access);
      }
      return metadataAccess;
    }

    public CacheSettings GetConnectionInfo() {
      CacheSettings info;
      try {
        // Settings are parsed from the unmasked full connection string; a parse failure gives
        // default settings instead of an error.
        info = CacheSettings.Create(GetConnectionString(false), null, null);
      }
      catch (Exception) {
        info = new CacheSettings();
      }
      return info;
    }

    private static ColumnInfoCollection StripColumnFlags(ColumnInfoCollection columns) {
      ItemList<ColumnInfo> stripped = new ItemList<ColumnInfo>();
      if (columns != null) {
        for (int i = 0; i < columns.GetCount(); i++) {
          ColumnInfo column = ((ItemCollection<ColumnInfo>)columns).GetItem(i);
          // Each column is rebuilt with its position as its ordinal, binary type 0, nullable true
          // and no reference, and with the generated, owned, hidden, read-only, key and
          // auto-increment flags set to false; names, types, sizes and description are kept.
          stripped.Add(ColumnInfo.CreateFrom(column, i, column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(), column.GetDataType(), 0, column.GetColumnSize(), column.GetPrecision(), column.GetScale(), false, false, false, true, false, false, false, column.GetDescription(), (string)null));
        }
      }
      return new ColumnInfoCollection(stripped.ToArray());
    }

    private static void SetOrRemove(PropertyMap map, string name, string value) {
      // Keys are lower-cased; a null value removes an existing entry instead of storing null.
      string key = name.ToLower();
      if (value == null) {
        if (map.ContainsKey(key)) {
          map.Remove(key);
        }
      }
      else {
        map.ReplaceValue(key, value);
      }
    }

    internal static string NextConnectionId() {
      // Interlocked.Increment makes each id distinct across threads; the first connection in the
      // process gets "1".
      return string.Concat(System.Threading.Interlocked.Increment(ref connectionCounter));
    }

    private static int IndexOfIgnoreCase(string[] values, string value) {
      // A null array or no case-insensitive match gives -1.
      if (values != null) {
        for (int i = 0; i < values.Length; i++) {
          if (Utilities.EqualsIgnoreCase(values[i], value)) {
            return i;
          }
        }
      }
      return -1;
    }

    private static bool IsFilteringPattern(LikePattern pattern) {
      // Only these pattern kinds are applied as local filters on the catalog, schema and name
      // paths of the Query*Infos helpers.
      return pattern.kind == 4 || pattern.kind == 2 || pattern.kind == 3 || pattern.kind == 6;
    }

    public static object syncLock = new object();
    /// <summary>
    /// Shared by every instance through NextConnectionId.
    /// </summary>
    private static long connectionCounter = 0L;
    /// <summary>
    /// Guards the one-time build of the reserved word set.
    /// </summary>
    private static object reservedWordsLock = new object();

    /// <summary>
    /// Logs metadata requests and applies the connection's case and catalog/schema rules to their results.
    /// </summary>
    internal sealed class MetadataProxy : ProxyIDataAccess, IMetadataAccess, IDataAccess {
      /// <summary>
      /// The owning connection, whose settings, options and logger every override uses.
      /// </summary>
      private ConnectionBase connection;

      public MetadataProxy(IDataAccess next, ConnectionBase connection) : base(connection, next) {
        this.connection = connection;
      }

      public override string[] GetCatalogs() {
        // Every override follows the same pattern: log the request at level 2, call the next
        // layer, adjust the result with the connection's settings, then log the count and elapsed
        // milliseconds at level 1, or log the error and rethrow it unchanged.
        connection.LogMessage(MessageCatalog.Format("Executing catalog query.", new object[0]), 2);
        long begin = SystemUtil.GetUnixTimeMilliseconds();
        try {
          string[] catalogs = GetNext().GetCatalogs();
          if (catalogs != null) {
            connection.settings.Load(connection);
            ConnectionSettings settings = connection.settings;
            // With ReturnCatalog false, a non-null result is replaced by an empty array; a null
            // result passes through.
            if (!settings.returnCatalog) {
              catalogs = new string[0];
            }
          }
          long end = SystemUtil.GetUnixTimeMilliseconds();
          LogSuccess(MessageCatalog.Format("Executed catalog query,", new object[0]), catalogs == null ? 0 : catalogs.Length, end - begin);
          return catalogs;
        }
        catch (Exception e) {
          LogError(MessageCatalog.Format("Executed catalog query,", new object[0]), e);
          throw;
        }
      }

      public override SchemaInfo[] GetSchemas(string catalog) {
        connection.LogMessage(MessageCatalog.Format("Executing schema query: [{0}].", new object[] { Display(catalog) }), 2);
        long begin = SystemUtil.GetUnixTimeMilliseconds();
        try {
          SchemaInfo[] schemas = GetNext().GetSchemas(catalog);
          if (schemas != null) {
            connection.settings.Load(connection);
            ConnectionSettings settings = connection.settings;
            // Entries are rebuilt only when a name actually needs blanking; untouched entries are
            // reused as they came.
            if (!settings.returnCatalog || !settings.returnSchema) {
              SchemaInfo[] adjusted = new SchemaInfo[schemas.Length];
              for (int i = 0; i < schemas.Length; i++) {
                SchemaInfo info = schemas[i];
                string catalogName = info.GetCatalogName();
                string schemaName = info.GetSchemaName();
                bool changed = false;
                if (!settings.returnCatalog && catalogName != null) {
                  catalogName = null;
                  changed = true;
                }
                if (!settings.returnSchema && schemaName != null) {
                  schemaName = null;
                  changed = true;
                }
                if (changed)
                  adjusted[i] = SchemaInfo.CreateFrom(info, catalogName, schemaName);
                else
                  adjusted[i] = info;
              }
              schemas = adjusted;
            }
          }
          long end = SystemUtil.GetUnixTimeMilliseconds();
          LogSuccess(MessageCatalog.Format("Executed schema query: [{0}],", new object[] { Display(catalog) }), schemas == null ? 0 : schemas.Length, end - begin);
          return schemas;
        }
        catch (Exception e) {
          LogError(MessageCatalog.Format("Executed schema query: [{0}],", new object[] { Display(catalog) }), e);
          throw;
        }
      }

      public override TableInfo[] GetTables(string catalog, string schema, string table) {
        connection.LogMessage(MessageCatalog.Format("Executing table schema query: [{0}].", new object[] { Display(table) }), 2);
        long begin = SystemUtil.GetUnixTimeMilliseconds();
        try {
          // Both table overrides go through LoadTables; GetTables passes no type list.
          TableInfo[] tables = LoadTables(catalog, schema, table, null, TableKind.Table);
          long end = SystemUtil.GetUnixTimeMilliseconds();
          LogSuccess(MessageCatalog.Format("Executed table schema query: Table: [{0}],", new object[] { Display(table) }), tables == null ? 0 : tables.Length, end - begin);
          return tables;
        }
        catch (Exception e) {
          LogError(MessageCatalog.Format("Executed table schema query: Table: [{0}],", new object[] { Display(table) }), e);
          throw;
        }
      }

      public TableInfo[] GetTableInfos(string catalog, string schema, string table, string[] types) {
        connection.LogMessage(MessageCatalog.Format("Executing table schema query: [{0}].", new object[] { Display(table) }), 2);
        long begin = SystemUtil.GetUnixTimeMilliseconds();
        try {
          TableInfo[] tables = LoadTables(catalog, schema, table, types, TableKind.Table);
          long end = SystemUtil.GetUnixTimeMilliseconds();
          LogSuccess(MessageCatalog.Format("Executed table schema query: Table: [{0}],", new object[] { Display(table) }), tables == null ? 0 : tables.Length, end - begin);
          return tables;
        }
        catch (Exception e) {
          LogError(MessageCatalog.Format("Executed table schema query: Table: [{0}],", new object[] { Display(table) }), e);
          throw;
        }
      }

      public override TableInfo[] GetViews(string catalog, string schema, string view) {
        connection.LogMessage(MessageCatalog.Format("Executing view schema query: [{0}].", new object[] { Display(view) }), 2);
        long begin = SystemUtil.GetUnixTimeMilliseconds();
        try {
          // Views pass a VIEW type list and the View kind, which selects the views filter and
          // enables the views-as-tables retyping in LoadTables.
          TableInfo[] views = LoadTables(catalog, schema, view, new string[] { "VIEW" }, TableKind.View);
          long end = SystemUtil.GetUnixTimeMilliseconds();
          LogSuccess(MessageCatalog.Format("Executed view schema query: [{0}],", new object[] { Display(view) }), views == null ? 0 : views.Length, end - begin);
          return views;
        }
        catch (Exception e) {
          LogError(MessageCatalog.Format("Executed view schema query: [{0}],", new object[] { Display(view) }), e);
          throw;
        }
      }

      public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
        connection.LogMessage(MessageCatalog.Format("Executing column schema query: [{0}].", new object[] { Display(table) }), 2);
        long begin = SystemUtil.GetUnixTimeMilliseconds();
        try {
          ColumnInfo[] columns = GetNext().GetColumns(catalog, schema, table);
          connection.settings.Load(connection);
          bool upperCase = connection.settings.upperCaseIdentifiers;
          bool returnCatalog = connection.settings.returnCatalog;
          bool returnSchema = connection.settings.returnSchema;
          // Ordinals are renumbered when Columns is listed in QueryFullMetadata.
          bool fullMetadata = ConnectionBase.IndexOfIgnoreCase((string[])connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1;
          // The array from the next layer is edited in place, and an entry is replaced only when
          // something changed.
          if (upperCase || !returnCatalog || !returnSchema || fullMetadata) {
            int ordinal = 0;
            for (int i = 0; i < columns.Length; i++) {
              ColumnInfo column = columns[i];
              string catalogName = column.GetCatalogName();
              string schemaName = column.GetSchemaName();
              string tableName = column.GetTableName();
              string columnName = column.GetColumnName();
              int columnOrdinal = column.GetOrdinal();
              bool changed = false;
              if (!returnCatalog && catalogName != null) {
                catalogName = null;
                changed = true;
              }
              if (!returnSchema && schemaName != null) {
                schemaName = null;
                changed = true;
              }
              if (upperCase) {
                catalogName = Utilities.ToUpperInvariant(catalogName);
                schemaName = Utilities.ToUpperInvariant(schemaName);
                tableName = Utilities.ToUpperInvariant(tableName);
                columnName = Utilities.ToUpperInvariant(columnName);
                changed = true;
              }
              // Ordinals restart at 0 whenever the table, schema or catalog differs from the
              // previous entry, so columns A.x, A.y and B.z get 0, 1 and 0.
              if (fullMetadata) {
                if (i > 0) {
                  ColumnInfo previous = columns[i - 1];
                  if (!(Utilities.EqualsIgnoreCase(tableName, previous.GetTableName()) && Utilities.EqualsIgnoreCase(schemaName, previous.GetSchemaName()) && Utilities.EqualsIgnoreCase(catalogName, previous.GetCatalogName()))) {
                    ordinal = 0;
                  }
                }
                if (columnOrdinal != ordinal) {
                  columnOrdinal = ordinal;
                  changed = true;
                }
                ordinal++;
              }
              if (changed) {
                // Rebuilt columns also use the table and column names as their aliases.
                columns[i] = ColumnInfo.CreateFrom(column, columnOrdinal, catalogName, schemaName, tableName, tableName, columnName, columnName, column.GetDataType(), column.GetBinaryDataType(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), column.GetIsAutoIncrement(), column.GetDescription(), column.GetReference());
              }
            }
          }
          long end = SystemUtil.GetUnixTimeMilliseconds();
          LogSuccess(MessageCatalog.Format("Executed column schema query: [{0}],", new object[] { Display(table) }), columns == null ? 0 : columns.Length, end - begin);
          return columns;
        }
        catch (Exception e) {
          LogError(MessageCatalog.Format("Executed column schema query: [{0}],", new object[] { Display(table) }), e);
          throw;
        }
      }

      public override SpInfo[] GetProcedures(string catalog, string schema, string name) {
        connection.LogMessage(MessageCatalog.Format("Executing procedure schema query: [{0}],", new object[] { Display(name) }), 2);
        long begin = SystemUtil.GetUnixTimeMilliseconds();
        try {
          SpInfo[] procedures = GetNext().GetProcedures(catalog, schema, name);
          if (procedures != null) {
            connection.settings.Load(connection);
            bool upperCase = connection.settings.upperCaseIdentifiers;
            bool returnCatalog = connection.settings.returnCatalog;
            bool returnSchema = connection.settings.returnSchema;
            // Procedures get the same blanking and upper-casing as columns, without renumbering.
            if (upperCase || !returnCatalog || !returnSchema) {
              for (int i = 0; i < procedures.Length; i++) {
                SpInfo procedure = procedures[i];
                string catalogName = procedure.GetCatalogName();
                string schemaName = procedure.GetSchemaName();
                string procedureName = procedure.GetProcedureName();
                bool changed = false;
                if (!returnCatalog && catalogName != null) {
                  catalogName = null;
                  changed = true;
                }
                if (!returnSchema && schemaName != null) {
                  schemaName = null;
                  changed = true;
                }
                if (upperCase) {
                  catalogName = Utilities.ToUpperInvariant(catalogName);
                  schemaName = Utilities.ToUpperInvariant(schemaName);
                  procedureName = Utilities.ToUpperInvariant(procedureName);
                  changed = true;
                }
                if (changed) {
                  procedures[i] = SpInfo.CreateFrom(procedure, catalogName, schemaName, procedureName, procedure.GetProcedureType(), procedure.GetIsHidden(), procedure.GetDescription());
                }
              }
            }
          }
          long end = SystemUtil.GetUnixTimeMilliseconds();
          LogSuccess(MessageCatalog.Format("Executed procedure schema query: [{0}],", new object[] { Display(name) }), procedures == null ? 0 : procedures.Length, end - begin);
          return procedures;
        }
        catch (Exception e) {
          LogError(MessageCatalog.Format("Executed procedure schema query: [{0}],", new object[] { Display(name) }), e);
          throw;
        }
      }

      public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string name) {
        connection.LogMessage(MessageCatalog.Format("Executing procedure parameters schema query: [{0}],", new object[] { Display(name) }), 2);
        long begin = SystemUtil.GetUnixTimeMilliseconds();
        try {
          SpParameterInfo[] parameters = GetNext().GetProcedureParameters(catalog, schema, name);
          if (parameters != null) {
            connection.settings.Load(connection);
            bool upperCase = connection.settings.upperCaseIdentifiers;
            bool returnCatalog = connection.settings.returnCatalog;
            bool returnSchema = connection.settings.returnSchema;
            // Parameters keep their ordinal and id; only the names change.
            if (upperCase || !returnCatalog || !returnSchema) {
              for (int i = 0; i < parameters.Length; i++) {
                SpParameterInfo parameter = parameters[i];
                string catalogName = parameter.GetCatalogName();
                string schemaName = parameter.GetSchemaName();
                string procedureName = parameter.GetProcedureName();
                string parameterName = parameter.GetParameterName();
                bool changed = false;
                if (!returnCatalog && catalogName != null) {
                  catalogName = null;
                  changed = true;
                }
                if (!returnSchema && schemaName != null) {
                  schemaName = null;
                  changed = true;
                }
                if (upperCase) {
                  catalogName = Utilities.ToUpperInvariant(catalogName);
                  schemaName = Utilities.ToUpperInvariant(schemaName);
                  procedureName = Utilities.ToUpperInvariant(procedureName);
                  parameterName = Utilities.ToUpperInvariant(parameterName);
                  changed = true;
                }
                if (changed) {
                  parameters[i] = SpParameterInfo.CreateFrom(parameter, parameter.GetOrdinal(), parameter.GetId(), catalogName, schemaName, procedureName, parameterName, parameter.GetParamType(), parameter.GetDataType(), parameter.GetColumnSize(), parameter.GetPrecision(), parameter.GetScale(), parameter.GetIsNullable(), parameter.GetIsRequired(), parameter.GetDataTypeName(), parameter.GetDescription());
                }
              }
            }
          }
          long end = SystemUtil.GetUnixTimeMilliseconds();
          LogSuccess(MessageCatalog.Format("Executed procedure parameters schema query: [{0}].", new object[] { Display(name) }), parameters == null ? 0 : parameters.Length, end - begin);
          return parameters;
        }
        catch (Exception e) {
          LogError(MessageCatalog.Format("Executed procedure parameters schema query: [{0}].", new object[] { Display(name) }), e);
          throw;
        }
      }

      public override IndexInfo[] GetIndexes(string catalog, string schema, string table) {
        connection.LogMessage(MessageCatalog.Format("Executing indexes schema query: [{0}].", new object[] { Display(table) }), 2);
        long begin = SystemUtil.GetUnixTimeMilliseconds();
        try {
          IndexInfo[] indexes = GetNext().GetIndexes(catalog, schema, table);
          if (indexes != null) {
            connection.settings.Load(connection);
            bool upperCase = connection.settings.upperCaseIdentifiers;
            bool returnCatalog = connection.settings.returnCatalog;
            bool returnSchema = connection.settings.returnSchema;
            if (upperCase || !returnCatalog || !returnSchema) {
              for (int i = 0; i < indexes.Length; i++) {
                IndexInfo index = indexes[i];
                string catalogName = index.GetCatalogName();
                string schemaName = index.GetSchemaName();
                string tableName = index.GetTableName();
                string columnName = index.GetColumnName();
                bool changed = false;
                if (!returnCatalog && catalogName != null) {
                  catalogName = null;
                  changed = true;
                }
                if (!returnSchema && schemaName != null) {
                  schemaName = null;
                  changed = true;
                }
                if (upperCase) {
                  catalogName = Utilities.ToUpperInvariant(catalogName);
                  schemaName = Utilities.ToUpperInvariant(schemaName);
                  tableName = Utilities.ToUpperInvariant(tableName);
                  columnName = Utilities.ToUpperInvariant(columnName);
                  changed = true;
                }
                if (changed) {
                  // The column name is passed for both name arguments that follow the table name.
                  indexes[i] = IndexInfo.CreateFrom(index, catalogName, schemaName, tableName, columnName, columnName, index.GetIsUnique(), index.GetIsprimary(), index.GetType(), index.GetSortOrder(), index.GetOrdinal());
                }
              }
            }
          }
          long end = SystemUtil.GetUnixTimeMilliseconds();
          LogSuccess(MessageCatalog.Format("Executed indexes schema query: [{0}],", new object[] { Display(table) }), indexes == null ? 0 : indexes.Length, end - begin);
          return indexes;
        }
        catch (Exception e) {
          LogError(MessageCatalog.Format("Executed indexes schema query: [{0}],", new object[] { Display(table) }), e);
          throw;
        }
      }

      /// <summary>
      /// Loads the tables or views, adding those configured in the Tables/Views properties.
      /// </summary>
      private TableInfo[] LoadTables(string catalog, string schema, string table, string[] types, TableKind kind) {
        bool includeSource = true;
        bool isTable = kind == TableKind.Table;
        connection.settings.Load(connection);
        ConnectionSettings settings = connection.settings;
        TableInfoCollection configured = new TableInfoCollection();
        // The Tables or Views property lists extra entries; without it, only the source results
        // are returned.
        string filter = isTable ? settings.tablesFilter : settings.viewsFilter;

        if (!Utilities.IsNullOrEmpty(filter)) {
          bool multipleCatalogs = connection.GetOptionFlag(DbOptions.SupportsMultipleCatalogs, false);
          bool multipleSchemas = connection.GetOptionFlag(DbOptions.SupportsMultipleSchemas, false);
          string defaultCatalog = connection.GetCatalogName();
          string defaultSchema = connection.GetSchemaName();
          // Entries are matched against the requested catalog and schema only where the provider
          // supports several of them, and against the current ones otherwise.
          string catalogFilter = multipleCatalogs ? catalog : defaultCatalog;
          string schemaFilter = multipleSchemas ? schema : defaultSchema;
          // Once a list is given, the source is queried only if an entry is "*". For example,
          // "*,extra" returns the source tables plus extra, while "extra" alone returns just
          // extra.
          includeSource = false;
          foreach (string entry in Utilities.SplitByCharCore(filter, true, ',', true, true)) {
            if (entry.Equals("*")) {
              includeSource = true;
              continue;
            }
            string[] parts = TokenSkipper.ParseQualifiedName(new SqlTokenizer(entry));
            // An entry qualified with a different catalog or schema is skipped; missing parts are
            // filled with the current catalog and schema.
            if ((parts[0] != null && !Utilities.EqualsIgnoreCase(parts[0], catalogFilter)) || (parts[1] != null && !Utilities.EqualsIgnoreCase(parts[1], schemaFilter)))
              continue;
            parts[0] = parts[0] == null ? defaultCatalog : parts[0];
            parts[1] = parts[1] == null ? defaultSchema : parts[1];
            // Only the table part is upper-cased here; catalog and schema are upper-cased later,
            // together with the source results.
            parts[2] = settings.upperCaseIdentifiers ? Utilities.ToUpperInvariant(parts[2]) : parts[2];
            configured.Append(new TableInfo(parts[0], parts[1], parts[2], isTable ? "TABLE" : "VIEW", null, null, false, null));
          }
        }

        TableInfoCollection results = new TableInfoCollection();
        if (includeSource) {
          IDataAccess next = GetNext();
          if (isTable) {
            // A next layer implementing IMetadataAccess receives the type list; any other gets the
            // plain GetTables call.
            if (next is IMetadataAccess)
              results.AddRange(((IMetadataAccess)next).GetTableInfos(catalog, schema, table, types));
            else
              results.AddRange(next.GetTables(catalog, schema, table));
          }
          else {
            results.AddRange(GetNext().GetViews(catalog, schema, table));
          }
        }

        using (SourceEnumerator<TableInfo> tableEnumerator = configured.GetList().GetTypedEnumerator()) {
          while (tableEnumerator.MoveNext()) {
            TableInfo info = tableEnumerator.Current;
            // A configured entry is appended only if the source did not already return the same
            // catalog, schema and table.
            if (results.IndexOfTable(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName()) < 0) {
              results.Append(info);
            }
          }
        }

        if (settings.upperCaseIdentifiers || !settings.returnCatalog || !settings.returnSchema || settings.returnViewsAsTables) {
          int count = results.GetCount();
          for (int i = 0; i < count; i++) {
            TableInfo info = results.GetItem(i);
            string catalogName = info.GetCatalogName();
            string schemaName = info.GetSchemaName();
            string tableName = info.GetTableName();
            string tableType = info.GetTableType();
            bool changed = false;
            if (!settings.returnCatalog && catalogName != null) {
              catalogName = null;
              changed = true;
            }
            if (!settings.returnSchema && schemaName != null) {
              schemaName = null;
              changed = true;
            }
            if (settings.upperCaseIdentifiers) {
              catalogName = Utilities.ToUpperInvariant(catalogName);
              schemaName = Utilities.ToUpperInvariant(schemaName);
              tableName = Utilities.ToUpperInvariant(tableName);
              changed = true;
            }
            // With ReturnViewsAsTables, every view that is not already typed TABLE is retyped as
            // TABLE.
            if (settings.returnViewsAsTables && kind == TableKind.View && !Utilities.EqualsIgnoreCase(tableType, "TABLE")) {
              tableType = "TABLE";
              changed = true;
            }
            if (changed) {
              results.SetItem(i, TableInfo.CreateFrom(info, catalogName, schemaName, tableName, tableType, info.GetProperties(), info.GetRemark(), info.GetIsHidden()));
            }
          }
        }

        // The table listing also gets the views through a recursive call with the View kind, so
        // one table request returns both.
        if (settings.returnViewsAsTables && kind == TableKind.Table) {
          results.AddRange(LoadTables(catalog, schema, table, types, TableKind.View));
        }
        // The merged result is sorted and returned as an array.
        return results.Sort();
      }

      private static string Display(string value) {
        // A null value shows as <NULL> in the log text.
        return value == null ? "<NULL>" : value;
      }

      private void LogSuccess(string executed, int count, long elapsed) {
        // Success lines read as the executed text, a space, then the result count and
        // milliseconds.
        connection.LogMessage(Utilities.FormatWithArgs("{0}{1}{2}", new string[] {
          executed,
          " ",
          MessageCatalog.Format("Success: {0} results ({1} ms).", new object[] { count, elapsed })
        }), 1);
      }

      private void LogError(string executed, Exception e) {
        connection.LogMessage(Utilities.FormatWithArgs("{0}{1}{2}", new string[] {
          executed,
          " ",
          MessageCatalog.Format("Error: {0}", new object[] { Utilities.GetExceptionMessage(e) })
        }), 1);
      }
    }

    /// <summary>
    /// Connection settings that are read once from the connection properties.
    /// </summary>
    internal sealed class ConnectionSettings {
      /// <summary>
      /// Nullable fields stay null when the property is missing or its parsing throws.
      /// </summary>
      public int? defaultColumnSize;
      public int? defaultDecimalPrecision;
      public int? defaultDecimalScale;
      public int? defaultTimestampScale;
      public int? booleanColumnSize;
      public string logFileName;
      public int? verbosity;
      public int? maxPrecision;
      public int? maxKeyColumnSize;
      public bool? offline;
      public bool? queryPassthrough;
      public bool? disableTelemetry;
      public bool returnCatalog;
      public bool returnSchema;
      public bool returnViewsAsTables;
      public string tablesFilter;
      public string viewsFilter;
      public bool upperCaseIdentifiers;
      private bool loaded;

      public ConnectionSettings() {
        loaded = false;
      }

      /// <summary>
      /// Everything is read only on the first call after construction or Reset; later calls return
      /// at once, so the values stay as loaded until a property change resets them.
      /// </summary>
      public void Load(ConnectionBase connection) {
        if (loaded)
          return;
        defaultColumnSize = ReadInt(connection, "defaultcolumnsize");
        defaultDecimalPrecision = ReadInt(connection, "defaultdecimalprecision");
        defaultDecimalScale = ReadInt(connection, "defaultdecimalscale");
        defaultTimestampScale = ReadInt(connection, "defaulttimestampscale");
        booleanColumnSize = ReadInt(connection, "booleancolumnsize");
        logFileName = ResolveLogFile(connection);
        verbosity = ReadInt(connection, "Verbosity");
        maxPrecision = ReadInt(connection, "maxprecision");
        maxKeyColumnSize = ReadInt(connection, "MaxKeyColumnSize");
        offline = ReadBool(connection, "offline");
        // The provider's configuration can rename the query passthrough property;
        // "QueryPassthrough" is the default name.
        queryPassthrough = ReadBool(connection, ProviderConfiguration.ConfigReader.GetConfigAsString(DbOptions.QueryPassthroughAlternativeName, "QueryPassthrough"));
        disableTelemetry = ReadBool(connection, "DisableTelemetry");
        // When the property gives no value, DisableTelemetry falls back to an environment variable
        // of the same name.
        if (!disableTelemetry.HasValue) {
          disableTelemetry = ReadEnvironmentBool("DisableTelemetry");
        }
        // ReturnCatalog and ReturnSchema default to true; the other flags default to false.
        returnCatalog = connection.GetFlag("ReturnCatalog", true);
        returnSchema = connection.GetFlag("ReturnSchema", true);
        returnViewsAsTables = connection.GetFlag("ReturnViewsAsTables", false);
        tablesFilter = connection.GetConnectionProperty("Tables");
        viewsFilter = connection.GetConnectionProperty("Views");
        upperCaseIdentifiers = connection.GetFlag("UpperCaseIdentifiers", false);
        loaded = true;
      }

      public void Reset() {
        loaded = false;
      }

      private string ResolveLogFile(ConnectionBase connection) {
        string logFile = connection.GetConnectionProperty("Logfile");
        // A relative log path with no "://" is joined to the base directory; rooted paths and
        // URL-style targets such as the SINKEVENT one are kept, and a failed join keeps the value
        // as given.
        if (logFile != null && logFile.Length > 0 && !Utilities.IsPathRooted(logFile) && logFile.IndexOf("://") < 0) {
          try {
            logFile = Utilities.CombinePath(connection.GetBaseDirectory(), logFile);
          }
          catch (Exception) {
          }
        }
        return logFile;
      }

      private int? ReadInt(ConnectionBase connection, string name) {
        string value = connection.GetConnectionProperty(name);
        // An empty or missing value gives null.
        if (!Utilities.IsNullOrEmpty(value)) {
          try {
            return Utilities.ParseIntOrDefault(value, 0);
          }
          catch (Exception) {
          }
        }
        return null;
      }

      private bool? ReadBool(ConnectionBase connection, string name) {
        string value = connection.GetConnectionProperty(name);
        if (!Utilities.IsNullOrEmpty(value)) {
          try {
            // A parse exception yields null.
            return Utilities.ParseBoolStrict(value, false);
          }
          catch (Exception) {
          }
        }
        return null;
      }

      private bool? ReadEnvironmentBool(string name) {
        string value = Environment.GetEnvironmentVariable(name);
        if (!Utilities.IsNullOrEmpty(value)) {
          try {
            return Utilities.ParseBoolStrict(value, false);
          }
          catch (Exception) {
          }
        }
        return null;
      }
    }

    /// <summary>
    /// Extensions configured through the provider options.
    /// </summary>
    internal sealed class ExtensionHolder {
      /// <summary>
      /// Slots filled by InitializeExtensions; each stays null when its option is missing or its
      /// creation failed.
      /// </summary>
      public IProviderOptionsExtension providerOptions;
      public IDataTypeExtension dataTypeExtension;
      public IFunctionResolver functionResolver;
      public IColumnSchema bulkInfoColumns;

      public ExtensionHolder() {
      }
    }
  }
}
