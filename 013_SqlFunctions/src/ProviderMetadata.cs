/*
 * Serves fixed descriptive data for a database provider through static methods: a comma-joined
 * feature list, SQL operator tokens, the names of secret-bearing connection properties, single
 * values looked up by key, and a table of connection-property descriptors. Nothing is constructed,
 * and no call has to come before another. The feature string is cached on first use under a lock
 * on syncRoot. The operator array is also cached on first use, but without a lock. The password
 * list and the descriptor collection are rebuilt on every call. Some literals appear in more than
 * one member, such as the version text and the schema directory, so they must be edited together.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Threading;
using System.Runtime.Versioning;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace SqlFunctions
{
    /// <summary>
    /// Has only static members, so instances would carry no state; all shared state lives in the
    /// static fields, whose initializers run before any of them is first read.
    /// </summary>
    internal sealed class ProviderMetadata
  {
    /// <summary>
    /// Stays null until the first call to GetOperators fills it.
    /// </summary>
    private static string[] operators;
    /// <summary>
    /// Null means not yet built; GetFeatures fills it while holding syncRoot.
    /// </summary>
    private static string features;
    /// <summary>
    /// Returns the cached feature string and builds it on the first call. The list ends with a
    /// trailing comma, so splitting on ',' gives an empty last element: 'a,b,' splits into 'a', 'b'
    /// and ''. Callers that split should expect that empty entry.
    /// </summary>
    public static string GetFeatures()
        {
            // The ref overload of Monitor.Enter sets lockTaken even if acquisition is interrupted,
            // so the finally block releases the monitor only when it was really acquired.
            bool lockTaken = false;
            try
            {
                // syncRoot is declared further down, but its static initializer has already run by
                // the time this line reads it, so it is never null here.
                Monitor.Enter(ProviderMetadata.syncRoot, ref lockTaken);
                // The null check and the assignment both happen inside the lock, so concurrent
                // first callers share one build and one string instance.
                if(ProviderMetadata.features == null)
                    ProviderMetadata.features = "transactions,assignedid,joins,aggs,count,distinct,countdistinct,orderby,offset,limit,like,groupby,having,groupbycollate,groupbynorelation,subqueries,union,unionall,select,insert,update,delete,merge,bulkinsert,create,drop,alter,multiplecats,multipleschemas,nestedtables,";
                return ProviderMetadata.features;
            }
            finally
            {
                // Without this guard, Exit would throw when Enter failed before taking the lock.
                if(lockTaken)
                    Monitor.Exit(ProviderMetadata.syncRoot);
            }
        }

        /// <summary>
        /// Equals the third component of ProviderVersion and of the literal returned for 'Version';
        /// keep all three in step.
        /// </summary>
        public static string BuildNumber = "7207";

    /// <summary>
    /// Returns 19 operator tokens: comparisons, AND/OR, pattern, set, null tests and subquery
    /// keywords. Multi-word tokens such as 'NOT LIKE' and 'IS NOT NULL' are single entries. After
    /// the first call, every caller gets the same array instance, so callers share it and should
    /// not write into it.
    /// </summary>
    public static string[] GetOperators()
    {
      // No lock is taken around this check, unlike the one in GetFeatures.
      if(ProviderMetadata.operators == null)
        ProviderMetadata.operators = new List<string>()
        {
          "=",
          ">",
          "<",
          ">=",
          "<=",
          "<>",
          "!=",
          "AND",
          "OR",
          "LIKE",
          "NOT LIKE",
          "IN",
          "NOT IN",
          "IS NULL",
          "IS NOT NULL",
          "ANY",
          "ALL",
          "EXISTS",
          "NOT EXISTS"
        }.ToArray();
      return ProviderMetadata.operators;
    }

    /// <summary>
    /// Builds a new array on every call, naming the four properties whose values are secrets. Each
    /// name matches the space-free last field of an entry in BuildConnectionProperties, for example
    /// 'PrivateKeyPassword' and not 'Private Key Password'. Because the array is fresh each time, a
    /// caller can modify it without affecting other callers.
    /// </summary>
    public static string[] GetPasswordProperties()
    {
      return new List<string>()
      {
        "FirewallPassword",
        "Password",
        "PrivateKeyPassword",
        "ProxyPassword"
      }.ToArray();
    }

    /// <summary>
    /// Maps a key to a string through a chain of checks, each comparing P_0 with a fixed key
    /// through Utilities.EqualsIgnoreCase. The first match returns, and later checks are skipped. A
    /// key that matches nothing, such as 'Vendor', falls through to null. 'SNO' also ends in null
    /// when its lookup throws. Some answers are literals; others come from fields or calls, so they
    /// can differ from one machine or run to another.
    /// </summary>
    public static string GetPropertyValue(string P_0)
    {
      // Reads the ProductName field, so a change to that field shows up here.
      if(Utilities.EqualsIgnoreCase("Product", P_0))
        return ProviderMetadata.ProductName;
      // Repeats the value of ProviderVersion as a literal instead of reading the field; changing
      // one without the other makes them disagree.
      if(Utilities.EqualsIgnoreCase("Version", P_0))
        return "19.0.7207.0";
      if(Utilities.EqualsIgnoreCase("Datasource", P_0))
        return ProviderMetadata.DataSourceName;
      // Returns whatever LicenseValidator.GetHostId returns. Any exception from it reaches the
      // caller, because only the SNO branch is guarded.
      if(Utilities.EqualsIgnoreCase("NodeId", P_0))
        return LicenseValidator.GetHostId();
      if(Utilities.EqualsIgnoreCase("HelpURL", P_0))
        return "https://help.provider.example/OWE/ado/default.htm";
      // The result of LegacyLicenseSource.e is returned unchanged, and any exception from it
      // propagates.
      if(Utilities.EqualsIgnoreCase("License", P_0))
        return LegacyLicenseSource.e();
      // Path of the running assembly's file. Reflection gives an empty string here when the
      // assembly was loaded from bytes and not from a file.
      if(Utilities.EqualsIgnoreCase("Location", P_0))
        return Assembly.GetExecutingAssembly().Location;
      // Environment.Version is the version of the common language runtime, not of this provider or
      // of the operating system.
      if(Utilities.EqualsIgnoreCase("Environment", P_0))
        return Environment.Version.ToString();
      if(Utilities.EqualsIgnoreCase("DataSyncVersion", P_0))
        return "Professional";
      if(Utilities.EqualsIgnoreCase("DataSyncCategory", P_0))
        return "Source,Cloud Destination";
      if(Utilities.EqualsIgnoreCase("AppCfg", P_0))
        return "LOCALSTATUS";
      // Same path as the default of the Location descriptor in BuildConnectionProperties.
      if(Utilities.EqualsIgnoreCase("DefaultLocation", P_0))
        return ProviderMetadata.GetDefaultLocation();
      if(Utilities.EqualsIgnoreCase("RealDB", P_0))
        return "true";
      // The only guarded branch. An exception from LegacyLicenseSource.x is swallowed, and control
      // drops to the final return null.
      if(Utilities.EqualsIgnoreCase("SNO", P_0))
      {
        try
        {
          return LegacyLicenseSource.x();
        }
        catch(Exception)
        {
        }
      }
      // Reached for unknown keys and for a failed SNO lookup, so callers must treat null as 'no
      // value'.
      return null;
    }

    /// <summary>
    /// Returns the schema directory with %APPDATA% left unexpanded. A caller that needs a real path
    /// has to expand it, for example with Environment.ExpandEnvironmentVariables.
    /// </summary>
    private static string GetDefaultLocation()
    {
      string str = "%APPDATA%\\CData\\Snowflake Data Provider\\Schema";
      return str;
    }

    /// <summary>
    /// Private lock object used only by GetFeatures, so outside code cannot lock on it.
    /// </summary>
    private static object syncRoot = new object();
    /// <summary>
    /// Returned for the 'Datasource' key.
    /// </summary>
    public static string DataSourceName = "Snowflake";
    /// <summary>
    /// These public static fields can be reassigned. Of them, this class reads only DataSourceName
    /// and ProductName, so changing the others has no effect on its methods.
    /// </summary>
    public static string ProductCode = "OWREA";
    public static string ProviderInvariantName = "System.Data.CData.Snowflake";
    public static string TargetFrameworkName = "ADO.NET Provider .NET 4.0";
    /// <summary>
    /// Must stay equal to the literal returned for 'Version' in GetPropertyValue.
    /// </summary>
    public static string ProviderVersion = "19.0.7207.0";
    public static string ProductName = "CData ADO.NET Provider for Snowflake 2019";

    /// <summary>
    /// Builds a new descriptor collection from one flat string array that holds ten consecutive
    /// fields per property. The fields are: display name; description; value type (string, int or
    /// bool); comma-separated allowed values, or empty; default value; category, or empty; a flag
    /// that is 'true' only for Password, Url, User and Warehouse; an empty string; 'false'; and the
    /// space-free property name. With 59 entries the array holds 590 strings, and adding or
    /// removing a single line shifts every later field into the wrong slot.
    /// </summary>
    public static PropertyDescriptorCollection2 BuildConnectionProperties()
    {
      // Entries are appended in alphabetical order of display name, from Account through
      // Warehouse.
      List<string> list = new List<string>();
      list.Add("Account");
      list.Add("The Account provided for authentication with Snowflake database. This is usually derived from the URL automatically.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Authentication");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("Account");
      // Typed int with default '300'. Numeric defaults are still stored as strings, like every
      // other field.
      list.Add("Async Query Timeout");
      list.Add("The timeout for asynchronous requests issued by the provider to download large result sets.");
      list.Add("int");
      list.Add("");
      list.Add("300");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("AsyncQueryTimeout");
      // Example of a constrained entry: allowed values 'PASSWORD,OKTA,PRIVATEKEY', default
      // 'PASSWORD', category 'Authentication', stored name 'AuthScheme'.
      list.Add("Auth Scheme");
      list.Add("The authentication scheme used. Accepted entries are PASSWORD, OKTA, or PRIVATEKEY.");
      list.Add("string");
      list.Add("PASSWORD,OKTA,PRIVATEKEY");
      list.Add("PASSWORD");
      list.Add("Authentication");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("AuthScheme");
      list.Add("Auto Cache");
      list.Add("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .");
      list.Add("bool");
      list.Add("");
      list.Add("false");
      list.Add("Caching");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("AutoCache");
      list.Add("Cache Connection");
      list.Add("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Caching");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("CacheConnection");
      // Defaults to the parent of the Location default; both keep %APPDATA% unexpanded.
      list.Add("Cache Location");
      list.Add("Specifies the path to the cache when caching to a file.");
      list.Add("string");
      list.Add("");
      list.Add("%APPDATA%\\CData\\Snowflake Data Provider");
      list.Add("Caching");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("CacheLocation");
      list.Add("Cache Metadata");
      list.Add("This property determines whether or not to cache the table metadata to a file store.");
      list.Add("bool");
      list.Add("");
      list.Add("false");
      list.Add("Caching");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("CacheMetadata");
      list.Add("Cache Provider");
      list.Add("The name of the provider to be used to cache data.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Caching");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("CacheProvider");
      list.Add("Cache Tolerance");
      list.Add("The tolerance for stale data in the cache specified in seconds when using AutoCache .");
      list.Add("string");
      list.Add("");
      list.Add("600");
      list.Add("Caching");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("CacheTolerance");
      // The default '0' is stored with type string, not int.
      list.Add("Connection Life Time");
      list.Add("The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.");
      list.Add("string");
      list.Add("");
      list.Add("0");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("ConnectionLifeTime");
      list.Add("Database");
      list.Add("The name of the Snowflake database.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Authentication");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("Database");
      // First of the five Firewall-category entries; its stored name is one of those in
      // GetPasswordProperties.
      list.Add("Firewall Password");
      list.Add("A password used to authenticate to a proxy-based firewall.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Firewall");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("FirewallPassword");
      list.Add("Firewall Port");
      list.Add("The TCP port for a proxy-based firewall.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Firewall");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("FirewallPort");
      list.Add("Firewall Server");
      list.Add("The name or IP address of a proxy-based firewall.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Firewall");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("FirewallServer");
      list.Add("Firewall Type");
      list.Add("The protocol used by a proxy-based firewall.");
      list.Add("string");
      list.Add("NONE,TUNNEL,SOCKS4,SOCKS5");
      list.Add("NONE");
      list.Add("Firewall");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("FirewallType");
      list.Add("Firewall User");
      list.Add("The user name to use to authenticate with a proxy-based firewall.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Firewall");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("FirewallUser");
      list.Add("Ignore Case");
      list.Add("Whether to ignore case in identifiers. Default: false.");
      list.Add("bool");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("IgnoreCase");
      // This default must match the path returned by GetDefaultLocation.
      list.Add("Location");
      list.Add("A path to the directory that contains the schema files defining tables, views, and stored procedures.");
      list.Add("string");
      list.Add("");
      list.Add("%APPDATA%\\CData\\Snowflake Data Provider\\Schema");
      list.Add("Schema");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("Location");
      list.Add("Logfile");
      list.Add("A path to the log file.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Logging");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("Logfile");
      list.Add("Max Log File Size");
      list.Add("A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.");
      list.Add("string");
      list.Add("");
      list.Add("100MB");
      list.Add("Logging");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("MaxLogFileSize");
      // Default '-1', stored with type string.
      list.Add("Max Rows");
      list.Add("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.");
      list.Add("string");
      list.Add("");
      list.Add("-1");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("MaxRows");
      list.Add("Merge Insert");
      list.Add("A boolean indicating whether INSERT statements should be converted to MERGE statements automatically. Only used when the INSERT contains a table's primary key field.");
      list.Add("bool");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("MergeInsert");
      list.Add("MFA Passcode");
      list.Add("Specifies the passcode to use for multi-factor authentication.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Authentication");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("MFAPasscode");
      list.Add("Offline");
      list.Add("Use offline mode to get the data from the cache instead of the live source.");
      list.Add("bool");
      list.Add("");
      list.Add("false");
      list.Add("Caching");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("Offline");
      // Category and default are both empty here.
      list.Add("Other");
      list.Add("These hidden properties are used only in specific use cases.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("Other");
      list.Add("Parallel Level");
      list.Add("The maximum number of thread which executing the select statement.");
      list.Add("int");
      list.Add("");
      list.Add("0");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("ParallelLevel");
      // One of the four entries whose seventh field is 'true'; its stored name is also listed by
      // GetPasswordProperties.
      list.Add("Password");
      list.Add("The user's password.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Authentication");
      list.Add("true");
      list.Add("");
      list.Add("false");
      list.Add("Password");
      list.Add("Pool Idle Timeout");
      list.Add("The allowed idle time for a connection before it is closed.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("PoolIdleTimeout");
      list.Add("Pool Max Size");
      list.Add("The maximum connections in the pool.");
      list.Add("string");
      list.Add("");
      list.Add("100");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("PoolMaxSize");
      list.Add("Pool Min Size");
      list.Add("The minimum number of connections in the pool.");
      list.Add("string");
      list.Add("");
      list.Add("1");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("PoolMinSize");
      list.Add("Pool Wait Time");
      list.Add("The max seconds to wait for an available connection.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("PoolWaitTime");
      list.Add("Private Key");
      list.Add("The private key provided for key pair authentication with Snowflake.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Authentication");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("PrivateKey");
      // Stored name 'PrivateKeyPassword' is listed by GetPasswordProperties.
      list.Add("Private Key Password");
      list.Add("The password for the private key specified in the PrivateKey property, if required.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Authentication");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("PrivateKeyPassword");
      // Lists sixteen allowed values but leaves the default empty.
      list.Add("Private Key Type");
      list.Add("The type of key store containing the private key to use with key pair authentication.");
      list.Add("string");
      list.Add("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB");
      list.Add("");
      list.Add("Authentication");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("PrivateKeyType");
      list.Add("Proxy Auth Scheme");
      list.Add("The authentication type to use to authenticate to the ProxyServer proxy.");
      list.Add("string");
      list.Add("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY");
      list.Add("BASIC");
      list.Add("Proxy");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("ProxyAuthScheme");
      // Bool defaults are spelled three ways in this table: 'True' here, 'False' for Use
      // Connection Pooling, and 'false' elsewhere.
      list.Add("Proxy Auto Detect");
      list.Add("This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.");
      list.Add("bool");
      list.Add("");
      list.Add("True");
      list.Add("Proxy");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("ProxyAutoDetect");
      list.Add("Proxy Exceptions");
      list.Add("A semicolon separated list of hosts or IPs that are exempt from connecting through the ProxyServer .");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Proxy");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("ProxyExceptions");
      // Stored name 'ProxyPassword' is listed by GetPasswordProperties.
      list.Add("Proxy Password");
      list.Add("A password to be used to authenticate to the ProxyServer proxy.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Proxy");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("ProxyPassword");
      list.Add("Proxy Port");
      list.Add("The TCP port the ProxyServer proxy is running on.");
      list.Add("string");
      list.Add("");
      list.Add("80");
      list.Add("Proxy");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("ProxyPort");
      list.Add("Proxy Server");
      list.Add("The hostname or IP address of a proxy to route HTTP traffic through.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Proxy");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("ProxyServer");
      list.Add("Proxy SSL Type");
      list.Add("The SSL type to use when connecting to the ProxyServer proxy.");
      list.Add("string");
      list.Add("AUTO,ALWAYS,NEVER,TUNNEL");
      list.Add("AUTO");
      list.Add("Proxy");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("ProxySSLType");
      list.Add("Proxy User");
      list.Add("A user name to be used to authenticate to the ProxyServer proxy.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Proxy");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("ProxyUser");
      list.Add("Pseudo Columns");
      list.Add("This property indicates whether or not to include pseudo columns as columns to the table.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("PseudoColumns");
      list.Add("Query Passthrough");
      list.Add("Whether or not the provider will pass the query to Snowflake as-is.");
      list.Add("bool");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("QueryPassthrough");
      list.Add("Readonly");
      list.Add("You can use this property to enforce read-only access to Snowflake from the provider.");
      list.Add("bool");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("Readonly");
      list.Add("Role Name");
      list.Add("The role of the Snowflake user: PUBLIC, SYSADMIN, or ACCOUNTADMIN.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("RoleName");
      list.Add("RTK");
      list.Add("The runtime key used for licensing.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("RTK");
      list.Add("Schema");
      list.Add("The schema of the Snowflake database.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Authentication");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("Schema");
      list.Add("SSL Server Cert");
      list.Add("The certificate to be accepted from the server when connecting using TLS/SSL.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("SSLServerCert");
      list.Add("SSOIDP");
      list.Add("The URL endpoint for SAML requests.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("SSO");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("SSOIDP");
      list.Add("Support Enhanced SQL");
      list.Add("If the property is set to true, allow the provider to perform queries client-side when Snowflake does not support them.");
      list.Add("bool");
      list.Add("");
      list.Add("false");
      list.Add("Data");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("SupportEnhancedSQL");
      list.Add("Tables");
      list.Add("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Schema");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("Tables");
      list.Add("Timeout");
      list.Add("A timeout for the provider.");
      list.Add("int");
      list.Add("");
      list.Add("120");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("Timeout");
      // Seventh field 'true', as for Password, User and Warehouse.
      list.Add("Url");
      list.Add("The URL of Snowflake database.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Authentication");
      list.Add("true");
      list.Add("");
      list.Add("false");
      list.Add("Url");
      list.Add("Use Connection Pooling");
      list.Add("This property enables connection pooling.");
      list.Add("bool");
      list.Add("");
      list.Add("False");
      list.Add("");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("UseConnectionPooling");
      list.Add("User");
      list.Add("The username provided for authentication with the Snowflake database.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Authentication");
      list.Add("true");
      list.Add("");
      list.Add("false");
      list.Add("User");
      list.Add("Verbosity");
      list.Add("The verbosity level that determines the amount of detail included in the log file.");
      list.Add("string");
      list.Add("");
      list.Add("1");
      list.Add("Logging");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("Verbosity");
      list.Add("Views");
      list.Add("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Schema");
      list.Add("false");
      list.Add("");
      list.Add("false");
      list.Add("Views");
      // Last entry; after it the array holds exactly 590 strings.
      list.Add("Warehouse");
      list.Add("The name of the Snowflake warehouse.");
      list.Add("string");
      list.Add("");
      list.Add("");
      list.Add("Authentication");
      list.Add("true");
      list.Add("");
      list.Add("false");
      list.Add("Warehouse");
      // The flat array is passed unchanged; no grouping into per-property objects happens in this
      // method.
      return new PropertyDescriptorCollection2(list.ToArray());
    }

    /// <summary>
    /// Calls LegacyLicenseSource.K on every call, with nothing cached in this class.
    /// </summary>
    public static ConnectionCheckReporter GetConfiguration()
    {
      return LegacyLicenseSource.K();
    }

    /// <summary>
    /// Public, can be reassigned, and starts as true; no member of this class reads it.
    /// </summary>
    public static bool IsEnabled = true;
  }
}
