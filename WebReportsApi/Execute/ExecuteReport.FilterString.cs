using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    public partial class ExecuteReport
    {
        /// <summary>A run with the client's filter string and no group filters.</summary>
        public ExecuteReport(PageInfo pageInfo, Report report, wrExportType exportType, ParameterCollection parameters, string filterStr)
            : this(pageInfo, report, exportType, parameters, filterStr, null) { }
    }
}
