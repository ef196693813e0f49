namespace WebReports.UI.Controls
{
    public partial class DataObjectKeyCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected GridCtrl KeyGrid;
        protected ImageBtn AddBtn;
    }
}
