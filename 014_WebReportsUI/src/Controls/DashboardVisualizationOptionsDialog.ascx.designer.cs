using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    public partial class DashboardVisualizationOptionsDialog
    {
        protected HtmlGenericControl MainDiv;
        protected TabCtrl VisualizationOptionsTabCtrl;
        protected HtmlGenericControl DashboardVisualizationOptionsFiltersContainer;
        protected ReportFiltersStandardTabCtrl ReportFiltersStandardTabCtrl;
        protected HtmlGenericControl DashboardVisualizationOptionsFiltersNoColumnsDefined;
        protected HtmlGenericControl DashboardVisualizationOptionsNameLbl;
        protected HtmlGenericControl DashboardReportOptionsReloadIntervalLbl;
        protected NumericEditCtrl ReloadIntervalCtrl;
    }
}
