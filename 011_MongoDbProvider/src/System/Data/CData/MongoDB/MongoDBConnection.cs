/*
 * Implements the ADO.NET connection for a MongoDB data source on top of CDataConnection. The
 * constructor settles licensing first, marking the connection as licensed through an OEM key, a
 * runtime key or the LicenseManager. The inner data connection is built lazily: DataConnection or
 * Open calls InitializeProperties to copy connection-string values into the shared properties
 * table, and Initialize hands that table to a new ConnectionPool. Open, Close and BeginTransaction
 * check State before and after base calls and raise StateChange only on a real change. Most public
 * members wrap unexpected exceptions through ErrorFactory so callers see provider exceptions.
 */
using System.Data.Common;
using System.Runtime.InteropServices;
using System.Transactions;
using System.Data;
using System.Data.CData.MongoDB;
using System.Data.CData.Base;
using System.Data.CData.PseudoColumns;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;
using MongoDbProvider;
using System.Data.CData.DbExceptions;

namespace System.Data.CData.MongoDB
{
  [System.ComponentModel.Designer("System.Data.CData.MongoDB.MongoDBConnectionDesigner, System.Data.CData.MongoDB.Designer, Version=20.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [System.ComponentModel.LicenseProviderAttribute(typeof(MongoDBConnectionExtraValues))]
  [System.ComponentModel.ToolboxItem("System.Data.CData.MongoDB.MongoDBConnectionToolboxItem, System.Data.CData.MongoDB.Designer, Version=20.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  
  public class MongoDBConnection : MongoDbProvider.CDataConnection, IDbConnection, ICloneable {
    /// <summary>
    /// Runtime license key supplied to the constructor, copied from the connection string by
    /// CheckLicense, or filled lazily by the RuntimeLicense getter.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Last transaction handed out by BeginTransaction; Close disposes it, and a later
    /// BeginTransaction overwrites it without disposing the earlier one.
    /// </summary>
    private MongoDBTransaction _transaction;

    /// <summary>
    /// Holds the license returned by LicenseManager.Validate when the constructor runs outside
    /// runtime usage mode.
    /// </summary>
    private System.ComponentModel.License lob;
    /// <summary>
    /// The same object must be passed to LockContext and UnlockContext, so it is static and
    /// readonly for every instance to share.
    /// </summary>
    private static readonly object licenseManagerLock = new object(); // for synchronizing access to the global LicenseManager

    [System.ComponentModel.Editor(typeof(AboutMongoDBConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
    [System.ComponentModel.ParenthesizePropertyName(true)]
    [System.ComponentModel.DefaultValue("CData ADO.NET Provider for MongoDB 2020 - www.cdata.example")]
    public string About
{
// The getter always returns this fixed text and the setter discards its value, so designers can
// show the property without it changing.
get { string about; about = "CData ADO.NET Provider for MongoDB 2020 [Build 7524]"; return about; }
set {  }
}
    
    /// <summary>
    /// Runs once per application domain before the first instance is created, so the message
    /// language is already set when any constructor reports an error.
    /// </summary>
    static MongoDBConnection() {
      MongoDbProvider.MessageFormatter2.SetLanguage("en");

    }
    /// <summary>
    /// Initializes a new MongoDBConnection object.
    /// </summary>
    public MongoDBConnection() : this(""){}

    /// <summary>
    /// The finalizer is empty, so it releases nothing; resources go only through Close.
    /// </summary>
    ~MongoDBConnection() { }

    /// <summary>
    /// Initializes a new MongoDBConnection object with the given settings.
    /// </summary>
    public MongoDBConnection(MongoDBConnectionStringBuilder settings) : this(settings.ConnectionString, null){}

    /// <summary>
    /// Initializes a new MongoDBConnection object with the given settings and the given runtime key.
    /// </summary>
    public MongoDBConnection(MongoDBConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk){}

    /// <summary>
    /// Initializes a new MongoDBConnection object with the given connection string.
    /// </summary>
    public MongoDBConnection(string connectionString) : this(connectionString, null){}

    /// <summary>
    /// Cached connection-string builder; see ConnString for when it is reused and when it is
    /// rebuilt.
    /// </summary>
    internal MongoDBConnectionStringBuilder connString = null;
    /// <summary>
    /// Set once any license path succeeds; CheckLicense skips all checks while it is true.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// Passed by reference to LicenseChecker.ValidateKey, which can update it; -1 marks that no
    /// validation has set it yet.
    /// </summary>
    private int daysLeft = -1;

    /// <summary>
    /// Initializes a new MongoDBConnection object.
    /// </summary>
    /// <param name="connectionString">A formatted connection string containing the required connection properties.</param>
    public MongoDBConnection(string connectionString, string rtk) {
      // The raw string is stored before any license check, so the pool lookups in ConnString and
      // Open work even when a license step returns early.
      connectionStringValue = connectionString;

      // Failures anywhere in the OEM key scan are swallowed, so a malformed connection string
      // falls through to the runtime key and LicenseManager checks below.
      try
      {
        // Validate OEM key if given.
        if (!String.IsNullOrEmpty(connectionString) && connectionString.IndexOf("OEMKey", StringComparison.CurrentCultureIgnoreCase) > -1) {
          LicenseTokenReader _connection_properties = new LicenseTokenReader(connectionString); LicenseToken ___prop;
          while ((___prop = _connection_properties.Next()) != null)
          {
            if (StringUtil.AreEqual("OEMKey", ___prop.Name))
            {
              string oemkey = ___prop.Value;
              if (oemkey != null)
              {
                // A verified OEM key returns from the constructor at once, so the runtime key and
                // LicenseManager branches below never run for this instance.
                if (LicenseChecker.VerifyCallerStack(oemkey)) {
                  rtk_pass = true;
                  return;
                }
                else {
                  // Invalid key. Log if enabled.
                  try {
                    if (!String.IsNullOrEmpty(dataConnection.GetConnectionProperty("logfile"))) {
                      LogManager.GetLogger(dataConnection.GetConnectionProperty("logfile")).Write(0, String.Concat(new object[]{"Error validating license: ", Environment.StackTrace}));
                    }
                  }
                  catch (Exception) {}
                }
              }
              // Only the first OEMKey token is examined; whether it failed verification or had a
              // null value, scanning stops here.
              break;
            }
          }
        }
      }
      catch (Exception) {}

      // An explicit runtime key takes precedence over the LicenseManager. ValidateKey sits outside
      // any try, so a rejected key throws from the constructor and rtk_pass is never set.
      if (rtk != null) {
        this.rtk = rtk;
        LicenseChecker.ValidateKey(15, typeof (MongoDBConnection), rtk, ref daysLeft);
        rtk_pass = true;
      }
      else if (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        System.ComponentModel.LicenseContext _licenseContext;
        // Swapping LicenseManager.CurrentContext changes global state, so the swap, lock, validate
        // and restore all run inside one lock to keep other threads from seeing the temporary
        // context.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          _licenseContext = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // Use a runtime license context to handle the basic case of allowing run-time instances.
            System.ComponentModel.LicenseManager.CurrentContext = new EmbeddedLicenseContext();
            // LockContext blocks other code from changing CurrentContext until UnlockContext is
            // called with the same key in the finally block.
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof (MongoDBConnection), this);
          } catch (Exception) {
          } finally
        {
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = _licenseContext;
          }
        }
      }
      else
        lob = System.ComponentModel.LicenseManager.Validate(typeof (MongoDBConnection), this);

    }

    /// <summary>
    /// On the first read the builder comes from a pooled connection registered for the same string,
    /// if one exists, else from parsing the string. Every later read builds a fresh builder from
    /// connectionStringValue, so a changed ConnectionString is seen at once, though builder
    /// instances already handed out are no longer updated.
    /// </summary>
    internal override System.Data.Common.DbConnectionStringBuilder ConnString {
      get
      {
        if (connString == null) {
          var _tempConn = ConnectionManager.GetInstance().Find(connectionStringValue);
          if (_tempConn != null && _tempConn.Builder != null) {
            connString = (MongoDBConnectionStringBuilder)_tempConn.Builder;
            return connString;
          }
          connString = new MongoDBConnectionStringBuilder(connectionStringValue);
          return connString;
        } else {
          connString = new MongoDBConnectionStringBuilder(connectionStringValue);
          return connString;
        }
      }
    }

    /// <summary>
    /// Adding a handler only records it. Removing the last one also clears the log sink on an
    /// already created data connection, so it stops sending output.
    /// </summary>
    public event LogEventHandler Log {
      add { logHandler += value; }
      remove {
        logHandler -= value;
        if (logHandler == null && dataConnection != null) {
          dataConnection.SetLogSink(null);
        }
      }
    }

    /// <summary>
    /// Handlers are kept as one combined delegate chain; Delegate.Remove drops only the last
    /// matching occurrence of a handler added more than once.
    /// </summary>
    public event SyncTransformEventHandler SyncTransformSchema {
      add { syncTransformSchemaHandlers = Delegate.Combine(syncTransformSchemaHandlers, value); }
      remove { syncTransformSchemaHandlers = Delegate.Remove(syncTransformSchemaHandlers, value); }
    }

    public event SyncTransformEventHandler SyncTransformRow {
      add { syncTransformRowHandlers = Delegate.Combine(syncTransformRowHandlers, value); }
      remove { syncTransformRowHandlers = Delegate.Remove(syncTransformRowHandlers, value); }
    }

    [System.ComponentModel.Category("MongoDB")]
    [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public string RuntimeLicense
    {
      // A non-empty cached key is returned as is. Otherwise the key is fetched from LicenseChecker
      // and cached, with any failure swallowed, so the getter returns an empty string instead of
      // null or throwing.
      get { if (rtk != null && rtk.Length > 0) return rtk; try { int days = 0; rtk = LicenseChecker.GetLicenseMessage(15, typeof(MongoDBConnection), ref days); } catch (Exception) {} return rtk == null ? "" : rtk; }
      // Null or empty values are ignored. The value "-" is first stored and then cleared, so
      // assigning "-" is how the cached key is reset to null.
      set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null; }
    }

    public bool CheckRuntimeLicense
    {
      // True only when LicenseChecker.CheckKey returns 0 for the current key; no key is fetched
      // here, so it checks whatever rtk holds.
      get { return LicenseChecker.CheckKey(15, rtk) == 0; }
    }

    /// <summary>
    /// Gets or sets the string used to open the connection.
    /// </summary>
    public override string ConnectionString
{
// Returns the builder's rendering of the string rather than the raw text assigned, so the result
// can differ from the assigned text in formatting.
get { var _connStr = (MongoDBConnectionStringBuilder) ConnString; return _connStr.ConnectionString; }
      // ResetConnection runs before the new value is stored, so no data connection survives that
      // was built for the previous settings.
      set {
        ResetConnection();
        connectionStringValue = value;
      }
    }

    internal override MongoDbConnection2 DataConnection {
      get {
        // The data connection is created on first access, so any member that goes through this
        // property initializes it, even with the connection still closed.
        if(dataConnection==null) Initialize();
        return dataConnection;
      }
    }

    /// <summary>
    /// Gets the time to wait while establishing a connection before terminating the attempt and generating an error.
    /// </summary>
    public override int ConnectionTimeout {
      // Reading the timeout creates the data connection if needed, though it does not open it.
      get {return DataConnection.GetTimeout();}
    }
    /// <summary>
    /// Gets the name of the current database.
    /// </summary>
    public override string Database {
      get {
        string dbName = DataConnection.GetCatalogName();
        // An empty catalog name is reported as null rather than as an empty string.
        if(String.IsNullOrEmpty(dbName)){ return null; }
        else{ return dbName; }
      }
    }
    /// <summary>
    /// Gets the name of the database server to which to connect.
    /// </summary>
    public override string DataSource {
      get {return ProviderDefaults.ProductName;}
    }
    protected override DbProviderFactory DbProviderFactory {
      get {return this.ProviderFactory;}
    }
    public MongoDBProviderFactory ProviderFactory {
      get {return MongoDBProviderFactory.Instance;}      
    }
    /// <summary>
    /// Gets a string containing the version of the MongoDBConnection to which the client is currently connected.
    /// </summary>
    public override string ServerVersion {
      get {return "20.0.7524.0";}
    }
    /// <summary>
    /// Indicates the state of the MongoDBConnection object.
    /// </summary>
    public override ConnectionState State {
      // Reads the field rather than DataConnection, so checking state never creates a data
      // connection; a connection that was never initialized reports Closed.
      get {return dataConnection!=null && dataConnection.IsOpen() ? ConnectionState.Open : ConnectionState.Closed;}
    }

    protected override DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel) {
      return BeginTransaction(isolationLevel);
    }

    public static void RegisterFunction(IFunction function) {
      SqlFunctionResolver.RegisterServerFunction(function);
    }

    public MongoDBTransaction BeginTransaction(IsolationLevel isolationLevel) {
      // When the SupportTransaction setting is off, a transaction object is still returned but
      // nothing is started on the data source, so callers get an object whatever the
      // configuration.
      if (ConfigAccess.Settings.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.SupportTransaction, false) == true)
      {
        try {
          // Opens the connection if needed, so BeginTransaction can be called on a closed
          // connection when transactions are supported.
          if (State != ConnectionState.Open)
            Open();
          // The ADO.NET IsolationLevel is passed as its numeric enum value, and it is set before
          // BeginTransaction so the new transaction uses it.
          dataConnection.SetIsolationLevel((int)isolationLevel);
          dataConnection.BeginTransaction();
        }
        catch (Exception exception)
        {
          throw ErrorFactory.WrapException(exception);
        }
        _transaction = new MongoDBTransaction(this, isolationLevel);
      }
      else {
        _transaction = new MongoDBTransaction(this);
      }
      return _transaction;
    }
    /// <summary>
    /// Enlisting in a System.Transactions transaction does nothing; only BeginTransaction starts
    /// one.
    /// </summary>
    public override void EnlistTransaction (System.Transactions.Transaction transaction) {}
    /// <summary>
    /// Not Implemented.
    /// </summary>
    /// <param name="databaseName">The database name.</param> 
    public override void ChangeDatabase (string databaseName) {}
    /// <summary>
    /// Closes the connection to the database.
    /// </summary>
    public override void Close() {
     
      // Any failure, including one thrown by a StateChange handler, is rethrown through
      // ErrorFactory.WrapException.
      try {      
        // The pending transaction is disposed before the base close so it is released while the
        // data connection is still usable.
        if (_transaction != null)
        {
          _transaction.Dispose();
          _transaction = null;
        }
        // State is read before and after the base close so StateChange fires only when the state
        // actually moved, and not when an already closed connection is closed again.
        ConnectionState previousState = State;
        base.Close();        
        if(previousState != State) OnStateChange(new StateChangeEventArgs(previousState, State));
      } catch (Exception exception) {
        throw ErrorFactory.WrapException(exception);
      }
    }

    protected override DbCommand CreateDbCommand() {
      // Commands start with empty text and are bound to this connection; CreateCommand below does
      // the same through the typed public method.
      return new MongoDBCommand("", this);
    }

    public MongoDBCommand CreateCommand() {
      return new MongoDBCommand("", this);
    }
    /// <summary>
    /// Opens a connection to the database using the settings specified in the MongoDBConnectionString.
    /// </summary>
    public override void Open(){
      // Opening an open connection is a no-op and raises no StateChange event.
      if (this.State == ConnectionState.Open)
        return;
      else {
        try {
          // Properties are copied from the connection string only when no pooled connection is
          // registered for this exact string; a pooled entry is assumed to carry its own settings.
          var _tempConn = ConnectionManager.GetInstance().Find(connectionStringValue);
          if (_tempConn == null) {
            InitializeProperties();
          } 
          var previousState = State;
          base.Open();
          if(previousState != State) OnStateChange(new StateChangeEventArgs(previousState, State));
        }
        catch (ArgumentException) {
          throw;
        } catch (System.Data.Common.DbException) {
          throw;
        } catch (Exception exception) {
          throw ErrorFactory.WrapException(exception);
        }
      }
    }

    /// <summary>
    /// Always builds a new ConnectionPool, replacing any existing data connection, and passes it
    /// the properties table that InitializeProperties has just filled.
    /// </summary>
    internal override void Initialize() {
    InitializeProperties();
      dataConnection=new ConnectionPool(ProviderDefaults.FrameworkDescription);
    dataConnection.SetProperties(properties);
      
    }

    /// <summary>
    /// Runs the license checks at most once per instance, since rtk_pass stays true after one
    /// success. It reads the connString field and dataConnection, so both must already exist when
    /// it is called.
    /// </summary>
    internal void CheckLicense() {
      if (!rtk_pass) {
        // A key given in the connection string is used only when no key was set by the constructor
        // or RuntimeLicense.
        if (!String.IsNullOrEmpty(connString.RTK) && String.IsNullOrEmpty(rtk))
          rtk = connString.RTK;
        try {
          string oemkey = dataConnection.GetConnectionProperty("OEMKey");
          // A verified OEM key replaces runtime key validation. Only keys with the DataSync_
          // prefix change retryLimit, reading TrialVersionRowsLimit with the current value as
          // default.
          if (!String.IsNullOrEmpty(oemkey) && LicenseChecker.VerifyCallerStack(oemkey)) {
            if (StringUtil.StartsWith(oemkey, "DataSync_", false)) {
              dataConnection.retryLimit = dataConnection.GetIntProperty("TrialVersionRowsLimit", dataConnection.retryLimit);
            }
          }
          else {
            LicenseChecker.ValidateKey(15, typeof (MongoDBConnection), rtk, ref daysLeft);
          }
        }
        catch (Exception) {
          if (!String.IsNullOrEmpty(dataConnection.GetConnectionProperty("logfile"))) {
            try {
              LogManager.GetLogger(dataConnection.GetConnectionProperty("logfile")).Write(0, String.Concat(new object[]{"Error validating license: ", Environment.StackTrace}));
            }
            catch (Exception) {}
          }
          throw;
        }
        rtk_pass = true;
      }
    }

    public System.Collections.Hashtable GetLastResult() {
      // Passes through the base LastResult table unchanged.
      return LastResult();
    }

    public void TestConnection() {
      // Checks that the data source is reachable via PingDataSource; the connection's State is not
      // changed here.
      PingDataSource();
    }

    public void SetConnectionProperty(string name, object value) {
      // The value is always stored under its normalized key, so a later InitializeProperties keeps
      // it instead of the connection-string value.
      properties.Set(StringUtil.NormalizeKey(name), value);
      // Only names starting with "_modify_" are forwarded to an existing data connection; the test
      // is case-sensitive and uses the raw name. string.Concat turns a null value into an empty
      // string.
      if (dataConnection != null && name.StartsWith("_modify_")) {
        dataConnection.SetConnectionProperty(StringUtil.NormalizeKey(name), string.Concat(value));
      }
    }

    public override DataTable GetSchema() {
      // With no collection name the MetaDataCollections table is returned, listing the collections
      // that can be requested.
      return GetSchema(SchemaNames.MetaDataCollections);
    }
    public override DataTable GetSchema(string collection) {
        return GetSchema(collection, null);
    }
    /// <overloads>
    /// Returns schema information for the data source of this MongoDBConnection.
    /// </overloads>
    public override DataTable GetSchema(string collection, string[] restrictions) {
      // Provider exceptions pass through unchanged; anything else is wrapped, matching Open and
      // Close.
      try {
        return GetSchemaImpl(collection, restrictions);
      } catch (System.Data.Common.DbException) {
        throw;
      } catch (Exception exception) {
        throw ErrorFactory.WrapException(exception);
      }
    }

    public string Config(string config) {
      // The raw text is wrapped in a ConfigEntry2 before going to the base configInternal, whose
      // result is returned as is.
      return configInternal(new ConfigEntry2(config));
    }

    /// <summary>
    /// Release connections on the given connection's pool.
    /// </summary>
    public static void ClearPool(MongoDBConnection connection) {
      // A null connection is ignored. The pool is found by the raw connection string, so only
      // pools created with exactly that text are cleared.
      if (connection != null)
        ConnectionManager.GetInstance().ClearPool(connection.connectionStringValue);
    }

    /// <summary>
    /// Release connections in all pools.
    /// </summary>
    public static void ClearAllPools() {
      ConnectionManager.GetInstance().ClearAll();
    }

    public object Clone() {
        // Only the connection string and runtime key are passed on, so the clone runs licensing
        // again in its own constructor and starts closed. With a null key it goes through the
        // LicenseManager path.
        return new MongoDBConnection(this.ConnectionString, rtk);
    }

    /// <summary>
    /// Uses the dataConnection field directly, so the data connection must already exist, for
    /// example after Open or a read of DataConnection. Passing null clears the active scope.
    /// </summary>
    public void SetSchemaDefinition(ISchemaDefinition schemaDefinition) {
      if (schemaDefinition == null)
        dataConnection.SetActiveScope(null);
      else
        dataConnection.SetActiveScope(new SchemaDefinitionAdapter(schemaDefinition));
    }

    public System.Collections.Generic.List<global::EvdeFen.Sql.SQLWarning> GetWarnings() {
      System.Collections.Generic.List<global::EvdeFen.Sql.SQLWarning> _warnings = null;
      // Always returns null, never an empty list; callers must check for null.
      return _warnings;
    }

    /// <summary>
    /// Does nothing, since GetWarnings keeps no warnings to clear.
    /// </summary>
    public void ClearWarnings() {
    }

    /// <summary>
    /// Static, so the factory applies to every connection through MongoDbConnection2. The object is
    /// wrapped in a ReflectedStoreProvider, which works with it by reflection rather than through a
    /// fixed interface.
    /// </summary>
    public static void SetTokenStoreFactory(Object factory) {
      if (factory == null)
        throw new ArgumentNullException("Cannot assign null token store factory on connection");
      MongoDbConnection2.SetTokenStoreFactory(new ReflectedStoreProvider(factory));
    }

    private void InitializeProperties() {
      // Reading ConnString here can rebuild the builder from the current connection string, as
      // described on that property.
      MongoDBConnectionStringBuilder ___conn = (MongoDBConnectionStringBuilder)ConnString;
      
      // Each setting below is written only when its normalized key is absent, so values already
      // set through SetConnectionProperty or an earlier call take precedence over the connection
      // string. All values are stored as strings through ToString.
      if (!properties.ContainsKey(StringUtil.NormalizeKey("AuthDatabase"))) {
        properties.Set(StringUtil.NormalizeKey("AuthDatabase"), ___conn.AuthDatabase.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("AuthMechanism"))) {
        properties.Set(StringUtil.NormalizeKey("AuthMechanism"), ___conn.AuthMechanism.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("AutoCache"))) {
        properties.Set(StringUtil.NormalizeKey("AutoCache"), ___conn.AutoCache.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("CacheConnection"))) {
        properties.Set(StringUtil.NormalizeKey("CacheConnection"), ___conn.CacheConnection.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("CacheLocation"))) {
        properties.Set(StringUtil.NormalizeKey("CacheLocation"), ___conn.CacheLocation.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("CacheMetadata"))) {
        properties.Set(StringUtil.NormalizeKey("CacheMetadata"), ___conn.CacheMetadata.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("CacheProvider"))) {
        properties.Set(StringUtil.NormalizeKey("CacheProvider"), ___conn.CacheProvider.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("CacheTolerance"))) {
        properties.Set(StringUtil.NormalizeKey("CacheTolerance"), ___conn.CacheTolerance.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("ConnectionLifeTime"))) {
        properties.Set(StringUtil.NormalizeKey("ConnectionLifeTime"), ___conn.ConnectionLifeTime.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("Database"))) {
        properties.Set(StringUtil.NormalizeKey("Database"), ___conn.Database.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("FirewallPassword"))) {
        properties.Set(StringUtil.NormalizeKey("FirewallPassword"), ___conn.FirewallPassword.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("FirewallPort"))) {
        properties.Set(StringUtil.NormalizeKey("FirewallPort"), ___conn.FirewallPort.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("FirewallServer"))) {
        properties.Set(StringUtil.NormalizeKey("FirewallServer"), ___conn.FirewallServer.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("FirewallType"))) {
        properties.Set(StringUtil.NormalizeKey("FirewallType"), ___conn.FirewallType.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("FirewallUser"))) {
        properties.Set(StringUtil.NormalizeKey("FirewallUser"), ___conn.FirewallUser.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("FlattenArrays"))) {
        properties.Set(StringUtil.NormalizeKey("FlattenArrays"), ___conn.FlattenArrays.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("FlattenObjects"))) {
        properties.Set(StringUtil.NormalizeKey("FlattenObjects"), ___conn.FlattenObjects.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("GenerateSchemaFiles"))) {
        properties.Set(StringUtil.NormalizeKey("GenerateSchemaFiles"), ___conn.GenerateSchemaFiles.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("KerberosKDC"))) {
        properties.Set(StringUtil.NormalizeKey("KerberosKDC"), ___conn.KerberosKDC.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("KerberosKeytabFile"))) {
        properties.Set(StringUtil.NormalizeKey("KerberosKeytabFile"), ___conn.KerberosKeytabFile.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("KerberosRealm"))) {
        properties.Set(StringUtil.NormalizeKey("KerberosRealm"), ___conn.KerberosRealm.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("KerberosServiceKDC"))) {
        properties.Set(StringUtil.NormalizeKey("KerberosServiceKDC"), ___conn.KerberosServiceKDC.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("KerberosServiceRealm"))) {
        properties.Set(StringUtil.NormalizeKey("KerberosServiceRealm"), ___conn.KerberosServiceRealm.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("KerberosSPN"))) {
        properties.Set(StringUtil.NormalizeKey("KerberosSPN"), ___conn.KerberosSPN.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("KerberosTicketCache"))) {
        properties.Set(StringUtil.NormalizeKey("KerberosTicketCache"), ___conn.KerberosTicketCache.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("Location"))) {
        properties.Set(StringUtil.NormalizeKey("Location"), ___conn.Location.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("Logfile"))) {
        properties.Set(StringUtil.NormalizeKey("Logfile"), ___conn.Logfile.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("LogModules"))) {
        properties.Set(StringUtil.NormalizeKey("LogModules"), ___conn.LogModules.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("MaxLogFileCount"))) {
        properties.Set(StringUtil.NormalizeKey("MaxLogFileCount"), ___conn.MaxLogFileCount.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("MaxLogFileSize"))) {
        properties.Set(StringUtil.NormalizeKey("MaxLogFileSize"), ___conn.MaxLogFileSize.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("MaxRows"))) {
        properties.Set(StringUtil.NormalizeKey("MaxRows"), ___conn.MaxRows.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("NoCursorTimeout"))) {
        properties.Set(StringUtil.NormalizeKey("NoCursorTimeout"), ___conn.NoCursorTimeout.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("Offline"))) {
        properties.Set(StringUtil.NormalizeKey("Offline"), ___conn.Offline.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("Other"))) {
        properties.Set(StringUtil.NormalizeKey("Other"), ___conn.Other.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("Pagesize"))) {
        properties.Set(StringUtil.NormalizeKey("Pagesize"), ___conn.Pagesize.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("Password"))) {
        properties.Set(StringUtil.NormalizeKey("Password"), ___conn.Password.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("PoolIdleTimeout"))) {
        properties.Set(StringUtil.NormalizeKey("PoolIdleTimeout"), ___conn.PoolIdleTimeout.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("PoolMaxSize"))) {
        properties.Set(StringUtil.NormalizeKey("PoolMaxSize"), ___conn.PoolMaxSize.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("PoolMinSize"))) {
        properties.Set(StringUtil.NormalizeKey("PoolMinSize"), ___conn.PoolMinSize.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("PoolWaitTime"))) {
        properties.Set(StringUtil.NormalizeKey("PoolWaitTime"), ___conn.PoolWaitTime.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("Port"))) {
        properties.Set(StringUtil.NormalizeKey("Port"), ___conn.Port.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("PseudoColumns"))) {
        properties.Set(StringUtil.NormalizeKey("PseudoColumns"), ___conn.PseudoColumns.ToString());
      }
      
      // This entry stores the QueryPassthrough value under the normalized empty-string key, so a
      // later lookup must use that same key to find it.
      if (!properties.ContainsKey(StringUtil.NormalizeKey(""))) {
        properties.Set(StringUtil.NormalizeKey(""), ___conn.QueryPassthrough.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("Readonly"))) {
        properties.Set(StringUtil.NormalizeKey("Readonly"), ___conn.Readonly.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("ReadPreference"))) {
        properties.Set(StringUtil.NormalizeKey("ReadPreference"), ___conn.ReadPreference.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("ReplicaSet"))) {
        properties.Set(StringUtil.NormalizeKey("ReplicaSet"), ___conn.ReplicaSet.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("RowScanDepth"))) {
        properties.Set(StringUtil.NormalizeKey("RowScanDepth"), ___conn.RowScanDepth.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("RTK"))) {
        properties.Set(StringUtil.NormalizeKey("RTK"), ___conn.RTK.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("Server"))) {
        properties.Set(StringUtil.NormalizeKey("Server"), ___conn.Server.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("SlaveOK"))) {
        properties.Set(StringUtil.NormalizeKey("SlaveOK"), ___conn.SlaveOK.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("SSLClientCert"))) {
        properties.Set(StringUtil.NormalizeKey("SSLClientCert"), ___conn.SSLClientCert.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("SSLClientCertPassword"))) {
        properties.Set(StringUtil.NormalizeKey("SSLClientCertPassword"), ___conn.SSLClientCertPassword.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("SSLClientCertSubject"))) {
        properties.Set(StringUtil.NormalizeKey("SSLClientCertSubject"), ___conn.SSLClientCertSubject.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("SSLClientCertType"))) {
        properties.Set(StringUtil.NormalizeKey("SSLClientCertType"), ___conn.SSLClientCertType.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("SSLServerCert"))) {
        properties.Set(StringUtil.NormalizeKey("SSLServerCert"), ___conn.SSLServerCert.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("SupportEnhancedSQL"))) {
        properties.Set(StringUtil.NormalizeKey("SupportEnhancedSQL"), ___conn.SupportEnhancedSQL.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("Tables"))) {
        properties.Set(StringUtil.NormalizeKey("Tables"), ___conn.Tables.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("Timeout"))) {
        properties.Set(StringUtil.NormalizeKey("Timeout"), ___conn.Timeout.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("TypeDetectionScheme"))) {
        properties.Set(StringUtil.NormalizeKey("TypeDetectionScheme"), ___conn.TypeDetectionScheme.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("UseConnectionPooling"))) {
        properties.Set(StringUtil.NormalizeKey("UseConnectionPooling"), ___conn.UseConnectionPooling.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("UseFindAPI"))) {
        properties.Set(StringUtil.NormalizeKey("UseFindAPI"), ___conn.UseFindAPI.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("User"))) {
        properties.Set(StringUtil.NormalizeKey("User"), ___conn.User.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("UseSSL"))) {
        properties.Set(StringUtil.NormalizeKey("UseSSL"), ___conn.UseSSL.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("Verbosity"))) {
        properties.Set(StringUtil.NormalizeKey("Verbosity"), ___conn.Verbosity.ToString());
      }
      
      if (!properties.ContainsKey(StringUtil.NormalizeKey("Views"))) {
        properties.Set(StringUtil.NormalizeKey("Views"), ___conn.Views.ToString());
      }

      // Properties without a typed builder member are copied last and without the ContainsKey
      // check, so they overwrite any earlier value under the same normalized key.
      foreach (KeyValuePair<string, string> pair in ___conn.UndocumentedProperties) {
        properties.Set(StringUtil.NormalizeKey(pair.Key), pair.Value);
      }
    }
  }

  /// <summary>
  /// License provider attached to MongoDBConnection through LicenseProviderAttribute, so
  /// LicenseManager.Validate in the constructor ends up calling GetLicense.
  /// </summary>
  internal sealed class MongoDBConnectionExtraValues : System.ComponentModel.LicenseProvider
  {
    /// <summary>
    /// Returns null only when the context is null. At run time a saved key produces a license from
    /// that key; otherwise a fresh license message is saved into the context when one can be
    /// fetched, and a license built from null is returned.
    /// </summary>
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      int daysLeft = 0;
      MongoDbProvider.EmbeddedLicense _license = null;
      if (null == context)
        return null;

      if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
      {
        // Looks up a key saved in the license context for this type; null means none was saved.
        string runtimeLicense = context.GetSavedLicenseKey(type, null);
        if (runtimeLicense != null) {
          // The key is encoded with the default system encoding and a trailing NUL character is
          // appended before the bytes go to EmbeddedLicense.
          _license = new MongoDbProvider.EmbeddedLicense(System.Text.Encoding.Default.GetBytes(runtimeLicense + '\0'));
          // The cast assumes the instance being validated is a MongoDBConnection and throws
          // InvalidCastException for any other type. Copying the key into RuntimeLicense lets the
          // connection reuse it without another lookup.
          MongoDBConnection _conn = (MongoDBConnection)instance;
          _conn.RuntimeLicense = runtimeLicense;
        }
        if (_license != null)
          return _license;
      }

      if (_license == null) {
        string lic = null;
        try {
          // Failure to produce a license message is swallowed, so lic stays null and nothing is
          // saved into the context.
          lic = MongoDbProvider.LicenseChecker.GetLicenseMessage(1, type, ref daysLeft);
        } catch (Exception) {}

        if (lic != null)
          context.SetSavedLicenseKey(type, lic);
      }

      // Reached at design time, or at run time when no key was saved; it returns a license object
      // rather than null, so Validate receives a license on these paths too.
      return new MongoDbProvider.EmbeddedLicense(null);

    }

  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutMongoDBConnectionTypeEditor : MongoDbProvider.AboutLinkEditor
  {
    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
      // Forwards to the base OpenAboutLink with 0 as its first argument and returns whatever it
      // returns as the property's new value.
      return OpenAboutLink(0, context, provider, value);
    }
  
  }


}
