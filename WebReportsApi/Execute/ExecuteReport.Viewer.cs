using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    /// <summary>
    /// The run of a drill-down (linked) report: the linked report filtered on the drilled field's value, with the
    /// parent's run filters whose data objects the linked report also holds.
    /// </summary>
    public partial class ExecuteReportAsLinked : ExecuteReport
    {
        public ExecuteReportAsLinked(PageInfo pageInfo, Report parentReport, Report linkedReport, string linkedFieldName, string linkedValue, bool hasCondition, IExecution parent)
            : base(pageInfo, linkedReport, linkedReport.ExecExportType, false)
        {
            var filters = new ReportFilterCollection();
            var parentFilters = parentReport == null ? null : parentReport.ExecFilters ?? parentReport.Filters;
            if (parentFilters != null)
                filters.AddRange(parentFilters.Where(f => f.HasEnoughValues && linkedReport.Entities.GetEntity(Utilities.GetEntityName(f.FilterText)) != null));
            filters.AddRange(linkedReport.Filters.Where(f => !filters.Any(x => x.FilterText == f.FilterText)));
            if (!string.IsNullOrEmpty(linkedFieldName) && hasCondition)
                filters.Add(new Filter(pageInfo, linkedFieldName) { Operator = wrFilterOperator.EqualTo, Value = linkedValue });
            linkedReport.ExecFilters = filters;
        }
    }

    /// <summary>A run again of a viewed report with the viewer's changes (sorts, filters, widths).</summary>
    public partial class ExecuteReportAsReExecute : ExecuteReport
    {
        public ExecuteReportAsReExecute(PageInfo pageInfo, Report report, wrExportType exportType, IExecution original)
            : base(pageInfo, report, exportType, false) { }

        /// <summary>True: this engine runs every report as one SQL statement, so a re-run goes back to the database.</summary>
        public bool CanAggregateInDatabase() { return true; }
    }
}

namespace WebReports.Api.Common
{
    /// <summary>A data source could not be connected to.</summary>
    public partial class WrDbConnectException : System.Exception
    {
        public WrDbConnectException(string message, System.Exception inner) : base(message, inner) { }
    }
}
