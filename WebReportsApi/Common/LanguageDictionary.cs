using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Xml;

namespace WebReports.Api.Common
{
    /// <summary>
    /// The text of one language, read from Config/Languages/&lt;language&gt;.xml:
    /// &lt;Language&gt;&lt;Item Id="key" Tooltip="..." Image="..."&gt;text&lt;/Item&gt;...&lt;/Language&gt;.
    /// Files are read once and reread when they change; LanguageGuid changes with them.
    /// </summary>
    public partial class LanguageDictionary
    {
        public const string DefaultLanguage = "en-us";

        private class LoadedFile
        {
            public DateTime WriteTime;
            public Guid Guid;
            public Dictionary<string, LanguageInfo> Dict;
        }

        private static readonly Dictionary<string, LoadedFile> Loaded = new Dictionary<string, LoadedFile>(StringComparer.OrdinalIgnoreCase);

        public string Language { get; private set; }
        public Guid LanguageGuid { get; private set; }
        public Dictionary<string, LanguageInfo> Dict { get; private set; }

        public LanguageDictionary(string language, HttpContext context)
        {
            Language = string.IsNullOrEmpty(language) ? (Settings.GetValue("Language") as string ?? DefaultLanguage) : language;
            LoadedFile file = Load(Language);
            Dict = file.Dict;
            LanguageGuid = file.Guid;
        }

        private static LoadedFile Load(string language)
        {
            if (language.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw new ArgumentException("Invalid language: " + language);
            string path = Path.Combine(Utilities.GetApplicationDir(""), "Config", "Languages", language + ".xml");
            if (!System.IO.File.Exists(path))
                throw new FileNotFoundException("Language file not found: " + language);
            DateTime writeTime = System.IO.File.GetLastWriteTimeUtc(path);
            lock (Loaded)
            {
                LoadedFile file;
                if (Loaded.TryGetValue(language, out file) && file.WriteTime == writeTime)
                    return file;
                var doc = new XmlDocument();
                doc.Load(path);
                var dict = new Dictionary<string, LanguageInfo>(StringComparer.OrdinalIgnoreCase);
                foreach (XmlElement item in doc.DocumentElement.SelectNodes("Item"))
                    dict[item.GetAttribute("Id")] = new LanguageInfo(item.InnerText) { Tooltip = item.GetAttribute("Tooltip"), Image = item.GetAttribute("Image") };
                return Loaded[language] = new LoadedFile { WriteTime = writeTime, Guid = Guid.NewGuid(), Dict = dict };
            }
        }

        public bool ContainsKey(string key)
        {
            return key != null && Dict.ContainsKey(key);
        }

        /// <summary>The entry for key; a missing one gives the key itself as text when textFallback is set, else empty text.</summary>
        public LanguageInfo GetInfo(string key, bool textFallback = true)
        {
            LanguageInfo info;
            if (key != null && Dict.TryGetValue(key, out info))
                return info;
            return new LanguageInfo(textFallback ? key : "");
        }

        /// <summary>The entry in the current session's language (the request's "Language" setting when there is no session).</summary>
        public static LanguageInfo GetLanguageInfo(string id, bool textFallback = true)
        {
            PageInfo pageInfo = HttpContext.Current?.Session != null ? SessionVar.GetPageInfo(true) : null;
            LanguageDictionary dict = pageInfo?.LanguageDict ?? new LanguageDictionary(null, HttpContext.Current);
            return dict.GetInfo(id, textFallback);
        }
    }
}
