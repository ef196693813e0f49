using System;
using System.Collections;
using System.IO;
using System.Text;

namespace SqlFunctions
{

	/// <summary>
	/// Records raw data sent and received from a connection
	/// </summary>
	internal class RequestRecorder
	{
		private ValidationSettings settings;

		/// <summary>
		/// Initializes the recorder
		/// </summary>
		/// <param name="dataManager">The settings that describe the file to write data to</param>
		public RequestRecorder(ValidationSettings dataManager)
		{
			this.settings = dataManager;
		}

		/// <summary>
		/// Records raw data received from a connection
		/// </summary>
		/// <param name="dataType">The type of data</param>
		/// <param name="chunk">The raw data</param>
		/// <param name="chunkOffset">The start offset within the raw data</param>
		/// <param name="chunkLen">The length of the data to log</param>
		public void WriteChunk(int dataType, byte[] chunk, int chunkOffset, int chunkLen)
		{
			if ( dataType == 1 ) {
				try {
					this.settings.Rules.I(chunk, chunkOffset, chunkLen);
				} catch (LogException)
				{
				}
			}
		}

		/// <summary>
		/// Captures the headers and data of a request/response and writes the log entry
		/// </summary>
		/// <param name="conn">The connection that is logging the data</param>
		/// <param name="method">The client HTTP method (such as GET, POST, PUT, DELETE, HEAD, etc)</param>
		/// <param name="dataType">The type of data</param>
		public void CaptureHeaders(DefaultMailSession conn, string method, int dataType)
		{
			string requestHeaders, responseHeaders;

			if ( dataType == 1 ) {
				requestHeaders = conn.Resolve("SentHeaders");
				responseHeaders = conn.GetInfo();
				if (!this.settings.LineSeparator.Equals("\r\n")) {
					requestHeaders = StringUtil.os(requestHeaders, "\r\n", this.settings.LineSeparator);
					responseHeaders = StringUtil.os(responseHeaders, "\r\n", this.settings.LineSeparator);
				}
				this.settings.RawText = requestHeaders.Trim();
				this.settings.ResponseText = responseHeaders.Trim();

				try {
					if (this.settings.EncoderRequest) {
						this.settings.RequestText = StringUtil.nS(conn.GetData());
					} else {
						this.settings.RequestText = StringUtil.Kg(conn.GetData(), method);
					}
				} catch (LogException)
				{
				}

				this.BuildValidationLog(conn.GetOwner(), conn.GetDomain(), conn.GetSummary());
			}
		}

		/// <summary>
		/// Creates a log entry for the raw headers and data of a connection
		/// </summary>
		/// <param name="fullUrl">The full URL of the request</param>
		/// <param name="method">The HTTP method of the request</param>
		/// <param name="respStatus">The status line of the response</param>
		public void BuildValidationLog(string fullUrl, string method, string respStatus)
		{
			bool? connReqEncoded = this.settings.TriStateOne;
			bool? connRespEncoded = this.settings.TriStateTwo;

			StringBuilder buffer = new StringBuilder();
			int offset = this.settings.LineCount;
			int limit = offset;

			StringBuilder data = new StringBuilder();
			int bytes;
			string dataType;

			string responseData;

			if (this.settings.ValidateHttpMethod)
			{
				buffer.Append("ValidateHTTPMethod=").Append(method.ToUpper());
			}

			if (this.settings.RequestHeaders && (connReqEncoded == null || !System.Convert.ToBoolean(connReqEncoded)))
			{
				offset = offset + 2;
				bytes = StringUtil.KJ(this.settings.RawText, this.settings.LineSeparator).Length;
				if (buffer.Length > 0)
				{
					buffer.Append(" | ");
				}
				limit = offset + bytes - 1;
				buffer.Append("RequestHeaders=").Append(offset).Append(",").Append(limit);
				offset = limit;
				data.Append(this.settings.RawText).Append(this.settings.LineSeparator);
				AppendLineSeparator(this.settings, data);
			}

			if (this.settings.RequestLines && !StringUtil.Xh(this.settings.RequestText) && (connReqEncoded == null || !System.Convert.ToBoolean(connReqEncoded)))
			{
				offset = offset + 2;
				bytes = StringUtil.KJ(this.settings.RequestText, this.settings.LineSeparator).Length;
				if (buffer.Length > 0)
				{
					buffer.Append(" | ");
				}
				limit = offset + bytes - 1;
				buffer.Append("RequestLines=").Append(offset).Append(",").Append(limit);
				offset = limit;
				dataType = "TEXT";
				string trimmed_URL = this.settings.RequestText.Trim();
				if ( trimmed_URL.StartsWith("<") )
				{
					dataType = "XML";
				}
				else if ( trimmed_URL.StartsWith("{") || trimmed_URL.StartsWith("[") )
				{
					dataType = "JSON";
				}
				buffer.Append(" | ").Append("ValidateRequest=").Append(dataType);

				if (this.settings.EncoderRequest)
				{
					if (buffer.Length > 0)
					{
						buffer.Append(" | ");
					}
					buffer.Append("EncodeRequest");
				}

				data.Append(trimmed_URL.Trim()).Append(this.settings.LineSeparator);
				AppendLineSeparator(this.settings, data);
			}
			else
			{
				if (buffer.Length > 1)
				{
					buffer.Append(" | ");
				}
				buffer.Append("RequestLines=-1,-1");
			}

			if (this.settings.StatusCode)
			{
				string[] statuses = StringUtil.oV(respStatus, true, " ");
				if (statuses.Length >= 2)
				{
					if (buffer.Length > 0)
					{
						buffer.Append(" | ");
					}
					buffer.Append("StatusCode=").Append(statuses[1]);
				}
			}

			if (this.settings.ResponseHeaders && !StringUtil.Xh(this.settings.ResponseText) && (connRespEncoded == null || !System.Convert.ToBoolean(connRespEncoded)))
			{
				offset = offset + 2;
				bytes = StringUtil.KJ(this.settings.ResponseText, this.settings.LineSeparator).Length;
				if (buffer.Length > 0)
				{
					buffer.Append(" | ");
				}
				limit = offset + bytes - 1;
				buffer.Append("ResponseHeaders=").Append(offset).Append(",").Append(limit);
				offset = limit;
				data.Append(this.settings.ResponseText).Append(this.settings.LineSeparator);
				AppendLineSeparator(this.settings, data);
			}

			if (this.settings.ResponseLines && (connRespEncoded == null || !System.Convert.ToBoolean(connRespEncoded)))
			{
				responseData = "";
				if (this.settings.EncoderResponse)
				{
					try
					{
						responseData = StringUtil.nS(this.settings.Rules.a());
					}
					catch (LogException)
					{
						// Ignore the error and continue.
					}
				}
				else
				{
					responseData = StringUtil.qq(this.settings.Rules.a());
				}
				this.settings.Rules.o();
				if ( this.settings.EncoderResponse )
				{
					if (buffer.Length > 0)
					{
						buffer.Append(" | ");
					}
					buffer.Append("EncodeResponse");
				}

				if (!responseData.Trim().Equals(""))
				{
					offset = offset + 2;
					// Convert lone '\n' in the response to full CRLFs
					responseData = StringUtil.og(responseData, "(?<!\\r)\\n", "\r\n");
					bytes = StringUtil.KJ(responseData, this.settings.LineSeparator).Length;
					if (buffer.Length > 0)
					{
						buffer.Append(" | ");
					}

					limit = offset + bytes - 1;
					buffer.Append("ResponseLines=").Append(offset).Append(",").Append(limit);
					data.Append(responseData.Trim()).Append(this.settings.LineSeparator);
					AppendLineSeparator(this.settings, data);
				}
				else
				{
					if (buffer.Length > 0)
					{
						buffer.Append(" | ");
					}
					buffer.Append("ResponseLines=-1,-1");
				}
			}

			if (this.settings.IgnoreOrder)
			{
				if (buffer.Length > 0)
				{
					buffer.Append(" | ");
				}
				buffer.Append("IgnoreOrder");
			}
			if (this.settings.CaseSensitive)
			{
				if (buffer.Length > 0)
				{
					buffer.Append(" | ");
				}
				buffer.Append("CaseInsensitive");
			}

			if (this.settings.ValidateUrl)
			{
				if (buffer.Length > 0)
				{
					buffer.Append(" | ");
				}
				buffer.Append("ValidateURL=").Append(StringUtil.os(fullUrl, "|", "%7C"));
			}

			if (buffer.Length > 0)
			{
				buffer.Append(" | ");
			}
			buffer.Append("NextData=").Append(limit + 3);
			buffer.Append(this.settings.LineSeparator);

			try
			{
				StringUtil.p(buffer.ToString(), this.settings.HttpTestFile, true);
				StringUtil.p(data.ToString(), this.settings.HttpTestFile, true);
				this.settings.LineCount = limit + 3;
			}
			catch (LogException)
			{
				// We are unable to record the log.
			}
		}

		private static void AppendLineSeparator(ValidationSettings settings, StringBuilder data)
		{
			data.Append(settings.LineSeparator);
		}
	}


	internal class ChunkSink : RequestSender, CacheWriterBase, DownloadContext {

		protected internal override void Prepare(HttpRequestEngine mgr) {
			mgr.SetPrimarySink((CacheWriterBase) this);
		}

		protected internal override void Finish(HttpRequestEngine mgr) {
			mgr.SetPrimarySink((CacheWriterBase) null);
		}

		public virtual void ReceiveData(int dataType, long position, int length, byte[] chunk) {
			base.WriteBlock(dataType, chunk, 0, chunk.Length);
		}
	}


	internal class ChunkHandlerLink : RequestSender, ConnectorBase {

		protected internal override void Prepare(HttpRequestEngine mgr) {
			mgr.SetSecondarySink(this);
		}

		protected internal override void Finish(HttpRequestEngine mgr) {
			mgr.SetSecondarySink((ChunkHandlerLink) null);
		}
	}


	internal class EmptyHolder {
									  

	}

	/// <summary>
	/// Configuration settings for an HTTP connection
	/// </summary>
	internal class HttpRequestSettings
	{
		/// <summary>
		/// The list of internal configuration strings.
		/// </summary>
		private System.Collections.Generic.IList<string> customHeaders = new RecordList<string>();
		/// <summary>
		/// The sensitive URL parameters
		/// </summary>
		private RecordList<string> sensitiveUrlParams = new RecordList<string>();
		/// <summary>
		/// The sensitive response attributes
		/// </summary>
		private RecordList<string> sensitiveResponseAttributes = new RecordList<string>();
		/// <summary>
		/// The attaching data stream that contains the file to submit
		/// </summary>
		private StreamWrapper bodyStream = null;
		/// <summary>
		/// The collection of extra parameters
		/// </summary>
		private ColumnCollection extraParams = new ColumnCollection();
		/// <summary>
		/// Collections of headers that are sent to the server.
		/// </summary>
		private TypedHashtable<string, string> requestHeaders = new TypedHashtable<string, string>();
		/// <summary>
		/// Collections of the content types and their kinds.
		/// </summary>
		private TypedHashtable<string, string> contentTypeKinds = new TypedHashtable<string, string>();
		/// <summary>
		/// The data to send to the server.
		/// </summary>
		private string body = null;
		/// <summary>
		/// The type of authentication to use
		/// </summary>
		private string authenticationType = null;
		/// <summary>
		/// The authentication scheme
		/// </summary>
		private string authScheme = null;
		/// <summary>
		/// The character encoding of the data
		/// </summary>
		private string charset = "utf-8";
		/// <summary>
		/// The content encoding
		/// </summary>
		private string contentEncoding = null;
		/// <summary>
		/// The connection pool key
		/// </summary>
		private string connectionPoolKey = null;
		/// <summary>
		/// The connection id
		/// </summary>
		private string connectionId = null;
		/// <summary>
		/// The Content-Type of the data
		/// </summary>
		private string contentType = "application/x-www-form-urlencoded";
		/// <summary>
		/// The HTTP protocol version
		/// </summary>
		private string httpVersion = null;
		/// <summary>
		/// The If-Modified-Since value
		/// </summary>
		private string ifModifiedSince = null;
		/// <summary>
		/// The Kerberos SPN
		/// </summary>
		private string kerberosSpn = null;
		/// <summary>
		/// The Kerberos realm
		/// </summary>
		private string kerberosRealm = null;
		/// <summary>
		/// The Kerberos KDC
		/// </summary>
		private string kerberosKdc = null;
		/// <summary>
		/// The REALM assigned to the service ticket when ticket to ticket authentication is used.
		/// </summary>
		private string kerberosServiceRealm = null;
		/// <summary>
		/// The KDC of the service ticket when ticket to ticket authentication is used.
		/// </summary>
		private string kerberosServiceKdc = null;
		/// <summary>
		/// The Kerberos token
		/// </summary>
		private string kerberosToken = null;
		/// <summary>
		/// The client ticket cache
		/// </summary>
		private string kerberosTicketCache = null;
		/// <summary>
		/// The client Keytab file 
		/// </summary>
		private string kerberosKeytabFile = null;
		/// <summary>
		/// The supported Kerberos encryption types
		/// </summary>
		private string kerberosEncryptionTypes = "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5";
		/// <summary>
		/// Indicates use TCP transport for KDC requests
		/// </summary>
		private bool kerberosUseTcp = false;
		/// <summary>
		/// A Kerberos flag
		/// </summary>
		private bool kerberosFlag = false;
		/// <summary>
		/// The local host
		/// </summary>
		private string localHost = null;
		/// <summary>
		/// The local file
		/// </summary>
		private string localFile = null;
		/// <summary>
		/// The password
		/// </summary>
		private string password = null;
		/// <summary>
		/// The referer
		/// </summary>
		private string referer = null;
		/// <summary>
		/// The SSL certificate
		/// </summary>
		private string sslCert = null;
		/// <summary>
		/// The SSL client certificate
		/// </summary>
		private string sslClientCert = null;
		/// <summary>
		/// The client certificate password
		/// </summary>
		private string sslClientCertPassword = null;
		/// <summary>
		/// The subject of the client certificate to use if there are multiple
		/// certificates in the store
		/// </summary>
		private string sslClientCertSubject = null;
		/// <summary>
		/// The store type of the client certificate
		/// </summary>
		private string sslClientCertType = null;
		/// <summary>
		/// The transfer data limit
		/// </summary>
		private int transferDataLimit = 1024 * 100;
		/// <summary>
		/// The size of the incoming data buffer
		/// </summary>
		private int httpInBufferSize = 1024 * 256;
		/// <summary>
		/// The connection timeout for a connection.
		/// </summary>
		private int timeout = 60;
		/// <summary>
		/// The remote URL. 
		/// </summary>
		protected internal string url = null;
		/// <summary>
		/// The user. 
		/// </summary>
		private string user = null;
		/// <summary>
		/// The user agent.
		/// </summary>
		private string userAgent = null;
		/// <summary>
		/// If redirects should be followed
		/// </summary>
		private bool followRedirects = true;
		/// <summary>
		/// If the session is used
		/// </summary>
		private bool useSession = true;
		/// <summary>
		/// If the post data is encoding sensitive. 
		/// </summary>
		private bool encodingSensitivePostData = false;
		/// <summary>
		/// If the attributes are encoding sensitive. 
		/// </summary>
		private bool encodingSensitiveAttributes = false;
		/// <summary>
		/// If the request is hidden in the log.
		/// </summary>
		private bool hidingRequest = false;
		/// <summary>
		/// If the response is hidden in the log. 
		/// </summary>
		private bool hidingResponse = false;
		/// <summary>
		/// If integrated authentication is used. 
		/// </summary>
		private bool integratedAuth = false;
		/// <summary>
		/// The post data.
		/// </summary>
		private string postData = null;
		/// <summary>
		/// Indicates if the request test data is byte data.
		/// </summary>
		private bool requestDataIsBytes = false;
		/// <summary>
		/// The validation settings that are used to log HTTP request/responses
		/// </summary>
		private ValidationSettings validationSettings = null;
		/// <summary>
		/// The file path where you would like to Log the HTTP req/resp
		/// </summary>
		private string logFile = null;
		/// <summary>
		/// The level of detail of the log
		/// </summary>
		private int verbosity = -1;
		/// <summary>
		/// The encoding of the error messages
		/// </summary>
		private string errorMessageEncoding = null;
		/// <summary>
		/// errorCodePaths allow for extracting error codes from responses
		/// </summary>
		private GrowList<string> errorCodePaths = new GrowList<string>();
		/// <summary>
		/// errorMessagePaths allow for extracting error messages from responses
		/// </summary>
		private GrowList<string> errorMessagePaths = new GrowList<string>();
		/// <summary>
		/// errorRetryRules allow for error based retries
		/// </summary>
		private GrowList<FilterCondition2> errorRetryRules = new GrowList<FilterCondition2>();
		/// <summary>
		/// platformErrors allow to retry based on a list of platform exceptions
		/// </summary>
		private string[] platformErrors = new string[0];
		/// <summary>
		/// retryOnCommonError allows to disable automatic common error retrying
		/// </summary>
		private bool retryOnCommonError = true;
		/// <summary>
		/// retryStatusCodes allow for retrying if certain status codes are
		/// returned
		/// </summary>
		private int[] retryStatusCodes = new int[0];
		/// <summary>
		/// keyNotFoundStatusCodes are the status codes that return no results
		/// </summary>
		private int[] keyNotFoundStatusCodes = new int[0];
		/// <summary>
		/// The host name or ip address of an HTTP proxy 
		/// server to use for HTTP/S connections
		/// </summary>
		private string proxyServer = null;
		/// <summary>
		/// The proxy auto setting
		/// </summary>
		private string proxyAuto = "false";
		/// <summary>
		/// The port number to connect to on the proxy
		/// server.
		/// </summary>
		private int proxyPort = -1;
		/// <summary>
		/// The username for authenticating with the proxy server
		/// </summary>
		private string proxyUser = null;
		/// <summary>
		/// The password for authenticating with the proxy server
		/// </summary>
		private string proxyPassword = null;
		/// <summary>
		/// The proxy domain
		/// </summary>
		private string proxyDomain = null;
		/// <summary>
		/// The token for the proxy
		/// </summary>
		private string proxyAuthToken = null;
		/// <summary>
		/// The SSL type to communicate with proxy
		/// </summary>
		private string proxySslType = "auto";
		/// <summary>
		/// The proxy exceptions
		/// </summary>
		private string proxyExceptions = null;
		/// <summary>
		/// The password to use to authenticate with the firewall
		/// </summary>
		private string firewallPassword = null;
		/// <summary>
		/// The port number to connect to on the firewall server
		/// </summary>
		private int firewallPort = 0;
		/// <summary>
		/// The firewall server 
		/// </summary>
		private string firewallServer = null;
		/// <summary>
		/// The type of the firewall
		/// </summary>
		private string firewallType = null;
		/// <summary>
		/// The username to use to authenticate with the firewall
		/// </summary>
		private string firewallUser = null;

		public HttpRequestSettings(IValueNode nvpSect)
		{
			LoadSettings(nvpSect);
		}

		public HttpRequestSettings()
		{
		}

		public void LoadSettings(IValueNode nvpSect)
		{
			try
			{
				useSession = StringUtil.su(nvpSect.GetValue(""), true);

				string url = this.url;
				if (url == null)
				{ 
					// Only set the Url if it is not set yet
					url = ReadUrl(nvpSect);
					if (url != null && url.Length > 0)
					{
						Url(url);
					}
				}

				ConnectionPoolKey(nvpSect.GetValue("connectionpoolkey"));
				UserAgent(nvpSect.GetValue("useragent"));

				LoadHeaders(nvpSect);
				LoadConnectionOptions(nvpSect);
				LoadAuthentication(nvpSect);
				LoadLogging(nvpSect);
				LoadRequestOptions(nvpSect);
				Timeout(StringUtil.sv(nvpSect.GetValue("timeout"), timeout));
				LoadProxy(nvpSect);
				LoadFirewall(nvpSect);
				LoadInternalConfig(nvpSect);
			}
			catch (System.Exception err)
			{
				throw new MessageException(StringUtil.qD(err));
			}
		}

		private void LoadHeaders(IValueNode nvpSect)
		{
			int headNameLen = nvpSect.GetValueCount("header:name");
			if (headNameLen > 0)
			{
				int headValLen = nvpSect.GetValueCount("header:value");
				int headerT = System.Math.Min(headNameLen, headValLen);
				for (int tI = 0; tI < headerT; tI++)
				{
					this.SetExtraParam(nvpSect.GetIndexedValue("header:name", tI), nvpSect.GetIndexedValue("header:value", tI));
				}
			}

			int cookieLen = nvpSect.GetValueCount("cookiename");
			cookieLen = System.Math.Max(cookieLen, nvpSect.GetValueCount("cookievalue"));
			for (int i = 0; i < cookieLen; i++)
			{
				AddRequestHeader(nvpSect.GetIndexedValue("cookiename", i), nvpSect.GetIndexedValue("cookievalue", i));
			}
		}

		private void LoadConnectionOptions(IValueNode nvpSect)
		{
			this.SslCert(nvpSect.GetValue("sslcert"));
			LocalHost(nvpSect.GetValue("localhost"));
			SslClientCert(nvpSect.GetValue("SSLClientCert"));
			SslClientCertPassword(nvpSect.GetValue("SSLClientCertPassword"));
			this.SslClientCertSubject(StringUtil.Xh(nvpSect.GetValue("SSLClientCertSubject")) ? "*" : nvpSect.GetValue("SSLClientCertSubject"));
			this.SslClientCertType(nvpSect.GetValue("SSLClientCertType"));

			if (!StringUtil.Xh(nvpSect.GetValue("contenttype")))
			{
				ContentType(nvpSect.GetValue("contenttype"));
			}

			HttpVersion(nvpSect.GetValue(""));
			SetTransferDataLimit(nvpSect.GetValue("TransferDataLimit"));
			IfModifiedSince(nvpSect.GetValue("ifmodifiedsince"));
			this.FollowRedirects(StringUtil.su(nvpSect.GetValue("followredirects"), followRedirects));
			Body(nvpSect.GetValue("accept"));
			Referer(nvpSect.GetValue("referer"));
			LocalFile(nvpSect.GetValue("localfile"));
			this.ContentEncoding(nvpSect.GetValue("contentencoding"));
			HttpInBufferSize(StringUtil.sv(nvpSect.GetValue("HttpInBufferSize"), httpInBufferSize));
			AddBinaryContentType("application/x-protobuf");
			AddBinaryContentType("application/grpc");
			// The following are all of the content types that represent zip files
			AddBinaryContentType("application/vnd.openxmlformats-officedocument.wordprocessingml.document");
			AddBinaryContentType("application/vnd.openxmlformats-officedocument.spreadsheetml.document");
			AddBinaryContentType("application/vnd.openxmlformats-officedocument.presentationml.document");
			AddBinaryContentType("application/octet-stream");
		}

		private void LoadAuthentication(IValueNode nvpSect)
		{
			User(nvpSect.GetValue("user"));
			Password(nvpSect.GetValue("password"));
			AuthScheme(nvpSect.GetValue(""));
			IntegratedAuth(StringUtil.su(nvpSect.GetValue(""), false));
			AuthenticationType(nvpSect.GetValue("authentication"));
			KerberosSpn(nvpSect.GetValue("kerberosspn"));
			KerberosRealm(nvpSect.GetValue("kerberosrealm"));
			KerberosKdc(nvpSect.GetValue("kerberoskdc"));
			KerberosServiceRealm(nvpSect.GetValue("kerberosservicerealm")); 
			KerberosServiceKdc(nvpSect.GetValue("kerberosservicekdc"));
			KerberosToken(nvpSect.GetValue("kerberostoken"));
			KerberosTicketCache(nvpSect.GetValue("kerberosTicketCache"));
			KerberosKeytabFile(nvpSect.GetValue("kerberosKeytabFile"));
			KerberosEncryptionTypes(StringUtil.sR(nvpSect.GetValue("kerberosEncryptionTypes"), "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5"));
			KerberosUseTcp(StringUtil.sI(nvpSect.GetValue("kerberosUseTCP"), false));
		}

		private void LoadLogging(IValueNode nvpSect)
		{
			if (!StringUtil.Xh(nvpSect.GetValue("verbosity")))
			{
				LogFile(nvpSect.GetValue("logfile"));
				Verbosity(nvpSect.GetValue("verbosity"));
				this.HidingRequest(StringUtil.su(nvpSect.GetValue("hidingrequest"), false));
				this.HidingResponse(StringUtil.su(nvpSect.GetValue("hidingreponse"), false));

				ConnectionId(nvpSect.GetValue("connectionid"));
				string urlParams = nvpSect.GetValue("sensitiveurlparams");
				if (!StringUtil.Xh(urlParams))
				{
					SetSensitiveUrlParams(urlParams);
					if (authScheme != null && StringUtil.sx(authScheme, (string) "basic"))
					{
						sensitiveUrlParams.Add("Authorization");
					}
				}

				string respAttrs = nvpSect.GetValue("sensitiveresponseattributes");
				if (!StringUtil.Xh(respAttrs))
				{
					SetSensitiveResponseAttributes(respAttrs);
				}
			}
		}

		private void LoadRequestOptions(IValueNode nvpSect)
		{
			if (!StringUtil.Xh(nvpSect.GetValue("attachfile")))
			{
				AttachFileFromPath(nvpSect.GetValue("attachfile"));
			}

			if (!StringUtil.Xh(nvpSect.GetValue("charset")))
			{
				Charset(nvpSect.GetValue("charset"));
			}

			if (!StringUtil.Xh(nvpSect.GetValue("retryoncommonerror")))
			{
				RetryOnCommonError(StringUtil.su(nvpSect.GetValue("retryoncommonerror"), true));
			}

			if (!StringUtil.Xh(nvpSect.GetValue("platformerrors")))
			{
				string[] platformErrors = StringUtil.Ku(nvpSect.GetValue("platformerrors"), true);
				this.platformErrors = new string[platformErrors.Length];

				int pI;
				for (pI = 0; pI < this.platformErrors.Length; ++pI)
				{
					this.platformErrors[pI] = platformErrors[pI];
				}
			}

			LoadRetryRules(nvpSect);

			if (!StringUtil.Xh(nvpSect.GetValue("encodingsensitiveattributes")))
			{
				this.EncodingSensitiveAttributes(StringUtil.su(nvpSect.GetValue("encodingsensitiveattributes"), false));
			}

			if (!StringUtil.Xh(nvpSect.GetValue("encodingsensitivepostdata")))
			{
				EncodingSensitivePostData(StringUtil.su(nvpSect.GetValue("encodingsensitivepostdata"), false));
			}

			postData = nvpSect.GetValue("");
			requestDataIsBytes = StringUtil.su(nvpSect.GetValue("__httpTestFileIsByteData"), requestDataIsBytes);

			string fwUrl = nvpSect.GetValue("");
			string fwRex = nvpSect.GetValue("");
			if (!StringUtil.Xh(fwUrl))
			{
				validationSettings = ValidationSettings.Parse(fwUrl, fwRex);
			}
		}

		private void LoadProxy(IValueNode nvpSect)
		{
			proxyServer = nvpSect.GetValue("proxy_server");
			proxyAuto = nvpSect.GetValue("proxy_auto");
			proxyPort = StringUtil.sv(nvpSect.GetValue("proxy_port"), 0);
			proxyUser = nvpSect.GetValue("proxy_user");
			proxyPassword = nvpSect.GetValue("proxy_password");

			if(nvpSect.GetValue("proxy_ssltype") != null)
			proxySslType = nvpSect.GetValue("proxy_ssltype");

			proxyAuthToken = nvpSect.GetValue("proxy_authtoken");
			proxyDomain = nvpSect.GetValue("");
			proxyExceptions = nvpSect.GetValue("proxy_exceptions");
		}

		private void LoadFirewall(IValueNode nvpSect)
		{
			firewallServer = nvpSect.GetValue("firewall_server");
			firewallPort = StringUtil.sv(nvpSect.GetValue("firewall_port"), 0);
			firewallUser = nvpSect.GetValue("firewall_user");
			firewallPassword = nvpSect.GetValue("firewall_password");
			firewallType = StringUtil.sR(nvpSect.GetValue("firewall_type"), "");
		}

		private void LoadInternalConfig(IValueNode nvpSect)
		{
			int propLen = nvpSect.GetValueCount("internalconfig");
			if (propLen > 0)
			{
				for (int i = 0, cnt = propLen; i < cnt; i++)
				{
					this.AddCustomHeader(nvpSect.GetIndexedValue("internalconfig", i));
				}
			}
			string recordFile = nvpSect.GetValue("recordtofile");
			if (!StringUtil.Xh(recordFile))
			{
				this.AddCustomHeader("RecordToFile=\"" + recordFile + "\"");
			}
			if (StringUtil.su(nvpSect.GetValue("UseInternalSecurityAPI"), false))
			{
				this.AddCustomHeader("UseInternalSecurityAPI=true");
			}
			else if (StringUtil.su(nvpSect.GetValue("UseManagedSecurityAPI"), false))
			{
				this.AddCustomHeader("UseManagedSecurityAPI=true");
			}

			if (StringUtil.su(nvpSect.GetValue("UsePlatformHTTP"), false))
			{
				this.AddCustomHeader("UsePlatformHTTPClient=true");
			}

			if (!StringUtil.Xh(nvpSect.GetValue("SSLEnabledProtocols")))
			{
				this.AddCustomHeader("SSLEnabledProtocols=" + nvpSect.GetValue("SSLEnabledProtocols"));
			}

			if (StringUtil.su(nvpSect.GetValue("PreAuthenticate"), false))
			{
				this.AddCustomHeader("PreAuthenticate=true");
			}

			if (!StringUtil.Xh(nvpSect.GetValue("PostDataAfterNegotiate")))
			{
				this.AddCustomHeader("PostDataAfterNegotiate=" + StringUtil.su(nvpSect.GetValue("PostDataAfterNegotiate"), true));
			}

			this.AddCustomHeader("AlwaysFireStartTransfer=" + StringUtil.su(nvpSect.GetValue("AlwaysFireStartTransfer"), true));
		}

		/// <summary>
		/// Retrieves the data to send to the server.
		/// </summary>
		/// <returns> The data to send to the server. </returns>
		public string Body()
		{
			string result = body;
			return result;
		}

		/// <summary>
		/// Sets the data to send to the server.
		/// </summary>
		/// <param name="data"> The data to send to the server. </param>
		public void Body(string data)
		{
			body = data;
		}

		/// <summary>
		/// Retrieves the attaching data that is sent to the server. 
		/// </summary>
		/// <returns> The attaching data that is sent to the server. </returns>
		public StreamWrapper BodyStream()
		{
			StreamWrapper result = bodyStream;
			return result;
		}

		/// <summary>
		/// Sets the attaching file to send to the server.
		/// </summary>
		/// <param name="attachfile"> The string contained attaching file location </param>
		public void AttachFileFromPath(string attachfile)
		{
			try
			{
				this.BodyStream(new FileContentStream(attachfile));
			}
			catch (System.Exception)
			{
				throw new MessageException("Unable to open the file.");
			}
		}

		/// <summary>
		/// Sets the attaching data stream to send to the server.
		/// </summary>
		/// <param name="attachfile"> The data stream that contains attaching data </param>
		public void BodyStream(System.IO.Stream attachfile)
		{
			if (attachfile != null)
			{
				bodyStream = (StreamWrapper) attachfile;
			}
		}

		/// <summary>
		/// Retrieves the authentication scheme.
		/// </summary>
		/// <returns> The authentication scheme. </returns>
		public string AuthScheme()
		{
			string result = authScheme;
			return result;
		}

		/// <summary>
		/// Sets the authentication scheme.
		/// </summary>
		/// <param name="authentication"> The authentication scheme </param>
		public void AuthScheme(string authentication)
		{
			authScheme = authentication;
		}

		/// <summary>
		/// Retrieves the authentication type.
		/// </summary>
		/// <returns> The authentication type. </returns>
		public string AuthenticationType()
		{
			string result = authenticationType;
			return result;
		}

		/// <summary>
		/// Sets the authentication type.
		/// </summary>
		/// <param name="authorizationtoken"> The authentication type. </param>
		public void AuthenticationType(string authorizationtoken)
		{
			authenticationType = authorizationtoken;
		}

		/// <summary>
		/// Retrieves the character encoding of the data.
		/// </summary>
		/// <returns> The character encoding of the data. </returns>
		public string Charset()
		{
			string result = charset;
			return result;
		}

		/// <summary>
		/// Sets the character encoding of the data.
		/// </summary>
		/// <param name="charset"> The character encoding of the data. </param>
		public void Charset(string charset)
		{
			this.charset = charset;
		}

		/// <summary>
		/// Retrieves the collections of headers.
		/// </summary>
		/// <returns> The collections of headers. </returns>
		public TypedHashtable<string, string> RequestHeaders()
		{
			TypedHashtable<string, string> result = requestHeaders;
			return result;
		}

		/// <summary>
		/// Sets both name and value of header.
		/// </summary>
		/// <param name="headername"> The string contained the header name </param>
		/// <param name="headervalue"> The string contained the header value </param>
		public void AddRequestHeader(string headername, string headervalue)
		{
			requestHeaders.Put(headername, headervalue);
		}

		/// <summary>
		/// Registers a binary content type.
		/// </summary>
		/// <param name="merge"> The content type </param>
		public void AddBinaryContentType(string merge)
		{
			contentTypeKinds.Put(merge.ToLower(), (string) "binary");
		}

		/// <summary>
		/// Checks whether the content type is text.
		/// </summary>
		/// <param name="contentencoding"> The content type. </param>
		public bool IsTextContentType(string contentencoding)
		{
			bool result;

			if (StringUtil.Xh(contentencoding))
			{
				result = true;
			}
			else
			{
				contentencoding = contentencoding.ToLower();
				if (contentTypeKinds.ContainsKey(contentencoding))
				{
					result = contentTypeKinds.GetItem(contentencoding).Equals("text");
				}
				else
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Retrieves the internal configuration strings.
		/// </summary>
		/// <returns> The list of the internal configuration strings. </returns>
		public System.Collections.Generic.IList<string> CustomHeaders()
		{
			System.Collections.Generic.IList<string> result = customHeaders;
			return result;
		}

		/// <summary>
		/// Adds an internal configuration string.
		/// </summary>
		/// <param name="config"> The string contained the internal configuration. </param>
		public void AddCustomHeader(string config)
		{
			customHeaders.Add(config);
		}

		/// <summary>
		/// Retrieves the connection id.
		/// </summary>
		/// <returns> The connection id. </returns>
		public string ConnectionId()
		{
			string result = connectionId;
			return result;
		}

		/// <summary>
		/// Sets the connection id.
		/// </summary>
		/// <param name="recordfile"> The connection id </param>
		public void ConnectionId(string recordfile)
		{
			connectionId = recordfile;
		}

		/// <summary>
		/// Retrieves the connection pool key.
		/// </summary>
		/// <returns> The connection pool key. </returns>
		public string ConnectionPoolKey()
		{
			string result = connectionPoolKey;
			return result;
		}

		/// <summary>
		/// Sets the connection pool key.
		/// </summary>
		/// <param name="httpmethod"> The connection pool key </param>
		public void ConnectionPoolKey(string httpmethod)
		{
			connectionPoolKey = httpmethod;
		}

		/// <summary>
		/// Retrieves the content encoding for the request.
		/// </summary>
		/// <returns> The content encoding for the request. </returns>
		public string ContentEncoding()
		{
			string result = contentEncoding;
			return result;
		}

		/// <summary>
		/// Sets the content encoding for the request.
		/// </summary>
		/// <param name="contentencoding"> The content encoding for the request. </param>
		public void ContentEncoding(string contentencoding)
		{
			contentEncoding = contentencoding;
		}

		/// <summary>
		/// Retrieves the content type.
		/// </summary>
		/// <returns> The content type. </returns>
		public string ContentType()
		{
			string result = contentType;
			return result;
		}

		/// <summary>
		/// Sets the content type.
		/// </summary>
		/// <param name="contenttype"> The string contained the content type </param>
		public void ContentType(string contenttype)
		{
			contentType = contenttype;
		}

		/// <summary>
		/// Specifies if the post data is encoding sensitive
		/// </summary>
		public bool EncodingSensitivePostData()
		{
			bool result = encodingSensitivePostData;
			return result;
		}

		/// <summary>
		/// Sets it to true if the post data is encoding sensitive
		/// </summary>
		/// <param name="isurlencoded"> The flag to indicate encoding sensitive post data </param> 
		public void EncodingSensitivePostData(bool isurlencoded)
		{
			encodingSensitivePostData = isurlencoded;
		}

		/// <summary>
		/// Sets true if the attributes are encoding sensitive
		/// </summary>
		/// <param name="R_EncodeRequestHeader"> The flag to indicate encoding sensitive attributes </param>
		public void EncodingSensitiveAttributes(bool R_EncodeRequestHeader)
		{
			encodingSensitiveAttributes = R_EncodeRequestHeader;
		}

		/// <summary>
		/// Retrieves if the attributes are encoding sensitive
		/// </summary>
		public bool EncodingSensitiveAttributes()
		{
			bool result = encodingSensitiveAttributes;
			return result;
		}

		/// <summary>
		/// Loads the configuration for custom retry logic and error extraction
		/// </summary>
		public void LoadRetryRules(IValueNode nvpSect)
		{
			string strRetryStatusCodes = nvpSect.GetValue("retrystatuscodes");
			if (!StringUtil.Xh(strRetryStatusCodes))
			{
				string[] retryStatusCodes = StringUtil.Ku(strRetryStatusCodes, true);
				this.retryStatusCodes = new int[retryStatusCodes.Length];

				int codeI;
				for (codeI = 0; codeI < retryStatusCodes.Length; ++codeI)
				{
					this.retryStatusCodes[codeI] = StringUtil.XM(retryStatusCodes[codeI]);
				}
			}

			string strKeynotFoundStatusCodes = nvpSect.GetValue("keynotfoundstatuscodes");
			if (!StringUtil.Xh(strKeynotFoundStatusCodes))
			{
				string[] keynotfoundStatusCodes = StringUtil.Ku(strKeynotFoundStatusCodes, true);
				keyNotFoundStatusCodes = new int[keynotfoundStatusCodes.Length];

				int codeI;
				for (codeI = 0; codeI < keynotfoundStatusCodes.Length; ++codeI)
				{
					keyNotFoundStatusCodes[codeI] = StringUtil.XM(keynotfoundStatusCodes[codeI]);
				}
			}

			if (!StringUtil.Xh(nvpSect.GetValue("errormessageencoding")))
			{
				ErrorMessageEncoding(nvpSect.GetValue("errormessageencoding"));
			}

			int errCodLen = nvpSect.GetValueCount("errorcodepath");
			if (errCodLen > 0)
			{
				int eI = 0;
				while (eI < errCodLen)
				{
					errorCodePaths.Add(nvpSect.GetIndexedValue("errorcodepath", eI));
					eI++;
				}
			}

			int errMsgLen = nvpSect.GetValueCount("errormessagepath");
			if (errMsgLen > 0)
			{
				int eI = 0;
				while (eI < errMsgLen)
				{
					errorMessagePaths.Add(nvpSect.GetIndexedValue("errormessagepath", eI));
					eI++;
				}
			}

			int errResendLen = nvpSect.GetValueCount("errorretrypath");
			if (errResendLen > 0)
			{
				string retrymatch = "EQUALS";
				if (!StringUtil.Xh(nvpSect.GetValue("retrymatch")) && StringUtil.sx(nvpSect.GetValue("retrymatch"), "CONTAINS"))
				{
					retrymatch = "CONTAINS";
				}

				int eI = 0;
				while (eI < errResendLen)
				{
					FilterCondition2 rI = new FilterCondition2("");
					rI.SetValue(nvpSect.GetIndexedValue("errorretrypath", eI));
					rI.SetColumn(nvpSect.GetIndexedValue("errorretryvalue", eI));

					if (nvpSect.GetValueCount("errormaxreqretries") > eI)
						rI.SetPosition(StringUtil.sv(nvpSect.GetValue("errormaxreqretries"), -1));

					if (nvpSect.GetValueCount("errorretrywaittime") > eI)
						rI.SetOffset(StringUtil.sv(nvpSect.GetValue("errorretrywaittime"), -1));

					rI.SetComparison(retrymatch);
					errorRetryRules.Add(rI);
					eI++;
				}
			}
		}


		/// <summary>
		/// Adds a path for extracting error codes from responses
		/// </summary>
		public void AddErrorCodePath(string element)
		{
			errorCodePaths.Add(element);
		}

		/// <summary>
		/// Adds a path for extracting error messages from responses
		/// </summary>
		public void AddErrorMessagePath(string element)
		{
			errorMessagePaths.Add(element);
		}

		/// <summary>
		/// The paths for extracting error codes from responses
		/// </summary>
		public GrowList<string> ErrorCodePaths()
		{
			GrowList<string> result = errorCodePaths;
			return result;
		}

		/// <summary>
		/// The encoding of the error messages
		/// </summary>
		public string ErrorMessageEncoding()
		{
			string result = errorMessageEncoding;
			return result;
		}

		public void ErrorMessageEncoding(string errormessageencoding)
		{
			errorMessageEncoding = errormessageencoding;
		}

		/// <summary>
		/// The paths for extracting error messages from responses
		/// </summary>
		public GrowList<string> ErrorMessagePaths()
		{
			GrowList<string> result = errorMessagePaths;
			return result;
		}

		/// <summary>
		/// Retrieves the password for authenticating with the firewall server
		/// </summary>
		public string FirewallPassword()
		{
			string result;

			result = this.firewallPassword;
			return result;
		}

		/// <summary>
		/// Sets the password for authenticating with the firewall server
		/// </summary>
		public void FirewallPassword(string routername)
		{
			this.firewallPassword = routername;
		}

		/// <summary>
		/// Retrieves the firewall port
		/// </summary>
		public int FirewallPort()
		{
			int result = firewallPort;
			return result;
		}

		/// <summary>
		/// Sets the firewall port
		/// </summary>
		public void FirewallPort(int port)
		{
			firewallPort = port;
		}

		/// <summary>
		/// Retrieves the firewall server
		/// </summary>
		/// <returns> The firewall server </returns>
		public string FirewallServer()
		{
			string result;

			result = this.firewallServer;
			return result;
		}

		/// <summary>
		/// Sets the firewall server
		/// </summary>
		public void FirewallServer(string serverip)
		{
			this.firewallServer = serverip;
		}

		/// <summary>
		/// Retrieves the firewall type
		/// </summary>
		public string FirewallType()
		{
			string result = firewallType;
			return result;
		}

		/// <summary>
		/// Sets the firewall type
		/// </summary>
		public void FirewallType(string firewallType)
		{
			this.firewallType = firewallType;
		}

		/// <summary>
		/// Retrieves the username for authenticating with the firewall server
		/// </summary>
		public string FirewallUser()
		{
			string result = firewallUser;
			return result;
		}

		/// <summary>
		/// Sets the username for authenticating with the firewall server
		/// </summary>
		public void FirewallUser(string routerport)
		{
			firewallUser = routerport;
		}

		/// <summary>
		/// Retrieves the extra parameters. </summary>
		/// <returns> The collection of extra parameters. </returns>
		public ColumnCollection ExtraParams()
		{
			ColumnCollection result = extraParams;
			return result;
		}

		/// <summary>
		/// Retrieves an extra parameter. </summary>
		/// <param name="hdrName"> The name of the parameter </param>
		/// <returns> The value of the parameter, or null if it is not set. </returns>
		public string GetExtraParam(string hdrName)
		{
			string result;

			if (extraParams.ContainsKey(hdrName))
			{
				result = (string) extraParams.W(hdrName);
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Sets an extra parameter</summary>
		/// <param name="name"> The parameter name </param>
		/// <param name="value"> The parameter value</param>
		public void SetExtraParam(string name, string value)
		{
			extraParams.o(name, value);
		}

		/// <summary>
		/// Retrieves if redirects should be followed
		/// </summary>
		/// <returns> true to follow redirects </returns>
		public bool FollowRedirects()
		{
			bool result = followRedirects;
			return result;
		}

		/// <summary>
		/// Sets if redirects should be followed
		/// </summary>
		/// <param name="viatempfile"> true to follow redirects </param>
		public void FollowRedirects(bool viatempfile)
		{
			followRedirects = viatempfile;
		}

		/// <summary>
		/// Retrieve if the request is hidden in the log
		/// </summary>
		/// <returns> The flag to indicate the request is hidden </returns>
		public bool HidingRequest()
		{
			bool result = hidingRequest;
			return result;
		}

		/// <summary>
		/// Sets true if the request is hidden in the log
		/// </summary>
		/// <param name="statusonly"> The flag to indicate the request is hidden </param>
		public void HidingRequest(bool statusonly)
		{
			hidingRequest = statusonly;
		}

		/// <summary>
		/// Retrieve if the response is hidden in the log
		/// </summary>
		/// <returns> The flag to indicate the response is hidden </returns>
		public bool HidingResponse()
		{
			bool result = hidingResponse;
			return result;
		}

		/// <summary>
		/// Sets true if the response is hidden in the log
		/// </summary>
		/// <param name="R_EncodeResponseHeader"> The flag to indicate the response is hidden </param>
		public void HidingResponse(bool R_EncodeResponseHeader)
		{
			hidingResponse = R_EncodeResponseHeader;
		}

		/// <summary>
		/// Retrieves the post data.
		/// </summary>
		public string PostData()
		{
			string result = postData;
			return result;
		}

		/// <summary>
		/// Sets the post data.
		/// </summary>
		public void PostData(string requestpayload)
		{
			postData = requestpayload;
		}

		/// <summary>
		/// Returns whether or not the request test data is byte data.
		/// </summary>
		public bool RequestDataIsBytes()
		{
			bool result = requestDataIsBytes;
			return result;
		}

		/// <summary>
		/// Sets if the request test data is byte data.
		/// </summary>
		public void RequestDataIsBytes(bool test)
		{
			requestDataIsBytes = test;
		}

		/// <summary>
		/// Retrieves the HTTP protocol version configuration.
		/// </summary>
		/// <returns> The HTTP protocol version that should be used </returns>
		public string HttpVersion()
		{
			string result = httpVersion;
			return result;
		}

		/// <summary>
		/// Sets the HTTP protocol version used for requests.
		/// </summary>
		/// <param name="httpver"> The HTTP protocol version that should be used </param>
		public void HttpVersion(string httpver)
		{
			if (!(StringUtil.Xh(httpver)))
			{
				string version = httpver;
				if (version.Equals("1.0") || version.Equals("1"))
				{
					httpVersion = "1.0";
				}
				else if (version.Equals("1.1"))
				{
					httpVersion = "1.1";
				}
				else if (version.Equals("2.0"))
				{
					httpVersion = "2.0";
				}
				else
				{
					throw new MessageException("Unknown HTTP Protocol version: " + version);
				}
			}
			else
			{
				httpVersion = "1.1";
			}
		}

		/// <summary>
		/// Retrieves the modified since configuration.
		/// </summary>
		public string IfModifiedSince()
		{
			string result = ifModifiedSince;
			return result;
		}

		/// <summary>
		/// Sets the modified since configuration.
		/// </summary>
		public void IfModifiedSince(string modifiedsince)
		{
			ifModifiedSince = modifiedsince;
		}

		/// <summary>
		/// Specifies if integrated authentication is used
		/// </summary>
		public bool IntegratedAuth()
		{
			bool result = integratedAuth;
			return result;
		}

		/// <summary>
		/// Sets it to true if integrated authentication is used
		/// </summary>
		public void IntegratedAuth(bool issensitivepostdata)
		{
			integratedAuth = issensitivepostdata;
		}

		/// <summary>
		/// Retrieves the Kerberos Service Principal Name. This may be 
		/// null; in which case Kerberos authentication will fail if it is needed.
		/// </summary>
		public string KerberosSpn()
		{
			string result = kerberosSpn;
			return result;
		}

		/// <summary>
		/// Sets the Kerberos Service Principal Name. This may be 
		/// null; in which case Kerberos authentication will fail if it is needed.
		/// </summary>
		public void KerberosSpn(string principalName)
		{
			kerberosSpn = principalName;
		}

		/// <summary>
		/// Retrieves the Kerberos Realm. This may be null;
		/// in which case Kerberos authentication will fail if it is needed.
		/// </summary>
		public string KerberosRealm()
		{
			string result = kerberosRealm;
			return result;
		}

		/// <summary>
		/// Sets the Kerberos Realm. This may be null;
		/// in which case Kerberos authentication will fail if it is needed.
		/// </summary>
		public void KerberosRealm(string realm)
		{
			kerberosRealm = realm;
		}

		/// <summary>
		/// Retrieves the Kerberos KDC.
		/// </summary>
		/// <returns> The Kerberos KDC </returns>
		public string KerberosKdc()
		{
			string result = kerberosKdc;
			return result;
		}

		/// <summary>
		/// Sets the Kerberos KDC.
		/// </summary>
		public void KerberosKdc(string kdc)
		{
			kerberosKdc = kdc;
		}

		/// <summary>
		/// Retrieves the service realm. This may be null;
		/// in which case Kerberos authentication will fail if it is needed.
		/// </summary>
		public string KerberosServiceRealm()
		{
			string result = kerberosServiceRealm;
			return result;
		}

		/// <summary>
		/// Sets the service realm. This may be null;
		/// in which case Kerberos authentication will fail if it is needed.
		/// </summary>
		/// <param name="realm"> </param>
		public void KerberosServiceRealm(string realm)
		{
			kerberosServiceRealm = realm;
		}

		/// <summary>
		/// Retrieves the service KDC. This may be null;
		/// in which case Kerberos authentication will fail if it is needed.
		/// </summary>
		public string KerberosServiceKdc()
		{
			string result = kerberosServiceKdc;
			return result;
		}

		/// <summary>
		/// Sets the service KDC. This may be null;
		/// in which case Kerberos authentication will fail if it is needed.
		/// </summary>
		public void KerberosServiceKdc(string kdc)
		{
			kerberosServiceKdc = kdc;
		}

		/// <summary>
		/// Retrieves the Kerberos token. 
		/// </summary>
		public string KerberosToken()
		{
			string result = kerberosToken;
			return result;
		}

		/// <summary>
		/// Sets the Kerberos token. 
		/// </summary>
		public void KerberosToken(string authentication)
		{
			kerberosToken = authentication;
		}

		/// <summary>
		/// Retrieves the kerberos ticket cache location.
		/// </summary>
		/// <returns> The kerberos ticket cache location</returns>
		public string KerberosTicketCache()
		{
			string result = kerberosTicketCache;
			return result;
		}

		/// <summary>
		/// Sets the kerberos ticket cache location.
		/// </summary>
		public void KerberosTicketCache(string ticketCache)
		{
			kerberosTicketCache = ticketCache;
		}

		/// <summary>
		/// Retrieves the kerberos keytab file.
		/// </summary>
		/// <returns> The kerberos keytab file location</returns>
		public string KerberosKeytabFile()
		{
			string result = kerberosKeytabFile;
			return result;
		}

		/// <summary>
		/// Sets the kerberos keytab file location.
		/// </summary>
		public void KerberosKeytabFile(string keytabFile)
		{
			kerberosKeytabFile = keytabFile;
		}

		/// <summary>
		/// Retrieves the list of encryption types that are allowed.
		/// </summary>
		/// <returns> The encryption types for kerberos authentication.</returns>
		public string KerberosEncryptionTypes()
		{
			string result = kerberosEncryptionTypes;
			return result;
		}

		/// <summary>
		/// Sets the list of encryption types for kerberos authentication.
		/// </summary>
		public void KerberosEncryptionTypes(string encryptionTypes)
		{
			kerberosEncryptionTypes = encryptionTypes;
		}

		/// <summary>
		/// Indicates if always use TCP transport for Kerberos service.
		/// </summary>
		/// <returns> The value to indicate if use TCP transport for Kerberos service. </returns>
		public bool KerberosUseTcp()
		{
			bool result = kerberosUseTcp;
			return result;
		}

		/// <summary>
		/// Sets the flag to indicate if always use TCP transportation for kerberos service
		/// </summary>
		public void KerberosUseTcp(bool bUseTCP)
		{
			kerberosUseTcp = bUseTCP;
		}

		/// <summary>
		/// Retrieves a Kerberos flag
		/// </summary>
		public bool KerberosFlag()
		{
			bool result = kerberosFlag;
			return result;
		}

		/// <summary>
		/// Retrieves the status codes that mean the key was not found.
		/// </summary>
		/// <returns> The key not found status codes.</returns>
		public int[] KeyNotFoundStatusCodes()
		{
			int[] result = keyNotFoundStatusCodes;
			return result;
		}

		public void KeyNotFoundStatusCodes(int[] resultKeyNotFound)
		{
			keyNotFoundStatusCodes = resultKeyNotFound;
		}

		/// <summary>
		/// Retrieves the local file.
		/// </summary>
		/// <returns> The local file </returns>
		public string LocalFile()
		{
			string result = localFile;
			return result;
		}

		/// <summary>
		/// Sets the local file.
		/// </summary>
		/// <param name="sourceurl"> The local file </param>
		public void LocalFile(string sourceurl)
		{
			localFile = sourceurl;
		}

		/// <summary>
		/// Retrieves the local host
		/// </summary>
		/// <returns> The local host </returns>
		public string LocalHost()
		{
			string result = localHost;
			return result;
		}

		/// <summary>
		/// Sets the local host
		/// </summary>
		/// <param name="localfile"> The local host </param>
		public void LocalHost(string localfile)
		{
			localHost = localfile;
		}

		/// <summary>
		/// Get the log file
		/// <returns>The log file</returns>
		/// </summary>
		public string LogFile()
		{
			string result;

			result = this.logFile;
			return result;
		}

		/// <summary>
		/// Set the log file
		/// </summary>
		public void LogFile(string proxyServer)
		{
			this.logFile = proxyServer;
		}

		/// <summary>
		/// Sets the validation settings that are used to write the data to the file
		/// </summary>
		/// <param name="L_Recorder"></param>
		public void AttachFile(ValidationSettings L_Recorder)
		{
			validationSettings = L_Recorder;
		}

		/// <summary>
		/// Gets the validation settings that are used to write the data to the file
		/// </summary>
		/// <returns> The validation settings </returns>
		public ValidationSettings AttachFile()
		{
			ValidationSettings result = validationSettings;
			return result;
		}

		/// <summary>
		/// Retrieves the password
		/// </summary>
		/// <returns> The password </returns>
		public string Password()
		{
			string result = password;
			return result;
		}

		/// <summary>
		/// Sets the password
		/// </summary>
		/// <param name="sslCert"> The password to be set </param>
		public void Password(string sslCert)
		{
			password = sslCert;
		}

		/// <summary>
		/// Retrieves the proxy auto setting
		/// </summary>
		public string ProxyAuto()
		{
			string result = proxyAuto;
			return result;
		}

		/// <summary>
		/// Sets the proxy auto setting
		/// </summary>
		/// <param name="proxyAuto"> The proxy auto setting </param>
		public void ProxyAuto(string proxyAuto)
		{
			this.proxyAuto = proxyAuto;
		}	

		/// <summary>
		/// Retrieves the proxy domain
		/// </summary>
		/// <returns> Proxy domain </returns>
		public string ProxyDomain()
		{
			string result = proxyDomain;
			return result;
		}

		/// <summary>
		/// Sets the proxy domain
		/// </summary>
		/// <param name="authToken"> Proxy domain </param>
		public void ProxyDomain(string authToken)
		{
			proxyDomain = authToken;
		}

		/// <summary>
		/// The authentication token for the proxy server
		/// </summary>
		/// <returns> Authentication token </returns>
		public string ProxyAuthToken()
		{
			string result = proxyAuthToken;
			return result;
		}

		/// <summary>
		/// Retrieves the proxy exceptions
		/// </summary>
		public string ProxyExceptions()
		{
			string result;
			 
			result = this.proxyExceptions;
			return result;
		}

		/// <summary>
		/// Sets the proxy exceptions
		/// </summary>
		/// <param name="proxyExceptions"></param>
		public void ProxyExceptions(string proxyExceptions)
		{
			this.proxyExceptions = proxyExceptions;
		}

		/// <summary>
		/// Get the proxy password
		/// </summary>
		/// <returns> The proxy password </returns>
		public string ProxyPassword()
		{
			string result;

			result = this.proxyPassword;
			return result;
		}

		/// <summary>
		/// Set the proxy password for authenticating with the proxy server
		/// </summary>
		public void ProxyPassword(string proxyPassword)
		{
			this.proxyPassword = proxyPassword;
		}

		/// <summary>
		/// Get the proxy port
		/// </summary>
		/// <returns> The proxy port </returns>
		public int ProxyPort()
		{
			int result = proxyPort;
			return result;
		}

		/// <summary>
		/// Sets the proxy port
		/// </summary>
		public void ProxyPort(int port)
		{
			proxyPort = port;
		}

		/// <summary>
		/// Get the proxy sever host name or IP address
		/// </summary>
		/// <returns> The proxy server host name or IP address </returns>
		public string ProxyServer()
		{
			string result = proxyServer;
			return result;
		}

		/// <summary>
		/// Set the proxy server host name or IP address
		/// </summary>
		public void ProxyServer(string proxyServer)
		{
			this.proxyServer = proxyServer;
		}

		/// <summary>
		/// Returns the proxy SSL type
		/// </summary>
		/// <returns> The proxy SSL type </returns>
		public string ProxySslType()
		{
			string result = proxySslType;
			return result;
		}

		/// <summary>
		/// Sets the proxy SSL type
		/// </summary>
		/// <param name="ssltype"> The proxy SSL type </param>
		public void ProxySslType(string ssltype)
		{
			proxySslType = ssltype;
		}

		/// <summary>
		/// Retrieves the username for authentication with the proxy server.
		/// </summary>
		public string ProxyUser()
		{
			string result = this.proxyUser;
			return result;
		}

		/// <summary>
		/// Sets the username for authentication with the proxy server.
		/// </summary>
		public void ProxyUser(string proxyUsername)
		{
			this.proxyUser = proxyUsername;
		}

		/// <summary>
		/// Retrieves the referer
		/// </summary>
		/// <returns> The referer </returns>
		public string Referer()
		{
			string result = referer;
			return result;
		}

		/// <summary>
		/// Sets the referer
		/// </summary>
		/// <param name="sslEnv"> The referer </param>
		public void Referer(string sslEnv)
		{
			referer = sslEnv;
		}

		/// <summary>
		/// Allows to retry on common errors
		/// </summary>
		public bool RetryOnCommonError()
		{
			bool result = retryOnCommonError;
			return result;
		}

		/// <summary>
		/// Sets if retrying on common errors is allowed
		/// </summary>
		public void RetryOnCommonError(bool retry)
		{
			retryOnCommonError = retry;
		}

		/// <summary>
		/// The rules for error based retries
		/// </summary>
		public GrowList<FilterCondition2> ErrorRetryRules()
		{
			GrowList<FilterCondition2> result = errorRetryRules;
			return result;
		}

		/// <summary>
		/// Allows to retry if error is recognized by the platform
		/// </summary>
		public string[] PlatformErrors()
		{
			string[] result = platformErrors;
			return result;
		}

		/// <summary>
		/// Sets the platform exceptions
		/// </summary>
		public void PlatformErrors(string[] platformerrorcodes)
		{
			platformErrors = platformerrorcodes;
		}

		/// <summary>
		/// Allows to retry if certain status codes are returned
		/// </summary>
		public int[] RetryStatusCodes()
		{
			int[] result = retryStatusCodes;
			return result;
		}

		/// <summary>
		/// Sets the retry status code.
		/// </summary>
		public void RetryStatusCodes(int[] retrystatuscodes)
		{
			retryStatusCodes = retrystatuscodes;
		}

		/// <summary>
		/// Sets the sensitive URL parameters
		/// </summary>
		/// <param name="password"> The list of sensitive URL parameters </param>
		public void SetSensitiveUrlParams(string password)
		{
			sensitiveUrlParams = StringUtil.nG(StringUtil.Ku(password, true));
		}

		/// <summary>
		/// Retrieves the sensitive URL parameters
		/// </summary>
		/// <returns> The sensitive URL parameters </returns>
		public RecordList<string> SensitiveUrlParams()
		{
			RecordList<string> result = sensitiveUrlParams;
			return result;
		}
		/// <summary>
		/// Sets the sensitive response attributes
		/// </summary>
		/// <param name="password"> The list of sensitive response attributes </param>
		public void SetSensitiveResponseAttributes(string password)
		{
			sensitiveResponseAttributes = StringUtil.nG(StringUtil.Ku(password, true));
		}

		public RecordList<string> SensitiveResponseAttributes()
		{
			RecordList<string> result = sensitiveResponseAttributes;
			return result;
		}

		/// <summary>
		/// The SSL certificate
		/// </summary>
		public string SslCert()
		{
			string result = sslCert;
			return result;
		}

		/// <summary>
		/// Sets the SSL certificate.
		/// </summary>
		public void SslCert(string sslClientCert)
		{
			sslCert = sslClientCert;
		}

		/// <summary>
		/// The SSL client certificate
		/// </summary>
		public string SslClientCert()
		{
			string result = sslClientCert;
			return result;
		}

		/// <summary>
		/// Sets the SSL client certificate.
		/// </summary>
		public void SslClientCert(string sslClientKeyAlias)
		{
			sslClientCert = sslClientKeyAlias;
		}

		/// <summary>
		/// Retrieves the client certificate password
		/// </summary>
		/// <returns> The client certificate password </returns>
		public string SslClientCertPassword()
		{
			string result = sslClientCertPassword;
			return result;
		}

		/// <summary>
		/// Sets the client certificate password
		/// </summary>
		/// <param name="password"> The client certificate password </param>
		public void SslClientCertPassword(string password)
		{
			sslClientCertPassword = password;
		}

		public string SslClientCertSubject()
		{
			string result = this.sslClientCertSubject;
			return result;
		}

		public void SslClientCertSubject(string sslClientCertSubject)
		{
			this.sslClientCertSubject = sslClientCertSubject;
		}

		/// <summary>
		/// Retrieves the store type of the client certificate
		/// </summary>
		/// <returns> The client store type </returns>
		public string SslClientCertType()
		{
			string result = this.sslClientCertType;
			return result;
		}

		/// <summary>
		/// Sets the store type of the client certificate
		/// </summary>
		/// <param name="clientstoretype"> The client store type </param>
		public void SslClientCertType(string clientstoretype)
		{
			this.sslClientCertType = clientstoretype;
		}

		/// <summary>
		/// Retrieves the transfer data limit
		/// </summary>
		public int TransferDataLimit()
		{
			int result = transferDataLimit;
			return result;
		}

		/// <summary>
		/// Sets the transfer data limit from a string
		/// </summary>
		public void SetTransferDataLimit(string transferdatalimit)
		{
			this.TransferDataLimit(StringUtil.sv(transferdatalimit, transferDataLimit));
		}

		/// <summary>
		/// Sets the transfer data limit
		/// </summary>
		public void TransferDataLimit(int transferdatalimit)
		{
			transferDataLimit = transferdatalimit;
		}

		/// <summary>
		/// Size of the incoming data buffer
		/// </summary>
		public int HttpInBufferSize()
		{
			int result = httpInBufferSize;
			return result;
		}

		/// <summary>
		/// Size of the incoming data buffer
		/// </summary>
		public void HttpInBufferSize(int size)
		{
			httpInBufferSize = size;
		}

		/// <summary>
		/// The connection timeout for a HTTP connection.
		/// </summary>
		public int Timeout()
		{
			int result = timeout;
			return result;
		}

		/// <summary>
		/// The connection timeout for a HTTP connection.
		/// </summary>
		public void Timeout(int bvalue)
		{
			timeout = bvalue;
		}

		/// <summary>
		/// Retrieves the remote URL.
		/// </summary>
		/// <returns> The URL of the server. </returns>
		public string Url()
		{
			string result = url;
			return result;
		}

		/// <summary>
		/// Sets the remote URL.
		/// </summary>
		/// <param name="url"> The URL of the server. </param>
		public void Url(string url)
		{
			this.url = url;
		}

		/// <summary>
		/// Retrieves the user.
		/// </summary>
		public string User()
		{
			string result = user;
			return result;
		}

		/// <summary>
		/// Sets the user.
		/// </summary>
		public void User(string password)
		{
			user = password;
		}

		/// <summary>
		/// Retrieves the user agent.
		/// </summary>
		public string UserAgent()
		{
			string result = userAgent;
			return result;
		}

		/// <summary>
		/// Sets the user agent.
		/// </summary>
		public void UserAgent(string password)
		{
			userAgent = password;
		}

		/// <summary>
		/// Retrieves if the session is used.
		/// </summary>
		public bool UseSession()
		{
			bool result = useSession;
			return result;
		}

		/// <summary>
		/// Sets if the session is used.
		/// </summary>
		public void UseSession(bool allowcontentencoding)
		{
			useSession = allowcontentencoding;
		}

		/// <summary>
		/// Retrieves the logging level.
		/// </summary>
		/// <returns> The logging level. </returns>
		public int Verbosity()
		{
			int result = verbosity;
			return result;
		}

		/// <summary>
		/// Sets the logging level
		/// </summary>
		public void Verbosity(string verbositylev)
		{
			verbosity = StringUtil.sv(verbositylev, 1);
		}

		private string ReadUrl(IValueNode nvpSect)
		{
			string url = nvpSect.GetValue("url");
			if (url != null && !url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://"))
			{
				throw UrlMessages.BuildRecord("HttpException", "The url must begin with http:// or https://", new object[0]);
			}

			string result = url;
			return result;
		}
	}

}
