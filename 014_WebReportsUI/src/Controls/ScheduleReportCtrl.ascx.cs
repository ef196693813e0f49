/*
 * Builds the schedule-report wizard for the active report and returns it with the state the client
 * needs. LoadCallback handles a new schedule and LoadEditCallback handles an existing job. Each
 * one loads the report or job and checks that scheduling and execution are allowed. It then loads
 * this control through ControlLoader and sets PageInfo, IsApi or SchedulerJob before rendering,
 * because Page_Load reads those fields to remove wizard tabs that do not apply. After rendering,
 * GetScheduleReportCtrlData collects values from the child controls into the response Data.
 * FinishCallback later passes the finished client package to ScheduleReportSupport, which creates
 * the schedule.
 */
using System;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Programmability;
using WebReports.Api.Reports;
using WebReports.Api.Scheduler;
using WebReports.Ajax;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Summary description for ScheduleReportCtrl.
	/// </summary>
	public class ScheduleReportCtrl : System.Web.UI.UserControl
	{
		protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleReportLbl;
		protected TabCtrl ScheduleReportTabCtrl;
		protected ScheduleRecurrenceCtrl ScheduleRecurrenceCtrl;
		protected ScheduleParametersCtrl ScheduleParametersCtrl;
		protected ScheduleFiltersCtrl ScheduleFiltersCtrl;
		protected BatchReportCtrl BatchReportCtrl;
		protected ScheduleRecipientsCtrl ScheduleRecipientsCtrl;

		/// <summary>
		/// Session page state shared with every child control through the PageInfo setter;
		/// Page_Load dereferences it, so the setter must run first.
		/// </summary>
		private PageInfo pageInfo;
		private bool isApi;
		/// <summary>
		/// Stays null for a new schedule because LoadCallback never sets it; a null job skips the
		/// cached-schedule restrictions in Page_Load and GetScheduleReportCtrlData.
		/// </summary>
		private SchedulerJob schedulerJob;
		
		protected void Page_Load(object sender, System.EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, typeof(ScheduleReportCtrl).Name, false);
			
			// 
			// Report Object
			//
			pageInfo.FunctionMode = FunctionMode.Report;
			// Chooses which tabs survive based on the report type; the parameters tab is the one
			// most often removed.
			switch (pageInfo.ReportObjectFactory.Active.ReportType)
			{
				case wrReportType.Chained:
				case wrReportType.Dashboard:
				{
					if (pageInfo.ReportObjectFactory.Active.ReportType == wrReportType.Dashboard)
					{
						// A dashboard is replaced in the factory by its chained report, so the
						// parameter lookup below and anything later reading Active work on the
						// chained report instead of the dashboard.
						ChainedReport chainedReport = ((DashboardReport) pageInfo.ReportObjectFactory.Active).ChainedReport;
						pageInfo.ReportObjectFactory.Active = chainedReport;
					}

					ScheduleFiltersCtrl.UseCompositeReportInterface = true;
					// The parameters tab is kept only when the chained report has at least one
					// sub-report with parameters; a count of zero removes it.
					if (ChainedDesignCtrl.GetChainedReportParameters(pageInfo).Reports.Count == 0)
					{
						ScheduleReportTabCtrl.TabItems.DeleteTabItemByKey("parameters");
					}
					break;
				}
				case wrReportType.Olap:
				case wrReportType.ExpressView:
				{
					// These report types never get a parameters tab, whatever their settings.
					ScheduleReportTabCtrl.TabItems.DeleteTabItemByKey("parameters");
					break;
				}
				default:
				{
					// ExecParameters is built before its Prompt flag is read; the tab stays only
					// when the report prompts for parameters.
					pageInfo.Report.CreateExecParameters();
					if (!pageInfo.Report.ExecParameters.Prompt)
					{
						ScheduleReportTabCtrl.TabItems.DeleteTabItemByKey("parameters");
					}
					break;
				}
			}

			//
			// Recipients & Batch
			// Do not show in report designer mode
			if (!pageInfo.SetupData.General.IsEmailScheduledReports && !pageInfo.SetupData.General.IsShowScheduleDeliveryTypeOptions)
			{
				// Recipients and batch are dropped together only when both e-mail delivery and
				// delivery-type options are off; if either flag is on, both tabs stay.
				ScheduleReportTabCtrl.TabItems.DeleteTabItemByKey("recipients");
				ScheduleReportTabCtrl.TabItems.DeleteTabItemByKey("batch");
			}
			if (!pageInfo.SetupData.General.IsEnableBatchReports)
			{
				// The batch tab can also go on its own, even when the recipients tab remains.
				ScheduleReportTabCtrl.TabItems.DeleteTabItemByKey("batch");
			}

			// Allow cancel on wizard finish screen
			ScheduleReportTabCtrl.IsWizardCancelButtonDisabled = isApi && !pageInfo.SetupData.ActionEvents.IsEventDefined(ActionEventType.ScheduleReportFinishingJS);

			// Restrict cached schedule edit
			if ((schedulerJob != null) && schedulerJob.ScheduleInfo.IsExecutionCache)
			{
				// A cached schedule keeps only its remaining tabs such as recurrence;
				// GetScheduleReportCtrlData sends matching show flags so the client hides the same
				// four tabs.
				ScheduleReportTabCtrl.TabItems.DeleteTabItemByKey("batch");
				ScheduleReportTabCtrl.TabItems.DeleteTabItemByKey("recipients");
				ScheduleReportTabCtrl.TabItems.DeleteTabItemByKey("parameters");
				ScheduleReportTabCtrl.TabItems.DeleteTabItemByKey("filters");
			}

			Utilities.SystemAuditMgr(pageInfo, AuditTransactionType.ScheduleReportCtrl, null, -1);
		}

		/// <summary>
		/// Write-only fan-out: the same PageInfo goes to all five child controls, so each child
		/// reads the same session state.
		/// </summary>
		public PageInfo PageInfo
		{
			set 
			{
				pageInfo = value;
				ScheduleRecurrenceCtrl.PageInfo = value;
				ScheduleParametersCtrl.PageInfo = value;
				ScheduleFiltersCtrl.PageInfo = value;
				ScheduleRecipientsCtrl.PageInfo = value;
				BatchReportCtrl.PageInfo = value;
			}
		}

		public bool IsApi
		{
			set
			{
				isApi = value;
			}
		}

		/// <summary>
		/// Passes the job to recurrence, recipients and batch only; the parameters control is given
		/// the job separately in LoadEditCallback.
		/// </summary>
		public SchedulerJob SchedulerJob
		{
			set
			{
				schedulerJob = value;
				ScheduleRecurrenceCtrl.SchedulerJob = value;
				ScheduleRecipientsCtrl.SchedulerJob = value;
				BatchReportCtrl.SchedulerJob = value;
			}
		}

		public ScheduleReportCtrlData GetScheduleReportCtrlData()
		{
			// A new schedule has no job yet, so it uses a null job id and host index 0.
			return GetScheduleReportCtrlData(null, 0);
		}

		public ScheduleReportCtrlData GetScheduleReportCtrlData(string jobId, int hostIdx)
		{
			ScheduleReportCtrlData data = new ScheduleReportCtrlData(pageInfo, jobId, hostIdx);

			// Recipients
			data.emailDistributionGroups = ScheduleRecipientsCtrl.EmailDistributionGroups;
			data.recipientUrl = ScheduleRecipientsCtrl.RecipientUrl;
			data.recipientHeight = ScheduleRecipientsCtrl.RecipientHeight;
			data.recipientWidth = ScheduleRecipientsCtrl.RecipientWidth;
			data.isEmailWindowActive = ScheduleRecipientsCtrl.IsEmailWindowActive;
			data.recipientToData = ScheduleRecipientsCtrl.RecipientToData;
			data.recipientCcData = ScheduleRecipientsCtrl.RecipientCcData;
			data.recipientBccData = ScheduleRecipientsCtrl.RecipientBccData;
			data.recipientReplyToData = ScheduleRecipientsCtrl.RecipientReplyToData;

			// Parameters
			data.Parameters = ScheduleParametersCtrl.ParameterData;
			data.ReportLevelParameters = ScheduleParametersCtrl.reportLevelParameterData;

			// Composite filters
			data.CompositeReportItems = ScheduleFiltersCtrl.CompositeReportItems;
			data.CompositeFilters = ScheduleFiltersCtrl.CompositeFilterValues;
			data.IsShowScheduleDeliveryTypeOptions = pageInfo.SetupData.General.IsShowScheduleDeliveryTypeOptions;

			// Batch Report
			if (BatchReportCtrl.IsBatchReport)
			{
				data.batchCC = BatchReportCtrl.BatchCC;
				data.batchTo = BatchReportCtrl.BatchTo;
				data.batchEmailEntity = BatchReportCtrl.BatchEmailEntity;
				data.batchEmailField = BatchReportCtrl.BatchEmailField;
				data.batchEmailCategory = BatchReportCtrl.BatchEmailCategory;
				data.includeReportAttachment = BatchReportCtrl.IncludeReportAttachment;
			}

			// Cached Schedule
			if ((schedulerJob != null) && schedulerJob.ScheduleInfo.IsExecutionCache)
			{
				data.showBatchTab = false;
				data.showFiltersTab = false;
				data.showParametersTab = false;
				data.showRecipientsTab = false;

				data.isExecutionCache = true;
			}

			return data;
		}

		#region Ajax Callback Methods

		[AjaxMethod]
		public static ResponseContent LoadCallback(string reportName, bool isApi)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);

			// isApi chooses where the report is loaded from, and Page_Load later uses the same
			// flag for the cancel-button rule.
			if (isApi)
			{
				pageInfo.ReportObjectFactory.LoadFromApi(reportName, true, true);
			}
			else
			{
				pageInfo.ReportObjectFactory.LoadFromRepository(reportName, true, null, true);
			}

			// Access is checked after loading, because IsExecuteAllowed belongs to the report that
			// was just made active.
			if (!pageInfo.SetupData.General.IsEnableScheduling ||
				!pageInfo.SetupData.General.IsShowScheduleReports ||
				!pageInfo.ReportObjectFactory.Active.IsExecuteAllowed)
			{
				throw new WrUserMessage("ReportAccessDeniedMsg");
			}

			if (pageInfo.ReportObjectFactory.Active.ValidationErrors.Count > 0)
			{
				throw new WrUserMessage("ReportErrorsExecuteMsg");
			}

			// A dashboard's chained report is validated separately, because Page_Load swaps it in
			// as the active report.
			if (pageInfo.ReportObjectFactory.Active is DashboardReport &&
				((DashboardReport) pageInfo.ReportObjectFactory.Active).ChainedReport.ValidationErrors.Count > 0)
			{
				throw new WrUserMessage("ReportErrorsExecuteMsg");
			}

			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("ScheduleReportCtrl");
			ScheduleReportCtrl control = (ScheduleReportCtrl) loader.UserControl;
			control.PageInfo = pageInfo;
			control.IsApi = isApi;
			// Rendering happens before the data is collected, and both use the same control
			// instance.
			ResponseContent response = loader.Render("ScheduleReportTab");
			response.Data = control.GetScheduleReportCtrlData();
			response.ImageName = "TabScheduleAddSelected.png";

			return response;
		}

		[AjaxMethod]
		public static ResponseContent LoadEditCallback(string jobId, int hostIdx)
		{
			PageInfo pageInfo = SessionVar.GetPageInfo(true);

			ControlLoader loader = new ControlLoader(pageInfo);
			loader.LoadControl("ScheduleReportCtrl");
			ScheduleReportCtrl control = (ScheduleReportCtrl) loader.UserControl;
			control.PageInfo = pageInfo;

			// The non-synchronous scheduler is used to read the stored job XML by host index and
			// job id.
			ReportScheduler scheduler = new ReportScheduler(pageInfo, false);
			SchedulerJob schedulerJob = new SchedulerJob(pageInfo);

			string xmlData = scheduler.GetJobInfoXml(hostIdx, jobId);
			schedulerJob.LoadXml(xmlData, true, false);

			// Update old schedule reports
			if (schedulerJob.ScheduleInfo.Version == 1)
			{
				PageInfo updatePageInfo = new PageInfo(false, true, false);
				XmlDoc schedule = new XmlDoc();
				// With no resolver, the parser does not fetch external resources referenced in the
				// stored schedule XML.
				schedule.XmlResolver = null;
				schedule.LoadXml(xmlData);
				updatePageInfo.LoadFromXml(schedule.GetNode("/webreports/config").OuterXml, pageInfo.SetupData.TempPath, pageInfo.SetupData.ExportPath);

				string str = SchedulerJob.UpdateScheduleVersion(updatePageInfo, xmlData);
				schedulerJob = new SchedulerJob(pageInfo);
				schedulerJob.LoadXml(str, false, false);
			}

			// Unlike LoadCallback, this check does not load a report; it tests whatever report is
			// already active in the session.
			if (!pageInfo.SetupData.General.IsEnableScheduling ||
				!pageInfo.SetupData.General.IsShowScheduleReports ||
				!pageInfo.ReportObjectFactory.Active.IsExecuteAllowed)
			{
				throw new WrUserMessage("ReportAccessDeniedMsg");
			}

			control.SchedulerJob = schedulerJob;
			// This assignment is needed because the SchedulerJob setter does not reach the
			// parameters control.
			control.ScheduleParametersCtrl.SchedulerJob = schedulerJob;

			ResponseContent response = loader.Render("ScheduleReportTab");
			response.Data = control.GetScheduleReportCtrlData(jobId, hostIdx);
			response.ImageName = "TabScheduleEditSelected.png";

			return response;
		}
		
		[AjaxMethod]
		public static void FinishCallback(ScheduleReportFinishPackage finishPackage, ClientReportAdjustments adjustments)
		{
			// Creates the schedule from the client's package and adjustments, using the session
			// PageInfo.
			ScheduleReportSupport scheduleReportSupport = new ScheduleReportSupport(SessionVar.GetPageInfo(true));
			scheduleReportSupport.CreateSchedule(finishPackage, adjustments);
		}

		#endregion
	}
}
