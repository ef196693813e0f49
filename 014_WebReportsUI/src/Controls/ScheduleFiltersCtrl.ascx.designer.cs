namespace WebReports.UI.Controls
{
    public partial class ScheduleFiltersCtrl
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected ReportFiltersStandardTabCtrl ReportFiltersStandardTabCtrl;
        protected FilterValuesCtrl CompositeReportFiltersPromptCtrl;
        protected EditCtrl DummyEditCtrl;
    }
}
