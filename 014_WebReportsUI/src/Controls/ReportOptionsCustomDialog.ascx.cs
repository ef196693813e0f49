/*
 * Dialog around the custom report options control. LoadCallback loads the client's report data
 * into the session factory and renders the dialog. It then attaches ClientReportOptionsHtml built
 * from the session PageInfo as the response data. OkCallback reloads the report data, saves the
 * client's option values into it, and returns the report's client-side data. OkCallbackData and
 * CustomReportOption are plain data holders.
 */
using System;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public partial class ReportOptionsCustomDialog : System.Web.UI.UserControl
    {
        protected HtmlGenericControl MainDiv;
        protected ReportOptionsCustomCtrl OptionsCustomCtrl;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "ReportOptionsCustomCtrl", "ReportOptionsCustomDialog" }, false);
            this.AddHelpKey("listItemReportHtmlOptionsGeneral");
        }

        public PageInfo PageInfo
        {
            set
            {
                this.OptionsCustomCtrl.PageInfo = value;
            }
        }

        [AjaxMethod]
        public static ResponseContent LoadCallback(string reportData)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            // The report data must be loaded before rendering, because the options control
            // prefills its inputs from pageInfo.Report.
            pageInfo.ReportObjectFactory.LoadFromData(reportData);
            ControlLoader cl = new ControlLoader(pageInfo);
            cl.LoadControl("ReportOptionsCustomDialog");
            ((ReportOptionsCustomDialog)cl.UserControl).PageInfo = pageInfo;
            ResponseContent rc = cl.Render("ReportOptionsCustomTitleLbl");
            rc.Data = new ClientReportOptionsHtml(pageInfo);
            return rc;
        }

        [AjaxMethod]
        public static string OkCallback(ClientReportOptionsCustom options, string reportData)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            // The order is load, then apply options, then serialize, so the returned data includes
            // the changes just saved.
            pageInfo.ReportObjectFactory.LoadFromData(reportData);
            options.Save(pageInfo);
            return pageInfo.Report.GetClientSideData();
        }

        public class OkCallbackData
        {
            public string reportData;
            public ClientReportInfo reportInfo;

            /// <summary>
            /// Captures both the serialized report data and the client report info from the same
            /// report.
            /// </summary>
            public OkCallbackData(Report report, PageInfo pageInfo)
            {
                this.reportData = report.GetClientSideData();
                this.reportInfo = ClientReportInfo.Load(pageInfo, report);
            }
        }
    }

    public class CustomReportOption
    {
        public string Id;
        public string Value;
    }
}
