using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace WebReports.UI.Controls
{
	public partial class ExpressViewVizMenuCtrl : System.Web.UI.UserControl { }
}
