/*
 * Server side of the simple designer's sorts tab. On render it passes PageInfo to the embedded
 * ReportSortsCtrl, and an Ajax callback saves the client's categories and sorts into the session
 * report and returns a freshly rendered copy of this control.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Globalization;

using WebReports.Api.Common;
using WebReports.Ajax;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// UserControl for design sorts tab in simple designers
	/// </summary>
	public class SimpleSortsCtrl : UserControl
	{
		protected HtmlGenericControl MainDiv;
		protected ReportSortsCtrl ReportSortsCtrl;

		private PageInfo pageInfo;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "SimpleSortsCtrl", false);
		}

		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
				ReportSortsCtrl.PageInfo = value;
			}
		}

		[AjaxMethod(AjaxSessionStateRequirement.Required, false, false)]
		public static ResponseContent ReloadCallback(ClientAdvancedReport advancedReport, string reportType)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);
			advancedReport.Categories.Save(pageInfo);
			advancedReport.Sorts.Save(pageInfo);
			pageInfo.Report.Validate(true);
			// Lower-casing before ToTitleCase normalizes any input, so "CHART" becomes "Chart".
			// Help keys are later built from this value.
			HttpContext.Current.Items["reporttype"] = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(reportType.ToLower());

			ControlLoader cl = new ControlLoader(pageInfo);
			cl.LoadControl("SimpleSortsCtrl");
			((SimpleSortsCtrl)cl.UserControl).PageInfo = pageInfo;
			return cl.Render();
		}
	}
}
