using WebReports.Api.Reports;

namespace WebReports.Api.Common
{
    // Scheduler's share of the central types: the active report.
    public partial class PageInfo
    {
        /// <summary>The active report; with none active, an empty report becomes the active one (a report is then loaded into it).</summary>
        public Report Report { get { if (ReportObjectFactory.Active == null) ReportObjectFactory.Active = new Report(this); return ReportObjectFactory.Active as Report; } }
    }
}
