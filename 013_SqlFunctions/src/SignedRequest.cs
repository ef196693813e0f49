/*
 * Builds, signs and sends HTTP requests on top of HttpRequestEngine, then feeds each response body
 * to a JSON or XML parser chosen from its Content-Type. SignRequest is the caller's entry point. A
 * URL without "Signature=" goes to SignV2Request, which loads query parameters into Signer and
 * sends a signed GET through SendRequest. Otherwise it goes to SignV4Request, which fills the
 * instance query and header lists, adds an Authorization header in ComputeSignature and sends
 * through UsesCustomEventQueue. The header lists are shared state: AddHeader2 fills them,
 * ComputeSignature reads and extends them, and WriteExtraHeaders puts them on the outgoing
 * request, so signing must finish before the send.
 */
using System;

namespace SqlFunctions
{
	  /// <summary>
	  /// SendRequest and DispatchRequest choose among the engine's Get, Post, SetThreadCulture,
	  /// Patch and Head by method string, and the WriteExtraHeaders override is how the collected
	  /// signed headers reach the wire.
	  /// </summary>
	  internal class SignedRequest:HttpRequestEngine
	  {
		    /// <summary>
		    /// Receives XML response bodies in SendRequest and is queried by ReadHeaderValue and by
		    /// the error handling in SendRequest.
		    /// </summary>
		    protected internal XmlTokenizer Headers;
		    /// <summary>
		    /// Receives JSON response bodies; SendRequest makes the same preparing calls on it
		    /// before every send.
		    /// </summary>
		    private JsonTreeReader jsonReader;
		    private bool interrupted;
		    /// <summary>
		    /// ReadHeaderValue uses this to choose between jsonReader and Headers, so it must
		    /// describe the most recent response.
		    /// </summary>
		    private bool isJsonResponse;
		    /// <summary>
		    /// When false, SignRequest refuses request data and skips both signing paths, sending
		    /// the URL as given. The constructor sets it to true and the SignCustomRequest setting
		    /// in ApplyConfig can change it.
		    /// </summary>
		    protected internal bool SignCustomRequest;
		    private bool useHttps;
		    private LogBuilder accessKey = new LogBuilder();
		    private LogBuilder secretKey = new LogBuilder();
		    private LogBuilder apiVersion = new LogBuilder();
		    private LogBuilder url = new LogBuilder();
		    /// <summary>
		    /// Node paths used to pull an error code and an error message out of a failed response
		    /// body in SendRequest.
		    /// </summary>
		    private LogBuilder errorCodePath = new LogBuilder();
		    private LogBuilder errorMessagePath = new LogBuilder();
		    /// <summary>
		    /// Optional method chosen through the HTTPMethod setting; SignRequest's unsigned paths
		    /// offer it to DispatchRequest before falling back.
		    /// </summary>
		    protected internal LogBuilder RequestMethod = new LogBuilder();
		    /// <summary>
		    /// SignRequest tests this against "4"; any other value, empty included, selects
		    /// SignV2Request.
		    /// </summary>
		    protected internal LogBuilder SignatureVersion = new LogBuilder();
		    /// <summary>
		    /// Comma-separated query names that UsesCustomEventQueue writes without "=value".
		    /// </summary>
		    private LogBuilder nameOnlyQueryParams = new LogBuilder();
		    protected internal QuerySigner Signer = new QuerySigner();
		    private ClientConfig config = null;
		    /// <summary>
		    /// Service and region feed UpdateUrl's host and the Version 4 credential scope; path
		    /// and verb feed the canonical request and the URL that UsesCustomEventQueue sends.
		    /// </summary>
		    private LogBuilder serviceName = new LogBuilder();
		    private LogBuilder region = new LogBuilder();
		    private LogBuilder path = new LogBuilder();
		    private LogBuilder verb = new LogBuilder();
		    /// <summary>
		    /// Parallel lists: item n of headerNames belongs with item n of headerValues in
		    /// ComputeSignature and WriteExtraHeaders, so every entry needs exactly one call on
		    /// each list, in the same order, as AddHeader2 makes.
		    /// </summary>
		    private StringList headerNames = new StringList();
		    private StringList headerValues = new StringList();
		    /// <summary>
		    /// Parallel query name and value lists, filled by Head, reordered in place by
		    /// AppendSortedQuery and written out by UsesCustomEventQueue.
		    /// </summary>
		    private StringList queryNames = new StringList();
		    private StringList queryValues = new StringList();
		    /// <summary>
		    /// owner is kept as config only when it is a ClientConfig, otherwise config stays null;
		    /// both parsers get this instance as their second argument, and signing of custom
		    /// requests starts enabled.
		    /// </summary>
		    public SignedRequest(object owner, object parent) : base(owner, parent)
		    {
			      if (owner is ClientConfig)
			      {
				        config = (ClientConfig)owner;
			      }
			      Headers = new XmlTokenizer(null, this);
			      this.jsonReader = new JsonTreeReader(null, this);
			      SignCustomRequest = true;
			      interrupted = false;
			      isJsonResponse = false;
		    }
		    /// <summary>
		    /// Returns the url field set through SetHost2, UpdateUrl and the URL setting;
		    /// SendRequest, AppendHost and UsesCustomEventQueue all build on it.
		    /// </summary>
		    protected internal string GetForceDisconnect()
		    {
			      return url.J();
		    }
		    protected internal string ApiVersion()
		    {
			      return apiVersion.J();
		    }
		    /// <summary>
		    /// Returns the access key stored by GetLength(string); ComputeSignature puts it into
		    /// the Credential part of the Authorization header.
		    /// </summary>
		    public string IsWindowsPlatform()
		    {
			      return accessKey.J();
		    }
		    /// <summary>
		    /// Returns the key stored by SetSecretKey; Signer receives it for Version 2, and
		    /// prefixed with "AWS4" it starts the Version 4 key chain.
		    /// </summary>
		    public string GetError()
		    {
			      return this.secretKey.J();
		    }
		    protected internal int SetApiVersion(string value)
		    {
			      return apiVersion.K(value);
		    }
		    protected internal int SetHost2(string value)
		    {
			      return url.K(value);
		    }
		    public int SetSecretKey(string value)
		    {
			      this.secretKey.K(value);
			      this.secretKey.s();
			      return 0;
		    }
		    /// <summary>
		    /// Stores value as the access key read back by IsWindowsPlatform and returns 0. The
		    /// calls written as ((SynchronizedComponent)this).GetLength elsewhere in this class are
		    /// bound by the cast to the base-class method, not to this one.
		    /// </summary>
		    public int GetLength(string value)
		    {
			      accessKey.K(value);
			      accessKey.s();
			      return 0;
		    }
		    /// <summary>
		    /// Prepares Signer for a Version 2 request: access key, API version, fixed
		    /// SignatureVersion 2 and HmacSHA1, then the secret key through GetConfig.
		    /// SignV2Request calls it before adding the URL's own query pairs.
		    /// </summary>
		    protected internal int GetOaepParams()
		    {
			      Signer.GetKeySize();
			      Signer.AddParameter("AWSAccessKeyId", accessKey.J());
			      Signer.AddParameter("Version", apiVersion.J());
			      Signer.AddParameter("SignatureVersion", "2");
			      Signer.AddParameter("SignatureMethod", "HmacSHA1");
			      Signer.GetCharsetMode();
			      Signer.GetConfig(GetError());
			      return 0;
		    }
		    /// <summary>
		    /// Resets engine settings and both parsers; SendRequest runs it only when reset is
		    /// true, so a send with reset false, as from UsesCustomEventQueue, keeps settings made
		    /// beforehand.
		    /// </summary>
		    protected internal int HasPendingWork()
		    {
			      SetContentType("");
			      RunOperation(4);
			      SetTransferredDataLimit(0L);
			      JK(64000);
			      SetFollowRedirects(1);
			      SetOverrideUrl("GET");
			      GetThreadUICulture();
			      Headers.FinishToken();
			      Headers.SetBuildDom(true);
			      this.jsonReader.IsWindowsPlatform();
			      this.jsonReader.SetBuildDom(true);
			      return 0;
		    }
		    /// <summary>
		    /// Fills value from the node at nodePath in jsonReader when the last response was JSON,
		    /// otherwise from Headers; when the path is absent, nothing is taken from the parser.
		    /// For JSON, text equal to "null" is dropped, and text starting and ending with a
		    /// double quote is passed to y with 1 and length minus 1, e.g. 1 and 4 for the
		    /// five-character "abc" with its quotes.
		    /// </summary>
		    protected internal void ReadHeaderValue(string nodePath, LogBuilder value)
		    {
			      value.Q();
			      if (isJsonResponse)
			      {
				        if (this.jsonReader.HasPath(nodePath))
				        {
					          this.jsonReader.SelectPathOrThrow(nodePath);
					          value.K(this.jsonReader.GetNodeText());
					          if (value.g("null"))
					          {
						            value.Q();
					          }
					          if (value.V("\"") && value.O("\""))
					          {
						            value.y(1, value.I() - 1);
					          }
				        }
			      }
			      else
			      {
				        if (Headers.HasNode(nodePath))
				        {
					          Headers.ValidateXPath(nodePath);
					          value.K(Headers.GetNodeContent());
				        }
			      }
		    }
		    /// <summary>
		    /// Sends a GET with reset and query signing; it is the final step of SignV2Request.
		    /// </summary>
		    protected internal int GetIncludeIv()
		    {
			      return Send("GET", true, true);
		    }
		    protected internal int Send(string method, bool reset, bool signQuery)
		    {
			      return SendRequest(method, reset, signQuery, null);
		    }
		    /// <summary>
		    /// Builds the target URL and sends it by method string. A null or empty requestUrl
		    /// falls back to the url field. With signQuery, "?" and Signer's output are appended,
		    /// and Signer is given url rather than requestUrl. A method outside the six listed
		    /// makes no engine call, yet the transferred data is still parsed afterwards. Returns 0
		    /// on success.
		    /// </summary>
		    protected internal int SendRequest(string method, bool reset, bool signQuery, string requestUrl)
		    {
			      // Starts false so that a failure with no response body leaves ReadHeaderValue
			      // reading from Headers.
			      isJsonResponse = false;
			      if (reset)
			      {
				        this.HasPendingWork();
			      }
			      // These parser calls run on every send, whatever reset is, so each response is
			      // parsed without relying on HasPendingWork.
			      this.jsonReader.IsWindowsPlatform();
			      this.jsonReader.SetBuildDom(true);
			      Headers.FinishToken();
			      Headers.SetBuildDom(true);
			      try
			      {
				        LogBuilder target = new LogBuilder();
				        target.W(requestUrl != null && ((SynchronizedComponent)this).GetLength(requestUrl) > 0 ? requestUrl : url.J());
				        if (signQuery)
				        {
					          target.W("?");
					          Signer.SignRequest(url.J(), target, method);
				        }
				        LogBuilder methodName = new LogBuilder();
				        methodName.K(method);
				        // DELETE is sent through Patch, PUT and MOVE share SetThreadCulture, and
				        // POST and HEAD are cast to HttpRequestEngine so they reach the engine
				        // methods rather than this class's Post and Head.
				        if (methodName.g("GET"))
				        {
					          Get(target.J());
				        }
				        else if (methodName.g("POST"))
				        {
					          ((HttpRequestEngine)this).Post(target.J());
				        }
				        else if (methodName.g("PUT"))
				        {
					          ((HttpRequestEngine)this).SetThreadCulture(target.J());
				        }
				        else if (methodName.g("MOVE"))
				        {
					          ((HttpRequestEngine)this).SetThreadCulture(target.J());
				        }
				        else if (methodName.g("DELETE"))
				        {
					          Patch(target.J());
				        }
				        else if (methodName.g("HEAD"))
				        {
					          ((HttpRequestEngine)this).Head(target.J());
				        }
			      }
			      catch (TlsException ex)
			      {
				        // On a TlsException the response body, if any, is parsed by Content-Type
				        // to build an error text: the code found at errorCodePath, a ':' and the
				        // message at errorMessagePath, or just the message when no code is found.
				        // A non-empty text replaces the exception with TlsException 601 carrying
				        // it.
				        LogBuilder response = new LogBuilder();
				        LogBuilder message = new LogBuilder();
				        response.I(GetTransferredData());
				        if (response.I() != 0)
				        {
					          isJsonResponse = this.IsJsonResponse();
					          if (isJsonResponse)
					          {
						            this.jsonReader.WriteText(response.J());
						            LogBuilder part = new LogBuilder();
						            ReadHeaderValue(errorCodePath.J(), part);
						            if (part.I() > 0)
						            {
							              message.K(part.J());
							              message.B(':');
						            }
						            part.Q();
						            ReadHeaderValue(errorMessagePath.J(), part);
						            message.W(part.J());
					          }
					          else if (IsXmlResponse())
					          {
						            Headers.AppendText(response.J());
						            if (Headers.HasNode(errorCodePath.J()))
						            {
							              Headers.ValidateXPath(errorCodePath.J());
							              message.K(Headers.GetNodeContent());
							              message.B(':');
						            }
						            if (Headers.HasNode(errorMessagePath.J()))
						            {
							              Headers.ValidateXPath(errorMessagePath.J());
							              message.W(Headers.GetNodeContent());
						            }
					          }
				        }
				        // An empty body, a body that is neither JSON nor XML, or paths that yield
				        // nothing all leave message empty, and the caught exception is thrown
				        // again.
				        if (message.I() == 0)
				        {
					          throw ex;
				        }
				        throw new TlsException(601, message.J());
			      }
			      // After a successful send the body goes to the parser matching the Content-Type;
			      // a type containing neither "/json" nor "/xml" is passed to neither parser.
			      isJsonResponse = this.IsJsonResponse();
			      if (isJsonResponse)
			      {
				        this.jsonReader.WriteText(StringUtil.fw(GetTransferredData()));
			      }
			      else if (IsXmlResponse())
			      {
				        Headers.AppendText(StringUtil.fw(GetTransferredData()));
			      }
			      return 0;
		    }
		    /// <summary>
		    /// Posts the bytes of data through SetPostData and returns 0. It hides the engine's
		    /// Post(string), which SendRequest and DispatchRequest reach through a cast.
		    /// </summary>
		    protected internal int Post(string data)
		    {
			      SetPostData(StringUtil.fR(data));
			      return 0;
		    }
		    /// <summary>
		    /// Records the interrupt before the base class handles it.
		    /// </summary>
		    public override void Interrupt()
		    {
			      interrupted = true;
			      base.Interrupt();
		    }
		    /// <summary>
		    /// Caller entry point that returns the response body as text. otherHeaders, when not
		    /// null, is applied first. With request data, the data becomes the post body and goes
		    /// out with RequestMethod, falling back to SetThreadCulture; this method adds no
		    /// signature on that path. Without data, a URL lacking "Signature=" is signed as
		    /// Version 4 or 2 per SignatureVersion; a URL that already has it, or signing switched
		    /// off, is sent as given.
		    /// </summary>
		    public virtual string SignRequest(string requestUrl, string requestData, string otherHeaders)
		    {
			      if (otherHeaders != null)
			      {
				        SetOtherHeaders(otherHeaders);
			      }
			      if (requestData != null && ((SynchronizedComponent)this).GetLength(requestData) > 0)
			      {
				        if (!SignCustomRequest)
				        {
					          throw new TlsException(601, "This component only supports GETs. You cannot use this method to PUT custom requests containing RequestData.");
				        }
				        Post(requestData);
				        // Falls back to SetThreadCulture unless RequestMethod is set and names a
				        // method DispatchRequest handles.
				        if (!(RequestMethod.I() != 0 && this.DispatchRequest(RequestMethod, requestUrl)))
				        {
					          ((HttpRequestEngine)this).SetThreadCulture(requestUrl);
				        }
			      }
			      else
			      {
				        LogBuilder target = new LogBuilder();
				        target.K(requestUrl);
				        // A URL already carrying "Signature=" is sent without being signed again.
				        if (target.c("Signature=") == -1 && SignCustomRequest)
				        {
					          if (SignatureVersion.g("4"))
					          {
						            return SignV4Request(requestUrl);
					          }
					          return SignV2Request(requestUrl);
				        }
				        // Same fallback pattern as the request-data path, but the default here is
				        // Get.
				        if (!(RequestMethod.I() != 0 && this.DispatchRequest(RequestMethod, requestUrl)))
				        {
					          Get(requestUrl);
				        }
			      }
			      return StringUtil.fw(GetTransferredData());
		    }
		    /// <summary>
		    /// The part of requestUrl before the first '?' becomes the url field, and each
		    /// '&amp;'-separated pair after it is split on '=' and added to Signer, skipping pairs
		    /// whose name or value is empty. GetIncludeIv then sends the signed GET to url, so the
		    /// original query reaches the server only through Signer's parameters.
		    /// </summary>
		    private string SignV2Request(string requestUrl)
		    {
			      this.GetOaepParams();
			      LogBuilder baseUrl = new LogBuilder();
			      LogBuilder query = new LogBuilder();
			      baseUrl.K(requestUrl);
			      query.K(requestUrl);
			      int index = baseUrl.c("?");
			      if (index > -1)
			      {
				        query.r(index + 1);
				        baseUrl.y(0, index);
			      }
			      StringTokenizer pairs = new StringTokenizer();
			      SetHost2(baseUrl.J());
			      pairs.Initialize(query.J(), "&");
			      while (pairs.HasMoreTokens())
			      {
				        StringTokenizer pair = new StringTokenizer();
				        pair.Initialize(pairs.ReadToken(), "=");
				        string name = pair.NextToken();
				        string value = pair.NextToken();
				        if (((SynchronizedComponent)this).GetLength(name) != 0 && ((SynchronizedComponent)this).GetLength(value) != 0)
				        {
					          Signer.AddParameter(name, value);
				        }
			      }
			      GetIncludeIv();
			      return StringUtil.fw(GetTransferredData());
		    }
		    /// <summary>
		    /// Builds a Version 4 GET. It clears both list pairs so nothing from an earlier request
		    /// is signed, resets verb and path, loads the query into queryNames and queryValues
		    /// through Head, moves the text after the host's first '/' into path, and trims url to
		    /// scheme, host and '/'. Then it adds headers, signs and sends through
		    /// UsesCustomEventQueue, returning the body.
		    /// </summary>
		    private string SignV4Request(string requestUrl)
		    {
			      this.GetIncludeCertChainClient();
			      this.ClearHeaders();
			      this.SetVerb("GET");
			      this.SetPath("");
			      LogBuilder baseUrl = new LogBuilder();
			      LogBuilder query = new LogBuilder();
			      LogBuilder rest = new LogBuilder();
			      baseUrl.K(requestUrl);
			      int index = baseUrl.c("?");
			      // A '?' that is the last character leaves the query empty, and Head is not
			      // called.
			      if (index > -1 && index + 1 < baseUrl.I())
			      {
				        query.K(baseUrl.pe(index + 1));
				        baseUrl.y(0, index);
			      }
			      if (query.I() > 0)
			      {
				        Head(query.J());
			      }
			      index = baseUrl.c("://");
			      if (index > 0)
			      {
				        int hostStart = index + 3;
				        rest.K(baseUrl.pe(hostStart));
				        index = rest.c("/");
				        if (index > 0 && index + 1 < rest.I())
				        {
					          rest.r(index + 1);
					          this.SetPath(rest.J());
					          baseUrl.y(0, hostStart + index + 1);
				        }
			      }
			      SetHost2(baseUrl.J());
			      LogBuilder payload = new LogBuilder();
			      LogBuilder payloadHash = new LogBuilder();
			      LogBuilder versionHeader = new LogBuilder();
			      LogBuilder extraHeaders = new LogBuilder();
			      // The header name is "x-amz-", the service name and "-version", with the API
			      // version as value; ComputeSignature looks for this same name through HasHeader
			      // so it is not added twice.
			      versionHeader.W("x-amz-");
			      versionHeader.W(this.GetRecordFile());
			      versionHeader.W("-version");
			      this.AddHeader2(versionHeader.J(), ApiVersion());
			      // payload is always empty here, so the hash is that of an empty body, encoded in
			      // lowercase hex by Sha256Hash.
			      Sha256Hash(payload, payloadHash);
			      this.AddHeader2("x-amz-content-sha256", payloadHash.J());
			      // Headers set through SetOtherHeaders are split into the signed lists, and the
			      // setting is emptied, so they are covered by SignedHeaders.
			      extraHeaders.K(GetOtherHeaders());
			      SetOtherHeaders("");
			      if (extraHeaders.I() > 0)
			      {
				        StringList names = new StringList();
				        StringList values = new StringList();
				        this.SplitHeaders(extraHeaders.J(), names, values);
				        for (int n = 0; n < names.GetCount(); n++)
				        {
					          this.AddHeader2(names.GetItemText(n), values.GetItemText(n));
				        }
			      }
			      // Signing must follow every AddHeader2 call above, since ComputeSignature reads
			      // headerNames as it stands; UsesCustomEventQueue then sends with the
			      // Authorization header in place.
			      this.SignPayload(payloadHash.J());
			      UsesCustomEventQueue();
			      return StringUtil.fw(GetTransferredData());
		    }
		    /// <summary>
		    /// Splits a query on '&amp;' and then '=' and passes each pair with a non-empty name to
		    /// queryNames and queryValues, one call each. It hides the engine's Head, which
		    /// SendRequest and DispatchRequest reach through a cast.
		    /// </summary>
		    protected internal void Head(string query)
		    {
			      StringTokenizer pairs = new StringTokenizer();
			      pairs.Initialize(query, "&");
			      while (pairs.HasMoreTokens())
			      {
				        StringTokenizer pair = new StringTokenizer();
				        pair.Initialize(pairs.ReadToken(), "=");
				        string name = pair.NextToken();
				        string value = pair.NextToken();
				        if (((SynchronizedComponent)this).GetLength(name) != 0)
				        {
					          this.queryNames.RemoveItem(name);
					          queryValues.RemoveItem(value);
				        }
			      }
		    }
		    /// <summary>
		    /// Splits a CRLF-separated header block into lines, with empty lines dropped by
		    /// SplitInto, then cuts each line around the ':' position found by z. When z returns -1
		    /// the whole line is passed as both name and value. Always returns 0.
		    /// </summary>
		    protected internal int SplitHeaders(string headers, StringList names, StringList values)
		    {
			      StringList lines = new StringList();
			      LogBuilder name = new LogBuilder();
			      LogBuilder value = new LogBuilder();
			      SplitInto(headers, "\r\n", lines);
			      for (int n = 0; n < lines.GetCount(); n++)
			      {
				        name.K(lines.GetItemText(n));
				        value.K(lines.GetItemText(n));
				        int colon = name.z(':');
				        if (colon != -1)
				        {
					          name.y(0, colon);
					          value.r(colon + 1);
					          name.t();
					          value.t();
				        }
				        names.RemoveItem(name.J());
				        values.RemoveItem(value.J());
			      }
			      return 0;
		    }
		    /// <summary>
		    /// Empties list first, then passes on each piece of text that StringUtil.z returns for
		    /// separator, skipping zero-length pieces.
		    /// </summary>
		    public static void SplitInto(string text, string separator, StringList list)
		    {
			      list.ClearAll();
			      string[] parts = StringUtil.z(text, separator);
			      for (int n = 0; n < parts.Length; n++)
			      {
				        if (parts[n].Length > 0)
				        {
					          list.RemoveItem(parts[n]);
				        }
			      }
		    }
		    /// <summary>
		    /// Returns true after sending for DELETE, GET, HEAD, POST or PUT; any other method,
		    /// MOVE included, sends nothing and returns false so the caller picks its own fallback.
		    /// </summary>
		    public bool DispatchRequest(LogBuilder method, string requestUrl)
		    {
			      if (method.g("DELETE"))
			      {
				        Patch(requestUrl);
				        return true;
			      }
			      if (method.g("GET"))
			      {
				        Get(requestUrl);
				        return true;
			      }
			      if (method.g("HEAD"))
			      {
				        ((HttpRequestEngine)this).Head(requestUrl);
				        return true;
			      }
			      if (method.g("POST"))
			      {
				        ((HttpRequestEngine)this).Post(requestUrl);
				        return true;
			      }
			      if (method.g("PUT"))
			      {
				        ((HttpRequestEngine)this).SetThreadCulture(requestUrl);
				        return true;
			      }
			      return false;
		    }
		    /// <summary>
		    /// For each named setting, a true setting.Q() returns the current value and otherwise
		    /// the new value is stored and "" returned. Names not handled here go to
		    /// base.ApplyConfig, as does a TransferredHeaders call whose Q() is false.
		    /// </summary>
		    protected internal override string ApplyConfig(ConfigReader setting)
		    {
			      if (setting.c("TransferredData"))
			      {
				        if (setting.Q())
				        {
					          return StringUtil.fw(GetTransferredData());
				        }
				        return "";
			      }
			      if (setting.c("TransferredHeaders"))
			      {
				        if (setting.Q())
				        {
					          return GetTransferredHeaders();
				        }
			      }
			      else
			      {
				        if (setting.c("SignCustomRequest"))
				        {
					          if (setting.Q())
					          {
						            return SignCustomRequest ? "True" : "False";
					          }
					          SignCustomRequest = setting.c();
					          return "";
				        }
				        if (setting.c("APIVersion"))
				        {
					          if (setting.Q())
					          {
						            return apiVersion.J();
					          }
					          apiVersion.K(setting.O());
					          return "";
				        }
				        // SentHeaders and FullRequest throw unless request recording is on,
				        // whether the call reads or writes.
				        if (setting.c("SentHeaders"))
				        {
					          if (!IsRequestRecording())
					          {
						            throw new TlsException(601, "You must set TransferredRequest to On first.");
					          }
					          if (setting.Q())
					          {
						            return StringUtil.fL(SentRequest);
					          }
					          return "";
				        }
				        if (setting.c("HTTPMethod"))
				        {
					          if (setting.Q())
					          {
						            return RequestMethod.J();
					          }
					          RequestMethod.K(setting.O());
					          return "";
				        }
				        if (setting.c("FullRequest"))
				        {
					          if (!IsRequestRecording())
					          {
						            throw new TlsException(601, "You must set TransferredRequest to On first.");
					          }
					          if (setting.Q())
					          {
						            return StringUtil.fL(SentRequest) + StringUtil.fL(RequestRecorder.c());
					          }
					          return "";
				        }
				        // FullResponse joins the status line, CRLF, the received headers, CRLF and
				        // the body text.
				        if (setting.c("FullResponse"))
				        {
					          if (setting.Q())
					          {
						            string[] parts = new string[5];
						            parts[0] = this.GetStatusLine();
						            parts[1] = "\r\n";
						            parts[2] = GetTransferredHeaders();
						            parts[3] = "\r\n";
						            parts[4] = StringUtil.fw(GetTransferredData());
						            return string.Concat(parts);
					          }
					          return "";
				        }
				        if (setting.c("URL"))
				        {
					          if (setting.Q())
					          {
						            return this.GetForceDisconnect();
					          }
					          SetHost2(setting.O());
					          return "";
				        }
				        if (setting.c("SignatureVersion"))
				        {
					          if (setting.Q())
					          {
						            return SignatureVersion.J();
					          }
					          SignatureVersion.K(setting.L());
					          return "";
				        }
				        // Writing Region also rebuilds url from service and region through
				        // SetDestinationPath and UpdateUrl, replacing any URL set earlier, so a
				        // custom URL must be set after Region.
				        if (setting.c("Region"))
				        {
					          if (setting.Q())
					          {
						            return GetSingleLineMode();
					          }
					          this.SetDestinationPath(setting.O());
					          return "";
				        }
				        if (setting.c("NameOnlyQueryParams"))
				        {
					          if (setting.Q())
					          {
						            return nameOnlyQueryParams.J();
					          }
					          nameOnlyQueryParams.K(setting.O());
					          return "";
				        }
			      }
			      return base.ApplyConfig(setting);
		    }
		    /// <summary>
		    /// Returns the service name that builds the Version 4 version header name, the
		    /// credential scope and the UpdateUrl host.
		    /// </summary>
		    public string GetRecordFile()
		    {
			      return this.serviceName.J();
		    }
		    /// <summary>
		    /// Returns the region used in the credential scope, the key chain and UpdateUrl.
		    /// </summary>
		    public string GetSingleLineMode()
		    {
			      return region.J();
		    }
		    /// <summary>
		    /// Returns the request path that SignV4Request extracts; it follows '/' in the
		    /// canonical request and url in the sent URL.
		    /// </summary>
		    public string GetCharsetMode()
		    {
			      return path.J();
		    }
		    /// <summary>
		    /// Returns the verb that opens the canonical request and that UsesCustomEventQueue
		    /// sends with.
		    /// </summary>
		    public string GetSynchronizeEvents()
		    {
			      return this.verb.J();
		    }
		    /// <summary>
		    /// Each call rebuilds url through UpdateUrl, so service and region must both be set
		    /// before the generated URL is complete.
		    /// </summary>
		    public void SetServiceName(string value)
		    {
			      this.serviceName.K(value);
			      this.serviceName.W();
			      UpdateUrl();
		    }
		    public void SetDestinationPath(string value)
		    {
			      region.K(value);
			      UpdateUrl();
		    }
		    public void SetPath(string value)
		    {
			      path.K(value);
		    }
		    public void SetVerb(string value)
		    {
			      this.verb.K(value);
		    }
		    public void UsesCustomEventQueue()
		    {
			      LogBuilder target = new LogBuilder();
			      StringList nameOnly = new StringList();
			      target.W(this.GetForceDisconnect());
			      target.W(GetCharsetMode());
			      SplitInto(nameOnlyQueryParams.J(), ",", nameOnly);
			      if (this.queryNames.GetCount() > 0)
			      {
				        target.W("?");
				        for (int n = 0; n < this.queryNames.GetCount(); n++)
				        {
					          if (n > 0)
					          {
						            target.W("&");
					          }
					          target.W(this.queryNames.GetItemText(n));
					          if (nameOnly.IndexOfItem(this.queryNames.GetItemText(n)) == -1)
					          {
						            target.B('=');
						            target.W(queryValues.GetItemText(n));
					          }
				        }
			      }
			      SendRequest(GetSynchronizeEvents(), false, false, target.J());
		    }
		    /// <summary>
		    /// Linear search of headerNames in which a CompareStrings result of 0 counts as a
		    /// match.
		    /// </summary>
		    private bool HasHeader(string name)
		    {
			      for (int n = 0; n < headerNames.GetCount(); n++)
			      {
				        if (this.CompareStrings(headerNames.GetItemText(n), name) == 0)
				        {
					          return true;
				        }
			      }
			      return false;
		    }
		    /// <summary>
		    /// Reads the Content-Type of the received headers through GetHeader and checks it for
		    /// "/json"; IsXmlResponse does the same for "/xml".
		    /// </summary>
		    private bool IsJsonResponse()
		    {
			      LogBuilder contentType = new LogBuilder();
			      GetHeader("Content-Type", contentType);
			      return contentType.pp("/json");
		    }
		    private bool IsXmlResponse()
		    {
			      LogBuilder contentType = new LogBuilder();
			      GetHeader("Content-Type", contentType);
			      return contentType.pp("/xml");
		    }
		    /// <summary>
		    /// Rebuilds url as scheme, service, '.', region and ".amazonaws.com/", so service "s"
		    /// and region "r" give "s.r.amazonaws.com/" after the scheme; useHttps chooses the
		    /// scheme.
		    /// </summary>
		    private void UpdateUrl()
		    {
			      LogBuilder target = new LogBuilder();
			      target.W(useHttps ? "https://" : "http://");
			      target.W(this.serviceName.J());
			      target.W(".");
			      target.W(region.J());
			      target.W(".amazonaws.com/");
			      SetHost2(target.J());
		    }
		    /// <summary>
		    /// Takes the host from url: the text after "://", cut before the next '/'. Both tests
		    /// use &gt; 0, so a URL whose first character is '/' is not cut there. ComputeSignature
		    /// signs the result as the host header.
		    /// </summary>
		    protected internal void AppendHost(LogBuilder target)
		    {
			      LogBuilder host = new LogBuilder();
			      host.K(this.GetForceDisconnect());
			      int schemeEnd = host.c("://");
			      if (schemeEnd > 0)
			      {
				        host.r(schemeEnd + 3);
			      }
			      int pathStart = host.c("/");
			      if (pathStart > 0)
			      {
				        host.y(0, pathStart);
			      }
			      target.W(host.J());
		    }
		    /// <summary>
		    /// Orders queryNames in place with QuerySigner.CompareOrdinalStrings, swapping values
		    /// alongside their names, then writes the pairs and a newline. Because the sort changes
		    /// the shared lists, UsesCustomEventQueue later sends the query in this same order:
		    /// names [b, a] with values [2, 1] become "a=1&amp;b=2".
		    /// </summary>
		    private void AppendSortedQuery(LogBuilder target)
		    {
			      LogBuilder firstName = new LogBuilder();
			      LogBuilder secondName = new LogBuilder();
			      LogBuilder firstValue = new LogBuilder();
			      LogBuilder secondValue = new LogBuilder();
			      for (int first = 0; first < this.queryNames.GetCount() - 1; first++)
			      {
				        for (int second = first + 1; second < this.queryNames.GetCount(); second++)
				        {
					          firstName.K(this.queryNames.GetItemText(first));
					          firstValue.K(queryValues.GetItemText(first));
					          secondName.K(this.queryNames.GetItemText(second));
					          secondValue.K(queryValues.GetItemText(second));
					          if (QuerySigner.CompareOrdinalStrings(firstName.J(), secondName.J()) > 0)
					          {
						            this.queryNames.SetItem(first, secondName.J());
						            this.queryNames.SetItem(second, firstName.J());
						            queryValues.SetItem(first, secondValue.J());
						            queryValues.SetItem(second, firstValue.J());
					          }
				        }
			      }
			      AppendQuery(target);
			      target.W("\n");
		    }
		    /// <summary>
		    /// Always writes "=value", even for names that UsesCustomEventQueue writes without one.
		    /// </summary>
		    protected internal void AppendQuery(LogBuilder target)
		    {
			      for (int n = 0; n < this.queryNames.GetCount(); n++)
			      {
				        if (n > 0)
				        {
					          target.W("&");
				        }
				        target.W(this.queryNames.GetItemText(n));
				        target.W("=");
				        target.W(queryValues.GetItemText(n));
			      }
		    }
		    /// <summary>
		    /// Same pairwise exchange ordering as AppendSortedQuery, applied to the local header
		    /// copies in ComputeSignature.
		    /// </summary>
		    private void SortPairs(StringList names, StringList values)
		    {
			      LogBuilder firstName = new LogBuilder();
			      LogBuilder secondName = new LogBuilder();
			      LogBuilder firstValue = new LogBuilder();
			      LogBuilder secondValue = new LogBuilder();
			      for (int first = 0; first < names.GetCount() - 1; first++)
			      {
				        for (int second = first + 1; second < names.GetCount(); second++)
				        {
					          firstName.K(names.GetItemText(first));
					          secondName.K(names.GetItemText(second));
					          firstValue.K(values.GetItemText(first));
					          secondValue.K(values.GetItemText(second));
					          if (QuerySigner.CompareOrdinalStrings(firstName.J(), secondName.J()) > 0)
					          {
						            names.SetItem(first, secondName.J());
						            names.SetItem(second, firstName.J());
						            values.SetItem(first, secondValue.J());
						            values.SetItem(second, firstValue.J());
					          }
				        }
			      }
		    }
		    /// <summary>
		    /// Joins header names with ';', e.g. "date;host" for two names.
		    /// </summary>
		    private void AppendSignedHeaders(LogBuilder target, StringList names)
		    {
			      for (int n = 0; n < names.GetCount(); n++)
			      {
				        if (n > 0)
				        {
					          target.W(";");
				        }
				        target.W(names.GetItemText(n));
			      }
		    }
		    /// <summary>
		    /// Writes one "name:value" line per header, each ending in "\n".
		    /// </summary>
		    private void AppendCanonicalHeaders(LogBuilder target, StringList names, StringList values)
		    {
			      for (int n = 0; n < names.GetCount(); n++)
			      {
				        target.W(names.GetItemText(n));
				        target.W(":");
				        target.W(values.GetItemText(n));
				        target.W("\n");
			      }
		    }
		    /// <summary>
		    /// Empties both query lists; SignV4Request calls it before Head refills them.
		    /// </summary>
		    protected internal void GetIncludeCertChainClient()
		    {
			      this.queryNames.ClearAll();
			      queryValues.ClearAll();
		    }
		    /// <summary>
		    /// Empties both header lists; SignV4Request calls it so the Authorization, Date and
		    /// other headers of an earlier request are not resent.
		    /// </summary>
		    protected internal void ClearHeaders()
		    {
			      headerNames.ClearAll();
			      headerValues.ClearAll();
		    }
		    /// <summary>
		    /// Makes one call on each list so a header's name and value share an index.
		    /// </summary>
		    protected internal void AddHeader2(string name, string value)
		    {
			      headerNames.RemoveItem(name);
			      headerValues.RemoveItem(value);
		    }
		    /// <summary>
		    /// Searches the received headers for the name followed by ": " and hands value the text
		    /// up to the next CRLF. value is left as the caller passed it when the prefix is absent
		    /// or no CRLF lies past start.
		    /// </summary>
		    protected internal void GetHeader(string name, LogBuilder value)
		    {
			      LogBuilder prefix = new LogBuilder();
			      LogBuilder headers = new LogBuilder();
			      prefix.K(name);
			      prefix.W(": ");
			      headers.K(GetTransferredHeaders());
			      int start = headers.c(prefix.J());
			      if (start >= 0)
			      {
				        start += prefix.I();
				        int end = headers.K("\r\n", start);
				        if (end > start)
				        {
					          headers.y(start, end);
					          value.K(headers.J());
				        }
			      }
		    }
		    /// <summary>
		    /// Passes true so the "%2F" replacement step on the canonical path runs.
		    /// </summary>
		    protected internal void SignPayload(string payloadHash)
		    {
			      ComputeSignature(payloadHash, true);
		    }
		    /// <summary>
		    /// Adds Date, x-amz-date and, when missing, the version header. It then builds the
		    /// canonical request: verb, "/" plus path, the sorted query, the header lines, a blank
		    /// line, the signed header names and the payload hash. From that comes the string to
		    /// sign, then an HMAC-SHA256 key chain, and finally the Authorization header, which is
		    /// added last so it is not part of its own signature.
		    /// </summary>
		    protected internal void ComputeSignature(string payloadHash, bool decodeSlashes)
		    {
			      LogBuilder authorization = new LogBuilder();
			      LogBuilder dateHeader = new LogBuilder();
			      LogBuilder amzDate = new LogBuilder();
			      LogBuilder versionHeader = new LogBuilder();
			      LogBuilder signedHeaders = new LogBuilder();
			      LogBuilder host = new LogBuilder();
			      QuerySigner.WriteTimestamps(dateHeader, amzDate);
			      this.AddHeader2("Date", dateHeader.J());
			      this.AddHeader2("x-amz-date", amzDate.J());
			      versionHeader.K("x-amz-");
			      versionHeader.W(this.serviceName.J());
			      versionHeader.W("-version");
			      if (!this.HasHeader(versionHeader.J()))
			      {
				        this.AddHeader2(versionHeader.J(), ApiVersion());
			      }
			      StringList names = new StringList();
			      StringList values = new StringList();
			      LogBuilder lowerName = new LogBuilder();
			      // Headers are copied into local lists so that sorting leaves headerNames and
			      // headerValues, which WriteExtraHeaders sends, in their added order.
			      for (int n = 0; n < headerNames.GetCount(); n++)
			      {
				        lowerName.K(headerNames.GetItemText(n));
				        lowerName.W();
				        names.RemoveItem(lowerName.J());
				        values.RemoveItem(headerValues.GetItemText(n));
			      }
			      this.AppendHost(host);
			      // host is signed from url but only added to the local lists, not to headerNames.
			      names.RemoveItem("host");
			      values.RemoveItem(host.J());
			      SortPairs(names, values);
			      AppendSignedHeaders(signedHeaders, names);
			      LogBuilder canonical = new LogBuilder();
			      LogBuilder canonicalPath = new LogBuilder();
			      canonical.W(GetSynchronizeEvents());
			      canonical.W("\n/");
			      canonicalPath.K(GetCharsetMode());
			      if (decodeSlashes)
			      {
				        canonicalPath.t("%2F", "/");
			      }
			      canonical.W(canonicalPath.J());
			      canonical.W("\n");
			      AppendSortedQuery(canonical);
			      this.AppendCanonicalHeaders(canonical, names, values);
			      canonical.W("\n");
			      canonical.W(signedHeaders.J());
			      canonical.W("\n");
			      canonical.W(payloadHash);
			      LogBuilder stringToSign = new LogBuilder();
			      stringToSign.W("AWS4-HMAC-SHA256\n");
			      stringToSign.W(amzDate.J());
			      stringToSign.W("\n");
			      LogBuilder scope = new LogBuilder();
			      LogBuilder date = new LogBuilder();
			      // y receives 0 and 8 on a copy of amzDate; that date part starts the scope and
			      // is the first HMAC input.
			      date.K(amzDate.J());
			      date.y(0, 8);
			      scope.K(date.J());
			      scope.W("/");
			      scope.W(region.J());
			      scope.W("/");
			      scope.W(this.serviceName.J());
			      scope.W("/aws4_request");
			      stringToSign.W(scope.J());
			      stringToSign.W("\n");
			      LogBuilder canonicalHash = new LogBuilder();
			      Sha256Hash(canonical, canonicalHash);
			      stringToSign.W(canonicalHash.J());
			      // Each HMAC output becomes the key for the next step: "AWS4" plus the secret
			      // over the date, then region, service and "aws4_request", and that last key
			      // signs stringToSign.
			      LogBuilder key = new LogBuilder();
			      LogBuilder digest = new LogBuilder();
			      key.W("AWS4");
			      key.W(GetError());
			      ComputeHmac(key, date.J(), digest);
			      key.O(digest.J(), digest.I());
			      ComputeHmac(key, region.J(), digest);
			      key.O(digest.J(), digest.I());
			      ComputeHmac(key, this.serviceName.J(), digest);
			      key.O(digest.J(), digest.I());
			      ComputeHmac(key, "aws4_request", digest);
			      key.O(digest.J(), digest.I());
			      ComputeHmac(key, stringToSign.J(), digest);
			      LogBuilder signature = new LogBuilder();
			      // The final signature is written in lowercase hex.
			      HexEncode(digest, signature);
			      authorization.K("AWS4-HMAC-SHA256 Credential=");
			      authorization.W(this.IsWindowsPlatform());
			      authorization.W("/");
			      authorization.W(scope.J());
			      authorization.W(",SignedHeaders=");
			      authorization.W(signedHeaders.J());
			      authorization.W(",Signature=");
			      authorization.W(signature.J());
			      this.AddHeader2("Authorization", authorization.J());
		    }
		    /// <summary>
		    /// key is copied into keyCopy before Signer runs, so ComputeSignature can reuse the
		    /// same key builder and refill it from digest between steps.
		    /// </summary>
		    protected internal void ComputeHmac(LogBuilder key, string data, LogBuilder result)
		    {
			      LogBuilder keyCopy = new LogBuilder();
			      LogBuilder message = new LogBuilder();
			      keyCopy.O(key.J(), key.I());
			      message.K(data);
			      result.Q();
			      Signer.ComputeHmacCore(keyCopy, message, "SHA-256", result, false);
		    }
		    /// <summary>
		    /// Hashes through Hash with format 0, then hex-encodes the digest into result; used for
		    /// the payload hash and the canonical request hash.
		    /// </summary>
		    protected internal void Sha256Hash(LogBuilder data, LogBuilder result)
		    {
			      LogBuilder raw = new LogBuilder();
			      Hash(data, "sha-256", 0, raw);
			      result.Q();
			      HexEncode(raw, result);
		    }
		    private void HexEncode(LogBuilder data, LogBuilder result)
		    {
			      byte[] bytes = StringUtil.fR(data.J());
			      result.W(Utilities.GetEncodedString(Utilities.EncodeHex(bytes, false), "ISO8859-1"));
		    }
		    /// <summary>
		    /// format selects what is stored: 0 passes the digest to result.I, 1 stores its Base64
		    /// text, 2 passes it to result.z, and any other value stores nothing. A failure in
		    /// CryptoUtil becomes TlsException 601 naming the algorithm.
		    /// </summary>
		    protected internal void Hash(LogBuilder data, string algorithm, int format, LogBuilder result)
		    {
			      byte[] input = StringUtil.fR(data.J());
			      byte[] digest = new byte[0];
			      try
			      {
				        digest = CryptoUtil.ComputeHashOf(algorithm, input);
			      }
			      catch (Exception)
			      {
				        throw new TlsException(601, "Error when using hashing data with hash method '" + algorithm + "'.");
			      }
			      result.Q();
			      if (format == 0)
			      {
				        result.I(digest);
			      }
			      else if (format == 1)
			      {
				        LogBuilder raw = new LogBuilder();
				        raw.I(digest);
				        Base64Encode(raw, result);
			      }
			      else if (format == 2)
			      {
				        result.z(digest, digest.Length);
			      }
		    }
		    /// <summary>
		    /// Hash uses this for format 1, appending the Base64 of data's bytes as US-ASCII text.
		    /// </summary>
		    protected internal void Base64Encode(LogBuilder data, LogBuilder result)
		    {
			      byte[] bytes = StringUtil.fR(data.J());
			      byte[] encoded = Base64Codec.A(bytes, false);
			      result.W(StringUtil.Mv(encoded, "US-ASCII"));
		    }
		    /// <summary>
		    /// Emits every headerNames and headerValues pair as name, ": ", value and "\r\n", in
		    /// the order added, including the Date, x-amz-date and Authorization headers from
		    /// ComputeSignature.
		    /// </summary>
		    protected internal override void WriteExtraHeaders(TextBuilder2 output)
		    {
			      for (int n = 0; n < headerNames.GetCount(); n++)
			      {
				        output.RY(headerNames.GetItemText(n));
				        output.RY(": ");
				        output.RY(headerValues.GetItemText(n));
				        output.RY("\r\n");
			      }
		    }
	  }
}
