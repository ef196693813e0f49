using WebReports.Api.Scheduler;

namespace WebReports.Api.Common
{
    // The schedule endpoints' share of PageInfo: a scheduled job's setup.
    public partial class PageInfo
    {
        /// <summary>Takes the setup a scheduled job was made under (its "config" element); temporary files go under tempPath.</summary>
        public void LoadFromXml(string configXml, string tempPath, string binPath, string exportPath, string userId, string companyId)
        {
            SetupData = SchedulerJob.CreateRunPageInfo(configXml, tempPath).SetupData;
        }
    }
}
