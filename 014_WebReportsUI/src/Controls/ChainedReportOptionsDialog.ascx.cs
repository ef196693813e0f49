/*
 * Holds the code behind the options dialog for one chained report item, with tabs for filter
 * prompts and parameter prompts. The static Ajax LoadCallback takes the session's PageInfo and,
 * when the item names a report, loads it through the report factory. It then loads this control,
 * passes PageInfo on to the child controls and renders the dialog. The returned markup is passed
 * the title label's name.
 */
using System;
using System.Web.UI;
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public partial class ChainedReportOptionsDialog : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "ChainedReportOptionsDialog" });
        }

        /// <summary>
        /// Write-only; it forwards the value to the child controls and marks both prompt controls
        /// as working on a chained report.
        /// </summary>
        public PageInfo PageInfo
        {
            set
            {
                this.CompositeReportFilterPromptsCtrl.PageInfo = value;
                this.CompositeReportFilterPromptsCtrl.ReportType = wrReportType.Chained;

                this.CompositeReportParameterPromptsCtrl.PageInfo = value;
                this.CompositeReportParameterPromptsCtrl.ReportType = wrReportType.Chained;

                this.DummyEditCtrl.PageInfo = value;
            }
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadWriteRequiresSession)]
        public static ResponseContent LoadCallback(ClientChainedReportItem reportItem)
        {
            var pageInfo = SessionVar.GetPageInfo();

            // The loaded report is not kept here; an empty or null name skips the load.
            if (!String.IsNullOrEmpty(reportItem.ReportName))
            {
                pageInfo.ReportObjectFactory.LoadFromRepository(reportItem.ReportName, reportItem.UdfData,
                    true);
            }

            var controlLoader = new ControlLoader(pageInfo);
            var dialog = (ChainedReportOptionsDialog)controlLoader.LoadControl("ChainedReportOptionsDialog");
            dialog.PageInfo = pageInfo;

            return controlLoader.Render("ChainedReportOptionsTitleLbl");
        }
    }
}
