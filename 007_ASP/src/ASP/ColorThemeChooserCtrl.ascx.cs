/*
 * Builds the markup for a color theme chooser. A root container div holds three parts in order: an
 * empty div for the theme-name select, a wrapper with begin and end color choosers, and a
 * custom-colors area. __BuildControlTree adds only the root. The root's builder calls the three
 * part builders, and the wrapper's builder creates both color choosers, so the tree is assembled
 * depth-first. Each builder stores its control on an inherited member, such as BeginColorChooser
 * or CustomColorsContainer. The custom-colors list and its add button are plain HTML inside a
 * literal, not server controls, so no member refers to them.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using WebReports.UI.Controls;

namespace ASP {
public class colorthemechooserctrl_ascx : WebReports.UI.Controls.ColorThemeChooserCtrl {

	#region methods:
	/// <summary>
	/// Has no children here; anything inside it at render time must be added after the tree is
	/// built.
	/// </summary>
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlGenericControl __BuildControlThemeNameSelectContainer() {
		HtmlGenericControl __ctrl;
		__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
		this.ThemeNameSelectContainer = __ctrl;
		__ctrl.ID = "ThemeNameSelectContainer";
		((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrColorThemeChooserSelectContainer");
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private moderncolorchooser_ascx __BuildControlBeginColorChooser() {
		moderncolorchooser_ascx __ctrl;
		__ctrl = new moderncolorchooser_ascx();
		this.BeginColorChooser = __ctrl;
		// Binds the nested chooser to the same Page; both choosers are separate instances of the
		// same control type, told apart only by ID.
		__ctrl.InitializeAsUserControl(this.Page);
		__ctrl.ID = "BeginColorChooser";
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private moderncolorchooser_ascx __BuildControlEndColorChooser() {
		moderncolorchooser_ascx __ctrl;
		__ctrl = new moderncolorchooser_ascx();
		this.EndColorChooser = __ctrl;
		__ctrl.InitializeAsUserControl(this.Page);
		__ctrl.ID = "EndColorChooser";
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlGenericControl __BuildControlColorsWrapper() {
		HtmlGenericControl __ctrl;
		__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
		this.ColorsWrapper = __ctrl;
		__ctrl.ID = "ColorsWrapper";
		System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
		
		// The begin chooser is added before the end chooser, so it renders first inside the
		// wrapper.
		moderncolorchooser_ascx __ctrl1 = this.__BuildControlBeginColorChooser();
		__parser.AddParsedSubObject(__ctrl1);
		
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
		
		moderncolorchooser_ascx __ctrl2 = this.__BuildControlEndColorChooser();
		__parser.AddParsedSubObject(__ctrl2);
		
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlGenericControl __BuildControlCustomColorsContainer() {
		HtmlGenericControl __ctrl;
		__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
		this.CustomColorsContainer = __ctrl;
		__ctrl.ID = "CustomColorsContainer";
		System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
		// The ids CustomColorsColorList and ChartAppearanceCustomColorAddBtn render exactly as
		// written and are not prefixed the way server control IDs are. The button has
		// type="button", so clicking it does not submit the form.
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div id=\"CustomColorsColorList\" class=\"wrChartAppearanceCustomColorsList\"></div>\r\n\t\t<button type=\"button\" id=\"ChartAppearanceCustomColorAddBtn\" class=\"wrChartAppearanceCustomColorsAddBtn wrRippleButton\"></button>\r\n\t"));
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private HtmlGenericControl __BuildControlColorThemeChooserContainer() {
		HtmlGenericControl __ctrl;
		__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
		this.ColorThemeChooserContainer = __ctrl;
		__ctrl.ID = "ColorThemeChooserContainer";
		System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
		
		HtmlGenericControl __ctrl1 = this.__BuildControlThemeNameSelectContainer();
		__parser.AddParsedSubObject(__ctrl1);
		
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
		
		HtmlGenericControl __ctrl2 = this.__BuildControlColorsWrapper();
		__parser.AddParsedSubObject(__ctrl2);
		
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
		
		HtmlGenericControl __ctrl3 = this.__BuildControlCustomColorsContainer();
		__parser.AddParsedSubObject(__ctrl3);
		
		__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
		return __ctrl;
	}
	
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	private void __BuildControlTree(colorthemechooserctrl_ascx __ctrl) {
		// Unlike the other panels, no literal follows the root, so the root div is the only child.
		System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlColorThemeChooserContainer();
		System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));

		__parser.AddParsedSubObject(__ctrl1);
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
	public colorthemechooserctrl_ascx() {
		AppRelativeVirtualPath = "~/ColorThemeChooserCtrl.ascx";
		if ((__initialized == false)) {
			__initialized = true;
		}
	}
}

}
