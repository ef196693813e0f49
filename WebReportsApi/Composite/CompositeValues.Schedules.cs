using System.Collections.Generic;
using WebReports.Api.Common;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Reports;

namespace WebReports.Api.Composite
{
    // Members the schedule endpoints use on composite reports' values and prompts.
    public partial class FilterValue
    {
        [Newtonsoft.Json.JsonIgnore] public PageInfo PageInfo { get; set; }
    }

    public partial class FilterPrompt
    {
        /// <summary>Values a scheduled run takes when none is given.</summary>
        public List<string> DefaultValues { get; set; } = new List<string>();
    }

    public partial class ParameterPrompt
    {
        public string DefaultValue { get; set; }
        public string DefaultDisplayValue { get; set; }
    }
}

namespace WebReports.Api.Composite.Chained
{
    public partial class ChainedReport
    {
        public static ChainedReport Deserialize(string xml) { return ReportObject.FromXml(PageInfo.Active ?? new PageInfo(), xml) as ChainedReport; }

        /// <summary>The dashboard's report tiles as a chained report.</summary>
        public static ChainedReport LoadFromDashboard(PageInfo pageInfo, DashboardReport dashboard, bool forSchedule)
        {
            return dashboard.ChainedReport;
        }
    }
}

namespace WebReports.Api.Composite.Dashboard
{
    public partial class DashboardReport
    {
        public static DashboardReport Deserialize(string xml) { return ReportObject.FromXml(PageInfo.Active ?? new PageInfo(), xml) as DashboardReport; }

        /// <summary>The dashboard stored under name, or from its given XML.</summary>
        public static DashboardReport Load(PageInfo pageInfo, string name, bool isDesign, string xml = null)
        {
            var report = ReportObject.FromXml(pageInfo, xml ?? ReportMgmt.ReportMgmtBase.GetObject(pageInfo).GetReportXml(name)) as DashboardReport;
            if (report != null) report.Name = name;
            return report;
        }
    }
}

namespace WebReports.Api.ExpressView
{
    public partial class ExpressView
    {
        public static ExpressView Deserialize(string xml) { return ReportObject.FromXml(PageInfo.Active ?? new PageInfo(), xml) as ExpressView; }

        /// <summary>Binds the view to a session's PageInfo.</summary>
        public void UpdatePageInfo(PageInfo pageInfo) { this.pageInfo = pageInfo; }
    }
}
