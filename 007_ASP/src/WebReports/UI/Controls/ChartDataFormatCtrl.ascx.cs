/*
 * Declares code-behind fields for three HTML caption elements of a user control, one per data
 * layout, and defines no methods or event handlers of its own.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
/// <summary>
/// Chart data format control.
/// </summary>

public partial class ChartDataFormatCtrl : UserControl
{
#region Controls

	protected HtmlGenericControl ChartDataFormatFirstDataLayoutCaption;

	protected HtmlGenericControl ChartDataFormatSecondDataLayoutCaption;

	protected HtmlGenericControl ChartDataFormatThirdDataLayoutCaption;

#endregion
}

} // Namespace.
