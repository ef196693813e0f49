/*
 * Keeps an Elasticsearch provider's connection settings in two forms that stay in step: a typed
 * backing field per setting, and a string entry in the inherited DbConnectionStringBuilder store
 * under the setting's spaced display name. Every typed setter writes its field and then calls
 * SetValue. Clear and Remove reset fields to the same defaults that the DefaultValue attributes
 * declare. The indexer goes through TryGetValue and TrySetValue, which strip whitespace and
 * lowercase the key, then match it against the 74 settings and a fixed list of extra keywords kept
 * in UndocumentedProperties. ConnectionString rebuilds its text from those values on every read
 * and sends input through a scanner before the base class sees it.
 */
namespace System.Data.CData.Elasticsearch {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Data.Common;
  using System.Globalization;
  using System.Text.RegularExpressions;

  /// <summary>
  /// Creates and manages the contents of connection strings used by the Elasticsearch provider.
  /// </summary>
  [TypeConverterAttribute(typeof(ElasticsearchConnectionStringBuilderPropertySorter))]
  [DefaultProperty("AWSSessionToken")]
  public class ElasticsearchConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Cache behind Keys, built on first read and reused afterwards. Its order of display names is
    /// the order in which the ConnectionString getter emits documented keywords. Clear leaves it
    /// alone because the list never changes.
    /// </summary>
    private ReadOnlyCollection<String> _validKeyWords = null;
    /// <summary>
    /// Ordinal comparison that ignores case, used by Remove, ContainsKey, TryGetValue and
    /// TrySetValue. It does not ignore spaces, so only the two Try methods, which strip whitespace
    /// first, treat 'AuthScheme' and 'Auth Scheme' as the same key.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
    
        /// <summary>
        /// One backing field per documented setting. The typed getters read only these fields and
        /// never the base store, so every value change must go through a setter for field and base
        /// entry to agree. Each default is written in three places: the DefaultValue attribute,
        /// Clear and Remove. A change to one must be made in all three.
        /// </summary>
        string _AuthScheme;
    bool _AutoCache;
    string _AWSAccessKey;
    string _AWSRegion;
    string _AWSRoleARN;
    string _AWSSecretKey;
    string _AWSSessionToken;
    string _CacheConnection;
    string _CacheLocation;
    bool _CacheMetadata;
    string _CacheProvider;
    int _CacheTolerance;
    bool _ClientSideEvaluation;
    int _ConnectionLifeTime;
    string _DataModel;
    string _FirewallPassword;
    int _FirewallPort;
    string _FirewallServer;
    string _FirewallType;
    string _FirewallUser;
    string _FlattenArrays;
    bool _FlattenObjects;
    string _GenerateSchemaFiles;
    string _KerberosKDC;
    string _KerberosKeytabFile;
    string _KerberosRealm;
    string _KerberosServiceKDC;
    string _KerberosServiceRealm;
    string _KerberosSPN;
    string _KerberosTicketCache;
    string _Location;
    string _Logfile;
    string _LogModules;
    int _MaxLogFileCount;
    string _MaxLogFileSize;
    string _MaxResults;
    int _MaxRows;
    bool _Offline;
    string _Other;
    string _PageSize;
    string _Password;
    int _PoolIdleTimeout;
    int _PoolMaxSize;
    int _PoolMinSize;
    int _PoolWaitTime;
    string _Port;
    string _ProxyAuthScheme;
    bool _ProxyAutoDetect;
    string _ProxyExceptions;
    string _ProxyPassword;
    int _ProxyPort;
    string _ProxyServer;
    string _ProxySSLType;
    string _ProxyUser;
    string _PseudoColumns;
    bool _QueryPassthrough;
    bool _Readonly;
    string _RowScanDepth;
    string _RTK;
    string _ScrollDuration;
    string _Server;
    string _SSLClientCert;
    string _SSLClientCertPassword;
    string _SSLClientCertSubject;
    string _SSLClientCertType;
    string _SSLServerCert;
    bool _SupportEnhancedSQL;
    string _Tables;
    string _TemporaryTokenDuration;
    int _Timeout;
    bool _UseConnectionPooling;
    string _User;
    string _Verbosity;
    string _Views;

    /// <summary>
    /// Holds the values of the extra keywords, plus any key beginning with '_persist_', under their
    /// whitespace-free lowercase form. Clear sets it to null, so it is always read through
    /// UndocumentedProperties. It uses the default case-sensitive comparer, which works only
    /// because every caller normalizes the key first.
    /// </summary>
    Dictionary<string, string> _undocumentedProperties;

    
    /// <summary>
    /// Initializes a new instance of the ElasticsearchConnectionStringBuilder class.
    /// </summary>
    public ElasticsearchConnectionStringBuilder() : this("") {
    }

    /// <summary>
    /// Initializes a new instance of the ElasticsearchConnectionStringBuilder class.
    /// </summary>
    public ElasticsearchConnectionStringBuilder(string connString) {
      // Clear runs first so every field holds its default and both stores are empty before the
      // input is applied. Settings missing from connString therefore keep their defaults. The
      // parameterless constructor passes the empty string, which the setter hands straight to the
      // base class.
      Clear();
      // Assigns through this class's ConnectionString, which is declared new, so the input goes
      // through the scanner path rather than straight into the base setter.
      this.ConnectionString = connString;
    }

    /// <summary>
    /// Gets or sets the connection string associated with the ElasticsearchConnectionStringBuilder.
    /// </summary>
    public new string ConnectionString {
      // Because the property is declared with new, this getter runs only when the caller holds an
      // ElasticsearchConnectionStringBuilder reference. Through a DbConnectionStringBuilder
      // reference the base getter runs instead. The text is rebuilt from current state on every
      // read and is never cached.
      get {
        ReplacementPlan newPlan = new ReplacementPlan();
        
        // Walks the 74 display names in Keys order and lowercases each one. For example, 'Cache
        // Tolerance' becomes 'cache tolerance', and TryGetValue later strips the space to
        // 'cachetolerance', so the spaced lowercase form still resolves to the right setting.
        foreach (string key in this.Keys) {
          string keyLower = key.ToLowerInvariant();
          object val;

          // The inherited ShouldSerialize decides whether a keyword is written out, and it is
          // given the lowercased name even though SetValue stored the entry under the capitalized
          // display name. TryGetValue cannot fail for these 74 names, so it only acts as a guard.
          // The value itself is read again through the indexer.
          if (ShouldSerialize(keyLower) && TryGetValue(keyLower, out val)) {
            // Conversion uses the invariant culture, so a bool becomes 'True' or 'False' and
            // CacheTolerance 600 becomes '600' whatever the thread culture is. A string setting
            // assigned null through its setter is added to the plan as null.
            newPlan.Add(keyLower, this[keyLower] == null ? null : Convert.ToString(this[keyLower], CultureInfo.InvariantCulture));
          }
        }

        // Extra keywords come after the documented ones, in the order of
        // ProviderUndocumentedPropertyList. Keys beginning with '_persist_' are not in that list,
        // so they never appear in the returned text.
        foreach(string key in ProviderUndocumentedPropertyList) {
          string keyLower = key.ToLowerInvariant();
          // Presence in the dictionary is what counts: an extra keyword set to an empty value is
          // still emitted, and one never set is skipped.
          if (UndocumentedProperties.ContainsKey(keyLower)) {
            newPlan.Add(keyLower, UndocumentedProperties[keyLower]);
          }
        }

        string connectionString = newPlan.GenerateNewConnectionString();

        return connectionString;
      }
      
      set {
        // Null and empty input skip the scanner and go straight to the base setter. This is how
        // the constructor's empty string is applied after Clear.
        if (string.IsNullOrEmpty(value)) {
          base.ConnectionString = value;
          return;
        }

        // The input never reaches the base class unchanged. The scanner yields keyword tokens one
        // at a time, each token's InnerText and Value go into a fresh ReplacementPlan, and the
        // base class receives the string the plan regenerates.
        RefactoringScanner scanner = new RefactoringScanner(value);
        ReplacementPlan refactoringPlan = new ReplacementPlan();

        // Stops only when LocateNextKeyword returns null. Tokens are added in the order found, so
        // a keyword that appears twice in the input is added to the plan twice.
        while (true) {
          Token drivenToken = scanner.LocateNextKeyword();
          if (drivenToken == null)
            break;
          refactoringPlan.Add(drivenToken.InnerText, drivenToken.Value);
        }
        // Nothing in this setter writes the typed backing fields itself; it only replaces the base
        // connection string with the regenerated text.
        base.ConnectionString = refactoringPlan.GenerateNewConnectionString();
      }
    }
    
    /// <summary>
    /// Gets or sets the AuthScheme property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Category("Authentication")]
	  [CandidateValue("None,BASIC,Negotiate,AwsRootKeys,AwsIamRoles,TemporaryCredentials")]
	  [Description("The scheme used for authentication. Accepted entries are None, Basic, Negotiate (Kerberos), AwsRootKeys, and AwsIAMRoles. None is the default.")]
    [DisplayName("Auth Scheme")]
    [DefaultValueAttribute("None")]
	  [TypeConverterAttribute(typeof(ElasticsearchConnectionStringBuilderConverter))]
	  [RefreshProperties(RefreshProperties.All)]
    public string AuthScheme {
      // Returns the backing field, not the base entry. The two agree only because the setter below
      // writes both.
      get{
        string value = this._AuthScheme;
        return value;
      }
      set {
        // No check is made: null, mixed case and names outside the CandidateValue list are all
        // kept. SetValue stores the value under 'Auth Scheme', the same text used by Keys, Remove
        // and ContainsKey, so renaming the key means changing every one of those places.
        this._AuthScheme = value;
        SetValue("Auth Scheme", value);
      }
    }

    /// <summary>
    /// Gets or sets the AutoCache property.
    /// </summary>
    /// <value>
    /// Boolean
    /// </value>
    [Category("Caching")]
	  [Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
    [DisplayName("Auto Cache")]
    [DefaultValueAttribute(false)]
	  [RefreshProperties(RefreshProperties.All)]
    public bool AutoCache {
      get{
        bool value = this._AutoCache;
        return value;
      }
      // Through the indexer this setter is reached by way of Convert.ToBoolean, so 'true' or
      // 'FALSE' parse, while '1' or 'yes' throw FormatException out of TrySetValue. SetValue
      // stores 'True' or 'False' under 'Auto Cache'. The default false is repeated in Clear and
      // Remove.
      set {
        this._AutoCache = value;
        SetValue("Auto Cache", value);
      }
    }

    /// <summary>
    /// Gets or sets the AWSAccessKey property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("Your AWS account access key. This value is accessible from your AWS security credentials page.")]
    [Category("Authentication")]
	  [MyBrowsable()]
    [DisplayName("AWS Access Key")]
    [DefaultValueAttribute("")]
    [RefreshProperties(RefreshProperties.All)]
    public string AWSAccessKey {
      get{
        string value = this._AWSAccessKey;
        return value;
      }
      // Kept exactly as given under 'AWS Access Key'. Null assigned directly reaches SetValue as
      // null, while the indexer path first turns null into the empty string through
      // Convert.ToString. Clear and Remove reset the field to the empty string.
      set {
        this._AWSAccessKey = value;
        SetValue("AWS Access Key", value);
      }
    }

    /// <summary>
    /// Gets or sets the AWSRegion property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [CandidateValue("OHIO,NORTHERNVIRGINIA,NORTHERNCALIFORNIA,OREGON,CAPETOWN,HONGKONG,MUMBAI,OSAKA,SEOUL,SINGAPORE,SYDNEY,TOKYO,CENTRAL,BEIJING,NINGXIA,FRANKFURT,IRELAND,LONDON,MILAN,PARIS,STOCKHOLM,BAHRAIN,SAOPAULO,GOVCLOUDEAST,GOVCLOUDWEST")]
	  [TypeConverterAttribute(typeof(ElasticsearchConnectionStringBuilderConverter))]
    [MyBrowsable()]
	  [Description("The hosting region for your Amazon Web Services.")]
    [DisplayName("AWS Region")]
    [DefaultValueAttribute("NORTHERNVIRGINIA")]
    [Category("Authentication")]
    [RefreshProperties(RefreshProperties.All)]
    public string AWSRegion {
      get{
        string value = this._AWSRegion;
        return value;
      }
      // The CandidateValue list is not enforced, so lowercase 'ohio' or an unknown region is
      // stored as typed. The default 'NORTHERNVIRGINIA' appears in the attribute, in Clear and in
      // Remove, and the three must change together.
      set {
        this._AWSRegion = value;
        SetValue("AWS Region", value);
      }
    }

    /// <summary>
    /// Gets or sets the AWSRoleARN property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
	  [Description("The Amazon Resource Name of the role to use when authenticating.")]
    [Category("Authentication")]
	  [MyBrowsable()]
    [DisplayName("AWS Role ARN")]
    [DefaultValueAttribute("")]
    [RefreshProperties(RefreshProperties.All)]
    public string AWSRoleARN {
      get{
        string value = this._AWSRoleARN;
        return value;
      }
      // Normalized lookups reach this setter as 'awsrolearn'. The extra keyword 'rolearn' is a
      // separate key that TrySetValue stores only in UndocumentedProperties, so setting 'rolearn'
      // leaves this field untouched.
      set {
        this._AWSRoleARN = value;
        SetValue("AWS Role ARN", value);
      }
    }

    /// <summary>
    /// Gets or sets the AWSSecretKey property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("Your AWS account secret key. This value is accessible from your AWS security credentials page.")]
    [Category("Authentication")]
	  [MyBrowsable()]
    [DisplayName("AWS Secret Key")]
    [DefaultValueAttribute("")]
    [RefreshProperties(RefreshProperties.All)]
    public string AWSSecretKey {
      get{
        string value = this._AWSSecretKey;
        return value;
      }
      // Reached as 'awssecretkey'. The extra keyword 'secretkey' is a different normalized string,
      // stored in UndocumentedProperties rather than here.
      set {
        this._AWSSecretKey = value;
        SetValue("AWS Secret Key", value);
      }
    }

    /// <summary>
    /// Gets or sets the AWSSessionToken property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("Your AWS session token.")]
    [Category("Authentication")]
    [DefaultValueAttribute("")]
    [DisplayName("AWS Session Token")]
    [RefreshProperties(RefreshProperties.All)]
    public string AWSSessionToken {
      get{
        string value = this._AWSSessionToken;
        return value;
      }
      // A plain string setting: indexer input passes only Convert.ToString, so any text
      // round-trips unchanged to the field and to the 'AWS Session Token' entry.
      set {
        this._AWSSessionToken = value;
        SetValue("AWS Session Token", value);
      }
    }

    /// <summary>
    /// Gets or sets the CacheConnection property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
    [Category("Caching")]
    [DefaultValueAttribute("")]
    [DisplayName("Cache Connection")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheConnection {
      get{
        string value = this._CacheConnection;
        return value;
      }
      // No cross-check against CacheProvider or CacheLocation happens here. Each of the three is
      // stored on its own under its own key.
      set {
        this._CacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }

    /// <summary>
    /// Gets or sets the CacheLocation property.
    /// </summary>
    /// <value>
    /// The CacheLocation property specifies the path to the cache when caching to a file.
    /// </value>
	  [Description("Specifies the path to the cache when caching to a file.")]
	  [Category("Caching")]
    [DefaultValueAttribute("%APPDATA%\\CData\\Elasticsearch Data Provider")]
    [DisplayName("Cache Location")]
	  [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheLocation {
      get{
        string value = this._CacheLocation;
        return value;
      }
      // The %APPDATA% text is stored literally and nothing here expands environment variables, so
      // the getter returns the unexpanded path. Clear and Remove write the same path as a verbatim
      // literal with single backslashes, while the attribute spells it with escaped ones.
      set {
        this._CacheLocation = value;
        SetValue("Cache Location", value);
      }
    }

    /// <summary>
    /// Gets or sets the CacheMetadata property.
    /// </summary>
    /// <value>
    /// Boolean
    /// </value>
    [Description("This property determines whether or not to cache the table metadata to a file store.")]
    [Category("Caching")]
    [DisplayName("Cache Metadata")]
    [DefaultValueAttribute(false)]
	  [RefreshProperties(RefreshProperties.All)]
    public bool CacheMetadata {
      get{
        bool value = this._CacheMetadata;
        return value;
      }
      // Indexer input passes Convert.ToBoolean, so a boxed bool or 'True'/'False' text works and
      // null becomes false. The stored text under 'Cache Metadata' is 'True' or 'False'.
      set {
        this._CacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }

    /// <summary>
    /// Gets or sets the CacheProvider property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The name of the provider to be used to cache data.")]
    [Category("Caching")]
    [DefaultValueAttribute("")]
    [DisplayName("Cache Provider")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheProvider {
      get{
        string value = this._CacheProvider;
        return value;
      }
      // Remove('Cache Provider') resets this to the empty string only when the base class really
      // held an entry under that name. Otherwise the field is left as it is.
      set {
        this._CacheProvider = value;
        SetValue("Cache Provider", value);
      }
    }

    /// <summary>
    /// Gets or sets the CacheTolerance property.
    /// </summary>
    /// <value>
    /// Integer
    /// </value>
    [Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
    [Category("Caching")]
    [DisplayName("Cache Tolerance")]
    [DefaultValueAttribute(600)]
	  [RefreshProperties(RefreshProperties.All)]
    public int CacheTolerance {
      get{
        int value = this._CacheTolerance;
        return value;
      }
      // An integer setting. For example, this["Cache Tolerance"] = "300" goes through
      // Convert.ToInt32 to 300, and SetValue stores "300". Non-numeric text throws
      // FormatException, a value above Int32.MaxValue throws OverflowException, and nothing
      // rejects zero or negative values. The default 600 lives in the attribute, Clear and Remove.
      set {
        this._CacheTolerance = value;
        SetValue("Cache Tolerance", value);
      }
    }

    /// <summary>
    /// Gets or sets the ClientSideEvaluation property.
    /// </summary>
    /// <value>
    /// Boolean
    /// </value>
	  [Description("Set ClientSideEvaluation to true to perform Evaluation client side on nested objects.")]
    [Category("")]
    [DefaultValueAttribute(false)]
    [DisplayName("Client Side Evaluation")]
	  [RefreshProperties(RefreshProperties.All)]
    public bool ClientSideEvaluation {
      get{
        bool value = this._ClientSideEvaluation;
        return value;
      }
      // A bool defaulting to false. A boxed number passed through the indexer also converts: 0
      // gives false and any other number gives true.
      set {
        this._ClientSideEvaluation = value;
        SetValue("Client Side Evaluation", value);
      }
    }

    /// <summary>
    /// Gets or sets the ConnectionLifeTime property.
    /// </summary>
    /// <value>
    /// Integer
    /// </value>
    [Description("The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.")]
    [Category("Misc")]
    [DefaultValueAttribute(0)]
    [DisplayName("Connection Life Time")]
	  [RefreshProperties(RefreshProperties.All)]
    public int ConnectionLifeTime {
      get{
        int value = this._ConnectionLifeTime;
        return value;
      }
      // An integer defaulting to 0 in all three places. A double given to the indexer is rounded
      // by Convert.ToInt32 to the nearest even number on ties, so 2.5 becomes 2 and 3.5 becomes 4.
      set {
        this._ConnectionLifeTime = value;
        SetValue("Connection Life Time", value);
      }
    }

    /// <summary>
    /// Gets or sets the DataModel property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
	  [Description("Specifies the data model to use when parsing Elasticsearch documents and generating the database metadata.")]
	  [CandidateValue("Document,FlattenedDocuments,Relational")]
    [Category("")]
	  [TypeConverterAttribute(typeof(ElasticsearchConnectionStringBuilderConverter))]
    [DisplayName("Data Model")]
    [DefaultValueAttribute("Document")]
	  [RefreshProperties(RefreshProperties.All)]
    public string DataModel {
      get{
        string value = this._DataModel;
        return value;
      }
      // Free text, like the other CandidateValue settings: 'relational' in lowercase is stored as
      // typed. Clear and Remove bring back 'Document'.
      set {
        this._DataModel = value;
        SetValue("Data Model", value);
      }
    }

    /// <summary>
    /// Gets or sets the FirewallPassword property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("A password used to authenticate to a proxy-based firewall.")]
    [Category("Firewall")]
    [PasswordPropertyText(true)]
    [DefaultValueAttribute("")]
    [DisplayName("Firewall Password")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallPassword {
      get{
        string value = this._FirewallPassword;
        return value;
      }
      // PasswordPropertyText affects only how a property grid shows the value. Storage, lookup and
      // ConnectionString output treat it like any other string setting.
      set {
        this._FirewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }

    /// <summary>
    /// Gets or sets the FirewallPort property.
    /// </summary>
    /// <value>
    /// Integer
    /// </value>
	  [Description("The TCP port for a proxy-based firewall.")]
    [Category("Firewall")]
    [DefaultValueAttribute(0)]
    [DisplayName("Firewall Port")]
	  [RefreshProperties(RefreshProperties.All)]
    public int FirewallPort {
      get{
        int value = this._FirewallPort;
        return value;
      }
      // An integer defaulting to 0. Any Int32 is accepted, including negatives and numbers above
      // 65535; no range check is done here.
      set {
        this._FirewallPort = value;
        SetValue("Firewall Port", value);
      }
    }

    /// <summary>
    /// Gets or sets the FirewallServer property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The name or IP address of a proxy-based firewall.")]
    [Category("Firewall")]
    [DefaultValueAttribute("")]
    [DisplayName("Firewall Server")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallServer {
      get{
        string value = this._FirewallServer;
        return value;
      }
      // Stored as given under 'Firewall Server'. Pairing it with FirewallPort, FirewallType and
      // the credentials is not done in this class.
      set {
        this._FirewallServer = value;
        SetValue("Firewall Server", value);
      }
    }

    /// <summary>
    /// Gets or sets the FirewallType property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
	  [Description("The protocol used by a proxy-based firewall.")]
    [Category("Firewall")]
	  [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    [DefaultValueAttribute("NONE")]
	  [TypeConverterAttribute(typeof(ElasticsearchConnectionStringBuilderConverter))]
    [DisplayName("Firewall Type")]
	  [RefreshProperties(RefreshProperties.All)]
    public string FirewallType {
      get{
        string value = this._FirewallType;
        return value;
      }
      // The default 'NONE' is uppercase like the CandidateValue spelling, but input case is kept
      // as typed, so 'socks5' stays lowercase.
      set {
        this._FirewallType = value;
        SetValue("Firewall Type", value);
      }
    }

    /// <summary>
    /// Gets or sets the FirewallUser property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The user name to use to authenticate with a proxy-based firewall.")]
    [Category("Firewall")]
    [DefaultValueAttribute("")]
    [DisplayName("Firewall User")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallUser {
      get{
        string value = this._FirewallUser;
        return value;
      }
      // Reached through the indexer as 'firewalluser'. Clear and Remove restore the empty string.
      set {
        this._FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }

    /// <summary>
    /// Gets or sets the FlattenArrays property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
	  [Description("Set FlattenArrays to the number of nested array elements you want to return as table columns. By default, nested arrays are returned as strings of JSON.")]
    [Category("")]
    [DefaultValueAttribute("")]
    [DisplayName("Flatten Arrays")]
	  [RefreshProperties(RefreshProperties.All)]
    public string FlattenArrays {
      get{
        string value = this._FlattenArrays;
        return value;
      }
      // Although its description speaks of a number, this is a string setting: TrySetValue uses
      // Convert.ToString, so '5' and 'abc' are both stored unchanged. The default is the empty
      // string.
      set {
        this._FlattenArrays = value;
        SetValue("Flatten Arrays", value);
      }
    }

    /// <summary>
    /// Gets or sets the FlattenObjects property.
    /// </summary>
    /// <value>
    /// Boolean
    /// </value>
	  [Description("Set FlattenObjects to true to flatten object properties into columns of their own. Otherwise, objects nested in arrays are returned as strings of JSON.")]
    [Category("")]
    [DefaultValueAttribute(true)]
    [DisplayName("Flatten Objects")]
	  [RefreshProperties(RefreshProperties.All)]
    public bool FlattenObjects {
      get{
        bool value = this._FlattenObjects;
        return value;
      }
      // One of the few bool settings that defaults to true. Clear and Remove restore true, so
      // removing 'Flatten Objects' from the builder turns the setting back on rather than off.
      set {
        this._FlattenObjects = value;
        SetValue("Flatten Objects", value);
      }
    }

    /// <summary>
    /// Gets or sets the GenerateSchemaFiles property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("Indicates the user preference as to when schemas should be generated and saved.")]
    [Category("Misc")]
	  [CandidateValue("Never,OnUse,OnStart,OnCreate")]
    [DefaultValueAttribute("Never")]
	  [TypeConverterAttribute(typeof(ElasticsearchConnectionStringBuilderConverter))]
    [DisplayName("Generate Schema Files")]
	  [RefreshProperties(RefreshProperties.All)]
    public string GenerateSchemaFiles {
      get{
        string value = this._GenerateSchemaFiles;
        return value;
      }
      // The default 'Never' is repeated in the attribute, Clear and Remove. Any other text, such
      // as 'OnStart' or a misspelling, is stored without a check.
      set {
        this._GenerateSchemaFiles = value;
        SetValue("Generate Schema Files", value);
      }
    }

    /// <summary>
    /// Gets or sets the KerberosKDC property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
    [Category("Kerberos")]
    [DefaultValueAttribute("")]
    [DisplayName("Kerberos KDC")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosKDC {
      get{
        string value = this._KerberosKDC;
        return value;
      }
      // ContainsKey accepts 'KerberosKDC' or 'Kerberos KDC'. The indexer accepts those and any
      // other spacing as well, such as 'Kerberos  K D C', because TryGetValue removes all
      // whitespace before matching.
      set {
        this._KerberosKDC = value;
        SetValue("Kerberos KDC", value);
      }
    }

    /// <summary>
    /// Gets or sets the KerberosKeytabFile property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
    [Category("Kerberos")]
    [DefaultValueAttribute("")]
    [DisplayName("Kerberos Keytab File")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosKeytabFile {
      get{
        string value = this._KerberosKeytabFile;
        return value;
      }
      // The file path is stored as text. The builder never checks whether the file exists.
      set {
        this._KerberosKeytabFile = value;
        SetValue("Kerberos Keytab File", value);
      }
    }

    /// <summary>
    /// Gets or sets the KerberosRealm property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The Kerberos Realm used to authenticate the user with.")]
    [Category("Kerberos")]
    [DefaultValueAttribute("")]
    [DisplayName("Kerberos Realm")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosRealm {
      get{
        string value = this._KerberosRealm;
        return value;
      }
      // Remove('Kerberos Realm') resets this and returns true only if the base class held an
      // entry. Remove('KerberosRealm') returns false, because Remove compares against the spaced
      // name only.
      set {
        this._KerberosRealm = value;
        SetValue("Kerberos Realm", value);
      }
    }

    /// <summary>
    /// Gets or sets the KerberosServiceKDC property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The Kerberos KDC of the service.")]
    [Category("Kerberos")]
    [DefaultValueAttribute("")]
    [DisplayName("Kerberos Service KDC")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosServiceKDC {
      get{
        string value = this._KerberosServiceKDC;
        return value;
      }
      // Kept apart from KerberosKDC: the normalized keys 'kerberosservicekdc' and 'kerberoskdc'
      // never collide, because TryGetValue compares whole strings.
      set {
        this._KerberosServiceKDC = value;
        SetValue("Kerberos Service KDC", value);
      }
    }

    /// <summary>
    /// Gets or sets the KerberosServiceRealm property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The Kerberos realm of the service.")]
    [Category("Kerberos")]
    [DefaultValueAttribute("")]
    [DisplayName("Kerberos Service Realm")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosServiceRealm {
      get{
        string value = this._KerberosServiceRealm;
        return value;
      }
      // Reached as 'kerberosservicerealm'. It is stored independently of KerberosRealm even when
      // both hold the same realm.
      set {
        this._KerberosServiceRealm = value;
        SetValue("Kerberos Service Realm", value);
      }
    }

    /// <summary>
    /// Gets or sets the KerberosSPN property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
    [Category("Kerberos")]
    [DefaultValueAttribute("")]
    [DisplayName("Kerberos SPN")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosSPN {
      get{
        string value = this._KerberosSPN;
        return value;
      }
      // The display name keeps 'SPN' uppercase, but key case never matters in this class: every
      // comparison either ignores case or runs on a lowercased key.
      set {
        this._KerberosSPN = value;
        SetValue("Kerberos SPN", value);
      }
    }

    /// <summary>
    /// Gets or sets the KerberosTicketCache property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The full file path to an MIT Kerberos credential cache file.")]
    [Category("Kerberos")]
    [DefaultValueAttribute("")]
    [DisplayName("Kerberos Ticket Cache")]
    [RefreshProperties(RefreshProperties.All)]
    public string KerberosTicketCache {
      get{
        string value = this._KerberosTicketCache;
        return value;
      }
      // The path is stored as given under 'Kerberos Ticket Cache' and reset to the empty string by
      // Clear and Remove.
      set {
        this._KerberosTicketCache = value;
        SetValue("Kerberos Ticket Cache", value);
      }
    }

    /// <summary>
    /// Gets or sets the Location property.
    /// </summary>
    /// <value>
    /// The Location property specifies a path to the directory that contains the schema files for the data provider.
    /// </value>
	  [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [Category("Schema")]
    [DefaultValueAttribute("%APPDATA%\\CData\\Elasticsearch Data Provider\\Schema")]
    [DisplayName("Location")]
	  [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    public string Location {
      get{
        string value = this._Location;
        return value;
      }
      // A single-word name, so the display name, the compact name and the normalized form
      // 'location' differ only in case. Like CacheLocation, its default is a literal path
      // containing %APPDATA%.
      set {
        this._Location = value;
        SetValue("Location", value);
      }
    }

    /// <summary>
    /// Gets or sets the Logfile property.
    /// </summary>
    /// <value>
    /// The Logfile property specifies the name of the log file generated by the driver.
    /// </value>
	  [Description("A filepath which designates the name and location of the log file.")]
    [Category("Logging")]
    [DefaultValueAttribute("")]
    [DisplayName("Logfile")]
	  [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    public string Logfile {
      get{
        string value = this._Logfile;
        return value;
      }
      // A single-word key, so 'Logfile', 'LogFile' and 'LOG FILE' all reach this setter through
      // the indexer. Only the first two match in Remove.
      set {
        this._Logfile = value;
        SetValue("Logfile", value);
      }
    }

    /// <summary>
    /// Gets or sets the LogModules property.
    /// </summary>
    /// <value>
    /// The LogModules property specifies which modules will be included in the log file.
    /// </value>
	  [Description("Core modules to be included in the log file.")]
    [Category("Logging")]
    [DefaultValueAttribute("")]
    [DisplayName("Log Modules")]
    [RefreshProperties(RefreshProperties.All)]
    public string LogModules {
      get{
        string value = this._LogModules;
        return value;
      }
      // Stored as one string. Nothing here splits or checks the module names it lists.
      set {
        this._LogModules = value;
        SetValue("Log Modules", value);
      }
    }

    /// <summary>
    /// Gets or sets the MaxLogFileCount property.
    /// </summary>
    /// <value>
    /// The MaxLogFileCount property specifies the maximum file count of log files.
    /// </value>
	  [Description("A string specifying the maximum file count of log files. When the limit is hit, a new log is created in the same folder with the date and time appended to the end and the oldest log file will be deleted.")]
    [Category("Logging")]
    [DefaultValueAttribute(-1)]
    [DisplayName("Max Log File Count")]
	  [RefreshProperties(RefreshProperties.All)]
    public int MaxLogFileCount {
      get{
        int value = this._MaxLogFileCount;
        return value;
      }
      // An integer defaulting to -1 in the attribute, Clear and Remove, and negative input passes
      // unchecked. SetValue formats it with Convert.ToString in the current culture, while the
      // ConnectionString getter formats it again with the invariant culture.
      set {
        this._MaxLogFileCount = value;
        SetValue("Max Log File Count", value);
      }
    }

    /// <summary>
    /// Gets or sets the MaxLogFileSize property.
    /// </summary>
    /// <value>
    /// The MaxLogFileSize property specifies the maximum file size of log files.
    /// </value>
	  [Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [Category("Logging")]
    [DefaultValueAttribute("100MB")]
    [DisplayName("Max Log File Size")]
	  [RefreshProperties(RefreshProperties.All)]
    public string MaxLogFileSize {
      get{
        string value = this._MaxLogFileSize;
        return value;
      }
      // Stored as text such as '100MB'. The size and unit are not parsed here, so '10 MB' and
      // 'ten' are kept alike.
      set {
        this._MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }

    /// <summary>
    /// Gets or sets the MaxResults property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Category("")]
    [DisplayName("Max Results")]
    [DefaultValueAttribute("10000")]
	  [Description("The maximum number of total results to return from Elasticsearch when using the default Search API.")]
	  [RefreshProperties(RefreshProperties.All)]
    public string MaxResults {
      get{
        string value = this._MaxResults;
        return value;
      }
      // String-typed even though it looks numeric: the default '10000' is text, and
      // Convert.ToString keeps any input, such as '-5', without validation.
      set {
        this._MaxResults = value;
        SetValue("Max Results", value);
      }
    }

    /// <summary>
    /// Gets or sets the MaxRows property.
    /// </summary>
    /// <value>
    /// Integer
    /// </value>
	  [Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
    [Category("Misc")]
    [DefaultValueAttribute(-1)]
    [DisplayName("Max Rows")]
	  [RefreshProperties(RefreshProperties.All)]
    public int MaxRows {
      get{
        int value = this._MaxRows;
        return value;
      }
      // An integer defaulting to -1. Assigning true through the indexer stores 1, because
      // Convert.ToInt32 accepts a boxed bool.
      set {
        this._MaxRows = value;
        SetValue("Max Rows", value);
      }
    }

    /// <summary>
    /// Gets or sets the Offline property.
    /// </summary>
    /// <value>
    /// The Offline property determines whether the provider connects to live data or uses cached data.
    /// </value>
	  [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [Category("Caching")]
    [DefaultValueAttribute(false)]
    [DisplayName("Offline")]
    [RefreshProperties(RefreshProperties.All)]
    public bool Offline {
      get{
        bool value = this._Offline;
        return value;
      }
      // A bool defaulting to false, stored under 'Offline'. This single-word key matches the same
      // way in ContainsKey, Remove and TryGetValue apart from case.
      set {
        this._Offline = value;
        SetValue("Offline", value);
      }
    }

    /// <summary>
    /// Gets or sets the Other property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("These hidden properties are used only in specific use cases.")]
    [Category("Misc")]
    [DefaultValueAttribute("")]
    [DisplayName("Other")]
    [RefreshProperties(RefreshProperties.All)]
    public string Other {
      get{
        string value = this._Other;
        return value;
      }
      // The whole text is stored as a single value under 'Other'. Nothing in this class splits it
      // into separate settings.
      set {
        this._Other = value;
        SetValue("Other", value);
      }
    }

    /// <summary>
    /// Gets or sets the PageSize property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
	  [Description("The number of results to return per request from Elasticsearch.")]
    [Category("")]
    [DisplayName("Page Size")]
    [DefaultValueAttribute("10000")]
	  [RefreshProperties(RefreshProperties.All)]
    public string PageSize {
      get{
        string value = this._PageSize;
        return value;
      }
      // A string defaulting to '10000'. Unlike the integer settings, no numeric conversion happens
      // on the indexer path.
      set {
        this._PageSize = value;
        SetValue("Page Size", value);
      }
    }

    /// <summary>
    /// Gets or sets the Password property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The password used to authenticate to Elasticsearch.")]
    [Category("Authentication")]
    [PasswordPropertyText(true)]
    [DefaultValueAttribute("")]
    [DisplayName("Password")]
    [RefreshProperties(RefreshProperties.All)]
    public string Password {
      get{
        string value = this._Password;
        return value;
      }
      // The key 'Password' is distinct from the extra keyword 'pwd'. TrySetValue stores 'pwd' only
      // in UndocumentedProperties, so setting it never changes this field.
      set {
        this._Password = value;
        SetValue("Password", value);
      }
    }

    /// <summary>
    /// Gets or sets the PoolIdleTimeout property.
    /// </summary>
    /// <value>
    /// Integer
    /// </value>
	  [Description("The allowed idle time for a connection before it is closed.")]
    [Category("Misc")]
    [DefaultValueAttribute(60)]
    [DisplayName("Pool Idle Timeout")]
	  [RefreshProperties(RefreshProperties.All)]
    public int PoolIdleTimeout {
      get{
        int value = this._PoolIdleTimeout;
        return value;
      }
      // An integer defaulting to 60 in the attribute, Clear and Remove. Zero and negatives are
      // stored without complaint.
      set {
        this._PoolIdleTimeout = value;
        SetValue("Pool Idle Timeout", value);
      }
    }

    /// <summary>
    /// Gets or sets the PoolMaxSize property.
    /// </summary>
    /// <value>
    /// Integer
    /// </value>
	  [Description("The maximum connections in the pool.")]
    [Category("Misc")]
    [DefaultValueAttribute(100)]
    [DisplayName("Pool Max Size")]
	  [RefreshProperties(RefreshProperties.All)]
    public int PoolMaxSize {
      get{
        int value = this._PoolMaxSize;
        return value;
      }
      // An integer defaulting to 100. It is not compared with PoolMinSize, so a maximum below the
      // minimum is stored as given.
      set {
        this._PoolMaxSize = value;
        SetValue("Pool Max Size", value);
      }
    }

    /// <summary>
    /// Gets or sets the PoolMinSize property.
    /// </summary>
    /// <value>
    /// Integer
    /// </value>
	  [Description("The minimum number of connections in the pool.")]
    [Category("Misc")]
    [DefaultValueAttribute(1)]
    [DisplayName("Pool Min Size")]
	  [RefreshProperties(RefreshProperties.All)]
    public int PoolMinSize {
      get{
        int value = this._PoolMinSize;
        return value;
      }
      // An integer defaulting to 1. No check ties it to PoolMaxSize or to UseConnectionPooling.
      set {
        this._PoolMinSize = value;
        SetValue("Pool Min Size", value);
      }
    }

    /// <summary>
    /// Gets or sets the PoolWaitTime property.
    /// </summary>
    /// <value>
    /// Integer
    /// </value>
	  [Description("The max seconds to wait for an available connection.")]
    [Category("Misc")]
    [DefaultValueAttribute(60)]
    [DisplayName("Pool Wait Time")]
	  [RefreshProperties(RefreshProperties.All)]
    public int PoolWaitTime {
      get{
        int value = this._PoolWaitTime;
        return value;
      }
      // An integer defaulting to 60, stored under 'Pool Wait Time' and read back as a boxed int
      // through the indexer.
      set {
        this._PoolWaitTime = value;
        SetValue("Pool Wait Time", value);
      }
    }

    /// <summary>
    /// Gets or sets the Port property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The port for the Elasticsearch REST server.")]
    [Category("Authentication")]
	  [MyBrowsable()]
    [DefaultValueAttribute("9200")]
    [DisplayName("Port")]
    [RefreshProperties(RefreshProperties.All)]
    public string Port {
      get{
        string value = this._Port;
        return value;
      }
      // String-typed even though it holds a number: the default '9200' is text, and a boxed int
      // 9300 given to the indexer becomes '9300' through Convert.ToString. Unlike ProxyPort and
      // FirewallPort, no Int32 conversion is applied, so non-numeric text is accepted.
      set {
        this._Port = value;
        SetValue("Port", value);
      }
    }

    /// <summary>
    /// Gets or sets the ProxyAuthScheme property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
    [Category("Proxy")]
	  [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    [DefaultValueAttribute("BASIC")]
	  [TypeConverterAttribute(typeof(ElasticsearchConnectionStringBuilderConverter))]
    [DisplayName("Proxy Auth Scheme")]
	  [RefreshProperties(RefreshProperties.All)]
    public string ProxyAuthScheme {
      get{
        string value = this._ProxyAuthScheme;
        return value;
      }
      // The default 'BASIC' is repeated in Clear and Remove. Values outside the CandidateValue
      // list are kept as typed.
      set {
        this._ProxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }

    /// <summary>
    /// Gets or sets the ProxyAutoDetect property.
    /// </summary>
    /// <value>
    /// Boolean
    /// </value>
    [Description("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.")]
    [Category("Proxy")]
    [DefaultValueAttribute(true)]
    [DisplayName("Proxy Auto Detect")]
	  [RefreshProperties(RefreshProperties.All)]
    public bool ProxyAutoDetect {
      get{
        bool value = this._ProxyAutoDetect;
        return value;
      }
      // A bool defaulting to true, like FlattenObjects and SupportEnhancedSQL. Removing its entry
      // or calling Clear sets it back to true.
      set {
        this._ProxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);
      }
    }

    /// <summary>
    /// Gets or sets the ProxyExceptions property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("A semicolon separated list of destination hostnames or IPs that are exempt from connecting through the ProxyServer .")]
    [Category("Proxy")]
    [DefaultValueAttribute("")]
    [DisplayName("Proxy Exceptions")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyExceptions {
      get{
        string value = this._ProxyExceptions;
        return value;
      }
      // The semicolon-separated host list is kept as one string. Nothing here splits or trims it.
      set {
        this._ProxyExceptions = value;
        SetValue("Proxy Exceptions", value);
      }
    }

    /// <summary>
    /// Gets or sets the ProxyPassword property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("A password to be used to authenticate to the ProxyServer proxy.")]
    [Category("Proxy")]
    [PasswordPropertyText(true)]
    [DefaultValueAttribute("")]
    [DisplayName("Proxy Password")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyPassword {
      get{
        string value = this._ProxyPassword;
        return value;
      }
      // Handled like every other string setting. PasswordPropertyText changes only how a property
      // grid displays it.
      set {
        this._ProxyPassword = value;
        SetValue("Proxy Password", value);
      }
    }

    /// <summary>
    /// Gets or sets the ProxyPort property.
    /// </summary>
    /// <value>
    /// Integer
    /// </value>
	  [Description("The TCP port the ProxyServer proxy is running on.")]
    [Category("Proxy")]
    [DefaultValueAttribute(80)]
    [DisplayName("Proxy Port")]
	  [RefreshProperties(RefreshProperties.All)]
    public int ProxyPort {
      get{
        int value = this._ProxyPort;
        return value;
      }
      // An integer defaulting to 80. Text such as '8080' converts through Convert.ToInt32, while
      // '8080/tcp' throws FormatException.
      set {
        this._ProxyPort = value;
        SetValue("Proxy Port", value);
      }
    }

    /// <summary>
    /// Gets or sets the ProxyServer property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
    [Category("Proxy")]
    [DefaultValueAttribute("")]
    [DisplayName("Proxy Server")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyServer {
      get{
        string value = this._ProxyServer;
        return value;
      }
      // Stored under 'Proxy Server' with no host-name check. ProxyAutoDetect and this value are
      // kept independently.
      set {
        this._ProxyServer = value;
        SetValue("Proxy Server", value);
      }
    }

    /// <summary>
    /// Gets or sets the ProxySSLType property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
	  [Description("The SSL type to use when connecting to the ProxyServer proxy.")]
    [Category("Proxy")]
	  [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    [DefaultValueAttribute("AUTO")]
	  [TypeConverterAttribute(typeof(ElasticsearchConnectionStringBuilderConverter))]
    [DisplayName("Proxy SSL Type")]
	  [RefreshProperties(RefreshProperties.All)]
    public string ProxySSLType {
      get{
        string value = this._ProxySSLType;
        return value;
      }
      // The default 'AUTO' lives in the attribute, Clear and Remove. Any other text is accepted.
      set {
        this._ProxySSLType = value;
        SetValue("Proxy SSL Type", value);
      }
    }

    /// <summary>
    /// Gets or sets the ProxyUser property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("A user name to be used to authenticate to the ProxyServer proxy.")]
    [Category("Proxy")]
    [DefaultValueAttribute("")]
    [DisplayName("Proxy User")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyUser {
      get{
        string value = this._ProxyUser;
        return value;
      }
      // Reached as 'proxyuser'. It is independent of User and FirewallUser even though all three
      // hold user names.
      set {
        this._ProxyUser = value;
        SetValue("Proxy User", value);
      }
    }

    /// <summary>
    /// Gets or sets the PseudoColumns property.
    /// </summary>
    /// <value>
    /// The PseudoColumns property indicates whether or not to include pseudo columns as columns to the table.
    /// </value>
	  [Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
    [Category("Misc")]
    [DefaultValueAttribute("")]
    [DisplayName("Pseudo Columns")]
	  [RefreshProperties(RefreshProperties.All)]
    public string PseudoColumns {
      get{
        string value = this._PseudoColumns;
        return value;
      }
      // Although its description speaks of a yes-or-no choice, this is a string setting: any text
      // is stored, and the default is the empty string.
      set {
        this._PseudoColumns = value;
        SetValue("Pseudo Columns", value);
      }
    }

    /// <summary>
    /// Gets or sets the QueryPassthrough property.
    /// </summary>
    /// <value>
    /// The QueryPassthrough property indicates whether or not to pass queries unmodified to Elasticsearch.
    /// </value>
	  [Description("This option allows you to pass exact queries to Elasticsearch.")]
    [Category("")]
    [DefaultValueAttribute(false)]
    [DisplayName("Query Passthrough")]
	  [RefreshProperties(RefreshProperties.All)]
    public bool QueryPassthrough {
      get{
        bool value = this._QueryPassthrough;
        return value;
      }
      // A bool defaulting to false. Through the indexer, the text 'True' in any case is accepted.
      set {
        this._QueryPassthrough = value;
        SetValue("Query Passthrough", value);
      }
    }

    /// <summary>
    /// Gets or sets the Readonly property.
    /// </summary>
    /// <value>
    /// Boolean
    /// </value>
	  [Description("You can use this property to enforce read-only access to Elasticsearch from the provider.")]
    [Category("Misc")]
    [DefaultValueAttribute(false)]
    [DisplayName("Readonly")]
	  [RefreshProperties(RefreshProperties.All)]
    public bool Readonly {
      get{
        bool value = this._Readonly;
        return value;
      }
      // A bool defaulting to false. The builder stores the flag only; nothing here enforces it.
      set {
        this._Readonly = value;
        SetValue("Readonly", value);
      }
    }

    /// <summary>
    /// Gets or sets the RowScanDepth property.
    /// </summary>
    /// <value>
    /// The RowScanDepth property is used to set the number of rows that is scanned to get column metadata for a table.
    /// </value>
	  [Description("The maximum number of rows to scan when generating table metadata. Set this property to gain more control over how the provider detects arrays.")]
    [Category("")]
    [DefaultValueAttribute("100")]
    [DisplayName("Row Scan Depth")]
	  [RefreshProperties(RefreshProperties.All)]
    public string RowScanDepth {
      get{
        string value = this._RowScanDepth;
        return value;
      }
      // A string defaulting to '100'. The indexer applies only Convert.ToString, so it does not
      // check that the text is a number.
      set {
        this._RowScanDepth = value;
        SetValue("Row Scan Depth", value);
      }
    }

    /// <summary>
    /// Gets or sets the RTK property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The runtime key used for licensing.")]
    [Category("Misc")]
    [DefaultValueAttribute("")]
    [DisplayName("RTK")]
    [RefreshProperties(RefreshProperties.All)]
    public string RTK {
      get{
        string value = this._RTK;
        return value;
      }
      // A short single-word key, so 'RTK', 'rtk' and the normalized 'rtk' match alike. It is
      // stored as given and reset to the empty string.
      set {
        this._RTK = value;
        SetValue("RTK", value);
      }
    }

    /// <summary>
    /// Gets or sets the ScrollDuration property.
    /// </summary>
    /// <value>
    /// The ScrollDuration property specifies the time unit to use when retrieving results via the Scroll API.
    /// </value>
	  [Description("Specifies the time unit to use when retrieving results via the Scroll API.")]
    [Category("")]
    [DefaultValueAttribute("1m")]
    [DisplayName("Scroll Duration")]
	  [RefreshProperties(RefreshProperties.All)]
    public string ScrollDuration {
      get{
        string value = this._ScrollDuration;
        return value;
      }
      // A string defaulting to '1m'. The duration text is not parsed here, so '30s' and 'abc' are
      // kept alike.
      set {
        this._ScrollDuration = value;
        SetValue("Scroll Duration", value);
      }
    }

    /// <summary>
    /// Gets or sets the Server property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The host name or IP address of the Elasticsearch REST server.")]
    [Category("Authentication")]
	  [MyBrowsable()]
    [DefaultValueAttribute("")]
    [DisplayName("Server")]
    [RefreshProperties(RefreshProperties.All)]
    public string Server {
      get{
        string value = this._Server;
        return value;
      }
      // Host text is stored as given under 'Server'. It is not combined with Port here; each value
      // lives under its own key.
      set {
        this._Server = value;
        SetValue("Server", value);
      }
    }

    /// <summary>
    /// Gets or sets the SSLClientCert property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).")]
    [Category("SSL")]
    [DefaultValueAttribute("")]
    [DisplayName("SSL Client Cert")]
	  [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLClientCert {
      get{
        string value = this._SSLClientCert;
        return value;
      }
      // Edited with a multiline editor, so the value may contain line breaks. It is stored
      // unchanged, line breaks included.
      set {
        this._SSLClientCert = value;
        SetValue("SSL Client Cert", value);
      }
    }

    /// <summary>
    /// Gets or sets the SSLClientCertPassword property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The password for the TLS/SSL client certificate.")]
    [Category("SSL")]
    [PasswordPropertyText(true)]
    [DefaultValueAttribute("")]
    [DisplayName("SSL Client Cert Password")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLClientCertPassword {
      get{
        string value = this._SSLClientCertPassword;
        return value;
      }
      // A plain string setting. PasswordPropertyText affects only how it is displayed.
      set {
        this._SSLClientCertPassword = value;
        SetValue("SSL Client Cert Password", value);
      }
    }

    /// <summary>
    /// Gets or sets the SSLClientCertSubject property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The subject of the TLS/SSL client certificate.")]
    [Category("SSL")]
    [DefaultValueAttribute("*")]
    [DisplayName("SSL Client Cert Subject")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLClientCertSubject {
      get{
        string value = this._SSLClientCertSubject;
        return value;
      }
      // The default '*' is repeated in the attribute, Clear and Remove. Any subject text is
      // accepted.
      set {
        this._SSLClientCertSubject = value;
        SetValue("SSL Client Cert Subject", value);
      }
    }

    /// <summary>
    /// Gets or sets the SSLClientCertType property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
	  [Description("The type of key store containing the TLS/SSL client certificate.")]
    [Category("SSL")]
	  [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
    [DefaultValueAttribute("USER")]
	  [TypeConverterAttribute(typeof(ElasticsearchConnectionStringBuilderConverter))]
    [DisplayName("SSL Client Cert Type")]
	  [RefreshProperties(RefreshProperties.All)]
    public string SSLClientCertType {
      get{
        string value = this._SSLClientCertType;
        return value;
      }
      // The default 'USER' is kept in three places. Store types outside the CandidateValue list
      // are stored as typed.
      set {
        this._SSLClientCertType = value;
        SetValue("SSL Client Cert Type", value);
      }
    }

    /// <summary>
    /// Gets or sets the SSLServerCert property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
    [Category("SSL")]
    [DefaultValueAttribute("")]
    [DisplayName("SSL Server Cert")]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLServerCert {
      get{
        string value = this._SSLServerCert;
        return value;
      }
      // May hold multiline text through its editor. It is stored unchanged under 'SSL Server
      // Cert'.
      set {
        this._SSLServerCert = value;
        SetValue("SSL Server Cert", value);
      }
    }

    /// <summary>
    /// Gets or sets the SupportEnhancedSQL property.
    /// </summary>
    /// <value>
    /// Boolean
    /// </value>
	  [Description("This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.")]
    [Category("Misc")]
    [DefaultValueAttribute(true)]
    [DisplayName("Support Enhanced SQL")]
	  [RefreshProperties(RefreshProperties.All)]
    public bool SupportEnhancedSQL {
      get{
        bool value = this._SupportEnhancedSQL;
        return value;
      }
      // A bool defaulting to true. Clear and Remove restore true, so removing its entry turns the
      // feature back on.
      set {
        this._SupportEnhancedSQL = value;
        SetValue("Support Enhanced SQL", value);
      }
    }

    /// <summary>
    /// Gets or sets the Tables property.
    /// </summary>
    /// <value>
    /// The Tables property lists the database tables that are available through this connection.
    /// </value>
	  [Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
    [Category("Schema")]
    [DefaultValueAttribute("")]
    [DisplayName("Tables")]
	  [RefreshProperties(RefreshProperties.All)]
    public string Tables {
      get{
        string value = this._Tables;
        return value;
      }
      // The comma list is kept as one string. Nothing here splits it into table names or trims
      // spaces.
      set {
        this._Tables = value;
        SetValue("Tables", value);
      }
    }

    /// <summary>
    /// Gets or sets the TemporaryTokenDuration property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The amount of time (in seconds) an AWS temporary token will last.")]
    [Category("Authentication")]
    [MyBrowsable()]
    [DefaultValueAttribute("3600")]
    [DisplayName("Temporary Token Duration")]
    [RefreshProperties(RefreshProperties.All)]
    public string TemporaryTokenDuration {
      get{
        string value = this._TemporaryTokenDuration;
        return value;
      }
      // A string defaulting to '3600'. No numeric conversion is applied, so the indexer stores any
      // text.
      set {
        this._TemporaryTokenDuration = value;
        SetValue("Temporary Token Duration", value);
      }
    }

    /// <summary>
    /// Gets or sets the Timeout property.
    /// </summary>
    /// <value>
    /// Integer
    /// </value>
	  [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [Category("Misc")]
    [DefaultValueAttribute(60)]
    [DisplayName("Timeout")]
	  [RefreshProperties(RefreshProperties.All)]
    public int Timeout {
      get{
        int value = this._Timeout;
        return value;
      }
      // An integer defaulting to 60. Zero and negative values pass unchecked, and non-numeric text
      // given to the indexer throws FormatException.
      set {
        this._Timeout = value;
        SetValue("Timeout", value);
      }
    }

    /// <summary>
    /// Gets or sets the UseConnectionPooling property.
    /// </summary>
    /// <value>
    /// Boolean
    /// </value>
    [Description("This property enables connection pooling.")]
    [Category("Misc")]
    [DefaultValueAttribute(false)]
    [DisplayName("Use Connection Pooling")]
	  [RefreshProperties(RefreshProperties.All)]
    public bool UseConnectionPooling {
      get{
        bool value = this._UseConnectionPooling;
        return value;
      }
      // A bool defaulting to false. The pool size and timing settings are stored whatever this
      // flag holds.
      set {
        this._UseConnectionPooling = value;
        SetValue("Use Connection Pooling", value);
      }
    }

    /// <summary>
    /// Gets or sets the User property.
    /// </summary>
    /// <value>
    /// String
    /// </value>
    [Description("The user who is authenticating to Elasticsearch.")]
    [Category("Authentication")]
    [DefaultValueAttribute("")]
    [DisplayName("User")]
    [RefreshProperties(RefreshProperties.All)]
    public string User {
      get{
        string value = this._User;
        return value;
      }
      // Kept apart from the extra keywords 'uid' and 'username', which TrySetValue stores in
      // UndocumentedProperties rather than in this field.
      set {
        this._User = value;
        SetValue("User", value);
      }
    }

    /// <summary>
    /// Gets or sets the Verbosity property.
    /// </summary>
    /// <value>
    /// The Verbosity property controls the amount of detail included in the log file.
    /// </value>
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [Category("Logging")]
    [DefaultValueAttribute("1")]
    [DisplayName("Verbosity")]
    [RefreshProperties(RefreshProperties.All)]
    public string Verbosity {
      get{
        string value = this._Verbosity;
        return value;
      }
      // A string defaulting to '1'. Both '5' and 'high' are stored, because only Convert.ToString
      // is applied.
      set {
        this._Verbosity = value;
        SetValue("Verbosity", value);
      }
    }

    /// <summary>
    /// Gets or sets the Views property.
    /// </summary>
    /// <value>
    /// The Views property lists the database views that are available through this connection.
    /// </value>
    [Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
    [Category("Schema")]
    [DefaultValueAttribute("")]
    [DisplayName("Views")]
    [RefreshProperties(RefreshProperties.All)]
    public string Views {
      get{
        string value = this._Views;
        return value;
      }
      // Like Tables, the list is kept as a single string and reset to the empty string by Clear
      // and Remove.
      set {
        this._Views = value;
        SetValue("Views", value);
      }
    }

    /// <summary>
    /// Gets or sets the value associated with the specified key.
    /// </summary>
    /// <param name="key">The key of the item to get or set.</param>
    /// <returns>The value associated with the specified key. If the specified key is not a supported keyword, an ArgumentException is thrown.</returns>
    /// <exception cref="T:System.ArgumentException">key is not a supported keyword.</exception>
    public override object this[string key] {
      // For any of the 74 settings the typed value comes back boxed. For example, this["max rows"]
      // normalizes to 'maxrows' and returns the int -1 on a fresh builder, not a string. An extra
      // keyword that was never set returns null rather than throwing.
      get{
        object value = null;
        if (TryGetValue(key, out value)) {
          return value;
        }else {
          throw InvalidKeyword(key);
        }
      }
      // TrySetValue converts the value and assigns it through the typed property, so
      // this["Timeout"] = "30" updates both the field and the base entry. An unknown key throws
      // ArgumentException. Conversion errors such as FormatException escape unchanged, and the
      // setting keeps its old value.
      set {
        if(!TrySetValue(key, value)) {
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// Clears the contents of the ElasticsearchConnectionStringBuilder instance.
    /// </summary>
    public override void Clear() {
      // Assigns the fields directly rather than through the setters, so no base entries are
      // created: after Clear the base store is empty while every getter returns its default. These
      // literals must match the DefaultValue attributes and the resets in Remove.
      this._AuthScheme = "None";
      this._AutoCache = false;
      this._AWSAccessKey = "";
      this._AWSRegion = "NORTHERNVIRGINIA";
      this._AWSRoleARN = "";
      this._AWSSecretKey = "";
      this._AWSSessionToken = "";
      this._CacheConnection = "";
      // A verbatim literal, so the backslashes are single characters. It produces the same path
      // the attribute writes with escaped backslashes.
      this._CacheLocation = @"%APPDATA%\CData\Elasticsearch Data Provider";
      this._CacheMetadata = false;
      this._CacheProvider = "";
      this._CacheTolerance = 600;
      this._ClientSideEvaluation = false;
      this._ConnectionLifeTime = 0;
      this._DataModel = "Document";
      this._FirewallPassword = "";
      this._FirewallPort = 0;
      this._FirewallServer = "";
      this._FirewallType = "NONE";
      this._FirewallUser = "";
      this._FlattenArrays = "";
      // True, not false, and the same true is restored by Remove.
      this._FlattenObjects = true;
      this._GenerateSchemaFiles = "Never";
      this._KerberosKDC = "";
      this._KerberosKeytabFile = "";
      this._KerberosRealm = "";
      this._KerberosServiceKDC = "";
      this._KerberosServiceRealm = "";
      this._KerberosSPN = "";
      this._KerberosTicketCache = "";
      this._Location = @"%APPDATA%\CData\Elasticsearch Data Provider\Schema";
      this._Logfile = "";
      this._LogModules = "";
      // -1 is the default for both MaxLogFileCount and MaxRows.
      this._MaxLogFileCount = -1;
      this._MaxLogFileSize = "100MB";
      this._MaxResults = "10000";
      this._MaxRows = -1;
      this._Offline = false;
      this._Other = "";
      this._PageSize = "10000";
      this._Password = "";
      this._PoolIdleTimeout = 60;
      this._PoolMaxSize = 100;
      this._PoolMinSize = 1;
      this._PoolWaitTime = 60;
      this._Port = "9200";
      this._ProxyAuthScheme = "BASIC";
      this._ProxyAutoDetect = true;
      this._ProxyExceptions = "";
      this._ProxyPassword = "";
      this._ProxyPort = 80;
      this._ProxyServer = "";
      this._ProxySSLType = "AUTO";
      this._ProxyUser = "";
      this._PseudoColumns = "";
      this._QueryPassthrough = false;
      this._Readonly = false;
      this._RowScanDepth = "100";
      this._RTK = "";
      this._ScrollDuration = "1m";
      this._Server = "";
      this._SSLClientCert = "";
      this._SSLClientCertPassword = "";
      this._SSLClientCertSubject = "*";
      this._SSLClientCertType = "USER";
      this._SSLServerCert = "";
      this._SupportEnhancedSQL = true;
      this._Tables = "";
      this._TemporaryTokenDuration = "3600";
      this._Timeout = 60;
      this._UseConnectionPooling = false;
      this._User = "";
      this._Verbosity = "1";
      this._Views = "";
      // Drops every extra keyword at once. UndocumentedProperties builds a new, empty dictionary
      // on its next access.
      this._undocumentedProperties = null;
      // Empties the inherited store last, after the typed state has been reset. The cached keyword
      // lists are kept because their contents never change.
      base.Clear();
    }

    /// <summary>
    /// Gets an ICollection that contains the keys in the ElasticsearchConnectionStringBuilder.
    /// </summary>
    public override ICollection Keys {
		  get {
			  // Built lazily on the first read. Unlike the base Keys, it always lists all 74
			  // display names, whether or not a value has been set.
			  if (_validKeyWords == null) {
				  List<string> keywords = new List<string>();
				  keywords.Add("Auth Scheme");
				  keywords.Add("Auto Cache");
				  keywords.Add("AWS Access Key");
				  keywords.Add("AWS Region");
				  keywords.Add("AWS Role ARN");
				  keywords.Add("AWS Secret Key");
				  keywords.Add("AWS Session Token");
				  keywords.Add("Cache Connection");
				  keywords.Add("Cache Location");
				  keywords.Add("Cache Metadata");
				  keywords.Add("Cache Provider");
				  keywords.Add("Cache Tolerance");
				  keywords.Add("Client Side Evaluation");
				  keywords.Add("Connection Life Time");
				  keywords.Add("Data Model");
				  keywords.Add("Firewall Password");
				  keywords.Add("Firewall Port");
				  keywords.Add("Firewall Server");
				  keywords.Add("Firewall Type");
				  keywords.Add("Firewall User");
				  keywords.Add("Flatten Arrays");
				  keywords.Add("Flatten Objects");
				  keywords.Add("Generate Schema Files");
				  keywords.Add("Kerberos KDC");
				  keywords.Add("Kerberos Keytab File");
				  keywords.Add("Kerberos Realm");
				  keywords.Add("Kerberos Service KDC");
				  keywords.Add("Kerberos Service Realm");
				  keywords.Add("Kerberos SPN");
				  keywords.Add("Kerberos Ticket Cache");
				  keywords.Add("Location");
				  keywords.Add("Logfile");
				  keywords.Add("Log Modules");
				  keywords.Add("Max Log File Count");
				  keywords.Add("Max Log File Size");
				  keywords.Add("Max Results");
				  keywords.Add("Max Rows");
				  keywords.Add("Offline");
				  keywords.Add("Other");
				  keywords.Add("Page Size");
				  keywords.Add("Password");
				  keywords.Add("Pool Idle Timeout");
				  keywords.Add("Pool Max Size");
				  keywords.Add("Pool Min Size");
				  keywords.Add("Pool Wait Time");
				  keywords.Add("Port");
				  keywords.Add("Proxy Auth Scheme");
				  keywords.Add("Proxy Auto Detect");
				  keywords.Add("Proxy Exceptions");
				  keywords.Add("Proxy Password");
				  keywords.Add("Proxy Port");
				  keywords.Add("Proxy Server");
				  keywords.Add("Proxy SSL Type");
				  keywords.Add("Proxy User");
				  keywords.Add("Pseudo Columns");
				  keywords.Add("Query Passthrough");
				  keywords.Add("Readonly");
				  keywords.Add("Row Scan Depth");
				  keywords.Add("RTK");
				  keywords.Add("Scroll Duration");
				  keywords.Add("Server");
				  keywords.Add("SSL Client Cert");
				  keywords.Add("SSL Client Cert Password");
				  keywords.Add("SSL Client Cert Subject");
				  keywords.Add("SSL Client Cert Type");
				  keywords.Add("SSL Server Cert");
				  keywords.Add("Support Enhanced SQL");
				  keywords.Add("Tables");
				  keywords.Add("Temporary Token Duration");
				  keywords.Add("Timeout");
				  keywords.Add("Use Connection Pooling");
				  keywords.Add("User");
				  keywords.Add("Verbosity");
				  keywords.Add("Views");
				  // The array is wrapped read-only, so callers cannot change the list that the
				  // ConnectionString getter walks.
				  this._validKeyWords = new ReadOnlyCollection<string>(keywords.ToArray());
			  }
			  return _validKeyWords;
		  }
    }


    /// <summary>
    /// Removes the entry with the specified key from the ElasticsearchConnectionStringBuilder instance.
    /// </summary>
    /// <param name="key">The key of the key/value pair to be removed from the connection string in this ElasticsearchConnectionStringBuilder.</param>
    /// <returns>true if the key existed within the connection string and was removed; false if the key did not exist.</returns>
    public override bool Remove(string key) {
      // Each check needs both an ignore-case match with the spaced display name and a successful
      // base.Remove before the field goes back to its default. For example, Remove("cache
      // tolerance") after CacheTolerance = 300 drops the entry and restores 600. If the name
      // matches but the base has no entry, the field is left alone and the method returns false.
      if ((_comparer.Compare(key, "Auth Scheme") == 0) && base.Remove(key)) {
        this._AuthScheme = "None";
        return true;
      }
      if ((_comparer.Compare(key, "Auto Cache") == 0) && base.Remove(key)) {
        this._AutoCache = false;
        return true;
      }
      if ((_comparer.Compare(key, "AWS Access Key") == 0) && base.Remove(key)) {
        this._AWSAccessKey = "";
        return true;
      }
      if ((_comparer.Compare(key, "AWS Region") == 0) && base.Remove(key)) {
        this._AWSRegion = "NORTHERNVIRGINIA";
        return true;
      }
      if ((_comparer.Compare(key, "AWS Role ARN") == 0) && base.Remove(key)) {
        this._AWSRoleARN = "";
        return true;
      }
      if ((_comparer.Compare(key, "AWS Secret Key") == 0) && base.Remove(key)) {
        this._AWSSecretKey = "";
        return true;
      }
      if ((_comparer.Compare(key, "AWS Session Token") == 0) && base.Remove(key)) {
        this._AWSSessionToken = "";
        return true;
      }
      if ((_comparer.Compare(key, "Cache Connection") == 0) && base.Remove(key)) {
        this._CacheConnection = "";
        return true;
      }
      if ((_comparer.Compare(key, "Cache Location") == 0) && base.Remove(key)) {
        this._CacheLocation = @"%APPDATA%\CData\Elasticsearch Data Provider";
        return true;
      }
      if ((_comparer.Compare(key, "Cache Metadata") == 0) && base.Remove(key)) {
        this._CacheMetadata = false;
        return true;
      }
      if ((_comparer.Compare(key, "Cache Provider") == 0) && base.Remove(key)) {
        this._CacheProvider = "";
        return true;
      }
      if ((_comparer.Compare(key, "Cache Tolerance") == 0) && base.Remove(key)) {
        this._CacheTolerance = 600;
        return true;
      }
      if ((_comparer.Compare(key, "Client Side Evaluation") == 0) && base.Remove(key)) {
        this._ClientSideEvaluation = false;
        return true;
      }
      if ((_comparer.Compare(key, "Connection Life Time") == 0) && base.Remove(key)) {
        this._ConnectionLifeTime = 0;
        return true;
      }
      if ((_comparer.Compare(key, "Data Model") == 0) && base.Remove(key)) {
        this._DataModel = "Document";
        return true;
      }
      if ((_comparer.Compare(key, "Firewall Password") == 0) && base.Remove(key)) {
        this._FirewallPassword = "";
        return true;
      }
      if ((_comparer.Compare(key, "Firewall Port") == 0) && base.Remove(key)) {
        this._FirewallPort = 0;
        return true;
      }
      if ((_comparer.Compare(key, "Firewall Server") == 0) && base.Remove(key)) {
        this._FirewallServer = "";
        return true;
      }
      if ((_comparer.Compare(key, "Firewall Type") == 0) && base.Remove(key)) {
        this._FirewallType = "NONE";
        return true;
      }
      if ((_comparer.Compare(key, "Firewall User") == 0) && base.Remove(key)) {
        this._FirewallUser = "";
        return true;
      }
      if ((_comparer.Compare(key, "Flatten Arrays") == 0) && base.Remove(key)) {
        this._FlattenArrays = "";
        return true;
      }
      if ((_comparer.Compare(key, "Flatten Objects") == 0) && base.Remove(key)) {
        // Resets to true, matching Clear and the attribute.
        this._FlattenObjects = true;
        return true;
      }
      if ((_comparer.Compare(key, "Generate Schema Files") == 0) && base.Remove(key)) {
        this._GenerateSchemaFiles = "Never";
        return true;
      }
      if ((_comparer.Compare(key, "Kerberos KDC") == 0) && base.Remove(key)) {
        this._KerberosKDC = "";
        return true;
      }
      if ((_comparer.Compare(key, "Kerberos Keytab File") == 0) && base.Remove(key)) {
        this._KerberosKeytabFile = "";
        return true;
      }
      if ((_comparer.Compare(key, "Kerberos Realm") == 0) && base.Remove(key)) {
        this._KerberosRealm = "";
        return true;
      }
      if ((_comparer.Compare(key, "Kerberos Service KDC") == 0) && base.Remove(key)) {
        this._KerberosServiceKDC = "";
        return true;
      }
      if ((_comparer.Compare(key, "Kerberos Service Realm") == 0) && base.Remove(key)) {
        this._KerberosServiceRealm = "";
        return true;
      }
      if ((_comparer.Compare(key, "Kerberos SPN") == 0) && base.Remove(key)) {
        this._KerberosSPN = "";
        return true;
      }
      if ((_comparer.Compare(key, "Kerberos Ticket Cache") == 0) && base.Remove(key)) {
        this._KerberosTicketCache = "";
        return true;
      }
      if ((_comparer.Compare(key, "Location") == 0) && base.Remove(key)) {
        this._Location = @"%APPDATA%\CData\Elasticsearch Data Provider\Schema";
        return true;
      }
      if ((_comparer.Compare(key, "Logfile") == 0) && base.Remove(key)) {
        this._Logfile = "";
        return true;
      }
      if ((_comparer.Compare(key, "Log Modules") == 0) && base.Remove(key)) {
        this._LogModules = "";
        return true;
      }
      if ((_comparer.Compare(key, "Max Log File Count") == 0) && base.Remove(key)) {
        // The -1 here must match the attribute and Clear.
        this._MaxLogFileCount = -1;
        return true;
      }
      if ((_comparer.Compare(key, "Max Log File Size") == 0) && base.Remove(key)) {
        this._MaxLogFileSize = "100MB";
        return true;
      }
      if ((_comparer.Compare(key, "Max Results") == 0) && base.Remove(key)) {
        this._MaxResults = "10000";
        return true;
      }
      if ((_comparer.Compare(key, "Max Rows") == 0) && base.Remove(key)) {
        this._MaxRows = -1;
        return true;
      }
      if ((_comparer.Compare(key, "Offline") == 0) && base.Remove(key)) {
        this._Offline = false;
        return true;
      }
      if ((_comparer.Compare(key, "Other") == 0) && base.Remove(key)) {
        this._Other = "";
        return true;
      }
      if ((_comparer.Compare(key, "Page Size") == 0) && base.Remove(key)) {
        this._PageSize = "10000";
        return true;
      }
      if ((_comparer.Compare(key, "Password") == 0) && base.Remove(key)) {
        this._Password = "";
        return true;
      }
      if ((_comparer.Compare(key, "Pool Idle Timeout") == 0) && base.Remove(key)) {
        this._PoolIdleTimeout = 60;
        return true;
      }
      if ((_comparer.Compare(key, "Pool Max Size") == 0) && base.Remove(key)) {
        this._PoolMaxSize = 100;
        return true;
      }
      if ((_comparer.Compare(key, "Pool Min Size") == 0) && base.Remove(key)) {
        this._PoolMinSize = 1;
        return true;
      }
      if ((_comparer.Compare(key, "Pool Wait Time") == 0) && base.Remove(key)) {
        this._PoolWaitTime = 60;
        return true;
      }
      if ((_comparer.Compare(key, "Port") == 0) && base.Remove(key)) {
        this._Port = "9200";
        return true;
      }
      if ((_comparer.Compare(key, "Proxy Auth Scheme") == 0) && base.Remove(key)) {
        this._ProxyAuthScheme = "BASIC";
        return true;
      }
      if ((_comparer.Compare(key, "Proxy Auto Detect") == 0) && base.Remove(key)) {
        this._ProxyAutoDetect = true;
        return true;
      }
      if ((_comparer.Compare(key, "Proxy Exceptions") == 0) && base.Remove(key)) {
        this._ProxyExceptions = "";
        return true;
      }
      if ((_comparer.Compare(key, "Proxy Password") == 0) && base.Remove(key)) {
        this._ProxyPassword = "";
        return true;
      }
      if ((_comparer.Compare(key, "Proxy Port") == 0) && base.Remove(key)) {
        this._ProxyPort = 80;
        return true;
      }
      if ((_comparer.Compare(key, "Proxy Server") == 0) && base.Remove(key)) {
        this._ProxyServer = "";
        return true;
      }
      if ((_comparer.Compare(key, "Proxy SSL Type") == 0) && base.Remove(key)) {
        this._ProxySSLType = "AUTO";
        return true;
      }
      if ((_comparer.Compare(key, "Proxy User") == 0) && base.Remove(key)) {
        this._ProxyUser = "";
        return true;
      }
      if ((_comparer.Compare(key, "Pseudo Columns") == 0) && base.Remove(key)) {
        this._PseudoColumns = "";
        return true;
      }
      if ((_comparer.Compare(key, "Query Passthrough") == 0) && base.Remove(key)) {
        this._QueryPassthrough = false;
        return true;
      }
      if ((_comparer.Compare(key, "Readonly") == 0) && base.Remove(key)) {
        this._Readonly = false;
        return true;
      }
      if ((_comparer.Compare(key, "Row Scan Depth") == 0) && base.Remove(key)) {
        this._RowScanDepth = "100";
        return true;
      }
      if ((_comparer.Compare(key, "RTK") == 0) && base.Remove(key)) {
        this._RTK = "";
        return true;
      }
      if ((_comparer.Compare(key, "Scroll Duration") == 0) && base.Remove(key)) {
        this._ScrollDuration = "1m";
        return true;
      }
      if ((_comparer.Compare(key, "Server") == 0) && base.Remove(key)) {
        this._Server = "";
        return true;
      }
      if ((_comparer.Compare(key, "SSL Client Cert") == 0) && base.Remove(key)) {
        this._SSLClientCert = "";
        return true;
      }
      if ((_comparer.Compare(key, "SSL Client Cert Password") == 0) && base.Remove(key)) {
        this._SSLClientCertPassword = "";
        return true;
      }
      if ((_comparer.Compare(key, "SSL Client Cert Subject") == 0) && base.Remove(key)) {
        this._SSLClientCertSubject = "*";
        return true;
      }
      if ((_comparer.Compare(key, "SSL Client Cert Type") == 0) && base.Remove(key)) {
        this._SSLClientCertType = "USER";
        return true;
      }
      if ((_comparer.Compare(key, "SSL Server Cert") == 0) && base.Remove(key)) {
        this._SSLServerCert = "";
        return true;
      }
      if ((_comparer.Compare(key, "Support Enhanced SQL") == 0) && base.Remove(key)) {
        this._SupportEnhancedSQL = true;
        return true;
      }
      if ((_comparer.Compare(key, "Tables") == 0) && base.Remove(key)) {
        this._Tables = "";
        return true;
      }
      if ((_comparer.Compare(key, "Temporary Token Duration") == 0) && base.Remove(key)) {
        this._TemporaryTokenDuration = "3600";
        return true;
      }
      if ((_comparer.Compare(key, "Timeout") == 0) && base.Remove(key)) {
        this._Timeout = 60;
        return true;
      }
      if ((_comparer.Compare(key, "Use Connection Pooling") == 0) && base.Remove(key)) {
        this._UseConnectionPooling = false;
        return true;
      }
      if ((_comparer.Compare(key, "User") == 0) && base.Remove(key)) {
        this._User = "";
        return true;
      }
      if ((_comparer.Compare(key, "Verbosity") == 0) && base.Remove(key)) {
        this._Verbosity = "1";
        return true;
      }
      if ((_comparer.Compare(key, "Views") == 0) && base.Remove(key)) {
        this._Views = "";
        return true;
      }
      // Reached for compact names such as 'CacheTolerance', for extra keywords and for unknown
      // keys. None of these are removed here, either from the base store or from
      // UndocumentedProperties.
      return false;
    }

    /// <summary>
    /// Determines whether the ElasticsearchConnectionStringBuilder contains a specific key.
    /// </summary>
    /// <param name="keyword">The key to locate in the ElasticsearchConnectionStringBuilder.</param>
    /// <returns>true if the ElasticsearchConnectionStringBuilder contains an entry with the specified key; otherwise false.</returns>
    /// <exception cref="T:System.ArgumentNullException">keyword is null (Nothing in Visual Basic).</exception>
    public override bool ContainsKey(string keyword) {
      // Returns true for every documented setting whether or not it holds a value, matching either
      // the compact form 'AuthScheme' or the spaced form 'Auth Scheme' while ignoring case. Other
      // spacing is not normalized here, so 'Auth  Scheme' with two spaces falls through to the
      // base check.
      if (_comparer.Compare(keyword, "AuthScheme") == 0 || _comparer.Compare(keyword, "Auth Scheme") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "AutoCache") == 0 || _comparer.Compare(keyword, "Auto Cache") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "AWSAccessKey") == 0 || _comparer.Compare(keyword, "AWS Access Key") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "AWSRegion") == 0 || _comparer.Compare(keyword, "AWS Region") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "AWSRoleARN") == 0 || _comparer.Compare(keyword, "AWS Role ARN") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "AWSSecretKey") == 0 || _comparer.Compare(keyword, "AWS Secret Key") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "AWSSessionToken") == 0 || _comparer.Compare(keyword, "AWS Session Token") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "CacheConnection") == 0 || _comparer.Compare(keyword, "Cache Connection") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "CacheLocation") == 0 || _comparer.Compare(keyword, "Cache Location") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "CacheMetadata") == 0 || _comparer.Compare(keyword, "Cache Metadata") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "CacheProvider") == 0 || _comparer.Compare(keyword, "Cache Provider") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "CacheTolerance") == 0 || _comparer.Compare(keyword, "Cache Tolerance") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "ClientSideEvaluation") == 0 || _comparer.Compare(keyword, "Client Side Evaluation") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "ConnectionLifeTime") == 0 || _comparer.Compare(keyword, "Connection Life Time") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "DataModel") == 0 || _comparer.Compare(keyword, "Data Model") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "FirewallPassword") == 0 || _comparer.Compare(keyword, "Firewall Password") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "FirewallPort") == 0 || _comparer.Compare(keyword, "Firewall Port") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "FirewallServer") == 0 || _comparer.Compare(keyword, "Firewall Server") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "FirewallType") == 0 || _comparer.Compare(keyword, "Firewall Type") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "FirewallUser") == 0 || _comparer.Compare(keyword, "Firewall User") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "FlattenArrays") == 0 || _comparer.Compare(keyword, "Flatten Arrays") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "FlattenObjects") == 0 || _comparer.Compare(keyword, "Flatten Objects") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "GenerateSchemaFiles") == 0 || _comparer.Compare(keyword, "Generate Schema Files") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "KerberosKDC") == 0 || _comparer.Compare(keyword, "Kerberos KDC") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "KerberosKeytabFile") == 0 || _comparer.Compare(keyword, "Kerberos Keytab File") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "KerberosRealm") == 0 || _comparer.Compare(keyword, "Kerberos Realm") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "KerberosServiceKDC") == 0 || _comparer.Compare(keyword, "Kerberos Service KDC") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "KerberosServiceRealm") == 0 || _comparer.Compare(keyword, "Kerberos Service Realm") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "KerberosSPN") == 0 || _comparer.Compare(keyword, "Kerberos SPN") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "KerberosTicketCache") == 0 || _comparer.Compare(keyword, "Kerberos Ticket Cache") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "Location") == 0 || _comparer.Compare(keyword, "Location") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "Logfile") == 0 || _comparer.Compare(keyword, "Logfile") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "LogModules") == 0 || _comparer.Compare(keyword, "Log Modules") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "MaxLogFileCount") == 0 || _comparer.Compare(keyword, "Max Log File Count") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "MaxLogFileSize") == 0 || _comparer.Compare(keyword, "Max Log File Size") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "MaxResults") == 0 || _comparer.Compare(keyword, "Max Results") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "MaxRows") == 0 || _comparer.Compare(keyword, "Max Rows") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "Offline") == 0 || _comparer.Compare(keyword, "Offline") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "Other") == 0 || _comparer.Compare(keyword, "Other") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "PageSize") == 0 || _comparer.Compare(keyword, "Page Size") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "Password") == 0 || _comparer.Compare(keyword, "Password") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "PoolIdleTimeout") == 0 || _comparer.Compare(keyword, "Pool Idle Timeout") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "PoolMaxSize") == 0 || _comparer.Compare(keyword, "Pool Max Size") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "PoolMinSize") == 0 || _comparer.Compare(keyword, "Pool Min Size") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "PoolWaitTime") == 0 || _comparer.Compare(keyword, "Pool Wait Time") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "Port") == 0 || _comparer.Compare(keyword, "Port") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxyAuthScheme") == 0 || _comparer.Compare(keyword, "Proxy Auth Scheme") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxyAutoDetect") == 0 || _comparer.Compare(keyword, "Proxy Auto Detect") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxyExceptions") == 0 || _comparer.Compare(keyword, "Proxy Exceptions") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxyPassword") == 0 || _comparer.Compare(keyword, "Proxy Password") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxyPort") == 0 || _comparer.Compare(keyword, "Proxy Port") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxyServer") == 0 || _comparer.Compare(keyword, "Proxy Server") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxySSLType") == 0 || _comparer.Compare(keyword, "Proxy SSL Type") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "ProxyUser") == 0 || _comparer.Compare(keyword, "Proxy User") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "PseudoColumns") == 0 || _comparer.Compare(keyword, "Pseudo Columns") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "QueryPassthrough") == 0 || _comparer.Compare(keyword, "Query Passthrough") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "Readonly") == 0 || _comparer.Compare(keyword, "Readonly") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "RowScanDepth") == 0 || _comparer.Compare(keyword, "Row Scan Depth") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "RTK") == 0 || _comparer.Compare(keyword, "RTK") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "ScrollDuration") == 0 || _comparer.Compare(keyword, "Scroll Duration") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "Server") == 0 || _comparer.Compare(keyword, "Server") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "SSLClientCert") == 0 || _comparer.Compare(keyword, "SSL Client Cert") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "SSLClientCertPassword") == 0 || _comparer.Compare(keyword, "SSL Client Cert Password") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "SSLClientCertSubject") == 0 || _comparer.Compare(keyword, "SSL Client Cert Subject") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "SSLClientCertType") == 0 || _comparer.Compare(keyword, "SSL Client Cert Type") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "SSLServerCert") == 0 || _comparer.Compare(keyword, "SSL Server Cert") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "SupportEnhancedSQL") == 0 || _comparer.Compare(keyword, "Support Enhanced SQL") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "Tables") == 0 || _comparer.Compare(keyword, "Tables") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "TemporaryTokenDuration") == 0 || _comparer.Compare(keyword, "Temporary Token Duration") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "Timeout") == 0 || _comparer.Compare(keyword, "Timeout") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "UseConnectionPooling") == 0 || _comparer.Compare(keyword, "Use Connection Pooling") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "User") == 0 || _comparer.Compare(keyword, "User") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "Verbosity") == 0 || _comparer.Compare(keyword, "Verbosity") == 0) {
        return true;
      }
      if (_comparer.Compare(keyword, "Views") == 0 || _comparer.Compare(keyword, "Views") == 0) {
        return true;
      }
      // Extra keywords and unknown names are decided by the base store. Extra keywords written by
      // TrySetValue live only in UndocumentedProperties, which this method never consults.
      return base.ContainsKey(keyword);
    }

    /// <summary>
    /// Returns the exception rather than throwing it, so callers write throw InvalidKeyword(key).
    /// The message quotes the key as the caller passed it, before any whitespace stripping.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(String.Format("Keyword not supported: '{0}'", keyword));
    }

    private void SetValue(string key, object value) {
      // Writes through base[key], not this[key], so it never re-enters TrySetValue or the property
      // setters. The value becomes a string through Convert.ToString in the current culture, and
      // null is passed on as null. The ConnectionString getter does not read these strings back;
      // it formats the typed getters itself.
      base[key] = value == null ? null : Convert.ToString(value);
    }

    /// <summary>
    /// Retrieves a value corresponding to the supplied key from this ElasticsearchConnectionStringBuilder.
    /// </summary>
    /// <param name="key">The key of the item to retrieve.</param>
    /// <param name="value">The value corresponding to the key.</param>
    /// <returns>true if key was found within the connection string, false otherwise.</returns>
    /// <exception cref="T:System.ArgumentNullException">key is null (Nothing in Visual Basic).</exception>
    public override bool TryGetValue(string key, out object value) {
      // Removes every run of whitespace and lowercases the key, so 'Proxy Port', 'proxyport' and '
      // PROXY\tPORT ' all become 'proxyport'. The comparisons below and the extra-keyword checks
      // all see that same form.
      key = ElasticsearchConnectionStringBuilder.regex.Replace(key, string.Empty).ToLowerInvariant();
      // Stays null for unknown keys and for extra keywords that were never set.
      value = null;
      // Sequential checks over the 74 names, with at most one match because every name is
      // distinct. The value comes from the typed getter, so callers receive bool and int objects
      // rather than the strings held in the base store.
      if (_comparer.Compare(key, "authscheme") == 0) {
        value = this.AuthScheme;
        return true;
      }
      if (_comparer.Compare(key, "autocache") == 0) {
        // A boxed bool, not the text 'True', reaches callers such as the indexer and the
        // ConnectionString getter.
        value = this.AutoCache;
        return true;
      }
      if (_comparer.Compare(key, "awsaccesskey") == 0) {
        value = this.AWSAccessKey;
        return true;
      }
      if (_comparer.Compare(key, "awsregion") == 0) {
        value = this.AWSRegion;
        return true;
      }
      if (_comparer.Compare(key, "awsrolearn") == 0) {
        value = this.AWSRoleARN;
        return true;
      }
      if (_comparer.Compare(key, "awssecretkey") == 0) {
        value = this.AWSSecretKey;
        return true;
      }
      if (_comparer.Compare(key, "awssessiontoken") == 0) {
        value = this.AWSSessionToken;
        return true;
      }
      if (_comparer.Compare(key, "cacheconnection") == 0) {
        value = this.CacheConnection;
        return true;
      }
      if (_comparer.Compare(key, "cachelocation") == 0) {
        value = this.CacheLocation;
        return true;
      }
      if (_comparer.Compare(key, "cachemetadata") == 0) {
        value = this.CacheMetadata;
        return true;
      }
      if (_comparer.Compare(key, "cacheprovider") == 0) {
        value = this.CacheProvider;
        return true;
      }
      if (_comparer.Compare(key, "cachetolerance") == 0) {
        value = this.CacheTolerance;
        return true;
      }
      if (_comparer.Compare(key, "clientsideevaluation") == 0) {
        value = this.ClientSideEvaluation;
        return true;
      }
      if (_comparer.Compare(key, "connectionlifetime") == 0) {
        value = this.ConnectionLifeTime;
        return true;
      }
      if (_comparer.Compare(key, "datamodel") == 0) {
        value = this.DataModel;
        return true;
      }
      if (_comparer.Compare(key, "firewallpassword") == 0) {
        value = this.FirewallPassword;
        return true;
      }
      if (_comparer.Compare(key, "firewallport") == 0) {
        value = this.FirewallPort;
        return true;
      }
      if (_comparer.Compare(key, "firewallserver") == 0) {
        value = this.FirewallServer;
        return true;
      }
      if (_comparer.Compare(key, "firewalltype") == 0) {
        value = this.FirewallType;
        return true;
      }
      if (_comparer.Compare(key, "firewalluser") == 0) {
        value = this.FirewallUser;
        return true;
      }
      if (_comparer.Compare(key, "flattenarrays") == 0) {
        value = this.FlattenArrays;
        return true;
      }
      if (_comparer.Compare(key, "flattenobjects") == 0) {
        value = this.FlattenObjects;
        return true;
      }
      if (_comparer.Compare(key, "generateschemafiles") == 0) {
        value = this.GenerateSchemaFiles;
        return true;
      }
      if (_comparer.Compare(key, "kerberoskdc") == 0) {
        value = this.KerberosKDC;
        return true;
      }
      if (_comparer.Compare(key, "kerberoskeytabfile") == 0) {
        value = this.KerberosKeytabFile;
        return true;
      }
      if (_comparer.Compare(key, "kerberosrealm") == 0) {
        value = this.KerberosRealm;
        return true;
      }
      if (_comparer.Compare(key, "kerberosservicekdc") == 0) {
        value = this.KerberosServiceKDC;
        return true;
      }
      if (_comparer.Compare(key, "kerberosservicerealm") == 0) {
        value = this.KerberosServiceRealm;
        return true;
      }
      if (_comparer.Compare(key, "kerberosspn") == 0) {
        value = this.KerberosSPN;
        return true;
      }
      if (_comparer.Compare(key, "kerberosticketcache") == 0) {
        value = this.KerberosTicketCache;
        return true;
      }
      if (_comparer.Compare(key, "location") == 0) {
        value = this.Location;
        return true;
      }
      if (_comparer.Compare(key, "logfile") == 0) {
        value = this.Logfile;
        return true;
      }
      if (_comparer.Compare(key, "logmodules") == 0) {
        value = this.LogModules;
        return true;
      }
      if (_comparer.Compare(key, "maxlogfilecount") == 0) {
        value = this.MaxLogFileCount;
        return true;
      }
      if (_comparer.Compare(key, "maxlogfilesize") == 0) {
        value = this.MaxLogFileSize;
        return true;
      }
      if (_comparer.Compare(key, "maxresults") == 0) {
        value = this.MaxResults;
        return true;
      }
      if (_comparer.Compare(key, "maxrows") == 0) {
        value = this.MaxRows;
        return true;
      }
      if (_comparer.Compare(key, "offline") == 0) {
        value = this.Offline;
        return true;
      }
      if (_comparer.Compare(key, "other") == 0) {
        value = this.Other;
        return true;
      }
      if (_comparer.Compare(key, "pagesize") == 0) {
        value = this.PageSize;
        return true;
      }
      if (_comparer.Compare(key, "password") == 0) {
        value = this.Password;
        return true;
      }
      if (_comparer.Compare(key, "poolidletimeout") == 0) {
        value = this.PoolIdleTimeout;
        return true;
      }
      if (_comparer.Compare(key, "poolmaxsize") == 0) {
        value = this.PoolMaxSize;
        return true;
      }
      if (_comparer.Compare(key, "poolminsize") == 0) {
        value = this.PoolMinSize;
        return true;
      }
      if (_comparer.Compare(key, "poolwaittime") == 0) {
        value = this.PoolWaitTime;
        return true;
      }
      if (_comparer.Compare(key, "port") == 0) {
        value = this.Port;
        return true;
      }
      if (_comparer.Compare(key, "proxyauthscheme") == 0) {
        value = this.ProxyAuthScheme;
        return true;
      }
      if (_comparer.Compare(key, "proxyautodetect") == 0) {
        value = this.ProxyAutoDetect;
        return true;
      }
      if (_comparer.Compare(key, "proxyexceptions") == 0) {
        value = this.ProxyExceptions;
        return true;
      }
      if (_comparer.Compare(key, "proxypassword") == 0) {
        value = this.ProxyPassword;
        return true;
      }
      if (_comparer.Compare(key, "proxyport") == 0) {
        value = this.ProxyPort;
        return true;
      }
      if (_comparer.Compare(key, "proxyserver") == 0) {
        value = this.ProxyServer;
        return true;
      }
      if (_comparer.Compare(key, "proxyssltype") == 0) {
        value = this.ProxySSLType;
        return true;
      }
      if (_comparer.Compare(key, "proxyuser") == 0) {
        value = this.ProxyUser;
        return true;
      }
      if (_comparer.Compare(key, "pseudocolumns") == 0) {
        value = this.PseudoColumns;
        return true;
      }
      if (_comparer.Compare(key, "querypassthrough") == 0) {
        value = this.QueryPassthrough;
        return true;
      }
      if (_comparer.Compare(key, "readonly") == 0) {
        value = this.Readonly;
        return true;
      }
      if (_comparer.Compare(key, "rowscandepth") == 0) {
        value = this.RowScanDepth;
        return true;
      }
      if (_comparer.Compare(key, "rtk") == 0) {
        value = this.RTK;
        return true;
      }
      if (_comparer.Compare(key, "scrollduration") == 0) {
        value = this.ScrollDuration;
        return true;
      }
      if (_comparer.Compare(key, "server") == 0) {
        value = this.Server;
        return true;
      }
      if (_comparer.Compare(key, "sslclientcert") == 0) {
        value = this.SSLClientCert;
        return true;
      }
      if (_comparer.Compare(key, "sslclientcertpassword") == 0) {
        value = this.SSLClientCertPassword;
        return true;
      }
      if (_comparer.Compare(key, "sslclientcertsubject") == 0) {
        value = this.SSLClientCertSubject;
        return true;
      }
      if (_comparer.Compare(key, "sslclientcerttype") == 0) {
        value = this.SSLClientCertType;
        return true;
      }
      if (_comparer.Compare(key, "sslservercert") == 0) {
        value = this.SSLServerCert;
        return true;
      }
      if (_comparer.Compare(key, "supportenhancedsql") == 0) {
        value = this.SupportEnhancedSQL;
        return true;
      }
      if (_comparer.Compare(key, "tables") == 0) {
        value = this.Tables;
        return true;
      }
      if (_comparer.Compare(key, "temporarytokenduration") == 0) {
        value = this.TemporaryTokenDuration;
        return true;
      }
      if (_comparer.Compare(key, "timeout") == 0) {
        value = this.Timeout;
        return true;
      }
      if (_comparer.Compare(key, "useconnectionpooling") == 0) {
        value = this.UseConnectionPooling;
        return true;
      }
      if (_comparer.Compare(key, "user") == 0) {
        value = this.User;
        return true;
      }
      if (_comparer.Compare(key, "verbosity") == 0) {
        value = this.Verbosity;
        return true;
      }
      if (_comparer.Compare(key, "views") == 0) {
        value = this.Views;
        return true;
      }

      // Extra keywords count as known even when never set: the method returns true with a null
      // value, which is why the indexer returns null for them instead of throwing.
      if (ProviderUndocumentedPropertyList.Contains(key)) {
        if (UndocumentedProperties.ContainsKey(key)) {
          value = UndocumentedProperties[key];
        } else {
          value = null;
        }

        return true;
      }

      // Any normalized key starting with '_persist_' is accepted too. A read records the key in
      // UndocumentedProperties with the string form of the still-null value, so the key exists
      // there afterwards, and the value returned is null.
      if (key.StartsWith("_persist_")) {
        if (!UndocumentedProperties.ContainsKey(key)) {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
        return true;
      }

      // There is no fallback to base.TryGetValue. A name held only in the base store under some
      // other key is reported as missing.
      return false;
    }

    /// <summary>
    /// Creates the dictionary on first use, so readers never see null, even after Clear has set the
    /// field to null.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties {
      get {
        if (_undocumentedProperties == null) {
          _undocumentedProperties = new Dictionary<string, string>();
        }

        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// Per-instance cache of the extra keyword list, filled on first use. List.Contains searches it
    /// linearly and with case, which works because keys are lowercased before every lookup.
    /// </summary>
    List<string> _providerUndocumentedPropertyList = null;
    List<string> ProviderUndocumentedPropertyList {
      get {
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }

        return _providerUndocumentedPropertyList;
      }
    }

    /// <summary>
    /// Returns a new list on every call. Each entry must be lowercase with no whitespace, because
    /// TryGetValue and TrySetValue compare entries against keys normalized that way; an entry with
    /// capitals or spaces could never match.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList() {
      return new List<string>(new string[] {
        "accesskey",
        "allowloadlocalinfile",
        "allowlocalinfile",
        "allowreadonlycolumnsinupdate",
        "batchsize",
        "booleanasbit",
        "booleancolumnsize",
        "cachecommandtimeout",
        "cachedriver",
        "cacheoptions",
        "cacheschema",
        "cachestatusconnection",
        "cachestatusprovider",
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
        "database",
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
        "hideproperties",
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
        "oauthencryptkey",
        "oauthtokenleasetime",
        "odadriverclass",
        "odajndiname",
        "odapassword",
        "odapropertyconfigid",
        "odaurl",
        "odauser",
        "oemkey",
        "preferreddateformats",
        "preloaddatalocation",
        "prompt",
        "providerpermissions",
        "pwd",
        "querycache",
        "region",
        "remarksreporting",
        "replaceinvaliddateswithnull",
        "replaceinvalidtypeswithnull",
        "replicateignoredeletederrors",
        "replicateinterval",
        "replicatestartdate",
        "returncatalog",
        "returnschema",
        "returnviewsastables",
        "rolearn",
        "schemacacheduration",
        "secretkey",
        "selectmethod",
        "setbigstringtryclob",
        "sslcert",
        "supportaccesslinkedmode",
        "supportscatalogsintabledefinitions",
        "supportsschemasintabledefinitions",
        "throwskeynotfound",
        "timestringformat",
        "transactionasbatch",
        "uid",
        "uppercaseidentifiers",
        "url",
        "usecacheinaccesslinkedmode",
        "useec2roles",
        "userdefinedviews",
        "username",
        "userviewsschemaname",
        "validatestoredprocedureparameters"
      });
    }

    /// <summary>
    /// Mirrors TryGetValue for writes: after the same normalization, the value is converted to the
    /// property's type and assigned through the typed setter, which also updates the base entry. It
    /// returns false only for unrecognized keys, and conversion failures throw instead. Keys
    /// starting with '_persist_' are not handled here, so assigning one through the indexer throws.
    /// </summary>
    bool TrySetValue(string keyword, object value) {
      // For example, 'Max Log File Count' becomes 'maxlogfilecount' before any comparison.
      keyword = ElasticsearchConnectionStringBuilder.regex.Replace(keyword, string.Empty).ToLowerInvariant();
      if (_comparer.Compare(keyword, "authscheme") == 0) {
        this.AuthScheme = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "autocache") == 0) {
        // Convert.ToBoolean accepts a bool, a number (where 0 is false), or the text 'true' or
        // 'false' in any case. Null gives false, and any other text throws FormatException.
        this.AutoCache = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(keyword, "awsaccesskey") == 0) {
        // Convert.ToString turns null into the empty string, so clearing a string setting through
        // the indexer stores an empty value rather than null.
        this.AWSAccessKey = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "awsregion") == 0) {
        this.AWSRegion = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "awsrolearn") == 0) {
        this.AWSRoleARN = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "awssecretkey") == 0) {
        this.AWSSecretKey = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "awssessiontoken") == 0) {
        this.AWSSessionToken = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "cacheconnection") == 0) {
        this.CacheConnection = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "cachelocation") == 0) {
        this.CacheLocation = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "cachemetadata") == 0) {
        this.CacheMetadata = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(keyword, "cacheprovider") == 0) {
        this.CacheProvider = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "cachetolerance") == 0) {
        // Convert.ToInt32 parses text in the current culture: '600' gives 600, null gives 0, 'abc'
        // throws FormatException and '3000000000' throws OverflowException.
        this.CacheTolerance = Convert.ToInt32(value);
        return true;
      }
      if (_comparer.Compare(keyword, "clientsideevaluation") == 0) {
        this.ClientSideEvaluation = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(keyword, "connectionlifetime") == 0) {
        this.ConnectionLifeTime = Convert.ToInt32(value);
        return true;
      }
      if (_comparer.Compare(keyword, "datamodel") == 0) {
        this.DataModel = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "firewallpassword") == 0) {
        this.FirewallPassword = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "firewallport") == 0) {
        this.FirewallPort = Convert.ToInt32(value);
        return true;
      }
      if (_comparer.Compare(keyword, "firewallserver") == 0) {
        this.FirewallServer = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "firewalltype") == 0) {
        this.FirewallType = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "firewalluser") == 0) {
        this.FirewallUser = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "flattenarrays") == 0) {
        this.FlattenArrays = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "flattenobjects") == 0) {
        this.FlattenObjects = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(keyword, "generateschemafiles") == 0) {
        this.GenerateSchemaFiles = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "kerberoskdc") == 0) {
        this.KerberosKDC = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "kerberoskeytabfile") == 0) {
        this.KerberosKeytabFile = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "kerberosrealm") == 0) {
        this.KerberosRealm = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "kerberosservicekdc") == 0) {
        this.KerberosServiceKDC = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "kerberosservicerealm") == 0) {
        this.KerberosServiceRealm = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "kerberosspn") == 0) {
        this.KerberosSPN = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "kerberosticketcache") == 0) {
        this.KerberosTicketCache = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "location") == 0) {
        this.Location = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "logfile") == 0) {
        this.Logfile = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "logmodules") == 0) {
        this.LogModules = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "maxlogfilecount") == 0) {
        this.MaxLogFileCount = Convert.ToInt32(value);
        return true;
      }
      if (_comparer.Compare(keyword, "maxlogfilesize") == 0) {
        this.MaxLogFileSize = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "maxresults") == 0) {
        this.MaxResults = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "maxrows") == 0) {
        this.MaxRows = Convert.ToInt32(value);
        return true;
      }
      if (_comparer.Compare(keyword, "offline") == 0) {
        this.Offline = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(keyword, "other") == 0) {
        this.Other = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "pagesize") == 0) {
        this.PageSize = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "password") == 0) {
        this.Password = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "poolidletimeout") == 0) {
        this.PoolIdleTimeout = Convert.ToInt32(value);
        return true;
      }
      if (_comparer.Compare(keyword, "poolmaxsize") == 0) {
        this.PoolMaxSize = Convert.ToInt32(value);
        return true;
      }
      if (_comparer.Compare(keyword, "poolminsize") == 0) {
        this.PoolMinSize = Convert.ToInt32(value);
        return true;
      }
      if (_comparer.Compare(keyword, "poolwaittime") == 0) {
        this.PoolWaitTime = Convert.ToInt32(value);
        return true;
      }
      if (_comparer.Compare(keyword, "port") == 0) {
        // Port goes through Convert.ToString, not Convert.ToInt32, so the boxed int 9200 arrives
        // as '9200' and text such as 'abc' is accepted.
        this.Port = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "proxyauthscheme") == 0) {
        this.ProxyAuthScheme = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "proxyautodetect") == 0) {
        this.ProxyAutoDetect = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(keyword, "proxyexceptions") == 0) {
        this.ProxyExceptions = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "proxypassword") == 0) {
        this.ProxyPassword = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "proxyport") == 0) {
        this.ProxyPort = Convert.ToInt32(value);
        return true;
      }
      if (_comparer.Compare(keyword, "proxyserver") == 0) {
        this.ProxyServer = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "proxyssltype") == 0) {
        this.ProxySSLType = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "proxyuser") == 0) {
        this.ProxyUser = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "pseudocolumns") == 0) {
        this.PseudoColumns = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "querypassthrough") == 0) {
        this.QueryPassthrough = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(keyword, "readonly") == 0) {
        this.Readonly = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(keyword, "rowscandepth") == 0) {
        this.RowScanDepth = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "rtk") == 0) {
        this.RTK = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "scrollduration") == 0) {
        this.ScrollDuration = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "server") == 0) {
        this.Server = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "sslclientcert") == 0) {
        this.SSLClientCert = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "sslclientcertpassword") == 0) {
        this.SSLClientCertPassword = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "sslclientcertsubject") == 0) {
        this.SSLClientCertSubject = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "sslclientcerttype") == 0) {
        this.SSLClientCertType = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "sslservercert") == 0) {
        this.SSLServerCert = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "supportenhancedsql") == 0) {
        this.SupportEnhancedSQL = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(keyword, "tables") == 0) {
        this.Tables = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "temporarytokenduration") == 0) {
        this.TemporaryTokenDuration = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "timeout") == 0) {
        this.Timeout = Convert.ToInt32(value);
        return true;
      }
      if (_comparer.Compare(keyword, "useconnectionpooling") == 0) {
        this.UseConnectionPooling = Convert.ToBoolean(value);
        return true;
      }
      if (_comparer.Compare(keyword, "user") == 0) {
        this.User = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "verbosity") == 0) {
        this.Verbosity = Convert.ToString(value);
        return true;
      }
      if (_comparer.Compare(keyword, "views") == 0) {
        this.Views = Convert.ToString(value);
        return true;
      }

      // Extra keywords are stored only as strings in UndocumentedProperties, never in the base
      // store or a typed field. For example, this["Batch Size"] = 500 saves '500' under
      // 'batchsize', and the ConnectionString getter later emits it after the documented keywords.
      if (ProviderUndocumentedPropertyList.Contains(keyword)) {
        if (UndocumentedProperties.ContainsKey(keyword)) {
          UndocumentedProperties[keyword] = Convert.ToString(value);
        } else {
          UndocumentedProperties.Add(keyword, Convert.ToString(value));
        }

        return true;
      }

      // An unknown key stores nothing, and the indexer turns false into the 'Keyword not
      // supported' exception.
      return false;
    }

    /// <summary>
    /// A single static instance shared by every builder for key normalization. The pattern \s+
    /// matches any run of spaces, tabs or line breaks, wherever it sits in the key.
    /// </summary>
    static Regex regex = new Regex(@"\s+");
  }
}
