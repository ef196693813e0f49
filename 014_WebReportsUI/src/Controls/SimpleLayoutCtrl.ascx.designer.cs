namespace WebReports.UI.Controls
{
    public partial class SimpleLayoutCtrl
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl SimpleLayoutContainer;

        protected SimpleLayoutAdvancedCtrl SimpleLayoutAdvancedCtrl;

        protected SimpleLayoutCrossTabCtrl SimpleLayoutCrossTabCtrl;
    }
}
