using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace WebReports.Tests
{
    /// <summary>Runs made on the synchronous scheduler host (General.IsExecuteRemotely), against a scheduler service the test starts.</summary>
    [Collection("WebService")]
    public sealed class RemoteExecutionTests : IDisposable
    {
        private readonly WebServiceSite site;
        private readonly SchedulerProcess scheduler = new SchedulerProcess();

        public RemoteExecutionTests(WebServiceSite site)
        {
            this.site = site;
        }

        public void Dispose()
        {
            scheduler.Dispose();
        }

        [Fact]
        public void RestRunIsMadeOnSynchronousHost()
        {
            string q = "?sid=" + site.NewSession();
            site.Rest("PATCH", "Settings/General/IsExecuteRemotely" + q, new { Value = "true" }, HttpStatusCode.NoContent);
            site.Rest("PATCH", "Settings/General/SynchronousRemotingHost" + q, new { Value = "127.0.0.1:" + scheduler.Port }, HttpStatusCode.NoContent);
            var body = new { ReportPath = "Sales/Customers", DataType = "Data" };
            string csv = (string)site.Rest("POST", "Reports/Execute/Csv" + q, body, HttpStatusCode.OK)["ExecuteData"];
            Assert.Contains("Alder", csv);
            // The host ran it: the output is the file it wrote, and its job (synchronous, done) waits for a flush.
            Assert.Equal(csv, File.ReadAllText(Directory.GetFiles(Path.Combine(scheduler.Dir, "output"), "*.csv").Single()));
            string job = File.ReadAllText(Directory.GetFiles(Path.Combine(scheduler.Dir, "jobs"), "*.xml").Single());
            Assert.Contains("Completed", job);
            // a Word run of the report with a docx template, merged on the host, is named as the host wrote it
            string url = (string)site.Rest("POST", "Reports/Execute/Rtf" + q, new { ReportPath = "Sales/Customers", DataType = "Url" }, HttpStatusCode.OK)["ExecuteData"];
            Assert.Single(Directory.GetFiles(Path.Combine(site.Host.Root, "Temp"), url.Split('=', '&')[1] + "_Customers.docx"));

            scheduler.Stop();
            Assert.Equal("Connection refused", (string)site.Rest("POST", "Reports/Execute/Csv" + q, body, HttpStatusCode.InternalServerError)["reason"]);
        }

        [Fact]
        public void ViewerHtmlRunMadeOnSynchronousHostPages()
        {
            using (var ui = new RemoteViewerSite(scheduler.Port))
            {
                string reportData = (string)ui.Value("Client.BaseExecuteCtrl.LoadCallback", "Sales\\Customers", "html", false, true, "")["Data"]["ReportData"];
                string id = ui.Run(reportData, "html");
                var status = ui.Value("Callbacks.Execute.GetStatus", ui.TempPath, id, true);
                Assert.Equal("1 4", status["pageCnt"] + " " + status["rowCnt"]); // the host run's pages and rows (psql: 4 customers)
                string html = (string)ui.Value("Controls.HtmlViewer.GetPage", id, 1)["Html"];
                Assert.Equal("Alder North Birch South Cedar North Damson East", ViewerSite.Cells(html));
                Assert.Single(Directory.GetFiles(Path.Combine(scheduler.Dir, "output"), "*.htm")); // the job's output is the whole file alone
            }
        }
    }

    /// <summary>The viewer site on an Api session whose runs are made on the synchronous scheduler host at the port given.</summary>
    public sealed class RemoteViewerSite : ViewerSite
    {
        public RemoteViewerSite(int port) : base(root =>
        {
            var api = new WebReports.Api.Api(root, "WebReports.xml", null, true);
            api.General.IsExecuteRemotely = true;
            api.General.SynchronousRemotingHost = "127.0.0.1:" + port;
            api.SaveData();
            return api.GetUrlParamString("LanvalinHome.aspx");
        }) { }
    }
}
