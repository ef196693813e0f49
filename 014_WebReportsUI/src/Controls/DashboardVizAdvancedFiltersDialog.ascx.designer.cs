namespace WebReports.UI.Controls {

  public partial class DashboardVizAdvancedFiltersDialog {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DashboardVisualizationOptionsFiltersContainer;
    protected ReportFiltersStandardTabCtrl ReportFiltersStandardTabCtrl;
  }
}
