/*
 * Backs the options dialog for a dashboard visualization item, whose filters tab needs a report to
 * work against. Both callbacks rebuild a throwaway Report from the item's client visualization
 * through BuildReportFromVisualization and make it the session's active report. LoadCallback
 * renders the dialog with either the filters tab or a no-columns message, and GetFiltersCallback
 * converts the client's filter edits into serializable filters after the same rebuild. An item
 * with no columns gets no report, and filters are skipped.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.Visualization;
using WebReports.Api.Widgets;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public partial class DashboardVisualizationOptionsDialog : UserControl
    {
        #region Base Methods

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "DashboardVisualizationOptionsDialog",
                "ReportCategoriesCtrl" });

            UIExtentions.AddHelpKey(this, "dialogDashboardVisualizationOptions");
        }

        /// <summary>
        /// Setter only; it passes the session PageInfo on to the reload-interval editor and the
        /// filters tab.
        /// </summary>
        public PageInfo PageInfo
        {
            set
            {
                ReloadIntervalCtrl.PageInfo = value;
                this.ReportFiltersStandardTabCtrl.PageInfo = value;
            }
        }

        #endregion

        //******************************************************* 
        //*  Callbacks
        //******************************************************* 
        #region Callbacks

        /// <summary>
        /// Get the filters for the current suggestion.
        /// </summary>
        [AjaxMethod()]
        public static List<ClientSerializableFilter> GetFiltersCallback(ClientDashboardEmbeddedVisualizationItem reportItem, ClientReportFilters filters)
        {
            // Variable Initialization
            PageInfo pageInfo = SessionVar.GetPageInfo();

            var visualization = new Visualization();

            // With zero columns an empty list is returned, and the session's active report is left
            // untouched.
            if (reportItem.Visualization.Columns.Count == 0)
            {
                // Nothing to show.
                return new List<ClientSerializableFilter>();
            }
            else
            {
                reportItem.Visualization.Save(visualization, null);
                var report = BuildReportFromVisualization(pageInfo, visualization);
                // Replaces the session's active report with the rebuilt one before the filters are
                // converted; the previous one is not restored.
                pageInfo.ReportObjectFactory.Active = report;

                return filters.SaveToSerializableFilters(pageInfo);
            }           
        }

        /// <summary>
        /// Callback to load the dialog.
        /// </summary>
        [AjaxMethod()]
        public static ResponseContent LoadCallback(ClientDashboardEmbeddedVisualizationItem reportItem)
        {
            // Variable Initialization
            PageInfo pageInfo = SessionVar.GetPageInfo();

            // load the main dialog

            ControlLoader control = new ControlLoader(pageInfo);
            var ctrl = (DashboardVisualizationOptionsDialog)control.LoadControl("DashboardVisualizationOptionsDialog");
            ctrl.PageInfo = pageInfo;

            // With no columns the filters tab is hidden and the no-columns message stays;
            // otherwise the message is hidden and the tab shown.
            if (reportItem.Visualization.Columns.Count == 0)
            {
                // No filters to show for this data.
                ctrl.ReportFiltersStandardTabCtrl.Visible = false;
            }
            else
            {
                ctrl.DashboardVisualizationOptionsFiltersNoColumnsDefined.Visible = false;

                var visualization = new Visualization();
                reportItem.Visualization.Save(visualization, null);
                var report = BuildReportFromVisualization(pageInfo, visualization);
                // The rebuilt report stays the session's active report after the dialog is
                // rendered.
                pageInfo.ReportObjectFactory.Active = report;
                
            }

            // build the response
            return control.Render("DashboardVisualizationOptionsTitleLbl");
        }

        /// <summary>
        /// Builds an unsaved report from a visualization through a Suggestion. When WidgetData is
        /// null, the caller's visualization is changed in place to the TabularReport widget type
        /// before the report is created.
        /// </summary>
        static Report BuildReportFromVisualization(PageInfo pageInfo, Visualization visualization)
        {
            if (visualization.WidgetData == null)
            {
                // For filters we don't really need an actual widget.
                visualization.WidgetType = BuiltInWidgetType.TabularReport.ToString();
            }
            var suggestion = new Suggestion(pageInfo, visualization);
            return Suggestion.CreateReport(pageInfo, suggestion, false);
        }


        #endregion
    }
}
