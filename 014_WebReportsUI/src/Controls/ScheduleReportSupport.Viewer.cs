using WebReports.Api.Common;
using WebReports.Api.Scheduler;
using WebReports.UI.Callbacks;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// What the viewer's "email now" (Execute's immediate schedules) uses of the schedule support until
    /// ScheduleReportSupport.cs joins the build (the same method as there). Drop this file when that one compiles.
    /// </summary>
    public partial class ScheduleReportSupport
    {
        /// <summary>
        /// Schedules a one-off run that emails the active report to a single address straight away,
        /// using the default subject and body from setup data.
        /// </summary>
        public void CreateScheduleImmediate(string exportType,string emailAddress, ClientReportAdjustments adjustments=null)
        {
            // Permission and validation checks come first, so nothing on the report is changed
            // when the run is refused.
            if (!pageInfo.ReportObjectFactory.Active.IsExecuteAllowed)
            {
                throw new WrUserMessage("ReportAccessDeniedMsg");
            }

            if (pageInfo.ReportObjectFactory.Active.ValidationErrors.Count > 0)
            {
                throw new WrUserMessage("ReportErrorsExecuteMsg");
            }

            //Update ExportType, for html and json we should leave it as xlsx since it's the cached one.
            pageInfo.ReportObjectFactory.Active.ExportType = Utilities.GetExportType(exportType);

            if (pageInfo.Report != null)
            {
                // Execution-time filters replace the design filters so the scheduled run sees what
                // the user last ran with.
                pageInfo.Report.Filters= pageInfo.Report.ExecFilters;

                if (adjustments != null)
                {
                    Execute.AdjustReport(pageInfo, pageInfo.Report, adjustments, null, pageInfo.Report.ExportType);
                }
            }

            var scheduleReport = new ReportSchedule(pageInfo);

            // A Once pattern always yields a ReportScheduleInfoOnce, which makes this cast hold.
            var scheduleInfo = (ReportScheduleInfoOnce)scheduleReport.CreateScheduleInfo(ReportScheduleInfo.RecurrencePatternType.Once, isNewSchedule: true);
            scheduleInfo.OncePattern = ReportScheduleInfo.OncePatternType.Immediate;
            scheduleInfo.ScheduleName = "Immediate";
            scheduleInfo.EmailToList.Add(emailAddress);
            var defaultScheduleData = pageInfo.SetupData;
            // Parameter placeholders in the default subject and body are filled in now, at
            // scheduling time.
            scheduleInfo.EmailSubject = defaultScheduleData.Parameters.SetValues(defaultScheduleData.General.ReportScheduleEmailSubject);
            scheduleInfo.EmailBody = defaultScheduleData.Parameters.SetValues(defaultScheduleData.General.ReportScheduleEmailBody);

            var scheduleMgr = new ReportScheduler(pageInfo);
            scheduleMgr.AddReport(scheduleReport);
        }
    }
}
