namespace WebReports.UI.Controls
{
  public partial class LinkedReportCtrl
  {
    protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
    protected TabCtrl LinkedReportTab;
    protected System.Web.UI.HtmlControls.HtmlGenericControl LinkedReportLbl;
    protected System.Web.UI.HtmlControls.HtmlInputText LinkedReportNameTb;
    protected System.Web.UI.HtmlControls.HtmlImage LinkedReportDeleteBtn;
    protected ReportsCtrl ReportsCtrl;
    protected LinkedReportFieldsCtrl LinkedReportFieldsCtrl;
    protected FormulaEditorCtrl FormulaEditorCtrl;
  }
}
