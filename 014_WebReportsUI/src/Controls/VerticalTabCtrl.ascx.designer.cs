using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    public partial class VerticalTabCtrl
    {
        protected HtmlGenericControl TabStripContainer;
    }
}
