/*
 * Produces an empty container div for the getting-started content. LoadCallback sets the element
 * id on the loaded control, and Page_Load adds a div with that id. Render gets the tab id, or
 * defaults when no tab id is given.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	public partial class AdminGettingStartedCtrl : UserControl
	{
		/// <summary>
		/// Used as the div id unless ElementId is set to a non-empty value.
		/// </summary>
		private string elementId = "AdminGettingStartedContent";

		protected void Page_Load(object sender, EventArgs e)
		{
			var contentDiv = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
			contentDiv.ID = elementId;
			contentDiv.Attributes["runat"] = "server";
			Controls.Add(contentDiv);
		}

		public String ElementId
		{
			// Ignores null or empty values, so the default id stays.
			set { if (!String.IsNullOrEmpty(value)) { elementId = value; } }
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly, isSessionRequired:true)]
		public static ResponseContent LoadCallback(string elementId, string tabId)
		{
			var loader = new ControlLoader(SessionVar.GetPageInfo(true));
			loader.LoadControl("AdminGettingStartedCtrl");
			((AdminGettingStartedCtrl)loader.UserControl).ElementId = elementId;
			// With an empty tabId, Render gets "GettingStartedTab" and "TabHomeSelected.png";
			// otherwise it gets tabId and null.
			return loader.Render(string.IsNullOrEmpty(tabId) ? "GettingStartedTab" : tabId,
				string.IsNullOrEmpty(tabId) ? "TabHomeSelected.png" : null);
		}
	}
}
