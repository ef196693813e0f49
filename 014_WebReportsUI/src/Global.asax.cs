/*
 * Sets up application-wide state and rewrites each request and response for the web app. At
 * startup it initializes logging, configuration, temp-file handling, the component license and the
 * TLS protocol set. It also closes the headless browser processes at shutdown. Each request gets
 * fixed compatibility and exposure headers, long caching for font files, and fallback paths for
 * missing theme images. Before headers go out, it adjusts SameSite attributes on Set-Cookie and
 * adds CORS headers from configuration. When a session ends, its cached configuration is cleared
 * under the application lock.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using WebReports.Api.Common;
using WebReports.Api.Widgets;
using WebReports.UI.Controls;

namespace WebReports.UI
{
    public class Global : HttpApplication
    {
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        protected void Application_Start(object sender, EventArgs e)
        {
            Log.Initialize(new FileInfo(Server.MapPath("~/Config/log4net.config")));
            SystemConfiguration.Initialize();
            TempFileMgmt.IsEnabled = SystemConfiguration.TempFileMgmtEnabled;
            Utilities.InitializeSyncfusionLicense();

            if (SystemConfiguration.SecurityProtocol != null)
            {
                // The setting is a comma-separated list of SecurityProtocolType names. For
                // example, "Tls12, Tls13" leaves exactly Tls12 | Tls13 enabled.
                string[] protocols = SystemConfiguration.SecurityProtocol.Split(new char[] { ',' });
                if (protocols.Length != 0 && !string.IsNullOrEmpty(protocols[0]))
                {
                    // When the first entry is non-empty, the protocol set is reset first, so the
                    // listed protocols replace the existing ones. If the first entry is empty, the
                    // listed protocols are added to the existing set.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                }
                foreach (string protocol in protocols)
                {
                    SecurityProtocolType protocolType = SecurityProtocolType.SystemDefault;
                    // Entries that do not parse, after trimming, are skipped without an error.
                    if (Enum.TryParse<SecurityProtocolType>(protocol.Trim(), out protocolType))
                    {
                        ServicePointManager.SecurityProtocol |= protocolType;
                    }
                }
            }
        }

        protected void Application_End(object sender, EventArgs e)
        {
            PuppeteerWidgetRasterizer.CloseChromimumProcesses();
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            Response.AppendHeader("X-UA-Compatible", "IE=Edge");
            Response.AppendHeader("p3p", "CP=\"CAO PSA OUR\"");
            Response.AppendHeader("X-Lanvalin-Location", Response.ApplyAppPathModifier(Context.Request.Url.AbsolutePath));
            Response.AppendHeader("Access-Control-Expose-Headers", "Content-Disposition,X-Lanvalin-Location");

            string extension = Request.CurrentExecutionFilePathExtension;

            // Font files are marked publicly cacheable with the largest possible expiry, so
            // clients do not request them again.
            if (extension == ".woff" || extension == ".woff2")
            {
                Response.Cache.SetCacheability(HttpCacheability.Public);
                Response.Cache.SetExpires(DateTime.MaxValue);
                Response.Cache.SetValidUntilExpires(true);
            }

            // Image requests whose file does not exist are rewritten to a fallback path instead of
            // returning not-found.
            if (extension == ".png" || extension == ".svg" || extension == ".gif")
            {
                if (!File.Exists(Request.PhysicalPath))
                {
                    string requestPath = Request.Path;

                    if (requestPath.Contains("/svg/"))
                    {
                        string separator = Path.DirectorySeparatorChar.ToString();
                        // A missing SVG under a svg folder first tries the PNG in the parent
                        // folder. For example, /Themes/Dark/Images/svg/icon.svg is served from
                        // /Themes/Dark/Images/icon.png when that file exists.
                        string pngPhysicalPath = Request.PhysicalPath.Replace(separator + "svg" + separator, separator).Replace(".svg", ".png");
                        if (File.Exists(pngPhysicalPath))
                        {
                            Context.RewritePath(requestPath.Replace("/svg/", "/").Replace(".svg", ".png"));
                            return;
                        }
                    }

                    string fileName = Path.GetFileName(requestPath);
                    // Adding 18 keeps "/ApplicationThemes" without its trailing slash. For
                    // example, /app/ApplicationThemes/Dark/Images/x.png gives
                    // /app/ApplicationThemes/Basic/Images/x.png, and a request under svg keeps the
                    // svg subfolder.
                    int themeRootLength = requestPath.IndexOf("/ApplicationThemes/") + 18;
                    string themeRoot = requestPath.Substring(0, themeRootLength);
                    string subFolder = requestPath.Contains("/svg/") ? "svg" : "";
                    // Path.Combine skips the empty subfolder, and the backslash replacement turns
                    // the combined file path back into a URL path.
                    Context.RewritePath(Path.Combine(themeRoot, "Basic/Images", subFolder, fileName).Replace("\\", "/"));
                }
            }
        }

        protected void Application_AcquireRequestState(object source, EventArgs e)
        {
        }

        protected void Application_EndRequest(object sender, EventArgs e)
        {
        }

        public void Session_OnStart()
        {
            logger.Info("New Session:" + Session.SessionID);
        }

        protected void Application_PreSendRequestHeaders(object source, EventArgs e)
        {
            // Cookie rewriting runs only when SameSite handling is configured and this response
            // actually sets a cookie.
            if (SystemConfiguration.SameSiteCookiesMode != SameSiteCookiesMode.Default && !string.IsNullOrEmpty(Response.Headers["Set-Cookie"]))
            {
                if (UIUtilities.ShouldSendSameSiteNone(Request.UserAgent))
                {
                    // SameSite=None is only valid with Secure, so it is forced only over HTTPS.
                    // Proxy forwarding headers count as HTTPS too. The x-lanvalin-samesite header
                    // records which branch ran.
                    if (Utilities.IsUserConnectedViaHttps(Request.Headers["X-Forwarded-Proto"], Request.Headers["Forwarded"], Request.IsSecureConnection))
                    {
                        string cookie = Response.Headers["Set-Cookie"];
                        Response.Headers["x-lanvalin-samesite"] = "force-none";
                        // Lax and Strict become None, and SameSite=None and Secure are appended
                        // only when they are missing. For example, "a=1; SameSite=Lax" becomes
                        // "a=1; SameSite=None; Secure".
                        cookie = cookie.Replace("SameSite=Lax", "SameSite=None");
                        cookie = cookie.Replace("SameSite=Strict", "SameSite=None");
                        if (!cookie.Contains("SameSite"))
                        {
                            cookie += "; SameSite=None";
                        }
                        if (!cookie.Contains("Secure"))
                        {
                            cookie += "; Secure";
                        }
                        Response.Headers["Set-Cookie"] = cookie;
                    }
                    else
                    {
                        Response.Headers["x-lanvalin-samesite"] = "skip-insecure";
                    }
                }
                else
                {
                    string cookie = Response.Headers["Set-Cookie"];
                    Response.Headers["x-lanvalin-samesite"] = "remove";
                    // For user agents that should not receive None, every SameSite attribute is
                    // stripped. For example, "a=1; path=/; SameSite=Lax" becomes "a=1; path=/".
                    Regex sameSiteRegex = new Regex(";?\\s*SameSite=\\w+");
                    cookie = sameSiteRegex.Replace(cookie, "");
                    Response.Headers["Set-Cookie"] = cookie;
                }
            }

            Response.AppendHeader("Access-Control-Expose-Headers", "Access-Control-Allow-Origin,Access-Control-Allow-Credentials");

            if (SystemConfiguration.CorsAllowedOrigins != null && !string.IsNullOrEmpty(Request.Headers["Origin"]))
            {
                string requestOrigin = Request.Headers["Origin"];
                // The Origin is checked against each trimmed comma-separated wildcard pattern, and
                // it is sent back only when one of them matches.
                bool isAllowed = SystemConfiguration.CorsAllowedOrigins.Split(new char[] { ',' })
                    .Select(pattern => pattern.Trim())
                    .Any(allowedOrigin => Utilities.IsWildcardMatch(allowedOrigin, requestOrigin));
                if (isAllowed)
                {
                    Response.AppendHeader("Access-Control-Allow-Origin", requestOrigin);
                    // Vary: Origin stops caches from serving a response allowed for one origin to
                    // a different origin.
                    Response.AppendHeader("Vary", "Origin");
                }
            }

            if (!string.IsNullOrEmpty(SystemConfiguration.AccessControlAllowCredentials))
            {
                // The configured credentials value is lowercased, so "True" is sent as "true".
                Response.AppendHeader("Access-Control-Allow-Credentials", SystemConfiguration.AccessControlAllowCredentials.ToLower());
            }
        }

        public void Session_OnEnd()
        {
            // The application lock is held while the session's cached configuration is deleted,
            // and the finally block releases it even if the deletion throws.
            Application.Lock();
            try
            {
                string sessionId = Session.SessionID;
                logger.Info("Clearing session cache for: " + sessionId);
                SessionCache<System.Data.DataSet>.DeleteConfig(sessionId);
            }
            finally
            {
                Application.UnLock();
            }
        }
    }
}
