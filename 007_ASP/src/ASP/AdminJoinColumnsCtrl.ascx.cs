/*
 * Builds the markup for a join-columns admin panel: a wrapper div that holds a grid inside a
 * container div, followed by an add button. FrameworkInitialize runs the base initialization, and
 * then __BuildControlTree adds only the wrapper div. The wrapper's builder in turn builds the grid
 * and the button. Each builder stores its control on an inherited member (MainDiv, ColumnsGrid,
 * AddBtn).
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using WebReports.UI.Controls;

namespace ASP {
public class adminjoincolumnsctrl_ascx : WebReports.UI.Controls.AdminJoinColumnsCtrl {

	#region methods:
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private gridctrl_ascx __BuildControlColumnsGrid() {
		gridctrl_ascx __ctrl;
		__ctrl = new gridctrl_ascx();
		this.ColumnsGrid = __ctrl;
		// Binds the nested grid to the same Page before its row height is set.
		__ctrl.InitializeAsUserControl(this.Page);
		__ctrl.ID = "ColumnsGrid";
		
		__ctrl.DefaultRowHeight = 17;
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private imagebtn_ascx __BuildControlAddBtn() {
		imagebtn_ascx __ctrl;
		__ctrl = new imagebtn_ascx();
		this.AddBtn = __ctrl;
		__ctrl.InitializeAsUserControl(this.Page);
		__ctrl.ID = "AddBtn";
		
		__ctrl.CssClass = "wrAdminMenuAddButton";
		
		// The button's image is given by file name alone; how that name becomes a path is decided
		// inside imagebtn_ascx.
		__ctrl.ImageName = "Add2.png";
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlGenericControl __BuildControlMainDiv() {
		HtmlGenericControl __ctrl;
		__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
		this.MainDiv = __ctrl;
		((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrAdminObjectKeysWrapper");
		__ctrl.ID = "MainDiv";
		System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
		// Opens the grid container, so the grid renders inside it and the add button renders after
		// it.
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrAdminMenuGridContainer\">\r\n\t\t"));
		
		gridctrl_ascx __ctrl1 = this.__BuildControlColumnsGrid();
		__parser.AddParsedSubObject(__ctrl1);
		
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t"));
		
		imagebtn_ascx __ctrl2 = this.__BuildControlAddBtn();
		__parser.AddParsedSubObject(__ctrl2);
		
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private void __BuildControlTree(adminjoincolumnsctrl_ascx __ctrl) {
		// The wrapper is built first, together with its grid and button, and is then added as the
		// first child, followed by a trailing newline literal.
		System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlMainDiv();
		System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));

		__parser.AddParsedSubObject(__ctrl1);
		
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	protected override void FrameworkInitialize() {
		base.FrameworkInitialize();
		__BuildControlTree(this);
	}
	#endregion
	
	protected System.Web.Profile.DefaultProfile Profile {
		get {
			return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
		}
	}
	
	protected global_asax ApplicationInstance {
		get {
			return ((global_asax)(this.Context.ApplicationInstance));
		}
	}

	static bool __initialized = false;
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	public adminjoincolumnsctrl_ascx() {
		AppRelativeVirtualPath = "~/AdminJoinColumnsCtrl.ascx";
		if ((__initialized == false)) {
			__initialized = true;
		}
	}
}

}
