using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Models;

namespace WebReports.UI.Controls
{
	public partial class CompositeReportParameterPromptsCtrl : WebUserControl
	{
	}
}
