/*
 * Runs one HTTP request on a pooled connection handle or, when a request-body test file is
 * configured, replays the exchange from that file without touching the network. Get, Post and Put
 * go through DoConnect and InitializeContext. These configure the handle from an HttpTestRequest,
 * choose the verb and body, and send. Events raised by the handle come back through CallbackRelay
 * to the On handlers, which forward them to whichever listener is set and feed the logging, error,
 * retry and validation-record helpers. Static counters for request IDs and the test file's
 * NextData step are shared by all instances, and DoConnect's finally block clears the listeners
 * and returns the connection to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SqlFunctions
{
	/// <summary>
	/// Each instance is bound to one HttpTestRequest and one request ID. DoConnect resets the
	/// per-request flags. Response headers and cookies are replaced only at the start of a live
	/// request.
	/// </summary>
	internal class HttpRequestRunner
	{
		/// <summary>
		/// The boundary bytes include the two leading hyphens that open a multipart part. The
		/// Content-Type strings built in InitWorkingRequestMessage and InitWorkingUploadMessage
		/// carry the same text without those hyphens, so the two must be edited together.
		/// </summary>
		private static byte[] s_arrStartBoundary = Encoding.ASCII.GetBytes("--####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####");
		/// <summary>
		/// Shared by all instances; it is read and advanced only inside GetNextRequestID, under
		/// s_oRequestCounterLock.
		/// </summary>
		private static int s_iRequestCounter = 0;
		private static object s_oRequestCounterLock = new object();
		/// <summary>
		/// How many NextData hops ValidateTestRequest follows before it reaches the option line for
		/// the current request. Because it is static, successive runners on the same test file walk
		/// the file step by step. It returns to zero when the file changes, when a chain ends, or
		/// when validation fails.
		/// </summary>
		private static int s_iValidationNextDataCounter = 0;
		/// <summary>
		/// Last test file path seen by PopulateConfigProperties; it is used to detect a switch to
		/// another file.
		/// </summary>
		private static string s_sLastRequestFile = "";
		/// <summary>
		/// Created once by EnableLogging, the first time a runner with logging enabled is
		/// configured, and shared after that.
		/// </summary>
		private static byte[] s_sRedactedLogValue = null;

		/// <summary>
		/// Collected error text. HandleEndTransfer fills it from the error response handler,
		/// DispatchException stores its message here, and the test-file path fills it for a non-2xx
		/// status. InitializeContext raises it when it is non-empty after a replay.
		/// </summary>
		private string m_sEventSinkErrorString;
		/// <summary>
		/// Created in HandleStartTransfer for response codes of 400 or more. It parses the error
		/// body chunk by chunk in HandleTransferData and supplies the message used by
		/// HandleEndTransfer and DispatchException.
		/// </summary>
		private ResponseHandler m_oResponseHandler;
		/// <summary>
		/// Becomes true when the request-side start event reaches HandleStartTransfer. The
		/// send-failure path writes its own request log line only while this is false, so the
		/// request line is not logged twice.
		/// </summary>
		private bool m_bRequestSentByHTTP;
		/// <summary>
		/// Read by Disconnect to choose between discarding and releasing the pooled session. It is
		/// cleared at the start of every DoConnect and set when sending throws an ArchiveException.
		/// </summary>
		private bool m_bDiscardConnection;
		/// <summary>
		/// The pooled session and the handle acquired from it are set together in PopulateConfig
		/// and cleared together in Disconnect. A null m_cIxport makes SetPropertiesForNextRequest
		/// configure a fresh handle.
		/// </summary>
		private ConnectionSession m_oConnectionSession = null;
		private ConnectionHandle m_cIxport = null;
		/// <summary>
		/// Created in the constructor and passed to Acquire, so every event from the handle comes
		/// back into this instance's On handlers.
		/// </summary>
		private CallbackRelay m_epEventSink = null;
		/// <summary>
		/// At most one listener is active. SetEventListener and SetResponseListener each clear the
		/// other, and DoConnect clears both when it finishes.
		/// </summary>
		private IResultHandler m_objReqData = null;
		private IRecordWriter m_objRespData = null;
		private string m_sEncoding = "utf-8";
		/// <summary>
		/// Body as text. It is sent only when m_postData is null, and it serves as the submitted
		/// text in test-file validation.
		/// </summary>
		private string m_postFileData = null;
		/// <summary>
		/// Raw body bytes; when not null they are sent in place of m_postFileData.
		/// </summary>
		private byte[] m_postData = null;
		private bool m_bEncodeSensitivePostData = false;
		/// <summary>
		/// Appended as-is after the form fields by InitWorkingUploadMessage. It is empty by
		/// default, so an upload without file data contains only the fields.
		/// </summary>
		private byte[] m_arrUploadFileData = new byte[0];
		/// <summary>
		/// Form fields for URL-encoded, query-string and multipart bodies. Values of type byte[]
		/// are written as base64; any other value is cast to string.
		/// </summary>
		private PropertyMap m_postFormFields = new PropertyMap();
		private ItemList<string> m_oSensitiveParams = null;
		/// <summary>
		/// Null means the model gave no setting; data is hidden only when the value is true.
		/// </summary>
		private bool? m_bHideRequestData = null;
		private bool? m_bHideResponseData = null;
		private string m_sRequestID = null;
		private string m_sEncodedConnectionID = null;
		/// <summary>
		/// Log buffers for request and response bytes. They exist only when GetRetryLimit() is 3 or
		/// more, the same condition HandleTransferData and HandleEndTransfer check before touching
		/// them.
		/// </summary>
		private ResponseBuffer m_cReqStreamLogLine = null;
		private ResponseBuffer m_cRespStreamLogLine = null;
		private bool m_bInteractiveConnection = false;
		private HttpTestRequest m_objConnectionModel = null;
		private string m_sStatusDescription = "";
		private string m_sHttpVersion = "1.1";
		/// <summary>
		/// Zero until a status arrives from the handle or from a StatusCode option in a test file.
		/// InitializeContext ignores 0 when deciding whether a replay failed.
		/// </summary>
		private int m_iHTTPResponseCode = 0;
		private PropertyMap m_oCookies = new PropertyMap();
		private PropertyMap m_oResponseHeaders = new PropertyMap();
		/// <summary>
		/// Set by OnAuthChallenge. While it is false, every event handler still keeps its own
		/// bookkeeping but passes nothing on to the listener.
		/// </summary>
		private bool m_bForwardEvents = true;
		private byte[] m_arrServerCert = null;
		private string m_sServerCertIssuer = "";
		private string m_sServerCertSubject = "";
		private bool m_bHasErrorResponse = false;
		/// <summary>
		/// Exception thrown after the transfer in place of the ordinary error: either a FilterRule
		/// for a retryable status or the error built from the error response. Once one is set,
		/// later steps do not replace it.
		/// </summary>
		private FilterRule m_oRetryException = null;
		/// <summary>
		/// Counts consecutive 401 challenges in OnAuthChallenge; OnStatus and OnFailure set it back
		/// to zero.
		/// </summary>
		private int m_iAuthAttempts = 0;

		/// <summary>
		/// With one argument, the model's IsPersistent() decides whether the connection is
		/// interactive, which is when GetConnectionPool requires a pool key.
		/// </summary>
		public HttpRequestRunner(HttpTestRequest l_objExecuteProperties) : this(l_objExecuteProperties, l_objExecuteProperties.IsPersistent()) { }
		public HttpRequestRunner(HttpTestRequest l_objExecuteProperties, bool l_bInteractiveConnection)
		{
			m_epEventSink = new CallbackRelay(this);
			m_objConnectionModel = l_objExecuteProperties;
			m_bInteractiveConnection = l_bInteractiveConnection;
			// The ID stays fixed for this runner and tags every log line it writes.
			m_sRequestID = GetNextRequestID();
		}


		#region === BEGIN METHODS =========================================
		/// <summary>
		/// Each public verb runs a full cycle through DoConnect; the lowercase name picks the
		/// branch in InitializeContext.
		/// </summary>
		public void Get()
		{
			DoConnect("get");
		}

		public void Post()
		{
			DoConnect("post");
		}

		public void Put()
		{
			DoConnect("put");
		}

		/// <summary>
		/// Clears both listeners and the handle, then hands the session back through Disconnect, so
		/// the next request configures a new handle from the model.
		/// </summary>
		public void ResetState()
		{
			m_objReqData = null;
			m_objRespData = null;

			m_cIxport = null;

			Disconnect();
		}

		public string ContentType()
		{
			// OnHeader stores keys in lowercase and joins repeated headers with commas, so this
			// returns the combined value. It returns null when the header is absent or its stored
			// value is not a string.
			object l_valContentType = m_oResponseHeaders.GetValue("content-type");
			return (l_valContentType is string) ? (string)l_valContentType : null;
		}

		public void SetPostDataUrl(string l_sFilename)
		{
			m_postFileData = l_sFilename;

			if (!Utilities.IsNullOrEmpty(l_sFilename) && l_sFilename.StartsWith("file://"))
			{
				try 
				{ 
					SetRawBody(Utilities.ReadStreamToBytes(new ChunkReader(StringSlicer.c(l_sFilename, "file://".Length)))); 
				} 
				catch (Exception l_oEx) 
				{ 
					throw new LocalizedError(l_oEx); 
				}
				finally 
				{	
					m_postFileData = "";	
				}
			}
		}

		public void SetRawBody(byte[] l_sData)
		{
			m_postData = l_sData;
		}

		public void SetEventListener(IResultHandler l_objRequest)
		{
			m_objReqData = l_objRequest;
			m_objRespData = null;
		}

		public void SetResponseListener(IRecordWriter l_objResponse)
		{
			m_objReqData = null;
			m_objRespData = l_objResponse;
		}

		public static void ResetNextDataIndex()
		{
			s_iValidationNextDataCounter = 0;
		}
		#endregion === END METHODS	===========================================

		#region === BEGIN PRIVATE METHODS ===================================
		/// <summary>
		/// The authentication type, compared case-insensitively, becomes a code for F: basic 0,
		/// digest 1, none 3, ntlm 4, negotiate 5. An empty or unrecognized name sends no code. The
		/// KDC is passed only for negotiate, while the SPN, token and keytab settings are passed
		/// whenever present, whatever the type.
		/// </summary>
		private void PopulateConnectionProperties(HttpTestRequest l_objExecuteProperties)
		{
			if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetAuthenticationType()))
			{
				if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetAuthenticationType(), "basic"))
				{
					m_cIxport.F(0);
				}
				else if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetAuthenticationType(), "digest"))
				{
					m_cIxport.F(1);
				}
				else if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetAuthenticationType(), "none"))
				{
					m_cIxport.F(3);
				}
				else if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetAuthenticationType(), "ntlm"))
				{
					m_cIxport.F(4);
				}
				else if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetAuthenticationType(), "negotiate"))
				{
					m_cIxport.F(5);
					if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetKerberosKdc()))
					{
						m_cIxport.LN("KerberosKDC=" + l_objExecuteProperties.GetKerberosKdc());
					}
				}
			}

			// The SPN, token and keytab values are wrapped in quotes; the KDC value is not.
			if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetKerberosSpn()))
			{
				m_cIxport.LN("KerberosSPN=\"" + l_objExecuteProperties.GetKerberosSpn() + "\"");
			}

			if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetKerberosToken()))
			{
				m_cIxport.LN("KerberosToken=\"" + l_objExecuteProperties.GetKerberosToken() + "\"");
			}

			if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetKerberosKeytabFile()))
			{
				m_cIxport.LN("KerberosKeytabFile=\"" + l_objExecuteProperties.GetKerberosKeytabFile() + "\"");
			}

			// User and password are each passed only when non-empty, so an empty value leaves
			// whatever the handle already holds.
			if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetUser()))
			{
				m_cIxport.Ly(l_objExecuteProperties.GetUser());
			}

			if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetPassword()))
			{
				m_cIxport.O(l_objExecuteProperties.GetPassword());
			}
		}

		/// <summary>
		/// GetRetryLimit() serves as the logging verbosity here. At -1 or below nothing is
		/// configured. At 0 or more, LogLevel is set through MapLogLevel, along with the hide flags
		/// and the connection ID. At 3 or more, the request and response stream buffers are also
		/// created.
		/// </summary>
		private void EnableLogging(HttpTestRequest l_objExecuteProperties)
		{
			// Captured before the verbosity check, because RedactSensitiveValues needs the list
			// whenever a URL is logged.
			m_oSensitiveParams = l_objExecuteProperties.GetSensitiveUrlParams();

			if (l_objExecuteProperties.GetRetryLimit() > -1)
			{
				m_sEncodedConnectionID = l_objExecuteProperties.GetConnectionId();

				// Log Level
				m_cIxport.LN("LogLevel=" + MapLogLevel(l_objExecuteProperties.GetRetryLimit()));

				// Built only once for all instances; later runners reuse the same array.
				if (s_sRedactedLogValue == null)
				{
					s_sRedactedLogValue = Utilities.GetUtf8Bytes("Request may contain sensitive data and has been redacted.");
				}

				// Hide request and response data
				m_bHideRequestData = l_objExecuteProperties.IsHidingRequest();
				m_bHideResponseData = l_objExecuteProperties.IsHidingResponse();

				// Example: verbosity 3 maps to LogLevel=2 and creates both stream buffers, while
				// verbosity 2 maps to LogLevel=1 and creates none.
				if (l_objExecuteProperties.GetRetryLimit() >= 3)
				{ // Include log messages for request and response data.
					m_cReqStreamLogLine = new ResponseBuffer();
					// The response buffer keeps the default empty encodingMode, so response bytes
					// are logged as text. Only the request buffer can switch to a hex dump, for
					// gzip, compress or deflate bodies.
					m_cRespStreamLogLine = new ResponseBuffer();

					// Compressed request data is logged as a hex dump.
					m_cReqStreamLogLine.encodingMode = IsContentTypeEncoded(l_objExecuteProperties.GetContentEncoding()) || IsContentTypeEncoded(l_objExecuteProperties.GetHeader("Content-encoding")) ? "BinaryHex" : null;

					// Setup log line static text.
					TextBuilder l_sbLogPrefix = new TextBuilder();
					// Example: connection ID abc and request ID 7 give the request prefix
					// "[Connection: abc]\t[Request: 7] " and the response prefix "[Connection:
					// abc]\t[Response: 7] ". Without a connection ID, both begin directly with the
					// bracketed request part.
					if (!Utilities.IsNullOrEmpty(m_sEncodedConnectionID))
					{
						l_sbLogPrefix.uS("[Connection: ").uS(m_sEncodedConnectionID).uS("]\t");
					}
					string l_sLogPrefix = l_sbLogPrefix.ToString();

					TextBuilder l_sbReqStreamLogPrefix = new TextBuilder();
					l_sbReqStreamLogPrefix.uS(l_sLogPrefix).uS("[Request: ").uS(m_sRequestID).uS("] ");
					m_cReqStreamLogLine.prefixBytes = Utilities.GetUtf8Bytes(l_sbReqStreamLogPrefix.ToString());

					TextBuilder l_sbRespStreamLogPrefix = new TextBuilder();
					l_sbRespStreamLogPrefix.uS(l_sLogPrefix).uS("[Response: ").uS(m_sRequestID).uS("] ");
					m_cRespStreamLogLine.prefixBytes = Utilities.GetUtf8Bytes(l_sbRespStreamLogPrefix.ToString());
				}
			}
		}

		private void PopulateRequestHeaders(HttpTestRequest l_objExecuteProperties)
		{
			// Each custom header string is handed to LN unchanged, in list order.
			if (l_objExecuteProperties.GetCustomHeaders() != null)
			{
				foreach (string l_sHdrStr in l_objExecuteProperties.GetCustomHeaders())
				{
					m_cIxport.LN(l_sHdrStr);
				}
			}

			// KeepAlive=True is added after the custom headers when the list contains
			// UsePlatformHTTPClient=true.
			if (l_objExecuteProperties.GetCustomHeaders() != null && l_objExecuteProperties.GetCustomHeaders().Contains("UsePlatformHTTPClient=true"))
			{
				m_cIxport.LN("KeepAlive=True");
			}
		}

		private void Disconnect()
		{
			// Does nothing when no session is held, so a second call is harmless. Otherwise the
			// session goes back to the CacheManager3 pool, or is discarded when
			// m_bDiscardConnection is set, and both references are dropped.
			if (m_oConnectionSession != null)
			{
				CacheManager3 l_oPool = CacheManager3.GetInstance();

				if (m_bDiscardConnection)
				{
					l_oPool.DiscardItem(m_oConnectionSession);
				}
				else
				{
					l_oPool.ReleaseItem(m_oConnectionSession);
				}

				m_cIxport = null;
				m_oConnectionSession = null;
			}
		}

		private void PopulateConfigFromProperties(HttpTestRequest l_objExecuteProperties)
		{
			// An empty auto-detect setting counts as false, and any other value is lowercased, so
			// TRUE and True also switch to auto-detection.
			string l_sProxyAutoDetectSetting = l_objExecuteProperties.GetProxyAuto();
			if (Utilities.IsNullOrEmpty(l_sProxyAutoDetectSetting))
			{
				l_sProxyAutoDetectSetting = "false";
			}

			else
			{
				l_sProxyAutoDetectSetting = l_sProxyAutoDetectSetting.ToLower();
			}

			// Explicit proxy fields are used only when a proxy server is set and auto-detection is
			// off. With auto-detection on, they are all skipped, even if a server is given.
			if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetProxyServer()) && !l_sProxyAutoDetectSetting.Equals("true"))
			{
				m_cIxport.Q(l_objExecuteProperties.GetProxyServer(), l_objExecuteProperties.GetProxyPort());

				if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetProxyPath()))
				{
					// GetProxyPath names the proxy auth type, mapped case-insensitively to h
					// codes: basic 0, digest 1, proprietary 2, none 3, ntlm 4, negotiate 5.
					// Unrecognized names send nothing.
					if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetProxyPath(), "basic"))
					{
						m_cIxport.h(0);
					}
					else if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetProxyPath(), "digest"))
					{
						m_cIxport.h(1);
					}
					else if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetProxyPath(), "proprietary"))
					{
						m_cIxport.h(2);
					}
					else if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetProxyPath(), "none"))
					{
						m_cIxport.h(3);
					}
					else if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetProxyPath(), "ntlm"))
					{
						m_cIxport.h(4);
					}
					else if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetProxyPath(), "negotiate"))
					{
						m_cIxport.h(5);
					}
				}

				if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetProxyUser()))
				{
					m_cIxport.LV(l_objExecuteProperties.GetProxyUser());
				}

				if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetProxyPassword()))
				{
					m_cIxport.LL(l_objExecuteProperties.GetProxyPassword());
				}

				if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetProxyAuthToken()))
				{
					m_cIxport.LN("ProxyAuthorization=" + l_objExecuteProperties.GetProxyAuthToken());
				}

				// SSL names map to LC codes: auto 0, always 1, never 2, tunnel 3. An empty or
				// unknown name sends nothing.
				if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetProxySslType(), "auto"))
				{
					m_cIxport.LC(0);
				}
				else if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetProxySslType(), "always"))
				{
					m_cIxport.LC(1);
				}
				else if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetProxySslType(), "never"))
				{
					m_cIxport.LC(2);
				}
				else if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetProxySslType(), "tunnel"))
				{
					m_cIxport.LC(3);
				}

				if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetProxyExceptions()))
				{
					m_cIxport.LN("ProxyExceptionsList=" + l_objExecuteProperties.GetProxyExceptions());
				}
			}

			// With auto-detection on, RaiseProxyReadErrors is set to false and true is passed to
			// LK.
			if (l_sProxyAutoDetectSetting.Equals("true"))
			{
				m_cIxport.LN("RaiseProxyReadErrors=false");
				m_cIxport.LK(true);
			}
		}

		private void PopulateConfigFromEngine(HttpTestRequest l_objExecuteProperties)
		{
			// Firewall settings apply only when a firewall server is set. The password is passed
			// only together with a user. The type names none, tunnel, socks4 and socks5 map to p
			// codes 0 to 3, and unknown names send nothing.
			if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetFirewallServer()))
			{
				m_cIxport.i();

				m_cIxport.i(l_objExecuteProperties.GetFirewallServer());
				m_cIxport.U(l_objExecuteProperties.GetFirewallPort());

				if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetFirewallUser()))
				{
					// Log into the firewall
					m_cIxport.y(l_objExecuteProperties.GetFirewallUser());
					m_cIxport.w(l_objExecuteProperties.GetFirewallPassword());
				}

				if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetFirewallType(), "none"))
				{
					m_cIxport.p(0);
				}
				else if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetFirewallType(), "tunnel"))
				{
					m_cIxport.p(1);
				}
				else if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetFirewallType(), "socks4"))
				{
					m_cIxport.p(2);
				}
				else if (Utilities.EqualsIgnoreCase(l_objExecuteProperties.GetFirewallType(), "socks5"))
				{
					m_cIxport.p(3);
				}
			}
		}

		private void PopulateConfigProperties(HttpTestRequest l_objExecuteProperties)
		{
			// When the same test file is used again, the static NextData counter carries on, so
			// successive requests read successive option lines. A different file starts again from
			// the first option line.
			if (!Utilities.IsNullOrEmpty(l_objExecuteProperties.GetRequestBody()))
			{
				// A different request file restarts the NextData sequence.
				if (!(l_objExecuteProperties.GetRequestBody().Equals(s_sLastRequestFile)))
				{
					ResetNextDataIndex();
				}

				s_sLastRequestFile = l_objExecuteProperties.GetRequestBody();
			}

			// The charset is copied as given, even when empty.
			m_sEncoding = l_objExecuteProperties.GetCharSet();
		}

		private void PopulatePocessConfigurations(HttpTestRequest l_oRequestProperties)
		{
			// Unlike the other settings here, the local host is checked only for null, so an empty
			// string is still passed.
			if (l_oRequestProperties.GetLocalHost() != null)
			{
				m_cIxport.R(l_oRequestProperties.GetLocalHost());
			}

			if (!Utilities.IsNullOrEmpty(l_oRequestProperties.GetSslClientCert()))
			{
				// GetKeyStoreType returns -1 for an unknown type name, which throws before any
				// certificate is set. A missing password becomes an empty string and a missing
				// subject becomes "*".
				int l_iCertificateType = Utilities.GetKeyStoreType(l_oRequestProperties.GetSslClientCertType());
				string l_sCertificateStore = l_oRequestProperties.GetSslClientCert();
				string l_sCertificatePassword = (Utilities.IsNullOrEmpty(l_oRequestProperties.GetSslClientCertPassword())) ? "" : l_oRequestProperties.GetSslClientCertPassword();
				string l_sCertificateSubject = (Utilities.IsNullOrEmpty(l_oRequestProperties.GetSslClientCertSubject())) ? "*" : l_oRequestProperties.GetSslClientCertSubject();

				if (l_iCertificateType == -1)
				{
					throw new LocalizedError("The SSLClientCertType value '" + l_oRequestProperties.GetSslClientCertType() + "' is invalid.");
				}

				m_cIxport.s(l_iCertificateType, l_sCertificateStore, l_sCertificatePassword, l_sCertificateSubject);
			}

			// The server certificate value is first tried as a file path for LA. When it is not an
			// existing file, or LA throws, its PEM content is passed with type 9. In either case
			// the PEM content is also set as SSLServerCACerts. Failures in these steps are not
			// fatal; they are logged at level 4 when a log file is set.
			if (!Utilities.IsNullOrEmpty(l_oRequestProperties.GetSslCert()))
			{
				bool l_bCertIsFile = false;
				if (Utilities.FileExists(l_oRequestProperties.GetSslCert()))
				{
					try
					{
						m_cIxport.LA(l_oRequestProperties.GetSslCert());
						l_bCertIsFile = true;
					} 
					catch (Exception l_oCoreEx)
					{
						if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetLogFile()))
						{
							Logger.Find(m_objConnectionModel.GetLogFile()).Log(4, "SSLServerCert File: " + Utilities.GetExceptionMessage(l_oCoreEx));
						}
						
					}
				}
				if (!l_bCertIsFile)
				{
					try
					{
						m_cIxport.tx(9, Utilities.ReadPemContent(l_oRequestProperties.GetSslCert(), false), "", "*");
					}
					catch (Exception l_oCoreEx)
					{
						if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetLogFile()))
						{
							Logger.Find(m_objConnectionModel.GetLogFile()).Log(4, "SSLServerCert Encoded: " + Utilities.GetExceptionMessage(l_oCoreEx));
						}
					}
				}

				try
				{
					m_cIxport.LN("SSLServerCACerts=" + Utilities.ReadPemContent(l_oRequestProperties.GetSslCert(), false));
				}
				catch (Exception l_oCoreEx)
				{
					if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetLogFile()))
					{
						Logger.Find(m_objConnectionModel.GetLogFile()).Log(4, "SSLServerCACert: " + Utilities.GetExceptionMessage(l_oCoreEx));
					}
				}

			}
			// Decides whether logged request bodies go through RedactSensitiveValues in
			// HandleTransferData.
			m_bEncodeSensitivePostData = l_oRequestProperties.IsEncodingSensitivePostData();
		}

		private ConnectionSession GetConnectionPool(HttpTestRequest l_objExecuteProperties)
		{
			string l_sHost = l_objExecuteProperties.GetConnectionPoolKey();
			string l_sCertificateStore = l_objExecuteProperties.GetSslClientCert();
			string l_sCertificateSubject = l_objExecuteProperties.GetSslClientCertSubject();
			// The cache key combines the URL, pool key, client certificate store and subject, so
			// requests that differ in any of these get separate pooled sessions.
			string l_sConnectionKey = CacheManager3.BuildCacheKey(l_objExecuteProperties.GetUrl(), l_sHost, l_sCertificateStore, l_sCertificateSubject);
			// An interactive connection without a pool key fails with a DetailedException coded
			// "500" before the pool is touched.
			if (m_bInteractiveConnection && Utilities.IsNullOrEmpty(l_sHost))
			{
				throw new DetailedException("500", "Unable to retrieve a connection from the pool. The connection pool key is not set.");
			}

			// Connections used with a response listener are pooled separately.
			if (m_bInteractiveConnection && m_objRespData != null)
			{
				l_sConnectionKey += "-en";
			}

			ConnectionSession l_oConnection = CacheManager3.GetInstance().TakeItem(l_sConnectionKey, m_bInteractiveConnection);

			return l_oConnection;
		}

		private void EnableMiscConfigurations(HttpTestRequest l_objExecuteProperties)
		{
			// Defaults set on every acquired handle. Later steps override some of them: the
			// model's timeout replaces LJ(60) in PopulateConfig, and on the live path
			// follow-redirects replaces N(1) and the transfer data limit replaces Lp(0L).
			m_cIxport.Lp(0L);
			m_cIxport.LN("FireTransferForProxyAuthErrors=true");
			m_cIxport.LN("SynchronizeEvents=false");
			m_cIxport.LN("InBufferSize=" + l_objExecuteProperties.GetHttpInBufferSize());
			m_cIxport.LN("SSLIncludeCertChain=True");
			m_cIxport.LN("SeparateHTTPErrors=True");

			// An empty user agent falls back to a fixed provider string that advertises gzip
			// support.
			if (Utilities.IsNullOrEmpty(l_objExecuteProperties.GetUserAgent()))
			{
				m_cIxport.LN("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip");
			}
			else
			{
				m_cIxport.LN("UserAgent=" + l_objExecuteProperties.GetUserAgent());
			}

			m_cIxport.LN("HTTPVersion=1.1");
			m_cIxport.C(true);
			m_cIxport.N(1);
			m_cIxport.LJ(60);
			m_cIxport.LN("AllowNTLMFallback=True");
			// The bool is written as True or False, so ReduceMemoryAllocation is on only when a
			// response listener is set.
			m_cIxport.LN("ReduceMemoryAllocation=" + (m_objRespData != null));
		}

		/// <summary>
		/// The handle must be acquired before any setter runs. The misc defaults come first so the
		/// timeout set later takes precedence. The proxy, firewall and custom-header steps run only
		/// when the pooled session reports it is not yet connected. Any exception, including a
		/// DetailedException from the pool, is rethrown as a LocalizedError carrying only its
		/// message.
		/// </summary>
		private void PopulateConfig(HttpTestRequest l_objExecuteProperties)
		{
			try
			{
				// Connection always retrieved from connection pool
				m_oConnectionSession = GetConnectionPool(l_objExecuteProperties);
				m_cIxport = m_oConnectionSession.Acquire(m_epEventSink);

				// Transport Specific Configuration
				EnableMiscConfigurations(l_objExecuteProperties);

				// Security Configuration
				PopulatePocessConfigurations(l_objExecuteProperties);

				// Authentication Configuration
				PopulateConnectionProperties(l_objExecuteProperties);

				// Logging Configuration
				EnableLogging(l_objExecuteProperties);

				// Scheme Automated Configuration
				PopulateConfigProperties(l_objExecuteProperties);

				// Timeout
				m_cIxport.LJ(l_objExecuteProperties.GetTimeout());

				// Proxy Configuration - BEGIN ===========================================
				if (!m_oConnectionSession.IsConnected())   // only set these if needed
				{
					PopulateConfigFromProperties(l_objExecuteProperties);
					PopulateConfigFromEngine(l_objExecuteProperties);
					PopulateRequestHeaders(l_objExecuteProperties);
				}

				// Proxy Configuration - END =============================================
			}
			catch (Exception l_oEx)
			{
				throw new LocalizedError(Utilities.GetExceptionMessage(l_oEx));
			}
		}

		private void SetPropertiesForNextRequest()
		{
			// Configures only when no handle is held; a runner that already holds one reuses its
			// settings. Charset and hide flags are read before PopulateConfig and reapplied
			// afterwards, and a null hide flag leaves whatever value EnableLogging set.
			if (m_cIxport == null)
			{
				string l_sCharSet = m_objConnectionModel.GetCharSet();
				bool? l_bHideRequest = m_objConnectionModel.IsHidingRequest();
				bool? l_bHideResponse = m_objConnectionModel.IsHidingResponse();

				PopulateConfig(m_objConnectionModel);

				if (!Utilities.IsNullOrEmpty(l_sCharSet))
				{
					m_sEncoding = l_sCharSet;
				}

				if (l_bHideRequest.HasValue)
				{
					m_bHideRequestData = l_bHideRequest.Value;
				}

				if (l_bHideResponse.HasValue)
				{
					m_bHideResponseData = l_bHideResponse.Value;
				}
			}
		}

		
		/// <summary>
		/// Resets the per-request flags and runs InitializeContext. On success with a log file set,
		/// the elapsed time is logged at level 2: a start at 1000 ms and an end at 1250 ms log
		/// "Request completed in 250 ms." An exception skips that log, but the finally block still
		/// clears both listeners and releases the connection, so a listener must be set again
		/// before each call.
		/// </summary>
		private void DoConnect(string p_sMethodType)
		{
			try
			{
				long l_lStart = SystemUtil.GetUnixTimeMilliseconds();

				m_bDiscardConnection = false;
				m_oRetryException = null;
				m_bHasErrorResponse = false;

				InitializeContext(p_sMethodType);
				long l_lEnd = SystemUtil.GetUnixTimeMilliseconds();

				if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetLogFile()))
				{
					if (!Utilities.IsNullOrEmpty(m_sEncodedConnectionID))
					{
						Logger.Find(m_objConnectionModel.GetLogFile()).LogFormat(2, "[Connection: {0}]\t[Response: {1}] Request completed in {2} ms.", new string[] { m_sEncodedConnectionID, m_sRequestID, (l_lEnd - l_lStart).ToString() });
					}
					else
					{
						Logger.Find(m_objConnectionModel.GetLogFile()).LogFormat(2, "[Response: {0}] Request completed in {1} ms.", new string[] { m_sRequestID, (l_lEnd - l_lStart).ToString() });
					}
				}
			}
			finally
			{
				m_objReqData = null;
				m_objRespData = null;
				Disconnect();
			}

		}

		/// <summary>
		/// Either replays the request against a test file or sends it over HTTP.
		/// </summary>
		private void InitializeContext(string p_sMethodType)
		{
			// A configured request body names a test file. The request is checked against the file
			// and the response is replayed from it, and nothing goes over the network.
			if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetRequestBody()))
			{
				string l_sRequestFile = m_objConnectionModel.GetRequestBody();
				// PopulateConfig is called directly here rather than through
				// SetPropertiesForNextRequest, so the test path acquires and configures a handle
				// every time.
				PopulateConfig(m_objConnectionModel);

				if (StringSlicer.t(p_sMethodType, "upload"))
				{
					// For upload, the verb becomes POST and the multipart body is stored as raw
					// post data, so ValidateTestRequest compares it like any other body.
					p_sMethodType = "POST";
					SetRawBody(InitWorkingUploadMessage());
				}

				m_bRequestSentByHTTP = false;
				ValidateTestRequest(p_sMethodType, l_sRequestFile);

				// A retry or error exception collected during the replay is thrown before the
				// status check below.
				if (m_oRetryException != null)
				{
					throw m_oRetryException;
				}

				#region === BEGIN HTTP PROTOCOL ERROR ===============================================
				if (Utilities.IsNullOrEmpty(m_sEventSinkErrorString))
				{
					// Any status outside 200 to 299, other than 101, becomes an error. Example:
					// 404 / 100 is 4, giving "HTTP protocol error. 404"; 204 / 100 is 2 and
					// passes. A status of 0, meaning none was replayed, also passes.
					if (m_iHTTPResponseCode > 0 && m_iHTTPResponseCode / 100 != 2 && m_iHTTPResponseCode != 101)
					{
						m_sEventSinkErrorString = "HTTP protocol error. " + m_iHTTPResponseCode;
					}
				}

				if (!Utilities.IsNullOrEmpty(m_sEventSinkErrorString))
				{
					// DispatchException always throws, either a FilterRule for retry or the final
					// error.
					DispatchException(new DetailedException("CoreException", m_sEventSinkErrorString));
				}
				#endregion === END HTTP PROTOCOL ERROR ===============================================
			}
			else
			{
				// Reset the cookies and response headers for new request.
				m_oCookies = new PropertyMap();
				m_oResponseHeaders = new PropertyMap();

				m_bRequestSentByHTTP = false;

				SetPropertiesForNextRequest();

				// Set host and scheme from the url
				SetHostFromUrl(m_objConnectionModel.GetUrl());

				// Set the request Uri
				m_cIxport.Li(m_objConnectionModel.GetUrl());

				// Set the HTTP version
				m_cIxport.t(m_objConnectionModel.GetHttpVersion());

				// Set the transfer data limit
				m_cIxport.Lp(m_objConnectionModel.GetTransferDataLimit());

				if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetIfModifiedSince()))
				{
					// Set the If-Modified-Since value
					m_cIxport.Q(m_objConnectionModel.GetIfModifiedSince());
				}

				if (m_objConnectionModel.GetRequestStream() != null)
				{
					m_cIxport.LR((System.IO.Stream)m_objConnectionModel.GetRequestStream());
				}

				// Follow redirects
				if (m_objConnectionModel.GetFollowRedirects())
				{
					m_cIxport.N(1);
				}
				else
				{
					m_cIxport.N(0);
				}

				// Set the authorization
				if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetAuthorizationHeader()))
				{
					m_cIxport.V(m_objConnectionModel.GetAuthorizationHeader());
				}

				// Set the referer
				if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetReferer()))
				{
					m_cIxport.LF(m_objConnectionModel.GetReferer());
				}

				// Set the Accept Media Type
				if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetAccept()))
				{
					m_cIxport.L(m_objConnectionModel.GetAccept());
				}

				// Set the content type
				if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetContentType()))
				{
					m_cIxport.J(m_objConnectionModel.GetContentType());
				}

				// Set the cookies
				if (m_objConnectionModel.GetCookies() != null)
				{
					IObjectHolder l_oCookieKeys = m_objConnectionModel.GetCookies().GetKeyList();
					while (l_oCookieKeys.IsDirty())
					{
						string l_sKey = (string)l_oCookieKeys.GetObject();
						m_cIxport.I(l_sKey, m_objConnectionModel.GetCookies().GetItem(l_sKey));
					}
				}

				// GetHttpHeaders ends every header with CRLF, and the length passed is two less,
				// matching that final CRLF. With no headers, an empty string is passed.
				if (m_objConnectionModel.GetHeaders() != null && m_objConnectionModel.GetHeaders().GetCount() > 0)
				{
					string l_sHeaders = GetHttpHeaders();
					m_cIxport.x(StringSlicer.g(l_sHeaders, 0, l_sHeaders.Length - 2));
				}
				else
				{
					m_cIxport.x("");
				}

				// Raw bytes take priority; otherwise the text body is encoded with m_sEncoding.
				byte[] l_arrPostData = m_postData;
				if (l_arrPostData == null)
				{
					l_arrPostData = Utilities.GetBytesWithEncoding(m_postFileData, m_sEncoding);
				}

				// PATCH, PUT and DELETE send the uppercased verb. An empty body is replaced by the
				// form fields, formatted according to the content encoding, which defaults to URL.
				if (Utilities.EqualsIgnoreCase(p_sMethodType, "patch") || Utilities.EqualsIgnoreCase(p_sMethodType, "put") || Utilities.EqualsIgnoreCase(p_sMethodType, "delete"))
				{
					m_cIxport.tx(p_sMethodType.ToUpper());
					string l_sPostDataFormat = Utilities.FirstNonEmpty(m_objConnectionModel.GetContentEncoding(), "URL");
					if (l_arrPostData == null || l_arrPostData.Length == 0)
					{
						l_arrPostData = InitWorkingRequestMessage(l_sPostDataFormat);
					}
					m_cIxport.s(l_arrPostData);
				}
				else if (Utilities.EqualsIgnoreCase(p_sMethodType, "get"))
				{
					// A local file, when set, is passed before the GET verb is set, and the body
					// is passed as is, even when empty.
					if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetLocalFile()))
					{
						m_cIxport.B(m_objConnectionModel.GetLocalFile());
					}
					m_cIxport.tx("GET");
					m_cIxport.s(l_arrPostData);
				}
				else if (StringSlicer.t(p_sMethodType, "post"))
				{
					string l_sPostDataFormat = Utilities.FirstNonEmpty(m_objConnectionModel.GetContentEncoding(), "URL");
					// With a querystring content encoding, the form fields are appended to the URL
					// after "?" and the request goes out as a GET without a body.
					if (StringSlicer.t(l_sPostDataFormat, "querystring"))
					{
						m_cIxport.Li(m_objConnectionModel.GetUrl() + "?" + GetFormData(m_postFormFields));
						m_cIxport.tx("GET");
					}
					else
					{
						if (l_arrPostData == null || l_arrPostData.Length == 0)
						{
							l_arrPostData = InitWorkingRequestMessage(l_sPostDataFormat);
						}
						m_cIxport.tx("POST");
						m_cIxport.s(l_arrPostData);
					}
				}
				else if (StringSlicer.t(p_sMethodType, "upload"))
				{
					// Upload always rebuilds its multipart body, ignoring any raw or text body
					// already set.
					l_arrPostData = InitWorkingUploadMessage();
					m_cIxport.tx("POST");
					m_cIxport.s(l_arrPostData);
				}

				try
				{
					// The send call depends on the verb. DELETE without a body uses its own call,
					// while DELETE with a body sets the verb explicitly and goes through LM like
					// POST. Any verb not listed also goes through LM.
					if (StringSlicer.t(p_sMethodType, "get"))
					{
						m_cIxport.Lt(m_cIxport.T());
					}
					else if (StringSlicer.t(p_sMethodType, "head"))
					{
						m_cIxport.LQ(m_cIxport.T());
					}
					else if (StringSlicer.t(p_sMethodType, "put"))
					{
						m_cIxport.LB(m_cIxport.T());
					}
					else if (StringSlicer.t(p_sMethodType, "delete"))
					{
						if (l_arrPostData == null || l_arrPostData.Length == 0)
						{
							m_cIxport.LG(m_cIxport.T());
						}
						else
						{
							m_cIxport.tx("DELETE");
							m_cIxport.LM(m_cIxport.T());
						}
					}
					else
					{
						m_cIxport.LM(m_cIxport.T());
					}
				}
				catch (Exception l_oEx)
				{
					// An ArchiveException makes Disconnect discard the session instead of
					// returning it to the pool.
					if (l_oEx is ArchiveException)
					{
						m_bDiscardConnection = true;
					}

					// The failed request is logged here only if its start was never logged by
					// HandleStartTransfer.
					if (!m_bRequestSentByHTTP && !Utilities.IsNullOrEmpty(m_objConnectionModel.GetLogFile()))
					{
						string l_sUrl = RedactUrl(m_cIxport.T());
						if (!Utilities.IsNullOrEmpty(m_sEncodedConnectionID))
						{
							Logger.Find(m_objConnectionModel.GetLogFile()).LogFormat(2, "[Connection: {0}]\t[Request: {1}] {2} {3}. Error: {4}", new string[] { m_sEncodedConnectionID, m_sRequestID, m_cIxport.e().ToUpper(), l_sUrl, Utilities.GetExceptionMessage(l_oEx) });
						}
						else
						{
							Logger.Find(m_objConnectionModel.GetLogFile()).LogFormat(2, "[Request: {0}] {1} {2}. Error: {3}", new string[] { m_sRequestID, m_cIxport.e().ToUpper(), l_sUrl, Utilities.GetExceptionMessage(l_oEx) });
						}
					}

					// The listener is told of completion with direction 1 before HandleEndTransfer
					// runs, so it sees the end of the exchange even on failure.
					if (m_objReqData != null)
					{
						m_objReqData.ForwardComplete(1);
					}
					else if (m_objRespData != null)
					{
						m_objRespData.OnIndex(1);
					}

					// HandleEndTransfer may copy the error response message into
					// m_sEventSinkErrorString, but a pending retry exception still takes
					// precedence over the dispatched error.
					HandleEndTransfer(1);

					if (m_oRetryException != null)
					{
						throw m_oRetryException;
					}

					DispatchException(l_oEx);
				}
			}
		}

		/// <summary>
		/// Host and scheme come from the parsed URL itself.
		/// </summary>
		private void SetHostFromUrl(string p_sUrl)
		{
			Uri l_oUri = new Uri(p_sUrl);
			m_cIxport.LU(l_oUri.Host);
			m_cIxport.Lw(l_oUri.Scheme);
		}

		private string RedactUrl(string p_sUrl)
		{
			return RedactSensitiveValues(p_sUrl, false);
		}

		/// <summary>
		/// Works on a copy of m_oSensitiveParams; p_bIsBody tells the helper whether the text is a
		/// body or a URL.
		/// </summary>
		private string RedactSensitiveValues(string p_sText, bool p_bIsBody)
		{
			ItemList<string> l_oParams = new ItemList<string>();
			l_oParams.AddRange((ICollection<string>)m_oSensitiveParams);
			return Utilities.RedactSensitiveData(l_oParams, p_sText, m_cIxport.O(), p_bIsBody);
		}

		/// <summary>
		/// Parses "start,end" into the two refs, trimming each side: " 4 , 9" gives 4 and 9. A
		/// range with no comma, or one that begins with a comma, leaves both refs at their earlier
		/// values. Since ValidateTestRequest starts them at -1, such a section is skipped entirely,
		/// as is RequestLines=-1,-1.
		/// </summary>
		private static void ParseLineRange(string p_sRange, ref int p_iStart, ref int p_iEnd)
		{
			int l_iComma = p_sRange.IndexOf(",");
			if (l_iComma > 0 && l_iComma < p_sRange.Length)
			{
				p_iStart = Utilities.ParseInt(p_sRange.Substring(0, l_iComma).Trim());
				p_iEnd = Utilities.ParseInt(p_sRange.Substring(l_iComma + 1).Trim());
			}
		}

		/// <summary>
		/// Reads the test file as UTF-8, picks the option line for the current NextData step, and
		/// checks the submitted URL, method, headers and body against it. It then replays the
		/// status, response headers and body through the same handlers a live response uses. Line
		/// numbers in options are 1-based and inclusive. Any failure other than FilterRule resets
		/// the NextData step and is rethrown as a DetailedException titled "Validate HTTP Request".
		/// </summary>
		private void ValidateTestRequest(string p_sMethodType, string p_sRequestFile)
		{
			string l_sFileContent = Utilities.ReadAllTextWithEncoding(p_sRequestFile, "utf-8");
			string l_sLineSeparator = "\r\n";
			// Byte-data test files always split on CRLF. Text files without CRLF fall back to LF,
			// or to an empty separator when they have no line breaks at all. An empty separator
			// skips option parsing entirely, leaving the defaults: XML validation and no ranges.
			if (!m_objConnectionModel.IsTestFileByteData() && l_sFileContent.IndexOf("\r\n") <= -1)
			{
				l_sLineSeparator = (l_sFileContent.IndexOf("\n") > -1) ? "\n" : "";
			}

			// Defaults when an option is absent: XML body validation, case-sensitive and
			// order-sensitive comparison, no base64 on either side, and -1 for every range.
			string l_sValidateRequest = "xml";
			int l_iReqHeaderStart = -1;
			int l_iReqHeaderEnd = -1;
			int l_iReqLineStart = -1;
			int l_iReqLineEnd = -1;
			int l_iRespHeaderStart = -1;
			int l_iRespHeaderEnd = -1;
			int l_iRespLineStart = -1;
			int l_iRespLineEnd = -1;
			string l_sStatusCode = "";
			string l_sValidateUrl = "";
			string l_sValidateMethod = "";
			bool l_bCaseSensitive = true;
			bool l_bIgnoreOrder = false;
			bool l_bEncodeRequest = false;
			bool l_bEncodeResponse = false;
			string[] l_arrLines = Utilities.SplitStringTrimmed(l_sFileContent, false, l_sLineSeparator, false);

			try
			{
				if (l_sLineSeparator.Length > 0)
				{
					int l_iLine = 0;
					int l_iNextDataCount = 0;
					string[] l_arrOptions = null;

					// Find the option line for the current NextData step.
					while (true)
					{
						if (l_iLine >= l_arrLines.Length)
						{
							// A NextData chain that points past the end of the file ends here, and
							// the outer catch resets the counter.
							throw new LocalizedError("The working line: " + l_iLine + " is greater than file lines.");
						}

						l_arrOptions = Utilities.SplitString(l_arrLines[l_iLine], "|");
						for (int i = 0; i < l_arrOptions.Length; i++)
						{
							// "%7C" is turned back into "|", so option values such as a
							// ValidateURL can hold pipes; WriteValidationRecord writes them that
							// way. " =" is closed up so a space before the equals sign does not
							// hide an option.
							l_arrOptions[i] = Utilities.ReplaceIfNotEmpty(l_arrOptions[i], "%7C", "|");
							l_arrOptions[i] = Utilities.ReplaceIfNotEmpty(l_arrOptions[i], " =", "=");
						}

						if (s_iValidationNextDataCounter > 0 && l_iNextDataCount != s_iValidationNextDataCounter && l_arrLines[l_iLine].ToLower().Contains("nextdata="))
						{
							foreach (string l_sOption in l_arrOptions)
							{
								if (l_sOption.Trim().ToLower().StartsWith("nextdata="))
								{
									l_iLine = Utilities.ParseInt(StringSlicer.c(l_sOption.Trim(), 9)) - 1;
									l_iNextDataCount++;
									break;
								}
							}
						}
						else
						{
							if (l_iNextDataCount == s_iValidationNextDataCounter && l_arrLines[l_iLine].ToLower().Contains("nextdata="))
							{
								s_iValidationNextDataCounter++;
							}
							else
							{
								ResetNextDataIndex();
							}
							break;
						}
					}

					for (int i = 0; i < l_arrOptions.Length; i++)
					{
						// Option names match case-insensitively, but values keep their case. Each
						// Substring offset equals the length of the option's prefix, for example
						// 15 for "requestheaders=".
						string l_sOption = l_arrOptions[i].Trim();
						string l_sLowerOption = l_sOption.ToLower();

						if (l_sLowerOption.StartsWith("requestheaders="))
						{
							ParseLineRange(l_sOption.Substring(15), ref l_iReqHeaderStart, ref l_iReqHeaderEnd);
						}
						else if (l_sLowerOption.StartsWith("requestlines="))
						{
							ParseLineRange(l_sOption.Substring(13), ref l_iReqLineStart, ref l_iReqLineEnd);
						}
						else if (l_sLowerOption.StartsWith("responselines="))
						{
							ParseLineRange(l_sOption.Substring(14), ref l_iRespLineStart, ref l_iRespLineEnd);
						}
						else if (l_sLowerOption.StartsWith("responseheaders="))
						{
							ParseLineRange(l_sOption.Substring(16), ref l_iRespHeaderStart, ref l_iRespHeaderEnd);
						}
						else if (l_sLowerOption.StartsWith("validaterequest="))
						{
							l_sValidateRequest = l_sOption.Substring(16).Trim();
						}
						else if (l_sLowerOption.Equals("caseinsensitive"))
						{
							l_bCaseSensitive = false;
						}
						else if (l_sLowerOption.Equals("ignoreorder"))
						{
							l_bIgnoreOrder = true;
						}
						else if (l_sLowerOption.Equals("encoderequest"))
						{
							l_bEncodeRequest = true;
						}
						else if (l_sLowerOption.Equals("encoderesponse"))
						{
							l_bEncodeResponse = true;
						}
						else if (l_sLowerOption.StartsWith("statuscode="))
						{
							l_sStatusCode = l_sOption.Substring(11).Trim();
						}
						else if (l_sLowerOption.StartsWith("validateurl="))
						{
							l_sValidateUrl = l_sOption.Substring(12).Trim();
						}
						else if (l_sLowerOption.StartsWith("validatehttpmethod="))
						{
							l_sValidateMethod = l_sOption.Substring(19).Trim();
						}
					}
				}

				TextBuilder l_sbRequestLines = new TextBuilder();
				TextBuilder l_sbResponseLines = new TextBuilder();
				bool l_bHasRequestLines = false;

				// Compare the url and its query parameters.
				if (!Utilities.IsNullOrEmpty(l_sValidateUrl))
				{
					TypedList<string> l_oSubmittedParams = new TypedList<string>();
					TypedList<string> l_oExpectedParams = new TypedList<string>();
					string l_sExpectedUrl = l_sValidateUrl;
					string l_sSubmittedUrl = m_objConnectionModel.GetUrl();

					if (l_sValidateUrl.IndexOf('?') > 0 && l_sValidateUrl.Length > l_sValidateUrl.IndexOf('?'))
					{
						string l_sQuery = StringSlicer.c(l_sValidateUrl, l_sValidateUrl.IndexOf('?') + 1);
						l_oExpectedParams = Utilities.ToObjectList(Utilities.SplitString(l_sQuery, "&"));
						for (int i = 0; i < l_oExpectedParams.GetCount(); i++)
						{
							if (!Utilities.IsNullOrEmpty(l_oExpectedParams.GetElement(i)))
							{
								l_oExpectedParams.SetTyped(Utilities.EncodeUrlComponent((string)l_oExpectedParams[i]), i);
							}
							else
							{
								l_oExpectedParams.PopAt(i);
							}
						}
						l_sExpectedUrl = StringSlicer.g(l_sValidateUrl, 0, l_sValidateUrl.IndexOf('?'));
					}

					if (l_sSubmittedUrl.IndexOf('?') > 0 && l_sSubmittedUrl.Length > l_sSubmittedUrl.IndexOf('?'))
					{
						string l_sQuery = StringSlicer.c(l_sSubmittedUrl, l_sSubmittedUrl.IndexOf('?') + 1);
						l_oSubmittedParams = Utilities.ToObjectList(Utilities.SplitString(l_sQuery, "&"));
						for (int i = 0; i < l_oSubmittedParams.GetCount(); i++)
						{
							if (!Utilities.IsNullOrEmpty(l_oSubmittedParams.GetElement(i)))
							{
								l_oSubmittedParams.SetTyped(Utilities.EncodeUrlComponent((string)l_oSubmittedParams[i]), i);
							}
							else
							{
								l_oSubmittedParams.PopAt(i);
							}
						}
						l_sSubmittedUrl = StringSlicer.g(l_sSubmittedUrl, 0, l_sSubmittedUrl.IndexOf('?'));
					}

					if (!Utilities.EncodeUrlComponent(l_sSubmittedUrl).Equals(Utilities.EncodeUrlComponent(l_sExpectedUrl)))
					{
						// Error messages for the URL and method checks report the request-lines
						// start and the response-lines start as "Lines".
						throw new LocalizedError("The submitted url does not match the expected url.\r\nSubmitted " + m_objConnectionModel.GetUrl() + ".\r\nExpected " + l_sValidateUrl + ".\r\nLines: " + l_iReqLineStart + "-" + l_iRespLineStart);
					}

					if (l_oSubmittedParams.GetCount() != l_oExpectedParams.GetCount())
					{
						throw new LocalizedError("The number of submitted parameters does not match the expected parameters.\r\nSubmitted " + m_objConnectionModel.GetUrl() + ".\r\nExpected " + l_sValidateUrl + ".\r\nLines: " + l_iReqLineStart + "-" + l_iRespLineStart);
					}

					TextBuilder l_sbMissingParams = new TextBuilder();
					for (int i = 0; i < l_oExpectedParams.GetCount(); i++)
					{
						if (!l_oSubmittedParams.Contains(l_oExpectedParams.GetElement(i)))
						{
							l_sbMissingParams.uS((l_sbMissingParams.B() > 0 ? "&" : "") + l_oExpectedParams.GetElement(i));
						}
					}

					if (l_sbMissingParams.B() > 0)
					{
						throw new LocalizedError("The submitted parameters do not match the expected parameters.\r\nMissing parameters include " + l_sbMissingParams.ToString() + ".\r\nLines: " + l_iReqLineStart + "-" + l_iRespLineStart);
					}
				}

				// The method check runs only when ValidateHTTPMethod was given, comparing it with
				// p_sMethodType through StringSlicer.t.
				if (!Utilities.IsNullOrEmpty(l_sValidateMethod) && !StringSlicer.t(l_sValidateMethod, p_sMethodType))
				{
					throw new LocalizedError("The submitted method does not match the expected method. Submitted " + p_sMethodType + ". Expected " + l_sValidateMethod + ".\r\nLines: " + l_iReqLineStart + "-" + l_iRespLineStart);
				}

				// Compare the request headers.
				if (l_iReqHeaderStart > -1 || l_iReqHeaderEnd > -1)
				{
					if (l_iReqHeaderEnd <= l_iReqHeaderStart - 1 || l_iReqHeaderStart - 1 <= -1 || l_iReqHeaderEnd > l_arrLines.Length)
					{
						throw new LocalizedError("There is a problem with the test. Please make sure the RequestHeaders are set properly.");
					}

					TypedHashtable<string, string> l_oSubmittedHeaders = new TypedHashtable<string, string>();
					IObjectHolder l_oHeaderKeys = m_objConnectionModel.GetHeaders().GetKeys();
					while (l_oHeaderKeys.IsDirty())
					{
						string l_sKey = (string)l_oHeaderKeys.GetObject();
						l_oSubmittedHeaders.SetItem(l_sKey, (string)m_objConnectionModel.GetHeaders().GetValue(l_sKey));
					}

					for (int i = l_iReqHeaderStart - 1; i < l_iReqHeaderEnd; i++)
					{
						string l_sLine = l_arrLines[i];
						// Lines without a colon pass only when they contain "HTTP", which lets a
						// request line sit inside the header range.
						if (l_sLine.IndexOf(':') < 0)
						{
							if (!l_sLine.Contains("HTTP"))
							{
								throw new LocalizedError("The request header (" + l_sLine + ") is not valid.");
							}
						}
						else
						{
							string l_sName = StringSlicer.g(l_sLine, 0, l_sLine.IndexOf(":"));
							string l_sValue = StringSlicer.c(l_sLine, l_sLine.IndexOf(":") + 1).Trim();
							// Only headers present on both sides are compared, by exact name and
							// exact value; headers in the file that the request did not send are
							// ignored.
							if (l_oSubmittedHeaders.ContainsKey(l_sName) && !l_oSubmittedHeaders.GetItem(l_sName).Equals(l_sValue))
							{
								throw new LocalizedError("The request header (" + l_sName + ") value does not match: \r\nExpected: " + l_sValue + "\r\nActual: " + l_oSubmittedHeaders.GetItem(l_sName));
							}
						}
					}
				}

				// Collect the expected request body.
				if (l_iReqLineStart > -1 || l_iReqLineEnd > -1)
				{
					l_bHasRequestLines = true;
					if (l_iReqLineEnd <= l_iReqLineStart - 1 || l_iReqLineStart - 1 <= -1 || l_iReqLineEnd > l_arrLines.Length)
					{
						throw new LocalizedError("There is a problem with the test. Please make sure the RequestLines are set properly.");
					}

					for (int i = l_iReqLineStart - 1; i < l_iReqLineEnd; i++)
					{
						l_sbRequestLines.uS(l_arrLines[i]);
						// Text files get CRLF back after each collected line, because splitting
						// removed the separators; byte-data files are joined without separators.
						if (!m_objConnectionModel.IsTestFileByteData())
						{
							l_sbRequestLines.uS("\r\n");
						}
					}
				}

				if (!Utilities.IsNullOrEmpty(l_sStatusCode))
				{
					// An unparseable status code becomes 200. It is passed to OnAuthChallenge as
					// HTTP 1.1, so listeners, auth counting and the stored status behave as they
					// would for a live response.
					m_iHTTPResponseCode = Utilities.ParseIntOrDefault(l_sStatusCode, 200);
					OnAuthChallenge("1.1", m_iHTTPResponseCode, "");
				}

				// Replay the response headers.
				if (l_iRespHeaderStart > -1 || l_iRespHeaderEnd > -1)
				{
					if (l_iRespHeaderEnd <= l_iRespHeaderStart - 1 || l_iRespHeaderStart - 1 <= -1 || l_iRespHeaderEnd > l_arrLines.Length)
					{
						throw new LocalizedError("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
					}

					for (int i = l_iRespHeaderStart - 1; i < l_iRespHeaderEnd; i++)
					{
						string l_sLine = l_arrLines[i];
						try
						{
							// Header lines must contain ": ". A Set-Cookie value is also split at
							// its first "=" into cookie name and value. Any exception on a line,
							// including one caused by a missing ": ", is reported as the
							// ResponseHeaders error.
							string l_sName = StringSlicer.g(l_sLine, 0, l_sLine.IndexOf(": "));
							string l_sValue = StringSlicer.c(l_sLine, l_sLine.IndexOf(": ") + 2);
							if (Utilities.EqualsIgnoreCase(l_sName, "Set-Cookie"))
							{
								int l_iEquals = l_sValue.IndexOf("=");
								string l_sCookieName = StringSlicer.g(l_sValue, 0, l_iEquals);
								SetCookie(l_sCookieName, StringSlicer.c(l_sValue, l_iEquals + 1), null, null, null, false);
							}
							m_cIxport.w(l_sName.ToLower(), l_sValue);
						}
						catch (Exception)
						{
							throw new LocalizedError("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
						}
					}
				}

				if (!Utilities.IsNullOrEmpty(l_sStatusCode))
				{
					// The response start handling runs only after the headers are replayed, and
					// only when a StatusCode option was given.
					HandleStartTransfer(1);
				}

				// Collect the response body.
				if (l_iRespLineStart > -1 || l_iRespLineEnd > -1)
				{
					if (l_iRespLineEnd <= l_iRespLineStart - 1 || l_iRespLineStart - 1 <= -1 || l_iRespLineEnd > l_arrLines.Length)
					{
						throw new LocalizedError("There is a problem with the test. Please make sure the ResponseLines are set properly.");
					}

					for (int i = l_iRespLineStart - 1; i < l_iRespLineEnd; i++)
					{
						l_sbResponseLines.uS(l_arrLines[i]);
						if (!m_objConnectionModel.IsTestFileByteData())
						{
							l_sbResponseLines.uS("\r\n");
						}
					}
				}

				string l_sExpectedRequest = l_sbRequestLines.ToString();
				if (l_bHasRequestLines)
				{
					// If request lines are expected but no body was submitted, validation fails
					// immediately.
					if (Utilities.IsNullOrEmpty(m_postFileData) && m_postData == null)
					{
						throw new LocalizedError("Component failed to submit postdata when postdata was expected.");
					}

					// Raw bytes are only used as the submitted text when no file-data string was
					// set or it is empty, as SetPostDataUrl leaves it after reading a file.
					if (Utilities.IsNullOrEmpty(m_postFileData) && m_postData != null)
					{
						m_postFileData = Utilities.ToUtf8StringOrNull(m_postData);
					}

					// URL mode encodes both trimmed texts and then continues as a text comparison.
					if (l_sValidateRequest.ToLower().Equals("url"))
					{
						l_sExpectedRequest = Utilities.EncodeUrlComponent(l_sExpectedRequest.Trim());
						m_postFileData = Utilities.EncodeUrlComponent(m_postFileData.Trim());
						l_sValidateRequest = "text";
					}

					if (l_sValidateRequest.ToLower().Equals("xml"))
					{
						// Both bodies are parsed with ResolveXPathOnSet=false and positioned at
						// "/[1]" before the recursive comparison; any error message gets the line
						// ranges appended here.
						ConnectionBridge l_oSubmittedXml = new ConnectionBridge();
						ConnectionBridge l_oExpectedXml = new ConnectionBridge();
						l_oSubmittedXml.ResolveName("ResolveXPathOnSet=false");
						l_oExpectedXml.ResolveName("ResolveXPathOnSet=false");
						l_oSubmittedXml.ApplyText(m_postFileData);
						l_oExpectedXml.ApplyText(l_sExpectedRequest);
						l_oSubmittedXml.SetText("/[1]");
						l_oExpectedXml.SetText("/[1]");
						try
						{
							Validate(l_oSubmittedXml, l_oExpectedXml, l_bCaseSensitive, l_bIgnoreOrder);
						}
						catch (DetailedException l_oEx)
						{
							throw new DetailedException("", l_oEx.GetMessage() + " Lines: " + l_iReqLineStart + "-" + l_iRespLineStart + ".");
						}
					}
					else if (l_sValidateRequest.ToLower().Equals("json"))
					{
						JsonNode2 l_oSubmittedJson = new JsonNode2();
						JsonNode2 l_oExpectedJson = new JsonNode2();
						l_oSubmittedJson.v(m_postFileData);
						l_oExpectedJson.v(l_sExpectedRequest);
						l_oSubmittedJson.s("/");
						l_oExpectedJson.s("/");
						try
						{
							Validate(l_oSubmittedJson, l_oExpectedJson, l_bCaseSensitive, l_bIgnoreOrder);
						}
						catch (DetailedException l_oEx)
						{
							throw new DetailedException("", l_oEx.GetMessage() + " Lines: " + l_iReqLineStart + "-" + l_iRespLineStart + ".");
						}
					}
					else if (l_sValidateRequest.ToLower().Equals("ndjson"))
					{
						// NDJSON bodies are split on "\n" and must have the same number of lines.
						// Each pair is then compared as its own JSON document, and errors report
						// the zero-based index of the pair.
						string[] l_arrSubmittedLines = Utilities.SplitStringOptions(m_postFileData, true, "\n");
						string[] l_arrExpectedLines = Utilities.SplitStringOptions(l_sExpectedRequest, true, "\n");
						if (l_arrSubmittedLines.Length != l_arrExpectedLines.Length)
						{
							throw new LocalizedError("Unable to validate NDJSON request.  The number of submitted lines does not match the number of lines in the file.");
						}

						for (int i = 0; i < l_arrSubmittedLines.Length; i++)
						{
							JsonNode2 l_oSubmittedJson = new JsonNode2();
							JsonNode2 l_oExpectedJson = new JsonNode2();
							l_oSubmittedJson.v(l_arrSubmittedLines[i]);
							l_oExpectedJson.v(l_arrExpectedLines[i]);
							l_oSubmittedJson.s("/");
							l_oExpectedJson.s("/");
							try
							{
								Validate(l_oSubmittedJson, l_oExpectedJson, l_bCaseSensitive, l_bIgnoreOrder);
							}
							catch (DetailedException l_oEx)
							{
								throw new DetailedException("", l_oEx.GetMessage() + " Lines: " + l_iReqLineStart + "-" + l_iRespLineStart + "; Index: " + i + ".");
							}
						}
					}
					else if (l_sValidateRequest.ToLower().Equals("text"))
					{
						string l_sSubmittedText = null;
						// With EncodeRequest, the submitted bytes, or the trimmed text when no
						// bytes exist, are base64-encoded so they can match a base64 body in the
						// file. Otherwise the bytes are decoded with m_sEncoding, with the trimmed
						// text as the fallback.
						if (l_bEncodeRequest)
						{
							if (m_postData != null)
							{
								l_sSubmittedText = Utilities.EncodeBase64Bytes(m_postData);
							}
							else
							{
								l_sSubmittedText = Utilities.EncodeBase64Text(m_postFileData.Trim());
							}
						}
						else
						{
							l_sSubmittedText = Utilities.GetEncodedString(m_postData, m_sEncoding);
							if (Utilities.IsNullOrEmpty(l_sSubmittedText))
							{
								l_sSubmittedText = m_postFileData.Trim();
							}
						}

						string l_sExpectedText = l_sExpectedRequest;
						// Only text test files trim the expected body; byte-data files compare it
						// exactly.
						if (!m_objConnectionModel.IsTestFileByteData())
						{
							l_sExpectedText = l_sExpectedText.Trim();
						}

						// && binds tighter than ||, so this means an exact match when
						// case-sensitive, or a case-insensitive match otherwise.
						bool l_bMatches = l_bCaseSensitive && l_sExpectedText.Equals(l_sSubmittedText) || !l_bCaseSensitive && Utilities.EqualsIgnoreCase(l_sExpectedText, l_sSubmittedText);
						if (!l_bMatches)
						{
							throw new LocalizedError("The submitted request text does not match the expected request text.\r\nSubmitted: " + l_sSubmittedText + ".\r\nExpected: " + l_sExpectedRequest.Trim());
						}
					}
					else
					{
						throw new LocalizedError("Unable to validate a request of type " + l_sValidateRequest + ". Only XML, JSON, NDJSON, URL and TEXT are currently supported.");
					}
				}

				// Replay the response body in chunks.
				string l_sResponse = l_sbResponseLines.ToString();
				byte[] l_arrResponse;
				// With EncodeResponse, the response lines hold base64, which is decoded into the
				// bytes to replay; otherwise the text is replayed as UTF-8.
				if (l_bEncodeResponse)
				{
					l_arrResponse = Utilities.DecodeBase64ToBytes(l_sResponse);
				}
				else
				{
					l_arrResponse = Utilities.GetUtf8Bytes(l_sResponse);
				}

				// The response is cut into 1024-byte chunks, each passed to OnWrite as direction 1
				// with its own length. Example: 2500 bytes gives 1024, 1024 and 452; exactly 1024
				// bytes gives a single chunk. An empty body produces no OnWrite call, but
				// OnComplete still runs.
				int l_iOffset = 0;
				while (l_iOffset < l_arrResponse.Length)
				{
					int l_iChunkStart = l_iOffset;
					l_iOffset += (l_iOffset + 1024 < l_arrResponse.Length) ? 1024 : l_arrResponse.Length - l_iOffset;
					byte[] l_arrChunk = new byte[l_iOffset - l_iChunkStart];
					for (int i = 0; i < l_arrChunk.Length; i++)
					{
						l_arrChunk[i] = l_arrResponse[l_iChunkStart + i];
					}
					OnWrite(1, l_arrChunk.Length, 10, l_arrChunk);
				}

				OnComplete(1);
			}
			catch (FilterRule)
			{
				// FilterRule passes through unchanged, so the caller's retry handling still
				// recognizes it and the NextData counter is kept.
				throw;
			}
			catch (Exception l_oEx)
			{
				ResetNextDataIndex();
				throw new DetailedException("Validate HTTP Request", l_oEx.Message);
			}
		}

		/// <summary>
		/// Builds the multipart parts that follow the opening boundary. Each field becomes CRLF,
		/// its Content-Disposition line, a base64 transfer-encoding line for byte[] values, a blank
		/// line, the value, CRLF, and then the boundary again. Example: field a with value 1 gives
		/// "\r\nContent-Disposition: form-data; name=\"a\"\r\n\r\n1\r\n" followed by the boundary.
		/// </summary>
		private string GetWorkingHTTPMessage(PropertyMap p_oFormFields)
		{
			TextBuilder l_sbUploadData = new TextBuilder();
			IObjectHolder l_sFields = p_oFormFields.GetKeys();

			while (l_sFields.IsDirty())
			{
				string l_sName = (string)l_sFields.GetObject();
				object l_oValue = p_oFormFields.GetValue(l_sName);
				string l_sContentTransferEncoding = ((l_oValue is byte[])) ? "Content-Transfer-Encoding: base64\r\n" : "";

				string l_sFieldPart = string.Concat("Content-Disposition: form-data; name=\"", l_sName, "\"\r\n", l_sContentTransferEncoding, "\r\n");

				l_sbUploadData.uS("\r\n");
				l_sbUploadData.uS(l_sFieldPart);
				l_sbUploadData.uS((l_oValue is byte[]) ? Utilities.EncodeBase64Bytes((byte[])l_oValue) : (string)l_oValue);
				l_sbUploadData.uS("\r\n");
				l_sbUploadData.uS(Utilities.GetEncodedString(s_arrStartBoundary, m_sEncoding));
			}

			return l_sbUploadData.ToString();
		}

		/// <summary>
		/// The argument is a body format, not a verb. For "multipartformdata", the method builds
		/// the opening boundary, the field parts and the closing "--", and also sets the multipart
		/// Content-Type; with no fields, the body is just the boundary and "--". Any other format
		/// returns the URL-encoded form string from GetFormData and leaves the content type alone.
		/// </summary>
		private byte[] InitWorkingRequestMessage(string p_sMethodType)
		{
			byte[] l_arrWorkingRequestMessage = null;

			if (Utilities.EqualsIgnoreCase(p_sMethodType, "multipartformdata"))
			{
				l_arrWorkingRequestMessage = new byte[0];

				// Append the boundary
				int l_iLength = s_arrStartBoundary.Length;
				l_arrWorkingRequestMessage = ResizeArray(l_arrWorkingRequestMessage, l_iLength);
				CopyBytes(s_arrStartBoundary, l_arrWorkingRequestMessage, 0);

				// Add the form fields into the body.
				if (m_postFormFields != null && (m_postFormFields.GetCount() > 0))
				{
					byte[] l_arrFormData = Utilities.GetBytesWithEncoding(GetWorkingHTTPMessage(m_postFormFields), m_sEncoding);
					l_iLength = l_arrWorkingRequestMessage.Length;
					l_arrWorkingRequestMessage = ResizeArray(l_arrWorkingRequestMessage, l_arrWorkingRequestMessage.Length + l_arrFormData.Length);
					CopyBytes(l_arrFormData, l_arrWorkingRequestMessage, l_iLength);
				}

				// Add the closing hypens after the last boundary.
				l_iLength = l_arrWorkingRequestMessage.Length;
				l_arrWorkingRequestMessage = ResizeArray(l_arrWorkingRequestMessage, l_iLength + 2);
				byte[] l_arrHyphens = { 45, 45 };
				CopyBytes(l_arrHyphens, l_arrWorkingRequestMessage, l_iLength);

				m_cIxport.J("multipart/form-data; boundary=\"####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####\"");
			}
			else
			{
				l_arrWorkingRequestMessage = Utilities.GetBytesWithEncoding(GetFormData(m_postFormFields), m_sEncoding);
			}

			return l_arrWorkingRequestMessage;
		}

		private byte[] InitWorkingUploadMessage()
		{
			// The Content-Type is set before the body is built. The file bytes follow the field
			// parts as they are, without part headers of their own.
			m_cIxport.J("multipart/form-data; boundary=\"####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####\"");

			byte[] l_sbUploadData = new byte[0];

			int l_iLength = s_arrStartBoundary.Length;
			l_sbUploadData = ResizeArray(l_sbUploadData, l_iLength);
			CopyBytes(s_arrStartBoundary, l_sbUploadData, 0);

			// Add the text fields and values
			if (m_postFormFields != null && m_postFormFields.GetCount() > 0)
			{
				byte[] l_arrFormData = Utilities.GetBytesWithEncoding(GetWorkingHTTPMessage(m_postFormFields), m_sEncoding);
				l_iLength = l_sbUploadData.Length;
				l_sbUploadData = ResizeArray(l_sbUploadData, l_sbUploadData.Length + l_arrFormData.Length);
				CopyBytes(l_arrFormData, l_sbUploadData, l_iLength);
			}

			// Add the file into the body.
			if (m_arrUploadFileData != null && m_arrUploadFileData.Length > 0)
			{
				l_iLength = l_sbUploadData.Length;
				l_sbUploadData = ResizeArray(l_sbUploadData, l_sbUploadData.Length + m_arrUploadFileData.Length);
				CopyBytes(m_arrUploadFileData, l_sbUploadData, l_iLength);
			}

			// Add the closing hypens after the last boundary.
			l_iLength = l_sbUploadData.Length;
			l_sbUploadData = ResizeArray(l_sbUploadData, l_iLength + 2);

			byte[] l_arrHyphens = { 45, 45 };
			CopyBytes(l_arrHyphens, l_sbUploadData, l_iLength);

			return l_sbUploadData;
		}

		/// <summary>
		/// Writes "name: value" plus CRLF for each header, in iteration order; an empty value is
		/// written as two double quotes. Example: an empty Accept and X-A set to 1 give "Accept:
		/// \"\"\r\nX-A: 1\r\n".
		/// </summary>
		private string GetHttpHeaders()
		{
			TextBuilder l_sbHeaders = new TextBuilder();

			IObjectHolder l_iterator = m_objConnectionModel.GetHeaders().GetKeys();
			while (l_iterator.IsDirty())
			{
				string l_sHeader = (string)l_iterator.GetObject();
				string l_sValue = (string)m_objConnectionModel.GetHeaders().GetValue(l_sHeader);

				l_sbHeaders.uS(l_sHeader);
				l_sbHeaders.uS(": ");
				if (Utilities.IsNullOrEmpty(l_sValue))
				{
					l_sbHeaders.uS("\"\"");
				}
				else
				{
					l_sbHeaders.uS(l_sValue);
				}
				l_sbHeaders.uS("\r\n");
			}

			return l_sbHeaders.ToString();
		}

		private void PrepResponseData(ResponseBuffer p_oLogLine, byte[] p_bBytes)
		{
			// Convenience overload that logs the whole array.
			PrepResponseData(p_oLogLine, p_bBytes, 0, p_bBytes.Length);
		}

		/// <summary>
		/// Adds bytes to the fixed-size log buffer, flushing first when they would not fit. Example
		/// with the 8192-byte buffer: holding 8000 bytes, a 300-byte chunk flushes the 8000 as one
		/// log entry and starts a new buffer holding the 300. A chunk of 8192 bytes or more is
		/// written as its own entry, and the buffer stays empty.
		/// </summary>
		private void PrepResponseData(ResponseBuffer p_oLogLine, byte[] p_bBytes, int p_iIndex, int p_iLength)
		{
			int iAvailable = p_oLogLine.bufferData.Length - p_oLogLine.bufferPosition;
			if (iAvailable < p_iLength)
			{
				if (p_oLogLine.bufferPosition > 0)
				{
					p_oLogLine.WriteLog(m_objConnectionModel.GetRetryLimit(), m_objConnectionModel.GetLogFile());
				}

				p_oLogLine.bufferPosition = 0;
				p_oLogLine.bufferData = new byte[p_oLogLine.bufferData.Length];

				if (p_iLength < p_oLogLine.bufferData.Length)
				{
					SystemUtil.CopyArray(p_bBytes, p_iIndex, p_oLogLine.bufferData, 0, p_iLength);
					p_oLogLine.bufferPosition += p_iLength;
				}
				else
				{
					// Log packets that are too big to hold in the preallocated buffer in their own
					// log message.
					p_oLogLine.WriteLogRange(m_objConnectionModel.GetRetryLimit(), m_objConnectionModel.GetLogFile(), p_bBytes, p_iIndex, p_iLength);
				}
			}
			else
			{
				SystemUtil.CopyArray(p_bBytes, p_iIndex, p_oLogLine.bufferData, p_oLogLine.bufferPosition, p_iLength);
				p_oLogLine.bufferPosition += p_iLength;
			}
		}

		/// <summary>
		/// Direction 0 is the request side and 1 is the response side. With a log file set, the
		/// request side logs its verb and redacted URL at level 2, and at verbosity 3 or more
		/// either side also logs its headers.
		/// </summary>
		private void HandleStartTransfer(int p_iDirection)
		{
			if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetLogFile()))
			{
				if (p_iDirection == 0)
				{
					string l_sUrl = RedactUrl(m_cIxport.T());
					if (!Utilities.IsNullOrEmpty(m_sEncodedConnectionID))
					{
						Logger.Find(m_objConnectionModel.GetLogFile()).LogFormat(2, "[Connection: {0}]\t[Request: {1}] {2} {3}", new string[] { m_sEncodedConnectionID, m_sRequestID, m_cIxport.e().ToUpper(), l_sUrl });
					}
					else
					{
						Logger.Find(m_objConnectionModel.GetLogFile()).LogFormat(2, "[Request: {0}] {1} {2}", new string[] { m_sRequestID, m_cIxport.e().ToUpper(), l_sUrl });
					}
				}

				if (m_objConnectionModel.GetRetryLimit() >= 3)
				{
					TextBuilder l_sbLog = new TextBuilder();
					if (p_iDirection == 0)
					{
						if (!Utilities.IsNullOrEmpty(m_sEncodedConnectionID))
						{
							l_sbLog.uS("[Connection: ").uS(m_sEncodedConnectionID).uS("]\t");
						}
						l_sbLog.uS("[Request: ").uS(m_sRequestID).uS("]\r\n[HTTP Headers]\r\n");
						l_sbLog.uS("HTTP Auth Scheme: ").uS((object)m_cIxport.b());
						l_sbLog.uS("\r\nUser: ").uS(m_cIxport.j());
						// The password is masked with one asterisk per character, so "abc" is
						// logged as "***"; its length still shows.
						l_sbLog.uS("\r\nPassword: ").uS(Utilities.RegexReplace(m_cIxport.u(), ".", "*")).uS("\r\n");

						// When b() is 4 and both user and password are empty, notes about the
						// credential cache are added, plus one more if the last status was 401.
						if (m_cIxport.b() == 4 && Utilities.IsNullOrEmpty(m_cIxport.j()) && Utilities.IsNullOrEmpty(m_cIxport.u()))
						{
							l_sbLog.uS("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
							if (m_iHTTPResponseCode == 401)
							{
								l_sbLog.uS("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
							}
						}

						if (m_cIxport.b() == 5)
						{
							l_sbLog.uS("\r\nKerberos: ").uS(m_cIxport.LN("KerberosLog")).uS("\r\n");
						}

						l_sbLog.uS(RedactUrl(Utilities.TrimEndWhitespace(m_cIxport.LN("SentHeaders"))));
						l_sbLog.uS("\r\n");
						Logger.Find(m_objConnectionModel.GetLogFile()).Log(m_objConnectionModel.GetRetryLimit(), l_sbLog.ToString());
					}
					else
					{
						if (!Utilities.IsNullOrEmpty(m_sEncodedConnectionID))
						{
							l_sbLog.uS("[Connection: ").uS(m_sEncodedConnectionID).uS("]\t");
						}
						l_sbLog.uS("[Response: ").uS(m_sRequestID).uS("]\r\n[HTTP Headers]\r\n");
						l_sbLog.uS(m_cIxport.S()).uS("\r\n").uS(m_cIxport.tx());
						Logger.Find(m_objConnectionModel.GetLogFile()).Log(m_objConnectionModel.GetRetryLimit(), l_sbLog.ToString());
					}
				}
			}

			if (p_iDirection == 1)
			{
				// A status found among the retry codes becomes a FilterRule carrying that status
				// and its description.
				if (m_objConnectionModel.GetRetryStatusCodes() != null && m_objConnectionModel.GetRetryStatusCodes().Length > 0)
				{
					for (int i = 0; i < m_objConnectionModel.GetRetryStatusCodes().Length; i++)
					{
						if (m_iHTTPResponseCode == m_objConnectionModel.GetRetryStatusCodes()[i])
						{
							m_oRetryException = new FilterRule(m_iHTTPResponseCode.ToString(), m_sStatusDescription);
						}
					}
				}

				// A status of 400 or more builds the error response handler, using the model's
				// error encoding or, failing that, the response content type. Its status-based
				// error is used only when no retry FilterRule was set. A DetailedException here is
				// written to the response log buffer when a log file is set, rather than failing
				// the request.
				if (m_iHTTPResponseCode >= 400)
				{
					try
					{
						string l_sErrorEncoding = null;
						if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetErrorMessageEncoding()))
						{
							l_sErrorEncoding = m_objConnectionModel.GetErrorMessageEncoding();
						}
						else
						{
							l_sErrorEncoding = ContentType();
						}

						m_oResponseHandler = new ResponseHandler(l_sErrorEncoding, m_objConnectionModel);
						m_bHasErrorResponse = true;
						if (m_oRetryException == null)
						{
							m_oRetryException = m_oResponseHandler.StatusToError(m_iHTTPResponseCode);
						}
					}
					catch (DetailedException l_oEx)
					{
						if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetLogFile()))
						{
							PrepResponseData(m_cRespStreamLogLine, GetExceptionLogBytes(l_oEx));
						}
					}
				}
			}
			else if (p_iDirection == 0)
			{
				// Marks the request as logged, so the send-failure path does not log it again.
				m_bRequestSentByHTTP = true;
			}
		}

		private void HandleEndTransfer(int p_iDirection)
		{
			// A validation record is written only at the end of the response side, using the sent
			// and received headers and the sent body taken from the handle.
			if (m_objConnectionModel.GetValidationOptions() != null && p_iDirection == 1)
			{
				var l_oOptions = m_objConnectionModel.GetValidationOptions();
				string l_sSentHeaders = m_cIxport.LN("SentHeaders");
				string l_sReceivedHeaders = m_cIxport.tx();

				// When w is not CRLF, the CRLF line breaks in both header blocks are replaced with
				// w before being stored.
				if (!l_oOptions.w.Equals("\r\n"))
				{
					l_sSentHeaders = Utilities.ReplaceIfNotEmpty(l_sSentHeaders, "\r\n", l_oOptions.w);
					l_sReceivedHeaders = Utilities.ReplaceIfNotEmpty(l_sReceivedHeaders, "\r\n", l_oOptions.w);
				}

				l_oOptions.j = l_sSentHeaders.Trim();
				l_oOptions.s = l_sReceivedHeaders.Trim();

				try
				{
					// With h set, the body is stored as base64; otherwise it is decoded with
					// m_sEncoding. A DetailedException leaves M unchanged.
					if (l_oOptions.h)
					{
						l_oOptions.M = Utilities.EncodeBase64Bytes(m_cIxport.p());
					}
					else
					{
						l_oOptions.M = Utilities.GetEncodedString(m_cIxport.p(), m_sEncoding);
					}
				}
				catch (DetailedException)
				{
				}

				WriteValidationRecord();
			}

			// At verbosity 3 or more, anything still buffered is flushed at the end of each side.
			// When the response buffer is empty, the status line and headers are logged instead.
			// Each response then gets a level 2 summary with its byte count.
			if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetLogFile()))
			{
				if (p_iDirection == 0)
				{
					if (m_objConnectionModel.GetRetryLimit() >= 3 && m_cReqStreamLogLine.bufferPosition > 0)
					{
						m_cReqStreamLogLine.WriteLog(m_objConnectionModel.GetRetryLimit(), m_objConnectionModel.GetLogFile());
					}
				}
				else if (p_iDirection == 1)
				{
					if (m_objConnectionModel.GetRetryLimit() >= 3)
					{
						if (m_cRespStreamLogLine.bufferPosition == 0)
						{
							TextBuilder l_sbLog = new TextBuilder();
							l_sbLog.uS("[Response: ").uS(m_sRequestID).uS("]\r\n[HTTP Headers]\r\n");
							l_sbLog.uS(m_cIxport.S()).uS("\r\n").uS(m_cIxport.tx());
							Logger.Find(m_objConnectionModel.GetLogFile()).Log(m_objConnectionModel.GetRetryLimit(), l_sbLog.ToString());
						}

						if (m_cRespStreamLogLine.bufferPosition > 0)
						{
							m_cRespStreamLogLine.WriteLog(m_objConnectionModel.GetRetryLimit(), m_objConnectionModel.GetLogFile());
						}
					}

					if (!Utilities.IsNullOrEmpty(m_sEncodedConnectionID))
					{
						Logger.Find(m_objConnectionModel.GetLogFile()).LogFormat(2, "[Connection: {0}]\t[Response: {1}] {2}, {3} Bytes Transferred", new string[] { m_sEncodedConnectionID, m_sRequestID, m_cIxport.S(), m_cIxport.LN("BytesTransferred") });
					}
					else
					{
						Logger.Find(m_objConnectionModel.GetLogFile()).LogFormat(2, "[Response: {0}] {1}, {2} Bytes Transferred", new string[] { m_sRequestID, m_cIxport.S(), m_cIxport.LN("BytesTransferred") });
					}
				}
			}

			// The error response message becomes the error string only after the transfer ends,
			// once the whole error body has been parsed.
			if (m_bHasErrorResponse)
			{
				m_sEventSinkErrorString = m_oResponseHandler.GetMessage();
			}
		}

		private void HandleTransferData(int p_iDirection, byte[] p_arrData, int p_iOffset, int p_iLength)
		{
			// Zero-length chunks are ignored entirely, including by validation capture and error
			// parsing.
			if (p_iLength == 0)
			{
				return;
			}

			// Response bytes are also passed to the validation options so WriteValidationRecord
			// can write them later; a DetailedException there is ignored.
			if (m_objConnectionModel.GetValidationOptions() != null && p_iDirection == 1)
			{
				try
				{
					m_objConnectionModel.GetValidationOptions().F.J(p_arrData, p_iOffset, p_iLength);
				}
				catch (DetailedException)
				{
				}
			}

			if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetLogFile()) && m_objConnectionModel.GetRetryLimit() >= 3)
			{
				// Logging needs verbosity 3 or more and is skipped when the hide flag for that
				// side is true. Request bytes are redacted as body text when sensitive-data
				// encoding is on, and a DetailedException during redaction is logged in place of
				// the data.
				if (p_iDirection == 0 && !(m_bHideRequestData.HasValue && m_bHideRequestData.Value))
				{
					if (m_bEncodeSensitivePostData)
					{
						string l_sRequestData = RedactSensitiveValues(Utilities.ToUtf8StringSafe(p_arrData, p_iOffset, p_iLength), true);
						try
						{
							PrepResponseData(m_cReqStreamLogLine, Utilities.GetUtf8Bytes(l_sRequestData));
						}
						catch (DetailedException l_oEx)
						{
							PrepResponseData(m_cReqStreamLogLine, GetExceptionLogBytes(l_oEx));
						}
					}
					else
					{
						PrepResponseData(m_cReqStreamLogLine, p_arrData, p_iOffset, p_iLength);
					}
				}
				else if (p_iDirection == 1 && !(m_bHideResponseData.HasValue && m_bHideResponseData.Value))
				{
					PrepResponseData(m_cRespStreamLogLine, p_arrData, p_iOffset, p_iLength);
				}
			}

			// The error body is parsed chunk by chunk until Parse returns an exception; later
			// chunks are not parsed.
			if (p_iDirection == 1 && m_bHasErrorResponse && m_oRetryException == null)
			{
				m_oRetryException = m_oResponseHandler.Parse(p_arrData, p_iOffset, p_iLength);
			}
		}

		private void LogRedirect(string p_sLocation, bool[] p_arrAccept)
		{
			// Redirects are logged at level 2 when verbosity is 2 or more.
			if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetLogFile()) && m_objConnectionModel.GetRetryLimit() >= 2)
			{
				Logger.Find(m_objConnectionModel.GetLogFile()).LogFormat(2, "[Connection: {0}]\t[Request: {1}] Redirecting to {2}", new string[] { m_sEncodedConnectionID, m_sRequestID, p_sLocation });
			}
		}

		/// <summary>
		/// Appends an option line and its content block to the file R, in the format
		/// ValidateTestRequest reads. Each section's start is placed two lines past the previous
		/// end and spans its line count. Example: y at 1, three header lines and a two-line body
		/// give RequestHeaders=3,5 and RequestLines=7,8. With no response sections, NextData=11 is
		/// written and y becomes 11.
		/// </summary>
		private void WriteValidationRecord()
		{
			var l_oOptions = m_objConnectionModel.GetValidationOptions();
			TextBuilder l_sbOptions = new TextBuilder();
			int l_iStart = l_oOptions.y;
			int l_iEnd = l_iStart;
			TextBuilder l_sbContent = new TextBuilder();
			int l_iLineCount = 0;

			if (l_oOptions.b)
			{
				l_sbOptions.uS("ValidateHTTPMethod=").uS(m_cIxport.e().ToUpper());
			}

			// Request headers are written only when g is set and request data is not hidden; their
			// line count comes from splitting on w.
			if (l_oOptions.g && !(m_bHideRequestData.HasValue && m_bHideRequestData.Value))
			{
				l_iStart += 2;
				l_iLineCount = Utilities.SplitString(l_oOptions.j, l_oOptions.w).Length;
				if (l_sbOptions.B() > 0)
				{
					l_sbOptions.uS(" | ");
				}
				l_iEnd = l_iStart + l_iLineCount - 1;
				l_sbOptions.uS("RequestHeaders=").uS((object)l_iStart).uS(",").uS((object)l_iEnd);
				l_iStart = l_iEnd;
				l_sbContent.uS(l_oOptions.j).uS(l_oOptions.w);
				AppendLineSeparator(l_sbContent);
			}

			if (l_oOptions.t && !Utilities.IsNullOrEmpty(l_oOptions.M) && !(m_bHideRequestData.HasValue && m_bHideRequestData.Value))
			{
				l_iStart += 2;
				l_iLineCount = Utilities.SplitString(l_oOptions.M, l_oOptions.w).Length;
				if (l_sbOptions.B() > 0)
				{
					l_sbOptions.uS(" | ");
				}
				l_iEnd = l_iStart + l_iLineCount - 1;
				l_sbOptions.uS("RequestLines=").uS((object)l_iStart).uS(",").uS((object)l_iEnd);
				l_iStart = l_iEnd;

				// The validation type is guessed from the first character of the trimmed body: "<"
				// gives XML, "{" or "[" gives JSON, and anything else gives TEXT.
				string l_sFormat = "TEXT";
				string l_sRequestBody = l_oOptions.M.Trim();
				if (l_sRequestBody.StartsWith("<"))
				{
					l_sFormat = "XML";
				}
				else if (l_sRequestBody.StartsWith("{") || l_sRequestBody.StartsWith("["))
				{
					l_sFormat = "JSON";
				}
				l_sbOptions.uS(" | ").uS("ValidateRequest=").uS(l_sFormat);

				if (l_oOptions.h)
				{
					if (l_sbOptions.B() > 0)
					{
						l_sbOptions.uS(" | ");
					}
					l_sbOptions.uS("EncodeRequest");
				}

				l_sbContent.uS(l_sRequestBody.Trim()).uS(l_oOptions.w);
				AppendLineSeparator(l_sbContent);
			}
			else
			{
				if (l_sbOptions.B() > 1)
				{
					l_sbOptions.uS(" | ");
				}
				// When no body is recorded, the section is written as -1,-1, which
				// ValidateTestRequest skips when it parses the range.
				l_sbOptions.uS("RequestLines=-1,-1");
			}

			if (l_oOptions.W)
			{
				// The status code is the second space-separated word of S(): "HTTP/1.1 404 Not
				// Found" writes StatusCode=404. Fewer than two words writes nothing.
				string[] l_arrStatus = Utilities.SplitStringOptions(m_cIxport.S(), true, " ");
				if (l_arrStatus.Length >= 2)
				{
					if (l_sbOptions.B() > 0)
					{
						l_sbOptions.uS(" | ");
					}
					l_sbOptions.uS("StatusCode=").uS(l_arrStatus[1]);
				}
			}

			if (l_oOptions.c && !(m_bHideResponseData.HasValue && m_bHideResponseData.Value))
			{
				l_iStart += 2;
				l_iLineCount = Utilities.SplitString(l_oOptions.s, l_oOptions.w).Length;
				if (l_sbOptions.B() > 0)
				{
					l_sbOptions.uS(" | ");
				}
				l_iEnd = l_iStart + l_iLineCount - 1;
				l_sbOptions.uS("ResponseHeaders=").uS((object)l_iStart).uS(",").uS((object)l_iEnd);
				l_iStart = l_iEnd;
				l_sbContent.uS(l_oOptions.s).uS(l_oOptions.w);
				AppendLineSeparator(l_sbContent);
			}

			if (l_oOptions.N && !(m_bHideResponseData.HasValue && m_bHideResponseData.Value))
			{
				string l_sResponse = "";
				if (l_oOptions.r)
				{
					try
					{
						l_sResponse = Utilities.EncodeBase64Bytes(l_oOptions.F.K());
					}
					catch (DetailedException)
					{
					}
				}
				else
				{
					l_sResponse = Utilities.ToUtf8StringOrNull(l_oOptions.F.K());
				}

				if (l_oOptions.r)
				{
					if (l_sbOptions.B() > 0)
					{
						l_sbOptions.uS(" | ");
					}
					l_sbOptions.uS("EncodeResponse");
				}

				if (!l_sResponse.Trim().Equals(""))
				{
					l_iStart += 2;
					// Line breaks are first folded to LF and then all turned into CRLF, so
					// existing CRLF pairs are not doubled.
					l_sResponse = Utilities.ReplaceIfNotEmpty(l_sResponse, "\r\n", "\n");
					l_sResponse = Utilities.ReplaceIfNotEmpty(l_sResponse, "\n", "\r\n");
					l_iLineCount = Utilities.SplitString(l_sResponse, l_oOptions.w).Length;
					if (l_sbOptions.B() > 0)
					{
						l_sbOptions.uS(" | ");
					}
					l_iEnd = l_iStart + l_iLineCount - 1;
					l_sbOptions.uS("ResponseLines=").uS((object)l_iStart).uS(",").uS((object)l_iEnd);
					l_sbContent.uS(l_sResponse.Trim()).uS(l_oOptions.w);
					AppendLineSeparator(l_sbContent);
				}
				else
				{
					if (l_sbOptions.B() > 0)
					{
						l_sbOptions.uS(" | ");
					}
					l_sbOptions.uS("ResponseLines=-1,-1");
				}
			}

			if (l_oOptions.i)
			{
				if (l_sbOptions.B() > 0)
				{
					l_sbOptions.uS(" | ");
				}
				l_sbOptions.uS("IgnoreOrder");
			}

			if (l_oOptions.V)
			{
				if (l_sbOptions.B() > 0)
				{
					l_sbOptions.uS(" | ");
				}
				l_sbOptions.uS("CaseInsensitive");
			}

			if (l_oOptions.X)
			{
				if (l_sbOptions.B() > 0)
				{
					l_sbOptions.uS(" | ");
				}
				// A "|" in the URL is written as "%7C" so it cannot split the option line;
				// ValidateTestRequest turns it back.
				l_sbOptions.uS("ValidateURL=").uS(Utilities.ReplaceIfNotEmpty(m_cIxport.T(), "|", "%7C"));
			}

			if (l_sbOptions.B() > 0)
			{
				l_sbOptions.uS(" | ");
			}
			// NextData points three lines past the last section's end. y advances only when both
			// writes succeed; a DetailedException while writing leaves it unchanged.
			l_sbOptions.uS("NextData=").uS((object)(l_iEnd + 3));
			l_sbOptions.uS(l_oOptions.w);

			try
			{
				Utilities.WriteText(l_sbOptions.ToString(), l_oOptions.R, true);
				Utilities.WriteText(l_sbContent.ToString(), l_oOptions.R, true);
				l_oOptions.y = l_iEnd + 3;
			}
			catch (DetailedException)
			{
			}
		}

		private void AppendLineSeparator(TextBuilder p_sbContent)
		{
			p_sbContent.uS(m_objConnectionModel.GetValidationOptions().w);
		}

		/// <summary>
		/// Builds the log text for an exception, tagged with the connection and request IDs. If
		/// UTF-8 conversion throws a DetailedException, the result is an empty array.
		/// </summary>
		private byte[] GetExceptionLogBytes(DetailedException p_oEx)
		{
			string l_sMessage;
			if (!Utilities.IsNullOrEmpty(m_sEncodedConnectionID))
			{
				l_sMessage = Utilities.FormatWithArgs("[Connection: {0}] [Request: {1}] Exception: {2}", new string[] { m_sEncodedConnectionID, m_sRequestID, Utilities.GetExceptionMessage(p_oEx) });
			}
			else
			{
				l_sMessage = Utilities.FormatWithArgs("[Request: {0}] Exception: {1}", new string[] { m_sRequestID, Utilities.GetExceptionMessage(p_oEx) });
			}

			byte[] l_arrMessage = new byte[0];
			try
			{
				l_arrMessage = Utilities.GetUtf8Bytes(l_sMessage);
			}
			catch (DetailedException)
			{
			}
			return l_arrMessage;
		}

		/// <summary>
		/// Always ends in a throw. The message comes from the error response handler when it has
		/// one, otherwise from the exception. With retry on common errors enabled, the listed
		/// connection failures, status 504 and certain ArchiveException codes throw a FilterRule.
		/// Otherwise a 404 throws a DetailedException coded "404", and anything else throws a
		/// LocalizedError.
		/// </summary>
		private void DispatchException(Exception p_oEx)
		{
			string l_sMessage = null;
			if (m_oResponseHandler != null)
			{
				l_sMessage = m_oResponseHandler.GetMessage();
			}

			if (Utilities.IsNullOrEmpty(l_sMessage))
			{
				l_sMessage = Utilities.GetExceptionMessage(p_oEx);
			}

			if (m_objConnectionModel.IsRetryOnCommonError())
			{
				// The retry message falls back to the status description when the error message is
				// empty.
				string l_sRetryMessage = !Utilities.IsNullOrEmpty(l_sMessage) ? l_sMessage : m_sStatusDescription;

				if (l_sMessage.Equals("Action impossible while not connected.")
					|| l_sMessage.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond")
					|| l_sMessage.StartsWith("Connection failed: An existing connection was forcibly closed")
					|| l_sMessage.StartsWith("Connection failed: Connection reset by peer")
					|| l_sMessage.StartsWith("Connection Closed")
					|| l_sMessage.Contains("An established connection was aborted by the software in your host machine")
					|| m_iHTTPResponseCode == 504)
				{
					throw new FilterRule(m_iHTTPResponseCode.ToString(), l_sRetryMessage);
				}

				if (p_oEx is ArchiveException)
				{
					int l_iCode = ((ArchiveException)p_oEx).GetCode();
					if (l_iCode == 276 || l_iCode == 163 || l_iCode == 10035 || l_iCode == 10052 || l_iCode == 10054 || l_iCode == 10060 || l_iCode == 32000)
					{
						string l_sError = l_sMessage;
						if (Utilities.IsNullOrEmpty(l_sError))
						{
							l_sError = m_sStatusDescription;
						}
						if (Utilities.IsNullOrEmpty(l_sError))
						{
							l_sError = Utilities.GetExceptionMessage(p_oEx);
						}
						throw new FilterRule(m_iHTTPResponseCode.ToString(), l_sError);
					}
				}
			}

			// A message containing any configured platform error also becomes a FilterRule, and
			// this check runs even when retry on common errors is off.
			foreach (string l_sPlatformError in m_objConnectionModel.GetPlatformErrors())
			{
				if (l_sMessage.Contains(l_sPlatformError))
				{
					throw new FilterRule(m_iHTTPResponseCode.ToString(), l_sMessage);
				}
			}

			m_sEventSinkErrorString = l_sMessage;
			if (m_iHTTPResponseCode == 404)
			{
				throw new DetailedException("404", !Utilities.IsNullOrEmpty(m_sEventSinkErrorString) ? m_sEventSinkErrorString : l_sMessage);
			}
			throw new LocalizedError(!Utilities.IsNullOrEmpty(m_sEventSinkErrorString) ? m_sEventSinkErrorString : l_sMessage);
		}

		/// <summary>
		/// Walks two XML trees together, comparing the name, prefix, child count, attribute count,
		/// each attribute by index, and the element value; a value of "*" in the second argument
		/// accepts any value. Children are then visited by 1-based path, and both cursors are
		/// restored after each child. With IgnoreOrder, a child whose name differs is searched for
		/// by name among the first argument's siblings.
		/// </summary>
		private void Validate(ConnectionBridge p_oRawExpectedXml, ConnectionBridge p_oRawSubmittedXml, bool p_bCaseInsensitive, bool p_bIgnoreOrder)
		{
			if (!((p_bCaseInsensitive || p_oRawSubmittedXml.GetDefaultText().ToLower().Equals(p_oRawExpectedXml.GetDefaultText().ToLower())) && (!p_bCaseInsensitive || p_oRawSubmittedXml.GetDefaultText().Equals(p_oRawExpectedXml.GetDefaultText()))))
			{
				throw new LocalizedError("Element names do not match. Expected " + p_oRawSubmittedXml.GetDefaultText() + " but found " + p_oRawExpectedXml.GetDefaultText());
			}

			if (!((p_bCaseInsensitive || p_oRawSubmittedXml.GetCurrentText().ToLower().Equals(p_oRawExpectedXml.GetCurrentText().ToLower())) && (!p_bCaseInsensitive || p_oRawSubmittedXml.GetCurrentText().Equals(p_oRawExpectedXml.GetCurrentText()))))
			{
				throw new LocalizedError("Prefixes do not match. For element " + p_oRawSubmittedXml.GetDefaultText() + " expected prefix " + p_oRawSubmittedXml.GetCurrentText() + " but found " + p_oRawExpectedXml.GetCurrentText());
			}

			if (!(p_oRawSubmittedXml.CountRecords() == p_oRawExpectedXml.CountRecords()))
			{
				throw new LocalizedError("Children count does not match for element " + p_oRawSubmittedXml.GetDefaultText() + ".");
			}

			if (!(p_oRawSubmittedXml.CountParameters() == p_oRawExpectedXml.CountParameters()))
			{
				throw new LocalizedError("Attribute count does not match for element " + p_oRawSubmittedXml.GetDefaultText() + ".");
			}

			for (int i = 0; i < p_oRawSubmittedXml.CountParameters(); i++)
			{
				if (!((!p_bCaseInsensitive || p_oRawSubmittedXml.GetParameterName(i).Equals(p_oRawExpectedXml.GetParameterName(i))) && (p_bCaseInsensitive || p_oRawSubmittedXml.GetParameterName(i).ToLower().Equals(p_oRawExpectedXml.GetParameterName(i).ToLower()))))
				{
					throw new LocalizedError("Attributes do not match for element " + p_oRawSubmittedXml.GetDefaultText() + ". Expected attribute named " + p_oRawSubmittedXml.GetParameterName(i) + " but instead found " + p_oRawExpectedXml.GetParameterName(i) + ".");
				}

				if (!((!p_bCaseInsensitive || p_oRawSubmittedXml.GetParameterSize(i).Equals(p_oRawExpectedXml.GetParameterSize(i))) && (p_bCaseInsensitive || p_oRawSubmittedXml.GetParameterSize(i).ToLower().Equals(p_oRawExpectedXml.GetParameterSize(i).ToLower()))))
				{
					throw new LocalizedError("Attribute prefixes do not match for element " + p_oRawSubmittedXml.GetDefaultText() + " attribute " + p_oRawSubmittedXml.GetParameterName(i) + ". Expected prefix " + p_oRawSubmittedXml.GetParameterSize(i) + " but instead found " + p_oRawExpectedXml.GetParameterSize(i) + ".");
				}

				// Attribute values are always compared exactly, whatever the case setting.
				if (!(p_oRawSubmittedXml.GetParameterScale(i).Equals(p_oRawExpectedXml.GetParameterScale(i))))
				{
					throw new LocalizedError("Attribute values do not match for element " + p_oRawSubmittedXml.GetDefaultText() + " attribute " + p_oRawSubmittedXml.GetParameterName(i) + ". Expected value " + p_oRawSubmittedXml.GetParameterScale(i) + " but instead found " + p_oRawExpectedXml.GetParameterScale(i) + ".");
				}
			}

			if (!(p_oRawSubmittedXml.GetFirstText().Equals("*") || p_oRawSubmittedXml.GetFirstText().Equals(p_oRawExpectedXml.GetFirstText())))
			{
				throw new LocalizedError("Element values do not match. Expected element " + p_oRawSubmittedXml.GetDefaultText() + " to have value " + p_oRawSubmittedXml.GetFirstText() + ", but instead found " + p_oRawExpectedXml.GetFirstText() + ".");
			}

			for (int i = 0; i < p_oRawSubmittedXml.CountRecords(); i++)
			{
				string sub_base_path = p_oRawSubmittedXml.GetNextText();
				string exp_base_path = p_oRawExpectedXml.GetNextText();

				p_oRawSubmittedXml.SetText(sub_base_path + "/[" + (i + 1) + "]");

				// The child count is read before the cursor moves, because after SetText it would
				// describe the child instead.
				int exp_child_cnt = p_oRawExpectedXml.CountRecords();
				p_oRawExpectedXml.SetText(exp_base_path + "/[" + (i + 1) + "]");

				if (p_bIgnoreOrder && !Utilities.EqualsIgnoreCase(p_oRawExpectedXml.GetDefaultText(), p_oRawSubmittedXml.GetDefaultText()))
				{
					bool foundit = false;

					for (int j = 0; j < exp_child_cnt; j++)
					{
						p_oRawExpectedXml.SetText(exp_base_path + "/[" + (j + 1) + "]");
						if (Utilities.EqualsIgnoreCase(p_oRawExpectedXml.GetDefaultText(), p_oRawSubmittedXml.GetDefaultText()))
						{
							foundit = true;
							break;
						}
					}

					if (!foundit)
					{
						throw new LocalizedError("Element name not found in submitted xml. Expected " + p_oRawSubmittedXml.GetDefaultText() + " but could not find it.");
					}
				}

				Validate(p_oRawExpectedXml, p_oRawSubmittedXml, p_bCaseInsensitive, p_bIgnoreOrder);

				p_oRawSubmittedXml.SetText(sub_base_path);
				p_oRawExpectedXml.SetText(exp_base_path);
			}
		}

		/// <summary>
		/// The same recursive walk over JsonNode2 cursors: N(), ue() and K() must agree on both
		/// nodes before the children are visited by 1-based path. Both cursors use the base path
		/// taken from the second argument's r().
		/// </summary>
		private void Validate(JsonNode2 p_oRawExpectedJSON, JsonNode2 p_oRawSubmittedJSON, bool p_bCaseInsensitive, bool p_bIgnoreOrder)
		{
			if (!((p_bCaseInsensitive || p_oRawSubmittedJSON.N().ToLower().Equals(p_oRawExpectedJSON.N().ToLower())) && (!p_bCaseInsensitive || p_oRawSubmittedJSON.N().Equals(p_oRawExpectedJSON.N()))))
			{
				throw new LocalizedError("Element names do not match. Expected " + p_oRawSubmittedJSON.N() + " but found " + p_oRawExpectedJSON.N());
			}


			if (!(p_oRawSubmittedJSON.ue() == p_oRawExpectedJSON.ue()))
			{
				throw new LocalizedError("Children count does not match for element " + p_oRawSubmittedJSON.N() + ".");
			}

			if (!(p_oRawSubmittedJSON.K().Equals(p_oRawExpectedJSON.K())))
			{
				throw new LocalizedError("Element values do not match. Expected element " + p_oRawSubmittedJSON.N() + " to have value " + p_oRawSubmittedJSON.K() + ", but instead found " + p_oRawExpectedJSON.K() + ".");
			}

			for (int i = 0; i < p_oRawSubmittedJSON.ue(); i++)
			{
				string sub_base_path = p_oRawSubmittedJSON.r();
				p_oRawSubmittedJSON.s(sub_base_path + "/[" + (i + 1) + "]");
				p_oRawExpectedJSON.s(sub_base_path + "/[" + (i + 1) + "]");

				// With ignore order on, a child whose name differs, or a pair of unnamed children
				// whose values differ, starts a search of the expected siblings. A named sibling
				// with the same name but a different value throws straight away. If no sibling matches,
				// the expected cursor is left back on the parent path.
				if (p_bIgnoreOrder && !(Utf8Encoder.FW(p_oRawExpectedJSON.N(), p_oRawSubmittedJSON.N()) && (!p_oRawExpectedJSON.N().Equals("") || !p_oRawSubmittedJSON.N().Equals("") || Utilities.EqualsIgnoreCase(p_oRawExpectedJSON.K(), p_oRawSubmittedJSON.K()))))
				{

					p_oRawExpectedJSON.s(sub_base_path);
					for (int j = 0; j < p_oRawExpectedJSON.ue(); j++)
					{
						p_oRawExpectedJSON.s(sub_base_path + "/[" + (j + 1) + "]");
						if (Utf8Encoder.FW(p_oRawExpectedJSON.N(), p_oRawSubmittedJSON.N()) && (!p_oRawExpectedJSON.N().Equals("") || Utilities.EqualsIgnoreCase(p_oRawExpectedJSON.K(), p_oRawSubmittedJSON.K())))
						{
							if (Utilities.EqualsIgnoreCase(p_oRawExpectedJSON.K(), p_oRawSubmittedJSON.K()))
							{
								break;
							}
							else
							{
								throw new LocalizedError("Element values do not match. Expected element " + p_oRawSubmittedJSON.N() + " to have value " + p_oRawSubmittedJSON.K() + ", but instead found " + p_oRawExpectedJSON.K() + ".");
							}
						}
						p_oRawExpectedJSON.s(sub_base_path);
					}
				}

				Validate(p_oRawExpectedJSON, p_oRawSubmittedJSON, p_bCaseInsensitive, p_bIgnoreOrder);

				p_oRawSubmittedJSON.s(sub_base_path);
				p_oRawExpectedJSON.s(sub_base_path);
			}
		}

		private void SetCookie(string p_sKey, string p_sValue, string p_sExpires, string p_sDomain, string p_sPath, bool p_bSecure)
		{
			// Builds the stored cookie text: for example, value "1" with domain "a.com" and secure
			// set gives "1; domain=a.com; secure".
			string l_sCookie = p_sValue;

			if (!Utilities.IsNullOrEmpty(p_sExpires))
			{
				l_sCookie += "; expires=" + p_sExpires;
			}

			if (!Utilities.IsNullOrEmpty(p_sDomain))
			{
				l_sCookie += "; domain=" + p_sDomain;
			}

			if (!Utilities.IsNullOrEmpty(p_sPath))
			{
				l_sCookie += "; path=" + p_sPath;
			}

			if (p_bSecure)
			{
				l_sCookie += "; secure";
			}

			// Adds Cookie name/value with appropriate concatenation and arraying.
			if (m_oCookies.ContainsKey(p_sKey))
			{
				// A second value for the same name turns the entry into an ObjectList holding
				// both, and any further values are appended to that list.
				if (m_oCookies.GetValue(p_sKey) is ObjectList)
				{
					((ObjectList)m_oCookies.GetValue(p_sKey)).Add((l_sCookie));
				}
				else  // Adding another value to the list, we are going to have to create a list!
				{
					ObjectList m_arrCookieValue = new ObjectList();
					m_arrCookieValue.Add((string)m_oCookies.GetValue(p_sKey));
					m_arrCookieValue.Add(l_sCookie);

					m_oCookies.Remove(p_sKey);
					m_oCookies.ReplaceValue(p_sKey, m_arrCookieValue);
				}
			}
			else // This is the normal case.
			{
				m_oCookies.ReplaceValue(p_sKey, l_sCookie);
			}
		}

		/// <summary>
		/// Joins fields as name=value pairs separated by "&amp;". Field names are not encoded;
		/// string values go through EncodeUrlQuotes and byte[] values through base64. A
		/// LocalizedError while encoding leaves the field as "name=" with no value.
		/// </summary>
		private static string GetFormData(PropertyMap p_sFormData)
		{
			TextBuilder l_sbFormData = new TextBuilder();
			IObjectHolder l_iterForms = p_sFormData.GetKeys();

			while (l_iterForms.IsDirty()) 
			{
				string l_sFieldName = (string)l_iterForms.GetObject();
				object l_oFieldValue = p_sFormData.GetValue(l_sFieldName);

				if (l_sbFormData.B() > 0)
				{
					l_sbFormData.uS("&");
				}

				l_sbFormData.uS(l_sFieldName);
				l_sbFormData.uS("=");

				try 
				{
					l_sbFormData.uS((l_oFieldValue is byte[]) ? Utilities.EncodeBase64Bytes((byte[])l_oFieldValue) : Utilities.EncodeUrlQuotes((string)l_oFieldValue));
				} 
				catch (LocalizedError) 
				{
				}

			}

			return l_sbFormData.ToString();
		}

		/// <summary>
		/// Copies as many bytes as both sizes allow; growing pads with zeros and shrinking cuts the
		/// tail. Example: [1,2,3] resized to 5 gives [1,2,3,0,0].
		/// </summary>
		private static byte[] ResizeArray(byte[] l_sOriginalSet, int l_iNewSize)
		{
			byte[] l_sResizedArray = new byte[l_iNewSize];
			int l_iBound = l_iNewSize;

			if (l_iNewSize > l_sOriginalSet.Length)
			{
				l_iBound = l_sOriginalSet.Length;
			}

			for (int i = 0; i < l_iBound; i++)
			{
				l_sResizedArray[i] = l_sOriginalSet[i];
			}

			return l_sResizedArray;
		}

		/// <summary>
		/// Copies only what fits between p_iTargetPos and the end of the target: copying 5 bytes to
		/// position 8 of a 10-byte array writes 2.
		/// </summary>
		private static void CopyBytes(byte[] p_sContent, byte[] p_sTargetSet, int p_iTargetPos)
		{
			int iLargest = p_sTargetSet.Length - p_iTargetPos;
			iLargest = iLargest < p_sContent.Length ? iLargest : p_sContent.Length;

			for (int i = 0; i < iLargest; i++)
			{
				p_sTargetSet[p_iTargetPos + i] = p_sContent[i];
			}
		}

		/// <summary>
		/// Maps verbosity to LogLevel: 1 or less gives 0, 2 gives 1, 3 gives 2, and 4 or more gives
		/// 3.
		/// </summary>
		private static int MapLogLevel(int p_iVerbosity)
		{
			if (p_iVerbosity <= 1)
			{
				return 0;
			}
			else if (p_iVerbosity == 2)
			{
				return 1;
			}
			else if (p_iVerbosity == 3)
			{
				return 2;
			}
			return 3;
		}

		/// <summary>
		/// Maps an event log level to a log file level: 0 or less gives 1, 1 gives 2, 2 gives 3,
		/// and 3 or more gives 4.
		/// </summary>
		private static int MapEventLogLevel(int p_iLogLevel)
		{
			if (p_iLogLevel <= 0)
			{
				return 1;
			}
			else if (p_iLogLevel == 1)
			{
				return 2;
			}
			else if (p_iLogLevel == 2)
			{
				return 3;
			}
			return 4;
		}

		private static string GetNextRequestID()
		{
			// Returns the current count, then advances it. At 32767 the counter wraps to 0 and is
			// incremented at once, so the ID after 32767 is 1 and 0 is issued only once.
			lock (s_oRequestCounterLock)
			{
				int l_iRequestID = s_iRequestCounter;
				if (s_iRequestCounter >= 32767)
				{
					s_iRequestCounter = 0;
				}
				s_iRequestCounter++;
				return l_iRequestID.ToString();
			}
		}

		private static bool IsContentTypeEncoded(string p_sEncoding)
		{
			// Compared case-insensitively; it decides on a hex dump for compressed request bodies.
			return Utilities.EqualsIgnoreCase(p_sEncoding, "gzip") || Utilities.EqualsIgnoreCase(p_sEncoding, "compress") || Utilities.EqualsIgnoreCase(p_sEncoding, "deflate");
		}

		// Event handlers.

		private void OnStatus(int p_iStatusCode, string p_sDescription)
		{
			// Every event handler follows this pattern: while m_bForwardEvents is true, it
			// forwards to whichever listener is set, then updates this instance's own state
			// regardless.
			if (m_bForwardEvents)
			{
				if (m_objReqData != null)
				{
					((IBinaryWriter)m_objReqData).ForwardStatus(p_iStatusCode, p_sDescription);
				}
				if (m_objRespData != null)
				{
					m_objRespData.OnStatusText(p_iStatusCode, p_sDescription);
				}
			}
			// A status event resets the 401 counter, so a new exchange counts challenges from
			// zero.
			m_iHTTPResponseCode = p_iStatusCode;
			m_sStatusDescription = p_sDescription;
			m_iAuthAttempts = 0;
		}

		private void OnDetail(string p_sName, int p_iValue, string p_sText)
		{
			if (m_bForwardEvents)
			{
				if (m_objReqData != null)
				{
					m_objReqData.ForwardDetail(p_sName, p_iValue, p_sText);
				}
				if (m_objRespData != null)
				{
					m_objRespData.OnNamedInt(p_sName, p_iValue, p_sText);
				}
			}
		}

		private void OnFailure(int p_iCode, string p_sDescription)
		{
			if (m_bForwardEvents)
			{
				if (m_objReqData != null)
				{
					m_objReqData.ForwardFailure(p_iCode, p_sDescription);
				}
				if (m_objRespData != null)
				{
					m_objRespData.OnIndexedText(p_iCode, p_sDescription);
				}
			}
			m_iAuthAttempts = 0;
		}

		private void OnStatusReport(int p_iCode, string p_sDescription)
		{
			if (m_bForwardEvents)
			{
				if (m_objReqData != null)
				{
					m_objReqData.ForwardStatusReport(p_iCode, p_sDescription);
				}
				if (m_objRespData != null)
				{
					m_objRespData.OnIndexedValue(p_iCode, p_sDescription);
				}
			}
			if (!Utilities.AlwaysFalse())
			{
				m_iHTTPResponseCode = p_iCode;
				m_sStatusDescription = p_sDescription;
			}
		}

		private void OnHeader(string p_sName, string p_sValue)
		{
			if (m_bForwardEvents)
			{
				if (m_objReqData != null)
				{
					m_objReqData.ForwardHeader(p_sName, p_sValue);
				}
				if (m_objRespData != null)
				{
					m_objRespData.OnHeader(p_sName, p_sValue);
				}
			}

			if (!Utilities.EqualsIgnoreCase(p_sName, "Set-Cookie"))
			{
				// Non-cookie headers are stored under lowercase names, and repeated headers are
				// joined with commas: "Vary: a" then "Vary: b" store "a,b".
				if (m_oResponseHeaders.ContainsKey(p_sName.ToLower()))
				{
					p_sValue = string.Concat(m_oResponseHeaders.GetValue(p_sName.ToLower()), ",", p_sValue);
				}
				m_oResponseHeaders.ReplaceValue(p_sName.ToLower(), p_sValue);
			}
		}

		private void OnRedirect(string p_sLocation, bool[] p_arrAccept)
		{
			if (m_bForwardEvents)
			{
				if (m_objReqData != null)
				{
					m_objReqData.ForwardRedirect(p_sLocation, p_arrAccept);
				}
				if (m_objRespData != null)
				{
					m_objRespData.OnFlagArray(p_sLocation, p_arrAccept);
				}
			}

			// When a() is 1, the redirect is accepted and the headers and cookies collected so far
			// are dropped, leaving only those from later responses.
			if (m_cIxport.a() == 1)
			{
				p_arrAccept[0] = true;
				m_oResponseHeaders.Clear();
				m_oCookies.Clear();
			}

			LogRedirect(p_sLocation, p_arrAccept);
		}

		private void OnCookie(string p_sName, string p_sValue, string p_sExpires, string p_sDomain, string p_sPath, bool p_bSecure)
		{
			if (m_bForwardEvents)
			{
				if (m_objReqData != null)
				{
					((IBinaryWriter)m_objReqData).ForwardCookie(p_sName, p_sValue, p_sExpires, p_sDomain, p_sPath, p_bSecure);
				}
				if (m_objRespData != null)
				{
					m_objRespData.OnColumnMetadata(p_sName, p_sValue, p_sExpires, p_sDomain, p_sPath, p_bSecure);
				}
			}
			SetCookie(p_sName, p_sValue, p_sExpires, p_sDomain, p_sPath, p_bSecure);
		}

		private void OnAuthChallenge(string p_sHttpVersion, int p_iStatusCode, string p_sDescription)
		{
			// Holds back forwarding during the first authentication round trips. With b() at 1,
			// the first 401 is hidden and the second is forwarded; with 4 or 5, the first two are
			// hidden and the third is forwarded. Any other status turns forwarding back on, and
			// the setting applies to every handler until the next challenge.
			if (p_iStatusCode == 401)
			{
				m_iAuthAttempts++;
				if (m_cIxport.b() == 1)
				{
					m_bForwardEvents = m_iAuthAttempts > 1;
				}
				else if (m_cIxport.b() == 4 || m_cIxport.b() == 5)
				{
					m_bForwardEvents = m_iAuthAttempts > 2;
				}
				else
				{
					m_bForwardEvents = true;
				}
			}
			else
			{
				m_bForwardEvents = true;
			}

			if (m_bForwardEvents)
			{
				if (m_objReqData != null)
				{
					m_objReqData.ForwardAuthChallenge(p_sHttpVersion, p_iStatusCode, p_sDescription);
				}
				if (m_objRespData != null)
				{
					m_objRespData.OnNamedTriple(p_sHttpVersion, p_iStatusCode, p_sDescription);
				}
			}

			m_sHttpVersion = p_sHttpVersion;
			m_iHTTPResponseCode = p_iStatusCode;
			m_sStatusDescription = p_sDescription;
		}

		private void OnFinish(int p_iDirection)
		{
			if (m_bForwardEvents)
			{
				if (m_objReqData != null)
				{
					((IBinaryWriter)m_objReqData).ForwardFinish(p_iDirection);
				}
				if (m_objRespData != null)
				{
					m_objRespData.OnCode(p_iDirection);
				}
			}
			// The start-of-transfer handling runs after forwarding, whether or not forwarding
			// happened.
			HandleStartTransfer(p_iDirection);
		}

		private void OnComplete(int p_iDirection)
		{
			if (m_bForwardEvents)
			{
				if (m_objReqData != null)
				{
					m_objReqData.ForwardComplete(p_iDirection);
				}
				if (m_objRespData != null)
				{
					m_objRespData.OnIndex(p_iDirection);
				}
			}
			// The end-of-transfer handling runs after forwarding, whether or not forwarding
			// happened.
			HandleEndTransfer(p_iDirection);
		}

		private void OnWrite(int p_iDirection, long p_lBytesTransferred, int p_iPercentDone, byte[] p_arrData)
		{
			int l_iLength = p_arrData.Length;
			if (m_bForwardEvents)
			{
				if (m_objReqData != null)
				{
					((IBinaryWriter)m_objReqData).ForwardWrite(p_iDirection, p_lBytesTransferred, p_iPercentDone, p_arrData);
				}
				if (m_objRespData != null)
				{
					// For a response listener on the response side, the length comes from
					// m_cIxport.F(). In replay, when that is 0, the chunk's p_lBytesTransferred,
					// which ValidateTestRequest sets to the chunk length, is used instead. The
					// same length then goes to HandleTransferData.
					if (p_iDirection == 1)
					{
						l_iLength = m_cIxport.F();
						if (l_iLength == 0 && !Utilities.IsNullOrEmpty(m_objConnectionModel.GetRequestBody()))
						{
							l_iLength = (int)p_lBytesTransferred;
						}
					}
					m_objRespData.WriteBytes(p_iDirection, p_arrData, 0, l_iLength);
				}
			}
			HandleTransferData(p_iDirection, p_arrData, 0, l_iLength);
		}

		private void OnMethod(string p_sText)
		{
			if (m_bForwardEvents)
			{
				if (m_objReqData != null)
				{
					m_objReqData.ForwardMethod(p_sText);
				}
				if (m_objRespData != null)
				{
					m_objRespData.OnText(p_sText);
				}
			}
		}

		private void OnChunk(byte[] p_arrCert, string p_sSubject, string p_sIssuer, string p_sStatus, bool[] p_arrAccept)
		{
			// A certificate not yet accepted is checked against the configured SSL certificate,
			// and the result is written back into p_arrAccept. Any exception from the check leaves
			// it rejected.
			if (!p_arrAccept[0])
			{
				try
				{
					p_arrAccept[0] = SslCertificateChecker.VerifyCertificate(m_objConnectionModel.GetSslCert(), m_objConnectionModel.GetLogFile(), p_arrCert, p_arrAccept[0]);
				}
				catch (Exception)
				{
				}
			}

			if (m_bForwardEvents)
			{
				if (m_objReqData != null)
				{
					((IBinaryWriter)m_objReqData).ForwardChunk(p_arrCert, p_sSubject, p_sIssuer, p_sStatus, p_arrAccept);
				}
				if (m_objRespData != null)
				{
					m_objRespData.OnFileMetadata(p_arrCert, p_sSubject, p_sIssuer, p_sStatus, p_arrAccept);
				}
			}

			// The last server certificate, with its subject and issuer, is kept on this instance.
			m_arrServerCert = p_arrCert;
			m_sServerCertIssuer = p_sIssuer;
			m_sServerCertSubject = p_sSubject;
		}

		private void OnAuthDetail(int p_iLogLevel, string p_sMessage, string p_sLogType)
		{
			// Only log types that StringSlicer.t matches with "Kerberos" are written, with the
			// level converted by MapEventLogLevel.
			if (!Utilities.IsNullOrEmpty(m_objConnectionModel.GetLogFile()) && p_sLogType != null && StringSlicer.t(p_sLogType, "Kerberos"))
			{
				if (!Utilities.IsNullOrEmpty(m_sEncodedConnectionID))
				{
					Logger.Find(m_objConnectionModel.GetLogFile()).LogFormat(MapEventLogLevel(p_iLogLevel), "[Connection: {0}]\t{1}", new string[] { m_sEncodedConnectionID, p_sMessage });
				}
				else
				{
					Logger.Find(m_objConnectionModel.GetLogFile()).Log(MapEventLogLevel(p_iLogLevel), p_sMessage);
				}
			}
		}
		#endregion === END PRIVATE METHODS ==================================

		/// <summary>
		/// Adapter handed to the handle through Acquire: each method passes its event straight to
		/// the owner's matching On handler, which lets those handlers stay private.
		/// </summary>
		internal sealed class CallbackRelay : IResultHandler, IBinaryWriter
		{
			private HttpRequestRunner m_oOwner;

			public CallbackRelay(HttpRequestRunner p_oOwner)
			{
				m_oOwner = p_oOwner;
			}

			public void ForwardStatus(int p_iCode, string p_sDescription)
			{
				m_oOwner.OnStatus(p_iCode, p_sDescription);
			}

			public void ForwardDetail(string p_sName, int p_iValue, string p_sText)
			{
				m_oOwner.OnDetail(p_sName, p_iValue, p_sText);
			}

			public void ForwardFailure(int p_iCode, string p_sDescription)
			{
				m_oOwner.OnFailure(p_iCode, p_sDescription);
			}

			public void ForwardStatusReport(int p_iCode, string p_sDescription)
			{
				m_oOwner.OnStatusReport(p_iCode, p_sDescription);
			}

			public void ForwardHeader(string p_sName, string p_sValue)
			{
				m_oOwner.OnHeader(p_sName, p_sValue);
			}

			public void ForwardRedirect(string p_sLocation, bool[] p_arrAccept)
			{
				m_oOwner.OnRedirect(p_sLocation, p_arrAccept);
			}

			public void ForwardCookie(string p_sName, string p_sValue, string p_sExpires, string p_sDomain, string p_sPath, bool p_bSecure)
			{
				m_oOwner.OnCookie(p_sName, p_sValue, p_sExpires, p_sDomain, p_sPath, p_bSecure);
			}

			public void ForwardAuthChallenge(string p_sHttpVersion, int p_iStatusCode, string p_sDescription)
			{
				m_oOwner.OnAuthChallenge(p_sHttpVersion, p_iStatusCode, p_sDescription);
			}

			public void ForwardFinish(int p_iDirection)
			{
				m_oOwner.OnFinish(p_iDirection);
			}

			public void ForwardComplete(int p_iDirection)
			{
				m_oOwner.OnComplete(p_iDirection);
			}

			public void ForwardWrite(int p_iDirection, long p_lBytesTransferred, int p_iPercentDone, byte[] p_arrData)
			{
				m_oOwner.OnWrite(p_iDirection, p_lBytesTransferred, p_iPercentDone, p_arrData);
			}

			public void ForwardMethod(string p_sText)
			{
				m_oOwner.OnMethod(p_sText);
			}

			public void ForwardChunk(byte[] p_arrCert, string p_sSubject, string p_sIssuer, string p_sStatus, bool[] p_arrAccept)
			{
				m_oOwner.OnChunk(p_arrCert, p_sSubject, p_sIssuer, p_sStatus, p_arrAccept);
			}

			public void ForwardAuthDetail(int p_iLogLevel, string p_sMessage, string p_sLogType)
			{
				m_oOwner.OnAuthDetail(p_iLogLevel, p_sMessage, p_sLogType);
			}
		}

		/// <summary>
		/// Fixed-size byte buffer for one direction's log data. prefixBytes opens every entry, and
		/// an encodingMode of "BinaryHex" writes a hex dump instead of UTF-8 text.
		/// </summary>
		internal sealed class ResponseBuffer
		{
			public int bufferPosition = 0;
			public byte[] prefixBytes = null;
			public byte[] bufferData = new byte[8192];
			public string encodingMode = "";

			public ResponseBuffer()
			{
			}

			public void WriteLog(int p_iLogLevel, string p_sLogFile)
			{
				TextBuilder l_sbLog = new TextBuilder();
				l_sbLog.uS(Utilities.ToUtf8StringOrNull(prefixBytes));
				if (Utilities.EqualsIgnoreCase(encodingMode, "BinaryHex"))
				{
					l_sbLog.uS(FormatHex(bufferData, 0, bufferPosition));
				}
				else
				{
					l_sbLog.uS(Utilities.ToUtf8StringSafe(bufferData, 0, bufferPosition));
				}
				Logger.Find(p_sLogFile).Log(p_iLogLevel, l_sbLog.ToString());
			}

			public void WriteLogRange(int p_iLogLevel, string p_sLogFile, byte[] p_arrData, int p_iOffset, int p_iLength)
			{
				TextBuilder l_sbLog = new TextBuilder();
				l_sbLog.uS(Utilities.ToUtf8StringOrNull(prefixBytes));
				if (Utilities.EqualsIgnoreCase(encodingMode, "BinaryHex"))
				{
					l_sbLog.uS(FormatHex(p_arrData, p_iOffset, p_iLength));
				}
				else
				{
					l_sbLog.uS(Utilities.ToUtf8StringSafe(p_arrData, p_iOffset, p_iLength));
				}
				Logger.Find(p_sLogFile).Log(p_iLogLevel, l_sbLog.ToString());
			}

			/// <summary>
			/// Formats the bytes from p_iStart up to, but not including, p_iEnd, 16 per row, each
			/// as two uppercase hex digits followed by a space. Example: bytes 0x0A and 0xFF add
			/// "0A FF ".
			/// </summary>
			private string FormatHex(byte[] p_arrData, int p_iStart, int p_iEnd)
			{
				TextBuilder l_sbHex = new TextBuilder("\r\n");
				int l_iColumn = 0;
				for (int i = p_iStart; i < p_iEnd; i++)
				{
					if (l_iColumn >= 16)
					{
						l_sbHex.uS("\r\n");
						l_iColumn = 0;
					}
					l_sbHex.uS(p_arrData[i].ToString("X02")).uS(" ");
					l_iColumn++;
				}
				return l_sbHex.ToString();
			}
		}
	}
}
