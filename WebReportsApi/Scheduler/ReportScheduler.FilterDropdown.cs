using System.Data;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;

namespace WebReports.Api.Scheduler
{
    // Filter dropdown values read through a scheduler host; used where data sources are reached remotely.
    public partial class ReportScheduler
    {
        /// <summary>
        /// The dropdown values of the field (as DataObjectBase.GetDropdownData gives them) from the dropdown report run
        /// on the scheduler host, which reaches the data source: a one-column table of distinct values.
        /// </summary>
        public DataTable GetFilterDropdownData(string field, string value, int dataType, ReportFilterCollection filters, DropDownValueSearchDirection direction,
            wrReportFilterSearchMode searchMode = wrReportFilterSearchMode.MinValue)
        {
            var report = DataObjectBase.GetDropdownReport(pageInfo, field, value, dataType, filters, direction, searchMode);
            report.Name = field;
            var output = JObject.Parse(Encoding.UTF8.GetString(ExecuteSynchronous(report, wrExportType.Json, () => false)));
            var table = new DataTable();
            table.Columns.Add(field);
            foreach (var v in output["rows"].Select(r => (string)r["values"][0]).Distinct().Take(100))
                table.Rows.Add(v);
            return table;
        }
    }
}
