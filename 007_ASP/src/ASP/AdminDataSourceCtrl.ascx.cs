/*
 * Builds the fixed control tree of an admin form for a data source: a close image, a title, and a
 * two-column table of label and input rows for name, type, column delimiters, schema name and
 * connection string. FrameworkInitialize runs the base setup and then BuildControlTree, which adds
 * the wrapper div and a trailing line break as the control's children. BuildWrapper creates each
 * child and stores it in its base-class field. It then appends the children between literal HTML
 * fragments, so the order of the AddParsedSubObject calls is the order of the rendered markup.
 */
namespace ASP {


using System.Web.UI;
using System.Web.UI.HtmlControls;

public class admindatasourcectrl_ascx : WebReports.UI.Controls.AdminDataSourceCtrl
{
	/// <summary>
	/// Closes a label cell and opens the input cell of the same row; the name, delimiter and schema
	/// rows reuse it.
	/// </summary>
	private const string InputCellStart = "</td>\r\n                    <td class=\"wrAdminTableCell\">\r\n\t\t\t\t\t\t";

	/// <summary>
	/// Closes an input cell and its row, then opens the next row's label cell; it leads from the
	/// name input to the type row, and from the schema input to the connection string row.
	/// </summary>
	private const string RowEndNextLabelStart = "\r\n\t\t\t\t\t</td>\r\n                </tr>\r\n\t\t\t\t<tr class=\"wrAdminTableRow\">\r\n                    <td class=\"wrAdminTableCell wrAdminLabelCell\">";

	public admindatasourcectrl_ascx()
	{
		// ASP.NET uses the app-relative path as the base for resolving relative URLs inside this
		// control.
		AppRelativeVirtualPath = "~/AdminDataSourceCtrl.ascx";
	}

	protected override void FrameworkInitialize()
	{
		base.FrameworkInitialize();
		// The tree is built right after base initialization, so the child controls exist before
		// the later lifecycle stages reach them.
		BuildControlTree(this);
	}

	private void BuildControlTree(admindatasourcectrl_ascx ctrl)
	{
		IParserAccessor parser = ctrl;
		parser.AddParsedSubObject(BuildWrapper());
		parser.AddParsedSubObject(new LiteralControl("\r\n\r\n"));
	}

	private HtmlGenericControl BuildWrapper()
	{
		CloseBtn = new HtmlImage();
		CloseBtn.Alt = "";
		CloseBtn.Src = "Images/CloseButtonSmall.png";
		CloseBtn.ID = "CloseBtn";
		CloseBtn.Attributes["class"] = "wrAdminItemCloseBtn";

		NewDataSourceTitle = CreateLabel("NewDataSourceTitle", "New Data Source");
		NameLbl = CreateLabel("NameLbl", "Name");
		SourceTypeLbl = CreateLabel("SourceTypeLbl", "Type");
		OdbcDelimiterLbl = CreateLabel("OdbcDelimiterLbl", "Column Delimiter(s)");
		SchemaNameLbl = CreateLabel("SchemaNameLbl", "Schema/Owner Name (blank for default)");
		ConnStringLbl = CreateLabel("ConnStringLbl", "Connection String");

		adminwrappedinputctrl_ascx nameInput = CreateWrappedInput("NameString");
		NameString = nameInput;
		adminwrappedinputctrl_ascx delimiterInput = CreateWrappedInput("OdbcDelimiterInput");
		OdbcDelimiterInput = delimiterInput;
		adminwrappedinputctrl_ascx schemaInput = CreateWrappedInput("SchemaNameInput");
		SchemaNameInput = schemaInput;

		// No child is added to this cell here. It forms the whole second column of the type row,
		// which is why the literal before it closes the label cell without opening a td.
		SourceTypeWrapper = new HtmlTableCell();
		SourceTypeWrapper.ID = "SourceTypeWrapper";
		SourceTypeWrapper.Attributes["class"] = "wrAdminTableCell  wrAdminDDWrapper";

		admincheckabletextinputctrl_ascx connectionInput = new admincheckabletextinputctrl_ascx();
		ConnectionString = connectionInput;
		connectionInput.InitializeAsUserControl(Page);
		connectionInput.CssClass = "wrAdminCheckableTextInputContainer";
		connectionInput.ID = "ConnectionString";
		connectionInput.ObscureInput = true;

		CtrlWrapper = new HtmlGenericControl("div");
		// position:relative makes this div the containing block for any absolutely positioned
		// descendants.
		CtrlWrapper.Attributes["style"] = "position:relative; margin-bottom:10px;";
		CtrlWrapper.ID = "CtrlWrapper";

		IParserAccessor parser = CtrlWrapper;
		parser.AddParsedSubObject(new LiteralControl("\r\n\t\t"));
		parser.AddParsedSubObject(CloseBtn);
		// The header row spans both table columns so the title sits above the label and input
		// columns.
		parser.AddParsedSubObject(new LiteralControl("\r\n\t\t<table class=\"wrAdminGeneralCtrlDiv\" style=\"width:100%;\">\r\n                <tr class=\"wrAdminHeaderRow\">\r\n                        <td class=\"wrAdminHeaderCell\" colspan=\"2\">"));
		parser.AddParsedSubObject(NewDataSourceTitle);
		parser.AddParsedSubObject(new LiteralControl("</td>\r\n                </tr>\r\n                <tr class=\"wrAdminTableRow\">\r\n                    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
		parser.AddParsedSubObject(NameLbl);
		parser.AddParsedSubObject(new LiteralControl(InputCellStart));
		parser.AddParsedSubObject(nameInput);
		parser.AddParsedSubObject(new LiteralControl(RowEndNextLabelStart));
		parser.AddParsedSubObject(SourceTypeLbl);
		parser.AddParsedSubObject(new LiteralControl("</td>\r\n                    "));
		parser.AddParsedSubObject(SourceTypeWrapper);
		// The delimiter row carries a plain HTML id rather than a server control, so it can be
		// reached from the client but has no server-side field.
		parser.AddParsedSubObject(new LiteralControl("\r\n                </tr>\t\t\t\t\t\r\n\t\t\t\t<tr class=\"wrAdminTableRow\" id=\"OdbcDelimiterRow\">\r\n                    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
		parser.AddParsedSubObject(OdbcDelimiterLbl);
		parser.AddParsedSubObject(new LiteralControl(InputCellStart));
		parser.AddParsedSubObject(delimiterInput);
		parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t</td>\r\n                </tr>\t\t\t\t\t\r\n                <tr class=\"wrAdminTableRow\">\r\n                    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
		parser.AddParsedSubObject(SchemaNameLbl);
		parser.AddParsedSubObject(new LiteralControl(InputCellStart));
		parser.AddParsedSubObject(schemaInput);
		parser.AddParsedSubObject(new LiteralControl(RowEndNextLabelStart));
		parser.AddParsedSubObject(ConnStringLbl);
		// The HTML comment in this literal is sent to the browser as part of the page output.
		parser.AddParsedSubObject(new LiteralControl("</td>\r\n                    <td class=\"wrAdminTableCell\">\r\n                        <!-- [EX-9430] Checkbox to toggle connection string visibility -->\r\n\t\t\t\t\t\t"));
		parser.AddParsedSubObject(connectionInput);
		// Only the table is closed here; the wrapper div's own closing tag is rendered by the
		// HtmlGenericControl.
		parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t</td>\r\n                </tr>\r\n\t\t</table>\r\n"));
		return CtrlWrapper;
	}

	/// <summary>
	/// Returns a span whose text is its single literal child; CreateLabel("NameLbl", "Name")
	/// renders as a span holding "Name", and any naming container may prefix its client id.
	/// </summary>
	private static HtmlGenericControl CreateLabel(string id, string text)
	{
		HtmlGenericControl label = new HtmlGenericControl("span");
		label.ID = id;
		((IParserAccessor)label).AddParsedSubObject(new LiteralControl(text));
		return label;
	}

	/// <summary>
	/// The input is attached to the page and given an ID but not added to any parent; the caller
	/// must place it in the tree.
	/// </summary>
	private adminwrappedinputctrl_ascx CreateWrappedInput(string id)
	{
		adminwrappedinputctrl_ascx input = new adminwrappedinputctrl_ascx();
		input.InitializeAsUserControl(Page);
		input.ID = id;
		return input;
	}
}
}
