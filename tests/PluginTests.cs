using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;
using System.Web.Hosting;
using Newtonsoft.Json.Linq;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Execute;
using WebReports.Api.Programmability;
using WebReports.Api.ReportMgmt;
using WebReports.Api.Reports;
using Xunit;

namespace WebReports.Tests
{
    /// <summary>The stand-in report-management service (stubs/) on a free loopback port, over a new folder.</summary>
    public sealed class ReportService : IDisposable
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        readonly Process process;

        public string Folder { get; private set; }

        /// <summary>The plug-in's TordarixAppConfig.xml that names this service.</summary>
        public string Config { get; private set; }

        public ReportService()
        {
            Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "wrplugin-" + Guid.NewGuid().ToString("N"))).FullName;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string uri = string.Format("http://127.0.0.1:{0}/api/", ((IPEndPoint)listener.LocalEndpoint).Port);
            listener.Stop();
            Config = string.Format("<configuration><appSettings><add key=\"AppApiURI\" value=\"{0}\"/><add key=\"AppURI\" value=\"{0}\"/></appSettings></configuration>", uri);
            process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"", Path.Combine(Bin, "ReportManagementService.exe"), uri, Path.Combine(Folder, "store")))
            { UseShellExecute = false, RedirectStandardOutput = true });
            Assert.Equal("ready", process.StandardOutput.ReadLine());
        }

        public void Dispose()
        {
            process.Kill();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>The folder-management plug-in (004) as the engine uses it.</summary>
    public class PluginTests
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>A request of the site in folder dir, so the plug-in finds its config under "~".</summary>
        class SiteRequest : SimpleWorkerRequest
        {
            readonly string dir;
            public SiteRequest(string dir) : base("/", dir, "", "", TextWriter.Null) { this.dir = dir; }
            public override string MapPath(string path) { return Path.Combine(dir, path.TrimStart('/')); }
        }

        /// <summary>The plug-in and what it needs in a site copy's bin/, and its config naming the service.</summary>
        static void AddPlugin(string root, ReportService service)
        {
            foreach (string f in new[] { "Tordarix.ReportFolderManagement.dll", "System.Net.Http.Formatting.dll", "Oracle.DataAccess.dll" })
                File.Copy(Path.Combine(Bin, f), Path.Combine(root, "bin", f), true);
            File.WriteAllText(Path.Combine(root, "TordarixAppConfig.xml"), service.Config);
        }

        [Fact]
        public void RestFoldersReportsAndServerEventThroughPlugin()
        {
            using (var service = new ReportService())
            using (var host = new SiteHost("sites/WebServiceApi", root =>
            {
                AddPlugin(root, service);
                // the plug-in keeps the reports; its OnReportExecuteStart runs as a server event with the document ids
                string config = Path.Combine(root, "Config", "WebReports.xml");
                File.WriteAllText(config, File.ReadAllText(config).Replace("<ReportPath>Reports</ReportPath>", "<ReportPath>Tordarix.ReportFolderManagement.dll</ReportPath>")
                    .Replace("</DataSources>", "<DataSource Id=\"3\" Name=\"Plugin\" DbType=\"assembly\"><DataConnStr>Tordarix.ReportFolderManagement.dll</DataConnStr></DataSource></DataSources>"
                        + "<Parameters><Parameter Id=\"DocumentId\"><Value>1|~|4</Value></Parameter></Parameters><ServerEvents><ServerEvent Id=\"1\" Name=\"DocumentIds\">"
                        + "<GlobalEventType>OnReportExecuteStart</GlobalEventType><DataSourceId>3</DataSourceId><FunctionName>Tordarix.ReportFolderManagement.ServerEvents.OnReportExecuteStart</FunctionName></ServerEvent></ServerEvents>"));
            }))
            {
                Directory.CreateDirectory(Path.Combine(service.Folder, "store", "Reports", "Sales"));
                File.WriteAllText(Path.Combine(service.Folder, "store", "Reports", "Sales", "Orders.xml"), OrdersReport(new PageInfo { SetupData = new SetupData() }).GetOuterXml());
                Func<string, string, HttpStatusCode, JToken> rest = (method, path, expected) =>
                {
                    string body = path == "Sessions" ? "{}" : path.StartsWith("Folders/Rename") ? "{\"OldName\":\"Year/2024\",\"NewName\":\"2025\"}"
                        : path.StartsWith("Reports/Execute") ? "{\"ReportPath\":\"Sales/Orders\"}" : method == "POST" ? "" : null;
                    string text = host.Send(method, "rest/" + path, body, out HttpStatusCode status, "application/json", WebServiceSite.Auth, "Accept: application/json");
                    Assert.True(expected == status, status + ": " + text);
                    return text.Length == 0 ? null : JToken.Parse(text);
                };
                string q = "?sid=" + (string)rest("POST", "Sessions", HttpStatusCode.Created)["Id"];

                rest("POST", "Folders/Year" + q, HttpStatusCode.Created);
                rest("POST", "Folders/Year" + q, HttpStatusCode.Conflict);
                rest("POST", "Folders/Year/2024" + q, HttpStatusCode.OK);
                Assert.True(Directory.Exists(Path.Combine(service.Folder, "store", "Reports", "Year", "2024")));
                rest("POST", "Folders/Rename" + q, HttpStatusCode.OK);
                rest("GET", "Folders/Year/2024" + q, HttpStatusCode.NotFound);
                var list = rest("GET", "Reports/List" + q, HttpStatusCode.OK)["entity"];
                Assert.Equal("Orders", (string)list.First(e => (string)e["name"] == "Sales")["entity"][0]["name"]);
                Assert.Equal("2025", (string)list.First(e => (string)e["name"] == "Year")["entity"][0]["name"]);
                rest("DELETE", "Folders/Year" + q, HttpStatusCode.NoContent);
                Assert.False(Directory.Exists(Path.Combine(service.Folder, "store", "Reports", "Year")));

                string csv = (string)rest("POST", "Reports/Execute/csv" + q, HttpStatusCode.OK)["ExecuteData"];
                Assert.Equal(new[] { "1,10.50", "4,40.00" }, csv.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
            }
        }

        [Fact]
        public void ReportsTemplatesThemesThroughPlugin()
        {
            using (var service = new ReportService())
            {
                File.WriteAllText(Path.Combine(service.Folder, "TordarixAppConfig.xml"), service.Config);
                try
                {
                    AppDomain.CurrentDomain.SetData(".appVPath", "/");
                    HttpContext.Current = new HttpContext(new SiteRequest(service.Folder));
                    var pageInfo = new PageInfo { SetupData = new SetupData { UserId = "7" } };
                    pageInfo.SetupData.General.ReportPath = "Tordarix.ReportFolderManagement.dll";
                    var store = (ReportMgmtAssembly)ReportMgmtBase.GetObject(pageInfo);
                    store.TestConnection();

                    store.AddFolder("", "Sales");
                    Assert.Equal("Folder already exists: Sales", Assert.Throws<Exception>(() => store.AddFolder(".", "Sales")).Message);
                    store.SaveReportXml("Sales\\Q1", "<report>q1</report>");
                    Assert.Equal("<report>q1</report>", store.GetReportXml("Sales\\Q1"));
                    store.RenameReport("Sales\\Q1", "Sales\\Q2");
                    Assert.Null(store.GetReportXml("Sales\\Q1"));
                    // a report is in the store whatever folders the active role lists
                    var role = pageInfo.SetupData.Roles.NewRole("Clerks");
                    role.Security.Folders.IncludeAll = false;
                    role.Activate();
                    Assert.True(store.ExistReport("Sales\\Q2"));

                    store.SaveTemplate("letter.xml", Encoding.UTF8.GetBytes("<template/>"));
                    Assert.Equal(new[] { "letter.xml" }, store.GetTemplateList());
                    Assert.Equal("<template/>", store.GetTemplate("letter.xml"));
                    Assert.Equal("Some error has occured during API execution", Assert.Throws<Exception>(() => store.SaveTemplate("..\\..\\x", new byte[1])).Message);

                    store.SaveTheme("css", "Blue", "<theme>blue</theme>");
                    Assert.True(store.ExistTheme("css", "Blue"));
                    Assert.Equal("<theme>blue</theme>", store.GetThemeXml("css", "Blue"));
                    Assert.Equal(new[] { "Blue" }, store.GetThemeList("css"));
                    // a theme saved again is read with its new content, not the cached one
                    store.SaveTheme("css", "Blue", "<theme>navy</theme>");
                    Assert.Equal("<theme>navy</theme>", store.GetThemeXml("css", "Blue"));
                }
                finally
                {
                    HttpContext.Current = null;
                    AppDomain.CurrentDomain.SetData(".appVPath", null);
                }
            }
        }

        [Fact]
        public void UiSiteKeepsReportsThroughPluginAndRunsItsSqlEvent()
        {
            // a MariaDB source whose connection string the plug-in's Oracle client reads too (DATA SOURCE host/database)
            const string maria = "Data Source=127.0.0.1/wrtest;Server=127.0.0.1;Database=wrtest;User ID=wrtest;Password=wrtest";
            using (var service = new ReportService())
            using (var site = new AdminSite(root =>
            {
                AddPlugin(root, service);
                string config = Path.Combine(root, "Config", "WebReports.xml");
                File.WriteAllText(config, File.ReadAllText(config).Replace("<ReportPath>Reports</ReportPath>", "<ReportPath>Tordarix.ReportFolderManagement.dll</ReportPath>")
                    .Replace("</DataSources>", "<DataSource Id=\"2\" Name=\"Versions\" DbType=\"mysql\"><DataConnStr>" + maria + "</DataConnStr></DataSource>"
                        + "<DataSource Id=\"3\" Name=\"Plugin\" DbType=\"assembly\"><DataConnStr>Tordarix.ReportFolderManagement.dll</DataConnStr></DataSource></DataSources>")
                    .Replace("</Entities>", "<Entity Id=\"Versions\" Name=\"Versions\"><DbName>TV_ORDERS</DbName><DataSourceId>2</DataSourceId></Entity></Entities>")
                    .Replace("</WebReportsConfig>", "<ServerEvents><ServerEvent Id=\"1\" Name=\"Versions\"><GlobalEventType>OnExecuteSqlStatementConstructed</GlobalEventType>"
                        + "<DataSourceId>3</DataSourceId><FunctionName>Tordarix.ReportFolderManagement.ServerEvents.OnExecuteSqlStatementConstructed</FunctionName></ServerEvent>"
                        + "</ServerEvents></WebReportsConfig>"));
            }))
            {
                string store = Path.Combine(service.Folder, "store", "Reports");
                Directory.CreateDirectory(Path.Combine(store, "Sales"));
                Directory.CreateDirectory(Path.Combine(store, "Archive"));
                File.WriteAllText(Path.Combine(store, "Sales", "Orders.xml"), "<Report Name=\"Sales/Orders\" ReportType=\"Advanced\" />");
                File.WriteAllText(Path.Combine(store, "Versions.xml"), "<Report Name=\"Versions\" ReportType=\"Advanced\"><Rows><Row SectionType=\"Detail\">"
                    + "<Cell Type=\"Data\" Text=\"Versions.id\" /></Row></Rows><Design><Entity Name=\"Versions\" /></Design></Report>");

                // the event name screen lists the plug-in's methods, without its open generic AjaxResponse`1
                string tree = (string)site.Call("Controls.AdminServerEventNameCtrl.LoadCallback", "3")["value"]["Html"];
                Assert.Contains("Tordarix.ReportFolderManagement.ServerEvents.OnExecuteSqlStatementConstructed", tree);
                Assert.DoesNotContain("data-error", tree);

                site.Call("Controls.ReportsCtrl.RenameReport", "Sales\\Orders", "Sales\\Q1", null);
                Assert.True(File.Exists(Path.Combine(store, "Sales", "Q1.xml")));
                site.Call("Controls.ReportsCtrl.MoveFolder", "Sales", "Archive\\Sales");
                Assert.True(File.Exists(Path.Combine(store, "Archive", "Sales", "Q1.xml")));
                // a move or rename onto an existing folder is a message, as the file-system store answers
                site.Call("Controls.ReportsCtrl.AddFolder", null, "Sales");
                Assert.Equal("FolderExistsMsg", (string)site.Call("Controls.ReportsCtrl.MoveFolder", "Sales", "Archive\\Sales")["messageText"]);
                Assert.Equal("FolderExistsMsg", (string)site.Call("Controls.ReportsCtrl.RenameFolder", "Sales", "Archive")["messageText"]);
                Assert.Contains("ReportNameExistsMsg", site.Call("Controls.ReportNameCtrl.ValidateReportName", "Archive\\Sales\\Q1", false).ToString());
                site.Call("Controls.ReportsCtrl.DeleteReport", "Archive\\Sales\\Q1", null);
                Assert.False(File.Exists(Path.Combine(store, "Archive", "Sales", "Q1.xml")));

                // the plug-in's handler gets the run's statement: it reads the version table's metadata from MariaDB and asks for a financial year
                string reportData = (string)site.Call("Client.BaseExecuteCtrl.LoadCallback", "Versions", "html", false, true, "")["value"]["Data"]["ReportData"];
                string id = (string)site.Call("Callbacks.Execute.StartExecute", reportData, "", "", null, "html", true, null, null, null, null)["value"]["ExecutionId"];
                string tempPath = SymmetricCryptography.EncryptData("", false);
                JToken status = null;
                for (int i = 0; i < 60 && (status == null || (bool)status["isExecuting"]); i++, System.Threading.Thread.Sleep(200))
                    status = site.Call("Callbacks.Execute.GetStatus", tempPath, id, true)["value"];
                Assert.Equal("No Financial does not exists.<br/>", (string)status["msg"]);
            }
        }

        /// <summary>Order ids and amounts of the documents @DocumentId@.</summary>
        static Report OrdersReport(PageInfo pageInfo)
        {
            var report = new Report(pageInfo) { Name = "Sales/Orders", ExportType = wrExportType.Csv };
            report.Rows.Add(new Row { SectionType = "Detail", Cells = { new Cell { Text = "Orders.id", Type = CellType.Data }, new Cell { Text = "Orders.amount", Type = CellType.Data, Format = "0.00" } } });
            report.Filters.Add(new Filter(pageInfo, "Orders.id") { Operator = wrFilterOperator.InList, DataType = (int)wrDataType.Integer, Value = "@DocumentId@" });
            return report;
        }

        [Fact]
        public void ReportExecuteStartEventDropsEmptyFiltersOfTheRunOnly()
        {
            var pageInfo = new PageInfo { SetupData = new SetupData() };
            SetupData setup = pageInfo.SetupData;
            setup.DataSources.Add(new DataSource { Id = 1, Name = "Sales", DbType = "postgres", DataConnStr = (string)ExecutionTests.Sources[0][1] });
            setup.DataSources.Add(new DataSource { Id = 3, Name = "Plugin", DbType = "assembly", DataConnStr = "Tordarix.ReportFolderManagement.dll" });
            setup.Entities.Add(new Entity { Name = "Orders", DbName = "orders", DataSourceId = 1 });
            setup.ServerEvents.Add(new ServerEvent { GlobalEventType = ServerEventType.OnReportExecuteStart, DataSourceId = 3, FunctionName = "Tordarix.ReportFolderManagement.ServerEvents.OnReportExecuteStart" });
            setup.Parameters.Add(new Parameter("DocumentId") { Value = "1|~|4" });
            // the document ids replace the placeholder; a filter left without a value is dropped from the run
            Report report = OrdersReport(pageInfo);
            report.Filters.Add(new Filter(pageInfo, "Orders.amount") { Operator = wrFilterOperator.GreaterThan, Value = "" });
            Assert.Equal(new[] { "1,10.50", "4,40.00" }, report.GetExecuteCsv().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal(new[] { "@DocumentId@" }, report.Filters[0].Values);
        }

        [Fact]
        public void VersionTableRunGetsRequestIdBesideADateFromColumn()
        {
            var maria = new DataSource { DbType = "mysql", DataConnStr = (string)ExecutionTests.Sources[1][1] };
            using (var conn = ReportQuery.Open(maria))
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "CREATE TABLE IF NOT EXISTS EX_MDREPORTFILTERCONFIG (COLUMNNAME VARCHAR(60), DATATYPE VARCHAR(20), "
                    + "SHORTCODE VARCHAR(60), PARAMNAME VARCHAR(30), DISPLAY_ORDER INT); "
                    + "CREATE TABLE IF NOT EXISTS TV_ORDERS (REQUESTID VARCHAR(10), date_from INT); "
                    + "INSERT INTO TV_ORDERS SELECT * FROM (SELECT 'R1', 1 UNION ALL SELECT 'R2', 2) v WHERE NOT EXISTS (SELECT 1 FROM TV_ORDERS); "
                    + "CREATE FUNCTION IF NOT EXISTS wr_version(f DATE, t DATE, u BIGINT) RETURNS VARCHAR(10) RETURN 'R1'";
                cmd.ExecuteNonQuery();
            }
            var pageInfo = new PageInfo { SetupData = new SetupData() };
            SetupData setup = pageInfo.SetupData;
            const string oracle = "DATA SOURCE=127.0.0.1/wrtest;USER ID=wrtest;PASSWORD=wrtest";
            setup.DataSources.Add(new DataSource { Id = 2, Name = "Versions", DbType = "oracle", DataConnStr = oracle });
            setup.DataSources.Add(new DataSource { Id = 3, Name = "Plugin", DbType = "assembly", DataConnStr = "Tordarix.ReportFolderManagement.dll" });
            var entity = new Entity { Name = "TV_ORDERS", DbName = "TV_ORDERS", DataSourceId = 2 };
            setup.Entities.Add(entity);
            setup.ServerEvents.Add(new ServerEvent { GlobalEventType = ServerEventType.OnExecuteSqlStatementConstructed, DataSourceId = 3,
                FunctionName = "Tordarix.ReportFolderManagement.ServerEvents.OnExecuteSqlStatementConstructed" });
            setup.Parameters.Add(new Parameter("yearList") { Value = "[{\"DtFrom\":\"2024-04-01\",\"DtTo\":\"2025-03-31\"}]" });
            setup.Parameters.Add(new Parameter("CurrentWorkDate") { Value = "2024-06-01" });
            var report = new Report(pageInfo) { Name = "Versions", ExportType = wrExportType.Csv };
            report.Entities.Add(entity);
            report.Rows.Add(new Row { SectionType = "Detail", Cells = { new Cell { Text = "TV_ORDERS.date_from", Type = CellType.Data } } });
            // the rows of the request wr_version gives: REQUESTID goes before the statement's FROM, not into "date_from"
            Assert.Equal(new[] { "1" }, report.GetExecuteCsv().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
