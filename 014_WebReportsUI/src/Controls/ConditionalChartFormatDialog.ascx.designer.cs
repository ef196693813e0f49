using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    public partial class ConditionalChartFormatDialog
    {
        protected HtmlGenericControl dialog;
        protected HtmlGenericControl Main;
        protected GridCtrl ConditionalGrid;
        protected ImageBtn AddBtn;
    }
}
