/*
 * Serves the ETL settings panel. LoadCallback loads and renders the control, and Page_Load fills
 * the report-folder input from the general setup. It then builds the address for the
 * schedule-manager frame from a temporary Api instance made with the same app path and config
 * file. That instance is built while holding the PageInfo's IsApiLock, so two requests sharing the
 * same PageInfo cannot overlap in that section.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public partial class AdminGeneralEtlCtrl : UserControl
    {

        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        protected HtmlImage CloseBtn;
        protected HtmlGenericControl AdminGeneralEtlSettings;
        protected HtmlGenericControl AdminGeneralEtlReportsFolder;
        protected AdminWrappedInputCtrl EtlReportFolder;
        protected HtmlGenericControl EtlShowScheduleManager;
        protected HtmlGenericControl EtlScheduleManager;
        public PageInfo PageInfo { get; set; }

        /// <summary>
        /// Shows the ETL report folder and points the schedule manager iframe at a Lanvalin home
        /// URL built by a separate Api instance.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new[] { "AdminGeneralEtlCtrl" });
            EtlReportFolder.Value = PageInfo.SetupData.General.EtlReportFolder;

            var appPath = PageInfo.SetupData.RawData.appPath;
            var configFn = PageInfo.SetupData.RawData.configFn;
            string url = null;

            // The URL is built and the attribute set inside the lock, so two requests on the same
            // PageInfo do not run this section at the same time.
            lock (PageInfo.IsApiLock)
            {
                using (new PageInfoActive($"{nameof(AdminGeneralEtlCtrl)}.{nameof(Page_Load)}"))
                {
                    try
                    {
                        var api = new Api.Api(appPath, configFn, null, false);

                        // Dashboard designer mode, no tabs and the home action shape the URL that
                        // is built next.
                        api.SetupData.ReportDesignerMode = wrReportDesignerMode.DashboardDesigner;
                        api.ShowTabs = false;
                        api.Action = wrApiAction.LanvalinHome;

                        url = api.GetUrlParamString($"LanvalinHome", true);
                    }
                    finally
                    {
                        // Leaves the session's page info out of API mode even when building the URL
                        // throws.
                        PageInfo.IsApi = false;
                    }
                }

                // If building the URL throws, the exception propagates once the finally block has
                // run, so this line and the exit log are never reached.
                EtlScheduleManager.Attributes.Add("data-src", url);
            }

            logger.Info(nameof(Page_Load) + " Exit");
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadonlySessionRequired, pageInfoRequired: true)]
        // ReSharper disable once InconsistentNaming
        public static ResponseContent LoadCallback()
        {
            var pageInfo = SessionVar.GetPageInfo(true);
            var loader = new ControlLoader(pageInfo);
            loader.LoadControl(nameof(AdminGeneralEtlCtrl));
            var cont = (AdminGeneralEtlCtrl)loader.UserControl;
            cont.PageInfo = pageInfo;
            // Renders into the element named "AdminGeneralEtlSettings" with the ETL tree image.
            return loader.Render("AdminGeneralEtlSettings", "TreeEtl.png");
        }
    }
}
