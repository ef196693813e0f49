using System;
using System.IO;
using WebReports.Api.Common;

namespace WebReports.Api.CloudStorage
{
    public partial class CloudStorageBase
    {
        /// <summary>
        /// Checks the temp storage: a cloud service (General.TempCloudService) needs a client this build does not
        /// have, so that says so; the local temp folder must take a file.
        /// </summary>
        public static void TestTempStorageConnection(PageInfo pageInfo)
        {
            if (!string.IsNullOrWhiteSpace(pageInfo.SetupData.General.TempCloudService))
                throw new WrUserMessage("No cloud storage client in this build for " + pageInfo.SetupData.General.TempCloudServiceType);
            string file = Path.Combine(pageInfo.SetupData.TempPath, Guid.NewGuid().ToString("N") + ".tmp");
            File.WriteAllText(file, "");
            File.Delete(file);
        }
    }
}
