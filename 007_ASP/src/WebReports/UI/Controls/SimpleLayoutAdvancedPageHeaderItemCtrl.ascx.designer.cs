namespace WebReports.UI.Controls
{
	public partial class SimpleLayoutAdvancedPageHeaderItemCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
		protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox PageHeaderCB;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl PageHeaderCBLbl;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl PageHeaderDetailPopup;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageHeaderTitleLegend;
		protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox PageHeaderTitleCB;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageHeaderTitleLbl;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageHeaderTitlePositionLbl;
		protected global::System.Web.UI.HtmlControls.HtmlSelect PageHeaderTitlePosition;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageHeaderTitleCellSpanLbl;
		protected global::WebReports.UI.Controls.NumericEditCtrl PageHeaderTitleCellSpan;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageHeaderImageLegend;
		protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox PageHeaderImageCB;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageHeaderImageLbl;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageHeaderImagePositionLbl;
		protected global::System.Web.UI.HtmlControls.HtmlSelect PageHeaderImagePosition;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageHeaderImageCellSpanLbl;
		protected global::WebReports.UI.Controls.NumericEditCtrl PageHeaderImageCellSpan;
		protected global::WebReports.UI.Controls.ImageBtn UploadImageBtn;
		protected global::WebReports.UI.Controls.FileUploadCtrl UploadCtrl;
		protected global::System.Web.UI.HtmlControls.HtmlImage UploadPreview;
	}
}
