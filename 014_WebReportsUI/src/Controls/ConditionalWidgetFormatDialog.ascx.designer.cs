namespace WebReports.UI.Controls
{
    public partial class ConditionalWidgetFormatDialog
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl dialog;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Main;
        protected GridCtrl ConditionalGrid;
        protected ImageBtn AddBtn;
    }
}
