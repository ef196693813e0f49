using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    // The schedule wizard's share of ReportObjectFactory.
    public partial class ReportObjectFactory
    {
        /// <summary>The Api session's active report (the name is the one the session was given).</summary>
        public ReportObject LoadFromApi(string reportName, bool isDesign, bool throwIfMissing) { return LoadFromApi(isDesign, throwIfMissing); }
    }
}
