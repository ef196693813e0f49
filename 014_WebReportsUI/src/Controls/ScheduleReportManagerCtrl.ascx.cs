/*
 * Serves the schedule manager tab. LoadCallback renders the tab around its grid, ReloadCallback
 * re-renders just the grid and can flush queues first, and DeleteCallback kills one job and then
 * calls ReloadCallback to return the refreshed grid. Every callback reads the session PageInfo and
 * refuses access when scheduling or the manager view is disabled. That check is skipped entirely
 * in ETL designer mode. Any error text produced while the grid loads is returned alongside the
 * rendered content.
 */
using System;
using System.Web.UI;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Scheduler;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Summary description for ScheduleReportManagerCtrl.
	/// </summary>
	public class ScheduleReportManagerCtrl : System.Web.UI.UserControl
	{
		protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
		protected System.Web.UI.HtmlControls.HtmlInputText SearchInput;
		protected ImageBtn RefreshBtn;
		protected ImageBtn FlushBtn;
		protected ScheduleReportManagerGridCtrl ScheduleGrid;

		private PageInfo pageInfo;
		
		#region Event Handlers

		protected void Page_Load(object sender, System.EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, typeof(ScheduleReportManagerCtrl).Name, false);

			UIExtentions.AddHelpKey(this, "tabScheduleReportManager");
			// The search placeholder text comes from the language dictionary rather than the
			// markup.
			SearchInput.Attributes["placeholder"] = pageInfo.LanguageDict.GetInfo("ScheduleReportManagerSearchSchedulesPlaceholder").Html;

			Utilities.SystemAuditMgr(pageInfo, AuditTransactionType.ScheduleReportManagerCtrl, null, -1);
		}

		#endregion

		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
				ScheduleGrid.PageInfo = value;
			}
		}

		/// <summary>
		/// Holds the grid's load error text, which is null unless job listing failed and no queue
		/// service is configured.
		/// </summary>
		public string ErrorMsg
		{
			get { return ScheduleGrid.ErrorMsg; }
		}

		[AjaxMethod]
		public static ResponseContent LoadCallback()
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);

			// But if it is Report Designer Mode, then it is always enabled.
			if (pageInfo.SetupData.ReportDesignerMode != wrReportDesignerMode.ETL)
			{
				if (
					!pageInfo.SetupData.General.IsEnableScheduling ||
					!pageInfo.SetupData.General.IsShowScheduleReportsManager
				)
				{
					throw new WrUserMessage("ReportAccessDeniedMsg");
				}
			}

			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("ScheduleReportManagerCtrl");
			ScheduleReportManagerCtrl control = (ScheduleReportManagerCtrl) loader.UserControl;
			control.PageInfo = pageInfo;

			ResponseContent response = loader.Render("ScheduleReportManagerTab");
			// The grid's error text is read after rendering, once the grid has loaded its rows.
			response.Data = control.ErrorMsg;
			response.ImageName = "TabScheduleManageSelected.png";

			return response;
		}

		[AjaxMethod]
		public static ScheduleReportManagerReloadCallbackData ReloadCallback(bool flush)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);

			// The same access rule as LoadCallback, written as a single condition.
			if (pageInfo.SetupData.ReportDesignerMode != wrReportDesignerMode.ETL &&
				(!pageInfo.SetupData.General.IsEnableScheduling || !pageInfo.SetupData.General.IsShowScheduleReportsManager))
			{
				throw new WrUserMessage("ReportAccessDeniedMsg");
			}

			// Flush out old jobs from schedulers
			if (flush)
			{
				new ReportScheduler(pageInfo, true).Flush(); // remove synch jobs
				new ReportScheduler(pageInfo, false).Flush(); // remove jobs from master queue ref
			}

			// Re-render grid
			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("ScheduleReportManagerGridCtrl");
			ScheduleReportManagerGridCtrl control = (ScheduleReportManagerGridCtrl) loader.UserControl;
			control.PageInfo = pageInfo;
			// Only the grid is rendered, with no tab title, and its HTML and error text are
			// returned together.
			ResponseContent response = loader.Render();

			return new ScheduleReportManagerReloadCallbackData(response.Html, control.ErrorMsg);
		}

		[AjaxMethod]
		public static ScheduleReportManagerReloadCallbackData DeleteCallback(string jobId, int hostIdx, bool isSynchronous)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);

			if (pageInfo.SetupData.ReportDesignerMode != wrReportDesignerMode.ETL &&
				(!pageInfo.SetupData.General.IsEnableScheduling || !pageInfo.SetupData.General.IsShowScheduleReportsManager))
			{
				throw new WrUserMessage("ReportAccessDeniedMsg");
			}

			// isSynchronous selects which scheduler holds the job, matching the two queues flushed
			// above.
			ReportScheduler scheduler = new ReportScheduler(pageInfo, isSynchronous);
			// A jobId that is not a valid GUID makes the Guid constructor throw before any job is
			// killed.
			Guid guid = new Guid(jobId);
			scheduler.KillJob(hostIdx, guid);

			// Repeats the access check and returns the refreshed grid without flushing.
			return ReloadCallback(false);
		}
	}
}
