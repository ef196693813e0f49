/*
 * Declares the fields for a chart conditional-format user control: a dialog element, a grid named
 * ConditionalGrid, an add button and a main container, with no logic of its own.
 */
using System.Web;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebReports.Extensions;
using WebReports.UI;

namespace WebReports.UI.Controls
{
/// <summary>
/// Control for editing conditional formatting for charts.
/// </summary>

public partial class ConditionalChartFormatDialog : UserControl
    {
#region Controls

    protected HtmlGenericControl dialog;

    protected GridCtrl ConditionalGrid;

    protected ImageBtn AddBtn;

    protected HtmlGenericControl Main;

#endregion
    }

} // WebReports.UI.Controls
