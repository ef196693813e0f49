/*
 * Shows the cross tab layout step through an embedded cross tab design control. ReloadCallback
 * saves the client's categories and builds a report cross tab from the client's one. It removes
 * row headers, column headers and tabulations whose source cell is a formula or has invalid data
 * fields. It then renders a new instance and attaches the pruned cross tab as client data.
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
    using WebReports.UI.Client;

    public partial class SimpleLayoutCrossTabCtrl : UserControl
    {
        private PageInfo pageInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new[] { "SimpleLayoutCrossTabCtrl" });
            // The help key reads the title-cased report type from the request items, so that item
            // must already be set.
            UIExtentions.AddHelpKey(this, String.Format("tab{0}Layout", HttpContext.Current.Items["reporttype"].ToString()));
        }

        public PageInfo PageInfo
        {
            set
            {
                pageInfo = value;
                CrossTabDesignCtrl.PageInfo = value;
            }
        }

        [AjaxMethod()]
        public static ResponseContent ReloadCallback(ClientCrossTabReport crossTabReport, string reportType)
        {
            var pageInfo = SessionVar.GetPageInfo(true);

            // Categories are saved before the cross tab is built and checked.
            crossTabReport.Categories.Save(pageInfo);

            var reportCrossTab = crossTabReport.CrossTab.CreateReportCrossTab(pageInfo);

            Validate(pageInfo, reportCrossTab);

            HttpContext.Current.Items["reporttype"] =
                CultureInfo.CurrentCulture.TextInfo.ToTitleCase(reportType.ToLower());

            var controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("SimpleLayoutCrossTabCtrl");

            var layoutCtrl = (SimpleLayoutCrossTabCtrl)controlLoader.UserControl;
            layoutCtrl.PageInfo = pageInfo;

            var renderedCtrl = controlLoader.Render();

            // The pruned cross tab is returned as Data, so the client gets the same headers and
            // tabulations the server kept.
            renderedCtrl.Data = ClientCrossTab.CreateClientCrossTab(pageInfo, reportCrossTab);

            return renderedCtrl;
        }

        #region Private Methods

        /// <summary>
        /// Each list is walked from its end, so RemoveAt never shifts an entry that is still to be
        /// checked. Removing index 2 of 4 leaves indices 0 and 1 where they were.
        /// </summary>
        private static void Validate(PageInfo pageInfo, ReportCrossTab reportCrossTab)
        {
            for (int i = reportCrossTab.RowHeaders.Count - 1; i >= 0; i--)
            {
                if (!IsValid(pageInfo, reportCrossTab.RowHeaders[i].SourceCell))
                {
                    reportCrossTab.RowHeaders.RemoveAt(i);
                }
            }

            for (int i = reportCrossTab.ColumnHeaders.Count - 1; i >= 0; i--)
            {
                if (!IsValid(pageInfo, reportCrossTab.ColumnHeaders[i].SourceCell))
                {
                    reportCrossTab.ColumnHeaders.RemoveAt(i);
                }
            }

            for (int i = reportCrossTab.Tabulations.Count - 1; i >= 0; i--)
            {
                if (!IsValid(pageInfo, reportCrossTab.Tabulations[i].SourceCell))
                {
                    reportCrossTab.Tabulations.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Formula cells are always rejected. Any other cell passes only when its data fields are
        /// valid.
        /// </summary>
        private static bool IsValid(PageInfo pageInfo, Cell cell)
        {
            if (cell.Type == CellType.Formula)
            {
                return false;
            }

            return cell.AreDataFieldsValid;
        }

        #endregion
    }
}
