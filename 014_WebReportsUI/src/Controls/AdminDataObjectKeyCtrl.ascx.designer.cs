using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    public partial class AdminDataObjectKeyCtrl
    {
        protected HtmlGenericControl MainDiv;
        protected GridCtrl KeyGrid;
        protected ImageBtn AddBtn;
    }
}
