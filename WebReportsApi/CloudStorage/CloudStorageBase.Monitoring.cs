using System;
using WebReports.Api.Common;

namespace WebReports.Api.CloudStorage
{
    public enum CloudStoragePathType
    {
        Temp, TempEncrypted, Temporary, Application
    }

    public partial class CloudStorageBase
    {
        /// <summary>
        /// Fetches a temp file that another server stored in the cloud service General.TempCloudService names.
        /// The cloud clients (Azure, Amazon S3) are not in this build, so this says so; with no service named the file is local.
        /// </summary>
        public static void RetrieveTempFile(PageInfo pageInfo, string fullFilepath, CloudStoragePathType pathType, bool encrypted)
        {
            if (string.IsNullOrEmpty(pageInfo.SetupData.General.TempCloudService))
                return;
            throw new NotSupportedException("No cloud storage client in this build for " + pageInfo.SetupData.General.TempCloudServiceType + ": " + fullFilepath);
        }
    }
}
