/*
 * Builds the grid's outer element. With view state off, __BuildControlTree adds one GridContainer
 * div, stored in the inherited field of that name and followed by a line break. The div itself
 * holds only a line break.
 */
namespace ASP
{
	public class gridctrl_ascx: WebReports.UI.Controls.GridCtrl
	{
		#region Web Form Designer generated code

		private static bool __initialized;

		public gridctrl_ascx()
		{
			base.AppRelativeVirtualPath = "~/GridCtrl.ascx";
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

		private void __BuildControlTree(gridctrl_ascx __ctrl)
		{
			// Disabled before children are added, so neither this control nor its container saves
			// view state across postbacks.
			__ctrl.EnableViewState = false;
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlGridContainer();
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(__ctrl1);
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
		}

		private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGridContainer()
		{
			System.Web.UI.HtmlControls.HtmlGenericControl __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
			// Stored in the inherited field so code in the base class can address the container.
			this.GridContainer = __ctrl;
			__ctrl.ID = "GridContainer";
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrGridContainer");
			((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("tabindex", "-1");
			global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
			__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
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
