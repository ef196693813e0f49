using System.Collections.Generic;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.Composite.Dashboard
{
    /// <summary>A report shown in a dashboard, with the filter and parameter values the dashboard gives it.</summary>
    public partial class DashboardReportItem
    {
        public string ReportName { get; set; }
        public ReportFilterCollection Filters { get; set; } = new ReportFilterCollection();
        public ParameterCollection Parameters { get; set; } = new ParameterCollection();

        /// <summary>Sets the operator and values of the item's filter on filterName, adding the filter when there is none.</summary>
        public void SetFilterValue(string filterName, wrFilterOperator op, List<string> values, PageInfo pageInfo)
        {
            Filter filter = Filters.Find(f => f.FilterText == filterName);
            if (filter == null)
                Filters.Add(filter = new Filter(pageInfo, filterName));
            filter.Operator = op;
            filter.Values = values;
        }

        public void SetParameterValue(string parameterName, string value)
        {
            Parameter parameter = Parameters.GetParameter(parameterName) ?? Parameters.NewParameter(parameterName);
            parameter.Value = value;
        }
    }

    public partial class DashboardLayout
    {
        public List<DashboardReportItem> AdvancedReportItems { get; set; } = new List<DashboardReportItem>();
    }

    /// <summary>A dashboard: a layout of report items.</summary>
    public partial class DashboardReport : ReportObject
    {
        public DashboardReport(PageInfo pageInfo) : base(pageInfo) { }

        public DashboardLayout Layout { get; set; } = new DashboardLayout();
    }
}
