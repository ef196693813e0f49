namespace WebReports.UI.Controls
{
    public partial class ReportSortsDialog
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl dialogSorts;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

        protected global::WebReports.UI.Controls.ReportSortsCtrl ReportSortsCtrl;
    }
}
