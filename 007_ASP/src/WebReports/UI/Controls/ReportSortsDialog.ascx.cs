using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Core.Designer;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Controller of the Sorts property dialog
    /// </summary>
    public partial class ReportSortsDialog : WebUserControl
    {
    }
}
