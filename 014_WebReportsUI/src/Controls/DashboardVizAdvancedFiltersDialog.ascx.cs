/*
 * Serves the dialog that edits advanced filters for a dashboard visualization tile. Both Ajax
 * callbacks rebuild the tile from the client model by saving it into a fresh
 * DashboardVisualizationItem. They then convert that item to an advanced report and make it the
 * session factory's Active report. LoadCallback uses this to render the dialog, and
 * GetFiltersCallback uses it to turn the client's filters into serializable filters.
 */
using System;
using System.Collections.Generic;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Controls {
  public partial class DashboardVizAdvancedFiltersDialog : System.Web.UI.UserControl {

    protected void Page_Load(object sender, EventArgs e) {
      UIUtilities.RegisterJavascriptResource(this, new string[] { "ReportFiltersStandardTabCtrl", "DashboardVizAdvancedFiltersDialog", "ReportCategoriesCtrl" });
      UIExtentions.AddHelpKey(this, "dialogDashboardVisualizationOptions");
    }

    /// <summary>
    /// Write-only; the value is not stored here and goes straight to the embedded filters tab
    /// control.
    /// </summary>
    public PageInfo PageInfo { set { this.ReportFiltersStandardTabCtrl.PageInfo = value; } }

    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static List<ClientSerializableFilter> GetFiltersCallback(ClientDashboardVisualizationItem tileModel, ClientReportFilters filters, List<string> joinableEntities) {
      var pageInfo = SessionVar.GetPageInfo();
      var visualization = new DashboardVisualizationItem();
      // Copies the client tile model into a new server-side item, which the conversion below works
      // from.
      tileModel.Save(pageInfo, visualization);
      var newReport = DashboardReport.ConvertVisualizationToAdvancedReport(new DashboardVisualizationConverterOptions { PageInfo = pageInfo, VisualizationItem = visualization, JoinableEntities = joinableEntities });
      // The Active report is set before SaveToSerializableFilters, so the filters are saved while
      // the converted report is the active one.
      pageInfo.ReportObjectFactory.Active = newReport;
      return filters.SaveToSerializableFilters(pageInfo);
    }

    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static ResponseContent LoadCallback(ClientDashboardVisualizationItem tileModel, List<string> joinableEntities) {
      var pageInfo = SessionVar.GetPageInfo();
      var controlLoader = new ControlLoader(pageInfo);
      controlLoader.LoadControl("DashboardVizAdvancedFiltersDialog");
      ((DashboardVizAdvancedFiltersDialog)controlLoader.UserControl).PageInfo = pageInfo;
      var visualization = new DashboardVisualizationItem();
      tileModel.Save(pageInfo, visualization);
      var newReport = DashboardReport.ConvertVisualizationToAdvancedReport(new DashboardVisualizationConverterOptions(){ PageInfo = pageInfo, VisualizationItem = visualization, JoinableEntities = joinableEntities});
      pageInfo.ReportObjectFactory.Active = newReport;
      // The key passed to Render is a label name, not the control name used in LoadControl.
      return controlLoader.Render("DashboardVizAdvFiltersDialogLbl");
    }
  }
}
