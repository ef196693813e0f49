using System.Xml.Linq;
using WebReports.Api.Common;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.ReportMgmt;

namespace WebReports.Api.Reports
{
    // The report object types other than the advanced report, and the access checks the designers make.
    public partial class ReportObject
    {
        /// <summary>An empty report object of the stored type (dashboard, chained, ExpressView; else an advanced report).</summary>
        internal static ReportObject Create(PageInfo pageInfo, XElement e)
        {
            switch (Enum<wrReportType>(e, "ReportType"))
            {
                case wrReportType.Dashboard: return new DashboardReport(pageInfo);
                case wrReportType.Chained: return new ChainedReport(pageInfo);
                case wrReportType.ExpressView: return new ExpressView.ExpressView(pageInfo);
                default: return new Report(pageInfo);
            }
        }

        /// <summary>The id of the composite report (dashboard, chained) this report runs in.</summary>
        public string ParentId { get; set; }

        /// <summary>The report sits in a read-only folder of the report store, or of the active role.</summary>
        public bool IsReadOnly
        {
            get { return !string.IsNullOrEmpty(Name) && ReportMgmtBase.GetObject(pageInfo).ExistReport(Name) && (ReportMgmtBase.GetObject(pageInfo).IsReadOnly(FolderName.TrimEnd(new[] { (char)47, (char)92 })) || IsRoleReadOnly); }
        }

        public bool IsEditAllowed { get { return IsRoleAllowed; } }
        public bool IsExecuteAllowed { get { return IsRoleAllowed; } }
    }
}
