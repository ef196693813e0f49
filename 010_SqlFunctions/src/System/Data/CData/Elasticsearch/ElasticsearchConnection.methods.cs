/*
 * Implements the connection's state properties, transactions, open and close, command creation,
 * and the step that copies the connection string settings into AcquireOptions. The managed
 * connection is created lazily: reading DataConnection calls Initialize, which fills
 * AcquireOptions through InitializeProperties and then builds a PooledConnection from them. Open
 * also fills AcquireOptions when no pool exists for ConnectionKey before calling the base Open.
 * Open and Close compare State before and after the base call and raise StateChange only when it
 * really changes, and both wrap unexpected exceptions as provider errors.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Transactions;
using EvdeFen.Sql;

namespace System.Data.CData.Elasticsearch {
	public partial class ElasticsearchConnection {
    /// <summary>
    /// Any member that goes through this property creates the managed connection on first use.
    /// Members that read ManagedConnection directly, such as State, do not create it.
    /// </summary>
    internal override SqlFunctions.DataConnection DataConnection {
      get {
        if (ManagedConnection == null) {
          Initialize();
        }
        return ManagedConnection;
			}
    } 

    public override int ConnectionTimeout {
      get {
        // Reading the timeout goes through DataConnection, so it can create the managed connection
        // even before Open is called.
        return DataConnection.GetTimeoutSeconds2 ();
      }
    }

		public override string Database {
			get {
				// An empty or missing catalog name is returned as null, never as an empty string.
				string result = DataConnection.GetCatalogName();
        if (SqlFunctions.StringUtil.IsNullOrEmpty(result)) {
          return null;
        }
				else {
					return result;
				}
			}
		}

    public override string DataSource {
      get {
				// Returns the product name from ProviderConfig, not a server address taken from
				// the settings.
				return SqlFunctions.ProviderConfig.ProductName;
			}
		}
    
    protected override DbProviderFactory DbProviderFactory {
      get {
        // Always the shared factory instance, so every connection reports the same factory object.
        return ProviderFactory;
      }
    }
    public ElasticsearchProviderFactory ProviderFactory {
      get {
        return ElasticsearchProviderFactory.Instance;
      }
    }

    public override string ServerVersion {
			// Fixed version string, returned whether or not the connection is open.
			get { return "20.0.7696.0"; }
		}

    public override ConnectionState State {
      get {
        // Reports Open only when a managed connection exists and its GetState returns true; a
        // connection that was never initialized reads as Closed.
        return ManagedConnection != null && ((SqlFunctions.DataConnection)ManagedConnection).GetState() ? ConnectionState.Open : ConnectionState.Closed;
      }
    }

    #region Functions

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
      // Forwards to the typed BeginTransaction so both the DbConnection and the typed entry points
      // behave the same way.
      return BeginTransaction(isolationLevel);
    }

    public static void RegisterFunction(IFunction function) {
      // Registers the function globally through the resolver, so it is visible to every
      // connection, not only this instance.
      SqlFunctions.SqlFunctionResolver.RegisterGlobalFunction(function);
    }
    #endregion
    #region IDbConnection Member

    public ElasticsearchTransaction BeginTransaction(IsolationLevel isolationLevel) {
      // When the SupportTransaction option is off, which is its default, a transaction object is
      // returned without opening the connection or starting anything on the managed connection.
      if (SqlFunctions.ProviderSetup.OptionBuilder.GetConfigAsBoolean(DbOptions.SupportTransaction, false)) {
        try {
          // Opens the connection on demand, so BeginTransaction can be called on a closed
          // connection. The isolation level is passed to the managed connection as the enum's
          // integer value.
          if (State != ConnectionState.Open) {
            Open();
          }
          ManagedConnection.SetIsolationLevel((int)isolationLevel);
          ((SqlFunctions.DataConnection)ManagedConnection).BeginTransaction();
        } catch (Exception x) {
          // Errors raised while opening, setting the isolation level or beginning are all wrapped
          // as provider errors.
          throw SqlFunctions.ErrorMessages6.WrapProviderError(x);
        }
        // Each call replaces _transaction, so Close only disposes the transaction created by the
        // latest call.
        _transaction = new ElasticsearchTransaction(this, isolationLevel);
      } else {
        _transaction = new ElasticsearchTransaction(this);
      }
      return _transaction;
    }
    
    #endregion
    #region DbConnection Member

    public override void EnlistTransaction(System.Transactions.Transaction transaction) {
      //not implemented
    }
		
		public override void ChangeDatabase(string databaseName) {
			
		}
    
    /// <summary>
    /// The pending transaction is disposed before the base Close, so it is ended while the managed
    /// connection is still available.
    /// </summary>
    public override void Close() {
      try {
        if (_transaction != null) {
          _transaction.Dispose();
          _transaction = null;
        }

        // State is captured before closing so StateChange fires only on a real Open to Closed
        // change; closing a connection that is already closed raises nothing.
        ConnectionState origState = State;
        base.Close();

        if (origState != State) {
          OnStateChange(new StateChangeEventArgs(origState, State));
        }
      } catch(Exception ex) {
        // Unlike Open, every exception here is wrapped, including ones that are already provider
        // errors.
        throw SqlFunctions.ErrorMessages6.WrapProviderError(ex);
      }
    }
    
    protected override DbCommand CreateDbCommand() {
      // Forwards to the typed CreateCommand, so both entry points return the same kind of command.
      return CreateCommand();
    }
    
    public new ElasticsearchCommand CreateCommand() {
      // The command starts with empty text and is bound to this connection; callers set the
      // command text afterwards.
      return new ElasticsearchCommand("", this);
    }
    
    public override void Open() {
      // Calling Open on an open connection returns at once without raising StateChange.
      if (State == ConnectionState.Open) return;
      try {
        // When a pool already exists for this ConnectionKey, AcquireOptions is not refilled here;
        // only the first open for a given connection string copies settings from the builder.
        SqlFunctions.ConnectionPool pool = SqlFunctions.ConnectionPool2.GetInstance().GetPool(ConnectionKey);
        if (pool == null)
        {
          InitializeProperties();
        }
        ConnectionState origState = State;
        base.Open();

        // StateChange is raised only when base.Open actually changed State.
        if (origState != State) {
          OnStateChange(new StateChangeEventArgs(origState, State));
        }
      }
      catch (ArgumentException)
      {
        throw;
      }
      catch (System.Data.Common.DbException)
      {
        throw;
        }
      catch (Exception ex) {
        throw SqlFunctions.ErrorMessages6.WrapProviderError(ex);
      }
    }

    internal override void Initialize() {
      // AcquireOptions is filled before the PooledConnection is created and handed the options, so
      // the new connection starts with the complete option set.
      InitializeProperties();
      ManagedConnection = new SqlFunctions.PooledConnection(SqlFunctions.ProviderConfig.EditionName);
      ManagedConnection.SetConnectionProperties(AcquireOptions);
    }

    #endregion
    #region Helper Methods

    /// <summary>
    /// Copies each listed builder setting into AcquireOptions unless that normalized key is already
    /// there, so a value set earlier through SetConnectionProperty wins. For example, after
    /// SetConnectionProperty("Timeout", 30), a connection string with Timeout=60 still leaves 30 in
    /// AcquireOptions.
    /// </summary>
    void InitializeProperties() {
      ElasticsearchConnectionStringBuilder settings = (ElasticsearchConnectionStringBuilder)ConnString;
      // Both the lookup and the store use NormalizeKey, matching SetConnectionProperty, so keys
      // written in a different form there still match the keys used here.
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("AuthScheme")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("AuthScheme"), settings.AuthScheme.ToString ());
      // Values are stored as strings via ToString, so each builder property read here must return
      // a non-null value or the call throws.
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("AutoCache")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("AutoCache"), settings.AutoCache.ToString ());
      // The AWS entries are copied one key at a time, so a caller can override any single one,
      // such as AWSRegion, without affecting the others.
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("AWSAccessKey")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("AWSAccessKey"), settings.AWSAccessKey.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("AWSRegion")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("AWSRegion"), settings.AWSRegion.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("AWSRoleARN")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("AWSRoleARN"), settings.AWSRoleARN.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("AWSSecretKey")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("AWSSecretKey"), settings.AWSSecretKey.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("AWSSessionToken")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("AWSSessionToken"), settings.AWSSessionToken.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("CacheConnection")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("CacheConnection"), settings.CacheConnection.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("CacheLocation")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("CacheLocation"), settings.CacheLocation.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("CacheMetadata")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("CacheMetadata"), settings.CacheMetadata.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("CacheProvider")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("CacheProvider"), settings.CacheProvider.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("CacheTolerance")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("CacheTolerance"), settings.CacheTolerance.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("ClientSideEvaluation")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("ClientSideEvaluation"), settings.ClientSideEvaluation.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("ConnectionLifeTime")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("ConnectionLifeTime"), settings.ConnectionLifeTime.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("DataModel")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("DataModel"), settings.DataModel.ToString ());
      // The firewall entries follow the same rule: each is taken from the builder only when it is
      // absent from AcquireOptions.
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("FirewallPassword")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("FirewallPassword"), settings.FirewallPassword.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("FirewallPort")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("FirewallPort"), settings.FirewallPort.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("FirewallServer")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("FirewallServer"), settings.FirewallServer.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("FirewallType")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("FirewallType"), settings.FirewallType.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("FirewallUser")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("FirewallUser"), settings.FirewallUser.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("FlattenArrays")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("FlattenArrays"), settings.FlattenArrays.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("FlattenObjects")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("FlattenObjects"), settings.FlattenObjects.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("GenerateSchemaFiles")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("GenerateSchemaFiles"), settings.GenerateSchemaFiles.ToString ());
      // The Kerberos entries are copied individually; an existing value for one key does not stop
      // the others from being filled.
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("KerberosKDC")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("KerberosKDC"), settings.KerberosKDC.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("KerberosKeytabFile")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("KerberosKeytabFile"), settings.KerberosKeytabFile.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("KerberosRealm")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("KerberosRealm"), settings.KerberosRealm.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("KerberosServiceKDC")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("KerberosServiceKDC"), settings.KerberosServiceKDC.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("KerberosServiceRealm")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("KerberosServiceRealm"), settings.KerberosServiceRealm.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("KerberosSPN")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("KerberosSPN"), settings.KerberosSPN.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("KerberosTicketCache")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("KerberosTicketCache"), settings.KerberosTicketCache.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("Location")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("Location"), settings.Location.ToString ());
      // The constructor and ValidateLicense look up "logfile" on the managed connection to decide
      // whether to log license errors.
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("Logfile")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("Logfile"), settings.Logfile.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("LogModules")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("LogModules"), settings.LogModules.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("MaxLogFileCount")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("MaxLogFileCount"), settings.MaxLogFileCount.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("MaxLogFileSize")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("MaxLogFileSize"), settings.MaxLogFileSize.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("MaxResults")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("MaxResults"), settings.MaxResults.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("MaxRows")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("MaxRows"), settings.MaxRows.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("Offline")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("Offline"), settings.Offline.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("Other")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("Other"), settings.Other.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("PageSize")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("PageSize"), settings.PageSize.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("Password")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("Password"), settings.Password.ToString ());
      // The pool entries are copied like the others, so a pool setting already in AcquireOptions
      // is kept.
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("PoolIdleTimeout")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("PoolIdleTimeout"), settings.PoolIdleTimeout.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("PoolMaxSize")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("PoolMaxSize"), settings.PoolMaxSize.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("PoolMinSize")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("PoolMinSize"), settings.PoolMinSize.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("PoolWaitTime")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("PoolWaitTime"), settings.PoolWaitTime.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("Port")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("Port"), settings.Port.ToString ());
      // The proxy entries, including ProxyPassword, are stored as plain strings in AcquireOptions
      // like every other entry.
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("ProxyAuthScheme")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("ProxyAuthScheme"), settings.ProxyAuthScheme.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("ProxyAutoDetect")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("ProxyAutoDetect"), settings.ProxyAutoDetect.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("ProxyExceptions")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("ProxyExceptions"), settings.ProxyExceptions.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("ProxyPassword")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("ProxyPassword"), settings.ProxyPassword.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("ProxyPort")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("ProxyPort"), settings.ProxyPort.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("ProxyServer")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("ProxyServer"), settings.ProxyServer.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("ProxySSLType")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("ProxySSLType"), settings.ProxySSLType.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("ProxyUser")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("ProxyUser"), settings.ProxyUser.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("PseudoColumns")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("PseudoColumns"), settings.PseudoColumns.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("QueryPassthrough")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("QueryPassthrough"), settings.QueryPassthrough.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("Readonly")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("Readonly"), settings.Readonly.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("RowScanDepth")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("RowScanDepth"), settings.RowScanDepth.ToString ());
      // ValidateLicense reads RTK from the connString builder, not from AcquireOptions, so
      // changing this copy does not change the key that method uses.
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("RTK")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("RTK"), settings.RTK.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("ScrollDuration")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("ScrollDuration"), settings.ScrollDuration.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("Server")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("Server"), settings.Server.ToString ());
      // The SSL entries are copied individually, each only when its normalized key is missing.
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("SSLClientCert")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("SSLClientCert"), settings.SSLClientCert.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("SSLClientCertPassword")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("SSLClientCertPassword"), settings.SSLClientCertPassword.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("SSLClientCertSubject")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("SSLClientCertSubject"), settings.SSLClientCertSubject.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("SSLClientCertType")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("SSLClientCertType"), settings.SSLClientCertType.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("SSLServerCert")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("SSLServerCert"), settings.SSLServerCert.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("SupportEnhancedSQL")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("SupportEnhancedSQL"), settings.SupportEnhancedSQL.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("Tables")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("Tables"), settings.Tables.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("TemporaryTokenDuration")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("TemporaryTokenDuration"), settings.TemporaryTokenDuration.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("Timeout")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("Timeout"), settings.Timeout.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("UseConnectionPooling")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("UseConnectionPooling"), settings.UseConnectionPooling.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("User")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("User"), settings.User.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("Verbosity")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("Verbosity"), settings.Verbosity.ToString ());
      if (!AcquireOptions.ContainsKey (SqlFunctions.StringUtil.NormalizeKey ("Views")))
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey ("Views"), settings.Views.ToString ());
      // Runs after the guarded keys and calls Set with no presence check, so an undocumented entry
      // overwrites any value already stored under the same normalized key, including one from
      // SetConnectionProperty.
      foreach (var kv in settings.UndocumentedProperties) {
        AcquireOptions.Set (SqlFunctions.StringUtil.NormalizeKey (kv.Key), kv.Value);
			}
		}
    #endregion
  }
}
