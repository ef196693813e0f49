using System;
using WebReports.Api.Common;

namespace WebReports.Api.ReportMgmt
{
    // The plug-in hook of the report store (GetObject asks it first).
    public partial class ReportMgmtBase
    {
        /// <summary>
        /// The store of a plug-in assembly when the report path (reportPath, else General.ReportPath)
        /// names one: an assembly file, "Tordarix.ReportFolderManagement.dll"; else null.
        /// </summary>
        public static ReportMgmtBase GetAssemblyObject(PageInfo pageInfo, string reportPath)
        {
            string path = (string.IsNullOrWhiteSpace(reportPath) ? pageInfo.SetupData.General.ReportPath : reportPath) ?? "";
            return path.Trim().EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? new ReportMgmtAssembly(pageInfo, path.Trim()) : null;
        }
    }
}
