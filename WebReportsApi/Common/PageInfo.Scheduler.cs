using WebReports.Api.Reports;

namespace WebReports.Api.Common
{
    // Scheduler's share of the central types until their owner's land: the remoting host settings and the
    // active report.
    public partial class PageInfo
    {
        public ReportObjectFactory ReportObjectFactory { get; } = new ReportObjectFactory();
        public Report Report { get { return ReportObjectFactory.Active as Report; } }
    }

    public partial class SetupData
    {
        public General General { get; set; } = new General();
    }

    public partial class General
    {
        public string ScheduleRemotingHost { get; set; } = "";
        public string SynchronousRemotingHost { get; set; } = "";
    }
}
