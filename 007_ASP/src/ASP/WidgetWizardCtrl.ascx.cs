/*
 * Binds ~/WidgetWizardCtrl.ascx to the WebReports WidgetWizardCtrl base class. Its tree-building
 * step adds no child controls and changes no settings, so the control keeps what base
 * initialization gives it, along with typed Profile and ApplicationInstance accessors.
 */
namespace ASP
{
	public class widgetwizardctrl_ascx: WebReports.UI.Controls.WidgetWizardCtrl
	{
		#region Web Form Designer generated code

		private static bool __initialized;

		public widgetwizardctrl_ascx()
		{
			base.AppRelativeVirtualPath = "~/WidgetWizardCtrl.ascx";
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

		private void __BuildControlTree(widgetwizardctrl_ascx __ctrl)
		{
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
