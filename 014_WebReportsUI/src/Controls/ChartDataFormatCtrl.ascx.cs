/*
 * Serves the chart data format dialog. Page_Load registers its script resource and help key. The
 * Ajax LoadCallback loads this control with the session's page info and returns it rendered under
 * its title label id.
 */
using System;

using WebReports.Ajax;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	public partial class ChartDataFormatCtrl : System.Web.UI.UserControl
	{
		private PageInfo pageInfo;
		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "ChartDataFormatCtrl");				
			UIExtentions.AddHelpKey(this, "dialogChartDataFormat");
		}

		/// <summary>
		/// This property is write-only. LoadCallback sets it right after the loader creates the
		/// control.
		/// </summary>
		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
			}
		}
		
		[AjaxMethod]
		public static ResponseContent LoadCallback()
		{
			PageInfo pageInfo = SessionVar.GetPageInfo();
			ControlLoader ctrlLoader = new ControlLoader(pageInfo);
			ctrlLoader.LoadControl("ChartDataFormatCtrl");
			ChartDataFormatCtrl dialog = (ChartDataFormatCtrl)ctrlLoader.UserControl;
			dialog.PageInfo = pageInfo;
            return ctrlLoader.Render("ChartDataFormatDialogTitleLbl");
		}
	}
}
