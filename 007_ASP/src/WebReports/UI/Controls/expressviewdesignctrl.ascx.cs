using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace WebReports.UI.Controls
{
    public partial class ExpressViewDesignCtrl : System.Web.UI.UserControl
    {
    }
}
