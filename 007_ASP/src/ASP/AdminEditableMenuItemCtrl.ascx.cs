/*
 * Ties ~/AdminEditableMenuItemCtrl.ascx to the WebReports AdminEditableMenuItemCtrl class.
 * Initialization runs base setup and then a tree-building step that adds nothing, and two
 * properties give typed access to the request's profile and application object.
 */
namespace ASP
{
	public class admineditablemenuitemctrl_ascx: WebReports.UI.Controls.AdminEditableMenuItemCtrl
	{
		#region Web Form Designer generated code

		private static bool __initialized;

		public admineditablemenuitemctrl_ascx()
		{
			base.AppRelativeVirtualPath = "~/AdminEditableMenuItemCtrl.ascx";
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

		private void __BuildControlTree(admineditablemenuitemctrl_ascx __ctrl)
		{
		}

		protected System.Web.Profile.DefaultProfile Profile
		{
			get
			{
				// The cast throws InvalidCastException if the context's profile is of some other
				// type.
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
