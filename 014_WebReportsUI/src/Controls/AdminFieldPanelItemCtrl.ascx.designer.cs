namespace WebReports.UI.Controls
{
	public partial class AdminFieldPanelItemCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl CtrlWrapper;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminFieldPanelItemTitle;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminFieldPanelItemId;
		protected global::WebReports.UI.Controls.AdminWrappedInputCtrl FieldPanelItemIdString;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminFieldPanelItemType;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl FieldPanelItemTypeDDWrapper;
		protected global::System.Web.UI.HtmlControls.HtmlSelect FieldPanelItemTypeDD;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminFieldPanelItemValue;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl TextValueContainer;
		protected global::WebReports.UI.Controls.AdminWrappedInputCtrl FieldPanelItemValueString;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ImageValueContainer;
		protected global::WebReports.UI.Controls.ImageBtn UploadImageBtn;
		protected global::WebReports.UI.Controls.FileUploadCtrl UploadCtrl;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ImagePreviewContainer;
		protected global::System.Web.UI.HtmlControls.HtmlImage UploadPreview;
	}
}
