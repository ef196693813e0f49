/*
 * Static helpers that sit between parsed SQL statements, connection properties and the HTTP layer.
 * One group converts between CLR types, ADO.NET DbType values and integer data-type codes. A
 * second group walks a parsed WHERE tree for column values and binds query parameters by name or
 * position. A third group copies connection properties onto an IValueNode or into an
 * HttpRequestSettings object. The remaining methods list tables and columns, generate an XML API
 * script describing a table, read per-table replication column lists, parse foreign-key references
 * and hash bytes. Only the TypeNames lookup table is shared state, and it is filled once by the
 * static constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class DataConnectionHelper
	{
		/// <summary>
		/// Maps lowercase type names, with and without an "xs:" prefix, to CLR types. The default
		/// Dictionary comparer is case-sensitive, so a lookup must already be lowercased:
		/// "DateTime" finds nothing while "datetime" does.
		/// </summary>
		static Dictionary<string, Type> TypeNames;

		static DataConnectionHelper()
		{
			// Runs once before any member of the class is first used, so the table is complete
			// before any reader sees it; no entry is added or removed afterwards.
			TypeNames = new Dictionary<string, Type>();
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
			TypeNames["time"] = typeof(TimeSpan);
			TypeNames["xs:time"] = typeof(TimeSpan);
			TypeNames["double"] = typeof(double);
			TypeNames["xs:double"] = typeof(double);
			TypeNames["object"] = typeof(object);
			TypeNames["type"] = typeof(Type);
		}

		/// <summary>
		/// Maps a CLR type to a DbType through its TypeCode. Enums report the TypeCode of their
		/// underlying type, so an enum backed by int yields DbType.Int32; a null type reports
		/// TypeCode.Empty and throws.
		/// </summary>
		public static DbType ToDbType(Type type)
		{
			// TimeSpan is a struct whose TypeCode is Object, so without this check it would fall
			// into the Object case and come back as DbType.Object.
			if (type == typeof(TimeSpan))
			{
				return DbType.Time;
			}
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.SByte:
					return DbType.SByte;
				case TypeCode.UInt16:
					return DbType.UInt16;
				case TypeCode.UInt32:
					return DbType.UInt32;
				case TypeCode.UInt64:
					return DbType.UInt64;
				case TypeCode.Object:
					return DbType.Object;
				case TypeCode.DBNull:
					return DbType.Object;
				case TypeCode.Boolean:
					return DbType.Boolean;
				case TypeCode.Byte:
					return DbType.Byte;
				case TypeCode.Int16:
					return DbType.Int16;
				case TypeCode.Int32:
					return DbType.Int32;
				case TypeCode.Int64:
					return DbType.Int64;
				case TypeCode.Single:
					return DbType.Single;
				case TypeCode.Double:
					return DbType.Double;
				case TypeCode.Decimal:
					return DbType.Decimal;
				case TypeCode.DateTime:
					return DbType.DateTime;
				case TypeCode.String:
					return DbType.String;
				// Empty (a null type), Char and any other code not listed above all end here and
				// raise an exception instead of returning a value.
				case TypeCode.Empty:
				default:
					throw new SystemException(ErrorFactory.Format("Invalid data type", new object[0]));
			}
		}

		/// <summary>
		/// Maps a DbType back to a short type name. Several DbTypes collapse onto one name: SByte,
		/// Int16 and Int32 all give "int", and Byte, UInt16 and UInt32 all give "uint".
		/// </summary>
		public static string ToTypeName(DbType type)
		{
			switch (type)
			{
				case DbType.SByte:
					return "int";
				case DbType.UInt16:
					return "uint";
				case DbType.UInt32:
					return "uint";
				case DbType.UInt64:
					return "ulong";
				case DbType.Boolean:
					return "boolean";
				case DbType.Byte:
					return "uint";
				case DbType.Int16:
					return "int";
				case DbType.Int32:
					return "int";
				case DbType.Int64:
					return "long";
				case DbType.Single:
					return "float";
				case DbType.Double:
					return "double";
				case DbType.Decimal:
					return "decimal";
				case DbType.DateTime:
					return "datetime";
				case DbType.Time:
					return "time";
				// Every DbType not listed above, including Date, Guid, Binary and Object, is
				// reported as "string".
				default:
					return "string";
			}
		}

		/// <summary>
		/// CommandBehavior is a flags enum, so a combined value returns the sum of its bits:
		/// SchemaOnly (2) | KeyInfo (4) gives 6.
		/// </summary>
		public static int CommandBehaviorToInt(CommandBehavior behavior)
		{
			return (int) behavior;
		}

		/// <summary>
		/// Null and empty input return false before any trimming, so the call never dereferences
		/// null.
		/// </summary>
		public static bool IsTruthy(string value)
		{
			if (value == null || value.Length == 0)
			{
				return false;
			}
			// Trimming and lowercasing make " YES " and "True" match, while "on", "2" and a string
			// of only spaces all return false.
			value = value.Trim().ToLower();
			return value.Equals("1") || value.Equals("y") || value.Equals("yes") || value.Equals("true");
		}

		/// <summary>
		/// Turns a connection-string style text into a key/value collection using
		/// ConnectionStringParser, reading one option per ParseNext call until it returns null.
		/// </summary>
		public static ColumnCollection ParseToMap(string text)
		{
			ColumnCollection map = new ColumnCollection();
			ConnectionStringParser parser = new ConnectionStringParser(text);
			ColumnOptions option;
			while ((option = parser.ParseNext()) != null)
			{
				// An option with no Kind is dropped, and for a repeated Kind only the first
				// occurrence is kept. A null Label is stored as an empty string, so every stored
				// value is non-null.
				if (option.Kind != null && !map.ContainsKey(option.Kind))
				{
					map.Put(option.Kind, option.Label == null ? "" : option.Label);
				}
			}
			return map;
		}

		/// <summary>
		/// Copies connection properties onto the node under the node's own key names. Most
		/// properties are copied only when non-empty, so an unset property leaves any value already
		/// on the node in place. Where two steps write the same key, the later step wins.
		/// </summary>
		public static void ApplyConnectionSettings(IValueNode node, IDataConnection connection)
		{
			// Default that is overwritten further down when the UseHTTPKeepAlive property is set,
			// so this line must stay ahead of that copy.
			node.SetValue("usehttpkeepalive", "true");
			node.SetValue("connectionid", connection.GetConnectionProperty("_userconnection"));
			if (connection is IDataSession)
			{
				// Only sessions carry an evaluation engine, so the pool key is set only when the
				// connection is also an IDataSession.
				node.SetValue("connectionpoolkey", ((IDataSession) connection).GetEvaluationEngine().GetAlternateName());
			}
			if (connection.GetDbOption(DbOptions.HttpInBufferSize) != null)
			{
				// The option is read as an object and cast to int, so a non-null value must be a
				// boxed int; the result is written as decimal text.
				node.SetValue("HttpInBufferSize", "" + (int) connection.GetDbOption(DbOptions.HttpInBufferSize));
			}
			// A PageSize already on the node takes priority; the connection value is only used to
			// fill an empty slot.
			if (StringUtil.IsNullOrEmpty(node.GetValue("PageSize")) && !StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("PageSize")))
			{
				node.SetValue("PageSize", connection.GetConnectionProperty("PageSize"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLCert")))
			{
				node.SetValue("SSLCert", connection.GetConnectionProperty("SSLCert"));
			}
			// Writes the same SSLCert key as the step above, so when both SSLCert and
			// SSLServerCert are set, SSLServerCert is the value left on the node.
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLServerCert")))
			{
				node.SetValue("SSLCert", connection.GetConnectionProperty("SSLServerCert"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("Logfile")))
			{
				node.SetValue("Logfile", connection.GetConnectionProperty("Logfile"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("Verbosity")))
			{
				node.SetValue("Verbosity", connection.GetConnectionProperty("Verbosity"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("charset")))
			{
				node.SetValue("charset", connection.GetConnectionProperty("charset"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("FirewallServer")))
			{
				node.SetValue("firewall_server", connection.GetConnectionProperty("FirewallServer"));
			}
			string firewallType = connection.GetConnectionProperty("FirewallType");
			// A FirewallType of "none" in any letter case is treated as unset; any other value is
			// stored in upper case, so "socks5" becomes "SOCKS5".
			if (!StringUtil.IsNullOrEmpty(firewallType) && !firewallType.ToUpper().Equals("NONE"))
			{
				node.SetValue("firewall_type", firewallType.ToUpper());
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("FirewallUser")))
			{
				node.SetValue("firewall_user", connection.GetConnectionProperty("FirewallUser"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("FirewallPassword")))
			{
				node.SetValue("firewall_password", connection.GetConnectionProperty("FirewallPassword"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("FirewallPort")))
			{
				node.SetValue("firewall_port", connection.GetConnectionProperty("FirewallPort"));
			}
			// ProxyAutoDetect and ProxyAuthScheme are stored in upper case, while the other proxy
			// values are copied exactly as given.
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxyAutoDetect")))
			{
				node.SetValue("proxy_auto", connection.GetConnectionProperty("ProxyAutoDetect").ToUpper());
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxyAuthScheme")))
			{
				node.SetValue("proxy_authscheme", connection.GetConnectionProperty("ProxyAuthScheme").ToUpper());
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxySSLType")))
			{
				node.SetValue("proxy_ssltype", connection.GetConnectionProperty("ProxySSLType"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxyServer")))
			{
				node.SetValue("proxy_server", connection.GetConnectionProperty("ProxyServer"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxyUser")))
			{
				node.SetValue("proxy_user", connection.GetConnectionProperty("ProxyUser"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxyPassword")))
			{
				node.SetValue("proxy_password", connection.GetConnectionProperty("ProxyPassword"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxyPort")))
			{
				node.SetValue("proxy_port", connection.GetConnectionProperty("ProxyPort"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ProxyExceptions")))
			{
				node.SetValue("proxy_exceptions", connection.GetConnectionProperty("ProxyExceptions"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("Timeout")))
			{
				node.SetValue("timeout", connection.GetConnectionProperty("Timeout"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("HTTPTestFile")))
			{
				node.SetValue("__httptestfile", connection.GetConnectionProperty("HTTPTestFile"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("GenerateHTTPTestFile")))
			{
				node.SetValue("__genhttptestfile", connection.GetConnectionProperty("GenerateHTTPTestFile"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("GenerateHTTPTestFileParams")))
			{
				node.SetValue("__genhttptestfileparams", connection.GetConnectionProperty("GenerateHTTPTestFileParams"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("UseHTTPLight")))
			{
				node.SetValue("UsePlatformHTTP", connection.GetConnectionProperty("UseHTTPLight"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("UseManagedSecurityAPI")))
			{
				node.SetValue("usemanagedsecurityapi", connection.GetConnectionProperty("UseManagedSecurityAPI"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("UseInternalSecurityAPI")))
			{
				node.SetValue("useinternalsecurityapi", connection.GetConnectionProperty("UseInternalSecurityAPI"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("UseNTLMv1")))
			{
				node.SetValue("usentlmv1", connection.GetConnectionProperty("UseNTLMv1"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("UseHTTPKeepAlive")))
			{
				node.SetValue("usehttpkeepalive", connection.GetConnectionProperty("UseHTTPKeepAlive"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("RecordToFile")))
			{
				node.SetValue("recordtofile", connection.GetConnectionProperty("RecordToFile"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("kerberosspn")))
			{
				node.SetValue("kerberosspn", connection.GetConnectionProperty("kerberosspn"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("kerberostoken")))
			{
				node.SetValue("kerberostoken", connection.GetConnectionProperty("kerberostoken"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("kerberoskeytabfile")))
			{
				node.SetValue("kerberoskeytabfile", connection.GetConnectionProperty("kerberoskeytabfile"));
			}
			// An explicit KerberosTicketCache property wins; the environment variable is consulted
			// only when that property is empty.
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosTicketCache")))
			{
				node.SetValue("KerberosTicketCache", connection.GetConnectionProperty("KerberosTicketCache"));
			}
			else
			{
				string ticketCache = Environment.GetEnvironmentVariable("KRB5CCNAME");
				// The KRB5CCNAME path is used only if it names a file that exists, so a stale or
				// mistyped variable sets nothing on the node.
				if (!StringUtil.IsNullOrEmpty(ticketCache) && StringUtil.FileExists(ticketCache))
				{
					node.SetValue("KerberosTicketCache", ticketCache);
				}
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosKDC")))
			{
				node.SetValue("KerberosKDC", connection.GetConnectionProperty("KerberosKDC"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosRealm")))
			{
				node.SetValue("KerberosRealm", connection.GetConnectionProperty("KerberosRealm"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosServiceKDC")))
			{
				node.SetValue("KerberosServiceKDC", connection.GetConnectionProperty("KerberosServiceKDC"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosServiceRealm")))
			{
				node.SetValue("KerberosServiceRealm", connection.GetConnectionProperty("KerberosServiceRealm"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosUseTCP")))
			{
				node.SetValue("KerberosUseTCP", connection.GetConnectionProperty("KerberosUseTCP"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("OAuthTokenLeaseTime")))
			{
				node.SetValue("OAuthTokenLeaseTime", connection.GetConnectionProperty("OAuthTokenLeaseTime"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("webservertimeout")))
			{
				node.SetValue("webservertimeout", connection.GetConnectionProperty("webservertimeout"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLClientCertType")))
			{
				node.SetValue("SSLClientCertType", connection.GetConnectionProperty("SSLClientCertType"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLClientCert")))
			{
				node.SetValue("SSLClientCert", connection.GetConnectionProperty("SSLClientCert"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLClientCertPassword")))
			{
				node.SetValue("SSLClientCertPassword", connection.GetConnectionProperty("SSLClientCertPassword"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLClientCertSubject")))
			{
				node.SetValue("SSLClientCertSubject", connection.GetConnectionProperty("SSLClientCertSubject"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SupportEnhancedSQL")))
			{
				node.SetValue("SupportEnhancedSQL", connection.GetConnectionProperty("SupportEnhancedSQL"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ReturnCatalog")))
			{
				node.SetValue("ReturnCatalog", connection.GetConnectionProperty("ReturnCatalog"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("ReturnSchema")))
			{
				node.SetValue("ReturnSchema", connection.GetConnectionProperty("ReturnSchema"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("cookies")))
			{
				// Cookies are split into separate name and value entries rather than copied as one
				// string.
				ApplyCookies(connection.GetConnectionProperty("cookies"), node);
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("OEMOAuthSuccess")))
			{
				node.SetValue("OEMOAuthSuccess", connection.GetConnectionProperty("OEMOAuthSuccess"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("OEMOAuthFailure")))
			{
				node.SetValue("OEMOAuthFailure", connection.GetConnectionProperty("OEMOAuthFailure"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("UserAgent")))
			{
				node.SetValue("UserAgent", connection.GetConnectionProperty("UserAgent"));
			}
			// Passes through every property whose name starts with "intconfig"; the prefix test is
			// case-sensitive, so a name spelled "IntConfig..." in that exact case is not picked up
			// here.
			RecordList<string> propertyNames = connection.ListConnectionPropertyNames();
			using (ItemEnumerator<string> names = propertyNames.CreateEnumerator())
			{
				while (names.MoveNext())
				{
					string propertyName = names.Current;
					if (propertyName != null && propertyName.StartsWith("intconfig"))
					{
						// "IntConfig" has the same nine characters as the prefix tested above, so
						// this strips the prefix: "intconfigfoo" gives "foo".
						string configName = StringUtil2.Substring(propertyName, "IntConfig".Length);
						string configValue = connection.GetConnectionProperty(propertyName);
						// A property named exactly "intconfig", or one whose value is empty,
						// aborts the whole method with an exception instead of being skipped.
						if (StringUtil.IsNullOrEmpty(configName) || StringUtil.IsNullOrEmpty(configValue))
						{
							throw new LogException("Connection Exception", "Internal config name and value cannot be empty.");
						}
						// Each internal setting is written as one "name=value" string under the
						// same key, one write per matching property.
						node.SetValue("internalconfig#", configName + "=" + configValue);
					}
				}
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("RetryStatusCodes")))
			{
				node.SetValue("RetryStatusCodes", connection.GetConnectionProperty("RetryStatusCodes"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KeyNotFoundStatusCodes")))
			{
				node.SetValue("KeyNotFoundStatusCodes", connection.GetConnectionProperty("KeyNotFoundStatusCodes"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("PlatformErrors")))
			{
				node.SetValue("PlatformErrors", connection.GetConnectionProperty("PlatformErrors"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("customheaders")))
			{
				// Header lines may be separated by real newlines or by the four literal characters
				// backslash r backslash n; both are turned into "\n" before splitting.
				string[] headers = StringUtil.Split(StringUtil.Replace(connection.GetConnectionProperty("customheaders"), "\\r\\n", "\n"), '\n');
				for (int index = 0; index < headers.Length; index++)
				{
					headers[index] = headers[index].Replace("\r", "");
					// A line is used only if it has a colon after at least one character and
					// something after the colon: "X:" and ":v" are skipped.
					int colon = headers[index].IndexOf(':');
					if (colon > 0 && headers[index].Length > colon + 1)
					{
						node.SetValue("header:name#", headers[index].Substring(0, colon));
						// Exactly one space after the colon is dropped: "Accept: text/plain" gives
						// name "Accept" and value "text/plain", while "Accept:  a" keeps one
						// leading space.
						if (headers[index][colon + 1] == ' ')
						{
							colon++;
						}
						node.SetValue("header:value#", headers[index].Substring(colon + 1));
					}
				}
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("customurlparams")))
			{
				node.SetValue("customurlparams", connection.GetConnectionProperty("customurlparams"));
			}
			// Builds a comma-separated list of secret property names followed by password property
			// names. It is written even when both lists are empty, in which case the value is an
			// empty string.
			SqlTextBuilder sensitiveParams = new SqlTextBuilder();
			foreach (string secretName in ProviderConfig.GetSecretProperties())
			{
				if (sensitiveParams.Length() > 0)
				{
					sensitiveParams.Append(",");
				}
				sensitiveParams.Append(secretName);
			}
			foreach (string passwordName in ProviderConfig.GetPasswordProperties())
			{
				if (sensitiveParams.Length() > 0)
				{
					sensitiveParams.Append(",");
				}
				sensitiveParams.Append(passwordName);
			}
			node.SetValue("sensitiveurlparams", sensitiveParams.ToString());
			string application = connection.GetConnectionProperty("CDataApp");
			// Sets a flag on the node only when the application property equals one of four fixed
			// names, compared ignoring case; a null or other value leaves the flag unset.
			if (StringUtil.EqualsIgnoreCase(application, "CloudHub") || StringUtil.EqualsIgnoreCase(application, "DataSync") || StringUtil.EqualsIgnoreCase(application, "ArcESB") || StringUtil.EqualsIgnoreCase(application, "APIServer"))
			{
				node.SetValue("IsCDataApp", "true");
			}
		}

		/// <summary>
		/// Parses a "name=value; name=value" string and hands each pair to SetCookie together with
		/// its position in the split array.
		/// </summary>
		public static void ApplyCookies(string cookieText, IValueNode node)
		{
			string[] cookies = StringUtil.Split(cookieText, ';');
			for (int index = 0; index < cookies.Length; index++)
			{
				string cookie = cookies[index].Trim();
				// Pieces without an equals sign are skipped, but they still use up an index: in
				// "a=1;b;c=3" the cookie c is passed index 2.
				if (cookie.IndexOf('=') > -1)
				{
					// The name is everything before the first equals sign and may be empty if the
					// piece starts with "="; further equals signs stay inside the value.
					string name = StringUtil2.Substring(cookie, 0, cookie.IndexOf('='));
					string value = "";
					// When the equals sign is the last character, as in "a=", the value stays the
					// empty string.
					if (cookie.IndexOf('=') < cookie.Length - 1)
					{
						value = StringUtil2.Substring(cookie, cookie.IndexOf('=') + 1);
					}
					SetCookie(node, name, value, index);
				}
			}
		}

		/// <summary>
		/// ApplyCookies always passes an index of zero or more, so in its path the cookie is
		/// inserted at that position; the else branch runs only for a negative index.
		/// </summary>
		static void SetCookie(IValueNode node, string name, string value, int index)
		{
			if (index > -1)
			{
				node.InsertValue("cookiename", name, index);
				node.InsertValue("cookievalue", value, index);
			}
			else
			{
				node.SetValue("cookiename#", name);
				node.SetValue("cookievalue#", value);
			}
		}

		/// <summary>
		/// Collects every right-hand value compared against the named column anywhere in the
		/// condition tree. Returns null for a null condition and an empty array when nothing
		/// matches.
		/// </summary>
		internal static SqlExpression[] FindInValues(SqlConditionNode condition, string columnName)
		{
			if (condition == null)
			{
				return null;
			}
			// The list is used as a queue: TakeAt(0) removes the oldest entry, so the tree is
			// walked breadth-first and values come out level by level.
			GrowList<SqlExpression> pending = new GrowList<SqlExpression>();
			pending.Add(condition);
			RecordList<SqlExpression> values = new RecordList<SqlExpression>();
			while (pending.ItemCount() > 0)
			{
				SqlExpression expression = pending.TakeAt(0);
				if (expression is SqlCriteria)
				{
					SqlCriteria criteria = (SqlCriteria) expression;
					// Only a plain column on the left side counts; a criterion written as
					// value-then-column is not matched.
					if (criteria.GetLeft() is SqlGeneralColumn && ((SqlColumn) criteria.GetLeft()).Equals(columnName))
					{
						if (criteria.GetOperator() == ComparisonType.IN)
						{
							// For IN the right side is cast to SqlExpressionList, so an IN
							// criterion must carry an expression list there. "col IN (1, 2, 3)"
							// adds three values.
							SqlExpression[] items = ((SqlExpressionList) criteria.GetRight()).GetExprList();
							for (int index = 0; index < items.Length; index++)
							{
								values.Add(items[index]);
							}
						}
						else
						{
							// Any other operator, not only equality, contributes its right side as
							// a single value; "col > 5" adds 5.
							values.Add(criteria.GetRight());
						}
					}
				}
				else if (expression is SqlCondition)
				{
					SqlCondition compound = (SqlCondition) expression;
					pending.Add(compound.GetLeft());
					pending.Add(compound.GetRight());
				}
			}
			return values.ToArray();
		}

		/// <summary>
		/// Returns the right side of the first criterion on the named column found in breadth-first
		/// order, or null. With likeOnly set, only LIKE criteria count; otherwise any operator
		/// matches.
		/// </summary>
		public static SqlExpression FindEqualityValue(SqlConditionNode condition, string columnName, bool likeOnly)
		{
			if (condition == null)
			{
				return null;
			}
			GrowList<SqlExpression> pending = new GrowList<SqlExpression>();
			pending.Add(condition);
			while (pending.ItemCount() > 0)
			{
				SqlExpression expression = pending.TakeAt(0);
				if (expression is SqlCriteria)
				{
					SqlCriteria criteria = (SqlCriteria) expression;
					if (criteria.GetLeft() is SqlGeneralColumn && ((SqlColumn) criteria.GetLeft()).Equals(columnName) && (!likeOnly || criteria.GetOperator() == ComparisonType.LIKE))
					{
						return criteria.GetRight();
					}
				}
				else if (expression is SqlCondition)
				{
					SqlCondition compound = (SqlCondition) expression;
					pending.Add(compound.GetLeft());
					pending.Add(compound.GetRight());
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the parameter whose name matches the expression's parameter name, scanning in
		/// collection order and returning the first match, or null.
		/// </summary>
		public static QueryParameter FindParameterByExpression(QueryParameterCollection parameters, SqlValueExpression expression)
		{
			int count = parameters.Size();
			for (int index = 0; index < count; index++)
			{
				QueryParameter parameter = parameters.Get(index);
				string name = expression.GetParameterName();
				// A leading '@' on the expression name is skipped before comparing, but only when
				// something follows it; the parameter's own name is compared from its first
				// character, so "@id" matches a parameter stored as "id" but not one stored as
				// "@id".
				if (name.Length > 1 && '@' == name[0])
				{
					if (StringUtil.EqualsFrom(name, 1, parameter.GetName(), 0))
					{
						return parameter;
					}
				}
				else if (StringUtil.EqualsFrom(name, 0, parameter.GetName(), 0))
				{
					return parameter;
				}
			}
			return null;
		}

		/// <summary>
		/// Gives each parameter placeholder in the parsed statement a concrete SqlValue. Returns
		/// without work when there is no parser, statement or parameter list, and throws when a
		/// placeholder cannot be matched.
		/// </summary>
		public static void BindStatementParameters(SqlParser parser, QueryParameterCollection parameters, SourceDataTimeFormats formats)
		{
			if (parser == null || parser.GetStatement() == null)
			{
				return;
			}
			SqlCollection<SqlValueExpression> parameterList = parser.GetStatement().GetParameterList();
			if (parameterList == null)
			{
				return;
			}
			// Procedure calls and EXEC statements bind by position: the first placeholder takes
			// parameter 0, the second parameter 1, and so on, ignoring names.
			if (parser.GetCallable() != null || parser.GetExec() != null)
			{
				int position = 0;
				foreach (SqlValueExpression expression in parameterList)
				{
					if (expression.IsParameter())
					{
						QueryParameter parameter = GetParameterAt(parameters, position);
						if (parameter == null)
						{
							throw new LogException("CDataStatement", ErrorFactory.Format("Unable to bind the parameter: {0}.", new object[] { expression.GetParameterName() }));
						}
						expression.UpdateValue(new SqlValue(parameter.GetDataType(), parameter.GetOriginalValue(), formats));
						// The position advances only for placeholders, so non-parameter entries in
						// the list do not use up a parameter slot.
						position++;
					}
				}
			}
			else
			{
				// All other statements bind by name through FindParameterByName, so the order of
				// the parameter collection does not matter and one parameter can fill several
				// placeholders with the same name.
				foreach (SqlValueExpression expression in parameterList)
				{
					if (expression.IsParameter())
					{
						QueryParameter parameter = FindParameterByName(parameters, expression.GetParameterName());
						if (parameter == null)
						{
							throw new LogException("CDataStatement", ErrorFactory.Format("Unable to bind the parameter: {0}.", new object[] { expression.GetParameterName() }));
						}
						expression.UpdateValue(new SqlValue(parameter.GetDataType(), parameter.GetOriginalValue(), formats));
					}
				}
			}
		}

		/// <summary>
		/// Result sets that cannot report a count return 0, which a caller cannot tell apart from
		/// an empty result.
		/// </summary>
		public static long GetRecordCount(IResultSet resultSet)
		{
			if (resultSet is IRowCounter)
			{
				return ((IRowCounter) resultSet).GetCount();
			}
			return 0L;
		}

		/// <summary>
		/// startTime must come from Clock.CurrentTimeMillis so the elapsed time is in milliseconds:
		/// a start of 1000 read again at 1250 logs 250 ms.
		/// </summary>
		public static void LogPageResult(DataConnection connection, string nextPage, long resultCount, long startTime)
		{
			SqlTextBuilder message = new SqlTextBuilder();
			message.Append(LogMessages.Format("Page successful: {0} results ({1} ms)", new object[] { resultCount, Clock.CurrentTimeMillis() - startTime }));
			if (nextPage != null)
			{
				// The next-page token is added only when there is one; a null token means the last
				// page.
				message.Append(" ").Append(LogMessages.Format("NextPage: [{0}]", new object[] { nextPage }));
			}
			connection.WriteLog(message.ToString(), 2, "EXEC", "Page  ");
		}

		/// <summary>
		/// Writes one log line for an executed statement: the original SQL text, a schema-only note
		/// when the mode flag is set, and either a result count with elapsed time or elapsed time
		/// alone.
		/// </summary>
		public static void LogQueryResult(IDataSession session, SqlParser parser, int mode, long resultCount, long startTime)
		{
			SqlTextBuilder message = new SqlTextBuilder();
			message.Append(LogMessages.Format("Executed query: [{0}]", new object[] { parser.GetOriginal() }));
			if (ConnectionModeFlags.HasFlagTwo(mode))
			{
				message.Append(" ").Append(LogMessages.Format("Mode: [Schema Only]", new object[0]));
			}
			bool isSelect = parser.GetSelect() != null;
			// A count is logged only for SELECT statements with a non-negative count; a negative
			// count falls back to the time-only message.
			if (isSelect && resultCount >= 0L)
			{
				message.Append(" ").Append(LogMessages.Format("Success: {0} results ({1} ms)", new object[] { resultCount, Clock.CurrentTimeMillis() - startTime }));
			}
			else
			{
				message.Append(" ").Append(LogMessages.Format("Success: ({0} ms)", new object[] { Clock.CurrentTimeMillis() - startTime }));
			}
			session.WriteLog(message.ToString(), 1, "EXEC", "Messag");
		}

		public static QueryParameter FindParameterByName(QueryParameterCollection parameters, string name)
		{
			for (int index = 0; index < parameters.Size(); index++)
			{
				QueryParameter parameter = parameters.Get(index);
				if (parameter != null)
				{
					int nameOffset = name.StartsWith("@") ? 1 : 0;
					string parameterName = parameter.GetName();
					int parameterOffset = parameterName.StartsWith("@") ? 1 : 0;
					if (StringUtil.EqualsFrom(name, nameOffset, parameterName, parameterOffset))
					{
						return parameter;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null when the collection is null or the index is at or past its size.
		/// </summary>
		public static QueryParameter GetParameterAt(QueryParameterCollection parameters, int index)
		{
			if (parameters == null || index >= parameters.Size())
			{
				return null;
			}
			return parameters.Get(index);
		}

		/// <summary>
		/// Adds up the UTF-16 code units of the text and returns the sum as decimal text: "ab"
		/// gives 97 + 98 = "195". A long total cannot overflow for any string length .NET allows.
		/// </summary>
		public static string ComputeCharSum(string text)
		{
			long sum = 0L;
			for (int index = 0; index < text.Length; index++)
			{
				sum += (int) text[index];
			}
			return "" + sum;
		}

		/// <summary>
		/// Builds a column name from a formula, its parameters and any nested formulas, joined with
		/// underscores. A name longer than 15 characters is replaced by "rsbexpr" plus its
		/// character sum.
		/// </summary>
		public static string BuildFormulaColumnName(SqlFormulaColumn formula)
		{
			SqlTextBuilder builder = new SqlTextBuilder();
			AppendFormulaParts(formula, builder);
			string name = builder.ToString();
			// A 16-character name becomes "rsbexpr" followed by its character sum. Names made of
			// the same characters in any order give the same sum.
			if (name.Length > 15)
			{
				name = "rsbexpr" + ComputeCharSum(name);
			}
			return name;
		}

		/// <summary>
		/// Appends one formula and, recursively, its nested formulas to the shared builder. Because
		/// the separator depends on the builder already having text, a nested formula is joined
		/// with "_" just like a plain argument.
		/// </summary>
		private static void AppendFormulaParts(SqlFormulaColumn formula, SqlTextBuilder builder)
		{
			if (builder.Length() > 0)
			{
				builder.Append("_");
			}
			builder.Append(formula.GetColumnName());
			foreach (SqlExpression parameter in formula.GetParameters())
			{
				if (parameter is SqlFormulaColumn)
				{
					AppendFormulaParts((SqlFormulaColumn) parameter, builder);
				}
				else if (!(parameter is SqlWildcardColumn))
				{
					string part = "";
					if (parameter is SqlColumn)
					{
						part = ((SqlColumn) parameter).GetColumnName();
					}
					else
					{
						// A literal or expression is evaluated to text. If evaluation throws, the
						// part stays empty and a bare "_" plus the sanitized empty string is still
						// appended.
						try
						{
							part = parameter.Evaluate().GetValueAsString("");
						}
						catch (Exception)
						{
						}
					}
					builder.Append("_" + SanitizePart(part));
				}
			}
		}

		/// <summary>
		/// Passes the argument text through StringUtil.ToIdentifier before it becomes part of a
		/// generated column name.
		/// </summary>
		static string SanitizePart(string part)
		{
			return StringUtil.ToIdentifier(part);
		}

		/// <summary>
		/// Only boxed numeric primitives and decimal count; char, bool, numeric strings and null
		/// all return false.
		/// </summary>
		public static bool IsNumeric(object value)
		{
			return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is float || value is double || value is decimal;
		}

		/// <summary>
		/// Any parse failure, including null, empty or out-of-range text, becomes a LogException
		/// that names the value and keeps the original exception as its inner exception.
		/// </summary>
		public static int ParseIntOrThrow(string value)
		{
			try
			{
				return int.Parse(value);
			}
			catch (Exception ex)
			{
				throw new LogException("mirorel:parseint", ErrorFactory.Format("The value {0} is not a valid integer.", new object[] { value }), ex);
			}
		}

		/// <summary>
		/// Groups the integer data-type codes into four SqlValueType families. Codes 1, 13 and 16
		/// are listed with STRING but give the same result as any unlisted code.
		/// </summary>
		public static SqlValueType ToSqlValueType(int dataType)
		{
			switch (dataType)
			{
				case 3:
					return SqlValueType.BOOLEAN;
				case 2:
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
					return SqlValueType.NUMBER;
				case 5:
				case 6:
				case 17:
					return SqlValueType.DATETIME;
				case 1:
				case 13:
				case 16:
					return SqlValueType.STRING;
				default:
					return SqlValueType.STRING;
			}
		}

		/// <summary>
		/// Drops select-list columns whose names already appear in the given column set, compared
		/// ignoring case. A null column set, a SELECT *, a query without a select list or a query
		/// with nothing to drop returns the same query object.
		/// </summary>
		public static SQLQuery RemoveDuplicateColumns(SQLQuery query, ColumnInfoCollection columns)
		{
			if (columns != null)
			{
				SqlParser parser = query.GetQuery();
				if (parser.GetSelect() != null && !parser.GetSelect().IsAsteriskQuery() && parser.GetSelect().GetColumns() != null)
				{
					SqlCollection<SqlColumn> selected = parser.GetSelect().GetColumns();
					SqlCollection<SqlColumn> remaining = new SqlCollection<SqlColumn>();
					foreach (SqlColumn column in selected)
					{
						bool found = false;
						// A linear scan over the column set for every selected column, so the cost
						// grows with the product of both counts.
						for (int index = 0; index < columns.Count(); index++)
						{
							if (StringUtil.EqualsIgnoreCase(columns.ColumnAt(index).GetColumnName(), column.GetColumnName()))
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							remaining.Add(column);
						}
					}
					// A new query is built only when at least one column was removed; if every
					// column matched, the new select list is empty.
					if (selected.Size() != remaining.Size())
					{
						// The trimmed list is set on a clone, not on the caller's parser. The
						// command type, query id, batch id and settings are copied over.
						SqlParser cloned = (SqlParser) parser.Clone();
						cloned.GetSelect().SetColumns(remaining);
						SQLQuery result = new SQLQuery(cloned, query.GetCommandType(), query.GetQueryId(), query.GetBatchId());
						result.SetSettings(query.GetSettings());
						return result;
					}
				}
			}
			return query;
		}

		/// <summary>
		/// Maps integer data-type codes to DbType: for example 3 gives Boolean, 11 Int32, 12 Int64
		/// and 17 Time. Codes 2 and 10 both give Int16, 8 and 15 both give Double, and every
		/// unlisted code gives String.
		/// </summary>
		public static DbType ToDbTypeFromCode(int dataType)
		{
			switch (dataType)
			{
				case 3:
					return DbType.Boolean;
				case 7:
					return DbType.Decimal;
				case 8:
				case 15:
					return DbType.Double;
				case 2:
				case 10:
					return DbType.Int16;
				case 11:
					return DbType.Int32;
				case 12:
					return DbType.Int64;
				case 5:
					return DbType.Date;
				case 6:
					return DbType.DateTime;
				case 17:
					return DbType.Time;
				case 13:
					return DbType.Object;
				default:
					return DbType.String;
			}
		}

		/// <summary>
		/// Any exception from the connection becomes a LogException carrying its message. A null or
		/// empty result also throws, so callers always receive at least one column.
		/// </summary>
		public static ColumnInfo[] ListColumnsOrThrow(IDataConnection connection, string catalog, string schema, string table)
		{
			ColumnInfo[] columns = null;
			try
			{
				columns = connection.GetColumns(catalog, schema, table);
			}
			catch (Exception ex)
			{
				throw new LogException("ListColumns", StringUtil.GetMessage(ex), ex);
			}
			if (columns == null || columns.Length == 0)
			{
				throw ErrorFactory.Create("ListColumns", "A table could not be found that matches {0}.", new object[] { table });
			}
			return columns;
		}

		/// <summary>
		/// Wraps the column array in a ColumnInfoCollection and inherits ListColumnsOrThrow's
		/// failure cases.
		/// </summary>
		public static ColumnInfoCollection ListColumnSet(IDataConnection connection, string catalog, string schema, string table)
		{
			return new ColumnInfoCollection(ListColumnsOrThrow(connection, catalog, schema, table));
		}

		/// <summary>
		/// Looks up exactly one table or view by name and throws when none or both kinds match.
		/// With keepAll false, rows whose column 1001 holds an empty string are removed before the
		/// name check.
		/// </summary>
		public static TableInfo ListTableInfo(IDataConnection connection, string catalog, string schema, string table, bool includeViews, bool keepAll)
		{
			TableInfoCollection tables = new TableInfoCollection();
			TableInfoCollection views = new TableInfoCollection();
			// DataConnection provides its own row listings. On that path every match, views
			// included, lands in tables and views stays empty, so the "both kinds" check below
			// cannot fire there.
			if (connection is DataConnection)
			{
				DataConnection dataConnection = (DataConnection) connection;
				if (includeViews)
				{
					// With views requested, one call returns tables and views together; otherwise
					// only tables are listed.
					tables = dataConnection.GetAllTableRows(catalog, schema, table, true);
					if (!keepAll)
					{
						tables.RemoveByColumn(1001, "");
					}
				}
				else
				{
					tables = dataConnection.GetTableRows(catalog, schema, table);
					if (!keepAll)
					{
						tables.RemoveByColumn(1001, "");
					}
				}
			}
			else
			{
				// Other connections list tables and views separately. Views are fetched only when
				// requested, and a failure in either call is rethrown as a LogException.
				try
				{
					tables = new TableInfoCollection(connection.GetTables(catalog, schema, table));
					views = includeViews ? new TableInfoCollection(connection.GetViews(catalog, schema, table)) : new TableInfoCollection();
				}
				catch (Exception ex)
				{
					throw new LogException("ListTables", StringUtil.GetMessage(ex), ex);
				}
			}
			// A view counts as a match only when views were requested.
			if (!tables.ContainsName(table) && !(includeViews && views.ContainsName(table)))
			{
				throw ErrorFactory.Create("ListTables", "A table could not be found that matches {0}.", new object[] { table });
			}
			// A name found among both tables and views is ambiguous and rejected instead of
			// returning either one.
			if (tables.ContainsName(table) && views.ContainsName(table))
			{
				throw ErrorFactory.Create("ListTables", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { table });
			}
			if (tables.ContainsName(table))
			{
				return tables.GetByName2(table);
			}
			return views.GetByName2(table);
		}

		/// <summary>
		/// Empty or null names pass through unchanged. rawNames gives an identifier form; otherwise
		/// the name is XML-encoded.
		/// </summary>
		static string EncodeName(bool rawNames, string name)
		{
			if (StringUtil.IsNullOrEmpty(name))
			{
				return name;
			}
			return rawNames ? StringUtil.ToIdentifier(name) : StringUtil.XmlEncode(name, false, true);
		}

		/// <summary>
		/// Builds an XML script describing a table. It contains an info element with one attr line
		/// per column and one input line per pseudo column, set elements for the input values, and
		/// one method block per non-empty operation. Columns are padded so attributes line up
		/// vertically across lines.
		/// </summary>
		public static string BuildApiScript(TableInfo table, ColumnInfo[] columns, IValueNode inputs, string getOperation, string postOperation, string mergeOperation, string deleteOperation, string getDeletedOperation, bool rawNames)
		{
			// Catalog, schema and table names are encoded once here and reused, so every place in
			// the script that shows them uses the same encoding.
			string catalog = EncodeName(rawNames, table.GetCatalogName());
			string schema = EncodeName(rawNames, table.GetSchemaName());
			string tableName = EncodeName(rawNames, table.GetTableName());
			SqlTextBuilder extraAttributes = new SqlTextBuilder();
			// Table-level extra info whose name starts with "other:" becomes extra attributes on
			// the info element.
			AppendTableExtraInfo(table, extraAttributes);
			if (extraAttributes.Length() > 0)
			{
				extraAttributes.Append(" ");
			}
			extraAttributes.Append(" other:version=\"").Append("20").Append("\"");
			// Starting capacity is 200 characters per column; the text can still grow past it.
			SqlTextBuilder script = new SqlTextBuilder(columns.Length * 200);
			script.Append("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.cdata.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/ns?v1\">\r\n");
			script.Append("  <api:info title=\"" + tableName + "\" ");
			if (!StringUtil.IsNullOrEmpty(catalog))
			{
				script.Append("other:catalog=\"" + catalog + "\" ");
			}
			if (!StringUtil.IsNullOrEmpty(schema))
			{
				script.Append("other:schema=\"" + schema + "\" ");
			}
			script.Append("description=\"" + StringUtil.EscapeXml(table.GetRemark()) + "\"" + extraAttributes.ToString() + ">\r\n");
			TypedHashtable<string, int> widths = new TypedHashtable<string, int>();
			RecordList<TypedHashtable<string, string>> attributeRows = new RecordList<TypedHashtable<string, string>>();
			RecordList<TypedHashtable<string, string>> inputRows = new RecordList<TypedHashtable<string, string>>();
			foreach (ColumnInfo column in columns)
			{
				bool isPseudoColumn = false;
				try
				{
					// IsPseudoColumn is read as a boolean defaulting to false. If reading it
					// throws, the column is treated as a regular attr.
					isPseudoColumn = StringUtil.ToBool(column.GetExtraInfo("IsPseudoColumn"), false);
				}
				catch (Exception)
				{
				}
				if (isPseudoColumn)
				{
					// Both lists are filled through the same widths table, so attr and input lines
					// share one set of column widths and line up with each other.
					inputRows.Add(BuildColumnAttributes(widths, column, table.GetTableType(), rawNames));
				}
				else
				{
					attributeRows.Add(BuildColumnAttributes(widths, column, table.GetTableType(), rawNames));
				}
			}
			// The ten standard attributes always come first in this order, followed by any extra
			// keys found in widths, such as "other:" attributes, in the hashtable's key order.
			RecordList<string> attributeNames = new RecordList<string>();
			attributeNames.Add("name");
			attributeNames.Add("xs:type");
			attributeNames.Add("key");
			attributeNames.Add("isrequired");
			attributeNames.Add("columnsize");
			attributeNames.Add("precision");
			attributeNames.Add("scale");
			attributeNames.Add("readonly");
			attributeNames.Add("references");
			attributeNames.Add("description");
			IValueSource keys = widths.GetKeyList();
			while (keys.MoveNext())
			{
				string key = (string) keys.GetCurrent();
				if (!attributeNames.Contains(key))
				{
					attributeNames.Add(key);
				}
			}
			// Three spaces separate the widest value of one attribute from the start of the next.
			int padding = 3;
			for (int index = 0; index < attributeRows.CountItems(); index++)
			{
				script.Append(RenderColumnLine(padding, widths, attributeNames, attributeRows.GetAt(index), false));
			}
			// Input lines are written after a blank line and only if at least one pseudo column
			// exists.
			if (inputRows.CountItems() > 0)
			{
				script.Append("\r\n");
				for (int index = 0; index < inputRows.CountItems(); index++)
				{
					script.Append(RenderColumnLine(padding, widths, attributeNames, inputRows.GetAt(index), true));
				}
			}
			script.Append("  </api:info>\r\n\r\n");
			if (inputs != null)
			{
				string[] inputNames = inputs.GetNames();
				foreach (string inputName in inputNames)
				{
					// If reading an input value throws a LogException, the literal text NULL is
					// written instead.
					string inputValue = "NULL";
					try
					{
						inputValue = inputs.GetValue(inputName);
					}
					catch (LogException)
					{
					}
					// The input name is XML-encoded but the value is appended exactly as returned,
					// so any quotes or markup in it go into the script unchanged.
					script.Append("  <api:set attr=\"").Append(StringUtil.XmlEncode(inputName, false, true)).Append("\" value=\"").Append(inputValue).Append("\" />\r\n");
				}
			}
			// GET is written for every table type; an empty operation string produces no block.
			script.Append(BuildMethodScript("GET", getOperation));
			// Views get only the GET block. Other table types also get POST, MERGE, DELETE and
			// GETDELETED, each only when its operation string is non-empty.
			if (!StringUtil.EqualsIgnoreCase(table.GetTableType(), "VIEW"))
			{
				script.Append(BuildMethodScript("POST", postOperation));
				script.Append(BuildMethodScript("MERGE", mergeOperation));
				script.Append(BuildMethodScript("DELETE", deleteOperation));
				script.Append(BuildMethodScript("GETDELETED", getDeletedOperation));
			}
			script.Append("</api:script>");
			return script.ToString();
		}

		/// <summary>
		/// Builds the attributes for one column as fully rendered name="value" strings keyed by
		/// attribute name, and widens the shared widths table as it goes.
		/// </summary>
		private static TypedHashtable<string, string> BuildColumnAttributes(TypedHashtable<string, int> widths, ColumnInfo column, string tableType, bool rawNames)
		{
			TypedHashtable<string, string> attributes = new TypedHashtable<string, string>();
			string name = "name";
			// rawNames chooses between an identifier form and an XML-encoded form of the column
			// name, matching EncodeName's rule for table names.
			string value = rawNames ? StringUtil.ToIdentifier(column.GetColumnName()) : StringUtil.XmlEncode(column.GetColumnName(), false, true);
			// name, xs:type and description are always written even when empty; the other standard
			// attributes are written only when they have a value.
			AddAttribute(widths, attributes, name, value, true);
			name = "xs:type";
			value = SqlSchemaHelper.GetDataTypeName(column.GetDataType());
			AddAttribute(widths, attributes, name, value, true);
			name = "key";
			value = column.GetIsKey() ? "true" : "";
			AddAttribute(widths, attributes, name, value, false);
			name = "isrequired";
			value = StringUtil.DefaultIfEmpty(column.GetExtraInfo("IsRequired"), "");
			AddAttribute(widths, attributes, name, value, false);
			// Which of columnsize, precision and scale are filled depends on the data-type code;
			// unfilled entries are empty and so omitted.
			string[] sizes = GetSizeAttributes(column);
			name = "columnsize";
			value = sizes[0];
			AddAttribute(widths, attributes, name, value, false);
			name = "precision";
			value = sizes[1];
			AddAttribute(widths, attributes, name, value, false);
			name = "scale";
			value = sizes[2];
			AddAttribute(widths, attributes, name, value, false);
			name = "readonly";
			value = GetReadonlyValue(column, tableType);
			AddAttribute(widths, attributes, name, value, false);
			name = "references";
			value = StringUtil.DefaultIfEmpty(column.GetReference(), "");
			AddAttribute(widths, attributes, name, value, false);
			name = "description";
			value = StringUtil.EscapeXml(StringUtil.DefaultIfEmpty(column.GetDescription(), ""));
			AddAttribute(widths, attributes, name, value, true);
			// Extra info whose name starts with "other:" in any letter case is added under its
			// lowercased name with its value XML-escaped.
			string[] extraNames = column.ListExtraInfoNames();
			foreach (string extraName in extraNames)
			{
				string lowerName = extraName.ToLower();
				if (lowerName.StartsWith("other:"))
				{
					string extraValue = column.GetExtraInfo(extraName);
					AddAttribute(widths, attributes, lowerName, StringUtil.EscapeXml(extraValue), true);
				}
			}
			return attributes;
		}

		/// <summary>
		/// Renders name="value", records its width and stores it. The value is inserted as given,
		/// so callers escape it beforehand where needed.
		/// </summary>
		static void AddAttribute(TypedHashtable<string, int> widths, TypedHashtable<string, string> attributes, string name, string value, bool always)
		{
			if (value.Length > 0 || always)
			{
				string attribute = name + "=\"" + value + "\"";
				TrackWidth(widths, name, attribute);
				attributes.Put(name, attribute);
			}
		}

		/// <summary>
		/// Keeps the longest rendered length seen for each attribute name: widths 9 then 12 then 10
		/// leave 12.
		/// </summary>
		private static void TrackWidth(TypedHashtable<string, int> widths, string name, string attribute)
		{
			int width = 0;
			if (widths.ContainsKey(name))
			{
				width = widths.GetItem(name);
			}
			widths.Put(name, Math.Max(attribute.Length, width));
		}

		/// <summary>
		/// Renders one column line with every attribute padded to its shared width plus padding, so
		/// values line up across lines.
		/// </summary>
		private static string RenderColumnLine(int padding, TypedHashtable<string, int> widths, RecordList<string> attributeNames, TypedHashtable<string, string> attributes, bool isInput)
		{
			// Both prefixes are twelve characters long, so attr and input lines start their first
			// attribute at the same column.
			SqlTextBuilder line = new SqlTextBuilder(isInput ? "    <input  " : "    <attr   ");
			using (ItemEnumerator<string> names = attributeNames.CreateEnumerator())
			{
				while (names.MoveNext())
				{
					string name = names.Current;
					if (attributes.ContainsKey(name))
					{
						string attribute = attributes.GetItem(name);
						// Padding is the shared width plus padding minus this attribute's length:
						// with width 12, padding 3 and name="id" (9 characters), six spaces
						// follow. TrackWidth guarantees the width is never below the attribute's
						// length, so the count is at least the padding.
						line.Append(attribute).Append(Spaces(widths.GetItem(name) + padding - attribute.Length));
					}
					else if (widths.ContainsKey(name) && widths.GetItem(name) > 0)
					{
						line.Append(Spaces(widths.GetItem(name) + padding));
					}
				}
			}
			line.Append("/>\r\n");
			return line.ToString();
		}

		/// <summary>
		/// Returns columnsize, precision and scale as strings in that order, filling only the slots
		/// that apply to the column's data-type code.
		/// </summary>
		private static string[] GetSizeAttributes(ColumnInfo column)
		{
			int dataType = column.GetDataType();
			// Unfilled slots stay empty, which makes AddAttribute omit that attribute.
			string[] sizes = new string[] { "", "", "" };
			switch (dataType)
			{
				case 2:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
					sizes[0] = string.Concat(column.GetColumnSize());
					sizes[1] = string.Concat(column.GetPrecision());
					break;
				case 1:
				case 3:
				case 5:
				case 16:
					sizes[0] = string.Concat(column.GetColumnSize());
					break;
				case 7:
				case 21:
					sizes[0] = string.Concat(column.GetColumnSize());
					sizes[1] = string.Concat(column.GetPrecision());
					sizes[2] = string.Concat(column.GetScale());
					break;
				case 6:
				case 17:
					sizes[0] = string.Concat(column.GetColumnSize());
					sizes[2] = string.Concat(column.GetScale());
					break;
				default:
					sizes[0] = string.Concat(column.GetColumnSize());
					sizes[1] = string.Concat(column.GetPrecision());
					sizes[2] = string.Concat(column.GetScale());
					break;
			}
			return sizes;
		}

		/// <summary>
		/// Renders the same size attributes directly as text with the same grouping of codes as
		/// GetSizeAttributes: columnsize always, precision and scale only for the codes that use
		/// them, and all three for unlisted codes.
		/// </summary>
		public static string RenderSizeAttributes(int dataType, int columnSize, int precision, int scale)
		{
			SqlTextBuilder builder = new SqlTextBuilder();
			switch (dataType)
			{
				case 2:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
					builder.Append(" columnsize=\"").Append(columnSize).Append("\" precision=\"").Append(precision).Append("\" ");
					break;
				case 1:
				case 3:
				case 5:
				case 16:
					builder.Append(" columnsize=\"").Append(columnSize).Append("\" ");
					break;
				case 7:
				case 21:
					builder.Append(" columnsize=\"").Append(columnSize).Append("\" precision=\"").Append(precision).Append("\" scale=\"").Append(scale).Append("\" ");
					break;
				case 6:
				case 17:
					builder.Append(" columnsize=\"").Append(columnSize).Append("\" scale=\"").Append(scale).Append("\" ");
					break;
				default:
					builder.Append(" columnsize=\"").Append(columnSize).Append("\" precision=\"").Append(precision).Append("\" scale=\"").Append(scale).Append("\" ");
					break;
			}
			return builder.ToString();
		}

		/// <summary>
		/// Views get an empty value, so the readonly attribute is left out for them; other table
		/// types always get "true" or "false".
		/// </summary>
		private static string GetReadonlyValue(ColumnInfo column, string tableType)
		{
			string value = "";
			if (!StringUtil.EqualsIgnoreCase(tableType, "VIEW"))
			{
				value = column.GetIsReadonly() ? "true" : "false";
			}
			return value;
		}

		/// <summary>
		/// A new char array is zero-filled, and each zero is replaced by a space. count must not be
		/// negative.
		/// </summary>
		static string Spaces(int count)
		{
			return new string(new char[count]).Replace('\0', ' ');
		}

		/// <summary>
		/// Clears the builder first, so any earlier content is dropped. Each matching extra-info
		/// entry is appended with a leading space and a lowercased name.
		/// </summary>
		private static void AppendTableExtraInfo(TableInfo table, SqlTextBuilder builder)
		{
			builder.SetLength(0);
			string[] extraNames = table.ListExtraInfoNames();
			foreach (string extraName in extraNames)
			{
				if (extraName.ToLower().StartsWith("other:"))
				{
					string extraValue = table.GetExtraInfo(extraName);
					builder.Append(" " + extraName.ToLower() + "=\"" + StringUtil.EscapeXml(extraValue) + "\"");
				}
			}
		}

		/// <summary>
		/// Returns an empty string when the method or the operation is empty, so callers can append
		/// the result without checking.
		/// </summary>
		private static string BuildMethodScript(string method, string operation)
		{
			string script = "";
			if (!StringUtil.IsNullOrEmpty(method) && !StringUtil.IsNullOrEmpty(operation))
			{
				script = "\r\n  <api:script method=\"{0}\">\r\n    <api:call op=\"{1}\">\r\n      <api:push/>\r\n    </api:call>\r\n  </api:script>\r\n";
				script = string.Format(script, method, operation);
			}
			return script;
		}

		/// <summary>
		/// Maps a data-type code to a JSON value kind. Date and time codes return the caller's
		/// dateKind, and unlisted codes are treated as strings.
		/// </summary>
		public static int MapColumnKind(int dataType, int dateKind)
		{
			switch (dataType)
			{
				case 3:
					return JsonNodeBase<JsonNode>.BooleanValueKind;
				case 2:
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
					return JsonNodeBase<JsonNode>.NumberValueKind;
				case 5:
				case 6:
				case 17:
					return dateKind;
				default:
					return JsonNodeBase<JsonNode>.StringValueKind;
			}
		}

		/// <summary>
		/// True when an INSERT, UPDATE, DELETE or UPSERT statement carries a SELECT; every other
		/// statement type returns false.
		/// </summary>
		public static bool HasSelectClause(SqlStatement statement)
		{
			if (statement is SqlInsertStatement && ((SqlInsertStatement) statement).GetSelect() != null)
			{
				return true;
			}
			if (statement is SqlUpdateStatement && ((SqlUpdateStatement) statement).GetSelect() != null)
			{
				return true;
			}
			if (statement is SqlDeleteStatement && ((SqlDeleteStatement) statement).GetSelect() != null)
			{
				return true;
			}
			if (statement is SqlUpsertStatement && ((SqlUpsertStatement) statement).GetSelect() != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Stored procedures always count. Otherwise a query counts only when it has no parsed
		/// statement and is not callable.
		/// </summary>
		public static bool IsPassThroughQuery(SQLQuery query, DataConnection connection)
		{
			bool callable = IsCallableQuery(connection, query);
			bool result = query.GetQuery().IsStoredProcedure();
			if (!result)
			{
				result = !callable && query.GetQuery().GetStatement() == null;
			}
			return result;
		}

		/// <summary>
		/// True only for command type 1, and then only if the connection is set to query
		/// passthrough or the statement is already a passthrough statement.
		/// </summary>
		public static bool IsCallableQuery(DataConnection connection, SQLQuery query)
		{
			return query.GetCommandType() == 1 && (connection.IsQueryPassthrough() || query.GetQuery().GetStatement() is SqlPassThroughStatement);
		}

		/// <summary>
		/// Reads the per-connection check-column setting plus the provider-wide default list and
		/// resolves both for the given table.
		/// </summary>
		public static string[] GetReplicateColumns(IDataConnection connection, SqlTable table, ILogger logger)
		{
			string checkColumns = StringUtil.DefaultIfEmpty(connection.GetConnectionProperty("ReplicateTimeCheckColumns"), "");
			DbOptionBuilder optionBuilder = ProviderSetup.OptionBuilder;
			// The configured default array is joined with commas so it can be parsed in the same
			// way as the connection property.
			string defaultColumns = StringUtil.Join(",", optionBuilder.GetConfigAsStringArray(DbOptions.ReplicateTimeCheckColumns, new string[] { "" }));
			return ReadColumnList(connection, table, logger, checkColumns, defaultColumns);
		}

		/// <summary>
		/// Resolves the column list for one table. Configured entries come before default entries,
		/// and duplicates between the two are kept.
		/// </summary>
		public static string[] ReadColumnList(IDataConnection connection, SqlTable table, ILogger logger, string checkColumns, string defaultColumns)
		{
			// A table without its own catalog or schema falls back to the connection's current
			// catalog and schema before the lookup.
			string catalog = table.GetCatalog();
			if (catalog == null)
			{
				catalog = connection.GetCatalogName();
			}
			string schema = table.GetSchema();
			if (schema == null)
			{
				schema = connection.GetSchemaName();
			}
			string tableName = table.GetName();
			RecordList<string> columns = new RecordList<string>();
			try
			{
				RecordList<string> configured = SplitTableReplicaList(checkColumns, catalog, schema, tableName, ',');
				RecordList<string> defaults = SplitTableReplicaList(defaultColumns, catalog, schema, tableName, ',');
				// Both lists are parsed before either is added, so if parsing throws, neither list
				// is added and the result is empty.
				columns.AddRange(configured);
				columns.AddRange(defaults);
			}
			catch (Exception ex)
			{
				// Failures are only logged as warnings, never rethrown; with a null logger they
				// pass silently.
				if (logger != null)
				{
					logger.Log(2, "[ |Q-Id]\t[META|Schema] ", LogMessages.Format("Warning: {0}", new object[] { StringUtil.GetMessage(ex) }), "META", "Schema");
				}
			}
			return columns.ToTypedArray(typeof(string));
		}

		/// <summary>
		/// Splits the setting into unlabeled entries, whose names are defaults for every table, and
		/// labeled entries, whose names are qualified table names. It returns the labeled value for
		/// this table if one exists, otherwise the defaults.
		/// </summary>
		public static RecordList<string> SplitTableReplicaList(string text, string catalog, string schema, string table, char delimiter)
		{
			ConnectionStringParser parser = new ConnectionStringParser(text);
			// Strict mode and the caller's delimiter are set before the first ParseNext so that
			// every option is read under them.
			parser.SetStrictMode(true);
			parser.SetDelimiter(delimiter);
			ColumnOptions option = parser.ParseNext();
			RecordList<string> defaults = new RecordList<string>();
			ColumnCollection tableColumns = new ColumnCollection();
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			while (option != null)
			{
				if (option.Label == null)
				{
					defaults.Add(option.Name);
				}
				else
				{
					// The option name is tokenized as SQL, so quoted or bracketed parts are split
					// the way the SQL tokenizer splits qualified names.
					string[] parts = SqlTokenizerHelper.SplitQualifiedName(new SqlTokenizer(option.Name));
					string catalogPart = null;
					string schemaPart = null;
					string tablePart;
					// A one-part name is a bare table, a two-part name is schema and table. Any
					// other count is read as catalog, schema, table.
					if (parts.Length == 1)
					{
						tablePart = parts[0];
					}
					else if (parts.Length == 2)
					{
						schemaPart = parts[0];
						tablePart = parts[1];
					}
					else
					{
						catalogPart = parts[0];
						schemaPart = parts[1];
						tablePart = parts[2];
					}
					// Keys are rebuilt through SqlBuilder and normalized, so the same table
					// written in different ways gives one key, and the lookups below use the same
					// form.
					string key = StringUtil.Normalize(builder.BuildTable(new SqlTable(catalogPart, schemaPart, tablePart)));
					tableColumns.Put(key, option.Label);
				}
				option = parser.ParseNext();
			}
			// Tries the most specific key first: catalog, schema and table; then schema and table;
			// then the table name alone. An entry written as just the table name therefore matches
			// that table in every schema.
			string tableKey = StringUtil.Normalize(builder.BuildTable(new SqlTable(catalog, schema, table)));
			bool found = tableColumns.ContainsKey(tableKey);
			if (!found)
			{
				tableKey = StringUtil.Normalize(builder.BuildTable(new SqlTable((string) null, schema, table)));
				found = tableColumns.ContainsKey(tableKey);
			}
			if (!found)
			{
				tableKey = StringUtil.Normalize(builder.BuildTable(new SqlTable(table)));
				found = tableColumns.ContainsKey(tableKey);
			}
			// With no entry for this table, only the unlabeled defaults are returned.
			if (!found)
			{
				return defaults;
			}
			RecordList<string> columns = new RecordList<string>();
			string value = (string) tableColumns.Get(tableKey);
			// A value with semicolons becomes several trimmed names, so "ModifiedAt; CreatedAt"
			// gives two. A value without one is returned as a single name.
			if (value.Contains(";"))
			{
				string[] items = StringUtil.SplitTrimmed(value, true, ";");
				if (items != null)
				{
					foreach (string item in items)
					{
						columns.Add(item);
					}
				}
			}
			else
			{
				columns.Add(value);
			}
			return columns;
		}

		/// <summary>
		/// Compares the name with each OperationFlags name in turn, case-sensitively, and returns
		/// the first matching flag. A null, empty or unmatched name returns defaultValue.
		/// </summary>
		public static uint ParseCharset(string name, uint defaultValue)
		{
			if (StringUtil.IsNullOrEmpty(name))
			{
				return defaultValue;
			}
			if (OperationFlags.AllName.Equals(name))
			{
				return OperationFlags.AllFlags;
			}
			if (OperationFlags.DdlName.Equals(name))
			{
				return OperationFlags.DdlFlag;
			}
			if (OperationFlags.InsertName.Equals(name))
			{
				return OperationFlags.InsertFlag;
			}
			if (OperationFlags.UpdateName.Equals(name))
			{
				return OperationFlags.UpdateFlag;
			}
			if (OperationFlags.UpsertName.Equals(name))
			{
				return OperationFlags.UpsertFlag;
			}
			if (OperationFlags.DeleteName.Equals(name))
			{
				return OperationFlags.DeleteFlag;
			}
			if (OperationFlags.ExecuteName.Equals(name))
			{
				return OperationFlags.ExecuteFlag;
			}
			if (OperationFlags.ReplicateName.Equals(name))
			{
				return OperationFlags.ReplicateFlag;
			}
			if (OperationFlags.CacheName.Equals(name))
			{
				return OperationFlags.CacheFlag;
			}
			if (OperationFlags.SysConnectionPropsName.Equals(name))
			{
				return OperationFlags.SysConnectionPropsFlag;
			}
			if (OperationFlags.SelectIntoName.Equals(name))
			{
				return OperationFlags.SelectIntoFlag;
			}
			if (OperationFlags.LoggingToFileName.Equals(name))
			{
				return OperationFlags.LoggingToFileFlag;
			}
			if (OperationFlags.CreateSchemaName.Equals(name))
			{
				return OperationFlags.CreateSchemaFlag;
			}
			if (OperationFlags.LocalViewDdlName.Equals(name))
			{
				return OperationFlags.LocalViewDdlFlag;
			}
			return defaultValue;
		}

		public static bool IsTableType(IScriptContext context)
		{
			return HasTableType(context, "TABLE");
		}

		public static bool IsViewType(IScriptContext context)
		{
			return HasTableType(context, "VIEW");
		}

		/// <summary>
		/// When the script context has no TableType items, every type is accepted.
		/// </summary>
		public static bool HasTableType(IScriptContext context, string tableType)
		{
			int count = context.GetItemCount("TableType");
			if (count <= 0)
			{
				return true;
			}
			for (int index = 0; index < count; index++)
			{
				// Matches ignore case, and any one requested entry equal to tableType is enough.
				string requested = context.GetItemTextAt("TableType", index);
				if (StringUtil.EqualsIgnoreCase(tableType, requested))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds HTTP settings from connection properties. Integer properties fall back to
		/// defaults when missing or unparsable, and several flags are passed on as custom
		/// "name=value" headers.
		/// </summary>
		public static HttpRequestSettings BuildHttpSettings(DataConnection connection)
		{
			HttpRequestSettings settings = new HttpRequestSettings();
			// Session reuse is on unless UseHTTPKeepAlive is set to a false value.
			settings.UseSession(StringUtil.ToBool(connection.GetConnectionProperty("UseHTTPKeepAlive"), true));
			string url = connection.GetConnectionProperty("url");
			if (!StringUtil.IsNullOrEmpty(url))
			{
				if (!url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://"))
				{
					throw UrlMessages.BuildRecord("HttpException", UrlMessages.InvalidUrlMessage, new object[0]);
				}
				settings.Url(url);
			}
			settings.ConnectionId(connection.GetSequenceId());
			settings.ConnectionPoolKey(connection.GetAlternateName());
			// A missing or unparsable Timeout keeps the settings' existing timeout; ports default
			// to 0 in the same way.
			settings.Timeout(StringUtil.ToInt(connection.GetConnectionProperty("Timeout"), settings.Timeout()));
			settings.ProxyServer(connection.GetConnectionProperty("ProxyServer"));
			settings.ProxyAuto(connection.GetConnectionProperty("ProxyAutoDetect"));
			settings.ProxyPort(StringUtil.ToInt(connection.GetConnectionProperty("ProxyPort"), 0));
			settings.ProxyUser(connection.GetConnectionProperty("ProxyUser"));
			settings.ProxyPassword(connection.GetConnectionProperty("ProxyPassword"));
			settings.ProxySslType(StringUtil.DefaultIfEmpty(connection.GetConnectionProperty("ProxySSLType"), "auto"));
			settings.ProxyDomain(connection.GetConnectionProperty("ProxyAuthScheme"));
			settings.ProxyExceptions(connection.GetConnectionProperty("ProxyExceptions"));
			settings.FirewallServer(connection.GetConnectionProperty("FirewallServer"));
			settings.FirewallPort(StringUtil.ToInt(connection.GetConnectionProperty("FirewallPort"), 0));
			settings.FirewallUser(connection.GetConnectionProperty("FirewallUser"));
			settings.FirewallPassword(connection.GetConnectionProperty("FirewallPassword"));
			settings.FirewallType(StringUtil.DefaultIfEmpty(connection.GetConnectionProperty("FirewallType"), ""));
			settings.SslCert(connection.GetConnectionProperty("SSLCert"));
			settings.SslClientCert(connection.GetConnectionProperty("SSLClientCert"));
			settings.SslClientCertPassword(connection.GetConnectionProperty("SSLClientCertPassword"));
			// An empty client certificate subject becomes "*".
			settings.SslClientCertSubject(StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLClientCertSubject")) ? "*" : connection.GetConnectionProperty("SSLClientCertSubject"));
			settings.SslClientCertType(connection.GetConnectionProperty("SSLClientCertType"));
			settings.HttpVersion(connection.GetConnectionProperty("httpverions"));
			if (connection.GetDbOption(DbOptions.HttpInBufferSize) != null)
			{
				settings.HttpInBufferSize((int) connection.GetDbOption(DbOptions.HttpInBufferSize));
			}
			settings.LocalHost(connection.GetConnectionProperty("localhost"));
			settings.UserAgent(connection.GetConnectionProperty("UserAgent"));
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("RetryStatusCodes")))
			{
				// Each comma-separated code is parsed by StringUtil.ParseInt, so "429,503" gives
				// the array {429, 503}.
				string[] codes = StringUtil.Split(connection.GetConnectionProperty("RetryStatusCodes"), ",");
				int[] statusCodes = new int[codes.Length];
				for (int index = 0; index < codes.Length; index++)
				{
					statusCodes[index] = StringUtil.ParseInt(codes[index]);
				}
				settings.RetryStatusCodes(statusCodes);
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KeyNotFoundStatusCodes")))
			{
				string[] codes = StringUtil.Split(connection.GetConnectionProperty("KeyNotFoundStatusCodes"), ",");
				int[] statusCodes = new int[codes.Length];
				for (int index = 0; index < codes.Length; index++)
				{
					statusCodes[index] = StringUtil.ParseInt(codes[index]);
				}
				settings.KeyNotFoundStatusCodes(statusCodes);
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("PlatformErrors")))
			{
				settings.PlatformErrors(StringUtil.Split(connection.GetConnectionProperty("PlatformErrors"), ","));
			}
			// Same header parsing as in ApplyConnectionSettings: literal or real line breaks
			// separate headers, lines without a usable colon are skipped, and one space after the
			// colon is dropped.
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("customheaders")))
			{
				string[] headers = StringUtil.Split(StringUtil.Replace(connection.GetConnectionProperty("customheaders"), "\\r\\n", "\n"), '\n');
				for (int index = 0; index < headers.Length; index++)
				{
					headers[index] = headers[index].Replace("\r", "");
					int colon = headers[index].IndexOf(':');
					if (colon > 0 && headers[index].Length > colon + 1)
					{
						string headerName = headers[index].Substring(0, colon);
						if (headers[index][colon + 1] == ' ')
						{
							colon++;
						}
						string headerValue = headers[index].Substring(colon + 1);
						settings.SetExtraParam(headerName, headerValue);
					}
				}
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("charset")))
			{
				settings.Charset(connection.GetConnectionProperty("charset"));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("retryoncommonerror")))
			{
				settings.RetryOnCommonError(StringUtil.ToBool(connection.GetConnectionProperty("retryoncommonerror"), true));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("platformerrors")))
			{
				string[] platformErrors = StringUtil.SplitList(connection.GetConnectionProperty("platformerrors"), true);
				settings.PlatformErrors(platformErrors);
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("encodingsensitiveattributes")))
			{
				settings.EncodingSensitiveAttributes(StringUtil.ToBool(connection.GetConnectionProperty("encodingsensitiveattributes"), false));
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("encodingsensitivepostdata")))
			{
				settings.EncodingSensitivePostData(StringUtil.ToBool(connection.GetConnectionProperty("encodingsensitivepostdata"), false));
			}
			settings.PostData(connection.GetConnectionProperty("HTTPTestFile"));
			settings.RequestDataIsBytes(StringUtil.ToBool(connection.GetConnectionProperty("HttpTestFileIsByteData"), settings.RequestDataIsBytes()));
			string testFile = connection.GetConnectionProperty("GenerateHTTPTestFile");
			string testFileParams = connection.GetConnectionProperty("GenerateHTTPTestFileParams");
			if (!StringUtil.IsNullOrEmpty(testFile))
			{
				settings.AttachFile(ValidationSettings.Parse(testFile, testFileParams));
			}
			settings.User(connection.GetConnectionProperty("user"));
			settings.Password(connection.GetConnectionProperty("password"));
			settings.IntegratedAuth(connection.GetBoolProperty("UseNTLMv1", false));
			settings.AuthScheme(connection.GetConnectionProperty("authscheme"));
			settings.KerberosSpn(connection.GetConnectionProperty("kerberosspn"));
			settings.KerberosRealm(connection.GetConnectionProperty("KerberosRealm"));
			settings.KerberosKdc(connection.GetConnectionProperty("KerberosKDC"));
			settings.KerberosServiceRealm(connection.GetConnectionProperty("KerberosServiceRealm"));
			settings.KerberosServiceKdc(connection.GetConnectionProperty("KerberosServiceKDC"));
			settings.KerberosToken(connection.GetConnectionProperty("kerberostoken"));
			// An explicit ticket cache wins; otherwise KRB5CCNAME is used only if it names an
			// existing file.
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("KerberosTicketCache")))
			{
				settings.KerberosTicketCache(connection.GetConnectionProperty("KerberosTicketCache"));
			}
			else
			{
				string ticketCache = Environment.GetEnvironmentVariable("KRB5CCNAME");
				if (!StringUtil.IsNullOrEmpty(ticketCache) && StringUtil.FileExists(ticketCache))
				{
					settings.KerberosTicketCache(ticketCache);
				}
			}
			settings.KerberosKeytabFile(connection.GetConnectionProperty("kerberoskeytabfile"));
			// When KerberosEncryptionTypes is empty, this fixed list of encryption types is used
			// in the order given.
			settings.KerberosEncryptionTypes(StringUtil.DefaultIfEmpty(connection.GetConnectionProperty("KerberosEncryptionTypes"), "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5"));
			settings.KerberosUseTcp(StringUtil.ToBoolean(connection.GetConnectionProperty("KerberosUseTCP"), false));
			// Each name=value cookie is added to the settings as a separate request header, using
			// the same splitting rules as ApplyCookies.
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("cookies")))
			{
				string[] cookies = StringUtil.Split(connection.GetConnectionProperty("cookies"), ';');
				for (int index = 0; index < cookies.Length; index++)
				{
					string cookie = cookies[index].Trim();
					if (cookie.IndexOf('=') > -1)
					{
						string cookieName = StringUtil2.Substring(cookie, 0, cookie.IndexOf('='));
						string cookieValue = "";
						if (cookie.IndexOf('=') < cookie.Length - 1)
						{
							cookieValue = StringUtil2.Substring(cookie, cookie.IndexOf('=') + 1);
						}
						settings.AddRequestHeader(cookieName, cookieValue);
					}
				}
			}
			// The log file, request and response hiding and sensitive parameter list are applied
			// only when Verbosity is set.
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("Verbosity")))
			{
				settings.LogFile(connection.GetConnectionProperty("Logfile"));
				settings.Verbosity(connection.GetConnectionProperty("Verbosity"));
				settings.HidingRequest(StringUtil.ToBool(connection.GetConnectionProperty("hidingrequest"), false));
				settings.HidingResponse(StringUtil.ToBool(connection.GetConnectionProperty("hidingreponse"), false));
				SqlTextBuilder sensitiveParams = new SqlTextBuilder();
				foreach (string secretName in ProviderConfig.GetSecretProperties())
				{
					if (sensitiveParams.Length() > 0)
					{
						sensitiveParams.Append(",");
					}
					sensitiveParams.Append(secretName);
				}
				foreach (string passwordName in ProviderConfig.GetPasswordProperties())
				{
					if (sensitiveParams.Length() > 0)
					{
						sensitiveParams.Append(",");
					}
					sensitiveParams.Append(passwordName);
				}
				// The sensitive list is applied only when it is non-empty. With a basic auth
				// scheme (any letter case) the Authorization header is also added to it.
				if (!StringUtil.IsNullOrEmpty(sensitiveParams.ToString()))
				{
					settings.SetSensitiveUrlParams(sensitiveParams.ToString());
					if (settings.AuthScheme() != null && StringUtil.EqualsIgnoreCase(settings.AuthScheme(), "basic"))
					{
						settings.SensitiveUrlParams().Add("Authorization");
					}
				}
			}
			string recordToFile = connection.GetConnectionProperty("recordtofile");
			if (!StringUtil.IsNullOrEmpty(recordToFile))
			{
				settings.AddCustomHeader("RecordToFile=\"" + recordToFile + "\"");
			}
			// The internal security API wins; the managed one is added only when the internal flag
			// is off.
			if (StringUtil.ToBool(connection.GetConnectionProperty("UseInternalSecurityAPI"), false))
			{
				settings.AddCustomHeader("UseInternalSecurityAPI=true");
			}
			else if (StringUtil.ToBool(connection.GetConnectionProperty("UseManagedSecurityAPI"), false))
			{
				settings.AddCustomHeader("UseManagedSecurityAPI=true");
			}
			if (StringUtil.ToBool(connection.GetConnectionProperty("UsePlatformHTTP"), false))
			{
				settings.AddCustomHeader("UsePlatformHTTPClient=true");
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("SSLEnabledProtocols")))
			{
				settings.AddCustomHeader("SSLEnabledProtocols=" + connection.GetConnectionProperty("SSLEnabledProtocols"));
			}
			if (StringUtil.ToBool(connection.GetConnectionProperty("PreAuthenticate"), false))
			{
				settings.AddCustomHeader("PreAuthenticate=true");
			}
			if (!StringUtil.IsNullOrEmpty(connection.GetConnectionProperty("PostDataAfterNegotiate")))
			{
				settings.AddCustomHeader("PostDataAfterNegotiate=" + StringUtil.ToBool(connection.GetConnectionProperty("PostDataAfterNegotiate"), true));
			}
			// Always added, with true as the default when the property is missing.
			settings.AddCustomHeader("AlwaysFireStartTransfer=" + StringUtil.ToBool(connection.GetConnectionProperty("AlwaysFireStartTransfer"), true));
			// Same "intconfig" handling as in ApplyConnectionSettings, but each entry becomes a
			// custom header, and an empty name or value still throws.
			RecordList<string> propertyNames = connection.ListConnectionPropertyNames();
			using (ItemEnumerator<string> names = propertyNames.CreateEnumerator())
			{
				while (names.MoveNext())
				{
					string propertyName = names.Current;
					if (propertyName != null && propertyName.StartsWith("intconfig"))
					{
						string configName = StringUtil2.Substring(propertyName, "IntConfig".Length);
						string configValue = connection.GetConnectionProperty(propertyName);
						if (StringUtil.IsNullOrEmpty(configName) || StringUtil.IsNullOrEmpty(configValue))
						{
							throw new LogException("Connection Exception", "Internal config name and value cannot be empty.");
						}
						settings.AddCustomHeader(configName + "=" + configValue);
					}
				}
			}
			return settings;
		}

		/// <summary>
		/// True only when the full-metadata option lists this exact table name; a missing or empty
		/// option means false.
		/// </summary>
		public static bool HasFullMetadata(IDataSession session, string table)
		{
			string[] tables = session.GetStringArrayOption(DbOptions.QueryFullMetadata, null);
			if (tables == null || tables.Length == 0)
			{
				return false;
			}
			return StringUtil.IndexOf(tables, table) > -1;
		}

		public static byte[] ComputeMd5(byte[] data)
		{
			return ComputeHash("MD5", data);
		}

		/// <summary>
		/// Computes a digest of the bytes. Hyphenated names such as "SHA-256" are changed to the
		/// unhyphenated form, other names are passed on unchanged, and any failure is rethrown as a
		/// MessageException.
		/// </summary>
		public static byte[] ComputeHash(string algorithm, byte[] data)
		{
			try
			{
				DigestHasher hasher = new DigestHasher();
				if (StringUtil.EqualsIgnoreCase(algorithm, "SHA-1"))
				{
					algorithm = "SHA1";
				}
				else if (StringUtil.EqualsIgnoreCase(algorithm, "SHA-256"))
				{
					algorithm = "SHA256";
				}
				else if (StringUtil.EqualsIgnoreCase(algorithm, "SHA-384"))
				{
					algorithm = "SHA384";
				}
				else if (StringUtil.EqualsIgnoreCase(algorithm, "SHA-512"))
				{
					algorithm = "SHA512";
				}
				// The flag is cleared and the algorithm is set before Update, and Finish is called
				// before GetHash reads the result.
				hasher.SetFlag(false);
				hasher.SetAlgorithmName(algorithm);
				hasher.Update(data);
				hasher.Finish();
				return hasher.GetHash();
			}
			catch (Exception ex)
			{
				throw new MessageException(ex);
			}
		}

		/// <summary>
		/// Parses the column's reference text into foreign-key entries. An empty reference returns
		/// the shared SqlSchemaHelper.ForeignKeys value.
		/// </summary>
		public static ForeignKeyInfo[] ParseForeignKeys(ColumnInfo column)
		{
			string reference = column.GetReference();
			if (StringUtil.IsNullOrEmpty(reference))
			{
				return SqlSchemaHelper.ForeignKeys;
			}
			ForeignKeyList foreignKeys = new ForeignKeyList();
			SqlTokenizer tokenizer = new SqlTokenizer(reference);
			// Each pass reads one comma-separated entry, optionally written as "name = a.b.c", and
			// the loop stops when the token after an entry is not a comma.
			while (true)
			{
				string keyName = null;
				SqlCollection<string> parts = new SqlCollection<string>(4);
				SqlToken token = tokenizer.NextIdentifier();
				SqlToken lookahead = tokenizer.LookaheadToken2();
				// An identifier followed by "=" is the key name, and the identifier after the
				// equals sign starts the dotted path.
				if (lookahead.Kind == TokenKind.Operator && lookahead.Value.Equals("="))
				{
					keyName = token.Value;
					tokenizer.NextToken();
					token = tokenizer.NextIdentifier();
				}
				// Collects dotted identifiers. The loop stops at the first token that is not a
				// dot, leaving that token unconsumed in the tokenizer.
				do
				{
					parts.Add(token.Value);
					token = tokenizer.LookaheadToken2();
					if (!token.Equals(SqlToken.Dot))
					{
						break;
					}
					tokenizer.NextToken();
					token = tokenizer.NextIdentifier();
				}
				while (token != null && !token.IsEmpty());
				string catalog = null;
				string schema = null;
				string table = null;
				string columnName = null;
				// Parts are read from the right: the last is the column, then table, schema and
				// catalog, and parts beyond four are ignored. For "dbo.Orders.Id" the schema is
				// dbo, the table Orders and the column Id.
				int count = parts.Size();
				if (count > 0)
				{
					columnName = parts.Get(count - 1);
				}
				if (count > 1)
				{
					table = parts.Get(count - 2);
				}
				if (count > 2)
				{
					schema = parts.Get(count - 3);
				}
				if (count > 3)
				{
					catalog = parts.Get(count - 4);
				}
				string primaryKeyName = SqlSchemaHelper.BuildPrimaryKeyName(catalog, schema, table, columnName);
				// Entries without an explicit "name =" get a generated foreign-key name built from
				// the referencing column and the referenced path.
				if (StringUtil.IsNullOrEmpty(keyName))
				{
					keyName = SqlSchemaHelper.BuildForeignKeyName(column, catalog, schema, table, columnName);
				}
				foreignKeys.Add(new ForeignKeyInfo(catalog, schema, table, columnName, column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetColumnName(), primaryKeyName, keyName, 7, null));
				// Only a comma continues the loop; the comma is consumed before the next entry, so
				// "fk1 = Orders.Id, Customers.Id" yields two entries.
				if (!token.Value.Equals(","))
				{
					break;
				}
				tokenizer.NextToken();
			}
			return foreignKeys.ToArray();
		}
	}
}
