using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;
using WebReports.Core.Designer;
using WebReports.Api.Models;

namespace WebReports.UI.Controls
{
	public partial class ColumnSelectCtrl : WebUserControl, ISessionState
	{
	}
}
