namespace WebReports.UI.Controls
{
	public partial class AdminFieldPanelItemMasterCtrl
	{
		protected global::WebReports.UI.Controls.AdminFieldPanelItemCtrl FieldPanelItemCtrl;
		protected global::WebReports.UI.Controls.ImageBtn ApplyBtn;
		protected global::WebReports.UI.Controls.ImageBtn OkBtn;
	}
}
