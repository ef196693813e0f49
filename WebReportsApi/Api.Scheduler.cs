namespace WebReports.Api
{
    public partial class Api
    {
        /// <summary>The session's handle on the scheduler hosts (General.ScheduleRemotingHost).</summary>
        public Scheduler.ReportScheduler ReportScheduler { get { return new Scheduler.ReportScheduler(PageInfo); } }
    }
}
