using System.Data;
using WebReports.Api.Composite;
using WebReports.Api.Reports;

namespace WebReports.Api.Scheduler
{
    /// <summary>What a parameter's dropdown asks of a remote data source read: its display column and the value searched.</summary>
    public class ParameterDropdownContent
    {
        public string displayColumnName;
        public string parameterName;
        public string parameterValue;
        /// <summary>Looks a display value up (one row) rather than listing values.</summary>
        public bool lookupValue;
        public bool isInitial;
    }

    public partial class ReportScheduler
    {
        public DataTable GetFilterDropdownData(string field, string value, DataType dataType, ReportFilterCollection filters, DropDownValueSearchDirection direction, ParameterDropdownContent content)
        {
            return GetParameterDropdownData(field, value, (int)CompositeReportUtils.FilterDataType(dataType), filters, direction, content);
        }
    }
}
