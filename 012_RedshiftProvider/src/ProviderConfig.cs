/*
 * Holds fixed metadata for the Amazon Redshift ADO.NET provider: identity strings, supported SQL
 * features, WHERE-clause operators, the names of secret properties, and the full table of
 * connection properties. Every member is static, so callers read it without creating an instance.
 * Feature and operator lists are built once on first request and then cached in static fields, and
 * only the feature list is guarded by a lock. GetProperty maps a manifest key to a value by
 * testing each known key in turn. Some answers come from these fields, some from literals, and
 * others from LicenseKeyValidator, MachineIdentity or the runtime.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace RedshiftProvider {
	/// <summary>
	/// All state is static, and the public fields can be reassigned by any code in the assembly.
	/// Methods that read them, such as GetProperty for "Product" and "Datasource", see the current
	/// value at the time of the call.
	/// </summary>
	internal sealed class ProviderConfig {
		/// <summary>
		/// Cache filled on the first call to GetOperators and returned as the same array instance
		/// to every later caller.
		/// </summary>
		private static string[] operators;
		/// <summary>
		/// Cache for GetSupportedFeatures, written and read only while featuresLock is held.
		/// </summary>
		private static string supportedFeatures;

		/// <summary>
		/// The instance holds no state; an instance adds nothing to the static members.
		/// </summary>
		public ProviderConfig() {
		}

		/// <summary>The build number of the provider.</summary>
		public static string BuildSuffix = "7209";

		/// <summary>The name of the data source.</summary>
		public static string DataSourceName = "Amazon Redshift";

		/// <summary>The product code.</summary>
		public static string ProductCode = "FRREA";

		/// <summary>The provider namespace.</summary>
		public static string ProviderInvariantName = "System.Data.CData.Redshift";

		/// <summary>The target framework description.</summary>
		public static string FrameworkDescription = "ADO.NET Provider .NET 4.0";

		/// <summary>The product version.</summary>
		public static string ProductVersion = "19.0.7209.0";

		/// <summary>The product name.</summary>
		public static string ProductName = "CData ADO.NET Provider for Amazon Redshift 2019";

		/// <summary>The object locked for accessing features.</summary>
		private static object featuresLock = new object();

		public static bool IsEnabled = true;

		/// <summary>Returns supported features in a comma-separated list.</summary>
		public static string GetSupportedFeatures() {
			// lockTaken starts false and is set by Monitor.Enter only once the lock is held, so
			// the finally block never calls Exit on a lock it does not own.
			bool lockTaken = false;
			string result;
			try {
				System.Threading.Monitor.Enter(featuresLock, ref lockTaken);
				// The string is assigned only once, on the first call. Later callers get the
				// cached reference back under the same lock.
				if (supportedFeatures == null) {
					// Every entry, the last included, is followed by a comma. A plain
					// String.Split(',') on this value therefore yields an empty final element
					// after "multipleschemas".
					supportedFeatures = "joinsfull,aggs,count,orderby,limit,like,distinct,groupby,groupbynorelation,subqueriesfull,having,union,unionall,case,bulkinsert,bulkupdate,bulkdelete,select,insert,update,delete,merge,create,alter,drop,multiplecats,multipleschemas,";
				}
				// The value is copied to a local inside the lock so the return after the finally
				// block does not read the shared field again.
				result = supportedFeatures;
			}
			finally {
				if (lockTaken) {
					System.Threading.Monitor.Exit(featuresLock);
				}
			}
			// The lock has already been released here, so the returned string is read without
			// holding it.
			return result;
		}

		/// <summary>Returns values usable as operators in WHERE clauses.</summary>
		public static string[] GetOperators() {
			// The null test and the assignment below are not under a lock. Two threads calling at
			// once can each build a list, and the array assigned last is the one kept in the
			// field.
			if (operators == null) {
				List<string> list = new List<string>();
				list.Add("=");
				list.Add(">");
				list.Add("<");
				list.Add(">=");
				list.Add("<=");
				list.Add("<>");
				list.Add("!=");
				list.Add("LIKE");
				list.Add("NOT LIKE");
				list.Add("IN");
				list.Add("NOT IN");
				// The null tests are listed as operators in their own right, next to the
				// comparison and set operators.
				list.Add("IS NULL");
				list.Add("IS NOT NULL");
				// The list goes beyond comparisons: it also holds the logical connectives and the
				// arithmetic and concatenation operators that follow.
				list.Add("AND");
				list.Add("OR");
				list.Add("+");
				list.Add("-");
				list.Add("*");
				list.Add("/");
				list.Add("%");
				list.Add("||");
				// The list is turned into an array once and stored, so the order of the Add calls
				// above is the order callers see.
				operators = list.ToArray();
			}
			return operators;
		}

		/// <summary>Returns the names of the password properties.</summary>
		public static string[] GetPasswordProperties() {
			// A new array is built on every call, so a caller can change its copy without
			// affecting other callers.
			List<string> list = new List<string>();
			// Each name matches the last field (the property key) of a record in
			// GetConnectionProperties. Renaming a key there without changing it here would leave
			// this list pointing at a key that no longer exists.
			list.Add("FirewallPassword");
			list.Add("IdPPassword");
			list.Add("Password");
			list.Add("SSLClientCertPassword");
			return list.ToArray();
		}

		/// <summary>Returns manifest property values.</summary>
		public static string GetProperty(string name) {
			// Each branch passes a fixed key and the requested name to StringHelper.uf. The first
			// test that returns true picks the result, and a name that matches no key falls
			// through to null.
			string result;
			bool flag = StringHelper.uf("Product", name);
			if (flag) {
				result = ProviderConfig.ProductName;
			} else {
				flag = StringHelper.uf("Version", name);
				if (flag) {
					// This is a literal, not a read of the ProductVersion field. It keeps
					// returning the same text even if that field is reassigned.
					result = "19.0.7209.0";
				} else {
					flag = StringHelper.uf("Datasource", name);
					if (flag) {
						result = ProviderConfig.DataSourceName;
					} else {
						flag = StringHelper.uf("NodeId", name);
						if (flag) {
							result = MachineIdentity.w();
						} else {
							flag = StringHelper.uf("HelpURL", name);
							if (flag) {
								result = "https://help.provider.example/FRE/ado/default.htm";
							} else {
								flag = StringHelper.uf("License", name);
								if (flag) {
									result = LicenseKeyValidator.w();
								} else {
									flag = StringHelper.uf("Location", name);
									if (flag) {
										// Path of the assembly that contains this method, read at
										// call time.
										result = Assembly.GetExecutingAssembly().Location;
									} else {
										flag = StringHelper.uf("Environment", name);
										if (flag) {
											// Environment.Version is the version of the common
											// language runtime running the code, turned into
											// dotted text.
											result = Environment.Version.ToString();
										} else {
											flag = StringHelper.uf("DataSyncVersion", name);
											if (flag) {
												result = "Standard";
											} else {
												flag = StringHelper.uf("DataSyncCategory", name);
												if (flag) {
													result = "Source,Cloud Destination";
												} else {
													flag = StringHelper.uf("AppCfg", name);
													if (flag) {
														result = "LOCALSTATUS";
													} else {
														flag = StringHelper.uf("DefaultLocation", name);
														if (flag) {
															// The placeholder is returned as written; no
															// %APPDATA% expansion happens here.
															result = ProviderConfig.GetDefaultLocation();
														} else {
															flag = StringHelper.uf("RealDB", name);
															if (flag) {
																result = "true";
															} else {
																flag = StringHelper.uf("SNO", name);
																if (flag) {
																	// Any exception from LicenseKeyValidator.a is
																	// swallowed and becomes null. A caller therefore
																	// sees the same result for a failed lookup as for an
																	// unknown key.
																	try {
																		result = LicenseKeyValidator.a(null, null, null);
																	} catch (Exception) {
																		result = null;
																	}
																} else {
																	// The fallback for a name that no test above
																	// matched.
																	result = null;
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Every branch assigns result exactly once, so only this single return is needed.
			return result;
		}

		/// <summary>Returns configuration connection properties.</summary>
		public static ConnectionPropertyList GetConnectionProperties() {
			// The table is one flat list of ten strings per property, 43 properties in all, so the
			// array holds 430 strings. In order, each record holds: display name, description,
			// type, allowed values, default value, category, a flag, an empty field, "false", and
			// property key. One missing or extra string would shift every later record out of
			// step.
			List<string> list = new List<string>();
			// Example record: the display name is "Allow Prepared Statement", the type "bool", the
			// allowed values empty, the default "True", the category empty, the flag "false", and
			// the key "AllowPreparedStatement".
			list.Add("Allow Prepared Statement");
			list.Add("Prepare a query statement before its execution.");
			list.Add("bool");
			list.Add("");
			list.Add("True");
			list.Add("");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("AllowPreparedStatement");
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
			list.Add("The name of the Redshift database.");
			list.Add("string");
			list.Add("");
			list.Add("");
			// The seventh field is "true" for exactly five records: Database, Password, Port,
			// Server and User. It is "false" in every other record.
			list.Add("Authentication");
			list.Add("true");
			list.Add("");
			list.Add("false");
			list.Add("Database");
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
			// Allowed values are one comma-separated string, and the default "NONE" on the next
			// line is one of them. Free-form properties leave this field empty.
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
			// The display name and the key differ in spacing: "Id PPassword" here, "IdPPassword"
			// as the key. Code that looks up properties by key must use the last field of the
			// record.
			list.Add("Id PPassword");
			list.Add("The password required for authentication with the Identity Provider.");
			list.Add("string");
			list.Add("");
			list.Add("");
			list.Add("Authentication");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("IdPPassword");
			list.Add("Id PType");
			list.Add("Type of authentication service to run by Identity Provider.");
			list.Add("string");
			list.Add("");
			list.Add("ADFS");
			list.Add("Authentication");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("IdPType");
			list.Add("Id PUrl");
			list.Add("The url value to connect Identity Provider.");
			list.Add("string");
			list.Add("");
			list.Add("");
			list.Add("Authentication");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("IdPUrl");
			list.Add("Id PUser");
			list.Add("The username used to authenticate with the Identity Provider IdPUrl .");
			list.Add("string");
			list.Add("");
			list.Add("");
			list.Add("Authentication");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("IdPUser");
			list.Add("Ignored Schemas");
			list.Add("Visibility restriction filter which is used to hide the list of schemas by metadata quering. For example, 'information_schema, pg_catalog'. Schema names are case sensitive.");
			list.Add("string");
			list.Add("");
			list.Add("");
			list.Add("Authentication");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("IgnoredSchemas");
			list.Add("Location");
			list.Add("A path to the directory that contains the schema files defining tables, views, and stored procedures.");
			list.Add("string");
			list.Add("");
			// This default repeats the literal returned by GetDefaultLocation, so the two must be
			// changed together to stay equal.
			list.Add("%APPDATA%\\CData\\Redshift Data Provider\\Schema");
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
			list.Add("Max Log File Count");
			list.Add("A string specifying the maximum file count of log files. When the limit is hit, a new log is created in the same folder with the date and time appended to the end and the oldest log file will be deleted.");
			list.Add("string");
			list.Add("");
			// The default is "-1", the same value Max Rows uses below. The text of both fields
			// does not say how the value is read.
			list.Add("-1");
			list.Add("Logging");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("MaxLogFileCount");
			list.Add("Max Log File Size");
			list.Add("A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.");
			list.Add("string");
			list.Add("");
			// Defaults are stored as text, even for sizes and counts; this one carries its unit
			// inside the string.
			list.Add("100MB");
			list.Add("Logging");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("MaxLogFileSize");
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
			// A record whose display name and key are both "Other". Like the rest, it has no
			// category and no default.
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
			list.Add("Password");
			list.Add("The password required for authentication with the Amazon Redshift server.");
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
			list.Add("Port");
			list.Add("The port number of the Amazon Redshift server.");
			list.Add("string");
			list.Add("");
			// Port is one of the five records flagged "true", and the only one of them with a
			// non-empty default, 5439.
			list.Add("5439");
			list.Add("Authentication");
			list.Add("true");
			list.Add("");
			list.Add("false");
			list.Add("Port");
			list.Add("Query Passthrough");
			list.Add("This option passes the query to the Amazon Redshift server as is.");
			list.Add("bool");
			list.Add("");
			// Both bool records, this one and Allow Prepared Statement, default to "True" with a
			// capital letter. Readonly and Use SSL default to lower-case "false" and Use
			// Connection Pooling to "False", so defaults are not written in one form.
			list.Add("True");
			list.Add("");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("QueryPassthrough");
			list.Add("Readonly");
			list.Add("You can use this property to enforce read-only access to Redshift from the provider.");
			list.Add("bool");
			list.Add("");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("Readonly");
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
			list.Add("Server");
			list.Add("The host name or IP address of the Redshift cluster.");
			list.Add("string");
			list.Add("");
			list.Add("");
			list.Add("Authentication");
			list.Add("true");
			list.Add("");
			list.Add("false");
			list.Add("Server");
			list.Add("SSL Client Cert");
			list.Add("The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).");
			list.Add("string");
			list.Add("");
			list.Add("");
			list.Add("SSL");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("SSLClientCert");
			list.Add("SSL Client Cert Password");
			list.Add("The password for the TLS/SSL client certificate.");
			list.Add("string");
			list.Add("");
			list.Add("");
			list.Add("SSL");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("SSLClientCertPassword");
			list.Add("SSL Client Cert Subject");
			list.Add("The subject of the TLS/SSL client certificate.");
			list.Add("string");
			list.Add("");
			list.Add("*");
			list.Add("SSL");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("SSLClientCertSubject");
			list.Add("SSL Client Cert Type");
			list.Add("The type of key store containing the TLS/SSL client certificate.");
			list.Add("string");
			// A long list of store types, but the next field is empty, so this property has no
			// default.
			list.Add("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB");
			list.Add("");
			list.Add("SSL");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("SSLClientCertType");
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
			list.Add("The (nonzero) value in seconds until the connection timeout error is thrown.");
			// Only this record uses the type "int". The others are "string" or "bool".
			list.Add("int");
			list.Add("");
			list.Add("10");
			list.Add("");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("Timeout");
			list.Add("Time Zone");
			list.Add("Set time zone for the current session.");
			list.Add("string");
			list.Add("");
			list.Add("");
			list.Add("");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("TimeZone");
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
			list.Add("The username used to authenticate with the Amazon Redshift Server .");
			list.Add("string");
			list.Add("");
			list.Add("");
			list.Add("Authentication");
			list.Add("true");
			list.Add("");
			list.Add("false");
			list.Add("User");
			list.Add("Use SSL");
			list.Add("This field sets whether SSL is enabled.");
			list.Add("bool");
			list.Add("");
			list.Add("false");
			list.Add("Authentication");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("UseSSL");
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
			list.Add("Visibility");
			list.Add("Visibility restrictions used to filter exposed metadata for tables with privileges granted to them for current user. For example 'SELECT,INSERT' filter is restricting metatdata visibility only for those tables which may be accessed by current user for SELECT and INSERT opearations. Supported privilege values are SELECT, INSERT, UPDATE, DELETE, REFERENCES.");
			list.Add("string");
			list.Add("");
			list.Add("");
			list.Add("Authentication");
			list.Add("false");
			list.Add("");
			list.Add("false");
			list.Add("Visibility");
			// The flat array is handed to ConnectionPropertyList, and a new list is built on every
			// call.
			return new ConnectionPropertyList(list.ToArray());
		}

		/// <summary>Returns the provider descriptor.</summary>
		public static ProviderDescriptor GetProviderDescriptor() {
			// The descriptor comes straight from LicenseKeyValidator.Q. It is not cached here, so
			// each call runs Q again.
			return LicenseKeyValidator.Q();
		}

		/// <summary>Returns the default schema location.</summary>
		private static string GetDefaultLocation() {
			// Used by GetProperty for "DefaultLocation". It must stay equal to the default of the
			// Location record in GetConnectionProperties.
			return "%APPDATA%\\CData\\Redshift Data Provider\\Schema";
		}
	}
}
