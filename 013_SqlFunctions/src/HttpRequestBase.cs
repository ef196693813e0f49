/*
 * Holds the settings and response state of a single HTTP exchange and lets callers run it with one
 * call per verb. Callers fill the protected fields through the setters and the Add methods. A verb
 * method then records the method name (and optionally a body) and calls the abstract Send, then
 * returns ReadText. Subclasses implement Send and every response accessor, and they read the same
 * fields that the setters write. A single instance is therefore stateful and shared across calls:
 * values persist between requests until they are overwritten or cleared by Reset.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Net;

namespace SqlFunctions {
  /// <summary>
  /// Subclasses must read HttpMethod, RequestBody, Headers, Parameters and the other fields in
  /// Send. They must also fill ResponseHeaders and ResponseCookies, which this class only hands
  /// out.
  /// </summary>
  internal abstract class HttpRequestBase: IRecordReader {
    protected internal ISchemaEditor Session;
    /// <summary>
    /// Set by each WithBody verb and by SetRequestBody. No verb method or Reset clears it, so a
    /// plain Get after PostWithBody still finds the earlier body here.
    /// </summary>
    protected internal string RequestBody = null;
    protected internal PropertyMap Headers = new PropertyMap ();
    protected internal string[] AcceptTypes = null;
    protected internal string[] ExtraHeaders = null;
    protected internal string[] CookieNames = null;
    protected internal string UserAgent = null;
    protected internal string Referer = null;
    protected internal string Cookie = "";
    protected internal string AuthHeader = "";
    protected internal string Encoding = "";
    protected internal string Charset = "";
    protected internal string Host = null;
    /// <summary>
    /// Kept as a string, not a bool, with "false" as the default text.
    /// </summary>
    protected internal string Verbose = "false";
    /// <summary>
    /// Defaults to -1 and is separate from TimeoutSeconds, which defaults to 60; the two have
    /// independent accessors.
    /// </summary>
    protected internal int Timeout = -1;
    protected internal string ProxyHost = null;
    protected internal string ProxyUser = null;
    protected internal string ProxyPassword = null;
    protected internal string CertificatePath = null;
    protected internal string RequestMode = "auto";
    protected internal string ContentType = null;
    protected internal int MaxResponseSize = -1;
    protected internal string Boundary = null;
    /// <summary>
    /// Separate from Referer above; SetReferer and SetReferrer write different fields.
    /// </summary>
    protected internal string Referrer = null;
    protected internal string Origin = null;
    protected internal PropertyMap Parameters = new PropertyMap ();
    protected internal int TimeoutSeconds = 60;
    protected internal string DownloadPath = null;
    protected internal string ResolvedFilePath = null;
    protected internal string Tag = null;
    /// <summary>
    /// Holds a lowercase verb name such as "get" or "upload", written just before Send by the verb
    /// methods.
    /// </summary>
    protected internal string HttpMethod = null;
    protected internal string Payload = null;
    protected internal byte[] RawBody = null;
    protected internal bool FollowRedirects = true;
    protected internal PropertyMap ResponseHeaders = new PropertyMap ();
    protected internal PropertyMap ResponseCookies = new PropertyMap ();
    /// <summary>
    /// Zero-length arrays, so code reading them gets an empty body rather than null.
    /// </summary>
    protected internal byte[] EmptyBody = new byte[0x0];
    protected internal byte[] EmptyPayload = new byte[0x0];
    protected internal PropertyMap FormData = new PropertyMap ();
    protected internal string Url = null;
    protected internal byte[] ResponseBytes = null;
    /// <summary>
    /// Only "1.0" or "1.1" can be stored here through SetProtocolVersion.
    /// </summary>
    protected internal string ProtocolVersion = "1.1";
    protected internal string UrlScheme = "URL";
    protected internal string Realm = null;
    protected internal bool Pipelined = true;
    protected internal string TextEncoding = "utf-8";
    protected internal string Accept = null;
    protected internal string UserName = "";
    protected internal string Password = "";
    protected internal string Domain = null;
    protected internal IResultHandler Handler = null;
    protected internal string Nonce = null;
    protected internal int Retries = 1;
    protected internal string Scope = null;
    protected internal string Salt = null;
    protected internal bool Debug = false;
    protected internal abstract void Send ();
    public abstract void SetHeader (string m, string t);
    public abstract string GetResponseMediaType ();
    public abstract string GetRedirectUrl ();
    public abstract int GetStatusCode ();
    public abstract string GetStatusText ();
    public abstract string ReadText ();
    public abstract byte[] ReadBytes ();
    public abstract System.IO.Stream OpenResponseStream ();
    public HttpRequestBase() {}
    /// <summary>
    /// Joins every key of the map as key=value pairs separated by "&amp;". Keys are appended as
    /// they are and values go through Utilities.EncodeUrlQuotes; for example, keys a and b with
    /// values 1 and 2 give "a=1&amp;b=2" (before encoding). An empty map returns "".
    /// </summary>
    protected internal string BuildQueryString (PropertyMap m)
    {
      TextBuilder t = new TextBuilder ();
      IObjectHolder x = m.GetKeys ();
      // Walks the map's keys for as long as the holder's IsDirty reports true, taking one key per
      // pass from GetObject.
      while (x.IsDirty ()) {
        string y = (string)x.GetObject ();
        // The builder is empty only before the first pair, because each pass appends at least "=".
        // So "&" goes between pairs and never before the first or after the last.
        bool ab = t.GetLength () <= 0x0;
        if (!ab) {
          t.Append ("&");
        }
        t.Append (y);
        t.Append ("=");
        // Each value is cast to string, so a map value of another type throws InvalidCastException
        // here.
        t.Append (Utilities.EncodeUrlQuotes ((string)m.GetValue (y)));
      }
      {
        string aa = t.ToString ();
        return aa;
      }
    }
    public void AddFormField (string m, string t)
    {
      {
        FormData.ReplaceValue (m, t);
      }
    }
    public void SetHandler (IResultHandler m)
    {
      {
        Handler = m;
      }
    }
    public void AddHeader (string m, string t)
    {
      {
        Headers.ReplaceValue (m, t);
      }
    }
    /// <summary>
    /// Each verb method follows the same order: set HttpMethod, run Send, then read the reply as
    /// text. Send must come after the field writes because it reads them, and ReadText must follow
    /// Send.
    /// </summary>
    public string Get ()
    {
      {
        HttpMethod = "get";
        this.Send ();
        string m = ReadText ();
        return m;
      }
    }
    /// <summary>
    /// Stores the body before Send so the request carries it; the body stays in RequestBody for
    /// later calls.
    /// </summary>
    public string GetWithBody (string m)
    {
      {
        RequestBody = m;
        HttpMethod = "get";
        this.Send ();
        string t = ReadText ();
        return t;
      }
    }
    public string Post ()
    {
      {
        HttpMethod = "post";
        this.Send ();
        string m = ReadText ();
        return m;
      }
    }
    public string PostWithBody (string m)
    {
      {
        RequestBody = m;
        HttpMethod = "post";
        this.Send ();
        string t = ReadText ();
        return t;
      }
    }
    public string Put ()
    {
      {
        HttpMethod = "put";
        this.Send ();
        string m = ReadText ();
        return m;
      }
    }
    public string PutWithBody (string m)
    {
      {
        RequestBody = m;
        HttpMethod = "put";
        this.Send ();
        string t = ReadText ();
        return t;
      }
    }
    public string Delete ()
    {
      {
        HttpMethod = "delete";
        this.Send ();
        string m = ReadText ();
        return m;
      }
    }
    public string DeleteWithBody (string m)
    {
      {
        RequestBody = m;
        HttpMethod = "delete";
        this.Send ();
        string t = ReadText ();
        return t;
      }
    }
    /// <summary>
    /// Like the other verbs, it still returns ReadText after Send, so the result depends on what
    /// the subclass reads back for a head request.
    /// </summary>
    public string Head ()
    {
      {
        HttpMethod = "head";
        this.Send ();
        string m = ReadText ();
        return m;
      }
    }
    public string HeadWithBody (string m)
    {
      {
        RequestBody = m;
        HttpMethod = "head";
        this.Send ();
        string t = ReadText ();
        return t;
      }
    }
    /// <summary>
    /// Uses the method name "upload", which is not a standard HTTP verb, so the subclass's Send
    /// decides how it is sent.
    /// </summary>
    public string UploadWithBody (string m)
    {
      {
        RequestBody = m;
        HttpMethod = "upload";
        this.Send ();
        string t = ReadText ();
        return t;
      }
    }
    /// <summary>
    /// Replaces Headers, Parameters and FormData with new maps and nulls AcceptTypes, ExtraHeaders
    /// and ResolvedFilePath. RequestBody, credentials, cookies, timeouts and proxy settings are
    /// kept. Maps fetched earlier through GetHeaders or GetParameters are no longer linked to this
    /// request.
    /// </summary>
    public void Reset ()
    {
      {
        Headers = new PropertyMap ();
        AcceptTypes = null;
        ExtraHeaders = null;
        Parameters = new PropertyMap ();
        ResolvedFilePath = null;
        FormData = new PropertyMap ();
      }
    }
    /// <summary>
    /// Returns the ResponseHeaders map itself, not a copy, despite the method's name.
    /// </summary>
    public PropertyMap GetBytes ()
    {
      {
        PropertyMap m = ResponseHeaders;
        return m;
      }
    }
    public PropertyMap GetResponseCookies ()
    {
      {
        PropertyMap m = ResponseCookies;
        return m;
      }
    }
    public string GetUserName ()
    {
      {
        string m = this.UserName;
        return m;
      }
    }
    public string GetPassword ()
    {
      {
        string m = this.Password;
        return m;
      }
    }
    public string GetProtocolVersion ()
    {
      {
        string m = ProtocolVersion;
        return m;
      }
    }
    /// <summary>
    /// Matching is exact and case-sensitive. null gives "1.1", "1.0" or "1" gives "1.0", and "1.1"
    /// gives "1.1"; for example, "1.2" or " 1.1" reaches the throw.
    /// </summary>
    public void SetProtocolVersion (string m)
    {
      {
        bool t = m == null;
        if (t) {
          ProtocolVersion = "1.1";
        }
        else {
          // t becomes false when m is "1.0" or "1", which selects version 1.0.
          t = !m.Equals ("1.0");
          {
            bool t_0x1 = !m.Equals ("1");
            t = t && t_0x1;
          }
          if (!t) {
            ProtocolVersion = "1.0";
          }
          else {
            t = !m.Equals ("1.1");
            if (!t) {
              ProtocolVersion = "1.1";
            }
            else {
              throw new LocalizedError ("Unknown HTTP Protocol version: " + m);
            }
          }
        }
      }
    }
    public string GetRequestBody ()
    {
      {
        string m = RequestBody;
        return m;
      }
    }
    public void SetRequestBody (string m)
    {
      {
        RequestBody = m;
      }
    }
    /// <summary>
    /// Stores the caller's map by reference, so later changes the caller makes to it show up in
    /// this request, and AddHeader writes into it.
    /// </summary>
    public void SetHeaders (PropertyMap m)
    {
      {
        Headers = m;
      }
    }
    public PropertyMap GetHeaders ()
    {
      {
        PropertyMap m = Headers;
        return m;
      }
    }
    public string GetUserAgent ()
    {
      {
        string m = this.UserAgent;
        return m;
      }
    }
    public void SetUserAgent (string m)
    {
      {
        this.UserAgent = m;
      }
    }
    public string GetReferer ()
    {
      {
        string m = Referer;
        return m;
      }
    }
    public void SetReferer (string m)
    {
      {
        Referer = m;
      }
    }
    public string GetCookie ()
    {
      {
        string m = this.Cookie;
        return m;
      }
    }
    public void SetCookie (string m)
    {
      {
        this.Cookie = m;
      }
    }
    public string GetHost ()
    {
      {
        string m = Host;
        return m;
      }
    }
    public void SetHost (string m)
    {
      {
        Host = m;
      }
    }
    public void SetTimeout (int m)
    {
      {
        Timeout = m;
      }
    }
    public int GetTimeout ()
    {
      {
        int m = Timeout;
        return m;
      }
    }
    public void SetProxyHost (string m)
    {
      {
        ProxyHost = m;
      }
    }
    public string GetProxyHost ()
    {
      {
        string m = ProxyHost;
        return m;
      }
    }
    public void SetProxyUser (string m)
    {
      {
        ProxyUser = m;
      }
    }
    public string GetProxyUser ()
    {
      {
        string m = ProxyUser;
        return m;
      }
    }
    public void SetProxyPassword (string m)
    {
      {
        ProxyPassword = m;
      }
    }
    public string GetProxyPassword ()
    {
      {
        string m = ProxyPassword;
        return m;
      }
    }
    public void SetCertificatePath (string m)
    {
      {
        CertificatePath = m;
      }
    }
    public string GetCertificatePath ()
    {
      {
        string m = CertificatePath;
        return m;
      }
    }
    public void SetRequestMode (string m)
    {
      {
        RequestMode = m;
      }
    }
    public string GetRequestMode ()
    {
      {
        string m = RequestMode;
        return m;
      }
    }
    public void SetContentType (string m)
    {
      {
        ContentType = m;
      }
    }
    public string GetContentType ()
    {
      {
        string m = ContentType;
        return m;
      }
    }
    public void SetMaxResponseSize (int m)
    {
      {
        MaxResponseSize = m;
      }
    }
    public int GetMaxResponseSize ()
    {
      {
        int m = MaxResponseSize;
        return m;
      }
    }
    public void SetBoundary (string m)
    {
      {
        Boundary = m;
      }
    }
    public string GetBoundary ()
    {
      {
        string m = Boundary;
        return m;
      }
    }
    public void SetReferrer (string m)
    {
      {
        this.Referrer = m;
      }
    }
    public string GetReferrer ()
    {
      {
        string m = this.Referrer;
        return m;
      }
    }
    public string GetOrigin ()
    {
      {
        string m = Origin;
        return m;
      }
    }
    public void SetOrigin (string m)
    {
      {
        Origin = m;
      }
    }
    public PropertyMap GetParameters ()
    {
      {
        PropertyMap m = Parameters;
        return m;
      }
    }
    public void SetParameters (PropertyMap m)
    {
      {
        Parameters = m;
      }
    }
    /// <summary>
    /// Goes through ReplaceValue, the same call AddHeader and AddFormField use for their maps.
    /// </summary>
    public void AddParameter (string m, string t)
    {
      {
        Parameters.ReplaceValue (m, t);
      }
    }
    public int GetTimeoutSeconds ()
    {
      {
        int m = TimeoutSeconds;
        return m;
      }
    }
    public void SetTimeoutSeconds (int m)
    {
      {
        TimeoutSeconds = m;
      }
    }
    public string GetDownloadPath ()
    {
      {
        string m = DownloadPath;
        return m;
      }
    }
    public string GetResolvedFilePath ()
    {
      {
        string m = ResolvedFilePath;
        return m;
      }
    }
    public void SetUploadFile (string m)
    {
      {
        this.SetFilePath (m);
      }
    }
    /// <summary>
    /// Returns ResolvedFilePath when it is non-empty or when there are no form fields; otherwise it
    /// returns the form fields encoded by BuildQueryString.
    /// </summary>
    public string GetPostData ()
    {
      {
        string m;
        // Because && binds tighter than ||, this reads as (path set and not "") or (no form
        // fields). With an empty path and two form fields, t is false and the form string is
        // built. With no path and no fields, t is true and the result is ResolvedFilePath, which
        // may be null.
        bool t = ResolvedFilePath != null && !ResolvedFilePath.Equals ("") || FormData.GetCount () <= 0x0;
        if (t) {
          m = ResolvedFilePath;
        }
        else {
          m = BuildQueryString (FormData);
        }
        return m;
      }
    }
    public void SetFilePath (string m)
    {
      {
        bool t = Utilities.IsNullOrEmpty (m);
        if (!t) {
          t = m.StartsWith ("file://");
          if (t) {
            ResolvedFilePath = Utilities.ReadAllText (StringSlicer.Substring (m, "file://".Length));
          }
          else {
            ResolvedFilePath = m;
          }
        }
      }
    }
    public void SetTag (string m)
    {
      {
        Tag = m;
      }
    }
    public string GetTag ()
    {
      {
        string m = Tag;
        return m;
      }
    }
    /// <summary>
    /// Defaults to true; only SetFollowRedirects changes it, and Reset leaves it as is.
    /// </summary>
    public bool GetFollowRedirects ()
    {
      {
        bool m = FollowRedirects;
        return m;
      }
    }
    public void SetFollowRedirects (bool m)
    {
      {
        FollowRedirects = m;
      }
    }
    public string GetAccept ()
    {
      {
        string m = Accept;
        return m;
      }
    }
    public void SetAccept (string m)
    {
      {
        Accept = m;
      }
    }
  }
}
