namespace WebReports.UI.Controls
{
    public partial class SimpleFiltersCtrl
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

        protected ReportFiltersStandardTabCtrl ReportFiltersStandardTabCtrl;
    }
}
