using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.Composite
{
    /// <summary>Applies the filter and parameter values a composite report gives a child report.</summary>
    public static partial class CompositeReportUtils
    {
        /// <summary>The type a filter compares a column's values as (the column types by name; wider ones to their kind).</summary>
        internal static wrDataType FilterDataType(DataType type)
        {
            switch (type)
            {
                case DataType.Int64: return wrDataType.Integer;
                case DataType.Double: return wrDataType.Float;
                case DataType.Currency: return wrDataType.Decimal;
                case DataType.Uuid: return wrDataType.Guid;
                default:
                    wrDataType t;
                    return System.Enum.TryParse(type.ToString(), out t) ? t : wrDataType.String;
            }
        }

        /// <summary>
        /// Each filter value replaces the values and operator of the report filter on its field (the one at
        /// ReportFilterIndex when given); a value for a field the report does not filter on is added as a new
        /// filter only when AddFilterWhenMissing is set. Parameter values go to the session's parameters.
        /// </summary>
        public static void ApplyValues(PageInfo pageInfo, Report report, List<FilterValue> filterValues, List<ParameterValue> parameterValues)
        {
            // assigned or not: the schedule wizard's and REST's values are the unassigned ones (ScheduleReportSupport.UpdateChainedReportFilters)
            foreach (var value in filterValues ?? new List<FilterValue>())
            {
                Filter filter = value.ReportFilterIndex >= 0 && value.ReportFilterIndex < report.Filters.Count
                    ? report.Filters[value.ReportFilterIndex]
                    : report.Filters.FirstOrDefault(f => string.Equals(f.FilterText, value.DisplayName, System.StringComparison.OrdinalIgnoreCase));
                if (filter == null)
                {
                    if (!value.AddFilterWhenMissing) continue;
                    var column = value.DisplayName.StartsWith("=") ? null : pageInfo.SetupData.Entities.GetColumn(value.DisplayName, false);
                    filter = new Filter(pageInfo, value.DisplayName) { DataType = column == null ? (int)wrDataType.String : (int)FilterDataType(column.DataTypeEnum) };
                    report.Filters.AddAnded(filter);
                }
                filter.Operator = value.Operator;
                filter.Values = value.Values.Select(v => v.Value ?? "").ToList();
            }
            foreach (var value in parameterValues ?? new List<ParameterValue>())
            {
                if (string.IsNullOrEmpty(value.Name)) continue;
                var parameter = pageInfo.SetupData.Parameters.GetParameter(value.Name, true);
                if (parameter != null) parameter.Value = value.Value;
            }
        }
    }
}
