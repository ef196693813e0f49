using System.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    /// <summary>The validation error kinds the designer's save checks by name, as ReportErrorType values.</summary>
    public static class ReportValidationErrorType
    {
        /// <summary>Merged cell ranges that overlap or leave the layout.</summary>
        public const ReportErrorType MergedCellRangesInvalid = (ReportErrorType)100;
    }

    /// <summary>In the ETL designer a layout column carries the data type it loads into instead of a label.</summary>
    public partial class ColumnEtlMetadata
    {
        public ColumnEtlMetadata(string dataTypeId) { DataTypeId = string.IsNullOrEmpty(dataTypeId) ? null : dataTypeId; }
        public string DataTypeId { get; set; }
    }

    public partial class Column
    {
        public ColumnEtlMetadata EtlMetadata { get; set; }
    }

    public partial class Report
    {
        /// <summary>
        /// ETL layouts: every column must name the data type it loads into. A column without one raises messageKey
        /// (a question the user may answer to save anyway when isQuestion) when throwOnError.
        /// </summary>
        public bool ValidateEtl(bool throwOnError, string messageKey, bool isQuestion, bool checkTypes)
        {
            bool valid = !checkTypes || Columns.All(c => c.EtlMetadata != null && c.EtlMetadata.DataTypeId != null);
            if (!valid && throwOnError)
                throw new WrUserMessage(messageKey, isQuestion);
            return valid;
        }
    }
}
