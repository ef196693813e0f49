using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    public partial class CategoriesSelectCtrl
    {
        protected HtmlGenericControl MainDiv;
    }
}
