using System;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// The application's home control (~/WebReportsCtrl.ascx, on LanvalinHome.aspx, ApiHome.aspx and
    /// LanvalinJSEmbed.aspx): joins the session the API opened ("sn") or opens one from the configuration file.
    /// </summary>
    public class WebReportsCtrl : WebReportsAppInit
    {
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        protected void Page_Load(object sender, EventArgs e)
        {
            Intialize();
        }

        protected override bool CreateSession()
        {
            pageInfo = SessionVar.GetPageInfo(true);
            if (pageInfo == null)
            {
                pageInfo = new PageInfo(false, true, false);
                SessionData sessionData = pageInfo.LoadFromConfig(configFile, languageFile);
                SessionVar.SetPageInfo(pageInfo, sessionData);
                logger.DebugFormat("Created SessionNum: {0}", pageInfo.SessionNum);
            }
            return true;
        }
    }
}
