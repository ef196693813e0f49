using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace System.Data.CData.MongoDB {
/// <summary>
///A helper class that provides basic parsing for MongoDB connection strings.
///</summary>
/// <remarks>
    ///<p>The <see cref="MongoDBConnectionStringBuilder" /> class is a strongly typed <see cref="MongoDBConnection" /> connection string builder. The connection string is internally maintained as a collection of key/value pairs. The class provides properties for the supported options in the connection string. For example:</p>
    ///<p>C#Example: </p><example title="C#">
/// MongoDBConnectionStringBuilder builder = new MongoDBConnectionStringBuilder();
/// builder.Server = "localhost";
/// builder.Database = "MyDatabase";
/// builder.User = "MyUser";
/// builder.Password = "MyPassword";
/// conn = new MongoDBConnection(builder.ConnectionString);
/// conn.Open();
/// </example>
///<p>VB.NET Example: </p><example title="VB.NET">
/// Dim builder AS New MongoDBConnectionStringBuilder()
/// builder.Server = "localhost"
/// builder.Database = "MyDatabase"
/// builder.User = "MyUser"
/// builder.Password = "MyPassword"
/// conn = New MongoDBConnection(builder.ConnectionString)
/// conn.Open()
/// </example>
/// </remarks>
    [DefaultProperty("AuthDatabase")]
    [TypeConverter(typeof(MongoDBConnectionStringBuilderPropertySorter))]
    public class  MongoDBConnectionStringBuilder : DbConnectionStringBuilder
    {
		private string _AuthDatabase;
		private string _AuthMechanism;
		private bool _AutoCache;
		private string _CacheConnection;
		private string _CacheLocation;
		private bool _CacheMetadata;
		private string _CacheProvider;
		private int _CacheTolerance;
		private int _ConnectionLifeTime;
		private string _Database;
		private string _FirewallPassword;
		private int _FirewallPort;
		private string _FirewallServer;
		private string _FirewallType;
		private string _FirewallUser;
		private string _FlattenArrays;
		private bool _FlattenObjects;
		private string _GenerateSchemaFiles;
		private string _KerberosKDC;
		private string _KerberosKeytabFile;
		private string _KerberosRealm;
		private string _KerberosServiceKDC;
		private string _KerberosServiceRealm;
		private string _KerberosSPN;
		private string _KerberosTicketCache;
		private string _Location;
		private string _Logfile;
		private string _LogModules;
		private int _MaxLogFileCount;
		private string _MaxLogFileSize;
		private int _MaxRows;
		private bool _NoCursorTimeout;
		private bool _Offline;
		private string _Other;
		private int _Pagesize;
		private string _Password;
		private int _PoolIdleTimeout;
		private int _PoolMaxSize;
		private int _PoolMinSize;
		private int _PoolWaitTime;
		private string _Port;
		private string _PseudoColumns;
		private bool _QueryPassthrough;
		private bool _Readonly;
		private string _ReadPreference;
		private string _ReplicaSet;
		private int _RowScanDepth;
		private string _RTK;
		private string _Server;
		private bool _SlaveOK;
		private string _SSLClientCert;
		private string _SSLClientCertPassword;
		private string _SSLClientCertSubject;
		private string _SSLClientCertType;
		private string _SSLServerCert;
		private bool _SupportEnhancedSQL;
		private string _Tables;
		private int _Timeout;
		private string _TypeDetectionScheme;
		private bool _UseConnectionPooling;
		private string _UseFindAPI;
		private string _User;
		private bool _UseSSL;
		private string _Verbosity;
		private string _Views;
		/// <summary>
		/// Set only through TrySetValue, and only for keys in ProviderUndocumentedPropertyList.
		/// Clear resets this to null, and UndocumentedProperties creates it again when it is next
		/// read.
		/// </summary>
		Dictionary<string, string> _undocumentedProperties = null;

		/// <summary>
		/// Filled lazily, once per instance, from the fixed default list. Entries are lowercase
		/// with no spaces, which matches how incoming keys are normalized.
		/// </summary>
		List<string> _providerUndocumentedPropertyList = null;

		/// <summary>
		///Initializes a new instance.
		///</summary>
		public MongoDBConnectionStringBuilder() : this(string.Empty) { }

		/// <summary>
		/// Cached the first time Keys is read and never rebuilt, so the keyword list has to be
		/// complete at that point.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Every key match is ordinal and case-insensitive, so "SERVER" and "server" name the same
		/// option.
		/// </summary>
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		///Initializes a new instance using the specified string.
		///</summary>
		public MongoDBConnectionStringBuilder(string connString) {
			// Clear sets every backing field to its default before the string is applied, so any
			// option missing from connString reads back as that default.
			Clear();

			// Goes through the overriding ConnectionString setter, not the base-class one.
			ConnectionString = connString;
		}
		/// <summary>
        ///The connection string associated with the <see cref="MongoDBConnectionStringBuilder" />.
        ///</summary>
        ///<example>
        ///
        /// MongoDBConnectionStringBuilder builder = new MongoDBConnectionStringBuilder();
        /// builder.Server = "localhost";
        /// builder.Database = "MyDatabase";
        /// builder.User = "MyUser";
        /// builder.Password = "MyPassword";
        /// Response.Write(builder.ConnectionString);
        ///</example>
        public string ConnectionString {
			// Builds the string from the typed properties instead of returning the base
			// dictionary, so every key is emitted even when it still holds its default value.
			get { 
				var connectionString = new MongoDbProvider.ConnectionStringBuilder();
				foreach(string key in Keys) {
					// Keys come back in display form, such as "Auth Database". They are lowercased
					// here, and TryGetValue then strips the whitespace as well, so a display name
					// and its run-together form reach the same property.
					var lowerKey = key.ToLowerInvariant();
					// This out value is thrown away; the indexer below reads the value a second
					// time.
					object unused = null;
					// ShouldSerialize is the base-class check, so a key can be left out even
					// though its typed property has a value.
					if (ShouldSerialize(lowerKey) && TryGetValue(lowerKey, out unused))
						connectionString.Add(lowerKey, this[lowerKey] == null ? null : Convert.ToString(this[lowerKey], System.Globalization.CultureInfo.InvariantCulture));
				}
				// Pass-through options are appended after the named ones, and only the listed keys
				// that were actually set are written out.
				foreach (string undocumentedProp in ProviderUndocumentedPropertyList) {
					var key = undocumentedProp.ToLowerInvariant();
					if ( UndocumentedProperties.ContainsKey(key) )
						connectionString.Add(key, UndocumentedProperties[key]);
				}
				return connectionString.ToConnectionString();
			}
			// Parsing goes through the provider's token reader rather than the base-class parser,
			// and the result is then normalized before the base string is stored.
			set {
				// A null or empty string goes straight to the base class, which clears its
				// key/value collection. The typed fields are left as they are.
				if (string.IsNullOrEmpty(value))
				  base.ConnectionString = value;
				else {
				  // The tokenized pairs are reassembled into a canonical string before the base
				  // class sees them, so the base parser never handles the raw input.
				  var parser = new MongoDbProvider.LicenseTokenReader(value);
				  var builder = new MongoDbProvider.ConnectionStringBuilder();
				  MongoDbProvider.LicenseToken keyvalue;
				  while ((keyvalue = parser.NextValue()) != null)
				    builder.Add(keyvalue.Name, keyvalue.Value);
              	  // Storing the base string refills only the base key/value collection. None of
              	  // the typed setters run here, so the backing fields keep their current values
              	  // until something writes to them.
              	  base.ConnectionString = builder.ToConnectionString();
				}
			}
		}
		/// <summary>
        ///The auth database.
        ///</summary>
        ///<remarks>
            ///<para>Specifies the name of the MongoDB database for authentication.</para>
        ///</remarks>
        [DisplayName("Auth Database")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Description("The name of the MongoDB database for authentication.")]
		[Category("Authentication")]
		public string AuthDatabase {
			get { string value = _AuthDatabase; return value; }
			// Each setter writes two things: the typed backing field and the base dictionary,
			// under the spaced display name. If only one is updated, the typed property and the
			// base key/value collection drift apart.
			set { _AuthDatabase = value; SetValue("Auth Database", value); }
		}
		/// <summary>
        ///The Authentication Mechanism.
        ///</summary>
        ///<remarks>
        /// <para>Specifies the authentication mechanism the provider uses to log into MongoDB. The available options are as follows:</para>
		/// <list type="bullet">
			/// 	/// <item>MONGODB-CR: MongoDB challenge response.</item>
			/// 	/// <item>SCRAM-SHA-1: MongoDB Salted Challenge Response Authentication Mechanism that uses SHA-1.</item>
			/// 	/// <item>SCRAM-SHA-256: MongoDB Salted Challenge Response Authentication Mechanism that uses SHA-256.</item>
			/// 	/// <item>PLAIN: Plaintext password authentication.</item>
			/// 	/// <item>GSSAPI: Kerberos authentication.</item>
			/// 	/// <item>None: No authentication mechanism is specified.</item>
			/// 	/// </list>
		///</remarks>
        [RefreshProperties(RefreshProperties.All)]
  [Description("The authentication mechanism that MongoDB will use to authenticate the connection.")]
  [DefaultValue("NONE")]
  [DisplayName("Auth Mechanism")]
  [CandidateValue("MONGODB-CR,SCRAM-SHA-1,SCRAM-SHA-256,PLAIN,GSSAPI,NONE")]
  [TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
  [Category("Authentication")]
		public string AuthMechanism {
			get { string value = _AuthMechanism; return value; }
			set { _AuthMechanism = value; SetValue("Auth Mechanism", value); }
		}
		/// <summary>
        ///Whether or not to cache data from SELECT queries to the database in a consistent format.
        ///</summary>
        ///<remarks>
            ///<para>Automatically caches the results of SELECT queries into a cache database specified by either <see cref="CacheLocation" /> or both of <see cref="CacheConnection" /> and <see cref="CacheProvider" />.</para>
        ///</remarks>
        [DisplayName("Auto Cache")]
  [DefaultValue(false)]
  [RefreshProperties(RefreshProperties.All)]
  [Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
		[Category("Caching")]
		public bool AutoCache {
			get { bool value = _AutoCache; return value; }
			set { _AutoCache = value; SetValue("Auto Cache", value); }
		}
		/// <summary>
        ///The connection string for the cache database.
        ///</summary>
        ///<remarks>
        /// <para>This property is always used in conjunction with <see cref="CacheProvider" />. Setting both properties will override the value set for <see cref="CacheLocation" /> for caching data.</para>
        ///<para>The connection string for the cache target. It will be in the form:</para>
		/// <code>Server=MyServer;Port=123;User=MyUser;Password=MyPassword;</code></remarks>
        [DisplayName("Cache Connection")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
		[Category("Caching")]
		public string CacheConnection {
			get { string value = _CacheConnection; return value; }
			set { _CacheConnection = value; SetValue("Cache Connection", value); }
		}
		/// <summary>
        ///The path to the Cache when caching data to a file.
        ///</summary>
        ///<remarks>
            ///<para>Specifies the path to the Cache.</para>
        ///</remarks>
        [DisplayName("Cache Location")]
  [Description("Specifies the path to the cache when caching to a file.")]
		  [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
  [DefaultValue("%APPDATA%\\CData\\MongoDB Data Provider")]
  [RefreshProperties(RefreshProperties.All)]
		[Category("Caching")]
		public string CacheLocation {
			get { string value = _CacheLocation; return value; }
			set { _CacheLocation = value; SetValue("Cache Location", value); }
		}
		/// <summary>
        ///Whether or not to cache Table Metadata.
        ///</summary>
        ///<remarks>
            ///<para>When this value is set to <b>true</b>, table metadata is cached to a file store.</para>
        ///</remarks>
        [DefaultValue(false)]
  [DisplayName("Cache Metadata")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("This property determines whether or not to cache the table metadata to a file store.")]
		[Category("Caching")]
		public bool CacheMetadata {
			get { bool value = _CacheMetadata; return value; }
			set { _CacheMetadata = value; SetValue("Cache Metadata", value); }
		}
		/// <summary>
        ///The name of the storage mechanism used to cache data.
        ///</summary>
        ///<remarks>
        /// <para>Specifies which storage provider is used to store cached data.</para>
        ///<para>The name of the provider to be used to cache data in strongly-typed rows. This can be any .NET Framework data provider. It is always used in conjunction with <see cref="CacheConnection" />.</para></remarks>
        [DisplayName("Cache Provider")]
  [DefaultValue("")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("The name of the provider to be used to cache data.")]
		[Category("Caching")]
		public string CacheProvider {
			get { string value = _CacheProvider; return value; }
			set { _CacheProvider = value; SetValue("Cache Provider", value); }
		}
		/// <summary>
        ///The amount of seconds the cached data is considered valid when <see cref="AutoCache" /> is true.
        ///</summary>
        ///<remarks>
            ///<para> This property determines the amount of time which the cache is checked for stale data.</para>
        ///</remarks>
        [DisplayName("Cache Tolerance")]
  [DefaultValue(600)]
  [RefreshProperties(RefreshProperties.All)]
  [Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
		[Category("Caching")]
		public int CacheTolerance {
			get { int value = _CacheTolerance; return value; }
			set { _CacheTolerance = value; SetValue("Cache Tolerance", value); }
		}
		/// <summary>
        ///The lifetime of the connection.
        ///</summary>
        ///<remarks>
            ///<para>Specifies the maximum lifetime in seconds of a connection before it is closed.</para>
        ///</remarks>
        [Description("The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Connection Life Time")]
  [DefaultValue(0)]
  [Category("")]
		public int ConnectionLifeTime {
			get { int value = _ConnectionLifeTime; return value; }
			set { _ConnectionLifeTime = value; SetValue("Connection Life Time", value); }
		}
		/// <summary>
        ///The name of the database.
        ///</summary>
        ///<remarks>
            ///<para>Specifies the name of the MongoDB database that the provider connects to.</para>
        ///</remarks>
        [DefaultValue("")]
  [Category("Database")]
  [DisplayName("Database")]
  [MyBrowsable]
  [RefreshProperties(RefreshProperties.All)]
  [Description("The name of the MongoDB database.")]
		public string Database {
			get { string value = _Database; return value; }
			set { _Database = value; SetValue("Database", value); }
		}
		/// <summary>
        ///The password to use to connect to the firewall.
        ///</summary>
        ///<remarks>
            ///<para>Specifies the password to use to connect to the firewall. </para>
        ///</remarks>
        [Category("Firewall")]
  [RefreshProperties(RefreshProperties.All)]
  [PasswordPropertyText(true)]
  [Description("A password used to authenticate to a proxy-based firewall.")]
  [DisplayName("Firewall Password")]
  [DefaultValue("")]
		public string FirewallPassword {
			get { string value = _FirewallPassword; return value; }
			set { _FirewallPassword = value; SetValue("Firewall Password", value); }
		}
		/// <summary>
        ///The transmission control protocol (TCP) port the firewall proxy is listening on.
        ///</summary>
        ///<remarks>
            ///<para>Specifies the port number of a proxy based firewall.</para>
        ///</remarks>
        [DefaultValue(0)]
  [DisplayName("Firewall Port")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("Firewall")]
  [Description("The TCP port for a proxy-based firewall.")]
		public int FirewallPort {
			get { int value = _FirewallPort; return value; }
			// An int, unlike Port. A value of 0 is its default.
			set { _FirewallPort = value; SetValue("Firewall Port", value); }
		}
		/// <summary>
        ///The name or IP address of the firewall.
        ///</summary>
        ///<remarks>
            ///<para>Specifies the IP address or name of the firewall.</para>
        ///</remarks>
        [Category("Firewall")]
  [DisplayName("Firewall Server")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("The name or IP address of a proxy-based firewall.")]
  [DefaultValue("")]
		public string FirewallServer {
			get { string value = _FirewallServer; return value; }
			set { _FirewallServer = value; SetValue("Firewall Server", value); }
		}
		/// <summary>
        ///The protocol the firewall is using.
        ///</summary>
        ///<remarks>
        /// <para>Specifies the protocol that the firewall uses.</para>
        ///<para>Below are the supported firewall types.</para>
        ///<para><b>Proxy Tunnel</b></para>
		/// <para>A proxy tunnel firewall validates outgoing connections against a rule set and allows or disallows the request. A client computer that is connected via some local area network (LAN) makes a connection to the proxy based firewall and once validated, receives a connection back. No connections are accepted that were not originated from within the network.</para>
		/// <para>To use this firewall, set properties to the following values in order to connect:<li><see cref="FirewallType" /> = TUNNEL</li> <li><see cref="FirewallServer" /> = the name or IP address of the firewall</li> <li><see cref="FirewallPort" /> = the TCP Port for the firewall</li>If the firewall requires credentials in order to pass data then specify the username /password using <see cref="FirewallUser" /> and <see cref="FirewallPassword" />.</para></remarks>
        [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Firewall Type")]
  [DefaultValue("NONE")]
  [TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
  [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
  [Description("The protocol used by a proxy-based firewall.")]
  [Category("Firewall")]
		public string FirewallType {
			get { string value = _FirewallType; return value; }
			set { _FirewallType = value; SetValue("Firewall Type", value); }
		}
		/// <summary>
        ///A user name that can be used to authenticate to the firewall.
        ///</summary>
        ///<remarks>
            ///<para>Specifies the user name to use to authenticate with the firewall.</para>
        ///</remarks>
        [DisplayName("Firewall User")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Description("The user name to use to authenticate with a proxy-based firewall.")]
  [Category("Firewall")]
		public string FirewallUser {
			get { string value = _FirewallUser; return value; }
			set { _FirewallUser = value; SetValue("Firewall User", value); }
		}
		/// <summary>
        ///Determines which documents and depth in a document to expand into flattened relational tables.
        ///</summary>
        ///<remarks>
            ///<para>By default, nested arrays are returned as strings of JSON. Use FlattenArrays to choose arrays to expand into columns of their own.</para>
        ///</remarks>
        [DisplayName("Flatten Arrays")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Category("")]
  [Description("By default, nested arrays are returned as strings of JSON. The FlattenArrays property can be used to flatten the elements of nested arrays into columns of their own. Set FlattenArrays to the number of elements you want to return from nested arrays.")]
		public string FlattenArrays {
			get { string value = _FlattenArrays; return value; }
			set { _FlattenArrays = value; SetValue("Flatten Arrays", value); }
		}
		/// <summary>
        ///Determines whether objects are returned as flat columns.
        ///</summary>
        ///<remarks>
            ///<para>Set <see cref="FlattenObjects" /> to true to flatten object properties into columns of their own. Otherwise, objects nested in arrays are returned as strings of JSON.</para>
        ///</remarks>
        [Category("")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(true)]
  [DisplayName("Flatten Objects")]
  [Description("Set FlattenObjects to true to flatten object properties into columns of their own. Otherwise, objects nested in arrays are returned as strings of JSON.")]
		public bool FlattenObjects {
			get { bool value = _FlattenObjects; return value; }
			set { _FlattenObjects = value; SetValue("Flatten Objects", value); }
		}
		/// <summary>
        ///The settings for Generating Schema files.
        ///</summary>
        ///<remarks>
            ///<para>Specifies when and how the schemas are generated.</para>
        ///<para>Typically, most Schemas are not modified by the user. As a result, 'Never' is the recommended value for this setting in a non-development environment. When using a Schema for deployment (such as in SSIS), it is recommended that the user explicitly generate the Schema files and point to them explicitly via the <see cref="Location" />.</para>
        ///<para>The method in which Schemas are generated:</para>
        ///<list type="table">
		///<listheader><term>Declaratively</term><description>Overwrite existing Schemas with current Schemas based upon the provided CREATE DDL statements.</description></listheader>
		///<item><description>Provide the CREATE DDL statements in a file or stream. This file or stream can - optionally - be static, or regenerated when the connection is established, or immediately before re-generation.</description></item>
		///<item><description>When declaratively generating the schema, the schema will always be regenerated when "Reload Schemas" is requested.</description></item>
		///<listheader><term>Dynamically</term><description>Update existing Schemas with current schema information from the data-store.</description></listheader>
		///<item><description>Generate the schemas based on the current information from the data store.</description></item>
		///<item><description>When dynamically updating the schema, the schema will only be regenerated when doing so is less costly than executing metadata loading calls to the data-store, such as DESCRIBE TABLEs. Otherwise, the schema will be re-generated only during "Reload Metadata".</description></item>
		///<listheader><term>Upsert</term><description>Update the schemas to the current metadata without overwriting existing Schemas.</description></listheader>
		///<item><description>Apply a .rsd or .mirorel file to update the schema; any missing tables or views are loaded from the live data-store as normal.</description></item>
		///</list>
		///<p>The possible values are as follows:</p>
        ///
        ///<list><item><term>Never</term>
		///<description>No Schema files will be generated or used. This will result in queries taking longer to compile and may cause performance issues.</description></item><item><term>OnUse</term>
            ///<description>Schema files will be generated as they are encountered and overwrite any existing Schema definitions. If a statement is provided for generating the schema declaratively, then the schema files may already exist but they will be regenerated from the data-store during a Reload if the data store's version has changed.</description></item><item><term>OnStart</term>
            ///<description>Schema files will be generated when the connection is opened. Any existing Schemas will be overwritten. If a statement is provided for generating the schema declaratively, then the schema files may already exist but they will be regenerated from the statement during an <CODE>Open</CODE>.</description></item><item><term>OnCreate</term>
            ///<description>Schemas will be generated and saved when a create view or stored procedures statement is issued. This is the recommended functionality when generating the schema declaratively. Using this value is equivalent to setting the <CODE>CreateSchema</CODE> connection property to true. If generating the schema declaratively, it will cause the schema to be re-generated from the query every time it is changed.</description></item></list>
        ///</remarks>
        [TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
  [Category("")]
  [DisplayName("Generate Schema Files")]
  [CandidateValue("Never,OnUse,OnStart,OnCreate")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("Indicates the user preference as to when schemas should be generated and saved.")]
  [DefaultValue("Never")]
		public string GenerateSchemaFiles {
			get { string value = _GenerateSchemaFiles; return value; }
			set { _GenerateSchemaFiles = value; SetValue("Generate Schema Files", value); }
		}
		/// <summary>
        ///The FQDN of the KDC service used to authenticate the user when using Kerberos.
        ///</summary>
        ///<remarks>
            ///	///<p>You can find the FQDN by checking the settings for your Domain Controller.</p>
        ///</remarks>
        
        [Category("Kerberos")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Description("The Kerberos Key Distribution Center (KDC) service used to authenticate the user.")]
  [DisplayName("Kerberos KDC")]
		public string KerberosKDC {
			get { string value = _KerberosKDC; return value; }
			set { _KerberosKDC = value; SetValue("Kerberos KDC", value); }
		}
		/// <summary>
        ///The Keytab file containing your pairs of Kerberos principals and encrypted keys.
        ///</summary>
        ///<remarks>
            ///	///<p>You can obtain the Keytab file using the <code>ktpass</code> command-line utility.</p>
        ///</remarks>
        [DisplayName("Kerberos Keytab File")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("The Keytab file containing your pairs of Kerberos principals and encrypted keys.")]
		[Category("Kerberos")]
  [DefaultValue("")]
		public string KerberosKeytabFile {
			get { string value = _KerberosKeytabFile; return value; }
			set { _KerberosKeytabFile = value; SetValue("Kerberos Keytab File", value); }
		}
		/// <summary>
        ///The Kerberos realm used to authenticate the user with.
        ///</summary>
        ///<remarks>
            ///	///<p>Kerberos realms are case sensitive. By convention, Kerberos realm names are uppercase.</p>
        ///	///<p>You can find the realm by checking the settings for your Domain Controller.</p>
        ///</remarks>
        [DisplayName("Kerberos Realm")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("The Kerberos Realm used to authenticate the user with.")]
		[Category("Kerberos")]
  [DefaultValue("")]
		public string KerberosRealm {
			get { string value = _KerberosRealm; return value; }
			set { _KerberosRealm = value; SetValue("Kerberos Realm", value); }
		}
		/// <summary>
        ///The Kerberos KDC of the service.
        ///</summary>
        ///<remarks>
            ///<p>If not set, the <see cref="KerberosKDC" /> is used instead.</p>
        ///</remarks>
        [RefreshProperties(RefreshProperties.All)]
  [Category("Kerberos")]
  [DisplayName("Kerberos Service KDC")]
  [Description("The Kerberos KDC of the service.")]
  [DefaultValue("")]
		public string KerberosServiceKDC {
			get { string value = _KerberosServiceKDC; return value; }
			set { _KerberosServiceKDC = value; SetValue("Kerberos Service KDC", value); }
		}
		/// <summary>
        ///The Kerberos realm of the service.
        ///</summary>
        ///<remarks>
            ///<p>If not set, the <see cref="KerberosRealm" /> is used instead.</p>
        ///</remarks>
        [DisplayName("Kerberos Service Realm")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("The Kerberos realm of the service.")]
  [DefaultValue("")]
		[Category("Kerberos")]
		public string KerberosServiceRealm {
			get { string value = _KerberosServiceRealm; return value; }
			set { _KerberosServiceRealm = value; SetValue("Kerberos Service Realm", value); }
		}
		/// <summary>
        ///The service principal name (SPN) for the Kerberos Domain Controller.
        ///</summary>
        [DisplayName("Kerberos SPN")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("The service principal name (SPN) for the Kerberos Domain Controller.")]
  [DefaultValue("")]
		[Category("Kerberos")]
		public string KerberosSPN {
			get { string value = _KerberosSPN; return value; }
			set { _KerberosSPN = value; SetValue("Kerberos SPN", value); }
		}
		/// <summary>
        ///The full file path to an MIT Kerberos credential cache file (Linux only).
        ///</summary>
        ///<remarks>
            ///	///<p>Only MIT Kerberos is supported. </p>
        ///	///<p>If not specified explicitly, the environment variable <code>KRB5CCNAME</code> is used if it is set. If <code>KRB5CCNAME</code> is not set, the path defaults to <code>/tmp/krb5cc_%{uid}</code>.</p>
        ///</remarks>
        [DisplayName("Kerberos Ticket Cache")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [Description("The full file path to an MIT Kerberos credential cache file.")]
		[Category("Kerberos")]
		public string KerberosTicketCache {
			get { string value = _KerberosTicketCache; return value; }
			set { _KerberosTicketCache = value; SetValue("Kerberos Ticket Cache", value); }
		}
		/// <summary>
        ///The location of the folder that contains the schema definitions.
        ///</summary>
        ///<remarks>
        /// <p>All the views and relevant metadata must be defined within the given folder.</p>
        ///<p>Below is an example usage:</p><example title="C#">
		/// "Location=%APPDATA%\CData\MongoDB Data Provider\Schema",</example></remarks>
        [Category("Schema")]
  [DisplayName("Location")]
  [DefaultValue("%APPDATA%\\CData\\MongoDB Data Provider\\Schema")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		public string Location {
			get { string value = _Location; return value; }
			set { _Location = value; SetValue("Location", value); }
		}
		/// <summary>
        ///A filepath which specifies the name and location of the log file.
        ///</summary>
        ///<remarks>
        /// <para>Designates the name and location of the logging information.</para>
        ///</remarks>
        [DisplayName("Logfile")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("Logging")]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[DefaultValue("")]
  [Description("A filepath which designates the name and location of the log file.")]
		public string Logfile {
			get { string value = _Logfile; return value; }
			set { _Logfile = value; SetValue("Logfile", value); }
		}
		/// <summary>
        ///Core modules to be included in the log file.
        ///</summary>
        ///<remarks>
            ///	///<p>Example usage: LogModules=Core;Http.</p>
        ///</remarks>
        [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Log Modules")]
		[DefaultValue("")]
  [Description("Core modules to be included in the log file.")]
		[Category("Logging")]
		public string LogModules {
			get { string value = _LogModules; return value; }
			set { _LogModules = value; SetValue("Log Modules", value); }
		}
		/// <summary>
        ///The maximum number of log files to be stored on disk.
        ///</summary>
        ///<remarks>
            ///<para>Specifies the maximum file count of log files. When the limit is hit, a new log is created in the same folder with the date and time appended to the end and the oldest log file will be deleted.</para>
        ///</remarks>
        [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(-1)]
  [DisplayName("Max Log File Count")]
  [Category("Logging")]
  [Description("A string specifying the maximum file count of log files. When the limit is hit, a new log is created in the same folder with the date and time appended to the end and the oldest log file will be deleted.")]
		public int MaxLogFileCount {
			get { int value = _MaxLogFileCount; return value; }
			set { _MaxLogFileCount = value; SetValue("Max Log File Count", value); }
		}
		/// <summary>
        ///The maximum size of a single log file.
        ///</summary>
        ///<remarks>
            ///<para>Specifies the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.</para>
        ///</remarks>
        [RefreshProperties(RefreshProperties.All)]
  [Category("Logging")]
  [DisplayName("Max Log File Size")]
  [Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
  [DefaultValue("100MB")]
		public string MaxLogFileSize {
			get { string value = _MaxLogFileSize; return value; }
			set { _MaxLogFileSize = value; SetValue("Max Log File Size", value); }
		}
		/// <summary>
        ///Limits the number of returned rows when no aggregation or group by is used in the query.
        ///</summary>
        ///<remarks>
            ///<para>This property prevents the server from taking unnecessary time to check the number of records.</para>
        ///</remarks>
        [DefaultValue(-1)]
  [DisplayName("Max Rows")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
		[Category("")]
		public int MaxRows {
			get { int value = _MaxRows; return value; }
			set { _MaxRows = value; SetValue("Max Rows", value); }
		}
		/// <summary>
        ///Sets whether idle server-side cursors are kept from timing out.
        ///</summary>
        ///<remarks>
            ///<para>Set this property to true to keep the server from timing out idle cursors.</para>
        ///</remarks>
        [DefaultValue(false)]
  [DisplayName("No Cursor Timeout")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("The server normally times out idle cursors after an inactivity period (10 minutes) to prevent excess memory use. Set this option to prevent that.")]
		[Category("")]
		public bool NoCursorTimeout {
			get { bool value = _NoCursorTimeout; return value; }
			set { _NoCursorTimeout = value; SetValue("No Cursor Timeout", value); }
		}
		/// <summary>
        ///Set this to TRUE to use the cache in offline mode.
        ///</summary>
        ///<remarks>
            ///	///<p>Use this property to enable or disable offline mode for the cache.</p>
        ///</remarks>
        [Description("Use offline mode to get the data from the cache instead of the live source.")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(false)]
  [DisplayName("Offline")]
  [Category("Caching")]
		public bool Offline {
			get { bool value = _Offline; return value; }
			set { _Offline = value; SetValue("Offline", value); }
		}
		/// <summary>
        ///Comma-separated hidden properties that are used only in specific use cases.
        ///</summary>
        ///<remarks>
        /// <para>Only set these hidden properties when you are instructed to do so by our support team.</para>
        ///<para>One example usage is as follows:</para>
		/// <code>client.Other = "FirstResultSetOnly=True,Pagination=False"</code></remarks>
        [DefaultValue("")]
  [Description("These hidden properties are used only in specific use cases.")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  [DisplayName("Other")]
		public string Other {
			get { string value = _Other; return value; }
			set { _Other = value; SetValue("Other", value); }
		}
		/// <summary>
        ///Indicates the number of records allowed to return per page from MongoDB.
        ///</summary>
        ///<remarks>
            ///<para>You can update this property to increase or decrease the number of records returned from MongoDB in response to a query.</para>
        ///</remarks>
        [Category("")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(4096)]
  [DisplayName("Pagesize")]
  [Description("The maximum number of results to return per page from MongoDB.")]
		public int Pagesize {
			get { int value = _Pagesize; return value; }
			set { _Pagesize = value; SetValue("Pagesize", value); }
		}
		/// <summary>
        ///The password of the user specified by the User connection parameter.
        ///</summary>
        ///<remarks>
            ///<para>Specifies the password that will be used to authenticate to the MongoDB database.</para>
        ///</remarks>
        [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("")]
  [PasswordPropertyText(true)]
  [MyBrowsable]
  [DisplayName("Password")]
  [Description("The password used to authenticate the user.")]
		[Category("Authentication")]
		public string Password {
			get { string value = _Password; return value; }
			set { _Password = value; SetValue("Password", value); }
		}
		/// <summary>
        ///The alowed idle time for a connection before it is closed.
        ///</summary>
        [DisplayName("Pool Idle Timeout")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  [DefaultValue(0)]
  [Description("The allowed idle time for a connection before it is closed.")]
		public int PoolIdleTimeout {
			get { int value = _PoolIdleTimeout; return value; }
			set { _PoolIdleTimeout = value; SetValue("Pool Idle Timeout", value); }
		}
		/// <summary>
        ///The maximum connections in the pool.
        ///</summary>
        ///<remarks>
            ///	///<p>Sets the maximum number of connections allowed in the pool after which a caller will have to wait for a free connection. <see cref="PoolWaitTime" /> sets the maximum wait time for connection to be available in the pool.</p>
        ///</remarks>
        [DisplayName("Pool Max Size")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(100)]
		[Category("")]
		[Description("The maximum connections in the pool.")]
		public int PoolMaxSize {
			get { int value = _PoolMaxSize; return value; }
			set { _PoolMaxSize = value; SetValue("Pool Max Size", value); }
		}
		/// <summary>
        ///The minimum number of connections in the pool.
        ///</summary>
        ///<remarks>
            ///<p>This property sets the minimum connections to open and keep open in the pool even if they are not being used.</p>
        ///</remarks>
        [DisplayName("Pool Min Size")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(1)]
  [Description("The minimum number of connections in the pool.")]
		[Category("")]
		public int PoolMinSize {
			get { int value = _PoolMinSize; return value; }
			set { _PoolMinSize = value; SetValue("Pool Min Size", value); }
		}
		/// <summary>
        ///The max seconds to wait for an available connection.
        ///</summary>
        ///<remarks>
            ///	///<p>Specifies the time that needs to elapse before throwing an error when a connection is not available.</p>
        ///</remarks>
        [DisplayName("Pool Wait Time")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  [DefaultValue(60)]
  [Description("The max seconds to wait for an available connection.")]
		public int PoolWaitTime {
			get { int value = _PoolWaitTime; return value; }
			set { _PoolWaitTime = value; SetValue("Pool Wait Time", value); }
		}
		/// <summary>
        ///The port for the MongoDB Server.
        ///</summary>
        ///<remarks>
            ///<para>This property is the port that the MongoDB server is listening on. &quot;27017&quot; is the default port of the MongoDB server and can be changed in the mongod.conf configuration file.</para>
        ///</remarks>
        [DisplayName("Port")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("27017")]
  [Category("Authentication")]
  [MyBrowsable]
  [Description("The port for the MongoDB database.")]
		public string Port {
			get { string value = _Port; return value; }
			// The port is kept as a string, so non-numeric text is stored without any check.
			set { _Port = value; SetValue("Port", value); }
		}
		/// <summary>
        ///Whether or not to include pseudo columns like _id in the table definition.
        ///</summary>
        ///<remarks>
            ///<para>Pseudocolumns are table properties exposed as regular columns. For example, PseudoColumns=Table1=SomeCol, Table2=SomeCol indicates that the "SomeCol" column should appear in the table definitions for Table1 and Table2.</para>
        ///</remarks>
        [DisplayName("Pseudo Columns")]
  [DefaultValue("")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
  [Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
		public string PseudoColumns {
			get { string value = _PseudoColumns; return value; }
			set { _PseudoColumns = value; SetValue("Pseudo Columns", value); }
		}
		/// <summary>
        ///This option passes the query to MongoDB as-is.
        ///</summary>
        ///<remarks>
            ///<para>Set this property to true to pass the query to MongoDB as-is. You must then use MongoDB syntax in the query to MongoDB.</para>
        ///</remarks>
        [DefaultValue(false)]
  [Description("This option passes the query to MongoDB as-is.")]
  [DisplayName("Query Passthrough")]
  [Category("")]
  [RefreshProperties(RefreshProperties.All)]
		public bool QueryPassthrough {
			get { bool value = _QueryPassthrough; return value; }
			set { _QueryPassthrough = value; SetValue("Query Passthrough", value); }
		}
		/// <summary>
        ///Use this property to enforce read-only access to MongoDB from the provider.
        ///</summary>
        ///<remarks>
            ///	///<p>If this property is true, then the connection will be read-only. attempting to execute any statement that would change data in MongoDB will cause a NotSupportedException to be thrown.</p>
        ///	///<p>Please note that even with <see cref="Readonly" /> set to false, you need to have permission to modify data in MongoDB in order to have other statements execute properly.</p>
        ///	///<p>By default, the provider will use the security settings specified on MongoDB for data access. </p>
        ///</remarks>
        [Description("You can use this property to enforce read-only access to MongoDB from the provider.")]
  [DisplayName("Readonly")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(false)]
		[Category("")]
		public bool Readonly {
			get { bool value = _Readonly; return value; }
			set { _Readonly = value; SetValue("Readonly", value); }
		}
		/// <summary>
        ///Specify how to route read queries in the replica set
        ///</summary>
        ///<remarks>
            ///<para>Sets the read preference for the connections in the pool. It may be the case that there exist multiple replicas in a ReplicaSet. You can set this property so that reads can be carried out on these replicas.</para>
        ///</remarks>
        [DefaultValue("")]
  [DisplayName("Read Preference")]
  [Description("Set this to a strategy for reading from a replica set. Accepted values are primary, primaryPreferred, secondary, secondaryPreferred, and nearest.")]
  [RefreshProperties(RefreshProperties.All)]
  [Category("")]
		public string ReadPreference {
			get { string value = _ReadPreference; return value; }
			set { _ReadPreference = value; SetValue("Read Preference", value); }
		}
		/// <summary>
        ///Specify the name of a ReplicaSet.
        ///</summary>
        ///<remarks>
            ///	///<p>You can set this property to the ReplicaSet in which you want to query data from.</p>
        ///</remarks>
        [Category("Database")]
  [DisplayName("Replica Set")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("This property allows you to specify multiple servers in addition to the one configured in Server and Port . Specify both a server name and port; separate servers with a comma.")]
  [DefaultValue("")]
		public string ReplicaSet {
			get { string value = _ReplicaSet; return value; }
			set { _ReplicaSet = value; SetValue("Replica Set", value); }
		}
		/// <summary>
        ///Set the maximum number of rows of data to scan to build a table definition.
        ///</summary>
        ///<remarks>
            ///<para>Indicates the maximum number of rows to scan to look for the columns available in a table. This property is only applicable when the <see cref="TypeDetectionScheme" /> is RowScan.</para>
        ///</remarks>
        [Description("The maximum number of rows to scan to look for the columns available in a table.")]
  [Category("")]
  [DefaultValue(100)]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Row Scan Depth")]
		public int RowScanDepth {
			get { int value = _RowScanDepth; return value; }
			set { _RowScanDepth = value; SetValue("Row Scan Depth", value); }
		}
		/// <summary>
        ///The runtime license key for the provider.
        ///</summary>
        ///<remarks>
            ///	///<p>This property is only required when trying to override the licensing of the provider at runtime. Normally, this property does not need to be set, unless explicitly directed by licensing support.</p>
        ///</remarks>
        [Description("The runtime key used for licensing.")]
  [Category("")]
		[DisplayName("RTK")]
		[DefaultValue("")]
  [RefreshProperties(RefreshProperties.All)]
		public string RTK {
			get { string value = _RTK; return value; }
			set { _RTK = value; SetValue("RTK", value); }
		}
		/// <summary>
        ///The name or IP address of the server hosting the MongoDB database.
        ///</summary>
        ///<remarks>
        /// <para>This property is the name of the host running the MongoDB server or a MongoDB replicaset instance that you want to connect to, or it can be its IP address in case you are not using DNS to resolve its name.</para>
        ///<para>If you are using a replicaset, then you must specify the name of the replicaset using the <see cref="ReplicaSet" /> property.</para>
        ///<para>Set the Server connection property in the connection string for this purpose:</para>
		/// <code>Server=MyMongoDBServerLocation;</code></remarks>
        [RefreshProperties(RefreshProperties.All)]
  [Description("The host name or IP address of the server hosting the MongoDB database.")]
  [Category("Authentication")]
  [DefaultValue("")]
  [DisplayName("Server")]
  [MyBrowsable]
		public string Server {
			get { string value = _Server; return value; }
			set { _Server = value; SetValue("Server", value); }
		}
		/// <summary>
        ///Determines whether the query will try to read from a secondary (slave) server.
        ///</summary>
        [Category("")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(false)]
  [DisplayName("Slave OK")]
  [Description("This property sets whether the provider is allowed to read from secondary (slave) servers.")]
		public bool SlaveOK {
			get { bool value = _SlaveOK; return value; }
			set { _SlaveOK = value; SetValue("Slave OK", value); }
		}
		/// <summary>
        ///The certificate store (file or base-64 encoded string) when connecting using TLS/SSL client authentication (2-Way SSL).
        ///</summary>
        ///<remarks>
            ///<para>Designates the location for the TLS/SSL client certificate to be provided to the server.</para>
        ///</remarks>
        [DisplayName("SSL Client Cert")]
  [RefreshProperties(RefreshProperties.All)]
  [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
  [Category("SSL")]
  [Description("The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).")]
  [DefaultValue("")]
		public string SSLClientCert {
			get { string value = _SSLClientCert; return value; }
			set { _SSLClientCert = value; SetValue("SSL Client Cert", value); }
		}
		/// <summary>
        ///The password for the TLS/SSL client certificate.
        ///</summary>
        ///<remarks>
            ///<para>This property is used if your certificate store requires a password.</para>
        ///</remarks>
        [RefreshProperties(RefreshProperties.All)]
  [PasswordPropertyText(true)]
  [DefaultValue("")]
		[Category("SSL")]
		[Description("The password for the TLS/SSL client certificate.")]
		[DisplayName("SSL Client Cert Password")]
		public string SSLClientCertPassword {
			get { string value = _SSLClientCertPassword; return value; }
			set { _SSLClientCertPassword = value; SetValue("SSL Client Cert Password", value); }
		}
		/// <summary>
        ///The subject of the TLS/SSL client certificate.
        ///</summary>
        ///<remarks>
            ///	///<p>Designates the location for the TLS/SSL client certificate to be provided to the server. To specify the subject on a Windows system, it is recommended that you first specify the <see cref="SSLClientCertType" /> as GIVEN or as a number. </p>
        ///</remarks>
        [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("*")]
  [DisplayName("SSL Client Cert Subject")]
  [Description("The subject of the TLS/SSL client certificate.")]
		[Category("SSL")]
		public string SSLClientCertSubject {
			get { string value = _SSLClientCertSubject; return value; }
			set { _SSLClientCertSubject = value; SetValue("SSL Client Cert Subject", value); }
		}
		/// <summary>
        ///The type of key store containing the TLS/SSL client certificate.
        ///</summary>
        ///<remarks>
            ///	///<p>Designates the location for the TLS/SSL client certificate to be provided to the server. The possible values are as follows:</p>
        ///
        ///<list><item><term>USER</term>
            ///<description>The certificate store is a certificate store owned by the current user. Only available in .NET.</description></item><item><term>MACHINE</term>
            ///<description>The certificate machine store. Only available in .NET.</description></item><item><term>PFXFILE</term>
            ///<description>The name of a PFX (PKCS12) file containing certificates.</description></item><item><term>PFXBLOB</term>
            ///<description>A string (base-64-encoded) representing a certificate store in the PFX (PKCS12) format.</description></item><item><term>JKSFILE</term>
            ///<description>Java key store (JKS) file containing certificates. Only available in Java.</description></item><item><term>JKSBLOB</term>
            ///<description>A string (base-64-encoded) representing a certificate store in the JKS format. Only available in Java.</description></item><item><term>PEMKEY_FILE</term>
            ///<description>PEM-encoded file that contains a certificate (optional) and unencrypted private key in PKCS8 format.</description></item><item><term>PEMKEY_BLOB</term>
            ///<description>A string (base-64-encoded) that contains a certificate (optional) and unencrypted private key in PKCS8 format.</description></item><item><term>PUBRSABLOB</term>
            ///<description>String (base-64-encoded) that contains an SSH-style public key. Only accepts keys in RFC4253 ("ssh-rsa AAAB3N…") and Base64-encoded DER formats.</description></item><item><term>SSHPUBLIC_KEY_FILE</term>
            ///<description>Contains an SSH public key blob (see the OpenSSH manual's AUTHORIZED_KEYS section).</description></item><item><term>SSHPUBLIC_KEY_BLOB</term>
            ///<description>String (base-64-encoded) that contains an SSH public key blob.</description></item><item><term>P7BFILE</term>
            ///<description>PKCS7 file containing certificates.</description></item><item><term>PPKFILE</term>
            ///<description>PuTTY Private Key (PPK) file that contains a certificate (optional) and unencrypted private key.</description></item><item><term>XMLFILE</term>
            ///<description>XML file containing certificate information. XML format is: “<key><modulus>[Base64]</modulus><exponentp><privateexponentq>[Base64]</privateexponentq></privateexponentp></exponent></key>”</description></item><item><term>XMLBLOB</term>
            ///<description>String that contains certificate information. XML format is: “<key><modulus>[Base64]</modulus><exponentp><privateexponentq>[Base64]</privateexponentq></privateexponentp></exponent></key>”</description></item></list>
        ///</remarks>
        [RefreshProperties(RefreshProperties.All)]
  [TypeConverter(typeof(MongoDBConnectionStringBuilderConverter))]
  [CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
  [DefaultValue("")]
  [Description("The type of key store containing the TLS/SSL client certificate.")]
  [DisplayName("SSL Client Cert Type")]
  [Category("SSL")]
		public string SSLClientCertType {
			get { string value = _SSLClientCertType; return value; }
			// The TypeConverter and CandidateValue attributes only shape the designer's drop-down.
			// The setter accepts any string.
			set { _SSLClientCertType = value; SetValue("SSL Client Cert Type", value); }
		}
		/// <summary>
        ///The certificate to be accepted from the server when connecting using TLS/SSL.
        ///</summary>
        ///<remarks>
            ///<para>Designates the certificate to be accepted from the server when connecting using TLS/SSL.</para>
            ///<para>If using a string option, <see cref="SSLServerCert" /> should be the entire certificate.</para>
        ///</remarks>
        [DisplayName("SSL Server Cert")]
  [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("")]
  [Category("")]
		public string SSLServerCert {
			get { string value = _SSLServerCert; return value; }
			set { _SSLServerCert = value; SetValue("SSL Server Cert", value); }
		}
		/// <summary>
        ///Enables improved SQL queries over the MongoDB API.
        ///</summary>
        ///<remarks>
            ///<para>If enabled, the driver can then perform additional SQL processing that goes beyond the structured API commands and operators that it supports.</para>
        ///</remarks>
        [DisplayName("Support Enhanced SQL")]
  [RefreshProperties(RefreshProperties.All)]
		[Category("")]
		[DefaultValue(true)]
  [Description("This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.")]
		public bool SupportEnhancedSQL {
			get { bool value = _SupportEnhancedSQL; return value; }
			set { _SupportEnhancedSQL = value; SetValue("Support Enhanced SQL", value); }
		}
		/// <summary>
        ///Restricts the tables reported to a subset of the available tables.
        ///</summary>
        ///<remarks>
            ///<para>For example, Tables=TableA,TableB,TableC.</para>
        ///</remarks>
        [DisplayName("Tables")]
  [RefreshProperties(RefreshProperties.All)]
  [Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
  [DefaultValue("")]
  [Category("Schema")]
		public string Tables {
			get { string value = _Tables; return value; }
			set { _Tables = value; SetValue("Tables", value); }
		}
		/// <summary>
        ///The value in seconds until the timeout error is thrown, canceling the operation.
        ///</summary>
        ///<remarks>
            ///<para>Sets the time limit in seconds to await a response from the MongoDB server.</para>
        ///</remarks>
        [Category("")]
  [DisplayName("Timeout")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue(60)]
  [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		public int Timeout {
			get { int value = _Timeout; return value; }
			set { _Timeout = value; SetValue("Timeout", value); }
		}
		/// <summary>
        ///How the type of each column should be determined in the MongoDB database.
        ///</summary>
        ///<remarks>
            ///	///<p>Comma separated options for how the provider will scan the collections to determine the fields and datatypes in each document collection.</p>
        ///</remarks>
        [DisplayName("Type Detection Scheme")]
  [RefreshProperties(RefreshProperties.All)]
  [DefaultValue("RowScan")]
  [Description("Comma-separated options for how the provider will scan the data to determine the fields and datatypes in each document collection.")]
		[Category("")]
		public string TypeDetectionScheme {
			get { string value = _TypeDetectionScheme; return value; }
			set { _TypeDetectionScheme = value; SetValue("Type Detection Scheme", value); }
		}
		/// <summary>
        ///This property enables connection pooling.
        ///</summary>
        ///<remarks>
            ///	///<p>Once a connection is closed, it is put back into the pool. When a connection is needed, it is fetched from the connection pool instead of recreating another new connection.</p>
        ///</remarks>
        [Description("This property enables connection pooling.")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Use Connection Pooling")]
  [Category("")]
		[DefaultValue(false)]
		public bool UseConnectionPooling {
			get { bool value = _UseConnectionPooling; return value; }
			set { _UseConnectionPooling = value; SetValue("Use Connection Pooling", value); }
		}
		/// <summary>
        ///Execute MongoDB queries using db.collection.find().
        ///</summary>
        ///<remarks>
            ///<para>Enable this option to query the database using db.collection.find() instead of the aggregation API.</para>
        ///</remarks>
        [Description("Execute MongoDB queries using db.collection.find().")]
  [DisplayName("Use Find API")]
  [Category("Other")]
  [DefaultValue("False")]
  [RefreshProperties(RefreshProperties.All)]
		public string UseFindAPI {
			get { string value = _UseFindAPI; return value; }
			// Stored as the string "False" rather than as a bool, so TrySetValue applies no bool
			// parsing to it and the string passes through as written.
			set { _UseFindAPI = value; SetValue("Use Find API", value); }
		}
		/// <summary>
        ///The MongoDB user account to authenticate to MongoDB.
        ///</summary>
        ///<remarks>
            ///<para>The user account used to authenticate to the MongoDB server. This user should already exist on the MongoDB server and have permissions to access the hosted database.</para>
            ///<para>Set the User connection property in the connection string for this purpose:</para>
		/// <code>User=MyUser;</code></remarks>
        [RefreshProperties(RefreshProperties.All)]
  [Description("The MongoDB user account used to authenticate.")]
  [Category("Authentication")]
  [DisplayName("User")]
  [MyBrowsable]
  [DefaultValue("")]
		public string User {
			get { string value = _User; return value; }
			set { _User = value; SetValue("User", value); }
		}
		/// <summary>
        ///Whether or not SSL is enabled.
        ///</summary>
        ///<remarks>
            ///	///<p>By using the <see cref="SSLServerCert" /> and <see cref="SSLClientCert" /> connection properties, you can specify which certificate to accept from the server and your certificate to supply to the server.</p>
        ///</remarks>
        [Category("Authentication")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Use SSL")]
  [Description("This field sets whether SSL is enabled.")]
  [DefaultValue(false)]
		public bool UseSSL {
			get { bool value = _UseSSL; return value; }
			set { _UseSSL = value; SetValue("Use SSL", value); }
		}
		/// <summary>
        ///The verbosity level that determines the amount of detail included in the log file.
        ///</summary>
        ///<remarks>
            ///<para>Set this property to a verbosity level between 1-5.</para>
        ///</remarks>
        [Category("Logging")]
  [RefreshProperties(RefreshProperties.All)]
  [DisplayName("Verbosity")]
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
  	[DefaultValue("1")]
  		public string Verbosity {
			get { string value = _Verbosity; return value; }
			// Stored as the string "1" rather than as an int. Level values outside the range are
			// not rejected here.
			set { _Verbosity = value; SetValue("Verbosity", value); }
		}
		/// <summary>
        ///Restricts the views reported to a subset of the available tables.
        ///</summary>
        ///<remarks>
            ///<para>For example, Views=ViewA,ViewB,ViewC.</para>
        ///</remarks>
        [Category("Schema")]
  [DefaultValue("")]
  [Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
		[DisplayName("Views")]
		[RefreshProperties(RefreshProperties.All)]
		public string Views {
			get { string value = _Views; return value; }
			set { _Views = value; SetValue("Views", value); }
		}
        #region DbConnectionStringBuilder overrides
        /// <summary>
        /// The indexer is routed through the typed lookup, so both spaced and run-together names
        /// work, and an unknown key throws rather than being stored.
        /// </summary>
        public override object this[string key] {
            get {
				object value = null;
                // TryGetValue returns true for any listed pass-through key, even one never set. In
                // that case the indexer returns null instead of throwing.
                if (TryGetValue(key, out value))
                    return value;
                else
                    throw InvalidKeyword(key);
            }
            set {
				// Values are converted with Convert.ToBoolean or Convert.ToInt32. Text that does
				// not parse throws a FormatException from the conversion, and only unknown keys
				// produce the ArgumentException.
				if (!TrySetValue(key, value))
                    throw InvalidKeyword(key);
            }
        }

		/// <summary>
		/// The defaults set here have to match the DefaultValue attributes above and the resets in
		/// Remove. If any of the three is changed, the others must change with it.
		/// </summary>
		public override void Clear() {
			_AuthDatabase = "";
			_AuthMechanism = "NONE";
			_AutoCache = false;
			_CacheConnection = "";
			// Left as a literal with the environment variable unexpanded. Nothing in this class
			// expands %APPDATA%.
			_CacheLocation = "%APPDATA%\\CData\\MongoDB Data Provider";
			_CacheMetadata = false;
			_CacheProvider = "";
			_CacheTolerance = 600;
			_ConnectionLifeTime = 0;
			_Database = "";
			_FirewallPassword = "";
			_FirewallPort = 0;
			_FirewallServer = "";
			_FirewallType = "NONE";
			_FirewallUser = "";
			_FlattenArrays = "";
			_FlattenObjects = true;
			_GenerateSchemaFiles = "Never";
			_KerberosKDC = "";
			_KerberosKeytabFile = "";
			_KerberosRealm = "";
			_KerberosServiceKDC = "";
			_KerberosServiceRealm = "";
			_KerberosSPN = "";
			_KerberosTicketCache = "";
			_Location = "%APPDATA%\\CData\\MongoDB Data Provider\\Schema";
			_Logfile = "";
			_LogModules = "";
			// A value of -1 is the default for the count limit. This class never checks or clamps
			// the value.
			_MaxLogFileCount = -1;
			_MaxLogFileSize = "100MB";
			// -1 is the default for MaxRows. It is stored and passed through without
			// interpretation here.
			_MaxRows = -1;
			_NoCursorTimeout = false;
			_Offline = false;
			_Other = "";
			_Pagesize = 4096;
			_Password = "";
			_PoolIdleTimeout = 0;
			_PoolMaxSize = 100;
			_PoolMinSize = 1;
			_PoolWaitTime = 60;
			_Port = "27017";
			_PseudoColumns = "";
			_QueryPassthrough = false;
			_Readonly = false;
			_ReadPreference = "";
			_ReplicaSet = "";
			_RowScanDepth = 100;
			_RTK = "";
			_Server = "";
			_SlaveOK = false;
			_SSLClientCert = "";
			_SSLClientCertPassword = "";
			_SSLClientCertSubject = "*";
			_SSLClientCertType = "";
			_SSLServerCert = "";
			_SupportEnhancedSQL = true;
			_Tables = "";
			_Timeout = 60;
			_TypeDetectionScheme = "RowScan";
			_UseConnectionPooling = false;
			_UseFindAPI = "False";
			_User = "";
			_UseSSL = false;
			_Verbosity = "1";
			_Views = "";
			// Dropping the dictionary discards every pass-through value. The next read of
			// UndocumentedProperties then starts with an empty one.
			_undocumentedProperties = null;
			base.Clear();
		}

		/// <summary>
		/// Returns the spaced display names in a fixed order, and the ConnectionString getter emits
		/// keys in this same order. Pass-through keys are not included.
		/// </summary>
		public override ICollection Keys {
			get {
				// Lazy creation is not guarded by a lock. If two threads race, each may build an
				// identical list, and one of them is kept.
				if(_validKeyWords == null) {
					List<string> kw = new List<string>();
					kw.Add("Auth Database");
					kw.Add("Auth Mechanism");
					kw.Add("Auto Cache");
					kw.Add("Cache Connection");
					kw.Add("Cache Location");
					kw.Add("Cache Metadata");
					kw.Add("Cache Provider");
					kw.Add("Cache Tolerance");
					kw.Add("Connection Life Time");
					kw.Add("Database");
					kw.Add("Firewall Password");
					kw.Add("Firewall Port");
					kw.Add("Firewall Server");
					kw.Add("Firewall Type");
					kw.Add("Firewall User");
					kw.Add("Flatten Arrays");
					kw.Add("Flatten Objects");
					kw.Add("Generate Schema Files");
					kw.Add("Kerberos KDC");
					kw.Add("Kerberos Keytab File");
					kw.Add("Kerberos Realm");
					kw.Add("Kerberos Service KDC");
					kw.Add("Kerberos Service Realm");
					kw.Add("Kerberos SPN");
					kw.Add("Kerberos Ticket Cache");
					kw.Add("Location");
					kw.Add("Logfile");
					kw.Add("Log Modules");
					kw.Add("Max Log File Count");
					kw.Add("Max Log File Size");
					kw.Add("Max Rows");
					kw.Add("No Cursor Timeout");
					kw.Add("Offline");
					kw.Add("Other");
					kw.Add("Pagesize");
					kw.Add("Password");
					kw.Add("Pool Idle Timeout");
					kw.Add("Pool Max Size");
					kw.Add("Pool Min Size");
					kw.Add("Pool Wait Time");
					kw.Add("Port");
					kw.Add("Pseudo Columns");
					kw.Add("Query Passthrough");
					kw.Add("Readonly");
					kw.Add("Read Preference");
					kw.Add("Replica Set");
					kw.Add("Row Scan Depth");
					kw.Add("RTK");
					kw.Add("Server");
					kw.Add("Slave OK");
					kw.Add("SSL Client Cert");
					kw.Add("SSL Client Cert Password");
					kw.Add("SSL Client Cert Subject");
					kw.Add("SSL Client Cert Type");
					kw.Add("SSL Server Cert");
					kw.Add("Support Enhanced SQL");
					kw.Add("Tables");
					kw.Add("Timeout");
					kw.Add("Type Detection Scheme");
					kw.Add("Use Connection Pooling");
					kw.Add("Use Find API");
					kw.Add("User");
					kw.Add("Use SSL");
					kw.Add("Verbosity");
					kw.Add("Views");
					_validKeyWords = new ReadOnlyCollection<string>(kw.ToArray());
				}
				return _validKeyWords;
			}
		}

		/// <summary>
		/// A typed field is reset only when the base dictionary actually held the key. This means
		/// the display name must be used, because the base dictionary is keyed by spaced names.
		/// </summary>
		public override bool Remove(string key) {
			// Run-together names such as "AuthDatabase" do not match these comparisons, so Remove
			// returns false for them even though the indexer accepts them.
			if (String.Compare(key, "Auth Database", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_AuthDatabase = "";
				return true;
			}
			if (String.Compare(key, "Auth Mechanism", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_AuthMechanism = "NONE";
				return true;
			}
			if (String.Compare(key, "Auto Cache", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_AutoCache = false;
				return true;
			}
			if (String.Compare(key, "Cache Connection", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_CacheConnection = "";
				return true;
			}
			if (String.Compare(key, "Cache Location", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_CacheLocation = "%APPDATA%\\CData\\MongoDB Data Provider";
				return true;
			}
			if (String.Compare(key, "Cache Metadata", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_CacheMetadata = false;
				return true;
			}
			if (String.Compare(key, "Cache Provider", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_CacheProvider = "";
				return true;
			}
			if (String.Compare(key, "Cache Tolerance", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_CacheTolerance = 600;
				return true;
			}
			if (String.Compare(key, "Connection Life Time", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_ConnectionLifeTime = 0;
				return true;
			}
			if (String.Compare(key, "Database", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_Database = "";
				return true;
			}
			if (String.Compare(key, "Firewall Password", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_FirewallPassword = "";
				return true;
			}
			if (String.Compare(key, "Firewall Port", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_FirewallPort = 0;
				return true;
			}
			if (String.Compare(key, "Firewall Server", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_FirewallServer = "";
				return true;
			}
			if (String.Compare(key, "Firewall Type", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_FirewallType = "NONE";
				return true;
			}
			if (String.Compare(key, "Firewall User", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_FirewallUser = "";
				return true;
			}
			if (String.Compare(key, "Flatten Arrays", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_FlattenArrays = "";
				return true;
			}
			if (String.Compare(key, "Flatten Objects", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_FlattenObjects = true;
				return true;
			}
			if (String.Compare(key, "Generate Schema Files", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_GenerateSchemaFiles = "Never";
				return true;
			}
			if (String.Compare(key, "Kerberos KDC", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_KerberosKDC = "";
				return true;
			}
			if (String.Compare(key, "Kerberos Keytab File", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_KerberosKeytabFile = "";
				return true;
			}
			if (String.Compare(key, "Kerberos Realm", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_KerberosRealm = "";
				return true;
			}
			if (String.Compare(key, "Kerberos Service KDC", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_KerberosServiceKDC = "";
				return true;
			}
			if (String.Compare(key, "Kerberos Service Realm", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_KerberosServiceRealm = "";
				return true;
			}
			if (String.Compare(key, "Kerberos SPN", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_KerberosSPN = "";
				return true;
			}
			if (String.Compare(key, "Kerberos Ticket Cache", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_KerberosTicketCache = "";
				return true;
			}
			if (String.Compare(key, "Location", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_Location = "%APPDATA%\\CData\\MongoDB Data Provider\\Schema";
				return true;
			}
			if (String.Compare(key, "Logfile", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_Logfile = "";
				return true;
			}
			if (String.Compare(key, "Log Modules", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_LogModules = "";
				return true;
			}
			if (String.Compare(key, "Max Log File Count", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_MaxLogFileCount = -1;
				return true;
			}
			if (String.Compare(key, "Max Log File Size", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_MaxLogFileSize = "100MB";
				return true;
			}
			if (String.Compare(key, "Max Rows", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_MaxRows = -1;
				return true;
			}
			if (String.Compare(key, "No Cursor Timeout", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_NoCursorTimeout = false;
				return true;
			}
			if (String.Compare(key, "Offline", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_Offline = false;
				return true;
			}
			if (String.Compare(key, "Other", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_Other = "";
				return true;
			}
			if (String.Compare(key, "Pagesize", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_Pagesize = 4096;
				return true;
			}
			if (String.Compare(key, "Password", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_Password = "";
				return true;
			}
			if (String.Compare(key, "Pool Idle Timeout", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_PoolIdleTimeout = 0;
				return true;
			}
			if (String.Compare(key, "Pool Max Size", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_PoolMaxSize = 100;
				return true;
			}
			if (String.Compare(key, "Pool Min Size", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_PoolMinSize = 1;
				return true;
			}
			if (String.Compare(key, "Pool Wait Time", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_PoolWaitTime = 60;
				return true;
			}
			if (String.Compare(key, "Port", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_Port = "27017";
				return true;
			}
			if (String.Compare(key, "Pseudo Columns", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_PseudoColumns = "";
				return true;
			}
			if (String.Compare(key, "Query Passthrough", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_QueryPassthrough = false;
				return true;
			}
			if (String.Compare(key, "Readonly", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_Readonly = false;
				return true;
			}
			if (String.Compare(key, "Read Preference", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_ReadPreference = "";
				return true;
			}
			if (String.Compare(key, "Replica Set", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_ReplicaSet = "";
				return true;
			}
			if (String.Compare(key, "Row Scan Depth", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_RowScanDepth = 100;
				return true;
			}
			if (String.Compare(key, "RTK", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_RTK = "";
				return true;
			}
			if (String.Compare(key, "Server", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_Server = "";
				return true;
			}
			if (String.Compare(key, "Slave OK", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_SlaveOK = false;
				return true;
			}
			if (String.Compare(key, "SSL Client Cert", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_SSLClientCert = "";
				return true;
			}
			if (String.Compare(key, "SSL Client Cert Password", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_SSLClientCertPassword = "";
				return true;
			}
			if (String.Compare(key, "SSL Client Cert Subject", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_SSLClientCertSubject = "*";
				return true;
			}
			if (String.Compare(key, "SSL Client Cert Type", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_SSLClientCertType = "";
				return true;
			}
			if (String.Compare(key, "SSL Server Cert", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_SSLServerCert = "";
				return true;
			}
			if (String.Compare(key, "Support Enhanced SQL", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_SupportEnhancedSQL = true;
				return true;
			}
			if (String.Compare(key, "Tables", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_Tables = "";
				return true;
			}
			if (String.Compare(key, "Timeout", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_Timeout = 60;
				return true;
			}
			if (String.Compare(key, "Type Detection Scheme", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_TypeDetectionScheme = "RowScan";
				return true;
			}
			if (String.Compare(key, "Use Connection Pooling", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_UseConnectionPooling = false;
				return true;
			}
			if (String.Compare(key, "Use Find API", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_UseFindAPI = "False";
				return true;
			}
			if (String.Compare(key, "User", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_User = "";
				return true;
			}
			if (String.Compare(key, "Use SSL", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_UseSSL = false;
				return true;
			}
			if (String.Compare(key, "Verbosity", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_Verbosity = "1";
				return true;
			}
			if (String.Compare(key, "Views", StringComparison.OrdinalIgnoreCase) == 0 && base.Remove(key)) {
				_Views = "";
				return true;
			}
			// Pass-through keys cannot be removed here, because this method returns false for any
			// key that is not a named option.
			return false;
		}

		/// <summary>
		/// Reports true for every known option, whether or not it was set. Both the spaced and the
		/// run-together spelling are accepted.
		/// </summary>
		public override bool ContainsKey(string keyword) {
			if (_comparer.Compare(keyword, "AuthDatabase") == 0 || _comparer.Compare(keyword, "Auth Database") == 0)
				return true;
			if (_comparer.Compare(keyword, "AuthMechanism") == 0 || _comparer.Compare(keyword, "Auth Mechanism") == 0)
				return true;
			if (_comparer.Compare(keyword, "AutoCache") == 0 || _comparer.Compare(keyword, "Auto Cache") == 0)
				return true;
			if (_comparer.Compare(keyword, "CacheConnection") == 0 || _comparer.Compare(keyword, "Cache Connection") == 0)
				return true;
			if (_comparer.Compare(keyword, "CacheLocation") == 0 || _comparer.Compare(keyword, "Cache Location") == 0)
				return true;
			if (_comparer.Compare(keyword, "CacheMetadata") == 0 || _comparer.Compare(keyword, "Cache Metadata") == 0)
				return true;
			if (_comparer.Compare(keyword, "CacheProvider") == 0 || _comparer.Compare(keyword, "Cache Provider") == 0)
				return true;
			if (_comparer.Compare(keyword, "CacheTolerance") == 0 || _comparer.Compare(keyword, "Cache Tolerance") == 0)
				return true;
			if (_comparer.Compare(keyword, "ConnectionLifeTime") == 0 || _comparer.Compare(keyword, "Connection Life Time") == 0)
				return true;
			// When the spaced and run-together names are the same word, both comparisons test the
			// same string.
			if (_comparer.Compare(keyword, "Database") == 0 || _comparer.Compare(keyword, "Database") == 0)
				return true;
			if (_comparer.Compare(keyword, "FirewallPassword") == 0 || _comparer.Compare(keyword, "Firewall Password") == 0)
				return true;
			if (_comparer.Compare(keyword, "FirewallPort") == 0 || _comparer.Compare(keyword, "Firewall Port") == 0)
				return true;
			if (_comparer.Compare(keyword, "FirewallServer") == 0 || _comparer.Compare(keyword, "Firewall Server") == 0)
				return true;
			if (_comparer.Compare(keyword, "FirewallType") == 0 || _comparer.Compare(keyword, "Firewall Type") == 0)
				return true;
			if (_comparer.Compare(keyword, "FirewallUser") == 0 || _comparer.Compare(keyword, "Firewall User") == 0)
				return true;
			if (_comparer.Compare(keyword, "FlattenArrays") == 0 || _comparer.Compare(keyword, "Flatten Arrays") == 0)
				return true;
			if (_comparer.Compare(keyword, "FlattenObjects") == 0 || _comparer.Compare(keyword, "Flatten Objects") == 0)
				return true;
			if (_comparer.Compare(keyword, "GenerateSchemaFiles") == 0 || _comparer.Compare(keyword, "Generate Schema Files") == 0)
				return true;
			if (_comparer.Compare(keyword, "KerberosKDC") == 0 || _comparer.Compare(keyword, "Kerberos KDC") == 0)
				return true;
			if (_comparer.Compare(keyword, "KerberosKeytabFile") == 0 || _comparer.Compare(keyword, "Kerberos Keytab File") == 0)
				return true;
			if (_comparer.Compare(keyword, "KerberosRealm") == 0 || _comparer.Compare(keyword, "Kerberos Realm") == 0)
				return true;
			if (_comparer.Compare(keyword, "KerberosServiceKDC") == 0 || _comparer.Compare(keyword, "Kerberos Service KDC") == 0)
				return true;
			if (_comparer.Compare(keyword, "KerberosServiceRealm") == 0 || _comparer.Compare(keyword, "Kerberos Service Realm") == 0)
				return true;
			if (_comparer.Compare(keyword, "KerberosSPN") == 0 || _comparer.Compare(keyword, "Kerberos SPN") == 0)
				return true;
			if (_comparer.Compare(keyword, "KerberosTicketCache") == 0 || _comparer.Compare(keyword, "Kerberos Ticket Cache") == 0)
				return true;
			if (_comparer.Compare(keyword, "Location") == 0 || _comparer.Compare(keyword, "Location") == 0)
				return true;
			if (_comparer.Compare(keyword, "Logfile") == 0 || _comparer.Compare(keyword, "Logfile") == 0)
				return true;
			if (_comparer.Compare(keyword, "LogModules") == 0 || _comparer.Compare(keyword, "Log Modules") == 0)
				return true;
			if (_comparer.Compare(keyword, "MaxLogFileCount") == 0 || _comparer.Compare(keyword, "Max Log File Count") == 0)
				return true;
			if (_comparer.Compare(keyword, "MaxLogFileSize") == 0 || _comparer.Compare(keyword, "Max Log File Size") == 0)
				return true;
			if (_comparer.Compare(keyword, "MaxRows") == 0 || _comparer.Compare(keyword, "Max Rows") == 0)
				return true;
			if (_comparer.Compare(keyword, "NoCursorTimeout") == 0 || _comparer.Compare(keyword, "No Cursor Timeout") == 0)
				return true;
			if (_comparer.Compare(keyword, "Offline") == 0 || _comparer.Compare(keyword, "Offline") == 0)
				return true;
			if (_comparer.Compare(keyword, "Other") == 0 || _comparer.Compare(keyword, "Other") == 0)
				return true;
			if (_comparer.Compare(keyword, "Pagesize") == 0 || _comparer.Compare(keyword, "Pagesize") == 0)
				return true;
			if (_comparer.Compare(keyword, "Password") == 0 || _comparer.Compare(keyword, "Password") == 0)
				return true;
			if (_comparer.Compare(keyword, "PoolIdleTimeout") == 0 || _comparer.Compare(keyword, "Pool Idle Timeout") == 0)
				return true;
			if (_comparer.Compare(keyword, "PoolMaxSize") == 0 || _comparer.Compare(keyword, "Pool Max Size") == 0)
				return true;
			if (_comparer.Compare(keyword, "PoolMinSize") == 0 || _comparer.Compare(keyword, "Pool Min Size") == 0)
				return true;
			if (_comparer.Compare(keyword, "PoolWaitTime") == 0 || _comparer.Compare(keyword, "Pool Wait Time") == 0)
				return true;
			if (_comparer.Compare(keyword, "Port") == 0 || _comparer.Compare(keyword, "Port") == 0)
				return true;
			if (_comparer.Compare(keyword, "PseudoColumns") == 0 || _comparer.Compare(keyword, "Pseudo Columns") == 0)
				return true;
			if (_comparer.Compare(keyword, "QueryPassthrough") == 0 || _comparer.Compare(keyword, "Query Passthrough") == 0)
				return true;
			if (_comparer.Compare(keyword, "Readonly") == 0 || _comparer.Compare(keyword, "Readonly") == 0)
				return true;
			if (_comparer.Compare(keyword, "ReadPreference") == 0 || _comparer.Compare(keyword, "Read Preference") == 0)
				return true;
			if (_comparer.Compare(keyword, "ReplicaSet") == 0 || _comparer.Compare(keyword, "Replica Set") == 0)
				return true;
			if (_comparer.Compare(keyword, "RowScanDepth") == 0 || _comparer.Compare(keyword, "Row Scan Depth") == 0)
				return true;
			if (_comparer.Compare(keyword, "RTK") == 0 || _comparer.Compare(keyword, "RTK") == 0)
				return true;
			if (_comparer.Compare(keyword, "Server") == 0 || _comparer.Compare(keyword, "Server") == 0)
				return true;
			if (_comparer.Compare(keyword, "SlaveOK") == 0 || _comparer.Compare(keyword, "Slave OK") == 0)
				return true;
			if (_comparer.Compare(keyword, "SSLClientCert") == 0 || _comparer.Compare(keyword, "SSL Client Cert") == 0)
				return true;
			if (_comparer.Compare(keyword, "SSLClientCertPassword") == 0 || _comparer.Compare(keyword, "SSL Client Cert Password") == 0)
				return true;
			if (_comparer.Compare(keyword, "SSLClientCertSubject") == 0 || _comparer.Compare(keyword, "SSL Client Cert Subject") == 0)
				return true;
			if (_comparer.Compare(keyword, "SSLClientCertType") == 0 || _comparer.Compare(keyword, "SSL Client Cert Type") == 0)
				return true;
			if (_comparer.Compare(keyword, "SSLServerCert") == 0 || _comparer.Compare(keyword, "SSL Server Cert") == 0)
				return true;
			if (_comparer.Compare(keyword, "SupportEnhancedSQL") == 0 || _comparer.Compare(keyword, "Support Enhanced SQL") == 0)
				return true;
			if (_comparer.Compare(keyword, "Tables") == 0 || _comparer.Compare(keyword, "Tables") == 0)
				return true;
			if (_comparer.Compare(keyword, "Timeout") == 0 || _comparer.Compare(keyword, "Timeout") == 0)
				return true;
			if (_comparer.Compare(keyword, "TypeDetectionScheme") == 0 || _comparer.Compare(keyword, "Type Detection Scheme") == 0)
				return true;
			if (_comparer.Compare(keyword, "UseConnectionPooling") == 0 || _comparer.Compare(keyword, "Use Connection Pooling") == 0)
				return true;
			if (_comparer.Compare(keyword, "UseFindAPI") == 0 || _comparer.Compare(keyword, "Use Find API") == 0)
				return true;
			if (_comparer.Compare(keyword, "User") == 0 || _comparer.Compare(keyword, "User") == 0)
				return true;
			if (_comparer.Compare(keyword, "UseSSL") == 0 || _comparer.Compare(keyword, "Use SSL") == 0)
				return true;
			if (_comparer.Compare(keyword, "Verbosity") == 0 || _comparer.Compare(keyword, "Verbosity") == 0)
				return true;
			if (_comparer.Compare(keyword, "Views") == 0 || _comparer.Compare(keyword, "Views") == 0)
				return true;
			// Anything not recognized falls back to the base dictionary. Pass-through keys are not
			// checked against the list here.
			return base.ContainsKey(keyword);
		}

		/// <summary>
		/// Builds the exception and returns it without throwing, so callers must write "throw
		/// InvalidKeyword(key)".
		/// </summary>
		Exception InvalidKeyword(string keyword) {
			return new ArgumentException(MongoDbProvider.MessageFormatter.Format("Keyword not supported: '{0}'", new object[] { keyword }));
		}

		/// <summary>
		/// Writes under the spaced display name using the current culture. The ConnectionString
		/// getter later re-reads values through the typed properties with the invariant culture, so
		/// this stored text is not what gets emitted.
		/// </summary>
		void SetValue(string key, object value) {
			// A null value is stored as null, not as an empty string.
			base[key] = value == null ? null : Convert.ToString(value);
		}

		public override bool TryGetValue(string key, out object value) {
			// All whitespace is removed and the key lowercased. For example, "Max  Log File Count"
			// becomes "maxlogfilecount".
			key = regex.Replace(key, String.Empty).ToLowerInvariant();
			// The out value must be assigned before any return, as the language requires.
			value = null;
			
			if (_comparer.Compare(key, "authdatabase") == 0) {
				value = this.AuthDatabase;
				return true;
			}
			
			if (_comparer.Compare(key, "authmechanism") == 0) {
				value = this.AuthMechanism;
				return true;
			}
			
			if (_comparer.Compare(key, "autocache") == 0) {
				value = this.AutoCache;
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
			
			if (_comparer.Compare(key, "connectionlifetime") == 0) {
				value = this.ConnectionLifeTime;
				return true;
			}
			
			if (_comparer.Compare(key, "database") == 0) {
				value = this.Database;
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
			
			if (_comparer.Compare(key, "maxrows") == 0) {
				value = this.MaxRows;
				return true;
			}
			
			if (_comparer.Compare(key, "nocursortimeout") == 0) {
				value = this.NoCursorTimeout;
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
				value = this.Pagesize;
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
			
			if (_comparer.Compare(key, "readpreference") == 0) {
				value = this.ReadPreference;
				return true;
			}
			
			if (_comparer.Compare(key, "replicaset") == 0) {
				value = this.ReplicaSet;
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
			
			if (_comparer.Compare(key, "server") == 0) {
				value = this.Server;
				return true;
			}
			
			if (_comparer.Compare(key, "slaveok") == 0) {
				value = this.SlaveOK;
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
			
			if (_comparer.Compare(key, "timeout") == 0) {
				value = this.Timeout;
				return true;
			}
			
			if (_comparer.Compare(key, "typedetectionscheme") == 0) {
				value = this.TypeDetectionScheme;
				return true;
			}
			
			if (_comparer.Compare(key, "useconnectionpooling") == 0) {
				value = this.UseConnectionPooling;
				return true;
			}
			
			if (_comparer.Compare(key, "usefindapi") == 0) {
				value = this.UseFindAPI;
				return true;
			}
			
			if (_comparer.Compare(key, "user") == 0) {
				value = this.User;
				return true;
			}
			
			if (_comparer.Compare(key, "usessl") == 0) {
				value = this.UseSSL;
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

			// A listed pass-through key always counts as present. If it was never set, the value
			// returned is null.
			if (ProviderUndocumentedPropertyList.Contains(key)){
				if (UndocumentedProperties.ContainsKey(key)) {
					value =UndocumentedProperties[key];
				} else {
					value = null;
				}
				return true;
			}
			
			// At this point value is always null, so a "_persist_" key is stored with an empty
			// string the first time it is looked up.
			if (key.StartsWith("_persist_")) {
				if (!UndocumentedProperties.ContainsKey(key)) {
					UndocumentedProperties.Add(key, Convert.ToString(value));
				}
				return true;
			}
			// Unknown keys return false, which makes the indexer throw.
			return false;
		}

		/// <summary>
		/// Created on first access, so it is never null for callers. The keys are the normalized
		/// lowercase names with no spaces.
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties {
			get {
				if(_undocumentedProperties == null) {
					_undocumentedProperties = new Dictionary<string, string>();
				}
				return _undocumentedProperties;
			}
		}

		List<string> ProviderUndocumentedPropertyList {
			get {
				if (_providerUndocumentedPropertyList == null) {
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
				}
				return _providerUndocumentedPropertyList;
			}
		}

		/// <summary>
		/// Each call returns a fresh mutable list, so a change made through one instance does not
		/// reach another. The array length must equal the number of entries, or the code does not
		/// compile.
		/// </summary>
		static List<string> GetDefaultUndocumentedPropertyList() {
			return new List<string>(new string[106] {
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
				"datamodel",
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
				"legacyguidrepresentation",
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
				"preferreddateformats",
				"preloaddatalocation",
				"prompt",
				"providerpermissions",
				"pwd",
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
				"supportscatalogsintabledefinitions",
				"supportsschemasintabledefinitions",
				"throwskeynotfound",
				"timestringformat",
				"transactionasbatch",
				"uid",
				"uppercaseidentifiers",
				"url",
				"usecacheinaccesslinkedmode",
				"userdefinedviews",
				"username",
				"userviewsschemaname",
				"validatestoredprocedureparameters"
			});
		}

		/// <summary>
		/// Uses the same normalization as TryGetValue, so setting a value through the indexer
		/// accepts either spelling of a name.
		/// </summary>
		bool TrySetValue(string key, object value) {
			key = regex.Replace(key, String.Empty).ToLowerInvariant();
			
			if (_comparer.Compare(key, "authdatabase") == 0) {
				// Convert.ToString(null) yields an empty string, so a null string option is stored
				// as empty.
				this.AuthDatabase = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "authmechanism") == 0) {
				this.AuthMechanism = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "autocache") == 0) {
				// Convert.ToBoolean(null) yields false, and text other than "true" or "false" (in
				// any case) throws.
				this.AutoCache = Convert.ToBoolean(value);
				return true;
			}
			
			if (_comparer.Compare(key, "cacheconnection") == 0) {
				this.CacheConnection = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "cachelocation") == 0) {
				this.CacheLocation = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "cachemetadata") == 0) {
				this.CacheMetadata = Convert.ToBoolean(value);
				return true;
			}
			
			if (_comparer.Compare(key, "cacheprovider") == 0) {
				this.CacheProvider = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "cachetolerance") == 0) {
				// Convert.ToInt32(null) yields 0, and a value outside the int range throws an
				// OverflowException.
				this.CacheTolerance = Convert.ToInt32(value);
				return true;
			}
			
			if (_comparer.Compare(key, "connectionlifetime") == 0) {
				this.ConnectionLifeTime = Convert.ToInt32(value);
				return true;
			}
			
			if (_comparer.Compare(key, "database") == 0) {
				this.Database = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "firewallpassword") == 0) {
				this.FirewallPassword = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "firewallport") == 0) {
				this.FirewallPort = Convert.ToInt32(value);
				return true;
			}
			
			if (_comparer.Compare(key, "firewallserver") == 0) {
				this.FirewallServer = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "firewalltype") == 0) {
				this.FirewallType = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "firewalluser") == 0) {
				this.FirewallUser = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "flattenarrays") == 0) {
				this.FlattenArrays = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "flattenobjects") == 0) {
				this.FlattenObjects = Convert.ToBoolean(value);
				return true;
			}
			
			if (_comparer.Compare(key, "generateschemafiles") == 0) {
				this.GenerateSchemaFiles = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "kerberoskdc") == 0) {
				this.KerberosKDC = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "kerberoskeytabfile") == 0) {
				this.KerberosKeytabFile = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "kerberosrealm") == 0) {
				this.KerberosRealm = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "kerberosservicekdc") == 0) {
				this.KerberosServiceKDC = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "kerberosservicerealm") == 0) {
				this.KerberosServiceRealm = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "kerberosspn") == 0) {
				this.KerberosSPN = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "kerberosticketcache") == 0) {
				this.KerberosTicketCache = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "location") == 0) {
				this.Location = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "logfile") == 0) {
				this.Logfile = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "logmodules") == 0) {
				this.LogModules = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "maxlogfilecount") == 0) {
				this.MaxLogFileCount = Convert.ToInt32(value);
				return true;
			}
			
			if (_comparer.Compare(key, "maxlogfilesize") == 0) {
				this.MaxLogFileSize = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "maxrows") == 0) {
				this.MaxRows = Convert.ToInt32(value);
				return true;
			}
			
			if (_comparer.Compare(key, "nocursortimeout") == 0) {
				this.NoCursorTimeout = Convert.ToBoolean(value);
				return true;
			}
			
			if (_comparer.Compare(key, "offline") == 0) {
				this.Offline = Convert.ToBoolean(value);
				return true;
			}
			
			if (_comparer.Compare(key, "other") == 0) {
				this.Other = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "pagesize") == 0) {
				this.Pagesize = Convert.ToInt32(value);
				return true;
			}
			
			if (_comparer.Compare(key, "password") == 0) {
				this.Password = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "poolidletimeout") == 0) {
				this.PoolIdleTimeout = Convert.ToInt32(value);
				return true;
			}
			
			if (_comparer.Compare(key, "poolmaxsize") == 0) {
				this.PoolMaxSize = Convert.ToInt32(value);
				return true;
			}
			
			if (_comparer.Compare(key, "poolminsize") == 0) {
				this.PoolMinSize = Convert.ToInt32(value);
				return true;
			}
			
			if (_comparer.Compare(key, "poolwaittime") == 0) {
				this.PoolWaitTime = Convert.ToInt32(value);
				return true;
			}
			
			if (_comparer.Compare(key, "port") == 0) {
				this.Port = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "pseudocolumns") == 0) {
				this.PseudoColumns = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "querypassthrough") == 0) {
				this.QueryPassthrough = Convert.ToBoolean(value);
				return true;
			}
			
			if (_comparer.Compare(key, "readonly") == 0) {
				this.Readonly = Convert.ToBoolean(value);
				return true;
			}
			
			if (_comparer.Compare(key, "readpreference") == 0) {
				this.ReadPreference = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "replicaset") == 0) {
				this.ReplicaSet = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "rowscandepth") == 0) {
				this.RowScanDepth = Convert.ToInt32(value);
				return true;
			}
			
			if (_comparer.Compare(key, "rtk") == 0) {
				this.RTK = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "server") == 0) {
				this.Server = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "slaveok") == 0) {
				this.SlaveOK = Convert.ToBoolean(value);
				return true;
			}
			
			if (_comparer.Compare(key, "sslclientcert") == 0) {
				this.SSLClientCert = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "sslclientcertpassword") == 0) {
				this.SSLClientCertPassword = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "sslclientcertsubject") == 0) {
				this.SSLClientCertSubject = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "sslclientcerttype") == 0) {
				this.SSLClientCertType = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "sslservercert") == 0) {
				this.SSLServerCert = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "supportenhancedsql") == 0) {
				this.SupportEnhancedSQL = Convert.ToBoolean(value);
				return true;
			}
			
			if (_comparer.Compare(key, "tables") == 0) {
				this.Tables = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "timeout") == 0) {
				this.Timeout = Convert.ToInt32(value);
				return true;
			}
			
			if (_comparer.Compare(key, "typedetectionscheme") == 0) {
				this.TypeDetectionScheme = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "useconnectionpooling") == 0) {
				this.UseConnectionPooling = Convert.ToBoolean(value);
				return true;
			}
			
			if (_comparer.Compare(key, "usefindapi") == 0) {
				this.UseFindAPI = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "user") == 0) {
				this.User = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "usessl") == 0) {
				this.UseSSL = Convert.ToBoolean(value);
				return true;
			}
			
			if (_comparer.Compare(key, "verbosity") == 0) {
				this.Verbosity = Convert.ToString(value);
				return true;
			}
			
			if (_comparer.Compare(key, "views") == 0) {
				this.Views = Convert.ToString(value);
				return true;
			}

			// Only keys on the fixed list are accepted as pass-through options. Writing again to a
			// key that is already present overwrites its value.
			if (ProviderUndocumentedPropertyList.Contains(key)) {
				if (UndocumentedProperties.ContainsKey(key)) {
					UndocumentedProperties[key] = Convert.ToString(value);
				} else {
					UndocumentedProperties.Add(key, Convert.ToString(value));
				}
				return true;
			}

			// Unlike TryGetValue, this method has no "_persist_" branch, so such keys cannot be
			// set through the indexer.
			return false;
		}
        #endregion

        /// <summary>
        /// Shared by every instance and used only for whitespace removal. A Regex instance is safe
        /// for concurrent matching.
        /// </summary>
        static Regex regex = new Regex("\\s+");
    }    
}
