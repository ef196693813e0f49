/*
 * Wraps the description control in a dialog with AJAX callbacks. LoadCallback and OkCallback first
 * load the client's report data into the session page state. OkCallback then writes the edited
 * descriptions to the active report object and returns the report's client data.
 * LoadStandaloneCallback renders without any client data, using whatever report the session
 * already holds.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;
using WebReports.Ajax;
using WebReports.UI;
using WebReports.UI.Client;
using WebReports.UI.Controls;

namespace WebReports.UI.Controls
{
	public class ReportDescriptionDialog : System.Web.UI.UserControl
	{
		protected HtmlGenericControl dialogDescription;
		protected HtmlGenericControl MainDiv;
		protected ReportDescriptionCtrl ReportDescriptionCtrl;
		private PageInfo pageInfo;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "ReportDescriptionDialog");
		}

		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
				ReportDescriptionCtrl.PageInfo = value;
			}
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
		public static ResponseContent LoadCallback(string reportData)
		{
			var pageInfo = SessionVar.GetPageInfo(true);
			pageInfo.ReportObjectFactory.LoadFromData(reportData);

			var loader = new ControlLoader(pageInfo);
			loader.LoadControl("ReportDescriptionDialog");
			((ReportDescriptionDialog)loader.UserControl).PageInfo = pageInfo;
			return loader.Render("ReportDescriptionTitleLbl");
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
		public static string OkCallback(ClientReportDescription reportDescription, string reportData)
		{
			var pageInfo = SessionVar.GetPageInfo(true);
			pageInfo.ReportObjectFactory.LoadFromData(reportData);

			reportDescription.Save(pageInfo.ReportObjectFactory.Active);
			return pageInfo.Report.GetClientSideData();
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
		public static ResponseContent LoadStandaloneCallback()
		{
			var pageInfo = SessionVar.GetPageInfo(true);
			// Marking the request as a dashboard makes the inner description control use the
			// dashboard help key; request items last only for this request.
			HttpContext.Current.Items["reporttype"] = "Dashboard";

			var loader = new ControlLoader(pageInfo);
			loader.LoadControl("ReportDescriptionDialog");
			((ReportDescriptionDialog)loader.UserControl).PageInfo = pageInfo;
			return loader.Render("ReportDescriptionTitleLbl");
		}
	}
}
