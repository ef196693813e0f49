namespace WebReports.UI.Controls
{
    public partial class SimpleInfoCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

        protected global::WebReports.UI.Controls.SplitterCtrl InfoSplitter;

        protected global::WebReports.UI.Controls.ReportNameCtrl ReportNameCtrl;

        protected global::WebReports.UI.Controls.ReportDescriptionCtrl ReportDescriptionCtrl;
    }
}
