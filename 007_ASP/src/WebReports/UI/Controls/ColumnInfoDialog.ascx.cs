/*
 * Declares the fields through which a column-info user control reaches its label text box, its
 * sort caption, a nested column selector and its container elements; ASP.NET binds each field to
 * the markup element whose ID matches its name.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebReports.Extensions;
using WebReports.UI;

namespace WebReports.UI.Controls
{
/// <summary>
/// Control for editing column info.
/// </summary>

public partial class ColumnInfoDialog : System.Web.UI.UserControl
    {
#region Controls

    protected Label ColumnInfoLabelLbl;

    protected HtmlInputText LabelTB;

    protected Label ColumnInfoSortLbl;

    protected ColumnSelectCtrl ColumnSelectCtrl;

    protected HtmlGenericControl ColumnSelectContainer;

    protected HtmlGenericControl MainDiv;

#endregion
    }

} // WebReports.UI.Controls
