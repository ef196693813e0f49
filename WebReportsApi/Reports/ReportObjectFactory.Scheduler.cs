namespace WebReports.Api.Reports
{
    // Scheduler's share until the owner's lands: the report a page works on.
    public partial class ReportObjectFactory
    {
        public ReportObject Active { get; set; }
    }
}
