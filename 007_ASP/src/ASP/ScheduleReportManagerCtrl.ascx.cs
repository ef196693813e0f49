/*
 * Builds the schedule manager layout: a main div with a toolbar row holding a search box and two
 * image buttons, then a wrapper div holding the schedule grid. FrameworkInitialize runs the base
 * setup first and then BuildControlTree, which turns off view state and adds the main div and a
 * trailing line break. BuildMainDiv creates each child, stores it in its base-class field, and
 * appends it between literal HTML fragments in rendering order.
 */
namespace ASP {


using System.Web.UI;
using System.Web.UI.HtmlControls;

public class schedulereportmanagerctrl_ascx : WebReports.UI.Controls.ScheduleReportManagerCtrl
{
	public schedulereportmanagerctrl_ascx()
	{
		AppRelativeVirtualPath = "~/ScheduleReportManagerCtrl.ascx";
	}

	protected override void FrameworkInitialize()
	{
		base.FrameworkInitialize();
		BuildControlTree(this);
	}

	private void BuildControlTree(schedulereportmanagerctrl_ascx ctrl)
	{
		// Turning view state off on this control also turns it off for every child added beneath
		// it.
		ctrl.EnableViewState = false;
		IParserAccessor parser = ctrl;
		parser.AddParsedSubObject(BuildMainDiv());
		parser.AddParsedSubObject(new LiteralControl("\r\n"));
	}

	private HtmlGenericControl BuildMainDiv()
	{
		SearchInput = new HtmlInputText();
		SearchInput.ID = "SearchInput";
		SearchInput.Attributes["type"] = "text";
		// autocomplete off stops the browser from suggesting earlier entries in the search box.
		SearchInput.Attributes["autocomplete"] = "off";
		SearchInput.Attributes["class"] = "wrFlatInput";

		imagebtn_ascx refreshButton = CreateImageButton("RefreshBtn", "Refresh.png");
		RefreshBtn = refreshButton;
		imagebtn_ascx flushButton = CreateImageButton("FlushBtn", "Flush.png");
		FlushBtn = flushButton;

		schedulereportmanagergridctrl_ascx grid = new schedulereportmanagergridctrl_ascx();
		ScheduleGrid = grid;
		grid.InitializeAsUserControl(Page);
		grid.ID = "ScheduleGrid";

		MainDiv = new HtmlGenericControl("div");
		MainDiv.ID = "MainDiv";
		MainDiv.Attributes["class"] = "wrDialogMainDiv";

		IParserAccessor parser = MainDiv;
		parser.AddParsedSubObject(new LiteralControl("\r\n\t<div class=\"wrScheduleManagerButtonsWrapper\">\r\n\t\t"));
		parser.AddParsedSubObject(SearchInput);
		parser.AddParsedSubObject(new LiteralControl("\r\n\t\t"));
		parser.AddParsedSubObject(refreshButton);
		parser.AddParsedSubObject(new LiteralControl("\r\n\t\t"));
		parser.AddParsedSubObject(flushButton);
		parser.AddParsedSubObject(new LiteralControl("\r\n\t</div>\r\n\t<div class=\"wrFillContainer wrScheduleManagerGridWrapper\">\r\n\t\t"));
		parser.AddParsedSubObject(grid);
		parser.AddParsedSubObject(new LiteralControl("\r\n\t</div>\r\n"));
		return MainDiv;
	}

	/// <summary>
	/// Each button gets only an ID and an image file name, such as "Refresh.png" for RefreshBtn;
	/// turning that name into a URL is left to the button control.
	/// </summary>
	private imagebtn_ascx CreateImageButton(string id, string imageName)
	{
		imagebtn_ascx button = new imagebtn_ascx();
		button.InitializeAsUserControl(Page);
		button.ID = id;
		button.ImageName = imageName;
		return button;
	}
}
}
