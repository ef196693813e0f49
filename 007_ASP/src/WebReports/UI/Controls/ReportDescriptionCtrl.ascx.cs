/*
 * Builds a panel holding two labelled text areas inside MainDiv, one for the report description
 * and one for the filter description. Each section is a wrapper div containing a label div and a
 * plain inner div written as literal markup around the text area. The filter wrapper has Visible
 * set to false, so it and its children are left out of the rendered output unless it is made
 * visible before rendering.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ASP
{
	/// <summary>
	/// Panel with two text areas, one for the report description and one for the filter
	/// description; the filter section starts hidden. The compiled form of 014's
	/// ReportDescriptionCtrl (its fields are the base's).
	/// </summary>
	public class reportdescriptionctrl_ascx : WebReports.UI.Controls.ReportDescriptionCtrl
	{

		protected override void FrameworkInitialize()
		{
			base.FrameworkInitialize();
			// View state is off, so property changes made on the server in one request, such as
			// Visible, are not carried into the next by view state.
			EnableViewState = false;

			ReportDescriptionLbl = new HtmlGenericControl("div");
			ReportDescriptionLbl.ID = "ReportDescriptionLbl";
			ReportDescriptionLbl.Attributes["class"] = "wrLabel1 wrFullWidth";
			ReportDescriptionLbl.Controls.Add(new LiteralControl("Enter a description for the report"));

			ReportDescriptionInput = new HtmlTextArea();
			ReportDescriptionInput.ID = "ReportDescriptionInput";
			ReportDescriptionInput.Attributes["class"] = "wrDescriptionInput wrInputText wrBorderBox";
			// Cols and Rows of 1 are written out as the text area's cols and rows attributes.
			ReportDescriptionInput.Cols = 1;
			ReportDescriptionInput.Rows = 1;

			ReportDescriptionWrapper = new HtmlGenericControl("div");
			ReportDescriptionWrapper.ID = "ReportDescriptionWrapper";
			ReportDescriptionWrapper.Attributes["class"] = "wrFullWidth wrDescriptionWrapperNoFilter";
			ReportDescriptionWrapper.Controls.Add(new LiteralControl("\r\n\t\t"));
			ReportDescriptionWrapper.Controls.Add(ReportDescriptionLbl);
			// The inner wrapper div is literal markup, not a server control, so it has no field
			// and its id is emitted exactly as written.
			ReportDescriptionWrapper.Controls.Add(new LiteralControl("\r\n\t\t<div id=\"ReportDescriptionInputWrapper\" class=\"wrFullWidth wrDescriptionInputWrapper\">\r\n\t\t\t"));
			ReportDescriptionWrapper.Controls.Add(ReportDescriptionInput);
			ReportDescriptionWrapper.Controls.Add(new LiteralControl("\r\n\t\t</div>\r\n\t"));

			FilterDescriptionLbl = new HtmlGenericControl("div");
			FilterDescriptionLbl.ID = "FilterDescriptionLbl";
			FilterDescriptionLbl.Attributes["class"] = "wrLabel1 wrFullWidth";
			FilterDescriptionLbl.Controls.Add(new LiteralControl("Enter a description for the filters of this report"));

			FilterDescriptionInput = new HtmlTextArea();
			FilterDescriptionInput.ID = "FilterDescriptionInput";
			FilterDescriptionInput.Attributes["class"] = "wrDescriptionInput wrInputText wrBorderBox";
			FilterDescriptionInput.Cols = 1;
			FilterDescriptionInput.Rows = 1;

			FilterDescriptionWrapper = new HtmlGenericControl("div");
			FilterDescriptionWrapper.ID = "FilterDescriptionWrapper";
			FilterDescriptionWrapper.Attributes["class"] = "wrFullWidth wrFilterDescriptionWrapper";
			// Visible false suppresses rendering of this whole subtree on the server; it is not a
			// CSS hide, so the filter text area is absent from the page's HTML.
			FilterDescriptionWrapper.Visible = false;
			FilterDescriptionWrapper.Controls.Add(new LiteralControl("\r\n\t\t"));
			FilterDescriptionWrapper.Controls.Add(FilterDescriptionLbl);
			FilterDescriptionWrapper.Controls.Add(new LiteralControl("\r\n\t\t<div id=\"FilterDescriptionInputWrapper\" class=\"wrFullWidth wrDescriptionInputWrapper\">\r\n\t\t\t"));
			FilterDescriptionWrapper.Controls.Add(FilterDescriptionInput);
			FilterDescriptionWrapper.Controls.Add(new LiteralControl("\r\n\t\t</div>\r\n\t"));

			MainDiv = new HtmlGenericControl("div");
			MainDiv.ID = "MainDiv";
			MainDiv.Controls.Add(new LiteralControl("\r\n\t"));
			MainDiv.Controls.Add(ReportDescriptionWrapper);
			MainDiv.Controls.Add(new LiteralControl("\r\n\t"));
			MainDiv.Controls.Add(FilterDescriptionWrapper);
			MainDiv.Controls.Add(new LiteralControl("\r\n"));

			// MainDiv is added after both wrappers are filled, so the whole tree joins the control
			// at once.
			Controls.Add(MainDiv);
			Controls.Add(new LiteralControl("\r\n"));
		}
	}

}
