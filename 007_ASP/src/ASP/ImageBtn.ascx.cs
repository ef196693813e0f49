/*
 * Binds ~/ImageBtn.ascx to the WebReports ImageBtn base class. Initialization runs base setup,
 * switches view state off and adds no child controls, and two properties cast the context's
 * profile and application object to typed views.
 */
namespace ASP
{
	public class imagebtn_ascx: WebReports.UI.Controls.ImageBtn
	{
		#region Web Form Designer generated code

		private static bool __initialized;

		public imagebtn_ascx()
		{
			base.AppRelativeVirtualPath = "~/ImageBtn.ascx";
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

		private void __BuildControlTree(imagebtn_ascx __ctrl)
		{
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
