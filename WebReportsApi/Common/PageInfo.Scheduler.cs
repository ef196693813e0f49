using WebReports.Api.Reports;

namespace WebReports.Api.Common
{
    // Scheduler's share of the central types: the active report.
    public partial class PageInfo
    {
        public Report Report { get { return ReportObjectFactory.Active as Report; } }
    }
}
