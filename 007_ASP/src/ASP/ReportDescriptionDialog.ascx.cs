/*
 * Builds a report description dialog with two children: a hidden var element holding the text
 * "dialogDescription", and a main div that wraps a nested report description control. View state
 * is turned off before either child is added. Each builder stores its control on an inherited
 * member (dialogDescription, MainDiv, ReportDescriptionCtrl).
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebReports.UI.Controls;

namespace ASP {
public class reportdescriptiondialog_ascx : WebReports.UI.Controls.ReportDescriptionDialog {

	#region methods:
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlGenericControl __BuildControldialogDescription() {
		HtmlGenericControl __ctrl;
		// A var element with an inline display:none, so its text is in the page but not shown.
		__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("var");
		this.dialogDescription = __ctrl;
		__ctrl.ID = "dialogDescription";
		((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("style", "display:none");
		System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("dialogDescription"));
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private reportdescriptionctrl_ascx __BuildControlReportDescriptionCtrl() {
		reportdescriptionctrl_ascx __ctrl;
		__ctrl = new reportdescriptionctrl_ascx();
		this.ReportDescriptionCtrl = __ctrl;
		// Binds the nested description control to the same Page before it is given its ID.
		__ctrl.InitializeAsUserControl(this.Page);
		__ctrl.ID = "ReportDescriptionCtrl";
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlGenericControl __BuildControlMainDiv() {
		HtmlGenericControl __ctrl;
		__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
		this.MainDiv = __ctrl;
		__ctrl.ID = "MainDiv";
		((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrDialogMainDiv");
		System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
		
		reportdescriptionctrl_ascx __ctrl1 = this.__BuildControlReportDescriptionCtrl();
		__parser.AddParsedSubObject(__ctrl1);
		
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private void __BuildControlTree(reportdescriptiondialog_ascx __ctrl) {
		// Set before the children are added; with view state off, values on the dialog and its
		// children are not carried across postbacks through view state.
		__ctrl.EnableViewState = false;
		
		System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControldialogDescription();
		System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));

		__parser.AddParsedSubObject(__ctrl1);
		
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
		
		// The hidden element is added before the main div, so it renders first.
		System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlMainDiv();
		__parser.AddParsedSubObject(__ctrl2);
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
	public reportdescriptiondialog_ascx() {
		AppRelativeVirtualPath = "~/ReportDescriptionDialog.ascx";
		if ((__initialized == false)) {
			__initialized = true;
		}
	}
}

}
