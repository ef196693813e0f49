namespace WebReports.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.UI.HtmlControls;
    using Newtonsoft.Json;
    using WebReports.Api.Common;
    using HttpContext = System.Web.HttpContext;

    /// <summary>
    /// Code-behind for the LanvalinJSEmbed page
    /// </summary>
    public partial class LanvalinJSEmbed : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected WebReportsCtrl WebReportsCtrl;

        /// <summary>
        /// Events handler of the Load event
        /// Restores the scripts loaded for the session given in the request
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Restores the scripts already loaded for the session named by "sn"; an unknown
            // session leaves the request as it is.
            if (Request.Params["sn"] != null)
            {
                var sessionData = SessionVar.GetSessionData(Request.Params["sn"]);
                if (sessionData == null)
                {
                    return;
                }

                var loadedScripts = sessionData.LoadedScripts;

                if (!string.IsNullOrEmpty(loadedScripts))
                {
                    // The previous script map is kept only as a fallback for when the session
                    // lists no scripts.
                    var previousScripts = HttpContext.Current.Items["scripts"] ?? new Dictionary<string, object>();

                    // The values are unused; only the keys are read as script names, and the
                    // HashSet removes duplicates first.
                    var embedScripts = JsonConvert.DeserializeObject<HashSet<string>>(loadedScripts)
                        .ToDictionary(p => p, _ => string.Empty as object);

                    HttpContext.Current.Items["scripts"] = embedScripts.Count > 0 ? embedScripts : previousScripts;
                }
            }
        }
    }
}
