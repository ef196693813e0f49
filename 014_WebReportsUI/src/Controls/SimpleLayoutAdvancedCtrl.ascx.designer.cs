namespace WebReports.UI.Controls
{
    public partial class SimpleLayoutAdvancedCtrl
    {
        protected SplitterCtrl DesignSplitter;

        protected System.Web.UI.HtmlControls.HtmlGenericControl ReportLayoutLbl;

        protected SplitterCtrl ReportLayoutSplitter;

        protected DataFieldsCtrl DataFieldsCtrl;

        protected ImageBtn AddBtn;

        protected ImageBtn SimpleLayoutAddBlankColumnBtn;

        protected System.Web.UI.HtmlControls.HtmlGenericControl LayoutGridContainer;

        protected GridCtrl LayoutGrid;

        protected System.Web.UI.HtmlControls.HtmlGenericControl LayoutGroupSectionContainer;

        protected System.Web.UI.HtmlControls.HtmlGenericControl LayoutGroupSectionFieldSet;

        protected System.Web.UI.HtmlControls.HtmlGenericControl ReportStandardLayoutGroupByLbl;

        protected System.Web.UI.HtmlControls.HtmlGenericControl LayoutGroupContainer;

        protected SimpleLayoutAdvancedPreviewCtrl SimpleLayoutAdvancedPreviewCtrl;
    }
}
