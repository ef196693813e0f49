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

namespace WebReports.Api.Common
{
    public partial class PageInfo
    {
        /// <summary>
        /// A copy with a setup of its own, for a request that may read the session but not change it (read-only
        /// session state): what the request changes goes with the copy.
        /// </summary>
        public PageInfo CopyForRead()
        {
            var copy = (PageInfo)MemberwiseClone();
            if (SetupData != null)
                copy.SetupData = SetupData.CopyForRead();
            return copy;
        }
    }

    public partial class SetupData
    {
        /// <summary>A copy whose stored settings (everything the config file holds) are its own.</summary>
        public SetupData CopyForRead()
        {
            var writer = new System.IO.StringWriter();
            serializer.Serialize(writer, this);
            var stored = (SetupData)serializer.Deserialize(new System.IO.StringReader(writer.ToString()));
            var copy = (SetupData)MemberwiseClone();
            foreach (var property in typeof(SetupData).GetProperties())
                if (property.CanRead && property.CanWrite && !property.IsDefined(typeof(System.Xml.Serialization.XmlIgnoreAttribute), true))
                    property.SetValue(copy, property.GetValue(stored));
            return copy;
        }
    }
}
