/*
 * Builds the fixed control tree of a configuration-options panel on top of an inherited control
 * class: a close image, a table with a header row and three label/input rows, and an OK button
 * strip below. FrameworkInitialize calls __BuildControlTree, which calls each __BuildControl
 * method in markup order. Each builder creates one control, stores it in the matching inherited
 * member so the base class can reach it, sets its ID and attributes, and returns it for its parent
 * to append. Static markup between the controls is added as LiteralControl pieces, so the rendered
 * HTML is the literals and controls joined in the order they are added.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Ctrls = WebReports.UI.Controls;

namespace ASP
{
	/// <summary>
	/// Derives from the control class that declares CloseBtn, ConfigType, ConfigFnDD and the other
	/// members the builders assign; this class adds the request-bound properties and the tree
	/// construction.
	/// </summary>
	public class adminconfigoptionctrl_ascx : global::WebReports.UI.Controls.AdminConfigOptionCtrl {
		
		
		/// <summary>
		/// Shared by every instance in the application domain: the first constructor call sets it
		/// to true, and after that the if block is skipped.
		/// </summary>
		private static bool __initialized;
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public adminconfigoptionctrl_ascx() {
			// Every instance sets the same app-relative path, and it is assigned outside the flag
			// check, so it holds on every construction, not just the first.
			this.AppRelativeVirtualPath = "~/AdminConfigOptionCtrl.ascx";
			if ((global::ASP.adminconfigoptionctrl_ascx.@__initialized == false)) {
				global::ASP.adminconfigoptionctrl_ascx.@__initialized = true;
			}
		}
		
		/// <summary>
		/// Exposes the request's profile typed as DefaultProfile; the explicit cast throws
		/// InvalidCastException if the current profile object is of another type.
		/// </summary>
		protected global::System.Web.Profile.DefaultProfile Profile {
			get {
				return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
			}
		}
		
		/// <summary>
		/// Returns the request's application object cast to the site's global_asax type, so its
		/// members are reachable without a cast at each use; the cast follows the same rule as
		/// Profile.
		/// </summary>
		protected global::ASP.global_asax ApplicationInstance {
			get {
				return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
			}
		}
		
		/// <summary>
		/// Creates the close image, assigns it to the inherited CloseBtn member before setting its
		/// properties, and returns it to __BuildControlTree, which appends it as the very first
		/// child, ahead of all literal markup.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlCloseBtn() {
			global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
			@__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
			this.CloseBtn = @__ctrl;
			@__ctrl.Alt = "";
			@__ctrl.Src = "Images/CloseButtonSmall.png";
			@__ctrl.ID = "CloseBtn";
			// HtmlImage has no CssClass property, so the class goes through the raw attribute
			// collection and is rendered exactly as written.
			@__ctrl.Attributes["class"] = "wrAdminItemCloseBtn";
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminConfigOption() {
			global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
			@__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
			this.AdminConfigOption = @__ctrl;
			@__ctrl.ID = "AdminConfigOption";
			global::System.Web.UI.IParserAccessor @__parser;
			@__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
			// The header caption is a literal child of the span, so the rendered text is fixed at
			// build time unless code later replaces the span's contents.
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Configuration Options"));
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminConfigOptionType() {
			global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
			@__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
			this.AdminConfigOptionType = @__ctrl;
			@__ctrl.ID = "AdminConfigOptionType";
			// Unlike the header span, all three row-label spans (type, life span, parent) carry
			// data-issettingskey="1", which is rendered as a plain HTML attribute.
			@__ctrl.Attributes["data-issettingskey"] = "1";
			global::System.Web.UI.IParserAccessor @__parser;
			@__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Configuration Type"));
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::System.Web.UI.HtmlControls.HtmlSelect @__BuildControlConfigType() {
			global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
			@__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
			this.ConfigType = @__ctrl;
			@__ctrl.ID = "ConfigType";
			// ConfigType gets the extra wrAdminFullWidthDD class that ConfigFnDD lacks; neither
			// select receives options here, so both render empty unless other code fills them.
			@__ctrl.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD xgSelect xgSelect--Slim";
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminConfigOptionLifespan() {
			global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
			@__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
			this.AdminConfigOptionLifespan = @__ctrl;
			@__ctrl.ID = "AdminConfigOptionLifespan";
			@__ctrl.Attributes["data-issettingskey"] = "1";
			global::System.Web.UI.IParserAccessor @__parser;
			@__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Life Span"));
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::ASP.adminwrappedinputctrl_ascx @__BuildControlAdminConfigLifeSpan() {
			global::ASP.adminwrappedinputctrl_ascx @__ctrl;
			@__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
			this.AdminConfigLifeSpan = @__ctrl;
			// Binds the nested user control to the hosting page as a declared user control, so it
			// is initialized before it is appended to the table cell.
			@__ctrl.InitializeAsUserControl(this.Page);
			@__ctrl.ID = "AdminConfigLifeSpan";
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminConfigOptionParent() {
			global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
			@__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
			this.AdminConfigOptionParent = @__ctrl;
			@__ctrl.ID = "AdminConfigOptionParent";
			@__ctrl.Attributes["data-issettingskey"] = "1";
			global::System.Web.UI.IParserAccessor @__parser;
			@__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Parent"));
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::System.Web.UI.HtmlControls.HtmlSelect @__BuildControlConfigFnDD() {
			global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
			@__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
			this.ConfigFnDD = @__ctrl;
			@__ctrl.ID = "ConfigFnDD";
			@__ctrl.Attributes["class"] = "wrSelect1 xgSelect xgSelect--Slim";
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlCtrlWrapper() {
			global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
			@__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.CtrlWrapper = @__ctrl;
			@__ctrl.ID = "CtrlWrapper";
			global::System.Web.UI.IParserAccessor @__parser;
			@__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
			// Opens the layout table inside the wrapper div. The header row spans both columns
			// (colspan 2), and each later row pairs a label cell with an input cell.
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t<table class=\"wrGeneralCtrlDiv\" style=\"width:100%\">\r\n\r\n\t\t\t\t<tr class=\"wrAdminHeaderRow\">\r\n\t\t\t\t\t<td class=\"wrAdminHeaderCell\" colspan=\"2\">"));
			global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
			// Children are built and appended strictly in this order. The literals between them
			// open and close cells and rows, so moving a builder call without moving the literals
			// around it produces unbalanced HTML.
			@__ctrl1 = this.@__BuildControlAdminConfigOption();
			@__parser.AddParsedSubObject(@__ctrl1);
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t\t</tr>\r\n\r\n\t\t\t\t<tr class=\"wrTableRow\">\r\n\t\t\t\t\t<td class=\"wrAdminTableCell wrTableLabelCell\">"));
			global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
			@__ctrl2 = this.@__BuildControlAdminConfigOptionType();
			@__parser.AddParsedSubObject(@__ctrl2);
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t\t\t\t"));
			global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl3;
			@__ctrl3 = this.@__BuildControlConfigType();
			@__parser.AddParsedSubObject(@__ctrl3);
			// The life-span row is the only one with an id, lifespan_row, and the extra
			// wrDisplayNone class; it is still rendered on every request like the other rows.
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</td>\r\n\t\t\t\t</tr>\r\n\r\n\t\t\t\t<tr id=\"lifespan_row\" class=\"wrTableRow wrDisplayNone\">\r\n\t\t\t\t\t<td class=\"wrAdminTableCell wrTableLabelCell\">"));
			global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
			@__ctrl4 = this.@__BuildControlAdminConfigOptionLifespan();
			@__parser.AddParsedSubObject(@__ctrl4);
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t\t\t\t"));
			global::ASP.adminwrappedinputctrl_ascx @__ctrl5;
			@__ctrl5 = this.@__BuildControlAdminConfigLifeSpan();
			@__parser.AddParsedSubObject(@__ctrl5);
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</td>\r\n\t\t\t\t</tr>\r\n\r\n\t\t\t\t<tr class=\"wrTableRow\">\r\n\t\t\t\t\t<td class=\"wrAdminTableCell wrTableLabelCell\">"));
			global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl6;
			@__ctrl6 = this.@__BuildControlAdminConfigOptionParent();
			@__parser.AddParsedSubObject(@__ctrl6);
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t\t\t\t"));
			global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl7;
			@__ctrl7 = this.@__BuildControlConfigFnDD();
			@__parser.AddParsedSubObject(@__ctrl7);
			// Closes the table. The wrapper div closes itself when it renders, so no literal
			// closes it.
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</td>\r\n\t\t\t\t</tr>\r\n\r\n\t\t\t</table>\r\n\t\t"));
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::ASP.imagebtn_ascx @__BuildControlOkBtn() {
			global::ASP.imagebtn_ascx @__ctrl;
			@__ctrl = new global::ASP.imagebtn_ascx();
			this.OkBtn = @__ctrl;
			@__ctrl.InitializeAsUserControl(this.Page);
			@__ctrl.ID = "OkBtn";
			// ImageBtn is a user control, so styling goes through its CssClass property, set here
			// as one space-separated string of four classes.
			@__ctrl.CssClass = "wrImageButton wrAdminOkBtn wrRippleButton wrMenuButtonStripButton";
			@__ctrl.ImageName = "";
			return @__ctrl;
		}
		
		/// <summary>
		/// Appends the top-level pieces to this control: the close image, then the outer and inner
		/// admin divs around CtrlWrapper, then the button-strip div holding OkBtn. Each literal
		/// opens tags that a later literal closes, so the order of the AddParsedSubObject calls is
		/// the order of the HTML.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private void @__BuildControlTree(global::ASP.adminconfigoptionctrl_ascx @__ctrl) {
			global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
			@__ctrl1 = this.@__BuildControlCloseBtn();
			global::System.Web.UI.IParserAccessor @__parser;
			@__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
			@__parser.AddParsedSubObject(@__ctrl1);
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<div class=\"AdminMasterOuter\" id=\"AdminMasterOuter\">\r\n\t<div class=\"AdminMasterInner\" id=\"AdminMasterInner\">\r\n\t\t"));
			global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
			@__ctrl2 = this.@__BuildControlCtrlWrapper();
			@__parser.AddParsedSubObject(@__ctrl2);
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t</div>\r\n</div>\r\n<div class=\" wrInlineContainer wrAdminOkBtnDiv wrMenuButtonStrip\" style=\"left:0; right:0; text-align:center;\">\r\n\t"));
			global::ASP.imagebtn_ascx @__ctrl3;
			@__ctrl3 = this.@__BuildControlOkBtn();
			@__parser.AddParsedSubObject(@__ctrl3);
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n</div>\r\n\r\n"));
		}
		
		/// <summary>
		/// Calls the base first and then builds the tree, so every inherited member assigned by the
		/// builders is set before Init and the later life-cycle events run.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCode()]
		protected override void FrameworkInitialize() {
			base.FrameworkInitialize();
			this.@__BuildControlTree(this);
		}
	}
}
