/*
 * Renders a password field wrapped in two divs for the admin UI. FrameworkInitialize first runs
 * the base setup and then __BuildControlTree, which writes the outer wrapper div as plain literal
 * markup and inserts a server-side inner div between its opening and closing text. The inner div's
 * builder then adds the password input. Each builder stores its new control in the matching
 * inherited field, WrappedInnerDiv or WrappedInput, so the base class can reach them once the tree
 * exists.
 */
namespace ASP
{
	public class adminwrappedpasswordctrl_ascx: WebReports.UI.Controls.AdminWrappedPasswordCtrl
	{
		#region Web Form Designer generated code

		/// <summary>
		/// Static, so it is shared by every instance in the application domain; here it only
		/// records that the first instance has been constructed.
		/// </summary>
		private static bool __initialized;

		public adminwrappedpasswordctrl_ascx()
		{
			base.AppRelativeVirtualPath = "~/AdminWrappedPasswordCtrl.ascx";
			if (!__initialized)
			{
				__initialized = true;
			}
		}

		override protected void FrameworkInitialize()
		{
			base.FrameworkInitialize();
			__BuildControlTree(this);
		}

		private void __BuildControlTree(adminwrappedpasswordctrl_ascx __ctrl)
		{
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n<div class=\"wrAdminWrapperDiv\">\r\n\t"));
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlWrappedInnerDiv();
			// The inner div sits between the two literals, so the outer div's opening and closing
			// tags surround it when rendered.
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n</div>  "));
		}

		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlWrappedInnerDiv()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			this.WrappedInnerDiv = __ctrl;
			__ctrl.ID = "WrappedInnerDiv";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrAdminWrappedInputInnerDiv wrAdminWrappedPwdInnerDiv");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
			System.Web.UI.HtmlControls.HtmlInputPassword __ctrl1 = this.__BuildControlWrappedInput();
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
			return __ctrl;
		}

		private System.Web.UI.HtmlControls.HtmlInputPassword __BuildControlWrappedInput()
		{
			System.Web.UI.HtmlControls.HtmlInputPassword __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputPassword();
			this.WrappedInput = __ctrl;
			__ctrl.ID = "WrappedInput";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("type", "text");
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrAdminCheckableTextInput wrFlatInput");
			return __ctrl;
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
