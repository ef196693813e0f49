/*
 * Binds ~/CustomWindowCtrl.ascx to the WebReports CustomWindowCtrl base class. When the framework
 * initializes the control, it turns view state off and adds no child controls.
 */
namespace ASP
{
	public class customwindowctrl_ascx: WebReports.UI.Controls.CustomWindowCtrl
	{
		#region Web Form Designer generated code

		private static bool __initialized;

		public customwindowctrl_ascx()
		{
			base.AppRelativeVirtualPath = "~/CustomWindowCtrl.ascx";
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

		private void __BuildControlTree(customwindowctrl_ascx __ctrl)
		{
			// With view state off, nothing this control or its children hold is saved into the
			// page between postbacks.
			__ctrl.EnableViewState = false;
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
