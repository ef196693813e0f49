using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    public partial class ChainedReportOptionsDialog
    {
        protected HtmlGenericControl MainDiv;
        protected TabCtrl ReportOptionsTabCtrl;
        protected HtmlGenericControl ChainedReportOptionsFiltersTab;
        protected HtmlGenericControl ChainedReportOptionsFiltersLbl;
        protected HtmlGenericControl ChainedReportOptionsFiltersContainer;
        protected CompositeReportFilterPromptsCtrl CompositeReportFilterPromptsCtrl;
        protected HtmlGenericControl ChainedReportOptionsParametersTab;
        protected HtmlGenericControl ChainedReportOptionsParametersLbl;
        protected HtmlGenericControl ChainedReportOptionsParametersContainer;
        protected CompositeReportParameterPromptsCtrl CompositeReportParameterPromptsCtrl;
        protected EditCtrl DummyEditCtrl;
    }
}
