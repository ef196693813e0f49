using System;

namespace WebReports.Api.Common
{
    public static partial class Settings
    {
        /// <summary>The request's language is the default one (for pages shown before a session is known).</summary>
        public static void SetDefaultLanguage()
        {
            SetValue("Language", LanguageDictionary.DefaultLanguage);
        }
    }
}
