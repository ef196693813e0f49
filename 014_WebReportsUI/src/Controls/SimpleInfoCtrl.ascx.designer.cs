namespace WebReports.UI.Controls
{
    public partial class SimpleInfoCtrl
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

        protected SplitterCtrl InfoSplitter;

        protected ReportNameCtrl ReportNameCtrl;

        protected ReportDescriptionCtrl ReportDescriptionCtrl;
    }
}
