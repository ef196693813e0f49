namespace WebReports.UI.Controls
{
    public partial class ReportFiltersStandardTabCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDivStandardTab;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ReportFiltersSelectFiltersLbl;
        protected SplitterCtrl ReportFiltersSplitterStandard;
        protected DataFieldsCtrl DataFieldsCtrl;
        protected ImageBtn AddBtn;
        protected ImageBtn AddFormulaBtn;
        protected global::System.Web.UI.HtmlControls.HtmlImage FilterHelpStandardBtn;
        protected GridCtrl FiltersStandardGrid;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl FiltersStandardEditArea;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ReportFiltersOperatorSelect;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ReportFiltersAndOrSelect;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ReportFiltersGroupWithLbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ReportFiltersPromptLbl;
        protected ReportFiltersEditCtrl ReportFiltersEditCtrl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ReportFiltersSummaryLabel;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl FilterFormula;
    }
}
