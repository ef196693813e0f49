using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Programmability;
using WebReports.Api.ReportMgmt;
using WebReports.Api.Reports;
using Xunit;

namespace WebReports.Tests
{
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

        [Fact]
        public void StoreThroughPluginAgainstService()
        {
            string site = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "plugin" + Guid.NewGuid().ToString("N"))).FullName;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string uri = string.Format("http://127.0.0.1:{0}/api/", port);
            File.WriteAllText(Path.Combine(site, "TordarixAppConfig.xml"), string.Format(
                "<configuration><appSettings><add key=\"AppApiURI\" value=\"{0}\"/><add key=\"AppURI\" value=\"{0}\"/></appSettings></configuration>", uri));
            var service = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"", Path.Combine(Bin, "ReportManagementService.exe"), uri, Path.Combine(site, "store")))
            { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                Assert.Equal("ready", service.StandardOutput.ReadLine());
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
                HttpContext.Current = new HttpContext(new SiteRequest(site));
                var pageInfo = new PageInfo { SetupData = new SetupData { UserId = "7" } };
                pageInfo.SetupData.General.ReportPath = "Tordarix.ReportFolderManagement.dll";
                var store = (ReportMgmtAssembly)ReportMgmtBase.GetObject(pageInfo);
                store.TestConnection();

                store.AddFolder("", "Sales");
                store.AddFolder("Sales", "East");
                Assert.Equal("Folder already exists: Sales", Assert.Throws<Exception>(() => store.AddFolder(".", "Sales")).Message);
                store.RenameFolder("Sales", "Revenue");
                Assert.False(store.ExistFolder("Sales"));
                Assert.True(store.ExistFolder("Revenue\\East"));
                store.SaveReportXml("Revenue\\East\\Q1", "<report>q1</report>");
                Assert.Equal("<report>q1</report>", store.GetReportXml("Revenue\\East\\Q1"));
                Assert.Equal(new[] { "Revenue", "East", "Q1" }, XElement.Parse(store.GetReportListXml()).Descendants("name").Select(n => n.Value));
                store.DeleteFolder("Revenue");
                Assert.Empty(XElement.Parse(store.GetReportListXml()).Elements());

                store.SaveTemplate("letter.xml", Encoding.UTF8.GetBytes("<template/>"));
                Assert.Equal(new[] { "letter.xml" }, store.GetTemplateList());
                Assert.Equal("<template/>", store.GetTemplate("letter.xml"));
                Assert.Equal("Some error has occured during API execution", Assert.Throws<Exception>(() => store.SaveTemplate("..\\..\\x", new byte[1])).Message);

                store.SaveTheme("css", "Blue", "<theme>blue</theme>");
                Assert.True(store.ExistTheme("css", "Blue"));
                Assert.Equal("<theme>blue</theme>", store.GetThemeXml("css", "Blue"));
                Assert.Equal(new[] { "Blue" }, store.GetThemeList("css"));
            }
            finally
            {
                HttpContext.Current = null;
                AppDomain.CurrentDomain.SetData(".appVPath", null);
                service.Kill();
                Directory.Delete(site, true);
            }
        }

        [Fact]
        public void ReportExecuteStartEventRewritesRunFilters()
        {
            var pageInfo = new PageInfo { SetupData = new SetupData() };
            SetupData setup = pageInfo.SetupData;
            setup.DataSources.Add(new DataSource { Id = 1, Name = "Sales", DbType = "postgres", DataConnStr = (string)ExecutionTests.Sources[0][1] });
            setup.DataSources.Add(new DataSource { Id = 3, Name = "Plugin", DbType = "assembly", DataConnStr = "Tordarix.ReportFolderManagement.dll" });
            setup.Entities.Add(new Entity { Name = "Orders", DbName = "orders", DataSourceId = 1 });
            var serverEvent = new ServerEvent { EventType = ServerEventType.OnReportExecuteStart };
            serverEvent.ServerCode.DataSourceId = 3;
            serverEvent.ServerCode.FunctionName = "Tordarix.ReportFolderManagement.ServerEvents.OnReportExecuteStart";
            setup.ServerEvents.Add(serverEvent);
            setup.Parameters.Add(new Parameter("DocumentId", "1|~|4", false, false, null));
            var report = new Report(pageInfo) { Name = "Orders" };
            report.Rows.Add(new Row { SectionType = "Detail", Cells = { new Cell { Text = "Orders.id", Type = CellType.Data }, new Cell { Text = "Orders.amount", Type = CellType.Data, Format = "0.00" } } });
            // the document ids replace the placeholder; the filter left without a value is dropped from the run
            var ids = new Filter(pageInfo, "Orders.id") { Operator = wrFilterOperator.InList, DataType = (int)wrDataType.Integer, Value = "@DocumentId@" };
            report.Filters.Add(ids);
            report.Filters.Add(new Filter(pageInfo, "Orders.amount") { Operator = wrFilterOperator.GreaterThan, Value = "" });

            Assert.Equal(new[] { "1,10.50", "4,40.00" }, report.GetExecuteCsv().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal(new[] { "@DocumentId@" }, ids.Values);
        }
    }
}
