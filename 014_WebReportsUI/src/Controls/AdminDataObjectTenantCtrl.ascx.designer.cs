namespace WebReports.UI.Controls
{
    public partial class AdminDataObjectTenantCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected global::WebReports.UI.Controls.GridCtrl TenantGrid;
        protected global::WebReports.UI.Controls.ImageBtn AddBtn;
    }
}
