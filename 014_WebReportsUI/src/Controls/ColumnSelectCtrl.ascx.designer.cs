using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    public partial class ColumnSelectCtrl
    {
        protected HtmlGenericControl MainDiv;
    }
}
