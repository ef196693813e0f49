/*
 * Keeps HTTP connections for the provider, either built fresh for each instance or shared through
 * a static pool keyed by connection id and iterator key. The constructor picks or creates the
 * underlying HttpConnection, then runs Configure on a new connection or the shorter Reconfigure on
 * a reused one. The Configure steps turn the settings table into option strings and calls on that
 * connection. ConnectionEventForwarder receives the connection's callbacks, passes them to an
 * optional listener and records status, cookies and certificate data on the owner. Static helpers
 * close pool entries by key, by prefix or by idle time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
namespace RedshiftProvider
{
	internal class HttpConnection2
	{
		private string url;
		/// <summary>
		/// Delegates with null settings, so GetConnectionId yields null and the connection is built
		/// unpooled.
		/// </summary>
		public HttpConnection2() : this((IValueTable) null)
		{
		}
		public HttpConnection2(IValueTable settings) : this(settings, GetConnectionId(settings))
		{
		}
		/// <summary>
		/// Takes the iterator key from the "iterator@key" setting when settings are present.
		/// </summary>
		public HttpConnection2(IValueTable settings, string connectionId) : this(settings, connectionId, settings != null ? settings.Ik("iterator@key") : null)
		{
		}
		private HttpConnection connection = null;
		private static int instanceCount = 0;
		private static string lastSessionKey = "";
		/// <summary>
		/// Shared by every instance and guarded by locking on itself; entries stay here until
		/// CloseConnection removes them.
		/// </summary>
		private static AliasDictionary<string, PooledConnection> pool = new AliasDictionary<string, PooledConnection>();
		private bool fromPool = false;
		private string poolKey = null;
		private PooledConnection pooledConnection = null;
		private string charset = "utf-8";
		private string requestData = null;
		private byte[] requestBytes = null;
		private string urlParameterName = "URL";
		private string contentType = null;
		private byte[] responseBytes = null;
		private bool responseHandled = false;
		private byte[] inputBuffer = new byte[0];
		private byte[] outputBuffer = new byte[0];
		private string httpMethod = null;
		private byte[] attachmentBytes = null;
		private ObjectDictionary requestHeaders = new ObjectDictionary();
		private ObjectDictionary queryParameters = new ObjectDictionary();
		private ConnectionEventForwarder eventForwarder = null;
		private ConnectionOptions listener = null;
		private string requestText = "";
		private string logFile = null;
		private int verbosity = 1;
		private ItemList<string> sensitiveParams = null;
		private bool hideRequestInLog = false;
		private bool hideResponseInLog = false;
		private string logConnectionId = null;
		private string sessionKey = null;
		private string customSetting1 = null;
		private string customSetting2 = null;
		private string sslServerCert = null;
		private string responseContentType = null;
		private string responseCharset = null;
		private string redirectLocation = null;
		private string contentEncoding = null;
		private string transferEncoding = null;
		private string lastModified = null;
		private int contentLength = -1;
		private bool aborted = false;
		private AliasDictionary<string, string> cookies = new AliasDictionary<string, string>();
		private Stream responseStream = null;
		private IValueTable pooledSettings = null;
		private string statusText = "";
		private string httpVersion = "1.1";
		private int statusCode = 0;
		private ObjectDictionary responseCookies = new ObjectDictionary();
		private ObjectDictionary responseHeaders = new ObjectDictionary();
		private byte[] serverCertEncoded = null;
		private string serverCertIssuer = "";
		private string serverCertSubject = "";
		private TypedList<string> errorMessagePaths = null;
		private TypedList<string> errorCodePaths = null;
		private TypedList<RetryRule> retryRules = null;
		private string errorMessageEncoding = null;
		private bool parseResponse = true;
		private string[] responseLines = new string[0];
		private int[] retryStatusCodes = new int[0];
		private long bytesReceived = 0L;
		private bool testFileIsByteData = false;
		/// <summary>
		/// The pool key is "connectionId:iteratorKey", or "connectionId:" with no iterator key. For
		/// example, id "c1" with iterator "7" gives "c1:7". The key stays null when Ro accepts
		/// connectionId, and the unpooled path runs whenever Ro accepts the key.
		/// </summary>
		public HttpConnection2(IValueTable settings, string connectionId, string iteratorKey)
		{
			if (connectionId == null)
			{
				connectionId = GetConnectionId(settings);
			}
			eventForwarder = new ConnectionEventForwarder(this);
			string key = null;
			if (!StringHelper.Ro(connectionId))
			{
				if (iteratorKey != null)
				{
					key = StringHelper.Df("{0}:{1}", new string[] { connectionId, iteratorKey });
				}
				else
				{
					key = StringHelper.Df("{0}:", new string[] { connectionId });
				}
			}
			if (StringHelper.Ro(key))
			{
				fromPool = false;
				poolKey = null;
				connection = new HttpConnection((ConnectionOptions) eventForwarder);
				if (settings != null)
				{
					this.Configure(settings);
				}
				pooledSettings = null;
			}
			else
			{
				fromPool = true;
				poolKey = key;
				// The whole lookup or creation happens under the pool lock, so two instances with
				// the same key cannot both create an entry.
				lock (pool)
				{
					if (pool.ContainsKey(key))
					{
						pooledConnection = pool.R(key);
						// If m returns false, the cached entry is not reused. This instance gets
						// its own unpooled connection, and the existing pool entry is left in
						// place.
						if (!pooledConnection.connection.m())
						{
							fromPool = false;
							pooledConnection = null;
							poolKey = null;
							connection = new HttpConnection((ConnectionOptions) eventForwarder);
							if (settings != null)
							{
								this.Configure(settings);
							}
							pooledSettings = null;
						}
						else
						{
							pooledConnection.Touch();
							connection = pooledConnection.connection;
							// The shared connection is given this instance's forwarder, so later
							// callbacks update this instance rather than the one that created the
							// entry.
							connection.G(eventForwarder);
							if (settings != null)
							{
								// Only logging, URL, headers, error handling and security are
								// reapplied. Authentication, proxy, firewall, cookies, defaults,
								// timeout and internal config keep the values from the first
								// configuration of this pooled connection.
								Reconfigure(settings);
							}
							if (this.IsFromPool())
							{
								pooledSettings = settings;
							}
						}
					}
					else
					{
						// KeepAlive is set before Configure so later settings are applied on top
						// of it. The entry is added to the pool only after Configure returns, so a
						// failed configuration, such as a bad URL, leaves nothing in the pool.
						connection = new HttpConnection((ConnectionOptions) eventForwarder);
						connection.Oh("KeepAlive=True");
						pooledConnection = new PooledConnection(connection);
						if (settings != null)
						{
							this.Configure(settings);
						}
						pool.R(key, pooledConnection);
						pooledSettings = null;
					}
				}
			}
		}
		public bool IsConnected()
		{
			return connection.X() == 1;
		}
		public bool IsFromPool()
		{
			return fromPool;
		}
		/// <summary>
		/// Collects keys under the lock and closes them afterwards, because CloseConnection takes
		/// the same lock. Prefix "a:" matches "a:1" and "a:" but not "ab:1". Expired entries of any
		/// id are closed as well.
		/// </summary>
		public static void RemoveByPrefix(string connectionId)
		{
			TypedList<string> keys = new TypedList<string>();
			lock (pool)
			{
				IBoxedValue iterator = pool.i();
				string prefix = connectionId + ":";
				while (iterator.HasNext())
				{
					string key = (string) iterator.Next();
					PooledConnection entry = pool.R(key);
					if (key.StartsWith(prefix) || entry.IsExpired())
					{
						keys.Add(key);
					}
				}
			}
			foreach (string key in keys)
			{
				CloseConnection(key);
			}
		}
		/// <summary>
		/// Builds "connectionId:iteratorKey" for each iterator key and closes only those currently
		/// in the pool.
		/// </summary>
		public static void CloseKeys(string connectionId, System.Collections.Generic.IList<string> iteratorKeys)
		{
			TypedList<string> keys = new TypedList<string>();
			lock (pool)
			{
				for (int index = 0; index < iteratorKeys.Count; index++)
				{
					string key = connectionId + ":" + iteratorKeys[index];
					if (pool.ContainsKey(key))
					{
						keys.Add(key);
					}
				}
			}
			foreach (string key in keys)
			{
				CloseConnection(key);
			}
		}
		public static void ResetInstanceCount()
		{
			instanceCount = 0;
		}
		protected internal static string GetConnectionId(IValueTable settings)
		{
			string connectionId = null;
			if (settings != null && StringHelper.uE(settings.Ik(""), false))
			{
				connectionId = settings.Ik("connectionid");
			}
			return connectionId;
		}
		private void ConfigureUrl(IValueTable settings)
		{
			url = settings.Ik("url");
			bool valid = url == null || url.ToLower().StartsWith("http://") || url.ToLower().StartsWith("https://");
			if (!valid)
			{
				throw LocalizedErrors.CreateError("HttpException", "The url must begin with http:// or https://");
			}
		}
		private void ConfigureAuthentication(IValueTable settings)
		{
			string user = settings.Ik("user");
			string password = settings.Ik("password");
			string authScheme = settings.Ik("");
			string kerberosSpn = settings.Ik("kerberosspn");
			string kerberosKdc = settings.Ik("kerberoskdc");
			string kerberosToken = settings.Ik("kerberostoken");
			string kerberosKeytabFile = settings.Ik("kerberosKeytabFile");
			// Maps the scheme name to a numeric code for J. A name that matches none of the
			// branches makes no J call.
			if (!StringHelper.Ro(authScheme))
			{
				if (StringUtil3.x(authScheme, "basic"))
				{
					connection.J(0);
				}
				else if (StringUtil3.x(authScheme, "digest"))
				{
					connection.J(1);
				}
				else if (StringUtil3.x(authScheme, "none"))
				{
					connection.J(3);
				}
				else if (StringUtil3.x(authScheme, "ntlm"))
				{
					connection.J(4);
				}
				else if (StringUtil3.x(authScheme, "negotiate"))
				{
					connection.J(5);
					// The KDC option is sent only with the negotiate scheme. The SPN, token and
					// keytab options below are sent whatever the scheme.
					if (!StringHelper.Ro(kerberosKdc))
					{
						connection.Oh("KerberosKDC=" + kerberosKdc);
					}
				}
			}
			if (!StringHelper.Ro(kerberosSpn))
			{
				connection.Oh("KerberosSPN=\"" + kerberosSpn + "\"");
			}
			if (!StringHelper.Ro(kerberosToken))
			{
				connection.Oh("KerberosToken=\"" + kerberosToken + "\"");
			}
			if (!StringHelper.Ro(kerberosKeytabFile))
			{
				connection.Oh("KerberosKeytabFile=\"" + kerberosKeytabFile + "\"");
			}
			if (!StringHelper.Ro(user))
			{
				connection.OC(user);
			}
			if (!StringHelper.Ro(password))
			{
				connection.e(password);
			}
		}
		private void ConfigureLogging(IValueTable settings)
		{
			// All logging settings are read only when "verbosity" is present. Otherwise logFile
			// stays null, and the log writes in ConfigureSecurity and LogKerberos are skipped.
			if (!StringHelper.Ro(settings.Ik("verbosity")))
			{
				this.logFile = settings.Ik("logfile");
				verbosity = StringHelper.uw(settings.Ik("verbosity"), 1);
				hideRequestInLog = StringHelper.uE(settings.Ik("hiderequestfromlogfile"), false);
				hideResponseInLog = StringHelper.uE(settings.Ik("hideresponsefromlogfile"), false);
				logConnectionId = settings.Ik("connectionid");
				// A failure to set the component log level is ignored, so logging problems never
				// stop configuration.
				try
				{
					connection.Oh("LogLevel=" + ToComponentLogLevel(verbosity));
				}
				catch (System.Exception)
				{
				}
				string sensitiveUrlParams = settings.Ik("sensitiveurlparams");
				string authScheme = settings.Ik("");
				// "Authorization" is added to the sensitive names only when sensitive URL params
				// are given and the scheme is basic.
				if (!StringHelper.Ro(sensitiveUrlParams))
				{
					sensitiveParams = new ItemList<string>();
					sensitiveParams.C((System.Collections.Generic.ICollection<string>) StringHelper.uT(sensitiveUrlParams, true));
					if (authScheme != null && StringUtil3.x(authScheme, "basic"))
					{
						sensitiveParams.Add("Authorization");
					}
				}
			}
		}
		private void ApplyInternalConfig(IValueTable settings)
		{
			if (settings.IX("internalconfig") > 0)
			{
				int count = settings.IX("internalconfig");
				// Each "internalconfig" entry is passed to Oh unchanged, in order, before the
				// specific options below.
				for (int index = 0; index < count; index++)
				{
					connection.Oh(settings.JY("internalconfig", index));
				}
			}
			string recordToFile = settings.Ik("recordtofile");
			if (!StringHelper.Ro(recordToFile))
			{
				connection.Oh("RecordToFile=\"" + recordToFile + "\"");
			}
			// The internal security API takes precedence; the managed one is requested only when
			// the internal one is not.
			if (StringHelper.uE(settings.Ik("UseInternalSecurityAPI"), false))
			{
				connection.Oh("UseInternalSecurityAPI=true");
			}
			else if (StringHelper.uE(settings.Ik("UseManagedSecurityAPI"), false))
			{
				connection.Oh("UseManagedSecurityAPI=true");
			}
			if (StringHelper.uE(settings.Ik("UsePlatformHTTP"), false))
			{
				// Requesting the platform HTTP client also sends KeepAlive=True.
				connection.Oh("UsePlatformHTTPClient=true");
				connection.Oh("KeepAlive=True");
			}
			if (!StringHelper.Ro(settings.Ik("SSLEnabledProtocols")))
			{
				connection.Oh("SSLEnabledProtocols=" + settings.Ik("SSLEnabledProtocols"));
			}
			if (StringHelper.uE(settings.Ik("PreAuthenticate"), false))
			{
				connection.Oh("PreAuthenticate=true");
			}
			if (!StringHelper.Ro(settings.Ik("PostDataAfterNegotiate")))
			{
				// The value is parsed as a boolean with true as the fallback passed to uE, and the
				// parsed result is sent rather than the raw text.
				connection.Oh("PostDataAfterNegotiate=" + StringHelper.uE(settings.Ik("PostDataAfterNegotiate"), true));
			}
		}
		private void ConfigureErrorHandling(IValueTable settings)
		{
			if (settings != null)
			{
				if (!StringHelper.Ro(settings.Ik("retrystatuscodes")))
				{
					// Each comma-style item is converted with RS in order. For example, "429,503"
					// gives {429, 503}.
					string[] codes = StringHelper.uT(settings.Ik("retrystatuscodes"), true);
					retryStatusCodes = new int[codes.Length];
					for (int index = 0; index < codes.Length; index++)
					{
						retryStatusCodes[index] = StringHelper.RS(codes[index]);
					}
				}
				if (settings.IX("errormessagepath") > 0)
				{
					errorMessagePaths = new TypedList<string>();
					for (int index = 0; index < settings.IX("errormessagepath"); index++)
					{
						errorMessagePaths.Add(settings.JY("errormessagepath", index));
					}
				}
				if (settings.IX("errorcodepath") > 0)
				{
					errorCodePaths = new TypedList<string>();
					for (int index = 0; index < settings.IX("errorcodepath"); index++)
					{
						errorCodePaths.Add(settings.JY("errorcodepath", index));
					}
				}
				// Retry rules are built only when retry paths and retry values are both present
				// and equal in number. A mismatch silently yields no rules.
				if (settings.IX("errorretrypath") > 0 && settings.IX("errorretryvalue") > 0 && settings.IX("errorretrypath") == settings.IX("errorretryvalue"))
				{
					string matchType = "EQUALS";
					// The match type applies to every rule; anything other than CONTAINS keeps
					// EQUALS.
					if (!StringHelper.Ro(settings.Ik("retrymatch")) && StringHelper.uf(settings.Ik("retrymatch"), "CONTAINS"))
					{
						matchType = "CONTAINS";
					}
					retryRules = new TypedList<RetryRule>();
					for (int index = 0; index < settings.IX("errorretrypath"); index++)
					{
						RetryRule rule = new RetryRule("");
						rule.t(settings.JY("errorretrypath", index));
						rule.d(settings.JY("errorretryvalue", index));
						// Max-retry and wait-time lists may be shorter than the paths. With 3
						// paths and 1 max-retry value, only rule 0 gets an R call.
						if (settings.IX("errormaxreqretries") > index)
						{
							rule.R(StringHelper.uw(settings.JY("errormaxreqretries", index), -1));
						}
						if (settings.IX("errorretrywaittime") > index)
						{
							rule.f(StringHelper.uw(settings.JY("errorretrywaittime", index), -1));
						}
						rule.e(matchType);
						retryRules.Add(rule);
					}
				}
				if (!StringHelper.Ro(settings.Ik("errormessageencoding")))
				{
					errorMessageEncoding = settings.Ik("errormessageencoding");
				}
			}
		}
		private void ConfigureHeaders(IValueTable settings)
		{
			if (settings.IX("header:name") > 0)
			{
				int nameCount = settings.IX("header:name");
				int valueCount = settings.IX("header:value");
				// Names and values are paired by index, so their counts must match before any
				// header is stored.
				if (nameCount != valueCount)
				{
					throw new ProtocolVersionException("Mismatch between header:name and header:value parameters");
				}
				for (int index = 0; index < nameCount; index++)
				{
					string name = settings.JY("header:name", index);
					string value = settings.JY("header:value", index);
					requestHeaders.SetValue(name, value);
				}
			}
		}
		private void ConfigureProxy(IValueTable settings)
		{
			int proxyPort = -1;
			string proxyUser = null;
			string proxyPassword = null;
			string proxyAuthScheme = null;
			string proxyAuthToken = null;
			string proxySslType = "auto";
			string proxyExceptions = null;
			string proxyServer = settings.Ik("proxy_server");
			string proxyAuto = settings.Ik("proxy_auto");
			// Only the text "true", in any case, turns on automatic proxy detection. With auto on,
			// any explicit proxy_server is ignored.
			if (StringHelper.Ro(proxyAuto))
			{
				proxyAuto = "false";
			}
			else
			{
				proxyAuto = proxyAuto.ToLower();
			}
			bool useProxy = !StringHelper.Ro(proxyServer) && !proxyAuto.Equals("true");
			if (useProxy)
			{
				// Port, credentials, exception list and SSL type are read only for an explicit
				// proxy.
				proxyPort = StringHelper.uw(settings.Ik("proxy_port"), 0);
				proxyUser = settings.Ik("proxy_user");
				proxyPassword = settings.Ik("proxy_password");
				proxyAuthToken = settings.Ik("proxy_authtoken");
				proxyAuthScheme = settings.Ik("");
				proxyExceptions = settings.Ik("proxy_exceptions");
				string sslType = settings.Ik("proxy_ssltype");
				if (sslType != null)
				{
					proxySslType = sslType;
				}
			}
			if (useProxy)
			{
				connection.i(proxyServer, proxyPort);
				if (!StringHelper.Ro(proxyAuthScheme))
				{
					if (StringUtil3.x(proxyAuthScheme, "basic"))
					{
						connection.T(0);
					}
					else if (StringUtil3.x(proxyAuthScheme, "digest"))
					{
						connection.T(1);
					}
					else if (StringUtil3.x(proxyAuthScheme, "proprietary"))
					{
						connection.T(2);
					}
					else if (StringUtil3.x(proxyAuthScheme, "none"))
					{
						connection.T(3);
					}
					else if (StringUtil3.x(proxyAuthScheme, "ntlm"))
					{
						connection.T(4);
					}
					else if (StringUtil3.x(proxyAuthScheme, "negotiate"))
					{
						connection.T(5);
					}
				}
				if (!StringHelper.Ro(proxyUser))
				{
					connection.Oa(proxyUser);
				}
				if (!StringHelper.Ro(proxyPassword))
				{
					connection.OO(proxyPassword);
				}
				if (!StringHelper.Ro(proxyAuthToken))
				{
					connection.Oh("ProxyAuthorization=" + proxyAuthToken);
				}
				// The SSL type defaults to "auto". An unknown value matches no branch and makes no
				// OV call.
				if (StringUtil3.x(proxySslType, "auto"))
				{
					connection.OV(0);
				}
				else if (StringUtil3.x(proxySslType, "always"))
				{
					connection.OV(1);
				}
				else if (StringUtil3.x(proxySslType, "never"))
				{
					connection.OV(2);
				}
				else if (StringUtil3.x(proxySslType, "tunnel"))
				{
					connection.OV(3);
				}
				if (!StringHelper.Ro(proxyExceptions))
				{
					connection.Oh("ProxyExceptionsList=" + proxyExceptions);
				}
			}
			if (proxyAuto.Equals("true"))
			{
				// With automatic detection, proxy read errors are configured not to be raised.
				connection.Oh("RaiseProxyReadErrors=false");
				connection.OG(true);
			}
		}
		private void ConfigureFirewall(IValueTable settings)
		{
			string firewallServer = settings.Ik("firewall_server");
			if (!StringHelper.Ro(firewallServer))
			{
				// Settings are read only when a firewall server is named. The password is passed
				// only together with a user, and an unknown firewall type makes no B call.
				int firewallPort = StringHelper.uw(settings.Ik("firewall_port"), 0);
				string firewallUser = settings.Ik("firewall_user");
				string firewallPassword = settings.Ik("firewall_password");
				string firewallType = StringHelper.uS(settings.Ik("firewall_type"), "");
				connection.Y();
				connection.L(firewallServer);
				connection.U(firewallPort);
				if (!StringHelper.Ro(firewallUser))
				{
					connection.C(firewallUser);
					connection.i(firewallPassword);
				}
				if (StringUtil3.x(firewallType, "none"))
				{
					connection.B(0);
				}
				else if (StringUtil3.x(firewallType, "tunnel"))
				{
					connection.B(1);
				}
				else if (StringUtil3.x(firewallType, "socks4"))
				{
					connection.B(2);
				}
				else if (StringUtil3.x(firewallType, "socks5"))
				{
					connection.B(3);
				}
			}
		}
		private void ConfigureSecurity(IValueTable settings)
		{
			string charsetValue = settings.Ik("charset");
			if (!StringHelper.Ro(charsetValue))
			{
				charset = charsetValue;
			}
			// Creates an empty list when ConfigureLogging did not build one, so sensitiveParams is
			// non-null after Configure or Reconfigure.
			if (sensitiveParams == null)
			{
				sensitiveParams = new ItemList<string>();
			}
			sessionKey = settings.Ik("");
			if (!StringHelper.Ro(sessionKey))
			{
				// lastSessionKey is static. A session key that differs from the last one seen by
				// any instance resets the shared instance count.
				if (!sessionKey.Equals(lastSessionKey))
				{
					ResetInstanceCount();
				}
				lastSessionKey = sessionKey;
			}
			testFileIsByteData = StringHelper.uE(settings.Ik("__httpTestFileIsByteData"), testFileIsByteData);
			customSetting1 = settings.Ik("");
			customSetting2 = settings.Ik("");
			sslServerCert = settings.Ik("sslcert");
			if (!StringHelper.Ro(sslServerCert))
			{
				bool loaded = false;
				// The certificate is first tried through OF when d accepts the value. If that is
				// not tried or it throws, the value is passed through m to c instead. Failures are
				// written to the log at level 4 only when a log file is set, and are otherwise
				// swallowed.
				if (StringHelper.d(sslServerCert))
				{
					try
					{
						connection.OF(sslServerCert);
						loaded = true;
					}
					catch (System.Exception ex)
					{
						if (!StringHelper.Ro(this.logFile))
						{
							LogFactory.d(this.logFile).v(4, "SSLServerCert File: " + StringHelper.Px(ex));
						}
					}
				}
				if (!loaded)
				{
					try
					{
						connection.c(9, StringHelper.m(sslServerCert, false), "", "*");
					}
					catch (System.Exception ex)
					{
						if (!StringHelper.Ro(this.logFile))
						{
							LogFactory.d(this.logFile).v(4, "SSLServerCert Encoded: " + StringHelper.Px(ex));
						}
					}
				}
				try
				{
					// The same certificate value is always also sent as SSLServerCACerts,
					// whichever of the two loads above succeeded.
					connection.Oh("SSLServerCACerts=" + StringHelper.m(sslServerCert, false));
				}
				catch (System.Exception ex)
				{
					if (!StringHelper.Ro(this.logFile))
					{
						LogFactory.d(this.logFile).v(4, "SSLServerCACert: " + StringHelper.Px(ex));
					}
				}
			}
			if (!StringHelper.Ro(settings.Ik("localhost")))
			{
				connection.x(settings.Ik("localhost"));
			}
			if (!StringHelper.Ro(settings.Ik("SSLClientCert")))
			{
				int certType = StringHelper.Pn(settings.Ik("SSLClientCertType"));
				string clientCert = settings.Ik("SSLClientCert");
				string certPassword = StringHelper.Ro(settings.Ik("SSLClientCertPassword")) ? "" : settings.Ik("SSLClientCertPassword");
				string certSubject = StringHelper.Ro(settings.Ik("SSLClientCertSubject")) ? "*" : settings.Ik("SSLClientCertSubject");
				// A Pn result of -1 stops configuration with an error naming the rejected type.
				if (certType == -1)
				{
					throw new ProtocolVersionException("The SSLClientCertType value '" + settings.Ik("SSLClientCertType") + "' is invalid.");
				}
				connection.y(certType, clientCert, certPassword, certSubject);
			}
		}
		private void ApplyDefaults(IValueTable settings)
		{
			connection.OB(0L);
			connection.Oh("SynchronizeEvents=false");
			// 0x10100 is 65792 bytes for both buffer options.
			connection.Oh("OutBufferSize=0x10100");
			connection.Oh("InBufferSize=0x10100");
			connection.Oh("SSLIncludeCertChain=True");
			if (StringHelper.Ro(settings.Ik("useragent")))
			{
				connection.Oh("UserAgent=EvdeFen Data Provider Engine - www.vendor.example - Accepts: gzip");
			}
			else
			{
				connection.Oh("UserAgent=" + settings.Ik("useragent"));
			}
			connection.Oh("HTTPVersion=1.1");
			connection.V(true);
			connection.h(1);
			connection.OQ(60);
			connection.Oh("AllowNTLMFallback=True");
		}
		/// <summary>
		/// ConfigureLogging runs first so logFile and sensitiveParams are set before
		/// ConfigureSecurity uses them. The "timeout" OQ call follows ApplyDefaults' OQ(60) call.
		/// </summary>
		private void Configure(IValueTable settings)
		{
			this.ConfigureLogging(settings);
			this.ApplyDefaults(settings);
			ConfigureUrl(settings);
			ConfigureAuthentication(settings);
			int cookieCount = settings.IX("cookiename");
			// The loop runs to the larger of the two counts. For example, 2 names and 3 values
			// give 3 iterations.
			cookieCount = cookieCount < settings.IX("cookievalue") ? settings.IX("cookievalue") : cookieCount;
			for (int index = 0; index < cookieCount; index++)
			{
				cookies.R(settings.JY("cookiename", index), settings.JY("cookievalue", index));
			}
			ConfigureHeaders(settings);
			connection.OQ(StringHelper.uw(settings.Ik("timeout"), 60));
			ConfigureProxy(settings);
			ConfigureFirewall(settings);
			ApplyInternalConfig(settings);
			ConfigureErrorHandling(settings);
			ConfigureSecurity(settings);
		}
		private void Reconfigure(IValueTable settings)
		{
			this.ConfigureLogging(settings);
			ConfigureUrl(settings);
			ConfigureHeaders(settings);
			ConfigureErrorHandling(settings);
			ConfigureSecurity(settings);
		}
		/// <summary>
		/// The first existence check is made outside the lock. Removal happens under the lock, and
		/// the connection is closed outside it. Errors while closing are swallowed, because the
		/// entry is already out of the pool.
		/// </summary>
		public static void CloseConnection(string key)
		{
			if (key == null || !pool.ContainsKey(key))
			{
				return;
			}
			PooledConnection entry = null;
			lock (pool)
			{
				entry = pool.R(key);
				pool.C(key);
			}
			if (entry != null && entry.connection != null)
			{
				try
				{
					entry.connection.F(false);
					entry.connection.Dispose();
					entry.connection = null;
				}
				catch (System.Exception)
				{
				}
			}
		}
		private void LeavePool()
		{
			poolKey = null;
			fromPool = false;
			pooledConnection = null;
		}
		/// <summary>
		/// Maps verbosity to the component's level: 1 or less gives 0, 2 gives 1, 3 gives 2, and 4
		/// or more gives 3. For example, 5 gives 3.
		/// </summary>
		private static int ToComponentLogLevel(int level)
		{
			if (level <= 1)
			{
				return 0;
			}
			if (level == 2)
			{
				return 1;
			}
			if (level == 3)
			{
				return 2;
			}
			return 3;
		}
		/// <summary>
		/// Maps a component log level to LogFactory's: 0 or less gives 1, 1 gives 2, 2 gives 3, and
		/// 3 or more gives 4.
		/// </summary>
		private static int ToLogLevel(int level)
		{
			if (level <= 0)
			{
				return 1;
			}
			if (level == 1)
			{
				return 2;
			}
			if (level == 2)
			{
				return 3;
			}
			return 4;
		}
		/// <summary>
		/// Each callback first passes the event to the owner's listener when one is set, then
		/// records state on the owner.
		/// </summary>
		internal sealed class ConnectionEventForwarder : ConnectionOptions, IBinaryEmitter
		{
			private HttpConnection2 owner;
			public ConnectionEventForwarder(HttpConnection2 owner)
			{
				this.owner = owner;
			}
			public void OnStatusChanged(int code, string description)
			{
				if (this.owner.listener != null)
				{
					((IBinaryEmitter) this.owner.listener).OnStatusChanged(code, description);
				}
				this.owner.statusCode = code;
				this.owner.statusText = description;
			}
			public void OnHeaderReceived(string field, int index, string value)
			{
				if (this.owner.listener != null)
				{
					this.owner.listener.OnHeaderReceived(field, index, value);
				}
			}
			public void OnResponseComplete(int code, string description)
			{
				if (this.owner.listener != null)
				{
					this.owner.listener.OnResponseComplete(code, description);
				}
				if (!this.owner.IsFromPool())
				{
					this.owner.LeavePool();
				}
			}
			public void OnProgress(int value)
			{
				if (this.owner.listener != null)
				{
					this.owner.listener.OnProgress(value);
				}
			}
			public void OnError(int code, string description)
			{
				if (this.owner.listener != null)
				{
					this.owner.listener.OnError(code, description);
				}
				// The status is recorded only when StringHelper.w returns false.
				if (!StringHelper.w())
				{
					this.owner.statusCode = code;
					this.owner.statusText = description;
				}
			}
			public void OnRequestLine(string method, string line)
			{
				if (this.owner.listener != null)
				{
					this.owner.listener.OnRequestLine(method, line);
				}
			}
			public void OnCheckAuth(string location, bool[] accept)
			{
				if (this.owner.listener != null)
				{
					this.owner.listener.OnCheckAuth(location, accept);
				}
				// When connected, the auth check is accepted and the response headers and cookies
				// gathered so far are cleared.
				if (this.owner.IsConnected())
				{
					accept[0] = true;
					this.owner.responseHeaders.Clear();
					this.owner.responseCookies.Clear();
				}
			}
			public void OnCookieSet(string name, string value, string expires, string domain, string path, bool secure)
			{
				if (this.owner.listener != null)
				{
					((IBinaryEmitter) this.owner.listener).OnCookieSet(name, value, expires, domain, path, secure);
				}
				// Builds "value; expires=…; domain=…; path=…; secure", skipping each part that is
				// absent. A second cookie with the same name turns the stored string into an
				// ObjectList holding both, and later ones are appended to it.
				string cookie = value;
				if (!StringHelper.Ro(expires))
				{
					cookie = cookie + "; expires=" + expires;
				}
				if (!StringHelper.Ro(domain))
				{
					cookie = cookie + "; domain=" + domain;
				}
				if (!StringHelper.Ro(path))
				{
					cookie = cookie + "; path=" + path;
				}
				if (secure)
				{
					cookie += "; secure";
				}
				if (this.owner.responseCookies.ContainsKey(name))
				{
					if (this.owner.responseCookies.GetValue(name) is ObjectList)
					{
						((ObjectList) this.owner.responseCookies.GetValue(name)).Add(cookie);
					}
					else
					{
						ObjectList values = new ObjectList();
						values.Add((string) this.owner.responseCookies.GetValue(name));
						values.Add(cookie);
						this.owner.responseCookies.Remove(name);
						this.owner.responseCookies.SetValue(name, values);
					}
				}
				else
				{
					this.owner.responseCookies.SetValue(name, cookie);
				}
			}
			public void OnRedirect(string version, int code, string description)
			{
				if (this.owner.listener != null)
				{
					this.owner.listener.OnRedirect(version, code, description);
				}
				this.owner.httpVersion = version;
				this.owner.statusCode = code;
				this.owner.statusText = description;
			}
			public void OnStatusCode(int code)
			{
				if (this.owner.listener != null)
				{
					((IBinaryEmitter) this.owner.listener).OnStatusCode(code);
				}
			}
			public void OnDataChunk(int direction, long offset, int length, byte[] data)
			{
				if (this.owner.listener != null)
				{
					((IBinaryEmitter) this.owner.listener).OnDataChunk(direction, offset, length, data);
				}
			}
			public void OnText(string text)
			{
				if (this.owner.listener != null)
				{
					this.owner.listener.OnText(text);
				}
			}
			public void OnRequestSent(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
			{
				// The validator is consulted only when the certificate was not already accepted.
				// If it throws, accept keeps its prior value. The listener sees the result and can
				// still change accept afterwards.
				if (!accept[0])
				{
					try
					{
						accept[0] = CertificateValidator.VerifyCertificate(StringHelper.Rx(this.owner.sslServerCert), this.owner.logFile, certEncoded, accept[0]);
					}
					catch (System.Exception)
					{
					}
				}
				if (this.owner.listener != null)
				{
					((IBinaryEmitter) this.owner.listener).OnRequestSent(certEncoded, certSubject, certIssuer, status, accept);
				}
				this.owner.serverCertEncoded = certEncoded;
				this.owner.serverCertIssuer = certIssuer;
				this.owner.serverCertSubject = certSubject;
			}
			public void LogKerberos(int level, string message, string source)
			{
				if (!StringHelper.Ro(this.owner.logFile))
				{
					// Only messages whose source StringUtil3.x accepts against "Kerberos" are
					// logged. The connection id is prefixed when one is known.
					if (source != null && StringUtil3.x(source, "Kerberos"))
					{
						if (!StringHelper.Ro(this.owner.logConnectionId))
						{
							LogFactory log = LogFactory.d(this.owner.logFile);
							log.A(HttpConnection2.ToLogLevel(level), "[Connection: {0}]\t{1}", new string[] { this.owner.logConnectionId, message });
						}
						else
						{
							LogFactory.d(this.owner.logFile).v(HttpConnection2.ToLogLevel(level), message);
						}
					}
				}
			}
		}
		internal sealed class PooledConnection
		{
			private System.DateTime lastUsed;
			public HttpConnection connection;
			private long expiryMinutes = 20L;
			public PooledConnection(HttpConnection connection)
			{
				this.connection = connection;
				Touch();
			}
			/// <summary>
			/// The entry is expired when idle for strictly more than 20 minutes since the last
			/// Touch, measured with local time. At 21 minutes it is expired; at exactly 20 it is
			/// not.
			/// </summary>
			public bool IsExpired()
			{
				System.TimeSpan idle = System.DateTime.Now - lastUsed;
				return idle.TotalMinutes > expiryMinutes;
			}
			public void Touch()
			{
				lastUsed = System.DateTime.Now;
			}
		}
	}
}
