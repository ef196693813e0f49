using WebReports.Api.Common;
using WebReports.Api.Scheduler;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// What the designer's save-with-cache (Design.ScheduleAndSaveJob) uses of the schedule support until
    /// ScheduleReportSupport.cs joins the build: the active report's schedule from the package's recurrence and name,
    /// sent to the scheduler. Drop this file when that one compiles.
    /// </summary>
    public partial class ScheduleReportSupport
    {
        private PageInfo pageInfo;

        public ScheduleReportSupport(PageInfo pageInfo)
        {
            this.pageInfo = pageInfo;
        }

        public ReportScheduleInfo CreateReportSchedule(ScheduleReportFinishPackage package, ClientReportAdjustments adjustments, bool createScheduleInService = true)
        {
            var scheduleReport = new ReportSchedule(pageInfo);
            scheduleReport.CreateScheduleInfo(package.recurrencePattern, true);
            scheduleReport.ScheduleInfo.ScheduleName = Utilities.RemoveScriptAttacks(package.scheduleName);
            if (createScheduleInService)
            {
                string jobId;
                int hostIdx;
                new ReportScheduler(pageInfo).AddReport(scheduleReport, out jobId, out hostIdx);
            }
            return scheduleReport.ScheduleInfo;
        }
    }
}
