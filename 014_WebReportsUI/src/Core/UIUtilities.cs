using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.UI;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    /// <summary>Helpers the pages, controls and callbacks share.</summary>
    public static partial class UIUtilities
    {
        private const string ScriptResourceUrl = "WrScriptResource.axd?s={0}";
        private static int uniqueId;

        public static void RegisterJavascriptResource(Control ctrl, string scriptName, bool registerInPage = true)
        {
            RegisterJavascriptResource(ctrl, new string[] { scriptName }, registerInPage);
        }

        public static void RegisterJavascriptResource(Control ctrl, params string[] scriptNames)
        {
            RegisterJavascriptResource(ctrl, scriptNames, true);
        }

        /// <summary>
        /// Records the named client scripts for this request (HttpContext.Items["scripts"], which a
        /// ControlLoader response hands to the client) and, with registerInPage, adds them to the page
        /// as one WrScriptResource.axd include.
        /// </summary>
        public static void RegisterJavascriptResource(Control ctrl, string[] scriptNames, bool registerInPage)
        {
            if (scriptNames == null || scriptNames.Length == 0)
                return;
            HttpContext context = HttpContext.Current;
            var scripts = context.Items["scripts"] as Dictionary<string, object>;
            if (scripts == null)
                context.Items["scripts"] = scripts = new Dictionary<string, object>();
            foreach (string name in scriptNames)
                scripts[name] = null;
            if (registerInPage && ctrl.Page != null)
            {
                string names = string.Join(",", scriptNames);
                ctrl.Page.ClientScript.RegisterClientScriptInclude(typeof(UIUtilities), names, string.Format(ScriptResourceUrl, HttpUtility.UrlEncode(names)));
            }
        }

        /// <summary>The URL of a theme image ("Images/X.png"); a missing one falls back to the Basic theme (Global).</summary>
        public static string GetImageSource(string src, PageInfo pageInfo)
        {
            if (string.IsNullOrEmpty(src) || Regex.IsMatch(src, @"^(\w+:|/|data:|ApplicationThemes/)", RegexOptions.IgnoreCase))
                return src;
            return "ApplicationThemes/Basic/" + src.TrimStart('.', '/');
        }

        /// <summary>Plain text as HTML: encoded, line breaks as &lt;br /&gt;.</summary>
        public static string ConvertTextToHtml(string text)
        {
            return string.IsNullOrEmpty(text) ? text : HttpUtility.HtmlEncode(text).Replace("\r\n", "\n").Replace("\n", "<br />");
        }

        /// <summary>An id prefix no other control of this application has.</summary>
        public static string GetUniqueIdPrefix()
        {
            return "wr" + Interlocked.Increment(ref uniqueId).ToString("x");
        }

        /// <summary>
        /// Shows an error in place of the control's content: the language text of messageId, with the
        /// exception's message when showErrorDetail is set.
        /// </summary>
        public static void RegisterPageError(Control ctrl, string messageId, Exception ex = null, bool showErrorDetail = false)
        {
            string text;
            try
            {
                text = LanguageDictionary.GetLanguageInfo(messageId, true).Html;
            }
            catch (Exception)
            {
                text = messageId;
            }
            var error = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            error.Attributes["class"] = "wrPageError";
            error.InnerHtml = text + (showErrorDetail && ex != null ? "<pre>" + HttpUtility.HtmlEncode(ex.Message) + "</pre>" : "");
            ctrl.Controls.Clear();
            ctrl.Controls.Add(error);
        }

        /// <summary>A query string parameter of the current request.</summary>
        public static string GetUrlParam(string name)
        {
            return HttpContext.Current.Request.QueryString[name];
        }

        /// <summary>
        /// False for the browsers that reject or mistreat SameSite=None cookies: iOS 12 and Safari on
        /// macOS 10.14, Chrome 51-66 and UC Browser before 12.13.2.
        /// </summary>
        public static bool ShouldSendSameSiteNone(string userAgent)
        {
            if (string.IsNullOrEmpty(userAgent))
                return true;
            if (Regex.IsMatch(userAgent, @"\(iP.+; CPU .*OS 12[_\d]*.*\) AppleWebKit/") ||
                Regex.IsMatch(userAgent, @"\(Macintosh;.*Mac OS X 10_14[_\d]*.*\) AppleWebKit/.*Version/.* Safari/"))
                return false;
            Match chrome = Regex.Match(userAgent, @"Chrom(e|ium)/(\d+)\.");
            if (chrome.Success)
            {
                int major = int.Parse(chrome.Groups[2].Value);
                if (major >= 51 && major <= 66)
                    return false;
            }
            Match uc = Regex.Match(userAgent, @"UCBrowser/(\d+)\.(\d+)\.(\d+)");
            if (uc.Success)
            {
                Version v = new Version(int.Parse(uc.Groups[1].Value), int.Parse(uc.Groups[2].Value), int.Parse(uc.Groups[3].Value));
                return v >= new Version(12, 13, 2);
            }
            return true;
        }
    }
}
