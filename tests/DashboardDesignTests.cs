using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using WebReports.Tests;
using Xunit;

/// <summary>The UI site with the seed's PostgreSQL source (Customers, Orders and their join) and two stored reports on it.</summary>
public class DashSite : ExecSite
{
    public DashSite() : this(null) { }

    protected DashSite(Action<string> prepare) : base(root =>
    {
        string ws = File.ReadAllText(Path.Combine(SiteHost.Repo, "sites/WebServiceApi/Config/WebReports.xml"));
        string fn = Path.Combine(root, "Config/WebReports.xml");
        File.WriteAllText(fn, File.ReadAllText(fn).Replace("</WebReportsConfig>", ws.Substring(ws.IndexOf("<DataSources>"))));
        Func<string, string, string, string> report = (name, a, b) => "<Report Name=\"" + name + "\" Id=\"" + name.Substring(6) + "\" ReportType=\"Advanced\" ExportType=\"Html\"><Sorts><Sort SortText=\"" + a + "\" AscendingFlag=\"true\" /></Sorts>"
            + "<Design><Entity Name=\"" + name.Substring(6) + "\" /></Design><Rows><Row SectionType=\"Detail\">"
            + "<Cell Type=\"Data\" Text=\"" + a + "\" /><Cell Type=\"Data\" Text=\"" + b + "\" /></Row></Rows></Report>";
        File.WriteAllText(Path.Combine(root, "Reports/Sales/Customers.wr"), report("Sales/Customers", "Customers.name", "Customers.region"));
        File.WriteAllText(Path.Combine(root, "Reports/Sales/Orders.wr"), report("Sales/Orders", "Orders.id", "Orders.amount"));
        prepare?.Invoke(root);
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

        // the ExpressView tiles' view: stored (tile 8), and a tile's own (9)
        var view = new JObject { ["Id"] = "amounts", ["Name"] = "Sales\\Amounts", ["Description"] = "", ["ExportType"] = "html",
            ["IncludeDetailRows"] = true, ["Columns"] = new JArray(new JObject { ["ColumnText"] = "Orders.amount" }), ["GroupByFields"] = new JArray(), ["Sorts"] = new JArray(), ["AllFilters"] = new JArray(), ["AnyFilters"] = new JArray(),
            ["TopNFilter"] = new JObject { ["Direction"] = "Top" }, ["Formatting"] = new JObject(), ["DataFormatting"] = new JObject(), ["ExportSettings"] = new JObject() };
        var dash = new JObject { ["Name"] = "Sales\\Overview", ["Description"] = "two reports, a chart, a filter", ["PromptAtExecution"] = "default", ["ParameterModels"] = new JArray(),
            ["CanvasFormat"] = new JObject { ["CanvasWidth"] = 1200 },
            ["Layout"] = new JObject { ["AdvancedReportItems"] = new JArray(Tile(1, "Sales\\Customers"), Tile(2, "Sales\\Orders")), ["VisualizationItems"] = new JArray(Chart),
                ["ExpressViewItems"] = new JArray(new JObject { ["Id"] = 8, ["ReportName"] = "Sales\\Amounts" }, new JObject { ["Id"] = 9, ["ExpressView"] = view }),
                ["FilterItems"] = new JArray(new JObject { ["Id"] = 4, ["FieldName"] = "Customers.region", ["Values"] = new JArray("South", "East"), ["ReportTiles"] = new JArray(1, 3, 8, 9), ["DataFormat"] = new JObject() }),
                ["UrlItems"] = new JArray(new JObject { ["Id"] = 6, ["Url"] = "https://example.org/status", ["Bounds"] = new JObject { ["Width"] = 400, ["Height"] = 300 } }) } };
        // the designer opens on a new dashboard with the canvas, tile and pane controls of its code-behind
        Assert.Contains("id=\"wr1_DashboardCanvasWidthEdit_NumericEditContainer\"", (string)site.Value("Controls.DashboardDesignCtrl.NewReportCallback")["Html"]);
        // its web page tile's and filter tile's dialogs: the url box; the filter's options over the columns common to the chosen report and
        // visualization (the code-behind's lists), a selection with none in common being refused, and the reports grid
        Assert.Contains("_DashboardUrlOptionsUrl\" type=\"text\"", (string)site.Value("Controls.DashboardUrlOptionsDialog.LoadCallback")["Html"]);
        Func<string, JObject> reports = name => Wrap("ClientReportIdentifierList", new JObject { ["ReportIdentifiers"] = new JArray(new JObject { ["FullReportName"] = name, ["UdfData"] = "" }) });
        var regionViz = Wrap("ClientVisualizationCollection", new JObject { ["Visualizations"] = new JArray(new JObject { ["WidgetName"] = "TabularReport", ["Filters"] = new JArray(),
            ["Columns"] = new JArray(new JObject { ["DataObjectName"] = "customers", ["FieldName"] = "region", ["AggregateType"] = "", ["GroupBy"] = true }) }) });
        var filterOptions = site.Value("Controls.DashboardFilterOptionsDialog.LoadCallback", reports("Sales\\Customers"), regionViz);
        Assert.Equal("Customers", (string)filterOptions["Data"].Single());
        foreach (var part in new[] { "<option value=\"Customers.region\"", "<option value=\"rangeslider\">", "<option value=\"descending\">", "data-langid=\"DashboardFilterOptionsReportsIsControlledText\"" })
            Assert.Contains(part, (string)filterOptions["Html"]);
        Assert.False((bool)site.Value("Controls.DashboardFilterOptionsCtrl.IsValid", reports("Sales\\Orders"), regionViz));
        // the ExpressView tile's stored view
        site.Value("Controls.ExpressViewDesignCtrl.SaveCallback", Wrap("ClientExpressView", view));
        var saved = site.Value("Controls.DashboardDesignCtrl.SaveCallback", Wrap("ClientDashboardReport", dash));
        Assert.Contains("Overview", saved.ToString());
        Assert.Equal("two reports, a chart, a filter", (string)saved["reportInfo"]["Description"]); // the report info's description is the dashboard's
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
        // there too, the visualization editor's table over both data objects is drawn at once with sample data, as the new report's client report
        var suggestion = new JObject { ["WidgetName"] = "TabularReport", ["WidgetParcel"] = new JObject { ["Id"] = 1, ["Name"] = "Chart", ["data"] = "{}" },
            ["Filters"] = new JArray(new JObject { ["FilterText"] = "customers.region", ["Operator"] = "Equal", ["AndFlag"] = true, ["Values"] = new JArray("North") }),
            ["Columns"] = new JArray(new JObject { ["DataObjectName"] = "customers", ["FieldName"] = "region", ["AggregateType"] = "None", ["GroupBy"] = true },
                new JObject { ["DataObjectName"] = "orders", ["FieldName"] = "amount", ["AggregateType"] = "Sum", ["GroupBy"] = false }) };
        var sample = site.Value("Callbacks.VisualizationCallbacks.GetSampleWidgetInfoCallback", Wrap("ClientSuggestion", suggestion), true);
        Assert.Equal(new[] { "Customers", "Orders" }, sample["WidgetParcel"]["data"]["Report"]["Categories"]["Categories"].Select(c => (string)c["Name"]));
        Assert.EndsWith("Total East 99.99 North 72.50 South 5.25", run("StartExecuteDashboardVisualization", chart));
        // and its chart runs with its own filter
        suggestion["WidgetName"] = "Chart";
        var info = site.Value("Callbacks.VisualizationCallbacks.GetWidgetExecutionCallback", Wrap("ClientSuggestion", suggestion), "Sales\\Overview", null, "7");
        site.Cells((string)info["ExecutionId"]);
        var widget = site.Value("Callbacks.VisualizationCallbacks.GetWidgetFromExecutionCallback", new JObject { ["className"] = "Callbacks.WidgetExecutionInfo", ["value"] = info.ToString() });
        Assert.Equal("North", (string)widget["WidgetParcel"]["data"]["categories"].Single());
        Assert.Contains("DashboardCanvasWidthEdit", (string)reopened["Html"]);
        Assert.Equal(2, reopened["Data"]["report"]["Layout"]["AdvancedReportItems"].Count());
        Assert.Equal("https://example.org/status", (string)reopened["Data"]["report"]["Layout"]["UrlItems"].Single()["Url"]);
        foreach (var viewer in new[] { site.Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Overview", "html", false, true, ""),
            site.Value("Controls.DashboardExecuteCtrl.LoadCallback", Wrap("ClientDashboardReport", dash), "html", "") })
        {
            Assert.Contains("_DashboardDesignCtrl_DashboardCanvasWidthEdit", (string)viewer["Html"]);
            Assert.Equal(new[] { "Customers", "Orders", "amounts" }, viewer["Data"]["ReportIds"].Select(i => (string)i)); // the report tiles', then the ExpressView tile's
            Assert.Equal("Customers.region", (string)viewer["Data"]["Report"]["Layout"]["FilterItems"].Single()["FieldName"]);
        }
        var ids = site.Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Overview", "csv", false, true, "")["Data"]["ReportIds"].Select(i => (string)i);
        Assert.Equal(new[] { "Customers", "Orders", "amounts", "amounts" }, ids); // as its chained report, the ExpressView tiles' last
        // whose run (the viewer's, as the scheduler's) takes both values of the filter tile on the customers and ExpressView tiles
        var chained = (JObject)site.Value("Client.BaseExecuteCtrl.DashboardAsChainedLoadCallback", "Sales\\Overview", "csv", false, true, null, "")["Data"]["Report"];
        string id = (string)site.Value("Callbacks.Execute.StartExecuteChained", Wrap("ClientChainedReport", chained), "csv", "", null)["ExecutionId"];
        string tempPath = WebReports.Api.Common.SymmetricCryptography.EncryptData("", false);
        for (int i = 0; i < 60 && (bool)site.Value("Callbacks.Execute.GetStatus", tempPath, id, true)["isExecuting"]; i++) System.Threading.Thread.Sleep(300);
        string csv = File.ReadAllText(Directory.GetFiles(Path.Combine(site.Host.Root, "Temp"), id + ".*").Single());
        Assert.Equal("Birch,South|Damson,East|1,10.50|2,20.00|3,5.25|4,40.00|5,2.00|6,99.99|amount|5.25|99.99|amount|5.25|99.99",
            string.Join("|", csv.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)));
        // the viewer runs the tiles, the filter tile's value (North) applied to the customers tile and the chart
        var north = new JObject { ["Filters"] = new JArray(new JObject { ["Id"] = "4", ["Text"] = "Customers.region", ["Type"] = "multichoice", ["SortDirection"] = "ascending", ["Format"] = new JObject(), ["Operator"] = "et", ["Values"] = new JArray("North") }) };
        Assert.Equal("Alder North Cedar North", run("StartExecuteDashboardReport", new object[] { Wrap("ClientDashboardAdvancedReportItem", Tile(1, "Sales\\Customers")), null, null, Wrap("ClientDashboardExternalFilters", north), null, false, null }));
        Assert.Equal(6, run("StartExecuteDashboardReport", new object[] { Wrap("ClientDashboardAdvancedReportItem", Tile(2, "Sales\\Orders")), null, null, null, null, false, null }).Split(' ').Length / 2);
        Assert.EndsWith("Total North 72.50", run("StartExecuteDashboardVisualization", new object[] { Wrap("ClientDashboardVisualizationItem", Chart), 300, 400, Wrap("ClientDashboardExternalFilters", north), null, false }));
        // a tile whose report is gone, and a chart tile without fields, are refused with a message
        Assert.Equal("ReportNotFoundMsg", (string)site.Call("Callbacks.Execute.StartExecuteDashboardReport", Wrap("ClientDashboardAdvancedReportItem", Tile(5, "Sales\\Gone")), null, null, null, null, false, null)["messageText"]);
        Assert.Equal("DashboardVisualizationNoDataMsg", (string)site.Call("Callbacks.Execute.StartExecuteDashboardVisualization", Wrap("ClientDashboardVisualizationItem", new JObject { ["Id"] = 9, ["Format"] = new JObject() }), 300, 400, null, null, false)["messageText"]);
    }

    [Fact]
    public void ChainedReportOfTwoReportsIsSavedAndRun()
    {
        // the designer opens on a new chained report with its info, reports and options tabs
        Assert.Contains("Select reports to include in the output.", (string)site.Value("Controls.ChainedDesignCtrl.NewReportCallback", "Sales")["Html"]);
        // a child report's options dialog: the filter and parameter prompt grids and the edit control their value cells copy
        string options = (string)site.Value("Controls.ChainedReportOptionsDialog.LoadCallback", Wrap("ClientChainedReportItem", new JObject { ["ReportName"] = "Sales\\Customers" }))["Html"];
        foreach (var part in new[] { "_CompositeReportFilterPromptsCtrl_ReportFiltersGrid_GridContainer\"", "_CompositeReportParameterPromptsCtrl_ReportParametersGrid_GridContainer\"", "_DummyEditCtrl_TextTbl\"" })
            Assert.Contains(part, options);
        var item = new Func<string, JObject, JObject>((report, filter) => new JObject { ["ReportName"] = report,
            ["FilterValues"] = new JObject { ["Values"] = filter == null ? new JArray() : new JArray(filter) } });
        var chained = new JObject { ["Id"] = "", ["Name"] = new JObject { ["Name"] = "Sales\\Both" }, ["Description"] = new JObject { ["Description"] = "customers, then orders" },
            ["FilterPrompts"] = new JObject { ["Values"] = new JArray() }, ["ParameterPrompts"] = new JObject { ["Values"] = new JArray() },
            ["ReportItems"] = new JArray(item("Sales\\Customers", new JObject { ["Name"] = "Customers.region", ["Operator"] = "et", ["Values"] = new JArray("South"), ["AddFilterWhenMissing"] = true }), item("Sales\\Orders", null)),
            ["Options"] = new JObject { ["ExportType"] = "csv", ["AllowExportCsv"] = true, ["ReportNoDataRenderAction"] = "show", ["PageBreak"] = true } };
        var saved = site.Value("Controls.ChainedDesignCtrl.SaveCallback", Wrap("ClientChainedReport", chained), true);
        Assert.True((bool)saved["didSaveOccur"]);
        Assert.True(File.Exists(Path.Combine(site.Host.Root, "Reports/Sales/Both.wr")));
        // a chained report, in the save's and the report tree's report info (the client opens it by its type)
        Assert.Equal("chained chained", saved["reportInfo"]["Type"] + " " + site.Value("Controls.ReportsCtrl.GetReportInfo", "Sales\\Both", "")["Type"]);

        // reopened in the designer, and by the viewer with its two reports
        var reopened = site.Value("Client.BaseDesignCtrl.LoadCallback", "Sales\\Both", false, "", false)["Data"]["report"];
        Assert.Equal(new[] { "Sales\\Customers", "Sales\\Orders" }, reopened["ReportItems"].Select(i => (string)i["ReportName"]));
        Assert.Equal("South", (string)reopened["ReportItems"][0]["FilterValues"]["Values"][0]["Values"][0]);
        Assert.Equal("customers, then orders", (string)reopened["Description"]["Description"]);
        Assert.Equal(2, site.Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Both", "csv", false, true, "")["Data"]["ReportIds"].Count());
        // the reports' sorts, as the designer's report list asks for them; a report that is gone is named a message (not the session)
        Func<string[], JObject> ids = names => Wrap("ClientReportIdentifierList", new JObject { ["ReportIdentifiers"] = new JArray(names.Select(n => new JObject { ["FullReportName"] = n, ["UdfData"] = "" })) });
        Assert.Equal("Customers.name|Orders.id", string.Join("|", site.Value("Controls.ChainedReportsCtrl.GetReportSorts", ids(new[] { "Sales\\Customers", "Sales\\Orders" })).Select(l => (string)l.Single())));
        Assert.DoesNotContain("PageInfo", (string)site.Call("Controls.ChainedReportsCtrl.GetReportSorts", ids(new[] { "Sales\\Gone" }))["messageText"]);
        // a run to each type, fetched in the session: the run's file alone (no AJAX answer after it)
        string id = null;
        HttpWebResponse response = null;
        Func<string, byte[]> run = type =>
        {
            id = (string)site.Value("Callbacks.Execute.StartExecuteChained", Wrap("ClientChainedReport", chained), type, "", null)["ExecutionId"];
            string tempPath = WebReports.Api.Common.SymmetricCryptography.EncryptData("", false);
            for (int i = 0; i < 60 && (bool)site.Value("Callbacks.Execute.GetStatus", tempPath, id, true)["isExecuting"]; i++) System.Threading.Thread.Sleep(300);
            var sent = site.Fetch("Callbacks.Execute.TransmitExecution.ajax", "application/json", System.Text.Encoding.UTF8.GetBytes(new JObject { ["args"] = new JArray(new JObject { ["value"] = id },
                new JObject { ["className"] = "Settings", ["value"] = new JObject { ["SessionNum"] = site.SessionNum, ["Language"] = "en-us" }.ToString() }) }.ToString()), out response);
            Assert.Equal(File.ReadAllBytes(Directory.GetFiles(Path.Combine(site.Host.Root, "Temp"), id + ".*").Single()), sent);
            return sent;
        };
        var lines = new[] { "Birch,South", "1,10.50", "2,20.00", "3,5.25", "4,40.00", "5,2.00", "6,99.99" };
        Assert.Equal(lines, System.Text.Encoding.UTF8.GetString(run("csv")).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
        Assert.Equal("attachment;filename*=UTF-8''Both.csv", response.Headers["Content-Disposition"]);
        string csv = site.Send("ExecuteExport.aspx?eid=" + id + "&l=en-us&bt=Chrome", null, null, out _);
        Assert.Equal(lines, csv.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
        // pdf: a page of each report, a text per cell (the customer's two, the orders' twelve); Excel: a sheet of each
        using (var pdf = PdfSharp.Pdf.IO.PdfReader.Open(new MemoryStream(run("pdf")), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
            Assert.Equal(new[] { 2, 12 }, pdf.Pages.Cast<PdfSharp.Pdf.PdfPage>().Select(p => PdfSharp.Pdf.Content.ContentReader.ReadContent(p)
                .OfType<PdfSharp.Pdf.Content.Objects.COperator>().Count(o => o.OpCode.Name == "Tj")));
        var book = NPOI.SS.UserModel.WorkbookFactory.Create(new MemoryStream(run("excel")));
        Assert.Equal(new[] { "Customers: Birch South", "Orders: 1 10.5 2 20 3 5.25 4 40 5 2 6 99.99" }, Enumerable.Range(0, book.NumberOfSheets).Select(i => book.GetSheetAt(i))
            .Select(sheet => sheet.SheetName + ": " + string.Join(" ", sheet.Cast<NPOI.SS.UserModel.IRow>().SelectMany(r => r.Cells).Select(c => c.ToString()))));
    }

    [Fact]
    public void ChainedReportRunsItsExpressViewChildConverted()
    {
        // a view of the amounts by region (the chained designer's tree offers views), after the customers report: as psql sums them
        string viewId = (string)site.Value("Controls.ExpressViewDesignCtrl.SaveCallback", Wrap("ClientExpressView", new JObject { ["Id"] = "", ["Name"] = "Sales\\ByRegion", ["Description"] = "",
            ["ExportType"] = "html", ["IncludeDetailRows"] = false, ["GroupByFields"] = new JArray(new JObject { ["BreakText"] = "Customers.region", ["IsSortedAscending"] = true }),
            ["Columns"] = new JArray(new JObject { ["ColumnText"] = "Customers.region" }, new JObject { ["ColumnText"] = "Orders.amount", ["AggType"] = 1 }),
            ["Sorts"] = new JArray(), ["AllFilters"] = new JArray(), ["AnyFilters"] = new JArray(), ["TopNFilter"] = new JObject { ["Direction"] = "Top" },
            ["Formatting"] = new JObject(), ["DataFormatting"] = new JObject(), ["ExportSettings"] = new JObject() }))["reportInfo"]["Id"];
        var items = new JArray(new[] { "Sales\\Customers", "Sales\\ByRegion" }.Select(n => new JObject { ["ReportName"] = n, ["FilterValues"] = new JObject { ["Values"] = new JArray() } }));
        var chained = new JObject { ["Id"] = "", ["Name"] = new JObject { ["Name"] = "Sales\\WithView" }, ["Description"] = new JObject { ["Description"] = "" },
            ["FilterPrompts"] = new JObject { ["Values"] = new JArray() }, ["ParameterPrompts"] = new JObject { ["Values"] = new JArray() }, ["ReportItems"] = items,
            ["Options"] = new JObject { ["ExportType"] = "csv", ["AllowExportCsv"] = true, ["ReportNoDataRenderAction"] = "show" } };
        string id = (string)site.Value("Callbacks.Execute.StartExecuteChained", Wrap("ClientChainedReport", chained), "csv", "", null)["ExecutionId"];
        string tempPath = WebReports.Api.Common.SymmetricCryptography.EncryptData("", false);
        for (int i = 0; i < 60 && (bool)site.Value("Callbacks.Execute.GetStatus", tempPath, id, true)["isExecuting"]; i++) System.Threading.Thread.Sleep(300);
        string csv = File.ReadAllText(Directory.GetFiles(Path.Combine(site.Host.Root, "Temp"), id + ".*").Single());
        Assert.EndsWith("East|,99.99|North|,72.50|South|,5.25|,177.74", string.Join("|", csv.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)));
        // saved, the chained viewer's list of its parts gives the view its id (a null: a part that cannot run)
        site.Value("Controls.ChainedDesignCtrl.SaveCallback", Wrap("ClientChainedReport", chained), true);
        Assert.Equal(viewId, (string)site.Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\WithView", "csv", false, true, "")["Data"]["ReportIds"][1]);
    }

    [Fact]
    public void LinkedCellOpensADashboardWhoseTilesRunWithTheLinksFilter()
    {
        // a customers report whose name cell links to a dashboard of the orders, on the customer's id
        File.WriteAllText(Path.Combine(site.Host.Root, "Reports/Sales/ToDash.wr"), "<Report Name=\"Sales/ToDash\" ReportType=\"Advanced\"><Rows><Row SectionType=\"Detail\">"
            + "<Cell Type=\"Data\" Text=\"Customers.name\" /></Row></Rows><Design><Cell r=\"0\" c=\"0\">"
            + "<Link LinkedReportName=\"Sales\\ByCustomer\" Fields=\"Customers.id|^|Orders.customer_id\" /></Cell></Design></Report>");
        site.Value("Controls.DashboardDesignCtrl.SaveCallback", Wrap("ClientDashboardReport", new JObject { ["Name"] = "Sales\\ByCustomer", ["Description"] = "",
            ["PromptAtExecution"] = "default", ["CanvasFormat"] = new JObject(), ["ParameterModels"] = new JArray(),
            ["Layout"] = new JObject { ["AdvancedReportItems"] = new JArray(Tile(1, "Sales\\Orders")), ["VisualizationItems"] = new JArray(Chart) } }));
        string parent = (string)site.Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\ToDash", "html", false, true, "")["Data"]["ReportData"];
        string run = (string)site.Value("Callbacks.Execute.StartExecute", parent, "", "", null, "html", true, null, null, null, null)["ExecutionId"];
        site.Cells(run);
        // the click on Cedar's cell (id 3), the parent's filters as they were: the dashboard comes with the link's filter on its tile
        var linked = site.Value("Callbacks.Execute.StartExecuteLinkedDashboard", "Sales\\ByCustomer", "", "Orders.customer_id", "3", false, null, "",
            Wrap("ClientReportAdjustments", new JObject()), null, run);
        var filter = linked["Data"]["Report"]["Layout"]["FilterItems"].Single();
        Assert.Equal(new[] { 1, 3 }, filter["ReportTiles"].Select(t => (int)t));
        var external = new JObject { ["Filters"] = new JArray(new JObject { ["Id"] = filter["Id"].ToString(), ["Text"] = filter["FieldName"], ["Type"] = "multichoice",
            ["SortDirection"] = filter["SortDirection"], ["Operator"] = "et", ["Format"] = new JObject(), ["Values"] = filter["Values"], ["LinkingInfo"] = filter["LinkingInfo"] }) };
        var tile = site.Value("Callbacks.Execute.StartExecuteDashboardReport", Wrap("ClientDashboardAdvancedReportItem", Tile(1, "Sales\\Orders")), null, null,
            Wrap("ClientDashboardExternalFilters", external), null, false, null);
        Assert.Equal("4 40.00 5 2.00", site.Cells((string)tile["ExecutionId"]));
        // a tile report with or-ed filters of its own: (id 1 or id 4) and the link's Cedar, as psql gives it
        string orders = File.ReadAllText(Path.Combine(site.Host.Root, "Reports/Sales/Orders.wr"));
        File.WriteAllText(Path.Combine(site.Host.Root, "Reports/Sales/OrdersOr.wr"), orders.Replace("Sales/Orders", "Sales/OrdersOr").Replace("<Design>", "<Filters>"
            + "<Filter FilterText=\"Orders.id\" Operator=\"EqualTo\"><Value>1</Value></Filter><Filter FilterText=\"Orders.id\" Operator=\"EqualTo\" AndFlag=\"false\"><Value>4</Value></Filter></Filters><Design>"));
        tile = site.Value("Callbacks.Execute.StartExecuteDashboardReport", Wrap("ClientDashboardAdvancedReportItem", Tile(1, "Sales\\OrdersOr")), null, null,
            Wrap("ClientDashboardExternalFilters", external), null, false, null);
        Assert.Equal("4 40.00", site.Cells((string)tile["ExecutionId"]));
        // the chart tile too: its report has the data objects the link's filter names
        var chart = site.Value("Callbacks.Execute.StartExecuteDashboardVisualization", Wrap("ClientDashboardVisualizationItem", Chart), 300, 400,
            Wrap("ClientDashboardExternalFilters", external), null, false);
        Assert.Empty(chart["NonValidLinkingFilters"]);
        Assert.EndsWith("Total North 42.00", site.Cells((string)chart["ExecutionId"]));
    }

    [Fact]
    public void ChartWidgetAndOptionScreensRenderForAStoredReport()
    {
        string reportData = (string)site.Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Customers", "html", false, true, "")["Data"]["ReportData"];
        var region = new JObject { ["DataObjectName"] = "customers", ["FieldName"] = "region", ["AggregateType"] = "", ["GroupBy"] = true };
        var viz = Wrap("ClientDashboardEmbeddedVisualizationItem", new JObject { ["Id"] = 5, ["Visualization"] = new JObject { ["Columns"] = new JArray(region), ["Filters"] = new JArray() } });
        var screens = new (string, object[], string)[] {
            ("ChartAxesDialog.LoadCallback", new object[0], "_ChartXAxisTitle\""),
            ("ChartBenchmarkLineDialog.LoadCallback", new object[0], "_BenchmarkLineGrid_GridContainer\""),
            ("ChartNumberFormatDialog.LoadCallback", new object[0], "_ChartNumberFormatDecimalPlaces_NumericEditContainer\""),
            ("ConditionalWidgetFormatDialog.LoadChartCallback", new object[0], "_ConditionalGrid_GridContainer\""),
            ("ConditionalWidgetFormatDialog.LoadMapCallback", new object[0], "_ConditionalGrid_GridContainer\""),
            ("MobileChartOptionsCtrl.LoadCallback", new object[0], "id=\"view-mobilechartoptions\""),
            ("GoogleMapNumberFormatDialog.LoadCallback", new object[0], "_GoogleMapNumberFormatDecimalPlaces_NumericEditContainer\""),
            ("ReportCategoryFieldsCtrl.LoadCallback", new object[] { "Customers", "customers" }, "<span>region</span>"),
            ("DashboardOptionsDialog.LoadCallback", new object[] { reportData }, "_PromptAtExecutionDD\""),
            ("DashboardVisualizationOptionsDialog.LoadCallback", new object[] { viz }, "_ReportFiltersStandardTabCtrl_") };
        foreach (var (method, args, id) in screens)
            Assert.Contains(id, (string)site.Value("Controls." + method, args)["Html"]);
        // the filters the visualization options post are the visualization's; an empty one has none
        string north = "<table><tr data-name=\"customers.region\" data-operator=\"EqualTo\" data-value=\"North\" data-andor=\"and\" data-title=\"\" data-group=\"false\""
            + " data-groupstart=\"0\" data-groupend=\"0\" data-prompt=\"false\"><td></td><td></td><td></td></tr></table>";
        var filters = Wrap("ClientReportFilters", new JObject { ["FilterGridInfo"] = north });
        Assert.Equal("customers.region", (string)site.Value("Controls.DashboardVisualizationOptionsDialog.GetFiltersCallback", viz, filters).Single()["FilterText"]);
        var empty = Wrap("ClientDashboardEmbeddedVisualizationItem", new JObject { ["Id"] = 6, ["Visualization"] = new JObject { ["Columns"] = new JArray() } });
        Assert.Empty(site.Value("Controls.DashboardVisualizationOptionsDialog.GetFiltersCallback", empty, filters));

        // the run's progress shows for a report the host application opens with its status shown (as Report_SetParams does)
        var api = new WebReports.Api.Api(site.Host.Root, "WebReports.xml", null, true);
        ((WebReports.Api.Reports.Report)api.ReportObjectFactory.LoadFromRepository("Sales\\Customers")).ShowStatus = true;
        api.SaveData();
        string sessionNum = Regex.Match(site.Send(api.GetUrlParamString("LanvalinHome.aspx"), null, null, out _), "data-sessionnum=\"([^\"]+)\"").Groups[1].Value;
        var body = new JArray(new JObject { ["value"] = true }, new JObject { ["className"] = "Settings", ["value"] = new JObject { ["SessionNum"] = sessionNum, ["Language"] = "en-us" }.ToString() });
        string progress = site.Send("Controls.ExecuteProgressCtrl.LoadCallback.ajax", "application/json", System.Text.Encoding.UTF8.GetBytes(new JObject { ["args"] = body }.ToString()), out _);
        Assert.Contains("_ProgressTopBarCtrl", (string)JToken.Parse(progress)["value"]["Html"]);
    }

    static JObject Strings(params string[] values) => new JObject { ["className"] = "string", ["isArray"] = true, ["value"] = new JArray(values).ToString() };

    static JObject Wrap(string className, JObject value) => new JObject { ["className"] = "Client." + className, ["value"] = value.ToString() };
}
