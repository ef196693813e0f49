using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using System.Xml.Linq;
using NodaTime;
using WebReports.Api.Common;
using DataColumn = System.Data.DataColumn;

namespace WebReports.Api.Scheduler
{
    /// <summary>
    /// The scheduler service (eWebReportsScheduler.exe). Settings come from eWebReportsScheduler.xml in the
    /// working folder (else beside the exe): the host and port it listens on, where jobs and output are kept,
    /// how often due jobs are looked for, and the SMTP server output is mailed through. Each job is kept as
    /// a file, so jobs outlive a restart; a due job runs its report, writes the output file and mails it.
    /// </summary>
    public partial class SchedulerService
    {
        public const int DefaultPort = 8189;
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SchedulerService));

        private readonly Dictionary<Guid, SchedulerJob> jobs = new Dictionary<Guid, SchedulerJob>();
        private readonly ManualResetEvent stopped = new ManualResetEvent(false);
        private readonly DataSet audit = NewAuditSet();
        private TcpServerChannel channel;
        private SchedulerRemote remote;
        private Timer timer;

        public string Host { get; private set; } = "127.0.0.1";
        public int Port { get; private set; } = DefaultPort;
        public string JobsPath { get; private set; }
        public string OutputPath { get; private set; }
        public int PollSeconds { get; private set; } = 10;
        public string SmtpServer { get; private set; }
        public int SmtpPort { get; private set; } = 25;
        public string SmtpFrom { get; private set; } = "scheduler@localhost";

        public SchedulerService()
        {
            log4net.Config.XmlConfigurator.Configure();
            string fn = Path.Combine(Environment.CurrentDirectory, "eWebReportsScheduler.xml");
            if (!File.Exists(fn)) fn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "eWebReportsScheduler.xml");
            string dir = Path.GetDirectoryName(fn);
            var cfg = File.Exists(fn) ? XElement.Load(fn) : new XElement("eWebReportScheduler");
            Func<string, string, string> get = (name, def) => string.IsNullOrWhiteSpace((string)cfg.Element(name)) ? def : ((string)cfg.Element(name)).Trim();
            Host = get("host", Host);
            Port = int.Parse(get("port", Port.ToString()));
            JobsPath = Path.Combine(dir, get("jobs_path", "jobs"));
            OutputPath = Path.Combine(dir, get("output_path", "output"));
            PollSeconds = int.Parse(get("poll_seconds", PollSeconds.ToString()));
            SmtpServer = get("smtp_server", null);
            SmtpPort = int.Parse(get("smtp_port", SmtpPort.ToString()));
            SmtpFrom = get("smtp_from", SmtpFrom);
        }

        public void RunAsService()
        {
            log.Info("Starting as a service");
        }

        /// <summary>Runs until Ctrl+C.</summary>
        public void RunAsConsoleApp()
        {
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stopped.Set(); };
            OnStart();
            Console.WriteLine("Scheduler listening on {0}:{1}; Ctrl+C stops it.", Host, Port);
            stopped.WaitOne();
            OnStop();
        }

        public void OnStart()
        {
            Directory.CreateDirectory(JobsPath);
            Directory.CreateDirectory(OutputPath);
            foreach (var fn in Directory.GetFiles(JobsPath, "*.xml"))
            {
                try
                {
                    var job = new SchedulerJob(null);
                    job.LoadXml(File.ReadAllText(fn), false, false);
                    // A job cut off by a stop runs again.
                    if (job.JobInfo.Status == JobStatus.Executing) job.JobInfo.Status = JobStatus.Scheduled;
                    jobs[job.JobInfo.JobId] = job;
                }
                catch (Exception e) { log.Error("Unreadable job file " + fn, e); }
            }
            log.InfoFormat("Loaded {0} jobs from {1}", jobs.Count, JobsPath);
            var props = new Hashtable { { "name", "scheduler" }, { "port", Port }, { "bindTo", Host } };
            channel = new TcpServerChannel(props, new BinaryServerFormatterSinkProvider { TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full });
            ChannelServices.RegisterChannel(channel, false);
            remote = new SchedulerRemote(this);
            RemotingServices.Marshal(remote, SchedulerRemote.ObjectUri, typeof(SchedulerRemote));
            timer = new Timer(s => RunDueJobs(), null, 0, PollSeconds * 1000);
            log.InfoFormat("Listening on tcp://{0}:{1}/{2}", Host, Port, SchedulerRemote.ObjectUri);
        }

        public void OnStop()
        {
            if (timer != null) timer.Dispose();
            if (remote != null) RemotingServices.Disconnect(remote);
            if (channel != null) ChannelServices.UnregisterChannel(channel);
            stopped.Set();
            log.Info("Stopped");
        }

        private SchedulerJob Find(Guid jobId)
        {
            SchedulerJob job;
            if (!jobs.TryGetValue(jobId, out job)) throw new ArgumentException("Unknown job id " + jobId);
            return job;
        }

        private void Save(SchedulerJob job)
        {
            if (jobs.ContainsKey(job.JobInfo.JobId)) File.WriteAllText(Path.Combine(JobsPath, job.JobInfo.JobId + ".xml"), job.GetXml());
        }

        /// <summary>Checks the recurrence, stores the job and sets its first run.</summary>
        public Guid AddJob(string jobXml)
        {
            var job = new SchedulerJob(null);
            job.LoadXml(jobXml, false, false);
            job.JobInfo.JobId = Guid.NewGuid();
            job.JobInfo.ExecuteCount = 0;
            job.JobInfo.LastExecuteDate = DateTime.MinValue;
            Schedule(job, SystemClock.Instance.GetCurrentInstant());
            lock (jobs) { jobs[job.JobInfo.JobId] = job; Save(job); }
            AddAudit("AddJob", job);
            timer.Change(0, PollSeconds * 1000);
            return job.JobInfo.JobId;
        }

        /// <summary>Replaces the schedule and report of a job, keeping its id and run history.</summary>
        public void UpdateJob(Guid jobId, string jobXml)
        {
            var job = new SchedulerJob(null);
            job.LoadXml(jobXml, false, false);
            lock (jobs)
            {
                var old = Find(jobId);
                job.JobInfo = old.JobInfo;
                job.JobInfo.Name = job.ScheduleInfo.ScheduleName;
                Schedule(job, SystemClock.Instance.GetCurrentInstant());
                jobs[jobId] = job;
                Save(job);
            }
            timer.Change(0, PollSeconds * 1000);
        }

        private static void Schedule(SchedulerJob job, Instant now)
        {
            job.ScheduleInfo.Validate();
            var next = job.ScheduleInfo.GetNextRun(now, job.JobInfo.ExecuteCount);
            if (next == null) throw new ArgumentException("Invalid recurrence: the schedule has no run left.");
            job.JobInfo.NextExecuteDate = next.Value.ToDateTimeUtc().ToLocalTime();
            job.JobInfo.Status = JobStatus.Scheduled;
        }

        public void KillJob(Guid jobId)
        {
            lock (jobs)
            {
                Find(jobId);
                jobs.Remove(jobId);
                File.Delete(Path.Combine(JobsPath, jobId + ".xml"));
            }
        }

        public void RunNow(Guid jobId)
        {
            SchedulerJob job;
            lock (jobs)
            {
                job = Find(jobId);
                if (job.JobInfo.Status == JobStatus.Executing) return;
                job.JobInfo.Status = JobStatus.Executing;
            }
            ThreadPool.QueueUserWorkItem(s => Execute(job));
        }

        public string GetJobXml(Guid jobId)
        {
            lock (jobs) return Find(jobId).GetXml();
        }

        public List<JobInfo> GetJobList()
        {
            lock (jobs)
            {
                return jobs.Values.Select(j =>
                {
                    var info = JobInfo.FromXml(j.JobInfo.ToXml());
                    info.XMLData = j.GetXml();
                    return info;
                }).ToList();
            }
        }

        /// <summary>Removes the jobs that will not run again.</summary>
        public int Flush()
        {
            lock (jobs)
            {
                var done = jobs.Values.Where(j => j.JobInfo.Status == JobStatus.Completed || j.JobInfo.Status == JobStatus.Error).Select(j => j.JobInfo.JobId).ToList();
                foreach (var id in done) KillJob(id);
                return done.Count;
            }
        }

        /// <summary>Gives the jobs running the named report its newly saved copy.</summary>
        public int UpdateReport(string reportName, string reportXml)
        {
            lock (jobs)
            {
                var hit = jobs.Values.Where(j => string.Equals(j.ReportName, reportName, StringComparison.OrdinalIgnoreCase)).ToList();
                foreach (var job in hit) { job.ReportXml = reportXml; Save(job); }
                return hit.Count;
            }
        }

        private void RunDueJobs()
        {
            List<SchedulerJob> due;
            lock (jobs)
            {
                due = jobs.Values.Where(j => j.JobInfo.Status == JobStatus.Scheduled && j.JobInfo.NextExecuteDate <= DateTime.Now).ToList();
                foreach (var job in due) job.JobInfo.Status = JobStatus.Executing;
            }
            foreach (var job in due) ThreadPool.QueueUserWorkItem(s => Execute(job));
        }

        /// <summary>Runs the job's report, writes the output file, mails it when asked, and sets the next run.</summary>
        private void Execute(SchedulerJob job)
        {
            var info = job.JobInfo;
            var schedule = job.ScheduleInfo;
            bool failed = false;
            log.InfoFormat("Running job {0} '{1}'", info.JobId, info.Name);
            try
            {
                var run = new SchedulerJob(SchedulerJob.CreateRunPageInfo(job.ConfigXml, Path.Combine(OutputPath, "temp")));
                run.LoadXml(job.GetXml(), false, false);
                // a batch job runs the report for each address of its batch field, with that address's rows mailed to it
                // (an address that failed: in the summary and the job's LastError)
                var summary = new System.Text.StringBuilder();
                info.LastError = null;
                foreach (string address in schedule.IsBatchReport ? run.GetBatchAddresses() : new List<string> { null })
                {
                    try
                    {
                        byte[] data = run.RunReport(out string ext, out int rows, address);
                        info.PercentComplete = 50;
                        string name = (schedule.ReportBaseName ?? info.Name ?? "report") + (address == null ? "" : "_" + address);
                        name = string.Join("_", name.Split(Path.GetInvalidFileNameChars()));
                        string fn = Path.Combine(OutputPath,
                            name + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + info.JobId.ToString("N").Substring(0, 8) + "." + ext);
                        File.WriteAllBytes(fn, data);
                        info.OutputFile = fn;
                        if (address != null)
                            SendMail(Readdressed(schedule, new List<string> { address }, new List<string>()), fn);
                        else if (schedule.IsResultsOptionEmail && schedule.EmailToList.Count + schedule.EmailCcList.Count + schedule.EmailBccList.Count > 0)
                            SendMail(schedule, fn);
                        summary.AppendLine(address + ": sent, " + rows + " rows");
                    }
                    catch (Exception e) when (address != null)
                    {
                        summary.AppendLine(address + ": failed, " + e.Message);
                        info.LastError = address + ": " + e.Message;
                    }
                }
                if (schedule.IsBatchReport && schedule.BatchEmailToList.Count + schedule.BatchEmailCcList.Count > 0)
                {
                    var mail = Readdressed(schedule, schedule.BatchEmailToList, schedule.BatchEmailCcList);
                    mail.EmailSubject = "Batch summary: " + (schedule.EmailSubject ?? schedule.ScheduleName);
                    mail.EmailBody = summary.ToString();
                    mail.SendReportInEmail = false;
                    SendMail(mail, null);
                }
            }
            catch (Exception e)
            {
                failed = true;
                info.LastError = e.Message;
                log.Error("Job " + info.JobId + " failed", e);
            }
            lock (jobs)
            {
                var now = SystemClock.Instance.GetCurrentInstant();
                info.ExecuteCount++;
                info.LastExecuteDate = info.LastReExecute = DateTime.Now;
                info.IsCacheValid = !failed && schedule.IsExecutionCache;
                info.PercentComplete = 100;
                var next = schedule.GetNextRun(now, info.ExecuteCount);
                info.NextExecuteDate = next == null ? DateTime.MinValue : next.Value.ToDateTimeUtc().ToLocalTime();
                info.Status = next != null ? JobStatus.Scheduled : failed ? JobStatus.Error : JobStatus.Completed;
                Save(job);
            }
            AddAudit(failed ? "ExecuteJobError" : "ExecuteJob", job);
        }

        private void SendMail(ReportScheduleInfo schedule, string outputFile)
        {
            if (SmtpServer == null) throw new InvalidOperationException("No smtp_server is set for mailing scheduled output.");
            using (var msg = new MailMessage { From = new MailAddress(SmtpFrom), Subject = schedule.EmailSubject ?? schedule.ScheduleName ?? "", Body = schedule.EmailBody ?? "" })
            using (var smtp = new SmtpClient(SmtpServer, SmtpPort))
            {
                schedule.EmailToList.ForEach(a => msg.To.Add(a));
                schedule.EmailCcList.ForEach(a => msg.CC.Add(a));
                schedule.EmailBccList.ForEach(a => msg.Bcc.Add(a));
                schedule.EmailReplyToList.ForEach(a => msg.ReplyToList.Add(a));
                if (schedule.IncludeReportAttachment && schedule.SendReportInEmail) msg.Attachments.Add(new Attachment(outputFile));
                smtp.Send(msg);
            }
        }

        /// <summary>The schedule's mail to other addresses (a batch's recipient, its summary's addresses).</summary>
        private static ReportScheduleInfo Readdressed(ReportScheduleInfo schedule, List<string> to, List<string> cc)
        {
            var mail = ReportScheduleInfo.FromXml(schedule.ToXml());
            mail.EmailToList = to;
            mail.EmailCcList = cc;
            mail.EmailBccList = new List<string>();
            return mail;
        }

        private static DataSet NewAuditSet()
        {
            var set = new DataSet();
            set.Tables.Add("Audit").Columns.AddRange(new[] { "id", "hostId", "transactionType", "userId", "companyId", "timestamp" }.Select(c => new DataColumn(c)).ToArray());
            set.Tables.Add("ExecutionDetail").Columns.AddRange(new[] { "auditId", "transactionId", "transactionType", "timestamp" }.Select(c => new DataColumn(c)).ToArray());
            set.Tables.Add("ReportDetail").Columns.AddRange(new[] { "auditId", "reportId", "reportType" }.Select(c => new DataColumn(c)).ToArray());
            return set;
        }

        private void AddAudit(string transactionType, SchedulerJob job)
        {
            string id = Guid.NewGuid().ToString(), ts = DateTime.Now.ToString("o");
            lock (audit)
            {
                audit.Tables["Audit"].Rows.Add(id, Host + ":" + Port, transactionType, job.JobInfo.UserId, job.JobInfo.CompanyId, ts);
                audit.Tables["ExecutionDetail"].Rows.Add(id, job.JobInfo.JobId.ToString(), transactionType, ts);
                audit.Tables["ReportDetail"].Rows.Add(id, job.JobInfo.ReportId ?? job.ReportName, job.JobInfo.JobType.ToString());
            }
        }

        /// <summary>Job counts and memory now; unless statsOnly, the audit rows since the last call too (then cleared).</summary>
        public Dictionary<string, DataSet> GetHostAudit(bool statsOnly)
        {
            var stats = new DataTable("SystemStatistics");
            stats.Columns.AddRange(new[] { "hostId", "type", "value", "timestamp" }.Select(c => new DataColumn(c)).ToArray());
            string ts = DateTime.Now.ToString("o"), host = Host + ":" + Port;
            lock (jobs)
            {
                stats.Rows.Add(host, "JobCount", jobs.Count, ts);
                stats.Rows.Add(host, "ExecutingJobCount", jobs.Values.Count(j => j.JobInfo.Status == JobStatus.Executing), ts);
            }
            stats.Rows.Add(host, "WorkingSet", System.Diagnostics.Process.GetCurrentProcess().WorkingSet64, ts);
            var result = new Dictionary<string, DataSet> { { "SystemStatistics", new DataSet() } };
            result["SystemStatistics"].Tables.Add(stats);
            if (!statsOnly)
            {
                lock (audit)
                {
                    foreach (DataTable t in audit.Tables)
                    {
                        result[t.TableName] = new DataSet();
                        result[t.TableName].Tables.Add(t.Copy());
                        t.Clear();
                    }
                }
            }
            return result;
        }
    }
}
