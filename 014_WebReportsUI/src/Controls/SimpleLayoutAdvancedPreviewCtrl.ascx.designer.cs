namespace WebReports.UI.Controls {

    public partial class SimpleLayoutAdvancedPreviewCtrl {

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

        protected global::WebReports.UI.Controls.SimpleLayoutAdvancedToolbarCtrl SimpleLayoutAdvancedToolbarCtrl;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl PreviewContainer;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DesignGridArea;

        protected global::WebReports.UI.Controls.GridCtrl DesignGrid;
    }
}
