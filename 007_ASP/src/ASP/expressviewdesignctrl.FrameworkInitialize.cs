	/*
	 * Runs the base initialization, then __BuildControlTree, then __BuildNewerControls, each on
	 * this control, in that order.
	 */
	using System.Web.UI;
	namespace ASP
	{
		public partial class expressviewdesignctrl_ascx:WebReports.UI.Controls.ExpressViewDesignCtrl
		{
			#region Web Form Designer generated code
			override protected void FrameworkInitialize()
			{
				base.FrameworkInitialize();
				__BuildControlTree(this);
				__BuildNewerControls(this);
			}
			#endregion
		}
	}
