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

        /// <summary>The engine's version.</summary>
        public static Version GetVersion()
        {
            return typeof(Utilities).Assembly.GetName().Version;
        }
    }
}
