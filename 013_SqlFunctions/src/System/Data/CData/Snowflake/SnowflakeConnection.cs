/*
 * Wraps a pooled inner connection in the ADO.NET connection surface and runs licence checks when a
 * connection is constructed and when ApplyLicenseRestrictions is called. The constructor stores
 * the connection string as PoolKey, and ConnString later turns that key into a cached string
 * builder, taken from an existing pool or parsed fresh. Open or the first read of DataConnection
 * copies the builder's values into ConnectionOptions through InitializeProperties, and Initialize
 * hands those options to a new PooledConnection held in InnerConnection. Most members then call
 * through InnerConnection, and state changes from Open and Close are reported with StateChange
 * events.
 */
namespace System.Data.CData.Snowflake {
	/// <summary>
	/// Represents a connection to a data source.
	/// </summary>
	[System.ComponentModel.Designer("System.Data.CData.Snowflake.SnowflakeConnectionDesigner, System.Data.CData.Snowflake.Designer, Version=19.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
	[System.ComponentModel.ToolboxItem("System.Data.CData.Snowflake.SnowflakeConnectionToolboxItem, System.Data.CData.Snowflake.Designer, Version=19.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
	[System.ComponentModel.LicenseProvider(typeof(SnowflakeConnectionExtraValues))]
	public class SnowflakeConnection : SqlFunctions.AdoConnection, IDbConnection, IDisposable, ICloneable {
	  /// <summary>
	  /// Cached runtime licence key, set from the constructor, the RuntimeLicense setter or the
	  /// connection string's RTK value; the RuntimeLicense getter can also fill it lazily.
	  /// </summary>
	  private string rtk;
	  /// <summary>
	  /// Holds the licence returned by LicenseManager.Validate, which is assigned only outside
	  /// runtime usage mode.
	  /// </summary>
	  private System.ComponentModel.License license;
	  /// <summary>
	  /// Shared object passed to LicenseManager.LockContext and UnlockContext so that the embedded
	  /// licence context can be swapped in and restored as a pair.
	  /// </summary>
	  private static readonly object licenseManagerLock;



		/// <summary>
		/// One or more semi-colon seperated keywords which provide information about the component. .
		/// </summary>
		[System.ComponentModel.ParenthesizePropertyName(true)]
		[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		[System.ComponentModel.Editor(typeof(AboutSnowflakeConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.DefaultValue("CData ADO.NET Provider for Snowflake 2019 - www.cdata.example")]
		public string About {
			// The getter returns a fixed string and the setter ignores its value, so the property
			// reads the same whatever is assigned.
			get { return "CData ADO.NET Provider for Snowflake 2019 [Build 7207]"; }
			set {
			}
		}



		/// <summary>
		/// Runs once per type before first use: it creates the licence lock object and sets the
		/// localizer culture to "en".
		/// </summary>
		static SnowflakeConnection() {
			licenseManagerLock = new object();
			SqlFunctions.Localizer.SetCulture("en");
		}

    /// <summary>
    /// An empty string gives an empty PoolKey and skips the OEMKey scan, because that scan needs a
    /// non-empty string.
    /// </summary>
    public SnowflakeConnection() : this("") { 
    }
		~SnowflakeConnection() {
		}
		/// <summary>
		/// Both builder overloads pass only the builder's ConnectionString text, so the builder
		/// object itself is not kept.
		/// </summary>
		public SnowflakeConnection(SnowflakeConnectionStringBuilder settings) : this(settings.ConnectionString, null){
		}
		public SnowflakeConnection(SnowflakeConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) {
		}
    public SnowflakeConnection(string connectionString) : this(connectionString, null) {
    }
    /// <summary>
    /// Lazily filled by ConnString and then reused; ApplyLicenseRestrictions reads this field
    /// directly, so ConnString must have been read first.
    /// </summary>
    internal SnowflakeConnectionStringBuilder connString = null;



    /// <summary>
    /// Becomes true once a licence path succeeds; ApplyLicenseRestrictions does its work only while
    /// it is still false.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// Starts at -1 and is updated by reference by the trial and runtime key validation calls.
    /// </summary>
    private int daysLeft = -1;
    public SnowflakeConnection(string connectionString, string rtk) {
		  // The raw connection string doubles as the key used to look up a connection pool.
		  this.PoolKey = connectionString;
		  // A quick case-insensitive substring test runs first, and the full parse happens only
		  // when "OEMKey" appears somewhere in the string.
		  if (!SqlFunctions.Utilities.IsNullOrEmpty(connectionString) && connectionString.IndexOf("OEMKey", StringComparison.CurrentCultureIgnoreCase) > -1)
		    try {
          // Walks name/value pairs in order; Primary is compared with the option name and Tertiary
          // is read as its value.
          SqlFunctions.ConnectionStringParser parser = new SqlFunctions.ConnectionStringParser(connectionString);
          for (SqlFunctions.ColumnNames pair = parser.ParseNext(); pair != null; pair = parser.ParseNext())
            if (SqlFunctions.Utilities.EqualsIgnoreCase("OEMKey", pair.Primary)) {
              // Only the first pair named OEMKey is examined, because both outcomes below leave
              // the loop.
              string key = pair.Tertiary;
              // A valid key sets rtk_pass and returns from the constructor, skipping the runtime
              // key and LicenseManager checks below.
              if (key != null && SqlFunctions.LegacyLicenseSource.IsValidOemKey(key)) {
                rtk_pass = true;
                return;
              }
              // A missing or invalid OEM key leaves the loop, and the parse errors caught below
              // are also ignored, so construction falls through to the runtime key checks.
              break;
            }
        } catch (Exception) {
        }
		  // A runtime key passed by the caller takes priority over LicenseManager validation.
		  if (rtk != null) {
        this.rtk = rtk;
        // If validation throws, the constructor throws and rtk_pass stays false; otherwise
        // rtk_pass is set on the next line.
        SqlFunctions.LegacyLicenseSource.ValidateRuntimeKey(15, typeof(SnowflakeConnection), rtk, ref daysLeft);
        rtk_pass = true;
      } else {
		    // In runtime usage mode the check runs under a temporary embedded licence context, and
		    // in any other mode LicenseManager.Validate is called directly on the current context.
		    if (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
		    lock (typeof(System.ComponentModel.LicenseManager)) {
          // The current context is saved first so that the finally block can always put it back.
          System.ComponentModel.LicenseContext licenseContext = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // The context is replaced before LockContext is called, because once locked,
            // CurrentContext cannot be changed until UnlockContext runs with the same object.
            System.ComponentModel.LicenseManager.CurrentContext = new SqlFunctions.EmbeddedLicenseContext();
            System.ComponentModel.LicenseManager.LockContext(SnowflakeConnection.licenseManagerLock);
            // Any exception from this validation is caught and ignored, and the returned licence
            // is not stored in this branch.
            System.ComponentModel.LicenseManager.Validate(typeof(SnowflakeConnection), this);
          } catch (Exception) {} finally {
            // Unlock happens before the saved context is restored, since the restore would fail
            // while the context is still locked.
            System.ComponentModel.LicenseManager.UnlockContext(SnowflakeConnection.licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = licenseContext;
          }
        }
        else
          license = System.ComponentModel.LicenseManager.Validate(typeof(SnowflakeConnection), this);
      }
    }

    /// <summary>
    /// Event raised to log information.
    /// </summary>
    public new event SqlFunctions.AdoConnection.InfoMessageHandler2 Log {
      // Handlers are stored in the base class's InfoMessageHandler delegate.
      add { InfoMessageHandler += value; }
      remove {
        InfoMessageHandler -= value;
        // When the last handler is removed, the inner connection's trace sink is cleared; if no
        // inner connection exists yet, removal only updates the delegate.
        if (InfoMessageHandler == null && InnerConnection != null)
          InnerConnection.SetTraceSink(null);
      }
    }

    /// <summary>
    /// Event raised when the schema has been retrieved.
    /// </summary>
    public event SyncTransformEventHandler SyncTransformSchema {
      // Maps the public event onto the base class's TransformStartHandler delegate with
      // Delegate.Combine and Delegate.Remove.
      add { TransformStartHandler = (SyncTransformEventHandler)Delegate.Combine(TransformStartHandler, value); }
      remove { TransformStartHandler = (SyncTransformEventHandler)Delegate.Remove(TransformStartHandler, value); }
    }

	  /// <summary>
	  /// Event raised when a row has been retrieved.
	  /// </summary>
	  public event SyncTransformEventHandler SyncTransformRow {
	    // Maps row events onto TransformCompleteHandler in the same way.
	    add { TransformCompleteHandler = (SyncTransformEventHandler)Delegate.Combine(TransformCompleteHandler, value); }
	    remove { TransformCompleteHandler = (SyncTransformEventHandler)Delegate.Remove(TransformCompleteHandler, value); }
	  }

	  /// <summary>
	  /// Runtime license key (derived automatically from the development license).
	  /// </summary>
		[System.ComponentModel.Category("Snowflake")]
		[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
			  // A non-empty cached key is returned without asking the licence source again.
			  if (rtk != null && rtk.Length > 0)
			    return rtk;
			  
			  try {
			    int errloc = 0;
			    // Exceptions are ignored, so on failure rtk keeps whatever value it had, which may
			    // be null or empty.
			    rtk = SqlFunctions.LegacyLicenseSource.GetRuntimeKey(15, typeof(SnowflakeConnection), ref errloc);
			  } catch (Exception) {
			  }
			  // Null is returned as "" so callers never see null from this getter.
			  return rtk == null ? "" : rtk;
			}
			set {
			  // Null or empty values are ignored, so they leave an existing key in place.
			  if (value != null && value.Length > 0)
			    this.rtk = value;
			  // "-" is first stored by the line above and then cleared here, so assigning "-"
			  // resets the key to null.
			  if (value == "-")
				  rtk = null;
			}
		}

		/// <summary>
		/// Check compatibility with the current runtime key.
		/// </summary>
		public bool CheckRuntimeLicense {
			get {
			  // Only a return value of 0 counts as compatible; any other value gives false.
			  int retval = SqlFunctions.LegacyLicenseSource.CheckRuntimeKey(15, rtk);
        if (retval == 0)
          return true;
        return false;
      }
    }

    internal override System.Data.Common.DbConnectionStringBuilder ConnString {
      get {
        // The builder is resolved once and cached, with a pool's existing builder for this PoolKey
        // preferred over parsing the key again.
        if (connString == null) {
          SqlFunctions.ConnectionPool pool = SqlFunctions.ConnectionPoolManager.GetInstance().FindPool(this.PoolKey);
          // The pool's builder object is cast and reused directly rather than parsed from the
          // string.
          if (pool != null && pool.connectionStringBuilder != null) {
            connString = (SnowflakeConnectionStringBuilder)pool.connectionStringBuilder;
            return connString;
          } else {
            // With no pool, or a pool that has no builder, the PoolKey text is parsed into a new
            // builder.
            connString = new SnowflakeConnectionStringBuilder(this.PoolKey);
            return connString;
          }
        } else
          return connString;
      }
    }

    /// <summary>
    /// Gets or sets the string used to connect to the data source.
    /// </summary>
    /// <remarks>The syntax of the connection string is:
    /// <br>"[{Option}={Value}[;...]]"
    /// </remarks>
    public override string ConnectionString {
      get {
        // Returns the builder's rendering of the string, which can differ from the exact text that
        // was supplied.
        SnowflakeConnectionStringBuilder connstr = (SnowflakeConnectionStringBuilder)ConnString;
        return connstr.ConnectionString;
      }
      set {
        // The string cannot be changed while the connection is open.
        this.ThrowIfOpened();
        // Only PoolKey is updated here; the cached connString field is left as it is.
        this.PoolKey = value;
      }
    }

    internal override SqlFunctions.ConnectionBase DataConnection {
      get {
        // Creates the inner connection the first time it is needed, so property reads can work
        // before Open is called.
        if (InnerConnection == null) {
          this.Initialize();
        }
        return InnerConnection;
      }
    }

    /// <summary>
    /// Gets the time to wait while trying to establish a connection before terminating the attempt.
    /// </summary>
    public override int ConnectionTimeout {
      get {
        // Reading this property may create the inner connection through DataConnection.
        return DataConnection.GetTimeout();
      }
    }

    /// <summary>
    /// Gets the currently effective catalog/db.
    /// </summary>
    public override string Database {
      get {
        string db = DataConnection.GetCatalogName();
        // An empty catalog name is reported as null rather than "".
        if (SqlFunctions.Utilities.IsNullOrEmpty(db))
          return null;
        return db;
      }
    }
    /// <summary>
    /// Gets the server name or file name of the data source.
    /// </summary>
    public override string DataSource {
      // Returns the provider's product name rather than a server or file name.
      get { return SqlFunctions.ProviderMetadata.ProductName; }
    }

	  protected override System.Data.Common.DbProviderFactory DbProviderFactory {
	    get { return this.ProviderFactory; }
	  }

    /// <summary>
    /// Provides a representation of a SnowflakeProviderFactory class.
    /// </summary>
    public SnowflakeProviderFactory ProviderFactory {
      get { return SnowflakeProviderFactory.Instance; }
    }

    /// <summary>
    /// Gets the version of the CData Snowflake .NET Connector.
    /// </summary>
    public override string ServerVersion {
      get {
        // A fixed string is returned and the server is not queried.
        return "19.0.7207.0";
      }
    }

    /// <summary>
    /// Gets the current state of the connection.
    /// </summary>
    public override ConnectionState State {
      get {
        // Reports Open only when an inner connection exists and says it is connected, so a
        // never-initialized connection reads as Closed.
        return (InnerConnection != null && InnerConnection.IsConnected()) ? ConnectionState.Open : ConnectionState.Closed;
      }
    }

	  protected override System.Data.Common.DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
	    // Sends the base class's transaction request to the typed BeginTransaction below.
	    return this.BeginTransaction(isolationLevel);
	  }
    /// <summary>
    /// Register a function.
    /// </summary>
    public static void RegisterFunction(global::EvdeFen.Sql.IFunction function) {
      SqlFunctions.SqlFunctionResolver.AddFunction(function);
    }


		public SnowflakeTransaction BeginTransaction(IsolationLevel isolationLevel) {
			// When transaction support is not enabled in configuration (the default is false), a
			// transaction object is returned without opening the connection or starting anything.
			if (!(bool) SqlFunctions.ProviderConfiguration.ConfigReader.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.SupportTransaction, false))
				return new SnowflakeTransaction(this);
		  
			try {
        // Opens the connection on demand so that a transaction can start on a closed connection.
        if(State != ConnectionState.Open)
          Open();
        // The IsolationLevel enum is passed as its integer value and set before the transaction
        // starts.
        this.InnerConnection.SetIsolation((int)isolationLevel);
        this.InnerConnection.StartTransaction();
			} catch (Exception ex) {
			  // Every failure, including ones from Open, is wrapped by the provider's error
			  // helper.
			  throw SqlFunctions.SnowflakeErrors.WrapException(ex);
			}
			return new SnowflakeTransaction(this, isolationLevel);
		}

		/// <summary>
		/// Enlists the connection in the supplied transaction. Not supported.
		/// </summary>
		/// <param name="transaction">The Transaction to enlist in.</param>
		public override void EnlistTransaction (System.Transactions.Transaction transaction) {
    }
	  public override void ChangeDatabase(string databaseName) {
	  }

	  public override void Close() {
	    try {
	      // State is captured before closing so that a StateChange event is raised only if closing
	      // actually changed it.
	      var databaseState = State;
	      base.Close();
	      if (databaseState != State)
	        OnStateChange(new StateChangeEventArgs(databaseState, State));
	    } catch(Exception ex) {
	      // Unlike Open, every exception here is wrapped, including DbException.
	      throw SqlFunctions.SnowflakeErrors.WrapException(ex);
	    }
    }
	  protected override System.Data.Common.DbCommand CreateDbCommand() {
	    // New commands start with empty command text and are bound to this connection, the same as
	    // CreateCommand.
	    return new SnowflakeCommand("", this);
	  }
	  public SnowflakeCommand CreateCommand() {
	    return new SnowflakeCommand("", this);
    }

		public override void Open() {
		  // Calling Open on an open connection does nothing and raises no event.
		  if(State == ConnectionState.Open)
		    return;
      try {
        // Options are filled from the builder here only when no pool exists yet for this PoolKey.
        SqlFunctions.ConnectionPool pool = SqlFunctions.ConnectionPoolManager.GetInstance().FindPool(this.PoolKey);
        if (pool == null)
          InitializeProperties();
        // The state before opening is compared with the state after it, so that StateChange fires
        // only on a real transition.
        var databaseState = State;
		    base.Open();
        if (databaseState != State)
          OnStateChange(new StateChangeEventArgs(databaseState, State));
      } catch(ArgumentException) {
        // Argument errors and provider DbExceptions pass through unchanged, and any other
        // exception is wrapped on the next catch.
        throw;
      } catch(System.Data.Common.DbException) {
        throw;
      } catch(Exception ex){
        throw SqlFunctions.SnowflakeErrors.WrapException(ex);
      }
		}
    internal override void Initialize() {
      // Options must be filled before the inner connection is created, because SetProperties below
      // reads them.
      InitializeProperties();
      // The inner connection is built with the target framework name, and any earlier
      // InnerConnection reference is replaced.
      InnerConnection = new SqlFunctions.PooledConnection(SqlFunctions.ProviderMetadata.TargetFrameworkName);
      InnerConnection.SetProperties(this.ConnectionOptions);
    }
	  internal void ApplyLicenseRestrictions() {
	    // Runs its checks once; after a successful pass, rtk_pass makes later calls return at
	    // once.
	    if (!rtk_pass) {
	      // The RTK value from the connection string is used only when no key is already held, so
	      // a key from the constructor or RuntimeLicense wins.
	      if (!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(rtk))
	        rtk = connString.RTK;
		    if (SqlFunctions.LicenseSource.IsTrial()) {
          SqlFunctions.LicenseSource.ValidateTrial(15, typeof(SnowflakeConnection), rtk, ref daysLeft);
		      // Example: daysLeft 12 sets connectionIndex to 50, while daysLeft 0, -1 or 45 reads
		      // the TrialVersionRowsLimit option, keeping the current connectionIndex as the
		      // fallback.
		      if (daysLeft > 0 && daysLeft <= 30) {
	          InnerConnection.connectionIndex = 50;
		      } else
	          InnerConnection.connectionIndex = InnerConnection.GetIntOption("TrialVersionRowsLimit", InnerConnection.connectionIndex);
		    }
		    else {
		      // Outside trial mode, the OEMKey connection property decides whether runtime key
		      // validation is needed.
		      string key = InnerConnection.GetConnectionProperty("OEMKey");
		      if (!SqlFunctions.Utilities.IsNullOrEmpty(key)) {
		        // A valid OEM key skips runtime key validation, and an invalid one falls back to
		        // it.
		        if (!SqlFunctions.LegacyLicenseSource.IsValidOemKey(key))
              SqlFunctions.LegacyLicenseSource.ValidateRuntimeKey(15, typeof(SnowflakeConnection), rtk, ref daysLeft);
		      } else {
          // With no OEM key, the runtime key is always validated; if that throws, rtk_pass stays
          // false and the next call tries again.
          SqlFunctions.LegacyLicenseSource.ValidateRuntimeKey(15, typeof(SnowflakeConnection), rtk, ref daysLeft);
		      }
		    }
        rtk_pass = true;
	    }
	  }

    /// <summary>
    /// Returns the result of the last operation.
    /// </summary>
    public System.Collections.Hashtable GetLastResult() {
      // Returns the hashtable built by BuildRestrictionMap.
      return this.BuildRestrictionMap();
    }

    /// <summary>
    /// Attempt to connect to the data source in order to verify the connection properties.
    /// </summary>
    public void TestConnection() {
      this.TestConnection2();
    }

	  /// <summary>
	  /// Sets the connection to use the specified connection property
	  /// </summary>
	  /// <param name="name">The name of the connection property</param>
	  /// <param name="value">The value to assign the connection property</param>
	  public void SetConnectionProperty(string name, object value) {
      // Names are lower-cased with the invariant culture to match the keys InitializeProperties
      // uses; a value set before Open takes precedence over the connection-string value for that
      // key.
      this.ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant(name), value);
    }
    public override DataTable GetSchema() {
      // With no argument, the metadata collections list is returned.
      return GetSchema(SqlFunctions.SchemaCollectionNames.MetaDataCollectionsName);
    }

    public override DataTable GetSchema(string collection) {
      return GetSchema(collection, null);
    }

    /// <summary>
    /// Every GetSchema overload ends here, where DbExceptions pass through unchanged and any other
    /// error is wrapped.
    /// </summary>
    public override DataTable GetSchema(string collection,string[] restrictions) {
      try {
        return GetSchema2(collection, restrictions);
      } catch(System.Data.Common.DbException) {
        throw;
      } catch(Exception ex) {
        throw SqlFunctions.SnowflakeErrors.WrapException(ex);
      }
    }

    /// <summary>
    /// Evaluate a config property, e.g. "GetDataSource=foo".
    /// </summary>
    public string Config(string config) {
      // The config text is parsed into a ConnectionConfig and resolved against this connection's
      // properties.
      SqlFunctions.ConnectionConfig connectionConfig = new SqlFunctions.ConnectionConfig(config);
      return this.ResolveConnectionProperty(connectionConfig);
    }

    /// <summary>
    /// Disables connection pooling on the specified connection.
    /// </summary>
    /// <param name="connection">The SnowflakeConnection to clear the connection pool for,</param>
    public static void ClearPool(SnowflakeConnection connection) {
      // A null connection is ignored; otherwise only the pool keyed by its PoolKey is cleared.
      if(connection != null)
        SqlFunctions.ConnectionPoolManager.GetInstance().ClearPool(connection.PoolKey);      
    }

    /// <summary>
    /// Disables connection pooling for all connections.
    /// </summary>
    public static void ClearAllPools() {
      // Clears every pool held by the shared pool manager, not only those for this connection.
      SqlFunctions.ConnectionPoolManager.GetInstance().ClearAll();
    }

    /// <summary>
    /// Creates a copy of this SnowflakeConnection instance.
    /// </summary>
    /// <returns>The cloned SnowflakeConnection instance.</returns>
    public object Clone() {
      // The copy runs the full constructor, so licence checks run again; only the connection
      // string and the runtime key are passed to it.
      object o = new SnowflakeConnection(ConnectionString, rtk);      
      return o;
    }

    public void SetSchemaDefinition(ISchemaDefinition schemaDefinition) {
      // Null removes any query strategy set earlier; InnerConnection must already exist, because
      // this method does not create it.
      if (schemaDefinition == null) {
        InnerConnection.SetQueryStrategy(null);
        return;
      }
      // A non-null definition is wrapped in a SchemaWrapper before it is handed to the inner
      // connection.
      InnerConnection.SetQueryStrategy(new SqlFunctions.SchemaWrapper(schemaDefinition));
    }

    /// <summary>
    /// Set default values for all required properties, and parse ConnectionString.
    /// </summary>
    private void InitializeProperties() {
      // Reads the builder through ConnString, which also fills the connString field that
      // ApplyLicenseRestrictions relies on.
      SnowflakeConnectionStringBuilder cs = (SnowflakeConnectionStringBuilder)ConnString;
      // Each option is added only when its lower-cased key is absent, so values already in
      // ConnectionOptions are kept; for example, if "timeout" was set with SetConnectionProperty,
      // cs.Timeout is skipped.
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("Account")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("Account"), cs.Account.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("AsyncQueryTimeout")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("AsyncQueryTimeout"), cs.AsyncQueryTimeout.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("AuthScheme")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("AuthScheme"), cs.AuthScheme.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("AutoCache")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("AutoCache"), cs.AutoCache.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("CacheConnection")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("CacheConnection"), cs.CacheConnection.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("CacheLocation")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("CacheLocation"), cs.CacheLocation.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("CacheMetadata")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("CacheMetadata"), cs.CacheMetadata.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("CacheProvider")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("CacheProvider"), cs.CacheProvider.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("CacheTolerance")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("CacheTolerance"), cs.CacheTolerance.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("ConnectionLifeTime")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("ConnectionLifeTime"), cs.ConnectionLifeTime.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("Database")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("Database"), cs.Database.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("FirewallPassword")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("FirewallPassword"), cs.FirewallPassword.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("FirewallPort")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("FirewallPort"), cs.FirewallPort.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("FirewallServer")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("FirewallServer"), cs.FirewallServer.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("FirewallType")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("FirewallType"), cs.FirewallType.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("FirewallUser")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("FirewallUser"), cs.FirewallUser.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("IgnoreCase")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("IgnoreCase"), cs.IgnoreCase.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("Location")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("Location"), cs.Location.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("Logfile")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("Logfile"), cs.Logfile.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("MaxLogFileSize")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("MaxLogFileSize"), cs.MaxLogFileSize.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("MaxRows")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("MaxRows"), cs.MaxRows.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("MergeInsert")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("MergeInsert"), cs.MergeInsert.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("MFAPasscode")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("MFAPasscode"), cs.MFAPasscode.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("Offline")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("Offline"), cs.Offline.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("Other")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("Other"), cs.Other.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("ParallelLevel")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("ParallelLevel"), cs.ParallelLevel.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("Password")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("Password"), cs.Password.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("PoolIdleTimeout")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("PoolIdleTimeout"), cs.PoolIdleTimeout.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("PoolMaxSize")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("PoolMaxSize"), cs.PoolMaxSize.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("PoolMinSize")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("PoolMinSize"), cs.PoolMinSize.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("PoolWaitTime")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("PoolWaitTime"), cs.PoolWaitTime.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("PrivateKey")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("PrivateKey"), cs.PrivateKey.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("PrivateKeyPassword")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("PrivateKeyPassword"), cs.PrivateKeyPassword.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("PrivateKeyType")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("PrivateKeyType"), cs.PrivateKeyType.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("ProxyAuthScheme")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("ProxyAuthScheme"), cs.ProxyAuthScheme.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("ProxyAutoDetect")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("ProxyAutoDetect"), cs.ProxyAutoDetect.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("ProxyExceptions")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("ProxyExceptions"), cs.ProxyExceptions.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("ProxyPassword")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("ProxyPassword"), cs.ProxyPassword.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("ProxyPort")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("ProxyPort"), cs.ProxyPort.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("ProxyServer")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("ProxyServer"), cs.ProxyServer.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("ProxySSLType")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("ProxySSLType"), cs.ProxySSLType.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("ProxyUser")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("ProxyUser"), cs.ProxyUser.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("PseudoColumns")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("PseudoColumns"), cs.PseudoColumns.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("QueryPassthrough")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("QueryPassthrough"), cs.QueryPassthrough.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("Readonly")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("Readonly"), cs.Readonly.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("RoleName")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("RoleName"), cs.RoleName.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("RTK")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("RTK"), cs.RTK.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("Schema")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("Schema"), cs.Schema.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("SSLServerCert")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("SSLServerCert"), cs.SSLServerCert.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("SSOIDP")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("SSOIDP"), cs.SSOIDP.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("SupportEnhancedSQL")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("SupportEnhancedSQL"), cs.SupportEnhancedSQL.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("Tables")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("Tables"), cs.Tables.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("Timeout")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("Timeout"), cs.Timeout.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("Url")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("Url"), cs.Url.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("UseConnectionPooling")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("UseConnectionPooling"), cs.UseConnectionPooling.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("User")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("User"), cs.User.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("Verbosity")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("Verbosity"), cs.Verbosity.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("Views")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("Views"), cs.Views.ToString());
      if (!ConnectionOptions.ContainsKey(SqlFunctions.Utilities.ToLowerInvariant("Warehouse")))
        ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant("Warehouse"), cs.Warehouse.ToString());
			// Undocumented properties are written last and without a presence check, so they
			// overwrite any existing value under the same lower-cased key.
			foreach (System.Collections.Generic.KeyValuePair<string, string> pair in cs.UndocumentedProperties)
				ConnectionOptions.SetValue(SqlFunctions.Utilities.ToLowerInvariant(pair.Key), (object)pair.Value);

    }
	}
}
