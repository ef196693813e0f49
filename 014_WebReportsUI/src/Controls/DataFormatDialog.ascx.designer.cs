namespace WebReports.UI.Controls
{
    public partial class DataFormatDialog
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl dialogDescription;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;

        protected DataFormatCtrl DataFormatCtrl;
    }
}
