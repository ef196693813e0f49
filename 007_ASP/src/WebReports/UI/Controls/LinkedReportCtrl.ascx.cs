using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Core.Designer;
using WebReports.Api.Models;
using WebReports.Api.Abstractions;
using WebReports.Core.Models;

using WebReports.UI.Utilities;
using WebReports.Api.Models.Json;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// The LinkedReportCtrl allows the user to establish/change/remove an DynamicalLink 
	/// </summary>
	public partial class LinkedReportCtrl : WebUserControl
	{
	}
}
