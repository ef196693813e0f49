using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Displays a getting started tab.  Should contain some DIV element to allow content to be output to.
	/// </summary>
	public class GettingStartedCtrl : UserControl
	{
		private string elementId = "GettingStartedContent";

		protected void Page_Load(object sender, EventArgs e)
		{
			// Hidden controls skip adding the content div.
			if (!this.Visible) return;
			HtmlGenericControl contents = new HtmlGenericControl("div");
			contents.ID = this.elementId;
			contents.Attributes["runat"] = "server";
			this.Controls.Add(contents);
		}

		/// <summary>
		/// Sets the element id.
		/// </summary>
		/// <value>The element id.</value>
		public string ElementId { set { if (!string.IsNullOrEmpty(value)) this.elementId = value; } }

		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, false)]
		public static ResponseContent LoadCallback(string elementId, string tabId) {
			ControlLoader loader = new ControlLoader(SessionVar.GetPageInfo(true));
			loader.LoadControl("GettingStartedCtrl");
			((GettingStartedCtrl)loader.UserControl).ElementId = elementId;
			// With no tabId, the default tab id and home icon are used. A given tabId gets no
			// icon.
			return loader.Render(string.IsNullOrEmpty(tabId) ? "GettingStartedTab" : tabId, string.IsNullOrEmpty(tabId) ? "TabHomeSelected.png" : null);
		}
	}
}
