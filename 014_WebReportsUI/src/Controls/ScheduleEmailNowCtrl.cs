/*
 * Panel whose server side only registers its client script and accepts a write-only PageInfo.
 * LoadCallback renders it on demand.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	public class ScheduleEmailNowCtrl : UserControl
	{
		private PageInfo pageInfo;

		protected HtmlGenericControl MainDiv;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, new[] {"ScheduleEmailNowCtrl"});
		}

        public PageInfo PageInfo
        {
            set => pageInfo = value;
        }

		[AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
		public static ResponseContent LoadCallback()
		{
			// Builds a new instance, gives it the session's PageInfo, and passes
			// ScheduleEmailNowLbl to Render.
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("ScheduleEmailNowCtrl");

			((ScheduleEmailNowCtrl)loader.UserControl).PageInfo = pageInfo;

			return loader.Render("ScheduleEmailNowLbl");
		}
	}
}
