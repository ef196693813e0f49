using System.Web;

namespace WebReports.Api.Common
{
    public partial class LanguageDictionary
    {
        /// <summary>The request's language (or the configured one).</summary>
        public LanguageDictionary() : this(null, HttpContext.Current) { }

        /// <summary>The entry for key; defaultText when there is none.</summary>
        public LanguageInfo GetInfo(string key, string defaultText)
        {
            return key != null && Dict.ContainsKey(key) ? Dict[key] : new LanguageInfo(defaultText);
        }
    }

    public partial class UdfFunction
    {
        /// <summary>The function as a tooltip shows it: name(arguments) and its description, as HTML.</summary>
        public string DisplayHtml(PageInfo pageInfo)
        {
            var args = new System.Collections.Generic.List<string>();
            foreach (UdfFunctionArgumentInfo a in ArgumentsList)
                args.Add(HttpUtility.HtmlEncode(a.Optional ? "[" + a.Name + "]" : a.Name));
            return "<b>" + HttpUtility.HtmlEncode(Name) + "(" + string.Join(", ", args) + (VariableArguments ? ", ..." : "") + ")</b><br>" + HttpUtility.HtmlEncode(Description ?? "");
        }
    }
}
