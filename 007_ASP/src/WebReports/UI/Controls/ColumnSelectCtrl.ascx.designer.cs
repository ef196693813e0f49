namespace WebReports.UI.Controls
{
	public partial class ColumnSelectCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
	}
}
