/*
 * Serves a bare HTML page whose only content is a status user control inside a form. On its first
 * run in the application domain, the constructor wraps the list of the two files the page depends
 * on and caches it in a static field. FrameworkInitialize then builds the tree (a head with title
 * and style, and a body with the form and the status control) and attaches the cached list to the
 * request. View state, event validation and automatic event wiring are switched off, so the page
 * renders once and carries no view state.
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
	/// IRequiresSessionState gives the request read-write session access; IHttpHandler is already
	/// satisfied by the Page base.
	/// </summary>
	public class apistatus_aspx : global::System.Web.UI.Page, global::System.Web.SessionState.IRequiresSessionState, global::System.Web.IHttpHandler {
		
		/// <summary>
		/// These fields are filled by the builders below and stay null until FrameworkInitialize
		/// has run.
		/// </summary>
		protected global::System.Web.UI.HtmlControls.HtmlHead @Head1;
		
		protected global::ASP.webreportsstatus_ascx @WebReportsStatus;
		
		protected global::System.Web.UI.HtmlControls.HtmlForm @form1;
		
		private static bool @__initialized;
		
		/// <summary>
		/// Holds the wrapped dependency object for the page and its status control; it is built
		/// once and shared by all instances.
		/// </summary>
		private static object @__fileDependencies;
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public apistatus_aspx() {
			this.AppRelativeVirtualPath = "~/ApiStatus.aspx";
			// Only the first construction in the application domain computes the dependencies;
			// later instances reuse the static copy.
			if ((global::ASP.apistatus_aspx.@__initialized == false)) {
				string[] dependencies;
				dependencies = new string[2];
				dependencies[0] = "~/ApiStatus.aspx";
				dependencies[1] = "~/WebReportsStatus.ascx";
				global::ASP.apistatus_aspx.@__fileDependencies = this.GetWrappedFileDependencies(dependencies);
				global::ASP.apistatus_aspx.@__initialized = true;
			}
		}
		
		protected global::System.Web.Profile.DefaultProfile Profile {
			get {
				return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
			}
		}
		
		/// <summary>
		/// Returning false stops the page from binding handlers by method name, such as Page_Load,
		/// so only handlers that are wired explicitly will run.
		/// </summary>
		protected override bool SupportAutoEvents {
			get {
				return false;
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
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("eWebReports"));
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::System.Web.UI.HtmlControls.HtmlHead @__BuildControlHead1() {
			global::System.Web.UI.HtmlControls.HtmlHead @__ctrl;
			@__ctrl = new global::System.Web.UI.HtmlControls.HtmlHead("head");
			this.@Head1 = @__ctrl;
			@__ctrl.ID = "Head1";
			global::System.Web.UI.HtmlControls.HtmlTitle @__ctrl1;
			@__ctrl1 = this.@__BuildControl__control2();
			global::System.Web.UI.IParserAccessor @__parser;
			@__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
			@__parser.AddParsedSubObject(@__ctrl1);
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        <style type=\"text/css\">\r\n            html, body { height:100%; width:100%; margin:0; padding:0; overflow:auto; }\r\n        </style>\r\n    "));
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private global::ASP.webreportsstatus_ascx @__BuildControlWebReportsStatus() {
			global::ASP.webreportsstatus_ascx @__ctrl;
			@__ctrl = new global::ASP.webreportsstatus_ascx();
			this.@WebReportsStatus = @__ctrl;
			@__ctrl.InitializeAsUserControl(this.Page);
			@__ctrl.ID = "WebReportsStatus";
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
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n            <div>\r\n                "));
			global::ASP.webreportsstatus_ascx @__ctrl1;
			@__ctrl1 = this.@__BuildControlWebReportsStatus();
			@__parser.AddParsedSubObject(@__ctrl1);
			@__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n            </div>\r\n        "));
			return @__ctrl;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		private void @__BuildControlTree(global::ASP.apistatus_aspx @__ctrl) {
			// These settings are applied before any child is added: view state off for the page,
			// event validation off, and view state never encrypted. InitializeCulture runs here,
			// so the culture is set before the tree is built.
			@__ctrl.EnableViewState = false;
			@__ctrl.EnableEventValidation = false;
			@__ctrl.ViewStateEncryptionMode = global::System.Web.UI.ViewStateEncryptionMode.Never;
			this.InitializeCulture();
			global::System.Web.UI.IParserAccessor @__parser;
			@__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
			// The leading literal emits the doctype and the opening html tag. The head and form
			// follow as server controls, and the last literal closes body and html.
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
			// Attaches the cached dependency list after the tree is built. It reads the static
			// field set in the constructor, which always runs before FrameworkInitialize.
			this.AddWrappedFileDependencies(global::ASP.apistatus_aspx.@__fileDependencies);
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public override int GetTypeHashCode() {
			// Returns the same constant for every instance, so the value depends on the page type
			// and not on the request.
			return 877578509;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCode()]
		public override void ProcessRequest(global::System.Web.HttpContext context) {
			// Adds nothing to the base handler; the whole Page life cycle runs inside
			// base.ProcessRequest.
			base.ProcessRequest(context);
		}
	}
}
