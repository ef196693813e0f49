using System.Linq;
using WebReports.Api.Execute;

namespace WebReports.Api.Composite.Dashboard
{
    public partial class ExecuteReportAsDashboard : IExecution
    {
        /// <summary>
        /// Runs the tile's report with the values the dashboard's filter tiles chose (its interactive filters) as its filters:
        /// a filter on the same field takes the chosen values, else the run adds the filter to its copy of them (ApplyDynamicFilters).
        /// </summary>
        public new void Execute()
        {
            CompositeReportUtils.ApplyValues(pageInfo, report, report.DynamicFilters.Where(d => !string.IsNullOrEmpty(d.Text) && d.Values.Count > 0)
                .Select(d => new FilterValue(pageInfo) { DisplayName = d.Text, Operator = d.Operation, Values = d.Values.Select(v => new FilterValueItem { Value = v }).ToList() }).ToList(), null);
            base.Execute();
        }
    }
}
