using System.IO;
using WebReports.Api.Common;
using WebReports.Api.Export;
using WebReports.Api.Reports;
using WebReports.Api.Scheduler;

namespace WebReports.Api.Execute
{
    public partial class ExecuteReport
    {
        /// <summary>
        /// With General.IsExecuteRemotely and a synchronous host named, the run is made on that scheduler host and
        /// waited for; its output becomes this run's DownloadFn, and the files of the host's run (html pages, meta file: the
        /// temp folder in the host's output folder, under the job's id) lie beside it under this run's id, as the viewer
        /// reads them. False when the run is made here.
        /// </summary>
        private bool ExecuteRemotely()
        {
            var general = pageInfo.SetupData.General;
            if (!general.IsExecuteRemotely || string.IsNullOrWhiteSpace(general.SynchronousRemotingHost)) return false;
            var scheduler = new ReportScheduler(pageInfo, true);
            var data = scheduler.ExecuteSynchronous(report, ExportType, () => cancelled);
            SetPhase(ExecutionPhase.Export);
            var dir = string.IsNullOrEmpty(pageInfo.SetupData.TempPath) ? Path.GetTempPath() : pageInfo.SetupData.TempPath;
            Directory.CreateDirectory(dir);
            DownloadFn = Path.Combine(dir, Id + Path.GetExtension(scheduler.SynchronousOutputFile)); // as the host's run wrote it
            File.WriteAllBytes(DownloadFn, data);
            var jobId = scheduler.SynchronousJobId.ToString();
            foreach (var fn in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(scheduler.SynchronousOutputFile), "temp"), jobId + "*"))
                File.Copy(fn, Path.Combine(dir, Path.GetFileName(fn).Replace(jobId, Id.ToString())), true);
            // the host's html run left its meta file (page and row counts) beside the output
            CountFromMeta();
            report.ExecuteReturnValue = wrExecuteReturnValue.Success;
            SetPhase(ExecutionPhase.Complete);
            return true;
        }
    }
}
