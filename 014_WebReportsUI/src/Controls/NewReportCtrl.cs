/*
 * Serves the new-report screen. LoadCallback is an Ajax entry point that loads this control,
 * starts a fresh report in the session named under initialReportPath, and then branches on the
 * reportType string. Each branch sets both the control's design type and the stored report's type,
 * then renders with a tab id and image. Page_Load passes the design type to SimpleDesignCtrl,
 * marks it new and picks the container's CSS class, so ReportType must be set before load.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using System.Resources;
using WebReports.UI.Client;
using WebReports.Ajax;
using WebReports.UI.Callbacks;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
    public partial class NewReportCtrl : BaseCtrl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // reportType holds Advanced unless the setter changed it first; IsNew is always true
            // here.
            this.SimpleDesignCtrl.ReportType = reportType;
            this.SimpleDesignCtrl.IsNew = true;
            // Express hides the heading and uses its own container class; Advanced and CrossTab
            // share a class.
            switch (reportType)
            {
                case ReportDesignType.Express:
                    NewReportLbl.Visible = false;
                    NewReportContainer.Attributes["class"] = "wrExpressReportContainer";
                    break;
                case ReportDesignType.Advanced:
                    NewReportContainer.Attributes["class"] = "wrNewReportContainer";
                    break;
                case ReportDesignType.CrossTab:
                    NewReportContainer.Attributes["class"] = "wrNewReportContainer";
                    break;
            }
        }

        /// <summary>
        /// Write-only; forwarded directly to the inner designer.
        /// </summary>
        public bool IsApi
        {
            set
            {
                this.SimpleDesignCtrl.IsApi = value;
            }
        }


        /// <summary>
        /// Base setup runs first, then the inner designer gets the same PageInfo.
        /// </summary>
        public override void Initialize(PageInfo pageInfo)
        {
            base.Initialize(pageInfo);
            this.SimpleDesignCtrl.Initialize(pageInfo);

        }
        private ReportDesignType reportType = ReportDesignType.Advanced;
        public ReportDesignType ReportType
        {
            set
            {
                reportType = value;
            }
        }
        [AjaxMethod()]
        public static ResponseContent LoadCallback(string reportType, string initialReportPath, bool isApi)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            ControlLoader controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("NewReportCtrl");

            NewReportCtrl ctrl = (NewReportCtrl)controlLoader.UserControl;
            ctrl.Initialize(pageInfo);
            ctrl.IsApi = isApi;
            // A fresh report is made the session's, not the one opened before (a dashboard, or a stored report whose
            // description the wizard would show).
            pageInfo.ReportObjectFactory.Create(wrReportType.Advanced, true);
            // Example: an initialReportPath of "Reports" gives the name "Reports\NewReport".
            pageInfo.Report.Name = initialReportPath + "\\NewReport";

            // Matching is exact and case-sensitive; any other string reaches the throw below,
            // after the new report has already been made the session's.
            switch (reportType)
            {
                case "advanced":
                    ctrl.ReportType = ReportDesignType.Advanced;
                    pageInfo.Report.ReportType = wrReportType.Advanced;
                    string advancedReportTabId = "NewAdvancedReportTab";
                    // The advanced branch renders a different tab id when the setup's designer
                    // mode is Advanced.
                    if (pageInfo.SetupData.ReportDesignerMode == wrReportDesignerMode.Advanced)
                    {
                        advancedReportTabId = "NewEtlReportTab";
                    }
                    return controlLoader.Render(advancedReportTabId, "TabAdvancedReportSelected.png");
                case "crosstab":
                    ctrl.ReportType = ReportDesignType.CrossTab;
                    // A crosstab report is stored with the Advanced report type; only its design
                    // type differs.
                    pageInfo.Report.ReportType = wrReportType.Advanced;
                    return controlLoader.Render("NewCrossTabReportTab", "TabCrossTabSelected.png");
                case "express":
                    ctrl.ReportType = ReportDesignType.Express;
                    // Express is the only branch that stores the Simple report type.
                    pageInfo.Report.ReportType = wrReportType.Simple;

                    return controlLoader.Render("ExpressReportTab", "TabExpressReportSelected.png");
            }
            throw new Exception("Unknown report type");
        }
    }
}
