using System.Linq;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    public partial class ExecuteReport
    {
        /// <summary>
        /// The report's dynamic (dock) filters with chosen values filter the run: each replaces the operator and values of
        /// the run's filter on its field (in the run's copy of the filters), or is added; several values are one of them, a range slider's two its range.
        /// </summary>
        void ApplyDynamicFilters()
        {
            var chosen = report.DynamicFilters.Where(d => !string.IsNullOrEmpty(d.Text) && d.Values.Count > 0).ToList();
            if (chosen.Count == 0) return;
            // the run's own copy: the report keeps its filters for the next run (other dock values or none)
            var filters = new ReportFilterCollection();
            filters.AddRange((report.ExecFilters ?? report.Filters).Select(f => Filter.FromXml(pageInfo, f.ToXml())));
            report.ExecFilters = filters;
            foreach (var d in chosen)
            {
                var filter = filters.FirstOrDefault(f => string.Equals(f.FilterText, d.Text, System.StringComparison.OrdinalIgnoreCase));
                if (filter == null)
                {
                    var column = d.Text.StartsWith("=") ? null : pageInfo.SetupData.Entities.GetColumn(d.Text, false);
                    filter = new Filter(pageInfo, d.Text) { DataType = column == null ? (int)Common.wrDataType.String : (int)Composite.CompositeReportUtils.FilterDataType(column.DataTypeEnum) };
                    filters.AddAnded(filter);
                }
                filter.Operator = d.FilterType == wrFilterType.RangeSlider && d.Values.Count == 2 ? wrFilterOperator.Between
                    : d.Values.Count > 1 && d.Operation == wrFilterOperator.EqualTo ? wrFilterOperator.OneOf : d.Operation;
                filter.Values = d.Values.ToList();
            }
        }
    }
}
