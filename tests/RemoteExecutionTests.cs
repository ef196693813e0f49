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
    }
}
