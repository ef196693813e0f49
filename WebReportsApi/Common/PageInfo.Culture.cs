using System.Globalization;
using System.Web;

namespace WebReports.Api.Common
{
    public partial class PageInfo
    {
        /// <summary>The culture of the session's language (invariant when it names none).</summary>
        public CultureInfo CultureInfo
        {
            get
            {
                try { return CultureInfo.GetCultureInfo(LanguageDict == null ? LanguageDictionary.DefaultLanguage : LanguageDict.Language); }
                catch (CultureNotFoundException) { return CultureInfo.InvariantCulture; }
            }
        }

        public CultureInfo InvariantCulture { get { return CultureInfo.InvariantCulture; } }
    }

    /// <summary>Time zones the server knows.</summary>
    public static partial class LanvalinTime
    {
        public static string[] TimeZoneNames
        {
            get { return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.TimeZoneInfo.GetSystemTimeZones(), z => z.Id)); }
        }
    }

    public static partial class Utilities
    {
        public static string[] SplitString(string value, string separator)
        {
            return value == null ? new string[0] : value.Split(new[] { separator }, System.StringSplitOptions.None);
        }
    }

    public partial class HtmTableCell
    {
        public bool Checked { get; set; }
    }
}

