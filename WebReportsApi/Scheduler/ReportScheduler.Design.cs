using System;
using System.Data;
using WebReports.Api.Reports;

namespace WebReports.Api.Scheduler
{
    // Filter dropdown values read through a scheduler host; used only where data sources are reached remotely.
    public partial class ReportScheduler
    {
        public DataTable GetFilterDropdownData(string field, string value, int dataType, ReportFilterCollection filters, DropDownValueSearchDirection direction)
        {
            throw new NotSupportedException("Data sources are not reached through a scheduler host here (PageInfo.IsAccessDataSourcesRemotely is false).");
        }
    }
}
