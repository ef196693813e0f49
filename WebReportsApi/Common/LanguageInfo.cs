namespace WebReports.Api.Common
{
    /// <summary>One entry of a language file: the text (as HTML), its tooltip and an image.</summary>
    public partial class LanguageInfo
    {
        public string Html = "";
        public string Tooltip = "";
        public string Image = "";

        public LanguageInfo() { }

        public LanguageInfo(string html) { Html = html; }
    }
}
