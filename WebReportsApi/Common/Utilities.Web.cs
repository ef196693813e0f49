using System;
using System.Text.RegularExpressions;

namespace WebReports.Api.Common
{
    public static partial class Utilities
    {
        private static readonly Regex ScriptTagRegex = new Regex(@"<\s*?script(>|\s[^>]*?>).*?<\s*?/\s*?script\s*?>|<\s*?script[^>]*?/>|<\s*?/?\s*?iframe[^>]*?>", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled);

        /// <summary>Removes script and iframe tags from text that came from the client.</summary>
        public static string RemoveScriptAttacks(this string text)
        {
            return string.IsNullOrEmpty(text) ? text : ScriptTagRegex.Replace(text, "");
        }

        /// <summary>Whether the client reached the site over HTTPS, directly or through a proxy that says so.</summary>
        public static bool IsUserConnectedViaHttps(string xForwardedProto, string forwarded, bool isSecureConnection)
        {
            return isSecureConnection
                || string.Equals(xForwardedProto?.Split(',')[0].Trim(), "https", StringComparison.OrdinalIgnoreCase)
                || (forwarded != null && Regex.IsMatch(forwarded, @"proto=""?https\b", RegexOptions.IgnoreCase));
        }

        /// <summary>Matches text against a pattern where * stands for any run of characters (case-insensitive).</summary>
        public static bool IsWildcardMatch(string pattern, string text)
        {
            return Regex.IsMatch(text ?? "", "^" + Regex.Escape(pattern ?? "").Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);
        }

        /// <summary>The engine's version.</summary>
        public static Version GetVersion()
        {
            return typeof(Utilities).Assembly.GetName().Version;
        }
    }
}
