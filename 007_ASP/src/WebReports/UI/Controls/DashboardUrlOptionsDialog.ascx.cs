/*
 * Builds the URL-options dialog tree in code: a label reading "Location:" and a text input inside
 * a container div, inside MainDiv, which is followed by a newline. Parts are created bottom-up,
 * each child before the parent that adds it, and stored in fields the class inherits.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports;

namespace ASP
{
	/// <summary>
	/// Dialog with a single "Location:" text box for a dashboard item's web address. The compiled form of 014's
	/// DashboardUrlOptionsDialog (its fields are the code-behind's).
	/// </summary>
	public class dashboardurloptionsdialog_ascx : WebReports.UI.Controls.DashboardUrlOptionsDialog
	{
		protected override void FrameworkInitialize()
		{
			base.FrameworkInitialize();
			EnableViewState = false;

			DashboardUrlOptionsUrlLbl = new HtmlGenericControl("label");
			DashboardUrlOptionsUrlLbl.ID = "DashboardUrlOptionsUrlLbl";
			DashboardUrlOptionsUrlLbl.Attributes["class"] = "wrLabel2";
			DashboardUrlOptionsUrlLbl.Controls.Add(new LiteralControl("Location:"));

			// HtmlInputText with type "text" renders a single-line input; no value is set, so it
			// starts empty.
			DashboardUrlOptionsUrl = new HtmlInputText("text");
			DashboardUrlOptionsUrl.ID = "DashboardUrlOptionsUrl";
			DashboardUrlOptionsUrl.Attributes["class"] = "wrDashboardUrlOptionsUrlTextBox";

			DashboardUrlOptionsContainer = new HtmlGenericControl("div");
			DashboardUrlOptionsContainer.ID = "DashboardUrlOptionsContainer";
			// The literal newlines and tabs only reproduce the whitespace between elements and
			// carry no content.
			DashboardUrlOptionsContainer.Controls.Add(new LiteralControl("\r\n\t\t"));
			DashboardUrlOptionsContainer.Controls.Add(DashboardUrlOptionsUrlLbl);
			DashboardUrlOptionsContainer.Controls.Add(new LiteralControl("\r\n\t\t"));
			DashboardUrlOptionsContainer.Controls.Add(DashboardUrlOptionsUrl);
			DashboardUrlOptionsContainer.Controls.Add(new LiteralControl("\r\n\t"));

			MainDiv = new HtmlGenericControl("div");
			MainDiv.ID = "MainDiv";
			MainDiv.Attributes["class"] = "wrDialogMainDiv";
			MainDiv.Controls.Add(new LiteralControl("\r\n\t"));
			MainDiv.Controls.Add(DashboardUrlOptionsContainer);
			MainDiv.Controls.Add(new LiteralControl("\r\n"));

			Controls.Add(MainDiv);
			Controls.Add(new LiteralControl("\r\n"));
		}
	}

}
