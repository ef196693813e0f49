/*
 * Serves ~/FileUploadHandler.aspx as a page built on ImageUploadHandler that also requires session
 * state. On first construction it resolves the page's file dependencies once into a static field,
 * and each later FrameworkInitialize builds the control tree and then attaches those dependencies.
 * The tree is a full HTML document: a head with an empty title, and a body holding form1, whose
 * only child is the empty FileUploadResponse div. Request handling goes straight to the base
 * class's ProcessRequest.
 */
namespace ASP
{
	[global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
	public class fileuploadhandler_aspx: ImageUploadHandler, System.Web.SessionState.IRequiresSessionState, System.Web.IHttpHandler
	{
		#region Web Form Designer generated code

		private static bool __initialized;

		/// <summary>
		/// Filled once by the first constructor call and reused by every instance, so the
		/// dependency list is not rebuilt for each request.
		/// </summary>
		private static object __fileDependencies;

		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.HtmlControls.HtmlGenericControl FileUploadResponse;

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public fileuploadhandler_aspx()
		{
			base.AppRelativeVirtualPath = "~/FileUploadHandler.aspx";
			if (!__initialized)
			{
				string[] dependencies = new string[1];
				dependencies[0] = "~/FileUploadHandler.aspx";
				// Runs only inside the guard, so later instances reuse the stored result instead
				// of calling GetWrappedFileDependencies again.
				__fileDependencies = base.GetWrappedFileDependencies(dependencies);
				__initialized = true;
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		override protected void FrameworkInitialize()
		{
			base.FrameworkInitialize();
			__BuildControlTree(this);
			// Runs after the tree is built and adds the dependencies resolved in the constructor
			// to this instance.
			base.AddWrappedFileDependencies(__fileDependencies);
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private void __BuildControlTree(fileuploadhandler_aspx __ctrl)
		{
			// Both settings are fixed here rather than per request: postbacks to this page are not
			// event-validated, and its view state is never encrypted.
			__ctrl.EnableEventValidation = false;
			__ctrl.ViewStateEncryptionMode = System.Web.UI.ViewStateEncryptionMode.Never;
			// InitializeCulture runs here, before any child control is added to the page.
			this.InitializeCulture();
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\" \"http://www.w3.org/TR/html4/transitional.dtd\">\r\n\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n"));
			System.Web.UI.HtmlControls.HtmlHead __ctrl1 = this.__BuildControl__control2();
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n<body>\r\n    "));
			System.Web.UI.HtmlControls.HtmlForm __ctrl2 = this.__BuildControlform1();
			__parser.AddParsedSubObject(__ctrl2);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n</body>\r\n</html>\r\n"));
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private System.Web.UI.HtmlControls.HtmlForm __BuildControlform1()
		{
			System.Web.UI.HtmlControls.HtmlForm __ctrl = new global::System.Web.UI.HtmlControls.HtmlForm();
			this.form1 = __ctrl;
			__ctrl.ID = "form1";
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlFileUploadResponse();
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    "));
			return __ctrl;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlFileUploadResponse()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			// Stored in the field so code outside this builder can reach the empty div.
			this.FileUploadResponse = __ctrl;
			__ctrl.ID = "FileUploadResponse";
			return __ctrl;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private System.Web.UI.HtmlControls.HtmlHead __BuildControl__control2()
		{
			System.Web.UI.HtmlControls.HtmlHead __ctrl;
			System.Web.UI.HtmlControls.HtmlTitle __ctrl1;
			// The head's only child is the title from __BuildControl__control3.
			__ctrl = new System.Web.UI.HtmlControls.HtmlHead("head");
			__ctrl1 = this.__BuildControl__control3();
			System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(__ctrl1);
			return __ctrl;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private System.Web.UI.HtmlControls.HtmlTitle __BuildControl__control3()
		{
			System.Web.UI.HtmlControls.HtmlTitle __ctrl;
			__ctrl = new System.Web.UI.HtmlControls.HtmlTitle();
			return __ctrl;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public override int GetTypeHashCode()
		{
			// Always the same constant, so every instance of this page type reports the same hash.
			return 1795875874;
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public override void ProcessRequest(System.Web.HttpContext context)
		{
			// Adds no behaviour; the base implementation handles the whole request.
			base.ProcessRequest(context);
		}

		protected System.Web.Profile.DefaultProfile Profile
		{
			get
			{
				return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
			}
		}
		
		protected global_asax ApplicationInstance
		{
			get
			{
				return ((global_asax)(this.Context.ApplicationInstance));
			}
		}
		#endregion
	}
}
