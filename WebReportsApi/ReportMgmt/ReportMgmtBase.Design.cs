namespace WebReports.Api.ReportMgmt
{
    // The report list as the report tree and the designers' name dialog read it.
    public partial class ReportMgmtBase
    {
        /// <summary>What a report list load found: how many folders and reports it listed.</summary>
        public partial class wrReportListResult
        {
            public int FolderCount { get; set; }
            public int ReportCount { get; set; }
        }
    }
}
