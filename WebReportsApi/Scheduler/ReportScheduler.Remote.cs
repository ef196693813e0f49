using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.Scheduler
{
    public partial class ReportScheduler
    {
        /// <summary>The output file the host wrote for the last ExecuteSynchronous run, named as the run wrote it (a merged docx/xlsm template keeps its extension).</summary>
        public string SynchronousOutputFile { get; private set; }

        /// <summary>The job of the last ExecuteSynchronous run (the host's run of it writes its files under the job's id in its temp folder).</summary>
        public Guid SynchronousJobId { get; private set; }

        /// <summary>
        /// Runs the report to the export type as an immediate job of the first synchronous host that takes it, waits
        /// for the job and gives the bytes of the output file the host wrote (reached as a shared path, as the files
        /// of a run held elsewhere are). The job stays in the host's list until the scheduling screen flushes it.
        /// </summary>
        public byte[] ExecuteSynchronous(Report report, wrExportType exportType, Func<bool> isCancelled)
        {
            var schedule = new ReportSchedule(pageInfo);
            var info = schedule.CreateScheduleInfo(ReportScheduleInfo.RecurrencePatternType.Once, true);
            info.ScheduleName = info.ReportName = report.Name;
            info.IsImmediate = true;
            info.IsSynchronous = isSynchronous;
            ((ReportScheduleInfoOnce)info).OncePattern = ReportScheduleInfo.OncePatternType.Immediate;
            var reportXml = report.ToXml();
            reportXml.SetAttributeValue("ExportType", exportType);
            if (report.ExecFilters != null) reportXml.Element("Filters").ReplaceNodes(report.ExecFilters.Select(f => f.ToXml()));
            var job = new SchedulerJob(pageInfo);
            job.LoadSchedule(schedule, null);
            job.ReportXml = reportXml.ToString(SaveOptions.DisableFormatting);
            job.JobInfo.ReportId = report.Id;
            AddJob(job.GetXml(), out string jobId, out int hostIdx);
            var id = SynchronousJobId = Guid.Parse(jobId);
            while (true)
            {
                var state = GetRemote(hostIdx).GetJobList().FirstOrDefault(j => j.JobId == id);
                if (state == null) throw new InvalidOperationException("The job " + id + " left the scheduler host " + GetHost(hostIdx) + ".");
                if (state.Status == JobStatus.Completed) return File.ReadAllBytes(SynchronousOutputFile = state.OutputFile);
                if (state.Status == JobStatus.Error) throw new InvalidOperationException(state.LastError);
                if (isCancelled()) { KillJob(hostIdx, id); throw new OperationCanceledException(); }
                Thread.Sleep(200);
            }
        }
    }
}
