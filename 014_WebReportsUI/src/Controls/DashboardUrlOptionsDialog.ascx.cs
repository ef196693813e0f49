/*
 * Server side of the dashboard URL options dialog, which collects a single URL in a text input.
 * Page_Load registers the dialog script, attaches the dialog help key and points the label's "for"
 * attribute at the input, while LoadCallback builds the control from the session PageInfo and
 * renders it with its title label.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	public class DashboardUrlOptionsDialog : UserControl
	{
		protected HtmlGenericControl
			MainDiv;
		protected HtmlGenericControl
			DashboardUrlOptionsContainer;
		protected HtmlGenericControl
			DashboardUrlOptionsUrlLbl;
		protected HtmlInputText DashboardUrlOptionsUrl;
		protected void Page_Load(object sender, EventArgs e)
		{
			// load dialog resources
			UIUtilities.RegisterJavascriptResource(this, new string[] { "DashboardUrlOptionsDialog" }, false);
			UIExtentions.AddHelpKey(this, "dialogDashboardUrlOptions");
			// The input keeps its default ClientIDMode, so the label is tied to the generated
			// ClientID rather than to a fixed id.
			DashboardUrlOptionsUrlLbl.Attributes["for"] = DashboardUrlOptionsUrl.ClientID;
		}
		[AjaxMethod(AjaxSessionStateRequirement.RequiresReadOnly)]
		public static ResponseContent LoadCallback()
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			// load the control
			ControlLoader output = new ControlLoader(pageInfo);
			DashboardUrlOptionsDialog ctrl = (DashboardUrlOptionsDialog)output.LoadControl("DashboardUrlOptionsDialog");
			// return
			return output.Render("DashboardUrlOptionsTitleLbl");
		}
	}
}
