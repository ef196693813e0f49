/*
 * Implements the public connection object: it stores the connection string as ConnectionKey,
 * parses it into a settings builder when needed, and passes opening, schema queries and pooling to
 * the SqlFunctions base and pool classes. Licensing runs in two stages. The constructor tries an
 * OEMKey entry from the connection string, then an explicit runtime key, then LicenseManager.
 * ValidateLicense later repeats the OEMKey and key checks against the parsed settings unless
 * rtk_pass is already true. Property changes reach the managed connection through AcquireOptions,
 * and log handlers are counted so the log sink can be detached when the last one is removed.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Transactions;
using EvdeFen.Sql;

namespace System.Data.CData.Elasticsearch {
  [System.ComponentModel.LicenseProvider(typeof(ElasticsearchConnectionExtraValues))]
	[System.ComponentModel.ToolboxItem("System.Data.CData.Elasticsearch.ElasticsearchConnectionToolboxItem, System.Data.CData.Elasticsearch.Designer, Version=20.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	[System.ComponentModel.Designer("System.Data.CData.Elasticsearch.ElasticsearchConnectionDesigner, System.Data.CData.Elasticsearch.Designer, Version=20.0.0.0, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
	public partial class ElasticsearchConnection : SqlFunctions.AdoConnection, IDbConnection, IDisposable, ICloneable {
    #region Properties
    /// <summary>
    /// Cached settings builder. ValidateLicense reads this field directly rather than through
    /// ConnString, so ConnString must have been read at least once before that call, or the field
    /// is still null.
    /// </summary>
    internal ElasticsearchConnectionStringBuilder connString = null;
    /// <summary>
    /// Runtime key held in memory. It is set by a constructor or the RuntimeLicense setter, or
    /// copied from the connection string's RTK entry in ValidateLicense when it is still empty.
    /// </summary>
    String rtk;
    /// <summary>
    /// Becomes true when any licensing path succeeds; once it is true, ValidateLicense returns
    /// without doing anything.
    /// </summary>
    bool rtk_pass = false;
    /// <summary>
    /// Written through the ref parameter of SetLicenseCode and stays -1 until that call has run.
    /// </summary>
    int daysLeft = -1;
    /// <summary>
    /// Holds the most recent transaction returned by BeginTransaction; Close disposes it and sets
    /// the field back to null.
    /// </summary>
    ElasticsearchTransaction _transaction = null;
		[ParenthesizePropertyName(true), Editor(typeof(AboutElasticsearchConnectionTypeEditor), typeof(UITypeEditor))]
    [DefaultValue("CData ADO.NET Provider for Elasticsearch 2020 - www.cdata.com")]
    [Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// The getter always returns a fixed build string and the empty setter discards
			// assigned values, so designers can show the property but never change it.
			get {
				return "CData ADO.NET Provider for Elasticsearch 2020 [Build 7696]";
			}
      set { }
		}
    #endregion

    #region Events

    /// <summary>
    /// Handlers are kept in LogEventHandler. When the last one is removed and a managed connection
    /// exists, its log sink is set to null so no sink stays attached without listeners.
    /// </summary>
    public event ConnectionEventHandler Log {
			add {
        LogEventHandler += value;
      }
			remove {
        LogEventHandler -= value;
        if (LogEventHandler == null && ManagedConnection != null) {
          ManagedConnection.SetLogEventSink(null);
        }
      }
    }
		
		/// <summary>
		/// Handlers are combined into TransformStartHandler with Delegate.Combine, so adding the
		/// same handler twice registers it twice and a single remove takes off only one of the
		/// copies.
		/// </summary>
		public event SyncTransformEventHandler SyncTransformSchema {
      add {
        TransformStartHandler = Delegate.Combine(TransformStartHandler, value);
      }
      remove {
        TransformStartHandler = Delegate.Remove(TransformStartHandler, value);
      }
		}

		/// <summary>
		/// Follows the same add and remove scheme as SyncTransformSchema, but stores its handlers
		/// in TransformEndHandler, a separate list.
		/// </summary>
		public event SyncTransformEventHandler SyncTransformRow {
      add {
        TransformEndHandler = Delegate.Combine(TransformEndHandler, value);
      }
      remove {
        TransformEndHandler = Delegate.Remove(TransformEndHandler, value);
      }
		}
    #endregion

    #region Licensing
    /// <summary>
    /// Private token passed to LicenseManager.LockContext and UnlockContext in the constructor; the
    /// context can only be unlocked by passing this same object back.
    /// </summary>
    static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Keeps the license returned by LicenseManager.Validate on the design-time constructor path;
    /// the runtime path does not store its result.
    /// </summary>
    License lob;

    [DefaultValue("")]
    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Elasticsearch")]
    public string RuntimeLicense {
      // A non-empty key that is already held is returned unchanged; otherwise one is requested
      // from LicenseValidator and cached in rtk for later reads.
      get {
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }
        int code = 0;
        try {
          // Any exception is swallowed, so reading this property never throws; when no key comes
          // back the getter returns an empty string, never null.
          rtk = SqlFunctions.LicenseValidator.GetLicenseMessage(16, typeof(ElasticsearchConnection), ref code);
        }
        catch (Exception ex) { }
        return rtk == null ? "" : rtk;
      }
      // Null and empty values are ignored, so they cannot clear a key. "-" is the only way to
      // clear it: it is non-empty, so it is first stored and then immediately replaced by null.
      set {
        if (value != null && value.Length > 0) {
          rtk = value;
        }
        if ("-".Equals(value)) {
          rtk = null;
        }
      }
    }

    public bool CheckRuntimeLicense
    {
      get
      {
        // Reads the rtk field directly, unlike RuntimeLicense, so it does not request a key first;
        // the check passes only when ComputeCode returns 0.
        return SqlFunctions.LicenseValidator.ComputeCode(16, rtk) == 0;
      } 
    }

    /// <summary>
    /// Only the first read, when the field is null, looks in the pool for ConnectionKey and reuses
    /// that pool's builder. Every later read builds a new builder from ConnectionKey, so the cached
    /// field follows the current ConnectionKey.
    /// </summary>
    internal override DbConnectionStringBuilder ConnString {
      get {
        if (connString == null) {
          SqlFunctions.ConnectionPool pool = SqlFunctions.ConnectionPool2.GetInstance().GetPool(ConnectionKey);
          if (pool != null && pool.connectionStringBuilder != null)
          {
            connString = (ElasticsearchConnectionStringBuilder)pool.connectionStringBuilder;
          }          
          else {
            // No pool exists yet for this key, or the pool has no builder, so the settings are
            // parsed from the raw connection string.
            connString = new ElasticsearchConnectionStringBuilder(ConnectionKey);
          }
          
        }
        else
        {
          connString = new ElasticsearchConnectionStringBuilder(ConnectionKey);
        }
        return connString;
      }
    }

    public override string ConnectionString {
      get {
        // The string is produced from the parsed builder, so reading it back gives the builder's
        // form of the settings, not necessarily the exact text that was assigned.
        ElasticsearchConnectionStringBuilder settings = (ElasticsearchConnectionStringBuilder)ConnString;
        return settings.ConnectionString;
      }
      set {
        // EnsureConnectionStringModifiable runs before the key is replaced, so a rejected change
        // leaves ConnectionKey untouched.
        EnsureConnectionStringModifiable();
        ConnectionKey = value;
      }
    }
    #endregion
    
    #region Constructors and Destructors

    static ElasticsearchConnection() {
      // Runs once, before the first instance or static member is used, so messages are in English
      // for every connection.
      SqlFunctions.LocalizedMessages.SetLanguage("en");
    }

		/// <summary>
		/// Passes an empty string, which skips the OEMKey scan and goes straight to the
		/// LicenseManager licensing path.
		/// </summary>
		public ElasticsearchConnection() : this("") {
    }
    

		/// <summary>
		/// Empty finalizer.
		/// </summary>
		~ElasticsearchConnection() {
    }

    /// <summary>
    /// Creates an ElasticsearchConnection and assigns the ConnectionString.  To open the connection, call the ElasticsearchConnection.Open method.
    /// </summary> 
    /// <param name="settings">An ElasticsearchConnectionStringBuilder containing the connection settings necessary for this connection.</param>
    public ElasticsearchConnection(ElasticsearchConnectionStringBuilder settings) : this(settings.ConnectionString, null) {
    }

		/// <summary>
		/// Passing rtk sends the constructor down the explicit-key path, which calls SetLicenseCode
		/// and marks the connection as licensed.
		/// </summary>
		public ElasticsearchConnection(ElasticsearchConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) {
    }

     /// <summary>
    /// Creates an ElasticsearchConnection and assigns the ConnectionString.  To open the connection, call the ElasticsearchConnection.Open method.
    /// </summary>
    /// <param name="connectionString">An ElasticsearchConnection Connection String.</param>
		public ElasticsearchConnection(string connectionString) : this(connectionString, null) {
    }

		/// <summary>
		/// ConnectionKey is assigned first, so it holds the string even if licensing later throws
		/// out of this constructor.
		/// </summary>
		public ElasticsearchConnection(string connectionString, string rtk) {
      ConnectionKey = connectionString;
      try {
        // The substring test is only a cheap pre-check; the parser then accepts only an entry
        // whose name equals OEMKey, ignoring case.
        if (!SqlFunctions.StringUtil.IsNullOrEmpty(connectionString) && connectionString.IndexOf("OEMKey", StringComparison.CurrentCultureIgnoreCase) > -1) {
          SqlFunctions.ConnectionStringParser parser = new SqlFunctions.ConnectionStringParser(connectionString);
          SqlFunctions.ColumnOptions keyvalue;
          while ((keyvalue = parser.ParseNext())!=null)
          {
            if (SqlFunctions.StringUtil.EqualsIgnoreCase("OEMKey", keyvalue.Name)) {
              String oemkey = keyvalue.Label;
                if (oemkey != null) {
                  // An accepted OEM key is the only case that returns early, skipping both the
                  // explicit-key and LicenseManager checks below.
                  if (SqlFunctions.LicenseValidator.IsCallerAllowed(oemkey)) { 
                    rtk_pass = true;
                    return;
                }
                else if (!SqlFunctions.StringUtil.IsNullOrEmpty(ManagedConnection.GetConnectionProperty("logfile"))) {
                    try {
                        SqlFunctions.LogSink.Peek(ManagedConnection.GetConnectionProperty("logfile")).LogMessage(0, "Error validating license: " + Environment.StackTrace);
                    } catch(Exception) {
                        // ignore errors relating to problems setting up logging
                    }
                }
                }
                // The loop stops at the first OEMKey entry whether it was accepted or not, so
                // later duplicate OEMKey entries are never examined.
                break;
            }
          }
        }
      }
      catch (Exception) {
        // continue on with standard licensing, below
      }
      // An exception from SetLicenseCode is not caught here, so an invalid explicit key makes the
      // constructor throw.
      if (rtk != null) {
        this.rtk = rtk;
        SqlFunctions.LicenseValidator.SetLicenseCode(16, typeof(ElasticsearchConnection), rtk, ref daysLeft);
        rtk_pass = true;
      }
      else if (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
      {
        // Locking on the LicenseManager type serializes the context swap, so two connections built
        // at the same time cannot overwrite each other's saved context.
        lock (typeof(LicenseManager))
          {
          LicenseContext tempContext = LicenseManager.CurrentContext;
          try {
            // At runtime, validation runs under a design-time license context. Failures are
            // ignored so construction continues, and the finally block always unlocks and restores
            // the caller's context.
            LicenseManager.CurrentContext = new SqlFunctions.DesignLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(ElasticsearchConnection), this);
          } catch (Exception ex) {
          } finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = tempContext;
          }
        }
      }
      else {
        // Outside runtime usage mode, an exception from Validate is allowed to leave the
        // constructor.
        lob = LicenseManager.Validate(typeof(ElasticsearchConnection), this);
      }
    }

    /// <summary>
    /// Performs the deferred license check. It does nothing once rtk_pass is set, and otherwise
    /// tries an OEM key and then the runtime key, throwing when neither succeeds.
    /// </summary>
    internal void ValidateLicense() {
      if (!rtk_pass) {
        // A key already held in rtk takes priority; the connection string's RTK entry is used only
        // when rtk is empty.
        if (!String.IsNullOrEmpty(connString.RTK) && String.IsNullOrEmpty(rtk)) {
          rtk = connString.RTK;
        }
        string oemkey = ManagedConnection.GetConnectionProperty("OEMKey");
        if (!SqlFunctions.StringUtil.IsNullOrEmpty(oemkey)) {
          if (SqlFunctions.LicenseValidator.IsCallerAllowed(oemkey)) {
							rtk_pass = true;
              // For accepted OEM keys that start with DataSync_, ConnectionIndex is replaced by
              // the TrialVersionRowsLimit property, and the current ConnectionIndex is used when
              // that property is absent.
              if (SqlFunctions.StringUtil.StartsWith(oemkey, "DataSync_", false)) {
                ManagedConnection.ConnectionIndex =
                  ManagedConnection.GetIntProperty("TrialVersionRowsLimit", ManagedConnection.ConnectionIndex);
              }
            } else if (!SqlFunctions.StringUtil.IsNullOrEmpty(ManagedConnection.GetConnectionProperty("logfile"))) {
            try {
                SqlFunctions.LogSink.Peek(ManagedConnection.GetConnectionProperty("logfile")).LogMessage(0, "Error validating license: " + Environment.StackTrace);
            } catch(Exception ex) {
            // ignore errors relating to problems setting up logging
            }
          }
        }
        if (!rtk_pass) {
          try {
						// Reached when no OEM key was accepted; rtk may still be empty at this
						// point, and the result is left to SetLicenseCode.
						SqlFunctions.LicenseValidator.SetLicenseCode(16, typeof(ElasticsearchConnection), rtk, ref daysLeft);
						rtk_pass = true;
          }
          catch (Exception x) {
            if (!SqlFunctions.StringUtil.IsNullOrEmpty(ManagedConnection.GetConnectionProperty("logfile"))) {
            try {
                SqlFunctions.LogSink.Peek(ManagedConnection.GetConnectionProperty("logfile")).LogMessage(0, "Error validating license: " + x.Message);
            } catch(Exception ex) {
            // ignore errors relating to problems setting up logging
            }
            }
            // The bare throw rethrows the original exception with its stack trace after the
            // message has been logged.
            throw;
          }
        }
      }
    }
    #endregion
    #region Diagnostic/Maintenance

    public Hashtable GetLastResult() {
      // Returns the restriction map exposed by the base class.
      return GetRestrictionMap();
    }

    #endregion
    #region Wizard/Tooltip Helpers

    /// <summary>
    /// Connects to the service to verify the provided settings.
    /// </summary>
    public void TestConnection() {
      // Calls the base-class connection check.
      base.TestConnection();
    }
    
    #endregion

    #region System.Data.Common.DbDataSourceEnumerator Member

    public void SetConnectionProperty(string name, object value) {
      // Every call stores the value in AcquireOptions under its normalized key, where it overrides
      // the connection string value the next time InitializeProperties runs.
      AcquireOptions.Set(SqlFunctions.StringUtil.NormalizeKey(name), value);
      // A live managed connection is updated only for names whose raw text starts with "_modify_"
      // (a case-sensitive check). string.Concat turns a null value into an empty string.
      if ((ManagedConnection != null && name.StartsWith("_modify_"))) {
        ManagedConnection.SetConnectionProperty(SqlFunctions.StringUtil.NormalizeKey(name), string.Concat(value));
      }
    }

    #endregion

    #region IDbConnection Member

    public override DataTable GetSchema() {
      // With no arguments, the method returns the metadata collections list, which names the
      // collections the other overloads accept.
      return this.GetSchema(SqlFunctions.MetaDataCollectionNames.MetaDataCollections);
    }

    public override DataTable GetSchema(string collection) {
      return this.GetSchema(collection, null);
    }

    /// <summary>
    /// Provider DbExceptions pass through unchanged, and any other exception is wrapped, so callers
    /// only have to catch provider errors.
    /// </summary>
    public override DataTable GetSchema(string collection, string[] restrictions) {
      try {
        return GetSchemaTable(collection, restrictions);
      } catch(System.Data.Common.DbException) {
        throw;
      } catch(Exception ex) {
        throw SqlFunctions.ErrorMessages6.WrapProviderError(ex);
      }
    }
    #endregion

    #region Public Methods
    
    public string Config(string config) {
			// The config text is parsed first and then applied as connection properties; the
			// string returned by ApplyConnectionProperty is passed back as is.
			SqlFunctions.ConfigParser configuration = new SqlFunctions.ConfigParser(config);
      return ApplyConnectionProperty(configuration);
    }

    public static void ClearPool(ElasticsearchConnection connection) {
      // A null connection is ignored. Otherwise only the pool keyed by that connection's
      // ConnectionKey is cleared, and pools for other connection strings are left alone.
      if (connection != null) {
        SqlFunctions.ConnectionPool2.GetInstance().ClearPool(connection.ConnectionKey);
      }
    }
    

    public static void ClearAllPools() {
      SqlFunctions.ConnectionPool2.GetInstance().ClearAll();
    }
		

    #endregion

    #region Cloneable Members
    public object Clone() {
      // The copy gets the current ConnectionString and the same rtk, so a non-null key sends the
      // new instance down the explicit-key licensing path.
      return new ElasticsearchConnection(this.ConnectionString, rtk);
    }
    
    #endregion

    #region Schema Definition Methods
    public void SetSchemaDefinition(ISchemaDefinition schemaDefinition)
    {
      // A null definition removes the table filter, and any other definition is wrapped before it
      // is installed.
      if (schemaDefinition == null)
      {
        ManagedConnection.SetTableFilter(null);
      }
      else
      {
        ManagedConnection.SetTableFilter(new SqlFunctions.SchemaDefinitionWrapper(schemaDefinition));
  }
    }
    #endregion
    #region Warning Methods
    /// <summary>
    /// This method always returns null, not an empty list, so callers must check for null before
    /// iterating.
    /// </summary>
    public List<SQLWarning> GetWarnings()
    {
      List<SQLWarning> warnings = null;
      return warnings;
    }

    public void ClearWarnings()
    {
    }
    #endregion

    #region Token Store Mechanisms
    /// <summary>
    /// The factory is wrapped in a ReflectedStoreProvider and installed through a static setter on
    /// DataConnection, so it applies to all connections, not just one; null is rejected.
    /// </summary>
    public static void SetTokenStoreFactory(object factory)
    {
      if (factory == null)
      {
        throw new ArgumentNullException("Cannot assign null token store factory on connection");
      }

      SqlFunctions.DataConnection.SetTokenStoreFactory(new SqlFunctions.ReflectedStoreProvider(factory));
    }
    #endregion
  }
}
