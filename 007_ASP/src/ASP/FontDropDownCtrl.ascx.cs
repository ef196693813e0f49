/*
 * Builds the markup of a font picker on top of an inherited control class: one div with
 * input-group classes and a data-popup attribute, holding a text input and an empty button div.
 * FrameworkInitialize builds this tree once per instance and assigns the div and the input to
 * inherited members, so the base class can reach them.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Ctrls = WebReports.UI.Controls;

namespace ASP
{
	public class fontdropdownctrl_ascx : global::WebReports.UI.Controls.FontDropDownCtrl {
		
		
		private static bool __initialized;
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public fontdropdownctrl_ascx() {
			this.AppRelativeVirtualPath = "~/FontDropDownCtrl.ascx";
			if ((global::ASP.fontdropdownctrl_ascx.@__initialized == false)) {
				global::ASP.fontdropdownctrl_ascx.@__initialized = true;
			}
		}
		
		protected global::System.Web.Profile.DefaultProfile Profile {
			get {
				return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
			}
		}
		
		protected global::ASP.global_asax ApplicationInstance {
			get {
				return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::System.Web.UI.HtmlControls.HtmlInputText @__BuildControlFontDropDownInput() {
			global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
			@__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
			this.FontDropDownInput = @__ctrl;
			@__ctrl.ID = "FontDropDownInput";
			// The input uses the prepend modifier, which pairs with the append modifier on the
			// button div in the closing literal of the outer div.
			@__ctrl.Attributes["class"] = "xgInputGroupInput xgInputGroupInput--Prepend";
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlFontDropDown() {
			global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
			@__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.FontDropDown = @__ctrl;
			@__ctrl.ID = "FontDropDown";
			@__ctrl.Attributes["class"] = "wrFontDropDown xgInputGroup";
			@__ctrl.Attributes["data-popup"] = "";
			global::System.Web.UI.IParserAccessor @__parser;
			@__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
			global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl1;
			// The input is built inside the div's builder, so it is a child of FontDropDown and
			// never a direct child of the control.
			@__ctrl1 = this.@__BuildControlFontDropDownInput();
			@__parser.AddParsedSubObject(@__ctrl1);
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</input>\r\n\t<div class=\"xgInputGroupButton xgInputGroupButton--Append\"></div>\r\n"));
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private void @__BuildControlTree(global::ASP.fontdropdownctrl_ascx @__ctrl) {
			global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
			@__ctrl1 = this.@__BuildControlFontDropDown();
			global::System.Web.UI.IParserAccessor @__parser;
			@__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
			// The control's only direct child is the FontDropDown div; nothing else, not even
			// whitespace literals, is added at this level.
			@__parser.AddParsedSubObject(@__ctrl1);
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		protected override void FrameworkInitialize() {
			base.FrameworkInitialize();
			this.@__BuildControlTree(this);
		}
	}
}
