using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using WebReports.Tests;
using Xunit;

/// <summary>The admin screens AdminTests leaves: login, the general pages, ETL (unlicensed), functions, metadata, options.</summary>
public class AdminScreensTests : IClassFixture<AdminSite>
{
    readonly AdminSite site;

    public AdminScreensTests(AdminSite site) { this.site = site; }

    string Html(string method, params object[] args) { return (string)site.Call(method, args)["value"]["Html"]; }

    JObject SaveGeneral(object wrapper) { return site.Call("Controls.AdminGeneralMasterCtrl.OkCallback", AdminSite.Obj("Callbacks.Data.AdminGeneralWrapperOkParcel", wrapper)); }

    /// <summary>Sets the stored config's admin user, password (stored hashed) and REST key, as a hand edit would.</summary>
    void SetUser(string user, string password, string restKey)
    {
        string fn = Path.Combine(site.Host.Root, "Config/WebReports.xml");
        string hash = password == null ? "" : Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(password)));
        File.WriteAllText(fn, Regex.Replace(File.ReadAllText(fn), "<(UserId|Password|RESTKey)>.*?</\\1>", "").Replace("<General>",
            "<General><UserId>" + user + "</UserId><Password>" + hash + "</Password><RESTKey>" + restKey + "</RESTKey>"));
    }

    /// <summary>Admin.aspx posted back with the login dialog's user and password (a session of its own).</summary>
    string PostLogin(string user, string password)
    {
        using (var client = new WebClient())
        {
            client.Headers[HttpRequestHeader.UserAgent] = "Mozilla/5.0";
            client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            try { return client.UploadString(site.Host.BaseUrl + "Admin.aspx", "__VIEWSTATE=&WebAdminCtrl%24ufInput=" + user + "&WebAdminCtrl%24pfInput=" + password); }
            catch (WebException e) when (e.Response != null) { return new StreamReader(e.Response.GetResponseStream()).ReadToEnd(); }
        }
    }

    [Fact]
    public void LoginRefusesABadPasswordAndLetsTheRightOneIn()
    {
        Assert.Contains("PasswordInput", Html("Controls.AdminLoginCtrl.LoadCallback", ""));
        SetUser("admin", "secret", "");
        string refused = PostLogin("admin", "wrong");
        Assert.Contains("not authorized", refused);
        Assert.DoesNotContain("data-key=\"sources\"", refused);
        Assert.Contains("data-key=\"sources\"", PostLogin("admin", "secret"));
    }

    [Fact]
    public void GeneralPagesLoadAndSave()
    {
        foreach (string page in new[] { "Main", "Feature", "Filter", "Database", "User", "Other" })
            Assert.Contains("wrAdmin", Html("Controls.AdminGeneral" + page + "Ctrl.LoadCallback"));
        Assert.Contains("MainCtrlContainer", Html("Controls.AdminGeneralMasterCtrl.LoadCallback", "main"));
        JObject saved = SaveGeneral(new
        {
            ProgrammableParcel = new { CallTypeParamName = "calltype", ColumnParamName = "cols", FilterParamName = "flt", SortParamName = "srt" },
            RemoteExecutionParcel = new { EnableScheduling = true, ScheduleRemotingHost = "127.0.0.1:8189", ScheduleManagerViewLevel = "company", CacheVisibilityLevel = "global", PasswordRequirement = "8" },
            // the pages' own option values
            CultureParcel = new { DateTimeTreatedAs = "Date" },
            FilterParcel = new { DefaultFilterExecutionWindow = "simpleop" },
            UserParcel = new { UserPreferenceStorage = "se" },
            OtherParcel = new { ExcelExportTarget = "v2010", SchemaAccessType = "Metadata" },
        });
        Assert.False((bool)saved["isError"] || saved["isMessage"] != null, saved.ToString());
        Assert.Contains("<ColumnParamName>cols</ColumnParamName>", site.Config);
        Assert.Contains("<ScheduleRemotingHost>127.0.0.1:8189</ScheduleRemotingHost>", site.Config);
        Assert.Contains("value=\"calltype\"", Html("Controls.AdminGeneralProgrammableObjectCtrl.LoadCallback"));
        Assert.Contains("value=\"127.0.0.1:8189\"", Html("Controls.AdminGeneralRemoteExecutionCtrl.LoadCallback"));
        // each page shows the option saved
        Assert.Contains("selected=\"selected\" value=\"company\"", Html("Controls.AdminGeneralRemoteExecutionCtrl.LoadCallback"));
        Assert.Contains("selected=\"selected\" value=\"Date\"", Html("Controls.AdminGeneralCultureCtrl.LoadCallback"));
        Assert.Contains("selected=\"selected\" value=\"simpleop\"", Html("Controls.AdminGeneralFilterCtrl.LoadCallback"));
        Assert.Contains("selected=\"selected\" value=\"se\"", Html("Controls.AdminGeneralUserCtrl.LoadCallback"));
        Assert.Contains("selected=\"selected\" value=\"v2010\"", Html("Controls.AdminGeneralOtherCtrl.LoadCallback"));
        Assert.Contains("selected=\"selected\" value=\"Metadata\"", Html("Controls.AdminGeneralOtherCtrl.LoadCallback"));
        Assert.True((bool)site.Call("Controls.AdminGeneralRemoteExecutionCtrl.TestScheduler", "127.0.0.1:1")["isMessage"]); // nothing listens there
    }

    [Fact]
    public void ScreensShowTheLanguageFileText()
    {
        Assert.Contains(">Data<", site.AdminPage); // the tree's AdminDataNode
        Assert.Contains("wrTrSearchBox\" onkeyup=\"Utilities.TreeCtrl.OnSearchKeyUp(event);\" placeholder=\"Search\"", site.AdminPage); // the tree's search box
        Assert.DoesNotMatch("data-isgeneralsubnode=\"1\">(Admin|DefaultOutput)[A-Za-z]+<", site.AdminPage); // the settings under each general page
        foreach (string page in new[] { "Main", "Feature", "Filter", "Database", "User", "Other", "RemoteExecution", "Culture" })
            Assert.DoesNotMatch("<option value=\"[^\"]+\"[^>]*></option>", Html("Controls.AdminGeneral" + page + "Ctrl.LoadCallback"));
        Assert.DoesNotMatch("<option value=\"[^\"]+\"[^>]*></option>", Html("Controls.AdminServerEventMasterCtrl.LoadCallback", 0));
        string source = Html("Controls.AdminDataSourceMasterCtrl.LoadCallback", "", "", "", "", "");
        Assert.Contains(">New Data Source<", source);
        Assert.Contains(">OK</span>", source); // an admin screen's OK button
        Assert.Contains(">Database Timeout</span>", Html("Controls.AdminGeneralDatabaseCtrl.LoadCallback")); // the Database page's labels
        // the export menu's items (keys built from the export type) and a formula function's argument and example
        Assert.Matches("data-key=\"csv\"[^>]*><span class=\"wrPopupMenuItemText\"[^>]*>CSV<", Html("Controls.NewReportCtrl.LoadCallback", "express", "", false));
        JToken round = site.Call("Controls.FormulaEditorCtrl.GetAvailableFunctionsAndParameters")["value"]["FormulaInfos"].First(f => (string)f["Name"] == "ROUND");
        Assert.Equal("places: ROUND(2.345, 2)", (string)round["Arguments"][1]["Name"] + ": " + (string)round["Example"]);
    }

    [Fact]
    public void EtlScreensLoadAndTheLicenceRefuses()
    {
        JObject saved = SaveGeneral(new { EtlParcel = new { ReportFolder = "Transforms" }, OtherParcel = new { LicenseKey = "NOT-A-KEY", ExcelExportTarget = "Xlsx", WriteLog = "false", SchemaAccessType = "Default" } });
        Assert.Contains("<EtlReportFolder>Transforms</EtlReportFolder>", site.Config);
        Assert.Contains("<LicenseKey>NOT-A-KEY</LicenseKey>", site.Config);
        Assert.Empty(saved["value"]["RegisteredFeatures"]); // the key grants nothing
        Assert.False((bool)saved["value"]["EtlFolderExists"]);
        string etlPage = Html("Controls.AdminGeneralMasterCtrl.LoadCallback", "etl");
        Assert.Contains("EtlCtrlContainer\" class=\"wrAdminGeneralCtrlDiv\" style=\"display:;\"", etlPage);
        Assert.Contains("value=\"Transforms\"", etlPage);
        // the schedule manager's frame opens the home page on the page's Api session
        string frame = WebUtility.HtmlDecode(Regex.Match(etlPage, "data-src=\"([^\"]+)\"").Groups[1].Value);
        Assert.Contains("data-sessionnum", Encoding.UTF8.GetString(site.Fetch(frame)));
        string other = Html("Controls.AdminGeneralOtherCtrl.LoadCallback");
        Assert.Contains("value=\"NOT-A-KEY\"", other);
        Assert.DoesNotContain("max-height:20px", other); // no licence description
        Assert.Contains("EtlReportTreeReportMenu", Html("Controls.AdminEtlReportsCtrl.LoadCallback", ""));
        Assert.True((bool)site.Call("Controls.AdminEtlReportDesignCtrl.LoadCallback", "", 1)["isMessage"]); // no scheduler service to design for

        // the ETL job screen: its execute button says why it is off, and saving a job is refused
        string job = Html("Controls.AdminEtlCtrl.LoadCallback", (object)null);
        Assert.Contains("title=\"ETL needs a licence with the ETL feature.\"", job);
        Assert.Contains("data-type=\"postgres\">Seed", job);
        Assert.Matches("value=\"weekday\" id=\"\\w+_DailyEveryWeekdayRB\"", job); // the daily radios post apart
        Assert.False((bool)site.Call("Controls.AdminEtlCtrl.IsDataObjectNameValid", 1, "orders")["value"]); // the target exists
        Assert.True((bool)site.Call("Controls.AdminEtlCtrl.IsDataObjectNameValid", 1, "etl_orders")["value"]);
        object etl = new { OrigEtlName = "", EtlName = "LoadOrders", ReportName = "Transforms\\Orders", DataSourceId = 1, ObjectName = "etl_orders", IsEnabled = true, ClearExistingData = true };
        object daily = new { recurrencePattern = "daily", scheduleTime = "2026-12-13T02:00:00", rangeStartDate = "2026-12-13T00:00:00", isRangeNoEnd = true };
        JObject refused = site.Call("Controls.AdminEtlCtrl.OkCallback", AdminSite.Obj("Controls.AdminEtlParcel", etl), AdminSite.Obj("Controls.ScheduleReportFinishPackage", daily), false);
        Assert.Equal("ETL needs a licence with the ETL feature.", (string)refused["messageText"]);
        Assert.DoesNotContain("LoadOrders", site.Config);
    }

    static object Code(string code) { return new { Language = 0, ReferenceStr = "", NamespaceStr = "", ProgramCode = code }; }

    [Fact]
    public void FilterFunctionsAndArgumentInfo()
    {
        object week = new { Name = "LastWeek", Description = "A week ago", Category = "Dates", FilterReturnType = "Date", Weight = 1, codeParcel = Code("return DateTime.Today.AddDays(-7);"), OrigName = "" };
        site.Call("Controls.AdminCustomFilterFunctionCtrl.OkCallback", AdminSite.Obj("Controls.AdminCustomFilterFunctionParcel", week));
        Assert.Contains("<FilterReturnType>Date</FilterReturnType>", site.Config);
        JObject loaded = site.Call("Controls.AdminCustomFilterFunctionCtrl.LoadCallback", "LastWeek");
        Assert.Contains("AddDays(-7)", (string)loaded["value"]["Html"]);
        Assert.Equal("TreeDate.png", (string)loaded["value"]["ImageName"]);
        object broken = new { Name = "Bad", codeParcel = Code("return DateTime.Today") };
        Assert.Contains("Line", (string)site.Call("Controls.AdminCustomFilterFunctionCtrl.TestConnection", AdminSite.Obj("Controls.AdminCustomFilterFunctionParcel", broken))["messageText"]);
        site.Call("Controls.AdminCustomFilterFunctionCtrl.DeleteCallback", "LastWeek");
        Assert.DoesNotContain("LastWeek", site.Config);
        Assert.Contains("EndOfMonth", site.Call("Controls.AdminGeneralFilterCtrl.RestoreDateFilterFunctionsCallback")["value"]["Data"].ToString());
        Assert.Contains("EndOfMonth", site.Config); // the built-in date filter functions are back

        object twice = new { Name = "Twice", Description = "", Category = "Math", VariableArguments = true, AvailableIn = 0, codeParcel = Code("return 2;"), OrigName = "",
            Arguments = new[] { new { Name = "value", Description = "The number", Optional = false } } };
        site.Call("Controls.AdminCustomFunctionCtrl.OkCallback", AdminSite.Obj("Controls.AdminCustomFunctionParcel", twice));
        JObject data = (JObject)site.Call("Controls.AdminCustomFunctionCtrl.LoadCallback", "Twice", false)["value"]["Data"];
        Assert.Equal("The number", (string)data["args"][0]["Description"]);
        Assert.True((bool)data["variableArgs"]);
        Assert.Contains("wrAdminFunctionArgumentList", Html("Controls.AdminFunctionArgumentInfoCtrl.LoadCallback", "Twice"));
        site.Call("Controls.AdminCustomFunctionCtrl.DeleteCallback", "Twice");
    }

    [Fact]
    public void BuiltInDateFunctionsEvaluateInTheEditorAndInARun()
    {
        site.Call("Controls.AdminGeneralFilterCtrl.RestoreDateFilterFunctionsCallback");
        Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd") + " 00:00:00.000", (string)site.Call("Controls.EditCtrl.GetDateFunctionValue", "=Today()")["value"]);
        // a run filtered on the start of the year (the value in its statement): the orders before it, none from it on, as psql finds them
        string report = "<Report Name=\"Dated\" ReportType=\"Advanced\"><Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"orders.id\" /></Row></Rows></Report>";
        string filter = "orders.order_date|^|{0}|^|=StartOfYear()|^||^|true|^||^|0|^|0";
        Assert.EndsWith(" < '" + DateTime.Today.Year + "-01-01 00:00:00'", (string)site.Call("Callbacks.Execute.GetReportSQL", report, string.Format(filter, "lt"), "", null, "html", false, null)["value"][0]["statement"]);
        string tempPath = WebReports.Api.Common.SymmetricCryptography.EncryptData("", false);
        Func<string, string> run = op =>
        {
            string id = (string)site.Call("Callbacks.Execute.StartExecute", report, string.Format(filter, op), "", null, "html", true, null, null, null, null)["value"]["ExecutionId"];
            for (int i = 0; i < 60 && (bool)site.Call("Callbacks.Execute.GetStatus", tempPath, id, true)["value"]["isExecuting"]; i++) System.Threading.Thread.Sleep(300);
            return string.Join(" ", Regex.Matches((string)site.Call("Controls.HtmlViewer.GetPage", id, 1)["value"]["Html"], "<td[^>]*>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value));
        };
        Assert.Equal("1 2 3 4 5 6", run("lt"));
        Assert.Equal("", run("gte"));
    }

    [Fact]
    public void BulkMetadataAndMapTerms()
    {
        Assert.Contains("order_date (", Html("Controls.AdminBulkMetaDataCtrl.LoadCallback", "1"));
        Assert.Contains("Name=\"order_date\"", site.Config);
        Assert.Contains("orders already has metadata", Html("Controls.AdminBulkMetaDataCtrl.LoadCallback", "1"));

        Assert.Contains("MapTermsSignatureInput", Html("Controls.AdminMapTermsDialogCtrl.LoadCallback"));
        SaveGeneral(new { FeatureParcel = new { ShowMapWizard = true, MapTermsSignature = "Ada Lovelace", DockPlacement = "left", ShowHtmlToolbar = "AutoHide", VisualizationDbRowLimit = 777 } });
        Assert.Contains("<MapTermsSignature>", site.Config);
        Assert.DoesNotContain("Ada Lovelace", site.Config); // kept encrypted
        Assert.Contains("<VisualizationDbRowLimit>777</VisualizationDbRowLimit>", site.Config);
        string feature = Html("Controls.AdminGeneralFeatureCtrl.LoadCallback");
        Assert.Contains("id=\"wr", feature);
        Assert.Matches("id=\"[^\"]*VisualizationDbRowLimit[^>]*value=\"777\"", feature);
    }

    [Fact]
    public void ConfigOptionsSaveAndCheckTheParent()
    {
        site.Call("Controls.AdminConfigOptionCtrl.OkCallback", AdminSite.Obj("Controls.AdminConfigOptionOkParcel", new { ConfigurationType = "STATIC", LifeSpan = "30", Parent = "" }));
        Assert.Contains("<LifeSpan>30</LifeSpan>", site.Config);
        Assert.Contains("30", Html("Controls.AdminConfigOptionCtrl.LoadCallback"));
        Assert.True((bool)site.Call("Controls.AdminConfigOptionCtrl.TestParent", "NoSuchConfig")["isMessage"]);
        Assert.True((bool)site.Call("Controls.AdminConfigOptionCtrl.OkCallback", AdminSite.Obj("Controls.AdminConfigOptionOkParcel", new { ConfigurationType = "DYNAMIC", LifeSpan = "5", Parent = "NoSuchConfig" }))["isMessage"]);
        Assert.DoesNotContain("NoSuchConfig", site.Config);
    }

    [Fact]
    public void GettingStartedKeysAndSqlObjects()
    {
        Assert.Contains("_Intro\"", Html("Controls.AdminGettingStartedCtrl.LoadCallback", "Intro", ""));
        object orders = new { Name = "orders", Alias = "orders", Type = "table", SourceId = 1, IdString = "orders", KeyString = "customer_id", OrigAlias = "orders", OrigId = "orders",
            SchemaAccessString = "Default", FilterDataSourceId = -1 };
        Assert.Contains("<option value=\"customer_id\" selected=\"selected\">", Html("Controls.AdminDataObjectKeyCtrl.LoadCallback", AdminSite.Obj("Callbacks.Data.AdminObjectParcel", orders)));
        Assert.Contains(">Seed</option>", Html("Controls.AdminDataObjectSQLCtrl.LoadDropdownObjectCallback", "orders", 1, false));
        Assert.False((bool)site.Call("Controls.AdminDataObjectSQLCtrl.TestConnection", "big", 1, "SELECT * FROM orders")["isError"]);
        Assert.True((bool)site.Call("Controls.AdminDataObjectSQLCtrl.TestConnection", "big", 1, "SELECT * FROM nosuchtable")["isError"]);
    }

    [Fact]
    public void DiscoveryAddsObjectsWithTheirJoinThenSkipsThem()
    {
        object request = new { SourceId = 1, Flags = new { IsAddJoins = true, IsPreview = false }, DiscoveryObjects = new object[] {
            new { SimpleName = "customers", ObjectType = "table", PKString = "id" },
            new { SimpleName = "orders", ObjectType = "table", PKString = "id", JoinInfos = new[] { new { ReferencedTableName = "customers", ColumnName = "customer_id", ReferencedColumnName = "id" } } } } };
        Func<JToken> discover = () => site.Call("Controls.AdminDataDiscoveryResponseCtrl.LoadCallback", AdminSite.Obj("Client.ClientMetadataRequestParcel", request))["value"]["Data"];
        JToken added = discover();
        Assert.Equal(2, added["CompleteObjects"].Count());
        Assert.Single(added["CompleteJoins"]);
        Assert.Contains("<Join EntityFromName=\"_customers_1\" EntityToName=\"_orders_1\"", site.Config);
        Assert.Equal(2, discover()["SkippedObjects"].Count()); // they exist now
    }

    [Fact]
    public void TestButtonsReportAMissingFolderAndMakeNone()
    {
        Assert.StartsWith("Folder not found", (string)site.Call("Controls.AdminGeneralMainCtrl.TestReportPath", "NoReports")["messageText"]);
        Assert.False(Directory.Exists(Path.Combine(site.Host.Root, "NoReports")));
        Directory.CreateDirectory(Path.Combine(site.Host.Root, "Reports"));
        Assert.Null(site.Call("Controls.AdminGeneralMainCtrl.TestReportPath", "Reports")["messageText"]);
        string theme = Path.Combine(site.Host.Root, "ApplicationThemes", "Mine");
        Assert.Equal("css", (string)site.Call("Controls.AdminGeneralMainCtrl.TestThemeFolder", "Mine")["value"]);
        Assert.False(Directory.Exists(theme));
        Directory.CreateDirectory(Path.Combine(theme, "Css"));
        Assert.Equal("images", (string)site.Call("Controls.AdminGeneralMainCtrl.TestThemeFolder", "Mine")["value"]);
        Assert.False(Directory.Exists(Path.Combine(theme, "Images")));
    }

    [Fact]
    public void ReportTreeLoadEventAddsItsNodeToTheHomeTree()
    {
        // an assembly method naming the session it is given: each home page's own new one
        string bin = Path.Combine(site.Host.Root, "bin");
        int source = AddAssemblySource("Shared", "using WebReports.UI.Controls; public class Shared {"
            + " public static object Nodes(WebReports.Api.Common.SessionInfo s, TreeNodeCollection n)"
            + " { n.Add(new TreeNode(\"Shared with \" + s.PageInfo.SessionNum)); return null; } }",
            Path.Combine(bin, "WebReports.dll"), Path.Combine(bin, "WebReportsApi.dll"));
        object nodes = new { Name = "SharedNodes", FuncName = "Shared.Nodes", DataSourceId = source, CodeParcel = (object)null, Id = 0,
            EventType = (int)WebReports.Api.Programmability.ServerEventType.ReportsCtrlLoadData };
        JArray saved = JArray.Parse((string)site.Call("Controls.AdminServerEventMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminServerEventParcelList",
            new { parcels = new[] { nodes } }))["value"]);
        string[] homes = Enumerable.Range(0, 6).Select(i => site.Host.Send("GET", "LanvalinHome.aspx", null, out HttpStatusCode _, null)).ToArray();
        site.Call("Controls.AdminServerEventMasterCtrl.DeleteCallback", (int)saved[0]["Id"]);
        foreach (string home in homes)
            Assert.Contains("<span>Shared with " + Regex.Match(home, "data-sessionnum=\"([^\"]+)\"").Groups[1].Value + "</span>", home);
    }

    [Fact]
    public void AssemblySourceListsItsMethodsForServerEvents()
    {
        // classes the worker cannot make (open generic, abstract) are left out of the list
        int id = AddAssemblySource("Hooks", "public class Hooks { System.Uri home = new System.Uri(\"http://x/\");"
            + " public static string OnStart(object s) { return null; } public string Audit(string r) { return r; } }"
            + " public class Box<T> { public T Get() { return default(T); } } public abstract class Base { public void Run() { } }");
        string dll = Path.Combine(site.Host.Root, "Hooks.dll");
        Assert.False((bool)site.Call("Controls.AdminDataSourceCtrl.TestConnection", "assembly", dll)["isError"]);
        Assert.True((bool)site.Call("Controls.AdminDataSourceCtrl.TestConnection", "assembly", dll + ".missing")["isError"]);
        // both name screens list them each time they open (the worker made Hooks with its System.Uri at the first)
        for (int i = 0; i < 6; i++)
        {
            string tree = Html("Controls.Admin" + (i % 2 == 0 ? "Server" : "Action") + "EventNameCtrl.LoadCallback", id.ToString());
            Assert.Contains("Hooks.OnStart", tree);
            Assert.Contains("Hooks.Audit", tree);
            Assert.DoesNotContain("Box", tree);
            Assert.DoesNotContain("Base.Run", tree);
            Assert.DoesNotContain("data-error", tree);
        }
        // a second source, in a folder of its own beside the helper dll its class needs, is listed and called once Hooks is in use
        string helper = Path.Combine(Directory.CreateDirectory(Path.Combine(site.Host.Root, "Plugins")).FullName, "Helper.dll");
        var parameters = new System.CodeDom.Compiler.CompilerParameters(new[] { "System.dll" }, helper);
        string code = "public class Helper { public string Name = \"helped\"; }";
        Assert.False(new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, code).Errors.HasErrors);
        int helped = AddAssemblySource("Plugins/Helped", "public class Helped { Helper helper = new Helper();"
            + " public string Greet(object s) { return helper.Name; } }", helper);
        Assert.Contains("Helped.Greet", Html("Controls.AdminServerEventNameCtrl.LoadCallback", helped.ToString()));
        object act = new { Name = "Greet", FuncName = "Helped.Greet", DataSourceId = helped, CodeParcel = (object)null, UserActionType = 0, ActionEventType = 0,
            ActionItemString = "", Id = 0 };
        int actId = (int)JArray.Parse((string)site.Call("Controls.AdminActionEventMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminActionEventParcelList",
            new { parcels = new[] { act } }))["value"])[0]["Id"];
        Assert.Equal("helped", (string)site.Call("Callbacks.Core.ExecuteAction", "{\"EventName\":\"Greet\"}", new object[0])["value"]["UserResponse"]);
        site.Call("Controls.AdminActionEventMasterCtrl.DeleteCallback", actId);
    }

    /// <summary>
    /// A new assembly data source of the .dll compiled from code (with System and the references) into the site's root (or the folder
    /// the name leads with); its id.
    /// </summary>
    int AddAssemblySource(string name, string code, params string[] references)
    {
        string dll = Path.Combine(site.Host.Root, name + ".dll");
        var parameters = new System.CodeDom.Compiler.CompilerParameters(new[] { "System.dll" }.Concat(references).ToArray()) { OutputAssembly = dll };
        var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, code);
        Assert.False(compiled.Errors.HasErrors);
        JObject saved = site.Call("Controls.AdminDataSourceMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminSourceParcelList",
            new { parcels = new[] { new { Name = Path.GetFileName(name), Type = "assembly", Conn = dll, OdbcDelimiter = "", SchemaName = "",
                OrigName = Path.GetFileName(name) } } }));
        return (int)JArray.Parse((string)saved["value"])[0]["SourceId"];
    }

    [Fact]
    public void AssemblyMethodsAndOwnCodeRunOnEveryEventPath()
    {
        int source = AddAssemblySource("Events", "public class Events { public static string Params(object session) { return \"Checked \" + session.GetType().Name; }"
            + " public static string Act(object session, string a, string b) { return a + \"|\" + (b ?? \"none\"); }"
            + " public static string Filter(object session, string sql, object sqlObject) { return sql.Length == 0 ? \"customers.id > 2\" : sql; }"
            + " public static string Statement(object session, string sql, object sqlObject) { return sql + \" LIMIT 1\"; } }");
        // the dialog and SQL events name methods of the assembly; the run's start event has code of its own
        Func<string, int, object> method = (name, type) => new { Name = name, FuncName = "Events." + name, DataSourceId = source, CodeParcel = (object)null, EventType = type, Id = 0 };
        object start = new { Name = "Start", FuncName = "", DataSourceId = -1, CodeParcel = Code("return null;"), EventType = 12, Id = 0 };
        JArray saved = JArray.Parse((string)site.Call("Controls.AdminServerEventMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminServerEventParcelList",
            new { parcels = new[] { method("Params", 5), method("Filter", 14), method("Statement", 13), start } }))["value"]);
        object act = new { Name = "Act", FuncName = "Events.Act", DataSourceId = source, CodeParcel = (object)null, UserActionType = 0, ActionEventType = 0, ActionItemString = "", Id = 0 };
        int actId = (int)JArray.Parse((string)site.Call("Controls.AdminActionEventMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminActionEventParcelList",
            new { parcels = new[] { act } }))["value"])[0]["Id"];

        Assert.Equal("Checked SessionInfo", (string)site.Call("Callbacks.ServerEvents.OnOkParametersDialog", "<Report Name=\"X\" ReportType=\"Advanced\" />", null)["value"]["UserMessage"]);
        Assert.Equal("x|none", (string)site.Call("Callbacks.Core.ExecuteAction", "{\"EventName\":\"Act\"}", new object[] { "x" })["value"]["UserResponse"]);
        string folder = Directory.CreateDirectory(Path.Combine(site.Host.Root, "Reports", "Hooked")).FullName;
        File.WriteAllText(Path.Combine(folder, "Names.wr"), "<Report Name=\"Hooked/Names\" ReportType=\"Advanced\"><Rows><Row SectionType=\"Detail\">" +
            "<Cell Type=\"Data\" Text=\"customers.name\" /></Row></Rows></Report>");
        JObject csv = JObject.Parse((string)site.Call("Callbacks.JavaScriptApi.GetExecuteData", "Hooked\\Names", "csv", "", null, null, null)["value"]);
        Assert.Equal("Cedar\r\n", (string)csv["ExecuteData"]); // the filter event's condition, the statement event's limit

        foreach (JToken e in saved)
            site.Call("Controls.AdminServerEventMasterCtrl.DeleteCallback", (int)e["Id"]);
        site.Call("Controls.AdminActionEventMasterCtrl.DeleteCallback", actId);
    }

    [Fact]
    public void DialogOkEventsOfTheSetupAndOfTheReportRunWithThePostedValues()
    {
        // the global OnOkParametersDialog event; the report names the other for its filters dialog's OK (its own type, Exception, fires nowhere)
        int source = AddAssemblySource("Dialogs", "using WebReports.Api.Common; public class Dialogs {"
            + " public static string Params(SessionInfo s) { return \"Zone=\" + s.Report.ExecParameters.GetParameter(\"Zone\").Value; }"
            + " public static string Filters(SessionInfo s) { return s.Report.ExecFilters[0].FilterText + \"=\" + s.Report.ExecFilters[0].Value; } }",
            Path.Combine(site.Host.Root, "bin", "WebReportsApi.dll"));
        Func<string, int, object> method = (name, type) => new { Name = name, FuncName = "Dialogs." + name, DataSourceId = source, CodeParcel = (object)null,
            EventType = type, Id = 0 };
        JArray saved = JArray.Parse((string)site.Call("Controls.AdminServerEventMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminServerEventParcelList",
            new { parcels = new[] { method("Params", 5), method("Filters", 0) } }))["value"]);
        string folder = Directory.CreateDirectory(Path.Combine(site.Host.Root, "Reports", "Dialogs")).FullName;
        File.WriteAllText(Path.Combine(folder, "Zones.wr"), "<Report Name=\"Dialogs/Zones\" ReportType=\"Advanced\"><Rows><Row SectionType=\"Detail\">"
            + "<Cell Type=\"Data\" Text=\"customers.name\" /></Row></Rows><Design><Parameter Id=\"Zone\" Value=\"Inland\" Prompt=\"true\" />"
            + "<ServerEvent EventType=\"ReportFiltersDialogOkAction\" EventId=\"" + saved[1]["Id"] + "\" /></Design></Report>");

        JToken data = site.Call("Client.BaseExecuteCtrl.LoadCallback", "Dialogs\\Zones", "html", false, true, "")["value"]["Data"];
        Assert.True((bool)data["HasOnOkParametersDialogEvent"]);
        Assert.True((bool)data["HasOnOkFiltersDialogEvent"]);
        var zone = AdminSite.Obj("Client.ClientParameterValueList", new { Values = new[] { new { Name = "Zone", Value = "Delta" } } });
        JToken ok = site.Call("Callbacks.ServerEvents.OnOkParametersDialog", (string)data["ReportData"], zone)["value"];
        Assert.Equal("Zone=Delta", (string)ok["UserMessage"]);
        string cedar = "customers.name|^|et|^|Cedar|^||^|true|^||^|0|^|0";
        ok = site.Call("Callbacks.ServerEvents.OnOkFiltersDialog", (string)data["ReportData"], cedar, zone)["value"];
        Assert.Equal("customers.name=Cedar", (string)ok["UserMessage"]);
        foreach (JToken e in saved)
            site.Call("Controls.AdminServerEventMasterCtrl.DeleteCallback", (int)e["Id"]);
    }

    [Fact]
    public void DialogServerEventsAndTheJavaScriptApi()
    {
        object check = new { Name = "CheckParams", FuncName = "", DataSourceId = -1, CodeParcel = Code("return \"ParamsChecked\";"), EventType = 5, Id = 0 };
        JArray saved = JArray.Parse((string)site.Call("Controls.AdminServerEventMasterCtrl.OkCallback", AdminSite.Obj("Controls.AdminServerEventParcelList", new { parcels = new[] { check } }))["value"]);
        const string report = "<Report Name=\"X\" ReportType=\"Advanced\" />";
        Assert.Equal("ParamsChecked", (string)site.Call("Callbacks.ServerEvents.OnOkParametersDialog", report, null)["value"]["UserMessage"]);
        Assert.Null((string)site.Call("Callbacks.ServerEvents.OnOkFiltersDialog", report, "", null)["value"]["UserMessage"]); // no event for that dialog
        site.Call("Controls.AdminServerEventMasterCtrl.DeleteCallback", (int)saved[0]["Id"]);

        string finance = Directory.CreateDirectory(Path.Combine(site.Host.Root, "Reports", "Finance")).FullName;
        Assert.Contains("\"name\":\"Finance\"", (string)site.Call("Callbacks.JavaScriptApi.GetReportTreeJson")["value"]);
        File.WriteAllText(Path.Combine(finance, "Names.wr"), "<Report Name=\"Finance/Names\" ReportType=\"Advanced\"><Rows><Row SectionType=\"Detail\">" +
            "<Cell Type=\"Data\" Text=\"customers.name\" /></Row></Rows></Report>");
        File.WriteAllText(Path.Combine(finance, "Quick.wr"), "<Report Name=\"Finance/Quick\" ReportType=\"Express\" />");
        JObject csv = JObject.Parse((string)site.Call("Callbacks.JavaScriptApi.GetExecuteData", "Finance\\Names", "csv", "", null, null, null)["value"]);
        Assert.StartsWith("Alder\r\n", (string)csv["ExecuteData"]);
        Assert.True((bool)JObject.Parse((string)site.Call("Callbacks.JavaScriptApi.GetExecuteData", "Finance\\Quick", "csv", "", null, null, null)["value"])["IsError"]); // advanced reports only
    }

    [Fact]
    public void RoleGeneralPageAndNewRoleAndJoinScreens()
    {
        Assert.Contains("AdminRoleGeneralCtrl", (string)site.Call("Controls.AdminRoleMasterCtrl.LoadCallback", null, "", null)["value"]["SrcScripts"].ToString());
        Assert.Contains("NewJoinTitleSpan", Html("Controls.AdminJoinCtrl.LoadCallback", null, null));
        SaveAuditors();
        Assert.Contains("<CurrencySymbol>CHF</CurrencySymbol>", site.Config);
        string general = Html("Controls.AdminRoleGeneralCtrl.LoadCallback", "Auditors");
        Assert.Contains("dd.MM.yyyy", general);
        Assert.Contains("CHF", general);
    }

    void SaveAuditors()
    {
        site.Call("Controls.AdminRoleMasterCtrl.OkCallback", AdminSite.Obj("Callbacks.Data.AdminRoleWrapperOkParcel", new { ClientName = "Auditors",
            MainParcel = new { Name = "Auditors", AllFolders = true, AllObjects = true }, GeneralParcel = new { Id = "Auditors", DateFormat = "dd.MM.yyyy", CurrencySymbol = "CHF", DbTimeout = 45 } }));
    }

    [Fact]
    public void RestSeesFilterFunctionsAndRoleSettings()
    {
        object month = new { Name = "LastMonth", Description = "", Category = "Dates", FilterReturnType = "Date", Weight = 0, codeParcel = Code("return DateTime.Today.AddMonths(-1);"), OrigName = "" };
        site.Call("Controls.AdminCustomFilterFunctionCtrl.OkCallback", AdminSite.Obj("Controls.AdminCustomFilterFunctionParcel", month));
        SaveAuditors();
        SetUser("restuser", null, "restkey");
        using (var rest = new SiteHost("sites/WebServiceApi", root => File.WriteAllText(Path.Combine(root, "Config/WebReportsApi.xml"),
            File.ReadAllText(Path.Combine(root, "Config/WebReportsApi.xml")).Replace("<apppath>.</apppath>", "<apppath>" + site.Host.Root + "</apppath>"))))
        {
            string[] headers = { WebServiceSite.Auth, "Accept: application/json" };
            string sid = (string)JObject.Parse(rest.Send("POST", "rest/Sessions", "{}", out HttpStatusCode status, "application/json", headers))["Id"];
            Assert.Contains("LastMonth", rest.Send("GET", "rest/Functions?sid=" + sid, null, out status, "application/json", headers));
            Assert.Contains("dd.MM.yyyy", rest.Send("GET", "rest/Roles/Auditors/Settings?sid=" + sid, null, out status, "application/json", headers));
        }
    }
}
