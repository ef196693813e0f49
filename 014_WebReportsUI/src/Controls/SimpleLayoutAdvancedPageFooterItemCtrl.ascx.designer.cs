namespace WebReports.UI.Controls {

    public partial class SimpleLayoutAdvancedPageFooterItemCtrl {

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox PageFooterCB;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl PageFooterCBLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl PageFooterDetailPopup;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageFooterNumberLegend;

        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox PageFooterNumberCB;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageFooterNumberLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageFooterNumberPositionLbl;

        protected global::System.Web.UI.HtmlControls.HtmlSelect PageFooterNumberPosition;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageFooterNumberCellSpanLbl;

        protected global::WebReports.UI.Controls.NumericEditCtrl PageFooterNumberCellSpan;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageFooterImageLegend;

        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox PageFooterImageCB;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageFooterImageLbl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageFooterImagePositionLbl;

        protected global::System.Web.UI.HtmlControls.HtmlSelect PageFooterImagePosition;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutPageFooterImageCellSpanLbl;

        protected global::WebReports.UI.Controls.NumericEditCtrl PageFooterImageCellSpan;

        protected global::WebReports.UI.Controls.ImageBtn UploadImageBtn;

        protected global::WebReports.UI.Controls.FileUploadCtrl UploadCtrl;

        protected global::System.Web.UI.HtmlControls.HtmlImage UploadPreview;
    }
}
