#region Imports

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Transactions;
using RedshiftProvider;

#endregion

namespace System.Data.CData.Redshift {
  /// <summary>
  /// Represents a connection to a Redshift data source.
  /// </summary>
  [Designer("System.Data.CData.Redshift.RedshiftConnectionDesigner, System.Data.CData.Redshift.Designer, Version=19.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  [ToolboxItem("System.Data.CData.Redshift.RedshiftConnectionToolboxItem, System.Data.CData.Redshift.Designer, Version=19.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  [LicenseProvider(typeof(RedshiftConnectionExtraValues))]
  public class RedshiftConnection : ConnectionBase, IDbConnection, IDisposable, ICloneable {
    private string rtk;
    private System.ComponentModel.License license;
    private static readonly object licenseManagerLock;

    static RedshiftConnection() {
      licenseManagerLock = new object();
      RuntimeInitializer.Configure("en");
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="RedshiftConnection"/> class.
    /// </summary>
    public RedshiftConnection()
      : this(string.Empty) {
    }

    ~RedshiftConnection() {

    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RedshiftConnection"/> class from a <see cref="RedshiftConnectionStringBuilder"/> instance.
    /// </summary>
    /// <remarks>The returned RedshiftConnection is not connected to a database.  Open() must be called after the RedshiftConnection is returned.</remarks>
    /// <param name="settings">The settings used to initialize the properties.</param>
    public RedshiftConnection(RedshiftConnectionStringBuilder settings)
      : this(settings.ConnectionString, null) {
    }
    public RedshiftConnection(RedshiftConnectionStringBuilder settings, string rtk)
      : this(settings.ConnectionString, rtk) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RedshiftConnection"/> class from a connection string.
    /// </summary>
    /// <remarks>The returned RedshiftConnection is not connected to a database.  Open() must be called after the RedshiftConnection is returned.</remarks>
    /// <param name="connectionString">The connection string used to initialize the properties.</param>
    public RedshiftConnection(string connectionString)
      : this(connectionString, null) {
    }
    internal RedshiftConnectionStringBuilder connString = null;
    private bool rtk_pass = false;
    private int daysLeft = -1;

    /// <summary>
    /// Initializes a new instance of the <see cref="RedshiftConnection"/> class from a connection string.
    /// </summary>
    /// <remarks>The returned RedshiftConnection is not connected to a database.  Open() must be called after the RedshiftConnection is returned.</remarks>
    /// <param name="connectionString">The connection string used to initialize the properties.</param>
    public RedshiftConnection(string connectionString, string rtk) {
      connectionStringValue = connectionString;
      try {
        if (!StringHelper.IsNullOrEmpty(connectionString) && connectionString.IndexOf("OEMKey", StringComparison.CurrentCultureIgnoreCase) > -1) {
          KeyScanner ct = new KeyScanner(connectionString);
          KeyEntry token;
          while ((token = ct.GetNextElement()) != null) {
            if (!StringHelper.AreEqual("OEMKey", token.Name)) continue;
            string oemKey = token.Value;
            if (oemKey == null) break;
            if (LicenseKeyValidator.IsActivatedOemKey(oemKey)) {
              rtk_pass = true;
              return;
            }
            break;
          }
        }
      } catch (Exception ex) {
        // If we can't get a valid runtime key here, try to do it later.
      }
      if (rtk != null) {
        this.rtk = rtk;
        LicenseKeyValidator.ValidateRuntimeKey(15, typeof(RedshiftConnection), rtk, ref daysLeft);
        rtk_pass = true;
      } else if (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        lock (typeof(LicenseManager)) {
          LicenseContext originalContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new ProviderLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(RedshiftConnection), this);
          } catch (Exception) {
            // Do nothing here - an exception is thrown during evaluation-mode build-time also Do not remove.
          } finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = originalContext;
          }
        }
      } else {
        license = LicenseManager.Validate(typeof(RedshiftConnection), this);
      }
    }

    /// <summary>
    /// An event for logging the execution of commands.
    /// </summary>
    public event ConnectionBase.LogEventHandler Log {
      add {
        onLog += value;
      }
      remove {
        onLog -= value;
        if (onLog == null && dataConnection != null) {
          dataConnection.SetEventListener(null);
        }
      }
    }

    /// <summary>
    /// An event raised during custom schema endpoint synchronization and used to customize
    /// the mapping between native metadata and behavior and schema metadata.
    /// </summary>
    public event SyncTransformEventHandler SyncTransformSchema {
      add {
        SyncTransformSchemaInternal = (SyncTransformEventHandler)Delegate.Combine(SyncTransformSchemaInternal, value);
      }
      remove {
        SyncTransformSchemaInternal = (SyncTransformEventHandler)Delegate.Remove(SyncTransformSchemaInternal, value);
      }
    }

    /// <summary>
    /// An event raised during custom schema endpoint synchronization and used to provide an
    /// IODataReaderFactory instance that can be used to transform the schema for reading.
    /// Used within custom provider implementations of IOTransformProvider.
    /// </summary>
    public event SyncTransformEventHandler SyncTransformRow {
      add {
        SyncTransformRowInternal = (SyncTransformEventHandler)Delegate.Combine(SyncTransformRowInternal, value);
      }
      remove {
        SyncTransformRowInternal = (SyncTransformEventHandler)Delegate.Remove(SyncTransformRowInternal, value);
      }
    }

    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutRedshiftConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("CData ADO.NET Provider for Amazon Redshift 2019 - www.cdata.example")]
    public string About { get { return "CData ADO.NET Provider for Amazon Redshift 2019 [Build 7209]"; } set { return; /*do nothing*/ } }
    [Category("Redshift"), Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    public string RuntimeLicense {
      get {
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }

        try {
          int state = 0;
          rtk = LicenseKeyValidator.GetLicenseKey(15, typeof(RedshiftConnection), ref state);
        }
        catch (Exception ex) {
        }
        return rtk == null ? "" : rtk;
      }
      set {
        if (value != null && value.Length > 0) {
          rtk = value;
        }
        if (value == "-") {
          rtk = null;
        }
      }
    }
    public bool CheckRuntimeLicense {
      get {
        int rtkValid = LicenseKeyValidator.CheckRuntimeKey(15, rtk);
        return rtkValid == 0 ? true : false;
      }
    }

    internal override System.Data.Common.DbConnectionStringBuilder ConnString {
      get {
        if (connString == null) {
          ConnectionSettings cs = PoolManager.GetCache().Lookup(this.connectionStringValue);
          if (cs != null && cs.Settings != null) {
            connString = (RedshiftConnectionStringBuilder)cs.Settings;
            return connString;
          } else {
            connString = new RedshiftConnectionStringBuilder(this.connectionStringValue);
            return connString;
          }
        } else {
          return connString;
        }

      }
    }
    /// <summary>
    /// Retrieves the connection string associated with this Connection.
    /// </summary>
    public override string ConnectionString {
      get {
        RedshiftConnectionStringBuilder connectionStringBuilder = (RedshiftConnectionStringBuilder)this.ConnString;
        return connectionStringBuilder.ConnectionString;
      }
      set {
        CheckState();
        this.connectionStringValue = value;
      }
    }
    internal override RedshiftProvider.DataConnection DataConnection {
      get {
        if (dataConnection == null)
          Initialize();
        return dataConnection;
      }
    }
    /// <summary>
    /// Retrieves the time to wait while trying to establish a connection 
    /// before terminating the attempt and generating an error.
    /// </summary>
    public override int ConnectionTimeout {
      get { return this.DataConnection.GetTimeout(); }
    }
    /// <summary>
    /// Retrieves the name of the current catalog for an open connection.
    /// </summary>
    public override string Database {
      get {
        string result = DataConnection.GetCatalogName();
        return ((StringHelper.IsNullOrEmpty(result)) ? null : result);
      }
    }
    /// <summary>
    /// Retrieves the name of the data source.
    /// </summary>
    public override string DataSource {
      get {
        return ProviderConfig.ProductName;
      }
    }

    protected override DbProviderFactory DbProviderFactory {
      get { return ProviderFactory; }
    }

    /// <summary>
    /// Retrieves the connection's factory, used to retrieve metadata classes.
    /// </summary>
    public RedshiftProviderFactory ProviderFactory {
      get { return RedshiftProviderFactory.Instance; }
    }

    /// <summary>
    /// Retrieves a string containing the version of the provider that the component is connected to.
    /// </summary>
    public override string ServerVersion {
      get { return "19.0.7209.0"; }
    }
    /// <summary>
    /// Retrieves a string containing the current state of the connection.
    /// </summary>
    public override ConnectionState State {
      get { return (dataConnection == null || !dataConnection.IsOpen()) ? ConnectionState.Closed : ConnectionState.Open; }
    }

    #region IDBConnection Members

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
      return BeginTransaction(isolationLevel);
    }

    /// <summary>
    /// Register a function for use with the provider.
    /// 
    /// </summary>
    /// <param name="function">The function to register.</param>
    public static void RegisterFunction(global::EvdeFen.Sql.IFunction function) {
      FunctionRegistry.Register(function);
    }

    /// <summary>
    /// Begins a database transaction and returns a RedshiftTransaction object representing it.
    /// </summary>
    public RedshiftTransaction BeginTransaction(IsolationLevel isolationLevel) {

      if (ConfigSource.Default.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.SupportTransaction, false)) {
        try {
          if (State != ConnectionState.Open) {
            Open();
          }
          dataConnection.SetIsolationLevel((int)isolationLevel);
          dataConnection.BeginTransaction();
        } catch (Exception ex) {
          throw ExceptionTranslator.GetException(ex);
        }
        return new RedshiftTransaction(this, isolationLevel);
      } else {
        return new RedshiftTransaction(this);
      }
    }

    public override void EnlistTransaction(Transaction transaction) {
    }

    public override void ChangeDatabase(string databaseName) {
    }


    /// <summary>
    /// Closes the connection to the database.
    /// </summary>
    /// <remarks>The connection can be reopened using the Open method.</remarks>
    public override void Close() {
      try {
        ConnectionState prevState = State;
        base.Close();
        if (prevState != State) {
          OnStateChange(new StateChangeEventArgs(prevState, State));
        }
      } catch (Exception exc) {
        throw ExceptionTranslator.GetException(exc);
      }
    }

    /// <summary>
    /// Retrieves an empty RedshiftCommand instance associated with this connection.
    /// </summary>
    protected override DbCommand CreateDbCommand() {
      DbCommand command = new RedshiftCommand(String.Empty, this);
      return command;
    }

    /// <summary>
    /// Retrieves an empty RedshiftCommand instance associated with this connection.
    /// </summary>
    public RedshiftCommand CreateCommand() {
      RedshiftCommand command = new RedshiftCommand(String.Empty, this);
      return command;
    }

    /// <summary>
    /// Opens a connection to the database.
    /// </summary>
    public override void Open() {
      if (State == ConnectionState.Open) {
        return;
      }

      try {
        ConnectionSettings cs = PoolManager.GetCache().Lookup(connectionStringValue);
        if (cs == null) {
          InitializeProperties();
        }
        ConnectionState prevState = State;
        base.Open();
        if (prevState != State) {
          OnStateChange(new StateChangeEventArgs(prevState, State));
        }
      } catch (ArgumentException) {
        throw;
      } catch (DbException) {
        throw;
      } catch (Exception ex) {
        throw ExceptionTranslator.GetException(ex);
      }
    }

    internal override void Initialize() {
      InitializeProperties();
      dataConnection = new ConnectionSession(ProviderConfig.FrameworkDescription);
      dataConnection.SetConnectionSettings(contextSettings);
    }

    internal void CheckTrialLicense() {
      if (!rtk_pass) {
        if (String.IsNullOrEmpty(rtk) == true && !String.IsNullOrEmpty(connString.RTK)) {
          rtk = connString.RTK;
        }
        if (LicenseGuard.VerifyCallerAssembly()) {
          // This is a trial version
          LicenseGuard.ValidateKeyString(15, typeof(RedshiftConnection), rtk, ref daysLeft);
          if (daysLeft > 0 && daysLeft <= 30) {
            this.dataConnection.MaxRetries = 50;
          } else
            this.dataConnection.MaxRetries = dataConnection.GetConnectionInt("TrialVersionRowsLimit", this.dataConnection.MaxRetries);
        } else {
          string oemKey = dataConnection.GetConnectionProperty("OEMKey");
          if (!String.IsNullOrEmpty(oemKey)) {
            if (LicenseKeyValidator.IsActivatedOemKey(oemKey)) {
            } else {
              LicenseKeyValidator.ValidateRuntimeKey(15, typeof(RedshiftConnection), rtk, ref daysLeft);
            }
          } else {
            LicenseKeyValidator.ValidateRuntimeKey(15, typeof(RedshiftConnection), rtk, ref daysLeft);
          }
        }
        rtk_pass = true;
      }
    }
    public System.Collections.Hashtable GetLastResult() {
      return LastResult();
    }
    /// <summary>
    /// Attempts to open a connection with the current settings.
    /// </summary>
    public void TestConnection() {
      DoTestConnection();
    }


    /// <summary>
    /// Sets custom connection properties.
    /// 
    /// </summary>
    /// <param name="name">Property name</param>
    /// <param name="value">Property value</param>
    public void SetConnectionProperty(string name, object value) {
      contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix(name), value);
    }
    public override DataTable GetSchema() {
      return GetSchema(SchemaCollections.MetaDataCollections);
    }

    public override DataTable GetSchema(String collection) {
      return GetSchema(collection, null);
    }

    public override DataTable GetSchema(String collection, string[] restrictions) {
      try {
        return GetSchemaInternal(collection, restrictions);
      } catch (DbException) {
        throw;
      } catch (Exception e) {
        throw ExceptionTranslator.GetException(e);
      }
    }

    public string Config(string config) {
      ArchiveProperty options = new ArchiveProperty(config);
      return ConfigurationHandler(options);
    }

    public static void ClearPool(RedshiftConnection connection) {
      if (connection != null) {
        PoolManager.GetCache().ClearPool(connection.connectionStringValue);
      }
    }

    public static void ClearAllPools() {
      PoolManager.GetCache().ClearAll();
    }
    public object Clone() {
      return new RedshiftConnection(this.ConnectionString, this.rtk);
    }

    public void SetSchemaDefinition(ISchemaDefinition schemaDefinition) {
      if (schemaDefinition == null) {
        dataConnection.SetQueryCache(null);
      } else {
        dataConnection.SetQueryCache(new SchemaDefinitionAdapter(schemaDefinition));
      }

    }
    #endregion

    private void InitializeProperties() {
      RedshiftConnectionStringBuilder settings = (RedshiftConnectionStringBuilder)this.ConnString;
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("AllowPreparedStatement")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("AllowPreparedStatement"), settings.AllowPreparedStatement);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("ConnectionLifeTime")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("ConnectionLifeTime"), settings.ConnectionLifeTime);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("Database")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("Database"), settings.Database);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("FirewallPassword")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("FirewallPassword"), settings.FirewallPassword);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("FirewallPort")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("FirewallPort"), settings.FirewallPort);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("FirewallServer")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("FirewallServer"), settings.FirewallServer);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("FirewallType")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("FirewallType"), settings.FirewallType);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("FirewallUser")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("FirewallUser"), settings.FirewallUser);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("IdPPassword")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("IdPPassword"), settings.IdPPassword);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("IdPType")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("IdPType"), settings.IdPType);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("IdPUrl")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("IdPUrl"), settings.IdPUrl);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("IdPUser")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("IdPUser"), settings.IdPUser);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("IgnoredSchemas")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("IgnoredSchemas"), settings.IgnoredSchemas);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("Location")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("Location"), settings.Location);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("Logfile")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("Logfile"), settings.Logfile);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("MaxLogFileCount")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("MaxLogFileCount"), settings.MaxLogFileCount);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("MaxLogFileSize")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("MaxLogFileSize"), settings.MaxLogFileSize);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("MaxRows")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("MaxRows"), settings.MaxRows);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("Other")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("Other"), settings.Other);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("Password")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("Password"), settings.Password);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("PoolIdleTimeout")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("PoolIdleTimeout"), settings.PoolIdleTimeout);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("PoolMaxSize")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("PoolMaxSize"), settings.PoolMaxSize);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("PoolMinSize")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("PoolMinSize"), settings.PoolMinSize);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("PoolWaitTime")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("PoolWaitTime"), settings.PoolWaitTime);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("Port")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("Port"), settings.Port);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("QueryPassthrough")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("QueryPassthrough"), settings.QueryPassthrough);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("Readonly")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("Readonly"), settings.Readonly);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("RTK")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("RTK"), settings.RTK);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("Server")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("Server"), settings.Server);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("SSLClientCert")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("SSLClientCert"), settings.SSLClientCert);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("SSLClientCertPassword")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("SSLClientCertPassword"), settings.SSLClientCertPassword);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("SSLClientCertSubject")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("SSLClientCertSubject"), settings.SSLClientCertSubject);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("SSLClientCertType")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("SSLClientCertType"), settings.SSLClientCertType);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("SSLServerCert")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("SSLServerCert"), settings.SSLServerCert);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("Tables")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("Tables"), settings.Tables);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("Timeout")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("Timeout"), settings.Timeout);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("TimeZone")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("TimeZone"), settings.TimeZone);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("UseConnectionPooling")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("UseConnectionPooling"), settings.UseConnectionPooling);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("User")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("User"), settings.User);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("UseSSL")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("UseSSL"), settings.UseSSL);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("Verbosity")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("Verbosity"), settings.Verbosity);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("Views")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("Views"), settings.Views);
      if (!contextSettings.ContainsKey(StringHelper.AddDefaultPrefix("Visibility")))
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix("Visibility"), settings.Visibility);
      foreach (KeyValuePair<string, string> entry in settings.UndocumentedProperties) {
        contextSettings.SetConnectionProperty(StringHelper.AddDefaultPrefix(entry.Key), entry.Value);
      }

    }
  }

  /// <summary>
  /// A license provider for running within the design environment that can detect if the project is licensed.
  /// </summary>
  internal sealed class RedshiftConnectionExtraValues : LicenseProvider {
    /// <summary>
    /// Get a license for the instance if the instance should be licensed.
    /// </summary>
    /// <param name="context">A <see cref="T:System.ComponentModel.LicenseContext"/> that specifies where you can use the licensed object. </param>
    /// <param name="type">A <see cref="T:System.Type"/> representing the object requesting the license. </param>
    /// <param name="instance">The instance requesting the license. This may be null.</param>
    /// <param name="allowExceptions">true if a <see cref="T:System.ComponentModel.LicenseException"/> should be thrown when the component cannot be granted a license; otherwise, false.</param>
    /// <returns>
    /// A valid <see cref="T:System.ComponentModel.License"/>. If the component is in design mode, the return value can be null.
    /// </returns>
    public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int licenseType = default(int);
      ByteLicense licenseObject = null;
      if (null == context) {
        return null;
      }
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string savedKey = context.GetSavedLicenseKey(type, null);
        if (savedKey != null) {
          licenseObject = new ByteLicense(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
          RedshiftConnection connection = (RedshiftConnection)instance;
          connection.RuntimeLicense = savedKey;
        }
        if (licenseObject != null) {
          return licenseObject;
        }
      }
      if (licenseObject == null) {
        string key = null;
        try {
          if (LicenseGuard.VerifyCallerAssembly()) {
            key = LicenseGuard.GetLicenseString(1, type, ref licenseType);
          } else {
            key = LicenseKeyValidator.GetLicenseKey(1, type, ref licenseType);
          }
        } catch (Exception exception) {
          // Do nothing here - an exception is thrown during developer-mode initialization - Do not remove.
        }
        if (key != null) {
          context.SetSavedLicenseKey(type, key);
        }
      }
      return new ByteLicense(null);
    }
  }

  /// <summary>
  /// A UI Type Editor for launching the About box.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutRedshiftConnectionTypeEditor : ValueEditorBase {

    /// <summary>
    /// Edits the specified object's value using the editor style indicated by the <see cref="M:System.Drawing.Design.UITypeEditor.GetEditStyle"/> method.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      return BaseEditValue(0, context, provider, value);
    }
  }
}

namespace RedshiftProvider {
  internal class SchemaDefinitionAdapter : ISchemaProvider {
    private System.Data.CData.Redshift.ISchemaDefinition _definition;

    public SchemaDefinitionAdapter(System.Data.CData.Redshift.ISchemaDefinition definition) {
      _definition = definition; 
    }

    public ItemList<string> ListSchemas() {
      if (_definition == null) {
        return new ItemList<string>();
      }
      return (ItemList<string>)_definition.ListSchemas();
    }

    public string GetSchema(string tableName) {
      if (_definition == null) {
        return null;
      }
      return _definition.GetSchema(tableName);
    }
  }
}
