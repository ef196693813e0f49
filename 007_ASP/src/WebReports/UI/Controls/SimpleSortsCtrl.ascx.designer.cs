namespace WebReports.UI.Controls
{
	public partial class SimpleSortsCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

		protected global::WebReports.UI.Controls.ReportSortsCtrl ReportSortsCtrl;
	}
}
