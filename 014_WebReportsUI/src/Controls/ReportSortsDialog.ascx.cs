/*
 * Serves the sorts dialog over Ajax, and both callbacks first rebuild the report in the session
 * PageInfo from the client's reportData string. LoadCallback then renders the dialog, whose
 * PageInfo setter hands the context down to the nested sorts control. OkCallback applies the
 * submitted sorts and returns the report's updated client data as JSON.
 */
using System;

namespace WebReports.UI.Controls
{
    using System.Web.UI.HtmlControls;

    using Client;
    using WebReports.Api.Common;
    using WebReports.Api.ReportMgmt;
    using WebReports.Ajax;

    public class ReportSortsDialog : System.Web.UI.UserControl
    {
        protected HtmlGenericControl dialogSorts;
        protected HtmlGenericControl MainDiv;
        protected ReportSortsCtrl ReportSortsCtrl;

        private PageInfo pageInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "ReportSortsDialog", false);
        }

        public PageInfo PageInfo
        {
            set 
            { 
                this.pageInfo = value;
                this.ReportSortsCtrl.PageInfo = value;
            }
        }

        [AjaxMethod]
        public static ResponseContent LoadCallback(string reportData)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            pageInfo.ReportObjectFactory.LoadFromData(reportData);

            ControlLoader ctrlLoader = new ControlLoader(pageInfo);
            ctrlLoader.LoadControl("ReportSortsDialog");
            ((UI.Controls.ReportSortsDialog)ctrlLoader.UserControl).PageInfo = pageInfo;

            // PageInfo is assigned after LoadControl and before Render, so the rendered dialog
            // works from the report just loaded from reportData.
            return ctrlLoader.Render("ReportSortsTitleLbl");
        }

        [AjaxMethod]
        public static string OkCallback(ClientReportSorts reportSorts, string reportData)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            pageInfo.ReportObjectFactory.LoadFromData(reportData);

            // Saving changes the report held by pageInfo, so the client data is read only after
            // it.
            reportSorts.Save(pageInfo);

            return Json.Serialize(pageInfo.Report.GetClientSideData());
        }

    }
}
