/*
 * Holds the Redshift connection settings as typed fields and mirrors each one into the base
 * DbConnectionStringBuilder dictionary under a spaced display name such as "Allow Prepared
 * Statement". Every lookup or assignment by key is first normalized by deleting whitespace and
 * lowercasing, so "Max Rows", "MaxRows" and "max  rows" all reach the same field through
 * TryGetValue and TrySetValue. Parsing goes through the ConnectionString setter, which rebuilds
 * the text with KeyScanner and ConnectionStringWriter and hands it to the base class, which then
 * assigns each pair through the overridden indexer. Clear and Remove restore the same defaults the
 * DefaultValue attributes declare. Keys from a fixed lowercase list are kept in a separate
 * dictionary and written after the documented ones.
 */
namespace System.Data.CData.Redshift {

  using System;
  using System.Collections.Generic;
  using System.ComponentModel;

  
  /// <summary>
  /// Typed connection-string builder: each documented setting has a backing field, and that field
  /// is what TryGetValue returns, while the base dictionary holds the same setting as text. The
  /// DisplayName, Category, Description and DefaultValue attributes are read by property-grid style
  /// editors, and RedshiftConnectionStringBuilderPropertySorter is applied as the type converter of
  /// the class as a whole.
  /// </summary>
  [TypeConverter(typeof(RedshiftConnectionStringBuilderPropertySorter))]
  /// <summary>
  /// Builds and parses the connection string for a Redshift database.
  /// </summary>
  /// <remarks>
  /// <para>The RedshiftConnectionStringBuilder class extends DbConnectionStringBuilder with properties that allow for the
  /// configuration of a Redshift connection.
  /// </para>
  /// </remarks>
  [DefaultProperty("User")]
  public class RedshiftConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {

    /// <include file='RedshiftConnectionStringBuilder.xml' path='docs/members[@name="properties"]/InternalUse/*'/>
    public RedshiftConnectionStringBuilder() : 
        this("") {
    }

    /// <summary>
    /// Cache for Keys: null until the first read, then the fixed list of 43 display names; Clear
    /// does not reset it because the list never changes.
    /// </summary>
    private System.Collections.ObjectModel.ReadOnlyCollection<string> _validKeyWords = null;
      /// <include file='RedshiftConnectionStringBuilder.xml' path='docs/members[@name="properties"]/InternalUse/*'/>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

      /// <include file='RedshiftConnectionStringBuilder.xml' path='docs/members[@name="ctor(C"]/InternalUse/*'/>
    public RedshiftConnectionStringBuilder(string connString) {
      // Clear runs before the string is applied so every field holds its declared default; the
      // parameterless constructor passes "", which leaves the builder in exactly that default
      // state.
      Clear();
      // Goes through the ConnectionString setter below, so each key in connString is normalized
      // and assigned through the indexer; a key that TrySetValue does not recognize makes
      // construction fail with the ArgumentException from InvalidKeyword.
      ConnectionString = connString;
    }
  /// <summary>
  /// Backing fields, one per documented setting. Each property setter writes its field and then the
  /// base dictionary, so the two stay in step as long as changes go through the properties, the
  /// indexer, Clear or Remove. Clear and Remove each hold the default for every field.
  /// </summary>
  private bool _AllowPreparedStatement;
  private string _ConnectionLifeTime;
  private string _Database;
  private string _FirewallPassword;
  private string _FirewallPort;
  private string _FirewallServer;
  private string _FirewallType;
  private string _FirewallUser;
  private string _IdPPassword;
  private string _IdPType;
  private string _IdPUrl;
  private string _IdPUser;
  private string _IgnoredSchemas;
  private string _Location;
  private string _Logfile;
  private string _MaxLogFileCount;
  private string _MaxLogFileSize;
  private string _MaxRows;
  private string _Other;
  private string _Password;
  private string _PoolIdleTimeout;
  private string _PoolMaxSize;
  private string _PoolMinSize;
  private string _PoolWaitTime;
  private string _Port;
  private bool _QueryPassthrough;
  private bool _Readonly;
  private string _RTK;
  private string _Server;
  private string _SSLClientCert;
  private string _SSLClientCertPassword;
  private string _SSLClientCertSubject;
  private string _SSLClientCertType;
  private string _SSLServerCert;
  private string _Tables;
  private int _Timeout;
  private string _TimeZone;
  private bool _UseConnectionPooling;
  private string _User;
  private bool _UseSSL;
  private string _Verbosity;
  private string _Views;
  private string _Visibility;
  /// <summary>
  /// Values for provider-list keys and for keys starting with "_persist_", keyed by the normalized
  /// lowercase name; created on first use through UndocumentedProperties and set back to null by
  /// Clear.
  /// </summary>
  private Dictionary<string, string> _undocumentedProperties;
  /// <summary>
  /// Filled on first use from GetDefaultUndocumentedPropertyList; decides which extra lowercase
  /// keys TrySetValue accepts and which extra keys the ConnectionString getter writes out.
  /// </summary>
  private List<string> _providerUndocumentedPropertyList;

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="ConnectionString"]/value/*' />
  	public string ConnectionString 
  	{
  		// Rebuilds the text from the typed values instead of returning the base class string:
  		// documented keys first in Keys order, then the extra keys in provider-list order.
  		get 
  		{
  			// A fresh writer on every read, so the result reflects only the current values.
  			var builder = new RedshiftProvider.ConnectionStringWriter();
  
  			// Keys yields display names such as "Use SSL"; lowercasing gives "use ssl", which
  			// TryGetValue still resolves because it deletes the space and tests "usessl".
  			foreach (string item in Keys)
  			{
  				string key = item.ToLowerInvariant ();
  				// ShouldSerialize comes from the base class and filters the keys, so only keys it
  				// reports as set reach the writer.
  				if (ShouldSerialize(key))
  				{
  					object value;
  
  					if (TryGetValue(key, out value))
  					{
  						// The value is read back through the indexer and formatted with the
  						// invariant culture, so a bool setting is written as "True" or "False" and
  						// Timeout as plain digits; the key written is the lowercased display name,
  						// e.g. "max rows".
  						builder.Append(key, this[key] == null ? null : Convert.ToString(this[key], System.Globalization.CultureInfo.InvariantCulture));
  					}
  				}
  			}
  
  			// Extra keys come after the documented ones, and only those that have an entry in
  			// UndocumentedProperties; "_persist_" keys are not in the provider list, so they never
  			// appear in the output.
  			foreach (var item in ProviderUndocumentedPropertyList)
  			{
  				string key = item.ToLowerInvariant ();
  				if (UndocumentedProperties.ContainsKey(key))
  				{
  					// Extra values are already strings and are passed to the writer as stored,
  					// with no culture formatting.
  					builder.Append(key, UndocumentedProperties[key]);
  				}
  			}
  
  			return builder.Build();
  		}
  		set 
  		{
  			// Null or empty input takes the else branch, which hands the value straight to the
  			// base class and so empties the builder.
  			if (!string.IsNullOrEmpty(value))
  			{
  				// KeyScanner yields one KeyEntry per pair until Next returns null; every pair is
  				// re-appended to a fresh ConnectionStringWriter, so the base class receives text
  				// in the writer's format rather than the caller's raw text.
  				var scanner = new RedshiftProvider.KeyScanner(value);
  				var builder = new RedshiftProvider.ConnectionStringWriter();
  				RedshiftProvider.KeyEntry entry;
  
  				while ((entry = scanner.Next()) != null)
  				{
  					builder.Append(entry.Key, entry.Value);
  				}
          // The base setter parses this rebuilt text and assigns each pair through this class's
          // indexer, which runs TrySetValue and so updates both the typed field and the base
          // dictionary.
          base.ConnectionString = builder.Build();
        }
        else {
          //Empty the builder
          base.ConnectionString = value;
        }
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="AllowPreparedStatement"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(true),
  	Category(""),
  	DisplayName("Allow Prepared Statement"),
  	Description("Prepare a query statement before its execution.")]
  	public bool AllowPreparedStatement {
  		get {
  			return _AllowPreparedStatement;        
  		}
  		// Stored in the base dictionary as "True" or "False" under "Allow Prepared Statement".
  		// TrySetValue reaches this setter through Convert.ToBoolean, so the text "false" turns it
  		// off while a word such as "no" throws FormatException; Clear and Remove reset it to true.
  		set {
  			_AllowPreparedStatement = value;
  			SetValue("Allow Prepared Statement", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="ConnectionLifeTime"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue("0"),
  	Category(""),
  	DisplayName("Connection Life Time"),
  	Description("The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.")]
  	public string ConnectionLifeTime {
  		get {
  			return _ConnectionLifeTime;        
  		}
  		// Kept as text; nothing here parses it, so a non-numeric value is stored as given. Clear
  		// and Remove reset it to "0".
  		set {
  			_ConnectionLifeTime = value;
  			SetValue("Connection Life Time", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="Database"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category("Authentication"),
  	DisplayName("Database"),
  	Description("The name of the Redshift database.")]
  	[MyBrowsable]
  	public string Database {
  		get {
  			return _Database;        
  		}
  		// Both "Database" and the normalized "database" address this setting; Remove resets it to
  		// an empty string.
  		set {
  			_Database = value;
  			SetValue("Database", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="FirewallPassword"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	PasswordPropertyText(true),
  	DefaultValue(""),
  	Category("Firewall"),
  	DisplayName("Firewall Password"),
  	Description("A password used to authenticate to a proxy-based firewall.")]
  	public string FirewallPassword {
  		get {
  			return _FirewallPassword;        
  		}
  		// PasswordPropertyText only changes how an editor displays the value; here it is stored
  		// and written out like any other string.
  		set {
  			_FirewallPassword = value;
  			SetValue("Firewall Password", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="FirewallPort"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category("Firewall"),
  	DisplayName("Firewall Port"),
  	Description("The TCP port for a proxy-based firewall.")]
  	public string FirewallPort {
  		get {
  			return _FirewallPort;        
  		}
  		// A string, not a number: "8080" and "abc" are stored alike, with no range check in this
  		// class.
  		set {
  			_FirewallPort = value;
  			SetValue("Firewall Port", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="FirewallServer"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category("Firewall"),
  	DisplayName("Firewall Server"),
  	Description("The name or IP address of a proxy-based firewall.")]
  	public string FirewallServer {
  		get {
  			return _FirewallServer;        
  		}
  		// Remove("Firewall Server") resets this to empty, while Remove("FirewallServer") matches
  		// no branch of Remove and returns false, because Remove only compares the spaced display
  		// names.
  		set {
  			_FirewallServer = value;
  			SetValue("Firewall Server", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="FirewallType"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue("NONE"),
  	CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5"),
  	TypeConverter(typeof(RedshiftConnectionStringBuilderConverter)),
  	Category("Firewall"),
  	DisplayName("Firewall Type"),
  	Description("The protocol used by a proxy-based firewall.")]
  	public string FirewallType {
  		get {
  			return _FirewallType;        
  		}
  		// CandidateValue and RedshiftConnectionStringBuilderConverter only shape editing; the
  		// setter stores any text, and Clear or Remove put back "NONE".
  		set {
  			_FirewallType = value;
  			SetValue("Firewall Type", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="FirewallUser"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category("Firewall"),
  	DisplayName("Firewall User"),
  	Description("The user name to use to authenticate with a proxy-based firewall.")]
  	public string FirewallUser {
  		get {
  			return _FirewallUser;        
  		}
  		// Reached by "FirewallUser", "Firewall User" or "firewalluser" through the indexer, since
  		// all three normalize to the same key.
  		set {
  			_FirewallUser = value;
  			SetValue("Firewall User", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="IdPPassword"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	PasswordPropertyText(true),
  	DefaultValue(""),
  	Category("Authentication"),
  	DisplayName("Id PPassword"),
  	Description("The password required for authentication with the Identity Provider.")]
  	public string IdPPassword {
  		get {
  			return _IdPPassword;        
  		}
  		// The display name "Id PPassword" normalizes to "idppassword", the same key TryGetValue
  		// and TrySetValue test, so the spaced and compact spellings reach this one field.
  		set {
  			_IdPPassword = value;
  			SetValue("Id PPassword", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="IdPType"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue("ADFS"),
  	Category("Authentication"),
  	DisplayName("Id PType"),
  	Description("Type of authentication service to run by Identity Provider.")]
  	public string IdPType {
  		get {
  			return _IdPType;        
  		}
  		// Defaults to "ADFS" after Clear or Remove; the setter accepts any string without checking
  		// it.
  		set {
  			_IdPType = value;
  			SetValue("Id PType", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="IdPUrl"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category("Authentication"),
  	DisplayName("Id PUrl"),
  	Description("The url value to connect Identity Provider.")]
  	public string IdPUrl {
  		get {
  			return _IdPUrl;        
  		}
  		// Stored as given; nothing in this class validates the text as a URL.
  		set {
  			_IdPUrl = value;
  			SetValue("Id PUrl", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="IdPUser"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category("Authentication"),
  	DisplayName("Id PUser"),
  	Description("The username used to authenticate with the Identity Provider IdPUrl .")]
  	public string IdPUser {
  		get {
  			return _IdPUser;        
  		}
  		// Display name "Id PUser" normalizes to "idpuser", matching the branch in TryGetValue and
  		// TrySetValue.
  		set {
  			_IdPUser = value;
  			SetValue("Id PUser", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="IgnoredSchemas"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category("Authentication"),
  	DisplayName("Ignored Schemas"),
  	Description("Visibility restriction filter which is used to hide the list of schemas by metadata quering. For example, 'information_schema, pg_catalog'. Schema names are case sensitive.")]
  	public string IgnoredSchemas {
  		get {
  			return _IgnoredSchemas;        
  		}
  		// Kept as one string exactly as given, commas included; no splitting into schema names
  		// happens here.
  		set {
  			_IgnoredSchemas = value;
  			SetValue("Ignored Schemas", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="Location"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor)),
  	DefaultValue("%APPDATA%\\CData\\Redshift Data Provider\\Schema"),
  	Category("Schema"),
  	DisplayName("Location"),
  	Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
  	public string Location {
  		get {
  			return _Location;        
  		}
  		// The default path contains an environment-variable token that this class stores
  		// unexpanded; Clear and Remove restore that same literal.
  		set {
  			_Location = value;
  			SetValue("Location", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="Logfile"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor)),
  	DefaultValue(""),
  	Category("Logging"),
  	DisplayName("Logfile"),
  	Description("A path to the log file.")]
  	public string Logfile {
  		get {
  			return _Logfile;        
  		}
  		// FileSelector only affects editing; the setter stores the path text without checking that
  		// it exists.
  		set {
  			_Logfile = value;
  			SetValue("Logfile", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="MaxLogFileCount"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue("-1"),
  	Category("Logging"),
  	DisplayName("Max Log File Count"),
  	Description("A string specifying the maximum file count of log files. When the limit is hit, a new log is created in the same folder with the date and time appended to the end and the oldest log file will be deleted.")]
  	public string MaxLogFileCount {
  		get {
  			return _MaxLogFileCount;        
  		}
  		// Kept as text; Clear and Remove reset it to "-1".
  		set {
  			_MaxLogFileCount = value;
  			SetValue("Max Log File Count", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="MaxLogFileSize"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue("100MB"),
  	Category("Logging"),
  	DisplayName("Max Log File Size"),
  	Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
  	public string MaxLogFileSize {
  		get {
  			return _MaxLogFileSize;        
  		}
  		// Kept as text such as "100MB"; no size parsing is done here, so the unit suffix is stored
  		// as typed.
  		set {
  			_MaxLogFileSize = value;
  			SetValue("Max Log File Size", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="MaxRows"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue("-1"),
  	Category(""),
  	DisplayName("Max Rows"),
  	Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
  	public string MaxRows {
  		get {
  			return _MaxRows;        
  		}
  		// Kept as text with default "-1"; nothing here converts it to a number.
  		set {
  			_MaxRows = value;
  			SetValue("Max Rows", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="Other"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category(""),
  	DisplayName("Other"),
  	Description("These hidden properties are used only in specific use cases.")]
  	public string Other {
  		get {
  			return _Other;        
  		}
  		// Stored as a single string under "Other"; this class does not break it into further keys.
  		set {
  			_Other = value;
  			SetValue("Other", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="Password"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	PasswordPropertyText(true),
  	DefaultValue(""),
  	Category("Authentication"),
  	DisplayName("Password"),
  	Description("The password required for authentication with the Amazon Redshift server.")]
  	[MyBrowsable]
  	public string Password {
  		get {
  			return _Password;        
  		}
  		// Displayed masked because of PasswordPropertyText, but the value is held and serialized
  		// as an ordinary string.
  		set {
  			_Password = value;
  			SetValue("Password", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="PoolIdleTimeout"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category(""),
  	DisplayName("Pool Idle Timeout"),
  	Description("The allowed idle time for a connection before it is closed.")]
  	public string PoolIdleTimeout {
  		get {
  			return _PoolIdleTimeout;        
  		}
  		// Empty by default; any text is stored, without a numeric check.
  		set {
  			_PoolIdleTimeout = value;
  			SetValue("Pool Idle Timeout", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="PoolMaxSize"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue("100"),
  	Category(""),
  	DisplayName("Pool Max Size"),
  	Description("The maximum connections in the pool.")]
  	public string PoolMaxSize {
  		get {
  			return _PoolMaxSize;        
  		}
  		// Default "100" after Clear or Remove, stored as text.
  		set {
  			_PoolMaxSize = value;
  			SetValue("Pool Max Size", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="PoolMinSize"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue("1"),
  	Category(""),
  	DisplayName("Pool Min Size"),
  	Description("The minimum number of connections in the pool.")]
  	public string PoolMinSize {
  		get {
  			return _PoolMinSize;        
  		}
  		// Default "1" after Clear or Remove, stored as text independently of PoolMaxSize.
  		set {
  			_PoolMinSize = value;
  			SetValue("Pool Min Size", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="PoolWaitTime"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category(""),
  	DisplayName("Pool Wait Time"),
  	Description("The max seconds to wait for an available connection.")]
  	public string PoolWaitTime {
  		get {
  			return _PoolWaitTime;        
  		}
  		set {
  			// Empty by default and kept as text under "Pool Wait Time".
  			_PoolWaitTime = value;
  			SetValue("Pool Wait Time", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="Port"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue("5439"),
  	Category("Authentication"),
  	DisplayName("Port"),
  	Description("The port number of the Amazon Redshift server.")]
  	[MyBrowsable]
  	public string Port {
  		get {
  			return _Port;        
  		}
  		// Kept as text with default "5439"; the indexer accepts "port" in any case.
  		set {
  			_Port = value;
  			SetValue("Port", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="QueryPassthrough"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(true),
  	Category(""),
  	DisplayName("Query Passthrough"),
  	Description("This option passes the query to the Amazon Redshift server as is.")]
  	public bool QueryPassthrough {
  		get {
  			return _QueryPassthrough;        
  		}
  		// Defaults to true; stored as "True" or "False" in the base dictionary.
  		set {
  			_QueryPassthrough = value;
  			SetValue("Query Passthrough", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="Readonly"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(false),
  	Category(""),
  	DisplayName("Readonly"),
  	Description("You can use this property to enforce read-only access to Redshift from the provider.")]
  	public bool Readonly {
  		get {
  			return _Readonly;        
  		}
  		// Defaults to false; TrySetValue converts with Convert.ToBoolean, so "TRUE" and "true"
  		// both set it.
  		set {
  			_Readonly = value;
  			SetValue("Readonly", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="RTK"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category(""),
  	DisplayName("RTK"),
  	Description("The runtime key used for licensing.")]
  	public string RTK {
  		get {
  			return _RTK;        
  		}
  		// Stored and serialized like any other string setting; "rtk" is its normalized key.
  		set {
  			_RTK = value;
  			SetValue("RTK", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="Server"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category("Authentication"),
  	DisplayName("Server"),
  	Description("The host name or IP address of the Redshift cluster.")]
  	[MyBrowsable]
  	public string Server {
  		get {
  			return _Server;        
  		}
  		// Empty by default; TryGetValue and TrySetValue find it under "server".
  		set {
  			_Server = value;
  			SetValue("Server", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="SSLClientCert"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor)),
  	DefaultValue(""),
  	Category("SSL"),
  	DisplayName("SSL Client Cert"),
  	Description("The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).")]
  	public string SSLClientCert {
  		get {
  			return _SSLClientCert;        
  		}
  		// MultilineStringEditor lets the value span lines in an editor; the setter stores the
  		// whole text as one value.
  		set {
  			_SSLClientCert = value;
  			SetValue("SSL Client Cert", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="SSLClientCertPassword"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	PasswordPropertyText(true),
  	DefaultValue(""),
  	Category("SSL"),
  	DisplayName("SSL Client Cert Password"),
  	Description("The password for the TLS/SSL client certificate.")]
  	public string SSLClientCertPassword {
  		get {
  			return _SSLClientCertPassword;        
  		}
  		// Stored as an ordinary string; PasswordPropertyText only affects display.
  		set {
  			_SSLClientCertPassword = value;
  			SetValue("SSL Client Cert Password", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="SSLClientCertSubject"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue("*"),
  	Category("SSL"),
  	DisplayName("SSL Client Cert Subject"),
  	Description("The subject of the TLS/SSL client certificate.")]
  	public string SSLClientCertSubject {
  		get {
  			return _SSLClientCertSubject;        
  		}
  		// Defaults to "*", which Clear and Remove restore.
  		set {
  			_SSLClientCertSubject = value;
  			SetValue("SSL Client Cert Subject", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="SSLClientCertType"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB"),
  	TypeConverter(typeof(RedshiftConnectionStringBuilderConverter)),
  	Category("SSL"),
  	DisplayName("SSL Client Cert Type"),
  	Description("The type of key store containing the TLS/SSL client certificate.")]
  	public string SSLClientCertType {
  		get {
  			return _SSLClientCertType;        
  		}
  		// The CandidateValue list is offered for editing only; the setter accepts and stores any
  		// string, and the default is empty.
  		set {
  			_SSLClientCertType = value;
  			SetValue("SSL Client Cert Type", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="SSLServerCert"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor)),
  	DefaultValue(""),
  	Category(""),
  	DisplayName("SSL Server Cert"),
  	Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
  	public string SSLServerCert {
  		get {
  			return _SSLServerCert;        
  		}
  		// Stored as one string, possibly multi-line through its editor; normalized key
  		// "sslservercert".
  		set {
  			_SSLServerCert = value;
  			SetValue("SSL Server Cert", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="Tables"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category("Schema"),
  	DisplayName("Tables"),
  	Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
  	public string Tables {
  		get {
  			return _Tables;        
  		}
  		// Kept as a single comma-separated string, not split here; normalized key "tables".
  		set {
  			_Tables = value;
  			SetValue("Tables", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="Timeout"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(10),
  	Category(""),
  	DisplayName("Timeout"),
  	Description("The (nonzero) value in seconds until the connection timeout error is thrown.")]
  	public int Timeout {
  		get {
  			return _Timeout;        
  		}
  		// The only int setting. TrySetValue uses Convert.ToInt32, so "30" gives 30, a null value
  		// gives 0 and "ten" throws FormatException; SetValue then stores the digits as text, e.g.
  		// 30 as "30".
  		set {
  			_Timeout = value;
  			SetValue("Timeout", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="TimeZone"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category(""),
  	DisplayName("Time Zone"),
  	Description("Set time zone for the current session.")]
  	public string TimeZone {
  		get {
  			return _TimeZone;        
  		}
  		// Display name "Time Zone" normalizes to "timezone"; stored as given.
  		set {
  			_TimeZone = value;
  			SetValue("Time Zone", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="UseConnectionPooling"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(false),
  	Category(""),
  	DisplayName("Use Connection Pooling"),
  	Description("This property enables connection pooling.")]
  	public bool UseConnectionPooling {
  		get {
  			return _UseConnectionPooling;        
  		}
  		// Defaults to false; stored as "True" or "False" under "Use Connection Pooling".
  		set {
  			_UseConnectionPooling = value;
  			SetValue("Use Connection Pooling", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="User"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category("Authentication"),
  	DisplayName("User"),
  	Description("The username used to authenticate with the Amazon Redshift Server .")]
  	[MyBrowsable]
  	public string User {
  		get {
  			return _User;        
  		}
  		// The class's DefaultProperty; display name and normalized key are both plain
  		// "User"/"user".
  		set {
  			_User = value;
  			SetValue("User", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="UseSSL"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(false),
  	Category("Authentication"),
  	DisplayName("Use SSL"),
  	Description("This field sets whether SSL is enabled.")]
  	public bool UseSSL {
  		get {
  			return _UseSSL;        
  		}
  		// Display name "Use SSL" normalizes to "usessl"; defaults to false.
  		set {
  			_UseSSL = value;
  			SetValue("Use SSL", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="Verbosity"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue("1"),
  	Category("Logging"),
  	DisplayName("Verbosity"),
  	Description("The verbosity level that determines the amount of detail included in the log file.")]
  	public string Verbosity {
  		get {
  			return _Verbosity;        
  		}
  		// Kept as text with default "1"; no range check here.
  		set {
  			_Verbosity = value;
  			SetValue("Verbosity", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="Views"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category("Schema"),
  	DisplayName("Views"),
  	Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
  	public string Views {
  		get {
  			return _Views;        
  		}
  		// Kept as a single comma-separated string as given; normalized key "views".
  		set {
  			_Views = value;
  			SetValue("Views", value);
  		}
  	}

  	/// <include file='RedshiftConnectionStringBuilder.xml' path='docs/property[@name="Visibility"]/value/*' />
  	[RefreshProperties(RefreshProperties.All),
  	DefaultValue(""),
  	Category("Authentication"),
  	DisplayName("Visibility"),
  	Description("Visibility restrictions used to filter exposed metadata for tables with privileges granted to them for current user. For example 'SELECT,INSERT' filter is restricting metatdata visibility only for those tables which may be accessed by current user for SELECT and INSERT opearations. Supported privilege values are SELECT, INSERT, UPDATE, DELETE, REFERENCES.")]
  	public string Visibility {
  		get {
  			return _Visibility;        
  		}
  		// Stored as one string such as "SELECT,INSERT"; this class does not check the privilege
  		// names.
  		set {
  			_Visibility = value;
  			SetValue("Visibility", value);
  		}
  	}

      /// <include file='RedshiftConnectionStringBuilder.xml' path='docs/members[@name="index"]/InternalUse/*'/>
    public override object this[string key] {
      // Lookups go through TryGetValue, so any spelling that normalizes to a known key works; an
      // unknown key throws ArgumentException rather than returning null. A provider-list key that
      // was never set returns null.
      get {
        object value = null;
        if (TryGetValue(key, out value)) return value;
        else throw InvalidKeyword(key);
      }
      // Assignment goes through TrySetValue; keys it does not recognize, including "_persist_"
      // keys, throw the ArgumentException built by InvalidKeyword.
      set {
        if (!TrySetValue(key, value)) {
          throw InvalidKeyword(key);
        }
      }
    }

      /// <include file='RedshiftConnectionStringBuilder.xml' path='docs/members[@name="clear"]/InternalUse/*'/>
    public override void Clear() {
      // Each value here matches the property's DefaultValue attribute and the reset in Remove; a
      // new setting needs the same default in all three places to stay consistent.
      _AllowPreparedStatement = true;
      _ConnectionLifeTime = "0";
      _Database = "";
      _FirewallPassword = "";
      _FirewallPort = "";
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _IdPPassword = "";
      _IdPType = "ADFS";
      _IdPUrl = "";
      _IdPUser = "";
      _IgnoredSchemas = "";
      _Location = "%APPDATA%\\CData\\Redshift Data Provider\\Schema";
      _Logfile = "";
      _MaxLogFileCount = "-1";
      _MaxLogFileSize = "100MB";
      _MaxRows = "-1";
      _Other = "";
      _Password = "";
      _PoolIdleTimeout = "";
      _PoolMaxSize = "100";
      _PoolMinSize = "1";
      _PoolWaitTime = "";
      _Port = "5439";
      _QueryPassthrough = true;
      _Readonly = false;
      _RTK = "";
      _Server = "";
      _SSLClientCert = "";
      _SSLClientCertPassword = "";
      _SSLClientCertSubject = "*";
      _SSLClientCertType = "";
      _SSLServerCert = "";
      _Tables = "";
      _Timeout = 10;
      _TimeZone = "";
      _UseConnectionPooling = false;
      _User = "";
      _UseSSL = false;
      _Verbosity = "1";
      _Views = "";
      _Visibility = "";
      // Drops every extra-key value; the provider list itself is kept, since its contents are
      // fixed.
      _undocumentedProperties = null;
      // base.Clear empties the string values kept by the base class, while the typed fields above
      // keep their defaults.
      base.Clear();
    }

      /// <include file='RedshiftConnectionStringBuilder.xml' path='docs/members[@name="keys"]/InternalUse/*'/>
    public override System.Collections.ICollection Keys {
      // Returns display names with spaces, not the compact property names, and never includes
      // provider-list keys.
      get {
        // Built on the first read and reused afterwards.
        if (_validKeyWords == null) {
          var arrayList = new System.Collections.Generic.List<string>(); 
          arrayList.Add("Allow Prepared Statement");
          arrayList.Add("Connection Life Time");
          arrayList.Add("Database");
          arrayList.Add("Firewall Password");
          arrayList.Add("Firewall Port");
          arrayList.Add("Firewall Server");
          arrayList.Add("Firewall Type");
          arrayList.Add("Firewall User");
          arrayList.Add("Id PPassword");
          arrayList.Add("Id PType");
          arrayList.Add("Id PUrl");
          arrayList.Add("Id PUser");
          arrayList.Add("Ignored Schemas");
          arrayList.Add("Location");
          arrayList.Add("Logfile");
          arrayList.Add("Max Log File Count");
          arrayList.Add("Max Log File Size");
          arrayList.Add("Max Rows");
          arrayList.Add("Other");
          arrayList.Add("Password");
          arrayList.Add("Pool Idle Timeout");
          arrayList.Add("Pool Max Size");
          arrayList.Add("Pool Min Size");
          arrayList.Add("Pool Wait Time");
          arrayList.Add("Port");
          arrayList.Add("Query Passthrough");
          arrayList.Add("Readonly");
          arrayList.Add("RTK");
          arrayList.Add("Server");
          arrayList.Add("SSL Client Cert");
          arrayList.Add("SSL Client Cert Password");
          arrayList.Add("SSL Client Cert Subject");
          arrayList.Add("SSL Client Cert Type");
          arrayList.Add("SSL Server Cert");
          arrayList.Add("Tables");
          arrayList.Add("Timeout");
          arrayList.Add("Time Zone");
          arrayList.Add("Use Connection Pooling");
          arrayList.Add("User");
          arrayList.Add("Use SSL");
          arrayList.Add("Verbosity");
          arrayList.Add("Views");
          arrayList.Add("Visibility");
          // Wrapped in a ReadOnlyCollection over an array so callers cannot change the cached
          // list.
          _validKeyWords = new System.Collections.ObjectModel.ReadOnlyCollection<string>(arrayList.ToArray());
        }
        return _validKeyWords;
      }
    }

      /// <include file='RedshiftConnectionStringBuilder.xml' path='docs/members[@name="remove"]/InternalUse/*'/>
    public override bool Remove(string key) {
      // Matches only the spaced display name, case-insensitively: Remove("use ssl") works,
      // Remove("UseSSL") does not. A branch succeeds only if base.Remove also finds the key, and
      // then the field returns to its default; if base.Remove returns false the chain moves on, no
      // later name matches, and the method returns false.
      if (0 == _comparer.Compare("Allow Prepared Statement", key) && base.Remove(key)) {
        _AllowPreparedStatement = true;
        return true;
      }else if (0 == _comparer.Compare("Connection Life Time", key) && base.Remove(key)) {
        _ConnectionLifeTime = "0";
        return true;
      }else if (0 == _comparer.Compare("Database", key) && base.Remove(key)) {
        _Database = "";
        return true;
      }else if (0 == _comparer.Compare("Firewall Password", key) && base.Remove(key)) {
        _FirewallPassword = "";
        return true;
      }else if (0 == _comparer.Compare("Firewall Port", key) && base.Remove(key)) {
        _FirewallPort = "";
        return true;
      }else if (0 == _comparer.Compare("Firewall Server", key) && base.Remove(key)) {
        _FirewallServer = "";
        return true;
      }else if (0 == _comparer.Compare("Firewall Type", key) && base.Remove(key)) {
        _FirewallType = "NONE";
        return true;
      }else if (0 == _comparer.Compare("Firewall User", key) && base.Remove(key)) {
        _FirewallUser = "";
        return true;
      }else if (0 == _comparer.Compare("Id PPassword", key) && base.Remove(key)) {
        _IdPPassword = "";
        return true;
      }else if (0 == _comparer.Compare("Id PType", key) && base.Remove(key)) {
        _IdPType = "ADFS";
        return true;
      }else if (0 == _comparer.Compare("Id PUrl", key) && base.Remove(key)) {
        _IdPUrl = "";
        return true;
      }else if (0 == _comparer.Compare("Id PUser", key) && base.Remove(key)) {
        _IdPUser = "";
        return true;
      }else if (0 == _comparer.Compare("Ignored Schemas", key) && base.Remove(key)) {
        _IgnoredSchemas = "";
        return true;
      }else if (0 == _comparer.Compare("Location", key) && base.Remove(key)) {
        _Location = "%APPDATA%\\CData\\Redshift Data Provider\\Schema";
        return true;
      }else if (0 == _comparer.Compare("Logfile", key) && base.Remove(key)) {
        _Logfile = "";
        return true;
      }else if (0 == _comparer.Compare("Max Log File Count", key) && base.Remove(key)) {
        _MaxLogFileCount = "-1";
        return true;
      }else if (0 == _comparer.Compare("Max Log File Size", key) && base.Remove(key)) {
        _MaxLogFileSize = "100MB";
        return true;
      }else if (0 == _comparer.Compare("Max Rows", key) && base.Remove(key)) {
        _MaxRows = "-1";
        return true;
      }else if (0 == _comparer.Compare("Other", key) && base.Remove(key)) {
        _Other = "";
        return true;
      }else if (0 == _comparer.Compare("Password", key) && base.Remove(key)) {
        _Password = "";
        return true;
      }else if (0 == _comparer.Compare("Pool Idle Timeout", key) && base.Remove(key)) {
        _PoolIdleTimeout = "";
        return true;
      }else if (0 == _comparer.Compare("Pool Max Size", key) && base.Remove(key)) {
        _PoolMaxSize = "100";
        return true;
      }else if (0 == _comparer.Compare("Pool Min Size", key) && base.Remove(key)) {
        _PoolMinSize = "1";
        return true;
      }else if (0 == _comparer.Compare("Pool Wait Time", key) && base.Remove(key)) {
        _PoolWaitTime = "";
        return true;
      }else if (0 == _comparer.Compare("Port", key) && base.Remove(key)) {
        _Port = "5439";
        return true;
      }else if (0 == _comparer.Compare("Query Passthrough", key) && base.Remove(key)) {
        _QueryPassthrough = true;
        return true;
      }else if (0 == _comparer.Compare("Readonly", key) && base.Remove(key)) {
        _Readonly = false;
        return true;
      }else if (0 == _comparer.Compare("RTK", key) && base.Remove(key)) {
        _RTK = "";
        return true;
      }else if (0 == _comparer.Compare("Server", key) && base.Remove(key)) {
        _Server = "";
        return true;
      }else if (0 == _comparer.Compare("SSL Client Cert", key) && base.Remove(key)) {
        _SSLClientCert = "";
        return true;
      }else if (0 == _comparer.Compare("SSL Client Cert Password", key) && base.Remove(key)) {
        _SSLClientCertPassword = "";
        return true;
      }else if (0 == _comparer.Compare("SSL Client Cert Subject", key) && base.Remove(key)) {
        _SSLClientCertSubject = "*";
        return true;
      }else if (0 == _comparer.Compare("SSL Client Cert Type", key) && base.Remove(key)) {
        _SSLClientCertType = "";
        return true;
      }else if (0 == _comparer.Compare("SSL Server Cert", key) && base.Remove(key)) {
        _SSLServerCert = "";
        return true;
      }else if (0 == _comparer.Compare("Tables", key) && base.Remove(key)) {
        _Tables = "";
        return true;
      }else if (0 == _comparer.Compare("Timeout", key) && base.Remove(key)) {
        _Timeout = 10;
        return true;
      }else if (0 == _comparer.Compare("Time Zone", key) && base.Remove(key)) {
        _TimeZone = "";
        return true;
      }else if (0 == _comparer.Compare("Use Connection Pooling", key) && base.Remove(key)) {
        _UseConnectionPooling = false;
        return true;
      }else if (0 == _comparer.Compare("User", key) && base.Remove(key)) {
        _User = "";
        return true;
      }else if (0 == _comparer.Compare("Use SSL", key) && base.Remove(key)) {
        _UseSSL = false;
        return true;
      }else if (0 == _comparer.Compare("Verbosity", key) && base.Remove(key)) {
        _Verbosity = "1";
        return true;
      }else if (0 == _comparer.Compare("Views", key) && base.Remove(key)) {
        _Views = "";
        return true;
      }else if (0 == _comparer.Compare("Visibility", key) && base.Remove(key)) {
        _Visibility = "";
        return true;
      }else{
        // Unknown keys, compact spellings and provider-list keys all end here; values in
        // UndocumentedProperties are not touched by Remove.
        return false;
      }
    }

      /// <include file='RedshiftConnectionStringBuilder.xml' path='docs/members[@name="contains"]/InternalUse/*'/>
    public override bool ContainsKey(string keyword) {
      // Accepts the compact and spaced spelling of each documented setting, case-insensitively,
      // and returns true whether or not a value has been set. Where both spellings are the same
      // word, both sides test the same string.
      if (0 == _comparer.Compare(keyword, "AllowPreparedStatement") || 0 == _comparer.Compare(keyword, "Allow Prepared Statement")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "ConnectionLifeTime") || 0 == _comparer.Compare(keyword, "Connection Life Time")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "Database") || 0 == _comparer.Compare(keyword, "Database")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "FirewallPassword") || 0 == _comparer.Compare(keyword, "Firewall Password")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "FirewallPort") || 0 == _comparer.Compare(keyword, "Firewall Port")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "FirewallServer") || 0 == _comparer.Compare(keyword, "Firewall Server")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "FirewallType") || 0 == _comparer.Compare(keyword, "Firewall Type")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "FirewallUser") || 0 == _comparer.Compare(keyword, "Firewall User")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "IdPPassword") || 0 == _comparer.Compare(keyword, "Id PPassword")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "IdPType") || 0 == _comparer.Compare(keyword, "Id PType")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "IdPUrl") || 0 == _comparer.Compare(keyword, "Id PUrl")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "IdPUser") || 0 == _comparer.Compare(keyword, "Id PUser")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "IgnoredSchemas") || 0 == _comparer.Compare(keyword, "Ignored Schemas")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "Location") || 0 == _comparer.Compare(keyword, "Location")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "Logfile") || 0 == _comparer.Compare(keyword, "Logfile")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "MaxLogFileCount") || 0 == _comparer.Compare(keyword, "Max Log File Count")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "MaxLogFileSize") || 0 == _comparer.Compare(keyword, "Max Log File Size")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "MaxRows") || 0 == _comparer.Compare(keyword, "Max Rows")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "Other") || 0 == _comparer.Compare(keyword, "Other")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "Password") || 0 == _comparer.Compare(keyword, "Password")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "PoolIdleTimeout") || 0 == _comparer.Compare(keyword, "Pool Idle Timeout")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "PoolMaxSize") || 0 == _comparer.Compare(keyword, "Pool Max Size")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "PoolMinSize") || 0 == _comparer.Compare(keyword, "Pool Min Size")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "PoolWaitTime") || 0 == _comparer.Compare(keyword, "Pool Wait Time")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "Port") || 0 == _comparer.Compare(keyword, "Port")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "QueryPassthrough") || 0 == _comparer.Compare(keyword, "Query Passthrough")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "Readonly") || 0 == _comparer.Compare(keyword, "Readonly")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "RTK") || 0 == _comparer.Compare(keyword, "RTK")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "Server") || 0 == _comparer.Compare(keyword, "Server")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "SSLClientCert") || 0 == _comparer.Compare(keyword, "SSL Client Cert")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "SSLClientCertPassword") || 0 == _comparer.Compare(keyword, "SSL Client Cert Password")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "SSLClientCertSubject") || 0 == _comparer.Compare(keyword, "SSL Client Cert Subject")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "SSLClientCertType") || 0 == _comparer.Compare(keyword, "SSL Client Cert Type")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "SSLServerCert") || 0 == _comparer.Compare(keyword, "SSL Server Cert")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "Tables") || 0 == _comparer.Compare(keyword, "Tables")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "Timeout") || 0 == _comparer.Compare(keyword, "Timeout")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "TimeZone") || 0 == _comparer.Compare(keyword, "Time Zone")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "UseConnectionPooling") || 0 == _comparer.Compare(keyword, "Use Connection Pooling")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "User") || 0 == _comparer.Compare(keyword, "User")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "UseSSL") || 0 == _comparer.Compare(keyword, "Use SSL")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "Verbosity") || 0 == _comparer.Compare(keyword, "Verbosity")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "Views") || 0 == _comparer.Compare(keyword, "Views")) {
        return true;
      }else if (0 == _comparer.Compare(keyword, "Visibility") || 0 == _comparer.Compare(keyword, "Visibility")) {
        return true;
      }else{
        // Any other keyword is left to the base class.
        return base.ContainsKey(keyword);
      }
    }

    /// <summary>
    /// Builds the ArgumentException but does not throw it; callers throw the result, and the
    /// message names the keyword exactly as the caller passed it, before normalization.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(RedshiftProvider.ErrorFactory.Format("Keyword not supported: '{0}'", new object[] { keyword }));
    }

    /// <summary>
    /// Matches runs of whitespace; TryGetValue and TrySetValue delete them so "Use  SSL" and
    /// "UseSSL" become the same key. Shared by all instances.
    /// </summary>
    private static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex (@"\s+");

    /// <summary>
    /// Writes through the base indexer, not this class's, so no normalization or TrySetValue runs a
    /// second time. Values become text with Convert.ToString: true becomes "True", 10 becomes "10";
    /// a null value is passed on as null.
    /// </summary>
    private void SetValue(string key, object value)
    {
      base[key] = value == null ? null : Convert.ToString(value);
    }
      /// <include file='RedshiftConnectionStringBuilder.xml' path='docs/members[@name="trygetvalue"]/InternalUse/*'/>
    public override bool TryGetValue(string key, out object value) {

    	// Normalizes the key first: "Max Log File Size" becomes "maxlogfilesize". A null key makes
    	// Regex.Replace throw ArgumentNullException before any lookup.
    	key = regex.Replace (key, string.Empty).ToLowerInvariant ();
    			
      // The out value has to be assigned on every path; it stays null for keys that are not found.
      value = null;
      // Each branch returns the typed value, so bool settings and Timeout come back as bool and
      // int rather than as the strings held in the base dictionary.
      if (0 == _comparer.Compare(key, "allowpreparedstatement")) {
        value = AllowPreparedStatement;
        return true;
      }else if (0 == _comparer.Compare(key, "connectionlifetime")) {
        value = ConnectionLifeTime;
        return true;
      }else if (0 == _comparer.Compare(key, "database")) {
        value = Database;
        return true;
      }else if (0 == _comparer.Compare(key, "firewallpassword")) {
        value = FirewallPassword;
        return true;
      }else if (0 == _comparer.Compare(key, "firewallport")) {
        value = FirewallPort;
        return true;
      }else if (0 == _comparer.Compare(key, "firewallserver")) {
        value = FirewallServer;
        return true;
      }else if (0 == _comparer.Compare(key, "firewalltype")) {
        value = FirewallType;
        return true;
      }else if (0 == _comparer.Compare(key, "firewalluser")) {
        value = FirewallUser;
        return true;
      }else if (0 == _comparer.Compare(key, "idppassword")) {
        value = IdPPassword;
        return true;
      }else if (0 == _comparer.Compare(key, "idptype")) {
        value = IdPType;
        return true;
      }else if (0 == _comparer.Compare(key, "idpurl")) {
        value = IdPUrl;
        return true;
      }else if (0 == _comparer.Compare(key, "idpuser")) {
        value = IdPUser;
        return true;
      }else if (0 == _comparer.Compare(key, "ignoredschemas")) {
        value = IgnoredSchemas;
        return true;
      }else if (0 == _comparer.Compare(key, "location")) {
        value = Location;
        return true;
      }else if (0 == _comparer.Compare(key, "logfile")) {
        value = Logfile;
        return true;
      }else if (0 == _comparer.Compare(key, "maxlogfilecount")) {
        value = MaxLogFileCount;
        return true;
      }else if (0 == _comparer.Compare(key, "maxlogfilesize")) {
        value = MaxLogFileSize;
        return true;
      }else if (0 == _comparer.Compare(key, "maxrows")) {
        value = MaxRows;
        return true;
      }else if (0 == _comparer.Compare(key, "other")) {
        value = Other;
        return true;
      }else if (0 == _comparer.Compare(key, "password")) {
        value = Password;
        return true;
      }else if (0 == _comparer.Compare(key, "poolidletimeout")) {
        value = PoolIdleTimeout;
        return true;
      }else if (0 == _comparer.Compare(key, "poolmaxsize")) {
        value = PoolMaxSize;
        return true;
      }else if (0 == _comparer.Compare(key, "poolminsize")) {
        value = PoolMinSize;
        return true;
      }else if (0 == _comparer.Compare(key, "poolwaittime")) {
        value = PoolWaitTime;
        return true;
      }else if (0 == _comparer.Compare(key, "port")) {
        value = Port;
        return true;
      }else if (0 == _comparer.Compare(key, "querypassthrough")) {
        value = QueryPassthrough;
        return true;
      }else if (0 == _comparer.Compare(key, "readonly")) {
        value = Readonly;
        return true;
      }else if (0 == _comparer.Compare(key, "rtk")) {
        value = RTK;
        return true;
      }else if (0 == _comparer.Compare(key, "server")) {
        value = Server;
        return true;
      }else if (0 == _comparer.Compare(key, "sslclientcert")) {
        value = SSLClientCert;
        return true;
      }else if (0 == _comparer.Compare(key, "sslclientcertpassword")) {
        value = SSLClientCertPassword;
        return true;
      }else if (0 == _comparer.Compare(key, "sslclientcertsubject")) {
        value = SSLClientCertSubject;
        return true;
      }else if (0 == _comparer.Compare(key, "sslclientcerttype")) {
        value = SSLClientCertType;
        return true;
      }else if (0 == _comparer.Compare(key, "sslservercert")) {
        value = SSLServerCert;
        return true;
      }else if (0 == _comparer.Compare(key, "tables")) {
        value = Tables;
        return true;
      }else if (0 == _comparer.Compare(key, "timeout")) {
        value = Timeout;
        return true;
      }else if (0 == _comparer.Compare(key, "timezone")) {
        value = TimeZone;
        return true;
      }else if (0 == _comparer.Compare(key, "useconnectionpooling")) {
        value = UseConnectionPooling;
        return true;
      }else if (0 == _comparer.Compare(key, "user")) {
        value = User;
        return true;
      }else if (0 == _comparer.Compare(key, "usessl")) {
        value = UseSSL;
        return true;
      }else if (0 == _comparer.Compare(key, "verbosity")) {
        value = Verbosity;
        return true;
      }else if (0 == _comparer.Compare(key, "views")) {
        value = Views;
        return true;
      }else if (0 == _comparer.Compare(key, "visibility")) {
        value = Visibility;
        return true;
      }else if (ProviderUndocumentedPropertyList.Contains(key)) {
        if (UndocumentedProperties.ContainsKey(key)) {
          value = UndocumentedProperties[key];
        } else {
          value = null;
        }
        return true;
      } else if (key.StartsWith("_persist_")) {
        // The value parameter was set to null at the start of this method, so the entry is stored
        // as a null string under the key, the first time it is looked up.
        if (!UndocumentedProperties.ContainsKey(key)) {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
        // Any key that starts with "_persist_" after normalization is reported as present. Such
        // keys are not in the provider list, so TrySetValue rejects them and the ConnectionString
        // getter never writes them.
        return true;
      } else return false;
    }

    /// <summary>
    /// Created on first access so a builder with no extra keys holds no dictionary; internal, so
    /// code elsewhere in the assembly can read and add entries directly.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties
    {
      get {
        if (_undocumentedProperties == null)
        {
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// Filled on first access and kept for the builder's lifetime; Clear leaves it in place.
    /// </summary>
    private List<string> ProviderUndocumentedPropertyList
    {
      get {
        if (_providerUndocumentedPropertyList == null)
        {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return _providerUndocumentedPropertyList;
      }
    }

    /// <summary>
    /// Returns a new list on each call. Every name is lowercase with no spaces so it matches a key
    /// after normalization; a name added here in another form would never match in TryGetValue or
    /// TrySetValue.
    /// </summary>
    private static System.Collections.Generic.List<string> GetDefaultUndocumentedPropertyList()
    {
      return new System.Collections.Generic.List<string>(new string[] {
        "allowloadlocalinfile",
        "allowlocalinfile",
        "allowreadonlycolumnsinupdate",
        "autocache",
        "batchsize",
        "booleanasbit",
        "booleancolumnsize",
        "cachecommandtimeout",
        "cacheconnection",
        "cachedriver",
        "cachelocation",
        "cachemetadata",
        "cacheoptions",
        "cacheprovider",
        "cacheschema",
        "cachestatusconnection",
        "cachestatusprovider",
        "cachetolerance",
        "cachetransactionsize",
        "callbackurl",
        "charset",
        "checkpromptmode",
        "class",
        "clientculture",
        "connectonopen",
        "connecttimeout",
        "contentbidiformatstr",
        "convertdatetimetogmt",
        "culture",
        "datestringformat",
        "datetimestringformat",
        "defaultcolumnsize",
        "defaultdecimalprecision",
        "defaultdecimalscale",
        "defaultdomain",
        "defaulttimestampscale",
        "directquerylimit",
        "disabletelemetry",
        "driver",
        "emptydatevalue",
        "enableforeignkeydetection",
        "enableloosecriteriaevaluation",
        "enablemultipesyncs",
        "enablepowerbicriteriamodifier",
        "encalgo",
        "enciv",
        "enckey",
        "enckeylen",
        "excludeembeddedschemas",
        "executestoredprocforschema",
        "hideconnectionstringinlog",
        "ignoretypeerrors",
        "ignoretypes",
        "includedualtable",
        "includesynonyms",
        "jar",
        "jdbcdriverclassname",
        "jdbcurl",
        "limitkeysize",
        "logprefix",
        "maptoint",
        "maptolongvarchar",
        "maptowvarchar",
        "maximumcolumnsize",
        "maxkeycolumnsize",
        "maxprecision",
        "maxthreads",
        "metadatabidiformatstr",
        "minimumdatetime",
        "oauthtokenleasetime",
        "odadriverclass",
        "odajndiname",
        "odapassword",
        "odapropertyconfigid",
        "odaurl",
        "odauser",
        "oemkey",
        "offline",
        "preferreddateformats",
        "preloaddatalocation",
        "prompt",
        "querycache",
        "remarksreporting",
        "replaceinvaliddateswithnull",
        "replaceinvalidtypeswithnull",
        "replicateignoredeletederrors",
        "replicateinterval",
        "replicatestartdate",
        "returncatalog",
        "returnschema",
        "returnviewsastables",
        "schemacacheduration",
        "selectmethod",
        "setbigstringtryclob",
        "sslcert",
        "supportaccesslinkedmode",
        "throwskeynotfound",
        "timestringformat",
        "transactionasbatch",
        "uppercaseidentifiers",
        "url",
        "usecacheinaccesslinkedmode",
        "username",
        "validatestoredprocedureparameters",
      });
    }

    /// <summary>
    /// Mirrors TryGetValue: same normalization and branch order, with each branch converting the
    /// value to the property's type and assigning through the property, so SetValue also updates
    /// the base dictionary.
    /// </summary>
    private bool TrySetValue(string key, object value) {

    	// Normalized exactly as in TryGetValue, so any key accepted here can be read back through
    	// the indexer.
    	key = regex.Replace (key, string.Empty).ToLowerInvariant ();
    			
      if (0 == _comparer.Compare(key, "allowpreparedstatement")) {
        // Convert.ToBoolean accepts "true" or "false" in any case, surrounding whitespace allowed;
        // a null value gives false and other words throw FormatException.
        AllowPreparedStatement = Convert.ToBoolean(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "connectionlifetime")) {
        // Convert.ToString turns a null value into an empty string, so assigning null through the
        // indexer leaves "" in the field rather than null.
        ConnectionLifeTime = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "database")) {
        Database = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "firewallpassword")) {
        FirewallPassword = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "firewallport")) {
        FirewallPort = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "firewallserver")) {
        FirewallServer = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "firewalltype")) {
        FirewallType = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "firewalluser")) {
        FirewallUser = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "idppassword")) {
        IdPPassword = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "idptype")) {
        IdPType = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "idpurl")) {
        IdPUrl = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "idpuser")) {
        IdPUser = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "ignoredschemas")) {
        IgnoredSchemas = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "location")) {
        Location = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "logfile")) {
        Logfile = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "maxlogfilecount")) {
        MaxLogFileCount = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "maxlogfilesize")) {
        MaxLogFileSize = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "maxrows")) {
        MaxRows = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "other")) {
        Other = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "password")) {
        Password = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "poolidletimeout")) {
        PoolIdleTimeout = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "poolmaxsize")) {
        PoolMaxSize = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "poolminsize")) {
        PoolMinSize = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "poolwaittime")) {
        PoolWaitTime = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "port")) {
        Port = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "querypassthrough")) {
        QueryPassthrough = Convert.ToBoolean(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "readonly")) {
        Readonly = Convert.ToBoolean(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "rtk")) {
        RTK = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "server")) {
        Server = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "sslclientcert")) {
        SSLClientCert = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "sslclientcertpassword")) {
        SSLClientCertPassword = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "sslclientcertsubject")) {
        SSLClientCertSubject = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "sslclientcerttype")) {
        SSLClientCertType = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "sslservercert")) {
        SSLServerCert = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "tables")) {
        Tables = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "timeout")) {
        // Convert.ToInt32 parses text with the current culture; "15" gives 15, while an empty
        // string throws FormatException.
        Timeout = Convert.ToInt32(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "timezone")) {
        TimeZone = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "useconnectionpooling")) {
        UseConnectionPooling = Convert.ToBoolean(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "user")) {
        User = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "usessl")) {
        UseSSL = Convert.ToBoolean(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "verbosity")) {
        Verbosity = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "views")) {
        Views = Convert.ToString(value);
        return true;
      }else if( 0 == _comparer.Compare(key, "visibility")) {
        Visibility = Convert.ToString(value);
        return true;
      }else if (ProviderUndocumentedPropertyList.Contains(key)) {
        if (UndocumentedProperties.ContainsKey(key)) {
          UndocumentedProperties[key] = Convert.ToString(value);
        } else {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
        return true;
      } else return false;
    }
  }
}
