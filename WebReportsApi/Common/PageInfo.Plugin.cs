using WebReports.Api.Reports;

namespace WebReports.Api.Common
{
    // Plug-in's share of PageInfo until the owner's files land: the active report.
    public partial class PageInfo
    {
        public Report Report { get; set; }
    }
}
