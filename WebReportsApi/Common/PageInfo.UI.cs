using System;

namespace WebReports.Api.Common
{
    public partial class PageInfo
    {
        public PageInfo()
        {
        }

        public PageInfo(bool isTemporary, bool loadDefaults, bool isApi)
        {
            SessionNum = isTemporary ? null : Guid.NewGuid().ToString("N");
            SetupData = new SetupData();
        }

        public string SessionNum { get; set; }
        public LanguageDictionary LanguageDict { get; set; }

        /// <summary>Opens the session on Config/&lt;configFn&gt; in the given language (empty: the configured one).</summary>
        public SessionData LoadFromConfig(string configFn, string languageFile)
        {
            SetupData.ConfigFn = configFn;
            LanguageDict = new LanguageDictionary(languageFile, System.Web.HttpContext.Current);
            Settings.SetValue("Language", LanguageDict.Language);
            return new SessionData();
        }

        /// <summary>Opens an admin session (error detail shown) on the configuration file.</summary>
        public SessionData LoadFromAdmin(string configFn, string languageFile)
        {
            SetupData.IsAdmin = true;
            return LoadFromConfig(configFn, languageFile);
        }
    }
}
