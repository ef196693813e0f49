using System.Collections.Generic;

namespace WebReports.Api.Reports
{
    // Members the REST sessions read on a report object.
    public partial class ReportObject
    {
        /// <summary>The folder part of Name with its trailing "/" ("" at the root).</summary>
        public string FolderName
        {
            get { return Name == null ? "" : Name.Substring(0, Name.LastIndexOfAny(new[] { '\\', '/' }) + 1); }
        }

        public bool AllowOutputHtml { get; set; } = true;
        public bool AllowOutputPdf { get; set; } = true;
        public bool AllowOutputRtf { get; set; } = true;
        public bool AllowOutputExcel { get; set; } = true;
        public bool AllowOutputCsv { get; set; } = true;

        /// <summary>A report's validation errors; other report objects have none.</summary>
        public List<ReportValidationError> ValidationErrors
        {
            get { var report = this as Report; return report != null ? report.ValidationErrors : new List<ReportValidationError>(); }
        }
    }
}
