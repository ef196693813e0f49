using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Data.Common;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using SqlFunctions;

namespace System.Data.CData.Snowflake
{
  /// <summary>
  /// Fields hold the values that every getter returns. The base store is written only by SetValue,
  /// and every setter calls it right after writing its field. So a field differs from its default
  /// only after a setter has put the matching display key into the base store, and Remove and the
  /// ConnectionString getter both rely on that. DefaultProperty makes Url the property a property
  /// grid selects first, and the class-level TypeConverter is the one the grid asks for this
  /// object's property list.
  /// </summary>
  [TypeConverter(typeof(SnowflakeConnectionStringBuilderPropertySorter))]
  [DefaultProperty("Url")]
  public class SnowflakeConnectionStringBuilder : DbConnectionStringBuilder
  {
    /// <summary>
    /// Chains to the string constructor with an empty string, so Clear still assigns every default
    /// and the empty text takes the IsNullOrEmpty branch of the ConnectionString setter without any
    /// parsing.
    /// </summary>
    public SnowflakeConnectionStringBuilder() : this("") { }

    /// <summary>
    /// Cache for Keys, built on the first read and then shared for the life of the instance. Clear
    /// leaves it alone because the list of display names is fixed.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// OrdinalIgnoreCase is the comparer behind every name test in Remove, ContainsKey, TryGetValue
    /// and TrySetValue. Ordinal comparison keeps matching independent of the current culture, so
    /// "SSOIDP" and "ssoidp" compare equal on any machine.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Clear has to run first because the backing fields have no initializers; it gives each one
    /// its default before the text is applied, and settings absent from connString keep those
    /// defaults. For example, once "Timeout=30" reaches the indexer, TrySetValue turns it into
    /// Timeout = 30 and SetValue stores "Timeout" -&gt; "30" in the base store, while every other
    /// field stays as Clear left it.
    /// </summary>
    public SnowflakeConnectionStringBuilder(string connString)
    {
      Clear();
      ConnectionString = connString;
    }
    /// <summary>
    /// Declared without override, so it hides the base ConnectionString. Code that holds this
    /// object through a DbConnectionStringBuilder reference reaches the base getter and setter
    /// instead of these.
    /// </summary>
    public string ConnectionString
    {
      get
      {
        // Collects key/value pairs; Build turns them into the final text once both loops have
        // finished.
        ConnectionStringWriter csBuilder = new ConnectionStringWriter();
        // Walks the fixed display names in Keys order, so the output lists the set settings from
        // Account through Warehouse in that order, whatever order they were assigned in.
        foreach (string key in Keys)
        {
          // Lowercasing keeps the spaces, giving for example "async query timeout".
          // ShouldSerialize looks this up in the base store, whose keyword match ignores case, and
          // TryGetValue strips the spaces itself. One string therefore serves both calls and is
          // also the key written to the output.
          string lowerInvariantKey = key.ToLowerInvariant();
          // ShouldSerialize is false for any setting not assigned since the last Clear, so
          // untouched defaults stay out of the text. TryGetValue succeeds for every name in Keys,
          // so the first test alone decides.
          if (ShouldSerialize(lowerInvariantKey) && TryGetValue(lowerInvariantKey, out object val))
          {
            // Reads through the indexer, which boxes ints and bools, then formats with the
            // invariant culture: the default AsyncQueryTimeout becomes "300" and a true AutoCache
            // becomes "True". A null property value is passed on as null instead of being
            // converted.
            csBuilder.Append(lowerInvariantKey, this[lowerInvariantKey] == null ? null : Convert.ToString(this[lowerInvariantKey], System.Globalization.CultureInfo.InvariantCulture));
          }
        }

        // Extra keywords follow the documented ones, in the order of the fixed list. Only those
        // that TrySetValue has stored a value for are written.
        foreach (string prop in ProviderUndocumentedPropertyList)
        {
          // Entries in the list are already lowercase without spaces, which matches the keys
          // TrySetValue stores in UndocumentedProperties.
          string lowerInvariantProp = prop.ToLowerInvariant();
          if (UndocumentedProperties.ContainsKey(lowerInvariantProp))
          {
            // The stored value is already a string, converted when it was set, so it is appended
            // unchanged.
            csBuilder.Append(lowerInvariantProp, UndocumentedProperties[lowerInvariantProp]);
          }
        }

        return csBuilder.Build();
      }
      set
      {
        // Null or empty text skips the parser and goes straight to the base setter, which empties
        // the store. Through the overridden Clear, this also puts every field back to its default.
        if (String.IsNullOrEmpty(value))
        {
          base.ConnectionString = value;
        }
        else
        {
          // The parser yields one pair per call and null when the text is used up, which ends the
          // loop. An empty connection string never gets here.
          ConnectionStringParser reader = new ConnectionStringParser(value);
          // The pairs are rewritten with the same writer type the getter uses, so the base class
          // receives text in the form this class itself produces.
          var newBuilder = new ConnectionStringWriter();
          ColumnNames pair;
          while ((pair = reader.ParseNext()) != null)
          {
            // Secondary and Tertiary fill the same key and value slots of Append that the getter
            // fills with a keyword and its text.
            newBuilder.Append(pair.Secondary, pair.Tertiary);
          }

          // The base setter parses the rebuilt text, clears, and assigns each keyword through the
          // overridden indexer, which refills the typed fields and the extra-keyword dictionary. A
          // keyword TrySetValue does not know makes the indexer throw ArgumentException. A
          // non-numeric value for an int setting, such as "Timeout=abc", fails inside
          // Convert.ToInt32 with FormatException.
          base.ConnectionString = newBuilder.Build();
        }
      }
    }

    private string _Account;
    /// <summary>
    /// Account shows the pattern every property follows: the getter returns the backing field, and
    /// the setter writes the field and then mirrors the value into the base store under its spaced
    /// display name.
    /// </summary>
    [DefaultValue("")]
    [Category("Authentication")]
    [DisplayName("Account")]
    [Description("The Account provided for authentication with Snowflake database. This is usually derived from the URL automatically.")]
    [RefreshProperties(RefreshProperties.All)]
    public string Account
    {
      get { return _Account; }
      // Both steps matter. The field is what TryGetValue and the getter read, and the SetValue
      // call is what makes ShouldSerialize true; skipping it would leave the setting out of the
      // generated connection string. The display string passed here has to match the one in Keys
      // and Remove for those members to find it.
      set
      {
        _Account = value;
        SetValue("Account", value);
      }
    }
    private int _AsyncQueryTimeout;
    /// <summary>
    /// One of three int settings, together with Timeout and ParallelLevel. Text reaches it through
    /// Convert.ToInt32 in TrySetValue, and SetValue writes it back to the base store as text, so
    /// 300 becomes "300".
    /// </summary>
    [Category("")]
    [DisplayName("Async Query Timeout")]
    [Description("The timeout for asynchronous requests issued by the provider to download large result sets.")]
    [DefaultValue(300)]
    [RefreshProperties(RefreshProperties.All)]
    public int AsyncQueryTimeout
    {
      get { return _AsyncQueryTimeout; }
      set
      {
        _AsyncQueryTimeout = value;
        SetValue("Async Query Timeout", value);
      }
    }
    private string _AuthScheme;
    /// <summary>
    /// CandidateValue carries the accepted entries as one comma-separated string, and the named
    /// TypeConverter is attached to the property for editing. The setter itself stores any string
    /// it is given; nothing in this class compares the value with the candidates, so "okta" or a
    /// misspelling is kept as typed.
    /// </summary>
    [CandidateValue("PASSWORD,OKTA,PRIVATEKEY")]
    [Category("Authentication")]
    [DisplayName("Auth Scheme")]
    [Description(@"The authentication scheme used. Accepted entries are PASSWORD, OKTA, or PRIVATEKEY.")]
    [DefaultValue("PASSWORD")]
    [TypeConverter(typeof(SnowflakeConnectionStringBuilderConverter))]
    [RefreshProperties(RefreshProperties.All)]
    public string AuthScheme
    {
      get { return _AuthScheme; }
      set
      {
        _AuthScheme = value;
        SetValue("Auth Scheme", value);
      }
    }
    private bool _AutoCache;
    /// <summary>
    /// Bool settings arrive through Convert.ToBoolean, which accepts "true" or "false" in any
    /// letter case and rejects other text such as "1" or "yes" with FormatException. SetValue then
    /// stores "True" or "False".
    /// </summary>
    [Category("Caching")]
    [DisplayName("Auto Cache")]
    [Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool AutoCache
    {
      get { return _AutoCache; }
      set
      {
        _AutoCache = value;
        SetValue("Auto Cache", value);
      }
    }
    private string _CacheConnection;
    [Category("Caching")]
    [DisplayName("Cache Connection")]
    [Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheConnection
    {
      get { return _CacheConnection; }
      set
      {
        _CacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }
    private string _CacheLocation;
    /// <summary>
    /// The default is a path that starts with the %APPDATA% token. This class stores the token
    /// literally and never expands it, and Clear and Remove restore the same literal.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Location")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [DefaultValue(@"%APPDATA%\CData\Snowflake Data Provider")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheLocation
    {
      get { return _CacheLocation; }
      set
      {
        _CacheLocation = value;
        SetValue("Cache Location", value);
      }
    }
    private bool _CacheMetadata;
    [Category("Caching")]
    [DisplayName("Cache Metadata")]
    [Description("This property determines whether or not to cache the table metadata to a file store.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool CacheMetadata
    {
      get { return _CacheMetadata; }
      set
      {
        _CacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }
    private string _CacheProvider;
    [Category("Caching")]
    [DisplayName("Cache Provider")]
    [Description("The name of the provider to be used to cache data.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheProvider
    {
      get { return _CacheProvider; }
      set
      {
        _CacheProvider = value;
        SetValue("Cache Provider", value);
      }
    }
    private string _CacheTolerance;
    /// <summary>
    /// Although the default is numeric, this setting is a string, so any text is accepted and
    /// stored unchanged with no parsing. The same holds for ConnectionLifeTime, the Pool settings,
    /// MaxRows, ProxyPort and Verbosity.
    /// </summary>
    [Category("Caching")]
    [DisplayName("Cache Tolerance")]
    [Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
    [DefaultValue("600")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheTolerance
    {
      get { return _CacheTolerance; }
      set
      {
        _CacheTolerance = value;
        SetValue("Cache Tolerance", value);
      }
    }
    private string _ConnectionLifeTime;
    [Category("")]
    [DisplayName("Connection Life Time")]
    [Description("The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.")]
    [DefaultValue("0")]
    [RefreshProperties(RefreshProperties.All)]
    public string ConnectionLifeTime
    {
      get { return _ConnectionLifeTime; }
      set
      {
        _ConnectionLifeTime = value;
        SetValue("Connection Life Time", value);
      }
    }
    private string _Database;
    [Category("Authentication")]
    [DisplayName("Database")]
    [Description("The name of the Snowflake database.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Database
    {
      get { return _Database; }
      set
      {
        _Database = value;
        SetValue("Database", value);
      }
    }
    private string _FirewallPassword;
    /// <summary>
    /// PasswordPropertyText makes a property grid mask the value, but the ConnectionString getter
    /// still writes it out as ordinary text once it has been set.
    /// </summary>
    [PasswordPropertyText(true)]
    [Category("Firewall")]
    [DisplayName("Firewall Password")]
    [Description("A password used to authenticate to a proxy-based firewall.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallPassword
    {
      get { return _FirewallPassword; }
      set
      {
        _FirewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }
    private string _FirewallPort;
    [Category("Firewall")]
    [DisplayName("Firewall Port")]
    [Description("The TCP port for a proxy-based firewall.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallPort
    {
      get { return _FirewallPort; }
      set
      {
        _FirewallPort = value;
        SetValue("Firewall Port", value);
      }
    }
    private string _FirewallServer;
    [Category("Firewall")]
    [DisplayName("Firewall Server")]
    [Description("The name or IP address of a proxy-based firewall.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallServer
    {
      get { return _FirewallServer; }
      set
      {
        _FirewallServer = value;
        SetValue("Firewall Server", value);
      }
    }
    private string _FirewallType;
    /// <summary>
    /// Four candidates are listed, and the default "NONE" is one of them; Clear and Remove both
    /// reset to it.
    /// </summary>
    [TypeConverter(typeof(SnowflakeConnectionStringBuilderConverter))]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [Category("Firewall")]
    [DisplayName("Firewall Type")]
    [Description("The protocol used by a proxy-based firewall.")]
    [DefaultValue("NONE")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallType
    {
      get { return _FirewallType; }
      set
      {
        _FirewallType = value;
        SetValue("Firewall Type", value);
      }
    }
    private string _FirewallUser;
    [Category("Firewall")]
    [DisplayName("Firewall User")]
    [Description("The user name to use to authenticate with a proxy-based firewall.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallUser
    {
      get { return _FirewallUser; }
      set
      {
        _FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }
    private bool _IgnoreCase;
    [Category("")]
    [DisplayName("Ignore Case")]
    [Description("Whether to ignore case in identifiers. Default: false.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool IgnoreCase
    {
      get { return _IgnoreCase; }
      set
      {
        _IgnoreCase = value;
        SetValue("Ignore Case", value);
      }
    }
    private string _Location;
    /// <summary>
    /// The Editor attribute attaches FolderSelector as the UITypeEditor that a property grid opens
    /// for this value. The default path keeps its environment token unexpanded.
    /// </summary>
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [Category("Schema")]
    [DisplayName("Location")]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [DefaultValue(@"%APPDATA%\CData\Snowflake Data Provider\Schema")]
    [RefreshProperties(RefreshProperties.All)]
    public string Location
    {
      get { return _Location; }
      set
      {
        _Location = value;
        SetValue("Location", value);
      }
    }
    private string _Logfile;
    /// <summary>
    /// FileSelector is attached as the UITypeEditor for choosing this value in a property grid.
    /// </summary>
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [Category("Logging")]
    [DisplayName("Logfile")]
    [Description("A path to the log file.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Logfile
    {
      get { return _Logfile; }
      set
      {
        _Logfile = value;
        SetValue("Logfile", value);
      }
    }
    private string _MaxLogFileSize;
    /// <summary>
    /// The size is kept as text, for example "100MB", and is not parsed or checked here.
    /// </summary>
    [Category("Logging")]
    [DisplayName("Max Log File Size")]
    [Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [DefaultValue("100MB")]
    [RefreshProperties(RefreshProperties.All)]
    public string MaxLogFileSize
    {
      get { return _MaxLogFileSize; }
      set
      {
        _MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }
    private string _MaxRows;
    /// <summary>
    /// Stored as the string "-1" by default, not as a number. TrySetValue passes any text through
    /// Convert.ToString.
    /// </summary>
    [Category("")]
    [DisplayName("Max Rows")]
    [Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
    [DefaultValue("-1")]
    [RefreshProperties(RefreshProperties.All)]
    public string MaxRows
    {
      get { return _MaxRows; }
      set
      {
        _MaxRows = value;
        SetValue("Max Rows", value);
      }
    }
    private bool _MergeInsert;
    [Category("")]
    [DisplayName("Merge Insert")]
    [Description("A boolean indicating whether INSERT statements should be converted to MERGE statements automatically. Only used when the INSERT contains a table's primary key field.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool MergeInsert
    {
      get { return _MergeInsert; }
      set
      {
        _MergeInsert = value;
        SetValue("Merge Insert", value);
      }
    }
    private string _MFAPasscode;
    [Category("Authentication")]
    [DisplayName("MFA Passcode")]
    [Description("Specifies the passcode to use for multi-factor authentication.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string MFAPasscode
    {
      get { return _MFAPasscode; }
      set
      {
        _MFAPasscode = value;
        SetValue("MFA Passcode", value);
      }
    }
    private bool _Offline;
    [Category("Caching")]
    [DisplayName("Offline")]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool Offline
    {
      get { return _Offline; }
      set
      {
        _Offline = value;
        SetValue("Offline", value);
      }
    }
    private string _Other;
    [Category("")]
    [DisplayName("Other")]
    [Description("These hidden properties are used only in specific use cases.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Other
    {
      get { return _Other; }
      set
      {
        _Other = value;
        SetValue("Other", value);
      }
    }
    private int _ParallelLevel;
    /// <summary>
    /// Int setting whose default is 0. A null assigned through the indexer also becomes 0, because
    /// Convert.ToInt32(null) returns 0.
    /// </summary>
    [Category("")]
    [DisplayName("Parallel Level")]
    [Description("The maximum number of thread which executing the select statement.")]
    [DefaultValue(0)]
    [RefreshProperties(RefreshProperties.All)]
    public int ParallelLevel
    {
      get { return _ParallelLevel; }
      set
      {
        _ParallelLevel = value;
        SetValue("Parallel Level", value);
      }
    }
    private string _Password;
    /// <summary>
    /// Marked as password text for display only. As with the other secrets, the value is held in
    /// the field and in the base store as an ordinary string.
    /// </summary>
    [PasswordPropertyText(true)]
    [MyBrowsable]
    [Category("Authentication")]
    [DisplayName("Password")]
    [Description("The user's password.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Password
    {
      get { return _Password; }
      set
      {
        _Password = value;
        SetValue("Password", value);
      }
    }
    private string _PoolIdleTimeout;
    [Category("")]
    [DisplayName("Pool Idle Timeout")]
    [Description("The allowed idle time for a connection before it is closed.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string PoolIdleTimeout
    {
      get { return _PoolIdleTimeout; }
      set
      {
        _PoolIdleTimeout = value;
        SetValue("Pool Idle Timeout", value);
      }
    }
    private string _PoolMaxSize;
    [Category("")]
    [DisplayName("Pool Max Size")]
    [Description("The maximum connections in the pool.")]
    [DefaultValue("100")]
    [RefreshProperties(RefreshProperties.All)]
    public string PoolMaxSize
    {
      get { return _PoolMaxSize; }
      set
      {
        _PoolMaxSize = value;
        SetValue("Pool Max Size", value);
      }
    }
    private string _PoolMinSize;
    [Category("")]
    [DisplayName("Pool Min Size")]
    [Description("The minimum number of connections in the pool.")]
    [DefaultValue("1")]
    [RefreshProperties(RefreshProperties.All)]
    public string PoolMinSize
    {
      get { return _PoolMinSize; }
      set
      {
        _PoolMinSize = value;
        SetValue("Pool Min Size", value);
      }
    }
    private string _PoolWaitTime;
    [Category("")]
    [DisplayName("Pool Wait Time")]
    [Description("The max seconds to wait for an available connection.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string PoolWaitTime
    {
      get { return _PoolWaitTime; }
      set
      {
        _PoolWaitTime = value;
        SetValue("Pool Wait Time", value);
      }
    }
    private string _PrivateKey;
    [Category("Authentication")]
    [DisplayName("Private Key")]
    [Description("The private key provided for key pair authentication with Snowflake.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string PrivateKey
    {
      get { return _PrivateKey; }
      set
      {
        _PrivateKey = value;
        SetValue("Private Key", value);
      }
    }
    private string _PrivateKeyPassword;
    [PasswordPropertyText(true)]
    [Category("Authentication")]
    [DisplayName("Private Key Password")]
    [Description("The password for the private key specified in the PrivateKey property, if required.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string PrivateKeyPassword
    {
      get { return _PrivateKeyPassword; }
      set
      {
        _PrivateKeyPassword = value;
        SetValue("Private Key Password", value);
      }
    }
    private string _PrivateKeyType;
    /// <summary>
    /// The candidate list is one comma-separated string of sixteen entries; the setter accepts any
    /// text regardless.
    /// </summary>
    [TypeConverter(typeof(SnowflakeConnectionStringBuilderConverter))]
    [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
    [Category("Authentication")]
    [DisplayName("Private Key Type")]
    [Description("The type of key store containing the private key to use with key pair authentication.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string PrivateKeyType
    {
      get { return _PrivateKeyType; }
      set
      {
        _PrivateKeyType = value;
        SetValue("Private Key Type", value);
      }
    }
    private string _ProxyAuthScheme;
    /// <summary>
    /// Six candidates are listed, and the default "BASIC" is restored by both Clear and Remove.
    /// </summary>
    [TypeConverter(typeof(SnowflakeConnectionStringBuilderConverter))]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [Category("Proxy")]
    [DisplayName("Proxy Auth Scheme")]
    [Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
    [DefaultValue("BASIC")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyAuthScheme
    {
      get { return _ProxyAuthScheme; }
      set
      {
        _ProxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }
    private bool _ProxyAutoDetect;
    /// <summary>
    /// The only bool whose default is true, and Clear and Remove restore true. Assigning null
    /// through the indexer gives false instead, because Convert.ToBoolean(null) returns false.
    /// </summary>
    [Category("Proxy")]
    [DisplayName("Proxy Auto Detect")]
    [Description("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    public bool ProxyAutoDetect
    {
      get { return _ProxyAutoDetect; }
      set
      {
        _ProxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);
      }
    }
    private string _ProxyExceptions;
    [Category("Proxy")]
    [DisplayName("Proxy Exceptions")]
    [Description("A semicolon separated list of hosts or IPs that are exempt from connecting through the ProxyServer .")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyExceptions
    {
      get { return _ProxyExceptions; }
      set
      {
        _ProxyExceptions = value;
        SetValue("Proxy Exceptions", value);
      }
    }
    private string _ProxyPassword;
    [PasswordPropertyText(true)]
    [Category("Proxy")]
    [DisplayName("Proxy Password")]
    [Description("A password to be used to authenticate to the ProxyServer proxy.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyPassword
    {
      get { return _ProxyPassword; }
      set
      {
        _ProxyPassword = value;
        SetValue("Proxy Password", value);
      }
    }
    private string _ProxyPort;
    [Category("Proxy")]
    [DisplayName("Proxy Port")]
    [Description("The TCP port the ProxyServer proxy is running on.")]
    [DefaultValue("80")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyPort
    {
      get { return _ProxyPort; }
      set
      {
        _ProxyPort = value;
        SetValue("Proxy Port", value);
      }
    }
    private string _ProxyServer;
    [Category("Proxy")]
    [DisplayName("Proxy Server")]
    [Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyServer
    {
      get { return _ProxyServer; }
      set
      {
        _ProxyServer = value;
        SetValue("Proxy Server", value);
      }
    }
    private string _ProxySSLType;
    /// <summary>
    /// Four candidates are listed, and the default "AUTO" is among them.
    /// </summary>
    [TypeConverter(typeof(SnowflakeConnectionStringBuilderConverter))]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [Category("Proxy")]
    [DisplayName("Proxy SSL Type")]
    [Description("The SSL type to use when connecting to the ProxyServer proxy.")]
    [DefaultValue("AUTO")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxySSLType
    {
      get { return _ProxySSLType; }
      set
      {
        _ProxySSLType = value;
        SetValue("Proxy SSL Type", value);
      }
    }
    private string _ProxyUser;
    [Category("Proxy")]
    [DisplayName("Proxy User")]
    [Description("A user name to be used to authenticate to the ProxyServer proxy.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyUser
    {
      get { return _ProxyUser; }
      set
      {
        _ProxyUser = value;
        SetValue("Proxy User", value);
      }
    }
    private string _PseudoColumns;
    [Category("")]
    [DisplayName("Pseudo Columns")]
    [Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string PseudoColumns
    {
      get { return _PseudoColumns; }
      set
      {
        _PseudoColumns = value;
        SetValue("Pseudo Columns", value);
      }
    }
    private bool _QueryPassthrough;
    [Category("")]
    [DisplayName("Query Passthrough")]
    [Description("Whether or not the provider will pass the query to Snowflake as-is.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool QueryPassthrough
    {
      get { return _QueryPassthrough; }
      set
      {
        _QueryPassthrough = value;
        SetValue("Query Passthrough", value);
      }
    }
    private bool _Readonly;
    [Category("")]
    [DisplayName("Readonly")]
    [Description("You can use this property to enforce read-only access to Snowflake from the provider.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool Readonly
    {
      get { return _Readonly; }
      set
      {
        _Readonly = value;
        SetValue("Readonly", value);
      }
    }
    private string _RoleName;
    [Category("")]
    [DisplayName("Role Name")]
    [Description("The role of the Snowflake user: PUBLIC, SYSADMIN, or ACCOUNTADMIN.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string RoleName
    {
      get { return _RoleName; }
      set
      {
        _RoleName = value;
        SetValue("Role Name", value);
      }
    }
    private string _RTK;
    [Category("")]
    [DisplayName("RTK")]
    [Description("The runtime key used for licensing.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string RTK
    {
      get { return _RTK; }
      set
      {
        _RTK = value;
        SetValue("RTK", value);
      }
    }
    private string _Schema;
    [Category("Authentication")]
    [DisplayName("Schema")]
    [Description("The schema of the Snowflake database.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Schema
    {
      get { return _Schema; }
      set
      {
        _Schema = value;
        SetValue("Schema", value);
      }
    }
    private string _SSLServerCert;
    /// <summary>
    /// MultilineStringEditor lets a property grid edit this value over several lines; the text is
    /// stored exactly as entered.
    /// </summary>
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
    [Category("")]
    [DisplayName("SSL Server Cert")]
    [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLServerCert
    {
      get { return _SSLServerCert; }
      set
      {
        _SSLServerCert = value;
        SetValue("SSL Server Cert", value);
      }
    }
    private string _SSOIDP;
    [Category("SSO")]
    [DisplayName("SSOIDP")]
    [Description("The URL endpoint for SAML requests.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSOIDP
    {
      get { return _SSOIDP; }
      set
      {
        _SSOIDP = value;
        SetValue("SSOIDP", value);
      }
    }
    private bool _SupportEnhancedSQL;
    [Category("Data")]
    [DisplayName("Support Enhanced SQL")]
    [Description("If the property is set to true, allow the provider to perform queries client-side when Snowflake does not support them.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool SupportEnhancedSQL
    {
      get { return _SupportEnhancedSQL; }
      set
      {
        _SupportEnhancedSQL = value;
        SetValue("Support Enhanced SQL", value);
      }
    }
    private string _Tables;
    [Category("Schema")]
    [DisplayName("Tables")]
    [Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Tables
    {
      get { return _Tables; }
      set
      {
        _Tables = value;
        SetValue("Tables", value);
      }
    }
    private int _Timeout;
    /// <summary>
    /// Int setting with default 120. TryGetValue matches it only after whitespace is removed, so "
    /// Time out " also resolves to this setting.
    /// </summary>
    [Category("")]
    [DisplayName("Timeout")]
    [Description("A timeout for the provider.")]
    [DefaultValue(120)]
    [RefreshProperties(RefreshProperties.All)]
    public int Timeout
    {
      get { return _Timeout; }
      set
      {
        _Timeout = value;
        SetValue("Timeout", value);
      }
    }
    private string _Url;
    /// <summary>
    /// Url is the DefaultProperty named on the class, so a property grid selects it first.
    /// </summary>
    [MyBrowsable]
    [Category("Authentication")]
    [DisplayName("Url")]
    [Description("The URL of Snowflake database.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Url
    {
      get { return _Url; }
      set
      {
        _Url = value;
        SetValue("Url", value);
      }
    }
    private bool _UseConnectionPooling;
    [Category("")]
    [DisplayName("Use Connection Pooling")]
    [Description("This property enables connection pooling.")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseConnectionPooling
    {
      get { return _UseConnectionPooling; }
      set
      {
        _UseConnectionPooling = value;
        SetValue("Use Connection Pooling", value);
      }
    }
    private string _User;
    [MyBrowsable]
    [Category("Authentication")]
    [DisplayName("User")]
    [Description("The username provided for authentication with the Snowflake database.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string User
    {
      get { return _User; }
      set
      {
        _User = value;
        SetValue("User", value);
      }
    }
    private string _Verbosity;
    [Category("Logging")]
    [DisplayName("Verbosity")]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [DefaultValue("1")]
    [RefreshProperties(RefreshProperties.All)]
    public string Verbosity
    {
      get { return _Verbosity; }
      set
      {
        _Verbosity = value;
        SetValue("Verbosity", value);
      }
    }
    private string _Views;
    [Category("Schema")]
    [DisplayName("Views")]
    [Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Views
    {
      get { return _Views; }
      set
      {
        _Views = value;
        SetValue("Views", value);
      }
    }
    private string _Warehouse;
    [MyBrowsable]
    [Category("Authentication")]
    [DisplayName("Warehouse")]
    [Description("The name of the Snowflake warehouse.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Warehouse
    {
      get { return _Warehouse; }
      set
      {
        _Warehouse = value;
        SetValue("Warehouse", value);
      }
    }

    /// <summary>
    /// Overrides the base indexer so every read and write goes through the typed properties instead
    /// of the raw base store.
    /// </summary>
    public override object this[string key]
    {
      get
      {
        object propValue = null;
        // TryGetValue normalizes the key and answers from the fields. Reads return boxed ints and
        // bools for typed settings, strings for the rest, and null for a listed extra keyword that
        // has no stored value.
        if (TryGetValue(key, out propValue))
        {
          return propValue;
        }

        // Any other name, including an empty one, raises the ArgumentException built by
        // InvalidKeyword. A null key fails earlier, in Regex.Replace, with ArgumentNullException.
        throw InvalidKeyword(key);
      }
      set
      {
        // TrySetValue converts the value to the property's type, so a bad value throws from
        // Convert before this check. An unknown name comes back false and raises the keyword
        // error.
        if (!TrySetValue(key, value))
        {
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// Restores every field to the default named in its DefaultValue attribute, drops the
    /// extra-keyword dictionary, and then empties the base store. The same defaults appear in
    /// Remove, so a changed default has to be changed in the attribute, here and there, to keep
    /// reset, removal and property-grid reset in agreement.
    /// </summary>
    public override void Clear()
    {
      // Fields are assigned directly rather than through the properties, so nothing is written to
      // the base store here. The base.Clear at the end leaves the store empty and ShouldSerialize
      // false for every setting.
      _Account = "";
      _AsyncQueryTimeout = 300;
      _AuthScheme = "PASSWORD";
      _AutoCache = false;
      _CacheConnection = "";
      _CacheLocation = @"%APPDATA%\CData\Snowflake Data Provider";
      _CacheMetadata = false;
      _CacheProvider = "";
      _CacheTolerance = "600";
      _ConnectionLifeTime = "0";
      _Database = "";
      _FirewallPassword = "";
      _FirewallPort = "";
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _IgnoreCase = false;
      _Location = @"%APPDATA%\CData\Snowflake Data Provider\Schema";
      _Logfile = "";
      _MaxLogFileSize = "100MB";
      _MaxRows = "-1";
      _MergeInsert = false;
      _MFAPasscode = "";
      _Offline = false;
      _Other = "";
      _ParallelLevel = 0;
      _Password = "";
      _PoolIdleTimeout = "";
      _PoolMaxSize = "100";
      _PoolMinSize = "1";
      _PoolWaitTime = "";
      _PrivateKey = "";
      _PrivateKeyPassword = "";
      _PrivateKeyType = "";
      _ProxyAuthScheme = "BASIC";
      _ProxyAutoDetect = true;
      _ProxyExceptions = "";
      _ProxyPassword = "";
      _ProxyPort = "80";
      _ProxyServer = "";
      _ProxySSLType = "AUTO";
      _ProxyUser = "";
      _PseudoColumns = "";
      _QueryPassthrough = false;
      _Readonly = false;
      _RoleName = "";
      _RTK = "";
      _Schema = "";
      _SSLServerCert = "";
      _SSOIDP = "";
      _SupportEnhancedSQL = false;
      _Tables = "";
      _Timeout = 120;
      _Url = "";
      _UseConnectionPooling = false;
      _User = "";
      _Verbosity = "1";
      _Views = "";
      _Warehouse = "";
      // Dropping the dictionary discards every extra keyword; UndocumentedProperties builds a
      // fresh, empty one on next use.
      _undocumentedProperties = null;
      // Empties the base store, which the ConnectionString getter checks through ShouldSerialize,
      // so after Clear it emits no documented settings.
      base.Clear();
    }

    /// <summary>
    /// Returns the 59 spaced display names of the documented settings, in the order the
    /// ConnectionString getter writes them. Extra keywords from the fixed list are not included,
    /// although the indexer accepts them.
    /// </summary>
    public override ICollection Keys
    {
      get
      {
        // Built only on the first call; later calls return the same read-only instance.
        if (_validKeyWords == null)
        {
          List<string> list = new List<string>();
          list.Add("Account");
          list.Add("Async Query Timeout");
          list.Add("Auth Scheme");
          list.Add("Auto Cache");
          list.Add("Cache Connection");
          list.Add("Cache Location");
          list.Add("Cache Metadata");
          list.Add("Cache Provider");
          list.Add("Cache Tolerance");
          list.Add("Connection Life Time");
          list.Add("Database");
          list.Add("Firewall Password");
          list.Add("Firewall Port");
          list.Add("Firewall Server");
          list.Add("Firewall Type");
          list.Add("Firewall User");
          list.Add("Ignore Case");
          list.Add("Location");
          list.Add("Logfile");
          list.Add("Max Log File Size");
          list.Add("Max Rows");
          list.Add("Merge Insert");
          list.Add("MFA Passcode");
          list.Add("Offline");
          list.Add("Other");
          list.Add("Parallel Level");
          list.Add("Password");
          list.Add("Pool Idle Timeout");
          list.Add("Pool Max Size");
          list.Add("Pool Min Size");
          list.Add("Pool Wait Time");
          list.Add("Private Key");
          list.Add("Private Key Password");
          list.Add("Private Key Type");
          list.Add("Proxy Auth Scheme");
          list.Add("Proxy Auto Detect");
          list.Add("Proxy Exceptions");
          list.Add("Proxy Password");
          list.Add("Proxy Port");
          list.Add("Proxy Server");
          list.Add("Proxy SSL Type");
          list.Add("Proxy User");
          list.Add("Pseudo Columns");
          list.Add("Query Passthrough");
          list.Add("Readonly");
          list.Add("Role Name");
          list.Add("RTK");
          list.Add("Schema");
          list.Add("SSL Server Cert");
          list.Add("SSOIDP");
          list.Add("Support Enhanced SQL");
          list.Add("Tables");
          list.Add("Timeout");
          list.Add("Url");
          list.Add("Use Connection Pooling");
          list.Add("User");
          list.Add("Verbosity");
          list.Add("Views");
          list.Add("Warehouse");
          // Wrapping the array in a ReadOnlyCollection keeps callers from changing the cached
          // list, which every later Keys call and the getter share.
          _validKeyWords = new ReadOnlyCollection<string>(list.ToArray());
        }

        return _validKeyWords;
      }
    }

    /// <summary>
    /// Removes a setting by its spaced display name and resets the field to the default Clear uses.
    /// Returns true only when the base store actually held that key.
    /// </summary>
    public override bool Remove(string key)
    {
      // Each test needs both parts: the name must equal the display name ignoring case, and
      // base.Remove must find it. When the name matches but the setting was never assigned,
      // base.Remove returns false. The remaining tests then all fail and the method returns false
      // with the field left as it is, which is already its default because only setters add keys
      // to the store.
      if (_comparer.Compare(key, "Account") == 0 && base.Remove(key))
      {
        _Account = "";
        return true;
      }
      // The compact form is not matched here. Remove("async query timeout") succeeds once the
      // setting is set and resets the field to 300, while Remove("AsyncQueryTimeout") matches no
      // test and returns false.
      if (_comparer.Compare(key, "Async Query Timeout") == 0 && base.Remove(key))
      {
        _AsyncQueryTimeout = 300;
        return true;
      }
      if (_comparer.Compare(key, "Auth Scheme") == 0 && base.Remove(key))
      {
        _AuthScheme = "PASSWORD";
        return true;
      }
      if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key))
      {
        _AutoCache = false;
        return true;
      }
      if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key))
      {
        _CacheConnection = "";
        return true;
      }
      if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key))
      {
        _CacheLocation = @"%APPDATA%\CData\Snowflake Data Provider";
        return true;
      }
      if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key))
      {
        _CacheMetadata = false;
        return true;
      }
      if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key))
      {
        _CacheProvider = "";
        return true;
      }
      if (_comparer.Compare(key, "Cache Tolerance") == 0 && base.Remove(key))
      {
        _CacheTolerance = "600";
        return true;
      }
      if (_comparer.Compare(key, "Connection Life Time") == 0 && base.Remove(key))
      {
        _ConnectionLifeTime = "0";
        return true;
      }
      if (_comparer.Compare(key, "Database") == 0 && base.Remove(key))
      {
        _Database = "";
        return true;
      }
      if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key))
      {
        _FirewallPassword = "";
        return true;
      }
      if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key))
      {
        _FirewallPort = "";
        return true;
      }
      if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key))
      {
        _FirewallServer = "";
        return true;
      }
      if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key))
      {
        _FirewallType = "NONE";
        return true;
      }
      if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key))
      {
        _FirewallUser = "";
        return true;
      }
      if (_comparer.Compare(key, "Ignore Case") == 0 && base.Remove(key))
      {
        _IgnoreCase = false;
        return true;
      }
      if (_comparer.Compare(key, "Location") == 0 && base.Remove(key))
      {
        _Location = @"%APPDATA%\CData\Snowflake Data Provider\Schema";
        return true;
      }
      if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key))
      {
        _Logfile = "";
        return true;
      }
      if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key))
      {
        _MaxLogFileSize = "100MB";
        return true;
      }
      // MaxRows resets to the string "-1", the same text as its DefaultValue and its value after
      // Clear.
      if (_comparer.Compare(key, "Max Rows") == 0 && base.Remove(key))
      {
        _MaxRows = "-1";
        return true;
      }
      if (_comparer.Compare(key, "Merge Insert") == 0 && base.Remove(key))
      {
        _MergeInsert = false;
        return true;
      }
      if (_comparer.Compare(key, "MFA Passcode") == 0 && base.Remove(key))
      {
        _MFAPasscode = "";
        return true;
      }
      if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key))
      {
        _Offline = false;
        return true;
      }
      if (_comparer.Compare(key, "Other") == 0 && base.Remove(key))
      {
        _Other = "";
        return true;
      }
      if (_comparer.Compare(key, "Parallel Level") == 0 && base.Remove(key))
      {
        _ParallelLevel = 0;
        return true;
      }
      if (_comparer.Compare(key, "Password") == 0 && base.Remove(key))
      {
        _Password = "";
        return true;
      }
      if (_comparer.Compare(key, "Pool Idle Timeout") == 0 && base.Remove(key))
      {
        _PoolIdleTimeout = "";
        return true;
      }
      if (_comparer.Compare(key, "Pool Max Size") == 0 && base.Remove(key))
      {
        _PoolMaxSize = "100";
        return true;
      }
      if (_comparer.Compare(key, "Pool Min Size") == 0 && base.Remove(key))
      {
        _PoolMinSize = "1";
        return true;
      }
      if (_comparer.Compare(key, "Pool Wait Time") == 0 && base.Remove(key))
      {
        _PoolWaitTime = "";
        return true;
      }
      if (_comparer.Compare(key, "Private Key") == 0 && base.Remove(key))
      {
        _PrivateKey = "";
        return true;
      }
      if (_comparer.Compare(key, "Private Key Password") == 0 && base.Remove(key))
      {
        _PrivateKeyPassword = "";
        return true;
      }
      if (_comparer.Compare(key, "Private Key Type") == 0 && base.Remove(key))
      {
        _PrivateKeyType = "";
        return true;
      }
      if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key))
      {
        _ProxyAuthScheme = "BASIC";
        return true;
      }
      // Resets to true, matching the DefaultValue and Clear, unlike the bool settings that reset
      // to false.
      if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key))
      {
        _ProxyAutoDetect = true;
        return true;
      }
      if (_comparer.Compare(key, "Proxy Exceptions") == 0 && base.Remove(key))
      {
        _ProxyExceptions = "";
        return true;
      }
      if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key))
      {
        _ProxyPassword = "";
        return true;
      }
      if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key))
      {
        _ProxyPort = "80";
        return true;
      }
      if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key))
      {
        _ProxyServer = "";
        return true;
      }
      if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key))
      {
        _ProxySSLType = "AUTO";
        return true;
      }
      if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key))
      {
        _ProxyUser = "";
        return true;
      }
      if (_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key))
      {
        _PseudoColumns = "";
        return true;
      }
      if (_comparer.Compare(key, "Query Passthrough") == 0 && base.Remove(key))
      {
        _QueryPassthrough = false;
        return true;
      }
      if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key))
      {
        _Readonly = false;
        return true;
      }
      if (_comparer.Compare(key, "Role Name") == 0 && base.Remove(key))
      {
        _RoleName = "";
        return true;
      }
      if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key))
      {
        _RTK = "";
        return true;
      }
      if (_comparer.Compare(key, "Schema") == 0 && base.Remove(key))
      {
        _Schema = "";
        return true;
      }
      if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key))
      {
        _SSLServerCert = "";
        return true;
      }
      if (_comparer.Compare(key, "SSOIDP") == 0 && base.Remove(key))
      {
        _SSOIDP = "";
        return true;
      }
      if (_comparer.Compare(key, "Support Enhanced SQL") == 0 && base.Remove(key))
      {
        _SupportEnhancedSQL = false;
        return true;
      }
      if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key))
      {
        _Tables = "";
        return true;
      }
      if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key))
      {
        _Timeout = 120;
        return true;
      }
      if (_comparer.Compare(key, "Url") == 0 && base.Remove(key))
      {
        _Url = "";
        return true;
      }
      if (_comparer.Compare(key, "Use Connection Pooling") == 0 && base.Remove(key))
      {
        _UseConnectionPooling = false;
        return true;
      }
      if (_comparer.Compare(key, "User") == 0 && base.Remove(key))
      {
        _User = "";
        return true;
      }
      if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key))
      {
        _Verbosity = "1";
        return true;
      }
      if (_comparer.Compare(key, "Views") == 0 && base.Remove(key))
      {
        _Views = "";
        return true;
      }
      if (_comparer.Compare(key, "Warehouse") == 0 && base.Remove(key))
      {
        _Warehouse = "";
        return true;
      }

      // Reached for unknown names, compact names and extra keywords; none of these paths changes
      // any state.
      return false;
    }

    /// <summary>
    /// Answers whether a name is a recognized keyword, not whether it has been set: every
    /// documented setting returns true in both its compact and spaced forms, even at its default.
    /// Unlike TryGetValue, this method does not strip spaces, so only these two exact forms, in any
    /// letter case, are recognized.
    /// </summary>
    public override bool ContainsKey(string keyword)
    {
      if (_comparer.Compare(keyword, "Account") == 0 || _comparer.Compare(keyword, "Account") == 0)
      {
        return true;
      }
      // For example, "asyncquerytimeout" matches the first comparison and "Async Query Timeout"
      // the second. "async  query timeout" with two spaces matches neither and falls through to
      // the base store.
      if (_comparer.Compare(keyword, "AsyncQueryTimeout") == 0 || _comparer.Compare(keyword, "Async Query Timeout") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "AuthScheme") == 0 || _comparer.Compare(keyword, "Auth Scheme") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "AutoCache") == 0 || _comparer.Compare(keyword, "Auto Cache") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "CacheConnection") == 0 || _comparer.Compare(keyword, "Cache Connection") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "CacheLocation") == 0 || _comparer.Compare(keyword, "Cache Location") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "CacheMetadata") == 0 || _comparer.Compare(keyword, "Cache Metadata") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "CacheProvider") == 0 || _comparer.Compare(keyword, "Cache Provider") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "CacheTolerance") == 0 || _comparer.Compare(keyword, "Cache Tolerance") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "ConnectionLifeTime") == 0 || _comparer.Compare(keyword, "Connection Life Time") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "Database") == 0 || _comparer.Compare(keyword, "Database") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "FirewallPassword") == 0 || _comparer.Compare(keyword, "Firewall Password") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "FirewallPort") == 0 || _comparer.Compare(keyword, "Firewall Port") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "FirewallServer") == 0 || _comparer.Compare(keyword, "Firewall Server") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "FirewallType") == 0 || _comparer.Compare(keyword, "Firewall Type") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "FirewallUser") == 0 || _comparer.Compare(keyword, "Firewall User") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "IgnoreCase") == 0 || _comparer.Compare(keyword, "Ignore Case") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "Location") == 0 || _comparer.Compare(keyword, "Location") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "Logfile") == 0 || _comparer.Compare(keyword, "Logfile") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "MaxLogFileSize") == 0 || _comparer.Compare(keyword, "Max Log File Size") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "MaxRows") == 0 || _comparer.Compare(keyword, "Max Rows") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "MergeInsert") == 0 || _comparer.Compare(keyword, "Merge Insert") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "MFAPasscode") == 0 || _comparer.Compare(keyword, "MFA Passcode") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "Offline") == 0 || _comparer.Compare(keyword, "Offline") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "Other") == 0 || _comparer.Compare(keyword, "Other") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "ParallelLevel") == 0 || _comparer.Compare(keyword, "Parallel Level") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "Password") == 0 || _comparer.Compare(keyword, "Password") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "PoolIdleTimeout") == 0 || _comparer.Compare(keyword, "Pool Idle Timeout") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "PoolMaxSize") == 0 || _comparer.Compare(keyword, "Pool Max Size") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "PoolMinSize") == 0 || _comparer.Compare(keyword, "Pool Min Size") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "PoolWaitTime") == 0 || _comparer.Compare(keyword, "Pool Wait Time") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "PrivateKey") == 0 || _comparer.Compare(keyword, "Private Key") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "PrivateKeyPassword") == 0 || _comparer.Compare(keyword, "Private Key Password") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "PrivateKeyType") == 0 || _comparer.Compare(keyword, "Private Key Type") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxyAuthScheme") == 0 || _comparer.Compare(keyword, "Proxy Auth Scheme") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxyAutoDetect") == 0 || _comparer.Compare(keyword, "Proxy Auto Detect") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxyExceptions") == 0 || _comparer.Compare(keyword, "Proxy Exceptions") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxyPassword") == 0 || _comparer.Compare(keyword, "Proxy Password") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxyPort") == 0 || _comparer.Compare(keyword, "Proxy Port") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxyServer") == 0 || _comparer.Compare(keyword, "Proxy Server") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxySSLType") == 0 || _comparer.Compare(keyword, "Proxy SSL Type") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxyUser") == 0 || _comparer.Compare(keyword, "Proxy User") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "PseudoColumns") == 0 || _comparer.Compare(keyword, "Pseudo Columns") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "QueryPassthrough") == 0 || _comparer.Compare(keyword, "Query Passthrough") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "Readonly") == 0 || _comparer.Compare(keyword, "Readonly") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "RoleName") == 0 || _comparer.Compare(keyword, "Role Name") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "RTK") == 0 || _comparer.Compare(keyword, "RTK") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "Schema") == 0 || _comparer.Compare(keyword, "Schema") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "SSLServerCert") == 0 || _comparer.Compare(keyword, "SSL Server Cert") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "SSOIDP") == 0 || _comparer.Compare(keyword, "SSOIDP") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "SupportEnhancedSQL") == 0 || _comparer.Compare(keyword, "Support Enhanced SQL") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "Tables") == 0 || _comparer.Compare(keyword, "Tables") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "Timeout") == 0 || _comparer.Compare(keyword, "Timeout") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "Url") == 0 || _comparer.Compare(keyword, "Url") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "UseConnectionPooling") == 0 || _comparer.Compare(keyword, "Use Connection Pooling") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "User") == 0 || _comparer.Compare(keyword, "User") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "Verbosity") == 0 || _comparer.Compare(keyword, "Verbosity") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "Views") == 0 || _comparer.Compare(keyword, "Views") == 0)
      {
        return true;
      }
      if (_comparer.Compare(keyword, "Warehouse") == 0 || _comparer.Compare(keyword, "Warehouse") == 0)
      {
        return true;
      }

      // Names outside the documented set go to the base store. Extra keywords are stored only in
      // UndocumentedProperties, never in the base store by this class, so they report false here
      // even after being set.
      return base.ContainsKey(keyword);
    }

    /// <summary>
    /// Builds the exception without throwing it, so callers write "throw InvalidKeyword(key)". The
    /// message quotes the key as the caller passed it, before any normalization.
    /// </summary>
    private Exception InvalidKeyword(string keyword)
    {
      return new ArgumentException(string.Format("Keyword not supported: '{0}'", keyword));
    }

    /// <summary>
    /// Writes through the base indexer directly, so the overridden indexer and TrySetValue are not
    /// re-entered. Values are stored as strings: Convert.ToString uses the current culture for ints
    /// and gives "True" or "False" for bools, and null is stored as null.
    /// </summary>
    private void SetValue(string key, object value)
    {
      base[key] = value == null ? null : Convert.ToString(value);
    }

    /// <summary>
    /// Shared by every instance. It matches runs of whitespace, which TryGetValue and TrySetValue
    /// delete, so "Max Log File Size", "MaxLogFileSize" and "max log file size" all become
    /// "maxlogfilesize".
    /// </summary>
    private static Regex regex = new Regex("\\s+");

    /// <summary>
    /// Matches the normalized key against the documented settings first, then the fixed
    /// extra-keyword list, then keys starting with "_persist_". Values come from the typed
    /// properties rather than the base store, so an unset setting still returns its default and the
    /// method returns true.
    /// </summary>
    public override bool TryGetValue(string key, out object value)
    {
      // Removes whitespace and lowercases, changing only the local copy; for example, "Proxy SSL
      // Type" becomes "proxyssltype".
      key = regex.Replace(key, string.Empty).ToLowerInvariant();
      // Stays null for the false result and for the extra-keyword and "_persist_" paths unless a
      // stored value is found.
      value = null;

      // The literals are lowercase compact names, the form produced above; OrdinalIgnoreCase would
      // also tolerate other casing.
      if (_comparer.Compare(key, "account") == 0)
      {
        value = Account;
        return true;
      }
      // Typed settings come back boxed: this branch yields an int such as 300, and AutoCache below
      // yields a bool.
      if (_comparer.Compare(key, "asyncquerytimeout") == 0)
      {
        value = AsyncQueryTimeout;
        return true;
      }
      if (_comparer.Compare(key, "authscheme") == 0)
      {
        value = AuthScheme;
        return true;
      }
      if (_comparer.Compare(key, "autocache") == 0)
      {
        value = AutoCache;
        return true;
      }
      if (_comparer.Compare(key, "cacheconnection") == 0)
      {
        value = CacheConnection;
        return true;
      }
      if (_comparer.Compare(key, "cachelocation") == 0)
      {
        value = CacheLocation;
        return true;
      }
      if (_comparer.Compare(key, "cachemetadata") == 0)
      {
        value = CacheMetadata;
        return true;
      }
      if (_comparer.Compare(key, "cacheprovider") == 0)
      {
        value = CacheProvider;
        return true;
      }
      if (_comparer.Compare(key, "cachetolerance") == 0)
      {
        value = CacheTolerance;
        return true;
      }
      if (_comparer.Compare(key, "connectionlifetime") == 0)
      {
        value = ConnectionLifeTime;
        return true;
      }
      if (_comparer.Compare(key, "database") == 0)
      {
        value = Database;
        return true;
      }
      if (_comparer.Compare(key, "firewallpassword") == 0)
      {
        value = FirewallPassword;
        return true;
      }
      if (_comparer.Compare(key, "firewallport") == 0)
      {
        value = FirewallPort;
        return true;
      }
      if (_comparer.Compare(key, "firewallserver") == 0)
      {
        value = FirewallServer;
        return true;
      }
      if (_comparer.Compare(key, "firewalltype") == 0)
      {
        value = FirewallType;
        return true;
      }
      if (_comparer.Compare(key, "firewalluser") == 0)
      {
        value = FirewallUser;
        return true;
      }
      if (_comparer.Compare(key, "ignorecase") == 0)
      {
        value = IgnoreCase;
        return true;
      }
      if (_comparer.Compare(key, "location") == 0)
      {
        value = Location;
        return true;
      }
      if (_comparer.Compare(key, "logfile") == 0)
      {
        value = Logfile;
        return true;
      }
      if (_comparer.Compare(key, "maxlogfilesize") == 0)
      {
        value = MaxLogFileSize;
        return true;
      }
      if (_comparer.Compare(key, "maxrows") == 0)
      {
        value = MaxRows;
        return true;
      }
      if (_comparer.Compare(key, "mergeinsert") == 0)
      {
        value = MergeInsert;
        return true;
      }
      if (_comparer.Compare(key, "mfapasscode") == 0)
      {
        value = MFAPasscode;
        return true;
      }
      if (_comparer.Compare(key, "offline") == 0)
      {
        value = Offline;
        return true;
      }
      if (_comparer.Compare(key, "other") == 0)
      {
        value = Other;
        return true;
      }
      if (_comparer.Compare(key, "parallellevel") == 0)
      {
        value = ParallelLevel;
        return true;
      }
      if (_comparer.Compare(key, "password") == 0)
      {
        value = Password;
        return true;
      }
      if (_comparer.Compare(key, "poolidletimeout") == 0)
      {
        value = PoolIdleTimeout;
        return true;
      }
      if (_comparer.Compare(key, "poolmaxsize") == 0)
      {
        value = PoolMaxSize;
        return true;
      }
      if (_comparer.Compare(key, "poolminsize") == 0)
      {
        value = PoolMinSize;
        return true;
      }
      if (_comparer.Compare(key, "poolwaittime") == 0)
      {
        value = PoolWaitTime;
        return true;
      }
      if (_comparer.Compare(key, "privatekey") == 0)
      {
        value = PrivateKey;
        return true;
      }
      if (_comparer.Compare(key, "privatekeypassword") == 0)
      {
        value = PrivateKeyPassword;
        return true;
      }
      if (_comparer.Compare(key, "privatekeytype") == 0)
      {
        value = PrivateKeyType;
        return true;
      }
      if (_comparer.Compare(key, "proxyauthscheme") == 0)
      {
        value = ProxyAuthScheme;
        return true;
      }
      if (_comparer.Compare(key, "proxyautodetect") == 0)
      {
        value = ProxyAutoDetect;
        return true;
      }
      if (_comparer.Compare(key, "proxyexceptions") == 0)
      {
        value = ProxyExceptions;
        return true;
      }
      if (_comparer.Compare(key, "proxypassword") == 0)
      {
        value = ProxyPassword;
        return true;
      }
      if (_comparer.Compare(key, "proxyport") == 0)
      {
        value = ProxyPort;
        return true;
      }
      if (_comparer.Compare(key, "proxyserver") == 0)
      {
        value = ProxyServer;
        return true;
      }
      if (_comparer.Compare(key, "proxyssltype") == 0)
      {
        value = ProxySSLType;
        return true;
      }
      if (_comparer.Compare(key, "proxyuser") == 0)
      {
        value = ProxyUser;
        return true;
      }
      if (_comparer.Compare(key, "pseudocolumns") == 0)
      {
        value = PseudoColumns;
        return true;
      }
      if (_comparer.Compare(key, "querypassthrough") == 0)
      {
        value = QueryPassthrough;
        return true;
      }
      if (_comparer.Compare(key, "readonly") == 0)
      {
        value = Readonly;
        return true;
      }
      if (_comparer.Compare(key, "rolename") == 0)
      {
        value = RoleName;
        return true;
      }
      if (_comparer.Compare(key, "rtk") == 0)
      {
        value = RTK;
        return true;
      }
      if (_comparer.Compare(key, "schema") == 0)
      {
        value = Schema;
        return true;
      }
      if (_comparer.Compare(key, "sslservercert") == 0)
      {
        value = SSLServerCert;
        return true;
      }
      if (_comparer.Compare(key, "ssoidp") == 0)
      {
        value = SSOIDP;
        return true;
      }
      if (_comparer.Compare(key, "supportenhancedsql") == 0)
      {
        value = SupportEnhancedSQL;
        return true;
      }
      if (_comparer.Compare(key, "tables") == 0)
      {
        value = Tables;
        return true;
      }
      if (_comparer.Compare(key, "timeout") == 0)
      {
        value = Timeout;
        return true;
      }
      if (_comparer.Compare(key, "url") == 0)
      {
        value = Url;
        return true;
      }
      if (_comparer.Compare(key, "useconnectionpooling") == 0)
      {
        value = UseConnectionPooling;
        return true;
      }
      if (_comparer.Compare(key, "user") == 0)
      {
        value = User;
        return true;
      }
      if (_comparer.Compare(key, "verbosity") == 0)
      {
        value = Verbosity;
        return true;
      }
      if (_comparer.Compare(key, "views") == 0)
      {
        value = Views;
        return true;
      }
      if (_comparer.Compare(key, "warehouse") == 0)
      {
        value = Warehouse;
        return true;
      }

      // List.Contains compares exactly, which works because the key is already lowercase with no
      // spaces; for example, "Batch Size" becomes "batchsize".
      if (ProviderUndocumentedPropertyList.Contains(key))
      {
        if (UndocumentedProperties.ContainsKey(key))
        {
          value = UndocumentedProperties[key];
        }
        else
        {
          // A listed name with nothing stored still counts as known, returning true with value
          // null, so the indexer getter yields null instead of throwing.
          value = null;
        }

        return true;
      }

      // A key that starts with "_persist_" after normalization is accepted here on the reading
      // side only.
      if (key.StartsWith("_persist_"))
      {
        if (!UndocumentedProperties.ContainsKey(key))
        {
          // At this point value is still null, and Convert.ToString of a null object returns an
          // empty string, so a new key is recorded with "". These keys are not in
          // ProviderUndocumentedPropertyList, so the ConnectionString getter does not emit them.
          // The value returned to the caller stays null.
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
        return true;
      }


      // Unknown names return false with value null; the indexer turns this into an
      // ArgumentException.
      return false;
    }

    /// <summary>
    /// Mirrors TryGetValue: the same normalization picks the property, and the value is converted
    /// to the property's type before its setter runs, so each success also goes through SetValue.
    /// Extra keywords from the fixed list are stored as strings in UndocumentedProperties, and
    /// anything else returns false.
    /// </summary>
    private bool TrySetValue(string key, object value)
    {
      // Uses the same whitespace removal and lowercasing as TryGetValue, so the two always agree
      // on which setting a name refers to.
      key = regex.Replace(key, string.Empty).ToLowerInvariant();

      if (_comparer.Compare(key, "account") == 0)
      {
        // Convert.ToString turns null into an empty string, so a null assigned through the indexer
        // leaves Account as "" and the base store holding "".
        Account = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "asyncquerytimeout") == 0)
      {
        // Convert.ToInt32 parses strings with the current culture: "45" becomes 45, null becomes
        // 0, "abc" throws FormatException and "3000000000" throws OverflowException. The exception
        // escapes before any field changes.
        AsyncQueryTimeout = Convert.ToInt32(value);
        return true;
      }
      if (_comparer.Compare(key, "authscheme") == 0)
      {
        AuthScheme = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "autocache") == 0)
      {
        // Convert.ToBoolean gives false for null and accepts only "true" or "false" text in any
        // case; a failure throws before the field is touched.
        AutoCache = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "cacheconnection") == 0)
      {
        CacheConnection = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "cachelocation") == 0)
      {
        CacheLocation = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "cachemetadata") == 0)
      {
        CacheMetadata = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "cacheprovider") == 0)
      {
        CacheProvider = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "cachetolerance") == 0)
      {
        CacheTolerance = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "connectionlifetime") == 0)
      {
        ConnectionLifeTime = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "database") == 0)
      {
        Database = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewallpassword") == 0)
      {
        FirewallPassword = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewallport") == 0)
      {
        FirewallPort = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewallserver") == 0)
      {
        FirewallServer = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewalltype") == 0)
      {
        FirewallType = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "firewalluser") == 0)
      {
        FirewallUser = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "ignorecase") == 0)
      {
        IgnoreCase = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "location") == 0)
      {
        Location = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "logfile") == 0)
      {
        Logfile = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "maxlogfilesize") == 0)
      {
        MaxLogFileSize = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "maxrows") == 0)
      {
        MaxRows = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "mergeinsert") == 0)
      {
        MergeInsert = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "mfapasscode") == 0)
      {
        MFAPasscode = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "offline") == 0)
      {
        Offline = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "other") == 0)
      {
        Other = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "parallellevel") == 0)
      {
        // ParallelLevel uses the same int conversion as AsyncQueryTimeout, so null becomes 0 and
        // non-numeric text throws.
        ParallelLevel = Convert.ToInt32(value);
        return true;
      }
      if (_comparer.Compare(key, "password") == 0)
      {
        Password = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "poolidletimeout") == 0)
      {
        PoolIdleTimeout = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "poolmaxsize") == 0)
      {
        PoolMaxSize = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "poolminsize") == 0)
      {
        PoolMinSize = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "poolwaittime") == 0)
      {
        PoolWaitTime = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "privatekey") == 0)
      {
        PrivateKey = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "privatekeypassword") == 0)
      {
        PrivateKeyPassword = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "privatekeytype") == 0)
      {
        PrivateKeyType = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyauthscheme") == 0)
      {
        ProxyAuthScheme = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyautodetect") == 0)
      {
        // For this setting, a null value gives false rather than the true default that Clear
        // restores.
        ProxyAutoDetect = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyexceptions") == 0)
      {
        ProxyExceptions = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxypassword") == 0)
      {
        ProxyPassword = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyport") == 0)
      {
        ProxyPort = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyserver") == 0)
      {
        ProxyServer = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyssltype") == 0)
      {
        ProxySSLType = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "proxyuser") == 0)
      {
        ProxyUser = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "pseudocolumns") == 0)
      {
        PseudoColumns = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "querypassthrough") == 0)
      {
        QueryPassthrough = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "readonly") == 0)
      {
        Readonly = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "rolename") == 0)
      {
        RoleName = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "rtk") == 0)
      {
        RTK = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "schema") == 0)
      {
        Schema = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "sslservercert") == 0)
      {
        SSLServerCert = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "ssoidp") == 0)
      {
        SSOIDP = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "supportenhancedsql") == 0)
      {
        SupportEnhancedSQL = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "tables") == 0)
      {
        Tables = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "timeout") == 0)
      {
        // Timeout follows the int conversion rules described for AsyncQueryTimeout.
        Timeout = Convert.ToInt32(value);
        return true;
      }
      if (_comparer.Compare(key, "url") == 0)
      {
        Url = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "useconnectionpooling") == 0)
      {
        UseConnectionPooling = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(key, "user") == 0)
      {
        User = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "verbosity") == 0)
      {
        Verbosity = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "views") == 0)
      {
        Views = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(key, "warehouse") == 0)
      {
        Warehouse = Convert.ToString(value);
        return true;
      }

      // Extra keywords are kept only in UndocumentedProperties, as strings, overwriting any
      // earlier value; they touch neither the base store nor any field. For example, this["Batch
      // Size"] = 500 stores "batchsize" -> "500", which the ConnectionString getter then appends
      // after the documented settings.
      if (ProviderUndocumentedPropertyList.Contains(key))
      {
        if (UndocumentedProperties.ContainsKey(key))
        {
          UndocumentedProperties[key] = Convert.ToString(value);
        }
        else
        {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }

        return true;
      }

      // The indexer setter turns false into the keyword error. Keys with the "_persist_" prefix
      // also end here, because only TryGetValue handles that prefix.
      return false;
    }

    /// <summary>
    /// Created on first access and kept until Clear discards it. Keys are the lowercase compact
    /// names from the fixed list plus any "_persist_" keys, and the dictionary compares them
    /// case-sensitively. That works because TryGetValue and TrySetValue lowercase each key before
    /// using it.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties
    {
      get
      {
        if (_undocumentedProperties == null)
        {
          _undocumentedProperties = new Dictionary<string, string>();
        }

        return _undocumentedProperties;
      }
    }
    /// <summary>
    /// Null until first use and again after Clear. Every access goes through
    /// UndocumentedProperties, so the field is never dereferenced while it is null.
    /// </summary>
    private Dictionary<string, string> _undocumentedProperties;

    /// <summary>
    /// Per-instance list of the extra keywords this builder accepts. It is created from
    /// GetDefaultUndocumentedPropertyList on first use and is not reset by Clear.
    /// </summary>
    private List<string> ProviderUndocumentedPropertyList
    {
      get
      {
        if (_providerUndocumentedPropertyList == null)
        {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }

        return _providerUndocumentedPropertyList;
      }
    }
    private List<string> _providerUndocumentedPropertyList;

    /// <summary>
    /// Returns a new list on each call, so each builder owns its copy. Every entry is lowercase
    /// with no spaces, the form TryGetValue and TrySetValue produce, so an entry with a space or a
    /// capital letter could never be matched. The order here is the order in which the
    /// ConnectionString getter writes stored extra keywords.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList()
    {
      return new List<string>(new string[] { "allowloadlocalinfile", "allowlocalinfile", "allowreadonlycolumnsinupdate", 
	"batchsize", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedriver", "cacheoptions", 
	"cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "callbackurl", 
	"charset", "checkpromptmode", "class", "clientculture", "connectonopen", "connecttimeout", "contentbidiformatstr", 
	"convertdatetimetogmt", "culture", "datestringformat", "datetimestringformat", "defaultcolumnsize", 
	"defaultdecimalprecision", "defaultdecimalscale", "defaultdomain", "defaulttimestampscale", "directquerylimit", 
	"disabletelemetry", "driver", "emptydatevalue", "enableforeignkeydetection", "enableloosecriteriaevaluation", 
	"enablemultipesyncs", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", 
	"excludeembeddedschemas", "executestoredprocforschema", "hideconnectionstringinlog", "ignoretypeerrors", 
	"ignoretypes", "includedualtable", "includesynonyms", "jar", "jdbcdriverclassname", "jdbcurl", "limitkeysize", 
	"logprefix", "maptoint", "maptolongvarchar", "maptowvarchar", "maximumcolumnsize", "maxkeycolumnsize", 
	"maxprecision", "maxthreads", "metadatabidiformatstr", "minimumdatetime", "oauthtokenleasetime", 
	"odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", 
	"pagebuffersize", "pagesize", "preferreddateformats", "preloaddatalocation", "prompt", "querycache", 
	"remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replicateignoredeletederrors", 
	"replicateinterval", "replicatestartdate", "returncatalog", "returnschema", "returnviewsastables", 
	"schemacacheduration", "selectmethod", "setbigstringtryclob", "sslcert", "supportaccesslinkedmode", 
	"throwskeynotfound", "timestringformat", "transactionasbatch", "uppercaseidentifiers", "usecacheinaccesslinkedmode", 
	"username", "validatestoredprocedureparameters" });
    }
  }
}
