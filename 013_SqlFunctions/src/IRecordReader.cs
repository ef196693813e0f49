/*
 * A request client. Headers, form fields, parameters, cookies, user agent, referer, origin, proxy
 * and certificate settings, timeouts, content type, boundary and request body are set through
 * accessor pairs. Get, Post, Put, Delete and Head each return a string and have a WithBody variant
 * that takes a name. The response is read back as status code and text, media type, redirect URL,
 * text, bytes or a stream, and as PropertyMap collections of cookies and headers.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
namespace SqlFunctions {
  internal interface IRecordReader {
    void SetHandler(IResultHandler message);
    void AddFormField(string property, string jValue);
    void SetHeader(string key, string val);
    void AddHeader(String name, String jValue);
    string Get();
    string GetWithBody(String name);
    string Post();
    string PostWithBody(String name);
    string Put();
    string PutWithBody(String name);
    string Delete();
    string DeleteWithBody(String name);
    string Head();
    string HeadWithBody(String name);
    string UploadWithBody(String name);
    void Reset();
    string GetResponseMediaType();
    int GetStatusCode();
    string GetRedirectUrl();
    string GetStatusText();
    string ReadText();
    byte[] ReadBytes();
    Stream OpenResponseStream();
    PropertyMap GetBytes();
    PropertyMap GetResponseCookies();
    string GetUserName();
    string GetPassword();
    string GetProtocolVersion();
    void SetProtocolVersion(String JValue);
    string GetRequestBody();
    void SetRequestBody(String JValue);
    PropertyMap GetHeaders();
    void SetHeaders(PropertyMap jValue);
    string GetUserAgent();
    void SetUserAgent(String JValue);
    /// <summary>
    /// GetReferer and SetReferer are a separate pair from GetReferrer and SetReferrer further down.
    /// </summary>
    string GetReferer();
    void SetReferer(String JValue);
    string GetCookie();
    void SetCookie(String JValue);
    string GetHost();
    void SetHost(String JValue);
    /// <summary>
    /// A separate int pair from GetTimeoutSeconds and SetTimeoutSeconds below.
    /// </summary>
    int GetTimeout();
    void SetTimeout(int JValue);
    string GetProxyHost();
    void SetProxyHost(String JValue);
    string GetProxyUser();
    void SetProxyUser(String JValue);
    string GetProxyPassword();
    void SetProxyPassword(String JValue);
    string GetCertificatePath();
    void SetCertificatePath(String JValue);
    void SetRequestMode(String JValue);
    string GetRequestMode();
    string GetContentType();
    void SetContentType(String JValue);
    int GetMaxResponseSize();
    void SetMaxResponseSize(int JValue);
    void SetBoundary(String JValue);
    string GetBoundary();
    void SetReferrer(String JValue);
    string GetReferrer();
    string GetOrigin();
    void SetOrigin(String JValue);
    PropertyMap GetParameters();
    void SetParameters(PropertyMap jValue);
    void AddParameter(string name, string jValue);
    int GetTimeoutSeconds();
    void SetTimeoutSeconds(int JValue);
    /// <summary>
    /// Upload file, file path, download path and resolved path each go through their own members,
    /// some with only a getter or only a setter.
    /// </summary>
    string GetDownloadPath();
    void SetUploadFile(String JValue);
    string GetResolvedFilePath();
    void SetFilePath(String JValue);
    string GetPostData();
    void SetTag(String JValue);
    string GetTag();
    bool GetFollowRedirects();
    void SetFollowRedirects(bool JValue);
    string GetAccept();
    void SetAccept(String JValue);
  }
}
