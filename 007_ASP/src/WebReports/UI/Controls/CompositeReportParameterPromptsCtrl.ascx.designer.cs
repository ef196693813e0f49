namespace WebReports.UI.Controls
{
	public partial class CompositeReportParameterPromptsCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

		protected global::WebReports.UI.Controls.GridCtrl ReportParametersGrid;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl NoParametersContainer;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl CompositeReportOptionsNoParametersLbl;
	}
}
