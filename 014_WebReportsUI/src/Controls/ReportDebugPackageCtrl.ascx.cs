/*
 * Provides the report debug package dialog: LoadCallback renders it with its title key, and
 * IsDebugPasswordValid tells the client whether a typed password equals the debug extraction
 * password in the setup data.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;
using WebReports.Ajax;
using WebReports.UI;
using WebReports.UI.Controls;

namespace WebReports.UI.Controls
{
	public class ReportDebugPackageCtrl : System.Web.UI.UserControl
	{
		protected HtmlGenericControl ReportDebugPasswordLbl;
		protected HtmlInputPassword ReportDebugPasswordTb;
		protected HtmlGenericControl ReportDebugTicketIdLbl;
		protected HtmlInputText ReportDebugTicketIdTb;
		protected HtmlGenericControl ReportDebugContactEmailLbl;
		protected HtmlInputText ReportDebugContactEmail;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "ReportDebugPackageCtrl");
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
		public static ResponseContent LoadCallback()
		{
			var pageInfo = SessionVar.GetPageInfo(true);

			var loader = new ControlLoader(pageInfo);
			loader.LoadControl("ReportDebugPackageCtrl");
			var ctrl = (ReportDebugPackageCtrl)loader.UserControl;
			
			return loader.Render("ReportDebugTitleLbl");
		}

		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
		public static bool IsDebugPasswordValid(string password)
		{
			var pageInfo = SessionVar.GetPageInfo(true);
			// This is ordinal string equality, so case matters, and a null password matches only a
			// null setting.
			return password == pageInfo.SetupData.General.DebugExtractionPassword;
		}
	}
}
