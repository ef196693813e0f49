/*
 * Holds the state of one provider connection: a dictionary of named properties, a CachedSettings
 * snapshot that is loaded on demand and marked stale by StoreConnectionValue, and helpers built on
 * first use such as data access, metadata access, loggers and converters. OpenConnection runs
 * InitializeConnection, which applies settings, validates the location, builds the logger and data
 * access, optionally connects and fills in a default catalog and schema, and only then sets the
 * open flag. CloseConnection disconnects, and ResetSession discards the properties and the cached
 * helpers. Every metadata listing goes through GetMetadataAccess, whose nested LoggingDataAccess
 * logs and renames results before the Get...Infos methods apply leftover MetadataFilter
 * restrictions.
 */
using EvdeFen.Sql;
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;

namespace RedshiftProvider
{
    /// <summary>
    /// Concrete subclasses must provide CreateSqlExecutor. Instance state is not guarded by locks
    /// here; only the reserved-name table and the instance counter are static and are written with
    /// synchronisation.
    /// </summary>
    internal abstract class DataConnection : BaseConnection, IDataConnection, IConnectionHost
    {
        /// <summary>
        /// Shared by every connection in the process. IsReservedName fills it once, under
        /// _reservedNamesLock, from the supported-features list, and nothing here refreshes it
        /// afterwards.
        /// </summary>
        private static AliasDictionary<string, bool> _reservedNames;
        /// <summary>
        /// Created in the constructor with this connection. ResetSession calls its i(),
        /// GetDriverPath reads its f(), and CreateCacheDataAccess reads the cache driver and cache
        /// connection string from it through GetCacheInfo.
        /// </summary>
        protected internal CacheDriverInfo CacheInfo;
        /// <summary>
        /// The data access used by connect, disconnect, transactions and metadata. GetDataAccess,
        /// EnsureDataAccess and ExecuteConnect create it on demand; the first two only log a
        /// creation failure and leave it null. ResetSession clears it, so the next open builds a
        /// fresh one.
        /// </summary>
        private IDataAccess _pool;
        /// <summary>
        /// Built once by GetMetadataAccess as a stack of wrappers over the data access;
        /// ResetSession calls its B() and then drops it.
        /// </summary>
        private MetadataAccess _metadataAccess;
        /// <summary>
        /// Chosen once in InitializeDialect: first a dialect type from the connection string
        /// builder, then the Dialect option, then the SqlParser default.
        /// </summary>
        private Dialect _sqlDialect;
        /// <summary>
        /// Either the LogSession made by InitializeLogger or, when _loggerConfig is set, a
        /// FileLogger made by GetLogger. While it is null, Log and LogException write nothing.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// Created on the first GetSessionCache call. ResetSession keeps the instance and only
        /// calls its o().
        /// </summary>
        private SessionCache _schemaSource;
        /// <summary>
        /// When set, GetStatementBuilder returns this shared builder instead of making a new one on
        /// each call.
        /// </summary>
        private StatementBuilder _dataAdapter;
        /// <summary>
        /// Created on the first CreateCacheDataAccess call. ResetSession calls its o() and then
        /// clears it.
        /// </summary>
        private CacheDataAccess _cacheFactory;
        private EvaluationHandler _systemCache;
        private DbOption _dbOption;
        /// <summary>
        /// The FunctionRegistry made in the constructor. It serves as the default function
        /// resolver, seeds CloneFunctionRegistry and receives RegisterFunction calls;
        /// ApplyCustomFunctions passes it the allowcustomfunctions flag during open.
        /// </summary>
        private FunctionRegistry _sqlDataConnection;
        /// <summary>
        /// Built on the first GetSecondaryConnectionHelper call and cleared in ResetSession.
        /// </summary>
        private ConnectionHelper _connectionConverter;
        /// <summary>
        /// Built on the first GetConnectionHelper call and cleared in ResetSession.
        /// </summary>
        private ConnectionHelper _clientConverter;
        /// <summary>
        /// Snapshot of frequently read properties. Load fills it once, and StoreConnectionValue and
        /// ApplyDynamicProperties call Reset so the next Load rereads the properties. Every reader
        /// of its fields in this file calls Load first, and new readers must do the same.
        /// </summary>
        private CachedSettings _connectionSource;
        private ResourcePool _cloudPostProcessor;
        /// <summary>
        /// Holds the four optional extensions made in InitializeExtensions. It is assigned before
        /// any option is read, so GetDbOption can safely look at its ProviderOptions member while
        /// the others are still being built.
        /// </summary>
        private ExtensionSet _extensions;
        /// <summary>
        /// API-call columns that GetApiCallColumns loads once; ResetSession does not clear this
        /// field.
        /// </summary>
        private ColumnSet _storeSchemaSource;
        private string _applicationName;
        private string _partnerName;

        public int MaxRetries = -1;
        /// <summary>
        /// All connection properties, keyed by the names StoreConnectionValue produces. Values are
        /// usually strings; GetConnectionObject returns any stored object, while
        /// GetConnectionProperty turns non-strings into null. ResetSession replaces the dictionary,
        /// which drops every property.
        /// </summary>
        protected internal AliasDictionary<string, object> ConnectionProperties = new AliasDictionary<string, object>();
        /// <summary>
        /// Takes the raw connection string in the constructor. Later it supplies the cultures, the
        /// data access and dialect types, and the edition text that other methods read from it.
        /// </summary>
        protected internal ConnectionStringBuilder ConnectionStringBuilder = new ConnectionStringBuilder();

        /// <summary>
        /// Tag from IdGenerator.Q. InitializeLogger uses it to build a SINKEVENT log target when an
        /// event listener is set but no log file is configured.
        /// </summary>
        private string _instanceTag = IdGenerator.Q();
        /// <summary>
        /// Numeric text from NextInstanceId. It appears in every Log line and is returned for the
        /// _userconnection pseudo-property.
        /// </summary>
        private string _instanceName = null;
        /// <summary>
        /// Set to true only as the last step of InitializeConnection, and back to false in
        /// ResetSession. While it is false, GetCatalogName and GetSchemaName supply defaults and
        /// SetConnectionProperty accepts every name.
        /// </summary>
        private bool _initialized = false;
        private IEventListener _eventListener = null;
        private LoggerConfig _loggerConfig = null;
        private ISchemaProvider _queryCache = null;
        private ProfileStore _apiProfile = null;
        /// <summary>
        /// Defaults that ApplyValueModes replaces during open when emptyvaluemode or nullvaluemode
        /// is present among the properties.
        /// </summary>
        internal ValueMode EmptyValueMode = ValueMode.O;
        internal ValueMode NullValueMode = ValueMode.G;
        private bool _continuing = false;
        /// <summary>
        /// CloseReader closes and releases this reader, and CloseConnection calls CloseReader
        /// first.
        /// </summary>
        private DataReaderBase _reader = null;
        /// <summary>
        /// StoreConnectionValue uses this to remove every run of whitespace from a normalised
        /// property name, so spaces inside a name do not reach the dictionary key.
        /// </summary>
        private Regex _fixWhitespace = new Regex("\\s+");

        public static object SyncRoot = new object();
        /// <summary>
        /// Process-wide counter for NextInstanceId; it is changed only through
        /// Interlocked.Increment.
        /// </summary>
        private static long _instanceCounter = 0;
        private static object _reservedNamesLock = new object();

        /// <summary>
        /// Each concrete connection must supply its own SQL executor.
        /// </summary>
        public abstract uq CreateSqlExecutor();

        public DataConnection() : this(null) { }
        /// <summary>
        /// The order of steps matters. Extensions come first because InitializeDialect and every
        /// later option read go through GetDbOption, which dereferences _extensions. The dialect is
        /// therefore chosen before ConnectionStringBuilder.j receives the connection string.
        /// </summary>
        public DataConnection(string connectionString)
        {
            InitializeExtensions();
            InitializeDialect();
            // Takes the next number from the shared counter; this becomes the connection's name in
            // its log lines.
            _instanceName = NextInstanceId();
            CacheInfo = new CacheDriverInfo(this);
            _sqlDataConnection = new FunctionRegistry((BaseConnection)this);
            ConnectionStringBuilder.j(connectionString);
            _connectionSource = new CachedSettings();
            // Built eagerly here. ResetSession sets it to null, and GetOptionSet rebuilds it on
            // demand.
            _dbOption = ConfigSource.U.Build();
        }

        /// <summary>
        /// Gets the name of the catalog for the given connection configuration.
        /// </summary>
        public string GetCatalogName()
        {
            // Lookup order: first the connection property named by the CatalogProperty option, or
            // "catalog" when StringHelper.Ro holds for that option. Before open only, the
            // DefaultCatalog option and then the fixed name are used next. For example, before
            // open with nothing set and no DefaultCatalog, the result is "EvdeFen", or "EVDEFEN"
            // when UpperCaseIdentifiers is on.
            string catalog;

            // Use the name of the catalog as defined in its catalog property or the standard "Catalog"
            string catalogConfigName = GetOptionString(DbOptions.CatalogProperty);
            if (StringHelper.Ro(catalogConfigName))
            {
                catalog = GetConnectionProperty("catalog");
            }
            else
            {
                catalog = GetConnectionProperty(catalogConfigName);
            }

            // If no catalog was found, use the default catalog setting, else a fixed default
            if (!_initialized && catalog == null)
            {
                string defaultCatalog = GetOptionString(DbOptions.DefaultCatalog);
                if (!StringHelper.Ro(defaultCatalog))
                {
                    catalog = defaultCatalog;
                }
                else
                {
                    catalog = "EvdeFen";
                }
            }

            // If no catalog was determined, define it as empty. this means no one selected catalog.
            if (StringHelper.Ro(catalog))
            {
                catalog = "";
            }

            // Upper-casing runs after the empty-string step, so an empty catalog stays empty.
            if (IsUpperCaseIdentifiers())
            {
                catalog = catalog.ToUpper();
            }

            return catalog;
        }

        /// <summary>
        /// Gets the name of the schema for the given connection configuration.
        /// </summary>
        public string GetSchemaName()
        {
            // The profile-derived schema is tried first. It is an empty string whenever
            // AllowMultipleSchemas is off, so the property lookup below runs in that case.
            string schema = GetSchemaFromProfile();
            if (schema == null || schema.Length == 0)
            {
                // Here the property name is read directly from ConfigSource.U. GetCatalogName
                // instead reads CatalogProperty through GetOptionString, and so through a provider
                // options extension when one exists.
                string schemaConfigName = ConfigSource.U.GetConfigAsString(DbOptions.SchemaProperty);
                if (StringHelper.Ro(schemaConfigName))
                {
                    schema = GetConnectionProperty("schema");
                }
                else
                {
                    schema = GetConnectionProperty(schemaConfigName);
                }
            }
            // For example, before open, with AllowMultipleSchemas off and no schema property, the
            // profile step gives "", the lookup gives null, and the result is "Redshift".
            if (!_initialized && schema == null)
            {
                schema = "Redshift"; // Default schema is the provider name
            }
            // Unlike the catalog path, schema is not turned into "" here, so after open a missing
            // schema stays null and is returned as null.
            if (IsUpperCaseIdentifiers() && schema != null)
            {
                schema = schema.ToUpper();
            }
            return schema;
        }

        /// <summary>
        /// A value indicating if the data connection has been initialized.
        /// </summary>
        public bool IsOpen()
        {
            bool value = _initialized;
            return value;
        }

        protected internal void CloseReader()
        {
            if (_reader != null)
            {
                // Errors from Close are ignored, so the reference is dropped even when the reader
                // cannot close.
                try
                {
                    _reader.Close();
                }
                catch (Exception)
                {
                }
                _reader = null;
            }
        }

        public virtual void OpenConnection()
        {
            // The edition text from ConnectionStringBuilder.y is read before opening, so both the
            // failure message and the success message can include it.
            SqlTextBuilder sb = new SqlTextBuilder();
            string productVersion = ConnectionStringBuilder.y();

            bool maskConnString = false;
            bool maskSensitiveConnectionProps = false;
            try
            {
                // Runs the whole open sequence. On any failure the connection is not marked open,
                // because the flag is set only at the end of that sequence.
                InitializeConnection();
            }
            catch (Exception e)
            {
                // The masking flags are read here, after the failure, from whatever properties
                // InitializeConnection managed to apply. By default the connection string is shown
                // but sensitive properties are masked.
                maskConnString = GetConnectionBool("HideConnectionStringInLog", false);
                maskSensitiveConnectionProps = GetConnectionBool("MaskSensitiveConnectionProperties", true);
                sb.IT("Failed to open Redshift connection. Version: [19.0.7209.0].");
                if (!StringHelper.Ro(productVersion)) { sb.IT(" Edition: [" + productVersion + "]."); }
                Log(sb.ToString(), 0);

                // Logged at severity 0, the same level this class uses for connect and disconnect
                // errors.
                Log("Connection String: " + (maskConnString ? "***connection string masked***" : BuildConnectionString(false, maskSensitiveConnectionProps)), 0);

                // An existing DataConnectionException is rethrown with its own code and stack. Any
                // other exception is wrapped under the ConnectionException code.
                if (e is DataConnectionException) { throw; }
                throw new DataConnectionException("ConnectionException", ArchiveException.Q(e), e);
            }

            // The flags are read again on success because the open may have added these properties
            // from stored or runtime settings.
            maskConnString = GetConnectionBool("HideConnectionStringInLog", false);
            maskSensitiveConnectionProps = GetConnectionBool("MaskSensitiveConnectionProperties", true);
            sb.IT(MessageFormatter.P("Opened {0} connection. Version: {1}.", new object[] { "Redshift", "19.0.7209.0" }));

            if (!StringHelper.Ro(productVersion))
            { sb.IT(" ").IT(MessageFormatter.P("Edition: [{0}].", new object[] { productVersion })); }
            Log(sb.ToString(), 1);
            Log(MessageFormatter.P("Connection String: {0}", new object[] { maskConnString ? "***connection string masked***" : BuildConnectionString(false, maskSensitiveConnectionProps) }), 1);

            // ConnectOnOpen (default false) adds a TestConnection round trip after a successful
            // open. It is separate from TransportConnectOnOpen, which controls the Connect call
            // inside InitializeConnection.
            if (GetConnectionBool("ConnectOnOpen", false))
            {
                VerifyConnection();
            }
        }

        public virtual void CloseConnection()
        {
            // The reader is closed first, even when the connection was never opened.
            CloseReader();

            try
            {
                // Disconnect and reset happen only for an open connection. ExecuteDisconnect logs
                // its own failures and returns normally, so the reset below still runs after a
                // failed disconnect.
                if (_initialized)
                {
                    ExecuteDisconnect();
                    ResetSession();
                }
            }
            catch (Exception e)
            {
                Log("Failed to close Redshift connection. " + StringHelper.Px(e), 1);
                throw new DataConnectionException("ConnectionException", ArchiveException.Q(e), e);
            }

            // Logged before the logger is released below. ResetSession does not touch _logger, so
            // this message still reaches the session log.
            Log(MessageFormatter.P("Closed {0} connection.", new object[] { "Redshift" }), 1);

            // A LogSession gets its a() call before the reference is dropped. After that,
            // GetLogger recreates a logger only when _loggerConfig is set.
            if (_logger != null)
            {
                if (_logger is LogSession)
                {
                    ((LogSession)_logger).a();
                }
                _logger = null;
            }
        }

        public void VerifyConnection()
        {
            var dataAccess = this.GetDataAccess();
            try
            {
                dataAccess.TestConnection();
            }
            catch (Exception e)
            {
                // LogException writes the innermost exception of the chain, not the wrapper around
                // it.
                LogException(e, 1);

                if (e is DataConnectionException) { throw; }
                throw new DataConnectionException("ConnectionException", ArchiveException.Q(e), e);
            }
        }

        /// <summary>
        /// Gets the catalogs for this connection
        /// </summary>
        public string[] GetCatalogs2()
        {
            // Providers with multiple catalogs ask the metadata source, and its LoggingDataAccess
            // empties the list when ReturnCatalog is false. Otherwise the answer is built locally:
            // no catalogs when ReturnCatalog is false, or else just the current catalog name.
            if (GetOptionBool(DbOptions.SupportsMultipleCatalogs, false))
            {
                return GetMetadataAccess().GetCatalogs();
            }
            else
            {
                _connectionSource.Load(this);
                string[] catalogs;
                if (!_connectionSource.ReturnCatalog)
                {
                    catalogs = new string[0];
                }
                else
                {
                    catalogs = new string[] { GetCatalogName() };
                }
                return catalogs;
            }
        }

        /// <summary>
        /// Gets the schemas for this connection
        /// </summary>
        /// <param name="catalog">the name of the catalog associated with this schema</param>
        public SchemaInfo[] GetSchemas2(string catalog)
        {
            string catalogName = catalog;
            // When StringHelper.Ro holds for the argument but not for the current catalog, the
            // current catalog is used instead. For example, GetSchemas2(null) with current catalog
            // "EvdeFen" queries "EvdeFen".
            if (StringHelper.Ro(catalogName) && !StringHelper.Ro(GetCatalogName()))
            {
                catalogName = GetCatalogName();
            }
            if (GetOptionBool(DbOptions.SupportsMultipleSchemas, false))
            {
                return GetMetadataAccess().GetSchemas(catalogName);
            }
            else
            {
                _connectionSource.Load(this);
                var multipleSchema = GetOptionBool(DbOptions.AllowMultipleSchemas, false);
                // Single-schema providers report exactly one schema: the configured schema when
                // AllowMultipleSchemas is on, otherwise the fixed "Redshift". When ReturnCatalog
                // or ReturnSchema is false, that part becomes null; for example, ReturnSchema
                // false gives (catalog, null).
                var schemaName = multipleSchema ? GetSchemaName() : "Redshift";
                return new SchemaInfo[] { new SchemaInfo(_connectionSource.ReturnCatalog ? catalogName : null, _connectionSource.ReturnSchema ? schemaName : null, (ObjectDictionary)null) };
            }
        }

        /// <summary>
        /// Gets a listing of tables for the optional catalog and/or schema
        /// </summary>
        /// <param name="catalog">The catalog of the data table (table qualifier)</param>
        /// <param name="schema">The schema of the data table (table owner)</param>
        /// <param name="table">The name of the data table</param>
        public virtual TableInfo[] GetTables(string catalog, string schema, string table)
        {
            // In GetTableInfosFiltered, y false means a single query with the given catalog and
            // schema instead of a walk over GetSearchSchemas. C true keeps out the extra filter
            // with code 1001, and J false skips the results.d() call.
            TableOptions options = new TableOptions();
            options.y = false;
            options.C = true;
            options.J = false;
            return GetTableInfos(catalog, schema, table, options);
        }

        /// <summary>
        /// Gets a listing of views for the optional catalog and/or schema
        /// </summary>
        /// <param name="catalog">The catalog of the view (table qualifier)</param>
        /// <param name="schema">The schema of the view (table owner)</param>
        /// <param name="view">The name of the view</param>
        public virtual TableInfo[] GetViews(string catalog, string schema, string view)
        {
            // Same option values as GetTables; GetViewInfos reads them in the same way.
            TableOptions options = new TableOptions();
            options.y = false;
            options.C = true;
            options.J = false;
            return this.GetViewInfos(catalog, schema, view, options);
        }

        /// <summary>
        /// Gets a listing of columns for the optional catalog, schema, and/or table
        /// </summary>
        /// <param name="catalog">The catalog of the data table (table qualifier)</param>
        /// <param name="schema">The schema of the data table (table owner)</param>
        /// <param name="table">The name of the data table</param>
        public virtual ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            // In GetColumnInfos, P false skips the per-table expansion, and a and B true keep out
            // the filters with codes 1001 and 1002.
            ColumnOptions options = new ColumnOptions();
            options.P = false;
            options.a = true;
            options.B = true;
            return GetColumnInfos(catalog, schema, table, options);
        }

        /// <summary>
        /// Gets a listing of indexes for the optional catalog, schema, and/or table
        /// </summary>
        /// <param name="catalog">The catalog of the data table (table qualifier)</param>
        /// <param name="schema">The schema of the data table (table owner)</param>
        /// <param name="table">The name of the data table</param>
        public virtual IndexInfo[] GetIndexCatalog(string catalog, string schema, string table)
        {
            // R false queries indexes once rather than table by table. f false becomes the a of
            // the key-column lookup, so that lookup adds its 1001 filter. Y false skips
            // results.d().
            IndexOptions options = new IndexOptions();
            options.R = false;
            options.f = false;
            options.Y = false;

            return GetIndexInfos(catalog, schema, table, options);
        }

        /// <summary>
        /// Gets a listing of procedures for the optional catalog and/or schema
        /// </summary>
        /// <param name="catalog">The catalog of the procedure (procedure qualifier)</param>
        /// <param name="schema">The schema of the procedure (procedure owner)</param>
        /// <param name="procedure">The name of the procedure</param>
        public virtual SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            // T false queries procedures in a single call, C true keeps out the 1001 filter, and D
            // false skips results.d().
            ProcedureOptions options = new ProcedureOptions();
            options.T = false;
            options.C = true;
            options.D = false;
            return GetProcedureInfos(catalog, schema, procedure, options);
        }

        /// <summary>
        /// Gets a listing of procedure parameters, including the return value, for the optional catalog and/or schema
        /// </summary>
        /// <param name="catalog">The catalog of the procedure (procedure qualifier)</param>
        /// <param name="schema">The schema of the procedure (procedure owner)</param>
        /// <param name="procedure">The name of the procedure</param>
        public virtual SpParameterInfo[] GetProcedureParametersWithDirection(string catalog, string schema, string procedure)
        {
            // x false queries parameters directly instead of listing procedures first; F is read
            // only when x is set. p true keeps out the "!6" Direction filter.
            ParameterOptions options = new ParameterOptions();
            options.x = false;
            options.F = true;
            options.p = true;
            return GetProcedureParameterInfos(catalog, schema, procedure, options);
        }

        /// <summary>
        /// Gets a listing of procedure parameters for the optional catalog and/or schema
        /// </summary>
        /// <param name="catalog">The catalog of the procedure (procedure qualifier)</param>
        /// <param name="schema">The schema of the procedure (procedure owner)</param>
        /// <param name="procedure">The name of the procedure</param>
        public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            // The only difference from GetProcedureParametersWithDirection is p false, which adds
            // the "!6" Direction restriction when NeedsFilter accepts it.
            ParameterOptions options = new ParameterOptions();
            options.x = false;
            options.F = true;
            options.p = false;
            return GetProcedureParameterInfos(catalog, schema, procedure, options);
        }

        /// <summary>
        /// Gets a list of tables for this data connection
        /// </summary>
        public MetadataList GetTableSet(string catalog, string schema, string table)
        {
            // throwOnError false becomes C false, so GetTableInfosFiltered adds its 1001 filter.
            return GetExpandedTableSet(catalog, schema, table, false);
        }

        /// <summary>
        /// Gets a list of tables for this data connection
        /// </summary>
        public MetadataList GetExpandedTableSet(string catalog, string schema, string table, bool throwOnError)
        {
            TableOptions options = new TableOptions();
            // y comes from ExpandCatalogSchemas through GetOptionBool, which consults the
            // extension, while J reads SortTables directly from ConfigSource.U.
            options.y = GetOptionBool(DbOptions.ExpandCatalogSchemas, true);
            options.C = throwOnError;
            options.J = ConfigSource.U.GetConfigAsBoolean(DbOptions.SortTables, true);
            // Every failure, including an existing DataConnectionException, is wrapped again under
            // the ConnectionException code.
            try { return new MetadataList(GetTableInfos(catalog, schema, table, options)); }
            catch (Exception e) { throw new DataConnectionException("ConnectionException", ArchiveException.Q(e), e); }
        }

        /// <summary>
        /// Gets a list of views for this data connection
        /// </summary>
        public MetadataList GetViewSet(string catalog, string schema, string view)
        {
            // Same defaults as GetTableSet, applied to views.
            return GetExpandedViewSet(catalog, schema, view, false);
        }

        /// <summary>
        /// Gets a list of views for this data connection
        /// </summary>
        public MetadataList GetExpandedViewSet(string catalog, string schema, string view, bool throwOnError)
        {
            TableOptions options = new TableOptions();
            options.y = GetOptionBool(DbOptions.ExpandCatalogSchemas, true);
            options.C = throwOnError;
            options.J = ConfigSource.U.GetConfigAsBoolean(DbOptions.SortTables, true);
            try { return new MetadataList(this.GetViewInfos(catalog, schema, view, options)); }
            catch (Exception e) { throw new DataConnectionException("ConnectionException", ArchiveException.Q(e), e); }
        }

        /// <summary>
        /// Gets a list of procedures for this data connection
        /// </summary>
        public ProcedureList GetProcedureSet(string catalog, string schema, string procedure)
        {
            // throwOnError false means GetProcedureInfos adds its 1001 filter.
            return GetExpandedProcedureSet(catalog, schema, procedure, false);
        }

        /// <summary>
        /// Gets a list of procedure parameters for this data connection
        /// </summary>
        public ProcedureParameterList GetProcedureParameterSet(string catalog, string schema, string procedure)
        {
            // x true lists procedures first when no name is pushed down. F false means that
            // listing adds its 1001 filter, and p true keeps the Direction filter out.
            ParameterOptions options = new ParameterOptions();
            options.x = true;
            options.F = false;
            options.p = true;
            try { return new ProcedureParameterList(GetProcedureParameterInfos(catalog, schema, procedure, options)); }
            catch (Exception e) { throw new DataConnectionException("ConnectionException", ArchiveException.Q(e), e); }
        }

        /// <summary>
        /// Gets a list of procedure parameters for this data connection
        /// </summary>
        public ProcedureParameterList GetProcedureParameterSetWithoutDirection(string catalog, string schema, string procedure)
        {
            // Identical to GetProcedureParameterSet except for p false, which adds the "!6"
            // Direction restriction.
            ParameterOptions options = new ParameterOptions();
            options.x = true;
            options.F = false;
            options.p = false;
            try { return new ProcedureParameterList(GetProcedureParameterInfos(catalog, schema, procedure, options)); }
            catch (Exception e) { throw new DataConnectionException("ConnectionException", ArchiveException.Q(e), e); }
        }

        /// <summary>
        /// Gets a list of columns for this data connection
        /// </summary>
        public ColumnSet GetColumnSet(string catalog, string schema, string table)
        {
            // Unlike the table, view and procedure sets, columns default to throwOnError true.
            // That sets B and so keeps out the 1002 filter.
            return GetExpandedColumnSet(catalog, schema, table, true);
        }

        /// <summary>
        /// Gets a list of columns for this data connection
        /// </summary>
        public ColumnSet GetExpandedColumnSet(string catalog, string schema, string table, bool throwOnError)
        {
            // The name goes through NameFormatter.w first. A null table skips this step, and
            // GetColumnInfos then expands over the listed tables and views when
            // ExpandCatalogSchemas is on.
            if (table != null) { table = NameFormatter.w(table); }

            ColumnOptions options = new ColumnOptions();
            // P true enables that expansion, a false adds the 1001 filter, and B follows
            // throwOnError.
            options.P = true;
            options.a = false;
            options.B = throwOnError;
            try { return new ColumnSet(GetColumnInfos(catalog, schema, table, options)); }
            catch (Exception e) { throw new DataConnectionException("ConnectionException", ArchiveException.Q(e), e); }
        }

        /// <summary>
        /// Gets a list of indexes for this data connection
        /// </summary>
        public IndexList GetIndexSet(string catalog, string schema, string table)
        {
            // Y true makes GetIndexInfos call results.d() on the list; R and f are false, as in
            // GetIndexCatalog.
            if (table != null) { table = NameFormatter.w(table); }

            IndexOptions options = new IndexOptions();
            options.R = false;
            options.f = false;
            options.Y = true;
            try { return new IndexList(GetIndexInfos(catalog, schema, table, options)); }
            catch (Exception e) { throw new DataConnectionException("ConnectionException", ArchiveException.Q(e), e); }
        }

        public KeyColumnList GetReferenceColumns(string catalog, string schema, string table)
        {
            // Columns come through GetColumnSet, so the table name is formatted by NameFormatter.w
            // and errors arrive wrapped as DataConnectionException.
            ColumnSet columns = this.GetColumnSet(catalog, schema, table);
            ObjectList2<ColumnInfo> pkColumns = new ObjectList2<ColumnInfo>();
            for (int i = 0; i < columns.e(); i++)
            {
                ColumnInfo col = columns.o(i);
                bool isPkColumn = col.GetIsKey();
                string reference = col.GetReference();
                bool isFkColumn = !StringHelper.Ro(reference);
                // A reference must contain a dot between table and column. "Orders.Id" is
                // accepted, while "Orders" throws and stops the scan before a result is built.
                if (isFkColumn && reference.IndexOf('.') == -1)
                {
                    throw ErrorFactory.g("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[] { reference });
                }

                // Columns that are neither keys nor references are dropped, so a table with
                // neither kind yields an empty list.
                if (isPkColumn || isFkColumn) // Include PK, FK columns
                {
                    pkColumns.Add(col);
                }
            }
            return new KeyColumnList(pkColumns.B(typeof(ColumnInfo)));
        }

        /// <summary>
        /// Gets a statement builder for this connection.
        /// </summary>
        public StatementBuilder GetStatementBuilder()
        {
            StatementBuilder builder;
            // Without a stored builder, each call makes a new StatementBuilder, and the new
            // builder is not kept.
            if (_dataAdapter == null)
            {
                builder = new StatementBuilder(this);
            }
            else
            {
                builder = _dataAdapter;
            }
            return builder;
        }

        /// <summary>
        /// Gets the cache data connection for this connection.
        /// </summary>
        public IDataAccess CreateCacheDataAccess(bool directConnect)
        {
            // Checks for existing data access object
            if (_cacheFactory == null)
            {
                // The factory is kept for later calls, but the data access it returns is created
                // anew on each call.
                _cacheFactory = new CacheDataAccess(this);
            }

            // Checks for driver
            var driverName = GetCacheInfo().d();
            // Validation happens after the factory is created, so a missing driver or cache
            // connection string still leaves _cacheFactory set.
            if (StringHelper.Ro(driverName))
            {
                throw ErrorFactory.g("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
            }

            // Checks for connection
            var connectionString = GetCacheInfo().t();
            if (StringHelper.Ro(connectionString))
            {
                throw ErrorFactory.g("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
            }

            // Provider properties
            var providerProperties = new ObjectDictionary();

            // ParseConnectionString returns an empty parser on failure, so the values below then
            // come from a default-constructed parser.
            ConnectionStringParser connectionStringProperties = ParseConnectionString();
            // String concatenation turns these parser values into non-null text, so SetProperty
            // always stores them. Values from GetConnectionProperty can be null and are then left
            // out of the map.
            SetProperty(providerProperties, "storegmtdatetime", "" + connectionStringProperties.w);
            SetProperty(providerProperties, "datetimestringformat", GetConnectionProperty("DateTimeStringFormat"));
            SetProperty(providerProperties, "booleanasbit", GetConnectionProperty("BooleanAsBit"));
            SetProperty(providerProperties, "ignoretypeerrors", GetConnectionProperty("ignoretypeerrors"));

            SetProperty(providerProperties, "providername", driverName);
            SetProperty(providerProperties, "connectionstring", connectionString);
            SetProperty(providerProperties, "commandtimeout", "" + connectionStringProperties.k);
            SetProperty(providerProperties, "tablenamemaxsize", "" + connectionStringProperties.D);
            SetProperty(providerProperties, "replaceinvaliddateswithnull", "" + connectionStringProperties.r);
            SetProperty(providerProperties, "bytespercharacter", "" + connectionStringProperties.bhw);
            // The two identifier-case entries are added only when the parser's G or V flag,
            // respectively, is set.
            if (connectionStringProperties.G)
            {
                SetProperty(providerProperties, "storeslowercaseidentifiers", "" + connectionStringProperties.bid);
            }
            if (connectionStringProperties.V)
            {
                SetProperty(providerProperties, "storesuppercaseidentifiers", "" + connectionStringProperties.bic);
            }
            // GetCachedSchema yields null for an unset cacheschema, which keeps the schema key out
            // of the map.
            SetProperty(providerProperties, "schema", GetCachedSchema());

            IDataAccess dataAccess;
            // directConnect chooses CacheDataAccess.o over CacheDataAccess.P; both receive the
            // same driver name and properties.
            if (directConnect)
            {
                dataAccess = _cacheFactory.o(driverName, providerProperties);
            }
            else
            {
                dataAccess = _cacheFactory.P(driverName, providerProperties);
            }

            return dataAccess;
        }

        /// <summary>
        /// Gets a collection of SqlTables and their SelectedColumns referenced in the given statement.
        /// </summary>
        public AliasDictionary<string, ColumnSet> BuildTableMap(SqlStatement statement)
        {
            // A null statement gives an empty map rather than an exception. Otherwise
            // RegisterStatementTables fills the map, keyed by lower-cased valid table names.
            if (statement != null)
            {
                var schemaInfo = new AliasDictionary<string, ColumnSet>();
                RegisterStatementTables(statement, schemaInfo);
                return schemaInfo;
            }
            else
            {
                return new AliasDictionary<string, ColumnSet>();
            }
        }

        /// <summary>
        /// Gets a schema source for this data connection.
        /// </summary>
        public SessionCache GetSessionCache()
        {
            // Created once per connection object. ResetSession keeps the instance and only calls
            // its o().
            if (_schemaSource == null)
            {
                _schemaSource = new SessionCache(this);
            }
            return _schemaSource;
        }

        /// <summary>
        /// Gets a collection of connection property names.
        /// </summary>
        public ObjectList2<string> ListConnectionPropertyNames()
        {
            // Names come back in the normalised form StoreConnectionValue gave them, in the order
            // ConnectionProperties.i() yields them.
            var propertyNames = new ObjectList2<string>();
            var keyEnum = ConnectionProperties.i();
            while (keyEnum.HasNext())
            {
                string name = (string)keyEnum.Next();
                propertyNames.Add(name);
            }
            return propertyNames;
        }

        /// <summary>
        /// Set the value of a named connection property
        /// </summary>
        /// <param name="name">The name of the connection property</param>
        /// <param name="value">The value of the connection property</param>
        public void SetConnectionProperty(string name, string value)
        {
            // After open, only a null name or a name starting with an underscore is stored;
            // anything else is ignored without an error. For example,
            // SetConnectionProperty("Timeout", "30") on an open connection has no effect.
            if (!IsOpen() || name == null || name.StartsWith("_"))
            {
                StoreConnectionValue(name, value);
            }
        }

        /// <summary>
        /// Gets a named connection property
        /// </summary>
        /// <param name="name">The name of the connection property</param>
        public string GetConnectionProperty(string name)
        {
            // A stored value that is not a string comes back as null, the same as an unset
            // property.
            var value = GetConnectionObject(name);
            var s = value is string ? (string)value : null;
            return s;
        }

        /// <summary>
        /// Gets a named connection property as an object.
        /// </summary>
        /// <param name="name"></param>
        public object GetConnectionObject(string name)
        {
            // Stored properties are checked before the pseudo-properties below, so a stored
            // "_userconnection" value hides the instance name.
            var key = StringHelper.Rl(name);
            if (ConnectionProperties.ContainsKey(key))
            {
                return ConnectionProperties.R(key);
            }
            else if (StringHelper.uO("_userconnection", name))
            {
                return _instanceName;
            }
            else if (StringHelper.uO("_defaultlocation", name))
            {
                string location = GetConnectionProperty("Location");
                if (location == null || location.Length == 0)
                {
                    try
                    {
                        location = new FileSystemEntry(GetDriverPath()).GetDirectory();
                    }
                    catch (Exception) { }
                }
                else if (location.StartsWith("file://"))
                {
                    location = StringHelper.P(location);
                }

                return location;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a named connection property as a boolean
        /// </summary>
        /// <param name="name">The name of the connection property</param>
        /// <param name="def">The default value to return if the property is not defined or set.</param>
        public bool GetConnectionBool(string name, bool def)
        {
            // Only a DataConnectionException from the parse is turned into the default; any other
            // exception reaches the caller.
            try
            {
                return StringHelper.uE(GetConnectionProperty(name), def);
            }
            catch (DataConnectionException)
            {
                return def;
            }
        }

        /// <summary>
        /// Gets a named connection property as an integer
        /// </summary>
        /// <param name="name">The name of the connection property</param>
        /// <param name="def">The default value to return if the property is not defined or set.</param>
        public int GetConnectionInt(string name, int def)
        {
            // Same rule as GetConnectionBool: only a DataConnectionException falls back to def.
            try
            {
                return StringHelper.uw(GetConnectionProperty(name), def);
            }
            catch (DataConnectionException)
            {
                return def;
            }
        }

        /// <summary>
        /// Sets the auto commit flag of the connection.
        /// </summary>
        public void SetAutoCommit(bool value)
        {
            _continuing = value;
        }

        /// <summary>
        /// Gets the auto commit flag of the connection.
        /// </summary>
        public bool GetAutoCommit()
        {
            bool value = _continuing;
            return value;
        }

        public void SetEventListener(IEventListener setter)
        {
            _eventListener = setter;
            if (_logger is LogSession)
            {
                ((LogSession)_logger).Q(setter);
            }
            else
            {
                InitializeLogger();
            }
        }

        /// <summary>
        /// Raises the connection info event.
        /// </summary>
        public void Log(string message, int severity)
        {
            // Any failure while logging is swallowed, so a log call cannot break the calling
            // operation. Each message is passed together with the instance name to the
            // "[Connection: {0}]\t{1}" template.
            try
            {
                var logger = GetLogger();
                if (logger != null)
                {
                    logger.Log(severity, "", "[Connection: {0}]\t{1}", new string[] { _instanceName, message });
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Raises the connection exception event.
        /// </summary>
        public void LogException(Exception e, int severity)
        {
            try
            {
                // The wrapper chain is unwound to its innermost exception, and only that one is
                // written.
                var logger = GetLogger();
                if (logger != null)
                {
                    var ex = e;
                    while (ex.InnerException != null)
                    {
                        ex = ex.InnerException;
                    }
                    logger.LogException(severity, "", ex);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Begins a transaction for the data connection.
        /// </summary>
        public void BeginTransaction()
        {
            // The four transaction methods share one pattern: fetch the data access, make the
            // call, and wrap any failure, including a DataConnectionException, under
            // ConnectionException.
            var dataAccess = this.GetDataAccess();
            try
            {
                dataAccess.BeginTransaction();
            }
            catch (Exception ex)
            {
                throw new DataConnectionException("ConnectionException", ArchiveException.Q(ex), ex);
            }
        }

        /// <summary>
        /// Ends the current transaction and commits the data connection.
        /// </summary>
        public void CommitTransaction()
        {
            var dataAccess = this.GetDataAccess();
            try
            {
                dataAccess.CommitTransaction();
            }
            catch (Exception ex)
            {
                throw new DataConnectionException("ConnectionException", ArchiveException.Q(ex), ex);
            }
        }

        /// <summary>
        /// Ends the current transaction and rolls back the data connection.
        /// </summary>
        public void RollbackTransaction()
        {
            var dataAccess = this.GetDataAccess();
            try
            {
                dataAccess.RollbackTransaction();
            }
            catch (Exception ex)
            {
                throw new DataConnectionException("ConnectionException", ArchiveException.Q(ex), ex);
            }
        }

        /// <summary>
        /// Changes the isolation level of the current transaction.
        /// </summary>
        public void SetIsolationLevel(int level)
        {
            var dataAccess = this.GetDataAccess();
            try
            {
                dataAccess.SetIsolationLevel(level);
            }
            catch (Exception ex)
            {
                throw new DataConnectionException("ConnectionException", ArchiveException.Q(ex), ex);
            }
        }

        /// <summary>
        ///  Gets the connection string builder for this provider.
        /// </summary>
        public ConnectionStringBuilder GetConnectionStringBuilder()
        {
            var info = ConnectionStringBuilder;
            return info;
        }

        /// <summary>
        ///  Gets the SQL Dialect for this provider.
        /// </summary>
        public Dialect GetDialect()
        {
            var info = _sqlDialect;
            return info;
        }

        /// <summary>
        /// Gets the data access for this connection.
        /// </summary>
        public virtual IDataAccess GetDataAccess()
        {
            // Created on first use. A failure is logged at severity 1 and null is returned, so the
            // next call tries to create it again.
            if (_pool == null)
            {
                try { _pool = this.CreateDefaultDataAccess(); }
                catch (Exception e) { Log(StringHelper.Px(e), 1); }
            }

            return _pool;
        }

        /// <summary>
        /// Gets the invariant data access for this connection.
        /// </summary>
        public virtual IDataAccess CreateDefaultDataAccess()
        {
            // supportenhancedsql (default false) selects DataAccessOptions.EnhancedQuery;
            // otherwise DataAccessOptions.Default is used.
            var enhancedNeeded = GetConnectionBool("supportenhancedsql", false);
            var options = enhancedNeeded ? DataAccessOptions.EnhancedQuery : DataAccessOptions.Default;
            return CreateDataAccess(options);
        }

        /// <summary>
        /// Gets the custom data access for this connection.
        /// </summary>
        public IDataAccess CreateDataAccess(DataAccessOptions options)
        {
            // A data access type from ConnectionStringBuilder.x takes precedence over
            // ConfigSource.i. The loop takes the first public constructor with a single parameter
            // whose type is IDataConnection or implements it, and passes this connection to it. If
            // no such constructor exists, Activator uses the parameterless one and throws when
            // there is none.
            var daType = GetConnectionStringBuilder().x();
            if (daType != null)
            {
                var ctors = daType.GetConstructors();
                for (int i = 0; i < ctors.Length; i++)
                {
                    // Look for the first constructor taking the IDataConnection interface
                    ConstructorInfo ctor = ctors[i];
                    var parameters = ctor.GetParameters();
                    if (parameters.Length == 1 && typeof(IDataConnection).IsAssignableFrom(parameters[0].ParameterType))
                    {
                        return (IDataAccess)ctor.Invoke(new object[] { this });
                    }
                }
                return (IDataAccess)Activator.CreateInstance(daType);
            }
            else
            {
                return ConfigSource.i(this, options);
            }
        }

        /// <summary>
        /// Gets the instance name for this connection.
        /// </summary>
        public string GetInstanceName()
        {
            var instanceName = _instanceName;
            return instanceName;
        }

        /// <summary>
        /// Gets a copy of the function registry for this connection.
        /// </summary>
        public FunctionRegistry CloneFunctionRegistry()
        {
            // The clone is seeded from this connection and the shared registry; RegisterFunction
            // keeps writing to the shared registry, not to the clone.
            var registry = new FunctionRegistry((BaseConnection)this, _sqlDataConnection);
            return registry;
        }

        /// <summary>
        /// Gets the function resolver based on the specifics of the statement at hand.
        /// </summary>
        public IFunctionResolver GetFunctionResolver(SqlStatement statement)
        {
            // Without a statement, the shared registry itself acts as the resolver; with one, the
            // registry's g() supplies the resolver for that statement.
            if (statement == null)
            {
                return _sqlDataConnection;
            }
            return _sqlDataConnection.g(statement);
        }

        /// <summary>
        /// Gets a specific logger for this data connection.
        /// </summary>
        public ILogger GetLogger()
        {
            // A FileLogger is built only when _loggerConfig is set and no logger exists yet;
            // otherwise the current logger, possibly null, is returned.
            if (_logger == null && _loggerConfig != null)
            {
                _logger = new FileLogger(_loggerConfig, GetVerbosity());
            }

            return _logger;
        }

        /// <summary>
        /// Gets the client converter for this connection.
        /// </summary>
        public ConnectionHelper GetConnectionHelper()
        {
            if (_clientConverter == null)
            {
                // Built and configured with ConnectionStringBuilder.Q() on the first call; later
                // calls reuse it until ResetSession clears it.
                _clientConverter = ConnectionHelper.x(this);
                _clientConverter.lh(ConnectionStringBuilder.Q());
            }

            return _clientConverter;
        }

        /// <summary>
        /// Gets the connection converter for this connection.
        /// </summary>
        public ConnectionHelper GetSecondaryConnectionHelper()
        {
            if (_connectionConverter == null)
            {
                // Same on-demand pattern as GetConnectionHelper, but configured with
                // ConnectionStringBuilder.o().
                _connectionConverter = ConnectionHelper.h((IDataConnection)this);
                _connectionConverter.lh(ConnectionStringBuilder.o());
            }
            return _connectionConverter;
        }

        /// <summary>
        /// Gets the API profile.
        /// </summary>
        public ProfileStore GetProfile()
        {
            var profile = _apiProfile;
            return profile;
        }

        /// <summary>
        /// Registers an IFunction with the inner function resolver.
        /// </summary>
        public void RegisterFunction(IFunction function)
        {
            _sqlDataConnection.a(function);
        }

        /// <summary>
        /// Gets the query evaluation object for this provider.
        /// </summary>
        public IQueryEvaluation CreateQueryEvaluation()
        {
            // Lookup order: first a type held by the QueryEvaluation option, created through its
            // parameterless constructor. Failing that, NewGeneralEvaluation true gives
            // ClassicEvaluation and false gives EnhancedEvaluation. An option value that is not a
            // Type makes the cast throw.
            var evalType = (Type)GetDbOption(DbOptions.QueryEvaluation);
            IQueryEvaluation eval = evalType == null ? null : (IQueryEvaluation)Activator.CreateInstance(evalType);
            if (eval == null)
            {
                var useGeneral = ConfigSource.U.GetConfigAsBoolean(DbOptions.NewGeneralEvaluation, false);
                if (useGeneral)
                {
                    eval = new ClassicEvaluation();
                }
                else
                {
                    eval = new EnhancedEvaluation();
                }
            }

            // Whichever evaluation was chosen receives this connection before it is returned.
            eval.SetConnection(this);
            return eval;
        }

        /// <summary>
        /// Gets the evaluation handler.
        /// </summary>
        public EvaluationHandler GetEvaluationHandler()
        {
            var cache = _systemCache;
            return cache;
        }

        /// <summary>
        /// Sets the evaluation handler.
        /// </summary>
        public void SetEvaluationHandler(EvaluationHandler value)
        {
            _systemCache = value;
        }

        /// <summary>
        /// Sets the application name for this connection.
        /// </summary>
        public void SetApplicationName(string value)
        {
            _applicationName = value;
        }

        /// <summary>
        /// Gets the partner name for this connection.
        /// </summary>
        public string GetPartnerName()
        {
            string value = _partnerName;
            return value;
        }

        /// <summary>
        /// Sets the partner name for this connection.
        /// </summary>
        public void SetPartnerName(string value)
        {
            _partnerName = value;
        }

        /// <summary>
        /// Sets the query cache.
        /// </summary>
        public void SetQueryCache(ISchemaProvider value)
        {
            _queryCache = value;
        }

        /// <summary>
        /// Gets the query cache.
        /// </summary>
        public ISchemaProvider GetQueryCache()
        {
            var value = _queryCache;
            return value;
        }

        internal CachedSettings GetSettings()
        {
            // Load is called first, so callers get current values even after a property change has
            // reset the snapshot.
            _connectionSource.Load(this);
            var value = _connectionSource;
            return value;
        }

        internal CacheDriverInfo GetCacheInfo()
        {
            var value = CacheInfo;
            return value;
        }

        internal RebuildOptions GetRebuildOptions()
        {
            // The identifier quote pattern is set only when both quote options exist; for example,
            // "[" and "]" give "[{0}]". With only one quote configured, the pattern from
            // RebuildOptions.SQLite is left as it is.
            var scriptOptions = RebuildOptions.SQLite;
            string sOpenQuote = ConfigSource.U.GetConfigAsString(DbOptions.IdentifierOpenQuote, null);
            string sCloseQuote = ConfigSource.U.GetConfigAsString(DbOptions.IdentifierCloseQuote, null);
            if (sOpenQuote != null && sCloseQuote != null)
            {
                scriptOptions.SetIdentifierQuotePattern(sOpenQuote + "{0}" + sCloseQuote);
            }
            return scriptOptions;
        }

        internal int GetTimeout()
        {
            // 15 is the fallback: any exception from ValueParser.ParseInt leaves it in place.
            int value = 15;
            try
            {
                value = ValueParser.ParseInt(GetConnectionProperty("Timeout"));
            }
            catch (Exception) { }
            return value;
        }

        public string GetLocation()
        {
            var location = GetConnectionProperty("Location");

            // A location whose scheme StringHelper.uf matches with "file" goes through
            // StringHelper.P first. The result then passes through StringHelper.KR, and null
            // becomes an empty string, so this method never returns null.
            var scheme = StringHelper.Po(location);
            if (StringHelper.uf("file", scheme))
            {
                location = StringHelper.P(location);
            }

            location = StringHelper.KR(location);
            string value = location == null ? "" : location;
            return value;
        }

        public bool IsQueryPassthrough()
        {
            _connectionSource.Load(this);
            bool value;
            // When QueryPassthrough is unset or unparsable, the nullable stays empty and the
            // method returns false.
            if (_connectionSource.QueryPassthrough.HasValue)
            {
                value = _connectionSource.QueryPassthrough.Value;
            }
            else
            {
                value = false;
            }
            return value;
        }

        public int GetVerbosity()
        {
            _connectionSource.Load(this);
            int value;
            // Verbosity defaults to 1 when it is unset or cannot be read.
            if (_connectionSource.Verbosity.HasValue)
            {
                value = _connectionSource.Verbosity.Value;
            }
            else
            {
                value = 1;
            }
            return value;
        }

        public bool IsOffline()
        {
            _connectionSource.Load(this);
            bool value;
            // Offline defaults to false when it is unset or cannot be read.
            if (_connectionSource.Offline.HasValue)
            {
                value = _connectionSource.Offline.Value;
            }
            else
            {
                value = false;
            }
            return value;
        }

        public object GetExtension(Type type)
        {
            object extension;
            // Matching uses exact Type equality, so asking for a derived type or any other
            // interface returns null.
            if (type == typeof(IDataTypeExtension))
            {
                extension = _extensions.DataTypeExtension;
            }
            else if (type == typeof(IProviderOptionsExtension))
            {
                extension = _extensions.ProviderOptions;
            }
            else if (type == typeof(IFunctionResolver))
            {
                extension = _extensions.FunctionResolverExtension;
            }
            else if (type == typeof(BulkInfoExtension))
            {
                extension = _extensions.BulkInfoExtension;
            }
            else
            {
                extension = null;
            }
            return extension;
        }

        public IDataTypeExtension GetDataTypeExtension()
        {
            var extension = _extensions.DataTypeExtension;
            return extension;
        }

        public BulkInfoExtension GetBulkInfoExtension()
        {
            var extension = _extensions.BulkInfoExtension;
            return extension;
        }

        internal string GetSchemaPath()
        {
            string path;
            // With multiple schemas, the location itself is the path. Otherwise a schema other
            // than "Redshift" (as judged by StringUtil3.x) is passed with the location to
            // StringHelper.D. A null schema or the default schema uses the bare location.
            if (GetOptionFlag(DbOptions.SupportsMultipleSchemas))
            {
                path = GetLocation();
            }
            else
            {
                string schemaName = GetSchemaName();
                if (schemaName != null && !StringUtil3.x(schemaName, "Redshift"))
                {
                    path = StringHelper.D(GetLocation(), schemaName, false);
                }
                else
                {
                    path = GetLocation();
                }
            }
            return path;
        }

        internal string GetSchemaFromProfile()
        {
            string schema;
            // With AllowMultipleSchemas off this returns "", which GetSchemaName treats as no
            // profile schema. Otherwise the schema property wins. If that is empty, the profile
            // property is used: it goes through StringHelper.uD when StringHelper.I matches it
            // against ".apip", and is used as is otherwise.
            if (!GetOptionFlag(DbOptions.AllowMultipleSchemas))
            {
                schema = "";
            }
            else
            {
                schema = GetConnectionProperty("schema");
                if (schema == null || schema.Length == 0)
                {
                    string location = GetConnectionProperty("profile");
                    if (StringHelper.I(location, ".apip", true))
                    {
                        schema = StringHelper.uD(StringHelper.uD(location, StringHelper.o(location) + "\\", ""), ".apip", "");
                    }
                    else
                    {
                        schema = location;
                    }
                }
            }

            return schema;
        }

        internal string GetLogFile()
        {
            _connectionSource.Load(this);
            // Returns an empty string, never null, when no log file is configured.
            string value = "";
            if (_connectionSource.LogFile != null)
            {
                value = _connectionSource.LogFile;
            }
            return value;
        }

        internal bool IsUpperCaseIdentifiers()
        {
            // Read from the properties on every call rather than from CachedSettings; defaults to
            // false.
            bool value = GetConnectionBool("UpperCaseIdentifiers", false);
            return value;
        }

        internal void ApplyStoredSettings()
        {
            // Sections are applied in the order other, applicationsettings, profilesettings, and
            // each one overwrites keys set by the one before. For example, Timeout=10 in other and
            // Timeout=20 in profilesettings leave 20.
            if (ConnectionProperties.ContainsKey("other"))
            {
                ApplySettingsSection((string)ConnectionProperties.R("other"));
            }
            if (ConnectionProperties.ContainsKey("applicationsettings"))
            {
                ApplySettingsSection((string)ConnectionProperties.R("applicationsettings"));
            }
            if (ConnectionProperties.ContainsKey("profilesettings"))
            {
                ApplySettingsSection((string)ConnectionProperties.R("profilesettings"));
            }
        }

        internal void ApplySettingsSection(string storedProperties)
        {
            // Each parsed entry goes through StoreConnectionValue, so the catalog and schema
            // aliases and the uid/pwd copies apply to settings sections too.
            ObjectDictionary connProps = SettingsParser.Q(storedProperties);
            IBoxedValue connectionPropsEnum = connProps.GetKeys();
            while (connectionPropsEnum.HasNext())
            {
                string key = (string)connectionPropsEnum.Next();
                StoreConnectionValue(key, (string)connProps.GetValue(key));
            }
        }

        internal string GetInstanceTag()
        {
            string value = _instanceTag;
            return value;
        }

        public string GetConnectionString(bool includeCachedProperties)
        {
            return BuildConnectionString(includeCachedProperties, false);
        }

        public string BuildConnectionString(bool includeCachedProperties, bool maskSensitiveProps)
        {
            SqlTextBuilder formatted = new SqlTextBuilder();

            //sort props
            ObjectList sortedProps = new ObjectList();
            // Keys are sorted so the resulting string does not depend on dictionary order.
            IBoxedValue keyEnum = ConnectionProperties.i();
            while (keyEnum.HasNext())
            {
                var key = (string)keyEnum.Next();
                sortedProps.Add(key);
            }
            sortedProps.Sort();

            for (int n = 0; n < sortedProps.GetCount(); n++)
            {
                string property = (string)sortedProps.GetItem(n);
                object value = ConnectionProperties.R(property);
                // Only string values are written; objects stored under a property are left out.
                if (!(value is string))
                {
                    continue;
                }
                string stringValue = (string)value;

                //filter out any cached prop and the connection object
                if (property.Equals("connectionobject"))
                {
                    continue;
                }
                // With includeCachedProperties, the output narrows rather than grows:
                // underscore-prefixed names and properties that IsCacheKeyProperty rejects are
                // skipped.
                if (includeCachedProperties && property.StartsWith("_")) { continue; }
                if (includeCachedProperties && !IsCacheKeyProperty(property)) { continue; }

                // mask sensitive info
                if (maskSensitiveProps)
                {
                    // The cacheconnection value goes through StringHelper.DB. Every other property
                    // goes to StringHelper.uj together with the provider's password property list.
                    if (property.ToLower().Equals("cacheconnection"))
                    {
                        stringValue = StringHelper.DB(stringValue, false);
                    }
                    else
                    {
                        stringValue = StringHelper.uj(property, stringValue, ProviderConfig.GetPasswordProperties());
                    }
                }

                // Every value is quoted with inner quotes doubled, and pairs filled into "{0}={1}"
                // are joined with ";". For example, name a"b and timeout 30 give
                // name="a""b";timeout="30".
                stringValue = "\"" + stringValue.Replace("\"", "\"\"") + "\"";
                if (formatted.Q() > 0)
                {
                    formatted.IT(";");
                }
                formatted.IT(StringHelper.Df("{0}={1}", new string[] { property, stringValue }));
            }

            return formatted.ToString();
        }

        /// Gets the file path that the provider can be accessed via file I/O for the connection.
        public string GetDriverPath()
        {
            string value = CacheInfo.f();
            return value;
        }

        /// <summary>
        /// Gets a list of tables or views for this data connection. tables come before views in the list
        /// </summary>
        public MetadataList GetAllTablesAndViews(string catalog, string schema, string table, bool throwOnError)
        {
            // Tables are added before views, and J false means results.d() is not called on this
            // combined list.
            TableOptions options = new TableOptions();
            options.y = GetOptionBool(DbOptions.ExpandCatalogSchemas, true);
            options.C = throwOnError;
            options.J = false;
            try
            {
                MetadataList results = new MetadataList();
                results.L(GetTableInfos(catalog, schema, table, options));
                results.L(this.GetViewInfos(catalog, schema, table, options));
                return results;
            }
            catch (Exception e) { throw new DataConnectionException("ConnectionException", ArchiveException.Q(e), e); }
        }

        /// <summary>
        /// Gets a db option.
        /// </summary>
        public object GetDbOption(DbOptions dbOption)
        {
            // A provider options extension, when one was created, answers every option, even with
            // null; ConfigSource.U is consulted only when no extension exists.
            IProviderOptionsExtension extension = _extensions.ProviderOptions;
            if (extension != null)
            {
                return extension.GetConfig(dbOption);
            }
            return ConfigSource.U.GetConfigAsObject(dbOption);
        }

        /// <summary>
        /// Gets a db option as a string.
        /// </summary>
        public string GetOptionString(DbOptions dbOption)
        {
            var value = GetOptionStringOrDefault(dbOption, "");
            return value;
        }

        /// <summary>
        /// Gets a db option as a string.
        /// </summary>
        public string GetOptionStringOrDefault(DbOptions dbOption, string defaultValue)
        {
            // Strings pass through unchanged, and a string[] goes to StringHelper.T with ",". Any
            // other type, or null, gives defaultValue.
            object value = GetDbOption(dbOption);
            string stringValue;
            if (value is string)
            {
                stringValue = (string)value;
            }
            else if (value is string[])
            {
                stringValue = StringHelper.T(",", (string[])value, true);
            }
            else
            {
                stringValue = defaultValue;
            }
            return stringValue;
        }

        /// <summary>
        /// Gets a db option as a string[].
        /// </summary>
        public string[] GetOptionStringArray(DbOptions dbOption)
        {
            var value = GetOptionStringArrayOrDefault(dbOption, new string[0]);
            return value;
        }

        /// <summary>
        /// Gets a db option as a string[].
        /// </summary>
        public string[] GetOptionStringArrayOrDefault(DbOptions dbOption, string[] defaultValue)
        {
            // Only a string[] counts; a plain string option is not split and yields defaultValue.
            object value = GetDbOption(dbOption);
            string[] stringArrayValue;
            if (value is string[])
            {
                stringArrayValue = (string[])value;
            }
            else
            {
                stringArrayValue = defaultValue;
            }

            return stringArrayValue;
        }

        /// <summary>
        /// Gets a db option as a boolean.
        /// </summary>
        public bool GetOptionFlag(DbOptions dbOption)
        {
            bool value = GetOptionBool(dbOption, false);
            return value;
        }

        /// <summary>
        /// Gets a db option as a boolean.
        /// </summary>
        public bool GetOptionBool(DbOptions dbOption, bool def)
        {
            // Only a boxed bool counts, so an option holding the string "true" returns def.
            object value = GetDbOption(dbOption);
            bool boolValue;
            if (value is bool)
            {
                boolValue = (bool)value;
            }
            else
            {
                boolValue = def;
            }
            return boolValue;
        }

        /// <summary>
        /// Gets a db option as a int.
        /// </summary>
        public int GetOptionInt(DbOptions dbOption, int def)
        {
            // Only a boxed int counts, so a long or a string value returns def.
            object value = GetDbOption(dbOption);
            int intValue;
            if (value is int)
            {
                intValue = (int)value;
            }
            else
            {
                intValue = def;
            }

            return intValue;
        }

        /// <summary>
        /// Gets a db option as an object.
        /// </summary>
        public object GetOptionValue(DbOptions dbOption)
        {
            object value = GetDbOption(dbOption);
            return value;
        }

        /// <summary>
        /// Gets a db option as an object.
        /// </summary>
        public object GetOptionValueOrDefault(DbOptions dbOption, object def)
        {
            object value = GetDbOption(dbOption);
            object objValue;
            if (value != null)
            {
                objValue = value;
            }
            else
            {
                objValue = def;
            }

            return objValue;
        }

        /// <summary>
        /// Indicates if the name is listed in the provider's supported features.
        /// </summary>
        public bool IsReservedName(string name)
        {
            // Double-checked locking: once the table exists, the fast path skips the lock, and the
            // second check keeps two threads from both building it. The map is assigned to the
            // field only after it is completely filled.
            if (_reservedNames == null)
            {
                lock (_reservedNamesLock)
                {
                    if (_reservedNames == null)
                    {
                        AliasDictionary<string, bool> keyMap = new AliasDictionary<string, bool>();
                        // A null features list leaves the map empty, and every name is then
                        // reported as not reserved.
                        string[] features = StringHelper.G(ProviderConfig.GetSupportedFeatures(), true, ",", true);
                        if (features != null)
                        {
                            foreach (string feature in features)
                            {
                                keyMap.R(feature, true);
                            }
                        }
                        _reservedNames = keyMap;
                    }
                }
            }
            return _reservedNames.ContainsKey(name);
        }

        /// <summary>
        /// Gets the API call columns for this data connection.
        /// </summary>
        internal ColumnSet GetApiCallColumns()
        {
            // Loading happens only while ShowAPICallColumn is on, and only once. The cached set is
            // still returned afterwards, even if the property is later turned off. A missing
            // resource, or one whose table list is empty, leaves the result null.
            if (GetConnectionBool("ShowAPICallColumn", false))
            {
                if (_storeSchemaSource == null)
                {
                    ExtensionColumnLoader reader = new ExtensionColumnLoader(this, null);
                    ResourceFile resource = reader.C("sys_extensionColumns.rsd");
                    if (resource != null)
                    {
                        ObjectList2<IValueTable> resourceTable = reader.t(resource);
                        if (resourceTable.j() > 0)
                        {
                            _storeSchemaSource = NameFormatter.B(resourceTable, this);
                        }
                    }
                }
            }
            return _storeSchemaSource;
        }

        /// <summary>
        /// Gets a column list for this connection.
        /// </summary>
        internal ColumnSet GetColumnSetWithOptions(string catalog, string schema, string table, bool includeTableColumns, bool includeViewColumns)
        {
            // P false avoids the per-table expansion. The two flags become a and B, and a false
            // value adds the 1001 or 1002 filter respectively.
            ColumnOptions options = new ColumnOptions();
            options.P = false;
            options.a = includeTableColumns;
            options.B = includeViewColumns;
            try { return new ColumnSet(GetColumnInfos(catalog, schema, table, options)); }
            catch (Exception e) { throw new DataConnectionException("ConnectionException", ArchiveException.Q(e), e); }
        }

        /// <summary>
        /// Gets a list of procedures for this data connection
        /// </summary>
        internal ProcedureList GetExpandedProcedureSet(string catalog, string schema, string procedure, bool throwOnError)
        {
            // D follows SortProcedures, read directly from ConfigSource.U, while C follows
            // throwOnError.
            ProcedureOptions options = new ProcedureOptions();
            options.T = false;
            options.C = throwOnError;
            options.D = ConfigSource.U.GetConfigAsBoolean(DbOptions.SortProcedures, true);
            try { return new ProcedureList(GetProcedureInfos(catalog, schema, procedure, options)); }
            catch (Exception e) { throw new DataConnectionException("ConnectionException", ArchiveException.Q(e), e); }
        }

        /// <summary>
        /// Gets the option set for this provider.
        /// </summary>
        protected internal virtual DbOption GetOptionSet()
        {
            // Rebuilt on demand after ResetSession has set it to null.
            if (_dbOption == null)
            {
                _dbOption = ConfigSource.U.Build();
            }
            return _dbOption;
        }

        /// <summary>
        /// Gets the catalog that stores cache.
        /// </summary>
        protected internal string GetCachedCatalog()
        {
            // An unset cachecatalog gives null rather than an empty string; GetCachedSchema below
            // does the same for cacheschema.
            var value = GetConnectionProperty("cachecatalog");
            string returnValue = StringHelper.Ro(value) ? null : value;
            return returnValue;
        }

        /// <summary>
        /// Gets the schema that stores cache.
        /// </summary>
        protected internal string GetCachedSchema()
        {
            var value = GetConnectionProperty("cacheschema");
            string returnValue = StringHelper.Ro(value) ? null : value;
            return returnValue;
        }

        internal void ResetSession()
        {
            // Tears down per-session state. The cached helpers get their release calls, the
            // connection is passed to ConnectionRegistry.m, and the fields below are cleared.
            SessionCache scache = GetSessionCache();
            scache.o();
            CacheInfo.i();
            if (_cloudPostProcessor != null)
            {
                _cloudPostProcessor.Us();
            }
            if (_metadataAccess != null)
            {
                _metadataAccess.B();
            }
            if (_cacheFactory != null)
            {
                _cacheFactory.o();
            }
            if (_apiProfile != null)
            {
                _apiProfile.UO();
            }
            ConnectionRegistry.m(this);
            // A new dictionary replaces the old one, so a later OpenConnection starts without any
            // of the properties set before this reset.
            ConnectionProperties = new AliasDictionary<string, object>();
            _initialized = false;
            _pool = null;
            _clientConverter = null;
            _connectionConverter = null;
            _dbOption = null;
            _cacheFactory = null;
            _metadataAccess = null;
        }

        /// <summary>
        /// Handles server-side configuration
        /// </summary>
        internal void ValidateLocation()
        {
            // A location whose scheme StringHelper.uf matches with "http" needs no directory, so
            // the rest of the method, including storing Location, is skipped.
            string location = GetLocation();
            string scheme = StringHelper.Po(location);
            if (StringHelper.uf("http", scheme))
            {
                return;
            }

            //Change the location to a filesystem location per the DefaultLocation property
            bool useDefaultLocation = false;
            // A location equal to the configured DefaultLocation (after StringHelper.KR) is
            // treated as the default. When StringHelper.d fails for it, StringHelper.a is called
            // on the default, and if that throws the location is cleared.
            string defaultLocation = ProviderConfig.GetProperty("DefaultLocation");
            defaultLocation = StringHelper.KR(defaultLocation);
            if (!StringHelper.Ro(location) && location.Equals(defaultLocation))
            {
                useDefaultLocation = true;
            }
            if (useDefaultLocation && !StringHelper.d(location))
            {
                try
                {
                    StringHelper.a(defaultLocation);
                }
                catch (Exception)
                {
                    location = "";
                }
            }
            // The possibly cleared location is written back, so GetLocation and GetSchemaPath
            // below see it.
            StoreConnectionValue("Location", location);

            //Create the server directory.
            string path = this.GetSchemaPath();
            // multi is true only when multiple schemas are allowed and GetSchemaPath returned
            // something other than the bare location.
            bool multi = GetOptionFlag(DbOptions.AllowMultipleSchemas) && path != location;
            if (!StringHelper.Ro(location))
            {
                string pathToDirectory = StringHelper.RT(multi ? path : location);
                // When StringHelper.d fails for the target, a default location gets StringHelper.a
                // called on it. Any other location throws, and in the multi-schema case the
                // message mentions the schema subfolder.
                if (!StringHelper.d(pathToDirectory))
                {
                    if (useDefaultLocation)
                    {
                        StringHelper.a(pathToDirectory);
                    }
                    else if (multi)
                    {
                        throw ErrorFactory.g("ConnectionException", "The file or the folder provided in the connection string does not exist. This provider uses multiple schemas so you must ensure a subfolder exists for the specified schema. Location: {0}", new object[] { pathToDirectory });
                    }
                    else
                    {
                        throw ErrorFactory.g("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", new object[] { pathToDirectory });
                    }
                }
            }
        }

        /// <summary>
        /// The order matters. Stored settings come first because they can set the culture and
        /// Location properties read next. Runtime settings follow, so a settings section can name
        /// the runtime file, and dynamic defaults only fill names that are still absent. The logger
        /// is built once the log properties are final. Data access exists before ExecuteConnect and
        /// before ApplyDefaultCatalogAndSchema, which may query catalogs.
        /// </summary>
        private void InitializeConnection()
        {
            ApplyStoredSettings();
            ConnectionStringBuilder.R(GetCurrentCulture());
            ConnectionStringBuilder.o(GetConnectionCulture());
            ValidateLocation();

            ApplyRuntimeSettings();

            ApplyDynamicProperties();
            // CacheInfo.Q runs only after all properties, including the dynamic defaults, are in
            // place.
            CacheInfo.Q();

            ApplyValueModes();

            InitializeLogger();

            EnsureDataAccess();
            // TransportConnectOnOpen defaults to true; turning it off opens the connection without
            // calling Connect on the data access.
            if (GetConnectionBool("TransportConnectOnOpen", true))
            {
                ExecuteConnect();
            }

            ApplyDefaultCatalogAndSchema();

            ApplyCustomFunctions();

            LoadProfile();

            _initialized = true;
        }

        public void StoreConnectionValue(string name, object value)
        {
            // Names are normalised by StringHelper.Rl and stripped of whitespace, so repeated
            // writes of the same property land under one key.
            string stdName = StringHelper.Rl(name);
            stdName = _fixWhitespace.Replace(stdName, string.Empty);
            if (ConnectionProperties == null)
            {
                ConnectionProperties = new AliasDictionary<string, object>();
            }
            // A null value stores nothing and leaves any earlier value in place, although the
            // settings snapshot is still reset below.
            if (value != null)
            {
                string catalogConfigName = GetOptionString(DbOptions.CatalogProperty);
                string schemaConfigName = GetOptionString(DbOptions.SchemaProperty);
                // When StringHelper.uf matches the name with the provider's catalog or schema
                // property name, the value is also stored under "catalog" or "schema". Those are
                // the keys GetCatalogName, GetSchemaName and ApplyDefaultCatalogAndSchema fall
                // back on.
                if (!StringHelper.Ro(catalogConfigName) && StringHelper.uf(stdName, catalogConfigName))
                {
                    ConnectionProperties.R("catalog", value);
                }
                else if (!StringHelper.Ro(schemaConfigName) && StringHelper.uf(stdName, schemaConfigName))
                {
                    ConnectionProperties.R("schema", value);
                }

                ConnectionProperties.R(stdName, value);

                // These checks compare the raw name with string.Equals, so "uid" also fills user
                // while "UID" does not.
                if (name.Equals("uid"))
                {
                    ConnectionProperties.R("user", value);
                }
                if (name.Equals("pwd"))
                {
                    ConnectionProperties.R("password", value);
                }
            }
            // Any call, even one with a null value, marks CachedSettings stale so the next Load
            // rereads the properties.
            _connectionSource.Reset();
        }

        private void ApplyDefaultCatalogAndSchema()
        {
            // Runs before _initialized is set, so GetCatalogs2 sees GetCatalogName's defaults. For
            // example, with no catalog property, a single-catalog provider, ReturnCatalog on and
            // no DefaultCatalog, GetCatalogs2 returns {"EvdeFen"} and that becomes the catalog
            // property. With ReturnCatalog off the list is empty and nothing is stored.
            if (GetConnectionProperty("catalog") == null && !GetOptionBool(DbOptions.SupportsMultipleCatalogs, false))
            {
                var catalogs = GetCatalogs2();
                if (catalogs != null && catalogs.Length > 0)
                {
                    StoreConnectionValue("catalog", catalogs[0]);
                }
            }

            // The schema works the same way: the first entry from GetSchemas2 is stored. On a
            // single-schema provider that is "Redshift" or the configured schema, or null when
            // ReturnSchema is off, and a null value stores nothing.
            if (GetConnectionProperty("schema") == null && !GetOptionBool(DbOptions.SupportsMultipleSchemas, false))
            {
                var schemas = GetSchemas2(GetCatalogName());
                if (schemas != null && schemas.Length > 0)
                {
                    StoreConnectionValue("schema", schemas[0].GetSchemaName());
                }
            }
        }

        private void InitializeLogger()
        {
            try
            {
                // The old logger is dropped first, so a failure below leaves logging off rather
                // than writing to the previous target.
                _logger = null;
                string logfile = GetLogFile();
                int verbosity = GetVerbosity();

                // With an event listener but no log file, output goes to a SINKEVENT target named
                // after this connection's tag.
                if (StringHelper.Ro(logfile) && _eventListener != null) { logfile = "SINKEVENT://" + GetInstanceTag(); }
                if (logfile != null && logfile.Length > 0)
                {
                    // Setting the listener info
                    if (_eventListener != null)
                    {
                        // With a listener attached, the log file is written back and Verbosity is
                        // raised to at least 3. For example, "1" becomes "3", "5" stays 5, and an
                        // absent value becomes 3.
                        StoreConnectionValue("logfile", logfile);
                        int ver = StringHelper.uw(GetConnectionProperty("Verbosity"), 3);
                        if (ver < 3) { ver = 3; }
                        StoreConnectionValue("verbosity", StringHelper.RM(ver));
                    }

                    // The size and count limits come from maxlogfilesize (raw text) and
                    // maxlogfilecount (default -1).
                    LogFactory factory = LogFactory.i(logfile, verbosity, GetMaxLogFileSize(), GetMaxLogFileCount());
                    if (_eventListener != null)
                    {
                        factory.i(_eventListener);
                    }
                    string prefix = GetConnectionProperty("LogPrefix");
                    if (!StringHelper.Ro(prefix))
                    {
                        factory.y(prefix);
                    }
                    string output = factory.m();
                    _logger = new LogSession(output, verbosity);
                }

                // The log file in use is stored under Logfile when it differs, so the properties
                // show the target actually chosen.
                if (!logfile.Equals(GetConnectionProperty("Logfile")))
                {
                    StoreConnectionValue("Logfile", logfile);
                }
            }
            catch (Exception)
            {
            }
        }

        private string GetDefaultLocation()
        {
            string location = GetLocation();
            string defaultLocation;
            // An empty location falls back to the process's current working directory;
            // ResolveLogFile uses this location as the base for relative log file names.
            if (StringHelper.Ro(location))
            {
                defaultLocation = System.IO.Directory.GetCurrentDirectory();
            }
            else
            {
                defaultLocation = location;
            }

            return defaultLocation;
        }

        private System.Globalization.CultureInfo GetCurrentCulture()
        {
            var input = "Current";
            System.Globalization.CultureInfo culture = ConnectionHelper.xl(input);

            return culture;
        }

        private System.Globalization.CultureInfo GetConnectionCulture()
        {
            // The culture property wins. When StringHelper.Ro holds for it, the CultureName option
            // is used instead.
            var connCultureName = GetConnectionProperty("culture");
            if (StringHelper.Ro(connCultureName))
            {
                connCultureName = GetOptionString(DbOptions.CultureName);
            }

            System.Globalization.CultureInfo culture = ConnectionHelper.xx(connCultureName);

            return culture;
        }

        private string GetMaxLogFileSize()
        {
            var logSize = GetConnectionProperty("maxlogfilesize");

            return logSize;
        }

        private int GetMaxLogFileCount()
        {
            var logCount = GetConnectionInt("maxlogfilecount", -1);

            return logCount;
        }

        /// <summary>
        /// Sets internal connection properties listed in RuntimeSettings.
        /// </summary>
        private void ApplyRuntimeSettings()
        {
            // A runtime settings file is optional, but once named it must exist or the open fails.
            string runtimeSettings = (string)ConnectionProperties.R("runtimesettings");
            if (runtimeSettings != null && runtimeSettings.Length > 0)
            {
                FileSystemEntry settingsFile = new FileSystemEntry(runtimeSettings);
                if (!settingsFile.Exists())
                {
                    throw ErrorFactory.g("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[] { runtimeSettings });
                }
                var buffer = StringHelper.Q(runtimeSettings);
                int startIdx = 0;
                // The two loops find the first and last non-whitespace characters. For a buffer
                // that is all whitespace, both bounds given to StringUtil3.x equal its length.
                while (startIdx < buffer.Length && char.IsWhiteSpace(buffer[startIdx]))
                { startIdx++; }
                int endIdx = buffer.Length - 1;
                while (endIdx > startIdx && char.IsWhiteSpace(buffer[endIdx])) { endIdx--; }
                // Line breaks become semicolons, and "\r\n" is handled first so no "\r" is left
                // behind. For example, "a=1\r\nb=2" becomes "a=1;b=2", the form passed to
                // SettingsParser.Q.
                buffer = StringUtil3.x(buffer, startIdx, endIdx + 1)
                    .Replace("\r\n", "\n").Replace("\n", ";");
                ObjectDictionary settingsList = SettingsParser.Q(buffer);
                IBoxedValue runtimeEnum = settingsList.GetKeys();
                while (runtimeEnum.HasNext())
                {
                    string name = (string)runtimeEnum.Next();
                    StoreConnectionValue(name, (string)settingsList.GetValue(name));
                }
            }
        }

        /// <summary>
        /// Sets default values for the dynamic connection properties.
        /// </summary>
        private void ApplyDynamicProperties()
        {
            // Runs only when the option set reports dynamic properties.
            if (!GetOptionSet().GetHasDynamicProperty()) { return; }
            var configInfoCollection = GetConnectInfoRows();
            using (var configEnum = configInfoCollection.K())
            {
                while (configEnum.MoveNext())
                {
                    IValueTable type = configEnum.get_Current();
                    string name = type.Ik("info:name");
                    if (name != null)
                    {
                        // The name is lower-cased and passed to StringHelper.N with a whitespace
                        // pattern. A default is written only when that name is absent, so explicit
                        // values win, and an absent default becomes "". These writes go straight
                        // into the dictionary, bypassing StoreConnectionValue's alias handling.
                        name = StringHelper.N(name.ToLower(), "\\s+", "");
                        if (!ConnectionProperties.ContainsKey(name))
                        {
                            string value = type.Ik("info:default");
                            ConnectionProperties.R(name, value == null ? "" : value);
                        }
                    }
                }
            }
            // Reset because the new defaults may cover properties that CachedSettings reads.
            _connectionSource.Reset();
        }

        internal ObjectList2<IValueTable> GetConnectInfoRows()
        {
            ObjectList2<IValueTable> types;
            try
            {
                // A DataConnectionException while loading sys_connect.rsd yields an empty list
                // instead of failing the open.
                var reader = new ResourceLoader(this, null);
                types = reader.P("sys_connect.rsd", true);
            }
            catch (DataConnectionException)
            {
                types = null;
            }

            ObjectList2<IValueTable> returnTypes = new ObjectList2<IValueTable>();

            if (types != null)
            {
                using (var typeEnum = types.K())
                {
                    while (typeEnum.MoveNext())
                    {
                        IValueTable type = typeEnum.get_Current();
                        string typeValue = type.Ik("info:type");
                        // Rows whose info:type StringHelper.uf matches with "SUMMARY" are left
                        // out; the others are returned in source order.
                        if (!StringHelper.uf("SUMMARY", typeValue))
                        {
                            returnTypes.Add(type);
                        }
                    }
                }
            }

            return returnTypes;
        }

        private void ExecuteConnect()
        {
            var connectStage = new SqlTextBuilder();

            connectStage.IT("Executed connect: ");
            long start = SystemHelper.GetUnixTimeMillis();
            try
            {
                // Unlike EnsureDataAccess, this method does not swallow creation failures; they
                // are logged and rethrown like connect failures.
                if (_pool == null) { _pool = this.CreateDefaultDataAccess(); }
                _pool.Connect();
            }
            catch (Exception e)
            {
                connectStage.IT(" Error: " + StringHelper.Px(e));
                Log(connectStage.ToString(), 0);
                LogException(e, 0);

                // Any exception other than a DataConnectionException is wrapped with an empty
                // code, unlike the ConnectionException code used elsewhere.
                if (e is DataConnectionException) { throw; }
                throw new DataConnectionException("", ArchiveException.Q(e), e);
            }
            long end = SystemHelper.GetUnixTimeMillis();
            // Elapsed time is the difference of two Unix-millisecond readings; for example, 1000
            // and 1250 give "Success: (250 ms)", logged at severity 4.
            connectStage.IT("Success: (" + (end - start) + " ms)");
            Log(connectStage.ToString(), 4);
        }

        private void ExecuteDisconnect()
        {
            var disconnectStage = new SqlTextBuilder();

            disconnectStage.IT("Executed sys_disconnect: ");
            var start = SystemHelper.GetUnixTimeMillis();
            try
            {
                // Any failure, including getting the data access, is logged at severity 0 and
                // swallowed, so CloseConnection still resets the session.
                var dataAccess = this.GetDataAccess();
                dataAccess.Disconnect();
            }
            catch (Exception e)
            {
                disconnectStage.IT(" Error: " + StringHelper.Px(e));
                Log(disconnectStage.ToString(), 0);
                LogException(e, 0);
                return;
            }
            long end = SystemHelper.GetUnixTimeMillis();
            disconnectStage.IT("Success: (" + (end - start) + " ms)");
            Log(disconnectStage.ToString(), 4);
        }

        private void ApplyCustomFunctions()
        {
            // allowcustomfunctions defaults to false and is passed to the registry's S().
            _sqlDataConnection.S(GetConnectionBool("allowcustomfunctions", false));
        }

        private void EnsureDataAccess()
        {
            // A failure is logged and leaves _pool null. ExecuteConnect then tries again and lets
            // the error propagate.
            if (_pool == null)
            {
                try { _pool = this.CreateDefaultDataAccess(); }
                catch (Exception e) { Log(StringHelper.Px(e), 1); }
            }
        }

        private void InitializeDialect()
        {
            // Three sources, tried in order: a dialect type from ConnectionStringBuilder.v created
            // with its parameterless constructor, a Dialect instance held by the Dialect option,
            // and SqlParser.GetDialectProcessor(). A creation failure is only logged, and the next
            // source is tried.
            if (_sqlDialect == null)
            {
                try
                {
                    var dialectType = GetConnectionStringBuilder().v();
                    if (dialectType != null)
                    {
                        _sqlDialect = (Dialect)Activator.CreateInstance(dialectType);
                    }
                }
                catch (Exception e)
                {
                    Log(StringHelper.Px(e), 1);
                }
            }

            if (_sqlDialect == null)
            {
                object dialect = this.GetOptionValue(DbOptions.Dialect);
                if (dialect is Dialect)
                {
                    _sqlDialect = (Dialect)dialect;
                }
            }

            if (_sqlDialect == null)
            {
                _sqlDialect = SqlParser.GetDialectProcessor();
            }
        }

        private void InitializeExtensions()
        {
            // Assigned before anything else so GetOptionValue can read
            // _extensions.ProviderOptions. Each extension has its own try block, so one failing
            // type leaves the others intact.
            _extensions = new ExtensionSet();
            try
            {
                // ProviderOptions is still null at this point, so this option comes from
                // ConfigSource.U. The resolver and bulk-info options below go through the provider
                // options extension if it was created.
                var typeEx = (Type)this.GetOptionValue(DbOptions.DataTypeExtensionClass);
                _extensions.DataTypeExtension = typeEx == null ? null : (IDataTypeExtension)Activator.CreateInstance(typeEx);
            }
            catch (Exception ex)
            {
                Log(StringHelper.Px(ex), 1);
            }

            try
            {
                var typeOpts = (Type)this.GetOptionValue(DbOptions.ProviderOptionsExtensionClass);
                var opts = typeOpts == null ? null : (IProviderOptionsExtension)Activator.CreateInstance(typeOpts);
                if (opts != null)
                {
                    // The extension receives this connection before Initialize and is stored only
                    // after both calls succeed; if either throws, ProviderOptions stays null.
                    AttachConnection(opts);
                    opts.Initialize();
                }
                _extensions.ProviderOptions = opts;
            }
            catch (Exception ex)
            {
                Log(StringHelper.Px(ex), 1);
            }

            try
            {
                var typeEx = (Type)this.GetOptionValue(DbOptions.FunctionResolverExtension);
                var resolver = typeEx == null ? null : (IFunctionResolver)Activator.CreateInstance(typeEx);
                // AttachConnection ignores a null resolver, so an unset option simply stores null.
                AttachConnection(resolver);
                _extensions.FunctionResolverExtension = resolver;
            }
            catch (Exception ex)
            {
                Log(StringHelper.Px(ex), 1);
            }

            try
            {
                var externalBulkParam = this.GetOptionValue(DbOptions.ExternalBulkInfoColumns);
                // Only a Type value creates the bulk-info extension; any other value leaves it
                // null.
                if (externalBulkParam is Type)
                {
                    var typeEx = (Type)externalBulkParam;
                    var bulkInfo = typeEx == null ? null : (BulkInfoExtension)Activator.CreateInstance(typeEx);
                    AttachConnection(bulkInfo);
                    _extensions.BulkInfoExtension = bulkInfo;
                }
            }
            catch (Exception ex)
            {
                Log(StringHelper.Px(ex), 1);
            }
        }

        private void ApplyValueModes()
        {
            // Each mode is parsed only when its property exists; otherwise the field default
            // stays.
            if (ConnectionProperties.ContainsKey("emptyvaluemode"))
            {
                EmptyValueMode = ValueMode.K((string)ConnectionProperties.R("emptyvaluemode"));
            }
            if (ConnectionProperties.ContainsKey("nullvaluemode"))
            {
                NullValueMode = ValueMode.u((string)ConnectionProperties.R("nullvaluemode"));
            }
        }

        private void LoadProfile()
        {
            // Runs at most once. The profile property is tried first, then the location, each
            // accepted when StringHelper.I matches it with ".APIP"; if neither matches, no profile
            // is set.
            if (_apiProfile == null)
            {
                string profile = GetConnectionProperty("profile");
                if (StringHelper.I(profile, ".APIP", true))
                {
                    _apiProfile = new ProfileFile(profile);
                    return;
                }
                var location = this.GetLocation();
                if (StringHelper.I(location, ".APIP", true))
                {
                    _apiProfile = new ProfileFile(location);
                    return;
                }
            }
        }

        private bool IsCacheKeyProperty(string propName)
        {
            // With CacheKeyProperties set, the test is a substring search for the lower-cased name
            // in that option text, so "timeout" matches "user,timeout". Without the option, every
            // property except schemacacheduration and other counts.
            bool cacheProp = false;
            string cacheKeyProps = GetOptionString(DbOptions.CacheKeyProperties);
            if (!StringHelper.Ro(cacheKeyProps))
            {
                if (cacheKeyProps.IndexOf(propName.ToLower()) != -1)
                {
                    cacheProp = true;
                }
            }
            else if (!propName.ToLower().Equals("schemacacheduration") && !propName.ToLower().Equals("other"))
            {
                cacheProp = true;
            }
            return cacheProp;
        }

        private ColumnSet MergeColumns(AliasDictionary<string, ColumnSet> virtualSchema)
        {
            // Combines the columns of every registered table into one set. A column for which
            // cols.v already returns true for its name and alias throws instead of being added.
            ColumnSet cols = new ColumnSet();
            IBoxedValue tablesEnum = virtualSchema.i();
            while (tablesEnum.HasNext())
            {
                string tablename = tablesEnum.Next().ToString();
                ColumnSet sCols = virtualSchema.R(tablename); //SelectedColumns
                for (int j = 0; j < sCols.e(); j++)
                {
                    ColumnInfo scol = sCols.o(j);
                    if (!cols.v(scol.GetColumnName(), scol.GetColumnAlias()))
                    {
                        cols.e(scol);
                    }
                    else
                    {
                        throw new ArchiveException(ErrorFactory.x("The column name [{0}] already exists.", new object[] { scol.GetColumnName() }));
                    }
                }
            }
            return cols;
        }

        /// <summary>
        /// Transforms a statement to strictly tables/columns
        /// </summary>
        private ColumnSet ResolveStatementColumns(SqlStatement statement, AliasDictionary<string, ColumnSet> schemaSources)
        {
            // Each wildcard replaces the whole result built so far rather than adding to it. Plain
            // columns are added only when they are found; unknown ones are skipped without an
            // error.
            ColumnSet columns = new ColumnSet();
            using (var columnEnum = statement.GetColumns().GetEnumerator())
            {
                while (columnEnum.MoveNext())
                {
                    SqlColumn col = columnEnum.Current;
                    if (col is SqlWildcardColumn)
                    {
                        SqlTable tbl = col.GetTable();
                        if (tbl == null)
                        {
                            //All column case
                            string tname = statement.GetTableName();
                            // An unqualified * uses the statement's own table when it is
                            // registered; otherwise the columns of all registered tables are
                            // merged.
                            if (!schemaSources.ContainsKey(tname.ToLower()))
                            {
                                // Selecting * from virtual table with no defined schema
                                columns = MergeColumns(schemaSources);
                            }
                            else
                            {
                                columns = schemaSources.R(tname.ToLower());
                            }
                        }
                        else
                        {
                            // A qualified * such as t.* is resolved only when t is registered
                            // under that name; otherwise it contributes nothing.
                            if (schemaSources.ContainsKey(tbl.GetName().ToLower()))
                            {
                                //alias star column
                                columns = schemaSources.R(tbl.GetName().ToLower());
                            }
                        }
                    }
                    else
                    {
                        SqlTable tbl = col.GetTable();
                        if (tbl == null)
                        {
                            //no alias and tables.. just selected column
                            SqlTable dtbl = statement.GetTable();
                            if (dtbl != null && schemaSources.ContainsKey(dtbl.GetName().ToLower()))
                            {
                                ColumnSet dcol = schemaSources.R(dtbl.GetName().ToLower());
                                if (dcol.v(col.GetColumnName(), col.GetAlias()))
                                {
                                    columns.e(dcol.w(col.GetColumnName(), col.GetAlias()));
                                }
                            }
                        }
                        else
                        {
                            // Qualified columns resolve both the qualifier and the column through
                            // the statement, so an alias such as o in o.Id is looked up under its
                            // resolved table name.
                            var tableName = statement.GetResolvedTableName(tbl.GetName());
                            if (schemaSources.ContainsKey(tableName.ToLower()))
                            {
                                ColumnSet dcol = schemaSources.R(tableName.ToLower());
                                if (dcol.v(statement.GetResolvedColumn(tbl.GetName(), col.GetColumnName()).GetColumnName(), col.GetAlias()))
                                {
                                    columns.e(dcol.w(statement.GetResolvedColumn(tbl.GetName(), col.GetColumnName()).GetColumnName(), col.GetAlias()));
                                }
                            }
                        }
                    }
                }
            }

            return columns;
        }

        /// <summary>
        /// Registers a SqlStatement's columns with its SqlTable for each SqlTable in the FROM clause
        /// </summary>
        private void RegisterStatementTables(SqlStatement statement, AliasDictionary<string, ColumnSet> schemaInfo)
        {
            // Verify derived columns
            if (statement.GetWithClause() != null)
            {
                // WITH entries are registered first and stored under their names. Later FROM
                // references to those names then find columns in the map, and RegisterTable does
                // not query metadata for them.
                using (var derTblEnum = statement.GetWithClause().GetEnumerator())
                {
                    while (derTblEnum.MoveNext())
                    {
                        var derTbl = derTblEnum.Current;
                        if (derTbl.GetQuery() != null)
                        {
                            RegisterStatementTables(derTbl.GetQuery(), schemaInfo);
                            schemaInfo.R(derTbl.GetValidName().ToLower(), ResolveStatementColumns(derTbl.GetQuery(), schemaInfo));
                        }
                    }
                }
            }

            //Analyze nested queries and query joins
            bool hasManyTables = false;
            SqlCollection<SqlJoin> joins = null;
            SqlCollection<SqlTable> tables = null;
            if (statement is SqlQueryStatement)
            {
                joins = ((SqlQueryStatement)statement).GetJoins();
                if (statement is SqlSelectStatement)
                {
                    tables = ((SqlSelectStatement)statement).GetTables();
                }
            }
            // More than one FROM table, or any join, marks the query as multi-table. RegisterTable
            // then stores CreateVirtualColumns copies instead of the metadata columns.
            if ((tables != null && tables.Size() > 1) || (joins != null && joins.Size() > 0))
            {
                hasManyTables = true;
            }
            if (joins != null)
            {
                using (var joinEnum = joins.GetEnumerator())
                {
                    while (joinEnum.MoveNext())
                    {
                        SqlJoin sqlJoin = joinEnum.Current;
                        if (sqlJoin.GetTable() != null)
                        {
                            RegisterTable(sqlJoin.GetTable(), schemaInfo, hasManyTables);
                        }
                    }
                }
            }
            if (tables != null)
            {
                using (var tablesEnum = tables.GetEnumerator())
                {
                    while (tablesEnum.MoveNext())
                    {
                        SqlTable table = tablesEnum.Current;
                        RegisterTable(table, schemaInfo, hasManyTables);
                    }
                }
            }
            // The statement's main table is registered last. If a join or the FROM list already
            // added the same name, it is not fetched again.
            if (statement.GetTable() != null)
            {
                RegisterTable(statement.GetTable(), schemaInfo, hasManyTables);
            }
        }

        /// <summary>
        /// Handles the core logic in registration.
        /// </summary>
        private void RegisterTable(SqlTable table, AliasDictionary<string, ColumnSet> schemaInfo, bool hasManyTables)
        {
            // Derived tables
            if (table.GetQuery() != null)
            {
                // A derived table's inner query is registered first, so its columns can be
                // resolved, and the result is then stored under the derived table's name.
                RegisterStatementTables(table.GetQuery(), schemaInfo);
                schemaInfo.R(table.GetValidName().ToLower(), ResolveStatementColumns(table.GetQuery(), schemaInfo));
            }

            // Check nested joins
            if (table.GetNestedJoin() != null)
            {
                // A nested join is followed instead of this table's own join and name.
                SqlTable tbl = table.GetNestedJoin();
                if (tbl != null)
                {
                    RegisterTable(tbl, schemaInfo, hasManyTables);
                }
            }
            else
            {
                if (table.GetJoin() != null)
                {
                    SqlTable tbl = table.GetJoin().GetTable();
                    if (tbl != null)
                    {
                        RegisterTable(tbl, schemaInfo, hasManyTables);
                    }
                }

                // Gather the schema info for ordinary tables
                if (table.GetTableValueFunction() == null)
                {
                    // Table-valued functions and tables without a name get no entry, and each real
                    // table name is fetched at most once per map.
                    if (!StringHelper.Ro(table.GetName()))
                    {
                        var validName = table.GetValidName().ToLower();
                        if (!schemaInfo.ContainsKey(validName))
                        {
                            // ShowAPICallColumn sets V, so GetColumnInfos appends the API-call
                            // columns. The PseudoColumns property is passed to ColumnSet.P
                            // together with the table name.
                            var pseudoColumns = GetConnectionProperty("PseudoColumns");
                            var options = new ColumnOptions();
                            options.P = true;
                            options.a = false;
                            options.B = true;
                            if (GetConnectionBool("ShowAPICallColumn", false))
                            {
                                options.V = true;
                            }
                            var sCols = new ColumnSet(GetColumnInfos(table.GetCatalog(), table.GetSchema(), table.GetName(), options)).P(table.GetName(), false, pseudoColumns);
                            if (hasManyTables) { sCols = CreateVirtualColumns(sCols); }
                            schemaInfo.R(validName, sCols);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the extension's connection.
        /// </summary>
        private void AttachConnection(object extension)
        {
            // Extensions that do not implement ISupportConnection, and null, are left untouched.
            if (extension is ISupportConnection)
            {
                var sExt = (ISupportConnection)extension;
                sExt.SetConnection(this);
            }
        }

        /// <summary>
        /// Gets the tables for this connection.
        /// </summary>
        internal TableInfo[] GetTableInfos(string catalog, string schema, string table, TableOptions options)
        {
            var value = GetTableInfosFiltered(catalog, schema, table, options, null);
            return value;
        }

        internal TableInfo[] GetTableInfosFiltered(string catalog, string schema, string table, TableOptions options, string[] catalogSchemaFilter)
        {
            // Restrictions whose U is 1 are pushed to the source. The others are collected in
            // badInputs and handed to results.P afterwards.
            IMetadataSource metadataAccess = GetMetadataAccess();

            var catalogRestriction = MetadataFilter.m(catalog, "CatalogName");
            var schemaRestriction = MetadataFilter.m(schema, "SchemaName");
            var tableRestriction = MetadataFilter.m(table, "TableName");

            var results = new MetadataList();

            var badInputs = new ObjectList2<MetadataFilter>();

            //Get derived tables/views without going remote for the list
            if (IndexOf((string[])GetDbOption(DbOptions.QueryFullMetadata), "Tables") > -1)
            {
                // When QueryFullMetadata lists "Tables", the source is asked once with no
                // restrictions, and every restriction with a non-zero U is applied afterwards.
                results.L(metadataAccess.GetTables(null, null, null));
                if (catalogRestriction.U != 0) { badInputs.Add(catalogRestriction); }
                if (schemaRestriction.U != 0) { badInputs.Add(schemaRestriction); }
                if (tableRestriction.U != 0) { badInputs.Add(tableRestriction); }
            }
            else
            {
                //Get tables
                string catalogName = catalogRestriction.U == 1 ? catalog : null;
                string schemaName = schemaRestriction.U == 1 ? schema : null;

                string nameFilter = null;
                // The table name is pushed down only when SupportsMetadataTableExactFilter is on.
                // Otherwise it always goes to results.P, whatever its U value.
                if (ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMetadataTableExactFilter, false))
                {
                    nameFilter = tableRestriction.U == 1 ? table : null;
                }

                // With y set, one query per GetSearchSchemas entry replaces the single query.
                if (options.y)
                {
                    var searchList = GetSearchSchemas(catalogName, schemaName);
                    using (var searchEnum = searchList.K())
                    {
                        while (searchEnum.MoveNext())
                        {
                            SchemaInfo info = searchEnum.get_Current();
                            results.L(metadataAccess.GetTablesFiltered(info.GetCatalogName(), info.GetSchemaName(), nameFilter, catalogSchemaFilter));
                        }
                    }
                }
                else
                {
                    results.L(metadataAccess.GetTablesFiltered(catalogName, schemaName, nameFilter, catalogSchemaFilter));
                }

                //Check bad input
                if (NeedsFilter(catalogRestriction))
                {
                    badInputs.Add(catalogRestriction);
                }
                if (NeedsFilter(schemaRestriction))
                {
                    badInputs.Add(schemaRestriction);
                }

                if (nameFilter == null)
                {
                    badInputs.Add(tableRestriction);
                }
            }

            // C false adds a MetadataFilter with code 1001 on TableName.
            if (!options.C)
            {
                badInputs.Add(new MetadataFilter(1001, null, "TableName"));
            }

            results.P(badInputs);

            if (options.J)
            {
                // results.d() runs only when J is set, before results.v() produces the returned
                // array.
                results.d();
            }

            return results.v();
        }

        internal TableInfo[] GetViewInfos(string catalog, string schema, string view, TableOptions options)
        {
            // Same flow as GetTableInfosFiltered, keyed on "Views" in QueryFullMetadata and
            // without a catalog-schema filter.
            IDataAccess metadataAccess = GetMetadataAccess();

            var catalogRestriction = MetadataFilter.m(catalog, "CatalogName");
            var schemaRestriction = MetadataFilter.m(schema, "SchemaName");
            var viewRestriction = MetadataFilter.m(view, "TableName");

            var results = new MetadataList();

            var badInputs = new ObjectList2<MetadataFilter>();

            //Get derived views without going remote for the list
            if (IndexOf((string[])GetDbOption(DbOptions.QueryFullMetadata), "Views") > -1)
            {
                results.L(metadataAccess.GetViews(null, null, null));
                if (catalogRestriction.U != 0) { badInputs.Add(catalogRestriction); }
                if (schemaRestriction.U != 0) { badInputs.Add(schemaRestriction); }
                if (viewRestriction.U != 0) { badInputs.Add(viewRestriction); }
            }
            else
            {
                //Get Views
                string catalogName = catalogRestriction.U == 1 ? catalog : null;
                string schemaName = schemaRestriction.U == 1 ? schema : null;

                string nameFilter = null;
                if (ConfigSource.U.GetConfigAsBoolean(DbOptions.SupportsMetadataTableExactFilter, false))
                {
                    nameFilter = viewRestriction.U == 1 ? view : null;
                }

                if (options.y)
                {
                    var searchList = GetSearchSchemas(catalogName, schemaName);
                    using (var searchEnum = searchList.K())
                    {
                        while (searchEnum.MoveNext())
                        {
                            SchemaInfo info = searchEnum.get_Current();
                            results.L(metadataAccess.GetViews(info.GetCatalogName(), info.GetSchemaName(), nameFilter));
                        }
                    }
                }
                else
                {
                    results.L(metadataAccess.GetViews(catalogName, schemaName, nameFilter));
                }

                //Check bad input
                if (NeedsFilter(catalogRestriction))
                {
                    badInputs.Add(catalogRestriction);
                }
                if (NeedsFilter(schemaRestriction))
                {
                    badInputs.Add(schemaRestriction);
                }
                if (nameFilter == null)
                {
                    badInputs.Add(viewRestriction);
                }
            }

            if (!options.C)
            {
                badInputs.Add(new MetadataFilter(1001, null, "TableName"));
            }

            results.P(badInputs);

            if (options.J)
            {
                results.d();
            }

            return results.v();
        }

        internal ColumnInfo[] GetColumnInfos(string catalog, string schema, string table, ColumnOptions options)
        {
            IDataAccess metadataAccess;
            // Names starting with sys_ (in any case) use a new RedshiftMetadataProvider with the
            // raw arguments. That bypasses the logging and caching wrappers and the restriction
            // handling below; only the 1001/1002 filters and the API-call columns still apply.
            if (table != null && table.ToLower().StartsWith("sys_"))
            {
                metadataAccess = new RedshiftMetadataProvider(this);
            }
            else
            {
                metadataAccess = GetMetadataAccess();
            }

            var catalogRestriction = MetadataFilter.m(catalog, "CatalogName");
            var schemaRestriction = MetadataFilter.m(schema, "SchemaName");
            var tableRestriction = MetadataFilter.m(table, "TableName");

            var results = new ColumnSet();

            var badInputs = new ObjectList2<MetadataFilter>();

            if (metadataAccess is RedshiftMetadataProvider)
            {
                results.L(metadataAccess.GetColumns(catalog, schema, table));
            }
            else
            {
                //Get Columns with no args may hit on some providers to improve performance
                if (IndexOf((string[])GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1)
                {
                    results.L(metadataAccess.GetColumns(null, null, null));
                    if (catalogRestriction.U != 0) { badInputs.Add(catalogRestriction); }
                    if (schemaRestriction.U != 0) { badInputs.Add(schemaRestriction); }
                    if (tableRestriction.U != 0) { badInputs.Add(tableRestriction); }
                }
                //Get Columns and add restrictions
                else
                {
                    string catalogName = catalogRestriction.U == 1 ? catalog : null;
                    string schemaName = schemaRestriction.U == 1 ? schema : null;
                    string tableName = tableRestriction.U == 1 ? table : null;

                    // With no pushed-down table name, P set and ExpandCatalogSchemas on, columns
                    // are fetched table by table and view by view, and a is reused as the
                    // listing's C.
                    if (tableName == null && options.P && GetOptionBool(DbOptions.ExpandCatalogSchemas, true))
                    {
                        TableOptions tableOptions = new TableOptions();
                        tableOptions.y = GetOptionBool(DbOptions.ExpandCatalogSchemas, true);
                        tableOptions.C = options.a;
                        tableOptions.J = false;
                        var tables = GetTableInfos(catalogName, schemaName, tableName, tableOptions);
                        var views = this.GetViewInfos(catalogName, schemaName, tableName, tableOptions);

                        int tablesLength = tables == null ? 0 : tables.Length;
                        int viewsLength = views == null ? 0 : views.Length;

                        // A single index walks tables and then views: with 2 tables and 1 view, i
                        // = 0 and 1 read tables and i = 2 reads views[0].
                        for (int i = 0; i < tablesLength + viewsLength; i++)
                        {
                            var metadataKey = i < tablesLength ? tables[i] : views[i - tablesLength];
                            results.L(metadataAccess.GetColumns(metadataKey.GetCatalogName(), metadataKey.GetSchemaName(), metadataKey.GetTableName()));
                        }
                    }
                    else
                    {
                        results.L(metadataAccess.GetColumns(catalogName, schemaName, tableName));
                    }

                    //Check bad input
                    if (NeedsFilter(catalogRestriction))
                    {
                        badInputs.Add(catalogRestriction);
                    }
                    if (NeedsFilter(schemaRestriction))
                    {
                        badInputs.Add(schemaRestriction);
                    }
                    if (NeedsFilter(tableRestriction))
                    {
                        badInputs.Add(tableRestriction);
                    }
                }
            }

            // a false adds filter code 1001 and B false adds code 1002, both on TableName.
            if (!options.a)
            {
                badInputs.Add(new MetadataFilter(1001, null, "TableName"));
            }

            if (!options.B)
            {
                badInputs.Add(new MetadataFilter(1002, null, "TableName"));
            }

            results.P(badInputs);

            //Add the API call columns after the last column
            if (options.V && results.e() > 0)
            {
                // API-call columns are appended only when V is set and at least one column was
                // found. Each matching extension column is copied with the catalog, schema, table
                // and alias of the last result column.
                var storeColumnSource = GetApiCallColumns();
                if (storeColumnSource != null)
                {
                    var lastColumn = results.o(results.e() - 1);
                    var ordinal = lastColumn.GetOrdinal();
                    for (int i = 0; i < storeColumnSource.e(); i++)
                    {
                        var storeColumn = storeColumnSource.o(i);
                        // A store column with no table name applies to every table. Otherwise the
                        // requested table is compared against the store column's table name.
                        if (StringHelper.Ro(storeColumn.GetTableName()) || (!StringHelper.Ro(table) && StringHelper.uf(table, storeColumn.GetTableName())))
                        {
                            results.e(ColumnInfo.CreateFrom(storeColumn, ordinal++, lastColumn.GetCatalogName(), lastColumn.GetSchemaName(), lastColumn.GetTableName(), lastColumn.GetTableAlias(), storeColumn.GetColumnName(), storeColumn.GetColumnAlias(), storeColumn.GetDataType(), storeColumn.GetBinaryDataType(), storeColumn.GetColumnSize(), storeColumn.GetPrecision(), storeColumn.GetScale(), storeColumn.GetIsDbGenerated(), storeColumn.GetIsOwnedByDB(), storeColumn.GetIsHidden(), storeColumn.GetIsNullable(), storeColumn.GetIsReadonly(), storeColumn.GetIsKey(), storeColumn.GetIsAutoIncrement(), storeColumn.GetDescription(), storeColumn.GetReference()));
                        }
                    }
                }
            }

            // A named table that still has no columns at this point raises ConnectionException.
            if (table != null && results.e() == 0) throw ErrorFactory.g("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[] { table == null ? "<NULL>" : table });

            var columns = results.Q();

            return columns;
        }

        internal SpInfo[] GetProcedureInfos(string catalog, string schema, string procedure, ProcedureOptions options)
        {
            IDataAccess metadataAccess = GetMetadataAccess();

            var catalogRestriction = MetadataFilter.m(catalog, "CatalogName");
            var schemaRestriction = MetadataFilter.m(schema, "SchemaName");
            var procedureRestriction = MetadataFilter.m(procedure, "ProcedureName");

            var results = new ProcedureList();

            var badInputs = new ObjectList2<MetadataFilter>();

            //Get derived procedures without going remote for the list
            if (IndexOf((string[])GetDbOption(DbOptions.QueryFullMetadata), "Procedures") > -1)
            {
                results.L(metadataAccess.GetProcedures(null, null, null));
                if (catalogRestriction.U != 0) { badInputs.Add(catalogRestriction); }
                if (schemaRestriction.U != 0) { badInputs.Add(schemaRestriction); }
                if (procedureRestriction.U != 0) { badInputs.Add(procedureRestriction); }
            }
            else
            {
                string catalogName = catalogRestriction.U == 1 ? catalog : null;
                string schemaName = schemaRestriction.U == 1 ? schema : null;

                // The procedure name is not pushed down, so in this branch its restriction is
                // always added to badInputs.
                string nameFilter = null;

                // T walks GetSearchSchemas the way y does for tables.
                if (options.T)
                {
                    var searchList = GetSearchSchemas(catalogName, schemaName);
                    using (var searchEnum = searchList.K())
                    {
                        while (searchEnum.MoveNext())
                        {
                            SchemaInfo info = searchEnum.get_Current();
                            results.L(metadataAccess.GetProcedures(info.GetCatalogName(), info.GetSchemaName(), nameFilter));
                        }
                    }
                }
                else
                {
                    results.L(metadataAccess.GetProcedures(catalogName, schemaName, nameFilter));
                }

                if (NeedsFilter(catalogRestriction))
                {
                    badInputs.Add(catalogRestriction);
                }
                if (NeedsFilter(schemaRestriction))
                {
                    badInputs.Add(schemaRestriction);
                }

                badInputs.Add(procedureRestriction);
            }

            if (!options.C)
            {
                badInputs.Add(new MetadataFilter(1001, null, "ProcedureName"));
            }

            results.P(badInputs);

            if (options.D)
            {
                results.d();
            }

            return results.i();
        }

        internal SpParameterInfo[] GetProcedureParameterInfos(string catalog, string schema, string procedure, ParameterOptions options)
        {
            IDataAccess metadataAccess = GetMetadataAccess();

            var catalogRestriction = MetadataFilter.m(catalog, "CatalogName");
            var schemaRestriction = MetadataFilter.m(schema, "SchemaName");
            var procedureRestriction = MetadataFilter.m(procedure, "ProcedureName");

            var results = new ProcedureParameterList();

            var badInputs = new ObjectList2<MetadataFilter>();

            //Get derived procedure parameters without going remote for the list
            if (IndexOf((string[])GetDbOption(DbOptions.QueryFullMetadata), "SPParameters") > -1)
            {
                results.L(metadataAccess.GetProcedureParameters(null, null, null));
                if (catalogRestriction.U != 0) { badInputs.Add(catalogRestriction); }
                if (schemaRestriction.U != 0) { badInputs.Add(schemaRestriction); }
                if (procedureRestriction.U != 0) { badInputs.Add(procedureRestriction); }
            }
            else
            {
                string catalogName = catalogRestriction.U == 1 ? catalog : null;
                string schemaName = schemaRestriction.U == 1 ? schema : null;
                string procedureName = procedureRestriction.U == 1 ? procedure : null;

                // With no pushed-down name and x set, procedures are listed first, with T from
                // ExpandCatalogSchemas and C from F, and parameters are then fetched one procedure
                // at a time.
                if (procedureName == null && options.x)
                {
                    var procedureOptions = new ProcedureOptions();
                    procedureOptions.T = GetOptionBool(DbOptions.ExpandCatalogSchemas, true);
                    procedureOptions.C = options.F;
                    procedureOptions.D = false;
                    var procs = GetProcedureInfos(catalogName, schemaName, procedureName, procedureOptions);

                    if (procs != null)
                    {
                        foreach (var spinfo in procs)
                        {
                            results.L(metadataAccess.GetProcedureParameters(spinfo.GetCatalogName(), spinfo.GetSchemaName(), spinfo.GetProcedureName()));
                        }
                    }
                }
                else
                {
                    results.L(metadataAccess.GetProcedureParameters(catalogName, schemaName, procedureName));
                }

                if (NeedsFilter(catalogRestriction))
                {
                    badInputs.Add(catalogRestriction);
                }
                if (NeedsFilter(schemaRestriction))
                {
                    badInputs.Add(schemaRestriction);
                }
                if (NeedsFilter(procedureRestriction))
                {
                    badInputs.Add(procedureRestriction);
                }
            }

            if (!options.p)
            {
                // p false adds a Direction restriction built from "!6" when NeedsFilter accepts
                // it.
                var directionRestriction = MetadataFilter.m("!6", "Direction");
                if (NeedsFilter(directionRestriction))
                {
                    badInputs.Add(directionRestriction);
                }
            }

            results.P(badInputs);

            var parameters = results.v();

            return parameters;
        }

        internal IndexInfo[] GetIndexInfos(string catalog, string schema, string table, IndexOptions options)
        {
            var catalogRestriction = MetadataFilter.m(catalog, "CatalogName");
            var schemaRestriction = MetadataFilter.m(schema, "SchemaName");
            var tableRestriction = MetadataFilter.m(table, "TableName");

            // Only restrictions with U of 1 are pushed down; the rest reach results.P below.
            string catalogName = catalogRestriction.U == 1 ? catalog : null;
            string schemaName = schemaRestriction.U == 1 ? schema : null;
            string tableName = tableRestriction.U == 1 ? table : null;
            var results = new IndexList();

            var badInputs = new ObjectList2<MetadataFilter>();

            //get indexes for the primary keys read in schema
            var columnOptions = new ColumnOptions();
            columnOptions.P = true;
            columnOptions.a = options.f;
            columnOptions.B = true;
            var columns = GetColumnInfos(catalogName, schemaName, tableName, columnOptions);
            for (int i = 0; i < columns.Length; i++)
            {
                var column = columns[i];
                // Each key column becomes an index entry named after its upper-cased table name
                // plus _PRIMARYKEY; for example, column id of table orders gives
                // ORDERS_PRIMARYKEY. The column lookup above takes its a from f.
                if (column.GetIsKey())
                {
                    results.e(new IndexInfo(column.GetCatalogName(), column.GetSchemaName(),
                        column.GetTableName(), column.GetTableName().ToUpper() + "_PRIMARYKEY",
                        column.GetColumnName(), true, true, 3,
                        "A", column.GetOrdinal(), (ObjectDictionary)null));
                }
            }

            //Get indexes from data connection
            try
            {
                IDataAccess dataAccess = GetMetadataAccess();

                // With R set and no table name, indexes are fetched for each listed table and view
                // in turn, as GetColumnInfos does for columns.
                if (tableName == null && options.R)
                {
                    //Go find the connection tables and ask one table at a time
                    var tableOptions = new TableOptions();
                    tableOptions.y = GetOptionBool(DbOptions.ExpandCatalogSchemas, true);
                    tableOptions.C = false;
                    tableOptions.J = false;
                    var tables = GetTableInfos(catalogName, schemaName, tableName, tableOptions);
                    var views = this.GetViewInfos(catalogName, schemaName, tableName, tableOptions);

                    int tablesLength = tables == null ? 0 : tables.Length;
                    int viewsLength = views == null ? 0 : views.Length;

                    for (int i = 0; i < tablesLength + viewsLength; i++)
                    {
                        var metadataKey = i < tablesLength ? tables[i] : views[i - tablesLength];
                        var nsrcInds = dataAccess.GetIndexes(metadataKey.GetCatalogName(), metadataKey.GetSchemaName(), metadataKey.GetTableName());
                        foreach (var iterInd in nsrcInds)
                        {
                            // A source index is added only when results.R returns a negative value
                            // for its catalog, schema, table and column.
                            if (results.R(iterInd.GetCatalogName(), iterInd.GetSchemaName(), iterInd.GetTableName(), iterInd.GetColumnName()) < 0)
                            {
                                results.e(iterInd);
                            }
                        }
                    }
                }
                else
                {
                    var nsrcInds = dataAccess.GetIndexes(catalogName, schemaName, tableName);
                    foreach (var iterInd in nsrcInds)
                    {
                        if (results.R(iterInd.GetCatalogName(), iterInd.GetSchemaName(), iterInd.GetTableName(), iterInd.GetColumnName()) < 0)
                        {
                            results.e(iterInd);
                        }
                    }
                }
            }
            catch (DatabaseException)
            {
            }

            // A DatabaseException from the source is ignored, so the list may hold only the
            // key-column entries built above.
            if (NeedsFilter(catalogRestriction))
            {
                badInputs.Add(catalogRestriction);
            }

            if (NeedsFilter(schemaRestriction))
            {
                badInputs.Add(schemaRestriction);
            }

            if (NeedsFilter(tableRestriction))
            {
                badInputs.Add(tableRestriction);
            }

            results.P(badInputs);

            if (options.Y)
            {
                results.d();
            }

            var indexes = results.R();

            return indexes;
        }

        private ObjectList2<SchemaInfo> GetSearchSchemas(string catalog, string schema)
        {
            string[] catalogNames = null;

            ObjectList2<SchemaInfo> results = new ObjectList2<SchemaInfo>();

            // An absent catalog or schema is filled from the connection properties only when the
            // provider supports several of them: first the property named by CatalogProperty or
            // SchemaProperty, then "catalog" or "schema".
            bool includeAllCatalogs = GetOptionBool(DbOptions.SupportsMultipleCatalogs, false);
            bool includeAllSchemas = GetOptionBool(DbOptions.SupportsMultipleSchemas, false);

            if (includeAllCatalogs && catalog == null)
            {
                if (!StringHelper.Ro(GetConnectionProperty(GetOptionString(DbOptions.CatalogProperty))))
                {
                    catalog = GetConnectionProperty(GetOptionString(DbOptions.CatalogProperty));
                }
                else if (!StringHelper.Ro(GetConnectionProperty("catalog")))
                {
                    catalog = GetConnectionProperty("catalog");
                }
            }

            if (includeAllSchemas && schema == null)
            {
                if (!StringHelper.Ro(GetConnectionProperty(GetOptionString(DbOptions.SchemaProperty))))
                {
                    schema = GetConnectionProperty(GetOptionString(DbOptions.SchemaProperty));
                }
                else if (!StringHelper.Ro(GetConnectionProperty("schema")))
                {
                    schema = GetConnectionProperty("schema");
                }
            }

            try
            {
                // There are four cases. If both are supported, each chosen catalog is paired with
                // the given schema or with every schema GetSchemas2 returns for it. Catalogs only:
                // one entry per catalog with the given schema. Schemas only: every schema from
                // GetSchemas2(null), or the given one. Neither: a single entry holding the
                // arguments as they are.
                if (includeAllCatalogs && includeAllSchemas)
                {
                    if (catalog != null)
                    {
                        catalogNames = new string[] { catalog };
                    }
                    else
                    {
                        catalogNames = GetCatalogs2();
                    }

                    if (catalogNames != null && catalogNames.Length > 0)
                    {
                        if (schema == null)
                        {
                            foreach (string cataName in catalogNames)
                            {
                                SchemaInfo[] schemaInfos = GetSchemas2(cataName);
                                if (schemaInfos != null)
                                {
                                    foreach (SchemaInfo info in schemaInfos)
                                    {
                                        results.Add(info);
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (string cataName in catalogNames)
                            {
                                results.Add(new SchemaInfo(cataName, schema, (ObjectDictionary)null));
                            }
                        }
                    }
                }
                else if (includeAllCatalogs && !includeAllSchemas)
                {
                    if (catalog == null)
                    {
                        catalogNames = GetCatalogs2();
                        // For example, catalogs A and B with schema "s" give (A, s) and (B, s).
                        for (int i = 0; catalogNames != null && i < catalogNames.Length; i++)
                        {
                            results.Add(new SchemaInfo(catalogNames[i], schema, (ObjectDictionary)null));
                        }
                    }
                    else
                    {
                        results.Add(new SchemaInfo(catalog, schema, (ObjectDictionary)null));
                    }
                }
                else if (!includeAllCatalogs && includeAllSchemas)
                {
                    if (schema == null)
                    {
                        SchemaInfo[] schemaInfos = GetSchemas2(null);
                        if (schemaInfos != null)
                        {
                            foreach (SchemaInfo info in schemaInfos)
                            {
                                results.Add(info);
                            }
                        }
                    }
                    else
                    {
                        results.Add(new SchemaInfo(catalog, schema, (ObjectDictionary)null));
                    }
                }
                else
                {
                    results.Add(new SchemaInfo(catalog, schema, (ObjectDictionary)null));
                }
            }
            catch (Exception ex) { throw new DataConnectionException("ConnectionException", ArchiveException.Q(ex), ex); }
            return results;
        }

        private MetadataAccess GetMetadataAccess()
        {
            // The wrappers are stacked as data access, then LoggingDataAccess, then
            // CachingMetadataAccess when cachemetadata is true, with MetadataAccess outermost. The
            // stack is built once and reused until ResetSession.
            if (_metadataAccess == null)
            {
                var dataAccess = this.GetDataAccess();
                dataAccess = new LoggingDataAccess(dataAccess, this);
                if (GetConnectionBool("cachemetadata", false))
                {
                    dataAccess = new CachingMetadataAccess(this, dataAccess);
                }
                _metadataAccess = new MetadataAccess(this, dataAccess);
            }
            return _metadataAccess;
        }

        public ConnectionStringParser ParseConnectionString()
        {
            try
            {
                // Reparses the current properties via GetConnectionString(false); any failure
                // returns a default parser instead of throwing.
                return ConnectionStringParser.j(GetConnectionString(false), (AliasDictionary<string, string>)null, (ConnectionStringParser)null);
            }
            catch (Exception)
            {
                return new ConnectionStringParser();
            }
        }

        /// <summary>
        /// Creates a virtual schema that is strictly a list of columns
        /// </summary>
        private static ColumnSet CreateVirtualColumns(ColumnSet virtualSchema)
        {
            // Each copy gets its position as ordinal and a binary data type of 0. Nullable is set,
            // the other flags (key included) are cleared, and the reference is null. A null input
            // gives an empty set.
            ObjectList2<ColumnInfo> columns = new ObjectList2<ColumnInfo>();
            if (virtualSchema != null)
            {
                for (int i = 0; i < virtualSchema.e(); i++)
                {
                    ColumnInfo column = ((ListBase<ColumnInfo>)virtualSchema).i(i);
                    ColumnInfo vColumn = ColumnInfo.CreateFrom(
                        column, i, column.GetCatalogName(), column.GetSchemaName(),
                        column.GetTableName(), column.GetTableAlias(), column.GetColumnName(),
                        column.GetColumnAlias(), column.GetDataType(), 0,
                        column.GetColumnSize(), column.GetPrecision(), column.GetScale(),
                        false, false, false, true, false, false, false, column.GetDescription(), null);
                    columns.Add(vColumn);
                }
            }
            return new ColumnSet(columns.L());
        }

        /// <summary>
        /// Sets or removes a provider property.
        /// </summary>
        private static void SetProperty(ObjectDictionary props, string name, string value)
        {
            // Keys are lower-cased, and a null value removes an existing key instead of storing
            // null.
            string caseInsensitiveKey = name.ToLower();
            if (value == null)
            {
                if (props.ContainsKey(caseInsensitiveKey))
                {
                    props.Remove(caseInsensitiveKey);
                }
                return;
            }
            props.SetValue(caseInsensitiveKey, value);
        }

        //Semi-unique instance names
        internal static string NextInstanceId()
        {
            // Interlocked keeps the numbers distinct across threads. The result is the new counter
            // value as text, so the first call returns "1".
            string name = Interlocked.Increment(ref _instanceCounter) + "";
            return name;
        }

        private static int IndexOf(string[] values, string test)
        {
            // Entries are compared with StringHelper.uf. A null array, as when QueryFullMetadata
            // is unset, gives -1.
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (StringHelper.uf(values[i], test))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        private static bool NeedsFilter(MetadataFilter item)
        {
            // Callers push value 1 to the source themselves; 0 and 1 are not listed, so those
            // restrictions are not added here.
            bool value = (item.U == 4 /*dynamic*/ || item.U == 2 /*static*/ || item.U == 3 /*key*/ || item.U == 6 /*unrestricted*/);
            return value;
        }

        /// <summary>
        /// Logs the metadata calls made to the underlying data access.
        /// </summary>
        internal sealed class LoggingDataAccess : ProxyIDataAccess, IMetadataSource, IDataAccess
        {
            private DataConnection _connection;

            /// <summary>
            /// Each method in this proxy logs its start at severity 2 and its outcome at severity
            /// 1, with result count and elapsed milliseconds. Errors are logged and then rethrown
            /// unchanged.
            /// </summary>
            public LoggingDataAccess(IDataAccess access, DataConnection connection) : base(connection, access)
            {
                _connection = connection;
            }

            //Catalog
            public override string[] GetCatalogs()
            {
                _connection.Log(MessageFormatter.P("Executing catalog query.", new object[0]), 2);
                long catalogStart = SystemHelper.GetUnixTimeMillis();
                try
                {
                    // GetNext() returns the wrapped data access. A non-null list becomes empty
                    // when ReturnCatalog is off, while a null list passes through and is logged as
                    // 0 results.
                    var catalogs = GetNext().GetCatalogs();
                    if (catalogs != null)
                    {
                        _connection._connectionSource.Load(_connection);
                        if (!_connection._connectionSource.ReturnCatalog)
                        {
                            catalogs = new string[0];
                        }
                    }

                    long catalogStop = SystemHelper.GetUnixTimeMillis();
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed catalog query,", new object[0]), " ", MessageFormatter.P("Success: {0} results ({1} ms).", new object[] { catalogs == null ? 0 : catalogs.Length, catalogStop - catalogStart }) }), 1);
                    return catalogs;
                }
                catch (Exception e)
                {
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed catalog query,", new object[0]), " ", MessageFormatter.P("Error: {0}", new object[] { StringHelper.Px(e) }) }), 1);
                    throw;
                }
            }

            //Schema
            public override SchemaInfo[] GetSchemas(string catalog)
            {
                string catalogText = catalog == null ? "<NULL>" : catalog;
                _connection.Log(MessageFormatter.P("Executing schema query: [{0}].", new object[] { catalogText }), 2);
                long schemaStart = SystemHelper.GetUnixTimeMillis();
                try
                {
                    var schemas = GetNext().GetSchemas(catalog);
                    if (schemas != null)
                    {
                        _connection._connectionSource.Load(_connection);
                        var settings = _connection._connectionSource;
                        // The array is rebuilt only when ReturnCatalog or ReturnSchema is off;
                        // entries whose names need no change keep their original object.
                        if (!(settings.ReturnCatalog && settings.ReturnSchema))
                        {
                            var adjusted = new SchemaInfo[schemas.Length];
                            for (int i = 0; i < schemas.Length; i++)
                            {
                                var schema = schemas[i];
                                string catalogName = schema.GetCatalogName();
                                string schemaName = schema.GetSchemaName();

                                bool changed = false;
                                if (!settings.ReturnCatalog && catalogName != null)
                                {
                                    catalogName = null;
                                    changed = true;
                                }
                                if (!settings.ReturnSchema && schemaName != null)
                                {
                                    schemaName = null;
                                    changed = true;
                                }

                                if (changed)
                                {
                                    adjusted[i] = SchemaInfo.CreateFrom(schema, catalogName, schemaName);
                                }
                                else
                                {
                                    adjusted[i] = schema;
                                }
                            }

                            schemas = adjusted;
                        }
                    }
                    long schemaStop = SystemHelper.GetUnixTimeMillis();
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed schema query: [{0}],", new object[] { catalogText }), " ", MessageFormatter.P("Success: {0} results ({1} ms).", new object[] { schemas == null ? 0 : schemas.Length, schemaStop - schemaStart }) }), 1);
                    return schemas;
                }
                catch (Exception e)
                {
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed schema query: [{0}],", new object[] { catalogText }), " ", MessageFormatter.P("Error: {0}", new object[] { StringHelper.Px(e) }) }), 1);
                    throw;
                }
            }

            //Tables
            public override TableInfo[] GetTables(string catalog, string schema, string table)
            {
                string tableText = table == null ? "<NULL>" : table;
                _connection.Log(MessageFormatter.P("Executing table schema query: [{0}].", new object[] { tableText }), 2);
                long tableStart = SystemHelper.GetUnixTimeMillis();
                try
                {
                    // Both table methods delegate to QueryTables, which applies the Tables
                    // property and the naming options.
                    var tables = QueryTables(catalog, schema, table, null, TableKind.Table);
                    long tableStop = SystemHelper.GetUnixTimeMillis();
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed table schema query: Table: [{0}],", new object[] { tableText }), " ", MessageFormatter.P("Success: {0} results ({1} ms).", new object[] { tables == null ? 0 : tables.Length, tableStop - tableStart }) }), 1);
                    return tables;
                }
                catch (Exception e)
                {
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed table schema query: Table: [{0}],", new object[] { tableText }), " ", MessageFormatter.P("Error: {0}", new object[] { StringHelper.Px(e) }) }), 1);
                    throw;
                }
            }

            public TableInfo[] GetTablesFiltered(string catalog, string schema, string table, string[] catalogSchemaFilter)
            {
                string tableText = table == null ? "<NULL>" : table;
                _connection.Log(MessageFormatter.P("Executing table schema query: [{0}].", new object[] { tableText }), 2);
                long tableStart = SystemHelper.GetUnixTimeMillis();
                try
                {
                    var tables = QueryTables(catalog, schema, table, catalogSchemaFilter, TableKind.Table);
                    long tableStop = SystemHelper.GetUnixTimeMillis();
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed table schema query: Table: [{0}],", new object[] { tableText }), " ", MessageFormatter.P("Success: {0} results ({1} ms).", new object[] { tables == null ? 0 : tables.Length, tableStop - tableStart }) }), 1);
                    return tables;
                }
                catch (Exception e)
                {
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed table schema query: Table: [{0}],", new object[] { tableText }), " ", MessageFormatter.P("Error: {0}", new object[] { StringHelper.Px(e) }) }), 1);
                    throw;
                }
            }

            //Views
            public override TableInfo[] GetViews(string catalog, string schema, string view)
            {
                string viewText = view == null ? "<NULL>" : view;
                _connection.Log(MessageFormatter.P("Executing view schema query: [{0}].", new object[] { viewText }), 2);
                long viewStart = SystemHelper.GetUnixTimeMillis();
                try
                {
                    var views = QueryTables(catalog, schema, view, new string[] { "VIEW" }, TableKind.View);
                    long viewStop = SystemHelper.GetUnixTimeMillis();
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed view schema query: [{0}],", new object[] { viewText }), " ", MessageFormatter.P("Success: {0} results ({1} ms).", new object[] { views == null ? 0 : views.Length, viewStop - viewStart }) }), 1);
                    return views;
                }
                catch (Exception e)
                {
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed view schema query: [{0}],", new object[] { viewText }), " ", MessageFormatter.P("Error: {0}", new object[] { StringHelper.Px(e) }) }), 1);
                    throw;
                }
            }

            //Columns
            public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
            {
                string tableText = table == null ? "<NULL>" : table;
                _connection.Log(MessageFormatter.P("Executing column schema query: [{0}].", new object[] { tableText }), 2);
                long columnStart = SystemHelper.GetUnixTimeMillis();
                try
                {
                    var columns = GetNext().GetColumns(catalog, schema, table);

                    _connection._connectionSource.Load(_connection);
                    bool upperCase = _connection._connectionSource.UpperCaseIdentifiers;
                    bool returnCatalog = _connection._connectionSource.ReturnCatalog;
                    bool returnSchema = _connection._connectionSource.ReturnSchema;
                    // resetOrdinal applies when QueryFullMetadata lists "Columns", the case in
                    // which GetColumnInfos asks for all columns with a single call.
                    bool resetOrdinal = DataConnection.IndexOf((string[])_connection.GetDbOption(DbOptions.QueryFullMetadata), "Columns") > -1;

                    if (upperCase || !returnCatalog || !returnSchema || resetOrdinal)
                    {
                        int nOrdinal = 0;
                        for (int i = 0; i < columns.Length; i++)
                        {
                            var col = columns[i];
                            string catalogName = col.GetCatalogName();
                            string schemaName = col.GetSchemaName();
                            string tableName = col.GetTableName();
                            string columnName = col.GetColumnName();

                            var ordinal = col.GetOrdinal();
                            bool changed = false;
                            if (!returnCatalog && catalogName != null)
                            {
                                catalogName = null;
                                changed = true;
                            }
                            if (!returnSchema && schemaName != null)
                            {
                                schemaName = null;
                                changed = true;
                            }
                            if (upperCase)
                            {
                                catalogName = StringHelper.Ra(catalogName);
                                schemaName = StringHelper.Ra(schemaName);
                                tableName = StringHelper.Ra(tableName);
                                columnName = StringHelper.Ra(columnName);
                                changed = true;
                            }

                            if (resetOrdinal)
                            {
                                // columns[i - 1] has already been replaced if it changed, so the
                                // comparison uses adjusted names on both sides. Ordinals restart
                                // at each new table: tables A, A, B with ordinals 3, 4, 7 become
                                // 0, 1, 0.
                                if (i > 0)
                                {
                                    var previousCol = columns[i - 1];
                                    if (!StringHelper.uf(tableName, previousCol.GetTableName()) || !StringHelper.uf(schemaName, previousCol.GetSchemaName()) || !StringHelper.uf(catalogName, previousCol.GetCatalogName()))
                                    {
                                        nOrdinal = 0;
                                    }
                                }
                                if (ordinal != nOrdinal)
                                {
                                    ordinal = nOrdinal;
                                    changed = true;
                                }
                                nOrdinal++;
                            }

                            if (changed)
                            {
                                // Rebuilt columns use the table name as the table alias and the
                                // column name as the column alias.
                                columns[i] = ColumnInfo.CreateFrom(col, ordinal, catalogName, schemaName, tableName, tableName, columnName, columnName, col.GetDataType(), col.GetBinaryDataType(),
                                    col.GetColumnSize(), col.GetPrecision(), col.GetScale(), col.GetIsDbGenerated(),
                                    col.GetIsOwnedByDB(), col.GetIsHidden(), col.GetIsNullable(), col.GetIsReadonly(), col.GetIsKey(),
                                    col.GetIsAutoIncrement(), col.GetDescription(), col.GetReference());
                            }
                        }
                    }

                    long columnStop = SystemHelper.GetUnixTimeMillis();
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed column schema query: [{0}],", new object[] { tableText }), " ", MessageFormatter.P("Success: {0} results ({1} ms).", new object[] { columns == null ? 0 : columns.Length, columnStop - columnStart }) }), 1);
                    return columns;
                }
                catch (Exception e)
                {
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed column schema query: [{0}],", new object[] { tableText }), " ", MessageFormatter.P("Error: {0}", new object[] { StringHelper.Px(e) }) }), 1);
                    throw;
                }
            }

            //Procedures
            public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
            {
                string procedureText = procedure == null ? "<NULL>" : procedure;
                _connection.Log(MessageFormatter.P("Executing procedure schema query: [{0}],", new object[] { procedureText }), 2);
                long procedureStart = SystemHelper.GetUnixTimeMillis();
                try
                {
                    var procedures = GetNext().GetProcedures(catalog, schema, procedure);
                    if (procedures != null)
                    {
                        _connection._connectionSource.Load(_connection);
                        bool upperCase = _connection._connectionSource.UpperCaseIdentifiers;
                        bool returnCatalog = _connection._connectionSource.ReturnCatalog;
                        bool returnSchema = _connection._connectionSource.ReturnSchema;

                        // Procedures are rebuilt only when a naming option applies; otherwise the
                        // array is returned as received, and the parameter and index methods
                        // follow the same rule.
                        if (upperCase || !returnCatalog || !returnSchema)
                        {
                            for (int i = 0; i < procedures.Length; i++)
                            {
                                var proc = procedures[i];
                                string catalogName = proc.GetCatalogName();
                                string schemaName = proc.GetSchemaName();
                                string procedureName = proc.GetProcedureName();

                                bool changed = false;
                                if (!returnCatalog && catalogName != null)
                                {
                                    catalogName = null;
                                    changed = true;
                                }
                                if (!returnSchema && schemaName != null)
                                {
                                    schemaName = null;
                                    changed = true;
                                }
                                if (upperCase)
                                {
                                    catalogName = StringHelper.Ra(catalogName);
                                    schemaName = StringHelper.Ra(schemaName);
                                    procedureName = StringHelper.Ra(procedureName);
                                    changed = true;
                                }

                                if (changed)
                                {
                                    procedures[i] = SpInfo.CreateFrom(proc, catalogName, schemaName, procedureName, proc.GetProcedureType(), proc.GetIsHidden(), proc.GetDescription());
                                }
                            }
                        }
                    }
                    long procedureStop = SystemHelper.GetUnixTimeMillis();
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed procedure schema query: [{0}],", new object[] { procedureText }), " ", MessageFormatter.P("Success: {0} results ({1} ms).", new object[] { procedures == null ? 0 : procedures.Length, procedureStop - procedureStart }) }), 1);
                    return procedures;
                }
                catch (Exception e)
                {
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed procedure schema query: [{0}],", new object[] { procedureText }), " ", MessageFormatter.P("Error: {0}", new object[] { StringHelper.Px(e) }) }), 1);
                    throw;
                }
            }

            public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
            {
                string procedureText = procedure == null ? "<NULL>" : procedure;
                _connection.Log(MessageFormatter.P("Executing procedure parameters schema query: [{0}],", new object[] { procedureText }), 2);
                long parameterStart = SystemHelper.GetUnixTimeMillis();

                try
                {
                    var parameters = GetNext().GetProcedureParameters(catalog, schema, procedure);
                    if (parameters != null)
                    {
                        _connection._connectionSource.Load(_connection);
                        bool upperCase = _connection._connectionSource.UpperCaseIdentifiers;
                        bool returnCatalog = _connection._connectionSource.ReturnCatalog;
                        bool returnSchema = _connection._connectionSource.ReturnSchema;

                        if (upperCase || !returnCatalog || !returnSchema)
                        {
                            for (int i = 0; i < parameters.Length; i++)
                            {
                                var param = parameters[i];
                                string catalogName = param.GetCatalogName();
                                string schemaName = param.GetSchemaName();
                                string procedureName = param.GetProcedureName();
                                string parameterName = param.GetParameterName();

                                bool changed = false;
                                if (!returnCatalog && catalogName != null)
                                {
                                    catalogName = null;
                                    changed = true;
                                }
                                if (!returnSchema && schemaName != null)
                                {
                                    schemaName = null;
                                    changed = true;
                                }
                                if (upperCase)
                                {
                                    catalogName = StringHelper.Ra(catalogName);
                                    schemaName = StringHelper.Ra(schemaName);
                                    procedureName = StringHelper.Ra(procedureName);
                                    parameterName = StringHelper.Ra(parameterName);
                                    changed = true;
                                }

                                if (changed)
                                {
                                    parameters[i] = SpParameterInfo.CreateFrom(param, param.GetOrdinal(), param.GetId(), catalogName, schemaName, procedureName,
                                        parameterName, param.GetParamType(), param.GetDataType(), param.GetColumnSize(), param.GetPrecision(),
                                        param.GetScale(), param.GetIsNullable(), param.GetIsRequired(), param.GetDataTypeName(), param.GetDescription());
                                }
                            }
                        }
                    }

                    long parameterStop = SystemHelper.GetUnixTimeMillis();
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed procedure parameters schema query: [{0}].", new object[] { procedureText }), " ", MessageFormatter.P("Success: {0} results ({1} ms).", new object[] { parameters == null ? 0 : parameters.Length, parameterStop - parameterStart }) }), 1);
                    return parameters;
                }
                catch (Exception e)
                {
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed procedure parameters schema query: [{0}].", new object[] { procedureText }), " ", MessageFormatter.P("Error: {0}", new object[] { StringHelper.Px(e) }) }), 1);
                    throw;
                }
            }

            //Indexes
            public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
            {
                string tableText = table == null ? "<NULL>" : table;
                _connection.Log(MessageFormatter.P("Executing indexes schema query: [{0}].", new object[] { tableText }), 2);
                long indexStart = SystemHelper.GetUnixTimeMillis();
                try
                {
                    var indexes = GetNext().GetIndexes(catalog, schema, table);
                    if (indexes != null)
                    {
                        _connection._connectionSource.Load(_connection);
                        bool upperCase = _connection._connectionSource.UpperCaseIdentifiers;
                        bool returnCatalog = _connection._connectionSource.ReturnCatalog;
                        bool returnSchema = _connection._connectionSource.ReturnSchema;

                        if (upperCase || !returnCatalog || !returnSchema)
                        {
                            for (int i = 0; i < indexes.Length; i++)
                            {
                                var index = indexes[i];
                                string catalogName = index.GetCatalogName();
                                string schemaName = index.GetSchemaName();
                                string tableName = index.GetTableName();
                                string columnName = index.GetColumnName();

                                bool changed = false;
                                if (!returnCatalog && catalogName != null)
                                {
                                    catalogName = null;
                                    changed = true;
                                }
                                if (!returnSchema && schemaName != null)
                                {
                                    schemaName = null;
                                    changed = true;
                                }
                                if (upperCase)
                                {
                                    catalogName = StringHelper.Ra(catalogName);
                                    schemaName = StringHelper.Ra(schemaName);
                                    tableName = StringHelper.Ra(tableName);
                                    columnName = StringHelper.Ra(columnName);
                                    changed = true;
                                }

                                if (changed)
                                {
                                    indexes[i] = IndexInfo.CreateFrom(index, catalogName, schemaName,
                                        tableName, columnName, columnName, index.GetIsUnique(), index.GetIsprimary(),
                                        index.GetType(), index.GetSortOrder(), index.GetOrdinal());
                                }
                            }
                        }
                    }
                    long indexStop = SystemHelper.GetUnixTimeMillis();
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed indexes schema query: [{0}],", new object[] { tableText }), " ", MessageFormatter.P("Success: {0} results ({1} ms).", new object[] { indexes == null ? 0 : indexes.Length, indexStop - indexStart }) }), 1);
                    return indexes;
                }
                catch (Exception e)
                {
                    _connection.Log(StringHelper.Df("{0}{1}{2}", new string[] { MessageFormatter.P("Executed indexes schema query: [{0}],", new object[] { tableText }), " ", MessageFormatter.P("Error: {0}", new object[] { StringHelper.Px(e) }) }), 1);
                    throw;
                }
            }

            private TableInfo[] QueryTables(string catalog, string schema, string table, string[] catalogSchemaFilter, TableKind kind)
            {
                // The Tables or Views property, taken from CachedSettings, limits the result. When
                // it is set, only its entries are reported, unless one of them is "*", which also
                // queries the source.
                bool queryRemote = true;
                bool wantTables = kind == TableKind.Table;

                _connection._connectionSource.Load(_connection);
                var connProps = _connection._connectionSource;

                var results = new MetadataList();
                var tables = wantTables ? connProps.TablesFilter : connProps.ViewsFilter;

                if (!StringHelper.Ro(tables))
                {
                    // Entries are matched against the requested catalog and schema only when the
                    // provider supports several; otherwise they are matched against the active
                    // ones.
                    bool wantCatalog = _connection.GetOptionBool(DbOptions.SupportsMultipleCatalogs, false);
                    bool wantSchema = _connection.GetOptionBool(DbOptions.SupportsMultipleSchemas, false);
                    string activeCatalog = _connection.GetCatalogName();
                    string activeSchema = _connection.GetSchemaName();

                    string searchCatalog = wantCatalog ? catalog : activeCatalog;
                    string searchSchema = wantSchema ? schema : activeSchema;

                    queryRemote = false;

                    foreach (string item in StringHelper.R(tables, true, ',', true, true))
                    {
                        if (item.Equals("*"))
                        {
                            queryRemote = true;
                        }
                        else
                        {
                            var tablenameparts = new SqlTokenizer(item);
                            // The three entries ParameterChecker.C returns are used as catalog,
                            // schema and name. A null qualifier matches anything and is filled
                            // with the active catalog or schema, so an unqualified entry is
                            // reported under the active schema.
                            string[] fqidentifiers = ParameterChecker.C(tablenameparts);
                            if ((fqidentifiers[0] == null || StringHelper.uf(fqidentifiers[0], searchCatalog)) &&
                                (fqidentifiers[1] == null || StringHelper.uf(fqidentifiers[1], searchSchema)))
                            {
                                fqidentifiers[0] = (fqidentifiers[0] == null) ? activeCatalog : fqidentifiers[0];
                                fqidentifiers[1] = (fqidentifiers[1] == null) ? activeSchema : fqidentifiers[1];
                                fqidentifiers[2] = connProps.UpperCaseIdentifiers ? StringHelper.Ra(fqidentifiers[2]) : fqidentifiers[2];
                                results.e(new TableInfo(fqidentifiers[0], fqidentifiers[1], fqidentifiers[2], wantTables ? "TABLE" : "VIEW", null, null, false, null));
                            }
                        }
                    }
                }

                var evaltables = new MetadataList();
                if (queryRemote)
                {
                    // The wrapped source answers through GetTablesFiltered when it implements
                    // IMetadataSource; otherwise GetTables is called without the catalog-schema
                    // filter.
                    var pReader = GetNext();
                    if (wantTables)
                    {
                        if (pReader is IMetadataSource)
                        {
                            evaltables.L(((IMetadataSource)pReader).GetTablesFiltered(catalog, schema, table, catalogSchemaFilter));
                        }
                        else
                        {
                            evaltables.L(pReader.GetTables(catalog, schema, table));
                        }
                    }
                    else
                    {
                        evaltables.L(GetNext().GetViews(catalog, schema, table));
                    }
                }
                // Listed entries are appended after the source results unless evaltables.a returns
                // a non-negative value for the same catalog, schema and name.
                using (var filterEnum = results.Q().K())
                {
                    while (filterEnum.MoveNext())
                    {
                        TableInfo checkTable = filterEnum.get_Current();
                        if (evaltables.a(checkTable.GetCatalogName(), checkTable.GetSchemaName(), checkTable.GetTableName()) < 0) { evaltables.e(checkTable); }
                    }
                }

                // A single pass applies ReturnCatalog, ReturnSchema and UpperCaseIdentifiers.
                // Under ReturnViewsAsTables it also relabels view results whose type is not TABLE
                // as TABLE. Only changed entries are replaced.
                if (connProps.UpperCaseIdentifiers || !connProps.ReturnCatalog || !connProps.ReturnSchema || connProps.ReturnViewsAsTables)
                {
                    int count = evaltables.e();
                    for (int i = 0; i < count; i++)
                    {
                        var evalTable = ((ListBase<TableInfo>)evaltables).i(i);
                        string catalogName = evalTable.GetCatalogName();
                        string schemaName = evalTable.GetSchemaName();
                        string tableName = evalTable.GetTableName();
                        string tableType = evalTable.GetTableType();

                        bool wasSet = false;
                        if (!connProps.ReturnCatalog && catalogName != null)
                        {
                            catalogName = null;
                            wasSet = true;
                        }
                        if (!connProps.ReturnSchema && schemaName != null)
                        {
                            schemaName = null;
                            wasSet = true;
                        }
                        if (connProps.UpperCaseIdentifiers)
                        {
                            catalogName = StringHelper.Ra(catalogName);
                            schemaName = StringHelper.Ra(schemaName);
                            tableName = StringHelper.Ra(tableName);
                            wasSet = true;
                        }
                        if (connProps.ReturnViewsAsTables && kind == TableKind.View && !StringHelper.uf(tableType, "TABLE"))
                        {
                            tableType = "TABLE";
                            wasSet = true;
                        }

                        if (wasSet)
                        {
                            var ftable = TableInfo.CreateFrom(evalTable, catalogName, schemaName, tableName, tableType, evalTable.GetProperties(), evalTable.GetRemark(), evalTable.GetIsHidden());
                            evaltables.N(i, ftable);
                        }
                    }
                }

                // With ReturnViewsAsTables, a table request also appends the views from a
                // recursive TableKind.View call, so they follow the tables with type TABLE.
                if (connProps.ReturnViewsAsTables && kind == TableKind.Table)
                {
                    evaltables.L(QueryTables(catalog, schema, table, catalogSchemaFilter, TableKind.View));
                }

                var returnTables = evaltables.v();

                return returnTables;
            }
        }

        /// <summary>
        /// Values are meaningful only after Load has run; Reset marks them stale without clearing
        /// them.
        /// </summary>
        internal sealed class CachedSettings
        {
            public int? DefaultColumnSize;
            public int? DefaultDecimalPrecision;
            public int? DefaultDecimalScale;
            public int? DefaultTimestampScale;
            public int? BooleanColumnSize;
            public string LogFile;
            public int? Verbosity;
            public int? MaxPrecision;
            public int? MaxKeyColumnSize;
            public bool? Offline;
            public bool? QueryPassthrough;
            public bool? DisableTelemetry;
            public bool ReturnCatalog;
            public bool ReturnSchema;
            public bool ReturnViewsAsTables;
            public string TablesFilter;
            public string ViewsFilter;
            public bool UpperCaseIdentifiers;
            private bool _loaded;

            public CachedSettings()
            {
                _loaded = false;
            }

            public void Load(DataConnection connection)
            {
                // Properties are read once per Reset. The integer and nullable bool entries stay
                // null when unset or unparsable, so callers can apply their own defaults.
                if (!_loaded) //lazy initialize the properties
                {
                    DefaultColumnSize = ReadInt(connection, "defaultcolumnsize");
                    DefaultDecimalPrecision = ReadInt(connection, "defaultdecimalprecision");
                    DefaultDecimalScale = ReadInt(connection, "defaultdecimalscale");
                    DefaultTimestampScale = ReadInt(connection, "defaulttimestampscale");
                    BooleanColumnSize = ReadInt(connection, "booleancolumnsize");
                    LogFile = ResolveLogFile(connection);
                    Verbosity = ReadInt(connection, "Verbosity");
                    MaxPrecision = ReadInt(connection, "maxprecision");
                    MaxKeyColumnSize = ReadInt(connection, "MaxKeyColumnSize");
                    Offline = ReadBool(connection, "offline");
                    // The property name for QueryPassthrough comes from
                    // QueryPassthroughAlternativeName, with "QueryPassthrough" as the fallback.
                    QueryPassthrough = ReadBool(connection, ConfigSource.U.GetConfigAsString(DbOptions.QueryPassthroughAlternativeName, "QueryPassthrough"));
                    DisableTelemetry = ReadBool(connection, "DisableTelemetry");
                    if (!DisableTelemetry.HasValue)
                        DisableTelemetry = ReadEnvironmentBool("DisableTelemetry");  // Gets the environment variable if it was not passed as a property
                    // ReturnCatalog and ReturnSchema default to true; ReturnViewsAsTables and
                    // UpperCaseIdentifiers default to false.
                    ReturnCatalog = connection.GetConnectionBool("ReturnCatalog", true);
                    ReturnSchema = connection.GetConnectionBool("ReturnSchema", true);
                    ReturnViewsAsTables = connection.GetConnectionBool("ReturnViewsAsTables", false);
                    TablesFilter = connection.GetConnectionProperty("Tables"); //Specified tables
                    ViewsFilter = connection.GetConnectionProperty("Views"); //Specified views
                    UpperCaseIdentifiers = connection.GetConnectionBool("UpperCaseIdentifiers", false);
                    _loaded = true;
                }
            }

            public void Reset()
            {
                // Only marks the values stale; the fields keep their old contents until the next
                // Load rereads them.
                _loaded = false;
            }

            private string ResolveLogFile(DataConnection connection)
            {
                string logfilePath = connection.GetConnectionProperty("Logfile");
                if (logfilePath != null && logfilePath.Length > 0)
                {
                    // When StringHelper.Rb is false and the path has no "://", it is passed with
                    // GetDefaultLocation() to StringHelper.h; a failure keeps the value as given.
                    // With no Location set, that base is the current working directory.
                    if (!StringHelper.Rb(logfilePath) && logfilePath.IndexOf("://") < 0)
                    {
                        try { logfilePath = StringHelper.h(connection.GetDefaultLocation(), logfilePath); }
                        catch (Exception) { }
                    }
                }
                return logfilePath;
            }

            private int? ReadInt(DataConnection connection, string property)
            {
                // An empty value or a parse exception yields null, leaving the default to the
                // caller.
                string value = connection.GetConnectionProperty(property);
                if (!StringHelper.Ro(value))
                {
                    try { return StringHelper.uw(value, 0); } catch (Exception) { }
                }
                return default(int?);
            }

            private bool? ReadBool(DataConnection connection, string property)
            {
                string value = connection.GetConnectionProperty(property);
                if (!StringHelper.Ro(value))
                {
                    try { return StringHelper.uE(value, false); } catch (Exception) { }
                }
                return default(bool?);
            }

            private bool? ReadEnvironmentBool(string name)
            {
                // Used only for DisableTelemetry when no property is set; an unset or unparsable
                // variable yields null.
                string envvariable = Environment.GetEnvironmentVariable(name);
                if (!StringHelper.Ro(envvariable))
                {
                    try { return StringHelper.uE(envvariable, false); } catch (Exception) { }
                }
                return default(bool?);
            }
        }

        /// <summary>
        /// Filled in InitializeExtensions. Each member stays null when its option holds no type or
        /// creating the extension failed.
        /// </summary>
        internal sealed class ExtensionSet
        {
            public IProviderOptionsExtension ProviderOptions;
            public IDataTypeExtension DataTypeExtension;
            public IFunctionResolver FunctionResolverExtension;
            public BulkInfoExtension BulkInfoExtension;
        }
    }
}
