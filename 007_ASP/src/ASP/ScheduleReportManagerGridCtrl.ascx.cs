/*
 * Builds a schedule report manager panel that consists of one grid followed by a newline. View
 * state is turned off before the grid is added. The grid is stored on the inherited ScheduleGrid
 * member and bound to the same Page before its row height is set.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using WebReports.UI.Controls;

namespace ASP {
public class schedulereportmanagergridctrl_ascx : WebReports.UI.Controls.ScheduleReportManagerGridCtrl {

	#region methods:
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private gridctrl_ascx __BuildControlScheduleGrid() {
		gridctrl_ascx __ctrl;
		__ctrl = new gridctrl_ascx();
		this.ScheduleGrid = __ctrl;
		__ctrl.InitializeAsUserControl(this.Page);
		__ctrl.ID = "ScheduleGrid";
		
		__ctrl.DefaultRowHeight = 17;
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private void __BuildControlTree(schedulereportmanagergridctrl_ascx __ctrl) {
		// With view state off, the grid's values are not carried across postbacks through view
		// state.
		__ctrl.EnableViewState = false;
		
		gridctrl_ascx __ctrl1 = this.__BuildControlScheduleGrid();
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
	public schedulereportmanagergridctrl_ascx() {
		// Ties each instance to its app-relative .ascx path.
		AppRelativeVirtualPath = "~/ScheduleReportManagerGridCtrl.ascx";
		if ((__initialized == false)) {
			__initialized = true;
		}
	}
}

}
