namespace WebReports.UI.Controls
{
	public partial class AdminCustomOptionListItemsCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
		protected global::WebReports.UI.Controls.GridCtrl ItemsGrid;
		protected global::WebReports.UI.Controls.ImageBtn AddBtn;
	}
}
