namespace WebReports.UI.Controls
{
    public partial class AdminDataObjectParameterCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected global::WebReports.UI.Controls.GridCtrl ParameterGrid;
        protected global::WebReports.UI.Controls.ImageBtn AddBtn;
    }
}
