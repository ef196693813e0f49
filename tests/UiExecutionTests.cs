using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using WebReports.Tests;
using Xunit;

/// <summary>The UI site (a copy) with a stored report Sales/Orders; requests carry the session the home page opens.</summary>
public class ExecSite : IDisposable
{
    public const string ReportXml = "<Report Name=\"Orders\" ReportType=\"Advanced\" />";
    public readonly SiteHost Host;
    CookieContainer cookies;
    public string SessionNum { get; private set; }
    /// <summary>The temp folder as the home page hands it to the client (encrypted), for Callbacks.Execute.GetStatus.</summary>
    public string TempPath { get; private set; }
    /// <summary>The home page the session opened with.</summary>
    public string Home { get; private set; }

    public ExecSite() : this(null) { }

    /// <param name="home">Gives the home page to open (an Api session's url) in the prepared copy; null: LanvalinHome.aspx.</param>
    protected ExecSite(Action<string> prepare, Func<string, string> home = null)
    {
        Host = new SiteHost("sites/WebReportsUI", root =>
        {
            Directory.CreateDirectory(Path.Combine(root, "Reports/Sales"));
            File.WriteAllText(Path.Combine(root, "Reports/Sales/Orders.wr"), ReportXml);
            prepare?.Invoke(root);
        });
        NewSession(home?.Invoke(Host.Root) ?? "LanvalinHome.aspx");
    }

    /// <summary>Opens a new session (new cookies) on a page, Admin.aspx for an admin session; later calls go to it.</summary>
    public void NewSession(string page = "LanvalinHome.aspx")
    {
        cookies = new CookieContainer();
        page = Send(page, null, null, out _);
        Home = page;
        SessionNum = Regex.Match(page, "data-sessionnum=\"([^\"]+)\"").Groups[1].Value;
        TempPath = System.Net.WebUtility.HtmlDecode(Regex.Match(page, "data-temppath=\"([^\"]+)\"").Groups[1].Value);
    }

    public string Send(string path, string contentType, byte[] body, out HttpWebResponse response)
    {
        using (var reader = new StreamReader(new MemoryStream(Fetch(path, contentType, body, out response)))) return reader.ReadToEnd();
    }

    /// <summary>A request's answer as it came (a run's file).</summary>
    public byte[] Fetch(string path, string contentType, byte[] body, out HttpWebResponse response)
    {
        var request = (HttpWebRequest)WebRequest.Create(Host.BaseUrl + path);
        request.CookieContainer = cookies;
        request.UserAgent = "Mozilla/5.0"; // the admin page reads it
        if (body != null)
        {
            request.Method = "POST";
            request.ContentType = contentType;
            using (var s = request.GetRequestStream()) s.Write(body, 0, body.Length);
        }
        try { response = (HttpWebResponse)request.GetResponse(); }
        catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
        using (var stream = response.GetResponseStream())
        using (var answer = new MemoryStream())
        {
            stream.CopyTo(answer);
            return answer.ToArray();
        }
    }

    /// <summary>An AJAX call as the client posts it (objects as AdminSite.Obj), with the session's Settings last.</summary>
    public JToken Call(string classAndMethod, params object[] args)
    {
        var list = new JArray();
        foreach (var a in args)
            list.Add(a is Tuple<string, object> o ? new JObject { ["className"] = o.Item1, ["value"] = JToken.FromObject(o.Item2).ToString() }
                : new JObject { ["value"] = a == null ? JValue.CreateNull() : JToken.FromObject(a) });
        list.Add(new JObject { ["className"] = "Settings", ["value"] = new JObject { ["SessionNum"] = SessionNum, ["Language"] = "en-us" }.ToString() });
        return JToken.Parse(Send(classAndMethod + ".ajax", "application/json", Encoding.UTF8.GetBytes(new JObject { ["args"] = list }.ToString()), out _));
    }

    public void Dispose() { Host.Dispose(); }
}

public class UiExecutionTests : IClassFixture<ExecSite>
{
    readonly ExecSite site;

    public UiExecutionTests(ExecSite site) { this.site = site; }

    [Fact]
    public void StoredReportDownloadsAsItsFileOnlyWithItsPackage()
    {
        string package = (string)site.Call("Callbacks.DownloadReportFile.Prepare", "Sales/Orders")["value"];
        string body = site.Send("DownloadReportFile.aspx?p=" + Uri.EscapeDataString(package) + "&l=en-us&bt=Chrome", null, null, out var response);
        Assert.StartsWith("<Report Name=\"Sales/Orders\"", body);
        Assert.Contains("attachment;filename*=UTF-8''Orders.wr", response.Headers["Content-Disposition"]);

        Assert.Contains("You are not authorized to view this page.", site.Send("DownloadReportFile.aspx?l=en-us&bt=Chrome", null, null, out _));
        Assert.Contains("You are not authorized to view this page.", site.Send("ExecuteExport.aspx?bt=Chrome", null, null, out _));
    }

    [Fact]
    public void UploadedReportFileIsStoredInTheFolderGiven()
    {
        Func<string, string, byte[], string> upload = (type, name, data) =>
        {
            string b = "----wr" + Guid.NewGuid().ToString("N");
            var ms = new MemoryStream();
            Action<string> w = t => { var x = Encoding.UTF8.GetBytes(t); ms.Write(x, 0, x.Length); };
            foreach (var f in new[] { new[] { "Settings", "{\"SessionNum\":\"" + site.SessionNum + "\",\"Language\":\"en-us\"}" }, new[] { "Type", type }, new[] { "Folder", "Uploaded" } })
                w("--" + b + "\r\nContent-Disposition: form-data; name=\"" + f[0] + "\"\r\n\r\n" + f[1] + "\r\n");
            w("--" + b + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + name + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            ms.Write(data, 0, data.Length);
            w("\r\n--" + b + "--\r\n");
            string text = site.Send("FileUploadHandler.aspx", "multipart/form-data; boundary=" + b, ms.ToArray(), out var response);
            return (int)response.StatusCode + " " + text;
        };
        Assert.StartsWith("201 Orders.wr", upload("report", "Orders.wr", Encoding.UTF8.GetBytes(ExecSite.ReportXml)));
        Assert.Contains("Name=\"Uploaded/Orders\"", File.ReadAllText(Path.Combine(site.Host.Root, "Reports/Uploaded/Orders.wr")));
        Assert.StartsWith("500 An error occurred.", upload("macro", "Orders.wr", new byte[] { 1 }));
        // an image goes to the site's temp folder (Temp/, made by the build) and is served from there
        string png = upload("image", "dot.png", Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
        Assert.StartsWith("201 WrImageResource.axd?t=", png);
        Assert.Single(Directory.GetFiles(Path.Combine(site.Host.Root, "Temp"), "img_*.png"));
    }

    [Fact]
    public void AdminOnlyCallbackRefusesAHomeSessionWith401()
    {
        string settings = new JObject { ["SessionNum"] = site.SessionNum, ["Language"] = "en-us" }.ToString();
        byte[] body = Encoding.UTF8.GetBytes(new JObject { ["args"] = new JArray(new JObject { ["className"] = "Settings", ["value"] = settings }) }.ToString());
        site.Send("Controls.AdminGeneralFeatureCtrl.LoadCallback.ajax", "application/json", body, out var response);
        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode); // not a redirect to a login page
    }

    [Fact]
    public void ReportTreeListsSearchesAndManagesFolders()
    {
        Func<string, string> tree = text =>
        {
            var v = site.Call("Controls.ReportsCtrl.SearchReports", text)["value"];
            return (bool)v["Data"] + ":" + string.Join("|", Regex.Matches((string)v["Html"], "<span(?![^>]*TreeHeaderLbl)[^>]*>([^<]*)</span>").Cast<Match>().Select(m => m.Groups[1].Value));
        };
        Assert.StartsWith("False:Sales|(empty)|Orders", tree(""));
        Assert.StartsWith("False:Sales\\Orders", tree("ord"));
        Assert.Equal("True:", tree("zzz"));

        string sales = Path.Combine(site.Host.Root, "Reports/Sales");
        Assert.False(site.Call("Controls.ReportsCtrl.AddFolder", "Sales", " 2024 ")["isError"].Value<bool>());
        Assert.Equal("ReportFolderInvalidCharacterMsg", (string)site.Call("Controls.ReportsCtrl.AddFolder", "Sales", "a/b")["messageText"]);
        site.Call("Controls.ReportsCtrl.RenameFolder", "Sales\\2024", "2025");
        Assert.Equal(new[] { "2025" }, Directory.GetDirectories(sales).Select(Path.GetFileName));
        site.Call("Controls.ReportsCtrl.AddFolder", "Sales", "Old");
        Assert.Equal("FolderExistsMsg", (string)site.Call("Controls.ReportsCtrl.RenameFolder", "Sales\\Old", "2025")["messageText"]);
        site.Call("Controls.ReportsCtrl.DeleteFolder", "Sales\\Old");
        site.Call("Controls.ReportsCtrl.MoveFolder", "Sales\\2025", "Archive");
        Assert.Empty(Directory.GetDirectories(sales));
        File.WriteAllText(Path.Combine(sales, "Draft.wr"), ExecSite.ReportXml);
        site.Call("Controls.ReportsCtrl.RenameReport", "Sales\\Draft", "Archive\\Draft 2025", "");
        Assert.True(File.Exists(Path.Combine(site.Host.Root, "Reports/Archive/Draft 2025.wr")));
        site.Call("Controls.ReportsCtrl.DeleteReport", "Archive\\Draft 2025", "");
        site.Call("Controls.ReportsCtrl.DeleteFolder", "Archive");
        Assert.False(Directory.Exists(Path.Combine(site.Host.Root, "Reports/Archive")) || File.Exists(Path.Combine(sales, "Draft.wr")));
    }

    [Fact]
    public void TreeSearchesDescriptionsAndItsNewReportAndDuplicateFollowAnyOpenedReport()
    {
        string shared = Directory.CreateDirectory(Path.Combine(site.Host.Root, "Reports/Shared")).FullName;
        File.WriteAllText(Path.Combine(shared, "Board.wr"), "<Report Name=\"Shared/Board\" ReportType=\"Dashboard\"><Description>Monthly pack</Description></Report>");
        File.WriteAllText(Path.Combine(shared, "Ledger.wr"), "<Report Name=\"Shared/Ledger\" ReportType=\"Advanced\"><Design Description=\"Monthly totals\" /></Report>");
        // the search of names and descriptions
        string found = (string)site.Call("Controls.ReportsCtrl.SearchReports", "monthly")["value"]["Html"];
        Assert.Contains(">Shared\\Board</span>", found);
        Assert.Contains(">Shared\\Ledger</span>", found);
        // a node's report info opens its report: a new report starts empty, also after a dashboard, which a duplicate follows too
        site.Call("Controls.ReportsCtrl.GetReportInfo", "Shared\\Ledger", "");
        Assert.DoesNotContain("Monthly totals", (string)site.Call("Controls.NewReportCtrl.LoadCallback", "express", "Shared", false)["value"]["Html"]);
        site.Call("Controls.ReportsCtrl.GetReportInfo", "Shared\\Board", "");
        Assert.False((bool)site.Call("Controls.ReportNameDialog.DuplicateReportCallback", "Shared\\Ledger")["isError"]);
        Assert.False((bool)site.Call("Controls.NewReportCtrl.LoadCallback", "advanced", "Shared", false)["isError"]);
        Directory.Delete(shared, true);
    }
}

/// <summary>A report run on the web service site (REST Reports/Execute, DataType Url) is downloaded from the UI site's ExecuteExport page.</summary>
[Collection("WebService")]
public class UiExportDownloadTests : IClassFixture<ExecSite>
{
    readonly WebServiceSite ws;
    readonly ExecSite ui;

    public UiExportDownloadTests(WebServiceSite ws, ExecSite ui) { this.ws = ws; this.ui = ui; }

    [Theory]
    [InlineData("Csv", "csv", "Alder,North")]
    [InlineData("Pdf", "pdf", "%PDF")]
    [InlineData("Excel", "xlsx", "PK")]
    [InlineData("Rtf", "docx", "PK")]
    public void RestRunDownloadsOnceFromTheUiSite(string type, string ext, string start)
    {
        string url = (string)ws.Rest("POST", "Reports/Execute/" + type + "?sid=" + ws.NewSession(), new { ReportPath = "Sales/Customers", DataType = "Url" }, HttpStatusCode.OK)["ExecuteData"];
        Assert.StartsWith("ExecuteExport.aspx?", url);
        string body = ui.Send(url, null, null, out var response);
        Assert.StartsWith(start, body);
        Assert.Equal("inline;filename*=UTF-8''Customers." + ext, response.Headers["Content-Disposition"]);
        Assert.Equal("application/" + ext, response.ContentType);
        Assert.Contains("You are not authorized to view this page.", ui.Send(url, null, null, out _)); // its info file went with the first load
    }

    [Fact]
    public void RestRunDownloadSendsOnlyTheFileBesideItsInfoFile()
    {
        string url = (string)ws.Rest("POST", "Reports/Execute/Csv?sid=" + ws.NewSession(), new { ReportPath = "Sales/Customers", DataType = "Url" }, HttpStatusCode.OK)["ExecuteData"];
        string eid = url.Split('=', '&')[1], temp = Path.Combine(ws.Host.Root, "Temp");
        // the info file copied into a folder of its own still names the run's file in the temp folder: refused there
        string copy = Directory.CreateDirectory(Path.Combine(temp, "Copy")).FullName;
        File.Copy(Path.Combine(temp, eid + ".syncexec"), Path.Combine(copy, eid + ".syncexec"));
        string tp = Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(copy)));
        Assert.Contains("You are not authorized to view this page.", ui.Send("ExecuteExport.aspx?eid=" + eid + "&re=1&ii=1&tp=" + tp, null, null, out _));
        Assert.StartsWith("Alder,North", ui.Send(url, null, null, out _));
    }
}

/// <summary>The UI site with the web service site's PostgreSQL data source (tests/seed.sql) and two stored reports on it.</summary>
public class ViewerSite : ExecSite
{
    public ViewerSite() : this(null) { }

    protected ViewerSite(Func<string, string> home) : base(root =>
    {
        string ws = File.ReadAllText(Path.Combine(SiteHost.Repo, "sites/WebServiceApi/Config/WebReports.xml"));
        string fn = Path.Combine(root, "Config/WebReports.xml");
        // an action event whose code answers the session's active report (as the event sees it after a save from the viewer)
        string activeReport = "<ActionEvents><ActionEvent Id=\"1\" Name=\"ActiveReport\"><ServerCode><CustomCode><ProgramCode>return " +
            "WebReports.Api.Common.PageInfo.Active.ReportObjectFactory.Active.GetOuterXml();</ProgramCode><References><string>" +
            Path.Combine(root, "bin", "WebReportsApi.dll") + "</string></References></CustomCode></ServerCode></ActionEvent></ActionEvents>";
        File.WriteAllText(fn, File.ReadAllText(fn).Replace("</WebReportsConfig>", activeReport + ws.Substring(ws.IndexOf("<DataSources>"))));
        string detail = "<Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"Customers.name\" /><Cell Type=\"Data\" Text=\"Customers.region\" /></Row></Rows></Report>";
        File.WriteAllText(Path.Combine(root, "Reports/Sales/Customers.wr"), "<Report Name=\"Sales/Customers\" ReportType=\"Advanced\" ExportType=\"Html\">" + detail);
        File.WriteAllText(Path.Combine(root, "Reports/Sales/Linked.wr"), "<Report Name=\"Sales/Linked\" ReportType=\"Advanced\">" + detail.Replace("</Report>",
            "<Design><Cell r=\"0\" c=\"0\"><Link LinkedReportName=\"Sales\\CustOrders\" Fields=\"Customers.id|^|Orders.customer_id\" /></Cell></Design></Report>"));
        File.WriteAllText(Path.Combine(root, "Reports/Sales/CustOrders.wr"), "<Report Name=\"Sales/CustOrders\" ReportType=\"Advanced\"><Rows><Row SectionType=\"Detail\">" +
            "<Cell Type=\"Data\" Text=\"Orders.id\" /><Cell Type=\"Data\" Text=\"Orders.amount\" /></Row></Rows></Report>");
        File.WriteAllText(Path.Combine(root, "Reports/Sales/Region.wr"), "<Report Name=\"Sales/Region\" ReportType=\"Advanced\"><Filters><Filter FilterText=\"Customers.region\" Operator=\"EqualTo\" /></Filters>" + detail);
        File.WriteAllText(Path.Combine(root, "Reports/Sales/NorthBut.wr"), "<Report Name=\"Sales/NorthBut\" ReportType=\"Advanced\"><Filters><Filter FilterText=\"Customers.region\" " +
            "Operator=\"EqualTo\"><Value>North</Value></Filter><Filter FilterText=\"Customers.name\" Operator=\"NotEqualTo\" Prompt=\"true\"><Value>Zed</Value></Filter></Filters>" +
            detail.Replace("</Report>", "<Design><Entity Name=\"Customers\" /></Design></Report>"));
    }, home) { }

    /// <summary>An AJAX call that must not fail; its value.</summary>
    public JToken Value(string method, params object[] args)
    {
        var r = Call(method, args);
        Assert.False(r["isError"] != null && (bool)r["isError"], r.ToString());
        return r["value"];
    }

    /// <summary>Runs the report (the client's data) in the viewer to the end; the run's id.</summary>
    public string Run(string reportData, string exportType, string filterStr = "", string groupFilterStr = "")
    {
        return Wait((string)Value("Callbacks.Execute.StartExecute", reportData, filterStr, groupFilterStr, null, exportType, true, null, null, null, null)["ExecutionId"]);
    }

    public string Wait(string id)
    {
        Assert.Equal(Path.Combine(Host.Root, "Temp"), WebReports.Api.Common.SymmetricCryptography.DecryptData(TempPath, false));
        for (int i = 0; i < 60 && (bool)Value("Callbacks.Execute.GetStatus", TempPath, id, true)["isExecuting"]; i++) System.Threading.Thread.Sleep(500);
        return id;
    }

    /// <summary>The texts of a page's plain cells, space-separated.</summary>
    public static string Cells(string html) => string.Join(" ", Regex.Matches(html, "<td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value));
}

/// <summary>The viewer: a stored report opened, run, polled, paged and exported through the UI's AJAX calls; the Core callbacks.</summary>
public class UiViewerTests : IClassFixture<ViewerSite>
{
    readonly ViewerSite site;

    public UiViewerTests(ViewerSite site) { this.site = site; }

    JToken Value(string method, params object[] args) => site.Value(method, args);
    string Run(string reportData, string exportType, string filterStr = "", string groupFilterStr = "") => site.Run(reportData, exportType, filterStr, groupFilterStr);
    string Wait(string id) => site.Wait(id);
    static string Cells(string html) => ViewerSite.Cells(html);

    [Fact]
    public void StoredReportRunsPagesAndExportsThroughTheViewer()
    {
        string reportData = (string)Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Customers", "html", false, true, "")["Data"]["ReportData"];
        // the viewer's own markup (toolbar, menus), drawn for the report
        Assert.Equal("Customers", (string)Value("Controls.HtmlViewer.LoadFromDataCallback", reportData)["LanguageData"]["Html"]);
        string first = Run(reportData, "html");
        string html = (string)Value("Controls.HtmlViewer.GetPage", first, 1)["Html"];
        Assert.Equal("Alder North Birch South Cedar North Damson East", Cells(html));
        // a re-run of the finished run with a changed sort runs anew
        string xml = reportData.TrimStart().StartsWith("<") ? reportData : Encoding.UTF8.GetString(Convert.FromBase64String(reportData));
        xml = xml.Replace("<Rows>", "<Sorts><Sort SortText=\"Customers.name\" AscendingFlag=\"false\" /></Sorts><Rows>");
        string re = Wait((string)Value("Callbacks.Execute.StartReExecute", xml, null, null, first, "html", null, "")["ExecutionId"]);
        Assert.Equal("Damson East Cedar North Birch South Alder North", Cells((string)Value("Controls.HtmlViewer.GetPage", re, 1)["Html"]));

        foreach (var t in new[] { new[] { "csv", "csv", "Alder,North" }, new[] { "pdf", "pdf", "%PDF" }, new[] { "excel", "xlsx", "PK" } })
        {
            string body = site.Send("ExecuteExport.aspx?eid=" + Run(reportData, t[0]) + "&l=en-us&bt=Chrome", null, null, out var response);
            Assert.StartsWith(t[2], body);
            Assert.Equal("attachment;filename*=UTF-8''Customers." + t[1], response.Headers["Content-Disposition"]);
        }
    }

    [Fact]
    public void SteppedHtmlRunShowsTheStepsRowsAndEachLoadMoreTheNext()
    {
        // the admin's DB Row Limit Step Size 2, as a new session reads it
        string fn = Path.Combine(site.Host.Root, "Config/WebReports.xml");
        string config = File.ReadAllText(fn);
        File.WriteAllText(fn, config.Replace("<General>", "<General><DbRowLimitStepSize>2</DbRowLimitStepSize>"));
        site.NewSession();
        File.WriteAllText(fn, config);
        try
        {
            string reportData = (string)Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\CustOrders", "html", false, true, "")["Data"]["ReportData"];
            string run = Run(reportData, "html");
            string[] ranges = { "1 10.50 2 20.00", "3 5.25 4 40.00", "5 2.00 6 99.99" };
            Assert.Equal(ranges[0], Cells((string)Value("Controls.HtmlViewer.GetPage", run, 1)["Html"]));
            for (int n = 1; n < ranges.Length; n++)
            {
                // "load more": the run's next range, the page after those loaded
                var more = AdminSite.Obj("Client.ClientReportAdjustments", new { DbRowLimitCounter = n, ForceDbReExecute = true, TotalLoadedPages = n });
                Wait((string)Value("Callbacks.Execute.StartReExecute", reportData, more, null, run, "html", null, "")["ExecutionId"]);
                Assert.Equal(ranges[n], Cells((string)Value("Controls.HtmlViewer.GetPage", run, n + 1)["Html"]));
                // the run's rows: those of every range loaded, as its pages
                Assert.Contains("\"pageCount\":" + (n + 1) + ",\"rowCount\":" + 2 * (n + 1), (string)Value("Controls.HtmlViewer.GetMeta", run));
                Assert.Equal(2 * (n + 1), (int)Value("Callbacks.Execute.GetStatus", site.TempPath, run, true)["rowCnt"]);
            }
        }
        finally
        {
            site.NewSession();
        }
    }

    [Fact]
    public void RunTakesTheClientsFilterAndGroupFilterStrings()
    {
        string reportData = (string)Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Customers", "html", false, true, "")["Data"]["ReportData"];
        string northOrEast = "Customers.region|^|oo|^|North|~|East|^||^|true|^||^|0|^|0";
        Assert.Equal("Alder North Cedar North Damson East", Cells((string)Value("Controls.HtmlViewer.GetPage", Run(reportData, "html", northOrEast), 1)["Html"]));
        string lastName = "Customers.name|^|wrEntireDataSet|^|max|^|true";
        Assert.Equal("Damson East", Cells((string)Value("Controls.HtmlViewer.GetPage", Run(reportData, "html", northOrEast, lastName), 1)["Html"]));
    }

    [Fact]
    public void ViewerSaveKeepsTheFiltersTheClientChanged()
    {
        string reportData = (string)Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Customers", "html", false, true, "")["Data"]["ReportData"];
        string run = Run(reportData, "html");
        var adjustments = new JObject { ["filterStr"] = "Customers.region|^|oo|^|North|~|East|^||^|true|^||^|0|^|0" };
        // saved through an action: the action event sees the report with the client's filters
        var action = new JObject { ["EventName"] = "ActiveReport", ["ReportType"] = "htmlviewer", ["ReportData"] = reportData, ["ExecutionId"] = run,
            ["ReportSaveDataJson"] = new JObject { ["Adjustments"] = adjustments }.ToString() };
        Assert.Contains("FilterText=\"Customers.region\"", (string)Value("Callbacks.Core.ExecuteAction", action.ToString(), new object[0])["UserResponse"]);
        // the viewer's Save As stores it with them: the stored report runs filtered
        Assert.True((bool)Value("Callbacks.Execute.SaveReport", "Sales\\NorthOrEast", reportData, AdminSite.Obj("Client.ClientReportAdjustments", adjustments), run, true));
        // reopened in the viewer (the client's filters are no prompting ones)
        string saved = (string)Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\NorthOrEast", "html", false, true, "")["Data"]["ReportData"];
        Assert.Equal("Alder North Cedar North Damson East", Cells((string)Value("Controls.HtmlViewer.GetPage", Run(saved, "html"), 1)["Html"]));
    }

    [Fact]
    public void TileRunTakesThePromptsValueBesideTheReportsOwnFilter()
    {
        // region North (the report's own filter) and a prompted name other than ...: the client's filter row names the prompt's place (1)
        var tile = new JObject { ["Id"] = 1, ["ReportName"] = "Sales\\NorthBut", ["Bounds"] = new JObject { ["Width"] = 400, ["Height"] = 300 } };
        var adjustments = new JObject { ["filterStr"] = "Customers.name|^|net|^|Alder|^||^|true|^|false|^|0|^|0|^|1" };
        var run = Value("Callbacks.Execute.StartExecuteDashboardReport", AdminSite.Obj("Client.ClientDashboardAdvancedReportItem", tile), null, null, null,
            AdminSite.Obj("Client.ClientReportAdjustments", adjustments), false, null);
        // psql: select name, region from customers where region = 'North' and name <> 'Alder'
        string first = Wait((string)run["ExecutionId"]);
        Assert.Equal("Cedar North", Cells((string)Value("Controls.HtmlViewer.GetPage", first, 1)["Html"]));
        // the viewer's re-run of that run with the same filter row
        string reportData = (string)Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\NorthBut", "html", false, true, "")["Data"]["ReportData"];
        var again = Value("Callbacks.Execute.StartReExecute", reportData, AdminSite.Obj("Client.ClientReportAdjustments", adjustments), null, first, "html", null, "");
        Assert.Equal("Cedar North", Cells((string)Value("Controls.HtmlViewer.GetPage", Wait((string)again["ExecutionId"]), 1)["Html"]));
    }

    [Fact]
    public void LinkedCellRunsTheLinkedReportForItsRow()
    {
        string reportData = (string)Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Linked", "html", false, true, "")["Data"]["ReportData"];
        string parent = Run(reportData, "html");
        string html = (string)Value("Controls.HtmlViewer.GetPage", parent, 1)["Html"];
        var link = Regex.Match(html, "<td class=\"wrLinkedCell\" data-lnkrep=\"([^\"]*)\" data-lnkudf=\"([^\"]*)\" data-lnkfld=\"([^\"]*)\" data-lnkval=\"([^\"]*)\">Cedar</td>");
        Assert.True(link.Success, html);
        Func<int, string> attr = n => WebUtility.HtmlDecode(link.Groups[n].Value);
        var linked = Value("Callbacks.Execute.StartExecuteLinked", null, AdminSite.Obj("Client.ClientReportAdjustments", new JObject()), null, attr(1), attr(3), attr(4), false, parent, attr(2));
        Assert.Equal("4 40.00 5 2.00", Cells((string)Value("Controls.HtmlViewer.GetPage", Wait((string)linked["ExecutionId"]), 1)["Html"]));
    }

    [Fact]
    public void ReportOpenedFromExecuteToUrlsUrlRunsWithItsFilter()
    {
        var north = AdminSite.Obj("Client.ClientExternalFilters", new { Filters = new[] { new { Text = "Customers.region", Values = new[] { "North" } } } });
        string url = (string)Value("Callbacks.Execute.ExecuteToUrl", "Sales\\Customers", north, null, "html", site.Host.BaseUrl, "LanvalinHome.aspx", "");
        Assert.StartsWith(site.Host.BaseUrl + "LanvalinHome.aspx?api=", url);
        site.NewSession(url.Substring(site.Host.BaseUrl.Length));
        try
        {
            // the url's Api session: the viewer opens its report (isApi) and runs it
            string reportData = (string)Value("Client.BaseExecuteCtrl.LoadCallback", "", "html", true, true, "")["Data"]["ReportData"];
            Assert.Equal("Alder North Cedar North", Cells((string)Value("Controls.HtmlViewer.GetPage", Run(reportData, "html"), 1)["Html"]));
        }
        finally
        {
            site.NewSession();
        }
    }

    [Fact]
    public void ExpressReportOfTheClientRunsAsPosted()
    {
        Func<string, object> column = field => new { Width = 100, HeaderCell = new { Text = "" }, BodyCell = new { Text = field }, AggregateMethod = "none", GroupTotalCells = new object[0] };
        var express = AdminSite.Obj("Client.ClientExpressReport", new { Name = new { Name = "", OriginalName = "" }, Description = new { Description = "" },
            Categories = new { Categories = new[] { new { Name = "customers", Category = "customers" } } }, Filters = new { FilterGridInfo = "<table></table>" },
            Sorts = new { Sorts = new[] { new { SortText = "customers.name", SortAscending = true } } },
            Layout = new { Columns = new[] { column("customers.name"), column("customers.region") } }, Options = new { ExportType = "html", NoDataRenderType = "ShowReport", FilterExecutionWindow = "default", AllowExportHtml = true } });
        Func<string> run = () => Cells((string)Value("Controls.HtmlViewer.GetPage",
            Run((string)Value("Client.BaseExecuteCtrl.ExpressLoadCallback", "", "html", false, true, express, "")["Data"]["ReportData"], "html"), 1)["Html"]).Trim();
        // the session's first call, and after another report was opened: the posted columns alone
        site.NewSession();
        Assert.Equal("Alder North Birch South Cedar North Damson East", run());
        Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\CustOrders", "html", false, true, "");
        Assert.Equal("Alder North Birch South Cedar North Damson East", run());
    }

    [Fact]
    public void ChainedReportsInfoAndViewerTakeItsOwnOutputChoices()
    {
        var chained = new { Id = "", Name = new { Name = "Sales\\Chain" }, Description = new { Description = "" }, FilterPrompts = new { Values = new object[0] },
            ParameterPrompts = new { Values = new object[0] }, ReportItems = new[] { new { ReportName = "Sales\\Customers", FilterValues = new { Values = new object[0] } } },
            Options = new { ExportType = "default", AllowExportCsv = true, AllowExportExcel = false, AllowExportPdf = false, AllowExportRtf = false, ReportNoDataRenderAction = "show" } };
        Value("Controls.ChainedDesignCtrl.SaveCallback", AdminSite.Obj("Client.ClientChainedReport", chained), true);
        var info = Value("Controls.ReportsCtrl.GetReportInfo", "Sales\\Chain", "");
        Assert.Equal("chained False True", info["Type"] + " " + info["AllowPdf"] + " " + info["AllowCsv"]);
        // opened in its default type: the site's pdf is not allowed, nor rtf, so csv; its options as the designer offers them
        var start = Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Chain", "default", false, true, "")["Data"];
        Assert.Equal("csv default False", start["ExportType"] + " " + start["Report"]["Options"]["ExportType"] + " " + start["Report"]["Options"]["AllowExportPdf"]);
    }

    [Fact]
    public void ViewerRefusesAMissingReportAndAFilterWithoutValue()
    {
        Assert.Equal("ReportNotFoundMsg", (string)site.Call("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Nope", "html", false, true, "")["messageText"]);
        Assert.Equal("ReportErrorsExecuteMsg", (string)site.Call("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Region", "html", false, true, "")["messageText"]);
    }

    /// <summary>A prompted filter without a value is asked for: the report opens, runs with the value given and refuses an emptied one.</summary>
    [Fact]
    public void ViewerAsksForAPromptedFilterWithoutValue()
    {
        string region = File.ReadAllText(Path.Combine(site.Host.Root, "Reports/Sales/Region.wr"));
        File.WriteAllText(Path.Combine(site.Host.Root, "Reports/Sales/Ask.wr"), region.Replace("Operator=\"EqualTo\"", "Operator=\"EqualTo\" Prompt=\"true\"")
            .Replace("</Rows>", "</Rows><Design><Entity Name=\"Customers\" /></Design>"));
        string reportData = (string)Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Ask", "html", false, true, "")["Data"]["ReportData"];
        string row = "Customers.region|^|et|^|{0}|^||^|true|^|false|^|0|^|0|^|0";
        string csv = site.Send("ExecuteExport.aspx?eid=" + Run(reportData, "csv", string.Format(row, "North")) + "&l=en-us&bt=Chrome", null, null, out _);
        Assert.Equal("Alder,North\nCedar,North", csv.Replace("\r\n", "\n").Trim());
        string id = Run(reportData, "csv", string.Format(row, ""));
        Assert.Equal("Filter on Customers.region has no value.", (string)Value("Callbacks.Execute.GetStatus", site.TempPath, id, true)["msg"]);
    }

    [Fact]
    public void CoreCallbacksAnswerAndKeepUserPreferences()
    {
        Assert.Equal("WebReports.xml", (string)Value("Callbacks.Core.GetVersionInfo")["configFn"]);
        Assert.Equal(JTokenType.Null, Value("Callbacks.Core.RenewSession").Type);
        Assert.NotNull(Value("Callbacks.Core.GetLanguageInfo", "True", true)["Html"]);
        Value("Callbacks.Core.SetUserPreference", "theme", "dark blue");
        Assert.Equal("dark blue", (string)Value("Callbacks.Core.GetUserPreference", "theme"));
    }
}
