/*
 * Fills the schedule manager grid with jobs from both the standard and synchronous schedulers. On
 * load, SetupGrid builds the columns, and some columns depend on the view level. LoadSchedules
 * then adds one row per job that the view level lets the current user see. Rows find their cells
 * by the column keys set in SetupGrid, so both methods must use the same keys and view-level
 * conditions. Errors from fetching the job lists are logged, and unless a queue service is
 * configured they are exposed through ErrorMsg.
 */
using System;
using System.Collections.Generic;
using NodaTime;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Scheduler;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Summary description for ScheduleReportManagerGridCtrl.
	/// </summary>
	public class ScheduleReportManagerGridCtrl : System.Web.UI.UserControl
	{
		protected GridCtrl ScheduleGrid;

		private PageInfo pageInfo;
		/// <summary>
		/// Stays null unless LoadSchedules collected exceptions and no scheduler queue service is
		/// set.
		/// </summary>
		private string errorMsg;
		private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

		#region Event Handlers

		protected void Page_Load(object sender, System.EventArgs e)
		{
			LoadData();
		}

		#endregion

		private TimeSpan clientTimeDelta = TimeSpan.MinValue;

		public PageInfo PageInfo
		{
			set { pageInfo = value; }
		}

		public string ErrorMsg
		{
			get { return errorMsg; }
		}

		private void LoadData()
		{
			SetupGrid();
			LoadSchedules();
		}

		private void SetupGrid()
		{
			// Column order is company id, user id and host, then the fixed columns. Company id and
			// host appear only at ControlPanel, and user id appears at every level except
			// UserOnly.
			if (pageInfo.SetupData.General.ScheduleManagerViewLevel == wrScheduleManagerViewLevel.ControlPanel)
			{
				HtmTableColumn column = ScheduleGrid.Columns.AddNewColumn();
				column.Id = "ScheduleReportManagerCompanyIdLbl";
				column.Key = "companyid";
			}

			if (pageInfo.SetupData.General.ScheduleManagerViewLevel != wrScheduleManagerViewLevel.UserOnly)
			{
				HtmTableColumn column = ScheduleGrid.Columns.AddNewColumn();
				column.Id = "ScheduleReportManagerUserIdLbl";
				column.Key = "userid";
			}

			if (pageInfo.SetupData.General.ScheduleManagerViewLevel == wrScheduleManagerViewLevel.ControlPanel)
			{
				HtmTableColumn column = ScheduleGrid.Columns.AddNewColumn();
				column.Id = "ScheduleReportManagerHostLbl";
				column.Key = "host";
			}

			HtmTableColumn column0 = ScheduleGrid.Columns.AddNewColumn();
			column0.Id = "ScheduleReportManagerScheduleNameLbl";
			column0.Key = "schedulename";
			column0.Resizable = true;

			HtmTableColumn column1 = ScheduleGrid.Columns.AddNewColumn();
			column1.Id = "ScheduleReportManagerScheduleTypeLbl";
			column1.Key = "type";

			HtmTableColumn column2 = ScheduleGrid.Columns.AddNewColumn();
			column2.Id = "ScheduleReportManagerReportNameLbl";
			column2.Key = "reportname";
			column2.Resizable = true;

			// The two date columns get a fixed width of 120.
			HtmTableColumn column7 = ScheduleGrid.Columns.AddNewColumn(120);
			column7.Id = "ScheduleReportManagerLastRunDateLbl";
			column7.Key = "lastrundate";

			HtmTableColumn column8 = ScheduleGrid.Columns.AddNewColumn(120);
			column8.Id = "ScheduleReportManagerNexRunDateLbl";
			column8.Key = "nextrundate";

			HtmTableColumn column9 = ScheduleGrid.Columns.AddNewColumn();
			column9.Id = "ScheduleReportManagerStatusLbl";
			column9.Key = "status";

			HtmTableColumn column11 = ScheduleGrid.Columns.AddNewColumn();
			column11.Id = "ScheduleReportManagerRunCountLbl";
			column11.Key = "runcount";

			// These two template columns are what LoadSchedules disables per row through
			// GetCell("edit") and GetCell("delete").
			HtmTableColumn column12 = ScheduleGrid.Columns.AddNewColumn();
			column12.Template.TemplateType = HtmlTableColumnTemplateType.Edit;

			HtmTableColumn column13 = ScheduleGrid.Columns.AddNewColumn();
			column13.Template.TemplateType = HtmlTableColumnTemplateType.Delete;
		}

		/// <summary>
		/// Converts the instant to the configured time zone and formats it with the setup format
		/// and invariant culture; any failure shows "n/a" instead of breaking the grid.
		/// </summary>
		private string DisplayDate(TZConverterBase tzConverter, Instant instant)
		{
			try
			{
				LocalDateTime dt = tzConverter.GetLocalDateTime(instant);
				DateTime date = dt.ToDateTimeUnspecified();
				return date.ToString(pageInfo.SetupData.General.DateTimeFormat, pageInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return "n/a";
			}
		}

		private void LoadSchedules()
		{
			ReportScheduler scheduler = new ReportScheduler(pageInfo, false);
			// The synchronous scheduler is merged in, so the job lists cover both; each outer list
			// index is used as the host index for GetHost and data-hostidx.
			scheduler.AddCollection(new ReportScheduler(pageInfo, true));

			TZConverterBase tzConverter = TZConverterFactory.GetConverter(pageInfo);

			List<Exception> exceptions;
			List<List<JobInfo>> allJobs;
			// ETL designer mode lists ETL jobs instead of report jobs.
			if (pageInfo.SetupData.ReportDesignerMode == wrReportDesignerMode.ETL)
			{
				allJobs = scheduler.GetEtlJobList(out exceptions);
			}
			else
			{
				allJobs = scheduler.GetJobList(out exceptions);
			}

			for (int idx = 0; idx < allJobs.Count; idx++)
			{
				List<JobInfo> jobs = allJobs[idx];
				// The comparison is negated to sort newest last-run first: a later date compares
				// positive, becomes negative, and so sorts earlier; null host lists are skipped.
				jobs?.Sort(delegate(JobInfo a, JobInfo b)
				{
					return -a.LastExecuteDate.CompareTo(b.LastExecuteDate);
				});

				if (jobs != null)
				{
					foreach (JobInfo job in jobs)
					{
						SchedulerJob schedulerJob = new SchedulerJob(pageInfo);
						// Each job's XML is parsed so its schedule info can drive filtering and
						// the cell contents.
						schedulerJob.LoadXml(job.XMLData, false, false);
						ReportScheduleInfo scheduleInfo = schedulerJob.ScheduleInfo;

						// Cache jobs are hidden entirely while cache reporting is inactive.
						if (schedulerJob.ScheduleInfo.IsExecutionCache && !pageInfo.SetupData.IsUseCacheReportingActive)
						{
							continue;
						}

						// Based on user
						switch (pageInfo.SetupData.General.ScheduleManagerViewLevel)
						{
							case wrScheduleManagerViewLevel.UserOnly:
							{
								if (scheduleInfo.CompanyId != pageInfo.SetupData.Parameters.CompanyId) continue;
								if (scheduleInfo.UserId != pageInfo.SetupData.Parameters.UserId) continue;
								break;
							}
							case wrScheduleManagerViewLevel.CompanyUsers:
							{
								if (scheduleInfo.CompanyId != pageInfo.SetupData.Parameters.CompanyId) continue;
								break;
							}
							case wrScheduleManagerViewLevel.ControlPanel:
							{
								break;
							}
						}

						HtmTableRow row = ScheduleGrid.Rows.AddNewRow();

						if (pageInfo.SetupData.General.ScheduleManagerViewLevel == wrScheduleManagerViewLevel.ControlPanel)
						{
							row.Cells.GetCell("companyid").Text = scheduleInfo.CompanyId;
							row.Cells.GetCell("host").Text = scheduler.GetHost(idx);
						}

						if (pageInfo.SetupData.General.ScheduleManagerViewLevel != wrScheduleManagerViewLevel.UserOnly)
						{
							row.Cells.GetCell("userid").Text = scheduleInfo.UserId;
						}

						// Cache jobs get a diagnostic tooltip and a cache-specific name format.
						// Every job name passes through RemoveScriptAttacks before going into HTML
						// text.
						if (schedulerJob.ScheduleInfo.IsExecutionCache)
						{
							row.Cells.GetCell("schedulename").Tooltip = 
								$"Last Used:{job.LastReExecute:s} JobId:{job.JobId.ToString()} State:{(job.IsCacheValid ? "valid" : "invalid")} Visibility:{schedulerJob.ScheduleInfo.CacheVisibility}";
							row.Cells.GetCell("schedulename").Text = string.Format(
								pageInfo.LanguageDict.GetInfo("ScheduleReportManagerScheduleNameCache").Html,
								Utilities.RemoveScriptAttacks(job.Name));
						}
						else
						{
							switch (job.Type)
							{
								case "SendEmailJob":
								{
									row.Cells.GetCell("schedulename").Text = string.Format(
										pageInfo.LanguageDict.GetInfo("ScheduleReportManagerScheduleNameEmail").Html,
										Utilities.RemoveScriptAttacks(job.Name));
									break;
								}
								case "DiskJob":
								{
									row.Cells.GetCell("schedulename").Text = string.Format(
										pageInfo.LanguageDict.GetInfo("ScheduleReportManagerScheduleNameArchive").Html,
										Utilities.RemoveScriptAttacks(job.Name));
									break;
								}
								default:
								{
									row.Cells.GetCell("schedulename").Text = Utilities.RemoveScriptAttacks(job.Name);
									break;
								}
							}
						}

						// The label key is built from the pattern name, so pattern X looks up
						// "ScheduleReportManagerRecurrencePatternX".
						row.Cells.GetCell("type").Text = pageInfo.LanguageDict.GetInfo("ScheduleReportManagerRecurrencePattern" + scheduleInfo.RecurrencePattern.ToString()).Html;
						row.Cells.GetCell("reportname").Text = scheduleInfo.ReportBaseName;

						// Instant.MinValue means there is no run date, so the cell stays empty.
						if (job.LastExecuteInstant != Instant.MinValue)
						{
							row.Cells.GetCell("lastrundate").Text = DisplayDate(tzConverter, job.LastExecuteInstant);
						}
						// The next run date is shown only for scheduled jobs.
						if ((job.Status == JobStatus.Scheduled) && (job.NextExecuteInstant != Instant.MinValue))
						{
							row.Cells.GetCell("nextrundate").Text = DisplayDate(tzConverter, job.NextExecuteInstant);
						}

						// An executing job also shows its progress. For example, PercentComplete
						// 40 adds " (40%)" to the status label.
						row.Cells.GetCell("status").Text =
							pageInfo.LanguageDict.GetInfo("ScheduleReportManagerStatus" + job.Status.ToString()).Html +
							(job.Status == JobStatus.Executing ? " (" + job.PercentComplete + "%)" : "");
						row.Cells.GetCell("status").Attributes["title"] = pageInfo.LanguageDict.GetInfo("ScheduleReportManagerStatus" + job.Status.ToString()).Tooltip;

						row.Cells.GetCell("runcount").Text = job.ExecuteCount.ToString();

						// Row attributes carry the job id and host index that identify the job for
						// edit and delete.
						row.Attributes["data-jobid"] = job.JobId.ToString();
						row.Attributes["data-hostidx"] = idx.ToString();

						// Only non-synchronous WebReport jobs, or BatchReport jobs while batch
						// reports are enabled, are marked editable; every other row has its edit
						// cell disabled.
						if ((job.Type == "WebReport" || (job.Type == "BatchReport" && pageInfo.SetupData.General.IsEnableBatchReports)) && !scheduleInfo.IsSynchronous)
						{
							row.Attributes["data-editable"] = "1";
						}
						else
						{
							row.Cells.GetCell("edit").IsDisabled = true;
						}

						if (scheduleInfo.IsSynchronous)
						{
							row.Attributes["data-synchronous"] = "1";
						}

						if ((schedulerJob.ScheduleInfo.IsExecutionCache) && (job.Status == JobStatus.Scheduled))
						{
							// Days truncates, so a gap of 9.9 days counts as 9 and the delete cell
							// stays disabled.
							if ((DateTime.Now - job.LastReExecute).Days < 10) // don't delete cached reports until 10 day window has elapsed
							{
								row.Cells.GetCell("delete").IsDisabled = true;
							}
						}
					}
				}
			}

			// Each exception is logged even when no message is shown.
			if (exceptions.Count > 0)
			{
				foreach (Exception exception in exceptions)
				{
					logger.Error(exception);
				}

				// If the scheduler queue service is enabled, don't display error since there are services
				// that will periodically check.
				if (string.IsNullOrEmpty(pageInfo.SetupData.General.SchedulerQueueService))
				{
					errorMsg = pageInfo.LanguageDict.GetInfo("ScheduleReportManagerExceptionMsg").Html;
				}
			}
		}
	}
}
