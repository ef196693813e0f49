/*
 * Renders the chart axes dialog through an Ajax callback. LoadCallback takes the page info from
 * the session, loads this control with a ControlLoader, gives it that page info, and returns the
 * rendering named after the dialog's title label.
 */
using System;

using WebReports.Api.Common;
using WebReports.Ajax;
using WebReports.Api.Widgets;

namespace WebReports.UI.Controls
{
	public partial class ChartAxesDialog : System.Web.UI.UserControl
	{
		private PageInfo pageInfo;
		
		protected void Page_Load(object sender, EventArgs e)
		{
			
		}

		private PageInfo PageInfo
		{
			get { return pageInfo; }
			set {pageInfo = value; }
		}

		[AjaxMethod]
		public static ResponseContent LoadCallback()
		{
			PageInfo pageInfo = SessionVar.GetPageInfo();
			ControlLoader ctrlLoader = new ControlLoader(pageInfo);
			ctrlLoader.LoadControl("ChartAxesDialog");
			ChartAxesDialog dialog = (ChartAxesDialog)ctrlLoader.UserControl;
			dialog.PageInfo = pageInfo;
			return ctrlLoader.Render("ChartAxesDialogTitleLbl");
		}
	}
}
