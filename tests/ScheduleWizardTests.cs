using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using WebReports.Tests;
using Xunit;

/// <summary>The UI site's schedule wizard and remote data source access, against a scheduler service started here.</summary>
public sealed class ScheduleWizardTests : IDisposable
{
    readonly SchedulerProcess scheduler = new SchedulerProcess();
    readonly AdminSite site;

    public ScheduleWizardTests()
    {
        site = new AdminSite(root =>
        {
            Directory.CreateDirectory(Path.Combine(root, "Reports/Sales"));
            File.WriteAllText(Path.Combine(root, "Reports/Sales/Customers.wr"), "<Report Name=\"Sales/Customers\" ReportType=\"Advanced\"><Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"customers.name\" /></Row></Rows></Report>");
            string fn = Path.Combine(root, "Config/WebReports.xml"), host = "127.0.0.1:" + scheduler.Port;
            File.WriteAllText(fn, File.ReadAllText(fn).Replace("</General>", "<IsEnableScheduling>true</IsEnableScheduling><IsShowScheduleReports>true</IsShowScheduleReports>" +
                "<IsEmailScheduledReports>true</IsEmailScheduledReports><IsEnableBatchReports>true</IsEnableBatchReports><IsAccessDataSourcesRemotely>true</IsAccessDataSourcesRemotely>" +
                "<SynchronousRemotingHost>" + host + "</SynchronousRemotingHost><ScheduleRemotingHost>" + host + "</ScheduleRemotingHost></General>"));
        });
    }

    public void Dispose()
    {
        site.Dispose();
        scheduler.Dispose();
    }

    JToken Value(string method, params object[] args)
    {
        var r = site.Call(method, args);
        Assert.False(r["isError"] != null && (bool)r["isError"], r.ToString());
        return r["value"];
    }

    [Fact]
    public void FilterDropdownIsReadThroughTheSchedulerHost()
    {
        string reportData = (string)Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Customers", "html", false, true, "")["Data"]["ReportData"];
        var values = Value("Controls.ReportFiltersStandardTabCtrl.GetDropdownValuesFromReport", "customers.name", "0", 0, "", reportData, null, true,
            AdminSite.Obj("Reports.wrReportFilterSearchMode", 0), AdminSite.Obj("Reports.DropDownValueSearchDirection", 0));
        Assert.Equal(new[] { "Alder", "Birch", "Cedar", "Damson" }, values["Values"].Select(v => (string)v["Value"]));
        // the host ran the dropdown report: its job is done and its output is there
        Assert.Single(Directory.GetFiles(Path.Combine(scheduler.Dir, "output"), "*.json"));
        Assert.Contains("Completed", File.ReadAllText(Directory.GetFiles(Path.Combine(scheduler.Dir, "jobs"), "*.xml").Single()));
    }
}
