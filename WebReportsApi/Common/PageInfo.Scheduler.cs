using WebReports.Api.Reports;

namespace WebReports.Api.Common
{
    // Scheduler's share of the central types: the active report.
    public partial class PageInfo
    {
        /// <summary>The report the session works on; a new empty one when it has none yet.</summary>
        public Report Report { get { return (ReportObjectFactory.Active ?? (ReportObjectFactory.Active = new Report(this))) as Report; } }
    }
}
