/*
 * Holds the settings of one HTTP request in protected fields and exposes them through getters and
 * setters, while subclasses do the actual transfer. A caller sets the URL, headers, query
 * parameters, form fields or a file path, then calls a verb method. Each verb method stores the
 * method name, calls the subclass's Prepare and returns ReadResponseText. Because HttpMethod, and
 * Url in the URL overloads, are written before Prepare runs, Prepare can read all request state
 * from the fields. Reset clears the per-request collections so one instance can be reused.
 * BuildPayload and BuildQueryString turn form fields into a name=value string.
 */
namespace RedshiftProvider {
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Base implementation of Request class.
    /// </summary>
    internal abstract class HttpRequestBase : IPropertyBag {
        protected internal IScriptContext Handler;

        /// <summary>
        /// Subclasses implement this to act on the fields set so far. Every verb method calls it
        /// after assigning HttpMethod and before ReadResponseText, so it sees the method name and,
        /// in the URL overloads, the new Url.
        /// </summary>
        protected internal abstract void Prepare();

        public abstract void AddField(string name, string value);

        public abstract string GetRedirectUrl();

        public abstract string GetRawHeaders();

        public abstract int GetStatusCode();

        public abstract string GetResponseCharset();

        /// <summary>
        /// Whatever this returns is what every verb method hands back to its caller, Head included;
        /// status and headers have their own abstract getters.
        /// </summary>
        public abstract string ReadResponseText();

        public abstract byte[] ReadResponseBytes();

        public abstract Stream ReadResponseStream();

        protected internal string Url = null;
        /// <summary>
        /// Reset replaces Headers, QueryParameters and FormFields with new empty dictionaries, but
        /// leaves Files and Cookies as they are.
        /// </summary>
        protected internal ObjectDictionary Headers = new ObjectDictionary();
        protected internal string[] Keys = null;
        protected internal string[] Values = null;
        protected internal string[] Segments = null;
        protected internal string ContentType = null;
        protected internal string Accept = null;
        protected internal string UserAgent = "";
        protected internal string Payload = "";
        protected internal string Query = "";
        protected internal string Fragment = "";
        protected internal string Referer = null;
        protected internal string Chunked = "false";
        /// <summary>
        /// Retries and MaxRedirects start at -1, and their setters store any integer unchanged with
        /// no range check.
        /// </summary>
        protected internal int Retries = -1;
        protected internal string Host = null;
        protected internal string Authorization = null;
        protected internal string Language = null;
        protected internal string CacheControl = null;
        protected internal string AcceptEncoding = "auto";
        protected internal string Connection = null;
        protected internal int MaxRedirects = -1;
        protected internal string Proxy = null;
        protected internal string Expect = null;
        protected internal string IfNoneMatch = null;
        protected internal ObjectDictionary QueryParameters = new ObjectDictionary();
        /// <summary>
        /// Set through SetTimeout, whose parameter is named seconds; nothing rejects zero or
        /// negative values.
        /// </summary>
        protected internal int Timeout = 60;
        protected internal string RequestBody = null;
        protected internal string FilePath = null;
        protected internal string Data = null;
        protected internal string HttpMethod = null;
        protected internal string ResponseText = null;
        protected internal byte[] UploadBytes = null;
        /// <summary>
        /// FollowRedirects defaults to true and is kept apart from MaxRedirects, which stays at -1
        /// unless set.
        /// </summary>
        protected internal bool FollowRedirects = true;
        protected internal ObjectDictionary Files = new ObjectDictionary();
        protected internal ObjectDictionary Cookies = new ObjectDictionary();
        /// <summary>
        /// PostBytes and RawResponse start as empty arrays rather than null.
        /// </summary>
        protected internal byte[] PostBytes = new byte[0];
        protected internal byte[] RawResponse = new byte[0];
        protected internal ObjectDictionary FormFields = new ObjectDictionary();
        protected internal string ResponseFile = null;
        protected internal byte[] CachedBytes = null;
        /// <summary>
        /// SetProtocolVersion only ever stores "1.0" or "1.1" here and throws for anything else; a
        /// direct field write skips that check.
        /// </summary>
        protected internal string ProtocolVersion = "1.1";
        protected internal string UrlFormat = "URL";
        protected internal string Realm = null;
        protected internal bool KeepAlive = true;
        protected internal string Encoding = "utf-8";
        protected internal string Authority = null;
        protected internal string Boundary = "";
        protected internal string PostData = "";
        protected internal string Cookie = null;
        protected internal ConnectionOptions Callback = null;
        protected internal string Log = null;
        protected internal int Attempts = 1;
        protected internal string Nonce = null;
        protected internal string Opaque = null;
        protected internal bool Debug = false;

        public HttpRequestBase() {
        }

        /// <summary>
        /// Will generate a URL string with parameters in name=value&amp;name2=value format.
        /// </summary>
        protected internal string BuildQueryString(ObjectDictionary parameters) {
            // Keys are joined in the order GetKeys yields them, and "&" is written only when the
            // builder already holds text, so no separator leads the string. With keys a and b
            // holding 1 and 2, the result is a=, the RZ result for 1, &b=, then the RZ result for
            // 2. An empty dictionary gives an empty string.
            StringBuilder b = new StringBuilder();
            IBoxedValue i = parameters.GetKeys();
            while(i.HasNext()) {
                // Keys and values are cast to String, so a non-string entry throws
                // InvalidCastException. Only the value goes through StringHelper.RZ; the key is
                // appended as it is.
                String tmpKey = (String) i.Next();
                
                if (b.Length > 0) {
                    b.Append("&");
                }
                b.Append(tmpKey);
                b.Append("=");
                b.Append(StringHelper.RZ((String) parameters.GetValue(tmpKey)));
            }
            return b.ToString();
        }

        public void AddFormField(string name, string value) {
            FormFields.SetValue(name, value);
        }

        public void SetCallback(ConnectionOptions callback) {
            this.Callback = callback;
        }

        public void AddHeader(string name, string value) {
            Headers.SetValue(name, value);
        }

        /// <summary>
        /// Uses whatever Url is already set and, unlike Get(string), leaves Url untouched.
        /// </summary>
        public string Get() {
            this.HttpMethod = "get";
            Prepare();
            string str = ReadResponseText();
            return str;
        }
        /// <summary>
        /// Sets the URL for this request and performs a GET operation.
        /// </summary>
        public string Get(string URL) {
            // Url and HttpMethod must both be assigned before Prepare, because Prepare reads them
            // from the fields.
            this.Url = URL;
            this.HttpMethod = "get";
            Prepare();
            string str = ReadResponseText();
            return str;
        }

        /// <summary>
        /// Perform an HTTP POST operation on the configured URL.
        /// </summary>
        public string Post() {
            // Like the other parameterless verbs, this reuses the Url from SetUrl or from an
            // earlier verb call.
            this.HttpMethod = "post";
            Prepare();
            return ReadResponseText();
        }

        public string Post(string URL) {
            this.Url = URL;
            this.HttpMethod = "post";
            Prepare();
            return ReadResponseText();
        }

        /// <summary>
        /// Perform an HTTP PUT operation on the configured URL.
        /// </summary>
        public string Put() {
            this.HttpMethod = "put";
            Prepare();
            return ReadResponseText();
        }

        public string Put(string URL) {
            this.Url = URL;
            this.HttpMethod = "put";
            Prepare();
            return ReadResponseText();
        }

        /// <summary>
        /// Perform an HTTP DELETE operation on the configured URL.
        /// </summary>
        public string Delete() {
            this.HttpMethod = "delete";
            Prepare();
            return ReadResponseText();
        }

        public string Delete(string URL) {
            this.Url = URL;
            this.HttpMethod = "delete";
            Prepare();
            return ReadResponseText();
        }

        /// <summary>
        /// Perform an HTTP HEAD operation on the configured URL.
        /// </summary>
        public string Head() {
            // Returns ReadResponseText's result like the other verbs, so the caller gets a string
            // here as well.
            this.HttpMethod = "head";
            Prepare();

            string str = ReadResponseText();
            return str;
        }
        public string Head(string URL) {
            this.Url = URL;
            this.HttpMethod = "head";
            Prepare();

            string str = ReadResponseText();
            return str;
        }

        public string Upload(string URL) {
            this.Url = URL;
            // "upload" is stored as the method name in the same way as the verbs; how it is
            // carried out is left to Prepare.
            this.HttpMethod = "upload";
            Prepare();

            string str = ReadResponseText();
            return str;
        }

        public void Reset() {
            // Clears only headers, Keys, Values, query parameters, the file path and form fields.
            // Url, HttpMethod, cookies, files, body data and all scalar options survive, so a
            // reused instance keeps its target and settings.
            Headers = new ObjectDictionary();

            this.Keys = null;
            this.Values = null;

            QueryParameters = new ObjectDictionary();
            this.FilePath = null;
            this.FormFields = new ObjectDictionary();
        }

        public ObjectDictionary GetFiles() {
            return this.Files;
        }

        public ObjectDictionary GetCookies() {
            return this.Cookies;
        }

        public string GetBoundary() {
            return this.Boundary;
        }

        public string GetPostData() {
            return this.PostData;
        }

        public string GetProtocolVersion() {
            return this.ProtocolVersion;
        }

        public void SetProtocolVersion(string version) {
            // null falls back to "1.1" and "1" is normalised to "1.0". Matching is exact and
            // case-sensitive, so "2.0" or "1.1 " throws ProtocolVersionException and leaves the
            // current value unchanged.
            if (version == null) {
                this.ProtocolVersion = "1.1";
            }
            else if (version.Equals("1.0") || version.Equals("1")) {
                this.ProtocolVersion = "1.0";
            }
            else if (version.Equals("1.1")) {
                this.ProtocolVersion = "1.1";
            }
            else {
                throw (new ProtocolVersionException("Unknown HTTP Protocol version: " + version));
            }
        }

        public string GetUrl() {
            return this.Url;
        }

        public void SetUrl(string URL) {
            this.Url = URL;
        }

        /// <summary>
        /// Replaces the whole header dictionary and discards anything added earlier through
        /// AddHeader; later AddHeader calls write into the dictionary passed here.
        /// </summary>
        public void SetHeaders(ObjectDictionary headers) {
            this.Headers = headers;
        }

        public ObjectDictionary GetHeaders() {
            return this.Headers;
        }

        public string GetContentType() {
            return this.ContentType;
        }

        public void SetContentType(string contentType) {
            this.ContentType = contentType;
        }

        public string GetAccept() {
            return this.Accept;
        }

        public void SetAccept(string accept) {
            this.Accept = accept;
        }

        public string GetUserAgent() {
            return this.UserAgent;
        }

        public void SetUserAgent(string userAgent) {
            this.UserAgent = userAgent;
        }

        public string GetReferer() {
            return this.Referer;
        }

        public void SetReferer(string referer) {
            this.Referer = referer;
        }

        public void SetRetries(int retries) {
            this.Retries = retries;
        }

        public int GetRetries() {
            return this.Retries;
        }

        public void SetHost(string host) {
            this.Host = host;
        }

        public string GetHost() {
            return this.Host;
        }

        public void SetAuthorization(string authorization) {
            this.Authorization = authorization;
        }

        public string GetAuthorization() {
            return this.Authorization;
        }

        public void SetLanguage(string language) {
            this.Language = language;
        }

        public string GetLanguage() {
            return this.Language;
        }

        public void SetCacheControl(string cacheControl) {
            this.CacheControl = cacheControl;
        }

        public string GetCacheControl() {
            return this.CacheControl;
        }

        public void SetAcceptEncoding(string acceptEncoding) {
            this.AcceptEncoding = acceptEncoding;
        }

        public string GetAcceptEncoding() {
            return this.AcceptEncoding;
        }

        public void SetConnection(string connection) {
            this.Connection = connection;
        }

        public string GetConnection() {
            return this.Connection;
        }

        public void SetMaxRedirects(int maxRedirects) {
            this.MaxRedirects = maxRedirects;
        }

        public int GetMaxRedirects() {
            return this.MaxRedirects;
        }

        public void SetProxy(string proxy) {
            this.Proxy = proxy;
        }

        public string GetProxy() {
            return this.Proxy;
        }

        public void SetExpect(string expect) {
            this.Expect = expect;
        }

        public string GetExpect() {
            return this.Expect;
        }

        public string GetIfNoneMatch() {
            return this.IfNoneMatch;
        }

        public void SetIfNoneMatch(string ifNoneMatch) {
            this.IfNoneMatch = ifNoneMatch;
        }

        public ObjectDictionary GetQueryParameters() {
            return this.QueryParameters;
        }

        /// <summary>
        /// Later AddQueryParameter calls write into the dictionary given here rather than into the
        /// previous one.
        /// </summary>
        public void SetQueryParameters(ObjectDictionary parameters) {
            this.QueryParameters = parameters;
        }

        public void AddQueryParameter(string name, string value) {
            QueryParameters.SetValue(name, value);
        }

        public int GetTimeout() {
            return this.Timeout;
        }

        public void SetTimeout(int seconds) {
            this.Timeout = seconds;
        }

        public string GetRequestBody() {
            return this.RequestBody;
        }

        public string GetFilePath() {
            return this.FilePath;
        }

        public void SetFile(string path) {
            this.SetFilePath(path);
        }

        /// <summary>
        /// Returns the file path when one is set or no form fields exist; otherwise the form fields as a query string.
        /// </summary>
        public string BuildPayload() {
            // A non-empty FilePath wins over any form fields. When FilePath is null or empty and
            // there are no form fields, FilePath itself (null or "") is returned. Example:
            // FilePath null and a single field x=1 gives the BuildQueryString result for x.
            if ((FilePath != null && !FilePath.Equals("")) || FormFields.GetCount() <= 0) {
                return this.FilePath;
            }
            return BuildQueryString(FormFields);
        }

        public void SetFilePath(string path) {
            // When StringHelper.Ro(path) is true nothing is assigned, so the earlier FilePath
            // stays; this method never clears it.
            if (!StringHelper.Ro(path)) {
                if (path.StartsWith("file://")) {
                    this.FilePath = StringHelper.Q(StringUtil3.N(path, "file://".Length));
                }
                else {
                    this.FilePath = path;
                }
            }
        }

        /// <summary>
        /// Data is stored apart from RequestBody, PostData and FilePath, and BuildPayload does not
        /// read it.
        /// </summary>
        public void SetData(string data) {
            this.Data = data;
        }

        public string GetData() {
            return this.Data;
        }

        public bool GetFollowRedirects() {
            return this.FollowRedirects;
        }

        public void SetFollowRedirects(bool value) {
            this.FollowRedirects = value;
        }

        public string GetAuthority() {
            return this.Authority;
        }

        public void SetAuthority(string authority) {
            this.Authority = authority;
        }
    }
}
