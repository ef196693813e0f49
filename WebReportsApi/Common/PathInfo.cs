using System.IO;
using System.Text.RegularExpressions;

namespace WebReports.Api.Common
{
    /// <summary>Turns the paths that settings and requests give into file-system paths.</summary>
    public partial class PathInfo
    {
        private static readonly Regex CookielessSessionId = new Regex(@"[\\/]\([A-Z]\([^)]*\)\)(?=[\\/]|$)");

        /// <summary>
        /// A rooted path as is, "~/x" or a relative path against the application folder; with
        /// create, a missing folder is made.
        /// </summary>
        public static string MapPath(string path, bool create)
        {
            path = path.Replace('\\', '/');
            if (path.StartsWith("~"))
            {
                path = path.TrimStart('~', '/');
            }
            string full = Path.GetFullPath(Path.IsPathRooted(path) ? path : Path.Combine(Utilities.GetApplicationDir(""), path));
            if (create)
            {
                Directory.CreateDirectory(full);
            }
            return full;
        }

        public static string MapPath(string basePath, string subPath, bool create)
        {
            return MapPath(Path.Combine(basePath, subPath), create);
        }

        /// <summary>Drops a cookieless session segment such as "/(S(abc123))" from a mapped path.</summary>
        public static string RemoveCookielessSessionID(string path)
        {
            return CookielessSessionId.Replace(path, "");
        }
    }
}
