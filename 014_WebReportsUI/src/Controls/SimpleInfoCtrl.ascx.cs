/*
 * Shows the report name and description step, passing its PageInfo to the name and description
 * controls. ReloadCallback loads the report the client names from the repository into the session
 * PageInfo. It then stores the title-cased report type in the request items and renders a new
 * instance of this control.
 */
namespace WebReports.UI.Controls
{
    using System;
    using System.Globalization;
    using System.Web;
    using System.Web.UI;
    using WebReports.Ajax;
    using WebReports.Api.Common;
    using WebReports.Api.Reports;
    using WebReports.UI.Callbacks;
    using WebReports.UI.Client;

    public partial class SimpleInfoCtrl : UserControl
    {
        private ReportDesignType reportType = ReportDesignType.Express;

        private PageInfo pageInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "SimpleInfoCtrl");
        }

        public PageInfo PageInfo
        {
            set
            {
                pageInfo = value;
                ReportNameCtrl.PageInfo = value;
                ReportDescriptionCtrl.PageInfo = value;
            }
        }

        public ReportDesignType ReportType
        {
            set
            {
                reportType = value;
            }
        }

        [AjaxMethod()]
        public static ResponseContent ReloadCallback(ClientSimpleReport simpleReport, string reportType)
        {
            var pageInfo = SessionVar.GetPageInfo(true);
            // Loads by the name the client sent, so the name and description are rendered from the
            // stored report.
            pageInfo.ReportObjectFactory.LoadFromRepository(simpleReport.Name.Name);
            
            HttpContext.Current.Items["reporttype"] =
                CultureInfo.CurrentCulture.TextInfo.ToTitleCase(reportType.ToLower());

            var controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("SimpleInfoCtrl");

            var infoCtrl = (SimpleInfoCtrl)controlLoader.UserControl;
            infoCtrl.PageInfo = pageInfo;

            // Unlike the other reload callbacks, this passes "SimpleInfoTitleLbl" to Render.
            return controlLoader.Render("SimpleInfoTitleLbl");
        }
    }
}
