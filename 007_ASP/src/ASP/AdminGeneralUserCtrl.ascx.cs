/*
 * Builds the control tree for an admin panel of user settings. The panel is a close image followed
 * by an HTML table whose header cell holds a "User Settings" label and whose four rows each pair a
 * label span with an input. FrameworkInitialize runs the base initialization and then
 * __BuildControlTree. That method calls one __BuildControl method per child and adds each result
 * to this control's children, between literal HTML fragments. Each builder also stores its control
 * on an inherited member, so CloseBtn, UserPreferenceStorageDD and the rest refer to the rendered
 * instances once the tree exists. Three inputs are select elements and one is a numeric editor.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using WebReports.UI.Controls;

namespace ASP {
/// <summary>
/// Derives from AdminGeneralUserCtrl and adds only markup: child controls with their fixed
/// attributes and text, plus typed accessors for the request's profile and application objects.
/// </summary>
public class admingeneraluserctrl_ascx : WebReports.UI.Controls.AdminGeneralUserCtrl {

	#region methods:
	/// <summary>
	/// Creates the close image; the class attribute is written through IAttributeAccessor, which
	/// puts it directly on the rendered tag.
	/// </summary>
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlImage __BuildControlCloseBtn() {
		HtmlImage __ctrl;
		__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
		// The member is assigned before the control is returned, so it is the same instance that
		// __BuildControlTree places in the tree.
		this.CloseBtn = __ctrl;
		__ctrl.Alt = "";
		__ctrl.Src = "Images/CloseButtonSmall.png";
		__ctrl.ID = "CloseBtn";
		((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrAdminItemCloseBtn");
		return __ctrl;
	}
	
	/// <summary>
	/// Header-cell label; unlike the four row label spans, it carries no data-issettingskey
	/// attribute.
	/// </summary>
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlGenericControl __BuildControlAdminGeneralUserSettings() {
		HtmlGenericControl __ctrl;
		__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
		this.AdminGeneralUserSettings = __ctrl;
		__ctrl.ID = "AdminGeneralUserSettings";
		System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
		// The literal text becomes the span's only child, so it renders between the opening and
		// closing span tags.
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("User Settings"));
		return __ctrl;
	}
	
	/// <summary>
	/// Label for the storage-method row; data-issettingskey="1" also appears on the other three row
	/// labels and is rendered as a plain attribute.
	/// </summary>
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlGenericControl __BuildControlAdminGeneralUserStore() {
		HtmlGenericControl __ctrl;
		__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
		this.AdminGeneralUserStore = __ctrl;
		__ctrl.ID = "AdminGeneralUserStore";
		((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-issettingskey", "1");
		System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("User Preference Storage Method"));
		return __ctrl;
	}
	
	/// <summary>
	/// Select for the storage method; no options are added here, so it renders with none unless
	/// items are added elsewhere before rendering.
	/// </summary>
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlSelect __BuildControlUserPreferenceStorageDD() {
		HtmlSelect __ctrl;
		__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
		this.UserPreferenceStorageDD = __ctrl;
		__ctrl.ID = "UserPreferenceStorageDD";
		((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlGenericControl __BuildControlAdminGeneralUserStartupOverwrite() {
		HtmlGenericControl __ctrl;
		__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
		this.AdminGeneralUserStartupOverwrite = __ctrl;
		__ctrl.ID = "AdminGeneralUserStartupOverwrite";
		((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-issettingskey", "1");
		System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("User Startup Report Replaces Getting Started"));
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlSelect __BuildControlUserStartupReportOverwriteGettingStartedDD() {
		HtmlSelect __ctrl;
		__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
		this.UserStartupReportOverwriteGettingStartedDD = __ctrl;
		__ctrl.ID = "UserStartupReportOverwriteGettingStartedDD";
		((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlGenericControl __BuildControlAdminGeneralUserStartupMax() {
		HtmlGenericControl __ctrl;
		__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
		this.AdminGeneralUserStartupMax = __ctrl;
		__ctrl.ID = "AdminGeneralUserStartupMax";
		((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-issettingskey", "1");
		System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Maximum Number of Startup Reports"));
		return __ctrl;
	}
	
	/// <summary>
	/// Numeric editor for the maximum number of startup reports, limited to the range set below.
	/// </summary>
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private numericeditctrl_ascx __BuildControlUserStartupReportMaxNum() {
		numericeditctrl_ascx __ctrl;
		__ctrl = new numericeditctrl_ascx();
		this.UserStartupReportMaxNum = __ctrl;
		// Binds the nested user control to the same Page before its properties are set.
		__ctrl.InitializeAsUserControl(this.Page);
		__ctrl.ID = "UserStartupReportMaxNum";
		
		__ctrl.Is10Pt = false;
		
		__ctrl.CssClass = "wrSelect1 wrAdminFullWidthDD";
		
		// The decimal(int[]) constructor reads low, middle and high 32-bit words followed by a
		// flags word; with every element at zero, the value is 0.
		__ctrl.MinValue = new decimal(new int[] {
				0,
				0,
				0,
				0});
		
		// Low word 10, other words and flags 0, giving a scale of 0 and a positive sign, so
		// MaxValue is 10 and the allowed range is 0 to 10.
		__ctrl.MaxValue = new decimal(new int[] {
				10,
				0,
				0,
				0});
		
		__ctrl.BlankWhenZero = false;
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlGenericControl __BuildControlAdminGeneralAllowUserReport() {
		HtmlGenericControl __ctrl;
		__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
		this.AdminGeneralAllowUserReport = __ctrl;
		__ctrl.ID = "AdminGeneralAllowUserReport";
		((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-issettingskey", "1");
		System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Allow User Reports"));
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlSelect __BuildControlUserAllowUserReportsDD() {
		HtmlSelect __ctrl;
		__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
		this.UserAllowUserReportsDD = __ctrl;
		__ctrl.ID = "UserAllowUserReportsDD";
		((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrSelect1 wrAdminFullWidthDD");
		return __ctrl;
	}
	
	/// <summary>
	/// Child order here is render order. Each literal closes the table cell opened by the previous
	/// literal and opens the next one, so every builder call must stay between its two literals.
	/// </summary>
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private void __BuildControlTree(admingeneraluserctrl_ascx __ctrl) {
		
		System.Web.UI.HtmlControls.HtmlImage __ctrl1 = this.__BuildControlCloseBtn();
		System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
		__parser.AddParsedSubObject(__ctrl1);
		// Opens the table and the header cell; the next child, the settings label, renders inside
		// that cell.
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n<table class=\"wrAdminItemTable\">\r\n\t<tr class=\"wrAdminHeaderRow\">\r\n\t\t<td class=\"wrAdminHeaderCell\" colspan=\"2\">"));
		
		System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlAdminGeneralUserSettings();
		__parser.AddParsedSubObject(__ctrl2);
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t</tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n\t\t<td class=\"wrAdminTableCell wrAdminLabelCell\">"));
		
		System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3 = this.__BuildControlAdminGeneralUserStore();
		__parser.AddParsedSubObject(__ctrl3);
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t"));
		
		System.Web.UI.HtmlControls.HtmlSelect __ctrl4 = this.__BuildControlUserPreferenceStorageDD();
		__parser.AddParsedSubObject(__ctrl4);
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n\t</tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n\t\t<td class=\"wrAdminTableCell wrAdminLabelCell\">"));
		
		System.Web.UI.HtmlControls.HtmlGenericControl __ctrl5 = this.__BuildControlAdminGeneralUserStartupOverwrite();
		__parser.AddParsedSubObject(__ctrl5);
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t"));
		
		System.Web.UI.HtmlControls.HtmlSelect __ctrl6 = this.__BuildControlUserStartupReportOverwriteGettingStartedDD();
		__parser.AddParsedSubObject(__ctrl6);
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n\t</tr>\r\n\t<tr class=\"wrAdminTableRow\" >\r\n\t\t<td class=\"wrAdminTableCell wrAdminLabelCell\">"));
		
		System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7 = this.__BuildControlAdminGeneralUserStartupMax();
		__parser.AddParsedSubObject(__ctrl7);
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t\t<td class=\"wrAdminTableCell\"> "));
		
		numericeditctrl_ascx __ctrl8 = this.__BuildControlUserStartupReportMaxNum();
		__parser.AddParsedSubObject(__ctrl8);
		// Closes the numeric editor's row and opens the label cell of the last row.
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t</tr>\r\n\t<tr class=\"wrAdminTableRow\" >\r\n\t\t<td class=\"wrAdminTableCell wrAdminLabelCell\">"));

		System.Web.UI.HtmlControls.HtmlGenericControl __ctrl9 = this.__BuildControlAdminGeneralAllowUserReport();
		__parser.AddParsedSubObject(__ctrl9);
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t"));
		
		System.Web.UI.HtmlControls.HtmlSelect __ctrl10 = this.__BuildControlUserAllowUserReportsDD();
		__parser.AddParsedSubObject(__ctrl10);
		// Closes the last cell, row and table; no markup follows the table.
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n\t</tr>\r\n</table>\r\n"));
	}
	
	/// <summary>
	/// Runs the base initialization first and then builds the children, so the tree and the
	/// inherited members exist before any later stage of the control's life cycle.
	/// </summary>
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	protected override void FrameworkInitialize() {
		base.FrameworkInitialize();
		__BuildControlTree(this);
	}
	#endregion
	
	/// <summary>
	/// Casts the request's profile to DefaultProfile; a profile of another type throws
	/// InvalidCastException, and a null profile yields null.
	/// </summary>
	protected System.Web.Profile.DefaultProfile Profile {
		get {
			return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
		}
	}
	
	/// <summary>
	/// Casts the running application object to global_asax; an application object of another type
	/// throws InvalidCastException.
	/// </summary>
	protected global_asax ApplicationInstance {
		get {
			return ((global_asax)(this.Context.ApplicationInstance));
		}
	}

	/// <summary>
	/// Static, so it is shared by every instance in the application domain; the first constructor
	/// sets it, and later constructors skip the branch.
	/// </summary>
	static bool __initialized = false;
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	public admingeneraluserctrl_ascx() {
		// Ties each instance to its app-relative .ascx path.
		AppRelativeVirtualPath = "~/AdminGeneralUserCtrl.ascx";
		if ((__initialized == false)) {
			__initialized = true;
		}
	}
}

}
