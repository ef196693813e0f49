using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace WebReports.UI.Controls
{
    public partial class ColumnInfoDialog
    {
        protected Label ColumnInfoLabelLbl;
        protected HtmlInputText LabelTB;
        protected Label ColumnInfoSortLbl;
        protected HtmlGenericControl ColumnSelectContainer;
        protected ColumnSelectCtrl ColumnSelectCtrl;
    }
}
