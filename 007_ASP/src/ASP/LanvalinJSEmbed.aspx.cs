/*
 * Serves a full-window page whose body holds one nested user control inside a positioned
 * container, on top of an inherited page class that declares the Head1, form1 and WebReportsCtrl
 * members. On first construction it wraps and caches a list of eleven files: the page itself plus
 * ten user controls. FrameworkInitialize builds the head (title, viewport meta and style) and the
 * form, then attaches that list to the request. As in the status page, view state and event
 * validation are off and view state is never encrypted; automatic event wiring is left at the base
 * class setting.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace ASP
{
	/// <summary>
	/// The class name differs from the markup file name; the path string assigned in the
	/// constructor is what ties this class to the page. The interfaces add read-write session
	/// access and the handler contract.
	/// </summary>
	public class exagojsembed_aspx : global::WebReports.UI.Controls.LanvalinJSEmbed, global::System.Web.SessionState.IRequiresSessionState, global::System.Web.IHttpHandler {
		
		private static bool @__initialized;
		
		private static object @__fileDependencies;
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public exagojsembed_aspx() {
			this.AppRelativeVirtualPath = "~/LanvalinJSEmbed.aspx";
			if ((global::ASP.exagojsembed_aspx.@__initialized == false)) {
				string[] dependencies;
				// The array has eleven entries at indexes 0 to 10. Adding a dependency means
				// enlarging the array as well as adding an index; otherwise the assignment throws
				// IndexOutOfRangeException.
				dependencies = new string[11];
				dependencies[0] = "~/TreeCtrl.ascx";
				dependencies[1] = "~/PopupMenuCtrl.ascx";
				dependencies[2] = "~/SplitterCtrl.ascx";
				dependencies[3] = "~/WebReportsCtrl.ascx";
				dependencies[4] = "~/FileUploadCtrl.ascx";
				dependencies[5] = "~/ReportsCtrl.ascx";
				dependencies[6] = "~/GettingStartedCtrl.ascx";
				dependencies[7] = "~/ImageBtn.ascx";
				dependencies[8] = "~/TabCtrl.ascx";
				dependencies[9] = "~/LanvalinJSEmbed.aspx";
				dependencies[10] = "~/ExportSelectCtrl.ascx";
				global::ASP.exagojsembed_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
				global::ASP.exagojsembed_aspx.@__initialized = true;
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
		private global::System.Web.UI.HtmlControls.HtmlTitle @__BuildControl__control2() {
			global::System.Web.UI.HtmlControls.HtmlTitle @__ctrl;
			@__ctrl = new global::System.Web.UI.HtmlControls.HtmlTitle();
			global::System.Web.UI.IParserAccessor @__parser;
			@__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Lanvalin"));
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::System.Web.UI.HtmlControls.HtmlMeta @__BuildControl__control3() {
			global::System.Web.UI.HtmlControls.HtmlMeta @__ctrl;
			@__ctrl = new global::System.Web.UI.HtmlControls.HtmlMeta();
			// The viewport meta sets the width to the device width at an initial scale of 1, so
			// mobile browsers lay the page out at screen width instead of zooming out.
			@__ctrl.Name = "viewport";
			@__ctrl.Content = "width=device-width, initial-scale=1";
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::System.Web.UI.HtmlControls.HtmlHead @__BuildControlHead1() {
			global::System.Web.UI.HtmlControls.HtmlHead @__ctrl;
			@__ctrl = new global::System.Web.UI.HtmlControls.HtmlHead("head");
			// Head1 is an inherited member and is assigned before any children are added, so the
			// inherited member and the rendered head are the same object.
			this.@Head1 = @__ctrl;
			@__ctrl.ID = "Head1";
			global::System.Web.UI.HtmlControls.HtmlTitle @__ctrl1;
			@__ctrl1 = this.@__BuildControl__control2();
			global::System.Web.UI.IParserAccessor @__parser;
			@__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
			@__parser.AddParsedSubObject(@__ctrl1);
			global::System.Web.UI.HtmlControls.HtmlMeta @__ctrl2;
			@__ctrl2 = this.@__BuildControl__control3();
			@__parser.AddParsedSubObject(@__ctrl2);
			// The style makes #WebReportsContainer fill the window (absolute position, all four
			// offsets 0) and clips anything that spills past it.
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        <style type=\"text/css\">\r\n            #WebReportsContainer { position:absolute; top:0; bottom:0; left:0; right:0; overflow:hidden; }\r\n        </style>\r\n\t\t\r\n\t\t\r\n    "));
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::ASP.webreportsctrl_ascx @__BuildControlWebReportsCtrl() {
			global::ASP.webreportsctrl_ascx @__ctrl;
			@__ctrl = new global::ASP.webreportsctrl_ascx();
			this.@WebReportsCtrl = @__ctrl;
			// The nested control is bound to the page as a declared user control before it is
			// appended to the form.
			@__ctrl.InitializeAsUserControl(this.Page);
			@__ctrl.ID = "WebReportsCtrl";
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::System.Web.UI.HtmlControls.HtmlForm @__BuildControlform1() {
			global::System.Web.UI.HtmlControls.HtmlForm @__ctrl;
			@__ctrl = new global::System.Web.UI.HtmlControls.HtmlForm();
			this.@form1 = @__ctrl;
			@__ctrl.ID = "form1";
			global::System.Web.UI.IParserAccessor @__parser;
			@__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
			// The container div wraps the nested control, so the head's style rule applies to it
			// by id.
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n            <div>\r\n                <div id=\"WebReportsContainer\">\r\n                    "));
			global::ASP.webreportsctrl_ascx @__ctrl1;
			@__ctrl1 = this.@__BuildControlWebReportsCtrl();
			@__parser.AddParsedSubObject(@__ctrl1);
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n                </div>\r\n            </div>\r\n        "));
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private void @__BuildControlTree(global::ASP.exagojsembed_aspx @__ctrl) {
			// As in the status page, these page settings are applied before culture setup and
			// before any child is built.
			@__ctrl.EnableViewState = false;
			@__ctrl.EnableEventValidation = false;
			@__ctrl.ViewStateEncryptionMode = global::System.Web.UI.ViewStateEncryptionMode.Never;
			this.InitializeCulture();
			global::System.Web.UI.IParserAccessor @__parser;
			@__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/transitional.dtd\">\r\n\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n    "));
			global::System.Web.UI.HtmlControls.HtmlHead @__ctrl1;
			@__ctrl1 = this.@__BuildControlHead1();
			@__parser.AddParsedSubObject(@__ctrl1);
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    <body>\r\n        "));
			global::System.Web.UI.HtmlControls.HtmlForm @__ctrl2;
			@__ctrl2 = this.@__BuildControlform1();
			@__parser.AddParsedSubObject(@__ctrl2);
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    </body>\r\n</html>\r\n"));
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		protected override void FrameworkInitialize() {
			base.FrameworkInitialize();
			this.@__BuildControlTree(this);
			// Attaches the dependency list cached by the first constructor call; the constructor
			// always runs before FrameworkInitialize, so the static field is already set.
			this.AddWrappedFileDependencies(global::ASP.exagojsembed_aspx.@__fileDependencies);
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public override int GetTypeHashCode() {
			// Returns a fixed constant that is the same for every instance of this page type and
			// differs from the status page's value.
			return 784509533;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public override void ProcessRequest(global::System.Web.HttpContext context) {
			// Adds no behavior beyond the base handler.
			base.ProcessRequest(context);
		}
	}
}
