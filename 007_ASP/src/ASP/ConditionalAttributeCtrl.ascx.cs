/*
 * Sets up a control that adds no child markup of its own. FrameworkInitialize runs the base
 * initialization and then __BuildControlTree, whose only step turns off view state.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using WebReports.UI.Controls;

namespace ASP {
public class conditionalattributectrl_ascx : WebReports.UI.Controls.ConditionalAttributeCtrl {

	#region methods:
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private void __BuildControlTree(conditionalattributectrl_ascx __ctrl) {
		// With view state off, values set on this control and its children are not carried across
		// postbacks through view state.
		__ctrl.EnableViewState = false;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	protected override void FrameworkInitialize() {
		base.FrameworkInitialize();
		__BuildControlTree(this);
	}
	#endregion
	#region control properties:
	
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
	#endregion

	static bool __initialized = false;
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	public conditionalattributectrl_ascx() {
		AppRelativeVirtualPath = "~/ConditionalAttributeCtrl.ascx";
		if ((__initialized == false)) {
			__initialized = true;
		}
	}
}

}
