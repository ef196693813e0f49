namespace WebReports.UI.Controls
{
	public partial class AdminCustomOptionCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl CtrlWrapper;
		protected global::System.Web.UI.HtmlControls.HtmlImage CloseBtn;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminCustomOptionTitle;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminCustomOptionId;
		protected global::WebReports.UI.Controls.AdminWrappedInputCtrl CustomOptionIdString;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminCustomOptionType;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl CustomOptionTypeDDWrapper;
		protected global::System.Web.UI.HtmlControls.HtmlSelect CustomOptionTypeDD;
		protected global::System.Web.UI.HtmlControls.HtmlImage AdminCustomOptionAddListItemsBtn;
	}
}
