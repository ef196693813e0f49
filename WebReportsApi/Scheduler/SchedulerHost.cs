using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using WebReports.Api.Common;

namespace WebReports.Api.Scheduler
{
    /// <summary>
    /// The object a scheduler service publishes over .NET Remoting (tcp://host:port/Scheduler); the web side
    /// and the monitoring service call it through a proxy. Every call works on the service's job store.
    /// </summary>
    public partial class SchedulerRemote : MarshalByRefObject
    {
        public const string ObjectUri = "Scheduler";
        private readonly SchedulerService service;

        public SchedulerRemote(SchedulerService service) { this.service = service; }

        public override object InitializeLifetimeService() { return null; }

        public bool Ping() { return true; }
        public Guid AddJob(string jobXml) { return service.AddJob(jobXml); }
        public void UpdateJob(Guid jobId, string jobXml) { service.UpdateJob(jobId, jobXml); }
        public void KillJob(Guid jobId) { service.KillJob(jobId); }
        public void RunNow(Guid jobId) { service.RunNow(jobId); }
        public string GetJobXml(Guid jobId) { return service.GetJobXml(jobId); }
        public List<JobInfo> GetJobList() { return service.GetJobList(); }
        public int Flush() { return service.Flush(); }
        public int UpdateReport(string reportName, string reportXml) { return service.UpdateReport(reportName, reportXml); }
        public Dictionary<string, DataSet> GetHostAudit(bool statsOnly) { return service.GetHostAudit(statsOnly); }
    }

    /// <summary>One scheduler host as the web side names it ("host" or "host:port"), reached through a remoting proxy.</summary>
    public partial class SchedulerHost
    {
        private static readonly object channelLock = new object();
        private SchedulerRemote remote;

        public SchedulerHost(string host)
        {
            Host = host.Trim();
        }

        public string Host { get; private set; }

        public string Url
        {
            get
            {
                var h = Host.StartsWith("tcp://", StringComparison.OrdinalIgnoreCase) ? Host.Substring(6) : Host;
                return "tcp://" + (h.Contains(":") ? h : h + ":" + SchedulerService.DefaultPort) + "/" + SchedulerRemote.ObjectUri;
            }
        }

        public SchedulerRemote Remote
        {
            get
            {
                lock (channelLock)
                {
                    if (ChannelServices.GetChannel("tcp") == null)
                        ChannelServices.RegisterChannel(new TcpClientChannel(new Hashtable { { "name", "tcp" } }, null), false);
                }
                return remote ?? (remote = (SchedulerRemote)Activator.GetObject(typeof(SchedulerRemote), Url));
            }
        }

        /// <summary>The host's statistics and, unless statsOnly, the audit rows gathered since the last call.</summary>
        public Dictionary<string, DataSet> GetHostAudit(bool statsOnly)
        {
            return Remote.GetHostAudit(statsOnly);
        }
    }

    /// <summary>A list of scheduler hosts, in the order the settings name them; the host index is a place in it.</summary>
    public abstract partial class ReportSchedulerInterfaceBase
    {
        protected readonly PageInfo pageInfo;
        protected readonly List<SchedulerHost> hosts = new List<SchedulerHost>();

        protected ReportSchedulerInterfaceBase(PageInfo pageInfo, string hostList)
        {
            this.pageInfo = pageInfo;
            // a host named twice (the monitoring service's synchronous and schedule hosts) is listed once
            var names = (hostList ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(h => h.Trim());
            foreach (var h in names.Where(h => h.Length > 0).Distinct())
                hosts.Add(new SchedulerHost(h));
        }

        public List<SchedulerHost> GetAllHosts() { return hosts; }
    }

    /// <summary>Reaches the scheduler services named in a comma separated host list.</summary>
    public partial class ReportSchedulerServiceInterface : ReportSchedulerInterfaceBase
    {
        public ReportSchedulerServiceInterface(PageInfo pageInfo, string hostList) : base(pageInfo, hostList) { }

        /// <summary>Adds the other list's hosts not listed here (the schedule manager's synchronous hosts may be its schedule hosts).</summary>
        internal void Add(ReportSchedulerInterfaceBase other) { hosts.AddRange(other.GetAllHosts().Where(h => !hosts.Any(x => x.Host == h.Host))); }
    }
}
