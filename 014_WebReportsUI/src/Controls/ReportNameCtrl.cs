/*
 * Shows a report name box and a folder tree, prefilled from ReportName when a caller set it and
 * otherwise from the active report. PageInfo, ReportName and ExpandSelectedNode must all be set
 * before Page_Load, which reads them. ExpandSelectedNode chooses whether the tree opens the path
 * to the selected folder or collapses everything. The help key comes from the request's reporttype
 * item.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.ReportMgmt;

namespace WebReports.UI.Controls
{
	public class ReportNameCtrl : UserControl
	{
		protected HtmlGenericControl MainDiv;
		protected HtmlGenericControl ReportNameLbl;
		protected HtmlInputText ReportNameTb;
		protected HtmlGenericControl ReportNameFolderLbl;
		protected ReportsCtrl ReportsCtrl;

		private PageInfo pageInfo;
		private bool expandSelectedNode = true;

		#region page events

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, "ReportNameCtrl");

			//  We'll first create the tree, then collapse it - this avoids having to do the work twice.
			ReportsCtrl.LoadData("");

			// With no ReportName, the active report supplies the folder; the name box is filled
			// only for a report that is not new.
			if (ReportName == null)
			{
				if (pageInfo.ReportObjectFactory.Active != null && !String.IsNullOrEmpty(pageInfo.ReportObjectFactory.Active.BaseName))
				{
					if (pageInfo.ReportObjectFactory.Active.IsNew == false)
					{
						ReportNameTb.Value = pageInfo.ReportObjectFactory.Active.BaseName;
					}

					ReportsCtrl.SetSelectedReportName(pageInfo.ReportObjectFactory.Active.FolderName, expandSelectedNode ? TreeCtrl.ExandNodesType.ExpandPath : TreeCtrl.ExandNodesType.CollapseAll);
				}
			}
			else
			{
				if (!String.IsNullOrEmpty(ReportName))
				{
					// If there is no backslash, pos is -1, so the whole string becomes the name.
					// In that case the folder part is empty.
					int pos = ReportName.LastIndexOf('\\');
					// Example: "Reports\Sales" gives pos 7, so the name is "Sales" and the folder
					// is "Reports".
					ReportNameTb.Value = ReportName.Substring(pos + 1, ReportName.Length - (pos + 1));
					ReportsCtrl.SetSelectedReportName(ReportName.Substring(0, Math.Max(pos, 0)), expandSelectedNode ? TreeCtrl.ExandNodesType.ExpandPath : TreeCtrl.ExandNodesType.CollapseAll);
				}
			}

			// A reporttype of Dashboard gets its own key; any other value X becomes "tabXName".
			if (HttpContext.Current.Items["reporttype"] != null)
			{
				if ((string)HttpContext.Current.Items["reporttype"] == "Dashboard")
				{
					UIExtentions.AddHelpKey(this, "dialogDashboardName");
				}
				else
				{
					UIExtentions.AddHelpKey(this, string.Format("tab{0}Name", HttpContext.Current.Items["reporttype"].ToString()));
				}
			}
			else
			{
				UIExtentions.AddHelpKey(this, "dialogName");
			}
		}

		#endregion
		#region properties

		public PageInfo PageInfo
		{
			set
			{
				this.pageInfo = value;
				ReportsCtrl.PageInfo = value;
			}
		}

		/// <summary>
		/// The getter is private. Null means no caller set a name, and the empty string means a
		/// name was set but nothing is prefilled.
		/// </summary>
		public string ReportName
		{
			private get;
			set;
		}

		public bool ExpandSelectedNode
		{
			set
			{
				this.expandSelectedNode = value;
			}
		}
		#endregion
		#region Ajax

		/// <summary>
		/// Returns nothing itself; the outcome comes from the report-management object's
		/// ValidateReportName.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.Required)]
		public static void ValidateReportName(string newReportNameFull, bool askQuestions = false)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo();

			ReportMgmtBase reportMgmt = ReportMgmtBase.GetObject(pageInfo, null);
			reportMgmt.ValidateReportName(newReportNameFull, null, askQuestions);
		}
		#endregion
	}
}
