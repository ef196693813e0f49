/*
 * Read access to request data: method, URL forms, headers, query, form, cookies, params, files,
 * body and client details. Each keyed group pairs a list of names with a value getter. Headers and
 * query can also return every value for a name.
 */
namespace SqlFunctions
{
    internal interface IPathParts
    {
        bool IsSecure();
        bool HasHeader(string name);
        string GetMethod();
        string[] GetHeaderNames();
        string GetHeader(string name);
        string GetPath();
        string[] GetQueryNames();
        string GetQueryValue(string name);
        string GetQueryString();
        string GetContentType();
        string GetHost();
        string GetFormValue(string name);
        string[] GetFormNames();
        /// <summary>
        /// The content length is an int, so lengths above int.MaxValue cannot be reported through
        /// it.
        /// </summary>
        int GetContentLength();
        string GetUserAgent();
        string GetRemoteAddress();
        string GetProtocol();
        string[] GetHeaderValues(string name);
        string GetUrl();
        StreamWrapper GetBody();
        string GetCookie(string name);
        string[] GetCookieNames();
        string[] GetQueryValues(string name);
        string GetServerVariable(string name);
        string GetParam(string name);
        string[] GetFileNames();
        string[] GetParamNames();
        string GetScheme();
        string GetRawUrl();
        /// <summary>
        /// SetPath is the only mutator here; every other member reads.
        /// </summary>
        void SetPath(string path);
    }
}
