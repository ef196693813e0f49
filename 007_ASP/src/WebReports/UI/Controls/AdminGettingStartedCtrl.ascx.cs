using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Models;
using WebReports.UI.Utilities;

namespace WebReports.UI.Controls
{
    public partial class AdminGettingStartedCtrl : WebUserControl
    {
    }
}
