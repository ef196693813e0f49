/*
 * Gives the reports control one child, a tree user control kept in ReportsTree, followed by a line
 * break.
 */
namespace ASP {


using System.Web.UI;

public class reportsctrl_ascx : WebReports.UI.Controls.ReportsCtrl
{
	public reportsctrl_ascx()
	{
		AppRelativeVirtualPath = "~/ReportsCtrl.ascx";
	}

	protected override void FrameworkInitialize()
	{
		base.FrameworkInitialize();
		BuildControlTree(this);
	}

	private void BuildControlTree(reportsctrl_ascx ctrl)
	{
		treectrl_ascx tree = new treectrl_ascx();
		ReportsTree = tree;
		// The tree is attached to the page before its ID is set and before it joins the control
		// tree.
		tree.InitializeAsUserControl(Page);
		tree.ID = "ReportsTree";

		IParserAccessor parser = ctrl;
		parser.AddParsedSubObject(tree);
		parser.AddParsedSubObject(new LiteralControl("\r\n"));
	}
}
}
