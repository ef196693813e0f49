namespace WebReports.UI.Controls
{
    public partial class NewReportCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl NewReportLbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl NewReportContainer;
        protected SimpleDesignCtrl SimpleDesignCtrl;
    }
}
