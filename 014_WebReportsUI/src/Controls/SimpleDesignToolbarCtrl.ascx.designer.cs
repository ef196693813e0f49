namespace WebReports.UI.Controls
{
    public partial class SimpleDesignToolbarCtrl
    {
        protected System.Web.UI.HtmlControls.HtmlImage SimpleDesignSaveReportBtn;

        protected ExportSelectCtrl ExportSelectCtrl;

        protected System.Web.UI.HtmlControls.HtmlInputHidden ImageUrlParams;
    }
}
