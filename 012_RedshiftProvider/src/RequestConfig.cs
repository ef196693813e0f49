/*
 * Holds the settings for one HTTP request, read from an IValueTable of named options, plus three
 * helper classes used around a request. LoadSettings reads the options in a fixed order: enabled
 * flag, URL, pool key and user agent, then headers and cookies, SSL and transport, credentials,
 * logging, body and retry/validation, timeout, proxy, firewall and finally extra configuration
 * strings. Any exception raised while loading is rethrown as a ProtocolVersionException.
 * ResponseValidation records which parts of an exchange a test file checks, PersistentConnection
 * wraps one HttpConnection bound to a connection string, and CertificateValidator decides whether
 * a server certificate matches a configured sslcert value.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Security;

namespace RedshiftProvider {
	/// <summary>
	/// Mutable settings object. Getters hand back the field itself, so callers that receive a list
	/// or dictionary share it with this instance and see later additions.
	/// </summary>
	internal class RequestConfig {
		/// <summary>
		/// Ordered "Name=value" configuration strings appended by AddHeader and returned by
		/// GetHeaders; HTTP header pairs are kept in _Headers instead.
		/// </summary>
		private IList<string> _AdditionalProperties = new ItemList<string>();
		/// <summary>
		/// Names whose values are to be masked, returned by GetSensitiveHeaders.
		/// SetSensitiveUrlParams replaces this list wholesale, and ProcessLogInformation appends
		/// "Authorization" after that replacement.
		/// </summary>
		private ItemList<string> pnemonicsToMask = new ItemList<string>();
		private ContentStream _Input = null;
		/// <summary>
		/// Header name to value map filled by SetVariable from the header:name/header:value options
		/// and read through GetVariables and GetVariable.
		/// </summary>
		private ObjectDictionary _Headers = new ObjectDictionary();
		/// <summary>
		/// Cookie map filled by AddCookie and returned by GetCookies.
		/// </summary>
		private AliasDictionary<string, string> _Params = new AliasDictionary<string, string>();
		private string _Accept = null;
		private string _AuthMethod = null;
		private string _AuthScheme = null;
		/// <summary>
		/// Kept unless ProcessMultipartInfo finds a "charset" option that passes its
		/// StringHelper.Ro guard.
		/// </summary>
		private string _Charset = "utf-8";
		private string _Encoding = null;
		private string _ConnectionPoolKey = null;
		private string _ConnectionId = null;
		/// <summary>
		/// Kept unless the "contenttype" option passes the StringHelper.Ro guard in
		/// ProcessSSLAndCert.
		/// </summary>
		private string _ContentType = "application/x-www-form-urlencoded";
		private string _HTTPVersion = null;
		private string _IfModifiedSince = null;
		private string _KerberosSPN = null;
		private string _KerberosRealm = null;
		private string _KerberosKDC = null;
		private string _KerberosToken = null;
		private string _KerberosKeyTabFile = null;
		private string _LocalHost = null;
		private string _LocalFile = null;
		private string _Password = null;
		private string _Referer = null;
		private string _Cert = null;
		private string _SSLClientCert = null;
		private string _SSLClientCertPassword = null;
		private string _SSLClientCertSubject = null;
		private string _SSLClientCertType = null;
		/// <summary>
		/// LoadSettings only fills this when it is still null, so a URL set before loading (through
		/// SetUrl or by a derived class) takes precedence over the "url" option.
		/// </summary>
		protected internal string Url = null;
		private string _User = null;
		private string _UserAgent = null;
		private bool _FollowRedirects = true;
		private bool _Enabled = true;
		/// <summary>
		/// Seconds-style default of 60; LoadSettings passes the current value to StringHelper.uw
		/// alongside the "timeout" option text.
		/// </summary>
		private int _Timeout = 60;
		/// <summary>
		/// 100 * 1024 = 102400. SetTransferDataLimitFromText passes the current value to
		/// StringHelper.uw with the option text.
		/// </summary>
		private int _TransferLimit = (100 * 1024);
		/// <summary>
		/// 256 * 1024 = 262144, handed to StringHelper.uw together with the "HttpInBufferSize"
		/// option text.
		/// </summary>
		private int _RecvBufferSize = (256* 1024);
		private bool _EncodingSensitivePostData = false;
		private bool _LogHideRequest = false;
		private bool _LogHideReponse = false;
		private string _LogFile = null;
		/// <summary>
		/// Stays -1 until SetVerbosity runs, which passes 1 rather than -1 to StringHelper.uw, so
		/// -1 shows that verbosity was never set.
		/// </summary>
		private int _LogVerbosity = -1;
		private string _TestFileData = null;
		private bool _TestFileIsByteData = false;
		private ResponseValidation _Validate = null;
		private string _ErrorEncoding = null;
		private TypedList<string> _ErrorCodePath = new TypedList<string>();
		private TypedList<string> _ErrorMessagePath = new TypedList<string>();
		private TypedList<RetryRule> _ErrorRetryPath = new TypedList<RetryRule>();
		/// <summary>
		/// Starts empty and is only ever replaced by a newly allocated array, so GetPlatformErrors
		/// never returns null.
		/// </summary>
		private string[] _PlatformErrors = new string[0];
		private bool _RetryOnCommonError = true;
		/// <summary>
		/// Same as the platform errors: starts empty and is only replaced by a new array, so
		/// GetRetryStatusCodes never returns null.
		/// </summary>
		private int[] _RetryCodes = new int[0];
		private string _ProxyServer = null;
		/// <summary>
		/// ProcessProxy overwrites this with the "proxy_auto" option unconditionally, even when
		/// that option is absent, unlike _ProxySSLType below.
		/// </summary>
		private string _ProxyAuto = "false";
		/// <summary>
		/// -1 only before loading; ProcessProxy passes 0 to StringHelper.uw for "proxy_port".
		/// </summary>
		private int _ProxyPort = -1;
		private string _ProxyUser = null;
		private string _ProxyPassword = null;
		private string _ProxyAuthorization = null;
		private string _ProxyAuthToken = null;
		/// <summary>
		/// ProcessProxy replaces "auto" only when the "proxy_ssltype" option is non-null.
		/// </summary>
		private string _ProxySSLType = "auto";
		private string _ProxyExceptions = null;
		private string _FirewallPassword = null;
		private int _FirewallPort = 0;
		private string _FirewallServer = null;
		private string _FirewallType = null;
		private string _FirewallUser = null;

		/// <summary>
		/// Loads every option immediately; any failure surfaces as a ProtocolVersionException from
		/// LoadSettings.
		/// </summary>
		public RequestConfig(IValueTable args) {
			LoadSettings(args);
		}
		/// <summary>
		/// Leaves all defaults in place, so a caller can set Url or other values before calling
		/// LoadSettings.
		/// </summary>
		public RequestConfig() {
		}
		/// <summary>
		/// Order matters: ProcessCredentials sets _AuthScheme before ProcessLogInformation reads it
		/// to decide whether to mask Authorization. The list-building steps (AddHeader, error
		/// paths, retry rules) append, so calling LoadSettings twice on one instance adds those
		/// entries again.
		/// </summary>
		public void LoadSettings(IValueTable args) {
			try {
				_Enabled = StringHelper.uE(args.Ik(""), true);
				string connectionPartUrl;
				// A URL already present is kept; the "url" option is validated and applied only
				// when Url is still null.
				if (Url == null) {
					connectionPartUrl = ExtractUrlForConnectionPortion(args);
					if (connectionPartUrl != null && connectionPartUrl.Length > 0) {
						SetUrl(connectionPartUrl);
					}
				}
				_ConnectionPoolKey = args.Ik("connectionpoolkey");
				SetUserAgent(args.Ik("useragent"));
				ProcessHeadersAndParameters(args);
				ProcessSSLAndCert(args);
				ProcessCredentials(args);
				ProcessLogInformation(args);
				ProcessMultipartInfo(args);
				SetTimeout(StringHelper.uw(args.Ik("timeout"), _Timeout));
				ProcessProxy(args);
				ProcessFirewall(args);
				this.ProcessAdditionalProperties(args);
			} catch(Exception e) {
				throw new ProtocolVersionException(StringHelper.Px(e));
			}	
		}
		/// <summary>
		/// Header names and values are paired by index.
		/// </summary>
		private void ProcessHeadersAndParameters(IValueTable args) {
			if (args.IX("header:name") > 0) {
				int numHeaders = args.IX("header:name");
				int valHeaders = args.IX("header:value");
				// Uses the smaller count, so unmatched entries are dropped: 3 names and 2 values
				// give 2 headers.
				int headers = (numHeaders < valHeaders) ? numHeaders : valHeaders;
				for (int i = 0; i < headers; i++) {
					SetVariable(args.JY("header:name", i), args.JY("header:value", i));
				}
			}							
			int cookieCount = args.IX("cookiename");
			// Unlike headers, cookies loop over the larger of the two counts: 2 names and 3 values
			// give 3 AddCookie calls.
			cookieCount = cookieCount < args.IX("cookievalue") ? args.IX("cookievalue") : cookieCount;
			for (int i = 0; i < cookieCount; i++) {
				AddCookie(args.JY("cookiename", i), args.JY("cookievalue", i));
			}									
		}

		/// <summary>
		/// Besides certificates, this also applies content type, HTTP version, transfer limit,
		/// conditional-request date, redirect, accept, referer, local file, content encoding and
		/// receive buffer options.
		/// </summary>
		private void ProcessSSLAndCert(IValueTable args) {
			SetSslCert(args.Ik("sslcert"));
			SetLocalHost(args.Ik("localhost"));
			SetSslClientCert(args.Ik("SSLClientCert"));
			SetSslClientCertPassword(args.Ik("SSLClientCertPassword"));
			// A client certificate subject that fails the StringHelper.Ro check is replaced by
			// "*".
			SetSslClientCertSubject(StringHelper.Ro(args.Ik("SSLClientCertSubject")) ? "*" : args.Ik("SSLClientCertSubject"));
			SetSslClientCertType(args.Ik("SSLClientCertType"));
			if (!StringHelper.Ro(args.Ik("contenttype"))) {
				SetContentType(args.Ik("contenttype"));
			}
			SetHttpVersion(args.Ik(""));
			SetTransferDataLimitFromText(args.Ik("TransferDataLimit"));
			SetIfModifiedSince(args.Ik("ifmodifiedsince"));
			// The current _FollowRedirects value (true by default) is passed to StringHelper.uE
			// alongside the option text.
			SetFollowRedirects(StringHelper.uE(args.Ik("followredirects"), _FollowRedirects));
			SetAccept(args.Ik("accept"));
			SetReferer(args.Ik("referer"));
			SetLocalFile(args.Ik("localfile"));
			SetContentEncoding(args.Ik("contentencoding"));
			SetHttpInBufferSize(StringHelper.uw(args.Ik("HttpInBufferSize"), _RecvBufferSize));
		}

		/// <summary>
		/// Applies the request body file, charset, retry and error settings, post-data encoding
		/// flag and the test-file validation settings.
		/// </summary>
		private void ProcessMultipartInfo(IValueTable args) {
			if (!StringHelper.Ro(args.Ik("attachfile"))) {
				// SetBodyFromFile throws a ProtocolVersionException when the file cannot be
				// opened, which aborts LoadSettings.
				SetBodyFromFile(args.Ik("attachfile"));
			}
			if (!StringHelper.Ro(args.Ik("charset"))) {
				SetCharset(args.Ik("charset"));
			}
			if (!StringHelper.Ro(args.Ik("retryoncommonerror"))) {
				SetRetryOnCommonError(StringHelper.uE(args.Ik("retryoncommonerror"), true));
			}
			if (!StringHelper.Ro(args.Ik("platformerrors"))) {
				// Tokens are copied element by element into a new array of the same length, so
				// _PlatformErrors never shares the array returned by StringHelper.uT.
				string[] platformErrors = StringHelper.uT(args.Ik("platformerrors"), true);
				_PlatformErrors = new string[platformErrors.Length];
				for (int i = 0; i < _PlatformErrors.Length; i++) {
					_PlatformErrors[i] = platformErrors[i];
				}
			}
			// Appends to the error path and retry rule lists rather than replacing them.
			LoadRetryRules(args);
			if (!StringHelper.Ro(args.Ik("encodingsensitivepostdata"))) {
				SetEncodingSensitivePostData(StringHelper.uE(args.Ik("encodingsensitivepostdata"), false));
			}
			_TestFileData = args.Ik("");
			_TestFileIsByteData = StringHelper.uE(args.Ik("__httpTestFileIsByteData"), _TestFileIsByteData);
			string testFile = args.Ik("");
			string testOptions = args.Ik("");
			// Validation settings are built only when a test file name passes the guard; otherwise
			// _Validate keeps its previous value, null on first load.
			if (!StringHelper.Ro(testFile)) {
				_Validate = ParseValidation(testFile, testOptions);
			}
		}

		/// <summary>
		/// Builds validation settings from a test file path and a comma-separated option string. A
		/// missing file leaves content null, which yields a LineCount of 1 and the "\r\n"
		/// separator.
		/// </summary>
		private static ResponseValidation ParseValidation(string testFile, string options) {
			string content = null;
			ResponseValidation validation = new ResponseValidation();
			bool exists = new FileSystemEntry(testFile).Exists();
			if (exists) {
				content = StringHelper.j(testFile, "utf-8");
			}
			validation.LineSeparator = "\r\n";
			// Switches to "\n" only for an existing file with no CRLF but at least one LF; a file
			// with any CRLF keeps "\r\n".
			if (exists && content.IndexOf("\r\n") <= -1 && content.IndexOf("\n") > -1) {
				validation.LineSeparator = "\n";
			}
			if (!StringHelper.Ro(content)) {
				// LineCount is the number of pieces produced by splitting on the separator plus 3;
				// a file splitting into 10 pieces gives 13.
				validation.LineCount = StringHelper.uk(content, validation.LineSeparator).Length + 3;
			} else {
				validation.LineCount = 1;
			}
			validation.HttpTestFile = testFile;
			// With no options, request and response lines are compared; once any option is given,
			// only the listed flags are set.
			if (StringHelper.Ro(options)) {
				validation.RequestLines = true;
				validation.ResponseLines = true;
			} else {
				string[] flags = StringHelper.uk(options, ",");
				// Each flag is matched by StringHelper.uf against a fixed set of names; tokens
				// matching none of them are ignored.
				foreach (string flag in flags) {
					if (StringHelper.uf(flag, "statuscode")) {
						validation.StatusCode = true;
					} else if (StringHelper.uf(flag, "requestheaders")) {
						validation.RequestHeaders = true;
					} else if (StringHelper.uf(flag, "responseheaders")) {
						validation.ResponseHeaders = true;
					} else if (StringHelper.uf(flag, "requestlines")) {
						validation.RequestLines = true;
					} else if (StringHelper.uf(flag, "responselines")) {
						validation.ResponseLines = true;
					} else if (StringHelper.uf(flag, "validateurl")) {
						validation.ValidateUrl = true;
					} else if (StringHelper.uf(flag, "validatehttpmethod")) {
						validation.ValidateHttpMethod = true;
					} else if (StringHelper.uf(flag, "ignoreorder")) {
						validation.IgnoreOrder = true;
					} else if (StringHelper.uf(flag, "caseinsensitive")) {
						validation.CaseSensitive = true;
					} else if (StringHelper.uf(flag, "encoderequest")) {
						validation.EncoderRequest = true;
					} else if (StringHelper.uf(flag, "encoderesponse")) {
						validation.EncoderResponse = true;
					}
				}
			}
			return validation;
		}

		/// <summary>
		/// Values are stored as returned by the table, including null for absent options.
		/// </summary>
		private void ProcessCredentials(IValueTable args) {
			SetUser(args.Ik("user"));
			SetPassword(args.Ik("password"));
			SetAuthenticationScheme(args.Ik(""));
			SetAuthenticationMethod(args.Ik("authentication"));
			SetKerberosSpn(args.Ik("kerberosspn"));
			SetKerberosRealm(args.Ik("kerberosrealm"));
			SetKerberosKdc(args.Ik("kerberoskdc"));
			SetKerberosToken(args.Ik("kerberostoken"));
			SetKeytabFile(args.Ik("kerberosKeytabFile"));
		}

		private void ProcessLogInformation(IValueTable args) {
			if (!StringHelper.Ro("verbosity")) {
				SetLogFile(args.Ik("logfile"));
				SetVerbosity(args.Ik("verbosity"));
				SetHidingRequest(StringHelper.uE(args.Ik("hidingrequest"), false));
				SetHidingResponse(StringHelper.uE(args.Ik("hidingreponse"), false));
				SetConnectionId(args.Ik("connectionid"));
				string sensitiveUrlParams = args.Ik("sensitiveurlparams");
				// The mask list is changed only when "sensitiveurlparams" passes the guard, so
				// Authorization is added only in that case.
				if (!StringHelper.Ro(sensitiveUrlParams)) {
					SetSensitiveUrlParams(sensitiveUrlParams);
					// Relies on ProcessCredentials having already set _AuthScheme; the null check
					// guards StringHelper.uf against a missing scheme.
					if (_AuthScheme != null && StringHelper.uf(_AuthScheme, "basic")) {
						pnemonicsToMask.Add("Authorization");
					}
				}
			}
		}

		/// <summary>
		/// Firewall options are stored directly; the port goes through StringHelper.uw with 0, and
		/// the type through StringHelper.uS with "".
		/// </summary>
		private void ProcessFirewall(IValueTable args) {
			_FirewallServer = args.Ik("firewall_server");
			_FirewallPort = StringHelper.uw(args.Ik("firewall_port"), 0);
			_FirewallUser = args.Ik("firewall_user");
			this._FirewallPassword = args.Ik("firewall_password");
			_FirewallType = StringHelper.uS(args.Ik("firewall_type"), "");
		}

		private void ProcessProxy(IValueTable args) {
			_ProxyServer = args.Ik("proxy_server");
			this._ProxyAuto = args.Ik("proxy_auto");
			_ProxyPort = StringHelper.uw(args.Ik("proxy_port"), 0);
			_ProxyUser = args.Ik("proxy_user");
			_ProxyPassword = args.Ik("proxy_password");
			string SSLType = args.Ik("proxy_ssltype");
			// Reads the option twice; only a non-null result replaces the "auto" default.
			if (SSLType != null) {
				_ProxySSLType = args.Ik("proxy_ssltype");
			}
			this._ProxyAuthToken = args.Ik("proxy_authtoken");
			_ProxyAuthorization = args.Ik("");
			this._ProxyExceptions = args.Ik("proxy_exceptions");
		}
		/// <summary>
		/// Turns options into "Name=value" strings on the additional-properties list: every
		/// "internalconfig" entry first, verbatim, then the translated flags.
		/// </summary>
		private void ProcessAdditionalProperties(IValueTable args) {
			if (args.IX("internalconfig") > 0) {
				int addprops = args.IX("internalconfig");
				for (int i = 0; i < addprops; i++) {
					AddHeader(args.JY("internalconfig", i));
				}
			}

			string ret = args.Ik("recordtofile");
			if (!StringHelper.Ro(ret)) {
				AddHeader("RecordToFile=\"" + ret + "\"");
			}
			// The managed API entry is checked only when the internal one is not enabled, so at
			// most one of the two entries is added.
			if (StringHelper.uE(args.Ik("UseInternalSecurityAPI"), false)) {
				AddHeader("UseInternalSecurityAPI=true");
			} else if (StringHelper.uE(args.Ik("UseManagedSecurityAPI"), false)) {
				AddHeader("UseManagedSecurityAPI=true");
			}
			if (StringHelper.uE(args.Ik("UsePlatformHTTP"), false)) {
				AddHeader("UsePlatformHTTPClient=true");
			}
			if (!StringHelper.Ro(args.Ik("SSLEnabledProtocols"))) {
				AddHeader("SSLEnabledProtocols=" + args.Ik("SSLEnabledProtocols"));
			}

			if (StringHelper.uE(args.Ik("PreAuthenticate"), false)) {
				AddHeader("PreAuthenticate=true");
			}

			if (!StringHelper.Ro(args.Ik("PostDataAfterNegotiate"))) {
				// Added only when the option is present; the bool is concatenated by C#, so the
				// text reads "PostDataAfterNegotiate=True" or "=False".
				AddHeader("PostDataAfterNegotiate=" + StringHelper.uE(args.Ik("PostDataAfterNegotiate"), true));
			}
			// Added on every load regardless of options, for example
			// "AlwaysFireStartTransfer=True", so the list is never empty after a completed
			// LoadSettings.
			AddHeader("AlwaysFireStartTransfer=" + StringHelper.uE(args.Ik("AlwaysFireStartTransfer"), true));
		}
		public string GetAccept() {
			var ret = _Accept;
			return ret;
		}
		public void SetAccept(string v) {
			_Accept = v;
		}
		public ContentStream GetRequestBody() {
			var ret = _Input;
			return ret;
		}
		/// <summary>
		/// Any exception from opening the file is replaced by a ProtocolVersionException carrying a
		/// fixed message, so the original cause is not passed on.
		/// </summary>
		public void SetBodyFromFile(string v) {
			try {
				this.SetRequestBody(new FileContentStream(v));
			} catch (Exception) {
				throw new ProtocolVersionException("Unable to open the file.");
			}
		}
		/// <summary>
		/// A null stream leaves the current body unchanged. Any non-null stream must be a
		/// ContentStream, or the cast throws InvalidCastException.
		/// </summary>
		public void SetRequestBody(Stream v) {
			if (v != null) {
				_Input = (ContentStream)v;
			}
		}
		public string GetAuthenticationScheme() {
			var ret = _AuthScheme;
			return ret;
		}
		public void SetAuthenticationScheme(string v) {
			_AuthScheme = v;
		}
		public string GetAuthenticationMethod() {
			var ret = _AuthMethod;
			return ret;
		}
		public void SetAuthenticationMethod(string v) {
			_AuthMethod = v;
		}
		public string GetCharset() {
			var ret = _Charset;
			return ret;
		}
		public void SetCharset(string v) {
			_Charset = v;
		}
		/// <summary>
		/// Returns the live cookie dictionary, not a copy.
		/// </summary>
		public AliasDictionary<string, string> GetCookies() {
			var ret = _Params;
			return ret;
		}

		public void AddCookie(string key, string value) {
			_Params.R(key, value);
		}
		/// <summary>
		/// Returns the live list of "Name=value" configuration strings built by AddHeader, not HTTP
		/// header pairs.
		/// </summary>
		public IList<string> GetHeaders() {
			var ret = _AdditionalProperties;
			return ret;
		}

		public void AddHeader(string val) {
			_AdditionalProperties.Add(val);
		}
		public string GetConnectionId() {
			var ret = _ConnectionId;
			return ret;
		}
		public void SetConnectionId(string v) {
			_ConnectionId = v;
		}
		public string GetConnectionPoolKey() {
			var ret = _ConnectionPoolKey;
			return ret;
		}
		public string GetContentEncoding() {
			var ret = _Encoding;
			return ret;
		}
		public void SetContentEncoding(string v) {
			_Encoding = v;
		}
		public string GetContentType() {
			var ret = _ContentType;
			return ret;
		}
		public void SetContentType(string v) {
			_ContentType = v;
		}
		public bool GetEncodingSensitivePostData() {
			var ret = this._EncodingSensitivePostData;
			return ret;
		}

		public void SetEncodingSensitivePostData(bool v) {
			this._EncodingSensitivePostData = v;
		}
		/// <summary>
		/// Reads retry status codes, error message encoding, error code and message paths, and
		/// retry rules. The path and rule lists are appended to, never cleared.
		/// </summary>
		public void LoadRetryRules(IValueTable args) {
			if (!StringHelper.Ro(args.Ik("retrystatuscodes"))) {
				var retryCodes = StringHelper.uT(args.Ik("retrystatuscodes"), true);
				_RetryCodes = new int[retryCodes.Length];
				for (var i = 0; i < retryCodes.Length; i++) {
					// Each comma-style token from StringHelper.uT is converted by StringHelper.RS;
					// the resulting array has one slot per token.
					_RetryCodes[i] = StringHelper.RS(retryCodes[i]);
				}
			}

			if (!StringHelper.Ro(args.Ik("errormessageencoding"))) {
				this.SetErrorMessageEncoding(args.Ik("errormessageencoding"));
			}

			int pathNum = args.IX("errorcodepath");
			if (pathNum > 0) {
				for (int i = 0; i < pathNum; i++) {
					_ErrorCodePath.Add(args.JY("errorcodepath", i));
				}
			}

			pathNum = args.IX("errormessagepath");
			if (pathNum > 0) {
				for (int i = 0; i < pathNum; i++) {
					_ErrorMessagePath.Add(args.JY("errormessagepath", i));
				}
			}
			pathNum = args.IX("errorretrypath");
			if (pathNum > 0) {
				// Every rule gets the same match type: "EQUALS" unless "retrymatch" is present and
				// matches "CONTAINS" according to StringHelper.uf.
				var matchType = "EQUALS";
				if (!StringHelper.Ro(args.Ik("retrymatch")) && StringHelper.uf(args.Ik("retrymatch"), "CONTAINS")) {
					matchType = "CONTAINS";
				}
				for (int i = 0; i < pathNum; i++) {
					// One rule per errorretrypath entry, paired by index with the errorretryvalue
					// entry at that index.
					var retryConfig = new RetryRule("");
					retryConfig.t(args.JY("errorretrypath", i));
					retryConfig.d(args.JY("errorretryvalue", i));
					// Max retries and wait time are applied to rule i only when the matching
					// option holds more than i entries.
					if (args.IX("errormaxreqretries") > i) {
						retryConfig.R(StringHelper.uw(args.Ik("errormaxreqretries"), -1));
					}
					if (args.IX("errorretrywaittime") > i) {
						retryConfig.f(StringHelper.uw(args.Ik("errorretrywaittime"), -1));
					}
					retryConfig.e(matchType);
					_ErrorRetryPath.Add(retryConfig);
				}
			}
		}
		public TypedList<string> GetErrorCodePaths() {
			var ret = _ErrorCodePath;
			return ret;
		}
		public string GetErrorMessageEncoding() {
			var ret = this._ErrorEncoding;
			return ret;
		}
		public void SetErrorMessageEncoding(string v) {
			this._ErrorEncoding = v;
		}
		public TypedList<string> GetErrorMessagePaths() {
			var ret = _ErrorMessagePath;
			return ret;
		}
		public string GetFirewallPassword() {
			var ret = this._FirewallPassword;
			return ret;
		}
		public int GetFirewallPort() {
			var ret = _FirewallPort;
			return ret;
		}
		public string GetFirewallServer() {
			var ret = _FirewallServer;
			return ret;
		}
		public string GetFirewallType() {
			var ret = _FirewallType;
			return ret;
		}
		public string GetFirewallUser() {
			var ret = _FirewallUser;
			return ret;
		}
		public ObjectDictionary GetVariables() {
			var ret = _Headers;
			return ret;
		}

		/// <summary>
		/// Returns null for missing keys; a stored value is cast to string, so a non-string value
		/// throws InvalidCastException.
		/// </summary>
		public string GetVariable(string key) {
			string ret;
			if (_Headers.ContainsKey(key)) {
				ret = (string)_Headers.GetValue(key);
			} else {
				ret = null;
			}
			return ret;
		}
		public void SetVariable(string key, string value) {
			_Headers.SetValue(key, value);
		}
		public bool GetFollowRedirects() {
			var ret = this._FollowRedirects;
			return ret;
		}
		public void SetFollowRedirects(bool v) {
			this._FollowRedirects = v;
		}
		public bool GetHidingRequest() {
			var ret = _LogHideRequest;
			return ret;
		}
		public void SetHidingRequest(bool v) {
			_LogHideRequest = v;
		}
		public bool GetHidingResponse() {
			var ret = this._LogHideReponse;
			return ret;
		}
		public void SetHidingResponse(bool v) {
			this._LogHideReponse = v;
		}
		public string GetTestFileData() {
			var ret = _TestFileData;
			return ret;
		}
		public bool GetTestFileIsByteData() {
			var ret = _TestFileIsByteData;
			return ret;
		}
		public string GetHttpVersion() {
			var ret = _HTTPVersion;
			return ret;
		}
		/// <summary>
		/// "1" and "1.0" map to "1.0", "1.1" and "2.0" are kept, and a value failing the
		/// StringHelper.Ro guard becomes "1.1". Comparisons are exact, so "2" or "1.1 " throw
		/// ProtocolVersionException.
		/// </summary>
		public void SetHttpVersion(string v) {
			if (!StringHelper.Ro(v)) {
				string v3 = v;
				if (v3.Equals("1.0") ||
					v3.Equals("1")) {
					this._HTTPVersion = "1.0";
				} else if (v3.Equals("1.1")) {
					this._HTTPVersion = "1.1";
				} else if (v3.Equals("2.0")) {
					this._HTTPVersion = "2.0";
				} else {
					throw new ProtocolVersionException("Unknown HTTP Protocol version: " + v3);
				}
			} else {
				this._HTTPVersion = "1.1";
			}
		}
		public string GetIfModifiedSince() {
			var ret = this._IfModifiedSince;
			return ret;
		}
		public void SetIfModifiedSince(string v) {
			this._IfModifiedSince = v;
		}
		public string GetKerberosSpn() {
			var ret = _KerberosSPN;
			return ret;
		}
		public void SetKerberosSpn(string v) {
			_KerberosSPN = v;
		}
		public void SetKerberosRealm(string v) {
			_KerberosRealm = v;
		}
		public string GetKerberosKdc() {
			var ret = _KerberosKDC;
			return ret;
		}
		public void SetKerberosKdc(string v) {
			_KerberosKDC = v;
		}
		public string GetKerberosToken() {
			var ret = _KerberosToken;
			return ret;
		}
		public void SetKerberosToken(string v) {
			_KerberosToken = v;
		}
		public string GetKeytabFile() {
			var ret = _KerberosKeyTabFile;
			return ret;
		}
		public void SetKeytabFile(string v) {
			_KerberosKeyTabFile = v;
		}
		public string GetLocalFile() {
			var ret = _LocalFile;
			return ret;
		}
		public void SetLocalFile(string v) {
			_LocalFile = v;
		}
		public string GetLocalHost() {
			var ret = _LocalHost;
			return ret;
		}
		public void SetLocalHost(string v) {
			_LocalHost = v;
		}
		public string GetLogFile() {
			var ret = this._LogFile;
			return ret;
		}
		public void SetLogFile(string v) {
			this._LogFile = v;
		}
		public ResponseValidation GetValidationSettings() {
			var ret = _Validate;
			return ret;
		}
		public string GetPassword() {
			var ret = _Password;
			return ret;
		}
		public void SetPassword(string v) {
			_Password = v;
		}
		public string GetProxyAuto() {
			var ret = this._ProxyAuto;
			return ret;
		}
		public string GetProxyAuthorization() {
			var ret = _ProxyAuthorization;
			return ret;
		}
		public string GetProxyAuthToken() {
			var ret = this._ProxyAuthToken;
			return ret;
		}
		public string GetProxyExceptions() {
			var ret = this._ProxyExceptions;
			return ret;
		}
		public string GetProxyPassword() {
			var ret = _ProxyPassword;
			return ret;
		}
		public int GetProxyPort() {
			var ret = _ProxyPort;
			return ret;
		}
		public string GetProxyServer() {
			var ret = _ProxyServer;
			return ret;
		}
		public string GetProxySslType() {
			var ret = _ProxySSLType;
			return ret;
		}
		public string GetProxyUser() {
			var ret = _ProxyUser;
			return ret;
		}
		public string GetReferer() {
			var ret = _Referer;
			return ret;
		}
		public void SetReferer(string v) {
			_Referer = v;
		}
		public bool GetRetryOnCommonError() {
			var ret = this._RetryOnCommonError;
			return ret;
		}
		public void SetRetryOnCommonError(bool v) {
			this._RetryOnCommonError = v;
		}
		public TypedList<RetryRule> GetErrorRetryRules() {
			var ret = this._ErrorRetryPath;
			return ret;
		}
		public string[] GetPlatformErrors() {
			var ret = _PlatformErrors;
			return ret;
		}
		public int[] GetRetryStatusCodes() {
			var ret = _RetryCodes;
			return ret;
		}
		/// <summary>
		/// Replaces the whole mask list, discarding any names already in it, including an earlier
		/// "Authorization".
		/// </summary>
		public void SetSensitiveUrlParams(string v) {
			pnemonicsToMask = StringHelper.PC(StringHelper.uT(v, true));
		}
		public ItemList<string> GetSensitiveHeaders() {
			var ret = pnemonicsToMask;
			return ret;
		}
		public string GetSslCert() {
			var ret = _Cert;
			return ret;
		}
		public void SetSslCert(string v) {
			_Cert = v;
		}
		public string GetSslClientCert() {
			var ret = this._SSLClientCert;
			return ret;
		}
		public void SetSslClientCert(string v) {
			this._SSLClientCert = v;
		}
		public string GetSslClientCertPassword() {
			var ret = _SSLClientCertPassword;
			return ret;
		}
		public void SetSslClientCertPassword(string v) {
			_SSLClientCertPassword = v;
		}
		public string GetSslClientCertSubject() {
			var ret = _SSLClientCertSubject;
			return ret;
		}
		public void SetSslClientCertSubject(string v) {
			_SSLClientCertSubject = v;
		}
		public string GetSslClientCertType() {
			var ret = this._SSLClientCertType;
			return ret;
		}
		public void SetSslClientCertType(string v) {
			this._SSLClientCertType = v;
		}
		public int GetTransferDataLimit() {
			var ret = this._TransferLimit;
			return ret;
		}
		/// <summary>
		/// Text is converted by StringHelper.uw with the current limit passed as the second
		/// argument.
		/// </summary>
		public void SetTransferDataLimitFromText(string v) {
			SetTransferDataLimit(StringHelper.uw(v, _TransferLimit));
		}
		public void SetTransferDataLimit(int v) {
			this._TransferLimit = v;
		}
		public int GetHttpInBufferSize() {
			var ret = this._RecvBufferSize;
			return ret;
		}
		public void SetHttpInBufferSize(int v) {
			this._RecvBufferSize = v;
		}
		public int GetTimeout() {
			var ret = this._Timeout;
			return ret;
		}
		public void SetTimeout(int v) {
			this._Timeout = v;
		}
		public string GetUrl() {
			var ret = Url;
			return ret;
		}
		public void SetUrl(string v) {
			Url = v;
		}
		public string GetUser() {
			var ret = this._User;
			return ret;
		}
		public void SetUser(string v) {
			_User = v;
		}
		public string GetUserAgent() {
			var ret = this._UserAgent;
			return ret;
		}
		public void SetUserAgent(string v) {
			_UserAgent = v;
		}
		public bool GetEnabled() {
			var ret = this._Enabled;
			return ret;
		}
		public int GetVerbosity() {
			var ret = this._LogVerbosity;
			return ret;
		}
		/// <summary>
		/// Stores the result of StringHelper.uw with 1 as the second argument, replacing the -1
		/// that marks "never set".
		/// </summary>
		public void SetVerbosity(string v) {
			this._LogVerbosity = StringHelper.uw(v, 1);
		}
		private string ExtractUrlForConnectionPortion(IValueTable args) {
			var ret = args.Ik("url");
			if (ret != null && !ret.ToLower().StartsWith("http://") &&
				!ret.ToLower().StartsWith("https://")) {
				throw LocalizedErrors.CreateError("HttpException",
					"The url must begin with http:// or https://", new object[0]);
			}
			return ret;
		}
	}

	/// <summary>
	/// Flags chosen from the validation option list, plus the separator, line count and file path
	/// derived from the test file.
	/// </summary>
	internal class ResponseValidation {
		public bool StatusCode = false;
		public bool ResponseHeaders = false;
		public bool RequestHeaders = false;
		public bool ResponseLines = false;
		public bool RequestLines = false;
		public bool ValidateUrl = false;
		public bool ValidateHttpMethod = false;
		public bool CaseSensitive = false;
		public bool IgnoreOrder = false;
		public bool EncoderRequest = false;
		public bool EncoderResponse = false;
		public string LineSeparator = null;
		public int LineCount = 0;
		public string HttpTestFile = null;
		public string Description;

		public string Comment;

		public string Tag;

		/// <summary>
		/// Joins the names of the set flags with commas in a fixed order, then the separator and
		/// test file entries. With StatusCode and IgnoreOrder set and no separator or file, the
		/// result is "StatusCode,IgnoreOrder".
		/// </summary>
		public override string ToString() {
			var ret = new StringBuilder();
			if (this.StatusCode) {
				ret.Append("StatusCode");
			}
			if (this.RequestHeaders) {
				this.DelimitSections(ret);
				ret.Append("RequestHeaders");
			}
			if (this.ResponseHeaders) {
				this.DelimitSections(ret);
				ret.Append("ResponseHeaders");
			}
			if (this.RequestLines) {
				this.DelimitSections(ret);
				ret.Append("RequestLines");
			}
			if (this.ResponseLines) {
				this.DelimitSections(ret);
				ret.Append("ResponseLines");
			}
			if (this.ValidateUrl) {
				this.DelimitSections(ret);
				ret.Append("ValidateUrl");
			}
			if (this.ValidateHttpMethod) {
				this.DelimitSections(ret);
				ret.Append("ValidateHttpMethod");
			}
			if (this.IgnoreOrder) {
				this.DelimitSections(ret);
				ret.Append("IgnoreOrder");
			}
			if (this.CaseSensitive) {
				this.DelimitSections(ret);
				ret.Append("CaseSensitive");
			}
			if (this.EncoderRequest) {
				this.DelimitSections(ret);
				ret.Append("EncoderRequest");
			}
			if (this.EncoderResponse) {
				this.DelimitSections(ret);
				ret.Append("EncoderResponse");
			}
			if (!StringHelper.Ro(this.LineSeparator)) {
				this.DelimitSections(ret);
				ret.Append("LineSeparator=").Append(this.LineSeparator);
			}
			if (!StringHelper.Ro(this.HttpTestFile)) {
				this.DelimitSections(ret);
				ret.Append("HttpTestFile=").Append(this.HttpTestFile);
			}
			return ret.ToString();
		}

		/// <summary>
		/// Adds a comma only when text is already present, so the output never starts with a comma,
		/// even when StatusCode is false.
		/// </summary>
		private void DelimitSections(StringBuilder b) {
			if (b.Length > 0) {
				b.Append(",");
			}
		}

		public ValueHolder Options = new ValueHolder();
	}

	/// <summary>
	/// Wraps a single HttpConnection tied to a connection string and an index.
	/// </summary>
	internal class PersistentConnection {
		private string _ConnectionString;
		/// <summary>
		/// Changed only by ResetTransfer, and only when it receives a non-negative value.
		/// </summary>
		private long _TransferSent;
		private int _ConnectionIndex;
		private HttpConnection _Connection;
		public PersistentConnection(string v, int v2) {
			_ConnectionString = v;
			_Connection = new HttpConnection(null);
			_ConnectionIndex = v2;
			// The KeepAlive and PreserveConnection strings are passed to Oh only for a non-empty
			// connection string.
			if (_ConnectionString != null && _ConnectionString.Length > 0) {
				_Connection.Oh("KeepAlive=True");
				_Connection.Oh("PreserveConnection=true");
			}
		}
		public string GetUrl() {
			var ret = _ConnectionString;
			return ret;
		}
		public long GetTransferredBytes() {
			var ret = this._TransferSent;
			return ret;
		}
		public bool IsConnected() {
			var ret = _Connection.f() && _Connection.m();
			return ret;
		}
		public string GetStatus() {
			var ret = _Connection.L();
			return ret;
		}

		/// <summary>
		/// SetUrlHeaders runs first, so new Uri throws UriFormatException on a malformed or
		/// relative URL before OL is called.
		/// </summary>
		public void ConnectTo(string v) {
			SetUrlHeaders(v);
			_Connection.OL(v);
		}
		/// <summary>
		/// Passes the options to G and returns the same wrapped connection instance, not a new one.
		/// </summary>
		public HttpConnection Configure(ConnectionOptions hReq) {
			_Connection.G(hReq);
			HttpConnection ret = _Connection;
			return ret;
		}
		/// <summary>
		/// A negative argument leaves the byte counter unchanged but still performs the rest of the
		/// reset.
		/// </summary>
		public void ResetTransfer(long v) {
			if (v >= 0) {
				this._TransferSent = v;
			}
			_Connection.G(null);
			_Connection.Oh("ResetTransferredData");
			bool containsNTLM = false;
			// Scans the connection's entries by index for the exact key "Persistent-Auth"; if it
			// occurs more than once, the last match decides the flag.
			for (var i = 0; i < _Connection.O(); i++) {
				string keyToCheck = _Connection.P(i);
				if (keyToCheck.Equals("Persistent-Auth")) {
					string ntlmValue = _Connection.m(i);
					containsNTLM = StringUtil3.x(ntlmValue, "true");
				}
			}
			_Connection.n();
			_Connection.s();
			// The flag is captured before the calls to n and s and applied after them, appending
			// "PostDataAfterNegotiate=false".
			if (containsNTLM) {
				_Connection.Oh("PostDataAfterNegotiate=false");
			}
		}
		/// <summary>
		/// Same as ResetTransfer(0): the byte counter is set to zero.
		/// </summary>
		internal void Reset() {
			ResetTransfer(0);
		}
		/// <summary>
		/// Passes null to G and false to F before disposing the wrapped connection.
		/// </summary>
		internal void Close() {
			_Connection.G(null);
			_Connection.F(false);
			_Connection.Dispose();
		}
		/// <summary>
		/// Hands the host and scheme of the parsed URL to the connection.
		/// </summary>
		private void SetUrlHeaders(string url) {
			Uri uri = new Uri(url);
			_Connection.OU(uri.Host);
			_Connection.Oi(uri.Scheme);
		}
	}

	/// <summary>
	/// Decides whether a server certificate is accepted and logs the outcome. The static entry
	/// points do not use the instance fields.
	/// </summary>
	internal class CertificateValidator {
		protected internal ObjectList Messages = new ObjectList();
		protected internal IScriptContext Options = null;
		protected internal byte[] CertificateData = null;
		protected internal ObjectList ErrorLines = new ObjectList();
		protected internal bool IsEnabled = true;
		private string requestPlaintext = null;
		private string requestSignature = null;
		private string requestSigPath = null;
		private string requestSigType = null;
		private string requestPubKeyPath = null;
		private bool digestRequest = true;

		/// <summary>
		/// The message parameter selects the logger through LogFactory.d. Logging is skipped when
		/// the message fails the guard or no logger is returned, and every exception is swallowed
		/// so logging cannot change the verification result.
		/// </summary>
		public static void LogCertificateMatch(string message, string path, byte[] data, bool accepted) {
			try {
				if (!StringHelper.Ro(message)) {
					LogFactory log = LogFactory.d(message);
					if (log != null) {
						log.A(4, "Certificate verification succeeded! User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", new string[] {path, StringHelper.Cl(data), StringHelper.RF(accepted)});
					}
				}
			}catch(Exception)
				{}
		}
		/// <summary>
		/// Logs one line per certificate, labelled "Server" when TrustedMode is true and "Client"
		/// otherwise. Exceptions are swallowed.
		/// </summary>
		public static void LogCertificates(string message, ItemList<byte[]> certificatesData, bool TrustedMode) {
			try {
				if (!StringHelper.Ro(message)) {
					LogFactory log = LogFactory.d(message);
					if (log != null && certificatesData != null) {
						var cert = new SqlTextBuilder();
						if (TrustedMode) {
							cert.IT("Server Certs:\r\n");
						} else {
							cert.IT("Client Certs:\r\n");
						}
						for (int i = 0; i < certificatesData.j(); i++) {
							if (TrustedMode) {
								cert.IT("Server Cert");
							} else {
								cert.IT("Client Cert");
							}
							cert.IT(StringHelper.Df("{0}: [{1}]\r\n", new string[] { i.ToString(),
								StringHelper.Cl(certificatesData.cY(i)) }));
						}
						log.v(5, cert.ToString());
					}
				}
			} catch(Exception)
				{}
		}
		/// <summary>
		/// Callback target for DataWriter; only AddCertificate stores anything, appending each key
		/// it receives.
		/// </summary>
		private sealed class CertificateCollector : IOutputWriter {
			private ItemList<byte[]> _CertBin;
			public ItemList<byte[]> GetCertificates() {
				var ret = this._CertBin;
				return ret;
			}
			public void OnCertificateData(byte[] certData, string Issuer, string Subject, string ValidFrom, int ValidDays, int index) {
			}
			public void AddCertificate(byte[] key, string Type, string Bits, string Exponent, bool HasPrivateKey) {
				// The list is created on first use, so GetCertificates returns null when no
				// certificate was delivered.
				if (this._CertBin == null) {
					this._CertBin = new ItemList<byte[]>();
				}
				this._CertBin.Add(key);
			}
			public void OnTrace(int v, string m) {
			}
			public void OnCertificateStatus(string Message, int level, string facility, int origin) {
			}
			public void OnMessageText(string Data) {
			}
		}
		protected virtual void Configure(IScriptContext s) {
		}
		/// <summary>
		/// A null context returns the caller's trusted flag unchanged. Otherwise the "sslcert" and
		/// "logfile" settings are read from the context through rG.
		/// </summary>
		public static bool VerifyCertificates(IScriptContext s, byte[] clientCertContent, bool trusted) {
			bool defaultAccepted = trusted;
			if (s == null) {
				return defaultAccepted;
			}
			string certSource = s.rG("sslcert");
			string imlog = s.rG("logfile");
			return VerifyCertificate(certSource, imlog, clientCertContent, trusted);
		}
		/// <summary>
		/// Accepts or rejects a certificate according to the configured source. No source or
		/// "trusted" (any case) returns the caller's flag, "*" accepts anything, and otherwise
		/// certificates extracted from clientCertContent are matched against hex values or an RSA
		/// public key block.
		/// </summary>
		public static bool VerifyCertificate(string certSource, string imlog, byte[] clientCertContent, bool trusted) {
			bool accepted = false;
			string trustedCert = certSource;
			ItemList<byte[]> svrCertContents = null;
			CertificateCollector collector;
			DataWriter result;
			
			try {
				if (trustedCert == null || trustedCert.Length <= 0 || trustedCert.ToLower().Equals("trusted")) {
					accepted = trusted;
					LogCertificateMatch(imlog, trustedCert, clientCertContent, trusted);
					return trusted;
				}
				
				if (trustedCert.Equals("*")) {
					LogCertificateMatch(imlog, trustedCert, clientCertContent, true);
					return true;
				}
				
				collector = new CertificateCollector();
				result = new DataWriter(collector);
				
				// Certificates are extracted from clientCertContent by passing it through a
				// DataWriter bound to the collector; the collector's list is read afterwards.
				result.C(9);
				result.D(clientCertContent);
				result.D();

				// If nothing was collected, this is null; the loop below then throws, and the
				// catch returns false.
				svrCertContents = collector.GetCertificates();
				string cleanedUpCert = "";
				
				// Spaces and colons are removed before splitting on ";": "AB:CD; EF 01" becomes
				// "ABCD;EF01" and yields the entries "ABCD" and "EF01".
				cleanedUpCert = trustedCert.Replace(" ", "").Replace(":", "");
				DataWriter hexResult = new DataWriter();
				string[] trustedCerts;
				if (cleanedUpCert.IndexOf(";") > -1) {
					trustedCerts = StringUtil3.j(cleanedUpCert, ";");
				} else {
					trustedCerts = new string[] { cleanedUpCert };
				}
				
				// Each configured entry is compared through StringUtil3.x with two string forms
				// that hexResult produces for each collected certificate; the first match accepts.
				foreach (var trustedCertItem in trustedCerts) {
				    for (int i = 0; i < svrCertContents.j(); i++) {
				        hexResult.T();
				        hexResult.u(svrCertContents.cY(i));

				        if (StringUtil3.x(trustedCertItem, hexResult.A())) {
				            LogCertificateMatch(imlog, trustedCert, clientCertContent, true);
				            return true;
				        }

				        if (StringUtil3.x(trustedCertItem, hexResult.U())) {
				            LogCertificateMatch(imlog, trustedCert, clientCertContent, true);
				            return true;
				        }
				    }
				}
				
				
				// Checked on the unmodified sslcert value, so the key block keeps its original
				// spacing. The parsed keys are compared byte-wise with each collected certificate
				// using StringHelper.DN.
				if (trustedCert.StartsWith("-----BEGIN RSA PUBLIC KEY-----")) {
				    CertificateCollector keyCollector = new CertificateCollector();
				    hexResult.T();
				    hexResult.w(keyCollector);
				    hexResult.C(9);
				    hexResult.E(trustedCert);
				    hexResult.D();

				    ItemList<byte[]> exCerts = keyCollector.GetCertificates();

				    for(int i = 0; i < svrCertContents.j(); i++) {
				        for (int j = 0; j < exCerts.j(); j++) {
				            if (StringHelper.DN(svrCertContents.cY(i), exCerts.cY(j))) {
				                LogCertificateMatch(imlog, trustedCert, clientCertContent, true);
				                return true;
				            }
				        }
				    }
				}
			} catch(Exception) {
				accepted = false;
			}
			// Every accepting path returns earlier, so the collected certificates are logged only
			// when nothing matched.
			if (svrCertContents != null) {
				LogCertificates(imlog, svrCertContents, true);
			}
			return accepted;
		}
	}
}
