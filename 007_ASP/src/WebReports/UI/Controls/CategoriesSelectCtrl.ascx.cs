/*
 * Gives the control a single empty server div, MainDiv, as its only child, built during framework
 * initialization with view state off so nothing persists between requests.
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
	public class CategoriesSelectCtrl : System.Web.UI.UserControl
	{
		protected HtmlGenericControl MainDiv;

		protected override void FrameworkInitialize()
		{
			base.FrameworkInitialize();
			EnableViewState = false;

			MainDiv = new HtmlGenericControl("div");
			MainDiv.ID = "MainDiv";

			Controls.Add(MainDiv);
		}
	}

}
