namespace WebReports.Api.Common
{
    public partial class LanguageDictionary
    {
        /// <summary>The entry for key; a missing one gives fallbackText.</summary>
        public LanguageInfo GetInfo(string key, string fallbackText)
        {
            return ContainsKey(key) ? GetInfo(key, true) : new LanguageInfo(fallbackText ?? "");
        }
    }
}
