using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    public partial class AdminGeneralFilterCtrl
    {
        protected HtmlImage CloseBtn;
        protected HtmlGenericControl AdminGeneralFilterSettings;
        protected HtmlGenericControl AdminGeneralShowGroupFilters;
        protected HtmlSelect ShowGroupFilters;
        protected HtmlGenericControl AdminGeneralShowTopNFilters;
        protected HtmlSelect ShowTopN;
        protected HtmlGenericControl AdminGeneralAllowExecuteNewFilters;
        protected HtmlSelect AllowExecuteNewFilters;
        protected HtmlGenericControl AdminGeneralReadFilterValues;
        protected HtmlSelect ReadFilterValues;
        protected HtmlGenericControl AdminGeneralAllowDependentFilters;
        protected HtmlSelect AllowDependentFilters;
        protected HtmlGenericControl AdminGeneralShowFilterDescription;
        protected HtmlSelect ShowFilterDescription;
        protected HtmlGenericControl AdminGeneralDefaultFilterExecutionWindow;
        protected HtmlSelect DefaultFilterExecutionWindow;
        protected HtmlGenericControl AdminGeneralChangeableFilterExecutionWindow;
        protected HtmlSelect ChangeableFilterExecutionWindow;
        protected HtmlGenericControl AdminGeneralIncludeNotFilterNullValues;
        protected HtmlSelect IncludeNotFilterNullValues;
        protected HtmlGenericControl AdminGeneralFilterExecutionWindow;
        protected AdminWrappedInputCtrl FilterExecutionWindow;
        protected HtmlGenericControl AdminGeneralFilterRestoreDateFilterFunctions;
        protected ImageBtn RestoreDateFilterFunctions;
        protected HtmlGenericControl AdminGeneralFunctionRestoreFormulaFunctions;
        protected ImageBtn RestoreFormulaFunctions;
    }
}
