/*
 * Gives the control one empty div with a vertical tab-strip class, followed by a newline, built
 * during framework initialization with view state switched off.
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
	public class VerticalTabCtrl : System.Web.UI.UserControl
	{
		protected HtmlGenericControl TabStripContainer;

		protected override void FrameworkInitialize()
		{
			base.FrameworkInitialize();
			EnableViewState = false;

			// The container is created with no children.
			TabStripContainer = new HtmlGenericControl("div");
			TabStripContainer.ID = "TabStripContainer";
			TabStripContainer.Attributes["class"] = "wrVerticalTabStripContainer";

			Controls.Add(TabStripContainer);
			Controls.Add(new LiteralControl("\r\n"));
		}
	}

}
