using System.Collections.Generic;
using WebReports.Api.Common;
using WebReports.Api.Execute;
using WebReports.Api.Reports;

namespace WebReports.Api.Composite.Dashboard
{
    /// <summary>
    /// The run of a dashboard tile's report: html by default, with the filter and parameter values the tile and
    /// the dashboard give it (see CompositeReportUtils.ApplyValues).
    /// </summary>
    public class ExecuteReportAsDashboard : ExecuteReport
    {
        readonly PageInfo pageInfo;
        readonly Report report;

        public ExecuteReportAsDashboard(PageInfo pageInfo, Report report) : base(pageInfo, report, wrExportType.Html, false)
        {
            this.pageInfo = pageInfo;
            this.report = report;
            report.CreateExecFilters(false); // the run's filters, to which the callers add a linked dashboard's filters
        }

        /// <summary>Puts the values on the report's filters (adding the missing ones asked for); the run's filters are then those.</summary>
        public void CreateExecFilters(List<FilterValue> filterValues)
        {
            CompositeReportUtils.ApplyValues(pageInfo, report, filterValues, null);
            report.CreateExecFilters(false);
        }

        public void CreateExecParameters(List<ParameterValue> parameterValues)
        {
            CompositeReportUtils.ApplyValues(pageInfo, report, null, parameterValues);
        }

        /// <summary>Runs the report to html now and returns it; throws when the run fails.</summary>
        public string GetExecuteHtml()
        {
            ExportType = wrExportType.Html;
            TestExecute();
            return System.Text.Encoding.UTF8.GetString(GetOutputBytes());
        }
    }
}
