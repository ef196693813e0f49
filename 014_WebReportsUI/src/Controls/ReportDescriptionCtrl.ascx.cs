/*
 * Shows the report description and, when setup enables it, the filter description, in text areas
 * filled from the active report object. Page_Load needs PageInfo set first, and it picks a help
 * key from the report type held in the request items.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;
using WebReports.UI;
using WebReports.UI.Client;
using WebReports.UI.Controls;

namespace WebReports.UI.Controls
{
	public class ReportDescriptionCtrl : System.Web.UI.UserControl
	{
		protected HtmlGenericControl MainDiv;
		protected HtmlGenericControl ReportDescriptionWrapper;
		protected HtmlGenericControl ReportDescriptionLbl;
		protected HtmlTextArea ReportDescriptionInput;
		protected HtmlGenericControl FilterDescriptionWrapper;
		protected HtmlGenericControl FilterDescriptionLbl;
		protected HtmlTextArea FilterDescriptionInput;
		private PageInfo pageInfo;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "ReportDescriptionCtrl");

			// Showing the filter box also switches the report description wrapper to the class
			// used when both boxes are shown.
			if (pageInfo.SetupData.General.IsShowFilterDescription)
			{
				this.ReportDescriptionWrapper.Attributes["class"] = "wrDescriptionWrapperWithFilter";
				this.FilterDescriptionWrapper.Visible = true;
			}

			if (pageInfo.ReportObjectFactory.Active != null)
			{
				LoadData(ClientReportDescription.Load(pageInfo.ReportObjectFactory.Active));
			}

			// A type of Dashboard gets the dashboard help key, no type gets the dialog key, and
			// any other type adds no help key.
			if (HttpContext.Current.Items["reporttype"] != null)
			{
				if ((string)HttpContext.Current.Items["reporttype"] == "Dashboard")
				{
					this.AddHelpKey("dialogDashboardDescription");
				}
			}
			else
			{
				this.AddHelpKey("dialogDescription");
			}
		}

		public void LoadData(ClientReportDescription clientOptions)
		{
			this.ReportDescriptionInput.Value = pageInfo.ReportObjectFactory.Active.Description;
			this.FilterDescriptionInput.Value = pageInfo.ReportObjectFactory.Active.FilterDescription;
		}

		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
			}
		}
	}
}
