using WebReports.Api.Scheduler;

namespace WebReports.Api.Common
{
    // The schedule endpoints' share of PageInfo: a scheduled job's setup.
    public partial class PageInfo
    {
        /// <summary>
        /// Takes the setup a scheduled job was made under (its "config" element), in the engine folder whose bin
        /// folder is binPath (so reports are read from its store); temporary files go under tempPath.
        /// </summary>
        public void LoadFromXml(string configXml, string tempPath, string binPath, string exportPath, string userId, string companyId)
        {
            var setup = SchedulerJob.CreateRunPageInfo(configXml, tempPath).SetupData;
            if (!string.IsNullOrEmpty(binPath)) setup.RawData.appPath = System.IO.Path.GetDirectoryName(binPath.TrimEnd('/', '\\'));
            SetupData = setup;
        }
    }
}
