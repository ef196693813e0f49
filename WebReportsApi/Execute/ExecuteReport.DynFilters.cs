using System.Linq;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    public partial class ExecuteReport
    {
        /// <summary>
        /// The report's dynamic (dock) filters with chosen values filter the run: each replaces the operator and values of
        /// the run's filter on its field, or is added; several values are one of them, a range slider's two its range.
        /// </summary>
        void ApplyDynamicFilters()
        {
            foreach (var d in report.DynamicFilters.Where(d => !string.IsNullOrEmpty(d.Text) && d.Values.Count > 0))
            {
                var filters = report.ExecFilters ?? report.Filters;
                var filter = filters.FirstOrDefault(f => string.Equals(f.FilterText, d.Text, System.StringComparison.OrdinalIgnoreCase));
                if (filter == null) filters.Add(filter = new Filter(pageInfo, d.Text));
                filter.Operator = d.FilterType == wrFilterType.RangeSlider && d.Values.Count == 2 ? wrFilterOperator.Between
                    : d.Values.Count > 1 && d.Operation == wrFilterOperator.EqualTo ? wrFilterOperator.OneOf : d.Operation;
                filter.Values = d.Values.ToList();
            }
        }
    }
}
