namespace WebReports.Api.Common
{
    public partial class PageInfo
    {
        public LanguageDictionary LanguageDict { get; set; }
        /// <summary>Warnings for the admin console, shown once on its next page load.</summary>
        public System.Collections.Generic.List<string> AdminMsgs { get; } = new System.Collections.Generic.List<string>();

        /// <summary>Opens the web UI's session on Config/&lt;configFn&gt; of the site, in the given language (empty: the request's).</summary>
        public SessionData LoadFromConfig(string configFn, string languageFile)
        {
            LoadSetup(Utilities.GetApplicationDir(""), configFn);
            LanguageDict = new LanguageDictionary(languageFile, System.Web.HttpContext.Current);
            Settings.SetValue("Language", LanguageDict.Language);
            return new SessionData();
        }

        /// <summary>Opens an admin session (error detail shown) on the configuration file.</summary>
        public SessionData LoadFromAdmin(string configFn, string languageFile)
        {
            SessionData sessionData = LoadFromConfig(configFn, languageFile);
            SetupData.IsAdmin = true;
            SetupData.ShowErrorDetail = true;
            return sessionData;
        }
    }
}
