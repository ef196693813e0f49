using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using WebReports.Api.Roles;
using Xunit;

namespace WebReports.Tests
{
    /// <summary>The active role's rows, folders, data objects and formats in REST and SOAP runs and the report list (tests/seed.sql).</summary>
    [Collection("WebService")]
    public class RoleSecurityTests
    {
        private const string Ns = "http://www.reportservice.example/";
        /// <summary>Customers with their orders' dates and amounts.</summary>
        public const string DatesXml = "<Report Name=\"Sales/Dates\" ReportType=\"Advanced\" ExportType=\"Html\"><Sorts><Sort SortText=\"Orders.id\" AscendingFlag=\"true\" /></Sorts><Rows>" +
            "<Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"Customers.name\" /><Cell Type=\"Data\" Text=\"Orders.order_date\" /><Cell Type=\"Data\" Text=\"Orders.amount\" /></Row></Rows></Report>";
        private readonly WebServiceSite site;

        public RoleSecurityTests(WebServiceSite site)
        {
            this.site = site;
            File.WriteAllText(Path.Combine(site.Host.Root, "Reports", "Sales", "Dates.wr"), DatesXml);
            Directory.CreateDirectory(Path.Combine(site.Host.Root, "Reports", "Arch", "2023"));
            File.WriteAllText(Path.Combine(site.Host.Root, "Reports", "Arch", "Old.wr"), DatesXml.Replace("Sales/Dates", "Arch/Old"));
            File.WriteAllText(Path.Combine(site.Host.Root, "Reports", "Arch", "2023", "Q1.wr"), DatesXml.Replace("Sales/Dates", "Arch/2023/Q1"));
            // a store of its own (a role's report path): the orders' amounts times 1000 with a thousands separator
            Directory.CreateDirectory(Path.Combine(site.Host.Root, "Store", "Kept"));
            File.WriteAllText(Path.Combine(site.Host.Root, "Store", "Kept", "Big.wr"), "<Report Name=\"Kept/Big\" ReportType=\"Advanced\"><Sorts><Sort SortText=\"Orders.id\" " +
                "AscendingFlag=\"true\" /></Sorts><Rows><Row SectionType=\"Detail\"><Cell Type=\"Data\" Text=\"Customers.name\" />" +
                "<Cell Type=\"Formula\" Text=\"[Orders.amount] * 1000\" Format=\"#,##0.00\" /></Row></Rows></Report>");
        }

        private JToken Rest(string method, string path, object body, HttpStatusCode expected) { return site.Rest(method, path, body, expected); }

        /// <summary>A session whose active role Clerks sees the South customers only.</summary>
        private string ClerksSession(object folders)
        {
            string q = "?sid=" + site.NewSession();
            Rest("POST", "Roles" + q, new { Id = "Clerks" }, HttpStatusCode.Created);
            Rest("PUT", "Roles/Clerks/DataObjectRows" + q, new { DataObjectRows = new[] { new { Id = "customers", Filter = "region = 'South'" } } }, HttpStatusCode.NoContent);
            Rest("PUT", "Roles/Clerks/Folders" + q, folders, HttpStatusCode.NoContent);
            return q;
        }

        private string Soap(string method, params object[] args)
        {
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            var call = new XElement(XName.Get(method, Ns));
            for (int i = 0; i < args.Length; i += 2)
                call.Add(new XElement(XName.Get((string)args[i], Ns), args[i + 1]));
            string text = site.Host.Send("POST", "Api.asmx", new XElement(soap + "Envelope", new XElement(soap + "Body", call)).ToString(), out HttpStatusCode status,
                "text/xml; charset=utf-8", "SOAPAction: \"" + Ns + method + "\"");
            Assert.True(status == HttpStatusCode.OK, status + ": " + text);
            return (string)XElement.Parse(text).Element(soap + "Body").Elements().First().Element(XName.Get(method + "Result", Ns));
        }

        [Fact]
        public void ActiveRoleRowsFormatsAndFoldersApplyToRestSoapAndTheReportList()
        {
            string q = ClerksSession(new { IncludeAll = false, ReadOnly = false, Folders = new[] { new { Name = "Sales", ReadOnly = true, Propagate = false } } });
            Rest("PATCH", "Roles/Clerks/Settings" + q, new { DateFormat = "dd.MM.yyyy" }, HttpStatusCode.NoContent);
            Assert.Equal("Birch,20.01.2024,5.25\r\n", (string)Rest("POST", "Reports/Execute/Csv" + q, new { ReportPath = "Sales/Dates", DataType = "Data" }, HttpStatusCode.OK)["ExecuteData"]);

            string api = q.Substring(5);
            Soap("ReportObject_Activate", "apiId", api, "reportName", "Sales/Dates");
            string html = Soap("Report_GetExecuteHtml", "apiId", api);
            Assert.Contains("<td>Birch</td><td>20.01.2024</td><td>5.25</td>", html);
            Assert.DoesNotContain("Alder", html);

            var list = Rest("GET", "Reports/List" + q, null, HttpStatusCode.OK)["entity"];
            Assert.Equal(new[] { "Sales" }, list.Select(e => (string)e["name"]));
            Assert.True((bool)list[0]["readonly_flag"]);
            Assert.All(list[0]["entity"], r => Assert.True((bool)r["readonly_flag"]));
        }

        [Fact]
        public void RoleSeparatorAndStoreStandInForTheGeneralOnesWhileItIsActive()
        {
            string api = Soap("InitializeApi");
            Soap("Role_Add", "apiId", api, "includeAllFolders", "true", "foldersReadOnly", "false", "allowFolderManagement", "true",
                "includeAllDataObjects", "true");
            Soap("Role_SetSeparatorSymbol", "apiId", api, "separatorSymbol", "'");
            Soap("Role_SetDecimalSymbol", "apiId", api, "decimalSymbol", ",");
            Soap("Role_SetReportVirtualPath", "apiId", api, "reportPath", "Store");
            Assert.Equal("true", Soap("ReportObject_Activate", "apiId", api, "reportName", "Kept/Big"));
            Assert.Contains("<td>Alder</td><td>10&#39;500,00</td>", Soap("Report_GetExecuteHtml", "apiId", api));

            // the session kept the general settings as they were: without the role, its store and symbols
            Soap("Role_Activate", "apiId", api, "roleId", "");
            Assert.Contains("<td>Alder</td><td>10,500.00</td>", Soap("Report_GetExecuteHtml", "apiId", api));
            Assert.DoesNotContain("Kept", Soap("Report_GetReportListXml", "apiId", api));
        }

        [Fact]
        public void SettingsSentBackAsGetAnswersThemKeepTheGeneralOnesWhileARoleIsActive()
        {
            string q = "?sid=" + site.NewSession();
            Rest("POST", "Roles" + q, new { Id = "Far" }, HttpStatusCode.Created);
            Rest("PATCH", "Roles/Far/Settings" + q, new { DateFormat = "dd.MM.yyyy", ReportPath = "Store" }, HttpStatusCode.NoContent);
            Rest("PATCH", "Settings" + q, Rest("GET", "Settings" + q, null, HttpStatusCode.OK), HttpStatusCode.NoContent);
            Rest("PATCH", "Settings/General/ReportPath" + q, Rest("GET", "Settings/General/ReportPath" + q, null, HttpStatusCode.OK), HttpStatusCode.NoContent);
            var general = Rest("GET", "Settings" + q, null, HttpStatusCode.OK)["General"];
            Assert.Equal("yyyy-MM-dd", (string)general["DateFormat"]);
            Assert.Equal("Reports", (string)general["ReportPath"]);
            // the role's store still open
            Assert.StartsWith("Alder,\"10,500.00\"", (string)Rest("POST", "Reports/Execute/Csv" + q, new { ReportPath = "Kept/Big", DataType = "Data" }, HttpStatusCode.OK)["ExecuteData"]);
        }

        [Fact]
        public void DataObjectTheRoleDoesNotListIsRefused()
        {
            string q = ClerksSession(new { IncludeAll = true, ReadOnly = false });
            Rest("PUT", "Roles/Clerks/Entities" + q, new { IncludeAll = false, Entities = new[] { new { Id = "customers" } } }, HttpStatusCode.NoContent);
            Assert.Equal("Birch,South\r\n", (string)Rest("POST", "Reports/Execute/Csv" + q, new { ReportPath = "Sales/Customers", DataType = "Data" }, HttpStatusCode.OK)["ExecuteData"]);
            var refused = Rest("POST", "Reports/Execute/Csv" + q, new { ReportPath = "Sales/Dates", DataType = "Data" }, HttpStatusCode.InternalServerError);
            Assert.Contains("may not use data object Orders", (string)refused["reason"]);
        }

        [Fact]
        public void SubfolderOfTheRoleIsReachedThroughItsParentAndGeneralFormatsApply()
        {
            // The role's folder named the REST way (Arch/2023): Arch leads there, read-only and without its own reports.
            string q = ClerksSession(new { IncludeAll = false, ReadOnly = false, Folders = new[] { new { Name = "Arch/2023", ReadOnly = false, Propagate = false } } });
            var arch = Rest("GET", "Reports/List" + q, null, HttpStatusCode.OK)["entity"].Single();
            Assert.Equal("Arch", (string)arch["name"]);
            Assert.True((bool)arch["readonly_flag"]);
            var year = arch["entity"].Single();
            Assert.Equal("2023", (string)year["name"]);
            Assert.False((bool)year["readonly_flag"]);
            Assert.Equal("Q1", (string)year["entity"].Single()["name"]);

            // Without the role's own formats, the general ones: date format and decimal symbol.
            Rest("PATCH", "Settings" + q, new { DateFormat = "yyyy/MM/dd", DecimalSymbol = "," }, HttpStatusCode.NoContent);
            Assert.Equal("Birch,2024/01/20,\"5,25\"\r\n", (string)Rest("POST", "Reports/Execute/Csv" + q, new { ReportPath = "Arch/2023/Q1", DataType = "Data" }, HttpStatusCode.OK)["ExecuteData"]);
        }
    }
}

/// <summary>The UI site opened on an Api session whose active role Clerks sees the South customers and its Sales folder read-only.</summary>
public sealed class RoleViewerSite : ViewerSite
{
    public RoleViewerSite() : base(root =>
    {
        File.WriteAllText(Path.Combine(root, "Reports/Sales/Dates.wr"), WebReports.Tests.RoleSecurityTests.DatesXml);
        Directory.CreateDirectory(Path.Combine(root, "Reports/Other"));
        File.WriteAllText(Path.Combine(root, "Reports/Other/Hidden.wr"), WebReports.Tests.RoleSecurityTests.DatesXml.Replace("Sales/Dates", "Other/Hidden"));
        // a config without the html toolbar setting, as the web service site's sample; its schedule screens shown
        string config = Path.Combine(root, "Config/WebReports.xml");
        File.WriteAllText(config, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(config), "<IsShowHtmlToolbar>.*</IsShowHtmlToolbar>",
            "<IsEnableScheduling>true</IsEnableScheduling><IsShowScheduleReports>true</IsShowScheduleReports><IsShowScheduleReportsManager>true</IsShowScheduleReportsManager>"));
        var api = new WebReports.Api.Api(root, "WebReports.xml", null, true);
        Role role = api.Roles.NewRole("Clerks");
        role.General.DateFormat = "dd.MM.yyyy";
        role.General.ShowScheduleReports = false;
        // the role's language file: the site's words with the home tab's title its own
        string words = File.ReadAllText(Path.Combine(root, "Config/Languages/en-us.xml"));
        File.WriteAllText(Path.Combine(root, "Config/Languages/de-ch.xml"), words.Replace(">Getting Started</Item>", ">Erste Schritte</Item>"));
        role.General.LanguageFile = "de-ch";
        role.Security.DataObjectRows.Add(new DataObjectRow { ObjectName = "customers", FilterString = "region = 'South'" });
        role.Security.Folders.IncludeAll = false;
        role.Security.Folders.Add(new Folder { Name = "Sales", ReadOnly = true });
        role.Activate();
        api.SaveData();
        return api.GetUrlParamString("LanvalinHome.aspx");
    }) { }
}

public class RoleViewerTests : IClassFixture<RoleViewerSite>
{
    readonly RoleViewerSite site;

    public RoleViewerTests(RoleViewerSite site) { this.site = site; }

    [Fact]
    public void ViewerRunAndReportTreeFollowTheActiveRole()
    {
        string reportData = (string)site.Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Dates", "html", false, true, "")["Data"]["ReportData"];
        string id = site.Run(reportData, "html");
        Assert.Equal("Birch 20.01.2024 5.25", ViewerSite.Cells((string)site.Value("Controls.HtmlViewer.GetPage", id, 1)["Html"]));

        string tree = (string)site.Value("Controls.ReportsCtrl.SearchReports", "")["Html"];
        Assert.Contains("Dates", tree);
        Assert.DoesNotContain("Hidden", tree);
        Assert.Contains("data-ro=\"1\"", tree);
        Assert.Equal("ReportReadOnlyMsg", (string)site.Call("Controls.ReportsCtrl.DeleteReport", "Sales\\Dates", "")["messageText"]);
        Assert.True(File.Exists(Path.Combine(site.Host.Root, "Reports/Sales/Dates.wr")));
        // a folder the role hides can't be changed from the tree either
        Assert.Equal("ReportReadOnlyMsg", (string)site.Call("Controls.ReportsCtrl.DeleteReport", "Other\\Hidden", "")["messageText"]);
        Assert.Equal("ReportFolderReadOnlyMsg", (string)site.Call("Controls.ReportsCtrl.AddFolder", "Other", "New")["messageText"]);
        Assert.True(File.Exists(Path.Combine(site.Host.Root, "Reports/Other/Hidden.wr")));
        Assert.False(Directory.Exists(Path.Combine(site.Host.Root, "Reports/Other/New")));
        // nor offers a root folder, which the role would not see
        Assert.DoesNotContain("AddRootFolderButton", site.Home);
    }

    [Fact]
    public void RoleLanguageFileGivesTheSessionsWords()
    {
        Assert.Equal("Erste Schritte", (string)site.Value("Controls.GettingStartedCtrl.LoadCallback", "wrStart", "")["LanguageData"]["Html"]);
    }

    [Fact]
    public void ScheduleSwitchTheRoleSetsRefusesItsScreenAndOneItLeavesKeepsTheGeneral()
    {
        Assert.Equal("ReportAccessDeniedMsg", (string)site.Call("Controls.ScheduleReportCtrl.LoadCallback", "Sales\\Dates", false)["messageText"]);
        Assert.Equal("TabScheduleManageSelected.png", (string)site.Value("Controls.ScheduleReportManagerCtrl.LoadCallback")["ImageName"]);
    }
}

/// <summary>The UI site with the report Sales/Dates; no role yet.</summary>
public sealed class DatesViewerSite : ViewerSite
{
    public DatesViewerSite() : base(root =>
    {
        File.WriteAllText(Path.Combine(root, "Reports/Sales/Dates.wr"), WebReports.Tests.RoleSecurityTests.DatesXml);
        return "LanvalinHome.aspx";
    }) { }
}

public class GeneralActiveRoleTests : IClassFixture<DatesViewerSite>
{
    readonly DatesViewerSite site;

    public GeneralActiveRoleTests(DatesViewerSite site) { this.site = site; }

    [Fact]
    public void ActiveRoleOfTheAdminGeneralPageAppliesToANewUiSession()
    {
        // the admin console: the general page's Active role and an ETL folder, the ETL report tree (it makes no role that a save
        // would store active), then role Tallymen (South customers, dates yy/MM/dd)
        site.NewSession("Admin.aspx");
        object main = new { ReportPath = "Reports", AllowHtmlOutput = true, DefaultOutputType = "html", ActiveRoleId = "Tallymen" };
        site.Value("Controls.AdminGeneralMasterCtrl.OkCallback", AdminSite.Obj("Callbacks.Data.AdminGeneralWrapperOkParcel", new { MainParcel = main, EtlParcel = new { ReportFolder = "Etl" } }));
        site.Value("Controls.AdminEtlReportsCtrl.LoadCallback", (object)null);
        object role = new { ClientName = "Tallymen", MainParcel = new { Name = "Tallymen", AllFolders = true, AllObjects = true }, GeneralParcel = new { DateFormat = "yy/MM/dd" },
            RowStr = "customers|^|region = 'South'" };
        site.Value("Controls.AdminRoleMasterCtrl.OkCallback", AdminSite.Obj("Callbacks.Data.AdminRoleWrapperOkParcel", role));

        site.NewSession();
        string reportData = (string)site.Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Dates", "html", false, true, "")["Data"]["ReportData"];
        Assert.Equal("Birch 24/01/20 5.25", ViewerSite.Cells((string)site.Value("Controls.HtmlViewer.GetPage", site.Run(reportData, "html"), 1)["Html"]));
        // the ETL folder restricts only the ETL designer's tree: the session's tree lists the role's folders
        Assert.Contains("Dates", (string)site.Value("Controls.ReportsCtrl.SearchReports", "")["Html"]);
    }
}
