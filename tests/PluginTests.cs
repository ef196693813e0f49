using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;
using System.Web.Hosting;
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
                var pageInfo = new PageInfo { SetupData = new SetupData { ReportPath = "Tordarix.ReportFolderManagement.dll", UserId = "7" }, Report = new Report() };
                ReportMgmtBase store = ReportMgmtBase.GetObject(pageInfo, null);
                store.TestConnection();

                store.AddFolder("", "Sales");
                store.AddFolder("Sales", "East");
                Assert.Equal("Folder already exists: Sales", Assert.Throws<Exception>(() => store.AddFolder(".", "Sales")).Message);
                store.RenameFolder("Sales", "Revenue");
                Assert.False(store.ExistFolder("Sales"));
                Assert.True(store.ExistFolder("Revenue\\East"));
                store.SaveReportXml(wrReportType.Simple, "Revenue\\East\\Q1", "<report>q1</report>");
                Assert.Equal("<report>q1</report>", store.GetReportXml("Revenue\\East\\Q1", out wrReportType? type));
                Assert.Equal("<entity><folder name=\"Revenue\"><folder name=\"East\"><report name=\"Q1\" /></folder></folder></entity>", store.GetReportListXml());
                store.DeleteFolder("Revenue");
                Assert.Equal("<entity />", store.GetReportListXml());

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
        public void ReportExecuteStartEventRewritesFilters()
        {
            var pageInfo = new PageInfo { SetupData = new SetupData(), Report = new Report() };
            pageInfo.SetupData.DataSources.Add(new DataSource { Id = 3, Name = "Plugin", DbType = "assembly", DataConnStr = "Tordarix.ReportFolderManagement.dll" });
            var serverEvent = new ServerEvent { EventType = ServerEventType.OnReportExecuteStart };
            serverEvent.ServerCode.DataSourceId = 3;
            serverEvent.ServerCode.FunctionName = "Tordarix.ReportFolderManagement.ServerEvents.OnReportExecuteStart";
            pageInfo.SetupData.ServerEvents.Add(serverEvent);
            pageInfo.SetupData.Parameters.Add(new Parameter { Id = "DocumentId", Value = "7|~|9" });
            pageInfo.Report.ExecFilters.AddRange(new[] {
                new Filter { DbName = "docs.id", Value = "@DocumentId@" },
                new Filter { DbName = "docs.kind", Value = "" },
                new Filter { DbName = "docs.owner", Value = "ann" } });

            Assert.Null(pageInfo.SetupData.ServerEvents.Execute(ServerEventType.OnReportExecuteStart, "unset"));
            Assert.Equal(new[] { "docs.id", "docs.owner" }, pageInfo.Report.ExecFilters.Select(f => f.DbName));
            Assert.Equal(new[] { "7", "9" }, pageInfo.Report.ExecFilters[0].DataValues);
        }
    }
}
