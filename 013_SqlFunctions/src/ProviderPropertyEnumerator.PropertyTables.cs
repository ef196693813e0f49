/*
 * Builds five flat tables of connection-property metadata and keeps one of them, chosen by a
 * product key, in fields. Each table is a string array read in rows of 12 strings: name, spaced
 * display name, default, comma list of allowed values, description, a true/false column, category,
 * type name, three more true/false columns, then a flag string. Four of the tables are their own
 * rows followed by the shared block from commonHidden, whose rows have empty descriptions. The
 * constructor also stores the raw product name, places position one row before the start and
 * copies the finished flag. This constructor reads no rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Configuration;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace SqlFunctions
{
    internal partial class ProviderPropertyEnumerator : IEnumerator
    {
        #region Enumerator
        /// <summary>
        /// Every call rebuilds all five tables and stores them in their fields, whichever one the
        /// product key picks, so construction costs the same for every key. productName only picks
        /// the table, and isFinished is copied as given. A null productName skips the selection, so
        /// fields is not assigned here. A name that lowercases to none of the five keys is treated
        /// the same way, including the empty string. All five field assignments must run before the
        /// selection block, because the jagged array there captures whatever those fields hold at
        /// that moment.
        /// </summary>
        public ProviderPropertyEnumerator(string productName, bool isFinished)
        {
            // Rows shared by MiddleTokens, TrailingTokens, SpecialTokens and ReservedTokens, which
            // each append them after their own rows through Concat; LeadingTokens does not get
            // them. Every row here has an empty description and "false" in the fifth and in the
            // ninth to eleventh columns. Some carry the category Caching, OAuth or Logging, and
            // the rest have an empty category. Rows run in name order ignoring case. URL and
            // Username here differ only in case, or in length, from the Url and User rows of the
            // tables. Keep every row at exactly 12 strings, or every later row in all four
            // concatenated tables shifts out of step.
            string[] commonHidden = new string[]
            {
                "AllowLoadLocalInfile", "Allow Load Local Infile", "", "", "", "false", "", "string", "false", "false", "false", "",
                "AllowLocalInfile", "Allow Local Infile", "", "", "", "false", "", "string", "false", "false", "false", "",
                "AllowReadOnlyColumnsInUpdate", "Allow Read Only Columns In Update", "false", "", "", "false", "", "bool", "false", "false", "false", "",
                "BooleanAsBit", "Boolean As Bit", "True", "", "", "false", "", "bool", "false", "false", "false", "",
                "BooleanColumnSize", "Boolean Column Size", "", "", "", "false", "", "string", "false", "false", "false", "",
                "CacheCommandTimeout", "Cache Command Timeout", "300", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "CacheOptions", "Cache Options", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "CacheSchema", "Cache Schema", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "CacheStatusConnection", "Cache Status Connection", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "CacheStatusProvider", "Cache Status Provider", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "CacheTransactionSize", "Cache Transaction Size", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "CallbackURL", "Callback URL", "", "", "", "false", "OAuth", "string", "false", "false", "false", "",
                "Charset", "Charset", "", "", "", "false", "", "string", "false", "false", "false", "",
                "CheckPromptMode", "Check Prompt Mode", "True", "", "", "false", "", "bool", "false", "false", "false", "",
                "Class", "Class", "", "", "", "false", "", "string", "false", "false", "false", "",
                "ClientCulture", "Client Culture", "", "", "", "false", "", "string", "false", "false", "false", "",
                "ConnectTimeout", "Connect Timeout", "", "", "", "false", "", "string", "false", "false", "false", "",
                "ContentBidiFormatStr", "Content Bidi Format Str", "", "", "", "false", "", "string", "false", "false", "false", "",
                "ConvertDatetimeToGMT", "Convert Datetime To GMT", "", "", "", "false", "", "bool", "false", "false", "false", "",
                "Culture", "Culture", "", "", "", "false", "", "string", "false", "false", "false", "",
                "DateStringFormat", "Date String Format", "", "", "", "false", "", "string", "false", "false", "false", "",
                "DateTimeStringFormat", "Date Time String Format", "", "", "", "false", "", "string", "false", "false", "false", "",
                "DefaultColumnSize", "Default Column Size", "", "", "", "false", "", "string", "false", "false", "false", "",
                "DefaultDecimalPrecision", "Default Decimal Precision", "", "", "", "false", "", "string", "false", "false", "false", "",
                "DefaultDecimalScale", "Default Decimal Scale", "", "", "", "false", "", "string", "false", "false", "false", "",
                "DefaultTimestampScale", "Default Timestamp Scale", "", "", "", "false", "", "string", "false", "false", "false", "",
                "DisableTelemetry", "Disable Telemetry", "", "", "", "false", "", "string", "false", "false", "false", "",
                "Driver", "Driver", "", "", "", "false", "", "string", "false", "false", "false", "",
                "EmptyDateValue", "Empty Date Value", "", "", "", "false", "", "string", "false", "false", "false", "",
                "EnableLooseCriteriaEvaluation", "Enable Loose Criteria Evaluation", "false", "", "", "false", "", "bool", "false", "false", "false", "",
                "EnableMultipeSyncs", "Enable Multipe Syncs", "false", "", "", "false", "", "bool", "false", "false", "false", "",
                "EnablePowerBICriteriaModifier", "Enable Power BI Criteria Modifier", "false", "", "", "false", "", "bool", "false", "false", "false", "",
                "EncAlgo", "Enc Algo", "", "", "", "false", "", "string", "false", "false", "false", "",
                "EncIV", "Enc IV", "", "", "", "false", "", "string", "false", "false", "false", "",
                "EncKey", "Enc Key", "", "", "", "false", "", "string", "false", "false", "false", "",
                "EncKeyLen", "Enc Key Len", "", "", "", "false", "", "string", "false", "false", "false", "",
                "ExcludeEmbeddedSchemas", "Exclude Embedded Schemas", "False", "", "", "false", "", "string", "false", "false", "false", "",
                "ExecuteStoredProcForSchema", "Execute Stored Proc For Schema", "True", "", "", "false", "", "string", "false", "false", "false", "",
                "HideConnectionStringInLog", "Hide Connection String In Log", "false", "", "", "false", "", "bool", "false", "false", "false", "",
                "IgnoreTypeErrors", "Ignore Type Errors", "", "", "", "false", "", "string", "false", "false", "false", "",
                "IgnoreTypes", "Ignore Types", "", "", "", "false", "", "string", "false", "false", "false", "",
                "IncludeSynonyms", "Include Synonyms", "", "", "", "false", "", "string", "false", "false", "false", "",
                "Jar", "Jar", "", "", "", "false", "", "string", "false", "false", "false", "",
                "JdbcDriverClassName", "Jdbc Driver Class Name", "", "", "", "false", "", "string", "false", "false", "false", "",
                "JdbcURL", "Jdbc URL", "", "", "", "false", "", "string", "false", "false", "false", "",
                "LogPrefix", "Log Prefix", "", "", "", "false", "Logging", "string", "false", "false", "false", "",
                "MaxKeyColumnSize", "Max Key Column Size", "", "", "", "false", "", "string", "false", "false", "false", "",
                "MaxPrecision", "Max Precision", "", "", "", "false", "", "string", "false", "false", "false", "",
                "MaxThreads", "Max Threads", "5", "", "", "false", "", "string", "false", "false", "false", "",
                "MetadataBidiFormatStr", "Metadata Bidi Format Str", "", "", "", "false", "", "string", "false", "false", "false", "",
                "MinimumDateTime", "Minimum Date Time", "", "", "", "false", "", "bool", "false", "false", "false", "",
                "OAuthTokenLeaseTime", "OAuth Token Lease Time", "0", "", "", "false", "", "int", "false", "false", "false", "MULTILINE",
                "OdaDriverClass", "Oda Driver Class", "", "", "", "false", "", "string", "false", "false", "false", "",
                "OdaJndiName", "Oda Jndi Name", "", "", "", "false", "", "string", "false", "false", "false", "",
                "OdaPassword", "Oda Password", "", "", "", "false", "", "string", "false", "false", "false", "",
                "OdaPropertyConfigId", "Oda Property Config Id", "", "", "", "false", "", "string", "false", "false", "false", "",
                "OdaURL", "Oda URL", "", "", "", "false", "", "string", "false", "false", "false", "",
                "OdaUser", "Oda User", "", "", "", "false", "", "string", "false", "false", "false", "",
                "OEMKey", "OEM Key", "", "", "", "false", "", "string", "false", "false", "false", "VARIANT",
                "PageBufferSize", "Page Buffer Size", "50", "", "", "false", "", "int", "false", "false", "false", "",
                "PageSize", "Page Size", "5000", "", "", "false", "", "int", "false", "false", "false", "",
                "PreferredDateFormats", "Preferred Date Formats", "", "", "", "false", "", "string", "false", "false", "false", "",
                "PreloadDataLocation", "Preload Data Location", "", "", "", "false", "", "string", "false", "false", "false", "",
                "Prompt", "Prompt", "", "", "", "false", "", "string", "false", "false", "false", "",
                "QueryCache", "Query Cache", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "RemarksReporting", "Remarks Reporting", "", "", "", "false", "", "string", "false", "false", "false", "",
                "ReplaceInvalidDatesWithNull", "Replace Invalid Dates With Null", "false", "", "", "false", "", "bool", "false", "false", "false", "",
                "ReplaceInvalidTypesWithNull", "Replace Invalid Types With Null", "false", "", "", "false", "", "bool", "false", "false", "false", "",
                "ReplicateIgnoreDeletedErrors", "Replicate Ignore Deleted Errors", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
                "ReplicateInterval", "Replicate Interval", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "ReplicateStartDate", "Replicate Start Date", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "ReturnCatalog", "Return Catalog", "", "", "", "false", "", "bool", "false", "false", "false", "",
                "ReturnSchema", "Return Schema", "", "", "", "false", "", "bool", "false", "false", "false", "",
                "ReturnViewsAsTables", "Return Views As Tables", "", "", "", "false", "", "string", "false", "false", "false", "",
                "SchemaCacheDuration", "Schema Cache Duration", "3600", "", "", "false", "", "string", "false", "false", "false", "",
                "SelectMethod", "Select Method", "", "", "", "false", "", "string", "false", "false", "false", "",
                "SetBigStringTryClob", "Set Big String Try Clob", "", "", "", "false", "", "bool", "false", "false", "false", "",
                "SSLCert", "SSL Cert", "", "", "", "false", "", "string", "false", "false", "false", "VARIANT MULTILINE",
                "SupportAccessLinkedMode", "Support Access Linked Mode", "True", "", "", "false", "", "bool", "false", "false", "false", "",
                "ThrowsKeyNotFound", "Throws Key Not Found", "", "", "", "false", "", "bool", "false", "false", "false", "",
                "TimeStringFormat", "Time String Format", "", "", "", "false", "", "string", "false", "false", "false", "",
                "TransactionAsBatch", "Transaction As Batch", "false", "", "", "false", "", "bool", "false", "false", "false", "",
                "URL", "URL", "", "", "", "false", "", "string", "false", "false", "false", "",
                "UseCacheInAccessLinkedMode", "Use Cache In Access Linked Mode", "", "", "", "false", "", "string", "false", "false", "false", "",
                "Username", "Username", "", "", "", "false", "", "string", "false", "false", "false", "",
                "ValidateStoredProcedureParameters", "Validate Stored Procedure Parameters", "False", "", "", "false", "", "string", "false", "false", "false", ""
            };
            // Every row in this table has a description and "true" in its ninth column, and no
            // shared block is appended. This is the only table with ConnectionLifeTime and
            // UseConnectionPooling rows. It is also the only one that gives CacheLocation and
            // Location non-empty defaults. Those defaults are paths that begin with the literal
            // %APPDATA% token, where each C# "\\" is one backslash; nothing here expands the
            // variable. The sixth column is "true" on Password, Url, User and Warehouse and
            // "false" on Database and Schema. Rows run in name order ignoring case, so MergeInsert
            // comes before MFAPasscode.
            LeadingTokens = new string[]
            {
                "Account", "Account", "", "", "The Account provided for authentication with Snowflake database. This is usually derived from the URL automatically.", "false", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=5",
                "AsyncQueryTimeout", "Async Query Timeout", "300", "", "The timeout for asynchronous requests issued by the provider to download large result sets.", "false", "", "int", "true", "false", "false", "VARIANT",
                "AuthScheme", "Auth Scheme", "PASSWORD", "PASSWORD,OKTA,PRIVATEKEY", "The authentication scheme used. Accepted entries are PASSWORD, OKTA, or PRIVATEKEY.", "false", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=5",
                "AutoCache", "Auto Cache", "false", "", "Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .", "false", "Caching", "bool", "true", "false", "false", "",
                "CacheConnection", "Cache Connection", "", "", "The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.", "false", "Caching", "string", "true", "false", "false", "",
                "CacheLocation", "Cache Location", "%APPDATA%\\EvdeFen\\Snowflake Data Provider", "", "Specifies the path to the cache when caching to a file.", "false", "Caching", "string", "true", "false", "false", "",
                "CacheMetadata", "Cache Metadata", "false", "", "This property determines whether or not to cache the table metadata to a file store.", "false", "Caching", "bool", "true", "false", "false", "",
                "CacheProvider", "Cache Provider", "", "", "The name of the provider to be used to cache data.", "false", "Caching", "string", "true", "false", "false", "",
                "CacheTolerance", "Cache Tolerance", "600", "", "The tolerance for stale data in the cache specified in seconds when using AutoCache .", "false", "Caching", "string", "true", "false", "false", "",
                "ConnectionLifeTime", "Connection Life Time", "0", "", "The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.", "false", "", "string", "true", "false", "false", "",
                "Database", "Database", "", "", "The name of the Snowflake database.", "false", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=3",
                "FirewallPassword", "Firewall Password", "", "", "A password used to authenticate to a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "true", "VARIANT PASSWORD ORDINAL=4",
                "FirewallPort", "Firewall Port", "", "", "The TCP port for a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "VARIANT ORDINAL=5",
                "FirewallServer", "Firewall Server", "", "", "The name or IP address of a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "VARIANT ORDINAL=2",
                "FirewallType", "Firewall Type", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "The protocol used by a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "VARIANT ORDINAL=1",
                "FirewallUser", "Firewall User", "", "", "The user name to use to authenticate with a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=3",
                "IgnoreCase", "Ignore Case", "false", "", "Whether to ignore case in identifiers. Default: false.", "false", "", "bool", "true", "false", "false", "VARIANT ORDINAL=3",
                "Location", "Location", "%APPDATA%\\EvdeFen\\Snowflake Data Provider\\Schema", "", "A path to the directory that contains the schema files defining tables, views, and stored procedures.", "false", "Schema", "string", "true", "false", "false", "DEFAULT FOLDERSELECTOR",
                "Logfile", "Logfile", "", "", "A path to the log file.", "false", "Logging", "string", "true", "false", "false", "VARIANT FILESELECTOR",
                "MaxLogFileSize", "Max Log File Size", "100MB", "", "A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.", "false", "Logging", "string", "true", "false", "false", "",
                "MaxRows", "Max Rows", "-1", "", "Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.", "false", "", "string", "true", "false", "false", "",
                "MergeInsert", "Merge Insert", "false", "", "A boolean indicating whether INSERT statements should be converted to MERGE statements automatically. Only used when the INSERT contains a table's primary key field.", "false", "", "bool", "true", "false", "false", "",
                "MFAPasscode", "MFA Passcode", "", "", "Specifies the passcode to use for multi-factor authentication.", "false", "Authentication", "string", "true", "false", "false", "",
                "Offline", "Offline", "false", "", "Use offline mode to get the data from the cache instead of the live source.", "false", "Caching", "bool", "true", "false", "false", "",
                "Other", "Other", "", "", "These hidden properties are used only in specific use cases.", "false", "", "string", "true", "false", "false", "",
                "ParallelLevel", "Parallel Level", "0", "", "The maximum number of thread which executing the select statement.", "false", "", "int", "true", "false", "false", "",
                "Password", "Password", "", "", "The user's password.", "true", "Authentication", "string", "true", "false", "true", "PASSWORD,VARIANT ORDINAL=6",
                "PoolIdleTimeout", "Pool Idle Timeout", "", "", "The allowed idle time for a connection before it is closed.", "false", "", "string", "true", "false", "false", "",
                "PoolMaxSize", "Pool Max Size", "100", "", "The maximum connections in the pool.", "false", "", "string", "true", "false", "false", "",
                "PoolMinSize", "Pool Min Size", "1", "", "The minimum number of connections in the pool.", "false", "", "string", "true", "false", "false", "",
                "PoolWaitTime", "Pool Wait Time", "", "", "The max seconds to wait for an available connection.", "false", "", "string", "true", "false", "false", "",
                "PrivateKey", "Private Key", "", "", "The private key provided for key pair authentication with Snowflake.", "false", "Authentication", "string", "true", "false", "false", "",
                "PrivateKeyPassword", "Private Key Password", "", "", "The password for the private key specified in the PrivateKey property, if required.", "false", "Authentication", "string", "true", "false", "false", "",
                "PrivateKeyType", "Private Key Type", "", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB", "The type of key store containing the private key to use with key pair authentication.", "false", "Authentication", "string", "true", "false", "false", "",
                "ProxyAuthScheme", "Proxy Auth Scheme", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "The authentication type to use to authenticate to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=3",
                "ProxyAutoDetect", "Proxy Auto Detect", "True", "", "This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.", "false", "Proxy", "bool", "true", "false", "false", "VARIANT ORDINAL=1",
                "ProxyExceptions", "Proxy Exceptions", "", "", "A semicolon separated list of hosts or IPs that are exempt from connecting through the ProxyServer .", "false", "Proxy", "string", "true", "false", "false", "",
                "ProxyPassword", "Proxy Password", "", "", "A password to be used to authenticate to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "true", "VARIANT PASSWORD ORDINAL=5",
                "ProxyPort", "Proxy Port", "80", "", "The TCP port the ProxyServer proxy is running on.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=6",
                "ProxyServer", "Proxy Server", "", "", "The hostname or IP address of a proxy to route HTTP traffic through.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=2",
                "ProxySSLType", "Proxy SSL Type", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "The SSL type to use when connecting to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=7",
                "ProxyUser", "Proxy User", "", "", "A user name to be used to authenticate to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=4",
                "PseudoColumns", "Pseudo Columns", "", "", "This property indicates whether or not to include pseudo columns as columns to the table.", "false", "", "string", "true", "false", "false", "",
                "QueryPassthrough", "Query Passthrough", "false", "", "Whether or not the provider will pass the query to Snowflake as-is.", "false", "", "bool", "true", "false", "false", "",
                "Readonly", "Readonly", "false", "", "You can use this property to enforce read-only access to Snowflake from the provider.", "false", "", "bool", "true", "false", "false", "",
                "RoleName", "Role Name", "", "", "The role of the Snowflake user: PUBLIC, SYSADMIN, or ACCOUNTADMIN.", "false", "", "string", "true", "false", "false", "",
                "RTK", "RTK", "", "", "The runtime key used for licensing.", "false", "", "string", "true", "false", "false", "VARIANT",
                "Schema", "Schema", "", "", "The schema of the Snowflake database.", "false", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=3",
                "SSLServerCert", "SSL Server Cert", "", "", "The certificate to be accepted from the server when connecting using TLS/SSL.", "false", "", "string", "true", "false", "false", "MULTILINE",
                "SSOIDP", "SSOIDP", "", "", "The URL endpoint for SAML requests.", "false", "SSO", "string", "true", "false", "false", "",
                "SupportEnhancedSQL", "Support Enhanced SQL", "false", "", "If the property is set to true, allow the provider to perform queries client-side when Snowflake does not support them.", "false", "Data", "bool", "true", "false", "false", "VARIANT",
                "Tables", "Tables", "", "", "This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.", "false", "Schema", "string", "true", "false", "false", "VARIANT",
                "Timeout", "Timeout", "120", "", "A timeout for the provider.", "false", "", "int", "true", "false", "false", "VARIANT",
                "Url", "Url", "", "", "The URL of Snowflake database.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=2",
                "UseConnectionPooling", "Use Connection Pooling", "False", "", "This property enables connection pooling.", "false", "", "bool", "true", "false", "false", "",
                "User", "User", "", "", "The username provided for authentication with the Snowflake database.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=5",
                "Verbosity", "Verbosity", "1", "", "The verbosity level that determines the amount of detail included in the log file.", "false", "Logging", "string", "true", "false", "false", "VARIANT",
                "Views", "Views", "", "", "Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.", "false", "Schema", "string", "true", "false", "false", "VARIANT",
                "Warehouse", "Warehouse", "", "", "The name of the Snowflake warehouse.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=3"
            };
            // The table has three parts: 20 described rows with "true" in the ninth column, then
            // 37 rows with empty descriptions and "false" there, then the shared block. Each part
            // is in name order. The undescribed rows keep their defaults, allowed lists,
            // categories and flags. For example, FirewallType still defaults to NONE out of
            // NONE,TUNNEL,SOCKS4,SOCKS5, and ProxyPassword keeps "true" in its eleventh column.
            // Compared with LeadingTokens, Schema's sixth column is "true", CacheLocation and
            // Location default to empty, and ConnectionLifeTime and UseConnectionPooling are
            // absent. Concat followed by ToArray gives a new array holding the same strings.
            MiddleTokens = new string[]
            {
                "Account", "Account", "", "", "The Account provided for authentication with Snowflake database. This is usually derived from the URL automatically.", "false", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=5",
                "AsyncQueryTimeout", "Async Query Timeout", "300", "", "The timeout for asynchronous requests issued by the provider to download large result sets.", "false", "", "int", "true", "false", "false", "VARIANT",
                "AuthScheme", "Auth Scheme", "PASSWORD", "PASSWORD,OKTA,PRIVATEKEY", "The authentication scheme used. Accepted entries are PASSWORD, OKTA, or PRIVATEKEY.", "false", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=5",
                "Database", "Database", "", "", "The name of the Snowflake database.", "false", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=3",
                "IgnoreCase", "Ignore Case", "false", "", "Whether to ignore case in identifiers. Default: false.", "false", "", "bool", "true", "false", "false", "VARIANT ORDINAL=3",
                "MaxRows", "Max Rows", "-1", "", "Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.", "false", "", "string", "true", "false", "false", "",
                "MergeInsert", "Merge Insert", "false", "", "A boolean indicating whether INSERT statements should be converted to MERGE statements automatically. Only used when the INSERT contains a table's primary key field.", "false", "", "bool", "true", "false", "false", "",
                "ParallelLevel", "Parallel Level", "0", "", "The maximum number of thread which executing the select statement.", "false", "", "int", "true", "false", "false", "",
                "Password", "Password", "", "", "The user's password.", "true", "Authentication", "string", "true", "false", "true", "PASSWORD,VARIANT ORDINAL=6",
                "PseudoColumns", "Pseudo Columns", "", "", "This property indicates whether or not to include pseudo columns as columns to the table.", "false", "", "string", "true", "false", "false", "",
                "QueryPassthrough", "Query Passthrough", "false", "", "Whether or not the provider will pass the query to Snowflake as-is.", "false", "", "bool", "true", "false", "false", "",
                "RoleName", "Role Name", "", "", "The role of the Snowflake user: PUBLIC, SYSADMIN, or ACCOUNTADMIN.", "false", "", "string", "true", "false", "false", "",
                "Schema", "Schema", "", "", "The schema of the Snowflake database.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=3",
                "SSLServerCert", "SSL Server Cert", "", "", "The certificate to be accepted from the server when connecting using TLS/SSL.", "false", "", "string", "true", "false", "false", "MULTILINE",
                "SSOIDP", "SSOIDP", "", "", "The URL endpoint for SAML requests.", "false", "SSO", "string", "true", "false", "false", "",
                "SupportEnhancedSQL", "Support Enhanced SQL", "false", "", "If the property is set to true, allow the provider to perform queries client-side when Snowflake does not support them.", "false", "Data", "bool", "true", "false", "false", "VARIANT",
                "Timeout", "Timeout", "120", "", "A timeout for the provider.", "false", "", "int", "true", "false", "false", "VARIANT",
                "Url", "Url", "", "", "The URL of Snowflake database.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=2",
                "User", "User", "", "", "The username provided for authentication with the Snowflake database.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=5",
                "Warehouse", "Warehouse", "", "", "The name of the Snowflake warehouse.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=3",
                "AutoCache", "Auto Cache", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
                "CacheConnection", "Cache Connection", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "CacheLocation", "Cache Location", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "CacheMetadata", "Cache Metadata", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
                "CacheProvider", "Cache Provider", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "CacheTolerance", "Cache Tolerance", "600", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "FirewallPassword", "Firewall Password", "", "", "", "false", "Firewall", "string", "false", "false", "true", "VARIANT PASSWORD ORDINAL=4",
                "FirewallPort", "Firewall Port", "", "", "", "false", "Firewall", "string", "false", "false", "false", "VARIANT ORDINAL=5",
                "FirewallServer", "Firewall Server", "", "", "", "false", "Firewall", "string", "false", "false", "false", "VARIANT ORDINAL=2",
                "FirewallType", "Firewall Type", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "", "false", "Firewall", "string", "false", "false", "false", "VARIANT ORDINAL=1",
                "FirewallUser", "Firewall User", "", "", "", "false", "Firewall", "string", "false", "false", "false", "ORDINAL=3",
                "Location", "Location", "", "", "", "false", "Schema", "string", "false", "false", "false", "DEFAULT FOLDERSELECTOR",
                "Logfile", "Logfile", "", "", "", "false", "Logging", "string", "false", "false", "false", "VARIANT FILESELECTOR",
                "MaxLogFileSize", "Max Log File Size", "100MB", "", "", "false", "Logging", "string", "false", "false", "false", "",
                "MFAPasscode", "MFA Passcode", "", "", "", "false", "Authentication", "string", "false", "false", "false", "",
                "Offline", "Offline", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
                "Other", "Other", "", "", "", "false", "", "string", "false", "false", "false", "",
                "PoolIdleTimeout", "Pool Idle Timeout", "", "", "", "false", "", "string", "false", "false", "false", "",
                "PoolMaxSize", "Pool Max Size", "100", "", "", "false", "", "string", "false", "false", "false", "",
                "PoolMinSize", "Pool Min Size", "1", "", "", "false", "", "string", "false", "false", "false", "",
                "PoolWaitTime", "Pool Wait Time", "", "", "", "false", "", "string", "false", "false", "false", "",
                "PrivateKey", "Private Key", "", "", "", "false", "Authentication", "string", "false", "false", "false", "",
                "PrivateKeyPassword", "Private Key Password", "", "", "", "false", "Authentication", "string", "false", "false", "false", "",
                "PrivateKeyType", "Private Key Type", "", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB", "", "false", "Authentication", "string", "false", "false", "false", "",
                "ProxyAuthScheme", "Proxy Auth Scheme", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "", "false", "Proxy", "string", "false", "false", "false", "ORDINAL=3",
                "ProxyAutoDetect", "Proxy Auto Detect", "True", "", "", "false", "Proxy", "bool", "false", "false", "false", "VARIANT ORDINAL=1",
                "ProxyExceptions", "Proxy Exceptions", "", "", "", "false", "Proxy", "string", "false", "false", "false", "",
                "ProxyPassword", "Proxy Password", "", "", "", "false", "Proxy", "string", "false", "false", "true", "VARIANT PASSWORD ORDINAL=5",
                "ProxyPort", "Proxy Port", "80", "", "", "false", "Proxy", "string", "false", "false", "false", "VARIANT ORDINAL=6",
                "ProxyServer", "Proxy Server", "", "", "", "false", "Proxy", "string", "false", "false", "false", "VARIANT ORDINAL=2",
                "ProxySSLType", "Proxy SSL Type", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "", "false", "Proxy", "string", "false", "false", "false", "VARIANT ORDINAL=7",
                "ProxyUser", "Proxy User", "", "", "", "false", "Proxy", "string", "false", "false", "false", "VARIANT ORDINAL=4",
                "Readonly", "Readonly", "false", "", "", "false", "", "bool", "false", "false", "false", "",
                "RTK", "RTK", "", "", "", "false", "", "string", "false", "false", "false", "VARIANT",
                "Tables", "Tables", "", "", "", "false", "Schema", "string", "false", "false", "false", "VARIANT",
                "Verbosity", "Verbosity", "1", "", "", "false", "Logging", "string", "false", "false", "false", "VARIANT",
                "Views", "Views", "", "", "", "false", "Schema", "string", "false", "false", "false", "VARIANT"
            }.Concat(commonHidden).ToArray();
            // All 51 of this table's own rows are described and have "true" in the ninth column,
            // in one name-ordered run before the shared block. Unlike LeadingTokens, it has no
            // CacheConnection, CacheProvider, ConnectionLifeTime, UseConnectionPooling or any of
            // the four Pool rows. CacheLocation and Location default to empty here. As in
            // MiddleTokens, Schema has "true" in the sixth column. Readonly, RTK and Verbosity
            // stay among the described rows, which differs from SpecialTokens. Any lookup that
            // expects a pool or cache-provider row must therefore handle its absence when this
            // table is selected.
            TrailingTokens = new string[]
            {
                "Account", "Account", "", "", "The Account provided for authentication with Snowflake database. This is usually derived from the URL automatically.", "false", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=5",
                "AsyncQueryTimeout", "Async Query Timeout", "300", "", "The timeout for asynchronous requests issued by the provider to download large result sets.", "false", "", "int", "true", "false", "false", "VARIANT",
                "AuthScheme", "Auth Scheme", "PASSWORD", "PASSWORD,OKTA,PRIVATEKEY", "The authentication scheme used. Accepted entries are PASSWORD, OKTA, or PRIVATEKEY.", "false", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=5",
                "AutoCache", "Auto Cache", "false", "", "Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .", "false", "Caching", "bool", "true", "false", "false", "",
                "CacheLocation", "Cache Location", "", "", "Specifies the path to the cache when caching to a file.", "false", "Caching", "string", "true", "false", "false", "",
                "CacheMetadata", "Cache Metadata", "false", "", "This property determines whether or not to cache the table metadata to a file store.", "false", "Caching", "bool", "true", "false", "false", "",
                "CacheTolerance", "Cache Tolerance", "600", "", "The tolerance for stale data in the cache specified in seconds when using AutoCache .", "false", "Caching", "string", "true", "false", "false", "",
                "Database", "Database", "", "", "The name of the Snowflake database.", "false", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=3",
                "FirewallPassword", "Firewall Password", "", "", "A password used to authenticate to a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "true", "VARIANT PASSWORD ORDINAL=4",
                "FirewallPort", "Firewall Port", "", "", "The TCP port for a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "VARIANT ORDINAL=5",
                "FirewallServer", "Firewall Server", "", "", "The name or IP address of a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "VARIANT ORDINAL=2",
                "FirewallType", "Firewall Type", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "The protocol used by a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "VARIANT ORDINAL=1",
                "FirewallUser", "Firewall User", "", "", "The user name to use to authenticate with a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=3",
                "IgnoreCase", "Ignore Case", "false", "", "Whether to ignore case in identifiers. Default: false.", "false", "", "bool", "true", "false", "false", "VARIANT ORDINAL=3",
                "Location", "Location", "", "", "A path to the directory that contains the schema files defining tables, views, and stored procedures.", "false", "Schema", "string", "true", "false", "false", "DEFAULT FOLDERSELECTOR",
                "Logfile", "Logfile", "", "", "A path to the log file.", "false", "Logging", "string", "true", "false", "false", "VARIANT FILESELECTOR",
                "MaxLogFileSize", "Max Log File Size", "100MB", "", "A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.", "false", "Logging", "string", "true", "false", "false", "",
                "MaxRows", "Max Rows", "-1", "", "Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.", "false", "", "string", "true", "false", "false", "",
                "MergeInsert", "Merge Insert", "false", "", "A boolean indicating whether INSERT statements should be converted to MERGE statements automatically. Only used when the INSERT contains a table's primary key field.", "false", "", "bool", "true", "false", "false", "",
                "MFAPasscode", "MFA Passcode", "", "", "Specifies the passcode to use for multi-factor authentication.", "false", "Authentication", "string", "true", "false", "false", "",
                "Offline", "Offline", "false", "", "Use offline mode to get the data from the cache instead of the live source.", "false", "Caching", "bool", "true", "false", "false", "",
                "Other", "Other", "", "", "These hidden properties are used only in specific use cases.", "false", "", "string", "true", "false", "false", "",
                "ParallelLevel", "Parallel Level", "0", "", "The maximum number of thread which executing the select statement.", "false", "", "int", "true", "false", "false", "",
                "Password", "Password", "", "", "The user's password.", "true", "Authentication", "string", "true", "false", "true", "PASSWORD,VARIANT ORDINAL=6",
                "PrivateKey", "Private Key", "", "", "The private key provided for key pair authentication with Snowflake.", "false", "Authentication", "string", "true", "false", "false", "",
                "PrivateKeyPassword", "Private Key Password", "", "", "The password for the private key specified in the PrivateKey property, if required.", "false", "Authentication", "string", "true", "false", "false", "",
                "PrivateKeyType", "Private Key Type", "", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB", "The type of key store containing the private key to use with key pair authentication.", "false", "Authentication", "string", "true", "false", "false", "",
                "ProxyAuthScheme", "Proxy Auth Scheme", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "The authentication type to use to authenticate to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=3",
                "ProxyAutoDetect", "Proxy Auto Detect", "True", "", "This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.", "false", "Proxy", "bool", "true", "false", "false", "VARIANT ORDINAL=1",
                "ProxyExceptions", "Proxy Exceptions", "", "", "A semicolon separated list of hosts or IPs that are exempt from connecting through the ProxyServer .", "false", "Proxy", "string", "true", "false", "false", "",
                "ProxyPassword", "Proxy Password", "", "", "A password to be used to authenticate to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "true", "VARIANT PASSWORD ORDINAL=5",
                "ProxyPort", "Proxy Port", "80", "", "The TCP port the ProxyServer proxy is running on.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=6",
                "ProxyServer", "Proxy Server", "", "", "The hostname or IP address of a proxy to route HTTP traffic through.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=2",
                "ProxySSLType", "Proxy SSL Type", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "The SSL type to use when connecting to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=7",
                "ProxyUser", "Proxy User", "", "", "A user name to be used to authenticate to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=4",
                "PseudoColumns", "Pseudo Columns", "", "", "This property indicates whether or not to include pseudo columns as columns to the table.", "false", "", "string", "true", "false", "false", "",
                "QueryPassthrough", "Query Passthrough", "false", "", "Whether or not the provider will pass the query to Snowflake as-is.", "false", "", "bool", "true", "false", "false", "",
                "Readonly", "Readonly", "false", "", "You can use this property to enforce read-only access to Snowflake from the provider.", "false", "", "bool", "true", "false", "false", "",
                "RoleName", "Role Name", "", "", "The role of the Snowflake user: PUBLIC, SYSADMIN, or ACCOUNTADMIN.", "false", "", "string", "true", "false", "false", "",
                "RTK", "RTK", "", "", "The runtime key used for licensing.", "false", "", "string", "true", "false", "false", "VARIANT",
                "Schema", "Schema", "", "", "The schema of the Snowflake database.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=3",
                "SSLServerCert", "SSL Server Cert", "", "", "The certificate to be accepted from the server when connecting using TLS/SSL.", "false", "", "string", "true", "false", "false", "MULTILINE",
                "SSOIDP", "SSOIDP", "", "", "The URL endpoint for SAML requests.", "false", "SSO", "string", "true", "false", "false", "",
                "SupportEnhancedSQL", "Support Enhanced SQL", "false", "", "If the property is set to true, allow the provider to perform queries client-side when Snowflake does not support them.", "false", "Data", "bool", "true", "false", "false", "VARIANT",
                "Tables", "Tables", "", "", "This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.", "false", "Schema", "string", "true", "false", "false", "VARIANT",
                "Timeout", "Timeout", "120", "", "A timeout for the provider.", "false", "", "int", "true", "false", "false", "VARIANT",
                "Url", "Url", "", "", "The URL of Snowflake database.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=2",
                "User", "User", "", "", "The username provided for authentication with the Snowflake database.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=5",
                "Verbosity", "Verbosity", "1", "", "The verbosity level that determines the amount of detail included in the log file.", "false", "Logging", "string", "true", "false", "false", "VARIANT",
                "Views", "Views", "", "", "Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.", "false", "Schema", "string", "true", "false", "false", "VARIANT",
                "Warehouse", "Warehouse", "", "", "The name of the Snowflake warehouse.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=3"
            }.Concat(commonHidden).ToArray();
            // Follows the two-group layout of MiddleTokens, but more rows are described. The
            // firewall, proxy and private key rows, Location, MFAPasscode, Other, Tables and Views
            // all carry descriptions and "true" in the ninth column. The undescribed group holds
            // the cache rows, Logfile, MaxLogFileSize, Offline, the four Pool rows, Readonly, RTK
            // and Verbosity. Among the five tables, only this one marks Database "true" in the
            // sixth column. Together with Schema, Password, Url, User and Warehouse, that gives
            // six such rows. CacheLocation and Location default to empty, as in every table except
            // LeadingTokens.
            SpecialTokens = new string[]
            {
                "Account", "Account", "", "", "The Account provided for authentication with Snowflake database. This is usually derived from the URL automatically.", "false", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=5",
                "AsyncQueryTimeout", "Async Query Timeout", "300", "", "The timeout for asynchronous requests issued by the provider to download large result sets.", "false", "", "int", "true", "false", "false", "VARIANT",
                "AuthScheme", "Auth Scheme", "PASSWORD", "PASSWORD,OKTA,PRIVATEKEY", "The authentication scheme used. Accepted entries are PASSWORD, OKTA, or PRIVATEKEY.", "false", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=5",
                "Database", "Database", "", "", "The name of the Snowflake database.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=3",
                "FirewallPassword", "Firewall Password", "", "", "A password used to authenticate to a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "true", "VARIANT PASSWORD ORDINAL=4",
                "FirewallPort", "Firewall Port", "", "", "The TCP port for a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "VARIANT ORDINAL=5",
                "FirewallServer", "Firewall Server", "", "", "The name or IP address of a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "VARIANT ORDINAL=2",
                "FirewallType", "Firewall Type", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "The protocol used by a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "VARIANT ORDINAL=1",
                "FirewallUser", "Firewall User", "", "", "The user name to use to authenticate with a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=3",
                "IgnoreCase", "Ignore Case", "false", "", "Whether to ignore case in identifiers. Default: false.", "false", "", "bool", "true", "false", "false", "VARIANT ORDINAL=3",
                "Location", "Location", "", "", "A path to the directory that contains the schema files defining tables, views, and stored procedures.", "false", "Schema", "string", "true", "false", "false", "DEFAULT FOLDERSELECTOR",
                "MaxRows", "Max Rows", "-1", "", "Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.", "false", "", "string", "true", "false", "false", "",
                "MergeInsert", "Merge Insert", "false", "", "A boolean indicating whether INSERT statements should be converted to MERGE statements automatically. Only used when the INSERT contains a table's primary key field.", "false", "", "bool", "true", "false", "false", "",
                "MFAPasscode", "MFA Passcode", "", "", "Specifies the passcode to use for multi-factor authentication.", "false", "Authentication", "string", "true", "false", "false", "",
                "Other", "Other", "", "", "These hidden properties are used only in specific use cases.", "false", "", "string", "true", "false", "false", "",
                "ParallelLevel", "Parallel Level", "0", "", "The maximum number of thread which executing the select statement.", "false", "", "int", "true", "false", "false", "",
                "Password", "Password", "", "", "The user's password.", "true", "Authentication", "string", "true", "false", "true", "PASSWORD,VARIANT ORDINAL=6",
                "PrivateKey", "Private Key", "", "", "The private key provided for key pair authentication with Snowflake.", "false", "Authentication", "string", "true", "false", "false", "",
                "PrivateKeyPassword", "Private Key Password", "", "", "The password for the private key specified in the PrivateKey property, if required.", "false", "Authentication", "string", "true", "false", "false", "",
                "PrivateKeyType", "Private Key Type", "", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB", "The type of key store containing the private key to use with key pair authentication.", "false", "Authentication", "string", "true", "false", "false", "",
                "ProxyAuthScheme", "Proxy Auth Scheme", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "The authentication type to use to authenticate to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=3",
                "ProxyAutoDetect", "Proxy Auto Detect", "True", "", "This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.", "false", "Proxy", "bool", "true", "false", "false", "VARIANT ORDINAL=1",
                "ProxyExceptions", "Proxy Exceptions", "", "", "A semicolon separated list of hosts or IPs that are exempt from connecting through the ProxyServer .", "false", "Proxy", "string", "true", "false", "false", "",
                "ProxyPassword", "Proxy Password", "", "", "A password to be used to authenticate to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "true", "VARIANT PASSWORD ORDINAL=5",
                "ProxyPort", "Proxy Port", "80", "", "The TCP port the ProxyServer proxy is running on.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=6",
                "ProxyServer", "Proxy Server", "", "", "The hostname or IP address of a proxy to route HTTP traffic through.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=2",
                "ProxySSLType", "Proxy SSL Type", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "The SSL type to use when connecting to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=7",
                "ProxyUser", "Proxy User", "", "", "A user name to be used to authenticate to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=4",
                "PseudoColumns", "Pseudo Columns", "", "", "This property indicates whether or not to include pseudo columns as columns to the table.", "false", "", "string", "true", "false", "false", "",
                "QueryPassthrough", "Query Passthrough", "false", "", "Whether or not the provider will pass the query to Snowflake as-is.", "false", "", "bool", "true", "false", "false", "",
                "RoleName", "Role Name", "", "", "The role of the Snowflake user: PUBLIC, SYSADMIN, or ACCOUNTADMIN.", "false", "", "string", "true", "false", "false", "",
                "Schema", "Schema", "", "", "The schema of the Snowflake database.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=3",
                "SSLServerCert", "SSL Server Cert", "", "", "The certificate to be accepted from the server when connecting using TLS/SSL.", "false", "", "string", "true", "false", "false", "MULTILINE",
                "SSOIDP", "SSOIDP", "", "", "The URL endpoint for SAML requests.", "false", "SSO", "string", "true", "false", "false", "",
                "SupportEnhancedSQL", "Support Enhanced SQL", "false", "", "If the property is set to true, allow the provider to perform queries client-side when Snowflake does not support them.", "false", "Data", "bool", "true", "false", "false", "VARIANT",
                "Tables", "Tables", "", "", "This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.", "false", "Schema", "string", "true", "false", "false", "VARIANT",
                "Timeout", "Timeout", "120", "", "A timeout for the provider.", "false", "", "int", "true", "false", "false", "VARIANT",
                "Url", "Url", "", "", "The URL of Snowflake database.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=2",
                "User", "User", "", "", "The username provided for authentication with the Snowflake database.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=5",
                "Views", "Views", "", "", "Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.", "false", "Schema", "string", "true", "false", "false", "VARIANT",
                "Warehouse", "Warehouse", "", "", "The name of the Snowflake warehouse.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=3",
                "AutoCache", "Auto Cache", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
                "CacheConnection", "Cache Connection", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "CacheLocation", "Cache Location", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "CacheMetadata", "Cache Metadata", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
                "CacheProvider", "Cache Provider", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "CacheTolerance", "Cache Tolerance", "600", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "Logfile", "Logfile", "", "", "", "false", "Logging", "string", "false", "false", "false", "VARIANT FILESELECTOR",
                "MaxLogFileSize", "Max Log File Size", "100MB", "", "", "false", "Logging", "string", "false", "false", "false", "",
                "Offline", "Offline", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
                "PoolIdleTimeout", "Pool Idle Timeout", "", "", "", "false", "", "string", "false", "false", "false", "",
                "PoolMaxSize", "Pool Max Size", "100", "", "", "false", "", "string", "false", "false", "false", "",
                "PoolMinSize", "Pool Min Size", "1", "", "", "false", "", "string", "false", "false", "false", "",
                "PoolWaitTime", "Pool Wait Time", "", "", "", "false", "", "string", "false", "false", "false", "",
                "Readonly", "Readonly", "false", "", "", "false", "", "bool", "false", "false", "false", "",
                "RTK", "RTK", "", "", "", "false", "", "string", "false", "false", "false", "VARIANT",
                "Verbosity", "Verbosity", "1", "", "", "false", "Logging", "string", "false", "false", "false", "VARIANT"
            }.Concat(commonHidden).ToArray();
            // Laid out like SpecialTokens, except that MaxLogFileSize, Readonly and Verbosity move
            // into the described group. That leaves only the six cache rows, Logfile, Offline and
            // RTK without descriptions before the shared block. The table has no Pool rows,
            // ConnectionLifeTime or UseConnectionPooling. Database and Schema are "false" in the
            // sixth column, so Password, Url, User and Warehouse are the rows marked "true" there,
            // the same set as LeadingTokens. Flag strings follow the pattern used everywhere:
            // space-separated tokens such as VARIANT, ORDINAL=n and MULTILINE. On the Password
            // row, PASSWORD and VARIANT are joined by a comma instead.
            ReservedTokens = new string[]
            {
                "Account", "Account", "", "", "The Account provided for authentication with Snowflake database. This is usually derived from the URL automatically.", "false", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=5",
                "AsyncQueryTimeout", "Async Query Timeout", "300", "", "The timeout for asynchronous requests issued by the provider to download large result sets.", "false", "", "int", "true", "false", "false", "VARIANT",
                "AuthScheme", "Auth Scheme", "PASSWORD", "PASSWORD,OKTA,PRIVATEKEY", "The authentication scheme used. Accepted entries are PASSWORD, OKTA, or PRIVATEKEY.", "false", "Authentication", "string", "true", "false", "false", "CATORDINAL=1 ORDINAL=5",
                "Database", "Database", "", "", "The name of the Snowflake database.", "false", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=3",
                "FirewallPassword", "Firewall Password", "", "", "A password used to authenticate to a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "true", "VARIANT PASSWORD ORDINAL=4",
                "FirewallPort", "Firewall Port", "", "", "The TCP port for a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "VARIANT ORDINAL=5",
                "FirewallServer", "Firewall Server", "", "", "The name or IP address of a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "VARIANT ORDINAL=2",
                "FirewallType", "Firewall Type", "NONE", "NONE,TUNNEL,SOCKS4,SOCKS5", "The protocol used by a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "VARIANT ORDINAL=1",
                "FirewallUser", "Firewall User", "", "", "The user name to use to authenticate with a proxy-based firewall.", "false", "Firewall", "string", "true", "false", "false", "ORDINAL=3",
                "IgnoreCase", "Ignore Case", "false", "", "Whether to ignore case in identifiers. Default: false.", "false", "", "bool", "true", "false", "false", "VARIANT ORDINAL=3",
                "Location", "Location", "", "", "A path to the directory that contains the schema files defining tables, views, and stored procedures.", "false", "Schema", "string", "true", "false", "false", "DEFAULT FOLDERSELECTOR",
                "MaxLogFileSize", "Max Log File Size", "100MB", "", "A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.", "false", "Logging", "string", "true", "false", "false", "",
                "MaxRows", "Max Rows", "-1", "", "Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.", "false", "", "string", "true", "false", "false", "",
                "MergeInsert", "Merge Insert", "false", "", "A boolean indicating whether INSERT statements should be converted to MERGE statements automatically. Only used when the INSERT contains a table's primary key field.", "false", "", "bool", "true", "false", "false", "",
                "MFAPasscode", "MFA Passcode", "", "", "Specifies the passcode to use for multi-factor authentication.", "false", "Authentication", "string", "true", "false", "false", "",
                "Other", "Other", "", "", "These hidden properties are used only in specific use cases.", "false", "", "string", "true", "false", "false", "",
                "ParallelLevel", "Parallel Level", "0", "", "The maximum number of thread which executing the select statement.", "false", "", "int", "true", "false", "false", "",
                "Password", "Password", "", "", "The user's password.", "true", "Authentication", "string", "true", "false", "true", "PASSWORD,VARIANT ORDINAL=6",
                "PrivateKey", "Private Key", "", "", "The private key provided for key pair authentication with Snowflake.", "false", "Authentication", "string", "true", "false", "false", "",
                "PrivateKeyPassword", "Private Key Password", "", "", "The password for the private key specified in the PrivateKey property, if required.", "false", "Authentication", "string", "true", "false", "false", "",
                "PrivateKeyType", "Private Key Type", "", "USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB", "The type of key store containing the private key to use with key pair authentication.", "false", "Authentication", "string", "true", "false", "false", "",
                "ProxyAuthScheme", "Proxy Auth Scheme", "BASIC", "BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY", "The authentication type to use to authenticate to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "false", "ORDINAL=3",
                "ProxyAutoDetect", "Proxy Auto Detect", "True", "", "This indicates whether to use the system proxy settings or not. This takes precedence over other proxy settings, so you'll need to set ProxyAutoDetect to FALSE in order use custom proxy settings.", "false", "Proxy", "bool", "true", "false", "false", "VARIANT ORDINAL=1",
                "ProxyExceptions", "Proxy Exceptions", "", "", "A semicolon separated list of hosts or IPs that are exempt from connecting through the ProxyServer .", "false", "Proxy", "string", "true", "false", "false", "",
                "ProxyPassword", "Proxy Password", "", "", "A password to be used to authenticate to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "true", "VARIANT PASSWORD ORDINAL=5",
                "ProxyPort", "Proxy Port", "80", "", "The TCP port the ProxyServer proxy is running on.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=6",
                "ProxyServer", "Proxy Server", "", "", "The hostname or IP address of a proxy to route HTTP traffic through.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=2",
                "ProxySSLType", "Proxy SSL Type", "AUTO", "AUTO,ALWAYS,NEVER,TUNNEL", "The SSL type to use when connecting to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=7",
                "ProxyUser", "Proxy User", "", "", "A user name to be used to authenticate to the ProxyServer proxy.", "false", "Proxy", "string", "true", "false", "false", "VARIANT ORDINAL=4",
                "PseudoColumns", "Pseudo Columns", "", "", "This property indicates whether or not to include pseudo columns as columns to the table.", "false", "", "string", "true", "false", "false", "",
                "QueryPassthrough", "Query Passthrough", "false", "", "Whether or not the provider will pass the query to Snowflake as-is.", "false", "", "bool", "true", "false", "false", "",
                "Readonly", "Readonly", "false", "", "You can use this property to enforce read-only access to Snowflake from the provider.", "false", "", "bool", "true", "false", "false", "",
                "RoleName", "Role Name", "", "", "The role of the Snowflake user: PUBLIC, SYSADMIN, or ACCOUNTADMIN.", "false", "", "string", "true", "false", "false", "",
                "Schema", "Schema", "", "", "The schema of the Snowflake database.", "false", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=3",
                "SSLServerCert", "SSL Server Cert", "", "", "The certificate to be accepted from the server when connecting using TLS/SSL.", "false", "", "string", "true", "false", "false", "MULTILINE",
                "SSOIDP", "SSOIDP", "", "", "The URL endpoint for SAML requests.", "false", "SSO", "string", "true", "false", "false", "",
                "SupportEnhancedSQL", "Support Enhanced SQL", "false", "", "If the property is set to true, allow the provider to perform queries client-side when Snowflake does not support them.", "false", "Data", "bool", "true", "false", "false", "VARIANT",
                "Tables", "Tables", "", "", "This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.", "false", "Schema", "string", "true", "false", "false", "VARIANT",
                "Timeout", "Timeout", "120", "", "A timeout for the provider.", "false", "", "int", "true", "false", "false", "VARIANT",
                "Url", "Url", "", "", "The URL of Snowflake database.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=2",
                "User", "User", "", "", "The username provided for authentication with the Snowflake database.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=5",
                "Verbosity", "Verbosity", "1", "", "The verbosity level that determines the amount of detail included in the log file.", "false", "Logging", "string", "true", "false", "false", "VARIANT",
                "Views", "Views", "", "", "Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.", "false", "Schema", "string", "true", "false", "false", "VARIANT",
                "Warehouse", "Warehouse", "", "", "The name of the Snowflake warehouse.", "true", "Authentication", "string", "true", "false", "false", "VARIANT ORDINAL=3",
                "AutoCache", "Auto Cache", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
                "CacheConnection", "Cache Connection", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "CacheLocation", "Cache Location", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "CacheMetadata", "Cache Metadata", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
                "CacheProvider", "Cache Provider", "", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "CacheTolerance", "Cache Tolerance", "600", "", "", "false", "Caching", "string", "false", "false", "false", "",
                "Logfile", "Logfile", "", "", "", "false", "Logging", "string", "false", "false", "false", "VARIANT FILESELECTOR",
                "Offline", "Offline", "false", "", "", "false", "Caching", "bool", "false", "false", "false", "",
                "RTK", "RTK", "", "", "", "false", "", "string", "false", "false", "false", "VARIANT"
            }.Concat(commonHidden).ToArray();
            // Keeps the product name exactly as passed, with its original case, or null. Only the
            // lowercased local copy takes part in the key match below, so members that read
            // currentText see the caller's spelling, not the normalized one.
            currentText = productName;
            // This is minus one row width. Rows are 12 strings long, so adding 12 gives index 0,
            // the name of the first row. In general, column c of row r sits at r * 12 + c. For
            // example, the default (column 2) of the third row is at 2 * 12 + 2 = 26. In
            // LeadingTokens that is "PASSWORD" for AuthScheme. Changing the row width requires
            // changing both this start value and every row in all six arrays.
            position = -12;
            // Copied straight from the argument. The constructor neither derives it from the
            // chosen table nor checks it against whether fields was assigned.
            finished = isFinished;
            // Guards the ToLower call, which would throw NullReferenceException on a null string.
            // An empty string still passes this test and then matches no key.
            if (productName != null)
            {
                string lowered = currentText.ToLower();
                // The keys are written in lowercase so that they can equal the lowered input.
                // Position i here pairs with position i in tables on the next line. Adding or
                // reordering a key therefore requires the same change there. If a match fell on an
                // index past the end of tables, it would throw IndexOutOfRangeException.
                string[] products = new[] { "ado", "cloudhub", "apiserver", "datasync", "arcesb" };
                // Holds references to the five arrays just stored in the fields, not copies. The
                // chosen entry in fields is therefore the very array that LeadingTokens,
                // MiddleTokens and the others refer to, and a change made through one is seen
                // through the other.
                string[][] tables = new[] { LeadingTokens, MiddleTokens, TrailingTokens, SpecialTokens, ReservedTokens };
                // Scans the keys in order using string.Equals(string), which compares ordinally
                // and with case. It stops at the first hit, and since the keys are distinct, at
                // most one can match. For example, an input that lowercases to the fifth key hits
                // at i = 4 and selects ReservedTokens. With no hit, the loop ends without touching
                // fields.
                for (int i = 0; i < products.Length; i++) { if (products[i].Equals(lowered)) { fields = tables[i]; break; } }
            }
        }
        #endregion
    }
}
