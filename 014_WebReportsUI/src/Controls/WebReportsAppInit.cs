using System.Configuration;
using System.Web.UI;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Base of the application's top controls (WebReportsCtrl, WebAdminCtrl): opens the session (PageInfo) from
    /// the configuration file, then loads the control's data and client scripts.
    /// </summary>
    public abstract class WebReportsAppInit : UserControl
    {
        /// <summary>The configuration file under Config/ (appSettings "ConfigFile", else WebReports.xml).</summary>
        protected string configFile = ConfigurationManager.AppSettings["ConfigFile"] ?? "WebReports.xml";
        /// <summary>The language file (request parameter "l"; empty for the configured language).</summary>
        protected string languageFile;
        protected PageInfo pageInfo;

        public PageInfo PageInfo
        {
            get { return pageInfo; }
        }

        protected void Intialize()
        {
            languageFile = UIUtilities.GetUrlParam("l");
            if (CreateSession())
            {
                LoadData();
                LoadJavascript();
            }
        }

        protected abstract bool CreateSession();

        protected virtual void LoadData()
        {
        }

        protected virtual void LoadJavascript()
        {
        }
    }
}
