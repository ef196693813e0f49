using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using WebReports.Tests;
using Xunit;

/// <summary>The built UI site (sites/WebReportsUI) served for the tests of this class.</summary>
public sealed class UiSite : IDisposable
{
    public readonly SiteHost Host = new SiteHost("sites/WebReportsUI");

    public string Get(string path)
    {
        HttpStatusCode status;
        string body = Host.Send("GET", path, null, out status, null);
        Assert.True(status == HttpStatusCode.OK, path + ": " + status + "\n" + body);
        return body;
    }

    /// <summary>An AJAX call as the client sends it: POST /&lt;Class&gt;.&lt;Method&gt;.ajax with {"args":[...]}.</summary>
    public string Ajax(string classAndMethod, string argsJson)
    {
        HttpStatusCode status;
        return Host.Send("POST", classAndMethod + ".ajax", "{\"args\":" + argsJson + "}", out status);
    }

    public void Dispose() { Host.Dispose(); }
}

public class UiSiteTests : IClassFixture<UiSite>
{
    const string Settings = "{\"className\":\"Settings\",\"value\":\"{\\\"Language\\\":\\\"en-us\\\"}\"}";
    readonly UiSite site;

    public UiSiteTests(UiSite site) { this.site = site; }

    [Fact]
    public void StatusPageShowsTheEngineStatus()
    {
        string html = site.Get("ApiStatus.aspx");
        Assert.Contains("id=\"WebReportsStatus_wrWebReportsStatus\"", html);
        Assert.Contains("<td>Version</td>", html);
        Assert.Contains("WrCssResource.axd?type=WebReports&amp;themeFolder=Basic", html);
    }

    [Theory]
    [InlineData("LanvalinHome.aspx")]
    [InlineData("ApiHome.aspx")]
    [InlineData("LanvalinJSEmbed.aspx")]
    public void HomePagesShowTheMainLayout(string page)
    {
        string html = site.Get(page);
        Assert.Contains("id=\"WebReportsCtrl_MainSplitter_SplitterContainer\"", html);
        Assert.Contains("data-key=\"start\"", html); // the Getting Started tab
        Assert.Contains("WrScriptResource.axd?s=WebReportsCtrl", html);
    }

    [Fact]
    public void HomePageListsTheSessionsFoldersAndReports()
    {
        string folder = Directory.CreateDirectory(Path.Combine(site.Host.Root, "Reports", "Library", "Sales")).FullName;
        File.WriteAllText(Path.Combine(folder, "Orders.wr"), "<Report Name=\"Library/Sales/Orders\" ReportType=\"Advanced\" />");
        string html = site.Get("LanvalinHome.aspx");
        Assert.Contains("<span>Library</span>", html);
        Assert.Contains("<span>Sales</span>", html);
        Assert.Contains("data-reporttype=\"advanced\">Orders</span>", html);
        Assert.Contains("id=\"wrReportTreeExportTypeMenu\"", html); // the export menu of the tree's export buttons
        Assert.Contains("class=\"wrExportSelectContainer\" style=\"display:none\"", html); // without buttons of its own
        Assert.Contains("AddRootFolderButton", html); // the default role manages every folder
    }

    [Fact]
    public void HomePageOpensTheApiSessionOnlyWithItsKey()
    {
        var api = new WebReports.Api.Api(site.Host.Root, "WebReports.xml", null, true);
        api.SaveData();
        string query = api.GetUrlParamString("LanvalinHome.aspx");
        Assert.Contains("MainSplitter", site.Get(query));
        string refused = site.Get(query.Replace("apikey=", "apikey=x"));
        Assert.Contains("You are not authorized to view this page.", refused);
        Assert.DoesNotContain("MainSplitter", refused);
    }

    [Fact]
    public void RestSessionsAppUrlOpensTheDesignersOnItsActionAndReport()
    {
        using (var ui = new ExecSite())
        {
            // the web service site's engine folder is the UI site's (as the two are installed), with the REST user
            string config = Path.Combine(ui.Host.Root, "Config/WebReports.xml");
            File.WriteAllText(config, File.ReadAllText(config).Replace("<General>", "<General><UserId>restuser</UserId><RESTKey>restkey</RESTKey>"));
            using (var ws = new SiteHost("sites/WebServiceApi", root => File.WriteAllText(Path.Combine(root, "Config/WebReportsApi.xml"),
                "<NewDataSet><webreportsapi><apppath>" + ui.Host.Root + "</apppath><webreportsbaseurl>" + ui.Host.BaseUrl + "</webreportsbaseurl></webreportsapi></NewDataSet>")))
            {
                Func<string, string, string, string> rest = (method, path, body) =>
                    ws.Send(method, "rest/" + path, body, out _, "application/json", WebServiceSite.Auth, "Accept: application/json");
                Func<string, string> expressView = session =>
                {
                    string appUrl = (string)JObject.Parse(session)["AppUrl"];
                    Assert.StartsWith(ui.Host.BaseUrl + "ApiHome.aspx?api=", appUrl);
                    ui.NewSession(appUrl.Substring(ui.Host.BaseUrl.Length));
                    return (string)ui.Call("Controls.ExpressViewDesignCtrl.NewReportCallback")["value"]["Html"];
                };
                // action View: the ExpressView designer is read-only (its right pane buttons hidden)
                string created = rest("POST", "Sessions", "{\"ApiAction\":\"View\"}");
                string html = expressView(created);
                Assert.Contains("ExpressViewRightPaneButtonDiv\" style=\"display:none;\"", html);
                Assert.Contains("ExpressViewReportInfoContainer", html);
                // a default report name: no report info panel to rename it
                string sid = (string)JObject.Parse(created)["Id"];
                rest("PATCH", "Settings?sid=" + sid, "{\"DefaultReportName\":\"Sales\\\\Orders\"}");
                Assert.DoesNotContain("ExpressViewReportInfoContainer", expressView(rest("GET", "Sessions/" + sid, null)));
            }
        }
    }

    [Fact]
    public void SoapSessionsStatementDataObjectIsDesignedAndRunInTheUiSession()
    {
        using (var ui = new ViewerSite())
        using (var ws = new SiteHost("sites/WebServiceApi", root => File.WriteAllText(Path.Combine(root, "Config/WebReportsApi.xml"),
            "<NewDataSet><webreportsapi><apppath>" + ui.Host.Root + "</apppath><writelog>false</writelog><throwexceptiononerror>true</throwexceptiononerror></webreportsapi></NewDataSet>")))
        {
            // a report on the session's statement data object, its amount named by the alias
            File.WriteAllText(Path.Combine(ui.Host.Root, "Reports/Sales/Big.wr"), "<Report Name=\"Sales/Big\" ReportType=\"Advanced\" ExportType=\"Html\"><Sorts>" +
                "<Sort SortText=\"BigOrders.id\" AscendingFlag=\"true\" /></Sorts><Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"Customers.name\" />" +
                "<Cell Type=\"Data\" Text=\"BigOrders.Amount\" /></Row></Rows><Design><Entity Name=\"BigOrders\" Category=\"BigOrders\" /><Column Width=\"150\" />" +
                "<Column Width=\"80\" /></Design></Report>");
            string batch = "[[\"InitializeApi\"],[\"Parameter_Add\",\"\",\"minamt\",\"3\",4,false,\"Min\"],[\"DataObject_Add2\",\"\",\"Sales\",4,\"BigOrders\"," +
                "\"bigorders\",\"BigOrders\",\"id\",\"Sales\",\"select id, customer_id, amount from orders where amount > @minamt@\",\"minamt\",\"\"]," +
                "[\"DataObject_SetColumnAlias\",\"\",\"BigOrders\",\"amount\",\"Amount\"],[\"Join_Add\",\"\",\"BigOrders\",\"customer_id\",\"Customers\",\"id\",0,1,0]," +
                "[\"ReportObject_Activate\",\"\",\"Sales/Big\"],[\"SetAction\",\"\",2,\"Sales\"],[\"GetUrlParamString\",\"\"]]";
            const string ns = "http://www.reportservice.example/";
            string envelope = "<Envelope xmlns=\"http://schemas.xmlsoap.org/soap/envelope/\"><Body><BatchCallJson xmlns=\"" + ns + "\"><functionJsonStr>" +
                WebUtility.HtmlEncode(batch) + "</functionJsonStr></BatchCallJson></Body></Envelope>";
            string answer = ws.Send("POST", "Api.asmx", envelope, out _, "text/xml; charset=utf-8", "SOAPAction: \"" + ns + "BatchCallJson\"");
            string result = WebUtility.HtmlDecode(Regex.Match(answer, "<BatchCallJsonResult>(.*)</BatchCallJsonResult>").Groups[1].Value);
            ui.NewSession("LanvalinHome.aspx?" + (string)JArray.Parse(result).Last);
            // under EditReport the designer lists the statement's columns (its parameter bound), the aliased one by its alias
            Assert.Contains("data-data=\"BigOrders.Amount\"", (string)ui.Value("Client.BaseDesignCtrl.LoadCallback", "", true, "", false)["Html"]);
            // the viewer runs the session's report: orders over the parameter's 3.00 (psql), the alias read as its column
            string reportData = (string)ui.Value("Client.BaseExecuteCtrl.LoadCallback", "", "html", true, true, "")["Data"]["ReportData"];
            Assert.Equal("Alder 10.50 Alder 20.00 Birch 5.25 Cedar 40.00 Damson 99.99", ViewerSite.Cells((string)ui.Value("Controls.HtmlViewer.GetPage", ui.Run(reportData, "html"), 1)["Html"]));
        }
    }

    [Fact]
    public void AjaxCallLoadsAControlWithItsLanguageText()
    {
        JObject response = JObject.Parse(site.Ajax("Controls.GettingStartedCtrl.LoadCallback", "[{\"value\":\"wrStart\"},{\"value\":\"\"}," + Settings + "]"));
        Assert.False((bool)response["isError"]);
        Assert.Matches("^<div id=\"wr[0-9a-f]+_wrStart\"></div>$", (string)response["value"]["Html"]);
        Assert.Equal("Getting Started", (string)response["value"]["LanguageData"]["Html"]);
        Assert.Equal("TabHomeSelected.png", (string)response["value"]["ImageName"]);
    }

    [Fact]
    public void LanguageResourceServesTheLanguageFile()
    {
        JObject text = JObject.Parse(site.Get("WrLanguageResource.axd?language=en-us"));
        Assert.Equal("Getting Started", (string)text["GettingStartedTab"]["Html"]);
        Assert.Equal("Getting started with reports", (string)text["GettingStartedTab"]["Tooltip"]);
        Assert.Null(text["UnauthorizedMsg"]["Tooltip"]); // empty members are left out
        Assert.Equal("Error loading language file; unable to continue properly", site.Get("WrLanguageResource.axd?language=xx-none"));
    }

    /// <summary>No item shows its key's words with the screen's machinery in them ("Function name placeholder", "Btn ETL", "Action event none").</summary>
    [Fact]
    public void LanguageItemsReadAsScreenTextsNotAsTheirKeys()
    {
        var machinery = new[] { "ctrl", "btn", "lbl", "placeholder", "checkbox", "dd", "menu", "dialog", "radial", "none", "txt", "msg" };
        Func<string, string[]> words = s => Regex.Matches(s, "[A-Z]+(?![a-z])|[A-Z]?[a-z]+|[0-9]+").Cast<Match>().Select(m => m.Value.ToLowerInvariant()).ToArray();
        JObject text = JObject.Parse(site.Get("WrLanguageResource.axd?language=en-us"));
        var named = text.Properties().Where(p =>
        {
            string[] key = words(p.Name);
            string[] shown = words((string)p.Value["Html"] ?? "");
            bool fromKey = shown.Length > 0 && shown.Length <= key.Length
                && Enumerable.Range(0, key.Length - shown.Length + 1).Any(i => key.Skip(i).Take(shown.Length).SequenceEqual(shown));
            return fromKey && (shown.Length > 1 ? shown.Intersect(machinery).Any() : shown[0] != "none" && machinery.Contains(shown[0]));
        }).Select(p => p.Name + ": " + p.Value["Html"]);
        Assert.Empty(named);
    }

    [Theory]
    [InlineData("Controls.GettingStartedCtrl.NoSuchMethod")]
    [InlineData("NoSuchClass.LoadCallback")]
    public void UnknownClassOrMethodGivesTheErrorBody(string call)
    {
        Assert.Equal("{\"value\":\"Error\",\"isError\":true}", site.Ajax(call, "[" + Settings + "]"));
    }
}
