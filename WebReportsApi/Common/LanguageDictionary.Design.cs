namespace WebReports.Api.Common
{
    public partial class LanguageDictionary
    {
        /// <summary>The entry for key; a missing one gives defaultText (a theme's or function's own name).</summary>
        public LanguageInfo GetInfo(string key, string defaultText)
        {
            return ContainsKey(key) ? GetInfo(key, true) : new LanguageInfo(defaultText ?? "");
        }
    }
}
