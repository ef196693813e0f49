/*
 * Wraps ReportNameCtrl as a dialog, and its property setters pass values straight to that child.
 * Its Ajax callbacks load the dialog to rename the session report, to name a standalone dashboard,
 * or to name a duplicate. The OK callbacks then rename or copy. Every callback that accepts a name
 * first runs ValidFileNameCheck on the last path segment.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.ReportMgmt;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
	public class ReportNameDialog : UserControl
	{
		protected HtmlGenericControl MainDiv;
		protected ReportNameCtrl ReportNameCtrl;

		private PageInfo pageInfo;

		#region page events

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "ReportNameDialog");
		}

		#endregion
		#region properties

		/// <summary>
		/// These setters dereference the child control, which exists only when the dialog is loaded
		/// through ControlLoader, as every callback here does.
		/// </summary>
		public string ReportName
		{
			set
			{
				ReportNameCtrl.ReportName = value;
			}
		}

		public bool ExpandSelectedNode
		{
			set
			{
				ReportNameCtrl.ExpandSelectedNode = value;
			}
		}

		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
				ReportNameCtrl.PageInfo = value;
			}
		}

		#endregion
		#region Ajax

		[AjaxMethod(AjaxSessionStateRequirement.Required)]
		public static ResponseContent LoadCallback(string reportData)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo();
			Report report = pageInfo.ReportObjectFactory.LoadFromData(reportData);

			//  Set up our page content and return it
			ControlLoader controlLoader = new ControlLoader(pageInfo);
			controlLoader.LoadControl("ReportNameDialog");
			ReportNameDialog dlg = (ReportNameDialog)controlLoader.UserControl;
			dlg.PageInfo = pageInfo;
			// False makes the folder tree start collapsed rather than expanded to the selected
			// folder.
			dlg.ExpandSelectedNode = false;

			ResponseContent responseContent = controlLoader.Render("ReportNameTitleLbl");
            responseContent.Data = ClientReportName.Load(report);

			return responseContent;
		}

		[AjaxMethod(AjaxSessionStateRequirement.Required)]
		public static ResponseContent LoadStandaloneCallback(string reportName)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo();
			// Makes ReportNameCtrl choose the dashboard help key. The given ReportName is split
			// into folder and name instead of using the active report.
			HttpContext.Current.Items["reporttype"] = "Dashboard";

			//  Set up our page content and return it
			ControlLoader controlLoader = new ControlLoader(pageInfo);
			controlLoader.LoadControl("ReportNameDialog");
			ReportNameDialog dlg = (ReportNameDialog)controlLoader.UserControl;
			dlg.PageInfo = pageInfo;
			dlg.ReportName = reportName;
			dlg.ExpandSelectedNode = false;

			return controlLoader.Render("ReportNameTitleLbl");
		}

		[AjaxMethod(AjaxSessionStateRequirement.Required)]
		public static ResponseContent DuplicateReportCallback(string reportName)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo();
			// Setting the session report's name changes what the name dialog shows. It does not
			// rename any stored file. The session's report may be a dashboard, chained report or ExpressView.
			(pageInfo.ReportObjectFactory.Active ?? pageInfo.Report).Name = reportName;

			//  Set up our page content and return it
			ControlLoader controlLoader = new ControlLoader(pageInfo);
			controlLoader.LoadControl("ReportNameDialog");
			ReportNameDialog dlg = (ReportNameDialog)controlLoader.UserControl;
			dlg.PageInfo = pageInfo;
			dlg.ExpandSelectedNode = false;

			return controlLoader.Render("ReportDuplicateTitleLbl");
		}

		[AjaxMethod(AjaxSessionStateRequirement.Required)]
		public static ChangeReportNameResponse OkCallback(ClientReportName reportName, string reportData)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo();
			Report report = pageInfo.ReportObjectFactory.LoadFromData(reportData);

			// Path.GetFileName keeps only the last segment, for example "Folder\Sales" becomes
			// "Sales". Only that part is checked, while Rename receives the full name.
			string filename = Path.GetFileName(reportName.Name);
			ValidFileNameCheck(filename);

			pageInfo.ReportObjectFactory.Rename(report, reportName.Name);

			ChangeReportNameResponse response = new ChangeReportNameResponse();
			response.reportData = report.GetClientSideData();
			response.languageData = new LanguageInfo();
			// The new file name is returned as HTML for both the label text and its tooltip.
			response.languageData.Html = UIUtilities.ConvertTextToHtml(filename);
			response.languageData.Tooltip = UIUtilities.ConvertTextToHtml(filename);

			return response;
		}

		[AjaxMethod(AjaxSessionStateRequirement.Required)]
		public static LanguageInfo OkStandaloneCallback(ClientReportName reportName)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo();

			string filename = Path.GetFileName(reportName.Name);
			ValidFileNameCheck(filename);

			// A rename happens only when an original name was supplied; otherwise the new name is
			// only validated and echoed back.
			if (String.IsNullOrWhiteSpace(reportName.OriginalName) == false)
			{
				pageInfo.ReportObjectFactory.Rename(reportName.OriginalName, reportName.Name);
			}

			LanguageInfo response = new LanguageInfo();
			response.Html = UIUtilities.ConvertTextToHtml(filename);
			response.Tooltip = UIUtilities.ConvertTextToHtml(filename);

			return response;
		}

		[AjaxMethod(AjaxSessionStateRequirement.Required)]
		public static void DuplicateOkCallback(string reportName, string copyReportName, string udfData)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo();

			string filename = Path.GetFileName(copyReportName);
			ValidFileNameCheck(filename);

			// The copy runs only after the target file name has passed validation.
			pageInfo.ReportObjectFactory.Copy(reportName, copyReportName, udfData);
		}

		[AjaxMethod(AjaxSessionStateRequirement.Required)]
		public static void ValidateNameCallback(string reportName)
		{
			string filename = Path.GetFileName(reportName);
			ValidFileNameCheck(filename);
		}

		#endregion
		#region public static methods

		/// <summary>
		/// Throws a WrUserMessage for an empty name, or when GetInvalidPathChar reports a
		/// character, passing that text as the message argument.
		/// </summary>
		public static void ValidFileNameCheck(string name)
		{
			if (String.IsNullOrEmpty(name))
			{
				throw new WrUserMessage("ReportNameEmptyFolderMsg");
			}

			string invalidPath = ReportMgmtFileSystem.GetInvalidPathChar(name);

			if (invalidPath != null)
			{
				throw new WrUserMessage("ReportNameInvalidCharacterMsg", invalidPath);
			}
		}
		#endregion
	}
}
