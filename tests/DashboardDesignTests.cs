using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using WebReports.Tests;
using Xunit;

/// <summary>The UI site with the seed's PostgreSQL source (Customers, Orders and their join) and two stored reports on it.</summary>
public sealed class DashSite : ExecSite
{
    public DashSite() : base(root =>
    {
        string ws = File.ReadAllText(Path.Combine(SiteHost.Repo, "sites/WebServiceApi/Config/WebReports.xml"));
        string fn = Path.Combine(root, "Config/WebReports.xml");
        File.WriteAllText(fn, File.ReadAllText(fn).Replace("</WebReportsConfig>", ws.Substring(ws.IndexOf("<DataSources>"))));
        Func<string, string, string, string> report = (name, a, b) => "<Report Name=\"" + name + "\" Id=\"" + name.Substring(6) + "\" ReportType=\"Advanced\" ExportType=\"Html\"><Sorts><Sort SortText=\"" + a + "\" AscendingFlag=\"true\" /></Sorts><Rows><Row SectionType=\"Detail\">"
            + "<Cell Type=\"Data\" Text=\"" + a + "\" /><Cell Type=\"Data\" Text=\"" + b + "\" /></Row></Rows></Report>";
        File.WriteAllText(Path.Combine(root, "Reports/Sales/Customers.wr"), report("Sales/Customers", "Customers.name", "Customers.region"));
        File.WriteAllText(Path.Combine(root, "Reports/Sales/Orders.wr"), report("Sales/Orders", "Orders.id", "Orders.amount"));
    }) { }

    /// <summary>The session the calls use: the first page's, or (when set) another page's.</summary>
    public string Session;

    /// <summary>An AJAX call as the client posts it: objects as {"className", JSON text} (see Wrap), plain values as they are.</summary>
    public new JToken Call(string classAndMethod, params object[] args)
    {
        var list = new JArray(args.Select(a => a is JObject o && o["className"] != null ? o : new JObject { ["value"] = a == null ? JValue.CreateNull() : JToken.FromObject(a) }));
        list.Add(new JObject { ["className"] = "Settings", ["value"] = new JObject { ["SessionNum"] = Session ?? SessionNum, ["Language"] = "en-us", ["ShowErrorDetail"] = true }.ToString() });
        return JToken.Parse(Send(classAndMethod + ".ajax", "application/json", System.Text.Encoding.UTF8.GetBytes(new JObject { ["args"] = list }.ToString()), out _));
    }

    /// <summary>An AJAX call's value; an answer with isError fails the test with its message.</summary>
    public JToken Value(string method, params object[] args)
    {
        var r = Call(method, args);
        Assert.False(r["isError"] != null && (bool)r["isError"], method + ": " + r);
        return r["value"];
    }

    /// <summary>Waits for a run and gives its first html page's cell texts.</summary>
    public string Cells(string executionId)
    {
        string tempPath = WebReports.Api.Common.SymmetricCryptography.EncryptData("", false);
        for (int i = 0; i < 60 && (bool)Value("Callbacks.Execute.GetStatus", tempPath, executionId, true)["isExecuting"]; i++) System.Threading.Thread.Sleep(300);
        return string.Join(" ", Regex.Matches((string)Value("Controls.HtmlViewer.GetPage", executionId, 1)["Html"], "<td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value));
    }
}

/// <summary>The dashboard and chained designers and viewers over AJAX, as the client posts them.</summary>
public class DashboardDesignTests : IClassFixture<DashSite>
{
    readonly DashSite site;
    public DashboardDesignTests(DashSite site) { this.site = site; }

    static JObject Tile(int id, string report) => new JObject { ["Id"] = id, ["ReportName"] = report, ["Bounds"] = new JObject { ["X"] = id * 10, ["Width"] = 400, ["Height"] = 300 } };

    static readonly JObject Chart = new JObject { ["Id"] = 3, ["ChartType"] = "column", ["Format"] = new JObject { ["Title"] = "Sales by region" },
        ["DataLabels"] = new JArray(new JObject { ["FieldText"] = "Customers.region" }),
        ["DataValues"] = new JArray(new JObject { ["FieldText"] = "Orders.amount", ["AggType"] = 1, ["SeriesName"] = "Total" }) };

    [Fact]
    public void DashboardIsBuiltSavedReopenedAndRun()
    {
        // the filter tile's field list
        var fields = site.Value("Controls.DashboardDesignCtrl.GetFilterFieldsAndJoins", Strings("Customers"), Strings("Sales\\Customers"), true);
        Assert.Contains("region", fields["DataFields"].Select(f => (string)f["FieldName"]));
        Assert.NotEmpty(fields["Joins"]);

        var dash = new JObject { ["Name"] = "Sales\\Overview", ["Description"] = "two reports, a chart, a filter", ["PromptAtExecution"] = "default", ["ParameterModels"] = new JArray(),
            ["CanvasFormat"] = new JObject { ["CanvasWidth"] = 1200 },
            ["Layout"] = new JObject { ["AdvancedReportItems"] = new JArray(Tile(1, "Sales\\Customers"), Tile(2, "Sales\\Orders")), ["VisualizationItems"] = new JArray(Chart),
                ["FilterItems"] = new JArray(new JObject { ["Id"] = 4, ["FieldName"] = "Customers.region", ["Values"] = new JArray("North"), ["ReportTiles"] = new JArray(1, 3), ["DataFormat"] = new JObject() }) } };
        // the designer opens on a new dashboard with the canvas, tile and pane controls of its code-behind
        Assert.Contains("id=\"wr1_DashboardCanvasWidthEdit_NumericEditContainer\"", (string)site.Value("Controls.DashboardDesignCtrl.NewReportCallback")["Html"]);
        var saved = site.Value("Controls.DashboardDesignCtrl.SaveCallback", Wrap("ClientDashboardReport", dash));
        Assert.Contains("Overview", saved.ToString());
        string xml = File.ReadAllText(Path.Combine(site.Host.Root, "Reports/Sales/Overview.wr"));
        Assert.Contains("Sales\\\\Orders", xml);

        // the chart tile runs first thing in a new page's session, and in the designer's session once the dashboard is reopened
        Func<string, object[], string> run = (m, a) => site.Cells((string)site.Value("Callbacks.Execute." + m, a)["ExecutionId"]);
        var chart = new object[] { Wrap("ClientDashboardVisualizationItem", Chart), 300, 400, null, null, false };
        site.Session = Regex.Match(site.Send("LanvalinHome.aspx", null, null, out _), "data-sessionnum=\"([^\"]+)\"").Groups[1].Value;
        Assert.EndsWith("Total East 99.99 North 72.50 South 5.25", run("StartExecuteDashboardVisualization", chart));
        site.Session = null;

        // reopened in the designer; opened in the viewer (from the tree, and as the designer runs it): the stored report tiles, in order
        var reopened = site.Value("Controls.DashboardDesignCtrl.LoadExecuteCallback", "Sales\\Overview", null, false, "", false, "html");
        Assert.EndsWith("Total East 99.99 North 72.50 South 5.25", run("StartExecuteDashboardVisualization", chart));
        Assert.Contains("DashboardCanvasWidthEdit", (string)reopened["Html"]);
        Assert.Equal(2, reopened["Data"]["report"]["Layout"]["AdvancedReportItems"].Count());
        foreach (var viewer in new[] { site.Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Overview", "html", false, true, ""),
            site.Value("Controls.DashboardExecuteCtrl.LoadCallback", Wrap("ClientDashboardReport", dash), "html", "") })
        {
            Assert.Contains("_DashboardDesignCtrl_DashboardCanvasWidthEdit", (string)viewer["Html"]);
            Assert.Equal(new[] { "Customers", "Orders" }, viewer["Data"]["ReportIds"].Select(i => (string)i));
            Assert.Equal("Customers.region", (string)viewer["Data"]["Report"]["Layout"]["FilterItems"].Single()["FieldName"]);
        }
        Assert.Equal(2, site.Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Overview", "csv", false, true, "")["Data"]["ReportIds"].Count()); // as its chained report
        // the viewer runs the tiles, the filter tile's value (North) applied to the customers tile and the chart
        var north = new JObject { ["Filters"] = new JArray(new JObject { ["Id"] = "4", ["Text"] = "Customers.region", ["Type"] = "multichoice", ["SortDirection"] = "ascending", ["Format"] = new JObject(), ["Operator"] = "et", ["Values"] = new JArray("North") }) };
        Assert.Equal("Alder North Cedar North", run("StartExecuteDashboardReport", new object[] { Wrap("ClientDashboardAdvancedReportItem", Tile(1, "Sales\\Customers")), null, null, Wrap("ClientDashboardExternalFilters", north), null, false, null }));
        Assert.Equal(6, run("StartExecuteDashboardReport", new object[] { Wrap("ClientDashboardAdvancedReportItem", Tile(2, "Sales\\Orders")), null, null, null, null, false, null }).Split(' ').Length / 2);
        Assert.EndsWith("Total North 72.50", run("StartExecuteDashboardVisualization", new object[] { Wrap("ClientDashboardVisualizationItem", Chart), 300, 400, Wrap("ClientDashboardExternalFilters", north), null, false }));
        // a chart tile without fields is refused with a message
        Assert.Equal("DashboardVisualizationNoDataMsg", (string)site.Call("Callbacks.Execute.StartExecuteDashboardVisualization", Wrap("ClientDashboardVisualizationItem", new JObject { ["Id"] = 9, ["Format"] = new JObject() }), 300, 400, null, null, false)["messageText"]);
    }

    [Fact]
    public void ChainedReportOfTwoReportsIsSavedAndRun()
    {
        // the designer opens on a new chained report with its info, reports and options tabs
        Assert.Contains("Select reports to include in the output.", (string)site.Value("Controls.ChainedDesignCtrl.NewReportCallback", "Sales")["Html"]);
        var item = new Func<string, JObject, JObject>((report, filter) => new JObject { ["ReportName"] = report,
            ["FilterValues"] = new JObject { ["Values"] = filter == null ? new JArray() : new JArray(filter) } });
        var chained = new JObject { ["Id"] = "", ["Name"] = new JObject { ["Name"] = "Sales\\Both" }, ["Description"] = new JObject { ["Description"] = "customers, then orders" },
            ["FilterPrompts"] = new JObject { ["Values"] = new JArray() }, ["ParameterPrompts"] = new JObject { ["Values"] = new JArray() },
            ["ReportItems"] = new JArray(item("Sales\\Customers", new JObject { ["Name"] = "Customers.region", ["Operator"] = "et", ["Values"] = new JArray("South"), ["AddFilterWhenMissing"] = true }), item("Sales\\Orders", null)),
            ["Options"] = new JObject { ["ExportType"] = "csv", ["AllowExportCsv"] = true, ["ReportNoDataRenderAction"] = "show", ["PageBreak"] = true } };
        var saved = site.Value("Controls.ChainedDesignCtrl.SaveCallback", Wrap("ClientChainedReport", chained), true);
        Assert.True((bool)saved["didSaveOccur"]);
        Assert.True(File.Exists(Path.Combine(site.Host.Root, "Reports/Sales/Both.wr")));

        // reopened in the designer, and by the viewer with its two reports
        var reopened = site.Value("Client.BaseDesignCtrl.LoadCallback", "Sales\\Both", false, "", false)["Data"]["report"];
        Assert.Equal(new[] { "Sales\\Customers", "Sales\\Orders" }, reopened["ReportItems"].Select(i => (string)i["ReportName"]));
        Assert.Equal("South", (string)reopened["ReportItems"][0]["FilterValues"]["Values"][0]["Values"][0]);
        Assert.Equal("customers, then orders", (string)reopened["Description"]["Description"]);
        Assert.Equal(2, site.Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Both", "csv", false, true, "")["Data"]["ReportIds"].Count());
        string id = (string)site.Value("Callbacks.Execute.StartExecuteChained", Wrap("ClientChainedReport", chained), "csv", "", null)["ExecutionId"];
        string tempPath = WebReports.Api.Common.SymmetricCryptography.EncryptData("", false);
        for (int i = 0; i < 60 && (bool)site.Value("Callbacks.Execute.GetStatus", tempPath, id, true)["isExecuting"]; i++) System.Threading.Thread.Sleep(300);
        string csv = site.Send("ExecuteExport.aspx?eid=" + id + "&l=en-us&bt=Chrome", null, null, out _);
        Assert.Equal(new[] { "Birch,South", "1,10.50", "2,20.00", "3,5.25", "4,40.00", "5,2.00", "6,99.99" }, csv.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
    }

    static JObject Strings(params string[] values) => new JObject { ["className"] = "string", ["isArray"] = true, ["value"] = new JArray(values).ToString() };

    static JObject Wrap(string className, JObject value) => new JObject { ["className"] = "Client." + className, ["value"] = value.ToString() };
}
