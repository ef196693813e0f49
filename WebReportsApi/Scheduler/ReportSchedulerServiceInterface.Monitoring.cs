using System.Collections.Generic;
using System.Data;
using WebReports.Api.Common;

namespace WebReports.Api.Scheduler
{
    // The members 009 calls, until the scheduler's versions land.
    public abstract partial class ReportSchedulerInterfaceBase
    {
        public abstract List<SchedulerHost> GetAllHosts();
    }

    public partial class ReportSchedulerServiceInterface : ReportSchedulerInterfaceBase
    {
        private readonly List<SchedulerHost> hosts = new List<SchedulerHost>();

        /// <param name="hosts">comma-separated "host:port" list</param>
        public ReportSchedulerServiceInterface(PageInfo pageInfo, string hosts)
        {
            foreach (string host in hosts.Split(','))
            {
                if (host.Trim().Length > 0)
                {
                    this.hosts.Add(new SchedulerHost(host.Trim()));
                }
            }
        }

        public override List<SchedulerHost> GetAllHosts()
        {
            return hosts;
        }
    }

    public partial class SchedulerHost
    {
        public SchedulerHost(string host) { Host = host; }

        public string Host { get; private set; }

        public Dictionary<string, DataSet> GetHostAudit(bool statsOnly)
        {
            throw new System.NotSupportedException("The scheduler host channel is not in this build yet: " + Host);
        }
    }
}
