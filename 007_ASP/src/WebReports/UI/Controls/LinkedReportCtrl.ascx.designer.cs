namespace WebReports.UI.Controls
{
	public partial class LinkedReportCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

		protected global::WebReports.UI.Controls.TabCtrl LinkedReportTab;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl LinkedReportLbl;

		protected global::System.Web.UI.HtmlControls.HtmlInputText LinkedReportNameTb;

		protected global::System.Web.UI.HtmlControls.HtmlImage LinkedReportDeleteBtn;

		protected global::WebReports.UI.Controls.ReportsCtrl ReportsCtrl;

		protected global::WebReports.UI.Controls.LinkedReportFieldsCtrl LinkedReportFieldsCtrl;

		protected global::WebReports.UI.Controls.FormulaEditorCtrl FormulaEditorCtrl;
	}
}
