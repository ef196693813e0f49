using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    /// <summary>
    /// The run of a drill-down (linked) report: the linked report filtered on the linked fields' values, with the
    /// parent's run filters whose data objects the linked report also holds. The fields are joined by
    /// ReportOutput.FieldSeparator; the values are one per field (the clicked row's), or with a condition rows of them
    /// joined by "|^|" (a field then takes any of its rows' values).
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
            var fields = string.IsNullOrEmpty(linkedFieldName) ? new string[0] : Utilities.SplitString(linkedFieldName, ReportOutput.FieldSeparator);
            var rows = hasCondition ? Utilities.SplitString(linkedValue, "|^|").Where(r => r != "").ToList() : new List<string> { linkedValue ?? "" };
            for (int i = 0; i < fields.Length; i++)
            {
                var values = rows.Select(r => Utilities.SplitString(r, ReportOutput.FieldSeparator)).Where(v => i < v.Length).Select(v => v[i]).Distinct().ToList();
                filters.RemoveAll(f => string.Equals(f.FilterText, fields[i], System.StringComparison.OrdinalIgnoreCase));
                filters.Add(new Filter(pageInfo, fields[i]) { Operator = values.Count > 1 ? wrFilterOperator.OneOf : wrFilterOperator.EqualTo, Values = values });
            }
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
