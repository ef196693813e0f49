/*
 * Gathers the settings for one HTTP test request from a ResultRow and exposes them through getters
 * and setters. ApplyConfig, called by the ResultRow constructor or directly, runs a fixed series
 * of Apply helpers. Each helper passes key names to ht.uT, ht.uF and ht.TX, stores the results in
 * fields and turns several options into custom header strings. Fields keep their initial defaults
 * until a helper overwrites them, and ApplyLogSettings reads a field set by ApplyAuthSettings, so
 * the series must keep its order. ValidationOptions holds the flags and line data parsed for a
 * test file and renders the set flags as text.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SqlFunctions
{

/// <summary>
/// Mutable bag of request settings. Most setters store their argument unchanged; SetHttpVersion,
/// SetRequestFile, SetRequestStream, SetTransferDataLimit, SetRetryLimit and SetSensitiveUrlParams
/// validate, convert or wrap it.
/// </summary>
internal class HttpTestRequest {

  /// <summary>
  /// Holds name=value option strings built by ApplyInternalConfig, in the order they were added.
  /// AddCustomHeader appends without checking for duplicates, so a second ApplyConfig call adds the
  /// same entries again.
  /// </summary>
  private IList<string> customHeaders = new ItemList<string>();

  /// <summary>
  /// Replaced as a whole by SetSensitiveUrlParams, after which ApplyLogSettings may append
  /// "Authorization".
  /// </summary>
  private ItemList<string> sensitiveUrlParams = new ItemList<string>();

  /// <summary>
  /// Stays null unless SetRequestStream receives a non-null stream; a later null argument leaves
  /// the previous stream in place.
  /// </summary>
  private StreamWrapper requestStream = null;

  private PropertyMap headers = new PropertyMap();

  private TypedHashtable<string, string> cookies = new TypedHashtable<string, string>();

  private string accept = null;

  private string authorizationHeader = null;

  private string authenticationType = null;

  /// <summary>
  /// Kept unless ApplyRequestSettings finds a non-empty ht.uT("charset").
  /// </summary>
  private string charSet = "utf-8";

  private string contentEncoding = null;

  private string connectionPoolKey = null;

  private string connectionId = null;

  /// <summary>
  /// Kept unless ApplySslSettings finds a non-empty ht.uT("contenttype").
  /// </summary>
  private string contentType = "application/x-www-form-urlencoded";

  private string httpVersion = null;

  private string ifModifiedSince = null;

  private string kerberosSpn = null;

  private string kerberosRealm = null;

  private string kerberosKdc = null;

  private string kerberosToken = null;

  private string kerberosKeytabFile = null;

  private string localHost = null;

  private string localFile = null;

  private string password = null;

  private string referer = null;

  private string sslCert = null;

  private string sslClientCert = null;

  private string sslClientCertPassword = null;

  private string sslClientCertSubject = null;

  private string sslClientCertType = null;

  /// <summary>
  /// ApplyConfig assigns this only while it is still null, so a URL set earlier through SetUrl or
  /// an earlier ApplyConfig call is not replaced. Being protected internal, it can also be written
  /// directly by same-assembly or derived code.
  /// </summary>
  protected internal string Url = null;

  private string user = null;

  private string userAgent = null;

  private bool followRedirects = true;

  private bool persistent = true;

  /// <summary>
  /// The current value is also the fallback when the timeout entry does not parse in ApplyConfig,
  /// so an unparsable value leaves it unchanged.
  /// </summary>
  private int timeout = 60;

  /// <summary>
  /// Serves as the fallback for SetTransferDataLimit, so an unparsable string keeps the current
  /// limit, 102400 on a fresh instance.
  /// </summary>
  private int transferDataLimit = 102400;

  /// <summary>
  /// The current value is passed as the fallback in ApplySslSettings, so an unparsable
  /// HttpInBufferSize keeps 262144 on a fresh instance.
  /// </summary>
  private int httpInBufferSize = 262144;

  private bool encodingSensitivePostData = false;

  private bool hidingRequest = false;

  private bool hidingResponse = false;

  private string logFile = null;

  /// <summary>
  /// Starts at -1, but SetRetryLimit falls back to 1, not to this value, when its argument does not
  /// parse.
  /// </summary>
  private int retryLimit = -1;

  private string requestBody = null;

  private bool testFileByteData = false;

  private ValidationOptions validationOptions = null;

  private string errorMessageEncoding = null;

  private TypedList<string> errorCodePaths = new TypedList<string>();

  private TypedList<string> errorMessagePaths = new TypedList<string>();

  private TypedList<FilterRule> retryRules = new TypedList<FilterRule>();

  /// <summary>
  /// Stays an empty array until ApplyRequestSettings rebuilds it from a non-empty platformerrors
  /// value.
  /// </summary>
  private string[] platformErrors = new string[0];

  private bool retryOnCommonError = true;

  /// <summary>
  /// Stays an empty array until ApplyRetrySettings rebuilds it from a non-empty retrystatuscodes
  /// value.
  /// </summary>
  private int[] retryStatusCodes = new int[0];

  private string proxyServer = null;

  /// <summary>
  /// ApplyProxySettings assigns ht.uT("proxy_auto") with no null or empty check, so this default
  /// lasts only until ApplyConfig runs.
  /// </summary>
  private string proxyAuto = "false";

  /// <summary>
  /// ApplyProxySettings replaces -1 with the parsed proxy_port, or with 0 when it does not parse.
  /// </summary>
  private int proxyPort = -1;

  private string proxyUser = null;

  private string proxyPassword = null;

  private string proxyPath = null;

  private string proxyAuthToken = null;

  /// <summary>
  /// Replaced only when ht.uT("proxy_ssltype") is non-null, so an empty string still overwrites
  /// "auto".
  /// </summary>
  private string proxySslType = "auto";

  private string proxyExceptions = null;

  private string firewallPassword = null;

  private int firewallPort = 0;

  private string firewallServer = null;

  private string firewallType = null;

  private string firewallUser = null;

  /// <summary>
  /// Same as the parameterless constructor followed by ApplyConfig(ht); any failure surfaces as a
  /// LocalizedError.
  /// </summary>
  public HttpTestRequest(ResultRow ht) {
    this.ApplyConfig(ht);
  }

  public HttpTestRequest() {
  }

  /// <summary>
  /// Every exception from a helper, including a LocalizedError from SetHttpVersion or
  /// SetRequestFile, is rewrapped as a new LocalizedError carrying the message from
  /// Utilities.GetExceptionMessage, so callers see one error type. Fields assigned before the
  /// failure keep their new values. ApplyAuthSettings must run before ApplyLogSettings, because the
  /// latter reads authenticationType.
  /// </summary>
  public void ApplyConfig(ResultRow ht) {
    try {
      // The __useMgmtApi entry sets the persistent flag, with true as the fallback passed to
      // ParseBoolStrict.
      this.persistent = Utilities.ParseBoolStrict(ht.uT("__useMgmtApi"), true);
      string url;
      if (this.Url == null) {
        url = this.ReadUrl(ht);
        if (url != null && url.Length > 0) {
          this.SetUrl(url);
        }
      }
      this.connectionPoolKey = ht.uT("connectionpoolkey");
      this.SetUserAgent(ht.uT("useragent"));
      this.ApplyHeaders(ht);
      this.ApplySslSettings(ht);
      this.ApplyAuthSettings(ht);
      this.ApplyLogSettings(ht);
      this.ApplyRequestSettings(ht);
      // The current timeout is the fallback, so a missing or unparsable value keeps it.
      this.SetTimeout(Utilities.ParseIntOrDefault(ht.uT("timeout"), this.timeout));
      this.ApplyProxySettings(ht);
      this.ApplyFirewallSettings(ht);
      this.ApplyInternalConfig(ht);
    } catch (Exception x) {
      throw new LocalizedError(Utilities.GetExceptionMessage(x));
    }
  }

  /// <summary>
  /// Header names and values pair up by index, up to the smaller of the two counts. With 3 names
  /// and 2 values, only the first 2 pairs reach AddHeader. Cookies instead loop up to the larger of
  /// the cookiename and cookievalue counts.
  /// </summary>
  private void ApplyHeaders(ResultRow ht) {
    int n1;
    int n2;
    int n3;
    int lim;
    if (ht.uF("header:name") > 0) {
      n1 = ht.uF("header:name");
      n2 = ht.uF("header:value");
      n3 = n1 < n2 ? n1 : n2;
      for (lim = 0; lim < n3; ++lim) {
        this.AddHeader(ht.TX("header:name", lim), ht.TX("header:value", lim));
      }
    }

    int n;
    n = ht.uF("cookiename");
    n = n < ht.uF("cookievalue") ? ht.uF("cookievalue") : n;
    for (lim = 0; lim < n; ++lim) {
      this.AddCookie(ht.TX("cookiename", lim), ht.TX("cookievalue", lim));
    }
  }

  private void ApplySslSettings(ResultRow ht) {
    this.SetSslCert(ht.uT("sslcert"));
    this.SetLocalHost(ht.uT("localhost"));
    this.SetSslClientCert(ht.uT("SSLClientCert"));
    this.SetSslClientCertPassword(ht.uT("SSLClientCertPassword"));
    // A null or empty SSLClientCertSubject becomes "*".
    this.SetSslClientCertSubject(Utilities.IsNullOrEmpty(ht.uT("SSLClientCertSubject")) ? "*" : ht.uT("SSLClientCertSubject"));
    this.SetSslClientCertType(ht.uT("SSLClientCertType"));
    // Only a non-empty content type replaces the "application/x-www-form-urlencoded" default.
    bool empty = Utilities.IsNullOrEmpty(ht.uT("contenttype"));
    if (!empty) {
      this.SetContentType(ht.uT("contenttype"));
    }
    this.SetHttpVersion(ht.uT(""));
    this.SetTransferDataLimit(ht.uT("TransferDataLimit"));
    this.SetIfModifiedSince(ht.uT("ifmodifiedsince"));
    // The current followRedirects value, true on a fresh instance, is the fallback.
    this.SetFollowRedirects(Utilities.ParseBoolStrict(ht.uT("followredirects"), followRedirects));
    this.SetAccept(ht.uT("accept"));
    this.SetReferer(ht.uT("referer"));
    this.SetLocalFile(ht.uT("localfile"));
    this.SetContentEncoding(ht.uT("contentencoding"));
    this.SetHttpInBufferSize(Utilities.ParseIntOrDefault(ht.uT("HttpInBufferSize"), httpInBufferSize));
  }

  private void ApplyAuthSettings(ResultRow ht) {
    this.SetUser(ht.uT("user"));
    this.SetPassword(ht.uT("password"));
    this.SetAuthenticationType(ht.uT(""));
    this.SetAuthorizationHeader(ht.uT("authentication"));
    this.SetKerberosSpn(ht.uT("kerberosspn"));
    this.SetKerberosRealm(ht.uT("kerberosrealm"));
    this.SetKerberosKdc(ht.uT("kerberoskdc"));
    this.SetKerberosToken(ht.uT("kerberostoken"));
    this.SetKerberosKeytabFile(ht.uT("kerberosKeytabFile"));
  }

  /// <summary>
  /// The Authorization entry depends on two things: sensitiveurlparams must be non-empty, and
  /// authenticationType must equal "basic" in any case. With "Basic" and "token,key", the list
  /// built from "token,key" gets "Authorization" appended.
  /// </summary>
  private void ApplyLogSettings(ResultRow ht) {
    string sensitiveParams;
    bool empty = Utilities.IsNullOrEmpty("verbosity");
    if (!empty) {
      this.SetLogFile(ht.uT("logfile"));
      // retryLimit takes its value from the verbosity entry, with 1 as the parse fallback inside
      // SetRetryLimit.
      this.SetRetryLimit(ht.uT("verbosity"));
      this.SetHidingRequest(Utilities.ParseBoolStrict(ht.uT("hidingrequest"), false));
      this.SetHidingResponse(Utilities.ParseBoolStrict(ht.uT("hidingreponse"), false));
      this.SetConnectionId(ht.uT("connectionid"));
      sensitiveParams = ht.uT("sensitiveurlparams");
      empty = Utilities.IsNullOrEmpty(sensitiveParams);
      if (!empty) {
        this.SetSensitiveUrlParams(sensitiveParams);
        // A null authenticationType skips the append, and the comparison ignores letter case.
        empty = authenticationType == null || !Utilities.EqualsIgnoreCase(authenticationType, "basic");
        if (!empty) {
          sensitiveUrlParams.Add("Authorization");
        }
      }
    }
  }

  /// <summary>
  /// Each optional key is applied only when it is non-empty, so absent keys keep the current field
  /// values. ApplyRetrySettings runs in the middle of this sequence, after platformerrors and
  /// before encodingsensitivepostdata.
  /// </summary>
  private void ApplyRequestSettings(ResultRow ht) {
    string[] s;
    int n;
    string testFile;
    string options;
    bool empty = Utilities.IsNullOrEmpty(ht.uT("attachfile"));
    if (!empty) {
      // SetRequestFile opens the file straight away and throws a LocalizedError if that fails.
      this.SetRequestFile(ht.uT("attachfile"));
    }

    empty = Utilities.IsNullOrEmpty(ht.uT("charset"));
    if (!empty) {
      this.SetCharSet(ht.uT("charset"));
    }

    empty = Utilities.IsNullOrEmpty(ht.uT("retryoncommonerror"));
    if (!empty) {
      this.SetRetryOnCommonError(Utilities.ParseBoolStrict(ht.uT("retryoncommonerror"), true));
    }

    empty = Utilities.IsNullOrEmpty(ht.uT("platformerrors"));
    if (!empty) {
      // Copies the split values element by element into a new array of the same length, discarding
      // any earlier list.
      s = Utilities.SplitComma(ht.uT("platformerrors"), true);
      this.platformErrors = new string[s.Length];
      for (n = 0; n < this.platformErrors.Length; ++n) {
        this.platformErrors[n] = s[n];
      }
    }

    this.ApplyRetrySettings(ht);
    empty = Utilities.IsNullOrEmpty(ht.uT("encodingsensitivepostdata"));
    if (!empty) {
      this.SetEncodingSensitivePostData(Utilities.ParseBoolStrict(ht.uT("encodingsensitivepostdata"), false));
    }

    requestBody = ht.uT("");
    // The current testFileByteData is the fallback, so it stays false on a fresh instance unless
    // the entry parses.
    this.testFileByteData = Utilities.ParseBoolStrict(ht.uT("__httpTestFileIsByteData"), this.testFileByteData);
    testFile = ht.uT("");
    options = ht.uT("");
    // When testFile is null or empty, validationOptions keeps its previous value, which is null on
    // a fresh instance.
    empty = Utilities.IsNullOrEmpty(testFile);
    if (!empty) {
      this.validationOptions = HttpTestRequest.ParseValidationOptions(testFile, options);
    }
  }

  /// <summary>
  /// Builds a ValidationOptions for a test file path. When the file exists, it reads the file as
  /// UTF-8, picks the line separator, sets ExpectedLength from the line count and records the path,
  /// then handles the options string.
  /// </summary>
  private static ValidationOptions ParseValidationOptions(string data, string options) {
    string text = null;
    ValidationOptions mx = new ValidationOptions();
    // A missing file leaves text null, so LineSeparator stays "\r\n" and ExpectedLength becomes 1.
    bool isFile = new FileHandle(data).IsPresent();
    int v;
    string[] s;
    int n;
    ValidationOptions result;
    bool empty = !isFile;
    if (!empty) {
      text = Utilities.ReadAllTextWithEncoding(data, "utf-8");
    }

    // LineSeparator becomes "\r\n" when the text contains "\r\n" anywhere, else "\n" when it
    // contains a bare newline, else stays "\r\n". A file with mixed endings that holds even one
    // "\r\n" keeps "\r\n".
    mx.LineSeparator = "\r\n";
    empty = !isFile;
    if (!empty) {
      empty = text.IndexOf("\r\n") > -1;
      if (!empty) {
        empty = text.IndexOf("\n") <= -1;
        if (!empty) {
          mx.LineSeparator = "\n";
        }
      }
    }

    empty = Utilities.IsNullOrEmpty(text);
    if (!empty) {
      // ExpectedLength is the number of pieces from SplitString plus 3. If the text splits into 3
      // pieces, ExpectedLength is 6.
      v = Utilities.SplitString(text, mx.LineSeparator).Length;
      mx.ExpectedLength = v + 3;
    } else {
      mx.ExpectedLength = 1;
    }

    mx.HttpTestFile = data;
    empty = !Utilities.IsNullOrEmpty(options);
    if (!empty) {
      mx.RequestLines = true;
      mx.ResponseLines = true;
      result = mx;
    } else {
      s = Utilities.SplitString(options, ",");
      // Each token is matched against a fixed set of names, ignoring case. A token sets at most
      // one flag, and an unrecognized token is ignored.
      for (n = 0; n < s.Length; ++n) {
        empty = !Utilities.EqualsIgnoreCase(s[n], "statuscode");
        if (!empty) {
          mx.StatusCode = true;
        } else  {
          empty = !Utilities.EqualsIgnoreCase(s[n], "requestheaders");
          if (!empty) {
            mx.RequestHeaders = true;
          } else  {
            empty = !Utilities.EqualsIgnoreCase(s[n], "responseheaders");
            if (!empty) {
              mx.ResponseHeaders = true;
            } else  {
              empty = !Utilities.EqualsIgnoreCase(s[n], "requestlines");
              if (!empty) {
                mx.RequestLines = true;
              } else  {
                empty = !Utilities.EqualsIgnoreCase(s[n], "responselines");
                if (!empty) {
                  mx.ResponseLines = true;
                } else  {
                  empty = !Utilities.EqualsIgnoreCase(s[n], "validateurl");
                  if (!empty) {
                    mx.ValidateUrl = true;
                  } else  {
                    empty = !Utilities.EqualsIgnoreCase(s[n], "validatehttpmethod");
                    if (!empty) {
                      mx.ValidateHttpMethod = true;
                    } else  {
                      empty = !Utilities.EqualsIgnoreCase(s[n], "ignoreorder");
                      if (!empty) {
                        mx.IgnoreOrder = true;
                      } else  {
                        empty = !Utilities.EqualsIgnoreCase(s[n], "caseinsensitive");
                        if (!empty) {
                          mx.CaseSensitive = true;
                        } else  {
                          empty = !Utilities.EqualsIgnoreCase(s[n], "encoderequest");
                          if (!empty) {
                            mx.EncodeRequest = true;
                          } else  {
                            empty = !Utilities.EqualsIgnoreCase(s[n], "encoderesponse");
                            if (!empty) {
                              mx.EncodeResponse = true;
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

      result = mx;
    }

    return result;
  }

  /// <summary>
  /// Unlike the request helpers, this overwrites most proxy fields unconditionally. Calling
  /// ApplyConfig again therefore replaces earlier proxy settings with whatever the new row yields.
  /// </summary>
  private void ApplyProxySettings(ResultRow ht) {
    this.proxyServer = ht.uT("proxy_server");
    this.proxyAuto = ht.uT("proxy_auto");
    // An unparsable or missing proxy_port gives 0.
    this.proxyPort = Utilities.ParseIntOrDefault(ht.uT("proxy_port"), 0);
    this.proxyUser = ht.uT("proxy_user");
    this.proxyPassword = ht.uT("proxy_password");
    string ssltype = ht.uT("proxy_ssltype");
    bool empty = ssltype == null;
    if (!empty) {
      this.proxySslType = ht.uT("proxy_ssltype");
    }

    this.proxyAuthToken = ht.uT("proxy_authtoken");
    this.proxyPath = ht.uT("");
    this.proxyExceptions = ht.uT("proxy_exceptions");
  }

  /// <summary>
  /// Overwrites every firewall field. The port falls back to 0, and the type passes through
  /// FirstNonEmpty with "" as its second argument.
  /// </summary>
  private void ApplyFirewallSettings(ResultRow ht) {
    this.firewallServer = ht.uT("firewall_server");
    this.firewallPort = Utilities.ParseIntOrDefault(ht.uT("firewall_port"), 0);
    this.firewallUser = ht.uT("firewall_user");
    this.firewallPassword = ht.uT("firewall_password");
    this.firewallType = Utilities.FirstNonEmpty(ht.uT("firewall_type"), "");
  }

  /// <summary>
  /// Turns option keys into custom header strings, appended in this order: the internalconfig
  /// entries verbatim, then RecordToFile, at most one security API flag, UsePlatformHTTPClient,
  /// SSLEnabledProtocols, PreAuthenticate, PostDataAfterNegotiate, and AlwaysFireStartTransfer
  /// last.
  /// </summary>
  private void ApplyInternalConfig(ResultRow ht) {
    int n;
    int lim;
    if (ht.uF("internalconfig") > 0) {
      n = ht.uF("internalconfig");
      for (lim = 0; lim < n; ++lim) {
        this.AddCustomHeader(ht.TX("internalconfig", lim));
      }
    }

    string internalConfigValue = ht.uT("recordtofile");
    bool empty = Utilities.IsNullOrEmpty(internalConfigValue);
    if (!empty) {
      // The value is wrapped in double quotes, so out.txt becomes RecordToFile="out.txt".
      this.AddCustomHeader("RecordToFile=\"" + internalConfigValue + "\"");
    }

    // UseInternalSecurityAPI takes precedence. UseManagedSecurityAPI is only checked when the
    // internal flag does not parse as true, so at most one of the two entries is added.
    empty = !Utilities.ParseBoolStrict(ht.uT("UseInternalSecurityAPI"), false);
    if (!empty) {
      this.AddCustomHeader("UseInternalSecurityAPI=true");
    }  else  {
      empty = !Utilities.ParseBoolStrict(ht.uT("UseManagedSecurityAPI"), false);
      if (!empty) {
        this.AddCustomHeader("UseManagedSecurityAPI=true");
      }
    }

    // The key UsePlatformHTTP produces an entry named UsePlatformHTTPClient.
    empty = !Utilities.ParseBoolStrict(ht.uT("UsePlatformHTTP"), false);
    if (!empty) {
      this.AddCustomHeader("UsePlatformHTTPClient=true");
    }

    empty = Utilities.IsNullOrEmpty(ht.uT("SSLEnabledProtocols"));
    if (!empty) {
      this.AddCustomHeader("SSLEnabledProtocols=" + ht.uT("SSLEnabledProtocols"));
    }

    empty = !Utilities.ParseBoolStrict(ht.uT("PreAuthenticate"), false);
    if (!empty) {
      this.AddCustomHeader("PreAuthenticate=true");
    }

    empty = Utilities.IsNullOrEmpty(ht.uT("PostDataAfterNegotiate"));
    if (!empty) {
      // The parsed bool is concatenated through bool.ToString, which yields "True" or "False", as
      // in PostDataAfterNegotiate=False. This differs from the lowercase "true" literals written
      // above.
      this.AddCustomHeader("PostDataAfterNegotiate=" + Utilities.ParseBoolStrict(ht.uT("PostDataAfterNegotiate"), true));
    }

    // Added on every call, and becomes AlwaysFireStartTransfer=True when ParseBoolStrict uses its
    // fallback.
    this.AddCustomHeader("AlwaysFireStartTransfer=" + Utilities.ParseBoolStrict(ht.uT("AlwaysFireStartTransfer"), true));
  }

  public string GetAccept() {
    string akam = accept;
    return akam;
  }

  public void SetAccept(string w) {
    accept = w;
  }

  public StreamWrapper GetRequestStream() {
    StreamWrapper akam = requestStream;
    return akam;
  }

  /// <summary>
  /// Any failure while constructing the ChunkReader for f becomes a LocalizedError with a fixed
  /// message, and the original exception is dropped.
  /// </summary>
  public void SetRequestFile(string f) {
    try {
      this.SetRequestStream(new ChunkReader(f));
    } catch (Exception) {
      throw new LocalizedError("Unable to open the file.");
    }

  }

  /// <summary>
  /// A non-null stream must actually be a StreamWrapper, or the cast throws InvalidCastException. A
  /// null stream is ignored.
  /// </summary>
  public void SetRequestStream(Stream re) {
    bool empty = re == null;
    if (!empty) {
      requestStream = (StreamWrapper)re;
    }

  }

  public string GetAuthenticationType() {
    string akam = authenticationType;
    return akam;
  }

  public void SetAuthenticationType(string a) {
    authenticationType = a;
  }

  public string GetAuthorizationHeader() {
    string akam = authorizationHeader;
    return akam;
  }

  public void SetAuthorizationHeader(string ct) {
    authorizationHeader = ct;
  }

  public string GetCharSet() {
    string akam = charSet;
    return akam;
  }

  public void SetCharSet(string oc) {
    charSet = oc;
  }

  public TypedHashtable<string, string> GetCookies() {
    TypedHashtable<string, string> akam = cookies;
    return akam;
  }

  public void AddCookie(string a, string b) {
    cookies.SetItem(a, b);
  }

  public IList<string> GetCustomHeaders() {
    IList<string> akam = customHeaders;
    return akam;
  }

  public void AddCustomHeader(string s) {
    customHeaders.Add(s);
  }

  public string GetConnectionId() {
    string akam = connectionId;
    return akam;
  }

  public void SetConnectionId(string s) {
    connectionId = s;
  }

  public string GetConnectionPoolKey() {
    string akam = connectionPoolKey;
    return akam;
  }

  public string GetContentEncoding() {
    string akam = contentEncoding;
    return akam;
  }

  public void SetContentEncoding(string a) {
    contentEncoding = a;
  }

  public string GetContentType() {
    string akam = contentType;
    return akam;
  }

  public void SetContentType(string w) {
    contentType = w;
  }

  public bool IsEncodingSensitivePostData() {
    bool akam = encodingSensitivePostData;
    return akam;
  }

  public void SetEncodingSensitivePostData(bool pp) {
    encodingSensitivePostData = pp;
  }

  /// <summary>
  /// Public, yet ApplyConfig already calls it through ApplyRequestSettings. errorCodePaths,
  /// errorMessagePaths and retryRules are appended to, so repeated calls accumulate entries, while
  /// retryStatusCodes is replaced.
  /// </summary>
  public void ApplyRetrySettings(ResultRow ht) {
    string[] s;
    int n, count;
    string match;
    FilterRule rule;
    bool empty = Utilities.IsNullOrEmpty(ht.uT("retrystatuscodes"));
    if (!empty) {
      s = Utilities.SplitComma(ht.uT("retrystatuscodes"), true);
      retryStatusCodes = new int[s.Length];
      for (n = 0; n < s.Length; ++n) {
        // The codes keep the order of the comma list.
        retryStatusCodes[n] = Utilities.ParseInt(s[n]);
      }
    }

    empty = Utilities.IsNullOrEmpty(ht.uT("errormessageencoding"));
    if (!empty) {
      this.SetErrorMessageEncoding(ht.uT("errormessageencoding"));
    }

    count = ht.uF("errorcodepath");
    empty = count <= 0;
    if (!empty) {
      for (n = 0; n < count; ++n) {
        this.errorCodePaths.Add(ht.TX("errorcodepath", n));
      }
    }

    count = ht.uF("errormessagepath");
    empty = count <= 0;
    if (!empty) {
      for (n = 0; n < count; ++n) {
        this.errorMessagePaths.Add(ht.TX("errormessagepath", n));
      }
    }

    count = ht.uF("errorretrypath");
    empty = count <= 0;
    if (!empty) {
      match = "EQUALS";
      // The comparison is "CONTAINS" only when retrymatch equals it ignoring case; a missing or
      // different value keeps "EQUALS".
      empty = Utilities.IsNullOrEmpty(ht.uT("retrymatch")) || !Utilities.EqualsIgnoreCase(ht.uT("retrymatch"), "CONTAINS");
      if (!empty) {
        match = "CONTAINS";
      }

      // Creates one FilterRule per errorretrypath entry, reading the errorretryvalue entry at the
      // same index. With 2 paths but a single errormaxreqretries entry, only rule 0 gets a lower
      // bound, because the count 1 is not greater than index 1.
      for (n = 0; n < count; ++n) {
        rule = new FilterRule("");
        rule.SetFieldValue(ht.TX("errorretrypath", n));
        rule.SetFieldName(ht.TX("errorretryvalue", n));
        empty = ht.uF("errormaxreqretries") <= n;
        if (!empty) {
          rule.SetLowerBound(Utilities.ParseIntOrDefault(ht.uT("errormaxreqretries"), -1));
        }

        empty = ht.uF("errorretrywaittime") <= n;
        if (!empty) {
          rule.SetUpperBound(Utilities.ParseIntOrDefault(ht.uT("errorretrywaittime"), -1));
        }

        rule.SetComparison(match);
        retryRules.Add(rule);
      }
    }

  }

  public TypedList<string> GetErrorCodePaths() {
    TypedList<string> akam = errorCodePaths;
    return akam;
  }

  public string GetErrorMessageEncoding() {
    string akam = errorMessageEncoding;
    return akam;
  }

  public void SetErrorMessageEncoding(string e) {
    errorMessageEncoding = e;
  }

  public TypedList<string> GetErrorMessagePaths() {
    TypedList<string> akam = errorMessagePaths;
    return akam;
  }

  public string GetFirewallPassword() {
    string akam = firewallPassword;
    return akam;
  }

  public int GetFirewallPort() {
    int akam = firewallPort;
    return akam;
  }

  public string GetFirewallServer() {
    string akam = firewallServer;
    return akam;
  }

  public string GetFirewallType() {
    string akam = firewallType;
    return akam;
  }

  public string GetFirewallUser() {
    string akam = firewallUser;
    return akam;
  }

  public PropertyMap GetHeaders() {
    PropertyMap akam = headers;
    return akam;
  }

  /// <summary>
  /// Returns null for a name the map does not contain. A present value is cast to string, and that
  /// cast throws if the stored value is another type.
  /// </summary>
  public string GetHeader(string name) {
    string akam;
    bool not_null = !headers.ContainsKey(name);
    if (!not_null) {
      akam = (string)headers.GetValue(name);
    } else  {
      akam = null;
    }

    return akam;
  }

  public void AddHeader(string n, string v) {
    headers.ReplaceValue(n, v);
  }

  public bool GetFollowRedirects() {
    bool akam = followRedirects;
    return akam;
  }

  public void SetFollowRedirects(bool z) {
    followRedirects = z;
  }

  public bool IsHidingRequest() {
    bool akam = hidingRequest;
    return akam;
  }

  public void SetHidingRequest(bool al) {
    hidingRequest = al;
  }

  public bool IsHidingResponse() {
    bool akam = hidingResponse;
    return akam;
  }

  public void SetHidingResponse(bool ih) {
    hidingResponse = ih;
  }

  public string GetRequestBody() {
    string akam = requestBody;
    return akam;
  }

  public bool IsTestFileByteData() {
    bool akam = testFileByteData;
    return akam;
  }

  public string GetHttpVersion() {
    string akam = httpVersion;
    return akam;
  }

  /// <summary>
  /// Null or empty input gives "1.1". "1" and "1.0" give "1.0", while "1.1" and "2.0" pass through.
  /// Anything else, such as "2" or " 1.1", throws a LocalizedError, because matching is exact.
  /// </summary>
  public void SetHttpVersion(string bph) {
    string version;
    bool empty = Utilities.IsNullOrEmpty(bph);
    if (!empty) {
      version = bph;
      bool set = version.Equals("1.0") || version.Equals("1");
      if (set) {
        this.httpVersion = "1.0";
      } else  {
        bool clo;
        clo = version.Equals("1.1");
        if (clo) {
          this.httpVersion = "1.1";
        } else {
          bool xbr1;
          xbr1 = version.Equals("2.0");
          if (xbr1) {
            this.httpVersion = "2.0";
          } else {
            throw new LocalizedError("Unknown HTTP Protocol version: " + version);
          }
        }
      }
    } else {
      this.httpVersion = "1.1";
    }

  }

  public string GetIfModifiedSince() {
    string akam = ifModifiedSince;
    return akam;
  }

  public void SetIfModifiedSince(string afg) {
    ifModifiedSince = afg;
  }

  public string GetKerberosSpn() {
    string akam = kerberosSpn;
    return akam;
  }

  public void SetKerberosSpn(string w) {
    kerberosSpn = w;
  }

  public void SetKerberosRealm(string t) {
    kerberosRealm = t;
  }

  public string GetKerberosKdc() {
    string akam = kerberosKdc;
    return akam;
  }

  public void SetKerberosKdc(string s) {
    kerberosKdc = s;
  }

  public string GetKerberosToken() {
    string akam = kerberosToken;
    return akam;
  }

  public void SetKerberosToken(string n) {
    kerberosToken = n;
  }

  public string GetKerberosKeytabFile() {
    string akam = kerberosKeytabFile;
    return akam;
  }

  public void SetKerberosKeytabFile(string q) {
    kerberosKeytabFile = q;
  }

  public string GetLocalFile() {
    string akam = localFile;
    return akam;
  }

  public void SetLocalFile(string f) {
    localFile = f;
  }

  public string GetLocalHost() {
    string akam = localHost;
    return akam;
  }

  public void SetLocalHost(string a) {
    localHost = a;
  }

  public string GetLogFile() {
    string akam = logFile;
    return akam;
  }

  public void SetLogFile(string v) {
    logFile = v;
  }

  public ValidationOptions GetValidationOptions() {
    ValidationOptions akam = validationOptions;
    return akam;
  }

  public string GetPassword() {
    string akam = password;
    return akam;
  }

  public void SetPassword(string p) {
    password = p;
  }

  public string GetProxyAuto() {
    string akam = proxyAuto;
    return akam;
  }

  public string GetProxyPath() {
    string akam = proxyPath;
    return akam;
  }

  public string GetProxyAuthToken() {
    string akam = proxyAuthToken;
    return akam;
  }

  public string GetProxyExceptions() {
    string akam = proxyExceptions;
    return akam;
  }

  public string GetProxyPassword() {
    string akam = proxyPassword;
    return akam;
  }

  public int GetProxyPort() {
    int akam = proxyPort;
    return akam;
  }

  public string GetProxyServer() {
    string akam = proxyServer;
    return akam;
  }

  public string GetProxySslType() {
    string akam = proxySslType;
    return akam;
  }

  public string GetProxyUser() {
    string akam = proxyUser;
    return akam;
  }

  public string GetReferer() {
    string akam = referer;
    return akam;
  }

  public void SetReferer(string v) {
    referer = v;
  }

  public bool IsRetryOnCommonError() {
    bool akam = retryOnCommonError;
    return akam;
  }

  public void SetRetryOnCommonError(bool c) {
    retryOnCommonError = c;
  }

  public TypedList<FilterRule> GetRetryRules() {
    TypedList<FilterRule> akam = retryRules;
    return akam;
  }

  public string[] GetPlatformErrors() {
    string[] akam = platformErrors;
    return akam;
  }

  public int[] GetRetryStatusCodes() {
    int[] akam = retryStatusCodes;
    return akam;
  }

  public void SetSensitiveUrlParams(string x) {
    sensitiveUrlParams = Utilities.ToGenericList(Utilities.SplitComma(x, true));
  }

  public ItemList<string> GetSensitiveUrlParams() {
    ItemList<string> akam = sensitiveUrlParams;
    return akam;
  }

  public string GetSslCert() {
    string akam = sslCert;
    return akam;
  }

  public void SetSslCert(string c) {
    sslCert = c;
  }

  public string GetSslClientCert() {
    string akam = sslClientCert;
    return akam;
  }

  public void SetSslClientCert(string f) {
    sslClientCert = f;
  }

  public string GetSslClientCertPassword() {
    string akam = sslClientCertPassword;
    return akam;
  }

  public void SetSslClientCertPassword(string r) {
    sslClientCertPassword = r;
  }

  public string GetSslClientCertSubject() {
    string akam = sslClientCertSubject;
    return akam;
  }

  public void SetSslClientCertSubject(string t) {
    sslClientCertSubject = t;
  }

  public string GetSslClientCertType() {
    string akam = sslClientCertType;
    return akam;
  }

  public void SetSslClientCertType(string x) {
    sslClientCertType = x;
  }

  public int GetTransferDataLimit() {
    int akam = transferDataLimit;
    return akam;
  }

  /// <summary>
  /// Parses i with the current limit as the fallback, then stores the result through
  /// SetTransferDataLimitBytes, so "abc" keeps 102400 on a fresh instance.
  /// </summary>
  public void SetTransferDataLimit(string i) {
    SetTransferDataLimitBytes(Utilities.ParseIntOrDefault(i, transferDataLimit));
  }

  public void SetTransferDataLimitBytes(int i) {
    transferDataLimit = i;
  }

  public int GetHttpInBufferSize() {
    int akam = httpInBufferSize;
    return akam;
  }

  public void SetHttpInBufferSize(int ar) {
    httpInBufferSize = ar;
  }

  public int GetTimeout() {
    int akam = timeout;
    return akam;
  }

  public void SetTimeout(int t) {
    timeout = t;
  }

  public string GetUrl() {
    string akam = Url;
    return akam;
  }

  public void SetUrl(string m) {
    Url = m;
  }

  public string GetUser() {
    string akam = user;
    return akam;
  }

  public void SetUser(string u) {
    user = u;
  }

  public string GetUserAgent() {
    string akam = userAgent;
    return akam;
  }

  public void SetUserAgent(string a) {
    userAgent = a;
  }

  public bool IsPersistent() {
    bool akam = persistent;
    return akam;
  }

  public int GetRetryLimit() {
    int akam = retryLimit;
    return akam;
  }

  /// <summary>
  /// The fallback is 1, so an unparsable value gives 1 rather than the initial -1.
  /// </summary>
  public void SetRetryLimit(string g) {
    retryLimit = Utilities.ParseIntOrDefault(g, 1);
  }

  private string ReadUrl(ResultRow ht) {
    string akam = ht.uT("url");
    string url;
    bool empty = akam == null || akam.ToLower().StartsWith("http://") || akam.ToLower().StartsWith("https://");
    if (!empty) {
      throw ErrorMessages2.CreateException("HttpException", "The url must begin with http:// or https://", new object[0]);
    }

    url = akam;
    return url;
  }

}

/// <summary>
/// Plain holder filled by ParseValidationOptions. Its public fields are set directly, and ToString
/// lists the ones that are set.
/// </summary>
internal class ValidationOptions {

  public bool StatusCode;

  public bool ResponseHeaders;

  public bool RequestHeaders;

  public bool ResponseLines;

  public bool RequestLines;

  public bool ValidateUrl;

  public bool ValidateHttpMethod;

  public bool CaseSensitive;

  public bool IgnoreOrder;

  public bool EncodeRequest;

  public bool EncodeResponse;

  /// <summary>
  /// Either "\r\n" or "\n" when built by ParseValidationOptions.
  /// </summary>
  public string LineSeparator;

  /// <summary>
  /// The line count plus 3 for a readable, non-empty test file, and 1 otherwise.
  /// </summary>
  public int ExpectedLength;

  /// <summary>
  /// Holds the path string exactly as passed to ParseValidationOptions.
  /// </summary>
  public string HttpTestFile;

  public string Tag;

  public string Description;

  public string Comment;

  /// <summary>
  /// Checks the flags in a fixed order, then LineSeparator and HttpTestFile when non-empty, passing
  /// each name to qw.uS. AppendSeparator is called before every entry except StatusCode.
  /// </summary>
  public override string ToString() {
    TextBuilder qw = new TextBuilder();
    string text;
    bool empty = !this.StatusCode;
    if (!empty) {
      qw.uS("StatusCode");
    }

    empty = !RequestHeaders;
    if (!empty) {
      AppendSeparator(qw);
      qw.uS("RequestHeaders");
    }

    empty = !ResponseHeaders;
    if (!empty) {
      AppendSeparator(qw);
      qw.uS("ResponseHeaders");
    }

    empty = !RequestLines;
    if (!empty) {
      AppendSeparator(qw);
      qw.uS("RequestLines");
    }

    empty = !ResponseLines;
    if (!empty) {
      AppendSeparator(qw);
      qw.uS("ResponseLines");
    }

    empty = !this.ValidateUrl;
    if (!empty) {
      AppendSeparator(qw);
      qw.uS("ValidateUrl");
    }

    empty = !ValidateHttpMethod;
    if (!empty) {
      AppendSeparator(qw);
      qw.uS("ValidateHttpMethod");
    }

    empty = !this.IgnoreOrder;
    if (!empty) {
      AppendSeparator(qw);
      qw.uS("IgnoreOrder");
    }

    empty = !CaseSensitive;
    if (!empty) {
      AppendSeparator(qw);
      qw.uS("CaseSensitive");
    }

    empty = !this.EncodeRequest;
    if (!empty) {
      AppendSeparator(qw);
      qw.uS("EncoderRequest");
    }

    empty = !this.EncodeResponse;
    if (!empty) {
      AppendSeparator(qw);
      qw.uS("EncoderResponse");
    }

    empty = Utilities.IsNullOrEmpty(LineSeparator);
    if (!empty) {
      AppendSeparator(qw);
      qw.uS("LineSeparator=").uS(LineSeparator);
    }

    empty = Utilities.IsNullOrEmpty(HttpTestFile);
    if (!empty) {
      AppendSeparator(qw);
      qw.uS("HttpTestFile=").uS(HttpTestFile);
    }

    text = qw.ToString();
    return text;
  }

  /// <summary>
  /// Writes "," only when s.B() is greater than zero.
  /// </summary>
  private void AppendSeparator(TextBuilder s) {
    bool empty = s.B() <= 0;
    if (!empty) {
      s.uS(",");
    }

  }

  public ByteBuffer5 Diagnostics = new ByteBuffer5();

}
}
