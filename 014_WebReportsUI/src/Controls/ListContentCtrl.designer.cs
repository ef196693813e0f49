namespace WebReports.UI.Controls
{
    public partial class ListContentCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ListItemContainer;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ListItemContentContainer;
    }
}
