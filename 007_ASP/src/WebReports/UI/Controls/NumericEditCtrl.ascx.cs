/*
 * Declares an empty user control that adds no fields, markup or behavior to UserControl.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports;
using WebReports.ExpressionItems;
using WebReports.Ext.Json;

namespace WebReports.UI.Controls
{
	public class NumericEditCtrl : System.Web.UI.UserControl
	{
	

	}

}
