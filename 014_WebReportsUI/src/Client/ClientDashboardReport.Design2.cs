using System.Collections.Generic;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Composite.Dashboard;

namespace WebReports.UI.Client
{
    /// <summary>
    /// What the designers (BaseDesignCtrl's DesignLoadCallbackData, the filter dialog's dashboard drop-down) use of
    /// the dashboard client model until ClientDashboardReport.cs joins the build: the dashboard's own settings, read
    /// in and saved back. Drop this file when ClientDashboardReport.cs compiles.
    /// </summary>
    public partial class ClientDashboardReport
    {
        public string Id;
        public string BackgroundColor;
        public bool ShowReportTitleBar;
        public string PromptAtExecution;
        public string Name;
        public string Description;
        public List<int> CustomSQLReportsToLoad;
        public int ReportLevelParametersReportToLoad = -1;

        public ClientDashboardReport() { }

        public ClientDashboardReport(PageInfo pageInfo, DashboardReport dashboardReport)
        {
            Id = dashboardReport.Id;
            ShowReportTitleBar = dashboardReport.Main.ShowReportTitleBar;
            PromptAtExecution = ClientHelper.DefaultBooleanToString(dashboardReport.Main.PromptAtExecution);
            BackgroundColor = dashboardReport.Main.BackgroundColor;
            Name = dashboardReport.Name;
            Description = dashboardReport.Description;
        }

        public DashboardReport Save(PageInfo pageInfo)
        {
            var dashboardReport = new DashboardReport(pageInfo);
            if (!string.IsNullOrWhiteSpace(Id))
                dashboardReport.Id = Id;
            dashboardReport.Name = Name;
            dashboardReport.Description = Description;
            dashboardReport.Main.ShowReportTitleBar = ShowReportTitleBar;
            dashboardReport.Main.BackgroundColor = BackgroundColor;
            dashboardReport.Main.PromptAtExecution = ClientHelper.StringToDefaultBoolean(PromptAtExecution);
            return dashboardReport;
        }
    }
}
