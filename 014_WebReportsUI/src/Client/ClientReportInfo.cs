/*
 * Builds the display record for one report tree entry. It combines report metadata, export
 * permissions (report flag AND setup flag), cross-tab facts and, when cache reporting is active,
 * the report's cache job state and localized messages. For chained reports, it recurses into each
 * child that loads from the repository. Load may load pageInfo's language dictionary, and it saves
 * and restores the factory's Active report around the child loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WebReports.Api.Common;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Reports;
using WebReports.Api.Scheduler;

namespace WebReports.UI.Client
{
	public class ClientReportInfo
	{
		// Report Tree Name info

		public string Id;
		public string Name;
		public string Type;
		public string Description;
		public string ExportType;
		public Report.TreeShortcut ReportTreeShortcut;

		// Report export info
		public bool AllowHtml;
		public bool ContainsCollapsible;

		public bool HasCrossTab;
		public bool CrossTabHasRightTotal;

		public bool AllowExcel;
		public bool AllowPdf;
		public bool AllowRtf;
		public bool AllowCsv;

		// Cache usage info
		public bool HasPromptingFilter;

		public int CacheHostIdx;
		public string CacheJobId;
		public bool UseCacheExecution;
		public bool IsCacheValid;
		public bool IsExecuteAllowed;
		public string cacheMsg = string.Empty;
		public string cacheToolTip = string.Empty;
		public DateTime LastExecuteDate;

        // Error status info
        public string errorMsg = string.Empty;

        // Dashboard display info
        // Support for row based dashboard datasets with custom SQL
        public List<WebReports.Api.Composite.Dashboard.DashboardDataField> CustomSQLDataFields = new List<WebReports.Api.Composite.Dashboard.DashboardDataField>();

		// Parent/child delinked reports info
		public List<ClientReportInfo> ChildReportInfos;

		/// <summary>
		/// Shared by all instances and used for missing-dictionary errors and for cache lookup
		/// results.
		/// </summary>
		private static Logger logger = Log.GetLogger( "Lanvalin Logger" );

		/// <summary>
		/// Returns the key itself, with an error logged, when no language dictionary is loaded.
		/// Otherwise it returns the entry's Html text.
		/// </summary>
		private static string GetLangMsg(PageInfo pageInfo, string key)
		{
			if (null == pageInfo.LanguageDict)
			{
				logger.Error("LanguageDict is NULL, cannot get msg:" + key);
				return key;
			}
			return pageInfo.LanguageDict.GetInfo(key, false).Html;
		}

		public static ClientReportInfo Load( PageInfo pageInfo, ReportObject reportObject )
		{
			ClientReportInfo clientReportInfo = new ClientReportInfo();

			// Report tree Name info

			clientReportInfo.Id = reportObject.Id;
			// Starts as true and becomes false only when a cache job is found whose cache is
			// invalid.
			clientReportInfo.IsExecuteAllowed = true;

			// Loaded here so the GetLangMsg calls below normally find a dictionary. The fallback
			// to the raw key applies only if loading still leaves it null.
			if (pageInfo.LanguageDict == null) 
            {
                pageInfo.LoadLanguageDict();
			}

			clientReportInfo.Name = Utilities.RemoveScriptAttacks(reportObject.Name);
			clientReportInfo.Type = ClientHelper.ReportTypeToString( reportObject.ReportType );
			// Line breaks become HTML breaks before script filtering. For example, "a\r\nb"
			// becomes "a\r<br />b" and then "a<br />b".
			clientReportInfo.Description = Utilities.RemoveScriptAttacks(reportObject.Description.Replace("\n", "<br />").Replace("\r", "") );
			clientReportInfo.ExportType = Utilities.GetExportTypeText( reportObject.ExecExportType );
			// A report whose own export type reads "html" is shown with the setup's default output
			// type text instead.
			if (clientReportInfo.ExportType == "html")
				clientReportInfo.ExportType = Utilities.GetExportTypeText(pageInfo.SetupData.General.DefaultOutputType);

			clientReportInfo.ReportTreeShortcut = reportObject.ReportTreeShortcut;

			// Report export info

			clientReportInfo.AllowHtml = reportObject.AllowOutputHtml && pageInfo.SetupData.General.AllowHtmlOutput;

			clientReportInfo.AllowExcel = reportObject.AllowOutputExcel && pageInfo.SetupData.General.AllowExcelOutput;
			clientReportInfo.AllowPdf = reportObject.AllowOutputPdf && pageInfo.SetupData.General.AllowPdfOutput;
			clientReportInfo.AllowRtf = reportObject.AllowOutputRtf && pageInfo.SetupData.General.AllowRtfOutput;
			clientReportInfo.AllowCsv = reportObject.AllowOutputCsv && pageInfo.SetupData.General.AllowCsvOutput;

			if( reportObject is Report )
			{
				clientReportInfo.HasCrossTab = ( ( reportObject as Report ).CrossTabs.Count > 0 );
				// Only the first cross-tab's column headers are checked for a right-placed total.
				clientReportInfo.CrossTabHasRightTotal = clientReportInfo.HasCrossTab && ( ( reportObject as Report ).CrossTabs[0].ColumnHeaders.Any( header => header.TotalPlacement == ReportCrossTab.TotalPlacement.Right ) );
			}

			// Report cache info
			if( reportObject is Report && pageInfo.SetupData.IsUseCacheReportingActive )
			{
				Report report = ( reportObject as Report );

				// Only plain Report objects get here, and only while cache reporting is active in
				// setup.
				clientReportInfo.HasPromptingFilter = report.Filters.Prompt;

				ReportScheduler reportScheduler = new ReportScheduler( pageInfo, false );

				// If the report does not use cache execution, UseCacheExecution stays false and
				// execution stays allowed.
				if( report.UseCacheExecution )
				{
					// The cache job is looked up by report id together with the setup's companyId
					// and userId parameters.
					SchedulerJob cacheJob = reportScheduler.GetInfoForCacheJob( report.Id, pageInfo.SetupData.Parameters.GetValue( "companyId" ), pageInfo.SetupData.Parameters.GetValue( "userId" ), false );

					// With no job found, the report is shown as not cached and execution stays
					// allowed.
					if( cacheJob == null )
					{
						logger.Warn("Can't find cache job information for report " + report.Id);
						clientReportInfo.UseCacheExecution = false;
					}
					else
					{
						JobInfo jobInfo = cacheJob.JobInfo;

						logger.Debug(string.Format("Found Cache job {0}. Cache Valid:{1}", jobInfo.JobId, jobInfo.IsCacheValid));
						clientReportInfo.UseCacheExecution = true;
						clientReportInfo.CacheHostIdx = cacheJob.HostIdx;
						clientReportInfo.CacheJobId = jobInfo.JobId.ToString();
						clientReportInfo.IsCacheValid = jobInfo.IsCacheValid;

						clientReportInfo.LastExecuteDate = jobInfo.LastExecuteDate;

						if( clientReportInfo.IsCacheValid )
						{
							// The localized template receives the last execute date as its {0}
							// argument. The tooltip repeats the same message.
							clientReportInfo.cacheMsg = string.Format(GetLangMsg(pageInfo, "ValidCache"), clientReportInfo.LastExecuteDate);
							clientReportInfo.cacheToolTip = clientReportInfo.cacheMsg;
						}
						else
						{
							clientReportInfo.cacheMsg = GetLangMsg(pageInfo, "InvalidCache");
							clientReportInfo.cacheToolTip = GetLangMsg(pageInfo, "InvalidCacheTooltip");

						}

						// An invalid cache blocks execution from this entry.
						if( ! clientReportInfo.IsCacheValid )
							clientReportInfo.IsExecuteAllowed = false;
					}
				}
			}

			// Child report info

			if( reportObject is ChainedReport )
			{
				clientReportInfo.ChildReportInfos = new List<ClientReportInfo>();

				// Kept so the Active report can be put back after the child loads.
				ReportObject oldReport = pageInfo.ReportObjectFactory.Active;

				foreach( ReportItem reportItem in ( ( ChainedReport )( object )reportObject ).ReportItems )
				{
					// Children that fail to load come back null and are skipped. A child that is
					// itself chained recurses into its own children.
					ReportObject childReport = pageInfo.ReportObjectFactory.LoadFromRepository( reportItem.Report, reportItem.UdfData, true );

					if( childReport != null )
					{
						clientReportInfo.ChildReportInfos.Add( Load( pageInfo, childReport ) );
					}
				}

				// Restores the caller's active report whatever the child loads left active.
				pageInfo.ReportObjectFactory.Active = oldReport;
			}

			return clientReportInfo;
		}
	}
}
