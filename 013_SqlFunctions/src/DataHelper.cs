/*
 * Static helpers that connect parsed SQL statements and connection settings to the System.Data
 * type world. One chain maps CLR types to DbType and DbType to a short type name, and another maps
 * integer type codes to DbType or SqlValueType. ApplyConnectionProperties hands connection
 * properties to a ResultRow under other key names. The parameter, condition-tree and
 * column-restriction methods walk or rebuild parsed statements. BuildApiScript assembles an XML
 * script from a TableInfo and its ColumnInfo list through private builders that share one
 * extra-info TextBuilder, and CollectTableColumns resolves per-table column lists from
 * comma-separated settings. The only shared state is TypeNames, filled once by the static
 * constructor.
 */
namespace SqlFunctions {
    using System;
    using System.Collections.Generic;
    using System.Data;

    using EvdeFen.Sql;

    internal class DataHelper {
        /// <summary>
        /// Maps a lower-case type name, including xs:-prefixed aliases, to a CLR type. The
        /// dictionary uses the default ordinal, case-sensitive comparer, so a lookup must already
        /// be lower-case: "xs:datetime" is found but "xs:dateTime" is not.
        /// </summary>
        private static Dictionary<string, Type> TypeNames = new System.Collections.Generic.Dictionary<string, Type>();

        /// <summary>
        /// The static constructor runs once, before the first use of the class, so every entry
        /// exists before any member can read TypeNames. Each assignment uses the indexer, so a
        /// repeated key would replace the earlier entry instead of throwing.
        /// </summary>
        static DataHelper() {
            TypeNames["string"] = typeof(string);
            TypeNames["int"] = typeof(int);
            TypeNames["int16"] = typeof(int);
            TypeNames["xs:int"] = typeof(int);
            TypeNames["integer"] = typeof(int);
            TypeNames["xs:integer"] = typeof(int);
            TypeNames["int32"] = typeof(int);
            TypeNames["long"] = typeof(long);
            TypeNames["xs:long"] = typeof(long);
            TypeNames["int64"] = typeof(long);
            TypeNames["bool"] = typeof(bool);
            TypeNames["xs:bool"] = typeof(bool);
            TypeNames["boolean"] = typeof(bool);
            TypeNames["xs:boolean"] = typeof(bool);
            TypeNames["datetime"] = typeof(DateTime);
            TypeNames["xs:datetime"] = typeof(DateTime);
            TypeNames["date"] = typeof(DateTime);
            TypeNames["xs:date"] = typeof(DateTime);
            TypeNames["decimal"] = typeof(decimal);
            TypeNames["xs:decimal"] = typeof(decimal);
            TypeNames["numeric"] = typeof(decimal);
            TypeNames["xs:numeric"] = typeof(decimal);
            TypeNames["time"] = typeof(System.TimeSpan);
            TypeNames["xs:time"] = typeof(System.TimeSpan);
            TypeNames["double"] = typeof(double);
            TypeNames["xs:double"] = typeof(double);
            TypeNames["object"] = typeof(object);
            TypeNames["type"] = typeof(Type);
        }

        /// <summary>
        /// Chooses a DbType from the type's TypeCode. For an enum, Type.GetTypeCode returns the
        /// code of its underlying integer type, so an int-backed enum yields DbType.Int32.
        /// </summary>
        public static DbType ToDbType(Type type) {
            DbType result;
            // TimeSpan has to be tested before the switch, because its TypeCode is Object and the
            // switch would otherwise return DbType.Object instead of DbType.Time.
            if (!(type == typeof(System.TimeSpan))) {
                switch (System.Type.GetTypeCode(type)) {
                        case System.TypeCode.SByte: result = DbType.SByte; break;
                        case System.TypeCode.UInt16: result = DbType.UInt16; break;
                        case System.TypeCode.UInt32: result = DbType.UInt32; break;
                        case System.TypeCode.UInt64: result = DbType.UInt64; break;
                        case System.TypeCode.Object: result = DbType.Object; break;
                        case System.TypeCode.DBNull: result = DbType.Object; break;
                        case System.TypeCode.Boolean: result = DbType.Boolean; break;
                        case System.TypeCode.Byte: result = DbType.Byte; break;
                        case System.TypeCode.Int16: result = DbType.Int16; break;
                        case System.TypeCode.Int32: result = DbType.Int32; break;
                        case System.TypeCode.Int64: result = DbType.Int64; break;
                        case System.TypeCode.Single: result = DbType.Single; break;
                        case System.TypeCode.Double: result = DbType.Double; break;
                        case System.TypeCode.Decimal: result = DbType.Decimal; break;
                        case System.TypeCode.DateTime: result = DbType.DateTime; break;
                   case System.TypeCode.String: result = DbType.String; break;
                        // Char, Empty and any other code not listed end here.
                        // Type.GetTypeCode(null) returns Empty, so a null type also throws this
                        // exception.
                        default: throw new System.SystemException(ErrorFactory.Q("Invalid data type", new object[0]));
                }
            } else {
                result = DbType.Time;
            }
            return result;
        }

        /// <summary>
        /// Produces the short type name for a DbType and falls back to "string". Byte and both
        /// unsigned 16- and 32-bit types give "uint", and SByte gives "int". DbType.Date, Guid and
        /// String all reach the default, so Date gives "string" while DateTime gives "datetime".
        /// </summary>
        public static string DbTypeToName(DbType dbType) {
            string result;
            switch (dbType) {
                case DbType.SByte: result = "int"; break;
                case DbType.UInt16: result = "uint"; break;
                case DbType.UInt32: result = "uint"; break;
                case DbType.UInt64: result = "ulong"; break;
                case DbType.Boolean: result = "boolean"; break;
                case DbType.Byte: result = "uint"; break;
                case DbType.Int16: result = "int"; break;
                case DbType.Int32: result = "int"; break;
                case DbType.Int64: result = "long"; break;
                case DbType.Single: result = "float"; break;
                case DbType.Double: result = "double"; break;
                case DbType.Decimal: result = "decimal"; break;
                case DbType.DateTime: result = "datetime"; break;
                case DbType.Time: result = "time"; break;
                // Every DbType not listed above, including String itself, is named "string" here.
                default: result = "string"; break;
            }
            return result;
        }

        /// <summary>
        /// CommandBehavior is a flags enum, so the integer is the sum of the set bits: SingleRow |
        /// CloseConnection gives 8 + 32 = 40, and Default gives 0.
        /// </summary>
        public static int CommandBehaviorValue(CommandBehavior commandBehavior) {
            int result = (int)commandBehavior;
            return result;
        }

        /// <summary>
        /// Null or empty input returns false without trimming. Only "1", "y", "yes" and "true"
        /// return true, compared after trimming and lower-casing. Every other text, recognised or
        /// not, returns false, so " YES " gives true and "maybe" gives false.
        /// </summary>
        public static bool ParseBoolean(string value) {
            bool result;
            if (!(value != null) || !(value.Length > 0)) {
                result = false;
            }
            else {
                // ToLower uses the current culture, so the lowered text can differ by culture for
                // letters outside ASCII. The four true words are plain ASCII.
                value = value.Trim().ToLower();
                if (!value.Equals("1") && !value.Equals("y") && !value.Equals("yes") && !value.Equals("true")) {
                    if (!value.Equals("0") && !value.Equals("n") && !value.Equals("no") && !value.Equals("false")) {
                        result = false;
                    }
                    else {
                        result = false;
                    }
                }
                else {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads key/value pairs from the query text with the same parser used for connection
        /// strings. The result is a PropertyMap with a missing value stored as the empty string.
        /// </summary>
        public static PropertyMap ParseQueryParameters(string query) {
            PropertyMap result = new PropertyMap();
            ConnectionStringParser parser = new ConnectionStringParser(query);

            ColumnNames pair;
            while ((pair = parser.ParseNext()) != null) {
                // A pair with a null key is ignored. A pair is also skipped when
                // result.ContainsKey already reports its key, so for "a=1;a=2" the first parsed
                // value stays.
                if (pair.Secondary != null && !result.ContainsKey(pair.Secondary)) {
                    result.ReplaceValue(pair.Secondary, pair.Tertiary == null ? "" : pair.Tertiary);
                }
            }
            return result;
        }

        /// <summary>
        /// Hands connection settings to the row, one key at a time. Most properties are passed only
        /// when Utilities.IsNullOrEmpty reports them non-empty, and many are renamed, for example
        /// FirewallServer becomes firewall_server. The order of the calls matters wherever two
        /// sources use the same row key.
        /// </summary>
        public static void ApplyConnectionProperties(ResultRow row, EvdeFen.Sql.IDataConnection connection) {
            // This default is passed before the UseHTTPKeepAlive check further down. When that
            // property is set, its value follows under the same "usehttpkeepalive" key.
            row.Tn("usehttpkeepalive", "true");
            row.Tn("connectionid", connection.GetConnectionProperty("_userconnection"));

            // Only a ConnectionBase has GetDefaultLocation, so any other IDataConnection passes no
            // connectionpoolkey.
            if(connection is ConnectionBase) {
                row.Tn("connectionpoolkey", ((ConnectionBase)connection).GetDefaultLocation());
            }
            // The option is read twice: once for the null test and once for the value. The value
            // is unboxed with an int cast, so the option must hold a boxed int.
            if (connection.GetDbOption(EvdeFen.Sql.DbOptions.HttpInBufferSize) != null) {
                row.Tn("HttpInBufferSize", "" + (int)connection.GetDbOption(EvdeFen.Sql.DbOptions.HttpInBufferSize));
            }
            // PageSize from the connection is passed only when row.uT("PageSize") is null or
            // empty. A page size already in the row is never overridden here.
            if (Utilities.IsNullOrEmpty(row.uT("PageSize")) && !Utilities.IsNullOrEmpty(connection.GetConnectionProperty("PageSize"))) {
                row.Tn("PageSize", connection.GetConnectionProperty("PageSize"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("SSLCert"))) {
                row.Tn("SSLCert", connection.GetConnectionProperty("SSLCert"));
            }
            // SSLServerCert is passed under the same "SSLCert" key as SSLCert above, and it comes
            // after it.
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("SSLServerCert"))) {
                row.Tn("SSLCert", connection.GetConnectionProperty("SSLServerCert"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("Logfile"))) {
                row.Tn("Logfile", connection.GetConnectionProperty("Logfile"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("Verbosity"))) {
                row.Tn("Verbosity", connection.GetConnectionProperty("Verbosity"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("FirewallServer"))) {
                row.Tn("firewall_server", connection.GetConnectionProperty("FirewallServer"));
            }
            string text = connection.GetConnectionProperty("FirewallType");
            // The firewall type is compared and passed in upper case. Any casing of "none" is
            // skipped, so "None" passes nothing and "socks5" passes "SOCKS5".
            if (!Utilities.IsNullOrEmpty(text) && !text.ToUpper().Equals("NONE")) {
                row.Tn("firewall_type", text.ToUpper());
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("FirewallUser"))) {
                row.Tn("firewall_user", connection.GetConnectionProperty("FirewallUser"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("FirewallPassword"))) {
                row.Tn("firewall_password", connection.GetConnectionProperty("FirewallPassword"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("FirewallPort"))) {
                row.Tn("firewall_port", connection.GetConnectionProperty("FirewallPort"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("ProxyAutoDetect"))) {
                // ProxyAutoDetect and ProxyAuthScheme are upper-cased before they are passed. The
                // other proxy settings keep their original text.
                row.Tn("proxy_auto", connection.GetConnectionProperty("ProxyAutoDetect").ToUpper());
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("ProxyAuthScheme"))) {
                row.Tn("proxy_authscheme", connection.GetConnectionProperty("ProxyAuthScheme").ToUpper());
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("ProxySSLType"))) {
                row.Tn("proxy_ssltype", connection.GetConnectionProperty("ProxySSLType"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("ProxyServer"))) {
                row.Tn("proxy_server", connection.GetConnectionProperty("ProxyServer"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("ProxyUser"))) {
                row.Tn("proxy_user", connection.GetConnectionProperty("ProxyUser"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("ProxyPassword"))) {
                row.Tn("proxy_password", connection.GetConnectionProperty("ProxyPassword"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("ProxyPort"))) {
                row.Tn("proxy_port", connection.GetConnectionProperty("ProxyPort"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("ProxyExceptions"))) {
                row.Tn("proxy_exceptions", connection.GetConnectionProperty("ProxyExceptions"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("Timeout"))) {
                row.Tn("timeout", connection.GetConnectionProperty("Timeout"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("HTTPTestFile"))) {
                row.Tn("__httptestfile", connection.GetConnectionProperty("HTTPTestFile"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("GenerateHTTPTestFile"))) {
                row.Tn("__genhttptestfile", connection.GetConnectionProperty("GenerateHTTPTestFile"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("GenerateHTTPTestFileParams"))) {
                row.Tn("__genhttptestfileparams", connection.GetConnectionProperty("GenerateHTTPTestFileParams"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("UseHTTPLight"))) {
                // UseHTTPLight is passed under the key UsePlatformHTTP, not under its own name.
                row.Tn("UsePlatformHTTP", connection.GetConnectionProperty("UseHTTPLight"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("UseManagedSecurityAPI"))) {
                row.Tn("usemanagedsecurityapi", connection.GetConnectionProperty("UseManagedSecurityAPI"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("UseInternalSecurityAPI"))) {
                row.Tn("useinternalsecurityapi", connection.GetConnectionProperty("UseInternalSecurityAPI"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("UseHTTPKeepAlive"))) {
                row.Tn("usehttpkeepalive", connection.GetConnectionProperty("UseHTTPKeepAlive"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("RecordToFile"))) {
                row.Tn("recordtofile", connection.GetConnectionProperty("RecordToFile"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("kerberosspn"))) {
                row.Tn("kerberosspn", connection.GetConnectionProperty("kerberosspn"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("kerberostoken"))) {
                row.Tn("kerberostoken", connection.GetConnectionProperty("kerberostoken"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("kerberoskeytabfile"))) {
                row.Tn("kerberoskeytabfile", connection.GetConnectionProperty("kerberoskeytabfile"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("KerberosKDC"))) {
                row.Tn("KerberosKDC", connection.GetConnectionProperty("KerberosKDC"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("OAuthTokenLeaseTime"))) {
                row.Tn("OAuthTokenLeaseTime", connection.GetConnectionProperty("OAuthTokenLeaseTime"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("webservertimeout"))) {
                row.Tn("webservertimeout", connection.GetConnectionProperty("webservertimeout"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("SSLClientCertType"))) {
                row.Tn("SSLClientCertType", connection.GetConnectionProperty("SSLClientCertType"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("SSLClientCert"))) {
                row.Tn("SSLClientCert", connection.GetConnectionProperty("SSLClientCert"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("SSLClientCertPassword"))) {
                row.Tn("SSLClientCertPassword", connection.GetConnectionProperty("SSLClientCertPassword"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("SSLClientCertSubject"))) {
                row.Tn("SSLClientCertSubject", connection.GetConnectionProperty("SSLClientCertSubject"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("SupportEnhancedSQL"))) {
                row.Tn("SupportEnhancedSQL", connection.GetConnectionProperty("SupportEnhancedSQL"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("ReturnCatalog"))) {
                row.Tn("ReturnCatalog", connection.GetConnectionProperty("ReturnCatalog"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("ReturnSchema"))) {
                row.Tn("ReturnSchema", connection.GetConnectionProperty("ReturnSchema"));
            }
            // The cookies string is split into name/value pairs by ApplyCookies, which passes each
            // pair with its position.
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("cookies"))) {
                ApplyCookies(connection.GetConnectionProperty("cookies"), row);
            }

            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("OEMOAuthSuccess"))) {
                row.Tn("OEMOAuthSuccess", connection.GetConnectionProperty("OEMOAuthSuccess"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("OEMOAuthFailure"))) {
                row.Tn("OEMOAuthFailure", connection.GetConnectionProperty("OEMOAuthFailure"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("UserAgent"))) {
                row.Tn("UserAgent", connection.GetConnectionProperty("UserAgent"));
            }
            // Every property name starting with "intconfig" becomes one "internalconfig#" entry
            // formatted as name=value. The name is derived by StringSlicer.c from the property
            // name and the prefix length of nine characters.
            ItemList<string> propertyNames = connection.ListConnectionPropertyNames();
            using (SourceEnumerator<string> enumerator = propertyNames.GetTypedEnumerator()) {
                while (enumerator.MoveNext()) {
                    string propertyName = enumerator.Current;
                    // StartsWith(string) is case-sensitive and culture-sensitive, so a property
                    // listed as "IntConfigX" does not match this test.
                    if (propertyName.StartsWith("intconfig")) {
                        string name = StringSlicer.c(propertyName, "IntConfig".Length);
                        string text3 = connection.GetConnectionProperty(propertyName);
                        // A matching property with an empty derived name or an empty value throws.
                        // The exception stops the whole call, so the settings after this loop are
                        // not passed.
                        if (!Utilities.IsNullOrEmpty(name) && !Utilities.IsNullOrEmpty(text3)) {
                            row.Tn("internalconfig#", name + "=" + text3);
                        }
                        else throw new DetailedException("Connection Exception", "Internal config name and value cannot be empty." );
                    }
                }
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("RetryStatusCodes"))) {
                row.Tn("RetryStatusCodes", connection.GetConnectionProperty("RetryStatusCodes"));
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("PlatformErrors"))) {
                row.Tn("PlatformErrors", connection.GetConnectionProperty("PlatformErrors"));
            }
            // Custom headers arrive as one property holding several lines, either real newlines or
            // the four-character text sequence backslash r backslash n. Each line is read as
            // "Name: value".
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("customheaders"))) {
                // The literal text backslash-r-backslash-n is given to ReplaceIfNotEmpty with a
                // newline, and the result is split on '\n'. Each part then has any '\r' removed,
                // so CRLF and LF line endings both work.
                string[] array = Utilities.SplitChar(Utilities.ReplaceIfNotEmpty(connection.GetConnectionProperty("customheaders"), "\\r\\n", "\n"), '\n');
                for (int i = 0; i < array.Length; i++) {
                    array[i] = array[i].Replace("\r", "");
                    int separator = array[i].IndexOf(':');
                    // A line needs a name before the colon and at least one character after it.
                    // "X-A: 1" has its colon at index 3 and gives name "X-A". ":v" and "X-A:" are
                    // skipped.
                    if (separator > 0 && array[i].Length > separator + 1) {
                        row.Tn("header:name#", array[i].Substring(0, separator));
                        // One space after the colon is skipped, so "X-A: 1" gives value "1" and
                        // "X-A:  1" gives " 1". Name and value are passed as separate
                        // "header:name#" and "header:value#" entries, one pair per line.
                        if (array[i][separator + 1] == ' ') {
                            separator++;
                        }
                        row.Tn("header:value#", array[i].Substring(separator + 1));
                    }
                }
            }
            if (!Utilities.IsNullOrEmpty(connection.GetConnectionProperty("customurlparams"))) {
                row.Tn("customurlparams", connection.GetConnectionProperty("customurlparams"));
            }

            TextBuilder builder = new TextBuilder();

            // Builds the comma-separated list of password property names. builder.B() is checked
            // before each name, so a comma goes in only when builder.B() is above zero. The list
            // is then passed as "sensitiveurlparams".
            string[] list = ProviderMetadata.GetPasswordProperties();
            for (int j = 0; j < list.Length; j++) {
                string text5 = list[j];
                if (builder.B() > 0) {
                    builder.uS(",");
                }
                builder.uS(text5);
            }

            row.Tn("sensitiveurlparams", builder.ToString());
        }

        /// <summary>
        /// Splits on ';' and trims each part. A part with no '=' is skipped but still uses up its
        /// index, so "c; a=1" gives "a" index 1, not 0.
        /// </summary>
        public static void ApplyCookies(string cookies, ResultRow row) {
            string[] array = Utilities.SplitChar(cookies, ';');
            for (int i = 0; i < array.Length; i++) {
                string text = array[i].Trim();
                // The name is the text before the first '='. Further '=' characters belong to the
                // value, so "t=a=b" has name "t" and value "a=b".
                if (text.IndexOf('=') > -1) {
                    string text2 = StringSlicer.g(text, 0, text.IndexOf('='));
                    string text3 = "";
                    // When '=' is the last character, as in "b=", the value stays the empty
                    // string. The index of '=' is 1 and the text length minus one is also 1, so
                    // the test fails.
                    if (text.IndexOf('=') < text.Length - 1) {
                        text3 = StringSlicer.c(text, text.IndexOf('=') + 1);
                    }
                    // The loop index i is passed, and it is never below zero, so from here
                    // SetCookie always takes the indexed branch.
                    SetCookie(row, text2, text3, i);
                }
            }
        }

        /// <summary>
        /// An index of zero or more passes name and value to row.Xl with that index. A negative
        /// index passes them through row.Tn under the "#"-suffixed keys instead.
        /// </summary>
        private static void SetCookie(ResultRow row, string name, string value, int index) {
            if (index > -1) {
                row.Xl("cookiename", name, index);
                row.Xl("cookievalue", value, index);
                return;
            }
            row.Tn("cookiename#", name);
            row.Tn("cookievalue#", value);
        }

        /// <summary>
        /// Collects the right-hand side of every criterion whose left side is a general column
        /// matching columnName. Nested conditions are searched level by level from a work list. A
        /// null tree returns null, while a tree with no match returns an empty array.
        /// </summary>
        internal static EvdeFen.Sql.SqlExpression[] FindColumnValues(EvdeFen.Sql.SqlConditionNode expression, string columnName) {
            if (expression == null) {
                return null;
            }

            TypedList<EvdeFen.Sql.SqlExpression> queue = new TypedList<EvdeFen.Sql.SqlExpression>();
            queue.Add(expression);
            ItemList<EvdeFen.Sql.SqlExpression> values = new ItemList<EvdeFen.Sql.SqlExpression>();
            while (queue.GetCount() > 0) {
                // Nodes are taken from position 0 and their children are added at the end. Nodes
                // are therefore visited in the order they were queued, and values come out in that
                // order.
                EvdeFen.Sql.SqlExpression expression2 = queue.PopAt(0);
                if (expression2 is EvdeFen.Sql.SqlCriteria) {
                    EvdeFen.Sql.SqlCriteria SqlCriteria = (EvdeFen.Sql.SqlCriteria)expression2;
                    // Only a SqlGeneralColumn on the left side is tested. A criterion whose left
                    // side is a literal or formula never matches, even if its right side names the
                    // column.
                    if (SqlCriteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn && ((EvdeFen.Sql.SqlGeneralColumn)SqlCriteria.GetLeft()).Equals(columnName)) {
                        values.Add(SqlCriteria.GetRight());
                    }
                } else if (expression2 is EvdeFen.Sql.SqlCondition) {
                    EvdeFen.Sql.SqlCondition SqlCondition = (EvdeFen.Sql.SqlCondition)expression2;
                    queue.Add(SqlCondition.GetLeft());
                    queue.Add(SqlCondition.GetRight());
                }
            }

            return values.ToArray();
        }

        /// <summary>
        /// Returns the first match in the same level-by-level order as FindColumnValues, or null
        /// when nothing matches.
        /// </summary>
        internal static EvdeFen.Sql.SqlExpression FindColumnValue(EvdeFen.Sql.SqlConditionNode expression, string columnName, bool comparisonType) {
            if (expression == null) {
                return null;
            }

            TypedList<EvdeFen.Sql.SqlExpression> queue = new TypedList<EvdeFen.Sql.SqlExpression>();
            queue.Add(expression);
            while (queue.GetCount() > 0) {
                EvdeFen.Sql.SqlExpression expression2 = queue.PopAt(0);
                if (expression2 is EvdeFen.Sql.SqlCriteria) {
                    EvdeFen.Sql.SqlCriteria SqlCriteria = (EvdeFen.Sql.SqlCriteria)expression2;
                    // With comparisonType false, any operator matches. With comparisonType true,
                    // only a LIKE criterion on the column matches, so for "Name = 'a' AND Name
                    // LIKE 'b%'" the value 'b%' is returned.
                    if (SqlCriteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn && ((EvdeFen.Sql.SqlGeneralColumn)SqlCriteria.GetLeft()).Equals(columnName) && (!comparisonType || (comparisonType && SqlCriteria.GetOperator() == ComparisonType.LIKE))) {
                        return SqlCriteria.GetRight();
                    }
                } else if (expression2 is EvdeFen.Sql.SqlCondition) {
                    EvdeFen.Sql.SqlCondition SqlCondition = (EvdeFen.Sql.SqlCondition)expression2;
                    queue.Add(SqlCondition.GetLeft());
                    queue.Add(SqlCondition.GetRight());
                }
            }

            return null;
        }

        /// <summary>
        /// Bind the parameters in a <see cref="EvdeFen.Sql.SqlParser"/> to their corresponding <see cref="EvdeFen.Sql.QueryParameter"/>. This binds the value and type information of the parameter.
        /// </summary>
        /// <param name="queryParser">The <see cref="EvdeFen.Sql.SqlParser"/> containing the parameters to bind.</param>
        /// <param name="parameters">The <see cref="EvdeFen.Sql.QueryParameter"/>s corresponding to this <see cref="EvdeFen.Sql.SqlParser"/>.</param>
        /// <param name="catalog">The catalog of the current connection.</param>
        public static void BindParameters(EvdeFen.Sql.SqlParser queryParser, EvdeFen.Sql.QueryParameterCollection parameters, string catalog) {
            if (queryParser != null && queryParser.GetStatement() != null) {
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> parametersCollection = queryParser.GetStatement().GetParameterList();
                if (parametersCollection == null) {
                    return;
                }

                // Callable and EXEC statements bind by position: the n-th placeholder takes the
                // n-th parameter. All other statements bind by name, so a named placeholder may
                // appear in any order.
                if (queryParser.GetCallable() != null || queryParser.GetExec() != null) {
                    int idx = 0;
                    foreach (SqlValueExpression paramSQL in parametersCollection) {
                        QueryParameter param = GetParameterAt(parameters, idx);
                        if (param == null) {
                            throw new DetailedException("EvdeFenStatement", ErrorFactory.Q("Unable to bind the parameter: {0}.", new object[] { paramSQL.GetParameterName() }));
                        }
                        else {
                            paramSQL.UpdateValue(new SqlValue(param.GetDataType(), param.GetOriginalValue(), catalog));
                        }

                        // idx counts placeholders, not parameters. Three placeholders with only
                        // two parameters throws at the third.
                        idx++;
                    }
                }
                else {
                    foreach (SqlValueExpression paramSQL in parametersCollection) {
                        // A placeholder with no parameter of the same name throws, and binding
                        // stops there. Placeholders bound before the throw keep their new values.
                        QueryParameter param = FindParameterByName(parameters, paramSQL.GetParameterName());
                        if (param == null) {
                            throw new DetailedException("EvdeFenStatement", ErrorFactory.Q("Unable to bind the parameter: {0}.", new object[] { paramSQL.GetParameterName() }));
                        }
                        else {
                            paramSQL.UpdateValue(new SqlValue(param.GetDataType(), param.GetOriginalValue(), catalog));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A ResultSetBase2 reports its inner row count. Any other result set falls back to
        /// GetRowsAffected.
        /// </summary>
        public static long GetRowCount(IResultSet resultSet) {
            long result;
            if (resultSet is ResultSetBase2) {
                result = ((ResultSetBase2)resultSet).GetInnerRowCount();
                return result;
            }
            result = resultSet.GetRowsAffected();
            return result;
        }

        /// <summary>
        /// The elapsed time is the current Unix time in milliseconds minus startTime. startTime
        /// must come from the same clock: a start of 1000 read at 1250 logs 250 ms.
        /// </summary>
        public static void LogPageSuccess(ConnectionBase connection, string nextPage, long resultCount, long startTime) {
            TextBuilder builder = new TextBuilder();
            // The NextPage text is added only when nextPage is non-null. The message is logged at
            // level 2.
            builder.uS(MessageCatalog.Format("Page successful: {0} results ({1} ms).", new object[] { resultCount, SystemUtil.GetUnixTimeMilliseconds() - startTime }));
            if (nextPage != null) {
                builder.uS(" ").uS(MessageCatalog.Format("NextPage: [{0}].", new object[] { nextPage }));
            }
            connection.LogMessage(builder.ToString(), 2);
        }

        /// <summary>
        /// Logs the original query text with elapsed milliseconds at level 1. A note is added when
        /// the schema-only bit of mode is set.
        /// </summary>
        public static void LogQueryExecuted(ConnectionBase connection, EvdeFen.Sql.SqlParser queryParser, int mode, long resultCount, long startTime) {
            TextBuilder builder = new TextBuilder();
            builder.uS(MessageCatalog.Format("Executed query: [{0}].", new object[] { queryParser.GetOriginal() }));
            if (CacheModeFlags.HasBitTwo(mode)) {
                builder.uS(" ").uS(MessageCatalog.Format("Mode: [Schema Only].", new object[0]));
            }
            // A result count is shown only for a SELECT with a count of zero or more. Any other
            // statement, or a negative count, logs the elapsed time alone.
            if (queryParser.GetSelect() != null && resultCount >= 0L) {
                builder.uS(" ").uS(MessageCatalog.Format("Success: {0} results ({1} ms).", new object[] { resultCount, SystemUtil.GetUnixTimeMilliseconds() - startTime }));
            }
            else {
                builder.uS(" ").uS(MessageCatalog.Format("Success: ({0} ms).", new object[] { SystemUtil.GetUnixTimeMilliseconds() - startTime }));
            }
            connection.LogMessage(builder.ToString(), 1);
        }

        public static EvdeFen.Sql.QueryParameter FindParameterByName(EvdeFen.Sql.QueryParameterCollection parameters, string parameterName) {
            for (int i = 0; i < parameters.Size(); i++) {
                EvdeFen.Sql.QueryParameter queryParameter = parameters.Get(i);
                if (queryParameter != null) {
                    // The offsets let Utilities.RegionEquals compare the names from past the '@'.
                    // For "@id" against "id" the offsets are 1 and 0.
                    int offset = parameterName.StartsWith("@") ? 1 : 0;
                    string name = queryParameter.GetName();
                    int nameOffset = name.StartsWith("@") ? 1 : 0;
                    if (Utilities.RegionEquals(parameterName, offset, name, nameOffset)) {
                        return queryParameter;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for a null collection or an index at or past Size(). The bind loop treats
        /// that null as a missing parameter.
        /// </summary>
        public static EvdeFen.Sql.QueryParameter GetParameterAt(EvdeFen.Sql.QueryParameterCollection parameters, int index) {
            if (parameters != null && index < parameters.Size()) {
                return parameters.Get(index);
            }
            return null;
        }

        /// <summary>
        /// Sums the UTF-16 code units into a long and returns the sum as decimal text. "ab" gives
        /// 97 + 98 = 195, and the empty string gives "0".
        /// </summary>
        public static string ComputeCharSum(string value) {
            long num = 0L;
            for (int i = 0; i < value.Length; i++) {
                char c = value[i];
                num += (int)c;
            }
            return "" + num;
        }

        /// <summary>
        /// Builds a column name from the formula and its arguments. Text of 15 characters or fewer
        /// is returned as is, and anything longer is replaced by "rsbexpr" followed by the
        /// character sum.
        /// </summary>
        public static string GetFormulaColumnName(EvdeFen.Sql.SqlFormulaColumn formula) {
            TextBuilder builder = new TextBuilder();
            AppendFormulaParts(formula, builder);
            string text = builder.ToString();
            // For a 20-character built name whose characters add up to 1800, the result is
            // "rsbexpr1800".
            if (text.Length > 15) {
                text = "rsbexpr" + ComputeCharSum(text);
            }
            return text;
        }

        /// <summary>
        /// Recurses through nested formulas, so names of inner formulas and their arguments follow
        /// the outer name in the same builder, joined by underscores.
        /// </summary>
        private static void AppendFormulaParts(EvdeFen.Sql.SqlFormulaColumn formula, TextBuilder builder) {
            // builder.B() is checked first, so the separating underscore goes in only when
            // builder.B() is above zero. The outermost formula name is therefore not preceded by
            // one.
            if (builder.B() > 0) {
                builder.uS("_");
            }
            builder.uS(formula.GetColumnName());
            foreach (EvdeFen.Sql.SqlExpression parameter in formula.GetParameters()) {
                if (parameter is EvdeFen.Sql.SqlFormulaColumn) {
                    AppendFormulaParts((EvdeFen.Sql.SqlFormulaColumn)parameter, builder);
                    continue;
                }
                // Wildcard arguments are left out of the name. A column argument adds its column
                // name, and any other argument adds its evaluated value as text.
                if (!(parameter is EvdeFen.Sql.SqlWildcardColumn)) {
                    string text = "";
                    if (parameter is EvdeFen.Sql.SqlColumn) {
                        text = ((EvdeFen.Sql.SqlColumn)parameter).GetColumnName();
                    }
                    else {
                        // A value that cannot be evaluated leaves text empty. The argument still
                        // adds a lone "_" plus whatever SanitizeName returns for "".
                        try {
                            text = parameter.Evaluate().GetValueAsString("");
                        }
                        catch (System.Exception) {
                        }
                    }
                    builder.uS("_" + SanitizeName(text));
                }
            }
        }

        private static string SanitizeName(string value) {
            string result = Utilities.ToIdentifier(value);
            return result;
        }

        /// <summary>
        /// True only for a boxed sbyte, byte, short, ushort, int, uint, long, ulong, float, double
        /// or decimal. Null, char and numeric strings such as "5" give false.
        /// </summary>
        public static bool IsNumericValue(object o) {
            bool result = o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint || o is long || o is ulong || o is float || o is double || o is decimal;
            return result;
        }

        /// <summary>
        /// Int32.Parse uses the current culture. Null, text such as "12a" and values outside the
        /// int range such as "3000000000" all throw, and each is wrapped with the original as inner
        /// exception.
        /// </summary>
        public static int ParseInteger(string value) {
            try {
                int result = System.Int32.Parse(value);
                return result;
            }
            catch (System.Exception ex) {
                throw new DetailedException("mirorel:parseint", ErrorFactory.Q("The value {0} is not a valid integer.", new object[] { value }), ex);
            }
        }

        /// <summary>
        /// Groups integer type codes into the four value kinds. 3 gives BOOLEAN; 2, 7, 8, 10, 11,
        /// 12 and 15 give NUMBER; 5, 6 and 17 give DATETIME.
        /// </summary>
        public static EvdeFen.Sql.SqlValueType ToSqlValueType(int dbTypeNumber) {
            switch (dbTypeNumber) {
                case 3: return EvdeFen.Sql.SqlValueType.BOOLEAN;
                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15: return EvdeFen.Sql.SqlValueType.NUMBER;
                case 5:
                case 6:
                case 17: return EvdeFen.Sql.SqlValueType.DATETIME;
                case 1:
                case 13:
                case 16: return EvdeFen.Sql.SqlValueType.STRING;
            }

            // Codes 1, 13 and 16 and any unlisted code all give STRING.
            return EvdeFen.Sql.SqlValueType.STRING;
        }

        /// <summary>
        /// Returns a query whose SELECT list drops the excluded columns. The incoming query object
        /// is returned unchanged when there is nothing to exclude or nothing to drop.
        /// </summary>
        public static EvdeFen.Sql.SQLQuery RestrictQueryColumns(EvdeFen.Sql.SQLQuery sQLQuery, ColumnInfoCollection excludedColumns) {
            if (excludedColumns != null) {
                EvdeFen.Sql.SqlParser parser = sQLQuery.GetQuery();
                // A query without a SELECT, a SELECT *, or a SELECT with no column list is not
                // rewritten, since there is no explicit list to filter.
                if (!(parser.GetSelect() == null || parser.GetSelect().IsAsteriskQuery() || parser.GetSelect().GetColumns() == null)) {
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = parser.GetSelect().GetColumns();
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                    foreach (EvdeFen.Sql.SqlColumn column in columns) {
                        bool excluded = false;
                        for (int i = 0; i < excludedColumns.y(); i++) {
                            // Names are compared ignoring case. Excluding "b" from "SELECT a, B,
                            // c" leaves a and c.
                            if (Utilities.EqualsIgnoreCase(excludedColumns.GetColumn(i).GetColumnName(), column.GetColumnName())) {
                                excluded = true;
                                break;
                            }
                        }

                        if (!excluded) {
                            sqlCollection.Add(column);
                        }
                    }

                    // When no column matched, the sizes are equal and the original query is
                    // returned, so no clone is made.
                    if (columns.Size() != sqlCollection.Size()) {
                        // The parser is cloned before SetColumns, so the shortened list is set on
                        // the clone and not on the parser of the incoming query.
                        EvdeFen.Sql.SqlParser queryParser = (EvdeFen.Sql.SqlParser)parser.Clone();
                        queryParser.GetSelect().SetColumns(sqlCollection);
                        EvdeFen.Sql.SQLQuery sQLQuery3 = new EvdeFen.Sql.SQLQuery(queryParser, sQLQuery.GetCommandType(), sQLQuery.GetQueryId(), sQLQuery.GetBatchId());
                        // The new query carries over the command type, ids, prepared result and
                        // settings, so it is used in the same way as the original.
                        sQLQuery3.SetPrepared(sQLQuery.GetPreparedResult());
                        sQLQuery3.SetSettings(sQLQuery.GetSettings());
                        return sQLQuery3;
                    }
                }
            }
            return sQLQuery;
        }

        /// <summary>
        /// Maps type codes to DbType, with String for any unlisted code. Code 13 gives Object here,
        /// while ToSqlValueType gives STRING for the same code.
        /// </summary>
        public static DbType ToDbTypeCode(int typeCode) {
            switch (typeCode) {
                case 3: return DbType.Boolean;
                case 7: return DbType.Decimal;
                case 8:
                case 15: return DbType.Double;
                case 2:
                case 10: return DbType.Int16;
                case 11: return DbType.Int32;
                case 12: return DbType.Int64;
                case 5: return DbType.Date;
                case 6: return DbType.DateTime;
                case 17: return DbType.Time;
                case 13: return DbType.Object;
            }
            return DbType.String;
        }

        /// <summary>
        /// Looks up columns with null catalog and schema, which leaves their choice to the
        /// connection's GetColumns.
        /// </summary>
        public static EvdeFen.Sql.ColumnInfo[] ListColumns(EvdeFen.Sql.IDataConnection connection, string tableName) {
            EvdeFen.Sql.ColumnInfo[] array = GetColumnsOrThrow(connection, null, null, tableName);
            return array;
        }

        /// <summary>
        /// Any exception from GetColumns is rethrown as a DetailedException carrying its message
        /// and the original as inner exception. A null or empty result is reported as a missing
        /// table, so callers never receive an empty array.
        /// </summary>
        public static EvdeFen.Sql.ColumnInfo[] GetColumnsOrThrow(EvdeFen.Sql.IDataConnection connection, string catalog, string schema, string tableName) {
            EvdeFen.Sql.ColumnInfo[] array = null;
            try {
                array = connection.GetColumns(catalog, schema, tableName);
            }
            catch (System.Exception raw) {
                throw new DetailedException("ListColumns", Utilities.GetExceptionMessage(raw), raw);
            }
            // This check lies outside the try block, so the not-found error is not caught and
            // rewrapped.
            if (array == null || array.Length == 0) {
                throw ErrorFactory.O("ListColumns", "A table could not be found that matches {0}.", new object[] { tableName });
            }
            return array;
        }

        public static ColumnInfoCollection ListColumnInfo(EvdeFen.Sql.IDataConnection c, string catalog, string schema, string name) {
            ColumnInfoCollection result = new ColumnInfoCollection(GetColumnsOrThrow(c, catalog, schema, name));
            return result;
        }

        /// <summary>
        /// Reads the connection from the context under the key "connection" and asks for one table
        /// with no catalog or schema, filtered.
        /// </summary>
        public static EvdeFen.Sql.TableInfo GetTableInfoFromContext(ISchemaEditor context, string tableName, bool isTable) {
            EvdeFen.Sql.TableInfo result = GetTableInfoFromConnection((EvdeFen.Sql.IDataConnection)context.GetContextObject("connection"), null, null, tableName, isTable, false);
            return result;
        }

        /// <summary>
        /// Returns the single table or view named name, or throws when none or more than one source
        /// has it. On a ConnectionBase the views collection stays empty, because
        /// QueryTablesAndViews already covers views.
        /// </summary>
        public static EvdeFen.Sql.TableInfo GetTableInfoFromConnection(EvdeFen.Sql.IDataConnection c, string catalog, string schema, string name, bool isTable, bool unfiltered) {
            TableInfoCollection tables = new TableInfoCollection();
            TableInfoCollection views = new TableInfoCollection();
            // With unfiltered false, tables.K(1001, "") is applied to the collection before the
            // lookup.
            if (c is ConnectionBase) {
                ConnectionBase connectionBase = (ConnectionBase)c;
                if (isTable) {
                    tables = connectionBase.QueryTablesAndViews(catalog, schema, name, true);
                    if (!unfiltered) {
                        tables.K(1001, "");
                    }
                }
                else {
                    tables = connectionBase.GetTableResults(catalog, schema, name);
                    if (!unfiltered) {
                        tables.K(1001, "");
                    }
                }
            }
            else {
                // Other connections use GetTables, and GetViews only when isTable is true. A
                // failure in either is wrapped as a ListTables DetailedException.
                try {
                    tables = new TableInfoCollection(c.GetTables(catalog, schema, name));
                    views = (isTable ? new TableInfoCollection(c.GetViews(catalog, schema, name)) : new TableInfoCollection());
                }
                catch (System.Exception raw) {
                    throw new DetailedException("ListTables", Utilities.GetExceptionMessage(raw), raw);
                }
            }
            // When isTable is false, only tables.c(name) decides, since views is not consulted.
            // When it is true, the name may come from either collection.
            if (!tables.c(name) && (!isTable || !views.c(name))) {
                throw ErrorFactory.O("ListTables", "A table could not be found that matches {0}.", new object[] { name });
            }
            // tables.c(name) and views.c(name) both being true is treated as ambiguous and throws,
            // rather than picking one.
            if (tables.c(name) && views.c(name)) {
                throw ErrorFactory.O("ListTables", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { name });
            }
            if (tables.c(name)) {
                return tables.TableByName(name);
            }
            return views.TableByName(name);
        }

        /// <summary>
        /// Writes an XML script with an info block of one element per column, optional set elements
        /// from settings, and one method block per non-empty operation. Columns come first,
        /// pseudo-columns after them, and the Rows@Next input last.
        /// </summary>
        public static string BuildApiScript(EvdeFen.Sql.TableInfo tableInfo, EvdeFen.Sql.ColumnInfo[] columnInfo, ResultRow settings, string getOperation, string postOperation, string mergeOperation, string deleteOperation, string getDeletedOperation, bool useIdentifiers) {
            // The title comes from the table name, either as an identifier or through
            // NormalizeKey, and the same choice is applied to each column name.
            string text = useIdentifiers ? Utilities.ToIdentifier(tableInfo.GetTableName()) : Utilities.NormalizeKey(tableInfo.GetTableName(), false, true);
            TextBuilder extraInfo = new TextBuilder();
            // The table's attributes must reach the info line below before BuildColumnElement
            // runs. AppendColumnExtraInfo starts with U(0) on this same builder and then refills
            // it for each column.
            AppendTableExtraInfo(tableInfo, extraInfo);
            TextBuilder script = new TextBuilder(columnInfo.Length * 200);
            TextBuilder pseudoColumns = new TextBuilder();
            script.uS("<api:script xmlns:api=\"http://apiscript.example/ns?v1\" xmlns:xs=\"http://www.rsbscript.example/ns/rsbscript/2\" xmlns:other=\"http://apiscript.example/ns?v1\">\r\n");
            script.uS("  <api:info title=\"" + text + "\" description=\"" + Utilities.EncodeHtml(Utilities.FirstNonEmpty(tableInfo.GetRemark(), "")) + "\"" + extraInfo + ">" + "\r\n");
            foreach (EvdeFen.Sql.ColumnInfo columnInfo2 in columnInfo) {
                bool pseudoColumn = false;
                // An IsPseudoColumn value that Utilities.ParseBoolStrict rejects throws, and the
                // exception is swallowed, so the column is treated as a normal attribute.
                try {
                    pseudoColumn = Utilities.ParseBoolStrict(columnInfo2.GetExtraInfo("IsPseudoColumn"), false);
                }
                catch (System.Exception) {
                }
                // Pseudo-columns are built in a second builder and written after all regular
                // columns, so the output order does not follow columnInfo.
                if (!pseudoColumn) {
                    script.uS("    " + BuildColumnElement(columnInfo2, tableInfo.GetTableType(), extraInfo, useIdentifiers, pseudoColumn) + "\r\n");
                }
                else {
                    pseudoColumns.uS("    " + BuildColumnElement(columnInfo2, tableInfo.GetTableType(), extraInfo, useIdentifiers, pseudoColumn) + "\r\n");
                }
            }
            // The root element declared the api, xs and other prefixes, which the column elements
            // rely on for xs:type and other: attributes.
            script.uS(pseudoColumns);
            script.uS("\r\n    <input name=\"Rows@Next\"            desc=\"Identifier for the next page of results. Do not set this value manually.\" />\r\n");
            script.uS("  </api:info>\r\n\r\n");
            // Each setting becomes an api:set element. A name whose value throws a
            // DetailedException keeps the text "NULL". The value is written without HTML encoding.
            if (settings != null) {
                string[] array = settings.dl();
                for (int i = 0; i < array.Length; i++) {
                    string text2 = array[i];
                    // The "NULL" default is overwritten only when settings.uT returns without
                    // throwing.
                    string text3 = "NULL";
                    try {
                        text3 = settings.uT(text2);
                    }
                    catch (DetailedException) {
                    }
                    script.uS("  <api:set attr=\"").uS(Utilities.NormalizeKey(text2, false, true)).uS("\" value=\"").uS(text3).uS("\" />\r\n");
                }
            }
            script.uS(BuildMethodScript("GET", getOperation));
            // GET is written for every table type. POST, MERGE, DELETE and GETDELETED are skipped
            // for a "VIEW" table type in any casing, and each block is also skipped when its
            // operation is empty.
            if (!Utilities.EqualsIgnoreCase(tableInfo.GetTableType(), "VIEW")) {
                script.uS(BuildMethodScript("POST", postOperation));
                script.uS(BuildMethodScript("MERGE", mergeOperation));
                script.uS(BuildMethodScript("DELETE", deleteOperation));
                script.uS(BuildMethodScript("GETDELETED", getDeletedOperation));
            }
            script.uS("</api:script>");
            string result = script.ToString();
            return result;
        }

        /// <summary>
        /// Fills a format with the column name, type name, key, required, size, readonly,
        /// references, description and extra attributes. A pseudo-column is written as an input
        /// element and any other column as an attr element.
        /// </summary>
        private static string BuildColumnElement(EvdeFen.Sql.ColumnInfo columnInfo, string tableType, TextBuilder extraInfo, bool useIdentifiers, bool isPseudoColumn) {
            string typeName = SqlMetadataHelper.MapCodeToTypeName(columnInfo.GetDataType());
            string key = columnInfo.GetIsKey() ? " key=\"true\"" : "";
            string required = " isrequired=\"" + Utilities.FirstNonEmpty(columnInfo.GetExtraInfo("IsRequired"), "") + "\"";
            string text = GetColumnSizeAttributes(columnInfo);
            string text2 = GetReadonlyAttribute(columnInfo, tableType);
            string references = Utilities.IsNullOrEmpty(columnInfo.GetReference()) ? "" : " references=\"" + columnInfo.GetReference() + "\"";
            // The shared extraInfo builder is refilled for this column just before it is formatted
            // into position {8}, so each column carries only its own other: attributes.
            AppendColumnExtraInfo(columnInfo, extraInfo);
            // Attributes {2} to {6} each bring their own leading space or are empty, so missing
            // ones leave no gaps. The isrequired attribute is always present, with an empty value
            // when IsRequired is unset.
            string format = "<" + (isPseudoColumn ? "input" : "attr") + " name=\"{0}\" xs:type=\"{1}\"{2}{3}{4}{5}{6} description=\"{7}\"{8}/>";
            string result = string.Format(format, new object[] {
                useIdentifiers ? Utilities.ToIdentifier(columnInfo.GetColumnName()) : Utilities.NormalizeKey(columnInfo.GetColumnName(), false, true),
                typeName,
                key,
                required,
                text,
                text2,
                references,
                Utilities.EncodeHtml(Utilities.FirstNonEmpty(columnInfo.GetDescription(), "")),
                extraInfo.ToString()
            });
            return result;
        }

        /// <summary>
        /// Codes 12, 5, 6, 3, 11, 10 and 2 get no size attribute at all.
        /// </summary>
        private static string GetColumnSizeAttributes(EvdeFen.Sql.ColumnInfo c) {
            string result = "";
            if (c.GetDataType() == 12 || c.GetDataType() == 5 || c.GetDataType() == 6 || c.GetDataType() == 3 || c.GetDataType() == 11 || c.GetDataType() == 10 || c.GetDataType() == 2) {
                return result;
            }
            // Codes 7, 8 and 15 get precision as columnsize plus a scale attribute, separated by
            // two spaces. Any other code gets columnsize from GetColumnSize: a size of 255 gives
            // columnsize="255".
            result = ((c.GetDataType() != 7 && c.GetDataType() != 8 && c.GetDataType() != 15) ? (" columnsize=\"" + c.GetColumnSize() + "\"") : (" columnsize=\"" + c.GetPrecision() + "\"" + "  scale=\"" + c.GetScale() + "\""));
            return result;
        }

        /// <summary>
        /// Views get no readonly attribute. For every other table type it is always written, as
        /// true or false.
        /// </summary>
        private static string GetReadonlyAttribute(EvdeFen.Sql.ColumnInfo columnInfo, string tableType) {
            string result = "";
            if (!Utilities.EqualsIgnoreCase(tableType, "VIEW")) {
                if (columnInfo.GetIsReadonly()) {
                    result = " readonly=\"true\"";
                }
                else {
                    result = " readonly=\"false\"";
                }
            }
            return result;
        }

        /// <summary>
        /// Only extra-info names starting with "other:" in any casing are written, with the name
        /// lower-cased and the value passed through EncodeHtml. "Other:Label" is therefore written
        /// as other:label.
        /// </summary>
        private static void AppendColumnExtraInfo(EvdeFen.Sql.ColumnInfo columnInfo, TextBuilder builder) {
            builder.U(0);
            string[] list = columnInfo.ListExtraInfoNames();
            for (int i = 0; i < list.Length; i++) {
                string text = list[i];
                // Names outside the other: prefix, such as IsRequired or IsPseudoColumn, are not
                // copied here because the elements handle them separately.
                if (text.ToLower().StartsWith("other:")) {
                    string value = columnInfo.GetExtraInfo(text);
                    builder.uS(" " + text.ToLower() + "=\"" + Utilities.EncodeHtml(value) + "\"");
                }
            }
        }

        /// <summary>
        /// Follows the same rules as AppendColumnExtraInfo, but for the table's extra info. Its
        /// result goes on the api:info element.
        /// </summary>
        private static void AppendTableExtraInfo(EvdeFen.Sql.TableInfo tableInfo, TextBuilder builder) {
            builder.U(0);
            string[] list = tableInfo.ListExtraInfoNames();
            for (int i = 0; i < list.Length; i++) {
                string text = list[i];
                if (text.ToLower().StartsWith("other:")) {
                    string value = tableInfo.GetExtraInfo(text);
                    builder.uS(" " + text.ToLower() + "=\"" + Utilities.EncodeHtml(value) + "\"");
                }
            }
        }

        /// <summary>
        /// Returns an empty string when either argument is null or empty. ("GET", "readItems")
        /// gives an api:script block with method="GET" that calls op="readItems" and then api:push.
        /// </summary>
        private static string BuildMethodScript(string method, string operation) {
            string text = "";
            if (!Utilities.IsNullOrEmpty(method) && !Utilities.IsNullOrEmpty(operation)) {
                text = "\r\n  <api:script method=\"{0}\">\r\n    <api:call op=\"{1}\">\r\n      <api:push/>\r\n    </api:call>\r\n  </api:script>\r\n";
                text = string.Format(text, method, operation);
            }
            return text;
        }

        /// <summary>
        /// Builds "&lt;user connection id&gt;:&lt;query id&gt;", with "0" for either when missing,
        /// so a connection id "7" and no query id give "7:0". The query id also goes to the row's
        /// "iterator@key", but only when row.uT reports that key empty.
        /// </summary>
        public static string BuildIteratorKey(ISchemaEditor context, ResultRow row) {
            EvdeFen.Sql.IDataConnection connection = (EvdeFen.Sql.IDataConnection)context.GetContextObject("connection");
            string text = Utilities.FirstNonEmpty((string)context.GetContextObject("queryid"), "0");
            // An iterator key already in the row is kept, so repeated calls for one row do not
            // replace it.
            if (Utilities.IsNullOrEmpty(row.uT("iterator@key"))) {
                row.Tn("iterator@key", text);
            }
            string result = Utilities.FirstNonEmpty(connection.GetConnectionProperty("_userconnection"), "0") + ":" + text;
            return result;
        }

        /// <summary>
        /// True when an INSERT, UPDATE, DELETE or UPSERT statement carries a SELECT source. A plain
        /// SELECT statement and null both give false.
        /// </summary>
        public static bool HasSelectClause(EvdeFen.Sql.SqlStatement statement) {
            if (statement is EvdeFen.Sql.SqlInsertStatement && ((EvdeFen.Sql.SqlInsertStatement)statement).GetSelect() != null) {
                return true;
            }
            if (statement is EvdeFen.Sql.SqlUpdateStatement && ((EvdeFen.Sql.SqlUpdateStatement)statement).GetSelect() != null) {
                return true;
            }
            if (statement is EvdeFen.Sql.SqlDeleteStatement && ((EvdeFen.Sql.SqlDeleteStatement)statement).GetSelect() != null) {
                return true;
            }
            if (statement is EvdeFen.Sql.SqlUpsertStatement && ((EvdeFen.Sql.SqlUpsertStatement)statement).GetSelect() != null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Schema-only execution applies to stored procedures, and to queries that have no parsed
        /// statement and are not pass-through.
        /// </summary>
        public static bool RequiresSchemaOnly(EvdeFen.Sql.SQLQuery query, ConnectionBase connection) {
            bool flag = IsPassThroughQuery(connection, query);
            // The pass-through test comes first because a pass-through query may also lack a
            // parsed statement, yet it must not be forced into schema-only mode.
            bool result = query.GetQuery().IsStoredProcedure() || (!flag && query.GetQuery().GetStatement() == null);
            return result;
        }

        /// <summary>
        /// Requires command type 1, and then either an offline connection or a parsed pass-through
        /// statement. With any other command type the result is false.
        /// </summary>
        public static bool IsPassThroughQuery(ConnectionBase connection, EvdeFen.Sql.SQLQuery query) {
            bool result = query.GetCommandType() == 1 && (connection.IsOffline() || query.GetQuery().GetStatement() is EvdeFen.Sql.SqlPassThroughStatement);
            return result;
        }

        /// <summary>
        /// Combines the connection's ReplicateTimeCheckColumns setting, empty when unset, with the
        /// configured time-column names joined by commas. The two are resolved for the given table.
        /// </summary>
        public static string[] GetReplicateTimeColumns(EvdeFen.Sql.IDataConnection connection, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ILogger logger) {
            string text = Utilities.FirstNonEmpty(connection.GetConnectionProperty("ReplicateTimeCheckColumns"), "");
            string list = Utilities.JoinValues(",", ProviderConfiguration.OptionBuilder.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.TimeColumns, new string[] { "" }));
            string[] result = CollectTableColumns(connection, table, logger, text, list);
            return result;
        }

        /// <summary>
        /// Catalog and schema fall back to the connection's own when the table leaves them null.
        /// The check list and the time list are each resolved and then concatenated, with check
        /// columns first.
        /// </summary>
        public static string[] CollectTableColumns(EvdeFen.Sql.IDataConnection connection, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ILogger logger, string checkColumns, string timeColumns) {
            string text = table.GetCatalog();
            if (text == null) {
                text = connection.GetCatalogName();
            }
            string text2 = table.GetSchema();
            if (text2 == null) {
                text2 = connection.GetSchemaName();
            }
            string tableName = table.GetName();
            ItemList<string> columns = new ItemList<string>();
            // Both lists are parsed before either is added. Any exception in either parse leaves
            // the result empty and is only logged as a warning, and only when a logger is present.
            try {
                ItemList<string> checkList = ParseTableColumnList(checkColumns, text, text2, tableName, ',');
                ItemList<string> timeList = ParseTableColumnList(timeColumns, text, text2, tableName, ',');
                columns.AddRange(checkList);
                columns.AddRange(timeList);
            }
            catch (System.Exception ex) {
                if (logger != null) {
                    logger.Log(2, "", MessageCatalog.Format("Warning: {0}", new object[] { Utilities.GetExceptionMessage(ex) }));
                }
            }
            string[] result = columns.ToArrayOf(typeof(string));
            return result;
        }

        /// <summary>
        /// Reads entries split by the given separator, with values allowed to be missing. A bare
        /// entry counts as a column for every table, while "table=col1;col2" sets the columns for
        /// that table. When the current table has an entry, its columns replace the bare list
        /// entirely.
        /// </summary>
        private static ItemList<string> ParseTableColumnList(string value, string catalog, string schema, string tableName, char separator) {
            ConnectionStringParser parser = new ConnectionStringParser(value);
            parser.SetAllowMissingValue(true);
            parser.SetPairSeparator(separator);
            ColumnNames entry = parser.ParseNext();

            ItemList<string> result = new ItemList<string>();
            PropertyMap tableColumns = new PropertyMap();
            EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            while (entry != null) {
                // An entry with no value is kept as a column name exactly as written, with no
                // table attached.
                if (entry.Tertiary == null) {
                    result.Add(entry.Primary);
                }
                else {
                    // The table part of an entry is split into its name parts by TokenSkipper.Q.
                    // The parts are then rebuilt through SqlBuilder so that they can be compared
                    // with the current table in one form.
                    string[] array = TokenSkipper.Q(new EvdeFen.Sql.SqlTokenizer(entry.Primary));
                    string text3 = null;
                    string text4 = null;
                    string text5;
                    // A name with one part is a bare table name, two parts are schema and table;
                    // otherwise the first three tokens are read as catalog, schema and table.
                    if (array.Length == 1) {
                        text5 = array[0];
                    }
                    else if (array.Length == 2) {
                        text4 = array[0];
                        text5 = array[1];
                    }
                    else {
                        text3 = array[0];
                        text4 = array[1];
                        text5 = array[2];
                    }
                    // Keys are lower-cased, so table names match regardless of case. A later entry
                    // for the same table replaces the value stored by an earlier one.
                    string key = Utilities.ToLowerInvariant(sqlBuilder.BuildTable(new EvdeFen.Sql.SqlTable(text3, text4, text5)));
                    tableColumns.ReplaceValue(key, entry.Tertiary);
                }
                entry = parser.ParseNext();
            }

            // Lookup tries the most specific form first. For table Orders in schema dbo and
            // catalog Main, the keys built from (Main, dbo, Orders), then (null, dbo, Orders),
            // then (Orders) are tried in that order.
            string key2 = Utilities.ToLowerInvariant(sqlBuilder.BuildTable(new EvdeFen.Sql.SqlTable(catalog, schema, tableName)));
            bool flag = false;
            if (tableColumns.ContainsKey(key2)) {
                flag = true;
            }
            // key2 keeps the form that matched, because the value is read with it below.
            if (!flag) {
                key2 = Utilities.ToLowerInvariant(sqlBuilder.BuildTable(new EvdeFen.Sql.SqlTable(null, schema, tableName)));
                if (tableColumns.ContainsKey(key2)) {
                    flag = true;
                }
            }
            if (!flag) {
                key2 = Utilities.ToLowerInvariant(sqlBuilder.BuildTable(new EvdeFen.Sql.SqlTable(tableName)));
                if (tableColumns.ContainsKey(key2)) {
                    flag = true;
                }
            }
            // A matched value with ';' is split into several columns, so "Updated;Created" gives
            // two. A value with none is a single column, and any bare entries collected earlier
            // are dropped.
            if (flag) {
                ItemList<string> matched = new ItemList<string>();
                string text7 = (string)tableColumns.GetValue(key2);
                // SplitStringOptions may return null, in which case the matched list stays empty
                // and replaces the result anyway.
                if (text7.Contains(";")) {
                    string[] array2 = Utilities.SplitStringOptions(text7, true, ";");
                    if (array2 != null) {
                        for (int i = 0; i < array2.Length; i++) {
                            matched.Add(array2[i]);
                        }
                    }
                }
                else {
                    matched.Add(text7);
                }
                result = matched;
            }
            return result;
        }
    }
}
