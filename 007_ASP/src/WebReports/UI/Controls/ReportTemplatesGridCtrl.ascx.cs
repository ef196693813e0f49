/*
 * Declares a user control whose only code-behind field is TemplatesGrid, a GridCtrl; it defines no
 * methods.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebReports.UI;

namespace WebReports.UI.Controls
{
public partial class ReportTemplatesGridCtrl : System.Web.UI.UserControl
{
	#region Controls

	protected GridCtrl TemplatesGrid;

	#endregion
}
}
