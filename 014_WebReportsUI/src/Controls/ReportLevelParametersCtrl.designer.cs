namespace WebReports.UI.Controls
{
    // The fields of the report-level parameters dialog that its compiled markup (007's reportlevelparametersctrl_ascx) builds.
    public partial class ReportLevelParametersCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ReportLevelParametersDescription;
        protected ImageBtn AddBtn;
        protected GridCtrl ReportParametersGrid;
    }
}
