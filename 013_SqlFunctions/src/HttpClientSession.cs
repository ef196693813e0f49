/*
 * Builds and configures an HTTP client connection from a row of named settings, relays the
 * connection's events to an optional result handler, and can share connections through a static
 * pool. The constructor chain derives a pool key from a connection id and an optional suffix. With
 * no key, a new ConnectionHandle is created and fully configured. With a key, the pool is
 * consulted under a lock, and the entry is either reused with a lighter reconfiguration, bypassed,
 * or created and registered. The nested EventForwarder is handed to each ConnectionHandle and
 * records status, cookie and certificate details on the session, while static release methods
 * remove pool entries and dispose their connections; ErrorMessages2 supplies the Japanese text for
 * the URL error.
 */
using System;
using System.Data;
using System.Net;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions {
	#region HttpClientSession
	/// <summary>
	/// Each instance holds its own configuration and received response data, while connectionPool,
	/// lastSessionKey and requestCounter are static and shared by every instance.
	/// </summary>
	internal class HttpClientSession
	{
		#region Constructors and Destructors

		/// <summary>
		/// Chains with null properties, so GetConnectionId yields null and the main constructor
		/// builds an unpooled connection without calling Configure.
		/// </summary>
		public HttpClientSession()
			: this( (ResultRow)null) 
		{
		}
		/// <summary>
		/// The connection id is null unless the properties enable pooling; the next constructor
		/// then supplies the pool suffix.
		/// </summary>
		public HttpClientSession(ResultRow connectionProps)
			: this(connectionProps, GetConnectionId(connectionProps)) 
		{
		}
		/// <summary>
		/// Uses the "iterator@key" value as the pool suffix: a null suffix gives the key "id:", a
		/// non-null one gives "id:suffix", and null properties give a null suffix.
		/// </summary>
		public HttpClientSession(ResultRow connectionProps, string connection)
			: this(connectionProps, connection, connectionProps != null ? connectionProps.uT("iterator@key") : null) 
		{
		}

		
		/// <summary>
		/// Returns the "connectionid" value only when properties is non-null and ParseBoolStrict of
		/// the flag value returns true, with false as the default; every other case returns null,
		/// which leaves the session unpooled.
		/// </summary>
		protected internal static string GetConnectionId(ResultRow properties) {
			string connectionId = null;
			string result;
			bool notPooled = properties == null || !Utilities.ParseBoolStrict(properties.uT(""), false);
			if (!notPooled) {
				connectionId = properties.uT("connectionid");
			}
			result = connectionId;
			return result;
		}

		#endregion

		/// <summary>
		/// True when connection.a() returns 1; ForwardRedirect relies on it to decide whether to
		/// force acceptance and reset the collected response headers and cookies.
		/// </summary>
		public bool IsReady() {
			bool ready = connection.a() == 1;
			return ready;
		}
		/// <summary>
		/// Static and shared by all sessions; ResetCounter sets it to zero, and ConfigureSsl calls
		/// ResetCounter when the session key changes.
		/// </summary>
		static private int requestCounter = 0;
		
		/// <summary>
		/// Either a fresh ConnectionHandle or the handle shared from a pool entry; in both cases it
		/// is given this session's eventForwarder.
		/// </summary>
		private ConnectionHandle connection = null;
		/// <summary>
		/// Event sink given to ConnectionHandle. Each callback first passes the event to the
		/// session's resultHandler when one is set, then updates session state. Several callbacks
		/// cast resultHandler to IBinaryWriter, so a handler that reaches them without implementing
		/// that interface causes an InvalidCastException.
		/// </summary>
		internal sealed class EventForwarder: IResultHandler, IBinaryWriter {
			HttpClientSession session;
			public EventForwarder(HttpClientSession owner) {
				session = owner;
			}
			/// <summary>
			/// Records the code and description on the session after the handler has seen them, so
			/// the session reflects the latest status.
			/// </summary>
			public void ForwardStatus(int code, string description) {
				bool noHandler = session.resultHandler == null;
				if ( !noHandler ) {
					( (IBinaryWriter)session.resultHandler ).ForwardStatus(code, description);
				}
				session.statusCode = code;
				session.statusDescription = description;

				OnEventHandled();
			}
			
			public void ForwardDetail(string text, int code, string description) {
				bool noHandler = session.resultHandler == null;
				if ( !noHandler ) {
					session.resultHandler.ForwardDetail(text, code, description);
				}

				OnEventHandled();
			}
			/// <summary>
			/// After forwarding, a pooled session is detached through ResetPooling; the entry
			/// itself stays in connectionPool and is not disposed here.
			/// </summary>
			public void ForwardFailure(int code, string description) {
				bool noHandler = session.resultHandler == null;
				if ( !noHandler ) {
					session.resultHandler.ForwardFailure(code, description);
				}
				noHandler = session.IsPooled();
				if ( !noHandler ) {
					session.ResetPooling();
				}
			}

			
			public void ForwardComplete(int code) {
				bool noHandler = session.resultHandler == null;
				if ( !noHandler ) {
					session.resultHandler.ForwardComplete(code);
				}

				OnEventHandled();
			}
			public void ForwardStatusReport(int code, string description) {
				bool noHandler = session.resultHandler == null;
				if ( !noHandler ) {
					session.resultHandler.ForwardStatusReport(code, description);
				}
				noHandler = Utilities.AlwaysFalse();
				if ( !noHandler ) {
					session.statusCode = code;
					session.statusDescription = description;
				}

				OnEventHandled();
			}
			public void ForwardHeader(string name, string value) {
				bool noHandler = session.resultHandler == null;
				if ( !noHandler ) {
					session.resultHandler.ForwardHeader(name, value);
				}

				OnEventHandled();
			}
			/// <summary>
			/// The handler sees the redirect first and may set accept[0], so accept needs at least
			/// one element. If the session IsReady, accept[0] is forced to true and the headers and
			/// cookies gathered so far are cleared, so the redirected response starts with empty
			/// collections.
			/// </summary>
			public void ForwardRedirect(string location, bool[] accept) {
				bool noHandler = session.resultHandler == null;
				if ( !noHandler ) {
					session.resultHandler.ForwardRedirect(location, accept);
				}
				noHandler = !session.IsReady();
				if ( !noHandler ) {
					accept[0] = true;
					session.responseHeaders.Clear();
					session.responseCookies.Clear();
				}

				OnEventHandled();
			}
			/// <summary>
			/// Collects response cookies on the session as strings in Set-Cookie style, keyed by
			/// cookie name, after passing the raw parts to the handler.
			/// </summary>
			public void ForwardCookie(string name, string value, string expires, string domain, string path, bool secure) {
				string cookie;
				ObjectList cookieList;
				bool flag = session.resultHandler == null;
				if ( !flag ) {
					( (IBinaryWriter)session.resultHandler ).ForwardCookie(name, value, expires, domain, path, secure);
				}

				// Attributes are appended in the order expires, domain, path, secure, each only
				// when present; e.g. value "v" with domain "d" and secure true gives "v; domain=d;
				// secure".
				cookie = value;
				flag = Utilities.IsNullOrEmpty(expires);
				if ( !flag ) {
					cookie = cookie + "; expires=" + expires;
				}
				flag = Utilities.IsNullOrEmpty(domain);
				if ( !flag ) {
					cookie = cookie + "; domain=" + domain;
				}
				flag = Utilities.IsNullOrEmpty(path);
				if ( !flag ) {
					cookie = cookie + "; path=" + path;
				}
				flag = !secure;
				if ( !flag ) {
					cookie += "; secure";
				}
				// The first cookie with a given name is stored as a plain string; a second one
				// replaces it with an ObjectList holding both strings, and later ones are appended
				// to that list, so readers must handle both shapes.
				flag = !session.responseCookies.ContainsKey(name);
				if ( !flag ) {
					flag = !( session.responseCookies.GetValue(name) is ObjectList );
					if ( !flag ) {
						( (ObjectList)session.responseCookies.GetValue(name) ).Add(cookie);
					} else {
						cookieList = new ObjectList();
						cookieList.Add( (string)session.responseCookies.GetValue(name) );
						cookieList.Add(cookie);
						session.responseCookies.Remove(name);
						session.responseCookies.ReplaceValue(name, cookieList);
					}
				} else {
					session.responseCookies.ReplaceValue(name, cookie);
				}

				OnEventHandled();
			}
			/// <summary>
			/// Stores the HTTP version together with the code and description, overwriting what
			/// ForwardStatus recorded earlier.
			/// </summary>
			public void ForwardAuthChallenge(string version, int code, string description) {
				bool noHandler = session.resultHandler == null;
				if ( !noHandler ) {
					session.resultHandler.ForwardAuthChallenge(version, code, description);
				}
				session.httpVersion = version;
				session.statusCode = code;
				session.statusDescription = description;

				OnEventHandled();
			}
			public void ForwardFinish(int code) {
				bool noHandler = session.resultHandler == null;
				if ( !noHandler ) {
					( (IBinaryWriter)session.resultHandler ).ForwardFinish(code);
				}

				OnEventHandled();
			}
			public void ForwardWrite(int direction, long bytesTransferred, int percentDone, byte[] text) {
				bool noHandler = session.resultHandler == null;
				if ( !noHandler ) {
					( (IBinaryWriter)session.resultHandler ).ForwardWrite(direction, bytesTransferred, percentDone, text);
				}

				OnEventHandled();
			}
			public void ForwardMethod(string method) {
				bool noHandler = session.resultHandler == null;
				if ( !noHandler ) {
					session.resultHandler.ForwardMethod(method);
				}

				OnEventHandled();
			}
			/// <summary>
			/// Certificate check. If accept[0] is still false, VerifyCertificate receives the PEM
			/// content of the sslCert setting, the log file and the encoded certificate; any
			/// exception is swallowed, which leaves accept[0] false. The handler then sees the
			/// outcome and may change it.
			/// </summary>
			public void ForwardChunk(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
				bool flag = accept[0];
				if ( !flag ) {
					try {
						accept[0] = SslCertificateChecker.VerifyCertificate(Utilities.GetPemContent(session.sslCert), session.logFile, certEncoded, accept[0]);
					} catch ( Exception ) {
					}
				}
				flag = session.resultHandler == null;
				if ( !flag ) {
					( (IBinaryWriter)session.resultHandler ).ForwardChunk(certEncoded, certSubject, certIssuer, status, accept);
				}
				// The raw certificate bytes are kept, certificateDetail receives the issuer and
				// certificateSource receives the subject.
				session.certificateData = certEncoded;
				session.certificateDetail = certIssuer;
				session.certificateSource = certSubject;

				OnEventHandled();
			}
			private void OnEventHandled() {
			}
			/// <summary>
			/// Writes only to the session's log file and never to resultHandler. It logs only when
			/// a log file is set and StringSlicer.t accepts logType against "Kerberos"; a null
			/// logType is skipped.
			/// </summary>
			public void ForwardAuthDetail(int level, string message, string logType) {
				bool skip = Utilities.IsNullOrEmpty(session.logFile);
				if ( !skip ) {
					skip = logType == null || !StringSlicer.t(logType, "Kerberos");
					if ( !skip ) {
						// With a connectionId, the message is written through LogFormat as e.g.
						// "[Connection: c1]\tmsg"; without one it is logged unchanged. In both
						// cases the level goes through MapLogLevel.
						skip = Utilities.IsNullOrEmpty(session.connectionId);
						if ( !skip ) {
							Logger logger = Logger.Find(session.logFile);
							int logLevel = HttpClientSession.MapLogLevel(level);
							string format = "[Connection: {0}]\t{1}";
							string[] formatArgs = new string[2];
							formatArgs[0] = session.connectionId;
							formatArgs[1] = message;
							logger.LogFormat(logLevel, format, formatArgs);
						} else {
							Logger.Find(session.logFile).Log(HttpClientSession.MapLogLevel(level), message);
						}
					}
				}
			}
		}
		/// <summary>
		/// Created once in the main constructor and handed to whichever ConnectionHandle the
		/// session ends up using.
		/// </summary>
		private HttpClientSession.EventForwarder eventForwarder = null;

		/// <summary>
		/// When null, events only update session state.
		/// </summary>
		private IResultHandler resultHandler = null;
		/// <summary>
		/// The "id:suffix" key of the pool entry this session uses, or null when unpooled.
		/// </summary>
		private string poolKey = null;
		/// <summary>
		/// Pool entry pairing a shared ConnectionHandle with the time of its last use; it counts as
		/// expired after more than 20 idle minutes, measured with local DateTime.Now.
		/// </summary>
		internal sealed class PooledConnection {
			public ConnectionHandle Connection;
			long timeoutMinutes = 20;
			private DateTime lastUsed;
			public PooledConnection(ConnectionHandle handle) {
				Connection = handle;
				this.Touch();
			}
			/// <summary>
			/// The test is strictly greater than: last use 20.5 minutes ago is expired, while
			/// exactly 20 minutes is not.
			/// </summary>
			public bool IsExpired() {
				TimeSpan idle = DateTime.Now - this.lastUsed;
				bool expired;
				bool fresh = !( idle.TotalMinutes > timeoutMinutes );
				if ( !fresh ) {
					expired = true;
				} else {
					expired = false;
				}
				return expired;
			}
			
			/// <summary>
			/// Called when the entry is created and each time a session reuses it, which restarts
			/// the idle window.
			/// </summary>
			public void Touch() {
				lastUsed = DateTime.Now;
			}
		}
		private HttpClientSession.PooledConnection pooledConnection = null;
	
		

		/// <summary>
		/// Default that ConfigureSsl overwrites when a "charset" value is present.
		/// </summary>
		private string charset = "utf-8";
		private string requestBody = null;
		private byte[] requestBytes = null;
		private string urlPropertyName = "URL";
		private string httpMethod = null;
		private byte[] postData = null;
		
		private bool isBinary = false;

		private byte[] responseHeaderBytes = new byte[0];
		private byte[] responseBytes = new byte[0];
		private string contentTypeValue = null;
		private byte[] rawResponse = null;
		private PropertyMap requestHeaders = new PropertyMap();
		private PropertyMap extraHeaders = new PropertyMap();
		private string queryString = "";
		private string logFile = null;
		private int verbosity = 1;
		private ItemList<String> sensitiveParams = null;
		private bool hideRequest = false;
		private bool hideResponse = false;
		private string connectionId = null;
		private string sessionKey = null;
		private string customSetting = null;
		private string customOption = null;
		private string sslCert = null;
		private string responseEncoding = null;
		private string errorText = null;
		private string lastError = null;
		private string redirectUrl = null;
		private string statusLine = null;
		private string locationHeader = null;
		private int contentLength = -1;
		/// <summary>
		/// True only while the session holds a pool entry; cleared by ResetPooling or when a pooled
		/// handle is bypassed in the constructor.
		/// </summary>
		bool pooled = false;
		bool aborted = false;
		/// <summary>
		/// Request cookies filled by Configure from the paired cookiename and cookievalue lists.
		/// </summary>
		TypedHashtable<string, string> cookies = new TypedHashtable<string, string>();
		System.IO.Stream outputStream = null;
		/// <summary>
		/// Set only when an existing pool entry is reused; otherwise null.
		/// </summary>
		ResultRow pooledProperties = null;
		/// <summary>
		/// The fields from here to certificateSource are written by EventForwarder as the response
		/// arrives.
		/// </summary>
		string statusDescription = "";
		string httpVersion = "1.1";
		int statusCode = 0;
		PropertyMap responseCookies = new PropertyMap();
		PropertyMap responseHeaders = new PropertyMap();
		byte[] certificateData = null;
		string certificateDetail = "";
		string certificateSource = "";
		/// <summary>
		/// Static; ConfigureSsl compares each non-empty session key with it and resets
		/// requestCounter when they differ.
		/// </summary>
		static private string lastSessionKey = "";
		/// <summary>
		/// Static pool shared by all sessions, keyed "connectionId:suffix"; the methods below guard
		/// access by taking Monitor on the table itself.
		/// </summary>
		static TypedHashtable<string, HttpClientSession.PooledConnection> connectionPool = new TypedHashtable<string, HttpClientSession.PooledConnection>();
		TypedList<string> errorMessagePaths = null;
		TypedList<string> errorCodePaths = null;
		TypedList<FilterRule> retryRules = null;
		string errorMessageEncoding = null;
		bool followRedirects = true;
		string[] headerNames = new string[0];
		/// <summary>
		/// Stays empty unless ConfigureErrorHandling finds "retrystatuscodes".
		/// </summary>
		int[] retryStatusCodes = new int[0];
		long bytesRead = 0;
		
		bool testFileIsByteData = false;
		/// <summary>
		/// Releases every entry whose key starts with connectionId + ":" and also every expired
		/// entry of any id. For example, id "c1" matches "c1:" and "c1:a" but not "c10:a". Keys are
		/// collected under the lock and released after it is exited, each through ReleaseEntry,
		/// which locks again per key.
		/// </summary>
		public static void ReleaseByPrefix(string connectionId) {
			TypedHashtable<string, HttpClientSession.PooledConnection> lockObject = null;
			TypedList<string> keysToRelease = new TypedList<string>();
			IObjectHolder keys;
			string prefix, key;
			HttpClientSession.PooledConnection entry;
			bool lockTaken = false;
			bool flag;
			try {
				// The ref lockTaken overload lets the finally block call Exit only when the lock
				// was actually acquired.
				System.Threading.Monitor.Enter(lockObject = connectionPool, ref lockTaken);
				keys = connectionPool.GetKeyList();
				prefix = connectionId + ":";
				while ( keys.IsDirty() ) {
					key = (string)keys.GetObject();
					entry = connectionPool.GetItem(key);
					// An entry is kept only when it neither matches the prefix nor has expired.
					flag = !key.StartsWith(prefix) && !entry.IsExpired();
					if ( !flag ) {
						keysToRelease.Add(key);
					}
				}
			} finally {
				flag = !lockTaken;
				if ( !flag ) {
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			// Release happens outside the lock, so disposal of each connection does not hold up
			// other pool users; the enumerator is disposed when it implements IDisposable.
			System.Collections.IEnumerator keyEnumerator = keysToRelease.GetEnumerator();
			try {
				while ( keyEnumerator.MoveNext() ) {
					key = (string)keyEnumerator.Current;
					ReleaseEntry(key);
				}
			} finally {
				System.IDisposable disposable = keyEnumerator as System.IDisposable;
				flag = disposable == null;
				if ( !flag ) {
					disposable.Dispose();
				}
			}
		}
		/// <summary>
		/// Builds exact keys connectionId + ":" + suffix and releases only those present; expiry is
		/// not considered. For example, "c1" with ["a","b"] checks "c1:a" and "c1:b". A null suffix
		/// concatenates as empty and gives "c1:", the key of a session that had no suffix.
		/// </summary>
		public static void ReleaseKeys(string connectionId, IList<string> suffixes) {
			TypedHashtable<string, HttpClientSession.PooledConnection> lockObject = null;
			TypedList<string> keysToRelease = new TypedList<string>();
			int index;
			string key;
			bool lockTaken = false;
			bool flag;
			try {
				System.Threading.Monitor.Enter(lockObject = connectionPool, ref lockTaken);
				index = 0;
				while ( index < suffixes.Count ) {
					key = connectionId + ":" + suffixes[index];
					flag = !connectionPool.ContainsKey(key);
					if ( !flag ) {
						keysToRelease.Add(key);
					}
					index++;
				}
			} finally {
				flag = !lockTaken;
				if ( !flag ) {
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			System.Collections.IEnumerator keyEnumerator = keysToRelease.GetEnumerator();
			try {
				while ( keyEnumerator.MoveNext() ) {
					key = (string)keyEnumerator.Current;
					ReleaseEntry(key);
				}
			} finally {
				System.IDisposable disposable = keyEnumerator as System.IDisposable;
				flag = disposable == null;
				if ( !flag ) {
					disposable.Dispose();
				}
			}
		}
		public static void ResetCounter() {
			requestCounter = 0;
		}
		
		string url;
		void LoadUrl(ResultRow properties) {
			url = properties.uT("url");

			bool valid = url == null || url.ToLower().StartsWith("http://") || url.ToLower().StartsWith("https://");
			if ( !valid ) {
				throw ErrorMessages2.CreateException("HttpException", "The url must begin with http:// or https://", new object[0]);
			}
		}
		/// <summary>
		/// The scheme value is tested with StringSlicer.t in the order basic, digest, none, ntlm,
		/// negotiate, and connection.F receives 0, 1, 3, 4 or 5 for the first match. An empty or
		/// unmatched value makes no F call, and only the negotiate branch forwards kerberoskdc.
		/// </summary>
		void ConfigureAuthentication(ResultRow properties) {

			string user = properties.uT("user");
			string password = properties.uT("password");
			string authScheme = properties.uT("");
			string kerberosSpn = properties.uT("kerberosspn");
			string kerberosRealm = properties.uT("kerberosrealm");
			string kerberosKdc = properties.uT("kerberoskdc");
			string kerberosToken = properties.uT("kerberostoken");
			string kerberosKeytabFile = properties.uT("kerberosKeytabFile");
			bool flag = Utilities.IsNullOrEmpty(authScheme);
			if ( !flag ) {
				flag = !StringSlicer.t(authScheme, "basic");
				if ( !flag ) {
					connection.F(0);
				} else {
					flag = !StringSlicer.t(authScheme, "digest");
					if ( !flag ) {
						connection.F(1);
					} else {
						flag = !StringSlicer.t(authScheme, "none");
						if ( !flag ) {
							connection.F(3);
						} else {
							flag = !StringSlicer.t(authScheme, "ntlm");
							if ( !flag ) {
								connection.F(4);
							} else {
								flag = !StringSlicer.t(authScheme, "negotiate");
								if ( !flag ) {
									connection.F(5);
									flag = Utilities.IsNullOrEmpty(kerberosKdc);
									if ( !flag ) {
										connection.LN("KerberosKDC=" + kerberosKdc);
									}
								}
							}
						}
					}
				}
			}
			// The SPN, token and keytab values are sent wrapped in double quotes whatever the
			// scheme, e.g. KerberosSPN="x", while the KDC value is sent unquoted.
			flag = Utilities.IsNullOrEmpty(kerberosSpn);
			if ( !flag ) {
				connection.LN("KerberosSPN=\"" + kerberosSpn + "\"");
			}
			flag = Utilities.IsNullOrEmpty(kerberosToken);
			if ( !flag ) {
				connection.LN("KerberosToken=\"" + kerberosToken + "\"");
			}
			flag = Utilities.IsNullOrEmpty(kerberosKeytabFile);
			if ( !flag ) {
				connection.LN("KerberosKeytabFile=\"" + kerberosKeytabFile + "\"");
			}

			// User and password are each passed only when non-empty, independently of one another.
			flag = Utilities.IsNullOrEmpty(user);
			if ( !flag ) {
				connection.Ly(user);
			}
			flag = Utilities.IsNullOrEmpty(password);
			if ( !flag ) {
				connection.O(password);
			}
		}
		/// <summary>
		/// Everything here depends on a non-empty "verbosity" value; without one, logFile,
		/// connectionId and sensitiveParams keep their previous values and verbosity stays 1. An
		/// unparsable verbosity falls back to 1.
		/// </summary>
		void ConfigureLogging(ResultRow properties) {
			string sensitiveUrlParams, authScheme;
			bool flag = Utilities.IsNullOrEmpty(properties.uT("verbosity"));
			if ( !flag ) {

				logFile = properties.uT("logfile");
				verbosity = Utilities.ParseIntOrDefault(properties.uT("verbosity"), 1);
				hideRequest = Utilities.ParseBoolStrict(properties.uT("hiderequestfromlogfile"), false);
				hideResponse = Utilities.ParseBoolStrict(properties.uT("hideresponsefromlogfile"), false);
				connectionId = properties.uT("connectionid");
				// The LogLevel setting goes through ToLogLevel, and any exception from passing it
				// is ignored so that logging setup cannot abort configuration.
				try {
					connection.LN("LogLevel=" + ToLogLevel(verbosity));
				} catch ( Exception ) {
				}
				// The sensitive list exists only when sensitiveurlparams is non-empty;
				// Authorization is appended to it only in the basic-scheme case tested here.
				sensitiveUrlParams = properties.uT("sensitiveurlparams");
				authScheme = properties.uT("");
				flag = Utilities.IsNullOrEmpty(sensitiveUrlParams);
				if ( !flag ) {
					sensitiveParams = new ItemList<String>();
					sensitiveParams.AddRange(Utilities.SplitComma(sensitiveUrlParams, true));
					flag = authScheme == null || !StringSlicer.t(authScheme, "basic");
					if ( !flag ) {
						sensitiveParams.Add("Authorization");
					}
				}
			}
		}
		/// <summary>
		/// Each "internalconfig" entry is passed to LN in index order, using the count that uF
		/// reports.
		/// </summary>
		void ApplyInternalConfig(ResultRow properties) {
			int count, index;
			string recordFile;
			bool flag = properties.uF("internalconfig") <= 0;
			if ( !flag ) {
				count = properties.uF("internalconfig");
				index = 0;
				while ( index < count ) {
					connection.LN(properties.TX("internalconfig", index));
					index++;
				}
			}

			recordFile = properties.uT("recordtofile");
			flag = Utilities.IsNullOrEmpty(recordFile);
			if ( !flag ) {
				connection.LN("RecordToFile=\"" + recordFile + "\"");
			}

			// UseInternalSecurityAPI takes precedence: when it is true, UseManagedSecurityAPI is
			// not examined.
			flag = !Utilities.ParseBoolStrict(properties.uT("UseInternalSecurityAPI"), false);
			if ( !flag ) {
				connection.LN("UseInternalSecurityAPI=true");
			} else {
				flag = !Utilities.ParseBoolStrict(properties.uT("UseManagedSecurityAPI"), false);
				if ( !flag ) {
					connection.LN("UseManagedSecurityAPI=true");
				}
			}
			// Enabling the platform client also adds KeepAlive=True.
			flag = !Utilities.ParseBoolStrict(properties.uT("UsePlatformHTTP"), false);
			if ( !flag ) {
				connection.LN("UsePlatformHTTPClient=true");
				connection.LN("KeepAlive=True");
			}
			flag = Utilities.IsNullOrEmpty(properties.uT("SSLEnabledProtocols"));
			if ( !flag ) {
				connection.LN("SSLEnabledProtocols=" + properties.uT("SSLEnabledProtocols"));
			}
			flag = !Utilities.ParseBoolStrict(properties.uT("PreAuthenticate"), false);
			if ( !flag ) {
				connection.LN("PreAuthenticate=true");
			}
			// The parsed value is appended through bool-to-string conversion, so the setting reads
			// "PostDataAfterNegotiate=True" or "=False"; true is the default passed to
			// ParseBoolStrict.
			flag = Utilities.IsNullOrEmpty(properties.uT("PostDataAfterNegotiate"));
			if ( !flag ) {
				connection.LN("PostDataAfterNegotiate=" + Utilities.ParseBoolStrict(properties.uT("PostDataAfterNegotiate"), true));
			}
		}
		/// <summary>
		/// Null properties leave every error-handling field at its default.
		/// </summary>
		void ConfigureErrorHandling(ResultRow properties) {
			string[] codes;
			int codeIndex, index;
			string comparison;
			FilterRule rule;
			bool flag = properties == null;
			if ( !flag ) {
				flag = Utilities.IsNullOrEmpty(properties.uT("retrystatuscodes"));
				if ( !flag ) {
					// Comma-separated codes become an int array of the same length, e.g. "429,503"
					// gives {429, 503}.
					codes = Utilities.SplitComma(properties.uT("retrystatuscodes"), true);
					retryStatusCodes = new int[codes.Length];
					codeIndex = 0;
					while ( codeIndex < codes.Length ) {
						retryStatusCodes[codeIndex] = Utilities.ParseInt(codes[codeIndex]);
						codeIndex++;
					}
				}
				flag = properties.uF("errormessagepath") <= 0;
				if ( !flag ) {
					errorMessagePaths = new TypedList<string>();
					index = 0;
					while ( index < properties.uF("errormessagepath") ) {
						errorMessagePaths.Add(properties.TX("errormessagepath", index));
						index++;
					}
				}
				flag = properties.uF("errorcodepath") <= 0;
				if ( !flag ) {
					errorCodePaths = new TypedList<string>();
					index = 0;
					while ( index < properties.uF("errorcodepath") ) {
						errorCodePaths.Add(properties.TX("errorcodepath", index));
						index++;
					}
				}
				// Retry rules are built only when errorretrypath and errorretryvalue both have
				// entries and the same count; 2 paths with 1 value builds none. The comparison is
				// EQUALS unless retrymatch equals "CONTAINS", ignoring case.
				flag = properties.uF("errorretrypath") <= 0 || properties.uF("errorretryvalue") <= 0 || !( properties.uF("errorretrypath") == properties.uF("errorretryvalue") );
				if ( !flag ) {
					comparison = "EQUALS";
					flag = Utilities.IsNullOrEmpty(properties.uT("retrymatch")) || !Utilities.EqualsIgnoreCase(properties.uT("retrymatch"), "CONTAINS");
					if ( !flag ) {
						comparison = "CONTAINS";
					}
					retryRules = new TypedList<FilterRule>();
					index = 0;
					while ( index < properties.uF("errorretrypath") ) {
						rule = new FilterRule("");
						rule.SetFieldValue(properties.TX("errorretrypath", index));
						rule.SetFieldName(properties.TX("errorretryvalue", index));
						// Retry limits and wait times are optional per index: with 3 rules and a
						// single errormaxreqretries entry, only rule 0 gets a lower bound.
						// Unparsable entries become -1.
						flag = properties.uF("errormaxreqretries") <= index;
						if ( !flag ) {
							rule.SetLowerBound(Utilities.ParseIntOrDefault(properties.TX("errormaxreqretries", index), -1));
						}
						flag = properties.uF("errorretrywaittime") <= index;
						if ( !flag ) {
							rule.SetUpperBound(Utilities.ParseIntOrDefault(properties.TX("errorretrywaittime", index), -1));
						}
						rule.SetComparison(comparison);
						retryRules.Add(rule);
						index++;
					}
				}
				flag = Utilities.IsNullOrEmpty(properties.uT("errormessageencoding"));
				if ( !flag ) {
					errorMessageEncoding = properties.uT("errormessageencoding");
				}
			}
		}
		/// <summary>
		/// The header:name count decides everything. A differing header:value count throws
		/// LocalizedError (e.g. 2 names with 1 value), and with no names any values are ignored.
		/// </summary>
		void LoadHeaders(ResultRow properties) {
			int nameCount, valueCount, index;
			string name, value;
			bool flag = properties.uF("header:name") <= 0;
			if ( !flag ) {
				nameCount = properties.uF("header:name");
				valueCount = properties.uF("header:value");
				flag = nameCount == valueCount;
				if ( !flag ) {
					throw new LocalizedError("Mismatch between header:name and header:value parameters");
				}
				index = 0;
				while ( index < nameCount ) {
					name = properties.TX("header:name", index);
					value = properties.TX("header:value", index);
					requestHeaders.ReplaceValue(name, value);
					index++;
				}
			}
		}
		/// <summary>
		/// proxy_auto is lower-cased and defaults to "false", so "TRUE" counts as true. When it is
		/// true, or when proxy_server is empty, no server settings are read or applied; the auto
		/// case instead passes RaiseProxyReadErrors=false and calls LK(true).
		/// </summary>
		void ConfigureProxy(ResultRow properties) {
			string proxyServer = null;
			string proxyAuto = "false";
			int proxyPort = -1;
			string proxyUser = null;
			string proxyPassword = null;
			string proxyAuthScheme = null;
			string proxyAuthToken = null;
			string proxySslType = "auto";
			string proxyExceptions = null;
			proxyServer = properties.uT("proxy_server");
			proxyAuto = properties.uT("proxy_auto");
			string sslType;
			bool flag = !Utilities.IsNullOrEmpty(proxyAuto);
			if ( !flag ) {
				proxyAuto = "false";
			} else {
				proxyAuto = proxyAuto.ToLower();
			}
			flag = Utilities.IsNullOrEmpty(proxyServer) || proxyAuto.Equals("true");
			if ( !flag ) {
				// An unparsable or missing port falls back to 0.
				proxyPort = Utilities.ParseIntOrDefault(properties.uT("proxy_port"), 0);
				proxyUser = properties.uT("proxy_user");
				proxyPassword = properties.uT("proxy_password");
				proxyAuthToken = properties.uT("proxy_authtoken");
				proxyAuthScheme = properties.uT("");
				proxyExceptions = properties.uT("proxy_exceptions");
				sslType = properties.uT("proxy_ssltype");
				// Only a null proxy_ssltype keeps "auto"; an empty string replaces it.
				flag = sslType == null;
				if ( !flag ) {
					proxySslType = sslType;
				}
			}
			flag = Utilities.IsNullOrEmpty(proxyServer) || proxyAuto.Equals("true");
			if ( !flag ) {
				connection.Q(proxyServer, proxyPort);
				flag = Utilities.IsNullOrEmpty(proxyAuthScheme);
				if ( !flag ) {
					// Scheme names map to codes for connection.h: basic 0, digest 1, proprietary
					// 2, none 3, ntlm 4, negotiate 5; an unmatched name makes no call.
					flag = !StringSlicer.t(proxyAuthScheme, "basic");
					if ( !flag ) {
						connection.h(0);
					} else {
						flag = !StringSlicer.t(proxyAuthScheme, "digest");
						if ( !flag ) {
							connection.h(1);
						} else {
							flag = !StringSlicer.t(proxyAuthScheme, "proprietary");
							if ( !flag ) {
								connection.h(2);
							} else {
								flag = !StringSlicer.t(proxyAuthScheme, "none");
								if ( !flag ) {
									connection.h(3);
								} else {
									flag = !StringSlicer.t(proxyAuthScheme, "ntlm");
									if ( !flag ) {
										connection.h(4);
									} else {
										flag = !StringSlicer.t(proxyAuthScheme, "negotiate");
										if ( !flag ) {
											connection.h(5);
										}
									}
								}
							}
						}
					}
				}
				flag = Utilities.IsNullOrEmpty(proxyUser);
				if ( !flag ) {
					connection.LV(proxyUser);
				}
				flag = Utilities.IsNullOrEmpty(proxyPassword);
				if ( !flag ) {
					connection.LL(proxyPassword);
				}

				flag = Utilities.IsNullOrEmpty(proxyAuthToken);
				if ( !flag ) {
					connection.LN("ProxyAuthorization=" + proxyAuthToken);
				}


				// SSL types map to codes for connection.LC: auto 0, always 1, never 2, tunnel 3;
				// an unmatched value makes no call.
				flag = !StringSlicer.t(proxySslType, "auto");
				if ( !flag ) {
					connection.LC(0);
				} else {
					flag = !StringSlicer.t(proxySslType, "always");
					if ( !flag ) {
						connection.LC(1);
					} else {
						flag = !StringSlicer.t(proxySslType, "never");
						if ( !flag ) {
							connection.LC(2);
						} else {
							flag = !StringSlicer.t(proxySslType, "tunnel");
							if ( !flag ) {
								connection.LC(3);
							}
						}
					}
				}
				flag = Utilities.IsNullOrEmpty(proxyExceptions);
				if ( !flag ) {
					connection.LN("ProxyExceptionsList=" + proxyExceptions);
				}
			}
			flag = !proxyAuto.Equals("true");
			if ( !flag ) {
				connection.LN("RaiseProxyReadErrors=false");
				connection.LK(true);
			}
		}
		/// <summary>
		/// Applies only when firewall_server is non-empty; an unparsable port falls back to 0.
		/// </summary>
		void ConfigureFirewall(ResultRow properties) {
			string firewallServer = properties.uT("firewall_server");
			int firewallPort;
			string firewallUser, firewallPassword, firewallType;
			bool flag = Utilities.IsNullOrEmpty(firewallServer);
			if ( !flag ) {
				firewallPort = Utilities.ParseIntOrDefault(properties.uT("firewall_port"), 0);
				firewallUser = properties.uT("firewall_user");
				firewallPassword = properties.uT("firewall_password");
				firewallType = Utilities.FirstNonEmpty(properties.uT("firewall_type"), "");
				connection.i();
				connection.i(firewallServer);
				connection.U(firewallPort);
				// The password is passed only together with a non-empty user.
				flag = Utilities.IsNullOrEmpty(firewallUser);
				if ( !flag ) {
					connection.y(firewallUser);
					connection.w(firewallPassword);
				}
				// Firewall types none, tunnel, socks4 and socks5 map to codes 0 to 3 for
				// connection.p.
				flag = !StringSlicer.t(firewallType, "none");
				if ( !flag ) {
					connection.p(0);
				} else {
					flag = !StringSlicer.t(firewallType, "tunnel");
					if ( !flag ) {
						connection.p(1);
					} else {
						flag = !StringSlicer.t(firewallType, "socks4");
						if ( !flag ) {
							connection.p(2);
						} else {
							flag = !StringSlicer.t(firewallType, "socks5");
							if ( !flag ) {
								connection.p(3);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Handles charset, session key and certificate settings, and guarantees that
		/// sensitiveParams is non-null afterwards even if ConfigureLogging did not create it.
		/// </summary>
		void ConfigureSsl(ResultRow properties) {
			string charsetValue = properties.uT("charset");
			bool certLoaded;
			Exception error;
			int certType;
			string clientCert, clientCertPassword, clientCertSubject;
			bool flag = Utilities.IsNullOrEmpty(charsetValue);
			if ( !flag ) {
				charset = charsetValue;
			}
			flag = !( sensitiveParams == null );
			if ( !flag ) {
				sensitiveParams = new ItemList<String>();
			}
			sessionKey = properties.uT("");
			// A non-empty key that differs from the previous static value resets requestCounter;
			// e.g. keys "A", "A", "B" reset on the first call (the static starts as "") and on the
			// third.
			flag = Utilities.IsNullOrEmpty(sessionKey);
			if ( !flag ) {
				flag = sessionKey.Equals(lastSessionKey);
				if ( !flag ) {
					ResetCounter();
				}
				lastSessionKey = sessionKey;
			}
			// The current value serves as the default, so an unparsable setting leaves it
			// unchanged.
			testFileIsByteData = Utilities.ParseBoolStrict(properties.uT("__httpTestFileIsByteData"), testFileIsByteData);
			this.customSetting = properties.uT("");
			customOption = properties.uT("");
			sslCert = properties.uT("sslcert");
			flag = Utilities.IsNullOrEmpty(sslCert);
			// An existing file is first given to LA by path. If that fails or the file is missing,
			// its PEM content is passed to tx with type 9. The CA-cert setting is always
			// attempted. Each failure is logged at level 4 when logFile is set, otherwise it is
			// silent.
			if ( !flag ) {
				certLoaded = false;
				flag = !Utilities.FileExists(sslCert);
				if ( !flag ) {
					try {
						connection.LA(sslCert);
						certLoaded = true;
					} catch ( Exception fileError ) {
						error = fileError;
						flag = Utilities.IsNullOrEmpty(logFile);
						if ( !flag ) {
							Logger.Find(logFile).Log(4, "SSLServerCert File: " + Utilities.GetExceptionMessage(error));
						}
					}
				}
				flag = certLoaded;
				if ( !flag ) {
					try {
						connection.tx(9, Utilities.ReadPemContent(sslCert, false), "", "*");
					} catch ( Exception encodedError ) {
						error = encodedError;
						flag = Utilities.IsNullOrEmpty(logFile);
						if ( !flag ) {
							Logger.Find(logFile).Log(4, "SSLServerCert Encoded: " + Utilities.GetExceptionMessage(error));
						}
					}
				}
				try {
					connection.LN("SSLServerCACerts=" + Utilities.ReadPemContent(sslCert, false));
				} catch ( Exception caError ) {
					error = caError;
					flag = Utilities.IsNullOrEmpty(logFile);
					if ( !flag ) {
						Logger.Find(logFile).Log(4, "SSLServerCACert: " + Utilities.GetExceptionMessage(error));
					}
				}
			}
			flag = Utilities.IsNullOrEmpty(properties.uT("localhost"));
			if ( !flag ) {
				connection.R(properties.uT("localhost"));
			}
			// The client-certificate type comes from GetKeyStoreType, where -1 throws
			// LocalizedError naming the bad value; the password defaults to "" and the subject to
			// "*".
			flag = Utilities.IsNullOrEmpty(properties.uT("SSLClientCert"));
			if ( !flag ) {
				certType = Utilities.GetKeyStoreType(properties.uT("SSLClientCertType"));
				clientCert = properties.uT("SSLClientCert");
				clientCertPassword = Utilities.IsNullOrEmpty(properties.uT("SSLClientCertPassword")) ? "" : properties.uT("SSLClientCertPassword");
				clientCertSubject = Utilities.IsNullOrEmpty(properties.uT("SSLClientCertSubject")) ? "*" : properties.uT("SSLClientCertSubject");
				flag = !( certType == -1 );
				if ( !flag ) {
					throw new LocalizedError("The SSLClientCertType value '" + properties.uT("SSLClientCertType") + "' is invalid.");
				}
				connection.s(certType, clientCert, clientCertPassword, clientCertSubject);
			}
		}
		/// <summary>
		/// Fixed baseline settings, used only by Configure and never by ConfigurePooled. An empty
		/// "useragent" value selects the built-in agent string, and the HTTP version is always 1.1.
		/// </summary>
		void ApplyDefaults(ResultRow properties) {
			connection.Lp(0);
			connection.LN("SynchronizeEvents=false");
			connection.LN("OutBufferSize=0x10100");
			connection.LN("InBufferSize=0x10100");
			connection.LN("SSLIncludeCertChain=True");

			var hasUserAgent = !Utilities.IsNullOrEmpty(properties.uT("useragent"));
			if ( !hasUserAgent ) {
				connection.LN("UserAgent=EvdeFen Data Provider Engine - www.provider-engine.example - Accepts: gzip");
			}
			else{
				connection.LN("UserAgent="+properties.uT("useragent"));
			}
			connection.LN("HTTPVersion=1.1");

			connection.C(true);
			connection.N(1);
			connection.LJ(60);
			connection.LN("AllowNTLMFallback=True");
		}
		/// <summary>
		/// Full configuration for a new connection. Logging runs first so that logFile and
		/// connectionId exist for the error logging in ConfigureSsl. If LoadUrl throws, nothing
		/// after it is applied.
		/// </summary>
		void Configure(ResultRow properties) {
			ConfigureLogging(properties);
			ApplyDefaults(properties);
			LoadUrl(properties);
			ConfigureAuthentication(properties);
			int cookieCount = properties.uF("cookiename");
			// The loop runs to the larger of the two counts; e.g. 2 names and 3 values gives 3
			// iterations.
			cookieCount = cookieCount < properties.uF("cookievalue") ? properties.uF("cookievalue") : cookieCount;
			int index = 0;
			while ( index < cookieCount ) {
				cookies.SetItem(properties.TX("cookiename", index), properties.TX("cookievalue", index));
				index++;
			}
			LoadHeaders(properties);
			// This second LJ call follows ApplyDefaults' LJ(60) and uses the parsed "timeout"
			// value, falling back to 60.
			connection.LJ(Utilities.ParseIntOrDefault(properties.uT("timeout"), 60));
			ConfigureProxy(properties);
			this.ConfigureFirewall(properties);
			this.ApplyInternalConfig(properties);
			this.ConfigureErrorHandling(properties);
			this.ConfigureSsl(properties);
		}
		/// <summary>
		/// Reconfiguration for a reused pooled handle. It omits ApplyDefaults, authentication,
		/// cookies, timeout, proxy, firewall and internal-config steps, so those keep whatever the
		/// handle already has.
		/// </summary>
		void ConfigurePooled(ResultRow properties) {
			ConfigureLogging(properties);
			LoadUrl(properties);

			
			LoadHeaders(properties);
			this.ConfigureErrorHandling(properties);
			this.ConfigureSsl(properties);
		}

		/// <summary>
		/// A null or unknown key does nothing. The entry is removed under the lock, then A(false)
		/// and Dispose are called outside it. Exceptions during teardown are swallowed, and
		/// Connection is nulled only after Dispose returns.
		/// </summary>
		public static void ReleaseEntry(string key) {
			HttpClientSession.PooledConnection entry;
			bool lockTaken;
			bool flag = key == null || !connectionPool.ContainsKey(key);
			TypedHashtable<string, HttpClientSession.PooledConnection> lockObject = null;
			if ( !flag ) {
				entry = null;
				lockTaken = false;
				try {
					System.Threading.Monitor.Enter(lockObject = connectionPool, ref lockTaken);
					entry = connectionPool.GetItem(key);
					connectionPool.RemoveItem(key);
				} finally {
					flag = !lockTaken;
					if ( !flag ) {
						System.Threading.Monitor.Exit(lockObject);
					}
				}
				flag = entry == null || entry.Connection == null;
				if ( !flag ) {
					try {
						try {
							entry.Connection.A(false);
							entry.Connection.Dispose();
							entry.Connection = null;
						} catch ( Exception ) {
						}
					} finally {
					}
				}
			}
		}

		public bool IsPooled() {
			bool result = pooled;
			return result;
		}

		/// <summary>
		/// Detaches this session only; the pool entry is neither removed nor disposed.
		/// </summary>
		void ResetPooling() {
			this.poolKey = null;
			pooled = false;
			pooledConnection = null;
		}
		#region HttpClientSession

		
		/// <summary>
		/// Main constructor. A null id falls back to GetConnectionId, and an empty id means no pool
		/// key.
		/// </summary>
		public HttpClientSession(ResultRow properties, string connectionIdValue, string poolSuffix)
			
		{
			
			string key;
			bool lockTaken;
			bool flag = !( connectionIdValue == null );
			if ( !flag ) {
				connectionIdValue = GetConnectionId(properties);
			}

			this.eventForwarder = new HttpClientSession.EventForwarder(this);

			
			key = null;
			flag = Utilities.IsNullOrEmpty(connectionIdValue);
			if ( !flag ) {
				flag = poolSuffix == null;
				if ( !flag ) {
					// Key examples: id "c1" with suffix "a" gives "c1:a", and with a null suffix
					// gives "c1:".
					key = Utilities.FormatWithArgs("{0}:{1}", new String[] { connectionIdValue, poolSuffix });
				} else {
					key = Utilities.FormatWithArgs("{0}:", new String[] { connectionIdValue });
				}
			}
			flag = !Utilities.IsNullOrEmpty(key);
			TypedHashtable<string, HttpClientSession.PooledConnection> lockObject = null;
			// Unpooled path: a private handle, configured only when properties are given.
			if ( !flag ) {
				pooled = false;
				this.poolKey = null;
				connection = new ConnectionHandle(this.eventForwarder);
				flag = properties == null;
				if ( !flag ) {
					Configure(properties);
				}
				pooledProperties = null;
			} else {
				pooled = true;
				this.poolKey = key;
				lockTaken = false;
				try {
					// Lookup, creation and configuration all run under the pool lock, so sessions
					// using the pool are serialized. If Configure throws for a new entry, SetItem
					// is never reached and nothing is registered, while finally still releases the
					// lock.
					System.Threading.Monitor.Enter(lockObject = connectionPool, ref lockTaken);
					flag = !connectionPool.ContainsKey(key);
					if ( !flag ) {
						pooledConnection = connectionPool.GetItem(key);
						// The stored handle is reused only when its l() returns true; otherwise
						// the session falls back to a fresh unpooled handle and leaves the pool
						// entry as it was.
						flag = pooledConnection.Connection.l();
						if ( !flag ) {
							pooled = false;
							pooledConnection = null;
							this.poolKey = null;
							connection = new ConnectionHandle(this.eventForwarder);
							flag = properties == null;
							if ( !flag ) {
								Configure(properties);
							}
							pooledProperties = null;
						} else {
							// Reuse restarts the entry's idle time, redirects the handle's events
							// to this session's forwarder and applies only the lighter
							// ConfigurePooled.
							pooledConnection.Touch();
							connection = pooledConnection.Connection;
							connection.K(this.eventForwarder);
							flag = properties == null;
							if ( !flag ) {
								ConfigurePooled(properties);
							}
							flag = !IsPooled();
							if ( !flag ) {
								pooledProperties = properties;
							}
						}
					} else {
						// A new entry gets KeepAlive=True before Configure runs and is registered
						// under the key only after configuration succeeds.
						connection = new ConnectionHandle(this.eventForwarder);
						connection.LN("KeepAlive=True");
						pooledConnection = new HttpClientSession.PooledConnection(connection);
						flag = properties == null;
						if ( !flag ) {
							Configure(properties);
						}
						connectionPool.SetItem(key, pooledConnection);
						pooledProperties = null;
					}
				} finally {
					flag = !lockTaken;
					if ( !flag ) {
						System.Threading.Monitor.Exit(lockObject);
					}
				}
			}
		}

		/// <summary>
		/// Maps verbosity to a log level: 1 or below gives 0, 2 gives 1, 3 gives 2, and 4 or more
		/// gives 3.
		/// </summary>
		static private int ToLogLevel(int verbosityLevel) {
			int logLevel;
			bool flag = verbosityLevel > 1;
			if ( !flag ) {
				logLevel = 0;
			} else {
				flag = !( verbosityLevel == 2 );
				if ( !flag ) {
					logLevel = 1;
				} else {
					flag = !( verbosityLevel == 3 );
					if ( !flag ) {
						logLevel = 2;
					} else {
						logLevel = 3;
					}
				}
			}
			return logLevel;
		}

		/// <summary>
		/// Maps an auth-detail level to a logger level: 0 or below gives 1, 1 gives 2, 2 gives 3,
		/// and 3 or more gives 4.
		/// </summary>
		static private int MapLogLevel(int level) {
			int logLevel;
			bool flag = level > 0;
			if ( !flag ) {
				logLevel = 1;
			} else {
				flag = !( level == 1 );
				if ( !flag ) {
					logLevel = 2;
				} else {
					flag = !( level == 2 );
					if ( !flag ) {
						logLevel = 3;
					} else {
						logLevel = 4;
					}
				}
			}
			return logLevel;
		}

		#endregion
	}
	#endregion

	/// <summary>
	/// Text transform for localized exceptions, keyed by the English message text.
	/// </summary>
	internal class ErrorMessages2 : ITextTransform {
		private TypedHashtable<string, string> translations = null;
		/// <summary>
		/// The table holds a single entry, the Japanese text for the URL-scheme message thrown by
		/// LoadUrl.
		/// </summary>
		protected internal ErrorMessages2() {
			this.translations = new TypedHashtable<string, string>();
			this.translations.SetItem("The url must begin with http:// or https://", "URLは http:// または https:// から始まる必要があります。");
		}
		/// <summary>
		/// Returns the translation only when culture equals Localizer.JapaneseCulture and a
		/// non-empty translation exists; any other text comes back unchanged. A null culture throws
		/// NullReferenceException at Equals.
		/// </summary>
		public string Localize(string culture, string text) {
			string result = text;
			string translated, localized;
			bool flag = !culture.Equals(Localizer.JapaneseCulture);
			if ( !flag ) {
				translated = this.translations.GetItem(text);
				flag = Utilities.IsNullOrEmpty(translated);
				if ( !flag ) {
					result = translated;
				}
			}
			localized = result;
			return localized;
		}
		/// <summary>
		/// Builds the exception through Localizer with the shared Instance as the transform, so the
		/// message can be translated.
		/// </summary>
		public static DetailedException CreateException(string key, string message, params object[] args) {
			DetailedException error = Localizer.CreateMessage(Instance, key, message, args);
			return error;
		}
		public static ErrorMessages2 Instance = new ErrorMessages2();
	}
}
