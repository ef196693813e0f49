using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace WebReports.UI.Controls
{
    public partial class ModernColorChooser : WebUserControl
    {
    }
}
