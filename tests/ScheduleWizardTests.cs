using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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
            File.WriteAllText(Path.Combine(root, "Reports/Sales/Customers.wr"), "<Report Name=\"Sales/Customers\" ReportType=\"Advanced\"><Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"customers.name\" /></Row></Rows><Design><Entity Name=\"customers\" /></Design></Report>");
            string fn = Path.Combine(root, "Config/WebReports.xml"), host = "127.0.0.1:" + scheduler.Port;
            File.WriteAllText(fn, File.ReadAllText(fn).Replace("<AllowRtfOutput>false", "<AllowRtfOutput>true").Replace("</General>", "<IsEnableScheduling>true</IsEnableScheduling><IsShowScheduleReports>true</IsShowScheduleReports><IsShowScheduleReportsManager>true</IsShowScheduleReportsManager>" +
                "<ScheduleManagerViewLevel>ControlPanel</ScheduleManagerViewLevel><ClientTimeZoneName>Europe/London</ClientTimeZoneName>" +
                "<IsEmailScheduledReports>true</IsEmailScheduledReports><IsEnableBatchReports>true</IsEnableBatchReports><IsAccessDataSourcesRemotely>true</IsAccessDataSourcesRemotely>" +
                "<SynchronousRemotingHost>" + host + "</SynchronousRemotingHost><ScheduleRemotingHost>" + host + "</ScheduleRemotingHost></General>")
                .Replace("</WebReportsConfig>", "<Parameters><Parameter Id=\"Quota\"><PromptText>Quota?</PromptText><Value>10</Value></Parameter>" +
                    "<Parameter Id=\"emailAddressList\"><Value>Ann &lt;ann@example.com&gt;; bob@example.com</Value></Parameter><Parameter Id=\"emailDistributionList\"><Value>Sales team</Value></Parameter></Parameters></WebReportsConfig>"));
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

    /// <summary>The wizard's finish as the client posts it: recurrence, a parameter, a filter, the recipients.</summary>
    JObject Finish(string reportData, string name, string pattern, object batch = null)
    {
        var package = JObject.FromObject(new
        {
            reportData, reportType = 0, scheduleName = name, exportType = "csv", cacheVisibility = "0", recurrencePattern = pattern,
            scheduleTime = "2030-01-07T08:30:00", onceDate = "2030-01-07T00:00:00", rangeStartDate = "2030-01-07T00:00:00", isRangeNoEnd = true,
            isDailyEveryNDays = true, dailyEveryNDays = 2, weeklyEveryNWeeks = 1, weeklyDayOfWeek = new[] { false, true, false, true, false, false, false },
            parameters = new { Values = new[] { new { Name = "Quota", Value = "75" } } },
            filters = new { FilterGridInfo = "customers.region|^|et|^|North|^|North|^|true|^|false|^|0|^|0" },
            isEmailOutput = true, emailTo = "boss@example.com; clerk@example.com", emailCc = "", emailBcc = "", emailReplyTo = "", emailSubject = "Customers", emailBody = ""
        });
        if (batch != null) package.Merge(JObject.FromObject(batch));
        return site.Call("Controls.ScheduleReportCtrl.FinishCallback", AdminSite.Obj("Controls.ScheduleReportFinishPackage", package), null);
    }

    string[] Jobs() => Directory.GetFiles(Path.Combine(scheduler.Dir, "jobs"), "*.xml").Select(File.ReadAllText).ToArray();

    [Fact]
    public void WizardSchedulesOnceDailyAndWeekly()
    {
        var wizard = Value("Controls.ScheduleReportCtrl.LoadCallback", "Sales\\Customers", false);
        string html = (string)wizard["Html"];
        foreach (string part in new[] { "ScheduleRecurrenceCtrl", "ScheduleParametersCtrl", "ScheduleFiltersCtrl", "ScheduleRecipientsCtrl", "BatchReportCtrl", "EmailTo" })
            Assert.Contains(part, html);
        foreach (string button in new[] { "PrevButton\">Previous<", "NextButton\">Next<", "CancelButton\">Cancel<", "FinishButton\">Finish<" })
            Assert.Contains("wrMenuButtonStripButton wr" + button, html); // the wizard's buttons
        Assert.Equal("10", (string)wizard["Data"]["Parameters"]["Values"].Single(v => (string)v["Name"] == "Quota")["Value"]);
        // the recipients step offers the session's distribution groups, and its picker the addresses too
        Assert.Equal("Sales team", (string)wizard["Data"]["emailDistributionGroups"].Single());
        string picker = (string)Value("Controls.EmailSelectCtrl.LoadCallback")["Html"];
        Assert.Contains("Sales team", picker);
        Assert.Contains("bob@example.com", picker);
        string reportData = (string)wizard["Data"]["reportData"];
        foreach (string pattern in new[] { "once", "daily", "weekly" })
            Assert.NotEqual(true, (bool?)Finish(reportData, "Customers " + pattern, pattern)["isError"]);

        string[] jobs = Jobs();
        Assert.Equal(3, jobs.Length);
        Assert.All(jobs, j => Assert.Contains("clerk@example.com", j));
        Assert.All(jobs, j => Assert.Contains("North", j));
        Assert.All(jobs, j => Assert.Contains("75", j));
        string grid = (string)Value("Controls.ScheduleReportManagerCtrl.LoadCallback")["Html"];
        foreach (string pattern in new[] { "once", "daily", "weekly" })
            Assert.Contains("Customers " + pattern, grid);
        Assert.Equal(3, Regex.Matches(grid, "data-jobid=").Count); // once each, the host being both the schedule and the synchronous one

        // a recurrence the wizard doesn't know is refused, and nothing is scheduled
        Assert.True((bool)Finish(reportData, "Fortnightly", "fortnightly")["isError"]);
        Assert.Equal(3, Jobs().Length);
    }

    /// <summary>Reports filled into an Excel, an rtf and a docx template, scheduled to run now (the North customers): merged as the viewer does.</summary>
    [Fact]
    public void TemplatedReportsRunMergedNow()
    {
        ReportRunsTests.WriteTemplates(site.Host.Root, "customers");
        foreach (var job in new[] { "Book|excel", "Letter|rtf", "Word|rtf" }.Select(j => j.Split('|')))
        {
            string reportData = (string)Value("Controls.ScheduleReportCtrl.LoadCallback", "Templated\\" + job[0], false)["Data"]["reportData"];
            var now = new { isImmediate = true, exportType = job[1], isEmailOutput = false };
            Assert.NotEqual(true, (bool?)Finish(reportData, job[0], "once", now)["isError"]);
        }
        for (int i = 0; i < 100 && Jobs().Count(j => j.Contains("Status=\"Completed\"")) < 3; i++)
            System.Threading.Thread.Sleep(200);
        ReportRunsTests.AssertTemplatedOutput(Path.Combine(scheduler.Dir, "output"), "Cedar");
    }

    [Fact]
    public void BatchIsScheduledReopenedAndUpdated()
    {
        string reportData = (string)Value("Controls.ScheduleReportCtrl.LoadCallback", "Sales\\Customers", false)["Data"]["reportData"];
        var batch = new { isBatchReport = true, batchEntity = "customers", batchField = "name", batchEmailTo = "lead@example.com", batchEmailCc = "", exportType = "rtf" };
        Assert.NotEqual(true, (bool?)Finish(reportData, "Customer batch", "daily", batch)["isError"]);
        string job = Jobs().Single();
        Assert.Contains("BatchFull", job);
        // the job opens again in the wizard as a batch, with its summary address
        string id = Path.GetFileNameWithoutExtension(Directory.GetFiles(Path.Combine(scheduler.Dir, "jobs")).Single());
        var edit = Value("Controls.ScheduleReportCtrl.LoadEditCallback", id, 0);
        Assert.Equal("lead@example.com;", (string)edit["Data"]["batchTo"]);
        Assert.Contains("<option selected=\"selected\" value=\"rtf\">", (string)edit["Html"]); // and its output type
        // finishing the reopened job updates it in place
        Assert.NotEqual(true, (bool?)Finish((string)edit["Data"]["reportData"], "Customer batch weekly", "weekly", new { jobId = id, hostIdx = 0 })["isError"]);
        Assert.Contains("Customer batch weekly", Jobs().Single());
    }

    [Fact]
    public void ReopenedJobShowsItsOwnParameterValue()
    {
        string reportData = (string)Value("Controls.ScheduleReportCtrl.LoadCallback", "Sales\\Customers", false)["Data"]["reportData"];
        Assert.NotEqual(true, (bool?)Finish(reportData, "Quota 75", "daily")["isError"]);
        string id = Path.GetFileNameWithoutExtension(Directory.GetFiles(Path.Combine(scheduler.Dir, "jobs")).Single());
        // another job with another value: the session's own value is now that one, the first job keeps its 75
        reportData = (string)Value("Controls.ScheduleReportCtrl.LoadCallback", "Sales\\Customers", false)["Data"]["reportData"];
        Assert.NotEqual(true, (bool?)Finish(reportData, "Quota 20", "daily", new { parameters = new { Values = new[] { new { Name = "Quota", Value = "20" } } } })["isError"]);
        var edit = Value("Controls.ScheduleReportCtrl.LoadEditCallback", id, 0);
        Assert.Equal("75", (string)edit["Data"]["Parameters"]["Values"].Single(v => (string)v["Name"] == "Quota")["Value"]);
    }

    /// <summary>A chained report scheduled through the wizard runs both its reports (each with its own filter) into one output.</summary>
    [Fact]
    public void ChainedReportScheduledNowRunsBothReports()
    {
        Func<string, object> item = region => new { ReportName = "Sales\\Customers", FilterValues = new { Values = new[] { new { Name = "customers.region", Operator = "et", Values = new[] { region }, AddFilterWhenMissing = true } } } };
        Value("Controls.ChainedDesignCtrl.SaveCallback", AdminSite.Obj("Client.ClientChainedReport", new { Id = "", Name = new { Name = "Sales\\Both" }, Description = new { Description = "" },
            FilterPrompts = new { Values = new object[0] }, ParameterPrompts = new { Values = new object[0] }, ReportItems = new[] { item("South"), item("East") },
            Options = new { ExportType = "csv", AllowExportCsv = true, ReportNoDataRenderAction = "show" } }), true);
        var wizard = Value("Controls.ScheduleReportCtrl.LoadCallback", "Sales\\Both", false)["Data"];
        var now = new { reportType = (int)wizard["reportType"], reportName = (string)wizard["reportName"], isImmediate = true, isEmailOutput = false };
        Assert.NotEqual(true, (bool?)Finish((string)wizard["reportData"], "Both now", "once", now)["isError"]);
        for (int i = 0; i < 100 && !Jobs().Any(j => j.Contains("Status=\"Completed\"")); i++)
            System.Threading.Thread.Sleep(200);
        string output = File.ReadAllText(Directory.GetFiles(Path.Combine(scheduler.Dir, "output"), "*.csv").Single());
        Assert.Equal(new[] { "Birch", "Damson" }, output.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>A report whose prompted filter the filter step leaves empty, scheduled now: the job ends in Error, its log telling why.</summary>
    [Fact]
    public void JobOfAReportThatFailsLogsTheRunsReason()
    {
        File.WriteAllText(Path.Combine(site.Host.Root, "Reports/Sales/Region.wr"), "<Report Name=\"Sales/Region\" ReportType=\"Advanced\"><Filters><Filter FilterText=\"customers.region\" " +
            "Operator=\"EqualTo\" Prompt=\"true\" /></Filters><Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"customers.name\" /></Row></Rows><Design><Entity Name=\"customers\" /></Design></Report>");
        string reportData = (string)Value("Controls.ScheduleReportCtrl.LoadCallback", "Sales\\Region", false)["Data"]["reportData"];
        var empty = new { isImmediate = true, isEmailOutput = false, filters = new { FilterGridInfo = "customers.region|^|et|^||^|customers.region|^|true|^|false|^|0|^|0" } };
        Assert.NotEqual(true, (bool?)Finish(reportData, "Region now", "once", empty)["isError"]);
        for (int i = 0; i < 100 && !Jobs().Any(j => j.Contains("Status=\"Error\"")); i++)
            System.Threading.Thread.Sleep(200);
        Assert.Contains("LastError=\"The report 'Sales\\Region' did not run: Filter on customers.region has no value.\"", Jobs().Single());
    }

    /// <summary>A report filtered on a SQL data object's column by the alias the admin gave it (as the designers' fields name it) opens in the wizard.</summary>
    [Fact]
    public void WizardShowsAFilterOnAColumnAlias()
    {
        object area = new { ColumnName = "region", Alias = "Area", DataType = "string", IsVisibleStr = "", IsFilterableStr = "", IsSortableStr = "", Source = "Physical" };
        object sql = new { Name = "clients", Alias = "Clients", Type = "sql", SourceId = 1, SQLText = "SELECT name, region FROM customers", IdString = "clients",
            SchemaAccessString = "Default", SchemaName = "", FilterDataSourceId = -1, OrigAlias = "", OrigId = "", ColumnMetaDataParcels = new { parcels = new[] { area } } };
        Value("Controls.AdminDataObjectMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminObjectParcelList", new { parcels = new[] { sql } }));
        File.WriteAllText(Path.Combine(site.Host.Root, "Reports/Sales/Area.wr"), "<Report Name=\"Sales/Area\" ReportType=\"Advanced\"><Filters><Filter FilterText=\"Clients.Area\" " +
            "Operator=\"EqualTo\" Prompt=\"true\"><Value>North</Value></Filter></Filters><Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"Clients.name\" /></Row></Rows><Design><Entity Name=\"Clients\" /></Design></Report>");
        Assert.Contains("data-name=\"Clients.Area\"", (string)Value("Controls.ScheduleReportCtrl.LoadCallback", "Sales\\Area", false)["Html"]);
    }

    /// <summary>
    /// A dashboard scheduled through the wizard: its filter tile (South) filters the customers tile, and the value the wizard's filter step
    /// gives the other tile's prompted filter (East, not its North) filters that one.
    /// </summary>
    [Fact]
    public void DashboardScheduledNowTakesItsFilterTileAndTheWizardsFilterValue()
    {
        File.WriteAllText(Path.Combine(site.Host.Root, "Reports/Sales/Region.wr"), "<Report Name=\"Sales/Region\" ReportType=\"Advanced\"><Filters><Filter FilterText=\"customers.region\" " +
            "Operator=\"EqualTo\" Prompt=\"true\"><Value>North</Value></Filter></Filters><Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"customers.name\" /></Row></Rows>" +
            "<Design><Entity Name=\"customers\" /></Design></Report>");
        Func<int, string, object> tile = (id, report) => new { Id = id, ReportName = report, Bounds = new { Width = 400, Height = 300 } };
        var south = new { Id = 3, FieldName = "customers.region", Values = new[] { "South" }, ReportTiles = new[] { 1 }, DataFormat = new { } };
        Value("Controls.DashboardDesignCtrl.SaveCallback", AdminSite.Obj("Client.ClientDashboardReport", new { Name = "Sales\\Board", Description = "", PromptAtExecution = "default",
            ParameterModels = new object[0], CanvasFormat = new { CanvasWidth = 1200 },
            Layout = new { AdvancedReportItems = new[] { tile(1, "Sales\\Customers"), tile(2, "Sales\\Region") }, FilterItems = new[] { south } } }));
        var wizard = Value("Controls.ScheduleReportCtrl.LoadCallback", "Sales\\Board", false)["Data"];
        var filters = (JObject)wizard["CompositeFilters"];
        filters["Values"].Single()["Values"] = new JArray("East");
        var now = new { reportType = (int)wizard["reportType"], reportName = (string)wizard["reportName"], isImmediate = true, isEmailOutput = false, compositeFilters = filters };
        Assert.NotEqual(true, (bool?)Finish((string)wizard["reportData"], "Board now", "once", now)["isError"]);
        for (int i = 0; i < 100 && !Jobs().Any(j => j.Contains("Status=\"Completed\"")); i++)
            System.Threading.Thread.Sleep(200);
        string output = File.ReadAllText(Directory.GetFiles(Path.Combine(scheduler.Dir, "output"), "*.csv").Single());
        Assert.Equal(new[] { "Birch", "Damson" }, output.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void FilterDropdownIsReadThroughTheSchedulerHost()
    {
        string reportData = (string)Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Customers", "html", false, true, "")["Data"]["ReportData"];
        // the dialog's two filters: the names listed are the North ones
        string filters = "customers.region|^|et|^|North|^|customers.region|^|true|^|false|^|0|^|0|*{*}*|customers.name|^|et|^||^|customers.name|^|true|^|false|^|0|^|0";
        var values = Value("Controls.ReportFiltersStandardTabCtrl.GetDropdownValuesFromReport", filters, "0|^|0", 1, "", reportData, null, true,
            AdminSite.Obj("Reports.wrReportFilterSearchMode", 0), AdminSite.Obj("Reports.DropDownValueSearchDirection", 0));
        Assert.Equal(new[] { "Alder", "Cedar" }, values["Values"].Select(v => (string)v["Value"]));
        // the host ran the dropdown report: its job is done and its output is there
        Assert.Single(Directory.GetFiles(Path.Combine(scheduler.Dir, "output"), "*.json"));
        Assert.Contains("Completed", File.ReadAllText(Directory.GetFiles(Path.Combine(scheduler.Dir, "jobs"), "*.xml").Single()));
        // the edit's mode menu: those containing "ed"
        values = Value("Controls.ReportFiltersStandardTabCtrl.GetDropdownValuesFromReport", filters, "0|^|0", 1, "ed", reportData, null, true,
            AdminSite.Obj("Reports.wrReportFilterSearchMode", 2), AdminSite.Obj("Reports.DropDownValueSearchDirection", 0));
        Assert.Equal(new[] { "Cedar" }, values["Values"].Select(v => (string)v["Value"]));
    }
}
