namespace WebReports.UI.Controls
{
    public partial class AdminDataObjectNameCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected global::WebReports.UI.Controls.TreeCtrl DataObjectNameTree;
    }
}
